/*
 * Handles JSON requests that list a BMEmployeeId's claimed tour plans for a month, return one tour
 * plan's travel and expense data, record an approval decision with approved amounts per expense,
 * and look up a caller's parent employee. Each method takes the same path. The request becomes a
 * DataSet and the required columns of its first table are checked. The caller's EmployeeId and
 * SessionId are then verified through Login_Get_By_EmployeeId_4_App_Authentication and
 * Helper.Generate_N_Validate_Session before any other stored procedure runs. Results are
 * serialized as a JSON array. Every exception, validation failures included, becomes an object
 * with Status "error" and StatusMsg.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Script.Serialization;

namespace SynoLia
{
    public partial class Service1 : IService1
    {
        /// <summary>
        /// BM Expense Approval By RM - Get Tour Plan By BMEmployeeId, TourPlanMonth, and TourPlanYear
        /// </summary>
        public string BM_Expense_Approval_Search_Tour_By_MonthYear(string requestData)
        {
            // Filled either by the success serialization inside the try or by the catch block, and
            // returned once at the end.
            string sReturnResult = "";            
            var serializer = new JavaScriptSerializer();
            // Holds one dictionary per claimed tour plan on success. The catch block also appends
            // its error object to this same list, so if a later tour plan fails after earlier ones
            // were added, the error object follows those rows in the returned array.
            List<Dictionary<string, object>> dicData = new List<Dictionary<string, object>>();
            Dictionary<string, object> row;
            // Wraps the success envelope so the client always receives an array, here of exactly
            // one object.
            List<Dictionary<string, object>> lstDict = new List<Dictionary<string, object>>();
            try
            {
                Dictionary<string, object> responseData;
                // Only the first table and only its first row are read from the converted request;
                // extra rows are ignored.
                DataSet dsData = Helper.convertJsonStringToDataSet(requestData);
                
                // An empty first table skips all checks and ends at the final else, which throws
                // the raw request text as the error message.
                if (dsData.Tables[0].Rows.Count > 0)
                {
                    DataTable dtLogin = dsData.Tables[0];
                    // Checks run in a fixed order and stop at the first missing column, so only
                    // one missing name is reported per call. DataColumnCollection.Contains and the
                    // DataRow name indexer match case-insensitively when no case-only duplicates
                    // exist, so the "SessionID" check and the "SessionId" read refer to the same
                    // column. DeviceID must be present, but its value is not read here.
                    if (!dtLogin.Columns.Contains("EmployeeId"))
                    {
                        throw new Exception("EmployeeId Missing");
                    }
                    else if (!dtLogin.Columns.Contains("SessionID"))
                    {
                        throw new Exception("SessionId Missing");
                    }
                    else if (!dtLogin.Columns.Contains("DeviceID"))
                    {
                        throw new Exception("DeviceID Missing");
                    }
                    else if (!dtLogin.Columns.Contains("BMEmployeeId"))
                    {
                        throw new Exception("BMEmployeeId Missing");
                    }
                    else if (!dtLogin.Columns.Contains("TourPlanMonth"))
                    {
                        throw new Exception("TourPlanMonth Missing");
                    }
                    else if (!dtLogin.Columns.Contains("TourPlanYear"))
                    {
                        throw new Exception("TourPlanYear Missing");
                    }

                    // Convert.ToString turns a DBNull cell into an empty string, so absent values
                    // travel on as "" rather than null.
                    string sEmployeeId = Convert.ToString(dtLogin.Rows[0]["EmployeeId"]);
                    string sSessionId = Convert.ToString(dtLogin.Rows[0]["SessionId"]);
                    string sTourPlanMonth = Convert.ToString(dtLogin.Rows[0]["TourPlanMonth"]);
                    string sTourPlanYear = Convert.ToString(dtLogin.Rows[0]["TourPlanYear"]);
                    string sBMEmployeeId = Convert.ToString(dtLogin.Rows[0]["BMEmployeeId"]);

                    // The first query authenticates the caller. It uses only the caller's own
                    // EmployeeId, not BMEmployeeId.
                    string[] sParameterName = new string[]
                        {
                            "@EmployeeId"
                        }
                    ;
                    object[] sParameterValue = new object[]
                        {
                            sEmployeeId
                        }
                    ;

                    List<System.Data.SqlClient.SqlParameter> lstSqlParameter = new List<System.Data.SqlClient.SqlParameter>();
                    lstSqlParameter = SqlHelper.Set_SQL_Parameters(sParameterName, sParameterValue);
                    // ExecuteScalar yields the first column of the first row, or null when the
                    // procedure returns no row, which leads to the "Invalid SessionId or
                    // EmployeeId." error.
                    object objLogin4AppAuthentication = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", lstSqlParameter.ToArray());
                    if (objLogin4AppAuthentication != null)
                    {
                        // The scalar is read as pipe-separated text, and its first two parts feed
                        // the session generator. A value with no pipe splits into one element, so
                        // reading index 1 throws IndexOutOfRangeException, and the client sees
                        // that exception's message.
                        string[] sAuthDataDBRow = Convert.ToString(objLogin4AppAuthentication).Split('|');

                        string sDBGeneratedSessionId = Helper.Generate_N_Validate_Session(sAuthDataDBRow[0], sAuthDataDBRow[1]);
                        // The comparison is ordinal and case-sensitive, so the SessionId sent must
                        // match the generated string exactly.
                        if (sDBGeneratedSessionId == sSessionId)
                        {
                            // The tour plan query runs for BMEmployeeId, the employee whose plans
                            // are reviewed. Month and year are passed as the raw request strings
                            // with no numeric parsing here.
                            string[] sTourPlan4BMParameterName = new string[]
                                {
                                    "@EmployeeId",
                                    "@TourPlanMonth" ,
                                    "@TourPlanYear"
                                }

                            ;
                            object[] sTourPlan4BMParameterValue = new object[]
                                {
                                    sBMEmployeeId,
                                    sTourPlanMonth,
                                    sTourPlanYear
                                }

                            ;

                            lstSqlParameter = new List<System.Data.SqlClient.SqlParameter>();
                            lstSqlParameter = SqlHelper.Set_SQL_Parameters(sTourPlan4BMParameterName, sTourPlan4BMParameterValue);
                            // Fetches the tour plans for that employee, month and year. Their
                            // TourPlanId values drive the per-plan status lookup below.
                            DataSet dsTourPlan = SqlHelper.ExecuteDataset(connString, CommandType.StoredProcedure, "TourPlan_Get_By_RM_From_BMID_TourMonthYear", lstSqlParameter.ToArray());

                            // Checking Tables.Count first avoids an index error when the procedure
                            // returns no result set. Both "no table" and "no rows" end in the same
                            // "No Records Found." exception.
                            if (dsTourPlan.Tables.Count > 0 && dsTourPlan.Tables[0].Rows.Count > 0)
                            {
                                foreach (DataRow dr in dsTourPlan.Tables[0].Rows)
                                {
                                    // The status is computed per plan from the caller's EmployeeId
                                    // and the row's TourPlanId. Convert.ToInt64 throws for a
                                    // non-numeric EmployeeId or a DBNull TourPlanId, which ends
                                    // the whole call with that exception's message.
                                    string sTourPlanStatus = Employee_TourPlan_Executed_Status(Convert.ToInt64(sEmployeeId), Convert.ToInt64(dr["TourPlanId"]), connString);
                                    // Only plans whose status is exactly "Claimed" are returned.
                                    // If plans exist but none are claimed, the loop adds nothing
                                    // and the response comes from the "No Records Found" branch
                                    // below rather than from the exception path.
                                    if (sTourPlanStatus == "Claimed")
                                    {
                                        row = new Dictionary<string, object>();
                                        // Only the TourPlanDate, BPCount, TourPlanName and
                                        // TourPlanId columns are copied, plus an added Status key.
                                        // Any other column in the result set is left out of the
                                        // response.
                                        foreach (DataColumn col in dsTourPlan.Tables[0].Columns)
                                        {
                                            if (col.ColumnName == "TourPlanDate")
                                            {
                                                // Custom format "dd/MM/yyyy" puts the day first. For
                                                // example, day 5 of month 3 becomes "05/03/"
                                                // followed by the four-digit year. The "/" in a .NET
                                                // format string is the current culture's date
                                                // separator, so the server culture decides the
                                                // character actually written.
                                                row.Add(col.ColumnName, dr[col] == DBNull.Value ? "" : Convert.ToDateTime(dr[col]).ToString("dd/MM/yyyy"));
                                            }
                                            else if (col.ColumnName == "BPCount" || col.ColumnName == "TourPlanName")
                                            {
                                                row.Add(col.ColumnName, dr[col] == DBNull.Value ? "" : Convert.ToString(dr[col]));
                                            }
                                            else if (col.ColumnName == "TourPlanId")
                                            {
                                                row.Add(col.ColumnName, dr[col] == DBNull.Value ? "" : Convert.ToString(dr[col]));
                                                // Status is inserted next to TourPlanId, so every
                                                // returned row carries "Claimed", the only value
                                                // that passes the filter above.
                                                row.Add("Status", sTourPlanStatus);
                                            }
                                        }
                                        dicData.Add(row);
                                    }
                                }

                                // Reached only when the procedure returned rows. An empty dicData
                                // here means none of them were claimed.
                                if (dicData.Count() > 0)
                                {
                                    responseData = new Dictionary<string, object>();
                                    responseData.Add("responseData", dicData);
                                    responseData.Add("Status", "success");
                                    lstDict.Add(responseData);
                                }
                                else
                                {
                                    // Reports "No Records Found" without a trailing period,
                                    // wrapped in lstDict. The no-rows exception path reports "No
                                    // Records Found." with a period, so a client matching exact
                                    // text sees two different messages.
                                    responseData = new Dictionary<string, object>();
                                    responseData.Add("StatusMsg", "No Records Found");
                                    responseData.Add("Status", "error");
                                    lstDict.Add(responseData);
                                }

                                sReturnResult = serializer.Serialize(lstDict);
                                sReturnResult = sReturnResult.Replace("\\u0026", "&");
                            }
                            else
                            {
                                // Thrown when the procedure returned no table or no rows. The
                                // catch block turns the message into the error object.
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
                    // With no input row, the entire request string is echoed back as StatusMsg.
                    throw new Exception(requestData);
                }
            }
            catch (Exception ex)
            {
                // The error object always has Status "error", with the exception text as
                // StatusMsg. This covers both the validation throws above and any exception from
                // database or conversion calls.
                row = new Dictionary<string, object>();
                row.Add("Status", "error");
                row.Add("StatusMsg", ex.Message.ToString());
                dicData.Add(row);
                sReturnResult = serializer.Serialize(dicData);
            }
            // Runs on both the success and the error paths. It matches the text u0026 anywhere in
            // the output, with or without a preceding backslash, including inside data values.
            return sReturnResult.Replace("u0026", "&");
        }

        /// <summary>
        /// Expense Approval for By BM Expense Claimed Status
        /// </summary>
        public string BM_Expense_Approval_Detail_By_TourPlanId_N_RM(string requestData)
        {
            // Same result handling as the month search: success fills it from lstDict, and failure
            // fills it from dicData in the catch block.
            string sReturnResult = "";            
            var serializer = new JavaScriptSerializer();
            List<Dictionary<string, object>> dicData = new List<Dictionary<string, object>>();
            Dictionary<string, object> row;
            List<Dictionary<string, object>> lstDict = new List<Dictionary<string, object>>();
            try
            {
                Dictionary<string, object> responseData;
                // The first table's first row supplies the caller identity, BMEmployeeId and the
                // TourPlanId being reviewed.
                DataSet dsData = Helper.convertJsonStringToDataSet(requestData);
                
                if (dsData.Tables[0].Rows.Count > 0)
                {
                    DataTable dtLogin = dsData.Tables[0];
                    // Requires EmployeeId, SessionID, DeviceID, BMEmployeeId and TourPlanId in
                    // that order; the first one absent is reported.
                    if (!dtLogin.Columns.Contains("EmployeeId"))
                    {
                        throw new Exception("EmployeeId Missing");
                    }
                    else if (!dtLogin.Columns.Contains("SessionID"))
                    {
                        throw new Exception("SessionId Missing");
                    }
                    else if (!dtLogin.Columns.Contains("DeviceID"))
                    {
                        throw new Exception("DeviceID Missing");
                    }
                    else if (!dtLogin.Columns.Contains("BMEmployeeId"))
                    {
                        throw new Exception("BMEmployeeId Missing");
                    }
                    else if (!dtLogin.Columns.Contains("TourPlanId"))
                    {
                        throw new Exception("TourPlanId Missing");
                    }

                    string sEmployeeId = Convert.ToString(dtLogin.Rows[0]["EmployeeId"]);
                    string sSessionId = Convert.ToString(dtLogin.Rows[0]["SessionId"]);
                    // TourPlanId stays a string for the SQL parameters. It is converted to Int64
                    // only for the other-expense total, where a non-numeric value throws.
                    string sTourPlanId = Convert.ToString(dtLogin.Rows[0]["TourPlanId"]);
                    string sBMEmployeeId = Convert.ToString(dtLogin.Rows[0]["BMEmployeeId"]);

                    string[] sParameterName = new string[]
                        {
                            "@EmployeeId"
                        }
                    ;
                    object[] sParameterValue = new object[]
                        {
                            sEmployeeId
                        }
                    ;

                    List<System.Data.SqlClient.SqlParameter> lstSqlParameter = new List<System.Data.SqlClient.SqlParameter>();
                    lstSqlParameter = SqlHelper.Set_SQL_Parameters(sParameterName, sParameterValue);
                    // The caller is authenticated exactly as in the month search before any tour
                    // plan data is read.
                    object objLogin4AppAuthentication = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", lstSqlParameter.ToArray());
                    if (objLogin4AppAuthentication != null)
                    {
                        // These totals span the whole tour plan. dKMTotal adds up positive KM
                        // values across details, dDATotal is overwritten per detail so the last
                        // detail with a DA decides it, and dOtherExpenseTotal is refetched per
                        // detail for the same plan.
                        double dKMTotal = 0;
                        double dDATotal = 0;
                        double dOtherExpenseTotal = 0;
                        string[] sAuthDataDBRow = Convert.ToString(objLogin4AppAuthentication).Split('|');

                        // The session string is rebuilt from the first two pipe-separated parts of
                        // the authentication row and compared to the SessionId sent.
                        string sDBGeneratedSessionId = Helper.Generate_N_Validate_Session(sAuthDataDBRow[0], sAuthDataDBRow[1]);
                        if (sDBGeneratedSessionId == sSessionId)
                        {
                            string[] sTourPlanParameterName = new string[]
                                {
                                    "@TourPlanId"
                                }
                            ;
                            object[] sTourPlanParameterValue = new object[]
                                {
                                    sTourPlanId
                                }
                            ;

                            lstSqlParameter = new List<System.Data.SqlClient.SqlParameter>();
                            lstSqlParameter = SqlHelper.Set_SQL_Parameters(sTourPlanParameterName, sTourPlanParameterValue);
                            // Returns the detail rows of the tour plan. Each must carry a
                            // TourPlanDetailId, which drives one travel query per row.
                            DataSet dsTourPlanDetail = SqlHelper.ExecuteDataset(connString, CommandType.StoredProcedure, "TourPlan_Detail_Get_IsMeetingFinish_4_ClaimExpense", lstSqlParameter.ToArray());
                            // No detail rows, or no result set at all, means "No Records Found."
                            // is thrown and no totals are reported.
                            if (dsTourPlanDetail.Tables.Count > 0 && dsTourPlanDetail.Tables[0].Rows.Count > 0)
                            {
                                // Each detail row produces at most one output dictionary. A detail
                                // whose travel query returns nothing in its first table is skipped
                                // entirely and adds nothing to the totals.
                                foreach (DataRow drTourPlanDetail in dsTourPlanDetail.Tables[0].Rows)
                                {
                                    string[] sTourPlanExpenceParameterName = new string[]
                                    {
                                        "@EmployeeId",
                                        "@TourPlanId",
                                        "@TourPlanDetailsId"
                                    }
                                ;
                                    object[] sTourPlanExpenceParameterValue = new object[]
                                        {
                                            sBMEmployeeId,
                                            sTourPlanId,
                                            Convert.ToInt64(drTourPlanDetail["TourPlanDetailId"])
                                        }
                                    ;

                                    lstSqlParameter = new List<System.Data.SqlClient.SqlParameter>();
                                    lstSqlParameter = SqlHelper.Set_SQL_Parameters(sTourPlanExpenceParameterName, sTourPlanExpenceParameterValue);
                                    // The procedure's result sets are read by position. Table 0
                                    // holds names, 1 the start time, 2 the end time, 3
                                    // coordinates, 4 the KM and 5 the DA. Tables 1 to 5 are
                                    // indexed without a count check, so whenever table 0 has rows
                                    // the procedure must return at least six result sets;
                                    // otherwise an IndexOutOfRangeException becomes the error
                                    // response.
                                    DataSet dsTourPlan = SqlHelper.ExecuteDataset(connString, CommandType.StoredProcedure, "Tour_Travel_Details_Get_By_DateTime_And_EmployeeId", lstSqlParameter.ToArray());

                                    if (dsTourPlan.Tables.Count > 0 && dsTourPlan.Tables[0].Rows.Count > 0)
                                    {
                                        // Keys are added only when their result set has a row. The
                                        // dictionaries for different details can therefore carry
                                        // different key sets.
                                        row = new Dictionary<string, object>();
                                        if (dsTourPlan.Tables[0].Rows.Count > 0)
                                        {
                                            // The break means only the first row's name fields are
                                            // used; further rows are ignored.
                                            foreach (DataRow dr in dsTourPlan.Tables[0].Rows)
                                            {
                                                // DataRow values use ToString here, so DBNull
                                                // becomes an empty string instead of throwing.
                                                row.Add("TourPlanName", dr["TourPlanName"].ToString());
                                                row.Add("BusinessName", dr["BusinessName"].ToString());
                                                row.Add("FirstName", dr["FirstName"].ToString());
                                                row.Add("LastName", dr["LastName"].ToString());
                                                row.Add("Code", dr["Code"].ToString());
                                                row.Add("CustomerTypeName", dr["CustomerTypeName"].ToString());
                                                row.Add("OptionName", dr["OptionName"].ToString());
                                                break;
                                            }
                                        }

                                        if (dsTourPlan.Tables[1].Rows.Count > 0)
                                        {
                                            foreach (DataRow dr in dsTourPlan.Tables[1].Rows)
                                            {
                                                // The start time is sent as the first row's text in
                                                // whatever form the procedure returns it, with no
                                                // date reformatting. DBNull becomes "".
                                                row.Add("TourStartDateTime", (string.IsNullOrEmpty(dr["TourStartDateTime"].ToString()) ? "" : dr["TourStartDateTime"].ToString()));
                                                break;
                                            }
                                        }

                                        if (dsTourPlan.Tables[2].Rows.Count > 0)
                                        {
                                            foreach (DataRow dr in dsTourPlan.Tables[2].Rows)
                                            {
                                                row.Add("TourEndDateTime", (string.IsNullOrEmpty(dr["TourEndDateTime"].ToString()) ? "" : dr["TourEndDateTime"].ToString()));
                                                break;
                                            }
                                        }

                                        if (dsTourPlan.Tables[3].Rows.Count > 0)
                                        {
                                            // The coordinate pair variables start at 0, which is
                                            // also the value used when a latitude or longitude
                                            // cell is an empty string.
                                            double aLat = 0;
                                            double aLong = 0;
                                            double bLat = 0;
                                            double bLong = 0;
                                            int loop = 0;

                                            // Only the first two coordinate rows are used. The
                                            // first becomes aLatLng, the second bLatLng, and the
                                            // loop stops after the second. With one row only
                                            // aLatLng is present. For example, rows (12.5, 77.1)
                                            // and (12.6, 77.2) give "12.5,77.1" and "12.6,77.2".
                                            foreach (DataRow dr in dsTourPlan.Tables[3].Rows)
                                            {
                                                if (loop == 0)
                                                {
                                                    aLat = (Convert.ToString(dr["Latitude"]) == "" ? 0 : Convert.ToDouble(dr["Latitude"]));
                                                    aLong = (Convert.ToString(dr["Longitude"]) == "" ? 0 : Convert.ToDouble(dr["Longitude"]));
                                                    // double.ToString also follows the current culture.
                                                    // Under a culture with a comma decimal separator the
                                                    // pair becomes "12,5,77,1", which a client cannot
                                                    // split back unambiguously.
                                                    row.Add("aLatLng", aLat.ToString() + "," + aLong.ToString());
                                                    loop = 1;
                                                }
                                                else
                                                {
                                                    bLat = (Convert.ToString(dr["Latitude"]) == "" ? 0 : Convert.ToDouble(dr["Latitude"]));
                                                    bLong = (Convert.ToString(dr["Longitude"]) == "" ? 0 : Convert.ToDouble(dr["Longitude"]));
                                                    row.Add("bLatLng", bLat.ToString() + "," + bLong.ToString());
                                                    aLat = bLat;
                                                    aLong = bLong;
                                                    break;
                                                }
                                            }
                                        }


                                        if (dsTourPlan.Tables[4].Rows.Count > 0)
                                        {
                                            // KM comes from the first column of the first row. A
                                            // DBNull cell adds neither the KM key nor anything to
                                            // the total.
                                            if (dsTourPlan.Tables[4].Rows[0][0] != DBNull.Value)
                                            {
                                                row.Add("KM", Convert.ToString(dsTourPlan.Tables[4].Rows[0][0]));
                                                // Only positive values are summed. For example,
                                                // details with KM 12.5, 0 and 7.5 give a running
                                                // total of 20; the zero still appears as "0" in its
                                                // own row.
                                                if (Convert.ToDouble(dsTourPlan.Tables[4].Rows[0][0]) > 0)
                                                {
                                                    dKMTotal = dKMTotal + Convert.ToDouble(dsTourPlan.Tables[4].Rows[0][0]);
                                                }
                                            }
                                        }

                                        if (dsTourPlan.Tables[5].Rows.Count > 0)
                                        {
                                            // DA is read by column name from the first row, and a
                                            // DBNull cell leaves the previous detail's value in
                                            // place.
                                            if (dsTourPlan.Tables[5].Rows[0]["DA"] != DBNull.Value)
                                            {
                                                // The value is assigned, not added, so for details
                                                // with DA 200 and then 250 the reported TotalDA is
                                                // "250". Convert.ToInt64 on a fractional value
                                                // rounds to the nearest integer, with halves going
                                                // to the even neighbour, so 150.5 becomes 150.
                                                dDATotal = Convert.ToInt64(dsTourPlan.Tables[5].Rows[0]["DA"]);
                                            }
                                        }
                                        dicData.Add(row);
                                        // The call uses the same tour plan id on every iteration,
                                        // and the result of the last call is what gets reported.
                                        // If no detail produced travel data the call never runs
                                        // and the total stays 0.
                                        dOtherExpenseTotal = Get_OtherExpense_Total(Convert.ToInt64(sTourPlanId), connString);
                                    }
                                }
                                // Reached whenever detail rows exist, even if every travel query
                                // came back empty. In that case responseData is an empty array and
                                // both totals are "0".
                                responseData = new Dictionary<string, object>();
                                responseData.Add("responseData", dicData);
                                responseData.Add("Status", "success");
                                // Totals are sent as strings formatted by double.ToString in the
                                // server culture.
                                responseData.Add("TotalDA", dDATotal.ToString());
                                responseData.Add("TotalOtherExpense", dOtherExpenseTotal.ToString());
                                lstDict.Add(responseData);

                                sReturnResult = serializer.Serialize(lstDict);
                                sReturnResult = sReturnResult.Replace("\\u0026", "&");
                            }
                            else
                            {
                                // No detail rows for the tour plan ends the call here, so no
                                // success envelope or totals are sent.
                                throw new Exception("No Records Found.");
                            }
                        }
                        else
                        {
                            // A SessionId that does not match the generated one is reported with
                            // this message.
                            throw new Exception("Invalid SessionId or SessionId is not valid.");
                        }
                    }
                    else
                    {
                        // No authentication row for the caller's EmployeeId ends the call with
                        // this message.
                        throw new Exception("Invalid SessionId or EmployeeId.");
                    }
                }
                else
                {
                    // An empty first request table echoes the request text as the error message.
                    throw new Exception(requestData);
                }
            }
            catch (Exception ex)
            {
                // Any failure, including those partway through the detail loop, is answered by
                // this single error object. It is appended after any detail rows already added to
                // dicData.
                row = new Dictionary<string, object>();
                row.Add("Status", "error");
                row.Add("StatusMsg", ex.Message.ToString());
                dicData.Add(row);
                sReturnResult = serializer.Serialize(dicData);
            }
            // The u0026 replacement applies to whichever string was built, on success or error.
            return sReturnResult.Replace("u0026", "&");
        }


        /// <summary>
        /// Get Other Expense Detail
        /// </summary>
        public string BM_Expense_Approval_Get_OtherExpense_List(string requestData)
        {
            // Receives the serialized success envelope or the catch block's error array.
            string sReturnResult = "";            
            var serializer = new JavaScriptSerializer();
            List<Dictionary<string, object>> dicData = new List<Dictionary<string, object>>();
            Dictionary<string, object> row;            
            List<Dictionary<string, object>> lstDict = new List<Dictionary<string, object>>();
            try
            {
                Dictionary<string, object> responseData;
                // Reads caller identity, TourPlanId and BMEmployeeId from the first row of the
                // first request table.
                DataSet dsData = Helper.convertJsonStringToDataSet(requestData);
                if (dsData.Tables[0].Rows.Count > 0)
                {
                    DataTable dtLogin = dsData.Tables[0];
                    // Required columns are EmployeeId, SessionID, DeviceID, TourPlanId and
                    // BMEmployeeId, checked in that order.
                    if (!dtLogin.Columns.Contains("EmployeeId"))
                    {
                        throw new Exception("EmployeeId Missing");
                    }
                    else if (!dtLogin.Columns.Contains("SessionID"))
                    {
                        throw new Exception("SessionId Missing");
                    }
                    else if (!dtLogin.Columns.Contains("DeviceID"))
                    {
                        throw new Exception("DeviceID Missing");
                    }
                    else if (!dtLogin.Columns.Contains("TourPlanId"))
                    {
                        throw new Exception("TourPlanId Missing");
                    }
                    else if (!dtLogin.Columns.Contains("BMEmployeeId"))
                    {
                        throw new Exception("BMEmployeeId Missing");
                    }

                    string sEmployeeId = Convert.ToString(dtLogin.Rows[0]["EmployeeId"]);
                    string sSessionId = Convert.ToString(dtLogin.Rows[0]["SessionId"]);
                    // A blank or whitespace-only TourPlanId becomes "0", and a non-blank value is
                    // trimmed. For example, " 42 " becomes "42" and "  " becomes "0", which is
                    // rejected after authentication.
                    string sTourPlanId = (Convert.ToString(dtLogin.Rows[0]["TourPlanId"]).Trim() == "" ? "0" : Convert.ToString(dtLogin.Rows[0]["TourPlanId"]).Trim());
                    string sBMEmployeeId = Convert.ToString(dtLogin.Rows[0]["BMEmployeeId"]);

                    string[] sParameterName = new string[]
                        {
                            "@EmployeeId"
                        }
                    ;
                    object[] sParameterValue = new object[]
                        {
                            sEmployeeId
                        }
                    ;

                    List<System.Data.SqlClient.SqlParameter> lstSqlParameter = new List<System.Data.SqlClient.SqlParameter>();
                    lstSqlParameter = SqlHelper.Set_SQL_Parameters(sParameterName, sParameterValue);
                    // Authentication uses only the caller's EmployeeId, as in the other methods.
                    object objLogin4AppAuthentication = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", lstSqlParameter.ToArray());
                    if (objLogin4AppAuthentication != null)
                    {
                        string[] sAuthDataDBRow = Convert.ToString(objLogin4AppAuthentication).Split('|');

                        string sDBGeneratedSessionId = Helper.Generate_N_Validate_Session(sAuthDataDBRow[0], sAuthDataDBRow[1]);
                        if (sDBGeneratedSessionId == sSessionId)
                        {
                            // This check comes after the session check, so an invalid session is
                            // reported before an invalid tour plan id.
                            if (sTourPlanId == "0")
                            {
                                throw new Exception("Invalid Tour Plan Id");
                            }

                            #region Other Expense Detail By TourPlan

                            // This call passes the procedure name and the tour plan id directly as
                            // its only value, instead of building named SqlParameter objects like
                            // the other queries do.
                            DataSet dsTourPlan = SqlHelper.ExecuteDataset(connString, "TourPlan_OtherExpense_Get_By_TourPlanId", sTourPlanId);

                            // An empty result gives the "No Records Found." exception rather than
                            // an empty success list.
                            if (dsTourPlan.Tables.Count > 0 && dsTourPlan.Tables[0].Rows.Count > 0)
                            {
                                foreach (DataRow dr in dsTourPlan.Tables[0].Rows)
                                {
                                    row = new Dictionary<string, object>();
                                    // Every column of the result set is copied. Only the date and
                                    // image-name columns are transformed, and any other column
                                    // keeps its raw database value.
                                    foreach (DataColumn col in dsTourPlan.Tables[0].Columns)
                                    {
                                        if (col.ColumnName == "CreatedDateTime")
                                        {
                                            // The value is turned into text and parsed back before
                                            // formatting. Both steps use the current culture, so
                                            // the server culture must read its own date text back.
                                            // A DBNull date becomes "".
                                            row.Add(col.ColumnName, dr[col] == DBNull.Value ? "" : Convert.ToDateTime(Convert.ToString(dr[col])).ToString("dd/MM/yyyy"));
                                        }
                                        else if (col.ColumnName == "ExpenseRecieptImageName")
                                        {
                                            // Builds the receipt image URL from
                                            // sProfileDomainName, the "/expense-type/" segment and
                                            // the trimmed file name. For example, " r1.jpg "
                                            // becomes the domain followed by
                                            // "/expense-type/r1.jpg". A DBNull name yields the URL
                                            // ending in "/expense-type/".
                                            row.Add(col.ColumnName, sProfileDomainName + "/expense-type/" + Convert.ToString(dr["ExpenseRecieptImageName"]).Trim());

                                        }
                                        else
                                        {
                                            // Raw values go to JavaScriptSerializer unchanged.
                                            // DBNull and DateTime values are therefore written in
                                            // that serializer's own formats.
                                            row.Add(col.ColumnName, dr[col]);                                        }

                                    }

                                    dicData.Add(row);
                                }

                                // The success envelope holds every expense row of the tour plan
                                // under responseData.
                                responseData = new Dictionary<string, object>();
                                responseData.Add("responseData", dicData);
                                responseData.Add("Status", "success");
                                lstDict.Add(responseData);

                                sReturnResult = serializer.Serialize(lstDict);
                                sReturnResult = sReturnResult.Replace("\\u0026", "&");
                            }
                            else
                            {
                                // Thrown when the tour plan has no other-expense rows or the
                                // procedure returned no table.
                                throw new Exception("No Records Found.");
                            }
                            #endregion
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
                // Validation, authentication and database failures all become this one error
                // object.
                row = new Dictionary<string, object>();
                row.Add("Status", "error");
                row.Add("StatusMsg", ex.Message.ToString());
                dicData.Add(row);
                sReturnResult = serializer.Serialize(dicData);
            }
            return sReturnResult.Replace("u0026", "&");
        }

        /// <summary>
        /// BM TourPlan Approval Commit by RM 
        /// </summary>
        public string BM_TourPlan_Approval_Commit_by_RM(string requestData)
        {
            // Receives either the success confirmation or the serialized error array.
            string sReturnResult = "";
            var serializer = new JavaScriptSerializer();
            List<Dictionary<string, object>> dicData = new List<Dictionary<string, object>>();
            Dictionary<string, object> row;            
            List<Dictionary<string, object>> lstDict = new List<Dictionary<string, object>>();
            try
            {
                Dictionary<string, object> responseData;
                // The request carries two tables: the first holds the login and approval fields,
                // and a table named OtherExpenseDetail holds one row per expense line.
                DataSet dsData = Helper.convertJsonStringToDataSet(requestData);                
                if (dsData.Tables[0].Rows.Count > 0)
                {
                    DataTable dtLogin = dsData.Tables[0];

                    // The lookup is by table name. The request must include an OtherExpenseDetail
                    // table, because its columns are checked below without a null test.
                    DataTable dtOtherExpense = dsData.Tables["OtherExpenseDetail"];
                    
                    // Login and approval columns are checked first, then the two expense-line
                    // columns. Only the first missing one is reported.
                    if (!dtLogin.Columns.Contains("EmployeeId"))
                    {
                        throw new Exception("EmployeeId Missing");
                    }
                    else if (!dtLogin.Columns.Contains("SessionID"))
                    {
                        throw new Exception("SessionId Missing");
                    }
                    else if (!dtLogin.Columns.Contains("DeviceID"))
                    {
                        throw new Exception("DeviceID Missing");
                    }
                    else if (!dtLogin.Columns.Contains("BMEmployeeId"))
                    {
                        throw new Exception("BMEmployeeId Missing");
                    }
                    else if (!dtLogin.Columns.Contains("TourPlanId"))
                    {
                        throw new Exception("TourPlanId Missing");
                    }
                    else if (!dtLogin.Columns.Contains("Remark"))
                    {
                        throw new Exception("Remark Missing");
                    }
                    else if (!dtLogin.Columns.Contains("DAAmount"))
                    {
                        throw new Exception("DAAmount Missing");
                    }
                    else if (!dtLogin.Columns.Contains("IsApproved"))
                    {
                        throw new Exception("IsApproved Missing");
                    }

                    else if (!dtOtherExpense.Columns.Contains("TourPlanOtherExpenseId"))
                    {
                        throw new Exception("TourPlanOtherExpenseId Missing in Other Expense Detail");
                    }
                    else if (!dtOtherExpense.Columns.Contains("ApprovedAmount"))
                    {
                        throw new Exception("ApprovedAmount Missing in Other Expense Detail");
                    }

                    // All values are read as strings from the first row. DAAmount and IsApproved
                    // are passed to the procedure as strings, with no conversion in this method.
                    string sEmployeeId = Convert.ToString(dtLogin.Rows[0]["EmployeeId"]);
                    string sSessionId = Convert.ToString(dtLogin.Rows[0]["SessionId"]);
                    string sTourPlanId = Convert.ToString(dtLogin.Rows[0]["TourPlanId"]);
                    string sRemark = Convert.ToString(dtLogin.Rows[0]["Remark"]);
                    string sBMEmployeeId = Convert.ToString(dtLogin.Rows[0]["BMEmployeeId"]);
                    
                    string sDAAmount = Convert.ToString(dtLogin.Rows[0]["DAAmount"]);
                    string sIsApproved = Convert.ToString(dtLogin.Rows[0]["IsApproved"]);

                    string[] sLogin4AppAuthParameterName = new string[]
                        {
                            "@EmployeeId"
                        }
                    ;
                    object[] sLogin4AppAuthParameterValue = new object[]
                        {
                            sEmployeeId
                        }
                    ;

                    List<System.Data.SqlClient.SqlParameter> lstSqlParameter = new List<System.Data.SqlClient.SqlParameter>();
                    lstSqlParameter = SqlHelper.Set_SQL_Parameters(sLogin4AppAuthParameterName, sLogin4AppAuthParameterValue);
                    // The caller is authenticated before any update runs, so a bad session changes
                    // nothing.
                    object objLogin4AppAuthentication = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", lstSqlParameter.ToArray());
                    if (objLogin4AppAuthentication != null)
                    {
                        string[] sAuthDataDBRow = Convert.ToString(objLogin4AppAuthentication).Split('|');

                        string sDBGeneratedSessionId = Helper.Generate_N_Validate_Session(sAuthDataDBRow[0], sAuthDataDBRow[1]);
                        if (sDBGeneratedSessionId == sSessionId)
                        {
                            #region Approve/Reject Main TourPlan

                            // @EmployeeId receives BMEmployeeId, the owner of the expenses, while
                            // @ApprovedBy receives the caller's EmployeeId. @ApprovedAmount
                            // carries DAAmount.
                            string[] sDcrParameterName = new string[]
                                {
                                    "@EmployeeId",
                                    "@TourPlanId",
                                    "@ApprovedAmount",
                                    "@ApprovedBy",
                                    "@Remark",
                                    "@IsApproved"
                                }

                            ;
                            object[] sDcrParameterValue = new object[]
                                {
                                    sBMEmployeeId,
                                    sTourPlanId,
                                    sDAAmount,
                                    sEmployeeId,
                                    sRemark,
                                    sIsApproved
                                }

                            ;

                            lstSqlParameter = new List<System.Data.SqlClient.SqlParameter>();
                            lstSqlParameter = SqlHelper.Set_SQL_Parameters(sDcrParameterName, sDcrParameterValue);

                            // The main approval, the notification and each expense-line update run
                            // one after another with no transaction in this method. If a later
                            // step throws, the earlier ones stay applied while the caller receives
                            // an error response.
                            SqlHelper.ExecuteNonQuery(connString, CommandType.StoredProcedure, "TourPlan_Expense_Approved_From_App", lstSqlParameter.ToArray());
                            // The notification goes from the caller to BMEmployeeId with the same
                            // text for approval and rejection. Convert.ToInt64 throws on a
                            // non-numeric id after the approval has already been written.
                            Add_Notification_Details(Convert.ToInt64(sEmployeeId), "TourPlan Expenses Approved/Rejecetd.", "has Approved/Rejecetd TourPlan Expenses.", Convert.ToInt64(sBMEmployeeId));
                            #endregion

                            #region Approve/Reject TourPlan All Other Expenses

                            // Zero expense rows is allowed. The main approval and notification
                            // still stand, and the call reports success.
                            if (dtOtherExpense.Rows.Count > 0)
                            {
                                foreach (DataRow dr in dtOtherExpense.Rows)
                                {
                                    long sTourPlanOtherExpenseId = Convert.ToInt64(dr["TourPlanOtherExpenseId"]);
                                    double sApprovedAmount = Convert.ToDouble(dr["ApprovedAmount"]);
                                    string[] sTourPlanOtherExpenseParameterName = new string[]
                                        {
                                            "@TourplanOtherExpanseId",
                                            "@ExpenseApprovedAmount"
                                        }

                                    ;
                                    object[] sTourPlanOtherExpenseParameterValue = new object[]
                                        {
                                            sTourPlanOtherExpenseId,
                                            sApprovedAmount
                                        }

                                    ;

                                    lstSqlParameter = new List<System.Data.SqlClient.SqlParameter>();
                                    lstSqlParameter = SqlHelper.Set_SQL_Parameters(sTourPlanOtherExpenseParameterName, sTourPlanOtherExpenseParameterValue);

                                    // Each expense line is updated separately with its own
                                    // approved amount, in the order the rows appear in the
                                    // request.
                                    SqlHelper.ExecuteNonQuery(connString, CommandType.StoredProcedure, "TourPlan_OtherExpense_ApproveUpdate_Other_Expense", lstSqlParameter.ToArray());
                                }
                            }

                            #endregion

                            // Both StatusMsg and Status are "success", with no data returned.
                            responseData = new Dictionary<string, object>();
                            responseData.Add("StatusMsg", "success");
                            responseData.Add("Status", "success");
                            lstDict.Add(responseData);
                            sReturnResult = serializer.Serialize(lstDict);
                            sReturnResult = sReturnResult.Replace("\\u0026", "&");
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
                // The error object carries the exception text. Updates made before the failure are
                // not undone here.
                row = new Dictionary<string, object>();
                row.Add("Status", "error");
                row.Add("StatusMsg", ex.Message.ToString());
                dicData.Add(row);
                sReturnResult = serializer.Serialize(dicData);
            }
            // The u0026 replacement runs on both the success and error strings.
            return sReturnResult.Replace("u0026", "&");
        }

        /// <summary>
        /// BM Joint Field work 
        /// </summary>
        public string BM_Scan_For_JointFieldWork(string requestData)
        {
            // Set by the success path after the parent check, or by the catch block.
            string sReturnResult = "";            
            var serializer = new JavaScriptSerializer();
            List<Dictionary<string, object>> dicData = new List<Dictionary<string, object>>();
            Dictionary<string, object> row;            
            List<Dictionary<string, object>> lstDict = new List<Dictionary<string, object>>();
            try
            {
                Dictionary<string, object> responseData;
                // Reads the caller's EmployeeId, SessionId, the claimed ParentEmployeeId and
                // TourPlanDetailId from the first row.
                DataSet dsData = Helper.convertJsonStringToDataSet(requestData);
                
                if (dsData.Tables[0].Rows.Count > 0)
                {
                    DataTable dtLogin = dsData.Tables[0];
                    // Requires EmployeeId, SessionID, DeviceID, ParentEmployeeId and
                    // TourPlanDetailId. The first one absent is reported.
                    if (!dtLogin.Columns.Contains("EmployeeId"))
                    {
                        throw new Exception("EmployeeId Missing");
                    }
                    else if (!dtLogin.Columns.Contains("SessionID"))
                    {
                        throw new Exception("SessionId Missing");
                    }
                    else if (!dtLogin.Columns.Contains("DeviceID"))
                    {
                        throw new Exception("DeviceID Missing");
                    }
                    else if (!dtLogin.Columns.Contains("ParentEmployeeId"))
                    {
                        throw new Exception("ParentEmployeeId Missing");
                    }
                    else if (!dtLogin.Columns.Contains("TourPlanDetailId"))
                    {
                        throw new Exception("TourPlanDetailId Missing");
                    }

                    string sEmployeeId = Convert.ToString(dtLogin.Rows[0]["EmployeeId"]);
                    string sSessionId = Convert.ToString(dtLogin.Rows[0]["SessionId"]);
                    string sParentEmployeeId = Convert.ToString(dtLogin.Rows[0]["ParentEmployeeId"]);
                    string sTourPlanDetailId = Convert.ToString(dtLogin.Rows[0]["TourPlanDetailId"]);

                    string[] sParameterName = new string[]
                        {
                            "@EmployeeId"
                        }
                    ;
                    object[] sParameterValue = new object[]
                        {
                            sEmployeeId
                        }
                    ;

                    List<System.Data.SqlClient.SqlParameter> lstSqlParameter = new List<System.Data.SqlClient.SqlParameter>();
                    lstSqlParameter = SqlHelper.Set_SQL_Parameters(sParameterName, sParameterValue);
                    // Authentication follows the same pipe-split and session comparison as the
                    // other methods.
                    object objLogin4AppAuthentication = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", lstSqlParameter.ToArray());
                    if (objLogin4AppAuthentication != null)
                    {
                        string[] sAuthDataDBRow = Convert.ToString(objLogin4AppAuthentication).Split('|');

                        string sDBGeneratedSessionId = Helper.Generate_N_Validate_Session(sAuthDataDBRow[0], sAuthDataDBRow[1]);
                        if (sDBGeneratedSessionId == sSessionId)
                        {
                            // Fetches the stored parent of the caller by passing the EmployeeId as
                            // the procedure's only value.
                            object objEmployeeMaster = SqlHelper.ExecuteScalar(connString, "EmployeeMaster_Get_ParentEmployeeId", sEmployeeId);
                            // The stored parent is compared as text with the ParentEmployeeId
                            // sent, and DBNull maps to "0". The comparison is exact, so "05" does
                            // not match "5".
                            if (sParentEmployeeId == Convert.ToString(objEmployeeMaster == DBNull.Value ? "0" : Convert.ToString(objEmployeeMaster)))
                            {
                                // Loads the parent employee's record so the scanning caller can
                                // confirm who the parent is.
                                DataSet dsEmployeeMaster = SqlHelper.ExecuteDataset(connString,"EmployeeMaster_Get", sParentEmployeeId);

                                // Table 0 is indexed without a count check, so the procedure must
                                // return at least one result set. If it has no rows, the response
                                // is still success with an empty responseData.
                                if (dsEmployeeMaster.Tables[0].Rows.Count > 0)
                                {
                                    foreach (DataRow dr in dsEmployeeMaster.Tables[0].Rows)
                                    {
                                        row = new Dictionary<string, object>();

                                        foreach (DataColumn col in dsEmployeeMaster.Tables[0].Columns)
                                        {
                                            // Only EmployeeCode, FirstName, DesignationName and
                                            // ParentEmployeeCode are returned, with DBNull as "".
                                            // Other columns are dropped.
                                            if (col.ColumnName == "EmployeeCode" || col.ColumnName == "FirstName" || col.ColumnName == "DesignationName" || col.ColumnName == "ParentEmployeeCode")
                                            {
                                                row.Add(col.ColumnName, dr[col] == DBNull.Value ? "" : Convert.ToString(dr[col]));
                                            }
                                        }

                                        dicData.Add(row);
                                    }
                                }
                                responseData = new Dictionary<string, object>();                                
                                responseData.Add("responseData", dicData);
                                responseData.Add("Status", "success");
                                lstDict.Add(responseData);
                            }
                            else
                            {
                                // A caller whose stored parent differs from the one sent gets this
                                // error and no employee data.
                                throw new Exception("Parent Employee is not valid.");
                            }

                            // Reached only after a matching parent, since the mismatch branch
                            // throws first.
                            sReturnResult = serializer.Serialize(lstDict);
                            sReturnResult = sReturnResult.Replace("\\u0026", "&");                          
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
                // Every failure, including a parent mismatch, is answered by this single error
                // object.
                row = new Dictionary<string, object>();
                row.Add("Status", "error");
                row.Add("StatusMsg", ex.Message.ToString());
                dicData.Add(row);
                sReturnResult = serializer.Serialize(dicData);
            }
            // The u0026 replacement applies to the success and error output alike.
            return sReturnResult.Replace("u0026", "&");

        }
    }
}
