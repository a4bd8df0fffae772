/*
 * Answers mobile-app master-data lookups for brands, subcategories, products, states and cities,
 * returning each answer as a JSON string built from a JSON request. Every public method follows
 * the same path. Helper.convertJsonStringToDataSet turns the request text into a DataSet, and
 * required columns are checked on its first row. The employee's login record is then fetched by
 * stored procedure, and its two pipe-separated parts go to Helper.Generate_N_Validate_Session.
 * Only when that result equals the request's SessionId is the lookup procedure run, and its rows
 * are copied into dictionaries and serialized with JavaScriptSerializer. Failures are thrown as
 * exceptions whose messages become a single error object in the returned string. The methods share
 * the class's connString and sDomainName members and keep no state between calls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Web.Configuration;
using System.Data;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Web;
using System.ServiceModel.Activation;
using System.Web.Services;
using System.Device.Location;

namespace SynoLia
{
    public partial class Service1 : IService1
    {

        /// <summary>
        /// Returns active brands for a category and subcategory. On success the output is a JSON
        /// array with one object holding responseData (the brand list) and Status "success". On
        /// failure it is an array with one object holding Status "error" and StatusMsg.
        /// </summary>
        public string Master_Brand(string requestData)
        {
            string strResult = "";
            System.Web.Script.Serialization.JavaScriptSerializer jss = new System.Web.Script.Serialization.JavaScriptSerializer();
            // rows collects the brand dictionaries on success and is also the list the catch block
            // appends its error object to, so both response shapes are built from this one list.
            List<Dictionary<string, object>> rows = new List<Dictionary<string, object>>();
            Dictionary<string, object> row;
            // listJsonResult is used only on success, where it holds the single wrapper object;
            // the error path serializes rows directly.
            List<Dictionary<string, object>> listJsonResult = new List<Dictionary<string, object>>();
            try
            {
                // Only the first table of the converted request is read, and only its first row;
                // an empty first table is treated as a malformed request further down.
                DataSet dataset = Helper.convertJsonStringToDataSet(requestData);
                if (dataset.Tables[0].Rows.Count > 0)
                {
                    DataTable dtRequestData = dataset.Tables[0];
                    // The checks run in this order and stop at the first missing column, so a
                    // request missing both EmployeeId and SessionID reports only EmployeeId.
                    // DataTable column lookups ignore case, which is why this SessionID check
                    // covers the SessionId read below. DeviceID is required, but its value is not
                    // read anywhere in this method.
                    if (!dtRequestData.Columns.Contains("EmployeeId"))
                    {
                        throw new Exception("EmployeeId Missing");
                    }
                    else if (!dtRequestData.Columns.Contains("SessionID"))
                    {
                        throw new Exception("SessionId Missing");
                    }

                    else if (!dtRequestData.Columns.Contains("DeviceID"))
                    {
                        throw new Exception("DeviceID Missing");
                    }
                    else if (!dtRequestData.Columns.Contains("CategoryId"))
                    {
                        throw new Exception("CategoryId Missing");
                    }
                    else if (!dtRequestData.Columns.Contains("SubCategoryId"))
                    {
                        throw new Exception("SubCategoryId Missing");
                    }

                    // Values are read only from row 0; Convert.ToString turns a DBNull cell into
                    // an empty string instead of throwing.
                    string EmployeeId = Convert.ToString(dtRequestData.Rows[0]["EmployeeId"]);
                    string SessionId = Convert.ToString(dtRequestData.Rows[0]["SessionId"]);
                    string CategoryId = Convert.ToString(dtRequestData.Rows[0]["CategoryId"]);
                    string SubCategoryId = Convert.ToString(dtRequestData.Rows[0]["SubCategoryId"]);

                    // The login lookup takes a single @EmployeeId parameter built from parallel
                    // name and value arrays, which must stay the same length and in the same
                    // order.
                    string[] paramName = { "@EmployeeId" };
                    object[] paramValue = { EmployeeId };
                    List<SqlParameter> sParams = new List<SqlParameter>();
                    sParams = SqlHelper.Set_SQL_Parameters(paramName, paramValue);

                    // The scalar is expected to be text with at least two parts separated by '|'.
                    // A null result means no login record was found for the employee and is
                    // reported as an invalid session or employee.
                    object mLoginDetailId = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", sParams.ToArray());

                    if (mLoginDetailId != null)
                    {
                        // The split has no count limit; only indexes 0 and 1 are used, so any
                        // further parts are ignored.
                        string[] loginResponse = Convert.ToString(mLoginDetailId).Split(new char[] { '|' });

                        // The first two parts go to Generate_N_Validate_Session, and its output
                        // must equal the app's SessionId under C# string equality, which is
                        // ordinal and case-sensitive. A record with fewer than two parts makes
                        // loginResponse[1] throw, and the catch block turns that into an error
                        // response.
                        if (Helper.Generate_N_Validate_Session(loginResponse[0], loginResponse[1]) == SessionId)
                        {
                            // An empty CategoryId or SubCategoryId is sent to the procedure as 0,
                            // while a non-numeric value makes Convert.ToInt64 throw and the
                            // conversion message is returned. For example, CategoryId "" and
                            // SubCategoryId "7" pass 0 and 7.
                            long ncategoryid = 0;
                            if (CategoryId != "")
                            {
                                ncategoryid = Convert.ToInt64(CategoryId);

                            }

                            long nsubcategoryid = 0;
                            if (SubCategoryId != "")
                            {
                                nsubcategoryid = Convert.ToInt64(SubCategoryId);
                            }

                            // SqlHelper.ExecuteDataset receives the procedure name followed by the
                            // values in the order category, subcategory.
                            DataSet dsResult = SqlHelper.ExecuteDataset(connString, "ProductBrand_Get_Filter_by_Category_SubCategory_Telrimex", ncategoryid, nsubcategoryid);

                            // A missing table or an empty first table is an error. A table whose
                            // rows are all inactive still returns success with an empty
                            // responseData list, because the Status filter runs after this check.
                            if (dsResult.Tables.Count > 0 && dsResult.Tables[0].Rows.Count > 0)
                            {
                                foreach (DataRow dr in dsResult.Tables[0].Rows)
                                {
                                    // Only rows whose Status converts to true are returned; a
                                    // DBNull Status makes Convert.ToBoolean throw, and the request
                                    // comes back as an error.
                                    if (Convert.ToBoolean(dr["Status"]) == true)
                                    {
                                        row = new Dictionary<string, object>();
                                        row.Add("ProductBrandId", dr["ProductBrandId"]);
                                        // Only BrandName is converted to a string; the other
                                        // fields keep their database types, so the serializer
                                        // writes them as numbers or booleans as the procedure
                                        // supplies them.
                                        row.Add("BrandName", Convert.ToString(dr["BrandName"]));
                                        row.Add("Status", dr["Status"]);
                                        row.Add("CategoryId", dr["CategoryId"]);
                                        row.Add("SubCategoryId", dr["SubCategoryId"]);
                                        row.Add("CategoryName", dr["CategoryName"]);
                                        row.Add("SubCategoryName", dr["SubCategoryName"]);
                                        rows.Add(row);
                                    }
                                }

                                // The success response wraps the list in one object inside an
                                // array: [{"responseData":[...],"Status":"success"}].
                                Dictionary<string, object> row1 = new Dictionary<string, object>();
                                row1.Add("responseData", rows);
                                row1.Add("Status", "success");
                                listJsonResult.Add(row1);
                                strResult = jss.Serialize(listJsonResult);
                                strResult = strResult.Replace("\\u0026", "&");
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
                    // An empty request table produces an error whose message is the raw request
                    // text itself.
                    throw new Exception(requestData);
                }

            }
            catch (Exception ex)
            {
                // Every message thrown above, including conversion and database errors, becomes
                // the StatusMsg of a Status "error" object appended to rows.
                row = new Dictionary<string, object>();
                row.Add("Status", "error");
                row.Add("StatusMsg", ex.Message.ToString());
                rows.Add(row);
                strResult = jss.Serialize(rows);
            }

            // A second replace runs on the final string, whether it came from the success path or
            // the error path; it matches the bare text u0026 without a leading backslash.
            return strResult.Replace("u0026", "&");
        }

        /// <summary>
        /// Returns the active subcategories of one category, using the same session check and
        /// response shapes as Master_Brand.
        /// </summary>
        public string Master_SubCategory_By_categoryId(string requestData)
        {
            string strResult = "";
            System.Web.Script.Serialization.JavaScriptSerializer jss = new System.Web.Script.Serialization.JavaScriptSerializer();
            List<Dictionary<string, object>> rows = new List<Dictionary<string, object>>();
            Dictionary<string, object> row;
            List<Dictionary<string, object>> listJsonResult = new List<Dictionary<string, object>>();
            try
            {
                DataSet dataset = Helper.convertJsonStringToDataSet(requestData);
                if (dataset.Tables[0].Rows.Count > 0)
                {
                    DataTable dtRequestData = dataset.Tables[0];
                    // CategoryId is checked before SessionID here, so the order in which
                    // missing-column errors are reported differs from Master_Brand.
                    if (!dtRequestData.Columns.Contains("EmployeeId"))
                    {
                        throw new Exception("EmployeeId Missing");
                    }
                    else if (!dtRequestData.Columns.Contains("CategoryId"))
                    {
                        throw new Exception("CategoryId Missing");
                    }
                    else if (!dtRequestData.Columns.Contains("SessionID"))
                    {
                        throw new Exception("SessionId Missing");
                    }
                    else if (!dtRequestData.Columns.Contains("DeviceID"))
                    {
                        throw new Exception("DeviceID Missing");
                    }

                    string EmployeeId = Convert.ToString(dtRequestData.Rows[0]["EmployeeId"]);
                    string CategoryId = Convert.ToString(dtRequestData.Rows[0]["CategoryId"]);
                    string SessionId = Convert.ToString(dtRequestData.Rows[0]["SessionId"]);

                    string[] paramName = { "@EmployeeId" };
                    object[] paramValue = { EmployeeId };
                    List<SqlParameter> sParams = new List<SqlParameter>();
                    sParams = SqlHelper.Set_SQL_Parameters(paramName, paramValue);

                    object mLoginDetailId = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", sParams.ToArray());

                    if (mLoginDetailId != null)
                    {
                        string[] loginResponse = Convert.ToString(mLoginDetailId).Split(new char[] { '|' });

                        if (Helper.Generate_N_Validate_Session(loginResponse[0], loginResponse[1]) == SessionId)
                        {
                            // CategoryId is passed to the procedure as the raw string read from
                            // the request, not converted to a number as in Master_Brand.
                            DataSet dsResult = SqlHelper.ExecuteDataset(connString, "ProductSubcategory_Get_By_CategoryId", CategoryId);

                            if (dsResult.Tables.Count > 0 && dsResult.Tables[0].Rows.Count > 0)
                            {
                                foreach (DataRow dr in dsResult.Tables[0].Rows)
                                {
                                    if (Convert.ToBoolean(dr["Status"]) == true)
                                    {
                                        row = new Dictionary<string, object>();
                                        row.Add("SubCategoryId", dr["SubCategoryId"]);
                                        row.Add("CategoryId", dr["CategoryId"]);
                                        // The output key subCategoryName keeps its lower-case
                                        // first letter, matching the result column it is read
                                        // from.
                                        row.Add("subCategoryName", Convert.ToString(dr["subCategoryName"]));
                                        row.Add("Status", dr["Status"]);
                                        rows.Add(row);
                                    }
                                }

                                Dictionary<string, object> row1 = new Dictionary<string, object>();
                                row1.Add("responseData", rows);
                                row1.Add("Status", "success");
                                listJsonResult.Add(row1);
                                strResult = jss.Serialize(listJsonResult);
                                strResult = strResult.Replace("\\u0026", "&");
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
                row = new Dictionary<string, object>();
                row.Add("Status", "error");
                row.Add("StatusMsg", ex.Message.ToString());
                rows.Add(row);
                strResult = jss.Serialize(rows);
            }

            return strResult.Replace("u0026", "&");
        }

        /// <summary>
        /// Returns selected columns of one product, keeping the session check and response shapes
        /// used above.
        /// </summary>
        public string Master_ProductDetail_By_productId(string requestData)
        {
            string strResult = "";
            System.Web.Script.Serialization.JavaScriptSerializer jss = new System.Web.Script.Serialization.JavaScriptSerializer();
            List<Dictionary<string, object>> rows = new List<Dictionary<string, object>>();
            Dictionary<string, object> row;
            List<Dictionary<string, object>> listJsonResult = new List<Dictionary<string, object>>();
            try
            {
                DataSet dataset = Helper.convertJsonStringToDataSet(requestData);
                if (dataset.Tables[0].Rows.Count > 0)
                {
                    DataTable dtRequestData = dataset.Tables[0];
                    if (!dtRequestData.Columns.Contains("EmployeeId"))
                    {
                        throw new Exception("EmployeeId Missing");
                    }
                    else if (!dtRequestData.Columns.Contains("ProductId"))
                    {
                        throw new Exception("ProductId Missing");
                    }
                    else if (!dtRequestData.Columns.Contains("SessionID"))
                    {
                        throw new Exception("SessionId Missing");
                    }
                    else if (!dtRequestData.Columns.Contains("DeviceID"))
                    {
                        throw new Exception("DeviceID Missing");
                    }

                    string EmployeeId = Convert.ToString(dtRequestData.Rows[0]["EmployeeId"]);
                    string ProductId = Convert.ToString(dtRequestData.Rows[0]["ProductId"]);
                    string SessionId = Convert.ToString(dtRequestData.Rows[0]["SessionId"]);

                    string[] paramName = { "@EmployeeId" };
                    object[] paramValue = { EmployeeId };
                    List<SqlParameter> sParams = new List<SqlParameter>();
                    sParams = SqlHelper.Set_SQL_Parameters(paramName, paramValue);

                    object mLoginDetailId = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", sParams.ToArray());

                    if (mLoginDetailId != null)
                    {
                        string[] loginResponse = Convert.ToString(mLoginDetailId).Split(new char[] { '|' });

                        if (Helper.Generate_N_Validate_Session(loginResponse[0], loginResponse[1]) == SessionId)
                        {
                            // ProductId goes to the procedure as the request string. responseData
                            // is still a list, holding one entry for each active row the procedure
                            // returns.
                            DataSet dsResult = SqlHelper.ExecuteDataset(connString, "ProductMaster_Get_Telrimex", ProductId);

                            if (dsResult.Tables.Count > 0 && dsResult.Tables[0].Rows.Count > 0)
                            {
                                foreach (DataRow dr in dsResult.Tables[0].Rows)
                                {
                                    if (Convert.ToBoolean(dr["Status"]) == true)
                                    {
                                        row = new Dictionary<string, object>();
                                        // Each column is tested by name, and only ProductCode,
                                        // ProductName, ProductDescription, Pack, Status and GST
                                        // are copied, in the order the result set lists them. A
                                        // column the procedure does not return is simply absent
                                        // from the object rather than causing an error, and copied
                                        // values keep their database types.
                                        foreach (DataColumn dc in dsResult.Tables[0].Columns)
                                        {
                                            if (Convert.ToString(dc.ColumnName) == "ProductCode")
                                            {
                                                row.Add(dc.ColumnName, dr[dc]);
                                            }
                                            else if (Convert.ToString(dc.ColumnName) == "ProductName")
                                            {
                                                row.Add(dc.ColumnName, dr[dc]);
                                            }
                                            else if (Convert.ToString(dc.ColumnName) == "ProductDescription")
                                            {
                                                row.Add(dc.ColumnName, dr[dc]);
                                            }
                                            else if (Convert.ToString(dc.ColumnName) == "Pack")
                                            {
                                                row.Add(dc.ColumnName, dr[dc]);
                                            }
                                            else if (Convert.ToString(dc.ColumnName) == "Status")
                                            {
                                                row.Add(dc.ColumnName, dr[dc]);
                                            }
                                            else if (Convert.ToString(dc.ColumnName) == "GST")
                                            {
                                                row.Add(dc.ColumnName, dr[dc]);
                                            }

                                        }
                                        rows.Add(row);
                                    }
                                }

                                Dictionary<string, object> row1 = new Dictionary<string, object>();
                                row1.Add("responseData", rows);
                                row1.Add("Status", "success");
                                listJsonResult.Add(row1);
                                strResult = jss.Serialize(listJsonResult);
                                strResult = strResult.Replace("\\u0026", "&");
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
                row = new Dictionary<string, object>();
                row.Add("Status", "error");
                row.Add("StatusMsg", ex.Message.ToString());
                rows.Add(row);
                strResult = jss.Serialize(rows);
            }

            return strResult.Replace("u0026", "&");
        }

        /// <summary>
        /// Searches products by optional category, subcategory and brand together with a keyword
        /// and a business partner. Each hit is enriched with image and COA file URLs plus pricing,
        /// scheme, wishlist and validity fields.
        /// </summary>
        public string Master_ProductDetail_By_category_subcategory_and_brand_Id(string requestData)
        {
            string strResult = "";
            System.Web.Script.Serialization.JavaScriptSerializer jss = new System.Web.Script.Serialization.JavaScriptSerializer();
            List<Dictionary<string, object>> rows = new List<Dictionary<string, object>>();
            Dictionary<string, object> row;
            List<Dictionary<string, object>> listJsonResult = new List<Dictionary<string, object>>();
            try
            {
                DataSet dataset = Helper.convertJsonStringToDataSet(requestData);
                if (dataset.Tables[0].Rows.Count > 0)
                {
                    DataTable dtRequestData = dataset.Tables[0];
                    // Only EmployeeId, SearchKeyword and BusinessPartnerId are checked up front.
                    // CategoryId, SubCategoryId, BrandId and SessionId are read without a check,
                    // so a request lacking any of them fails at the read and returns the DataRow
                    // column error as StatusMsg.
                    if (!dtRequestData.Columns.Contains("EmployeeId"))
                    {
                        throw new Exception("EmployeeId Missing");
                    }
                    else if (!dtRequestData.Columns.Contains("SearchKeyword"))
                    {
                        throw new Exception("SearchKeyword Missing");
                    }
                    else if (!dtRequestData.Columns.Contains("BusinessPartnerId"))
                    {
                        throw new Exception("BusinessPartnerId Missing");
                    }

                    string SearchKeyword = Convert.ToString(dtRequestData.Rows[0]["SearchKeyword"]);
                    string EmployeeId = Convert.ToString(dtRequestData.Rows[0]["EmployeeId"]);
                    // Each optional filter stays null when its cell's text is empty, and a DBNull
                    // cell also gives empty text, so it stays null too. A non-empty value must
                    // parse as Int64. For example, CategoryId "3", SubCategoryId "" and BrandId ""
                    // send 3, null, null to the search.
                    long? CategoryId = null;
                    if (dtRequestData.Rows[0]["CategoryId"].ToString() != String.Empty)
                    {
                        CategoryId = Convert.ToInt64(dtRequestData.Rows[0]["CategoryId"]);
                    }
                    long? SubCategoryId = null;
                    if (dtRequestData.Rows[0]["SubCategoryId"].ToString() != String.Empty)
                    {
                        SubCategoryId = Convert.ToInt64(dtRequestData.Rows[0]["SubCategoryId"]);
                    }
                    long? BrandId = null;
                    if (dtRequestData.Rows[0]["BrandId"].ToString() != String.Empty)
                    {
                        BrandId = Convert.ToInt64(dtRequestData.Rows[0]["BrandId"]);
                    }
                    string SessionId = Convert.ToString(dtRequestData.Rows[0]["SessionId"]);
                    string BusinessPartnerId = Convert.ToString(dtRequestData.Rows[0]["BusinessPartnerId"]);
                    // searchKeyword, the lower-case copy, is the one passed to the search
                    // procedure.
                    string searchKeyword = Convert.ToString(dtRequestData.Rows[0]["SearchKeyword"]);

                    string[] paramName = { "@EmployeeId" };
                    object[] paramValue = { EmployeeId };
                    List<SqlParameter> sParams = new List<SqlParameter>();
                    sParams = SqlHelper.Set_SQL_Parameters(paramName, paramValue);

                    object mLoginDetailId = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", sParams.ToArray());

                    if (mLoginDetailId != null)
                    {
                        string[] loginResponse = Convert.ToString(mLoginDetailId).Split(new char[] { '|' });

                        if (Helper.Generate_N_Validate_Session(loginResponse[0], loginResponse[1]) == SessionId)
                        {
                            // Arguments reach the procedure in the order category, subcategory,
                            // brand, keyword, business partner. Unlike the other lookups, the
                            // resulting rows are not filtered by Status.
                            DataSet dsResult = SqlHelper.ExecuteDataset(connString, "ProductMaster_Get_By_CategoryId_SubCategoryId_BrandId",
                                                                                        CategoryId,
                                                                                        SubCategoryId,
                                                                                        BrandId,
                                                                                        searchKeyword,
                                                                                        BusinessPartnerId);

                            if (dsResult.Tables.Count > 0 && dsResult.Tables[0].Rows.Count > 0)
                            {
                                foreach (DataRow dr in dsResult.Tables[0].Rows)
                                {

                                    row = new Dictionary<string, object>();
                                    row.Add("ProductId", dr["ProductId"]);

                                    // Two extra queries run for each product (images, then COA
                                    // files), so a search returning N products makes 2N further
                                    // database calls before the response is built.
                                    DataSet dsproductimages = SqlHelper.ExecuteDataset(connString, "ProductImage_Get_By_ProductId", Convert.ToInt64(dr["ProductId"]));

                                    // Images is added only when the product has at least one image
                                    // row, so clients must treat the key as optional. Each URL is
                                    // sDomainName followed by admin/media/product/ and the trimmed
                                    // file name.
                                    if (dsproductimages.Tables[0].Rows.Count > 0)
                                    {
                                        ArrayList sproductimg = new ArrayList();
                                        foreach (DataRow dritems in dsproductimages.Tables[0].Rows)
                                        {
                                            sproductimg.Add(sDomainName + "admin/media/product/" + Convert.ToString(dritems["ProductImageName"]).Trim());
                                        }
                                        row.Add("Images", sproductimg.ToArray());
                                    }


                                    // COA follows the same rule as Images: the key appears only
                                    // when rows exist, and each entry is sDomainName plus
                                    // admin/media/coa/ and the file name, which is not trimmed
                                    // here.
                                    DataSet dsproductcoas = SqlHelper.ExecuteDataset(connString, "Product_COA_Get_By_ProductId", Convert.ToInt64(dr["ProductId"]));

                                    if (dsproductcoas.Tables[0].Rows.Count > 0)
                                    {
                                        ArrayList COA = new ArrayList();
                                        foreach (DataRow dritems1 in dsproductcoas.Tables[0].Rows)
                                        {
                                            COA.Add(sDomainName + "admin/media/coa/" + Convert.ToString(dritems1["COAFileName"]));
                                        }
                                        row.Add("COA", COA.ToArray());
                                    }

                                    row.Add("ProductCode", Convert.ToString(dr["ProductCode"]));

                                    // Double quotes in ProductName become single quotes before
                                    // serialization.
                                    row.Add("ProductName", Convert.ToString(dr["ProductName"]).Replace("\"", "'"));
                                    row.Add("ProductDescription", Convert.ToString(dr["ProductDescription"]));
                                    row.Add("Pack", Convert.ToString(dr["Pack"]));
                                    // MRP, PTR, NetPrice and the DiscountApplicable column (output
                                    // as Discount) are converted to double, so a DBNull in any of
                                    // them throws and the whole request returns an error.
                                    row.Add("MRP", Convert.ToDouble(dr["MRP"]));
                                    row.Add("PTR", Convert.ToDouble(dr["PTR"]));
                                    row.Add("NetPrice", Convert.ToDouble(dr["NetPrice"]));
                                    row.Add("Discount", Convert.ToDouble(dr["DiscountApplicable"]));
                                    row.Add("VideoLink", dr["VideoLink"]);
                                    row.Add("CategoryName", Convert.ToString(dr["CategoryName"]));
                                    row.Add("subCategoryName", Convert.ToString(dr["subCategoryName"]));
                                    row.Add("BrandName", Convert.ToString(dr["BrandName"]));
                                    row.Add("GST", Convert.ToString(dr["GST"]));
                                    row.Add("SchemeName", Convert.ToString(dr["SchemeName"]));
                                    row.Add("Quantity", Convert.ToString(dr["Quantity"]));
                                    row.Add("FreeQuantity", Convert.ToString(dr["FreeQuantity"]));
                                    // IsWishlist becomes a boolean: 0 gives false, and any other
                                    // value gives true.
                                    row.Add("IsWishlist", Convert.ToInt16(dr["IsWishlist"]) == 0 ? false : true);
                                    row.Add("SpecialSchemeApplicable", Convert.ToString(dr["SpecialSchemeApplicable"]));
                                    // ValidDateFormat always carries the database value as text
                                    // (empty for DBNull), while ValidDate below is filled only for
                                    // a parseable date that is not earlier than today.
                                    string sValidDate = dr["ValidDate"] == DBNull.Value ? "" : dr["ValidDate"].ToString();
                                    row.Add("ValidDateFormat", Convert.ToString(sValidDate));
                                    if (sValidDate != "")
                                    {
                                        try
                                        {
                                            // The first ten characters are kept, dashes become
                                            // slashes, and the three parts are read as month, day
                                            // and year in that order. For example, text shaped
                                            // MM-dd-yyyy becomes MM/dd/yyyy and builds new
                                            // DateTime(yyyy, MM, dd). Text shorter than ten
                                            // characters, non-numeric parts, or a month or day out
                                            // of range throw and are caught below.
                                            sValidDate = sValidDate.Substring(0, 10);
                                            sValidDate = sValidDate.Replace("-", "/");
                                            string[] aEnqDate = sValidDate.Split(new char[] { '/' });
                                            DateTime dtFollowupDate = new DateTime(Convert.ToInt32(aEnqDate[2]), Convert.ToInt32(aEnqDate[0]), Convert.ToInt32(aEnqDate[1]));
                                            DateTime dtTodayDate = DateTime.Today;
                                            // The comparison is against DateTime.Today, so a date
                                            // equal to today still counts as valid. The value
                                            // written is the slash form of the first ten
                                            // characters, not the original text.
                                            if (dtFollowupDate >= dtTodayDate)
                                            {
                                                row.Add("ValidDate", Convert.ToString(sValidDate));
                                            }
                                            else
                                            {
                                                row.Add("ValidDate", Convert.ToString(""));
                                            }
                                        }
                                        catch (Exception)
                                        {
                                            row.Add("ValidDate", Convert.ToString(""));
                                        }
                                    }
                                    else
                                    {
                                        row.Add("ValidDate", Convert.ToString(""));
                                    }
                                    // Each result row becomes one entry, whether or not Images,
                                    // COA or ValidDate were filled.
                                    rows.Add(row);

                                }


                                Dictionary<string, object> row1 = new Dictionary<string, object>();
                                row1.Add("responseData", rows);
                                row1.Add("Status", "success");
                                listJsonResult.Add(row1);
                                strResult = jss.Serialize(listJsonResult);
                                strResult = strResult.Replace("\\u0026", "&");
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
                row = new Dictionary<string, object>();
                row.Add("Status", "error");
                row.Add("StatusMsg", ex.Message.ToString());
                rows.Add(row);
                strResult = jss.Serialize(rows);
            }

            // Besides the ampersand replace, the bare text u0027 (part of the serializer's escape
            // for an apostrophe) becomes ', and every amp; is removed, so &amp; in the data comes
            // out as &.
            return strResult.Replace("u0026", "&").Replace("u0027", "'").Replace("amp;", "");
        }

        /// <summary>
        /// Returns states under the same session check and response shapes as the other lookups.
        /// </summary>
        public string Master_State(string requestData)
        {
            string strResult = "";
            System.Web.Script.Serialization.JavaScriptSerializer jss = new System.Web.Script.Serialization.JavaScriptSerializer();
            List<Dictionary<string, object>> rows = new List<Dictionary<string, object>>();
            Dictionary<string, object> row;
            List<Dictionary<string, object>> listJsonResult = new List<Dictionary<string, object>>();
            try
            {
                DataSet dataset = Helper.convertJsonStringToDataSet(requestData);
                if (dataset.Tables[0].Rows.Count > 0)
                {
                    DataTable dtRequestData = dataset.Tables[0];
                    if (!dtRequestData.Columns.Contains("EmployeeId"))
                    {
                        throw new Exception("EmployeeId Missing");
                    }
                    else if (!dtRequestData.Columns.Contains("SessionID"))
                    {
                        throw new Exception("SessionId Missing");
                    }
                    else if (!dtRequestData.Columns.Contains("DeviceID"))
                    {
                        throw new Exception("DeviceID Missing");
                    }

                    string EmployeeId = Convert.ToString(dtRequestData.Rows[0]["EmployeeId"]);
                    string SessionId = Convert.ToString(dtRequestData.Rows[0]["SessionId"]);

                    string[] paramName = { "@EmployeeId" };
                    object[] paramValue = { EmployeeId };
                    List<SqlParameter> sParams = new List<SqlParameter>();
                    sParams = SqlHelper.Set_SQL_Parameters(paramName, paramValue);

                    object mLoginDetailId = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", sParams.ToArray());

                    if (mLoginDetailId != null)
                    {
                        string[] loginResponse = Convert.ToString(mLoginDetailId).Split(new char[] { '|' });
                        
                        if (Helper.Generate_N_Validate_Session(loginResponse[0], loginResponse[1]) == SessionId)
                        {
                            // StateMaster_Get_4_APP is always called with the fixed argument 0; no
                            // request value reaches it.
                            DataSet dsResult = SqlHelper.ExecuteDataset(connString, "StateMaster_Get_4_APP", 0);
                            
                            if (dsResult.Tables.Count > 0 && dsResult.Tables[0].Rows.Count > 0)
                            {
                                foreach (DataRow dr in dsResult.Tables[0].Rows)
                                {
                                    row = new Dictionary<string, object>();
                                    // The Status test is repeated for each column, and only
                                    // StateId, StateName (as text) and Status are copied when it
                                    // is true.
                                    foreach (DataColumn dc in dsResult.Tables[0].Columns)
                                    {
                                        if (Convert.ToBoolean(dr["Status"]) == true)
                                        {
                                            if (Convert.ToString(dc.ColumnName) == "StateId")
                                            {
                                                row.Add(dc.ColumnName, dr[dc]);
                                            }
                                            else if (Convert.ToString(dc.ColumnName) == "StateName")
                                            {
                                                row.Add(dc.ColumnName, Convert.ToString(dr[dc]));
                                            }
                                            else if (Convert.ToString(dc.ColumnName) == "Status")
                                            {
                                                row.Add(dc.ColumnName, dr[dc]);
                                            }

                                        }

                                    }
                                    rows.Add(row);

                                }


                                Dictionary<string, object> row1 = new Dictionary<string, object>();
                                row1.Add("responseData", rows);
                                row1.Add("Status", "success");
                                listJsonResult.Add(row1);
                                strResult = jss.Serialize(listJsonResult);
                                strResult = strResult.Replace("\\u0026", "&");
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
                row = new Dictionary<string, object>();
                row.Add("Status", "error");
                row.Add("StatusMsg", ex.Message.ToString());
                rows.Add(row);
                strResult = jss.Serialize(rows);
            }

            return strResult.Replace("u0026", "&");
        }
        /// <summary>
        /// Returns the active cities of one state, using the same checks and response shapes as the
        /// other lookups.
        /// </summary>
        public string Master_City_By_StateId(string requestData)
        {
            string strResult = "";
            System.Web.Script.Serialization.JavaScriptSerializer jss = new System.Web.Script.Serialization.JavaScriptSerializer();
            List<Dictionary<string, object>> rows = new List<Dictionary<string, object>>();
            Dictionary<string, object> row;
            List<Dictionary<string, object>> listJsonResult = new List<Dictionary<string, object>>();
            try
            {
                DataSet dataset = Helper.convertJsonStringToDataSet(requestData);
                if (dataset.Tables[0].Rows.Count > 0)
                {
                    DataTable dtRequestData = dataset.Tables[0];
                    if (!dtRequestData.Columns.Contains("EmployeeId"))
                    {
                        throw new Exception("EmployeeId Missing");
                    }
                    else if (!dtRequestData.Columns.Contains("SessionID"))
                    {
                        throw new Exception("SessionId Missing");
                    }
                    else if (!dtRequestData.Columns.Contains("DeviceID"))
                    {
                        throw new Exception("DeviceID Missing");
                    }
                    else if (!dtRequestData.Columns.Contains("StateId"))
                    {
                        throw new Exception("StateId Missing");
                    }

                    string EmployeeId = Convert.ToString(dtRequestData.Rows[0]["EmployeeId"]);
                    string SessionId = Convert.ToString(dtRequestData.Rows[0]["SessionId"]);
                    string StateId = Convert.ToString(dtRequestData.Rows[0]["StateId"]);

                    string[] paramName = { "@EmployeeId" };
                    object[] paramValue = { EmployeeId };
                    List<SqlParameter> sParams = new List<SqlParameter>();
                    sParams = SqlHelper.Set_SQL_Parameters(paramName, paramValue);

                    object mLoginDetailId = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", sParams.ToArray());

                    if (mLoginDetailId != null)
                    {
                        string[] loginResponse = Convert.ToString(mLoginDetailId).Split(new char[] { '|' });

                        if (Helper.Generate_N_Validate_Session(loginResponse[0], loginResponse[1]) == SessionId)
                        {
                            // StateId must parse as Int64, so an empty or non-numeric value throws
                            // here, after the session has already been validated, and comes back
                            // as an error.
                            DataSet dsResult = SqlHelper.ExecuteDataset(connString, "CityMaster_Get_By_StateId", Convert.ToInt64(StateId));

                            if (dsResult.Tables.Count > 0 && dsResult.Tables[0].Rows.Count > 0)
                            {
                                foreach (DataRow dr in dsResult.Tables[0].Rows)
                                {
                                    if (Convert.ToBoolean(dr["Status"]) == true)
                                    {
                                        row = new Dictionary<string, object>();
                                        // Only CityId, CityName (converted to text) and Status are
                                        // copied from each active row.
                                        foreach (DataColumn dc in dsResult.Tables[0].Columns)
                                        {
                                            if (Convert.ToString(dc.ColumnName) == "CityId")
                                            {
                                                row.Add(dc.ColumnName, dr[dc]);
                                            }
                                            else if (Convert.ToString(dc.ColumnName) == "CityName")
                                            {
                                                row.Add(dc.ColumnName, Convert.ToString(dr[dc]));
                                            }
                                            else if (Convert.ToString(dc.ColumnName) == "Status")
                                            {
                                                row.Add(dc.ColumnName, dr[dc]);
                                            }
                                        }
                                        rows.Add(row);
                                    }
                                }


                                Dictionary<string, object> row1 = new Dictionary<string, object>();
                                row1.Add("responseData", rows);
                                row1.Add("Status", "success");
                                listJsonResult.Add(row1);
                                strResult = jss.Serialize(listJsonResult);
                                strResult = strResult.Replace("\\u0026", "&");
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
                row = new Dictionary<string, object>();
                row.Add("Status", "error");
                row.Add("StatusMsg", ex.Message.ToString());
                rows.Add(row);
                strResult = jss.Serialize(rows);
            }

            return strResult.Replace("u0026", "&");
        }
    }
}
