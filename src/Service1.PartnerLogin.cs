/*
 * Backs a partner login flow and the lookup lists that follow it. Each method takes a JSON request
 * string, turns it into a DataSet with Helper.convertJsonStringToDataSet, reads only the first
 * row, and returns a JSON array string built with JavaScriptSerializer. The login methods look up
 * a partner by code, compare an encrypted password, issue a value from
 * Helper.Generate_N_Validate_Session and report OTP state through check_N_Activate_OTP. The list
 * methods recompute that value from a stored login record (by EmployeeId or BusinessPartnerId) and
 * serve data only if it equals the SessionId the client sent. Failures are thrown and turned by
 * each method's catch into an object with Status "error" and StatusMsg, so callers see errors in
 * the response body rather than as service faults.
 */
using System;
using System.Data;
using System.Web;
using System.Xml.Serialization;
using System.Web.Script.Serialization;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.ServiceModel.Web;
using Newtonsoft.Json;
using System.Data.Odbc;
using System.Device.Location;

namespace SynoLia
{
    public partial class Service1 : IService1
    {





        /// <summary>
        /// Builds one flat search list from four sources in a fixed order: active products, then
        /// categories, subcategories and brands. The employee's session must check out first. Each
        /// entry is an object with the single key SearchField, so the client gets names with no
        /// mark of which source they came from. Success returns
        /// [{"responseData":[...],"Status":"success"}], while any failure returns a bare array of
        /// error objects.
        /// </summary>
        public string Product_Category_SubCategory_Brand_Filter(string requestData)
        {
            // Stays empty until the success path or the catch assigns serialized JSON; the final
            // Replace then runs on whichever of the two was set.
            string retStatus = "";
            //******* JSON **********
            JavaScriptSerializer js = new JavaScriptSerializer();
            List<Dictionary<string, Object>> parentRow = new List<Dictionary<string, Object>>();
            // Reassigned for every output object in all four loops and for the error object. Each
            // use needs a fresh Dictionary, as the code creates; sharing one instance would make
            // several list entries the same object.
            Dictionary<string, Object> childResponseRow;

            // ********* JSON array ************
            List<Dictionary<string, Object>> parentSearchData = new List<Dictionary<string, Object>>();


            try
            {
                //************* Global Card Headers ***************
                Dictionary<String, Object> rows;


                // Only the first table and its first row are used; extra rows in the request are
                // ignored.
                DataSet dsPara = Helper.convertJsonStringToDataSet(requestData);
                if (dsPara.Tables[0].Rows.Count > 0)
                {
                    DataTable dtPara = dsPara.Tables[0];

                    // Only column presence is checked, so an empty EmployeeId passes here and
                    // fails later at the login lookup. DeviceID must be present as a column, but
                    // its value is not read in this method.
                    if (!dtPara.Columns.Contains("EmployeeId"))
                        throw new Exception("EmployeeId Missing");
                    // DataTable column lookups fall back to case-insensitive matching, so the
                    // SessionID check and the later read of "SessionId" reach the same column.
                    if (!dtPara.Columns.Contains("SessionID"))
                        throw new Exception("SessionId Missing");
                    if (!dtPara.Columns.Contains("DeviceID"))
                        throw new Exception("DeviceID Missing");



                    string employeeId = Convert.ToString(dtPara.Rows[0]["EmployeeId"]);
                    string sessionId = Convert.ToString(dtPara.Rows[0]["SessionId"]);

                    string[] paramNames = new string[] { "@EmployeeId" };
                    object[] paramValues = new object[] { employeeId };
                    List<SqlParameter> sqlPara = new List<SqlParameter>();
                    sqlPara = SqlHelper.Set_SQL_Parameters(paramNames, paramValues);
                    // The procedure returns one value holding two fields separated by '|'. A null
                    // result is treated as an unknown employee and reported with the message
                    // below.
                    object objIsExist = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", sqlPara.ToArray());
                    if (objIsExist != null)
                    {
                        string[] userlogin = Convert.ToString(objIsExist).Split('|');
                        // The session value is recomputed from the two stored fields and compared
                        // with the client's value by exact, case-sensitive string equality. If the
                        // stored value has no '|', userlogin has one element, userlogin[1] throws,
                        // and the catch reports that index error as StatusMsg.
                        if (Helper.Generate_N_Validate_Session(userlogin[0], userlogin[1]) == sessionId)
                        {
                            // An empty result is not an error here: the loop is skipped and the
                            // next source is still queried. If all four sources are empty, the
                            // call succeeds with an empty responseData.
                            DataSet dsProduct = SqlHelper.ExecuteDataset(connString, "ProductMaster_Get_Koffice", 0);
                            if (dsProduct.Tables.Count > 0 && dsProduct.Tables[0].Rows.Count > 0)
                            {
                                foreach (DataRow dr in dsProduct.Tables[0].Rows)
                                {
                                    // Inactive rows are left out. A DBNull Status makes
                                    // Convert.ToBoolean throw InvalidCastException, which sends
                                    // the whole request down the error path.
                                    if (Convert.ToBoolean(dr["Status"]))
                                    {
                                        childResponseRow = new Dictionary<string, object>();
                                        // The column loop keeps just one column, matched by exact,
                                        // case-sensitive name. If the result has no ProductName
                                        // column, every entry becomes an empty object {}. Product
                                        // names keep the raw cell value, whereas the other three
                                        // sources convert to string.
                                        foreach (DataColumn dc in dsProduct.Tables[0].Columns)
                                        {
                                            if (Convert.ToString(dc.ColumnName) == "ProductName")
                                                childResponseRow.Add("SearchField", dr[dc]);
                                        }
                                        parentSearchData.Add(childResponseRow);
                                    }
                                }
                            }
                            DataSet dsCategory = SqlHelper.ExecuteDataset(connString, "ProductCategory_Get", 0);
                            if (dsCategory.Tables.Count > 0 && dsCategory.Tables[0].Rows.Count > 0)
                            {
                                // Same pattern as the product loop, keyed on CategoryName; an
                                // active category row adds one SearchField entry after all
                                // products.
                                foreach (DataRow dr in dsCategory.Tables[0].Rows)
                                {
                                    if (Convert.ToBoolean(dr["Status"]))
                                    {
                                        childResponseRow = new Dictionary<string, object>();
                                        foreach (DataColumn dc in dsCategory.Tables[0].Columns)
                                        {
                                            if (Convert.ToString(dc.ColumnName) == "CategoryName")
                                                childResponseRow.Add("SearchField", Convert.ToString(dr[dc]));
                                        }
                                        parentSearchData.Add(childResponseRow);
                                    }
                                }
                            }
                            // Unlike the other three sources, this procedure is called with no
                            // extra argument.
                            DataSet dsSubCategory = SqlHelper.ExecuteDataset(connString, "ProductSubcategory_Get_All");
                            if (dsSubCategory.Tables.Count > 0 && dsSubCategory.Tables[0].Rows.Count > 0)
                            {
                                foreach (DataRow dr in dsSubCategory.Tables[0].Rows)
                                {
                                    if (Convert.ToBoolean(dr["Status"]))
                                    {
                                        childResponseRow = new Dictionary<string, object>();
                                        foreach (DataColumn dc in dsSubCategory.Tables[0].Columns)
                                        {
                                            // The comparison is case-sensitive, so the subcategory
                                            // result must expose a column named exactly
                                            // "subCategoryName". A column named SubCategoryName
                                            // would produce empty objects.
                                            if (Convert.ToString(dc.ColumnName) == "subCategoryName")
                                                childResponseRow.Add("SearchField", Convert.ToString(dr[dc]));
                                        }
                                        parentSearchData.Add(childResponseRow);
                                    }
                                }
                            }
                            // Example: one active product "Soap", one active category "Care" and
                            // one active brand "Soap" give three entries in that order, with
                            // "Soap" listed twice, because duplicates are not removed.
                            DataSet dsBrand = SqlHelper.ExecuteDataset(connString, "ProductBrand_Get_Filter_by_Category_SubCategory_Koffice", 0, 0);
                            if (dsBrand.Tables.Count > 0 && dsBrand.Tables[0].Rows.Count > 0)
                            {
                                foreach (DataRow dr in dsBrand.Tables[0].Rows)
                                {
                                    if (Convert.ToBoolean(dr["Status"]))
                                    {
                                        childResponseRow = new Dictionary<string, object>();
                                        foreach (DataColumn dc in dsBrand.Tables[0].Columns)
                                        {
                                            if (Convert.ToString(dc.ColumnName) == "BrandName")
                                                childResponseRow.Add("SearchField", Convert.ToString(dr[dc]));
                                        }
                                        parentSearchData.Add(childResponseRow);
                                    }
                                }
                            }

                            //************ Final Output *************

                            rows = new Dictionary<string, object>();
                            // The combined list from all four sources goes in as a single array
                            // under responseData.
                            rows.Add("responseData", parentSearchData);
                            rows.Add("Status", "success");
                            parentRow.Add(rows);
                            //***********Convert complete all response row and make JSON object parent to string array element
                            retStatus = js.Serialize(parentRow);
                            //******************* Replace HTML content ************
                            retStatus = retStatus.Replace("\\u0026", "&");
                        }
                        else
                        {
                            // The client's SessionId did not match the recomputed value; this
                            // message reaches the client as StatusMsg.
                            throw new Exception("Invalid SessionId or SessionId is not valid.");
                        }
                    }
                    else
                    {
                        // No login record was returned for the EmployeeId.
                        throw new Exception("Invalid SessionId or EmployeeId.");
                    }

                }
                else
                {
                    // The raw request text itself becomes the error message, so an empty request
                    // is echoed back in StatusMsg.
                    throw new Exception(requestData);
                }
            }
            catch (Exception e)
            {
                // Error output is a flat array, [{"Status":"error","StatusMsg":"..."}], without
                // the responseData wrapper used on success. Clients must therefore check Status
                // before reading responseData.
                childResponseRow = new Dictionary<string, object>();
                childResponseRow.Add("Status", "error");
                childResponseRow.Add("StatusMsg", e.Message.ToString());
                parentSearchData.Add(childResponseRow);
                retStatus = js.Serialize(parentSearchData);

            }
            // Applied to both the success and the error output.
            retStatus = retStatus.Replace("u0026", "&").Replace("u0027", "'");
            return retStatus;
        }

        /// <summary>
        /// Authenticates a partner by code and password and, on success, returns its identity, a
        /// session value and OTP state. The checks run in a fixed order: partner found, first-time
        /// flag, password, then active status. The first check that fails decides the message; for
        /// example, an inactive partner with a wrong password is told the password is invalid, not
        /// that it is inactive.
        /// </summary>
        public string Validate_BusinessPartner_Login(string requestData)
        {
            //******* JSON **********
            JavaScriptSerializer js = new JavaScriptSerializer();
            // Always ends up holding exactly one object, either success or error, before
            // serialization.
            List<Dictionary<string, Object>> parentRow = new List<Dictionary<string, Object>>();
            try
            {
                DataSet dsRequest = Helper.convertJsonStringToDataSet(requestData);
                if (dsRequest.Tables[0].Rows.Count > 0)
                {
                    DataTable dtRequest = dsRequest.Tables[0];
                    // Presence checks only; each missing column gets its own message, and the
                    // first one missing stops the request.
                    if (!dtRequest.Columns.Contains("BPCode"))
                        throw new Exception("Business Partner Code Missing");
                    if (!dtRequest.Columns.Contains("Password"))
                        throw new Exception("Password Missing");
                    if (!dtRequest.Columns.Contains("DeviceID"))
                        throw new Exception("DeviceID Missing");

                    string username = Convert.ToString(dtRequest.Rows[0]["BPCode"]);
                    // Despite its name, this variable holds the encrypted form of the submitted
                    // password. It is compared with the stored column, so a match needs the stored
                    // value to equal the output of this same Encrypt call for that password.
                    string clearPassword = CryptorEngine.Encrypt(Convert.ToString(dtRequest.Rows[0]["Password"]), true);

                    string[] paramNames = new string[] { "@Code" };
                    object[] paramValues = new object[] { username };
                    List<SqlParameter> sqlPara = new List<SqlParameter>();
                    sqlPara = SqlHelper.Set_SQL_Parameters(paramNames, paramValues);
                    // The same lookup procedure serves
                    // ValidateLogin_Check_BusinessPartner_FirstTime_Login, so both methods see the
                    // same partner row.
                    DataSet dsBusinessPartner = SqlHelper.ExecuteDataset(connString, CommandType.StoredProcedure, "Login_Authenticate_BusinessPartner_By_Code", sqlPara.ToArray());
                    // A result with no tables and a table with no rows give two different
                    // messages, though both mean the code was not found.
                    if (dsBusinessPartner.Tables.Count > 0)
                    {
                        if (dsBusinessPartner.Tables[0].Rows.Count > 0)
                        {
                            // A partner still flagged for first-time login is rejected before the
                            // password is examined. It must create a password through
                            // Create_BusinessPartner_Password_For_FirstTime before this method can
                            // succeed.
                            if (!Convert.ToBoolean(dsBusinessPartner.Tables[0].Rows[0]["IsFirstTimeLogin"]))
                            {
                                // Only the stored side is trimmed. A password submitted with
                                // trailing spaces is encrypted with those spaces and must match
                                // exactly.
                                if (Convert.ToString(dsBusinessPartner.Tables[0].Rows[0]["Password"]).Trim() == clearPassword)
                                {
                                    if (Convert.ToBoolean(dsBusinessPartner.Tables[0].Rows[0]["Status"]))
                                    {
                                        //Generate sessionId only above validation succeeds
                                        string sessionId = Helper.Generate_N_Validate_Session(Convert.ToString(dsBusinessPartner.Tables[0].Rows[0]["BusinessPartnerId"]), Convert.ToString(dsBusinessPartner.Tables[0].Rows[0]["LoginId"]));

                                        Dictionary<String, Object> rows;
                                        rows = new Dictionary<string, object>();
                                        rows.Add("Status", "success");
                                        rows.Add("BusinessPartnerId", Convert.ToString(dsBusinessPartner.Tables[0].Rows[0]["BusinessPartnerId"]));
                                        rows.Add("Code", Convert.ToString(dsBusinessPartner.Tables[0].Rows[0]["Code"]));
                                        // Example: FirstName "A" and LastName "B" give "A B". Two
                                        // DBNull columns convert to empty strings and give a
                                        // single space.
                                        rows.Add("Name", Convert.ToString(dsBusinessPartner.Tables[0].Rows[0]["FirstName"]) + " " + Convert.ToString(dsBusinessPartner.Tables[0].Rows[0]["LastName"]));
                                        rows.Add("BusinessName", Convert.ToString(dsBusinessPartner.Tables[0].Rows[0]["BusinessName"]));
                                        rows.Add("SessionId", sessionId);
                                        // This call can write an OTP session record as a side
                                        // effect. OTPVerified is true only when a record already
                                        // existed and was marked verified, so a first login always
                                        // reports false.
                                        rows.Add("OTPVerified", check_N_Activate_OTP(Convert.ToInt64(dsBusinessPartner.Tables[0].Rows[0]["BusinessPartnerId"]), Convert.ToString(dsBusinessPartner.Tables[0].Rows[0]["Phone1"])));

                                        parentRow.Add(rows);
                                    }
                                    else
                                    {
                                        throw new Exception("Business Partner Status is inactive. Kindly coordinate with Administrator.");
                                    }
                                }
                                else
                                {
                                    throw new Exception("Invalid Username or Password.");
                                }
                            }
                            else
                            {
                                throw new Exception("Your Password does not exist. Kindly create your password in order to Login.");
                            }
                        }
                        else
                        {
                            throw new Exception("Username does not exists");
                        }

                    }
                    else
                    {
                        throw new Exception("Username Code does not exists");
                    }
                }
                else
                {
                    // An empty first table does not throw. It returns an error object whose
                    // StatusMsg is the raw request, in the same shape the catch produces.
                    Dictionary<String, Object> rows;
                    rows = new Dictionary<string, object>();
                    rows.Add("Status", "error");
                    rows.Add("StatusMsg", requestData);
                    parentRow.Add(rows);
                }
            }
            catch (Exception e)
            {
                Dictionary<String, Object> rows;
                rows = new Dictionary<string, object>();
                rows.Add("Status", "error");
                rows.Add("StatusMsg", e.Message.ToString());
                parentRow.Add(rows);
            }
            return js.Serialize(parentRow);
        }

        /// <summary>
        /// Reports whether the partner's OTP is already verified, and otherwise makes sure an OTP
        /// session record is written. A verified row returns true and writes nothing. An unverified
        /// row causes its stored OTP to be saved again, and a missing row causes the value prepared
        /// above to be saved; both of these return false.
        /// </summary>
        protected bool check_N_Activate_OTP(long businessPartnerId, string mobileNo)
        {
            string[] paramNames = new string[] { "@BusinessPartnerId" };
            object[] paramValues = new object[] { businessPartnerId };
            List<SqlParameter> sqlPara = new List<SqlParameter>();
            sqlPara = SqlHelper.Set_SQL_Parameters(paramNames, paramValues);
            // Only the first row of the first result table is considered.
            DataSet dsOTPSession = SqlHelper.ExecuteDataset(connString, CommandType.StoredProcedure, "RetailerApp_OTPSession_Get", sqlPara.ToArray());
            bool isOTPVerified = false;
            string oneTimePassword = Helper.generateRandom8DigitNumber();
            oneTimePassword = "12345678";
            if (dsOTPSession.Tables.Count > 0 && dsOTPSession.Tables[0].Rows.Count > 0)
            {
                // A DBNull OTPVerified throws here; the exception goes to the caller's catch, so
                // the login fails with that message even after the password has matched.
                if (Convert.ToBoolean(dsOTPSession.Tables[0].Rows[0]["OTPVerified"]))
                {
                    isOTPVerified = true;
                }
                else
                {
                    isOTPVerified = false;
                    // Saving the stored OTP back keeps the same code across repeated logins until
                    // it is verified.
                    oneTimePassword = Convert.ToString(dsOTPSession.Tables[0].Rows[0]["OTP"]);
                }
            }
            if (!isOTPVerified)
            {
                // Runs on every unverified login, so repeated logins rewrite the record each time.
                SqlHelper.ExecuteNonQuery(connString, "RetailerApp_OTPSession_Save", businessPartnerId, oneTimePassword, "");
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Tells the client, before any password is entered, whether a partner code must first
        /// create a password. Only BPCode and DeviceID are required. The same lookup used by
        /// Validate_BusinessPartner_Login is run, and for an active partner the IsFirstTimeLogin
        /// flag is returned as FirstTimeLogin. Unknown or inactive codes produce error objects
        /// instead.
        /// </summary>
        public string ValidateLogin_Check_BusinessPartner_FirstTime_Login(string requestData)
        {
            //******* JSON **********
            JavaScriptSerializer js = new JavaScriptSerializer();
            List<Dictionary<string, Object>> parentRow = new List<Dictionary<string, Object>>();
            try
            {
                DataSet dsRequest = Helper.convertJsonStringToDataSet(requestData);
                if (dsRequest.Tables[0].Rows.Count > 0)
                {
                    DataTable dtRequest = dsRequest.Tables[0];
                    if (!dtRequest.Columns.Contains("BPCode"))
                        throw new Exception("Code Missing");
                    if (!dtRequest.Columns.Contains("DeviceID"))
                        throw new Exception("DeviceID Missing");

                    string username = Convert.ToString(dtRequest.Rows[0]["BPCode"]);

                    string[] paramNames = new string[] { "@Code" };
                    object[] paramValues = new object[] { username };
                    List<SqlParameter> sqlPara = new List<SqlParameter>();
                    sqlPara = SqlHelper.Set_SQL_Parameters(paramNames, paramValues);
                    DataSet dsBusinessPartner = SqlHelper.ExecuteDataset(connString, CommandType.StoredProcedure, "Login_Authenticate_BusinessPartner_By_Code", sqlPara.ToArray());
                    if (dsBusinessPartner.Tables.Count > 0)
                    {
                        if (dsBusinessPartner.Tables[0].Rows.Count > 0)
                        {
                            // Status is checked before the flag is read, so an inactive partner
                            // never learns its first-time state.
                            if (Convert.ToBoolean(dsBusinessPartner.Tables[0].Rows[0]["Status"]))
                            {
                                Dictionary<String, Object> rows;
                                rows = new Dictionary<string, object>();
                                rows.Add("Status", "success");
                                // The flag is returned as a JSON boolean. A DBNull value throws
                                // and is reported through the catch.
                                rows.Add("FirstTimeLogin", Convert.ToBoolean(dsBusinessPartner.Tables[0].Rows[0]["IsFirstTimeLogin"]));
                                parentRow.Add(rows);
                            }
                            else
                            {
                                throw new Exception("Business Partner Status is inactive. Kindly coordinate with Administrator.");
                            }
                        }
                        else
                        {
                            throw new Exception("Username does not exists");
                        }

                    }
                    else
                    {
                        throw new Exception("Username does not exists");
                    }
                }
                else
                {
                    Dictionary<String, Object> rows;
                    rows = new Dictionary<string, object>();
                    rows.Add("Status", "error");
                    rows.Add("StatusMsg", requestData);
                    parentRow.Add(rows);
                }
            }
            catch (Exception e)
            {
                Dictionary<String, Object> rows;
                rows = new Dictionary<string, object>();
                rows.Add("Status", "error");
                rows.Add("StatusMsg", e.Message.ToString());
                parentRow.Add(rows);
            }
            return js.Serialize(parentRow);
        }

        /// <summary>
        /// Stores a new password for the partner with the given code. It resolves the code to an
        /// id, encrypts the password the same way Validate_BusinessPartner_Login encrypts the
        /// submitted one, and saves it through the procedure below, so the stored value can match
        /// at the next login.
        /// </summary>
        public string Create_BusinessPartner_Password_For_FirstTime(string requestData)
        {
            //******* JSON **********
            JavaScriptSerializer js = new JavaScriptSerializer();
            List<Dictionary<string, Object>> parentRow = new List<Dictionary<string, Object>>();
            try
            {
                DataSet dsRequest = Helper.convertJsonStringToDataSet(requestData);
                if (dsRequest.Tables[0].Rows.Count > 0)
                {
                    DataTable dtRequest = dsRequest.Tables[0];
                    if (!dtRequest.Columns.Contains("BPCode"))
                        throw new Exception("Username Missing");
                    if (!dtRequest.Columns.Contains("Password"))
                        throw new Exception("Password Field is Missing");
                    string BPCode = Convert.ToString(dtRequest.Rows[0]["BPCode"]);
                    // An empty Password value passes the presence check and is encrypted and saved
                    // as it is.
                    string newPassword = Convert.ToString(dtRequest.Rows[0]["Password"]);

                    // Convert.ToInt64 on a null scalar returns 0, so an unknown code falls to the
                    // else branch below. A non-numeric or DBNull result throws, and the catch
                    // reports it.
                    long bpId = Convert.ToInt64(SqlHelper.ExecuteScalar(connString, "Login_Get_BusinessPartnerId_By_Code", BPCode));
                    if (bpId > 0)
                    {
                        newPassword = CryptorEngine.Encrypt(newPassword, true);
                        string[] paramNames = new string[] { "@BusinessPartnerId", "@Password" };
                        object[] paramValues = new object[] { bpId, newPassword };
                        List<SqlParameter> sqlPara = new List<SqlParameter>();
                        sqlPara = SqlHelper.Set_SQL_Parameters(paramNames, paramValues);

                        // The call's result is not inspected; the success message is returned as
                        // long as it does not throw.
                        SqlHelper.ExecuteNonQuery(connString, CommandType.StoredProcedure, "Login_Create_BusinessPartner_Password_4_First_Time", sqlPara.ToArray());

                        Dictionary<String, Object> rows;
                        rows = new Dictionary<string, object>();
                        rows.Add("Status", "success");
                        rows.Add("StatusMsg", "Password has been successfully created");
                        parentRow.Add(rows);
                    }
                    else
                    {
                        throw new Exception("Invalid Username or Username does not exists");
                    }
                }
                else
                {
                    Dictionary<String, Object> rows;
                    rows = new Dictionary<string, object>();
                    rows.Add("Status", "error");
                    rows.Add("StatusMsg", requestData);
                    parentRow.Add(rows);
                }
            }
            catch (Exception e)
            {
                Dictionary<String, Object> rows;
                rows = new Dictionary<string, object>();
                rows.Add("Status", "error");
                rows.Add("StatusMsg", e.Message.ToString());
                parentRow.Add(rows);
            }
            return js.Serialize(parentRow);
        }

        /// <summary>
        /// Returns active customer types for a partner whose session checks out. It follows the
        /// same authentication sequence as Product_Category_SubCategory_Brand_Filter, but keyed by
        /// BusinessPartnerId. Each entry keeps only CustomerTypeId, CustomerTypeName and Status.
        /// </summary>
        public string BP_Master_CustomerType(string requestData)
        {
            string retStatus = "";
            //******* JSON **********
            JavaScriptSerializer js = new JavaScriptSerializer();
            List<Dictionary<string, Object>> parentRow = new List<Dictionary<string, Object>>();
            Dictionary<string, Object> childResponseRow;

            // ********* JSON array ************
            List<Dictionary<string, Object>> parentSearchData = new List<Dictionary<string, Object>>();


            try
            {
                //************* Global Card Headers ***************
                Dictionary<String, Object> rows;


                DataSet dsPara = Helper.convertJsonStringToDataSet(requestData);
                if (dsPara.Tables[0].Rows.Count > 0)
                {
                    DataTable dtPara = dsPara.Tables[0];

                    if (!dtPara.Columns.Contains("BusinessPartnerId"))
                        throw new Exception("BusinessPartnerId Missing");
                    if (!dtPara.Columns.Contains("SessionID"))
                        throw new Exception("SessionId Missing");
                    if (!dtPara.Columns.Contains("DeviceID"))
                        throw new Exception("DeviceID Missing");



                    // Passed to the procedure as a string; conversion to the parameter's type
                    // happens at the database side.
                    string businessPartnerId = Convert.ToString(dtPara.Rows[0]["BusinessPartnerId"]);
                    string sessionId = Convert.ToString(dtPara.Rows[0]["SessionId"]);

                    string[] paramNames = new string[] { "@BusinessPartnerId" };
                    object[] paramValues = new object[] { businessPartnerId };
                    List<SqlParameter> sqlPara = new List<SqlParameter>();
                    sqlPara = SqlHelper.Set_SQL_Parameters(paramNames, paramValues);
                    // The result must have the '|'-separated form used in the session check below;
                    // null means no login record exists for this partner.
                    object objIsExist = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_BusinessPartnerId_4_App_Authentication", sqlPara.ToArray());
                    if (objIsExist != null)
                    {
                        string[] userlogin = Convert.ToString(objIsExist).Split('|');
                        // Same exact-match comparison as in the product filter. A session issued
                        // for a different partner recomputes to a different value only if its
                        // stored fields differ.
                        if (Helper.Generate_N_Validate_Session(userlogin[0], userlogin[1]) == sessionId)
                        {
                            // Unlike the product filter, an empty result here is an error ("No
                            // Records Found."). A result whose rows are all inactive still
                            // succeeds, with an empty responseData. Example: rows with Status
                            // true, false, true give two entries.
                            DataSet dsCustomerType = SqlHelper.ExecuteDataset(connString, "CustomerTypeMaster_Get", 0);
                            if (dsCustomerType.Tables.Count > 0 && dsCustomerType.Tables[0].Rows.Count > 0)
                            {
                                foreach (DataRow dr in dsCustomerType.Tables[0].Rows)
                                {
                                    if (Convert.ToBoolean(dr["Status"]))
                                    {
                                        childResponseRow = new Dictionary<string, object>();
                                        foreach (DataColumn dc in dsCustomerType.Tables[0].Columns)
                                        {
                                            // Only these three columns are copied, and any other
                                            // column from the procedure is dropped. Status in the
                                            // output is always true, because inactive rows were
                                            // skipped above.
                                            if (Convert.ToString(dc.ColumnName) == "CustomerTypeId")
                                                childResponseRow.Add(dc.ColumnName, dr[dc]);
                                            else if (Convert.ToString(dc.ColumnName) == "CustomerTypeName")
                                                childResponseRow.Add(dc.ColumnName, Convert.ToString(dr[dc]));
                                            else if (Convert.ToString(dc.ColumnName) == "Status")
                                                childResponseRow.Add(dc.ColumnName, dr[dc]);

                                        }
                                        parentSearchData.Add(childResponseRow);
                                    }
                                }
                                //************ Final Output *************

                                rows = new Dictionary<string, object>();
                                rows.Add("responseData", parentSearchData);
                                rows.Add("Status", "success");
                                parentRow.Add(rows);
                                //***********Convert complete all response row and make JSON object parent to string array element
                                retStatus = js.Serialize(parentRow);
                                //******************* Replace HTML content ************
                                retStatus = retStatus.Replace("\\u0026", "&");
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
                        throw new Exception("Invalid SessionId or Business PartnerId.");
                    }

                }
                else
                {
                    // As in the product filter, the raw request becomes the error message.
                    throw new Exception(requestData);
                }
            }
            catch (Exception e)
            {
                childResponseRow = new Dictionary<string, object>();
                childResponseRow.Add("Status", "error");
                childResponseRow.Add("StatusMsg", e.Message.ToString());
                parentSearchData.Add(childResponseRow);
                // Error output again omits the responseData wrapper.
                retStatus = js.Serialize(parentSearchData);

            }
            retStatus = retStatus.Replace("u0026", "&");
            return retStatus;
        }

        /// <summary>
        /// Returns the state list for a partner whose session checks out, using the same
        /// authentication sequence as BP_Master_CustomerType. Each entry is limited to the StateId,
        /// StateName and Status columns.
        /// </summary>
        public string BP_Master_State(string requestData)
        {
            string retStatus = "";
            //******* JSON **********
            JavaScriptSerializer js = new JavaScriptSerializer();
            List<Dictionary<string, Object>> parentRow = new List<Dictionary<string, Object>>();
            Dictionary<string, Object> childResponseRow;

            // ********* JSON array ************
            List<Dictionary<string, Object>> parentSearchData = new List<Dictionary<string, Object>>();


            try
            {
                //************* Global Card Headers ***************
                Dictionary<String, Object> rows;


                DataSet dsPara = Helper.convertJsonStringToDataSet(requestData);
                if (dsPara.Tables[0].Rows.Count > 0)
                {
                    DataTable dtPara = dsPara.Tables[0];

                    if (!dtPara.Columns.Contains("BusinessPartnerId"))
                        throw new Exception("BusinessPartnerId Missing");
                    if (!dtPara.Columns.Contains("SessionID"))
                        throw new Exception("SessionId Missing");
                    if (!dtPara.Columns.Contains("DeviceID"))
                        throw new Exception("DeviceID Missing");



                    string businessPartnerId = Convert.ToString(dtPara.Rows[0]["BusinessPartnerId"]);
                    string sessionId = Convert.ToString(dtPara.Rows[0]["SessionId"]);

                    string[] paramNames = new string[] { "@BusinessPartnerId" };
                    object[] paramValues = new object[] { businessPartnerId };
                    List<SqlParameter> sqlPara = new List<SqlParameter>();
                    sqlPara = SqlHelper.Set_SQL_Parameters(paramNames, paramValues);
                    object objIsExist = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_BusinessPartnerId_4_App_Authentication", sqlPara.ToArray());
                    if (objIsExist != null)
                    {
                        string[] userlogin = Convert.ToString(objIsExist).Split('|');
                        // The same two-field session recomputation as in the other list methods.
                        if (Helper.Generate_N_Validate_Session(userlogin[0], userlogin[1]) == sessionId)
                        {
                            // An empty result gives "No Records Found."; any rows returned lead to
                            // a success response.
                            DataSet dsCustomerType = SqlHelper.ExecuteDataset(connString, "StateMaster_Get_4_APP", 0);
                            if (dsCustomerType.Tables.Count > 0 && dsCustomerType.Tables[0].Rows.Count > 0)
                            {
                                foreach (DataRow dr in dsCustomerType.Tables[0].Rows)
                                {
                                    childResponseRow = new Dictionary<string, object>();
                                    foreach (DataColumn dc in dsCustomerType.Tables[0].Columns)
                                    {
                                        if (Convert.ToBoolean(dr["Status"]))
                                        {
                                            // Column matching is exact and case-sensitive, so the
                                            // procedure must return these names as written.
                                            if (Convert.ToString(dc.ColumnName) == "StateId")
                                                childResponseRow.Add(dc.ColumnName, dr[dc]);
                                            else if (Convert.ToString(dc.ColumnName) == "StateName")
                                                childResponseRow.Add(dc.ColumnName, Convert.ToString(dr[dc]));
                                            else if (Convert.ToString(dc.ColumnName) == "Status")
                                                childResponseRow.Add(dc.ColumnName, dr[dc]);
                                        }

                                    }
                                    parentSearchData.Add(childResponseRow);
                                }
                                //************ Final Output *************

                                rows = new Dictionary<string, object>();
                                rows.Add("responseData", parentSearchData);
                                rows.Add("Status", "success");
                                parentRow.Add(rows);
                                //***********Convert complete all response row and make JSON object parent to string array element
                                retStatus = js.Serialize(parentRow);
                                //******************* Replace HTML content ************
                                retStatus = retStatus.Replace("\\u0026", "&");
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
                        throw new Exception("Invalid SessionId or BusinessPartnerId.");
                    }

                }
                else
                {
                    // The raw request becomes the error message.
                    throw new Exception(requestData);
                }
            }
            catch (Exception e)
            {
                childResponseRow = new Dictionary<string, object>();
                childResponseRow.Add("Status", "error");
                childResponseRow.Add("StatusMsg", e.Message.ToString());
                parentSearchData.Add(childResponseRow);
                retStatus = js.Serialize(parentSearchData);

            }
            retStatus = retStatus.Replace("u0026", "&");
            return retStatus;
        }



        /// <summary>
        /// Returns the cities of one state for an authenticated partner. It is the same sequence as
        /// BP_Master_State, with an added StateId that selects which cities the procedure returns.
        /// Only CityId, CityName and Status are copied from each active row.
        /// </summary>
        public string BP_Master_City_By_StateId(string requestData)
        {
            string retStatus = "";
            //******* JSON **********
            JavaScriptSerializer js = new JavaScriptSerializer();
            List<Dictionary<string, Object>> parentRow = new List<Dictionary<string, Object>>();
            Dictionary<string, Object> childResponseRow;

            // ********* JSON array ************
            List<Dictionary<string, Object>> parentSearchData = new List<Dictionary<string, Object>>();


            try
            {
                //************* Global Card Headers ***************
                Dictionary<String, Object> rows;


                DataSet dsPara = Helper.convertJsonStringToDataSet(requestData);
                if (dsPara.Tables[0].Rows.Count > 0)
                {
                    DataTable dtPara = dsPara.Tables[0];

                    if (!dtPara.Columns.Contains("BusinessPartnerId"))
                        throw new Exception("BusinessPartnerId Missing");
                    if (!dtPara.Columns.Contains("SessionID"))
                        throw new Exception("SessionId Missing");
                    if (!dtPara.Columns.Contains("DeviceID"))
                        throw new Exception("DeviceID Missing");

                    // StateId is checked for presence along with the other required columns,
                    // before any database call is made.
                    if (!dtPara.Columns.Contains("StateId"))
                        throw new Exception("StateId Missing");


                    string businessPartnerId = Convert.ToString(dtPara.Rows[0]["BusinessPartnerId"]);
                    string sessionId = Convert.ToString(dtPara.Rows[0]["SessionId"]);
                    // Kept as a string here and converted only when the city query runs.
                    string stateId = Convert.ToString(dtPara.Rows[0]["StateId"]);

                    string[] paramNames = new string[] { "@BusinessPartnerId" };
                    object[] paramValues = new object[] { businessPartnerId };
                    List<SqlParameter> sqlPara = new List<SqlParameter>();
                    sqlPara = SqlHelper.Set_SQL_Parameters(paramNames, paramValues);
                    object objIsExist = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_BusinessPartnerId_4_App_Authentication", sqlPara.ToArray());
                    if (objIsExist != null)
                    {
                        string[] userlogin = Convert.ToString(objIsExist).Split('|');
                        if (Helper.Generate_N_Validate_Session(userlogin[0], userlogin[1]) == sessionId)
                        {
                            // The conversion runs only after the session check. With both an
                            // invalid session and StateId "abc", the session error is the one
                            // reported. A non-numeric or empty StateId throws FormatException, and
                            // its message becomes StatusMsg.
                            DataSet dsCustomerType = SqlHelper.ExecuteDataset(connString, "CityMaster_Get_By_StateId", Convert.ToInt64(stateId));
                            if (dsCustomerType.Tables.Count > 0 && dsCustomerType.Tables[0].Rows.Count > 0)
                            {
                                foreach (DataRow dr in dsCustomerType.Tables[0].Rows)
                                {
                                    // Inactive cities are dropped; a DBNull Status throws and ends
                                    // the request with an error.
                                    if (Convert.ToBoolean(dr["Status"]))
                                    {
                                        childResponseRow = new Dictionary<string, object>();
                                        foreach (DataColumn dc in dsCustomerType.Tables[0].Columns)
                                        {
                                            if (Convert.ToString(dc.ColumnName) == "CityId")
                                                childResponseRow.Add(dc.ColumnName, dr[dc]);
                                            else if (Convert.ToString(dc.ColumnName) == "CityName")
                                                childResponseRow.Add(dc.ColumnName, Convert.ToString(dr[dc]));
                                            else if (Convert.ToString(dc.ColumnName) == "Status")
                                                childResponseRow.Add(dc.ColumnName, dr[dc]);

                                        }
                                        parentSearchData.Add(childResponseRow);
                                    }
                                }
                                //************ Final Output *************

                                rows = new Dictionary<string, object>();
                                rows.Add("responseData", parentSearchData);
                                rows.Add("Status", "success");
                                parentRow.Add(rows);
                                //***********Convert complete all response row and make JSON object parent to string array element
                                retStatus = js.Serialize(parentRow);
                                //******************* Replace HTML content ************
                                retStatus = retStatus.Replace("\\u0026", "&");
                            }
                            else
                            {
                                // A state with no cities gives this error, whereas a state whose
                                // cities are all inactive gives success with an empty
                                // responseData.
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
                        throw new Exception("Invalid SessionId or BusinessPartnerId.");
                    }

                }
                else
                {
                    throw new Exception(requestData);
                }
            }
            catch (Exception e)
            {
                childResponseRow = new Dictionary<string, object>();
                childResponseRow.Add("Status", "error");
                childResponseRow.Add("StatusMsg", e.Message.ToString());
                parentSearchData.Add(childResponseRow);
                // Any cities added before an exception are serialized together with the error
                // object.
                retStatus = js.Serialize(parentSearchData);

            }
            retStatus = retStatus.Replace("u0026", "&");
            return retStatus;
        }
    }
}
