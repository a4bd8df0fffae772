/*
 * Handles field-visit requests from a mobile app. Each public method takes a JSON string, turns it
 * into a DataSet through Helper.convertJsonStringToDataSet, and reads the first row of the first
 * table as the request header. Every method checks its required columns first. It then
 * authenticates: it loads a pipe-separated value for the EmployeeId through
 * Login_Get_By_EmployeeId_4_App_Authentication, passes the two parts to
 * Helper.Generate_N_Validate_Session and compares the result with the client's SessionId. Only
 * after that match does it call stored procedures through SqlHelper with connString to save tour
 * plan details, visits or visit details, or to read visits. Exceptions raised inside the try,
 * including validation failures thrown on purpose, are caught, and the reply is a JSON array
 * holding one object whose Status is "success" or "error".
 */
using System;
using System.Collections.Generic;
using System.Net.Security;
using System.Data;
using System.Data.Common;
using System.Web;
using System.Web.Script.Serialization;
using Newtonsoft.Json;
using System.Security.Cryptography;
using System.Globalization;
using System.Net.Mail;

namespace SynoLia
{
    public partial class Service1 : IService1
    {
        /// <summary>
        /// Saves one tour plan detail row per business partner under an existing TourPlanId. The
        /// header row must carry EmployeeId, SessionId, DeviceID, TourPlanId, TourPlanName and
        /// TourPlanDate columns, and the request must also contain a table named PlanDetails with a
        /// BusinessPartnerId column. On success the reply is [{"Status":"success","StatusMsg":"Tour
        /// Plan successfully created"}].
        /// </summary>
        public string TourPlan_Save_From_FieldVisit(string requestData)
        {
            string responseString = "";
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            // Holds the single status object that is serialized as the reply; wrapping it in an
            // array is the reply shape every method here shares.
            List<Dictionary<string, object>> returnValue = new List<Dictionary<string, object>>();
            List<Dictionary<string, object>> response = new List<Dictionary<string, object>>();
            Dictionary<string, object> respRow;
            try
            {
                // Converting Json String to DataSet
                DataSet ds = Helper.convertJsonStringToDataSet(requestData);

                // Check, Proceed only if Rows Exists
                if (ds.Tables[0].Rows.Count > 0)
                {
                    DataTable dtParentTable = ds.Tables[0];
                    // Looked up by name, so the child table must be called PlanDetails. When it is
                    // absent the indexer returns null, and the BusinessPartnerId check below
                    // throws; the catch turns that into an error reply.
                    DataTable dtChildTable = ds.Tables["PlanDetails"];

                    // Check all Columns Exists or not
                    if (!dtParentTable.Columns.Contains("EmployeeId")) { throw new Exception("EmployeeId Missing"); }
                    // DataTable column lookups fall back to a case-insensitive match, so this
                    // "SessionID" check and the later read of "SessionId" reach the same column.
                    if (!dtParentTable.Columns.Contains("SessionID")) { throw new Exception("SessionId Missing"); }
                    if (!dtParentTable.Columns.Contains("DeviceID")) { throw new Exception("DeviceID Missing"); }
                    if (!dtParentTable.Columns.Contains("TourPlanId")) { throw new Exception("TourPlanId Missing"); }
                    if (!dtParentTable.Columns.Contains("TourPlanName")) { throw new Exception("TourPlanName Missing"); }
                    if (!dtParentTable.Columns.Contains("TourPlanDate")) { throw new Exception("TourPlanDate Missing"); }
                    if (!dtChildTable.Columns.Contains("BusinessPartnerId")) { throw new Exception("BusinessPartnerId Missing in Tour Plan Details"); }

                    // Only the first header row is read; any further rows in the header table are
                    // ignored.
                    string EmployeeId = Convert.ToString(dtParentTable.Rows[0]["EmployeeId"]);
                    string SessionId = Convert.ToString(dtParentTable.Rows[0]["SessionId"]);

                    // Check if Device is Authentic or Not
                    // Step 1 - Get Session Id using Employee Id
                    object outputSessionId;

                    string[] parameters = { "@EmployeeId" };
                    object[] values = { EmployeeId };

                    List<System.Data.SqlClient.SqlParameter> sqlprm = new List<System.Data.SqlClient.SqlParameter>();
                    sqlprm = SqlHelper.Set_SQL_Parameters(parameters, values);
                    // ExecuteScalar yields a single value. The code expects it to be two parts
                    // joined by '|', which are split apart below.
                    outputSessionId = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", sqlprm.ToArray());

                    if (outputSessionId != null)
                    {
                        // A value with no '|' splits into one element, so reading outputString[1]
                        // throws IndexOutOfRangeException and the request ends in the error reply.
                        // A DBNull result passes the null check above and takes the same path,
                        // because it converts to an empty string.
                        string[] outputString = Convert.ToString(outputSessionId).Split('|');
                        // Step 2 - Check Session Value is Correct Against Device
                        if (Helper.Generate_N_Validate_Session(outputString[0], outputString[1]) == SessionId)
                        {
                            // isApproved is true whenever the loop runs, because the same
                            // TourPlanId > 0 test guards the loop, so every saved detail row gets
                            // @IsApproved = true.
                            bool isApproved = false;
                            // Converting here still rejects a non-numeric EmployeeId with a
                            // FormatException, which is reported through the catch.
                            Int64 EmpId = Convert.ToInt64(EmployeeId);
                            // A DBNull TourPlanId throws InvalidCastException and an empty string
                            // throws FormatException; either becomes an error reply before
                            // anything is saved.
                            Int64 TourPlanId = Convert.ToInt64(dtParentTable.Rows[0]["TourPlanId"]);
                            isApproved = TourPlanId > 0;
                            if (TourPlanId > 0)
                            {
                                // Each row is saved by its own stored procedure call, with no
                                // transaction shown here. If a later row fails, rows saved before
                                // it stay saved while the reply reports an error.
                                foreach (DataRow dr in dtChildTable.Rows)
                                {
                                    Int64 BusinessPartnerId = Convert.ToInt64(dr["BusinessPartnerId"]);
                                    // Rows whose BusinessPartnerId is zero or negative are skipped
                                    // without notice. For example, partners 12, 0 and 7 produce
                                    // two TourPlan_Detail_Save calls, for 12 and 7.
                                    if (BusinessPartnerId > 0)
                                    {
                                        string[] parameters1 = { "@TourPlanId", "@BusinessPartnerId", "@IsApproved", "@RMEmployeeId", "@ZMEmployeeId" };
                                        // The RM and ZM employee ids are always sent as 0 from
                                        // this method.
                                        object[] values1 = { TourPlanId, BusinessPartnerId, isApproved, 0, 0 };
                                        List<System.Data.SqlClient.SqlParameter> sqlprm1 = new List<System.Data.SqlClient.SqlParameter>();
                                        sqlprm1 = SqlHelper.Set_SQL_Parameters(parameters1, values1);
                                        SqlHelper.ExecuteNonQuery(connString, CommandType.StoredProcedure, "TourPlan_Detail_Save", sqlprm1.ToArray());
                                    }
                                }

                                // Success is reported once after the loop, even when every row was
                                // skipped, so an empty PlanDetails table still yields "Tour Plan
                                // successfully created".
                                respRow = new Dictionary<string, object>();
                                respRow.Add("Status", "success");
                                respRow.Add("StatusMsg", "Tour Plan successfully created");
                                returnValue.Add(respRow);
                                responseString = serializer.Serialize(returnValue);
                            }
                            else
                            {
                                // Reached for a TourPlanId of 0 or below; this message goes to the
                                // client as StatusMsg.
                                throw new Exception("Invalid TourPlanId or TourPlanId is 0.");
                            }
                            // End if Session Id is Matching
                        }
                        else
                        {
                            // Thrown when the value built from the stored session parts differs
                            // from the client's SessionId. String == compares ordinally, so the
                            // match is exact and case-sensitive.
                            throw new Exception("Invalid SessionId or SessionId is not valid.");
                        }
                        // End If OutPut Session Id not equal to null (means valid id Id)
                    }
                    else
                    {
                        // Thrown when the authentication lookup returns null for this EmployeeId.
                        throw new Exception("Invalid SessionId or EmployeeId.");
                    }
                }
                else
                {
                    // An empty header table ends here, and the raw request text itself becomes the
                    // StatusMsg of the error reply.
                    throw new Exception(requestData);
                }

            }
            catch (Exception ex)
            {
                // Every failure is folded into one {"Status":"error","StatusMsg":...} object,
                // whether it is a validation exception thrown above or a conversion, database or
                // indexing error. The exception message is sent as it is.
                respRow = new Dictionary<string, object>();
                respRow.Add("Status", "error");
                respRow.Add("StatusMsg", ex.Message.ToString());
                returnValue.Add(respRow);
                responseString = serializer.Serialize(returnValue);
            }

            // Return Response to User
            return responseString;
        }

        /// <summary>
        /// Does the same work as TourPlan_Save_From_FieldVisit: it saves a TourPlan_Detail_Save row
        /// for each positive BusinessPartnerId in PlanDetails under an existing TourPlanId. The
        /// difference is that the header need not carry TourPlanName or TourPlanDate. The reply
        /// text, including the success message, is identical, so the reply alone does not show
        /// which of the two methods handled the request.
        /// </summary>
        public string TourPlan_Save_Existing_BusinessPartner_List_From_FieldVisit(string requestData)
        {
            string responseString = "";
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            List<Dictionary<string, object>> returnValue = new List<Dictionary<string, object>>();
            List<Dictionary<string, object>> response = new List<Dictionary<string, object>>();
            Dictionary<string, object> respRow;
            try
            {
                // Converting Json String to DataSet
                DataSet ds = Helper.convertJsonStringToDataSet(requestData);

                // Check, Proceed only if Rows Exists
                if (ds.Tables[0].Rows.Count > 0)
                {
                    DataTable dtParentTable = ds.Tables[0];
                    // Same PlanDetails contract as the sibling method: a missing table gives null,
                    // and the BusinessPartnerId check then throws into the catch.
                    DataTable dtChildTable = ds.Tables["PlanDetails"];

                    // Check all Columns Exists or not
                    if (!dtParentTable.Columns.Contains("EmployeeId")) { throw new Exception("EmployeeId Missing"); }
                    // Matches the "SessionId" column read below, because DataTable name lookups
                    // fall back to ignoring case.
                    if (!dtParentTable.Columns.Contains("SessionID")) { throw new Exception("SessionId Missing"); }
                    if (!dtParentTable.Columns.Contains("DeviceID")) { throw new Exception("DeviceID Missing"); }
                    if (!dtParentTable.Columns.Contains("TourPlanId")) { throw new Exception("TourPlanId Missing"); }
                    if (!dtChildTable.Columns.Contains("BusinessPartnerId")) { throw new Exception("BusinessPartnerId Missing in Tour Plan Details"); }

                    string EmployeeId = Convert.ToString(dtParentTable.Rows[0]["EmployeeId"]);
                    string SessionId = Convert.ToString(dtParentTable.Rows[0]["SessionId"]);

                    // Check if Device is Authentic or Not
                    // Step 1 - Get Session Id using Employee Id
                    object outputSessionId;

                    string[] parameters = { "@EmployeeId" };
                    object[] values = { EmployeeId };

                    List<System.Data.SqlClient.SqlParameter> sqlprm = new List<System.Data.SqlClient.SqlParameter>();
                    sqlprm = SqlHelper.Set_SQL_Parameters(parameters, values);
                    // The authentication lookup is keyed only by EmployeeId; DeviceID is required
                    // as a column but is not passed to it.
                    outputSessionId = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", sqlprm.ToArray());

                    if (outputSessionId != null)
                    {
                        // Expects two '|'-separated parts; fewer parts make the index read in the
                        // comparison below throw into the catch.
                        string[] outputString = Convert.ToString(outputSessionId).Split('|');
                        // Step 2 - Check Session Value is Correct Against Device
                        if (Helper.Generate_N_Validate_Session(outputString[0], outputString[1]) == SessionId)
                        {
                            // As in the sibling method, this flag is true whenever the loop below
                            // runs.
                            bool isApproved = false;
                            Int64 EmpId = Convert.ToInt64(EmployeeId);
                            Int64 TourPlanId = Convert.ToInt64(dtParentTable.Rows[0]["TourPlanId"]);
                            isApproved = TourPlanId > 0;
                            if (TourPlanId > 0)
                            {
                                foreach (DataRow dr in dtChildTable.Rows)
                                {
                                    Int64 BusinessPartnerId = Convert.ToInt64(dr["BusinessPartnerId"]);
                                    // Non-positive partner ids are skipped. A DBNull or
                                    // non-numeric id throws in the conversion just before this
                                    // test and stops the remaining rows.
                                    if (BusinessPartnerId > 0)
                                    {
                                        string[] parameters1 = { "@TourPlanId", "@BusinessPartnerId", "@IsApproved", "@RMEmployeeId", "@ZMEmployeeId" };
                                        object[] values1 = { TourPlanId, BusinessPartnerId, isApproved, 0, 0 };
                                        List<System.Data.SqlClient.SqlParameter> sqlprm1 = new List<System.Data.SqlClient.SqlParameter>();
                                        sqlprm1 = SqlHelper.Set_SQL_Parameters(parameters1, values1);
                                        SqlHelper.ExecuteNonQuery(connString, CommandType.StoredProcedure, "TourPlan_Detail_Save", sqlprm1.ToArray());
                                    }
                                }

                                // Reported after the loop however many rows were saved, including
                                // none.
                                respRow = new Dictionary<string, object>();
                                respRow.Add("Status", "success");
                                respRow.Add("StatusMsg", "Tour Plan successfully created");
                                returnValue.Add(respRow);
                                responseString = serializer.Serialize(returnValue);
                            }
                            else
                            {
                                throw new Exception("Invalid TourPlanId or TourPlanId is 0.");
                            }
                            // End if Session Id is Matching
                        }
                        else
                        {
                            throw new Exception("Invalid SessionId or SessionId is not valid.");
                        }
                        // End If OutPut Session Id not equal to null (means valid id Id)
                    }
                    else
                    {
                        throw new Exception("Invalid SessionId or EmployeeId.");
                    }
                }
                else
                {
                    // The raw request becomes the error message when the header table has no rows.
                    throw new Exception(requestData);
                }

            }
            catch (Exception ex)
            {
                respRow = new Dictionary<string, object>();
                respRow.Add("Status", "error");
                respRow.Add("StatusMsg", ex.Message.ToString());
                returnValue.Add(respRow);
                responseString = serializer.Serialize(returnValue);
            }

            // Return Response to User
            return responseString;
        }

        /// <summary>
        /// Saves a visit header and returns its id. The header row must carry EmployeeId,
        /// SessionId, DeviceID, VisitId, TourPlanId, TravelMode, VehicleRegistrationNo, VisitDate
        /// and TravelledWithSenior. After authentication the values go to the Visit_Save procedure,
        /// and the scalar it returns is sent back as VisitId in the success object.
        /// </summary>
        public string Visit_Save(string requestData)
        {
            string responseString = "";
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            List<Dictionary<string, object>> returnValue = new List<Dictionary<string, object>>();
            List<Dictionary<string, object>> response = new List<Dictionary<string, object>>();
            Dictionary<string, object> respRow;
            try
            {
                // Converting Json String to DataSet
                DataSet ds = Helper.convertJsonStringToDataSet(requestData);

                // Check, Proceed only if Rows Exists
                if (ds.Tables[0].Rows.Count > 0)
                {
                    DataTable dtParentTable = ds.Tables[0];

                    // Check all Columns Exists or not
                    if (!dtParentTable.Columns.Contains("EmployeeId")) { throw new Exception("EmployeeId Missing"); }
                    if (!dtParentTable.Columns.Contains("SessionID")) { throw new Exception("SessionId Missing"); }
                    if (!dtParentTable.Columns.Contains("DeviceID")) { throw new Exception("DeviceID Missing"); }
                    if (!dtParentTable.Columns.Contains("VisitId")) { throw new Exception("VisitId Missing"); }
                    if (!dtParentTable.Columns.Contains("TourPlanId")) { throw new Exception("TourPlanId Missing"); }
                    if (!dtParentTable.Columns.Contains("TravelMode")) { throw new Exception("TravelMode Missing"); }
                    if (!dtParentTable.Columns.Contains("VehicleRegistrationNo")) { throw new Exception("VehicleRegistrationNo Missing"); }
                    if (!dtParentTable.Columns.Contains("VisitDate")) { throw new Exception("VisitDate Missing"); }
                    if (!dtParentTable.Columns.Contains("TravelledWithSenior")) { throw new Exception("TravelledWithSenior Missing"); }

                    string EmployeeId = Convert.ToString(dtParentTable.Rows[0]["EmployeeId"]);
                    string SessionId = Convert.ToString(dtParentTable.Rows[0]["SessionId"]);

                    // Check if Device is Authentic or Not
                    // Step 1 - Get Session Id using Employee Id
                    object outputSessionId;

                    string[] parameters = { "@EmployeeId" };
                    object[] values = { EmployeeId };

                    List<System.Data.SqlClient.SqlParameter> sqlprm = new List<System.Data.SqlClient.SqlParameter>();
                    sqlprm = SqlHelper.Set_SQL_Parameters(parameters, values);
                    outputSessionId = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", sqlprm.ToArray());

                    if (outputSessionId != null)
                    {
                        string[] outputString = Convert.ToString(outputSessionId).Split('|');
                        // Step 2 - Check Session Value is Correct Against Device
                        if (Helper.Generate_N_Validate_Session(outputString[0], outputString[1]) == SessionId)
                        {
                            Int64 VisitId = Convert.ToInt64(dtParentTable.Rows[0]["VisitId"]);
                            // VisitDate must follow the dd/MM/yyyy pattern. The invariant culture
                            // makes the parse independent of the server locale, and any other
                            // layout throws FormatException, which is reported as an error.
                            DateTime dtVisitDate = DateTime.ParseExact(Convert.ToString(dtParentTable.Rows[0]["VisitDate"]), "dd/MM/yyyy", CultureInfo.InvariantCulture);
                            string TravelMode = Convert.ToString(dtParentTable.Rows[0]["TravelMode"]);
                            string VehicleRegistrationNo = Convert.ToString(dtParentTable.Rows[0]["VehicleRegistrationNo"]);
                            // The value sent to the procedure is false whatever the
                            // TravelledWithSenior column holds.
                            bool TravelledWithSenior = Convert.ToBoolean(false);
                            Int64 EmpId = Convert.ToInt64(EmployeeId);
                            Int64 TourPlanId = Convert.ToInt64(dtParentTable.Rows[0]["TourPlanId"]);

                            string[] parameters1 = { "@VisitId", "@VisitDate", "@TravelMode", "@VehicleRegistrationNo", "@TravelledWithSenior", "@Remark", "@EmployeeId", "@TourPlanId" };
                            // @Remark is always an empty string from this method. The name and
                            // value arrays are parallel, so a new parameter needs its value at the
                            // same index as its name.
                            object[] values1 = { VisitId, dtVisitDate, TravelMode, VehicleRegistrationNo, TravelledWithSenior, "", EmpId, TourPlanId };
                            sqlprm = SqlHelper.Set_SQL_Parameters(parameters1, values1);
                            // The procedure's scalar result replaces the VisitId sent in. A null
                            // result converts to 0, so the client would then receive "0", while a
                            // DBNull result throws InvalidCastException.
                            VisitId = Convert.ToInt64(SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Visit_Save", sqlprm.ToArray()));

                            respRow = new Dictionary<string, object>();
                            respRow.Add("Status", "success");
                            // Sent as a string, so the JSON carries the id in quotes.
                            respRow.Add("VisitId", VisitId.ToString());
                            returnValue.Add(respRow);
                            responseString = serializer.Serialize(returnValue);

                            // End if Session Id is Matching
                        }
                        else
                        {
                            throw new Exception("Invalid SessionId or SessionId is not valid.");
                        }
                        // End If OutPut Session Id not equal to null (means valid id Id)
                    }
                    else
                    {
                        throw new Exception("Invalid SessionId or EmployeeId.");
                    }
                }
                else
                {
                    // A header table with no rows returns the raw request text as the error
                    // message.
                    throw new Exception(requestData);
                }

            }
            catch (Exception ex)
            {
                respRow = new Dictionary<string, object>();
                respRow.Add("Status", "error");
                respRow.Add("StatusMsg", ex.Message.ToString());
                returnValue.Add(respRow);
                responseString = serializer.Serialize(returnValue);
            }

            // Return Response to User
            return responseString;
        }

        /// <summary>
        /// Saves one visit detail per row of the VisitDetails table, each followed by its
        /// latitude/longitude record. The header needs EmployeeId, SessionId, DeviceID and VisitId.
        /// Each child row needs BMMeetingOptionsId, OtherRemark, TourPlanDetailId, Latitude,
        /// Longitude, KMTravelled, FromTime and ToTime.
        /// </summary>
        public string VisitDetail_Save(string requestData)
        {
            string responseString = "";
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            List<Dictionary<string, object>> returnValue = new List<Dictionary<string, object>>();
            List<Dictionary<string, object>> response = new List<Dictionary<string, object>>();
            Dictionary<string, object> respRow;
            try
            {
                // Converting Json String to DataSet
                DataSet ds = Helper.convertJsonStringToDataSet(requestData);

                // Check, Proceed only if Rows Exists
                if (ds.Tables[0].Rows.Count > 0)
                {
                    DataTable dtParentTable = ds.Tables[0];
                    // Looked up by name; without a VisitDetails table the first child column check
                    // throws on the null reference, giving an error reply.
                    DataTable dtChildTable = ds.Tables["VisitDetails"];

                    // Check all Columns Exists or not
                    if (!dtParentTable.Columns.Contains("EmployeeId")) { throw new Exception("EmployeeId Missing"); }
                    if (!dtParentTable.Columns.Contains("SessionID")) { throw new Exception("SessionId Missing"); }
                    if (!dtParentTable.Columns.Contains("DeviceID")) { throw new Exception("DeviceID Missing"); }
                    if (!dtParentTable.Columns.Contains("VisitId")) { throw new Exception("VisitId Missing"); }
                    if (!dtChildTable.Columns.Contains("BMMeetingOptionsId")) { throw new Exception("BMMeetingOptionsId Missing"); }
                    if (!dtChildTable.Columns.Contains("OtherRemark")) { throw new Exception("OtherRemark Missing"); }
                    if (!dtChildTable.Columns.Contains("TourPlanDetailId")) { throw new Exception("TourPlanDetailId Missing"); }
                    if (!dtChildTable.Columns.Contains("Latitude")) { throw new Exception("Latitude Missing"); }
                    if (!dtChildTable.Columns.Contains("Longitude")) { throw new Exception("Longitude Missing"); }
                    if (!dtChildTable.Columns.Contains("KMTravelled")) { throw new Exception("KMTravelled Missing"); }
                    if (!dtChildTable.Columns.Contains("FromTime")) { throw new Exception("FromTime Missing"); }
                    if (!dtChildTable.Columns.Contains("ToTime")) { throw new Exception("ToTime Missing"); }

                    string EmployeeId = Convert.ToString(dtParentTable.Rows[0]["EmployeeId"]);
                    string SessionId = Convert.ToString(dtParentTable.Rows[0]["SessionId"]);

                    // Check if Device is Authentic or Not
                    // Step 1 - Get Session Id using Employee Id
                    object outputSessionId;

                    string[] parameters = { "@EmployeeId" };
                    object[] values = { EmployeeId };

                    List<System.Data.SqlClient.SqlParameter> sqlprm = new List<System.Data.SqlClient.SqlParameter>();
                    sqlprm = SqlHelper.Set_SQL_Parameters(parameters, values);
                    outputSessionId = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", sqlprm.ToArray());

                    if (outputSessionId != null)
                    {
                        string[] outputString = Convert.ToString(outputSessionId).Split('|');
                        // Step 2 - Check Session Value is Correct Against Device
                        if (Helper.Generate_N_Validate_Session(outputString[0], outputString[1]) == SessionId)
                        {
                            // The single header VisitId is attached to every child row.
                            Int64 VisitId = Convert.ToInt64(dtParentTable.Rows[0]["VisitId"]);
                            Int64 EmpId = Convert.ToInt64(EmployeeId);

                            foreach (DataRow dr in dtChildTable.Rows)
                            {
                                // Convert.ToInt16 accepts only -32768 to 32767, so a value such as
                                // 40000 throws OverflowException and stops the loop with an error.
                                // The result is then widened to int.
                                int BMMeetingOptionsId = Convert.ToInt16(dr["BMMeetingOptionsId"]);
                                string OtherRemark = Convert.ToString(dr["OtherRemark"]);
                                Int64 TourPlanDetailId = Convert.ToInt64(dr["TourPlanDetailId"]);
                                // Coordinates and times stay as the client's strings and are
                                // passed to the procedure without parsing.
                                string Latitude = Convert.ToString(dr["Latitude"]);
                                string Longitude = Convert.ToString(dr["Longitude"]);
                                // Same Int16 limit as BMMeetingOptionsId: 32767 passes, 32768
                                // throws OverflowException.
                                int KMTravelled = Convert.ToInt16(dr["KMTravelled"]);
                                string FromTime = Convert.ToString(dr["FromTime"]);
                                string ToTime = Convert.ToString(dr["ToTime"]);

                                Int64 TargetId = 0;

                                string[] parameters1 = { "@VisitDetailId", "@VisitId", "@BMMeetingOptionId", "@OtherRemark", "@TourPlanDetailId" };
                                // The detail id passed in is always 0; the procedure's scalar
                                // result is the id used for the coordinate record below.
                                object[] values1 = { 0, VisitId, BMMeetingOptionsId, OtherRemark, TourPlanDetailId };
                                sqlprm = SqlHelper.Set_SQL_Parameters(parameters1, values1);
                                // TargetId must be obtained before the coordinate save, which
                                // links to the detail through @VisitDetailId. A null result
                                // converts to 0, and that 0 is passed on.
                                TargetId = Convert.ToInt64(SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Visit_Detail_Save", sqlprm.ToArray()));

                                string[] parameters2 = { "@VisitDetailLatLongId", "@VisitDetailId", "@Latitude", "@Longitude", "@KMTravelled", "@FromTime", "@ToTime" };
                                object[] values2 = { 0, TargetId, Latitude, Longitude, KMTravelled, FromTime, ToTime };
                                sqlprm = SqlHelper.Set_SQL_Parameters(parameters2, values2);
                                // Rows are handled one at a time with separate calls. A failure in
                                // the third row leaves the detail and coordinate records of the
                                // first two already saved, while the client receives an error.
                                SqlHelper.ExecuteNonQuery(connString, CommandType.StoredProcedure, "Visit_Detail_Latitude_Longitude_Save", sqlprm.ToArray());
                            }

                            // One success message covers all rows; an empty VisitDetails table
                            // also ends here with success.
                            respRow = new Dictionary<string, object>();
                            respRow.Add("Status", "success");
                            respRow.Add("StatusMsg", "Visit Details successfully saved");
                            returnValue.Add(respRow);
                            responseString = serializer.Serialize(returnValue);

                            // End if Session Id is Matching
                        }
                        else
                        {
                            throw new Exception("Invalid SessionId or SessionId is not valid.");
                        }
                        // End If OutPut Session Id not equal to null (means valid id Id)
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
                respRow = new Dictionary<string, object>();
                respRow.Add("Status", "error");
                respRow.Add("StatusMsg", ex.Message.ToString());
                returnValue.Add(respRow);
                responseString = serializer.Serialize(returnValue);
            }

            // Return Response to User
            return responseString;
        }

        /// <summary>
        /// Returns the visits stored for an employee. Only EmployeeId, SessionId and DeviceID are
        /// required. After authentication Visit_Get_By_EmployeeId runs, and each row of its first
        /// result table becomes a dictionary keyed by column name; all of them are placed under
        /// VisitData in the success object.
        /// </summary>
        public string Visit_Get_By_EmployeeId(string requestData)
        {
            string responseString = "";
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            List<Dictionary<string, object>> returnValue = new List<Dictionary<string, object>>();
            List<Dictionary<string, object>> response = new List<Dictionary<string, object>>();
            Dictionary<string, object> respRow;
            // Collects one dictionary per result row; it is serialized inside respRow1 rather than
            // directly as the reply array.
            List<Dictionary<string, object>> visitData = new List<Dictionary<string, object>>();
            try
            {
                // Converting Json String to DataSet
                DataSet ds = Helper.convertJsonStringToDataSet(requestData);

                // Check, Proceed only if Rows Exists
                if (ds.Tables[0].Rows.Count > 0)
                {
                    DataTable dtParentTable = ds.Tables[0];

                    // Check all Columns Exists or not
                    if (!dtParentTable.Columns.Contains("EmployeeId")) { throw new Exception("EmployeeId Missing"); }
                    if (!dtParentTable.Columns.Contains("SessionID")) { throw new Exception("SessionId Missing"); }
                    if (!dtParentTable.Columns.Contains("DeviceID")) { throw new Exception("DeviceID Missing"); }

                    string EmployeeId = Convert.ToString(dtParentTable.Rows[0]["EmployeeId"]);
                    string SessionId = Convert.ToString(dtParentTable.Rows[0]["SessionId"]);

                    // Check if Device is Authentic or Not
                    // Step 1 - Get Session Id using Employee Id
                    object outputSessionId;

                    string[] parameters = { "@EmployeeId" };
                    object[] values = { EmployeeId };

                    List<System.Data.SqlClient.SqlParameter> sqlprm = new List<System.Data.SqlClient.SqlParameter>();
                    sqlprm = SqlHelper.Set_SQL_Parameters(parameters, values);
                    outputSessionId = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", sqlprm.ToArray());

                    if (outputSessionId != null)
                    {
                        string[] outputString = Convert.ToString(outputSessionId).Split('|');
                        // Step 2 - Check Session Value is Correct Against Device
                        if (Helper.Generate_N_Validate_Session(outputString[0], outputString[1]) == SessionId)
                        {
                            // Reuses the @EmployeeId parameter list built for the authentication
                            // lookup, so the visit query is filtered by the same EmployeeId.
                            DataSet dsVisitDetails = SqlHelper.ExecuteDataset(connString, CommandType.StoredProcedure, "Visit_Get_By_EmployeeId", sqlprm.ToArray());
                            // An empty result, whether there is no table or no rows, is reported
                            // as an error with "No Records Found." rather than as a success with
                            // an empty list.
                            if (dsVisitDetails.Tables.Count > 0 && dsVisitDetails.Tables[0].Rows.Count > 0)
                            {
                                foreach (DataRow dr in dsVisitDetails.Tables[0].Rows)
                                {
                                    respRow = new Dictionary<string, object>();
                                    foreach (DataColumn dc in dsVisitDetails.Tables[0].Columns)
                                    {
                                        // VisitDate is written as text with the dd/MM/yyyy pattern
                                        // and a null date becomes an empty string. DBNull in any
                                        // other column also becomes an empty string, while other
                                        // values keep their database type, so numbers stay numbers
                                        // in the JSON.
                                        if (Convert.ToString(dc.ColumnName) == "VisitDate")
                                            respRow.Add(dc.ColumnName, dr[dc] != DBNull.Value ? Convert.ToDateTime(dr[dc]).ToString("dd/MM/yyyy"): "");
                                        else
                                            respRow.Add(dc.ColumnName, dr[dc] == DBNull.Value ? "" : dr[dc]);
                                    }
                                    visitData.Add(respRow);
                                }

                                Dictionary<string, object> respRow1 = new Dictionary<string, object>();
                                // This reply shape differs from the save methods:
                                // [{"VisitData":[...],"Status":"success"}], with no StatusMsg.
                                respRow1.Add("VisitData", visitData);
                                respRow1.Add("Status", "success");

                                returnValue.Add(respRow1);
                                responseString = serializer.Serialize(returnValue);
                                responseString = responseString.Replace(@"\u0026", "&");
                            }
                            else
                            {
                                throw new Exception("No Records Found.");
                            }

                            // End if Session Id is Matching
                        }
                        else
                        {
                            throw new Exception("Invalid SessionId or SessionId is not valid.");
                        }
                        // End If OutPut Session Id not equal to null (means valid id Id)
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
                // Errors keep the common reply shape, without a VisitData entry.
                respRow = new Dictionary<string, object>();
                respRow.Add("Status", "error");
                respRow.Add("StatusMsg", ex.Message.ToString());
                returnValue.Add(respRow);
                responseString = serializer.Serialize(returnValue);
            }

            // Return Response to User
            return responseString;
        }
    
        /// <summary>
        /// Records one status step of a tour plan detail from the app. The header row carries
        /// EmployeeId, SessionId, DeviceID, TourPlanDetailId, TourStatus, BMMeetingOptionId,
        /// OtherRemark and ParentEmployeeId, with optional Latitude and Longitude. TourStatus picks
        /// which timestamp is set, and status 2 also computes a distance from the stored start
        /// position. Everything is saved through one call to
        /// Visit_Detail_Latitude_Longitude_From_APP_Save.
        /// </summary>
        public string VisitDetail_Save_4_APP(string requestData)
        {
            string responseString = "";
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            List<Dictionary<string, object>> returnValue = new List<Dictionary<string, object>>();
            Dictionary<string, object> respRow;
            try
            {
                // Converting Json String to DataSet
                DataSet ds = Helper.convertJsonStringToDataSet(requestData);

                // Check, Proceed only if Rows Exists
                if (ds.Tables[0].Rows.Count > 0)
                {
                    DataTable dtParentTable = ds.Tables[0];

                    // Check all Columns Exists or not
                    if (!dtParentTable.Columns.Contains("EmployeeId")) { throw new Exception("EmployeeId Missing"); }
                    if (!dtParentTable.Columns.Contains("SessionID")) { throw new Exception("SessionId Missing"); }
                    if (!dtParentTable.Columns.Contains("DeviceID")) { throw new Exception("DeviceID Missing"); }
                    if (!dtParentTable.Columns.Contains("TourPlanDetailId")) { throw new Exception("TourPlanDetailId Missing"); }
                    if (!dtParentTable.Columns.Contains("TourStatus")) { throw new Exception("TourStatus Missing"); }
                    if (!dtParentTable.Columns.Contains("BMMeetingOptionId")) { throw new Exception("BMMeetingOptionId Missing"); }
                    if (!dtParentTable.Columns.Contains("OtherRemark")) { throw new Exception("OtherRemarkToTime Missing"); }
                    if (!dtParentTable.Columns.Contains("ParentEmployeeId")) { throw new Exception("ParentEmployeeId Missing"); }

                    // Stays 0 unless the status 2 branch computes a distance, so every other
                    // status sends 0 as @KMTravelled.
                    double DistanceTravelledInMeter = 0;

                    string EmployeeId = Convert.ToString(dtParentTable.Rows[0]["EmployeeId"]);
                    string SessionId = Convert.ToString(dtParentTable.Rows[0]["SessionId"]);
                    // Read as text so that an empty value can be mapped to 0 before conversion; a
                    // DBNull value also converts to an empty string here.
                    string ParentEmployeeId = Convert.ToString(dtParentTable.Rows[0]["ParentEmployeeId"]);

                    // Check if Device is Authentic or Not
                    // Step 1 - Get Session Id using Employee Id
                    object outputSessionId;

                    string[] parameters = { "@EmployeeId" };
                    object[] values = { EmployeeId };

                    List<System.Data.SqlClient.SqlParameter> sqlprm = new List<System.Data.SqlClient.SqlParameter>();
                    sqlprm = SqlHelper.Set_SQL_Parameters(parameters, values);
                    outputSessionId = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", sqlprm.ToArray());

                    if (outputSessionId != null)
                    {
                        string[] outputString = Convert.ToString(outputSessionId).Split('|');
                        // Step 2 - Check Session Value is Correct Against Device
                        if (Helper.Generate_N_Validate_Session(outputString[0], outputString[1]) == SessionId)
                        {
                            // An empty ParentEmployeeId maps to 0; any other value must be a whole
                            // number within the Int64 range.
                            Int64 TravellingWithParnetId = ParentEmployeeId == "" ? 0 : Convert.ToInt64(ParentEmployeeId);

                            Int64 EmpId = Convert.ToInt64(EmployeeId);
                            Int64 TourPlanDetailId = Convert.ToInt64(dtParentTable.Rows[0]["TourPlanDetailId"]);
                            // TourStatus must fit in Int16. Values other than 1 to 5 set no
                            // timestamp below but are still saved as @VisitStatus.
                            int VisitStatus = Convert.ToInt16(dtParentTable.Rows[0]["TourStatus"]);
                            // When the client omits the column, the coordinate is the text "0",
                            // which later skips the distance calculation; a column that is present
                            // but empty gives "" instead.
                            string Latitude = dtParentTable.Columns.Contains("Latitude") ? Convert.ToString(dtParentTable.Rows[0]["Latitude"]) : "0";
                            string Longitude = dtParentTable.Columns.Contains("Longitude") ? Convert.ToString(dtParentTable.Rows[0]["Longitude"]) : "0"; 
                            string TourPlanDetailStartLatitude = "";
                            string TourPlanDetailStartLongitude = "";
                            
                            // An empty BMMeetingOptionId becomes 0; any other value must be a
                            // whole number within the Int16 range, or the conversion throws into
                            // the catch.
                            int BMMeetingOptionId = Convert.ToString(dtParentTable.Rows[0]["BMMeetingOptionId"]) == "" ? 0 : Convert.ToInt16(dtParentTable.Rows[0]["BMMeetingOptionId"]);
                            string OtherRemark = Convert.ToString(dtParentTable.Rows[0]["OtherRemark"]);

                            // All four timestamps start as null and at most one is filled below,
                            // so the stages not reached by this call are sent as null.
                            Nullable<DateTime>TourStartDateTime = (default(Nullable<DateTime>));
                            Nullable<DateTime>TourEndDateTime = (default(Nullable<DateTime>));
                            Nullable<DateTime>TourReachedDestinationDateTime = (default(Nullable<DateTime>));
                            Nullable<DateTime>TourMeetingStartedDateTime = (default(Nullable<DateTime>));

                            DistanceTravelledInMeter = 0;
                            // Status 1 sets TourStartDateTime, 2 sets
                            // TourReachedDestinationDateTime, 3 sets TourMeetingStartedDateTime,
                            // and 4 and 5 both set TourEndDateTime. Each uses the server clock
                            // through DateTime.Now rather than a time from the client.
                            if (VisitStatus == 1)
                            {
                                TourStartDateTime = DateTime.Now;
                            }
                            if (VisitStatus == 2)
                            {
                                TourReachedDestinationDateTime = DateTime.Now;
                                // Called with the procedure name followed directly by
                                // TourPlanDetailId, without named parameters. The result is
                                // expected as latitude and longitude joined by '|'. A null or
                                // DBNull result becomes an empty string, which skips the distance
                                // step.
                                string LatAndLong = Convert.ToString(SqlHelper.ExecuteScalar(connString, "Visit_Detail_LatLong_From_APP_Get_TourStart_By_TourPlanDetailId", TourPlanDetailId));
                                if (LatAndLong.Length > 0)
                                {
                                    // A stored value without '|' leaves ind with one element, so
                                    // reading ind[1] throws and the whole request returns an
                                    // error.
                                    string[] ind = LatAndLong.Split('|');                                    TourPlanDetailStartLatitude = ind[0];
                                    TourPlanDetailStartLongitude = ind[1];
                                    if (Latitude != "0" && Longitude != "0")
                                    {
                                        // The result of Helper.distanceInKilometer with the 'K'
                                        // argument is stored unchanged in DistanceTravelledInMeter
                                        // and sent as @KMTravelled.
                                        DistanceTravelledInMeter = Helper.distanceInKilometer(TourPlanDetailStartLatitude == "" ? 0 : Convert.ToDouble(TourPlanDetailStartLatitude), TourPlanDetailStartLongitude == "" ? 0 : Convert.ToDouble(TourPlanDetailStartLongitude)
                                        , Latitude == "" ? 0 : Convert.ToDouble(Latitude), Longitude == "" ? 0 : Convert.ToDouble(Longitude), 'K');
                                    }
                                }

                            }
                            if (VisitStatus == 3)
                            {
                                TourMeetingStartedDateTime = DateTime.Now;
                            }
                            if (VisitStatus == 4)
                            {
                                TourEndDateTime = DateTime.Now;
                            }
                            // Statuses 4 and 5 are stored the same way here, apart from the
                            // @VisitStatus value itself.
                            if (VisitStatus == 5)
                            {
                                TourEndDateTime = DateTime.Now;
                            }

                            string[] parameters1 = { "@TourPlanDetailId", "@TourStartDateTime", "@Latitude", "@Longitude", "@TourEndDateTime", "@VisitStatus", "@BMMeetingOptionId", "@OtherRemark", "@EmployeeId", "@TourReachedDestinationDateTime", "@TourMeetingStartedDateTime", "@KMTravelled", "@TravellingWithParentId" };
                            // Parallel to parameters1, each value at the same index as its name;
                            // TravellingWithParnetId feeds @TravellingWithParentId.
                            object[] values1 = { TourPlanDetailId, TourStartDateTime, Latitude, Longitude, TourEndDateTime, VisitStatus, BMMeetingOptionId, OtherRemark, EmpId, TourReachedDestinationDateTime, TourMeetingStartedDateTime, DistanceTravelledInMeter, TravellingWithParnetId };
                            sqlprm = SqlHelper.Set_SQL_Parameters(parameters1, values1);
                            // A single save carries status, coordinates, stage timestamp, meeting
                            // option, remark, distance and parent employee for this step.
                            SqlHelper.ExecuteNonQuery(connString, CommandType.StoredProcedure, "Visit_Detail_Latitude_Longitude_From_APP_Save", sqlprm.ToArray());

                            respRow = new Dictionary<string, object>();
                            respRow.Add("Status", "success");
                            respRow.Add("StatusMsg", "Visit Details successfully saved");
                            returnValue.Add(respRow);
                            responseString = serializer.Serialize(returnValue);

                            // End if Session Id is Matching
                        }
                        else
                        {
                            throw new Exception("Invalid SessionId or SessionId is not valid.");
                        }
                        // End If OutPut Session Id not equal to null (means valid id Id)
                    }
                    else
                    {
                        throw new Exception("Invalid SessionId or EmployeeId.");
                    }
                }
                else
                {
                    // A header table with no rows returns the raw request text as the error
                    // message.
                    throw new Exception(requestData);
                }

            }
            catch (Exception ex)
            {
                // As in the other methods, the exception message is returned as it is, including
                // runtime messages from conversion, indexing or database failures.
                respRow = new Dictionary<string, object>();
                respRow.Add("Status", "error");
                respRow.Add("StatusMsg", ex.Message.ToString());
                returnValue.Add(respRow);
                responseString = serializer.Serialize(returnValue);
            }

            // Return Response to User
            return responseString;
        }
    }
}
