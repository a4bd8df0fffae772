/*
 * Serves tour plan and field visit requests from a mobile app over the service contract: each
 * public method takes a JSON string, turns it into a DataSet, and reads its parameters from the
 * first row of the first table. Each public method then does the same session check. It fetches a
 * pipe-separated value for the employee through Login_Get_By_EmployeeId_4_App_Authentication, runs
 * the two parts through Helper.Generate_N_Validate_Session, and compares the result with the
 * SessionId sent by the client before it touches any tour data. Results are built as lists of
 * string-keyed dictionaries and serialized with JavaScriptSerializer. Every failure, including
 * validation, is thrown as an Exception whose message becomes the StatusMsg of a single
 * {"Status":"error"} entry. The protected helpers are small stored-procedure lookups about "other
 * field work"; the day-plan listing uses one of them to refuse a day already taken by such work.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.Data.SqlClient;
using System.Data;
using System.Web.Script.Serialization;
using System.ServiceModel.Activation;
using Newtonsoft.Json;
using System.Net.Mail;
using Newtonsoft.Json.Linq;

using System.Device.Location;
using System.Web;
using System.Security.Cryptography.X509Certificates;

namespace SynoLia
{
    // NOTE: You can use the "Rename" command on the "Refactor" menu to change the class name "Service1" in code, svc and config file together.
    // NOTE: In order to launch WCF Test Client for testing this service, please select Service1.svc or Service1.svc.cs at the Solution Explorer and start debugging.
    public partial class Service1 : IService1
    {
        /// <summary>
        /// Builds the list of businesses for one tour plan as seen by an approving manager. It runs
        /// two stored procedures with the same three arguments and flattens both results into one
        /// responseData list. Rows from the first procedure get TPDEIsApproved "1" and rows from
        /// the second get "0". The result is {"responseData":[...],"Status":"success"} wrapped in a
        /// one-element array. Nothing is returned unless the first procedure yields at least one
        /// row.
        /// </summary>
        public string RM_TourPlan_Update_v2(string requestData)
        {
            string jsonString = "";
            JavaScriptSerializer serializer = new JavaScriptSerializer();

            // Outer array wrapper; on success it holds exactly one dictionary with responseData
            // and Status.
            List<Dictionary<string, object>> TOuterResponse = new List<Dictionary<string, object>>();

            Dictionary<string, object> TResponse;

            // Shared by the success and error paths. If an exception is thrown after some rows
            // were added, those rows are serialized ahead of the error entry.
            List<Dictionary<string, object>> TRows = new List<Dictionary<string, object>>();
            try
            {
                Dictionary<string, object> TOuterResponse2;
                // The request must deserialize to at least one table. A request whose first table
                // has no rows goes to the else branch and is rejected there.
                DataSet ds = Helper.convertJsonStringToDataSet(requestData);
                if (ds.Tables[0].Rows.Count > 0)
                {
                    DataTable dt = ds.Tables[0];

                    // Only the presence of these columns is checked here, not their values. An
                    // empty or non-numeric TourPlanId only fails later at Convert.ToInt64, and
                    // that failure lands in the catch as an error response.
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
                    if (!dt.Columns.Contains("TourPlanId"))
                    {
                        throw new Exception("TourPlanId Missing");
                    }
                    if (!dt.Columns.Contains("BMEmployeeId"))
                    {
                        throw new Exception("BMEmployeeId Missing");
                    }

                    // The check above looks for "SessionID" while this line reads "SessionId".
                    // DataTable name lookups fall back to a case-insensitive match, so both
                    // resolve to the same column. Only the first row of the request is ever read.
                    string employeeId = Convert.ToString(dt.Rows[0]["EmployeeId"]);
                    string sessionId = Convert.ToString(dt.Rows[0]["SessionId"]);
                    string tourPlanId = Convert.ToString(dt.Rows[0]["TourPlanId"]);
                    string BMEmployeeId = Convert.ToString(dt.Rows[0]["BMEmployeeId"]);
                    string[] names = new string[] { "@EmployeeId" };
                    object[] values = new object[] { employeeId };


                    List<SqlParameter> SQLParameters = new List<SqlParameter>();
                    SQLParameters = SqlHelper.Set_SQL_Parameters(names, values);
                    // The returned scalar is expected to be a '|'-separated string. If it has
                    // fewer than two parts, res[1] throws IndexOutOfRangeException, which the
                    // catch reports as an error.
                    object scalarResult = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", SQLParameters.ToArray());
                    if (scalarResult != null)
                    {
                        string[] res = Convert.ToString(scalarResult).Split('|');
                        // The session token is recomputed from the two stored parts and must match
                        // the client's SessionId exactly (ordinal string equality), otherwise the
                        // request is refused.
                        if (Helper.Generate_N_Validate_Session(res[0], res[1]) == sessionId)
                        {
                            // SqlHelper.ExecuteDataset is called here with positional values
                            // rather than named SqlParameters, so the order tourPlanId,
                            // employeeId, BMEmployeeId must match the procedure's parameter order.
                            DataSet dsPending_For_ApprovalList = SqlHelper.ExecuteDataset(connString, "TourPlan_Detail_Get_By_TourPlanId_v2_RM_1",
                                                                                        Convert.ToInt64(tourPlanId),
                                                                                        employeeId,
                                                                                        BMEmployeeId
                                                                                        );
                            // Second query with identical arguments. Its rows are appended after
                            // the first set and marked as not approved.
                            DataSet dsPending_For_ApprovalList_N = SqlHelper.ExecuteDataset(connString, "TourPlan_Detail_Get_By_TourPlanId_v2_RM_1_N",
                                                                                        Convert.ToInt64(tourPlanId),
                                                                                        employeeId,
                                                                                        BMEmployeeId
                                                                                        );
                            // The success path depends only on the first result set having rows.
                            // An empty first set raises "No Records Found." even if the second set
                            // has rows.
                            if (dsPending_For_ApprovalList.Tables.Count > 0 && dsPending_For_ApprovalList.Tables[0].Rows.Count > 0)
                            {


                                // Each output row echoes the requested tourPlanId rather than a
                                // value from the row. The database column CustomerType is exposed
                                // under the key CustomerTypeId.
                                foreach (DataRow dr in dsPending_For_ApprovalList.Tables[0].Rows)
                                {
                                    TResponse = new Dictionary<string, object>();
                                    TResponse.Add("TourPlanId", tourPlanId);
                                    TResponse.Add("TourPlanDetailId", Convert.ToString(dr["TourPlanDetailId"]));
                                    TResponse.Add("BusinessPartnerId", Convert.ToString(dr["BusinessPartnerId"]));
                                    TResponse.Add("Code", Convert.ToString(dr["Code"]));
                                    TResponse.Add("FirstName", Convert.ToString(dr["FirstName"]));
                                    TResponse.Add("LastName", Convert.ToString(dr["LastName"]));
                                    TResponse.Add("BusinessName", Convert.ToString(dr["BusinessName"]));
                                    TResponse.Add("PreferredDay", Convert.ToString(dr["PreferredDay"]));
                                    TResponse.Add("CustomerTypeName", Convert.ToString(dr["CustomerTypeName"]));
                                    TResponse.Add("CustomerTypeId", Convert.ToString(dr["CustomerType"]));
                                    // The approval flag is not read from the row; it is fixed by
                                    // which procedure produced the row.
                                    TResponse.Add("TPDEIsApproved", "1");
                                    TRows.Add(TResponse);
                                }
                                // Runs only inside the branch where the first set had rows, so its
                                // rows are always listed after the approved ones.
                                foreach (DataRow dr in dsPending_For_ApprovalList_N.Tables[0].Rows)
                                {
                                    TResponse = new Dictionary<string, object>();
                                    TResponse.Add("TourPlanId", tourPlanId);
                                    TResponse.Add("TourPlanDetailId", Convert.ToString(dr["TourPlanDetailId"]));
                                    TResponse.Add("BusinessPartnerId", Convert.ToString(dr["BusinessPartnerId"]));
                                    TResponse.Add("Code", Convert.ToString(dr["Code"]));
                                    TResponse.Add("FirstName", Convert.ToString(dr["FirstName"]));
                                    TResponse.Add("LastName", Convert.ToString(dr["LastName"]));
                                    TResponse.Add("BusinessName", Convert.ToString(dr["BusinessName"]));
                                    TResponse.Add("PreferredDay", Convert.ToString(dr["PreferredDay"]));
                                    TResponse.Add("CustomerTypeName", Convert.ToString(dr["CustomerTypeName"]));
                                    TResponse.Add("CustomerTypeId", Convert.ToString(dr["CustomerType"]));
                                    TResponse.Add("TPDEIsApproved", "0");
                                    TRows.Add(TResponse);
                                }
                                // TRows is shared, so the responseData list holds the approved
                                // rows followed by the unapproved rows, in procedure order.
                                TOuterResponse2 = new Dictionary<string, object>();
                                TOuterResponse2.Add("responseData", TRows);
                                TOuterResponse2.Add("Status", "success");
                                TOuterResponse.Add(TOuterResponse2);
                                jsonString = serializer.Serialize(TOuterResponse);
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
                    // An empty first table makes the raw request text itself the error message, so
                    // the client gets its own input echoed back in StatusMsg.
                    throw new Exception(requestData);
                }
            }
            catch (Exception ex)
            {
                // Error shape shared by the endpoints: an array whose last entry is
                // {"Status":"error","StatusMsg":message}.
                TResponse = new Dictionary<string, object>();

                TResponse.Add("Status", "error");
                TResponse.Add("StatusMsg", ex.Message.ToString());
                TRows.Add(TResponse);
                jsonString = serializer.Serialize(TRows);
            }
            // Applied on both paths. On the success path no escaped ampersands remain, so this
            // mostly affects error text; any literal "u0026" in a message is replaced by '&'.
            return jsonString.Replace("u0026", "&");
        }
        /// <summary>
        /// Lists one employee's tour plans for a given month and year for editing. Each row is
        /// projected column by column, so only a fixed set of column names is passed through. The
        /// EmployeeId value is replaced by a name looked up per plan. Validation, session check and
        /// error handling follow the same pattern as the other endpoints.
        /// </summary>
        public string TourPlan_Search_By_ZM_By_TourDate_4_Edit_v2(string requestData)
        {
            string jsonString = "";
            JavaScriptSerializer serializer = new JavaScriptSerializer();

            List<Dictionary<string, object>> TOuterResponse = new List<Dictionary<string, object>>();

            Dictionary<string, object> TResponse;

            List<Dictionary<string, object>> TRows = new List<Dictionary<string, object>>();
            try
            {
                Dictionary<string, object> TOuterResponse2;
                DataSet ds = Helper.convertJsonStringToDataSet(requestData);
                if (ds.Tables[0].Rows.Count > 0)
                {
                    DataTable dt = ds.Tables[0];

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
                    if (!dt.Columns.Contains("TourPlanMonth"))
                    {
                        throw new Exception("TourPlanMonth Missing");
                    }
                    if (!dt.Columns.Contains("TourPlanYear"))
                    {
                        throw new Exception("TourPlanYear Missing");
                    }

                    string employeeId = Convert.ToString(dt.Rows[0]["EmployeeId"]);
                    string sessionId = Convert.ToString(dt.Rows[0]["SessionId"]);
                    // Month and year are passed on as strings. Their format and range are left to
                    // the stored procedure, which receives them as @TourPlanMonth and
                    // @TourPlanYear.
                    string tourPlanMonth = Convert.ToString(dt.Rows[0]["TourPlanMonth"]);
                    string tourPlanYear = Convert.ToString(dt.Rows[0]["TourPlanYear"]);

                    string[] names = new string[] { "@EmployeeId" };
                    object[] values = new object[] { employeeId };


                    List<SqlParameter> SQLParameters = new List<SqlParameter>();
                    SQLParameters = SqlHelper.Set_SQL_Parameters(names, values);
                    object scalarResult = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", SQLParameters.ToArray());
                    if (scalarResult != null)
                    {
                        string[] res = Convert.ToString(scalarResult).Split('|');
                        // Same session rule as elsewhere: the recomputed token must equal the
                        // client's SessionId exactly.
                        if (Helper.Generate_N_Validate_Session(res[0], res[1]) == sessionId)
                        {
                            string[] names1 = new string[] {
                                "@EmployeeId",
                                "@TourPlanMonth",
                                "@TourPlanYear"
                            };
                            object[] values1 = new object[] {
                                employeeId,
                                tourPlanMonth,
                                tourPlanYear
                            };

                            // A fresh parameter list is built for the search, because the earlier
                            // list was bound to the login lookup.
                            SQLParameters = new List<SqlParameter>();
                            SQLParameters = SqlHelper.Set_SQL_Parameters(names1, values1);
                            DataSet dsSearch = SqlHelper.ExecuteDataset(connString, CommandType.StoredProcedure, "TourPlan_Get_By_RM_From_RMID_TourMonthYear_v2", SQLParameters.ToArray());
                            if (dsSearch.Tables.Count > 0 && dsSearch.Tables[0].Rows.Count > 0)
                            {
                                foreach (DataRow dr in dsSearch.Tables[0].Rows)
                                {
                                    TResponse = new Dictionary<string, object>();
                                    // Output keys follow the result set's column order. Any column
                                    // not named below is silently left out of the response.
                                    foreach (DataColumn dc in dsSearch.Tables[0].Columns)
                                    {
                                        // Dates are formatted day first, e.g. a stored date of the
                                        // 5th of March comes out as "05/03/" followed by the
                                        // four-digit year. A null date becomes "".
                                        if (dc.ColumnName == "TourPlanDate")
                                            TResponse.Add(dc.ColumnName, (dr[dc] != DBNull.Value ? Convert.ToDateTime(dr[dc]).ToString("dd/MM/yyyy") : ""));
                                        else if (dc.ColumnName == "BPCount"
                                                    || dc.ColumnName == "TourPlanName"
                                                    || dc.ColumnName == "TourPlanId"
                                                    || dc.ColumnName == "IsApproved"
                                                    || dc.ColumnName == "Remark"
                                            )
                                            TResponse.Add(dc.ColumnName, (dr[dc] != DBNull.Value ? Convert.ToString(dr[dc]) : ""));
                                        else if (dc.ColumnName == "EmployeeId")
                                        {
                                            // One extra database round trip per row, using that
                                            // row's TourPlanId. The lookup runs before the null
                                            // test on EmployeeId, so a null TourPlanId throws here
                                            // even when EmployeeId is null. When EmployeeId is
                                            // non-null, the key EmployeeId carries the looked-up
                                            // text, not the id.
                                            string employeeName = Convert.ToString(SqlHelper.ExecuteScalar(connString, "TourPlan_Get_By_ZM_From_TourPlanId", Convert.ToInt64(dr["TourPlanId"])));
                                            TResponse.Add(dc.ColumnName, (dr[dc] != DBNull.Value ? Convert.ToString(employeeName) : ""));
                                        }
                                    }
                                    TRows.Add(TResponse);
                                }
                                TOuterResponse2 = new Dictionary<string, object>();
                                TOuterResponse2.Add("responseData", TRows);
                                // Both keys refer to the same list instance, so the serialized
                                // JSON repeats the identical row array under responseData and
                                // EmployeeDetails.
                                TOuterResponse2.Add("EmployeeDetails", TRows);
                                TOuterResponse2.Add("Status", "success");
                                TOuterResponse.Add(TOuterResponse2);
                                jsonString = serializer.Serialize(TOuterResponse);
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
                TResponse = new Dictionary<string, object>();

                TResponse.Add("Status", "error");
                TResponse.Add("StatusMsg", ex.Message.ToString());
                TRows.Add(TResponse);
                jsonString = serializer.Serialize(TRows);
            }
            // Same ampersand handling as the other endpoints; see the success path above.
            return jsonString.Replace("u0026", "&");
        }
        /// <summary>
        /// Returns the visit list of one employee's tour plan for a given day. It first refuses the
        /// day if other field work is booked for it, then finds the tour plan for the date and
        /// lists that plan's detail rows. It also adds whether a claim exists and the meeting
        /// completion value. The response key here is tourdetailData rather than responseData.
        /// </summary>
        public string TourPlan_Get_List_By_EmployeeId_N_TourPlanDate_v2(string requestData)
        {
            string jsonString = "";
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            // Lifts JavaScriptSerializer's default length cap. Without this a long day's visit
            // list, with coordinates and names per row, could make Serialize throw and the client
            // would receive an error instead of data.
            serializer.MaxJsonLength = Int32.MaxValue;

            List<Dictionary<string, object>> TOuterResponse = new List<Dictionary<string, object>>();
            // Separate list used only for errors, so an error response here contains just the
            // error entry and never partial visit rows.
            List<Dictionary<string, object>> TOuterResponse1 = new List<Dictionary<string, object>>();

            Dictionary<string, object> TResponse;

            List<Dictionary<string, object>> TRows = new List<Dictionary<string, object>>();
            try
            {
                Dictionary<string, object> TOuterResponse2;
                DataSet ds = Helper.convertJsonStringToDataSet(requestData);
                if (ds.Tables[0].Rows.Count > 0)
                {
                    DataTable dt = ds.Tables[0];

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

                    string employeeId = Convert.ToString(dt.Rows[0]["EmployeeId"]);
                    string sessionId = Convert.ToString(dt.Rows[0]["SessionId"]);

                    string[] names = new string[] { "@EmployeeId" };
                    object[] values = new object[] { employeeId };


                    List<SqlParameter> SQLParameters = new List<SqlParameter>();
                    SQLParameters = SqlHelper.Set_SQL_Parameters(names, values);
                    object scalarResult = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", SQLParameters.ToArray());
                    if (scalarResult != null)
                    {
                        string[] res = Convert.ToString(scalarResult).Split('|');
                        if (Helper.Generate_N_Validate_Session(res[0], res[1]) == sessionId)
                        {
                            long tourPlanId = 0;
                            // TourPlanDate is not in the column checks above. If it is missing,
                            // the row indexer throws; if it is not exactly two-digit day,
                            // two-digit month, four-digit year with slashes, ParseExact throws.
                            // Either way the catch turns it into an error response.
                            DateTime tourPlanDate = DateTime.ParseExact(Convert.ToString(dt.Rows[0]["TourPlanDate"]), "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture);
                            string[] names1 = new string[] {
                                "@TourPlanDate",
                                "@EmployeeId"
                            };
                            object[] values1 = new object[] {
                                tourPlanDate,
                                employeeId
                            };


                            SQLParameters = new List<SqlParameter>();
                            SQLParameters = SqlHelper.Set_SQL_Parameters(names1, values1);
                            // Runs before the visit lookup. If any other field work is booked for
                            // that date, its name becomes the error message, so StatusMsg carries
                            // the field work name and no visits are returned. An empty result,
                            // including a swallowed database failure inside the helper, lets the
                            // request continue.
                            string fieldWork = Check_Employee_TourPlan_Has_OtherFieldWork(tourPlanDate, Convert.ToInt64(employeeId));
                            if (!string.IsNullOrEmpty(fieldWork))
                            {
                                throw new Exception(fieldWork);
                            }
                            // The parameter list built just above, holding @TourPlanDate and
                            // @EmployeeId, is used here; the field work check builds its own
                            // parameters.
                            DataSet ds_Visit = SqlHelper.ExecuteDataset(connString, CommandType.StoredProcedure, "TourPlan_Get_by_TourPlanDate_4_APP_v2", SQLParameters.ToArray());
                            if (ds_Visit.Tables.Count > 0 && ds_Visit.Tables[0].Rows.Count > 0)
                            {
                                // The inner loop breaks after its first pass, so each row just
                                // assigns its TourPlanId. With rows carrying 10 then 12,
                                // tourPlanId ends as 12: the last row wins.
                                foreach (DataRow dr in ds_Visit.Tables[0].Rows)
                                {
                                    foreach (DataColumn dc in ds_Visit.Tables[0].Columns)
                                    {
                                        tourPlanId = Convert.ToInt64(dr["TourPlanId"]);
                                        break;
                                    }
                                }

                                string[] names2 = new string[] {
                                    "@TourPlanId",
                                    "@EmployeeId"
                                };
                                object[] values2 = new object[] {
                                    tourPlanId,
                                    employeeId
                                };


                                SQLParameters = new List<SqlParameter>();
                                SQLParameters = SqlHelper.Set_SQL_Parameters(names2, values2);
                                // Detail rows are optional. If this returns nothing,
                                // tourdetailData is an empty array but Status is still "success",
                                // because the "No Records Found." check applies only to the plan
                                // lookup.
                                DataSet ds_TourPlanDetail = SqlHelper.ExecuteDataset(connString, CommandType.StoredProcedure, "TourPlan_Detail_Get_by_TourPlanId_4_APP_v2_BM_NEW", SQLParameters.ToArray());
                                if (ds_TourPlanDetail.Tables.Count > 0 && ds_TourPlanDetail.Tables[0].Rows.Count > 0)
                                {
                                    foreach (DataRow dr in ds_TourPlanDetail.Tables[0].Rows)
                                    {
                                        TResponse = new Dictionary<string, object>();
                                        // DBNull values are replaced by "" so the JSON carries an
                                        // empty string instead of a null for each of these fields.
                                        TResponse.Add("TourPlanDetailId", dr["TourPlanDetailId"] == DBNull.Value ? "" : dr["TourPlanDetailId"]);
                                        TResponse.Add("TourPlanId", dr["TourPlanId"] == DBNull.Value ? "" : dr["TourPlanId"]);
                                        TResponse.Add("BusinessPartnerId", dr["BusinessPartnerId"] == DBNull.Value ? "" : dr["BusinessPartnerId"]);
                                        TResponse.Add("Code", dr["Code"] == DBNull.Value ? "" : dr["Code"]);
                                        TResponse.Add("FirstName", dr["FirstName"] == DBNull.Value ? "" : dr["FirstName"]);
                                        TResponse.Add("LastName", dr["LastName"] == DBNull.Value ? "" : dr["LastName"]);
                                        TResponse.Add("BusinessName", dr["BusinessName"] == DBNull.Value ? "" : dr["BusinessName"]);
                                        TResponse.Add("CustomerType", dr["CustomerType"] == DBNull.Value ? "" : dr["CustomerType"]);
                                        TResponse.Add("BPIsApproved", dr["BPIsApproved"] == DBNull.Value ? "" : dr["BPIsApproved"]);
                                        TResponse.Add("Latitude", dr["Latitude"] == DBNull.Value ? "" : dr["Latitude"]);
                                        TResponse.Add("Longitude", dr["Longitude"] == DBNull.Value ? "" : dr["Longitude"]);
                                        TResponse.Add("Mobile", dr["Mobile"] == DBNull.Value ? "" : dr["Mobile"]);
                                        TResponse.Add("CustomerTypeName", dr["CustomerTypeName"] == DBNull.Value ? "" : dr["CustomerTypeName"]);
                                        // A missing meeting flag is reported as false rather than
                                        // "", so the client always gets a boolean-like value here.
                                        TResponse.Add("IsMeetingFinished", dr["IsMeetingFinished"] == DBNull.Value ? (object)false : dr["IsMeetingFinished"]);
                                        // Falls back to StateName when AreaName is null. StateName
                                        // is passed through as is, without its own null check.
                                        TResponse.Add("AreaName", dr["AreaName"] == DBNull.Value ? dr["StateName"] : dr["AreaName"]);
                                        TRows.Add(TResponse);
                                    }
                                }





                                string[] names3 = new string[] {
                                            "@TourPlanId",
                                            "@EmployeeId"
                                        };
                                object[] values3 = new object[] {
                                            tourPlanId,
                                            employeeId
                                        };
                                // Both scalar calls below receive the same @TourPlanId and
                                // @EmployeeId list, holding the tourPlanId chosen from the plan
                                // rows above.
                                SQLParameters = new List<SqlParameter>();
                                SQLParameters = SqlHelper.Set_SQL_Parameters(names3, values3);
                                // Convert.ToInt32 turns a null scalar, for example from an empty
                                // result, into 0, so IsClaim is 0 when the procedure returns
                                // nothing.
                                int isClaim = Convert.ToInt32(SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Claim_Detail_Get_By_TourPlanID", SQLParameters.ToArray()));

                                object toCheckAllMeetingFinished = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "TourPlan_Detail_Get_Meeting_N_TourPlan_Count", SQLParameters.ToArray());

                                TOuterResponse2 = new Dictionary<string, object>();
                                TOuterResponse2.Add("tourdetailData", TRows);
                                TOuterResponse2.Add("Status", "success");
                                TOuterResponse2.Add("IsClaim", isClaim);

                                // A database NULL is sent as "0". A C# null (no result row) goes
                                // through Convert.ToString and is sent as "".
                                TOuterResponse2.Add("AllMeetingFinished", toCheckAllMeetingFinished == DBNull.Value ? "0" : Convert.ToString(toCheckAllMeetingFinished));
                                TOuterResponse.Add(TOuterResponse2);
                                jsonString = serializer.Serialize(TOuterResponse);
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
                // Only this error entry is serialized. TRows may already hold visit rows, but they
                // are not included.
                TResponse = new Dictionary<string, object>();

                TResponse.Add("Status", "error");
                TResponse.Add("StatusMsg", ex.Message.ToString());
                TOuterResponse1.Add(TResponse);
                jsonString = serializer.Serialize(TOuterResponse1);
            }
            return jsonString.Replace("u0026", "&");
        }
        
        /// <summary>
        /// Looks up the name of any other field work booked for an employee on a date. It reads
        /// OtherFieldWorkName from the first row of the first result set only. It returns "" when
        /// nothing is found and also when the query throws, so callers cannot tell "none booked"
        /// from "lookup failed".
        /// </summary>
        protected string Check_Employee_TourPlan_Has_OtherFieldWork(DateTime tourPlanDate, long EmployeeId)
        {
            string fieldName = "";
            try
            {
                List<SqlParameter> SQLParameters = new List<SqlParameter>();
                string[] names1 = new string[] {
                        "@TourPlanDate",
                        "@EmployeeId"
                    };
                object[] values1 = new object[] {
                        tourPlanDate,
                        EmployeeId
                    };


                // The list created just above is replaced here, so only the list returned by
                // Set_SQL_Parameters is used.
                SQLParameters = new List<SqlParameter>();
                SQLParameters = SqlHelper.Set_SQL_Parameters(names1, values1);
                // The date is passed as a DateTime parameter, not a string, so the format it was
                // parsed from does not matter here.
                DataSet hasOtherFieldWork = SqlHelper.ExecuteDataset(connString, CommandType.StoredProcedure, "TourPlan_Get_4_OtherFieldWork_By_TPD_EmployeeId",
                            SQLParameters.ToArray());

                if (hasOtherFieldWork.Tables.Count > 0 && hasOtherFieldWork.Tables[0].Rows.Count > 0)
                {
                    // Only the first matching row counts. If several field work entries exist for
                    // the date, the others are ignored. A NULL name becomes "" through
                    // Convert.ToString, which callers treat as no field work.
                    fieldName = Convert.ToString(hasOtherFieldWork.Tables[0].Rows[0]["OtherFieldWorkName"]);
                }
            }
            catch (Exception e1)
            {
                // Every exception is swallowed, which makes this check fail open: the caller
                // proceeds as if no other field work were booked.
                fieldName = "";
            }
            return fieldName;
        }
        /// <summary>
        /// Asks whether other field work is booked for a day given as separate day, month and year
        /// numbers. Unlike the date-based helper, it has no try/catch, so database errors propagate
        /// to the caller.
        /// </summary>
        protected bool hasEmployeeSelectTourPlan4OtherFieldWork(int tourPlanDay, int tourPlanMonth, int tourPlanYear, long EmployeeId)
        {
            object isOtherFeildWorkInTourPlan = false;
            List<SqlParameter> SQLParameters = new List<SqlParameter>();
            string[] names1 = new string[] {
                        "@TourPlanDay",
                        "@TourPlanMonth",
                        "@TourPlanYear",
                        "@EmployeeId"
                    };
            object[] values1 = new object[] {
                        tourPlanDay,
                        tourPlanMonth,
                        tourPlanYear,
                        EmployeeId
                    };


            SQLParameters = new List<SqlParameter>();
            SQLParameters = SqlHelper.Set_SQL_Parameters(names1, values1);
            // The procedure's single scalar decides the answer. Only a positive count-like value
            // means "booked".
            isOtherFeildWorkInTourPlan = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "TourPlan_Get_4_OtherFieldWork_By_TPD_EmployeeId_4_Attendence",
                        SQLParameters.ToArray());

            // Short-circuit order matters: the DBNull and null tests must come first, because
            // ToString on null would throw. E.g. a scalar of 3 gives true, 0 gives false. Text
            // that is not numeric throws FormatException, and a value above 32767 throws
            // OverflowException.
            return isOtherFeildWorkInTourPlan != DBNull.Value && isOtherFeildWorkInTourPlan != null && Convert.ToInt16(isOtherFeildWorkInTourPlan.ToString()) > 0;

        }
        /// <summary>
        /// Records one step of a field visit against a tour plan detail. The numeric TourStatus
        /// picks which timestamp is stamped with the server's current time and which side effects
        /// run. A single call to Visit_Detail_Latitude_Longitude_From_APP_Save_new then saves the
        /// status, position, timestamps and travelled distance. The success response is a one-entry
        /// array. Unlike the listing endpoints, no ampersand unescaping is applied to the output.
        /// </summary>
        public string VisitDetail_Save_4_APP_v2(string requestData)
        {
            string jsonString = "";
            JavaScriptSerializer serializer = new JavaScriptSerializer();

            List<Dictionary<string, object>> TOuterResponse = new List<Dictionary<string, object>>();
            Dictionary<string, object> TResponse;
            try
            {
                DataSet ds = Helper.convertJsonStringToDataSet(requestData);
                if (ds.Tables[0].Rows.Count > 0)
                {
                    DataTable dt = ds.Tables[0];
                    // Every listed column must exist even if its value is empty. IsGPSEnable is
                    // read below without being listed here, so a missing IsGPSEnable column fails
                    // later with a generic column error in StatusMsg.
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
                    if (!dt.Columns.Contains("TourPlanDetailId"))
                    {
                        throw new Exception("TourPlanDetailId Missing");
                    }

                    if (!dt.Columns.Contains("TourStatus"))
                    {
                        throw new Exception("TourStatus Missing");
                    }
                    if (!dt.Columns.Contains("BMMeetingOptionId"))
                    {
                        throw new Exception("BMMeetingOptionId Missing");
                    }

                    if (!dt.Columns.Contains("OtherRemark"))
                    {
                        throw new Exception("OtherRemarkToTime Missing");
                    }
                    if (!dt.Columns.Contains("PEmployeeId"))
                    {
                        throw new Exception("PEmployeeId Missing");
                    }
                    if (!dt.Columns.Contains("IsBatteryStatus"))
                    {
                        throw new Exception("IsBatteryStatus Missing");
                    }
                    if (!dt.Columns.Contains("TrackMode"))
                    {
                        throw new Exception("TrackMode Missing");
                    }
                    // Distance stays 0 unless the status is 2 and a start position was stored for
                    // this detail.
                    double distance = 0;
                    string employeeId = Convert.ToString(dt.Rows[0]["EmployeeId"]);
                    string sessionId = Convert.ToString(dt.Rows[0]["SessionId"]);
                    string[] names = new string[] { "@EmployeeId" };
                    object[] values = new object[] { employeeId };


                    List<SqlParameter> SQLParameters = new List<SqlParameter>();
                    SQLParameters = SqlHelper.Set_SQL_Parameters(names, values);
                    object scalarResult = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", SQLParameters.ToArray());
                    if (scalarResult != null)
                    {
                        string[] res = Convert.ToString(scalarResult).Split('|');
                        if (Helper.Generate_N_Validate_Session(res[0], res[1]) == sessionId)
                        {
                            long currentEmployeeId = Convert.ToInt64(employeeId);
                            // An empty TourPlanDetailId becomes 0 rather than failing. Any other
                            // text must convert to a 64-bit integer or the request ends in an
                            // error response.
                            long tourPlanDetailId = Convert.ToString(dt.Rows[0]["TourPlanDetailId"]) == "" ? 0 : Convert.ToInt64(dt.Rows[0]["TourPlanDetailId"]);
                            // Convert.ToInt16 caps the accepted range at 16 bits. Values outside 1
                            // to 6 still save, but with all four timestamps null and no side
                            // effects.
                            int tourStatus = Convert.ToInt16(dt.Rows[0]["TourStatus"]);
                            // Latitude and Longitude are optional: a missing column or an empty
                            // value both become "0". The values are kept as strings and passed to
                            // the save procedure as text.
                            string latitude = dt.Columns.Contains("Latitude") ? string.IsNullOrEmpty(Convert.ToString(dt.Rows[0]["Latitude"])) ? "0" : Convert.ToString(dt.Rows[0]["Latitude"]) : "0";
                            string longitude = dt.Columns.Contains("Longitude") ? string.IsNullOrEmpty(Convert.ToString(dt.Rows[0]["Longitude"])) ? "0" : Convert.ToString(dt.Rows[0]["Longitude"]) : "0";
                            string gpsStatus = Convert.ToString(dt.Rows[0]["IsGPSEnable"]);
                            string latitudeAddress = "";
                            string longitudeAddress = "";
                            // An empty meeting option becomes 0; otherwise the value must fit in
                            // 16 bits.
                            int bmMeetingOptionId = Convert.ToString(dt.Rows[0]["BMMeetingOptionId"]) == "" ? 0 : Convert.ToInt16(dt.Rows[0]["BMMeetingOptionId"]);
                            string otherRemark = Convert.ToString(dt.Rows[0]["OtherRemark"]);
                            // Only the timestamp matching the current status is set below; the
                            // others are sent as null to the save procedure.
                            DateTime? tourStartTime = null;
                            DateTime? tourReachedTime = null;
                            DateTime? tourMeetingStartTime = null;
                            DateTime? tourMeetingEndTime = null;
                            string isBatteryStatus = Convert.ToString(dt.Rows[0]["IsBatteryStatus"]);
                            // Only the exact lowercase text "true" sets trackMode. "True", "1" or
                            // anything else yields false.
                            bool trackMode = Convert.ToBoolean(Convert.ToString(dt.Rows[0]["TrackMode"]).ToString() == "true" ? true : false);

                            distance = 0;
                            // Status 1 is handled by its own if, separate from the else-if chain
                            // that starts at status 2, but the statuses cannot overlap, so at most
                            // one branch runs.
                            if (tourStatus == 1)
                            {

                                tourStartTime = DateTime.Now;
                                if (dt.Rows.Count > 0)
                                {
                                    // PEmployeeId is a comma-separated list whose items begin with
                                    // a numeric id followed by '-'. E.g. "101-a,,205-b" yields ids
                                    // 101 and 205, and the empty middle item is skipped.
                                    string[] peopleIds = Convert.ToString(dt.Rows[0]["PEmployeeId"]).Split(',');
                                    for (int i = 0; i < peopleIds.Length; i++)
                                    {
                                        if (peopleIds[i] != "")
                                        {
                                            long tourplanDetailIds = tourPlanDetailId;
                                            // Only the part before the first '-' is used. An item
                                            // with no '-' is taken whole, and non-numeric text
                                            // throws, which ends the whole request in an error
                                            // response.
                                            long peopleId = Convert.ToInt64(peopleIds[i].Split('-')[0]);
                                            // Existence check before insert keeps repeated start
                                            // calls from adding the same person twice. A null
                                            // scalar also converts to 0, so it triggers an insert.
                                            object empMapping =  SqlHelper.ExecuteScalar(connString, "Visit_Employee_Detail_Get", 1, tourplanDetailIds, peopleId);
                                            if (Convert.ToInt32(empMapping) == 0)
                                            {
                                                SqlHelper.ExecuteNonQuery(connString, "Visit_Detail_Employee_Save_new", 1, tourplanDetailIds, peopleId);
                                            }
                                        }
                                    }
                                }
                            }

                            // On arrival, the distance from the recorded start position to the
                            // current position is computed and saved as KMTravelled.
                            if (tourStatus == 2)
                            {
                                tourReachedTime = DateTime.Now;
                                // The stored start position comes back as a single
                                // "latitude|longitude" string. An empty or null result
                                // (Convert.ToString gives "") skips the distance calculation
                                // entirely.
                                string latLong = Convert.ToString(SqlHelper.ExecuteScalar(connString, "Visit_Detail_LatLong_From_APP_Get_TourStart_By_TourPlanDetailId", tourPlanDetailId));
                                if (latLong.Length > 0)
                                {
                                    // Empty halves count as 0. E.g. "12.5|" gives start latitude
                                    // 12.5 and start longitude 0. A string without '|' leaves a
                                    // single part, and reading latLongParts[1] then throws.
                                    string[] latLongParts = latLong.Split('|');
                                    Double latitudeTourStart = latLongParts[0] == "" ? 0 : Convert.ToDouble(latLongParts[0]);
                                    Double longitudeTourStart = latLongParts[1] == "" ? 0 : Convert.ToDouble(latLongParts[1]);
                                    latitudeAddress = string.IsNullOrEmpty(latLongParts[0]) ? "0" : latLongParts[0];
                                    longitudeAddress = string.IsNullOrEmpty(latLongParts[1]) ? "0" : latLongParts[1];

                                    distance = Helper.CalculateDistanceInKms(latitudeTourStart, longitudeTourStart,
                                        latitude == "" ? 0 : Convert.ToDouble(latitude),
                                        longitude == "" ? 0 : Convert.ToDouble(longitude));

                                }
                            }
                            else if (tourStatus == 3)
                            {
                                tourMeetingStartTime = DateTime.Now;
                            }
                            else if (tourStatus == 4)
                            {
                                // Meeting end: besides stamping the end time, every listed
                                // companion gets the joint field work update for this detail.
                                tourMeetingEndTime = DateTime.Now;
                                if (dt.Rows.Count > 0)
                                {
                                    string[] peopleIds = Convert.ToString(dt.Rows[0]["PEmployeeId"]).Split(',');
                                    for (int i = 0; i < peopleIds.Length; i++)
                                    {
                                        if (peopleIds[i] != "")
                                        {
                                            long tourplanDetailIds1 = tourPlanDetailId;
                                            long peopleId = Convert.ToInt64(peopleIds[i].Split('-')[0]);
                                            if (tourStatus == 4)
                                            {
                                                   // Called once per companion id parsed from
                                                   // PEmployeeId with the same detail id, so a
                                                   // duplicated id in the list is updated twice.
                                                   SqlHelper.ExecuteNonQuery(connString, "Visit_Detail_LatLong_Update_Meeting_Status_4_JointFieldWork", tourplanDetailIds1, peopleId);
                                            }

                                        }
                                    }
                                }
                            }
                            else if (tourStatus == 5)
                            {
                                // Statuses 5 and 6 also fill the end time field, with no companion
                                // updates.
                                tourMeetingEndTime = DateTime.Now;
                            }
                            else if (tourStatus == 6)
                            {
                                tourMeetingEndTime = DateTime.Now;
                            }
                            // Names and values are matched by position in Set_SQL_Parameters, so
                            // any parameter added here must go at the same index in values1.
                            string[] names1 = new string[] {
                                        "@TourPlanDetailId",
                                        "@TourStartDateTime",
                                        "@TourReachedDestinationDateTime",
                                        "@TourMeetingStartedDateTime",
                                         "@TourEndDateTime",
                                        "@Latitude",
                                        "@Longitude",
                                        "@BMMeetingOptionId",
                                        "@VisitStatus",
                                        "@OtherRemark",
                                "@KMTravelled",
                                "@IsGPSEnable",
                                "@IsBatteryStatus",
                                "@TrackMode"
                                    };
                            // Convert.ToBoolean(gpsStatus) only accepts "true" or "false" in any
                            // letter case. An empty or other value throws here and the visit is
                            // not saved.
                            object[] values1 = new object[] {
                                        tourPlanDetailId,
                                        tourStartTime,
                                        tourReachedTime,
                                        tourMeetingStartTime,
                                        tourMeetingEndTime,
                                        latitude,
                                        longitude,
                                        bmMeetingOptionId,
                                        tourStatus,
                                        otherRemark,
                                        distance,
                                        Convert.ToBoolean(gpsStatus),
                                        isBatteryStatus,
                                        trackMode
                                    };
                            SQLParameters = SqlHelper.Set_SQL_Parameters(names1, values1);
                            // The side effects for statuses 1 and 4 have already been written by
                            // this point, so a failure in this save leaves the companion records
                            // in place while the visit step itself is not stored.
                            SqlHelper.ExecuteNonQuery(connString, CommandType.StoredProcedure, "Visit_Detail_Latitude_Longitude_From_APP_Save_new", SQLParameters.ToArray());
                            TResponse = new Dictionary<string, object>();
                            TResponse.Add("Status", "success");
                            TResponse.Add("StatusMsg", "Visit Details successfully saved");
                            TOuterResponse.Add(TResponse);
                            jsonString = serializer.Serialize(TOuterResponse);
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
                    // An empty request table echoes the raw request back as the error message, as
                    // in the other endpoints.
                    throw new Exception(requestData);
                }
            }
            catch (Exception ex)
            {
                // Errors use the same array as success, which only ever holds one entry at this
                // point, so the output is a single error object in an array.
                TResponse = new Dictionary<string, object>();

                TResponse.Add("Status", "error");
                TResponse.Add("StatusMsg", ex.Message.ToString());
                TOuterResponse.Add(TResponse);
                jsonString = serializer.Serialize(TOuterResponse);
            }
            return jsonString;
        }
    }


}
