/*
 * Serves tour-plan requests from a mobile client: each public method parses a JSON request string
 * into a DataSet with Helper.convertJsonStringToDataSet and reads only the first row of the first
 * table. Before it touches tour-plan data, each method authenticates the caller the same way. The
 * stored procedure Login_Get_By_EmployeeId_4_App_Authentication returns a pipe-separated value,
 * and its first two parts go to Helper.Generate_N_Validate_Session; the request proceeds only if
 * that result equals the SessionId sent in. The methods then list an employee's plans for a month,
 * read one plan with its detail rows, delete a plan, read plans for a date, or record a deviation
 * visit, all through SqlHelper calls on connString. Each method returns a JSON array built with
 * JavaScriptSerializer, with Status set to "success" or "error". Any exception inside the try
 * block becomes the StatusMsg of an error object.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Web.Script.Serialization;
using System.Reflection;

namespace SynoLia
{
    public partial class Service1 : IService1
    {
        /// <summary>
        /// Lists an employee's tour plans for one month and year, after session validation. The
        /// success body is [{"responseData":[...],"Status":"success"}], and each entry holds only a
        /// fixed set of columns from the stored procedure result.
        /// </summary>
        public string TourPlan_Get_List_By_EmployeeId(string requestData)
        {
            string result = "";
            JavaScriptSerializer js = new JavaScriptSerializer();
            List<Dictionary<string, object>> rows1 = new List<Dictionary<string, object>>();
            Dictionary<string, object> row;
            List<Dictionary<string, object>> rows = new List<Dictionary<string, object>>();
            try
            {
                Dictionary<string, object> row1;
                // Only Tables[0] and its row 0 are read. If the converter yields no tables, the
                // Tables[0] access throws and the catch reports that exception's message.
                DataSet ds = Helper.convertJsonStringToDataSet(requestData);
                if (ds.Tables[0].Rows.Count > 0)
                {
                    DataTable dt = ds.Tables[0];
                    // The checks run in this order, so a request missing several columns reports
                    // only the first missing one. DataColumnCollection.Contains falls back to a
                    // case-insensitive match, so "SessionID" here also accepts a column named
                    // "SessionId".
                    if (!dt.Columns.Contains("EmployeeId"))
                    {
                        throw new Exception("EmployeeId Missing");
                    }
                    if (!dt.Columns.Contains("SessionID"))
                    {
                        throw new Exception("SessionId Missing");
                    }
                    // DeviceID only has to be present as a column; this method never reads its
                    // value.
                    if (!dt.Columns.Contains("DeviceID"))
                    {
                        throw new Exception("DeviceID Missing");
                    }
                    if (!dt.Columns.Contains("iMonth"))
                    {
                        throw new Exception("iMonth Missing");
                    }
                    if (!dt.Columns.Contains("iYear"))
                    {
                        throw new Exception("iYear Missing");
                    }
                    String EmployeeId = Convert.ToString(dt.Rows[0]["EmployeeId"]);
                    // The indexer finds the column checked above as "SessionID" because DataTable
                    // column lookups fall back to a case-insensitive match when there is no exact
                    // one.
                    string SessionId = Convert.ToString(dt.Rows[0]["SessionId"]);
                    // Convert.ToInt16 throws on non-numeric text or on values outside
                    // -32768..32767, which ends in the error response. The month and year are not
                    // range-checked here and go to the procedure as sent.
                    int iMonth = Convert.ToInt16(dt.Rows[0]["iMonth"]);
                    int iYear = Convert.ToInt16(dt.Rows[0]["iYear"]);
                    // A null scalar, which ADO.NET returns when the procedure yields no rows,
                    // leads to the "Invalid SessionId or EmployeeId." branch below.
                    object obj = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure,
                                                  "Login_Get_By_EmployeeId_4_App_Authentication",
                                                  SqlHelper.Set_SQL_Parameters(new string[] { "@EmployeeId" }, new object[] { EmployeeId }).ToArray()
                                                  );
                    if (obj != null)
                    {
                        // At least two pipe-separated parts are needed: a value "a|b" gives
                        // temp[0]="a" and temp[1]="b". A value without '|' makes temp[1] throw,
                        // and the catch reports that exception.
                        string[] temp = Convert.ToString(obj).Split('|');
                        // The string == comparison is ordinal and case-sensitive, so the client
                        // must send the session value exactly as
                        // Helper.Generate_N_Validate_Session produces it.
                        if (Helper.Generate_N_Validate_Session(temp[0], temp[1]) == SessionId)
                        {
                            DataSet ds1 = SqlHelper.ExecuteDataset(connString, CommandType.StoredProcedure,
                                                  "TourPlan_Get_By_EmployeeId_4_App",
                                                  SqlHelper.Set_SQL_Parameters(new string[] { "@EmployeeId", "@iMonth", "@iYear" }, new object[] { EmployeeId, iMonth, iYear }).ToArray()
                                                  );

                            // An empty result is reported as an error ("No Records Found."), not
                            // as a success with an empty list.
                            if (ds1.Tables.Count > 0 && ds1.Tables[0].Rows.Count > 0)
                            {
                                foreach (DataRow dr1 in ds1.Tables[0].Rows)
                                {
                                    row = new Dictionary<string, object>();
                                    // The loop works as a whitelist. Result columns not named
                                    // below are dropped, and the keys appear in the order the
                                    // procedure returns the columns.
                                    foreach (DataColumn dc in ds1.Tables[0].Columns)
                                    {
                                        if (Convert.ToString(dc.ColumnName) == "TourPlanId")
                                        {
                                            row.Add(dc.ColumnName, dr1[dc]);
                                        }
                                        else if (Convert.ToString(dc.ColumnName) == "TourPlanName")
                                        {
                                            row.Add(dc.ColumnName, dr1[dc]);
                                        }
                                        else if (Convert.ToString(dc.ColumnName) == "PreferredDay")
                                        {
                                            row.Add(dc.ColumnName, dr1[dc]);
                                        }
                                        else if (Convert.ToString(dc.ColumnName) == "TourPlanDate")
                                        {
                                            // A DBNull TourPlanDate makes Convert.ToDateTime
                                            // throw, and the whole call returns the error
                                            // response. In a custom format, "/" is the current
                                            // culture's date separator, so the output uses slashes
                                            // only where the culture's separator is '/'.
                                            DateTime TourPlanDate = Convert.ToDateTime(dr1[dc]);
                                            row.Add(dc.ColumnName, TourPlanDate.ToString("dd/MM/yyyy"));
                                        }
                                        else if (Convert.ToString(dc.ColumnName) == "BPCount")
                                        {
                                            // The BPCount column is sent to the client under the
                                            // key BusinessPartnerCount.
                                            row.Add("BusinessPartnerCount", dr1[dc]);
                                        }
                                        else if (Convert.ToString(dc.ColumnName) == "IsApproved")
                                        {
                                            row.Add(dc.ColumnName, dr1[dc]);
                                        }
                                        else if (Convert.ToString(dc.ColumnName) == "StateName")
                                        {
                                            // Only StateName and CityName have DBNull replaced by
                                            // an empty string. The other whitelisted columns pass
                                            // their raw value to the serializer.
                                            row.Add(dc.ColumnName, dr1[dc] == DBNull.Value ? "" : dr1[dc]);
                                        }
                                        else if (Convert.ToString(dc.ColumnName) == "CityName")
                                        {
                                            row.Add(dc.ColumnName, dr1[dc] == DBNull.Value ? "" : dr1[dc]);
                                        }
                                    }
                                    rows.Add(row);
                                }
                                // The data list is wrapped in a single object next to the Status
                                // flag, and that object is wrapped in an outer array.
                                row1 = new Dictionary<string, object>();
                                row1.Add("responseData", rows);
                                row1.Add("Status", "success");
                                rows1.Add(row1);
                                result = js.Serialize(rows1);
                                result = result.Replace(@"\u0026", "&");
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
                    // An empty first table produces an error whose StatusMsg is the raw request
                    // text itself.
                    throw new Exception(requestData);
                }
            }
            catch (Exception e)
            {
                // Every failure, including validation, session and database errors, is reported as
                // {"Status":"error","StatusMsg":message}.
                row = new Dictionary<string, object>();
                row.Add("Status", "error");
                row.Add("StatusMsg", e.Message.ToString());
                rows.Add(row);
                result = js.Serialize(rows);
            }
            return result.Replace("u0026", "&");
        }

        /// <summary>
        /// Returns one tour plan and its detail rows by TourPlanId. The success body is
        /// [{"tourData":[...],"tourdetailData":[...],"Status":"success"}].
        /// </summary>
        public string TourPlan_Get_List_By_TourPlanId(string requestData)
        {
            string result = "";
            JavaScriptSerializer js = new JavaScriptSerializer();
            List<Dictionary<string, object>> rows = new List<Dictionary<string, object>>();
            Dictionary<string, object> row;
            List<Dictionary<string, object>> rows1 = new List<Dictionary<string, object>>();
            List<Dictionary<string, object>> rows2 = new List<Dictionary<string, object>>();
            try
            {
                Dictionary<string, object> row1;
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
                    if (!dt.Columns.Contains("TourPlanId"))
                    {
                        throw new Exception("TourPlanId Missing");
                    }
                    String EmployeeId = Convert.ToString(dt.Rows[0]["EmployeeId"]);
                    string SessionId = Convert.ToString(dt.Rows[0]["SessionId"]);
                    object obj = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure,
                                                  "Login_Get_By_EmployeeId_4_App_Authentication",
                                                  SqlHelper.Set_SQL_Parameters(new string[] { "@EmployeeId" }, new object[] { EmployeeId }).ToArray()
                                                  );
                    if (obj != null)
                    {
                        string[] temp = Convert.ToString(obj).Split('|');
                        if (Helper.Generate_N_Validate_Session(temp[0], temp[1]) == SessionId)
                        {
                            // TourPlanId is converted only after the session check passes.
                            // Non-numeric text throws a FormatException, which ends in the error
                            // response.
                            long TourPlanId = Convert.ToInt64(dt.Rows[0]["TourPlanId"]);
                            DataSet ds1 = SqlHelper.ExecuteDataset(connString, CommandType.StoredProcedure,
                                                  "TourPlan_Get_by_TourPlanId_4_APP",
                                                  SqlHelper.Set_SQL_Parameters(new string[] { "@TourPlanId" }, new object[] { TourPlanId }).ToArray()
                                                  );

                            if (ds1.Tables.Count > 0 && ds1.Tables[0].Rows.Count > 0)
                            {
                                foreach (DataRow dr1 in ds1.Tables[0].Rows)
                                {
                                    row1 = new Dictionary<string, object>();
                                    foreach (DataColumn dc in ds1.Tables[0].Columns)
                                    {
                                        // TourPlanDate and ApprovalDateTime become dd/MM/yyyy
                                        // strings, so ApprovalDateTime loses its time of day.
                                        // DBNull becomes "" for these and for every other column,
                                        // and all columns of the result are sent.
                                        if (Convert.ToString(dc.ColumnName) == "TourPlanDate")
                                        {
                                            row1.Add(dc.ColumnName, dr1[dc] != DBNull.Value ? Convert.ToDateTime(dr1[dc]).ToString("dd/MM/yyyy") : "");
                                        }
                                        else if (Convert.ToString(dc.ColumnName) == "ApprovalDateTime")
                                        {
                                            row1.Add(dc.ColumnName, dr1[dc] != DBNull.Value ? Convert.ToDateTime(dr1[dc]).ToString("dd/MM/yyyy") : "");
                                        }
                                        else
                                        {
                                            row1.Add(dc.ColumnName, dr1[dc] == DBNull.Value ? "" : dr1[dc]);
                                        }

                                    }
                                    rows1.Add(row1);
                                }

                                // The detail query runs only when the header query returned rows.
                                // It uses the _4_Edit procedure and passes the same TourPlanId.
                                DataSet ds2 = SqlHelper.ExecuteDataset(connString, CommandType.StoredProcedure,
                                                      "TourPlan_Detail_Get_by_TourPlanId_4_APP_4_Edit",
                                                      SqlHelper.Set_SQL_Parameters(new string[] { "@TourPlanId" }, new object[] { TourPlanId }).ToArray()
                                                      );

                                // No detail rows is not an error: tourdetailData is then an empty
                                // list.
                                if (ds2.Tables.Count > 0 && ds2.Tables[0].Rows.Count > 0)
                                {
                                    foreach (DataRow dr1 in ds2.Tables[0].Rows)
                                    {
                                        row = new Dictionary<string, object>();
                                        foreach (DataColumn dc in ds2.Tables[0].Columns)
                                        {
                                            // Every detail column is copied under its own name,
                                            // with DBNull replaced by "".
                                            row.Add(dc.ColumnName, dr1[dc] == DBNull.Value ? "" : dr1[dc]);

                                        }
                                        rows2.Add(row);
                                    }
                                }

                                // This object holds both lists and the Status flag, and it goes
                                // into a separate list from rows1.
                                row1 = new Dictionary<string, object>();
                                row1.Add("tourData", rows1);
                                row1.Add("tourdetailData", rows2);
                                row1.Add("Status", "success");
                                rows.Add(row1);
                                result = js.Serialize(rows);
                                result = result.Replace(@"\u0026", "&");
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
            catch (Exception e)
            {
                row = new Dictionary<string, object>();
                row.Add("Status", "error");
                row.Add("StatusMsg", e.Message.ToString());
                rows1.Add(row);
                result = js.Serialize(rows1);
            }
            return result.Replace("u0026", "&");
        }

        /// <summary>
        /// Deletes a tour plan by TourPlanId after session validation and reports success with a
        /// fixed message.
        /// </summary>
        public string TourPlan_Delete_By_TourPlanId(string requestData)
        {
            string result = "";
            JavaScriptSerializer js = new JavaScriptSerializer();
            List<Dictionary<string, object>> rows = new List<Dictionary<string, object>>();
            Dictionary<string, object> row;
            List<Dictionary<string, object>> rows1 = new List<Dictionary<string, object>>();
            try
            {
                Dictionary<string, object> row1;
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
                    if (!dt.Columns.Contains("TourPlanId"))
                    {
                        throw new Exception("TourPlanId Missing");
                    }
                    string EmployeeId = Convert.ToString(dt.Rows[0]["EmployeeId"]);
                    string SessionId = Convert.ToString(dt.Rows[0]["SessionId"]);
                    object obj = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure,
                                                  "Login_Get_By_EmployeeId_4_App_Authentication",
                                                  SqlHelper.Set_SQL_Parameters(new string[] { "@EmployeeId" }, new object[] { EmployeeId }).ToArray()
                                                  );
                    if (obj != null)
                    {
                        string[] temp = Convert.ToString(obj).Split('|');
                        if (Helper.Generate_N_Validate_Session(temp[0], temp[1]) == SessionId)
                        {
                            // TourPlanId is parsed only after the session is validated; a
                            // non-numeric value throws and yields the error response.
                            long TourPlanId = Convert.ToInt64(dt.Rows[0]["TourPlanId"]);
                            // The affected-row count returned by ExecuteNonQuery is not checked.
                            // Success is reported whenever no exception occurs, even if no plan
                            // had that id.
                            SqlHelper.ExecuteNonQuery(connString, CommandType.StoredProcedure,
                                                      "TourPlan_Delete_By_TourPlanId",
                                                      SqlHelper.Set_SQL_Parameters(new string[] { "@TourPlanId" }, new object[] { TourPlanId }).ToArray()
                                                      );
                            // The success body is [{"Status":"success","StatusMsg":"Tour Plan
                            // successfully deleted."}].
                            row1 = new Dictionary<string, object>();
                            row1.Add("Status", "success");
                            row1.Add("StatusMsg", "Tour Plan successfully deleted.");
                            rows1.Add(row1);
                            result = js.Serialize(rows1);
                            result = result.Replace(@"\u0026", "&");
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
            catch (Exception e)
            {
                row = new Dictionary<string, object>();
                row.Add("Status", "error");
                row.Add("StatusMsg", e.Message.ToString());
                rows.Add(row);
                result = js.Serialize(rows);
            }
            return result;
        }


        /// <summary>
        /// Returns the employee's tour plans for one date, plus the detail rows of a single plan
        /// among them. The response shape is the same as TourPlan_Get_List_By_TourPlanId.
        /// </summary>
        public string TourPlan_Get_List_By_EmployeeId_N_TourPlanDate(string requestData)
        {
            string result = "";
            JavaScriptSerializer js = new JavaScriptSerializer();
            List<Dictionary<string, object>> rows = new List<Dictionary<string, object>>();
            List<Dictionary<string, object>> rows2 = new List<Dictionary<string, object>>();
            Dictionary<string, object> row;
            List<Dictionary<string, object>> rows1 = new List<Dictionary<string, object>>();
            try
            {
                Dictionary<string, object> row1;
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
                    // TourPlanDate is not among the column checks above. If it is absent, the row
                    // indexer further down throws and the catch reports that exception's message.
                    string EmployeeId = Convert.ToString(dt.Rows[0]["EmployeeId"]);
                    string SessionId = Convert.ToString(dt.Rows[0]["SessionId"]);
                    object obj = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure,
                                                  "Login_Get_By_EmployeeId_4_App_Authentication",
                                                  SqlHelper.Set_SQL_Parameters(new string[] { "@EmployeeId" }, new object[] { EmployeeId }).ToArray()
                                                  );
                    if (obj != null)
                    {
                        string[] temp = Convert.ToString(obj).Split('|');
                        if (Helper.Generate_N_Validate_Session(temp[0], temp[1]) == SessionId)
                        {
                            // Starts at 0 and is overwritten while reading the header rows. The
                            // detail query below uses whatever value is left after the loop.
                            long TourPlanId = 0;
                            // ParseExact with InvariantCulture needs exactly two-digit day,
                            // two-digit month and four-digit year separated by '/'. Any other
                            // shape throws a FormatException.
                            DateTime TourPlanDate = DateTime.ParseExact(Convert.ToString(dt.Rows[0]["TourPlanDate"]), "dd/MM/yyyy", CultureInfo.InvariantCulture);
                            DataSet ds1 = SqlHelper.ExecuteDataset(connString, CommandType.StoredProcedure,
                                                  "TourPlan_Get_by_TourPlanDate_4_APP",
                                                  SqlHelper.Set_SQL_Parameters(new string[] { "@TourPlanDate", "@EmployeeId" }, new object[] { TourPlanDate, EmployeeId }).ToArray()
                                                  );

                            if (ds1.Tables.Count > 0 && ds1.Tables[0].Rows.Count > 0)
                            {
                                foreach (DataRow dr1 in ds1.Tables[0].Rows)
                                {
                                    row1 = new Dictionary<string, object>();
                                    foreach (DataColumn dc in ds1.Tables[0].Columns)
                                    {
                                        // This runs once for every column of every row, so after
                                        // the loop TourPlanId holds the last row's value. If plans
                                        // 7 and 9 come back in that order, details are fetched
                                        // only for 9. A DBNull or missing TourPlanId throws.
                                        TourPlanId = Convert.ToInt64(dr1["TourPlanId"]);
                                        if (Convert.ToString(dc.ColumnName) == "TourPlanDate")
                                        {
                                            // Date columns are formatted as in
                                            // TourPlan_Get_List_By_TourPlanId, and DBNull becomes
                                            // "".
                                            row1.Add(dc.ColumnName, dr1[dc] != DBNull.Value ? Convert.ToDateTime(dr1[dc]).ToString("dd/MM/yyyy") : "");
                                        }
                                        else if (Convert.ToString(dc.ColumnName) == "ApprovalDateTime")
                                        {
                                            row1.Add(dc.ColumnName, dr1[dc] != DBNull.Value ? Convert.ToDateTime(dr1[dc]).ToString("dd/MM/yyyy") : "");
                                        }
                                        else
                                        {
                                            row1.Add(dc.ColumnName, dr1[dc] == DBNull.Value ? "" : dr1[dc]);
                                        }
                                    }
                                    rows.Add(row1);
                                }

                                // This uses TourPlan_Detail_Get_by_TourPlanId_4_APP, not the
                                // _4_Edit procedure used by TourPlan_Get_List_By_TourPlanId, so
                                // the detail columns can differ between the two responses.
                                DataSet ds2 = SqlHelper.ExecuteDataset(connString, CommandType.StoredProcedure,
                                                      "TourPlan_Detail_Get_by_TourPlanId_4_APP",
                                                      SqlHelper.Set_SQL_Parameters(new string[] { "@TourPlanId" }, new object[] { TourPlanId }).ToArray()
                                                      );
                                // An empty detail result leaves tourdetailData as an empty list
                                // and still reports success.
                                if (ds2.Tables.Count > 0 && ds2.Tables[0].Rows.Count > 0)
                                {
                                    foreach (DataRow dr2 in ds2.Tables[0].Rows)
                                    {
                                        row1 = new Dictionary<string, object>();
                                        foreach (DataColumn dc in ds2.Tables[0].Columns)
                                        {
                                            row1.Add(dc.ColumnName, dr2[dc] == DBNull.Value ? "" : dr2[dc]);
                                        }
                                        rows2.Add(row1);
                                    }
                                }
                                
                                // The header rows go under tourData and the detail rows of the
                                // last plan go under tourdetailData.
                                row1 = new Dictionary<string, object>();
                                row1.Add("tourData", rows);
                                row1.Add("tourdetailData", rows2);
                                row1.Add("Status", "success");
                                rows1.Add(row1);
                                result = js.Serialize(rows1);
                                result = result.Replace(@"\u0026", "&");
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
            catch (Exception e)
            {
                row = new Dictionary<string, object>();
                row.Add("Status", "error");
                row.Add("StatusMsg", e.Message.ToString());
                rows.Add(row);
                result = js.Serialize(rows);
            }
            return result.Replace("u0026", "&");
        }

        /// <summary>
        /// Records a deviation visit: it finds the business partner behind a tour plan detail row
        /// and attaches it to the employee's plan for the given date. If the lookup returns 0, it
        /// first creates that plan through TourPlan_Save and then adds the approved detail row. The
        /// success body is [{"Status":"success","StatusMsg":"success"}].
        /// </summary>
        public string TourPlan_Save_4_Deviation(string requestData)
        {
            string result = "";
            JavaScriptSerializer js = new JavaScriptSerializer();
            List<Dictionary<string, object>> rows = new List<Dictionary<string, object>>();
            Dictionary<string, object> row;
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
                    if (!dt.Columns.Contains("TourPlanDate"))
                    {
                        throw new Exception("TourPlanDate Missing");
                    }
                    if (!dt.Columns.Contains("TourPlanDetailId"))
                    {
                        throw new Exception("TourPlanDetailId Missing");
                    }
                    String EmployeeId = Convert.ToString(dt.Rows[0]["EmployeeId"]);
                    string SessionId = Convert.ToString(dt.Rows[0]["SessionId"]);
                    object obj = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure,
                                                  "Login_Get_By_EmployeeId_4_App_Authentication",
                                                  SqlHelper.Set_SQL_Parameters(new string[] { "@EmployeeId" }, new object[] { EmployeeId }).ToArray()
                                                  );
                    if (obj != null)
                    {
                        string[] temp = Convert.ToString(obj).Split('|');
                        if (Helper.Generate_N_Validate_Session(temp[0], temp[1]) == SessionId)
                        {
                            // EmployeeId must be numeric here, although the other methods pass it
                            // to the procedures as a string. Non-numeric text throws and yields
                            // the error response.
                            long EmpId = Convert.ToInt64(EmployeeId);
                            long TourPlanDetailId = Convert.ToInt64(dt.Rows[0]["TourPlanDetailId"]);
                            // This overload takes the procedure name and bare values, without
                            // parameter names. Convert.ToInt64 turns a null scalar into 0, so a
                            // detail id with no partner gives BusinessPartnerId 0.
                            long BusinessPartnerId = Convert.ToInt64(SqlHelper.ExecuteScalar(connString, "TourPlan_Detail_Get_BusinessPartnerId_By_TourPlanDetailId", TourPlanDetailId));

                            // The customer type is read through the same name-and-values overload.
                            // A null result becomes 0, and values outside the Int16 range throw.
                            int CustomerTypeId = Convert.ToInt16(SqlHelper.ExecuteScalar(connString, "BusinessPartnerMaster_Get_CustomerTypeId_By_BusinessPartnerId", BusinessPartnerId));

                            // These ids are passed as 0 to TourPlan_Save. TourPlanId is replaced
                            // by the id that the save returns.
                            long TourPlanId = 0;
                            long StateId = 0;
                            long CityId = 0;
                            long CityAreaId = 0;
                            // The plan name is "TPN" followed by the date text with its slashes
                            // removed, so a value in the form dd/MM/yyyy becomes "TPNddMMyyyy".
                            string TourPlanName = "TPN" + Convert.ToString(dt.Rows[0]["TourPlanDate"]).Replace("/", "");
                            string strTourPlanDate = Convert.ToString(dt.Rows[0]["TourPlanDate"]);
                            string Remark = "Deviation Executed";
                            DateTime dtTourPlanDate = DateTime.ParseExact(strTourPlanDate, "dd/MM/yyyy", CultureInfo.InvariantCulture);
                            DateTimeExtensions.GetWeekOfMonth(dtTourPlanDate);
                            // The "dddd" format with no culture argument gives the day name in the
                            // current thread culture, so the stored PreferredDay text depends on
                            // the server's culture settings.
                            String PreferredDay = DateTime.ParseExact(strTourPlanDate, "dd/MM/yyyy", CultureInfo.InvariantCulture).ToString("dddd");
                            // A zero result sends control down the create-new-plan branch. Any
                            // other value is used as the target of the detail save in the else
                            // branch.
                            long TourPlanDetailId2 = TourPlan_Exists_4_Deviation(EmpId, dtTourPlanDate);

                            if (TourPlanDetailId2 == 0)
                            {
                                // The names and values are matched by index, so the two arrays
                                // must stay in the same order and have the same length.
                                // RMEmployeeId and ZMEmployeeId are sent as 0.
                                string[] paramNamesTP = new string[] { "@TourPlanId", "@TourPlanName", "@EmployeeId", "@PreferredDay", "@TourPlanDate", "@Remark", "@StateId", "@CityId", "@CityAreaId", "@CustomerTypeId", "@RMEmployeeId", "@ZMEmployeeId" };
                                object[] paramValuesTP = new object[] { TourPlanId, TourPlanName, EmpId, PreferredDay, dtTourPlanDate, Remark, StateId, CityId, CityAreaId, CustomerTypeId, 0, 0 };
                                SqlParameter[] sqlParamsTP = SqlHelper.Set_SQL_Parameters(paramNamesTP, paramValuesTP).ToArray();
                                // TourPlan_Save returns the new plan's id as its scalar result. A
                                // null result converts to 0, which skips the detail insert below.
                                TourPlanId = Convert.ToInt64(SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure,
                                                       "TourPlan_Save", sqlParamsTP
                                                       ));

                                // When BusinessPartnerId is 0 (no partner found) or the save
                                // returned no id, only the plan header exists. The method still
                                // reports success.
                                if (TourPlanId > 0 && BusinessPartnerId > 0)
                                {
                                    string[] paramNamesBP = new string[] { "@TourPlanId", "@BusinessPartnerId", "@IsApproved", "@RMEmployeeId", "@ZMEmployeeId" };
                                    // The detail row is saved with IsApproved set to true. Its
                                    // manager ids are sent as 0, as on the header.
                                    object[] paramValuesBP = new object[] { TourPlanId, BusinessPartnerId, true, 0, 0 };
                                    SqlParameter[] sqlParamsBP = SqlHelper.Set_SQL_Parameters(paramNamesBP, paramValuesBP).ToArray();
                                    SqlHelper.ExecuteNonQuery(connString, CommandType.StoredProcedure,
                                                          "TourPlan_Detail_Save", sqlParamsBP
                                                          );
                                }
                            }
                            else
                            {
                                // The same procedure is called here with positional values. The
                                // value from TourPlan_Exists_4_Deviation is passed first, the slot
                                // that the named call above fills with @TourPlanId.
                                SqlHelper.ExecuteNonQuery(connString, "TourPlan_Detail_Save", TourPlanDetailId2, BusinessPartnerId, true, 0, 0);
                            }
                            row = new Dictionary<string, object>();
                            row.Add("Status", "success");
                            row.Add("StatusMsg", "success");
                            rows.Add(row);
                            result = js.Serialize(rows);
                        }
                        else
                        {
                            throw new Exception("Invalid SessionId or SessionId is not valid");
                        }
                    }
                    else
                    {
                        // Unlike the other methods, a null authentication result here reports the
                        // same message as a session mismatch.
                        throw new Exception("Invalid SessionId or SessionId is not valid");
                    }
                }
                else
                {
                    // An empty first table gives a fixed message here instead of echoing the
                    // request text as the other methods do.
                    throw new Exception("Invalid SessionId or EmployeeId");
                }
            }
            catch (Exception e)
            {
                row = new Dictionary<string, object>();
                row.Add("Status", "error");
                row.Add("StatusMsg", e.Message.ToString());
                rows.Add(row);
                result = js.Serialize(rows);
            }
            return result;
        }
    }
}
