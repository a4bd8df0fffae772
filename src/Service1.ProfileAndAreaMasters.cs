/*
 * Serves five service operations that take a JSON request string, check the credentials and lookup
 * keys it carries, and answer with a JSON string. Each converts the request into a DataSet with
 * Helper.convertJsonStringToDataSet, requires certain columns in the first table, and reads its
 * first row. It then confirms the session by loading a pipe-separated value through the
 * Login_Get_By_EmployeeId_4_App_Authentication procedure and comparing
 * Helper.Generate_N_Validate_Session's output with the supplied SessionId. Four operations run a
 * read procedure and copy chosen columns of each row into dictionaries; the fifth saves an
 * optional photo file and runs an update procedure. Any exception inside the try is turned into an
 * error object instead of a service fault.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.Web;
using System.Web.Script.Serialization;
using System.Data;
using System.Data.SqlClient;
using System.IO;


namespace SynoLia
{
    public partial class Service1 : IService1
    {
        #region "Variables Declaration"

        #endregion

        #region "Master"

        /// <summary>
        /// Returns the areas of one city whose Status is true. The request's first row must carry
        /// EmployeeId, SessionId, DeviceID and CityId, and the session is checked before the area
        /// query runs. Success gives a one-element array holding an object with responseData (the
        /// area list) and Status "success". Any failure gives an array holding an object with
        /// Status "error" and StatusMsg.
        /// </summary>
        public string Master_CityArea_By_CityId(string requestData)
        {
            string returnResult = "";
            JavaScriptSerializer js = new JavaScriptSerializer();
            // responseData is the outer wrapper used only on success. rows gathers the area
            // objects and is also where the catch block appends the error object.
            List<Dictionary<string, object>> responseData = new List<Dictionary<string, object>>();
            List<Dictionary<string, object>> rows = new List<Dictionary<string, object>>();
            Dictionary<string, object> row;

            try
            {
                // Any exception from the conversion is caught below. Indexing Tables[0] also
                // assumes the result holds at least one table; if it holds none, the out-of-range
                // exception becomes the error message.
                DataSet dsRequestData = Helper.convertJsonStringToDataSet(requestData);

                // An empty first table is reported by throwing with the raw request text as the
                // message, so the error response echoes the request back.
                if (dsRequestData.Tables[0].Rows.Count > 0)
                {
                    DataTable dtF = dsRequestData.Tables[0];

                    // The column checks run in order before any database access, and the first
                    // missing column ends the call. DataTable name lookups ignore case when no two
                    // columns differ only by case, so the "SessionID" check and the "SessionId"
                    // read below refer to the same column.
                    if (!dtF.Columns.Contains("EmployeeId"))
                        throw new Exception("EmployeeId Missing");

                    if (!dtF.Columns.Contains("SessionID"))
                        throw new Exception("SessionId Missing");

                    if (!dtF.Columns.Contains("DeviceID"))
                        throw new Exception("DeviceID Missing");

                    if (!dtF.Columns.Contains("CityId"))
                        throw new Exception("CityId Missing");

                    #region "Validate Session"
                    // Only the first row is read; any further rows in the request are ignored.
                    string EmployeeId = Convert.ToString(dtF.Rows[0]["EmployeeId"]);
                    string sessionId = Convert.ToString(dtF.Rows[0]["SessionId"]);
                    string CityId = Convert.ToString(dtF.Rows[0]["CityId"]);

                    // The name and value arrays are paired by position: "@EmployeeId" receives the
                    // EmployeeId string.
                    string[] paramName = new[] {"@EmployeeId"};

                    object[] paramValue = new object[] {EmployeeId};

                    List<SqlParameter> sqlParams = new List<SqlParameter>();

                    // The empty list created on the line above is replaced by the list built here.
                    sqlParams = SqlHelper.Set_SQL_Parameters(paramName, paramValue);

                    // The employee lookup returns a single scalar. A null result sends control to
                    // the "Invalid SessionId or EmployeeId." branch.
                    object objemp = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure,
                        "Login_Get_By_EmployeeId_4_App_Authentication", sqlParams.ToArray());

                    if (objemp != null)
                    {

                        // The scalar must hold at least one '|'. For example, "x|y" splits into
                        // ["x","y"]. A value with no '|' gives a one-element array, so
                        // Emp_result[1] throws IndexOutOfRangeException, and that message is
                        // returned as the error.
                        string[] Emp_result = Convert.ToString(objemp).Split('|');

                        // The first two parts go to Helper.Generate_N_Validate_Session. Its result
                        // must equal the client's SessionId by ordinal, case-sensitive string
                        // equality. Otherwise the call fails without querying areas.
                        if (Helper.Generate_N_Validate_Session(Emp_result[0], Emp_result[1]) == sessionId)
                        {

                            // This overload passes the values positionally to the procedure. A
                            // blank or non-numeric CityId makes Convert.ToInt64 throw
                            // FormatException, which is reported as an error only after the
                            // session has passed.
                            DataSet ds = SqlHelper.ExecuteDataset(connString, "CityAreaMaster_Get_By_CityId",

                                Convert.ToInt64(CityId)
                                );


                            // An empty result is an error ("No Records Found."). This test runs
                            // before the Status filter, so a city whose rows all have a false
                            // Status still returns success with an empty responseData list.
                            if (ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                            {
                                foreach (DataRow dr in ds.Tables[0].Rows)
                                {
                                    // The result set must contain a Status column that converts to
                                    // bool. A DBNull value there throws InvalidCastException and
                                    // turns the whole response into an error.
                                    if (Convert.ToBoolean(dr["Status"]))
                                    {
                                        row = new Dictionary<string, object>();

                                        // Only the listed columns are copied, and any other column
                                        // in the result set is dropped. Key order follows the
                                        // column order of the result set, not the order of these
                                        // tests.
                                        foreach (DataColumn dc in ds.Tables[0].Columns)
                                        {
                                            if (Convert.ToString(dc.ColumnName) == "CityAreaId")
                                            {
                                                row.Add(dc.ColumnName, dr[dc]);
                                            }
                                            else if (Convert.ToString(dc.ColumnName) == "AreaName")
                                            {
                                                // Convert.ToString turns a DBNull AreaName or
                                                // PinCode into an empty string rather than passing
                                                // the DBNull object to the serializer.
                                                row.Add(dc.ColumnName, Convert.ToString(dr[dc]));
                                            }
                                            else if (Convert.ToString(dc.ColumnName) == "PinCode")
                                            {
                                                row.Add(dc.ColumnName, Convert.ToString(dr[dc]));
                                            }
                                            else if (Convert.ToString(dc.ColumnName) == "Status")
                                            {
                                                row.Add(dc.ColumnName, dr[dc]);
                                            }
                                        }
                                        rows.Add(row);
                                    }
                                }

                                // Wraps the list so the client gets
                                // [{"responseData":[...],"Status":"success"}].
                                Dictionary<string, object> data = new Dictionary<string, object>();
                                data.Add("responseData", rows);
                                data.Add("Status", "success");
                                responseData.Add(data);
                                returnResult = js.Serialize(responseData);
                                returnResult = returnResult.Replace("\\u0026", "&");
                            }
                            else
                            {
                                throw new Exception("No Records Found.");
                            }
                        }
                        else
                        {
                            throw new Exception("Invalid SessionId or SessionId is not valid.");
                        }
                    }
                    else
                    {
                        throw new Exception("Invalid SessionId or EmployeeId.");
                    }
                    #endregion
                }
                else
                {
                    throw new Exception(requestData);
                }
            }
            catch (Exception ex)
            {
                // If an exception is raised partway through the row loop, the area objects already
                // added stay in rows, and the error object is appended after them in the
                // serialized array.
                row = new Dictionary<string, object>();
                row.Add("Status", "error");
                row.Add("StatusMsg", ex.Message.ToString());
                rows.Add(row);
                returnResult = js.Serialize(rows);
            }

            // This replace runs on both the success and the error output. It matches the five
            // characters u0026 wherever they occur, whatever comes before them.
            return returnResult.Replace("u0026", "&");
        }

        /// <summary>
        /// Follows the same request, session and response flow as the city-area lookup, but is
        /// keyed by CityAreaId. Unlike that method it has no Status filter: every row the procedure
        /// returns is sent, inactive ones included, and each keeps its Status value.
        /// </summary>
        public string Master_AreaTerritory_By_CityAreaId(string requestData)
        {
            string returnResult = "";
            JavaScriptSerializer js = new JavaScriptSerializer();
            List<Dictionary<string, object>> responseData = new List<Dictionary<string, object>>();
            List<Dictionary<string, object>> rows = new List<Dictionary<string, object>>();
            Dictionary<string, object> row;

            try
            {
                DataSet dsRequestData = Helper.convertJsonStringToDataSet(requestData);

                if (dsRequestData.Tables[0].Rows.Count > 0)
                {
                    DataTable dtF = dsRequestData.Tables[0];

                    if (!dtF.Columns.Contains("EmployeeId"))
                        throw new Exception("EmployeeId Missing");

                    if (!dtF.Columns.Contains("SessionID"))
                        throw new Exception("SessionId Missing");

                    if (!dtF.Columns.Contains("DeviceID"))
                        throw new Exception("DeviceID Missing");

                    // CityAreaId is required in addition to the three credential columns.
                    if (!dtF.Columns.Contains("CityAreaId"))
                        throw new Exception("CityAreaId Missing");


                    #region "Validate Session"
                    string EmployeeId = Convert.ToString(dtF.Rows[0]["EmployeeId"]);
                    string sessionId = Convert.ToString(dtF.Rows[0]["SessionId"]);
                    string CityAreaId = Convert.ToString(dtF.Rows[0]["CityAreaId"]);

                    string[] paramName = new[] { "@EmployeeId" };

                    object[] paramValue = new object[] { EmployeeId };

                    List<SqlParameter> sqlParams = new List<SqlParameter>();

                    sqlParams = SqlHelper.Set_SQL_Parameters(paramName, paramValue);

                    object objemp = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure,
                        "Login_Get_By_EmployeeId_4_App_Authentication", sqlParams.ToArray());

                    if (objemp != null)
                    {

                        string[] Emp_result = Convert.ToString(objemp).Split('|');

                        if (Helper.Generate_N_Validate_Session(Emp_result[0], Emp_result[1]) == sessionId)
                        {

                            // CityAreaId is converted to Int64 here. A blank or non-numeric value
                            // throws FormatException after the session check and comes back as an
                            // error.
                            DataSet ds = SqlHelper.ExecuteDataset(connString, "AreaTerritoryMaster_Get_By_Area",

                                Convert.ToInt64(CityAreaId)
                                );


                            // A procedure result with no rows is reported as "No Records Found."
                            // rather than as an empty list.
                            if (ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                            {
                                foreach (DataRow dr in ds.Tables[0].Rows)
                                {
                                    row = new Dictionary<string, object>();

                                    // Five columns are copied. Ids and Status keep their database
                                    // types, and only AreaTerritoryName is converted to string.
                                    foreach (DataColumn dc in ds.Tables[0].Columns)
                                    {
                                        if (Convert.ToString(dc.ColumnName) == "AreaTerritoryId")
                                        {
                                            row.Add(dc.ColumnName, dr[dc]);
                                        }
                                        else if (Convert.ToString(dc.ColumnName) == "AreaTerritoryName")
                                        {
                                            row.Add(dc.ColumnName, Convert.ToString(dr[dc]));
                                        }
                                        else if (Convert.ToString(dc.ColumnName) == "FromCityAreaId")
                                        {
                                            row.Add(dc.ColumnName, dr[dc]);
                                        }
                                        else if (Convert.ToString(dc.ColumnName) == "ToCityAreaId")
                                        {
                                            row.Add(dc.ColumnName, dr[dc]);
                                        }
                                        else if (Convert.ToString(dc.ColumnName) == "Status")
                                        {
                                            row.Add(dc.ColumnName, dr[dc]);
                                        }
                                    }
                                    rows.Add(row);
                                }

                                Dictionary<string, object> data = new Dictionary<string, object>();
                                data.Add("responseData", rows);
                                data.Add("Status", "success");
                                responseData.Add(data);
                                returnResult = js.Serialize(responseData);
                                returnResult = returnResult.Replace("\\u0026", "&");
                            }
                            else
                            {
                                throw new Exception("No Records Found.");
                            }

                        }
                        else
                        {
                            throw new Exception("Invalid SessionId or SessionId is not valid.");
                        }
                    }
                    else
                    {
                        throw new Exception("Invalid SessionId or EmployeeId.");
                    }
                    #endregion
                }
                else
                {
                    throw new Exception(requestData);
                }


            }
            catch (Exception ex)
            {
                row = new Dictionary<string, object>();
                row.Add("Status", "error");
                row.Add("StatusMsg", ex.Message.ToString());
                rows.Add(row);
                returnResult = js.Serialize(rows);
            }

            return returnResult;
        }

        /// <summary>
        /// Returns the list of options whose Status is true. The request supplies only credentials
        /// (EmployeeId, SessionId, DeviceID) and carries no lookup key. The session check and the
        /// response shapes match the other lookups in this file.
        /// </summary>
        public string BMMeetingOptions(string requestData)
        {
            string returnResult = "";
            JavaScriptSerializer js = new JavaScriptSerializer();
            List<Dictionary<string, object>> responseData = new List<Dictionary<string, object>>();
            List<Dictionary<string, object>> rows = new List<Dictionary<string, object>>();
            Dictionary<string, object> row;

            try
            {
                DataSet dsRequestData = Helper.convertJsonStringToDataSet(requestData);

                if (dsRequestData.Tables[0].Rows.Count > 0)
                {
                    DataTable dtF = dsRequestData.Tables[0];

                    if (!dtF.Columns.Contains("EmployeeId"))
                        throw new Exception("EmployeeId Missing");

                    if (!dtF.Columns.Contains("SessionID"))
                        throw new Exception("SessionId Missing");

                    if (!dtF.Columns.Contains("DeviceID"))
                        throw new Exception("DeviceID Missing");

                    #region "Validate Session"
                    string EmployeeId = Convert.ToString(dtF.Rows[0]["EmployeeId"]);
                    string sessionId = Convert.ToString(dtF.Rows[0]["SessionId"]);

                    string[] paramName = new[] { "@EmployeeId" };

                    object[] paramValue = new object[] { EmployeeId };

                    List<SqlParameter> sqlParams = new List<SqlParameter>();

                    sqlParams = SqlHelper.Set_SQL_Parameters(paramName, paramValue);

                    object objemp = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure,
                        "Login_Get_By_EmployeeId_4_App_Authentication", sqlParams.ToArray());

                    if (objemp != null)
                    {

                        string[] Emp_result = Convert.ToString(objemp).Split('|');

                        if (Helper.Generate_N_Validate_Session(Emp_result[0], Emp_result[1]) == sessionId)
                        {

                            // A constant 0 is passed as the procedure's only positional argument;
                            // nothing from the request reaches this query.
                            DataSet ds = SqlHelper.ExecuteDataset(connString, "BM_Meeting_Option_Get",

                                0
                                );


                            // As in the city-area lookup, the empty test comes before the Status
                            // filter. If every option is inactive, the result is success with an
                            // empty list.
                            if (ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                            {
                                foreach (DataRow dr in ds.Tables[0].Rows)
                                {
                                    // The Status column must exist and convert to bool, or the
                                    // request fails with the conversion exception's message.
                                    if (Convert.ToBoolean(dr["Status"]))
                                    {
                                        row = new Dictionary<string, object>();

                                        foreach (DataColumn dc in ds.Tables[0].Columns)
                                        {
                                            // BMMeetingOptionsId, OptionName and Status are
                                            // copied, with OptionName converted to string so a
                                            // DBNull becomes an empty string.
                                            if (Convert.ToString(dc.ColumnName) == "BMMeetingOptionsId")
                                            {
                                                row.Add(dc.ColumnName, dr[dc]);
                                            }
                                            else if (Convert.ToString(dc.ColumnName) == "OptionName")
                                            {
                                                row.Add(dc.ColumnName, Convert.ToString(dr[dc]));
                                            }
                                            else if (Convert.ToString(dc.ColumnName) == "Status")
                                            {
                                                row.Add(dc.ColumnName, dr[dc]);
                                            }
                                        }
                                        rows.Add(row);
                                    }
                                }

                                Dictionary<string, object> data = new Dictionary<string, object>();
                                data.Add("responseData", rows);
                                data.Add("Status", "success");
                                responseData.Add(data);
                                returnResult = js.Serialize(responseData);
                                returnResult = returnResult.Replace("\\u0026", "&");
                            }
                            else
                            {
                                throw new Exception("No Records Found.");
                            }

                        }
                        else
                        {
                            throw new Exception("Invalid SessionId or SessionId is not valid.");
                        }
                    }
                    else
                    {
                        throw new Exception("Invalid SessionId or EmployeeId.");
                    }
                    #endregion
                }
                else
                {
                    throw new Exception(requestData);
                }


            }
            catch (Exception ex)
            {
                row = new Dictionary<string, object>();
                row.Add("Status", "error");
                row.Add("StatusMsg", ex.Message.ToString());
                rows.Add(row);
                returnResult = js.Serialize(rows);
            }

            return returnResult.Replace("u0026", "&");
        }

        /// <summary>
        /// Returns rows from StockistMaster_Get_4_App_HQs for the calling employee. Unlike the
        /// other lookups it copies every column the procedure returns, reshaping only the date and
        /// address fields. Requests need only the credential columns, and the response shapes match
        /// the other lookups.
        /// </summary>
        public string Master_Stockist(string requestData)
        {
            string returnResult = "";
            JavaScriptSerializer js = new JavaScriptSerializer();
            List<Dictionary<string, object>> responseData = new List<Dictionary<string, object>>();
            List<Dictionary<string, object>> rows = new List<Dictionary<string, object>>();
            Dictionary<string, object> row;

            try
            {
                DataSet dsRequestData = Helper.convertJsonStringToDataSet(requestData);

                if (dsRequestData.Tables[0].Rows.Count > 0)
                {
                    DataTable dtF = dsRequestData.Tables[0];

                    if (!dtF.Columns.Contains("EmployeeId"))
                        throw new Exception("EmployeeId Missing");

                    if (!dtF.Columns.Contains("SessionID"))
                        throw new Exception("SessionId Missing");

                    if (!dtF.Columns.Contains("DeviceID"))
                        throw new Exception("DeviceID Missing");

                    #region "Validate Session"
                    string EmployeeId = Convert.ToString(dtF.Rows[0]["EmployeeId"]);
                    string sessionId = Convert.ToString(dtF.Rows[0]["SessionId"]);

                    string[] paramName = new[] { "@EmployeeId" };

                    object[] paramValue = new object[] { EmployeeId };

                    List<SqlParameter> sqlParams = new List<SqlParameter>();

                    sqlParams = SqlHelper.Set_SQL_Parameters(paramName, paramValue);

                    object objemp = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure,
                        "Login_Get_By_EmployeeId_4_App_Authentication", sqlParams.ToArray());

                    if (objemp != null)
                    {

                        string[] Emp_result = Convert.ToString(objemp).Split('|');

                        if (Helper.Generate_N_Validate_Session(Emp_result[0], Emp_result[1]) == sessionId)
                        {

                            // Two positional arguments are passed: a constant 0 and EmployeeId as
                            // Int64. The EmployeeId string already used for the session lookup is
                            // parsed again here, so a non-numeric value that passed that lookup
                            // still fails at this point with FormatException.
                            DataSet ds = SqlHelper.ExecuteDataset(connString, "StockistMaster_Get_4_App_HQs",

                                0,Convert.ToInt64(EmployeeId)
                                );


                            if (ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                            {
                                foreach (DataRow dr in ds.Tables[0].Rows)
                                {
                                    row = new Dictionary<string, object>();

                                    foreach (DataColumn dc in ds.Tables[0].Columns)
                                    {
                                        // CreatedDateTime is sent as text in
                                        // day/month/four-digit-year form with the time part
                                        // dropped. A DBNull value makes Convert.ToDateTime throw,
                                        // and the whole request then returns an error.
                                        if (Convert.ToString(dc.ColumnName) == "CreatedDateTime")
                                        {
                                            row.Add(dc.ColumnName, Convert.ToDateTime(dr[dc]).ToString("dd/MM/yyyy"));
                                        }
                                        else if (Convert.ToString(dc.ColumnName) == "Address1" || Convert.ToString(dc.ColumnName) == "Address2" || Convert.ToString(dc.ColumnName) == "Address3")
                                        {
                                            row.Add(dc.ColumnName, Convert.ToString(dr[dc]));
                                        }
                                        else
                                        {
                                            // Every other column, including any the procedure adds
                                            // later, is passed through with its database value.
                                            row.Add(dc.ColumnName, dr[dc]);
                                        }
                                    }
                                    rows.Add(row);
                                }

                                Dictionary<string, object> data = new Dictionary<string, object>();
                                data.Add("responseData", rows);
                                data.Add("Status", "success");
                                responseData.Add(data);
                                returnResult = js.Serialize(responseData);
                                returnResult = returnResult.Replace("\\u0026", "&");
                            }
                            else
                            {
                                throw new Exception("No Records Found.");
                            }

                        }
                        else
                        {
                            throw new Exception("Invalid SessionId or SessionId is not valid.");
                        }
                    }
                    else
                    {
                        throw new Exception("Invalid SessionId or EmployeeId.");
                    }
                    #endregion
                }
                else
                {
                    throw new Exception(requestData);
                }


            }
            catch (Exception ex)
            {
                row = new Dictionary<string, object>();
                row.Add("Status", "error");
                row.Add("StatusMsg", ex.Message.ToString());
                rows.Add(row);
                returnResult = js.Serialize(rows);
            }

            return returnResult.Replace("u0026", "&");
        }

        /// <summary>
        /// Updates an employee's profile from the first row of the request after the session check.
        /// Date fields are parsed first, and a non-blank ProfilePhoto is decoded from base64 and
        /// saved as a .jpg under profile-photo. Employee_Profile_Update then runs with the fields
        /// and the saved file name. Success returns a flat array
        /// [{"Status":"success","StatusMsg":...}] rather than the nested responseData shape used by
        /// the lookups.
        /// </summary>
        public string Employee_Update_Profile_Via_App(string requestData)
        {
            string returnResult = "";
            JavaScriptSerializer js = new JavaScriptSerializer();
            List<Dictionary<string, object>> rows = new List<Dictionary<string, object>>();
            Dictionary<string, object> row;
            try
            {
                // Validation Starts
                DataSet dsRequestData = Helper.convertJsonStringToDataSet(requestData);

                if (dsRequestData.Tables[0].Rows.Count > 0)
                {
                    DataTable dtF = dsRequestData.Tables[0];

                    // Each required column is checked in order, and the first missing one ends the
                    // call. Apart from EmployeeId, the error message is only the bare column name,
                    // for example "BloodGroup". DeviceID is not required by this method.
                    if (!dtF.Columns.Contains("EmployeeId"))
                        throw new Exception("EmployeeId Missing");
                    if (!dtF.Columns.Contains("FirstName"))
                        throw new Exception("FirstName");
                    if (!dtF.Columns.Contains("MiddleName"))
                        throw new Exception("MiddleName");
                    if (!dtF.Columns.Contains("LastName"))
                        throw new Exception("LastName");
                    if (!dtF.Columns.Contains("Gender"))
                        throw new Exception("Gender");
                    if (!dtF.Columns.Contains("DateOfBirth"))
                        throw new Exception("DateOfBirth");
                    if (!dtF.Columns.Contains("MaritalStatus"))
                        throw new Exception("MaritalStatus");
                    if (!dtF.Columns.Contains("BloodGroup"))
                        throw new Exception("BloodGroup");
                    if (!dtF.Columns.Contains("SpouseName"))
                        throw new Exception("SpouseName");
                    if (!dtF.Columns.Contains("Qualification"))
                        throw new Exception("Qualification");
                    if (!dtF.Columns.Contains("AadharCardNo"))
                        throw new Exception("AadharCardNo");
                    if (!dtF.Columns.Contains("DateOfJoining"))
                        throw new Exception("DateOfJoining");
                    if (!dtF.Columns.Contains("DateOfResignation"))
                        throw new Exception("DateOfResignation");

                    if (!dtF.Columns.Contains("LastDateOfWork"))
                        throw new Exception("LastDateOfWork");
                    if (!dtF.Columns.Contains("OfficialEmailId"))
                        throw new Exception("OfficialEmailId");
                    if (!dtF.Columns.Contains("PrimaryVehicleDetail"))
                        throw new Exception("PrimaryVehicleDetail");
                    if (!dtF.Columns.Contains("ContactNo"))
                        throw new Exception("ContactNo");
                    if (!dtF.Columns.Contains("Address1"))
                        throw new Exception("Address1");
                    if (!dtF.Columns.Contains("Address2"))
                        throw new Exception("Address2");
                    if (!dtF.Columns.Contains("StateId"))
                        throw new Exception("StateId");
                    if (!dtF.Columns.Contains("CityId"))
                        throw new Exception("CityId");
                    if (!dtF.Columns.Contains("PinCode"))
                        throw new Exception("PinCode");
                    if (!dtF.Columns.Contains("CityAreaId"))
                        throw new Exception("CityAreaId");
                    if (!dtF.Columns.Contains("OtherEmailId"))
                        throw new Exception("OtherEmailId");
                    if (!dtF.Columns.Contains("PanCardNo"))
                        throw new Exception("PanCardNo");
                    if (!dtF.Columns.Contains("BankName"))
                        throw new Exception("BankName");
                    if (!dtF.Columns.Contains("BankBranch"))
                        throw new Exception("BankBranch");
                    if (!dtF.Columns.Contains("BankAccountNo"))
                        throw new Exception("BankAccountNo");
                    if (!dtF.Columns.Contains("IFSCCode"))
                        throw new Exception("IFSCCode");
                    if (!dtF.Columns.Contains("EmergencyContactNo"))
                        throw new Exception("EmergencyContactNo");
                    if (!dtF.Columns.Contains("UANPFNo"))
                        throw new Exception("UANPFNo");
                    if (!dtF.Columns.Contains("Remark"))
                        throw new Exception("Remark");
                    if (!dtF.Columns.Contains("TotalExperience"))
                        throw new Exception("TotalExperience");
                    if (!dtF.Columns.Contains("LastCompany"))
                        throw new Exception("LastCompany");
                    if (!dtF.Columns.Contains("LastDesignation"))
                        throw new Exception("LastDesignation");
                    if (!dtF.Columns.Contains("ProfilePhoto"))
                        throw new Exception("ProfilePhoto");

                    // Validation Ends

                    // Start Validate Session
                    string EmployeeId = Convert.ToString(dtF.Rows[0]["EmployeeId"]);
                    // SessionId has no presence check in the list above. If the column is absent,
                    // the DataRow indexer throws ArgumentException, and its message becomes the
                    // StatusMsg.
                    string sessionId = Convert.ToString(dtF.Rows[0]["SessionId"]);
                    string FirstName = Convert.ToString(dtF.Rows[0]["FirstName"]);
                    string MiddleName = Convert.ToString(dtF.Rows[0]["MiddleName"]);
                    string LastName = Convert.ToString(dtF.Rows[0]["LastName"]);
                    string Gender = Convert.ToString(dtF.Rows[0]["Gender"]);

                    string DateOfBirth = Convert.ToString(dtF.Rows[0]["DateOfBirth"]);
                    string MaritalStatus = Convert.ToString(dtF.Rows[0]["MaritalStatus"]);
                    string BloodGroup = Convert.ToString(dtF.Rows[0]["BloodGroup"]);
                    string SpouseName = Convert.ToString(dtF.Rows[0]["SpouseName"]);
                    string Qualification = Convert.ToString(dtF.Rows[0]["Qualification"]);
                    string AadharCardNo = Convert.ToString(dtF.Rows[0]["AadharCardNo"]);
                    string DateOfJoining = Convert.ToString(dtF.Rows[0]["DateOfJoining"]);
                    string DateOfResignation = Convert.ToString(dtF.Rows[0]["DateOfResignation"]);
                    string LastDateOfWork = Convert.ToString(dtF.Rows[0]["LastDateOfWork"]);

                    string OfficialEmailId = Convert.ToString(dtF.Rows[0]["OfficialEmailId"]);
                    string PrimaryVehicleDetail = Convert.ToString(dtF.Rows[0]["PrimaryVehicleDetail"]);
                    string ContactNo = Convert.ToString(dtF.Rows[0]["ContactNo"]);
                    string Address1 = Convert.ToString(dtF.Rows[0]["Address1"]);
                    string Address2 = Convert.ToString(dtF.Rows[0]["Address2"]);
                    string StateId = Convert.ToString(dtF.Rows[0]["StateId"]);
                    string CityId = Convert.ToString(dtF.Rows[0]["CityId"]);
                    string PinCode = Convert.ToString(dtF.Rows[0]["PinCode"]);
                    string CityAreaId = Convert.ToString(dtF.Rows[0]["CityAreaId"]);
                    string OtherEmailId = Convert.ToString(dtF.Rows[0]["OtherEmailId"]);
                    string PanCardNo = Convert.ToString(dtF.Rows[0]["PanCardNo"]);
                    string BankName = Convert.ToString(dtF.Rows[0]["BankName"]);
                    string BankBranch = Convert.ToString(dtF.Rows[0]["BankBranch"]);
                    string BankAccountNo = Convert.ToString(dtF.Rows[0]["BankAccountNo"]);
                    string IFSCCode = Convert.ToString(dtF.Rows[0]["IFSCCode"]);
                    string EmergencyContactNo = Convert.ToString(dtF.Rows[0]["EmergencyContactNo"]);
                    string UANPFNo = Convert.ToString(dtF.Rows[0]["UANPFNo"]);
                    string Remark = Convert.ToString(dtF.Rows[0]["Remark"]);
                    string TotalExperience = Convert.ToString(dtF.Rows[0]["TotalExperience"]);
                    string LastCompany = Convert.ToString(dtF.Rows[0]["LastCompany"]);
                    string LastDesignation = Convert.ToString(dtF.Rows[0]["LastDesignation"]);
                    string ProfilePhoto = Convert.ToString(dtF.Rows[0]["ProfilePhoto"]);

                    // Blank or whitespace-only dates become null. Any other value must match
                    // dd/MM/yyyy exactly under the invariant culture. The blank test trims the
                    // value but the parse does not, so surrounding spaces cause a FormatException.
                    // These parses run before the session check, so a malformed date fails the
                    // request before any database call.
                    DateTime? dtDOJ = (DateOfJoining.Trim() != "") ? (Nullable<DateTime>)DateTime.ParseExact(DateOfJoining, @"dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture) : null;
                    DateTime? dtDOB = (DateOfBirth.Trim() != "") ? (Nullable<DateTime>)DateTime.ParseExact(DateOfBirth, @"dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture) : null;
                    DateTime? dtDOR = (DateOfResignation.Trim() != "") ? (Nullable<DateTime>)DateTime.ParseExact(DateOfResignation, @"dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture) : null;
                    DateTime? dtDOW = (LastDateOfWork.Trim() != "") ? (Nullable<DateTime>)DateTime.ParseExact(LastDateOfWork, @"dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture) : null;

                    // The session check from here on is the same as in the lookups: a
                    // one-parameter employee lookup, a pipe split, and an exact compare with the
                    // supplied SessionId.
                    string[] paramName = new[] { "@EmployeeId" };

                    object[] paramValue = new object[] { EmployeeId };

                    List<SqlParameter> sqlParams = new List<SqlParameter>();

                    sqlParams = SqlHelper.Set_SQL_Parameters(paramName, paramValue);

                    object objemp = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure,
                        "Login_Get_By_EmployeeId_4_App_Authentication", sqlParams.ToArray());

                    if (objemp != null)
                    {
                        string[] Emp_result = Convert.ToString(objemp).Split('|');

                        if (Helper.Generate_N_Validate_Session(Emp_result[0], Emp_result[1]) == sessionId)
                        {
                            //Start Save Image as String from ProfilePhoto
                            string ProfilePhotoName = "";
                            byte[] ProfileImageBytes = null;
                            // When ProfilePhoto is blank, nothing is written to disk and
                            // ProfilePhotoName stays empty. That empty string is still sent as
                            // @ProfilePhoto.
                            if (ProfilePhoto.Trim().Length > 0)
                            {
                                // Invalid base64 makes FromBase64String throw FormatException
                                // before any file is created or the update runs.
                                ProfileImageBytes = System.Convert.FromBase64String(ProfilePhoto);
                                // The file name joins FirstName, LastName and EmployeeId with
                                // underscores. For example, "A", "B" and "42" give "A_B_42.jpg".
                                // The .jpg extension is used whatever the decoded bytes contain.
                                ProfilePhotoName = FirstName + "_" + LastName + "_" + EmployeeId.ToString() + ".jpg";
                                // The folder is resolved to an absolute path under the
                                // application's physical root, so the prefix test below compares
                                // two normalised paths.
                                string profilePhotoFolder = Path.GetFullPath(Path.Combine(System.Web.Hosting.HostingEnvironment.ApplicationPhysicalPath, "profile-photo/"));
                                // The trailing separator makes the prefix test exact. Without it,
                                // a path inside a sibling folder whose name only begins with
                                // "profile-photo" would also pass StartsWith.
                                if (!profilePhotoFolder.EndsWith(Path.DirectorySeparatorChar.ToString()))
                                    profilePhotoFolder += Path.DirectorySeparatorChar;
                                // GetFullPath collapses any "." or ".." segments that the name
                                // parts bring in, so the check below sees the real destination.
                                string profilePhotoPath = Path.GetFullPath(Path.Combine(profilePhotoFolder, ProfilePhotoName));
                                // The destination must lie inside the folder, compared ignoring
                                // case, and must have no separator after the folder prefix, so the
                                // file sits directly in the folder. A FirstName, LastName or
                                // EmployeeId holding a separator fails this test and throws before
                                // the database update.
                                if (!profilePhotoPath.StartsWith(profilePhotoFolder, StringComparison.OrdinalIgnoreCase)
                                    || profilePhotoPath.IndexOf(Path.DirectorySeparatorChar, profilePhotoFolder.Length) >= 0)
                                    throw new Exception("Invalid ProfilePhoto name.");
                                // WriteAllBytes replaces any existing file with the same name. The
                                // write happens before Employee_Profile_Update, so if the update
                                // then throws, the new file stays on disk while the response
                                // reports an error.
                                File.WriteAllBytes(profilePhotoPath, ProfileImageBytes);
                            }
                            //End Save Image as String from ProfilePhoto

                            string[] paramName1 = new[] {"@EmployeeId","@FirstName","@MiddleName","@LastName","@Gender",
                                "@DateOfBirth","@MaritalStatus","@BloodGroup","@SpouseName","@Qualification","@AadharCardNo",
                                "@DateOfJoining","@DateOfResignation","@LastDateOfWork","@OfficialEmailId","@PrimaryVehicleDetail","@ContactNo","@Address1",
                                "@Address2","@StateId","@CityId","@PinCode","@CityAreaId","@OtherEmailId","@PanCardNo","@BankName",
                                "@BankBranch","@BankAccountNo","@IFSCCode","@EmergencyContactNo","@UANPFNo","@Remark","@TotalExperience","@LastCompany","@LastDesignation","@ProfilePhoto"};

                            // Each value lines up by index with the name in paramName1, so adding
                            // or moving a field means editing both arrays at the same position.
                            // The dates go in as nullable DateTime values, and @ProfilePhoto
                            // receives the saved file name rather than the image data.
                            object[] paramValue1 = new object[] {EmployeeId,FirstName,MiddleName,LastName,
                                Gender,dtDOB,MaritalStatus,BloodGroup,SpouseName,Qualification,AadharCardNo,
                                dtDOJ,dtDOR,dtDOW,OfficialEmailId,PrimaryVehicleDetail,ContactNo,Address1,Address2,StateId,CityId,PinCode,CityAreaId,
                                OtherEmailId,PanCardNo,BankName,BankBranch,BankAccountNo,IFSCCode,EmergencyContactNo,UANPFNo,
                                Remark,TotalExperience,LastCompany,LastDesignation,ProfilePhotoName
                            };

                            // This new list replaces the one used for the session lookup before
                            // the update's parameters are built.
                            sqlParams = new List<SqlParameter>();

                            sqlParams = SqlHelper.Set_SQL_Parameters(paramName1, paramValue1);

                            // The scalar returned by the update is discarded. Success is reported
                            // whenever this call does not throw.
                            SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Employee_Profile_Update",
                                    sqlParams.ToArray());

                            // The success message text is fixed and does not depend on anything
                            // the procedure returned.
                            row = new Dictionary<string, object>();
                            row.Add("Status", "success");
                            row.Add("StatusMsg", "Profile Successfull Updated");
                            rows.Add(row);

                            returnResult = js.Serialize(rows);

                        }
                        else
                        {
                            throw new Exception("Invalid SessionId or SessionId is not valid.");
                        }
                    }
                    else
                    {
                        throw new Exception("Invalid SessionId or EmployeeId.");
                    }
                }
                else
                {
                    // An empty first table throws with the raw request as the message, so the
                    // error response echoes everything the client sent, including the encoded
                    // photo.
                    throw new Exception(requestData);
                }
            }
            catch (Exception ex)
            {
                // All failures in this method end up here, including missing columns, bad dates,
                // invalid base64, a rejected photo path and database errors, each as Status
                // "error" with the exception message.
                row = new Dictionary<string, object>();
                row.Add("Status", "error");
                row.Add("StatusMsg", ex.Message.ToString());
                rows.Add(row);
                returnResult = js.Serialize(rows);
            }
            return returnResult;
        }

        #endregion

    }
}
