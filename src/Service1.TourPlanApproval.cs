/*
 * Handles the tour-plan approval calls: listing a plan's partner details, committing approval or
 * rejection, searching business partners for a plan, saving a plan with its partner list, and
 * listing a manager's plans for a month. Each method follows the same path. It turns the request
 * JSON into a DataSet, checks that the required keys exist in the first table, and reads the first
 * row. It then authenticates the caller by comparing a session id regenerated from the stored
 * login with the one sent. Finally it calls stored procedures over the shared connString. Every
 * outcome, including any exception, is returned as serialized JSON: a success wrapper or a single
 * error object with Status and StatusMsg.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Device.Location;
using System.Globalization;
using System.Linq;
using System.Net.Mail;
using System.Security.Cryptography;
using System.Web;
using System.Web.Script.Serialization;

namespace SynoLia
{
    // NOTE: You can use the "Rename" command on the "Refactor" menu to change the class name "Service1" in code, svc and config file together.
    public partial class Service1 : IService1
    {


        #region Web Methods

        /* ---------------------------------------------------------------------------------------------------------------------- */

        //Date : 23/02/2024
        //Purpose : Employee's TourPlan Detail List By TourPlan id to approve/Reject by parentEmployeeId


        public string Employee_TourPlan_Detail_Get_For_Approval_Rejection_By_ParentEmployeeId_N_TourPlanId(string requestData)
        {

            #region Variable Declaration

            string returnStr = "";
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            // Holds one dictionary per detail record on success, or the single error object added
            // in the catch block; rows1 wraps it so the success payload is an array holding one
            // object.
            List<Dictionary<string, object>> rows = new List<Dictionary<string, object>>();
            Dictionary<string, object> dict;
            List<Dictionary<string, object>> rows1 = new List<Dictionary<string, object>>();



            #endregion

            // Every failure inside the try, from a missing key to a failed conversion or a
            // database error, becomes an exception whose Message is returned as StatusMsg, so the
            // method always answers with JSON instead of throwing to the caller.
            try
            {
                // Only the first table and its first row are read below; any further rows in the
                // request are ignored.
                DataSet ds = Helper.convertJsonStringToDataSet(requestData);

                // When the first table is empty, the raw request text itself is thrown and comes
                // back as the error message.
                if (ds.Tables[0].Rows.Count > 0)
                {

                    #region Variable Assignment

                    DataTable dtInput = ds.Tables[0];

                    #region This Method Contains all validations

                    // These checks only confirm that each key exists, not that it has a value.
                    // DataTable column lookup ignores case when the name is unambiguous, so the
                    // "SessionID" check also covers the "SessionId" read below.
                    if (!dtInput.Columns.Contains("EmployeeId")) throw new Exception("EmployeeId Missing");
                    if (!dtInput.Columns.Contains("SessionID")) throw new Exception("SessionId Missing");
                    if (!dtInput.Columns.Contains("DeviceID")) throw new Exception("DeviceID Missing");
                    if (!dtInput.Columns.Contains("TourPlanId")) throw new Exception("TourPlanId Missing");

                    #endregion

                    // All three values are read as strings. TourPlanId is converted to Int64 only
                    // at the detail query, so an empty or non-numeric id fails there and is
                    // returned as an error response.
                    string EmployeeId = Convert.ToString(dtInput.Rows[0]["EmployeeId"]);
                    string SessionId = Convert.ToString(dtInput.Rows[0]["SessionId"]);
                    string TourPlanId = Convert.ToString(dtInput.Rows[0]["TourPlanId"]);


                    #endregion

                    #region Session Validation

                    // Parallel arrays: each name is paired with the value at the same index when
                    // Set_SQL_Parameters builds the parameter list.
                    string[] strSPNames = { "@EmployeeId" };
                    Object[] objSPValues = { EmployeeId };

                    List<SqlParameter> arrParams = new List<SqlParameter>();
                    arrParams = SqlHelper.Set_SQL_Parameters(strSPNames, objSPValues);

                    // The authentication procedure returns a single scalar. Null means no login
                    // row exists for this EmployeeId, which leads to the "Invalid SessionId or
                    // EmployeeId." error.
                    Object obj = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", arrParams.ToArray());

                    #endregion

                    if (obj != null)
                    {
                        #region Validating Password and Session

                        // The scalar is split on '|' into the stored password and the stored
                        // session id. A value without '|' makes strLoginDet[1] throw
                        // IndexOutOfRangeException, which the catch block reports as an error.
                        string[] strLoginDet = Convert.ToString(obj).Split('|');

                        string SavedPassword = strLoginDet[0];

                        string SavedSessionId = strLoginDet[1];

                        //Validating Session




                        string GenSessionID = Helper.Generate_N_Validate_Session(SavedPassword, SavedSessionId);

                        #endregion

                        // The session id regenerated from the stored values must equal the
                        // caller's SessionId exactly, using case-sensitive ordinal string
                        // equality. Any difference ends in the session error, and no plan data is
                        // read.
                        if (GenSessionID == SessionId)
                        {


                            // The requested TourPlanId is passed as the only positional argument
                            // of the detail procedure.
                            DataSet dsTourPlanDet = SqlHelper.ExecuteDataset(connString, "TourPlan_Detail_Get_By_TourPlanId", Convert.ToInt64(TourPlanId));


                            // An empty DataSet and an empty first table both produce the same "No
                            // Records Found." error.
                            if (dsTourPlanDet.Tables.Count > 0)
                            {
                                if (dsTourPlanDet.Tables[0].Rows.Count > 0)
                                {
                                    foreach (DataRow dr in dsTourPlanDet.Tables[0].Rows)
                                    {
                                        // Each detail row becomes a new dictionary with a fixed
                                        // key order. The requested TourPlanId is repeated on every
                                        // record, and Convert.ToString turns database nulls into
                                        // "".
                                        dict = new Dictionary<string, object>();
                                        dict.Add("TourPlanId", TourPlanId);
                                        dict.Add("TourPlanDetailId", Convert.ToString(dr["TourPlanDetailId"]));
                                        dict.Add("BusinessPartnerId", Convert.ToString(dr["BusinessPartnerId"]));
                                        dict.Add("Code", Convert.ToString(dr["Code"]));
                                        dict.Add("FirstName", Convert.ToString(dr["FirstName"]));
                                        dict.Add("LastName", Convert.ToString(dr["LastName"]));
                                        dict.Add("BusinessName", Convert.ToString(dr["BusinessName"]));

                                        dict.Add("PreferredDay", Convert.ToString(dr["PreferredDay"]));


                                        dict.Add("CustomerTypeName", Convert.ToString(dr["CustomerTypeName"]));
                                        // The output key CustomerTypeId is read from the result
                                        // column CustomerType. If any listed column is absent from
                                        // the result, the row indexer throws and the whole call
                                        // returns an error.
                                        dict.Add("CustomerTypeId", Convert.ToString(dr["CustomerType"]));
                                        dict.Add("RMEmployeeId", Convert.ToString(dr["RMEmployeeId"]));
                                        rows.Add(dict);
                                    }

                                    // Success shape: [ { "responseData": [ ...records ], "Status":
                                    // "success" } ].
                                    dict = new Dictionary<string, object>();
                                    dict.Add("responseData", rows);
                                    dict.Add("Status", "success");
                                    rows1.Add(dict);



                                    returnStr = serializer.Serialize(rows1);

                                    //to parse return output
                                    returnStr = returnStr.Replace("\\u0026", "&");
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
                #region This block will trigger when exception occurs.

                // Error shape: [ { "Status": "error", "StatusMsg": message } ]. The object is
                // added to rows, which is normally still empty here because the checks that throw
                // run before any record is built.
                dict = new Dictionary<string, object>();
                dict.Add("Status", "error");
                dict.Add("StatusMsg", ex.Message.ToString());

                rows.Add(dict);

                returnStr = serializer.Serialize(rows);

                #endregion
            }



            //to parse return output
            return returnStr.Replace("u0026", "&");
        }

        /* ---------------------------------------------------------------------------------------------------------------------- */

        //Date : 23/02/2024
        //Purpose : Employee's TourPlan Commit Action

        public string Employee_TourPlan_Monthly_Approval_Rejection_Commit_By_ParentEmployeeId(string requestData)
        {

            #region Variable Declaration

            string returnStr = "";
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            List<Dictionary<string, object>> rows = new List<Dictionary<string, object>>();
            List<Dictionary<string, object>> rows1 = new List<Dictionary<string, object>>();
            Dictionary<string, object> dict;


            #endregion

            try
            {
                // The same request parsing, key checks and session validation as the detail lookup
                // come before any update.
                DataSet ds = Helper.convertJsonStringToDataSet(requestData);

                if (ds.Tables[0].Rows.Count > 0)
                {

                    #region Variable Assignment

                    DataTable dtInput = ds.Tables[0];



                    #region This Method Contains all validations

                    // All seven keys must be present, even if Reason or TourPlanDetailId is empty.
                    // An empty Reason is stored as an empty remark.
                    if (!dtInput.Columns.Contains("EmployeeId")) throw new Exception("EmployeeId Missing");
                    if (!dtInput.Columns.Contains("SessionID")) throw new Exception("SessionId Missing");
                    if (!dtInput.Columns.Contains("DeviceID")) throw new Exception("DeviceID Missing");
                    if (!dtInput.Columns.Contains("TourPlanId")) throw new Exception("TourPlanId Missing");
                    if (!dtInput.Columns.Contains("IsApproved")) throw new Exception("IsApproved Missing");
                    if (!dtInput.Columns.Contains("Reason")) throw new Exception("Reason Missing");
                    if (!dtInput.Columns.Contains("TourPlanDetailId")) throw new Exception("TourPlanDetailId  Missing");






                    #endregion

                    string EmployeeId = Convert.ToString(dtInput.Rows[0]["EmployeeId"]);
                    String SessionId = Convert.ToString(dtInput.Rows[0]["SessionId"]);

                    // TourPlanDetailId carries comma-separated "detailId=flag" pairs, optionally
                    // wrapped in braces. Trimming and removing every brace turns "{12=1,13=0}"
                    // into "12=1,13=0".
                    string TourPlanDetailId = Convert.ToString(dtInput.Rows[0]["TourPlanDetailId"]).Trim().Replace("{", "").Replace("}", "");


                    #endregion

                    #region Session Validation

                    string[] strSPNames = { "@EmployeeId" };
                    Object[] objSPValues = { EmployeeId };

                    List<SqlParameter> arrParams = new List<SqlParameter>();
                    arrParams = SqlHelper.Set_SQL_Parameters(strSPNames, objSPValues);

                    // The session is validated against the same authentication procedure as the
                    // other methods: the stored password and session id are split on '|' and used
                    // to regenerate the expected session id.
                    Object obj = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", arrParams.ToArray());

                    #endregion

                    if (obj != null)
                    {
                        #region Validating Password and Session

                        string[] strLoginDet = Convert.ToString(obj).Split('|');

                        string SavedPassword = strLoginDet[0];

                        string SavedSessionId = strLoginDet[1];



                        string GenSessionID = Helper.Generate_N_Validate_Session(SavedPassword, SavedSessionId);

                        #endregion

                        // A mismatch throws before any update is made, so a rejected session never
                        // changes approval data.
                        if (GenSessionID == SessionId)
                        {
                            #region Assigning Request values to variables.
                            var createdBy = Convert.ToInt64(EmployeeId);
                            // TourPlanId, IsApproved and Reason are converted only after the
                            // session passes, so malformed values come back as conversion errors
                            // rather than session errors.
                            Int64 TourPlanId = Convert.ToInt64(dtInput.Rows[0]["TourPlanId"]);

                            // Convert.ToInt16 accepts only whole numbers from -32768 to 32767.
                            // Anything else throws and is returned as an error.
                            var IsApproved = Convert.ToInt16(dtInput.Rows[0]["IsApproved"]);

                            var Remark = Convert.ToString(dtInput.Rows[0]["Reason"]);

                            #endregion

                            // The plan-level status and remark are written first, from the
                            // request's IsApproved and Reason, independent of the per-detail flags
                            // that follow.
                            string[] strSPNames1 = { "@TourPlanId", "@IsApproved", "@Remark" };
                            Object[] objSPValues1 = { TourPlanId, IsApproved, Remark };

                            arrParams = new List<SqlParameter>();
                            arrParams = SqlHelper.Set_SQL_Parameters(strSPNames1, objSPValues1);

                            // Each procedure call runs on its own, with no transaction around the
                            // header and detail updates. If a later pair fails to convert, the
                            // header and earlier detail updates stay written while the response
                            // reports an error.
                            SqlHelper.ExecuteNonQuery(connString, CommandType.StoredProcedure, "TourPlan_Update_ApprovalStatus_by_ParentEmployeeId", arrParams.ToArray());


                            // This guard uses the requested id. A zero or negative TourPlanId
                            // skips every detail update, yet the method still returns success
                            // after the header call.
                            if (TourPlanId > 0)
                            {


                                // Worked example: "12=1,13=0" splits into "12=1" and "13=0". The
                                // first gives detail 12 with IsApproved 1 and the second gives
                                // detail 13 with IsApproved 0.
                                string[] myDetailIDList = TourPlanDetailId.Split(',');
                                if (myDetailIDList.Length != 0)
                                {
                                    for (int i = 0; i < myDetailIDList.Length; i++)
                                    {
                                        // Entries without exactly one '=', such as "12" or
                                        // "12=1=0", are skipped without any error.
                                        string[] mypairsinfobuydetail = myDetailIDList[i].Split('=');
                                        if (mypairsinfobuydetail.Length == 2)
                                        {
                                            #region Creating Permission Objecct...


                                            // A non-numeric id or flag, such as "x=1", throws here
                                            // and stops the remaining pairs.
                                            var TourPlanDetailsId = Convert.ToInt64(mypairsinfobuydetail[0]);
                                            var IsApproved2 = Convert.ToInt16(mypairsinfobuydetail[1]);

                                            #endregion


                                            // Pairs with a zero or negative detail id are ignored.
                                            // Each valid pair sends its own flag, so details can
                                            // end with a status different from the plan-level
                                            // IsApproved.
                                            if (TourPlanDetailsId > 0)
                                            {
                                                string[] strSPNames2 = { "@TourplanDetailsId", "@IsApproved" };
                                                Object[] objSPValues2 = { TourPlanDetailsId, IsApproved2 };

                                                arrParams = new List<SqlParameter>();
                                                arrParams = SqlHelper.Set_SQL_Parameters(strSPNames2, objSPValues2);

                                                SqlHelper.ExecuteNonQuery(connString, CommandType.StoredProcedure, "TourPlan_Detail_Update_ApprovalStatus_by_ParentEmployeeId", arrParams.ToArray());



                                            }
                                        }
                                    }

                                }

                            }


                            // Success is reported as a flat [ { "Status": "success", "StatusMsg":
                            // "success" } ] with no responseData wrapper, even when no detail pair
                            // was updated.
                            dict = new Dictionary<string, object>();

                            dict.Add("Status", "success");
                            dict.Add("StatusMsg", "success");



                            rows.Add(dict);



                            returnStr = serializer.Serialize(rows);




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
                #region This block will trigger when exception occurs.

                dict = new Dictionary<string, object>();
                dict.Add("Status", "error");
                dict.Add("StatusMsg", ex.Message.ToString());

                rows.Add(dict);

                returnStr = serializer.Serialize(rows);

                #endregion
            }



            return returnStr;
        }



        #endregion


        #region PorductOffer App Services


        /* ---------------------------------------------------------------------------------------------------------------------- */


        //Date : 04/06/2024
        //Purpose : Search Businesspartner List By  TourPlan Search

        public string TourPlan_Search_By_RM_4_TourPlanApproval(string requestData)
        {

            #region Variable Declaration

            string returnStr = "";
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            List<Dictionary<string, object>> rows = new List<Dictionary<string, object>>();
            Dictionary<string, object> dict;
            List<Dictionary<string, object>> rows1 = new List<Dictionary<string, object>>();



            #endregion

            try
            {
                // Same first-table, first-row reading and key checks as the other methods.
                DataSet ds = Helper.convertJsonStringToDataSet(requestData);

                if (ds.Tables[0].Rows.Count > 0)
                {

                    #region Variable Assignment

                    DataTable dtInput = ds.Tables[0];


                    #region This Method Contains all validations

                    if (!dtInput.Columns.Contains("EmployeeId")) throw new Exception("EmployeeId Missing");
                    if (!dtInput.Columns.Contains("SessionID")) throw new Exception("SessionId Missing");
                    if (!dtInput.Columns.Contains("DeviceID")) throw new Exception("DeviceID Missing");

                    // CustomerTypeId, DayOfWeek, BMEmployeeId and AreaName must all exist as keys,
                    // though CustomerTypeId may be empty.
                    if (!dtInput.Columns.Contains("CustomerTypeId")) throw new Exception("CustomerTypeId Missing");
                    if (!dtInput.Columns.Contains("DayOfWeek")) throw new Exception("DayOfWeek Missing");
                    if (!dtInput.Columns.Contains("BMEmployeeId")) throw new Exception("BMEmployeeId Missing");
                    if (!dtInput.Columns.Contains("AreaName")) throw new Exception("AreaName Missing");


                    #endregion

                    string EmployeeId = Convert.ToString(dtInput.Rows[0]["EmployeeId"]);
                    String SessionId = Convert.ToString(dtInput.Rows[0]["SessionId"]);

                    // An empty CustomerTypeId becomes 0; otherwise it is converted to Int16. For
                    // example, "" gives 0 and "3" gives 3, while "abc" throws FormatException and
                    // is returned as an error.
                    var CustomerType = (Convert.ToString(dtInput.Rows[0]["CustomerTypeId"]) == "") ? 0 : Convert.ToInt16(dtInput.Rows[0]["CustomerTypeId"]);

                    string DayOfWeek = Convert.ToString(dtInput.Rows[0]["DayOfWeek"]);
                    // BMId stays a string until the search call converts it with Convert.ToInt64.
                    // An empty or non-numeric value fails there, after the session has already
                    // been validated.
                    var BMId = Convert.ToString(dtInput.Rows[0]["BMEmployeeId"]);

                    var AreaName = Convert.ToString(dtInput.Rows[0]["AreaName"]);

                    #endregion

                    #region Session Validation

                    string[] strSPNames = { "@EmployeeId" };
                    Object[] objSPValues = { EmployeeId };

                    List<SqlParameter> arrParams = new List<SqlParameter>();
                    arrParams = SqlHelper.Set_SQL_Parameters(strSPNames, objSPValues);

                    // The caller is authenticated by their own EmployeeId, but the search itself
                    // runs for the BMEmployeeId supplied in the request.
                    Object obj = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", arrParams.ToArray());

                    #endregion

                    if (obj != null)
                    {
                        #region Validating Password and Session

                        string[] strLoginDet = Convert.ToString(obj).Split('|');

                        string SavedPassword = strLoginDet[0];

                        string SavedSessionId = strLoginDet[1];

                        //Validating Session




                        string GenSessionID = Helper.Generate_N_Validate_Session(SavedPassword, SavedSessionId);

                        #endregion

                        // Only when the regenerated session id matches exactly is the partner
                        // search run; otherwise the session error is returned.
                        if (GenSessionID == SessionId)
                        {


                            // DayOfWeek is sent as @BestDaytoVisit, and the caller's own
                            // EmployeeId is not part of the search.
                            string[] strSPNames1 = { "@EmployeeId", "@CustomerType", "@BestDaytoVisit", "@AreaName" };
                            Object[] objSPValues1 = { Convert.ToInt64(BMId), CustomerType, DayOfWeek, AreaName };

                            arrParams = new List<SqlParameter>();
                            arrParams = SqlHelper.Set_SQL_Parameters(strSPNames1, objSPValues1);

                            DataSet dsbusinesspartners = SqlHelper.ExecuteDataset(connString, CommandType.StoredProcedure, "TourPlan_Search_BusinessPartner", arrParams.ToArray());



                            // An empty DataSet and an empty first table both end in the same "No
                            // Records Found." error.
                            if (dsbusinesspartners.Tables.Count > 0)
                            {
                                if (dsbusinesspartners.Tables[0].Rows.Count > 0)
                                {
                                    foreach (DataRow dr in dsbusinesspartners.Tables[0].Rows)
                                    {



                                        // One dictionary is built per partner row, keyed by the
                                        // result's own column names.
                                        dict = new Dictionary<string, object>();

                                        // Only the eight listed columns are copied, with the raw
                                        // row values and in the result's column order. Any other
                                        // column the procedure returns is dropped, and a listed
                                        // column missing from the result is simply absent from the
                                        // record.
                                        foreach (DataColumn dc in dsbusinesspartners.Tables[0].Columns)
                                        {


                                            if (Convert.ToString(dc.ColumnName) == "BusinessPartnerId")
                                            {
                                                dict.Add(dc.ColumnName, dr[dc]);
                                            }
                                            else if (Convert.ToString(dc.ColumnName) == "Code")
                                            {
                                                dict.Add(dc.ColumnName, dr[dc]);
                                            }
                                            else if (Convert.ToString(dc.ColumnName) == "FirstName")
                                            {
                                                dict.Add(dc.ColumnName, dr[dc]);
                                            }
                                            else if (Convert.ToString(dc.ColumnName) == "LastName")
                                            {
                                                dict.Add(dc.ColumnName, dr[dc]);
                                            }
                                            else if (Convert.ToString(dc.ColumnName) == "CustomerTypeName")
                                            {
                                                dict.Add(dc.ColumnName, dr[dc]);
                                            }
                                            else if (Convert.ToString(dc.ColumnName) == "BusinessName")
                                            {
                                                dict.Add(dc.ColumnName, dr[dc]);
                                            }
                                            else if (Convert.ToString(dc.ColumnName) == "BestDaytoVisit")
                                            {
                                                dict.Add(dc.ColumnName, dr[dc]);
                                            }

                                            else if (Convert.ToString(dc.ColumnName) == "AreaName")
                                            {
                                                dict.Add(dc.ColumnName, dr[dc]);
                                            }

                                        }

                                        rows.Add(dict);


                                    }

                                    // Same success wrapper as the detail lookup: one object
                                    // holding responseData and Status.
                                    dict = new Dictionary<string, object>();
                                    dict.Add("responseData", rows);
                                    dict.Add("Status", "success");
                                    rows1.Add(dict);



                                    // The '&' escape produced by the serializer is reversed so
                                    // business and area names come back readable.
                                    returnStr = serializer.Serialize(rows1);

                                    //to parse return output
                                    returnStr = returnStr.Replace("\\u0026", "&");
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
                #region This block will trigger when exception occurs.

                // A failure at any stage, including a conversion in the search parameters,
                // replaces the result with the single error object.
                dict = new Dictionary<string, object>();
                dict.Add("Status", "error");
                dict.Add("StatusMsg", ex.Message.ToString());

                rows.Add(dict);

                returnStr = serializer.Serialize(rows);

                #endregion
            }



            //to parse return output
            return returnStr.Replace("u0026", "&");
        }



        #endregion


        /* ---------------------------------------------------------------------------------------------------------------------- */

        //Date : 10/07/2024
        //Purpose : To save created TourPlan by employees

        public string TourPlan_Approval_Save_By_RM(string requestData)
        {

            #region Variable Declaration

            string returnStr = "";
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            List<Dictionary<string, object>> rows = new List<Dictionary<string, object>>();
            Dictionary<string, object> dict;
            List<Dictionary<string, object>> rows1 = new List<Dictionary<string, object>>();


            #endregion

            try
            {
                // The request carries two tables: the first holds the plan header fields, and the
                // table named "PlanDetails" holds the partner list.
                DataSet ds = Helper.convertJsonStringToDataSet(requestData);

                if (ds.Tables[0].Rows.Count > 0)
                {

                    #region Variable Assignment

                    DataTable dtInput = ds.Tables[0];
                    // When the request has no table named "PlanDetails", this indexer returns
                    // null. The BusinessPartnerId check below then throws NullReferenceException,
                    // which is reported through the catch block.
                    DataTable dtPlanDetails = ds.Tables["PlanDetails"];



                    #region This Method Contains all validations

                    // Twelve header keys must exist in the first table before anything else
                    // happens; StateId, CityId and CityAreaId may be empty.
                    if (!dtInput.Columns.Contains("EmployeeId")) throw new Exception("EmployeeId Missing");
                    if (!dtInput.Columns.Contains("SessionID")) throw new Exception("SessionId Missing");
                    if (!dtInput.Columns.Contains("DeviceID")) throw new Exception("DeviceID Missing");
                    if (!dtInput.Columns.Contains("TourPlanId")) throw new Exception("TourPlanId Missing");
                    if (!dtInput.Columns.Contains("TourPlanName")) throw new Exception("TourPlanName Missing");
                    if (!dtInput.Columns.Contains("TourPlanDate")) throw new Exception("TourPlanDate Missing");
                    if (!dtInput.Columns.Contains("Remark")) throw new Exception("Remark Missing");
                    if (!dtInput.Columns.Contains("CustomerTypeId")) throw new Exception("CustomerTypeId Missing");
                    if (!dtInput.Columns.Contains("StateId")) throw new Exception("StateId Missing");
                    if (!dtInput.Columns.Contains("CityId")) throw new Exception("CityId Missing");
                    if (!dtInput.Columns.Contains("CityAreaId")) throw new Exception("CityAreaId Missing");
                    if (!dtInput.Columns.Contains("BMEmployeeId")) throw new Exception("BMEmployeeId Missing");

                    // Only the presence of the BusinessPartnerId column is checked here. Its row
                    // values are converted one by one in the save loop.
                    if (!dtPlanDetails.Columns.Contains("BusinessPartnerId")) throw new Exception("BusinessPartnerId Missing in Tour Plan Details");

                    #endregion

                    string EmployeeId = Convert.ToString(dtInput.Rows[0]["EmployeeId"]);
                    String SessionId = Convert.ToString(dtInput.Rows[0]["SessionId"]);

                    // BMEmployeeId stays a string. It is converted to Int64 for the duplicate
                    // check but passed as text to TourPlan_Save as @EmployeeId, so the plan is
                    // saved under this id rather than the caller's.
                    var BMEmployeeId = Convert.ToString(dtInput.Rows[0]["BMEmployeeId"]);

                    #endregion

                    #region Session Validation

                    string[] strSPNames = { "@EmployeeId" };
                    Object[] objSPValues = { EmployeeId };

                    List<SqlParameter> arrParams = new List<SqlParameter>();
                    arrParams = SqlHelper.Set_SQL_Parameters(strSPNames, objSPValues);

                    Object obj = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", arrParams.ToArray());

                    #endregion

                    if (obj != null)
                    {
                        #region Validating Password and Session

                        string[] strLoginDet = Convert.ToString(obj).Split('|');

                        string SavedPassword = strLoginDet[0];

                        string SavedSessionId = strLoginDet[1];


                        // The expected session id is regenerated from the stored password and
                        // stored session id and then compared with the caller's value.
                        string GenSessionID = Helper.Generate_N_Validate_Session(SavedPassword, SavedSessionId);

                        #endregion

                        if (GenSessionID == SessionId)
                        {
                            #region Assigning Request values to variables.

                            // This flag decides the approval state given to every saved partner
                            // row.
                            Boolean isApprove = false;

                            var employeeId = Convert.ToInt64(EmployeeId);

                            // Unlike the three location ids below, CustomerTypeId has no
                            // empty-string fallback, so an empty value throws and the save is
                            // reported as an error.
                            Int16 CustomerTypeId = Convert.ToInt16(dtInput.Rows[0]["CustomerTypeId"]);
                            // An empty StateId, CityId or CityAreaId becomes 0; any other value
                            // must be numeric.
                            Int64 StateId = (Convert.ToString(dtInput.Rows[0]["StateId"]) == "") ? 0 : Convert.ToInt64(dtInput.Rows[0]["StateId"]);
                            Int64 CityId = (Convert.ToString(dtInput.Rows[0]["CityId"]) == "") ? 0 : Convert.ToInt64(dtInput.Rows[0]["CityId"]);
                            Int64 CityAreaId = (Convert.ToString(dtInput.Rows[0]["CityAreaId"]) == "") ? 0 : Convert.ToInt64(dtInput.Rows[0]["CityAreaId"]);
                            Int64 TourPlanId = Convert.ToInt64(dtInput.Rows[0]["TourPlanId"]);

                            // A positive incoming TourPlanId means an existing plan is being
                            // edited, giving true; 0 marks a new plan, giving false.
                            isApprove = TourPlanId > 0;


                            string TourPlanName = Convert.ToString(dtInput.Rows[0]["TourPlanName"]);
                            string TourPlanDate = Convert.ToString(dtInput.Rows[0]["TourPlanDate"]);

                            string strRemark = Convert.ToString(dtInput.Rows[0]["Remark"]);

                            // TourPlanDate must match dd/MM/yyyy exactly, with two-digit day and
                            // month and slashes. Any other layout throws FormatException before
                            // any database write.
                            DateTime TourPlanMonth1 = DateTime.ParseExact(TourPlanDate, "dd/MM/yyyy", CultureInfo.InvariantCulture);
                            var weekOfMonth = DateTimeExtensions.GetWeekOfMonth(TourPlanMonth1);
                            // The weekday name of that date, formatted with the server's current
                            // culture because ToString("dddd") is given none. It feeds both the
                            // duplicate check and the saved header.
                            var PreferredDay = DateTime.ParseExact(TourPlanDate, "dd/MM/yyyy", CultureInfo.InvariantCulture).ToString("dddd");

                            #endregion

                            // A result of zero or less lets the save go ahead, while any positive
                            // count ends in "TourPlan detail already exists". The incoming
                            // TourPlanId is included in the check along with the name, manager,
                            // weekday and date.
                            if (TourPlan_CheckDuplicate(TourPlanId, TourPlanName, Convert.ToInt64(BMEmployeeId), PreferredDay, TourPlanMonth1) <= 0)
                            {

                                #region "Save TourPlan"

                                // Twelve names are paired with twelve values by index.
                                // RMEmployeeId and ZMEmployeeId are sent as 0, and the date is
                                // passed as the parsed DateTime rather than the original text.
                                string[] strSPNames1 = { "@TourPlanId", "@TourPlanName", "@EmployeeId", "@PreferredDay",  "@TourPlanDate", "@Remark", "@StateId", "@CityId", "@CityAreaId", "@CustomerTypeId", "@RMEmployeeId", "@ZMEmployeeId" };
                                Object[] objSPValues1 = {  TourPlanId,TourPlanName,BMEmployeeId, PreferredDay,  TourPlanMonth1, strRemark, StateId, CityId, CityAreaId, CustomerTypeId, 0 ,0}; 

                                arrParams = new List<SqlParameter>();
                                arrParams = SqlHelper.Set_SQL_Parameters(strSPNames1, objSPValues1);

                                // The scalar returned by TourPlan_Save replaces TourPlanId and
                                // becomes the id the details are saved under, for new and edited
                                // plans alike.
                                TourPlanId = Convert.ToInt64(SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "TourPlan_Save", arrParams.ToArray()));
                                #endregion

                                #region  TourPlanDetails Save

                                // A non-positive id from the save skips the details entirely, yet
                                // the success message is still returned.
                                if (TourPlanId > 0)
                                {

                                    var isExistingTourPlan = isApprove;

                                    // All existing details of the plan are deleted before the
                                    // partners are inserted again, so PlanDetails replaces the
                                    // whole list instead of adding to it. An empty PlanDetails
                                    // table leaves the plan with no details.
                                    SqlHelper.ExecuteScalar(connString, "TourPlan_Detail_Delete_By_TourPlanId", new object[] { TourPlanId });

                                    foreach (var DetailsRow in dtPlanDetails.Rows)
                                    {

                                        // An empty or non-numeric BusinessPartnerId throws here
                                        // and stops the loop, leaving the header saved and only
                                        // earlier partners inserted.
                                        Int64 BusinessPartnerId = Convert.ToInt64(((DataRow)DetailsRow)["BusinessPartnerId"]);


                                        // Rows with a zero or negative partner id are skipped.
                                        if (BusinessPartnerId > 0)
                                        {
                                            string[] strSPNames2 = { "@TourPlanId", "@BusinessPartnerId", "@IsApproved", "@RMEmployeeId", "@ZMEmployeeId" };
                                            // Worked example: a request with TourPlanId 57 saves
                                            // every partner with IsApproved true, while a request
                                            // with TourPlanId 0 saves them with false.
                                            Object[] objSPValues2 = { TourPlanId, BusinessPartnerId, isExistingTourPlan, 0,0 };

                                            arrParams = new List<SqlParameter>();
                                            arrParams = SqlHelper.Set_SQL_Parameters(strSPNames2, objSPValues2);

                                            SqlHelper.ExecuteNonQuery(connString, CommandType.StoredProcedure, "TourPlan_Detail_Save", arrParams.ToArray());

                                        }
                                    }

                                }

                                #endregion

                                // The same message is returned whether a plan was created or
                                // edited.
                                dict = new Dictionary<string, object>();
                                dict.Add("Status", "success");
                                dict.Add("StatusMsg", "Tour Plan successfully created. Kindly wait for approval");

                                rows.Add(dict);



                                returnStr = serializer.Serialize(rows);
                            }
                            else
                            {

                                // A positive result from the duplicate check stops the save before
                                // the header or any detail is written.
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
                    throw new Exception(requestData);
                }



            }
            catch (Exception ex)
            {
                #region This block will trigger when exception occurs.

                dict = new Dictionary<string, object>();
                dict.Add("Status", "error");
                dict.Add("StatusMsg", ex.Message.ToString());

                rows.Add(dict);

                returnStr = serializer.Serialize(rows);

                #endregion
            }



            return returnStr;
        }

        /* ---------------------------------------------------------------------------------------------------------------------- */


        //Date : 15/07/2024
        //Purpose : To search the TourPlan By RM from BMId and Current Date

        public string TourPlan_Search_By_RM_From_BMId_N_TourDate(string requestData)
        {

            #region Variable Declaration

            string returnStr = "";
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            List<Dictionary<string, object>> rows = new List<Dictionary<string, object>>();
            Dictionary<string, object> dict;
            List<Dictionary<string, object>> rows1 = new List<Dictionary<string, object>>();



            #endregion

            try
            {
                // Same first-table, first-row request handling as the other methods.
                DataSet ds = Helper.convertJsonStringToDataSet(requestData);

                if (ds.Tables[0].Rows.Count > 0)
                {

                    #region Variable Assignment

                    DataTable dtInput = ds.Tables[0];
                    #region This Method Contains all validations

                    if (!dtInput.Columns.Contains("EmployeeId")) throw new Exception("EmployeeId Missing");
                    if (!dtInput.Columns.Contains("SessionID")) throw new Exception("SessionId Missing");
                    if (!dtInput.Columns.Contains("DeviceID")) throw new Exception("DeviceID Missing");
                    // BMEmployeeId, TourPlanMonth and TourPlanYear must exist as keys; their
                    // contents are not checked here.
                    if (!dtInput.Columns.Contains("BMEmployeeId")) throw new Exception("BMEmployeeId Missing");
                    if (!dtInput.Columns.Contains("TourPlanMonth")) throw new Exception("TourPlanMonth Missing");
                    if (!dtInput.Columns.Contains("TourPlanYear")) throw new Exception("TourPlanYear Missing");


                    #endregion

                    string EmployeeId = Convert.ToString(dtInput.Rows[0]["EmployeeId"]);
                    String SessionId = Convert.ToString(dtInput.Rows[0]["SessionId"]);
                    // All three values stay strings and are handed to the procedure as they are.
                    // This method does no numeric conversion on them, so any format rules belong
                    // to the procedure.
                    var BMEmployeeId = Convert.ToString(dtInput.Rows[0]["BMEmployeeId"]);
                    var TourPlanMonth = Convert.ToString(dtInput.Rows[0]["TourPlanMonth"]);
                    var TourPlanYear = Convert.ToString(dtInput.Rows[0]["TourPlanYear"]);






                    #endregion

                    #region Session Validation

                    string[] strSPNames = { "@EmployeeId" };
                    Object[] objSPValues = { EmployeeId };

                    List<SqlParameter> arrParams = new List<SqlParameter>();
                    arrParams = SqlHelper.Set_SQL_Parameters(strSPNames, objSPValues);

                    // The caller is authenticated by their own EmployeeId; the plans listed
                    // afterwards belong to BMEmployeeId.
                    Object obj = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", arrParams.ToArray());

                    #endregion

                    if (obj != null)
                    {
                        #region Validating Password and Session

                        string[] strLoginDet = Convert.ToString(obj).Split('|');

                        string SavedPassword = strLoginDet[0];

                        string SavedSessionId = strLoginDet[1];

                        //Validating Session




                        string GenSessionID = Helper.Generate_N_Validate_Session(SavedPassword, SavedSessionId);

                        #endregion

                        // Only a session id that exactly matches the regenerated one reaches the
                        // plan query.
                        if (GenSessionID == SessionId)
                        {

                            // BMEmployeeId is sent as @EmployeeId, so the listing is scoped to
                            // that manager and month rather than to the caller.
                            string[] strSPNames2 = { "@EmployeeId", "@TourPlanMonth", "@TourPlanYear" };
                            Object[] objSPValues2 = { BMEmployeeId, TourPlanMonth, TourPlanYear };

                            arrParams = new List<SqlParameter>();
                            arrParams = SqlHelper.Set_SQL_Parameters(strSPNames2, objSPValues2);


                            DataSet dsTourPlan = SqlHelper.ExecuteDataset(connString, CommandType.StoredProcedure, "TourPlan_Get_By_RM_From_BMID_TourMonthYear", arrParams.ToArray());


                            // An empty DataSet and an empty first table both give "No Records
                            // Found.".
                            if (dsTourPlan.Tables.Count > 0)
                            {
                                if (dsTourPlan.Tables[0].Rows.Count > 0)
                                {
                                    foreach (DataRow dr in dsTourPlan.Tables[0].Rows)
                                    {

                                        dict = new Dictionary<string, object>();

                                        // Only TourPlanDate, BPCount, TourPlanName and TourPlanId
                                        // are copied into each record; any other column in the
                                        // result is dropped.
                                        foreach (DataColumn dc in dsTourPlan.Tables[0].Columns)
                                        {
                                            if (dc.ColumnName == "TourPlanDate")
                                            {

                                                // A non-null date is reformatted as day/month/year,
                                                // and the '/' in the format becomes the current
                                                // culture's date separator. A database null becomes
                                                // "".
                                                dict.Add(dc.ColumnName, (dr[dc] != DBNull.Value) ? Convert.ToDateTime(dr[dc]).ToString("dd/MM/yyyy") : "");

                                            }
                                            else if (dc.ColumnName == "BPCount" || dc.ColumnName == "TourPlanName" || dc.ColumnName == "TourPlanId")
                                            {
                                                // The three plain fields are returned as strings,
                                                // with database nulls turned into "" so the client
                                                // always receives text.
                                                dict.Add(dc.ColumnName, dr[dc] == DBNull.Value ? "" : Convert.ToString(dr[dc]));
                                            }

                                        }
                                        rows.Add(dict);
                                    }

                                    // Same success wrapper as the other lookups: one object
                                    // holding responseData and Status "success".
                                    dict = new Dictionary<string, object>();
                                    dict.Add("responseData", rows);
                                    dict.Add("Status", "success");
                                    rows1.Add(dict);



                                    returnStr = serializer.Serialize(rows1);

                                    //to parse return output
                                    returnStr = returnStr.Replace("\\u0026", "&");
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
                #region This block will trigger when exception occurs.

                // Any failure, from missing keys to session mismatch or an empty result, is
                // returned as the single error object.
                dict = new Dictionary<string, object>();
                dict.Add("Status", "error");
                dict.Add("StatusMsg", ex.Message.ToString());

                rows.Add(dict);

                returnStr = serializer.Serialize(rows);

                #endregion
            }



            //to parse return output
            return returnStr.Replace("u0026", "&");
        }





    }
}
