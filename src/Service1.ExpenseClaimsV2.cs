/*
 * Serves mobile expense-claim requests. Each public method takes a JSON request string, turns it
 * into a DataSet, checks the required columns and authenticates the caller's session against the
 * database. It then runs stored procedures and returns a JSON array string. All three public
 * methods keep the same order: parse, check columns, read row 0, validate the session, query,
 * serialize. Any exception along the way is caught and returned as an array whose last entry holds
 * Status "error" and the exception text as StatusMsg. Employee_TourPlan_Executed_Status_v2
 * classifies a single tour, and the approval search calls it once per tour to keep only pending
 * claims.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Web.Configuration;
using System.Linq;
using System.Web;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.Web.Script.Serialization;
using Newtonsoft.Json;

namespace SynoLia
{
    public partial class Service1 : IService1
    {
        /// <summary>
        /// Returns an employee's tour plans for one month and year together with that month's
        /// expense totals. Success output is a one-element array {responseData: [tour rows],
        /// TotalDailyAllowance, TotalExpense, TotalFare, TotalApprovedOtherExpense, Status:
        /// "success"}, with every total sent as a string.
        /// </summary>
        public string Employee_TourPlan_Search_by_MonthYear_4_ExpenseClaim_v2(string requestData)
        {
            string jSonData = "";
            // One serializer instance builds both the success JSON and the error JSON in the catch
            // block.
            JavaScriptSerializer jSerializer = new JavaScriptSerializer();
            List<Dictionary<string, object>> jLst = new List<Dictionary<string, object>>();
            List<Dictionary<string, object>> jLstRow = new List<Dictionary<string, object>>();
            Dictionary<string, object> jList;
            List<Dictionary<string, object>> jLstmain = new List<Dictionary<string, object>>();

            try
            {
                Dictionary<string, object> jListmain;
                // The request JSON becomes a DataSet through a helper, and only the first table
                // and its first row are read afterwards.
                DataSet dsData = Helper.convertJsonStringToDataSet(requestData);
                // If the first table has no rows, everything is skipped and control ends at the
                // final else, which throws the raw request text so that it comes back as
                // StatusMsg.
                if (dsData.Tables[0].Rows.Count > 0)
                {
                    DataTable dtModel = dsData.Tables[0];
                    //Check Null or Empty Parameters...
                    if (!dtModel.Columns.Contains("EmployeeId") ||
                        !dtModel.Columns.Contains("SessionID") ||
                        !dtModel.Columns.Contains("DeviceID") ||
                        !dtModel.Columns.Contains("TourPlanMonth") ||
                        !dtModel.Columns.Contains("TourPlanYear"))
                    {
                        // The inner chain only names the first missing column, in a fixed order:
                        // EmployeeId, SessionID, DeviceID, TourPlanMonth, TourPlanYear. For
                        // example, a request lacking both SessionID and TourPlanYear reports
                        // "SessionId Missing". Only presence is checked, so empty or null values
                        // pass.
                        if (!dtModel.Columns.Contains("EmployeeId"))
                            throw new Exception("EmployeeId Missing");
                        else if (!dtModel.Columns.Contains("SessionID"))
                            throw new Exception("SessionId Missing");
                        else if (!dtModel.Columns.Contains("DeviceID"))
                            throw new Exception("DeviceID Missing");
                        else if (!dtModel.Columns.Contains("TourPlanMonth"))
                            throw new Exception("TourPlanMonth Missing");
                        else if (!dtModel.Columns.Contains("TourPlanYear"))
                            throw new Exception("TourPlanYear Missing");

                    }

                    // DataTable column lookups ignore case when there is no exact match, so
                    // reading "SessionId" here finds the "SessionID" column checked above. The
                    // values stay strings and are handed to the procedures as given.
                    string employeeId = Convert.ToString(dtModel.Rows[0]["EmployeeId"]);
                    string sessionid = Convert.ToString(dtModel.Rows[0]["SessionId"]);
                    string TourPlanMonth = Convert.ToString(dtModel.Rows[0]["TourPlanMonth"]);
                    string TourPlanYear = Convert.ToString(dtModel.Rows[0]["TourPlanYear"]);

                    //Validate Session
                    string[] arParam = new string[] { "@EmployeeId" };
                    object[] arValue = new object[] { employeeId };
                    List<SqlParameter> colSqlParameters = new List<SqlParameter>();
                    // Set_SQL_Parameters pairs names and values by their position in the two
                    // arrays, so the arrays must stay aligned.
                    colSqlParameters = SqlHelper.Set_SQL_Parameters(arParam, arValue);
                    // The login procedure returns one scalar for the employee, expected to hold
                    // two fields separated by '|'. A null result, meaning no match, ends in
                    // "Invalid SessionId or EmployeeId.".
                    Object objresult = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", colSqlParameters.ToArray());
                    if (objresult != null)
                    {
                        // Both parts feed the session helper. A scalar without '|' leaves arRes
                        // with one element, so arRes[1] throws and the caller gets an error
                        // response.
                        string[] arRes = Convert.ToString(objresult).Split('|');

                        // The helper's output must equal the client's session id exactly, with
                        // case-sensitive string equality. Otherwise the request is rejected before
                        // any tour data is read.
                        if (Helper.Generate_N_Validate_Session(arRes[0], arRes[1]) == sessionid)
                        {
                            string[] arParam1 = new string[] { "@EmployeeId", "@TourPlanMonth", "@TourPlanYear" };
                            object[] arValue1 = new object[] { employeeId, TourPlanMonth, TourPlanYear };
                            colSqlParameters = new List<SqlParameter>();
                            colSqlParameters = SqlHelper.Set_SQL_Parameters(arParam1, arValue1);
                            // Tours are looked up for the caller's own EmployeeId, with month and
                            // year passed as the text received.
                            DataSet dset = SqlHelper.ExecuteDataset(connString, CommandType.StoredProcedure, "TourPlan_Get_By_RM_From_BMID_TourMonthYear_v2_BM", colSqlParameters.ToArray());

                            // With no tours for the month, no totals are computed and the caller
                            // receives "No Records Found.".
                            if (dset.Tables.Count > 0 && dset.Tables[0].Rows.Count > 0)
                            {
                                foreach (DataRow dRow in dset.Tables[0].Rows)
                                {
                                    jList = new Dictionary<string, object>();
                                    // The date is reformatted to day/month/year text. A null date
                                    // makes Convert.ToDateTime throw, and the whole response
                                    // becomes an error.
                                    jList.Add("TourPlanDate", Convert.ToDateTime(dRow["TourPlanDate"]).ToString("dd/MM/yyyy"));
                                    // Convert.ToInt16 limits the count to -32768..32767. A null or
                                    // larger value throws and fails the request.
                                    jList.Add("BusinessPartnerCount", Convert.ToInt16(dRow["BusinessPartnerCount"]));
                                    // The remaining fields go through Convert.ToString, so a
                                    // database null becomes an empty string instead of failing.
                                    jList.Add("TourPlanName", Convert.ToString(dRow["TourPlanName"]));
                                    jList.Add("TourPlanId", Convert.ToString(dRow["TourPlanId"]));
                                    jList.Add("TourPlanType", Convert.ToString(dRow["TourPlanType"]));
                                    jList.Add("OtherFieldWorkName", Convert.ToString(dRow["OtherFieldWorkName"]));
                                    jList.Add("OtherFieldWorkRemark", Convert.ToString(dRow["OtherFieldWorkRemark"]));
                                    jList.Add("MarketName", Convert.ToString(dRow["MarketName"]));
                                    jList.Add("ClaimStatus", Convert.ToString(dRow["ClaimStatus"]));

                                    jLst.Add(jList);
                                }


                                // This overload takes bare values with no parameter names, so the
                                // order employeeId, month, year is what has to line up with the
                                // procedure.
                                DataSet dset1 = SqlHelper.ExecuteDataset(connString, "TourPlan_Get_Total_Expenses_Monthwise_By_BM", employeeId,
                                   TourPlanMonth, TourPlanYear);

                                // All four totals start at zero, so a month with tours but no
                                // expense rows reports "0" for each.
                                Decimal TotalExpense = 0, TotalFare = 0, TotalDailyAllowance = 0, TotalApprovedOtherExpense = 0;

                                // dset1.Tables[0] is indexed without a table-count check, so a
                                // result with no tables throws and becomes an error response.
                                if (dset1.Tables[0].Rows.Count > 0)
                                {
                                    foreach (DataRow dRow in dset1.Tables[0].Rows)
                                    {
                                        // Each value passes through ToString before conversion, so
                                        // a null column becomes an empty string that
                                        // Convert.ToDecimal rejects, failing the request. Decimal
                                        // sums keep their scale: TotalFare rows of 120.50 and 80
                                        // give 200.50.
                                        TotalExpense = TotalExpense + Convert.ToDecimal(dRow["TotalExpense"].ToString());
                                        TotalFare = TotalFare + Convert.ToDecimal(dRow["TotalFare"].ToString());
                                        TotalDailyAllowance = TotalDailyAllowance + Convert.ToDecimal(dRow["TotalDailyAllowance"].ToString());
                                    }
                                }

                                // Approved other expenses come from a separate procedure, called
                                // with the same three positional values and summed on their own.
                                DataSet dsetOthr = SqlHelper.ExecuteDataset(connString,
                                                  "TourPlan_Get_TotalOtherExpenses_Monthwise_By_BM", employeeId, TourPlanMonth, TourPlanYear);

                                if (dsetOthr.Tables[0].Rows.Count > 0)
                                {
                                    foreach (DataRow dRow in dsetOthr.Tables[0].Rows)
                                    {
                                        // Here the column is converted directly, so a null value
                                        // makes Convert.ToDecimal throw rather than count as zero.
                                        TotalApprovedOtherExpense = TotalApprovedOtherExpense + Convert.ToDecimal(dRow["TotalOtherExpense"]);
                                    }
                                }

                                // The tour list and the totals are wrapped in a single dictionary
                                // inside a list, so the client always receives a JSON array, the
                                // same outer shape as the error response.
                                jListmain = new Dictionary<string, object>();
                                jListmain.Add("responseData", jLst);
                                // Decimals become strings using the server's current culture, so
                                // the decimal separator follows that setting.
                                jListmain.Add("TotalDailyAllowance", TotalDailyAllowance.ToString());
                                jListmain.Add("TotalExpense", TotalExpense.ToString());
                                jListmain.Add("TotalFare", TotalFare.ToString());
                                jListmain.Add("TotalApprovedOtherExpense", TotalApprovedOtherExpense.ToString());
                                jListmain.Add("Status", "success");
                                jLstmain.Add(jListmain);
                                jSonData = jSerializer.Serialize(jLstmain);
                                jSonData = jSonData.Replace("\\u0026", "&");
                            }
                            else
                                throw new Exception("No Records Found.");
                        }
                        else
                            throw new Exception("Invalid SessionId or SessionId is not valid.");
                    }
                    else
                        throw new Exception("Invalid SessionId or EmployeeId.");
                }
                else
                    throw new Exception(requestData);
            }
            catch (Exception ex)
            {
                // The error entry is appended to jLst, the same list that collects tour rows, and
                // that list is what gets serialized.
                jList = new Dictionary<string, object>();
                jList.Add("Status", "error");
                jList.Add("StatusMsg", ex.Message.ToString());
                jLst.Add(jList);
                jSonData = jSerializer.Serialize(jLst);
            }
            // This second replacement runs on every return path, including the error JSON, which
            // never passed through the earlier replacement.
            return jSonData.Replace("u0026", "&");
        }

        /// <summary>
        /// Classifies one tour plan for one employee as "Upcoming", "UnClaimed", "Claimed",
        /// "Claimed &amp; Approved" or "Fail". A tour counts as executed once any of its detail
        /// rows has IsMeetingFinished true, and only then is the expense record read, from its
        /// first row. For example, IsClaimed true with IsApproved 1 gives "Claimed &amp; Approved",
        /// and with 0 gives "Claimed". Any other IsApproved value, such as 2, falls to "UnClaimed",
        /// as does a missing expense record.
        /// </summary>
        protected static string Employee_TourPlan_Executed_Status_v2(long EmployeeId, long TourPlanId, string connectionString)
        {
            string jSonData = "";
            try
            {

                bool blnFound = false;

                // Values are positional here, TourPlanId first and then EmployeeId. It is the same
                // procedure the detail method calls with named parameters.
                DataSet dset = SqlHelper.ExecuteDataset(connectionString, "TourPlan_Detail_Get_IsMeetingFinish_4_ClaimExpense_v2",
                    TourPlanId, EmployeeId);

                // A tour with no detail rows is reported as "Upcoming", the same as one whose
                // meetings are all unfinished.
                if (dset.Tables[0].Rows.Count > 0)
                {
                    foreach (DataRow dr in dset.Tables[0].Rows)
                    {
                        // A null IsMeetingFinished makes Convert.ToBoolean throw, which turns the
                        // whole call into "Fail". The loop stops at the first finished meeting
                        // because one is enough.
                        if (Convert.ToBoolean(dr["IsMeetingFinished"]) == true)
                        {
                            blnFound = true;
                            break;
                        }
                    }


                    if (blnFound == true)
                    {

                        bool isclaimed = false;
                        int isApproved = 0;

                        DataSet dset1 = SqlHelper.ExecuteDataset(connectionString,
                                                      "TourPlan_Expense_get_By_TourplanId_v2",
                        TourPlanId, EmployeeId);

                        // This result is checked for null and for missing tables. An absent
                        // expense record therefore leaves isclaimed false and isApproved 0, which
                        // yields "UnClaimed".
                        if (dset1 != null && dset1.Tables.Count > 0 && dset1.Tables[0].Rows.Count > 0)
                        {
                            isclaimed = Convert.ToBoolean(dset1.Tables[0].Rows[0]["IsClaimed"]);
                            isApproved = Convert.ToInt32(dset1.Tables[0].Rows[0]["IsApproved"]);
                        }

                        if (isclaimed == true && isApproved == 1)
                        {
                            jSonData = "Claimed & Approved";
                        }
                        else if (isclaimed == true && isApproved == 0)
                        {
                            jSonData = "Claimed";
                        }
                        else
                        {
                            jSonData = "UnClaimed";
                        }

                    }
                    else
                    {
                        jSonData = "Upcoming";
                    }

                }
                else
                {
                    jSonData = "Upcoming";
                }

            }
            catch (Exception)
            {
                // Any exception, whether from the database or from a conversion, is reduced to
                // "Fail". The approval search keeps only "Claimed", so such tours are left out
                // there.
                jSonData = "Fail";
            }

            return jSonData;
        }

        /// <summary>
        /// Returns the execution details of one tour plan. There is one entry per detail row that
        /// has travel data, each with names, start and end times, route endpoints, way points and
        /// distance, plus tour-level totals. Success output is a one-element array {responseData,
        /// Status, TotalDA, TotalOtherExpense, TotalApprovedAmount}. When offline field expenses
        /// exist, it also carries IsGpsEnable, Fare, DistanceInKM and TourPlanId.
        /// </summary>
        public string Employee_TourPlan_Execution_Detail_by_TourPlanId_v2(string requestData)
        {

            string jSonData = "";
            // One serializer instance builds both the success JSON and the error JSON.
            JavaScriptSerializer jSerializer = new JavaScriptSerializer();
            List<Dictionary<string, object>> jLst = new List<Dictionary<string, object>>();
            Dictionary<string, object> jList;
            List<Dictionary<string, object>> jLstmain = new List<Dictionary<string, object>>();
            List<Dictionary<string, object>> jLstRoute = new List<Dictionary<string, object>>();
            List<Dictionary<string, object>> jLstRow = new List<Dictionary<string, object>>();
            Dictionary<string, object> jListmain;
            try
            {
                DataSet dsData = Helper.convertJsonStringToDataSet(requestData);
                if (dsData.Tables[0].Rows.Count > 0)
                {
                    DataTable dtModel = dsData.Tables[0];
                    //Check Null or Empty Parameters...
                    if (!dtModel.Columns.Contains("EmployeeId") ||
                        !dtModel.Columns.Contains("SessionID") ||
                        !dtModel.Columns.Contains("DeviceID") ||
                        !dtModel.Columns.Contains("TourPlanId"))
                    {
                        // Reports the first missing column in the order EmployeeId, SessionID,
                        // DeviceID, TourPlanId.
                        if (!dtModel.Columns.Contains("EmployeeId"))
                            throw new Exception("EmployeeId Missing");
                        else if (!dtModel.Columns.Contains("SessionID"))
                            throw new Exception("SessionId Missing");
                        else if (!dtModel.Columns.Contains("DeviceID"))
                            throw new Exception("DeviceID Missing");
                        else if (!dtModel.Columns.Contains("TourPlanId"))
                            throw new Exception("TourPlanId Missing");

                    }

                    string employeeId = Convert.ToString(dtModel.Rows[0]["EmployeeId"]);
                    string sessionid = Convert.ToString(dtModel.Rows[0]["SessionId"]);
                    // TourPlanId stays a string for the parameters and is converted with
                    // Convert.ToInt64 only where the expense helpers need a number, where a
                    // non-numeric id throws.
                    string TourPlanId = Convert.ToString(dtModel.Rows[0]["TourPlanId"]);


                    //Validate Session
                    string[] arParam = new string[] { "@EmployeeId" };
                    object[] arValue = new object[] { employeeId };
                    List<SqlParameter> colSqlParameters = new List<SqlParameter>();
                    colSqlParameters = SqlHelper.Set_SQL_Parameters(arParam, arValue);
                    Object objresult = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", colSqlParameters.ToArray());
                    if (objresult != null)
                    {
                        // These totals are declared here but filled only inside the detail loop,
                        // so they stay 0 when no detail row returns travel data.
                        double tKM = 0, tDA = 0, TotalOtherExpense = 0, TotalApprovedAmount = 0;
                        string[] arRes = Convert.ToString(objresult).Split('|');

                        // Same session rule as the month search: the helper's output must match
                        // the supplied session id.
                        if (Helper.Generate_N_Validate_Session(arRes[0], arRes[1]) == sessionid)
                        {
                            string[] arParam1 = new string[] { "@TourPlanId", "@EmployeeId" };
                            object[] arValue1 = new object[] { TourPlanId, employeeId };
                            colSqlParameters = new List<SqlParameter>();
                            colSqlParameters = SqlHelper.Set_SQL_Parameters(arParam1, arValue1);
                            // Each detail row's TourPlanDetailId drives one more query below, so
                            // the number of database calls grows with the number of detail rows.
                            DataSet dsetTpDetails = SqlHelper.ExecuteDataset(connString, CommandType.StoredProcedure, "TourPlan_Detail_Get_IsMeetingFinish_4_ClaimExpense_v2", colSqlParameters.ToArray());
                            // Only an empty detail list gives "No Records Found.". Detail rows
                            // that all lack travel data give a success response with an empty
                            // responseData instead.
                            if (dsetTpDetails.Tables.Count > 0 && dsetTpDetails.Tables[0].Rows.Count > 0)
                            {
                                foreach (DataRow dR in dsetTpDetails.Tables[0].Rows)
                                {
                                    string[] arParam11 = new string[] { "@EmployeeId", "@TourPlanId", "@TourPlanDetailsId" };
                                    object[] arValue11 = new object[] { employeeId, TourPlanId, Convert.ToInt64(dR["TourPlanDetailId"]) };
                                    colSqlParameters = new List<SqlParameter>();
                                    colSqlParameters = SqlHelper.Set_SQL_Parameters(arParam11, arValue11);
                                    // The travel procedure is expected to return at least six
                                    // tables, read by position: 0 names, 1 start time, 2 end time,
                                    // 3 route points, 4 distance, 5 daily allowance. Fewer tables
                                    // make the indexing below throw, failing the whole request.
                                    DataSet dsetTourDetails = SqlHelper.ExecuteDataset(connString, CommandType.StoredProcedure, "Tour_Travel_Details_Get_By_DateTime_And_EmployeeId_v2", colSqlParameters.ToArray());
                                    if (dsetTourDetails.Tables.Count > 0 && dsetTourDetails.Tables[0].Rows.Count > 0)
                                    {
                                        // A fresh dictionary and way-point list for each detail
                                        // row keep one row's keys away from the next. Adding the
                                        // same key twice to one dictionary would throw.
                                        jLstRoute = new List<Dictionary<string, object>>();
                                        jList = new Dictionary<string, object>();

                                        if (dsetTourDetails.Tables[0].Rows.Count > 0)
                                        {
                                            // The loop ends with break, so only the first row of
                                            // each of these tables is used.
                                            foreach (DataRow dR1 in dsetTourDetails.Tables[0].Rows)
                                            {
                                                jList.Add("TourPlanName", dR1["TourPlanName"].ToString());
                                                jList.Add("BusinessName", dR1["BusinessName"].ToString());
                                                jList.Add("FirstName", dR1["FirstName"].ToString());
                                                jList.Add("LastName", dR1["LastName"].ToString());
                                                jList.Add("Code", dR1["Code"].ToString());
                                                jList.Add("CustomerTypeName", dR1["CustomerTypeName"].ToString());
                                                jList.Add("OptionName", dR1["OptionName"].ToString());
                                                break;
                                            }
                                        }

                                        if (dsetTourDetails.Tables[1].Rows.Count > 0)
                                        {
                                            foreach (DataRow dR1 in dsetTourDetails.Tables[1].Rows)
                                            {
                                                // DBNull turns into "" through ToString, so a
                                                // missing start time is sent as an empty string.
                                                jList.Add("TourStartDateTime",
                                                   (string.IsNullOrEmpty(dR1["TourStartDateTime"].ToString()) ? "" :
                                                    dR1["TourStartDateTime"].ToString()));
                                                break;
                                            }
                                        }

                                        if (dsetTourDetails.Tables[2].Rows.Count > 0)
                                        {
                                            foreach (DataRow dR1 in dsetTourDetails.Tables[2].Rows)
                                            {
                                                jList.Add("TourEndDateTime", (string.IsNullOrEmpty(dR1["TourEndDateTime"].ToString()) ? "" : dR1["TourEndDateTime"].ToString()));
                                                break;
                                            }
                                        }

                                        // aLatLng, bLatLng and WayPoints are added only when route
                                        // points exist. Otherwise those keys are absent from the
                                        // entry.
                                        if (dsetTourDetails.Tables[3].Rows.Count > 0)
                                        {
                                            int rCnt = 0;
                                            DataTable dtroute = dsetTourDetails.Tables[3];
                                            // aLatLng is the first route point and bLatLng the
                                            // last, each written as "lat,lng" with an empty
                                            // coordinate sent as 0. For example, a first row with
                                            // Latitude 12.97 and an empty Longitude gives
                                            // "12.97,0". The numbers are rendered with the current
                                            // culture.
                                            jList.Add("aLatLng", ((Convert.ToString(dtroute.Rows[0]["Latitude"]) == "" ? 0.0 : Convert.ToDouble(dtroute.Rows[0]["Latitude"])) + "," + (Convert.ToString(dtroute.Rows[0]["Longitude"]) == "" ? 0.0 : Convert.ToDouble(dtroute.Rows[0]["Longitude"]))));
                                            jList.Add("bLatLng", ((Convert.ToString(dtroute.Rows[dtroute.Rows.Count - 1]["Latitude"]) == "" ? 0.0 : Convert.ToDouble(dtroute.Rows[dtroute.Rows.Count - 1]["Latitude"])) + "," + (Convert.ToString(dtroute.Rows[dtroute.Rows.Count - 1]["Longitude"]) == "" ? 0.0 : Convert.ToDouble(dtroute.Rows[dtroute.Rows.Count - 1]["Longitude"]))));
                                            foreach (DataRow dR2 in dtroute.Rows)
                                            {
                                                // Way points are the rows strictly between the first
                                                // and the last. With 4 rows, rows 1 and 2 become way
                                                // points. With 1 or 2 rows the list is empty, and a
                                                // single row serves as both endpoints.
                                                if (rCnt > 0 && rCnt != dtroute.Rows.Count - 1)
                                                {
                                                    jListmain = new Dictionary<string, object>();
                                                    // Way-point coordinates pass through as text,
                                                    // without the empty-to-zero substitution used for
                                                    // the endpoints.
                                                    jListmain.Add("aLat", Convert.ToString(dR2["Latitude"]));
                                                    jListmain.Add("bLng", Convert.ToString(dR2["Longitude"]));
                                                    jLstRoute.Add(jListmain);
                                                }
                                                rCnt = rCnt + 1;
                                            }
                                            jList.Add("WayPoints", jLstRoute);
                                        }

                                        // Distance comes from the first column of table 4's first
                                        // row. It is sent as text, and only positive values are
                                        // added to tKM.
                                        if (dsetTourDetails.Tables[4].Rows.Count > 0 && dsetTourDetails.Tables[4].Rows[0][0] != DBNull.Value)
                                        {
                                            jList.Add("KM", Convert.ToString(dsetTourDetails.Tables[4].Rows[0][0]));
                                            if (Convert.ToDouble(dsetTourDetails.Tables[4].Rows[0][0]) > 0)
                                            {
                                                tKM = tKM + Convert.ToDouble(dsetTourDetails.Tables[4].Rows[0][0]);
                                            }
                                        }

                                        if (dsetTourDetails.Tables[5].Rows.Count > 0 && dsetTourDetails.Tables[5].Rows[0]["DA"] != DBNull.Value)
                                        {
                                            // tDA is assigned rather than added, so TotalDA
                                            // reflects the last detail row with a non-null DA; for
                                            // example, 150 then 200 reports "200". The value is
                                            // converted to a whole number.
                                            tDA = Convert.ToInt64(dsetTourDetails.Tables[5].Rows[0]["DA"]);
                                        }
                                        jLst.Add(jList);

                                        // The other-expense totals depend only on TourPlanId and
                                        // are fetched again for each detail row that has travel
                                        // data.
                                        TotalOtherExpense = Get_OtherExpense_Total(Convert.ToInt64(TourPlanId), connString);
                                        TotalApprovedAmount = Get_OtherExpense_Total_ApprovedAmount(Convert.ToInt64(TourPlanId), connString);
                                    }
                                }

                                jListmain = new Dictionary<string, object>();
                                jListmain.Add("responseData", jLst);
                                jListmain.Add("Status", "success");
                                jListmain.Add("TotalDA", tDA.ToString());
                                jListmain.Add("TotalOtherExpense", TotalOtherExpense.ToString());
                                // TotalApprovedAmount is added as a double, so it serializes as a
                                // JSON number while the other totals are strings.
                                jListmain.Add("TotalApprovedAmount", TotalApprovedAmount);

                                // Offline field expenses take positional values: TourPlanId as
                                // text and the employee id as a long. A non-numeric employee id
                                // throws here.
                                DataSet dsetMonthly = SqlHelper.ExecuteDataset(connString, "Offline_Field_Expenses_By_BM", TourPlanId,
                                 Convert.ToInt64(employeeId));

                                // The four keys below appear only when offline expense rows exist,
                                // so the client has to treat them as optional.
                                if (dsetMonthly.Tables[0].Rows.Count > 0)
                                {
                                    // declare and initialize
                                    Decimal TotalFare = 0;
                                    Decimal TotalKM = 0;
                                    foreach (DataRow drmonth in dsetMonthly.Tables[0].Rows)
                                    {
                                        // A null Fare or DistanceInKM makes Convert.ToDecimal
                                        // throw and fails the request. The sums are added as
                                        // decimals, so they serialize as JSON numbers.
                                        TotalFare = TotalFare + Convert.ToDecimal(drmonth["Fare"]);
                                        TotalKM = TotalKM + Convert.ToDecimal(drmonth["DistanceInKM"]);
                                    }

                                    DataSet dsetemp = new DataSet();
                                    // The GPS flag is read from the first row without a row-count
                                    // check, so an employee with no row here makes the request
                                    // fail.
                                    dsetemp = SqlHelper.ExecuteDataset(connString, "EmployeeMaster_Get_ISGPSStatus_By_EmployeeId", employeeId);
                                    jListmain.Add("IsGpsEnable", dsetemp.Tables[0].Rows[0]["IsGpsEnable"].ToString());
                                    jListmain.Add("Fare", TotalFare);
                                    jListmain.Add("DistanceInKM", TotalKM);
                                    jListmain.Add("TourPlanId", TourPlanId);


                                }
                                jLstmain.Add(jListmain);
                                jSonData = jSerializer.Serialize(jLstmain);
                                // Same ampersand unescaping as in the month search.
                                jSonData = jSonData.Replace("\\u0026", "&");
                            }
                            else
                                throw new Exception("No Records Found.");
                        }
                        else
                            throw new Exception("Invalid SessionId or SessionId is not valid.");
                    }
                    else
                        throw new Exception("Invalid SessionId or EmployeeId.");
                }
                else
                    throw new Exception(requestData);
            }
            catch (Exception ex)
            {
                // As in the other methods, the error entry is appended to jLst, which may already
                // hold entries added before the failure.
                jList = new Dictionary<string, object>();
                jList.Add("Status", "error");
                jList.Add("StatusMsg", ex.Message.ToString());
                jLst.Add(jList);
                jSonData = jSerializer.Serialize(jLst);
            }
            return jSonData.Replace("u0026", "&");
        }



        /// <summary>
        /// Lists tours for a month whose claims are submitted but not yet approved. The caller is
        /// authenticated with EmployeeId and SessionID, while tours are looked up and classified
        /// for BMEmployeeId, so the tours returned belong to BMEmployeeId rather than to the
        /// caller. Success output is {responseData: [entries with TourPlanDate, BPCount,
        /// TourPlanName, TourPlanId, Status], Status: "success"}.
        /// </summary>
        public string BM_Expense_Approval_Search_Tour_By_MonthYear_v2(string requestData)
        {

            string jSonData = "";
            JavaScriptSerializer jSerializer = new JavaScriptSerializer();
            List<Dictionary<string, object>> jLst = new List<Dictionary<string, object>>();
            List<Dictionary<string, object>> jLstRow = new List<Dictionary<string, object>>();
            Dictionary<string, object> jList;
            List<Dictionary<string, object>> jLstmain = new List<Dictionary<string, object>>();

            try
            {
                Dictionary<string, object> jListmain;
                DataSet dsData = Helper.convertJsonStringToDataSet(requestData);
                if (dsData.Tables[0].Rows.Count > 0)
                {
                    DataTable dtModel = dsData.Tables[0];
                    //Check Null or Empty Parameters...
                    if (!dtModel.Columns.Contains("EmployeeId") ||
                        !dtModel.Columns.Contains("SessionID") ||
                        !dtModel.Columns.Contains("DeviceID") ||
                        !dtModel.Columns.Contains("BMEmployeeId") ||
                        !dtModel.Columns.Contains("TourPlanMonth") ||
                        !dtModel.Columns.Contains("TourPlanYear"))
                    {

                        // Missing columns are reported in the order EmployeeId, SessionID,
                        // DeviceID, BMEmployeeId, TourPlanMonth, TourPlanYear.
                        if (!dtModel.Columns.Contains("EmployeeId"))
                            throw new Exception("EmployeeId Missing");
                        else if (!dtModel.Columns.Contains("SessionID"))
                            throw new Exception("SessionId Missing");
                        else if (!dtModel.Columns.Contains("DeviceID"))
                            throw new Exception("DeviceID Missing");
                        else if (!dtModel.Columns.Contains("BMEmployeeId"))
                            throw new Exception("BMEmployeeId Missing");
                        else if (!dtModel.Columns.Contains("TourPlanMonth"))
                            throw new Exception("TourPlanMonth Missing");
                        else if (!dtModel.Columns.Contains("TourPlanYear"))
                            throw new Exception("TourPlanYear Missing");


                    }

                    string employeeId = Convert.ToString(dtModel.Rows[0]["EmployeeId"]);
                    string sessionid = Convert.ToString(dtModel.Rows[0]["SessionId"]);
                    string TourPlanMonth = Convert.ToString(dtModel.Rows[0]["TourPlanMonth"]);
                    string TourPlanYear = Convert.ToString(dtModel.Rows[0]["TourPlanYear"]);
                    // BMEmployeeId is read as text and later converted with Convert.ToInt64 for
                    // each tour, so a non-numeric value fails the request once any tour is found.
                    string BMEmployeeId = Convert.ToString(dtModel.Rows[0]["BMEmployeeId"]);

                    //Validate Session
                    string[] arParam = new string[] { "@EmployeeId" };
                    object[] arValue = new object[] { employeeId };
                    List<SqlParameter> colSqlParameters = new List<SqlParameter>();
                    colSqlParameters = SqlHelper.Set_SQL_Parameters(arParam, arValue);
                    Object objresult = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure,
                                                             "Login_Get_By_EmployeeId_4_App_Authentication", colSqlParameters.ToArray());
                    if (objresult != null)
                    {
                        string[] arRes = Convert.ToString(objresult).Split('|');

                        // The session being checked is the caller's own, not BMEmployeeId's.
                        if (Helper.Generate_N_Validate_Session(arRes[0], arRes[1]) == sessionid)
                        {
                            string[] arParam1 = new string[] { "@EmployeeId", "@TourPlanMonth", "@TourPlanYear" };
                            // BMEmployeeId, not the caller's id, fills @EmployeeId.
                            object[] arValue1 = new object[] { BMEmployeeId, TourPlanMonth, TourPlanYear };
                            colSqlParameters = new List<SqlParameter>();
                            colSqlParameters = SqlHelper.Set_SQL_Parameters(arParam1, arValue1);
                            DataSet dset = SqlHelper.ExecuteDataset(connString, CommandType.StoredProcedure,
                                "TourPlan_Get_By_RM_From_BMID_TourMonthYear_v2_BM_New_1", colSqlParameters.ToArray());

                            if (dset.Tables.Count > 0 && dset.Tables[0].Rows.Count > 0)
                            {
                                foreach (DataRow dr1 in dset.Tables[0].Rows)
                                {
                                    // Each tour costs up to two more procedure calls through the
                                    // status helper, which runs its own queries with the same
                                    // connection string.
                                    string Status = Employee_TourPlan_Executed_Status_v2(Convert.ToInt64(BMEmployeeId),
                                        Convert.ToInt64(dr1["TourPlanId"]), connString);

                                    // Only "Claimed" passes, meaning IsClaimed true with
                                    // IsApproved 0. "Claimed & Approved", "UnClaimed", "Upcoming"
                                    // and "Fail" tours are left out. For example, a month with
                                    // three tours of which one is claimed and pending returns one
                                    // entry.
                                    if (Status == "Claimed")
                                    {

                                        jList = new Dictionary<string, object>();
                                        // Only four named columns are copied, whatever else the
                                        // procedure returns. Keys in each entry follow the
                                        // procedure's column order, with Status inserted right
                                        // after TourPlanId.
                                        foreach (DataColumn Col in dset.Tables[0].Columns)
                                        {
                                            if (Col.ColumnName == "TourPlanDate")
                                            {
                                                // A null date becomes "" here rather than throwing.
                                                jList.Add(Col.ColumnName.Trim(),
                                                   (dr1[Col] != DBNull.Value? Convert.ToDateTime(dr1[Col]).ToString("dd/MM/yyyy") : "") );
                                            }
                                            else if (Col.ColumnName == "BPCount" ||
                                                Col.ColumnName == "TourPlanName")
                                            {
                                                // BPCount and TourPlanName are sent as text, with a
                                                // null value sent as "".
                                                jList.Add(Col.ColumnName.Trim(),
                                                   (dr1[Col]==DBNull.Value?"": Convert.ToString(dr1[Col])) );
                                            }
                                            else if (Col.ColumnName == "TourPlanId")
                                            {
                                                jList.Add(Col.ColumnName.Trim(),
                                                   (dr1[Col] == DBNull.Value ? "" : Convert.ToString(dr1[Col])) );
                                                jList.Add("Status", Status);
                                            }
                                        }
                                        jLst.Add(jList);
                                    }
                                                                        
                                }

                                // If tours exist but none is pending, the result is an error entry
                                // "No Records Found" built without throwing. An empty tour query
                                // instead throws "No Records Found." with a period.
                                if (jLst.Count() > 0)
                                {
                                    jListmain = new Dictionary<string, object>();
                                    jListmain.Add("responseData", jLst);
                                    jListmain.Add("Status", "success");
                                    jLstmain.Add(jListmain);
                                }
                                else
                                {
                                    jListmain = new Dictionary<string, object>();
                                    jListmain.Add("StatusMsg", "No Records Found");
                                    jListmain.Add("Status", "error");
                                    jLstmain.Add(jListmain);
                                }

                                jSonData = jSerializer.Serialize(jLstmain);
                                jSonData = jSonData.Replace("\\u0026", "&");
                            }
                            else
                                throw new Exception("No Records Found.");
                        }
                        else
                            throw new Exception("Invalid SessionId or SessionId is not valid.");
                    }
                    else
                        throw new Exception("Invalid SessionId or EmployeeId.");
                }
                else
                    throw new Exception(requestData);
            }
            catch (Exception ex)
            {
                // Any exception, including ones raised inside the tour loop, ends here with a
                // single Status "error" entry.
                jList = new Dictionary<string, object>();
                jList.Add("Status", "error");
                jList.Add("StatusMsg", ex.Message.ToString());
                jLst.Add(jList);
                jSonData = jSerializer.Serialize(jLst);
            }
            return jSonData.Replace("u0026", "&");
        }

    }
}
