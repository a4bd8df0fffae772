/*
 * Creates, updates, lists, approves and deletes territory standard fare chart entries. Each
 * operation takes a JSON request string and returns a JSON string. Every public method follows the
 * same path: convert the request to a DataSet, require certain columns in its first table, and
 * read only the first row. It then authenticates the caller by regenerating a session value from
 * the login record and comparing it to the supplied SessionId, and calls stored procedures through
 * SqlHelper against the shared connString. Any exception, including deliberate validation
 * failures, is caught and returned as an entry with Status "error" and the exception message.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Runtime.Serialization.Json;
using System.Web.Script.Serialization;
using System.Web;
using System.Security.Cryptography;
using System.Device.Location;
using System.Web.Services;
using System.ServiceModel.Activation;

namespace SynoLia
{
    public partial class Service1 : IService1
    {
        /// <summary>
        /// Sends StandardFareChartId to the save procedure. A value of 0 is a new entry and first
        /// goes through Territory_Standard_Fare_CheckDuplicate_v2; any other value skips that
        /// check. A positive returned id gives a "success" entry.
        /// </summary>
        public string Offline_TerritoryStandardFareChart_Update(string requestData) //Employee
        {
            string returnJson = "";
            // One serializer and one list serve both the success branches and the catch block.
            // Each path adds a single entry to JSONRows before serializing it.
            JavaScriptSerializer jSearializer = new JavaScriptSerializer();
            List<Dictionary<string, object>> JSONRows = new List<Dictionary<string, object>>();
            Dictionary<string, object> JSONRow;
            try
            {
                // Only Tables[0] and its first row are read, so extra request rows are ignored. If
                // the converter yields no tables, the Tables[0] access throws and the catch block
                // reports it.
                DataSet dsRequest = Helper.convertJsonStringToDataSet(requestData);

                // A first table with no rows is rejected by throwing the raw request text. The
                // error response then carries requestData itself as its StatusMsg.
                if (dsRequest.Tables[0].Rows.Count > 0)
                {
                    DataTable dtdsRequest = dsRequest.Tables[0];


                    // Each required column must exist even when its value is empty. The first
                    // missing one stops the request with a "<Name> Missing" message.
                    if (!dtdsRequest.Columns.Contains("StandardFareChartId"))
                        throw new Exception("StandardFareChartId Missing");

                    if (!dtdsRequest.Columns.Contains("DeviceID"))
                        throw new Exception("DeviceID Missing");

                    if (!dtdsRequest.Columns.Contains("EmployeeId"))
                        throw new Exception("EmployeeId Missing");
                    // DataTable column lookups ignore case when only one column matches. So this
                    // check on "SessionID" and the later read of "SessionId" refer to the same
                    // column.
                    if (!dtdsRequest.Columns.Contains("SessionID"))
                        throw new Exception("SessionId Missing");

                    if (!dtdsRequest.Columns.Contains("TerritoryBreakupId"))
                        throw new Exception("TerritoryBreakupId Missing");

                    if (!dtdsRequest.Columns.Contains("TerritoryBreakupName"))
                        throw new Exception("TerritoryBreakupName Missing");

                    if (!dtdsRequest.Columns.Contains("ModeOfTravel"))
                        throw new Exception("ModeOfTravel Missing");

                    if (!dtdsRequest.Columns.Contains("DistanceInKM"))
                        throw new Exception("DistanceInKM Missing");

                    if (!dtdsRequest.Columns.Contains("Fare"))
                        throw new Exception("Fare Missing");

                    if (!dtdsRequest.Columns.Contains("IsActualFare"))
                        throw new Exception("IsActualFare Missing");

                    if (!dtdsRequest.Columns.Contains("IsApproved"))
                        throw new Exception("IsApproved Missing");

                    if (!dtdsRequest.Columns.Contains("TravelTypeId"))
                        throw new Exception("TravelTypeId Missing");


                    string EmployeeId = Convert.ToString(dtdsRequest.Rows[0]["EmployeeId"]);
                    string SessionId = Convert.ToString(dtdsRequest.Rows[0]["SessionId"]);

                    // EmployeeId goes to the authentication procedure as the string read from the
                    // request. It is converted to long only later, inside the authenticated
                    // branch.
                    string[] paramNameArr = new string[] { "@EmployeeId" };
                    object[] paramValuesArr = new object[] { EmployeeId };

                    List<SqlParameter> objParam = new List<SqlParameter>();
                    objParam = SqlHelper.Set_SQL_Parameters(paramNameArr, paramValuesArr);

                    // The authentication procedure's scalar result is the login record. A null
                    // result (no row) leads to the "Invalid SessionId or EmployeeId." error.
                    object obj_r = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", objParam.ToArray());

                    if (obj_r != null)
                    {
                        // The login value is split on '|' and its first two parts feed
                        // Helper.Generate_N_Validate_Session. A value containing no '|' makes
                        // Names_Arr_Login[1] throw, which surfaces as an error response.
                        string[] Names_Arr_Login = Convert.ToString(obj_r).Split('|');


                        // The caller is accepted only if the regenerated session string equals the
                        // request's SessionId. This is an exact, case-sensitive string comparison.
                        if (Helper.Generate_N_Validate_Session(Names_Arr_Login[0], Names_Arr_Login[1]) == SessionId)
                        {

                            // TerritoryBreakupId carries both ends of the route as "from|to"; for
                            // example "12|34" gives from 12 and to 34. A value without '|' or with
                            // non-numeric parts throws and is reported as an error.
                            string[] TerritoryBreakupId_From = Convert.ToString(dtdsRequest.Rows[0]["TerritoryBreakupId"]).Split('|');
                            long TerritoryBreakupId_from = Convert.ToInt64(TerritoryBreakupId_From[0]);
                            long TerritoryBreakupId_to = Convert.ToInt64(TerritoryBreakupId_From[1]);
                            long EMPId = Convert.ToInt64(EmployeeId);
                            string ModeOfTravel = Convert.ToString(dtdsRequest.Rows[0]["ModeOfTravel"]);
                            // Convert.ToDecimal and Convert.ToInt32 throw on empty or non-numeric
                            // values, so DistanceInKM, Fare and IsApproved must be filled in.
                            // IsActualFare is passed on as a string without conversion.
                            decimal DistanceInKM = Convert.ToDecimal(dtdsRequest.Rows[0]["DistanceInKM"]);
                            decimal Fare = Convert.ToDecimal(dtdsRequest.Rows[0]["Fare"]);

                            int IsApproved = Convert.ToInt32(dtdsRequest.Rows[0]["IsApproved"]);

                            string IsActualFare = Convert.ToString(dtdsRequest.Rows[0]["IsActualFare"]);
                            long StandardFareChartId = Convert.ToInt64(dtdsRequest.Rows[0]["StandardFareChartId"]);
                            // An empty or null TravelTypeId becomes 0. Otherwise it is parsed as a
                            // 16-bit value, so a non-numeric value or anything outside
                            // -32768..32767 throws.
                            int TravelTypeId = string.IsNullOrEmpty(Convert.ToString(dtdsRequest.Rows[0]["TravelTypeId"])) ? 0 : Convert.ToInt16(dtdsRequest.Rows[0]["TravelTypeId"]);

                            int Check_Duplicate;
                            // Only new entries (id 0) are checked for an existing chart with the
                            // same employee and from/to pair. Updates skip the check by setting
                            // Check_Duplicate to 0.
                            if (StandardFareChartId == 0)
                            {
                                Check_Duplicate = Territory_Standard_Fare_CheckDuplicate_v2(EMPId, TerritoryBreakupId_from, TerritoryBreakupId_to);
                            }
                            else
                            {
                                Check_Duplicate = 0;
                            }

                            // The duplicate count must be 0 or less to continue. Any positive
                            // value rejects the request with "Standard Fare Chart already exists".
                            if (Check_Duplicate <= 0)
                            {

                                // Names and values are matched by position. Both arrays must keep
                                // the same order and length when a field is added or removed.
                                string[] paramNameArr_Fare = new string[] { "@StandardFareChartId", "@TerritoryBreakUpId_From", "@TerritoryBreakUpId_To", "@EmployeeId", "@ModeOfTravel", "@DistanceInKM", "@Fare", "@IsActualFare", "@IsApproved", "@TravelTypeId" };
                                object[] paramValuesArr_Fare = new object[] { StandardFareChartId, TerritoryBreakupId_from, TerritoryBreakupId_to, EMPId, ModeOfTravel, DistanceInKM, Fare, IsActualFare, IsApproved, TravelTypeId };


                                objParam = new List<SqlParameter>();
                                objParam = SqlHelper.Set_SQL_Parameters(paramNameArr_Fare, paramValuesArr_Fare);

                                // The save procedure's scalar result is taken as the saved chart
                                // id. A null result converts to 0 and is reported as "Not
                                // Created"; a database null value makes Convert.ToInt64 throw
                                // instead.
                                StandardFareChartId = Convert.ToInt64(SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Territory_standard_Fare_Chart_Save", objParam.ToArray()));

                                // The notification recipient is the employee returned by
                                // Helper.getParentEmployeeId for the saver. It is added before the
                                // returned id is checked, so it goes out even when the save yields
                                // no id.
                                long NDE_ReportingEMPId = Helper.getParentEmployeeId(EMPId, connString);

                                Add_Notification_Details(EMPId, "Standard Fare Chart Updated.", "has Updated Standard Fare Chart.", NDE_ReportingEMPId);

                                if (StandardFareChartId > 0)
                                {
                                    JSONRow = new Dictionary<string, object>();
                                    JSONRow.Add("Status", "success");
                                    JSONRow.Add("StatusMsg", "Standard Fare Chart successfully created.kindly wait for approval.");
                                    JSONRows.Add(JSONRow);
                                    returnJson = jSearializer.Serialize(JSONRows);
                                }
                                else
                                {
                                    // This failure branch uses Status "Error" with a capital E,
                                    // while the catch block uses "error". Callers comparing Status
                                    // see both spellings.
                                    JSONRow = new Dictionary<string, object>();
                                    JSONRow.Add("Status", "Error");
                                    JSONRow.Add("StatusMsg", "Standard Fare Chart Not Created.");
                                    JSONRows.Add(JSONRow);
                                    returnJson = jSearializer.Serialize(JSONRows);
                                }

                            }
                            else
                            {
                                throw new Exception("Standard Fare Chart already exists");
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

                else { throw new Exception(requestData); }
            }
            catch (Exception ex)
            {
                // Every failure ends here, whether a validation exception, a conversion error or a
                // database error. It is returned as [{"Status":"error","StatusMsg":message}]
                // rather than propagating to the service host.
                JSONRow = new Dictionary<string, object>();
                JSONRow.Add("Status", "error");
                JSONRow.Add("StatusMsg", ex.Message.ToString());
                JSONRows.Add(JSONRow);
                returnJson = jSearializer.Serialize(JSONRows);
            }

            return returnJson;
        }


        /// <summary>
        /// Asks Territory_standard_Fare_CheckDuplicate for a count of charts matching the employee
        /// and the from/to territory pair. The caller treats any positive result as a duplicate.
        /// </summary>
        public int Territory_Standard_Fare_CheckDuplicate_v2(long EmployeeId, long TerritoryBreakupId_from, long TerritoryBreakupId_to)
        {
            string[] paramNameArr = new string[] { "@EmployeeId", "@TerritoryBreakUpId_From", "@TerritoryBreakUpId_To" };
            object[] paramValuesArr = new object[] { EmployeeId, TerritoryBreakupId_from, TerritoryBreakupId_to };

            List<SqlParameter> objParam = new List<SqlParameter>();
            objParam = SqlHelper.Set_SQL_Parameters(paramNameArr, paramValuesArr);

            // The scalar is converted to a 16-bit value, and null becomes 0. A result above 32767
            // throws OverflowException into the caller, whose catch turns it into an error
            // response.
            int retInteger = Convert.ToInt16(SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Territory_standard_Fare_CheckDuplicate", objParam.ToArray()));

            return retInteger;
        }











        /// <summary>
        /// Passes StandardFareChartId and the authenticated EmployeeId to
        /// Territory_Standard_Fare_Chart_Get. It returns
        /// [{"responseData":[rows],"Status":"success"}] with every column value converted to a
        /// string.
        /// </summary>
        public string Offline_TerritoryStandardFareChart_Get_BM(string requestData) //Employee
        {
            string returnJson = "";
            JavaScriptSerializer jSearializer = new JavaScriptSerializer();
            // JSONRows1 is the outer wrapper and JSONRows collects one dictionary per result row.
            // The catch block appends its error entry to JSONRows, so an exception raised partway
            // through the row loop is serialized after the rows already added.
            List<Dictionary<string, object>> JSONRows1 = new List<Dictionary<string, object>>();
            Dictionary<string, object> JSONRow1;
            List<Dictionary<string, object>> JSONRows = new List<Dictionary<string, object>>();
            Dictionary<string, object> JSONRow;
            try
            {
                DataSet dsRequest = Helper.convertJsonStringToDataSet(requestData);

                if (dsRequest.Tables[0].Rows.Count > 0)
                {
                    DataTable dtdsRequest = dsRequest.Tables[0];

                    if (!dtdsRequest.Columns.Contains("EmployeeId"))
                        throw new Exception("EmployeeId Missing");

                    if (!dtdsRequest.Columns.Contains("SessionID"))
                        throw new Exception("SessionId Missing");

                    if (!dtdsRequest.Columns.Contains("DeviceID"))
                        throw new Exception("DeviceID Missing");

                    if (!dtdsRequest.Columns.Contains("StandardFareChartId"))
                        throw new Exception("StandardFareChartId Missing");



                    string EmployeeId = Convert.ToString(dtdsRequest.Rows[0]["EmployeeId"]);
                    string SessionId = Convert.ToString(dtdsRequest.Rows[0]["SessionId"]);
                    // An empty StandardFareChartId is sent to the procedure as 0 rather than
                    // rejected. A non-empty, non-numeric value still throws.
                    long StandardFareChartId = string.IsNullOrEmpty(Convert.ToString(dtdsRequest.Rows[0]["StandardFareChartId"])) ? 0 : Convert.ToInt64(dtdsRequest.Rows[0]["StandardFareChartId"]);

                    string[] paramNameArr = new string[] { "@EmployeeId" };
                    object[] paramValuesArr = new object[] { EmployeeId };

                    List<SqlParameter> objParam = new List<SqlParameter>();
                    objParam = SqlHelper.Set_SQL_Parameters(paramNameArr, paramValuesArr);

                    object obj_r = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", objParam.ToArray());

                    if (obj_r != null)
                    {
                        string[] Names_Arr_Login = Convert.ToString(obj_r).Split('|');


                        // Same session rule as the update method: the regenerated session must
                        // equal SessionId exactly, or the request fails before any chart data is
                        // read.
                        if (Helper.Generate_N_Validate_Session(Names_Arr_Login[0], Names_Arr_Login[1]) == SessionId)
                        {

                            string[] paramNameArr1 = new string[] { "@StandardFareChartId", "@EmployeeId" };
                            // The employee id sent to the fetch is the authenticated EmployeeId,
                            // converted to long here.
                            object[] paramValuesArr1 = new object[] { StandardFareChartId, Convert.ToInt64(EmployeeId) };


                            objParam = new List<SqlParameter>();
                            objParam = SqlHelper.Set_SQL_Parameters(paramNameArr1, paramValuesArr1);


                            DataSet dsResult = SqlHelper.ExecuteDataset(connString, CommandType.StoredProcedure, "Territory_Standard_Fare_Chart_Get", objParam.ToArray());

                            // A result with no tables or no rows is reported as the error "No
                            // Records Found." rather than as a success with an empty list.
                            if (dsResult.Tables.Count > 0 && dsResult.Tables[0].Rows.Count > 0)
                            {
                                foreach (DataRow dr in dsResult.Tables[0].Rows)
                                {
                                    JSONRow = new Dictionary<string, object>();
                                    // Each column is read by name and converted with ToString, so
                                    // a database null becomes an empty string. A missing column
                                    // throws and turns the whole response into an error.
                                    JSONRow.Add("StandardFareChartId", dr["StandardFareChartId"].ToString());
                                    JSONRow.Add("TerritoryBreakupId_From", dr["TerritoryBreakupId_From"].ToString());
                                    JSONRow.Add("TerritoryBreakupId_To", dr["TerritoryBreakupId_To"].ToString());
                                    JSONRow.Add("TerritoryBreakupName", dr["TerritoryBreakupName"].ToString());
                                    JSONRow.Add("EmployeeId", dr["EmployeeId"].ToString());
                                    JSONRow.Add("ModeOfTravel", dr["ModeOfTravel"].ToString());
                                    JSONRow.Add("DistanceInKM", dr["DistanceInKM"].ToString());
                                    JSONRow.Add("Fare", dr["Fare"].ToString());
                                    JSONRow.Add("IsActualFare", dr["IsActualFare"].ToString());
                                    JSONRow.Add("IsApproved", dr["IsApproved"].ToString());
                                    JSONRow.Add("Status", dr["Status"].ToString());
                                    JSONRow.Add("CreatedDateTime", dr["CreatedDateTime"].ToString());
                                    JSONRow.Add("TravelTypeId", dr["TravelTypeId"].ToString());
                                    JSONRow.Add("TravelTypeName", dr["TravelTypeName"].ToString());
                                    JSONRows.Add(JSONRow);
                                }

                            }
                            else
                            {
                                throw new Exception("No Records Found.");
                            }

                            JSONRow1 = new Dictionary<string, object>();
                            JSONRow1.Add("responseData", JSONRows);
                            JSONRow1.Add("Status", "success");
                            JSONRows1.Add(JSONRow1);
                            returnJson = jSearializer.Serialize(JSONRows1);
                            returnJson = returnJson.Replace("\\u0026", "&").Replace("?", "↔");
                        }
                        else
                        {

                            throw new Exception("Invalid SessionId or SessionId is not valid.");
                        }
                    }
                    else
                    {
                        // A missing login gives the same message as a session mismatch, so the
                        // response does not show which of the two checks failed.
                        throw new Exception("Invalid SessionId or SessionId is not valid.");
                    }
                }

                else { throw new Exception(requestData); }
            }
            catch (Exception ex)
            {
                JSONRow = new Dictionary<string, object>();
                JSONRow.Add("Status", "error");
                JSONRow.Add("StatusMsg", ex.Message.ToString());
                JSONRows.Add(JSONRow);
                returnJson = jSearializer.Serialize(JSONRows);
            }

            // This last replacement runs on both the success text and the error text, rewriting
            // any remaining "u0026" sequence to '&'.
            return returnJson.Replace("u0026", "&");
        }



        /// <summary>
        /// Reads the charts of BMEmployeeId only when Helper.getParentEmployeeId reports EmployeeId
        /// as that employee's parent. It uses Territory_Standard_Fare_Chart_Get_BY_RM and returns
        /// the same row shape and wrapper as the BM read.
        /// </summary>
        public string Offline_TerritoryStandardFareChart_Get_RM(string requestData) //Employee
        {
            string returnJson = "";
            JavaScriptSerializer jSearializer = new JavaScriptSerializer();
            List<Dictionary<string, object>> JSONRows1 = new List<Dictionary<string, object>>();
            Dictionary<string, object> JSONRow1;
            List<Dictionary<string, object>> JSONRows = new List<Dictionary<string, object>>();
            Dictionary<string, object> JSONRow;
            try
            {
                DataSet dsRequest = Helper.convertJsonStringToDataSet(requestData);

                if (dsRequest.Tables[0].Rows.Count > 0)
                {
                    DataTable dtdsRequest = dsRequest.Tables[0];

                    if (!dtdsRequest.Columns.Contains("EmployeeId")) // Here it the ManagerId
                        throw new Exception("EmployeeId Missing");

                    // BMEmployeeId is the employee whose charts are requested; the session is
                    // validated for EmployeeId, not for this id.
                    if (!dtdsRequest.Columns.Contains("BMEmployeeId"))
                        throw new Exception("BMEmployeeId Missing");

                    if (!dtdsRequest.Columns.Contains("SessionID"))
                        throw new Exception("SessionId Missing");

                    if (!dtdsRequest.Columns.Contains("DeviceID"))
                        throw new Exception("DeviceID Missing");

                    if (!dtdsRequest.Columns.Contains("StandardFareChartId"))
                        throw new Exception("StandardFareChartId Missing");



                    string EmployeeId = Convert.ToString(dtdsRequest.Rows[0]["EmployeeId"]);
                    string BMEmployeeId = Convert.ToString(dtdsRequest.Rows[0]["BMEmployeeId"]);
                    string SessionId = Convert.ToString(dtdsRequest.Rows[0]["SessionId"]);
                    long StandardFareChartId = string.IsNullOrEmpty(Convert.ToString(dtdsRequest.Rows[0]["StandardFareChartId"])) ? 0 : Convert.ToInt64(dtdsRequest.Rows[0]["StandardFareChartId"]);

                    string[] paramNameArr = new string[] { "@EmployeeId" };
                    object[] paramValuesArr = new object[] { EmployeeId };

                    List<SqlParameter> objParam = new List<SqlParameter>();
                    objParam = SqlHelper.Set_SQL_Parameters(paramNameArr, paramValuesArr);

                    object obj_r = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", objParam.ToArray());

                    if (obj_r != null)
                    {
                        string[] Names_Arr_Login = Convert.ToString(obj_r).Split('|');


                        if (Helper.Generate_N_Validate_Session(Names_Arr_Login[0], Names_Arr_Login[1]) == SessionId)
                        {

                            // The parent returned for BMEmployeeId must equal EmployeeId exactly.
                            // For example, if employee 57's parent is 12, only a request with
                            // EmployeeId 12 can read 57's charts. Either id failing to parse as
                            // long throws.
                            if (Helper.getParentEmployeeId(Convert.ToInt64(BMEmployeeId), connString) != Convert.ToInt64(EmployeeId))
                                throw new Exception("Invalid BMEmployeeId.");

                            string[] paramNameArr1 = new string[] { "@StandardFareChartId", "@EmployeeId" };
                            // BMEmployeeId, not the caller's id, is passed as @EmployeeId to the
                            // fetch procedure.
                            object[] paramValuesArr1 = new object[] { StandardFareChartId, Convert.ToInt64(BMEmployeeId) };


                            objParam = new List<SqlParameter>();
                            objParam = SqlHelper.Set_SQL_Parameters(paramNameArr1, paramValuesArr1);


                            DataSet dsResult = SqlHelper.ExecuteDataset(connString, CommandType.StoredProcedure, "Territory_Standard_Fare_Chart_Get_BY_RM", objParam.ToArray());

                            if (dsResult.Tables.Count > 0 && dsResult.Tables[0].Rows.Count > 0)
                            {
                                foreach (DataRow dr in dsResult.Tables[0].Rows)
                                {
                                    JSONRow = new Dictionary<string, object>();
                                    JSONRow.Add("StandardFareChartId", dr["StandardFareChartId"].ToString());
                                    JSONRow.Add("TerritoryBreakupId_From", dr["TerritoryBreakupId_From"].ToString());
                                    JSONRow.Add("TerritoryBreakupId_To", dr["TerritoryBreakupId_To"].ToString());
                                    JSONRow.Add("TerritoryBreakupName", dr["TerritoryBreakupName"].ToString());
                                    JSONRow.Add("EmployeeId", dr["EmployeeId"].ToString());
                                    JSONRow.Add("ModeOfTravel", dr["ModeOfTravel"].ToString());
                                    JSONRow.Add("DistanceInKM", dr["DistanceInKM"].ToString());
                                    JSONRow.Add("Fare", dr["Fare"].ToString());
                                    JSONRow.Add("IsActualFare", dr["IsActualFare"].ToString());
                                    JSONRow.Add("IsApproved", dr["IsApproved"].ToString());
                                    JSONRow.Add("Status", dr["Status"].ToString());
                                    JSONRow.Add("CreatedDateTime", dr["CreatedDateTime"].ToString());
                                    JSONRow.Add("TravelTypeId", dr["TravelTypeId"].ToString());
                                    JSONRow.Add("TravelTypeName", dr["TravelTypeName"].ToString());

                                    JSONRows.Add(JSONRow);
                                }

                            }
                            else
                            {
                                throw new Exception("No Records Found.");
                            }

                            JSONRow1 = new Dictionary<string, object>();
                            JSONRow1.Add("responseData", JSONRows);
                            JSONRow1.Add("Status", "success");
                            JSONRows1.Add(JSONRow1);
                            returnJson = jSearializer.Serialize(JSONRows1);
                            returnJson = returnJson.Replace("\\u0026", "&").Replace("?", "↔");
                        }
                        else
                        {

                            throw new Exception("Invalid SessionId or SessionId is not valid.");
                        }
                    }
                    else
                    {
                        throw new Exception("Invalid SessionId or SessionId is not valid.");
                    }
                }

                else { throw new Exception(requestData); }
            }
            catch (Exception ex)
            {
                JSONRow = new Dictionary<string, object>();
                JSONRow.Add("Status", "error");
                JSONRow.Add("StatusMsg", ex.Message.ToString());
                JSONRows.Add(JSONRow);
                returnJson = jSearializer.Serialize(JSONRows);
            }

            return returnJson.Replace("u0026", "&");
        }







        /// <summary>
        /// Sends the authenticated employee's IsApproved value for one chart, together with
        /// ModeOfTravel, DistanceInKM, Fare and TravelTypeId, to
        /// Territory_Standard_Fare_Chart_Approved_Status_RM. It then notifies the employee recorded
        /// against that chart id.
        /// </summary>
        public string Offline_TerritoryStandardFareChart_Approved_Status_BY_RM(string requestData) //Employee
        {
            string returnJson = "";
            JavaScriptSerializer jSearializer = new JavaScriptSerializer();

            List<Dictionary<string, object>> JSONRows = new List<Dictionary<string, object>>();
            Dictionary<string, object> JSONRow;
            try
            {
                DataSet dsRequest = Helper.convertJsonStringToDataSet(requestData);

                // JSONRowsOut holds the success response, while the catch block writes to
                // JSONRows. The two paths build separate lists.
                List<Dictionary<string, object>> JSONRowsOut = new List<Dictionary<string, object>>();
                Dictionary<string, object> JSONRowOut;

                if (dsRequest.Tables[0].Rows.Count > 0)
                {
                    DataTable dtdsRequest = dsRequest.Tables[0];

                    if (!dtdsRequest.Columns.Contains("EmployeeId")) // Here it the ManagerId
                        throw new Exception("EmployeeId Missing");

                    if (!dtdsRequest.Columns.Contains("SessionID"))
                        throw new Exception("SessionId Missing");

                    if (!dtdsRequest.Columns.Contains("DeviceID"))
                        throw new Exception("DeviceID Missing");

                    if (!dtdsRequest.Columns.Contains("StandardFareChartId"))
                        throw new Exception("StandardFareChartId Missing");

                    if (!dtdsRequest.Columns.Contains("IsApproved"))
                        throw new Exception("IsApproved Missing");

                    if (!dtdsRequest.Columns.Contains("ModeOfTravel"))
                        throw new Exception("ModeOfTravel Missing");

                    if (!dtdsRequest.Columns.Contains("DistanceInKM"))
                        throw new Exception("DistanceInKM Missing");

                    if (!dtdsRequest.Columns.Contains("Fare"))
                        throw new Exception("Fare Missing");

                    if (!dtdsRequest.Columns.Contains("TravelTypeId"))
                        throw new Exception("TravelTypeId Missing");


                    string EmployeeId = Convert.ToString(dtdsRequest.Rows[0]["EmployeeId"]);
                    string SessionId = Convert.ToString(dtdsRequest.Rows[0]["SessionId"]);
                    // Empty StandardFareChartId, DistanceInKM, Fare and TravelTypeId all default
                    // to 0. IsApproved stays a string until it is converted for the parameter
                    // list.
                    long StandardFareChartId = string.IsNullOrEmpty(Convert.ToString(dtdsRequest.Rows[0]["StandardFareChartId"])) ? 0 : Convert.ToInt64(dtdsRequest.Rows[0]["StandardFareChartId"]);

                    string IsApproved = Convert.ToString(dtdsRequest.Rows[0]["IsApproved"]);
                    string ModeOfTravel = Convert.ToString(dtdsRequest.Rows[0]["ModeOfTravel"]);
                    // Distance and fare are doubles in this method, whereas the create/update path
                    // reads them as decimal.
                    Double DistanceInKM = string.IsNullOrEmpty(Convert.ToString(dtdsRequest.Rows[0]["DistanceInKM"])) ? 0 : Convert.ToDouble(dtdsRequest.Rows[0]["DistanceInKM"]);
                    Double Fare = string.IsNullOrEmpty(Convert.ToString(dtdsRequest.Rows[0]["Fare"])) ? 0 : Convert.ToDouble(dtdsRequest.Rows[0]["Fare"]);

                    int TravelTypeId = string.IsNullOrEmpty(Convert.ToString(dtdsRequest.Rows[0]["TravelTypeId"])) ? 0 : Convert.ToInt16(dtdsRequest.Rows[0]["TravelTypeId"]);



                    string[] paramNameArr = new string[] { "@EmployeeId" };
                    object[] paramValuesArr = new object[] { EmployeeId };

                    List<SqlParameter> objParam = new List<SqlParameter>();
                    objParam = SqlHelper.Set_SQL_Parameters(paramNameArr, paramValuesArr);

                    object obj_r = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", objParam.ToArray());

                    if (obj_r != null)
                    {
                        string[] Names_Arr_Login = Convert.ToString(obj_r).Split('|');


                        if (Helper.Generate_N_Validate_Session(Names_Arr_Login[0], Names_Arr_Login[1]) == SessionId)
                        {

                            //SP: Territory_Standard_Fare_Chart_Approved_Status_RM
                            //Input:
                            // @StandardFareChartId  
                            //@EmployeeId 
                            //@IsApproved 
                            //@ModeOfTravel 
                            //@DistanceInKM 
                            //@Fare 
                            //@TravelTypeId  

                            string[] paramNameArr1 = new string[] { "@StandardFareChartId", "@EmployeeId", "@IsApproved", "@ModeOfTravel", "@DistanceInKM", "@Fare", "@TravelTypeId" };
                            // IsApproved is converted with Convert.ToInt32 here, so an empty or
                            // non-numeric value throws FormatException and becomes an error
                            // response.
                            object[] paramValuesArr1 = new object[] { StandardFareChartId, Convert.ToInt64(EmployeeId), Convert.ToInt32(IsApproved), ModeOfTravel, DistanceInKM, Fare, TravelTypeId };


                            objParam = new List<SqlParameter>();
                            objParam = SqlHelper.Set_SQL_Parameters(paramNameArr1, paramValuesArr1);


                            // The value returned by ExecuteNonQuery is treated as a row count and
                            // decides below whether a success response is built.
                            long chkPass = SqlHelper.ExecuteNonQuery(connString, CommandType.StoredProcedure, "Territory_Standard_Fare_Chart_Approved_Status_RM", objParam.ToArray());
                            // The employee id recorded against the chart is fetched through a
                            // different ExecuteScalar overload, which takes the chart id as a bare
                            // argument. A null result converts to 0.
                            long SFC_Created_EmpId = Convert.ToInt64(SqlHelper.ExecuteScalar(connString, "EmployeeId_Get_by_TerritoryStandardFareChartId", StandardFareChartId));
                            // The notification goes from the approving employee to the looked-up
                            // employee. It is added before chkPass is checked, so it is sent even
                            // when no rows were affected.
                            Add_Notification_Details(Convert.ToInt64(EmployeeId), "Standard Fare Chart Approved/Rejected", "has Approved/Rejected Standard Fare Chart.", SFC_Created_EmpId);

                            // Only a positive count builds a response. With 0 rows affected,
                            // returnJson stays empty and the method returns an empty string rather
                            // than a JSON status.
                            if (chkPass > 0)
                            {
                                JSONRowOut = new Dictionary<string, object>();
                                JSONRowOut.Add("Status", "success");
                                JSONRowOut.Add("StatusMsg", "Standard Fare Chart Submitted.");
                                JSONRowsOut.Add(JSONRowOut);
                                returnJson = jSearializer.Serialize(JSONRowsOut);
                                returnJson = returnJson.Replace("\\u0026", "&").Replace("\\u003c", "<").Replace("\\u003e", ">");
                            }
                        }
                        else
                        {

                            throw new Exception("Invalid SessionId or SessionId is not valid.");
                        }
                    }
                    else
                    {
                        throw new Exception("Invalid SessionId or SessionId is not valid.");
                    }
                }

                else { throw new Exception(requestData); }
            }
            catch (Exception ex)
            {
                JSONRow = new Dictionary<string, object>();
                JSONRow.Add("Status", "error");
                JSONRow.Add("StatusMsg", ex.Message.ToString());
                JSONRows.Add(JSONRow);
                returnJson = jSearializer.Serialize(JSONRows);
            }

            return returnJson.Replace("u0026", "&");
        }






        /// <summary>
        /// Sends StandardFareChartId, the authenticated EmployeeId and IsApproved to
        /// Territory_standard_Fare_Chart_delete. It reports success when the call affects at least
        /// one row, and the result is not wrapped in responseData.
        /// </summary>
        public string Offline_TerritoryStandardFareChart_delete_by_BM(string requestData) //Employee
        {
            string returnJson = "";
            JavaScriptSerializer jSearializer = new JavaScriptSerializer();

            List<Dictionary<string, object>> JSONRows = new List<Dictionary<string, object>>();
            Dictionary<string, object> JSONRow;
            try
            {
                DataSet dsRequest = Helper.convertJsonStringToDataSet(requestData);

                if (dsRequest.Tables[0].Rows.Count > 0)
                {
                    DataTable dtdsRequest = dsRequest.Tables[0];

                    if (!dtdsRequest.Columns.Contains("StandardFareChartId"))
                        throw new Exception("StandardFareChartId Missing");

                    if (!dtdsRequest.Columns.Contains("DeviceID"))
                        throw new Exception("DeviceID Missing");

                    if (!dtdsRequest.Columns.Contains("EmployeeId"))
                        throw new Exception("EmployeeId Missing");
                    if (!dtdsRequest.Columns.Contains("SessionID"))
                        throw new Exception("SessionId Missing");

                    if (!dtdsRequest.Columns.Contains("IsApproved"))
                        throw new Exception("IsApproved Missing");


                    string EmployeeId = Convert.ToString(dtdsRequest.Rows[0]["EmployeeId"]);
                    string SessionId = Convert.ToString(dtdsRequest.Rows[0]["SessionId"]);

                    string[] paramNameArr = new string[] { "@EmployeeId" };
                    object[] paramValuesArr = new object[] { EmployeeId };

                    List<SqlParameter> objParam = new List<SqlParameter>();
                    objParam = SqlHelper.Set_SQL_Parameters(paramNameArr, paramValuesArr);

                    object obj_r = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", objParam.ToArray());

                    if (obj_r != null)
                    {
                        string[] Names_Arr_Login = Convert.ToString(obj_r).Split('|');


                        if (Helper.Generate_N_Validate_Session(Names_Arr_Login[0], Names_Arr_Login[1]) == SessionId)
                        {


                            // These values are parsed only after the session check. A non-numeric
                            // IsApproved or StandardFareChartId therefore fails inside the
                            // authenticated branch and is reported by the catch block.
                            long EMPId = Convert.ToInt64(EmployeeId);
                            int IsApproved = Convert.ToInt32(dtdsRequest.Rows[0]["IsApproved"]);

                            long StandardFareChartId = Convert.ToInt64(dtdsRequest.Rows[0]["StandardFareChartId"]);


                            string[] paramNameArrFare = new string[] { "@StandardFareChartId", "@EmployeeId", "@IsApproved" };
                            object[] paramValuesArrFare = new object[] { StandardFareChartId, EMPId, IsApproved };


                            objParam = new List<SqlParameter>();
                            objParam = SqlHelper.Set_SQL_Parameters(paramNameArrFare, paramValuesArrFare);

                            // The row count from ExecuteNonQuery is stored back into
                            // StandardFareChartId. After this line the variable holds that count,
                            // not the chart id.
                            StandardFareChartId = Convert.ToInt64(SqlHelper.ExecuteNonQuery(connString, CommandType.StoredProcedure, "Territory_standard_Fare_Chart_delete", objParam.ToArray()));
                            // Zero rows affected gives Status "Error" with a "Not Deleted" message
                            // without passing through the catch block.
                            if (StandardFareChartId > 0)
                            {
                                JSONRow = new Dictionary<string, object>();
                                JSONRow.Add("Status", "success");
                                JSONRow.Add("StatusMsg", "Territory Standard Fare Chart Detail successfully Deleted");
                                JSONRows.Add(JSONRow);
                                returnJson = jSearializer.Serialize(JSONRows);
                            }
                            else
                            {
                                JSONRow = new Dictionary<string, object>();
                                JSONRow.Add("Status", "Error");
                                JSONRow.Add("StatusMsg", "Territory Standard Fare Chart Detail Not Deleted.");
                                JSONRows.Add(JSONRow);
                                returnJson = jSearializer.Serialize(JSONRows);
                            }
                        }
                        else
                        {

                            throw new Exception("Invalid SessionId or SessionId is not valid.");
                        }
                    }
                    else
                    {
                        // The null-login message here matches the create/update method and differs
                        // from the one used by the read and approval methods.
                        throw new Exception("Invalid SessionId or EmployeeId.");
                    }
                }

                else { throw new Exception(requestData); }
            }
            catch (Exception ex)
            {
                JSONRow = new Dictionary<string, object>();
                JSONRow.Add("Status", "error");
                JSONRow.Add("StatusMsg", ex.Message.ToString());
                JSONRows.Add(JSONRow);
                returnJson = jSearializer.Serialize(JSONRows);
            }

            // Unlike the read and approval methods, no u0026 replacement is applied to the
            // returned text.
            return returnJson;
        }
    }
}
