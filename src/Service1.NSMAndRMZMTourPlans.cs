/*
 * Four public endpoints take a JSON request string, turn it into a DataSet, check its required
 * columns and authenticate the caller before running stored procedures for tour plans and for area
 * or employee lists. Authentication compares the SessionId sent with a value
 * Helper.Generate_N_Validate_Session derives from the first two pipe-separated parts of a login
 * scalar. Results are shaped into dictionaries and serialized with JavaScriptSerializer. Any
 * exception, including the deliberate validation throws, is caught and returned as an error object
 * with Status and StatusMsg. TourPlan_Save_By_RMZM passes detail rows that have no detail id to a
 * protected helper, which builds a plan for another employee.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Linq;
using System.Web.Script.Serialization;

namespace SynoLia
{
    public partial class Service1 : IService1
    {
        // BusinessPartner_Get_Distinct_Area_EmployeeWise_By_Parent_Api
        public string get_Distinct_BusinessPartner_Area_EmployeeWise_By_Parent(string requestData)
        {
            string jsonString = "";
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            var responseJsonObj = new List<Dictionary<string, Object>>();
            Dictionary<string, object> rowDataEmp;
            // Parentrow collects the area rows on success and the error entry in the catch block.
            // It and rowDataEmp are declared outside the try so the handler can reuse them.
            List<Dictionary<string, Object>> Parentrow = new List<Dictionary<string, Object>>();
            try
            {
                Dictionary<string, object> rowData;
                // Only the first row of Tables[0] is read for the caller's fields. An empty table
                // goes to the final else branch, which throws with the raw request text as the
                // message.
                DataSet dsrequestData = Helper.convertJsonStringToDataSet(requestData);
                if (dsrequestData.Tables[0].Rows.Count > 0)
                {
                    DataTable dtrequestData = dsrequestData.Tables[0];

                    // DataColumnCollection.Contains ignores case when no exact match exists, so
                    // the SessionID check also covers the SessionId column read below.
                    if (!dtrequestData.Columns.Contains("EmployeeId"))
                        throw new Exception("EmployeeId Missing");
                    if (!dtrequestData.Columns.Contains("SessionID"))
                        throw new Exception("SessionId Missing");
                    if (!dtrequestData.Columns.Contains("DeviceID"))
                        throw new Exception("DeviceID Missing");
                    if (!dtrequestData.Columns.Contains("BMEmployeeId"))
                        throw new Exception("BMEmployeeId Missing");

                    string EmployeeId = Convert.ToString(dtrequestData.Rows[0]["EmployeeId"]);
                    string SessionId = Convert.ToString(dtrequestData.Rows[0]["SessionId"]);
                    string BMEmployeeId = Convert.ToString(dtrequestData.Rows[0]["BMEmployeeId"]);
                    // Turns a comma list into trimmed, single-quoted items, so "12, 15" becomes
                    // "'12','15'". A missing or DBNull value becomes an empty string through
                    // Convert.ToString and stays empty.
                    BMEmployeeId = String.IsNullOrEmpty(BMEmployeeId) ? "" : String.Join(",", BMEmployeeId.Split(',').Select(x => String.Format("'{0}'", x.Trim())).ToList());

                    string[] parmsArray = new string[] { "@EmployeeId" };
                    object[] parmsValue = new object[] { EmployeeId };
                    List<SqlParameter> listSQLParams = new List<SqlParameter>();
                    listSQLParams = SqlHelper.Set_SQL_Parameters(parmsArray, parmsValue);
                    // The login procedure returns one scalar. Null means no row for this
                    // EmployeeId and leads to the session error below.
                    object EmployeeDetails = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", listSQLParams.ToArray());

                    if (EmployeeDetails != null)
                    {
                        // The scalar is split on '|' and its first two parts go to the session
                        // helper, so a scalar with fewer than two parts throws and ends as an
                        // error. The session is accepted only when the helper's result equals the
                        // SessionId sent, compared case-sensitively.
                        string[] EmpDetails = Convert.ToString(EmployeeDetails).Split('|');
                        if (Helper.Generate_N_Validate_Session(EmpDetails[0], EmpDetails[1]) == SessionId)
                        {
                            string[] parmsArray1 = new string[] { "@EmployeeId" };
                            // The procedure's @EmployeeId receives the quoted BM list, not the
                            // caller's id. The caller's id is used only for authentication.
                            object[] parmsValue1 = new object[] { BMEmployeeId };
                            listSQLParams = new List<SqlParameter>();
                            listSQLParams = SqlHelper.Set_SQL_Parameters(parmsArray1, parmsValue1);
                            DataSet dsBusinessPartnerAreaDetail = SqlHelper.ExecuteDataset(connString, CommandType.StoredProcedure, "BusinessPartner_Get_Distinct_Area_EmployeeWise_By_Parent", listSQLParams.ToArray());

                            // An empty result set is reported as an error, not as an empty success
                            // list.
                            if (dsBusinessPartnerAreaDetail.Tables.Count > 0 && dsBusinessPartnerAreaDetail.Tables[0].Rows.Count > 0)
                            {
                                foreach (DataRow dr in dsBusinessPartnerAreaDetail.Tables[0].Rows)
                                {
                                    rowDataEmp = new Dictionary<string, Object>();
                                    // Only AreaName is copied, so each result row becomes one
                                    // object with that single key in responseData.
                                    rowDataEmp.Add("AreaName", dr["AreaName"].ToString());
                                    Parentrow.Add(rowDataEmp);
                                }
                            }
                            else
                            {
                                throw new Exception("No Records Found.");
                            }

                            // Success shape: a one-element array holding responseData with the
                            // area list and Status "success".
                            rowData = new Dictionary<string, Object>();
                            rowData.Add("responseData", Parentrow);
                            rowData.Add("Status", "success");

                            responseJsonObj.Add(rowData);

                            jsonString = serializer.Serialize(responseJsonObj);

                            jsonString = jsonString.Replace("\\u0026", "&");
                        }
                        else
                        {
                            throw new Exception("Invalid SessionId or SessionId is not valid.");
                        }
                    }
                    else
                    {
                        // A missing login row gives the same message as a failed session match.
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
                // Error shape: one object with Status "error" and the exception message.
                // Validation throws above reach the client this way as StatusMsg text.
                rowDataEmp = new Dictionary<string, Object>();
                rowDataEmp.Add("Status", "error");
                rowDataEmp.Add("StatusMsg", ex.Message.ToString());
                Parentrow.Add(rowDataEmp);

                jsonString = serializer.Serialize(Parentrow);
            }

            return jsonString.Replace("u0026", "&");
        }

        // TourPlan_Save_By_RMZM_Api
        public string TourPlan_Save_By_RMZM(string requestData)
        {
            string jsonString = "";
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            List<Dictionary<string, Object>> ParentObj = new List<Dictionary<string, Object>>();
            var responseJsonObj = new List<Dictionary<string, Object>>();
            try
            {
                DataSet dsrequestData = Helper.convertJsonStringToDataSet(requestData);
                if (dsrequestData.Tables[0].Rows.Count > 0)
                {
                    DataTable dtrequestData = dsrequestData.Tables[0];
                    // PlanDetails is optional and holds one row per business-partner visit.
                    // Indexing a DataTableCollection by a name that is absent returns null, and
                    // the detail loop checks for that before use.
                    DataTable dtrequestDataDetails = dsrequestData.Tables["PlanDetails"];
                    // All ten header columns must be present, even if empty. Their values are
                    // converted only after the session check passes, and OtherFieldWorkRemark is
                    // the only optional header column.
                    if (!dtrequestData.Columns.Contains("EmployeeId"))
                        throw new Exception("EmployeeId Missing");
                    if (!dtrequestData.Columns.Contains("SessionID"))
                        throw new Exception("SessionId Missing");
                    if (!dtrequestData.Columns.Contains("DeviceID"))
                        throw new Exception("DeviceID Missing");
                    if (!dtrequestData.Columns.Contains("TourPlanId"))
                        throw new Exception("TourPlanId Missing");
                    if (!dtrequestData.Columns.Contains("TourPlanName"))
                        throw new Exception("TourPlanName Missing");
                    if (!dtrequestData.Columns.Contains("TourPlanDate"))
                        throw new Exception("TourPlanDate Missing");
                    if (!dtrequestData.Columns.Contains("TourPlanType"))
                        throw new Exception("TourPlanType Missing");
                    if (!dtrequestData.Columns.Contains("TerritoryMarketDetailId"))
                        throw new Exception("TerritoryMarketDetailId Missing");
                    if (!dtrequestData.Columns.Contains("OtherFieldWorkId"))
                        throw new Exception("OtherFieldWorkId Missing");
                    if (!dtrequestData.Columns.Contains("BMEmployeeIds"))
                        throw new Exception("BMEmployeeIds Missing");
                    string EmployeeId = Convert.ToString(dtrequestData.Rows[0]["EmployeeId"]);
                    string SessionId = Convert.ToString(dtrequestData.Rows[0]["SessionId"]);

                    string[] parmsArray = new string[] { "@EmployeeId" };
                    object[] parmsValue = new object[] { EmployeeId };
                    List<SqlParameter> listSQLParams = new List<SqlParameter>();
                    listSQLParams = SqlHelper.Set_SQL_Parameters(parmsArray, parmsValue);
                    object EmployeeDetails = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", listSQLParams.ToArray());

                    if (EmployeeDetails != null)
                    {
                        string[] EmpDetails = Convert.ToString(EmployeeDetails).Split('|');
                        if (Helper.Generate_N_Validate_Session(EmpDetails[0], EmpDetails[1]) == SessionId)
                        {
                            // Convert.ToInt64 throws on an empty or non-numeric EmployeeId or
                            // TourPlanId, and that ends as an error response.
                            long TourPlan_CreatedBy = Convert.ToInt64(EmployeeId);
                            string BMEmployeeIds = Convert.ToString(dtrequestData.Rows[0]["BMEmployeeIds"]);
                            long tourPlanId = Convert.ToInt64(dtrequestData.Rows[0]["TourPlanId"]);
                            string tourPlanName = Convert.ToString(dtrequestData.Rows[0]["TourPlanName"]);
                            string tourPlanDate = Convert.ToString(dtrequestData.Rows[0]["TourPlanDate"]);
                            // An empty TourPlanType becomes -1. Any other value is parsed with
                            // Convert.ToInt16, so non-numeric text or a number outside the Int16
                            // range throws and returns an error.
                            int tourPlanType = !string.IsNullOrEmpty(Convert.ToString(dtrequestData.Rows[0]["TourPlanType"])) ? Convert.ToInt16(Convert.ToString(dtrequestData.Rows[0]["TourPlanType"])) : -1;
                            /*
                             * TourPlanType 1= Work,
                             * TourPlanType 0 = Holiday,
                             * TourPlanType 2 = Other Field Work
                             */
                            long TerritoryMarketDetailId = String.IsNullOrEmpty(Convert.ToString(dtrequestData.Rows[0]["TerritoryMarketDetailId"])) ? 0 : Convert.ToInt64(Convert.ToString(dtrequestData.Rows[0]["TerritoryMarketDetailId"]));

                            // Empty OtherFieldWorkId and TerritoryMarketDetailId default to 0, not
                            // -1. A missing remark column defaults to an empty string.
                            int OtherFieldWorkId = !string.IsNullOrEmpty(Convert.ToString(dtrequestData.Rows[0]["OtherFieldWorkId"])) ? Convert.ToInt16(Convert.ToString(dtrequestData.Rows[0]["OtherFieldWorkId"])) : 0;
                            string OtherFieldWorkRemark = dtrequestData.Columns.Contains("OtherFieldWorkRemark") ? Convert.ToString(dtrequestData.Rows[0]["OtherFieldWorkRemark"]) : "";

                            // TourPlanDate must be a two-digit day, a two-digit month and a
                            // four-digit year separated by slashes. Anything else throws
                            // FormatException.
                            DateTime dtTourPlanDate = DateTime.ParseExact(tourPlanDate, "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture);
                            int weekNo = dtTourPlanDate.GetWeekOfMonth();
                            // The date is parsed again and formatted as a full weekday name in the
                            // thread's current culture. The stored day name therefore follows the
                            // server's language settings.
                            string PreferredDay = DateTime.ParseExact(tourPlanDate, "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture).ToString("dddd");

                            // The request goes ahead only when the duplicate check returns zero or
                            // less for this creator, plan name, weekday and date. A positive
                            // result leads to the "already exists" error below.
                            if (TourPlan_CheckDuplicate_v2(tourPlanId, tourPlanName, TourPlan_CreatedBy, PreferredDay, dtTourPlanDate) <= 0)
                            {
                                string[] parmsArrayTPSave = new string[] { "@TourPlanId", "@TourPlanName", "@PreferredDay", "@TourPlanDate", "@TourPlanType", "@TerritoryMarketDetailId", "@OtherFieldWorkId", "@OtherFieldWorkRemark" };
                                object[] parmsValueTPSave = new object[] { tourPlanId, tourPlanName, PreferredDay, dtTourPlanDate, tourPlanType, TerritoryMarketDetailId, OtherFieldWorkId, OtherFieldWorkRemark };
                                listSQLParams = new List<SqlParameter>();
                                listSQLParams = SqlHelper.Set_SQL_Parameters(parmsArrayTPSave, parmsValueTPSave);
                                // The save returns the plan id, which replaces the one sent. If it
                                // returns zero or less, the employee link, notification and
                                // details are all skipped, but the success message is still sent.
                                tourPlanId = Convert.ToInt64(SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "TourPlan_Save_v2", listSQLParams.ToArray()));
                                if (tourPlanId > 0)
                                {
                                    string[] parmsArrayTPEmpSave = new string[] { "@TourPlanId", "@EmployeeId" };
                                    object[] parmsValueTPEmpSave = new object[] { tourPlanId, TourPlan_CreatedBy };
                                    listSQLParams = new List<SqlParameter>();
                                    listSQLParams = SqlHelper.Set_SQL_Parameters(parmsArrayTPEmpSave, parmsValueTPEmpSave);
                                    // Links the creator to the plan, then looks up the creator's
                                    // parent employee to pass to the notification.
                                    SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "TourPlan_Employee_Save_v2", listSQLParams.ToArray());
                                    long AttendanceParentEmployeeId = Helper.getParentEmployeeId(TourPlan_CreatedBy, connString);
                                    Add_Notification_Details(TourPlan_CreatedBy, "TourPlan Created", "has Created/Updated TourPlan.", AttendanceParentEmployeeId);
                                    // This ExecuteScalar overload passes values by position. All
                                    // stored details of the plan are deleted before the request's
                                    // rows are written, so each save replaces the detail list. If
                                    // a later row throws, the rows written so far stay and the
                                    // response is an error.
                                    SqlHelper.ExecuteScalar(connString, "TourPlan_Detail_Delete_By_TourPlanId", new object[] { tourPlanId });

                                    // Details are written only when TourPlanType is not 1 and a
                                    // PlanDetails table was sent. An empty type, stored as -1,
                                    // also takes this path.
                                    if (tourPlanType != 1 && dtrequestDataDetails != null)
                                    {
                                        long tourPlanDetailId = 0;
                                        foreach (DataRow TPD in dtrequestDataDetails.Rows)
                                        {
                                            // Each detail row needs these five columns with
                                            // numeric values. A missing column or a DBNull value
                                            // throws, and the whole request returns an error.
                                            long businessPartnerId = Convert.ToInt64(TPD["BusinessPartnerId"]);
                                            int IsApproved = Convert.ToInt32(TPD["IsApproved"]);
                                            int CustomerTypeId = Convert.ToInt32(TPD["CustomerTypeId"]);
                                            long TourPlanDetailIdRow = Convert.ToInt64(TPD["TourPlanDetailId"]);
                                            long BMEmployeeId = Convert.ToInt64(TPD["BMEmployeeId"]);
                                            // IsStockist is true only when CustomerTypeId equals
                                            // the PartyType.Stockist value.
                                            bool IsStockist = CustomerTypeId == (int)PartyType.Stockist ? true : false;
                                            // Rows with a BusinessPartnerId of zero or less are
                                            // skipped without any message.
                                            if (businessPartnerId > 0)
                                            {
                                                // A zero TourPlanDetailId means the row has no
                                                // detail yet. The helper then makes or reuses a plan
                                                // for the row's BMEmployeeId, adds a detail to it
                                                // and returns that detail's id, or 0.
                                                if (TourPlanDetailIdRow == 0)
                                                {
                                                    TourPlanDetailIdRow = check_N_Create_TourPlan_N_Create_TourPlanDetail_4_Vacant_BM(TourPlan_CreatedBy, BMEmployeeId, tourPlanName, tourPlanDate, TerritoryMarketDetailId, OtherFieldWorkId, businessPartnerId, CustomerTypeId, tourPlanType);
                                                }
                                                // If the id is still zero, the row is dropped.
                                                // Otherwise the detail is saved under the caller's
                                                // own plan, and that id is passed as
                                                // @TourPlanDetailId.
                                                if (TourPlanDetailIdRow > 0)
                                                {

                                                    string[] parmsArrayTPD = new string[] { "@TourPlanId", "@BusinessPartnerId", "@CustomerTypeId", "@IsStockist", "@TourPlanDetailId" };
                                                    object[] parmsValueTPD = new object[] { tourPlanId, businessPartnerId, CustomerTypeId, IsStockist, TourPlanDetailIdRow };
                                                    listSQLParams = new List<SqlParameter>();
                                                    listSQLParams = SqlHelper.Set_SQL_Parameters(parmsArrayTPD, parmsValueTPD);
                                                    // The returned id controls the employee link: zero
                                                    // or less leaves this detail with no employee row.
                                                    tourPlanDetailId = Convert.ToInt64(SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "TourPlan_Detail_Save_By_RMZM", listSQLParams.ToArray()));

                                                    if (tourPlanDetailId > 0)
                                                    {
                                                        string[] parmsArrayTCD = new string[] { "@TourPlanDetailId", "@EmployeeId", "@IsApproved", "@TourPlanId", "@ParentEmployeeId" };
                                                        object[] parmsValueTCD = new object[] { tourPlanDetailId, TourPlan_CreatedBy, 1, tourPlanId, TourPlan_CreatedBy }; // For Self entry also Approve it by Self
                                                        listSQLParams = new List<SqlParameter>();
                                                        listSQLParams = SqlHelper.Set_SQL_Parameters(parmsArrayTCD, parmsValueTCD);
                                                        SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "TourPlan_Details_Employee_Save_By_RMZM", listSQLParams.ToArray());
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }

                                // Every request that passes the duplicate check gets this message,
                                // including one whose plan save returned zero.
                                Dictionary<string, Object> rowData = new Dictionary<string, Object>();
                                rowData.Add("Status", "success");
                                rowData.Add("StatusMsg", "Tour Plan successfully created. Kindly wait for approval");
                                ParentObj.Add(rowData);
                                jsonString = serializer.Serialize(ParentObj);
                            }
                            else
                            {
                                // Raised only when the duplicate check found a match, and reported
                                // through the catch block as StatusMsg.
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
                    // An empty header table throws with the raw request text as the message.
                    throw new Exception(requestData);
                }
            }
            catch (Exception ex)
            {
                // Same error shape as the other endpoints: a one-element array with Status and
                // StatusMsg.
                Dictionary<string, Object> rowData = new Dictionary<string, Object>();
                rowData.Add("Status", "error");
                rowData.Add("StatusMsg", ex.Message.ToString());
                ParentObj.Add(rowData);

                jsonString = serializer.Serialize(ParentObj);
            }

            return jsonString;
        }

        /// <summary>
        /// Finds or creates a tour plan for BMEmployeeId on the given date and adds one
        /// business-partner detail to it, returning the detail id or 0. TourPlan_Save_By_RMZM
        /// passes its caller as parentEmployeeId, which becomes the creator and the parent given to
        /// the link procedures. A reused plan gets no new employee link or notification.
        /// </summary>
        protected long check_N_Create_TourPlan_N_Create_TourPlanDetail_4_Vacant_BM(long parentEmployeeId, long BMEmployeeId, string tourPlanName, string tourPlanDate, long territoryMarketDetailId, int otherFieldWorkId, long businessPartnerId, int customerTypeId, int tourPlanType)
        {
            long tourPlanId = 0;
            long tourPlanDetailId = 0;


            // The date is split by hand: part 2 is the year, part 1 the month and part 0 the day.
            // Fewer than three parts or non-numeric parts throw, and so does an impossible
            // calendar day. Unlike ParseExact in the caller, this also accepts a one-digit day or
            // month.
            DateTime dtTourPlanDate = new DateTime(Convert.ToInt32(tourPlanDate.Split('/')[2]), Convert.ToInt32(tourPlanDate.Split('/')[1]), Convert.ToInt32(tourPlanDate.Split('/')[0]), 0, 0, 0);
            string PreferredDay = dtTourPlanDate.ToString("dddd");
            long TourPlan_CreatedBy = parentEmployeeId;

            // Passing 0 as the plan id makes the check cover any plan of the BM with this name,
            // weekday and date. The code uses a positive result directly as that plan's id.
            long checkSameTourPlanExists = TourPlan_CheckDuplicate_v2(0, tourPlanName, BMEmployeeId, PreferredDay, dtTourPlanDate);
            if (checkSameTourPlanExists > 0)
            {
                tourPlanId = checkSameTourPlanExists;
            }
            else
            {
                // The new plan is saved with plan id 0 and an empty remark, carrying the caller's
                // name, type, territory and other-field-work values.
                tourPlanId = Convert.ToInt64(SqlHelper.ExecuteScalar(connString, "TourPlan_Save_v2", new Object[] { 0, tourPlanName, PreferredDay, dtTourPlanDate, tourPlanType, territoryMarketDetailId, otherFieldWorkId, "" }));

                if (tourPlanId > 0)
                {

                    // Links the BM to the new plan with the creator as parent. The notification
                    // takes the BM as first argument and the creator as last, the same
                    // actor/parent order the caller uses.
                    SqlHelper.ExecuteScalar(connString, "TourPlan_Employee_Save_By_RMZM", new Object[] { tourPlanId, BMEmployeeId, TourPlan_CreatedBy });
                    Add_Notification_Details(BMEmployeeId, "TourPlan Created", "has Created/Updated TourPlan.", TourPlan_CreatedBy);
                }
            }
            if (tourPlanId > 0)
            {
                bool IsStockist = (customerTypeId == (int)PartyType.Stockist) ? true : false;
                if (businessPartnerId > 0)
                {
                    // Uses TourPlan_Detail_Save_v2 with no detail id, unlike the RMZM procedure in
                    // the caller. The id it returns becomes this method's result.
                    tourPlanDetailId = Convert.ToInt64(SqlHelper.ExecuteScalar(connString, "TourPlan_Detail_Save_v2", new Object[] { tourPlanId, businessPartnerId, customerTypeId, IsStockist }));
                    if (tourPlanDetailId > 0)
                    {
                        // Links the BM to the detail as approved (1), with the creator as parent
                        // employee.
                        SqlHelper.ExecuteScalar(connString, "TourPlan_Details_Employee_Save_By_RMZM", new Object[] { tourPlanDetailId, BMEmployeeId, 1, tourPlanId, TourPlan_CreatedBy });
                    }
                }
            }
            else
            {
                tourPlanDetailId = 0;
            }
            // Returns 0 in three cases: no plan was found or created, businessPartnerId was not
            // positive, or the detail save returned zero or less.
            return tourPlanDetailId;
        }

        /// <summary>
        /// Authenticates the caller, then returns every row from the NSM headquarter procedure,
        /// called with only the caller's id. Each column is copied as a string under its own name.
        /// </summary>
        public string TourPlan_Search_Employee_HeadQuater_Wise_4_NSM(string requestData)
        {
            string jsonString = "";
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            var responseJsonObj = new List<Dictionary<string, Object>>();
            Dictionary<string, object> rowData;
            List<Dictionary<string, Object>> Parentrow = new List<Dictionary<string, Object>>();
            try
            {
                Dictionary<string, object> rowDataMain;
                DataSet dsrequestData = Helper.convertJsonStringToDataSet(requestData);
                if (dsrequestData.Tables[0].Rows.Count > 0)
                {
                    DataTable dtrequestData = dsrequestData.Tables[0];

                    if (!dtrequestData.Columns.Contains("EmployeeId"))
                        throw new Exception("EmployeeId Missing");
                    if (!dtrequestData.Columns.Contains("SessionID"))
                        throw new Exception("SessionId Missing");
                    if (!dtrequestData.Columns.Contains("DeviceID"))
                        throw new Exception("DeviceID Missing");

                    string EmployeeId = Convert.ToString(dtrequestData.Rows[0]["EmployeeId"]);
                    string SessionId = Convert.ToString(dtrequestData.Rows[0]["SessionId"]);

                    string[] parmsArray = new string[] { "@EmployeeId" };
                    object[] parmsValue = new object[] { EmployeeId };
                    List<SqlParameter> listSQLParams = new List<SqlParameter>();
                    listSQLParams = SqlHelper.Set_SQL_Parameters(parmsArray, parmsValue);
                    object EmployeeDetails = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", listSQLParams.ToArray());

                    if (EmployeeDetails != null)
                    {
                        string[] EmpDetails = Convert.ToString(EmployeeDetails).Split('|');
                        if (Helper.Generate_N_Validate_Session(EmpDetails[0], EmpDetails[1]) == SessionId)
                        {
                            //NSM EmployeeId
                            string[] parmsArray1 = new string[] { "@EmployeeId" };
                            object[] parmsValue1 = new object[] { EmployeeId };
                            listSQLParams = new List<SqlParameter>();
                            listSQLParams = SqlHelper.Set_SQL_Parameters(parmsArray1, parmsValue1);
                            // Only @EmployeeId is sent here. The response keys follow whatever
                            // columns the procedure returns.
                            DataSet dsEmp = SqlHelper.ExecuteDataset(connString, CommandType.StoredProcedure, "BusinessManager_List_Get_by_Parent_EmployeeId_N_Headquater_4_NSM", listSQLParams.ToArray());

                            //Employee List                   
                            if (dsEmp.Tables.Count > 0 && dsEmp.Tables[0].Rows.Count > 0)
                            {
                                foreach (DataRow dr in dsEmp.Tables[0].Rows)
                                {
                                    rowDataMain = new Dictionary<string, Object>();
                                    foreach (DataColumn dc in dsEmp.Tables[0].Columns)
                                    {
                                        // Convert.ToString turns DBNull into an empty string, so
                                        // null columns appear as "" in the JSON.
                                        rowDataMain.Add(dc.ColumnName, Convert.ToString(dr[dc]));
                                    }
                                    Parentrow.Add(rowDataMain);
                                }

                                rowData = new Dictionary<string, Object>();
                                rowData.Add("responseData", Parentrow);
                                rowData.Add("Status", "success");

                                responseJsonObj.Add(rowData);

                                jsonString = serializer.Serialize(responseJsonObj);

                                jsonString = jsonString.Replace("\\u0026", "&");
                            }
                            else
                            {
                                // No rows is reported as an error, not as an empty list.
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
                        // This endpoint uses a different message when no login row exists than the
                        // area endpoint does.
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
                Dictionary<string, Object> rowDataMain = new Dictionary<string, Object>();
                rowDataMain.Add("Status", "error");
                rowDataMain.Add("StatusMsg", ex.Message.ToString());
                Parentrow.Add(rowDataMain);

                jsonString = serializer.Serialize(Parentrow);
            }
            return jsonString.Replace("u0026", "&");
        }

        public string Employee_List_Get_By_ParentEmployeeId_4_NSM(string requestData)
        {
            string jsonString = "";
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            var responseJsonObj = new List<Dictionary<string, Object>>();
            Dictionary<string, object> rowData;
            List<Dictionary<string, Object>> Parentrow = new List<Dictionary<string, Object>>();
            try
            {
                Dictionary<string, object> rowDataMain;
                DataSet dsrequestData = Helper.convertJsonStringToDataSet(requestData);
                if (dsrequestData.Tables[0].Rows.Count > 0)
                {
                    DataTable dtrequestData = dsrequestData.Tables[0];

                    if (!dtrequestData.Columns.Contains("EmployeeId"))
                        throw new Exception("EmployeeId Missing");
                    if (!dtrequestData.Columns.Contains("SessionID"))
                        throw new Exception("SessionId Missing");
                    if (!dtrequestData.Columns.Contains("DeviceID"))
                        throw new Exception("DeviceID Missing");
                    // EntityType is passed through as text with no check of its value, so an empty
                    // value is sent as an empty string.
                    if (!dtrequestData.Columns.Contains("EntityType"))
                        throw new Exception("EntityType Missing");

                    string EmployeeId = Convert.ToString(dtrequestData.Rows[0]["EmployeeId"]);
                    string EntityType = Convert.ToString(dtrequestData.Rows[0]["EntityType"]);

                    string SessionId = Convert.ToString(dtrequestData.Rows[0]["SessionId"]);

                    string[] parmsArray = new string[] { "@EmployeeId" };
                    object[] parmsValue = new object[] { EmployeeId };
                    List<SqlParameter> listSQLParams = new List<SqlParameter>();
                    listSQLParams = SqlHelper.Set_SQL_Parameters(parmsArray, parmsValue);
                    object EmployeeDetails = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", listSQLParams.ToArray());

                    if (EmployeeDetails != null)
                    {
                        string[] EmpDetails = Convert.ToString(EmployeeDetails).Split('|');
                        if (Helper.Generate_N_Validate_Session(EmpDetails[0], EmpDetails[1]) == SessionId)
                        {
                            //NSM EmployeeId
                            string[] parmsArray1 = new string[] { "@EmployeeId", "@EntityType" };
                            object[] parmsValue1 = new object[] { EmployeeId, EntityType };
                            listSQLParams = new List<SqlParameter>();
                            listSQLParams = SqlHelper.Set_SQL_Parameters(parmsArray1, parmsValue1);
                            // The procedure name matches the headquarter search. The results here
                            // differ only through the added @EntityType parameter.
                            DataSet dsEmp = SqlHelper.ExecuteDataset(connString, CommandType.StoredProcedure, "BusinessManager_List_Get_by_Parent_EmployeeId_N_Headquater_4_NSM", listSQLParams.ToArray());

                            //Employee List                   
                            if (dsEmp.Tables.Count > 0 && dsEmp.Tables[0].Rows.Count > 0)
                            {
                                foreach (DataRow dr in dsEmp.Tables[0].Rows)
                                {
                                    rowDataMain = new Dictionary<string, Object>();
                                    foreach (DataColumn dc in dsEmp.Tables[0].Columns)
                                    {
                                        rowDataMain.Add(dc.ColumnName, Convert.ToString(dr[dc]));
                                    }
                                    Parentrow.Add(rowDataMain);
                                }

                                rowData = new Dictionary<string, Object>();
                                rowData.Add("responseData", Parentrow);
                                rowData.Add("Status", "success");

                                responseJsonObj.Add(rowData);

                                // Success shape matches the headquarter search: responseData with
                                // all column values as strings, plus Status "success".
                                jsonString = serializer.Serialize(responseJsonObj);

                                jsonString = jsonString.Replace("\\u0026", "&");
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
                Dictionary<string, Object> rowDataMain = new Dictionary<string, Object>();
                rowDataMain.Add("Status", "error");
                rowDataMain.Add("StatusMsg", ex.Message.ToString());
                Parentrow.Add(rowDataMain);

                jsonString = serializer.Serialize(Parentrow);
            }
            return jsonString.Replace("u0026", "&");
        }
    }
}
