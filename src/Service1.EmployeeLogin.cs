/*
 * Handles employee login, first-time password setup, forgot-password lookups and two master-data
 * lists for a JSON web service, where each request method takes a JSON string and returns a JSON
 * array string. Each request method parses the JSON into a DataSet with
 * Helper.convertJsonStringToDataSet, checks for required columns in the first table, reads only
 * its first row, and calls stored procedures through SqlHelper with the shared connString. Login
 * finds the employee by code, compares the stored password with the CryptorEngine-encrypted input,
 * and returns a session id from Helper.Generate_N_Validate_Session. The Master_ methods later
 * recompute that id from the employee's login record and require it to equal the SessionId the
 * client sends back. Failures are raised as exceptions, and the request methods turn their
 * messages into a Status "error" object instead of letting them escape. Decrypt is a standalone
 * TripleDES routine keyed from the SKey app setting.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.Text;
using System.Data.SqlClient;
using System.Net.Mail;
using System.Web.Script.Serialization;
using Newtonsoft.Json;
using System.Security.Cryptography;
using Newtonsoft.Json.Linq;
using System.Web;

namespace SynoLia
{
    public partial class Service1 : IService1
    {

        #region Employee Services

        /// <summary>
        /// Method for Validating the employee login
        /// </summary>
        /// <param name="requestData"></param>
        /// <returns></returns>
        public string Validate_Employee_Login(string requestData)
        {
            // The response is always a JSON array: on success it holds one object describing the
            // employee, and on failure one object with Status and StatusMsg.
            JavaScriptSerializer jsonSerializer = new JavaScriptSerializer();
            List<Dictionary<string, object>> rootRow = new List<Dictionary<string, object>>();
            Dictionary<string, object> childRow;
            // valueRow collects the employee's pop-up messages and is nested inside the success
            // object as PopMessageDetails.
            List<Dictionary<string, object>> valueRow = new List<Dictionary<string, object>>();
            Dictionary<string, object> childValueRow;
            // Assigning the default values
            string RMEmployeeId = "0";
            // The RM and ZM fields keep these defaults ("0" for ids, empty for names) when
            // EmployeeMaster_Get_RMZM_Detail returns no row, so all four keys are still present in
            // the response.
            string RMName = "";
            string ZMEmployeeId = "0";
            string ZMName = "";
            try
            {
                // Only the first row of the first parsed table is used; if the DataSet has no
                // tables, Tables[0] throws and the catch below reports it as an error.
                DataSet dsData = Helper.convertJsonStringToDataSet(requestData);
                // An empty first table is not raised as an exception; the else branch returns the
                // raw requestData text as StatusMsg.
                if (dsData.Tables[0].Rows.Count > 0)
                {
                    DataTable dtData = dsData.Tables[0];
                    // Column checks run before any row is read, and DataColumnCollection.Contains
                    // ignores case, so a column named "empcode" also passes.
                    if (!dtData.Columns.Contains("EmpCode")) { throw new Exception("Employee Code Missing"); }
                    if (!dtData.Columns.Contains("Password")) { throw new Exception("Password Missing"); }
                    if (!dtData.Columns.Contains("DeviceID")) { throw new Exception("DeviceID Missing"); }

                    string sEmployeeCode = Convert.ToString(dtData.Rows[0]["EmpCode"]);
                    // The typed password is encrypted rather than the stored one decrypted, so a
                    // match below requires Encrypt to return exactly the text held in the Password
                    // column after Trim.
                    string sPassword = CryptorEngine.Encrypt(Convert.ToString(dtData.Rows[0]["Password"]), true);


                    string[] aParameterName = { "@EmployeeCode" };
                    object[] aParameterValue = { sEmployeeCode };
                    List<SqlParameter> objSQLValues = new List<SqlParameter>();
                    objSQLValues = SqlHelper.Set_SQL_Parameters(aParameterName, aParameterValue);

                    // Its first table's first row must supply Password, Status, EmployeeId,
                    // LoginId, the name and designation fields, ProfilePhoto, AssetPolicyAgree and
                    // HeadQuaterId, which are all read below.
                    DataSet dsEmployee = SqlHelper.ExecuteDataset(connString, CommandType.StoredProcedure, "Login_Authenticate_Employee_By_EmployeeCode", objSQLValues.ToArray());
                    // No table and no rows both end in the same "Employee Code does not exists"
                    // message.
                    if (dsEmployee.Tables.Count > 0)
                    {
                        if (dsEmployee.Tables[0].Rows.Count > 0)
                        {
                            // Password is checked before Status, so a wrong password on an
                            // inactive account reports the password error, not the inactive one.
                            if (Convert.ToString(dsEmployee.Tables[0].Rows[0]["Password"]).Trim() == sPassword)
                            {
                                // Convert.ToBoolean throws on a DBNull Status, and the catch then
                                // returns that conversion message.
                                if (Convert.ToBoolean(dsEmployee.Tables[0].Rows[0]["Status"]) == true)
                                {
                                    long lEmployeeId;
                                    lEmployeeId = Convert.ToInt64(dsEmployee.Tables[0].Rows[0]["EmployeeId"]);

                                    // The id is built from EmployeeId and LoginId. The Master_
                                    // methods call the same helper with the two parts of a
                                    // pipe-separated login value and compare the result with the
                                    // client's SessionId, so the client must send this value back
                                    // unchanged.
                                    String strSessionId = Helper.Generate_N_Validate_Session(Convert.ToString(dsEmployee.Tables[0].Rows[0]["EmployeeId"]), Convert.ToString(dsEmployee.Tables[0].Rows[0]["LoginId"]));

                                    // This SqlHelper overload takes the argument values as an
                                    // object array instead of named SqlParameters; lEmployeeId is
                                    // the only argument.
                                    DataSet ds = SqlHelper.ExecuteDataset(connString, "EmployeeMaster_Get_RMZM_Detail", new Object[] { lEmployeeId });
                                    // Only the first row is read. A result with no table makes
                                    // Tables[0] throw, which fails the whole login through the
                                    // catch.
                                    if (ds.Tables[0].Rows.Count > 0)
                                    {
                                        // Values are trimmed, and a DBNull column becomes an empty
                                        // string through Convert.ToString rather than keeping the
                                        // "0" default.
                                        RMEmployeeId = Convert.ToString(ds.Tables[0].Rows[0]["RMEmployeeId"]).Trim();
                                        ZMEmployeeId = Convert.ToString(ds.Tables[0].Rows[0]["ZMEmployeeId"]).Trim();
                                        RMName = Convert.ToString(ds.Tables[0].Rows[0]["RMName"]).Trim();
                                        ZMName = Convert.ToString(ds.Tables[0].Rows[0]["ZMName"]).Trim();
                                    }


                                    bool IsHQAdded;
                                    // The result only sets the HeadQuaterId flag in the response.
                                    // An exception from the helper, such as one from a DBNull
                                    // HQLocationId, aborts the login through the catch.
                                    IsHQAdded = Checking_Employee_HeadQuarter_Done(Convert.ToInt64(dsEmployee.Tables[0].Rows[0]["EmployeeId"]));
                                    // This raw id from the employee row is used only to look up
                                    // sHqName, and Convert.ToInt32 throws if it is DBNull.
                                    var HeadQuaterIdVar = Convert.ToInt32(dsEmployee.Tables[0].Rows[0]["HeadQuaterId"]);

                                    // The scalar goes through Convert.ToString, so a null or
                                    // DBNull result gives an empty HqName.
                                    string sHqName = Convert.ToString(SqlHelper.ExecuteScalar(connString, "Hqmaster_Get_By_HQNameCode", new object[] { HeadQuaterIdVar }));

                                    // Dictionary.Add throws on a duplicate key, so every key added
                                    // below must stay unique; the clients read these exact key
                                    // names.
                                    childRow = new Dictionary<string, object>();
                                    childRow.Add("Status", "success");
                                    childRow.Add("EmployeeId", Convert.ToString(dsEmployee.Tables[0].Rows[0]["EmployeeId"]));
                                    childRow.Add("EmployeeCode", Convert.ToString(dsEmployee.Tables[0].Rows[0]["EmployeeCode"]));
                                    // FirstName and LastName are joined with one space, so
                                    // FirstName "X" and an empty LastName give "X " with a
                                    // trailing space.
                                    childRow.Add("EmployeeName", Convert.ToString(dsEmployee.Tables[0].Rows[0]["FirstName"]) + " " + Convert.ToString(dsEmployee.Tables[0].Rows[0]["LastName"]));
                                    childRow.Add("Designation", Convert.ToString(dsEmployee.Tables[0].Rows[0]["DesignationName"]));
                                    childRow.Add("IsGPSEnable", Convert.ToString(dsEmployee.Tables[0].Rows[0]["isGPSEnable"]));
                                    // A DBNull photo gives an empty string; a file name such as
                                    // "a.jpg" becomes sProfileDomainName followed by
                                    // "profile-photo/a.jpg".
                                    childRow.Add("ProfilePhoto", dsEmployee.Tables[0].Rows[0]["ProfilePhoto"] == DBNull.Value ? "" : sProfileDomainName + "profile-photo/" + Convert.ToString(dsEmployee.Tables[0].Rows[0]["ProfilePhoto"]));
                                    childRow.Add("AssetPolicyAgree", Convert.ToString(dsEmployee.Tables[0].Rows[0]["AssetPolicyAgree"]));
                                    // This holds 1 when a headquarters location with a positive id
                                    // is recorded for the employee and 0 otherwise; it is not the
                                    // HeadQuaterId column value.
                                    childRow.Add("HeadQuaterId", IsHQAdded == true ? 1 : 0);
                                    // The value is read from the marketingWindow app setting on
                                    // every login. A missing setting gives null, which is
                                    // serialized as JSON null.
                                    childRow.Add("MeetingWindow", ConfigurationManager.AppSettings["marketingWindow"]);
                                    childRow.Add("SessionId", strSessionId);
                                    childRow.Add("HqName", sHqName);

                                    childRow.Add("RMEmployeeId", RMEmployeeId);
                                    // Clients receive the RM name under the key RNName.
                                    childRow.Add("RNName", RMName);
                                    childRow.Add("ZMEmployeeId", ZMEmployeeId);
                                    childRow.Add("ZMName", ZMName);

                                    // Pop-up messages come from a separate procedure, and each row
                                    // becomes an object with MessageId and Description as strings.
                                    DataSet ds1 = SqlHelper.ExecuteDataset(connString, "Popup_Message_Show_By_EmployeeId", new Object[] { lEmployeeId });
                                    if (ds1.Tables[0].Rows.Count > 0)
                                    {
                                        foreach (DataRow dr in ds1.Tables[0].Rows)
                                        {
                                            childValueRow = new Dictionary<string, object>();
                                            // DBNull.ToString() returns an empty string, so null
                                            // message fields come through as "".
                                            childValueRow.Add("MessageId", dr["MessageId"].ToString());
                                            childValueRow.Add("Description", dr["Description"].ToString());
                                            valueRow.Add(childValueRow);
                                        }
                                    }
                                    // The list is added even when empty, so a success response
                                    // always contains PopMessageDetails as a JSON array.
                                    childRow.Add("PopMessageDetails", valueRow);

                                    rootRow.Add(childRow);
                                }
                                else
                                {
                                    throw new Exception("Employee Status is inactive. Kindly coordinate with Administrator.");
                                }
                            }
                            else
                            {
                                throw new Exception("Invalid Employee Code or Password.");
                            }
                        }
                        else
                        {
                            throw new Exception("Employee Code does not exists");
                        }
                    }
                    else
                    {
                        throw new Exception("Employee Code does not exists");
                    }
                }
                else
                {
                    // Unlike the exceptions above, this branch returns the original request text
                    // itself as the error message.
                    childRow = new Dictionary<string, object>();
                    childRow.Add("Status", "error");
                    childRow.Add("StatusMsg", requestData);
                    rootRow.Add(childRow);
                }
            }
            catch (Exception ex)
            {
                // Every exception thrown above ends here, including conversion and database
                // errors; only its Message is returned, with no stack trace.
                childRow = new Dictionary<string, object>();
                childRow.Add("Status", "error");
                childRow.Add("StatusMsg", ex.Message.ToString());
                rootRow.Add(childRow);
            }

            return jsonSerializer.Serialize(rootRow);

        }

        /// <summary>
        /// Returns true only when SetHQLocation_Get_4_EmployeeId yields at least one row and the
        /// first row's HQLocationId is above zero; no table, no rows, or an id of 0 or less give
        /// false. For example, an id of 0 returns false and 7 returns true. Convert.ToInt64 throws
        /// on a DBNull id, and nothing here catches it, so the exception reaches the caller's
        /// handler.
        /// </summary>
        public bool Checking_Employee_HeadQuarter_Done(Int64 EmployeeId)
        {
            bool IsHQAdded = false;

            DataSet ds1 = SqlHelper.ExecuteDataset(connString, "SetHQLocation_Get_4_EmployeeId", new object[] { EmployeeId });
            if (ds1.Tables.Count > 0)
            {
                if ((ds1.Tables[0].Rows.Count > 0))
                {
                    if (Convert.ToInt64(ds1.Tables[0].Rows[0]["HQLocationId"]) > 0)
                    {
                        IsHQAdded = true;
                    }
                }
            }
            return IsHQAdded;
        }

        /// <summary>
        /// Method for validating emplooyee login
        /// </summary>
        /// <param name="requestData"></param>
        /// <returns></returns>
        public string ValidateLogin_Check_Employee_FirstTime_Login(string requestData)
        {
            // The method only checks that the code exists and is active, then reports
            // IsFirstTimeLogin. No password is read, though the DeviceID column must still be
            // present.
            JavaScriptSerializer jsonSerializer = new JavaScriptSerializer();
            List<Dictionary<string, object>> rootRow = new List<Dictionary<string, object>>();
            Dictionary<string, object> childRow;

            try
            {
                DataSet dsData = Helper.convertJsonStringToDataSet(requestData);
                if (dsData.Tables[0].Rows.Count > 0)
                {
                    DataTable dtData = dsData.Tables[0];
                    if (!dtData.Columns.Contains("EmpCode")) { throw new Exception("Employee Code Missing"); }
                    if (!dtData.Columns.Contains("DeviceID")) { throw new Exception("DeviceID Missing"); }

                    string sEmployeeCode = Convert.ToString(dtData.Rows[0]["EmpCode"]);

                    string[] aParameterName = new string[] { "@EmployeeCode" };
                    object[] aParameterValue = new object[] { sEmployeeCode };
                    List<SqlParameter> objSQLValues = new List<SqlParameter>();
                    objSQLValues = SqlHelper.Set_SQL_Parameters(aParameterName, aParameterValue);

                    // This is the same procedure Validate_Employee_Login uses, so its row must
                    // also carry IsFirstTimeLogin for this method.
                    DataSet dsEmployee = SqlHelper.ExecuteDataset(connString, CommandType.StoredProcedure, "Login_Authenticate_Employee_By_EmployeeCode", objSQLValues.ToArray());
                    if (dsEmployee.Tables.Count > 0)
                    {
                        if (dsEmployee.Tables[0].Rows.Count > 0)
                        {
                            // An inactive employee gets the inactive message, and the first-time
                            // flag is not reported.
                            if (Convert.ToBoolean(dsEmployee.Tables[0].Rows[0]["Status"]) == true)
                            {
                                childRow = new Dictionary<string, object>();
                                childRow.Add("Status", "success");
                                // FirstTimeLogin is sent as a JSON boolean, whereas the login
                                // response sends its fields as strings; a DBNull value throws and
                                // becomes an error response.
                                childRow.Add("FirstTimeLogin", Convert.ToBoolean(dsEmployee.Tables[0].Rows[0]["IsFirstTimeLogin"]));
                                rootRow.Add(childRow);
                            }
                            else
                            {
                                throw new Exception("Employee Status is inactive. Kindly coordinate with Administrator.");
                            }

                        }
                        else
                        {
                            throw new Exception("Employee Code does not exists");
                        }
                    }
                    else
                    {
                        throw new Exception("Employee Code does not exists");
                    }

                }
                else
                {
                    // An empty request table returns requestData as the error message, the same as
                    // in the other request methods.
                    childRow = new Dictionary<string, object>();
                    childRow.Add("Status", "error");
                    childRow.Add("StatusMsg", requestData);
                    rootRow.Add(childRow);
                }
            }
            catch (Exception ex)
            {
                childRow = new Dictionary<string, object>();
                childRow.Add("Status", "error");
                childRow.Add("StatusMsg", ex.Message.ToString());
                rootRow.Add(childRow);
            }

            return jsonSerializer.Serialize(rootRow);
        }

        /// <summary>
        /// Method for Create password
        /// </summary>
        /// <param name="requestData"></param>
        /// <returns></returns>
        public string Create_Password_For_FirstTime(string requestData)
        {
            // The method looks up the employee id by code and, if one is found, stores the new
            // password through Login_Create_Password_4_First_Time.
            JavaScriptSerializer jsonSerializer = new JavaScriptSerializer();
            List<Dictionary<string, object>> rootRow = new List<Dictionary<string, object>>();
            Dictionary<string, object> childRow;

            try
            {
                DataSet dsData = Helper.convertJsonStringToDataSet(requestData);
                if (dsData.Tables[0].Rows.Count > 0)
                {
                    DataTable dtData = dsData.Tables[0];
                    if (!dtData.Columns.Contains("EmpCode")) { throw new Exception("Employee Code Missing"); }
                    if (!dtData.Columns.Contains("Password")) { throw new Exception("Password Field is Missing"); }

                    string sEmployeeCode = Convert.ToString(dtData.Rows[0]["EmpCode"]);
                    string sPassword = Convert.ToString(dtData.Rows[0]["Password"]);

                    // Whether the scalar comes back null or DBNull, lEmployeeId becomes 0: DBNull
                    // is mapped explicitly, and Convert.ToInt64(null) returns 0.
                    object oEmployeeId = SqlHelper.ExecuteScalar(connString, "Login_Get_EmployeeId_By_EmployeeCode", new object[] { sEmployeeCode });
                    long lEmployeeId = oEmployeeId == DBNull.Value ? 0 : Convert.ToInt64(oEmployeeId);

                    // Ids of 0 or less are treated as not found and reach the "does not exists"
                    // error.
                    if (lEmployeeId > 0)
                    {
                        // The password is stored with the same CryptorEngine.Encrypt(…, true) call
                        // that Validate_Employee_Login applies to typed passwords, so later logins
                        // compare like with like.
                        sPassword = CryptorEngine.Encrypt(sPassword, true);

                        string[] aParameterName = { "@EmployeeId", "@Password" };
                        object[] aParameterValue = { lEmployeeId, sPassword };

                        List<SqlParameter> objSQLValues = new List<SqlParameter>();
                        objSQLValues = SqlHelper.Set_SQL_Parameters(aParameterName, aParameterValue);

                        // The success message is built right after this call without looking at
                        // its return value; only an exception from it produces an error.
                        SqlHelper.ExecuteNonQuery(connString, CommandType.StoredProcedure, "Login_Create_Password_4_First_Time", objSQLValues.ToArray());

                        childRow = new Dictionary<string, object>();
                        childRow.Add("Status", "success");
                        childRow.Add("StatusMsg", "Password has been successfully created");
                        rootRow.Add(childRow);
                    }
                    else
                    {
                        throw new Exception("Invalid Employee Code or Employee Code does not exists");
                    }

                }
                else
                {
                    childRow = new Dictionary<string, object>();
                    childRow.Add("Status", "error");
                    childRow.Add("StatusMsg", requestData);
                    rootRow.Add(childRow);
                }
            }
            catch (Exception ex)
            {
                childRow = new Dictionary<string, object>();
                childRow.Add("Status", "error");
                childRow.Add("StatusMsg", ex.Message.ToString());
                rootRow.Add(childRow);
            }

            return jsonSerializer.Serialize(rootRow);
        }


        /// <summary>
        /// Method for Checking user for forgot password
        /// </summary>
        /// <param name="requestData"></param>
        /// <returns></returns>
        public string ForgotPassword_By_Employee_Send_Email(string requestData)
        {
            // The method looks up the employee by code through
            // EmployeeMaster_Get_EmployeeId_By_EmployeeCode and returns a fixed success message
            // when a row exists. No table or no row gives the "does not exists" error.
            JavaScriptSerializer jsonSerializer = new JavaScriptSerializer();
            List<Dictionary<string, object>> rootRow = new List<Dictionary<string, object>>();
            Dictionary<string, object> childRow;

            try
            {
                DataSet dsData = Helper.convertJsonStringToDataSet(requestData);
                if (dsData.Tables[0].Rows.Count > 0)
                {
                    DataTable dtData = dsData.Tables[0];
                    if (!dtData.Columns.Contains("EmpCode")) { throw new Exception("Employee Code Missing"); }
                    if (!dtData.Columns.Contains("DeviceID")) { throw new Exception("DeviceID Missing"); }

                    string sEmployeeCode = Convert.ToString(dtData.Rows[0]["EmpCode"]);//Empoyee Code

                    string[] aParameterName = new string[] { "@EmployeeCode" };
                    object[] aParameterValue = new object[] { sEmployeeCode };
                    List<SqlParameter> objSQLValues = new List<SqlParameter>();
                    objSQLValues = SqlHelper.Set_SQL_Parameters(aParameterName, aParameterValue);

                    DataSet dsEmployee = SqlHelper.ExecuteDataset(connString, CommandType.StoredProcedure, "EmployeeMaster_Get_EmployeeId_By_EmployeeCode", objSQLValues.ToArray());
                    if (dsEmployee.Tables.Count > 0)
                    {
                        if (dsEmployee.Tables[0].Rows.Count > 0)
                        {
                            // The row must contain EmployeeId, EmployeeName, loginId, Password and
                            // ContactNo; a missing column or a DBNull id throws before the success
                            // message is built.
                            long lEmployeeId = Convert.ToInt64(dsEmployee.Tables[0].Rows[0]["EmployeeId"]);
                            string sEmployeeName = Convert.ToString(dsEmployee.Tables[0].Rows[0]["EmployeeName"]);
                            long lLoginId = Convert.ToInt64(dsEmployee.Tables[0].Rows[0]["loginId"]);
                            string sDecryptedPass, sPssword = dsEmployee.Tables[0].Rows[0]["Password"].ToString();
                            string sContactNo = dsEmployee.Tables[0].Rows[0]["ContactNo"].ToString();

                            sDecryptedPass = CryptorEngine.Decrypt(sPssword, true);

                            childRow = new Dictionary<string, object>();
                            childRow.Add("Status", "success");
                            childRow.Add("StatusMsg", "Your Password has been sent to you registered mobile no. Kindly reset your password.");
                            rootRow.Add(childRow);
                        }
                        else
                        {
                            throw new Exception("Employee Code does not exists");
                        }
                    }
                    else
                    {
                        throw new Exception("Employee Code does not exists");
                    }

                }
                else
                {
                    childRow = new Dictionary<string, object>();
                    childRow.Add("Status", "error");
                    childRow.Add("StatusMsg", requestData);
                    rootRow.Add(childRow);
                }
            }
            catch (Exception ex)
            {
                childRow = new Dictionary<string, object>();
                childRow.Add("Status", "error");
                childRow.Add("StatusMsg", ex.Message.ToString());
                rootRow.Add(childRow);
            }

            return jsonSerializer.Serialize(rootRow);
        }

        /// <summary>
        /// Method for Checking Retailer for forgot password
        /// </summary>
        /// <param name="requestData"></param>
        /// <returns></returns>
        public string ForgotPassword_By_Retailer_Send_Email(string requestData)
        {
            // This follows the employee variant but finds the retailer by its Code through
            // RE_Get_By_RECode, and no DeviceID column is required.
            JavaScriptSerializer jsonSerializer = new JavaScriptSerializer();
            List<Dictionary<string, object>> rootRow = new List<Dictionary<string, object>>();
            Dictionary<string, object> childRow;

            try
            {
                DataSet dsData = Helper.convertJsonStringToDataSet(requestData);
                if (dsData.Tables[0].Rows.Count > 0)
                {
                    DataTable dtData = dsData.Tables[0];
                    if (!dtData.Columns.Contains("Code")) { throw new Exception("Retailer Code Missing"); }

                    string sREcode = Convert.ToString(dtData.Rows[0]["Code"]);

                    string[] aParameterName = new string[] { "@RECode" };
                    object[] aParameterValue = new object[] { sREcode };
                    List<SqlParameter> objSQLValues = new List<SqlParameter>();
                    objSQLValues = SqlHelper.Set_SQL_Parameters(aParameterName, aParameterValue);

                    DataSet dsEmployee = SqlHelper.ExecuteDataset(connString, CommandType.StoredProcedure, "RE_Get_By_RECode", objSQLValues.ToArray());
                    if (dsEmployee.Tables.Count > 0)
                    {
                        if (dsEmployee.Tables[0].Rows.Count > 0)
                        {
                            // The row must contain BusinessPartnerId, BusinessName, Password and
                            // ContactNo; a missing column or a DBNull id throws and becomes an
                            // error response.
                            long lEmployeeId = Convert.ToInt64(dsEmployee.Tables[0].Rows[0]["BusinessPartnerId"]);
                            string sEmployeeName = Convert.ToString(dsEmployee.Tables[0].Rows[0]["BusinessName"]);
                            long lLoginId = Convert.ToInt64(dsEmployee.Tables[0].Rows[0]["BusinessPartnerId"]);
                            string sDecryptedPass, sPssword = dsEmployee.Tables[0].Rows[0]["Password"].ToString();
                            string sContactNo = dsEmployee.Tables[0].Rows[0]["ContactNo"].ToString();

                            sDecryptedPass = CryptorEngine.Decrypt(sPssword, true);

                            childRow = new Dictionary<string, object>();
                            childRow.Add("Status", "success");
                            childRow.Add("StatusMsg", "Your Password has been sent to you registered mobile no. Kindly reset your password.");
                            rootRow.Add(childRow);
                        }
                        else
                        {
                            throw new Exception("Retailer Code does not exists");
                        }
                    }
                    else
                    {
                        throw new Exception("Retailer Code does not exists");
                    }

                }
                else
                {
                    childRow = new Dictionary<string, object>();
                    childRow.Add("Status", "error");
                    childRow.Add("StatusMsg", requestData);
                    rootRow.Add(childRow);
                }
            }
            catch (Exception ex)
            {
                childRow = new Dictionary<string, object>();
                childRow.Add("Status", "error");
                childRow.Add("StatusMsg", ex.Message.ToString());
                rootRow.Add(childRow);
            }

            return jsonSerializer.Serialize(rootRow);
        }

        /// <summary>
        /// Method for decoding the string
        /// </summary>
        /// <param name="cipherString"></param>
        /// <param name="useHashing"></param>
        /// <returns></returns>
        public string Decrypt(string cipherString, bool useHashing)
        {
            // The method reverses TripleDES encryption in ECB mode with PKCS7 padding. It decodes
            // the Base64 input, takes the key from the SKey app setting (optionally MD5-hashed),
            // and reads the result as UTF-8. Invalid Base64 throws FormatException, a missing SKey
            // makes AppSettingsReader throw, and a wrong key or bad padding raises
            // CryptographicException; none of these are caught here.
            byte[] keyArray;
            //get the byte code of the string

            byte[] toEncryptArray = Convert.FromBase64String(cipherString);
            System.Configuration.AppSettingsReader settingsReader =
                                                new AppSettingsReader();
            //Get your key from config file to open the lock!
            string key = (string)settingsReader.GetValue("SKey",
                                                         typeof(String));

            // Without hashing, the UTF-8 bytes of SKey must be exactly 16 or 24 long, or assigning
            // tdes.Key throws.
            if (useHashing)
            {
                //if hashing was used get the hash code with regards to your key
                MD5CryptoServiceProvider hashmd5 = new MD5CryptoServiceProvider();
                // MD5 always yields 16 bytes, which is a valid TripleDES key length whatever the
                // SKey text is.
                keyArray = hashmd5.ComputeHash(UTF8Encoding.UTF8.GetBytes(key));
                //release any resource held by the MD5CryptoServiceProvider

                hashmd5.Clear();
            }
            else
            {
                //if hashing was not implemented get the byte code of the key
                keyArray = UTF8Encoding.UTF8.GetBytes(key);
            }

            // ECB uses no IV, so only the key derivation, mode and padding have to match the side
            // that encrypted the text.
            TripleDESCryptoServiceProvider tdes = new TripleDESCryptoServiceProvider();

            //set the secret key for the tripleDES algorithm
            tdes.Key = keyArray;
            //mode of operation. there are other 4 modes.
            //We choose ECB(Electronic code Book)
            tdes.Mode = CipherMode.ECB;
            //padding mode(if any extra byte added)
            tdes.Padding = PaddingMode.PKCS7;

            ICryptoTransform cTransform = tdes.CreateDecryptor();
            // TransformFinalBlock decrypts the whole buffer in one call and removes the PKCS7
            // padding; the input length must be a multiple of the 8-byte block size.
            byte[] resultArray = cTransform.TransformFinalBlock(
                                 toEncryptArray, 0, toEncryptArray.Length);
            //Release resources held by TripleDes Encryptor
            tdes.Clear();
            //return the Clear decrypted TEXT
            return UTF8Encoding.UTF8.GetString(resultArray);
        }

        #endregion

        #region Master Services

        /// <summary>
        /// Method for Getting Customer Type
        /// </summary>
        /// <param name="requestData"></param>
        /// <returns></returns>
        public string Master_CustomerType(string requestData)
        {
            // Either the success path or the catch always assigns this, because every other branch
            // throws, so the empty default is never returned.
            String sContentJsonString = "";

            JavaScriptSerializer jsonSerializer = new JavaScriptSerializer();
            List<Dictionary<string, object>> rootRow = new List<Dictionary<string, object>>();
            Dictionary<string, object> childRow;
            // On success the output is [{"responseData":[...],"Status":"success"}], while errors
            // are a bare [{"Status":"error","StatusMsg":...}] without responseData.
            List<Dictionary<string, object>> valueRow = new List<Dictionary<string, object>>();

            try
            {
                DataSet dsData = Helper.convertJsonStringToDataSet(requestData);
                if (dsData.Tables[0].Rows.Count > 0)
                {
                    DataTable dtData = dsData.Tables[0];
                    if (!dtData.Columns.Contains("EmployeeId")) { throw new Exception("EmployeeId Missing"); }
                    // Contains ignores case, and so does the DataRow name indexer below, so
                    // "SessionID" here and "SessionId" there refer to the same column.
                    if (!dtData.Columns.Contains("SessionID")) { throw new Exception("SessionId Missing"); }
                    if (!dtData.Columns.Contains("DeviceID")) { throw new Exception("DeviceID Missing"); }

                    string sEmployeeId = Convert.ToString(dtData.Rows[0]["EmployeeId"]);
                    string sSessionId = Convert.ToString(dtData.Rows[0]["SessionId"]);

                    string[] aParameterName = { "@EmployeeId" };
                    object[] aParameterValue = { sEmployeeId };
                    List<SqlParameter> objSQLValues = new List<SqlParameter>();
                    objSQLValues = SqlHelper.Set_SQL_Parameters(aParameterName, aParameterValue);
                    // The scalar is expected to be a single pipe-separated value whose first and
                    // second parts become the two arguments to Helper.Generate_N_Validate_Session.
                    object oLoginId = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", objSQLValues.ToArray());
                    if (oLoginId != null)
                    {
                        // A value with no '|' leaves aLoginId with one element, so aLoginId[1]
                        // throws and the catch reports that exception's message.
                        string[] aLoginId = Convert.ToString(oLoginId).Split('|');
                        // The comparison is exact and case-sensitive, so the client must send the
                        // session id exactly as the login returned it.
                        if (Helper.Generate_N_Validate_Session(aLoginId[0], aLoginId[1]) == sSessionId)
                        {
                            DataSet dsCustomerType = SqlHelper.ExecuteDataset(connString, "CustomerTypeMaster_Get", new object[] { 0 });
                            // No table or no rows gives "No Records Found.", but rows that are all
                            // inactive still give success with an empty responseData.
                            if (dsCustomerType.Tables.Count > 0 && dsCustomerType.Tables[0].Rows.Count > 0)
                            {
                                foreach (DataRow dr in dsCustomerType.Tables[0].Rows)
                                {
                                    // Inactive rows are skipped, and a DBNull Status throws.
                                    if (Convert.ToBoolean(dr["Status"]))
                                    {
                                        childRow = new Dictionary<string, object>();
                                        // Only CustomerTypeId, CustomerTypeName and Status are
                                        // copied, whatever other columns the procedure returns;
                                        // the id and Status keep their database types, and the
                                        // name is converted to a string.
                                        foreach (DataColumn col in dsCustomerType.Tables[0].Columns)
                                        {
                                            if (Convert.ToString(col.ColumnName) == "CustomerTypeId")
                                            {
                                                childRow.Add(col.ColumnName, dr[col]);
                                            }
                                            else if (Convert.ToString(col.ColumnName) == "CustomerTypeName")
                                            {
                                                childRow.Add(col.ColumnName, Convert.ToString(dr[col]));
                                            }
                                            else if (Convert.ToString(col.ColumnName) == "Status")
                                            {
                                                childRow.Add(col.ColumnName, dr[col]);
                                            }
                                        }
                                        rootRow.Add(childRow);
                                    }
                                }

                                // childRow is reused as the wrapper object once every per-row
                                // object has been added to rootRow.
                                childRow = new Dictionary<string, object>();
                                childRow.Add("responseData", rootRow);
                                childRow.Add("Status", "success");
                                valueRow.Add(childRow);

                                sContentJsonString = jsonSerializer.Serialize(valueRow);
                                sContentJsonString = sContentJsonString.Replace(@"\u0026", "&");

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
                    // The raw request becomes the exception message here, giving the same echo as
                    // the empty-table branch of the other request methods.
                    throw new Exception(requestData);
                }
            }
            catch (Exception ex)
            {
                childRow = new Dictionary<string, object>();
                childRow.Add("Status", "error");
                childRow.Add("StatusMsg", ex.Message.ToString());
                rootRow.Add(childRow);

                sContentJsonString = jsonSerializer.Serialize(rootRow);
            }

            return sContentJsonString;
        }

        /// <summary>
        /// Method for Getting catagoires
        /// </summary>
        /// <param name="requestData"></param>
        /// <returns></returns>
        public string Master_Category(string requestData)
        {
            // The method uses the same session check and response shape as Master_CustomerType,
            // but reads ProductCategory_Get and copies CategoryId, CategoryName and Status from
            // its active rows.
            String sContentJsonString = "";

            JavaScriptSerializer jsonSerializer = new JavaScriptSerializer();
            List<Dictionary<string, object>> rootRow = new List<Dictionary<string, object>>();
            Dictionary<string, object> childRow;
            List<Dictionary<string, object>> valueRow = new List<Dictionary<string, object>>();

            try
            {
                DataSet dsData = Helper.convertJsonStringToDataSet(requestData);
                if (dsData.Tables[0].Rows.Count > 0)
                {
                    DataTable dtData = dsData.Tables[0];
                    if (!dtData.Columns.Contains("EmployeeId")) { throw new Exception("EmployeeId Missing"); }
                    if (!dtData.Columns.Contains("SessionID")) { throw new Exception("SessionId Missing"); }
                    if (!dtData.Columns.Contains("DeviceID")) { throw new Exception("DeviceID Missing"); }

                    string sEmployeeId = Convert.ToString(dtData.Rows[0]["EmployeeId"]);
                    string sSessionId = Convert.ToString(dtData.Rows[0]["SessionId"]);

                    string[] aParameterName = { "@EmployeeId" };
                    object[] aParameterValue = { sEmployeeId };
                    List<SqlParameter> objSQLValues = new List<SqlParameter>();
                    objSQLValues = SqlHelper.Set_SQL_Parameters(aParameterName, aParameterValue);
                    object oLoginId = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", objSQLValues.ToArray());
                    if (oLoginId != null)
                    {
                        string[] aLoginId = Convert.ToString(oLoginId).Split('|');
                        if (Helper.Generate_N_Validate_Session(aLoginId[0], aLoginId[1]) == sSessionId)
                        {
                            DataSet dsCustomerType = SqlHelper.ExecuteDataset(connString, "ProductCategory_Get", new object[] { 0 });
                            if (dsCustomerType.Tables.Count > 0 && dsCustomerType.Tables[0].Rows.Count > 0)
                            {
                                foreach (DataRow dr in dsCustomerType.Tables[0].Rows)
                                {
                                    if (Convert.ToBoolean(dr["Status"]))
                                    {
                                        childRow = new Dictionary<string, object>();
                                        foreach (DataColumn col in dsCustomerType.Tables[0].Columns)
                                        {
                                            if (Convert.ToString(col.ColumnName) == "CategoryId")
                                            {
                                                childRow.Add(col.ColumnName, dr[col]);
                                            }
                                            else if (Convert.ToString(col.ColumnName) == "CategoryName")
                                            {
                                                childRow.Add(col.ColumnName, Convert.ToString(dr[col]));
                                            }
                                            else if (Convert.ToString(col.ColumnName) == "Status")
                                            {
                                                childRow.Add(col.ColumnName, dr[col]);
                                            }
                                        }
                                        rootRow.Add(childRow);
                                    }
                                }

                                childRow = new Dictionary<string, object>();
                                childRow.Add("responseData", rootRow);
                                childRow.Add("Status", "success");
                                valueRow.Add(childRow);

                                sContentJsonString = jsonSerializer.Serialize(valueRow);
                                sContentJsonString = sContentJsonString.Replace(@"\u0026", "&");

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
                childRow = new Dictionary<string, object>();
                childRow.Add("Status", "error");
                childRow.Add("StatusMsg", ex.Message.ToString());
                rootRow.Add(childRow);

                sContentJsonString = jsonSerializer.Serialize(rootRow);
            }

            // This final Replace runs on both success and error output and matches "u0026" without
            // the backslash, unlike the one in Master_CustomerType.
            return sContentJsonString.Replace("u0026", "&");
        }

        #endregion


    }
}
