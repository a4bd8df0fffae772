/*
 * Mobile-app service operations that take a JSON request string, turn it into a DataSet with
 * Helper.convertJsonStringToDataSet, check that the first table has the required columns, and
 * authenticate the caller before running their own queries. The six public methods authenticate
 * the same way. A stored procedure returns a '|'-separated value for the EmployeeId. Its first two
 * parts go to Helper.Generate_N_Validate_Session, and the result must equal the SessionId that was
 * sent. Read methods build lists of dictionaries from stored-procedure rows, and write methods
 * loop over the rows of an inner request table. Every public method returns JSON text from
 * JavaScriptSerializer and catches any exception, turning it into a Status "error" array.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Device.Location;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Web;
using System.Web.Script.Serialization;

namespace SynoLia
{
    public partial class Service1 : IService1
    {
        /// <summary>
        /// Returns the patches (territory markets) for an employee as TerritoryMarketDetailId and
        /// TerritoryMarketName pairs, after checking the caller's session.
        /// </summary>
        public string Get_Patch_By_EmployeeId(string requestData)
        {
            string jSONString = "";
            JavaScriptSerializer javaScript = new JavaScriptSerializer();
            List<Dictionary<string, object>> responseData = new List<Dictionary<string, object>> ();
            Dictionary<string, object> res;
            List<Dictionary<string, object>> final_RD = new List<Dictionary<string, object>>();
            try
            {
                Dictionary<string, object> r;
                DataSet ds = Helper.convertJsonStringToDataSet(requestData);
                // Only the first row of the first table is read. If that table has no rows, the
                // raw request text itself becomes the error message.
                if (ds.Tables[0].Rows.Count > 0)
                {
                    DataTable dt = ds.Tables[0];
                    /*LoginDetail - DT Structure Checking*/
                    if (!dt.Columns.Contains("EmployeeId"))
                        throw new Exception("EmployeeId Missing");

                    // The check uses "SessionID" but the read below uses "SessionId". DataTable
                    // column lookups fall back to a case-insensitive match, so both refer to the
                    // same column.
                    if (!dt.Columns.Contains("SessionID"))
                        throw new Exception("SessionId Missing");

                    if (!dt.Columns.Contains("DeviceID"))
                        throw new Exception("DeviceID Missing");

                    string EmployeeId = Convert.ToString(dt.Rows[0]["EmployeeId"]), SessionId = Convert.ToString(dt.Rows[0]["SessionId"]);
                    // BMEmployeeId is optional. When the column is absent it is 0, and when it is
                    // present but empty, Convert.ToInt64 on DBNull throws and the request ends in
                    // the error path.
                    long BMEmployeeId = dt.Columns.Contains("BMEmployeeId") ? Convert.ToInt64(dt.Rows[0]["BMEmployeeId"]) : 0;

                    string[] cols = { "@EmployeeId" };
                    object[] vals = { EmployeeId };
                    List<SqlParameter> param = new List<SqlParameter>();
                    param = SqlHelper.Set_SQL_Parameters(cols, vals);
                    // A null result means no login row was found for this EmployeeId, and the
                    // request is rejected with the session error.
                    object objFirstLoginValidation = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", param.ToArray());
                    if (objFirstLoginValidation != null)
                    {
                        // The stored value must contain at least one '|'. Otherwise index 1 is out
                        // of range, and the exception message is returned as the error.
                        string[] strDecodedValue = Convert.ToString(objFirstLoginValidation).Split('|');
                        if (Helper.Generate_N_Validate_Session(strDecodedValue[0], strDecodedValue[1]) == SessionId)
                        {
                            string[] col = { "@EmployeeId" };
                            // Authentication always uses EmployeeId, but the patch lookup uses
                            // BMEmployeeId when it is non-zero. For example, EmployeeId "12" with
                            // BMEmployeeId 40 queries patches for 40; with no BMEmployeeId column
                            // it queries 12.
                            object[] val = { BMEmployeeId == 0 ? Convert.ToInt64(EmployeeId) : BMEmployeeId };
                            param = new List<SqlParameter>();
                            param = SqlHelper.Set_SQL_Parameters(col, val);
                            DataSet dsManageBeats = SqlHelper.ExecuteDataset(connString, CommandType.StoredProcedure, "Get_Patch_By_EmployeeId", param.ToArray());
                            // An empty result is treated as an error ("No Records Found.") rather
                            // than as a success with an empty list.
                            if (dsManageBeats.Tables.Count > 0 && dsManageBeats.Tables[0].Rows.Count > 0)
                            {
                                foreach (DataRow row in dsManageBeats.Tables[0].Rows)
                                {
                                    res = new Dictionary<string, object>();
                                    res.Add("TerritoryMarketDetailId", row["TerritoryMarketDetailId"].ToString());
                                    res.Add("TerritoryMarketName", row["TerritoryMarketName"].ToString());
                                    responseData.Add(res);
                                }
                            }
                            else
                                throw new Exception("No Records Found.");

                            // A success response has the shape
                            // [{"responseData":[...],"Status":"success"}]. That differs from the
                            // error shape built in the catch block, which has no responseData key.
                            r = new Dictionary<string, object>();
                            r.Add("responseData", responseData);
                            r.Add("Status", "success");
                            final_RD.Add(r);
                            jSONString = javaScript.Serialize(final_RD);
                            jSONString = jSONString.Replace("\\u0026", "&").Replace("\\u003c", "<").Replace("\\u003e", ">");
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
                else
                    throw new Exception(requestData);
            }
            catch (Exception ex)
            {
                // Every failure inside the try ends here: missing columns, session mismatch,
                // conversion errors and empty results. The output is
                // [{"Status":"error","StatusMsg":message}].
                res = new Dictionary<string, object>();
                res.Add("Status", "error");
                res.Add("StatusMsg", ex.Message.ToString());
                responseData.Add(res);
                jSONString = javaScript.Serialize(responseData);

            }
            // This final replacement runs on both the success and the error JSON.
            return jSONString.Replace("u0026", "&");
        }

        /// <summary>
        /// Builds route pairs from one territory breakup (TerritoryBreakUpId) to each breakup
        /// returned by TerritoryBreakup_Get. Pairs for which
        /// doesTerritoryBreakUpRouteExists_4_Filter reports an existing route are left out.
        /// </summary>
        public string Offline_Territory_Marketwise_Get_Filter(string requestData)
        {
            string jSONString = "";
            JavaScriptSerializer javaScript = new JavaScriptSerializer();
            List<Dictionary<string, object>> responseData = new List<Dictionary<string, object>>();
            Dictionary<string, object> res;
            List<Dictionary<string, object>> final_RD = new List<Dictionary<string, object>>();
            try
            {
                Dictionary<string, object> r;
                DataSet ds = Helper.convertJsonStringToDataSet(requestData);
                if (ds.Tables[0].Rows.Count > 0)
                {
                    DataTable dt = ds.Tables[0];
                    /*LoginDetail - DT Structure Checking*/
                    if (!dt.Columns.Contains("EmployeeId"))
                        throw new Exception("EmployeeId Missing");
                    if (!dt.Columns.Contains("SessionID"))
                        throw new Exception("SessionId Missing");
                    if (!dt.Columns.Contains("DeviceID"))
                        throw new Exception("DeviceID Missing");
                    // The column must exist, but its value may be empty.
                    if (!dt.Columns.Contains("TerritoryBreakUpId"))
                        throw new Exception("TerritoryBreakUpId Missing");

                    string EmployeeId = Convert.ToString(dt.Rows[0]["EmployeeId"]), SessionId = Convert.ToString(dt.Rows[0]["SessionId"]);
                    // An empty or missing value maps to 0. Any other value must parse as a long,
                    // or the request fails in the catch block.
                    long TerritoryBreakUpId = string.IsNullOrEmpty(Convert.ToString(dt.Rows[0]["TerritoryBreakUpId"])) ? 0 : Convert.ToInt64(dt.Rows[0]["TerritoryBreakUpId"]);
                    string[] cols = { "@EmployeeId" };
                    object[] vals = { EmployeeId };
                    List<SqlParameter> param = new List<SqlParameter>();
                    param = SqlHelper.Set_SQL_Parameters(cols, vals);
                    object objFirstLoginValidation = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", param.ToArray());
                    if (objFirstLoginValidation != null)
                    {
                        string[] strDecodedValue = Convert.ToString(objFirstLoginValidation).Split('|');
                        if (Helper.Generate_N_Validate_Session(strDecodedValue[0], strDecodedValue[1]) == SessionId)
                        {
                            string[] col = { "@TerritoryBreakupId", "@EmployeeId" };
                            // The requested TerritoryBreakUpId is not sent. @TerritoryBreakupId is
                            // passed as 0, and the requested id is looked up among the returned
                            // rows below.
                            object[] val = { 0, Convert.ToInt64(EmployeeId) };
                            param = new List<SqlParameter>();
                            param = SqlHelper.Set_SQL_Parameters(col, val);
                            DataSet dsTerritoryBreakup = SqlHelper.ExecuteDataset(connString, CommandType.StoredProcedure, "TerritoryBreakup_Get", param.ToArray());
                            if (dsTerritoryBreakup.Tables.Count > 0 && dsTerritoryBreakup.Tables[0].Rows.Count > 0)
                            {
                                // The rows are filtered in memory with DataTable.Select. dr holds
                                // the rows whose TerritoryBreakupId equals the requested id, and
                                // dr[0] supplies the start name for every pair.
                                DataRow[] dr = dsTerritoryBreakup.Tables[0].Select("TerritoryBreakupId='" + TerritoryBreakUpId + "'");
                                // When the requested id is not among the returned rows, no pairs
                                // are built, and the Count check below reports "No Records
                                // Found.".
                                if (dr.Count() > 0)
                                {
                                    foreach (DataRow row in dsTerritoryBreakup.Tables[0].Rows)
                                    {
                                        // Every returned row, including the one for the requested
                                        // id, is passed to the route check together with the
                                        // employee and the requested id. A row is added only when
                                        // the check returns false.
                                        if (!doesTerritoryBreakUpRouteExists_4_Filter(Convert.ToInt64(EmployeeId), TerritoryBreakUpId, Convert.ToInt64(row["TerritoryBreakupId"].ToString())))
                                        {
                                            res = new Dictionary<string, object>();
                                            // Pairs are joined with the two-way arrow for names
                                            // and '|' for ids. For example, requested id 5 named
                                            // "North" and a row with id 7 named "East" give
                                            // "North↔East" and "5|7".
                                            res.Add("TerritoryBreakupName", (Convert.ToString(dr[0]["TerritoryBreakupName"])) + "↔" + row["TerritoryBreakupName"].ToString());
                                            res.Add("TerritoryBreakupId", TerritoryBreakUpId + "|" + row["TerritoryBreakupId"].ToString());
                                            responseData.Add(res);
                                        }
                                    }
                                }
                                // The result can be empty because the id was not found or because
                                // every row was filtered out. Both cases report the same error.
                                if (responseData.Count == 0)
                                    throw new Exception("No Records Found.");

                                r = new Dictionary<string, object>();
                                r.Add("responseData", responseData);
                                r.Add("Status", "success");
                                final_RD.Add(r);
                                jSONString = javaScript.Serialize(final_RD);
                                // All three escapes are restored here, as in
                                // Get_Patch_By_EmployeeId.
                                jSONString = jSONString.Replace("\\u0026", "&").Replace("\\u003c", "<").Replace("\\u003e", ">");
                            }
                            else
                                throw new Exception("No Records Found.");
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
                else
                    throw new Exception(requestData);
            }
            catch (Exception ex)
            {
                res = new Dictionary<string, object>();
                res.Add("Status", "error");
                res.Add("StatusMsg", ex.Message.ToString());
                responseData.Add(res);
                jSONString = javaScript.Serialize(responseData);
            }
            return jSONString.Replace("u0026", "&");
        }

        /// <summary>
        /// Stores one notification from sender to receiver through Notification_Details_Save, using
        /// positional parameter values with a leading 0. Nothing is saved when SenderEmployeeId is
        /// 0 or negative. There is no try block, so database errors propagate to the caller.
        /// </summary>
        protected void Add_Notification_Details(long SenderEmployeeId, string MessageText, string EventName, long ReceiverEmployeeId)
        {
            if (SenderEmployeeId > 0)
            {
                SqlHelper.ExecuteNonQuery(connString, "Notification_Details_Save", 0, SenderEmployeeId, MessageText, EventName, ReceiverEmployeeId);
            }
        }

        /// <summary>
        /// Returns the notifications addressed to the authenticated employee, with the sender and
        /// receiver names resolved for each notification.
        /// </summary>
        public string Get_Notification_Details(string requestData)
        {
            string jSONString = "";
            JavaScriptSerializer javaScript = new JavaScriptSerializer();
            List<Dictionary<string, object>> responseData = new List<Dictionary<string, object>>();
            Dictionary<string, object> res;
            List<Dictionary<string, object>> final_RD = new List<Dictionary<string, object>>();
            try
            {
                Dictionary<string, object> r;
                DataSet ds = Helper.convertJsonStringToDataSet(requestData);
                if (ds.Tables[0].Rows.Count > 0)
                {
                    DataTable dt = ds.Tables[0];
                    /*LoginDetail - DT Structure Checking*/
                    if (!dt.Columns.Contains("EmployeeId"))
                        throw new Exception("EmployeeId Missing");

                    if (!dt.Columns.Contains("SessionID"))
                        throw new Exception("SessionId Missing");

                    if (!dt.Columns.Contains("DeviceID"))
                        throw new Exception("DeviceID Missing");

                    string EmployeeId = Convert.ToString(dt.Rows[0]["EmployeeId"]), SessionId = Convert.ToString(dt.Rows[0]["SessionId"]);
                    string[] cols = { "@EmployeeId" };
                    object[] vals = { EmployeeId };
                    List<SqlParameter> param = new List<SqlParameter>();
                    param = SqlHelper.Set_SQL_Parameters(cols, vals);
                    object objFirstLoginValidation = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", param.ToArray());
                    if (objFirstLoginValidation != null)
                    {
                        string[] strDecodedValue = Convert.ToString(objFirstLoginValidation).Split('|');
                        if (Helper.Generate_N_Validate_Session(strDecodedValue[0], strDecodedValue[1]) == SessionId)
                        {
                            string[] col = { "@ReceiverEmployeeId" };
                            // EmployeeId must parse as a long here. It is used as the receiver id,
                            // so only messages sent to the caller are requested.
                            object[] val = { Convert.ToInt64(EmployeeId) };
                            param = new List<SqlParameter>();
                            param = SqlHelper.Set_SQL_Parameters(col, val);
                            DataSet dsNotificationDetails = SqlHelper.ExecuteDataset(connString, CommandType.StoredProcedure, "Notification_Details_Get", param.ToArray());
                            if (dsNotificationDetails.Tables.Count > 0 && dsNotificationDetails.Tables[0].Rows.Count > 0)
                            {
                                foreach (DataRow row in dsNotificationDetails.Tables[0].Rows)
                                {
                                    // Each notification row triggers two extra scalar queries, one
                                    // for the sender's name and one for the receiver's. A missing
                                    // name becomes an empty string through Convert.ToString.
                                    string SenderEmployeeName = Convert.ToString(SqlHelper.ExecuteScalar(connString, "EmployeeMaster_GetName_By_EmployeeId", Convert.ToInt64(row["SenderEmployeeId"].ToString())));
                                    string ReceiverEmployeeName = Convert.ToString(SqlHelper.ExecuteScalar(connString, "EmployeeMaster_GetName_By_EmployeeId", Convert.ToInt64(row["ReceiverEmployeeId"].ToString())));
                                    res = new Dictionary<string, object>();
                                    res.Add("MessageId", row["MessageId"].ToString());
                                    res.Add("SenderEmployeeId", row["SenderEmployeeId"].ToString());
                                    res.Add("SenderEmployeeName", SenderEmployeeName);
                                    res.Add("MessageText", row["MessageText"].ToString());
                                    // EventName is prefixed with the sender's name and a space.
                                    // For example, sender name "X" and event "submitted a plan"
                                    // give "X submitted a plan".
                                    res.Add("EventName", SenderEmployeeName + " " + row["EventName"].ToString());
                                    res.Add("ReceiverEmployeeId", row["ReceiverEmployeeId"].ToString());
                                    res.Add("ReceiverEmployeeName", ReceiverEmployeeName);
                                    res.Add("Status", row["Status"].ToString());
                                    // The date keeps only the day, month and year. In a .NET
                                    // format string, '/' is the current culture's date separator,
                                    // so the output may differ by server culture.
                                    res.Add("CreatedDateTime", Convert.ToDateTime(row["CreatedDateTime"]).ToString("dd/MM/yyyy"));
                                    responseData.Add(res);
                                }
                            }
                            else
                                throw new Exception("No Records Found.");

                            r = new Dictionary<string, object>();
                            r.Add("responseData", responseData);
                            r.Add("Status", "success");
                            final_RD.Add(r);
                            jSONString = javaScript.Serialize(final_RD);
                            jSONString = jSONString.Replace("\\u0026", "&");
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
                else
                    throw new Exception(requestData);
            }
            catch (Exception ex)
            {
                res = new Dictionary<string, object>();
                res.Add("Status", "error");
                res.Add("StatusMsg", ex.Message.ToString());
                responseData.Add(res);
                jSONString = javaScript.Serialize(responseData);

            }
            return jSONString.Replace("u0026", "&");
        }

        /// <summary>
        /// Updates the read status of one or more notifications for the authenticated employee. The
        /// items come from the inner "NotificationDetails" table of the request.
        /// </summary>
        public string Notification_Status_Update(string requestData)
        {
            string jSONString = "";
            JavaScriptSerializer javaScript = new JavaScriptSerializer();
            List<Dictionary<string, object>> responseData = new List<Dictionary<string, object>>();
            List<Dictionary<string, object>> final_RD = new List<Dictionary<string, object>>();
            Dictionary<string, object> res;
            try
            {
                DataSet ds = Helper.convertJsonStringToDataSet(requestData);
                if (ds.Tables[0].Rows.Count > 0)
                {
                    DataTable dt = ds.Tables[0];
                    // The inner table is looked up by name. If the request has no
                    // NotificationDetails table, this is null, and the column check below throws
                    // an exception whose message goes back as the error.
                    DataTable inner_request = ds.Tables["NotificationDetails"];
                    /*LoginDetail - DT Structure Checking*/
                    if (!dt.Columns.Contains("EmployeeId"))
                        throw new Exception("EmployeeId Missing");

                    if (!dt.Columns.Contains("SessionID"))
                        throw new Exception("SessionId Missing");

                    if (!dt.Columns.Contains("DeviceID"))
                        throw new Exception("DeviceID Missing");

                    if (!inner_request.Columns.Contains("MessageId"))
                        throw new Exception("MessageId Missing");

                    if (!inner_request.Columns.Contains("Status"))
                        throw new Exception("Status Missing");

                    string EmployeeId = Convert.ToString(dt.Rows[0]["EmployeeId"]), SessionId = Convert.ToString(dt.Rows[0]["SessionId"]);
                    string[] cols = { "@EmployeeId" };
                    object[] vals = { EmployeeId };
                    List<SqlParameter> param = new List<SqlParameter>();
                    param = SqlHelper.Set_SQL_Parameters(cols, vals);
                    object objFirstLoginValidation = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", param.ToArray());
                    if (objFirstLoginValidation != null)
                    {
                        string[] strDecodedValue = Convert.ToString(objFirstLoginValidation).Split('|');
                        if (Helper.Generate_N_Validate_Session(strDecodedValue[0], strDecodedValue[1]) == SessionId)
                        {
                            long employeeId = Convert.ToInt64(EmployeeId);
                            // Rows are updated one at a time with no transaction. An exception on
                            // a later row leaves earlier rows updated but still returns an error
                            // response.
                            foreach (DataRow rows in inner_request.Rows)
                            {
                                long MessageId = Convert.ToInt64(rows["MessageId"]);
                                // Convert.ToBoolean accepts only "true" or "false" text, in any
                                // letter case. Any other value, such as "1", throws and ends the
                                // loop.
                                bool Status = Convert.ToBoolean(rows["Status"].ToString());
                                string[] col = { "@EmployeeId", "@MessageId", "@Status" };
                                object[] val = { employeeId, MessageId, Status };
                                param = new List<SqlParameter>();
                                param = SqlHelper.Set_SQL_Parameters(col, val);
                                // The scalar result of the update procedure is not used.
                                SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Notification_Status_Update", param.ToArray());
                            }
                            res = new Dictionary<string, object>();
                            res.Add("Status", "success");
                            res.Add("StatusMsg", "Notification Status Updated Successfully.");
                            responseData.Add(res);
                            // The response is a plain success array without a responseData
                            // wrapper. The JSON is returned as serialized, with no escape
                            // replacement.
                            jSONString = javaScript.Serialize(responseData);
                        }
                        else
                        {
                            throw new Exception("Invalid SessionId or SessionId is not valid.");
                        }
                    }
                    else
                    {
                        // Here a missing login row gives "EmployeeId is not valid." instead of the
                        // session message used by the read methods.
                        throw new Exception("EmployeeId is not valid.");
                    }
                }
                else
                {
                    throw new Exception("No recored Found");
                }
            }
            catch (Exception ex)
            {
                res = new Dictionary<string, object>();
                res.Add("Status", "error");
                res.Add("StatusMsg", ex.Message.ToString());
                responseData.Add(res);
                jSONString = javaScript.Serialize(responseData);
            }
            return jSONString;
        }

        /// <summary>
        /// For one employee and TourPlanDate, lists unfinished visits with the business partner's
        /// name and the Business, Region and Zone Manager names found among the employees on each
        /// visit.
        /// </summary>
        public string Get_Visit_Information_By_Parent(string requestData)
        {
            string jSONString = "";
            JavaScriptSerializer javaScript = new JavaScriptSerializer();
            List<Dictionary<string, object>> responseData = new List<Dictionary<string, object>>();
            Dictionary<string, object> res;
            List<Dictionary<string, object>> final_RD = new List<Dictionary<string, object>>();
            try
            {
                Dictionary<string, object> r;
                DataSet ds = Helper.convertJsonStringToDataSet(requestData);
                if (ds.Tables[0].Rows.Count > 0)
                {
                    DataTable dt = ds.Tables[0];
                    /*LoginDetail - DT Structure Checking*/
                    if (!dt.Columns.Contains("EmployeeId"))
                        throw new Exception("EmployeeId Missing");

                    if (!dt.Columns.Contains("SessionID"))
                        throw new Exception("SessionId Missing");

                    if (!dt.Columns.Contains("DeviceID"))
                        throw new Exception("DeviceID Missing");

                    if (!dt.Columns.Contains("TourPlanDate"))
                        throw new Exception("TourPlanDate Missing");

                    string EmployeeId = Convert.ToString(dt.Rows[0]["EmployeeId"]), TourPlanDate = Convert.ToString(dt.Rows[0]["TourPlanDate"]), SessionId = Convert.ToString(dt.Rows[0]["SessionId"]);

                    string[] cols = { "@EmployeeId" };
                    object[] vals = { EmployeeId };
                    List<SqlParameter> param = new List<SqlParameter>();
                    param = SqlHelper.Set_SQL_Parameters(cols, vals);
                    object objFirstLoginValidation = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", param.ToArray());
                    if (objFirstLoginValidation != null)
                    {
                        string[] strDecodedValue = Convert.ToString(objFirstLoginValidation).Split('|');
                        if (Helper.Generate_N_Validate_Session(strDecodedValue[0], strDecodedValue[1]) == SessionId)
                        {

                            string[] col = { "@EmployeeId", "@TourPlanDate" };
                            // TourPlanDate is parsed with Convert.ToDateTime under the server
                            // culture and then sent as a "yyyy/MM/dd" string, not as a DateTime.
                            object[] val = { Convert.ToInt64(EmployeeId), Convert.ToDateTime(TourPlanDate).ToString("yyyy/MM/dd") };
                            param = new List<SqlParameter>();
                            param = SqlHelper.Set_SQL_Parameters(col, val);
                            DataSet dsVisit_Info = SqlHelper.ExecuteDataset(connString, CommandType.StoredProcedure, "Get_Visit_Infor_By_Parent", param.ToArray());
                            if (dsVisit_Info.Tables.Count > 0 && dsVisit_Info.Tables[0].Rows.Count > 0)
                            {
                                foreach (DataRow row in dsVisit_Info.Tables[0].Rows)
                                {
                                    // A boolean column renders as "True" or "False", so only
                                    // visits whose meeting is not finished are listed.
                                    if (row["IsMeetingFinished"].ToString() == "False")
                                    {
                                        res = new Dictionary<string, object>();
                                        // A new dictionary is built per visit. BusinessPartnerName
                                        // is added only when the partner lookup returns a row.
                                        DataSet dsBusinessPartner = SqlHelper.ExecuteDataset(connString, "BusinessPartnerMaster_Get", Convert.ToInt64(row["BusinessPartnerId"]));

                                        if (dsBusinessPartner.Tables[0].Rows.Count > 0)
                                        {
                                            res.Add("BusinessPartnerName", dsBusinessPartner.Tables[0].Rows[0]["FirstName"].ToString() + " " + dsBusinessPartner.Tables[0].Rows[0]["LastName"].ToString());
                                        }

                                        // This fetches the employees attached to the visit's
                                        // TourPlanDetailId. Each of them is then loaded from
                                        // EmployeeMaster_Get to read their designation.
                                        DataSet dssjjj = SqlHelper.ExecuteDataset(connString, "TourPlanVisit_Employee_Detail_Get", Convert.ToInt64(row["TourPlanDetailId"]));

                                        if (dssjjj.Tables[0].Rows.Count > 0)
                                        {
                                            foreach (DataRow rowhu in dssjjj.Tables[0].Rows)
                                            {
                                                DataSet dsEmployee = SqlHelper.ExecuteDataset(connString, "EmployeeMaster_Get", Convert.ToInt64(rowhu["EmployeeId"]));

                                                if (dsEmployee.Tables[0].Rows.Count > 0)
                                                {
                                                    // Once a Business Manager is found, the loop stops.
                                                    // Region or Zone Manager names from employees listed
                                                    // after that one are not collected, while names
                                                    // found before it are kept.
                                                    if (dsEmployee.Tables[0].Rows[0]["DesignationName"].ToString() == "Business Manager")
                                                    {

                                                        res.Add("BusinessManagerName", dsEmployee.Tables[0].Rows[0]["FirstName"].ToString() + " " + dsEmployee.Tables[0].Rows[0]["LastName"].ToString());
                                                        break;
                                                    }
                                                    if (dsEmployee.Tables[0].Rows[0]["DesignationName"].ToString() == "Region Manager")
                                                    {
                                                        // Dictionary.Add throws on a duplicate key. Two
                                                        // employees with the same designation on one visit
                                                        // make the whole request fail with an error.
                                                        res.Add("RegionManagerName", dsEmployee.Tables[0].Rows[0]["FirstName"].ToString() + " " + dsEmployee.Tables[0].Rows[0]["LastName"].ToString());
                                                    }
                                                    if (dsEmployee.Tables[0].Rows[0]["DesignationName"].ToString() == "Zone Manager")
                                                    {
                                                        res.Add("ZoneManagerName", dsEmployee.Tables[0].Rows[0]["FirstName"].ToString() + " " + dsEmployee.Tables[0].Rows[0]["LastName"].ToString());
                                                    }
                                                }
                                            }

                                            // A visit is added to the response only when it has at
                                            // least one tour-plan employee. A visit without them
                                            // is dropped even if its partner name was found.
                                            responseData.Add(res);
                                        }

                                    }

                                }
                            }
                            else
                                throw new Exception("No Records Found.");

                            // This returns success even when every visit was finished or dropped,
                            // giving an empty responseData list.
                            r = new Dictionary<string, object>();
                            r.Add("responseData", responseData);
                            r.Add("Status", "success");
                            final_RD.Add(r);
                            jSONString = javaScript.Serialize(final_RD);
                            jSONString = jSONString.Replace("\\u0026", "&");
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
                else
                    throw new Exception(requestData);
            }
            catch (Exception ex)
            {
                res = new Dictionary<string, object>();
                res.Add("Status", "error");
                res.Add("StatusMsg", ex.Message.ToString());
                responseData.Add(res);
                jSONString = javaScript.Serialize(responseData);
            }
            return jSONString.Replace("u0026", "&");
        }

        /// <summary>
        /// Records which pop-up messages the authenticated employee has acknowledged. Message ids
        /// come from the second table of the request, and only items with Status "true" are saved.
        /// </summary>
        public string Employee_Pop_Message_Status(string requestData)
        {
            string jSONString = "";
            JavaScriptSerializer javaScript = new JavaScriptSerializer();
            List<Dictionary<string, object>> responseData = new List<Dictionary<string, object>>();
            List<Dictionary<string, object>> final_RD = new List<Dictionary<string, object>>();
            Dictionary<string, object> res;
            try
            {
                DataSet ds = Helper.convertJsonStringToDataSet(requestData);
                if (ds.Tables[0].Rows.Count > 0)
                {
                    DataTable dt = ds.Tables[0];
                    // The second table is taken by position. If the request has only one table,
                    // indexing throws and the error path returns the framework's message.
                    DataTable innerDetails = ds.Tables[1];
                    /*LoginDetail - DT Structure Checking*/
                    if (!dt.Columns.Contains("EmployeeId"))
                        throw new Exception("EmployeeId Missing");

                    if (!dt.Columns.Contains("SessionID"))
                        throw new Exception("SessionId Missing");

                    if (!dt.Columns.Contains("DeviceID"))
                        throw new Exception("DeviceID Missing");


                    if (!innerDetails.Columns.Contains("MessageId"))
                        throw new Exception("MessageId Missing");

                    if (!innerDetails.Columns.Contains("Status"))
                        throw new Exception("Status Missing");

                    string EmployeeId = Convert.ToString(dt.Rows[0]["EmployeeId"]), SessionId = Convert.ToString(dt.Rows[0]["SessionId"]);
                    string[] cols = { "@EmployeeId" };
                    object[] vals = { EmployeeId };
                    List<SqlParameter> param = new List<SqlParameter>();
                    param = SqlHelper.Set_SQL_Parameters(cols, vals);
                    object objFirstLoginValidation = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", param.ToArray());
                    if (objFirstLoginValidation != null)
                    {
                        string[] strDecodedValue = Convert.ToString(objFirstLoginValidation).Split('|');

                        if (Helper.Generate_N_Validate_Session(strDecodedValue[0], strDecodedValue[1]) == SessionId)
                        {
                            // An empty inner table still returns success without saving anything.
                            if (innerDetails.Rows.Count > 0)
                            {
                                foreach (DataRow rows in innerDetails.Rows)
                                {
                                    // The comparison ignores letter case. Any value other than
                                    // "true", including "false" or an empty string, is skipped
                                    // without an error.
                                    if (rows["Status"].ToString().ToLower() == "true")
                                    {
                                        long msgId = Convert.ToInt64(rows["MessageId"].ToString());

                                        // The employee id is passed as the original string, not as
                                        // a long, together with the parsed message id.
                                        SqlHelper.ExecuteNonQuery(connString, "Sp_PopUpMessageEmployeeDetails_Save",msgId, EmployeeId);
                                    }
                                }
                            }
                            res = new Dictionary<string, object>();
                            res.Add("Status", "success");
                            res.Add("StatusMsg", "success");
                            responseData.Add(res);
                            jSONString = javaScript.Serialize(responseData);
                        }
                        else
                        {
                            throw new Exception("Invalid SessionId or SessionId is not valid.");
                        }
                    }
                    else
                    {
                        // A missing login row gives this message, which differs from the
                        // session-mismatch message above.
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
                res = new Dictionary<string, object>();
                res.Add("Status", "error");
                res.Add("StatusMsg", ex.Message.ToString());
                responseData.Add(res);
                jSONString = javaScript.Serialize(responseData);
            }
            // As in Notification_Status_Update, the JSON is returned without any escape
            // replacement.
            return jSONString;
        }
    }
}
