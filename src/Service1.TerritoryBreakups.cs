/*
 * Implements six JSON endpoints that check a mobile session and then return territory breakup rows
 * or business-partner area rows. Each method follows the same path.
 * Helper.convertJsonStringToDataSet turns the body into a DataSet, and required columns are
 * checked on its first table. The stored login value for EmployeeId is split on '|' and passed to
 * Helper.Generate_N_Validate_Session. Only when that result equals the client's SessionId does the
 * data procedure run, and its rows are copied into dictionaries and serialized with
 * JavaScriptSerializer. Every exception, including the validation ones thrown on purpose, is
 * caught and returned as a JSON error object, so no exception reaches WCF.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Web.Script.Serialization;

namespace SynoLia
{
    public partial class Service1 : IService1
    {
        /// <summary>
        /// Returns the rows that TerritoryBreakup_Get_BM yields for one TerritoryBreakupId and the
        /// caller's own EmployeeId, after the session check passes.
        /// </summary>
        public string Get_Offline_TerritoryBreakUp_Type(string requestData)
        {
            // result stays empty until one of the two Serialize calls runs. Every failure throws
            // into the catch, so every path ends with a serialized string.
            string result = "";
            JavaScriptSerializer js = new JavaScriptSerializer();
            // filteredItem is shared by both paths. On success it collects one dictionary per row.
            // The catch appends the error dictionary to it and serializes it directly, so an error
            // response is a bare array with no responseData wrapper.
            List<Dictionary<string, object>> filteredItem = new List<Dictionary<string, object>>();
            Dictionary<string, object> filteredItem1;
            // filterArr holds the success envelope, so a success response also serializes as an
            // array: [{"responseData":[...],"Status":"success"}].
            List<Dictionary<string, object>> filterArr = new List<Dictionary<string, object>>();
            try
            {

                // Only the first table and its first row are read from the converted request. If
                // the conversion produces no table, Tables[0] throws and the catch returns that
                // exception's message.
                DataSet dfinaldata = Helper.convertJsonStringToDataSet(requestData);

                // An empty first table is reported by throwing with the whole request body as the
                // message, so the client sees its own input echoed back in StatusMsg.
                if (dfinaldata.Tables[0].Rows.Count > 0)
                {
                    var dt = dfinaldata.Tables[0];
                    // The checks run in this order, so the first missing column decides the
                    // message. DataTable column lookups ignore case, which means the SessionID
                    // check and the later SessionId read refer to the same column.
                    if (!dt.Columns.Contains("EmployeeId"))
                        throw new Exception("EmployeeId Missing");

                    if (!dt.Columns.Contains("SessionID"))
                        throw new Exception("SessionId Missing");

                    if (!dt.Columns.Contains("DeviceID"))
                        throw new Exception("DeviceID Missing");
                    if (!dt.Columns.Contains("TerritoryBreakupId"))
                        throw new Exception("TerritoryBreakupId Missing");

                    // Convert.ToString turns DBNull into an empty string. A column that is present
                    // but null therefore passes the checks above and fails later when converted to
                    // Int64.
                    string EmployeeId = Convert.ToString(dt.Rows[0]["EmployeeId"]);
                    string sessionid = Convert.ToString(dt.Rows[0]["SessionId"]);
                    var TBrid = Convert.ToString(dt.Rows[0]["TerritoryBreakupId"]);
                    string[] sqlParam_name = { "@EmployeeId" };
                    Object[] sqlParam_value = { EmployeeId };
                    List<SqlParameter> list_sqlParameter = new List<SqlParameter>();
                    list_sqlParameter = SqlHelper.Set_SQL_Parameters(sqlParam_name, sqlParam_value);
                    // The login procedure receives EmployeeId as the raw request string. Its
                    // scalar result is expected to hold two parts separated by '|'.
                    var sPassword = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", list_sqlParameter.ToArray());
                    // A null scalar means no login value was found. It gets the same message as a
                    // session mismatch, so the client cannot tell the two cases apart.
                    if (sPassword != null)
                    {
                        // Split gives two or more parts only if the stored value contains '|'.
                        // Without one, strword[1] throws IndexOutOfRangeException, which the catch
                        // returns as the error message.
                        string[] strword = Convert.ToString(sPassword).Split('|');

                        // The session token is rebuilt from the two stored parts. It must match
                        // the client's SessionId exactly: the comparison is ordinal and
                        // case-sensitive, so any difference falls to the error branch.
                        string strSessionCheck = Helper.Generate_N_Validate_Session(strword[0], strword[1]);
                        if (strSessionCheck == sessionid)
                        {
                           
                            string[] sqlParam_name1 = { "@TerritoryBreakupId", "@EmployeeId" };
                            // Both ids must parse as Int64. For example, "12" becomes 12, while ""
                            // or "12a" throws FormatException and that message is returned as the
                            // error.
                            Object[] sqlParam_value1 = { Convert.ToInt64(TBrid),Convert.ToInt64(EmployeeId) };
                            list_sqlParameter = new List<SqlParameter>();
                            list_sqlParameter = SqlHelper.Set_SQL_Parameters(sqlParam_name1, sqlParam_value1);
                            // The data procedure runs only after the session matches, so an
                            // unauthenticated request never reaches this query.
                            DataSet btsdata = SqlHelper.ExecuteDataset(connString, CommandType.StoredProcedure, "TerritoryBreakup_Get_BM", list_sqlParameter.ToArray());
                            // A result with no tables or no rows is treated as an error, so a
                            // success response always carries at least one row.
                            if (btsdata.Tables.Count > 0 && btsdata.Tables[0].Rows.Count > 0)
                            {
                                foreach (DataRow dr in btsdata.Tables[0].Rows)
                                {
                                    // Each value is stored as its ToString text, so numbers and
                                    // flags arrive as strings and DBNull becomes "". If a named
                                    // column is absent from the result, the row indexer throws
                                    // ArgumentException and the call ends in the catch.
                                    var arritmparr = new Dictionary<string, Object>();
                                    arritmparr.Add("TerritoryTypeName", dr["TerritoryTypeName"].ToString());
                                    arritmparr.Add("TerritoryTypeId", dr["TerritoryTypeId"].ToString());
                                    arritmparr.Add("TerritoryBreakupId", dr["TerritoryBreakupId"].ToString());
                                    arritmparr.Add("TerritoryBreakupName", dr["TerritoryBreakupName"].ToString());
                                    arritmparr.Add("IsHillstation", dr["IsHillstation"].ToString());
                                    arritmparr.Add("Isapproved", dr["Isapproved"].ToString());
                                    arritmparr.Add("EmployeeId", dr["EmployeeId"].ToString());
                                    arritmparr.Add("ApprovedParentId", dr["ApprovedParentId"].ToString());
                                    arritmparr.Add("ApprovalDateTime", dr["ApprovalDateTime"].ToString());
                                    arritmparr.Add("Status", dr["Status"].ToString());
                                    filteredItem.Add(arritmparr);
                                }


                            }
                            else
                            {
                                throw new Exception("No Records Found.");
                            }
                            // fnial result 
                            filteredItem1 = new Dictionary<string, Object>();
                            filteredItem1.Add("responseData", filteredItem);
                            filteredItem1.Add("Status", "success");
                            filterArr.Add(filteredItem1);
                            result = js.Serialize(filterArr);
                            result = result.Replace("\\u0026", "&");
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
            catch (Exception exp)
            {
                // The error object has only Status and StatusMsg; it has no responseData key.
                filteredItem1 = new Dictionary<string, Object>();
                filteredItem1.Add("Status", "error");
                filteredItem1.Add("StatusMsg", exp.Message.ToString());
                filteredItem.Add(filteredItem1);
                result = js.Serialize(filteredItem);
            }
            // This second replacement runs on whichever string was built, so it applies to error
            // output as well as success output.
            return result.Replace("u0026", "&");
        }
        /// <summary>
        /// Performs the same request checks and session handshake as
        /// Get_Offline_TerritoryBreakUp_Type, but reads from TerritoryBreakup_Get_Details_BM. Each
        /// returned row uses the same ten keys.
        /// </summary>
        public string Get_Offline_TerritoryBreakUp_Details_Get_BM(string requestData)
        {
            string result = "";
            JavaScriptSerializer js = new JavaScriptSerializer();
            List<Dictionary<string, object>> filteredItem = new List<Dictionary<string, object>>();
            Dictionary<string, object> filteredItem1;
            List<Dictionary<string, object>> filterArr = new List<Dictionary<string, object>>();
            try
            {

                DataSet dfinaldata = Helper.convertJsonStringToDataSet(requestData);

                // A request that converts to an empty first table fails here, and its own body
                // becomes StatusMsg.
                if (dfinaldata.Tables[0].Rows.Count > 0)
                {
                    var dt = dfinaldata.Tables[0];
                    if (!dt.Columns.Contains("EmployeeId"))
                        throw new Exception("EmployeeId Missing");

                    if (!dt.Columns.Contains("SessionID"))
                        throw new Exception("SessionId Missing");

                    if (!dt.Columns.Contains("DeviceID"))
                        throw new Exception("DeviceID Missing");
                    // TerritoryBreakupId is required before authentication. A request without it
                    // never reaches the login lookup.
                    if (!dt.Columns.Contains("TerritoryBreakupId"))
                        throw new Exception("TerritoryBreakupId Missing");

                    string EmployeeId = Convert.ToString(dt.Rows[0]["EmployeeId"]);
                    string sessionid = Convert.ToString(dt.Rows[0]["SessionId"]);
                    var TBrid = Convert.ToString(dt.Rows[0]["TerritoryBreakupId"]);
                    string[] sqlParam_name = { "@EmployeeId" };
                    Object[] sqlParam_value = { EmployeeId };
                    List<SqlParameter> list_sqlParameter = new List<SqlParameter>();
                    list_sqlParameter = SqlHelper.Set_SQL_Parameters(sqlParam_name, sqlParam_value);
                    var sPassword = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", list_sqlParameter.ToArray());
                    if (sPassword != null)
                    {
                        string[] strword = Convert.ToString(sPassword).Split('|');

                        // The session must match before any detail data is read. A mismatch and a
                        // missing login value produce the same message.
                        string strSessionCheck = Helper.Generate_N_Validate_Session(strword[0], strword[1]);
                        if (strSessionCheck == sessionid)
                        {
                         
                           
                            string[] sqlParam_name1 = { "@TerritoryBreakupId", "@EmployeeId" };
                            // TerritoryBreakupId and the caller's EmployeeId are both bound as
                            // Int64. A non-numeric value in either throws FormatException, which
                            // is reported as the error.
                            Object[] sqlParam_value1 = { Convert.ToInt64(TBrid),Convert.ToInt64(EmployeeId) };
                            list_sqlParameter = new List<SqlParameter>();
                            list_sqlParameter = SqlHelper.Set_SQL_Parameters(sqlParam_name1, sqlParam_value1);
                            DataSet btsdata = SqlHelper.ExecuteDataset(connString, CommandType.StoredProcedure, "TerritoryBreakup_Get_Details_BM", list_sqlParameter.ToArray());
                            // An empty detail result is reported as "No Records Found." instead of
                            // an empty success array.
                            if (btsdata.Tables.Count > 0 && btsdata.Tables[0].Rows.Count > 0)
                            {
                                foreach (DataRow dr in btsdata.Tables[0].Rows)
                                {
                                    // Values are copied as strings in a fixed key order. A result
                                    // set missing any of these ten columns aborts the whole
                                    // response with an error.
                                    var arritmparr = new Dictionary<string, Object>();
                                    arritmparr.Add("TerritoryTypeName", dr["TerritoryTypeName"].ToString());
                                    arritmparr.Add("TerritoryTypeId", dr["TerritoryTypeId"].ToString());
                                    arritmparr.Add("TerritoryBreakupId", dr["TerritoryBreakupId"].ToString());
                                    arritmparr.Add("TerritoryBreakupName", dr["TerritoryBreakupName"].ToString());
                                    arritmparr.Add("IsHillstation", dr["IsHillstation"].ToString());
                                    arritmparr.Add("Isapproved", dr["Isapproved"].ToString());
                                    arritmparr.Add("EmployeeId", dr["EmployeeId"].ToString());
                                    arritmparr.Add("ApprovedParentId", dr["ApprovedParentId"].ToString());
                                    arritmparr.Add("ApprovalDateTime", dr["ApprovalDateTime"].ToString());
                                    arritmparr.Add("Status", dr["Status"].ToString());
                                    filteredItem.Add(arritmparr);
                                }


                            }
                            else
                            {
                                throw new Exception("No Records Found.");
                            }
                            // fnial result 
                            filteredItem1 = new Dictionary<string, Object>();
                            filteredItem1.Add("responseData", filteredItem);
                            filteredItem1.Add("Status", "success");
                            filterArr.Add(filteredItem1);
                            result = js.Serialize(filterArr);
                            result = result.Replace("\\u0026", "&");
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
                    // Any earlier throw in this method, whether deliberate or from a conversion,
                    // lands in the catch below.
                    throw new Exception(requestData);
                }

            }
            catch (Exception exp)
            {
                // The error response is a one-element array holding Status "error" and the
                // exception message.
                filteredItem1 = new Dictionary<string, Object>();
                filteredItem1.Add("Status", "error");
                filteredItem1.Add("StatusMsg", exp.Message.ToString());
                filteredItem.Add(filteredItem1);
                result = js.Serialize(filteredItem);
            }
            return result.Replace("u0026", "&");
        }
        /// <summary>
        /// Returns the business-partner areas that BusinessPartnerMaster_AreaName_Get yields for
        /// the caller's own EmployeeId, once the session check passes.
        /// </summary>
        public string offline_BusinessPartnerAreaName_Get(string requestData)
        {
            string result = "";
            JavaScriptSerializer js = new JavaScriptSerializer();
            List<Dictionary<string, object>> filteredItem = new List<Dictionary<string, object>>();
            Dictionary<string, object> filteredItem1;
            List<Dictionary<string, object>> filterArr = new List<Dictionary<string, object>>();
            try
            {

                DataSet dfinaldata = Helper.convertJsonStringToDataSet(requestData);

                if (dfinaldata.Tables[0].Rows.Count > 0)
                {
                    var dt = dfinaldata.Tables[0];
                    if (!dt.Columns.Contains("EmployeeId"))
                        throw new Exception("EmployeeId Missing");

                    if (!dt.Columns.Contains("SessionID"))
                        throw new Exception("SessionId Missing");

                    // Only EmployeeId, SessionID and DeviceID are required here; no territory id
                    // is needed.
                    if (!dt.Columns.Contains("DeviceID"))
                        throw new Exception("DeviceID Missing");

                    string EmployeeId = Convert.ToString(dt.Rows[0]["EmployeeId"]);
                    string sessionid = Convert.ToString(dt.Rows[0]["SessionId"]);
                    string[] sqlParam_name = { "@EmployeeId" };
                    Object[] sqlParam_value = { EmployeeId };
                    List<SqlParameter> list_sqlParameter = new List<SqlParameter>();
                    list_sqlParameter = SqlHelper.Set_SQL_Parameters(sqlParam_name, sqlParam_value);
                    // The lookup that decides authentication uses the same employee whose areas
                    // are later fetched.
                    var sPassword = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", list_sqlParameter.ToArray());
                    if (sPassword != null)
                    {
                        string[] strword = Convert.ToString(sPassword).Split('|');

                        string strSessionCheck = Helper.Generate_N_Validate_Session(strword[0], strword[1]);
                        if (strSessionCheck == sessionid)
                        {

                            string[] sqlParam_name1 = { "@EmployeeId" };
                            // EmployeeId is passed as Int64 to the area procedure. The login
                            // lookup above received it as a string, so a non-numeric id gets past
                            // login and fails only here.
                            Object[] sqlParam_value1 = { Convert.ToInt64(EmployeeId) };
                            list_sqlParameter = new List<SqlParameter>();
                            list_sqlParameter = SqlHelper.Set_SQL_Parameters(sqlParam_name1, sqlParam_value1);
                            DataSet btmdata = SqlHelper.ExecuteDataset(connString, CommandType.StoredProcedure, "BusinessPartnerMaster_AreaName_Get", list_sqlParameter.ToArray());
                            // An employee with no areas receives an error, not an empty list.
                            if (btmdata.Tables.Count > 0 && btmdata.Tables[0].Rows.Count > 0)
                            {
                                foreach (DataRow dr in btmdata.Tables[0].Rows)
                                {
                                    var arritmparr = new Dictionary<string, Object>();
                                    arritmparr.Add("AreaName", dr["AreaName"].ToString());
                                    // The client-facing key AreaId carries the CityAreaId column;
                                    // the other keys keep their column names.
                                    arritmparr.Add("AreaId", dr["CityAreaId"].ToString());
                                    arritmparr.Add("CityName", dr["CityName"].ToString());
                                    arritmparr.Add("IsApproved", dr["IsApproved"].ToString());
                                    arritmparr.Add("EmployeeId", dr["EmployeeId"].ToString());
                                    filteredItem.Add(arritmparr);
                                }


                            }
                            else
                            {
                                throw new Exception("No Records Found.");
                            }
                            // fnial result 
                            filteredItem1 = new Dictionary<string, Object>();
                            filteredItem1.Add("responseData", filteredItem);
                            filteredItem1.Add("Status", "success");
                            filterArr.Add(filteredItem1);
                            result = js.Serialize(filterArr);
                            result = result.Replace("\\u0026", "&");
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
                    // An empty request table echoes the request body as the error message.
                    throw new Exception(requestData);
                }

            }
            catch (Exception exp)
            {
                filteredItem1 = new Dictionary<string, Object>();
                filteredItem1.Add("Status", "error");
                filteredItem1.Add("StatusMsg", exp.Message.ToString());
                filteredItem.Add(filteredItem1);
                result = js.Serialize(filteredItem);
            }
            return result.Replace("u0026", "&");
        }
        /// <summary>
        /// Checks the session of the requesting EmployeeId, then lists the areas of a different
        /// employee, named by BMEmployeeId, through the same area procedure.
        /// </summary>
        public string offline_BusinessPartnerAreaName_Get_By_RM(string requestData)
        {
            string result = "";
            JavaScriptSerializer js = new JavaScriptSerializer();
            List<Dictionary<string, object>> filteredItem = new List<Dictionary<string, object>>();
            Dictionary<string, object> filteredItem1;
            List<Dictionary<string, object>> filterArr = new List<Dictionary<string, object>>();
            try
            {

                DataSet dfinaldata = Helper.convertJsonStringToDataSet(requestData);

                if (dfinaldata.Tables[0].Rows.Count > 0)
                {
                    var dt = dfinaldata.Tables[0];
                    if (!dt.Columns.Contains("EmployeeId"))
                        throw new Exception("EmployeeId Missing");

                    if (!dt.Columns.Contains("SessionID"))
                        throw new Exception("SessionId Missing");

                    if (!dt.Columns.Contains("DeviceID"))
                        throw new Exception("DeviceID Missing");

                    // BMEmployeeId is required only as a column. Its value is not checked until
                    // the Int64 conversion after authentication.
                    if (!dt.Columns.Contains("BMEmployeeId"))
                        throw new Exception("BMEmployeeId Missing");
                    string EmployeeId = Convert.ToString(dt.Rows[0]["EmployeeId"]);
                    string BMEmployeeId = Convert.ToString(dt.Rows[0]["BMEmployeeId"]);
                    string sessionid = Convert.ToString(dt.Rows[0]["SessionId"]);
                    string[] sqlParam_name = { "@EmployeeId" };
                    Object[] sqlParam_value = { EmployeeId };
                    List<SqlParameter> list_sqlParameter = new List<SqlParameter>();
                    list_sqlParameter = SqlHelper.Set_SQL_Parameters(sqlParam_name, sqlParam_value);
                    // Authentication uses EmployeeId, not BMEmployeeId, so the session belongs to
                    // the requester while the data belongs to BMEmployeeId.
                    var sPassword = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", list_sqlParameter.ToArray());
                    if (sPassword != null)
                    {
                        string[] strword = Convert.ToString(sPassword).Split('|');

                        string strSessionCheck = Helper.Generate_N_Validate_Session(strword[0], strword[1]);
                        if (strSessionCheck == sessionid)
                        {

                            string[] sqlParam_name2 = { "@EmployeeId" };
                            // BMEmployeeId is bound to the procedure's @EmployeeId parameter. For
                            // example, BMEmployeeId "305" makes this call return exactly what
                            // offline_BusinessPartnerAreaName_Get returns to employee 305.
                            Object[] sqlParam_value2 = { Convert.ToInt64(BMEmployeeId) };
                            list_sqlParameter = new List<SqlParameter>();
                            list_sqlParameter = SqlHelper.Set_SQL_Parameters(sqlParam_name2, sqlParam_value2);
                            DataSet btmdata = SqlHelper.ExecuteDataset(connString, CommandType.StoredProcedure, "BusinessPartnerMaster_AreaName_Get", list_sqlParameter.ToArray());
                            // An empty area list for the named employee is reported as an error.
                            if (btmdata.Tables.Count > 0 && btmdata.Tables[0].Rows.Count > 0)
                            {
                                foreach (DataRow dr in btmdata.Tables[0].Rows)
                                {
                                    var arritmparr = new Dictionary<string, Object>();
                                    arritmparr.Add("AreaName", dr["AreaName"].ToString());
                                    // As in the caller-only version, CityAreaId is exposed under
                                    // the key AreaId.
                                    arritmparr.Add("AreaId", dr["CityAreaId"].ToString());
                                    arritmparr.Add("CityName", dr["CityName"].ToString());
                                    arritmparr.Add("IsApproved", dr["IsApproved"].ToString());
                                    arritmparr.Add("EmployeeId", dr["EmployeeId"].ToString());
                                    filteredItem.Add(arritmparr);
                                }


                            }
                            else
                            {
                                throw new Exception("No Records Found.");
                            }
                            // fnial result 
                            filteredItem1 = new Dictionary<string, Object>();
                            filteredItem1.Add("responseData", filteredItem);
                            filteredItem1.Add("Status", "success");
                            filterArr.Add(filteredItem1);
                            result = js.Serialize(filterArr);
                            result = result.Replace("\\u0026", "&");
                        }
                        else
                        {
                            throw new Exception("Invalid SessionId or SessionId is not valid.");
                        }
                    }
                    else
                    {
                        // A missing login value for the requester gives the same message as a
                        // session mismatch.
                        throw new Exception("Invalid SessionId or SessionId is not valid.");
                    }
                }

                else
                {
                    throw new Exception(requestData);
                }

            }
            catch (Exception exp)
            {
                // Builds the error object from whatever exception ended the try block, including
                // the deliberate validation throws.
                filteredItem1 = new Dictionary<string, Object>();
                filteredItem1.Add("Status", "error");
                filteredItem1.Add("StatusMsg", exp.Message.ToString());
                filteredItem.Add(filteredItem1);
                result = js.Serialize(filteredItem);
            }
            return result.Replace("u0026", "&");
        }
        /// <summary>
        /// Checks the requester's session, then returns territory breakup details for another
        /// employee by reusing TerritoryBreakup_Get_Details_BM with BMEmployeeId.
        /// </summary>
        public string Get_Offline_TerritoryBreakUp_Details_Get_RM(string requestData)
        {
            string result = "";
            JavaScriptSerializer js = new JavaScriptSerializer();
            List<Dictionary<string, object>> filteredItem = new List<Dictionary<string, object>>();
            Dictionary<string, object> filteredItem1;
            List<Dictionary<string, object>> filterArr = new List<Dictionary<string, object>>();
            try
            {

                DataSet dfinaldata = Helper.convertJsonStringToDataSet(requestData);

                if (dfinaldata.Tables[0].Rows.Count > 0)
                {
                    var dt = dfinaldata.Tables[0];
                    if (!dt.Columns.Contains("EmployeeId"))
                        throw new Exception("EmployeeId Missing");
                    // Columns are checked in this order: EmployeeId, BMEmployeeId, SessionID,
                    // DeviceID, TerritoryBreakupId. The first one missing decides the error
                    // message.
                    if (!dt.Columns.Contains("BMEmployeeId"))
                        throw new Exception("BMEmployeeId Missing");

                    if (!dt.Columns.Contains("SessionID"))
                        throw new Exception("SessionId Missing");

                    if (!dt.Columns.Contains("DeviceID"))
                        throw new Exception("DeviceID Missing");
                    if (!dt.Columns.Contains("TerritoryBreakupId"))
                        throw new Exception("TerritoryBreakupId Missing");

                    string EmployeeId = Convert.ToString(dt.Rows[0]["EmployeeId"]);
                    var BMEmployeeId = Convert.ToString(dt.Rows[0]["BMEmployeeId"]);
                    string sessionid = Convert.ToString(dt.Rows[0]["SessionId"]);
                    var TBrid = Convert.ToString(dt.Rows[0]["TerritoryBreakupId"]);
                    string[] sqlParam_name = { "@EmployeeId" };
                    Object[] sqlParam_value = { EmployeeId };
                    List<SqlParameter> list_sqlParameter = new List<SqlParameter>();
                    list_sqlParameter = SqlHelper.Set_SQL_Parameters(sqlParam_name, sqlParam_value);
                    // The login value is looked up for the requester's EmployeeId, not for
                    // BMEmployeeId.
                    var sPassword = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", list_sqlParameter.ToArray());
                    if (sPassword != null)
                    {
                        string[] strword = Convert.ToString(sPassword).Split('|');

                        string strSessionCheck = Helper.Generate_N_Validate_Session(strword[0], strword[1]);
                        if (strSessionCheck == sessionid)
                        {


                            string[] sqlParam_name1 = { "@TerritoryBreakupId", "@EmployeeId" };
                            // BMEmployeeId takes the place of the caller id at @EmployeeId. The
                            // rows therefore match what
                            // Get_Offline_TerritoryBreakUp_Details_Get_BM returns when that
                            // employee calls it with the same TerritoryBreakupId.
                            Object[] sqlParam_value1 = { Convert.ToInt64(TBrid), Convert.ToInt64(BMEmployeeId) };
                            list_sqlParameter = new List<SqlParameter>();
                            list_sqlParameter = SqlHelper.Set_SQL_Parameters(sqlParam_name1, sqlParam_value1);
                            // This is the same procedure used by the BM detail endpoint, so the
                            // row shape and keys below are identical to it.
                            DataSet btsdata = SqlHelper.ExecuteDataset(connString, CommandType.StoredProcedure, "TerritoryBreakup_Get_Details_BM", list_sqlParameter.ToArray());
                            // No rows for this territory and employee pair ends in "No Records
                            // Found."
                            if (btsdata.Tables.Count > 0 && btsdata.Tables[0].Rows.Count > 0)
                            {
                                foreach (DataRow dr in btsdata.Tables[0].Rows)
                                {
                                    // Each row is copied as ten string values. A DBNull becomes
                                    // "", and a missing column throws ArgumentException.
                                    var arritmparr = new Dictionary<string, Object>();
                                    arritmparr.Add("TerritoryTypeName", dr["TerritoryTypeName"].ToString());
                                    arritmparr.Add("TerritoryTypeId", dr["TerritoryTypeId"].ToString());
                                    arritmparr.Add("TerritoryBreakupId", dr["TerritoryBreakupId"].ToString());
                                    arritmparr.Add("TerritoryBreakupName", dr["TerritoryBreakupName"].ToString());
                                    arritmparr.Add("IsHillstation", dr["IsHillstation"].ToString());
                                    arritmparr.Add("Isapproved", dr["Isapproved"].ToString());
                                    arritmparr.Add("EmployeeId", dr["EmployeeId"].ToString());
                                    arritmparr.Add("ApprovedParentId", dr["ApprovedParentId"].ToString());
                                    arritmparr.Add("ApprovalDateTime", dr["ApprovalDateTime"].ToString());
                                    arritmparr.Add("Status", dr["Status"].ToString());
                                    filteredItem.Add(arritmparr);
                                }


                            }
                            else
                            {
                                throw new Exception("No Records Found.");
                            }
                            // fnial result 
                            filteredItem1 = new Dictionary<string, Object>();
                            filteredItem1.Add("responseData", filteredItem);
                            filteredItem1.Add("Status", "success");
                            filterArr.Add(filteredItem1);
                            result = js.Serialize(filterArr);
                            result = result.Replace("\\u0026", "&");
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
                    // Throwing the request body sends it back to the client in StatusMsg.
                    throw new Exception(requestData);
                }

            }
            catch (Exception exp)
            {
                // The error response is a bare one-element array, unlike the wrapped success
                // envelope.
                filteredItem1 = new Dictionary<string, Object>();
                filteredItem1.Add("Status", "error");
                filteredItem1.Add("StatusMsg", exp.Message.ToString());
                filteredItem.Add(filteredItem1);
                result = js.Serialize(filteredItem);
            }
            return result.Replace("u0026", "&");
        }
        /// <summary>
        /// Checks the requester's session, then lists territory breakups for BMEmployeeId and
        /// TerritoryBreakupId from TerritoryBreakup_Get_new_RM. Its row shape differs from the
        /// other territory endpoints.
        /// </summary>
        public string Get_Offline_TerritoryBreakUp_Type_RM(string requestData)
        {
            string result = "";
            JavaScriptSerializer js = new JavaScriptSerializer();
            List<Dictionary<string, object>> filteredItem = new List<Dictionary<string, object>>();
            Dictionary<string, object> filteredItem1;
            List<Dictionary<string, object>> filterArr = new List<Dictionary<string, object>>();
            try
            {

                DataSet dfinaldata = Helper.convertJsonStringToDataSet(requestData);

                if (dfinaldata.Tables[0].Rows.Count > 0)
                {
                    var dt = dfinaldata.Tables[0];
                    if (!dt.Columns.Contains("EmployeeId"))
                        throw new Exception("EmployeeId Missing");
                    // BMEmployeeId is checked before SessionID, so a request missing both reports
                    // BMEmployeeId first.
                    if (!dt.Columns.Contains("BMEmployeeId"))
                        throw new Exception("BMEmployeeId Missing");

                    if (!dt.Columns.Contains("SessionID"))
                        throw new Exception("SessionId Missing");

                    if (!dt.Columns.Contains("DeviceID"))
                        throw new Exception("DeviceID Missing");
                    if (!dt.Columns.Contains("TerritoryBreakupId"))
                        throw new Exception("TerritoryBreakupId Missing");

                    string EmployeeId = Convert.ToString(dt.Rows[0]["EmployeeId"]);
                    var BMEmployeeId = Convert.ToString(dt.Rows[0]["BMEmployeeId"]);
                    string sessionid = Convert.ToString(dt.Rows[0]["SessionId"]);
                    var TBrid = Convert.ToString(dt.Rows[0]["TerritoryBreakupId"]);
                    string[] sqlParam_name = { "@EmployeeId" };
                    Object[] sqlParam_value = { EmployeeId };
                    List<SqlParameter> list_sqlParameter = new List<SqlParameter>();
                    list_sqlParameter = SqlHelper.Set_SQL_Parameters(sqlParam_name, sqlParam_value);
                    // Authentication again relies on the requester's EmployeeId; BMEmployeeId
                    // plays no part until the data query.
                    var sPassword = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", list_sqlParameter.ToArray());
                    if (sPassword != null)
                    {
                        string[] strword = Convert.ToString(sPassword).Split('|');

                        string strSessionCheck = Helper.Generate_N_Validate_Session(strword[0], strword[1]);
                        if (strSessionCheck == sessionid)
                        {


                            string[] sqlParam_name1 = { "@TerritoryBreakupId", "@EmployeeId" };
                            // Both values must parse as Int64. For example, TerritoryBreakupId "8"
                            // and BMEmployeeId "305" bind as 8 and 305, while a blank value throws
                            // FormatException.
                            Object[] sqlParam_value1 = { Convert.ToInt64(TBrid), Convert.ToInt64(BMEmployeeId) };
                            list_sqlParameter = new List<SqlParameter>();
                            list_sqlParameter = SqlHelper.Set_SQL_Parameters(sqlParam_name1, sqlParam_value1);
                            // The result must provide the seven copied columns plus
                            // CreatedDateTime. EmployeeId, ApprovedParentId and ApprovalDateTime
                            // are not read from this result.
                            DataSet btsdata = SqlHelper.ExecuteDataset(connString, CommandType.StoredProcedure, "TerritoryBreakup_Get_new_RM", list_sqlParameter.ToArray());
                            // An empty result is reported as an error, never as an empty
                            // responseData.
                            if (btsdata.Tables.Count > 0 && btsdata.Tables[0].Rows.Count > 0)
                            {
                                foreach (DataRow dr in btsdata.Tables[0].Rows)
                                {
                                    var arritmparr = new Dictionary<string, Object>();
                                    arritmparr.Add("TerritoryTypeName", dr["TerritoryTypeName"].ToString());
                                    arritmparr.Add("TerritoryTypeId", dr["TerritoryTypeId"].ToString());
                                    arritmparr.Add("TerritoryBreakupId", dr["TerritoryBreakupId"].ToString());
                                    arritmparr.Add("TerritoryBreakupName", dr["TerritoryBreakupName"].ToString());
                                    arritmparr.Add("IsHillstation", dr["IsHillstation"].ToString());
                                    arritmparr.Add("Isapproved", dr["Isapproved"].ToString());
                                    // Only seven plain string keys are copied here. The date is
                                    // added separately so it can be formatted.
                                    arritmparr.Add("Status", dr["Status"].ToString());
                                    // Convert.ToDateTime throws InvalidCastException on DBNull,
                                    // which turns the whole response into an error. The format
                                    // puts day first with two digits each for day and month, so
                                    // day 7 of month 11 gives 07/11 followed by the four-digit
                                    // year. The '/' is replaced by the current culture's date
                                    // separator.
                                    arritmparr.Add("CreatedDateTime", Convert.ToDateTime(dr["CreatedDateTime"]).ToString("dd/MM/yyyy"));
                                    filteredItem.Add(arritmparr);
                                }


                            }
                            else
                            {
                                throw new Exception("No Records Found.");
                            }
                            // fnial result 
                            filteredItem1 = new Dictionary<string, Object>();
                            filteredItem1.Add("responseData", filteredItem);
                            filteredItem1.Add("Status", "success");
                            filterArr.Add(filteredItem1);
                            result = js.Serialize(filterArr);
                            result = result.Replace("\\u0026", "&");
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
                    // An empty first table is reported with the raw request body as the message.
                    throw new Exception(requestData);
                }

            }
            catch (Exception exp)
            {
                // Every failure in this method, including a bad date value, ends up in this single
                // error object with its exception message.
                filteredItem1 = new Dictionary<string, Object>();
                filteredItem1.Add("Status", "error");
                filteredItem1.Add("StatusMsg", exp.Message.ToString());
                filteredItem.Add(filteredItem1);
                result = js.Serialize(filteredItem);
            }
            // Runs on both the error and the success string, like the other five methods.
            return result.Replace("u0026", "&");
        }
    }
}
