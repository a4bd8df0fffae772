/*
 * Serves the app's business-partner (retailer) endpoints: registering one partner, listing one
 * page of them, listing those not already in a set the caller sends, and listing all of them. Each
 * public method turns the JSON request into a DataSet through Helper and checks that the required
 * columns exist on the first table. It then authenticates: it fetches a '|'-separated value for
 * the EmployeeId and compares the session string Helper derives from it with the SessionId sent.
 * Only after that does it call stored procedures through SqlHelper on connString. Results are
 * copied into dictionaries and serialized with JavaScriptSerializer as a one-element JSON array;
 * exceptions thrown inside the try, validation and authentication included, come back as a Status
 * "error" object. The save path runs the name-and-phone duplicate check, inserts the master row,
 * then adds the login, territory and scheme links in that order, each needing the new id.
 */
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
        #region Business Partner

        // To Save Business Partner from App
        public string BusinessPartner_Save_Via_App(string requestData)
        {
            // Registers one business partner from the first request row and replies with a JSON
            // array holding a single object. The order is: check columns, authenticate, resolve
            // the state, city and area names to ids, reject duplicates by business name and phone,
            // insert the master row, then create the follow-up rows that need the returned id.
            string responeData = "";
            // JavaScriptSerializer writes each Dictionary as a JSON object, so objRow becomes a
            // JSON array such as [{"Status":"success",...}].
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            List<Dictionary<string, object>> objRow = new List<Dictionary<string, object>>();
            List<Dictionary<string, object>> tableRows = new List<Dictionary<string, object>>();

            try
            {
                // Only the first table and its first row are read. JSON that yields no table makes
                // Tables[0] throw, and the catch below turns that into an error reply like any
                // other failure.
                DataSet dsRequest = Helper.convertJsonStringToDataSet(requestData);

                if (dsRequest.Tables[0].Rows.Count > 0)
                {
                    DataTable dtRequest = dsRequest.Tables[0];

                    // The checks run in a fixed order and stop at the first absent column, so a
                    // request missing both Code and Phone1 reports only "Code Missing". They test
                    // that a column exists, not its value, so an empty value passes here and is
                    // only handled, or rejected, at conversion further down.
                    if (!dtRequest.Columns.Contains("EmployeeId"))
                    {
                        throw new Exception("EmployeeId Missing");
                    }
                    else if (!dtRequest.Columns.Contains("SessionID"))
                    {
                        throw new Exception("SessionId Missing");
                    }
                    else if (!dtRequest.Columns.Contains("DeviceID"))
                    {
                        throw new Exception("DeviceID Missing");
                    }
                    else if (!dtRequest.Columns.Contains("BusinessPartnerId"))
                    {
                        throw new Exception("BusinessPartnerId Missing");
                    }
                    else if (!dtRequest.Columns.Contains("Code"))
                    {
                        throw new Exception("Code Missing");
                    }
                    else if (!dtRequest.Columns.Contains("FirstName"))
                    {
                        throw new Exception("FirstName Missing");
                    }
                    else if (!dtRequest.Columns.Contains("MiddleName"))
                    {
                        throw new Exception("MiddleName Missing");
                    }
                    else if (!dtRequest.Columns.Contains("LastName"))
                    {
                        throw new Exception("LastName Missing");
                    }
                    else if (!dtRequest.Columns.Contains("CustomerTypeId"))
                    {
                        throw new Exception("CustomerTypeId Missing");
                    }
                    else if (!dtRequest.Columns.Contains("RegistrationDate"))
                    {
                        throw new Exception("RegistrationDate Missing");
                    }
                    else if (!dtRequest.Columns.Contains("SchemeOpted"))
                    {
                        throw new Exception("SchemeOpted Missing");
                    }
                    else if (!dtRequest.Columns.Contains("BusinessName"))
                    {
                        throw new Exception("BusinessName Missing");
                    }
                    else if (!dtRequest.Columns.Contains("Phone1"))
                    {
                        throw new Exception("Phone1 Missing");
                    }
                    else if (!dtRequest.Columns.Contains("Phone2"))
                    {
                        throw new Exception("Phone2 Missing");
                    }
                    else if (!dtRequest.Columns.Contains("Address1"))
                    {
                        throw new Exception("Address1 Missing");
                    }
                    else if (!dtRequest.Columns.Contains("Address2"))
                    {
                        throw new Exception("Address2 Missing");
                    }
                    else if (!dtRequest.Columns.Contains("Landmark"))
                    {
                        throw new Exception("Landmark Missing");
                    }
                    else if (!dtRequest.Columns.Contains("StateName"))
                    {
                        throw new Exception("StateName Missing");
                    }
                    else if (!dtRequest.Columns.Contains("CityName"))
                    {
                        throw new Exception("CityName Missing");
                    }
                    else if (!dtRequest.Columns.Contains("PinCode"))
                    {
                        throw new Exception("PinCode Missing");
                    }
                    else if (!dtRequest.Columns.Contains("CityAreaName"))
                    {
                        throw new Exception("CityAreaName Missing");
                    }
                    else if (!dtRequest.Columns.Contains("Latitude"))
                    {
                        throw new Exception("Latitude Missing");
                    }
                    else if (!dtRequest.Columns.Contains("Longitude"))
                    {
                        throw new Exception("Longitude Missing");
                    }
                    else if (!dtRequest.Columns.Contains("PANCardNo"))
                    {
                        throw new Exception("PANCardNo Missing");
                    }
                    else if (!dtRequest.Columns.Contains("DLNo"))
                    {
                        throw new Exception("DLNo Missing");
                    }
                    else if (!dtRequest.Columns.Contains("EmailId"))
                    {
                        throw new Exception("EmailId Missing");
                    }
                    else if (!dtRequest.Columns.Contains("BestDaytoVisit"))
                    {
                        throw new Exception("BestDaytoVisit Missing");
                    }
                    else if (!dtRequest.Columns.Contains("BusinessCapacity"))
                    {
                        throw new Exception("BusinessCapacity Missing");
                    }
                    else if (!dtRequest.Columns.Contains("Classification"))
                    {
                        throw new Exception("Classification Missing");
                    }
                    else if (!dtRequest.Columns.Contains("CreditDays"))
                    {
                        throw new Exception("CreditDays Missing");
                    }
                    else if (!dtRequest.Columns.Contains("CreditLimit"))
                    {
                        throw new Exception("CreditLimit Missing");
                    }
                    else if (!dtRequest.Columns.Contains("SiteLocation"))
                    {
                        throw new Exception("SiteLocation Missing");
                    }
                    else if (!dtRequest.Columns.Contains("CaptureLocation"))
                    {
                        throw new Exception("CaptureLocation Missing");
                    }
                    else if (!dtRequest.Columns.Contains("SchemeId"))
                    {
                        throw new Exception("SchemeId Missing");
                    }
                    // BisinessPartner Details
                    string EmployeeId = Convert.ToString(dtRequest.Rows[0]["EmployeeId"]);
                    // DataTable column lookups fall back to ignoring case when there is no exact
                    // match, so the check for "SessionID" above and this read of "SessionId" reach
                    // the same column.
                    string SessionId = Convert.ToString(dtRequest.Rows[0]["SessionId"]);
                    // Every field is first read as a string through Convert.ToString, which turns
                    // DBNull into an empty string. Numeric fields are parsed only later, at
                    // Convert.ToInt16 or Convert.ToInt64. An empty or non-numeric
                    // BusinessPartnerId, EmployeeId or CustomerTypeId throws FormatException there
                    // and ends as an error reply.
                    string BusinessPartnerId = Convert.ToString(dtRequest.Rows[0]["BusinessPartnerId"]);
                    string BusinessPartnerCode = Convert.ToString(dtRequest.Rows[0]["Code"]);
                    string FirstName = Convert.ToString(dtRequest.Rows[0]["FirstName"]);
                    string MiddleName = Convert.ToString(dtRequest.Rows[0]["MiddleName"]);
                    string LastName = Convert.ToString(dtRequest.Rows[0]["LastName"]);
                    string CustomerTypeId = Convert.ToString(dtRequest.Rows[0]["CustomerTypeId"]);
                    string RegistrationDate = Convert.ToString(dtRequest.Rows[0]["RegistrationDate"]);
                    string SchemeOpted = Convert.ToString(dtRequest.Rows[0]["SchemeOpted"]);
                    string BusinessName = Convert.ToString(dtRequest.Rows[0]["BusinessName"]);
                    string Phone1 = Convert.ToString(dtRequest.Rows[0]["Phone1"]);
                    string Phone2 = Convert.ToString(dtRequest.Rows[0]["Phone2"]);
                    string Address1 = Convert.ToString(dtRequest.Rows[0]["Address1"]);
                    string Address2 = Convert.ToString(dtRequest.Rows[0]["Address2"]);
                    string Landmark = Convert.ToString(dtRequest.Rows[0]["Landmark"]);
                    string State = Convert.ToString(dtRequest.Rows[0]["StateName"]);
                    string City = Convert.ToString(dtRequest.Rows[0]["CityName"]);
                    string Pincode = Convert.ToString(dtRequest.Rows[0]["PinCode"]);
                    string AreaTerritory = Convert.ToString(dtRequest.Rows[0]["CityAreaName"]);
                    string Latitude = Convert.ToString(dtRequest.Rows[0]["Latitude"]);
                    string Longitude = Convert.ToString(dtRequest.Rows[0]["Longitude"]);
                    string PANCardNo = Convert.ToString(dtRequest.Rows[0]["PANCardNo"]);
                    string DLNo = Convert.ToString(dtRequest.Rows[0]["DLNo"]);
                    // Remark is a fixed text, not a request field, so every registration made
                    // through this method is stored with the same remark.
                    string Remark = "Retailer Registered via APP";
                    string EmailId = Convert.ToString(dtRequest.Rows[0]["EmailId"]);
                    string BestDaytoVisit = Convert.ToString(dtRequest.Rows[0]["BestDaytoVisit"]);
                    string BusinessCapacity = Convert.ToString(dtRequest.Rows[0]["BusinessCapacity"]);
                    string Clasification = Convert.ToString(dtRequest.Rows[0]["Classification"]);
                    string CreditDays = Convert.ToString(dtRequest.Rows[0]["CreditDays"]);
                    string CreditLimit = Convert.ToString(dtRequest.Rows[0]["CreditLimit"]);
                    string SiteLocation = Convert.ToString(dtRequest.Rows[0]["SiteLocation"]);
                    string CaptureLocation = Convert.ToString(dtRequest.Rows[0]["CaptureLocation"]);
                    // SchemeId must exist as a column, but its value may be empty: empty becomes
                    // 0, which later skips the scheme link. Any other value must parse as a long,
                    // so "3" gives 3 and "abc" throws FormatException.
                    long SchemeId = Convert.ToString(dtRequest.Rows[0]["SchemeId"]) == "" ? 0 : Convert.ToInt64(dtRequest.Rows[0]["SchemeId"]);
                    // TerritoryMarketDetailId is the only field whose column may be absent: then
                    // it is 0 and the territory link is skipped. If the column is present, its
                    // value must convert to a long, and an empty or null value throws.
                    long TerritoryMarketDetailId = dtRequest.Columns.Contains("TerritoryMarketDetailId") ? Convert.ToInt64(dtRequest.Rows[0]["TerritoryMarketDetailId"]) : 0;

                    // Authentication starts by looking up a scalar for the employee through a
                    // one-parameter stored procedure call.
                    string[] paramName = new string[] { "@EmployeeId" };
                    object[] paramValue = new object[] { EmployeeId };
                    List<SqlParameter> para = new List<SqlParameter>();
                    para = SqlHelper.Set_SQL_Parameters(paramName, paramValue);
                    // A null result means no matching login and leads to the "Invalid SessionId or
                    // EmployeeId." error below.
                    object devId = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", para.ToArray());

                    if (devId != null)
                    {
                        // The state, city and area names become ids through Helper. Each lookup is
                        // scoped by the one before it (the city within StateId, the area within
                        // CityId), so these three calls must stay in this order.
                        long StateId = Helper.State_Id_Get_By_StateName(connString, State, Convert.ToInt64(EmployeeId));
                        long CityId = Helper.City_Id_Get_By_CityName(connString, City, StateId, Convert.ToInt64(EmployeeId));
                        long CityAreaId = Helper.CityArea_Id_Get_By_CityAreaName(connString, AreaTerritory, CityId, Convert.ToInt64(EmployeeId));

                        // The stored value is expected to hold at least two parts joined by '|'.
                        // With fewer parts, DevId[1] throws IndexOutOfRangeException, which is
                        // reported as an error reply.
                        string[] DevId = Convert.ToString(devId).Split('|');
                        string strSessionId = Helper.Generate_N_Validate_Session(DevId[0], DevId[1]);
                        // The string from Helper must equal the client's SessionId exactly; string
                        // == is ordinal and case-sensitive, so a difference only in case is
                        // rejected.
                        if (strSessionId == SessionId)
                        {
                            // For scheme & From BusinessPartner
                            bool IsSchemeOpted = SchemeOpted == "Yes" ? true : false;

                            // The duplicate check sends the incoming BusinessPartnerId with
                            // BusinessName and Phone1; the stored procedure decides what counts as
                            // a match. This code treats any result above zero as a duplicate.
                            // Zero, a negative value or a null scalar (converted to 0) lets the
                            // save go ahead.
                            int check_duplicate = BusinessPartner_CheckDuplicate_BName_N_MobileNo(Convert.ToInt64(BusinessPartnerId), BusinessName, Phone1);
                            
                            if (check_duplicate <= 0)
                            {
                                // RegistrationDate must match "dd/MM/yyyy" exactly: two-digit day,
                                // two-digit month and four-digit year separated by slashes. It is
                                // parsed with the invariant culture, so the server locale cannot
                                // change its meaning. A one-digit day or another separator throws
                                // FormatException.
                                DateTime datereg = DateTime.ParseExact(RegistrationDate, "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture);

                                // The name and value arrays are parallel: the value at each index
                                // belongs to the name at the same index. Adding or removing a
                                // field means editing both arrays at the same position.
                                // @AreaTerritoryId is sent as the literal 0, and the area id
                                // resolved from CityAreaName goes to @CityAreaId instead.
                                string[] paramName1 = new string[] { "@BusinessPartnerId", "@Code", "@FirstName", "@MiddleName", "@LastName", "@CustomerType", "@RegistrationDate", "@SchemeOpted", "@BusinessName", "@Phone1", "@Phone2", "@Address1", "@Address2", "@Landmark", "@StateId", "@CityId", "@PinCode", "@AreaTerritoryId", "@CityAreaId", "@Latitude", "@Longitude", "@PANCardNo", "@DLNo", "@Remark", "@EmployeeId", "@EmailId", "@BestDaytoVisit", "@BusinessCapacity", "@Clasification", "@CreditDays", "@CreditLimit", "@SiteLocation", "@CaptureLocation", "@SchemeId" };
                                // BusinessPartnerId and EmployeeId are converted to long here and
                                // CustomerTypeId to short, so a type id above 32767 throws
                                // OverflowException. SchemeOpted goes as the boolean computed
                                // above, which is true only for the exact text "Yes", so "yes"
                                // stores false. The location, identity and credit fields go as the
                                // strings received.
                                object[] paramValue1 = new object[] { Convert.ToInt64(BusinessPartnerId), BusinessPartnerCode, FirstName, MiddleName, LastName, Convert.ToInt16(CustomerTypeId), datereg, IsSchemeOpted, BusinessName, Phone1, Phone2, Address1, Address2, Landmark, Convert.ToInt64(StateId), Convert.ToInt64(CityId), Pincode, 0, Convert.ToInt64(CityAreaId), Latitude, Longitude, PANCardNo, DLNo, Remark, Convert.ToInt64(EmployeeId), EmailId, BestDaytoVisit, BusinessCapacity, Clasification, CreditDays, CreditLimit, SiteLocation, CaptureLocation, SchemeId };
                                List<SqlParameter> para1 = new List<SqlParameter>();
                                para1 = SqlHelper.Set_SQL_Parameters(paramName1, paramValue1);
                                // The save procedure's scalar is taken as the partner id. A null
                                // scalar converts to 0, which skips the three follow-up steps
                                // below, yet the reply still reports success with "0".
                                long businessPartnerId = Convert.ToInt64(SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "BusinessPartnerMaster_Save", para1.ToArray()));

                                // To BusinessPartner_Login
                                if (businessPartnerId > 0)
                                {
                                    // Creates the login row with an empty password string. This
                                    // call is outside the inner try, so if it fails the exception
                                    // reaches the outer catch after the master row is already
                                    // saved, and the client gets an error reply for a partner that
                                    // now exists.
                                    string[] paramName2 = new string[] { "@BusinessPartnerId", "@Password", "Remark" };
                                    object[] paramValue2 = new object[] { businessPartnerId, Convert.ToString(""), "Business Partner Login Created" };
                                    para = new List<SqlParameter>();
                                    para = SqlHelper.Set_SQL_Parameters(paramName2, paramValue2);
                                    SqlHelper.ExecuteNonQuery(connString, CommandType.StoredProcedure, "BusinessPartner_Login_Save", para.ToArray());

                                    // To Territory_MarketDetail_BusinessPartner
                                    if (TerritoryMarketDetailId > 0)
                                    {
                                        // Links the partner to the territory market detail,
                                        // passing the customer type again as a short and false as
                                        // the last value. The values are given without names, so
                                        // their order is what ties them to the procedure.
                                        SqlHelper.ExecuteNonQuery(connString, "Territory_MarketDetail_BusinessPartner_Save", TerritoryMarketDetailId, businessPartnerId, Convert.ToInt16(CustomerTypeId), false);
                                    }

                                    // To BusinessPartner_Schemes
                                    if (SchemeId > 0)
                                    {
                                        // The scheme link has its own try with an empty catch. A
                                        // failure while generating the code or saving the link is
                                        // dropped, and the reply still reports success.
                                        try
                                        {
                                            // The scheme code is a 15-character value from
                                            // Helper's GUID-based generator, uppercased. It is
                                            // stored with the time from Helper.getIndianTime, not
                                            // with the RegistrationDate sent by the app.
                                            string unqCode = Helper.GetRandomPasswordUsingGUID(15).ToUpper();                   // Generate Unique No.
                                            DateTime regDate = Helper.getIndianTime();
                                            SqlHelper.ExecuteNonQuery(connString, "BusinessPartner_Schemes_Save", businessPartnerId, SchemeId, unqCode, regDate, false);
                                        }
                                        catch (Exception e1)
                                        {
                                        }
                                    }
                                }

                                // On success the reply looks like
                                // [{"Status":"success","StatusMsg":"Retailer successfully
                                // created","BusinessPartnerId":"57"}], with the id sent as a
                                // string.
                                Dictionary<string, object> responeRow = new Dictionary<string, object>();
                                responeRow.Add("Status", "success");
                                responeRow.Add("StatusMsg", "Retailer successfully created");
                                responeRow.Add("BusinessPartnerId", Convert.ToString(businessPartnerId));

                                objRow.Add(responeRow);
                                responeData = serializer.Serialize(objRow);
                            }
                            else
                            {
                                // A positive duplicate result ends here, before anything is
                                // written to the database.
                                throw new Exception("Retailer already exists for selected State and City");
                            }
                        }
                        else
                        {
                            // The employee was found, but the derived session string differs from
                            // the one the client sent.
                            throw new Exception("Invalid SessionId or SessionId is not valid.");
                        }
                    }
                    else
                    {
                        // No row came back for the EmployeeId, so the request is refused before
                        // any partner data is touched.
                        throw new Exception("Invalid SessionId or EmployeeId.");
                    }
                }
                else
                {
                    // When the first table has no rows, the raw request JSON itself becomes the
                    // error message sent back.
                    throw new Exception(requestData);
                }
            }
            catch (Exception e)
            {
                // Every exception thrown inside the try lands here, including the column checks,
                // authentication failures and conversion errors. It is returned as
                // [{"Status":"error","StatusMsg":"<message>"}] instead of being thrown to the
                // caller.
                Dictionary<string, object> responeRow = new Dictionary<string, object>();
                responeRow.Add("Status", "error");
                responeRow.Add("StatusMsg", e.Message.ToString());
                objRow.Add(responeRow);
                responeData = serializer.Serialize(objRow);
            }
            return responeData;
        }

        /// <summary>
        /// Sends the partner id, code, business name, state id and city id to the code-and-name
        /// duplicate procedure and returns its scalar as an int. A null scalar becomes 0. The value
        /// passes through Convert.ToInt16, so a result outside the Int16 range throws
        /// OverflowException.
        /// </summary>
        protected int BusinessPartner_CheckDuplicate(long BusinessPartnerId, string Code, string BusinessName, long StateId, long CityId)
        {
            string[] paramName = new string[] { "@BusinessPartnerId", "@Code", "@BusinessName", "@StateId", "@CityId" };
            object[] paramValue = new object[] { BusinessPartnerId, Code, BusinessName, StateId, CityId };
            List<SqlParameter> para = new List<SqlParameter>();
            para = SqlHelper.Set_SQL_Parameters(paramName, paramValue);
            object returnValue = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "BusinessPartnerMaster_CheckDuplicate", para.ToArray());
            return Convert.ToInt16(returnValue);
        }

        /// <summary>
        /// Used by the save method before inserting. It sends the partner id, business name and
        /// first phone number, and converts the scalar the same way as the check above: null gives
        /// 0 and values outside the Int16 range throw.
        /// </summary>
        protected int BusinessPartner_CheckDuplicate_BName_N_MobileNo(long BusinessPartnerId, string BusinessName, string phone1)
        {
            string[] paramName = new string[] { "@BusinessPartnerId", "@BusinessName", "@Phone1" };
            object[] paramValue = new object[] { BusinessPartnerId, BusinessName, phone1 };
            List<SqlParameter> para = new List<SqlParameter>();
            para = SqlHelper.Set_SQL_Parameters(paramName, paramValue);
            object returnValue = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "BusinessPartnerMaster_CheckDuplicate_BName_N_MobileNo", para.ToArray());
            return Convert.ToInt16(returnValue);
        }

        // To Get Business Partner List
        public string BusinessPartner_Get_List(string requestData)
        {
            // Returns one page of up to 25 partners for an employee, filtered by SearchText. Only
            // listed columns are copied, and a total count is added for paging.
            string responeData = "";
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            List<Dictionary<string, object>> objRow = new List<Dictionary<string, object>>();
            // tableRow is created fresh for each result row, so every row in tableRows is its own
            // dictionary.
            Dictionary<string, object> tableRow;
            List<Dictionary<string, object>> tableRows = new List<Dictionary<string, object>>();

            try
            {
                DataSet dsRequest = Helper.convertJsonStringToDataSet(requestData);

                // As in the save method, an empty first table makes the raw request text the error
                // message.
                if (dsRequest.Tables[0].Rows.Count > 0)
                {
                    DataTable dtRequest = dsRequest.Tables[0];

                    // The presence checks stop at the first missing column. SearchText and
                    // PageIndex must exist as columns, but an empty PageIndex still fails later at
                    // Convert.ToInt16.
                    if (!dtRequest.Columns.Contains("EmployeeId"))
                    {
                        throw new Exception("EmployeeId Missing");
                    }
                    else if (!dtRequest.Columns.Contains("SessionID"))
                    {
                        throw new Exception("SessionId Missing");
                    }
                    else if (!dtRequest.Columns.Contains("DeviceID"))
                    {
                        throw new Exception("DeviceID Missing");
                    }
                    else if (!dtRequest.Columns.Contains("BusinessPartnerId"))
                    {
                        throw new Exception("BusinessPartnerId Missing");
                    }
                    else if (!dtRequest.Columns.Contains("SearchText"))
                    {
                        throw new Exception("SearchText Missing");
                    }
                    else if (!dtRequest.Columns.Contains("PageIndex"))
                    {
                        throw new Exception("PageIndex Missing");
                    }

                    string EmployeeId = Convert.ToString(dtRequest.Rows[0]["EmployeeId"]);
                    string SessionId = Convert.ToString(dtRequest.Rows[0]["SessionId"]);
                    string BusinessPartnerId = Convert.ToString(dtRequest.Rows[0]["BusinessPartnerId"]);
                    // RecordCount is filled from a RecordCount column in the result rows and sent
                    // as TotalRecords. It stays 0 if the procedure returns no such column.
                    long RecordCount = 0;

                    string[] paramName = new string[] { "@EmployeeId" };
                    object[] paramValue = new object[] { EmployeeId };
                    List<SqlParameter> para = new List<SqlParameter>();
                    para = SqlHelper.Set_SQL_Parameters(paramName, paramValue);
                    object devId = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", para.ToArray());

                    // Same authentication as the save method: a null lookup result is refused;
                    // otherwise the first two '|' parts give the session string that must equal
                    // SessionId.
                    if (devId != null)
                    {
                        string[] DevId = Convert.ToString(devId).Split('|');
                        string strSessionId = Helper.Generate_N_Validate_Session(DevId[0], DevId[1]);
                        if (strSessionId == SessionId)
                        {
                            // PageIndex is parsed through Convert.ToInt16, so it must be a whole
                            // number between -32768 and 32767. The page size is fixed here at 25
                            // and cannot be set from the request.
                            int PageIndex = Convert.ToInt16(Convert.ToString(dtRequest.Rows[0]["PageIndex"]));
                            int PageSize = 25;
                            string SearchText = Convert.ToString(dtRequest.Rows[0]["SearchText"]);

                            // The arguments go in this order: partner id, employee id, page index,
                            // page size, search text. Both id strings must parse as long, or
                            // FormatException ends the request.
                            DataSet dsBusinessPartnerList = SqlHelper.ExecuteDataset(connString, "BusinessPartnerMaster_Get_List_4_App_By_EmployeeId", Convert.ToInt64(BusinessPartnerId), Convert.ToInt64(EmployeeId), PageIndex, PageSize, SearchText);
                            // A result with no tables, or an empty first table, is reported as the
                            // error "No Records Found." rather than as an empty success list. The
                            // client has to read that message as an empty page.
                            if (dsBusinessPartnerList.Tables.Count > 0 && dsBusinessPartnerList.Tables[0].Rows.Count > 0)
                            {
                                DataTable dtBusinessPartnerList = dsBusinessPartnerList.Tables[0];

                                foreach (DataRow dr in dtBusinessPartnerList.Rows)
                                {
                                    tableRow = new Dictionary<string, object>();

                                    // Columns are copied through a whitelist. Each listed name is
                                    // added under its own name, RecordCount is lifted out as the
                                    // total, and any other column the procedure returns is
                                    // dropped. BusinessName, StateName and CityName go through
                                    // Convert.ToString, so DBNull becomes an empty string; the
                                    // other fields keep their database values.
                                    foreach (DataColumn dc in dtBusinessPartnerList.Columns)
                                    {
                                        if (Convert.ToString(dc.ColumnName) == "RecordCount")
                                        {
                                            // The total is read on every row and the last row's
                                            // value is kept. If each row holds the full match
                                            // count, say 130, TotalRecords becomes "130" although
                                            // only 25 rows are sent.
                                            RecordCount = Convert.ToInt64(dr[dc]);
                                        }
                                        else if (Convert.ToString(dc.ColumnName) == "BusinessPartnerId")
                                        {
                                            tableRow.Add(dc.ColumnName, dr[dc]);
                                        }
                                        else if (Convert.ToString(dc.ColumnName) == "Code")
                                        {
                                            tableRow.Add(dc.ColumnName, dr[dc]);
                                        }
                                        else if (Convert.ToString(dc.ColumnName) == "FirstName")
                                        {
                                            tableRow.Add(dc.ColumnName, dr[dc]);
                                        }
                                        else if (Convert.ToString(dc.ColumnName) == "LastName")
                                        {
                                            tableRow.Add(dc.ColumnName, dr[dc]);
                                        }
                                        else if (Convert.ToString(dc.ColumnName) == "CustomerTypeName")
                                        {
                                            tableRow.Add(dc.ColumnName, dr[dc]);
                                        }
                                        else if (Convert.ToString(dc.ColumnName) == "BusinessName")
                                        {
                                            tableRow.Add(dc.ColumnName, Convert.ToString(dr[dc]));
                                        }
                                        else if (Convert.ToString(dc.ColumnName) == "EmailId")
                                        {
                                            tableRow.Add(dc.ColumnName, dr[dc]);
                                        }
                                        else if (Convert.ToString(dc.ColumnName) == "Latitude")
                                        {
                                            tableRow.Add(dc.ColumnName, dr[dc]);
                                        }
                                        else if (Convert.ToString(dc.ColumnName) == "Longitude")
                                        {
                                            tableRow.Add(dc.ColumnName, dr[dc]);
                                        }
                                        else if (Convert.ToString(dc.ColumnName) == "StateName")
                                        {
                                            tableRow.Add(dc.ColumnName, Convert.ToString(dr[dc]));
                                        }
                                        else if (Convert.ToString(dc.ColumnName) == "CityName")
                                        {
                                            tableRow.Add(dc.ColumnName, Convert.ToString(dr[dc]));
                                        }
                                        else if (Convert.ToString(dc.ColumnName) == "Landmark")
                                        {
                                            tableRow.Add(dc.ColumnName, dr[dc]);
                                        }
                                        else if (Convert.ToString(dc.ColumnName) == "AreaName")
                                        {
                                            tableRow.Add(dc.ColumnName, dr[dc]);
                                        }
                                        else if (Convert.ToString(dc.ColumnName) == "Phone1")
                                        {
                                            tableRow.Add(dc.ColumnName, dr[dc]);
                                        }
                                        else if (Convert.ToString(dc.ColumnName) == "IsApproved")
                                        {
                                            tableRow.Add(dc.ColumnName, dr[dc]);
                                        }
                                        else if (Convert.ToString(dc.ColumnName) == "BestDaytoVisit")
                                        {
                                            tableRow.Add(dc.ColumnName, dr[dc]);
                                        }
                                        else if (Convert.ToString(dc.ColumnName) == "IsDelete")
                                        {
                                            tableRow.Add(dc.ColumnName, dr[dc]);
                                        }
                                    }

                                    tableRows.Add(tableRow);
                                }

                                // The success reply has the shape
                                // [{"responseData":[...rows...],"Status":"success","TotalRecords":"130"}],
                                // with the total sent as a string.
                                Dictionary<string, object> responeRow = new Dictionary<string, object>();

                                responeRow.Add("responseData", tableRows);
                                responeRow.Add("Status", "success");
                                responeRow.Add("TotalRecords", Convert.ToString(RecordCount));

                                objRow.Add(responeRow);
                                responeData = serializer.Serialize(objRow);
                                responeData = responeData.Replace("\\u0026", "&");
                            }
                            else
                            {
                                // An empty result is sent as an error reply, not as an empty
                                // success list.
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
                // Failures here, including "No Records Found." and the session errors, use the
                // same one-object error shape as the save method.
                Dictionary<string, object> responeRow = new Dictionary<string, object>();
                responeRow.Add("Status", "error");
                responeRow.Add("StatusMsg", e.Message.ToString());
                objRow.Add(responeRow);
                responeData = serializer.Serialize(objRow);
            }
            return responeData.Replace("u0026", "&");
        }

        // To Get Business Partner List for FieldVisit
        public string BusinessPartner_Get_List_4_FieldVisit(string requestData)
        {
            // Lists the employee's partners that match SearchText, leaving out every partner whose
            // id appears in the request's BusinessPartnerList table. Each returned partner carries
            // a reduced set of fields.
            string responeData = "";
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            List<Dictionary<string, object>> objRow = new List<Dictionary<string, object>>();
            Dictionary<string, object> tableRow;
            List<Dictionary<string, object>> tableRows = new List<Dictionary<string, object>>();

            try
            {
                DataSet dsRequest = Helper.convertJsonStringToDataSet(requestData);
                if (dsRequest.Tables[0].Rows.Count > 0)
                {
                    // Besides the first table, the request must contain a table named
                    // BusinessPartnerList. If the JSON has none, this is null and the column check
                    // below throws NullReferenceException, which comes back as an error with that
                    // exception's message.
                    DataTable dtBusinessPartnerList = dsRequest.Tables["BusinessPartnerList"];
                    DataTable dtRequest = dsRequest.Tables[0];

                    // EmployeeId, SessionID, DeviceID and SearchText are checked on the first
                    // table, and BusinessPartnerId on the list table. Only the first one missing
                    // is reported.
                    if (!dtRequest.Columns.Contains("EmployeeId"))
                    {
                        throw new Exception("EmployeeId Missing");
                    }
                    else if (!dtRequest.Columns.Contains("SessionID"))
                    {
                        throw new Exception("SessionId Missing");
                    }
                    else if (!dtRequest.Columns.Contains("DeviceID"))
                    {
                        throw new Exception("DeviceID Missing");
                    }
                    else if (!dtRequest.Columns.Contains("SearchText"))
                    {
                        throw new Exception("SearchText Missing");
                    }
                    else if (!dtBusinessPartnerList.Columns.Contains("BusinessPartnerId"))
                    {
                        throw new Exception("BusinessPartnerId Missing in Business Partner List");
                    }

                    string EmployeeId = Convert.ToString(dtRequest.Rows[0]["EmployeeId"]);
                    string SessionId = Convert.ToString(dtRequest.Rows[0]["SessionId"]);
                    // strBusinessPartner collects the ids to leave out as one comma-joined string.
                    // It is built only after the session check passes.
                    string strBusinessPartner = "";
                    long RecordCount = 0;

                    string[] paramName = new string[] { "@EmployeeId" };
                    object[] paramValue = new object[] { EmployeeId };
                    List<SqlParameter> para = new List<SqlParameter>();
                    para = SqlHelper.Set_SQL_Parameters(paramName, paramValue);
                    // Same employee lookup and '|' session check as the other endpoints; nothing
                    // is queried for partners until both pass.
                    object devId = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", para.ToArray());

                    if (devId != null)
                    {
                        string[] DevId = Convert.ToString(devId).Split('|');
                        string strSessionId = Helper.Generate_N_Validate_Session(DevId[0], DevId[1]);
                        if (strSessionId == SessionId)
                        {
                            // The ids from BusinessPartnerList are joined in row order, so rows
                            // holding 7, 12 and 12 give "7,12,12". Repeated ids are kept, which
                            // does not change the membership test below.
                            foreach (DataRow dr in dtBusinessPartnerList.Rows)
                            {
                                strBusinessPartner = strBusinessPartner.Length == 0 ? Convert.ToString(dr["BusinessPartnerId"]) : strBusinessPartner + "," + Convert.ToString(dr["BusinessPartnerId"]);
                            }

                            string SearchText = Convert.ToString(dtRequest.Rows[0]["SearchText"]);

                            // Splitting on ',' turns the joined string back into the exclusion
                            // array, e.g. ["7","12","12"]. An empty list table leaves the string
                            // empty, and the split gives one empty entry, so only a result id that
                            // converts to an empty string would be left out.
                            string[] strBusinessPartnerDistinct = strBusinessPartner.Split(',');
                                                        
                            // This search takes only the employee id and SearchText and has no
                            // paging. Every matching row comes back and is then filtered in
                            // memory.
                            DataSet dsBusinessPartner = SqlHelper.ExecuteDataset(connString, "BusinessPartnerMaster_Get_List_4_App_By_EmployeeId_4_FieldVisit", Convert.ToInt64(EmployeeId), SearchText);
                            if (dsBusinessPartner.Tables.Count > 0 && dsBusinessPartner.Tables[0].Rows.Count > 0)
                            {
                                DataTable dtBusinessPartner = dsBusinessPartner.Tables[0];

                                foreach (DataRow dr in dtBusinessPartner.Rows)
                                {
                                    // Exclusion compares strings exactly with LINQ Contains, so an
                                    // id must be written the same way on both sides: "12" leaves
                                    // out partner 12, but "012" would not.
                                    if (!strBusinessPartnerDistinct.Contains(Convert.ToString(dr["BusinessPartnerId"])))
                                    {
                                        tableRow = new Dictionary<string, object>();
                                        
                                        // BusinessPartnerId and BusinessName are sent as strings;
                                        // the other fields keep their database values.
                                        // CustomerTypeId is included here, unlike in the paged
                                        // list.
                                        tableRow.Add("BusinessPartnerId", Convert.ToString(dr["BusinessPartnerId"]));
                                        tableRow.Add("Code", dr["Code"]);
                                        tableRow.Add("FirstName", dr["FirstName"]);
                                        tableRow.Add("LastName", dr["LastName"]);
                                        tableRow.Add("CustomerTypeName", dr["CustomerTypeName"]);
                                        tableRow.Add("BusinessName", Convert.ToString(dr["BusinessName"]));
                                        tableRow.Add("Phone1", dr["Phone1"]);
                                        tableRow.Add("IsApproved", dr["IsApproved"]);
                                        tableRow.Add("CustomerTypeId", dr["CustomerTypeId"]);
                                        // When the area is DBNull the row's StateName is used
                                        // instead, so a partner without an area shows its state
                                        // name.
                                        tableRow.Add("AreaName", dr["AreaName"] == DBNull.Value ? dr["StateName"] : dr["AreaName"]);

                                        tableRows.Add(tableRow);
                                    }
                                }

                                // If every match was left out, the reply is still a success with
                                // an empty responseData list. An empty query result instead gives
                                // "No Records Found."
                                Dictionary<string, object> responeRow = new Dictionary<string, object>();

                                responeRow.Add("responseData", tableRows);
                                responeRow.Add("Status", "success");
                                responeRow.Add("TotalRecords", Convert.ToString(RecordCount));

                                objRow.Add(responeRow);
                                responeData = serializer.Serialize(objRow);
                                // Restores plain ampersands in the serialized text, as in the
                                // paged list.
                                responeData = responeData.Replace("\\u0026", "&");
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
                Dictionary<string, object> responeRow = new Dictionary<string, object>();
                responeRow.Add("Status", "error");
                responeRow.Add("StatusMsg", e.Message.ToString());
                objRow.Add(responeRow);
                responeData = serializer.Serialize(objRow);
            }
            return responeData.Replace("u0026", "&");
        }

        // To Get ALL Business Partner List
        public string BusinessPartner_Get_List_All(string requestData)
        {
            // Returns every partner for the employee, with no search or paging. Only the id, first
            // and last names, business name, customer type name and area are included.
            string responeData = "";
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            List<Dictionary<string, object>> objRow = new List<Dictionary<string, object>>();
            Dictionary<string, object> tableRow;
            List<Dictionary<string, object>> tableRows = new List<Dictionary<string, object>>();

            try
            {
                DataSet dsRequest = Helper.convertJsonStringToDataSet(requestData);

                if (dsRequest.Tables[0].Rows.Count > 0)
                {
                    DataTable dtRequest = dsRequest.Tables[0];

                    // Only EmployeeId, SessionID and DeviceID are required here, because the query
                    // needs nothing but the employee.
                    if (!dtRequest.Columns.Contains("EmployeeId"))
                    {
                        throw new Exception("EmployeeId Missing");
                    }
                    else if (!dtRequest.Columns.Contains("SessionID"))
                    {
                        throw new Exception("SessionId Missing");
                    }
                    else if (!dtRequest.Columns.Contains("DeviceID"))
                    {
                        throw new Exception("DeviceID Missing");
                    }

                    string EmployeeId = Convert.ToString(dtRequest.Rows[0]["EmployeeId"]);
                    string SessionId = Convert.ToString(dtRequest.Rows[0]["SessionId"]);

                    string[] paramName = new string[] { "@EmployeeId" };
                    object[] paramValue = new object[] { EmployeeId };
                    List<SqlParameter> para = new List<SqlParameter>();
                    para = SqlHelper.Set_SQL_Parameters(paramName, paramValue);
                    // Same employee lookup as the other endpoints; the value it returns feeds the
                    // session comparison below.
                    object devId = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", para.ToArray());

                    if (devId != null)
                    {
                        string[] DevId = Convert.ToString(devId).Split('|');
                        string strSessionId = Helper.Generate_N_Validate_Session(DevId[0], DevId[1]);
                        if (strSessionId == SessionId)
                        {
                            // The procedure takes only the employee id, and the whole result is
                            // copied into one reply.
                            DataSet dsBusinessPartnerList = SqlHelper.ExecuteDataset(connString, "BusinessPartnerMaster_Get_All_List_4_App_By_EmployeeId", Convert.ToInt64(EmployeeId));
                            if (dsBusinessPartnerList.Tables.Count > 0 && dsBusinessPartnerList.Tables[0].Rows.Count > 0)
                            {
                                DataTable dtBusinessPartnerList = dsBusinessPartnerList.Tables[0];

                                foreach (DataRow dr in dtBusinessPartnerList.Rows)
                                {
                                    tableRow = new Dictionary<string, object>();

                                    // A whitelist of six columns is copied. BusinessName and
                                    // CustomerTypeName become strings, so DBNull turns into an
                                    // empty string; BusinessPartnerId, FirstName and LastName keep
                                    // their database values.
                                    foreach (DataColumn dc in dtBusinessPartnerList.Columns)
                                    {
                                        if (Convert.ToString(dc.ColumnName) == "BusinessPartnerId")
                                        {
                                            tableRow.Add(dc.ColumnName, dr[dc]);
                                        }
                                        else if (Convert.ToString(dc.ColumnName) == "FirstName")
                                        {
                                            tableRow.Add(dc.ColumnName, dr[dc]);
                                        }
                                        else if (Convert.ToString(dc.ColumnName) == "LastName")
                                        {
                                            tableRow.Add(dc.ColumnName, dr[dc]);
                                        }
                                        else if (Convert.ToString(dc.ColumnName) == "BusinessName")
                                        {
                                            tableRow.Add(dc.ColumnName, Convert.ToString(dr[dc]));
                                        }
                                        else if (Convert.ToString(dc.ColumnName) == "CustomerTypeName")
                                        {
                                            tableRow.Add(dc.ColumnName, Convert.ToString(dr[dc]));
                                        }
                                        else if (Convert.ToString(dc.ColumnName) == "AreaName")
                                        {
                                            // A DBNull area is replaced by the row's StateName as
                                            // a string. StateName is read by name, so if the
                                            // procedure ever returns a null area without a
                                            // StateName column, the lookup throws
                                            // ArgumentException and the whole reply becomes an
                                            // error.
                                            tableRow.Add(dc.ColumnName, dr[dc] == DBNull.Value ? Convert.ToString(dr["StateName"]) : Convert.ToString(dr[dc]));
                                        }
                                    }

                                    tableRows.Add(tableRow);
                                }

                                // Unlike the paged list, this reply has no TotalRecords field:
                                // [{"responseData":[...],"Status":"success"}].
                                Dictionary<string, object> responeRow = new Dictionary<string, object>();

                                responeRow.Add("responseData", tableRows);
                                responeRow.Add("Status", "success");

                                objRow.Add(responeRow);
                                responeData = serializer.Serialize(objRow);
                                responeData = responeData.Replace("\\u0026", "&");
                            }
                            else
                            {
                                // As in the other list methods, an empty result is sent as an
                                // error reply.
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
                // Every failure in this method, from missing columns to a failed query, is
                // returned as the one-object error reply.
                Dictionary<string, object> responeRow = new Dictionary<string, object>();
                responeRow.Add("Status", "error");
                responeRow.Add("StatusMsg", e.Message.ToString());
                objRow.Add(responeRow);
                responeData = serializer.Serialize(objRow);
            }
            return responeData.Replace("u0026", "&");
        }


        #endregion

    }
}
