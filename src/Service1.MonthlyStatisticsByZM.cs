/*
 * Builds month-long, day-by-day attendance and tour-visit reports for the employees under a
 * caller, and returns them as a JSON string. Both methods parse the JSON request into a DataSet
 * with a header table and an employee table. They check the session by comparing a value rebuilt
 * from the caller's login record with the supplied SessionId. Then, for each requested employee
 * found in a subordinate list from the database, they classify every day of the month and tally
 * the results. The first method queries visit counts before classifying each day; the second tests
 * holidays and leave first and queries visits only for the remaining days. Every failure is thrown
 * and turned into an error JSON array in the catch block.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Web.Script.Serialization;

namespace SynoLia
{
    public partial class Service1 : IService1
    {
        /// <summary>
        /// This mothod is use to Get Tour Visit Month wise information By ZM
        /// </summary>
        /// <param name="requestData"></param>
        /// <returns></returns>
        public string Get_Monthwise_TourVisit_Statistics_By_ZM(string requestData)
        {
            // Returns a JSON array holding one object. On success it carries responseData, a list
            // of per-employee month summaries, and Status "success"; otherwise it carries Status
            // "error" and a StatusMsg. For each matched employee, each day costs up to four
            // stored-procedure calls (visits, leave, holiday, attendance), so a 31-day month can
            // reach about 124 calls per employee.
            string returnValue = "";

            /*Geting Serialize Instance to serialize the object*/
            JavaScriptSerializer sr = new JavaScriptSerializer();

            // Declared outside the try so the catch can add its error entry to it; inside the loop
            // it is replaced for each employee and collects that employee's daily dictionaries.
            List<Dictionary<string, object>> rowsList = new List<Dictionary<string, object>>();
            // One dictionary per calendar day, created fresh on each pass of the day loop.
            Dictionary<string, object> DateWisedictionary;

            // Receives one summary dictionary per matched employee; whether it is empty decides
            // between the success response and the "No Recored Found." response.
            List<Dictionary<string, object>> MainrowsList = new List<Dictionary<string, object>>();
            Dictionary<string, Object> Maindictionary;
            // Wraps the outer response object so the serialized result is a JSON array, the same
            // shape the catch block produces.
            List<Dictionary<string, object>> Statusrow = new List<Dictionary<string, object>>();
           

            /*Exception Handle by try cache block*/
            try
            {
                // Per-employee summary: EmployeeId, EmployeeDetail, the day list under MonthWise
                // and five totals.
                Dictionary<string, object> Finaldictionary;
                /*Convert JSON string to Dataset */
                DataSet ds = Helper.convertJsonStringToDataSet(requestData);

                // Tables[0] is the request header. An empty header throws the raw request text as
                // the exception message, so the client gets its own input back in StatusMsg.
                if (ds.Tables[0].Rows.Count > 0)    /*This If condition use to All Request header qualifier is come with Request information*/
                {
                    DataTable dt_rowRequestHeader = ds.Tables[0];
                    // The request must carry at least two tables; reading Tables[1] on a one-table
                    // DataSet throws IndexOutOfRangeException, which the catch reports as an
                    // error.
                    DataTable dt_row = ds.Tables[1];

                    // Columns are checked for presence only, in this order, so the first missing
                    // one is the message returned.
                    if (!dt_rowRequestHeader.Columns.Contains("EmployeeId"))
                    {
                        throw new Exception("EmployeeId Missing");
                    }

                    if (!dt_rowRequestHeader.Columns.Contains("SessionID"))
                    {
                        throw new Exception("SessionId Missing");
                    }
                    if (!dt_rowRequestHeader.Columns.Contains("DeviceID"))
                    {
                        throw new Exception("DeviceID Missing");
                    }

                    if (!dt_rowRequestHeader.Columns.Contains("Month"))
                    {
                        throw new Exception("Month Missing");
                    }

                    if (!dt_rowRequestHeader.Columns.Contains("Year"))
                    {
                        throw new Exception("Year Missing");
                    }


                    // Rows of the second table name the employees whose reports are requested.
                    if (!dt_row.Columns.Contains("EmployeeId"))
                    {
                        throw new Exception("EmployeeId Missing");
                    }
                    
                    // Only the first header row is read; any further header rows are ignored.
                    string EmployeeId = Convert.ToString(dt_rowRequestHeader.Rows[0]["EmployeeId"]);
                    string SessionId = Convert.ToString(dt_rowRequestHeader.Rows[0]["SessionId"]);
                    // Month and Year feed DateTime.DaysInMonth below, so a month outside 1 to 12
                    // throws ArgumentOutOfRangeException there and ends in an error response.
                    int iMonth = Convert.ToInt32(dt_rowRequestHeader.Rows[0]["Month"]);
                    int iYear = Convert.ToInt32(dt_rowRequestHeader.Rows[0]["Year"]);

                    string[] paramArr = { "@EmployeeId" };
                    object[] objParam = { EmployeeId };
                    /*Variable Use to Collect all sql parameters */
                    List<SqlParameter> sqlParameters = new List<SqlParameter>();
                    sqlParameters = SqlHelper.Set_SQL_Parameters(paramArr, objParam);
                    // Fetches the caller's login record; the scalar is split on '|' below and its
                    // two parts rebuild the session value.
                    object Session_Id = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", sqlParameters.ToArray());
                    // A null result skips to the "Invalid SessionId" error.
                    if (Session_Id != null)
                    {
                        // A result with fewer than two '|'-separated parts makes arr[1] throw
                        // IndexOutOfRangeException, which surfaces as an error response.
                        string[] arr = Convert.ToString(Session_Id).Split('|');
                        // The session passes only when the helper's output equals SessionId
                        // exactly (ordinal, case-sensitive); otherwise the else branch throws "No
                        // Records Found.".
                        if (Helper.Generate_N_Validate_Session(arr[0], arr[1]) == SessionId)
                        {
                            // For every requested row, the caller's subordinate list is fetched
                            // again and scanned. A requested id missing from that list is skipped
                            // without any message, and an id repeated in the request produces a
                            // repeated summary.
                            foreach (DataRow dtRowInner in dt_row.Rows)
                            {
                                foreach (DataRow CheckEmpRow in SqlHelper.ExecuteDataset(connString, "BusinessManager_List_Get_by_Parent_EmployeeId_N_Headquater", Convert.ToInt64(EmployeeId)).Tables[0].Rows)
                                {
                                    int daysInMonth =0;
                                    // Ids are compared as text, so both sides must render
                                    // identically; 42 and "42" match, but "042" and "42" do not.
                                    if (dtRowInner["EmployeeId"].ToString() == CheckEmpRow["EmployeeId"].ToString())
                                    {
                                        string employeeId = dtRowInner["EmployeeId"].ToString();
                                        Finaldictionary = new Dictionary<string, object>();
                                        // A new list per employee, so each summary owns its own
                                        // day entries.
                                        rowsList = new List<Dictionary<string, object>>();
                                        Finaldictionary.Add("EmployeeId", CheckEmpRow["EmployeeId"].ToString());
                                        Finaldictionary.Add("EmployeeDetail", CheckEmpRow["EmployeeDetail"].ToString());

                                        // For example, month 2 of a leap year gives 29 passes of
                                        // the day loop and month 4 gives 30.
                                        daysInMonth = DateTime.DaysInMonth(iYear, iMonth);
                                        
                                        // Each day adds to at most one of these counters; a day
                                        // with no visit row adds to none, so the totals need not
                                        // sum to daysInMonth.
                                        int Lcount = 0;
                                        int WOCount = 0;
                                        int Absent = 0;
                                        int prcount = 0;
                                        int HoliDayCount = 0;
                                        // Day numbers run from 1 to daysInMonth inclusive.
                                        for (int i=1;i<= daysInMonth;i++)
                                        {
                                            DateWisedictionary = new Dictionary<string, object>();
                                            /*Variable Use to Collect all sql parameters */
                                            string[] paramArr1 = { "@EmployeeId","@Day", "@Month", "@Year" };
                                            // Convert.ToInt64 throws FormatException on a
                                            // non-numeric id, which ends the whole request with an
                                            // error.
                                            object[] objParam1 = { Convert.ToInt64(employeeId), i, iMonth, iYear };
                                            sqlParameters = new List<SqlParameter>();
                                            sqlParameters = SqlHelper.Set_SQL_Parameters(paramArr1, objParam1);
                                            // One visit-count query per day.
                                            DataSet ds1 = SqlHelper.ExecuteDataset(connString, CommandType.StoredProcedure, "TourVisitEmployeeBusinessPartnerCount_Monthwise", sqlParameters.ToArray());
                                            // If the procedure returns no table or no rows, the
                                            // day dictionary stays empty but is still appended, so
                                            // the day list keeps one entry per day, some of them
                                            // empty objects.
                                            if(ds1.Tables.Count>0)
                                            {
                                                if (ds1.Tables[0].Rows.Count > 0)
                                                {
                                                    // Each row adds the same fixed keys. A second row
                                                    // for the same day would repeat a key and
                                                    // Dictionary.Add would throw ArgumentException,
                                                    // ending the request in the catch, so one row per
                                                    // day is expected.
                                                    foreach (DataRow dataRow in ds1.Tables[0].Rows)
                                                    {
                                                        string Attendance = "";
                                                        // Day, month, year and RowNumber come from the
                                                        // returned row, not from the loop counter.
                                                        DateWisedictionary.Add("RowNumber", dataRow["Rownumber"].ToString());
                                                        DateWisedictionary.Add("TotalBP", dataRow["TotalBP"].ToString());
                                                        DateWisedictionary.Add("VisitBP", dataRow["VisitBP"].ToString());
                                                        DateWisedictionary.Add("sDay", dataRow["iDay"].ToString());
                                                        DateWisedictionary.Add("sMonth", dataRow["iMonth"].ToString());
                                                        DateWisedictionary.Add("sYear", dataRow["iYear"].ToString());
                                                        DateWisedictionary.Add("EmployeeId", dataRow["EmployeeId"].ToString());
                                                        // Pads day and month to two digits: day 5 becomes
                                                        // "05" while month 11 stays "11", so fullMonth reads
                                                        // "05-11-" followed by the year, the day-month-year
                                                        // text the leave procedure receives.
                                                        string Date = dataRow["iDay"].ToString().Length == 1 ? "0" + dataRow["iDay"].ToString() : dataRow["iDay"].ToString();
                                                        string Month = dataRow["iMonth"].ToString().Length == 1 ? "0" + dataRow["iMonth"].ToString() : dataRow["iMonth"].ToString();
                                                        string fullMonth = Date+"-"+ Month + "-"+ dataRow["iYear"].ToString();
                                                        object EmployeeLeave = SqlHelper.ExecuteScalar(connString, "EmployeeLeave_Details_Get_By_EmployeeId_V1", new object[] { Convert.ToInt64(dataRow["EmployeeId"]) ,fullMonth});
                                                        // True only for a non-DBNull, nonzero result; a null
                                                        // converts to 0 through Convert.ToInt16, so null
                                                        // also yields false.
                                                        bool LeaveCheck = EmployeeLeave != DBNull.Value && Convert.ToInt16(EmployeeLeave) != 0 ? true : false; 
                                                        
                                                        
                                                        // The holiday lookup receives the padded day and
                                                        // month strings and the year as text.
                                                        object erHoliDay = SqlHelper.ExecuteScalar(connString, "Get_Holiday_Details_StateWise_By_EmployeeID_Date_Wise", new object[] { Convert.ToInt64(dataRow["EmployeeId"]), Date, Month, dataRow["iYear"].ToString() });
                                                        // Holidays are tested before leave, so a holiday
                                                        // that is also a leave day counts as a holiday.
                                                        // DBNull or a count of zero means no holiday.
                                                        if (erHoliDay != DBNull.Value ? Convert.ToInt32(erHoliDay) > 0 : false)
                                                        {
                                                            DateTime selectedDate = new DateTime(Convert.ToInt32(dataRow["iYear"].ToString()), Convert.ToInt32(Month), Convert.ToInt32(Date));
                                                            // The "ddd" format gives the culture's abbreviated
                                                            // day name, so this matches Sunday only where that
                                                            // abbreviation is "Sun". A holiday on a Sunday is
                                                            // tallied as a week off, not a holiday.
                                                            if (selectedDate.ToString("ddd")== "Sun")
                                                            {
                                                                WOCount++;
                                                                DateWisedictionary.Add("Attendance", "WO");
                                                            }
                                                            else
                                                            {
                                                                DateWisedictionary.Add("Attendance", "H");
                                                                HoliDayCount++;
                                                            }
                                                        }
                                                        else if (LeaveCheck)
                                                        {
                                                            // Leave is marked only when the day is not a
                                                            // holiday.
                                                            DateWisedictionary.Add("Attendance", "L");
                                                            Lcount++;
                                                        }
                                                        else
                                                        {
                                                            // Neither holiday nor leave: Sundays become week
                                                            // offs and other days ask the attendance procedure.
                                                            object attendance = null;
                                                            int day = Convert.ToInt32(dataRow["iDay"]);
                                                            int month = Convert.ToInt32(dataRow["iMonth"]);
                                                            int year = Convert.ToInt32(dataRow["iYear"]);
                                                            // Rebuilt from the row's own values; a day outside
                                                            // the month throws ArgumentOutOfRangeException.
                                                            DateTime selectedDate = new DateTime(year, month, day);                                                            
                                                            // A Sunday here is marked "WO" without calling the
                                                            // attendance procedure.
                                                            if (selectedDate.ToString("ddd") == "Sun")
                                                            {
                                                                Attendance = "WO";
                                                                WOCount++;
                                                            }
                                                            else
                                                            {
                                                                // The attendance procedure takes day, month, year
                                                                // and employee id, in that order.
                                                                attendance = SqlHelper.ExecuteScalar(connString, "BM_Reports_Attendance_Statistics", new object[] { day, month, year, Convert.ToInt64(dataRow["EmployeeId"].ToString()) });
                                                                // DBNull or null gives "A"; otherwise the value is
                                                                // parsed as Int16, where 0 gives "A" and any other
                                                                // number gives "P". For example "3" gives "P" and
                                                                // "0" gives "A"; non-integer text throws
                                                                // FormatException.
                                                                Attendance = Convert.ToString(attendance == DBNull.Value ? "A" : attendance == null ? "A" : Convert.ToInt16(attendance.ToString()) == 0 ? "A" : "P");
                                                                // Only "A" and "P" are tallied here; week offs were
                                                                // counted above.
                                                                if (Attendance == "A")
                                                                {
                                                                    Absent++;
                                                                }
                                                                else if (Attendance == "P")
                                                                {
                                                                    prcount++;
                                                                }
                                                            }
                                                            
                                                            DateWisedictionary.Add("Attendance", Attendance);
                                                        }
                                                        // Order count and value are copied as text;
                                                        // Convert.ToString turns DBNull into an empty
                                                        // string, which, like null, is written as "0".
                                                        DateWisedictionary.Add("OrderCnt", Attendance == "L" ? "0" : string.IsNullOrEmpty(Convert.ToString(dataRow["OrderCnt"])) ? "0" : Convert.ToString(dataRow["OrderCnt"]));
                                                        DateWisedictionary.Add("OrderValue", Attendance == "L" ? "0" : string.IsNullOrEmpty(Convert.ToString(dataRow["OrderValue"])) ? "0" : Convert.ToString(dataRow["OrderValue"]));
                                                    }
                                                }
                                            }
                                            // Appended whether or not the visit query returned a
                                            // row.
                                            rowsList.Add(DateWisedictionary);
                                        }
                                        // Keeps the absent total at zero or above before it is
                                        // written.
                                        Absent = Absent > 0 ? Absent : 0;
                                        Finaldictionary.Add("MonthWise", rowsList);
                                        // Totals are written as strings; a zero count is written
                                        // "0". For example, four unmarked Sundays give
                                        // TotalWeekOff "4".
                                        Finaldictionary.Add("TotalAbsent", Absent.ToString() == "" || Absent.ToString() == "0" ? "0" : Absent.ToString());
                                        Finaldictionary.Add("TotalPresent", prcount.ToString() == "" || prcount.ToString() == "0" ? "0" : prcount.ToString());
                                        Finaldictionary.Add("TotalWeekOff", WOCount.ToString() == "" || WOCount.ToString() == "0" ? "0" : WOCount.ToString());
                                        Finaldictionary.Add("TotalLeave", Lcount.ToString() == "" || Lcount.ToString() == "0" ? "0" : Lcount.ToString());
                                        Finaldictionary.Add("TotalHoliday", HoliDayCount.ToString() == "" || HoliDayCount.ToString() == "0" ? "0" : HoliDayCount.ToString());
                                        
                                        // The summary is added only for an id that matched the
                                        // subordinate list.
                                        MainrowsList.Add(Finaldictionary);
                                    }
                                }
                            }
                            // Success requires at least one matched employee; a valid session with
                            // no matches falls to the error object below instead of throwing.
                            if (MainrowsList.Count > 0)
                            {
                                Maindictionary = new Dictionary<string, object>();
                                Maindictionary.Add("responseData", MainrowsList);
                                Maindictionary.Add("Status", "success");
                                Statusrow.Add(Maindictionary);
                                returnValue = sr.Serialize(Statusrow);
                                returnValue = returnValue.Replace("\\u0026", "&").Replace("\\u003c", "<").Replace("\\u003e", ">");
                            }
                            else
                            {
                                Maindictionary = new Dictionary<string, object>();
                                Maindictionary.Add("Status", "error");
                                // Returned as a normal response rather than an exception, but in
                                // the same Status and StatusMsg shape as the catch output.
                                Maindictionary.Add("StatusMsg", "No Recored Found.");

                                Statusrow.Add(Maindictionary);

                                returnValue = sr.Serialize(Statusrow);
                                returnValue = returnValue.Replace("\\u0026", "&").Replace("\\u003c", "<").Replace("\\u003e", ">");
                            }
                        }
                        else
                        {
                            // Reached when the rebuilt session value differs from the supplied
                            // SessionId.
                            throw new Exception("No Records Found.");
                        }
                    }
                    else
                    {
                        // Reached when the login lookup returns null.
                        throw new Exception("Invalid SessionId or SessionId is not valid.");
                    }
                }
                else
                {
                    // The message is the whole request text, echoed back in StatusMsg.
                    throw new Exception(requestData);
                }
            }
            catch (Exception ex)
            {

                // Any exception above, including the validation throws, becomes a Status "error"
                // entry carrying ex.Message, serialized as an array.
                DateWisedictionary = new Dictionary<string, object>();
                DateWisedictionary.Add("Status", "error");
                DateWisedictionary.Add("StatusMsg", ex.Message.ToString());
                rowsList.Add(DateWisedictionary);
                returnValue = sr.Serialize(rowsList);
            }
            // This last replacement runs on every return path, including the catch path, which
            // skipped the three-way replacement used on the success and no-match paths.
            return returnValue.Replace("u0026", "&");
        }

        /// <summary>
        /// This mothod is use to Get Tour Visit Month wise information By ZMRM which also include Zonal Manger Field Work
        /// </summary>
        /// <param name="requestData"></param>
        /// <returns></returns>
        public string Get_Monthwise_TourVisit_Statistics_By_ZMRM(string requestData)
        {
            // Same request contract, session check and response shape as the ZM method, but the
            // subordinate list comes from a different procedure and each day is classified before
            // visits are queried. Holiday and leave days never call the visit procedure, and every
            // day entry carries the full key set, with zeros where no visit data applies.
            string returnValue = "";

            /*Geting Serialize Instance to serialize the object*/
            JavaScriptSerializer sr = new JavaScriptSerializer();

            // Declared outside the try so the catch can reuse it; replaced per employee inside the
            // loop.
            List<Dictionary<string, object>> rowsList = new List<Dictionary<string, object>>();
            Dictionary<string, object> DateWisedictionary;

            // One summary per matched employee; its count chooses the success or no-match
            // response.
            List<Dictionary<string, object>> MainrowsList = new List<Dictionary<string, object>>();
            Dictionary<string, Object> Maindictionary;
            List<Dictionary<string, object>> Statusrow = new List<Dictionary<string, object>>();

            /*Exception Handle by try cache block*/
            try
            {
                Dictionary<string, object> Finaldictionary;
                /*Convert JSON string to Dataset */
                DataSet ds = Helper.convertJsonStringToDataSet(requestData);

                // An empty header table throws the raw request text, which comes back as
                // StatusMsg.
                if (ds.Tables[0].Rows.Count > 0)    /*This If condition use to All Request header qualifier is come with Request information*/
                {
                    DataTable dt_rowRequestHeader = ds.Tables[0];
                    // Requires a second table; a one-table request throws IndexOutOfRangeException
                    // into the catch.
                    DataTable dt_row = ds.Tables[1];

                    // Presence-only checks, in order, each with its own message.
                    if (!dt_rowRequestHeader.Columns.Contains("EmployeeId"))
                    {
                        throw new Exception("EmployeeId Missing");
                    }

                    if (!dt_rowRequestHeader.Columns.Contains("SessionID"))
                    {
                        throw new Exception("SessionId Missing");
                    }
                    if (!dt_rowRequestHeader.Columns.Contains("DeviceID"))
                    {
                        throw new Exception("DeviceID Missing");
                    }

                    if (!dt_rowRequestHeader.Columns.Contains("Month"))
                    {
                        throw new Exception("Month Missing");
                    }

                    if (!dt_rowRequestHeader.Columns.Contains("Year"))
                    {
                        throw new Exception("Year Missing");
                    }


                    if (!dt_row.Columns.Contains("EmployeeId"))
                    {
                        throw new Exception("EmployeeId Missing");
                    }

                    // Only the first header row is read.
                    string EmployeeId = Convert.ToString(dt_rowRequestHeader.Rows[0]["EmployeeId"]);
                    string SessionId = Convert.ToString(dt_rowRequestHeader.Rows[0]["SessionId"]);
                    // A month outside 1 to 12 makes DaysInMonth throw below.
                    int iMonth = Convert.ToInt32(dt_rowRequestHeader.Rows[0]["Month"]);
                    int iYear = Convert.ToInt32(dt_rowRequestHeader.Rows[0]["Year"]);

                    string[] paramArr = { "@EmployeeId" };
                    object[] objParam = { EmployeeId };
                    /*Variable Use to Collect all sql parameters */
                    List<SqlParameter> sqlParameters = new List<SqlParameter>();
                    sqlParameters = SqlHelper.Set_SQL_Parameters(paramArr, objParam);
                    // Same login lookup as the ZM method; the scalar must hold two '|'-separated
                    // parts.
                    object Session_Id = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", sqlParameters.ToArray());
                    if (Session_Id != null)
                    {
                        string[] arr = Convert.ToString(Session_Id).Split('|');
                        // An exact ordinal match is required; a mismatch reaches the "No Records
                        // Found." throw.
                        if (Helper.Generate_N_Validate_Session(arr[0], arr[1]) == SessionId)
                        {
                            // The subordinate list is fetched again for every requested row; only
                            // ids present in it produce a summary, and a repeated id produces a
                            // repeated summary.
                            foreach (DataRow dtRowInner in dt_row.Rows)
                            {
                                foreach (DataRow CheckEmpRow in SqlHelper.ExecuteDataset(connString, "EmployeeMaster_Get_By_ParentEployeeID", Convert.ToInt64(EmployeeId)).Tables[0].Rows)
                                {
                                    int daysInMonth = 0;
                                    // Ids are compared as their string forms.
                                    if (dtRowInner["EmployeeId"].ToString() == CheckEmpRow["EmployeeId"].ToString())
                                    {
                                        string employeeId = dtRowInner["EmployeeId"].ToString();
                                        Finaldictionary = new Dictionary<string, object>();
                                        rowsList = new List<Dictionary<string, object>>();
                                        Finaldictionary.Add("EmployeeId", CheckEmpRow["EmployeeId"].ToString());
                                        Finaldictionary.Add("EmployeeDetail", CheckEmpRow["EmployeeDetail"].ToString());

                                        // For example, month 4 gives 30 passes of the day loop.
                                        daysInMonth = DateTime.DaysInMonth(iYear, iMonth);
                                        int Lcount = 0;
                                        int WOCount = 0;
                                        int Absent = 0;
                                        int prcount = 0;
                                        int HoliDayCount = 0;
                                        // Each pass adds exactly one dictionary and raises exactly
                                        // one counter, provided the visit query returns at most
                                        // one row.
                                        for (int i = 1; i <= daysInMonth; i++)
                                        {
                                            string Attendance = "";
                                            // Padding comes from the loop counter and the header
                                            // month, not from a database row: day 9 of month 12
                                            // gives "09", "12" and "09-12-" followed by the year.
                                            string Date = i.ToString().Length == 1 ? "0" + i.ToString() : i.ToString();
                                            string Month = iMonth.ToString().Length == 1 ? "0" + iMonth.ToString() : iMonth.ToString();
                                            string fullMonth = Date + "-" + Month + "-" + iYear.ToString();
                                            DateWisedictionary = new Dictionary<string, object>();

                                            // The leave lookup runs for every day, before the
                                            // holiday test decides which branch applies.
                                            object EmployeeLeave = SqlHelper.ExecuteScalar(connString, "EmployeeLeave_Details_Get_By_EmployeeId_V1", new object[] { Convert.ToInt64(employeeId), fullMonth });
                                            bool LeaveCheck = EmployeeLeave != DBNull.Value && Convert.ToInt16(EmployeeLeave) != 0 ? true : false;

                                            object erHoliDay = SqlHelper.ExecuteScalar(connString, "Get_Holiday_Details_StateWise_By_EmployeeID_Date_Wise", new object[] { Convert.ToInt64(employeeId), Date, Month, iYear.ToString() });
                                            // A holiday takes precedence over leave, as in the ZM
                                            // method.
                                            if (erHoliDay != DBNull.Value ? Convert.ToInt32(erHoliDay) > 0 : false)
                                            {
                                                DateTime selectedDate = new DateTime(iYear, Convert.ToInt32(Month), Convert.ToInt32(Date));
                                                // Depends on the culture's abbreviation of Sunday
                                                // being "Sun"; a Sunday holiday counts as a week
                                                // off.
                                                if (selectedDate.ToString("ddd") == "Sun")
                                                {
                                                    WOCount++;
                                                    // Entries built without a visit row use the loop day
                                                    // for RowNumber and sDay and zero for every count,
                                                    // so clients see the same keys each day.
                                                    DateWisedictionary.Add("RowNumber", i.ToString());
                                                    DateWisedictionary.Add("TotalBP", "0");
                                                    DateWisedictionary.Add("VisitBP", "0");
                                                    DateWisedictionary.Add("sDay", i.ToString());
                                                    DateWisedictionary.Add("sMonth", iMonth.ToString());
                                                    DateWisedictionary.Add("sYear", iYear.ToString());
                                                    DateWisedictionary.Add("EmployeeId", employeeId);
                                                    DateWisedictionary.Add("Attendance", "WO");
                                                    
                                                    DateWisedictionary.Add("OrderCnt", "0");
                                                    DateWisedictionary.Add("OrderValue", "0");
                                                }
                                                else
                                                {
                                                    DateWisedictionary.Add("RowNumber", i.ToString());
                                                    DateWisedictionary.Add("TotalBP", "0");
                                                    DateWisedictionary.Add("VisitBP", "0");
                                                    DateWisedictionary.Add("sDay", i.ToString());
                                                    DateWisedictionary.Add("sMonth", iMonth.ToString());
                                                    DateWisedictionary.Add("sYear", iYear.ToString());
                                                    DateWisedictionary.Add("EmployeeId", employeeId);
                                                    DateWisedictionary.Add("Attendance", "H");
                                                    DateWisedictionary.Add("OrderCnt", "0");
                                                    DateWisedictionary.Add("OrderValue", "0");
                                                    HoliDayCount++;
                                                }
                                            }
                                            else if (LeaveCheck)
                                            {
                                                // A leave day gets a zeroed entry and no visit or
                                                // attendance lookup.
                                                DateWisedictionary.Add("RowNumber", i.ToString());
                                                DateWisedictionary.Add("TotalBP", "0");
                                                DateWisedictionary.Add("VisitBP", "0");
                                                DateWisedictionary.Add("sDay", i.ToString());
                                                DateWisedictionary.Add("sMonth", iMonth.ToString());
                                                DateWisedictionary.Add("sYear", iYear.ToString());
                                                DateWisedictionary.Add("EmployeeId", employeeId);
                                                DateWisedictionary.Add("Attendance", "L");
                                                DateWisedictionary.Add("OrderCnt", "0");
                                                DateWisedictionary.Add("OrderValue", "0");
                                                Lcount++;
                                            }
                                            else
                                            {
                                                /*Variable Use to Collect all sql parameters */
                                                string[] paramArr1 = { "@EmployeeId", "@Day", "@Month", "@Year" };
                                                // Only days that are neither holiday nor leave reach
                                                // the visit procedure, with the same four parameters
                                                // as in the ZM method.
                                                object[] objParam1 = { Convert.ToInt64(employeeId), i, iMonth, iYear };
                                                sqlParameters = new List<SqlParameter>();
                                                sqlParameters = SqlHelper.Set_SQL_Parameters(paramArr1, objParam1);
                                                DataSet ds1 = SqlHelper.ExecuteDataset(connString, CommandType.StoredProcedure, "TourVisitEmployeeBusinessPartnerCount_1Days_JoinFieldWork_By_RM", sqlParameters.ToArray());
                                                // With no table or no rows, the day falls to the
                                                // Sunday or absent branch below instead of staying
                                                // empty.
                                                if (ds1.Tables.Count > 0 && ds1.Tables[0].Rows.Count > 0)
                                                {
                                                    // A second row for one day would repeat a key and
                                                    // make Dictionary.Add throw, ending the request in
                                                    // the catch.
                                                    foreach (DataRow dataRow in ds1.Tables[0].Rows)
                                                    {
                                                        DateWisedictionary.Add("RowNumber", dataRow["Rownumber"].ToString());
                                                        DateWisedictionary.Add("TotalBP", dataRow["TotalBP"].ToString());
                                                        DateWisedictionary.Add("VisitBP", dataRow["VisitBP"].ToString());
                                                        DateWisedictionary.Add("sDay", dataRow["iDay"].ToString());
                                                        DateWisedictionary.Add("sMonth", dataRow["iMonth"].ToString());
                                                        DateWisedictionary.Add("sYear", dataRow["iYear"].ToString());
                                                        DateWisedictionary.Add("EmployeeId", dataRow["EmployeeId"].ToString());
                                                        // This branch has no Sunday test, so a Sunday with a
                                                        // visit row is scored "A" or "P" by the attendance
                                                        // procedure rather than "WO".
                                                        object attendance = SqlHelper.ExecuteScalar(connString, "BM_Reports_Attendance_Statistics", new object[] { i, iMonth, iYear, Convert.ToInt64(employeeId) });
                                                        // DBNull or null gives "A"; a value parsing to Int16
                                                        // zero gives "A"; any other number gives "P".
                                                        Attendance = Convert.ToString(attendance == DBNull.Value ? "A" : attendance == null ? "A" : Convert.ToInt16(attendance.ToString()) == 0 ? "A" : "P");
                                                        if (Attendance == "A")
                                                        {
                                                            Absent++;
                                                        }
                                                        else if (Attendance == "P")
                                                        {
                                                            prcount++;
                                                        }
                                                        DateWisedictionary.Add("Attendance", Attendance);
                                                        // An empty or DBNull order count or value is written
                                                        // as "0".
                                                        DateWisedictionary.Add("OrderCnt", Attendance == "L" ? "0" : string.IsNullOrEmpty(Convert.ToString(dataRow["OrderCnt"])) ? "0" : Convert.ToString(dataRow["OrderCnt"]));
                                                        DateWisedictionary.Add("OrderValue", Attendance == "L" ? "0" : string.IsNullOrEmpty(Convert.ToString(dataRow["OrderValue"])) ? "0" : Convert.ToString(dataRow["OrderValue"]));
                                                    }
                                                }
                                                else
                                                {
                                                    // No visit row: a Sunday becomes "WO" and any other
                                                    // day becomes "A" without asking the attendance
                                                    // procedure.
                                                    DateTime selectedDate = new DateTime(iYear, Convert.ToInt32(Month), Convert.ToInt32(Date));
                                                    if (selectedDate.ToString("ddd") == "Sun")
                                                    {
                                                        WOCount++;
                                                        DateWisedictionary.Add("RowNumber", i.ToString());
                                                        DateWisedictionary.Add("TotalBP", "0");
                                                        DateWisedictionary.Add("VisitBP", "0");
                                                        DateWisedictionary.Add("sDay", i.ToString());
                                                        DateWisedictionary.Add("sMonth", iMonth.ToString());
                                                        DateWisedictionary.Add("sYear", iYear.ToString());
                                                        DateWisedictionary.Add("EmployeeId", employeeId);
                                                        DateWisedictionary.Add("Attendance", "WO");
                                                        DateWisedictionary.Add("OrderCnt", "0");
                                                        DateWisedictionary.Add("OrderValue", "0");
                                                    }
                                                    else
                                                    {
                                                        DateWisedictionary.Add("RowNumber", i.ToString());
                                                        DateWisedictionary.Add("TotalBP", "0");
                                                        DateWisedictionary.Add("VisitBP", "0");
                                                        DateWisedictionary.Add("sDay", i.ToString());
                                                        DateWisedictionary.Add("sMonth", iMonth.ToString());
                                                        DateWisedictionary.Add("sYear", iYear.ToString());
                                                        DateWisedictionary.Add("EmployeeId", employeeId);
                                                        DateWisedictionary.Add("Attendance", "A");
                                                        DateWisedictionary.Add("OrderCnt", "0");
                                                        DateWisedictionary.Add("OrderValue", "0");
                                                        Absent++;
                                                    }
                                                }
                                            }
                                            // Every day gets one fully populated entry.
                                            rowsList.Add(DateWisedictionary);
                                        }
                                        // For example, a 30-day month with 4 Sundays without
                                        // visits, 1 holiday, 2 leave days, 20 visit days scored
                                        // "P" and 3 weekdays without visits gives TotalWeekOff 4,
                                        // TotalHoliday 1, TotalLeave 2, TotalPresent 20 and
                                        // TotalAbsent 3, summing to 30.
                                        Absent = Absent > 0 ? Absent : 0;
                                        Finaldictionary.Add("MonthWise", rowsList);
                                        Finaldictionary.Add("TotalAbsent", Absent.ToString() == "" || Absent.ToString() == "0" ? "0" : Absent.ToString());
                                        Finaldictionary.Add("TotalPresent", prcount.ToString() == "" || prcount.ToString() == "0" ? "0" : prcount.ToString());
                                        Finaldictionary.Add("TotalWeekOff", WOCount.ToString() == "" || WOCount.ToString() == "0" ? "0" : WOCount.ToString());
                                        Finaldictionary.Add("TotalLeave", Lcount.ToString() == "" || Lcount.ToString() == "0" ? "0" : Lcount.ToString());
                                        Finaldictionary.Add("TotalHoliday", HoliDayCount.ToString() == "" || HoliDayCount.ToString() == "0" ? "0" : HoliDayCount.ToString());
                                        
                                        // Added only for a requested id found in the subordinate
                                        // list.
                                        MainrowsList.Add(Finaldictionary);
                                    }
                                }
                            }
                            // Success needs at least one matched employee; otherwise a Status
                            // "error" object is returned without an exception.
                            if (MainrowsList.Count > 0)
                            {
                                Maindictionary = new Dictionary<string, object>();
                                Maindictionary.Add("responseData", MainrowsList);
                                Maindictionary.Add("Status", "success");
                                Statusrow.Add(Maindictionary);
                                returnValue = sr.Serialize(Statusrow);
                                returnValue = returnValue.Replace("\\u0026", "&").Replace("\\u003c", "<").Replace("\\u003e", ">");
                            }
                            else
                            {
                                Maindictionary = new Dictionary<string, object>();
                                Maindictionary.Add("Status", "error");
                                Maindictionary.Add("StatusMsg", "No Recored Found.");

                                Statusrow.Add(Maindictionary);

                                returnValue = sr.Serialize(Statusrow);
                                returnValue = returnValue.Replace("\\u0026", "&").Replace("\\u003c", "<").Replace("\\u003e", ">");
                            }
                        }
                        else
                        {
                            // Reached when the rebuilt session value does not equal SessionId.
                            throw new Exception("No Records Found.");
                        }
                    }
                    else
                    {
                        // Reached when the login lookup returns null.
                        throw new Exception("Invalid SessionId or SessionId is not valid.");
                    }
                }
                else
                {
                    // Echoes the raw request text as the error message.
                    throw new Exception(requestData);
                }
            }
            catch (Exception ex)
            {
                // Turns any thrown exception into a Status "error" entry with ex.Message,
                // serialized as an array.
                DateWisedictionary = new Dictionary<string, object>();
                DateWisedictionary.Add("Status", "error");
                DateWisedictionary.Add("StatusMsg", ex.Message.ToString());
                rowsList.Add(DateWisedictionary);
                returnValue = sr.Serialize(rowsList);
            }
            // Runs on every return path, including the catch output.
            return returnValue.Replace("u0026", "&");
        }
    }
}
