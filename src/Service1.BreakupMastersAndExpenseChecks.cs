using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Web;
using System.ServiceModel.Activation;
using System.Web.Script.Serialization;

namespace SynoLia
{
    // NOTE: You can use the "Rename" command on the "Refactor" menu to change the class name "Service1" in code, svc and config file together.
    // NOTE: In order to launch WCF Test Client for testing this service, please select Service1.svc or Service1.svc.cs at the Solution Explorer and start debugging.
    public partial class Service1 : IService1
    {
        /// <summary>
        /// Builds the expense approval view of one tour plan. EmployeeId and SessionId authenticate
        /// the caller, while BMEmployeeId chooses whose tour data is read. The result holds one
        /// dictionary per tour plan detail that has travel data (customer fields, tour start and
        /// end, the first two GPS points, KM), plus TotalDA, Fare, TotalOtherExpense and
        /// IsGpsEnable at the top level.
        /// </summary>
        public string BM_Expense_Approval_Detail_By_TourPlanId_N_RM_v2(string requestData)
        {
            string jsonString = "";
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            // Collects one dictionary per detail in the success path; the catch block also appends
            // its error object to this same list before serialising it.
            List<Dictionary<string, object>> rows = new List<Dictionary<string, object>>();
            Dictionary<string, object> row;

            // Wraps the single success object, so success JSON is an array of one object whose
            // responseData key holds the detail rows.
            List<Dictionary<string, object>> responseData = new List<Dictionary<string, object>>();

            try
            {
                Dictionary<string, object> respData;
                // Only the first row of the first table is read afterwards, so any further request
                // rows are ignored.
                DataSet dReq = Helper.convertJsonStringToDataSet(requestData);

                // When the first table has no rows, the else branch throws with the raw request
                // text itself as the message.
                if (dReq.Tables[0].Rows.Count > 0)
                {
                    DataTable dtRequest = dReq.Tables[0];

                    // These checks test only that the columns exist, in this order, so the first
                    // missing one names the error. DeviceID must be present, but its value is
                    // never read.
                    if (!dtRequest.Columns.Contains("EmployeeId")) { throw new Exception("EmployeeId Missing"); }
                    if (!dtRequest.Columns.Contains("SessionID")) { throw new Exception("SessionId Missing"); }
                    if (!dtRequest.Columns.Contains("DeviceID")) { throw new Exception("DeviceID Missing"); }
                    if (!dtRequest.Columns.Contains("BMEmployeeId")) { throw new Exception("BMEmployeeId Missing"); }
                    if (!dtRequest.Columns.Contains("TourPlanId")) { throw new Exception("TourPlanId Missing"); }

                    // Values are read as strings; DBNull becomes an empty string here instead of
                    // failing.
                    string EmployeeId = Convert.ToString(dtRequest.Rows[0]["EmployeeId"]);

                    string SessionId = Convert.ToString(dtRequest.Rows[0]["SessionId"]);
                    string TourPlanId = Convert.ToString(dtRequest.Rows[0]["TourPlanId"]);
                    string BMEmployeeId = Convert.ToString(dtRequest.Rows[0]["BMEmployeeId"]);

                    List<SqlParameter> param = new List<SqlParameter>();
                    param = SqlHelper.Set_SQL_Parameters(new string[] { "@EmployeeId" }, new object[] { EmployeeId });
                    // Returns null when no login record exists for EmployeeId, which leads to the
                    // "Invalid SessionId or EmployeeId." error.
                    object EmployeeId_Pwd = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", param.ToArray());

                    if (EmployeeId_Pwd != null)
                    {
                        // These start at zero; with no DA row and no detail producing a row,
                        // TotalDA and TotalOtherExpense serialise as "0".
                        double TotalKM = 0;
                        double DA = 0;
                        double OtherExpense = 0;
                        // The stored value is split into two '|'-separated parts; a value with no
                        // '|' yields one element, indexing [1] throws, and the catch reports that
                        // as an error response.
                        string[] Pwd_N_DB = Convert.ToString(EmployeeId_Pwd).Split('|');
                        // The session counts as valid only when the helper's result equals the
                        // sent SessionId exactly (ordinal, case-sensitive string equality); any
                        // mismatch takes the else branch.
                        if (Helper.Generate_N_Validate_Session(Pwd_N_DB[0], Pwd_N_DB[1]) == SessionId)
                        {
                            #region By TourPlanId
                            // The procedure's @EmployeeId receives BMEmployeeId, not the caller's
                            // EmployeeId, so the details belong to the employee under review.
                            param = SqlHelper.Set_SQL_Parameters(new string[] { "@TourPlanId", "@EmployeeId" }, new object[] { TourPlanId, BMEmployeeId });
                            DataSet dDetail = SqlHelper.ExecuteDataset(connString, CommandType.StoredProcedure, "TourPlan_Detail_Get_IsMeetingFinish_4_ClaimExpense_v2", param.ToArray());
                            // No tables or no rows here raises "No Records Found." as an error,
                            // not an empty success.
                            if (dDetail.Tables.Count > 0 && dDetail.Tables[0].Rows.Count > 0)
                            {
                                foreach (DataRow row1 in dDetail.Tables[0].Rows)
                                {
                                    // TourPlanDetailId must convert to Int64; a DBNull value
                                    // throws InvalidCastException and fails the whole request.
                                    param = SqlHelper.Set_SQL_Parameters(new string[] { "@EmployeeId", "@TourPlanId", "@TourPlanDetailsId" }, new object[] { BMEmployeeId, TourPlanId, Convert.ToInt64(row1["TourPlanDetailId"]) });
                                    // The travel procedure's tables are read by position: 0
                                    // customer, 1 tour start, 2 tour end, 3 GPS points, 4 KM, 5
                                    // DA. If fewer than six tables come back, indexing throws and
                                    // the whole response becomes an error.
                                    DataSet dTravelDetail = SqlHelper.ExecuteDataset(connString, CommandType.StoredProcedure, "Tour_Travel_Details_Get_By_DateTime_And_EmployeeId_v2", param.ToArray());

                                    // A detail whose first table is empty produces no dictionary
                                    // and no other-expense lookup; the loop moves on to the next
                                    // detail.
                                    if (dTravelDetail.Tables.Count > 0 && dTravelDetail.Tables[0].Rows.Count > 0)
                                    {
                                        row = new Dictionary<string, object>();
                                        if (dTravelDetail.Tables[0].Rows.Count > 0)
                                        {
                                            // Only the first customer row is used. The break also
                                            // matters because Dictionary.Add throws on a duplicate
                                            // key, so a second pass would fail the request.
                                            foreach (DataRow drCustomer in dTravelDetail.Tables[0].Rows)
                                            {
                                                row.Add("TourPlanName", drCustomer["TourPlanName"].ToString());
                                                row.Add("BusinessName", drCustomer["BusinessName"].ToString());
                                                row.Add("FirstName", drCustomer["FirstName"].ToString());
                                                row.Add("LastName", drCustomer["LastName"].ToString());
                                                row.Add("Code", drCustomer["Code"].ToString());
                                                row.Add("CustomerTypeName", drCustomer["CustomerTypeName"].ToString());
                                                row.Add("OptionName", drCustomer["OptionName"].ToString());
                                                break;
                                            }
                                        }
                                        // The tour start and end values come from separate tables;
                                        // when either table is empty its key is absent from the
                                        // row, not set to "".
                                        if (dTravelDetail.Tables[1].Rows.Count > 0)
                                        {
                                            foreach (DataRow drTourStart in dTravelDetail.Tables[1].Rows)
                                            {
                                                // DBNull.ToString() gives an empty string, so a null
                                                // start time keeps the key with the value "".
                                                row.Add("TourStartDateTime", string.IsNullOrEmpty(drTourStart["TourStartDateTime"].ToString()) ? "" : drTourStart["TourStartDateTime"].ToString());
                                                break;
                                            }
                                        }
                                        if (dTravelDetail.Tables[2].Rows.Count > 0)
                                        {
                                            foreach (DataRow drTourEnd in dTravelDetail.Tables[2].Rows)
                                            {
                                                row.Add("TourEndDateTime", string.IsNullOrEmpty(drTourEnd["TourEndDateTime"].ToString()) ? "" : drTourEnd["TourEndDateTime"].ToString());
                                                break;
                                            }
                                        }
                                        if (dTravelDetail.Tables[3].Rows.Count > 0)
                                        {
                                            // The flag i sends the first GPS row to aLatLng and
                                            // the second to bLatLng, then the loop stops, so later
                                            // rows are ignored and a single row leaves bLatLng
                                            // absent. An empty or null coordinate becomes 0.
                                            // Example: rows (12.5, 77.25) and (12.75, 77.5) give
                                            // aLatLng "12.5,77.25" and bLatLng "12.75,77.5".
                                            // double.ToString follows the current culture, so the
                                            // decimal separator can differ between servers.
                                            double a_Lat = 0, a_Long = 0, b_Lat = 0, b_Long = 0;
                                            int i = 0;
                                            foreach (DataRow drLatLng in dTravelDetail.Tables[3].Rows)
                                            {
                                                if (i == 0)
                                                {
                                                    a_Lat = (Convert.ToString(drLatLng["Latitude"]) == "" ? 0 : Convert.ToDouble(drLatLng["Latitude"]));
                                                    a_Long = (Convert.ToString(drLatLng["Longitude"]) == "" ? 0 : Convert.ToDouble(drLatLng["Longitude"]));
                                                    row.Add("aLatLng", a_Lat.ToString() + "," + a_Long.ToString());
                                                    i = 1;
                                                }
                                                else
                                                {
                                                    b_Lat = (Convert.ToString(drLatLng["Latitude"]) == "" ? 0 : Convert.ToDouble(drLatLng["Latitude"]));
                                                    b_Long = (Convert.ToString(drLatLng["Longitude"]) == "" ? 0 : Convert.ToDouble(drLatLng["Longitude"]));
                                                    row.Add("bLatLng", b_Lat.ToString() + "," + b_Long.ToString());
                                                    a_Lat = b_Lat;
                                                    a_Long = b_Long;
                                                    break;
                                                }
                                            }
                                        }
                                        // KM is read from the first column of the first row. The
                                        // DBNull check leaves the key absent for a null value
                                        // instead of throwing on the double conversion.
                                        if (dTravelDetail.Tables[4].Rows.Count > 0 && dTravelDetail.Tables[4].Rows[0][0] != DBNull.Value)
                                        {
                                            // The row gets the raw database text; values of zero
                                            // or below still appear in the row but are not added
                                            // to the running total.
                                            row.Add("KM", Convert.ToString(dTravelDetail.Tables[4].Rows[0][0]));
                                            if (Convert.ToDouble(dTravelDetail.Tables[4].Rows[0][0]) > 0)
                                            {
                                                TotalKM = TotalKM + Convert.ToDouble(dTravelDetail.Tables[4].Rows[0][0]);
                                            }
                                        }
                                        // The DA column is read by name and must exist in the
                                        // sixth table whenever that table has rows.
                                        if (dTravelDetail.Tables[5].Rows.Count > 0 && dTravelDetail.Tables[5].Rows[0]["DA"] != DBNull.Value)
                                        {
                                            // DA is assigned, not added, so TotalDA is the value
                                            // from the last detail with a non-null DA.
                                            // Convert.ToInt64 rounds a fractional amount to the
                                            // nearest integer, with midpoints going to even (for
                                            // example 250.5 becomes 250).
                                            DA = Convert.ToInt64(dTravelDetail.Tables[5].Rows[0]["DA"]);
                                        }
                                        rows.Add(row);
                                        // Looks up the total for the whole tour plan, not for this
                                        // detail, so every pass gets the same argument; TourPlanId
                                        // must parse as Int64, or the request fails.
                                        OtherExpense = Get_OtherExpense_Total(Convert.ToInt64(TourPlanId), connString);
                                    }
                                }
                                // The fare is fetched once after the loop; Convert.ToString of a
                                // null scalar gives "", so a missing fare serialises as an empty
                                // string.
                                string Fare = Convert.ToString(SqlHelper.ExecuteScalar(connString, "TourPlan_TotalFare_Get_By_TourPlanId", new object[] { TourPlanId }));
                                respData = new Dictionary<string, object>();
                                respData.Add("responseData", rows);
                                respData.Add("Status", "success");
                                respData.Add("TotalDA", DA.ToString());
                                respData.Add("Fare", Fare);
                                respData.Add("TotalOtherExpense", OtherExpense.ToString());
                                // IsGpsEnable is added as a bool, so it serialises as JSON
                                // true/false, unlike the string totals beside it. A failure in
                                // this lookup turns the whole response into an error.
                                respData.Add("IsGpsEnable", Employee_IsGPS_Enabled(Convert.ToInt64(BMEmployeeId), connString));
                                responseData.Add(respData);
                                jsonString = serializer.Serialize(responseData);
                                jsonString = jsonString.Replace("\\u0026", "&");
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
                // Every failure, whether validation, authentication or database, ends here; the
                // error JSON is a top-level array, not wrapped in responseData.
                row = new Dictionary<string, object>();
                row.Add("Status", "error");
                row.Add("StatusMsg", ex.Message.ToString());
                rows.Add(row);
                jsonString = serializer.Serialize(rows);
            }

            return jsonString.Replace("u0026", "&");
        }
        /// <summary>
        /// Reports whether other-expense details already exist for a tour plan. It reads only
        /// TourPlanId, does no session check, and answers Status "NoDuplicate" when the procedure
        /// returns 0 and "Duplicate" otherwise.
        /// </summary>
        public string Employee_TourPlan_OtherExpense_Check_v2(string requestData)
        {
            string jsonString = "";
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            List<Dictionary<string, object>> rows = new List<Dictionary<string, object>>();

            List<Dictionary<string, object>> responseData = new List<Dictionary<string, object>>();
            Dictionary<string, object> row;
            try
            {


                DataSet dReq = Helper.convertJsonStringToDataSet(requestData);
                if (dReq.Tables[0].Rows.Count > 0)
                {
                    DataTable dtRequest = dReq.Tables[0];

                    // TourPlanId is the only required column, so EmployeeId, SessionId or DeviceId
                    // in the request have no effect here.
                    if (!dtRequest.Columns.Contains("TourPlanId")) { throw new Exception("TourPlanId Missing"); }

                    // A non-numeric or empty TourPlanId throws during conversion and comes back as
                    // an error object.
                    long TourPlanId = Convert.ToInt64(dtRequest.Rows[0]["TourPlanId"]);

                    List<SqlParameter> param = new List<SqlParameter>();

                    param = SqlHelper.Set_SQL_Parameters(new string[] { "@TourPlanId" }, new object[] { TourPlanId });
                    // Convert.ToInt32 of a null scalar gives 0, so a procedure that returns no row
                    // counts as "NoDuplicate". Any nonzero value, including a negative one, counts
                    // as "Duplicate", and DBNull throws.
                    int Duplicate = Convert.ToInt32(SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Check_OtherExpenses_Details_v2", param.ToArray()));
                    if (Duplicate == 0)
                    {
                        row = new Dictionary<string, object>();
                        row.Add("Status", "NoDuplicate");
                        row.Add("StatusMsg", "Other Expense Details Successfull Saved");
                        rows.Add(row);
                        jsonString = serializer.Serialize(rows);
                    }
                    else
                    {
                        row = new Dictionary<string, object>();
                        row.Add("Status", "Duplicate");
                        row.Add("StatusMsg", "Other Expense Already Saved");
                        rows.Add(row);
                        jsonString = serializer.Serialize(rows);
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
                // Error objects use lowercase "error", while the check itself returns
                // "NoDuplicate" or "Duplicate"; clients must tell these three statuses apart.
                row.Add("Status", "error");
                row.Add("StatusMsg", ex.Message.ToString());
                rows.Add(row);
                jsonString = serializer.Serialize(rows);
            }

            return jsonString;
        }
        /// <summary>
        /// Returns the employee's GPS flag from a scalar query. A null scalar converts to false; a
        /// value Convert.ToBoolean can't read throws into the caller's catch, and the
        /// expense-detail endpoint calls this method.
        /// </summary>
        public bool Employee_IsGPS_Enabled(long EmployeeId, string connString)
        {
            return Convert.ToBoolean(SqlHelper.ExecuteScalar(connString, "EmployeeMaster_GPS_Enable_Get", new object[] { EmployeeId }));
        }
        /// <summary>
        /// Returns the territory type records for one TerritoryTypeId after the standard session
        /// check. Each result row becomes a dictionary of TerritoryTypeId, TerritoryTypeName and
        /// Status as strings inside responseData.
        /// </summary>
        public string Get_Offline_Territory_Type(string requestData)
        {
            string jsonString = "";
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            List<Dictionary<string, object>> rows = new List<Dictionary<string, object>>();
            Dictionary<string, object> row;
            List<Dictionary<string, object>> responseData = new List<Dictionary<string, object>>();
            try
            {
                Dictionary<string, object> respData;
                DataSet dReq = Helper.convertJsonStringToDataSet(requestData);
                if (dReq.Tables[0].Rows.Count > 0)
                {
                    DataTable dtRequest = dReq.Tables[0];
                    if (!dtRequest.Columns.Contains("EmployeeId")) { throw new Exception("EmployeeId Missing"); }
                    if (!dtRequest.Columns.Contains("SessionID")) { throw new Exception("SessionId Missing"); }
                    if (!dtRequest.Columns.Contains("DeviceID")) { throw new Exception("DeviceID Missing"); }
                    // DeviceID must be present, but only EmployeeId, SessionId and TerritoryTypeId
                    // values are used.
                    if (!dtRequest.Columns.Contains("TerritoryTypeId")) { throw new Exception("TerritoryTypeId Missing"); }
                    string EmployeeId = Convert.ToString(dtRequest.Rows[0]["EmployeeId"]);
                    string SessionId = Convert.ToString(dtRequest.Rows[0]["SessionId"]);
                    string TerritoryTypeId = Convert.ToString(dtRequest.Rows[0]["TerritoryTypeId"]);

                    List<SqlParameter> param = new List<SqlParameter>();
                    param = SqlHelper.Set_SQL_Parameters(new string[] { "@EmployeeId" }, new object[] { EmployeeId });
                    object EmployeeId_Pwd = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", param.ToArray());

                    // Here an unknown employee gets the same message as a session mismatch, so
                    // clients can't tell the two apart.
                    if (EmployeeId_Pwd != null)
                    {
                        string[] Pwd_N_DB = Convert.ToString(EmployeeId_Pwd).Split('|');
                        if (Helper.Generate_N_Validate_Session(Pwd_N_DB[0], Pwd_N_DB[1]) == SessionId)
                        {
                            #region TerritoryType
                            // TerritoryTypeId is parsed to Int64 only at this point, after
                            // authentication; a non-numeric value fails here instead of during
                            // validation.
                            param = SqlHelper.Set_SQL_Parameters(new string[] { "@TerritoryTypeId" }, new object[] { Convert.ToInt64(TerritoryTypeId) });
                            DataSet dTerritory = SqlHelper.ExecuteDataset(connString, CommandType.StoredProcedure, "TerritoryType_Get", param.ToArray());
                            if (dTerritory.Tables.Count > 0 && dTerritory.Tables[0].Rows.Count > 0)
                            {
                                foreach (DataRow drTerritory in dTerritory.Tables[0].Rows)
                                {
                                    row = new Dictionary<string, object>();
                                    row.Add("TerritoryTypeId", drTerritory["TerritoryTypeId"].ToString());
                                    row.Add("TerritoryTypeName", drTerritory["TerritoryTypeName"].ToString());
                                    // The Status value here is the record's own column, separate
                                    // from the envelope's "success".
                                    row.Add("Status", drTerritory["Status"].ToString());
                                    rows.Add(row);
                                }
                                respData = new Dictionary<string, object>();
                                respData.Add("responseData", rows);
                                respData.Add("Status", "success");

                                responseData.Add(respData);
                                jsonString = serializer.Serialize(responseData);
                                // Restores ampersands that the serializer escaped, as in the
                                // expense-detail endpoint.
                                jsonString = jsonString.Replace("\\u0026", "&");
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
                row = new Dictionary<string, object>();
                row.Add("Status", "error");
                row.Add("StatusMsg", ex.Message.ToString());
                rows.Add(row);
                jsonString = serializer.Serialize(rows);
            }

            return jsonString.Replace("u0026", "&");
        }
        /// <summary>
        /// Creates or updates a territory breakup record and notifies the employee's parent. A
        /// TerritoryBreakupId of 0 or below is checked for a duplicate name for the same employee
        /// and territory type, while a positive id skips that check. Success depends on the id that
        /// the save procedure returns.
        /// </summary>
        public string Offline_Territory_Breakup_Master_save(string requestData)
        {
            string jsonString = "";
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            List<Dictionary<string, object>> rows = new List<Dictionary<string, object>>();
            Dictionary<string, object> row;
            try
            {
                DataSet dReq = Helper.convertJsonStringToDataSet(requestData);
                if (dReq.Tables[0].Rows.Count > 0)
                {
                    DataTable dtRequest = dReq.Tables[0];

                    // Only column presence is checked here; the values are converted after
                    // authentication, so type errors surface as error responses at that later
                    // point.
                    if (!dtRequest.Columns.Contains("TerritoryBreakupId")) { throw new Exception("TerritoryBreakupId Missing"); }
                    if (!dtRequest.Columns.Contains("EmployeeId")) { throw new Exception("EmployeeId Missing"); }
                    if (!dtRequest.Columns.Contains("SessionID")) { throw new Exception("SessionId Missing"); }
                    if (!dtRequest.Columns.Contains("TerritoryTypeId")) { throw new Exception("TerritoryTypeId Missing"); }
                    if (!dtRequest.Columns.Contains("TerritoryBreakUpName")) { throw new Exception("TerritoryBreakUpName Missing"); }
                    if (!dtRequest.Columns.Contains("IsHillstation")) { throw new Exception("IsHillstation Missing"); }
                    string EmployeeId = Convert.ToString(dtRequest.Rows[0]["EmployeeId"]);
                    string SessionId = Convert.ToString(dtRequest.Rows[0]["SessionId"]);
                    List<SqlParameter> param = new List<SqlParameter>();

                    param = SqlHelper.Set_SQL_Parameters(new string[] { "@EmployeeId" }, new object[] { EmployeeId });
                    object EmployeeId_Pwd = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", param.ToArray());

                    if (EmployeeId_Pwd != null)
                    {
                        string[] Pwd_N_DB = Convert.ToString(EmployeeId_Pwd).Split('|');
                        if (Helper.Generate_N_Validate_Session(Pwd_N_DB[0], Pwd_N_DB[1]) == SessionId)
                        {
                            // Convert.ToBoolean on a string accepts only "True" or "False"
                            // (case-insensitive), while numbers count as true when nonzero; any
                            // other IsHillstation text throws, as do non-numeric ids.
                            long EmployeeID = Convert.ToInt64(EmployeeId);
                            long TerritoryTypeId = Convert.ToInt64(dtRequest.Rows[0]["TerritoryTypeId"]);
                            long TerritoryBreakupId = Convert.ToInt64(dtRequest.Rows[0]["TerritoryBreakupId"]);
                            string TerritoryBreakUpName = Convert.ToString(dtRequest.Rows[0]["TerritoryBreakUpName"]);
                            bool IsHillstation = Convert.ToBoolean(dtRequest.Rows[0]["IsHillstation"]);

                            // The duplicate count is computed even for existing ids and then
                            // discarded for them. Example: "North" already exists for this
                            // employee and type, so the count is 1; with id 0 the request fails
                            // with "already exists", but with id 42 Duplicate is reset to 0 and
                            // the save goes ahead.
                            int Duplicate = TerritoryBreakup_CheckDuplicate_v2(TerritoryBreakUpName, EmployeeID, TerritoryTypeId);

                            if (TerritoryBreakupId > 0)
                            {
                                Duplicate = 0;
                            }

                            if (Duplicate <= 0)
                            {
                                param = SqlHelper.Set_SQL_Parameters(new string[] { "@TerritoryBreakupId", "@TerritoryTypeId", "@TerritoryBreakUpName", "@IsHillstation", "@EmployeeId" }, new object[] { TerritoryBreakupId, TerritoryTypeId, TerritoryBreakUpName, IsHillstation, EmployeeID });
                                // The returned scalar replaces the request's id; only a value
                                // above 0 counts as success. A null scalar converts to 0 and is
                                // reported as "not created".
                                TerritoryBreakupId = Convert.ToInt64(SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Territory_BreakUp_Save", param.ToArray()));

                                // The parent lookup and notification run before the returned id is
                                // checked, so they happen even when the save reports 0. If either
                                // throws, the caller gets an error although the save already ran.
                                long ParentId = Helper.getParentEmployeeId(EmployeeID, connString);
                                Add_Notification_Details(EmployeeID, "Area Type Created", "has Created/Updated Area Type.", ParentId);

                                if (TerritoryBreakupId > 0)
                                {
                                    row = new Dictionary<string, object>();
                                    row.Add("Status", "success");
                                    row.Add("StatusMsg", "Territory Breakup successfully created. Kindly wait for approval");
                                    rows.Add(row);
                                    jsonString = serializer.Serialize(rows);
                                }
                                else
                                {
                                    row = new Dictionary<string, object>();
                                    // This status is capitalised "Error", while the catch block
                                    // writes "error"; clients comparing status text must handle
                                    // both.
                                    row.Add("Status", "Error");
                                    row.Add("StatusMsg", "Territory Breakup not created.");
                                    rows.Add(row);
                                    jsonString = serializer.Serialize(rows);
                                }
                            }
                            else
                            {
                                // Reached only for new records (id 0 or below) when the duplicate
                                // count is above zero.
                                throw new Exception("Territory Breakup Detail already exists");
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
                jsonString = serializer.Serialize(rows);
            }
            return jsonString;
        }
        /// <summary>
        /// Deletes a territory breakup after the standard session check. The procedure's scalar
        /// decides the outcome: above 0 means success, and anything else, including null, gives
        /// Status "Error".
        /// </summary>
        public string Offline_Territory_Breakup_Master_Delete(string requestData)
        {
            string jsonString = "";
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            List<Dictionary<string, object>> rows = new List<Dictionary<string, object>>();
            Dictionary<string, object> row;
            try
            {
                DataSet dReq = Helper.convertJsonStringToDataSet(requestData);
                if (dReq.Tables[0].Rows.Count > 0)
                {
                    DataTable dtRequest = dReq.Tables[0];

                    if (!dtRequest.Columns.Contains("TerritoryBreakupId")) { throw new Exception("TerritoryBreakupId Missing"); }
                    if (!dtRequest.Columns.Contains("EmployeeId")) { throw new Exception("EmployeeId Missing"); }
                    if (!dtRequest.Columns.Contains("SessionID")) { throw new Exception("SessionId Missing"); }
                    // DeviceId must be present, but its value is not used.
                    if (!dtRequest.Columns.Contains("DeviceId")) { throw new Exception("DeviceId Missing"); }
                    string EmployeeId = Convert.ToString(dtRequest.Rows[0]["EmployeeId"]);
                    string SessionId = Convert.ToString(dtRequest.Rows[0]["SessionId"]);
                    List<SqlParameter> param = new List<SqlParameter>();

                    param = SqlHelper.Set_SQL_Parameters(new string[] { "@EmployeeId" }, new object[] { EmployeeId });
                    object EmployeeId_Pwd = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", param.ToArray());

                    if (EmployeeId_Pwd != null)
                    {
                        string[] Pwd_N_DB = Convert.ToString(EmployeeId_Pwd).Split('|');
                        if (Helper.Generate_N_Validate_Session(Pwd_N_DB[0], Pwd_N_DB[1]) == SessionId)
                        {
                            long EmployeeID = Convert.ToInt64(EmployeeId);
                            long TerritoryBreakupId = Convert.ToInt64(dtRequest.Rows[0]["TerritoryBreakupId"]);

                            param = SqlHelper.Set_SQL_Parameters(new string[] { "@TerritoryBreakupId", "@EmployeeId" }, new object[] { TerritoryBreakupId, EmployeeID });
                            // The returned scalar overwrites the request's id and is used only as
                            // a success flag.
                            TerritoryBreakupId = Convert.ToInt64(SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "TerritoryBreakUp_Delete", param.ToArray()));

                            if (TerritoryBreakupId > 0)
                            {
                                row = new Dictionary<string, object>();
                                row.Add("Status", "success");
                                row.Add("StatusMsg", "Territory Breakup successfully Deleted");
                                rows.Add(row);
                                jsonString = serializer.Serialize(rows);
                            }
                            else
                            {
                                row = new Dictionary<string, object>();
                                row.Add("Status", "Error");
                                row.Add("StatusMsg", "Territory Breakup not Deleted.");
                                rows.Add(row);
                                jsonString = serializer.Serialize(rows);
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
                jsonString = serializer.Serialize(rows);
            }
            return jsonString;
        }
        /// <summary>
        /// Sends a reviewer's decision on a territory breakup to the approval procedure, along with
        /// every breakup field plus BMEmployeeId and IsApproved. It reports "successfully
        /// Approved." whenever the procedure call does not throw, since its returned value is not
        /// checked.
        /// </summary>
        public string Offline_Territory_Breakup_Master_Update(string requestData)
        {
            string jsonString = "";
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            List<Dictionary<string, object>> rows = new List<Dictionary<string, object>>();
            Dictionary<string, object> row;
            try
            {
                DataSet dReq = Helper.convertJsonStringToDataSet(requestData);
                if (dReq.Tables[0].Rows.Count > 0)
                {
                    DataTable dtRequest = dReq.Tables[0];

                    if (!dtRequest.Columns.Contains("TerritoryBreakupId")) { throw new Exception("TerritoryBreakupId Missing"); }
                    if (!dtRequest.Columns.Contains("EmployeeId")) { throw new Exception("EmployeeId Missing"); }
                    if (!dtRequest.Columns.Contains("SessionID")) { throw new Exception("SessionId Missing"); }
                    if (!dtRequest.Columns.Contains("TerritoryTypeId")) { throw new Exception("TerritoryTypeId Missing"); }
                    if (!dtRequest.Columns.Contains("TerritoryBreakUpName")) { throw new Exception("TerritoryBreakUpName Missing"); }
                    if (!dtRequest.Columns.Contains("IsHillstation")) { throw new Exception("IsHillstation Missing"); }
                    // All eight columns must be present, even though the same endpoint name could
                    // suggest a plain edit.
                    if (!dtRequest.Columns.Contains("BMEmployeeId")) { throw new Exception("BMEmployeeId Missing"); }
                    if (!dtRequest.Columns.Contains("IsApproved")) { throw new Exception("IsApproved Missing"); }
                    string EmployeeId = Convert.ToString(dtRequest.Rows[0]["EmployeeId"]);
                    string SessionId = Convert.ToString(dtRequest.Rows[0]["SessionId"]);
                    List<SqlParameter> param = new List<SqlParameter>();

                    param = SqlHelper.Set_SQL_Parameters(new string[] { "@EmployeeId" }, new object[] { EmployeeId });
                    object EmployeeId_Pwd = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", param.ToArray());

                    if (EmployeeId_Pwd != null)
                    {
                        string[] Pwd_N_DB = Convert.ToString(EmployeeId_Pwd).Split('|');
                        if (Helper.Generate_N_Validate_Session(Pwd_N_DB[0], Pwd_N_DB[1]) == SessionId)
                        {
                            long EmployeeID = Convert.ToInt64(EmployeeId);
                            long TerritoryTypeId = Convert.ToInt64(dtRequest.Rows[0]["TerritoryTypeId"]);
                            long TerritoryBreakupId = Convert.ToInt64(dtRequest.Rows[0]["TerritoryBreakupId"]);
                            string TerritoryBreakUpName = Convert.ToString(dtRequest.Rows[0]["TerritoryBreakUpName"]);
                            bool IsHillstation = Convert.ToBoolean(dtRequest.Rows[0]["IsHillstation"]);
                            // BMEmployeeId goes through Convert.ToInt32 before being widened to
                            // long, so an id beyond the int range throws OverflowException and
                            // returns an error.
                            long BMEmployeeId = Convert.ToInt32(dtRequest.Rows[0]["BMEmployeeId"]);
                            // IsApproved is passed through as any int; no range is enforced here,
                            // so the procedure decides what each value means.
                            int IsApproved = Convert.ToInt32(dtRequest.Rows[0]["IsApproved"]);

                            param = SqlHelper.Set_SQL_Parameters(new string[] { "@TerritoryBreakupId", "@TerritoryTypeId", "@TerritoryBreakUpName", "@IsHillstation", "@EmployeeId", "@BMEmployeeId", "@IsApproved" }, new object[] { TerritoryBreakupId, TerritoryTypeId, TerritoryBreakUpName, IsHillstation, EmployeeID, BMEmployeeId, IsApproved });
                            // The assignment keeps the scalar, but nothing reads it afterwards;
                            // only an exception changes the response.
                            TerritoryBreakupId = Convert.ToInt64(SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Territory_BreakUp_Approve_By_RM", param.ToArray()));

                            row = new Dictionary<string, object>();
                            row.Add("Status", "success");
                            row.Add("StatusMsg", "successfully Approved.");
                            rows.Add(row);
                            jsonString = serializer.Serialize(rows);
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
                jsonString = serializer.Serialize(rows);
            }

            return jsonString;
        }
        /// <summary>
        /// Asks the duplicate-check procedure how many breakups match name, employee and territory
        /// type. Convert.ToInt16 turns a null scalar into 0 and throws OverflowException for a
        /// count above 32767. The save endpoint treats any result above 0 as a duplicate for new
        /// records.
        /// </summary>
        public int TerritoryBreakup_CheckDuplicate_v2(string TerritoryBreakUpName, long EmployeeId, long TerritoryTypeId)
        {
            List<SqlParameter> param = new List<SqlParameter>();

            param = SqlHelper.Set_SQL_Parameters(new string[] { "@TerritoryBreakUpName", "@EmployeeId", "@TerritoryTypeId" }, new object[] { TerritoryBreakUpName, EmployeeId, TerritoryTypeId });
            return Convert.ToInt16(SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "TerritoryBreakUp_CheckDuplicate", param.ToArray()));
        }
    }
}
