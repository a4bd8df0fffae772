/*
 * Handles the app's tour-plan requests. Each public method takes a JSON request string and turns
 * it into a DataSet through Helper.convertJsonStringToDataSet. It reads the first row of the first
 * table and rejects the call unless the required columns exist. Every method then fetches the
 * employee's stored session value and validates the client's SessionId against it before calling
 * stored procedures to check, save, reopen, list or delete tour plans. Successes and failures both
 * come back as a JSON array built with JavaScriptSerializer, carrying a Status and usually a
 * StatusMsg, because every exception is caught and turned into an error object. Saving runs the
 * duplicate check first, then writes the plan, the employee link, a notification and the detail
 * rows, in that order.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Linq;
using System.Net.Mail;
using System.Net.Mime;
using System.Security.Cryptography;
using System.Web;
using System.Web.Script.Serialization;
using System.Web.UI;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Xml.Serialization;
using System.Reflection;
using System.Xml.Schema;
using System.ServiceModel.Web;
using System.Web.UI.WebControls;
using System.Data.SqlTypes;
using Newtonsoft.Json.Linq;



namespace SynoLia
{
    public partial class Service1 : IService1
    {
        /// <summary>
        /// Answers whether a tour plan would clash before the client saves it. It returns a success
        /// status when TourPlan_CheckDuplicate_v2 reports zero or less, and an error status with
        /// the message "failure" otherwise. Nothing is written to the database here.
        /// </summary>
        public string TourPlan_CheckDuplicate_By_Date_v2(string requestData)
        {
            string json = "";
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            // Collects the status dictionaries; whichever way the method ends, the response is
            // this list serialized as a JSON array holding a single object.
            List<Dictionary<string, object>> responseArray = new List<Dictionary<string, object>>();
            List<Dictionary<string, object>> responseDataArray = new List<Dictionary<string, object>>();
            // result is reused: it holds either the success object or, in the catch, the error
            // object.
            Dictionary<string, object> result = null;

            try
            {
                // The request JSON becomes a DataSet, and only the first row of the first table is
                // read for the header values.
                DataSet ds = Helper.convertJsonStringToDataSet(requestData);

                // An empty first table is reported with the raw request text as the error message,
                // so the client sees exactly what it sent.
                if (ds.Tables[0].Rows.Count > 0)
                {
                    DataTable dtNew = ds.Tables[0];
                    // The column checks run before any database call. The first missing column
                    // ends the request with its own message, so a request lacking several columns
                    // reports only the earliest one in this order.
                    if (!dtNew.Columns.Contains("EmployeeId"))
                    {
                        throw new Exception("EmployeeId Missing");
                    }
                    if (!dtNew.Columns.Contains("SessionID"))
                    {
                        throw new Exception("SessionId Missing");
                    }
                    if (!dtNew.Columns.Contains("DeviceID"))
                    {
                        throw new Exception("DeviceID Missing");
                    }
                    if (!dtNew.Columns.Contains("TourPlanId"))
                    {
                        throw new Exception("TourPlanId Missing");
                    }
                    if (!dtNew.Columns.Contains("TourPlanName"))
                    {
                        throw new Exception("TourPlanName Missing");
                    }
                    if (!dtNew.Columns.Contains("TourPlanDate"))
                    {
                        throw new Exception("TourPlanDate Missing");
                    }
                    // Values are read as strings; a DBNull column value becomes an empty string
                    // here rather than throwing.
                    string EmployeeId = Convert.ToString(dtNew.Rows[0]["EmployeeId"]);
                    string SessionId = Convert.ToString(dtNew.Rows[0]["SessionId"]);

                    // The names array and the values array line up by index when
                    // SqlHelper.Set_SQL_Parameters turns them into SqlParameter objects, so both
                    // must be kept in the same order.
                    string[] parameterEmployeeId = { "@EmployeeId" };
                    Object[] valueEmployeeId = { EmployeeId };
                    List<SqlParameter> listParamEmployeeId = new List<SqlParameter>();
                    listParamEmployeeId = SqlHelper.Set_SQL_Parameters(parameterEmployeeId, valueEmployeeId);
                    // Fetches the stored session data for this employee. A null result means no
                    // login row matched, and it is reported as an invalid session or employee.
                    object currentSessionIdNPwd = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", listParamEmployeeId.ToArray());

                    if (currentSessionIdNPwd != null)
                    {
                        // The stored value holds two parts separated by '|', passed in that order
                        // to Helper.Generate_N_Validate_Session. The request goes on only when
                        // that result equals the client's SessionId under ordinal, case-sensitive
                        // string equality. A stored value with no '|' makes the second index
                        // throw, and the catch turns that into an error response.
                        string[] SessionIdNPwd = Convert.ToString(currentSessionIdNPwd).Split('|');
                        if (Helper.Generate_N_Validate_Session(SessionIdNPwd[0], SessionIdNPwd[1]) == SessionId)
                        {
                            // A non-numeric EmployeeId or TourPlanId throws a FormatException
                            // here, which reaches the client through the catch.
                            long employeeId = Convert.ToInt64(EmployeeId);
                            long TourPlanId = Convert.ToInt64(dtNew.Rows[0]["TourPlanId"]);
                            string TourPlanName = Convert.ToString(dtNew.Rows[0]["TourPlanName"]);
                            // ParseExact with dd/MM/yyyy and the invariant culture needs day,
                            // month and a four-digit year, in that order, separated by slashes. A
                            // month-first or dashed date throws and becomes an error response.
                            DateTime TourPlanDate = DateTime.ParseExact(Convert.ToString(dtNew.Rows[0]["TourPlanDate"]), "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture);


                            // An empty string goes where the save passes the weekday name. A
                            // result of zero or less is treated as no clashing plan.
                            if (TourPlan_CheckDuplicate_v2(TourPlanId, TourPlanName, employeeId, "", TourPlanDate) <= 0)
                            {
                                result = new Dictionary<string, object>();
                                result.Add("Status", "success");
                                result.Add("StatusMsg", "success");
                                responseArray.Add(result);
                                json = serializer.Serialize(responseArray);
                            }
                            else
                            {
                                // Any positive result reaches the client as the plain message
                                // "failure".
                                throw new Exception("failure");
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
                // Every exception ends here, including the deliberate validation throws above, and
                // becomes a single error object carrying the exception message.
                result = new Dictionary<string, object>();
                result.Add("Status", "error");
                result.Add("StatusMsg", ex.Message.ToString());
                responseArray.Add(result);
                json = serializer.Serialize(responseArray);
            }
            // Both outcomes return a JSON string; errors are reported inside it rather than thrown
            // to the caller.
            return json;
        }
        /// <summary>
        /// Creates or updates a tour plan together with its business-partner detail rows. After
        /// authentication it works out the weekday name from TourPlanDate and runs the duplicate
        /// check. It then saves the plan header, links the employee, notifies the employee's
        /// parent, clears the stored detail rows and writes the new ones from the PlanDetails
        /// table.
        /// </summary>
        public string TourPlan_Save_v2(string requestData)
        {
            string json = "";
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            List<Dictionary<string, object>> responseArray = new List<Dictionary<string, object>>();
            List<Dictionary<string, object>> responseDataArray = new List<Dictionary<string, object>>();
            Dictionary<string, object> result = null;

            try
            {
                DataSet ds = Helper.convertJsonStringToDataSet(requestData);

                if (ds.Tables[0].Rows.Count > 0)
                {
                    DataTable dtNew = ds.Tables[0];
                    // Detail rows come from a table named PlanDetails in the same DataSet.
                    // Indexing by a name that is absent gives null, which the later check skips,
                    // so a request without details still saves the header.
                    DataTable dtNewDetail = ds.Tables["PlanDetails"];

                    if (!dtNew.Columns.Contains("EmployeeId"))
                    {
                        throw new Exception("EmployeeId Missing");
                    }
                    if (!dtNew.Columns.Contains("SessionID"))
                    {
                        throw new Exception("SessionId Missing");
                    }
                    if (!dtNew.Columns.Contains("DeviceID"))
                    {
                        throw new Exception("DeviceID Missing");
                    }
                    if (!dtNew.Columns.Contains("TourPlanId"))
                    {
                        throw new Exception("TourPlanId Missing");
                    }
                    if (!dtNew.Columns.Contains("TourPlanName"))
                    {
                        throw new Exception("TourPlanName Missing");
                    }
                    if (!dtNew.Columns.Contains("TourPlanDate"))
                    {
                        throw new Exception("TourPlanDate Missing");
                    }
                    // TourPlanType, TerritoryMarketDetailId and OtherFieldWorkId must exist as
                    // columns, although each may hold an empty value; OtherFieldWorkRemark is the
                    // only optional column read below.
                    if (!dtNew.Columns.Contains("TourPlanType"))
                    {
                        throw new Exception("TourPlanType Missing");
                    }

                    if (!dtNew.Columns.Contains("TerritoryMarketDetailId"))
                    {
                        throw new Exception("TerritoryMarketDetailId Missing");
                    }
                    if (!dtNew.Columns.Contains("OtherFieldWorkId"))
                    {
                        throw new Exception("OtherFieldWorkId Missing");
                    }

                    string EmployeeId = Convert.ToString(dtNew.Rows[0]["EmployeeId"]);
                    string SessionId = Convert.ToString(dtNew.Rows[0]["SessionId"]);

                    string[] parameterEmployeeId = { "@EmployeeId" };
                    Object[] valueEmployeeId = { EmployeeId };
                    List<SqlParameter> listParamEmployeeId = new List<SqlParameter>();
                    listParamEmployeeId = SqlHelper.Set_SQL_Parameters(parameterEmployeeId, valueEmployeeId);
                    object currentSessionIdNPwd = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", listParamEmployeeId.ToArray());

                    if (currentSessionIdNPwd != null)
                    {
                        string[] SessionIdNPwd = Convert.ToString(currentSessionIdNPwd).Split('|');
                        if (Helper.Generate_N_Validate_Session(SessionIdNPwd[0], SessionIdNPwd[1]) == SessionId)
                        {
                            long employeeId = Convert.ToInt64(EmployeeId);
                            long TourPlanId = Convert.ToInt64(dtNew.Rows[0]["TourPlanId"]);
                            string TourPlanName = Convert.ToString(dtNew.Rows[0]["TourPlanName"]);
                            string TourPlanDateStr = Convert.ToString(dtNew.Rows[0]["TourPlanDate"]);
                            // An empty TourPlanType becomes -1; otherwise the text goes through
                            // Convert.ToInt16, so "2" gives 2, while anything above 32767 or
                            // non-numeric throws. Because -1 is not 1, an empty type still takes
                            // the detail-writing branch below.
                            int TourPlanType = string.IsNullOrEmpty(Convert.ToString(dtNew.Rows[0]["TourPlanType"])) == false ? Convert.ToInt16(Convert.ToString(dtNew.Rows[0]["TourPlanType"])) : -1;
                            // Empty TerritoryMarketDetailId and OtherFieldWorkId both default to
                            // 0. OtherFieldWorkId is also parsed through Int16 and has the same
                            // 32767 limit.
                            long TerritoryMarketDetailId = string.IsNullOrEmpty(Convert.ToString(dtNew.Rows[0]["TerritoryMarketDetailId"])) ? 0 : Convert.ToInt64(Convert.ToString(dtNew.Rows[0]["TerritoryMarketDetailId"]));
                            int OtherFieldWorkId = string.IsNullOrEmpty(Convert.ToString(dtNew.Rows[0]["OtherFieldWorkId"])) == false ? Convert.ToInt16(Convert.ToString(dtNew.Rows[0]["OtherFieldWorkId"])) : 0;
                            // When the remark column is absent, the remark defaults to an empty
                            // string.
                            string OtherFieldWorkRemark = dtNew.Columns.Contains("OtherFieldWorkRemark") == true ? Convert.ToString(dtNew.Rows[0]["OtherFieldWorkRemark"]) : "";
                            DateTime TourPlanDate = DateTime.ParseExact(TourPlanDateStr, "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture);

                            int iWeek = DateTimeExtensions.GetWeekOfMonth(TourPlanDate);
                            // The weekday name comes from formatting the parsed date with "dddd",
                            // which uses the current thread culture, so the stored PreferredDay
                            // follows the server's culture setting; an English culture gives names
                            // such as Monday.
                            string sDay = DateTime.ParseExact(TourPlanDateStr, "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture).ToString("dddd");

                            // This duplicate check gets the weekday name as well as the date. A
                            // positive result stops the save before anything is written and
                            // reports that the detail already exists.
                            if (TourPlan_CheckDuplicate_v2(TourPlanId, TourPlanName, employeeId, sDay, TourPlanDate) <= 0)
                            {
                                string[] parameterTourPlan = { "@TourPlanId", "@TourPlanName", "@PreferredDay", "@TourPlanDate", "@TourPlanType", "@TerritoryMarketDetailId", "@OtherFieldWorkId", "@OtherFieldWorkRemark" };
                                Object[] valueTourPlan = { TourPlanId, TourPlanName, sDay, TourPlanDate, TourPlanType, TerritoryMarketDetailId, OtherFieldWorkId, OtherFieldWorkRemark };
                                // The parameter list variable is reused for each procedure call
                                // below; each call builds a fresh list from its own name and value
                                // arrays.
                                listParamEmployeeId = new List<SqlParameter>();
                                listParamEmployeeId = SqlHelper.Set_SQL_Parameters(parameterTourPlan, valueTourPlan);
                                // TourPlan_Save returns the plan id, which replaces the TourPlanId
                                // sent in the request, and every later write uses the returned
                                // value. A result of zero or less skips every later write, yet the
                                // response below still reports success.
                                TourPlanId = Convert.ToInt64(SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "TourPlan_Save", listParamEmployeeId.ToArray()));

                                if (TourPlanId > 0)
                                {
                                    string[] parameterEmployee = { "@TourPlanId", "@EmployeeId" };
                                    Object[] valueEmployee = { TourPlanId, employeeId };
                                    listParamEmployeeId = new List<SqlParameter>();
                                    listParamEmployeeId = SqlHelper.Set_SQL_Parameters(parameterEmployee, valueEmployee);
                                    // Links the employee to the plan before the parent is notified
                                    // and the details are rewritten.
                                    SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "TourPlan_Employee_Save_v2", listParamEmployeeId.ToArray());

                                    // The notification goes from the employee to the parent id
                                    // returned by Helper.getParentEmployeeId, with a fixed title
                                    // and text.
                                    long parentEmployeeId = Helper.getParentEmployeeId(employeeId, connString);
                                    Add_Notification_Details(employeeId, "TourPlan Created", "has Created/Updated TourPlan.", parentEmployeeId);

                                    // This overload passes values by position with no parameter
                                    // names, so the array order must match the procedure's
                                    // parameters. Clearing the plan's detail rows first means the
                                    // loop below writes the full set sent in this request.
                                    SqlHelper.ExecuteScalar(connString, "TourPlan_Detail_Delete_By_TourPlanId", new object[] { TourPlanId });

                                    // Details are written only when the type is not 1, the value
                                    // the monthly listing labels as Other Work, and only when a
                                    // PlanDetails table was sent.
                                    if (TourPlanType != 1 && dtNewDetail != null)
                                    {
                                        long TourPlanDetailId = 0;
                                        foreach (DataRow drDetail in dtNewDetail.Rows)
                                        {
                                            // Every detail row must carry BusinessPartnerId,
                                            // IsApproved and CustomerTypeId. A missing column or
                                            // non-numeric value throws here, after the header save
                                            // and the detail clear have already run, and the
                                            // client gets an error response while those earlier
                                            // writes stay in place.
                                            long BusinessPartnerId = Convert.ToInt64(drDetail["BusinessPartnerId"]);
                                            int IsApproved = Convert.ToInt32(drDetail["IsApproved"]);
                                            int CustomerTypeId = Convert.ToInt32(drDetail["CustomerTypeId"]);
                                            // IsStockist is true only when CustomerTypeId equals
                                            // the PartyType.Stockist value.
                                            bool IsStockist = CustomerTypeId == (int)PartyType.Stockist ? true : false;

                                            // Rows with a BusinessPartnerId of zero or less are
                                            // skipped without any message.
                                            if (BusinessPartnerId > 0)
                                            {
                                                string[] parameterTourPlanDetail = { "@TourPlanId", "@BusinessPartnerId", "@CustomerTypeId", "@IsStockist" };
                                                Object[] valueTourPlanDetail = { TourPlanId, BusinessPartnerId, CustomerTypeId, IsStockist };
                                                listParamEmployeeId = new List<SqlParameter>();
                                                listParamEmployeeId = SqlHelper.Set_SQL_Parameters(parameterTourPlanDetail, valueTourPlanDetail);
                                                // Each saved detail returns its own id, and the
                                                // employee link for that detail is written only when
                                                // that id is positive.
                                                TourPlanDetailId = Convert.ToInt64(SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "TourPlan_Detail_Save_v2", listParamEmployeeId.ToArray()));

                                                if (TourPlanDetailId > 0)
                                                {
                                                    string[] parameterTourPlanEmployee = { "@TourPlanDetailId", "@EmployeeId", "@IsApproved", "@TourPlanId" };
                                                    // The detail-employee link is stored with IsApproved
                                                    // set to 0 and carries the plan id alongside the
                                                    // detail id.
                                                    Object[] valueTourPlanEmployee = { TourPlanDetailId, employeeId, 0, TourPlanId };
                                                    listParamEmployeeId = new List<SqlParameter>();
                                                    listParamEmployeeId = SqlHelper.Set_SQL_Parameters(parameterTourPlanEmployee, valueTourPlanEmployee);
                                                    SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "TourPlan_Details_Employee_Save_v2", listParamEmployeeId.ToArray());
                                                }
                                            }
                                        }
                                        // After the loop, TourPlan_Details_Employee_Delete_v2 runs
                                        // with the employee id and then the plan id, again by
                                        // position. It sits inside this branch, so a type-1 plan
                                        // or a request without PlanDetails never reaches it.
                                        SqlHelper.ExecuteScalar(connString, "TourPlan_Details_Employee_Delete_v2", new object[] { employeeId, TourPlanId });
                                    }
                                }
                                // Success is reported whenever the duplicate check passed, whether
                                // or not TourPlan_Save returned a positive id.
                                result = new Dictionary<string, object>();
                                result.Add("Status", "success");
                                // Every successful save, including an update of an existing plan,
                                // tells the user to wait for approval.
                                result.Add("StatusMsg", "Tour Plan successfully created. Kindly wait for approval");
                                responseArray.Add(result);
                                json = serializer.Serialize(responseArray);
                            }
                            else
                            {
                                throw new Exception("TourPlan detail already exists");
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
                result = new Dictionary<string, object>();
                result.Add("Status", "error");
                result.Add("StatusMsg", ex.Message.ToString());
                responseArray.Add(result);
                json = serializer.Serialize(responseArray);
            }
            return json;
        }

        /// <summary>
        /// After the usual authentication, calls TourPlan_Employee_Update_Rejected_Status_V2 with
        /// the plan id and employee id, then sends the same notification as a save. Only
        /// EmployeeId, SessionID, DeviceID and TourPlanId are required.
        /// </summary>
        public string TourPlan_Save_Update_Pending_Status_From_Rejected(string requestData)
        {
            string json = "";
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            List<Dictionary<string, object>> responseArray = new List<Dictionary<string, object>>();
            List<Dictionary<string, object>> responseDataArray = new List<Dictionary<string, object>>();
            Dictionary<string, object> result = null;

            try
            {
                DataSet ds = Helper.convertJsonStringToDataSet(requestData);

                if (ds.Tables[0].Rows.Count > 0)
                {
                    DataTable dtNew = ds.Tables[0];
                    if (!dtNew.Columns.Contains("EmployeeId"))
                    {
                        throw new Exception("EmployeeId Missing");
                    }
                    if (!dtNew.Columns.Contains("SessionID"))
                    {
                        throw new Exception("SessionId Missing");
                    }
                    if (!dtNew.Columns.Contains("DeviceID"))
                    {
                        throw new Exception("DeviceID Missing");
                    }
                    if (!dtNew.Columns.Contains("TourPlanId"))
                    {
                        throw new Exception("TourPlanId Missing");
                    }
                    string EmployeeId = Convert.ToString(dtNew.Rows[0]["EmployeeId"]);
                    string SessionId = Convert.ToString(dtNew.Rows[0]["SessionId"]);

                    string[] parameterEmployeeId = { "@EmployeeId" };
                    Object[] valueEmployeeId = { EmployeeId };
                    List<SqlParameter> listParamEmployeeId = new List<SqlParameter>();
                    listParamEmployeeId = SqlHelper.Set_SQL_Parameters(parameterEmployeeId, valueEmployeeId);
                    // This is the same session lookup and comparison as in the other methods of
                    // this class.
                    object currentSessionIdNPwd = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", listParamEmployeeId.ToArray());

                    if (currentSessionIdNPwd != null)
                    {
                        string[] SessionIdNPwd = Convert.ToString(currentSessionIdNPwd).Split('|');
                        if (Helper.Generate_N_Validate_Session(SessionIdNPwd[0], SessionIdNPwd[1]) == SessionId)
                        {
                            long employeeId = Convert.ToInt64(EmployeeId);
                            long TourPlanId = Convert.ToInt64(dtNew.Rows[0]["TourPlanId"]);

                            string[] parameterTourPlan = { "@TourPlanId", "@EmployeeId" };
                            Object[] valueTourPlan = { TourPlanId, employeeId };
                            listParamEmployeeId = new List<SqlParameter>();
                            listParamEmployeeId = SqlHelper.Set_SQL_Parameters(parameterTourPlan, valueTourPlan);
                            // The procedure's scalar result is converted to a long. A DBNull
                            // result throws and is reported as an error; any number, zero
                            // included, goes on to the notification and the success response.
                            TourPlanId = Convert.ToInt64(SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "TourPlan_Employee_Update_Rejected_Status_V2", listParamEmployeeId.ToArray()));

                            long parentEmployeeId = Helper.getParentEmployeeId(employeeId, connString);
                            // The title and text match those sent by a save.
                            Add_Notification_Details(employeeId, "TourPlan Created", "has Created/Updated TourPlan.", parentEmployeeId);


                            result = new Dictionary<string, object>();
                            result.Add("Status", "success");
                            result.Add("StatusMsg", "Tour Plan Status successfully Updated. Kindly wait for approval");
                            responseArray.Add(result);
                            json = serializer.Serialize(responseArray);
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
                result = new Dictionary<string, object>();
                result.Add("Status", "error");
                result.Add("StatusMsg", ex.Message.ToString());
                responseArray.Add(result);
                json = serializer.Serialize(responseArray);
            }
            return json;
        }

        /// <summary>
        /// Lists an employee's tour plans for one month and year. Each row from
        /// TourPlan_Get_By_EmployeeId_4_App_v2_news becomes a flat object, and the list is wrapped
        /// as responseData inside a single success object. A result with no rows is reported as an
        /// error.
        /// </summary>
        public string TourPlan_Get_List_By_EmployeeId_v2(string requestData)
        {
            string json = "";
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            List<Dictionary<string, object>> responseArray = new List<Dictionary<string, object>>();
            Dictionary<string, object> result = null;
            List<Dictionary<string, object>> responseDataArray = new List<Dictionary<string, object>>();

            try
            {
                DataSet ds = Helper.convertJsonStringToDataSet(requestData);
                if (ds.Tables[0].Rows.Count > 0)
                {
                    DataTable dtNew = ds.Tables[0];
                    if (!dtNew.Columns.Contains("EmployeeId"))
                    {
                        throw new Exception("EmployeeId Missing");
                    }
                    if (!dtNew.Columns.Contains("SessionID"))
                    {
                        throw new Exception("SessionId Missing");
                    }
                    if (!dtNew.Columns.Contains("DeviceID"))
                    {
                        throw new Exception("DeviceID Missing");
                    }
                    if (!dtNew.Columns.Contains("iMonth"))
                    {
                        throw new Exception("iMonth Missing");
                    }
                    if (!dtNew.Columns.Contains("iYear"))
                    {
                        throw new Exception("iYear Missing");
                    }

                    string EmployeeId = Convert.ToString(dtNew.Rows[0]["EmployeeId"]);
                    string SessionId = Convert.ToString(dtNew.Rows[0]["SessionId"]);
                    // iMonth and iYear go through Int16 before the session check, so a non-numeric
                    // value fails with a conversion message even for an unauthenticated request.
                    int iMonth = Convert.ToInt16(dtNew.Rows[0]["iMonth"]);
                    int iYear = Convert.ToInt16(dtNew.Rows[0]["iYear"]);
                    string[] parameterEmployeeId = { "@EmployeeId" };
                    Object[] valueEmployeeId = { EmployeeId };
                    List<SqlParameter> listParamEmployeeId = new List<SqlParameter>();
                    listParamEmployeeId = SqlHelper.Set_SQL_Parameters(parameterEmployeeId, valueEmployeeId);
                    object currentSessionIdNPwd = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", listParamEmployeeId.ToArray());

                    if (currentSessionIdNPwd != null)
                    {
                        string[] SessionIdNPwd = Convert.ToString(currentSessionIdNPwd).Split('|');
                        if (Helper.Generate_N_Validate_Session(SessionIdNPwd[0], SessionIdNPwd[1]) == SessionId)
                        {
                            // EmployeeId is passed here as the original string from the request,
                            // not converted to a number.
                            Object[] valueTourPlan = { EmployeeId, iMonth, iYear };
                            string[] parameterTourPlan = { "@EmployeeId", "@iMonth", "@iYear" };
                            listParamEmployeeId = new List<SqlParameter>();
                            listParamEmployeeId = SqlHelper.Set_SQL_Parameters(parameterTourPlan, valueTourPlan);
                            DataSet dsTour = SqlHelper.ExecuteDataset(connString, CommandType.StoredProcedure, "TourPlan_Get_By_EmployeeId_4_App_v2_news", listParamEmployeeId.ToArray());

                            // Tables.Count is checked first, so a procedure that returns no result
                            // set leads to the "No Records Found." error rather than an index
                            // error.
                            if (dsTour.Tables.Count > 0 && dsTour.Tables[0].Rows.Count > 0)
                            {
                                foreach (DataRow row in dsTour.Tables[0].Rows)
                                {
                                    result = new Dictionary<string, object>();
                                    result.Add("TourPlanId", row["TourPlanId"]);
                                    result.Add("TourPlanName", row["TourPlanName"]);
                                    result.Add("PreferredDay", row["PreferredDay"]);
                                    // The date is reformatted to dd/MM/yyyy, the same shape the
                                    // save accepts. A DBNull date throws here, because
                                    // Convert.ToDateTime cannot cast DBNull.
                                    result.Add("TourPlanDate", Convert.ToDateTime(row["TourPlanDate"]).ToString("dd/MM/yyyy"));
                                    // Type 1 is shown as "Other Work (name)" using
                                    // OtherFieldWorkName, and every other value as "Field Work";
                                    // the numeric type itself is not returned.
                                    result.Add("TourPlanType", Convert.ToInt16(row["TourPlanType"]) == 1 ? "Other Work (" + Convert.ToString(row["OtherFieldWorkName"]) + ")" : "Field Work");
                                    result.Add("BusinessPartnerCount", row["BusinessPartnerCount"]);
                                    result.Add("IsApproved", row["IsApproved"]);
                                    result.Add("Remark", row["Remark"]);
                                    responseArray.Add(result);
                                }
                                // The response shape is [{"responseData":[...],
                                // "Status":"success"}], a one-element array wrapped around the
                                // plan list.
                                result = new Dictionary<string, object>();
                                result.Add("responseData", responseArray);
                                result.Add("Status", "success");
                                responseDataArray.Add(result);
                                json = serializer.Serialize(responseDataArray);
                                json = json.ToString().Replace(@"\u0026", "&");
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
                result = new Dictionary<string, object>();
                result.Add("Status", "error");
                result.Add("StatusMsg", ex.Message.ToString());
                responseArray.Add(result);
                json = serializer.Serialize(responseArray);
            }
            return json.Replace("u0026", "&");
        }

        /// <summary>
        /// Deletes a plan through TourPlan_Delete_By_TourPlanId_v2 after authentication. Only the
        /// plan id is sent to the procedure, and success is reported whenever the call does not
        /// throw, however many rows it affected.
        /// </summary>
        public string TourPlan_Delete_By_TourPlanId_v2(string requestData)
        {
            string json = "";
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            List<Dictionary<string, object>> responseArray = new List<Dictionary<string, object>>();
            Dictionary<string, object> result = null;
            List<Dictionary<string, object>> responseDataArray = new List<Dictionary<string, object>>();

            try
            {
                DataSet ds = Helper.convertJsonStringToDataSet(requestData);
                if (ds.Tables[0].Rows.Count > 0)
                {
                    DataTable dtNew = ds.Tables[0];
                    if (!dtNew.Columns.Contains("EmployeeId"))
                    {
                        throw new Exception("EmployeeId Missing");
                    }
                    if (!dtNew.Columns.Contains("SessionID"))
                    {
                        throw new Exception("SessionId Missing");
                    }
                    if (!dtNew.Columns.Contains("DeviceID"))
                    {
                        throw new Exception("DeviceID Missing");
                    }
                    if (!dtNew.Columns.Contains("TourPlanId"))
                    {
                        throw new Exception("TourPlanId Missing");
                    }

                    string EmployeeId = Convert.ToString(dtNew.Rows[0]["EmployeeId"]);
                    string SessionId = Convert.ToString(dtNew.Rows[0]["SessionId"]);
                    string[] parameterEmployeeId = { "@EmployeeId" };
                    Object[] valueEmployeeId = { EmployeeId };
                    List<SqlParameter> listParamEmployeeId = new List<SqlParameter>();
                    listParamEmployeeId = SqlHelper.Set_SQL_Parameters(parameterEmployeeId, valueEmployeeId);
                    object currentSessionIdNPwd = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", listParamEmployeeId.ToArray());

                    if (currentSessionIdNPwd != null)
                    {
                        string[] SessionIdNPwd = Convert.ToString(currentSessionIdNPwd).Split('|');
                        if (Helper.Generate_N_Validate_Session(SessionIdNPwd[0], SessionIdNPwd[1]) == SessionId)
                        {
                            long TourPlanId = Convert.ToInt64(dtNew.Rows[0]["TourPlanId"]);

                            string[] parameterTourPlan = { "@TourPlanId" };
                            Object[] valueTourPlan = { TourPlanId };
                            listParamEmployeeId = new List<SqlParameter>();
                            listParamEmployeeId = SqlHelper.Set_SQL_Parameters(parameterTourPlan, valueTourPlan);
                            // ExecuteNonQuery is used because nothing is read back from the
                            // delete.
                            SqlHelper.ExecuteNonQuery(connString, CommandType.StoredProcedure, "TourPlan_Delete_By_TourPlanId_v2", listParamEmployeeId.ToArray());

                            result = new Dictionary<string, object>();
                            result.Add("Status", "success");
                            result.Add("StatusMsg", "Tour Plan successfully deleted.");
                            responseArray.Add(result);
                            json = serializer.Serialize(responseArray);
                            json = json.ToString().Replace(@"\u0026", "&");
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
                result = new Dictionary<string, object>();
                result.Add("Status", "error");
                result.Add("StatusMsg", ex.Message.ToString());
                responseArray.Add(result);
                json = serializer.Serialize(responseArray);
            }
            return json;
        }

        /// <summary>
        /// Returns one plan with its detail rows. The header rows from
        /// TourPlan_Get_by_TourPlanId_4_APP_v2_New are copied column by column into tourData, and
        /// the detail rows from TourPlan_Detail_Get_by_TourPlanId_4_APP_4_Edit_BM into
        /// tourdetailData. Both lists sit inside one success object.
        /// </summary>
        public string TourPlan_Get_List_By_TourPlanId_v2(string requestData)
        {
            string json = "";
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            List<Dictionary<string, object>> responseArray = new List<Dictionary<string, object>>();
            Dictionary<string, object> result = null;
            List<Dictionary<string, object>> responseDataArray = new List<Dictionary<string, object>>();
            List<Dictionary<string, object>> responseDataArray_Details = new List<Dictionary<string, object>>();

            try
            {
                DataSet ds = Helper.convertJsonStringToDataSet(requestData);
                if (ds.Tables[0].Rows.Count > 0)
                {
                    DataTable dtNew = ds.Tables[0];
                    if (!dtNew.Columns.Contains("EmployeeId"))
                    {
                        throw new Exception("EmployeeId Missing");
                    }
                    if (!dtNew.Columns.Contains("SessionID"))
                    {
                        throw new Exception("SessionId Missing");
                    }
                    if (!dtNew.Columns.Contains("DeviceID"))
                    {
                        throw new Exception("DeviceID Missing");
                    }
                    if (!dtNew.Columns.Contains("TourPlanId"))
                    {
                        throw new Exception("TourPlanId Missing");
                    }

                    string EmployeeId = Convert.ToString(dtNew.Rows[0]["EmployeeId"]);
                    string SessionId = Convert.ToString(dtNew.Rows[0]["SessionId"]);

                    string[] parameterEmployeeId = { "@EmployeeId" };
                    Object[] valueEmployeeId = { EmployeeId };
                    List<SqlParameter> listParamEmployeeId = new List<SqlParameter>();
                    listParamEmployeeId = SqlHelper.Set_SQL_Parameters(parameterEmployeeId, valueEmployeeId);
                    object currentSessionIdNPwd = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", listParamEmployeeId.ToArray());

                    if (currentSessionIdNPwd != null)
                    {
                        string[] SessionIdNPwd = Convert.ToString(currentSessionIdNPwd).Split('|');
                        if (Helper.Generate_N_Validate_Session(SessionIdNPwd[0], SessionIdNPwd[1]) == SessionId)
                        {
                            long TourPlanId = Convert.ToInt64(dtNew.Rows[0]["TourPlanId"]);

                            // Here EmployeeId is converted to a long, so a non-numeric value
                            // throws at this point and comes back as an error.
                            Object[] valueTourPlan = { TourPlanId, Convert.ToInt64(EmployeeId) };
                            string[] parameterTourPlan = { "@TourPlanId", "@EmployeeId" };
                            listParamEmployeeId = new List<SqlParameter>();
                            listParamEmployeeId = SqlHelper.Set_SQL_Parameters(parameterTourPlan, valueTourPlan);
                            DataSet dsTour = SqlHelper.ExecuteDataset(connString, CommandType.StoredProcedure, "TourPlan_Get_by_TourPlanId_4_APP_v2_New", listParamEmployeeId.ToArray());

                            if (dsTour.Tables.Count > 0 && dsTour.Tables[0].Rows.Count > 0)
                            {
                                foreach (DataRow row in dsTour.Tables[0].Rows)
                                {
                                    result = new Dictionary<string, object>();
                                    // Every column the procedure returns is copied under its own
                                    // name, so a new column in the procedure's result appears in
                                    // the response with no code change. DBNull values become empty
                                    // strings.
                                    foreach (DataColumn dc in dsTour.Tables[0].Columns)
                                    {
                                        if (Convert.ToString(dc.ColumnName) == "TourPlanDate")
                                        {
                                            // TourPlanDate is the only column reformatted, to
                                            // dd/MM/yyyy; a DBNull date gives an empty string.
                                            result.Add(dc.ColumnName, ((row[dc]) != System.DBNull.Value ? Convert.ToDateTime(row[dc]).ToString("dd/MM/yyyy") : ""));
                                        }
                                        else
                                        {
                                            result.Add(dc.ColumnName, (row[dc]) == System.DBNull.Value ? "" : (row[dc]));
                                        }
                                    }
                                    responseArray.Add(result);
                                }
                                

                                // The detail call uses the positional overload: plan id first,
                                // then employee id. An empty detail result is not an error;
                                // tourdetailData is then an empty array and Status stays success.
                                DataSet dsTourDetails = SqlHelper.ExecuteDataset(connString, "TourPlan_Detail_Get_by_TourPlanId_4_APP_4_Edit_BM", new object[] { TourPlanId, Convert.ToInt64(EmployeeId) });
                                if (dsTourDetails.Tables.Count > 0 && dsTourDetails.Tables[0].Rows.Count > 0)
                                {
                                    foreach (DataRow rowt in dsTourDetails.Tables[0].Rows)
                                    {
                                        result = new Dictionary<string, object>();
                                        foreach (DataColumn dc in dsTourDetails.Tables[0].Columns)
                                        {
                                            if (dc.ColumnName == "AreaName")
                                            {
                                                // A DBNull AreaName is replaced by the row's
                                                // StateName value. The detail procedure must
                                                // therefore also return a StateName column, or this
                                                // line throws whenever the area is empty.
                                                result.Add("AreaName", (rowt[dc]) == System.DBNull.Value ? (rowt["StateName"]) : (rowt[dc]));
                                            }
                                            else
                                            {
                                                result.Add(dc.ColumnName, (rowt[dc]) == System.DBNull.Value ? "" : rowt[dc]);
                                            }
                                        }
                                        responseDataArray.Add(result);
                                    }
                                }
                                // The response shape is [{"tourData":[...],
                                // "tourdetailData":[...], "Status":"success"}].
                                result = new Dictionary<string, object>();
                                result.Add("tourData", responseArray);
                                result.Add("tourdetailData", responseDataArray);
                                result.Add("Status", "success");
                                responseDataArray_Details.Add(result);
                                json = serializer.Serialize(responseDataArray_Details);
                                json = json.ToString().Replace(@"\u0026", "&");
                            }
                            else
                            {
                                // With no header rows, no details are fetched and the request is
                                // reported as an error.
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
                result = new Dictionary<string, object>();
                result.Add("Status", "error");
                result.Add("StatusMsg", ex.Message.ToString());
                responseArray.Add(result);
                json = serializer.Serialize(responseArray);
            }
            return json.Replace("u0026", "&");
        }
    }
}
