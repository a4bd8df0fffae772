/*
 * Implements tour-plan endpoints of the service. One endpoint lets an employee save a plan's
 * header and its per-partner approval flags. Three read a plan's detail rows or a month of plans
 * for a reviewer named by BMEmployeeId, and one commits a decision on a whole plan. Every method
 * follows the same path: the JSON request becomes a DataSet, required columns of its first table
 * are checked, and the caller's session is matched against a value derived from the stored login
 * record before any stored procedure runs. Each method catches every exception and returns a JSON
 * array holding one object with Status "error" and the exception message.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Net.Mail;
using System.Reflection;
using System.Runtime.Serialization.Json;
using System.Security.Cryptography;
using System.Web;
using System.Web.Caching;
using System.Web.Script.Serialization;
using System.Web.UI;
using System.Web.UI.WebControls;


using Newtonsoft.Json;
using System.Web.Mail;
using System.Device.Location;

namespace SynoLia
{
    public partial class Service1 : IService1
    {
        #region "TOUR PLAN API"

        /// <summary>
        /// Saves the tour plan of the employee in EmployeeId. The first table's first row supplies
        /// identity, session and TourPlanId, and the PlanDetails table supplies one row per
        /// business partner with its IsApproved flag. With a valid session and a positive
        /// TourPlanId it writes the header, notifies the parent employee, and deletes the
        /// employee's detail rows for the plan. It then writes one row for each request partner
        /// that the plan contains. It returns a JSON array holding one Status/StatusMsg object.
        /// </summary>
        public string TourPlan_Save_By_RM_v2(string requestData)
        {
            string returnParameterResponse = "";
            // Every path serializes a list of dictionaries with this serializer, so the response
            // text is a JSON array whether the call succeeds or fails.
            JavaScriptSerializer objJSS = new JavaScriptSerializer();
            // Holds the single response object; the catch block also appends its error object
            // here, so a failure produces an array with one error entry.
            List<Dictionary<string, object>> lstReturnValue = new List<Dictionary<string, object>>();
            List<Dictionary<string, object>> lstReturnFinal = new List<Dictionary<string, object>>();
            Dictionary<string, object> dictResponseData = null;
            try
            {
                // Only the first row of the first table is read as the request header; if that
                // table has no rows, the else branch at the end rejects the request.
                DataSet _dataSet = Helper.convertJsonStringToDataSet(requestData);
                if (_dataSet.Tables[0].Rows.Count > 0)
                {
                    #region Check_TourPlan_Parameter
                    DataTable dtMasterTable = _dataSet.Tables[0];
                    // The details table is found by its name, so the request must carry its
                    // partner rows under PlanDetails; every other value comes from the first
                    // table.
                    DataTable dtTourPlanDetails = _dataSet.Tables["PlanDetails"];
                    // Only column presence is checked here, not values, so a present but blank
                    // EmployeeId or TourPlanId passes and then fails in the numeric conversions
                    // below, with that exception's message becoming StatusMsg.
                    if (!dtMasterTable.Columns.Contains("EmployeeId"))
                    {
                        throw new Exception("EmployeeId Missing");
                    }
                    // DataTable column lookup ignores case, so this SessionID check and the
                    // SessionId read below address the same column.
                    if (!dtMasterTable.Columns.Contains("SessionID"))
                    {
                        throw new Exception("SessionId Missing");
                    }
                    if (!dtMasterTable.Columns.Contains("DeviceID"))
                    {
                        throw new Exception("DeviceID Missing");
                    }
                    if (!dtMasterTable.Columns.Contains("TourPlanId"))
                    {
                        throw new Exception("TourPlanId Missing");
                    }
                    if (!dtTourPlanDetails.Columns.Contains("BusinessPartnerId"))
                    {
                        throw new Exception("BusinessPartnerId Missing in Tour Plan Details");
                    }
                    if (!dtTourPlanDetails.Columns.Contains("IsApproved"))
                    {
                        throw new Exception("IsApproved Missing in Tour Plan Details");
                    }

                    #endregion

                    #region "Local Variables"

                    string employeeId = Convert.ToString(dtMasterTable.Rows[0]["EmployeeId"]);
                    string sessionId = Convert.ToString(dtMasterTable.Rows[0]["SessionId"]);
                    // TourPlanId is converted before authentication, so a non-numeric value is
                    // rejected before the session check. A value of zero is accepted and leads to
                    // a success response with nothing written.
                    long tourPlanId = Convert.ToInt64(dtMasterTable.Rows[0]["TourPlanId"]);

                    // The caller's own id is the employee for whom the header and detail rows are
                    // written and whose parent is notified.
                    long tourPlanEmployeeId = Convert.ToInt64(employeeId);
                    // The same fixed remark is sent with every save, whether the plan is new or
                    // being updated.
                    string remark = "Tour Plan Created";
                    #endregion

                    #region Check_Session_N_Authentication

                    // Session check, repeated in every method. The login record for EmployeeId is
                    // fetched as one scalar and split on '|', and its first two parts are passed
                    // to Helper.Generate_N_Validate_Session. The request proceeds only if the
                    // result equals the client's SessionId exactly, with case and whitespace
                    // significant.
                    string[] arrParam = new string[] { "@EmployeeId" };
                    object[] arrParamOb = new object[] { employeeId };

                    List<SqlParameter> objSqls = new List<SqlParameter>();
                    objSqls = SqlHelper.Set_SQL_Parameters(arrParam, arrParamOb);
                    object employee = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", objSqls.ToArray());
                    // A null scalar is reported as an invalid session or employee. A record
                    // without a '|' yields a one-element array, so reading arrEmployee[1] throws,
                    // and that exception's message is returned instead.
                    if (employee != null)
                    {
                        string[] arrEmployee = Convert.ToString(employee).Split('|');
                        string sessionId_1 = Helper.Generate_N_Validate_Session(arrEmployee[0], arrEmployee[1]);
                        if (sessionId_1 == sessionId)
                        {
                            // With a TourPlanId of zero or below, the whole save block is skipped
                            // and control falls through to the success response.
                            if (tourPlanId > 0)
                            {
                                string[] arrParam1 = new string[] { "@TourPlanId", "@EmployeeId", "@Remark" };
                                object[] arrParamOb1 = new object[] { tourPlanId, tourPlanEmployeeId, remark };
                                objSqls = new List<SqlParameter>();
                                objSqls = SqlHelper.Set_SQL_Parameters(arrParam1, arrParamOb1);
                                // The header is saved before the parent lookup, the notification
                                // and the detail rows; the scalar this call returns is discarded.
                                SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "TourPlan_Employee_Save_v2", objSqls.ToArray());
                                // The parent is resolved from the employee id and becomes the
                                // recipient argument of the created/updated notification sent just
                                // after.
                                long parentEmployeeId = Helper.getParentEmployeeId(tourPlanEmployeeId, connString);

                                Add_Notification_Details(tourPlanEmployeeId, "TourPlan Created.", "has Created/Updated TourPlan.", parentEmployeeId);

                                // The procedure that deletes this employee's detail rows for the
                                // plan runs before the loop. The rows written below therefore
                                // follow the delete instead of being added beside those from an
                                // earlier save. This overload takes its values positionally, so
                                // their order must match the procedure's parameters.
                                SqlHelper.ExecuteScalar(connString, "TourPlan_Detail_Employee_Delete_By_EmployeeId_v2", new object[] { tourPlanEmployeeId, tourPlanId });

                                // The variable is declared outside the loop but reassigned for
                                // each partner row before it is tested, so no id carries over from
                                // an earlier row.
                                long tourPlanDetailsId = 0;
                                foreach (DataRow drTourPlanDetails in dtTourPlanDetails.Rows)
                                {
                                    // Both cells are converted without null checks. A blank or
                                    // non-numeric value throws and stops the loop, while the
                                    // header, the delete and any earlier rows stay written.
                                    long businessPartnerId = Convert.ToInt64(drTourPlanDetails["BusinessPartnerId"]);

                                    int isApproved = Convert.ToInt32(drTourPlanDetails["IsApproved"]);

                                    // Rows whose BusinessPartnerId is 0 or negative are skipped
                                    // without any error.
                                    if (businessPartnerId > 0)
                                    {
                                        string[] arrParamInner = new string[] { "@TourPlanId", "@BusinessPartnerId" };
                                        object[] arrParamObInner = new object[] { tourPlanId, businessPartnerId };
                                        objSqls = new List<SqlParameter>();
                                        objSqls = SqlHelper.Set_SQL_Parameters(arrParamInner, arrParamObInner);
                                        // Looks up the detail row that links this plan to the
                                        // partner. A result that converts to 0 means no such row
                                        // exists, and the partner is skipped. For example, if the
                                        // request lists partners 11 and 12 but the plan holds only
                                        // 11, one row is written, for 11.
                                        tourPlanDetailsId = Convert.ToInt64(SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "TourPlan_Detail_Get_By_TourPlanId_BusinessPartnerId_v2", objSqls.ToArray()));

                                        if (tourPlanDetailsId > 0)
                                        {
                                            string[] arrParam3 = new string[] { "@TourPlanDetailId", "@EmployeeId", "@IsApproved", "@TourPlanId" };
                                            object[] arrParamOb3 = new object[] { tourPlanDetailsId, tourPlanEmployeeId, isApproved, tourPlanId };
                                            objSqls = new List<SqlParameter>();
                                            objSqls = SqlHelper.Set_SQL_Parameters(arrParam3, arrParamOb3);
                                            // Records this employee's IsApproved value against the
                                            // found detail row. The integer from the request is
                                            // passed unchanged, so whatever number the client
                                            // sends reaches the procedure.
                                            SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "TourPlan_Details_Employee_Save_v2", objSqls.ToArray());
                                        }
                                    }
                                }
                            }

                            // Reached after a real save and also when TourPlanId was not positive;
                            // the message is the same in both cases.
                            dictResponseData = new Dictionary<string, object>();
                            dictResponseData.Add("Status", "success");
                            dictResponseData.Add("StatusMsg", "Tour Plan successfully created. Kindly wait for approval");
                            lstReturnValue.Add(dictResponseData);
                            returnParameterResponse = objJSS.Serialize(lstReturnValue);
                        }
                        else { throw new Exception("Invalid SessionId or SessionId is not valid."); }
                    }
                    else { throw new Exception("Invalid SessionId or EmployeeId."); }
                    #endregion
                }
                else
                {
                    // An empty header table is reported with the raw request text as StatusMsg.
                    throw new Exception(requestData);
                }
            }
            catch (Exception ex)
            {
                // Every failure, from missing columns through conversions to database errors,
                // becomes one error object. Nothing is rethrown, and writes made before the
                // failure are not rolled back here.
                dictResponseData = new Dictionary<string, object>();
                dictResponseData.Add("Status", "error");
                dictResponseData.Add("StatusMsg", ex.Message.ToString());
                lstReturnValue.Add(dictResponseData);
                returnParameterResponse = objJSS.Serialize(lstReturnValue);
            }
            return returnParameterResponse;
        }

        /// <summary>
        /// Returns one plan's detail rows for the reviewer flow by combining two result sets. Both
        /// are fetched with the plan id, the caller's EmployeeId and BMEmployeeId. Rows of the
        /// first set are labelled TPDEIsApproved "1" and rows of the second "0", listed in that
        /// order, so the flag reflects which procedure returned the row rather than a stored
        /// column.
        /// </summary>
        public string Employee_TourPlan_Detail_Get_For_Approval_Rejection_By_ParentEmployeeId_N_TourPlanId_v2_RM(string requestData)
        {
            string returnParameterResponse = "";
            JavaScriptSerializer objJSS = new JavaScriptSerializer();
            List<Dictionary<string, object>> lstReturnValue = new List<Dictionary<string, object>>();
            List<Dictionary<string, object>> lstReturnFinal = new List<Dictionary<string, object>>();
            Dictionary<string, object> dictResponseData = null;
            try
            {
                DataSet _dataSet = Helper.convertJsonStringToDataSet(requestData);
                if (_dataSet.Tables[0].Rows.Count > 0)
                {
                    #region Check_TourPlan_Parameter
                    DataTable dtMasterTable = _dataSet.Tables[0];
                    if (!dtMasterTable.Columns.Contains("EmployeeId"))
                    {
                        throw new Exception("EmployeeId Missing");
                    }
                    if (!dtMasterTable.Columns.Contains("SessionID"))
                    {
                        throw new Exception("SessionId Missing");
                    }
                    if (!dtMasterTable.Columns.Contains("DeviceID"))
                    {
                        throw new Exception("DeviceID Missing");
                    }
                    if (!dtMasterTable.Columns.Contains("TourPlanId"))
                    {
                        throw new Exception("TourPlanId Missing");
                    }
                    // BMEmployeeId is required here because both detail queries receive it as
                    // their third value.
                    if (!dtMasterTable.Columns.Contains("BMEmployeeId"))
                    {
                        throw new Exception("BMEmployeeId Missing");
                    }
                    #endregion

                    #region "Local Variables"

                    string employeeId = Convert.ToString(dtMasterTable.Rows[0]["EmployeeId"]);
                    string sessionId = Convert.ToString(dtMasterTable.Rows[0]["SessionId"]);
                    // TourPlanId is kept as text for the response and converted to a number only
                    // when the procedures are called, so a non-numeric value fails after the
                    // session check rather than before it.
                    string tourPlanId = Convert.ToString(dtMasterTable.Rows[0]["TourPlanId"]);
                    string bmEmployeeId = Convert.ToString(dtMasterTable.Rows[0]["BMEmployeeId"]);
                    #endregion

                    #region Check_Session_N_Authentication

                    string[] arrParam = new string[] { "@EmployeeId" };
                    object[] arrParamOb = new object[] { employeeId };

                    List<SqlParameter> objSqls = new List<SqlParameter>();
                    objSqls = SqlHelper.Set_SQL_Parameters(arrParam, arrParamOb);
                    object employee = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", objSqls.ToArray());
                    if (employee != null)
                    {
                        string[] arrEmployee = Convert.ToString(employee).Split('|');
                        string sessionId_1 = Helper.Generate_N_Validate_Session(arrEmployee[0], arrEmployee[1]);
                        if (sessionId_1 == sessionId)
                        {
                            // Both result sets are fetched before any emptiness check, each with
                            // the same three values passed positionally in the order plan id,
                            // EmployeeId, BMEmployeeId.
                            DataSet dtDS = SqlHelper.ExecuteDataset(connString, "TourPlan_Detail_Get_By_TourPlanId_v2_RM_1", Convert.ToInt64(tourPlanId), employeeId, bmEmployeeId);
                            DataSet dtDS2 = SqlHelper.ExecuteDataset(connString, "TourPlan_Detail_Get_By_TourPlanId_v2_RM_2", Convert.ToInt64(tourPlanId), employeeId, bmEmployeeId);
                            // Only the first set decides whether records exist: when it is empty,
                            // the method reports No Records Found regardless of what the second
                            // set holds.
                            if (dtDS.Tables.Count > 0 && dtDS.Tables[0].Rows.Count > 0)
                            {
                                foreach (DataRow drData in dtDS.Tables[0].Rows)
                                {
                                    dictResponseData = new Dictionary<string, object>();
                                    // TourPlanId is echoed from the request text, not read from
                                    // the row.
                                    dictResponseData.Add("TourPlanId", tourPlanId);
                                    dictResponseData.Add("TourPlanDetailId", Convert.ToString(drData["TourPlanDetailId"]));
                                    dictResponseData.Add("BusinessPartnerId", Convert.ToString(drData["BusinessPartnerId"]));
                                    dictResponseData.Add("Code", Convert.ToString(drData["Code"]));
                                    dictResponseData.Add("FirstName", Convert.ToString(drData["FirstName"]));
                                    dictResponseData.Add("LastName", Convert.ToString(drData["LastName"]));
                                    dictResponseData.Add("BusinessName", Convert.ToString(drData["BusinessName"]));
                                    dictResponseData.Add("PreferredDay", Convert.ToString(drData["PreferredDay"]));
                                    dictResponseData.Add("CustomerTypeName", Convert.ToString(drData["CustomerTypeName"]));
                                    // The row's CustomerType column is published under the key
                                    // CustomerTypeId. Convert.ToString turns a DBNull cell into an
                                    // empty string, so null columns appear as "" without a
                                    // separate check.
                                    dictResponseData.Add("CustomerTypeId", Convert.ToString(drData["CustomerType"]));
                                    // Every row of the first procedure is presented as approved,
                                    // whatever its stored values.
                                    dictResponseData.Add("TPDEIsApproved", "1");
                                    lstReturnValue.Add(dictResponseData);
                                }

                                foreach (DataRow drData in dtDS2.Tables[0].Rows)
                                {
                                    dictResponseData = new Dictionary<string, object>();
                                    dictResponseData.Add("TourPlanId", tourPlanId);
                                    dictResponseData.Add("TourPlanDetailId", Convert.ToString(drData["TourPlanDetailId"]));
                                    dictResponseData.Add("BusinessPartnerId", Convert.ToString(drData["BusinessPartnerId"]));
                                    dictResponseData.Add("Code", Convert.ToString(drData["Code"]));
                                    dictResponseData.Add("FirstName", Convert.ToString(drData["FirstName"]));
                                    dictResponseData.Add("LastName", Convert.ToString(drData["LastName"]));
                                    dictResponseData.Add("BusinessName", Convert.ToString(drData["BusinessName"]));
                                    dictResponseData.Add("PreferredDay", Convert.ToString(drData["PreferredDay"]));
                                    dictResponseData.Add("CustomerTypeName", Convert.ToString(drData["CustomerTypeName"]));
                                    dictResponseData.Add("CustomerTypeId", Convert.ToString(drData["CustomerType"]));
                                    // Every row of the second procedure is presented as not
                                    // approved.
                                    dictResponseData.Add("TPDEIsApproved", "0");
                                    lstReturnValue.Add(dictResponseData);
                                }

                                // Success shape: an array holding one object whose responseData
                                // lists every row dictionary and whose Status is "success"; error
                                // responses use the flat Status/StatusMsg shape instead.
                                var dictResponseData1 = new Dictionary<string, object>();
                                System.Collections.Generic.IEnumerable<IDictionary<string, object>> i = lstReturnValue;
                                dictResponseData1.Add("responseData", i);
                                dictResponseData1.Add("Status", "success");
                                lstReturnFinal.Add(dictResponseData1);
                                returnParameterResponse = objJSS.Serialize(lstReturnFinal);
                                returnParameterResponse = returnParameterResponse.Replace("\\u0026", "&");
                            }
                            else
                            {
                                // This message reaches the client as StatusMsg through the catch
                                // block.
                                throw new Exception("No Records Found.");
                            }
                        }
                        else { throw new Exception("Invalid SessionId or SessionId is not valid."); }
                    }
                    else { throw new Exception("Invalid SessionId or EmployeeId."); }
                    #endregion
                }
                else
                {
                    throw new Exception(requestData);
                }
            }
            catch (Exception ex)
            {
                dictResponseData = new Dictionary<string, object>();
                dictResponseData.Add("Status", "error");
                dictResponseData.Add("StatusMsg", ex.Message.ToString());
                lstReturnValue.Add(dictResponseData);
                returnParameterResponse = objJSS.Serialize(lstReturnValue);
            }
            // A second replacement runs over whatever string was built, the error shape included,
            // and matches u0026 without the leading backslash.
            return returnParameterResponse.Replace("u0026", "&");
        }

        /// <summary>
        /// Variant of the reader above that needs no BMEmployeeId and runs one procedure with only
        /// the plan id. TPDEIsApproved is read from each row rather than being set by result set,
        /// so the client sees each row's stored flag.
        /// </summary>
        public string Employee_TourPlan_Detail_Get_For_Approval_Rejection_By_ParentEmployeeId_N_TourPlanId_v2_RM_GET(string requestData)
        {
            string returnParameterResponse = "";
            JavaScriptSerializer objJSS = new JavaScriptSerializer();
            List<Dictionary<string, object>> lstReturnValue = new List<Dictionary<string, object>>();
            List<Dictionary<string, object>> lstReturnFinal = new List<Dictionary<string, object>>();
            Dictionary<string, object> dictResponseData = null;
            try
            {
                DataSet _dataSet = Helper.convertJsonStringToDataSet(requestData);
                if (_dataSet.Tables[0].Rows.Count > 0)
                {
                    #region Check_TourPlan_Parameter
                    DataTable dtMasterTable = _dataSet.Tables[0];
                    if (!dtMasterTable.Columns.Contains("EmployeeId"))
                    {
                        throw new Exception("EmployeeId Missing");
                    }
                    if (!dtMasterTable.Columns.Contains("SessionID"))
                    {
                        throw new Exception("SessionId Missing");
                    }
                    if (!dtMasterTable.Columns.Contains("DeviceID"))
                    {
                        throw new Exception("DeviceID Missing");
                    }
                    if (!dtMasterTable.Columns.Contains("TourPlanId"))
                    {
                        throw new Exception("TourPlanId Missing");
                    }                    
                    #endregion

                    #region "Local Variables"
                    string employeeId = Convert.ToString(dtMasterTable.Rows[0]["EmployeeId"]);
                    string sessionId = Convert.ToString(dtMasterTable.Rows[0]["SessionId"]);
                    // TourPlanId stays text here and is converted only at the procedure call
                    // below.
                    string tourPlanId = Convert.ToString(dtMasterTable.Rows[0]["TourPlanId"]);                    
                    #endregion

                    #region Check_Session_N_Authentication

                    string[] arrParam = new string[] { "@EmployeeId" };
                    object[] arrParamOb = new object[] { employeeId };

                    List<SqlParameter> objSqls = new List<SqlParameter>();
                    objSqls = SqlHelper.Set_SQL_Parameters(arrParam, arrParamOb);
                    object employee = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", objSqls.ToArray());
                    if (employee != null)
                    {
                        string[] arrEmployee = Convert.ToString(employee).Split('|');
                        string sessionId_1 = Helper.Generate_N_Validate_Session(arrEmployee[0], arrEmployee[1]);
                        if (sessionId_1 == sessionId)
                        {                            
                            // The plan id is the single positional value. A non-numeric TourPlanId
                            // throws here, after authentication has already passed.
                            DataSet dtDS = SqlHelper.ExecuteDataset(connString, "TourPlan_Detail_Get_By_TourPlanId_v2_RM_GET", Convert.ToInt64(tourPlanId));                            
                            // A missing or empty result table ends in No Records Found rather than
                            // in an empty responseData list.
                            if (dtDS.Tables.Count > 0 && dtDS.Tables[0].Rows.Count > 0)
                            {
                                foreach (DataRow drData in dtDS.Tables[0].Rows)
                                {
                                    dictResponseData = new Dictionary<string, object>();
                                    dictResponseData.Add("TourPlanId", tourPlanId);
                                    dictResponseData.Add("TourPlanDetailId", Convert.ToString(drData["TourPlanDetailId"]));
                                    dictResponseData.Add("BusinessPartnerId", Convert.ToString(drData["BusinessPartnerId"]));
                                    dictResponseData.Add("Code", Convert.ToString(drData["Code"]));
                                    dictResponseData.Add("FirstName", Convert.ToString(drData["FirstName"]));
                                    dictResponseData.Add("LastName", Convert.ToString(drData["LastName"]));
                                    dictResponseData.Add("BusinessName", Convert.ToString(drData["BusinessName"]));
                                    dictResponseData.Add("PreferredDay", Convert.ToString(drData["PreferredDay"]));
                                    dictResponseData.Add("CustomerTypeName", Convert.ToString(drData["CustomerTypeName"]));
                                    dictResponseData.Add("CustomerTypeId", Convert.ToString(drData["CustomerType"]));
                                    // The stored TPDEIsApproved column is passed through as text;
                                    // a DBNull value becomes an empty string.
                                    dictResponseData.Add("TPDEIsApproved", Convert.ToString(drData["TPDEIsApproved"]));
                                    lstReturnValue.Add(dictResponseData);
                                }

                                

                                var dictResponseData1 = new Dictionary<string, object>();
                                System.Collections.Generic.IEnumerable<IDictionary<string, object>> i = lstReturnValue;
                                dictResponseData1.Add("responseData", i);
                                dictResponseData1.Add("Status", "success");
                                lstReturnFinal.Add(dictResponseData1);
                                returnParameterResponse = objJSS.Serialize(lstReturnFinal);
                                returnParameterResponse = returnParameterResponse.Replace("\\u0026", "&");
                            }
                            else
                            {
                                throw new Exception("No Records Found.");
                            }
                        }
                        else { throw new Exception("Invalid SessionId or SessionId is not valid."); }
                    }
                    else { throw new Exception("Invalid SessionId or EmployeeId."); }
                    #endregion
                }
                else
                {
                    throw new Exception(requestData);
                }
            }
            catch (Exception ex)
            {
                // The error object follows the flat Status/StatusMsg shape, without a responseData
                // list.
                dictResponseData = new Dictionary<string, object>();
                dictResponseData.Add("Status", "error");
                dictResponseData.Add("StatusMsg", ex.Message.ToString());
                lstReturnValue.Add(dictResponseData);
                returnParameterResponse = objJSS.Serialize(lstReturnValue);
            }
            return returnParameterResponse.Replace("u0026", "&");
        }

        /// <summary>
        /// Lists the tour plans of the employee in BMEmployeeId for one month and year, one entry
        /// per row, for a reviewer authenticated as EmployeeId. Month and year are forwarded as the
        /// strings sent, so their format is whatever the procedure accepts.
        /// </summary>
        public string Employee_TourPlan_Monthly_Approval_Rejection_By_ParentEmployeeId_v2(string requestData)
        {
            string returnParameterResponse = "";
            JavaScriptSerializer objJSS = new JavaScriptSerializer();
            List<Dictionary<string, object>> lstReturnValue = new List<Dictionary<string, object>>();
            List<Dictionary<string, object>> lstReturnFinal = new List<Dictionary<string, object>>();
            Dictionary<string, object> dictResponseData = null;
            try
            {
                DataSet _dataSet = Helper.convertJsonStringToDataSet(requestData);
                if (_dataSet.Tables[0].Rows.Count > 0)
                {
                    #region Check_TourPlan_Parameter
                    DataTable dtMasterTable = _dataSet.Tables[0];
                    if (!dtMasterTable.Columns.Contains("EmployeeId"))
                    {
                        throw new Exception("EmployeeId Missing");
                    }
                    if (!dtMasterTable.Columns.Contains("SessionID"))
                    {
                        throw new Exception("SessionId Missing");
                    }
                    if (!dtMasterTable.Columns.Contains("DeviceID"))
                    {
                        throw new Exception("DeviceID Missing");
                    }
                    if (!dtMasterTable.Columns.Contains("BMEmployeeId"))
                    {
                        throw new Exception("BMEmployeeId Missing");
                    }
                    if (!dtMasterTable.Columns.Contains("TourPlanMonth"))
                    {
                        throw new Exception("TourPlanMonth Missing");
                    }
                    if (!dtMasterTable.Columns.Contains("TourPlanYear"))
                    {
                        throw new Exception("TourPlanYear Missing");
                    }
                    #endregion

                    #region "Local Variables"
                    string employeeId = Convert.ToString(dtMasterTable.Rows[0]["EmployeeId"]);
                    string sessionId = Convert.ToString(dtMasterTable.Rows[0]["SessionId"]);
                    string bmEmployeeId = Convert.ToString(dtMasterTable.Rows[0]["BMEmployeeId"]);
                    string tourPlanMonth = Convert.ToString(dtMasterTable.Rows[0]["TourPlanMonth"]);
                    // TourPlanMonth and TourPlanYear are read as text with no range or format
                    // check in this method.
                    string tourPlanYear = Convert.ToString(dtMasterTable.Rows[0]["TourPlanYear"]);
                    #endregion

                    #region Check_Session_N_Authentication

                    string[] arrParam = new string[] { "@EmployeeId" };
                    object[] arrParamOb = new object[] { employeeId };

                    List<SqlParameter> objSqls = new List<SqlParameter>();
                    objSqls = SqlHelper.Set_SQL_Parameters(arrParam, arrParamOb);
                    object employee = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", objSqls.ToArray());
                    if (employee != null)
                    {
                        string[] arrEmployee = Convert.ToString(employee).Split('|');
                        string sessionId_1 = Helper.Generate_N_Validate_Session(arrEmployee[0], arrEmployee[1]);
                        if (sessionId_1 == sessionId)
                        {
                            // The session is validated for EmployeeId, but the month query is
                            // filtered by BMEmployeeId, which decides whose plans are listed.
                            string[] arrParam1 = new string[] { "@BMEmployeeId", "@TourPlanMonth", "@TourPlanYear" };
                            object[] arrParamOb1 = new object[] { bmEmployeeId, tourPlanMonth, tourPlanYear };
                            objSqls = new List<SqlParameter>();
                            objSqls = SqlHelper.Set_SQL_Parameters(arrParam1, arrParamOb1);
                            // Uses the named-parameter overload, so the order of these values does
                            // not depend on the procedure's parameter order.
                            DataSet dsMonth = SqlHelper.ExecuteDataset(connString, CommandType.StoredProcedure, "TourPlan_Get_By_Month_And_EmployeeId_4_App_v2", objSqls.ToArray());
                            if (dsMonth.Tables.Count > 0 && dsMonth.Tables[0].Rows.Count > 0)
                            {
                                foreach (DataRow drData in dsMonth.Tables[0].Rows)
                                {
                                    dictResponseData = new Dictionary<string, object>();
                                    // Every column is checked for DBNull and sent as a string,
                                    // with "" for nulls. The date uses two-digit day, two-digit
                                    // month and four-digit year. The '/' in a custom .NET format
                                    // is the current culture's date separator, so a culture that
                                    // separates dates with dots would produce dots here.
                                    dictResponseData.Add("TourPlanDate", drData["TourPlanDate"] == DBNull.Value ? "" : Convert.ToDateTime(drData["TourPlanDate"]).ToString("dd/MM/yyyy"));
                                    // BusinessPartnerCount is sent as text, not as a JSON number,
                                    // like every other field in this entry.
                                    dictResponseData.Add("BusinessPartnerCount", drData["BusinessPartnerCount"] == DBNull.Value ? "" : Convert.ToString(drData["BusinessPartnerCount"]));
                                    dictResponseData.Add("TourPlanName", drData["TourPlanName"] == DBNull.Value ? "" : Convert.ToString(drData["TourPlanName"]));
                                    dictResponseData.Add("TourPlanId", drData["TourPlanId"] == DBNull.Value ? "" : Convert.ToString(drData["TourPlanId"]));
                                    dictResponseData.Add("TourPlanType", drData["TourPlanType"] == DBNull.Value ? "" : Convert.ToString(drData["TourPlanType"]));
                                    dictResponseData.Add("OtherFieldWorkName", drData["OtherFieldWorkName"] == DBNull.Value ? "" : Convert.ToString(drData["OtherFieldWorkName"]));
                                    dictResponseData.Add("BeatName", drData["BeatName"] == DBNull.Value ? "" : Convert.ToString(drData["BeatName"]));
                                    lstReturnValue.Add(dictResponseData);
                                }

                                var dictResponseData1 = new Dictionary<string, object>();
                                System.Collections.Generic.IEnumerable<IDictionary<string, object>> i = lstReturnValue;
                                dictResponseData1.Add("responseData", i);
                                dictResponseData1.Add("Status", "success");
                                lstReturnFinal.Add(dictResponseData1);
                                returnParameterResponse = objJSS.Serialize(lstReturnFinal);
                                // Restores literal ampersands in names such as TourPlanName and
                                // BeatName after serialization.
                                returnParameterResponse = returnParameterResponse.Replace("\\u0026", "&");
                            }
                            else
                            {
                                // A month with no plans is reported as an error object, not as an
                                // empty list.
                                throw new Exception("No Records Found.");
                            }
                        }
                        else { throw new Exception("Invalid SessionId or SessionId is not valid."); }
                    }
                    else { throw new Exception("Invalid SessionId or EmployeeId."); }
                    #endregion
                }
                else
                {
                    throw new Exception(requestData);
                }
            }
            catch (Exception ex)
            {
                dictResponseData = new Dictionary<string, object>();
                dictResponseData.Add("Status", "error");
                dictResponseData.Add("StatusMsg", ex.Message.ToString());
                lstReturnValue.Add(dictResponseData);
                returnParameterResponse = objJSS.Serialize(lstReturnValue);
            }
            return returnParameterResponse.Replace("u0026", "&");
        }

        /// <summary>
        /// Commits a decision on a whole tour plan. It writes the approval status, reason and
        /// approver to the plan header, then applies the same status to the plan's detail rows
        /// unless TourPlanType is 1. The authenticated caller is recorded as the approving parent,
        /// and BMEmployeeId identifies the employee whose plan is decided.
        /// </summary>
        public string Employee_TourPlan_Monthly_Approval_Rejection_Commit_By_ParentEmployeeId_v2(string requestData)
        {
            string returnParameterResponse = "";
            JavaScriptSerializer objJSS = new JavaScriptSerializer();
            List<Dictionary<string, object>> lstReturnValue = new List<Dictionary<string, object>>();
            List<Dictionary<string, object>> lstReturnFinal = new List<Dictionary<string, object>>();
            Dictionary<string, object> dictResponseData = null;
            try
            {
                DataSet _dataSet = Helper.convertJsonStringToDataSet(requestData);
                if (_dataSet.Tables[0].Rows.Count > 0)
                {
                    #region Check_TourPlan_Parameter
                    DataTable dtMasterTable = _dataSet.Tables[0];
                    if (!dtMasterTable.Columns.Contains("EmployeeId"))
                    {
                        throw new Exception("EmployeeId Missing");
                    }
                    if (!dtMasterTable.Columns.Contains("SessionID"))
                    {
                        throw new Exception("SessionId Missing");
                    }
                    if (!dtMasterTable.Columns.Contains("DeviceID"))
                    {
                        throw new Exception("DeviceID Missing");
                    }
                    if (!dtMasterTable.Columns.Contains("TourPlanId"))
                    {
                        throw new Exception("TourPlanId Missing");
                    }
                    if (!dtMasterTable.Columns.Contains("IsApproved"))
                    {
                        throw new Exception("IsApproved Missing");
                    }
                    if (!dtMasterTable.Columns.Contains("Reason"))
                    {
                        throw new Exception("Reason Missing");
                    }

                    if (!dtMasterTable.Columns.Contains("TourPlanDetailId"))
                    {
                        throw new Exception("TourPlanDetailId  Missing");
                    }

                    if (!dtMasterTable.Columns.Contains("BMEmployeeId"))
                    {
                        throw new Exception("BMEmployeeId  Missing");
                    }

                    if (!dtMasterTable.Columns.Contains("TourPlanType"))
                    {
                        throw new Exception("TourPlanType  Missing");
                    }
                    #endregion

                    #region "Local Variables"
                    string bmEmployeeId = Convert.ToString(dtMasterTable.Rows[0]["BMEmployeeId"]);
                    string employeeId = Convert.ToString(dtMasterTable.Rows[0]["EmployeeId"]);
                    // The authenticated caller is the approver, so the caller's id is reused as
                    // ApprovedParentId in both updates.
                    string parentEmployeeId = employeeId;
                    string sessionId = Convert.ToString(dtMasterTable.Rows[0]["SessionId"]);                                        
                    string tourPlanDetailId = "";
                    if (!string.IsNullOrEmpty(Convert.ToString(dtMasterTable.Rows[0]["TourPlanDetailId"])))
                    {
                        tourPlanDetailId = Convert.ToString(dtMasterTable.Rows[0]["TourPlanDetailId"]).Trim().Replace("{", "").Replace("}", "");                        
                    }
                    // TourPlanType decides whether detail rows are updated. A blank value becomes
                    // -1, so only an explicit 1 skips the detail update: "" gives -1 and details
                    // are updated, while "1" changes the header only. A non-numeric value, or one
                    // outside the Int16 range, throws before authentication.
                    int tourPlanType = 0;
                    if (!string.IsNullOrEmpty(Convert.ToString(dtMasterTable.Rows[0]["TourPlanType"])))
                    {
                        tourPlanType = Convert.ToInt16(dtMasterTable.Rows[0]["TourPlanType"]);
                    }
                    else
                    {
                        tourPlanType = -1;
                    }
                    #endregion

                    #region Check_Session_N_Authentication

                    string[] arrParam = new string[] { "@EmployeeId" };
                    object[] arrParamOb = new object[] { employeeId };

                    List<SqlParameter> objSqls = new List<SqlParameter>();
                    objSqls = SqlHelper.Set_SQL_Parameters(arrParam, arrParamOb);
                    object employee = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", objSqls.ToArray());
                    if (employee != null)
                    {
                        string[] arrEmployee = Convert.ToString(employee).Split('|');
                        string sessionId_1 = Helper.Generate_N_Validate_Session(arrEmployee[0], arrEmployee[1]);
                        if (sessionId_1 == sessionId)
                        {
                            long employeeTourPlanId = Convert.ToInt64(employeeId);

                            // These three values are read only after the session passes. Blank or
                            // non-numeric TourPlanId or IsApproved cells throw, and IsApproved
                            // must also fit in Int16.
                            long tourPlanId = Convert.ToInt64(dtMasterTable.Rows[0]["TourPlanId"]);
                            int isApproved = Convert.ToInt16(dtMasterTable.Rows[0]["IsApproved"]);
                            string reason = Convert.ToString(dtMasterTable.Rows[0]["Reason"]);                           
                            
                            string[] arrParam1 = new string[] { "@TourPlanId", "@IsApproved", "@Remark", "@ApprovedParentId", "@BMEmployeeId" };
                            object[] arrParamOb1 = new object[] { tourPlanId, isApproved, reason, parentEmployeeId, bmEmployeeId };
                            objSqls = new List<SqlParameter>();
                            objSqls = SqlHelper.Set_SQL_Parameters(arrParam1, arrParamOb1);
                            // The header update runs for every authenticated request, including
                            // TourPlanId 0; only the detail update below is guarded.
                            SqlHelper.ExecuteNonQuery(connString, CommandType.StoredProcedure, "TourPlan_Update_ApprovalStatus_by_ParentEmployeeId_v2", objSqls.ToArray());

                            // Both conditions must hold: a positive plan id and a type other than
                            // 1. The two updates are separate calls with no shared transaction
                            // here, so a failure in the second leaves the header change in place
                            // while the client receives an error.
                            if (tourPlanId > 0 && tourPlanType != 1)
                            {
                                string[] arrParam2 = new string[] { "@TourPlanId", "@IsApproved", "@EmployeeId", "@ApprovedParentId" };
                                // For the detail update, the plan owner's id from BMEmployeeId
                                // goes in as @EmployeeId, and the caller again goes in as
                                // @ApprovedParentId.
                                object[] arrParamOb2 = new object[] { tourPlanId, isApproved, bmEmployeeId, parentEmployeeId };
                                objSqls = new List<SqlParameter>();
                                objSqls = SqlHelper.Set_SQL_Parameters(arrParam2, arrParamOb2);
                                SqlHelper.ExecuteNonQuery(connString, CommandType.StoredProcedure, "TourPlan_Detail_Update_ApprovalStatus_By_Parent_By_TourPlanId", objSqls.ToArray());
                            }

                            // The same success message is returned for approval and rejection,
                            // because it does not depend on IsApproved.
                            dictResponseData = new Dictionary<string, object>();
                            dictResponseData.Add("Status", "success");
                            dictResponseData.Add("StatusMsg", "Tourplan successfully submitted");
                            lstReturnValue.Add(dictResponseData);
                            returnParameterResponse = objJSS.Serialize(lstReturnValue);
                        }
                        else { throw new Exception("Invalid SessionId or SessionId is not valid."); }
                    }
                    else { throw new Exception("Invalid SessionId or EmployeeId."); }
                    #endregion
                }
                else
                {
                    throw new Exception(requestData);
                }
            }
            catch (Exception ex)
            {
                // Any failure, including one after the header update, reaches the client only as
                // this error object; nothing written earlier is undone here.
                dictResponseData = new Dictionary<string, object>();
                dictResponseData.Add("Status", "error");
                dictResponseData.Add("StatusMsg", ex.Message.ToString());
                lstReturnValue.Add(dictResponseData);
                returnParameterResponse = objJSS.Serialize(lstReturnValue);
            }
            // Returned without the ampersand replacement that the reader methods apply.
            return returnParameterResponse;

        }

        #endregion
    }
}
