/*
 * Serves the employee self-service endpoints for profile lookup, password change, the asset-policy
 * view and its acceptance, and the list of employees under a parent. Each method parses its JSON
 * request string with Helper.convertJsonStringToDataSet and reads only the first row of the first
 * table. It then checks the caller's session: a pipe-separated pair comes back from
 * Login_Get_By_EmployeeId_4_App_Authentication, both halves go through
 * Helper.Generate_N_Validate_Session, and the result must equal the request's SessionId before any
 * data procedure runs. Results are lists of dictionaries serialized with JavaScriptSerializer,
 * using the connString and sProfileDomainName fields declared elsewhere in the class. Every
 * failure, including deliberate validation throws, is caught in the same method and returned as a
 * Status/StatusMsg error object.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.ServiceModel.Web;
using System.Text;
using System.ServiceModel;
using System.Configuration;
using System.Security.Cryptography;
using System.Data.SqlClient;
using System.Web.Script.Serialization;
namespace SynoLia
{
    public partial class Service1 : IService1
    {
        /// <summary>
        /// Returns the caller's own EmployeeMaster_Get rows after a session check. Date columns are
        /// reformatted and the photo file name is expanded to a URL. The rows are wrapped as
        /// [{"responseData":[...],"Status":"success"}].
        /// </summary>
        public string Employee_Profile_Get_By_Id(string requestData)
        {
            string returnJson = "";
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            // Holds one dictionary per result row on success. The catch block also appends its
            // error object here and serializes this list directly, without the responseData
            // wrapper.
            List<Dictionary<string, object>> returnRows = new List<Dictionary<string, object>>();
            Dictionary<string, object> rows = null;
            List<Dictionary<string, object>> returnRows2 = new List<Dictionary<string, object>>();
            try
            {

                // Only Tables[0].Rows[0] of the parsed request is used, so extra request rows are
                // ignored. If the parsed set has no table, the Tables[0] access throws and becomes
                // an error response.
                DataSet dsRequestData = Helper.convertJsonStringToDataSet(requestData);
                if (dsRequestData.Tables[0].Rows.Count > 0)
                {
                    DataTable dt = dsRequestData.Tables[0];

                    if (!dt.Columns.Contains("EmployeeId"))
                    {
                        throw new Exception("EmployeeId Missing");
                    }

                    // DataColumnCollection name lookup falls back to a case-insensitive match, so
                    // this check for "SessionID" accepts a column named SessionId. The indexer
                    // read with "SessionId" further down resolves the same way.
                    if (!dt.Columns.Contains("SessionID"))
                    {
                        throw new Exception("SessionId Missing");
                    }

                    if (!dt.Columns.Contains("DeviceID"))
                    {
                        throw new Exception("DeviceID Missing");
                    }

                    // Convert.ToString maps DBNull to an empty string, so a null EmployeeId in the
                    // request is passed on to the procedures as "".
                    string EmployeeId = Convert.ToString(dt.Rows[0]["EmployeeId"]);
                    string SessionId = Convert.ToString(dt.Rows[0]["SessionId"]);
                    // This one-parameter list serves both the authentication lookup and the
                    // EmployeeMaster_Get call below, because both procedures take @EmployeeId.
                    string[] paramname = { "@EmployeeId" };
                    object[] paramvalue = { EmployeeId };
                    var param = new List<SqlParameter>();
                    param = SqlHelper.Set_SQL_Parameters(paramname, paramvalue);
                    // The scalar is expected to hold two values joined by '|'. A null scalar,
                    // meaning no login record was found, takes the "Invalid SessionId or
                    // EmployeeId." branch.
                    var scalar = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", param.ToArray());
                    if (scalar != null)
                    {
                        // If the stored value has no '|', sessions[1] throws
                        // IndexOutOfRangeException, and the catch returns that exception's message
                        // as StatusMsg. The comparison on the next line uses string ==, so it is
                        // ordinal and case-sensitive.
                        string[] sessions = Convert.ToString(scalar).Split('|');
                        if (Helper.Generate_N_Validate_Session(sessions[0], sessions[1]) == SessionId)
                        {
                            // Runs only after the session matches, so no profile data is read for
                            // an invalid session.
                            DataSet ds = SqlHelper.ExecuteDataset(connString, CommandType.StoredProcedure, "EmployeeMaster_Get", param.ToArray());
                            if (ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                            {
                                foreach (DataRow row in ds.Tables[0].Rows)
                                {
                                    rows = new Dictionary<string, object>();
                                    foreach (DataColumn col in ds.Tables[0].Columns)
                                    {
                                        // For these five columns, a stored date such as 2021-03-05
                                        // becomes "05/03/2021", and DBNull becomes "". The value
                                        // goes through Convert.ToString and then
                                        // Convert.ToDateTime, both of which use the current
                                        // culture, so the round trip depends on the server's
                                        // culture settings.
                                        if (col.ColumnName == "DateOfJoining" || col.ColumnName == "DateOfResignation" || col.ColumnName == "CreatedDateTime" || col.ColumnName == "DateOfBirth" || col.ColumnName == "LastDateOfWork")
                                        {
                                            rows.Add(col.ColumnName, (row[col] != System.DBNull.Value ? Convert.ToDateTime(Convert.ToString(row[col])).ToString("dd/MM/yyyy") : ""));
                                        }
                                        else if (col.ColumnName == "ProfilePhoto")
                                        {
                                            // A photo value such as " a.jpg " becomes
                                            // sProfileDomainName + "/profile-photo/a.jpg". A
                                            // DBNull photo converts to "", which leaves the URL
                                            // ending in "/profile-photo/".
                                            rows.Add(col.ColumnName, sProfileDomainName + "/profile-photo/" + Convert.ToString(row["ProfilePhoto"]).Trim());
                                        }
                                        else
                                        {
                                            // All other columns keep their database type, so
                                            // numbers and flags serialize as JSON numbers or
                                            // booleans rather than strings.
                                            rows.Add(col.ColumnName, row[col]);
                                        }
                                    }
                                    returnRows.Add(rows);
                                }
                                // A fresh dictionary is used so the wrapper does not reuse the
                                // last row's dictionary. It produces a one-element list whose
                                // responseData holds every row.
                                rows = new Dictionary<string, object>();
                                rows.Add("responseData", returnRows);
                                rows.Add("Status", "success");
                                returnRows2.Add(rows);
                                returnJson = serializer.Serialize(returnRows2);
                                returnJson = returnJson.Replace("\\u0026", "&");
                            }
                            else
                            {
                                // An empty result set counts as a failure here, not as an empty
                                // success list.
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
                    // When the request parses to a table with no rows, the raw request text itself
                    // becomes the StatusMsg returned to the caller.
                    throw new Exception(requestData);
                }
            }
            catch (Exception exc)
            {
                // Error shape is [{"Status":"error","StatusMsg":"..."}]. Any row dictionaries
                // already in returnRows stay in front of the error object.
                rows = new Dictionary<string, object>();
                rows.Add("Status", "error");
                rows.Add("StatusMsg", exc.Message.ToString());
                returnRows.Add(rows);
                returnJson = serializer.Serialize(returnRows);
            }
            // This replacement runs on both the success and the error payloads. On the success
            // path the full escape has already been replaced above.
            return returnJson.Replace("u0026", "&");
        }

        /// <summary>
        /// Changes the caller's password after a session check. The check compares the encrypted
        /// old password with the Password stored for the supplied employee code, then writes the
        /// encrypted new password through Login_ChangePassword for the supplied EmployeeId.
        /// </summary>
        public string Employee_Change_Password(string requestData)
        {
            string returnJson = "";
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            List<Dictionary<string, object>> returnRows = new List<Dictionary<string, object>>();
            List<Dictionary<string, object>> returnRows2 = new List<Dictionary<string, object>>();
            Dictionary<string, object> rows;
            try
            {

                DataSet dsRequestData = Helper.convertJsonStringToDataSet(requestData);
                if (dsRequestData.Tables[0].Rows.Count > 0)
                {
                    DataTable dt = dsRequestData.Tables[0];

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
                    if (!dt.Columns.Contains("OldPassword"))
                    {
                        throw new Exception("OldPassword Missing");
                    }
                    if (!dt.Columns.Contains("NewPassword"))
                    {
                        throw new Exception("NewPassword Missing");
                    }
                    // EmpCode is required because the stored password is fetched by employee code
                    // rather than by EmployeeId.
                    if (!dt.Columns.Contains("EmpCode"))
                    {
                        throw new Exception("EmpCode Missing");
                    }
                    string EmployeeId = Convert.ToString(dt.Rows[0]["EmployeeId"]);
                    string OldPassword = Convert.ToString(dt.Rows[0]["OldPassword"]);
                    string NewPassword = Convert.ToString(dt.Rows[0]["NewPassword"]);
                    string EmpCode = Convert.ToString(dt.Rows[0]["EmpCode"]);
                    string SessionId = Convert.ToString(dt.Rows[0]["SessionId"]);
                    string[] paramname = { "@EmployeeId" };
                    object[] paramvalue = { EmployeeId };
                    var param = new List<SqlParameter>();
                    param = SqlHelper.Set_SQL_Parameters(paramname, paramvalue);
                    // Same session gate as the other endpoints. The procedure receives only
                    // @EmployeeId, so the session pair is tied to that id.
                    var scalar = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", param.ToArray());
                    if (scalar != null)
                    {
                        string[] sessions = Convert.ToString(scalar).Split('|');
                        if (Helper.Generate_N_Validate_Session(sessions[0], sessions[1]) == SessionId)
                        {
                            // Both values are encrypted with the same call. The old one can then
                            // be compared with the stored Password column, which this code expects
                            // to hold the same encrypted form, and the new one is stored in that
                            // form.
                            OldPassword = CryptorEngine.Encrypt(OldPassword, true);
                            NewPassword = CryptorEngine.Encrypt(NewPassword, true);
                            string[] paramname1 = { "@EmployeeCode" };
                            object[] paramvalue1 = { EmpCode };
                            param = new List<SqlParameter>();
                            param = SqlHelper.Set_SQL_Parameters(paramname1, paramvalue1);

                            // If the procedure returns no result set, Tables[0] throws and the
                            // caller receives that exception's message instead of "Employee Code
                            // does not exists".
                            DataSet ds = SqlHelper.ExecuteDataset(connString, CommandType.StoredProcedure, "Login_Authenticate_Employee_By_EmployeeCode", param.ToArray());
                            if (ds.Tables[0].Rows.Count > 0)
                            {
                                // Both sides are trimmed so padding in the stored column does not
                                // cause a mismatch. The comparison is otherwise exact and
                                // case-sensitive.
                                if (Convert.ToString(ds.Tables[0].Rows[0]["Password"]).Trim() == OldPassword.Trim())
                                {
                                    // The update is keyed by the request's EmployeeId, while the
                                    // password check above used the row found by EmpCode.
                                    string[] paramname2 = { "@EmployeeId", "@Password" };
                                    object[] paramvalue2 = { EmployeeId, NewPassword };
                                    param = new List<SqlParameter>();
                                    param = SqlHelper.Set_SQL_Parameters(paramname2, paramvalue2);

                                    SqlHelper.ExecuteNonQuery(connString, CommandType.StoredProcedure, "Login_ChangePassword", param.ToArray());
                                    rows = new Dictionary<string, object>();
                                    // The success result is a flat
                                    // [{"Status":"success","StatusMsg":...}] with no responseData
                                    // wrapper, unlike the read endpoints.
                                    rows.Add("Status", "success");
                                    rows.Add("StatusMsg", "Your Password has been successfully Changed");
                                    returnRows.Add(rows);

                                    returnJson = serializer.Serialize(returnRows);
                                }
                                else
                                {
                                    throw new Exception("Old Password does not match.");
                                }
                            }
                            else
                            {
                                throw new Exception("Employee Code does not exists");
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
            catch (Exception exc)
            {
                rows = new Dictionary<string, object>();
                rows.Add("Status", "error");
                rows.Add("StatusMsg", exc.Message.ToString());
                returnRows.Add(rows);
                returnJson = serializer.Serialize(returnRows);
            }
            // No ampersand unescaping is applied here, because neither the success nor the usual
            // error messages carry data values.
            return returnJson;
        }

        /// <summary>
        /// Returns selected profile fields and the caller's assigned devices in one responseData
        /// list, plus a PolicyAgreement value read from Login_Employee_Policy_Check.
        /// </summary>
        public string Employee_Asset_Policy(string requestData)
        {
            string returnJson = "";
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            List<Dictionary<string, object>> returnRows = new List<Dictionary<string, object>>();
            Dictionary<string, object> rows = null;
            List<Dictionary<string, object>> returnRows2 = new List<Dictionary<string, object>>();
            try
            {

                DataSet dsRequestData = Helper.convertJsonStringToDataSet(requestData);
                if (dsRequestData.Tables[0].Rows.Count > 0)
                {
                    DataTable dt = dsRequestData.Tables[0];

                    // Only EmployeeId is validated here. If the request has no SessionId column,
                    // the indexer read below throws ArgumentException and its message becomes the
                    // StatusMsg.
                    if (!dt.Columns.Contains("EmployeeId"))
                    {
                        throw new Exception("EmployeeId Missing");
                    }

                    string EmployeeId = Convert.ToString(dt.Rows[0]["EmployeeId"]);
                    string SessionId = Convert.ToString(dt.Rows[0]["SessionId"]);
                    string[] paramname = { "@EmployeeId" };
                    object[] paramvalue = { EmployeeId };
                    var param = new List<SqlParameter>();
                    param = SqlHelper.Set_SQL_Parameters(paramname, paramvalue);
                    // Same session gate as the other endpoints. A mismatch throws before any
                    // profile or device data is read.
                    var scalar = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", param.ToArray());
                    if (scalar != null)
                    {
                        string[] sessions = Convert.ToString(scalar).Split('|');
                        if (Helper.Generate_N_Validate_Session(sessions[0], sessions[1]) == SessionId)
                        {
                            // The parameter array built for the session lookup is passed again,
                            // since EmployeeMaster_Get also takes @EmployeeId.
                            DataSet ds = SqlHelper.ExecuteDataset(connString, CommandType.StoredProcedure, "EmployeeMaster_Get",param.ToArray());
                            // When ds is null or has no tables, no branch below writes returnJson.
                            // The method then returns an empty string, neither a success nor an
                            // error object.
                            if (ds != null && ds.Tables.Count > 0)
                            {
                                if (ds.Tables[0].Rows.Count > 0)
                                {
                                    foreach (DataRow row in ds.Tables[0].Rows)
                                    {
                                        rows = new Dictionary<string, object>();
                                        foreach (DataColumn col in ds.Tables[0].Columns)
                                        {
                                            // Only these six columns are copied, with DBNull
                                            // replaced by "". Every other column of
                                            // EmployeeMaster_Get is left out of this response.
                                            if (col.ColumnName == "FirstName" || col.ColumnName == "LastName" || col.ColumnName == "EmployeeCode" || col.ColumnName == "OfficialEmailId" || col.ColumnName == "DesignationName" || col.ColumnName == "DepartmentName")
                                            {
                                                rows.Add(col.ColumnName, (row[col] != System.DBNull.Value ? row[col] : (object)""));
                                            }
                                            else if (col.ColumnName == "HqName")
                                            {
                                                // HqName and HQCode are merged into one field. For
                                                // example, "North" and "N1" give "North - N1", and
                                                // two nulls give " - ". HQCode is read directly, so
                                                // it must exist as a column.
                                                rows.Add("HQLocation", (row["HqName"] != System.DBNull.Value ? row["HqName"] : (object)"") + " - " + (row["HQCode"] != System.DBNull.Value ? row["HQCode"] : (object)""));
                                            }
                                       
                                        }
                                        returnRows.Add(rows);
                                    }
                                }
                                // Device dictionaries are appended to the same returnRows list
                                // after the employee dictionary. Clients therefore receive mixed
                                // objects in responseData and must tell them apart by their keys.
                                DataSet ds2 = SqlHelper.ExecuteDataset(connString, CommandType.StoredProcedure, "AssetDeviceMaster_Get_By_EmployeeId", param.ToArray());
                                    if (ds2.Tables[0].Rows.Count > 0)
                                    {
                                        foreach (DataRow row in ds2.Tables[0].Rows)
                                        {
                                            rows = new Dictionary<string, object>();
                                            foreach (DataColumn col in ds2.Tables[0].Columns)
                                            {
                                                // Device columns are whitelisted like the employee
                                                // columns above. A DBNull value is replaced by an
                                                // empty string.
                                                if (col.ColumnName == "DeviceName" || col.ColumnName == "DeviceID" || col.ColumnName == "SerialNo" || col.ColumnName == "IMEINo" || col.ColumnName == "MACID" || col.ColumnName == "Model" || col.ColumnName == "PartNo")
                                                {
                                                    rows.Add(col.ColumnName, (row[col] != System.DBNull.Value ? row[col] : ""));
                                                }
                                            }
                                            returnRows.Add(rows);
                                        }
                                    }
                                // This ExecuteScalar overload passes EmployeeId as a bare value
                                // rather than a named parameter. Convert.ToInt16 maps a null
                                // result to 0 and throws for non-numeric results, which sends the
                                // call to the error path.
                                int agree_policy =  Convert.ToInt16(SqlHelper.ExecuteScalar(connString, "Login_Employee_Policy_Check", EmployeeId));
                                rows = new Dictionary<string, object>();
                                rows.Add("responseData", returnRows);
                                rows.Add("Status", "success");
                                // The value is sent as text, so a scalar of 1 arrives as "1".
                                rows.Add("PolicyAgreement", agree_policy.ToString());
                                returnRows2.Add(rows);
                                returnJson = serializer.Serialize(returnRows2);
                                returnJson = returnJson.Replace("\\u0026", "&");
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
            catch (Exception exc)
            {
                rows = new Dictionary<string, object>();
                rows.Add("Status", "error");
                rows.Add("StatusMsg", exc.Message.ToString());
                // An exception raised after the profile or device dictionaries were added leaves
                // them in returnRows ahead of the error object.
                returnRows.Add(rows);
                returnJson = serializer.Serialize(returnRows);
            }
            return returnJson;
        }

        /// <summary>
        /// Records that the caller accepted the asset policy and builds an HTML document with the
        /// policy text, device details, employee details and declaration. It then raises a
        /// notification for the parent employee and emails the document. It returns a flat success
        /// object.
        /// </summary>
        public string Employee_Asset_Policy_Agreement_Commit(string requestData)
        {
            string returnJson = "";
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            List<Dictionary<string, object>> returnRows = new List<Dictionary<string, object>>();
            List<Dictionary<string, object>> returnRows2 = new List<Dictionary<string, object>>();
            Dictionary<string, object> rows;
            // sb collects the employee-detail rows and sbAssetDetils the per-device rows. Both are
            // spliced into Content further down.
            StringBuilder sb = new StringBuilder();
            StringBuilder sbAssetDetils = new StringBuilder();
            try
            {

                DataSet dsRequestData = Helper.convertJsonStringToDataSet(requestData);
                if (dsRequestData.Tables[0].Rows.Count > 0)
                {
                    DataTable dt = dsRequestData.Tables[0];

                    if (!dt.Columns.Contains("EmployeeId"))
                    {
                        throw new Exception("EmployeeId Missing");
                    }

                    string EmployeeId = Convert.ToString(dt.Rows[0]["EmployeeId"]);
                    // If the request has no SessionId column, this indexer throws and the caller
                    // gets an error, because only EmployeeId is checked above.
                    string SessionId = Convert.ToString(dt.Rows[0]["SessionId"]);
                    string[] paramname = { "@EmployeeId" };
                    object[] paramvalue = { EmployeeId };
                    var param = new List<SqlParameter>();
                    param = SqlHelper.Set_SQL_Parameters(paramname, paramvalue);
                    var scalar = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", param.ToArray());
                    if (scalar != null)
                    {
                        string[] sessions = Convert.ToString(scalar).Split('|');
                        if (Helper.Generate_N_Validate_Session(sessions[0], sessions[1]) == SessionId)
                        {
                            DataSet ds = SqlHelper.ExecuteDataset(connString, CommandType.StoredProcedure, "EmployeeMaster_Get", param.ToArray());
                            // Tables[0] is read without a table-count check. A procedure returning
                            // no result set throws here and produces an error before anything is
                            // stored.
                            if (ds.Tables[0].Rows.Count > 0)
                            {
                                foreach (DataRow row in ds.Tables[0].Rows)
                                {
                                    string HQLocation = (row["HQName"] != System.DBNull.Value ? row["HQName"] : (object)"") + " - " + (row["HQCode"] != System.DBNull.Value ? row["HQCode"] : (object)""); 

                                    // Each employee row adds a heading row and six detail rows. If
                                    // the procedure returned several rows, the block repeats once
                                    // per row.
                                    sb.Append("<tr><td colspan=\"2\"><b>Employee / User Details</b></td></tr>");
                                    // DBNull.ToString() yields "", so a missing last name leaves
                                    // the first name followed by two spaces.
                                    sb.Append("<tr><td>Emp Name</td><td>" + Convert.ToString(row["FirstName"]?.ToString() + "  " + row["LastName"]?.ToString()) + "</td></tr>");
                                    sb.Append("<tr><td>Emp code</td><td>" + Convert.ToString(row["EmployeeCode"]) + "</td></tr>");
                                    sb.Append("<tr><td>Designation</td><td>" + Convert.ToString(row["DesignationName"]) + "</td></tr>");
                                    sb.Append("<tr><td>Department</td><td>" + Convert.ToString(row["DepartmentName"]) + "</td></tr>");
                                    sb.Append("<tr><td>Email Id</td><td>" + Convert.ToString(row["OfficialEmailId"]) + "</td></tr>");
                                    sb.Append("<tr><td>HQ Desc</td><td>" + Convert.ToString(row["HQName"]) + " - " + Convert.ToString(row["HQCode"]) + "</td></tr>");

                                }
                            }

                            DataSet ds2 = SqlHelper.ExecuteDataset(connString, CommandType.StoredProcedure, "AssetDeviceMaster_Get_By_EmployeeId", param.ToArray());
                            if (ds2.Tables[0].Rows.Count > 0)
                            {
                                foreach (DataRow row in ds2.Tables[0].Rows)
                                {
                                    // Each device adds eight table rows, and DeviceName is shown
                                    // twice, under Asset Information and under Asset Name. DBNull
                                    // values print as empty cells.
                                    sbAssetDetils.Append("<tr><td>Asset Information</td><td>" + row["DeviceName"].ToString() + "</td></tr>");
                                    sbAssetDetils.Append("<tr><td>Asset Name</td><td>" + row["DeviceName"].ToString() + "</td></tr>");
                                    sbAssetDetils.Append("<tr><td>Device ID</td><td>" + row["DeviceId"].ToString() + "</td></tr>");
                                    sbAssetDetils.Append("<tr><td>Serial No</td><td>" + row["SerialNo"].ToString() + "</td></tr>");
                                    sbAssetDetils.Append("<tr><td>IMEI No</td><td>" + row["IMEINO"].ToString() + "</td></tr>");
                                    sbAssetDetils.Append("<tr><td>MAC ID</td><td>" + row["MACID"].ToString() + "</td></tr>");
                                    sbAssetDetils.Append("<tr><td>Model</td><td>" + row["Model"].ToString() + "</td></tr>");
                                    sbAssetDetils.Append("<tr><td>Part No</td><td>" + row["PartNo"].ToString() + "</td></tr>");
                                }
                            }

                            // Single header row with inline styling, which spans both columns of
                            // the email table.
                            string mtitle = "<tr><td style=\"background:#000;color:#fff;text-align:center;\" colspan=\"2\">NORVALE ASSET POLICY</td></tr>";
                            // Fixed policy wording, identical for every employee. Only the device
                            // and employee sections vary.
                            StringBuilder decla_sb = new StringBuilder();
                                   decla_sb.Append("<tr><td colspan=\"2\"><h4>OBJECTIVE</h4><td></tr>");
                                   decla_sb.Append("<tr><td colspan=\"2\">The purpose of this policy is to guide all employees, on the use and care of Company assets provided to employees to discharge their official duties<td></tr>");
                                   decla_sb.Append("<tr><td colspan=\"2\"><h4>SCOPE</h4><td></tr>");
                                   decla_sb.Append("<tr><td colspan=\"2\">This policy is applicable to all employees of NORVALE Labs Inc. as well as its subsidiary companies. <td></tr>");
                                   decla_sb.Append("<tr><td colspan=\"2\"><h4>Guidelines</h4><td></tr>");
                                   decla_sb.Append("<tr><td colspan=\"2\">This policy is applicable to all employees of NORVALE Labs Inc. as well as its subsidiary companies. <td></tr>");
                                   decla_sb.Append("<tr><td colspan=\"2\"><ul><li>All Company provided physical assets such as laptops, pen drives, Tabs, dongles are provided to discharge official duties only.Unauthorized and unreasonable use shall be deemed be a violation and shall be dealt with accordingly.</li>");
                                   decla_sb.Append("<li>Every employee is individually responsible and accountable for the care and upkeep of the assets allocated to him/her. </li>");
                                   decla_sb.Append("<li>Employees are not allowed to lend Company provided assets to anyone. </li>");
                                   decla_sb.Append("<li>All Employees provided with Company assets shall be required to sign undertaking and declaration of acceptance (Attached Annexure-A) on the care & guidelines to be adhered to in handling the asset.</li>");
                                   decla_sb.Append("<li>When the Employee is on long leave due to sickness or other reason due to which the employee may not be able to discharge his duties, the reporting manager needs to take a call on whether to continue providing the asset to the Employee or withdraw it temporarily till such time the Employee reports back on duty. </li>");
                                   decla_sb.Append("<li>Employee separating from the Company needs to handover the asset to the reporting manager immediately, unless advised on the contrary by the company. </li>");
                                   decla_sb.Append("<li>The responsibility of reimbursing the damages on account of loss or damage due to negligence to the Company provided asset shall be the responsibility of the employee. The same shall be recovered from the Employee’s salary at the replacement value as mentioned in the Company book of accounts. </li>");
                                   decla_sb.Append("<li>Employees are advised not to undertake repair of a Company provided asset damaged by them. Instead, they are required to bring it to the attention of the Company who will undertake the asset repair from an authorized dealer.</li>");
                                   decla_sb.Append("</ul><td></tr>");
                                   decla_sb.Append("<tr><td colspan=\"2\"><h4>Restrictive Clauses</h4><td></tr>");
                                   decla_sb.Append("<tr><td colspan=\"2\"><ul><li>In all matters pertaining to this policy rests exclusively with the discretion and decision of the Company is final and binding.");
                                   decla_sb.Append("<li>Any exceptions to the above would be at the sole discretion of Management. </li>");
                                   decla_sb.Append("<li>The Company reserves the right to change this policy to meet the changing needs of its business. </li>");
                                   decla_sb.Append("</li></ul></td></tr>");
                                   decla_sb.Append("<tr><td colspan=\"2\"><h4>ANNEXURE - A </h4></td></tr>");
                                   decla_sb.Append("<tr><td colspan=\"2\"><h3>COMPANY ASSET DECLARATION</h3></td></tr>");


                            // Fixed declaration paragraphs appended at the end of the document,
                            // after the employee details.
                            StringBuilder declaration_sb = new StringBuilder();

                                    declaration_sb.Append("<tr><td colspan=\"2\"><p>I hereby agree to read the care and guidelines of the asset being provided to me for discharging my official work.</p></td></tr>");
                                    declaration_sb.Append("<tr><td colspan=\"2\"><p>In the event, that I lose or damage the asset provided to me, due to negligence, I authorize the Company to recover the same from any amount that may be due to me. In absence of any amount payable to me, I agree to pay the entire amount as mentioned in the books of accounts required to purchase or repair the Asset.</p></td></tr>");

                            // Section order is title, policy, device rows, a single space,
                            // employee details, then declaration. string.Concat's object overload
                            // calls ToString on each StringBuilder.
                            String Content = string.Concat( "<table width=\"100%\" border=\"0\" cellspacing=\"0\" cellpadding=\"0\">", mtitle, decla_sb, sbAssetDetils, " ", sb, declaration_sb, "</table>");


                            // The acceptance flag 1 is stored before any notification or email
                            // step. A later failure therefore does not undo the stored acceptance.
                            string[] paramname1 = { "@EmployeeId", "@AssetPolicyAgree" };
                            object[] paramvalue1 = { EmployeeId, 1};
                            param = new List<SqlParameter>();
                            param = SqlHelper.Set_SQL_Parameters(paramname1, paramvalue1);
                            SqlHelper.ExecuteNonQuery(connString, CommandType.StoredProcedure, "Asset_Policy_Agree", param.ToArray());
                            // Both lookups use the bare-value ExecuteScalar overload.
                            // Convert.ToString turns a null or DBNull result into "".
                            string email = Convert.ToString(SqlHelper.ExecuteScalar(connString, "Employee_Email_Get_by_EmployeeId", EmployeeId));
                            string parentEmpId = Convert.ToString(SqlHelper.ExecuteScalar(connString, "EmployeeMaster_Get_ParentEmailId", EmployeeId)).ToString();

                            // The copy list always contains the fixed asset-desk mailbox. With a
                            // blank parent address it is that mailbox alone; otherwise it is
                            // "parent;mailbox".
                            parentEmpId = parentEmpId.Trim() == "" ? "asset.desk@norvale.example" :parentEmpId +";asset.desk@norvale.example";

                            // Without an employee email, neither the notification nor the email is
                            // produced, yet the response below still reports success.
                            if (!String.IsNullOrEmpty(email))
                            {
                                // Convert.ToInt64 throws FormatException for a non-numeric
                                // EmployeeId. By then the acceptance is already stored, but the
                                // caller receives an error response.
                                var ParentEmployeeId = Helper.getParentEmployeeId(Convert.ToInt64(EmployeeId), connString);
                                Add_Notification_Details(Convert.ToInt64(EmployeeId), "Accepted Asset Policy", "has Accepted Asset Policy.", Convert.ToInt64(ParentEmployeeId));
                                // The table HTML is passed through the shared email template to
                                // form the full message body.
                                String To_Email = Helper.Email_Standard_Template(Content);
                                try
                                {
                                // The sender address comes from the SMTP_FromEmail app setting.
                                // Any exception during sending is swallowed, so a delivery failure
                                // leaves the success response unchanged.
                                Helper.Send_Email_Custom_Sender(email, To_Email, "Norvale Care Asset Policy Agreement", "", parentEmpId, System.Configuration.ConfigurationManager.AppSettings["SMTP_FromEmail"]);
                                }
                                catch (Exception e)
                                {

                                }
                            }



                            // The success result carries no data, just Status and StatusMsg both
                            // set to "success".
                            rows = new Dictionary<string, object>();
                            rows.Add("Status", "success");
                            rows.Add("StatusMsg", "success");
                            returnRows.Add(rows);

                            returnJson = serializer.Serialize(returnRows);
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
                    // As in the other endpoints, an empty request table echoes the raw request
                    // text back as the error message.
                    throw new Exception(requestData);
                }
           }

                
            
            catch (Exception exc)
            {
                rows = new Dictionary<string, object>();
                rows.Add("Status", "error");
                rows.Add("StatusMsg", exc.Message.ToString());
                returnRows.Add(rows);
                returnJson = serializer.Serialize(returnRows);
            }
            return returnJson;
        }

        /// <summary>
        /// Lists the employee rows that EmployeeMaster_Get_By_ParentEployeeID returns for the
        /// caller's id used as the parent id, after the usual session check.
        /// </summary>
        public string Employee_List_Get_By_ParentEmployeeId(string requestData)
        {
            string returnJson = "";
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            List<Dictionary<string, object>> returnRows = new List<Dictionary<string, object>>();
            Dictionary<string, object> rows = null;
            List<Dictionary<string, object>> returnRows2 = new List<Dictionary<string, object>>();
            try
            {

                DataSet dsRequestData = Helper.convertJsonStringToDataSet(requestData);
                if (dsRequestData.Tables[0].Rows.Count > 0)
                {
                    DataTable dt = dsRequestData.Tables[0];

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
                    string[] paramname = { "@EmployeeId" };
                    object[] paramvalue = { EmployeeId };
                    var param = new List<SqlParameter>();
                    param = SqlHelper.Set_SQL_Parameters(paramname, paramvalue);
                    var scalar = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", param.ToArray());
                    if (scalar != null)
                    {
                        string[] sessions = Convert.ToString(scalar).Split('|');
                        if (Helper.Generate_N_Validate_Session(sessions[0], sessions[1]) == SessionId)
                        {
                            // The caller's own EmployeeId becomes @ParentEmployeeId. The session
                            // check above therefore covers the id used for the listing.
                            string[] paramname1 = { "@ParentEmployeeId" };
                            object[] paramvalue1 = { EmployeeId };
                            param = new List<SqlParameter>();
                            param = SqlHelper.Set_SQL_Parameters(paramname1, paramvalue1);

                            DataSet ds = SqlHelper.ExecuteDataset(connString, CommandType.StoredProcedure, "EmployeeMaster_Get_By_ParentEployeeID", param.ToArray());
                            // Both a missing result set and an empty one lead to "No Records
                            // Found.".
                            if (ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                            {
                                foreach (DataRow row in ds.Tables[0].Rows)
                                {
                                    rows = new Dictionary<string, object>();
                                    foreach (DataColumn col in ds.Tables[0].Columns)
                                    {
                                        // Every value is converted to a string: DBNull becomes "",
                                        // and numbers and dates use the current culture's
                                        // ToString. Unlike the profile endpoint, no typed values
                                        // reach the JSON.
                                        rows.Add(col.ColumnName, Convert.ToString(row[col]));
                                    }
                                    returnRows.Add(rows);
                                }

                                // Wraps the list in the same
                                // [{"responseData":[...],"Status":"success"}] shape as the profile
                                // endpoint.
                                rows = new Dictionary<string, object>();
                                rows.Add("responseData", returnRows);
                                rows.Add("Status", "success");
                                returnRows2.Add(rows);
                                returnJson = serializer.Serialize(returnRows2);
                                returnJson = returnJson.Replace("\\u0026", "&");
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
            catch (Exception exc)
            {
                rows = new Dictionary<string, object>();
                rows.Add("Status", "error");
                rows.Add("StatusMsg", exc.Message.ToString());
                returnRows.Add(rows);
                returnJson = serializer.Serialize(returnRows);
            }
            // As in the profile endpoint, this final replacement also runs on the error payload.
            return returnJson.Replace("u0026", "&");
        }
    }
}
