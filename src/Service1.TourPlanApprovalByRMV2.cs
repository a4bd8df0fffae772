/*
 * Serves six request handlers that each take a JSON string, turn it into a DataSet and read their
 * parameters from row 0 of its first table. Each one runs in the same order: it checks for
 * required columns, then looks up the employee through the login procedure and compares a
 * recomputed session id with the one sent, and only then calls the tour plan procedures on
 * connString. The five read handlers reshape result rows into string dictionaries and serialize
 * them with JavaScriptSerializer inside a one-element array of responseData and Status "success".
 * The save handler checks every PlanDetails row first, then writes detail and employee rows one at
 * a time and returns a fixed success message. Any exception, whether thrown on purpose as a
 * validation message or raised by a conversion or a database call, is caught and returned as a
 * one-element array of Status "error" and StatusMsg.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Device.Location;
using System.Security.Claims;
using System.Web.Script.Serialization;
using static System.Net.Mime.MediaTypeNames;

namespace SynoLia
{
    public partial class Service1 : IService1
    {
        /// <summary>
        /// Returns the detail rows of one tour plan for a given BMEmployeeId. The request's first
        /// table must carry EmployeeId, SessionID, DeviceID, TourPlanId and BMEmployeeId columns.
        /// </summary>
        public string View_TourPlan_By_RM_v2(string requestData)
        {
            // Every path that returns normally assigns jsonStr, either on the success branch or in
            // the catch block.
            string jsonStr = "";
            JavaScriptSerializer js = new JavaScriptSerializer();
            // resparentRows holds the per-row dictionaries, and routerrows is the outer
            // one-element list that wraps them with the status.
            List<Dictionary<string, object>> resparentRows = new List<Dictionary<string, object>>();
            List<Dictionary<string, object>> routerrows = new List<Dictionary<string, object>>();

            Dictionary<string, object> rowsinnner;
            try
            {
                // If parsing throws, or the DataSet has no table so that Tables[0] throws, the
                // catch block reports that exception's message as StatusMsg.
                DataSet ds = Helper.convertJsonStringToDataSet(requestData);
                // A first table with no rows goes to the else branch, which throws the raw request
                // text, so the caller gets back exactly what it sent as StatusMsg.
                if (ds.Tables[0].Rows.Count > 0)
                {
                    DataTable dt = ds.Tables[0];

                    // The checks run in this order and stop at the first missing column, so a
                    // request missing several columns reports only the earliest one. DataTable
                    // matches column names without regard to case, so SessionID here and SessionId
                    // below reach the same column.
                    if (!dt.Columns.Contains("EmployeeId"))
                        throw new Exception("EmployeeId Missing");
                    if (!dt.Columns.Contains("SessionID"))
                        throw new Exception("SessionId Missing");
                    if (!dt.Columns.Contains("DeviceID"))
                        throw new Exception("DeviceID Missing");
                    if (!dt.Columns.Contains("TourPlanId"))
                        throw new Exception("TourPlanId Missing");
                    if (!dt.Columns.Contains("BMEmployeeId"))
                        throw new Exception("BMEmployeeId Missing");

                    // Convert.ToString turns DBNull into an empty string, so a column that is
                    // present but null passes the checks above and travels on as "".
                    string EmployeeId = Convert.ToString(dt.Rows[0]["EmployeeId"]);
                    string SessionId = Convert.ToString(dt.Rows[0]["SessionId"]);
                    string TourPlanId = Convert.ToString(dt.Rows[0]["TourPlanId"]);
                    string BMEmployeeId = Convert.ToString(dt.Rows[0]["BMEmployeeId"]);

                    // The login lookup gets a single parameter, @EmployeeId, given as parallel
                    // name and value arrays with one entry each.
                    string[] AuthenticationName = { "@EmployeeId" };
                    object[] AuthenticationValues = { EmployeeId };
                    List<SqlParameter> AuthenticationPramitersValues = new List<SqlParameter>();
                    SqlParameter[] AuthenticationPramiters;
                    AuthenticationPramitersValues = SqlHelper.Set_SQL_Parameters(AuthenticationName, AuthenticationValues);
                    AuthenticationPramiters = AuthenticationPramitersValues.ToArray();

                    // A null scalar ends in the "Invalid SessionId or EmployeeId." error. A DBNull
                    // scalar is not null, so it goes on to the split below, where the missing
                    // second part throws an index error that the catch block reports.
                    object resample = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", AuthenticationPramiters);

                    if (resample != null)
                    {
                        // The scalar is split on '|' and only the first two parts are used. A
                        // value with no '|' throws on arr[1].
                        string[] arr = Convert.ToString(resample).Split('|');
                        // Both parts go to Generate_N_Validate_Session. The session id it returns
                        // must equal the sent SessionId under ordinal, case-sensitive string
                        // equality, or the call ends with the "not valid" error.
                        string calSessionId = Helper.Generate_N_Validate_Session(arr[0], arr[1]);
                        if (calSessionId == SessionId)
                        {
                            // This ExecuteDataset overload takes the procedure name followed by
                            // raw values instead of SqlParameter objects. TourPlanId is converted
                            // to Int64 here, so a blank or non-numeric id throws a FormatException
                            // only after the session check has passed.
                            DataSet inmaxds = SqlHelper.ExecuteDataset(connString, "View_TourPlan_By_RM_v2", Convert.ToInt64(TourPlanId), BMEmployeeId);
                            // A DataSet with no tables and a first table with no rows both give
                            // the same "No Records Found." message, so callers cannot tell the two
                            // apart.
                            if (inmaxds.Tables.Count > 0)
                            {
                                if (inmaxds.Tables[0].Rows.Count > 0)
                                {
                                    foreach (DataRow dr in inmaxds.Tables[0].Rows)
                                    {
                                        rowsinnner = new Dictionary<string, object>();

                                        // TourPlanId is echoed from the request rather than read
                                        // from the result, so every row carries the same string.
                                        // The other values are read by column name, and a result
                                        // that lacks any of them throws, which turns the whole
                                        // call into the error response. CustomerTypeId is filled
                                        // from the CustomerType column.
                                        rowsinnner.Add("TourPlanId", TourPlanId);
                                        rowsinnner.Add("TourPlanDetailId", Convert.ToString(dr["TourPlanDetailId"]));
                                        rowsinnner.Add("BusinessPartnerId", Convert.ToString(dr["BusinessPartnerId"]));
                                        rowsinnner.Add("Code", Convert.ToString(dr["Code"]));
                                        rowsinnner.Add("FirstName", Convert.ToString(dr["FirstName"]));
                                        rowsinnner.Add("LastName", Convert.ToString(dr["LastName"]));
                                        rowsinnner.Add("BusinessName", Convert.ToString(dr["BusinessName"]));
                                        rowsinnner.Add("CustomerTypeName", Convert.ToString(dr["CustomerTypeName"]));
                                        rowsinnner.Add("CustomerTypeId", Convert.ToString(dr["CustomerType"]));
                                        rowsinnner.Add("TPDEIsApproved", Convert.ToString(dr["TPDEIsApproved"]));

                                        resparentRows.Add(rowsinnner);
                                    }

                                    // On success the output is
                                    // [{"responseData":[rows],"Status":"success"}]. On error it is
                                    // [{"Status":"error","StatusMsg":message}], with no
                                    // responseData key.
                                    Dictionary<string, object> routerrowsinnner = new Dictionary<string, object>();
                                    routerrowsinnner.Add("responseData", resparentRows);
                                    routerrowsinnner.Add("Status", "success");

                                    routerrows.Add(routerrowsinnner);
                                    jsonStr = js.Serialize(routerrows);
                                    jsonStr = jsonStr.Replace(@"\u0026", "&");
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
                            throw new Exception("Invalid SessionId or SessionId is not valid.");
                    }
                    else
                        throw new Exception("Invalid SessionId or EmployeeId.");
                }
                else
                {
                    throw new Exception(requestData);
                }
            }
            catch (Exception ex)
            {
                // Every exception above, deliberate or not, lands here. Its message becomes
                // StatusMsg, so the thrown texts above are what the client sees.
                rowsinnner = new Dictionary<string, object>();
                rowsinnner.Add("Status", "error");
                rowsinnner.Add("StatusMsg", ex.Message.ToString());
                resparentRows.Add(rowsinnner);
                jsonStr = js.Serialize(resparentRows);
            }
            return jsonStr.Replace("u0026", "&");
        }

        /// <summary>
        /// Saves approval flags for the business partners of one tour plan. After the session check
        /// it validates every PlanDetails row, calls the detail delete procedure for the plan, then
        /// saves each partner's detail row and employee row in turn. It returns a flat one-element
        /// array of Status and StatusMsg without the responseData wrapper.
        /// </summary>
        public string TourPlan_Approval_Save_By_RM_v2(string requestData)
        {
            string jsonStr = "";
            JavaScriptSerializer js = new JavaScriptSerializer();
            List<Dictionary<string, object>> resparentRows = new List<Dictionary<string, object>>();
            List<Dictionary<string, object>> routerrows = new List<Dictionary<string, object>>();

            Dictionary<string, object> rowsinnner;
            try
            {
                DataSet ds = Helper.convertJsonStringToDataSet(requestData);
                if (ds.Tables[0].Rows.Count > 0)
                {
                    DataTable dt = ds.Tables[0];
                    // The detail rows come from a second table named PlanDetails in the same
                    // DataSet. DataSet.Tables returns null for a name it lacks, so a request
                    // without that table fails at the first detail column check with a
                    // null-reference message.
                    DataTable dtTourPlanDetail = ds.Tables["PlanDetails"];

                    if (!dt.Columns.Contains("EmployeeId"))
                        throw new Exception("EmployeeId Missing");
                    if (!dt.Columns.Contains("SessionID"))
                        throw new Exception("SessionId Missing");
                    if (!dt.Columns.Contains("DeviceID"))
                        throw new Exception("DeviceID Missing");
                    if (!dt.Columns.Contains("TourPlanId"))
                        throw new Exception("TourPlanId Missing");
                    if (!dt.Columns.Contains("TourPlanName"))
                        throw new Exception("TourPlanName Missing");
                    if (!dt.Columns.Contains("TourPlanDate"))
                        throw new Exception("TourPlanDate Missing");
                    if (!dt.Columns.Contains("Remark"))
                        throw new Exception("Remark Missing");
                    if (!dt.Columns.Contains("CustomerTypeId"))
                        throw new Exception("CustomerTypeId Missing");
                    if (!dt.Columns.Contains("BMEmployeeId"))
                        throw new Exception("BMEmployeeId Missing");
                    // Only the presence of the detail columns is checked here. The values in each
                    // detail row are converted in a separate pass below, before any write.
                    if (!dtTourPlanDetail.Columns.Contains("BusinessPartnerId"))
                        throw new Exception("BusinessPartnerId Missing in Tour Plan Details");
                    if (!dtTourPlanDetail.Columns.Contains("IsApproved"))
                        throw new Exception("IsApproved Missing in Tour Plan Details");

                    string EmployeeId = Convert.ToString(dt.Rows[0]["EmployeeId"]);
                    string SessionId = Convert.ToString(dt.Rows[0]["SessionId"]);
                    string BMEmployeeId = Convert.ToString(dt.Rows[0]["BMEmployeeId"]);

                    string[] AuthenticationName = { "@EmployeeId" };
                    object[] AuthenticationValues = { EmployeeId };
                    List<SqlParameter> AuthenticationPramitersValues = new List<SqlParameter>();
                    SqlParameter[] AuthenticationPramiters;
                    AuthenticationPramitersValues = SqlHelper.Set_SQL_Parameters(AuthenticationName, AuthenticationValues);
                    AuthenticationPramiters = AuthenticationPramitersValues.ToArray();

                    object resample = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", AuthenticationPramiters);

                    if (resample != null)
                    {
                        string[] arr = Convert.ToString(resample).Split('|');
                        string calSessionId = Helper.Generate_N_Validate_Session(arr[0], arr[1]);
                        if (calSessionId == SessionId)
                        {
                            // Converting EmployeeId to Int64 makes a non-numeric caller id throw
                            // here, before the delete and the saves run.
                            long AuthenticationEmporLEmployeeId = Convert.ToInt64(EmployeeId);
                            // TourPlanId is read from the first row as Int64, so a blank or
                            // non-numeric value throws at this point, before any database write.
                            long TourPlanId = Convert.ToInt64(dt.Rows[0]["TourPlanId"]);
                            // This pass converts BusinessPartnerId and IsApproved in every detail
                            // row and discards the results. A bad value anywhere in the table
                            // therefore throws before the delete. Without this pass, a bad row
                            // partway through would stop the save loop after the earlier rows had
                            // been written. DBNull also throws here, since Convert cannot turn
                            // DBNull into a number.
                            foreach (DataRow drCheck in dtTourPlanDetail.Rows)
                            {
                                Convert.ToInt64(drCheck["BusinessPartnerId"]);
                                Convert.ToInt32(drCheck["IsApproved"]);
                            }
                            // The delete procedure is called through the raw-value overload with
                            // the plan id as its only value. It runs before the positive-id check
                            // below, so it is called for any id that converted.
                            object responseData = SqlHelper.ExecuteScalar(connString, "TourPlan_Detail_Delete_By_TourPlanId", TourPlanId);
                            // A TourPlanId of zero or less skips every detail save but still falls
                            // through to the success message.
                            if (TourPlanId > 0)
                            {
                                // Rows are saved in table order, each with its own procedure
                                // calls. If a call throws, later rows are never reached, earlier
                                // calls have already run, and the error response is returned.
                                foreach (DataRow dr in dtTourPlanDetail.Rows)
                                {
                                    long BusinessPartnerId = Convert.ToInt64(dr["BusinessPartnerId"]);
                                    int IsApproved = Convert.ToInt32(dr["IsApproved"]);
                                    // Rows whose BusinessPartnerId is zero or negative are skipped
                                    // without an error.
                                    if (BusinessPartnerId > 0)
                                    {
                                        string[] TourPlanDetailName = { "@TourPlanId", "@BusinessPartnerId" };
                                        object[] TourPlanDetailValues = { TourPlanId, BusinessPartnerId, IsApproved };
                                        AuthenticationPramitersValues = new List<SqlParameter>();
                                        AuthenticationPramitersValues = SqlHelper.Set_SQL_Parameters(TourPlanDetailName, TourPlanDetailValues);
                                        AuthenticationPramiters = AuthenticationPramitersValues.ToArray();
                                        // The save procedure's scalar is taken as the detail id.
                                        // Convert.ToInt64 maps a null scalar to 0, which skips the
                                        // employee save below, while a DBNull scalar throws.
                                        long TourPlanDetaillId = Convert.ToInt64(SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "TourPlan_Detail_Save_RM_v2", AuthenticationPramiters));
                                        if (TourPlanDetaillId > 0)
                                        {
                                            // The employee row pairs the saved detail id with
                                            // BMEmployeeId from the request's first row, not with
                                            // the caller's EmployeeId. It also carries that row's
                                            // IsApproved flag and the plan id.
                                            string[] AuthenticationTourPlanEmployeeName = { "@TourPlanDetailId", "@EmployeeId", "@IsApproved", "@TourPlanId" };
                                            object[] AuthenticationTourPlanEmployeeValues = { TourPlanDetaillId, BMEmployeeId, IsApproved, TourPlanId };
                                            AuthenticationPramitersValues = new List<SqlParameter>();
                                            AuthenticationPramitersValues = SqlHelper.Set_SQL_Parameters(AuthenticationTourPlanEmployeeName, AuthenticationTourPlanEmployeeValues);
                                            AuthenticationPramiters = AuthenticationPramitersValues.ToArray();
                                            object res = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "TourPlan_Details_Employee_Save_v2", AuthenticationPramiters);
                                        }
                                    }
                                }
                            }
                            // The success message is fixed text and is returned whether or not any
                            // detail row was actually saved.
                            rowsinnner = new Dictionary<string, object>();
                            rowsinnner.Add("Status", "success");
                            rowsinnner.Add("StatusMsg", "Tour Plan successfully created. Kindly wait for approval");
                            resparentRows.Add(rowsinnner);
                            jsonStr = js.Serialize(resparentRows);
                        }
                        else
                            throw new Exception("Invalid SessionId or SessionId is not valid.");
                    }
                    else
                        throw new Exception("Invalid SessionId or EmployeeId.");
                }
                else
                {
                    throw new Exception(requestData);
                }
            }
            catch (Exception ex)
            {
                rowsinnner = new Dictionary<string, object>();
                rowsinnner.Add("Status", "error");
                rowsinnner.Add("StatusMsg", ex.Message.ToString());
                resparentRows.Add(rowsinnner);
                jsonStr = js.Serialize(resparentRows);
            }
            return jsonStr;
        }

        /// <summary>
        /// Lists one month's tour plans for the caller and a given BMEmployeeId and keeps only a
        /// fixed set of columns from the result. Besides the common fields, the request needs
        /// BMEmployeeId, TourPlanMonth and TourPlanYear.
        /// </summary>
        public string Employee_TourPlan_Monthly_Approval_Rejection_By_ParentEmployeeId_v2_ZM(string requestData)
        {
            string jsonStr = "";
            JavaScriptSerializer js = new JavaScriptSerializer();
            List<Dictionary<string, object>> resparentRows = new List<Dictionary<string, object>>();
            List<Dictionary<string, object>> routerrows = new List<Dictionary<string, object>>();
            Dictionary<string, object> rowsinnner;

            try
            {
                DataSet ds = Helper.convertJsonStringToDataSet(requestData);
                if (ds.Tables[0].Rows.Count > 0)
                {
                    DataTable dt = ds.Tables[0];

                    if (!dt.Columns.Contains("EmployeeId"))
                        throw new Exception("EmployeeId Missing");
                    if (!dt.Columns.Contains("SessionID"))
                        throw new Exception("SessionId Missing");
                    if (!dt.Columns.Contains("DeviceID"))
                        throw new Exception("DeviceID Missing");
                    if (!dt.Columns.Contains("BMEmployeeId"))
                        throw new Exception("BMEmployeeId Missing");
                    if (!dt.Columns.Contains("TourPlanMonth"))
                        throw new Exception("TourPlanMonth Missing");
                    if (!dt.Columns.Contains("TourPlanYear"))
                        throw new Exception("TourPlanYear Missing");

                    string EmployeeId = Convert.ToString(dt.Rows[0]["EmployeeId"]);
                    string SessionId = Convert.ToString(dt.Rows[0]["SessionId"]);
                    string BMEmployeeId = Convert.ToString(dt.Rows[0]["BMEmployeeId"]);
                    // Month and year are passed on as strings exactly as sent. No range or format
                    // check is made here, so any interpretation happens in the procedure.
                    string TourPlanMonth = Convert.ToString(dt.Rows[0]["TourPlanMonth"]);
                    string TourPlanYear = Convert.ToString(dt.Rows[0]["TourPlanYear"]);

                    string[] AuthenticationName = { "@EmployeeId" };
                    object[] AuthenticationValues = { EmployeeId };
                    List<SqlParameter> AuthenticationPramitersValues = new List<SqlParameter>();
                    SqlParameter[] AuthenticationPramiters;
                    AuthenticationPramitersValues = SqlHelper.Set_SQL_Parameters(AuthenticationName, AuthenticationValues);
                    AuthenticationPramiters = AuthenticationPramitersValues.ToArray();

                    object resample = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", AuthenticationPramiters);
                    if (resample != null)
                    {
                        string[] arr = Convert.ToString(resample).Split('|');
                        string calSessionId = Helper.Generate_N_Validate_Session(arr[0], arr[1]);
                        if (calSessionId == SessionId)
                        {
                            // Here the values go to the procedure as named SqlParameters through
                            // the CommandType.StoredProcedure overload, not through the raw-value
                            // overload used by the by-id lookups.
                            string[] TourPlanName = { "@EmployeeId", "@BMEmployeeId", "@TourPlanMonth", "@TourPlanYear" };
                            object[] TourPlanValues = { EmployeeId, BMEmployeeId, TourPlanMonth, TourPlanYear };
                            AuthenticationPramitersValues = new List<SqlParameter>();
                            AuthenticationPramitersValues = SqlHelper.Set_SQL_Parameters(TourPlanName, TourPlanValues);
                            AuthenticationPramiters = AuthenticationPramitersValues.ToArray();

                            // With CommandType.StoredProcedure, SqlClient binds parameters by
                            // name, so the order of the name array does not have to follow the
                            // procedure's declaration order.
                            DataSet inmaxds = SqlHelper.ExecuteDataset(connString, CommandType.StoredProcedure, "TourPlan_Get_By_Month_And_EmployeeId_4_App_v2_ZM", AuthenticationPramiters);
                            if (inmaxds.Tables.Count > 0)
                            {
                                if (inmaxds.Tables[0].Rows.Count > 0)
                                {
                                    foreach (DataRow dr in inmaxds.Tables[0].Rows)
                                    {
                                        rowsinnner = new Dictionary<string, object>();

                                        // Each output row is built by walking the result's columns
                                        // in order, keeping TourPlanDate plus five named columns
                                        // and dropping the rest. A listed column missing from the
                                        // result is simply absent from that row rather than
                                        // raising an error.
                                        foreach (DataColumn dc in inmaxds.Tables[0].Columns)
                                        {
                                            // A date is written as two-digit day, two-digit month
                                            // and four-digit year. The '/' in a custom format is
                                            // replaced by the current culture's date separator, so
                                            // a culture that uses dots produces dots. DBNull
                                            // becomes "", and a value that is not a date throws.
                                            if (dc.ColumnName == "TourPlanDate")
                                                rowsinnner.Add(dc.ColumnName, dr[dc] != DBNull.Value ? Convert.ToDateTime(dr[dc]).ToString("dd/MM/yyyy") : "");
                                            else if (dc.ColumnName == "BusinessPartnerCount" || dc.ColumnName == "TourPlanName" || dc.ColumnName == "TourPlanId" || dc.ColumnName == "TourPlanType" || dc.ColumnName == "OtherFieldWorkName")
                                                rowsinnner.Add(dc.ColumnName, dr[dc] != DBNull.Value ? Convert.ToString(dr[dc]) : "");
                                        }
                                        // Rows are added in the order the procedure returns them,
                                        // and no sorting happens here.
                                        resparentRows.Add(rowsinnner);
                                    }

                                    Dictionary<string, object> routerrowsinnner = new Dictionary<string, object>();
                                    routerrowsinnner.Add("responseData", resparentRows);
                                    routerrowsinnner.Add("Status", "success");

                                    routerrows.Add(routerrowsinnner);
                                    jsonStr = js.Serialize(routerrows);
                                    jsonStr = jsonStr.Replace(@"\u0026", "&");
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
                            throw new Exception("Invalid SessionId or SessionId is not valid.");
                    }
                    else
                        throw new Exception("Invalid SessionId or EmployeeId.");
                }
                else
                {
                    // An empty first table again echoes the raw request back as the error message.
                    throw new Exception(requestData);
                }
            }
            catch (Exception ex)
            {
                rowsinnner = new Dictionary<string, object>();
                rowsinnner.Add("Status", "error");
                rowsinnner.Add("StatusMsg", ex.Message.ToString());
                resparentRows.Add(rowsinnner);
                jsonStr = js.Serialize(resparentRows);
            }
            return jsonStr.Replace("u0026", "&");
        }

        /// <summary>
        /// Lists one month's tour plans filtered by RMEmployeeId and the caller. The output is
        /// built the same way as the monthly listing above, but with a shorter set of kept columns.
        /// </summary>
        public string TourPlan_Search_By_RM_From_BMId_N_TourDate_v2_ZM(string requestData)
        {
            string jsonStr = "";
            JavaScriptSerializer js = new JavaScriptSerializer();
            List<Dictionary<string, object>> resparentRows = new List<Dictionary<string, object>>();
            List<Dictionary<string, object>> routerrows = new List<Dictionary<string, object>>();
            Dictionary<string, object> rowsinnner;

            try
            {
                DataSet ds = Helper.convertJsonStringToDataSet(requestData);
                if (ds.Tables[0].Rows.Count > 0)
                {
                    DataTable dt = ds.Tables[0];

                    if (!dt.Columns.Contains("EmployeeId"))
                        throw new Exception("EmployeeId Missing");
                    if (!dt.Columns.Contains("SessionID"))
                        throw new Exception("SessionId Missing");
                    if (!dt.Columns.Contains("DeviceID"))
                        throw new Exception("DeviceID Missing");
                    if (!dt.Columns.Contains("RMEmployeeId"))
                        throw new Exception("RMEmployeeId Missing");
                    if (!dt.Columns.Contains("TourPlanMonth"))
                        throw new Exception("TourPlanMonth Missing");
                    if (!dt.Columns.Contains("TourPlanYear"))
                        throw new Exception("TourPlanYear Missing");

                    string EmployeeId = Convert.ToString(dt.Rows[0]["EmployeeId"]);
                    string SessionId = Convert.ToString(dt.Rows[0]["SessionId"]);
                    // RMEmployeeId stays a string and goes to the procedure as given. Unlike the
                    // detail lookups, it is not converted to a number here.
                    string RMEmployeeId = Convert.ToString(dt.Rows[0]["RMEmployeeId"]);
                    string TourPlanMonth = Convert.ToString(dt.Rows[0]["TourPlanMonth"]);
                    string TourPlanYear = Convert.ToString(dt.Rows[0]["TourPlanYear"]);

                    string[] AuthenticationName = { "@EmployeeId" };
                    object[] AuthenticationValues = { EmployeeId };
                    List<SqlParameter> AuthenticationPramitersValues = new List<SqlParameter>();
                    SqlParameter[] AuthenticationPramiters;
                    AuthenticationPramitersValues = SqlHelper.Set_SQL_Parameters(AuthenticationName, AuthenticationValues);
                    AuthenticationPramiters = AuthenticationPramitersValues.ToArray();

                    object resample = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", AuthenticationPramiters);
                    if (resample != null)
                    {
                        string[] arr = Convert.ToString(resample).Split('|');
                        string calSessionId = Helper.Generate_N_Validate_Session(arr[0], arr[1]);
                        if (calSessionId == SessionId)
                        {
                            // RMEmployeeId comes last in this array, after month and year. Binding
                            // is by name, so what matters is that each name sits at the same index
                            // as its value.
                            string[] TourPlanName = { "@EmployeeId", "@TourPlanMonth", "@TourPlanYear", "@RMEmployeeId" };
                            object[] TourPlanValues = { EmployeeId, TourPlanMonth, TourPlanYear, RMEmployeeId };
                            AuthenticationPramitersValues = new List<SqlParameter>();
                            AuthenticationPramitersValues = SqlHelper.Set_SQL_Parameters(TourPlanName, TourPlanValues);
                            AuthenticationPramiters = AuthenticationPramitersValues.ToArray();

                            DataSet inmaxds = SqlHelper.ExecuteDataset(connString, CommandType.StoredProcedure, "TourPlan_Get_By_RM_From_BMID_TourMonthYear_v2_zm", AuthenticationPramiters);
                            if (inmaxds.Tables.Count > 0)
                            {
                                if (inmaxds.Tables[0].Rows.Count > 0)
                                {
                                    foreach (DataRow dr in inmaxds.Tables[0].Rows)
                                    {
                                        rowsinnner = new Dictionary<string, object>();

                                        foreach (DataColumn dc in inmaxds.Tables[0].Columns)
                                        {
                                            // Only TourPlanDate, BusinessPartnerCount,
                                            // TourPlanName and TourPlanId reach the output. A
                                            // column newly added to the procedure stays invisible
                                            // until it is named here.
                                            if (dc.ColumnName == "TourPlanDate")
                                                rowsinnner.Add(dc.ColumnName, dr[dc] != DBNull.Value ? Convert.ToDateTime(dr[dc]).ToString("dd/MM/yyyy") : "");
                                            else if (dc.ColumnName == "BusinessPartnerCount" || dc.ColumnName == "TourPlanName" || dc.ColumnName == "TourPlanId")
                                                rowsinnner.Add(dc.ColumnName, dr[dc] != DBNull.Value ? Convert.ToString(dr[dc]) : "");
                                        }
                                        // Each dictionary holds at most four keys, fewer if the
                                        // result lacks some of the listed columns.
                                        resparentRows.Add(rowsinnner);
                                    }

                                    Dictionary<string, object> routerrowsinnner = new Dictionary<string, object>();
                                    routerrowsinnner.Add("responseData", resparentRows);
                                    routerrowsinnner.Add("Status", "success");

                                    routerrows.Add(routerrowsinnner);
                                    jsonStr = js.Serialize(routerrows);
                                    jsonStr = jsonStr.Replace(@"\u0026", "&");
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
                            throw new Exception("Invalid SessionId or SessionId is not valid.");
                    }
                    else
                        throw new Exception("Invalid SessionId or EmployeeId.");
                }
                else
                {
                    throw new Exception(requestData);
                }
            }
            catch (Exception ex)
            {
                rowsinnner = new Dictionary<string, object>();
                rowsinnner.Add("Status", "error");
                rowsinnner.Add("StatusMsg", ex.Message.ToString());
                resparentRows.Add(rowsinnner);
                jsonStr = js.Serialize(resparentRows);
            }
            return jsonStr.Replace("u0026", "&");
        }

        /// <summary>
        /// Returns the detail rows of one tour plan for a given RMEmployeeId, with the same fields
        /// as View_TourPlan_By_RM_v2 plus PreferredDay. The request needs TourPlanId and
        /// RMEmployeeId besides the common fields.
        /// </summary>
        public string Employee_TourPlan_Detail_Get_For_Approval_Rejection_By_ParentEmployeeId_N_TourPlanId_v2_ZM_GET(string requestData)
        {
            string jsonStr = "";
            JavaScriptSerializer js = new JavaScriptSerializer();
            List<Dictionary<string, object>> resparentRows = new List<Dictionary<string, object>>();
            List<Dictionary<string, object>> routerrows = new List<Dictionary<string, object>>();

            Dictionary<string, object> rowsinnner;
            try
            {
                DataSet ds = Helper.convertJsonStringToDataSet(requestData);
                if (ds.Tables[0].Rows.Count > 0)
                {
                    DataTable dt = ds.Tables[0];

                    if (!dt.Columns.Contains("EmployeeId"))
                        throw new Exception("EmployeeId Missing");
                    if (!dt.Columns.Contains("SessionID"))
                        throw new Exception("SessionId Missing");
                    if (!dt.Columns.Contains("DeviceID"))
                        throw new Exception("DeviceID Missing");
                    if (!dt.Columns.Contains("TourPlanId"))
                        throw new Exception("TourPlanId Missing");
                    if (!dt.Columns.Contains("RMEmployeeId"))
                        throw new Exception("RMEmployeeId Missing");

                    string EmployeeId = Convert.ToString(dt.Rows[0]["EmployeeId"]);
                    string SessionId = Convert.ToString(dt.Rows[0]["SessionId"]);
                    string TourPlanId = Convert.ToString(dt.Rows[0]["TourPlanId"]);
                    // RMEmployeeId is read as a string here and converted to Int64 only at the
                    // query. A non-numeric value therefore gets past the session check and fails
                    // there.
                    string RMEmployeeId = Convert.ToString(dt.Rows[0]["RMEmployeeId"]);

                    string[] AuthenticationName = { "@EmployeeId" };
                    object[] AuthenticationValues = { EmployeeId };
                    List<SqlParameter> AuthenticationPramitersValues = new List<SqlParameter>();
                    SqlParameter[] AuthenticationPramiters;
                    AuthenticationPramitersValues = SqlHelper.Set_SQL_Parameters(AuthenticationName, AuthenticationValues);
                    AuthenticationPramiters = AuthenticationPramitersValues.ToArray();

                    object resample = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", AuthenticationPramiters);

                    if (resample != null)
                    {
                        string[] arr = Convert.ToString(resample).Split('|');
                        string calSessionId = Helper.Generate_N_Validate_Session(arr[0], arr[1]);
                        if (calSessionId == SessionId)
                        {
                            // Both ids are converted to Int64 and sent through the raw-value
                            // overload. Either conversion can throw a FormatException or
                            // OverflowException, and the catch block returns that as the error.
                            DataSet inmaxds = SqlHelper.ExecuteDataset(connString, "TourPlan_Detail_Get_By_TourPlanId_v2_RM_GET_ZM", Convert.ToInt64(TourPlanId), Convert.ToInt64(RMEmployeeId));
                            if (inmaxds.Tables.Count > 0)
                            {
                                if (inmaxds.Tables[0].Rows.Count > 0)
                                {
                                    foreach (DataRow dr in inmaxds.Tables[0].Rows)
                                    {
                                        rowsinnner = new Dictionary<string, object>();

                                        rowsinnner.Add("TourPlanId", TourPlanId);
                                        rowsinnner.Add("TourPlanDetailId", Convert.ToString(dr["TourPlanDetailId"]));
                                        rowsinnner.Add("BusinessPartnerId", Convert.ToString(dr["BusinessPartnerId"]));
                                        rowsinnner.Add("Code", Convert.ToString(dr["Code"]));
                                        rowsinnner.Add("FirstName", Convert.ToString(dr["FirstName"]));
                                        rowsinnner.Add("LastName", Convert.ToString(dr["LastName"]));
                                        rowsinnner.Add("BusinessName", Convert.ToString(dr["BusinessName"]));
                                        // PreferredDay is read by name like the other fields, so a
                                        // result without that column makes the whole call return
                                        // the error response.
                                        rowsinnner.Add("PreferredDay", Convert.ToString(dr["PreferredDay"]));
                                        rowsinnner.Add("CustomerTypeName", Convert.ToString(dr["CustomerTypeName"]));
                                        // As in View_TourPlan_By_RM_v2, the CustomerTypeId key is
                                        // filled from the result's CustomerType column.
                                        rowsinnner.Add("CustomerTypeId", Convert.ToString(dr["CustomerType"]));
                                        rowsinnner.Add("TPDEIsApproved", Convert.ToString(dr["TPDEIsApproved"]));

                                        resparentRows.Add(rowsinnner);
                                    }

                                    Dictionary<string, object> routerrowsinnner = new Dictionary<string, object>();
                                    routerrowsinnner.Add("responseData", resparentRows);
                                    routerrowsinnner.Add("Status", "success");

                                    routerrows.Add(routerrowsinnner);
                                    jsonStr = js.Serialize(routerrows);
                                    jsonStr = jsonStr.Replace(@"\u0026", "&");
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
                            throw new Exception("Invalid SessionId or SessionId is not valid.");
                    }
                    else
                        throw new Exception("Invalid SessionId or EmployeeId.");
                }
                else
                {
                    throw new Exception(requestData);
                }
            }
            catch (Exception ex)
            {
                rowsinnner = new Dictionary<string, object>();
                rowsinnner.Add("Status", "error");
                rowsinnner.Add("StatusMsg", ex.Message.ToString());
                resparentRows.Add(rowsinnner);
                jsonStr = js.Serialize(resparentRows);
            }
            return jsonStr.Replace("u0026", "&");
        }

        /// <summary>
        /// Returns the detail rows of one tour plan from the edit lookup procedure, using the plan
        /// id and the caller's EmployeeId. Its fields match the other detail handlers and add
        /// AreaName.
        /// </summary>
        public string Employee_TourPlan_Detail_Get_For_Approval_Rejection_By_ParentEmployeeId_N_TourPlanId_v2_RM_NEW(string requestData)
        {
            string jsonStr = "";
            JavaScriptSerializer js = new JavaScriptSerializer();
            List<Dictionary<string, object>> resparentRows = new List<Dictionary<string, object>>();
            List<Dictionary<string, object>> routerrows = new List<Dictionary<string, object>>();

            Dictionary<string, object> rowsinnner;
            try
            {
                DataSet ds = Helper.convertJsonStringToDataSet(requestData);
                if (ds.Tables[0].Rows.Count > 0)
                {
                    DataTable dt = ds.Tables[0];

                    if (!dt.Columns.Contains("EmployeeId"))
                        throw new Exception("EmployeeId Missing");
                    if (!dt.Columns.Contains("SessionID"))
                        throw new Exception("SessionId Missing");
                    if (!dt.Columns.Contains("DeviceID"))
                        throw new Exception("DeviceID Missing");
                    if (!dt.Columns.Contains("TourPlanId"))
                        throw new Exception("TourPlanId Missing");
                    if (!dt.Columns.Contains("BMEmployeeId"))
                        throw new Exception("BMEmployeeId Missing");

                    string EmployeeId = Convert.ToString(dt.Rows[0]["EmployeeId"]);
                    string SessionId = Convert.ToString(dt.Rows[0]["SessionId"]);
                    string TourPlanId = Convert.ToString(dt.Rows[0]["TourPlanId"]);

                    String BMEmployeeId = "";
                    if (!string.IsNullOrEmpty(Convert.ToString(dt.Rows[0]["BMEmployeeId"])))
                        BMEmployeeId = Convert.ToString(dt.Rows[0]["BMEmployeeId"]);

                    string[] AuthenticationName = { "@EmployeeId" };
                    object[] AuthenticationValues = { EmployeeId };
                    List<SqlParameter> AuthenticationPramitersValues = new List<SqlParameter>();
                    SqlParameter[] AuthenticationPramiters;
                    AuthenticationPramitersValues = SqlHelper.Set_SQL_Parameters(AuthenticationName, AuthenticationValues);
                    AuthenticationPramiters = AuthenticationPramitersValues.ToArray();

                    object resample = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", AuthenticationPramiters);

                    if (resample != null)
                    {
                        string[] arr = Convert.ToString(resample).Split('|');
                        string calSessionId = Helper.Generate_N_Validate_Session(arr[0], arr[1]);
                        if (calSessionId == SessionId)
                        {
                            // The second value sent is the caller's EmployeeId as a string, where
                            // View_TourPlan_By_RM_v2 sends BMEmployeeId. TourPlanId is converted
                            // to Int64 as in the other detail lookups.
                            DataSet inmaxds = SqlHelper.ExecuteDataset(connString, "TourPlan_Detail_Get_by_TourPlanId_4_APP_4_Edit_BM", Convert.ToInt64(TourPlanId), EmployeeId);
                            if (inmaxds.Tables.Count > 0)
                            {
                                if (inmaxds.Tables[0].Rows.Count > 0)
                                {
                                    foreach (DataRow dr in inmaxds.Tables[0].Rows)
                                    {
                                        rowsinnner = new Dictionary<string, object>();

                                        rowsinnner.Add("TourPlanId", TourPlanId);
                                        rowsinnner.Add("TourPlanDetailId", Convert.ToString(dr["TourPlanDetailId"]));
                                        rowsinnner.Add("BusinessPartnerId", Convert.ToString(dr["BusinessPartnerId"]));
                                        rowsinnner.Add("Code", Convert.ToString(dr["Code"]));
                                        rowsinnner.Add("FirstName", Convert.ToString(dr["FirstName"]));
                                        rowsinnner.Add("LastName", Convert.ToString(dr["LastName"]));
                                        rowsinnner.Add("BusinessName", Convert.ToString(dr["BusinessName"]));
                                        rowsinnner.Add("CustomerTypeName", Convert.ToString(dr["CustomerTypeName"]));
                                        // This result names its columns CustomerTypeId and
                                        // IsApproved. The output keys stay CustomerTypeId and
                                        // TPDEIsApproved so they match the other detail handlers.
                                        rowsinnner.Add("CustomerTypeId", Convert.ToString(dr["CustomerTypeId"]));
                                        rowsinnner.Add("TPDEIsApproved", Convert.ToString(dr["IsApproved"]));
                                        // When AreaName is DBNull, the StateName value is used
                                        // instead and added as the raw column object rather than a
                                        // string. A present AreaName is converted with ToString.
                                        if (dr["AreaName"] == DBNull.Value) { rowsinnner.Add("AreaName", dr["StateName"]); } else { rowsinnner.Add("AreaName", dr["AreaName"].ToString()); }

                                        // Each row dictionary goes into resparentRows in result
                                        // order, and the responseData wrapper below uses that
                                        // list.
                                        resparentRows.Add(rowsinnner);
                                    }

                                    Dictionary<string, object> routerrowsinnner = new Dictionary<string, object>();
                                    routerrowsinnner.Add("responseData", resparentRows);
                                    routerrowsinnner.Add("Status", "success");

                                    routerrows.Add(routerrowsinnner);
                                    jsonStr = js.Serialize(routerrows);
                                    jsonStr = jsonStr.Replace(@"\u0026", "&");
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
                            throw new Exception("Invalid SessionId or SessionId is not valid.");
                    }
                    else
                        throw new Exception("Invalid SessionId or EmployeeId.");
                }
                else
                {
                    throw new Exception(requestData);
                }
            }
            catch (Exception ex)
            {
                // The error response has the same shape as in the other handlers. Any rows already
                // added to resparentRows before the exception are still in the list when it is
                // serialized here.
                rowsinnner = new Dictionary<string, object>();
                rowsinnner.Add("Status", "error");
                rowsinnner.Add("StatusMsg", ex.Message.ToString());
                resparentRows.Add(rowsinnner);
                jsonStr = js.Serialize(resparentRows);
            }
            // As in the other read handlers, the final replace applies to both the success and the
            // error output.
            return jsonStr.Replace("u0026", "&");
        }
    }
}
