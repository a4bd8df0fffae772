/*
 * Handles territory market and territory break-up requests: each string-taking endpoint receives a
 * JSON request string and returns a JSON string. Each one follows the same path. It parses the
 * request into a DataSet through Helper.convertJsonStringToDataSet, requires certain columns in
 * the first table and reads values from its first row. It authenticates the caller by comparing
 * Helper.Generate_N_Validate_Session's result with the supplied SessionId, then calls stored
 * procedures through SqlHelper with connString. Any exception, including the validation and
 * session ones thrown on purpose, is caught at the method boundary and returned as a one-element
 * list with Status "error" and the message as StatusMsg. The save endpoint checks for a duplicate
 * through TerritoryMarket_CheckDuplicate_v2 before writing, and the two listing endpoints add a
 * per-market partner count from a second query.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.Security.Cryptography;
using System.Web.Hosting;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.Script.Serialization;
using Newtonsoft.Json;
using System.Data.SqlTypes;
using System.Net.Mail;
using System.Net.Security;


namespace SynoLia
{
    // NOTE: You can use the "Rename" command on the "Refactor" menu to change the class name "Service1" in both code and config file together.
    public partial class Service1 : IService1
    {
        /// <summary>
        /// Stores an approve or reject decision for a territory break-up. After the session check
        /// it passes the break-up id, type, name, hill-station flag, caller id, BMEmployeeId and
        /// IsApproved to Territory_BreakUp_Approve_By_RM and raises a notification. It answers
        /// success when the procedure's scalar is positive and Status "Error" otherwise.
        /// </summary>
        public string Offline_TerritoryBreakUp_Type_ApproveStatus_RM(string requestData)
        {
            string strRsponseData = "";
            JavaScriptSerializer positionSerializer = new JavaScriptSerializer();
            // ReturnDR receives the error entry in the catch, while ResponseDR carries the success
            // or "Error" status entry, so each outcome is serialized from its own list.
            List<Dictionary<string, object>> ReturnDR = new List<Dictionary<string, object>>();
            Dictionary<string, object> DR;

            List<Dictionary<string, object>> ResponseDR = new List<Dictionary<string, object>>();

            // Everything from parsing through the database calls sits in this try, so a failure at
            // any step comes back as a JSON error payload built in the catch rather than as a
            // service fault.
            try
            {
                DataSet ds = Helper.convertJsonStringToDataSet(requestData);
                // An empty first table is rejected by throwing the raw request text as the
                // exception message, so the error payload echoes exactly what the client sent.
                if (ds.Tables[0].Rows.Count > 0)
                {
                    DataTable dt = ds.Tables[0];

                    // Each required column is checked before any value is read, so a missing one
                    // produces a named "X Missing" message instead of an exception from the row
                    // indexer. Column name lookups on a DataTable are case-insensitive, which is
                    // why checking SessionID matches the SessionId value read below.
                    if (!dt.Columns.Contains("EmployeeId"))
                    {
                        throw new Exception("EmployeeId Missing");
                    }
                    if (!dt.Columns.Contains("BMEmployeeId"))
                    {
                        throw new Exception("BMEmployeeId Missing");
                    }
                    if (!dt.Columns.Contains("SessionID"))
                    {
                        throw new Exception("SessionId Missing");
                    }
                    if (!dt.Columns.Contains("DeviceID"))
                    {
                        throw new Exception("DeviceID Missing");
                    }
                    if (!dt.Columns.Contains("TerritoryBreakupId"))
                    {
                        throw new Exception("TerritoryBreakupId Missing");
                    }
                    if (!dt.Columns.Contains("TerritoryTypeId"))
                    {
                        throw new Exception("TerritoryTypeId Missing");
                    }
                    if (!dt.Columns.Contains("IsApproved"))
                    {
                        throw new Exception("IsApproved Missing");
                    }
                    if (!dt.Columns.Contains("IsHillstation"))
                    {
                        throw new Exception("IsHillstation Missing");
                    }
                    if (!dt.Columns.Contains("TerritoryBreakUpName"))
                    {
                        throw new Exception("TerritoryBreakUpName Missing");
                    }


                    // Only the first row is read and any further rows are ignored. A value that
                    // Convert cannot turn into the target type, for example non-numeric text for
                    // TerritoryTypeId, throws, and Convert's message becomes the StatusMsg.
                    string str_SessionId = Convert.ToString(dt.Rows[0]["SessionId"]);
                    long TerritoryBreakupId = Convert.ToInt64(dt.Rows[0]["TerritoryBreakupId"]);
                    long TerritoryTypeId = Convert.ToInt64(dt.Rows[0]["TerritoryTypeId"]);
                    string TerritoryBreakUpName = Convert.ToString(dt.Rows[0]["TerritoryBreakUpName"]);
                    Boolean IsHillstation = Convert.ToBoolean(dt.Rows[0]["IsHillstation"]);


                    // EmployeeId stays a string here because it is first used as the
                    // authentication lookup parameter. It is converted to long only when the
                    // approval parameters are built.
                    string eMPLOYEE_ID = Convert.ToString(dt.Rows[0]["EmployeeId"]);
                    long bMEMPLOYEE_ID = Convert.ToInt64(dt.Rows[0]["BMEmployeeId"]);

                    int IsApproved = Convert.ToInt32(dt.Rows[0]["IsApproved"]);


                    // This is the session check repeated in every endpoint here. The stored
                    // procedure returns one value for the employee, a null result is reported as
                    // an invalid session, and the first two '|'-separated parts of the value are
                    // handed to Helper.Generate_N_Validate_Session. The request proceeds only when
                    // that result equals the client's SessionId under ordinary case-sensitive
                    // string equality.
                    string[] parameter1 = new string[] { "@EmployeeId" };
                    object[] values1 = new object[] { eMPLOYEE_ID };

                    List<SqlParameter> _parameter1 = new List<SqlParameter>();
                    _parameter1 = SqlHelper.Set_SQL_Parameters(parameter1, values1);

                    object passWord = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", _parameter1.ToArray());
                    if (passWord != null)
                    {
                        // The stored value must contain at least one '|'. Without it strvalues[1]
                        // raises IndexOutOfRangeException, and the catch reports that exception's
                        // message.
                        string[] strvalues = Convert.ToString(passWord).Split('|');

                        if (Helper.Generate_N_Validate_Session(strvalues[0], strvalues[1]) == str_SessionId)
                        {
                            // Parameter names and values are built as parallel arrays, so when a
                            // parameter is added both arrays must keep the same order and length.
                            string[] _strParameter = new string[] { "@TerritoryBreakupId", "@TerritoryTypeId", "@TerritoryBreakUpName", "@IsHillstation", "@EmployeeId", "@BMEmployeeId", "@IsApproved" };
                            Object[] _dValues = new Object[] { TerritoryBreakupId, TerritoryTypeId, TerritoryBreakUpName, IsHillstation, Convert.ToInt64(eMPLOYEE_ID), bMEMPLOYEE_ID, IsApproved };
                            _parameter1 = new List<SqlParameter>();
                            _parameter1 = SqlHelper.Set_SQL_Parameters(_strParameter, _dValues);

                            // The procedure's scalar replaces TerritoryBreakupId and from here on
                            // serves only as the outcome flag; a value above zero selects the
                            // success response.
                            TerritoryBreakupId = Convert.ToInt64(SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Territory_BreakUp_Approve_By_RM", _parameter1.ToArray()));

                            // The notification is raised before the result is inspected, so it
                            // goes out on both the success and the "Error" branch. The caller's id
                            // is the first argument and BMEmployeeId the last.
                            Add_Notification_Details(Convert.ToInt64(eMPLOYEE_ID), "Area Type Approved/Rejected", "has Approved/Rejecetd Area Type.", bMEMPLOYEE_ID);
                          

                            if (TerritoryBreakupId > 0)
                            {

                                DR = new Dictionary<string, object>();

                                DR.Add("Status", "success");
                                DR.Add("StatusMsg", "Area Break Up Successfully Approved Or Reject.");
                                ResponseDR.Add(DR);
                                strRsponseData = positionSerializer.Serialize(ResponseDR);
                                strRsponseData = strRsponseData.Replace(@"\u0026", "&");
                            }
                            else
                            {

                                DR = new Dictionary<string, object>();

                                DR.Add("Status", "Error");
                                DR.Add("StatusMsg", "Area Break Up Not Approved Or Reject.");
                                ResponseDR.Add(DR);
                                strRsponseData = positionSerializer.Serialize(ResponseDR);
                                strRsponseData = strRsponseData.Replace(@"\u0026", "&");
                            }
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
                DR = new Dictionary<string, object>();
                DR.Add("Status", "error");
                DR.Add("StatusMsg", ex.Message.ToString());
                ReturnDR.Add(DR);

                strRsponseData = positionSerializer.Serialize(ReturnDR);
            }

            return strRsponseData.Replace(@"u0026", "&");

        }

        /// <summary>
        /// Lists the pending market entries of another employee for the caller. The session is
        /// validated for EmployeeId, but TerritoryMarketDetail_Get_By_EmployeeId is queried with
        /// BMEmployeeId and the given TerritoryMarketDetailId. Rows whose Isapproved text is
        /// exactly "0" are kept, each gets a partner count, and the result is wrapped as
        /// [{"responseData":[...],"Status":"success"}].
        /// </summary>
        public string Get_Offline_Territory_Market_Detail_Get_By_RM(string requestData)
        {
            string strRsponseData = "";
            JavaScriptSerializer positionSerializer = new JavaScriptSerializer();
            List<Dictionary<string, object>> ReturnDR = new List<Dictionary<string, object>>();
            Dictionary<string, object> DR;

            List<Dictionary<string, object>> ResponseDR = new List<Dictionary<string, object>>();

            try
            {
                DataSet ds = Helper.convertJsonStringToDataSet(requestData);
                if (ds.Tables[0].Rows.Count > 0)
                {
                    DataTable dt = ds.Tables[0];

                    if (!dt.Columns.Contains("EmployeeId"))
                    {
                        throw new Exception("EmployeeId Missing");
                    }
                    if (!dt.Columns.Contains("BMEmployeeId"))
                    {
                        throw new Exception("BMEmployeeId Missing");
                    }
                    if (!dt.Columns.Contains("SessionID"))
                    {
                        throw new Exception("SessionId Missing");
                    }
                    if (!dt.Columns.Contains("DeviceID"))
                    {
                        throw new Exception("DeviceID Missing");
                    }
                    if (!dt.Columns.Contains("TerritoryMarketDetailId"))
                    {
                        throw new Exception("TerritoryMarketDetailId Missing");
                    }


                    // All four values are kept as strings and converted to long only when the
                    // query parameters are built. A non-numeric BMEmployeeId or
                    // TerritoryMarketDetailId therefore fails only after authentication, with
                    // Convert's FormatException message as StatusMsg.
                    string eMPLOYEE_ID = Convert.ToString(dt.Rows[0]["EmployeeId"]);
                    string bMEMPLOYEE_ID = Convert.ToString(dt.Rows[0]["BMEmployeeId"]);
                    string str_SessionId = Convert.ToString(dt.Rows[0]["SessionId"]);
                    string str_TerritoryMarketDetailId = Convert.ToString(dt.Rows[0]["TerritoryMarketDetailId"]);


                    // Get Employee Id from Login Get By Employee Id App Authenctication


                    string[] parameter1 = new string[] { "@EmployeeId" };
                    // This uses the same session check as the approve endpoint: the authenticated
                    // identity is EmployeeId, whatever BMEmployeeId says.
                    object[] values1 = new object[] { eMPLOYEE_ID };

                    List<SqlParameter> _parameter1 = new List<SqlParameter>();
                    _parameter1 = SqlHelper.Set_SQL_Parameters(parameter1, values1);

                    object passWord = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", _parameter1.ToArray());
                    if (passWord != null)
                    {
                        string[] strvalues = Convert.ToString(passWord).Split('|');

                        if (Helper.Generate_N_Validate_Session(strvalues[0], strvalues[1]) == str_SessionId)
                        {

                            string[] _strParameter = new string[] { "@TerritoryMarketDetailId", "@EmployeeId" };
                            // The employee parameter is BMEmployeeId, not the authenticated
                            // EmployeeId, so the listed markets belong to the employee named in
                            // BMEmployeeId.
                            Object[] _dValues = new Object[] { Convert.ToInt64(str_TerritoryMarketDetailId), Convert.ToInt64(bMEMPLOYEE_ID) };
                            _parameter1 = new List<SqlParameter>();
                            _parameter1 = SqlHelper.Set_SQL_Parameters(_strParameter, _dValues);

                            DataSet ds1 = SqlHelper.ExecuteDataset(connString, CommandType.StoredProcedure, "TerritoryMarketDetail_Get_By_EmployeeId", _parameter1.ToArray());
                            // A missing result table and an empty one are both reported as "No
                            // Records Found." through the catch, which gives Status "error" rather
                            // than an empty success list.
                            if (ds1.Tables.Count > 0 && ds1.Tables[0].Rows.Count > 0)
                            {
                                foreach (DataRow dRow in ds1.Tables[0].Rows)
                                {
                                    // Only rows whose Isapproved renders as the string "0" are
                                    // returned; for example, three rows with Isapproved 1, 0, 1
                                    // yield a single entry.
                                    if (dRow["Isapproved"].ToString() == "0")
                                    {
                                        DR = new Dictionary<string, object>();
                                        // Every field is returned in its string form, so DBNull
                                        // values become empty strings and dates are formatted in
                                        // the server's current culture.
                                        DR.Add("TerritoryMarketDetailId", dRow["TerritoryMarketDetailId"].ToString());
                                        DR.Add("TerritoryMarketName", dRow["TerritoryMarketName"].ToString());
                                        DR.Add("Isapproved", dRow["Isapproved"].ToString());
                                        DR.Add("EmployeeId", dRow["EmployeeId"].ToString());
                                        DR.Add("ApprovedParentId", dRow["ApprovedParentId"].ToString());
                                        DR.Add("ApprovalDateTime", dRow["ApprovalDateTime"].ToString());
                                        DR.Add("Status", dRow["Status"].ToString());

                                        // A second query runs for each kept row, with the detail
                                        // id passed as the procedure's parameter value. The first
                                        // column of the first returned row becomes
                                        // BusinessPartnerCount. If that procedure returns no rows,
                                        // the loop body never runs and the entry has no
                                        // BusinessPartnerCount key.
                                        DataSet ds2 = SqlHelper.ExecuteDataset(connString, "TerritoryMarketDetails_BusinessPartner_Count", dRow["TerritoryMarketDetailId"].ToString());

                                        foreach (DataRow dRow2 in ds2.Tables[0].Rows)
                                        {
                                            if (ds2.Tables[0].Rows.Count > 0)
                                            {
                                                DR.Add("BusinessPartnerCount", ds2.Tables[0].Rows[0][0].ToString());

                                            }
                                        }
                                        ReturnDR.Add(DR);
                                    }
                                }
                                // Rows exist, but all of them were filtered out by the Isapproved
                                // test, and this case is also reported as "No Records Found."
                                if (ReturnDR.Count == 0)
                                {
                                    throw new Exception("No Records Found.");
                                }

                            }
                            else
                            {
                                throw new Exception("No Records Found.");
                            }



                            // The listing success shape differs from the status endpoints: a
                            // one-element list whose object holds the entries under responseData
                            // plus Status "success", with no StatusMsg.
                            DR = new Dictionary<string, object>();
                            DR.Add("responseData", ReturnDR);
                            DR.Add("Status", "success");

                            ResponseDR.Add(DR);

                            strRsponseData = positionSerializer.Serialize(ResponseDR);
                            strRsponseData = strRsponseData.Replace(@"\u0026", "&");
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
                // ReturnDR serves as both the result list and the error list. An exception raised
                // after some entries were added, for example by a partner count query, is
                // therefore serialized after those entries rather than alone.
                DR = new Dictionary<string, object>();
                DR.Add("Status", "error");
                DR.Add("StatusMsg", ex.Message.ToString());
                ReturnDR.Add(DR);

                strRsponseData = positionSerializer.Serialize(ReturnDR);
            }

            return strRsponseData.Replace(@"u0026", "&");

        }

        /// <summary>
        /// Creates or updates a market entry for the caller and replaces its business partner
        /// links. After the session check it rejects a name that TerritoryMarket_CheckDuplicate_v2
        /// reports as taken, saves through Territory_MarketDetail_Save and sends a notification
        /// carrying the parent employee id. Then, only for a positive returned id, it deletes the
        /// old partner links and inserts one row for each row of the TerritoryBPDetails table.
        /// </summary>
        public string Offline_Territory_Market_Detail_Save(string requestData)
        {
            string lRsponseData = "";
            JavaScriptSerializer positionSerializer = new JavaScriptSerializer();

            List<Dictionary<string, object>> ReturnDR = new List<Dictionary<string, object>>();
            Dictionary<string, object> DR;

            try
            {
                DataSet ds = Helper.convertJsonStringToDataSet(requestData);
                if (ds.Tables[0].Rows.Count > 0)
                {

                    DataTable dt = ds.Tables[0];
                    // The partner list must arrive as a table named TerritoryBPDetails in the same
                    // request. It is first used only after the market row has been saved and the
                    // notification sent.
                    DataTable dtBPDetails = ds.Tables["TerritoryBPDetails"];

                    // Four columns are required by this endpoint; DeviceID is not among the
                    // columns checked here.
                    if (!dt.Columns.Contains("TerritoryMarketDetailId"))
                    {
                        throw new Exception("TerritoryMarketDetailId Missing");
                    }
                    if (!dt.Columns.Contains("EmployeeId"))
                    {
                        throw new Exception("EmployeeId Missing");
                    }
                    if (!dt.Columns.Contains("SessionID"))
                    {
                        throw new Exception("SessionId Missing");
                    }
                    if (!dt.Columns.Contains("TerritoryMarketName"))
                    {
                        throw new Exception("TerritoryMarketName Missing");
                    }

                   

                    string EMPLOYEE_ID = Convert.ToString(dt.Rows[0]["EmployeeId"]);
                    string str_SessionId = Convert.ToString(dt.Rows[0]["SessionId"]);
                 


                // This is the same session check as the other endpoints, but a null authentication
                // result is reported as "Invalid SessionId or EmployeeId."
                string[] parameter1 = new string[] { "@EmployeeId" };
                    object[] values1 = new object[] { EMPLOYEE_ID };

                    List<SqlParameter> _parameter1 = new List<SqlParameter>();
                    _parameter1 = SqlHelper.Set_SQL_Parameters(parameter1, values1);

                     object passWord = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", _parameter1.ToArray());
                    if (passWord != null)
                    {
                        string[] strvalues = Convert.ToString(passWord).Split('|');

                        if (Helper.Generate_N_Validate_Session(strvalues[0], strvalues[1]) == str_SessionId)
                        {

                            // The same three values feed both the duplicate check and the save, so
                            // the check runs against exactly the name, id and employee that would
                            // be written.
                            long TerritoryMarketDetailId = Convert.ToInt64(dt.Rows[0]["TerritoryMarketDetailId"]);
                            long EmployeeId = Convert.ToInt64(EMPLOYEE_ID);
                            string TerritoryMarketName = Convert.ToString(dt.Rows[0]["TerritoryMarketName"]);

                            //Get Duplication Check for Territory Market
                            int CountTerritoryMarketDetailName = TerritoryMarket_CheckDuplicate_v2(TerritoryMarketDetailId, EmployeeId, TerritoryMarketName);

                            // A count of zero or less lets the save proceed. A positive count, for
                            // example 1 for an existing market with that name, throws "Market
                            // Detail already exists" and nothing is written.
                            if (CountTerritoryMarketDetailName <= 0)
                            {
                                string[] _strParameter = new string[] { "@TerritoryMarketDetailId", "@TerritoryMarketName", "@EmployeeId" };
                                Object[] _dValues = new Object[] { TerritoryMarketDetailId, TerritoryMarketName, EmployeeId };
                                _parameter1 = new List<SqlParameter>();
                                _parameter1 = SqlHelper.Set_SQL_Parameters(_strParameter, _dValues);

                                // The procedure's scalar is the saved market id and replaces the
                                // request id. It keys both the partner delete and each partner
                                // insert below.
                                TerritoryMarketDetailId = Convert.ToInt64(SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Territory_MarketDetail_Save", _parameter1.ToArray()));
                                // Helper.getParentEmployeeId supplies the id passed as the last
                                // notification argument. Like the notification itself, this runs
                                // before the saved id is tested, so it happens on both outcomes.
                                long parentId = Helper.getParentEmployeeId(EmployeeId, connString);
                                Add_Notification_Details(EmployeeId, "Market Details Created", "has Created/Updated Market Details.", parentId);
                                if (TerritoryMarketDetailId > 0)
                                {
                                    // Existing partner links for the market are deleted first and
                                    // the incoming rows are then inserted, so the stored set
                                    // follows the request list instead of accumulating. An empty
                                    // TerritoryBPDetails table leaves the market with no links.
                                    SqlHelper.ExecuteNonQuery(connString, "Territory_MarketDetail_BusinessPartner_delete", TerritoryMarketDetailId);

                                    foreach (DataRow dr in dtBPDetails.Rows)
                                    {

                                        // CustomerTypeId 2 sets IsStockist to true and any other
                                        // value to false; for example, rows with types 2 and 3 are
                                        // saved with IsStockist true and false. The value is read
                                        // through Convert.ToInt16, so it must be a whole number
                                        // from -32768 to 32767.
                                        bool isStockist = Convert.ToInt16(dr["CustomerTypeId"]) == 2 ? true : false;
                                        string[] _strParameter2 = new string[] { "@TerritoryMarketDetailId", "@BusinessPartnerId", "@CustomerTypeId", "@IsStockist" };
                                        Object[] _dValues2 = new Object[] { TerritoryMarketDetailId, Convert.ToInt64(dr["BusinessPartnerId"]), Convert.ToInt16(dr["CustomerTypeId"]), isStockist };
                                        _parameter1 = new List<SqlParameter>();
                                        _parameter1 = SqlHelper.Set_SQL_Parameters(_strParameter2, _dValues2);

                                        SqlHelper.ExecuteNonQuery(connString, CommandType.StoredProcedure, "Territory_MarketDetail_BusinessPartner_Save", _parameter1.ToArray());
                                    }

                                    DR = new Dictionary<string, object>();

                                    DR.Add("Status", "success");
                                    // This success text is returned only after every partner row
                                    // has been inserted, because an insert failure throws into the
                                    // catch first.
                                    DR.Add("StatusMsg", "Market Detail successfully created.kindly wait for approval.");
                                    ReturnDR.Add(DR);
                                    lRsponseData = positionSerializer.Serialize(ReturnDR);
                                }
                                else
                                {
                                    DR = new Dictionary<string, object>();

                                    DR.Add("Status", "Error");
                                    DR.Add("StatusMsg", "Market Detail not created.");
                                    ReturnDR.Add(DR);
                                    lRsponseData = positionSerializer.Serialize(ReturnDR);
                                }

                            }
                            else
                            {
                                throw new Exception("Market Detail already exists");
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
                // The error shape is the same as in the other endpoints; the status list and the
                // error list are one object here because only one of them is filled in a given
                // call.
                DR = new Dictionary<string, object>();
                DR.Add("Status", "error");
                DR.Add("StatusMsg", ex.Message.ToString());
                ReturnDR.Add(DR);

                lRsponseData = positionSerializer.Serialize(ReturnDR);
            }

            return lRsponseData;

        }

        /// <summary>
        /// Submits deletion of one market entry. After the session check,
        /// TerritoryMarket_Details_Delete receives the market id and the caller's id. A positive
        /// scalar gives the message saying the request was sent to Admin; otherwise the result is
        /// Status "Error".
        /// </summary>
        public string Offline_Territory_Market_Detail_Delete(string requestData)
        {
            string lRsponseData = "";
            JavaScriptSerializer positionSerializer = new JavaScriptSerializer();

            List<Dictionary<string, object>> ReturnDR = new List<Dictionary<string, object>>();
            Dictionary<string, object> DR;

            try
            {

                DataSet ds = Helper.convertJsonStringToDataSet(requestData);
                if (ds.Tables[0].Rows.Count > 0)
                {
                    DataTable dt = ds.Tables[0];


                    // The id column is spelled TerritoryMarketdetailId here, and DeviceId is
                    // required. Because the lookup is case-insensitive, clients that send
                    // TerritoryMarketDetailId also pass this check.
                    if (!dt.Columns.Contains("TerritoryMarketdetailId"))
                    {
                        throw new Exception("TerritoryMarketdetailId Missing");
                    }
                    if (!dt.Columns.Contains("EmployeeId"))
                    {
                        throw new Exception("EmployeeId Missing");
                    }
                    if (!dt.Columns.Contains("SessionID"))
                    {
                        throw new Exception("SessionId Missing");
                    }
                    if (!dt.Columns.Contains("DeviceId"))
                    {
                        throw new Exception("DeviceId Missing");
                    }

                    string EMPLOYEE_ID = Convert.ToString(dt.Rows[0]["EmployeeId"]);
                    string str_SessionId = Convert.ToString(dt.Rows[0]["SessionId"]);



                    string[] parameter1 = new string[] { "@EmployeeId" };
                    object[] values1 = new object[] { EMPLOYEE_ID };

                    List<SqlParameter> _parameter1 = new List<SqlParameter>();
                    _parameter1 = SqlHelper.Set_SQL_Parameters(parameter1, values1);

                    object passWord = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", _parameter1.ToArray());
                    if (passWord != null)
                    {
                        string[] strvalues = Convert.ToString(passWord).Split('|');
                        if (Helper.Generate_N_Validate_Session(strvalues[0], strvalues[1]) == str_SessionId)
                        {
                            // Both ids are parsed only after authentication succeeds, so a bad id
                            // shows up as a conversion message rather than a missing-column one.
                            long EmployeeId = Convert.ToInt64(EMPLOYEE_ID);
                            long TerritoryMarketdetailId = Convert.ToInt64(dt.Rows[0]["TerritoryMarketdetailId"]);


                            string[] _strParameter = new string[] { "@TerritoryMarketdetailId", "@EmployeeId" };
                            Object[] _dValues = new Object[] { TerritoryMarketdetailId, EmployeeId };
                            _parameter1 = new List<SqlParameter>();
                            _parameter1 = SqlHelper.Set_SQL_Parameters(_strParameter, _dValues);

                            // The scalar overwrites the requested id and serves only as the
                            // outcome flag: a value above zero selects success.
                            TerritoryMarketdetailId = Convert.ToInt64(SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "TerritoryMarket_Details_Delete", _parameter1.ToArray()));

                            if (TerritoryMarketdetailId > 0)
                            {
                                DR = new Dictionary<string, object>();

                                DR.Add("Status", "success");
                                DR.Add("StatusMsg", "Request for deletion has been successfully send to Admin");
                                ReturnDR.Add(DR);
                                lRsponseData = positionSerializer.Serialize(ReturnDR);
                            }
                            else
                            {
                                DR = new Dictionary<string, object>();

                                DR.Add("Status", "Error");
                                DR.Add("StatusMsg", "Unable to delete Market Details");
                                ReturnDR.Add(DR);
                                lRsponseData = positionSerializer.Serialize(ReturnDR);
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
                DR = new Dictionary<string, object>();
                DR.Add("Status", "error");
                DR.Add("StatusMsg", ex.Message.ToString());
                ReturnDR.Add(DR);

                lRsponseData = positionSerializer.Serialize(ReturnDR);
            }

            return lRsponseData;
        }

        /// <summary>
        /// Runs TerritoryMarket_CheckDuplicate with the market id, employee id and name and returns
        /// its scalar as an int, which the save endpoint treats as a duplicate when positive. The
        /// scalar goes through Convert.ToInt16, so a null result gives 0 and a value outside -32768
        /// to 32767 throws OverflowException into the caller's catch.
        /// </summary>
        public int TerritoryMarket_CheckDuplicate_v2(Int64 TerritoryMarketDetailId, Int64 EmployeeId, string TerritoryMarketName)
        {
            string[] _strParameter = new string[] { "@TerritoryMarketDetailId", "@EmployeeId", "@TerritoryMarketName" };
            Object[] _dValues = new Object[] { TerritoryMarketDetailId, EmployeeId, TerritoryMarketName };
            List<SqlParameter> _parameter1 = new List<SqlParameter>();
            _parameter1 = SqlHelper.Set_SQL_Parameters(_strParameter, _dValues);

            int strId = Convert.ToInt16(SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "TerritoryMarket_CheckDuplicate", _parameter1.ToArray()));

            return strId;
        }

        public string Offline_Territory_Breakup_Master_Approved_Status(string requestData)
        {
            string lRsponseData = "";
            JavaScriptSerializer positionSerializer = new JavaScriptSerializer();

            List<Dictionary<string, object>> ReturnDR = new List<Dictionary<string, object>>();
            Dictionary<string, object> DR;

            try
            {
                DataSet ds = Helper.convertJsonStringToDataSet(requestData);
                if (ds.Tables[0].Rows.Count > 0)
                {

                    DataTable dt = ds.Tables[0];

                    if (!dt.Columns.Contains("TerritoryBreakupId"))
                    {
                        throw new Exception("TerritoryBreakupId Missing");
                    }
                    if (!dt.Columns.Contains("EmployeeId"))
                    {
                        throw new Exception("EmployeeId Missing");
                    }
                    if (!dt.Columns.Contains("SessionID"))
                    {
                        throw new Exception("SessionId Missing");
                    }
                    if (!dt.Columns.Contains("IsApproved"))
                    {
                        throw new Exception("IsApproved Missing");
                    }

                    // Only EmployeeId and SessionId are read before authentication. The break-up
                    // id and IsApproved are parsed afterwards, so conversion errors on them are
                    // reported only to authenticated callers.
                    string EMPLOYEE_ID = Convert.ToString(dt.Rows[0]["EmployeeId"]);
                    string str_SessionId = Convert.ToString(dt.Rows[0]["SessionId"]);




                    string[] parameter1 = new string[] { "@EmployeeId" };
                    object[] values1 = new object[] { EMPLOYEE_ID };

                    List<SqlParameter> _parameter1 = new List<SqlParameter>();
                    _parameter1 = SqlHelper.Set_SQL_Parameters(parameter1, values1);

                    object passWord = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", _parameter1.ToArray());
                    if (passWord != null)
                    {
                        string[] strvalues = Convert.ToString(passWord).Split('|');

                        if (Helper.Generate_N_Validate_Session(strvalues[0], strvalues[1]) == str_SessionId)
                        {
                            long EmployeeId = Convert.ToInt64(EMPLOYEE_ID);
                            long TerritoryBreakupId = Convert.ToInt64(dt.Rows[0]["TerritoryBreakupId"]);
                            int IsApproved = Convert.ToInt32(dt.Rows[0]["IsApproved"]);


                            string[] _strParameter = new string[] { "@TerritoryBreakupId", "@IsApproved", "@ApprovedParentId" };
                            Object[] _dValues = new Object[] { TerritoryBreakupId, IsApproved, EmployeeId };
                            _parameter1 = new List<SqlParameter>();
                            _parameter1 = SqlHelper.Set_SQL_Parameters(_strParameter, _dValues);

                            // Success is judged on the number that ExecuteNonQuery returns:
                            // greater than zero gives success, while zero or a negative value
                            // gives Status "Error".
                            int Count = Convert.ToInt32(SqlHelper.ExecuteNonQuery(connString, CommandType.StoredProcedure, "TerritoryBreakUp_ApprovedStatus_By_ParentEmployeeId", _parameter1.ToArray()));

                            if (Count > 0)
                            {

                                DR = new Dictionary<string, object>();

                                DR.Add("Status", "success");
                                DR.Add("StatusMsg", "Territory Breakup successfully Approval.");
                                ReturnDR.Add(DR);
                                lRsponseData = positionSerializer.Serialize(ReturnDR);
                            }
                            else
                            {

                                DR = new Dictionary<string, object>();

                                DR.Add("Status", "Error");
                                DR.Add("StatusMsg", "Territory Breakup Not Approval.");
                                ReturnDR.Add(DR);
                                lRsponseData = positionSerializer.Serialize(ReturnDR);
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
                DR = new Dictionary<string, object>();
                DR.Add("Status", "error");
                DR.Add("StatusMsg", ex.Message.ToString());
                ReturnDR.Add(DR);

                lRsponseData = positionSerializer.Serialize(ReturnDR);
            }

            return lRsponseData;
        }

        /// <summary>
        /// Lists all market entries for an employee, without the Isapproved filter used by the
        /// other listing, and adds an IsDelete flag to each. BMEmployeeId is optional; when the
        /// column is absent, the caller's own EmployeeId is used for the query, so a request with
        /// EmployeeId 15 and no BMEmployeeId lists employee 15's markets.
        /// </summary>
        public string Get_Offline_Territory_Market_Detail(string requestData)
        {
            string strRsponseData = "";
            JavaScriptSerializer positionSerializer = new JavaScriptSerializer();
            List<Dictionary<string, object>> ReturnDR = new List<Dictionary<string, object>>();
            Dictionary<string, object> DR;

            List<Dictionary<string, object>> ResponseDR = new List<Dictionary<string, object>>();

            try
            {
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
                    if (!dt.Columns.Contains("TerritoryMarketDetailId"))
                    {
                        throw new Exception("TerritoryMarketDetailId Missing");
                    }

                    string EMPLOYEE_ID = Convert.ToString(dt.Rows[0]["EmployeeId"]);
                    string str_SessionId = Convert.ToString(dt.Rows[0]["SessionId"]);
                    string str_TerritoryMarketDetailId = Convert.ToString(dt.Rows[0]["TerritoryMarketDetailId"]);

                    // The fallback reads the same first-row EmployeeId, so authentication and the
                    // query use one id unless BMEmployeeId is sent.
                    string bMEMPLOYEE_ID = "";
                    if (!dt.Columns.Contains("BMEmployeeId"))
                    {
                        bMEMPLOYEE_ID = Convert.ToString(dt.Rows[0]["EmployeeId"]);
                    }
                    else
                    {
                        bMEMPLOYEE_ID = Convert.ToString(dt.Rows[0]["BMEmployeeId"]);
                    }


                    // Get Employee Id from Login Get By Employee Id App Authenctication



                    string[] parameter1 = new string[] { "@EmployeeId" };
                    // This is the same session check as the other endpoints; the identity checked
                    // is always EmployeeId, even when BMEmployeeId selects whose markets are
                    // listed.
                    object[] values1 = new object[] { EMPLOYEE_ID };

                    List<SqlParameter> _parameter1 = new List<SqlParameter>();
                    _parameter1 = SqlHelper.Set_SQL_Parameters(parameter1, values1);

                    object passWord = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", _parameter1.ToArray());
                    if (passWord != null)
                    {
                        string[] strvalues = Convert.ToString(passWord).Split('|');

                        if (Helper.Generate_N_Validate_Session(strvalues[0], strvalues[1]) == str_SessionId)
                        {

                            string[] _strParameter = new string[] { "@TerritoryMarketDetailId", "@EmployeeId" };
                            Object[] _dValues = new Object[] { Convert.ToInt64(str_TerritoryMarketDetailId), Convert.ToInt64(bMEMPLOYEE_ID) };
                            _parameter1 = new List<SqlParameter>();
                            _parameter1 = SqlHelper.Set_SQL_Parameters(_strParameter, _dValues);


                            DataSet ds1 = SqlHelper.ExecuteDataset(connString, CommandType.StoredProcedure, "TerritoryMarketDetail_Get_By_EmployeeId", _parameter1.ToArray());
                            // Every returned row is added, so an existing non-empty result table
                            // always yields at least one entry, and no after-filter emptiness
                            // check is needed here.
                            if (ds1.Tables.Count > 0 && ds1.Tables[0].Rows.Count > 0)
                            {
                                foreach (DataRow dRow in ds1.Tables[0].Rows)
                                {
                                    DR = new Dictionary<string, object>();
                                    DR.Add("TerritoryMarketDetailId", dRow["TerritoryMarketDetailId"].ToString());
                                    DR.Add("TerritoryMarketName", dRow["TerritoryMarketName"].ToString());
                                    DR.Add("Isapproved", dRow["Isapproved"].ToString());
                                    DR.Add("EmployeeId", dRow["EmployeeId"].ToString());
                                    DR.Add("ApprovedParentId", dRow["ApprovedParentId"].ToString());
                                    DR.Add("ApprovalDateTime", dRow["ApprovalDateTime"].ToString());
                                    DR.Add("Status", dRow["Status"].ToString());
                                    // IsDelete is returned as a real boolean, unlike the string
                                    // fields. Convert.ToBoolean throws on DBNull, so a null
                                    // IsDelete fails the whole request through the catch.
                                    DR.Add("IsDelete", (Convert.ToBoolean(dRow["IsDelete"])));

                                    DataSet ds2 = SqlHelper.ExecuteDataset(connString, "TerritoryMarketDetails_BusinessPartner_Count", dRow["TerritoryMarketDetailId"].ToString());
                                    foreach (DataRow dRow2 in ds2.Tables[0].Rows)
                                    {
                                        if (ds2.Tables[0].Rows.Count > 0)
                                        {
                                            DR.Add("BusinessPartnerCount", ds2.Tables[0].Rows[0][0].ToString());

                                        }
                                    }
                                    ReturnDR.Add(DR);

                                }
                            }
                            else
                            {
                                throw new Exception("No Records Found.");
                            }


                            // This is the same success envelope as the filtered listing: the
                            // entries go under responseData beside Status "success".
                            DR = new Dictionary<string, object>();
                            DR.Add("responseData", ReturnDR);
                            DR.Add("Status", "success");

                            ResponseDR.Add(DR);

                            strRsponseData = positionSerializer.Serialize(ResponseDR);
                            strRsponseData = strRsponseData.Replace(@"\u0026", "&");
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
                DR = new Dictionary<string, object>();
                DR.Add("Status", "error");
                DR.Add("StatusMsg", ex.Message.ToString());
                ReturnDR.Add(DR);

                strRsponseData = positionSerializer.Serialize(ReturnDR);
            }

            return strRsponseData.Replace(@"u0026", "&");

        }
    }


    }
