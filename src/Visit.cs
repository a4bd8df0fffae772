/*
 * Serves a mobile field-staff client: each public method takes a JSON request string, turns it
 * into a DataSet through Helper.convertJsonStringToDataSet, reads the first row of the first table
 * and returns a JSON string built with JavaScriptSerializer. Before any business work, every
 * public method looks up a stored value for the request's EmployeeId, splits it on '|' and
 * compares Helper.Generate_N_Validate_Session's result with the request's SessionId. The save and
 * delete methods then call one stored procedure each, and the photo save also writes an image
 * file; they answer [{"Status":"success","StatusMsg":"success"}]. The read methods wrap their rows
 * as [{"responseData":[...],"Status":"success"}]. Every failure, validation included, is raised as
 * an exception whose message the catch block returns as [{"Status":"error","StatusMsg":message}];
 * the only state shared between calls is three configuration strings read when an instance is
 * built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.SqlClient;
using System.Configuration;
using System.Web;
using System.Collections;
using System.Web.UI.WebControls;
using System.Web.Configuration;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.Security;
using System.Web.Script.Serialization;
using System.IO;
using System.Reflection;
using System.Net.Sockets;
using System.IO.Ports;
using System.ServiceModel.Web;
using System.ServiceModel;
using Newtonsoft.Json;


namespace SynoLia
{
    /// <summary>
    /// Holds no per-request state: each method builds its own serializer and result lists, and
    /// passes connString to every SqlHelper call, so calls on one instance do not affect each
    /// other.
    /// </summary>
    public class visit : Ivisit
    {
        /// <summary>
        /// Read once when an instance is created; if the 'accolades_db_connection' entry is absent
        /// the indexer yields null and reading .ConnectionString throws, so construction fails
        /// rather than a single request.
        /// </summary>
        private string connString = WebConfigurationManager.ConnectionStrings["accolades_db_connection"].ConnectionString;
        /// <summary>
        /// Prefix for the product image and COA URLs built in the wishlist read. The code appends
        /// 'admin/media/...' straight after it, so the setting has to end with '/' for the joined
        /// URL to be well formed.
        /// </summary>
        private string sDomainName = Convert.ToString(System.Web.Configuration.WebConfigurationManager.AppSettings["DomainName"]);
        private string sProfileDomainName = Convert.ToString(System.Web.Configuration.WebConfigurationManager.AppSettings["profileDomainName"]);

        /// <summary>
        /// Saves one photo for a tour plan detail: after the session check it decodes the Base64
        /// RetailerPhoto into a .jpg in the pobPhotos folder under the application root, then
        /// records the file name, tour plan detail, employee and photo type through the
        /// Visit_Detail_POB_Photos_Save procedure.
        /// </summary>
        public string Visit_Detail_POB_Photos_Save(string requestData)
        {
            string JSONString = string.Empty;
            JavaScriptSerializer jsSerializer = new JavaScriptSerializer();
            // parentRow becomes the outer JSON array of the reply; both the success path and the
            // catch block add exactly one dictionary to it before serializing.
            List<Dictionary<string, object>> parentRow = new List<Dictionary<string, object>>();
            Dictionary<string, object> childRow;

            try
            {
                //convert the JSON String format into dataset object
                DataSet dataSet = Helper.convertJsonStringToDataSet(requestData);

                // Only row 0 of the first table is read; any further rows in the request are
                // ignored. If the helper yields no table at all, Tables[0] throws and the catch
                // block reports that exception's message instead.
                if (dataSet.Tables[0].Rows.Count > 0)
                {
                    DataTable reqTable = dataSet.Tables[0];

                    // Required columns are checked in this order and the first one absent ends the
                    // request with '<Name> Missing'. DataColumnCollection lookups fall back to
                    // case-insensitive matching, so the 'SessionID' check and the 'SessionId' read
                    // below refer to the same column. A column that exists but holds an empty
                    // value passes these checks.
                    if (!reqTable.Columns.Contains("EmployeeId")) { throw new Exception("EmployeeId Missing"); }
                    if (!reqTable.Columns.Contains("SessionID")) { throw new Exception("SessionId Missing"); }
                    if (!reqTable.Columns.Contains("DeviceID")) { throw new Exception("DeviceID Missing"); }
                    if (!reqTable.Columns.Contains("TourPlanDetailId")) { throw new Exception("TourPlanDetailId Missing"); }
                    if (!reqTable.Columns.Contains("RetailerPhoto")) { throw new Exception("RetailerPhoto Missing"); }
                    if (!reqTable.Columns.Contains("RetailerPhotoName")) { throw new Exception("RetailerPhotoName Missing"); }
                    if (!reqTable.Columns.Contains("PhotoType")) { throw new Exception("PhotoType Missing"); }

                    // Convert.ToString turns DBNull into an empty string, so a field sent as null
                    // passes the column checks above and travels on as ''.
                    string sEmployeeId = Convert.ToString(reqTable.Rows[0]["EmployeeId"]);
                    string sSessionId = Convert.ToString(reqTable.Rows[0]["SessionId"]);
                    string sTourPlanDetailId = Convert.ToString(reqTable.Rows[0]["TourPlanDetailId"]);
                    string sRetailerPhoto = Convert.ToString(reqTable.Rows[0]["RetailerPhoto"]);
                    string sRetailerPhotoname = Convert.ToString(reqTable.Rows[0]["RetailerPhotoName"]);
                    string sPhotoType = Convert.ToString(reqTable.Rows[0]["PhotoType"]);

                    // The session lookup is keyed only by EmployeeId, sent as text; the names and
                    // values arrays are handed side by side to SqlHelper.Set_SQL_Parameters and
                    // are kept in matching order.
                    string[] paramList = new[] { "@EmployeeId" };
                    object[] paramVal = new object[] { sEmployeeId };
                    List<SqlParameter> sqlParams = new List<SqlParameter>();
                    sqlParams = SqlHelper.Set_SQL_Parameters(paramList, paramVal);
                    // Validate SessionId
                    object oSessionId = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", sqlParams.ToArray());
                    // A null scalar means the lookup found nothing for this employee, which ends
                    // in the generic invalid-session error below.
                    if (oSessionId != null)
                    {
                        // The stored value must contain a '|': a value without one leaves
                        // sArrSession with a single element, so sArrSession[1] throws
                        // IndexOutOfRangeException and the reply carries that exception's message.
                        string[] sArrSession = Convert.ToString(oSessionId).Split('|');
                        // The comparison is plain string equality, so the client's SessionId must
                        // match the helper's result exactly, including letter case.
                        if (Helper.Generate_N_Validate_Session(sArrSession[0], sArrSession[1]) == sSessionId)
                        {
                            //Convert image from base64String to image
                            string fileName = "";
                            // With an empty RetailerPhoto no file is written and fileName stays
                            // '', yet the database row below is still saved with that empty name.
                            if (!string.IsNullOrEmpty(sRetailerPhoto))
                            {
                                byte[] imageBytes = null;
                                // Convert.FromBase64String throws FormatException on text that is
                                // not pure Base64, which turns into an error reply before any file
                                // or row is written.
                                imageBytes = Convert.FromBase64String(sRetailerPhoto);
                                // Name pattern is TourPlanDetailId_EmployeeId_<formatted
                                // name>.jpg; for example detail 15, employee 7 and a name that
                                // Helper.Format_Image_Name returns as 'shop' give '15_7_shop.jpg'.
                                // The extension is always .jpg whatever the decoded bytes are.
                                fileName = sTourPlanDetailId + "_" + Convert.ToString(sEmployeeId) + "_" + Helper.Format_Image_Name(sRetailerPhotoname) + ".jpg";
                                // WriteAllBytes replaces any file of the same name, so a repeat
                                // upload for the same detail, employee and name overwrites the
                                // earlier image; the pobPhotos folder must already exist or a
                                // DirectoryNotFoundException ends the request. The file is written
                                // before the database call, so a failing save leaves the file on
                                // disk.
                                System.IO.File.WriteAllBytes(System.IO.Path.Combine(System.Web.Hosting.HostingEnvironment.ApplicationPhysicalPath, @"pobPhotos/" + fileName), imageBytes);
                            }

                            // Only the bare file name is stored, not the pobPhotos path.
                            string[] paramList1 = new[] { "@TourPlanDetailId", "@RetailerPhotoName", "@EmployeeId", "@PhotoType" };
                            object[] paramVal1 = new object[] { sTourPlanDetailId, fileName, sEmployeeId, sPhotoType };
                            sqlParams = new List<SqlParameter>();
                            sqlParams = SqlHelper.Set_SQL_Parameters(paramList1, paramVal1);

                            // Uses ExecuteNonQuery where the other save methods use ExecuteScalar;
                            // its return value is ignored, so success here only means no exception
                            // was raised.
                            SqlHelper.ExecuteNonQuery(connString, CommandType.StoredProcedure, "Visit_Detail_POB_Photos_Save", sqlParams.ToArray());

                            childRow = new Dictionary<string, object>();
                            childRow.Add("Status", "success");
                            childRow.Add("StatusMsg", "success");
                            parentRow.Add(childRow);
                            JSONString = jsSerializer.Serialize(parentRow);
                        }
                        else
                        {
                            // Reached when the lookup row exists but the helper's result differs
                            // from the SessionId sent by the client.
                            throw new Exception("Invalid SessionId or SessionId is not valid.");
                        }
                    }
                    else { throw new Exception("Invalid SessionId or SessionId is not valid."); }
                }
                else
                {
                    // When the first table has no rows, the whole request string is echoed back as
                    // StatusMsg.
                    throw new Exception(requestData);
                }
            }
            catch (Exception ex)
            {
                // Any exception above, including the validation throws, ends here, so the client
                // always gets a JSON array rather than a fault; the message text becomes StatusMsg
                // unchanged.
                childRow = new Dictionary<string, object>();
                childRow.Add("Status", "error");
                childRow.Add("StatusMsg", ex.Message.ToString());
                parentRow.Add(childRow);
                JSONString = jsSerializer.Serialize(parentRow);
            }
            // Rewrites every 'u0026' sequence in the serialized text, the tail of
            // JavaScriptSerializer's escape for '&', to '&'.
            return JSONString.Replace("u0026", "&");
        }

        /// <summary>
        /// Records one product showcase event for a tour plan detail: product, COA name, video id
        /// with start and end times and an image name, all sent as text to
        /// Visit_Detail_Product_Showcase_Save. Nothing is written to disk; ImageName is stored
        /// exactly as received.
        /// </summary>
        public string Visit_Detail_Product_Showcase_Save(string requestData)
        {
            string JSONString = string.Empty;
            JavaScriptSerializer jsSerializer = new JavaScriptSerializer();
            List<Dictionary<string, object>> parentRow = new List<Dictionary<string, object>>();
            Dictionary<string, object> childRow;

            try
            {
                //convert the JSON String format into dataset object
                DataSet dataSet = Helper.convertJsonStringToDataSet(requestData);

                if (dataSet.Tables[0].Rows.Count > 0)
                {
                    DataTable reqTable = dataSet.Tables[0];

                    // Ten columns are required, and a missing one stops the request before any
                    // database call, so a malformed request never leaves a partial save.
                    if (!reqTable.Columns.Contains("EmployeeId")) { throw new Exception("EmployeeId Missing"); }
                    if (!reqTable.Columns.Contains("SessionID")) { throw new Exception("SessionId Missing"); }
                    if (!reqTable.Columns.Contains("DeviceID")) { throw new Exception("DeviceID Missing"); }
                    if (!reqTable.Columns.Contains("TourPlanDetailId")) { throw new Exception("TourPlanDetailId Missing"); }
                    if (!reqTable.Columns.Contains("ProductId")) { throw new Exception("ProductId Missing"); }
                    if (!reqTable.Columns.Contains("COAName")) { throw new Exception("COAName Missing"); }
                    if (!reqTable.Columns.Contains("VideoId")) { throw new Exception("VideoId Missing"); }
                    if (!reqTable.Columns.Contains("VideoStartTime")) { throw new Exception("VideoStartTime Missing"); }
                    if (!reqTable.Columns.Contains("VideoEndTime")) { throw new Exception("VideoEndTime Missing"); }
                    if (!reqTable.Columns.Contains("ImageName")) { throw new Exception("ImageName Missing"); }

                    string sEmployeeId = Convert.ToString(reqTable.Rows[0]["EmployeeId"]);
                    string sSessionId = Convert.ToString(reqTable.Rows[0]["SessionId"]);
                    string sTourPlanDetailId = Convert.ToString(reqTable.Rows[0]["TourPlanDetailId"]);
                    string sProductId = Convert.ToString(reqTable.Rows[0]["ProductId"]);
                    string sCOAName = Convert.ToString(reqTable.Rows[0]["COAName"]);
                    string sVideoId = Convert.ToString(reqTable.Rows[0]["VideoId"]);
                    // VideoStartTime and VideoEndTime are forwarded as the raw strings received;
                    // no time parsing or start-before-end check happens in this method.
                    string sVideoStartTime = Convert.ToString(reqTable.Rows[0]["VideoStartTime"]);
                    string sVideoEndTime = Convert.ToString(reqTable.Rows[0]["VideoEndTime"]);
                    string sImageName = Convert.ToString(reqTable.Rows[0]["ImageName"]);

                    // Same session pattern as the other methods: one lookup by EmployeeId, then
                    // the comparison through Helper.Generate_N_Validate_Session.
                    string[] paramList = new[] { "@EmployeeId" };
                    object[] paramVal = new object[] { sEmployeeId };
                    List<SqlParameter> sqlParams = new List<SqlParameter>();
                    sqlParams = SqlHelper.Set_SQL_Parameters(paramList, paramVal);
                    // Validate SessionId
                    object oSessionId = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", sqlParams.ToArray());
                    if (oSessionId != null)
                    {
                        // Only the first two '|'-separated pieces are used; any further pieces in
                        // the stored value are ignored.
                        string[] sArrSession = Convert.ToString(oSessionId).Split('|');
                        if (Helper.Generate_N_Validate_Session(sArrSession[0], sArrSession[1]) == sSessionId)
                        {
                            // Eight names paired with paramVal1 position by position; adding a
                            // field means adding it to both arrays at the same index.
                            string[] paramList1 = new[] { "@TourPlanDetailId", "@EmployeeId", "@ProductId", "@COAName", "@VideoId", "@VideoStartTime", "@VideoEndTime", "@ImageName" };
                            object[] paramVal1 = new object[] { sTourPlanDetailId, sEmployeeId, sProductId, sCOAName, sVideoId, sVideoStartTime, sVideoEndTime, sImageName };
                            sqlParams = new List<SqlParameter>();
                            sqlParams = SqlHelper.Set_SQL_Parameters(paramList1, paramVal1);

                            // The scalar result is discarded; the method reports success whenever
                            // the procedure runs without throwing.
                            SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Visit_Detail_Product_Showcase_Save", sqlParams.ToArray());

                            childRow = new Dictionary<string, object>();
                            childRow.Add("Status", "success");
                            childRow.Add("StatusMsg", "success");
                            parentRow.Add(childRow);
                            JSONString = jsSerializer.Serialize(parentRow);
                        }
                        else
                        {
                            throw new Exception("Invalid SessionId or SessionId is not valid.");
                        }
                    }
                    else { throw new Exception("Invalid SessionId or SessionId is not valid."); }
                }
                else
                {
                    // An empty request table is reported by echoing the raw request back as the
                    // error message.
                    throw new Exception(requestData);
                }
            }
            catch (Exception ex)
            {
                childRow = new Dictionary<string, object>();
                childRow.Add("Status", "error");
                childRow.Add("StatusMsg", ex.Message.ToString());
                parentRow.Add(childRow);
                JSONString = jsSerializer.Serialize(parentRow);
            }
            return JSONString.Replace("u0026", "&");
        }

        /// <summary>
        /// Adds a product to a business partner's wishlist during a tour plan visit through
        /// Product_Wishlist_Save; the wishlist is listed by
        /// Visit_Detail_Product_Wishlist_Get_By_BusinessPartnerId and emptied entry by entry by
        /// Visit_Detail_Product_Wishlist_Delete.
        /// </summary>
        public string Visit_Detail_Product_Wishlist_Save(string requestData)
        {
            string JSONString = string.Empty;
            JavaScriptSerializer jsSerializer = new JavaScriptSerializer();
            List<Dictionary<string, object>> parentRow = new List<Dictionary<string, object>>();
            Dictionary<string, object> childRow;

            try
            {
                //convert the JSON String format into dataset object
                DataSet dataSet = Helper.convertJsonStringToDataSet(requestData);

                if (dataSet.Tables[0].Rows.Count > 0)
                {
                    DataTable reqTable = dataSet.Tables[0];

                    if (!reqTable.Columns.Contains("EmployeeId")) { throw new Exception("EmployeeId Missing"); }
                    if (!reqTable.Columns.Contains("SessionID")) { throw new Exception("SessionId Missing"); }
                    if (!reqTable.Columns.Contains("DeviceID")) { throw new Exception("DeviceID Missing"); }
                    if (!reqTable.Columns.Contains("TourPlanDetailId")) { throw new Exception("TourPlanDetailId Missing"); }
                    if (!reqTable.Columns.Contains("ProductId")) { throw new Exception("ProductId Missing"); }
                    // BusinessPartnerId is the key the read and delete methods below use, so the
                    // same value has to be sent later to list or remove this entry.
                    if (!reqTable.Columns.Contains("BusinessPartnerId")) { throw new Exception("BusinessPartnerId Missing"); }

                    string sEmployeeId = Convert.ToString(reqTable.Rows[0]["EmployeeId"]);
                    string sSessionId = Convert.ToString(reqTable.Rows[0]["SessionId"]);
                    string sTourPlanDetailId = Convert.ToString(reqTable.Rows[0]["TourPlanDetailId"]);
                    string sProductId = Convert.ToString(reqTable.Rows[0]["ProductId"]);
                    string sBusinessPartnerId = Convert.ToString(reqTable.Rows[0]["BusinessPartnerId"]);

                    string[] paramList = new[] { "@EmployeeId" };
                    object[] paramVal = new object[] { sEmployeeId };
                    List<SqlParameter> sqlParams = new List<SqlParameter>();
                    sqlParams = SqlHelper.Set_SQL_Parameters(paramList, paramVal);
                    // Validate SessionId
                    object oSessionId = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", sqlParams.ToArray());
                    if (oSessionId != null)
                    {
                        string[] sArrSession = Convert.ToString(oSessionId).Split('|');
                        if (Helper.Generate_N_Validate_Session(sArrSession[0], sArrSession[1]) == sSessionId)
                        {
                            // Parameter order here starts with @BusinessPartnerId, unlike the
                            // column check order above; only the pairing of each name with the
                            // value at the same index matters.
                            string[] paramList1 = new[] { "@BusinessPartnerId", "@EmployeeId", "@TourPlanDetailId", "@ProductId" };
                            object[] paramVal1 = new object[] { sBusinessPartnerId, sEmployeeId, sTourPlanDetailId, sProductId };
                            sqlParams = new List<SqlParameter>();
                            sqlParams = SqlHelper.Set_SQL_Parameters(paramList1, paramVal1);

                            // Whether saving the same partner and product twice adds a second
                            // entry is decided by the procedure; this method reports success
                            // either way.
                            SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Product_Wishlist_Save", sqlParams.ToArray());

                            childRow = new Dictionary<string, object>();
                            childRow.Add("Status", "success");
                            childRow.Add("StatusMsg", "success");
                            parentRow.Add(childRow);
                            JSONString = jsSerializer.Serialize(parentRow);
                        }
                        else
                        {
                            throw new Exception("Invalid SessionId or SessionId is not valid.");
                        }
                    }
                    else { throw new Exception("Invalid SessionId or SessionId is not valid."); }
                }
                else
                {
                    throw new Exception(requestData);
                }
            }
            catch (Exception ex)
            {
                childRow = new Dictionary<string, object>();
                childRow.Add("Status", "error");
                childRow.Add("StatusMsg", ex.Message.ToString());
                parentRow.Add(childRow);
                JSONString = jsSerializer.Serialize(parentRow);
            }
            return JSONString.Replace("u0026", "&");
        }

        /// <summary>
        /// Lists a business partner's wishlist products: after the session check it runs
        /// Product_Wishlist_Get_By_BusinessPartnerId, then for each product row copies a fixed set
        /// of columns and issues two more queries for images and COA files. A wishlist of N
        /// products therefore costs 2N+1 dataset calls after authentication.
        /// </summary>
        public string Visit_Detail_Product_Wishlist_Get_By_BusinessPartnerId(string requestData)
        {
            string JSONString = string.Empty;
            JavaScriptSerializer jsSerializer = new JavaScriptSerializer();
            List<Dictionary<string, object>> parentRow = new List<Dictionary<string, object>>();
            Dictionary<string, object> childRow;
            // ParentRow, with a capital P, is the outer envelope holding responseData; parentRow
            // collects the product dictionaries and is also where the catch block writes its error
            // entry.
            List<Dictionary<string, object>> ParentRow = new List<Dictionary<string, object>>();


            try
            {
                //convert the JSON String format into dataset object
                DataSet dataSet = Helper.convertJsonStringToDataSet(requestData);

                if (dataSet.Tables[0].Rows.Count > 0)
                {
                    DataTable reqTable = dataSet.Tables[0];

                    // Only EmployeeId and BusinessPartnerId are checked here; SessionId is still
                    // read below, and if that column is absent the DataRow indexer throws
                    // ArgumentException, which becomes the error reply.
                    if (!reqTable.Columns.Contains("EmployeeId")) { throw new Exception("EmployeeId Missing"); }
                    if (!reqTable.Columns.Contains("BusinessPartnerId")) { throw new Exception("BusinessPartnerId Missing"); }

                    string sBusinessPartnerId = Convert.ToString(reqTable.Rows[0]["BusinessPartnerId"]);
                    string sEmployeeId = Convert.ToString(reqTable.Rows[0]["EmployeeId"]);
                    string sSessionId = Convert.ToString(reqTable.Rows[0]["SessionId"]);

                    string[] paramList = new[] { "@EmployeeId" };
                    object[] paramVal = new object[] { sEmployeeId };
                    List<SqlParameter> sqlParams = new List<SqlParameter>();
                    sqlParams = SqlHelper.Set_SQL_Parameters(paramList, paramVal);
                    // Validate SessionId
                    object oSessionId = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", sqlParams.ToArray());
                    if (oSessionId != null)
                    {
                        string[] sArrSession = Convert.ToString(oSessionId).Split('|');
                        if (Helper.Generate_N_Validate_Session(sArrSession[0], sArrSession[1]) == sSessionId)
                        {
                            // This overload takes a bare object array without parameter names; the
                            // BusinessPartnerId goes in as the string read from the request.
                            DataSet dset = SqlHelper.ExecuteDataset(connString, "Product_Wishlist_Get_By_BusinessPartnerId", new object[] { sBusinessPartnerId });
                            // An empty result is treated as an error, 'No Records Found.', not as
                            // an empty list, so the client sees Status 'error' for an empty
                            // wishlist.
                            if (dset.Tables.Count > 0 && dset.Tables[0].Rows.Count > 0)
                            {
                                foreach (DataRow row in dset.Tables[0].Rows)
                                {
                                    childRow = new Dictionary<string, object>();
                                    // A column is copied only when its name matches one of the
                                    // names tested below; any other column the procedure returns
                                    // is dropped from the reply.
                                    foreach (DataColumn col in dset.Tables[0].Columns)
                                    {
                                        if (Convert.ToString(col.ColumnName) == "ProductId")
                                        {
                                            // ProductId keeps its database type in the reply;
                                            // Convert.ToInt64 on the next line requires it to be
                                            // numeric, so a NULL ProductId throws and the whole
                                            // reply becomes an error.
                                            childRow.Add(col.ColumnName, row[col]);
                                            // The Images key is added only when at least one image
                                            // row exists, so a product without images has no
                                            // Images key at all rather than an empty array.
                                            DataSet dsetImg = SqlHelper.ExecuteDataset(connString, "ProductImage_Get_By_ProductId", new object[] { Convert.ToInt64(row["ProductId"]) });
                                            if (dsetImg.Tables[0].Rows.Count > 0)
                                            {
                                                ArrayList imageList = new ArrayList();
                                                foreach (DataRow rowImg in dsetImg.Tables[0].Rows)
                                                {
                                                    // With a DomainName ending in '/', an image stored
                                                    // as 'a.jpg ' becomes DomainName +
                                                    // 'admin/media/product/a.jpg'; Trim strips the
                                                    // padding spaces, which the COA branch below does
                                                    // not do.
                                                    imageList.Add(sDomainName + "admin/media/product/" + Convert.ToString(rowImg["ProductImageName"]).Trim());
                                                }
                                                // ArrayList.ToArray yields an object array, which
                                                // the serializer writes as a JSON array of URL
                                                // strings.
                                                childRow.Add("Images", imageList.ToArray());
                                            }
                                            // Second per-product query; like the image query it
                                            // assumes the result has a first table and adds COA
                                            // only when rows exist.
                                            DataSet dsetCOA = SqlHelper.ExecuteDataset(connString, "Product_COA_Get_By_ProductId", new object[] { Convert.ToInt64(row["ProductId"]) });
                                            if (dsetCOA.Tables[0].Rows.Count > 0)
                                            {
                                                ArrayList coaList = new ArrayList();
                                                foreach (DataRow rowCOA in dsetCOA.Tables[0].Rows)
                                                {
                                                    // COA URLs use the same DomainName prefix with the
                                                    // 'admin/media/coa/' folder and the file name
                                                    // untrimmed.
                                                    coaList.Add(sDomainName + "admin/media/coa/" + Convert.ToString(rowCOA["COAFileName"]));
                                                }
                                                childRow.Add("COA", coaList.ToArray());
                                            }
                                        }
                                        if (Convert.ToString(col.ColumnName) == "ProductCode")
                                        {
                                            childRow.Add(col.ColumnName, Convert.ToString(row[col]));
                                        }
                                        if (Convert.ToString(col.ColumnName) == "ProductName")
                                        {
                                            // Double quotes in the product name are turned into
                                            // single quotes before serialization.
                                            childRow.Add(col.ColumnName, Convert.ToString(row[col]).Replace("\"", "'"));
                                        }
                                        if (Convert.ToString(col.ColumnName) == "ProductDescription")
                                        {
                                            childRow.Add(col.ColumnName, Convert.ToString(row[col]));
                                        }
                                        if (Convert.ToString(col.ColumnName) == "Pack")
                                        {
                                            childRow.Add(col.ColumnName, Convert.ToString(row[col]));
                                        }
                                        if (Convert.ToString(col.ColumnName) == "MRP")
                                        {
                                            childRow.Add(col.ColumnName, Convert.ToDouble(row[col]));
                                        }
                                        if (Convert.ToString(col.ColumnName) == "PTR")
                                        {
                                            childRow.Add(col.ColumnName, Convert.ToDouble(row[col]));
                                        }
                                        if (Convert.ToString(col.ColumnName) == "NetPrice")
                                        {
                                            childRow.Add(col.ColumnName, Convert.ToDouble(row[col]));
                                        }
                                        if (Convert.ToString(col.ColumnName) == "DiscountApplicable")
                                        {
                                            childRow.Add(col.ColumnName, Convert.ToDouble(row[col]));
                                        }
                                        if (Convert.ToString(col.ColumnName) == "VideoLink")
                                        {
                                            // VideoLink is passed through unconverted, so a NULL
                                            // stays DBNull here instead of becoming '' as the
                                            // string fields do.
                                            childRow.Add(col.ColumnName, (row[col]));
                                        }
                                        if (Convert.ToString(col.ColumnName) == "CategoryName")
                                        {
                                            childRow.Add(col.ColumnName, Convert.ToString(row[col]));
                                        }
                                        if (Convert.ToString(col.ColumnName) == "subCategoryName")
                                        {
                                            childRow.Add(col.ColumnName, Convert.ToString(row[col]));
                                        }
                                        if (Convert.ToString(col.ColumnName) == "BrandName")
                                        {
                                            childRow.Add(col.ColumnName, Convert.ToString(row[col]));
                                        }
                                        // GST is sent as text, unlike the price fields above which
                                        // are sent as numbers.
                                        if (Convert.ToString(col.ColumnName) == "GST")
                                        {
                                            childRow.Add(col.ColumnName, Convert.ToString(row[col]));
                                        }
                                        if (Convert.ToString(col.ColumnName) == "SchemeName")
                                        {
                                            childRow.Add(col.ColumnName, Convert.ToString(row[col]));
                                        }
                                        if (Convert.ToString(col.ColumnName) == "Quantity")
                                        {
                                            childRow.Add(col.ColumnName, Convert.ToString(row[col]));
                                        }
                                        if (Convert.ToString(col.ColumnName) == "FreeQuantity")
                                        {
                                            childRow.Add(col.ColumnName, Convert.ToString(row[col]));
                                        }
                                        // ValidDate expects text whose first 10 characters are
                                        // month/day/year separated by '/': Substring(0, 10) keeps
                                        // that part, split[0] is the month, split[1] the day and
                                        // split[2] the year. row[col].ToString() follows the
                                        // server's culture, so the parse only lines up when that
                                        // culture prints month first with '/'; a shorter or
                                        // differently ordered text throws and fails the whole
                                        // reply.
                                        if (Convert.ToString(col.ColumnName) == "ValidDate")
                                        {
                                            string DateValid = row[col].ToString();
                                            if (DateValid != "")
                                            {
                                                DateValid = DateValid.Substring(0, 10);
                                                string[] split = DateValid.Split('/');

                                                DateTime SchemeValidDate = new DateTime(Convert.ToInt32(split[2]), Convert.ToInt32(split[0]), Convert.ToInt32(split[1]));
                                                DateTime DateDT = DateTime.Today;

                                                // A scheme date on or after today's local server
                                                // date is returned as its 10-character text; an
                                                // expired one is returned as '', so the client sees
                                                // no validity date.
                                                if (SchemeValidDate >= DateDT)
                                                {
                                                    childRow.Add("ValidDate", DateValid);
                                                }
                                                else
                                                {
                                                    childRow.Add("ValidDate", Convert.ToString(""));
                                                }
                                            }
                                            else
                                            {
                                                // A NULL or empty ValidDate also gives '', the same
                                                // as an expired scheme.
                                                childRow.Add("ValidDate", Convert.ToString(""));
                                            }
                                        }
                                    }
                                    // Every product in the reply carries IsWishlist = true, since
                                    // all rows come from the wishlist query.
                                    childRow.Add("IsWishlist", true);
                                    parentRow.Add(childRow);
                                }

                                // Wraps the product list as responseData next to Status 'success'
                                // inside a one-element outer array.
                                Dictionary<string, object> childRowRow = new Dictionary<string, object>();
                                childRowRow.Add("responseData", parentRow);
                                childRowRow.Add("Status", "success");
                                ParentRow.Add(childRowRow);
                                JSONString = jsSerializer.Serialize(ParentRow);
                                JSONString = JSONString.Replace("\\u0026", "&");
                            }
                            else { throw new Exception("No Records Found."); }
                        }
                        else
                        {
                            throw new Exception("Invalid SessionId or SessionId is not valid.");
                        }
                    }
                    else { throw new Exception("Invalid SessionId or EmployeeId."); }
                }
                else
                {
                    throw new Exception(requestData);
                }
            }
            catch (Exception ex)
            {
                childRow = new Dictionary<string, object>();
                childRow.Add("Status", "error");
                childRow.Add("StatusMsg", ex.Message.ToString());
                parentRow.Add(childRow);
                JSONString = jsSerializer.Serialize(parentRow);
            }
            // After the '&' replacement, 'u0027' is turned into an apostrophe and every 'amp;' is
            // removed, so an '&amp;' coming from the data reaches the client as '&'.
            return JSONString.Replace("u0026", "&").Replace("u0027", "'").Replace("amp;", "");
        }

        /// <summary>
        /// Removes one product from a business partner's wishlist through Product_Wishlist_Delete,
        /// keyed by BusinessPartnerId and ProductId; no tour plan detail is involved.
        /// </summary>
        public string Visit_Detail_Product_Wishlist_Delete(string requestData)
        {
            string JSONString = string.Empty;
            JavaScriptSerializer jsSerializer = new JavaScriptSerializer();
            List<Dictionary<string, object>> parentRow = new List<Dictionary<string, object>>();
            Dictionary<string, object> childRow;

            try
            {
                //convert the JSON String format into dataset object
                DataSet dataSet = Helper.convertJsonStringToDataSet(requestData);

                if (dataSet.Tables[0].Rows.Count > 0)
                {
                    DataTable reqTable = dataSet.Tables[0];

                    if (!reqTable.Columns.Contains("EmployeeId")) { throw new Exception("EmployeeId Missing"); }
                    if (!reqTable.Columns.Contains("SessionID")) { throw new Exception("SessionId Missing"); }
                    if (!reqTable.Columns.Contains("DeviceID")) { throw new Exception("DeviceID Missing"); }
                    // ProductId and BusinessPartnerId are both required because together they
                    // identify the wishlist entry to remove.
                    if (!reqTable.Columns.Contains("ProductId")) { throw new Exception("ProductId Missing"); }
                    if (!reqTable.Columns.Contains("BusinessPartnerId")) { throw new Exception("BusinessPartnerId Missing"); }

                    string sEmployeeId = Convert.ToString(reqTable.Rows[0]["EmployeeId"]);
                    string sSessionId = Convert.ToString(reqTable.Rows[0]["SessionId"]);
                    string sProductId = Convert.ToString(reqTable.Rows[0]["ProductId"]);
                    string sBusinessPartnerId = Convert.ToString(reqTable.Rows[0]["BusinessPartnerId"]);

                    string[] paramList = new[] { "@EmployeeId" };
                    object[] paramVal = new object[] { sEmployeeId };
                    List<SqlParameter> sqlParams = new List<SqlParameter>();
                    sqlParams = SqlHelper.Set_SQL_Parameters(paramList, paramVal);
                    // Validate SessionId
                    object oSessionId = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", sqlParams.ToArray());
                    if (oSessionId != null)
                    {
                        string[] sArrSession = Convert.ToString(oSessionId).Split('|');
                        if (Helper.Generate_N_Validate_Session(sArrSession[0], sArrSession[1]) == sSessionId)
                        {
                            // EmployeeId takes part only in the session check; the delete
                            // procedure itself receives just the partner and the product.
                            string[] paramList1 = new[] { "@BusinessPartnerId", "@ProductId" };
                            object[] paramVal1 = new object[] { sBusinessPartnerId, sProductId };
                            sqlParams = new List<SqlParameter>();
                            sqlParams = SqlHelper.Set_SQL_Parameters(paramList1, paramVal1);

                            // Success is reported whether or not a row matched, since the scalar
                            // result is not inspected.
                            SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Product_Wishlist_Delete", sqlParams.ToArray());

                            childRow = new Dictionary<string, object>();
                            childRow.Add("Status", "success");
                            childRow.Add("StatusMsg", "success");
                            parentRow.Add(childRow);
                            JSONString = jsSerializer.Serialize(parentRow);
                        }
                        else
                        {
                            throw new Exception("Invalid SessionId or SessionId is not valid.");
                        }
                    }
                    else { throw new Exception("Invalid SessionId or SessionId is not valid."); }
                }
                else
                {
                    throw new Exception(requestData);
                }
            }
            catch (Exception ex)
            {
                childRow = new Dictionary<string, object>();
                childRow.Add("Status", "error");
                childRow.Add("StatusMsg", ex.Message.ToString());
                parentRow.Add(childRow);
                JSONString = jsSerializer.Serialize(parentRow);
            }
            return JSONString.Replace("u0026", "&");
        }

        /// <summary>
        /// Records whom the employee met during a tour plan visit, a person name and a flag for
        /// meeting the owner, through Visit_Detail_Meeting_With_Save.
        /// </summary>
        public string Visit_Detail_Meeting_With_Save(string requestData)
        {
            string JSONString = string.Empty;
            JavaScriptSerializer jsSerializer = new JavaScriptSerializer();
            List<Dictionary<string, object>> parentRow = new List<Dictionary<string, object>>();
            Dictionary<string, object> childRow;

            try
            {
                //convert the JSON String format into dataset object
                DataSet dataSet = Helper.convertJsonStringToDataSet(requestData);

                if (dataSet.Tables[0].Rows.Count > 0)
                {
                    DataTable reqTable = dataSet.Tables[0];

                    if (!reqTable.Columns.Contains("EmployeeId")) { throw new Exception("EmployeeId Missing"); }
                    if (!reqTable.Columns.Contains("SessionID")) { throw new Exception("SessionId Missing"); }
                    if (!reqTable.Columns.Contains("DeviceID")) { throw new Exception("DeviceID Missing"); }
                    if (!reqTable.Columns.Contains("TourPlanDetailId")) { throw new Exception("TourPlanDetailId Missing"); }
                    if (!reqTable.Columns.Contains("IsMeetingWithOwner")) { throw new Exception("IsMeetingWithOwner Missing"); }
                    if (!reqTable.Columns.Contains("VisitMeetingPersonName")) { throw new Exception("VisitMeetingPersonName Missing"); }

                    string sEmployeeId = Convert.ToString(reqTable.Rows[0]["EmployeeId"]);
                    string sSessionId = Convert.ToString(reqTable.Rows[0]["SessionId"]);
                    string sTourPlanDetailId = Convert.ToString(reqTable.Rows[0]["TourPlanDetailId"]);
                    string sIsMeetingWithOwner = Convert.ToString(reqTable.Rows[0]["IsMeetingWithOwner"]);
                    string sVisitMeetingPersonName = Convert.ToString(reqTable.Rows[0]["VisitMeetingPersonName"]);

                    string[] paramList = new[] { "@EmployeeId" };
                    object[] paramVal = new object[] { sEmployeeId };
                    List<SqlParameter> sqlParams = new List<SqlParameter>();
                    sqlParams = SqlHelper.Set_SQL_Parameters(paramList, paramVal);
                    // Validate SessionId
                    object oSessionId = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", sqlParams.ToArray());
                    if (oSessionId != null)
                    {
                        string[] sArrSession = Convert.ToString(oSessionId).Split('|');
                        if (Helper.Generate_N_Validate_Session(sArrSession[0], sArrSession[1]) == sSessionId)
                        {
                            // Only the exact lowercase text 'true' sets the flag; 'True', '1' or
                            // 'yes' all give false.
                            bool isMeetingWithOwner = (sIsMeetingWithOwner == "true") ? true : false;
                            string[] paramList1 = new[] { "@VisitMeetingPersonName", "@IsMeetingWithOwner", "@TourPlanDetailId" };
                            // The flag is passed as a bool, while the name and tour plan detail id
                            // stay as strings.
                            object[] paramVal1 = new object[] { sVisitMeetingPersonName, isMeetingWithOwner, sTourPlanDetailId };
                            sqlParams = new List<SqlParameter>();
                            sqlParams = SqlHelper.Set_SQL_Parameters(paramList1, paramVal1);

                            SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Visit_Detail_Meeting_With_Save", sqlParams.ToArray());

                            childRow = new Dictionary<string, object>();
                            childRow.Add("Status", "success");
                            childRow.Add("StatusMsg", "success");
                            parentRow.Add(childRow);
                            JSONString = jsSerializer.Serialize(parentRow);
                        }
                        else
                        {
                            throw new Exception("Invalid SessionId or SessionId is not valid.");
                        }
                    }
                    else { throw new Exception("Invalid SessionId or SessionId is not valid."); }
                }
                else
                {
                    throw new Exception(requestData);
                }
            }
            catch (Exception ex)
            {
                childRow = new Dictionary<string, object>();
                childRow.Add("Status", "error");
                childRow.Add("StatusMsg", ex.Message.ToString());
                parentRow.Add(childRow);
                JSONString = jsSerializer.Serialize(parentRow);
            }
            return JSONString.Replace("u0026", "&");
        }

        /// <summary>
        /// Returns stockist rows for the employee given as BMEmployeeId by calling
        /// StockistMaster_Get_4_App_HQs; the calling EmployeeId is used only for the session check.
        /// </summary>
        public string Master_Stockist_Of_BM_By_Parent(string requestData)
        {
            string JSONString = string.Empty;
            JavaScriptSerializer jsSerializer = new JavaScriptSerializer();
            List<Dictionary<string, object>> parentRow = new List<Dictionary<string, object>>();
            Dictionary<string, object> childRow;
            List<Dictionary<string, object>> ParentRow = new List<Dictionary<string, object>>();

            try
            {
                //convert the JSON String format into dataset object
                DataSet dataSet = Helper.convertJsonStringToDataSet(requestData);

                if (dataSet.Tables[0].Rows.Count > 0)
                {
                    DataTable reqTable = dataSet.Tables[0];

                    if (!reqTable.Columns.Contains("EmployeeId")) { throw new Exception("EmployeeId Missing"); }
                    if (!reqTable.Columns.Contains("SessionID")) { throw new Exception("SessionId Missing"); }
                    if (!reqTable.Columns.Contains("DeviceID")) { throw new Exception("DeviceID Missing"); }
                    // BMEmployeeId must be numeric text: Convert.ToInt64 further down throws
                    // FormatException otherwise, and that becomes the error reply.
                    if (!reqTable.Columns.Contains("BMEmployeeId")) { throw new Exception("BMEmployeeId Missing"); }

                    string sEmployeeId = Convert.ToString(reqTable.Rows[0]["EmployeeId"]);
                    string sSessionId = Convert.ToString(reqTable.Rows[0]["SessionId"]);
                    string sBMEmployeeId = Convert.ToString(reqTable.Rows[0]["BMEmployeeId"]);

                    string[] paramList = new[] { "@EmployeeId" };
                    object[] paramVal = new object[] { sEmployeeId };
                    List<SqlParameter> sqlParams = new List<SqlParameter>();
                    sqlParams = SqlHelper.Set_SQL_Parameters(paramList, paramVal);
                    // Validate SessionId
                    object oSessionId = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", sqlParams.ToArray());
                    if (oSessionId != null)
                    {
                        string[] sArrSession = Convert.ToString(oSessionId).Split('|');
                        if (Helper.Generate_N_Validate_Session(sArrSession[0], sArrSession[1]) == sSessionId)
                        {
                            // The first value is the constant 0 and the second the employee id as
                            // a long, passed in this order without parameter names.
                            DataSet dset = SqlHelper.ExecuteDataset(connString, "StockistMaster_Get_4_App_HQs", new object[] { 0, Convert.ToInt64(sBMEmployeeId) });
                            if (dset.Tables.Count > 0 && dset.Tables[0].Rows.Count > 0)
                            {
                                foreach (DataRow row in dset.Tables[0].Rows)
                                {
                                    childRow = new Dictionary<string, object>();
                                    // Every column of the result is copied, unlike the wishlist
                                    // read with its fixed list, so a column added to the
                                    // procedure's result appears in the reply as well.
                                    foreach (DataColumn col in dset.Tables[0].Columns)
                                    {
                                        if (Convert.ToString(col.ColumnName) == "CreatedDateTime")
                                        {
                                            // CreatedDateTime is rewritten as day, month,
                                            // four-digit year, e.g. the fifth day of the third
                                            // month becomes '05/03/' plus the year; the '/' in the
                                            // format string is replaced by the current culture's
                                            // date separator.
                                            childRow.Add(col.ColumnName, Convert.ToDateTime(row[col]).ToString("dd/MM/yyyy"));
                                        }
                                        else if (Convert.ToString(col.ColumnName) == "Address1" || Convert.ToString(col.ColumnName) == "Address2" || Convert.ToString(col.ColumnName) == "Address3")
                                        {
                                            // Address fields go through Convert.ToString, so a
                                            // NULL address becomes '' in the reply.
                                            childRow.Add(col.ColumnName, Convert.ToString(row[col]));
                                        }
                                        else
                                        {
                                            // Any other column keeps its database value and type
                                            // as read.
                                            childRow.Add(col.ColumnName, (row[col]));
                                        }

                                    }
                                    parentRow.Add(childRow);
                                }

                                Dictionary<string, object> childRowRow = new Dictionary<string, object>();
                                childRowRow.Add("responseData", parentRow);
                                childRowRow.Add("Status", "success");
                                ParentRow.Add(childRowRow);
                                JSONString = jsSerializer.Serialize(ParentRow);
                                JSONString = JSONString.Replace("\\u0026", "&");

                            }
                            else
                            { throw new Exception("No Records Found."); }
                        }
                        else
                        {
                            throw new Exception("Invalid SessionId or SessionId is not valid.");
                        }
                    }
                    else { throw new Exception("Invalid SessionId or EmployeeId."); }
                }
                else
                {
                    throw new Exception(requestData);
                }
            }
            catch (Exception ex)
            {
                childRow = new Dictionary<string, object>();
                childRow.Add("Status", "error");
                childRow.Add("StatusMsg", ex.Message.ToString());
                parentRow.Add(childRow);
                JSONString = jsSerializer.Serialize(parentRow);
            }
            return JSONString.Replace("u0026", "&");
        }


        /// <summary>
        /// Builds a per-day activity summary for the employee from
        /// TourVisitEmployeeBusinessPartnerCount_10Days. For each returned day it reports partner
        /// totals and visits, order count and value, and an attendance code chosen in this order:
        /// Sunday 'WO', holiday 'H', other field work 'P', then a database attendance count giving
        /// 'P' or 'A'.
        /// </summary>
        public string Get_10_Days_TourVisit_Statistics(string requestData)
        {
            string JSONString = string.Empty;
            JavaScriptSerializer jsSerializer = new JavaScriptSerializer();
            List<Dictionary<string, object>> parentRow = new List<Dictionary<string, object>>();
            Dictionary<string, object> childRow;
            List<Dictionary<string, object>> ParentRow = new List<Dictionary<string, object>>();

            try
            {
                //convert the JSON String format into dataset object
                DataSet dataSet = Helper.convertJsonStringToDataSet(requestData);

                if (dataSet.Tables[0].Rows.Count > 0)
                {
                    DataTable reqTable = dataSet.Tables[0];

                    if (!reqTable.Columns.Contains("EmployeeId")) { throw new Exception("EmployeeId Missing"); }
                    if (!reqTable.Columns.Contains("SessionID")) { throw new Exception("SessionId Missing"); }
                    if (!reqTable.Columns.Contains("DeviceID")) { throw new Exception("DeviceID Missing"); }

                    string sEmployeeId = Convert.ToString(reqTable.Rows[0]["EmployeeId"]);
                    string sSessionId = Convert.ToString(reqTable.Rows[0]["SessionId"]);

                    string[] paramList = new[] { "@EmployeeId" };
                    object[] paramVal = new object[] { sEmployeeId };
                    List<SqlParameter> sqlParams = new List<SqlParameter>();
                    sqlParams = SqlHelper.Set_SQL_Parameters(paramList, paramVal);
                    // Validate SessionId
                    object oSessionId = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", sqlParams.ToArray());
                    if (oSessionId != null)
                    {
                        string[] sArrSession = Convert.ToString(oSessionId).Split('|');
                        if (Helper.Generate_N_Validate_Session(sArrSession[0], sArrSession[1]) == sSessionId)
                        {
                            string[] paramList1 = new[] { "@EmployeeId" };
                            // Here EmployeeId is sent as a long, so a non-numeric id throws
                            // FormatException and ends as an error reply.
                            object[] paramVal1 = new object[] { Convert.ToInt64(sEmployeeId) };
                            sqlParams = new List<SqlParameter>();
                            sqlParams = SqlHelper.Set_SQL_Parameters(paramList1, paramVal1);

                            DataSet dsetCalendar = SqlHelper.ExecuteDataset(connString, System.Data.CommandType.StoredProcedure, "TourVisitEmployeeBusinessPartnerCount_10Days", sqlParams.ToArray());
                            // A missing or empty calendar result ends in 'No Records Found.'
                            // through the catch block.
                            if (dsetCalendar.Tables.Count > 0 && dsetCalendar.Tables[0].Rows.Count > 0)
                            {
                                DataSet ds = SqlHelper.ExecuteDataset(connString, "EmployeeLeave_Details_Get_By_EmployeeId", new object[] { Convert.ToInt64(sEmployeeId) });

                                // Holidays are loaded once for the employee before the day loop,
                                // so each day's holiday test is an in-memory search rather than a
                                // query.
                                List<HolidayDetails> listHoliday = new List<HolidayDetails>();
                                DataTableReader sdrHoliD = SqlHelper.ExecuteReader(connString, "Get_Holiday_Details_StateWise_By_EmployeeID", new object[] { Convert.ToInt64(sEmployeeId) });
                                while (sdrHoliD.Read())
                                {
                                    HolidayDetails objHoliD = new HolidayDetails();
                                    objHoliD.HolidayName = Convert.ToString(sdrHoliD["HolidayName"]);
                                    objHoliD.HolidayDate = Convert.ToDateTime(sdrHoliD["HolidayDate"]);
                                    // StateId and EmployeeId must be numeric text: a NULL becomes
                                    // '' through Convert.ToString, which Convert.ToInt32 rejects,
                                    // ending the request with an error reply.
                                    objHoliD.StateId = Convert.ToInt32(Convert.ToString(sdrHoliD["StateId"]));
                                    objHoliD.EmployeeId = Convert.ToInt32(Convert.ToString(sdrHoliD["EmployeeId"]));
                                    listHoliday.Add(objHoliD);
                                }
                                // The reader is closed before the day loop, which runs further
                                // queries of its own.
                                sdrHoliD.Close();
                                foreach (DataRow row in dsetCalendar.Tables[0].Rows)
                                {
                                    // Rows for month 2 with a day above 29 in the year named in
                                    // this condition are skipped, because new DateTime below would
                                    // throw for such a day.
                                    if (!(Convert.ToInt16(row["iMonth"]) == 2 && Convert.ToInt16(row["iYear"]) == 2020 && Convert.ToInt16(row["iday"]) > 29))
                                    {
                                        // Days of 0 or less are skipped, since DateTime requires a
                                        // day from 1 up to the length of the month.
                                        if (Convert.ToInt16(row["iday"]) > 0)
                                        {
                                            childRow = new Dictionary<string, object>();
                                            // All figures are sent as strings; the DataRow indexer
                                            // matches column names ignoring case, so 'Rownumber'
                                            // and 'iday' find their columns.
                                            childRow.Add("RowNumber", row["Rownumber"].ToString());
                                            childRow.Add("TotalBP", row["TotalBP"].ToString());
                                            childRow.Add("VisitBP", row["VisitBP"].ToString());
                                            childRow.Add("sDay", row["iDay"].ToString());
                                            childRow.Add("sMonth", row["iMonth"].ToString());
                                            childRow.Add("sYear", row["iYear"].ToString());
                                            childRow.Add("EmployeeId", row["EmployeeId"].ToString());
                                            int iDay = Convert.ToInt32(row["iDay"].ToString());
                                            int iMonth = Convert.ToInt32(row["iMonth"].ToString());
                                            int iYear = Convert.ToInt32(row["iYear"].ToString());
                                            // Matches holidays on day, month and year only, so the
                                            // time part of HolidayDate plays no role;
                                            // Convert.ToDateTime on a DateTime returns it
                                            // unchanged.
                                            var result = listHoliday.Where(e => (Convert.ToDateTime(e.HolidayDate).Day == iDay && Convert.ToDateTime(e.HolidayDate).Month == iMonth && Convert.ToDateTime(e.HolidayDate).Year == iYear));
                                            // Built from the row's numbers only to find the
                                            // weekday; an invalid combination throws and fails the
                                            // whole reply.
                                            DateTime postingDate = new DateTime(iYear, iMonth, iDay);
                                            // 'ddd' gives the current culture's short day name, so
                                            // this test matches Sunday only when that culture
                                            // shortens it to 'Sun'. A Sunday that is also a
                                            // holiday is reported as 'WO', since this test comes
                                            // first.
                                            if (postingDate.ToString("ddd") == "Sun")
                                            {
                                                childRow.Add("Attendance", "WO");
                                            }
                                            else if (result.ToList().Count > 0) // holiday
                                            {
                                                childRow.Add("Attendance", "H");
                                            }
                                            else if (hasEmployeeSelectTourPlan4OtherFieldWork(iDay, iMonth, iYear, Convert.ToInt64(sEmployeeId)))
                                            {
                                                // Field work recorded in the tour plan counts as
                                                // present without consulting the attendance
                                                // procedure.
                                                childRow.Add("Attendance", "P");
                                            }
                                            else
                                            {
                                                object oAttendanceCnt = null;
                                                // Last resort: the attendance figure for that day,
                                                // with day, month, year and the employee id as text
                                                // passed in order without names.
                                                oAttendanceCnt = SqlHelper.ExecuteScalar(connString, "BM_Reports_Attendance_Statistics", new object[] { iDay, iMonth, iYear, sEmployeeId });
                                                // DBNull or null gives 'A', a number above 0 gives
                                                // 'P' and 0 or less 'A'; e.g. a scalar of 3 yields
                                                // 'P'. Text that is not an Int16 throws and fails
                                                // the whole reply.
                                                childRow.Add("Attendance", Convert.ToString(oAttendanceCnt == DBNull.Value ? "A" : oAttendanceCnt == null ? "A" : Convert.ToInt16(oAttendanceCnt.ToString()) > 0 ? "P" : "A"));
                                            }
                                            // Empty or NULL order figures default to the text '0',
                                            // so the client always gets a value.
                                            childRow.Add("OrderCnt", string.IsNullOrEmpty(Convert.ToString(row["OrderCnt"])) ? "0" : Convert.ToString(row["OrderCnt"]));
                                            childRow.Add("OrderValue", string.IsNullOrEmpty(Convert.ToString(row["OrderValue"])) ? "0" : Convert.ToString(row["OrderValue"]));
                                            parentRow.Add(childRow);
                                        }
                                    }
                                }
                                // parentRow can still be empty here when every row was filtered
                                // out above; that case gets a Status 'error' entry built directly
                                // instead of going through the catch block.
                                if (parentRow.Count > 0)
                                {
                                    Dictionary<string, object> childRowRow = new Dictionary<string, object>();
                                    childRowRow.Add("responseData", parentRow);
                                    childRowRow.Add("Status", "success");
                                    ParentRow.Add(childRowRow);
                                    JSONString = jsSerializer.Serialize(ParentRow);
                                    // Replaces the escaped &, < and > that JavaScriptSerializer
                                    // writes with the literal characters.
                                    JSONString = JSONString.Replace("\\u0026", "&").Replace("\\u003c", "<").Replace("\\u003e", ">");
                                }
                                else
                                {
                                    Dictionary<string, object> childRowRow = new Dictionary<string, object>();
                                    childRowRow.Add("Status", "error");
                                    childRowRow.Add("StatusMsg", "No Recored Found.");
                                    ParentRow.Add(childRowRow);
                                    JSONString = jsSerializer.Serialize(ParentRow);
                                    JSONString = JSONString.Replace("\\u0026", "&").Replace("\\u003c", "<").Replace("\\u003e", ">");
                                }
                            }
                            else { throw new Exception("No Records Found."); }
                        }
                        else
                        {
                            throw new Exception("Invalid SessionId or SessionId is not valid.");
                        }
                    }
                    else { throw new Exception("Invalid SessionId or SessionId is not valid."); }
                }
                else
                {
                    throw new Exception(requestData);
                }
            }
            catch (Exception ex)
            {
                childRow = new Dictionary<string, object>();
                childRow.Add("Status", "error");
                childRow.Add("StatusMsg", ex.Message.ToString());
                parentRow.Add(childRow);
                JSONString = jsSerializer.Serialize(parentRow);
            }
            return JSONString.Replace("u0026", "&");
        }
        #region hasEmployeeSelectTourPlan4OtherFieldWork
        /// <summary>
        /// Called by Get_10_Days_TourVisit_Statistics for each day that is neither a Sunday nor a
        /// holiday. It returns true when
        /// TourPlan_Get_4_OtherFieldWork_By_TPD_EmployeeId_4_Attendence gives, for that day, month,
        /// year and employee, a scalar that parses to a number above 0.
        /// </summary>
        protected bool hasEmployeeSelectTourPlan4OtherFieldWork(int tourPlanDay, int tourPlanMonth, int tourPlanYear, long EmployeeId)
        {
            // The initial false is always replaced by the scalar below; it only gives the variable
            // a starting value.
            object oFlag = false;

            List<SqlParameter> sqlParams = new List<SqlParameter>();
            string[] paramList1 = new[] { "@TourPlanDay", "@TourPlanMonth", "@TourPlanYear", "@EmployeeId" };
            object[] paramVal1 = new object[] { tourPlanDay, tourPlanMonth, tourPlanYear, EmployeeId };
            sqlParams = new List<SqlParameter>();
            sqlParams = SqlHelper.Set_SQL_Parameters(paramList1, paramVal1);
            oFlag = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "TourPlan_Get_4_OtherFieldWork_By_TPD_EmployeeId_4_Attendence", sqlParams.ToArray());
            // DBNull and null are tested before ToString, so 'no row' reads as false; e.g. a
            // scalar of 2 gives true and 0 gives false. A scalar that is not an Int16 throws
            // FormatException into the caller's catch block.
            return (oFlag != DBNull.Value && oFlag != null && Convert.ToInt16(oFlag.ToString()) > 0) ? true : false;
        }
        #endregion
        /// <summary>
        /// Holds one row from Get_Holiday_Details_StateWise_By_EmployeeID for the statistics
        /// method; only HolidayDate takes part in matching days.
        /// </summary>
        public class HolidayDetails
        {
            public string HolidayName { get; set; }
            public DateTime HolidayDate { get; set; }
            public int EmployeeId { get; set; }
            public int StateId { get; set; }
        }

    }
}
