/*
 * Serves four JSON request handlers that share one pattern. Each parses the request into a DataSet
 * with Helper.convertJsonStringToDataSet and requires certain columns in the first table. It then
 * looks up a login value by EmployeeId, derives a session token from it and compares that token
 * with the client's SessionId. Only then does it run stored procedures and shape their rows into
 * dictionaries that JavaScriptSerializer turns into a JSON array. Every failure, including the
 * validation checks that throw on purpose, goes to one catch block that returns an array with a
 * Status "error" object carrying the exception message. Two handlers list schemes with their
 * products, one reports an extra spend amount, and one returns parent-employee rows.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.Security.Cryptography;
using System.Web.Script.Serialization;

namespace SynoLia
{
    public partial class Service1 : IService1
    {


        /// <summary>
        /// Returns the rows of EmployeeMaster_Get_ParentEmployeeId for an authenticated employee,
        /// shaped as [{"StatusMsg": [row objects], "Status": "success"}], where each row becomes an
        /// object keyed by its column names.
        /// </summary>
        public string Employee_Travel_With_Parent(string requestData)
        {
            string responseData = "";
            JavaScriptSerializer js = new JavaScriptSerializer();
            List<Dictionary<string, object>> statusMsg = new List<Dictionary<string, object>>();
            List<Dictionary<string, object>> rows = new List<Dictionary<string, object>>();
            Dictionary<string, object> dictionary;
            // arr1 wraps the single success object so that the top level of the JSON is an array
            // in both the success and the error outcome.
            List<Dictionary<string, object>> arr1 = new List<Dictionary<string, object>>();
            try
            {
                Dictionary<string, object> statusMsg2;
                // Only the first table and its first row are read. If the parsed set has no table
                // at all, the indexer throws and the catch turns that into an error response.
                DataSet ds = Helper.convertJsonStringToDataSet(requestData);
                if (ds.Tables[0].Rows.Count > 0)
                {

                    DataTable dt = ds.Tables[0];

                    // DataTable column lookup falls back to case-insensitive matching, so the
                    // "SessionID" check here and the "SessionId" read below address the same
                    // column.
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
                    string EmployeeId = Convert.ToString(dt.Rows[0]["EmployeeId"]);
                    string SessionId = Convert.ToString(dt.Rows[0]["SessionId"]);

                    // @EmployeeId is the only parameter, and the same Params list is passed again
                    // to the parent-employee query.
                    string[] captionArr = { "@EmployeeId" };

                    object[] valueArr = { EmployeeId };

                    List<System.Data.SqlClient.SqlParameter> Params = new List<System.Data.SqlClient.SqlParameter>();

                    Params = SqlHelper.Set_SQL_Parameters(captionArr, valueArr);

                    // A null scalar means no login value came back, which leads to the "Invalid
                    // SessionId or EmployeeId." error. Otherwise the value is read as text with at
                    // least two parts separated by '|'.
                    object returnValue = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", Params.ToArray());
                    if (returnValue != null)
                    {
                        // With fewer than two parts, details[1] throws IndexOutOfRangeException,
                        // which the catch reports as an error response.
                        string[] details = Convert.ToString(returnValue).Split('|');

                        // The token derived from the two stored parts must equal the client's
                        // SessionId exactly, by ordinal case-sensitive string equality, before any
                        // data is returned.
                        string SessionToken = Helper.Generate_N_Validate_Session(details[0], details[1]);

                        if (SessionToken == SessionId)
                        {

                            DataSet ds2 = SqlHelper.ExecuteDataset(connString, CommandType.StoredProcedure, "EmployeeMaster_Get_ParentEmployeeId", Params.ToArray());

                            if (ds2.Tables.Count > 0 && ds2.Tables[0].Rows.Count > 0)
                            {
                                foreach (DataRow dr in ds2.Tables[0].Rows)
                                {

                                    dictionary = new Dictionary<string, object>();
                                    foreach (DataColumn dc in ds2.Tables[0].Columns)
                                    {
                                        // Null columns become the string "0" here, whereas the
                                        // scheme handlers below map null columns to "".
                                        dictionary.Add(dc.ColumnName, dr[dc] == DBNull.Value ? "0" : dr[dc]);
                                    }
                                    statusMsg.Add(dictionary);
                                }

                                statusMsg2 = new Dictionary<string, object>();
                                statusMsg2.Add("StatusMsg", statusMsg);
                                statusMsg2.Add("Status", "success");
                                arr1.Add(statusMsg2);
                                responseData = js.Serialize(arr1);
                                responseData = responseData.Replace("\\u0026", "&");
                            }
                            else
                            {
                                // An empty result is reported as an error, not as a success with
                                // an empty list.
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
                    // When the first table has no rows, the raw request text itself becomes the
                    // error message sent back.
                    throw new Exception(requestData);
                }

            }
            catch (Exception ex)
            {
                // Error shape is [{"Status": "error", "StatusMsg": message}]. On every throw that
                // happens before the row loop, statusMsg is still empty at this point, so the
                // error object is the array's only element.
                dictionary = new Dictionary<string, object>();
                dictionary.Add("Status", "error");
                dictionary.Add("StatusMsg", ex.Message.ToString());
                statusMsg.Add(dictionary);
                responseData = js.Serialize(statusMsg);
            }
            return responseData;

        }


        /// <summary>
        /// Lists every scheme that SchemeMaster_Get_By_EligibilityPrice_MultiOption returns for the
        /// request's Amount, each with a "Voucher" list of its products. The result is shaped as
        /// [{"Schemes": [...], "Status": "success", "StatusMsg": text}].
        /// </summary>
        public string Scheme_Get_Details_By_Value(string requestData)
        {
            string responseData = "";
            JavaScriptSerializer js = new JavaScriptSerializer();
            List<Dictionary<string, object>> statusMsg = new List<Dictionary<string, object>>();
            List<Dictionary<string, object>> rows2 = new List<Dictionary<string, object>>();
            Dictionary<string, object> dictionary1, d;
            List<Dictionary<string, object>> arr1 = new List<Dictionary<string, object>>();
            try
            {
                Dictionary<string, object> statusMsg2;
                DataSet ds = Helper.convertJsonStringToDataSet(requestData);
                if (ds.Tables[0].Rows.Count > 0)
                {
                    DataTable dt = ds.Tables[0];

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

                    string EmployeeId = Convert.ToString(dt.Rows[0]["EmployeeId"]);
                    string SessionId = Convert.ToString(dt.Rows[0]["SessionId"]);
                    double Amount = Convert.ToDouble(dt.Rows[0]["Amount"]);


                    string[] captionArr = { "@EmployeeId" };

                    object[] valueArr = { EmployeeId };

                    List<System.Data.SqlClient.SqlParameter> Params = new List<System.Data.SqlClient.SqlParameter>();

                    Params = SqlHelper.Set_SQL_Parameters(captionArr, valueArr);

                    object returnValue = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", Params.ToArray());
                    if (returnValue != null)
                    {
                        string[] details = Convert.ToString(returnValue).Split('|');

                        string SessionToken = Helper.Generate_N_Validate_Session(details[0], details[1]);

                        if (SessionToken == SessionId)
                        {

                            // The eligibility query is bound to the submitted Amount unchanged.
                            // Params is replaced, so the employee parameter is not sent to this
                            // procedure.
                            string[] captionArr2 = { "@EligibilityPrice" };

                            object[] valueArr2 = { Amount };

                            Params = new List<System.Data.SqlClient.SqlParameter>();

                            Params = SqlHelper.Set_SQL_Parameters(captionArr2, valueArr2);

                            DataSet ds2 = SqlHelper.ExecuteDataset(connString, CommandType.StoredProcedure, "SchemeMaster_Get_By_EligibilityPrice_MultiOption", Params.ToArray());

                            if (ds2.Tables.Count > 0 && ds2.Tables[0].Rows.Count > 0)
                            {
                                foreach (DataRow dr in ds2.Tables[0].Rows)
                                {
                                    dictionary1 = new Dictionary<string, object>();
                                    // rows2 is re-created for each scheme row, so each scheme's
                                    // Voucher list holds only its own products.
                                    rows2 = new List<Dictionary<string, object>>();
                                    foreach (DataColumn dc in ds2.Tables[0].Columns)
                                    {
                                        // Reaching the SchemeId column triggers one product query
                                        // per scheme row, so N schemes cost N extra database
                                        // calls.
                                        if (dc.ColumnName == "SchemeId")
                                        {
                                            dictionary1.Add(dc.ColumnName, dr[dc] == DBNull.Value ? "" : dr[dc]);
                                            // The scheme id is passed through Convert.ToInt64,
                                            // which throws when SchemeId is DBNull and so ends in
                                            // an error response.
                                            DataSet dsP = SqlHelper.ExecuteDataset(connString, "Scheme_Product_Get_By_SchemeId", Convert.ToInt64(dr["SchemeId"]));
                                            if (dsP.Tables[0].Rows.Count > 0)
                                            {
                                                for (int iP = 0; iP < dsP.Tables[0].Rows.Count; iP++)
                                                {
                                                    // Each product becomes a placeholder voucher with
                                                    // VoucherId "0", an empty VoucherCode and IsUsed
                                                    // false, plus its product fields. The image URL is
                                                    // sDomainName + "admin/media/product/" + the trimmed
                                                    // file name, so " a.png " becomes
                                                    // ".../admin/media/product/a.png".
                                                    d = new Dictionary<string, object>();

                                                    d.Add("SchemeId", Convert.ToString(dr["SchemeId"]));
                                                    d.Add("VoucherId", "0");
                                                    d.Add("VoucherCode", "");
                                                    d.Add("IsUsed", false);

                                                    d.Add("ProductId", dsP.Tables[0].Rows[iP]["ProductId"]);
                                                    d.Add("ProductName", dsP.Tables[0].Rows[iP]["ProductName"]);
                                                    d.Add("ProductImageName", sDomainName + "admin/media/product/" + Convert.ToString(dsP.Tables[0].Rows[iP]["ProductImageName"]).Trim());
                                                    d.Add("ProductMRP", dsP.Tables[0].Rows[iP]["MRP"]);
                                                    d.Add("ProductQty", dsP.Tables[0].Rows[iP]["Quantity"]);
                                                    rows2.Add(d);
                                                }
                                                // "Voucher" is added only when the scheme has
                                                // products; a scheme without products carries no
                                                // Voucher key at all.
                                                dictionary1.Add("Voucher", rows2);
                                            }

                                        }
                                        else if (dc.ColumnName == "SchemePhoto")
                                        {
                                            // SchemePhoto is always turned into a URL under
                                            // "img/scheme-imgs/". A DBNull photo concatenates as
                                            // an empty string, which leaves just the folder path.
                                            dictionary1.Add(dc.ColumnName, sDomainName + "img/scheme-imgs/" + dr[dc]);
                                        }
                                        else
                                        {
                                            dictionary1.Add(dc.ColumnName, dr[dc] == DBNull.Value ? "" : dr[dc]);
                                        }
                                    }

                                    statusMsg.Add(dictionary1);
                                }
                                statusMsg2 = new Dictionary<string, object>();
                                statusMsg2.Add("Schemes", statusMsg);
                                statusMsg2.Add("Status", "success");
                                statusMsg2.Add("StatusMsg", "Select below available scratch cards.");
                                arr1.Add(statusMsg2);
                                responseData = js.Serialize(arr1);
                                responseData = responseData.Replace("\\u0026", "&");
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
                dictionary1 = new Dictionary<string, object>();
                dictionary1.Add("Status", "error");
                dictionary1.Add("StatusMsg", ex.Message.ToString());
                statusMsg.Add(dictionary1);
                responseData = js.Serialize(statusMsg);
            }
            // This final replacement runs on both the success output and the error output, turning
            // any remaining "u0026" text into "&".
            return responseData.Replace("u0026", "&");
        }


        /// <summary>
        /// Raises Amount by 30% and checks whether any scheme exists at the raised price, returning
        /// only a message that names the extra amount and no scheme list. Example: Amount 1000
        /// gives extraAmount 300, the query runs at 1300, and the message reads "Add more ₹300
        /// valued Product...".
        /// </summary>
        public string Scheme_Get_Details_By_Value_Probability(string requestData)
        {
            string responseData = "";
            JavaScriptSerializer js = new JavaScriptSerializer();
            List<Dictionary<string, object>> statusMsg = new List<Dictionary<string, object>>();
            List<Dictionary<string, object>> rows = new List<Dictionary<string, object>>();
            Dictionary<string, object> dictionary;
            List<Dictionary<string, object>> arr1 = new List<Dictionary<string, object>>();
            try
            {
                Dictionary<string, object> statusMsg2;
                DataSet ds = Helper.convertJsonStringToDataSet(requestData);
                if (ds.Tables[0].Rows.Count > 0)
                {
                    DataTable dt = ds.Tables[0];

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

                    string EmployeeId = Convert.ToString(dt.Rows[0]["EmployeeId"]);
                    string SessionId = Convert.ToString(dt.Rows[0]["SessionId"]);
                    double Amount = Convert.ToDouble(dt.Rows[0]["Amount"]);


                    string[] captionArr = { "@EmployeeId" };

                    object[] valueArr = { EmployeeId };

                    List<System.Data.SqlClient.SqlParameter> Params = new List<System.Data.SqlClient.SqlParameter>();

                    Params = SqlHelper.Set_SQL_Parameters(captionArr, valueArr);

                    object returnValue = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", Params.ToArray());
                    if (returnValue != null)
                    {
                        string[] details = Convert.ToString(returnValue).Split('|');

                        string SessionToken = Helper.Generate_N_Validate_Session(details[0], details[1]);

                        if (SessionToken == SessionId)
                        {

                            // extraAmount is computed before Amount is overwritten, so the message
                            // shows the difference rather than the new total. It is a double, so
                            // 150.5 yields 45.15 with its decimals in the text.
                            double extraAmount = (Amount * 30) / 100;
                            Amount = Amount + extraAmount;

                            string[] captionArr2 = { "@EligibilityPrice" };

                            object[] valueArr2 = { Amount };

                            Params = new List<System.Data.SqlClient.SqlParameter>();

                            Params = SqlHelper.Set_SQL_Parameters(captionArr2, valueArr2);

                            DataSet ds2 = SqlHelper.ExecuteDataset(connString, CommandType.StoredProcedure, "SchemeMaster_Get_By_EligibilityPrice", Params.ToArray());

                            // The returned scheme rows are only counted, never sent back; any row
                            // at the raised price produces the success message.
                            if (ds2.Tables.Count > 0 && ds2.Tables[0].Rows.Count > 0)
                            {
                                dictionary = new Dictionary<string, object>();

                                // The success shape here is [{"StatusMsg": text, "Status":
                                // "success"}], with no "Schemes" key.
                                dictionary.Add("StatusMsg", "Add more ₹" + extraAmount.ToString() + " valued Product and you will get scratch card free.");
                                dictionary.Add("Status", "success");
                                arr1.Add(dictionary);

                                responseData = js.Serialize(arr1);
                                responseData = responseData.Replace("\\u0026", "&");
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
                dictionary = new Dictionary<string, object>();
                dictionary.Add("Status", "error");
                dictionary.Add("StatusMsg", ex.Message.ToString());
                statusMsg.Add(dictionary);
                responseData = js.Serialize(statusMsg);
            }
            return responseData;

        }


        /// <summary>
        /// Builds a scheme list in two passes and collects the entries of both in statusMsg. The
        /// first pass works from special products listed in an optional second request table and
        /// deducts their amounts from Amount. The second pass greedily spends the remainder across
        /// the price tiers from SchemeMaster_Get_By_EligibilityPrice_min_max. An empty result ends
        /// as a "No Record Found" error.
        /// </summary>
        public string Scheme_Get_Details_By_Amount_N_SpecialProduct(string requestData)
        {
            string responseData = "";
            JavaScriptSerializer js = new JavaScriptSerializer();
            List<Dictionary<string, object>> statusMsg = new List<Dictionary<string, object>>();
            List<Dictionary<string, object>> rows2 = new List<Dictionary<string, object>>();
            Dictionary<string, object> dictionary1, d;
            List<Dictionary<string, object>> arr1 = new List<Dictionary<string, object>>();
            try
            {
                Dictionary<string, object> statusMsg2;
                DataSet ds = Helper.convertJsonStringToDataSet(requestData);
                if (ds.Tables[0].Rows.Count > 0)
                {
                    DataTable dt = ds.Tables[0];
                    // Special products are read only when the request holds exactly two tables,
                    // and each of their rows needs Amount and ProductId columns.
                    DataTable dtSpecialProducts = ds.Tables.Count == 2 ? ds.Tables[1] : null;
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

                    string EmployeeId = Convert.ToString(dt.Rows[0]["EmployeeId"]);
                    string SessionId = Convert.ToString(dt.Rows[0]["SessionId"]);
                    double Amount = Convert.ToDouble(dt.Rows[0]["Amount"]);


                    string[] captionArr = { "@EmployeeId" };

                    object[] valueArr = { EmployeeId };

                    List<System.Data.SqlClient.SqlParameter> Params = new List<System.Data.SqlClient.SqlParameter>();

                    Params = SqlHelper.Set_SQL_Parameters(captionArr, valueArr);

                    object returnValue = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", Params.ToArray());
                    if (returnValue != null)
                    {
                        string[] details = Convert.ToString(returnValue).Split('|');

                        string SessionToken = Helper.Generate_N_Validate_Session(details[0], details[1]);

                        if (SessionToken == SessionId)
                        {
                            // check marks that the current special product has already produced
                            // its entries, and it stops the scan of further scheme rows for that
                            // product.
                            bool check = false;
                            if (dtSpecialProducts != null)
                            {
                                foreach (DataRow dr in dtSpecialProducts.Rows)
                                {
                                    check = false;
                                    // ProductAmt is this product's own spend, separate from the
                                    // overall Amount taken from the first table.
                                    double ProductAmt = Convert.ToDouble(dr["Amount"]);


                                    string[] captionArr2 = { "@ProductId" };

                                    object[] valueArr2 = { Convert.ToInt64(dr["ProductId"]) };

                                    Params = new List<System.Data.SqlClient.SqlParameter>();

                                    Params = SqlHelper.Set_SQL_Parameters(captionArr2, valueArr2);

                                    DataSet ds2 = SqlHelper.ExecuteDataset(connString, CommandType.StoredProcedure, "SchemeMaster_Get_By_SpecialProductId", Params.ToArray());

                                    if (ds2.Tables.Count > 0 && ds2.Tables[0].Rows.Count > 0)
                                    {
                                        foreach (DataRow dr11 in ds2.Tables[0].Rows)
                                        {
                                            // Once one scheme row has produced entries, the
                                            // remaining rows are skipped. Each special product
                                            // therefore yields entries from at most one scheme
                                            // row: the first one with a nonzero count.
                                            if (check)
                                            {
                                                break;
                                            }

                                            // count is how many times the product's amount covers
                                            // the scheme's eligibility price; ProductAmt 2500 with
                                            // a price of 1000 gives floor(2.5) = 2 copies. A price
                                            // above ProductAmt gives 0, adds nothing and leaves
                                            // check false, so the next scheme row is tried. A
                                            // price of 0 gives infinity, which Convert.ToDecimal
                                            // rejects with OverflowException, ending in an error
                                            // response.
                                            decimal count = Math.Floor(Convert.ToDecimal(ProductAmt / Convert.ToDouble(dr11["EligibilityCriteriaPrice"])));
                                            for (int i = 0; i < count; i++)
                                            {
                                                // Each copy is a separate dictionary with its own
                                                // product lookup, so count copies cost count product
                                                // queries.
                                                dictionary1 = new Dictionary<string, object>();
                                                rows2 = new List<Dictionary<string, object>>();
                                                foreach (DataColumn dc in ds2.Tables[0].Columns)
                                                {
                                                    if (dc.ColumnName == "SchemeId")
                                                    {
                                                        dictionary1.Add(dc.ColumnName, dr11[dc] == DBNull.Value ? "" : dr11[dc]);
                                                        DataSet dsP = SqlHelper.ExecuteDataset(connString, "Scheme_Product_Get_By_SchemeId", Convert.ToInt64(dr11["SchemeId"]));
                                                        if (dsP.Tables[0].Rows.Count > 0)
                                                        {
                                                            for (int iP = 0; iP < dsP.Tables[0].Rows.Count; iP++)
                                                            {
                                                                d = new Dictionary<string, object>();

                                                                d.Add("SchemeId", Convert.ToString(dr11["SchemeId"]));
                                                                d.Add("VoucherId", "0");
                                                                d.Add("VoucherCode", "");
                                                                d.Add("IsUsed", false);

                                                                d.Add("ProductId", dsP.Tables[0].Rows[iP]["ProductId"]);
                                                                d.Add("ProductName", dsP.Tables[0].Rows[iP]["ProductName"]);
                                                                d.Add("ProductImageName", sDomainName + "admin/media/product/" + Convert.ToString(dsP.Tables[0].Rows[iP]["ProductImageName"]).Trim());
                                                                d.Add("ProductMRP", dsP.Tables[0].Rows[iP]["MRP"]);
                                                                d.Add("ProductQty", dsP.Tables[0].Rows[iP]["Quantity"]);
                                                                rows2.Add(d);
                                                            }
                                                            dictionary1.Add("Voucher", rows2);
                                                        }

                                                    }
                                                    else if (dc.ColumnName == "SchemePhoto")
                                                    {
                                                        dictionary1.Add(dc.ColumnName, sDomainName + "img/scheme-imgs/" + dr11[dc]);
                                                    }
                                                    else
                                                    {
                                                        dictionary1.Add(dc.ColumnName, dr11[dc] == DBNull.Value ? "" : dr11[dc]);
                                                    }
                                                }

                                                statusMsg.Add(dictionary1);
                                                // With count 1, the loop exits after its single
                                                // copy. Both exit branches subtract the whole
                                                // ProductAmt from Amount unless the scheme row is a
                                                // free gift, so free-gift schemes leave Amount
                                                // untouched for the second pass.
                                                if (count == 1)
                                                {
                                                    if (!(Convert.ToBoolean(dr11["isFreeGift"])))
                                                    {
                                                        Amount -= ProductAmt;
                                                    }

                                                    check = true;
                                                    break;
                                                }
                                                // This branch is reached on the last copy when count
                                                // is above 1. For count 2, i=0 adds one copy, and
                                                // i=1 adds the second, subtracts ProductAmt and sets
                                                // check.
                                                if (i == count - 1)
                                                {
                                                    if (!(Convert.ToBoolean(dr11["isFreeGift"])))
                                                    {
                                                        Amount -= ProductAmt;
                                                    }
                                                    check = true;
                                                    break;
                                                }
                                            }

                                        }
                                    }

                                }
                            }
                            // The tier query takes no parameters. Column 0 of each row is read as
                            // a tier price, row 0 sets the threshold below which no tier
                            // qualifies, and the last row is tried first.
                            DataSet ds3 = SqlHelper.ExecuteDataset(connString, "SchemeMaster_Get_By_EligibilityPrice_min_max");
                            if (ds3.Tables[0].Rows.Count > 0)
                            {
                                DataTable dt2 = ds3.Tables[0];
                                // The test is strictly greater, so an Amount exactly equal to the
                                // first tier price gets no tier scheme. The loop below, by
                                // contrast, keeps running while Amount is at or above that price.
                                if (Amount > Convert.ToInt32(dt2.Rows[0][0]))
                                {
                                    int count = dt2.Rows.Count;
                                    // Greedy fill: each pass scans from the last tier down, takes
                                    // the first tier price that Amount still covers, adds all
                                    // schemes at that price, subtracts the price and restarts.
                                    // Example: with tiers 500, 1000 and 2000 and Amount 3700, the
                                    // passes take 2000 (leaving 1700), then 1000 (leaving 700),
                                    // then 500 (leaving 200). The loop ends because 200 is below
                                    // 500.
                                    while (Amount >= Convert.ToInt32(dt2.Rows[0][0]))
                                    {
                                        for (int i = count - 1; i >= 0; i--)
                                        {
                                            if (Amount >= Convert.ToInt32(dt2.Rows[i][0]))
                                            {
                                                // Convert.ToInt32 rounds Amount to the nearest
                                                // integer, with midpoints going to even, before the
                                                // integer division.
                                                if ((Convert.ToInt32(Amount) / Convert.ToInt32(dt2.Rows[i][0])) >= 1)
                                                {
                                                    double newAmt = Convert.ToInt32(dt2.Rows[i][0]);
                                                    string[] captionArr1 = { "@EligibilityPrice" };

                                                    object[] valueArr1 = { newAmt };

                                                    Params = new List<System.Data.SqlClient.SqlParameter>();

                                                    Params = SqlHelper.Set_SQL_Parameters(captionArr1, valueArr1);

                                                    // This uses SchemeMaster_Get_By_EligibilityPrice
                                                    // rather than the MultiOption procedure. Every
                                                    // scheme it returns for the tier price is added,
                                                    // each with its own product lookup.
                                                    DataSet ds2 = SqlHelper.ExecuteDataset(connString, CommandType.StoredProcedure, "SchemeMaster_Get_By_EligibilityPrice", Params.ToArray());

                                                    if (ds2.Tables.Count > 0 && ds2.Tables[0].Rows.Count > 0)
                                                    {
                                                        foreach (DataRow dr in ds2.Tables[0].Rows)
                                                        {
                                                            dictionary1 = new Dictionary<string, object>();
                                                            rows2 = new List<Dictionary<string, object>>();
                                                            foreach (DataColumn dc in ds2.Tables[0].Columns)
                                                            {
                                                                if (dc.ColumnName == "SchemeId")
                                                                {
                                                                    dictionary1.Add(dc.ColumnName, dr[dc] == DBNull.Value ? "" : dr[dc]);
                                                                    DataSet dsP = SqlHelper.ExecuteDataset(connString, "Scheme_Product_Get_By_SchemeId", Convert.ToInt64(dr["SchemeId"]));
                                                                    if (dsP.Tables[0].Rows.Count > 0)
                                                                    {
                                                                        for (int iP = 0; iP < dsP.Tables[0].Rows.Count; iP++)
                                                                        {
                                                                            d = new Dictionary<string, object>();

                                                                            d.Add("SchemeId", Convert.ToString(dr["SchemeId"]));
                                                                            d.Add("VoucherId", "0");
                                                                            d.Add("VoucherCode", "");
                                                                            d.Add("IsUsed", false);

                                                                            d.Add("ProductId", dsP.Tables[0].Rows[iP]["ProductId"]);
                                                                            d.Add("ProductName", dsP.Tables[0].Rows[iP]["ProductName"]);
                                                                            d.Add("ProductImageName", sDomainName + "admin/media/product/" + Convert.ToString(dsP.Tables[0].Rows[iP]["ProductImageName"]).Trim());
                                                                            d.Add("ProductMRP", dsP.Tables[0].Rows[iP]["MRP"]);
                                                                            d.Add("ProductQty", dsP.Tables[0].Rows[iP]["Quantity"]);
                                                                            rows2.Add(d);
                                                                        }
                                                                        dictionary1.Add("Voucher", rows2);
                                                                    }

                                                                }
                                                                else if (dc.ColumnName == "SchemePhoto")
                                                                {
                                                                    dictionary1.Add(dc.ColumnName, sDomainName + "img/scheme-imgs/" + dr[dc]);
                                                                }
                                                                else
                                                                {
                                                                    dictionary1.Add(dc.ColumnName, dr[dc] == DBNull.Value ? "" : dr[dc]);
                                                                }
                                                            }

                                                            statusMsg.Add(dictionary1);
                                                        }
                                                    }
                                                    // The tier price is subtracted whether or not any
                                                    // schemes were found, so a tier without schemes
                                                    // still consumes its share of Amount.
                                                    Amount -= Convert.ToInt32(dt2.Rows[i][0]);
                                                    break;
                                                }

                                                Amount -= Convert.ToInt32(dt2.Rows[i][0]);
                                                break;
                                            }
                                        }

                                    }
                                }
                            }
                            // Success requires at least one entry from either pass; otherwise the
                            // "No Record Found" error is returned.
                            if (statusMsg.Count > 0)
                            {
                                statusMsg2 = new Dictionary<string, object>();
                                statusMsg2.Add("Schemes", statusMsg);
                                statusMsg2.Add("Status", "success");
                                statusMsg2.Add("StatusMsg", "Select below available scratch cards.");
                                arr1.Add(statusMsg2);
                                responseData = js.Serialize(arr1);
                                responseData = responseData.Replace("\\u0026", "&");
                            }
                            else
                            {
                                throw new Exception("No Record Found");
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
                // If the failure comes after entries were collected, the error object is appended
                // after those scheme entries in the same array.
                dictionary1 = new Dictionary<string, object>();
                dictionary1.Add("Status", "error");
                dictionary1.Add("StatusMsg", ex.Message.ToString());
                statusMsg.Add(dictionary1);
                responseData = js.Serialize(statusMsg);
            }
            // As in Scheme_Get_Details_By_Value, the final replacement applies to both the success
            // output and the error output.
            return responseData.Replace("u0026", "&");
        }


    }
}
