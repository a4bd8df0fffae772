/*
 * Two service operations that take a JSON request string, turn it into a DataSet and check the
 * caller's SessionId against a value computed from a login record fetched by EmployeeId. Once the
 * session check passes, they run stored procedures and build a JSON string from lists of
 * dictionaries. The first reports, for today's date, one row per employee under a ZM id, with
 * business-partner visit counts, order totals and an attendance code. That code is chosen in the
 * order holiday, then leave, then the attendance lookup. The second lists the products of one
 * order with image and COA file URLs. Both catch every exception and return an error list, so a
 * caller always receives a JSON string rather than an exception.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Security.Cryptography;
using System.Web.Configuration;
using System.Web.Script.Serialization;

namespace SynoLia
{
    public partial class Service1 : IService1
    {
        /// <summary>
        /// These are read when each Service1 instance is created. sDomainName is joined to the
        /// media paths below without adding a separator, so the setting has to carry its own
        /// trailing slash for the URLs to be well formed.
        /// </summary>
        private string connString = WebConfigurationManager.ConnectionStrings["accolades_db_connection"].ConnectionString;
        private string sDomainName = Convert.ToString(WebConfigurationManager.AppSettings["DomainName"]);
        private string sProfileDomainName = Convert.ToString(WebConfigurationManager.AppSettings["profileDomainName"]);
        private string appMode = Convert.ToString(WebConfigurationManager.AppSettings["AppMode"]);

        /// <summary>
        /// Reads EmployeeId, SessionId and ZMEmployeeId from the first request row. On success it
        /// returns a list holding one object with responseData and Status "success". On any failure
        /// it returns a list holding one object with Status "error" and StatusMsg.
        /// </summary>
        public string Get_1_Days_TourVisit_Statistics_By_NSM_4_ZM_Wise_RM(string requestData)
        {
            string retData = "";
            System.Web.Script.Serialization.JavaScriptSerializer serializer = new System.Web.Script.Serialization.JavaScriptSerializer();
            List<Dictionary<string, object>> Response = new List<Dictionary<string, object>>();
            Dictionary<string, object> retVal;
            List<Dictionary<string, object>> OuterResponse = new List<Dictionary<string, object>>();
            try
            {
                // Declarations
                Dictionary<string, object> OuterRetVal;
                // Only row 0 of the first table is used. An empty table takes the else branch at
                // the bottom, which throws with the raw request text as the message.
                DataSet ds = Helper.convertJsonStringToDataSet(requestData);
                if (ds.Tables[0].Rows.Count > 0)
                {
                    DataTable dt = ds.Tables[0];
                    // The columns are checked before any value is read, so a missing field
                    // produces a named message instead of an indexer exception.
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
                    if (!dt.Columns.Contains("ZMEmployeeId"))
                    {
                        throw new Exception("ZMEmployeeId Missing");
                    }
                    string EmployeeId = Convert.ToString(dt.Rows[0]["EmployeeId"]);
                    string sSessionId = Convert.ToString(dt.Rows[0]["SessionId"]);
                    // A non-numeric ZMEmployeeId throws a FormatException here, which the outer
                    // catch turns into the error response.
                    Int64 ZMEmployeeId = Convert.ToInt64(dt.Rows[0]["ZMEmployeeId"]);
                    string[] paramName = new string[] { "@EmployeeId" };
                    object[] value = new object[] { EmployeeId };
                    List<SqlParameter> Params = new List<SqlParameter>();
                    Params = SqlHelper.Set_SQL_Parameters(paramName, value);
                    // The scalar is expected to hold two parts joined by '|'. Both parts go to
                    // Helper.Generate_N_Validate_Session, and the result must equal the SessionId
                    // the caller sent. A null result means no login record was found.
                    object sSession = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", Params.ToArray());
                    if (sSession != null)
                    {
                        var arrSQLRetData = Convert.ToString(sSession).Split('|');
                        if (Helper.Generate_N_Validate_Session(arrSQLRetData[0], arrSQLRetData[1]) == sSessionId)
                        {
                            DataSet dsRMTVC;
                            // Parameter values are passed by position, using the server's local
                            // date. For example, on the fifth day of the third month it passes day
                            // 5 and month 3, followed by the year.
                            dsRMTVC = (SqlHelper.ExecuteDataset(connString, "TourVisitEmployeeBusinessPartnerCount_1Days_By_ZM_4_RM",
                                ZMEmployeeId, DateTime.Today.Day, DateTime.Today.Month, DateTime.Today.Year));
                            if (dsRMTVC.Tables.Count > 0 && dsRMTVC.Tables[0].Rows.Count > 0)
                            {
                                foreach (DataRow dr in dsRMTVC.Tables[0].Rows)
                                {
                                    retVal = new Dictionary<string, object>();
                                    retVal.Add("RowNumber", dr["Rownumber"].ToString());
                                    retVal.Add("TotalBP", dr["TotalBP"].ToString());
                                    retVal.Add("VisitBP", dr["VisitBP"].ToString());
                                    retVal.Add("sDay", dr["iDay"].ToString());
                                    retVal.Add("sMonth", dr["iMonth"].ToString());
                                    retVal.Add("sYear", dr["iYear"].ToString());
                                    retVal.Add("EmployeeId", dr["EmployeeId"].ToString());
                                    // Day and month are zero-padded so that sdate takes the
                                    // dd-MM-yyyy form. For example, iDay 5 and iMonth 3 give
                                    // "05-03-" followed by the year. The padded strings are also
                                    // passed to the holiday lookup below.
                                    var sDay = dr["iDay"].ToString().Length == 1 ? "0" + dr["iDay"].ToString() : dr["iDay"].ToString();
                                    var sMonth = dr["iMonth"].ToString().Length == 1 ? "0" + dr["iMonth"].ToString() : dr["iMonth"].ToString();
                                    var sdate = sDay + "-" + sMonth + "-" + dr["iYear"].ToString();

                                    DataSet dsEmpLeave = SqlHelper.ExecuteDataset(connString, "EmployeeLeave_Details_Get_By_EmployeeId", Convert.ToInt64(dr["EmployeeId"].ToString()));
                                    DataRow[] rows = dsEmpLeave.Tables[0].Select("StartDate='" + sdate + "'");

                                    // This returns a count of holidays for the employee's state on
                                    // this date. A positive count takes priority over both leave
                                    // and attendance.
                                    object result = SqlHelper.ExecuteScalar(connString, "Get_Holiday_Details_StateWise_By_EmployeeID_Date_Wise", Convert.ToInt64(dr["EmployeeId"].ToString()), sDay, sMonth, dr["iYear"].ToString());
                                    // DBNull is tested first because Convert.ToInt32 throws on it.
                                    // A null result converts to 0 and so falls through to the
                                    // leave check.
                                    if (result != DBNull.Value && Convert.ToInt32(result) > 0)
                                    {
                                        DateTime myDate = new DateTime(Convert.ToInt32(dr["iYear"].ToString()), Convert.ToInt32(dr["iMonth"].ToString()), Convert.ToInt32(dr["iDay"].ToString()));
                                        // The abbreviated day name comes from the current thread
                                        // culture, so the match against "Sun" relies on English
                                        // day names. A holiday falling on a Sunday is reported as
                                        // "WO", and any other holiday as "H".
                                        if (myDate.ToString("ddd") == "Sun")
                                        {
                                            retVal.Add("Attendance", "WO");
                                        }
                                        else
                                        {
                                            retVal.Add("Attendance", "H");
                                        }
                                    }
                                    else
                                    {
                                        // blLeave records whether any leave row starts on this
                                        // report date. Only when none does is the attendance
                                        // lookup run.
                                        bool blLeave = false;
                                        foreach (DataRow drLeave in dsEmpLeave.Tables[0].Rows)
                                        {
                                            try
                                            {
                                                // Each StartDate is parsed exactly as dd-MM-yyyy
                                                // with the invariant culture. A row that fails to
                                                // parse is skipped silently by the empty catch, and
                                                // the loop moves on to the next leave row.
                                                var sDateDay = DateTime.ParseExact(drLeave["StartDate"].ToString(), "dd-MM-yyyy", System.Globalization.CultureInfo.InvariantCulture).Day;
                                                // Day, month and year are compared as unpadded
                                                // number strings. For example, a StartDate of
                                                // "05-03-…" yields Day 5, which is rendered "5" and
                                                // matched against an iDay of "5".
                                                if (sDateDay.ToString() == dr["iDay"].ToString())
                                                {
                                                    var sStartDateMonth = DateTime.ParseExact(drLeave["StartDate"].ToString(), "dd-MM-yyyy", System.Globalization.CultureInfo.InvariantCulture).Month;
                                                    if (sStartDateMonth.ToString() == dr["iMonth"].ToString())
                                                    {
                                                        var sStartDateYear = DateTime.ParseExact(drLeave["StartDate"].ToString(), "dd-MM-yyyy", System.Globalization.CultureInfo.InvariantCulture).Year;
                                                        if (sStartDateYear.ToString() == dr["iYear"].ToString())
                                                        {
                                                            retVal.Add("Attendance", "L");
                                                            blLeave = true;
                                                        }
                                                    }
                                                }
                                            }
                                            catch (Exception)
                                            {

                                            }
                                        }

                                        if (!blLeave)
                                        {
                                            // Check Attendance
                                            int iDay = Convert.ToInt32(dr["iDay"]);
                                            int iMonth = Convert.ToInt32(dr["iMonth"]);
                                            int iYear = Convert.ToInt32(dr["iYear"]);
                                            object objAttendance = null;

                                            // Runs only when the date is neither a holiday nor a
                                            // leave day. The scalar is read as a count for that
                                            // employee and date.
                                            objAttendance = SqlHelper.ExecuteScalar(connString, "RM_Reports_Attendance_Statistics", iDay, iMonth, iYear, Convert.ToInt64(dr["EmployeeId"].ToString()));

                                            // DBNull, null or zero gives "A". Any other value
                                            // gives "P", so a result of 3 produces "P". A
                                            // non-numeric value makes Convert.ToInt16 throw, and
                                            // the whole response becomes an error.
                                            var sAttendance = Convert.ToString(objAttendance == DBNull.Value ? "A" :
                                                    (objAttendance == null ? "A" : (Convert.ToInt16(objAttendance.ToString()) == 0 ? "A" : "P")));

                                            retVal.Add("Attendance", sAttendance);
                                        }
                                    }
                                    retVal.Add("EmployeeName", dr["EmpName"].ToString());
                                    retVal.Add("EmployeeCode", dr["EmployeeCode"].ToString());
                                    // Convert.ToString returns an empty string for DBNull, so a
                                    // missing count or value is reported as "0" rather than left
                                    // empty.
                                    retVal.Add("OrderCnt", (string.IsNullOrEmpty(Convert.ToString(dr["OrderCnt"])) ? "0" : Convert.ToString(dr["OrderCnt"])));
                                    retVal.Add("OrderValue", (string.IsNullOrEmpty(Convert.ToString(dr["OrderValue"])) ? "0" : Convert.ToString(dr["OrderValue"])));
                                    Response.Add(retVal);
                                }
                                if (Response.Count > 0)
                                {

                                    OuterRetVal = new Dictionary<string, object>();
                                    OuterRetVal.Add("responseData", Response);
                                    OuterRetVal.Add("Status", "success");
                                    OuterResponse.Add(OuterRetVal);

                                    retData = serializer.Serialize(OuterResponse);
                                    retData = retData.Replace(@"\u0026", "&").Replace(@"\u003c", @"<").Replace(@"\u003e", @">");
                                }
                                else
                                {
                                    OuterRetVal = new Dictionary<string, object>();
                                    OuterRetVal.Add("Status", "error");
                                    OuterRetVal.Add("StatusMsg", "No Recored Found.");
                                    OuterResponse.Add(OuterRetVal);

                                    retData = serializer.Serialize(OuterResponse);
                                    retData = retData.Replace(@"\u0026", "&").Replace(@"\u003c", @"<").Replace(@"\u003e", @">");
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
                        throw new Exception("Invalid SessionId or SessionId is not valid.");
                    }
                }
                else
                {
                    // The error message here is the request text itself, so the client receives
                    // its own input back in StatusMsg.
                    throw new Exception(requestData);
                }
            }
            catch (Exception ex)
            {
                // Error responses use a flat list with one object and no responseData wrapper, so
                // clients have to check Status before looking for data.
                retVal = new Dictionary<string, object>();
                retVal.Add("Status", "error");
                retVal.Add("StatusMsg", ex.Message.ToString());
                Response.Add(retVal);

                retData = serializer.Serialize(Response);
            }
            // This runs on both the success and the error path. It matches "u0026" without the
            // leading backslash.
            return retData.Replace(@"u0026", @"&");
        }
        /// <summary>
        /// A plain data holder for a holiday's name and date, together with an employee id and a
        /// state id.
        /// </summary>
        public class HolidayDetails
        {
            public string HolidayName
            { get; set; }
            public DateTime HolidayDate
            { get; set; }
            public int EmployeeId
            { get; set; }
            public int StateId
            { get; set; }
        }
        /// <summary>
        /// Requires the EmployeeId and OrderId columns. SessionId is read without a presence check,
        /// so if it is absent the indexer throws and the outer catch reports that exception's
        /// message.
        /// </summary>
        public string Get_Order_Product_Detail_By_OrderId(string requestData)
        {
            string retData = "";
            System.Web.Script.Serialization.JavaScriptSerializer serializer = new System.Web.Script.Serialization.JavaScriptSerializer();
            List<Dictionary<string, object>> Response = new List<Dictionary<string, object>>();
            Dictionary<string, object> retVal;
            List<Dictionary<string, object>> OuterResponse = new List<Dictionary<string, object>>();
            try
            {
                // Declarations
                Dictionary<string, object> OuterRetVal;
                DataSet ds = Helper.convertJsonStringToDataSet(requestData);
                if (ds.Tables[0].Rows.Count > 0)
                {
                    DataTable dt = ds.Tables[0];
                    if (!dt.Columns.Contains("EmployeeId"))
                    {
                        throw new Exception("EmployeeId Missing");
                    }
                    if (!dt.Columns.Contains("OrderId"))
                    {
                        throw new Exception("OrderId Missing");
                    }
                    string sSessionId = Convert.ToString(dt.Rows[0]["SessionId"]);
                    string EmployeeId = Convert.ToString(dt.Rows[0]["EmployeeId"]);
                    Int64 iOrderId = Convert.ToInt64(dt.Rows[0]["OrderId"]);

                    string[] paramName = new string[] { "@EmployeeId" };
                    object[] value = new object[] { EmployeeId };
                    List<SqlParameter> Params = new List<SqlParameter>();
                    Params = SqlHelper.Set_SQL_Parameters(paramName, value);
                    object sSession = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", Params.ToArray());
                    if (sSession != null)
                    {
                        var arrSQLRetData = Convert.ToString(sSession).Split('|');
                        if (Helper.Generate_N_Validate_Session(arrSQLRetData[0], arrSQLRetData[1]) == sSessionId)
                        {
                            DataSet dsProducts;
                            // Each product row returned here triggers two more stored-procedure
                            // calls, one for its images and one for its COA files.
                            dsProducts = (SqlHelper.ExecuteDataset(connString, "Order_Product_Get_By_OrderId", iOrderId));
                            if (dsProducts.Tables.Count > 0 && dsProducts.Tables[0].Rows.Count > 0)
                            {
                                foreach (DataRow dr in dsProducts.Tables[0].Rows)
                                {
                                    retVal = new Dictionary<string, object>();
                                    retVal.Add("ProductId", dr["ProductId"]);
                                    DataSet dsImageList = SqlHelper.ExecuteDataset(connString, "ProductImage_Get_By_ProductId", Convert.ToInt64(dr["ProductId"]));
                                    // The Images key is added only when the product has at least
                                    // one image, so clients must handle products without it. File
                                    // names are trimmed before being appended to the URL.
                                    if (dsImageList.Tables[0].Rows.Count > 0)
                                    {
                                        ArrayList imagesList = new ArrayList();
                                        foreach (DataRow drImg in dsImageList.Tables[0].Rows)
                                        {
                                            imagesList.Add(sDomainName + "admin/media/product/" + Convert.ToString(drImg["ProductImageName"]).Trim());
                                        }
                                        retVal.Add("Images", imagesList.ToArray());
                                    }
                                    DataSet dsCOAList = SqlHelper.ExecuteDataset(connString, "Product_COA_Get_By_ProductId", Convert.ToInt64(dr["ProductId"]));
                                    // COA is likewise present only when files exist. Unlike image
                                    // names, COA file names are appended without trimming.
                                    if (dsCOAList.Tables[0].Rows.Count > 0)
                                    {
                                        ArrayList coaList = new ArrayList();
                                        foreach (DataRow drCOA in dsCOAList.Tables[0].Rows)
                                        {
                                            coaList.Add(sDomainName + "admin/media/coa/" + Convert.ToString(drCOA["COAFileName"]));
                                        }
                                        retVal.Add("COA", coaList.ToArray());
                                    }
                                    retVal.Add("ProductCode", Convert.ToString(dr["ProductCode"]));
                                    // Double quotes in the name become single quotes before
                                    // serialization.
                                    retVal.Add("ProductName", Convert.ToString(dr["ProductName"]).Replace(@"""", @"'"));
                                    // These conversions throw on DBNull. A product with a null
                                    // price therefore turns the whole response into an error
                                    // instead of skipping that product.
                                    retVal.Add("MRP", Convert.ToDouble(dr["MRP"]));
                                    retVal.Add("PTR", Convert.ToDouble(dr["PTR"]));
                                    retVal.Add("NetPrice", Convert.ToDouble(dr["NetPrice"]));
                                    // Discount is always sent as the constant 0, whatever the
                                    // stored data holds.
                                    retVal.Add("Discount", 0);
                                    retVal.Add("GST", Convert.ToString(dr["GST"]));
                                    retVal.Add("OrderQuantity", Convert.ToString(dr["Qty"]));
                                    Response.Add(retVal);
                                }
                                OuterRetVal = new Dictionary<string, object>();
                                OuterRetVal.Add("responseData", Response);
                                OuterRetVal.Add("Status", "success");
                                OuterResponse.Add(OuterRetVal);

                                retData = serializer.Serialize(OuterResponse);
                                retData = retData.Replace(@"\u0026", "&");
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
                retVal = new Dictionary<string, object>();
                retVal.Add("Status", "error");
                retVal.Add("StatusMsg", ex.Message.ToString());
                Response.Add(retVal);

                retData = serializer.Serialize(Response);
            }
            // Restores "&" and "'" from their bare escape codes, then removes every "amp;", which
            // turns "&amp;" into "&". The removal applies anywhere in the text, including product
            // names and URLs.
            return retData.Replace(@"u0026", @"&").Replace(@"u0027", @"'").Replace(@"amp;", "");
        }
    }
}
