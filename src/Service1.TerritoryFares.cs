/*
 * Serves app requests about territory markets and travel fares. Each public method takes a JSON
 * string, turns it into a DataSet through Helper, checks that the required columns exist, and
 * authenticates the caller before touching territory data. Authentication is the same in every
 * method: the EmployeeId is looked up with Login_Get_By_EmployeeId_4_App_Authentication, the
 * pipe-separated result goes to Helper.Generate_N_Validate_Session, and the value returned must
 * equal the client's SessionId. Read methods list a market's business partners or pair territory
 * breakups as candidate fare routes; write methods set a market's approval or save fare chart
 * rows. Every method catches all exceptions and returns a JSON array holding one error object with
 * the message.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.Web.Security;
using System.Data.SqlClient;
using System.Web;
using System.Net;
using System.Net.Mail;
using Newtonsoft.Json;
using System.Web.Configuration;
using System.Data.SqlTypes;
using System.Security.Cryptography;
using System.Security.Authentication;
using System.Net.Http;
using System.Data.Common;
using Microsoft.SqlServer.Server;
using System.Reflection;
using System.Data.OleDb;
using System.Security.Principal;
using System.ServiceModel.Channels;
using System.Net.NetworkInformation;
using System.Net.Mime;
using System.Web.UI.WebControls;
using System.Runtime.Remoting.Messaging;
using System.Web.UI;
using System.Runtime.Remoting.Metadata.W3cXsd2001;
using static System.Net.Mime.MediaTypeNames;
using System.Web.Routing;
using System.Net.Http.Headers;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Web.Hosting;
using System.Web.UI.MobileControls;
using System.Web.UI.WebControls.Expressions;
using static System.Net.WebRequestMethods;
using System.Data.Sql;
using System.Web.UI.DataVisualization.Charting;
using System.Web.Script.Serialization;
namespace SynoLia
{
    public partial class Service1 : IService1
    {

        /// <summary>
        /// Returns the business partners linked to one territory market detail once the session
        /// check passes. The request's first table needs EmployeeId, SessionID, DeviceID and
        /// TerritoryMarketDetailId columns, and only its first row is read. On success the reply is
        /// an array with one object that holds responseData (one object per partner) and Status
        /// success.
        /// </summary>
        public string Offline_TerritoryMarketDetailGet_AllBusinessPartner_Detail(string requestData) //June 17 2024 Ver2.0.6.6
        {
            string result = "";
            JavaScriptSerializer objJss = new JavaScriptSerializer();
            // Response first collects the partner rows. On failure the error object is appended to
            // it, so what it holds depends on the path taken.
            List<Dictionary<string, object>> Response = new List<Dictionary<string, object>>();
            Dictionary<string, object> Status;
            // Status1 wraps the success payload so that success and error replies both serialize
            // as a one-element array at the top level.
            List<Dictionary<string, object>> Status1 = new List<Dictionary<string, object>>();
            try
            {
                Dictionary<string, object> DataRes;
                // The table layout comes from Helper's conversion. If it yields no tables,
                // Tables[0] throws and the catch reports that exception's message.
                DataSet requestJsonData = Helper.convertJsonStringToDataSet(requestData);
                if (requestJsonData.Tables[0].Rows.Count > 0)
                {
                    DataTable dt = requestJsonData.Tables[0];
                    // All column checks run before any database call. DataTable name lookup
                    // ignores case when there is no exact match, so the SessionID check covers the
                    // SessionId read below.
                    if (!dt.Columns.Contains("EmployeeId")) { throw new Exception("EmployeeId Missing"); }
                    if (!dt.Columns.Contains("SessionID")) { throw new Exception("SessionId Missing"); }
                    if (!dt.Columns.Contains("DeviceID")) { throw new Exception("DeviceID Missing"); }
                    if (!dt.Columns.Contains("TerritoryMarketDetailId")) { throw new Exception("TerritoryMarketDetailId Missing"); }

                    // Only row 0 is used, and any further rows in the request table are ignored.
                    string EmployeeId = Convert.ToString(dt.Rows[0]["EmployeeId"]);
                    string SessionId = Convert.ToString(dt.Rows[0]["SessionId"]);
                    string TerritoryMarketDetailId = Convert.ToString(dt.Rows[0]["TerritoryMarketDetailId"]);

                    string[] ParameterName = { "@EmployeeId" };
                    object[] ParameterValue = { EmployeeId };
                    List<SqlParameter> sp = new List<SqlParameter>();
                    sp = SqlHelper.Set_SQL_Parameters(ParameterName, ParameterValue);
                    // The scalar is the stored login value for this employee. A null result is
                    // handled as an invalid session in the else branch.
                    object obj = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", sp.ToArray());
                    if (obj != null)
                    {
                        // The stored value must hold at least two pipe-separated parts. Without a
                        // '|' the [1] index throws IndexOutOfRangeException, and the client gets
                        // that exception's message.
                        string[] SessionValue = obj.ToString().Split('|');

                        // The value Helper derives from the two stored parts must equal the
                        // client's SessionId exactly, as an ordinal string comparison; otherwise
                        // the request is refused.
                        if (Helper.Generate_N_Validate_Session(SessionValue[0], SessionValue[1]) == SessionId)
                        {

                            string[] parameterNames = { "@TerritoryMarketDetailId" };
                            // Convert.ToInt64 throws FormatException on a non-numeric id, and the
                            // catch returns that message as StatusMsg.
                            object[] parameterValues = { Convert.ToInt64(TerritoryMarketDetailId) };
                            sp = new List<SqlParameter>();
                            sp = SqlHelper.Set_SQL_Parameters(parameterNames, parameterValues);

                            DataSet BPNames = SqlHelper.ExecuteDataset(connString, CommandType.StoredProcedure, "TerritoryMarketBusinessPartner_Get", sp.ToArray());
                            // An empty result set and a zero-row table both end as a No Records
                            // Found error, never as an empty success list.
                            if (BPNames.Tables.Count > 0)
                            {
                                if (BPNames.Tables[0].Rows.Count > 0)
                                {
                                    foreach (DataRow dr in BPNames.Tables[0].Rows)
                                    {
                                        DataRes = new Dictionary<string, object>();
                                        // Each column is turned into a string, so DBNull values
                                        // come back as empty strings. A missing column throws
                                        // inside the loop, and the error entry is then appended
                                        // after the partners already added to Response.
                                        DataRes.Add("BusinessPartnerId", dr["BusinessPartnerId"].ToString());
                                        DataRes.Add("Code", dr["Code"].ToString());
                                        DataRes.Add("FirstName", dr["FirstName"].ToString());
                                        DataRes.Add("LastName", dr["LastName"].ToString());
                                        DataRes.Add("BusinessName", dr["BusinessName"].ToString());
                                        DataRes.Add("CustomerTypeId", dr["CustomerTypeId"].ToString());
                                        DataRes.Add("CustomerTypeName", dr["CustomerTypeName"].ToString());
                                        DataRes.Add("IsApproved", dr["IsApproved"].ToString());

                                        // AreaName falls back to StateName when it is null. Unlike
                                        // the other fields, the raw column value is stored rather
                                        // than its string form.
                                        if (dr["AreaName"] == DBNull.Value)
                                        {
                                            DataRes.Add("AreaName", dr["StateName"]);
                                        }
                                        else
                                        {
                                            DataRes.Add("AreaName", dr["AreaName"]);
                                        }
                                        Response.Add(DataRes);
                                    }
                                }
                                else
                                {
                                    throw new Exception("No Records Found.");
                                }
                                DataRes = new Dictionary<string, object>();
                                DataRes.Add("responseData", Response);
                                DataRes.Add("Status", "success");
                                Status1.Add(DataRes);
                                result = objJss.Serialize(Status1);
                                result = result.Replace(@"\u0026", @"&");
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
                        throw new Exception("Invalid SessionId or SessionId is not valid.");
                    }
                }
                else
                {
                    // An empty first table is rejected by throwing the raw request text, so
                    // StatusMsg echoes what the client sent.
                    throw new Exception(requestData);
                }
            }
            catch (Exception ex)
            {
                // Any failure becomes one error object in Response, including the validation
                // throws above and the conversion errors from the database layer.
                Status = new Dictionary<string, object>();
                Status.Add("Status", "error");
                Status.Add("StatusMsg", ex.Message.ToString());
                Response.Add(Status);
                result = objJss.Serialize(Response);
            }
            return result = result.Replace(@"u0026", @"&");
        }
        /// <summary>
        /// Sets the approval flag of one territory market detail and records the calling employee
        /// as the approver. The request needs TerritoryMarketDetailId, EmployeeId, SessionID,
        /// IsApproved and TerritoryBPDetails columns. The reply is a one-element array with Status
        /// and StatusMsg and has no responseData wrapper.
        /// </summary>
        public string Offline_Territory_MarketDetail_Approved_Status(string requestData) //June 17 2024 Ver2.0.6.6
        {
            string result = "";
            JavaScriptSerializer objJss = new JavaScriptSerializer();
            List<Dictionary<string, object>> Response = new List<Dictionary<string, object>>();
            Dictionary<string, object> Status;
            try
            {
                DataSet requestJsonData = Helper.convertJsonStringToDataSet(requestData);
                if (requestJsonData.Tables[0].Rows.Count > 0)
                {
                    DataTable dt = requestJsonData.Tables[0];
                    if (!dt.Columns.Contains("TerritoryMarketDetailId")) { throw new Exception("TerritoryMarketDetailId Missing"); }
                    if (!dt.Columns.Contains("EmployeeId")) { throw new Exception("EmployeeId Missing"); }
                    if (!dt.Columns.Contains("SessionID")) { throw new Exception("SessionId Missing"); }
                    if (!dt.Columns.Contains("IsApproved")) { throw new Exception("IsApproved Missing"); }
                    if (!dt.Columns.Contains("TerritoryBPDetails")) { throw new Exception("Territory BusinessPartner Details Missing"); }
                    string EmployeeId = Convert.ToString(dt.Rows[0]["EmployeeId"]);
                    // The same case-insensitive column lookup lets the SessionID check above and
                    // this SessionId read refer to the same column.
                    string SessionId = Convert.ToString(dt.Rows[0]["SessionId"]);
                    string[] ParameterName = { "@EmployeeId" };
                    object[] ParameterValue = { EmployeeId };
                    List<SqlParameter> sp = new List<SqlParameter>();
                    sp = SqlHelper.Set_SQL_Parameters(ParameterName, ParameterValue);
                    object obj = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", sp.ToArray());
                    if (obj != null)
                    {
                        string[] SessionValue = obj.ToString().Split('|');

                        if (Helper.Generate_N_Validate_Session(SessionValue[0], SessionValue[1]) == SessionId)
                        {

                            // Numeric conversions happen only after authentication, so the login
                            // lookup receives EmployeeId as the raw string first.
                            long lEmployeeId = Convert.ToInt64(EmployeeId);
                            long TerritoryMarketDetailId = Convert.ToInt64(dt.Rows[0]["TerritoryMarketDetailId"]);
                            // A boolean IsApproved converts to 1 or 0, while a non-numeric string
                            // throws FormatException, which the catch reports.
                            int IsApproved = Convert.ToInt32(dt.Rows[0]["IsApproved"]);
                            string TerritoryBPDetails = Convert.ToString(dt.Rows[0]["TerritoryBPDetails"]);
                            TerritoryBPDetails = TerritoryBPDetails.Replace("{", "").Replace("}", "");


                            string[] parameterNames = { "@TerritoryMarketDetailId", "@IsApproved", "@ApprovedParentId" };
                            // The caller's own EmployeeId is passed as @ApprovedParentId.
                            object[] parameterValues = { TerritoryMarketDetailId, IsApproved, lEmployeeId };
                            sp = new List<SqlParameter>();
                            sp = SqlHelper.Set_SQL_Parameters(parameterNames, parameterValues);

                            int result1 = Convert.ToInt32(SqlHelper.ExecuteNonQuery(connString, CommandType.StoredProcedure, "TerritoryMarket_ApprovedStatus_By_ParentEmployeeId", sp.ToArray()));

                            // The reply depends only on TerritoryMarketDetailId being positive. An
                            // id of 0 or less still runs the procedure and then reports Market
                            // Detail Not Approved.
                            if (TerritoryMarketDetailId > 0)
                            {
                                Status = new Dictionary<string, object>();
                                Status.Add("Status", "success");
                                Status.Add("StatusMsg", "Market Detail successfully Approved.");
                                Response.Add(Status);
                                result = objJss.Serialize(Response);
                            }
                            else
                            {
                                Status = new Dictionary<string, object>();
                                Status.Add("Status", "Error");
                                Status.Add("StatusMsg", "Market Detail Not Approved.");
                                Response.Add(Status);
                                result = objJss.Serialize(Response);
                            }
                        }
                        else
                        {
                            throw new Exception("Invalid SessionId or SessionId is not valid.");
                        }
                    }
                    else
                    {
                        // When the login lookup returns null, this method reports Invalid
                        // SessionId or EmployeeId; the listing methods use a different message.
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
                Status = new Dictionary<string, object>();
                Status.Add("Status", "error");
                Status.Add("StatusMsg", ex.Message.ToString());
                Response.Add(Status);
                result = objJss.Serialize(Response);
            }
            return result;
        }
        /// <summary>
        /// Builds every ordered pair of the territory breakups returned for the employee as
        /// candidate fare routes. For n breakups the list has n*n entries, including each breakup
        /// paired with itself and both directions of every pair. For rows A (id 4) and B (id 9) it
        /// yields A↔A 4|4, A↔B 4|9, B↔A 9|4 and B↔B 9|9.
        /// </summary>
        public string Get_Offline_TerritoryBreakUp_Type_Fare(string requestData) //June 17 2024 Ver2.0.6.6
        {
            string result = "";
            JavaScriptSerializer objJss = new JavaScriptSerializer();
            List<Dictionary<string, object>> Response = new List<Dictionary<string, object>>();
            Dictionary<string, object> Status;
            List<Dictionary<string, object>> Status1 = new List<Dictionary<string, object>>();
            try
            {
                Dictionary<string, object> DataRes;
                DataSet requestJsonData = Helper.convertJsonStringToDataSet(requestData);
                if (requestJsonData.Tables[0].Rows.Count > 0)
                {
                    DataTable dt = requestJsonData.Tables[0];
                    if (!dt.Columns.Contains("EmployeeId")) { throw new Exception("EmployeeId Missing"); }
                    if (!dt.Columns.Contains("SessionID")) { throw new Exception("SessionId Missing"); }
                    if (!dt.Columns.Contains("DeviceID")) { throw new Exception("DeviceID Missing"); }
                    if (!dt.Columns.Contains("TerritoryBreakupId")) { throw new Exception("TerritoryBreakupId Missing"); }

                    string EmployeeId = Convert.ToString(dt.Rows[0]["EmployeeId"]);
                    string SessionId = Convert.ToString(dt.Rows[0]["SessionId"]);
                    string TerritoryBreakupId = Convert.ToString(dt.Rows[0]["TerritoryBreakupId"]);

                    string[] ParameterName = { "@EmployeeId" };
                    object[] ParameterValue = { EmployeeId };
                    List<SqlParameter> sp = new List<SqlParameter>();
                    sp = SqlHelper.Set_SQL_Parameters(ParameterName, ParameterValue);
                    object obj = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", sp.ToArray());
                    if (obj != null)
                    {
                        string[] SessionValue = obj.ToString().Split('|');

                        if (Helper.Generate_N_Validate_Session(SessionValue[0], SessionValue[1]) == SessionId)
                        {

                            string[] parameterNames = { "@TerritoryBreakupId", "@EmployeeId" };
                            // Both ids must be numeric, and EmployeeId is reused here to scope the
                            // breakups to the caller.
                            object[] parameterValues = { Convert.ToInt64(TerritoryBreakupId), Convert.ToInt64(EmployeeId) };
                            sp = new List<SqlParameter>();
                            sp = SqlHelper.Set_SQL_Parameters(parameterNames, parameterValues);

                            // TerritoryBreakup_Get receives both the breakup id and the employee,
                            // and only its first table is read.
                            DataSet TerritoryBU = SqlHelper.ExecuteDataset(connString, CommandType.StoredProcedure, "TerritoryBreakup_Get", sp.ToArray());
                            if (TerritoryBU.Tables.Count > 0)
                            {
                                if (TerritoryBU.Tables[0].Rows.Count > 0)
                                {
                                    foreach (DataRow dr in TerritoryBU.Tables[0].Rows)
                                    {
                                        // The inner loop walks the same rows again, so each row is
                                        // paired with every row, itself included.
                                        foreach (DataRow dr1 in TerritoryBU.Tables[0].Rows)
                                        {
                                            DataRes = new Dictionary<string, object>();
                                            // Names are joined with the two-headed arrow character
                                            // and ids with '|'.
                                            // Offline_TerritoryStandardFareChart_Save splits that
                                            // id form on '|' to get the from and to ids.
                                            DataRes.Add("TerritoryBreakupName", dr["TerritoryBreakupName"].ToString() + '\u2194' + dr1["TerritoryBreakupName"].ToString());
                                            DataRes.Add("TerritoryBreakupId", dr["TerritoryBreakupId"].ToString() + '|' + dr1["TerritoryBreakupId"].ToString());
                                            Response.Add(DataRes);
                                        }

                                    }
                                }
                                else
                                {
                                    throw new Exception("No Records Found.");
                                }
                                DataRes = new Dictionary<string, object>();

                                DataRes.Add("responseData", Response);
                                DataRes.Add("Status", "success");

                                Status1.Add(DataRes);
                                result = objJss.Serialize(Status1);
                                result = result.Replace(@"\u0026", "&").Replace(@"\u003c", "<").Replace(@"\u003e", ">");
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
                Status = new Dictionary<string, object>();
                Status.Add("Status", "error");
                Status.Add("StatusMsg", ex.Message.ToString());
                Response.Add(Status);
                result = objJss.Serialize(Response);
            }
            return result = result.Replace(@"u0026", @"&");
        }
        /// <summary>
        /// Pairs breakups the same way as Get_Offline_TerritoryBreakUp_Type_Fare, but drops each
        /// pair for which doesTerritoryBreakUpRouteExists_4_Filter returns true for this employee.
        /// When every pair is dropped, it reports an error object instead of an empty list.
        /// </summary>
        public string Get_Offline_TerritoryBreakUp_Type_Fare_New(string requestData) //June 27 2024  Ver2.0.6.7
        {
            string result = "";
            JavaScriptSerializer objJss = new JavaScriptSerializer();
            List<Dictionary<string, object>> Response = new List<Dictionary<string, object>>();
            Dictionary<string, object> Status;
            List<Dictionary<string, object>> Status1 = new List<Dictionary<string, object>>();
            try
            {
                Dictionary<string, object> DataRes;
                DataSet requestJsonData = Helper.convertJsonStringToDataSet(requestData);
                if (requestJsonData.Tables[0].Rows.Count > 0)
                {
                    DataTable dt = requestJsonData.Tables[0];
                    if (!dt.Columns.Contains("EmployeeId")) { throw new Exception("EmployeeId Missing"); }
                    if (!dt.Columns.Contains("SessionID")) { throw new Exception("SessionId Missing"); }
                    if (!dt.Columns.Contains("DeviceID")) { throw new Exception("DeviceID Missing"); }
                    if (!dt.Columns.Contains("TerritoryBreakupId")) { throw new Exception("TerritoryBreakupId Missing"); }

                    string EmployeeId = Convert.ToString(dt.Rows[0]["EmployeeId"]);
                    string SessionId = Convert.ToString(dt.Rows[0]["SessionId"]);
                    string TerritoryBreakupId = Convert.ToString(dt.Rows[0]["TerritoryBreakupId"]);

                    string[] ParameterName = { "@EmployeeId" };
                    object[] ParameterValue = { EmployeeId };
                    List<SqlParameter> sp = new List<SqlParameter>();
                    sp = SqlHelper.Set_SQL_Parameters(ParameterName, ParameterValue);
                    object obj = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", sp.ToArray());
                    if (obj != null)
                    {
                        string[] SessionValue = obj.ToString().Split('|');

                        if (Helper.Generate_N_Validate_Session(SessionValue[0], SessionValue[1]) == SessionId)
                        {

                            string[] parameterNames = { "@TerritoryBreakupId", "@EmployeeId" };
                            object[] parameterValues = { Convert.ToInt64(TerritoryBreakupId), Convert.ToInt64(EmployeeId) };
                            sp = new List<SqlParameter>();
                            sp = SqlHelper.Set_SQL_Parameters(parameterNames, parameterValues);

                            DataSet TerritoryBU = SqlHelper.ExecuteDataset(connString, CommandType.StoredProcedure, "TerritoryBreakup_Get", sp.ToArray());
                            if (TerritoryBU.Tables.Count > 0)
                            {
                                if (TerritoryBU.Tables[0].Rows.Count > 0)
                                {
                                    foreach (DataRow dr in TerritoryBU.Tables[0].Rows)
                                    {
                                        foreach (DataRow dr1 in TerritoryBU.Tables[0].Rows)
                                        {
                                            // A dictionary is created for every pair, but it is
                                            // added to Response only when the route filter keeps
                                            // the pair.
                                            DataRes = new Dictionary<string, object>();
                                            // The filter runs once per ordered pair, so n breakups
                                            // cost n*n calls. From and To are passed in row order,
                                            // so 4|9 and 9|4 are checked separately.
                                            if (!doesTerritoryBreakUpRouteExists_4_Filter(Convert.ToInt64(EmployeeId), Convert.ToInt64(dr["TerritoryBreakupId"]), Convert.ToInt64(dr1["TerritoryBreakupId"])))
                                            {
                                                DataRes.Add("TerritoryBreakupName", dr["TerritoryBreakupName"].ToString() + '\u2194' + dr1["TerritoryBreakupName"].ToString());
                                                DataRes.Add("TerritoryBreakupId", dr["TerritoryBreakupId"].ToString() + '|' + dr1["TerritoryBreakupId"].ToString());
                                                Response.Add(DataRes);
                                            }
                                        }

                                    }


                                    // An empty list after filtering is not thrown. It produces
                                    // [{Status: error, StatusMsg: No Recored Found.}], the same
                                    // shape as the catch output.
                                    if (Response.Count > 0)
                                    {
                                        DataRes = new Dictionary<string, object>();

                                        DataRes.Add("responseData", Response);
                                        DataRes.Add("Status", "success");

                                        Status1.Add(DataRes);
                                        result = objJss.Serialize(Status1);
                                        result = result.Replace(@"\u0026", "&").Replace(@"\u003c", "<").Replace(@"\u003e", ">");
                                    }
                                    else
                                    {
                                        DataRes = new Dictionary<string, object>();
                                        DataRes.Add("Status", "error");
                                        DataRes.Add("StatusMsg", "No Recored Found.");

                                        Status1.Add(DataRes);
                                        result = objJss.Serialize(Status1);
                                        result = result.Replace(@"\u0026", "&").Replace(@"\u003c", "<").Replace(@"\u003e", ">");
                                    }
                                }
                                else
                                {
                                    throw new Exception("No Records Found.");
                                }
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
                Status = new Dictionary<string, object>();
                Status.Add("Status", "error");
                Status.Add("StatusMsg", ex.Message.ToString());
                Response.Add(Status);
                result = objJss.Serialize(Response);
            }
            return result = result.Replace(@"u0026", @"&");
        }
        /// <summary>
        /// Pairs breakups like the other fare listing methods, but loads them for BMEmployeeId.
        /// Each candidate pair is then filtered by tblTerritory_StandardFare_Duplicate using the
        /// authenticated EmployeeId. The request must carry BMEmployeeId in addition to the usual
        /// columns.
        /// </summary>
        public string Get_Offline_TerritoryBreakUp_Type_Fare_4_Parents(string requestData) //June 27 2024  Ver2.0.6.7
        {
            string result = "";
            JavaScriptSerializer objJss = new JavaScriptSerializer();
            List<Dictionary<string, object>> Response = new List<Dictionary<string, object>>();
            Dictionary<string, object> Status;

            List<Dictionary<string, object>> Status1 = new List<Dictionary<string, object>>();
            try
            {
                Dictionary<string, object> DataRes;
                DataSet requestJsonData = Helper.convertJsonStringToDataSet(requestData);
                if (requestJsonData.Tables[0].Rows.Count > 0)
                {
                    DataTable dt = requestJsonData.Tables[0];
                    if (!dt.Columns.Contains("EmployeeId")) { throw new Exception("EmployeeId Missing"); }
                    if (!dt.Columns.Contains("BMEmployeeId")) { throw new Exception("BMEmployeeId Missing"); }
                    if (!dt.Columns.Contains("SessionID")) { throw new Exception("SessionId Missing"); }
                    if (!dt.Columns.Contains("DeviceID")) { throw new Exception("DeviceID Missing"); }
                    if (!dt.Columns.Contains("TerritoryBreakupId")) { throw new Exception("TerritoryBreakupId Missing"); }

                    string EmployeeId = Convert.ToString(dt.Rows[0]["EmployeeId"]);
                    string SessionId = Convert.ToString(dt.Rows[0]["SessionId"]);
                    string TerritoryBreakupId = Convert.ToString(dt.Rows[0]["TerritoryBreakupId"]);
                    // Only the session of EmployeeId is checked, and BMEmployeeId only selects
                    // whose breakups are listed.
                    string BMEmployeeId = Convert.ToString(dt.Rows[0]["BMEmployeeId"]);

                    string[] ParameterName = { "@EmployeeId" };
                    object[] ParameterValue = { EmployeeId };
                    List<SqlParameter> sp = new List<SqlParameter>();
                    sp = SqlHelper.Set_SQL_Parameters(ParameterName, ParameterValue);
                    object obj = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", sp.ToArray());
                    if (obj != null)
                    {
                        string[] SessionValue = obj.ToString().Split('|');

                        if (Helper.Generate_N_Validate_Session(SessionValue[0], SessionValue[1]) == SessionId)
                        {

                            string[] parameterNames = { "@TerritoryBreakupId", "@EmployeeId" };
                            // BMEmployeeId must be numeric, otherwise Convert.ToInt64 throws and
                            // the catch reports it.
                            object[] parameterValues = { Convert.ToInt64(TerritoryBreakupId), Convert.ToInt64(BMEmployeeId) };
                            sp = new List<SqlParameter>();
                            sp = SqlHelper.Set_SQL_Parameters(parameterNames, parameterValues);

                            DataSet TerritoryBU = SqlHelper.ExecuteDataset(connString, CommandType.StoredProcedure, "TerritoryBreakup_Get", sp.ToArray());
                            if (TerritoryBU.Tables.Count > 0)
                            {
                                if (TerritoryBU.Tables[0].Rows.Count > 0)
                                {
                                    foreach (DataRow dr in TerritoryBU.Tables[0].Rows)
                                    {
                                        foreach (DataRow dr1 in TerritoryBU.Tables[0].Rows)
                                        {
                                            DataRes = new Dictionary<string, object>();

                                            // This call passes the procedure name followed by the
                                            // values EmployeeId, from id and to id. The scalar is
                                            // read as a count, and only a count of 0 keeps the
                                            // pair. One database call is made per ordered pair, so
                                            // 5 breakups cost 25 calls.
                                            int DupCnt = Convert.ToInt32(SqlHelper.ExecuteScalar(connString, "tblTerritory_StandardFare_Duplicate", Convert.ToInt64(EmployeeId), dr["TerritoryBreakupId"].ToString(), dr1["TerritoryBreakupId"].ToString()));

                                            if (DupCnt == 0)
                                            {
                                                DataRes.Add("TerritoryBreakupName", dr["TerritoryBreakupName"].ToString() + '\u2194' + dr1["TerritoryBreakupName"].ToString());
                                                DataRes.Add("TerritoryBreakupId", dr["TerritoryBreakupId"].ToString() + '|' + dr1["TerritoryBreakupId"].ToString());
                                                Response.Add(DataRes);
                                            }
                                        }

                                    }


                                    // As in the filtered variant, an empty list gives an error
                                    // object rather than a thrown exception.
                                    if (Response.Count > 0)
                                    {

                                        DataRes = new Dictionary<string, object>();

                                        DataRes.Add("responseData", Response);
                                        DataRes.Add("Status", "success");

                                        Status1.Add(DataRes);
                                        result = objJss.Serialize(Status1);
                                        result = result.Replace(@"\u0026", "&").Replace(@"\u003c", "<").Replace(@"\u003e", ">");
                                    }
                                    else
                                    {
                                        DataRes = new Dictionary<string, object>();
                                        DataRes.Add("Status", "error");
                                        DataRes.Add("StatusMsg", "No Recored Found.");

                                        Status1.Add(DataRes);
                                        result = objJss.Serialize(Status1);
                                        result = result.Replace(@"\u0026", "&").Replace(@"\u003c", "<").Replace(@"\u003e", ">");
                                    }
                                }
                                else
                                {
                                    throw new Exception("No Records Found.");
                                }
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
                Status = new Dictionary<string, object>();
                Status.Add("Status", "error");
                Status.Add("StatusMsg", ex.Message.ToString());
                Response.Add(Status);
                result = objJss.Serialize(Response);
            }
            return result = result.Replace(@"u0026", @"&");
        }
        //Add Standard Fare Chart
        public string Offline_TerritoryStandardFareChart_Save(string requestData) //April 19 2024 Ver2.0.6.1
        {
            // Saves standard fare chart rows sent in an SFCDetails table, together with a header
            // row that has EmployeeId, SessionID, IsActualFare and IsApproved. A row with
            // StandardFareChartId 0 is new and must not repeat another new route in the request or
            // a route already stored. Rows with a nonzero id go to the save procedure without the
            // duplicate check. The reply is a one-element array with Status and StatusMsg.
            string result = "";
            JavaScriptSerializer objJss = new JavaScriptSerializer();
            List<Dictionary<string, object>> Response = new List<Dictionary<string, object>>();
            Dictionary<string, object> Status;
            try
            {
                DataSet requestJsonData = Helper.convertJsonStringToDataSet(requestData);
                if (requestJsonData.Tables[0].Rows.Count > 0)
                {
                    DataTable dt = requestJsonData.Tables[0];
                    // Tables["SFCDetails"] is null when the request has no such table. The
                    // dt1.Columns checks below then throw NullReferenceException, which is
                    // reported through the catch.
                    DataTable dt1 = requestJsonData.Tables["SFCDetails"];
                    if (!dt.Columns.Contains("DeviceID")) { throw new Exception("DeviceID Missing"); }
                    if (!dt.Columns.Contains("EmployeeId")) { throw new Exception("EmployeeId Missing"); }
                    if (!dt.Columns.Contains("SessionID")) { throw new Exception("SessionId Missing"); }
                    if (!dt.Columns.Contains("IsActualFare")) { throw new Exception("IsActualFare Missing"); }
                    if (!dt.Columns.Contains("IsApproved")) { throw new Exception("IsApproved Missing"); }
                    // Detail columns are checked on the table as a whole, so individual rows may
                    // still hold null values that fail conversion later.
                    if (!dt1.Columns.Contains("StandardFareChartId")) { throw new Exception("StandardFareChartId Missing"); }
                    if (!dt1.Columns.Contains("TerritoryBreakupId")) { throw new Exception("TerritoryBreakupId Missing"); }
                    if (!dt1.Columns.Contains("TerritoryBreakupName")) { throw new Exception("TerritoryBreakupName Missing"); }
                    if (!dt1.Columns.Contains("ModeOfTravel")) { throw new Exception("ModeOfTravel Missing"); }
                    if (!dt1.Columns.Contains("DistanceInKM")) { throw new Exception("DistanceInKM Missing"); }
                    if (!dt1.Columns.Contains("Fare")) { throw new Exception("Fare Missing"); }
                    if (!dt1.Columns.Contains("TravelTypeId")) { throw new Exception("TravelTypeId Missing"); }
                    string EmployeeId = Convert.ToString(dt.Rows[0]["EmployeeId"]);
                    string SessionId = Convert.ToString(dt.Rows[0]["SessionId"]);


                    string[] ParameterName = { "@EmployeeId" };
                    object[] ParameterValue = { EmployeeId };
                    List<SqlParameter> sp = new List<SqlParameter>();
                    sp = SqlHelper.Set_SQL_Parameters(ParameterName, ParameterValue);
                    object obj = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", sp.ToArray());
                    if (obj != null)
                    {
                        string[] SessionValue = obj.ToString().Split('|');

                        if (Helper.Generate_N_Validate_Session(SessionValue[0], SessionValue[1]) == SessionId)
                        {
                            int IsApproved = Convert.ToInt32(dt.Rows[0]["IsApproved"]);
                            // IsActualFare is kept as a string and passed to the save procedure
                            // unconverted.
                            string IsActualFare = Convert.ToString(dt.Rows[0]["IsActualFare"]);

                            // An empty detail table returns an Error status without throwing and
                            // saves nothing.
                            if (dt1.Rows.Count > 0)
                            {
                                // newRoutes holds direction-independent keys of new routes, so the
                                // whole request is checked before any row is written.
                                HashSet<string> newRoutes = new HashSet<string>();
                                foreach (DataRow dr0 in dt1.Rows)
                                {
                                    // TerritoryBreakupId carries the from|to pair built by the
                                    // fare listing methods. A value without '|' makes tId[1]
                                    // throw, and a non-numeric part throws FormatException.
                                    string[] tId = Convert.ToString(dr0["TerritoryBreakupId"]).Split('|');
                                    long routeFrom = Convert.ToInt64(tId[0]), routeTo = Convert.ToInt64(tId[1]);
                                    // Only new rows are checked. The key is min|max, so 3|5 and
                                    // 5|3 collide: for new rows 5|3 then 3|5, the second Add
                                    // returns false and the request fails before any save. The
                                    // database check runs only when Add succeeds, because ||
                                    // short-circuits.
                                    if (Convert.ToInt64(dr0["StandardFareChartId"]) == 0 && (!newRoutes.Add(Math.Min(routeFrom, routeTo) + "|" + Math.Max(routeFrom, routeTo)) || Territory_Standard_Fare_CheckDuplicate_v2(Convert.ToInt64(EmployeeId), routeFrom, routeTo) > 0))
                                        throw new Exception("Territory Standard Fare Chart Detail already exists");
                                }
                                // Second pass writes the rows one at a time in request order.
                                foreach (DataRow dr1 in dt1.Rows)
                                {
                                    long StandardFareChartId = Convert.ToInt64(dr1["StandardFareChartId"]);
                                    string[] TerritoryId = Convert.ToString(dr1["TerritoryBreakupId"]).Split('|');
                                    long TerritoryBreakUpId_From = Convert.ToInt64(TerritoryId[0]);
                                    long TerritoryBreakUpId_To = Convert.ToInt64(TerritoryId[1]);
                                    long lEmployeeId = Convert.ToInt64(EmployeeId);
                                    string ModeOfTravel = Convert.ToString(dr1["ModeOfTravel"]);
                                    decimal DistanceInKM = Convert.ToDecimal(dr1["DistanceInKM"]);
                                    decimal Fare = Convert.ToDecimal(dr1["Fare"]);
                                    int TravelTypeId;
                                    // Convert.ToString turns DBNull into an empty string, so a
                                    // null or blank TravelTypeId becomes 0. Non-empty values go
                                    // through Int16, so values outside -32768..32767 throw
                                    // OverflowException.
                                    if (!String.IsNullOrEmpty(Convert.ToString(dr1["TravelTypeId"])))
                                        TravelTypeId = Convert.ToInt16(dr1["TravelTypeId"]);
                                    else
                                        TravelTypeId = 0;
                                    int DupCount;
                                    // New rows are checked against stored fares again right before
                                    // each save, so the check sees rows saved earlier in this
                                    // loop. Rows with an existing id skip it.
                                    if (StandardFareChartId == 0)
                                    {
                                        DupCount = Territory_Standard_Fare_CheckDuplicate_v2(lEmployeeId, TerritoryBreakUpId_From, TerritoryBreakUpId_To);
                                    }
                                    else
                                    {
                                        DupCount = 0;
                                    }

                                    if (DupCount <= 0)
                                    {


                                        string[] ParameterName1 = { "@StandardFareChartId", "@TerritoryBreakUpId_From", "@TerritoryBreakUpId_To", "@EmployeeId", "@ModeOfTravel", "@DistanceInKM", "@Fare", "@IsActualFare", "@IsApproved", "@TravelTypeId" };
                                        object[] ParameterValue1 = { StandardFareChartId, TerritoryBreakUpId_From, TerritoryBreakUpId_To, lEmployeeId, ModeOfTravel, DistanceInKM, Fare, IsActualFare, IsApproved, TravelTypeId };
                                        sp = new List<SqlParameter>();
                                        sp = SqlHelper.Set_SQL_Parameters(ParameterName1, ParameterValue1);
                                        // New and existing rows reach the same procedure; the id
                                        // passed in, 0 or not, is the only thing that tells them
                                        // apart.
                                        StandardFareChartId = Convert.ToInt64(SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Territory_standard_Fare_Chart_Save", sp.ToArray()));

                                        // A notification for the employee's parent, found through
                                        // Helper.getParentEmployeeId, is added once per saved row,
                                        // so a request with three rows produces three
                                        // notifications.
                                        Add_Notification_Details(Convert.ToInt64(EmployeeId), "Standard Fare Chart Created", "has Created Standard Fare Chart.", Helper.getParentEmployeeId(Convert.ToInt64(EmployeeId), connString));
                                    }
                                    else
                                    {
                                        throw new Exception("Territory Standard Fare Chart Detail already exists");
                                    }
                                }
                                // Success is reported only after every detail row has been saved
                                // without throwing.
                                Status = new Dictionary<string, object>();
                                Status.Add("Status", "success");
                                Status.Add("StatusMsg", "Territory Standard Fare Chart Detail successfully created");
                                Response.Add(Status);
                                result = objJss.Serialize(Response);
                            }
                            else
                            {
                                Status = new Dictionary<string, object>();
                                Status.Add("Status", "Error");
                                Status.Add("StatusMsg", "Territory Standard Fare Chart Detail Not Created.");
                                Response.Add(Status);
                                result = objJss.Serialize(Response);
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
                Status = new Dictionary<string, object>();
                Status.Add("Status", "error");
                Status.Add("StatusMsg", ex.Message.ToString());
                Response.Add(Status);
                result = objJss.Serialize(Response);
            }
            return result;
        }
    }
}
