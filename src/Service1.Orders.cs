/*
 * Four app endpoints for orders and schemes share one pattern: each parses the JSON request into a
 * DataSet, checks the first table for required columns, and authenticates the caller before
 * touching order data. Authentication looks up a pipe-separated value for the EmployeeId, rebuilds
 * a session id from its first two fields with Helper.Generate_N_Validate_Session, and compares it
 * with the supplied SessionId. After that, each method calls stored procedures through SqlHelper
 * using the class's connString and builds lists of dictionaries, prefixing image paths with
 * sDomainName. The result is serialized with JavaScriptSerializer. Any exception, including
 * validation failures thrown on purpose, is caught and returned as a JSON array holding a single
 * object with Status "error" and the exception message.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web.Script.Serialization;

namespace SynoLia
{
    public partial class Service1 : IService1
    {
        /// <summary>
        /// Returns the special schemes for a product as scratch-card entries, repeated according to
        /// how many times the employee's Amount covers each scheme's EligibilityCriteriaPrice. On
        /// success the JSON is an array with one object holding Schemes, Status and StatusMsg.
        /// </summary>
        public string Special_Scheme_Get_Details_By_Value(string requestData)
        {
            string sInsert = "";
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            List<Dictionary<string, object>> items = new List<Dictionary<string, object>>();
            List<Dictionary<string, object>> productsLists = new List<Dictionary<string, object>>();
            Dictionary<string, object> productRow;
            Dictionary<string, object> row;
            List<Dictionary<string, object>> rowss = new List<Dictionary<string, object>>();
            
            try
            {
                // Tables[0] is taken to hold the request fields in its first row; an empty row set
                // falls through to the final else, which echoes the raw request as the error
                // message.
                DataSet dsInput = Helper.convertJsonStringToDataSet(requestData);
                if (dsInput.Tables[0].Rows.Count > 0)
                {
                    DataTable dt = dsInput.Tables[0];
                    // DataColumnCollection.Contains and the DataRow name indexer fall back to a
                    // case-insensitive match, so checking "SessionID" here and reading "SessionId"
                    // below refer to the same column.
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
                    
                    if (!dt.Columns.Contains("Amount"))
                    {
                        throw new Exception("Amount Missing");
                    }
                    if (!dt.Columns.Contains("Amount"))
                    {
                        throw new Exception("Amount Missing");
                    }
                    if (!dt.Columns.Contains("ProductId"))
                    {
                        throw new Exception("ProductId Missing");
                    }
                    // Only the first request row is read; extra rows are ignored. DeviceID is
                    // required above but its value is not used.
                    string sCEmployeeId = Convert.ToString(dt.Rows[0]["EmployeeId"]);
                    string sCSessionId = Convert.ToString(dt.Rows[0]["SessionId"]);
                    double employeeAmount = Convert.ToDouble(dt.Rows[0]["Amount"]);
                    long productId = Convert.ToInt64(dt.Rows[0]["ProductId"]);
                    string[] field = { "@EmployeeId" };
                    object[] parameter = { sCEmployeeId };
                    List<System.Data.SqlClient.SqlParameter> paramList = new List<System.Data.SqlClient.SqlParameter>();
                    paramList = SqlHelper.Set_SQL_Parameters(field, parameter);
                    // The scalar is expected to be a pipe-separated string; null means no login
                    // record matched the EmployeeId.
                    object oRet = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", paramList.ToArray());
                    if (oRet != null)
                    {
                        // If the value has fewer than two pipe-separated parts, sData[1] throws
                        // IndexOutOfRangeException, which comes back as an error response.
                        string[] sData = System.Convert.ToString(oRet).Split('|');
                        string sSessionIdByEmailPassword = Helper.Generate_N_Validate_Session(sData[0], sData[1]);
                        // Plain ordinal string comparison, so the supplied SessionId must match
                        // the regenerated value exactly, including case.
                        if (sSessionIdByEmailPassword == sCSessionId)
                        {
                            string[] fields = { "@ProductId" };
                            object[] parameters = { productId };
                            paramList = new List<System.Data.SqlClient.SqlParameter>();
                            paramList = SqlHelper.Set_SQL_Parameters(fields, parameters);
                            // Each returned row is one scheme; its columns are copied as-is into
                            // the response apart from SchemeId and SchemePhoto, which get special
                            // handling below.
                            DataSet ds = SqlHelper.ExecuteDataset(connString, CommandType.StoredProcedure, "SchemeMaster_Get_By_SpecialProductId", paramList.ToArray());


                            if (ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                            {
                                foreach (DataRow dr in ds.Tables[0].Rows)
                                {
                                   // The ratio is fractional, not truncated: Amount 2500 against a
                                   // price of 1000 gives 2.5.
                                   double cal= employeeAmount/ Convert.ToDouble(dr["EligibilityCriteriaPrice"]);
                                    // The loop runs while i < cal, so a fractional ratio rounds
                                    // up: 2.5 yields i = 0, 1, 2, three identical cards; 2.0
                                    // yields two; any ratio of 0 or less yields none for that
                                    // scheme.
                                    for(int i = 0; i < cal; i++)
                                    {
                                        row = new Dictionary<String, Object>();

                                        // A fresh product list for each card, so cards never share
                                        // the same Voucher list instance.
                                        productsLists = new List<Dictionary<string, object>>();
                                        foreach (DataColumn col in ds.Tables[0].Columns)
                                        {

                                            if (col.ColumnName == "SchemeId")
                                            {
                                                row.Add(col.ColumnName, dr[col] == DBNull.Value ? "" : dr[col]);

                                                // This query runs again for every card and every
                                                // scheme, so a scheme repeated three times makes
                                                // three identical product lookups.
                                                DataSet dtProductLists = SqlHelper.ExecuteDataset(connString, "Scheme_Product_Get_By_SchemeId", Convert.ToInt64(dr["SchemeId"]));

                                                // When the scheme has no products, the Voucher key
                                                // is simply absent from that card.
                                                if (dtProductLists.Tables[0].Rows.Count > 0)
                                                {
                                                    for (int j = 0; j < dtProductLists.Tables[0].Rows.Count; j++)
                                                    {
                                                        productRow = new Dictionary<string, object>();
                                                        productRow.Add("SchemeId", Convert.ToString(dr["SchemeId"]));
                                                        productRow.Add("VoucherId", "0");
                                                        productRow.Add("VoucherCode", "");
                                                        productRow.Add("IsUsed", false);
                                                        productRow.Add("ProductId", dtProductLists.Tables[0].Rows[j]["ProductId"]);
                                                        productRow.Add("ProductName", dtProductLists.Tables[0].Rows[j]["ProductName"]);
                                                        // The image name is trimmed before the domain and
                                                        // media folder are added in front of it.
                                                        productRow.Add("ProductImageName", sDomainName + "admin/media/product/" + Convert.ToString(dtProductLists.Tables[0].Rows[j]["ProductImageName"]).Trim());
                                                        productRow.Add("ProductMRP", dtProductLists.Tables[0].Rows[j]["MRP"]);
                                                        productRow.Add("ProductQty", dtProductLists.Tables[0].Rows[j]["Quantity"]);

                                                        productsLists.Add(productRow);
                                                    }
                                                    // Voucher is added while the SchemeId column is
                                                    // processed, so its position among the keys depends
                                                    // on where SchemeId sits in the result columns.
                                                    row.Add("Voucher", productsLists);
                                                }
                                            }
                                            else if (col.ColumnName == "SchemePhoto")
                                            {
                                                // Unlike the other columns, DBNull is not turned
                                                // into "" here; DBNull.ToString() gives an empty
                                                // string, so a null photo still produces the folder
                                                // URL with nothing after it.
                                                row.Add(col.ColumnName, sDomainName +"img/scheme-imgs/"+ dr[col]?.ToString());

                                            }
                                            else
                                            {
                                                row.Add(col.ColumnName, dr[col] == DBNull.Value ? "" : dr[col]);
                                            }

                                        }
                                        // The card is added only after every column has been
                                        // visited, so each card carries the whole scheme row plus
                                        // its Voucher list.
                                        items.Add(row);
                                    }
                                    
                                }

                                // The success payload wraps the cards in an object inside a
                                // one-element list, while the error path below serializes a plain
                                // list of status rows.
                                Dictionary<string, object> rows = new Dictionary<string, object>();
                                rows.Add("Schemes", items);
                                rows.Add("Status", "success");
                                rows.Add("StatusMsg", "Select below available scratch cards.");
                                rowss.Add(rows);
                                sInsert = serializer.Serialize(rowss);
                                sInsert = sInsert.Replace("\\u0026", "&");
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
                    // The unparsed request text itself becomes the error message.
                    throw new Exception(requestData);
                }
            }
            catch (Exception eX)
            {
                // items may already hold cards built before the failure, so the error object is
                // added after them in the same list.
                row = new Dictionary<string, object>();
                row.Add("Status", "error");
                row.Add("StatusMsg", eX.Message.ToString());
                items.Add(row);
                sInsert = serializer.Serialize(items);
            }
            // The same replacement runs on both success and error output.
            return sInsert.Replace("u0026", "&");
        }
        
        /// <summary>
        /// Places an order on behalf of an employee for a tour-plan visit. It saves the order
        /// header, one line per ordered product, one line per chosen scheme with a newly generated
        /// voucher code, and then the stockist links, and it returns the new order number in the
        /// success message.
        /// </summary>
        public string Order_Placed_Via_APP(string requestData)
        {
            string sInsert = "";
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            List<Dictionary<string, object>> items = new List<Dictionary<string, object>>();
            Dictionary<string, object> row;

            try
            {
                string orderNo = "";
                DataSet dsInput = Helper.convertJsonStringToDataSet(requestData);
                if (dsInput.Tables[0].Rows.Count > 0)
                {
                    DataTable dtIndex = dsInput.Tables[0];
                    // ProductDetails is read by name; if that table is absent, dtProduct is null
                    // and the column check below throws NullReferenceException, which is returned
                    // as the error.
                    DataTable dtProduct = dsInput.Tables["ProductDetails"];
                    // SchemeDetails is optional; a null table skips the scheme-line step later on.
                    DataTable dtScheme = dsInput.Tables.Contains("SchemeDetails") ? dsInput.Tables["SchemeDetails"] : null;

                    if (!dtIndex.Columns.Contains("EmployeeId"))
                    {
                        throw new Exception("EmployeeId Missing");
                    }
                    if (!dtIndex.Columns.Contains("SessionID"))
                    {
                        throw new Exception("SessionId Missing");
                    }
                    if (!dtIndex.Columns.Contains("DeviceID"))
                    {
                        throw new Exception("DeviceID Missing");
                    }
                    if (!dtIndex.Columns.Contains("StockistId"))
                    {
                        throw new Exception("StockistId Missing");
                    }
                    if (!dtIndex.Columns.Contains("TourPlanDetailId"))
                    {
                        throw new Exception("TourPlanDetailId Missing");
                    }
                    if (!dtIndex.Columns.Contains("TotalAmount"))
                    {
                        throw new Exception("TotalAmount Missing");
                    }
                    if (!dtIndex.Columns.Contains("Remark"))
                    {
                        throw new Exception("Remark Missing");
                    }
                    if (!dtProduct.Columns.Contains("ProductId"))
                    {
                        throw new Exception("ProductId Missing in Product Details");
                    }
                    if (!dtProduct.Columns.Contains("Qty"))
                    {
                        throw new Exception("Qty Missing in Product Details");
                    }
                    if (!dtProduct.Columns.Contains("SchemeFlag"))
                    {
                        throw new Exception("SchemeFlag Missing in Product Details");
                    }

                    // Phone1 is optional; it is used only when present and non-empty.
                    string sCPhone1 = "";
                    if (dtIndex.Columns.Contains("Phone1"))
                    {
                        sCPhone1 = Convert.ToString(dtIndex.Rows[0]["Phone1"]);
                    }
                    string sCEmployeeId = Convert.ToString(dtIndex.Rows[0]["EmployeeId"]);
                    string sCSessionId = Convert.ToString(dtIndex.Rows[0]["SessionId"]);
                    string sCVoucherCode = "";

                    string[] field = { "@EmployeeId" };
                    object[] parameter = { sCEmployeeId };
                    List<System.Data.SqlClient.SqlParameter> paramList = new List<System.Data.SqlClient.SqlParameter>();
                    paramList = SqlHelper.Set_SQL_Parameters(field, parameter);
                    object oRet = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", paramList.ToArray());
                    if (oRet != null)
                    {
                        string[] sData = System.Convert.ToString(oRet).Split('|');
                        string sSessionIdByEmailPassword = Helper.Generate_N_Validate_Session(sData[0], sData[1]);
                        if (sSessionIdByEmailPassword == sCSessionId)
                        {
                            long lEmployeeId = Convert.ToInt64(sCEmployeeId);
                            long lTourPlanDetailId = Convert.ToInt64(dtIndex.Rows[0]["TourPlanDetailId"]);
                            string strStockistId= Convert.ToString(dtIndex.Rows[0]["StockistId"]);
                            // StockistId may be a comma-separated list. Only the first entry goes
                            // on the order header ("12,15" gives 12), while the full string is
                            // passed to orderStockistSave at the end.
                            long lStockistId = Convert.ToInt64(strStockistId.Split(',')[0]);
                            // Both branches of the conditional yield the parsed TotalAmount, so
                            // the value saved is the request's amount.
                            decimal lTotalAmount = Convert.ToDecimal(dtIndex.Rows[0]["TotalAmount"]) == 0.00M ? 0.00M : Convert.ToDecimal(dtIndex.Rows[0]["TotalAmount"]);
                            string sRemark = Convert.ToString(dtIndex.Rows[0]["Remark"]);
                            // Nothing is written unless the tour-plan detail id is positive; 0 or
                            // a negative id gives the "cannot find Tour Plan Detail Info" error.
                            if (lTourPlanDetailId > 0)
                            {
                                if (!string.IsNullOrEmpty(sCPhone1))
                                {
                                    // The phone number is recorded against the business partner
                                    // before the order is created, so it stays stored even if a
                                    // later step fails.
                                    SqlHelper.ExecuteNonQuery(connString, "BusinessPartner_Confirm_PhoneNo_Via_TourPlanDetailId", lTourPlanDetailId, sCPhone1);
                                }

                                const Boolean bOrderViaEmployee = true;
                                // The order number is generated first so the same value goes into
                                // the saved header and into the success message.
                                orderNo = Helper.Order_Get_New_OrderNo(connString);
                                string[] fields = { "@OrderNo", "@TourPlanDetailId", "@EmployeeId", "@StockistId", "@TotalAmount", "@Remark", "@OrderViaEmployee" };
                                object[] parameters = { orderNo, lTourPlanDetailId, lEmployeeId, lStockistId, lTotalAmount, sRemark, bOrderViaEmployee };
                                paramList = new List<System.Data.SqlClient.SqlParameter>();
                                paramList = SqlHelper.Set_SQL_Parameters(fields, parameters);
                                // The header procedure is expected to return the new order id; the
                                // product and scheme lines below are written only when that id is
                                // positive.
                                Int64 lOrderId = Convert.ToInt64(SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Order_Save_Via_App", paramList.ToArray()));
                                //IF Order ID is greater than zero then store Order products.............. 
                                if (lOrderId > 0)
                                {
                                    foreach (DataRow dr in dtProduct.Rows)
                                    {
                                        // The free-quantity value sent for ordinary product lines
                                        // stays 0; the SchemeFlag column is required by the
                                        // validation but not read.
                                        Int16 iSchemeFlag = 0;

                                        Int64 lProductId = Convert.ToInt64(dr["ProductId"]);
                                        // Convert.ToInt16 throws OverflowException for quantities
                                        // outside -32768..32767. That surfaces as an error
                                        // response even though the header and any earlier lines
                                        // have already been saved, because the writes are separate
                                        // calls with no shared transaction in this method.
                                        int iQty = Convert.ToInt16(dr["Qty"]);
                                        double lAmount = 0.00;
                                        // Rows with ProductId 0 or less are skipped silently.
                                        if (lProductId > 0)
                                        {
                                            string[] fieldss = { "@OrderId", "@ProductId", "@Qty", "@Amount", "@SchemeOpted", "@VoucherId", "@SchemeId", "@FreeQuantity", "@VoucherCode" };
                                            // Ordinary product lines are saved with amount 0, no
                                            // scheme, voucher 0, scheme 0 and an empty voucher
                                            // code.
                                            object[] parameterss = { lOrderId, lProductId, iQty, lAmount, false, 0, 0, iSchemeFlag, "" };
                                            paramList = new List<System.Data.SqlClient.SqlParameter>();
                                            paramList = SqlHelper.Set_SQL_Parameters(fieldss, parameterss);
                                            SqlHelper.ExecuteNonQuery(connString, CommandType.StoredProcedure, "Order_Products_Save_Via_App", paramList.ToArray());
                                        }
                                    }

                                    // Scheme lines are written only after all ordinary product
                                    // lines.
                                    if (dtScheme != null && dtScheme.Rows.Count > 0)
                                    {
                                        foreach (DataRow dr in dtScheme.Rows)
                                        {
                                            // Each scheme row gets its own voucher code: ten
                                            // random characters from the GUID helper in upper
                                            // case, followed by a numeric date-time value.
                                            sCVoucherCode = Helper.GetRandomPasswordUsingGUID(10).ToUpper() + Helper.getRandomNumericDateTimeValue();

                                            long SchemeId = Convert.ToInt64(dr["SchemeId"]);
                                            long lProductId = Convert.ToInt64(dr["ProductId"]);
                                            int iQty = 1;
                                            // Each scheme line is priced by looking up the
                                            // product's PTR amount and is saved with quantity 1,
                                            // whatever the request held.
                                            double lAmount = Convert.ToDouble(SqlHelper.ExecuteScalar(connString, "Order_Products_PTR_Amount_Get_By_ProductId" ,lProductId));
                                            // SchemeOpted and VoucherId come from the request row;
                                            // a missing column or an unconvertible value throws
                                            // and ends the request with an error.
                                            Boolean bSchemeOpted = Convert.ToBoolean(dr["SchemeOpted"]);
                                            long VoucherId = Convert.ToInt64(dr["VoucherId"]);
                                            string[] fieldss = { "@OrderId", "@ProductId", "@Qty", "@Amount", "@SchemeOpted", "@VoucherId", "@SchemeId", "@FreeQuantity", "@VoucherCode" };
                                            object[] parameterss = { lOrderId, lProductId, iQty, lAmount, bSchemeOpted, VoucherId, SchemeId, 0, sCVoucherCode };
                                            paramList = new List<System.Data.SqlClient.SqlParameter>();
                                            paramList = SqlHelper.Set_SQL_Parameters(fieldss, parameterss);
                                            SqlHelper.ExecuteNonQuery(connString, CommandType.StoredProcedure, "Order_Products_Save_Via_App", paramList.ToArray());

                                        }
                                    }
                                    // Runs only when the header was saved with a positive id, and
                                    // gets the whole comma-separated stockist string.
                                    orderStockistSave(lOrderId, strStockistId, connString);
                                }
                                // The success response is built after the lOrderId check whether
                                // or not that branch ran, so it reports the generated order number
                                // in either case.
                                row = new Dictionary<String, Object>();
                                row.Add("Status", "success");
                                row.Add("StatusMsg", "Order has been successfully placed. Order No:"+ orderNo);
                                items.Add(row);
                                sInsert = serializer.Serialize(items);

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
                        throw new Exception("Invalid SessionId or EmployeeId.");
                    }
                }
                else
                {
                    // An empty first table echoes the raw request text as the error message.
                    throw new Exception(requestData);
                }
            }
            catch (Exception eX)
            {
                // items is empty at this point on every failure path, because the success row is
                // added only after the last database call, so the error array holds exactly one
                // object.
                row = new Dictionary<String, Object>();
                row.Add("Status", "error");
                row.Add("StatusMsg", eX.Message.ToString());
                items.Add(row);
                sInsert = serializer.Serialize(items);
            }
            return sInsert;
        }

        /// <summary>
        /// Lists an employee's orders with one business partner for a given month and year, with
        /// each order flattened into a fixed set of keys plus a derived InvoiceStatus.
        /// </summary>
        public string Order_History_By_BusinessPartnerId(string requestData)
        {
            string sInsert = "";
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            List<Dictionary<string, object>> items = new List<Dictionary<string, object>>();
            Dictionary<string, object> row;
            List<Dictionary<string, object>> rowss = new List<Dictionary<string, object>>();

            try
            {
                DataSet dsInput = Helper.convertJsonStringToDataSet(requestData);
                if (dsInput.Tables[0].Rows.Count > 0)
                {
                    DataTable dt = dsInput.Tables[0];

                    if (!dt.Columns.Contains("EmployeeId"))
                    {
                        throw new Exception("EmployeeId Missing");
                    }
                    if (!dt.Columns.Contains("BusinessPartnerId"))
                    {
                        throw new Exception("BusinessPartnerId Missing");
                    }
                    if (!dt.Columns.Contains("SessionID"))
                    {
                        throw new Exception("SessionId Missing");
                    }
                    if (!dt.Columns.Contains("DeviceID"))
                    {
                        throw new Exception("DeviceID Missing");
                    }
                    if (!dt.Columns.Contains("ByMonth"))
                    {
                        throw new Exception("ByMonth Missing");
                    }
                    if (!dt.Columns.Contains("ByYear"))
                    {
                        throw new Exception("ByYear Missing");
                    }
                    // All the filter values are passed on as strings; converting them to the
                    // procedure's parameter types is left to SQL Server.
                    string sCBusinessPartnerId = Convert.ToString(dt.Rows[0]["BusinessPartnerId"]);
                    string sCEmployeeId = Convert.ToString(dt.Rows[0]["EmployeeId"]);
                    string sCSessionId = Convert.ToString(dt.Rows[0]["SessionId"]);
                    string sByMonth = Convert.ToString(dt.Rows[0]["ByMonth"]);
                    string sByYear = Convert.ToString(dt.Rows[0]["ByYear"]);
                    string[] field = { "@EmployeeId" };
                    object[] parameter = { sCEmployeeId };
                    List<System.Data.SqlClient.SqlParameter> paramList = new List<System.Data.SqlClient.SqlParameter>();
                    paramList = SqlHelper.Set_SQL_Parameters(field, parameter);
                    object oRet = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", paramList.ToArray());
                    if (oRet != null)
                    {
                        string[] sData = System.Convert.ToString(oRet).Split('|');
                        string sSessionIdByEmailPassword = Helper.Generate_N_Validate_Session(sData[0], sData[1]);
                        if (sSessionIdByEmailPassword == sCSessionId)
                        {
                            // The month and year from the request are sent as @iMonth and @iYear
                            // to filter the orders.
                            string[] fields = { "@EmployeeId", "@BusinessPartnerId", "@iMonth", "@iYear" };
                            object[] parameters = { sCEmployeeId, sCBusinessPartnerId, sByMonth, sByYear };
                            paramList = new List<System.Data.SqlClient.SqlParameter>();
                            paramList = SqlHelper.Set_SQL_Parameters(fields, parameters);
                            DataSet ds = SqlHelper.ExecuteDataset(connString, CommandType.StoredProcedure, "Order_Get_By_EmployeeId_N_BusinessPartnerId", paramList.ToArray());

                            if (ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                            {
                                foreach (DataRow dr in ds.Tables[0].Rows)
                                {
                                    row = new Dictionary<string, object>();
                                    row.Add("OrderId", dr["OrderId"] == DBNull.Value ? "" : dr["OrderId"]);
                                    // The date is turned into a string and parsed back under the
                                    // current culture, then shown day first: a value of 5 March
                                    // 2024 becomes "05/03/2024".
                                    row.Add("CreatedDateTime", dr["CreatedDateTime"] == DBNull.Value ? "" : Convert.ToDateTime(Convert.ToString(dr["CreatedDateTime"])).ToString("dd/MM/yyyy"));
                                    
                                    // InvoiceStatus needs a claim date for any non-empty value.
                                    // Approval is checked before rejection, so a row with RM
                                    // approval and a ZM rejection both set still reports
                                    // "Success".
                                    if (dr["ClaimApprovebyRM"] != DBNull.Value && dr["InvoiceClaimDateTime"]!= DBNull.Value)
                                    {
                                        row.Add("InvoiceStatus", "Success");
                                    }
                                    else if ((dr["ClaimRejectbyRM"] != DBNull.Value || dr["ClaimRejectByZM"] != DBNull.Value) && dr["InvoiceClaimDateTime"] != DBNull.Value)
                                    {
                                        row.Add("InvoiceStatus", "Reject");
                                    }
                                    else
                                    {
                                        // A claim date with no RM approval and no RM or ZM
                                        // rejection means the claim is still "Pending"; no claim
                                        // date gives an empty status.
                                        if (dr["InvoiceClaimDateTime"] != DBNull.Value)
                                        {
                                            row.Add("InvoiceStatus", "Pending");
                                        }
                                        else
                                        {
                                            row.Add("InvoiceStatus", "");
                                        }
                                    }

                                    // Each remaining column is copied under the same name with
                                    // DBNull mapped to "", so the app always receives every key,
                                    // even for missing data.
                                    row.Add("ClaimApprovebyRM", dr["ClaimApprovebyRM"] == DBNull.Value ? "" : dr["ClaimApprovebyRM"]);
                                    row.Add("ClaimApproveByZM", dr["ClaimApproveByZM"] == DBNull.Value ? "" : dr["ClaimApproveByZM"]);
                                    
                                    row.Add("OrderNo", dr["OrderNo"] == DBNull.Value ? "" : dr["OrderNo"]);
                                    row.Add("StockistId", dr["StockistId"] == DBNull.Value ? "" : dr["StockistId"]);
                                    row.Add("TotalAmount", dr["TotalAmount"] == DBNull.Value ? "" : dr["TotalAmount"]);
                                    row.Add("OrderStatusId", dr["OrderStatusId"] == DBNull.Value ? "" : dr["OrderStatusId"]);
                                    row.Add("OrderStatusName", dr["OrderStatusName"] == DBNull.Value ? "" : dr["OrderStatusName"]);
                                   
                                    row.Add("IsOrderFinished", dr["IsOrderFinished"] == DBNull.Value ? "" : dr["IsOrderFinished"]);
                                    row.Add("Remark", dr["Remark"] == DBNull.Value ? "" : dr["Remark"]);
                                    row.Add("OrderViaEmployee", dr["OrderViaEmployee"] == DBNull.Value ? "" : dr["OrderViaEmployee"]);
                                    
                                    row.Add("StockistName", dr["StockistName"] == DBNull.Value ? "" : dr["StockistName"]);
                                    row.Add("Email", dr["Email"] == DBNull.Value ? "" : dr["Email"]);
                                    row.Add("ContactNo", dr["ContactNo"] == DBNull.Value ? "" : dr["ContactNo"]);
                                    row.Add("TourPlanDetailId", dr["TourPlanDetailId"] == DBNull.Value ? "" : dr["TourPlanDetailId"]);
                                    row.Add("EmployeeId", dr["EmployeeId"] == DBNull.Value ? "" : dr["EmployeeId"]);
                                    
                                    row.Add("TourPlanName", dr["TourPlanName"] == DBNull.Value ? "" : dr["TourPlanName"]);
                                    row.Add("BusinessPartnerId", dr["BusinessPartnerId"] == DBNull.Value ? "" : dr["BusinessPartnerId"]);
                                    row.Add("Code", dr["Code"] == DBNull.Value ? "" : dr["Code"]);
                                    row.Add("FirstName", dr["FirstName"] == DBNull.Value ? "" : dr["FirstName"]);
                                    row.Add("LastName", dr["LastName"] == DBNull.Value ? "" : dr["LastName"]);
                                    row.Add("CustomerTypeName", dr["CustomerTypeName"] == DBNull.Value ? "" : dr["CustomerTypeName"]);
                                    row.Add("BusinessName", dr["BusinessName"] == DBNull.Value ? "" : dr["BusinessName"]);
                                    row.Add("AreaName", dr["AreaName"] == DBNull.Value ? "" : dr["AreaName"]);
                                    row.Add("InvoiceNo", dr["InvoiceNo"] == DBNull.Value ? "" : dr["InvoiceNo"]);
                                    row.Add("IsStockist", dr["IsStockist"] == DBNull.Value ? "" : dr["IsStockist"]);
                                    row.Add("InvoiceValue", dr["InvoiceValue"] == DBNull.Value ? "" : dr["InvoiceValue"]);
                                    row.Add("NorlavelInvoiceValue", dr["NorlavelInvoiceValue"] == DBNull.Value ? "" : dr["NorlavelInvoiceValue"]);
                                    row.Add("InvoiceImage", dr["InvoiceImage"] == DBNull.Value ? "" : dr["InvoiceImage"]);
                                    // PlaceByNetPrice defaults to the string "False" rather than
                                    // "" so the app can always read it as a boolean.
                                    row.Add("PlaceByNetPrice", dr["PlaceByNetPrice"] == DBNull.Value ? "False" : dr["PlaceByNetPrice"]);
                                    // Formatted in the same dd/MM/yyyy way as CreatedDateTime.
                                    row.Add("InvoiceClaimDateTime", dr["InvoiceClaimDateTime"] == DBNull.Value ? "" : Convert.ToDateTime(Convert.ToString(dr["InvoiceClaimDateTime"])).ToString("dd/MM/yyyy"));
                                    items.Add(row);
                                }

                                // Same envelope as the scheme listing: a one-element array holding
                                // the Order list plus Status and StatusMsg.
                                Dictionary<string, object> rows = new Dictionary<string, object>();
                                rows.Add("Order", items);
                                rows.Add("Status", "success");
                                rows.Add("StatusMsg", "success");
                                rowss.Add(rows);
                                sInsert = serializer.Serialize(rowss);
                                sInsert = sInsert.Replace("\\u0026", "&");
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
            catch (Exception eX)
            {
                row = new Dictionary<String, Object>();
                row.Add("Status", "error");
                row.Add("StatusMsg", eX.Message.ToString());
                items.Add(row);
                sInsert = serializer.Serialize(items);
            }
            return sInsert.Replace("u0026", "&").Replace("amp;", "");
        }

        /// <summary>
        /// Returns the product lines of one order, with image URLs, numeric price fields and the
        /// PTS value chosen by how the order was priced, together with any free gift products of
        /// that order.
        /// </summary>
        public string Order_History_Product_By_OrderId(string requestData)
        {
            string sInsert = "";
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            List<Dictionary<string, object>> items = new List<Dictionary<string, object>>();
            List<Dictionary<string, object>> freeGoodsproduct = new List<Dictionary<string, object>>();
            Dictionary<string, object> row;
            List<Dictionary<string, object>> rowss = new List<Dictionary<string, object>>();

            try
            {
                DataSet dsInput = Helper.convertJsonStringToDataSet(requestData);
                if (dsInput.Tables[0].Rows.Count > 0)
                {
                    DataTable dt = dsInput.Tables[0];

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
                    if (!dt.Columns.Contains("OrderId"))
                    {
                        throw new Exception("OrderId Missing");
                    }
                    // OrderId is passed as a string; the procedure's parameter type decides how it
                    // is converted.
                    string OrderId = Convert.ToString(dt.Rows[0]["OrderId"]);
                    string sCEmployeeId = Convert.ToString(dt.Rows[0]["EmployeeId"]);
                    string sCSessionId = Convert.ToString(dt.Rows[0]["SessionId"]);
                    string[] field = { "@EmployeeId" };
                    object[] parameter = { sCEmployeeId };
                    List<System.Data.SqlClient.SqlParameter> paramList = new List<System.Data.SqlClient.SqlParameter>();
                    paramList = SqlHelper.Set_SQL_Parameters(field, parameter);
                    object oRet = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", paramList.ToArray());
                    if (oRet != null)
                    {
                        string[] sData = System.Convert.ToString(oRet).Split('|');
                        string sSessionIdByEmailPassword = Helper.Generate_N_Validate_Session(sData[0], sData[1]);
                        if (sSessionIdByEmailPassword == sCSessionId)
                        {
                            string[] fields = { "@OrderId" };
                            object[] parameters = { OrderId };
                            paramList = new List<System.Data.SqlClient.SqlParameter>();
                            paramList = SqlHelper.Set_SQL_Parameters(fields, parameters);
                            // Every column of the result is copied into the response, so adding a
                            // column to the procedure adds a key to the app's payload.
                            DataSet ds = SqlHelper.ExecuteDataset(connString, CommandType.StoredProcedure, "Order_Products_Get_By_OrderId", paramList.ToArray());

                            if (ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                            {
                                foreach (DataRow dr in ds.Tables[0].Rows)
                                {
                                    row = new Dictionary<String, Object>();
                                    foreach (DataColumn col in ds.Tables[0].Columns)
                                    {
                                        // Uses the same product media path as the scheme listing,
                                        // with the stored name trimmed.
                                        if (col.ColumnName == "ProductImageName") { row.Add(col.ColumnName, sDomainName + "admin/media/product/" + Convert.ToString(dr["ProductImageName"]).Trim()); }
                                        else if (col.ColumnName == "PTR") { row.Add(col.ColumnName, Convert.ToDouble(dr[col])); }
                                        else if (col.ColumnName == "PTS")
                                        {
                                            if (Convert.ToBoolean(dr["PlaceByNetPrice"]))// check if order palced by net price then in order history show Net pts value aginst PTS........ 
                                            {
                                                // PTS is formatted with two decimals from NetPTS
                                                // instead: 12.5 becomes "12.50". This needs the
                                                // NetPTS and PlaceByNetPrice columns in the result
                                                // even though only PTS is named here.
                                                row.Add(col.ColumnName, string.Format("{0:0.00}", Convert.ToDouble(dr["NetPTS"])));
                                            }
                                            else
                                            {
                                                row.Add(col.ColumnName, string.Format("{0:0.00}", Convert.ToDouble(dr["PTS"])));
                                            }
                                        }
                                        else if (col.ColumnName == "GST") { row.Add(col.ColumnName, Convert.ToDouble(dr[col])); }
                                        else { row.Add(col.ColumnName, dr[col] == DBNull.Value ? "" : dr[col]); }
                                    }
                                    // Each product row keeps the column order of the result set.
                                    items.Add(row);
                                }

                                // Gift products are looked up only when the order has at least one
                                // product line; an order with gifts but no lines returns "No
                                // Records Found."
                                DataSet dsGift = SqlHelper.ExecuteDataset(connString, "GETOrder_Gift_Product_Detail_By_OrderId", OrderId);

                                // A null DataSet skips the gift list, but an empty Tables
                                // collection would still throw on Tables[0].
                                if (dsGift != null && dsGift.Tables[0].Rows.Count > 0)
                                {
                                    foreach (DataRow dr in dsGift.Tables[0].Rows)
                                    {
                                        row = new Dictionary<string, object>();
                                        row.Add("ProductName", Convert.ToString(dr["ProductName"]));
                                        row.Add("Qty", Convert.ToString(dr["Qty"]));
                                        freeGoodsproduct.Add(row);
                                    }
                                }
                                // FreeGoods is always present and is empty when the order has no
                                // gift products.
                                Dictionary<string, object> rows = new Dictionary<string, object>();
                                rows.Add("OrderProduct", items);
                                rows.Add("FreeGoods", freeGoodsproduct);
                                rows.Add("Status", "success");
                                rows.Add("StatusMsg", "success");
                                rowss.Add(rows);
                                sInsert = serializer.Serialize(rowss);
                                sInsert = sInsert.Replace("\\u0026", "&");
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
            catch (Exception eX)
            {
                row = new Dictionary<String, Object>();
                row.Add("Status", "error");
                row.Add("StatusMsg", eX.Message.ToString());
                items.Add(row);
                sInsert = serializer.Serialize(items);
            }
            // The same ampersand and "amp;" clean-up as the order history list, applied to both
            // success and error output.
            return sInsert.Replace("u0026", "&").Replace("amp;", "");
        }

    }
}
