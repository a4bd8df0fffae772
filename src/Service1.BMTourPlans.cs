/*
 * Serves mobile-app requests for building tour plans: two searches list the business partners an
 * employee can visit, one endpoint saves a plan with its partner list, and one checks whether a
 * plan already exists for a date. Each public string method turns its JSON request into a DataSet
 * whose first table's first row holds the fields. It checks the required columns, then rebuilds a
 * session value from the employee's stored login data and compares it with the SessionId sent,
 * before any plan data is read or written. Replies are JSON lists: one object with responseData
 * and Status "success", or one object with Status "error" and the exception message. The last
 * three methods wrap single stored procedures that return scalars, and TourPlan_CheckDuplicate is
 * the one that both the save and the date check call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Configuration;
using System.Web.Script.Serialization;
using System.Data;
using System.Data.SqlClient;
using System.ServiceModel.Activation;
using System.ServiceModel.Channels;
using System.ServiceModel.Web;
using System.ServiceModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;

namespace SynoLia
{
    public partial class Service1 : IService1
    {
        #region Search

        /// <summary>
        /// Lists partners for an employee: stockists when CustomerTypeId equals PartyType.Stockist,
        /// otherwise partners of that customer type whose best visit day matches DayOfWeek. Each
        /// failure, including validation and lookup misses, is thrown inside the try, so the catch
        /// turns it into an error JSON instead of letting it reach the caller.
        /// </summary>
        public String TourPlan_Search_BusinessPartner(String requestData)
        {
            String returnString = "";
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            // Collects one dictionary per result row; the catch also appends its error entry to
            // this list, so any rows gathered before a failure come out ahead of that entry.
            List<Dictionary<string, object>> responseFields = new List<Dictionary<string, object>>();
            Dictionary<string, object> data;
            // Outer list that wraps responseFields, so the success JSON is an array holding one
            // object.
            List<Dictionary<string, object>> response = new List<Dictionary<string, object>>();
            try
            {
                // The request's fields are read from row 0 of the first table; an empty first
                // table is rejected in the matching else branch, which uses the raw request text
                // as the error message.
                DataSet dsJSON = Helper.convertJsonStringToDataSet(requestData);
                if (dsJSON.Tables[0].Rows.Count > 0)
                {
                    DataTable dt = (DataTable)dsJSON.Tables[0];
                    List<SqlParameter> spList = new List<SqlParameter>();


                    // DataTable column lookups ignore case, so the SessionID check also accepts
                    // the SessionId column read below. The checks run in order, and the first
                    // missing column decides the message.
                    if (!dt.Columns.Contains("EmployeeId")) { throw new Exception("EmployeeId Missing"); }
                    if (!dt.Columns.Contains("SessionID")) { throw new Exception("SessionId Missing"); }
                    if (!dt.Columns.Contains("DeviceID")) { throw new Exception("DeviceID Missing"); }



                    if (!dt.Columns.Contains("CustomerTypeId")) { throw new Exception("CustomerTypeId Missing"); }
                    if (!dt.Columns.Contains("DayOfWeek")) { throw new Exception("DayOfWeek Missing"); }


                    string EmployeeId = Convert.ToString(dt.Rows[0]["EmployeeId"]);
                    string SessionId = Convert.ToString(dt.Rows[0]["SessionId"]);
                    // An empty CustomerTypeId becomes 0; any other value must convert to a 16-bit
                    // integer, otherwise the conversion throws and its message comes back as
                    // StatusMsg.
                    int CustomerTypeId = (Convert.ToString(dt.Rows[0]["CustomerTypeId"]) == "" ? 0 : Convert.ToInt16(dt.Rows[0]["CustomerTypeId"]));
                    string DayOfWeek = Convert.ToString(dt.Rows[0]["DayOfWeek"]);


                    String[] paramName4 = { "@EmployeeId" };
                    object[] paramValue4 = { EmployeeId };
                    spList = new List<SqlParameter>();
                    spList = SqlHelper.Set_SQL_Parameters(paramName4, paramValue4);
                    // Fetches the employee's stored login data as one scalar; null means there is
                    // no login row for this id, which the outer else reports.
                    object authenticationObj = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", spList.ToArray());
                    if (authenticationObj != null)
                    {
                        // The scalar must hold at least two '|'-separated parts, and the first two
                        // feed the session generator; a value without '|' fails with an index
                        // error that the catch reports.
                        string[] emphashObj = Convert.ToString(authenticationObj).Split('|');
                        string newSessionId = Helper.Generate_N_Validate_Session(emphashObj[0], emphashObj[1]);

                        // Ordinal, case-sensitive comparison: the client must send exactly the
                        // value the generator yields for the stored login data, or the request
                        // stops here.
                        if (newSessionId == SessionId)
                        {
                            DataSet ds = new DataSet();
                            if (CustomerTypeId == (int)PartyType.Stockist)
                            {
                                // Stockists come from a separate procedure called with the
                                // positional values 0 and the employee id; DayOfWeek plays no part
                                // on this path.
                                ds = SqlHelper.ExecuteDataset(connString, "StockistMaster_Get_4_App", 0, Convert.ToInt64(EmployeeId));
                            }
                            else
                            {
                                String[] parameterName1 = new string[] { "@EmployeeId", "@CustomerType", "@BestDaytoVisit" };
                                object[] parameterValue1 = new object[] { Convert.ToInt64(EmployeeId), CustomerTypeId, DayOfWeek };

                                spList = new List<SqlParameter>();
                                spList = SqlHelper.Set_SQL_Parameters(parameterName1, parameterValue1);
                                // Non-stockist partners are filtered by employee, customer type
                                // and the day string exactly as the client sent it.
                                ds = SqlHelper.ExecuteDataset(connString, CommandType.StoredProcedure, "TourPlan_Search_BusinessPartner", spList.ToArray());
                            }
                            // A DataSet with no tables and a first table with no rows both end in
                            // the same 'No Records Found.' error.
                            if (ds.Tables.Count > 0)
                            {
                                if (ds.Tables[0].Rows.Count > 0)
                                {
                                    if (CustomerTypeId == (int)PartyType.Stockist)
                                    {
                                        // Stockist rows are mapped onto the partner field names so
                                        // the app reads both kinds alike: StockistId becomes
                                        // BusinessPartnerId, StockistName becomes FirstName,
                                        // StockistCode becomes BusinessName, and LastName is
                                        // blank.
                                        foreach (DataRow dr in ds.Tables[0].Rows)
                                        {
                                            data = new Dictionary<string, object>();
                                            data.Add("BusinessPartnerId", dr["StockistId"]);
                                            data.Add("FirstName", dr["StockistName"]);
                                            data.Add("LastName", "");
                                            data.Add("CustomerTypeId", "2"); //Distributor by Default
                                            data.Add("BusinessName", dr["StockistCode"]);
                                            responseFields.Add(data);
                                        }
                                    }
                                    else
                                    {
                                        foreach (DataRow dr in ds.Tables[0].Rows)
                                        {
                                            data = new Dictionary<string, object>();

                                            // Copies only the listed columns, in the order the
                                            // result set returns them. A listed column that is
                                            // absent from the result is left out of that row's
                                            // object. Column names are unique within a DataTable,
                                            // so Add cannot hit a duplicate key.
                                            foreach (DataColumn drc in ds.Tables[0].Columns)
                                            {
                                                if (Convert.ToString(drc.ColumnName) == "BusinessPartnerId")
                                                {
                                                    data.Add(drc.ColumnName, dr[drc]);
                                                }
                                                else if (Convert.ToString(drc.ColumnName) == "Code")
                                                {
                                                    data.Add(drc.ColumnName, dr[drc]);
                                                }
                                                else if (Convert.ToString(drc.ColumnName) == "FirstName")
                                                {
                                                    data.Add(drc.ColumnName, dr[drc]);
                                                }
                                                else if (Convert.ToString(drc.ColumnName) == "LastName")
                                                {
                                                    data.Add(drc.ColumnName, dr[drc]);
                                                }
                                                else if (Convert.ToString(drc.ColumnName) == "CustomerTypeName")
                                                {
                                                    data.Add(drc.ColumnName, dr[drc]);
                                                }
                                                else if (Convert.ToString(drc.ColumnName) == "BusinessName")
                                                {
                                                    data.Add(drc.ColumnName, dr[drc]);
                                                }
                                                else if (Convert.ToString(drc.ColumnName) == "BestDaytoVisit")
                                                {
                                                    data.Add(drc.ColumnName, dr[drc]);
                                                }

                                                else if (Convert.ToString(drc.ColumnName) == "CustomerTypeId")
                                                {
                                                    data.Add(drc.ColumnName, dr[drc]);
                                                }
                                            }

                                            responseFields.Add(data);
                                        }
                                    }
                                    // Success shape: [{ responseData: [rows], Status: 'success'
                                    // }].
                                    data = new Dictionary<string, object>
                                    {
                                        { "responseData", responseFields },
                                        { "Status", "success" }
                                    };
                                    response.Add(data);
                                    returnString = serializer.Serialize(response);
                                    returnString = returnString.Replace("\\u0026", "&");
                                }
                                else
                                {
                                    throw new Exception("No Records Found.");
                                }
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
                }
                else
                {
                    throw new Exception(requestData);
                }
            }
            catch (Exception ex)
            {
                // Error shape: [{ Status: 'error', StatusMsg: message }], with no responseData
                // key.
                data = new Dictionary<string, object>();
                data.Add("Status", "error");
                data.Add("StatusMsg", ex.Message.ToString());
                responseFields.Add(data);
                returnString = serializer.Serialize(responseFields);
            }
            // A second pass replaces the bare text u0026 as well, so the error JSON goes through
            // it too; on the success path the escape is already gone by this point.
            return returnString.Replace("u0026", "&");
        }

        /// <summary>
        /// Extends the search with TourPlanType: 0 keeps the behaviour of
        /// TourPlan_Search_BusinessPartner, 2 lists the approved partners of one beat, and 3 lists
        /// partners in named areas; every mode adds an AreaName field. Any other TourPlanType
        /// leaves the DataSet without tables and ends as 'No Records Found.'.
        /// </summary>
        public String TourPlan_Search_BusinessPartner_Advanced(String requestData)
        {
            String returnString = "";
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            List<Dictionary<string, object>> responseFields = new List<Dictionary<string, object>>();
            Dictionary<string, object> data;
            List<Dictionary<string, object>> response = new List<Dictionary<string, object>>();
            try
            {
                DataSet dsJSON = Helper.convertJsonStringToDataSet(requestData);
                if (dsJSON.Tables[0].Rows.Count > 0)
                {
                    DataTable dt = (DataTable)dsJSON.Tables[0];
                    List<SqlParameter> spList = new List<SqlParameter>();


                    if (!dt.Columns.Contains("EmployeeId")) { throw new Exception("EmployeeId Missing"); }
                    if (!dt.Columns.Contains("SessionID")) { throw new Exception("SessionId Missing"); }
                    if (!dt.Columns.Contains("DeviceID")) { throw new Exception("DeviceID Missing"); }

                    if (!dt.Columns.Contains("CustomerTypeId")) { throw new Exception("CustomerTypeId Missing"); }
                    if (!dt.Columns.Contains("DayOfWeek")) { throw new Exception("DayOfWeek Missing"); }
                    if (!dt.Columns.Contains("TourPlanType")) { throw new Exception("TourPlanType Missing"); }
                    // The column is required even for modes that do not use it; its own message
                    // asks callers to send 0 rather than leave it out.
                    if (!dt.Columns.Contains("TerritoryMarketDetailId")) { throw new Exception("TerritoryMarketDetailId Missing. Pass 0 if not applicable"); }

                    // AreaName is optional; a missing column or an empty value yields an empty
                    // string, and the type 3 procedure receives that string as is.
                    string AreaName = dt.Columns.Contains("AreaName") ? Convert.ToString(dt.Rows[0]["AreaName"]) : "";
                    // Builds a quoted, comma-separated list: each name is wrapped in single quotes
                    // and any inner quote is doubled, so North,St Mary's becomes 'North','St
                    // Mary''s'. Spaces next to the commas stay inside the quotes.
                    AreaName = string.IsNullOrEmpty(AreaName) ? "" : string.Join(",", AreaName.Split(',').Select(x => $"'{x.Replace("'", "''")}'").ToList());


                    string EmployeeId = Convert.ToString(dt.Rows[0]["EmployeeId"]);
                    string SessionId = Convert.ToString(dt.Rows[0]["SessionId"]);
                    int CustomerTypeId = (Convert.ToString(dt.Rows[0]["CustomerTypeId"]) == "" ? 0 : Convert.ToInt16(dt.Rows[0]["CustomerTypeId"]));
                    string DayOfWeek = Convert.ToString(dt.Rows[0]["DayOfWeek"]);
                    // An empty or null TourPlanType means 0; like CustomerTypeId, any other value
                    // must fit a 16-bit integer.
                    int TourPlanType = (string.IsNullOrEmpty(Convert.ToString(dt.Rows[0]["TourPlanType"])) ? 0 : Convert.ToInt16(dt.Rows[0]["TourPlanType"]));
                    // An empty value means 0, which the type 2 branch refuses.
                    long TerritoryMarketDetailId = (string.IsNullOrEmpty(Convert.ToString(dt.Rows[0]["TerritoryMarketDetailId"])) ? 0 : Convert.ToInt64(dt.Rows[0]["TerritoryMarketDetailId"]));

                    String[] paramName4 = { "@EmployeeId" };
                    object[] paramValue4 = { EmployeeId };
                    spList = new List<SqlParameter>();
                    spList = SqlHelper.Set_SQL_Parameters(paramName4, paramValue4);
                    // Same login lookup and session comparison as in
                    // TourPlan_Search_BusinessPartner, with the same error messages.
                    object authenticationObj = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", spList.ToArray());
                    if (authenticationObj != null)
                    {
                        string[] emphashObj = Convert.ToString(authenticationObj).Split('|');
                        string newSessionId = Helper.Generate_N_Validate_Session(emphashObj[0], emphashObj[1]);

                        if (newSessionId == SessionId)
                        {
                            DataSet ds = new DataSet();
                            // Stockists are listed only in mode 0; a stockist request in mode 2 or
                            // 3 takes the beat or area branch instead.
                            if (CustomerTypeId == (int)PartyType.Stockist && TourPlanType == 0)
                            {
                                ds = SqlHelper.ExecuteDataset(connString, "StockistMaster_Get_4_App", 0, Convert.ToInt64(EmployeeId));
                            }
                            else if (TourPlanType == 0)
                            {
                                String[] parameterName1 = new string[] { "@EmployeeId", "@CustomerType", "@BestDaytoVisit", "@AreaName" };
                                // Mode 0 passes an empty @AreaName, so only the employee, type and
                                // day values are supplied to the procedure.
                                object[] parameterValue1 = new object[] { Convert.ToInt64(EmployeeId), CustomerTypeId, DayOfWeek, "" };

                                spList = new List<SqlParameter>();
                                spList = SqlHelper.Set_SQL_Parameters(parameterName1, parameterValue1);
                                ds = SqlHelper.ExecuteDataset(connString, CommandType.StoredProcedure, "TourPlan_Search_BusinessPartner", spList.ToArray());
                            }
                            else if (TourPlanType == 2)
                            {
                                // Mode 2 needs a positive beat id; 0 or a negative id is refused
                                // before any query runs.
                                if (TerritoryMarketDetailId > 0)
                                {
                                    ds = SqlHelper.ExecuteDataset(connString, "TerritoryMarketBusinessPartner_Get", TerritoryMarketDetailId);
                                }
                                else
                                {
                                    throw new Exception("Invalid Patch/Beat. Please select appropriate Patch/Beat");
                                }
                            }
                            else if (TourPlanType == 3)
                            {
                                // Mode 3 passes the quoted area list built above together with the
                                // employee id; CustomerTypeId and DayOfWeek are not passed.
                                ds = SqlHelper.ExecuteDataset(connString, "TourPlan_Search_BusinessPartner_By_Area", Convert.ToInt64(EmployeeId), AreaName);
                            }

                            if (ds.Tables.Count > 0)
                            {
                                if (ds.Tables[0].Rows.Count > 0)
                                {
                                    // Row mapping repeats the mode test of the query branch, so
                                    // each mode reads the columns returned by its own procedure.
                                    if (CustomerTypeId == (int)PartyType.Stockist && TourPlanType == 0)
                                    {
                                        foreach (DataRow dr in ds.Tables[0].Rows)
                                        {
                                            data = new Dictionary<string, object>();
                                            data.Add("BusinessPartnerId", dr["StockistId"]);
                                            data.Add("FirstName", dr["StockistName"]);
                                            data.Add("LastName", "");
                                            data.Add("CustomerTypeId", "2"); //Distributor by Default
                                            data.Add("BusinessName", dr["StockistCode"]);
                                            // When a row has no AreaName, its StateName is sent in
                                            // that field, so AreaName is null in the reply only
                                            // when both values are null.
                                            data.Add("AreaName", dr["AreaName"] == DBNull.Value ? dr["StateName"] : dr["AreaName"]);
                                            responseFields.Add(data);
                                        }
                                    }
                                    else if (TourPlanType == 0)
                                    {
                                        foreach (DataRow dr in ds.Tables[0].Rows)
                                        {
                                            data = new Dictionary<string, object>();
                                            data.Add("BusinessPartnerId", dr["BusinessPartnerId"]);
                                            data.Add("FirstName", dr["FirstName"]);
                                            data.Add("LastName", dr["LastName"]);
                                            data.Add("BusinessName", dr["BusinessName"]);
                                            data.Add("CustomerTypeId", dr["CustomerTypeId"]);
                                            data.Add("AreaName", dr["AreaName"] == DBNull.Value ? dr["StateName"] : dr["AreaName"]);
                                            responseFields.Add(data);
                                        }
                                    }
                                    else if (TourPlanType == 2)
                                    {
                                        foreach (DataRow dr in ds.Tables[0].Rows)
                                        {
                                            // Only rows whose IsApproved converts to 1 are
                                            // returned, so a beat whose rows are all unapproved
                                            // reaches the empty-list check below.
                                            if (Convert.ToInt16(dr["IsApproved"]) == 1) // Approved BPs
                                            {
                                                data = new Dictionary<string, object>();
                                                data.Add("BusinessPartnerId", dr["BusinessPartnerId"]);
                                                data.Add("FirstName", dr["FirstName"]);
                                                data.Add("LastName", dr["LastName"]);
                                                data.Add("BusinessName", dr["BusinessName"]);
                                                data.Add("CustomerTypeId", dr["CustomerTypeId"]);
                                                data.Add("AreaName", dr["AreaName"] == DBNull.Value ? dr["StateName"] : dr["AreaName"]);
                                                responseFields.Add(data);
                                            }
                                        }
                                    }
                                    else if (TourPlanType == 3)
                                    {
                                        foreach (DataRow dr in ds.Tables[0].Rows)
                                        {
                                            data = new Dictionary<string, object>();
                                            data.Add("BusinessPartnerId", dr["BusinessPartnerId"]);
                                            data.Add("FirstName", dr["FirstName"]);
                                            data.Add("LastName", dr["LastName"]);
                                            data.Add("BusinessName", dr["BusinessName"]);
                                            data.Add("CustomerTypeId", dr["CustomerTypeId"]);
                                            data.Add("AreaName", dr["AreaName"] == DBNull.Value ? dr["StateName"] : dr["AreaName"]);
                                            responseFields.Add(data);
                                        }
                                    }

                                    // This check is needed because the type 2 filter can empty the
                                    // list even when the query returned rows.
                                    if (responseFields.Count > 0)
                                    {
                                        data = new Dictionary<string, object>
                                        {
                                            { "responseData", responseFields },
                                            { "Status", "success" }
                                        };
                                        response.Add(data);
                                    }
                                    else
                                    {
                                        throw new Exception("No Record Found.");
                                    }


                                    returnString = serializer.Serialize(response);
                                    returnString = returnString.Replace("\\u0026", "&");
                                }
                                else
                                {
                                    throw new Exception("No Records Found.");
                                }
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
                }
                else
                {
                    throw new Exception(requestData);
                }
            }
            catch (Exception ex)
            {
                data = new Dictionary<string, object>();
                data.Add("Status", "error");
                data.Add("StatusMsg", ex.Message.ToString());
                responseFields.Add(data);
                returnString = serializer.Serialize(responseFields);
            }
            return returnString.Replace("u0026", "&");
        }

        #endregion

        #region TourPlan

        /// <summary>
        /// Creates or edits a tour plan header and replaces its partner list. A TourPlanId of 0 or
        /// less creates a plan, and a positive id edits one; only edits store their partner rows as
        /// approved. The plan's id, name, employee, weekday and date first go through
        /// TourPlan_CheckDuplicate, and any positive result stops the save.
        /// </summary>
        public String TourPlan_Save(String requestData)
        {
            String returnString = "";
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            List<Dictionary<string, object>> responseFields = new List<Dictionary<string, object>>();
            List<Dictionary<string, object>> responseFields2 = new List<Dictionary<string, object>>();
            Dictionary<string, object> data;

            try
            {
                DataSet dsJSON = Helper.convertJsonStringToDataSet(requestData);
                if (dsJSON.Tables[0].Rows.Count > 0)
                {
                    DataTable dt = (DataTable)dsJSON.Tables[0];
                    // Partner rows come from a second table named PlanDetails in the same request;
                    // if the request lacks it, dt2 is null and the column check on it throws,
                    // which the catch reports as an error.
                    DataTable dt2 = (DataTable)dsJSON.Tables["PlanDetails"];
                    List<SqlParameter> spList = new List<SqlParameter>();

                    if (!dt.Columns.Contains("EmployeeId")) { throw new Exception("EmployeeId Missing"); }
                    if (!dt.Columns.Contains("SessionID")) { throw new Exception("SessionId Missing"); }
                    if (!dt.Columns.Contains("DeviceID")) { throw new Exception("DeviceID Missing"); }
                    if (!dt.Columns.Contains("TourPlanId")) { throw new Exception("TourPlanId Missing"); }
                    if (!dt.Columns.Contains("TourPlanName")) { throw new Exception("TourPlanName Missing"); }
                    if (!dt.Columns.Contains("TourPlanDate")) { throw new Exception("TourPlanDate Missing"); }
                    if (!dt.Columns.Contains("Remark")) { throw new Exception("Remark Missing"); }
                    // The location columns must exist, but their values may be empty; empty values
                    // become 0 further down.
                    if (!dt.Columns.Contains("CustomerTypeId")) { throw new Exception("CustomerTypeId Missing"); }
                    if (!dt.Columns.Contains("StateId")) { throw new Exception("StateId Missing"); }
                    if (!dt.Columns.Contains("CityId")) { throw new Exception("CityId Missing"); }
                    if (!dt.Columns.Contains("CityAreaId")) { throw new Exception("CityAreaId Missing"); }

                    if (!dt2.Columns.Contains("BusinessPartnerId")) { throw new Exception("BusinessPartnerId Missing in Tour Plan Details"); }

                    string EmployeeId = Convert.ToString(dt.Rows[0]["EmployeeId"]);
                    string SessionId = Convert.ToString(dt.Rows[0]["SessionId"]);
                    String[] paramName4 = { "@EmployeeId" };
                    object[] paramValue4 = { EmployeeId };
                    spList = new List<SqlParameter>();
                    spList = SqlHelper.Set_SQL_Parameters(paramName4, paramValue4);
                    // Same login lookup and session comparison as in the searches; nothing is
                    // written until it passes.
                    object authenticationObj = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", spList.ToArray());
                    if (authenticationObj != null)
                    {
                        string[] emphashObj = Convert.ToString(authenticationObj).Split('|');
                        string newSessionId = Helper.Generate_N_Validate_Session(emphashObj[0], emphashObj[1]);
                        if (newSessionId == SessionId)
                        {
                            bool IsEdit = false;
                            long _EmployeeId = Convert.ToInt64(EmployeeId);
                            // CustomerTypeId has no empty fallback here, unlike in the searches,
                            // so an empty or non-numeric value throws and returns as an error;
                            // TourPlanId must likewise hold a number.
                            int _CustomerTypeId = Convert.ToInt16(dt.Rows[0]["CustomerTypeId"]);
                            long _StateId = (Convert.ToString(dt.Rows[0]["StateId"]) == "" ? 0 : Convert.ToInt64(dt.Rows[0]["StateId"]));
                            long _CityId = (Convert.ToString(dt.Rows[0]["CityId"]) == "" ? 0 : Convert.ToInt64(dt.Rows[0]["CityId"]));
                            long _CityAreaId = (Convert.ToString(dt.Rows[0]["CityAreaId"]) == "" ? 0 : Convert.ToInt64(dt.Rows[0]["CityAreaId"]));
                            long _TourPlanId = Convert.ToInt64(dt.Rows[0]["TourPlanId"]);
                            // The edit flag is taken before TourPlan_Save overwrites _TourPlanId
                            // with the id it returns, so it still reflects the id the client sent.
                            IsEdit = _TourPlanId > 0;

                            string _TourPlanName = Convert.ToString(dt.Rows[0]["TourPlanName"]);
                            string _TourPlanDate = Convert.ToString(dt.Rows[0]["TourPlanDate"]);
                            string _Remark = Convert.ToString(dt.Rows[0]["Remark"]);

                            // The date must match dd/MM/yyyy exactly, day before month with a
                            // four-digit year; any other form throws FormatException and comes
                            // back as an error.
                            DateTime _TourPlanDateFormatted = DateTime.ParseExact(_TourPlanDate, "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture);
                            int weekOfMonth = _TourPlanDateFormatted.GetWeekOfMonth();

                            // Weekday name of the same date; ToString uses the server's current
                            // culture, so the name follows that culture's language. The name is
                            // used both in the duplicate check and as the @PreferredDay stored
                            // with the plan.
                            String dayOfWeek = DateTime.ParseExact(_TourPlanDate, "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture).ToString("dddd");

                            // Runs before any write; a result of 0 or less means no clash, and any
                            // positive value raises 'TourPlan detail already exists'.
                            var result = TourPlan_CheckDuplicate(_TourPlanId, _TourPlanName, _EmployeeId, dayOfWeek, _TourPlanDateFormatted);
                            if (result <= 0)
                            {
                                String[] paramName2 = { "@TourPlanId", "@TourPlanName", "@EmployeeId", "@PreferredDay", "@TourPlanDate", "@Remark", "@StateId", "@CityId", "@CityAreaId", "@CustomerTypeId", "@RMEmployeeId", "@ZMEmployeeId" };
                                // @RMEmployeeId and @ZMEmployeeId are sent as 0 from this method,
                                // in the header save and in each detail save.
                                object[] paramValue2 = { _TourPlanId, _TourPlanName, _EmployeeId, dayOfWeek, _TourPlanDateFormatted, _Remark, _StateId, _CityId, _CityAreaId, _CustomerTypeId, 0, 0 };
                                spList = new List<SqlParameter>();
                                spList = SqlHelper.Set_SQL_Parameters(paramName2, paramValue2);
                                // The procedure's scalar becomes the plan id used by the detail
                                // step; a null scalar converts to 0, and detail rows are written
                                // only when the id is positive.
                                _TourPlanId = Convert.ToInt64(SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "TourPlan_Save", spList.ToArray()));

                                if (_TourPlanId > 0)
                                {
                                    // Approval of the detail rows follows IsEdit: rows saved while
                                    // creating a plan are unapproved, and rows saved while editing
                                    // are approved.
                                    bool _IsApproved = IsEdit;
                                    // Existing detail rows are deleted first so the request's list
                                    // fully replaces them; the plan ends up holding only the
                                    // partners sent now, and an empty PlanDetails table leaves it
                                    // with none.
                                    SqlHelper.ExecuteScalar(connString, "TourPlan_Detail_Delete_By_TourPlanId", _TourPlanId);
                                    foreach (DataRow dr in dt2.Rows)
                                    {
                                        Int64 _BusinessPartnerId = Convert.ToInt64(dr["BusinessPartnerId"]);
                                        // Rows with a partner id of 0 or less are skipped, so a
                                        // placeholder row adds nothing.
                                        if (_BusinessPartnerId > 0)
                                        {
                                            String[] paramName5 = { "@TourPlanId", "@BusinessPartnerId", "@IsApproved", "@RMEmployeeId", "@ZMEmployeeId" };
                                            object[] paramValue5 = { _TourPlanId, _BusinessPartnerId, _IsApproved, 0, 0 };
                                            spList = new List<SqlParameter>();
                                            spList = SqlHelper.Set_SQL_Parameters(paramName5, paramValue5);
                                            SqlHelper.ExecuteNonQuery(connString, CommandType.StoredProcedure, "TourPlan_Detail_Save", spList.ToArray());

                                        }
                                    }
                                }

                                data = new Dictionary<string, object>();
                                data.Add("Status", "success");
                                // The same message is returned for new plans and for edits.
                                data.Add("StatusMsg", "Tour Plan successfully created. Kindly wait for approval");
                                responseFields.Add(data);
                                returnString = serializer.Serialize(responseFields);
                            }
                            else
                            {
                                throw new Exception("TourPlan detail already exists");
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
                }
                else
                {
                    throw new Exception(requestData);
                }
            }
            catch (Exception ex)
            {
                data = new Dictionary<string, object>();
                data.Add("Status", "error");
                data.Add("StatusMsg", ex.Message.ToString());
                responseFields.Add(data);
                returnString = serializer.Serialize(responseFields);
            }
            // Returned without the ampersand replacement that the searches apply.
            return returnString;
        }

        /// <summary>
        /// Lets the app test a name and date before saving. Success means TourPlan_CheckDuplicate
        /// returned 0 or less, and a clash comes back as an error whose message is 'failure'.
        /// </summary>
        public String TourPlan_CheckDuplicate_By_Date(String requestData)
        {
            String returnString = "";
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            List<Dictionary<string, object>> responseFields = new List<Dictionary<string, object>>();
            List<Dictionary<string, object>> responseFields2 = new List<Dictionary<string, object>>();
            Dictionary<string, object> data;

            try
            {
                DataSet dsJSON = Helper.convertJsonStringToDataSet(requestData);
                if (dsJSON.Tables[0].Rows.Count > 0)
                {
                    DataTable dt = (DataTable)dsJSON.Tables[0];
                    List<SqlParameter> spList = new List<SqlParameter>();


                    if (!dt.Columns.Contains("EmployeeId")) { throw new Exception("EmployeeId Missing"); }
                    if (!dt.Columns.Contains("SessionID")) { throw new Exception("SessionId Missing"); }
                    if (!dt.Columns.Contains("DeviceID")) { throw new Exception("DeviceID Missing"); }
                    if (!dt.Columns.Contains("TourPlanId")) { throw new Exception("TourPlanId Missing"); }
                    if (!dt.Columns.Contains("TourPlanName")) { throw new Exception("TourPlanName Missing"); }
                    if (!dt.Columns.Contains("TourPlanDate")) { throw new Exception("TourPlanDate Missing"); }


                    string EmployeeId = Convert.ToString(dt.Rows[0]["EmployeeId"]);
                    string SessionId = Convert.ToString(dt.Rows[0]["SessionId"]);
                    String[] paramName4 = { "@EmployeeId" };
                    object[] paramValue4 = { EmployeeId };
                    spList = new List<SqlParameter>();
                    spList = SqlHelper.Set_SQL_Parameters(paramName4, paramValue4);
                    // Same login lookup and session comparison as in the other endpoints.
                    object authenticationObj = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", spList.ToArray());
                    if (authenticationObj != null)
                    {
                        string[] emphashObj = Convert.ToString(authenticationObj).Split('|');
                        string newSessionId = Helper.Generate_N_Validate_Session(emphashObj[0], emphashObj[1]);
                        if (newSessionId == SessionId)
                        {
                            long _EmployeeId = Convert.ToInt64(EmployeeId);
                            long _TourPlanId = Convert.ToInt64(dt.Rows[0]["TourPlanId"]);
                            string _TourPlanName = Convert.ToString(dt.Rows[0]["TourPlanName"]);
                            // Same dd/MM/yyyy parsing as in TourPlan_Save; a date in another form
                            // throws and comes back as an error.
                            DateTime _TourPlanDate = DateTime.ParseExact(Convert.ToString(dt.Rows[0]["TourPlanDate"]), "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture);

                            // Passes an empty string as the preferred day, where TourPlan_Save
                            // passes the weekday name of the date.
                            var result = TourPlan_CheckDuplicate(_TourPlanId, _TourPlanName, _EmployeeId, "", _TourPlanDate);
                            if (result <= 0)
                            {
                                data = new Dictionary<string, object>();
                                data.Add("Status", "success");
                                data.Add("StatusMsg", "success");
                                responseFields.Add(data);
                                returnString = serializer.Serialize(responseFields);
                            }
                            else
                            {
                                throw new Exception("failure");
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
                }
                else
                {
                    throw new Exception(requestData);
                }
            }
            catch (Exception ex)
            {
                data = new Dictionary<string, object>();
                data.Add("Status", "error");
                data.Add("StatusMsg", ex.Message.ToString());
                responseFields.Add(data);
                returnString = serializer.Serialize(responseFields);
            }
            return returnString;
        }

        /// <summary>
        /// Shared clash check: binds the five values by name and returns the procedure's scalar. A
        /// null scalar converts to 0, a DBNull throws InvalidCastException, and a value outside the
        /// 16-bit range throws OverflowException even though the return type is Int32.
        /// </summary>
        public Int32 TourPlan_CheckDuplicate(Int64 TourPlanId, String TourPlanName, Int64 EmployeeId, String PreferredDay, DateTime TourPlanDate)
        {
            String[] paramName5 = { "@TourPlanId", "@TourPlanName", "@EmployeeId", "@PreferredDay", "@TourPlanDate" };
            object[] paramValue5 = { TourPlanId, TourPlanName, EmployeeId, PreferredDay, TourPlanDate };
            List<SqlParameter> spList = new List<SqlParameter>();
            spList = SqlHelper.Set_SQL_Parameters(paramName5, paramValue5);
            return Convert.ToInt16(SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "TourPlan_CheckDuplicate", spList.ToArray()));
        }

        /// <summary>
        /// Takes the same parameters as TourPlan_CheckDuplicate but calls the _v2 procedure and
        /// converts its scalar to 64 bits, so results beyond the 16-bit range come back intact; a
        /// null scalar still converts to 0.
        /// </summary>
        public long TourPlan_CheckDuplicate_v2(Int64 TourPlanId, String TourPlanName, Int64 EmployeeId, String PreferredDay, DateTime TourPlanDate)
        {
            String[] paramName5 = { "@TourPlanId", "@TourPlanName", "@EmployeeId", "@PreferredDay", "@TourPlanDate" };
            object[] paramValue5 = { TourPlanId, TourPlanName, EmployeeId, PreferredDay, TourPlanDate };
            List<SqlParameter> spList = new List<SqlParameter>();
            spList = SqlHelper.Set_SQL_Parameters(paramName5, paramValue5);
            return Convert.ToInt64(SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "TourPlan_CheckDuplicate_v2", spList.ToArray()));
        }

        /// <summary>
        /// Returns the scalar of TourPlan_Exists_4_Deviation for an employee and date. Both a
        /// missing row (null) and a database NULL map to 0, so callers can test the result with
        /// &gt; 0.
        /// </summary>
        public Int64 TourPlan_Exists_4_Deviation(Int64 EmployeeId, DateTime TourPlanDate)
        {
            String[] paramName5 = { "@EmployeeId", "@TourPlanDate" };
            object[] paramValue5 = { EmployeeId, TourPlanDate };
            List<SqlParameter> spList = new List<SqlParameter>();
            spList = SqlHelper.Set_SQL_Parameters(paramName5, paramValue5);
            object result = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "TourPlan_Exists_4_Deviation", spList.ToArray());
            return (result == null || result == DBNull.Value) ? 0 : Convert.ToInt64(result);
        }

        #endregion
    }
}
