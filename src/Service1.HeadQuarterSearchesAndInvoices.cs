/*
 * Exposes four service operations that take a JSON request string, flatten it into a DataTable
 * with Helper.convertJsonStringToDataSet, read its first row and authenticate the caller before
 * touching business data. Authentication looks up the employee with a stored procedure, splits the
 * returned scalar on '|' and passes both parts to Helper.Generate_N_Validate_Session; the request
 * goes on only when that result equals the SessionId the client sent. The operations list partners
 * or stockists for a headquarter, list pairs of territory breakups, store an invoice claim with an
 * optional image file, or build per-day attendance and visit statistics around today. Each failure
 * is thrown as an Exception and turned into a JSON error entry by the method's own catch block, so
 * failures reach the caller as a JSON string rather than as an exception.
 */
using System;
using System.Data.SqlClient;
using Newtonsoft.Json;
using System.Data;
using System.Web;
using System.Device.Location;
using System.Collections.Generic;
using System.Net.Mail;
using Newtonsoft.Json.Linq;
using System.Web.Script.Serialization;
using System.Security.Cryptography;
using System.IO;

namespace SynoLia
{
    public partial class Service1 : IService1
    {
        /// <summary>
        /// Returns, as JSON, the business partners an employee may plan a tour visit to, filtered
        /// by customer type, day of week and area. Customer type 2 is read from the stockist
        /// procedure and mapped onto the same field names used for other partners, so the client
        /// can treat both lists alike. Any other type goes to the headquarter search procedure.
        /// </summary>
        public string TourPlan_Search_BusinessPartner_By_Parent_HeadQuater(string requestData)
        {
            string resp = "";
            JavaScriptSerializer json_serializer = new JavaScriptSerializer();
            // Despite its name, this list carries the success envelope: one dictionary holding
            // responseData and Status, serialized as a one-element array.
            List<Dictionary<string, object>> objErrorResponse = new List<Dictionary<string, object>>();
            Dictionary<string, object> objResponse;
            // Collects one dictionary per output record. The catch block appends its error entry
            // to this same list, so records added before a failure are serialized together with
            // the error.
            List<Dictionary<string, object>> objOutMessageList = new List<Dictionary<string, object>>();
            DataSet ds = new DataSet();

            try
            {
                // parse string into dataset
                DataSet dsx = Helper.convertJsonStringToDataSet(requestData);
                // Only the first row of the request table is read. An input that yields no rows is
                // rejected, and the raw request text becomes the error message.
                if (dsx.Tables[0].Rows.Count > 0)
                {
                    // converts dataset to datatable
                    DataTable dt = dsx.Tables[0];

                    // check if json does not have parameter
                    if (!dt.Columns.Contains("EmployeeId"))
                    {
                        throw new Exception("EmployeeId Missing");
                    }
                    // DataTable column names match case-insensitively, so this SessionID check and
                    // the later read of SessionId refer to the same column. Each required key is
                    // checked before any value is read, so a missing key is reported by its own
                    // name rather than failing inside a row lookup.
                    if (!dt.Columns.Contains("SessionID"))
                    {
                        throw new Exception("SessionId Missing");
                    }
                    if (!dt.Columns.Contains("DeviceID"))
                    {
                        throw new Exception("DeviceID Missing");
                    }

                    if (!dt.Columns.Contains("CustomerTypeId"))
                    {
                        throw new Exception("CustomerTypeId Missing");
                    }

                    if (!dt.Columns.Contains("DayOfWeek"))
                    {
                        throw new Exception("DayOfWeek Missing");
                    }

                    if (!dt.Columns.Contains("AreaName"))
                    {
                        throw new Exception("AreaName Missing");
                    }

                    string EmployeeId = Convert.ToString(dt.Rows[0]["EmployeeId"]);
                    string SessionId = Convert.ToString(dt.Rows[0]["SessionId"]);
                    string AreaName = Convert.ToString(dt.Rows[0]["AreaName"]);

                    // An empty CustomerTypeId becomes 0, which leads to the headquarter search
                    // branch. Any other value must parse as a 16-bit integer or the conversion
                    // throws and the caller gets the format error message. For example, "2" gives
                    // 2 and selects the stockist branch.
                    int CustomerType = Convert.ToString(dt.Rows[0]["CustomerTypeId"]) == "" ? 0 : Convert.ToInt16(dt.Rows[0]["CustomerTypeId"]);
                    string BestDaytoVisit = Convert.ToString(dt.Rows[0]["DayOfWeek"]);

                    //check if EmployeeId is correct in DB

                    string[] parametersName = new string[] { "@EmployeeId" };
                    object[] parametersValue = new object[] { EmployeeId };

                    List<SqlParameter> sqlprm = new List<SqlParameter>();
                    sqlprm = SqlHelper.Set_SQL_Parameters(parametersName, parametersValue);
                    // The scalar is expected to be two values joined by '|', and both halves feed
                    // the session generator below. A null result means no matching employee and
                    // ends in the invalid SessionId or EmployeeId error.
                    object objEmpId = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", sqlprm.ToArray());

                    //now check if sessionId is correct
                    if (objEmpId != null)
                    {
                        string[] aData = Convert.ToString(objEmpId).Split('|');
                        // The session value is regenerated on the server and compared with the
                        // client's value as an exact, case-sensitive string. A scalar without a
                        // '|' makes aData[1] throw, which also surfaces as an error entry.
                        string SessionIdData = Helper.Generate_N_Validate_Session(aData[0], aData[1]);

                        if (SessionIdData == SessionId)
                        {
                            string[] parametersName2 = new string[]
                                                    { "@EmployeeId","@CustomerType","@BestDaytoVisit","@AreaName"};

                            // EmployeeId is converted to Int64 here, so a non-numeric id that got
                            // through the lookup above fails at this point.
                            object[] parametersValue2 = new object[]
                                                    {Convert.ToInt64(EmployeeId),CustomerType,BestDaytoVisit,AreaName};

                                sqlprm = new List<SqlParameter>();
                                sqlprm = SqlHelper.Set_SQL_Parameters(parametersName2, parametersValue2);
                                ds = new DataSet();
                               
                                // The stockist procedure is called with positional values rather
                                // than the named parameters built above, passing 0 and the
                                // employee id. The day and area filters are not sent in this
                                // branch.
                                if(CustomerType==2)
                                    {
                                        ds = SqlHelper.ExecuteDataset(connString, "StockistMaster_Get_4_App_By_Parent", new object[] { 0,Convert.ToInt64(EmployeeId)});
                                    }
                                else
                                    {
                                        ds = SqlHelper.ExecuteDataset(connString, CommandType.StoredProcedure, "TourPlan_Search_BusinessPartner_By_Parent_HeadQuater", sqlprm.ToArray());   
                                    }
                                // An empty result in either branch is reported as the error "No
                                // Records Found." rather than as an empty success list.
                                if ((ds.Tables.Count > 0) && (ds.Tables[0].Rows.Count > 0))
                                {
                                    if(CustomerType==2)
                                        {
                                            foreach (DataRow row in ds.Tables[0].Rows)
                                            {
                                                objResponse = new Dictionary<string, object>();
                                                // Stockist columns are renamed to the partner field
                                                // names: StockistId becomes BusinessPartnerId,
                                                // StockistName becomes FirstName and StockistCode
                                                // becomes BusinessName. LastName is empty and
                                                // CustomerTypeId is fixed to the string "2".
                                                objResponse.Add("BusinessPartnerId", row["StockistId"]);
                                                objResponse.Add("FirstName", row["StockistName"]);
                                                objResponse.Add("LastName", "");
                                                objResponse.Add("CustomerTypeId", "2");
                                                objResponse.Add("BusinessName", row["StockistCode"]);
                                                // A null area falls back to the stockist's state
                                                // name, so AreaName carries the state whenever the
                                                // area itself is missing.
                                                objResponse.Add("AreaName", row["AreaName"] == DBNull.Value ? row["StateName"] : row["AreaName"]);
                                                objOutMessageList.Add(objResponse);
                                            }
                                        }
                                    else
                                        {
                                            foreach (DataRow row in ds.Tables[0].Rows)
                                            {
                                                objResponse = new Dictionary<string, object>();
                                                // Only the listed column names are copied, in the
                                                // order the result set returns them. Every other
                                                // column, including StateName, is left out of the
                                                // output; StateName is used only as the fallback for
                                                // a null AreaName.
                                                foreach (DataColumn column in ds.Tables[0].Columns)
                                                {
                                                    if (Convert.ToString(column.ColumnName) == "BusinessPartnerId") { objResponse.Add(column.ColumnName, row[column]); }
                                                    else if (Convert.ToString(column.ColumnName) == "Code") { objResponse.Add(column.ColumnName, row[column]); }
                                                    else if (Convert.ToString(column.ColumnName) == "FirstName") { objResponse.Add(column.ColumnName, row[column]); }
                                                    else if (Convert.ToString(column.ColumnName) == "LastName") { objResponse.Add(column.ColumnName, row[column]); }
                                                    else if (Convert.ToString(column.ColumnName) == "BusinessName") { objResponse.Add(column.ColumnName, row[column]); }
                                                    else if (Convert.ToString(column.ColumnName) == "BestDaytoVisit") { objResponse.Add(column.ColumnName, row[column]); }
                                                    else if (Convert.ToString(column.ColumnName) == "IsApproved") { objResponse.Add(column.ColumnName, row[column]); }
                                                    else if (Convert.ToString(column.ColumnName) == "AreaName") { objResponse.Add(column.ColumnName, row[column] == DBNull.Value ? row["StateName"] : row[column]); }
                                                    else if (Convert.ToString(column.ColumnName) == "CustomerTypeId") { objResponse.Add(column.ColumnName, row[column]); }
                                                }
                                                objOutMessageList.Add(objResponse);
                                            }
                                        }     
                                    
                                    objResponse = new Dictionary<string, object>();
                                    objResponse.Add("responseData", objOutMessageList);
                                    objResponse.Add("Status", "success");
                                    objErrorResponse.Add(objResponse);
                                    resp = json_serializer.Serialize(objErrorResponse);
                                    resp = resp.Replace("\\u0026", "&");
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
                    // The raw request becomes the error message, so it is echoed back in
                    // StatusMsg.
                    throw new Exception(requestData);
                }

            }
            catch (Exception ex)
            {
                // The error entry is appended to objOutMessageList and that list is serialized
                // directly. Errors therefore come back as an array of Status/StatusMsg objects
                // without the responseData wrapper.
                objResponse = new Dictionary<string, object>();
                objResponse.Add("Status", "error");
                objResponse.Add("StatusMsg", ex.Message.ToString());
                objOutMessageList.Add(objResponse);
                resp = json_serializer.Serialize(objOutMessageList);
            }
            //to change &
            return resp.Replace(@"u0026", "&");
        }

        /// <summary>
        /// Returns, for offline use, the ordered pairs of territory breakups under the employee's
        /// parent headquarter that the route filter does not reject. Each pair is shown as
        /// "NameA↔NameB", with its ids joined as "IdA|IdB".
        /// </summary>
        public string Get_Offline_TerritoryBreakUp_Type_Fare_By_Parent_HeadQuater(string requestData)
        {
            string resp = "";
            JavaScriptSerializer json_serializer = new JavaScriptSerializer();
            List<Dictionary<string, object>> objErrorResponse = new List<Dictionary<string, object>>();
            Dictionary<string, object> objResponse;
            List<Dictionary<string, object>> objOutMessageList = new List<Dictionary<string, object>>();
            DataSet ds = new DataSet();

            try
            {
                // parse string into dataset
                DataSet dsx = Helper.convertJsonStringToDataSet(requestData);
                if (dsx.Tables[0].Rows.Count > 0)
                {
                    // converts dataset to datatable
                    DataTable dt = dsx.Tables[0];

                    // check if json does not have parameter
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
                    // TerritoryBreakupId is the only key beyond the common three. It must parse as
                    // Int64 further down; an empty value throws there and is reported through the
                    // catch block.
                    if (!dt.Columns.Contains("TerritoryBreakupId"))
                    {
                        throw new Exception("TerritoryBreakupId Missing");
                    }
                    string EmployeeId = Convert.ToString(dt.Rows[0]["EmployeeId"]);
                    string SessionId = Convert.ToString(dt.Rows[0]["SessionId"]);
                    string TerritoryBreakupId = Convert.ToString(dt.Rows[0]["TerritoryBreakupId"]);

                    //check if EmployeeId is correct in DB

                    string[] parametersName = new string[] { "@EmployeeId" };
                    object[] parametersValue = new object[] { EmployeeId };

                    List<SqlParameter> sqlprm = new List<SqlParameter>();
                    sqlprm = SqlHelper.Set_SQL_Parameters(parametersName, parametersValue);
                    object objEmpId = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", sqlprm.ToArray());

                    //now check if sessionId is correct
                    if (objEmpId != null)
                    {
                        string[] aData = Convert.ToString(objEmpId).Split('|');
                        string SessionIdData = Helper.Generate_N_Validate_Session(aData[0], aData[1]);
                        // Same session comparison as in the partner search. Both failure branches
                        // here give the same message.
                        if (SessionIdData == SessionId)
                        {
                            string[] parametersName2 = new string[]
                                                          {"@TerritoryBreakupId","@EmployeeId"};

                            object[] parametersValue2 = new object[]
                                                          {Convert.ToInt64(TerritoryBreakupId),
                                                           Convert.ToInt64(EmployeeId)};


                                sqlprm = new List<SqlParameter>();
                                sqlprm = SqlHelper.Set_SQL_Parameters(parametersName2, parametersValue2);
                                ds = new DataSet();
                                ds = SqlHelper.ExecuteDataset(connString, CommandType.StoredProcedure, "TerritoryBreakup_Get_By_Parent_HQ", sqlprm.ToArray());
                                if ((ds.Tables.Count > 0) && (ds.Tables[0].Rows.Count > 0))
                                {
                                    // The nested loops build the full cross product of the result
                                    // rows, including each row paired with itself and both orders
                                    // of every pair. With 3 rows that gives 9 candidates, and only
                                    // those for which doesTerritoryBreakUpRouteExists_4_Filter
                                    // returns false are kept. The filter runs once per candidate,
                                    // so the number of calls grows with the square of the row
                                    // count.
                                    foreach (DataRow row1 in ds.Tables[0].Rows)
                                    {
                                        foreach (DataRow row2 in ds.Tables[0].Rows)
                                        {
                                            objResponse = new Dictionary<string, object>();
                                            if (!doesTerritoryBreakUpRouteExists_4_Filter(Convert.ToInt64(EmployeeId), Convert.ToInt64(row1["TerritoryBreakupId"]), Convert.ToInt64(row2["TerritoryBreakupId"])))
                                            {
                                                // For rows with ids 5 and 7 named North and South,
                                                // this adds TerritoryBreakupName "North↔South" and
                                                // TerritoryBreakupId "5|7". The reverse pair adds
                                                // "South↔North" and "7|5" as a separate entry.
                                                objResponse.Add("TerritoryBreakupName", row1["TerritoryBreakupName"].ToString() + "↔" + row2["TerritoryBreakupName"].ToString());
                                                objResponse.Add("TerritoryBreakupId", row1["TerritoryBreakupId"].ToString() + "|" + row2["TerritoryBreakupId"].ToString());
                                                objOutMessageList.Add(objResponse);
                                            }
                                        }
                                    }
                                    // There are two empty cases. If the procedure returns no rows,
                                    // "No Records Found." is thrown and handled by the catch
                                    // block. If rows came back but every pair was filtered out,
                                    // the "No Recored Found." entry is built here instead, without
                                    // passing through the catch block.
                                    if (objOutMessageList.Count > 0)
                                    {
                                        objResponse = new Dictionary<string, object>();
                                        objResponse.Add("responseData", objOutMessageList);
                                        objResponse.Add("Status", "success");
                                        objErrorResponse.Add(objResponse);
                                        resp = json_serializer.Serialize(objErrorResponse);
                                        // Besides &, the serializer's escapes for < and > are also
                                        // turned back into literal characters.
                                        resp = resp.Replace("\\u0026", "&").Replace("\\u003c", "<").Replace("\\u003e", ">");
                                    }
                                    else
                                    {
                                        objResponse = new Dictionary<string, object>();
                                        objResponse.Add("Status", "error");
                                        objResponse.Add("StatusMsg", "No Recored Found.");
                                        objErrorResponse.Add(objResponse);
                                        resp = json_serializer.Serialize(objErrorResponse);
                                        resp = resp.Replace("\\u0026", "&").Replace("\\u003c", "<").Replace("\\u003e", ">"); ;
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
                objResponse = new Dictionary<string, object>();
                objResponse.Add("Status", "error");
                objResponse.Add("StatusMsg", ex.Message.ToString());
                objOutMessageList.Add(objResponse);
                resp = json_serializer.Serialize(objOutMessageList);
            }
            //to change &
            return resp.Replace(@"u0026", "&");
        }

        /// <summary>
        /// Records an invoice claim against an order. It can decode a base64 image and write it to
        /// the invoiceImages folder under the application's physical path. It then saves the
        /// invoice number, both values, the image file name and a claim timestamp through the
        /// Order_InvoiceNo_Save procedure. InvoiceImage must be present as a key but may be blank;
        /// in that case no file is written and an empty file name is saved.
        /// </summary>
        public string Order_InvoiceNo_Save(string requestData)
        {
            string resp = "";
            JavaScriptSerializer json_serializer = new JavaScriptSerializer();
            List<Dictionary<string, object>> objErrorResponse = new List<Dictionary<string, object>>();
            Dictionary<string, object> objResponse;
            List<Dictionary<string, object>> objOutMessageList = new List<Dictionary<string, object>>();

            try
            {
                // parse string into dataset
                DataSet dsx = Helper.convertJsonStringToDataSet(requestData);
                if (dsx.Tables[0].Rows.Count > 0)
                {
                    // converts dataset to datatable
                    DataTable dt = dsx.Tables[0];

                    // check if json does not have parameter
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

                    // All five invoice keys must be present. Among them, only OrderId has to be
                    // numeric; the two values are passed to the procedure as strings without
                    // conversion here.
                    if (!dt.Columns.Contains("OrderId"))
                    {
                        throw new Exception("OrderId Missing");
                    }
                    if (!dt.Columns.Contains("InvoiceNo"))
                    {
                        throw new Exception("InvoiceNo Missing");
                    }
                    if (!dt.Columns.Contains("InvoiceValue"))
                    {
                        throw new Exception("InvoiceValue Missing");
                    }
                    if (!dt.Columns.Contains("NorlavelInvoiceValue"))
                    {
                        throw new Exception("NorlavelInvoiceValue Missing");
                    }
                    if (!dt.Columns.Contains("InvoiceImage"))
                    {
                        throw new Exception("InvoiceImage Missing");
                    }

                    string EmployeeId = Convert.ToString(dt.Rows[0]["EmployeeId"]);
                    string SessionId = Convert.ToString(dt.Rows[0]["SessionId"]);
                    string OrderId = Convert.ToString(dt.Rows[0]["OrderId"]);
                    string InvoiceNo = Convert.ToString(dt.Rows[0]["InvoiceNo"]);
                    string InvoiceValue = Convert.ToString(dt.Rows[0]["InvoiceValue"]);
                    string NorlavelInvoiceValue = Convert.ToString(dt.Rows[0]["NorlavelInvoiceValue"]);
                    string InvoiceImage = Convert.ToString(dt.Rows[0]["InvoiceImage"]);


                    //check if EmployeeId is correct in DB

                    string[] parametersName = new string[] { "@EmployeeId" };
                    object[] parametersValue = new object[] { EmployeeId };

                    List<SqlParameter> sqlprm = new List<SqlParameter>();
                    sqlprm = SqlHelper.Set_SQL_Parameters(parametersName, parametersValue);
                    object objEmpId = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", sqlprm.ToArray());

                    //now check if sessionId is correct
                    if (objEmpId != null)
                    {
                        string[] aData = Convert.ToString(objEmpId).Split('|');
                        string SessionIdData = Helper.Generate_N_Validate_Session(aData[0], aData[1]);

                        if (SessionIdData == SessionId)
                        {

                            string filename = "";
                            byte[] byteDe;
                            // Image text made only of whitespace counts as no image. Invalid
                            // base64 makes Convert.FromBase64String throw, and then the claim is
                            // not saved.
                            if (InvoiceImage.Trim().Length > 0)
                            {
                                byteDe = Convert.FromBase64String(InvoiceImage);
                                // Converting OrderId here throws for a non-numeric id before the
                                // file name is built and before any file is written.
                                Convert.ToInt64(OrderId);
                                // The file name depends only on the order and the employee. For
                                // example, order 120 by employee 45 gives 120_45.jpg, so a second
                                // claim for the same order by the same employee overwrites the
                                // earlier image. The .jpg extension is fixed whatever the decoded
                                // bytes contain.
                                filename = OrderId + "_" + EmployeeId.ToString() + ".jpg";
                                // The invoiceImages folder must already exist under the
                                // application root, because File.WriteAllBytes does not create
                                // directories and throws when the folder is missing.
                                System.IO.File.WriteAllBytes(System.IO.Path.Combine(System.Web.Hosting.HostingEnvironment.ApplicationPhysicalPath, "invoiceImages", filename), byteDe);
                            }
                            // The claim time comes from Helper.getIndianTime rather than directly
                            // from the server clock, and it is saved as @InvoiceClaimDateTime.
                            DateTime indianDteTime = Helper.getIndianTime();
                         
                            string[] parametersName2 = new string[]
                                                    { "@OrderId","@InvoiceNo","@InvoiceValue","@NorlavelInvoiceValue","@InvoiceImage","@InvoiceClaimDateTime"};

                            object[] parametersValue2 = new object[]
                                                    {Convert.ToInt64(OrderId),
                                                     InvoiceNo,InvoiceValue
                                                     ,NorlavelInvoiceValue,filename,indianDteTime};
                            sqlprm = new List<SqlParameter>();
                            sqlprm = SqlHelper.Set_SQL_Parameters(parametersName2, parametersValue2);
                            // The image is written before this call, so a failure in the procedure
                            // leaves the file on disk without a saved claim.
                            SqlHelper.ExecuteNonQuery(connString, CommandType.StoredProcedure, "Order_InvoiceNo_Save", sqlprm.ToArray());

                            objResponse = new Dictionary<string, object>();
                            objResponse.Add("StatusMsg", "Invoice No successfully Claimed");
                            objResponse.Add("Status", "success");
                            objErrorResponse.Add(objResponse);
                            resp = json_serializer.Serialize(objErrorResponse);
                            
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
                objResponse = new Dictionary<string, object>();
                objResponse.Add("Status", "error");
                objResponse.Add("StatusMsg", ex.Message.ToString());
                objOutMessageList.Add(objResponse);
                resp = json_serializer.Serialize(objOutMessageList);
            }
            //to change &
            return resp.Replace(@"u0026", "&");
                    }

        /// <summary>
        /// Builds a per-day attendance and visit summary for five calendar days, from two days
        /// before today to two days after. Each day is classified in a fixed order: a Sunday gives
        /// WO, a state holiday gives H, an approved leave gives L, and only for any other day are
        /// visit statistics and attendance queried from the database.
        /// </summary>
        public string Get_10_Days_TourVisit_Statistics(string requestData)
        {
            string resp = "";
            JavaScriptSerializer json_serializer = new JavaScriptSerializer();
            List<Dictionary<string, object>> objErrorResponse = new List<Dictionary<string, object>>();
            Dictionary<string, object> objResponse;
            List<Dictionary<string, object>> objOutMessageList = new List<Dictionary<string, object>>();
            DataSet ds = new DataSet();
            // Holds one entry per single leave day, expanded from the employee's leave records, so
            // each calendar day can be matched by plain equality.
            cleLeaveRequest objleaveRequest = new cleLeaveRequest();
            objleaveRequest.objLeaveRequestList = new List<leaveRequest>();
            try
            {
                // parse string into dataset
                DataSet dsx = Helper.convertJsonStringToDataSet(requestData);
                if (dsx.Tables[0].Rows.Count > 0)
                {
                    // converts dataset to datatable
                    DataTable dt = dsx.Tables[0];

                    // check if json does not have parameter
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
                   
                    // Only EmployeeId and SessionId are read. The request carries no date range,
                    // and the window is always taken around the server's current date.
                    string EmployeeId = Convert.ToString(dt.Rows[0]["EmployeeId"]);
                    string SessionId = Convert.ToString(dt.Rows[0]["SessionId"]);
                   
                    //check if EmployeeId is correct in DB

                    string[] parametersName = new string[] { "@EmployeeId" };
                    object[] parametersValue = new object[] { EmployeeId };

                    List<SqlParameter> sqlprm = new List<SqlParameter>();
                    sqlprm = SqlHelper.Set_SQL_Parameters(parametersName, parametersValue);
                    object objEmpId = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", sqlprm.ToArray());

                    //now check if sessionId is correct
                    if (objEmpId != null)
                    {
                        string[] aData = Convert.ToString(objEmpId).Split('|');
                        string SessionIdData = Helper.Generate_N_Validate_Session(aData[0], aData[1]);

                        if (SessionIdData == SessionId)
                        {
                            List<DateTime> lstDateTime = new List<DateTime>();

                            // The procedure is called with a positional employee id, and its first
                            // table is read directly.
                            DataSet ds2 = SqlHelper.ExecuteDataset(connString, "EmployeeLeave_Details_Get_By_EmployeeId",Convert.ToInt64(EmployeeId));

                            if(ds2.Tables[0].Rows.Count>0)
                            {
                              foreach(DataRow row in ds2.Tables[0].Rows)
                                {
                                    // StartDate is read as day-month-year text separated by '-':
                                    // part 2 is the year, part 1 the month and part 0 the day.
                                    // Text in any other layout is read into the wrong fields or
                                    // makes the conversions or the DateTime constructor throw.
                                    string[] s_date = row["StartDate"].ToString().Split('-');
                                    DateTime d_date = new DateTime(Convert.ToInt16(s_date[2]),Convert.ToInt16(s_date[1]),Convert.ToInt16(s_date[0]));
                                    // A record with LeaveCount 3 adds its start day and the next
                                    // two days, each tagged with the record's LeaveStatus. A count
                                    // of 0 adds nothing.
                                    for (int i = 0; i < Convert.ToInt32(row["LeaveCount"]); i++)
                                        {
                                            objleaveRequest.objLeaveRequestList.Add(new leaveRequest { leaveDate = d_date.AddDays(i), leaveStatus = Convert.ToString(row["LeaveStatus"]) });
                                        }
                                }
                            }


                                // The loops below fill lstDateTime with today-2, today-1, today,
                                // today+1 and today+2, five midnight dates in order. todayDate is
                                // advanced inside the second loop and ends as today+2.
                                DateTime currentDate = DateTime.Today.AddDays(-2);
                                DateTime todayDate = DateTime.Today;
                                DateTime toDateTime = DateTime.Today.AddDays(2);

                                // i2 numbers the dates from 1 to 5. It is incremented once per
                                // date whether or not a row was added for that date, so RowNumber
                                // identifies the day rather than the position in the output.
                                int i2 = 1;
                                while (currentDate < todayDate)
                                {
                                    lstDateTime.Add(currentDate);
                                    currentDate =  currentDate.AddDays(1);
                                }
                                lstDateTime.Add(todayDate);
                                while (todayDate < toDateTime)
                                {
                                    todayDate = todayDate.AddDays(1);
                                    lstDateTime.Add(todayDate);
                                }

                                foreach (DateTime sDate in lstDateTime)
                                {
                                    int sDay = sDate.Day;
                                    int sMonth = sDate.Month;
                                    int sYear = sDate.Year;

                                // The "ddd" format gives the current culture's abbreviated day
                                // name, so this test recognises Sunday only under a culture that
                                // abbreviates it as Sun. Sundays skip every database query.
                                if (sDate.ToString("ddd") == "Sun")
                                {
                                    objResponse = new Dictionary<string, object>();
                                    objResponse.Add("RowNumber", i2.ToString());
                                    objResponse.Add("TotalBP", "0");
                                    objResponse.Add("VisitBP", "0");
                                    objResponse.Add("sDay", sDay.ToString());
                                    objResponse.Add("sMonth", sMonth.ToString());
                                    objResponse.Add("sYear", sYear.ToString());
                                    objResponse.Add("EmployeeId", EmployeeId);
                                    objResponse.Add("Attendance", "WO");
                                    objResponse.Add("OrderCnt", "0");
                                    objResponse.Add("OrderValue", "0");
                                    objOutMessageList.Add(objResponse);
                                }
                                else
                                {
                                    bool isLeaveDate = false;

                                    if (objleaveRequest.objLeaveRequestList.Count > 0)
                                    {
                                        foreach (leaveRequest objleaveRequest1 in objleaveRequest.objLeaveRequestList)
                                        {

                                            // Both sides are midnight values, because d_date is
                                            // built from date parts and the list dates come from
                                            // DateTime.Today, so equality matches whole days.
                                            // Leave days whose status is anything other than
                                            // Approved are ignored.
                                            if (objleaveRequest1.leaveDate == sDate && objleaveRequest1.leaveStatus == "Approved")
                                            {
                                                isLeaveDate = true;
                                                break;
                                            }
                                        }
                                    }


                                    

                                    // The holiday lookup is checked before the leave flag, so a
                                    // holiday that is also an approved leave day is reported as H.
                                    // A null scalar converts to 0 and DBNull is excluded
                                    // explicitly, so both mean no holiday.
                                    object df = SqlHelper.ExecuteScalar(connString, "Get_Holiday_Details_StateWise_By_EmployeeID_Date_Wise", new object[] { Convert.ToInt64(EmployeeId), sDay, sMonth, sYear });
                                    if (df != DBNull.Value && (Convert.ToInt32(df) > 0))
                                    {
                                        objResponse = new Dictionary<string, object>();
                                        objResponse.Add("RowNumber", i2.ToString());
                                        objResponse.Add("TotalBP", "0");
                                        objResponse.Add("VisitBP", "0");
                                        objResponse.Add("sDay", sDay.ToString());
                                        objResponse.Add("sMonth", sMonth.ToString());
                                        objResponse.Add("sYear", sYear.ToString());
                                        objResponse.Add("EmployeeId", EmployeeId);
                                        objResponse.Add("Attendance", "H");
                                        objResponse.Add("OrderCnt", "0");
                                        objResponse.Add("OrderValue", "0");
                                        objOutMessageList.Add(objResponse);
                                    }
                                    else if(isLeaveDate)
                                    {
                                        objResponse = new Dictionary<string, object>();
                                        objResponse.Add("RowNumber", i2.ToString());
                                        objResponse.Add("TotalBP", "0");
                                        objResponse.Add("VisitBP", "0");
                                        objResponse.Add("sDay", sDay.ToString());
                                        objResponse.Add("sMonth", sMonth.ToString());
                                        objResponse.Add("sYear", sYear.ToString());
                                        objResponse.Add("EmployeeId", EmployeeId);
                                        objResponse.Add("Attendance", "L");
                                        objResponse.Add("OrderCnt", "0");
                                        objResponse.Add("OrderValue", "0");
                                        objOutMessageList.Add(objResponse);
                                    }
                                    else
                                    {
                                        string[] parametersName2 = new string[]
                                                  { "@EmployeeId","@Day","@Month","@Year"};

                                        object[] parametersValue2 = new object[]
                                                          {Convert.ToInt64(EmployeeId),
                                                           sDay,sMonth,sYear};

                                        sqlprm = new List<SqlParameter>();
                                        sqlprm = SqlHelper.Set_SQL_Parameters(parametersName2, parametersValue2);
                                        // Only days that are not Sundays, holidays or approved
                                        // leave reach this query, with one call per date and named
                                        // parameters for employee, day, month and year.
                                        DataSet ds3 = SqlHelper.ExecuteDataset(connString, CommandType.StoredProcedure, "Employee_Tour_Visit_Statistics_DateWise", sqlprm.ToArray());

                                        // A date for which the procedure returns no rows adds no
                                        // entry, so the output can hold fewer than five days.
                                        // Several rows for one date all share that date's
                                        // RowNumber.
                                        if ((ds3.Tables.Count > 0) && (ds3.Tables[0].Rows.Count > 0))
                                        {
                                            foreach (DataRow row in ds3.Tables[0].Rows)
                                            {
                                                objResponse = new Dictionary<string, object>();
                                                objResponse.Add("RowNumber", i2.ToString());
                                                objResponse.Add("TotalBP", row["TotalBP"].ToString());
                                                objResponse.Add("VisitBP", row["VisitBP"].ToString());
                                                objResponse.Add("sDay", sDay.ToString());
                                                objResponse.Add("sMonth", sMonth.ToString());
                                                objResponse.Add("sYear", sYear.ToString());
                                                objResponse.Add("EmployeeId", EmployeeId);
                                                object objAttendance = null;
                                                // Attendance is fetched with a separate positional
                                                // call for each statistics row, passing the day
                                                // parts and the employee id as a string.
                                                objAttendance = SqlHelper.ExecuteScalar(connString, "BM_Reports_Attendance_Statistics", new object[] { sDay, sMonth, sYear, EmployeeId });
                                                // Null, DBNull or 0 give A, and any other number
                                                // gives P; a non-numeric value makes Convert.ToInt16
                                                // throw. AttendanceLIVE repeats the same value.
                                                objResponse.Add("Attendance", Convert.ToString((objAttendance == DBNull.Value || objAttendance == null) ? "A" : (Convert.ToInt16(objAttendance.ToString()) == 0 ? "A" : "P")));
                                                objResponse.Add("AttendanceLIVE", Convert.ToString((objAttendance == DBNull.Value || objAttendance == null) ? "A" : (Convert.ToInt16(objAttendance.ToString()) == 0 ? "A" : "P")));
                                                // Empty or null order figures are sent as "0", so
                                                // each statistics entry has text in OrderCnt and
                                                // OrderValue.
                                                objResponse.Add("OrderCnt", String.IsNullOrEmpty(Convert.ToString(row["OrderCnt"]))? "0": Convert.ToString(row["OrderCnt"]));
                                                objResponse.Add("OrderValue", String.IsNullOrEmpty(Convert.ToString(row["OrderValue"])) ? "0" : Convert.ToString(row["OrderValue"]));
                                                objOutMessageList.Add(objResponse);
                                            }
                                        }
                                    }
                                }
                                i2 = i2 + 1;
                            }
                                // An empty list here means no date produced an entry, which is
                                // reported as an error entry in the same array shape as the catch
                                // path.
                                if (objOutMessageList.Count > 0)
                                {
                                    objResponse = new Dictionary<string, object>();
                                    objResponse.Add("responseData", objOutMessageList);
                                    objResponse.Add("Status", "success");
                                    objErrorResponse.Add(objResponse);
                                    resp = json_serializer.Serialize(objErrorResponse);
                                    resp = resp.Replace("\\u0026", "&").Replace("\\u003c", "<").Replace("\\u003e", ">");
                                }
                                else
                                {
                                    objResponse = new Dictionary<string, object>();
                                    objResponse.Add("Status", "error");
                                    objResponse.Add("StatusMsg", "No Recored Found.");
                                    objErrorResponse.Add(objResponse);
                                    resp = json_serializer.Serialize(objErrorResponse);
                                    resp = resp.Replace("\\u0026", "&").Replace("\\u003c", "<").Replace("\\u003e", ">");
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
                // A failure on any day discards the success envelope. Days already added are
                // serialized ahead of the error entry, because the catch block appends to the same
                // list.
                objResponse = new Dictionary<string, object>();
                objResponse.Add("Status", "error");
                objResponse.Add("StatusMsg", ex.Message.ToString());
                objOutMessageList.Add(objResponse);
                resp = json_serializer.Serialize(objOutMessageList);
            }
            //to change &
            return resp.Replace(@"u0026", "&");
        }
    }
}
