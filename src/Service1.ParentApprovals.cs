/*
 * Implements five JSON operations that all follow one pipeline. First,
 * Helper.convertJsonStringToDataSet turns the request string into a DataSet and the required
 * columns of its first table are checked. Next, Login_Get_By_EmployeeId_4_App_Authentication looks
 * up the caller's EmployeeId, and the value derived by Helper.Generate_N_Validate_Session must
 * equal the supplied SessionId before any business procedure runs. Four operations then return
 * lists of business partners, orders or tour plans, and one updates a business partner's approval
 * and sends a notification. Every failure, validation included, is thrown and turned by the catch
 * block into a JSON array holding Status "error" and StatusMsg.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Net.Mail;
using System.Web;
using System.Web.Script.Serialization;
using Newtonsoft.Json;

namespace SynoLia
{
    public partial class Service1 : IService1
    {
        /// <summary>
        /// Returns one page of 25 business partners for BMEmployeeId, filtered by SearchText, after
        /// authenticating EmployeeId. Success output is
        /// [{"responseData":[...],"Status":"success","TotalRecords":"n"}], where n comes from the
        /// RecordCount column of the procedure result.
        /// </summary>
        public string RM_BusinessPartner_Get_List(string requestData)
        {
            string returnData = "";
            // JavaScriptSerializer is used for both outputs. If a payload exceeds its
            // MaxJsonLength (default 2097152 characters), Serialize throws and the call ends in
            // the error path instead.
            System.Web.Script.Serialization.JavaScriptSerializer serializer = new JavaScriptSerializer();
            // request1 collects the data rows on success and the error row in the catch block, so
            // both outputs are built from this same list.
            var request1 = new List<Dictionary<string, object>>();
            Dictionary<string, object> row;
            List<Dictionary<string, object>> responseMain_1 = new List<Dictionary<string, object>>();
            try
            {
                // Table_1
                DataSet dsJSON = Helper.convertJsonStringToDataSet(requestData);
                // Only the first row of the first table is read. If the parsed DataSet has no
                // tables, Tables[0] throws and StatusMsg carries that exception's message.
                if (dsJSON.Tables[0].Rows.Count > 0)
                {
                    DataTable dt01 = dsJSON.Tables[0];

                    // Checks run in this order and the first missing column ends the request.
                    // DataColumnCollection name lookups ignore case, so the column checked as
                    // "SessionID" is the same one read as "SessionId" below.
                    if (!dt01.Columns.Contains("EmployeeId"))
                        throw new Exception("EmployeeId Missing");

                    if (!dt01.Columns.Contains("BMEmployeeId"))
                        throw new Exception("BMEmployeeId Missing");

                    if (!dt01.Columns.Contains("SessionID"))
                        throw new Exception("SessionId Missing");

                    if (!dt01.Columns.Contains("DeviceID"))
                        throw new Exception("DeviceID Missing");
                    if (!dt01.Columns.Contains("BusinessPartnerId"))
                        throw new Exception("BusinessPartnerId Missing");
                    if (!dt01.Columns.Contains("SearchText"))
                        throw new Exception("SearchText Missing");
                    if (!dt01.Columns.Contains("PageIndex"))
                        throw new Exception("PageIndex Missing");

                    // Values are read with Convert.ToString, so a JSON null (DBNull) becomes an
                    // empty string here. The Int64 and Int16 conversions further down then throw
                    // FormatException on such empty values.
                    string EmployeeId = Convert.ToString(dt01.Rows[0]["EmployeeId"]);
                    string BMEmployeeId = Convert.ToString(dt01.Rows[0]["BMEmployeeId"]);
                    string SessionId = Convert.ToString(dt01.Rows[0]["SessionId"]);
                    string BusinessPartnerId = Convert.ToString(dt01.Rows[0]["BusinessPartnerId"]);

                    string[] paramName = { "@EmployeeId" };
                    object[] paramVal = { EmployeeId };

                    // RecordCount stays 0 unless a result row carries a RecordCount column.
                    Int64 RecordCount = 0;
                    List<SqlParameter> paramList = new List<SqlParameter>();
                    paramList = SqlHelper.Set_SQL_Parameters(paramName, paramVal);
                    // The authentication row is looked up by the caller's EmployeeId. A null
                    // scalar leads to the "Invalid SessionId or EmployeeId." error.
                    object SessionScalar = SqlHelper.ExecuteScalar(connString, System.Data.CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", paramList.ToArray());

                    if (SessionScalar != null)
                    {
                        // The scalar is split on '|' and its first two parts go to
                        // Helper.Generate_N_Validate_Session. The session is accepted only when
                        // the result equals SessionId exactly, by ordinal string comparison. A
                        // scalar without '|' makes PasswordN[1] throw IndexOutOfRangeException,
                        // which ends in the error response.
                        string[] PasswordN = Convert.ToString(SessionScalar).Split('|');
                        if (Helper.Generate_N_Validate_Session(PasswordN[0], PasswordN[1]) == SessionId)
                        {


                            // PageIndex goes through Int16. Values outside -32768..32767 throw
                            // OverflowException, and empty or non-numeric text throws
                            // FormatException; both become error responses.
                            int pageIndex = Convert.ToInt16(Convert.ToString(dt01.Rows[0]["PageIndex"]));
                            // Page size is fixed at 25 and not read from the request.
                            int pageSize = 25;
                            string SearchText = Convert.ToString(dt01.Rows[0]["SearchText"]);

                            // The values are passed positionally in this array order:
                            // BusinessPartnerId, BMEmployeeId, page index, page size, SearchText.
                            // BMEmployeeId, not the authenticated EmployeeId, selects whose
                            // partners are listed.
                            DataSet ds_BusinessPartner = SqlHelper.ExecuteDataset(connString, "BusinessPartnerMaster_Get_List_4_App_By_EmployeeId", new object[] {
                        Convert.ToInt64(BusinessPartnerId),
                        Convert.ToInt64(BMEmployeeId),
                        pageIndex,
                        pageSize,
                        SearchText
                     }
                            );
                            // An empty page is reported as the error "No Records Found." rather
                            // than an empty list, so asking for a page past the last one returns
                            // Status "error".
                            if (ds_BusinessPartner.Tables.Count > 0 && ds_BusinessPartner.Tables[0].Rows.Count > 0)
                            {
                                foreach (DataRow rw in ds_BusinessPartner.Tables[0].Rows)
                                {

                                    row = new Dictionary<string, object>();
                                    // Only the columns named below are copied, under their own
                                    // names, and any other column the procedure returns is
                                    // dropped. BusinessName, StateName and CityName pass through
                                    // Convert.ToString, so a database null comes out as an empty
                                    // string; the rest keep their raw values.
                                    foreach (DataColumn cl in ds_BusinessPartner.Tables[0].Columns)
                                    {
                                        // RecordCount is not copied into the row. It is read on
                                        // every row and the last row's value is kept, which gives
                                        // the total only if each row carries the same count.
                                        if (Convert.ToString(cl.ColumnName) == "RecordCount")
                                        {
                                            RecordCount = Convert.ToInt64(rw[cl]);
                                        }
                                        else if (Convert.ToString(cl.ColumnName) == "BusinessPartnerId")
                                        {
                                            row.Add(cl.ColumnName, rw[cl]);
                                        }
                                        else if (Convert.ToString(cl.ColumnName) == "Code")
                                        {
                                            row.Add(cl.ColumnName, rw[cl]);
                                        }
                                        else if (Convert.ToString(cl.ColumnName) == "FirstName")
                                        {
                                            row.Add(cl.ColumnName, rw[cl]);
                                        }
                                        else if (Convert.ToString(cl.ColumnName) == "LastName")
                                        {
                                            row.Add(cl.ColumnName, rw[cl]);
                                        }
                                        else if (Convert.ToString(cl.ColumnName) == "CustomerTypeName")
                                        {
                                            row.Add(cl.ColumnName, rw[cl]);
                                        }
                                        else if (Convert.ToString(cl.ColumnName) == "BusinessName")
                                        {
                                            row.Add(cl.ColumnName, Convert.ToString(rw[cl]));
                                        }
                                        else if (Convert.ToString(cl.ColumnName) == "EmailId")
                                        {
                                            row.Add(cl.ColumnName, rw[cl]);
                                        }
                                        else if (Convert.ToString(cl.ColumnName) == "StateName")
                                        {
                                            row.Add(cl.ColumnName, Convert.ToString(rw[cl]));
                                        }
                                        else if (Convert.ToString(cl.ColumnName) == "CityName")
                                        {
                                            row.Add(cl.ColumnName, Convert.ToString(rw[cl]));
                                        }
                                        else if (Convert.ToString(cl.ColumnName) == "Landmark")
                                        {
                                            row.Add(cl.ColumnName, rw[cl]);
                                        }
                                        else if (Convert.ToString(cl.ColumnName) == "Phone1")
                                        {
                                            row.Add(cl.ColumnName, rw[cl]);
                                        }
                                        else if (Convert.ToString(cl.ColumnName) == "IsApproved")
                                        {
                                            row.Add(cl.ColumnName, rw[cl]);
                                        }
                                        else if (Convert.ToString(cl.ColumnName) == "BestDaytoVisit")
                                        {
                                            row.Add(cl.ColumnName, rw[cl]);
                                        }
                                        else if (Convert.ToString(cl.ColumnName) == "AreaName")
                                        {
                                            row.Add(cl.ColumnName, rw[cl]);
                                        }

                                    }
                                    request1.Add(row);
                                }

                                // The success payload is a JSON array holding one object, matching
                                // the array shape of the error payload.
                                var response_1 = new Dictionary<string, object>();
                                response_1.Add("responseData", request1);
                                response_1.Add("Status", "success");
                                response_1.Add("TotalRecords", RecordCount.ToString());
                                responseMain_1.Add(response_1);

                                returnData = serializer.Serialize(responseMain_1);
                                returnData = returnData.Replace(@"\u0026", "&");
                            }
                            else
                            {
                                throw new Exception("No Records Found.");
                            }

                        }
                        else
                        {
                            // A mismatch between the derived value and SessionId rejects the call
                            // before any business query runs.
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
                    // With zero rows in the first table, the raw request text itself is thrown, so
                    // StatusMsg echoes the request back to the caller.
                    throw new Exception(requestData);

                }


            }
            catch (Exception ex)
            {
                // The error row is appended to request1, which is still empty when the failure
                // happens before the row loop, and is serialized as
                // [{"Status":"error","StatusMsg":...}].
                row = new Dictionary<string, object>();
                row.Add("Status", "error");
                row.Add("StatusMsg", ex.Message.ToString());
                request1.Add(row);
                returnData = serializer.Serialize(request1);
            }
            // This final replacement runs on both the success and the error output and turns every
            // remaining "u0026" text into "&".
            return returnData.Replace("u0026", "&");
        }

        /// <summary>
        /// Lists every business partner for BMEmployeeId, with no paging or search, after the same
        /// EmployeeId/SessionId check. Each partner is returned with a reduced set of fields in the
        /// same responseData/Status/TotalRecords wrapper.
        /// </summary>
        public string RM_BM_BusinessPartner_List(string requestData)
        {
            string returnData = "";
            System.Web.Script.Serialization.JavaScriptSerializer serializer = new JavaScriptSerializer();
            var request1 = new List<Dictionary<string, object>>();
            Dictionary<string, object> row;
            List<Dictionary<string, object>> responseMain_1 = new List<Dictionary<string, object>>();
            try
            {
                // Table_1
                DataSet dsJSON = Helper.convertJsonStringToDataSet(requestData);
                if (dsJSON.Tables[0].Rows.Count > 0)
                {
                    DataTable dt01 = dsJSON.Tables[0];

                    // Unlike the paged list, only the identity and session columns are required
                    // here.
                    if (!dt01.Columns.Contains("EmployeeId"))
                        throw new Exception("EmployeeId Missing");

                    if (!dt01.Columns.Contains("BMEmployeeId"))
                        throw new Exception("BMEmployeeId Missing");

                    if (!dt01.Columns.Contains("SessionID"))
                        throw new Exception("SessionId Missing");

                    if (!dt01.Columns.Contains("DeviceID"))
                        throw new Exception("DeviceID Missing");

                    string EmployeeId = Convert.ToString(dt01.Rows[0]["EmployeeId"]);
                    string BMEmployeeId = Convert.ToString(dt01.Rows[0]["BMEmployeeId"]);
                    string SessionId = Convert.ToString(dt01.Rows[0]["SessionId"]);

                    string[] paramName = { "@EmployeeId" };
                    object[] paramVal = { EmployeeId };

                    Int64 RecordCount = 0;
                    List<SqlParameter> paramList = new List<SqlParameter>();
                    paramList = SqlHelper.Set_SQL_Parameters(paramName, paramVal);
                    // Same authentication lookup and '|' split as in the paged list. The business
                    // query runs only when the derived value equals SessionId.
                    object SessionScalar = SqlHelper.ExecuteScalar(connString, System.Data.CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", paramList.ToArray());

                    if (SessionScalar != null)
                    {
                        string[] PasswordN = Convert.ToString(SessionScalar).Split('|');
                        if (Helper.Generate_N_Validate_Session(PasswordN[0], PasswordN[1]) == SessionId)
                        {
                            // Only BMEmployeeId is passed, converted to Int64, so an empty or
                            // non-numeric value throws FormatException before the query runs.
                            DataSet ds_BusinessPartner = SqlHelper.ExecuteDataset(connString, "BusinessPartnerMaster_Get_All_List_4_App_By_EmployeeId", new object[] {
                        Convert.ToInt64(BMEmployeeId)
                     }
                            );
                            if (ds_BusinessPartner.Tables.Count > 0 && ds_BusinessPartner.Tables[0].Rows.Count > 0)
                            {
                                foreach (DataRow rw in ds_BusinessPartner.Tables[0].Rows)
                                {
                                    row = new Dictionary<string, object>();

                                    // Columns are read by name. If the procedure result lacks any
                                    // of them, the indexer throws ArgumentException and the whole
                                    // call returns an error.
                                    row.Add("BusinessPartnerId", rw["BusinessPartnerId"]);
                                    row.Add("Code", rw["Code"]);
                                    row.Add("FirstName", rw["FirstName"]);
                                    row.Add("LastName", rw["LastName"]);
                                    row.Add("CustomerTypeName", rw["CustomerTypeName"]);
                                    row.Add("BusinessName", Convert.ToString(rw["BusinessName"]));
                                    row.Add("EmailId", rw["EmailId"]);
                                    // AreaName falls back to StateName when the area is a database
                                    // null. A row with AreaName null and StateName "X" yields
                                    // AreaName "X"; if both are null, the DBNull is kept.
                                    row.Add("AreaName", (rw["AreaName"] == DBNull.Value) ? rw["StateName"] : rw["AreaName"]);



                                    request1.Add(row);
                                }

                                var response_1 = new Dictionary<string, object>();
                                response_1.Add("responseData", request1);
                                response_1.Add("Status", "success");
                                response_1.Add("TotalRecords", RecordCount.ToString());
                                responseMain_1.Add(response_1);

                                returnData = serializer.Serialize(responseMain_1);
                                returnData = returnData.Replace(@"\u0026", "&");
                            }
                            else
                            {
                                // As in the paged list, an empty result is reported as an error,
                                // not as an empty responseData.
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
                row = new Dictionary<string, object>();
                row.Add("Status", "error");
                row.Add("StatusMsg", ex.Message.ToString());
                request1.Add(row);
                returnData = serializer.Serialize(request1);
            }
            return returnData.Replace("u0026", "&");
        }

        /// <summary>
        /// Returns the orders of one business partner under BMEmployeeId for a given month and
        /// year, after authenticating EmployeeId. Each order carries its order, stockist, business
        /// partner and invoice fields. Every database null is replaced by an empty string, and
        /// dates are rendered as dd/MM/yyyy.
        /// </summary>
        public string RM_BM_Order_History(string requestData)
        {
            string returnData = "";
            System.Web.Script.Serialization.JavaScriptSerializer serializer = new JavaScriptSerializer();
            var request1 = new List<Dictionary<string, object>>();
            var request2 = new List<Dictionary<string, object>>();
            Dictionary<string, object> row;
            List<Dictionary<string, object>> responseMain_1 = new List<Dictionary<string, object>>();
            try
            {
                // Table_1
                DataSet dsJSON = Helper.convertJsonStringToDataSet(requestData);
                // As in the other operations, an empty first table makes the request text itself
                // the error message.
                if (dsJSON.Tables[0].Rows.Count > 0)
                {
                    DataTable dt01 = dsJSON.Tables[0];

                    if (!dt01.Columns.Contains("EmployeeId"))
                        throw new Exception("EmployeeId Missing");

                    if (!dt01.Columns.Contains("BMEmployeeId"))
                        throw new Exception("BMEmployeeId Missing");

                    if (!dt01.Columns.Contains("BusinessPartnerId"))
                        throw new Exception("BusinessPartnerId Missing");

                    if (!dt01.Columns.Contains("SessionID"))
                        throw new Exception("SessionId Missing");

                    if (!dt01.Columns.Contains("DeviceID"))
                        throw new Exception("DeviceID Missing");

                    if (!dt01.Columns.Contains("ByMonth"))
                        throw new Exception("ByMonth Missing");

                    if (!dt01.Columns.Contains("ByYear"))
                        throw new Exception("ByYear Missing");

                    // All filter values stay strings and are handed to Set_SQL_Parameters as they
                    // are; no numeric check is done here.
                    string BusinessPartnerid = Convert.ToString(dt01.Rows[0]["BusinessPartnerId"]);
                    string BMEmployeeId = Convert.ToString(dt01.Rows[0]["BMEmployeeId"]);
                    string EmployeeId = Convert.ToString(dt01.Rows[0]["EmployeeId"]);
                    string SessionId = Convert.ToString(dt01.Rows[0]["SessionId"]);
                    string ByMonth = Convert.ToString(dt01.Rows[0]["ByMonth"]);
                    string ByYear = Convert.ToString(dt01.Rows[0]["ByYear"]);

                    string[] paramName = { "@EmployeeId" };
                    object[] paramVal = { EmployeeId };

                    List<SqlParameter> paramList = new List<SqlParameter>();
                    paramList = SqlHelper.Set_SQL_Parameters(paramName, paramVal);
                    object SessionScalar = SqlHelper.ExecuteScalar(connString, System.Data.CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", paramList.ToArray());

                    if (SessionScalar != null)
                    {
                        string[] PasswordN = Convert.ToString(SessionScalar).Split('|');
                        // The order query runs only after this session comparison succeeds;
                        // otherwise the session error is thrown.
                        if (Helper.Generate_N_Validate_Session(PasswordN[0], PasswordN[1]) == SessionId)
                        {
                            // @EmployeeId receives BMEmployeeId, not the authenticated EmployeeId,
                            // so the caller's own id only gates access while the BM id picks the
                            // orders. These names must match the parameters of
                            // Order_Get_By_EmployeeId_N_BusinessPartnerId.
                            string[] paramName2 = { "@EmployeeId", "@BusinessPartnerId", "@iMonth", "@iYear" };
                            object[] paramVal2 = { BMEmployeeId, BusinessPartnerid, ByMonth, ByYear };

                            paramList = new List<SqlParameter>();
                            paramList = SqlHelper.Set_SQL_Parameters(paramName2, paramVal2);
                            DataSet ds_Order = SqlHelper.ExecuteDataset(connString, System.Data.CommandType.StoredProcedure, "Order_Get_By_EmployeeId_N_BusinessPartnerId", paramList.ToArray());
                            if (ds_Order.Tables.Count > 0 && ds_Order.Tables[0].Rows.Count > 0)
                            {
                                foreach (DataRow rw in ds_Order.Tables[0].Rows)
                                {
                                    row = new Dictionary<string, object>();

                                    #region General Details
                                    // Every field below follows the same rule: a database null
                                    // becomes "", otherwise the raw value is kept. A missing
                                    // column makes the indexer throw and turns the whole response
                                    // into an error.
                                    row.Add("OrderId", rw["OrderId"] == DBNull.Value ? "" : rw["OrderId"]);
                                    // The value is converted to text and parsed back with
                                    // Convert.ToDateTime, which uses the current culture, then
                                    // formatted as day/month/year with two-digit day and month. A
                                    // database null gives "".
                                    row.Add("CreatedDateTime", rw["CreatedDateTime"] == DBNull.Value ? "" : Convert.ToDateTime(Convert.ToString(rw["CreatedDateTime"])).ToString("dd/MM/yyyy"));
                                    // InvoiceStatus is derived from two columns. ClaimApprovebyRM
                                    // and InvoiceClaimDateTime both set gives "Success"; only
                                    // InvoiceClaimDateTime set gives "Pending"; no claim date
                                    // gives "", even when ClaimApprovebyRM has a value.
                                    if (rw["ClaimApprovebyRM"] != DBNull.Value && rw["InvoiceClaimDateTime"] != DBNull.Value)
                                    {
                                        row.Add("InvoiceStatus", "Success");
                                    }
                                    else if (rw["InvoiceClaimDateTime"] != DBNull.Value)
                                    {
                                        row.Add("InvoiceStatus", "Pending");
                                    }
                                    else
                                    {
                                        row.Add("InvoiceStatus", "");
                                    }
                                    row.Add("ClaimApprovebyRM", rw["ClaimApprovebyRM"] == DBNull.Value ? "" : rw["ClaimApprovebyRM"]);
                                    row.Add("ClaimApproveByZM", rw["ClaimApproveByZM"] == DBNull.Value ? "" : rw["ClaimApproveByZM"]);
                                    row.Add("OrderNo", rw["OrderNo"] == DBNull.Value ? "" : rw["OrderNo"]);
                                    row.Add("StockistId", rw["StockistId"] == DBNull.Value ? "" : rw["StockistId"]);
                                    row.Add("TotalAmount", rw["TotalAmount"] == DBNull.Value ? "" : rw["TotalAmount"]);
                                    row.Add("OrderStatusId", rw["OrderStatusId"] == DBNull.Value ? "" : rw["OrderStatusId"]);
                                    row.Add("OrderStatusName", rw["OrderStatusName"] == DBNull.Value ? "" : rw["OrderStatusName"]);
                                    row.Add("IsOrderFinished", rw["IsOrderFinished"] == DBNull.Value ? "" : rw["IsOrderFinished"]);
                                    row.Add("Remark", rw["Remark"] == DBNull.Value ? "" : rw["Remark"]);
                                    row.Add("OrderViaEmployee", rw["OrderViaEmployee"] == DBNull.Value ? "" : rw["OrderViaEmployee"]);
                                    row.Add("StockistName", rw["StockistName"] == DBNull.Value ? "" : rw["StockistName"]);
                                    row.Add("Email", rw["Email"] == DBNull.Value ? "" : rw["Email"]);
                                    row.Add("ContactNo", rw["ContactNo"] == DBNull.Value ? "" : rw["ContactNo"]);
                                    row.Add("TourPlanDetailId", rw["TourPlanDetailId"] == DBNull.Value ? "" : rw["TourPlanDetailId"]);
                                    row.Add("EmployeeId", rw["EmployeeId"] == DBNull.Value ? "" : rw["EmployeeId"]);
                                    row.Add("TourPlanName", rw["TourPlanName"] == DBNull.Value ? "" : rw["TourPlanName"]);
                                    //BP Details
                                    row.Add("BusinessPartnerId", rw["BusinessPartnerId"] == DBNull.Value ? "" : rw["BusinessPartnerId"]);
                                    row.Add("Code", rw["Code"] == DBNull.Value ? "" : rw["Code"]);
                                    row.Add("FirstName", rw["FirstName"] == DBNull.Value ? "" : rw["FirstName"]);
                                    row.Add("LastName", rw["LastName"] == DBNull.Value ? "" : rw["LastName"]);
                                    row.Add("CustomerTypeName", rw["CustomerTypeName"] == DBNull.Value ? "" : rw["CustomerTypeName"]);
                                    row.Add("BusinessName", rw["BusinessName"] == DBNull.Value ? "" : rw["BusinessName"]);
                                    row.Add("AreaName", rw["AreaName"] == DBNull.Value ? "" : rw["AreaName"]);
                                    row.Add("InvoiceNo", rw["InvoiceNo"] == DBNull.Value ? "" : rw["InvoiceNo"]);
                                    row.Add("IsStockist", rw["IsStockist"] == DBNull.Value ? "" : rw["IsStockist"]);
                                    row.Add("InvoiceValue", rw["InvoiceValue"] == DBNull.Value ? "" : rw["InvoiceValue"]);
                                    row.Add("NorlavelInvoiceValue", rw["NorlavelInvoiceValue"] == DBNull.Value ? "" : rw["NorlavelInvoiceValue"]);
                                    row.Add("InvoiceImage", rw["InvoiceImage"] == DBNull.Value ? "" : rw["InvoiceImage"]);
                                    // The claim date uses the same null-to-empty rule and string
                                    // round trip into dd/MM/yyyy as CreatedDateTime.
                                    row.Add("InvoiceClaimDateTime", rw["InvoiceClaimDateTime"] == DBNull.Value ? "" : Convert.ToDateTime(Convert.ToString(rw["InvoiceClaimDateTime"])).ToString("dd/MM/yyyy"));
                                    #endregion General Details

                                    request1.Add(row);
                                }

                                // Orders go under the key "Order", with both Status and StatusMsg
                                // set to "success". The business partner lists instead use
                                // "responseData" and no StatusMsg.
                                var response_1 = new Dictionary<string, object>();
                                response_1.Add("Order", request1);
                                response_1.Add("Status", "success");
                                response_1.Add("StatusMsg", "success");
                                responseMain_1.Add(response_1);

                                returnData = serializer.Serialize(responseMain_1);
                                returnData = returnData.Replace(@"\u0026", "&");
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
                row = new Dictionary<string, object>();
                row.Add("Status", "error");
                row.Add("StatusMsg", ex.Message.ToString());
                request1.Add(row);
                returnData = serializer.Serialize(request1);
            }
            // Besides restoring '&', this strips every "amp;" substring, on the success and error
            // outputs alike. An HTML-encoded "&amp;" in the data comes out as "&", and any other
            // text containing "amp;" loses those four characters too.
            return returnData.Replace("u0026", "&").Replace("amp;", "");
        }

        /// <summary>
        /// Sets the approval state of one business partner from ApprovalStatus and ApprovalReason,
        /// then sends a notification from EmployeeId to the employee linked to that partner.
        /// Success output is [{"StatusMsg":"success","Status":"success"}] with no data.
        /// </summary>
        public string Employee_BusinessPartner_Approval_Rejection_By_ParentEmployeeId(string requestData)
        {
            string returnData = "";
            System.Web.Script.Serialization.JavaScriptSerializer serializer = new JavaScriptSerializer();
            var request1 = new List<Dictionary<string, object>>();
            Dictionary<string, object> row;
            List<Dictionary<string, object>> responseMain_1 = new List<Dictionary<string, object>>();
            try
            {
                // Table_1
                DataSet dsJSON = Helper.convertJsonStringToDataSet(requestData);
                if (dsJSON.Tables[0].Rows.Count > 0)
                {
                    DataTable dt01 = dsJSON.Tables[0];

                    if (!dt01.Columns.Contains("EmployeeId"))
                        throw new Exception("EmployeeId Missing");

                    if (!dt01.Columns.Contains("SessionID"))
                        throw new Exception("SessionId Missing");

                    if (!dt01.Columns.Contains("DeviceID"))
                        throw new Exception("DeviceID Missing");


                    if (!dt01.Columns.Contains("BusinessPartnerId"))
                        throw new Exception("BusinessPartnerId Missing");

                    if (!dt01.Columns.Contains("ApprovalStatus"))
                        throw new Exception("ApprovalStatus Missing");

                    if (!dt01.Columns.Contains("ApprovalReason"))
                        throw new Exception("ApprovalReason Missing");

                    // ApprovalReason is sent as @Remark unchanged. An empty reason is accepted
                    // because only the column's presence is checked.
                    string EmployeeId = Convert.ToString(dt01.Rows[0]["EmployeeId"]);
                    string BusinessPartnerId = Convert.ToString(dt01.Rows[0]["BusinessPartnerId"]);
                    string SessionId = Convert.ToString(dt01.Rows[0]["SessionId"]);
                    string ApprovalStatus = Convert.ToString(dt01.Rows[0]["ApprovalStatus"]);
                    string ApprovalReason = Convert.ToString(dt01.Rows[0]["ApprovalReason"]);

                    string[] paramName = { "@EmployeeId" };
                    object[] paramVal = { EmployeeId };

                    List<SqlParameter> paramList = new List<SqlParameter>();
                    paramList = SqlHelper.Set_SQL_Parameters(paramName, paramVal);
                    object SessionScalar = SqlHelper.ExecuteScalar(connString, System.Data.CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", paramList.ToArray());

                    if (SessionScalar != null)
                    {
                        string[] PasswordN = Convert.ToString(SessionScalar).Split('|');
                        if (Helper.Generate_N_Validate_Session(PasswordN[0], PasswordN[1]) == SessionId)
                        {
                            // Only the exact string "1" approves; every other value, including
                            // "0", "2", "01" or an empty string, is stored as 2. For example,
                            // ApprovalStatus "1" gives IsApproved 1 and "true" gives 2.
                            int IsApproved = ApprovalStatus == "1" ? 1 : 2;
                            // BusinessPartner Partner
                            string[] paramName_bp = { "@BusinessPartnerId", "@IsApproved", "@Remark" };
                            // BusinessPartnerId goes in as the raw request string, while
                            // IsApproved is an int.
                            object[] paramVal_bp = { BusinessPartnerId, IsApproved, ApprovalReason };

                            paramList = new List<SqlParameter>();
                            paramList = SqlHelper.Set_SQL_Parameters(paramName_bp, paramVal_bp);
                            // The update runs before the recipient lookup and the notification. A
                            // later failure therefore still leaves the new approval state stored
                            // while the caller receives Status "error".
                            SqlHelper.ExecuteNonQuery(connString, System.Data.CommandType.StoredProcedure, "BusinessPartnerMaster_Update_ApprovalStatus_By_ParentEmployeeId", paramList.ToArray());


                            // The recipient is the employee returned for the business partner.
                            // Convert.ToInt64 turns a null scalar into 0, while a database null
                            // value throws InvalidCastException.
                            Int64 RmEmpId = Convert.ToInt64(SqlHelper.ExecuteScalar(connString, "BusinessPartner_EmployeeId_Get_By_BusinessPartnerId", new object[] { BusinessPartnerId }));

                            String msg = string.Empty;

                            // IsApproved can only be 1 or 2 here, so one of these two branches
                            // always sets msg.
                            if (IsApproved == 1)
                            {
                                msg = "has Approved Business Partner.";
                            }
                            else if (IsApproved == 2)
                            {
                                msg = "has Rejected Bussiness Partner.";
                            }
                            // Add_Notification_Details receives, in order, the acting EmployeeId
                            // as Int64, a fixed title, the approve or reject message, and the
                            // recipient id.
                            Add_Notification_Details(Convert.ToInt64(EmployeeId), "Bussiness Partner Approved Or Reject", msg, RmEmpId);
                            row = new Dictionary<string, object>();
                            row.Add("StatusMsg", "success");
                            row.Add("Status", "success");
                            request1.Add(row);

                            returnData = serializer.Serialize(request1);
                            returnData = returnData.Replace(@"\u0026", "&");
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
                row = new Dictionary<string, object>();
                row.Add("Status", "error");
                row.Add("StatusMsg", ex.Message.ToString());
                request1.Add(row);
                returnData = serializer.Serialize(request1);
            }
            return returnData.Replace("u0026", "&");
        }

        /// <summary>
        /// Returns the tour plans of BMEmployeeId for TourPlanMonth and TourPlanYear after
        /// authenticating EmployeeId. Each row is reduced to TourPlanDate, BPCount, TourPlanName
        /// and TourPlanId, all as strings, under responseData.
        /// </summary>
        public string Employee_TourPlan_Monthly_Approval_Rejection_By_ParentEmployeeId(string requestData)
        {
            string returnData = "";
            System.Web.Script.Serialization.JavaScriptSerializer serializer = new JavaScriptSerializer();
            var request1 = new List<Dictionary<string, object>>();
            var request2 = new List<Dictionary<string, object>>();
            Dictionary<string, object> row;
            List<Dictionary<string, object>> responseMain_1 = new List<Dictionary<string, object>>();
            try
            {
                // Table_1
                DataSet dsJSON = Helper.convertJsonStringToDataSet(requestData);
                if (dsJSON.Tables[0].Rows.Count > 0)
                {
                    DataTable dt01 = dsJSON.Tables[0];

                    // All six columns must be present before anything else runs, and the first
                    // missing one is reported.
                    if (!dt01.Columns.Contains("EmployeeId"))
                        throw new Exception("EmployeeId Missing");

                    if (!dt01.Columns.Contains("SessionID"))
                        throw new Exception("SessionId Missing");

                    if (!dt01.Columns.Contains("DeviceID"))
                        throw new Exception("DeviceID Missing");

                    if (!dt01.Columns.Contains("BMEmployeeId"))
                        throw new Exception("BMEmployeeId Missing");

                    if (!dt01.Columns.Contains("TourPlanMonth"))
                        throw new Exception("TourPlanMonth Missing");

                    if (!dt01.Columns.Contains("TourPlanYear"))
                        throw new Exception("TourPlanYear Missing");

                    string EmployeeId = Convert.ToString(dt01.Rows[0]["EmployeeId"]);
                    string SessionId = Convert.ToString(dt01.Rows[0]["SessionId"]);
                    string BMEmployeeId = Convert.ToString(dt01.Rows[0]["BMEmployeeId"]);
                    string TourPlanMonth = Convert.ToString(dt01.Rows[0]["TourPlanMonth"]);
                    string TourPlanYear = Convert.ToString(dt01.Rows[0]["TourPlanYear"]);


                    string[] paramName = { "@EmployeeId" };
                    object[] paramVal = { EmployeeId };

                    List<SqlParameter> paramList = new List<SqlParameter>();
                    paramList = SqlHelper.Set_SQL_Parameters(paramName, paramVal);
                    object SessionScalar = SqlHelper.ExecuteScalar(connString, System.Data.CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", paramList.ToArray());

                    if (SessionScalar != null)
                    {
                        string[] PasswordN = Convert.ToString(SessionScalar).Split('|');
                        if (Helper.Generate_N_Validate_Session(PasswordN[0], PasswordN[1]) == SessionId)
                        {
                            // Month and year are passed as the strings received. BMEmployeeId, not
                            // EmployeeId, selects whose plans are returned.
                            string[] paramName1 = { "@EmployeeId", "@TourPlanMonth", "@TourPlanYear" };
                            object[] paramVal1 = { BMEmployeeId, TourPlanMonth, TourPlanYear };

                            paramList = new List<SqlParameter>();
                            paramList = SqlHelper.Set_SQL_Parameters(paramName1, paramVal1);
                            DataSet ds_touPlan = SqlHelper.ExecuteDataset(connString, System.Data.CommandType.StoredProcedure, "TourPlan_Get_By_Month_And_EmployeeId_4_App", paramList.ToArray());
                            // An empty result becomes the "No Records Found." error, as in the
                            // other list operations.
                            if (ds_touPlan.Tables.Count > 0 && ds_touPlan.Tables[0].Rows.Count > 0)
                            {
                                foreach (DataRow rw in ds_touPlan.Tables[0].Rows)
                                {
                                    row = new Dictionary<string, object>();

                                    // Only four columns are copied and others returned by the
                                    // procedure are ignored. A result with none of them produces
                                    // empty JSON objects.
                                    foreach (DataColumn cl in ds_touPlan.Tables[0].Columns)
                                    {
                                        #region TourPlan Details

                                        if (cl.ColumnName == "TourPlanDate")
                                        {
                                            // TourPlanDate is converted straight from the column
                                            // value, without the string round trip used for order
                                            // dates, and written as dd/MM/yyyy; a null gives "".
                                            row.Add(cl.ColumnName, rw[cl] != DBNull.Value ? Convert.ToDateTime(rw[cl]).ToString("dd/MM/yyyy") : "");
                                        }
                                        else if (cl.ColumnName == "BPCount" || cl.ColumnName == "TourPlanName" || cl.ColumnName == "TourPlanId")
                                        {
                                            // These three are always emitted as strings, so a
                                            // numeric TourPlanId or BPCount such as 3 appears as
                                            // "3" in the JSON.
                                            row.Add(cl.ColumnName, (rw[cl] == DBNull.Value ? "" : Convert.ToString(rw[cl])));
                                        }

                                        #endregion TourPlan Details

                                    }
                                    request1.Add(row);
                                }

                                // This success object carries no TotalRecords and no StatusMsg,
                                // only responseData and Status.
                                var response_1 = new Dictionary<string, object>();
                                response_1.Add("responseData", request1);
                                response_1.Add("Status", "success");
                                responseMain_1.Add(response_1);

                                returnData = serializer.Serialize(responseMain_1);
                                returnData = returnData.Replace(@"\u0026", "&");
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
                row = new Dictionary<string, object>();
                row.Add("Status", "error");
                row.Add("StatusMsg", ex.Message.ToString());
                request1.Add(row);
                returnData = serializer.Serialize(request1);
            }
            // As in the other operations, this replacement runs on both outputs and turns every
            // remaining "u0026" into "&".
            return returnData.Replace("u0026", "&");
        }
    }
}
