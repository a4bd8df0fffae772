/*
 * Four service methods take a JSON request, turn it into a DataSet with
 * Helper.convertJsonStringToDataSet and read their inputs from the first row of its first table.
 * Each one checks that the required columns are present. It then authenticates the caller: it
 * loads a stored value for the EmployeeId, splits it on '|', and compares the string
 * Helper.Generate_N_Validate_Session returns for the first two parts with the SessionID sent. Only
 * after that does it run the stored procedures that produce data rows. On success the rows are
 * serialized as a one-element JSON array holding responseData and Status "success". Any exception
 * is caught and returned as a one-element array with Status "error" and the message in StatusMsg.
 * The methods share only connString and the helper classes, so calls can come in any order.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Web.Configuration;
using System.Web.Script.Serialization;

namespace SynoLia
{
    public partial class Service1 : IService1
    {
        /// <summary>
        /// Returns candidate pairs of territory breakups that start at the requested
        /// TerritoryBreakUpId. Each pair combines the requested breakup with one breakup row from
        /// TerritoryBreakup_Get_By_Parent, for example a name "A↔B" with an id "15|22". A pair is
        /// skipped when doesTerritoryBreakUpRouteExists_4_Filter reports that it already exists.
        /// </summary>
        public string Offline_Territory_Marketwise_Get_Filter_By_Parent(String requestData)
        {
            string response = "";

            JavaScriptSerializer jsSerializer = new JavaScriptSerializer();

            // On success this list holds the data rows and is nested under responseData inside
            // getSaveResponseData. On failure the catch block adds the single error object to it
            // and serializes it directly.
            List<Dictionary<string, object>> getResponseData = new List<Dictionary<string, object>>();
            Dictionary<string, object> lResultObject;
            List<Dictionary<string, object>> getSaveResponseData = new List<Dictionary<string, object>>();

            try
            {
                // If the converted DataSet has no tables, ds.Tables[0] throws. The catch block
                // then reports that exception as an error response.
                DataSet ds = Helper.convertJsonStringToDataSet(requestData);
                if (ds.Tables[0].Rows.Count > 0)
                {
                    DataTable _dt = ds.Tables[0];

                    #region Validation
                    // These checks test only that the columns exist, so an empty value still
                    // passes. DeviceID must be present, but its value is never read in this
                    // method.
                    if (!_dt.Columns.Contains("EmployeeId"))
                    {
                        throw new Exception("EmployeeId Missing");
                    }
                    // The check uses "SessionID" while the read below uses "SessionId". DataTable
                    // column lookup falls back to a case-insensitive match, so both names reach
                    // the same column.
                    if (!_dt.Columns.Contains("SessionID"))
                    {
                        throw new Exception("SessionId Missing");
                    }
                    if (!_dt.Columns.Contains("DeviceID"))
                    {
                        throw new Exception("DeviceID Missing");
                    }

                    if (!_dt.Columns.Contains("TerritoryBreakUpId"))
                    {
                        throw new Exception("TerritoryBreakUpId Missing");
                    }
                    #endregion
                    string employeeId = Convert.ToString(_dt.Rows[0]["EmployeeId"]);
                    string sessionId = Convert.ToString(_dt.Rows[0]["SessionId"]);
                    // An empty or null TerritoryBreakUpId becomes 0. A non-numeric value makes
                    // Convert.ToInt64 throw, which is returned as an error response.
                    long territoryBreakupId = string.IsNullOrEmpty(Convert.ToString(_dt.Rows[0]["TerritoryBreakUpId"])) ? 0 : Convert.ToInt64(_dt.Rows[0]["TerritoryBreakUpId"]);

                    #region Token Validation

                    // _parm and values are parallel arrays: each parameter name sits at the same
                    // index as its value.
                    string[] _parm = { "@EmployeeId" };
                    object[] values = { employeeId };

                    List<SqlParameter> sqlParams = new List<SqlParameter>();
                    sqlParams = SqlHelper.Set_SQL_Parameters(_parm, values);
                    // ExecuteScalar returns the first column of the first row. The null check
                    // below catches the case where the employee has no matching row.
                    object Result = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", sqlParams.ToArray());

                    if (Result != null)
                    {
                        // The stored value must have at least two '|'-separated parts. With fewer
                        // parts, _arr[1] throws and the caller gets an error response instead of a
                        // session failure.
                        string[] _arr = Convert.ToString(Result).Split('|');
                        string sessionCheck = Helper.Generate_N_Validate_Session(_arr[0], _arr[1]);
                        // This is an ordinal, case-sensitive string comparison, so the session
                        // string must match the generated value exactly.
                        if (sessionCheck == sessionId)
                        {
                            #region Code
                            string[] _parm1 = { "@TerritoryBreakupId", "@EmployeeId" };
                            // The procedure is called with TerritoryBreakupId 0, not the requested
                            // id. The requested id is used only afterward, to find its own row
                            // within this result.
                            object[] values1 = { 0, Convert.ToInt64(employeeId) };

                            sqlParams = new List<SqlParameter>();
                            sqlParams = SqlHelper.Set_SQL_Parameters(_parm1, values1);
                            DataSet dS_TerritoryMarketDetail = SqlHelper.ExecuteDataset(connString, CommandType.StoredProcedure, "TerritoryBreakup_Get_By_Parent", sqlParams.ToArray());
                            if (dS_TerritoryMarketDetail.Tables.Count > 0 && dS_TerritoryMarketDetail.Tables[0].Rows.Count > 0) {
                                // The filter expression quotes the id, so a request for 15 becomes
                                // TerritoryBreakupId='15'. The DataTable compares that text with
                                // the column value.
                                DataRow[] dataRows = dS_TerritoryMarketDetail.Tables[0].Select("TerritoryBreakupId='" + territoryBreakupId.ToString() + "'");
                              
                                // If the requested id is not among the returned rows, no pairs are
                                // built. The response is still "success", with an empty
                                // responseData list.
                                if (dataRows.Count() > 0)
                                {
                                    // Every returned row is visited, including the requested
                                    // breakup's own row. A pair such as "15|15" therefore appears
                                    // unless the existence check rejects it.
                                    foreach (DataRow _dr in dS_TerritoryMarketDetail.Tables[0].Rows)
                                    {
                                        if (!doesTerritoryBreakUpRouteExists_4_Filter(Convert.ToInt64(employeeId), territoryBreakupId, Convert.ToInt64(_dr["TerritoryBreakupId"].ToString())))
                                        {
                                            lResultObject = new Dictionary<string, object>();
                                            // The requested breakup's name always comes first,
                                            // followed by the current row's name, joined by the ↔
                                            // character.
                                            lResultObject.Add("TerritoryBreakupName", Convert.ToString(dataRows[0]["TerritoryBreakupName"]) + "↔" + _dr["TerritoryBreakupName"].ToString());
                                            // The composite id keeps the same order as the name:
                                            // requested id, then the current row's id, separated
                                            // by '|'.
                                            lResultObject.Add("TerritoryBreakupId", territoryBreakupId.ToString() + "|" + _dr["TerritoryBreakupId"].ToString());
                                            getResponseData.Add(lResultObject);
                                        }
                                    }
                                }
                                Dictionary<string, object> _result = new Dictionary<string, object>();
                                _result.Add("responseData", getResponseData);
                                _result.Add("Status", "success");
                                getSaveResponseData.Add(_result);

                                response = jsSerializer.Serialize(getSaveResponseData);
                                response = response.Replace(@"\u0026", "&").Replace(@"\u003c", "<").Replace(@"\u003e", ">");
                            }
                            else
                            {
                                // This is raised only when the procedure returns no table or an
                                // empty first table, not when the requested id is simply missing
                                // from the rows.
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
                    #endregion
                }
                else
                {
                    // When the first table has no rows, the whole request text becomes the error
                    // message sent back in StatusMsg.
                    throw new Exception(requestData);
                }
            }
            catch (Exception ex)
            {
                // The error shape differs from success: a bare array with one object holding
                // Status and StatusMsg, with no responseData wrapper.
                lResultObject = new Dictionary<string, object>();
                lResultObject.Add("Status", "error");
                lResultObject.Add("StatusMsg", ex.Message.ToString());

                getResponseData.Add(lResultObject);
                response = jsSerializer.Serialize(getResponseData);
            }
            // This replacement runs on the string from either path, success or error.
            return response.Replace("u0026", "&");
        }
        /// <summary>
        /// Searches business partners for one or more BM employee ids. The data source depends on
        /// TourPlanType and CustomerTypeId. When TourPlanDate is given, the method also collects
        /// the partners already saved on each BM's tour plan for that date. Those saved rows appear
        /// under BusinessParterSavedList only when at least one was found.
        /// </summary>
        public string TourPlan_Search_BusinessPartner_4_RMZM(String requestData)
        {
            string response = "";

            JavaScriptSerializer jsSerializer = new JavaScriptSerializer();

            List<Dictionary<string, object>> getResponseData = new List<Dictionary<string, object>>();
            Dictionary<string, object> lResultObject;
            List<Dictionary<string, object>> getSaveResponseData = new List<Dictionary<string, object>>();

            // Saved-plan rows gathered from every BM id are added here. They are attached to the
            // result only if there is at least one row and the main search itself returned rows.
            List<Dictionary<string, object>> savedRecordsResponse = new List<Dictionary<string, object>>();
            Dictionary<string, object> savedRecords;

            try
            {
                DataSet ds = Helper.convertJsonStringToDataSet(requestData);
                if (ds.Tables[0].Rows.Count > 0)
                {
                    DataTable _dt = ds.Tables[0];

                    #region Validation
                    if (!_dt.Columns.Contains("EmployeeId"))
                    {
                        throw new Exception("EmployeeId Missing");
                    }
                    if (!_dt.Columns.Contains("SessionID"))
                    {
                        throw new Exception("SessionId Missing");
                    }
                    if (!_dt.Columns.Contains("DeviceID"))
                    {
                        throw new Exception("DeviceID Missing");
                    }
                    if (!_dt.Columns.Contains("CustomerTypeId"))
                    {
                        throw new Exception("CustomerTypeId Missing");
                    }
                    if (!_dt.Columns.Contains("DayOfWeek"))
                    {
                        throw new Exception("DayOfWeek Missing");
                    }
                    if (!_dt.Columns.Contains("TourPlanType"))
                    {
                        throw new Exception("TourPlanType Missing");
                    }
                    // These columns must be present even when not applicable. An empty
                    // TerritoryMarketDetailId later becomes 0, and an empty BMEmployeeIds becomes
                    // "0".
                    if (!_dt.Columns.Contains("TerritoryMarketDetailId"))
                    {
                        throw new Exception("TerritoryMarketDetailId Missing. Pass 0 if not applicable");
                    }
                    if (!_dt.Columns.Contains("BMEmployeeIds"))
                    {
                        throw new Exception("BMEmployeeIds Missing. Pass 0 if not applicable");
                    }
                    if (!_dt.Columns.Contains("TourPlanDate"))
                    {
                        throw new Exception("TourPlanDate Missing");
                    }
                    // AreaName is optional, and an absent column yields an empty string. Its value
                    // is used only by the TourPlanType 3 search.
                    string areaName = (_dt.Columns.Contains("AreaName")) ? Convert.ToString(_dt.Rows[0]["AreaName"]) : "";
                    // Each comma-separated area is wrapped in single quotes, so "North,East"
                    // becomes "'North','East'". Empty text stays empty.
                    areaName = string.IsNullOrEmpty(areaName) ? "" : string.Join(",",areaName.Split(',').Select(x=> string.Format("'{0}'", x)).ToList());
                    #endregion
                    string employeeId = Convert.ToString(_dt.Rows[0]["EmployeeId"]);
                    string sessionId = Convert.ToString(_dt.Rows[0]["SessionId"]);
                    // Convert.ToInt16 throws on non-numeric text or on values outside the short
                    // range. Either case produces an error response.
                    int customerTypeId = (Convert.ToString(_dt.Rows[0]["CustomerTypeId"]) == "") ? 0 : Convert.ToInt16(_dt.Rows[0]["CustomerTypeId"]);
                    string bestDayToVisit = Convert.ToString(_dt.Rows[0]["DayOfWeek"]);
                    string tourPlanDate = Convert.ToString(_dt.Rows[0]["TourPlanDate"]);

                    // An empty TourPlanType becomes 0, which selects one of the two type-0 search
                    // branches below.
                    int tourPlanType = (string.IsNullOrEmpty(Convert.ToString(_dt.Rows[0]["TourPlanType"]))) ? 0 : Convert.ToInt16(_dt.Rows[0]["TourPlanType"]);
                    long territoryMarketDetailId = string.IsNullOrEmpty(Convert.ToString(_dt.Rows[0]["TerritoryMarketDetailId"])) ? 0 : Convert.ToInt64(_dt.Rows[0]["TerritoryMarketDetailId"]);
                    // A comma-separated list of BM employee ids is expected. An empty value falls
                    // back to the single id "0".
                    string bmEmployeeIds = string.IsNullOrEmpty(Convert.ToString(_dt.Rows[0]["BMEmployeeIds"])) ? "0" : (Convert.ToString(_dt.Rows[0]["BMEmployeeIds"]));

                    #region Token Validation

                    string[] _parm = { "@EmployeeId" };
                    object[] values = { employeeId };

                    List<SqlParameter> sqlParams = new List<SqlParameter>();
                    sqlParams = SqlHelper.Set_SQL_Parameters(_parm, values);
                    object Result = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", sqlParams.ToArray());

                    if (Result != null)
                    {
                        string[] _arr = Convert.ToString(Result).Split('|');
                        string sessionCheck = Helper.Generate_N_Validate_Session(_arr[0], _arr[1]);
                        if (sessionCheck == sessionId)
                        {
                            #region Code
                            // The unquoted ids are kept here for the per-BM saved-plan lookup,
                            // which converts each one to a number. The string itself is then
                            // quoted, so "5,7" becomes "'5','7'" for the search procedures.
                            string[] _bmEmployeeIds = bmEmployeeIds.Split(',');
                            bmEmployeeIds =string.Join(",", bmEmployeeIds.Split(',').Select(x => string.Format("'{0}'", x)).ToList());

                            DataSet dsTourPlan = new DataSet();
                            // The branches are chosen as follows. A Stockist customer type with
                            // type 0 loads stockists. Any other type 0 request runs the partner
                            // search. Type 2 loads the members of a patch or beat. Type 3 searches
                            // by area. Any other TourPlanType leaves dsTourPlan empty, which ends
                            // in "No Records Found."
                            if (customerTypeId == (int)PartyType.Stockist && tourPlanType == 0)
                            {
                                // This overload receives the quoted id list as its only argument
                                // value.
                                dsTourPlan = SqlHelper.ExecuteDataset(connString, "StockistMaster_Get_4_App_by_RMZM", bmEmployeeIds);
                            }
                            else if (tourPlanType == 0)
                            {
                                string[] _parm1 = { "@EmployeeId", "@CustomerType", "@BestDaytoVisit", "@AreaName" };
                                // AreaName is always sent as an empty string in this branch, even
                                // when the request supplied one.
                                object[] values1 = { bmEmployeeIds, customerTypeId, bestDayToVisit, "" };
                                sqlParams = new List<SqlParameter>();
                                sqlParams = SqlHelper.Set_SQL_Parameters(_parm1, values1);
                                dsTourPlan = SqlHelper.ExecuteDataset(connString, CommandType.StoredProcedure, "TourPlan_Search_BusinessPartner_4_RMZM", sqlParams.ToArray());
                            }
                            else if (tourPlanType == 2)
                            {
                                // Type 2 needs a positive TerritoryMarketDetailId. Zero, including
                                // the value an empty input becomes, is rejected with the
                                // Patch/Beat message.
                                if (territoryMarketDetailId > 0)
                                {
                                    dsTourPlan = SqlHelper.ExecuteDataset(connString, "TerritoryMarketBusinessPartner_Get", territoryMarketDetailId);
                                }
                                else {
                                    throw new Exception("Invalid Patch/Beat. Please select appropriate Patch/Beat");
                                }
                            }
                            else if (tourPlanType == 3)
                            {
                                // Type 3 is the only branch that uses the quoted areaName list.
                                dsTourPlan = SqlHelper.ExecuteDataset(connString, "TourPlan_Search_BusinessPartner_By_Area_By_Parent", bmEmployeeIds, areaName);
                            }
                            if (dsTourPlan.Tables.Count > 0 && dsTourPlan.Tables[0].Rows.Count > 0)
                            {
                                // The mapping branches mirror the source branches above, so each
                                // one reads the columns that its own procedure returns.
                                if (customerTypeId == (int)PartyType.Stockist && tourPlanType == 0)
                                {
                                    foreach (DataRow _dr in dsTourPlan.Tables[0].Rows)
                                    {
                                        lResultObject = new Dictionary<string, object>();
                                        // Stockist columns are mapped onto the same keys used for
                                        // business partners. CustomerTypeId is fixed to "2", and
                                        // BusinessName carries StockistCode.
                                        lResultObject.Add("BusinessPartnerId", _dr["StockistId"]);
                                        lResultObject.Add("FirstName", _dr["StockistName"]);
                                        lResultObject.Add("LastName", "");
                                        lResultObject.Add("CustomerTypeId", "2");
                                        lResultObject.Add("BusinessName", _dr["StockistCode"]);
                                        // A null AreaName falls back to StateName, and a null BMId
                                        // is sent as "0". The other branches below apply the same
                                        // fallbacks.
                                        lResultObject.Add("AreaName", _dr["AreaName"] == DBNull.Value ? _dr["StateName"] : _dr["AreaName"]);
                                        lResultObject.Add("EmployeeId", _dr["BMId"] == DBNull.Value ? "0" : _dr["BMId"]);
                                        getResponseData.Add(lResultObject);
                                    }
                                }
                                else if (tourPlanType == 0)
                                {
                                    foreach (DataRow _dr in dsTourPlan.Tables[0].Rows)
                                    {
                                        lResultObject = new Dictionary<string, object>();
                                        lResultObject.Add("BusinessPartnerId", _dr["BusinessPartnerId"]);
                                        lResultObject.Add("FirstName", _dr["FirstName"]);
                                        lResultObject.Add("LastName", _dr["LastName"]);
                                        lResultObject.Add("BusinessName", _dr["BusinessName"]);
                                        lResultObject.Add("CustomerTypeId", _dr["CustomerTypeId"]);

                                        lResultObject.Add("AreaName", _dr["AreaName"] == DBNull.Value ? _dr["StateName"] : _dr["AreaName"]);

                                        lResultObject.Add("EmployeeId", _dr["BMId"] == DBNull.Value ? "0" : _dr["BMId"]);
                                        getResponseData.Add(lResultObject);
                                    }
                                }
                                else if (tourPlanType == 2)
                                {
                                    // DefaultView.ToTable copies the rows in BusinessName order,
                                    // so type 2 results come back sorted by business name.
                                    dsTourPlan.Tables[0].DefaultView.Sort = "BusinessName ASC";
                                    foreach (DataRow _dr in dsTourPlan.Tables[0].DefaultView.ToTable().Rows)
                                    {
                                        // Only rows with IsApproved equal to 1 are returned. A
                                        // null IsApproved makes Convert.ToInt16 throw, which turns
                                        // the whole response into an error.
                                        if (Convert.ToInt16(_dr["IsApproved"]) == 1)
                                        {
                                            lResultObject = new Dictionary<string, object>();
                                            lResultObject.Add("BusinessPartnerId", _dr["BusinessPartnerId"]);
                                            lResultObject.Add("FirstName", _dr["FirstName"]);
                                            lResultObject.Add("LastName", _dr["LastName"]);
                                            lResultObject.Add("BusinessName", _dr["BusinessName"]);
                                            lResultObject.Add("CustomerTypeId", _dr["CustomerTypeId"]);

                                            lResultObject.Add("AreaName", _dr["AreaName"] == DBNull.Value ? _dr["StateName"] : _dr["AreaName"]);
                                            lResultObject.Add("EmployeeId", _dr["BMId"] == DBNull.Value ? "0" : _dr["BMId"]);
                                            getResponseData.Add(lResultObject);
                                        }
                                    }
                                }
                                else if (tourPlanType == 3)
                                {
                                    foreach (DataRow _dr in dsTourPlan.Tables[0].Rows)
                                    {
                                        lResultObject = new Dictionary<string, object>();
                                        lResultObject.Add("BusinessPartnerId", _dr["BusinessPartnerId"]);
                                        lResultObject.Add("FirstName", _dr["FirstName"]);
                                        lResultObject.Add("LastName", _dr["LastName"]);
                                        lResultObject.Add("BusinessName", _dr["BusinessName"]);
                                        lResultObject.Add("CustomerTypeId", _dr["CustomerTypeId"]);

                                        lResultObject.Add("AreaName", _dr["AreaName"] == DBNull.Value ? _dr["StateName"] : _dr["AreaName"]);
                                        lResultObject.Add("EmployeeId", _dr["BMId"] == DBNull.Value ? "0" : _dr["BMId"]);
                                        getResponseData.Add(lResultObject);
                                    }
                                }
                                // An empty TourPlanDate skips the saved-plan lookup entirely. A
                                // non-empty one must match the pattern two-digit day, two-digit
                                // month and four-digit year, separated by slashes, or ParseExact
                                // throws.
                                if (tourPlanDate.Length > 0)
                                {
                                    DateTime _tourPlanDate = DateTime.ParseExact(tourPlanDate, "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture);
                                    // Each raw id from BMEmployeeIds is handled on its own. Int64
                                    // parsing accepts surrounding spaces but throws on any
                                    // non-numeric part, which fails the whole request.
                                    for (int i = 0; i < _bmEmployeeIds.Length; i++)
                                    {
                                        object savedTourPlanId = SqlHelper.ExecuteScalar(connString, "TourPlan_Get_TourPlanId_By_TourPlanDate", Convert.ToInt64(_bmEmployeeIds[i]), _tourPlanDate);
                                        // Null or zero means that this BM has no tour plan saved
                                        // for the date, so the loop moves on to the next id.
                                        if (savedTourPlanId != null && Convert.ToInt64(savedTourPlanId) > 0)
                                        {
                                            DataSet dsBusIinfo = SqlHelper.ExecuteDataset(connString, "TourPlan_Detail_Get_by_TourPlanId_4_APP_4_Edit_BM", Convert.ToInt64(savedTourPlanId), Convert.ToInt64(_bmEmployeeIds[i]));
                                            if (dsBusIinfo.Tables.Count > 0 && dsBusIinfo.Tables[0].Rows.Count > 0)
                                            {
                                                foreach (DataRow _dr in dsBusIinfo.Tables[0].Rows)
                                                {
                                                    savedRecords = new Dictionary<string, object>();
                                                    // DBNull values are written as empty strings, so the
                                                    // JSON carries "" instead of null. AreaName instead
                                                    // falls back to StateName.
                                                    savedRecords.Add("BusinessPartnerId", _dr["BusinessPartnerId"] == DBNull.Value ? "" : _dr["BusinessPartnerId"]);
                                                    savedRecords.Add("FirstName", _dr["FirstName"] == DBNull.Value ? "" : _dr["FirstName"]);
                                                    savedRecords.Add("LastName", _dr["LastName"] == DBNull.Value ? "" : _dr["LastName"]);
                                                    savedRecords.Add("BusinessName", _dr["BusinessName"] == DBNull.Value ? "" : _dr["BusinessName"]);
                                                    savedRecords.Add("CustomerTypeId", _dr["CustomerTypeId"] == DBNull.Value ? "" : _dr["CustomerTypeId"]);
                                                    savedRecords.Add("AreaName", _dr["AreaName"] == DBNull.Value ? _dr["StateName"] : _dr["AreaName"]);
                                                    savedRecords.Add("TourPlanId", savedTourPlanId.ToString());
                                                    savedRecords.Add("TourPlanDetailId", _dr["TourPlanDetailId"]);
                                                    // EmployeeId comes from the request's id list rather
                                                    // than from a column, which tags each saved row with
                                                    // the BM it was loaded for.
                                                    savedRecords.Add("EmployeeId", Convert.ToString(_bmEmployeeIds[i]));
                                                    savedRecordsResponse.Add(savedRecords);
                                                }
                                            }
                                        }
                                    }
                                }
                                // This list can be empty even though dsTourPlan had rows, for
                                // example when every type 2 row is unapproved. In that case the
                                // saved-plan rows are discarded and an error is returned.
                                if (getResponseData.Count > 0)
                                {
                                    Dictionary<string, object> _result = new Dictionary<string, object>();
                                    _result.Add("responseData", getResponseData);
                                    if (savedRecordsResponse.Count > 0)
                                    {
                                        _result.Add("BusinessParterSavedList", savedRecordsResponse);
                                    }
                                    _result.Add("Status", "success");
                                    getSaveResponseData.Add(_result);
                                }
                                else
                                {
                                    throw new Exception("No Record Found.");
                                }
                                response = jsSerializer.Serialize(getSaveResponseData);
                                // Unlike the territory method, only & is restored here. < and >
                                // stay escaped on this path.
                                response = response.Replace(@"\u0026", "&");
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
                        // The session-mismatch case uses a different message from this one, where
                        // no login row was found for the employee.
                        throw new Exception("Invalid SessionId or EmployeeId.");
                    }
                    #endregion
                }
                else
                {
                    throw new Exception(requestData);
                }
            }
            catch (Exception ex)
            {
                lResultObject = new Dictionary<string, object>();
                lResultObject.Add("Status", "error");
                lResultObject.Add("StatusMsg", ex.Message.ToString());

                getResponseData.Add(lResultObject);
                response = jsSerializer.Serialize(getResponseData);
            }
            return response.Replace("u0026", "&");
        }
        /// <summary>
        /// Lists the business managers that the procedure returns for the caller, using the parent
        /// employee and headquarters. Every column of each row is copied as a string under its own
        /// column name, so the response shape follows whatever columns the procedure returns.
        /// </summary>
        public string TourPlan_Search_Employee_HeadQuater_Wise(String requestData)
        {
            string response = "";

            JavaScriptSerializer jsSerializer = new JavaScriptSerializer();

            List<Dictionary<string, object>> getResponseData = new List<Dictionary<string, object>>();
            Dictionary<string, object> lResultObject;
            List<Dictionary<string, object>> getSaveResponseData = new List<Dictionary<string, object>>();

            try
            {
                DataSet ds = Helper.convertJsonStringToDataSet(requestData);
                if (ds.Tables[0].Rows.Count > 0)
                {
                    DataTable _dt = ds.Tables[0];

                    #region Validation
                    if (!_dt.Columns.Contains("EmployeeId"))
                    {
                        throw new Exception("EmployeeId Missing");
                    }
                    if (!_dt.Columns.Contains("SessionID"))
                    {
                        throw new Exception("SessionId Missing");
                    }
                    if (!_dt.Columns.Contains("DeviceID"))
                    {
                        throw new Exception("DeviceID Missing");
                    }
                    #endregion
                    // Only EmployeeId and SessionId are read. DeviceID is checked for presence
                    // only.
                    string employeeId = Convert.ToString(_dt.Rows[0]["EmployeeId"]);
                    string sessionId = Convert.ToString(_dt.Rows[0]["SessionId"]);
                    #region Token Validation

                    string[] _parm = { "@EmployeeId" };
                    object[] values = { employeeId };

                    List<SqlParameter> sqlParams = new List<SqlParameter>();
                    sqlParams = SqlHelper.Set_SQL_Parameters(_parm, values);
                    object Result = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", sqlParams.ToArray());

                    if (Result != null)
                    {
                        string[] _arr = Convert.ToString(Result).Split('|');
                        string sessionCheck = Helper.Generate_N_Validate_Session(_arr[0], _arr[1]);
                        if (sessionCheck == sessionId)
                        {
                            #region Code
                            string[] _parm1 = { "@EmployeeId"};
                            // Here the id is passed as the request's text, not converted to a
                            // number as the territory method does.
                            object[] values1 = { employeeId };
                            sqlParams = new List<SqlParameter>();
                            sqlParams = SqlHelper.Set_SQL_Parameters(_parm1, values1);
                            DataSet dsTourPlan = SqlHelper.ExecuteDataset(connString, CommandType.StoredProcedure, "BusinessManager_List_Get_by_Parent_EmployeeId_N_Headquater", sqlParams.ToArray());
                            if (dsTourPlan.Tables.Count > 0 && dsTourPlan.Tables[0].Rows.Count > 0)
                            {
                                foreach (DataRow _dr in dsTourPlan.Tables[0].Rows)
                                {
                                    lResultObject = new Dictionary<string, object>();
                                    // Convert.ToString turns DBNull into an empty string, so null
                                    // database values reach the client as "".
                                    foreach (DataColumn _col in dsTourPlan.Tables[0].Columns)
                                    {
                                        lResultObject.Add(_col.ColumnName, Convert.ToString(_dr[_col]));
                                    }
                                    getResponseData.Add(lResultObject);
                                }
                                Dictionary<string, object> _result = new Dictionary<string, object>();
                                _result.Add("responseData", getResponseData);
                                _result.Add("Status", "success");
                                getSaveResponseData.Add(_result);

                                response = jsSerializer.Serialize(getSaveResponseData);
                                response = response.Replace(@"\u0026", "&");
                            }
                            else
                            {
                                // An empty list is reported as an error rather than as "success"
                                // with an empty responseData.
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
                    #endregion
                }
                else
                {
                    // As in the other methods, a first table with no rows echoes the raw request
                    // text as the error message.
                    throw new Exception(requestData);
                }
            }
            catch (Exception ex)
            {
                lResultObject = new Dictionary<string, object>();
                lResultObject.Add("Status", "error");
                lResultObject.Add("StatusMsg", ex.Message.ToString());

                getResponseData.Add(lResultObject);
                response = jsSerializer.Serialize(getResponseData);
            }
            return response.Replace("u0026", "&");
        }
        /// <summary>
        /// Returns the business-partner area names that the procedure yields for the caller's
        /// parent headquarters. It uses the same authentication steps as the other methods and the
        /// same copy of each column as a string under its column name.
        /// </summary>
        public string offline_BusinessPartnerAreaName_Get_By_ParentHeadQuater(string requestData)
        {
            string response = "";

            JavaScriptSerializer jsSerializer = new JavaScriptSerializer();

            List<Dictionary<string, object>> getResponseData = new List<Dictionary<string, object>>();
            Dictionary<string, object> lResultObject;
            List<Dictionary<string, object>> getSaveResponseData = new List<Dictionary<string, object>>();

            try
            {
                DataSet ds = Helper.convertJsonStringToDataSet(requestData);
                if (ds.Tables[0].Rows.Count > 0)
                {
                    DataTable _dt = ds.Tables[0];

                    #region Validation
                    if (!_dt.Columns.Contains("EmployeeId"))
                    {
                        throw new Exception("EmployeeId Missing");
                    }
                    if (!_dt.Columns.Contains("SessionID"))
                    {
                        throw new Exception("SessionId Missing");
                    }
                    if (!_dt.Columns.Contains("DeviceID"))
                    {
                        throw new Exception("DeviceID Missing");
                    }
                    #endregion
                    string employeeId = Convert.ToString(_dt.Rows[0]["EmployeeId"]);
                    string sessionId = Convert.ToString(_dt.Rows[0]["SessionId"]);
                    #region Token Validation

                    string[] _parm = { "@EmployeeId" };
                    object[] values = { employeeId };

                    List<SqlParameter> sqlParams = new List<SqlParameter>();
                    sqlParams = SqlHelper.Set_SQL_Parameters(_parm, values);
                    object Result = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", sqlParams.ToArray());

                    if (Result != null)
                    {
                        // As in the other methods, the stored login value needs at least two
                        // '|'-separated parts, or indexing throws and an error is returned.
                        string[] _arr = Convert.ToString(Result).Split('|');
                        string sessionCheck = Helper.Generate_N_Validate_Session(_arr[0], _arr[1]);
                        if (sessionCheck == sessionId)
                        {
                            #region Code
                            string[] _parm1 = { "@EmployeeId" };
                            object[] values1 = { employeeId };
                            sqlParams = new List<SqlParameter>();
                            sqlParams = SqlHelper.Set_SQL_Parameters(_parm1, values1);
                            // The procedure receives the employee id as text. All of its result
                            // columns are passed through unchanged, with no renaming or filtering.
                            DataSet dsTourPlan = SqlHelper.ExecuteDataset(connString, CommandType.StoredProcedure, "BusinessPartnerMaster_AreaName_Get_By_Parent_HeadQuater", sqlParams.ToArray());
                            if (dsTourPlan.Tables.Count > 0 && dsTourPlan.Tables[0].Rows.Count > 0)
                            {
                                foreach (DataRow _dr in dsTourPlan.Tables[0].Rows)
                                {
                                    lResultObject = new Dictionary<string, object>();
                                    foreach (DataColumn _col in dsTourPlan.Tables[0].Columns)
                                    {
                                        // Column names become the JSON keys. Column names that
                                        // differ only by case would make Dictionary.Add throw,
                                        // because this dictionary compares keys case-sensitively.
                                        lResultObject.Add(_col.ColumnName, Convert.ToString(_dr[_col]));
                                    }
                                    getResponseData.Add(lResultObject);
                                }
                                Dictionary<string, object> _result = new Dictionary<string, object>();
                                _result.Add("responseData", getResponseData);
                                _result.Add("Status", "success");
                                getSaveResponseData.Add(_result);

                                response = jsSerializer.Serialize(getSaveResponseData);
                                response = response.Replace(@"\u0026", "&");
                            }
                            else
                            {
                                // No rows from the procedure gives an error response, not an empty
                                // success.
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
                        // This branch is reached when the login lookup returns no row, so the
                        // employee id has no stored session data.
                        throw new Exception("Invalid SessionId or EmployeeId.");
                    }
                    #endregion
                }
                else
                {
                    throw new Exception(requestData);
                }
            }
            catch (Exception ex)
            {
                // The error path returns the bare one-object array, the same shape used by the
                // other three methods.
                lResultObject = new Dictionary<string, object>();
                lResultObject.Add("Status", "error");
                lResultObject.Add("StatusMsg", ex.Message.ToString());

                getResponseData.Add(lResultObject);
                response = jsSerializer.Serialize(getResponseData);
            }
            // This final replacement is applied to both success and error output before returning.
            return response.Replace("u0026", "&");
        }
    }
}
