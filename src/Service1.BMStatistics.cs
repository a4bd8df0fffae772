/*
 * Serves BM dashboard figures and business partner lists as JSON strings, each method running one
 * try block that parses the request, checks the session and then calls stored procedures through
 * SqlHelper. Every method takes the same path: Helper.convertJsonStringToDataSet turns the request
 * into a DataSet, and the required columns are checked on its first table. The employee's login
 * record is then fetched, and its first two '|'-separated fields go to
 * Helper.Generate_N_Validate_Session, whose result must equal the supplied SessionId. Only then do
 * the report procedures run, and their tables are reshaped into lists of dictionaries serialized
 * with JavaScriptSerializer. Success output is a one-element array holding responseData and Status
 * "success". Any exception along the way is caught and returned as an array whose last element
 * carries Status "error" and the exception message.
 */
using System; using System.Collections.Generic; using System.Data; using System.Data.SqlClient;
using System.Linq; using System.Web; using System.Web.Configuration; using System.Xml; using System.IO;
using System.Web.Script.Serialization; using System.Device.Location; using System.Diagnostics;
using System.Security.Cryptography; using System.Reflection;
using System.Text.RegularExpressions; using System.ServiceModel.Web; using System.Web.Util; using System.Net;

namespace SynoLia
{
    public partial class Service1 : IService1
    {
        #region Dashborad Statistics

        /// <summary>
        /// Builds the BM dashboard for one year: totals from table 0 of Get_BM_Statictics, one
        /// amount per month from tables 1 to 12, plus visit and order totals for the requested
        /// iYear and iMonth from two further procedures. The request needs EmployeeId, SessionID,
        /// DeviceID, iYear and iMonth in its first row. The employee must also have a designation
        /// row, whose EmployeeCode and DesignationId are passed to the main procedure.
        /// </summary>
        public string Get_BM_Statictics(string requestData)
        {
            // Every path out of the try either assigns serialized text or throws into the catch,
            // which also assigns it, so the return always carries a JSON array.
            string jsonString = "";
            var serializer = new JavaScriptSerializer();
            // rowsResponseData collects the per-month entries on success and is reused for the
            // error entry in the catch; dictResponseData is reassigned for each entry.
            var rowsResponseData = new List<Dictionary<string, object>>(); Dictionary<string, object> dictResponseData;;
            // Outer wrapper list, so the success JSON is an array holding one object.
            var rowsData = new List<Dictionary<string, object>>();
            try
            {
                var dict = new Dictionary<string, object>();
                // Only the first row of the first parsed table is read below; any further rows in
                // the request are ignored.
                DataSet dtRecords = Helper.convertJsonStringToDataSet(requestData);
                if (dtRecords.Tables[0].Rows.Count > 0)
                {
                    DataTable dt = dtRecords.Tables[0];
                    // The columns are checked in this order and the first missing one throws, so a
                    // request lacking several columns reports only the first. DeviceID must be
                    // present, though its value is not read in this method.
                    if (!dt.Columns.Contains("EmployeeId"))
                    {
                        throw new Exception("EmployeeId Missing");
                    }
                    // The check uses SessionID while the read below uses SessionId; DataTable
                    // column lookups fall back to a case-insensitive match, so both refer to the
                    // same column.
                    if (!dt.Columns.Contains("SessionID"))
                    {
                        throw new Exception("SessionId Missing");
                    }
                    if (!dt.Columns.Contains("DeviceID"))
                    {
                        throw new Exception("DeviceID Missing");
                    }
                    if (!dt.Columns.Contains("iYear"))
                    {
                        throw new Exception("Year Missing");
                    }
                    if (!dt.Columns.Contains("iMonth"))
                    {
                        throw new Exception("Month Missing");
                    }

                    ///Session Validation
                    string strEmployeeId = Convert.ToString(dt.Rows[0]["EmployeeId"]);
                    string strSessionId = Convert.ToString(dt.Rows[0]["SessionId"]);
                    // iYear and iMonth go through Convert.ToInt32, so a non-numeric value throws a
                    // FormatException that the catch returns as the error message.
                    int strYear = Convert.ToInt32(dt.Rows[0]["iYear"]);
                    int strMonth = Convert.ToInt32(dt.Rows[0]["iMonth"]);

                    string[] sqlParamsE = new string[] { "@EmployeeId" };
                    object[] ValueParamsE = new object[] { strEmployeeId };
                    var sqlparamE = new List<SqlParameter>();
                    sqlparamE = SqlHelper.Set_SQL_Parameters(sqlParamsE, ValueParamsE);
                    // ExecuteScalar yields the first column of the first row the login procedure
                    // returns, or null when it returns no rows.
                    object objEmployee = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure,
                        "Login_Get_By_EmployeeId_4_App_Authentication", sqlparamE.ToArray());

                    // A null login result ends in the "Invalid SessionId or EmployeeId." error
                    // without touching the report procedures.
                    if (objEmployee != null)
                    {
                        // The scalar must be text with at least two '|'-separated fields; with
                        // fewer, indexing [1] throws and the catch reports that message. The value
                        // built from the two fields must equal the client's SessionId exactly,
                        // including case, or the session error is returned.
                        string[] strEmployeeInfo = Convert.ToString(objEmployee).Split('|');
                        if (Helper.Generate_N_Validate_Session(strEmployeeInfo[0], strEmployeeInfo[1]) == strSessionId)
                        {
                            // EmployeeId is trimmed and parsed as Int64 here, so a non-numeric id
                            // throws at this point and becomes an error response.
                            DataSet dsRecords = Helper.Get_Employee_Designation_By_EmployeeId(Convert.ToInt64(strEmployeeId.Trim()));
                            // A null DataSet, a DataSet without tables and an empty first table
                            // all lead to the same designation error message.
                            if (dsRecords != null && dsRecords.Tables.Count > 0)
                            {
                                if (dsRecords.Tables[0].Rows.Count > 0)
                                {
                                    string EmployeeCode = Convert.ToString(dsRecords.Tables[0].Rows[0]["EmployeeCode"]);
                                    int DesignationId = Convert.ToInt32(dsRecords.Tables[0].Rows[0]["DesignationId"]);

                                    // Names and values are paired by position, so the two arrays
                                    // must stay in the same order. iMonth is not sent here, so the
                                    // monthly breakdown covers the whole iYear.
                                    string[] sqlParams = new string[] { "@DesignationId", "@EmployeeCode", "@EmployeeId",
                                        "@Year"};
                                    object[] ValueParams = new object[] { DesignationId, EmployeeCode, strEmployeeId,strYear};
                                    var sqlparam = new List<SqlParameter>();
                                    sqlparam = SqlHelper.Set_SQL_Parameters(sqlParams, ValueParams);

                                    DataSet ds = SqlHelper.ExecuteDataset(connString, CommandType.StoredProcedure, "Get_BM_Statictics", sqlparam.ToArray());
                                    // The procedure must return at least 13 tables: table 0 with
                                    // the totals and tables 1 to 12 with one table per month.
                                    // Fewer tables, or an empty table 0, produce the generic
                                    // administrator error.
                                    if (ds != null && ds.Tables.Count > 12)
                                    {
                                        if (ds.Tables[0].Rows.Count > 0)
                                        {
                                            // Month tables are walked in order 1 to 12. A month
                                            // whose table is empty adds no entry, so responseData
                                            // can hold fewer than 12 items and clients should key
                                            // on MonthName rather than position.
                                            for (int i = 1; i <= 12; i++)
                                            {
                                                if (ds.Tables[i].Rows.Count > 0)
                                                {
                                                    // The inner break runs after the first column is
                                                    // visited, so each row yields one entry with
                                                    // MonthName and OrderAmount whatever columns the
                                                    // table has. The outer break then stops after the
                                                    // first row, giving at most one entry per month
                                                    // table.
                                                    foreach (DataRow dr in ds.Tables[i].Rows)
                                                    {
                                                        dictResponseData = new Dictionary<string, object>();
                                                        foreach (DataColumn dc in ds.Tables[i].Columns)
                                                        {
                                                            dictResponseData.Add("MonthName", dr["MonthName"].ToString());
                                                            // TotalAmount becomes text: a DB null gives an empty
                                                            // string and so "0", a whitespace-only value also
                                                            // gives "0", and anything else is trimmed, e.g. "
                                                            // 1500.50 " becomes "1500.50".
                                                            dictResponseData.Add("OrderAmount", dr["TotalAmount"].ToString() == "" || dr["TotalAmount"] == null ? "0" : dr["TotalAmount"].ToString().Trim().Length > 0 ?
                                                               dr["TotalAmount"].ToString().Trim() : "0");
                                                            break;
                                                        }
                                                        rowsResponseData.Add(dictResponseData);
                                                        break;
                                                    }
                                                }
                                            }

                                            // The three totals come from the first row of table 0
                                            // and are sent as strings.
                                            dict = new Dictionary<string, object>();
                                            dict.Add("TotalBusinessPartners", ds.Tables[0].Rows[0]["TotalBusinessPartners"].ToString());
                                            dict.Add("TotalOrders", ds.Tables[0].Rows[0]["TotalOrders"].ToString());
                                            dict.Add("TotalVisits", ds.Tables[0].Rows[0]["TotalVisits"].ToString());

                                            // Visit and order totals for the single month use
                                            // iMonth together with iYear, unlike the yearly
                                            // breakdown above.
                                            string[] sqlParams2 = new string[] { "@EmployeeId","@Year","@Month" };
                                            object[] ValueParams2 = new object[] { strEmployeeId,strYear,strMonth };
                                            var sqlparam2 = new List<SqlParameter>();
                                            sqlparam2 = SqlHelper.Set_SQL_Parameters(sqlParams2, ValueParams2);

                                            DataSet ds2 = SqlHelper.ExecuteDataset(connString, CommandType.StoredProcedure, "Get_BM_Visited_Total", sqlparam2.ToArray());
                                            // When this procedure returns no rows, the
                                            // TotalMonthlyVisit key is left out of the response
                                            // entirely rather than set to zero.
                                            if (ds2.Tables[0].Rows.Count > 0)
                                            {
                                                dict.Add("TotalMonthlyVisit", ds2.Tables[0].Rows[0]["TotalMonthlyVisit"].ToString());
                                            }

                                            string[] sqlParams3 = new string[] { "@EmployeeId", "@Year", "@Month" };
                                            object[] ValueParams3 = new object[] { strEmployeeId, strYear, strMonth };
                                            var sqlparam3 = new List<SqlParameter>();
                                            sqlparam3 = SqlHelper.Set_SQL_Parameters(sqlParams3, ValueParams3);

                                            DataSet ds3 = SqlHelper.ExecuteDataset(connString, CommandType.StoredProcedure, "Get_BM_Monthly_Order_Total", sqlparam3.ToArray());
                                            // Same rule for TotalMonthlyOrders: the key is absent
                                            // from the output when the procedure returns no rows.
                                            if (ds3.Tables[0].Rows.Count > 0)
                                            {
                                                dict.Add("TotalMonthlyOrders", ds3.Tables[0].Rows[0]["TotalMonthlyOrders"].ToString());
                                            }

                                            // The month list is attached only after all three
                                            // procedures have run; a failure in either monthly
                                            // call skips this and goes to the catch.
                                            dict.Add("responseData", rowsResponseData);
                                            dict.Add("Status", "success");

                                            rowsData.Add(dict);
                                            jsonString = serializer.Serialize(rowsData);
                                            jsonString = jsonString.Replace("\\u0026", "&");
                                        }
                                        else
                                        {
                                            throw new Exception("Something went wrong, please contact to administrator");
                                        }
                                    }
                                    else
                                    {
                                        throw new Exception("Something went wrong, please contact to administrator");
                                    }
                                }
                                else
                                {
                                    throw new Exception("Check Employee Status and Designation Status Or there's no Business Manager with EmployeeId = " + strEmployeeId);
                                }
                            }
                            else
                            {
                                throw new Exception("Check Employee Status and Designation Status Or there's no Business Manager with EmployeeId = " + strEmployeeId);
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
                    // With no rows in the parsed request, the raw request text itself becomes the
                    // exception message and is sent back as StatusMsg.
                    throw new Exception(requestData);
                }

            }
            catch (Exception ex)
            {
                // Errors are reported inside the JSON with Status "error" rather than as a service
                // fault. Entries added to rowsResponseData before the failure stay in the list, so
                // the error object comes after any month entries already collected.
                dictResponseData = new Dictionary<string, object>();
                dictResponseData.Add("Status", "error");
                dictResponseData.Add("StatusMsg", ex.Message.ToString());

                rowsResponseData.Add(dictResponseData);
                jsonString = serializer.Serialize(rowsResponseData);
            }

            // This replacement runs on the success text and the error text alike.
            return jsonString.Replace("u0026", "&");
        }

        /// <summary>
        /// Returns BM call counts either day by day for one month or month by month for one year. A
        /// positive iYear with a positive iMonth gives the daily view, a positive iYear with iMonth
        /// 0 gives the yearly view, and any other pair is an error. The session check and
        /// designation lookup match Get_BM_Statictics, though EmployeeCode and DesignationId are
        /// not passed to either calls procedure.
        /// </summary>
        public string Get_BM_Calls_Statictics(string requestData)
        {
            string jsonString = "";
            var serializer = new JavaScriptSerializer();
            var rowsResponseData = new List<Dictionary<string, object>>(); Dictionary<string, object> dictResponseData;;
            var rowsData = new List<Dictionary<string, object>>();
            try
            {
                var dict = new Dictionary<string, object>();
                DataSet dtRecords = Helper.convertJsonStringToDataSet(requestData);
                if (dtRecords.Tables[0].Rows.Count > 0)
                {
                    DataTable dt = dtRecords.Tables[0];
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
                    // iYear is not in this list of checks; if that column is absent, the read of
                    // iYear below throws and the catch returns that exception's message.
                    if (!dt.Columns.Contains("iMonth"))
                    {
                        throw new Exception("Month Missing");
                    }

                    ///Session Validation
                    string strEmployeeId = Convert.ToString(dt.Rows[0]["EmployeeId"]);
                    string strSessionId = Convert.ToString(dt.Rows[0]["SessionId"]);
                    int strYear = Convert.ToInt32(dt.Rows[0]["iYear"]);
                    // Both values are converted before the branch below, so non-numeric iYear or
                    // iMonth fails here, before any statistics query.
                    int strMonth = Convert.ToInt32(dt.Rows[0]["iMonth"]);

                    string[] sqlParamsE = new string[] { "@EmployeeId" };
                    object[] ValueParamsE = new object[] { strEmployeeId };
                    var sqlparamE = new List<SqlParameter>();
                    sqlparamE = SqlHelper.Set_SQL_Parameters(sqlParamsE, ValueParamsE);
                    object objEmployee = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure,
                        "Login_Get_By_EmployeeId_4_App_Authentication", sqlparamE.ToArray());

                    if (objEmployee != null)
                    {
                        string[] strEmployeeInfo = Convert.ToString(objEmployee).Split('|');
                        if (Helper.Generate_N_Validate_Session(strEmployeeInfo[0], strEmployeeInfo[1]) == strSessionId)
                        {
                            DataSet dsRecords = Helper.Get_Employee_Designation_By_EmployeeId(Convert.ToInt64(strEmployeeId.Trim()));
                            if (dsRecords != null && dsRecords.Tables.Count > 0)
                            {
                                // An empty designation table ends the call with the designation
                                // error before any call statistics are fetched.
                                if (dsRecords.Tables[0].Rows.Count > 0)
                                {
                                    string EmployeeCode = Convert.ToString(dsRecords.Tables[0].Rows[0]["EmployeeCode"]);
                                    int DesignationId = Convert.ToInt32(dsRecords.Tables[0].Rows[0]["DesignationId"]);

                                    // Daily view. DaysInMonth throws for a month above 12, which
                                    // the catch turns into an error response. Otherwise iMonth 2
                                    // gives 29 days in a leap year and 28 in other years, and
                                    // iMonth 4 gives 30; that count is passed as @days.
                                    if (strYear > 0 && strMonth > 0)
                                    {
                                        int totalDaysMonth = DateTime.DaysInMonth(strYear, strMonth);


                                        string[] sqlParams = new string[] { "@EmployeeId",
                                        "@Year","@Month","@days"};
                                        object[] ValueParams = new object[] { strEmployeeId,strYear,strMonth,totalDaysMonth };
                                        var sqlparam = new List<SqlParameter>();
                                        sqlparam = SqlHelper.Set_SQL_Parameters(sqlParams, ValueParams);

                                        // The procedure is read as three tables: table 0 with one
                                        // row per visit day and its TotalBM, table 1 with
                                        // TotalMeetingFinished and table 2 with
                                        // TotalMeetingPending, each keyed by VisitDate.
                                        DataSet ds = SqlHelper.ExecuteDataset(connString, CommandType.StoredProcedure, "Get_BM_Calls_Statictics", sqlparam.ToArray());
                                        // The four columns are added without a type and so hold
                                        // strings; the day number set below is stored as text.
                                        DataTable dtResult = new DataTable();
                                        dtResult.Columns.Add("VisitDate");
                                        dtResult.Columns.Add("TotalBM");
                                        dtResult.Columns.Add("TotalMeetingFinished");
                                        dtResult.Columns.Add("TotalMeetingPending");

                                        // An empty table 0 is not an error here: the method still
                                        // succeeds with an empty responseData list.
                                        if (ds.Tables[0].Rows.Count > 0)
                                        {
                                            foreach (DataRow dr in ds.Tables[0].Rows)
                                            {
                                                DataRow drNew = dtResult.NewRow();
                                                // Only the day of the month is kept, so a VisitDate
                                                // on the 15th is sent as "15"; the full VisitDate
                                                // text is still used for matching below.
                                                drNew["VisitDate"] = Convert.ToDateTime(dr["VisitDate"].ToString()).Day;
                                                drNew["TotalBM"] = dr["TotalBM"].ToString();

                                                // Tables 1 and 2 are joined to table 0 by comparing
                                                // VisitDate as text, so all three tables must format
                                                // it identically. If several rows match, the last
                                                // one wins; with no match the column keeps DBNull
                                                // and is sent as an empty string.
                                                foreach (DataRow drTwo in ds.Tables[1].Rows)
                                                {
                                                    if (dr["VisitDate"].ToString() == drTwo["VisitDate"].ToString())
                                                    {

                                                        drNew["TotalMeetingFinished"] = drTwo["TotalMeetingFinished"].ToString();
                                                    }
                                                }

                                                // Pending counts are matched the same way, scanning
                                                // all of table 2 for every day row.
                                                foreach (DataRow drThree in ds.Tables[2].Rows)
                                                {
                                                    if (dr["VisitDate"].ToString() == drThree["VisitDate"].ToString())
                                                    {
                                                        drNew["TotalMeetingPending"] = drThree["TotalMeetingPending"].ToString();
                                                    }
                                                }
                                                dtResult.Rows.Add(drNew);
                                            }
                                        }

                                        // Copies the merged rows into response dictionaries,
                                        // keeping table 0's row order.
                                        foreach (DataRow dr in dtResult.Rows)
                                        {
                                            dict = new Dictionary<string, object>();
                                            dict.Add("VisitDate", dr["VisitDate"].ToString());
                                            dict.Add("TotalBM", dr["TotalBM"].ToString());
                                            dict.Add("TotalMeetingFinished", dr["TotalMeetingFinished"].ToString());
                                            dict.Add("TotalMeetingPending", dr["TotalMeetingPending"].ToString());

                                            rowsResponseData.Add(dict);
                                        }

                                        // dict is reused as the wrapper object once the per-day
                                        // entries are stored.
                                        dict = new Dictionary<string, object>();
                                        dict.Add("responseData", rowsResponseData);
                                        dict.Add("Status", "success");

                                        rowsData.Add(dict);
                                        jsonString = serializer.Serialize(rowsData);
                                        jsonString = jsonString.Replace("\\u0026", "&");
                                    }
                                    else if (strMonth == 0 && strYear > 0)
                                    {
                                        string[] sqlParams = new string[] { "@EmployeeId",
                                        "@Year"};
                                        object[] ValueParams = new object[] { strEmployeeId, strYear};
                                        var sqlparam = new List<SqlParameter>();
                                        sqlparam = SqlHelper.Set_SQL_Parameters(sqlParams, ValueParams);

                                        // Only EmployeeId and iYear are sent; each returned row is
                                        // one month with its TotalBM.
                                        DataSet ds = SqlHelper.ExecuteDataset(connString, CommandType.StoredProcedure, "Get_BM_Calls_Statictics_year", sqlparam.ToArray());

                                        if (ds.Tables[0].Rows.Count > 0)
                                        {
                                            foreach (DataRow dr in ds.Tables[0].Rows)
                                            {
                                                // MonthName must hold a number, because this
                                                // conversion throws on other text and sends the
                                                // whole call to the catch. The response still
                                                // carries MonthName as returned.
                                                int monthId = Convert.ToInt32(dr["MonthName"]);
                                                dict = new Dictionary<string, object>();
                                                dict.Add("MonthName", dr["MonthName"].ToString());
                                                dict.Add("TotalBM", dr["TotalBM"].ToString());
                                                rowsResponseData.Add(dict);
                                            }
                                        }

                                        dict = new Dictionary<string, object>();
                                        dict.Add("responseData", rowsResponseData);
                                        dict.Add("Status", "success");

                                        rowsData.Add(dict);
                                        jsonString = serializer.Serialize(rowsData);
                                        jsonString = jsonString.Replace("\\u0026", "&");
                                    }
                                    else
                                    {
                                        // Reached when iYear is 0 or negative, or when iMonth is
                                        // negative.
                                        throw new Exception("Something went wrong, please contact to administrator");
                                    }
                                }
                                else
                                {
                                    throw new Exception("Check Employee Status and Designation Status Or there's no Business Manager with EmployeeId = " + strEmployeeId);
                                }
                            }
                            else
                            {
                                throw new Exception("Check Employee Status and Designation Status Or there's no Business Manager with EmployeeId = " + strEmployeeId);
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
                // Same error shape as the other methods: an array whose last element has Status
                // "error" and the exception text.
                dictResponseData = new Dictionary<string, object>();
                dictResponseData.Add("Status", "error");
                dictResponseData.Add("StatusMsg", ex.Message.ToString());

                rowsResponseData.Add(dictResponseData);
                jsonString = serializer.Serialize(rowsResponseData);
            }

            return jsonString.Replace("u0026", "&");
        }

        #endregion

		#region Business_Partner
		/// <summary>
		/// Returns one page of business partners for the calling employee, filtered by preferred
		/// visit day, approval status and customer type, with a total record count for paging. The
		/// page size is fixed at 25 and the search text is always empty. Each partner's result
		/// columns are reduced to a fixed set of fields.
		/// </summary>
		public string BusinessPartner_Get_List_Filter_v2(string requestData)
        {
            string jsonString = "";
            var serializer = new JavaScriptSerializer();
            var rowsResponseData = new List<Dictionary<string, object>>(); Dictionary<string, object> dictResponseData;;
            var rowsData = new List<Dictionary<string, object>>();
            try
            {
                var dict = new Dictionary<string, object>();
                DataSet dtRecords = Helper.convertJsonStringToDataSet(requestData);
                if (dtRecords.Tables[0].Rows.Count > 0)
                {
                    DataTable dtReqParam = dtRecords.Tables[0];
                    if (!dtReqParam.Columns.Contains("EmployeeId"))
                    {
                        throw new Exception("EmployeeId Missing");
                    }
                    if (!dtReqParam.Columns.Contains("SessionID"))
                    {
                        throw new Exception("SessionId Missing");
                    }
                    if (!dtReqParam.Columns.Contains("DeviceID"))
                    {
                        throw new Exception("DeviceID Missing");
                    }
                    // Besides the session fields, every filter input must be present as a column;
                    // their values are read only after the session check passes.
                    if (!dtReqParam.Columns.Contains("BusinessPartnerId"))
                    {
                        throw new Exception("BusinessPartnerId Missing");
                    }
                    if (!dtReqParam.Columns.Contains("PageIndex"))
                    {
                        throw new Exception("PageIndex Missing");
                    }
                    if (!dtReqParam.Columns.Contains("CustomerTypeId"))
                    {
                        throw new Exception("CustomerTypeId Missing");
                    }
                    if (!dtReqParam.Columns.Contains("IsApprovedStatus"))
                    {
                        throw new Exception("IsApprovedStatus Missing");
                    }
                    if (!dtReqParam.Columns.Contains("PreferedDay"))
                    {
                        throw new Exception("PreferedDay Missing");
                    }
                    ///Session Validation
                    string strEmployeeId = Convert.ToString(dtReqParam.Rows[0]["EmployeeId"]);
                    string strSessionId = Convert.ToString(dtReqParam.Rows[0]["SessionId"]);
                    // BusinessPartnerId is kept as text here and converted to Int64 only when the
                    // procedure is called.
                    string strBusinessPartnerId = Convert.ToString(dtReqParam.Rows[0]["BusinessPartnerId"]);

                    string[] sqlParamsE = new string[] { "@EmployeeId" };
                    object[] ValueParamsE = new object[] { strEmployeeId };

                    var sqlparamE = new List<SqlParameter>();
                    sqlparamE = SqlHelper.Set_SQL_Parameters(sqlParamsE, ValueParamsE);
                    object objEmployee = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure,
                        "Login_Get_By_EmployeeId_4_App_Authentication", sqlparamE.ToArray());

                    if (objEmployee != null)
                    {
                        string[] strEmployeeInfo = Convert.ToString(objEmployee).Split('|');
                        // The value built from the stored login fields must match the SessionId
                        // sent by the client, as in the dashboard methods.
                        if (Helper.Generate_N_Validate_Session(strEmployeeInfo[0], strEmployeeInfo[1]) == strSessionId)
                        {
                            // Filled from the RecordCount column of the result rows; stays 0 if
                            // that column is absent.
                            long rt_int64_totaRecordCount = 0;
                            // PageIndex is parsed through Int16, so text outside -32768 to 32767
                            // or non-numeric text throws and becomes an error response, even
                            // though the result is held in an int.
                            int pageIndex = Convert.ToInt16(Convert.ToString(dtReqParam.Rows[0]["PageIndex"]));
                            // Fixed page size; together with TotalRecords the client can work out
                            // the page count, e.g. 60 records give pages of 25, 25 and 10.
                            int pageSize = 25;
                            // An empty search text is always sent, so this endpoint filters only
                            // by the request's day, approval and customer type values.
                            string saerchText = "";
                            string preferedDay = Convert.ToString(dtReqParam.Rows[0]["PreferedDay"]);
                            int isApprovedStatus = Convert.ToInt32(dtReqParam.Rows[0]["IsApprovedStatus"]);
                            int customerTypeId = Convert.ToInt32(dtReqParam.Rows[0]["CustomerTypeId"]);

                            // Values are passed without parameter names, so their order must match
                            // the procedure's parameter list exactly; reordering these arguments
                            // would bind them to the wrong parameters.
                            DataSet ds_Response = SqlHelper.ExecuteDataset(connString, "BusinessPartnerMaster_Get_List_4_App_By_EmployeeId_Filter_New",
                                Convert.ToInt64(strBusinessPartnerId), Convert.ToInt64(strEmployeeId), pageIndex, pageSize,
                                saerchText, preferedDay, isApprovedStatus, customerTypeId);

                            // An empty page is reported as the "No Records Found." error, not as a
                            // success with an empty list.
                            if (ds_Response.Tables.Count > 0 && ds_Response.Tables[0].Rows.Count > 0)
                            {
                                foreach (DataRow dr in ds_Response.Tables[0].Rows)
                                {
                                    dictResponseData = new Dictionary<string, object>();
                                    // Only the column names listed below are copied into the
                                    // entry, and any other returned column is dropped. The
                                    // comparison is exact and case-sensitive, so a column renamed
                                    // in the procedure vanishes from the output without an error.
                                    foreach (DataColumn dc in ds_Response.Tables[0].Columns)
                                    {
                                        if (Convert.ToString(dc.ColumnName) == "RecordCount")
                                        {
                                            // RecordCount is not sent per partner; each row
                                            // overwrites the running total, so the last row's
                                            // value is the one reported as TotalRecords.
                                            rt_int64_totaRecordCount = Convert.ToInt64(dr[dc]);
                                        }
                                        else if (Convert.ToString(dc.ColumnName) == "BusinessPartnerId")
                                        {
                                            dictResponseData.Add(dc.ColumnName, dr[dc]);
                                        }
                                        else if (Convert.ToString(dc.ColumnName) == "Code")
                                        {
                                            dictResponseData.Add(dc.ColumnName, dr[dc]);
                                        }
                                        else if (Convert.ToString(dc.ColumnName) == "FirstName")
                                        {
                                            dictResponseData.Add(dc.ColumnName, dr[dc]);
                                        }
                                        else if (Convert.ToString(dc.ColumnName) == "LastName")
                                        {
                                            dictResponseData.Add(dc.ColumnName, dr[dc]);
                                        }
                                        else if (Convert.ToString(dc.ColumnName) == "CustomerTypeName")
                                        {
                                            dictResponseData.Add(dc.ColumnName, dr[dc]);
                                        }
                                        else if (Convert.ToString(dc.ColumnName) == "BusinessName")
                                        {
                                            // BusinessName, StateName and CityName go through
                                            // Convert.ToString, which turns a DB null into an
                                            // empty string; the other copied columns keep the raw
                                            // cell value.
                                            dictResponseData.Add(dc.ColumnName, Convert.ToString(dr[dc]));
                                        }
                                        else if (Convert.ToString(dc.ColumnName) == "EmailId")
                                        {
                                            dictResponseData.Add(dc.ColumnName, dr[dc]);
                                        }
                                        else if (Convert.ToString(dc.ColumnName) == "StateName")
                                        {
                                            dictResponseData.Add(dc.ColumnName, Convert.ToString(dr[dc]));
                                        }
                                        else if (Convert.ToString(dc.ColumnName) == "CityName")
                                        {
                                            dictResponseData.Add(dc.ColumnName, Convert.ToString(dr[dc]));
                                        }
                                        else if (Convert.ToString(dc.ColumnName) == "Landmark")
                                        {
                                            dictResponseData.Add(dc.ColumnName, dr[dc]);
                                        }
                                        else if (Convert.ToString(dc.ColumnName) == "AreaName")
                                        {
                                            dictResponseData.Add(dc.ColumnName, dr[dc]);
                                        }
                                        else if (Convert.ToString(dc.ColumnName) == "Phone1")
                                        {
                                            dictResponseData.Add(dc.ColumnName, dr[dc]);
                                        }
                                        else if (Convert.ToString(dc.ColumnName) == "IsApproved")
                                        {
                                            dictResponseData.Add(dc.ColumnName, dr[dc]);
                                        }
                                        else if (Convert.ToString(dc.ColumnName) == "BestDaytoVisit")
                                        {
                                            dictResponseData.Add(dc.ColumnName, dr[dc]);
                                        }
                                    }
                                    rowsResponseData.Add(dictResponseData);
                                }

                                dict = new Dictionary<string, object>();
                                dict.Add("responseData", rowsResponseData);
                                dict.Add("Status", "success");
                                // TotalRecords is sent as a string next to the page's entries.
                                dict.Add("TotalRecords", rt_int64_totaRecordCount.ToString());

                                rowsData.Add(dict);
                                jsonString = serializer.Serialize(rowsData);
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
                    // An empty parsed request echoes the raw request text back as the error
                    // message, as in the dashboard methods.
                    throw new Exception(requestData);
                }

            }
            catch (Exception ex)
            {
                // The error output has no responseData wrapper: it is a bare array ending in the
                // error object.
                dictResponseData = new Dictionary<string, object>();
                dictResponseData.Add("Status", "error");
                dictResponseData.Add("StatusMsg", ex.Message.ToString());

                rowsResponseData.Add(dictResponseData);
                jsonString = serializer.Serialize(rowsResponseData);
            }

            return jsonString.Replace("u0026", "&");
        }
        /// <summary>
        /// Variant of BusinessPartner_Get_List_Filter_v2 that checks the session of EmployeeId but
        /// lists the partners of the employee given in BMEmployeeId, through the _RM procedure.
        /// Paging, filters, column selection and the response shape are the same as in the other
        /// method.
        /// </summary>
        public string BusinessPartner_Get_List_Filter_v2_RM(string requestData)
        {
            string jsonString = "";
            var serializer = new JavaScriptSerializer();
            var rowsResponseData = new List<Dictionary<string, object>>(); Dictionary<string, object> dictResponseData;;
            var rowsData = new List<Dictionary<string, object>>();
            try
            {
                var dict = new Dictionary<string, object>();
                DataSet dtRecords = Helper.convertJsonStringToDataSet(requestData);
                if (dtRecords.Tables[0].Rows.Count > 0)
                {
                    DataTable dtReqParam = dtRecords.Tables[0];
                    if (!dtReqParam.Columns.Contains("EmployeeId"))
                    {
                        throw new Exception("EmployeeId Missing");
                    }
                    // BMEmployeeId is required as well as EmployeeId: EmployeeId is the id whose
                    // session is checked, while BMEmployeeId is the id whose partners are listed.
                    if (!dtReqParam.Columns.Contains("BMEmployeeId"))
                    {
                        throw new Exception("BMEmployeeId Missing");
                    }
                    if (!dtReqParam.Columns.Contains("SessionID"))
                    {
                        throw new Exception("SessionId Missing");
                    }
                    if (!dtReqParam.Columns.Contains("DeviceID"))
                    {
                        throw new Exception("DeviceID Missing");
                    }
                    if (!dtReqParam.Columns.Contains("BusinessPartnerId"))
                    {
                        throw new Exception("BusinessPartnerId Missing");
                    }
                    if (!dtReqParam.Columns.Contains("PageIndex"))
                    {
                        throw new Exception("PageIndex Missing");
                    }
                    if (!dtReqParam.Columns.Contains("CustomerTypeId"))
                    {
                        throw new Exception("CustomerTypeId Missing");
                    }
                    if (!dtReqParam.Columns.Contains("IsApprovedStatus"))
                    {
                        throw new Exception("IsApprovedStatus Missing");
                    }
                    if (!dtReqParam.Columns.Contains("PreferedDay"))
                    {
                        throw new Exception("PreferedDay Missing");
                    }
                    ///Session Validation
                    string strEmployeeId = Convert.ToString(dtReqParam.Rows[0]["EmployeeId"]);
                    string strSessionId = Convert.ToString(dtReqParam.Rows[0]["SessionId"]);
                    string strBusinessPartnerId = Convert.ToString(dtReqParam.Rows[0]["BusinessPartnerId"]);

                    string[] sqlParamsE = new string[] { "@EmployeeId" };
                    object[] ValueParamsE = new object[] { strEmployeeId };

                    var sqlparamE = new List<SqlParameter>();
                    sqlparamE = SqlHelper.Set_SQL_Parameters(sqlParamsE, ValueParamsE);
                    object objEmployee = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure,
                        "Login_Get_By_EmployeeId_4_App_Authentication", sqlparamE.ToArray());

                    if (objEmployee != null)
                    {
                        string[] strEmployeeInfo = Convert.ToString(objEmployee).Split('|');
                        if (Helper.Generate_N_Validate_Session(strEmployeeInfo[0], strEmployeeInfo[1]) == strSessionId)
                        {
                            long rt_int64_totaRecordCount = 0;
                            int pageIndex = Convert.ToInt16(Convert.ToString(dtReqParam.Rows[0]["PageIndex"]));
                            int pageSize = 25;
                            string saerchText = "";
                            string preferedDay = Convert.ToString(dtReqParam.Rows[0]["PreferedDay"]);
                            int isApprovedStatus = Convert.ToInt32(dtReqParam.Rows[0]["IsApprovedStatus"]);
                            int customerTypeId = Convert.ToInt32(dtReqParam.Rows[0]["CustomerTypeId"]);
                            // Converted to Int64 straight from the cell, so a non-numeric or empty
                            // value throws here and becomes an error response.
                            long bmEmployeeId = Convert.ToInt64(dtReqParam.Rows[0]["BMEmployeeId"]);

                            // The second positional argument is bmEmployeeId rather than the
                            // caller's EmployeeId; the order of all eight values must still match
                            // the procedure's parameter list.
                            DataSet ds_Response = SqlHelper.ExecuteDataset(connString, "BusinessPartnerMaster_Get_List_4_App_By_EmployeeId_Filter_New_RM",
                                Convert.ToInt64(strBusinessPartnerId), bmEmployeeId, pageIndex, pageSize,
                                saerchText, preferedDay, isApprovedStatus, customerTypeId);

                            if (ds_Response.Tables.Count > 0 && ds_Response.Tables[0].Rows.Count > 0)
                            {
                                foreach (DataRow dr in ds_Response.Tables[0].Rows)
                                {
                                    dictResponseData = new Dictionary<string, object>();
                                    foreach (DataColumn dc in ds_Response.Tables[0].Columns)
                                    {
                                        // RecordCount handling and the column list repeat the
                                        // other partner method, so a change to the fields sent has
                                        // to be made in both methods.
                                        if (Convert.ToString(dc.ColumnName) == "RecordCount")
                                        {
                                            rt_int64_totaRecordCount = Convert.ToInt64(dr[dc]);
                                        }
                                        else if (Convert.ToString(dc.ColumnName) == "BusinessPartnerId")
                                        {
                                            dictResponseData.Add(dc.ColumnName, dr[dc]);
                                        }
                                        else if (Convert.ToString(dc.ColumnName) == "Code")
                                        {
                                            dictResponseData.Add(dc.ColumnName, dr[dc]);
                                        }
                                        else if (Convert.ToString(dc.ColumnName) == "FirstName")
                                        {
                                            dictResponseData.Add(dc.ColumnName, dr[dc]);
                                        }
                                        else if (Convert.ToString(dc.ColumnName) == "LastName")
                                        {
                                            dictResponseData.Add(dc.ColumnName, dr[dc]);
                                        }
                                        else if (Convert.ToString(dc.ColumnName) == "CustomerTypeName")
                                        {
                                            dictResponseData.Add(dc.ColumnName, dr[dc]);
                                        }
                                        else if (Convert.ToString(dc.ColumnName) == "BusinessName")
                                        {
                                            dictResponseData.Add(dc.ColumnName, Convert.ToString(dr[dc]));
                                        }
                                        else if (Convert.ToString(dc.ColumnName) == "EmailId")
                                        {
                                            dictResponseData.Add(dc.ColumnName, dr[dc]);
                                        }
                                        else if (Convert.ToString(dc.ColumnName) == "StateName")
                                        {
                                            dictResponseData.Add(dc.ColumnName, Convert.ToString(dr[dc]));
                                        }
                                        else if (Convert.ToString(dc.ColumnName) == "CityName")
                                        {
                                            dictResponseData.Add(dc.ColumnName, Convert.ToString(dr[dc]));
                                        }
                                        else if (Convert.ToString(dc.ColumnName) == "Landmark")
                                        {
                                            dictResponseData.Add(dc.ColumnName, dr[dc]);
                                        }
                                        else if (Convert.ToString(dc.ColumnName) == "AreaName")
                                        {
                                            dictResponseData.Add(dc.ColumnName, dr[dc]);
                                        }
                                        else if (Convert.ToString(dc.ColumnName) == "Phone1")
                                        {
                                            dictResponseData.Add(dc.ColumnName, dr[dc]);
                                        }
                                        else if (Convert.ToString(dc.ColumnName) == "IsApproved")
                                        {
                                            dictResponseData.Add(dc.ColumnName, dr[dc]);
                                        }
                                        else if (Convert.ToString(dc.ColumnName) == "BestDaytoVisit")
                                        {
                                            dictResponseData.Add(dc.ColumnName, dr[dc]);
                                        }
                                    }
                                    rowsResponseData.Add(dictResponseData);
                                }

                                dict = new Dictionary<string, object>();
                                dict.Add("responseData", rowsResponseData);
                                dict.Add("Status", "success");
                                // TotalRecords carries the RecordCount of the last row on this
                                // page.
                                dict.Add("TotalRecords", rt_int64_totaRecordCount.ToString());

                                rowsData.Add(dict);
                                jsonString = serializer.Serialize(rowsData);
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
                    // Empty request rows echo the request text back as StatusMsg.
                    throw new Exception(requestData);
                }

            }
            catch (Exception ex)
            {
                dictResponseData = new Dictionary<string, object>();
                dictResponseData.Add("Status", "error");
                dictResponseData.Add("StatusMsg", ex.Message.ToString());

                rowsResponseData.Add(dictResponseData);
                jsonString = serializer.Serialize(rowsResponseData);
            }

            // The final ampersand replacement applies to the success and the error text, as in the
            // other three methods.
            return jsonString.Replace("u0026", "&");
        }
		#endregion
    }
}
