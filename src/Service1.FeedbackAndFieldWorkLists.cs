/*
 * Saves a feedback entry with an optional image and returns lookup lists (travel types, other
 * field-work types, areas, tour-plan business partners and territory breakup pairs) to a client
 * that sends JSON text. Each public method parses requestData into a DataSet, requires certain
 * columns in its first table and reads row 0. It then looks up the employee with
 * Login_Get_By_EmployeeId_4_App_Authentication and compares the token rebuilt by
 * Helper.Generate_N_Validate_Session with the SessionId sent. Only after that check does it run
 * its own procedure and map rows into dictionaries. Exceptions, including the validation ones
 * thrown on purpose, are caught and returned as a JSON array holding one Status "error" object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.Web;
using System.Web.Configuration;
using System.Web.Hosting;
using System.Web.Script.Serialization;
using System.Data.SqlClient;
using System.Data;
using Newtonsoft.Json;
using System.Device.Location;
using System.Web.Security;
using System.Web.Management;

// NOTE: You can use the "Rename" command on the "Refactor" menu to change the class name "Service1" in both code and config file together.
namespace SynoLia
{
    // NOTE: You can use the "Rename" command on the "Refactor" menu to change the interface name "IService1" in both code and config file together.
    public partial class Service1 : IService1
    {

        #region Feedback
        /// <summary>
        /// Stores one feedback entry for an authenticated employee and returns a one-element JSON
        /// array with a status object. When an image is sent as Base64 text, it is written to disk
        /// before the database row is saved. If the save then fails or throws, the file stays on
        /// disk.
        /// </summary>
        public string FeedBack_Details_Save(string requestData)
        {
            string responseData = "";

            // One serializer produces every response of this method, on success and on error
            // alike.
            JavaScriptSerializer jSearializer = new JavaScriptSerializer();
            // row collects the single status object, so the client always receives an array with
            // one element.
            List<Dictionary<string, object>> row = new
           List<Dictionary<string, object>>();
            List<Dictionary<string, object>> TableRow = new
            List<Dictionary<string, object>>();

            try
            {
                // The raw request text is written to imagestring/Feedback_request.txt under the
                // application root on every call, replacing the previous content. A failure to
                // write, such as a missing folder or no permission, throws here. The call then
                // ends with an error response before any parsing.
                System.IO.File.WriteAllText(System.IO.Path.Combine(System.Web.Hosting.HostingEnvironment.ApplicationPhysicalPath, "imagestring/Feedback_request.txt"), requestData);
                // Only the first table and its first row are read. Any further rows in the request
                // are ignored.
                DataSet jData = Helper.convertJsonStringToDataSet(requestData);
                if (jData.Tables[0].Rows.Count > 0)
                {
                    DataTable requestDt = jData.Tables[0];

                    // Each check only requires the column to exist, so an empty value still
                    // passes. An empty FeedBackImage is therefore accepted and means no image.
                    if (!requestDt.Columns.Contains("EmployeeId"))
                    {
                        throw new Exception("EmployeeId Missing");
                    }
                    if (!requestDt.Columns.Contains("SessionId"))
                    {
                        throw new Exception("SessionId Missing");
                    }
                    if (!requestDt.Columns.Contains("Description"))
                    {
                        throw new Exception("Description Missing");
                    }
                    if (!requestDt.Columns.Contains("Description"))
                    {
                        throw new Exception("Description Missing");
                    }
                    if (!requestDt.Columns.Contains("Subject"))
                    {
                        throw new Exception("Subject Missing");
                    }
                    if (!requestDt.Columns.Contains("FeedBackImage"))
                    {
                        throw new Exception("FeedBackImage Missing");
                    }


                    // Convert.ToString turns a null or DBNull cell into an empty string, so
                    // missing values reach the procedures as empty strings rather than null.
                    string EmployeeId = Convert.ToString(requestDt.Rows[0]["EmployeeId"]);
                    string SessionId = Convert.ToString(requestDt.Rows[0]["SessionId"]);
                    string Description = Convert.ToString(requestDt.Rows[0]["Description"]);
                    string FeedBackImage = Convert.ToString(requestDt.Rows[0]["FeedBackImage"]);
                    string Subject = Convert.ToString(requestDt.Rows[0]["Subject"]);
                    string[] paramName = { "@EmployeeId" };
                    object[] paramValue = { EmployeeId };
                    List<SqlParameter> param = new List<SqlParameter>();
                    param = SqlHelper.Set_SQL_Parameters(paramName, paramValue);
                    // The login lookup returns a single value. Null means no matching employee and
                    // leads to the "Invalid SessionId or EmployeeId." error below.
                    object oUser = SqlHelper.ExecuteScalar(connString,
                        CommandType.StoredProcedure,
                        "Login_Get_By_EmployeeId_4_App_Authentication", param.ToArray());
                    if (oUser != null)
                    {
                        // The stored value is split on '|' into two parts. A value with no '|'
                        // makes userInfo[1] throw IndexOutOfRangeException, which the catch turns
                        // into an error response.
                        string[] userInfo = Convert.ToString(oUser).Split('|');
                        // The token is recomputed from the two stored parts and compared with the
                        // SessionId sent using ordinal string equality. Any difference, including
                        // case or surrounding whitespace, is rejected.
                        if (Helper.Generate_N_Validate_Session(userInfo[0], userInfo[1]) == SessionId)
                        {

                            string imagePath = "";
                            // Whitespace-only image text counts as no image, which leaves
                            // imagePath empty so an empty ImageName is saved.
                            if (FeedBackImage.Trim().Length > 0)
                            {
                                // Invalid Base64 throws FormatException here, before any file is
                                // written.
                                byte[] imageData = Convert.FromBase64String(FeedBackImage);
                                // The file name joins the current local time as day, month, year,
                                // hour, minute and second (14 digits) with a 32-character hex
                                // GUID. Two uploads in the same second still get distinct names.
                                // The .jpg extension is fixed whatever the bytes contain.
                                imagePath = DateTime.Now.ToString("ddMMyyyyHHmmss") + "_" + Guid.NewGuid().ToString("N") + ".jpg";
                                // Files go to feedback-image under the application root. That
                                // folder must already exist, because WriteAllBytes does not create
                                // directories.
                                System.IO.File.WriteAllBytes(System.IO.Path.Combine(System.Web.Hosting.HostingEnvironment.ApplicationPhysicalPath, "feedback-image/" + imagePath), imageData);
                                // The value stored in the database is the prefix held in
                                // sProfileDomainName followed by the relative path, not the disk
                                // path.
                                imagePath = sProfileDomainName + "feedback-image/" + imagePath;
                            }

                            // ImageName receives the prefixed path or an empty string. Subject and
                            // Description pass through as text and are empty if sent empty.
                            string[] paramName5 = { "@EmployeeId", "@Subject", "@Description", "@ImageName" };
                            object[] paramValue5 = { EmployeeId, Subject, Description, imagePath };
                            param = new List<SqlParameter>();
                            param = SqlHelper.Set_SQL_Parameters(paramName5, paramValue5);
                            // The procedure's scalar result must convert to a number above zero to
                            // count as saved. Null converts to 0 and takes the else branch. DBNull
                            // or non-numeric text makes Convert.ToInt64 throw, which is reported
                            // through the catch.
                            if (Convert.ToInt64(SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "FeedBack_Details_Save", param.ToArray())) > 0)
                            {
                                Dictionary<string, object> row2;
                                row2 = new Dictionary<string, object>();
                                // Success is reported only after the save procedure confirms, and
                                // its message text is fixed.
                                row2.Add("Status", "success");
                                row2.Add("StatusMsg", "Feedback successfully submitted");
                                row.Add(row2);
                                responseData = jSearializer.Serialize(row);
                            }
                            else
                            {                               
                                Dictionary<string, object> row3;
                                row3 = new Dictionary<string, object>();
                                // This branch reports "Error" with a capital E, while the catch
                                // reports "error". A client comparing Status case-sensitively sees
                                // two different values for failure.
                                row3.Add("Status", "Error");
                                row3.Add("StatusMsg", "Unable to save your Feedback. Please try again later, or contact administrator");
                                row.Add(row3);
                                responseData = jSearializer.Serialize(row);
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
                    // An empty first table is reported by throwing the raw request text, so the
                    // error StatusMsg echoes the request back to the client.
                    throw new Exception(requestData);
                }
            }
            catch (Exception ex)
            {
                // Any failure, from the column checks to file and database errors, ends here and
                // yields a one-element array with Status "error" and the exception message.
                Dictionary<string, object> row4;
                row4 = new Dictionary<string, object>();
                row4.Add("Status", "error");
                row4.Add("StatusMsg", ex.Message.ToString());
                row.Add(row4);
                responseData = jSearializer.Serialize(row);
            }
            return responseData;
        }
        #endregion

        #region TravelType

        /// <summary>
        /// Returns travel types for an authenticated employee, filtered by TravelTypeId. Success
        /// has the shape [{"responseData":[...],"Status":"success"}]. Errors come back as a bare
        /// one-element array of a status object, so clients must check Status before reading
        /// responseData.
        /// </summary>
        public string TravelType_Get(string requestData)
        {
            string responseData = "";
            JavaScriptSerializer jSearializer = new JavaScriptSerializer();
            List<Dictionary<string, object>> row = new
           List<Dictionary<string, object>>();
            Dictionary<string, object> row2;
            List<Dictionary<string, object>> row_parent = new
           List<Dictionary<string, object>>();

            try
            {
                DataSet jData = Helper.convertJsonStringToDataSet(requestData);
                if (jData.Tables[0].Rows.Count > 0)
                {
                    DataTable requestDt = jData.Tables[0];

                    if (!requestDt.Columns.Contains("EmployeeId"))
                    {
                        throw new Exception("EmployeeId Missing");
                    }
                    // The check looks for SessionID while the value is read below as "SessionId".
                    // Both resolve to the same column because DataTable column lookup by name
                    // falls back to a case-insensitive match.
                    if (!requestDt.Columns.Contains("SessionID"))
                    {
                        throw new Exception("SessionId Missing");
                    }
                    if (!requestDt.Columns.Contains("DeviceID"))
                    {
                        throw new Exception("DeviceID Missing");
                    }
                    if (!requestDt.Columns.Contains("TravelTypeId"))
                    {
                        throw new Exception("TravelTypeId Missing");
                    }


                    string EmployeeId = Convert.ToString(requestDt.Rows[0]["EmployeeId"]);
                    string SessionId = Convert.ToString(requestDt.Rows[0]["SessionId"]);
                    // An empty TravelTypeId becomes "0". For example, "" gives "0", which
                    // Convert.ToInt16 then turns into 0. What 0 selects is decided by
                    // TravelType_Get.
                    string TravelTypeId = string.IsNullOrEmpty(Convert.ToString(requestDt.Rows[0]["TravelTypeId"]))? "0": Convert.ToString(requestDt.Rows[0]["TravelTypeId"]);

                    string[] paramName = { "@EmployeeId" };
                    object[] paramValue = { EmployeeId };
                    List<SqlParameter> param = new List<SqlParameter>();
                    param = SqlHelper.Set_SQL_Parameters(paramName, paramValue);
                    object oUser = SqlHelper.ExecuteScalar(connString,
                        CommandType.StoredProcedure,
                        "Login_Get_By_EmployeeId_4_App_Authentication", param.ToArray());
                    if (oUser != null)
                    {
                        string[] userInfo = Convert.ToString(oUser).Split('|');
                        // This is the same session rule as in FeedBack_Details_Save: the
                        // recomputed token must equal SessionId exactly.
                        if (Helper.Generate_N_Validate_Session(userInfo[0], userInfo[1]) == SessionId)
                        {

                            string[] paramName2 = { "@TravelTypeId" };
                            // Convert.ToInt16 accepts only whole numbers from -32768 to 32767.
                            // Non-numeric text or a value outside that range throws and is
                            // returned as an error.
                            object[] paramValue2 = { Convert.ToInt16(TravelTypeId) };
                            param = new List<SqlParameter>();
                            param = SqlHelper.Set_SQL_Parameters(paramName2, paramValue2);

                            DataSet ds = SqlHelper.ExecuteDataset(connString, CommandType.StoredProcedure, "TravelType_Get", param.ToArray());
                            // An empty result is not returned as an empty success list. It becomes
                            // the "No Records Found." error instead.
                            if (ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                            {
                                foreach (DataRow dr in ds.Tables[0].Rows)
                                {
                                    row2 = new Dictionary<string, object>();
                                    // Every field is sent as a string, including TravelTypeId and
                                    // Status, and ToString turns DBNull into an empty string.
                                    row2.Add("TravelTypeId", dr["TravelTypeId"].ToString());
                                    row2.Add("TravelTypeName", dr["TravelTypeName"].ToString());
                                    row2.Add("Status", dr["Status"].ToString());
                                    row.Add(row2);
                                }

                            }
                            else
                            {
                                throw new Exception("No Records Found.");
                            }

                            Dictionary<string, object> row3;
                            row3 = new Dictionary<string, object>();
                            // The data list is nested under responseData and the whole object is
                            // wrapped in a one-element array, so clients read the first element's
                            // responseData.
                            row3.Add("responseData", (object)row);
                            row3.Add("Status", "success");
                            row_parent.Add(row3);


                            responseData = jSearializer.Serialize(row_parent);
                            responseData = responseData.Replace("\\u0026", "&");

                        }
                        else
                        {
                            throw new Exception("Invalid SessionId or SessionId is not valid.");
                        }
                    }
                    else
                    {
                        // Unlike the feedback method, an unknown employee here gets the same
                        // message as a session mismatch.
                        throw new Exception("Invalid SessionId or SessionId is not valid.");
                    }
                }
                else
                {
                    throw new Exception(requestData);
                }
            }
            catch (Exception ex)
            {
                row2 = new Dictionary<string, object>();
                row2.Add("Status", "error");
                row2.Add("StatusMsg", ex.Message.ToString());
                row.Add(row2);
                responseData = jSearializer.Serialize(row);

            }
            // This final replace runs on every path. It therefore also applies to the catch output
            // and to any literal "u0026" text inside the data.
            return responseData.Replace("u0026", "&");
        }
        #endregion

        #region OtherFieldWork_BusinessPartnerArea_Get_By_ParentEmployeeId

        /// <summary>
        /// Returns other field-work types for an authenticated employee, filtered by
        /// OtherFieldWorkId. It uses the same success envelope and error shape as TravelType_Get.
        /// </summary>
        public string OtherFieldWork_Get(string requestData)
        {
            string responseData = "";
            JavaScriptSerializer jSearializer = new JavaScriptSerializer();
            List<Dictionary<string, object>> row = new
           List<Dictionary<string, object>>();
            Dictionary<string, object> row2;
            List<Dictionary<string, object>> row_parent = new
           List<Dictionary<string, object>>();

            try
            {
                DataSet jData = Helper.convertJsonStringToDataSet(requestData);
                if (jData.Tables[0].Rows.Count > 0)
                {
                    DataTable requestDt = jData.Tables[0];

                    if (!requestDt.Columns.Contains("EmployeeId"))
                    {
                        throw new Exception("EmployeeId Missing");
                    }
                    if (!requestDt.Columns.Contains("SessionID"))
                    {
                        throw new Exception("SessionId Missing");
                    }
                    if (!requestDt.Columns.Contains("DeviceID"))
                    {
                        throw new Exception("DeviceID Missing");
                    }
                    if (!requestDt.Columns.Contains("OtherFieldWorkId"))
                    {
                        throw new Exception("OtherFieldWorkId Missing");
                    }


                    string EmployeeId = Convert.ToString(requestDt.Rows[0]["EmployeeId"]);
                    string SessionId = Convert.ToString(requestDt.Rows[0]["SessionId"]);
                    // Unlike TravelTypeId, an empty OtherFieldWorkId is not replaced with "0". It
                    // is passed to the procedure as the text read from the request.
                    string OtherFieldWorkId = Convert.ToString(requestDt.Rows[0]["OtherFieldWorkId"]);

                    string[] paramName = { "@EmployeeId" };
                    object[] paramValue = { EmployeeId };
                    List<SqlParameter> param = new List<SqlParameter>();
                    param = SqlHelper.Set_SQL_Parameters(paramName, paramValue);
                    object oUser = SqlHelper.ExecuteScalar(connString,
                        CommandType.StoredProcedure,
                        "Login_Get_By_EmployeeId_4_App_Authentication", param.ToArray());
                    if (oUser != null)
                    {
                        string[] userInfo = Convert.ToString(oUser).Split('|');
                        if (Helper.Generate_N_Validate_Session(userInfo[0], userInfo[1]) == SessionId)
                        {

                            // This overload takes bare values with no parameter names, unlike the
                            // named SqlParameter lists used by the other queries.
                            DataSet ds = SqlHelper.ExecuteDataset(connString, "OtherFieldWork_Get", new object[] { OtherFieldWorkId });
                            // Tables[0] is read without checking Tables.Count, so a result with no
                            // tables throws and comes back as an error response.
                            if (ds.Tables[0].Rows.Count > 0)
                            {
                                foreach (DataRow dr in ds.Tables[0].Rows)
                                {
                                    row2 = new Dictionary<string, object>();
                                    row2.Add("OtherFieldWorkId", Convert.ToString(dr["OtherFieldWorkId"]));
                                    row2.Add("OtherFieldWorkName", Convert.ToString(dr["OtherFieldWorkName"]));
                                    row2.Add("Status", Convert.ToString(dr["Status"]));
                                    // NeedRemark is the one field sent as a JSON boolean. A DBNull
                                    // value makes Convert.ToBoolean throw, which fails the whole
                                    // request rather than just that row.
                                    row2.Add("NeedRemark", Convert.ToBoolean(dr["NeedRemark"]));
                                    row.Add(row2);
                                }

                            }
                            else
                            {
                                throw new Exception("No Records Found.");
                            }

                            Dictionary<string, object> row3;
                            row3 = new Dictionary<string, object>();
                            row3.Add("responseData", (object)row);
                            row3.Add("Status", "success");
                            row_parent.Add(row3);


                            responseData = jSearializer.Serialize(row_parent);
                            responseData = responseData.Replace("\\u0026", "&");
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
                    throw new Exception(requestData);
                }
            }
            catch (Exception ex)
            {
                row2 = new Dictionary<string, object>();
                row2.Add("Status", "error");
                row2.Add("StatusMsg", ex.Message.ToString());
                row.Add(row2);
                responseData = jSearializer.Serialize(row);

            }
            return responseData.Replace("u0026", "&");
        }
        #endregion

        #region offline_BusinessPartnerAreaName_Get_By_ParentEmployeeId
        /// <summary>
        /// Returns the rows of BusinessPartnerMaster_AreaName_Get_By_ParentEmployeeId for the
        /// authenticated employee. It uses the same success envelope and error shape as the other
        /// lookups.
        /// </summary>
        public string offline_BusinessPartnerAreaName_Get_By_ParentEmployeeId(string requestData)
        {
            string responseData = "";
            JavaScriptSerializer jSearializer = new JavaScriptSerializer();
            List<Dictionary<string, object>> row = new
           List<Dictionary<string, object>>();
            Dictionary<string, object> row2;
            List<Dictionary<string, object>> row_parent = new
           List<Dictionary<string, object>>();

            try
            {
                DataSet jData = Helper.convertJsonStringToDataSet(requestData);
                if (jData.Tables[0].Rows.Count > 0)
                {
                    DataTable requestDt = jData.Tables[0];

                    if (!requestDt.Columns.Contains("EmployeeId"))
                    {
                        throw new Exception("EmployeeId Missing");
                    }


                    if (!requestDt.Columns.Contains("SessionID"))
                    {
                        throw new Exception("SessionId Missing");
                    }
                    if (!requestDt.Columns.Contains("DeviceID"))
                    {
                        throw new Exception("DeviceID Missing");
                    }


                    string EmployeeId = Convert.ToString(requestDt.Rows[0]["EmployeeId"]);
                    string SessionId = Convert.ToString(requestDt.Rows[0]["SessionId"]);
                    string[] paramName = { "@EmployeeId" };
                    object[] paramValue = { EmployeeId };
                    List<SqlParameter> param = new List<SqlParameter>();
                    param = SqlHelper.Set_SQL_Parameters(paramName, paramValue);
                    object oUser = SqlHelper.ExecuteScalar(connString,
                        CommandType.StoredProcedure,
                        "Login_Get_By_EmployeeId_4_App_Authentication", param.ToArray());
                    if (oUser != null)
                    {
                        string[] userInfo = Convert.ToString(oUser).Split('|');
                        if (Helper.Generate_N_Validate_Session(userInfo[0], userInfo[1]) == SessionId)
                        {

                            string[] paramName3 = { "@EmployeeId" };
                            // EmployeeId is converted to a 64-bit integer only here, after
                            // authentication. Non-numeric text throws FormatException and is
                            // reported as an error.
                            object[] paramValue3 = { Convert.ToInt64(EmployeeId) };
                            param = new List<SqlParameter>();
                            param = SqlHelper.Set_SQL_Parameters(paramName3, paramValue3);
                            DataSet ds = SqlHelper.ExecuteDataset(connString, CommandType.StoredProcedure, "BusinessPartnerMaster_AreaName_Get_By_ParentEmployeeId", param.ToArray());
                            if (ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                            {
                                foreach (DataRow dr in ds.Tables[0].Rows)
                                {
                                    row2 = new Dictionary<string, object>();
                                    // All five values are sent as strings, and ToString turns
                                    // DBNull into an empty string.
                                    row2.Add("AreaName", dr["AreaName"].ToString());
                                    // The result column CityAreaId is exposed to the client under
                                    // the key AreaId.
                                    row2.Add("AreaId", dr["CityAreaId"].ToString());
                                    row2.Add("CityName", dr["CityName"].ToString());
                                    row2.Add("IsApproved", dr["IsApproved"].ToString());
                                    row2.Add("EmployeeId", dr["EmployeeId"].ToString());
                                    row.Add(row2);
                                }

                            }
                            else
                            {
                                throw new Exception("No Records Found.");
                            }

                            Dictionary<string, object> row3;
                            row3 = new Dictionary<string, object>();
                            row3.Add("responseData", (object)row);
                            row3.Add("Status", "success");
                            row_parent.Add(row3);


                            responseData = jSearializer.Serialize(row_parent);
                            responseData = responseData.Replace("\\u0026", "&");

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
                    throw new Exception(requestData);
                }
            }
            catch (Exception ex)
            {
                row2 = new Dictionary<string, object>();
                row2.Add("Status", "error");
                row2.Add("StatusMsg", ex.Message.ToString());
                row.Add(row2);
                responseData = jSearializer.Serialize(row);

            }
            return responseData.Replace("u0026", "&");
        }
        #endregion

        #region  TourPlan_Search_BusinessPartner_By_Parent

        /// <summary>
        /// Lists business partners for tour planning and picks the source by CustomerTypeId.
        /// Stockists come from StockistMaster_Get_4_App_By_Parent and are mapped to a fixed shape.
        /// Every other type comes from TourPlan_Search_BusinessPartner_By_Parent through a column
        /// whitelist. Both paths return the usual success envelope, or an error array when nothing
        /// is found.
        /// </summary>
        public string TourPlan_Search_BusinessPartner_By_Parent(string requestData)
        {
            string responseData = "";
            JavaScriptSerializer jSearializer = new JavaScriptSerializer();
            List<Dictionary<string, object>> row = new
           List<Dictionary<string, object>>();
            Dictionary<string, object> row2;
            List<Dictionary<string, object>> row_parent = new
           List<Dictionary<string, object>>();

            try
            {
                DataSet jData = Helper.convertJsonStringToDataSet(requestData);
                if (jData.Tables[0].Rows.Count > 0)
                {
                    DataTable requestDt = jData.Tables[0];

                    if (!requestDt.Columns.Contains("EmployeeId"))
                    {
                        throw new Exception("EmployeeId Missing");
                    }
                    if (!requestDt.Columns.Contains("SessionID"))
                    {
                        throw new Exception("SessionId Missing");
                    }
                    if (!requestDt.Columns.Contains("DeviceID"))
                    {
                        throw new Exception("DeviceID Missing");
                    }
                    if (!requestDt.Columns.Contains("CustomerTypeId"))
                    {
                        throw new Exception("CustomerTypeId Missing");
                    }
                    if (!requestDt.Columns.Contains("DayOfWeek"))
                    {
                        throw new Exception("DayOfWeek Missing");
                    }
                    if (!requestDt.Columns.Contains("AreaName"))
                    {
                        throw new Exception("AreaName Missing");
                    }


                    string EmployeeId = Convert.ToString(requestDt.Rows[0]["EmployeeId"]);
                    string SessionId = Convert.ToString(requestDt.Rows[0]["SessionId"]);
                    string AreaName = Convert.ToString(requestDt.Rows[0]["AreaName"]);
                    int CustomerType;
                    // An empty CustomerTypeId means 0. Otherwise Convert.ToInt16 must succeed, so
                    // "abc" or "40000" throws and is returned as an error.
                    if (Convert.ToString(requestDt.Rows[0]["CustomerTypeId"]) != "")
                    {
                        CustomerType = Convert.ToInt16(requestDt.Rows[0]["CustomerTypeId"]);
                    }
                    else
                    {
                        CustomerType = 0;
                    }
                    // DayOfWeek and AreaName are passed through as text with no checks on their
                    // values.
                    string DayOfWeek = Convert.ToString(requestDt.Rows[0]["DayOfWeek"]);
                    string[] paramName = { "@EmployeeId" };
                    object[] paramValue = { EmployeeId };
                    List<SqlParameter> param = new List<SqlParameter>();
                    param = SqlHelper.Set_SQL_Parameters(paramName, paramValue);
                    object oUser = SqlHelper.ExecuteScalar(connString,
                        CommandType.StoredProcedure,
                        "Login_Get_By_EmployeeId_4_App_Authentication", param.ToArray());
                    if (oUser != null)
                    {
                        string[] userInfo = Convert.ToString(oUser).Split('|');
                        if (Helper.Generate_N_Validate_Session(userInfo[0], userInfo[1]) == SessionId)
                        {
                            // These named parameters are built for both paths, but only the
                            // non-stockist search uses them.
                            string[] paramName5 = { "@EmployeeId", "@CustomerType", "@BestDaytoVisit", "@AreaName" };
                            object[] paramValue5 = { Convert.ToInt64(EmployeeId), CustomerType, DayOfWeek, AreaName };
                            param = new List<SqlParameter>();
                            param = SqlHelper.Set_SQL_Parameters(paramName5, paramValue5);
                            DataSet ds = new DataSet();
                            if (CustomerType == (int)PartyType.Stockist)
                            {
                                // The stockist call passes 0 and the employee id as bare values.
                                // DayOfWeek and AreaName play no part in this call.
                                ds = SqlHelper.ExecuteDataset(connString, "StockistMaster_Get_4_App_By_Parent", new object[] { 0, Convert.ToInt64(EmployeeId) });
                            }
                            else
                            {
                                ds = SqlHelper.ExecuteDataset(connString, CommandType.StoredProcedure, "TourPlan_Search_BusinessPartner_By_Parent", param.ToArray());
                            }
                            if (ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                            {
                                // The same CustomerType test chooses the row mapping, so the
                                // mapping always matches the procedure that produced the data.
                                if (CustomerType == (int)PartyType.Stockist)
                                {
                                    foreach (DataRow dr in ds.Tables[0].Rows)
                                    {
                                        row2 = new Dictionary<string, object>();

                                        // Stockist rows are mapped onto the business-partner keys
                                        // so the client sees one shape. The name goes to FirstName
                                        // and the code to BusinessName, LastName is empty, and
                                        // CustomerTypeId is the fixed string "2". Cell values are
                                        // passed as objects here, not strings, so numeric ids
                                        // serialize as JSON numbers.
                                        row2.Add("BusinessPartnerId", dr["StockistId"]);
                                        row2.Add("FirstName", dr["StockistName"]);
                                        row2.Add("LastName", "");
                                        row2.Add("CustomerTypeId", "2");
                                        row2.Add("BusinessName", dr["StockistCode"]);
                                        // A DBNull area falls back to StateName. The result must
                                        // then contain a StateName column, or the indexer throws.
                                        row2.Add("AreaName", dr["AreaName"] == DBNull.Value ? dr["StateName"] : dr["AreaName"]);

                                        row.Add(row2);
                                    }
                                }
                                else
                                {
                                    foreach (DataRow dr in ds.Tables[0].Rows)
                                    {
                                        row2 = new Dictionary<string, object>();
                                        // Only whitelisted columns are copied, in the order the
                                        // result set returns them. Any other column is dropped,
                                        // and a whitelisted column missing from the result simply
                                        // has no key.
                                        foreach (DataColumn column in ds.Tables[0].Columns)
                                        {
                                            if (Convert.ToString(column.ColumnName) == "BusinessPartnerId")
                                            {
                                                row2.Add(column.ColumnName, dr[column]);

                                            }
                                            else if (Convert.ToString(column.ColumnName) == "Code")
                                            {
                                                row2.Add(column.ColumnName, dr[column]);

                                            }
                                            else if (Convert.ToString(column.ColumnName) == "FirstName")
                                            {
                                                row2.Add(column.ColumnName, dr[column]);

                                            }
                                            else if (Convert.ToString(column.ColumnName) == "LastName")
                                            {
                                                row2.Add(column.ColumnName, dr[column]);

                                            }
                                            else if (Convert.ToString(column.ColumnName) == "BusinessName")
                                            {
                                                row2.Add(column.ColumnName, dr[column]);

                                            }
                                            else if (Convert.ToString(column.ColumnName) == "BestDaytoVisit")
                                            {
                                                row2.Add(column.ColumnName, dr[column]);

                                            }
                                            else if (Convert.ToString(column.ColumnName) == "IsApproved")
                                            {
                                                row2.Add(column.ColumnName, dr[column]);

                                            }
                                            else if (Convert.ToString(column.ColumnName) == "AreaName")
                                            {
                                                // This is the same fallback as on the stockist path:
                                                // a DBNull AreaName is replaced by the row's
                                                // StateName.
                                                row2.Add(column.ColumnName, dr[column] == DBNull.Value ? dr["StateName"] : dr[column]);

                                            }
                                            else if (Convert.ToString(column.ColumnName) == "CustomerTypeId")
                                            {
                                                row2.Add(column.ColumnName, dr[column]);

                                            }
                                        }
                                        row.Add(row2);
                                    }
                                }

                                Dictionary<string, object> row3;
                                row3 = new Dictionary<string, object>();
                                row3.Add("responseData", (object)row);
                                row3.Add("Status", "success");
                                row_parent.Add(row3);


                                responseData = jSearializer.Serialize(row_parent);
                                responseData = responseData.Replace("\\u0026", "&");
                            }
                            else
                            {
                                // This empty-result check covers both sources.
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
                row2 = new Dictionary<string, object>();
                row2.Add("Status", "error");
                row2.Add("StatusMsg", ex.Message.ToString());
                row.Add(row2);
                responseData = jSearializer.Serialize(row);

            }
            return responseData.Replace("u0026", "&");
        }
        #endregion

        #region Get_Offline_TerritoryBreakUp_Type_Fare_By_Parent

        /// <summary>
        /// Builds every ordered pair of territory breakup points returned for the employee and
        /// keeps only the pairs the duplicate check does not report. Each kept pair is named
        /// "From↔To" with the id "FromId|ToId". The result uses the usual envelope, with a separate
        /// error message when every pair is filtered out.
        /// </summary>
        public string Get_Offline_TerritoryBreakUp_Type_Fare_By_Parent(string requestData)
        {
            string responseData = "";
            JavaScriptSerializer jSearializer = new JavaScriptSerializer();
            List<Dictionary<string, object>> row = new
           List<Dictionary<string, object>>();
            Dictionary<string, object> row2;
            List<Dictionary<string, object>> row_parent = new
           List<Dictionary<string, object>>();

            try
            {
                DataSet jData = Helper.convertJsonStringToDataSet(requestData);
                if (jData.Tables[0].Rows.Count > 0)
                {
                    DataTable requestDt = jData.Tables[0];

                    if (!requestDt.Columns.Contains("EmployeeId"))
                    {
                        throw new Exception("EmployeeId Missing");
                    }


                    if (!requestDt.Columns.Contains("SessionID"))
                    {
                        throw new Exception("SessionId Missing");
                    }
                    if (!requestDt.Columns.Contains("DeviceID"))
                    {
                        throw new Exception("DeviceID Missing");
                    }

                    if (!requestDt.Columns.Contains("TerritoryBreakupId"))
                    {
                        throw new Exception("TerritoryBreakupId Missing");
                    }


                    string EmployeeId = Convert.ToString(requestDt.Rows[0]["EmployeeId"]);
                    string SessionId = Convert.ToString(requestDt.Rows[0]["SessionId"]);
                    // This value is converted with Convert.ToInt64 below, so an empty value throws
                    // instead of defaulting.
                    string TerritoryBreakupId = Convert.ToString(requestDt.Rows[0]["TerritoryBreakupId"]);
                    string[] paramName = { "@EmployeeId" };
                    object[] paramValue = { EmployeeId };
                    List<SqlParameter> param = new List<SqlParameter>();
                    param = SqlHelper.Set_SQL_Parameters(paramName, paramValue);
                    object oUser = SqlHelper.ExecuteScalar(connString,
                        CommandType.StoredProcedure,
                        "Login_Get_By_EmployeeId_4_App_Authentication", param.ToArray());
                    if (oUser != null)
                    {
                        string[] userInfo = Convert.ToString(oUser).Split('|');
                        // Authentication runs before TerritoryBreakupId is converted, so a caller
                        // with a bad session gets the session error even if the id is malformed.
                        if (Helper.Generate_N_Validate_Session(userInfo[0], userInfo[1]) == SessionId)
                        {
                            string[] paramName2 = { "@TerritoryBreakupId", "@EmployeeId" };
                            // Both ids must parse as 64-bit integers. Empty or non-numeric text
                            // throws FormatException.
                            object[] paramValue2 = { Convert.ToInt64(TerritoryBreakupId), Convert.ToInt64(EmployeeId) };
                            param = new List<SqlParameter>();
                            param = SqlHelper.Set_SQL_Parameters(paramName2, paramValue2);


                            DataSet ds = SqlHelper.ExecuteDataset(connString, CommandType.StoredProcedure, "TerritoryBreakup_Get_By_Parent", param.ToArray());
                            if (ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                            {
                                // The nested loops visit N×N pairs, including each point paired
                                // with itself, and run one duplicate-check query per pair; three
                                // points mean nine database calls. For example, rows 1 and 2 give
                                // candidates 1|1, 1|2, 2|1 and 2|2. If the check reports 1 to 2 as
                                // existing, the result keeps 1|1, 2|1 and 2|2.
                                foreach (DataRow dr in ds.Tables[0].Rows)
                                {
                                    foreach (DataRow dr2 in ds.Tables[0].Rows)
                                    {
                                        // row2 is created before the check, and when the pair is
                                        // filtered out it is simply discarded.
                                        row2 = new Dictionary<string, object>();
                                        if (!doesTerritoryBreakUpRouteExists_4_Filter(Convert.ToInt64(EmployeeId), Convert.ToInt64(dr["TerritoryBreakupId"]), Convert.ToInt64(dr2["TerritoryBreakupId"])))
                                        {
                                            // Names are joined with the ↔ character and ids with
                                            // '|', so the id string splits on '|' back into the
                                            // from and to ids.
                                            row2.Add("TerritoryBreakupName", dr["TerritoryBreakupName"].ToString() + "↔" + dr2["TerritoryBreakupName"].ToString());
                                            row2.Add("TerritoryBreakupId", dr["TerritoryBreakupId"].ToString() + "|" + dr2["TerritoryBreakupId"].ToString());

                                            row.Add(row2);
                                        }

                                    }
                                }

                                // An empty list here means the query returned points but every
                                // pair was filtered out. That case builds its own error object
                                // directly instead of throwing, so it does not pass through the
                                // catch.
                                if (row.Count > 0)
                                {
                                    Dictionary<string, object> row4;
                                    row4 = new Dictionary<string, object>();
                                    row4.Add("responseData", (object)row);
                                    row4.Add("Status", "success");
                                    row_parent.Add(row4);


                                    responseData = jSearializer.Serialize(row_parent);
                                    // Besides &, the < and > escapes are also turned back into
                                    // literal characters on this path.
                                    responseData = responseData.Replace("\\u0026", "&").Replace("\\u003c", "<").Replace("\\u003e", ">");
                                }
                                else
                                {
                                    row2 = new Dictionary<string, object>();
                                    row2.Add("Status", "error");
                                    row2.Add("StatusMsg", "No Recored Found.");
                                    row_parent.Add(row2);
                                    responseData = jSearializer.Serialize(row_parent);
                                    responseData = responseData.Replace("\\u0026", "&").Replace("\\u003c", "<").Replace("\\u003e", ">");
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
                    throw new Exception(requestData);
                }
            }
            catch (Exception ex)
            {
                // If a duplicate check throws midway, row already holds the pairs gathered so far.
                // The error object is then appended after them in the same array.
                row2 = new Dictionary<string, object>();
                row2.Add("Status", "error");
                row2.Add("StatusMsg", ex.Message.ToString());
                row.Add(row2);
                responseData = jSearializer.Serialize(row);

            }
            return responseData.Replace("u0026", "&");
        }

        /// <summary>
        /// Runs tblTerritory_StandardFare_Duplicate with the same breakup id as both the from and
        /// the to value, which is the single-point form of the check below.
        /// </summary>
        protected bool doesTerritoryBreakUpRouteExists(Int64 EmployeeId, Int64 TerritoryBreakUpId)
        {
            object retVal = SqlHelper.ExecuteScalar(connString, "tblTerritory_StandardFare_Duplicate", new object[] { EmployeeId, TerritoryBreakUpId, TerritoryBreakUpId });
            // Returns true only when the scalar is a value above zero. DBNull short-circuits to
            // false, a null result converts to 0 and also gives false, and a value above 32767
            // makes Convert.ToInt16 throw.
            if (retVal != DBNull.Value && Convert.ToInt16(retVal) > 0)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Used by the pairing loop to decide whether a from/to pair is left out. Values go to the
        /// procedure in the order employee, from, to.
        /// </summary>
        protected bool doesTerritoryBreakUpRouteExists_4_Filter(Int64 EmployeeId, Int64 TerritoryBreakUpId_From, Int64 TerritoryBreakUpId_To)
        {
            // The from and to ids keep their order, so the pair (1, 2) and the pair (2, 1) are
            // each checked with their own query.
            object retVal = SqlHelper.ExecuteScalar(connString, "tblTerritory_StandardFare_Duplicate", new object[] { EmployeeId, TerritoryBreakUpId_From, TerritoryBreakUpId_To });
            // The result rule is the same as in the single-point check: true only for a value
            // above zero, false for DBNull or null.
            if (retVal != DBNull.Value && Convert.ToInt16(retVal) > 0)
                return true;
            else
                return false;

        }

        

        #endregion




    }
}
