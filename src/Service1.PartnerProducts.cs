/*
 * Answers five service requests: sub-categories of a category, details of one product, a combined
 * search list, filtered products with image and certificate links, and stockists. Each method
 * turns the JSON request into a DataSet through Helper.convertJsonStringToDataSet and checks
 * required columns on its first row. It then authenticates the business partner: it fetches a
 * pipe-separated login value, rebuilds a session token from its first two parts and compares that
 * token with the supplied SessionId. Only after this check passes does it run its stored
 * procedures through SqlHelper, copy selected columns into dictionaries and serialize them with
 * JavaScriptSerializer. Any exception, including the validation errors thrown on purpose, becomes
 * an error array instead of escaping to the caller.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.ServiceModel.Activation;
using System.Web;

namespace SynoLia
{
    public partial class Service1 : IService1
    {
        /// <summary>
        /// Returns the active sub-categories of one category as JSON after the session check. The
        /// success shape is [{"responseData":[{SubCategoryId, subCategoryName, Status}, ...],
        /// "Status":"success"}]. The error shape is [{"Status":"error","StatusMsg":message}].
        /// </summary>
        public string BP_Master_SubCategory_By_categoryId(string requestData)
        {
            string result = "";
            System.Web.Script.Serialization.JavaScriptSerializer oSerializer = new System.Web.Script.Serialization.JavaScriptSerializer();
            // Holds the data rows on success and also receives the error entry in the catch block.
            // If an exception happens part way through the loop, rows added before it are
            // serialized together with the error entry.
            List<Dictionary<string, object>> rows = new List<Dictionary<string, object>>();
            Dictionary<string, object> row;
            // Outer wrapper list, so a successful response is a JSON array with a single object in
            // it.
            List<Dictionary<string, object>> arr = new List<Dictionary<string, object>>();
            try
            {
                Dictionary<string, object> arrrecords;

                #region Verify Parameters

                // Only the first table and its first row are read. Any further rows in the request
                // are ignored.
                DataSet dsRequest = Helper.convertJsonStringToDataSet(requestData);
                // A request that parses to no rows fails with the raw request text as its error
                // message.
                if (dsRequest.Tables[0].Rows.Count > 0)
                {
                    DataTable dtRequestData = dsRequest.Tables[0];
                    // These checks only test that each column exists, not that it has a value. An
                    // empty BusinessPartnerId still passes here and fails later at the login
                    // lookup. DeviceID is required but never read afterwards.
                    if (!dtRequestData.Columns.Contains("BusinessPartnerId"))
                        throw new Exception("BusinessPartnerId Missing");
                    if (!dtRequestData.Columns.Contains("CategoryId"))
                        throw new Exception("CategoryId Missing");
                    if (!dtRequestData.Columns.Contains("SessionID"))
                        throw new Exception("SessionId Missing");
                    if (!dtRequestData.Columns.Contains("DeviceID"))
                        throw new Exception("DeviceID Missing");


                    // The value from the BusinessPartnerId column is kept as a string and passed
                    // unchanged as the @BusinessPartnerId parameter.
                    string strDistributorId = Convert.ToString(dtRequestData.Rows[0]["BusinessPartnerId"]);
                    string strCategoryId = Convert.ToString(dtRequestData.Rows[0]["CategoryId"]);
                    // The column is checked as "SessionID" but read as "SessionId". DataTable
                    // column lookup falls back to a case-insensitive match, so both names find the
                    // same column.
                    string strSessionId = Convert.ToString(dtRequestData.Rows[0]["SessionId"]);

                    #endregion

                    string[] paramaterNames = new string[] { "@BusinessPartnerId" };
                    object[] paramaterValues = new object[] { strDistributorId };
                    List<System.Data.SqlClient.SqlParameter> parm = new List<System.Data.SqlClient.SqlParameter>();
                    // Set_SQL_Parameters pairs the names and values arrays by position, so the two
                    // arrays must stay the same length and order.
                    parm = SqlHelper.Set_SQL_Parameters(paramaterNames, paramaterValues);
                    // Returns the first column of the first row, or null when the partner has no
                    // login record. That null case goes to the "Invalid SessionId or
                    // BusinessPartnerId" branch.
                    object dsData = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_BusinessPartnerId_4_App_Authentication", parm.ToArray());
                    if (dsData != null)
                    {
                        // The login value must contain at least one '|'. For example "a|b" splits
                        // to ["a","b"]. A value with no pipe makes sValues[1] throw, and the catch
                        // reports that exception's message.
                        string[] sValues = Convert.ToString(dsData).Split('|');
                        // The session is valid only if the token rebuilt from the two stored parts
                        // exactly equals the client's SessionId. The comparison is ordinal and
                        // case-sensitive, so any difference rejects the request.
                        if (Helper.Generate_N_Validate_Session(sValues[0], sValues[1]) == strSessionId)
                        {
                            #region Get Sub Categories

                            // The category id is passed as a string positional argument. "No
                            // Records Found." is thrown only when the procedure returns no rows at
                            // all.
                            DataSet dsProduct = SqlHelper.ExecuteDataset(connString, "ProductSubcategory_Get_By_CategoryId", strCategoryId);
                            if (dsProduct.Tables.Count > 0 && dsProduct.Tables[0].Rows.Count > 0)
                            {
                                foreach (DataRow dr in dsProduct.Tables[0].Rows)
                                {
                                    // Inactive sub-categories are skipped. If every row is
                                    // inactive, the response is still a success with an empty
                                    // responseData list.
                                    if (Convert.ToBoolean(dr["Status"]))
                                    {
                                        row = new Dictionary<string, object>();
                                        // Column names are matched exactly, including the
                                        // lowercase "subCategoryName". Other columns in the result
                                        // are left out of the output.
                                        foreach (DataColumn col in dsProduct.Tables[0].Columns)
                                        {
                                            if (Convert.ToString(col.ColumnName) == "SubCategoryId")
                                                row.Add(col.ColumnName, dr[col]);
                                            else if (Convert.ToString(col.ColumnName) == "subCategoryName")
                                                row.Add(col.ColumnName, Convert.ToString(dr[col]));
                                            else if (Convert.ToString(col.ColumnName) == "Status")
                                                row.Add(col.ColumnName, dr[col]);
                                        }
                                        // A row dictionary is added even if none of the expected
                                        // columns exist, so the output can contain empty objects.
                                        rows.Add(row);
                                    }
                                }
                                // responseData is added before Status, so the serialized object
                                // lists its keys in that order.
                                arrrecords = new Dictionary<string, object>();
                                arrrecords.Add("responseData", rows);
                                arrrecords.Add("Status", "success");
                                arr.Add(arrrecords);
                                result = oSerializer.Serialize(arr);
                                result = result.Replace("\\u0026", "&");
                            }
                            else
                            {
                                throw new Exception("No Records Found.");
                            }
                            #endregion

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
                    // Uses the request text itself as the error message when the parsed table has
                    // no rows.
                    throw new Exception(requestData);
                }
            }
            catch (Exception ex)
            {
                // The error entry has only Status and StatusMsg. It goes into the same rows list
                // as the data, and that list is serialized without the outer success wrapper.
                row = new Dictionary<string, object>();
                row.Add("Status", "error");
                row.Add("StatusMsg", ex.Message.ToString());
                rows.Add(row);
                result = oSerializer.Serialize(rows);
            }
            // This final replacement runs on both the success and the error output. On the success
            // path no "u0026" text is left by this point unless a value contained it literally.
            return result.Replace("u0026", "&");
        }

        /// <summary>
        /// Returns the active rows for one ProductId, each reduced to ProductCode, ProductName,
        /// ProductDescription, Pack and Status. It uses the same session check and the same
        /// response shapes as the sub-category lookup.
        /// </summary>
        public string BP_Master_ProductDetail_By_ProductId(string requestData)
        {
            string result = "";
            System.Web.Script.Serialization.JavaScriptSerializer oSerializer = new System.Web.Script.Serialization.JavaScriptSerializer();
            List<Dictionary<string, object>> rows = new List<Dictionary<string, object>>();
            Dictionary<string, object> row;
            List<Dictionary<string, object>> arr = new List<Dictionary<string, object>>();
            try
            {
                Dictionary<string, object> arrrecords;

                #region Verify Parameters

                DataSet dsRequest = Helper.convertJsonStringToDataSet(requestData);
                if (dsRequest.Tables[0].Rows.Count > 0)
                {
                    DataTable dtRequestData = dsRequest.Tables[0];
                    if (!dtRequestData.Columns.Contains("BusinessPartnerId"))
                        throw new Exception("BusinessPartnerId Missing");
                    if (!dtRequestData.Columns.Contains("ProductId"))
                        throw new Exception("ProductId Missing");
                    if (!dtRequestData.Columns.Contains("SessionID"))
                        throw new Exception("SessionId Missing");
                    if (!dtRequestData.Columns.Contains("DeviceID"))
                        throw new Exception("DeviceID Missing");

                    string strDistributorId = Convert.ToString(dtRequestData.Rows[0]["BusinessPartnerId"]);
                    string strProductId = Convert.ToString(dtRequestData.Rows[0]["ProductId"]);
                    string strSessionId = Convert.ToString(dtRequestData.Rows[0]["SessionId"]);

                    #endregion

                    string[] paramaterNames = new string[] { "@BusinessPartnerId" };
                    object[] paramaterValues = new object[] { strDistributorId };
                    List<System.Data.SqlClient.SqlParameter> parm = new List<System.Data.SqlClient.SqlParameter>();
                    parm = SqlHelper.Set_SQL_Parameters(paramaterNames, paramaterValues);
                    object dsData = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_BusinessPartnerId_4_App_Authentication", parm.ToArray());
                    if (dsData != null)
                    {
                        string[] sValues = Convert.ToString(dsData).Split('|');
                        if (Helper.Generate_N_Validate_Session(sValues[0], sValues[1]) == strSessionId)
                        {
                            #region Get Product

                            // ProductMaster_Get receives the id as a string. If it returns several
                            // rows, every active one becomes a separate element of responseData.
                            DataSet dsProduct = SqlHelper.ExecuteDataset(connString, "ProductMaster_Get", strProductId);
                            if (dsProduct.Tables.Count > 0 && dsProduct.Tables[0].Rows.Count > 0)
                            {
                                foreach (DataRow dr in dsProduct.Tables[0].Rows)
                                {
                                    // Rows whose Status converts to false are skipped. Only the
                                    // columns listed below are copied, and their values are kept
                                    // in their database types.
                                    if (Convert.ToBoolean(dr["Status"]))
                                    {
                                        row = new Dictionary<string, object>();
                                        // Each column is tested against the wanted names. A column
                                        // named twice in the result would make Add throw on the
                                        // duplicate key.
                                        foreach (DataColumn col in dsProduct.Tables[0].Columns)
                                        {
                                            if (Convert.ToString(col.ColumnName) == "ProductCode")
                                                row.Add(col.ColumnName, dr[col]);
                                            else if (Convert.ToString(col.ColumnName) == "ProductName")
                                                row.Add(col.ColumnName, dr[col]);
                                            else if (Convert.ToString(col.ColumnName) == "ProductDescription")
                                                row.Add(col.ColumnName, dr[col]);
                                            else if (Convert.ToString(col.ColumnName) == "Pack")
                                                row.Add(col.ColumnName, dr[col]);
                                            else if (Convert.ToString(col.ColumnName) == "Status")
                                                row.Add(col.ColumnName, dr[col]);
                                        }
                                        rows.Add(row);
                                    }
                                }
                                arrrecords = new Dictionary<string, object>();
                                arrrecords.Add("responseData", rows);
                                arrrecords.Add("Status", "success");
                                arr.Add(arrrecords);
                                result = oSerializer.Serialize(arr);
                                result = result.Replace("\\u0026", "&");
                            }
                            else
                            {
                                // Thrown when the procedure returns no table or no rows. Rows that
                                // exist but are all inactive give an empty success instead.
                                throw new Exception("No Records Found.");
                            }
                            #endregion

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
                row = new Dictionary<string, object>();
                row.Add("Status", "error");
                row.Add("StatusMsg", ex.Message.ToString());
                rows.Add(row);
                result = oSerializer.Serialize(rows);
            }
            // The same final '&' replacement runs on both the success and the error output.
            return result.Replace("u0026", "&");
        }

        /// <summary>
        /// Builds one flat list of search terms from four sources in order: product names, category
        /// names, sub-category names, then brand names. Each term is an object with a single
        /// "SearchField" key. Unlike the other methods, it returns success even when every source
        /// is empty.
        /// </summary>
        public string BP_Product_Category_SubCategory_Brand_Filter(string requestData)
        {
            string result = "";
            System.Web.Script.Serialization.JavaScriptSerializer oSerializer = new System.Web.Script.Serialization.JavaScriptSerializer();
            List<Dictionary<string, object>> rows = new List<Dictionary<string, object>>();
            Dictionary<string, object> row;
            List<Dictionary<string, object>> arr = new List<Dictionary<string, object>>();
            try
            {
                Dictionary<string, object> arrrecords;

                #region Verify Parameters

                DataSet dsRequest = Helper.convertJsonStringToDataSet(requestData);
                if (dsRequest.Tables[0].Rows.Count > 0)
                {
                    DataTable dtRequestData = dsRequest.Tables[0];
                    if (!dtRequestData.Columns.Contains("BusinessPartnerId"))
                        throw new Exception("BusinessPartnerId Missing");
                    if (!dtRequestData.Columns.Contains("SessionID"))
                        throw new Exception("SessionId Missing");
                    if (!dtRequestData.Columns.Contains("DeviceID"))
                        throw new Exception("DeviceID Missing");
                    
                    string strBusinessPartnerId = Convert.ToString(dtRequestData.Rows[0]["BusinessPartnerId"]);
                    string sSessionId = Convert.ToString(dtRequestData.Rows[0]["SessionId"]);
                    
                    #endregion

                    string[] paramaterNames = new string[] { "@BusinessPartnerId" };
                    object[] paramaterValues = new object[] { strBusinessPartnerId };
                    List<System.Data.SqlClient.SqlParameter> parm = new List<System.Data.SqlClient.SqlParameter>();
                    parm = SqlHelper.Set_SQL_Parameters(paramaterNames, paramaterValues);
                    object dsData = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_BusinessPartnerId_4_App_Authentication", parm.ToArray());
                    if (dsData != null)
                    {
                        string[] sValues = Convert.ToString(dsData).Split('|');
                        if (Helper.Generate_N_Validate_Session(sValues[0], sValues[1]) == sSessionId)
                        {
                            #region Get All for Search
                            // The 0 argument is passed as the procedure's only parameter. Only
                            // rows with a true Status contribute a term.
                            DataSet dsAllProds = SqlHelper.ExecuteDataset(connString, "ProductMaster_Get_Koffice", 0);
                            if (dsAllProds.Tables.Count > 0 && dsAllProds.Tables[0].Rows.Count > 0)
                            {
                                foreach (DataRow dr in dsAllProds.Tables[0].Rows)
                                {
                                    if (Convert.ToBoolean(dr["Status"]))
                                    {
                                        row = new Dictionary<string, object>();
                                        // ProductName is copied with its database type, while the
                                        // other three sources convert to string. All four are
                                        // stored under the same key, "SearchField".
                                        foreach (DataColumn col in dsAllProds.Tables[0].Columns)
                                        {
                                            if (Convert.ToString(col.ColumnName) == "ProductName")
                                                row.Add("SearchField", dr[col]);
                                        }
                                        // Duplicate names across or within sources are kept. For
                                        // example, a category and a brand both called "X" produce
                                        // two {"SearchField":"X"} entries.
                                        rows.Add(row);
                                    }
                                }
                            }
                            // Categories are appended after the products in the same rows list.
                            // Their order in the response follows the order the procedures return
                            // them.
                            DataSet dsAllCategory = SqlHelper.ExecuteDataset(connString, "ProductCategory_Get", 0);
                            if (dsAllCategory.Tables.Count > 0 && dsAllCategory.Tables[0].Rows.Count > 0)
                            {
                                foreach (DataRow dr in dsAllCategory.Tables[0].Rows)
                                {
                                    if (Convert.ToBoolean(dr["Status"]))
                                    {
                                        row = new Dictionary<string, object>();
                                        foreach (DataColumn col in dsAllCategory.Tables[0].Columns)
                                        {
                                            if (Convert.ToString(col.ColumnName) == "CategoryName")
                                                row.Add("SearchField", Convert.ToString(dr[col]));
                                        }
                                        rows.Add(row);
                                    }
                                }
                            }
                            // Called with no parameters, so all sub-categories are read. Inactive
                            // ones are still filtered out below.
                            DataSet dsAllSubcategory = SqlHelper.ExecuteDataset(connString, "ProductSubcategory_Get_All");
                            if (dsAllSubcategory.Tables.Count > 0 && dsAllSubcategory.Tables[0].Rows.Count > 0)
                            {
                                foreach (DataRow dr in dsAllSubcategory.Tables[0].Rows)
                                {
                                    if (Convert.ToBoolean(dr["Status"]))
                                    {
                                        row = new Dictionary<string, object>();
                                        foreach (DataColumn col in dsAllSubcategory.Tables[0].Columns)
                                        {
                                            if (Convert.ToString(col.ColumnName) == "subCategoryName")
                                                row.Add("SearchField", Convert.ToString(dr[col]));
                                        }
                                        rows.Add(row);
                                    }
                                }
                            }
                            // The two zero arguments are passed for the category and sub-category
                            // parameters of the brand filter procedure.
                            DataSet dsAllBrands = SqlHelper.ExecuteDataset(connString, "ProductBrand_Get_Filter_by_Category_SubCategory_Koffice", 0 , 0);
                            if (dsAllBrands.Tables.Count > 0 && dsAllBrands.Tables[0].Rows.Count > 0)
                            {
                                foreach (DataRow dr in dsAllBrands.Tables[0].Rows)
                                {
                                    if (Convert.ToBoolean(dr["Status"]))
                                    {
                                        row = new Dictionary<string, object>();
                                        foreach (DataColumn col in dsAllBrands.Tables[0].Columns)
                                        {
                                            if (Convert.ToString(col.ColumnName) == "BrandName")
                                                row.Add("SearchField", Convert.ToString(dr[col]));
                                        }
                                        rows.Add(row);
                                    }
                                }
                            }
                            // Wraps the combined list in the same success envelope as the other
                            // methods.
                            arrrecords = new Dictionary<string, object>();
                            arrrecords.Add("responseData", rows);
                            arrrecords.Add("Status", "success");
                            arr.Add(arrrecords);
                            result = oSerializer.Serialize(arr);
                            result = result.Replace("\\u0026", "&");

                            #endregion
                        }
                        else
                        {
                            throw new Exception("Invalid SessionId or SessionId is not valid.");
                        }

                    }
                    else
                    {
                        // This message names EmployeeId, but the lookup that returned null was by
                        // BusinessPartnerId.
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
                result = oSerializer.Serialize(rows);
            }

            // The same final '&' replacement runs on both the success and the error output.
            return result.Replace("u0026", "&");

        }

        /// <summary>
        /// Returns products filtered by optional category, sub-category and brand ids plus a search
        /// keyword, each with image and certificate links, price fields and a validity date. No
        /// Status filter is applied to product rows. The output goes through an extra "amp;"
        /// cleanup before it is returned.
        /// </summary>
        public string BP_Master_ProductDetail_By_categoty_subcategory_and_brand_Id(string requestData)
        {
            string result = "";
            System.Web.Script.Serialization.JavaScriptSerializer oSerializer = new System.Web.Script.Serialization.JavaScriptSerializer();
            List<Dictionary<string, object>> rows = new List<Dictionary<string, object>>();
            Dictionary<string, object> row;
            List<Dictionary<string, object>> arr = new List<Dictionary<string, object>>();
            Dictionary<string, object> arrrecords;
            // These stay null unless the request supplies a non-empty value, and null is passed on
            // to the stored procedure for that filter.
            long? lngCategoryId = null;
            long? lngSubCategoryId = null;
            long? lngBrandId = null;
            try
            {
                #region Verify Parameters

                DataSet dsRequest = Helper.convertJsonStringToDataSet(requestData);
                if (dsRequest.Tables[0].Rows.Count > 0)
                {
                    DataTable dtRequestData = dsRequest.Tables[0];

                    if (!dtRequestData.Columns.Contains("BusinessPartnerId"))
                        throw new Exception("BusinessPartnerId Missing");

                    if (!dtRequestData.Columns.Contains("SearchKeyword"))
                        throw new Exception("SearchKeyword Missing");

                    // Only BusinessPartnerId and SearchKeyword are checked above. CategoryId,
                    // SubCategoryId, BrandId and SessionId are read directly, so a missing column
                    // makes the indexer throw and the catch returns that message.
                    string strSearchKeyword = Convert.ToString(dtRequestData.Rows[0]["SearchKeyword"]);
                    string strBusinessPartnerId = Convert.ToString(dtRequestData.Rows[0]["BusinessPartnerId"]);
                    // An empty string leaves the filter null. Otherwise the value must parse as
                    // Int64: for example "12" gives 12, while "abc" throws and becomes an error
                    // response.
                    if (dtRequestData.Rows[0]["CategoryId"].ToString() != string.Empty)
                        lngCategoryId = Convert.ToInt64(dtRequestData.Rows[0]["CategoryId"]);
                    if (dtRequestData.Rows[0]["SubCategoryId"].ToString() != string.Empty)
                        lngSubCategoryId = Convert.ToInt64(dtRequestData.Rows[0]["SubCategoryId"]);
                    if (dtRequestData.Rows[0]["BrandId"].ToString() != string.Empty)
                        lngBrandId = Convert.ToInt64(dtRequestData.Rows[0]["BrandId"]);

                    string strSessionId = Convert.ToString(dtRequestData.Rows[0]["SessionId"]);

                    #endregion


                    string[] paramaterNames = new string[] { "@BusinessPartnerId" };
                    object[] paramaterValues = new object[] { strBusinessPartnerId };
                    List<System.Data.SqlClient.SqlParameter> parm = new List<System.Data.SqlClient.SqlParameter>();
                    parm = SqlHelper.Set_SQL_Parameters(paramaterNames, paramaterValues);
                    object dsData = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_BusinessPartnerId_4_App_Authentication", parm.ToArray());
                    if (dsData != null)
                    {
                        string[] sValues = Convert.ToString(dsData).Split('|');
                        if (Helper.Generate_N_Validate_Session(sValues[0], sValues[1]) == strSessionId)
                        {
                            #region Get Products List
                            // Positional arguments must match the procedure's parameter order:
                            // category, sub-category, brand, keyword, then partner id. The partner
                            // id string must parse as Int64 here.
                            DataSet dsProducts = SqlHelper.ExecuteDataset(connString, "ProductMaster_Get_By_CategoryId_SubCategoryId_BrandId",lngCategoryId, lngSubCategoryId, lngBrandId, strSearchKeyword, Convert.ToInt64(strBusinessPartnerId));
                            if (dsProducts.Tables.Count > 0 && dsProducts.Tables[0].Rows.Count > 0)
                            {
                                foreach (DataRow dr in dsProducts.Tables[0].Rows)
                                {
                                    row = new Dictionary<string, object>();
                                    foreach (DataColumn col in dsProducts.Tables[0].Columns)
                                    {
                                        // The Images and COA keys are added right after ProductId.
                                        // Each product row therefore runs two extra queries, one
                                        // for images and one for certificate files.
                                        if (Convert.ToString(col.ColumnName) == "ProductId")
                                        {
                                            row.Add(col.ColumnName, dr[col]);
                                            /*images*/
                                            DataSet dsImes = SqlHelper.ExecuteDataset(connString, "ProductImage_Get_By_ProductId", Convert.ToInt64(dr["ProductId"]));
                                            // The Images key is added only when the product has
                                            // images, so clients must treat it as optional.
                                            if (dsImes.Tables[0].Rows.Count > 0)
                                            {
                                                System.Collections.ArrayList oImageList = new System.Collections.ArrayList();
                                                foreach (DataRow img in dsImes.Tables[0].Rows)
                                                {
                                                    // Builds each URL as sDomainName +
                                                    // "admin/media/product/" + trimmed file name. For
                                                    // example, "p1.jpg " becomes sDomainName +
                                                    // "admin/media/product/p1.jpg", so sDomainName must
                                                    // end with a slash for the path to join correctly.
                                                    oImageList.Add(sDomainName+"admin/media/product/" + Convert.ToString(img["ProductImageName"]).Trim());
                                                }
                                                // ArrayList.ToArray produces an object array, which
                                                // serializes as a JSON array of strings.
                                                row.Add("Images", oImageList.ToArray());
                                            }
                                            /*COA*/
                                            DataSet dsImgCoa = SqlHelper.ExecuteDataset(connString, "Product_COA_Get_By_ProductId", Convert.ToInt64(dr["ProductId"]));
                                            // The COA key is likewise present only when
                                            // certificate rows exist.
                                            if (dsImgCoa.Tables[0].Rows.Count > 0)
                                            {
                                                System.Collections.ArrayList oImgListCoa = new System.Collections.ArrayList();
                                                foreach (DataRow coa in dsImgCoa.Tables[0].Rows)
                                                {
                                                    // COA file names are not trimmed, unlike image
                                                    // names, so surrounding spaces stay in the URL.
                                                    oImgListCoa.Add(sDomainName + "admin/media/coa/" + Convert.ToString(coa["COAFileName"]));
                                                }
                                                row.Add("COA", oImgListCoa.ToArray());
                                            }

                                        }
                                        if (Convert.ToString(col.ColumnName) == "ProductCode")
                                            row.Add(col.ColumnName, Convert.ToString(dr[col]));
                                        if (Convert.ToString(col.ColumnName) == "ProductName")
                                            row.Add(col.ColumnName, Convert.ToString(dr[col]));
                                        if (Convert.ToString(col.ColumnName) == "ProductDescription")
                                            row.Add(col.ColumnName, Convert.ToString(dr[col]));
                                        if (Convert.ToString(col.ColumnName) == "Pack")
                                            row.Add(col.ColumnName, Convert.ToString(dr[col]));
                                        // MRP and PTR are converted with no DBNull check. A null
                                        // in either column throws, and the whole request returns
                                        // an error.
                                        if (Convert.ToString(col.ColumnName) == "MRP")
                                            row.Add(col.ColumnName, Convert.ToDouble(dr[col]));
                                        if (Convert.ToString(col.ColumnName) == "PTR")
                                            row.Add(col.ColumnName, Convert.ToDouble(dr[col]));
                                        // A null NetPrice or DiscountApplicable becomes the
                                        // integer 0. Otherwise the value is a double, and both
                                        // serialize as JSON numbers.
                                        if (Convert.ToString(col.ColumnName) == "NetPrice")
                                            row.Add(col.ColumnName, dr[col]==DBNull.Value ? 0 : Convert.ToDouble(dr[col]));
                                        if (Convert.ToString(col.ColumnName) == "DiscountApplicable")
                                            row.Add(col.ColumnName, dr[col] == DBNull.Value ? 0: Convert.ToDouble(dr[col]));
                                        if (Convert.ToString(col.ColumnName) == "VideoLink")
                                            row.Add(col.ColumnName, dr[col]);
                                        if (Convert.ToString(col.ColumnName) == "CategoryName")
                                            row.Add(col.ColumnName, Convert.ToString(dr[col]));
                                        if (Convert.ToString(col.ColumnName) == "subCategoryName")
                                            row.Add(col.ColumnName, Convert.ToString(dr[col]));
                                        if (Convert.ToString(col.ColumnName) == "BrandName")
                                            row.Add(col.ColumnName, Convert.ToString(dr[col]));
                                        if (Convert.ToString(col.ColumnName) == "GST")
                                            row.Add(col.ColumnName, Convert.ToString(dr[col]));
                                        if (Convert.ToString(col.ColumnName) == "SchemeName")
                                            row.Add(col.ColumnName, Convert.ToString(dr[col]));
                                        if (Convert.ToString(col.ColumnName) == "Quantity")
                                            row.Add(col.ColumnName, Convert.ToString(dr[col]));
                                        if (Convert.ToString(col.ColumnName) == "FreeQuantity")
                                            row.Add(col.ColumnName, Convert.ToString(dr[col]));
                                        // The value is shown only if it is today or later; a
                                        // missing or past date gives an empty string. The key is
                                        // present only if the procedure returns a ValidDate
                                        // column.
                                        if (Convert.ToString(col.ColumnName) == "ValidDate")
                                        {
                                            string validDate = dr[col].ToString();
                                            // Compared with "" because a DBNull value gives an
                                            // empty string from ToString.
                                            if (validDate != "")
                                            {
                                                // Keeps the first ten characters, expecting
                                                // month/day/year. For example, "03/15/2030 00:00:00"
                                                // becomes "03/15/2030". A shorter string throws.
                                                validDate = validDate.Substring(0, 10);
                                                string[] validdate = validDate.Split('/');
                                                // Parts are read as [0]=month, [1]=day, [2]=year.
                                                // For "03/15/2030" that gives new DateTime(2030, 3,
                                                // 15). A day-first string such as "15/03/2030" would
                                                // put 15 in the month and throw.
                                                DateTime dt1 = new DateTime(Convert.ToInt32(validdate[2]), Convert.ToInt32(validdate[0]), Convert.ToInt32(validdate[1]));
                                                DateTime today = DateTime.Today;
                                                // DateTime.Today has no time part, so a date equal
                                                // to today still counts as valid.
                                                if(dt1 >= today)
                                                {
                                                    row.Add("ValidDate", validDate);
                                                }
                                                else
                                                {
                                                    // Expired dates are sent as an empty string rather
                                                    // than being left out, so the key stays present.
                                                    row.Add("ValidDate", Convert.ToString(""));
                                                }
                                                
                                            }
                                            else
                                            {
                                                row.Add("ValidDate", Convert.ToString(""));
                                            }
                                        }
                                        

                                    }
                                    
                                    // Every product row is added regardless of status, unlike the
                                    // other lookups in this class.
                                    rows.Add(row);
                                }
                                arrrecords = new Dictionary<string, object>();
                                arrrecords.Add("responseData", rows);
                                arrrecords.Add("Status", "success");
                                arr.Add(arrrecords);
                                result = oSerializer.Serialize(arr);
                                result = result.Replace("\\u0026", "&");
                            }
                            else
                            {
                                throw new Exception("No Records Found.");
                            }
                            #endregion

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
                row = new Dictionary<string, object>();
                row.Add("Status", "error");
                row.Add("StatusMsg", ex.Message.ToString());
                rows.Add(row);
                result = oSerializer.Serialize(rows);
            }
            // After the '&' escape replacement, removing "amp;" turns HTML-encoded "&amp;" into a
            // plain '&'. For example, "A &amp; B" becomes "A & B". Any other text containing
            // "amp;" is also changed.
            return result.Replace("u0026", "&").Replace("amp;", "");
        }

        /// <summary>
        /// Returns every stockist linked to the partner's employee, copying all columns and
        /// formatting the dates and addresses. It uses the same session check and the same response
        /// shapes as the other methods.
        /// </summary>
        public string BP_Stockist_Get(string requestData)
        {
            string result = "";
            System.Web.Script.Serialization.JavaScriptSerializer oSerializer = new System.Web.Script.Serialization.JavaScriptSerializer();
            List<Dictionary<string, object>> rows = new List<Dictionary<string, object>>();
            Dictionary<string, object> row;
            List<Dictionary<string, object>> arr = new List<Dictionary<string, object>>();
            try
            {
                Dictionary<string, object> arrrecords;
                #region Verify Parameters

                DataSet dsRequest = Helper.convertJsonStringToDataSet(requestData);
                if (dsRequest.Tables[0].Rows.Count > 0)
                {
                    DataTable dtRequestData = dsRequest.Tables[0];
                    if (!dtRequestData.Columns.Contains("BusinessPartnerId"))
                        throw new Exception("BusinessPartnerId Missing");
                    if (!dtRequestData.Columns.Contains("SessionID"))
                        throw new Exception("SessionId Missing");
                    if (!dtRequestData.Columns.Contains("DeviceID"))
                        throw new Exception("DeviceID Missing");
                    string strBusinessPartnerId = Convert.ToString(dtRequestData.Rows[0]["BusinessPartnerId"]);
                    string sSessionId = Convert.ToString(dtRequestData.Rows[0]["SessionId"]);
                    #endregion

                    string[] paramaterNames = new string[] { "@BusinessPartnerId" };
                    object[] paramaterValues = new object[] { strBusinessPartnerId };
                    List<System.Data.SqlClient.SqlParameter> parm = new List<System.Data.SqlClient.SqlParameter>();
                    parm = SqlHelper.Set_SQL_Parameters(paramaterNames, paramaterValues);
                    object dsData = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_BusinessPartnerId_4_App_Authentication", parm.ToArray());
                    if (dsData != null)
                    {
                        string[] sValues = Convert.ToString(dsData).Split('|');
                        if (Helper.Generate_N_Validate_Session(sValues[0], sValues[1]) == sSessionId)
                        {

                            #region Check Salesmen and Get EmployeeId
                            // The partner id must parse as Int64. A null scalar converts to 0, so
                            // the stockist query then runs with employee id 0 instead of failing
                            // here.
                            long lngEmpId = Convert.ToInt64(SqlHelper.ExecuteScalar(connString, "BusinessPartner_EmployeeId_Get_By_BusinessPartnerId", Convert.ToInt64(strBusinessPartnerId)));
                            #endregion

                            #region Get Stockists

                            // The first argument, 0, is passed positionally before the employee
                            // id. The procedure's parameter order must match.
                            DataSet dsDistributors = SqlHelper.ExecuteDataset(connString, "StockistMaster_Get_4_App", 0, lngEmpId);
                            if (dsDistributors.Tables.Count > 0 && dsDistributors.Tables[0].Rows.Count > 0)
                            {
                                foreach (DataRow dr in dsDistributors.Tables[0].Rows)
                                {
                                    row = new Dictionary<string, object>();
                                    // All columns are copied, so any new column added to the
                                    // procedure's result appears in the response automatically.
                                    foreach (DataColumn col in dsDistributors.Tables[0].Columns)
                                    {
                                        // CreatedDateTime is formatted day-first; for example 15
                                        // March 2030 becomes "15/03/2030". A null value makes
                                        // Convert.ToDateTime throw. Address columns go through
                                        // Convert.ToString so a null becomes "", while other
                                        // columns keep their raw database values.
                                        if (Convert.ToString(col.ColumnName) == "CreatedDateTime")
                                            row.Add(col.ColumnName, Convert.ToDateTime(dr[col]).ToString("dd/MM/yyyy"));
                                        else if (Convert.ToString(col.ColumnName) == "Address1" || Convert.ToString(col.ColumnName) == "Address2" || Convert.ToString(col.ColumnName) == "Address3")
                                            row.Add(col.ColumnName, Convert.ToString(dr[col]));
                                        else
                                            row.Add(col.ColumnName, dr[col]);
                                    }
                                    // Every returned stockist row is included. There is no Status
                                    // filter in this method.
                                    rows.Add(row);
                                }
                                arrrecords = new Dictionary<string, object>();
                                arrrecords.Add("responseData", rows);
                                arrrecords.Add("Status", "success");
                                arr.Add(arrrecords);
                                result = oSerializer.Serialize(arr);
                                result = result.Replace("\\u0026", "&");
                            }
                            else
                            {
                                // An empty stockist result is reported as an error, not as an
                                // empty success list.
                                throw new Exception("No Records Found.");
                            }
                            #endregion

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
                    throw new Exception(requestData);
                }
            }
            catch (Exception ex)
            {
                row = new Dictionary<string, object>();
                row.Add("Status", "error");
                row.Add("StatusMsg", ex.Message.ToString());
                rows.Add(row);
                result = oSerializer.Serialize(rows);
            }
            // The same final '&' replacement runs on both the success and the error output.
            return result.Replace("u0026", "&");
        }
    }
}
