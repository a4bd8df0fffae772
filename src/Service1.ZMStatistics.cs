/*
 * Serves mobile-app requests for daily tour-visit statistics, business partner lists for field
 * visits and a scheme list, each returned as a JSON string. Every public method follows the same
 * path: Helper.convertJsonStringToDataSet turns the request into a DataSet, and the first row of
 * its first table supplies EmployeeId and SessionId. A stored token is then fetched for the
 * employee and split on '|', and the value Helper.Generate_N_Validate_Session builds from its
 * first two parts must equal the SessionId before any data procedure runs. Results are gathered as
 * lists of string-keyed dictionaries, wrapped in one object with Status "success" and serialized
 * with JavaScriptSerializer. Any exception, including the ones thrown on purpose for missing
 * columns or a failed session check, is caught and turned into a list holding one object with
 * Status "error" and the exception message as StatusMsg, so callers always get JSON text.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Net.Mail;
using System.Runtime.Remoting.Messaging;
using System.ServiceModel;
using System.Web;
using System.Web.UI;


namespace SynoLia
{
    public partial class Service1 : IService1
    {
        #region Testing Application Methods
        #region  Get_1_Days_TourVisit_Statistics_By_ZM_4_RM
        /// <summary>
        /// Builds today's visit and attendance figures for each row that
        /// TourVisitEmployeeBusinessPartnerCount_1Days_By_ZM_4_RM returns. Each row gets one
        /// Attendance code, chosen in a fixed order: a holiday count above zero wins, with a Sunday
        /// check; next comes a leave whose StartDate matches the row's date; only then is the
        /// working-hour procedure asked.
        /// </summary>
        public string Get_1_Days_TourVisit_Statistics_By_ZM_4_RM(string requestData)
        {
            string JSONstring = "";
            System.Web.Script.Serialization.JavaScriptSerializer jsonSerializer = new System.Web.Script.Serialization.JavaScriptSerializer();
            // rows is declared outside the try so the catch block can append its error object to
            // it; if a failure happens partway through the loop, the entries already added stay in
            // the list and are serialized ahead of the error object.
            List<Dictionary<string, object>> rows = new List<Dictionary<string, object>>();
            Dictionary<string, object> row;
            List<Dictionary<string, object>> json = new List<Dictionary<string, object>>();
            try
            {
                Dictionary<string, object> res;
                DataSet dsRequestData = Helper.convertJsonStringToDataSet(requestData);
                // Tables[0] must exist and hold a row; an empty first table makes the raw request
                // text itself the error message.
                if (dsRequestData.Tables[0].Rows.Count > 0)
                {
                    DataTable dtRequestHeaderParams = dsRequestData.Tables[0];
                    // Only the columns' presence is tested, not their values, and every later read
                    // takes the first row only.
                    if (!dtRequestHeaderParams.Columns.Contains("EmployeeId"))
                        throw new Exception("EmployeeId Missing");
                    if (!dtRequestHeaderParams.Columns.Contains("SessionID"))
                        throw new Exception("SessionId Missing");
                    if (!dtRequestHeaderParams.Columns.Contains("DeviceID"))
                        throw new Exception("DeviceID Missing");
                    string strEmployeeId = Convert.ToString(dtRequestHeaderParams.Rows[0]["EmployeeId"]);
                    string strSessionId = Convert.ToString(dtRequestHeaderParams.Rows[0]["SessionId"]);

                    string[] arrParameterName = {"@EmployeeId"};
                    Object[] arrParameterValue = { strEmployeeId };

                    List<SqlParameter> arrParameterList = new List<SqlParameter>();
                    // Set_SQL_Parameters pairs names and values by position, so both arrays must
                    // stay in the same order and length.
                    arrParameterList = SqlHelper.Set_SQL_Parameters(arrParameterName, arrParameterValue);

                    // Fetches the stored token for this employee; a null result is treated as a
                    // failed session rather than as an unknown employee.
                    Object objToken = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", arrParameterList.ToArray());

                    if (objToken != null)
                    {
                        // The token must hold at least two '|'-separated parts; with no '|' the
                        // read of arrStrToken[1] throws IndexOutOfRangeException, which the catch
                        // block reports as the error message.
                        string[] arrStrToken = Convert.ToString(objToken).Split("|".ToCharArray());
                        if (Helper.Generate_N_Validate_Session(arrStrToken[0], arrStrToken[1]) == strSessionId)
                        {                            
                            // Sends the server's local date as separate day, month and year
                            // integers, so the figures describe the day the request arrives;
                            // EmployeeId must parse as a long or Convert.ToInt64 throws into the
                            // catch block.
                            DataSet dsTourVisit = SqlHelper.ExecuteDataset(connString, "TourVisitEmployeeBusinessPartnerCount_1Days_By_ZM_4_RM", Convert.ToInt64(strEmployeeId), DateTime.Today.Day, DateTime.Today.Month, DateTime.Today.Year);
                            if (dsTourVisit.Tables.Count > 0 && dsTourVisit.Tables[0].Rows.Count > 0)
                            {
                                foreach (DataRow dr in dsTourVisit.Tables[0].Rows)
                                {
                                    row = new Dictionary<string, object>();
                                    row.Add("RowNumber", dr["Rownumber"].ToString());
                                    row.Add("TotalBP", dr["TotalBP"].ToString());
                                    row.Add("VisitBP", dr["VisitBP"].ToString());
                                    row.Add("sDay", dr["iDay"].ToString());
                                    row.Add("sMonth", dr["iMonth"].ToString());
                                    row.Add("sYear", dr["iYear"].ToString());
                                    row.Add("EmployeeId", dr["EmployeeId"].ToString());

                                    // Left-pads a one-digit day or month to match the dd-MM-yyyy
                                    // shape: day 5 and month 3 become "05" and "03", giving
                                    // "05-03-" followed by the year.
                                    string strDay = dr["iDay"].ToString().Length == 1 ? "0" + dr["iDay"].ToString() : dr["iDay"].ToString();
                                    string strMonth = dr["iMonth"].ToString().Length == 1 ? "0" + dr["iMonth"].ToString() : dr["iMonth"].ToString();

                                    string strFormattedDate = strDay + "-" + strMonth + "-" + dr["iYear"].ToString();

                                    // Leave details are fetched once per result row, so an
                                    // employee who appears in several rows is queried again each
                                    // time.
                                    DataSet dsLeaveDetails = SqlHelper.ExecuteDataset(connString, "EmployeeLeave_Details_Get_By_EmployeeId", Convert.ToInt64(dr["EmployeeId"].ToString()));

                                    dsLeaveDetails.Tables[0].Select("StartDate='" + strFormattedDate + "'");

                                    // Date Wise State
                                    Object objTotalHoliday = SqlHelper.ExecuteScalar(connString, "Get_Holiday_Details_StateWise_By_EmployeeID_Date_Wise", Convert.ToInt64(dr["EmployeeId"].ToString()), strDay, strMonth, dr["iYear"].ToString());
                                    // A null scalar passes the DBNull test, but
                                    // Convert.ToInt32(null) yields 0, so a missing result and a
                                    // zero count both fall through to the leave and working-hour
                                    // checks.
                                    if (objTotalHoliday != DBNull.Value && Convert.ToInt32(objTotalHoliday) > 0)
                                    {
                                        // The row's year, month and day must form a real date,
                                        // otherwise the DateTime constructor throws
                                        // ArgumentOutOfRangeException and the whole request ends
                                        // in the catch block.
                                        DateTime dt = new DateTime(   Convert.ToInt32(dr["iYear"].ToString()), 
                                                                      Convert.ToInt32(dr["iMonth"].ToString()), 
                                                                      Convert.ToInt32(dr["iDay"].ToString()));
                                        // "ddd" gives the abbreviated day name of the current
                                        // culture, so "WO" is chosen only where that culture
                                        // abbreviates Sunday as "Sun"; any other holiday date gets
                                        // "H".
                                        if (dt.ToString("ddd") == "Sun")
                                            row.Add("Attendance", "WO");
                                        else
                                            row.Add("Attendance", "H");
                                    }
                                    else
                                    {
                                        bool IsLeaveCheck = false;
                                        // Scans every leave row and compares day, month and year
                                        // separately as text, so an iDay of 5 matches a parsed
                                        // StartDate day of 5. A StartDate that is not exact
                                        // dd-MM-yyyy text makes ParseExact throw, and the empty
                                        // catch skips that row.
                                        foreach (DataRow drr in dsLeaveDetails.Tables[0].Rows)
                                        {
                                            try
                                            {
                                                if ((DateTime.ParseExact(drr["StartDate"].ToString(), "dd-MM-yyyy", System.Globalization.CultureInfo.InvariantCulture).Day).ToString() == dr["iDay"].ToString())
                                                {
                                                    if ((DateTime.ParseExact(drr["StartDate"].ToString(), "dd-MM-yyyy", System.Globalization.CultureInfo.InvariantCulture).Month).ToString() == dr["iMonth"].ToString())
                                                    {
                                                        if (DateTime.ParseExact(drr["StartDate"].ToString(), "dd-MM-yyyy", System.Globalization.CultureInfo.InvariantCulture).Year.ToString() == dr["iYear"].ToString())
                                                        {
                                                            // If two leave rows match the same date, the second
                                                            // Add throws ArgumentException for the duplicate
                                                            // Attendance key; the inner catch swallows it, so
                                                            // the row keeps a single "L".
                                                            row.Add("Attendance", "L");
                                                            IsLeaveCheck = true;
                                                        }
                                                    }
                                                }
                                            }
                                            catch (Exception vEx)
                                            {

                                            }
                                        }

                                        // Reached only when neither holiday nor leave applied, so
                                        // Attendance is added exactly once per row on every path.
                                        if (!IsLeaveCheck)
                                        {
                                            // The working-hour procedure receives integers here,
                                            // while the holiday procedure above received the
                                            // padded day and month strings.
                                            int day = Convert.ToInt32(dr["iDay"]);
                                            int month = Convert.ToInt32(dr["iMonth"]);
                                            int year = Convert.ToInt32(dr["iYear"]);
                                            Object objTotalWorkingHour = null;
                                            objTotalWorkingHour = SqlHelper.ExecuteScalar(connString, "RM_Reports_Attendance_Statistics", day, month, year, Convert.ToInt64(dr["EmployeeId"].ToString()));
                                            //Visit Screen Attendance Logic
                                            string Attendance = Convert.ToString(objTotalWorkingHour == DBNull.Value ? "A" : (objTotalWorkingHour == null ? "A" : (Convert.ToInt16(objTotalWorkingHour.ToString()) == 0 ? "A" : "P")));
                                            row.Add("Attendance", Attendance);
                                        }
                                        
                                    }

                                    // The row's EmpName column is published under the key
                                    // EmployeeName.
                                    row.Add("EmployeeName", dr["EmpName"].ToString());
                                    row.Add("EmployeeCode", dr["EmployeeCode"].ToString());

                                    // Convert.ToString of DBNull gives an empty string, so null
                                    // order fields are reported as "0".
                                    row.Add("OrderCnt", String.IsNullOrEmpty(Convert.ToString(dr["OrderCnt"])) ? "0" : Convert.ToString(dr["OrderCnt"]));
                                    row.Add("OrderValue", String.IsNullOrEmpty(Convert.ToString(dr["OrderValue"])) ? "0" : Convert.ToString(dr["OrderValue"]));
                                    rows.Add(row);
                                }

                                if (rows.Count > 0)
                                {
                                    // The success reply is a list holding one object whose
                                    // responseData carries every built row.
                                    res = new Dictionary<string, object>();      // if validate session is success then return result...
                                    res.Add("responseData", rows);
                                    res.Add("Status", "success");
                                    json.Add(res);
                                    JSONstring = jsonSerializer.Serialize(json);
                                    JSONstring = JSONstring.Replace("\\u0026", "&").Replace("\\u003c", "<").Replace("\\u003e", ">");
                                }
                                else
                                {
                                    res = new Dictionary<string, object>();
                                    res.Add("Status", "error");
                                    res.Add("StatusMsg", "No Recored Found.");
                                    json.Add(res);
                                    JSONstring = jsonSerializer.Serialize(json);
                                    JSONstring = JSONstring.Replace("\\u0026", "&").Replace("\\u003c", "<").Replace("\\u003e", ">");
                                }
                            }
                            else
                            {
                                // An empty or missing result table is reported through the catch
                                // block as an error, not as an empty success.
                                throw new Exception("No Records Found.");
                            }
                        }
                        else
                        {
                            // A token that does not reproduce the supplied SessionId and a missing
                            // token produce the same message.
                            throw new Exception("Invalid SessionId or SessionId is not valid.");
                        }
                    }
                    else
                    {
                        throw new Exception("Invalid SessionId or SessionId is not valid.");
                    }
                }
                else
                {
                    // With no request row there is nothing to validate, so the original request
                    // string is returned as StatusMsg.
                    throw new Exception(requestData);
                }
            }
            catch (Exception exc)
            {   // if error occured then catch and return error result

                // The error reply has a different shape from success: a bare list of objects with
                // Status and StatusMsg, with no responseData wrapper.
                row = new Dictionary<string, object>();
                row.Add("Status", "error");
                row.Add("StatusMsg", exc.Message.ToString());
                rows.Add(row);
                JSONstring = jsonSerializer.Serialize(rows);
            }
            // Applied to every reply, including the error text from the catch block, which did not
            // pass through the earlier replacements.
            return JSONstring.Replace("u0026", "&");
        }
        #endregion


        #region  Get_1_Days_TourVisit_Statistics_By_ZM_4_BM
        /// <summary>
        /// Follows the same flow and reply shape as the RM variant above, with three differences:
        /// rows come from TourVisitEmployeeBusinessPartnerCount_1Days_By_ZM_4_BM, working hours
        /// come from BM_Reports_Attendance_Statistics, and leave rows are scanned only after a
        /// filter on the padded date text finds a match.
        /// </summary>
        public string Get_1_Days_TourVisit_Statistics_By_ZM_4_BM(string requestData)
        {
            string JSONstring = "";
            System.Web.Script.Serialization.JavaScriptSerializer jsonSerializer = new System.Web.Script.Serialization.JavaScriptSerializer();
            List<Dictionary<string, object>> rows = new List<Dictionary<string, object>>();
            Dictionary<string, object> row;
            List<Dictionary<string, object>> json = new List<Dictionary<string, object>>();
            try
            {
                Dictionary<string, object> res;
                DataSet dsRequestData = Helper.convertJsonStringToDataSet(requestData);
                if (dsRequestData.Tables[0].Rows.Count > 0)
                {
                    DataTable dtRequestHeaderParams = dsRequestData.Tables[0];
                    if (!dtRequestHeaderParams.Columns.Contains("EmployeeId"))
                        throw new Exception("EmployeeId Missing");
                    if (!dtRequestHeaderParams.Columns.Contains("SessionID"))
                        throw new Exception("SessionId Missing");
                    if (!dtRequestHeaderParams.Columns.Contains("DeviceID"))
                        throw new Exception("DeviceID Missing");
                    string strEmployeeId = Convert.ToString(dtRequestHeaderParams.Rows[0]["EmployeeId"]);
                    string strSessionId = Convert.ToString(dtRequestHeaderParams.Rows[0]["SessionId"]);

                    string[] arrParameterName = { "@EmployeeId" };
                    Object[] arrParameterValue = { strEmployeeId };

                    List<SqlParameter> arrParameterList = new List<SqlParameter>();
                    arrParameterList = SqlHelper.Set_SQL_Parameters(arrParameterName, arrParameterValue);

                    Object objToken = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", arrParameterList.ToArray());

                    if (objToken != null)
                    {
                        string[] arrStrToken = Convert.ToString(objToken).Split("|".ToCharArray());
                        if (Helper.Generate_N_Validate_Session(arrStrToken[0], arrStrToken[1]) == strSessionId)
                        {
                            // As in the RM variant, today's server date is sent as three integers;
                            // the procedure name is the only difference in this call.
                            DataSet dsTourVisit = SqlHelper.ExecuteDataset(connString, "TourVisitEmployeeBusinessPartnerCount_1Days_By_ZM_4_BM", Convert.ToInt64(strEmployeeId), DateTime.Today.Day, DateTime.Today.Month, DateTime.Today.Year);
                            if (dsTourVisit.Tables.Count > 0 && dsTourVisit.Tables[0].Rows.Count > 0)
                            {
                                foreach (DataRow dr in dsTourVisit.Tables[0].Rows)
                                {
                                    row = new Dictionary<string, object>();
                                    row.Add("RowNumber", dr["Rownumber"].ToString());
                                    row.Add("TotalBP", dr["TotalBP"].ToString());
                                    row.Add("VisitBP", dr["VisitBP"].ToString());
                                    row.Add("sDay", dr["iDay"].ToString());
                                    row.Add("sMonth", dr["iMonth"].ToString());
                                    row.Add("sYear", dr["iYear"].ToString());
                                    row.Add("EmployeeId", dr["EmployeeId"].ToString());

                                    // This padding feeds both the leave filter and the holiday
                                    // procedure, which receives day and month as padded strings.
                                    string strDay = dr["iDay"].ToString().Length == 1 ? "0" + dr["iDay"].ToString() : dr["iDay"].ToString();
                                    string strMonth = dr["iMonth"].ToString().Length == 1 ? "0" + dr["iMonth"].ToString() : dr["iMonth"].ToString();

                                    string strFormattedDate = strDay + "-" + strMonth + "-" + dr["iYear"].ToString();

                                    DataSet dsLeaveDetails = SqlHelper.ExecuteDataset(connString, "EmployeeLeave_Details_Get_By_EmployeeId", Convert.ToInt64(dr["EmployeeId"].ToString()));

                                    // DataTable.Select compares StartDate with the padded text,
                                    // and the rows it returns decide whether the leave scan below
                                    // runs at all.
                                    DataRow[] dsSelectedLeaveRows =   dsLeaveDetails.Tables[0].Select("StartDate='" + strFormattedDate + "'");

                                    // Date Wise State
                                    Object objTotalHoliday = SqlHelper.ExecuteScalar(connString, "Get_Holiday_Details_StateWise_By_EmployeeID_Date_Wise", Convert.ToInt64(dr["EmployeeId"].ToString()), strDay, strMonth, dr["iYear"].ToString());
                                    // Holiday takes precedence over leave, exactly as in the RM
                                    // variant.
                                    if (objTotalHoliday != DBNull.Value && Convert.ToInt32(objTotalHoliday) > 0)
                                    {
                                        DateTime dt = new DateTime(Convert.ToInt32(dr["iYear"].ToString()),
                                                                      Convert.ToInt32(dr["iMonth"].ToString()),
                                                                      Convert.ToInt32(dr["iDay"].ToString()));
                                        if (dt.ToString("ddd") == "Sun")
                                            row.Add("Attendance", "WO");
                                        else
                                            row.Add("Attendance", "H");
                                    }
                                    else
                                    {
                                        bool IsLeaveCheck = false;
                                        // The scan runs only when the text filter found at least
                                        // one row. Leave is therefore recognised only when
                                        // StartDate both equals the padded date text and parses to
                                        // the same day, month and year.
                                        if (dsSelectedLeaveRows.Count() > 0)
                                        {
                                            foreach (DataRow drr in dsLeaveDetails.Tables[0].Rows)
                                            {
                                                try
                                                {
                                                    if ((DateTime.ParseExact(drr["StartDate"].ToString(), "dd-MM-yyyy", System.Globalization.CultureInfo.InvariantCulture).Day).ToString() == dr["iDay"].ToString())
                                                    {
                                                        if ((DateTime.ParseExact(drr["StartDate"].ToString(), "dd-MM-yyyy", System.Globalization.CultureInfo.InvariantCulture).Month).ToString() == dr["iMonth"].ToString())
                                                        {
                                                            if (DateTime.ParseExact(drr["StartDate"].ToString(), "dd-MM-yyyy", System.Globalization.CultureInfo.InvariantCulture).Year.ToString() == dr["iYear"].ToString())
                                                            {
                                                                // A second match on the same date throws on the
                                                                // duplicate key inside the try, so the row keeps one
                                                                // "L".
                                                                row.Add("Attendance", "L");
                                                                IsLeaveCheck = true;
                                                            }
                                                        }
                                                    }
                                                }
                                                catch (Exception vEx)
                                                {

                                                }
                                            }
                                        }



                                        if (!IsLeaveCheck)
                                        {
                                            int day = Convert.ToInt32(dr["iDay"]);
                                            int month = Convert.ToInt32(dr["iMonth"]);
                                            int year = Convert.ToInt32(dr["iYear"]);
                                            Object objTotalWorkingHour = null;
                                            // Uses the same "A"/"P" rule as the RM variant,
                                            // applied to the BM procedure's scalar.
                                            objTotalWorkingHour = SqlHelper.ExecuteScalar(connString, "BM_Reports_Attendance_Statistics", day, month, year, Convert.ToInt64(dr["EmployeeId"].ToString()));
                                            //Visit Screen Attendance Logic
                                            string Attendance = Convert.ToString(objTotalWorkingHour == DBNull.Value ? "A" : (objTotalWorkingHour == null ? "A" : (Convert.ToInt16(objTotalWorkingHour.ToString()) == 0 ? "A" : "P")));
                                            row.Add("Attendance", Attendance);
                                        }

                                    }

                                    row.Add("EmployeeName", dr["EmpName"].ToString());
                                    row.Add("EmployeeCode", dr["EmployeeCode"].ToString());

                                    row.Add("OrderCnt", String.IsNullOrEmpty(Convert.ToString(dr["OrderCnt"])) ? "0" : Convert.ToString(dr["OrderCnt"]));
                                    row.Add("OrderValue", String.IsNullOrEmpty(Convert.ToString(dr["OrderValue"])) ? "0" : Convert.ToString(dr["OrderValue"]));
                                    rows.Add(row);
                                }

                                if (rows.Count > 0)
                                {
                                    res = new Dictionary<string, object>();      // if validate session is success then return result...
                                    res.Add("responseData", rows);
                                    res.Add("Status", "success");
                                    json.Add(res);
                                    JSONstring = jsonSerializer.Serialize(json);
                                    JSONstring = JSONstring.Replace("\\u0026", "&").Replace("\\u003c", "<").Replace("\\u003e", ">");
                                }
                                else
                                {
                                    res = new Dictionary<string, object>();
                                    res.Add("Status", "error");
                                    res.Add("StatusMsg", "No Recored Found.");
                                    json.Add(res);
                                    JSONstring = jsonSerializer.Serialize(json);
                                    JSONstring = JSONstring.Replace("\\u0026", "&").Replace("\\u003c", "<").Replace("\\u003e", ">");
                                }
                            }
                            else
                            {
                                // As in the RM variant, an empty result is turned into an error
                                // reply by the catch block.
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
                        throw new Exception("Invalid SessionId or SessionId is not valid.");
                    }
                }
                else
                {
                    throw new Exception(requestData);
                }
            }
            catch (Exception exc)
            {   // if error occured then catch and return error result

                row = new Dictionary<string, object>();
                row.Add("Status", "error");
                row.Add("StatusMsg", exc.Message.ToString());
                rows.Add(row);
                JSONstring = jsonSerializer.Serialize(rows);
            }
            // Same final replacement as the RM variant, so both reply shapes are treated alike.
            return JSONstring.Replace("u0026", "&");
        }
        #endregion

        #region BusinessPartner_Get_List_4_FieldVisit_By_RMZM
        /// <summary>
        /// Returns the partners that BusinessPartnerMaster_Get_List_4_App_4_FieldVisit_By_RMZM
        /// finds for the employee and search text, leaving out every partner whose id the request
        /// already lists in its BusinessPartnerList table.
        /// </summary>
        public string BusinessPartner_Get_List_4_FieldVisit_By_RMZM(string requestData)
        {
            string JSONstring = "";
            System.Web.Script.Serialization.JavaScriptSerializer jsonSerializer = new System.Web.Script.Serialization.JavaScriptSerializer();
            List<Dictionary<string, object>> rows = new List<Dictionary<string, object>>();
            Dictionary<string, object> row;
            List<Dictionary<string, object>> json = new List<Dictionary<string, object>>();
            try
            {
                Dictionary<string, object> res;
                DataSet dsRequestData = Helper.convertJsonStringToDataSet(requestData);
                if (dsRequestData.Tables[0].Rows.Count > 0)
                {
                    // The partner list must arrive as a table named BusinessPartnerList; if it is
                    // absent this is null, the column check below throws NullReferenceException,
                    // and that message becomes the error reply.
                    DataTable dtRequestBusinessPartnerParams = dsRequestData.Tables["BusinessPartnerList"];
                    DataTable dtRequestHeaderParams = dsRequestData.Tables[0];

                    if (!dtRequestHeaderParams.Columns.Contains("EmployeeId"))
                        throw new Exception("EmployeeId Missing");
                    if (!dtRequestHeaderParams.Columns.Contains("SessionID"))
                        throw new Exception("SessionId Missing");
                    if (!dtRequestHeaderParams.Columns.Contains("DeviceID"))
                        throw new Exception("DeviceID Missing");
                    // SearchText must exist as a column, but its value is not checked and is
                    // passed unchanged to the procedure.
                    if (!dtRequestHeaderParams.Columns.Contains("SearchText"))
                        throw new Exception("SearchText Missing");
                    if (!dtRequestBusinessPartnerParams.Columns.Contains("BusinessPartnerId"))
                        throw new Exception("BusinessPartnerId Missing in Business Partner List");

                    string strEmployeeId = Convert.ToString(dtRequestHeaderParams.Rows[0]["EmployeeId"]);
                    string strSessionId = Convert.ToString(dtRequestHeaderParams.Rows[0]["SessionId"]);

                    string strBusinessPartnerId = "";


                    string[] arrParameterName = { "@EmployeeId" };
                    Object[] arrParameterValue = { strEmployeeId };
                    long nTotalRows = 0;

                    List<SqlParameter> arrParameterList = new List<SqlParameter>();
                    arrParameterList = SqlHelper.Set_SQL_Parameters(arrParameterName, arrParameterValue);

                    Object objToken = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", arrParameterList.ToArray());

                    if (objToken != null)
                    {
                        string[] arrStrToken = Convert.ToString(objToken).Split("|".ToCharArray());
                        if (Helper.Generate_N_Validate_Session(arrStrToken[0], arrStrToken[1]) == strSessionId)
                        {
                            // Ids are collected only after the session check succeeds.
                            foreach (DataRow dr in dtRequestBusinessPartnerParams.Rows)
                            {
                                // Joins the request's ids into comma-separated text: ids 12 and 40
                                // give "12,40". An empty BusinessPartnerList leaves the text
                                // empty.
                                strBusinessPartnerId = strBusinessPartnerId.Length == 0 ? Convert.ToString(dr["BusinessPartnerId"]) : strBusinessPartnerId + "," + Convert.ToString(dr["BusinessPartnerId"]);
                            }

                            string strSearchText = Convert.ToString(dtRequestHeaderParams.Rows[0]["SearchText"]);

                            // Split turns the joined text back into an array; empty text yields
                            // one empty string, which excludes no real id.
                            string[] arrSplit = strBusinessPartnerId.Split(',');
                            DataSet dsUsers = SqlHelper.ExecuteDataset(connString, "BusinessPartnerMaster_Get_List_4_App_4_FieldVisit_By_RMZM", Convert.ToInt64(strEmployeeId), strSearchText);
                            if (dsUsers.Tables.Count > 0 && dsUsers.Tables[0].Rows.Count > 0)
                            {
                                foreach (DataRow dr in dsUsers.Tables[0].Rows)
                                {
                                    // Ids are compared as text, so "012" in the request would not
                                    // exclude partner 12.
                                    if (!(arrSplit).Contains(Convert.ToString(dr["BusinessPartnerId"])))   // Checking list of all Business Partners
                                    {
                                        row = new Dictionary<string, object>();
                                        row.Add("BusinessPartnerId", Convert.ToString(dr["BusinessPartnerId"]));
                                        row.Add("Code", dr["Code"]);
                                        row.Add("FirstName", dr["FirstName"]);
                                        row.Add("LastName", dr["LastName"]);
                                        row.Add("CustomerTypeName", dr["CustomerTypeName"]);
                                        row.Add("BusinessName", Convert.ToString(dr["BusinessName"]));
                                        row.Add("Phone1", dr["Phone1"]);
                                        row.Add("IsApproved", dr["IsApproved"]);
                                        row.Add("CustomerTypeId", dr["CustomerTypeId"]);

                                        rows.Add(row);
                                    }

                                }

                                // Success is returned even when every partner was excluded, giving
                                // an empty responseData.
                                res = new Dictionary<string, object>();      // if validate session is success then return result...
                                res.Add("responseData", rows);
                                res.Add("Status", "success");
                                res.Add("TotalRecords", nTotalRows.ToString());
                                json.Add(res);
                                JSONstring = jsonSerializer.Serialize(json);
                                JSONstring = JSONstring.Replace("\\u0026", "&");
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
                        // Unlike the other methods, a missing token gets its own message here.
                        throw new Exception("Invalid SessionId or EmployeeId.");
                    }
                }
                else
                {
                    throw new Exception(requestData);
                }
            }
            catch (Exception exc)
            {   // if error occured then catch and return error result

                row = new Dictionary<string, object>();
                row.Add("Status", "error");
                row.Add("StatusMsg", exc.Message.ToString());
                rows.Add(row);
                JSONstring = jsonSerializer.Serialize(rows);
            }
            return JSONstring.Replace("u0026", "&");
        }


        /// <summary>
        /// Returns whatever tables EmployeeMaster_Get_By_ParentEployeeID_4_API yields for a parent
        /// employee id and designation name; it performs no session check of its own.
        /// </summary>
        protected DataSet EmployeeMaster_Get_By_ParentEployeeID_4_API(long ParentEmployeeId, string DesignationName, string connnString)
        {

            DataSet ds = new DataSet();
            
            ds = SqlHelper.ExecuteDataset(connString, "EmployeeMaster_Get_By_ParentEployeeID_4_API", ParentEmployeeId, DesignationName);
            return ds;
        }
        #endregion BusinessPartner_Get_List_4_FieldVisit_By_RMZM
        #endregion


        #region Live Application Methods

        #region  BP_Scheme_List_4_BMRMZM
        /// <summary>
        /// Lists schemes from SchemeMaster_Get_4_BMRMZM after the usual session check; the
        /// procedure takes no parameters, so the employee id serves only for authentication.
        /// </summary>
        public string BP_Scheme_List_4_BMRMZM(string requestData)
        {
            string JSONstring = "";
            System.Web.Script.Serialization.JavaScriptSerializer jsonSerializer = new System.Web.Script.Serialization.JavaScriptSerializer();
            List<Dictionary<string, object>> rows = new List<Dictionary<string, object>>();
            Dictionary<string, object> row;
            List<Dictionary<string, object>> json = new List<Dictionary<string, object>>();
            try
            {
                Dictionary<string, object> res;
                DataSet dsRequestData = Helper.convertJsonStringToDataSet(requestData);
                if (dsRequestData.Tables[0].Rows.Count > 0)
                {
                    DataTable dtRequestHeaderParams = dsRequestData.Tables[0];
                    if (!dtRequestHeaderParams.Columns.Contains("EmployeeId"))
                        throw new Exception("EmployeeId Missing");
                    if (!dtRequestHeaderParams.Columns.Contains("SessionID"))
                        throw new Exception("SessionId Missing");
                    if (!dtRequestHeaderParams.Columns.Contains("DeviceID"))
                        throw new Exception("DeviceID Missing");
                    string strEmployeeId = Convert.ToString(dtRequestHeaderParams.Rows[0]["EmployeeId"]);
                    string strSessionId = Convert.ToString(dtRequestHeaderParams.Rows[0]["SessionId"]);

                    string[] arrParameterName = { "@EmployeeId" };
                    Object[] arrParameterValue = { strEmployeeId };

                    List<SqlParameter> arrParameterList = new List<SqlParameter>();
                    arrParameterList = SqlHelper.Set_SQL_Parameters(arrParameterName, arrParameterValue);

                    Object objToken = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", arrParameterList.ToArray());

                    if (objToken != null)
                    {
                        string[] arrStrToken = Convert.ToString(objToken).Split("|".ToCharArray());
                        if (Helper.Generate_N_Validate_Session(arrStrToken[0], arrStrToken[1]) == strSessionId)
                        {
                            DataSet dsSchemes = SqlHelper.ExecuteDataset(connString, CommandType.StoredProcedure, "SchemeMaster_Get_4_BMRMZM");
                            if (dsSchemes.Tables.Count > 0 && dsSchemes.Tables[0].Rows.Count > 0)
                            {
                                foreach (DataRow dr in dsSchemes.Tables[0].Rows)
                                {
                                    row = new Dictionary<string, object>();
                                    
                                    // Walks the result's columns and copies only the names handled
                                    // below, renaming some of them; any other column is left out
                                    // of the reply, and a column the procedure does not return is
                                    // simply absent from the row.
                                    foreach (DataColumn dc in dsSchemes.Tables[0].Columns)
                                    {
                                        if (Convert.ToString(dc.ColumnName) == "SchemeName")
                                        {
                                            row.Add(dc.ColumnName, dr[dc]);
                                        }
                                        else if (Convert.ToString(dc.ColumnName) == "SchemeId")
                                        {
                                            row.Add("SchemeId", dr[dc]);
                                        }
                                        else if (Convert.ToString(dc.ColumnName) == "SchemeDescription")
                                        {
                                            row.Add(dc.ColumnName, Convert.ToString(dr[dc]));
                                        }
                                        else if (Convert.ToString(dc.ColumnName) == "SchemePhoto")
                                        {
                                            // Builds an image URL by prefixing sDomainName and the
                                            // img/scheme-imgs/ folder to the trimmed file name; an
                                            // empty or DBNull photo still yields the bare folder
                                            // path.
                                            row.Add(dc.ColumnName, sDomainName + "img/scheme-imgs/" + Convert.ToString(dr[dc]).Trim());
                                        }
                                        else if (Convert.ToString(dc.ColumnName) == "EligibilityCriteriaPrice")
                                        {
                                            // EligibilityCriteriaPrice is published under the key
                                            // SchemePrice.
                                            row.Add("SchemePrice", dr[dc]);
                                        }
                                        else if (Convert.ToString(dc.ColumnName) == "ValidFrom")
                                        {
                                            // Convert.ToDateTime throws on DBNull, so a scheme
                                            // without ValidFrom or ValidTo fails the whole request
                                            // through the catch block; the "/" in the format is
                                            // the current culture's date separator.
                                            row.Add("ValidFrom", Convert.ToDateTime(dr[dc]).ToString("dd/MM/yyyy"));
                                        }
                                        else if (Convert.ToString(dc.ColumnName) == "ValidTo")
                                        {
                                            row.Add("ValidTo", Convert.ToDateTime(dr[dc]).ToString("dd/MM/yyyy"));
                                        }
                                        else if (Convert.ToString(dc.ColumnName) == "SchemeTypeId")
                                        {
                                            row.Add("SchemeTypeId", dr[dc]);
                                        }
                                        else if (Convert.ToString(dc.ColumnName) == "SchemeTypeName")
                                        {
                                            row.Add("SchemeTypeName", Convert.ToString(dr[dc]));
                                        }
                                    }
                                    rows.Add(row);
                                }

                                res = new Dictionary<string, object>();      // if validate session is success then return result...
                                res.Add("responseData", rows);
                                res.Add("Status", "success");
                                // Unlike the tour-visit methods, the success object here also
                                // carries a StatusMsg.
                                res.Add("StatusMsg", "success");
                                json.Add(res);
                                JSONstring = jsonSerializer.Serialize(json);
                                JSONstring = JSONstring.Replace("\\u0026", "&");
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
                        // A missing token reports this message text, which differs from the one
                        // for a SessionId mismatch.
                        throw new Exception("Invalid SessionId or Business Partner Id.");
                    }
                }
                else
                {
                    throw new Exception(requestData);
                }
            }
            catch (Exception exc)
            {   // if error occured then catch and return error result

                row = new Dictionary<string, object>();
                row.Add("Status", "error");
                row.Add("StatusMsg", exc.Message.ToString());
                rows.Add(row);
                JSONstring = jsonSerializer.Serialize(rows);
            }
            // Besides restoring u0026, this reply also turns any &amp; in the text back into &.
            return JSONstring.Replace("u0026", "&").Replace("&amp;", "&");
        }
        #endregion
        #endregion Live Application Methods
    }
}
