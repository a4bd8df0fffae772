/*
 * Produces daily, five-day and monthly tour-visit and attendance statistics as JSON for the
 * partial Service1 class. Each operation takes a JSON request string and follows the same path:
 * Helper.convertJsonStringToDataSet turns the request into a DataSet, the required columns are
 * checked, and the caller's SessionId is compared with a value derived from the stored login
 * record before any report query runs. Each day's row then gets an attendance code in a fixed
 * order of precedence: holiday first (WO on Sunday, otherwise H), then leave (L), then a per-day
 * attendance count (P or A). Success is returned as a one-element array holding responseData and
 * Status, and any exception becomes an array holding Status error and the exception message.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Security;
using System.ServiceModel.Web;
using System.Web;
using System.Web.Script.Serialization;

namespace SynoLia
{
    /// <summary>
    /// Service1
    /// </summary>
    public partial class Service1 : IService1
    {
        /// <summary>
        /// Get_1_Days_TourVisit_Statistics_By_NSM_4
        /// </summary>
        /// <param name="requestData"></param>
        /// <returns></returns>
        public string Get_1_Days_TourVisit_Statistics_By_NSM_4_BM(string requestData)
        {
            // responseData starts empty and is overwritten on every path that reaches the return,
            // either by the success or no-row serialization or by the catch block.
            string responseData = "";
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            // Rows collects one dictionary per report row. The catch block also appends its error
            // object here, so the error response is this list serialized directly rather than the
            // wrapped form.
            List<Dictionary<string, object>> Rows = new List<Dictionary<string, object>>();
            Dictionary<string, object> newRow;
            // TableList123 holds exactly one wrapper dictionary on the success and no-row paths,
            // so the client receives a JSON array containing one object there.
            List<Dictionary<string, object>> TableList123 = new List<Dictionary<string, object>>();

            try
            {
                // Only the first table is read for parameters, and only its first row. An empty
                // first table goes to the else branch, which throws with the raw request text as
                // the message.
                DataSet Data = Helper.convertJsonStringToDataSet(requestData);
                if (Data.Tables[0].Rows.Count > 0)
                {
                    //Check Parameter
                    DataTable dtFProduct = Data.Tables[0];
                    // Columns are checked before any value is read, so a missing column produces a
                    // named error message instead of an exception from the row indexer. DeviceID
                    // is required but is not read afterwards in this method.
                    if (!dtFProduct.Columns.Contains("EmployeeId"))
                    {
                        throw (new Exception("EmployeeId Missing"));
                    }
                    if (!dtFProduct.Columns.Contains("SessionID"))
                    {
                        throw (new Exception("SessionId Missing"));
                    }
                    if (!dtFProduct.Columns.Contains("DeviceID"))
                    {
                        throw (new Exception("DeviceID Missing"));
                    }

                    // SessionId is read although the check above used SessionID. DataRow name
                    // lookups fall back to a case-insensitive match, so both spellings reach the
                    // same column.
                    string EmployeeId = Convert.ToString(dtFProduct.Rows[0]["EmployeeId"]);
                    string SessionId = Convert.ToString(dtFProduct.Rows[0]["SessionId"]);

                    // SqlHelper.Set_SQL_Parameters pairs the name and value arrays into
                    // SqlParameter objects, so the two arrays must stay the same length and in the
                    // same order.
                    string[] paramname1 = { "@EmployeeId" };
                    object[] paramvalue1 = { EmployeeId };
                    List<System.Data.SqlClient.SqlParameter> cmdParms1 = new List<System.Data.SqlClient.SqlParameter>();
                    cmdParms1 = SqlHelper.Set_SQL_Parameters(paramname1, paramvalue1);

                    // The login procedure returns a single scalar for the employee. A null result
                    // (no row) is rejected below as an invalid session.
                    object ap_SessionID = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", cmdParms1.ToArray());
                    if (ap_SessionID != null)
                    {
                        // The scalar is expected to be two parts joined by '|', which are passed
                        // in order to Helper.Generate_N_Validate_Session. A value without '|'
                        // makes SessionValue[1] throw IndexOutOfRangeException, and the outer
                        // catch returns that as an error response.
                        string[] SessionValue = Convert.ToString(ap_SessionID).Split('|');
                        string my_ap_SessionID = Helper.Generate_N_Validate_Session(SessionValue[0], SessionValue[1]);
                        // The derived value must equal the SessionId the client sent, by ordinal
                        // string comparison. Otherwise no report query runs.
                        if (my_ap_SessionID == SessionId)
                        {
                            // The report covers today only: the NSM's EmployeeId as a long, plus
                            // today's day, month and year as separate integers. A non-numeric
                            // EmployeeId makes Convert.ToInt64 throw FormatException, which also
                            // ends in the catch.
                            DataSet dataset = SqlHelper.ExecuteDataset(connString, "TourVisitEmployeeBusinessPartnerCount_1Days_By_NSM_4_BM", System.Convert.ToInt64(EmployeeId), System.DateTime.Today.Day, System.DateTime.Today.Month, System.DateTime.Today.Year);
                            // A result with no table or no rows is thrown as "No Records Found.",
                            // and the catch turns that message into an error response.
                            if ((dataset.Tables.Count > 0) && (dataset.Tables[0].Rows.Count > 0))
                            {
                                foreach (DataRow dr in dataset.Tables[0].Rows)
                                {
                                    //BM Part
                                    newRow = new Dictionary<string, object>();
                                    // Each output row copies the report columns as strings. The
                                    // output key RowNumber is filled from the source column
                                    // Rownumber, and iDay, iMonth and iYear are sent as sDay,
                                    // sMonth and sYear.
                                    newRow.Add("RowNumber", dr["Rownumber"].ToString());
                                    newRow.Add("TotalBP", dr["TotalBP"].ToString());
                                    newRow.Add("VisitBP", dr["VisitBP"].ToString());

                                    newRow.Add("sDay", dr["iDay"].ToString());
                                    newRow.Add("sMonth", dr["iMonth"].ToString());
                                    newRow.Add("sYear", dr["iYear"].ToString());
                                    newRow.Add("EmployeeId", dr["EmployeeId"].ToString());

                                    // Day and month are padded to two digits so the text matches
                                    // the leave table's dd-MM-yyyy StartDate format. For example,
                                    // iDay 7 and iMonth 3 give j "07" and k "03", so CheckSameDate
                                    // becomes "07-03-" followed by the year.
                                    string j = dr["iDay"].ToString().Length == 1 ? "0" + dr["iDay"].ToString() : dr["iDay"].ToString();
                                    string k = dr["iMonth"].ToString().Length == 1 ? "0" + dr["iMonth"].ToString() : dr["iMonth"].ToString();

                                    string CheckSameDate = j+"-"+k+"-"+dr["iYear"].ToString();
                                    // Leave rows are loaded once per report row and keyed by that
                                    // row's own EmployeeId, not the NSM's. Each listed employee is
                                    // therefore checked against their own leave.
                                    DataSet dsLeave = SqlHelper.ExecuteDataset(connString, "EmployeeLeave_Details_Get_By_EmployeeId", Convert.ToInt64(dr["EmployeeId"].ToString()));
                                    // DataTable.Select compares the stored StartDate text with
                                    // CheckSameDate for equality. Only a non-empty result lets the
                                    // detailed leave scan below run.
                                    DataRow[] oddRow1 = dsLeave.Tables[0].Select("StartDate='" + CheckSameDate + "'");

                                    // The holiday procedure receives the padded day and month
                                    // strings and the year string for the row's employee. A
                                    // positive scalar marks the date as a holiday for that
                                    // employee.
                                    object isHoliday = SqlHelper.ExecuteScalar(connString, "Get_Holiday_Details_StateWise_By_EmployeeID_Date_Wise", Convert.ToInt64(dr["EmployeeId"].ToString()), j, k, dr["iYear"].ToString());
                                    //check if holiday
                                    if(isHoliday != DBNull.Value && Convert.ToInt32(isHoliday) > 0)
                                    {
                                        // The holiday branch runs first and overrides both leave
                                        // and attendance. Convert.ToInt32 returns 0 for a null
                                        // scalar, so a missing result falls through to the leave
                                        // check in the same way as zero.
                                        DateTime selectedDate = new DateTime(Convert.ToInt32(dr["iYear"].ToString()), Convert.ToInt32(dr["iMonth"].ToString()), Convert.ToInt32(dr["iDay"].ToString()));
                                        // ToString("ddd") gives the abbreviated day name for the
                                        // current culture. A holiday whose day formats as Sun is
                                        // reported as WO, and any other holiday as H.
                                        if (selectedDate.ToString("ddd") == "Sun")
                                        {
                                            newRow.Add("Attendance", "WO");
                                        }
                                        else
                                        {
                                            newRow.Add("Attendance", "H");
                                        }
                                    }
                                    else
                                    {
                                        //Check Leave Count and Display Attendance Accordingly
                                        bool isLeave = false;
                                        // The Select result only gates the scan. The scan
                                        // re-parses every leave row's StartDate and compares its
                                        // day, month and year separately with the report row as
                                        // unpadded strings; for example, a parsed day 7 becomes
                                        // "7" and matches iDay "7".
                                        if (oddRow1.Count() > 0)
                                        {
                                            foreach (DataRow dr2 in dsLeave.Tables[0].Rows)
                                            {
                                                // The try is inside the loop, so a StartDate that
                                                // does not parse as dd-MM-yyyy skips only that leave
                                                // row and the remaining rows are still checked.
                                                try
                                                {
                                                    if (DateTime.ParseExact(dr2["StartDate"].ToString(), "dd-MM-yyyy", System.Globalization.CultureInfo.InvariantCulture).Day.ToString() == dr["iDay"].ToString())
                                                    {
                                                        if (DateTime.ParseExact(dr2["StartDate"].ToString(), "dd-MM-yyyy", System.Globalization.CultureInfo.InvariantCulture).Month.ToString() == dr["iMonth"].ToString())
                                                        {
                                                            if (DateTime.ParseExact(dr2["StartDate"].ToString(), "dd-MM-yyyy", System.Globalization.CultureInfo.InvariantCulture).Year.ToString() == dr["iYear"].ToString())
                                                            {
                                                                newRow.Add("Attendance", "L");
                                                                // Setting isLeave keeps the attendance procedure
                                                                // below from running for this row.
                                                                isLeave = true;
                                                            }
                                                        }
                                                    }
                                                }                                            
                                                catch (Exception ex) {
                                                
                                                }
                                            }
                                        }

                                        // Only a date that is neither a holiday nor a matched
                                        // leave day reaches the attendance procedure. It receives
                                        // the day, month and year as integers and the row's
                                        // EmployeeId as a long.
                                        if (!isLeave)
                                        {
                                            int Day = Convert.ToInt32(dr["iDay"]);
                                            int Month = Convert.ToInt32(dr["iMonth"]);
                                            int Year = Convert.ToInt32(dr["iYear"]);

                                            object objAttendance = null;
                                            objAttendance = SqlHelper.ExecuteScalar(connString, "BM_Reports_Attendance_Statistics", Day, Month, Year, Convert.ToInt64(dr["EmployeeId"].ToString()));

                                            // DBNull, null and a scalar whose text parses to 0 all
                                            // give A, and any other Int16 value gives P; for
                                            // example, a scalar of 3 yields P. Text that does not
                                            // parse as an Int16 throws and ends the whole request
                                            // in the catch.
                                            string Attendance = Convert.ToString(objAttendance == DBNull.Value ? "A" : objAttendance == null ? "A" : Convert.ToInt16(objAttendance.ToString()) == 0 ? "A" : "P");

                                            newRow.Add("Attendance", Attendance);
                                        }
                                    }

                                    // These columns are read after the attendance decision, so
                                    // every output row has the same key set whichever attendance
                                    // branch was taken.
                                    newRow.Add("EmployeeName", dr["EmpName"].ToString());
                                    newRow.Add("EmployeeCode", dr["EmployeeCode"].ToString());
                                    // Convert.ToString returns an empty string for DBNull, so a
                                    // null OrderCnt or OrderValue is sent as "0" rather than as an
                                    // empty string.
                                    newRow.Add("OrderCnt", (string.IsNullOrEmpty(Convert.ToString(dr["OrderCnt"])) ? "0" : Convert.ToString(dr["OrderCnt"])));
                                    newRow.Add("OrderValue", (string.IsNullOrEmpty(Convert.ToString(dr["OrderValue"])) ? "0" : Convert.ToString(dr["OrderValue"])));

                                    // Dictionary key order follows the Add calls, so Attendance is
                                    // serialized before the name and order fields in each row.
                                    Rows.Add(newRow);

                                }

                                if (Rows.Count > 0)
                                {
                                    // The success payload is a one-element array whose object
                                    // holds the collected rows under responseData, together with
                                    // Status success.
                                    Dictionary<string, object> tableResponse = new Dictionary<string, object>();
                                    tableResponse.Add("responseData", Rows);
                                    tableResponse.Add("Status", "success");
                                    TableList123.Add(tableResponse);
                                    responseData = serializer.Serialize(TableList123);
                                    responseData = responseData.Replace("\\u0026", "&").Replace("\\u003c", "<").Replace("\\u003e", ">");
                                }
                                else
                                {
                                    Dictionary<string, object> tableResponse = new Dictionary<string, object>();
                                    tableResponse.Add("Status", "error");
                                    tableResponse.Add("StatusMsg", "No Recored Found.");
                                    TableList123.Add(tableResponse);
                                    responseData = serializer.Serialize(TableList123);
                                    responseData = responseData.Replace("\\u0026", "&").Replace("\\u003c", "<").Replace("\\u003e", ">");
                                }
                            }
                            else
                            {
                                // Thrown messages here and in the branches below become the
                                // StatusMsg of the error response built in the catch.
                                throw (new Exception("No Records Found."));
                            }
                        }
                        else
                        {
                            // A derived session value that differs from the sent one stops the
                            // request before any report data is read.
                            throw (new Exception("Invalid SessionId or SessionId is not valid."));
                        }
                    }
                    else
                    {
                        throw (new Exception("Invalid SessionId or SessionId is not valid."));
                    }
                }
                else
                {
                    // When the first table has no rows, the raw request string itself becomes the
                    // error message.
                    throw (new Exception(requestData));
                }
            }
            catch (Exception ex)
            {
                // The error object is appended after any rows already collected in Rows, and the
                // list is serialized as a bare array. Unlike the success form, it is not wrapped
                // in a responseData object and skips the three escape replacements.
                newRow = new Dictionary<string, object>();
                newRow.Add("Status", "error");
                newRow.Add("StatusMsg", ex.Message.ToString());
                Rows.Add(newRow);
                responseData = serializer.Serialize(Rows);
            }
            // Every path returns through this call, which replaces each remaining u0026 sequence
            // in the text with &.
            return responseData.Replace("u0026", "&");
        }
        /// <summary>
        /// Get_5_Days_TourVisit_Statistics_By_NSM_4_ZM
        /// </summary>
        /// <param name="requestData"></param>
        /// <returns></returns>
        public string Get_5_Days_TourVisit_Statistics_By_NSM_4_ZM(string requestData)
        {
            // The response scaffolding matches the one-day method. Here Rows gathers the rows for
            // all five dates into a single list.
            string responseData = "";
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            List<Dictionary<string, object>> Rows = new List<Dictionary<string, object>>();
            Dictionary<string, object> newRow;
            List<Dictionary<string, object>> TableList123 = new List<Dictionary<string, object>>();

            try
            {
                // As in the one-day method, only row 0 of the first table supplies parameters, and
                // an empty table returns the raw request as the error message.
                DataSet Data = Helper.convertJsonStringToDataSet(requestData);
                if (Data.Tables[0].Rows.Count > 0)
                {
                    //Check Parameter
                    DataTable dtFProduct = Data.Tables[0];
                    if (!dtFProduct.Columns.Contains("EmployeeId"))
                    {
                        throw (new Exception("EmployeeId Missing"));
                    }
                    if (!dtFProduct.Columns.Contains("SessionID"))
                    {
                        throw (new Exception("SessionId Missing"));
                    }
                    if (!dtFProduct.Columns.Contains("DeviceID"))
                    {
                        throw (new Exception("DeviceID Missing"));
                    }
                    // This method also requires ZMEmployeeId, whose report is fetched, besides the
                    // three common columns.
                    if (!dtFProduct.Columns.Contains("ZMEmployeeId"))
                    {
                        throw (new Exception("ZMEmployeeId Missing"));
                    }

                    string EmployeeId = Convert.ToString(dtFProduct.Rows[0]["EmployeeId"]);
                    string SessionId = Convert.ToString(dtFProduct.Rows[0]["SessionId"]);
                    // ZMEmployeeId is converted before the session check, so a non-numeric value
                    // is returned as an error before any login lookup happens.
                    long ZMEmployeeId = Convert.ToInt64(dtFProduct.Rows[0]["ZMEmployeeId"]);

                    string[] paramname1 = { "@EmployeeId" };
                    object[] paramvalue1 = { EmployeeId };
                    List<System.Data.SqlClient.SqlParameter> cmdParms1 = new List<System.Data.SqlClient.SqlParameter>();
                    cmdParms1 = SqlHelper.Set_SQL_Parameters(paramname1, paramvalue1);

                    // The session check is the same as in the one-day method. The login scalar for
                    // EmployeeId is split on '|' and passed to Helper.Generate_N_Validate_Session,
                    // and the result must equal the sent SessionId.
                    object ap_SessionID = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", cmdParms1.ToArray());
                    if (ap_SessionID != null)
                    {
                        string[] SessionValue = Convert.ToString(ap_SessionID).Split('|');
                        string my_ap_SessionID = Helper.Generate_N_Validate_Session(SessionValue[0], SessionValue[1]);
                        if (my_ap_SessionID == SessionId)
                        {
                            // The window runs from two days before today to two days after. With
                            // today as the 10th, the for loop adds the 8th and 9th, the 10th is
                            // added next, and the while loop adds the 11th and 12th, giving five
                            // dates in ascending order.
                            List<DateTime> dateTimeList = new List<DateTime>();

                            DateTime StartDate = new DateTime();
                            StartDate = DateTime.Today.AddDays(-2);

                            DateTime CurrDate = new DateTime();
                            CurrDate = DateTime.Today;

                            DateTime EndDate = new DateTime();
                            EndDate = DateTime.Today.AddDays(2);

                            // The bound is strictly less than today, so today is added exactly
                            // once, by the line after the loop.
                            for(DateTime ix = StartDate; ix <CurrDate; ix = ix.AddDays(1))
                            {
                                dateTimeList.Add(ix);
                            }

                            dateTimeList.Add(CurrDate);

                            // The test runs before each increment, so the last date added equals
                            // EndDate. AddDays handles month and year boundaries.
                            while (CurrDate < EndDate)
                            {
                                CurrDate = CurrDate.AddDays(1);
                                dateTimeList.Add(CurrDate);
                            }

                            // One report query runs per date. Dates that return no rows add
                            // nothing, so the output can hold fewer than five dates' worth of
                            // rows.
                            foreach (DateTime DTs in dateTimeList)
                            {
                                int i = DTs.Day;
                                int j = DTs.Month;
                                int k = DTs.Year;

                                // Day, month and year are passed as separate integers taken from
                                // DTs. The same values fill sDay, sMonth and sYear below, in place
                                // of the row's own date columns.
                                DataSet dataset = SqlHelper.ExecuteDataset(connString, "TourVisitEmployeeBusinessPartnerCount_5Days_By_NSM_4_ZM_By_ZMId", ZMEmployeeId, i, j, k);

                                if ((dataset.Tables.Count > 0) && (dataset.Tables[0].Rows.Count > 0))
                                {
                                    foreach (DataRow dr in dataset.Tables[0].Rows)
                                    {
                                        //BM Part
                                        newRow = new Dictionary<string, object>();
                                        newRow.Add("RowNumber", dr["Rownumber"].ToString());
                                        newRow.Add("TotalBP", dr["TotalBP"].ToString());
                                        newRow.Add("VisitBP", dr["VisitBP"].ToString());

                                        newRow.Add("sDay", i.ToString());
                                        newRow.Add("sMonth", j.ToString());
                                        newRow.Add("sYear", k.ToString());
                                        // The EmployeeId sent back is the ZM's id on every row.
                                        // The leave, holiday and attendance lookups below use the
                                        // row's own EmployeeId column instead.
                                        newRow.Add("EmployeeId", ZMEmployeeId.ToString());

                                        // The same two-digit padding keeps CheckSameDate in
                                        // dd-MM-yyyy form; for example, day 5 of month 11 gives
                                        // "05-11-" followed by the year.
                                        string jj = i.ToString().Length == 1 ? "0" + i.ToString() : i.ToString();
                                        string kk = j.ToString().Length == 1 ? "0" + j.ToString() : j.ToString();

                                        string CheckSameDate = jj + "-" + kk + "-" + k.ToString();
                                        // Leave rows are loaded per report row for that row's
                                        // employee. The Select result then decides whether the
                                        // detailed scan runs.
                                        DataSet dsLeave = SqlHelper.ExecuteDataset(connString, "EmployeeLeave_Details_Get_By_EmployeeId", Convert.ToInt64(dr["EmployeeId"].ToString()));
                                        DataRow[] oddRow1 = dsLeave.Tables[0].Select("StartDate='" + CheckSameDate + "'");

                                        // The year passed to the holiday procedure comes from the
                                        // row's iYear column, while the padded day and month come
                                        // from the loop date.
                                        object isHoliday = SqlHelper.ExecuteScalar(connString, "Get_Holiday_Details_StateWise_By_EmployeeID_Date_Wise", Convert.ToInt64(dr["EmployeeId"].ToString()), jj, kk, dr["iYear"].ToString());
                                        //check if holiday
                                        if (isHoliday != DBNull.Value && Convert.ToInt32(isHoliday) > 0)
                                        {
                                            // The holiday date is built from the loop values (year
                                            // k, month j, day i). A Sunday is reported as WO and
                                            // any other holiday as H.
                                            DateTime selectedDate = new DateTime(k, j, i);
                                            if (selectedDate.ToString("ddd") == "Sun")
                                            {
                                                newRow.Add("Attendance", "WO");
                                            }
                                            else
                                            {
                                                newRow.Add("Attendance", "H");
                                            }
                                        }
                                        else
                                        { 
                                            //Check Leave Count and Display Attendance Accordingly
                                            bool isLeave = false;
                                            // The scan runs only when the Select filter found a
                                            // leave row with the exact padded date text.
                                            if (oddRow1.Count() > 0)
                                            {
                                                foreach (DataRow dr2 in dsLeave.Tables[0].Rows)
                                                {
                                                    // The per-row try means one unparseable StartDate
                                                    // skips only that leave row.
                                                    try
                                                    {
                                                        // The parsed parts are compared as integers with i,
                                                        // j and k, so padding does not affect the match
                                                        // here.
                                                        if (DateTime.ParseExact(dr2["StartDate"].ToString(), "dd-MM-yyyy", System.Globalization.CultureInfo.InvariantCulture).Day == i)
                                                        {
                                                            if (DateTime.ParseExact(dr2["StartDate"].ToString(), "dd-MM-yyyy", System.Globalization.CultureInfo.InvariantCulture).Month == j)
                                                            {
                                                                if (DateTime.ParseExact(dr2["StartDate"].ToString(), "dd-MM-yyyy", System.Globalization.CultureInfo.InvariantCulture).Year == k)
                                                                {
                                                                    newRow.Add("Attendance", "L");
                                                                    isLeave = true;
                                                                }
                                                            }
                                                        }
                                                    }
                                                    catch (Exception ex)
                                                    {

                                                    }
                                                }
                                            }


                                            // Only a date that is neither a holiday nor a leave
                                            // day reaches the attendance procedure, which receives
                                            // the loop's day, month and year with the row's
                                            // EmployeeId.
                                            if (!isLeave)
                                            {
                                                object objAttendance = null;
                                                objAttendance = SqlHelper.ExecuteScalar(connString, "BM_Reports_Attendance_Statistics", i, j, k, Convert.ToInt64(dr["EmployeeId"].ToString()));

                                                // The same rule as the one-day method applies:
                                                // DBNull, null or a parsed 0 gives A, and any other
                                                // Int16 value gives P.
                                                string Attendance =Convert.ToString(objAttendance == DBNull.Value ? "A" : objAttendance == null ? "A" : Convert.ToInt16(objAttendance.ToString()) == 0 ? "A" : "P");

                                                newRow.Add("Attendance", Attendance);
                                            }
                                           
                                        }

                                        // Name, code and order figures come from the report row. A
                                        // null order column is sent as "0" because
                                        // Convert.ToString yields an empty string for DBNull.
                                        newRow.Add("EmployeeName", dr["EmpName"].ToString());
                                        newRow.Add("EmployeeCode", dr["EmployeeCode"].ToString());
                                        newRow.Add("OrderCnt", (string.IsNullOrEmpty(Convert.ToString(dr["OrderCnt"])) ? "0" : Convert.ToString(dr["OrderCnt"])));
                                        newRow.Add("OrderValue", (string.IsNullOrEmpty(Convert.ToString(dr["OrderValue"])) ? "0" : Convert.ToString(dr["OrderValue"])));

                                        Rows.Add(newRow);
                                    }
                                }
                            }

                            // Rows is empty only when none of the five queries returned rows. That
                            // case gives the "No Recored Found." object inside the usual
                            // one-element array, without throwing.
                            if (Rows.Count > 0)
                            {
                                Dictionary<string, object> tableResponse = new Dictionary<string, object>();
                                tableResponse.Add("responseData", Rows);
                                tableResponse.Add("Status", "success");
                                TableList123.Add(tableResponse);
                                responseData = serializer.Serialize(TableList123);
                                responseData = responseData.Replace("\\u0026", "&").Replace("\\u003c", "<").Replace("\\u003e", ">");
                            }
                            else
                            {
                                Dictionary<string, object> tableResponse = new Dictionary<string, object>();
                                tableResponse.Add("Status", "error");
                                tableResponse.Add("StatusMsg", "No Recored Found.");
                                TableList123.Add(tableResponse);
                                responseData = serializer.Serialize(TableList123);
                                responseData = responseData.Replace("\\u0026", "&").Replace("\\u003c", "<").Replace("\\u003e", ">");
                            }
                        }
                        else
                        {
                            // A derived session value that differs from the sent one is rejected
                            // before any date is queried.
                            throw (new Exception("Invalid SessionId or SessionId is not valid."));
                        }
                    }
                    else
                    {
                        throw (new Exception("Invalid SessionId or SessionId is not valid."));
                    }
                }
                else
                {
                    // An empty first table makes the raw request text the error message.
                    throw (new Exception(requestData));
                }
            }
            catch (Exception ex)
            {
                // The error object is appended after any rows already gathered for earlier dates,
                // and the list is serialized as a bare array.
                newRow = new Dictionary<string, object>();
                newRow.Add("Status", "error");
                newRow.Add("StatusMsg", ex.Message.ToString());
                Rows.Add(newRow);
                responseData = serializer.Serialize(Rows);
            }
            // As in the other methods, each remaining u0026 sequence in the returned text is
            // replaced with &.
            return responseData.Replace("u0026", "&");
        }
        /// <summary>
        /// Get_Monthwise_TourVisit_Statistics_By_NSM_4_RMBM
        /// </summary>
        /// <param name="requestData"></param>
        /// <returns></returns>
        public string Get_Monthwise_TourVisit_Statistics_By_NSM_4_RMBM(string requestData)
        {
            // The response scaffolding is the same as in the other methods, with an extra
            // per-employee level.
            string responseData = "";
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            // Rows is replaced with a new list for each matched employee and holds that employee's
            // day rows. AllRows collects one summary object per employee.
            List<Dictionary<string, object>> Rows = new List<Dictionary<string, object>>();
            Dictionary<string, object> newRow;

            List<Dictionary<string, object>> AllRows = new List<Dictionary<string, object>>();
            Dictionary<string, object> newAllRow;
            List<Dictionary<string, object>> TableList123 = new List<Dictionary<string, object>>();

            try
            {
                // The request must carry a second table listing the employees to report on.
                DataSet Data = Helper.convertJsonStringToDataSet(requestData);
                if (Data.Tables[0].Rows.Count > 0)
                {
                    //Check Parameter
                    DataTable dtFProduct = Data.Tables[0];
                    // Tables[1] is read before any column check, so a request with only one table
                    // throws at this line and is returned as an error by the catch.
                    DataTable dtEmployeeList = Data.Tables[1];
                    if (!dtFProduct.Columns.Contains("EmployeeId"))
                    {
                        throw (new Exception("EmployeeId Missing"));
                    }
                    if (!dtFProduct.Columns.Contains("SessionID"))
                    {
                        throw (new Exception("SessionId Missing"));
                    }
                    if (!dtFProduct.Columns.Contains("DeviceID"))
                    {
                        throw (new Exception("DeviceID Missing"));
                    }
                    // Month, Year and EntityType are also required here, and EmployeeId must be
                    // present in both tables.
                    if (!dtFProduct.Columns.Contains("Month"))
                    {
                        throw (new Exception("Month Missing"));
                    }
                    if (!dtFProduct.Columns.Contains("Year"))
                    {
                        throw (new Exception("Year Missing"));
                    }
                    if (!dtFProduct.Columns.Contains("EntityType"))
                    {
                        throw (new Exception("EntityType Missing"));
                    }
                    if (!dtEmployeeList.Columns.Contains("EmployeeId"))
                    {
                        throw (new Exception("EmployeeId Missing"));
                    }

                    string EmployeeId = Convert.ToString(dtFProduct.Rows[0]["EmployeeId"]);
                    string SessionId = Convert.ToString(dtFProduct.Rows[0]["SessionId"]);
                    // Month and Year are converted to Int32 here. DateTime.DaysInMonth later
                    // throws ArgumentOutOfRangeException for a month outside 1–12 or a year
                    // outside 1–9999, and the catch returns that as an error.
                    Int32 Month = Convert.ToInt32(dtFProduct.Rows[0]["Month"]);
                    Int32 Year = Convert.ToInt32(dtFProduct.Rows[0]["Year"]);
                    string EntityType = Convert.ToString(dtFProduct.Rows[0]["EntityType"]);

                    string[] paramname1 = { "@EmployeeId" };
                    object[] paramvalue1 = { EmployeeId };
                    List<System.Data.SqlClient.SqlParameter> cmdParms1 = new List<System.Data.SqlClient.SqlParameter>();
                    cmdParms1 = SqlHelper.Set_SQL_Parameters(paramname1, paramvalue1);

                    // The login check is the same as in the other methods: the stored scalar is
                    // split on '|', passed to Helper.Generate_N_Validate_Session, and the result
                    // is compared with the sent SessionId.
                    object ap_SessionID = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", cmdParms1.ToArray());
                    if (ap_SessionID != null)
                    {
                        string[] SessionValue = Convert.ToString(ap_SessionID).Split('|');
                        string my_ap_SessionID = Helper.Generate_N_Validate_Session(SessionValue[0], SessionValue[1]);
                        if (my_ap_SessionID == SessionId)
                        {
                            // For each employee in the request list, the NSM's employee master
                            // rows are scanned. Only master rows whose EmployeeId text equals the
                            // listed id produce a summary, so ids not returned for that NSM are
                            // skipped and an id listed twice yields two summaries.
                            foreach (DataRow ST1 in dtEmployeeList.Rows)
                            {
                                // This query depends only on the NSM's id and EntityType, so it
                                // returns the same set on every pass of the outer loop.
                                DataSet dataset1 = SqlHelper.ExecuteDataset(connString, "EmployeeMaster_Get_Detail_By_NSMEmployeeId", Convert.ToInt64(EmployeeId), EntityType);
                                foreach (DataRow ST in dataset1.Tables[0].Rows)
                                {
                            
                                    //BM Part
                                    
                                    int NumberOfDaysInMonth = 0;
                                    if (ST1["EmployeeId"].ToString() == ST["EmployeeId"].ToString())
                                    {
                                        string EmployeeId1 = ST1["EmployeeId"].ToString();
                                        newAllRow = new Dictionary<string, object>();
                                        // Resetting Rows here keeps each summary's MonthWise list
                                        // limited to that employee's days.
                                        Rows = new List<Dictionary<string, object>>();
                                        newAllRow.Add("EmployeeId", ST["EmployeeId"].ToString());
                                        newAllRow.Add("EmployeeDetail", ST["EmployeeDetail"].ToString());

                                        // Every calendar day gets one row; February, for example,
                                        // has 28 or 29 depending on Year.
                                        NumberOfDaysInMonth = DateTime.DaysInMonth(Year, Month);

                                        // WO counts Sundays that are holidays or have no report
                                        // data, and totalH counts non-Sunday holidays. WorkingDays
                                        // counts leave days and is sent as TotalLeave, while A and
                                        // P count the absent and present days from the attendance
                                        // rule.
                                        int WO = 0;
                                        int A = 0;
                                        int WorkingDays = 0;
                                        int P = 0;
                                        int totalH = 0;

                                        for (int i1 = 1; i1 <= NumberOfDaysInMonth; i1++)
                                        {
                                            string Attendance = "";

                                            // Day and month are padded to two digits for the
                                            // dd-MM-yyyy text; for example, day 9 gives "09".
                                            string j1 = i1.ToString().Length == 1 ? "0" + i1.ToString() : i1.ToString();
                                            string k1 = Month.ToString().Length == 1 ? "0" + Month.ToString() : Month.ToString();

                                            string CheckSameDate1 = j1 + "-" + k1 + "-" + Year.ToString();
                                            newRow = new Dictionary<string, object>();
                                            // The leave procedure is asked directly about the
                                            // employee and the dd-MM-yyyy date and returns a
                                            // scalar. Leave is decided per date by the database
                                            // here, rather than by scanning leave rows as the
                                            // other two methods do.
                                            object dsLeave = SqlHelper.ExecuteScalar(connString, "EmployeeLeave_Details_Get_By_EmployeeId_V1", Convert.ToInt64(EmployeeId1), CheckSameDate1);
                                            
                                            // DBNull is tested first because Convert.ToInt16
                                            // throws on it. Convert.ToInt16 returns 0 for null, so
                                            // a null scalar also means no leave, and any nonzero
                                            // value means leave.
                                            Boolean isLeave = dsLeave != DBNull.Value && Convert.ToInt16(dsLeave) != 0 ? true : false;

                                            object objIsHoliday = SqlHelper.ExecuteScalar(connString, "Get_Holiday_Details_StateWise_By_EmployeeID_Date_Wise", Convert.ToInt64(EmployeeId1), j1, k1, Year.ToString());
                                            // Holiday takes precedence over leave: a day that is
                                            // both is reported as WO or H and is not counted in
                                            // TotalLeave.
                                            if(objIsHoliday != DBNull.Value && Convert.ToInt32(objIsHoliday) > 0)
                                            {
                                                // Rebuilding the date from the padded strings gives
                                                // the same day and month numbers as i1 and Month.
                                                DateTime selectedDate = new DateTime(Year, Convert.ToInt32(k1), Convert.ToInt32(j1));
                                                if (selectedDate.ToString("ddd") == "Sun")
                                                {
                                                    // A Sunday holiday is counted as a week off, not a
                                                    // holiday. The visit and order fields are filled
                                                    // with "0" because no report query runs for this
                                                    // day.
                                                    WO += 1;
                                                    newRow.Add("RowNumber", i1.ToString());
                                                    newRow.Add("TotalBP", "0");
                                                    newRow.Add("VisitBP", "0");

                                                    newRow.Add("sDay", i1.ToString());
                                                    newRow.Add("sMonth", Month.ToString());
                                                    newRow.Add("sYear", Year.ToString());
                                                    newRow.Add("EmployeeId", EmployeeId1);

                                                    newRow.Add("Attendance", "WO");
                                                    newRow.Add("OrderCnt", "0");
                                                    newRow.Add("OrderValue", "0");
                                                }
                                                else
                                                {
                                                    newRow.Add("RowNumber", i1.ToString());
                                                    newRow.Add("TotalBP", "0");
                                                    newRow.Add("VisitBP", "0");

                                                    newRow.Add("sDay", i1.ToString());
                                                    newRow.Add("sMonth", Month.ToString());
                                                    newRow.Add("sYear", Year.ToString());
                                                    newRow.Add("EmployeeId", EmployeeId1);

                                                    newRow.Add("Attendance", "H");
                                                    newRow.Add("OrderCnt", "0");
                                                    newRow.Add("OrderValue", "0");

                                                    // Only non-Sunday holidays add to totalH.
                                                    totalH += 1;
                                                }
                                            }
                                            else if (isLeave)
                                            {
                                                newRow.Add("RowNumber", i1.ToString());
                                                newRow.Add("TotalBP", "0");
                                                newRow.Add("VisitBP", "0");

                                                newRow.Add("sDay", i1.ToString());
                                                newRow.Add("sMonth", Month.ToString());
                                                newRow.Add("sYear", Year.ToString());
                                                newRow.Add("EmployeeId", EmployeeId1);

                                                newRow.Add("Attendance", "L");
                                                newRow.Add("OrderCnt", "0");
                                                newRow.Add("OrderValue", "0");

                                                // Leave days add to WorkingDays, which is sent as
                                                // TotalLeave. The attendance procedure is not called
                                                // for them.
                                                WorkingDays += 1;
                                            }
                                            else
                                            {
                                                // Only days that are neither holiday nor leave query
                                                // the join-field-work report. Its four named
                                                // parameters are built the same way as the login
                                                // lookup, and cmdParms1 is reused to hold them.
                                                string[] paramname = { "@EmployeeId", "@Day", "@Month", "@Year" };
                                                object[] paramvalue = { Convert.ToInt64(EmployeeId1), i1, Month, Year };
                                                cmdParms1 = new List<System.Data.SqlClient.SqlParameter>();
                                                cmdParms1 = SqlHelper.Set_SQL_Parameters(paramname, paramvalue);

                                                DataSet dataset = SqlHelper.ExecuteDataset(connString, CommandType.StoredProcedure, "TourVisitEmployeeBusinessPartnerCount_1Days_JoinFieldWork_By_RM", cmdParms1.ToArray());

                                                if ((dataset.Tables.Count > 0) && (dataset.Tables[0].Rows.Count > 0))
                                                {
                                                    // All columns go into the same newRow, so the loop
                                                    // relies on at most one report row per day. The
                                                    // attendance procedure is called with the loop day,
                                                    // not the row's iDay.
                                                    foreach (DataRow dr in dataset.Tables[0].Rows)
                                                    {
                                                        //BM Part
                                                        newRow.Add("RowNumber", dr["Rownumber"].ToString());
                                                        newRow.Add("TotalBP", dr["TotalBP"].ToString());
                                                        newRow.Add("VisitBP", dr["VisitBP"].ToString());

                                                        newRow.Add("sDay", dr["iDay"].ToString());
                                                        newRow.Add("sMonth", dr["iMonth"].ToString());
                                                        newRow.Add("sYear", dr["iYear"].ToString());
                                                        newRow.Add("EmployeeId", dr["EmployeeId"].ToString());

                                                        object objAttendance = SqlHelper.ExecuteScalar(connString, "BM_Reports_Attendance_Statistics", i1, Month, Year, Convert.ToInt64(EmployeeId1));

                                                        // The same A/P rule applies as in the other methods,
                                                        // and each result increments its own counter.
                                                        Attendance = Convert.ToString(objAttendance == DBNull.Value ? "A" : objAttendance == null ? "A" : Convert.ToInt16(objAttendance.ToString()) == 0 ? "A" : "P");
                                                        if(Attendance == "A")
                                                        {
                                                            A += 1;
                                                        }
                                                        else if (Attendance == "P")
                                                        {
                                                            P += 1;
                                                        }

                                                        newRow.Add("Attendance", Attendance);

                                                        newRow.Add("OrderCnt", Attendance == "L" ? "0" : (string.IsNullOrEmpty(Convert.ToString(dr["OrderCnt"])) ? "0" : Convert.ToString(dr["OrderCnt"])));
                                                        newRow.Add("OrderValue", Attendance == "L" ? "0" : (string.IsNullOrEmpty(Convert.ToString(dr["OrderValue"])) ? "0" : Convert.ToString(dr["OrderValue"])));
                                                    }
                                                }
                                                else
                                                {
                                                    //Check For Week Off
                                                    DateTime selectedDate = new DateTime(Year, Convert.ToInt32(k1), Convert.ToInt32(j1));
                                                    // Without report data, a Sunday counts as WO and any
                                                    // other day as A with zero order figures; for
                                                    // example, a weekday with no visit rows adds one to
                                                    // TotalAbsent.
                                                    if (selectedDate.ToString("ddd") == "Sun")
                                                    {
                                                        WO += 1;
                                                        newRow.Add("RowNumber", i1.ToString());
                                                        newRow.Add("TotalBP", "0");
                                                        newRow.Add("VisitBP", "0");

                                                        newRow.Add("sDay", i1.ToString());
                                                        newRow.Add("sMonth", Month.ToString());
                                                        newRow.Add("sYear", Year.ToString());
                                                        newRow.Add("EmployeeId", EmployeeId1);

                                                        newRow.Add("Attendance", "WO");
                                                        newRow.Add("OrderCnt", "0");
                                                        newRow.Add("OrderValue", "0");
                                                    }
                                                    else
                                                    {
                                                        newRow.Add("RowNumber", i1.ToString());
                                                        newRow.Add("TotalBP", "0");
                                                        newRow.Add("VisitBP", "0");

                                                        newRow.Add("sDay", i1.ToString());
                                                        newRow.Add("sMonth", Month.ToString());
                                                        newRow.Add("sYear", Year.ToString());
                                                        newRow.Add("EmployeeId", EmployeeId1);

                                                        newRow.Add("Attendance", "A");
                                                        newRow.Add("OrderCnt", "0");
                                                        newRow.Add("OrderValue", "0");

                                                        A += 1;
                                                    }
                                                }
                                            }

                                            

                                            // Each day adds one dictionary, so MonthWise holds
                                            // NumberOfDaysInMonth entries for every matched
                                            // employee.
                                            Rows.Add(newRow);
                                        }

                                        A = A > 0 ? A : 0;

                                        newAllRow.Add("MonthWise", Rows);
                                        // Counts are sent as decimal strings, with zero as "0".
                                        // When each report query returns at most one row, the five
                                        // totals add up to the days in the month; for example, a
                                        // 30-day month with 4 Sundays without data, 1 weekday
                                        // holiday, 2 leave days, 20 present and 3 absent totals
                                        // 30.
                                        newAllRow.Add("TotalAbsent", A.ToString() == "" || A.ToString() == "0" ? "0" : A.ToString());
                                        newAllRow.Add("TotalPresent", P.ToString() == "" || P.ToString() == "0" ? "0" : P.ToString());
                                        newAllRow.Add("TotalWeekOff", WO.ToString() == "" || WO.ToString() == "0" ? "0" : WO.ToString());
                                        newAllRow.Add("TotalLeave", WorkingDays.ToString() == "" || WorkingDays.ToString() == "0" ? "0" : WorkingDays.ToString());
                                        newAllRow.Add("TotalHoliday", totalH.ToString() == "" || totalH.ToString() == "0" ? "0" : totalH.ToString());

                                        AllRows.Add(newAllRow);
                                    }
                                }
                            }

                            // AllRows is empty when no listed employee matched a master row, which
                            // gives the "No Recored Found." object in the usual one-element array.
                            if (AllRows.Count > 0)
                            {
                                Dictionary<string, object> tableResponse = new Dictionary<string, object>();
                                tableResponse.Add("responseData", AllRows);
                                tableResponse.Add("Status", "success");
                                TableList123.Add(tableResponse);
                                responseData = serializer.Serialize(TableList123);
                                responseData = responseData.Replace("\\u0026", "&").Replace("\\u003c", "<").Replace("\\u003e", ">");
                            }
                            else
                            {
                                Dictionary<string, object> tableResponse = new Dictionary<string, object>();
                                tableResponse.Add("Status", "error");
                                tableResponse.Add("StatusMsg", "No Recored Found.");
                                TableList123.Add(tableResponse);
                                responseData = serializer.Serialize(TableList123);
                                responseData = responseData.Replace("\\u0026", "&").Replace("\\u003c", "<").Replace("\\u003e", ">");
                            }
                        }
                        else
                        {
                            throw (new Exception("No Records Found."));
                        }
                    }
                    else
                    {
                        // A null login scalar, meaning no login row for EmployeeId, is rejected
                        // here before any employee is processed.
                        throw (new Exception("Invalid SessionId or SessionId is not valid."));
                    }
                }
                else
                {
                    // An empty first table makes the raw request text the error message.
                    throw (new Exception(requestData));
                }
            }
            catch (Exception ex)
            {
                // At this point Rows holds the day rows of the employee being processed when the
                // exception occurred, so the error object is appended after them and the list is
                // serialized as a bare array.
                newRow = new Dictionary<string, object>();
                newRow.Add("Status", "error");
                newRow.Add("StatusMsg", ex.Message.ToString());
                Rows.Add(newRow);
                responseData = serializer.Serialize(Rows);
            }
            // As in the other methods, each remaining u0026 sequence in the returned text is
            // replaced with &.
            return responseData.Replace("u0026", "&");
        }
    }
}
