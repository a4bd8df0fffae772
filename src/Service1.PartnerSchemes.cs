/*
 * Exposes partner and employee mobile-app service calls, each taking a JSON request string and
 * returning a JSON string. Every call follows one path: convert the request to a DataSet, require
 * named columns on the first row, and fetch a login string by partner or employee id. It then
 * rebuilds a session value from that login string, compares it with the supplied SessionId, and
 * only on a match runs the stored procedures that do the real work. Results go into lists of
 * dictionaries serialized with JavaScriptSerializer. Any exception, including failed validation,
 * ends in the catch block as a one-object list with Status "error" and the exception message.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Net.Mail;
using System.Security.Cryptography;
using System.ServiceModel;
using System.Web;
using System.Web.Script.Serialization;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SynoLia
{
    public partial class Service1 : IService1
    {
        /// <summary>
        /// Returns the products of one order to a business partner app, authenticating by
        /// BusinessPartnerId and requiring OrderId. On success the JSON is a one-element list
        /// holding OrderProduct (one object per product row), Status and StatusMsg.
        /// </summary>
        public string BP_Order_Product_Get_Via_APP(string requestData)
        {
            string returnValue = "";
            var ser = new JavaScriptSerializer();
            // Collects one dictionary per product row on success; the catch block also appends its
            // error row to this list and serializes it.
            var results = new List<Dictionary<string, object>>();
            var rows = new List<Dictionary<string, object>>();
            Dictionary<string, object> row;
            var returnResults = new List<Dictionary<string, object>>();

            try
            {
                // Only the first table and its first row are read, so extra rows in the request
                // are ignored.
                DataSet ds = Helper.convertJsonStringToDataSet(requestData);
                if (ds.Tables[0].Rows.Count > 0)
                {
                    DataTable dtMaster = ds.Tables[0];
                    // The column checks run in order and throw at the first missing one, so only
                    // that column's name reaches StatusMsg even if several are absent.
                    if (!dtMaster.Columns.Contains("BusinessPartnerId"))
                        { throw new Exception("BusinessPartnerId Missing"); }
                    // The request is checked for SessionID but read as SessionId; DataTable column
                    // lookup by name falls back to a case-insensitive match, so both spellings
                    // find the same column.
                    if (!dtMaster.Columns.Contains("SessionID"))
                        { throw new Exception("SessionId Missing"); }
                    if (!dtMaster.Columns.Contains("DeviceID"))
                        { throw new Exception("DeviceID Missing"); }
                    if (!dtMaster.Columns.Contains("OrderId"))
                        { throw new Exception("OrderId Missing"); }

                    // Convert.ToString turns a DBNull field into an empty string, so a null value
                    // passes these reads and only fails later, at the login lookup or a numeric
                    // conversion.
                    String sBusinessPartnerId = Convert.ToString(dtMaster.Rows[0]["BusinessPartnerId"]);
                    String sSessionId = Convert.ToString(dtMaster.Rows[0]["SessionId"]);
                    String sOrderId = Convert.ToString(dtMaster.Rows[0]["OrderId"]);

                    string[] paraname = { "@BusinessPartnerId" };
                    object[] paravalue = { sBusinessPartnerId };
                    List<SqlParameter> mysqlparameters = new List<SqlParameter>();
                    mysqlparameters = SqlHelper.Set_SQL_Parameters(paraname, paravalue);
                    object obj = null;
                    // A null scalar, meaning no login string came back for the partner id, leads
                    // to the "Invalid SessionId or Business Partner Id." error.
                    obj = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_BusinessPartnerId_4_App_Authentication", mysqlparameters.ToArray());
                    if (obj != null)
                    {
                        // The login string is split on '|', and its first two parts are passed to
                        // Generate_N_Validate_Session; its result must equal the supplied
                        // SessionId exactly. With fewer than two parts, indexing throws, and the
                        // out-of-range message becomes StatusMsg.
                        String[] sBusiness = Convert.ToString(obj).Split('|');

                        //Generate valid SessionId
                        if (Helper.Generate_N_Validate_Session(sBusiness[0], sBusiness[1]) == sSessionId)
                        {
                            // Convert.ToInt64 throws a FormatException for an empty or non-numeric
                            // OrderId, and the catch block reports that message.
                            DataSet dsOrderProduct = SqlHelper.ExecuteDataset(connString, "Order_Products_Get_By_OrderId", Convert.ToInt64(sOrderId));
                            // An order with no product rows is reported as the "No Records Found."
                            // error, not as an empty OrderProduct list.
                            if (dsOrderProduct.Tables.Count > 0 && dsOrderProduct.Tables[0].Rows.Count > 0)
                            {
                                // Every column of the result is copied under its own name, so
                                // columns added to the stored procedure's output appear in the
                                // JSON without code changes.
                                foreach (DataRow drManager in dsOrderProduct.Tables[0].Rows)
                                {
                                    row = new Dictionary<string, object>();
                                    var list = new List<Dictionary<string, object>>();
                                    foreach (DataColumn dc in dsOrderProduct.Tables[0].Columns)
                                    {
                                        // The image name becomes a path: sDomainName +
                                        // "admin/media/product/" + trimmed name, so " a.png " ends
                                        // as ...admin/media/product/a.png. A null name gives the
                                        // bare folder path, because Convert.ToString yields "".
                                        if (dc.ColumnName == "ProductImageName")
                                            row.Add(dc.ColumnName, sDomainName + "admin/media/product/" + Convert.ToString(drManager["ProductImageName"]).Trim());
                                        else
                                            row.Add(dc.ColumnName, drManager[dc] == DBNull.Value ? "" : drManager[dc]);
                                    }
                                    results.Add(row);
                                }

                                // The product list is nested in one wrapper object, which sits in
                                // a one-element list, so clients index [0].OrderProduct.
                                row = new Dictionary<string, object>();
                                row.Add("OrderProduct", results);
                                row.Add("Status", "success");
                                row.Add("StatusMsg", "success");
                                returnResults.Add(row);
                                returnValue = ser.Serialize(returnResults);
                                returnValue = returnValue.Replace("\\u0026", "&");
                            }
                            else
                            {
                                throw new Exception("No Records Found.");
                            }
                        }
                        else
                            throw new Exception("Invalid SessionId or SessionId is not valid.");
                    }
                    else
                        throw new Exception("Invalid SessionId or Business Partner Id.");
                }
                else
                    throw new Exception(requestData);
            }
            catch (Exception ex)
            {
                // The error shape is a list ending in {Status:"error", StatusMsg:message}, the
                // same shape for validation, authentication and database failures.
                row = new Dictionary<string, object>();
                row.Add("Status", "error");
                row.Add("StatusMsg", ex.Message.ToString());
                results.Add(row);
                returnValue = ser.Serialize(results);
            }
            // Runs on both branches. Leftover "u0026" text becomes "&", and every "amp;" is
            // removed, so "A &amp; B" becomes "A & B". The removal also applies to ordinary text
            // containing "amp;".
            return returnValue.Replace("u0026", "&").Replace("amp;", "");
        }

        /// <summary>
        /// Lists scheme products for a business partner app. It has the same authentication as the
        /// order call, but it takes no record id and calls Scheme_Product_Details_Get_Retailer
        /// without parameters. Success returns ProductDetails, Status and StatusMsg in one wrapper
        /// object.
        /// </summary>
        public string BP_Scheme_Product_Details_Via_App(string requestData)
        {
            string returnValue = "";
            var ser = new JavaScriptSerializer();
            var results = new List<Dictionary<string, object>>();
            var rows = new List<Dictionary<string, object>>();
            Dictionary<string, object> row;
            var returnResults = new List<Dictionary<string, object>>();

            try
            {
                // As with the other calls, only the first row of the first table supplies the
                // BusinessPartnerId and SessionId.
                DataSet ds = Helper.convertJsonStringToDataSet(requestData);
                if (ds.Tables[0].Rows.Count > 0)
                {
                    DataTable dtMaster = ds.Tables[0];
                    if (!dtMaster.Columns.Contains("BusinessPartnerId"))
                    { throw new Exception("BusinessPartnerId Missing"); }
                    if (!dtMaster.Columns.Contains("SessionID"))
                    { throw new Exception("SessionId Missing"); }
                    if (!dtMaster.Columns.Contains("DeviceID"))
                    { throw new Exception("DeviceID Missing"); }

                    String sBusinessPartnerId = Convert.ToString(dtMaster.Rows[0]["BusinessPartnerId"]);
                    String sSessionId = Convert.ToString(dtMaster.Rows[0]["SessionId"]);

                    string[] paraname = { "@BusinessPartnerId" };
                    object[] paravalue = { sBusinessPartnerId };
                    List<SqlParameter> mysqlparameters = new List<SqlParameter>();
                    mysqlparameters = SqlHelper.Set_SQL_Parameters(paraname, paravalue);
                    object obj = null;
                    // The same partner login lookup as the order call; a null result is reported
                    // as the invalid partner error.
                    obj = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_BusinessPartnerId_4_App_Authentication", mysqlparameters.ToArray());
                    if (obj != null)
                    {
                        // The first two '|' parts regenerate the session value that must equal the
                        // request's SessionId.
                        String[] sBusiness = Convert.ToString(obj).Split('|');

                        //Generate valid SessionId
                        if (Helper.Generate_N_Validate_Session(sBusiness[0], sBusiness[1]) == sSessionId)
                        {
                            // Every authenticated partner gets the same product list, because
                            // nothing from the request is passed to this procedure.
                            DataSet dsProduct = SqlHelper.ExecuteDataset(connString, "Scheme_Product_Details_Get_Retailer");
                            if (dsProduct.Tables.Count > 0 && dsProduct.Tables[0].Rows.Count > 0)
                            {
                                foreach (DataRow drProduct in dsProduct.Tables[0].Rows)
                                {
                                    row = new Dictionary<string, object>();
                                    var list = new List<Dictionary<string, object>>();
                                    foreach (DataColumn dc in dsProduct.Tables[0].Columns)
                                    {
                                        // ProductImageName is expanded into the media path as in
                                        // the order call. ValidDate is formatted as
                                        // day/month/four-digit year, or "" when null, instead of
                                        // going through the serializer's own date form.
                                        if (dc.ColumnName == "ProductImageName")
                                            row.Add(dc.ColumnName, sDomainName + "admin/media/product/" + Convert.ToString(drProduct["ProductImageName"]).Trim());
                                        else if (dc.ColumnName == "ValidDate")
                                            row.Add(dc.ColumnName, drProduct[dc] != DBNull.Value ? Convert.ToDateTime(drProduct[dc]).ToString("dd/MM/yyyy") : "");
                                        else
                                            row.Add(dc.ColumnName, drProduct[dc] == DBNull.Value ? "" : drProduct[dc]);
                                    }
                                    results.Add(row);
                                }

                                // Same wrapper as the order call, but the list key is
                                // ProductDetails.
                                row = new Dictionary<string, object>();
                                row.Add("ProductDetails", results);
                                row.Add("Status", "success");
                                row.Add("StatusMsg", "success");
                                returnResults.Add(row);
                                returnValue = ser.Serialize(returnResults);
                                returnValue = returnValue.Replace("\\u0026", "&");
                            }
                            else
                            {
                                throw new Exception("No Records Found.");
                            }
                        }
                        else
                            throw new Exception("Invalid SessionId or SessionId is not valid.");
                    }
                    else
                        throw new Exception("Invalid SessionId or Business Partner Id.");
                }
                else
                    throw new Exception(requestData);
            }
            catch (Exception ex)
            {
                // Builds the same single error object used by the other calls, with the exception
                // message as StatusMsg.
                row = new Dictionary<string, object>();
                row.Add("Status", "error");
                row.Add("StatusMsg", ex.Message.ToString());
                results.Add(row);
                returnValue = ser.Serialize(results);
            }
            // The same post-processing as the order call: "u0026" becomes "&" and "amp;" is
            // stripped, on success and error output alike.
            return returnValue.Replace("u0026", "&").Replace("amp;", "");
        }

        /// <summary>
        /// Tells a partner how much more value to add for a scheme. It raises the supplied Amount
        /// by 30 percent and checks that at least one scheme exists at that eligibility price. Only
        /// the presence of scheme rows is used; none of their columns reach the response.
        /// </summary>
        public string BP_Scheme_Get_Details_By_Value_Probability(string requestData)
        {
            string returnValue = "";
            var ser = new JavaScriptSerializer();
            var results = new List<Dictionary<string, object>>();
            var rows = new List<Dictionary<string, object>>();
            Dictionary<string, object> row;
            var returnResults = new List<Dictionary<string, object>>();

            try
            {
                DataSet ds = Helper.convertJsonStringToDataSet(requestData);
                if (ds.Tables[0].Rows.Count > 0)
                {
                    DataTable dtMaster = ds.Tables[0];
                    if (!dtMaster.Columns.Contains("BusinessPartnerId"))
                    { throw new Exception("BusinessPartnerId Missing"); }
                    if (!dtMaster.Columns.Contains("SessionID"))
                    { throw new Exception("SessionId Missing"); }
                    if (!dtMaster.Columns.Contains("DeviceID"))
                    { throw new Exception("DeviceID Missing"); }
                    if (!dtMaster.Columns.Contains("Amount"))
                    { throw new Exception("Amount Missing"); }

                    String sBusinessPartnerId = Convert.ToString(dtMaster.Rows[0]["BusinessPartnerId"]);
                    String sSessionId = Convert.ToString(dtMaster.Rows[0]["SessionId"]);
                    // Amount is parsed before authentication, so a non-numeric Amount gives a
                    // FormatException message even when the session is wrong.
                    Double dAmount = Convert.ToDouble(dtMaster.Rows[0]["Amount"]);

                    //Scheme eligibility amount
                    Double dProbability = (dAmount * 30) / 100;
                    // Example: Amount 1000 gives dProbability 300, and dAmount becomes 1300, which
                    // is sent as @EligibilityPrice. Amount 999 gives 299.7 and 1298.7.
                    dAmount = dAmount + dProbability;

                    string[] paraname = { "@BusinessPartnerId" };
                    object[] paravalue = { sBusinessPartnerId };
                    List<SqlParameter> mysqlparameters = new List<SqlParameter>();
                    mysqlparameters = SqlHelper.Set_SQL_Parameters(paraname, paravalue);
                    object obj = null;
                    // Same partner login lookup as the other partner calls; its error text here
                    // ends with "Business Partner." instead of "Business Partner Id.".
                    obj = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_BusinessPartnerId_4_App_Authentication", mysqlparameters.ToArray());
                    if (obj != null)
                    {
                        String[] sBusiness = Convert.ToString(obj).Split('|');

                        //Generate valid SessionId
                        if (Helper.Generate_N_Validate_Session(sBusiness[0], sBusiness[1]) == sSessionId)
                        {
                            string[] productparaname = { "@EligibilityPrice" };
                            object[] productparavalue = { dAmount };
                            // The list is replaced so the authentication parameter is not sent
                            // along with @EligibilityPrice.
                            mysqlparameters = new List<SqlParameter>();
                            mysqlparameters = SqlHelper.Set_SQL_Parameters(productparaname, productparavalue);
                            DataSet dsScheme = SqlHelper.ExecuteDataset(connString, CommandType.StoredProcedure, "SchemeMaster_Get_By_EligibilityPrice", mysqlparameters.ToArray());
                            // When no scheme matches the raised amount, the caller gets the "No
                            // Records Found." error instead of a prompt.
                            if (dsScheme.Tables.Count > 0 && dsScheme.Tables[0].Rows.Count > 0)
                            {

                                row = new Dictionary<string, object>();
                                // The figure is dProbability, not the raised amount, so Amount
                                // 1000 yields "Add more ₹300 valued Product...". ToString uses the
                                // current culture, so the decimal separator follows the server's
                                // settings.
                                row.Add("StatusMsg", "Add more ₹" + dProbability.ToString() + " valued Product and you will get scratch card free.");
                                row.Add("Status", "success");
                                returnResults.Add(row);
                                returnValue = ser.Serialize(returnResults);
                                returnValue = returnValue.Replace("\\u0026", "&");
                            }
                            else
                            {
                                throw new Exception("No Records Found.");
                            }
                        }
                        else
                            throw new Exception("Invalid SessionId or SessionId is not valid.");
                    }
                    else
                        throw new Exception("Invalid SessionId or Business Partner.");
                }
                else
                    throw new Exception(requestData);
            }
            catch (Exception ex)
            {
                row = new Dictionary<string, object>();
                row.Add("Status", "error");
                row.Add("StatusMsg", ex.Message.ToString());
                results.Add(row);
                returnValue = ser.Serialize(results);
            }
            // Unlike the other partner calls, the string is returned exactly as serialized, with
            // no "u0026" or "amp;" replacement.
            return returnValue;
        }

        /// <summary>
        /// Returns a business partner's target figures to an employee app. Authentication is by
        /// EmployeeId, and the partner whose targets are read comes from the request. Each result
        /// row becomes an object of six named string fields under responseData.
        /// </summary>
        public string Get_BusinessPartner_Slab_Status(string requestData)
        {
            string returnValue = "";
            var ser = new JavaScriptSerializer();
            var results = new List<Dictionary<string, object>>();
            Dictionary<string, object> row;
            var returnResults = new List<Dictionary<string, object>>();
            try
            {
                DataSet ds = Helper.convertJsonStringToDataSet(requestData);
                if (ds.Tables[0].Rows.Count > 0)
                {
                    DataTable dtMaster = ds.Tables[0];
                    if (!dtMaster.Columns.Contains("EmployeeId"))
                    { throw new Exception("EmployeeId Missing"); }
                    if (!dtMaster.Columns.Contains("SessionID"))
                    { throw new Exception("SessionId Missing"); }
                    if (!dtMaster.Columns.Contains("DeviceID"))
                    { throw new Exception("DeviceID Missing"); }
                    if (!dtMaster.Columns.Contains("BusinessPartnerId"))
                    { throw new Exception("BusinessPartnerId Missing"); }

                    String sEmployeeId = Convert.ToString(dtMaster.Rows[0]["EmployeeId"]);
                    String sSessionId = Convert.ToString(dtMaster.Rows[0]["SessionId"]);
                    // An empty or null BusinessPartnerId becomes "0", so the Int64 conversion
                    // below yields 0 instead of throwing.
                    String sBusinessPartnerId = String.IsNullOrEmpty(Convert.ToString(dtMaster.Rows[0]["BusinessPartnerId"])) ? "0" : Convert.ToString(dtMaster.Rows[0]["BusinessPartnerId"]);

                    string[] paraname = { "@EmployeeId" };
                    object[] paravalue = { sEmployeeId };
                    List<SqlParameter> mysqlparameters = new List<SqlParameter>();
                    mysqlparameters = SqlHelper.Set_SQL_Parameters(paraname, paravalue);
                    object obj = null;
                    // Uses the employee login lookup; both a null result and a session mismatch
                    // produce the same "Invalid SessionId" message.
                    obj = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", mysqlparameters.ToArray());
                    if (obj != null)
                    {
                        // The first two '|' parts of the employee login string regenerate the
                        // session value compared with the request.
                        String[] sEmp = Convert.ToString(obj).Split('|');

                        //Generate valid SessionId
                        if (Helper.Generate_N_Validate_Session(sEmp[0], sEmp[1]) == sSessionId)
                        {
                            string[] empparaname = { "@BusinessPartnerId" };
                            // A non-empty, non-numeric partner id still throws here, and the catch
                            // block reports the FormatException message.
                            object[] empparavalue = { Convert.ToInt64(sBusinessPartnerId) };
                            mysqlparameters = new List<SqlParameter>();
                            mysqlparameters = SqlHelper.Set_SQL_Parameters(empparaname, empparavalue);
                            DataSet ds1 = SqlHelper.ExecuteDataset(connString, CommandType.StoredProcedure, "BusinessPartner_Target_remaining_year_month_weekwise", mysqlparameters.ToArray());
                            if (ds1.Tables.Count > 0 && ds1.Tables[0].Rows.Count > 0)
                            {
                                // Only the six named columns are copied. A missing column in the
                                // result throws, which is reported through the catch block.
                                foreach (DataRow dr in ds1.Tables[0].Rows)
                                {
                                    row = new Dictionary<string, object>();
                                    // ToString of a DBNull field is "", so null targets are sent
                                    // as "0". All values, including SchemeId, go out as strings,
                                    // not numbers.
                                    row.Add("YearTarget", (String.IsNullOrEmpty(dr["YearTarget"].ToString()) ? "0" : dr["YearTarget"].ToString()));
                                    row.Add("RemainYearTarget", (String.IsNullOrEmpty(dr["RemainYearTarget"].ToString()) ? "0" : dr["RemainYearTarget"].ToString()));
                                    row.Add("MonthTarget", (String.IsNullOrEmpty(dr["MonthTarget"].ToString()) ? "0" : dr["MonthTarget"].ToString()));
                                    row.Add("RemainMonthTarget", (String.IsNullOrEmpty(dr["RemainMonthTarget"].ToString()) ? "0" : dr["RemainMonthTarget"].ToString()));
                                    row.Add("WeekTarget", (String.IsNullOrEmpty(dr["WeekTarget"].ToString()) ? "0" : dr["WeekTarget"].ToString()));
                                    row.Add("SchemeId", (String.IsNullOrEmpty(dr["SchemeId"].ToString()) ? "0" : dr["SchemeId"].ToString()));
                                    results.Add(row);
                                }
                            }
                            else
                                throw new Exception("No Records Found.");

                            // This success object has responseData and Status but no StatusMsg,
                            // unlike the partner calls.
                            row = new Dictionary<string, object>();
                            row.Add("responseData", results);
                            row.Add("Status", "success");
                            returnResults.Add(row);
                            returnValue = ser.Serialize(returnResults);
                            returnValue = returnValue.Replace("\\u0026", "&");
                        }
                        else
                            throw new Exception("Invalid SessionId or SessionId is not valid.");
                    }
                    else
                        throw new Exception("Invalid SessionId or SessionId is not valid.");
                }
                else
                    throw new Exception(requestData);
            }
            catch (Exception ex)
            {
                // Builds the same single error object as the other calls, with the exception
                // message as StatusMsg.
                row = new Dictionary<string, object>();
                row.Add("Status", "error");
                row.Add("StatusMsg", ex.Message.ToString());
                results.Add(row);
                returnValue = ser.Serialize(results);
            }
            // Only "u0026" is replaced here; "amp;" is left as it is.
            return returnValue.Replace("u0026", "&");
        }

        /// <summary>
        /// Registers a retailer from an employee app. After authentication and a duplicate check,
        /// it saves the partner, then a login, then an optional territory link, then an optional
        /// scheme card. The response carries the new BusinessPartnerId as a string.
        /// </summary>
        public string RM_BusinessPartner_Save_Via_App(string requestData)
        {
            string returnValue = "";
            var ser = new JavaScriptSerializer();
            var results = new List<Dictionary<string, object>>();
            var rows = new List<Dictionary<string, object>>();
            Dictionary<string, object> row;

            try
            {
                DataSet ds = Helper.convertJsonStringToDataSet(requestData);
                if (ds.Tables[0].Rows.Count > 0)
                {
                    DataTable dtMaster = ds.Tables[0];
                    // Every listed column must be present, though its value may be empty. Only
                    // TerritoryMarketDetailId is optional, checked separately below.
                    if (!dtMaster.Columns.Contains("EmployeeId"))
                    { throw new Exception("EmployeeId Missing"); }
                    if (!dtMaster.Columns.Contains("BMEmployeeId"))
                    { throw new Exception("BMEmployeeId Missing"); }
                    if (!dtMaster.Columns.Contains("SessionID"))
                    { throw new Exception("SessionId Missing"); }
                    if (!dtMaster.Columns.Contains("DeviceID"))
                    { throw new Exception("DeviceID Missing"); }
                    if (!dtMaster.Columns.Contains("BusinessPartnerId"))
                    { throw new Exception("BusinessPartnerId Missing"); }
                    if (!dtMaster.Columns.Contains("Code"))
                    { throw new Exception("Code Missing"); }
                    if (!dtMaster.Columns.Contains("FirstName"))
                    { throw new Exception("FirstName Missing"); }
                    if (!dtMaster.Columns.Contains("MiddleName"))
                    { throw new Exception("MiddleName Missing"); }
                    if (!dtMaster.Columns.Contains("LastName"))
                    { throw new Exception("LastName Missing"); }
                    if (!dtMaster.Columns.Contains("CustomerTypeId"))
                    { throw new Exception("CustomerTypeId Missing"); }
                    if (!dtMaster.Columns.Contains("RegistrationDate"))
                    { throw new Exception("RegistrationDate Missing"); }
                    if (!dtMaster.Columns.Contains("SchemeOpted"))
                    { throw new Exception("SchemeOpted Missing"); }
                    if (!dtMaster.Columns.Contains("BusinessName"))
                    { throw new Exception("BusinessName Missing"); }
                    if (!dtMaster.Columns.Contains("Phone1"))
                    { throw new Exception("Phone1 Missing"); }
                    if (!dtMaster.Columns.Contains("Phone2"))
                    { throw new Exception("Phone2 Missing"); }
                    if (!dtMaster.Columns.Contains("Address1"))
                    { throw new Exception("Address1 Missing"); }
                    if (!dtMaster.Columns.Contains("Address2"))
                    { throw new Exception("Address2 Missing"); }
                    if (!dtMaster.Columns.Contains("Landmark"))
                    { throw new Exception("Landmark Missing"); }
                    if (!dtMaster.Columns.Contains("StateName"))
                    { throw new Exception("StateName Missing"); }
                    if (!dtMaster.Columns.Contains("CityName"))
                    { throw new Exception("CityName Missing"); }
                    if (!dtMaster.Columns.Contains("PinCode"))
                    { throw new Exception("PinCode Missing"); }
                    if (!dtMaster.Columns.Contains("CityAreaName"))
                    { throw new Exception("CityAreaName Missing"); }
                    if (!dtMaster.Columns.Contains("Latitude"))
                    { throw new Exception("Latitude Missing"); }
                    if (!dtMaster.Columns.Contains("Longitude"))
                    { throw new Exception("Longitude Missing"); }
                    if (!dtMaster.Columns.Contains("PANCardNo"))
                    { throw new Exception("PANCardNo Missing"); }
                    if (!dtMaster.Columns.Contains("DLNo"))
                    { throw new Exception("DLNo Missing"); }
                    if (!dtMaster.Columns.Contains("EmailId"))
                    { throw new Exception("EmailId Missing"); }
                    if (!dtMaster.Columns.Contains("BestDaytoVisit"))
                    { throw new Exception("BestDaytoVisit Missing"); }
                    if (!dtMaster.Columns.Contains("BusinessCapacity"))
                    { throw new Exception("BusinessCapacity Missing"); }
                    if (!dtMaster.Columns.Contains("Classification"))
                    { throw new Exception("Classification Missing"); }
                    if (!dtMaster.Columns.Contains("CreditDays"))
                    { throw new Exception("CreditDays Missing"); }
                    if (!dtMaster.Columns.Contains("CreditLimit"))
                    { throw new Exception("CreditLimit Missing"); }
                    if (!dtMaster.Columns.Contains("SiteLocation"))
                    { throw new Exception("SiteLocation Missing"); }
                    if (!dtMaster.Columns.Contains("CaptureLocation"))
                    { throw new Exception("CaptureLocation Missing"); }
                    if (!dtMaster.Columns.Contains("SchemeId"))
                    { throw new Exception("SchemeId Missing"); }

                    String sEmployeeId = Convert.ToString(dtMaster.Rows[0]["EmployeeId"]);
                    String sBMEmployeeId = Convert.ToString(dtMaster.Rows[0]["BMEmployeeId"]);
                    String sSessionId = Convert.ToString(dtMaster.Rows[0]["SessionId"]);
                    String sBusinessPartnerId = Convert.ToString(dtMaster.Rows[0]["BusinessPartnerId"]);
                    String sCode = Convert.ToString(dtMaster.Rows[0]["Code"]);
                    String sFirstName = Convert.ToString(dtMaster.Rows[0]["FirstName"]);
                    String sMiddleName = Convert.ToString(dtMaster.Rows[0]["MiddleName"]);
                    String sLastName = Convert.ToString(dtMaster.Rows[0]["LastName"]);
                    // An empty CustomerTypeId becomes "0" so the later Convert.ToInt16 calls
                    // succeed. Values above 32767 or non-numeric text still throw.
                    String sCustomerType = (Convert.ToString(dtMaster.Rows[0]["CustomerTypeId"]) == "") ? "0" : Convert.ToString(dtMaster.Rows[0]["CustomerTypeId"]);
                    String sRegDate = Convert.ToString(dtMaster.Rows[0]["RegistrationDate"]);
                    String sSchemeOpted = Convert.ToString(dtMaster.Rows[0]["SchemeOpted"]);
                    String sBName = Convert.ToString(dtMaster.Rows[0]["BusinessName"]);
                    String sPhone1 = Convert.ToString(dtMaster.Rows[0]["Phone1"]);
                    String sPhone2 = Convert.ToString(dtMaster.Rows[0]["Phone2"]);
                    String sAddress1 = Convert.ToString(dtMaster.Rows[0]["Address1"]);
                    String sAddress2 = Convert.ToString(dtMaster.Rows[0]["Address2"]);
                    String sLandmark = Convert.ToString(dtMaster.Rows[0]["Landmark"]);
                    String sStateName = Convert.ToString(dtMaster.Rows[0]["StateName"]);
                    String sCityName = Convert.ToString(dtMaster.Rows[0]["CityName"]);
                    String sPinCode = Convert.ToString(dtMaster.Rows[0]["PinCode"]);
                    String sAreaName = Convert.ToString(dtMaster.Rows[0]["CityAreaName"]);
                    String sLatitude = Convert.ToString(dtMaster.Rows[0]["Latitude"]);
                    String sLongitude = Convert.ToString(dtMaster.Rows[0]["Longitude"]);
                    String sPANCardNo = Convert.ToString(dtMaster.Rows[0]["PANCardNo"]);
                    String sDLNo = Convert.ToString(dtMaster.Rows[0]["DLNo"]);
                    String sEmailId = Convert.ToString(dtMaster.Rows[0]["EmailId"]);
                    String sBestDaytoVisit = Convert.ToString(dtMaster.Rows[0]["BestDaytoVisit"]);
                    String sBusinessCapacity = Convert.ToString(dtMaster.Rows[0]["BusinessCapacity"]);
                    String sClassification = Convert.ToString(dtMaster.Rows[0]["Classification"]);
                    String sCreditDays = Convert.ToString(dtMaster.Rows[0]["CreditDays"]);
                    String sCreditLimit = Convert.ToString(dtMaster.Rows[0]["CreditLimit"]);
                    String sSiteLocation = Convert.ToString(dtMaster.Rows[0]["SiteLocation"]);
                    String sCaptureLocation = Convert.ToString(dtMaster.Rows[0]["CaptureLocation"]);
                    // An empty SchemeId becomes 0, which later skips the scheme-card step.
                    Int64 lSchemeId = (Convert.ToString(dtMaster.Rows[0]["SchemeId"]) == "") ? 0 : Convert.ToInt64(dtMaster.Rows[0]["SchemeId"]);
                    // When the column is absent the id is 0 and no territory link is saved. When
                    // it is present, an empty, null or non-numeric value throws, and the request
                    // ends in the error response.
                    long lTerritoryMarketDetailBPId = (dtMaster.Columns.Contains("TerritoryMarketDetailId")) ? Convert.ToInt64(dtMaster.Rows[0]["TerritoryMarketDetailId"]) : 0;

                    string[] paraname = { "@EmployeeId" };
                    object[] paravalue = { sEmployeeId };

                    List<SqlParameter> mysqlparameters = new List<SqlParameter>();
                    mysqlparameters = SqlHelper.Set_SQL_Parameters(paraname, paravalue);
                    object obj = null;
                    // The lookup authenticates the EmployeeId. BMEmployeeId is never checked
                    // against a session; it is only passed to the save as @EmployeeId.
                    obj = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", mysqlparameters.ToArray());
                    // Before the session comparison, the state helper's result feeds the city
                    // helper, and that result feeds the city-area helper, each with the employee
                    // id. A non-numeric EmployeeId throws during these calls.
                    if (obj != null)
                    {
                        //Get StateId by StateName
                        Int64 lStateId = Helper.State_Id_Get_By_StateName(connString, sStateName, Convert.ToInt64(sEmployeeId));
                        //Get CityId by StateId and CityName
                        Int64 lCityId = Helper.City_Id_Get_By_CityName(connString, sCityName, lStateId, Convert.ToInt64(sEmployeeId));

                        //Get CityAreaId by CityId and CityAreaName 
                        Int64 lCityAreaId = Helper.CityArea_Id_Get_By_CityAreaName(connString, sAreaName, lCityId, Convert.ToInt64(sEmployeeId));

                        // The first two '|' parts of the employee login string regenerate the
                        // session value. A mismatch stops the request before any data is saved.
                        String[] sEmp = Convert.ToString(obj).Split('|');
                        if (Helper.Generate_N_Validate_Session(sEmp[0], sEmp[1]) == sSessionId)
                        {
                            //To convert SchemeOpted values with mobile app values
                            bool sSchemeOptedVal = (sSchemeOpted == "Yes") ? true : false;

                            //To check Business partner name and mobile number duplication
                            if (BusinessPartner_CheckDuplicate_BName_N_MobileNo(Convert.ToInt64(sBusinessPartnerId), sBName, sPhone1) <= 0)
                            {
                                // Reached only when
                                // BusinessPartner_CheckDuplicate_BName_N_MobileNo returns zero or
                                // less for the partner id, business name and Phone1; a positive
                                // result gives the "already exists" error. SchemeOpted maps to
                                // true only for exactly "Yes". RegistrationDate must match
                                // day/month/four-digit year exactly, or ParseExact throws.
                                DateTime dtRegDate = DateTime.ParseExact(sRegDate, "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture);
                                // The names here and the values below line up index by index, with
                                // 34 entries each. Adding, removing or moving one entry requires
                                // the same change in the other array.
                                string[] pernaname = { "@BusinessPartnerId", "@Code", "@FirstName", "@MiddleName", "@LastName", "@CustomerType", "@RegistrationDate", "@SchemeOpted", "@BusinessName",
                                                       "@Phone1", "@Phone2", "@Address1", "@Address2", "@Landmark", "@StateId", "@CityId", "@PinCode", "@AreaTerritoryId", "@CityAreaId", "@Latitude", "@Longitude",
                                                       "@PANCardNo", "@DLNo", "@Remark", "@EmployeeId", "@EmailId", "@BestDaytoVisit", "@BusinessCapacity", "@Clasification", "@CreditDays", "@CreditLimit", "@SiteLocation", "@CaptureLocation", "@SchemeId"
                                                     };

                                // Three values differ from the request: @AreaTerritoryId is fixed
                                // at 0, @Remark is fixed text, and @EmployeeId receives
                                // BMEmployeeId. The state, city and area values come from the
                                // helper chain, not the request.
                                object[] peravalue = { Convert.ToInt64(sBusinessPartnerId), sCode, sFirstName, sMiddleName, sLastName, Convert.ToInt16(sCustomerType), dtRegDate, sSchemeOptedVal,
                                                       sBName, sPhone1, sPhone2, sAddress1, sAddress2, sLandmark, Convert.ToInt64(lStateId), Convert.ToInt64(lCityId), sPinCode, 0, 
                                                       Convert.ToInt64(lCityAreaId), sLatitude, sLongitude, sPANCardNo, sDLNo,  "Retailer Registered via APP", Convert.ToInt64(sBMEmployeeId), sEmailId,
                                                       sBestDaytoVisit, sBusinessCapacity, sClassification, sCreditDays, sCreditLimit, sSiteLocation, sCaptureLocation, lSchemeId
                                                     };

                                List<SqlParameter> mysqlparametersBP = new List<SqlParameter>();
                                mysqlparametersBP = SqlHelper.Set_SQL_Parameters(pernaname, peravalue);
                                //Retailer successfully Registered thru Mobile App RM
                                Int64 lBPId = Convert.ToInt64(SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "BusinessPartnerMaster_Save", mysqlparametersBP.ToArray()));
                                // The follow-up saves run only for a positive id from
                                // BusinessPartnerMaster_Save. Otherwise they are skipped, but the
                                // success row below is still written.
                                if (lBPId > 0)
                                {
                                    // Create Business Partner Login
                                    string[] BPLoginparaname = { "@BusinessPartnerId", "@Password", "Remark" };
                                    // The login is saved with an empty password string and a fixed
                                    // remark for the new partner id.
                                    object[] BPLoginparavalue = { lBPId, "", "Business Partner Login Created" };
                                    mysqlparameters = new List<SqlParameter>();
                                    mysqlparameters = SqlHelper.Set_SQL_Parameters(BPLoginparaname, BPLoginparavalue);
                                    // This runs outside the inner try, so a failure here ends in
                                    // the error response even though the partner row was already
                                    // saved.
                                    SqlHelper.ExecuteNonQuery(connString, CommandType.StoredProcedure, "BusinessPartner_Login_Save", mysqlparameters.ToArray());

                                    //Save Retailer & distributor thru territory marketing
                                    //Save BP to Territory marketing if SalesRepresentative send related Id
                                    if (lTerritoryMarketDetailBPId > 0)
                                    {
                                        //Associate BP with Sales Representative
                                        SqlHelper.ExecuteNonQuery(connString, "Territory_MarketDetail_BusinessPartner_Save", lTerritoryMarketDetailBPId, lBPId, Convert.ToInt16(sCustomerType), false);
                                    }

                                    //Save Business Partner Schemes against which was registered
                                    if (lSchemeId > 0)
                                    {
                                        // The card number and join-time helpers and the scheme
                                        // save are wrapped so that any failure is discarded.
                                        // Registration then still reports success without a scheme
                                        // card.
                                        try
                                        {
                                            //To get Card Number
                                            string sSchemeCardNumber = Helper.GetRandomPasswordUsingGUID(15).ToUpper();
                                            //To get Indian Date & Time
                                            DateTime dtJoinDate = Helper.getIndianTime();

                                            // The arguments are passed positionally: new partner
                                            // id, scheme id, 15-character upper-cased card number,
                                            // join time and false.
                                            SqlHelper.ExecuteNonQuery(connString, "BusinessPartner_Schemes_Save", lBPId, lSchemeId, sSchemeCardNumber, dtJoinDate, false);
                                        }
                                        catch (Exception)
                                        {
                                        }
                                    }
                                }

                                // Success is reported whenever the duplicate check passed.
                                // BusinessPartnerId is the value returned by the save, as a
                                // string.
                                row = new Dictionary<string, object>();
                                row.Add("Status", "success");
                                row.Add("StatusMsg", "Retailer successfully created");
                                row.Add("BusinessPartnerId", lBPId.ToString());
                                results.Add(row);
                                returnValue = ser.Serialize(results);
                            }
                            else
                                throw new Exception("Retailer already exists for selected State and City");
                        }
                        else
                            throw new Exception("Invalid SessionId or SessionId is not valid.");
                    }
                    else
                        throw new Exception("Invalid SessionId or EmployeeId.");
                }
                else
                    throw new Exception(requestData);
            }
            catch (Exception ex)
            {
                // Any failure, from a missing column to a save error, is returned as the single
                // error object with the exception message.
                row = new Dictionary<string, object>();
                row.Add("Status", "error");
                row.Add("StatusMsg", ex.Message.ToString());
                results.Add(row);
                returnValue = ser.Serialize(results);
            }
            // Returned as serialized, with no "u0026" or "amp;" replacement.
            return returnValue;
        }
    }
}
