/*
 * Four service endpoints on the partial service class, each of which turns a JSON request into a
 * DataSet, checks the caller's session against a value derived from the stored login record, calls
 * stored procedures and replies with a JavaScriptSerializer JSON array carrying a Status of
 * "success" or "error". One builds a per-day attendance and visit calendar for a month, with
 * totals per category. Two read and update invoice claims, and for those the caller must equal the
 * approver that a private helper resolves by walking one or two parent levels. The last lists
 * distinct business partner areas for an employee. Every validation failure is thrown and caught
 * in the same method and becomes one error entry holding the exception message.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Net.Mail;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Web.Script.Serialization;
using static SynoLia.Service1;
using System.Net.Cache;
using static System.Collections.Specialized.BitVector32;

namespace SynoLia
{
    public partial class Service1 : IService1
    {
        #region RM
        /// <summary>
        /// Builds one entry per day of the requested month and classifies each day in a fixed
        /// order. A holiday comes first: on a Sunday it counts as week off, otherwise as H.
        /// Approved leave (L) is next, then plain Sundays (WO). Any other day goes through the
        /// field-work lookup, which gives P or A from the attendance statistic. Five counters tally
        /// the categories for the summary object.
        /// </summary>
        public string getRMMonthly_TourVisit_Report(string requestData)
        {
            string replyString = "";

            JavaScriptSerializer js = new JavaScriptSerializer();
            // On success m_row collects one dictionary per day; when an exception is caught it
            // receives the single error dictionary instead.
            List<Dictionary<string, object>> m_row = new List<Dictionary<string, object>>();
            Dictionary<string, object> row;

            // m_row_main wraps the day list and the totals into a one-element array, so a
            // successful reply is a JSON array whose only object holds responseData and the
            // counts.
            List<Dictionary<string, object>> m_row_main = new List<Dictionary<string, object>>();

            try
            {
                Dictionary<string, object> mainrow;

                // Only the first table and its first row are read. A request that converts to no
                // tables fails on ds.Tables[0] and ends in the catch block.
                DataSet ds = Helper.convertJsonStringToDataSet(requestData);
                if (ds.Tables[0].Rows.Count > 0)
                {
                    DataTable dt = ds.Tables[0];
                    // DataTable column lookup falls back to case-insensitive matching, so the
                    // check for "SessionID" and the later read of "SessionId" reach the same
                    // column.
                    if (!dt.Columns.Contains("EmployeeId")) { throw new Exception("EmployeeId Missing"); }
                    if (!dt.Columns.Contains("SessionID")) { throw new Exception("SessionId Missing"); }
                    if (!dt.Columns.Contains("DeviceID")) { throw new Exception("DeviceID Missing"); }
                    if (!dt.Columns.Contains("Month")) { throw new Exception("Month Missing"); }
                    if (!dt.Columns.Contains("Year")) { throw new Exception("Year Missing"); }

                    string EmployeeId = Convert.ToString(dt.Rows[0]["EmployeeId"]);
                    string SessionId = Convert.ToString(dt.Rows[0]["SessionId"]);
                    // Month and Year must convert to integers. A month outside 1 to 12 makes
                    // DaysInMonth below throw, and its message is returned as the error.
                    int sMonth = Convert.ToInt32(dt.Rows[0]["Month"]);
                    int sYear = Convert.ToInt32(dt.Rows[0]["Year"]);


                                            //Validation_by_SessionId_N_EmployeeId
                    string[] VP = { "@EmployeeId" };
                    object[] VO = { EmployeeId };
                    List<SqlParameter> VL = new List<SqlParameter>();
                    VL = SqlHelper.Set_SQL_Parameters(VP, VO);
                    // The employee's stored login record comes back as one value. Its first two
                    // pipe-separated parts feed Helper.Generate_N_Validate_Session, and the
                    // request passes only when that result equals the SessionId sent by the
                    // client.
                    var _responseValidation = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", VL.ToArray());                    
                    if (_responseValidation != null)
                    {
                        // A record without a pipe splits into one element, so reading
                        // valSeesionEmp[1] throws and the request ends in the error reply.
                        string[] valSeesionEmp = Convert.ToString(_responseValidation).Split('|');

                        if (Helper.Generate_N_Validate_Session(valSeesionEmp[0], valSeesionEmp[1]) == SessionId)
                        {
                            // DayCIn is between 28 and 31, and the loop adds exactly one entry per
                            // day, so the day list always has that many entries.
                            var DayCIn = DateTime.DaysInMonth(sYear, sMonth);
                            int leaveTotalCount = 0;
                            int leaveTotalCountWO = 0;
                            int leaveTotalCountA = 0;
                            int leaveTotalCountP = 0;
                            int leaveTotalCountH = 0;
                            
                            for (int k = 1; k <= DayCIn; k++)
                            {
                                string flag = "";
                                // Day and month are zero-padded to two digits. Day 5 of month 3
                                // gives "05" and "03", and the date string is "05-03-" followed by
                                // the year.
                                string iDay = k.ToString().Length == 1 ? "0" + k.ToString() : k.ToString();
                                string iMonth = sMonth.ToString().Length == 1 ? "0" + sMonth.ToString() : sMonth.ToString();
                                string sDatesel = iDay + "-" + iMonth + "-" + sYear.ToString();
                                // The leave lookup takes the employee id and the dd-MM-yyyy
                                // string. Any value that is not DBNull and not 0 marks the day as
                                // leave.
                                object _EmployeeLeave_Details_Get_By_EmployeeId_V1 = SqlHelper.ExecuteScalar(connString, "EmployeeLeave_Details_Get_By_EmployeeId_V1", Convert.ToInt64(EmployeeId), sDatesel);
                                bool isLeave = _EmployeeLeave_Details_Get_By_EmployeeId_V1 != DBNull.Value && Convert.ToInt16(_EmployeeLeave_Details_Get_By_EmployeeId_V1) != 0 ? true : false;

                                // The holiday lookup takes day, month and year as separate
                                // strings, and a positive count marks a holiday. Holiday is tested
                                // before leave, so a day that is both counts only as a holiday.
                                object _Holiday_Details_get_By_EmployeeId_Date = SqlHelper.ExecuteScalar(connString, "Get_Holiday_Details_StateWise_By_EmployeeID_Date_Wise", Convert.ToInt64(EmployeeId), iDay, iMonth, sYear.ToString());
                                bool isHoliday = _Holiday_Details_get_By_EmployeeId_Date != DBNull.Value && Convert.ToInt32(_Holiday_Details_get_By_EmployeeId_Date) > 0 ? true : false;

                                row = new Dictionary<string, object>();

                                if (isHoliday)
                                { 
                                    // "ddd" gives the current culture's abbreviated day name, so
                                    // the Sunday test relies on that name being "Sun".
                                    DateTime currentDate1 = new DateTime(Convert.ToInt32(sYear.ToString()), Convert.ToInt32(iMonth), Convert.ToInt32(iDay));

                                    // A Sunday holiday goes to the week-off counter rather than
                                    // the holiday counter, so each Sunday adds to exactly one of
                                    // the two.
                                    if (currentDate1.ToString("ddd") == "Sun")
                                    {
                                        leaveTotalCountWO++;
                                        row.Add("RowNumber", k.ToString());
                                        row.Add("TotalBP", "0");
                                        row.Add("VisitBP", "0");
                                        row.Add("sDay", k.ToString());
                                        row.Add("sMonth", sMonth.ToString());
                                        row.Add("sYear", sYear.ToString());
                                        row.Add("EmployeeId", EmployeeId);
                                        row.Add("OrderCnt", "0");
                                        row.Add("OrderValue", "0");
                                        row.Add("Attendance", "WO");
                                    }
                                    else
                                    {
                                        row.Add("RowNumber", k.ToString());
                                        row.Add("TotalBP", "0");
                                        row.Add("VisitBP", "0");
                                        row.Add("sDay", k.ToString());
                                        row.Add("sMonth", sMonth.ToString());
                                        row.Add("sYear", sYear.ToString());
                                        row.Add("EmployeeId", EmployeeId);
                                        row.Add("OrderCnt", "0");
                                        row.Add("OrderValue", "0");
                                        row.Add("Attendance", "H");
                                        leaveTotalCountH++;
                                    }
                                }
                                else if (isLeave)
                                {
                                    row.Add("RowNumber", k.ToString());
                                    row.Add("TotalBP", "0");
                                    row.Add("VisitBP", "0");
                                    row.Add("sDay", k.ToString());
                                    row.Add("sMonth", sMonth.ToString());
                                    row.Add("sYear", sYear.ToString());
                                    row.Add("EmployeeId", EmployeeId);
                                    row.Add("OrderCnt", "0");
                                    row.Add("OrderValue", "0");
                                    row.Add("Attendance", "L");
                                    leaveTotalCount++;
                                }
                                else
                                {
                                    int currentDate_D = k;
                                    int currentDate_M = sMonth;
                                    int currentDate_Y = sYear;
                                    // This branch covers days that are neither holiday nor leave.
                                    // Sundays are marked week off without any visit query, and
                                    // every other day asks for its visit counts.
                                    DateTime currentDate = new DateTime(currentDate_Y, currentDate_M, currentDate_D);

                                    if (currentDate.ToString("ddd") == "Sun")
                                    {
                                        row.Add("RowNumber", k.ToString());
                                        row.Add("TotalBP", "0");
                                        row.Add("VisitBP", "0");
                                        row.Add("sDay", k.ToString());
                                        row.Add("sMonth", sMonth.ToString());
                                        row.Add("sYear", sYear.ToString());
                                        row.Add("EmployeeId", EmployeeId);
                                        row.Add("OrderCnt", "0");
                                        row.Add("OrderValue", "0");
                                        row.Add("Attendance", "WO");
                                        leaveTotalCountWO++;
                                    }
                                    else
                                    {

                                        // Day, month and year go in as integers here, unlike the
                                        // string forms used by the leave and holiday lookups.
                                        string[] P = { "@EmployeeId","@Day","@Month", "@Year" };
                                        object[] O = { Convert.ToInt64(EmployeeId),k,sMonth,sYear };
                                        List<SqlParameter> L = new List<SqlParameter>();
                                        L = SqlHelper.Set_SQL_Parameters(P, O);


                                        // The first table supplies that day's visit and order
                                        // figures. When it is missing or empty, the day is marked
                                        // absent with zero counts.
                                        DataSet dsTotalAtt = SqlHelper.ExecuteDataset(connString, CommandType.StoredProcedure, "TourVisitEmployeeBusinessPartnerCount_1Days_JoinFieldWork_By_RM", L.ToArray());
                                        if (dsTotalAtt.Tables.Count > 0 && dsTotalAtt.Tables[0].Rows.Count > 0)
                                        {
                                            foreach (DataRow dr in dsTotalAtt.Tables[0].Rows)
                                            {
                                                // Each key is added once per result row, so the
                                                // dictionary holds the figures of a single row. Day,
                                                // month, year and employee come from the row here,
                                                // not from the loop variables.
                                                row.Add("RowNumber", dr["Rownumber"].ToString());
                                                row.Add("TotalBP", dr["TotalBP"].ToString());
                                                row.Add("VisitBP", dr["VisitBP"].ToString());
                                                row.Add("sDay", dr["iDay"].ToString());
                                                row.Add("sMonth", dr["iMonth"].ToString());
                                                row.Add("sYear", dr["iYear"].ToString());
                                                row.Add("EmployeeId", dr["EmployeeId"].ToString());
                                                // flag is still "" at this point, so the order count
                                                // and value come from the row, with null or empty
                                                // mapped to "0".
                                                row.Add("OrderCnt", flag == "L" ? "0" : string.IsNullOrEmpty(Convert.ToString(dr["OrderCnt"])) ? "0" : Convert.ToString(dr["OrderCnt"]));
                                                row.Add("OrderValue", flag == "L" ? "0" : string.IsNullOrEmpty(Convert.ToString(dr["OrderValue"])) ? "0" : Convert.ToString(dr["OrderValue"]));
                                                object _response = SqlHelper.ExecuteScalar(connString, "RM_Reports_Attendance_Statistics", k, sMonth, sYear, Convert.ToInt64(EmployeeId));
                                                // The attendance statistic decides the mark. Null,
                                                // DBNull or 0 give "A", any other number gives "P",
                                                // and a non-numeric value makes Convert.ToInt16
                                                // throw. A value of 2, for example, gives "P" and
                                                // adds one to the present count.
                                                flag = Convert.ToString(_response == DBNull.Value ? "A" : _response == null ? "A" : Convert.ToInt16(_response.ToString()) == 0 ? "A" : "P");
                                                if (flag == "P") { leaveTotalCountP++; }
                                                else { flag = "A"; leaveTotalCountA++; }
                                                row.Add("Attendance", flag);
                                            }
                                        }
                                        else
                                        {
                                            row.Add("RowNumber", k.ToString());
                                            row.Add("TotalBP", "0");
                                            row.Add("VisitBP", "0");
                                            row.Add("sDay", k.ToString());
                                            row.Add("sMonth", sMonth.ToString());
                                            row.Add("sYear", sYear.ToString());
                                            row.Add("EmployeeId", EmployeeId);
                                            row.Add("OrderCnt", "0");
                                            row.Add("OrderValue", "0");
                                            row.Add("Attendance", "A");
                                            leaveTotalCountA++;
                                        }
                                    }

                                                                    }
                                // Every branch fills the same ten keys, so all entries share one
                                // shape whatever their category.
                                m_row.Add(row);
                            }

                            if (m_row.Count > 0)
                            {
                                leaveTotalCountA = leaveTotalCountA > 0 ? leaveTotalCountA : 0;
                                mainrow = new Dictionary<string, object>();
                                mainrow.Add("responseData", m_row);
                                mainrow.Add("Status", "success");
                                // Totals are sent as strings, with zero written as "0". For
                                // example, a 30-day month with 4 Sundays, 1 weekday holiday, 2
                                // leave days, 20 present and 3 absent days reports those figures
                                // next to TotalDays "30".
                                mainrow.Add("TotalDays", (DayCIn.ToString() == "" || DayCIn.ToString() == "0" ? "0" : DayCIn.ToString()));
                                mainrow.Add("TotalAbsent", (leaveTotalCountA.ToString() == "" || leaveTotalCountA.ToString() == "0" ? "0" : leaveTotalCountA.ToString()));
                                mainrow.Add("TotalPresent", (leaveTotalCountP.ToString() == "" || leaveTotalCountP.ToString() == "0" ? "0" : leaveTotalCountP.ToString()));
                                mainrow.Add("TotalWeekOff", (leaveTotalCountWO.ToString() == "" || leaveTotalCountWO.ToString() == "0" ? "0" : leaveTotalCountWO.ToString()));
                                mainrow.Add("TotalLeave", (leaveTotalCount.ToString() == "" || leaveTotalCount.ToString() == "0" ? "0" : leaveTotalCount.ToString()));
                                mainrow.Add("TotalHoliday", (leaveTotalCountH.ToString() == "" || leaveTotalCountH.ToString() == "0" ? "0" : leaveTotalCountH.ToString()));
                                
                                
                                m_row_main.Add(mainrow);
                                replyString = js.Serialize(m_row_main);
                                // Undoes the serializer's escaping of &, < and > in the success
                                // reply.
                                replyString = replyString.Replace("\\u0026", "&").Replace("\\u003c", "<").Replace("\\u003e", ">");
                            }
                            else
                            {
                                mainrow = new Dictionary<string, object>();
                                mainrow.Add("Status", "error");
                                mainrow.Add("StatusMsg", "No Recored Found.");
                                m_row_main.Add(mainrow);
                                replyString = js.Serialize(m_row_main);
                                replyString = replyString.Replace("\\u0026", "&").Replace("\\u003c", "<").Replace("\\u003e", ">");
                            }
                        }
                        else { throw new Exception("Invalid SessionId or SessionId is not valid."); }
                    }
                    else { throw new Exception("Invalid SessionId or SessionId is not valid."); }
                }
                else { throw new Exception(requestData); }
            }
            catch (Exception ex)
            {
                // Any exception becomes a single error object whose StatusMsg is the exception
                // message, including the validation messages thrown above. An empty first table
                // returns the raw request text as that message.
                row = new Dictionary<string, object>();
                row.Add("Status", "error");
                row.Add("StatusMsg", ex.Message.ToString());
                m_row.Add(row);
                replyString = js.Serialize(m_row);
            }
            // The final replace runs on both the success reply and the error reply.
            return replyString.Replace(@"u0026", "&");
        }

        #endregion

        #region PartyTake

        /// <summary>
        /// Returns the invoice claims of the employee named in BMEmployeeId for one month and year,
        /// for the RM or ZM who decides them. The session is validated for the caller in
        /// EmployeeId, and the caller must equal the approver that getClaimApproverEmployeeId
        /// resolves for the target under the given ParentType. Rows are then grouped into one entry
        /// per invoice number, each with a division-wise value list.
        /// </summary>
        public string Order_Invoice_Claim_Get_4_RMZM(string requestData)
        {
            string replyString = "";

            JavaScriptSerializer js = new JavaScriptSerializer();
            List<Dictionary<string, object>> m_row = new List<Dictionary<string, object>>();
            List<Dictionary<string, object>> m_rowMain = new List<Dictionary<string, object>>();
            Dictionary<string, object> row;
            List<Dictionary<string, object>> mm_row = new List<Dictionary<string, object>>();

            try
            {
                Dictionary<string, object> mainrow;

                DataSet ds = Helper.convertJsonStringToDataSet(requestData);
                if (ds.Tables[0].Rows.Count > 0)
                {
                    DataTable dt = ds.Tables[0];
                    if (!dt.Columns.Contains("EmployeeId")) { throw new Exception("EmployeeId Missing"); }
                    if (!dt.Columns.Contains("BMEmployeeId")) { throw new Exception("BMEmployeeId Missing"); }
                    if (!dt.Columns.Contains("SessionID")) { throw new Exception("SessionId Missing"); }
                    if (!dt.Columns.Contains("DeviceID")) { throw new Exception("DeviceID Missing"); }
                    if (!dt.Columns.Contains("ByMonth")) { throw new Exception("ByMonth Missing"); }
                    if (!dt.Columns.Contains("ByYear")) { throw new Exception("ByYear Missing"); }
                    if (!dt.Columns.Contains("ParentType")) { throw new Exception("ParentType Missing"); }
                    // The local names are swapped against the request fields. EmployeeId holds the
                    // target read from BMEmployeeId, and EmployeeParent holds the caller, which is
                    // the id checked against the session.
                    string EmployeeId = Convert.ToString(dt.Rows[0]["BMEmployeeId"]);
                    string EmployeeParent = Convert.ToString(dt.Rows[0]["EmployeeId"]);
                    string SessionId = Convert.ToString(dt.Rows[0]["SessionId"]);
                    string ByMonth = Convert.ToString(dt.Rows[0]["ByMonth"]);
                    string ByYear = Convert.ToString(dt.Rows[0]["ByYear"]);
                    string parentType = Convert.ToString(dt.Rows[0]["parentType"]);


                    //Validation_by_SessionId_N_EmployeeId
                    string[] VP = { "@EmployeeId" };
                    // The session check uses the caller's id, not the target's.
                    object[] VO = { EmployeeParent };
                    List<SqlParameter> VL = new List<SqlParameter>();
                    VL = SqlHelper.Set_SQL_Parameters(VP, VO);
                    var _responseValidation = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", VL.ToArray());

                    if (_responseValidation != null)
                    {
                        string[] valSeesionEmp = Convert.ToString(_responseValidation).Split('|');
                        if (Helper.Generate_N_Validate_Session(valSeesionEmp[0], valSeesionEmp[1]) == SessionId)
                        {
                            // only the one who decides the BM's claims reads them
                            if (getClaimApproverEmployeeId(Convert.ToInt64(EmployeeId), parentType) != Convert.ToInt64(EmployeeParent))
                                throw new Exception("Invalid BMEmployeeId.");

                            // Month and year are passed as the strings received, and ParentType
                            // goes to the procedure unchanged.
                            string[] P = {  "@EmployeeId", "@iMonth", "@iYear", "@ParentType" };
                            object[] O = {  EmployeeId, ByMonth, ByYear, parentType };
                            List<SqlParameter> L = new List<SqlParameter>();
                            L = SqlHelper.Set_SQL_Parameters(P, O);

                            
                            List<orderInvoiceData> objOrderInvoiceData_list = new List<orderInvoiceData>();
                            List<orderInvoiceList> objOrderInvoiceList_List = new List<orderInvoiceList>();

                            DataSet ds_Update = SqlHelper.ExecuteDataset(connString, CommandType.StoredProcedure, "Order_Invoice_Claim_Get", L.ToArray());

                            // With no rows, "No Records Found." is thrown and reaches the client
                            // as an error object.
                            if (ds_Update.Tables.Count > 0 && ds_Update.Tables[0].Rows.Count > 0)
                            {
                                string OrderInvoiceIdList = "";
                                foreach (DataRow dr in ds_Update.Tables[0].Rows)
                                {
                                    // OrderInvoiceIdList grows across rows, so each flat entry
                                    // holds the ids of its own row and of every earlier row. Rows
                                    // with ids 5 and then 9 give "5" and then "5,9".
                                    OrderInvoiceIdList = OrderInvoiceIdList.Length == 0 ? Convert.ToString(dr["OrderInvoiceImageId"]) : OrderInvoiceIdList + "," + Convert.ToString(dr["OrderInvoiceImageId"]);
                                    // Null numbers become 0 and null texts and dates become "".
                                    // Dates are converted through a string and re-formatted as
                                    // dd/MM/yyyy.
                                    objOrderInvoiceList_List.Add(new orderInvoiceList
                                    {
                                        OrderInvoiceImageId = OrderInvoiceIdList,
                                        OrderId = dr["OrderId"] == DBNull.Value ? 0 : Convert.ToInt64(dr["OrderId"]),
                                        OrderNo = Convert.ToString(dr["OrderNo"]),
                                        InvoiceImage = dr["InvoiceImage"] == DBNull.Value ? "" : Convert.ToString(dr["InvoiceImage"]),
                                        InvoiceNo = dr["InvoiceNo"] == DBNull.Value ? "" : Convert.ToString(dr["InvoiceNo"]),
                                        InvoiceValue = dr["InvoiceValue"] == DBNull.Value ? 0 : Convert.ToDecimal(dr["InvoiceValue"]),
                                        NorlavelInvoiceValue = dr["NorlavelInvoiceValue"] == DBNull.Value ? 0 : Convert.ToDecimal(dr["NorlavelInvoiceValue"]),
                                        Product_DivisionName = dr["Product_DivisionName"] == DBNull.Value ? "" : Convert.ToString(dr["Product_DivisionName"]),
                                        InvoiceClaimDateTime = dr["InvoiceClaimDateTime"] == DBNull.Value ? "" : dr["InvoiceClaimDateTime"] == DBNull.Value ? "" : Convert.ToDateTime(Convert.ToString(dr["InvoiceClaimDateTime"])).ToString("dd/MM/yyyy"),
                                        ClaimApproveByRM = dr["ClaimApproveByRM"] == DBNull.Value ? "" : dr["ClaimApproveByRM"] == DBNull.Value ? "" : Convert.ToDateTime(Convert.ToString(dr["ClaimApproveByRM"])).ToString("dd/MM/yyyy"),
                                        ClaimApproveByZM = dr["ClaimApproveByZM"] == DBNull.Value ? "" : dr["ClaimApproveByZM"] == DBNull.Value ? "" : Convert.ToDateTime(Convert.ToString(dr["ClaimApproveByZM"])).ToString("dd/MM/yyyy"),
                                        ClaimRejectByRM = dr["ClaimRejectByRM"] == DBNull.Value ? "" : dr["ClaimRejectByRM"] == DBNull.Value ? "" : Convert.ToDateTime(Convert.ToString(dr["ClaimRejectByRM"])).ToString("dd/MM/yyyy"),
                                        ClaimRejectByZM = dr["ClaimRejectByZM"] == DBNull.Value ? "" : dr["ClaimRejectByZM"] == DBNull.Value ? "" : Convert.ToDateTime(Convert.ToString(dr["ClaimRejectByZM"])).ToString("dd/MM/yyyy"),
                                        InvoiceDate = dr["InvoiceDate"] == DBNull.Value ? "" : dr["InvoiceDate"] == DBNull.Value ? "" : Convert.ToDateTime(Convert.ToString(dr["InvoiceDate"])).ToString("dd/MM/yyyy"),
                                    });
                                }
                                

                                if (objOrderInvoiceList_List.Count > 0)
                                {
                                    // The grouping key is the invoice number as read, so rows with
                                    // a null number share the empty-string group. Rows for invoice
                                    // "X" in two divisions yield one entry with two division-wise
                                    // items.
                                    foreach (var distinctInvoice in objOrderInvoiceList_List.Select(x => x.InvoiceNo).Distinct().ToList())
                                    {
                                       orderInvoiceData agent = new orderInvoiceData();
                                        agent.objOrderInvoiceData_DivisinWise = new List<orderInvoiceData_DivisionWise>();
                                        List<orderInvoiceList> objOrderInvoiceList = objOrderInvoiceList_List.Where(x => x.InvoiceNo == distinctInvoice).ToList();
                                        for (int i = 0; i < objOrderInvoiceList.Count; i++)
                                        {
                                            // Within a group each row overwrites the entry's order
                                            // and claim fields, so the last row's values stand.
                                            // The image id list is fetched from the database for
                                            // each row, using the trimmed invoice number.
                                            agent.OrderInvoiceImageId = getOrderInvoiceIdsBy_OrderId_InvoiceNo(objOrderInvoiceList[i].OrderId, distinctInvoice.Trim());
                                            agent.OrderId = objOrderInvoiceList[i].OrderId;
                                            agent.OrderNo = objOrderInvoiceList[i].OrderNo;
                                            agent.InvoiceImage = objOrderInvoiceList[i].InvoiceImage;
                                            agent.InvoiceNo = objOrderInvoiceList[i].InvoiceNo;
                                            agent.NorlavelInvoiceValue = objOrderInvoiceList[i].NorlavelInvoiceValue;
                                            agent.InvoiceClaimDateTime = objOrderInvoiceList[i].InvoiceClaimDateTime;
                                            agent.ClaimApproveByRM = objOrderInvoiceList[i].ClaimApproveByRM;
                                            agent.ClaimApproveByZM = objOrderInvoiceList[i].ClaimApproveByZM;
                                            agent.ClaimRejectByRM = objOrderInvoiceList[i].ClaimRejectByRM;
                                            agent.ClaimRejectByZM = objOrderInvoiceList[i].ClaimRejectByZM;
                                            agent.InvoiceDate = objOrderInvoiceList[i].InvoiceDate;
                                            // InvoiceValue and the division name go only into the
                                            // division-wise list, one item per row, so the invoice
                                            // entry itself carries no summed value.
                                            agent.objOrderInvoiceData_DivisinWise.Add(new orderInvoiceData_DivisionWise
                                            {
                                                InvoiceValue = objOrderInvoiceList[i].InvoiceValue,
                                                Product_DivisionName = objOrderInvoiceList[i].Product_DivisionName,
                                            });
                                        }
                                        objOrderInvoiceData_list.Add(agent);
                                    }
                                    
                                }
                                
                                // The success reply is a one-element array holding the grouped
                                // Order list, Status and StatusMsg.
                                mainrow = new Dictionary<string, object>();
                                mainrow.Add("Order", objOrderInvoiceData_list);
                                mainrow.Add("Status", "success");
                                mainrow.Add("StatusMsg", "success");

                                m_rowMain.Add(mainrow);
                                replyString = js.Serialize(m_rowMain);
                                replyString = replyString.Replace("\\u0026", "&");
                            }
                            else { throw new Exception("No Records Found."); }
                        }
                        else { throw new Exception("Invalid SessionId or SessionId is not valid."); }
                    }
                    else { throw new Exception("Invalid SessionId or EmployeeId."); }
                }
                else { throw new Exception(requestData); }
            }
            catch (Exception ex)
            {
                // Every thrown message, from a missing column to the approver check, ends here as
                // a single error object.
                Dictionary<string, object> mainRow = new Dictionary<string, object>();
                mainRow.Add("Status", "error");
                mainRow.Add("StatusMsg", ex.Message.ToString());
                m_row.Add(mainRow);
                replyString = js.Serialize(m_row);


            }


            // Removing "amp;" turns "&amp;" into "&". It also drops that text anywhere else it
            // appears in the reply, including inside data values.
            String ii = replyString.Replace(@"u0026", "&").Replace(@"amp;", "");


            return ii;
        }
        private string getOrderInvoiceIdsBy_OrderId_InvoiceNo(long orderId, string invoiceNo)
        {
            // Convert.ToString yields "" for a null or DBNull result, so an invoice without image
            // ids gets an empty string.
            return Convert.ToString(SqlHelper.ExecuteScalar(connString, "Get_InvoiceImageIds_By_InvoiceNo_N_OrderId", orderId, invoiceNo));
        }
        // the one who decides an employee's invoice claims: his parent, the RM (ParentType RM), or the ZM over that RM (ZM)
        private long getClaimApproverEmployeeId(long employeeId, string parentType)
        {
            // Helper.getParentEmployeeId is called once for RM and twice for ZM, the second time
            // on the first result. Any other ParentType text, including "zm" in another letter
            // case, is treated like RM.
            long RMEmployeeId = Helper.getParentEmployeeId(employeeId, connString);
            return parentType == "ZM" ? Helper.getParentEmployeeId(RMEmployeeId, connString) : RMEmployeeId;
        }
        /// <summary>
        /// Applies approve or reject decisions to invoice claims, with the caller in EmployeeId as
        /// the deciding RM or ZM. Each OrderDetails row names an order, a decision and a
        /// comma-separated list of invoice image ids, and every id gets its own update call.
        /// </summary>
        public string Order_Invoice_Claim_Approval_Update_By_RMZM(string requestData)
        {
            string replyString = "";

            JavaScriptSerializer js = new JavaScriptSerializer();
            List<Dictionary<string, object>> m_row = new List<Dictionary<string, object>>();
            Dictionary<string, object> row;

            List<Dictionary<string, object>> mm_row = new List<Dictionary<string, object>>();

            try
            {
                DataSet ds = Helper.convertJsonStringToDataSet(requestData);
                if (ds.Tables[0].Rows.Count > 0)
                {
                    DataTable dt = ds.Tables[0];
                    // OrderDetails is looked up by table name. When the JSON has no such table it
                    // is null, the column check below throws, and the request ends in the error
                    // reply.
                    DataTable orderDetail = ds.Tables["OrderDetails"];

                    if (!dt.Columns.Contains("EmployeeId")) { throw new Exception("EmployeeId Missing"); }
                    if (!dt.Columns.Contains("SessionID")) { throw new Exception("SessionId Missing"); }
                    if (!dt.Columns.Contains("DeviceID")) { throw new Exception("DeviceID Missing"); }
                    if (!dt.Columns.Contains("ParentType")) { throw new Exception("ParentType Missing"); }
                    if (!orderDetail.Columns.Contains("OrderId")) { throw new Exception("OrderId Missing in Order Details"); }
                    if (!orderDetail.Columns.Contains("IsApproved")) { throw new Exception("IsApproved Missing in Order Details"); }
                    if (!orderDetail.Columns.Contains("OrderInvoiceImageId")) { throw new Exception("OrderInvoiceImageId Missing in Order Details"); }

                    string EmployeeId = Convert.ToString(dt.Rows[0]["EmployeeId"]);
                    string SessionId = Convert.ToString(dt.Rows[0]["SessionId"]);
                    string parentType = Convert.ToString(dt.Rows[0]["parentType"]);
                    // The caller's id is parsed once here and compared with the approver resolved
                    // for each order.
                    long _BPEmployeeId = Convert.ToInt64(EmployeeId);

                    long orderId = 0;
                    //Validation_by_SessionId_N_EmployeeId
                    string[] VP = { "@EmployeeId" };
                    object[] VO = { EmployeeId };
                    List<SqlParameter> VL = new List<SqlParameter>();
                    VL = SqlHelper.Set_SQL_Parameters(VP, VO);
                    var _responseValidation = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", VL.ToArray());

                    if (_responseValidation != null)
                    {
                        string[] valSeesionEmp = Convert.ToString(_responseValidation).Split('|');
                        if (Helper.Generate_N_Validate_Session(valSeesionEmp[0], valSeesionEmp[1]) == SessionId)
                        {
                            // Rows are processed in order and each is written before the next is
                            // checked. A later row that fails the approver check therefore leaves
                            // the earlier rows' updates in place while the reply reports an error.
                            foreach (DataRow dr in orderDetail.Rows)
                            {
                                 orderId = Convert.ToInt64(dr["OrderId"]);

                                // "12,15" splits into two ids and two updates. An empty string
                                // splits into one empty element, which becomes id 0 and still
                                // produces one update call.
                                string[] orderInvoiceList = Convert.ToString(dr["OrderInvoiceImageId"]).Split(',');
                                int IsApproved = Convert.ToInt32(dr["IsApproved"]);
                                // Rows with an OrderId of 0 or below are skipped without any
                                // message and do not stop the success reply.
                                if (orderId>0)
                                {
                                    
                                    // only the one who decides the claims of the order's employee decides its claim
                                    if (getClaimApproverEmployeeId(Convert.ToInt64(SqlHelper.ExecuteScalar(connString, "Order_Get_EmployeeId", new object[] { orderId })), parentType) != _BPEmployeeId)
                                        throw new Exception("Invalid OrderId.");
                                    // Each id is updated in its own stored procedure call with the
                                    // same order, ParentType and IsApproved values.
                                    for ( int j = 0; j < orderInvoiceList.Length; j++)
                                    {
                                        long orderInvoieImageId = orderInvoiceList[j] == "" ? 0 : Convert.ToInt64(orderInvoiceList[j]);
                                        // The time is read once per id, so ids in one row can get
                                        // slightly different claim times.
                                        DateTime dtTime = Helper.getIndianTime();
                                        string[] P = { "@OrderId", "@ParentType", "@IsApprove", "@ClaimDateTime", "@OrderInvoieImageId" };
                                        object[] O = { orderId, parentType, IsApproved, dtTime, orderInvoieImageId };
                                        List<SqlParameter> L = new List<SqlParameter>();
                                        L = SqlHelper.Set_SQL_Parameters(P, O);                                        
                                        SqlHelper.ExecuteNonQuery(connString, CommandType.StoredProcedure, "Order_Invoice_Claim_Approval_Update", L.ToArray());                                        
                                    }
                                }                                
                            }


                            // Success is reported once every row has been processed without an
                            // exception.
                            row = new Dictionary<string, object>();
                            row.Add("Status", "success");
                            row.Add("StatusMsg", "Invoice Claim successfully processed.");
                            m_row.Add(row);
                            replyString = js.Serialize(m_row);
                        }
                        else { throw new Exception("Invalid SessionId or SessionId is not valid."); }
                    }
                    else { throw new Exception("Invalid SessionId or EmployeeId."); }
                }
                else { throw new Exception(requestData); }
            }
            catch (Exception ex)
            {
                row = new Dictionary<string, object>();
                row.Add("Status", "error");
                row.Add("StatusMsg", ex.Message.ToString());
                m_row.Add(row);
                replyString = js.Serialize(m_row);
            }
            return replyString;
        }

        /// <summary>
        /// Lists the distinct area names of the business partners linked to an employee, after the
        /// same session check. The reply is a one-element array holding responseData and Status.
        /// </summary>
        public string get_Distinct_BusinessPartner_Area_EmployeeWise(string requestData)
        {
            string replyString = "";

            JavaScriptSerializer js = new JavaScriptSerializer();
            List<Dictionary<string, object>> m_row = new List<Dictionary<string, object>>();
            Dictionary<string, object> row;

            List<Dictionary<string, object>> m_row_main = new List<Dictionary<string, object>>();

            try
            {
                Dictionary<string, object> mainrow;

                DataSet ds = Helper.convertJsonStringToDataSet(requestData);
                if (ds.Tables[0].Rows.Count > 0)
                {
                    DataTable dt = ds.Tables[0];
                    if (!dt.Columns.Contains("EmployeeId")) { throw new Exception("EmployeeId Missing"); }
                    if (!dt.Columns.Contains("SessionID")) { throw new Exception("SessionId Missing"); }
                    if (!dt.Columns.Contains("DeviceID")) { throw new Exception("DeviceID Missing"); }

                    string EmployeeId = Convert.ToString(dt.Rows[0]["EmployeeId"]);
                    string SessionId = Convert.ToString(dt.Rows[0]["SessionId"]);
                                        

                    //Validation_by_SessionId_N_EmployeeId
                    string[] VP = { "@EmployeeId" };
                    object[] VO = { EmployeeId };
                    List<SqlParameter> VL = new List<SqlParameter>();
                    VL = SqlHelper.Set_SQL_Parameters(VP, VO);
                    var _responseValidation = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", VL.ToArray());
                    if (_responseValidation != null)
                    {
                        string[] valSeesionEmp = Convert.ToString(_responseValidation).Split('|');

                        if (Helper.Generate_N_Validate_Session(valSeesionEmp[0], valSeesionEmp[1]) == SessionId)
                        {

                            string[] P = { "@EmployeeId" };
                            // The id is converted to long here, so a non-numeric EmployeeId that
                            // somehow passed the session check throws and ends in the error reply.
                            object[] O = { Convert.ToInt64(EmployeeId) };
                            List<SqlParameter> L = new List<SqlParameter>();
                            L = SqlHelper.Set_SQL_Parameters(P, O);

                            DataSet ds2 = SqlHelper.ExecuteDataset(connString, CommandType.StoredProcedure, "BusinessPartner_Get_Distinct_Area_EmployeeWise", L.ToArray());
                            if (ds2.Tables.Count > 0 && ds2.Tables[0].Rows.Count > 0)
                            {

                                // Each row becomes a dictionary with the single key AreaName, in
                                // the order the procedure returns them.
                                foreach (DataRow dr in ds2.Tables[0].Rows)
                                {
                                    mainrow = new Dictionary<string, object>();
                                    mainrow.Add("AreaName", dr["AreaName"].ToString());

                                    m_row.Add(mainrow);
                                }

                            }
                            else { throw new Exception("No Records Found."); }

                            row = new Dictionary<string, object>();
                            row.Add("responseData", m_row);
                            row.Add("Status", "success");
                            m_row_main.Add(row);
                            replyString = js.Serialize(m_row_main);
                            replyString = replyString.Replace("\\u0026", "&");
                        }
                        else { throw new Exception("Invalid SessionId or SessionId is not valid."); }
                    }
                    else { throw new Exception("Invalid SessionId or SessionId is not valid."); }
                }
                else { throw new Exception(requestData); }
            }
            catch (Exception ex)
            {
                // The error object is appended to m_row and serialized as a one-element array.
                row = new Dictionary<string, object>();
                row.Add("Status", "error");
                row.Add("StatusMsg", ex.Message.ToString());
                m_row.Add(row);
                replyString = js.Serialize(m_row);
            }
            // The final replace runs on both the success reply and the error reply.
            return replyString.Replace(@"u0026", "&");
        }


        #endregion

    }
}
