/*
 * Four service endpoints for tour plans and field visits share one flow. Each turns a JSON request
 * string into a DataSet and checks the caller. It does this by rebuilding a session string from
 * the stored login record and comparing it with the SessionId in the first row. It then calls
 * stored procedures to record joined visits or tour plan details. Every outcome, including
 * validation and session failures raised as exceptions, is serialized as a JSON array holding one
 * dictionary with Status and StatusMsg. The methods keep no state of their own and use only
 * connString, SqlHelper and Helper.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Net.Mail;
using System.Runtime.Serialization.Json;
using System.Web.Script.Serialization;

namespace SynoLia
{
    public partial class Service1 : IService1
    {
        /// <summary>
        /// Joins one or more employees to an existing tour plan detail. An employee is given either
        /// as a plain id or as a QR code whose text before the first '-' is the id. While the
        /// meeting is still open, the method also returns the partner and manager names for the
        /// visit.
        /// </summary>
        public string Visit_Tour_Save_Join_FieldWork(string requestData)
        {
            
            // Stays empty until a JSON reply is built; the check further down relies on that
            // emptiness to send a bare success reply when no summary was produced.
            string returnData = "";
            JavaScriptSerializer js = new JavaScriptSerializer();
            List<Dictionary<string, object>> dicc = new List<Dictionary<string, object>>();
            Dictionary<string, object> dic;
            try
            {
                // Only Tables[0] is used; its first row carries every request field.
                DataSet dset = Helper.convertJsonStringToDataSet(requestData);
                // An empty first table falls to the else branch, which throws with the raw request
                // text as the message, so StatusMsg echoes the caller's own input.
                if (dset.Tables[0].Rows.Count > 0)
                {
                    DataTable dt = dset.Tables[0];
                    // The column checks run before any row access, so a missing field gives a
                    // named error instead of an indexer exception. DataTable column lookup ignores
                    // case, so "SessionID" here matches the "SessionId" read below.
                    if (!dt.Columns.Contains("EmployeeId"))
                        throw new Exception("EmployeeId Missing");
                    if (!dt.Columns.Contains("SessionID"))
                        throw new Exception("SessionId Missing");
                    if (!dt.Columns.Contains("DeviceID"))
                        throw new Exception("DeviceID Missing");
                    if (!dt.Columns.Contains("TourPlanDetailId"))
                        throw new Exception("TourPlanDetailId Missing");
                    if (!dt.Columns.Contains("PEmployeeId"))
                        throw new Exception("PEmployeeId Missing");
                    var employeeID = Convert.ToString(dt.Rows[0]["EmployeeId"]);
                    var SessionId = Convert.ToString(dt.Rows[0]["SessionId"]);
                    var paramNames1 = new string[] { "@EmployeeId" };
                    var paramValues1 = new object[] { employeeID };
                    List<SqlParameter> parameters1 = new List<SqlParameter>();
                    parameters1 = SqlHelper.Set_SQL_Parameters(paramNames1, paramValues1);
                    // The procedure returns one pipe-delimited value, or null when no login record
                    // exists for the id; the null case throws "Invalid SessionId or EmployeeId.".
                    var result1 = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", parameters1.ToArray());
                    if (result1 != null)
                    {
                        // The first two '|' fields are passed in order to
                        // Generate_N_Validate_Session, which yields the session string the client
                        // is expected to have sent.
                        var resArray1 = Convert.ToString(result1).Split('|');
                        var sessionId = Helper.Generate_N_Validate_Session(resArray1[0], resArray1[1]);
                        // Ordinal, case-sensitive string comparison; any mismatch throws the
                        // invalid-session error.
                        if (sessionId == SessionId)
                        {
                            var empId = Convert.ToInt64(employeeID);
                            // A non-numeric TourPlanDetailId throws FormatException here, which
                            // the catch turns into an error reply.
                            var tourPlanDetailId = Convert.ToInt64(dt.Rows[0]["TourPlanDetailId"]);
                            if (dt.Rows.Count > 0)
                            {
                                // PEmployeeId is a comma-separated list handled in order. The
                                // first failing entry throws and ends the loop, but calls already
                                // made for earlier entries are not undone. For example, "12,34-ab"
                                // treats 12 as a plain id and "34-ab" as a QR code for employee
                                // 34.
                                var pEmployeeId = Convert.ToString(dt.Rows[0]["PEmployeeId"]).Split(',');
                                for (var i = 0; i < pEmployeeId.Length; i++)
                                {
                                    bool isQRCode = false;
                                    // Any entry containing '-' counts as a QR code. The whole
                                    // entry is kept as the code, and only the text before the
                                    // first '-' must parse as Int64.
                                    if (pEmployeeId[i].Contains("-"))
                                        isQRCode = true;
                                    // For a plain entry QRCodeId is "", which the later
                                    // IsNullOrEmpty checks use to skip both QR steps.
                                    var QRCodeId = isQRCode == true ? pEmployeeId[i] : "";
                                    var pEmpId = isQRCode == true ? Convert.ToInt64(pEmployeeId[i].Split('-')[0]) : Convert.ToInt64(pEmployeeId[i]);

                                    // A QR entry must pass its eligibility count first; a count of
                                    // zero or less aborts the whole request with the rescan
                                    // message.
                                    if (!string.IsNullOrEmpty(QRCodeId))
                                        if (Convert.ToInt32(SqlHelper.ExecuteScalar(connString, "Check_Employee_QRCode_Elibigility", QRCodeId)) <= 0)
                                            throw new Exception("QR Code scanned does not matched or QR Code already scanned, please generate new QR code so rescan");

                                    // The employee must be eligible for this tour plan detail;
                                    // otherwise the request fails with "No Tour Plan Exists for
                                    // selected Scan.".
                                    if (Convert.ToInt32(SqlHelper.ExecuteScalar(connString, "Check_Employee_TourVisit_Elibigility", pEmpId, tourPlanDetailId)) > 0)
                                    {
                                        // A positive count from the lookup means the employee is
                                        // already on the visit, so the save is skipped. A repeated
                                        // id therefore does not call the save procedure a second
                                        // time.
                                        if (Convert.ToInt32(SqlHelper.ExecuteScalar(connString, "Visit_Employee_Detail_Get", 1, tourPlanDetailId, pEmpId)) <= 0)
                                        {
                                            SqlHelper.ExecuteNonQuery(connString, "Visit_Detail_Employee_Save_new", 1, tourPlanDetailId, pEmpId);
                                            // The code is marked as scanned only after a new visit
                                            // row is saved. The QR of an employee who was already
                                            // joined is not updated.
                                            if (!string.IsNullOrEmpty(QRCodeId))
                                                SqlHelper.ExecuteNonQuery(connString, "QRCode_Scan_Update", QRCodeId);
                                        }
                                    }
                                    else
                                    {
                                        throw new Exception("No Tour Plan Exists for selected Scan.");
                                    }
                                    
                                }
                            }
                            // The summary is built only for a positive detail id; otherwise
                            // returnData stays empty and the fallback reply is used.
                            if (tourPlanDetailId > 0)
                            {
                                DataSet dset1 = SqlHelper.ExecuteDataset(connString, "TourPlan_Detail_Get_By_TourPlanDetailId", tourPlanDetailId);
                                if (dset1.Tables[0].Rows.Count > 0)
                                {
                                    // The flag is compared as text: a DataRow boolean prints
                                    // "False", and a DBNull prints "". A finished meeting or a
                                    // null flag skips the summary, and the caller gets the bare
                                    // success reply.
                                    if (dset1.Tables[0].Rows[0]["IsMeetingFinished"].ToString() == "False")
                                    {
                                        dic = new Dictionary<string, object>();
                                        dic.Add("Status", "success");
                                        // The partner id from the detail row must convert to
                                        // Int64; the name key is added only when the partner
                                        // master returns a row.
                                        DataSet busmstDset = SqlHelper.ExecuteDataset(connString, "BusinessPartnerMaster_Get", Convert.ToInt64(dset1.Tables[0].Rows[0]["BusinessPartnerId"]));
                                        if (busmstDset.Tables[0].Rows.Count > 0)
                                        {
                                            // FirstName + ' ' + LastName; adding a char to a
                                            // string appends it as text.
                                            dic.Add("BusinessPartnerName", busmstDset.Tables[0].Rows[0]["FirstName"].ToString() + ' ' + busmstDset.Tables[0].Rows[0]["LastName"].ToString());
                                        }
                                        // With no employee rows, nothing is serialized and this
                                        // dic is dropped, so the fallback sends success without
                                        // any names.
                                        DataSet emptpdset = SqlHelper.ExecuteDataset(connString, "TourPlanVisit_Employee_Detail_Get", tourPlanDetailId);
                                        if (emptpdset.Tables[0].Rows.Count > 0)
                                        {
                                            // One master lookup is made per joined employee, and
                                            // only the first row of each lookup is read.
                                            foreach (DataRow emptpdtable in emptpdset.Tables[0].Rows)
                                            {
                                                DataSet empmstdset = SqlHelper.ExecuteDataset(connString, "EmployeeMaster_Details_Get_By_EmployeeId", Convert.ToInt64(emptpdtable["EmployeeId"]));
                                                if (empmstdset.Tables[0].Rows.Count > 0)
                                                {
                                                    // Designation matching is an exact, case-sensitive
                                                    // string comparison. An employee with another
                                                    // designation adds nothing.
                                                    if (empmstdset.Tables[0].Rows[0]["DesignationName"].ToString() == "Business Manager")
                                                    {
                                                        // Only one Business Manager fits. A second one makes
                                                        // Dictionary.Add throw ArgumentException, and the
                                                        // whole reply becomes an error.
                                                        dic.Add("BusinessManagerName", empmstdset.Tables[0].Rows[0]["FirstName"].ToString() + ' ' + empmstdset.Tables[0].Rows[0]["LastName"].ToString());
                                                    }
                                                    if (empmstdset.Tables[0].Rows[0]["DesignationName"].ToString() == "Region Manager")
                                                    {
                                                        // Region managers accumulate into one comma-joined
                                                        // string, so "Ann Lee" followed by "Raj Rao" gives
                                                        // "Ann Lee,Raj Rao".
                                                        if (dic.ContainsKey("RegionManagerName"))
                                                            dic["RegionManagerName"] = dic["RegionManagerName"]?.ToString() + "," + empmstdset.Tables[0].Rows[0]["FirstName"].ToString() + ' ' + empmstdset.Tables[0].Rows[0]["LastName"].ToString();
                                                        else
                                                            dic.Add("RegionManagerName", empmstdset.Tables[0].Rows[0]["FirstName"].ToString() + ' ' + empmstdset.Tables[0].Rows[0]["LastName"].ToString());
                                                    }
                                                    // Zone managers accumulate the same way as region
                                                    // managers.
                                                    if (empmstdset.Tables[0].Rows[0]["DesignationName"].ToString() == "Zone Manager")
                                                    {
                                                        if (dic.ContainsKey("ZoneManagerName"))
                                                            dic["ZoneManagerName"] = dic["ZoneManagerName"]?.ToString() + "," + empmstdset.Tables[0].Rows[0]["FirstName"].ToString() + ' ' + empmstdset.Tables[0].Rows[0]["LastName"].ToString();
                                                        else
                                                            dic.Add("ZoneManagerName", empmstdset.Tables[0].Rows[0]["FirstName"].ToString() + ' ' + empmstdset.Tables[0].Rows[0]["LastName"].ToString());
                                                    }
                                                }
                                            }
                                            // Serializing here is the only way the summary reaches
                                            // the caller; StatusMsg is added last.
                                            dic.Add("StatusMsg", "success");
                                            dicc.Add(dic);
                                            returnData = js.Serialize(dicc);
                                        }
                                    }
                                }
                            }
                            // This is the success reply when no summary was serialized, for
                            // example when the detail id was 0, the meeting is finished, or no
                            // employees were listed.
                            if (string.IsNullOrEmpty(returnData))
                            {
                                dic = new Dictionary<string, object>();
                                dic.Add("Status", "success");
                                dic.Add("StatusMsg", "success");
                                dicc.Add(dic);
                                returnData = js.Serialize(dicc);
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
                // Every exception above ends here, and its message becomes StatusMsg. That
                // includes conversion errors and the raw-request echo for an empty table.
                dic = new Dictionary<string, object>();
                dic.Add("Status", "error");
                dic.Add("StatusMsg", ex.Message.ToString());
                dicc.Add(dic);
                returnData = js.Serialize(dicc);
            }
            return returnData;
        }

        /// <summary>
        /// Records a deviation visit for a given date. It copies the partner, customer type, plan
        /// type, territory and stockist flag from an existing tour plan detail. It then creates a
        /// new tour plan for that date when the employee has none, or otherwise adds a detail to
        /// the existing plan.
        /// </summary>
        public string TourPlan_Save_4_Deviation_v2(string requestData)
        {
            string returnData = "";
            JavaScriptSerializer js = new JavaScriptSerializer();
            List<Dictionary<string, object>> dicc = new List<Dictionary<string, object>>();
            Dictionary<string, object> dic;
            try
            {
                DataSet dset = Helper.convertJsonStringToDataSet(requestData);
                // An empty first table throws "Invalid SessionId or EmployeeId" and does not echo
                // the request.
                if (dset.Tables[0].Rows.Count > 0)
                {
                    DataTable dt = dset.Tables[0];
                    if (!dt.Columns.Contains("EmployeeId"))
                        throw new Exception("EmployeeId Missing");
                    if (!dt.Columns.Contains("SessionID"))
                        throw new Exception("SessionId Missing");
                    if (!dt.Columns.Contains("DeviceID"))
                        throw new Exception("DeviceID Missing");
                    // TourPlanDate is required because it names the new plan, gives its weekday,
                    // and is used to find an existing plan.
                    if (!dt.Columns.Contains("TourPlanDate"))
                        throw new Exception("TourPlanDate Missing");
                    if (!dt.Columns.Contains("TourPlanDetailId"))
                        throw new Exception("TourPlanDetailId Missing");
                    var employeeID = Convert.ToString(dt.Rows[0]["EmployeeId"]);
                    var SessionId = Convert.ToString(dt.Rows[0]["SessionId"]);
                    var paramNames1 = new string[] { "@EmployeeId" };
                    var paramValues1 = new object[] { employeeID };
                    List<SqlParameter> parameters1 = new List<SqlParameter>();
                    parameters1 = SqlHelper.Set_SQL_Parameters(paramNames1, paramValues1);
                    // The session check here works the same way as in the other endpoints; a null
                    // result or a mismatch throws the same invalid-session text.
                    var result1 = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", parameters1.ToArray());
                    if (result1 != null)
                    {
                        var resArray1 = Convert.ToString(result1).Split('|');
                        var sessionId = Helper.Generate_N_Validate_Session(resArray1[0], resArray1[1]);
                        if (sessionId == SessionId)
                        {
                            long empId = Convert.ToInt64(employeeID);
                            long tourPlanDetailId = Convert.ToInt64(dt.Rows[0]["TourPlanDetailId"]);
                            // The source detail lookup supplies the values to copy. When it
                            // returns no rows, each copied value below falls back to 0 or false.
                            DataSet dset1 = SqlHelper.ExecuteDataset(connString, "TourPlan_Get_Details_4_Deviation", tourPlanDetailId);
                            long busiid = dset1.Tables[0].Rows.Count == 0 ? 0 : Convert.ToInt64(dset1.Tables[0].Rows[0]["BusinessPartnerId"]);
                            // Convert.ToInt16 is used for the customer and plan types and is
                            // widened into int, so a value above 32767 throws OverflowException.
                            int custTypeId = dset1.Tables[0].Rows.Count == 0 ? 0 : Convert.ToInt16(dset1.Tables[0].Rows[0]["CustomerTypeId"]);
                            long tpid = 0;
                            int tpType = dset1.Tables[0].Rows.Count == 0 ? 0 : Convert.ToInt16(dset1.Tables[0].Rows[0]["TourPlanType"]);
                            long terrMartDetId = dset1.Tables[0].Rows.Count == 0 ? 0 : Convert.ToInt64(dset1.Tables[0].Rows[0]["TerritoryMarketDetailId"]);
                            bool isStockist = dset1.Tables[0].Rows.Count == 0 ? false : Convert.ToBoolean(dset1.Tables[0].Rows[0]["IsStockist"]);

                            // The plan name is "TPN" followed by the request date with its slashes
                            // removed, so a "dd/MM/yyyy" date yields "TPN" plus eight digits in
                            // ddMMyyyy order.
                            var tpName = "TPN" + Convert.ToString(dt.Rows[0]["TourPlanDate"]).Replace("/", "");
                            var sdt = Convert.ToString(dt.Rows[0]["TourPlanDate"]);
                            // ParseExact takes only "dd/MM/yyyy". A single-digit day without a
                            // leading zero, or a dash separator, throws FormatException and the
                            // caller gets an error reply.
                            DateTime tpdate = DateTime.ParseExact(sdt, "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture);
                            int tpweeknum = DateTimeExtensions.GetWeekOfMonth(tpdate);
                            // The weekday is formatted with the current culture after an
                            // invariant-culture parse, and is stored as the plan's PreferredDay.
                            var perferredDay = DateTime.ParseExact(sdt, "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture).ToString("dddd");

                            // The returned id is 0 when the employee has no plan for the date; any
                            // other value sends control to the existing-plan branch and is reused
                            // there.
                            var checktpId = TourPlan_Exists_4_Deviation_new(empId, tpdate);
                            if (checktpId == 0)
                            {
                                // A TourPlanId of 0 asks the procedure for a new plan, and the
                                // scalar result is read as the new plan's id.
                                var paramNames2 = new string[] { "@TourPlanId", "@TourPlanName", "@PreferredDay", "@TourPlanDate", "@TourPlanType", "@TerritoryMarketDetailId", "@OtherFieldWorkId" };
                                var paramValues2 = new object[] { 0, tpName, perferredDay, tpdate, tpType, terrMartDetId, 0 };

                                parameters1 = new List<SqlParameter>();
                                parameters1 = SqlHelper.Set_SQL_Parameters(paramNames2, paramValues2);
                                tpid = Convert.ToInt64(SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "TourPlan_Save_v2", parameters1.ToArray()));
                                long tourplandid = 0;
                                // When the new id is not positive, nothing else is saved, yet the
                                // method still reaches the success reply below.
                                if (tpid > 0)
                                {
                                    // The string employeeID is passed to link the employee to the
                                    // new plan.
                                    SqlHelper.ExecuteNonQuery(connString, "TourPlan_Employee_Save_v2", tpid, employeeID);
                                    // A detail row is created only when the source detail had a
                                    // business partner; otherwise tourplandid stays 0.
                                    if (busiid > 0)
                                    {

                                        var paramNames3 = new string[] { "@TourPlanId", "@BusinessPartnerId", "@CustomerTypeId", "@IsStockist" };
                                        var paramValues3 = new object[] { tpid, busiid, custTypeId, isStockist };

                                        parameters1 = new List<SqlParameter>();
                                        parameters1 = SqlHelper.Set_SQL_Parameters(paramNames3, paramValues3);
                                        tourplandid = Convert.ToInt64(SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "TourPlan_Detail_Save_v2", parameters1.ToArray()));
                                    }
                                    // The guard tests the request's detail id. The value saved as
                                    // @TourPlanDetailId is the newly created tourplandid, which is
                                    // 0 when no partner detail was made above.
                                    if (tourPlanDetailId > 0)
                                    {
                                        var paramNames4 = new string[] { "@TourPlanDetailId", "@EmployeeId", "@IsApproved", "@TourPlanId" };
                                        // Deviation details are saved with IsApproved set to true.
                                        var paramValues4 = new object[] { tourplandid, empId, true, tpid };

                                        parameters1 = new List<SqlParameter>();
                                        parameters1 = SqlHelper.Set_SQL_Parameters(paramNames4, paramValues4);
                                        SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "TourPlan_Details_Employee_Save_v2", parameters1.ToArray());
                                    }
                                }
                            }
                            else
                            {
                                long tourplandid = 0;
                                // The existing plan is fetched again by the raw date string and
                                // employee id. With no row, tpid stays 0 and the detail save below
                                // receives 0.
                                DataSet dstourplandetemp = SqlHelper.ExecuteDataset(connString, "TourPlan_Get_By_Date_And_EmployeeId_new", sdt, employeeID);
                                if (dstourplandetemp.Tables[0].Rows.Count > 0)
                                {
                                    tpid = Convert.ToInt64(dstourplandetemp.Tables[0].Rows[0]["TourPlanId"]);
                                }
                                // Unlike the new-plan branch, this detail save runs even when
                                // busiid is 0.
                                var paramNames3 = new string[] { "@TourPlanId", "@BusinessPartnerId", "@CustomerTypeId", "@IsStockist" };
                                var paramValues3 = new object[] { tpid, busiid, custTypeId, isStockist };

                                parameters1 = new List<SqlParameter>();
                                parameters1 = SqlHelper.Set_SQL_Parameters(paramNames3, paramValues3);
                                tourplandid = Convert.ToInt64(SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "TourPlan_Detail_Save_v2", parameters1.ToArray()));

                                if (tourPlanDetailId > 0)
                                {
                                    var paramNames4 = new string[] { "@TourPlanDetailId", "@EmployeeId", "@IsApproved", "@TourPlanId" };
                                    // @TourPlanId here gets checktpId from the existence check,
                                    // not the tpid read from the date lookup.
                                    var paramValues4 = new object[] { tourplandid, empId, true, checktpId };

                                    parameters1 = new List<SqlParameter>();
                                    parameters1 = SqlHelper.Set_SQL_Parameters(paramNames4, paramValues4);
                                    SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "TourPlan_Details_Employee_Save_v2", parameters1.ToArray());

                                }
                            }
                            // Both branches end in the same success reply, whatever the save
                            // procedures returned.
                            dic = new Dictionary<string, object>();
                            dic.Add("Status", "success");
                            dic.Add("StatusMsg", "success");
                            dicc.Add(dic);
                            returnData = js.Serialize(dicc);
                        }
                        else
                        {
                            throw new Exception("Invalid SessionId or SessionId is not valid");
                        }
                    }
                    else
                    {
                        throw new Exception("Invalid SessionId or SessionId is not valid");
                    }
                }
                else
                {
                    // This is the branch for an empty first table.
                    throw new Exception("Invalid SessionId or EmployeeId");
                }
            }
            catch (Exception ex)
            {
                dic = new Dictionary<string, object>();
                dic.Add("Status", "error");
                dic.Add("StatusMsg", ex.Message.ToString());
                dicc.Add(dic);
                returnData = js.Serialize(dicc);
            }
            return returnData;
        }

        /// <summary>
        /// Adds partners from the "PlanDetails" table to an existing tour plan, with per-row
        /// approval and customer type. Each new detail is then copied onto the plans that the
        /// joint-field-work lookup returns for this plan. After the loop, the employee-detail
        /// delete procedure runs once for this employee and plan.
        /// </summary>
        public string TourPlan_Save_Existing_BusinessPartner_List_From_FieldVisit_v2(string requestData)
        {
            string returnData = "";
            JavaScriptSerializer js = new JavaScriptSerializer();
            List<Dictionary<string, object>> dicc = new List<Dictionary<string, object>>();
            Dictionary<string, object> dic;
            List<Dictionary<string, object>> dicc2 = new List<Dictionary<string, object>>();
            try
            {
                DataSet dset = Helper.convertJsonStringToDataSet(requestData);
                if (dset.Tables[0].Rows.Count > 0)
                {
                    DataTable dt = dset.Tables[0];
                    // Tables["PlanDetails"] returns null when the request has no such table. The
                    // column check below then throws NullReferenceException, which the catch
                    // reports as an error.
                    DataTable dt1 = dset.Tables["PlanDetails"];
                    if (!dt.Columns.Contains("EmployeeId"))
                        throw new Exception("EmployeeId Missing");
                    if (!dt.Columns.Contains("SessionID"))
                        throw new Exception("SessionId Missing");
                    if (!dt.Columns.Contains("DeviceID"))
                        throw new Exception("DeviceID Missing");
                    if (!dt.Columns.Contains("TourPlanId"))
                        throw new Exception("TourPlanId Missing");
                    if (!dt1.Columns.Contains("BusinessPartnerId"))
                        throw new Exception("BusinessPartnerId Missing in Tour Plan Details");
                    var employeeID = Convert.ToString(dt.Rows[0]["EmployeeId"]);
                    var SessionId = Convert.ToString(dt.Rows[0]["SessionId"]);
                    var paramNames1 = new string[] { "@EmployeeId" };
                    var paramValues1 = new object[] { employeeID };
                    List<SqlParameter> parameters1 = new List<SqlParameter>();
                    parameters1 = SqlHelper.Set_SQL_Parameters(paramNames1, paramValues1);
                    var result1 = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", parameters1.ToArray());
                    if (result1 != null)
                    {
                        var resArray1 = Convert.ToString(result1).Split('|');
                        var sessionId = Helper.Generate_N_Validate_Session(resArray1[0], resArray1[1]);
                        if (sessionId == SessionId)
                        {
                            bool isprofane = false;
                            long empId = Convert.ToInt64(employeeID);
                            // Only a positive TourPlanId proceeds; 0 or a negative value throws
                            // the invalid-TourPlanId error.
                            long tpid = Convert.ToInt64(dt.Rows[0]["TourPlanId"]);
                            isprofane = tpid > 0;
                            if (tpid > 0)
                            {
                                foreach (DataRow dr in dt1.Rows)
                                {
                                    long busiid = Convert.ToInt64(dr["BusinessPartnerId"]);
                                    // IsApproved is not in the column checks. A missing column
                                    // throws ArgumentException here, and a null value converts to
                                    // 0.
                                    int isApproved = Convert.ToInt32(dr["IsApproved"]);
                                    var valtype = 1;
                                    // An empty or DBNull CustomerTypeId defaults to 1, because
                                    // Convert.ToString(DBNull.Value) returns "". A value of 2
                                    // would be read as-is.
                                    if(!string.IsNullOrEmpty(Convert.ToString(dr["CustomerTypeId"])))
                                    {
                                            valtype = Convert.ToInt16(dr["CustomerTypeId"]);
                                    }
                                    int custTypeId = valtype;
                                    // Rows with a non-positive partner id are skipped without
                                    // error.
                                    if (busiid > 0)
                                    {
                                        // The stockist flag is derived, not read: it is true only
                                        // when the customer type is 2.
                                        bool isStockist = custTypeId == 2 ? true : false;
                                        var paramNames3 = new string[] { "@TourPlanId", "@BusinessPartnerId", "@CustomerTypeId", "@IsStockist" };
                                        var paramValues3 = new object[] { tpid, busiid, custTypeId, isStockist };

                                        parameters1 = new List<SqlParameter>();
                                        parameters1 = SqlHelper.Set_SQL_Parameters(paramNames3, paramValues3);
                                        // The scalar result is the new detail id. When it is 0 or
                                        // less, the employee link and the joint copies for that
                                        // row are skipped.
                                        long tourplandid = Convert.ToInt64(SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "TourPlan_Detail_Save_v2", parameters1.ToArray()));
                                        if (tourplandid > 0)
                                        {
                                            var paramNames4 = new string[] { "@TourPlanDetailId", "@EmployeeId", "@IsApproved", "@TourPlanId" };
                                            var paramValues4 = new object[] { tourplandid, empId, isApproved, tpid };

                                            parameters1 = new List<SqlParameter>();
                                            parameters1 = SqlHelper.Set_SQL_Parameters(paramNames4, paramValues4);
                                            // The approval value comes from the request row,
                                            // unlike the other endpoints, which always pass true.
                                            SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "TourPlan_Details_Employee_Save_v2", parameters1.ToArray());

                                            // Returns related plans for this tpid; each row
                                            // supplies a TourPlanId and EmployeeId.
                                            DataSet tpDset = SqlHelper.ExecuteDataset(connString, "TourPlan_Get_Distinct_Tourplan_4_JointFieldWork_RMZM", tpid);
                                            // The guard covers both a result with no tables and an
                                            // empty first table.
                                            if (tpDset.Tables.Count > 0 && tpDset.Tables[0].Rows.Count > 0)
                                            {
                                                foreach (DataRow drtp in tpDset.Tables[0].Rows)
                                                {
                                                    // The partner, customer type and stockist flag are
                                                    // copied to each related plan and employee, and the
                                                    // originating detail id is passed along.
                                                    SqlHelper.ExecuteNonQuery(connString, "TourPlan_Detail_Save_4_JointField_Work_During_FieldVisit", Convert.ToInt64(drtp["TourPlanId"]), busiid, custTypeId, isStockist, tourplandid, Convert.ToInt64(drtp["EmployeeId"]));
                                                }
                                            }
                                        }
                                    }
                                }
                                // Runs once after all rows, even when no row was saved, and is
                                // called through ExecuteScalar with its result ignored.
                                SqlHelper.ExecuteScalar(connString, "TourPlan_Details_Employee_Delete_v2", empId, tpid);
                                dic = new Dictionary<string, object>();
                                dic.Add("Status", "success");
                                // This success message is returned whenever the loop and the
                                // delete call finish, however many rows were actually saved.
                                dic.Add("StatusMsg", "Tour Plan successfully created");
                                dicc.Add(dic);
                                returnData = js.Serialize(dicc);
                            }
                            else
                            {
                                throw new Exception("Invalid TourPlanId or TourPlanId is 0.");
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
                dic = new Dictionary<string, object>();
                dic.Add("Status", "error");
                dic.Add("StatusMsg", ex.Message.ToString());
                dicc.Add(dic);
                returnData = js.Serialize(dicc);
            }
            return returnData;
        }

        /// <summary>
        /// Adds each positive business partner id from "PlanDetails" to an existing tour plan and
        /// links the caller to each new detail as approved. It passes no customer type or stockist
        /// flag, makes no joint-field-work copies and calls no delete procedure.
        /// </summary>
        public string TourPlan_Save_From_FieldVisit_v2(string requestData)
        {
            string returnData = "";
            JavaScriptSerializer js = new JavaScriptSerializer();
            List<Dictionary<string, object>> dicc = new List<Dictionary<string, object>>();
            Dictionary<string, object> dic;
            List<Dictionary<string, object>> dicc2 = new List<Dictionary<string, object>>();
            try
            {
                DataSet dset = Helper.convertJsonStringToDataSet(requestData);
                if (dset.Tables[0].Rows.Count > 0)
                {
                    DataTable dt = dset.Tables[0];
                    // As in the previous endpoint, a missing "PlanDetails" table surfaces as a
                    // NullReferenceException error reply from the column check.
                    DataTable dt1 = dset.Tables["PlanDetails"];
                    if (!dt.Columns.Contains("EmployeeId"))
                        throw new Exception("EmployeeId Missing");
                    if (!dt.Columns.Contains("SessionID"))
                        throw new Exception("SessionId Missing");
                    if (!dt.Columns.Contains("DeviceID"))
                        throw new Exception("DeviceID Missing");
                    if (!dt.Columns.Contains("TourPlanId"))
                        throw new Exception("TourPlanId Missing");
                    // TourPlanName and TourPlanDate must be present as columns, but their values
                    // are not read by this method.
                    if (!dt.Columns.Contains("TourPlanName"))
                        throw new Exception("TourPlanName Missing");
                    if (!dt.Columns.Contains("TourPlanDate"))
                        throw new Exception("TourPlanDate Missing");
                    if (!dt1.Columns.Contains("BusinessPartnerId"))
                        throw new Exception("BusinessPartnerId Missing in Tour Plan Details");
                    var employeeID = Convert.ToString(dt.Rows[0]["EmployeeId"]);
                    var SessionId = Convert.ToString(dt.Rows[0]["SessionId"]);
                    var paramNames1 = new string[] { "@EmployeeId" };
                    var paramValues1 = new object[] { employeeID };
                    List<SqlParameter> parameters1 = new List<SqlParameter>();
                    parameters1 = SqlHelper.Set_SQL_Parameters(paramNames1, paramValues1);
                    var result1 = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", parameters1.ToArray());
                    if (result1 != null)
                    {
                        var resArray1 = Convert.ToString(result1).Split('|');
                        var sessionId = Helper.Generate_N_Validate_Session(resArray1[0], resArray1[1]);
                        if (sessionId == SessionId)
                        {
                            bool isprofane = false;
                            long empId = Convert.ToInt64(employeeID);
                            // A TourPlanId of 0 or less skips all saves and throws the
                            // invalid-TourPlanId error.
                            long tpid = Convert.ToInt64(dt.Rows[0]["TourPlanId"]);
                            isprofane = tpid > 0;
                            if (tpid > 0)
                            {
                                foreach (DataRow dr in dt1.Rows)
                                {
                                    long busiid = Convert.ToInt64(dr["BusinessPartnerId"]);
                                    if (busiid > 0)
                                    {
                                        // Only the plan and partner ids are sent to
                                        // TourPlan_Detail_Save_v2 here.
                                        var paramNames3 = new string[] { "@TourPlanId", "@BusinessPartnerId" };
                                        var paramValues3 = new object[] { tpid, busiid };

                                        parameters1 = new List<SqlParameter>();
                                        parameters1 = SqlHelper.Set_SQL_Parameters(paramNames3, paramValues3);
                                        long tourplandid = Convert.ToInt64(SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "TourPlan_Detail_Save_v2", parameters1.ToArray()));
                                        // A non-positive detail id from the save leaves that
                                        // partner without an employee link, and the loop continues
                                        // with the next row.
                                        if (tourplandid > 0)
                                        {
                                            var paramNames4 = new string[] { "@TourPlanDetailId", "@EmployeeId", "@IsApproved", "@TourPlanId" };
                                            // Every linked detail is saved with IsApproved set to
                                            // true.
                                            var paramValues4 = new object[] { tourplandid, empId, true, tpid };

                                            parameters1 = new List<SqlParameter>();
                                            parameters1 = SqlHelper.Set_SQL_Parameters(paramNames4, paramValues4);
                                            SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "TourPlan_Details_Employee_Save_v2", parameters1.ToArray());
                                        }
                                    }
                                }
                                dic = new Dictionary<string, object>();
                                dic.Add("Status", "success");
                                dic.Add("StatusMsg", "Tour Plan successfully created");
                                dicc.Add(dic);
                                // The same success message is returned whether or not any row was
                                // saved.
                                returnData = js.Serialize(dicc);
                            }
                            else
                            {
                                throw new Exception("Invalid TourPlanId or TourPlanId is 0.");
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
                    // An empty first table echoes the raw request text as the error message.
                    throw new Exception(requestData);
                }
            }
            catch (Exception ex)
            {
                // Every exception from this method, including conversion and column errors,
                // becomes an error entry.
                dic = new Dictionary<string, object>();
                dic.Add("Status", "error");
                dic.Add("StatusMsg", ex.Message.ToString());
                dicc.Add(dic);
                returnData = js.Serialize(dicc);
            }
            return returnData;
        }
    }
}
