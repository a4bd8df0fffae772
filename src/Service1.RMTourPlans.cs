/*
 * Serves mobile-app requests for tour plans: each public method turns a JSON request string into a
 * DataSet, checks that the first row has the required columns, and authenticates the caller.
 * Authentication looks up the employee's login record, rebuilds a session value from it and
 * compares it with the SessionId that was sent. Only after that does the method run its stored
 * procedures and serialize the result to a JSON array. Relationship-manager methods save, delete
 * and list monthly tour plans, while the expense methods list plans with a claim status and report
 * per-meeting travel details with totals. The protected helpers total other-expense rows and
 * derive a plan's status from its meeting and claim records. Every public method catches its own
 * exceptions and returns them as a one-element array with Status "error" and the exception
 * message.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web.Script.Serialization;
using System.Data.SqlClient;
using Newtonsoft.Json;

namespace SynoLia
{
    public partial class Service1 : IService1
    {

        #region "RM Access"

        #region "Tour Plan"

        /// <summary>
        /// Saves a tour plan header for the calling employee, then replaces all of its
        /// business-partner details. On success it returns [{"Status":"success","StatusMsg":...}].
        /// The request's first table carries the header fields and a second table named PlanDetails
        /// carries one row per business partner.
        /// </summary>
        public string TourPlan_Save_By_RM(string requestData)
        {
            string returnData = "";
            var js = new JavaScriptSerializer();
            var myListPayload = new List<Dictionary<string, object>>();
            var myList = new List<Dictionary<string, object>>();
            try
            {
                Dictionary<string, object> mydict;
                // Every lookup below reads row 0 of the first table, so only the first header row
                // of a request is used.
                DataSet ds = Helper.convertJsonStringToDataSet(requestData);
                // A request that parses to no tables fails at Tables[0] and lands in the catch
                // block. An empty first table takes the else branch, which returns the raw request
                // text as the error message.
                if (ds.Tables[0].Rows.Count > 0)
                {
                    DataTable dtPrimary = ds.Tables[0];
                    // PlanDetails must exist. If it does not, dtSecondary is null and the
                    // BusinessPartnerId column check below throws, so the request ends in the
                    // error response.
                    DataTable dtSecondary = ds.Tables["PlanDetails"];
                    // DataTable column-name lookups ignore case when there is no exact match, so
                    // the check for "SessionID" also covers the "SessionId" value read below.
                    // DeviceID is required here but is not read afterwards.
                    if (!dtPrimary.Columns.Contains("EmployeeId"))
                    {
                        throw new Exception("EmployeeId Missing");
                    }
                    if (!dtPrimary.Columns.Contains("SessionID"))
                    {
                        throw new Exception("SessionId Missing");
                    }
                    if (!dtPrimary.Columns.Contains("DeviceID"))
                    {
                        throw new Exception("DeviceID Missing");
                    }
                    if (!dtPrimary.Columns.Contains("TourPlanId"))
                    {
                        throw new Exception("TourPlanId Missing");
                    }
                    if (!dtSecondary.Columns.Contains("BusinessPartnerId"))
                    {
                        throw new Exception("BusinessPartnerId Missing in Tour Plan Details");
                    }
                    string EmployeeId = Convert.ToString(dtPrimary.Rows[0]["EmployeeId"]);
                    string SessionId = Convert.ToString(dtPrimary.Rows[0]["SessionId"]);

                    string[] paramterNames0 = { "@EmployeeId" };
                    object[] paramterValues0 = { EmployeeId };
                    List<SqlParameter> arParms0 = new List<SqlParameter>();
                    arParms0 = SqlHelper.Set_SQL_Parameters(paramterNames0, paramterValues0);
                    // The scalar is the first column of the first row returned by the login
                    // lookup. A null result means no login row was found for this EmployeeId.
                    var resAuth = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", arParms0.ToArray());
                    if (resAuth != null)
                    {
                        // The login value is expected to hold at least two '|'-separated parts.
                        // With no '|', Parts[1] throws and the caller gets the runtime's index
                        // message as StatusMsg.
                        String[] Parts = Convert.ToString(resAuth).Split('|');
                        string generatedSession = Helper.Generate_N_Validate_Session(Parts[0], Parts[1]);
                        // Plain string equality is exact and case-sensitive, so the client must
                        // send back exactly the value that Generate_N_Validate_Session produces
                        // from the two login parts.
                        if (generatedSession == SessionId)
                        {
                            bool proceed = false;

                            // A TourPlanId that cannot be converted to a 64-bit integer throws
                            // here, after authentication has passed, and is reported through the
                            // catch block.
                            long TourPlanId = Convert.ToInt64(dtPrimary.Rows[0]["TourPlanId"]);
                            string[] paramterNames = { "@TourPlanId", "@RMEmployeeId" };
                            object[] paramterValues = { TourPlanId, EmployeeId };
                            arParms0 = new List<SqlParameter>();
                            arParms0 = SqlHelper.Set_SQL_Parameters(paramterNames, paramterValues);

                            // The header save runs for every authenticated request, including a
                            // TourPlanId of zero or less. Only the detail handling below depends
                            // on a positive id.
                            SqlHelper.ExecuteNonQuery(connString, CommandType.StoredProcedure, "TourPlan_Save_By_RM", arParms0.ToArray());

                            // Details are touched only for an existing positive plan id. For an id
                            // of 0, only the header procedure above runs and PlanDetails is
                            // ignored.
                            if (TourPlanId > 0)
                            {
                                // All existing detail rows of the plan are deleted before the loop
                                // re-inserts the submitted ones. The detail list is therefore
                                // replaced rather than merged, and a partner left out of the
                                // request disappears from the plan.
                                SqlHelper.ExecuteScalar(connString, "TourPlan_Detail_Delete_By_TourPlanId_By_RM", TourPlanId);

                                foreach (DataRow drPlanDetail in dtSecondary.Rows)
                                {
                                    // A DBNull BusinessPartnerId makes Convert.ToInt64 throw, and
                                    // the rest of the rows are then not inserted.
                                    Int64 BusinessPartnerId = Convert.ToInt64(drPlanDetail["BusinessPartnerId"]);

                                    // Rows with a partner id of zero or less are skipped silently.
                                    // A PlanDetails table holding only such rows leaves the plan
                                    // with no details after the delete above.
                                    if (BusinessPartnerId > 0)
                                    {
                                        string[] paramterNames1 = { "@TourPlanId", "@BusinessPartnerId", "@RMEmployeeId" };
                                        object[] paramterValues2 = { TourPlanId, BusinessPartnerId, EmployeeId };
                                        arParms0 = new List<SqlParameter>();
                                        arParms0 = SqlHelper.Set_SQL_Parameters(paramterNames1, paramterValues2);

                                        SqlHelper.ExecuteNonQuery(connString, CommandType.StoredProcedure, "TourPlan_Detail_Save_4_RM", arParms0.ToArray());
                                    }
                                }
                            }

                            // The same success message is returned whether or not any detail rows
                            // were written.
                            mydict = new Dictionary<string, object>();
                            mydict.Add("Status", "success");
                            mydict.Add("StatusMsg", "Tour Plan successfully created. Kindly wait for approval");
                            myList.Add(mydict);
                            returnData = js.Serialize(myList);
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
                    // The error message here is the whole request string, not a description of the
                    // problem.
                    throw new Exception(requestData);
                }
            }
            catch (Exception ex)
            {
                // All failures above end here, including validation, authentication, parsing and
                // database errors. The response becomes [{"Status":"error","StatusMsg":message}]
                // and nothing is rethrown to the service caller.
                Dictionary<string, object> mydict = new Dictionary<string, object>();
                mydict.Add("Status", "error");
                mydict.Add("StatusMsg", ex.Message.ToString());
                myList.Add(mydict);
                returnData = js.Serialize(myList);
            }

            return returnData;
        }

        /// <summary>
        /// Deletes a tour plan by id after the same column checks and session check used by the
        /// save method. It returns a one-element success or error array.
        /// </summary>
        public string TourPlan_Delete_By_RM(string requestData)
        {
            string returnData = "";
            var js = new JavaScriptSerializer();
            var myList = new List<Dictionary<string, object>>();

            var myListPayload = new List<Dictionary<string, object>>();
            try
            {
                Dictionary<string, object> mydict;
                DataSet ds = Helper.convertJsonStringToDataSet(requestData);
                if (ds.Tables[0].Rows.Count > 0)
                {
                    DataTable dt = ds.Tables[0];
                    if (!dt.Columns.Contains("EmployeeId"))
                    {
                        throw new Exception("EmployeeId Missing");
                    }
                    if (!dt.Columns.Contains("SessionID"))
                    {
                        throw new Exception("SessionId Missing");
                    }
                    if (!dt.Columns.Contains("DeviceID"))
                    {
                        throw new Exception("DeviceID Missing");
                    }
                    if (!dt.Columns.Contains("TourPlanId"))
                    {
                        throw new Exception("TourPlanId Missing");
                    }

                    // Only row 0 of the first table is used. Extra rows in the request are
                    // ignored.
                    string EmployeeId = Convert.ToString(dt.Rows[0]["EmployeeId"]);
                    string SessionId = Convert.ToString(dt.Rows[0]["SessionId"]);

                    string[] paramterNames0 = { "@EmployeeId" };
                    object[] paramterValues0 = { EmployeeId };
                    List<SqlParameter> arParms0 = new List<SqlParameter>();
                    arParms0 = SqlHelper.Set_SQL_Parameters(paramterNames0, paramterValues0);
                    var resAuth = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", arParms0.ToArray());
                    if (resAuth != null)
                    {
                        String[] Parts = Convert.ToString(resAuth).Split('|');
                        string generatedSession = Helper.Generate_N_Validate_Session(Parts[0], Parts[1]);
                        if (generatedSession == SessionId)
                        {
                            // The TourPlanId is converted only after the session check passes, so
                            // a non-numeric id is reported as a conversion error rather than a
                            // missing column.
                            long TourPlanId = Convert.ToInt64(dt.Rows[0]["TourPlanId"]);

                            string[] paramterNames = { "@TourPlanId" };
                            object[] paramterValues = { TourPlanId };
                            arParms0 = new List<SqlParameter>();
                            arParms0 = SqlHelper.Set_SQL_Parameters(paramterNames, paramterValues);

                            // Only the plan id goes to the delete procedure. Nothing here passes
                            // the employee id, so this method applies no owner filter to the id.
                            SqlHelper.ExecuteNonQuery(connString, CommandType.StoredProcedure, "TourPlan_Delete_By_TourPlanId_By_RM", arParms0.ToArray());

                            mydict = new Dictionary<string, object>();
                            mydict.Add("Status", "success");
                            mydict.Add("StatusMsg", "Tour Plan successfully deleted.");
                            myList.Add(mydict);
                            returnData = js.Serialize(myList);
                            returnData = returnData.Replace(@"\u0026", "&");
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
                Dictionary<string, object> mydict = new Dictionary<string, object>();
                mydict.Add("Status", "error");
                mydict.Add("StatusMsg", ex.Message.ToString());
                myList.Add(mydict);
                returnData = js.Serialize(myList);
            }

            return returnData;
        }

        /// <summary>
        /// Lists the caller's tour plans for one month and year, for editing. On success it returns
        /// [{"responseData":[one object per plan],"Status":"success"}].
        /// </summary>
        public string TourPlan_Search_By_RM_By_TourDate_4_Edit(string requestData)
        {
            string returnData = "";
            var js = new JavaScriptSerializer();
            var myListPayload = new List<Dictionary<string, object>>();
            var myList = new List<Dictionary<string, object>>();
            try
            {
                Dictionary<string, object> mydict;
                DataSet ds = Helper.convertJsonStringToDataSet(requestData);
                if (ds.Tables[0].Rows.Count > 0)
                {
                    DataTable dt = ds.Tables[0];
                    if (!dt.Columns.Contains("EmployeeId"))
                    {
                        throw new Exception("EmployeeId Missing");
                    }
                    if (!dt.Columns.Contains("SessionID"))
                    {
                        throw new Exception("SessionId Missing");
                    }
                    if (!dt.Columns.Contains("DeviceID"))
                    {
                        throw new Exception("DeviceID Missing");
                    }
                    if (!dt.Columns.Contains("TourPlanMonth"))
                    {
                        throw new Exception("TourPlanMonth Missing");
                    }
                    if (!dt.Columns.Contains("TourPlanYear"))
                    {
                        throw new Exception("TourPlanYear Missing");
                    }

                    string EmployeeId = Convert.ToString(dt.Rows[0]["EmployeeId"]);
                    string SessionId = Convert.ToString(dt.Rows[0]["SessionId"]);
                    // Month and year are passed to the procedure as text, exactly as sent. Their
                    // range or format is not checked here.
                    string TourPlanMonth = Convert.ToString(dt.Rows[0]["TourPlanMonth"]);
                    string TourPlanYear = Convert.ToString(dt.Rows[0]["TourPlanYear"]);

                    string[] paramterNames0 = { "@EmployeeId" };
                    object[] paramterValues0 = { EmployeeId };
                    List<SqlParameter> arParms0 = new List<SqlParameter>();
                    arParms0 = SqlHelper.Set_SQL_Parameters(paramterNames0, paramterValues0);
                    var resAuth = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", arParms0.ToArray());
                    if (resAuth != null)
                    {
                        String[] Parts = Convert.ToString(resAuth).Split('|');
                        string generatedSession = Helper.Generate_N_Validate_Session(Parts[0], Parts[1]);
                        if (generatedSession == SessionId)
                        {
                            string[] paramterNames = { "@EmployeeId", "@TourPlanMonth", "@TourPlanYear" };
                            object[] paramterValues = { EmployeeId, TourPlanMonth, TourPlanYear };
                            arParms0 = new List<SqlParameter>();
                            arParms0 = SqlHelper.Set_SQL_Parameters(paramterNames, paramterValues);
                            // The procedure receives the employee id together with the month and
                            // year. Which plans it returns is decided in the database.
                            DataSet dsTourPlan = SqlHelper.ExecuteDataset(connString, CommandType.StoredProcedure, "TourPlan_Get_By_RM_From_RMID_TourMonthYear", arParms0.ToArray());
                            // An empty result is turned into an exception, so the client gets
                            // Status "error" with "No Records Found." rather than a success with
                            // an empty list.
                            if (dsTourPlan.Tables.Count > 0 && dsTourPlan.Tables[0].Rows.Count > 0)
                            {
                                foreach (DataRow drTourPlan in dsTourPlan.Tables[0].Rows)
                                {
                                    mydict = new Dictionary<string, object>();
                                    // Only the whitelisted columns are copied into each plan
                                    // object. Any other column the procedure returns is dropped,
                                    // so a new field must be added to these conditions before the
                                    // client can see it.
                                    foreach (DataColumn dc in dsTourPlan.Tables[0].Columns)
                                    {
                                        if (dc.ColumnName == "TourPlanDate")
                                        {
                                            // TourPlanDate is reformatted to day/month/four-digit
                                            // year. For example, the fifth day of the third month
                                            // becomes "05/03/" followed by the year, and a DBNull
                                            // date becomes an empty string.
                                            mydict.Add(dc.ColumnName, (drTourPlan[dc] != DBNull.Value) ? Convert.ToDateTime(drTourPlan[dc]).ToString("dd/MM/yyyy") : "");
                                        }
                                        else if (dc.ColumnName == "BPCount" || dc.ColumnName == "TourPlanName" || dc.ColumnName == "TourPlanId" || dc.ColumnName == "IsRMApproved")
                                        {
                                            // These values are sent as strings even when numeric,
                                            // so TourPlanId and BPCount arrive as JSON strings and
                                            // DBNull becomes "".
                                            mydict.Add(dc.ColumnName, (drTourPlan[dc] != DBNull.Value) ? Convert.ToString(drTourPlan[dc]) : "");
                                        }
                                    }
                                    myList.Add(mydict);
                                }
                                // A fresh dictionary wraps the list, so the per-plan objects sit
                                // under responseData and Status sits beside it, not inside each
                                // plan.
                                mydict = new Dictionary<string, object>();
                                mydict.Add("responseData", myList);
                                mydict.Add("Status", "success");
                                myListPayload.Add(mydict);
                                returnData = js.Serialize(myListPayload);
                                returnData = returnData.Replace(@"\u0026", "&");
                            }
                            else
                            {
                                // This error is also returned when the procedure returns no tables
                                // at all.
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
                Dictionary<string, object> mydict = new Dictionary<string, object>();
                mydict.Add("Status", "error");
                mydict.Add("StatusMsg", ex.Message.ToString());
                myList.Add(mydict);
                returnData = js.Serialize(myList);
            }

            // The final Replace runs on both the success and the error text, so an ampersand that
            // the serializer escaped in an error message is also rewritten before it is returned.
            return returnData.Replace("u0026", "&");
        }
        #endregion

        #endregion


        #region "BM Access"

        #region "Expense"

        /// <summary>
        /// Lists a month's tour plans for expense claiming. It uses the same request checks and
        /// response shape as the edit search, and adds a computed claim Status to every plan.
        /// </summary>
        public string Employee_TourPlan_Search_by_MonthYear_4_ExpenseClaim(string requestData)
        {
            string returnData = "";
            var js = new JavaScriptSerializer();
            var myListPayload = new List<Dictionary<string, object>>();
            var myList = new List<Dictionary<string, object>>();
            try
            {
                Dictionary<string, object> mydict;
                DataSet ds = Helper.convertJsonStringToDataSet(requestData);
                if (ds.Tables[0].Rows.Count > 0)
                {
                    DataTable dt = ds.Tables[0];
                    if (!dt.Columns.Contains("EmployeeId"))
                    {
                        throw new Exception("EmployeeId Missing");
                    }
                    if (!dt.Columns.Contains("SessionID"))
                    {
                        throw new Exception("SessionId Missing");
                    }
                    if (!dt.Columns.Contains("DeviceID"))
                    {
                        throw new Exception("DeviceID Missing");
                    }
                    if (!dt.Columns.Contains("TourPlanMonth"))
                    {
                        throw new Exception("TourPlanMonth Missing");
                    }
                    if (!dt.Columns.Contains("TourPlanYear"))
                    {
                        throw new Exception("TourPlanYear Missing");
                    }

                    string EmployeeId = Convert.ToString(dt.Rows[0]["EmployeeId"]);
                    string SessionId = Convert.ToString(dt.Rows[0]["SessionId"]);
                    string TourPlanMonth = Convert.ToString(dt.Rows[0]["TourPlanMonth"]);
                    string TourPlanYear = Convert.ToString(dt.Rows[0]["TourPlanYear"]);

                    string[] paramterNames0 = { "@EmployeeId" };
                    object[] paramterValues0 = { EmployeeId };
                    List<SqlParameter> arParms0 = new List<SqlParameter>();
                    arParms0 = SqlHelper.Set_SQL_Parameters(paramterNames0, paramterValues0);
                    var resAuth = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", arParms0.ToArray());
                    if (resAuth != null)
                    {
                        String[] Parts = Convert.ToString(resAuth).Split('|');
                        string generatedSession = Helper.Generate_N_Validate_Session(Parts[0], Parts[1]);
                        if (generatedSession == SessionId)
                        {
                            string[] paramterNames = { "@EmployeeId", "@TourPlanMonth", "@TourPlanYear" };
                            object[] paramterValues = { EmployeeId, TourPlanMonth, TourPlanYear };
                            arParms0 = new List<SqlParameter>();
                            arParms0 = SqlHelper.Set_SQL_Parameters(paramterNames, paramterValues);
                            // This query differs from the edit search only in the procedure it
                            // calls. The month and year are passed through unchanged.
                            DataSet dsTourPlan = SqlHelper.ExecuteDataset(connString, CommandType.StoredProcedure, "TourPlan_Get_By_RM_From_BMID_TourMonthYear", arParms0.ToArray());
                            if (dsTourPlan.Tables.Count > 0 && dsTourPlan.Tables[0].Rows.Count > 0)
                            {
                                foreach (DataRow drTourPlan in dsTourPlan.Tables[0].Rows)
                                {
                                    mydict = new Dictionary<string, object>();
                                    foreach (DataColumn dc in dsTourPlan.Tables[0].Columns)
                                    {
                                        if (dc.ColumnName == "TourPlanDate")
                                        {
                                            mydict.Add(dc.ColumnName, (drTourPlan[dc] != DBNull.Value) ? Convert.ToDateTime(drTourPlan[dc]).ToString("dd/MM/yyyy") : "");
                                        }
                                        else if (dc.ColumnName == "BPCount" || dc.ColumnName == "TourPlanName")
                                        {
                                            // Only BPCount and TourPlanName are copied as plain
                                            // strings. TourPlanId is handled in the next branch
                                            // because it also triggers the status lookup.
                                            mydict.Add(dc.ColumnName, (drTourPlan[dc] != DBNull.Value) ? Convert.ToString(drTourPlan[dc]) : "");
                                        }
                                        else if (dc.ColumnName == "TourPlanId")
                                        {
                                            mydict.Add(dc.ColumnName, (drTourPlan[dc] != DBNull.Value) ? Convert.ToString(drTourPlan[dc]) : "");
                                            // Each plan row costs one or two extra database calls
                                            // through Employee_TourPlan_Executed_Status. Its
                                            // result (Upcoming, UnClaimed, Claimed, Claimed &
                                            // Approved or Fail) is stored under the key "Status".
                                            // The status helper catches its own errors, so a bad
                                            // plan yields "Fail" instead of failing the whole
                                            // list.
                                            mydict.Add("Status", Employee_TourPlan_Executed_Status(Convert.ToInt64(EmployeeId), Convert.ToInt64(drTourPlan["TourPlanId"]), connString));
                                        }
                                    }
                                    myList.Add(mydict);
                                }
                                mydict = new Dictionary<string, object>();
                                mydict.Add("responseData", myList);
                                mydict.Add("Status", "success");
                                myListPayload.Add(mydict);
                                returnData = js.Serialize(myListPayload);
                                returnData = returnData.Replace(@"\u0026", "&");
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
                Dictionary<string, object> mydict = new Dictionary<string, object>();
                mydict.Add("Status", "error");
                mydict.Add("StatusMsg", ex.Message.ToString());
                myList.Add(mydict);
                returnData = js.Serialize(myList);
            }

            return returnData.Replace("u0026", "&");
        }

        /// <summary>
        /// Builds the per-meeting execution report for one tour plan: names, start and end times,
        /// first two GPS points and kilometres. It also returns plan-level totals for daily
        /// allowance, other expenses and approved amounts.
        /// </summary>
        public string Employee_TourPlan_Execution_Detail_by_TourPlanId(string requestData)
        {
            string returnData = "";
            var js = new JavaScriptSerializer();
            var myListPayload = new List<Dictionary<string, object>>();
            var myList = new List<Dictionary<string, object>>();
            try
            {
                Dictionary<string, object> mydict;
                DataSet ds = Helper.convertJsonStringToDataSet(requestData);
                if (ds.Tables[0].Rows.Count > 0)
                {
                    DataTable dt = ds.Tables[0];
                    if (!dt.Columns.Contains("EmployeeId"))
                    {
                        throw new Exception("EmployeeId Missing");
                    }
                    if (!dt.Columns.Contains("SessionID"))
                    {
                        throw new Exception("SessionId Missing");
                    }
                    if (!dt.Columns.Contains("DeviceID"))
                    {
                        throw new Exception("DeviceID Missing");
                    }
                    if (!dt.Columns.Contains("TourPlanId"))
                    {
                        throw new Exception("TourPlanId Missing");
                    }

                    string EmployeeId = Convert.ToString(dt.Rows[0]["EmployeeId"]);
                    string SessionId = Convert.ToString(dt.Rows[0]["SessionId"]);
                    // TourPlanId stays a string for the SQL parameters. It is converted to a long
                    // only when the other-expense helpers are called.
                    string TourPlanId = Convert.ToString(dt.Rows[0]["TourPlanId"]);

                    string[] paramterNames0 = { "@EmployeeId" };
                    object[] paramterValues0 = { EmployeeId };
                    List<SqlParameter> arParms0 = new List<SqlParameter>();
                    arParms0 = SqlHelper.Set_SQL_Parameters(paramterNames0, paramterValues0);
                    var resAuth = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", arParms0.ToArray());
                    if (resAuth != null)
                    {
                        // These totals are declared once per request, so values from every meeting
                        // row feed the same running figures.
                        double TotalKM = 0;
                        double TotalDA = 0;
                        double TotalOtherExpense = 0;
                        double TotalOtherExpenseApprovedAmount = 0;

                        String[] Parts = Convert.ToString(resAuth).Split('|');
                        string generatedSession = Helper.Generate_N_Validate_Session(Parts[0], Parts[1]);
                        if (generatedSession == SessionId)
                        {
                            string[] paramterNames = { "@TourPlanId" };
                            object[] paramterValues = { TourPlanId };
                            arParms0 = new List<SqlParameter>();
                            arParms0 = SqlHelper.Set_SQL_Parameters(paramterNames, paramterValues);
                            // The meeting list is fetched with named parameters here.
                            // Employee_TourPlan_Executed_Status calls the same procedure by
                            // passing the id positionally.
                            DataSet dsTourPlanDetail = SqlHelper.ExecuteDataset(connString, CommandType.StoredProcedure, "TourPlan_Detail_Get_IsMeetingFinish_4_ClaimExpense", arParms0.ToArray());
                            if (dsTourPlanDetail.Tables.Count > 0 && dsTourPlanDetail.Tables[0].Rows.Count > 0)
                            {
                                foreach (DataRow drTourPlanDetail in dsTourPlanDetail.Tables[0].Rows)
                                {
                                    string[] paramterNames1 = { "@EmployeeId", "@TourPlanId", "@TourPlanDetailsId" };
                                    // Each meeting row must carry a TourPlanDetailId. A DBNull
                                    // value throws and turns the whole response into an error.
                                    object[] paramterValues1 = { EmployeeId, TourPlanId, Convert.ToInt64(drTourPlanDetail["TourPlanDetailId"]) };
                                    arParms0 = new List<SqlParameter>();
                                    arParms0 = SqlHelper.Set_SQL_Parameters(paramterNames1, paramterValues1);
                                    // This procedure is expected to return at least six result
                                    // sets: header names, start time, end time, GPS points,
                                    // kilometres and DA, in that order. A meeting whose first set
                                    // has rows but which returns fewer sets throws at the missing
                                    // index.
                                    DataSet dsTourTravelDetail = SqlHelper.ExecuteDataset(connString, CommandType.StoredProcedure, "Tour_Travel_Details_Get_By_DateTime_And_EmployeeId", arParms0.ToArray());
                                    // Meetings with no rows in the first result set add nothing to
                                    // the list and are skipped without error.
                                    if (dsTourTravelDetail.Tables.Count > 0 && dsTourTravelDetail.Tables[0].Rows.Count > 0)
                                    {
                                        mydict = new Dictionary<string, object>();
                                        // This check repeats the outer condition, so the header
                                        // block always runs for meetings that reach this point.
                                        if (dsTourTravelDetail.Tables[0].Rows.Count > 0)
                                        {
                                            foreach (DataRow dr in dsTourTravelDetail.Tables[0].Rows)
                                            {
                                                // Each key is added once per meeting. The break
                                                // after the first row prevents a duplicate-key
                                                // exception from Dictionary.Add when the set has
                                                // several rows.
                                                mydict.Add("TourPlanName", dr["TourPlanName"].ToString());
                                                mydict.Add("BusinessName", dr["BusinessName"].ToString());
                                                mydict.Add("FirstName", dr["FirstName"].ToString());
                                                mydict.Add("LastName", dr["LastName"].ToString());
                                                mydict.Add("Code", dr["Code"].ToString());
                                                mydict.Add("CustomerTypeName", dr["CustomerTypeName"].ToString());
                                                mydict.Add("OptionName", dr["OptionName"].ToString());
                                                break;
                                            }
                                        }
                                        if (dsTourTravelDetail.Tables[1].Rows.Count > 0)
                                        {
                                            foreach (DataRow dr in dsTourTravelDetail.Tables[1].Rows)
                                            {
                                                // The value is the column's default string form.
                                                // DBNull becomes "", and a date keeps the server
                                                // culture's format rather than the dd/MM/yyyy used
                                                // by the list methods.
                                                mydict.Add("TourStartDateTime", string.IsNullOrEmpty(dr["TourStartDateTime"].ToString()) ? "" : dr["TourStartDateTime"].ToString());
                                                break;
                                            }
                                        }
                                        if (dsTourTravelDetail.Tables[2].Rows.Count > 0)
                                        {
                                            foreach (DataRow dr in dsTourTravelDetail.Tables[2].Rows)
                                            {
                                                mydict.Add("TourEndDateTime", string.IsNullOrEmpty(dr["TourEndDateTime"].ToString()) ? "" : dr["TourEndDateTime"].ToString());
                                                break;
                                            }
                                        }
                                        // Only the first two rows of this set are read. Row 0
                                        // becomes aLatLng and row 1 becomes bLatLng, and any
                                        // further rows are ignored.
                                        if (dsTourTravelDetail.Tables[3].Rows.Count > 0)
                                        {

                                            double aLat = 0;
                                            double aLng = 0;
                                            double bLat = 0;
                                            double bLng = 0;
                                            int flag;
                                            flag = 0;
                                            foreach (DataRow dr in dsTourTravelDetail.Tables[3].Rows)
                                            {
                                                if (flag == 0)
                                                {
                                                    // An empty latitude or longitude becomes 0, so a
                                                    // missing coordinate appears as "0" rather than
                                                    // being left out.
                                                    aLat = Convert.ToString(dr["Latitude"]) == "" ? 0 : Convert.ToDouble(dr["Latitude"]);
                                                    aLng = Convert.ToString(dr["Longitude"]) == "" ? 0 : Convert.ToDouble(dr["Longitude"]);
                                                    // Coordinates are joined with a comma using the
                                                    // default double formatting. For example, 12.9 and
                                                    // 77.5 give "12.9,77.5", and 13.0 gives "13" because
                                                    // the trailing zero is dropped.
                                                    mydict.Add("aLatLng", aLat.ToString() + "," + aLng.ToString());
                                                    flag = 1;
                                                }
                                                else
                                                {
                                                    bLat = Convert.ToString(dr["Latitude"]) == "" ? 0 : Convert.ToDouble(dr["Latitude"]);
                                                    bLng = Convert.ToString(dr["Longitude"]) == "" ? 0 : Convert.ToDouble(dr["Longitude"]);

                                                    // With a single GPS row, only aLatLng is present and
                                                    // the client gets no bLatLng key for that meeting.
                                                    mydict.Add("bLatLng", bLat.ToString() + "," + bLng.ToString());

                                                    aLat = bLat;
                                                    aLng = bLng;

                                                    break;
                                                }
                                            }
                                        }
                                        if (dsTourTravelDetail.Tables[4].Rows.Count > 0)
                                        {
                                            if (dsTourTravelDetail.Tables[4].Rows[0][0] != DBNull.Value)
                                            {
                                                // KM is returned as it was read, including zero or
                                                // negative values.
                                                mydict.Add("KM", Convert.ToString(dsTourTravelDetail.Tables[4].Rows[0][0]));
                                                // Only positive distances are added to TotalKM. For
                                                // example, readings of 12.5, 0 and 7 give 19.5.
                                                if (Convert.ToDouble(dsTourTravelDetail.Tables[4].Rows[0][0]) > 0)
                                                {
                                                    TotalKM = TotalKM + Convert.ToDouble(dsTourTravelDetail.Tables[4].Rows[0][0]);
                                                }
                                            }
                                        }
                                        if (dsTourTravelDetail.Tables[5].Rows.Count > 0)
                                        {
                                            if (dsTourTravelDetail.Tables[5].Rows[0]["DA"] != DBNull.Value)
                                            {
                                                // TotalDA is replaced rather than added to, so the
                                                // reported value is the DA of the last meeting that
                                                // returned one. Convert.ToInt64 also rounds a
                                                // fractional DA to a whole number.
                                                TotalDA = Convert.ToInt64(dsTourTravelDetail.Tables[5].Rows[0]["DA"]);
                                            }
                                        }
                                        // The meeting object is added even when some of its keys
                                        // are absent, so clients must allow for missing keys such
                                        // as bLatLng or KM.
                                        myList.Add(mydict);

                                        // Both other-expense totals depend only on the plan id.
                                        // They are recomputed for each meeting with travel rows
                                        // and stay 0 if no meeting produced one.
                                        TotalOtherExpense = Get_OtherExpense_Total(Convert.ToInt64(TourPlanId), connString);
                                        TotalOtherExpenseApprovedAmount = Get_OtherExpense_Total_ApprovedAmount(Convert.ToInt64(TourPlanId), connString);
                                    }
                                }
                                // The plan-level totals sit beside responseData in a single
                                // wrapper object, not inside each meeting.
                                mydict = new Dictionary<string, object>();
                                mydict.Add("responseData", myList);
                                mydict.Add("Status", "success");
                                mydict.Add("TotalDA", Convert.ToString(TotalDA));
                                mydict.Add("TotalOtherExpense", Convert.ToString(TotalOtherExpense));
                                // Unlike TotalDA and TotalOtherExpense, which are converted to
                                // strings, TotalApprovedAmount is added as a double and serializes
                                // as a JSON number.
                                mydict.Add("TotalApprovedAmount", TotalOtherExpenseApprovedAmount);
                                myListPayload.Add(mydict);
                                returnData = js.Serialize(myListPayload);
                                returnData = returnData.Replace(@"\u0026", "&");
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
                Dictionary<string, object> mydict = new Dictionary<string, object>();
                mydict.Add("Status", "error");
                mydict.Add("StatusMsg", ex.Message.ToString());
                myList.Add(mydict);
                returnData = js.Serialize(myList);
            }

            return returnData.Replace("u0026", "&");
        }

        #endregion

        #endregion

        /// <summary>
        /// Asks the Get_Expense_Amount procedure for an amount based on designation, location
        /// filter and distance travelled, and returns its scalar as a double.
        /// </summary>
        protected double CalculatedExpense(int DesignationId, double TotalKmsTravelled, int LocationFilterId, string connString)
        {
            string[] paramterNames = { "@DesignationId", "@LocationFilterId", "@TotalKmTravelled" };
            object[] paramterValues = { DesignationId, LocationFilterId, TotalKmsTravelled };
            List<SqlParameter> arParms0 = new List<SqlParameter>();
            arParms0 = SqlHelper.Set_SQL_Parameters(paramterNames, paramterValues);
            // A null scalar converts to 0. A DBNull scalar throws InvalidCastException, which
            // passes to the caller.
            return Convert.ToDouble(SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Get_Expense_Amount", arParms0.ToArray()));
        }

        /// <summary>
        /// Adds up ExpenseAmount over every other-expense row of the plan. It returns 0 when there
        /// is no dataset, no table or no row.
        /// </summary>
        protected double Get_OtherExpense_Total(long TourPlanId, string connString)
        {
            double Total = 0;

            // The plan id is passed positionally instead of through Set_SQL_Parameters. The same
            // procedure is also used by the approved-amount total.
            DataSet dataset = SqlHelper.ExecuteDataset(connString, "TourPlan_OtherExpense_Get_By_TourPlanId", TourPlanId);
            if (dataset != null && dataset.Tables.Count > 0 && dataset.Tables[0].Rows.Count > 0)
            {
                foreach (DataRow dr in dataset.Tables[0].Rows)
                {
                    Total = Total + Convert.ToDouble(dr["ExpenseAmount"]);
                }
            }
            return Total;
        }

        /// <summary>
        /// Same query and loop as Get_OtherExpense_Total, but it sums the ApprovedAmount column.
        /// For example, approved amounts of 100 and 50.5 return 150.5.
        /// </summary>
        protected double Get_OtherExpense_Total_ApprovedAmount(long TourPlanId, string connString)
        {
            double Total = 0;

            DataSet dataset = SqlHelper.ExecuteDataset(connString, "TourPlan_OtherExpense_Get_By_TourPlanId", TourPlanId);
            if (dataset != null && dataset.Tables.Count > 0 && dataset.Tables[0].Rows.Count > 0)
            {
                foreach (DataRow dr in dataset.Tables[0].Rows)
                {
                    // A DBNull ApprovedAmount throws to the caller in the same way as
                    // ExpenseAmount does in the other total.
                    Total = Total + Convert.ToDouble(dr["ApprovedAmount"]);
                }
            }
            return Total;
        }

        /// <summary>
        /// Works out a plan's claim status from its meetings and its expense record. It returns
        /// "Upcoming" while any meeting is unfinished or none exist, and "UnClaimed", "Claimed" or
        /// "Claimed &amp; Approved" once all are finished. Any exception gives "Fail". It is static
        /// and takes the connection string, so it uses no instance state.
        /// </summary>
        protected static string Employee_TourPlan_Executed_Status(long EmployeeId, long TourPlanId, string connectionString)
        {
            string Status = "";

            try
            {

                // The flag starts true, so it stays true only if the loop finds no unfinished
                // meeting.
                bool IsFinish = true;
                DataSet dsTPDetails = SqlHelper.ExecuteDataset(connectionString, "TourPlan_Detail_Get_IsMeetingFinish_4_ClaimExpense", TourPlanId);
                // A dataset with no tables throws here and is reported as "Fail", not "Upcoming".
                if (dsTPDetails.Tables[0].Rows.Count > 0)
                {
                    foreach (DataRow dr in dsTPDetails.Tables[0].Rows)
                    {
                        // The loop stops at the first unfinished meeting. A DBNull
                        // IsMeetingFinished makes Convert.ToBoolean throw, which gives "Fail".
                        if (!(Convert.ToBoolean(dr["IsMeetingFinished"])))
                        {
                            IsFinish = false;
                            break;
                        }
                    }

                    if (IsFinish)
                    {
                        bool isClaimed = false;
                        int isApproved = 0;
                        // This lookup runs only when all meetings are finished, so unfinished
                        // plans cost one query and finished ones cost two.
                        DataSet dsExpenceClaim = SqlHelper.ExecuteDataset(connectionString, "TourPlan_Expense_get_By_TourplanId", TourPlanId);
                        if (dsExpenceClaim != null && dsExpenceClaim.Tables.Count > 0 && dsExpenceClaim.Tables[0].Rows.Count > 0)
                        {
                            // Only the first expense row is read. With no expense row, isClaimed
                            // stays false and the status becomes "UnClaimed".
                            isClaimed = Convert.ToBoolean(dsExpenceClaim.Tables[0].Rows[0]["IsClaimed"]);
                            isApproved = Convert.ToInt32(dsExpenceClaim.Tables[0].Rows[0]["IsApproved"]);
                        }

                        // IsApproved is compared as an integer: 1 with a claim gives "Claimed &
                        // Approved" and 0 with a claim gives "Claimed". Any other value, or no
                        // claim at all, falls through to "UnClaimed", so a claimed expense with
                        // IsApproved 2 is shown as "UnClaimed".
                        if (isClaimed && isApproved == 1)
                        {
                            Status = "Claimed & Approved";
                        }
                        else if (isClaimed && isApproved == 0)
                        {
                            Status = "Claimed";
                        }
                        else
                        {
                            Status = "UnClaimed";
                        }
                    }
                    else
                    {
                        Status = "Upcoming";
                    }
                }
                else
                {
                    // A plan with no meeting rows is reported as "Upcoming", the same as a plan
                    // with unfinished meetings.
                    Status = "Upcoming";
                }
            }
            catch (Exception)
            {
                // The exception is swallowed, so callers such as the expense-claim list still
                // succeed and show "Fail" for this plan only.
                Status = "Fail";
            }
            return Status;
        }
    }
}
