/*
 * Serves the app's expense endpoints: expense-type lookup, reading, saving and deleting a tour
 * plan's other-expense entries, and submitting a tour-plan claim. Each public method takes a JSON
 * request string, turns it into a DataSet through Helper.convertJsonStringToDataSet and reads only
 * the first row of the first table. It checks that the required keys are present, then
 * authenticates. To do so it fetches the employee's login data with
 * Login_Get_By_EmployeeId_4_App_Authentication and compares Helper.Generate_N_Validate_Session's
 * result with the supplied SessionId. Only after that does it call its own stored procedure. Every
 * failure is raised as an Exception whose message becomes the StatusMsg of a one-element error
 * list, so callers always receive JSON, never a thrown fault. The methods share the class fields
 * connString and sProfileDomainName. Receipt images written by the save method land in the
 * "expense-type" folder, and the two other-expense getters expose that folder as URLs.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Data.SqlClient;
using System.Dynamic;
using System.Web;
using System.Web.Configuration;
using System.Net.Mail;
using Newtonsoft.Json;
using System.Web.Script.Serialization;

namespace SynoLia
{
    public partial class Service1 : IService1
    {
        #region ExpenseType

        /// <summary>
        /// Get Expense Types
        /// </summary>
        /// <param name="requestData">EmployeeId|SessionId|DeviceID</param>
        /// <returns>Expense Types</returns>
        public string Employee_ExpenseType_Get(string requestData)
        {
            // Every path assigns this before returning, either from the success branch or from the
            // catch block.
            string response = "";

            JavaScriptSerializer js = new JavaScriptSerializer();
            // Holds the data rows on success, or the single error row built in the catch block;
            // parentRow wraps the success payload in an outer list.
            List<Dictionary<string, dynamic>> rows = new List<Dictionary<string, dynamic>>();
            List<Dictionary<string, dynamic>> parentRow = new List<Dictionary<string, dynamic>>();
            Dictionary<string, dynamic> row;

            try
            {
                // Only table 0, row 0 of the converted request is read. If the JSON yields no
                // table, the Tables[0] access throws and the catch reports it.
                DataSet dsIn = Helper.convertJsonStringToDataSet(requestData);
                // A first table with no rows is reported by throwing the raw request text itself,
                // so the error response echoes what the caller sent.
                if (dsIn.Tables[0].Rows.Count > 0)
                {
                    DataTable dtIn = dsIn.Tables[0];
                    // DataColumnCollection.Contains ignores case, so the "SessionID" check below
                    // also accepts a "SessionId" key. DeviceID must be present but is never read.
                    if (!dtIn.Columns.Contains("EmployeeId")) { throw new Exception("EmployeeId Missing"); }
                    if (!dtIn.Columns.Contains("SessionID")) { throw new Exception("SessionId Missing"); }
                    if (!dtIn.Columns.Contains("DeviceID")) { throw new Exception("DeviceID Missing"); }

                    // Any extra rows in the request table are ignored; a DBNull value becomes an
                    // empty string through Convert.ToString.
                    string employeeId = Convert.ToString(dtIn.Rows[0]["EmployeeId"]);
                    string sessionId = Convert.ToString(dtIn.Rows[0]["SessionId"]);

                    // Parameter names and values are paired by position when Set_SQL_Parameters
                    // builds the list, so both arrays must stay in the same order.
                    string[] paramName = { "@EmployeeId" };

                    Object[] objParams = { employeeId };
                    List<SqlParameter> param = new List<System.Data.SqlClient.SqlParameter>();
                    param = SqlHelper.Set_SQL_Parameters(paramName, objParams);


                    Object LoginDetails = new object();
                    // A null scalar means no login row exists for this EmployeeId; that case leads
                    // to the "Invalid SessionId or EmployeeId." error below.
                    LoginDetails = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", param.ToArray());

                    if (LoginDetails != null)
                    {
                        // The login scalar is a '|'-separated string and only its first two parts
                        // are used. Fewer than two parts throw IndexOutOfRangeException, which the
                        // catch returns as the framework's message.
                        string[] results = Convert.ToString(LoginDetails).Split('|');

                        string sessionIdValidate = Helper.Generate_N_Validate_Session(results[0], results[1]);

                        // This is an exact, case-sensitive string comparison; any difference from
                        // the value Helper produces rejects the request.
                        if (sessionIdValidate == sessionId)
                        {

                            // Loads the full expense-type master list; the request supplies
                            // nothing for this query beyond authentication.
                            DataSet dsExpeseType = SqlHelper.ExecuteDataset(connString, "ExpenseTypeMaster_Get", 0);

                            // A missing result table and an empty table are both reported as "No
                            // Records Found."
                            if (dsExpeseType.Tables.Count > 0 && dsExpeseType.Tables[0].Rows.Count > 0)
                            {
                                foreach (DataRow dr in dsExpeseType.Tables[0].Rows)
                                {
                                    // Only active types are returned. A DBNull Status makes
                                    // Convert.ToBoolean throw, which fails the whole request
                                    // rather than skipping the row.
                                    if (Convert.ToBoolean(dr["Status"]) == true)
                                    {
                                        row = new Dictionary<string, dynamic>();
                                        // Only the ExpenseTypeId, ExpenseTypeName and Status
                                        // columns are copied; any other column the procedure
                                        // returns is dropped from the response.
                                        foreach (DataColumn col in dsExpeseType.Tables[0].Columns)
                                        {
                                            if (Convert.ToString(col.ColumnName) == "ExpenseTypeId")
                                            {
                                                row.Add(col.ColumnName, dr[col]);
                                            }
                                            else if (Convert.ToString(col.ColumnName) == "ExpenseTypeName")
                                            {
                                                // The name goes through Convert.ToString, so a
                                                // DBNull name is sent as an empty string, while the
                                                // other two columns keep their raw values.
                                                row.Add(col.ColumnName, Convert.ToString(dr[col]));
                                            }
                                            else if (Convert.ToString(col.ColumnName) == "Status")
                                            {
                                                row.Add(col.ColumnName, dr[col]);
                                            }
                                        }
                                        rows.Add(row);
                                    }
                                }

                                // The success shape is
                                // [{"responseData":[...],"Status":"success"}]. If every type is
                                // inactive, responseData is an empty list but the status is still
                                // success.
                                Dictionary<string, dynamic> output = new Dictionary<string, dynamic>();
                                output.Add("responseData", rows);
                                output.Add("Status", "success");
                                parentRow.Add(output);

                                response = js.Serialize(parentRow);
                                // Turns the serializer's escaped ampersand back into a literal '&'
                                // in the success text.
                                response = response.Replace(@"\u0026", "&");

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
                // The error shape is [{"Status":"error","StatusMsg":message}], with no
                // responseData key, for every failure from parsing through the database calls.
                row = new Dictionary<string, dynamic>();
                row.Add("Status", "error");
                row.Add("StatusMsg", ex.Message.ToString());
                rows.Add(row);
                response = js.Serialize(rows);
            }
            // Applied to both paths, so error text produced in the catch block gets the same
            // ampersand handling as the success text.
            return response.Replace("u0026", "&");
        }

        #endregion

        #region TourPlan Other Expense Details

        /// <summary>
        /// Get Tour Plan Other Expense Details By Id
        /// </summary>
        /// <param name="requestData">EmployeeId|SessionId|DeviceID|TourPlanOtherExpenseId</param>
        /// <returns></returns>
        public string Employee_TourPlan_OtherExpense_Get_Id(string requestData)
        {
            string response = "";

            JavaScriptSerializer js = new JavaScriptSerializer();
            List<Dictionary<string, dynamic>> rows = new List<Dictionary<string, dynamic>>();
            List<Dictionary<string, dynamic>> parentRow = new List<Dictionary<string, dynamic>>();
            Dictionary<string, dynamic> row;

            try
            {
                DataSet dsIn = Helper.convertJsonStringToDataSet(requestData);
                if (dsIn.Tables[0].Rows.Count > 0)
                {
                    DataTable dtIn = dsIn.Tables[0];
                    if (!dtIn.Columns.Contains("EmployeeId")) { throw new Exception("EmployeeId Missing"); }
                    if (!dtIn.Columns.Contains("SessionID")) { throw new Exception("SessionId Missing"); }
                    if (!dtIn.Columns.Contains("DeviceID")) { throw new Exception("DeviceID Missing"); }
                    // Besides the authentication keys, this endpoint requires the id of the single
                    // other-expense entry to read.
                    if (!dtIn.Columns.Contains("TourPlanOtherExpenseId")) { throw new Exception("TourPlanOtherExpenseId Missing"); }

                    string employeeId = Convert.ToString(dtIn.Rows[0]["EmployeeId"]);
                    string sessionId = Convert.ToString(dtIn.Rows[0]["SessionId"]);
                    // A blank or whitespace-only id is normalised to "0". For example, " " becomes
                    // "0" and is later rejected with "Invalid Tour Plan Other Expense Id".
                    string tourPlanOtherExpenseId = Convert.ToString(dtIn.Rows[0]["TourPlanOtherExpenseId"]).Trim() == "" ? "0" : Convert.ToString(dtIn.Rows[0]["TourPlanOtherExpenseId"]).Trim();

                    string[] paramName = { "@EmployeeId" };

                    Object[] objParams = { employeeId };
                    List<SqlParameter> param = new List<System.Data.SqlClient.SqlParameter>();
                    param = SqlHelper.Set_SQL_Parameters(paramName, objParams);


                    Object LoginDetails = new object();
                    LoginDetails = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", param.ToArray());

                    if (LoginDetails != null)
                    {
                        string[] results = Convert.ToString(LoginDetails).Split('|');

                        string sessionIdValidate = Helper.Generate_N_Validate_Session(results[0], results[1]);

                        if (sessionIdValidate == sessionId)
                        {

                            // The id check runs only after the session check, so a request with
                            // both a bad session and a blank id reports the session error.
                            if (tourPlanOtherExpenseId == "0")
                            {
                                throw new Exception("Invalid Tour Plan Other Expense Id");
                            }

                            // The id is passed as the trimmed request string; any numeric
                            // conversion happens inside the data layer.
                            DataSet dsExpeseType = SqlHelper.ExecuteDataset(connString, "TourPlan_OtherExpense_Get", tourPlanOtherExpenseId);

                            if (dsExpeseType.Tables.Count > 0 && dsExpeseType.Tables[0].Rows.Count > 0)
                            {
                                // Unlike the expense-type loop, every column the procedure returns
                                // is copied, with special handling for two of them.
                                foreach (DataRow dr in dsExpeseType.Tables[0].Rows)
                                {
                                    row = new Dictionary<string, dynamic>();
                                    foreach (DataColumn col in dsExpeseType.Tables[0].Columns)
                                    {

                                        if (col.ColumnName == "CreatedDateTime")
                                        {
                                            // A non-null value is converted to text and parsed
                                            // back with the current culture, then formatted as
                                            // dd/MM/yyyy; DBNull becomes "".
                                            row.Add(col.ColumnName, dr[col] != DBNull.Value ? Convert.ToDateTime(Convert.ToString(dr[col])).ToString("dd/MM/yyyy") : "");
                                        }
                                        else if (col.ColumnName == "ExpenseRecieptImageName")
                                        {
                                            // The stored file name is turned into a URL under
                                            // sProfileDomainName. For example, "12_3_45.jpg"
                                            // becomes sProfileDomainName +
                                            // "/expense-type/12_3_45.jpg". An empty or null name
                                            // still yields the folder URL ending in "/".
                                            row.Add(col.ColumnName, sProfileDomainName + "/expense-type/" + Convert.ToString(dr["ExpenseRecieptImageName"]).Trim());
                                        }
                                        else
                                        {
                                            // All other columns keep their raw database values in
                                            // the serialized output.
                                            row.Add(col.ColumnName, dr[col]);
                                        }
                                    }
                                    rows.Add(row);
                                }

                                Dictionary<string, dynamic> output = new Dictionary<string, dynamic>();
                                output.Add("responseData", rows);
                                output.Add("Status", "success");
                                parentRow.Add(output);

                                response = js.Serialize(parentRow);
                                response = response.Replace(@"\u0026", "&");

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
                row = new Dictionary<string, dynamic>();
                row.Add("Status", "error");
                row.Add("StatusMsg", ex.Message.ToString());
                rows.Add(row);
                response = js.Serialize(rows);
            }
            return response.Replace("u0026", "&");
        }

        /// <summary>
        /// Get Tour Plan Other Expense Details
        /// </summary>
        /// <param name="requestData">EmployeeId|SessionId|DeviceID|TourPlanId</param>
        /// <returns></returns>
        public string Employee_TourPlan_OtherExpense_Get_By_TourPlanId(string requestData)
        {
            string response = "";

            JavaScriptSerializer js = new JavaScriptSerializer();
            List<Dictionary<string, dynamic>> rows = new List<Dictionary<string, dynamic>>();
            List<Dictionary<string, dynamic>> parentRow = new List<Dictionary<string, dynamic>>();
            Dictionary<string, dynamic> row;

            try
            {
                DataSet dsIn = Helper.convertJsonStringToDataSet(requestData);
                if (dsIn.Tables[0].Rows.Count > 0)
                {
                    DataTable dtIn = dsIn.Tables[0];
                    if (!dtIn.Columns.Contains("EmployeeId")) { throw new Exception("EmployeeId Missing"); }
                    if (!dtIn.Columns.Contains("SessionID")) { throw new Exception("SessionId Missing"); }
                    if (!dtIn.Columns.Contains("DeviceID")) { throw new Exception("DeviceID Missing"); }
                    // This endpoint lists every other-expense entry of one tour plan, so
                    // TourPlanId is required instead of an entry id.
                    if (!dtIn.Columns.Contains("TourPlanId")) { throw new Exception("TourPlanId Missing"); }

                    string employeeId = Convert.ToString(dtIn.Rows[0]["EmployeeId"]);
                    string sessionId = Convert.ToString(dtIn.Rows[0]["SessionId"]);
                    // Same blank-to-"0" normalisation as the single-entry getter; "0" is rejected
                    // after authentication succeeds.
                    string tourPlanId = Convert.ToString(dtIn.Rows[0]["TourPlanId"]).Trim() == "" ? "0" : Convert.ToString(dtIn.Rows[0]["TourPlanId"]).Trim();

                    string[] paramName = { "@EmployeeId" };

                    Object[] objParams = { employeeId };
                    List<SqlParameter> param = new List<System.Data.SqlClient.SqlParameter>();
                    param = SqlHelper.Set_SQL_Parameters(paramName, objParams);


                    Object LoginDetails = new object();
                    LoginDetails = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", param.ToArray());

                    if (LoginDetails != null)
                    {
                        string[] results = Convert.ToString(LoginDetails).Split('|');

                        string sessionIdValidate = Helper.Generate_N_Validate_Session(results[0], results[1]);

                        if (sessionIdValidate == sessionId)
                        {

                            if (tourPlanId == "0")
                            {
                                throw new Exception("Invalid Tour Plan Id");
                            }

                            // Each returned row becomes one element of responseData, and the date
                            // and receipt columns are converted the same way as in the
                            // single-entry getter.
                            DataSet dsExpeseType = SqlHelper.ExecuteDataset(connString, "TourPlan_OtherExpense_Get_By_TourPlanId", tourPlanId);

                            if (dsExpeseType.Tables.Count > 0 && dsExpeseType.Tables[0].Rows.Count > 0)
                            {
                                foreach (DataRow dr in dsExpeseType.Tables[0].Rows)
                                {
                                    row = new Dictionary<string, dynamic>();
                                    foreach (DataColumn col in dsExpeseType.Tables[0].Columns)
                                    {

                                        if (col.ColumnName == "CreatedDateTime")
                                        {
                                            // Formats non-null creation times as dd/MM/yyyy, with
                                            // the same culture-dependent round trip as the
                                            // single-entry getter.
                                            row.Add(col.ColumnName, dr[col] != DBNull.Value ? Convert.ToDateTime(Convert.ToString(dr[col])).ToString("dd/MM/yyyy") : "");
                                        }
                                        else if (col.ColumnName == "ExpenseRecieptImageName")
                                        {
                                            // Builds the same "/expense-type/" URL as the
                                            // single-entry getter, so both endpoints point at the
                                            // folder the save method writes to.
                                            row.Add(col.ColumnName, sProfileDomainName + "/expense-type/" + Convert.ToString(dr["ExpenseRecieptImageName"]).Trim());
                                        }
                                        else
                                        {
                                            row.Add(col.ColumnName, dr[col]);
                                        }
                                    }
                                    rows.Add(row);
                                }

                                Dictionary<string, dynamic> output = new Dictionary<string, dynamic>();
                                output.Add("responseData", rows);
                                output.Add("Status", "success");
                                parentRow.Add(output);

                                response = js.Serialize(parentRow);
                                response = response.Replace(@"\u0026", "&");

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
                row = new Dictionary<string, dynamic>();
                row.Add("Status", "error");
                row.Add("StatusMsg", ex.Message.ToString());
                rows.Add(row);
                response = js.Serialize(rows);
            }
            return response.Replace("u0026", "&");
        }

        /// <summary>
        /// Save Tour Plan Other Expense
        /// </summary>
        /// <param name="requestData">EmployeeId|SessionId|TourPlanOtherExpenseId|TourPlanId|ExpenseTypeId|ReceiptNo|ExpenseAmount|Remark|ExpenseRecieptImageName|TravelType|TravelMode</param>
        /// <returns></returns>
        public string Employee_TourPlan_OtherExpense_Save(string requestData)
        {
            string response = "";

            JavaScriptSerializer js = new JavaScriptSerializer();
            List<Dictionary<string, dynamic>> rows = new List<Dictionary<string, dynamic>>();
            List<Dictionary<string, dynamic>> parentRow = new List<Dictionary<string, dynamic>>();
            Dictionary<string, dynamic> row;

            try
            {

                DataSet dsIn = Helper.convertJsonStringToDataSet(requestData);
                if (dsIn.Tables[0].Rows.Count > 0)
                {
                    DataTable dtIn = dsIn.Tables[0];
                    if (!dtIn.Columns.Contains("EmployeeId")) { throw new Exception("EmployeeId Missing"); }
                    // The save endpoint checks the "SessionId" spelling and does not require
                    // DeviceID.
                    if (!dtIn.Columns.Contains("SessionId")) { throw new Exception("SessionId Missing"); }
                    if (!dtIn.Columns.Contains("TourPlanOtherExpenseId")) { throw new Exception("TourPlanOtherExpenseId Missing"); }
                    if (!dtIn.Columns.Contains("TourPlanId")) { throw new Exception("TourPlanId Missing"); }
                    if (!dtIn.Columns.Contains("ExpenseTypeId")) { throw new Exception("ExpenseTypeId Missing"); }
                    if (!dtIn.Columns.Contains("ReceiptNo")) { throw new Exception("ReceiptNo Missing"); }
                    if (!dtIn.Columns.Contains("ExpenseAmount")) { throw new Exception("ExpenseAmount Missing"); }
                    if (!dtIn.Columns.Contains("Remark")) { throw new Exception("Remark Missing"); }
                    if (!dtIn.Columns.Contains("ExpenseRecieptImageName")) { throw new Exception("ExpenseRecieptImageName Missing"); }
                    if (!dtIn.Columns.Contains("TravelType")) { throw new Exception("TravelType Missing"); }
                    if (!dtIn.Columns.Contains("TravelMode")) { throw new Exception("TravelMode Missing"); }

                    string employeeId = Convert.ToString(dtIn.Rows[0]["EmployeeId"]);
                    string sessionId = Convert.ToString(dtIn.Rows[0]["SessionId"]);
                    // The ids, amount and other values are kept as the raw request strings and
                    // passed unchanged to the save procedure.
                    string tourPlanId = Convert.ToString(dtIn.Rows[0]["TourPlanId"]);
                    string tourPlanOtherExpenseId = Convert.ToString(dtIn.Rows[0]["TourPlanOtherExpenseId"]);
                    string expenseTypeId = Convert.ToString(dtIn.Rows[0]["ExpenseTypeId"]);
                    string expenseAmount = Convert.ToString(dtIn.Rows[0]["ExpenseAmount"]);
                    string remark = Convert.ToString(dtIn.Rows[0]["Remark"]);
                    // Despite its name, this field carries the receipt image as base64 text; line
                    // breaks inside it are stripped before decoding.
                    string expenseRecieptImageName = Convert.ToString(dtIn.Rows[0]["ExpenseRecieptImageName"]).Replace("\n","");
                    string receiptNo = Convert.ToString(dtIn.Rows[0]["ReceiptNo"]);
                    string travelType = Convert.ToString(dtIn.Rows[0]["TravelType"]);
                    string travelMode = Convert.ToString(dtIn.Rows[0]["TravelMode"]);
                    // Stays empty when no image is sent, so the save procedure then receives an
                    // empty image name.
                    string imageName = "";
                    
                    string[] paramName = { "@EmployeeId" };

                    Object[] objParams = { employeeId };
                    List<SqlParameter> param = new List<System.Data.SqlClient.SqlParameter>();
                    param = SqlHelper.Set_SQL_Parameters(paramName, objParams);


                    Object LoginDetails = new object();
                    LoginDetails = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", param.ToArray());

                    if (LoginDetails != null)
                    {
                        string[] results = Convert.ToString(LoginDetails).Split('|');

                        string sessionIdValidate = Helper.Generate_N_Validate_Session(results[0], results[1]);

                        if (sessionIdValidate == sessionId)
                        {
                            byte[] imageBytes = null;

                            // Whitespace-only image text is treated as "no image" and skips both
                            // decoding and the file write.
                            if (expenseRecieptImageName.Trim().Length > 0)
                            {
                                // Text that is not valid base64 throws FormatException; the catch
                                // then returns an error and neither the file nor the database row
                                // is written.
                                imageBytes = Convert.FromBase64String(expenseRecieptImageName);

                                // The file name is derived from ids rather than taken from the
                                // request. For example, TourPlanId 12, ExpenseTypeId 3 and
                                // EmployeeId 45 give "12_3_45.jpg". A second receipt with the same
                                // three ids maps to the same file.
                                imageName = tourPlanId.ToString() + "_" + expenseTypeId.ToString() + "_" + employeeId.ToString() + ".jpg";

                                // The file goes into "expense-type" under the application root,
                                // the folder the getters link to. WriteAllBytes replaces an
                                // existing file of that name. The file is written before the
                                // database call, so a failing save procedure leaves the file on
                                // disk.
                                File.WriteAllBytes(System.IO.Path.Combine(System.Web.Hosting.HostingEnvironment.ApplicationPhysicalPath, "expense-type/" + imageName), imageBytes);
                            }

                            // These names pair by position with objParams1 on the next line; the
                            // procedure's parameter is spelled "@RecieptNo", so the name must stay
                            // as written.
                            string[] paramName1 = { "@TourPlanOtherExpenseId", "@TourPlanId", "@ExpenseTypeId", "@RecieptNo", "@ExpenseAmount", "@Remark", "@ExpenseRecieptImageName", "@TravelType", "@TravelMode" };
                            Object[] objParams1 = { tourPlanOtherExpenseId, tourPlanId, expenseTypeId, receiptNo, expenseAmount, remark, imageName, travelType, travelMode };
                            List<SqlParameter> param1 = new List<System.Data.SqlClient.SqlParameter>();
                            param1 = SqlHelper.Set_SQL_Parameters(paramName1, objParams1);
                            // Runs the app save procedure with the generated image name, not the
                            // base64 text received in the request.
                            Object Result_tourPlanOtherExpenseId = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "TourPlan_OtherExpense_Save_From_App", param1.ToArray());


                            
                            // The save response is a plain list with one Status/StatusMsg object;
                            // it carries no responseData and is not wrapped in parentRow.
                            row = new Dictionary<string, dynamic>();
                            row.Add("Status", "success");
                            row.Add("StatusMsg", "Expense Details Successfull Saved");
                            rows.Add(row);

                            response = js.Serialize(rows);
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
                row = new Dictionary<string, dynamic>();
                row.Add("Status", "error");
                row.Add("StatusMsg", ex.Message.ToString());
                rows.Add(row);
                response = js.Serialize(rows);
            }
            // Unlike the getters, this response is returned without the ampersand replacement.
            return response;
        }

        /// <summary>
        /// Delete Tour Plan Other Expense
        /// </summary>
        /// <param name="requestData">EmployeeId|SessionId|TourPlanOtherExpenseId</param>
        /// <returns></returns>
        public string Employee_TourPlan_OtherExpense_Delete(string requestData)
        {
            string response = "";

            JavaScriptSerializer js = new JavaScriptSerializer();
            List<Dictionary<string, dynamic>> rows = new List<Dictionary<string, dynamic>>();
            List<Dictionary<string, dynamic>> parentRow = new List<Dictionary<string, dynamic>>();
            Dictionary<string, dynamic> row;

            try
            {

                DataSet dsIn = Helper.convertJsonStringToDataSet(requestData);
                if (dsIn.Tables[0].Rows.Count > 0)
                {
                    DataTable dtIn = dsIn.Tables[0];
                    if (!dtIn.Columns.Contains("EmployeeId")) { throw new Exception("EmployeeId Missing"); }
                    // Only EmployeeId and TourPlanOtherExpenseId are checked here, and this
                    // message lacks the "Missing" suffix used elsewhere.
                    if (!dtIn.Columns.Contains("TourPlanOtherExpenseId")) { throw new Exception("TourPlanOtherExpenseId"); }

                    string employeeId = Convert.ToString(dtIn.Rows[0]["EmployeeId"]);
                    // SessionId has no presence check above, so a request without it fails at this
                    // read with the DataTable's column error, returned through the catch.
                    string sessionId = Convert.ToString(dtIn.Rows[0]["SessionId"]);
                    string tourPlanOtherExpenseId = Convert.ToString(dtIn.Rows[0]["TourPlanOtherExpenseId"]);

                    string[] paramName = { "@EmployeeId" };

                    Object[] objParams = { employeeId };
                    List<SqlParameter> param = new List<System.Data.SqlClient.SqlParameter>();
                    param = SqlHelper.Set_SQL_Parameters(paramName, objParams);


                    Object LoginDetails = new object();
                    LoginDetails = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", param.ToArray());

                    if (LoginDetails != null)
                    {
                        string[] results = Convert.ToString(LoginDetails).Split('|');

                        string sessionIdValidate = Helper.Generate_N_Validate_Session(results[0], results[1]);

                        if (sessionIdValidate == sessionId)
                        {

                            // The delete is keyed only by the entry id; the id goes to the
                            // procedure as the raw request string.
                            string[] paramName1 = { "@TourPlanOtherExpenseId" };
                            Object[] objParams1 = { tourPlanOtherExpenseId };
                            List<SqlParameter> param1 = new List<System.Data.SqlClient.SqlParameter>();
                            param1 = SqlHelper.Set_SQL_Parameters(paramName1, objParams1);
                            Object Result_tourPlanOtherExpenseId = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "TourPlan_OtherExpense_Delete", param1.ToArray());



                            // Success is reported whenever the procedure call returns without
                            // throwing; its scalar result does not affect the response.
                            row = new Dictionary<string, dynamic>();
                            row.Add("Status", "success");
                            row.Add("StatusMsg", "Expense Details Successfull Deleted");
                            rows.Add(row);

                            response = js.Serialize(rows);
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
                row = new Dictionary<string, dynamic>();
                row.Add("Status", "error");
                row.Add("StatusMsg", ex.Message.ToString());
                rows.Add(row);
                response = js.Serialize(rows);
            }
            return response;
        }

        #endregion

        #region  Tour Plan Claim

        /// <summary>
        /// Save Employee tour Plan Claim Details
        /// </summary>
        /// <param name="requestData">EmployeeId|SessionId|DeviceID|TourPlanId|DailyAllowance|Fare</param>
        /// <returns></returns>
        public string Employee_TourPlan_Claim_Expense(string requestData)
        {
            string response = "";

            JavaScriptSerializer js = new JavaScriptSerializer();
            List<Dictionary<string, dynamic>> rows = new List<Dictionary<string, dynamic>>();
            List<Dictionary<string, dynamic>> parentRow = new List<Dictionary<string, dynamic>>();
            Dictionary<string, dynamic> row;

            try
            {

                DataSet dsIn = Helper.convertJsonStringToDataSet(requestData);
                if (dsIn.Tables[0].Rows.Count > 0)
                {
                    DataTable dtIn = dsIn.Tables[0];
                    if (!dtIn.Columns.Contains("EmployeeId")) { throw new Exception("EmployeeId Missing"); }
                    if (!dtIn.Columns.Contains("SessionID")) { throw new Exception("SessionId Missing"); }
                    if (!dtIn.Columns.Contains("DeviceID")) { throw new Exception("DeviceID Missing"); }
                    if (!dtIn.Columns.Contains("TourPlanId")) { throw new Exception("TourPlanId Missing"); }
                    if (!dtIn.Columns.Contains("DailyAllowance")) { throw new Exception("DailyAllowance Missing"); }
                    if (!dtIn.Columns.Contains("Fare")) { throw new Exception("Fare Missing"); }

                    string employeeId = Convert.ToString(dtIn.Rows[0]["EmployeeId"]);
                    string sessionId = Convert.ToString(dtIn.Rows[0]["SessionId"]);
                    string tourPlanId = Convert.ToString(dtIn.Rows[0]["TourPlanId"]);
                    string dailyAllowance = Convert.ToString(dtIn.Rows[0]["DailyAllowance"]);
                    // Fare is parsed to a double at once, so a non-numeric Fare fails with
                    // FormatException before authentication. DailyAllowance stays a string until
                    // after the session check.
                    double fare = Convert.ToDouble(dtIn.Rows[0]["Fare"]);

                    string[] paramName = { "@EmployeeId" };

                    Object[] objParams = { employeeId };
                    List<SqlParameter> param = new List<System.Data.SqlClient.SqlParameter>();
                    param = SqlHelper.Set_SQL_Parameters(paramName, objParams);


                    Object LoginDetails = new object();
                    LoginDetails = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", param.ToArray());

                    if (LoginDetails != null)
                    {
                        // Both totals start at zero and are only filled in once the session has
                        // been validated.
                        double TourPlanOtherExpense = 0;
                        double TourPlanTotalExpense = 0;

                        string[] results = Convert.ToString(LoginDetails).Split('|');

                        string sessionIdValidate = Helper.Generate_N_Validate_Session(results[0], results[1]);

                        if (sessionIdValidate == sessionId)
                        {
                            // A non-numeric DailyAllowance throws here, after authentication, and
                            // is reported through the catch.
                            double totalAmount = Convert.ToDouble(dailyAllowance);
                            // TourPlanId must parse as Int64; the other-expense total for that
                            // plan comes from Get_OtherExpense_Total using the same connection
                            // string.
                            TourPlanOtherExpense = Get_OtherExpense_Total(Convert.ToInt64(tourPlanId),connString);


                            // The claimed total is the daily allowance plus the plan's other
                            // expenses; Fare is stored separately and is not added. For example,
                            // an allowance of 500 with 250 in other expenses gives 750.
                            TourPlanTotalExpense = totalAmount + TourPlanOtherExpense;

                            // TourplanExpenseId is sent as 0 and IsClaimed as 1 on every call; the
                            // names pair by position with objParams3.
                            string[] paramName3 = { "@TourplanExpenseId", "@EmployeeId", "@TourPlanId", "@TotalExpense", "@IsClaimed", "@DailyAllowance", "@Fare" };
                            // DailyAllowance is passed as the original request string, while the
                            // total and Fare are passed as doubles.
                            Object[] objParams3 = { 0, employeeId, tourPlanId, TourPlanTotalExpense, 1, dailyAllowance, fare };
                            param = new List<System.Data.SqlClient.SqlParameter>();
                            param = SqlHelper.Set_SQL_Parameters(paramName3, objParams3);
                            // The claim is saved before the notification, so a failure in the
                            // notification steps still leaves the claim recorded even though the
                            // response then reports an error.
                            SqlHelper.ExecuteNonQuery(connString, CommandType.StoredProcedure, "TourPlan_Expense_Save", param.ToArray());


                            // The employee's parent is looked up so that the notification below is
                            // addressed to that parent.
                            long ParentId = Helper.getParentEmployeeId(Convert.ToInt64(employeeId),connString);

                            // Records a "TourPlan Expense Claimed" notification from the claiming
                            // employee to the parent found above.
                            Add_Notification_Details(Convert.ToInt64(employeeId), "TourPlan Expense Claimed", "has Claimed TourPlan Expense.", ParentId);

                            // The claim response carries StatusMsg instead of responseData, but is
                            // wrapped in a list like the getters' success output.
                            Dictionary<string, dynamic> output = new Dictionary<string, dynamic>();
                            output.Add("StatusMsg", "Tour Plan Expense successfully submitted.");
                            output.Add("Status", "success");
                            parentRow.Add(output);

                            response = js.Serialize(parentRow);
                            response = response.Replace(@"\u0026", "&");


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
                row = new Dictionary<string, dynamic>();
                row.Add("Status", "error");
                row.Add("StatusMsg", ex.Message.ToString());
                rows.Add(row);
                response = js.Serialize(rows);
            }
            // Both the success and the error text pass through the same final ampersand
            // replacement as the getters.
            return response.Replace("u0026", "&");
        }


        #endregion
    }
}
