using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.Web.Script.Serialization;
using System.Data.SqlClient;
using System.Data;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Newtonsoft.Json.Converters;

namespace SynoLia
{ 
    public partial class Service1 : IService1
    {
        /// <summary>
        /// Builds tour-visit statistics for each employee row returned for the requesting ID and
        /// returns them as a JSON string. Every failure, including a missing column, a session
        /// mismatch or a conversion error, is caught below and returned as a JSON array holding one
        /// object with Status "error" and StatusMsg, so callers never receive an exception.
        /// </summary>
        public string Get_10_Days_TourVisit_Statistics_4_RM(string requestData)
        {
            string responseData = "";
            JavaScriptSerializer serializer = new JavaScriptSerializer();

            // Reassigned for each employee inside the loop. The catch block serializes whatever
            // list this variable holds when the failure happens, so an exception raised midway
            // returns the rows already built for that employee, followed by the error object.
            List<Dictionary<string, Object>> objTStasticsList = new List<Dictionary<string, Object>>();
            Dictionary<string, Object> tourstastics;
            List<Dictionary<string, Object>> objTourList = new List<Dictionary<string, Object>>();
            Dictionary<string, Object> tour;

            List<Dictionary<string, Object>> objResponseList = new List<Dictionary<string, Object>>();
            try
            {
                Dictionary<string, Object> responsetourVisit;

                DataSet ds = new DataSet();
                // The request JSON becomes a DataSet, and only the first row of its first table is
                // read. If that table is missing, the index access throws and the catch block
                // reports the exception message.
                ds = Helper.convertJsonStringToDataSet(requestData);
                if (ds.Tables[0].Rows.Count > 0)
                {
                    DataTable dtInput = new DataTable();
                    dtInput = ds.Tables[0];
                    // The three required columns are checked in this order, so a request missing
                    // several of them reports only the first one found. DeviceID must be present,
                    // but its value is not read in this method.
                    if (!dtInput.Columns.Contains("EmployeeId"))
                    {
                        throw new Exception("EmployeeId Missing");
                    }
                    else if (!dtInput.Columns.Contains("SessionID"))
                    {
                        throw new Exception("SessionId Missing");
                    }
                    else if (!dtInput.Columns.Contains("DeviceID"))
                    {
                        throw new Exception("DeviceID Missing");
                    }
                    String EmployeeID = Convert.ToString(dtInput.Rows[0]["EmployeeId"]);
                    String requestSessionId = Convert.ToString(dtInput.Rows[0]["SessionId"]);
                    String[] param = { "@EmployeeId" };
                    object[] value = { EmployeeID };
                    List<SqlParameter> oParam = new List<SqlParameter>();
                    oParam = SqlHelper.Set_SQL_Parameters(param, value);
                    // The scalar returned here is split on '|' below, and its first two parts feed
                    // the session check.
                    Object obj = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", oParam.ToArray());
                    // A null scalar is rejected with the same message as a session mismatch, so
                    // the caller cannot tell the two cases apart.
                    if (obj != null)
                    {
                        String[] userData = Convert.ToString(obj).Split('|');
                        // The value returned for the first two '|' parts is compared with the
                        // request's SessionId using ordinal string equality, so any difference,
                        // including letter case, rejects the call. A scalar with fewer than two
                        // parts throws here and ends in the catch block.
                        if (Helper.Generate_N_Validate_Session(userData[0], userData[1]) == requestSessionId)
                        {
                            // Each row of the first table returned for the requesting ID and the
                            // text "Business Manager" becomes one employee entry, in the order the
                            // rows arrive.
                            DataSet dsEmployeeLst = EmployeeMaster_Get_By_ParentEployeeID_4_API(Convert.ToInt64(EmployeeID), "Business Manager", connString);
                            // Count rows for all employees come from this single call and are
                            // filtered per employee below, rather than queried once per employee.
                            DataSet dsEmployeeTourBPV = SqlHelper.ExecuteDataset(connString, "TourVisitEmployeeBusinessPartnerCount_10Days_By_RM", Convert.ToInt64(EmployeeID));
                            if (dsEmployeeLst.Tables.Count > 0 && dsEmployeeLst.Tables[0].Rows.Count > 0)
                            {
                                foreach (DataRow drEMP in dsEmployeeLst.Tables[0].Rows)
                                {
                                    Dictionary<string, Object> employee = new Dictionary<string, Object>();
                                    employee.Add("EmployeeId", drEMP["EmployeeId"].ToString());
                                    employee.Add("EmployeeName", drEMP["EmployeeName"].ToString());
                                    employee.Add("EmployeeCode", drEMP["EmployeeCode"].ToString());

                                    DataTable dtFilltered = dsEmployeeTourBPV.Tables[0];
                                    string expression = "EmployeeId='";
                                    // The filter compares EmployeeId with a quoted literal.
                                    // Passing the value through Int64 first normalizes it, so a
                                    // stored id of 0045 still produces EmployeeId='45'. A
                                    // non-numeric id throws, and the whole response becomes an
                                    // error.
                                    DataRow[] foundRows = dtFilltered.Select(expression + Convert.ToInt64(drEMP["EmployeeId"]).ToString() + "'");

                                    // Leave rows are loaded once per employee and reused for each
                                    // of that employee's dates below, which costs one extra
                                    // database round trip per employee.
                                    DataSet dsEmpLeaves = SqlHelper.ExecuteDataset(connString, "EmployeeLeave_Details_Get_By_EmployeeId", Convert.ToInt64(drEMP["EmployeeId"]));

                                    // A fresh list per employee keeps each employee's
                                    // TourStatistics pointing at its own rows. An employee with no
                                    // matching count rows still appears in the output, with an
                                    // empty list.
                                    objTStasticsList = new List<Dictionary<string, Object>>();
                                    if (Enumerable.Count(foundRows) > 0)
                                    {
                                        for (int i = 0; i < Enumerable.Count(foundRows); i++)
                                        {
                                            tourstastics = new Dictionary<string, Object>();
                                            tourstastics.Add("RowNumber", (foundRows[i]["Rownumber"]).ToString());
                                            tourstastics.Add("TotalBP", foundRows[i]["TotalBP"].ToString());
                                            tourstastics.Add("VisitBP", foundRows[i]["VisitBP"].ToString());
                                            tourstastics.Add("sDay", foundRows[i]["iDay"].ToString());
                                            tourstastics.Add("sMonth", foundRows[i]["iMonth"].ToString());
                                            tourstastics.Add("sYear", foundRows[i]["iYear"].ToString());
                                            tourstastics.Add("EmployeeId", foundRows[i]["EmployeeId"].ToString());
                                            bool isLeave = false;
                                            // Only the leave's StartDay, startMonth and iYear are
                                            // compared, as text, with the row's date, so a row is
                                            // marked as leave only when a leave begins on that
                                            // date. The loop does not stop at the first match,
                                            // which gives the same result.
                                            foreach (DataRow drLeave in dsEmpLeaves.Tables[0].Rows)
                                            {
                                                if (drLeave["StartDay"].ToString() == foundRows[i]["iDay"].ToString()
                                                    && drLeave["startMonth"].ToString() == foundRows[i]["iMonth"].ToString()
                                                    && drLeave["iYear"].ToString() == foundRows[i]["iYear"].ToString())
                                                {
                                                    isLeave = true;
                                                }
                                            }
                                            if (isLeave)
                                            {
                                                tourstastics.Add("Attendance", "L");
                                            }
                                            else
                                            {
                                                // Day, month and year are parsed from the count row;
                                                // a non-integer value throws and turns the whole
                                                // response into an error.
                                                int Day = Convert.ToInt32(foundRows[i]["iDay"]);
                                                int Month = Convert.ToInt32(foundRows[i]["iMonth"]);
                                                int Year = Convert.ToInt32(foundRows[i]["iYear"]);
                                                Object objAttendance = null;
                                                objAttendance = SqlHelper.ExecuteScalar(connString, "RM_Reports_Attendance_Statistics", Day, Month, Year, Convert.ToString(drEMP["EmployeeId"]));
                                                // DBNull, null and zero all map to "A", and any
                                                // other integer maps to "P"; for example, a scalar
                                                // of 3 gives "P" and 0 gives "A". A non-numeric
                                                // value or one outside the Int16 range makes
                                                // Convert.ToInt16 throw.
                                                string attendance = Convert.ToString((objAttendance == System.DBNull.Value ? "A" : (objAttendance == null ? ("A") : (Convert.ToInt16(objAttendance.ToString()) == 0 ? "A" : "P"))));
                                                tourstastics.Add("Attendance", attendance);
                                            }
                                            // Convert.ToString turns DBNull into an empty string,
                                            // which is replaced with "0" here, so OrderCnt and
                                            // OrderValue are never empty in the output.
                                            tourstastics.Add("OrderCnt", (string.IsNullOrEmpty(Convert.ToString(foundRows[i]["OrderCnt"])) ? "0" : Convert.ToString(foundRows[i]["OrderCnt"])));
                                            tourstastics.Add("OrderValue", (string.IsNullOrEmpty(Convert.ToString(foundRows[i]["OrderValue"])) ? "0" : Convert.ToString(foundRows[i]["OrderValue"])));
                                            objTStasticsList.Add(tourstastics);
                                        }

                                    }
                                    employee.Add("TourStatistics", objTStasticsList);

                                    objResponseList.Add(employee);
                                }
                                // Success requires at least one employee with a non-empty
                                // statistics list. When every employee has zero rows, the reply is
                                // the "No Recored Found." error even though employees were found.
                                if (objResponseList.Any(e => ((List<Dictionary<string, Object>>)e["TourStatistics"]).Count > 0))
                                {
                                    responsetourVisit = new Dictionary<string, Object>();
                                    responsetourVisit.Add("responseData", objResponseList);
                                    responsetourVisit.Add("Status", "success");
                                    objTourList.Add(responsetourVisit);
                                    // The success payload is an array holding one object with
                                    // responseData and Status. The error payloads hold Status and
                                    // StatusMsg instead.
                                    responseData = serializer.Serialize(objTourList);
                                    responseData = responseData.Replace(@"\u0026", "&").Replace(@"\u003c", "<").Replace(@"\u003e", ">");
                                }
                                else
                                {
                                    responsetourVisit = new Dictionary<string, Object>();
                                    responsetourVisit.Add("Status", "error");
                                    responsetourVisit.Add("StatusMsg", "No Recored Found.");
                                    objTourList.Add(responsetourVisit);
                                    responseData = serializer.Serialize(objTourList);
                                    responseData = responseData.Replace(@"\u0026", "&").Replace(@"\u003c", "<").Replace(@"\u003e", ">");
                                }
                            }
                            else
                            {
                                // An empty employee list is reported through the catch block with
                                // the message "No Records Found.", unlike the "No Recored Found."
                                // reply built above for employees that have no rows.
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
                    // When the first table has no rows, the raw request text itself becomes the
                    // StatusMsg of the error reply.
                    throw new Exception(requestData);
                }
            }
            catch (Exception ex)
            {
                tour = new Dictionary<string, Object>();
                tour.Add("Status", "error");
                tour.Add("StatusMsg", ex.Message.ToString());
                objTStasticsList.Add(tour);
                // Serialization here skips the escape replacements applied on the success path;
                // only the final replacement on return touches this text.
                responseData = serializer.Serialize(objTStasticsList);
            }
            // This replacement runs on every reply, success or error, replacing the text u0026
            // wherever it still occurs.
            return responseData.Replace(@"u0026", "&");
        }
        /// <summary>
        /// Builds a five-day calendar for the requesting employee, from two days before today to
        /// two days after. Each day gets one or more entries marked "WO", "H", "L", "P" or "A", and
        /// the result is returned as JSON in the same success and error shapes as the ten-day
        /// method.
        /// </summary>
        public string Get_5_Days_TourVisit_Statistics_4_RM(string requestData)
        {
            string responseData = "";
            JavaScriptSerializer serializer = new JavaScriptSerializer();

            List<Dictionary<string, Object>> objTStasticsList = new List<Dictionary<string, Object>>();
            Dictionary<string, Object> tourstastics;
            List<Dictionary<string, Object>> objTourList = new List<Dictionary<string, Object>>();
            Dictionary<string, Object> tour;

            cleLeaveRequest _leaveRequestModel = new cleLeaveRequest();
            _leaveRequestModel.objLeaveRequestList = new List<leaveRequest>();

            try
            {
                Dictionary<string, Object> responsetourVisit;

                DataSet ds = new DataSet();
                ds = Helper.convertJsonStringToDataSet(requestData);
                if (ds.Tables[0].Rows.Count > 0)
                {
                    DataTable dtInput = new DataTable();
                    dtInput = ds.Tables[0];
                    if (!dtInput.Columns.Contains("EmployeeId"))
                    {
                        throw new Exception("EmployeeId Missing");
                    }
                    else if (!dtInput.Columns.Contains("SessionID"))
                    {
                        throw new Exception("SessionId Missing");
                    }
                    else if (!dtInput.Columns.Contains("DeviceID"))
                    {
                        throw new Exception("DeviceID Missing");
                    }
                    String EmployeeID = Convert.ToString(dtInput.Rows[0]["EmployeeId"]);
                    String requestSessionId = Convert.ToString(dtInput.Rows[0]["SessionId"]);
                    String[] param = { "@EmployeeId" };
                    object[] value = { EmployeeID };
                    List<SqlParameter> oParam = new List<SqlParameter>();
                    oParam = SqlHelper.Set_SQL_Parameters(param, value);
                    Object obj = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", oParam.ToArray());
                    if (obj != null)
                    {
                        String[] userData = Convert.ToString(obj).Split('|');
                        if (Helper.Generate_N_Validate_Session(userData[0], userData[1]) == requestSessionId)
                        {

                            // Worked case: if today is the 10th, the first loop adds the 8th and
                            // 9th, today is then added, and the second loop adds the 11th and
                            // 12th, giving five dates in ascending order. DateTime.Today is the
                            // server's local date.
                            List<DateTime> EachDay = new List<DateTime>();
                            DateTime FromDate = DateTime.Today.AddDays(-2);
                            DateTime ToDate = DateTime.Today;
                            DateTime tmpc = DateTime.Today.AddDays(2);
                            // RowNumber is the 1-based position of the day in the window, not of
                            // the entry, so a day with several tour rows emits several entries
                            // that share one RowNumber.
                            int incvalue = 1;
                            while (FromDate < ToDate)
                            {
                                EachDay.Add(FromDate);
                                FromDate = FromDate.AddDays(1);
                            }
                            EachDay.Add(ToDate);
                            while (ToDate < tmpc)
                            {
                                ToDate = ToDate.AddDays(1);
                                EachDay.Add(ToDate);
                            }

                            foreach (DateTime day in EachDay)
                            {
                                int recordday = day.Day;
                                int recordmonth = day.Month;
                                int recordyear = day.Year;

                                // The "ddd" format gives the abbreviated day name in the current
                                // culture, so this equality matches Sunday only where that
                                // abbreviation is "Sun". Sundays get "WO" and zero counts without
                                // any database call.
                                if (day.ToString("ddd") == "Sun")
                                {
                                    tourstastics = new Dictionary<string, Object>();
                                    tourstastics.Add("RowNumber", incvalue.ToString());
                                    tourstastics.Add("TotalBP", "0");
                                    tourstastics.Add("VisitBP", "0");
                                    tourstastics.Add("sDay", recordday.ToString());
                                    tourstastics.Add("sMonth", recordmonth.ToString());
                                    tourstastics.Add("sYear", recordyear.ToString());
                                    tourstastics.Add("EmployeeId", EmployeeID);
                                    tourstastics.Add("Attendance", "WO");
                                    tourstastics.Add("OrderCnt", "0");
                                    tourstastics.Add("OrderValue", "0");
                                    objTStasticsList.Add(tourstastics);
                                }
                                else
                                {
                                    // The date text is day-month-year without zero padding; for
                                    // example, day 7 of month 3 produces text beginning "7-3-".
                                    string date = recordday.ToString() + '-' + recordmonth.ToString() + '-' + recordyear.ToString();
                                    Object OBJisLeave = SqlHelper.ExecuteScalar(connString, "EmployeeLeave_Details_Get_By_EmployeeId_V1", Convert.ToInt64(EmployeeID), date);
                                    // DBNull and zero mean no leave, and any other value means
                                    // leave. A null scalar also ends as no leave, because
                                    // Convert.ToInt16(null) returns 0.
                                    bool isLeave = OBJisLeave == System.DBNull.Value ? false : Convert.ToInt16(OBJisLeave) == 0 ? false : true;

                                    Object OBJisHoliday = SqlHelper.ExecuteScalar(connString, "Get_Holiday_Details_StateWise_By_EmployeeID_Date_Wise", Convert.ToInt64(EmployeeID), recordday, recordmonth, recordyear);
                                    // Holiday is checked before leave, so a holiday on which the
                                    // employee also has leave is reported as "H". Both lookups run
                                    // even when the holiday result decides the entry.
                                    if (OBJisHoliday == System.DBNull.Value ? false : Convert.ToInt32(OBJisHoliday) > 0)
                                    {
                                        tourstastics = new Dictionary<string, Object>();
                                        tourstastics.Add("RowNumber", incvalue.ToString());
                                        tourstastics.Add("TotalBP", "0");
                                        tourstastics.Add("VisitBP", "0");
                                        tourstastics.Add("sDay", recordday.ToString());
                                        tourstastics.Add("sMonth", recordmonth.ToString());
                                        tourstastics.Add("sYear", recordyear.ToString());
                                        tourstastics.Add("EmployeeId", EmployeeID);
                                        tourstastics.Add("Attendance", "H");
                                        tourstastics.Add("OrderCnt", "0");
                                        tourstastics.Add("OrderValue", "0");
                                        objTStasticsList.Add(tourstastics);
                                    }

                                    else if (isLeave)
                                    {
                                        tourstastics = new Dictionary<string, Object>();
                                        tourstastics.Add("RowNumber", incvalue.ToString());
                                        tourstastics.Add("TotalBP", "0");
                                        tourstastics.Add("VisitBP", "0");
                                        tourstastics.Add("sDay", recordday.ToString());
                                        tourstastics.Add("sMonth", recordmonth.ToString());
                                        tourstastics.Add("sYear", recordyear.ToString());
                                        tourstastics.Add("EmployeeId", EmployeeID);
                                        tourstastics.Add("Attendance", "L");
                                        tourstastics.Add("OrderCnt", "0");
                                        tourstastics.Add("OrderValue", "0");
                                        objTStasticsList.Add(tourstastics);
                                    }

                                    else
                                    {
                                        // A day with neither holiday nor leave gets its counts
                                        // from a stored procedure called with named parameters.
                                        // Replacing oParam here keeps the login parameters from
                                        // being sent again.
                                        String[] param1 = { "@EmployeeId", "@Day", "@Month", "@Year" };
                                        object[] value1 = { Convert.ToInt64(EmployeeID), recordday, recordmonth, recordyear };
                                        oParam = new List<SqlParameter>();
                                        oParam = SqlHelper.Set_SQL_Parameters(param1, value1);

                                        DataSet dsEmployeeTourBPV = SqlHelper.ExecuteDataset(connString, CommandType.StoredProcedure, "TourVisitEmployeeBusinessPartnerCount_1Days_JoinFieldWork_By_RM", oParam.ToArray());
                                        if (dsEmployeeTourBPV.Tables.Count > 0 && dsEmployeeTourBPV.Tables[0].Rows.Count > 0)
                                        {
                                            // Each returned row produces its own entry. Only this
                                            // branch adds the AttendanceLIVE key, which carries
                                            // the same value as Attendance.
                                            foreach (DataRow tourRow in dsEmployeeTourBPV.Tables[0].Rows)
                                            {
                                                tourstastics = new Dictionary<string, Object>();
                                                tourstastics.Add("RowNumber", incvalue.ToString());
                                                tourstastics.Add("TotalBP", tourRow["TotalBP"].ToString());
                                                tourstastics.Add("VisitBP", tourRow["VisitBP"].ToString());
                                                tourstastics.Add("sDay", recordday.ToString());
                                                tourstastics.Add("sMonth", recordmonth.ToString());
                                                tourstastics.Add("sYear", recordyear.ToString());
                                                tourstastics.Add("EmployeeId", EmployeeID);
                                                tourstastics.Add("OrderCnt", (string.IsNullOrEmpty(Convert.ToString(tourRow["OrderCnt"])) ? "0" : Convert.ToString(tourRow["OrderCnt"])));
                                                tourstastics.Add("OrderValue", (string.IsNullOrEmpty(Convert.ToString(tourRow["OrderValue"])) ? "0" : Convert.ToString(tourRow["OrderValue"])));
                                                Object objAttendance = null;
                                                // The attendance lookup runs once per tour row with
                                                // identical arguments, so every entry for the day
                                                // carries the same attendance value.
                                                objAttendance = SqlHelper.ExecuteScalar(connString, "RM_Reports_Attendance_Statistics", recordday, recordmonth, recordyear, EmployeeID);
                                                string attendance = Convert.ToString((objAttendance == System.DBNull.Value ? "A" : (objAttendance == null ? ("A") : (Convert.ToInt16(objAttendance.ToString()) == 0 ? "A" : "P"))));
                                                tourstastics.Add("Attendance", attendance);
                                                tourstastics.Add("AttendanceLIVE", attendance);

                                                objTStasticsList.Add(tourstastics);
                                            }
                                        }
                                        else
                                        {
                                            // With no count rows, the day still yields one entry
                                            // with zero counts and an attendance value looked up
                                            // the same way as above.
                                            tourstastics = new Dictionary<string, Object>();
                                            tourstastics.Add("RowNumber", incvalue.ToString());
                                            tourstastics.Add("TotalBP", "0");
                                            tourstastics.Add("VisitBP", "0");
                                            tourstastics.Add("sDay", recordday.ToString());
                                            tourstastics.Add("sMonth", recordmonth.ToString());
                                            tourstastics.Add("sYear", recordyear.ToString());
                                            tourstastics.Add("EmployeeId", EmployeeID);
                                            #region Update Attendance
                                            Object objAttendance = null;
                                            objAttendance = SqlHelper.ExecuteScalar(connString, "RM_Reports_Attendance_Statistics", recordday, recordmonth, recordyear, EmployeeID);
                                            string attendance = Convert.ToString((objAttendance == System.DBNull.Value ? "A" : (objAttendance == null ? ("A") : (Convert.ToInt16(objAttendance.ToString()) == 0 ? "A" : "P"))));
                                            tourstastics.Add("Attendance", attendance);
                                            #endregion
                                            tourstastics.Add("OrderCnt", "0");
                                            tourstastics.Add("OrderValue", "0");
                                            objTStasticsList.Add(tourstastics);
                                        }
                                    }
                                }
                                // incvalue advances once per day, after every branch, which keeps
                                // RowNumber tied to the day rather than to the entry.
                                incvalue++;
                            }

                            // Every day in the window adds at least one entry in each branch, so
                            // when this line is reached the count is at least five and the success
                            // branch is taken.
                            if (objTStasticsList.Count > 0)
                            {
                                responsetourVisit = new Dictionary<string, Object>();
                                responsetourVisit.Add("responseData", objTStasticsList);
                                responsetourVisit.Add("Status", "success");
                                objTourList.Add(responsetourVisit);
                                responseData = serializer.Serialize(objTourList);
                                responseData = responseData.Replace(@"\u0026", "&").Replace(@"\u003c", "<").Replace(@"\u003e", ">");
                            }
                            else
                            {
                                responsetourVisit = new Dictionary<string, Object>();
                                responsetourVisit.Add("Status", "error");
                                responsetourVisit.Add("StatusMsg", "No Recored Found.");
                                objTourList.Add(responsetourVisit);
                                responseData = serializer.Serialize(objTourList);
                                responseData = responseData.Replace(@"\u0026", "&").Replace(@"\u003c", "<").Replace(@"\u003e", ">");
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
            catch (Exception ex)
            {
                tour = new Dictionary<string, Object>();
                tour.Add("Status", "error");
                tour.Add("StatusMsg", ex.Message.ToString());
                objTStasticsList.Add(tour);
                responseData = serializer.Serialize(objTStasticsList);
            }
            return responseData.Replace(@"u0026", "&");
        }
        /// <summary>
        /// Returns today's tour-visit figures for each row of the by-RM query for the requesting
        /// ID. Each row gets an attendance mark: "WO" or "H" on a holiday, "L" on leave, and
        /// otherwise "P" or "A". Errors come back in the same shape as in the other two methods.
        /// </summary>
        public string Get_1_Days_TourVisit_Statistics_4_RM(string requestData)
        {
            string responseData = "";
            JavaScriptSerializer serializer = new JavaScriptSerializer();

            List<Dictionary<string, Object>> objTStasticsList = new List<Dictionary<string, Object>>();
            Dictionary<string, Object> tourstastics;
            List<Dictionary<string, Object>> objTourList = new List<Dictionary<string, Object>>();
            Dictionary<string, Object> tour;
            try
            {
                Dictionary<string, Object> responsetourVisit;

                DataSet ds = new DataSet();
                ds = Helper.convertJsonStringToDataSet(requestData);
                if (ds.Tables[0].Rows.Count > 0)
                {
                    DataTable dtInput = new DataTable();
                    dtInput = ds.Tables[0];
                    if (!dtInput.Columns.Contains("EmployeeId"))
                    {
                        throw new Exception("EmployeeId Missing");
                    }
                    else if (!dtInput.Columns.Contains("SessionID"))
                    {
                        throw new Exception("SessionId Missing");
                    }
                    else if (!dtInput.Columns.Contains("DeviceID"))
                    {
                        throw new Exception("DeviceID Missing");
                    }
                    String EmployeeID = Convert.ToString(dtInput.Rows[0]["EmployeeId"]);
                    String requestSessionId = Convert.ToString(dtInput.Rows[0]["SessionId"]);
                    String[] param = { "@EmployeeId" };
                    object[] value = { EmployeeID };
                    List<SqlParameter> oParam = new List<SqlParameter>();
                    oParam = SqlHelper.Set_SQL_Parameters(param, value);
                    Object obj = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", oParam.ToArray());
                    if (obj != null)
                    {
                        String[] userData = Convert.ToString(obj).Split('|');
                        if (Helper.Generate_N_Validate_Session(userData[0], userData[1]) == requestSessionId)
                        {
                            // The day, month and year of the server's local date are passed
                            // positionally. Each returned row becomes one entry, carrying its own
                            // EmployeeId, EmpName and EmployeeCode.
                            DataSet dsEmployeeTourBPV = SqlHelper.ExecuteDataset(connString, "TourVisitEmployeeBusinessPartnerCount_1Days_By_RM", Convert.ToInt64(EmployeeID),DateTime.Today.Day,DateTime.Today.Month,DateTime.Today.Year);
                            if (dsEmployeeTourBPV.Tables.Count > 0 && dsEmployeeTourBPV.Tables[0].Rows.Count > 0)
                            {
                                foreach (DataRow drEMP in dsEmployeeTourBPV.Tables[0].Rows)
                                {
                                    string attendance = "";
                                    tourstastics = new Dictionary<string, Object>();
                                    tourstastics.Add("RowNumber", (drEMP["Rownumber"]).ToString());
                                    tourstastics.Add("TotalBP", drEMP["TotalBP"].ToString());
                                    tourstastics.Add("VisitBP", drEMP["VisitBP"].ToString());
                                    tourstastics.Add("sDay", drEMP["iDay"].ToString());
                                    tourstastics.Add("sMonth", drEMP["iMonth"].ToString());
                                    tourstastics.Add("sYear", drEMP["iYear"].ToString());
                                    tourstastics.Add("EmployeeId", drEMP["EmployeeId"].ToString());

                                    // The leave and holiday lookups use today's date, while the
                                    // Sunday check and attendance lookup below use iDay, iMonth
                                    // and iYear from the row itself.
                                    string date = DateTime.Today.Day.ToString() + '-' + DateTime.Today.Month.ToString() + '-' + DateTime.Today.Year.ToString();
                                    Object OBJisLeave = SqlHelper.ExecuteScalar(connString, "EmployeeLeave_Details_Get_By_EmployeeId_V1", Convert.ToInt64(drEMP["EmployeeId"]), date);
                                    bool isLeave = OBJisLeave == System.DBNull.Value ? false : Convert.ToInt16(OBJisLeave) == 0 ? false : true;

                                    Object OBJisHoliday = SqlHelper.ExecuteScalar(connString, "Get_Holiday_Details_StateWise_By_EmployeeID_Date_Wise", Convert.ToInt64(drEMP["EmployeeId"]), DateTime.Today.Day, DateTime.Today.Month, DateTime.Today.Year);
                                    // On a holiday, the row's date decides between "WO" for Sunday
                                    // and "H" otherwise; a Sunday that is not a holiday falls
                                    // through to the leave and attendance checks. The DateTime
                                    // constructor throws for an impossible date, which ends in the
                                    // catch block.
                                    if (OBJisHoliday == System.DBNull.Value ? false : Convert.ToInt32(OBJisHoliday) > 0)
                                    {
                                        DateTime date1 = new DateTime(Convert.ToInt32(drEMP["iYear"].ToString()), Convert.ToInt32(drEMP["iMonth"].ToString()), Convert.ToInt32(drEMP["iDay"].ToString() ));
                                        if (date1.ToString("ddd") == "Sun")
                                        {
                                            tourstastics.Add("Attendance", "WO");
                                        }
                                        else
                                        {
                                            tourstastics.Add("Attendance", "H");
                                        }                                          
                                    }
                                    else if (isLeave)
                                    {
                                        // attendance is assigned only on the leave and attendance
                                        // paths. In the holiday branch it stays empty, so the
                                        // order figures there still come from the row.
                                        attendance = "L";
                                        tourstastics.Add("Attendance", attendance);
                                    }
                                    else
                                    {
                                        int Day = Convert.ToInt32(drEMP["iDay"].ToString());
                                        int Month = Convert.ToInt32(drEMP["iMonth"].ToString());
                                        int Year = Convert.ToInt32(drEMP["iYear"].ToString());
                                        Object objAttendance = null;
                                        // This path queries BM_Reports_Attendance_Statistics with
                                        // a 64-bit employee id, whereas the five-day method uses
                                        // RM_Reports_Attendance_Statistics with the id as text.
                                        // The scalar maps to "A" or "P" exactly as in the ten-day
                                        // method.
                                        objAttendance = SqlHelper.ExecuteScalar(connString, "BM_Reports_Attendance_Statistics", Day, Month, Year, Convert.ToInt64(drEMP["EmployeeId"].ToString()));
                                        attendance = Convert.ToString((objAttendance == System.DBNull.Value ? "A" : (objAttendance == null ? ("A") : (Convert.ToInt16(objAttendance.ToString()) == 0 ? "A" : "P"))));
                                        tourstastics.Add("Attendance", attendance);
                                    }

                                    // The name is read from the EmpName column but written under
                                    // the key EmployeeName, matching the key used by the ten-day
                                    // method.
                                    tourstastics.Add("EmployeeName", drEMP["EmpName"].ToString());
                                    tourstastics.Add("EmployeeCode", drEMP["EmployeeCode"].ToString());
                                    // Order figures are forced to "0" only when the entry is
                                    // marked "L"; otherwise empty or DBNull values become "0", as
                                    // in the other methods.
                                    tourstastics.Add("OrderCnt", (attendance == "L" ? "0" : (string.IsNullOrEmpty(Convert.ToString(drEMP["OrderCnt"])) ? "0" : Convert.ToString(drEMP["OrderCnt"]))));
                                    tourstastics.Add("OrderValue", (attendance == "L" ? "0" : (string.IsNullOrEmpty(Convert.ToString(drEMP["OrderValue"])) ? "0" : Convert.ToString(drEMP["OrderValue"]))));
                                    objTStasticsList.Add(tourstastics);
                                }
                                // The loop adds one entry per row, and this block is reached only
                                // when rows exist, so the success branch is taken here.
                                if (objTStasticsList.Count > 0)
                                {
                                    responsetourVisit = new Dictionary<string, Object>();
                                    responsetourVisit.Add("responseData", objTStasticsList);
                                    responsetourVisit.Add("Status", "success");
                                    objTourList.Add(responsetourVisit);
                                    responseData = serializer.Serialize(objTourList);
                                    responseData = responseData.Replace(@"\u0026", "&").Replace(@"\u003c", "<").Replace(@"\u003e", ">");
                                }
                                else
                                {
                                    responsetourVisit = new Dictionary<string, Object>();
                                    responsetourVisit.Add("Status", "error");
                                    responsetourVisit.Add("StatusMsg", "No Recored Found.");
                                    objTourList.Add(responsetourVisit);
                                    responseData = serializer.Serialize(objTourList);
                                    responseData = responseData.Replace(@"\u0026", "&").Replace(@"\u003c", "<").Replace(@"\u003e", ">");
                                }
                            }
                            else
                            {
                                // An empty result for today is reported through the catch block
                                // with the message "No Records Found."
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
            catch (Exception ex)
            {
                tour = new Dictionary<string, Object>();
                tour.Add("Status", "error");
                tour.Add("StatusMsg", ex.Message.ToString());
                objTStasticsList.Add(tour);
                responseData = serializer.Serialize(objTStasticsList);
            }
            return responseData.Replace(@"u0026", "&");
        }
    }
}
