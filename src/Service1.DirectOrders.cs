/*
 * Mobile-app endpoints that check an employee's session and then either list the employees under a
 * given parent or save a direct order for a business partner. Each method turns the JSON request
 * into a DataSet with Helper.convertJsonStringToDataSet and reads its parameters from the first
 * row of the first table. Each checks the session the same way: it reads a pipe-separated value
 * from the login stored procedure, passes both parts to Helper.Generate_N_Validate_Session, and
 * compares the result with the client's SessionId. The two order methods then save an order
 * header, its product lines and any scheme lines, and finally the stockist link. Every failure is
 * thrown inside the try and turned into a serialized error entry, so callers always get a JSON
 * string back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.Data;
using System.Data.SqlClient;
using System.Web.Script.Serialization;

namespace SynoLia
{
    /// <summary>
    /// This is APIs which are call by Mobile app to manage our data.
    /// First you have to store recieved data into variables and then pass to Stored Procedures.
    /// You an take help of SQLHelper file to execute Stored Procedures or any SQL Queries.
    /// </summary>
    public partial class Service1 : IService1
    {

        /// <summary>
        /// Returns the employees whose parent is RMEmployeeId, after checking the session of
        /// EmployeeId. On success the JSON is a one-element list holding "responseData" (one object
        /// per row, every value as a string) and "Status":"success". On any failure it is a
        /// one-element list holding "Status":"error" and "StatusMsg".
        /// </summary>
        public string Employee_List_Get_By_ParentEmployeeId_ZM(string requestData)
        {
            string jsonResult = "";

            JavaScriptSerializer js = new JavaScriptSerializer();
            // Success responses wrap the outer dictionary in this list, so clients always receive
            // a JSON array.
            List<Dictionary<string, object>> returnJson = new List<Dictionary<string, object>>(); //this list variable is required for make json string.
            Dictionary<string, object> msg;
            // Collects the row dictionaries on success, and also receives the single error
            // dictionary in the catch block.
            List<Dictionary<string, object>> parentJson = new List<Dictionary<string, object>>();

            try
            {

                Dictionary<string, object> outerJson = new Dictionary<string, object>();
                // If the request yields no tables, Tables[0] throws and the catch block turns that
                // into an error response.
                DataSet ds = Helper.convertJsonStringToDataSet(requestData);

                // An empty first table sends the raw request text back as the error message.
                if (ds.Tables[0].Rows.Count > 0)
                {
                    DataTable pars = ds.Tables[0];
                    // DataColumnCollection lookups ignore case, so the check for "SessionID" also
                    // accepts a column named "SessionId", which is the name read below.
                    if (!pars.Columns.Contains("EmployeeId")) { throw new Exception("EmployeeId Missing"); }
                    if (!pars.Columns.Contains("SessionID")) { throw new Exception("SessionId Missing"); }
                    if(!pars.Columns.Contains("DeviceID")) { throw new Exception("DeviceID Missing"); }
                    if(!pars.Columns.Contains("RMEmployeeId")) { throw new Exception("RMEmployeeId Missing"); }

                    string empId = Convert.ToString(pars.Rows[0]["EmployeeId"]);
                    // RMEmployeeId must convert to a 64-bit integer. A blank or non-numeric value
                    // throws and produces an error response.
                    Int64 parentId = Convert.ToInt64(pars.Rows[0]["RMEmployeeId"]);
                    string sessionId = Convert.ToString(pars.Rows[0]["SessionId"]);

                    string[] paramName = { "@EmployeeId" };
                    object[] paramValue = { empId };
                    List<SqlParameter> sqlparams = new List<SqlParameter>();
                    sqlparams = SqlHelper.Set_SQL_Parameters(paramName, paramValue);

                    // The scalar is expected to be two values joined by '|'. A null result,
                    // meaning no matching login, is rejected below.
                    object empStatus = SqlHelper.ExecuteScalar(connString, System.Data.CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", sqlparams.ToArray());

                    if (empStatus != null)
                    {
                        // If the scalar has no '|', statusDevice[1] throws
                        // IndexOutOfRangeException, and the caller gets that exception's message
                        // as an error.
                        string[] statusDevice = Convert.ToString(empStatus).Split('|');

                        // The session is accepted only when the value generated from the two
                        // stored parts equals, exactly and case-sensitively, the SessionId the
                        // client sent.
                        if (Helper.Generate_N_Validate_Session(statusDevice[0], statusDevice[1]) == sessionId)
                        {
                            string[] paramName1 = { "@ParentEmployeeId" };
                            object[] paramValue1 = { parentId };
                            sqlparams = new List<SqlParameter>();
                            sqlparams = SqlHelper.Set_SQL_Parameters(paramName1, paramValue1);

                            // The lookup uses the RMEmployeeId from the request, not the
                            // authenticated EmployeeId.
                            DataSet dsReturns = SqlHelper.ExecuteDataset(connString, CommandType.StoredProcedure, "EmployeeMaster_Get_By_ParentEployeeID", sqlparams.ToArray());

                            // A result with no table or no rows is reported as "No Records Found."
                            // rather than as an empty success list.
                            if (dsReturns.Tables.Count > 0 && dsReturns.Tables[0].Rows.Count > 0)
                            {
                                foreach (DataRow dr in dsReturns.Tables[0].Rows)
                                {
                                    msg = new Dictionary<string, object>(); //this dictionary required  for add key and value pair.
                                    foreach (DataColumn col in dsReturns.Tables[0].Columns)
                                    {
                                        // Every column becomes a string key. Convert.ToString
                                        // turns DBNull into an empty string, so null database
                                        // values reach the client as "".
                                        msg.Add(col.ColumnName, Convert.ToString(dr[col])); //add key and value pair of retrieved data
                                    }
                                    parentJson.Add(msg); //add generated key-value string into list.
                                }
                                // Produces [{"responseData":[...],"Status":"success"}]. The error
                                // path leaves out the outer wrapper and serializes parentJson
                                // directly.
                                outerJson = new Dictionary<string, object>();
                                outerJson.Add("responseData", parentJson);
                                outerJson.Add("Status", "success");

                                returnJson.Add(outerJson);
                                jsonResult = js.Serialize(returnJson);
                                jsonResult = jsonResult.Replace("\\u0026", "&");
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
                // The catch block runs on every failure. That includes the validation throws
                // above, conversion errors, and SQL exceptions raised inside SqlHelper.
                msg = new Dictionary<string, object>(); //this dictionary required  for add key and value pair.
                msg.Add("Status", "error");
                msg.Add("StatusMsg", ex.Message.ToString());
                parentJson.Add(msg); //add generated key-value string into list.
                jsonResult = js.Serialize(parentJson);
            }

            return jsonResult.Replace("u0026", "&");
        }

        /// <summary>
        /// Places a direct order on behalf of a business partner, with the authenticated employee
        /// recorded as the order's employee. The steps run in this order: validate the session,
        /// optionally confirm the phone number, get a new order number, save the header, save the
        /// product lines, save the scheme lines, and save the stockist link. Each step is a
        /// separate SqlHelper call, so anything written before a later exception stays written even
        /// though the caller receives an error.
        /// </summary>
        public string Employee_Direct_Order_Placed_Via_APP_4_BPartner(string requestData)
        {
            string jsonResult = "";

            JavaScriptSerializer js = new JavaScriptSerializer();
            List<Dictionary<string, object>> returnJson = new List<Dictionary<string, object>>(); //this list variable is required for make json string.
            Dictionary<string, object> msg;
            string orderNo = "";

            try
            {
                DataSet ds = Helper.convertJsonStringToDataSet(requestData);
                if (ds.Tables[0].Rows.Count > 0)
                {
                    DataTable pars = ds.Tables[0];
                    // If the request has no ProductDetails table, this is null and the column
                    // check below throws NullReferenceException, which ends up as an error
                    // response.
                    DataTable ProductDetails = ds.Tables["ProductDetails"];
                    // SchemeDetails is optional. When it is absent, only ordinary product lines
                    // are saved.
                    DataTable SchemeDetails = ds.Tables.Contains("SchemeDetails") ? ds.Tables["SchemeDetails"] : null;
                    if (!pars.Columns.Contains("EmployeeId")) { throw new Exception("EmployeeId Missing"); }
                    if (!pars.Columns.Contains("BusinessPartnerId")) { throw new Exception("BusinessPartnerId Missing"); }
                    if (!pars.Columns.Contains("SessionID")) { throw new Exception("SessionId Missing"); }
                    if (!pars.Columns.Contains("DeviceID")) { throw new Exception("DeviceID Missing"); }
                    if (!pars.Columns.Contains("StockistId")) { throw new Exception("StockistId Missing"); }
                    if (!pars.Columns.Contains("TotalAmount")) { throw new Exception("TotalAmount Missing"); }
                    if (!pars.Columns.Contains("Remark")) { throw new Exception("Remark Missing"); }
                    // Only the column's presence is checked. SchemeFlag is never read when lines
                    // are saved.
                    if (!ProductDetails.Columns.Contains("ProductId")) { throw new Exception("ProductId Missing in Product Details"); }
                    if (!ProductDetails.Columns.Contains("Qty")) { throw new Exception("Qty Missing in Product Details"); }
                    if (!ProductDetails.Columns.Contains("SchemeFlag")) { throw new Exception("SchemeFlag Missing in Product Details"); }
                    // Phone1 is optional. When it is missing or empty, the phone-confirmation call
                    // is skipped.
                    string phone = "";
                    if (pars.Columns.Contains("Phone1"))
                    {
                        phone = Convert.ToString(pars.Rows[0]["Phone1"]);
                    }

                    string bPartnerId = Convert.ToString(pars.Rows[0]["BusinessPartnerId"]);
                    string empId = Convert.ToString(pars.Rows[0]["EmployeeId"]);
                    string sessionId = Convert.ToString(pars.Rows[0]["SessionId"]);
                    string vCode = "";

                    string[] paramName = { "@EmployeeId" };
                    object[] paramValue = { empId };
                    List<SqlParameter> sqlparams = new List<SqlParameter>();
                    sqlparams = SqlHelper.Set_SQL_Parameters(paramName, paramValue);

                    // This authentication step is the same as in the employee-list method. A null
                    // scalar means the EmployeeId is unknown.
                    object empStatus = SqlHelper.ExecuteScalar(connString, System.Data.CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", sqlparams.ToArray());

                    if (empStatus != null)
                    {
                        string[] statusDevice = Convert.ToString(empStatus).Split('|');

                        if (Helper.Generate_N_Validate_Session(statusDevice[0], statusDevice[1]) == sessionId)
                        {
                            string stockist = Convert.ToString(pars.Rows[0]["StockistId"]);
                            Int64 employeeId = Convert.ToInt64(empId);
                            Int64 bPartnerIdDb = Convert.ToInt64(bPartnerId);
                            // Only the first entry of a comma-separated StockistId goes into the
                            // order header. For "12,15" the header gets 12, while the whole string
                            // "12,15" is passed to orderStockistSave later.
                            Int64 stockistId = Convert.ToInt32(stockist.Split(',')[0]);
                            // A blank TotalAmount becomes 0. Otherwise it is parsed with the
                            // current culture, so "1250.5" gives 1250.5 where '.' is the decimal
                            // separator.
                            double totamt = Convert.ToString(pars.Rows[0]["TotalAmount"]) == "" ? 0 : Convert.ToDouble(pars.Rows[0]["TotalAmount"]);
                            string Remark = Convert.ToString(pars.Rows[0]["Remark"]);
                            // A BusinessPartnerId of zero or less is rejected with the error
                            // thrown in the else branch. A non-numeric value has already thrown
                            // during conversion.
                            if (bPartnerIdDb > 0)
                            {
                                // The phone update runs before the order is created, so it stays
                                // saved even if the order save fails afterwards.
                                if (!string.IsNullOrEmpty(phone))
                                {
                                    SqlHelper.ExecuteNonQuery(connString, "BusinessPartner_Confirm_PhoneNo", bPartnerIdDb, phone);
                                }
                                bool IsOrderViaEmployee = true;
                                // get unq number for Order
                                orderNo = Helper.Order_Get_New_OrderNo(connString);
                                // The parameter names and the value array are matched by position.
                                // Both arrays must keep the same order and length for
                                // Set_SQL_Parameters.
                                string[] paramName2 = { "@OrderNo", "@StockistId", "@TotalAmount", "@Remark", "@OrderViaEmployee", "@BusinessPartnerId", "@EmployeeId" };
                                object[] paramValue2 = { orderNo, stockistId, totamt, Remark, IsOrderViaEmployee, bPartnerIdDb, employeeId };
                                sqlparams = new List<SqlParameter>();
                                sqlparams = SqlHelper.Set_SQL_Parameters(paramName2, paramValue2);

                                // The stored procedure returns the new order's id. A result of
                                // zero or less skips every line and the stockist link, but the
                                // success message below is still sent.
                                Int64 OrderID = Convert.ToInt64(SqlHelper.ExecuteScalar(connString, System.Data.CommandType.StoredProcedure, "Order_Save_Via_App_By_BusinessPartner", sqlparams.ToArray()));
                                //add order products
                                if (OrderID > 0)
                                {
                                    // Each ProductDetails row becomes one order line with no
                                    // scheme, no voucher, no free quantity and an empty voucher
                                    // code.
                                    foreach (DataRow drExpenses in ProductDetails.Rows)
                                    {
                                        int Free = 0;
                                        Int64 productId = Convert.ToInt64(drExpenses["ProductId"]);
                                        // Qty goes through Int16, so any value outside
                                        // -32768..32767 throws OverflowException. The order header
                                        // has already been saved when that happens.
                                        int Qty = Convert.ToInt16(drExpenses["Qty"]);
                                        // The amount comes from the database price for the
                                        // product, not from the client. The lookup runs before the
                                        // productId check, so it also happens for rows whose id is
                                        // zero or less.
                                        double PTR = Convert.ToDouble(SqlHelper.ExecuteScalar(connString, "Order_Products_PTR_Amount_Get_By_ProductId", productId));
                                        // Rows whose ProductId is zero or less are skipped without
                                        // raising an error.
                                        if (productId > 0)
                                        {
                                            string[] paramName3 = { "@OrderId", "@ProductId", "@Qty", "@Amount", "@SchemeOpted", "@VoucherId", "@SchemeId", "@FreeQuantity", "@VoucherCode" };
                                            object[] paramValue3 = { OrderID, productId, Qty, PTR, false, 0, 0, Free, vCode };
                                            sqlparams = new List<SqlParameter>();
                                            sqlparams = SqlHelper.Set_SQL_Parameters(paramName3, paramValue3);
                                            SqlHelper.ExecuteNonQuery(connString, CommandType.StoredProcedure, "Order_Products_Save_Via_App", sqlparams.ToArray());
                                        }
                                    }
                                    //for scheme prods
                                    if (SchemeDetails != null && (SchemeDetails.Rows.Count > 0))
                                    {
                                        // Each scheme row becomes its own line with quantity 1,
                                        // the database price, and the SchemeId, VoucherId and
                                        // SchemeOpted values from the request. SchemeDetails
                                        // columns are not checked in advance, so a missing column
                                        // throws here.
                                        foreach (DataRow drExpenses in SchemeDetails.Rows)
                                        {
                                            // Each scheme line gets a new voucher code: a
                                            // 10-character GUID-based string in upper case
                                            // followed by a numeric date-time value. The ordinary
                                            // product lines above keep the empty code.
                                            vCode = Helper.GetRandomPasswordUsingGUID(10).ToUpper() + Helper.getRandomNumericDateTimeValue();
                                            Int64 schemeId = Convert.ToInt64(drExpenses["SchemeId"]);
                                            Int64 productId = Convert.ToInt64(drExpenses["ProductId"]);
                                            int Qty = 1;
                                            double PTR = Convert.ToDouble(SqlHelper.ExecuteScalar(connString, "Order_Products_PTR_Amount_Get_By_ProductId", productId));

                                            // Convert.ToBoolean accepts true/false values and
                                            // their string forms. Other text throws
                                            // FormatException, which ends up as an error response.
                                            bool SchemeOpted = Convert.ToBoolean(drExpenses["SchemeOpted"]);
                                            Int64 VoucherId = Convert.ToInt64(drExpenses["VoucherId"]);
                                            string[] paramName4 = { "@OrderId", "@ProductId", "@Qty", "@Amount", "@SchemeOpted", "@VoucherId", "@SchemeId", "@FreeQuantity", "@VoucherCode" };
                                            object[] paramValue4 = { OrderID, productId, Qty, PTR, SchemeOpted, VoucherId, schemeId, 0, vCode };
                                            sqlparams = new List<SqlParameter>();
                                            sqlparams = SqlHelper.Set_SQL_Parameters(paramName4, paramValue4);
                                            SqlHelper.ExecuteNonQuery(connString, CommandType.StoredProcedure, "Order_Products_Save_Via_App", sqlparams.ToArray());
                                        }
                                    }

                                    // add link in OrderStockist table
                                    orderStockistSave(OrderID, stockist, connString);
                                }

                                // The reply contains the generated order number, so the client can
                                // show it without another lookup.
                                msg = new Dictionary<string, object>(); //this dictionary required  for add key and value pair.
                                msg.Add("Status", "success");
                                msg.Add("StatusMsg", "Order has been successfully placed. Order No:" + orderNo);
                                returnJson.Add(msg); //add generated key-value string into list.
                                jsonResult = js.Serialize(returnJson);
                            }
                            else
                            {
                                throw new Exception("Something went wrong. We cannot find Tour Plan Detail Info.");
                            }
                        }
                        else
                        {
                            throw new Exception("Invalid SessionId or SessionId is not valid.");
                        }
                    }
                    else
                    {
                        throw new Exception("Invalid SessionId or BusinessPartnerId.");
                    }
                }
                else
                {
                    throw new Exception(requestData);
                }
            }
            catch (Exception ex)
            {
                // Every failure, whether a validation throw, a conversion error or an SQL
                // exception, returns a one-element array with Status "error" and the exception's
                // message.
                msg = new Dictionary<string, object>(); //this dictionary required  for add key and value pair.
                msg.Add("Status", "error");
                msg.Add("StatusMsg", ex.Message.ToString());
                returnJson.Add(msg); //add generated key-value string into list.
                jsonResult = js.Serialize(returnJson);
            }

            return jsonResult;
        }

        /// <summary>
        /// Follows the same flow as Employee_Direct_Order_Placed_Via_APP_4_BPartner. The session is
        /// checked for EmployeeId, but the order is recorded under BMEmployeeId. The JSON returned
        /// on success and on error has the same shape as that method's.
        /// </summary>
        public string RM_Employee_Direct_Order_Placed_Via_APP_4_BPartner(string requestData)
        {
            string jsonResult = "";

            JavaScriptSerializer js = new JavaScriptSerializer();
            List<Dictionary<string, object>> returnJson = new List<Dictionary<string, object>>(); //this list variable is required for make json string.
            Dictionary<string, object> msg;
            string orderNo = "";

            try
            {
                DataSet ds = Helper.convertJsonStringToDataSet(requestData);
                if (ds.Tables[0].Rows.Count > 0)
                {
                    DataTable pars = ds.Tables[0];
                    DataTable ProductDetails = ds.Tables["ProductDetails"];
                    DataTable SchemeDetails = ds.Tables.Contains("SchemeDetails") ? ds.Tables["SchemeDetails"] : null;
                    if (!pars.Columns.Contains("EmployeeId")) { throw new Exception("EmployeeId Missing"); }
                    // BMEmployeeId is required because it, not EmployeeId, becomes the order's
                    // @EmployeeId.
                    if (!pars.Columns.Contains("BMEmployeeId")) { throw new Exception("BMEmployeeId Missing"); }
                    if (!pars.Columns.Contains("BusinessPartnerId")) { throw new Exception("BusinessPartnerId Missing"); }
                    if (!pars.Columns.Contains("SessionID")) { throw new Exception("SessionId Missing"); }
                    if (!pars.Columns.Contains("DeviceID")) { throw new Exception("DeviceID Missing"); }
                    if (!pars.Columns.Contains("StockistId")) { throw new Exception("StockistId Missing"); }
                    if (!pars.Columns.Contains("TotalAmount")) { throw new Exception("TotalAmount Missing"); }
                    if (!pars.Columns.Contains("Remark")) { throw new Exception("Remark Missing"); }
                    if (!ProductDetails.Columns.Contains("ProductId")) { throw new Exception("ProductId Missing in Product Details"); }
                    if (!ProductDetails.Columns.Contains("Qty")) { throw new Exception("Qty Missing in Product Details"); }
                    if (!ProductDetails.Columns.Contains("SchemeFlag")) { throw new Exception("SchemeFlag Missing in Product Details"); }
                    string phone = "";
                    if (pars.Columns.Contains("Phone1"))
                    {
                        phone = Convert.ToString(pars.Rows[0]["Phone1"]);
                    }

                    string bPartnerId = Convert.ToString(pars.Rows[0]["BusinessPartnerId"]);
                    string empId = Convert.ToString(pars.Rows[0]["EmployeeId"]);
                    string sessionId = Convert.ToString(pars.Rows[0]["SessionId"]);
                    // Stored as a string here and converted to Int64 only after the session check
                    // passes, so a non-numeric value fails only for callers with a valid session.
                    string bmEmployeeId = Convert.ToString(pars.Rows[0]["BMEmployeeId"]);
                    string vCode = "";

                    string[] paramName = { "@EmployeeId" };
                    object[] paramValue = { empId };
                    List<SqlParameter> sqlparams = new List<SqlParameter>();
                    sqlparams = SqlHelper.Set_SQL_Parameters(paramName, paramValue);

                    object empStatus = SqlHelper.ExecuteScalar(connString, System.Data.CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", sqlparams.ToArray());

                    if (empStatus != null)
                    {
                        string[] statusDevice = Convert.ToString(empStatus).Split('|');

                        if (Helper.Generate_N_Validate_Session(statusDevice[0], statusDevice[1]) == sessionId)
                        {
                            string stockist = Convert.ToString(pars.Rows[0]["StockistId"]);
                            // The session belongs to EmployeeId, but this value becomes the
                            // employee saved on the order header.
                            Int64 employeeId = Convert.ToInt64(bmEmployeeId);
                            Int64 bPartnerIdDb = Convert.ToInt64(bPartnerId);
                            // Takes the first comma-separated entry and converts it directly to
                            // Int64. For "12,15" this gives 12, and the full string still goes to
                            // orderStockistSave.
                            Int64 stockistId = Convert.ToInt64(stockist.Split(',')[0]);
                            double totamt = Convert.ToString(pars.Rows[0]["TotalAmount"]) == "" ? 0 : Convert.ToDouble(pars.Rows[0]["TotalAmount"]);
                            string Remark = Convert.ToString(pars.Rows[0]["Remark"]);
                            if (bPartnerIdDb > 0)
                            {
                                if (!string.IsNullOrEmpty(phone))
                                {
                                    SqlHelper.ExecuteNonQuery(connString, "BusinessPartner_Confirm_PhoneNo", bPartnerIdDb, phone);
                                }
                                bool IsOrderViaEmployee = true;
                                // get unq number for Order
                                orderNo = Helper.Order_Get_New_OrderNo(connString);
                                string[] paramName2 = { "@OrderNo", "@StockistId", "@TotalAmount", "@Remark", "@OrderViaEmployee", "@BusinessPartnerId", "@EmployeeId" };
                                object[] paramValue2 = { orderNo, stockistId, totamt, Remark, IsOrderViaEmployee, bPartnerIdDb, employeeId };
                                sqlparams = new List<SqlParameter>();
                                sqlparams = SqlHelper.Set_SQL_Parameters(paramName2, paramValue2);

                                Int64 OrderID = Convert.ToInt64(SqlHelper.ExecuteScalar(connString, System.Data.CommandType.StoredProcedure, "Order_Save_Via_App_By_BusinessPartner", sqlparams.ToArray()));
                                //add order products
                                if (OrderID > 0)
                                {
                                    foreach (DataRow drExpenses in ProductDetails.Rows)
                                    {
                                        int Free = 0;
                                        Int64 productId = Convert.ToInt64(drExpenses["ProductId"]);
                                        int Qty = Convert.ToInt16(drExpenses["Qty"]);
                                        double PTR = Convert.ToDouble(SqlHelper.ExecuteScalar(connString, "Order_Products_PTR_Amount_Get_By_ProductId", productId));
                                        if (productId > 0)
                                        {
                                            string[] paramName3 = { "@OrderId", "@ProductId", "@Qty", "@Amount", "@SchemeOpted", "@VoucherId", "@SchemeId", "@FreeQuantity", "@VoucherCode" };
                                            object[] paramValue3 = { OrderID, productId, Qty, PTR, false, 0, 0, Free, vCode };
                                            sqlparams = new List<SqlParameter>();
                                            sqlparams = SqlHelper.Set_SQL_Parameters(paramName3, paramValue3);
                                            SqlHelper.ExecuteNonQuery(connString, CommandType.StoredProcedure, "Order_Products_Save_Via_App", sqlparams.ToArray());
                                        }
                                    }
                                    //for scheme prods
                                    if (SchemeDetails != null && (SchemeDetails.Rows.Count > 0))
                                    {
                                        foreach (DataRow drExpenses in SchemeDetails.Rows)
                                        {
                                            vCode = Helper.GetRandomPasswordUsingGUID(10).ToUpper() + Helper.getRandomNumericDateTimeValue();
                                            Int64 schemeId = Convert.ToInt64(drExpenses["SchemeId"]);
                                            Int64 productId = Convert.ToInt64(drExpenses["ProductId"]);
                                            int Qty = 1;
                                            double PTR = Convert.ToDouble(SqlHelper.ExecuteScalar(connString, "Order_Products_PTR_Amount_Get_By_ProductId", productId));

                                            bool SchemeOpted = Convert.ToBoolean(drExpenses["SchemeOpted"]);
                                            Int64 VoucherId = Convert.ToInt64(drExpenses["VoucherId"]);
                                            string[] paramName4 = { "@OrderId", "@ProductId", "@Qty", "@Amount", "@SchemeOpted", "@VoucherId", "@SchemeId", "@FreeQuantity", "@VoucherCode" };
                                            object[] paramValue4 = { OrderID, productId, Qty, PTR, SchemeOpted, VoucherId, schemeId, 0, vCode };
                                            sqlparams = new List<SqlParameter>();
                                            sqlparams = SqlHelper.Set_SQL_Parameters(paramName4, paramValue4);
                                            SqlHelper.ExecuteNonQuery(connString, CommandType.StoredProcedure, "Order_Products_Save_Via_App", sqlparams.ToArray());
                                        }
                                    }

                                    // add link in OrderStockist table
                                    orderStockistSave(OrderID, stockist, connString);
                                }

                                // The reply is the same as in the non-RM method, so clients can
                                // parse both endpoints the same way.
                                msg = new Dictionary<string, object>(); //this dictionary required  for add key and value pair.
                                msg.Add("Status", "success");
                                msg.Add("StatusMsg", "Order has been successfully placed. Order No:" + orderNo);
                                returnJson.Add(msg); //add generated key-value string into list.
                                jsonResult = js.Serialize(returnJson);
                            }
                            else
                            {
                                throw new Exception("Something went wrong. We cannot find Tour Plan Detail Info.");
                            }
                        }
                        else
                        {
                            throw new Exception("Invalid SessionId or SessionId is not valid.");
                        }
                    }
                    else
                    {
                        throw new Exception("Invalid SessionId or BusinessPartnerId.");
                    }
                }
                else
                {
                    throw new Exception(requestData);
                }
            }
            catch (Exception ex)
            {
                // The error shape matches the other order method: a one-element array with Status
                // "error" and the exception's message.
                msg = new Dictionary<string, object>(); //this dictionary required  for add key and value pair.
                msg.Add("Status", "error");
                msg.Add("StatusMsg", ex.Message.ToString());
                returnJson.Add(msg); //add generated key-value string into list.
                jsonResult = js.Serialize(returnJson);
            }

            return jsonResult;
        }
    }
}
