/*
 * Each public method here is a JSON-in, JSON-out service endpoint that takes the request string,
 * turns it into a DataSet with Helper.convertJsonStringToDataSet and reads its parameters from the
 * first row of the first table. The caller is authenticated first: a login stored procedure
 * returns a pipe-separated value, Helper.Generate_N_Validate_Session turns its two parts into a
 * session string, and that string must equal the SessionId sent in the request. Only then are the
 * report procedures run through SqlHelper using the class's connString. Their rows are copied into
 * lists of dictionaries and serialized with JavaScriptSerializer. Any exception thrown along the
 * way is caught and returned as a JSON array holding one object with Status "error" and the
 * exception message as StatusMsg. orderStockistSave is a separate helper that writes
 * order-to-stockist links and returns nothing.
 */
using System;
using System.Collections.Generic;
using System.Web.Script.Serialization;
using System.Data;
using System.Data.SqlClient;
using System.Net.Mail;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.Serialization.Formatters;
using System.Web.UI;
namespace SynoLia
{
    public partial class Service1 : IService1
    {
        /// <summary>
        /// Returns the scheme product list for an employee whose session checks out. Every row of
        /// Scheme_Product_Details_Get_Retailer becomes one dictionary with the same column names.
        /// On success the result is a JSON array with one object carrying ProductDetails, Status
        /// and StatusMsg, both statuses set to "success". An empty product result counts as an
        /// error, as does every failed check.
        /// </summary>
        public string BP_Scheme_Product_Details_4_BMRMZM(string requestData)
        {
            string sJson = "";
            // Serialize List
            var oJavaScriptSerializer = new JavaScriptSerializer();
            var rows = new List<Dictionary<string, object>>();
            var finalRow = new List<Dictionary<string, object>>();
            Dictionary<string, object> dict;
            // On success this list holds one dictionary per product row. On the error path the
            // catch block appends its status entry to this same list and serializes it.
            List<Dictionary<string, object>> dataList = new List<Dictionary<string, object>>();

            try
            {
                Dictionary<string, object> dictData;

                //Converts JSON string to Dataset
                DataSet ds = Helper.convertJsonStringToDataSet(requestData);
                // Only the first row of the first table is read for parameters. A DataSet with no
                // tables makes Tables[0] throw, and the catch turns that into an error response.
                if (ds.Tables[0].Rows.Count > 0)
                {

                    DataTable dtList = ds.Tables[0];
                    // DataTable column lookups ignore case, so the "SessionID" check here and the
                    // "SessionId" read below find the same column. DeviceID must be present but is
                    // not used further in this method.
                    if (!dtList.Columns.Contains("EmployeeId")) throw new Exception("EmployeeId Missing");
                    if (!dtList.Columns.Contains("SessionID")) throw new Exception("SessionId Missing");
                    if (!dtList.Columns.Contains("DeviceID")) throw new Exception("DeviceID Missing");


                    //Validate employee with session id
                    string sEmpId = Convert.ToString(dtList.Rows[0]["EmployeeId"]);
                    // An empty or DBNull SessionId becomes "" through Convert.ToString and is then
                    // compared as-is.
                    string sSessionId = Convert.ToString(dtList.Rows[0]["SessionId"]);

                    string[] strParamList = new string[] { "@EmployeeId" };
                    object[] objValues = new object[] { sEmpId };

                    List<SqlParameter> oSqlParameters = new List<SqlParameter>();
                    // Set_SQL_Parameters pairs the name and value arrays by position, so both
                    // arrays must keep the same order and length.
                    oSqlParameters = SqlHelper.Set_SQL_Parameters(strParamList, objValues);
                    // A null scalar means the procedure returned no row for this EmployeeId, and
                    // the else branch below rejects the request.
                    object objEmpId = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", oSqlParameters.ToArray());
                    if (objEmpId != null)
                    {
                        string[] sSplits = Convert.ToString(objEmpId).Split('|');
                        // The scalar must contain at least one '|'. With fewer than two parts,
                        // sSplits[1] throws IndexOutOfRangeException, which the catch reports as
                        // an error. The session is accepted only on an exact, case-sensitive
                        // string match with the value the client sent.
                        if (Helper.Generate_N_Validate_Session(sSplits[0], sSplits[1]) == sSessionId)
                        {                                                       
                            // This call takes no parameters, so every employee who passes the
                            // session check gets the same product list.
                            DataSet dsPr = SqlHelper.ExecuteDataset(connString, "Scheme_Product_Details_Get_Retailer");
                            if (dsPr.Tables.Count > 0 && dsPr.Tables[0].Rows.Count > 0)
                            {
                                foreach (DataRow dr in dsPr.Tables[0].Rows)
                                {
                                    dict = new Dictionary<string, object>();
                                    List<Dictionary<string, object>> dataList1 = new List<Dictionary<string, object>>();
                                    // Every column of the result is copied, so the JSON keys
                                    // follow whatever columns the procedure returns. Only
                                    // ProductImageName and ValidDate are rewritten.
                                    foreach (DataColumn dc in dsPr.Tables[0].Columns)
                                    {
                                        if (dc.ColumnName == "ProductImageName")
                                        {
                                            // Turns the stored file name into a URL. For example,
                                            // " a.jpg " becomes sDomainName +
                                            // "admin/media/product/a.jpg". A DBNull name becomes
                                            // "" through Convert.ToString, which leaves the URL
                                            // ending at the folder.
                                            dict.Add(dc.ColumnName, sDomainName + "admin/media/product/" + Convert.ToString(dr["ProductImageName"]).Trim());
                                        }
                                        else if (dc.ColumnName == "ValidDate")
                                        {
                                            // DBNull becomes an empty string. Other values are
                                            // parsed as dates and written day first. In a .NET
                                            // custom format, "/" is the current culture's date
                                            // separator, so the separator follows the server
                                            // culture.
                                            dict.Add(dc.ColumnName, dr[dc] == DBNull.Value ? "" : Convert.ToDateTime(dr[dc]).ToString("dd/MM/yyyy"));
                                        }
                                        else
                                        {
                                            // DBNull is replaced by "" so the JSON shows an empty
                                            // string rather than a null for missing values.
                                            dict.Add(dc.ColumnName, dr[dc] == DBNull.Value ? "" : dr[dc]);
                                        }
                                    }
                                    dataList.Add(dict);
                                }

                                dictData = new Dictionary<string, object>();
                                dictData.Add("ProductDetails", dataList);
                                dictData.Add("Status", "success");
                                dictData.Add("StatusMsg", "success");
                                finalRow.Add(dictData);
                                // The success payload is an array holding one object, which
                                // matches the array shape of the error payload built in the catch.
                                sJson = oJavaScriptSerializer.Serialize(finalRow);
                                sJson = sJson.Replace(@"\u0026", "&");
                            }
                            else
                            {
                                // An empty product table is reported through the catch as an
                                // error, not as an empty success list.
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
                        throw new Exception("Invalid SessionId or Business Partner Id.");
                    }
                }
                else
                {
                    // When the first table has no rows, the raw request text itself is returned as
                    // the StatusMsg of the error response.
                    throw new Exception(requestData);
                }
            }
            catch (Exception Ex)
            {
                // Each exception thrown above, including the ones thrown on purpose, ends here.
                // The exception message becomes StatusMsg in a one-element array.
                dict = new Dictionary<string, object>();
                dict.Add("Status", "error");
                dict.Add("StatusMsg", Ex.Message.ToString());
                dataList.Add(dict);
                sJson = oJavaScriptSerializer.Serialize(dataList);
            }
            return sJson.Replace(@"u0026", "&").Replace(@"amp;", "");
        }
        /// <summary>
        /// Splits stockistIds on commas and calls Order_Stockist_Save once per entry with orderId
        /// and the entry parsed as Int64. The loop only saves entries at index 1 and above. For
        /// example, "5,7,9" saves 7 and 9. Any exception, such as a non-numeric entry, stops the
        /// remaining saves, and the empty catch returns without any signal to the caller.
        /// </summary>
        protected void orderStockistSave(long orderId, string stockistIds, string connString)
        {
            try
            {
                string[] stockistId = stockistIds.Split(',');
                for (int i = 0; i < stockistId.Length; i++)
                {
                    if (i > 0)
                    {
                        SqlHelper.ExecuteNonQuery(connString, "Order_Stockist_Save", new object[] { orderId, Convert.ToInt64(stockistId[i]) });
                    }

                }
            }
            catch (Exception)
            {
            }


        }
        /// <summary>
        /// Lists schemes for a business partner whose session checks out. The flow is the same as
        /// the product method above, but the login is looked up by BusinessPartnerId, and each
        /// scheme row is projected onto a fixed set of seven keys. The success object carries
        /// responseData and Status but no StatusMsg.
        /// </summary>
        public string BM_Scheme_Type_GetList_4_Retailer_App(string requestData)
        {
            string sJson = "";
            // Serialize List
            var oJavaScriptSerializer = new JavaScriptSerializer();
            var finalRow = new List<Dictionary<string, object>>();
            Dictionary<string, object> dict;
            List<Dictionary<string, object>> dataList = new List<Dictionary<string, object>>();

            try
            {
                Dictionary<string, object> dictData;

                //Converts JSON string to Dataset
                DataSet ds = Helper.convertJsonStringToDataSet(requestData);
                if (ds.Tables[0].Rows.Count > 0)
                {

                    DataTable dtList = ds.Tables[0];

                    //BusinessPartnerId exists or not
                    if (!dtList.Columns.Contains("BusinessPartnerId")) throw new Exception("BusinessPartnerId Missing");
                    if (!dtList.Columns.Contains("SessionID")) throw new Exception("SessionId Missing");
                    if (!dtList.Columns.Contains("DeviceID")) throw new Exception("DeviceID Missing");


                    //Validate business partner with session id
                    string sSalesPersonId = Convert.ToString(dtList.Rows[0]["BusinessPartnerId"]);
                    // Column lookup ignores case, so "SessionId" reads the column whose presence
                    // was checked as "SessionID".
                    string sSessionId = Convert.ToString(dtList.Rows[0]["SessionId"]);

                    string[] strParamList = new string[] { "@BusinessPartnerId" };
                    object[] objValues = new object[] { sSalesPersonId };

                    List<SqlParameter> oSqlParameters = new List<SqlParameter>();
                    oSqlParameters = SqlHelper.Set_SQL_Parameters(strParamList, objValues);
                    // Uses the business-partner login procedure. Its scalar must have the same
                    // two-part, pipe-separated shape as the employee lookup, because it is split
                    // and validated the same way.
                    object objSalesPersonId = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_BusinessPartnerId_4_App_Authentication", oSqlParameters.ToArray());
                    if (objSalesPersonId != null)
                    {
                        string[] sSplits = Convert.ToString(objSalesPersonId).Split('|');
                        if (Helper.Generate_N_Validate_Session(sSplits[0], sSplits[1]) == sSessionId)
                        {
                            // No parameters are passed, so the scheme list does not depend on
                            // which business partner asked.
                            DataSet ds1 = SqlHelper.ExecuteDataset(connString, "SchemeMaster_Get_4_BM");
                            if (ds1.Tables.Count > 0 && ds1.Tables[0].Rows.Count > 0)
                            {
                                foreach (DataRow dr in ds1.Tables[0].Rows)
                                {
                                    dict = new Dictionary<string, object>();
                                    // Each of these columns must exist in the result. A missing
                                    // column makes the DataRow indexer throw, and the catch
                                    // returns an error. Values are copied without DBNull handling.
                                    dict.Add("SchemeId", dr["SchemeId"]);
                                    dict.Add("SchemeName", dr["SchemeName"]);
                                    dict.Add("SchemePhoto", dr["SchemePhoto"]);
                                    dict.Add("SchemeDescription", dr["SchemeDescription"]);
                                    dict.Add("EligibilityCriteriaPrice", dr["EligibilityCriteriaPrice"]);
                                    dict.Add("DivisionId", dr["DivisionId"]);
                                    // The JSON key DivisionName is filled from the
                                    // Product_DivisionName column.
                                    dict.Add("DivisionName", dr["Product_DivisionName"]);
                                    dataList.Add(dict);
                                }

                                dictData = new Dictionary<string, object>();
                                dictData.Add("responseData", dataList);
                                dictData.Add("Status", "success");
                                finalRow.Add(dictData);
                                sJson = oJavaScriptSerializer.Serialize(finalRow);
                                sJson = sJson.Replace(@"\u0026", "&");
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
            catch (Exception Ex)
            {
                dict = new Dictionary<string, object>();
                dict.Add("Status", "error");
                dict.Add("StatusMsg", Ex.Message.ToString());
                dataList.Add(dict);
                sJson = oJavaScriptSerializer.Serialize(dataList);
            }
            // Runs on both the success and the error path. It also turns any "&amp;" in the
            // serialized text back into a plain '&'.
            return sJson.Replace("u0026", "&").Replace("&amp;", "&");
        }
        /// <summary>
        /// Builds one employee's day-by-day tour and attendance sheet for a given month and year.
        /// One visit-count procedure call is made per calendar day, and each returned row is
        /// classified as WO, H, L, A or P, with running totals of each kind. The result is a single
        /// object carrying responseData, Status and the six totals.
        /// </summary>
        public string Get_Monthwise_TourVisit_Statistics_By_BM(string requestData)
        {
            string sJson = "";
            // Serialize List
            var oJavaScriptSerializer = new JavaScriptSerializer();
            var finalRow = new List<Dictionary<string, object>>();
            Dictionary<string, object> dict;
            List<Dictionary<string, object>> dataList = new List<Dictionary<string, object>>();
            try
            {
                Dictionary<string, object> dictData;
                //Converts JSON string to Dataset
                DataSet ds = Helper.convertJsonStringToDataSet(requestData);
                if (ds.Tables[0].Rows.Count > 0)
                {
                    DataTable dtList = ds.Tables[0];

                    //EmployeeId, SessionId, DeviceID, Month and Year exists or not
                    if (!dtList.Columns.Contains("EmployeeId")) throw new Exception("EmployeeId Missing");
                    if (!dtList.Columns.Contains("SessionID")) throw new Exception("SessionId Missing");
                    if (!dtList.Columns.Contains("DeviceID")) throw new Exception("DeviceID Missing");
                    // Month and Year are required in addition to the session fields.
                    if (!dtList.Columns.Contains("Month")) throw new Exception("Month Missing");
                    if (!dtList.Columns.Contains("Year")) throw new Exception("Year Missing");

                    //Validate employee with session id

                    string sEmpId = Convert.ToString(dtList.Rows[0]["EmployeeId"]);
                    string sSessionId = Convert.ToString(dtList.Rows[0]["SessionId"]);
                    // A non-numeric Month or Year makes Convert.ToInt32 throw. A month outside
                    // 1..12 makes DateTime.DaysInMonth throw further down. Both end in the catch
                    // as an error response.
                    int iMonth = Convert.ToInt32(dtList.Rows[0]["Month"]);
                    int iYear = Convert.ToInt32(dtList.Rows[0]["Year"]);

                    string[] strParamList = new string[] { "@EmployeeId" };
                    object[] objValues = new object[] { sEmpId };

                    List<SqlParameter> oSqlParameters = new List<SqlParameter>();
                    oSqlParameters = SqlHelper.Set_SQL_Parameters(strParamList, objValues);
                    object objEmpId = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", oSqlParameters.ToArray());
                    if (objEmpId != null)
                    {
                        string[] sSplits = Convert.ToString(objEmpId).Split('|');
                        if (Helper.Generate_N_Validate_Session(sSplits[0], sSplits[1]) == sSessionId)
                        {
                            //Get Daywise business partner total and visit details

                            int iDaysInMonth = DateTime.DaysInMonth(iYear, iMonth);
                            // Running totals for the whole month. ltotalHalfday counts the days
                            // marked "L". A Sunday adds to ltotalWeekOff whether or not it is also
                            // a holiday.
                            int ltotalHalfday = 0;
                            int ltotalWeekOff = 0;
                            int ltotalFinalAbsent = 0;
                            int ltotalFinalPresent = 0;
                            int ltotalHoliday = 0;
                            // Days run from 1 up to and including the month length. For example, a
                            // 30-day month makes 30 calls to
                            // TourVisitEmployeeBusinessPartnerCount_Monthwise, and each returned
                            // row adds up to three more scalar calls.
                            for (int i = 1; i <= iDaysInMonth; i++)
                            {
                                string[] strParamList1 = new string[] { "@EmployeeId", "@Day", "@Month", "@Year" };
                                // EmployeeId is converted to Int64 here. A non-numeric id throws,
                                // even though the login lookup above passed it as a string.
                                object[] objValues1 = new object[] { Convert.ToInt64(sEmpId), i, iMonth, iYear };
                                oSqlParameters = new List<SqlParameter>();
                                oSqlParameters = SqlHelper.Set_SQL_Parameters(strParamList1, objValues1);
                                DataSet ds2 = SqlHelper.ExecuteDataset(connString, CommandType.StoredProcedure, "TourVisitEmployeeBusinessPartnerCount_Monthwise", oSqlParameters.ToArray());
                                if (ds2.Tables.Count > 0 && ds2.Tables[0].Rows.Count > 0)
                                {
                                    foreach (DataRow dr2 in ds2.Tables[0].Rows)
                                    {
                                        string attendance = "";

                                        dict = new Dictionary<string, object>();
                                        dict.Add("RowNumber", dr2["Rownumber"].ToString());
                                        dict.Add("TotalBP", dr2["TotalBP"].ToString());
                                        dict.Add("VisitBP", dr2["VisitBP"].ToString());
                                        dict.Add("sDay", dr2["iDay"].ToString());
                                        dict.Add("sMonth", dr2["iMonth"].ToString());
                                        dict.Add("sYear", dr2["iYear"].ToString());
                                        dict.Add("EmployeeId", dr2["EmployeeId"].ToString());
                                        // tmpMonth holds the zero-padded day and tmpMth the
                                        // zero-padded month. For example, day 5 of month 3 gives
                                        // "05" and "03", so sTourDate reads "05-03-" followed by
                                        // the year, in day-month-year order.
                                        string tmpMonth = dr2["iDay"].ToString().Length == 1 ? "0" + dr2["iDay"].ToString() : dr2["iDay"].ToString();
                                        string tmpMth = dr2["iMonth"].ToString().Length == 1 ? "0" + dr2["iMonth"].ToString() : dr2["iMonth"].ToString();
                                        string sTourDate = tmpMonth + "-" + tmpMth + "-" + dr2["iYear"].ToString();
                                        //Checking employee have leave on that date
                                        object chkEmployeeLeave = SqlHelper.ExecuteScalar(connString, "EmployeeLeave_Details_Get_By_EmployeeId_V1", new object[] { Convert.ToInt64(dr2["EmployeeId"]), sTourDate });
                                        // A null scalar (no row) is converted to 0 by
                                        // Convert.ToInt16, so it counts as no leave, the same as
                                        // DBNull. Any non-zero value marks a leave day.
                                        bool haveLeave = (chkEmployeeLeave != DBNull.Value && Convert.ToInt16(chkEmployeeLeave) != 0);
                                        //Checking employee have holiday on that date
                                        object haveHoliday = SqlHelper.ExecuteScalar(connString, "Get_Holiday_Details_StateWise_By_EmployeeID_Date_Wise", new object[] { Convert.ToInt64(sEmpId), tmpMonth, tmpMth, dr2["iYear"].ToString() });
                                        // The holiday check comes before the leave check. A day
                                        // that is both a holiday and a leave day is therefore
                                        // never marked "L".
                                        if ((haveHoliday != DBNull.Value && Convert.ToInt32(haveHoliday) > 0))
                                        {
                                            DateTime d = new DateTime(Convert.ToInt32(dr2["iYear"].ToString()), Convert.ToInt32(tmpMth), Convert.ToInt32(tmpMonth));
                                            // The "ddd" format gives the current culture's
                                            // abbreviated day name. The comparison only matches
                                            // Sundays when that name is "Sun".
                                            if (d.ToString("ddd") == "Sun")
                                            {
                                                // The holiday query already said this Sunday is a
                                                // holiday, but it is still recorded as a week off.
                                                ltotalWeekOff++;// count the sunday as week off dosent consider as of absent
                                                dict.Add("Attendance", "WO");
                                            }
                                            else
                                            {
                                                dict.Add("Attendance", "H");
                                                ltotalHoliday++;
                                            }
                                        }
                                        else if (haveLeave)
                                        {
                                            // The leave branch writes "L" straight into the
                                            // dictionary and leaves the local attendance variable
                                            // at "".
                                            dict.Add("Attendance", "L");
                                            ltotalHalfday++;
                                        }
                                        else
                                        {
                                            int iDay = Convert.ToInt32(dr2["iDay"]);
                                            int iMon = Convert.ToInt32(dr2["iMonth"]);
                                            int iYea = Convert.ToInt32(dr2["iYear"]);
                                            DateTime d = new DateTime(iYea, iMon, iDay);
                                            // A Sunday with no holiday and no leave is a week off,
                                            // so no attendance lookup is made for it.
                                            if (d.ToString("ddd") == "Sun")
                                            {
                                                attendance = "WO";
                                                ltotalWeekOff++; // count the sunday as week off dosent consider as of absent
                                            }
                                            else
                                            {
                                                object strDayAttendance = SqlHelper.ExecuteScalar(connString, "BM_Reports_Attendance_Statistics", new object[] { iDay, iMon, iYea, Convert.ToInt64(dr2["EmployeeId"].ToString()) });
                                                // DBNull, null or a zero count gives "A". Any
                                                // non-zero count gives "P". A non-numeric scalar
                                                // makes Convert.ToInt16 throw, which ends in the
                                                // catch.
                                                attendance = Convert.ToString(strDayAttendance == DBNull.Value ? "A" : strDayAttendance == null ? "A" : Convert.ToInt16(strDayAttendance.ToString()) == 0 ? "A" : "P");
                                                if (attendance == "A")
                                                {
                                                    ltotalFinalAbsent++;
                                                }
                                                else if (attendance == "P")
                                                {
                                                    ltotalFinalPresent++;
                                                }
                                            }

                                            dict.Add("Attendance", attendance);
                                        }

                                        // An empty or DBNull OrderCnt or OrderValue is sent as
                                        // "0". All values are sent as strings.
                                        dict.Add("OrderCnt", attendance == "L" ? "0" : (string.IsNullOrEmpty(Convert.ToString(dr2["OrderCnt"])) ? "0" : Convert.ToString(dr2["OrderCnt"])));
                                        dict.Add("OrderValue", attendance == "L" ? "0" : (string.IsNullOrEmpty(Convert.ToString(dr2["OrderValue"])) ? "0" : Convert.ToString(dr2["OrderValue"])));
                                        dataList.Add(dict);
                                    }
                                }
                                else
                                {
                                    // A single day for which the procedure returns no rows aborts
                                    // the whole month. The exception skips every remaining day and
                                    // ends in the catch.
                                    throw new Exception("No Records Found.");
                                }
                            }
                            // This check is reached only after every day has returned rows, so at
                            // that point dataList holds at least one entry per day.
                            if (dataList.Count > 0)
                            {
                                ltotalFinalAbsent = ltotalFinalAbsent > 0 ? ltotalFinalAbsent : 0;

                                dictData = new Dictionary<string, object>();
                                dictData.Add("responseData", dataList);
                                dictData.Add("Status", "success");
                                // Every total is sent as its decimal string, with "0" for zero.
                                // For example, 4 absences send "4".
                                dictData.Add("TotalDays", iDaysInMonth.ToString() == "" || iDaysInMonth.ToString() == "0" ? "0" : iDaysInMonth.ToString());
                                dictData.Add("TotalAbsent", ltotalFinalAbsent.ToString() == "" || ltotalFinalAbsent.ToString() == "0" ? "0" : ltotalFinalAbsent.ToString());
                                dictData.Add("TotalPresent", ltotalFinalPresent.ToString() == "" || ltotalFinalPresent.ToString() == "0" ? "0" : ltotalFinalPresent.ToString());
                                dictData.Add("TotalWeekOff", ltotalWeekOff.ToString() == "" || ltotalWeekOff.ToString() == "0" ? "0" : ltotalWeekOff.ToString());
                                dictData.Add("TotalLeave", ltotalHalfday.ToString() == "" || ltotalHalfday.ToString() == "0" ? "0" : ltotalHalfday.ToString());
                                dictData.Add("TotalHoliday", ltotalHoliday.ToString() == "" || ltotalHoliday.ToString() == "0" ? "0" : ltotalHoliday.ToString());
                                finalRow.Add(dictData);
                                sJson = oJavaScriptSerializer.Serialize(finalRow);
                                sJson = sJson.Replace(@"\u0026", "&").Replace(@"\u003c", "<").Replace(@"\u003e", ">");
                            }
                            else
                            {
                                dictData = new Dictionary<string, object>();
                                dictData.Add("Status", "error");
                                dictData.Add("StatusMsg", "No Recored Found.");
                                finalRow.Add(dictData);
                                sJson = oJavaScriptSerializer.Serialize(finalRow);
                                sJson = sJson.Replace(@"\u0026", "&").Replace(@"\u003c", "<").Replace(@"\u003e", ">");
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
            catch (Exception Ex)
            {
                dict = new Dictionary<string, object>();
                dict.Add("Status", "error");
                dict.Add("StatusMsg", Ex.Message.ToString());
                dataList.Add(dict);
                sJson = oJavaScriptSerializer.Serialize(dataList);
            }
            return sJson.Replace(@"u0026", "&");
        }
        /// <summary>
        /// Builds the same monthly day sheet as the BM method, but for several employees at once.
        /// The first request table carries the caller's session and period, and the second lists
        /// the EmployeeIds wanted. Each wanted id that is also returned by Total_BM_FINDOUT_BY_RM
        /// for the caller gets one entry with its code, name, MonthWise list and totals.
        /// </summary>
        public string Get_Monthwise_TourVisit_Statistics_By_RM(string requestData)
        {
            string sJson = "";
            // Serialize List
            var oJavaScriptSerializer = new JavaScriptSerializer();
            var finalRow = new List<Dictionary<string, object>>();
            Dictionary<string, object> dict;
            List<Dictionary<string, object>> dataList = new List<Dictionary<string, object>>();
            Dictionary<string, object> dictEmp;
            List<Dictionary<string, object>> dictEmpList = new List<Dictionary<string, object>>();

            try
            {
                Dictionary<string, object> dictData;
                //Converts JSON string to Dataset
                DataSet ds = Helper.convertJsonStringToDataSet(requestData);
                if (ds.Tables[0].Rows.Count > 0)
                {
                    DataTable dtList = ds.Tables[0];
                    // The request must contain a second table. If it is missing, Tables[1] throws,
                    // and the catch reports an error.
                    DataTable dtEmp = ds.Tables[1];
                    //EmployeeId, SessionId, DeviceID, Month and Year exists or not
                    if (!dtList.Columns.Contains("EmployeeId")) throw new Exception("EmployeeId Missing");
                    if (!dtList.Columns.Contains("SessionID")) throw new Exception("SessionId Missing");
                    if (!dtList.Columns.Contains("DeviceID")) throw new Exception("DeviceID Missing");
                    if (!dtList.Columns.Contains("Month")) throw new Exception("Month Missing");
                    if (!dtList.Columns.Contains("Year")) throw new Exception("Year Missing");
                    // The second table needs an EmployeeId column. Its rows name the employees to
                    // report on.
                    if (!dtEmp.Columns.Contains("EmployeeId")) throw new Exception("EmployeeId Missing");

                    //Validate employee with session id

                    string sEmpId = Convert.ToString(dtList.Rows[0]["EmployeeId"]);
                    string sSessionId = Convert.ToString(dtList.Rows[0]["SessionId"]);
                    int iMonth = Convert.ToInt32(dtList.Rows[0]["Month"]);
                    int iYear = Convert.ToInt32(dtList.Rows[0]["Year"]);

                    string[] strParamList = new string[] { "@EmployeeId" };
                    object[] objValues = new object[] { sEmpId };

                    List<SqlParameter> oSqlParameters = new List<SqlParameter>();
                    oSqlParameters = SqlHelper.Set_SQL_Parameters(strParamList, objValues);
                    object objEmpId = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", oSqlParameters.ToArray());
                    if (objEmpId != null)
                    {
                        string[] sSplits = Convert.ToString(objEmpId).Split('|');
                        if (Helper.Generate_N_Validate_Session(sSplits[0], sSplits[1]) == sSessionId)
                        {

                            // Total_BM_FINDOUT_BY_RM is called again for every requested row, with
                            // the caller's own id. A requested id is reported only if it appears
                            // in that result. Ids that do not appear are silently dropped.
                            foreach (DataRow dr1 in dtEmp.Rows)
                            {
                                //Get employees under the RM
                                DataSet ds1 = SqlHelper.ExecuteDataset(connString, "Total_BM_FINDOUT_BY_RM", new object[] { Convert.ToInt64(sEmpId) });
                                foreach (DataRow dr in ds1.Tables[0].Rows)
                                {
                                    int iDaysInMonth = 0;
                                    // Ids are matched as strings, so the two sides must render
                                    // identically. For example, "12" does not match "012".
                                    if (dr1["EmployeeId"].ToString() == dr["EmployeeId"].ToString())
                                    {
                                        string EMPID = dr1["EmployeeId"].ToString();
                                        dictEmp = new Dictionary<string, object>();
                                        // A fresh day list is started for each matched employee,
                                        // so the day sheets of different employees are kept apart.
                                        dataList = new List<Dictionary<string, object>>();
                                        dictEmp.Add("EmployeeId", dr["EmployeeId"].ToString());
                                        dictEmp.Add("EmployeeCode", dr["EmployeeCode"].ToString());
                                        dictEmp.Add("EmployeeName", dr["EmpName"].ToString());


                                        iDaysInMonth = DateTime.DaysInMonth(iYear, iMonth);
                                        // The totals are reset for each matched employee, so each
                                        // employee's totals cover only their own days.
                                        int ltotalHalfday = 0;
                                        int ltotalWeekOff = 0;
                                        int ltotalFinalAbsent = 0;
                                        int ltotalFinalPresent = 0;
                                        int ltotalHoliday = 0;
                                        for (int i = 1; i <= iDaysInMonth; i++)
                                        {
                                            // One dictionary per day is added to the list even
                                            // when the procedure returns no rows. Such a day
                                            // appears as an empty object in MonthWise, instead of
                                            // aborting the response as the BM method does.
                                            dict = new Dictionary<string, object>();

                                            //Get Daywise business partner total and visit details
                                            string[] strParamList1 = new string[] { "@EmployeeId", "@Day", "@Month", "@Year" };
                                            object[] objValues1 = new object[] { Convert.ToInt64(EMPID), i, iMonth, iYear };
                                            oSqlParameters = new List<SqlParameter>();
                                            oSqlParameters = SqlHelper.Set_SQL_Parameters(strParamList1, objValues1);
                                            DataSet ds2 = SqlHelper.ExecuteDataset(connString, CommandType.StoredProcedure, "TourVisitEmployeeBusinessPartnerCount_Monthwise", oSqlParameters.ToArray());
                                            if (ds2.Tables.Count > 0 && ds2.Tables[0].Rows.Count > 0)
                                            {
                                                // All rows for a day write into the same dictionary.
                                                // A second row would add the same keys again, and
                                                // Dictionary.Add would throw ArgumentException,
                                                // which ends in the catch.
                                                foreach (DataRow dr2 in ds2.Tables[0].Rows)
                                                {
                                                    string strDayAttendance = "";

                                                    dict.Add("RowNumber", dr2["Rownumber"].ToString());
                                                    dict.Add("TotalBP", dr2["TotalBP"].ToString());
                                                    dict.Add("VisitBP", dr2["VisitBP"].ToString());
                                                    dict.Add("sDay", dr2["iDay"].ToString());
                                                    dict.Add("sMonth", dr2["iMonth"].ToString());
                                                    dict.Add("sYear", dr2["iYear"].ToString());
                                                    dict.Add("EmployeeId", dr2["EmployeeId"].ToString());
                                                    string tmpMonth = dr2["iDay"].ToString().Length == 1 ? "0" + dr2["iDay"].ToString() : dr2["iDay"].ToString();
                                                    string tmpMth = dr2["iMonth"].ToString().Length == 1 ? "0" + dr2["iMonth"].ToString() : dr2["iMonth"].ToString();
                                                    string sTourDate = tmpMonth + "-" + tmpMth + "-" + dr2["iYear"].ToString();
                                                    //Checking employee have leave on that date
                                                    object chkEmployeeLeave = SqlHelper.ExecuteScalar(connString, "EmployeeLeave_Details_Get_By_EmployeeId_V1", new object[] { Convert.ToInt64(EMPID), sTourDate });
                                                    bool haveLeave = (chkEmployeeLeave != DBNull.Value && Convert.ToInt16(chkEmployeeLeave) != 0);
                                                    //Checking employee have holiday on that date
                                                    object haveHoliday = SqlHelper.ExecuteScalar(connString, "Get_Holiday_Details_StateWise_By_EmployeeID_Date_Wise", new object[] { Convert.ToInt64(EMPID), tmpMonth, tmpMth, dr2["iYear"].ToString() });
                                                    // The classification order is the same as in the BM
                                                    // method: holiday (WO on Sunday, otherwise H), then
                                                    // leave (L), then Sunday (WO), then the attendance
                                                    // lookup (A or P).
                                                    if ((haveHoliday != DBNull.Value && Convert.ToInt32(haveHoliday) > 0))
                                                    {
                                                        DateTime d = new DateTime(Convert.ToInt32(dr2["iYear"].ToString()), Convert.ToInt32(tmpMth), Convert.ToInt32(tmpMonth));
                                                        if (d.ToString("ddd") == "Sun")
                                                        {
                                                            ltotalWeekOff++;// count the sunday as week off dosent consider as of absent
                                                            dict.Add("Attendance", "WO");
                                                        }
                                                        else
                                                        {
                                                            dict.Add("Attendance", "H");
                                                            ltotalHoliday++;
                                                        }
                                                    }
                                                    else if (haveLeave)
                                                    {
                                                        dict.Add("Attendance", "L");
                                                        ltotalHalfday++;
                                                    }
                                                    else
                                                    {
                                                        object strDayAttendance1 = null;
                                                        int iDay = Convert.ToInt32(dr2["iDay"]);
                                                        int iMon = Convert.ToInt32(dr2["iMonth"]);
                                                        int iYea = Convert.ToInt32(dr2["iYear"]);
                                                        DateTime d = new DateTime(iYea, iMon, iDay);
                                                        if (d.ToString("ddd") == "Sun")
                                                        {
                                                            strDayAttendance = "WO";
                                                            ltotalWeekOff++; // count the sunday as week off dosent consider as of absent
                                                        }
                                                        else
                                                        {
                                                            strDayAttendance1 = SqlHelper.ExecuteScalar(connString, "BM_Reports_Attendance_Statistics", new object[] { iDay, iMon, iYea, Convert.ToInt64(EMPID) });
                                                            // DBNull, null or a zero count gives "A". Any
                                                            // non-zero count gives "P".
                                                            strDayAttendance = Convert.ToString(strDayAttendance1 == DBNull.Value ? "A" : strDayAttendance1 == null ? "A" : Convert.ToInt16(strDayAttendance1.ToString()) == 0 ? "A" : "P");
                                                            if (strDayAttendance == "A")
                                                            {
                                                                ltotalFinalAbsent++;
                                                            }
                                                            else if (strDayAttendance == "P")
                                                            {
                                                                ltotalFinalPresent++;
                                                            }
                                                        }
                                                        dict.Add("Attendance", strDayAttendance);
                                                    }
                                                    // Empty or DBNull order figures are sent as "0".
                                                    dict.Add("OrderCnt", strDayAttendance == "L" ? "0" : (string.IsNullOrEmpty(Convert.ToString(dr2["OrderCnt"])) ? "0" : Convert.ToString(dr2["OrderCnt"])));
                                                    dict.Add("OrderValue", strDayAttendance == "L" ? "0" : (string.IsNullOrEmpty(Convert.ToString(dr2["OrderValue"])) ? "0" : Convert.ToString(dr2["OrderValue"])));
                                                }
                                            }
                                            dataList.Add(dict);
                                        }
                                        ltotalFinalAbsent = ltotalFinalAbsent <= 0 ? 0 : ltotalFinalAbsent;
                                        // The totals for each employee are sent as plain decimal
                                        // strings next to that employee's MonthWise list.
                                        dictEmp.Add("MonthWise", dataList);
                                        dictEmp.Add("TotalAbsent", ltotalFinalAbsent.ToString());
                                        dictEmp.Add("TotalPresent", ltotalFinalPresent.ToString());
                                        dictEmp.Add("TotalWeekOff", ltotalWeekOff.ToString());
                                        dictEmp.Add("TotalLeave", ltotalHalfday.ToString());
                                        dictEmp.Add("TotalHoliday", ltotalHoliday.ToString());
                                        dictEmpList.Add(dictEmp);
                                    }
                                }

                            }
                            // The response is an error when none of the requested ids matched an
                            // employee returned for the caller.
                            if (dictEmpList.Count > 0)
                            {
                                dictData = new Dictionary<string, object>();
                                dictData.Add("responseData", dictEmpList);
                                dictData.Add("Status", "success");
                                finalRow.Add(dictData);
                                sJson = oJavaScriptSerializer.Serialize(finalRow);
                                sJson = sJson.Replace(@"\u0026", "&").Replace(@"\u003c", "<").Replace(@"\u003e", ">");
                            }
                            else
                            {
                                dictData = new Dictionary<string, object>();
                                dictData.Add("Status", "error");
                                dictData.Add("StatusMsg", "No Recored Found.");
                                finalRow.Add(dictData);
                                sJson = oJavaScriptSerializer.Serialize(finalRow);
                                sJson = sJson.Replace(@"\u0026", "&").Replace(@"\u003c", "<").Replace(@"\u003e", ">");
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
                    throw new Exception(requestData);
                }

            }
            catch (Exception Ex)
            {
                dict = new Dictionary<string, object>();
                dict.Add("Status", "error");
                dict.Add("StatusMsg", Ex.Message.ToString());
                dataList.Add(dict);
                sJson = oJavaScriptSerializer.Serialize(dataList);
            }
            return sJson.Replace(@"u0026", "&");
        }
    }
}
