/*
 * Serves JSON-in, JSON-out operations for business partners and business managers. They find the
 * scratch-card schemes that fit a purchase amount, list schemes for a partner's customer type,
 * list schemes for managers, place an order with product and scheme lines, and list a partner's
 * orders for a month. Each operation parses the request with Helper.convertJsonStringToDataSet and
 * reads its first row. Before any business query it checks a session token: it fetches a
 * pipe-joined login value for the caller and regenerates the session through
 * Helper.Generate_N_Validate_Session. Results come from stored procedures via SqlHelper, are
 * copied into lists of dictionaries and serialized with JavaScriptSerializer. Exceptions,
 * including the validation messages thrown on purpose, are caught in the same method and returned
 * as a Status "error" object, while the instance fields connString and sDomainName supply the
 * connection and the image URL prefix.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Device.Location;
using System.Linq;
using System.ServiceModel.Web;
using System.Web;
using System.Web.Script.Serialization;
using System.Web.Security;

namespace SynoLia
{
    public partial class Service1 : IService1
    {
        #region Business Partner

        /// <summary>
        /// Finds the scratch-card schemes a partner can choose for a purchase Amount. It splits the
        /// amount greedily across eligibility price tiers and fetches each chosen tier's schemes
        /// together with their vouchers and products. Success returns a list with a root object
        /// holding Schemes, Status and StatusMsg.
        /// </summary>
        public string BP_Scheme_Get_Details_By_Value(string requestData)
        {
            string rVal = "";
            JavaScriptSerializer ser = new JavaScriptSerializer();
            // Scheme gathers scheme dictionaries across every tier pass of the loop below. The
            // catch block also appends its error object here, so schemes added before a failure
            // appear in the error output too.
            List<Dictionary<string, object>> Scheme = new List<Dictionary<string, object>>();
            List<Dictionary<string, object>> Vouchers = new List<Dictionary<string, object>>();
            Dictionary<string, object> dicVoucher;
            // Receives one root object per tier pass, and every one of them points at the same
            // Scheme list.
            List<Dictionary<string, object>> SchemeData = new List<Dictionary<string, object>>();
            Dictionary<string, object> rootdic, dict;
            try
            {
                // An empty first table makes the method throw with the raw request text, so the
                // error StatusMsg echoes what the client sent.
                DataSet ds = Helper.convertJsonStringToDataSet(requestData);
                if (ds.Tables[0].Rows.Count > 0)
                {
                    DataTable listTable = ds.Tables[0];
                    if (!listTable.Columns.Contains("BusinessPartnerId")) { throw new Exception("BusinessPartnerId Missing"); }
                    if (!listTable.Columns.Contains("SessionID")) { throw new Exception("SessionId Missing"); }
                    if (!listTable.Columns.Contains("DeviceID")) { throw new Exception("DeviceID Missing"); }
                    if (!listTable.Columns.Contains("Amount")) { throw new Exception("Amount Missing"); }
                    String BusinessPartnerId = Convert.ToString(listTable.Rows[0]["BusinessPartnerId"]);
                    // The check above names SessionID while this read uses SessionId; DataTable
                    // column lookup falls back to a case-insensitive match, so both reach the same
                    // column.
                    String SessionId = Convert.ToString(listTable.Rows[0]["SessionId"]);
                    double Amount = Convert.ToDouble(listTable.Rows[0]["Amount"]);

                    string[] param = new string[] { "@BusinessPartnerId" };
                    object[] val = new object[] { BusinessPartnerId };
                    List<SqlParameter> ParaR = new List<SqlParameter>();
                    ParaR = SqlHelper.Set_SQL_Parameters(param, val);
                    // Returns a pipe-joined login value for the partner, or null when nothing
                    // matches, which leads to the "Invalid SessionId or Business Partner Id."
                    // error.
                    object SiD = SqlHelper.ExecuteScalar(this.connString, CommandType.StoredProcedure, "Login_Get_By_BusinessPartnerId_4_App_Authentication", ParaR.ToArray());
                    if (SiD != null)
                    {
                        // The first two '|' parts go to Helper.Generate_N_Validate_Session. A
                        // value without '|' makes tmp[1] throw, so the request fails as an error.
                        string[] tmp = Convert.ToString(SiD).Split('|');
                        string tSessionId = Helper.Generate_N_Validate_Session(tmp[0], tmp[1]);
                        // The regenerated session must equal the client's SessionId exactly, using
                        // ordinal string comparison.
                        if (tSessionId == SessionId)
                        {
                            // Loads the eligibility price tiers with no parameters, and column 0
                            // of each row is the tier price. The code treats row 0 as the lowest
                            // tier: amounts below it are rejected, and the loop runs while the
                            // remaining amount still reaches it.
                            DataSet dsScheme = SqlHelper.ExecuteDataset(this.connString, "SchemeMaster_Get_By_EligibilityPrice_min_max");
                            // When the tier query returns no rows nothing is thrown, rVal stays
                            // empty and the method returns an empty string.
                            if (dsScheme.Tables[0].Rows.Count > 0)
                            {
                                DataTable dtScheme = dsScheme.Tables[0];
                                if (Amount < Convert.ToInt32(dtScheme.Rows[0][0]))
                                {
                                    throw new Exception("No Records Found.");
                                }
                                else
                                {
                                    int rCount = dtScheme.Rows.Count;
                                    // Greedy split: each pass scans tiers from the last row back
                                    // to row 0, takes the first price not above the remaining
                                    // Amount, loads that tier's schemes and subtracts the price.
                                    // The while condition guarantees row 0 fits, so every pass
                                    // reaches a break. Example with tiers 100, 500, 1000 and
                                    // Amount 1700: the passes take 1000 (700 left), 500 (200
                                    // left), 100 (100 left), 100 (0 left) and then stop, so the
                                    // 100 tier is fetched and added twice.
                                    while (Amount >= Convert.ToInt32(dtScheme.Rows[0][0]))
                                    {
                                        for (int i = rCount - 1; i >= 0; i--)
                                        {
                                            if (Amount >= Convert.ToInt32(dtScheme.Rows[i][0]))
                                            {
                                                // Convert.ToInt32 rounds the double to the nearest
                                                // integer before integer division. Because Amount
                                                // already reached this positive tier price, the
                                                // quotient is at least 1; both branches subtract the
                                                // same price and break.
                                                if ((Convert.ToInt32(Amount) / Convert.ToInt32(dtScheme.Rows[i][0]) >= 1))
                                                {
                                                    double EligibilityPrice = Convert.ToInt32(dtScheme.Rows[i][0]);
                                                    string[] param1 = new string[] { "@EligibilityPrice" };
                                                    object[] val1 = new object[] { EligibilityPrice };
                                                    ParaR = new List<SqlParameter>();
                                                    ParaR = SqlHelper.Set_SQL_Parameters(param1, val1);
                                                    // Fetches every scheme at exactly this tier price.
                                                    // No rows turns the whole request into "No Records
                                                    // Found.", even if earlier passes found schemes.
                                                    DataSet dsSchemeData = SqlHelper.ExecuteDataset(this.connString, CommandType.StoredProcedure, "SchemeMaster_Get_By_EligibilityPrice", ParaR.ToArray());
                                                    if (dsSchemeData.Tables.Count > 0 && dsSchemeData.Tables[0].Rows.Count > 0)
                                                    {
                                                        foreach (DataRow row in dsSchemeData.Tables[0].Rows)
                                                        {
                                                            dict = new Dictionary<string, object>();
                                                            // Replaced for every scheme row so each scheme
                                                            // carries its own voucher list.
                                                            Vouchers = new List<Dictionary<string, object>>();
                                                            foreach (DataColumn col in dsSchemeData.Tables[0].Columns)
                                                            {
                                                                // Reaching the SchemeId column triggers two extra
                                                                // queries for this scheme, one for its vouchers and
                                                                // one for its products.
                                                                if (col.ColumnName == "SchemeId")
                                                                {
                                                                    dict.Add(col.ColumnName, row[col] == DBNull.Value ? "" : row[col]);
                                                                    DataSet dsVouchers = SqlHelper.ExecuteDataset(this.connString, "SchemeVouchers_Get_By_SchemeId_V26092019", Convert.ToInt64(row["SchemeId"]));
                                                                    DataSet dsSchemeProducts = SqlHelper.ExecuteDataset(this.connString, "Scheme_Product_Get_By_SchemeId", Convert.ToInt64(row["SchemeId"]));
                                                                    // Vouchers and products are paired by row position,
                                                                    // so both result sets must be non-empty and equal in
                                                                    // length; otherwise the scheme is returned with no
                                                                    // Voucher key. Example: 3 vouchers and 3 products
                                                                    // give three entries, the second pairing voucher row
                                                                    // 1 with product row 1.
                                                                    if (dsVouchers.Tables[0].Rows.Count > 0 && dsSchemeProducts.Tables[0].Rows.Count > 0 && dsVouchers.Tables[0].Rows.Count == dsSchemeProducts.Tables[0].Rows.Count)
                                                                    {
                                                                        for (int j = 0; j < dsVouchers.Tables[0].Rows.Count; j++)
                                                                        {
                                                                            dicVoucher = new Dictionary<string, object>();
                                                                            dicVoucher.Add("SchemeId", Convert.ToString(row["SchemeId"]));
                                                                            // Reads the result column VoucheId as spelled there
                                                                            // and exposes it under the key VoucherId.
                                                                            dicVoucher.Add("VoucherId", dsVouchers.Tables[0].Rows[j]["VoucheId"]);
                                                                            dicVoucher.Add("VoucherCode", dsVouchers.Tables[0].Rows[j]["VoucherCode"]);
                                                                            // Every voucher in this response starts with IsUsed
                                                                            // false.
                                                                            dicVoucher.Add("IsUsed", false);
                                                                            dicVoucher.Add("ProductId", dsSchemeProducts.Tables[0].Rows[j]["ProductId"]);
                                                                            dicVoucher.Add("ProductName", dsSchemeProducts.Tables[0].Rows[j]["ProductName"]);
                                                                            // The stored image name is trimmed and prefixed with
                                                                            // sDomainName and the product media folder to form a
                                                                            // URL.
                                                                            dicVoucher.Add("ProductImageName", sDomainName + "admin/media/product/" + Convert.ToString(dsSchemeProducts.Tables[0].Rows[j]["ProductImageName"]).Trim());
                                                                            dicVoucher.Add("ProductMRP", dsSchemeProducts.Tables[0].Rows[j]["MRP"]);
                                                                            dicVoucher.Add("ProductQty", dsSchemeProducts.Tables[0].Rows[j]["Quantity"]);
                                                                            Vouchers.Add(dicVoucher);
                                                                        }
                                                                        dict.Add("Voucher", Vouchers);
                                                                    }
                                                                }
                                                                else if (col.ColumnName == "SchemePhoto")
                                                                {
                                                                    // The photo is prefixed without a DBNull check;
                                                                    // DBNull concatenates as an empty string, so a
                                                                    // missing photo yields just the folder URL.
                                                                    dict.Add(col.ColumnName, sDomainName + "img/scheme-imgs/" + row[col]);
                                                                }
                                                                else
                                                                {
                                                                    // DBNull values become empty strings, so these keys
                                                                    // carry "" rather than null in the JSON.
                                                                    dict.Add(col.ColumnName, row[col] == DBNull.Value ? "" : row[col]);
                                                                }
                                                            }
                                                            Scheme.Add(dict);
                                                        }
                                                        // A new root object is appended on every tier pass
                                                        // and rVal is serialized again, so the last pass's
                                                        // text is returned. That text holds one root object
                                                        // per pass, all sharing the Scheme list; two passes
                                                        // give two root objects, each listing the schemes of
                                                        // both passes.
                                                        rootdic = new Dictionary<string, object>();
                                                        rootdic.Add("Schemes", Scheme);
                                                        rootdic.Add("Status", "success");
                                                        rootdic.Add("StatusMsg", "Select below available scratch cards.");
                                                        SchemeData.Add(rootdic);
                                                        rVal = ser.Serialize(SchemeData);
                                                        rVal = rVal.Replace("\\u0026", "&");
                                                    }
                                                    else { throw new Exception("No Records Found."); }
                                                    Amount -= Convert.ToInt32(dtScheme.Rows[i][0]);
                                                    break;
                                                }
                                                else
                                                {
                                                    Amount -= Convert.ToInt32(dtScheme.Rows[i][0]);
                                                    break;
                                                }
                                            }
                                        }//for loop
                                    }//while loop
                                }
                            } //Dataset>0
                        }  //session id check
                        else { throw new Exception("Invalid SessionId or SessionId is not valid."); }
                    } //BusinessPartnerId Check
                    else { throw new Exception("Invalid SessionId or Business Partner Id."); }
                }
                else { throw new Exception(requestData); }
            }
            catch (Exception ex)
            {
                // Appended to Scheme, so the error object follows any scheme dictionaries gathered
                // before the failure.
                dict = new Dictionary<string, object>();
                dict.Add("Status", "error");
                dict.Add("StatusMsg", ex.Message.ToString());
                Scheme.Add(dict);
                rVal = ser.Serialize(Scheme);
            }
            // Also removes any leftover "u0026" text, including occurrences that were not produced
            // by serializer escaping.
            return rVal.Replace("u0026", "&");
        }

        /// <summary>
        /// Lists the schemes offered to a partner's customer type, returning a fixed set of columns
        /// renamed and formatted for the app. After the session check it looks up the partner's
        /// customer type, then passes that type and the partner id to the scheme query.
        /// </summary>
        public string BP_Scheme_List(string requestData)
        {
            string rVal = "";
            JavaScriptSerializer ser = new JavaScriptSerializer();
            List<Dictionary<string, object>> BusinessPartnerDet = new List<Dictionary<string, object>>();
            List<Dictionary<string, object>> rtr = new List<Dictionary<string, object>>();
            Dictionary<string, object> dict,rootdic;
            List<Dictionary<string, object>> rootData = new List<Dictionary<string, object>>();
            try
            {
                DataSet ds = Helper.convertJsonStringToDataSet(requestData);
                if (ds.Tables[0].Rows.Count > 0)
                {
                    DataTable listTable = ds.Tables[0];
                    if (!listTable.Columns.Contains("BusinessPartnerId")) { throw new Exception("BusinessPartnerId Missing"); }
                    if (!listTable.Columns.Contains("SessionID")) { throw new Exception("SessionId Missing"); }
                    if (!listTable.Columns.Contains("DeviceID")) { throw new Exception("DeviceID Missing"); }
                    String BusinessPartnerId = Convert.ToString(listTable.Rows[0]["BusinessPartnerId"]);
                    String SessionId = Convert.ToString(listTable.Rows[0]["SessionId"]);
                    string[] param = new string[] { "@BusinessPartnerId" };
                    // Here the id is converted to long, so a non-numeric BusinessPartnerId fails
                    // with a format error before any query runs.
                    object[] val = new object[] { Convert.ToInt64(BusinessPartnerId) };
                    List<SqlParameter> ParaR = new List<SqlParameter>();
                    ParaR = SqlHelper.Set_SQL_Parameters(param, val);
                    object SiD = SqlHelper.ExecuteScalar(this.connString, CommandType.StoredProcedure, "Login_Get_By_BusinessPartnerId_4_App_Authentication", ParaR.ToArray());
                    if (SiD != null)
                    {
                        string[] tmp = Convert.ToString(SiD).Split('|');
                        string tSessionId = Helper.Generate_N_Validate_Session(tmp[0], tmp[1]);
                        if (tSessionId == SessionId)
                        {
                            // Reuses the @BusinessPartnerId parameters built for the login query.
                            // Convert.ToInt16 turns a null scalar into 0, which is rejected below
                            // as an undefined customer type, and values beyond the Int16 range
                            // throw.
                            int CustomerTypeId = Convert.ToInt16(SqlHelper.ExecuteScalar(this.connString, CommandType.StoredProcedure, "BusinessPartner_CustomerType_Get_By_BusinessPartnerId", ParaR.ToArray()));
                            if (CustomerTypeId > 0)
                            {
                                string[] param1 = new string[] { "@CustomerTypeId", "@BusinessPartnerId" };
                                object[] val1 = new object[] { CustomerTypeId, Convert.ToInt64(BusinessPartnerId) };
                                ParaR = new List<SqlParameter>();
                                ParaR = SqlHelper.Set_SQL_Parameters(param1, val1);
                                DataSet dsScheme = SqlHelper.ExecuteDataset(this.connString, CommandType.StoredProcedure, "SchemeMaster_Get_4_BusinessPartner", ParaR.ToArray());
                                if (dsScheme.Tables.Count > 0 && dsScheme.Tables[0].Rows.Count > 0)
                                {
                                    foreach (DataRow row in dsScheme.Tables[0].Rows)
                                    {
                                        dict = new Dictionary<string, object>();
                                        // Only the columns named below are copied and any other
                                        // returned column is dropped; EligibilityCriteriaPrice is
                                        // exposed as SchemePrice.
                                        foreach (DataColumn col in dsScheme.Tables[0].Columns)
                                        {
                                            if (Convert.ToString(col.ColumnName) == "SchemeName")
                                            {
                                                dict.Add(col.ColumnName, row[col]);
                                            }
                                            else if (Convert.ToString(col.ColumnName) == "SchemeId")
                                            {
                                                dict.Add("SchemeId", row[col]);
                                            }
                                            else if (Convert.ToString(col.ColumnName) == "SchemeDescription")
                                            {
                                                // Escaped ampersands and &amp; entities in the
                                                // description become plain & characters.
                                                dict.Add(col.ColumnName, Convert.ToString(row[col]).Replace("u0026", "&").Replace("&amp;", "&"));
                                            }
                                            else if (Convert.ToString(col.ColumnName) == "SchemePhoto")
                                            {
                                                // Trimmed photo names get the domain and scheme
                                                // image folder prepended to form a URL.
                                                dict.Add(col.ColumnName, sDomainName + "img/scheme-imgs/" + Convert.ToString(row[col]).Trim());
                                            }
                                            else if (Convert.ToString(col.ColumnName) == "EligibilityCriteriaPrice")
                                            {
                                                dict.Add("SchemePrice", row[col]);
                                            }
                                            else if (Convert.ToString(col.ColumnName) == "ValidFrom")
                                            {
                                                // Dates use a day/month/year pattern in which '/' is
                                                // the current culture's date separator. A DBNull
                                                // date makes Convert.ToDateTime throw, and the whole
                                                // response becomes an error.
                                                dict.Add("ValidFrom", Convert.ToDateTime(row[col]).ToString("dd/MM/yyyy"));
                                            }
                                            else if (Convert.ToString(col.ColumnName) == "ValidTo")
                                            {
                                                dict.Add("ValidTo", Convert.ToDateTime(row[col]).ToString("dd/MM/yyyy"));
                                            }
                                            else if (Convert.ToString(col.ColumnName) == "SchemeTypeId")
                                            {
                                                dict.Add("SchemeTypeId", row[col]);
                                            }
                                            else if (Convert.ToString(col.ColumnName) == "SchemeTypeName")
                                            {
                                                dict.Add("SchemeTypeName", Convert.ToString(row[col]));
                                            }
                                        }
                                        BusinessPartnerDet.Add(dict);
                                    }
                                    // Success wraps the rows under responseData with Status and
                                    // StatusMsg both set to "success".
                                    rootdic = new Dictionary<string, object>();
                                    rootdic.Add("responseData", BusinessPartnerDet);
                                    rootdic.Add("Status", "success");
                                    rootdic.Add("StatusMsg", "success");
                                    rootData.Add(rootdic);
                                    rVal = ser.Serialize(rootData);
                                    rVal = rVal.Replace("\\u0026", "&");
                                }
                                else { throw new Exception("No Records Found."); }
                            }
                            else { throw new Exception("Invalid Customer Type or Customer Type not define"); }
                        }  //session id check
                        else { throw new Exception("Invalid SessionId or SessionId is not valid."); }
                    } //BusinessPartnerId Check
                    else { throw new Exception("Invalid SessionId or Business Partner Id."); }
                }
                else { throw new Exception(requestData); }
            }
            catch (Exception ex)
            {
                // The error object is appended to BusinessPartnerDet, which is empty at this point
                // unless the failure came while rows were being copied.
                dict = new Dictionary<string, object>();
                dict.Add("Status", "error");
                dict.Add("StatusMsg", ex.Message.ToString());
                BusinessPartnerDet.Add(dict);
                rVal = ser.Serialize(BusinessPartnerDet);
            }
            // These replacements run on both success and error output.
            return rVal.Replace("u0026", "&").Replace("&amp;", "&");
        }
        #endregion

        #region BM Service
        /// <summary>
        /// Returns every scheme visible to business managers, authenticating by EmployeeId instead
        /// of partner id. Each row is copied into a fixed set of keys, and DivisionName is read
        /// from the column Product_DivisionName. SchemePhoto is returned as stored, without the
        /// domain prefix the partner methods add, and the success object has Status but no
        /// StatusMsg.
        /// </summary>
        public string BM_Scheme_Type_GetList(string requestData)
        {
            string rVal = "";
            JavaScriptSerializer ser = new JavaScriptSerializer();
            List<Dictionary<string, object>> BusinessMangrDet = new List<Dictionary<string, object>>();
            Dictionary<string, object> dict;
            List<Dictionary<string, object>> rootData = new List<Dictionary<string, object>>();
            Dictionary<string, object> rootdic;
            try
            {
                DataSet ds = Helper.convertJsonStringToDataSet(requestData);
                if (ds.Tables[0].Rows.Count > 0)
                {
                    DataTable listTable = ds.Tables[0];
                    if (!listTable.Columns.Contains("EmployeeId")) { throw new Exception("EmployeeId Missing"); }
                    if (!listTable.Columns.Contains("SessionID")) { throw new Exception("SessionId Missing"); }
                    if (!listTable.Columns.Contains("DeviceID")) { throw new Exception("DeviceID Missing"); }
                    String EmployeeId = Convert.ToString(listTable.Rows[0]["EmployeeId"]);
                    String SessionId = Convert.ToString(listTable.Rows[0]["SessionId"]);
                    string[] param = new string[] { "@EmployeeId" };
                    object[] val = new object[] { EmployeeId };
                    List<SqlParameter> ParaR = new List<SqlParameter>();
                    ParaR = SqlHelper.Set_SQL_Parameters(param, val);
                    // Runs the same session check as the partner methods, but through the employee
                    // login procedure.
                    object SiD = SqlHelper.ExecuteScalar(this.connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", ParaR.ToArray());
                    if (SiD != null)
                    {
                        string[] tmp = Convert.ToString(SiD).Split('|');
                        string tSessionId = Helper.Generate_N_Validate_Session(tmp[0], tmp[1]);
                        if (tSessionId == SessionId)
                        {
                            // Called with no parameters, so the scheme list does not depend on
                            // which employee asks.
                            DataSet dsScheme = SqlHelper.ExecuteDataset(this.connString, "SchemeMaster_Get_4_BM");
                            if (dsScheme.Tables.Count > 0 && dsScheme.Tables[0].Rows.Count > 0)
                            {
                               foreach (DataRow row in dsScheme.Tables[0].Rows)
                                {
                                    dict = new Dictionary<string, object>();
                                    // A column missing from the result set makes the row indexer
                                    // throw, and the response becomes an error.
                                    dict.Add("SchemeId", row["SchemeId"]);
                                    dict.Add("SchemeName", row["SchemeName"]);
                                    dict.Add("SchemePhoto", row["SchemePhoto"]);
                                    dict.Add("SchemeDescription", row["SchemeDescription"]);
                                    dict.Add("EligibilityCriteriaPrice", row["EligibilityCriteriaPrice"]);
                                    dict.Add("DivisionId", row["DivisionId"]);
                                    dict.Add("DivisionName", row["Product_DivisionName"]);
                                    BusinessMangrDet.Add(dict);
                                }
                                rootdic = new Dictionary<string, object>();
                                rootdic.Add("responseData", BusinessMangrDet);
                                rootdic.Add("Status", "success");
                                rootData.Add(rootdic);
                                rVal = ser.Serialize(rootData);
                                rVal = rVal.Replace("\\u0026", "&");
                            } //Dataset>0
                            else { throw new Exception("No Records Found."); }
                        }  //session id check
                        else { throw new Exception("Invalid SessionId or SessionId is not valid."); }
                    } //EmployeeId Check
                    else { throw new Exception("Invalid SessionId or EmployeeId."); }
                }

                else { throw new Exception(requestData); }
            }
            catch (Exception ex)
            {
                dict = new Dictionary<string, object>();
                dict.Add("Status", "error");
                dict.Add("StatusMsg", ex.Message.ToString());
                BusinessMangrDet.Add(dict);
                rVal = ser.Serialize(BusinessMangrDet);
            }
            return rVal.Replace("u0026", "&").Replace("&amp;", "&");
        }
        /// <summary>
        /// Places an order for a partner. After the session check it saves an order header under a
        /// newly allocated order number, then one line per ProductDetails row at the database
        /// price, then one line per optional SchemeDetails row with a generated voucher code. It
        /// returns a single object whose message carries the order number, or the error object.
        /// </summary>
        public string BP_Order_Placed_Via_APP(string requestData)
        {
            string rVal = "";
            JavaScriptSerializer ser = new JavaScriptSerializer();
            List<Dictionary<string, object>> BusinessMangrDet = new List<Dictionary<string, object>>();
            Dictionary<string, object> dict;
            string OrderNo = "";
            try
            {
                DataSet ds = Helper.convertJsonStringToDataSet(requestData);
                if (ds.Tables[0].Rows.Count > 0)
                {
                    DataTable listTable = ds.Tables[0];
                    // ProductDetails is looked up by table name. If it is absent this is null, and
                    // the ProductId check below throws a NullReferenceException that becomes the
                    // error response.
                    DataTable orderDetails = ds.Tables["ProductDetails"];
                    // SchemeDetails is optional and stays null when the request has no such table.
                    DataTable schemeDetails = ds.Tables.Contains("SchemeDetails") ? ds.Tables["SchemeDetails"] : null;

                    if (!listTable.Columns.Contains("BusinessPartnerId")) { throw new Exception("BusinessPartnerId Missing"); }
                    if (!listTable.Columns.Contains("SessionID")) { throw new Exception("SessionId Missing"); }
                    if (!listTable.Columns.Contains("DeviceID")) { throw new Exception("DeviceID Missing"); }
                    if (!listTable.Columns.Contains("StockistId")) { throw new Exception("StockistId Missing"); }
                    if (!listTable.Columns.Contains("TotalAmount")) { throw new Exception("TotalAmount Missing"); }
                    if (!listTable.Columns.Contains("Remark")) { throw new Exception("Remark Missing"); }

                    //Order Details
                    if (!orderDetails.Columns.Contains("ProductId")) { throw new Exception("ProductId Missing in Product Details"); }
                    
                    String BusinessPartnerId = Convert.ToString(listTable.Rows[0]["BusinessPartnerId"]);
                    String SessionId = Convert.ToString(listTable.Rows[0]["SessionId"]);
                    string[] param = new string[] { "@BusinessPartnerId" };
                    object[] val = new object[] { BusinessPartnerId };
                    // Stays 0 when the partner record lookup returns no row.
                    long _EmployeeId = 0;
                   
                    List<SqlParameter> ParaR = new List<SqlParameter>();
                    ParaR = SqlHelper.Set_SQL_Parameters(param, val);
                    object SiD = SqlHelper.ExecuteScalar(this.connString, CommandType.StoredProcedure, "Login_Get_By_BusinessPartnerId_4_App_Authentication", ParaR.ToArray());
                    if (SiD != null)
                    {
                        string[] tmp = Convert.ToString(SiD).Split('|');
                        string tSessionId = Helper.Generate_N_Validate_Session(tmp[0], tmp[1]);
                        if (tSessionId == SessionId)
                        {
                           

                            long _BusinessPartnerId = Convert.ToInt64(BusinessPartnerId);
                            // Empty values, including DBNull (which Convert.ToString turns into
                            // ""), default StockistId and TotalAmount to 0 instead of failing
                            // conversion.
                            long _StockistId = Convert.ToString(listTable.Rows[0]["StockistId"]) == "" ? 0 : Convert.ToInt64(listTable.Rows[0]["StockistId"]);
                            double _TotalAmount = Convert.ToString(listTable.Rows[0]["TotalAmount"]) == "" ? 0 : Convert.ToDouble(listTable.Rows[0]["TotalAmount"]);
                            string _Remark = Convert.ToString(listTable.Rows[0]["Remark"]);
                            // A zero or negative id goes to the else branch, which throws the
                            // tour-plan message.
                            if (_BusinessPartnerId > 0)
                            {
                                // Passes the raw id string as the only procedure argument, and the
                                // first row supplies the EmployeeId stored on the order.
                                DataSet dsEmpName = SqlHelper.ExecuteDataset(this.connString, "BusinessPartnerMaster_Get", BusinessPartnerId);
                                string mobileNo = "";
                                if (dsEmpName.Tables[0].Rows.Count > 0)
                                {
                                    _EmployeeId = Convert.ToInt64(dsEmpName.Tables[0].Rows[0]["EmployeeId"]);
                                    if (dsEmpName.Tables[0].Rows[0]["Phone1"] != DBNull.Value)
                                        mobileNo = Convert.ToString(dsEmpName.Tables[0].Rows[0]["Phone1"]);
                                }
                                // Orders saved by this method are flagged as not placed via an
                                // employee.
                                bool _OrderViaEmployee = false;
                                // The number is allocated before the header insert and is echoed
                                // in the success message.
                                OrderNo = Helper.Order_Get_New_OrderNo(this.connString);
                                string[] param1 = new string[] { "@OrderNo", "@StockistId", "@TotalAmount", "@Remark", "@OrderViaEmployee", "@BusinessPartnerId", "@EmployeeId" };
                                object[] val1 = new object[] { OrderNo, _StockistId, _TotalAmount, _Remark, _OrderViaEmployee, _BusinessPartnerId, _EmployeeId };
                                ParaR = new List<SqlParameter>();
                                ParaR = SqlHelper.Set_SQL_Parameters(param1, val1);
                                // The procedure's scalar result is read as the new order id, and
                                // line items are saved only when it is positive.
                                long tOrderId = Convert.ToInt64(SqlHelper.ExecuteScalar(this.connString, CommandType.StoredProcedure, "Order_Save_Via_App_By_BusinessPartner", ParaR.ToArray()));
                                if (tOrderId > 0)
                                {
                                    //Product Details
                                    foreach (DataRow row in orderDetails.Rows)
                                    {
                                        // Regular product lines carry no scheme: SchemeOpted is
                                        // false, VoucherId and SchemeId are 0, the free quantity
                                        // is 0 and the voucher code is empty.
                                        int FreeQty = 0;
                                        long ProductId = Convert.ToInt64(row["ProductId"]);
                                        // Qty goes through Convert.ToInt16, so a quantity above
                                        // 32767 throws.
                                        int Qty = Convert.ToInt16(row["Qty"]);
                                        // The unit amount comes from the database for each
                                        // product, not from the request. The lookup runs before
                                        // the ProductId check, so rows that are skipped still cost
                                        // a query.
                                        double Price = Convert.ToDouble(SqlHelper.ExecuteScalar(this.connString, "Order_Products_PTR_Amount_Get_By_ProductId", ProductId));
                                        if (ProductId > 0)
                                        {
                                            string[] param2 = new string[] { "@OrderId" , "@ProductId", "@Qty", "@Amount", "@SchemeOpted", "@VoucherId", "@SchemeId", "@FreeQuantity", "@VoucherCode" };
                                            object[] val2 = new object[] { tOrderId, ProductId, Qty, Price, false, 0, 0, FreeQty, "" };
                                            ParaR = new List<SqlParameter>();
                                            ParaR = SqlHelper.Set_SQL_Parameters(param2, val2);
                                            SqlHelper.ExecuteNonQuery(this.connString, CommandType.StoredProcedure, "Order_Products_Save_Via_App", ParaR.ToArray());
                                        }
                                    } //Product

                                    //Scheme 
                                    if (schemeDetails != null && schemeDetails.Rows.Count>0)
                                    {
                                        string VoucherCode;
                                        foreach (DataRow row in schemeDetails.Rows)
                                        {
                                            // Each scheme row gets a fresh code: 10 characters
                                            // from Helper.GetRandomPasswordUsingGUID, upper-cased,
                                            // followed by the value of
                                            // Helper.getRandomNumericDateTimeValue.
                                            VoucherCode = Helper.GetRandomPasswordUsingGUID(10).ToUpper() + Helper.getRandomNumericDateTimeValue();
                                            long SchemeId = Convert.ToInt64(row["SchemeId"]);
                                            long ProductId = Convert.ToInt64(row["ProductId"]);
                                            // Each scheme line is saved with quantity 1 at the
                                            // product's database price, a free quantity of 0, and
                                            // the client's SchemeOpted, VoucherId and SchemeId.
                                            int Qty = 1;
                                            double Price = Convert.ToDouble(SqlHelper.ExecuteScalar(this.connString, "Order_Products_PTR_Amount_Get_By_ProductId", ProductId));
                                            // Convert.ToBoolean accepts "True" or "False" in any
                                            // letter case and throws on other text.
                                            bool SchemeOpted = Convert.ToBoolean(row["SchemeOpted"]);
                                            long VoucherId = Convert.ToInt64(row["VoucherId"]);
                                            string[] param2 = new string[] { "@OrderId", "@ProductId", "@Qty", "@Amount", "@SchemeOpted", "@VoucherId", "@SchemeId", "@FreeQuantity", "@VoucherCode" };
                                            object[] val2 = new object[] { tOrderId, ProductId, Qty, Price, SchemeOpted, VoucherId, SchemeId, 0, VoucherCode };
                                            ParaR = new List<SqlParameter>();
                                            ParaR = SqlHelper.Set_SQL_Parameters(param2, val2);
                                            SqlHelper.ExecuteNonQuery(this.connString, CommandType.StoredProcedure, "Order_Products_Save_Via_App", ParaR.ToArray());
                                        }
                                    }
                                    
                                }

                                dict = new Dictionary<string, object>();
                                dict.Add("Status", "success");
                                // The message includes the order number allocated above.
                                dict.Add("StatusMsg", "Order has been successfully placed. Order No:" + OrderNo);
                                BusinessMangrDet.Add(dict);
                                rVal = ser.Serialize(BusinessMangrDet);
                            }
                            else
                            {
                                throw new Exception("Something went wrong. We cannot find Tour Plan Detail Info.");
                            }
                        }
                        else { throw new Exception("Invalid SessionId or SessionId is not valid."); }
                    }
                    else { throw new Exception("Invalid SessionId or BusinessPartnerId."); }
                }
                else { throw new Exception(requestData); }

            }
            catch (Exception ex)
            {
                dict = new Dictionary<string, object>();
                dict.Add("Status", "error");
                dict.Add("StatusMsg", ex.Message.ToString());
                BusinessMangrDet.Add(dict);
                rVal = ser.Serialize(BusinessMangrDet);
            }
            // Returned without the ampersand replacements that the other methods apply.
            return rVal;
        }
        /// <summary>
        /// Lists a partner's orders for a given month and year. It copies every column the order
        /// query returns and formats CreatedDateTime as a day/month/year string, and success wraps
        /// the rows under "Order" with Status and StatusMsg.
        /// </summary>
        public string BP_Order_Get_Via_APP(string requestData)
        {
            string rVal = "";
            JavaScriptSerializer ser = new JavaScriptSerializer();
            List<Dictionary<string, object>> BusinessPartnerDet = new List<Dictionary<string, object>>();
            List<Dictionary<string, object>> rtr = new List<Dictionary<string, object>>();
            Dictionary<string, object> dict, rootdic;
            List<Dictionary<string, object>> rootData = new List<Dictionary<string, object>>();
            try
            {
                DataSet ds = Helper.convertJsonStringToDataSet(requestData);
                if (ds.Tables[0].Rows.Count > 0)
                {
                    DataTable listTable = ds.Tables[0];
                    if (!listTable.Columns.Contains("BusinessPartnerId")) { throw new Exception("BusinessPartnerId Missing"); }
                    if (!listTable.Columns.Contains("SessionID")) { throw new Exception("SessionId Missing"); }
                    if (!listTable.Columns.Contains("DeviceID")) { throw new Exception("DeviceID Missing"); }
                    if (!listTable.Columns.Contains("Month")) { throw new Exception("Month Missing"); }
                    if (!listTable.Columns.Contains("Year")) { throw new Exception("Year Missing"); }
                    String BusinessPartnerId = Convert.ToString(listTable.Rows[0]["BusinessPartnerId"]);
                    String SessionId = Convert.ToString(listTable.Rows[0]["SessionId"]);
                    string[] param = new string[] { "@BusinessPartnerId" };
                    object[] val = new object[] { BusinessPartnerId };
                    List<SqlParameter> ParaR = new List<SqlParameter>();
                    ParaR = SqlHelper.Set_SQL_Parameters(param, val);
                    object SiD = SqlHelper.ExecuteScalar(this.connString, CommandType.StoredProcedure, "Login_Get_By_BusinessPartnerId_4_App_Authentication", ParaR.ToArray());
                    if (SiD != null)
                    {
                        string[] tmp = Convert.ToString(SiD).Split('|');
                        string tSessionId = Helper.Generate_N_Validate_Session(tmp[0], tmp[1]);
                        if (tSessionId == SessionId)
                        {
                            // Month and Year are converted only after the session check and are
                            // passed to the query without any range check here.
                            int Month = Convert.ToInt32(listTable.Rows[0]["Month"]);
                            int Year = Convert.ToInt32(listTable.Rows[0]["Year"]);
                            string[] param1 = new string[] { "@BusinessPartnerId", "@Month", "@Year" };
                            // The partner id goes to the query as the string read from the
                            // request.
                            object[] val1 = new object[] { BusinessPartnerId, Month, Year };
                            ParaR = new List<SqlParameter>();
                            ParaR = SqlHelper.Set_SQL_Parameters(param1, val1);
                            DataSet Product = SqlHelper.ExecuteDataset(this.connString, CommandType.StoredProcedure, "Order_Get_By_BusinessPartnerId", ParaR.ToArray());
                            if (Product.Tables.Count > 0 && Product.Tables[0].Rows.Count > 0)
                            {
                                foreach (DataRow row in Product.Tables[0].Rows)
                                {
                                    dict = new Dictionary<string, object>();
                                    List<Dictionary<string, object>> OrderProducts = new List<Dictionary<string, object>>();
                                    foreach (DataColumn col in Product.Tables[0].Columns)
                                    {
                                        if (col.ColumnName == "OrderId")
                                        {
                                            // DBNull values in OrderId and the other columns
                                            // become empty strings in the output.
                                            dict.Add(col.ColumnName, row[col] == DBNull.Value ? "" : row[col]);
                                        }
                                        else if (col.ColumnName == "CreatedDateTime")
                                        {
                                            // A DBNull CreatedDateTime makes Convert.ToDateTime
                                            // throw, and the whole response becomes an error.
                                            dict.Add(col.ColumnName, Convert.ToDateTime(row[col]).ToString("dd/MM/yyyy"));
                                        }
                                        else
                                        {
                                            dict.Add(col.ColumnName, row[col] == DBNull.Value ? "" : row[col]);
                                        }
                                    }
                                    BusinessPartnerDet.Add(dict);
                                }
                                rootdic = new Dictionary<string, object>();
                                rootdic.Add("Order", BusinessPartnerDet);
                                rootdic.Add("Status", "success");
                                rootdic.Add("StatusMsg", "success");
                                rootData.Add(rootdic);
                                rVal = ser.Serialize(rootData);
                                rVal = rVal.Replace("\\u0026", "&");
                            } //Dataset>0
                            else { throw new Exception("No Records Found."); }
                        }  //session id check
                        else { throw new Exception("Invalid SessionId or SessionId is not valid."); }
                    } //BusinessPartnerId Check
                    else { throw new Exception("Invalid SessionId or Business Partner Id."); }
                }
                else { throw new Exception(requestData); }
            }
            catch (Exception ex)
            {
                dict = new Dictionary<string, object>();
                dict.Add("Status", "error");
                dict.Add("StatusMsg", ex.Message.ToString());
                BusinessPartnerDet.Add(dict);
                rVal = ser.Serialize(BusinessPartnerDet);
            }
            // Only the escaped-ampersand text is replaced here; &amp; entities are left as they
            // are.
            return rVal.Replace("u0026", "&");
        }
        #endregion
    }
}
