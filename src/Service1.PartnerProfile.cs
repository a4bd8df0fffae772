/*
 * Serves business-partner mobile-app requests that arrive and leave as JSON strings: partner
 * lookups, category, brand and city-area lists, and a profile update. Each method turns the
 * request into a DataSet with Helper.convertJsonStringToDataSet and reads its fields from the
 * first row of the first table. It then checks the session before touching any data: it fetches a
 * pipe-separated login string for the BusinessPartnerId and compares the value
 * Helper.Generate_N_Validate_Session derives from it with the client's SessionId. Only after that
 * does it run the stored procedures on connString. Each failure, whether validation,
 * authentication, parsing or database, is thrown, caught in the same method and returned as a JSON
 * error row instead of escaping to the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Data.SqlTypes;
using System.Web;
using System.Web.Script.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
namespace SynoLia
{
    public partial class Service1 : IService1
    {
        #region Master Data

        /// <summary>
        /// Returns the active city areas of one city. On success the JSON is a one-element array
        /// holding {responseData: [rows], Status: "success"}, and each row carries only CityAreaId,
        /// AreaName, PinCode and Status. On any failure it is a one-element array holding {Status:
        /// "error", StatusMsg: message}, so clients must tell the two shapes apart by Status.
        /// </summary>
        public string BP_Master_CityArea_By_CityId(string requestData)
        {
            string jsonString = "";
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            // TBL1 has two uses: it collects the row dictionaries on success and holds the single
            // error row in the catch block. Table only wraps the success payload.
            List<Dictionary<string, Object>> TBL1 = new List<Dictionary<string, Object>>();
            Dictionary<string, object> row;
            List<Dictionary<string, Object>> Table = new List<Dictionary<string, Object>>();
            try
            {
                // The request is expected to be a JSON object or array that the helper maps to
                // tables. Only Tables[0].Rows[0] is read, so any further rows in the request are
                // ignored.
                DataSet dsReq = Helper.convertJsonStringToDataSet(requestData);
                // An empty first table is reported by throwing the raw request text, so the
                // StatusMsg the client gets back is its own request echoed.
                if (dsReq.Tables[0].Rows.Count > 0)
                {
                    DataTable dtreqHeader = dsReq.Tables[0];
                    // The checks run in order and stop at the first absent column, so only one
                    // missing field is reported per call. DataColumnCollection lookups ignore
                    // case, which is why checking "SessionID" and then reading "SessionId" both
                    // find the same column.
                    if (!dtreqHeader.Columns.Contains("BusinessPartnerId")) { throw new Exception("BusinessPartnerId Missing"); }
                    if (!dtreqHeader.Columns.Contains("SessionID")) { throw new Exception("SessionId Missing"); }
                    if (!dtreqHeader.Columns.Contains("DeviceID")) { throw new Exception("DeviceID Missing"); }
                    if (!dtreqHeader.Columns.Contains("CityId")) { throw new Exception("CityId Missing"); }

                    // Convert.ToString turns DBNull or JSON null into an empty string, so a
                    // present but null BusinessPartnerId reaches the login procedure as "" rather
                    // than failing here.
                    string BusinessPartnerId = Convert.ToString(dtreqHeader.Rows[0]["BusinessPartnerId"]);
                    string SessionId = Convert.ToString(dtreqHeader.Rows[0]["SessionId"]);
                    string CityId1 = Convert.ToString(dtreqHeader.Rows[0]["CityId"]);

                    //Authentication & Authorization                  
                    string[] SqlParams = { "@BusinessPartnerId" };
                    object[] SqlValues = { BusinessPartnerId };
                    List<SqlParameter> spcollection = new List<SqlParameter>();
                    // Names and values are paired by array position, so @BusinessPartnerId
                    // receives the id string read above.
                    spcollection = SqlHelper.Set_SQL_Parameters(SqlParams, SqlValues);

                    // The login procedure returns one scalar. No row (null) means the
                    // BusinessPartnerId is unknown and leads to the "Invalid SessionId or
                    // BusinessPartnerId" error below.
                    object reader = (object)SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_BusinessPartnerId_4_App_Authentication", spcollection.ToArray());
                    if (reader != null)
                    {
                        // The scalar must contain at least one '|'. With no separator, Split
                        // yields a single element, result[1] throws IndexOutOfRangeException, and
                        // the caller gets that exception's message as StatusMsg.
                        string[] result = Convert.ToString(reader).Split(new char[] { '|' });
                        // The first two pipe-separated parts go to the helper, and its result must
                        // equal the client's SessionId exactly, using an ordinal, case-sensitive
                        // string comparison. Any difference rejects the request before the
                        // city-area query runs.
                        if (Helper.Generate_N_Validate_Session(result[0], result[1]) == SessionId)
                        {
                            object[] param = new object[1];
                            // CityId must be a whole number in Int64 range. An empty or
                            // non-numeric value throws FormatException here, after authentication
                            // has passed, and the client sees that message.
                            param[0] = Convert.ToInt64(CityId1);
                            // This overload passes the procedure name and a positional value array
                            // rather than named SqlParameters, so the single element must match
                            // the procedure's first parameter.
                            DataSet ds = SqlHelper.ExecuteDataset(connString, "CityAreaMaster_Get_By_CityId", param);
                            // "No Records Found." is raised only when the procedure returns no
                            // rows at all. If rows come back but every one is inactive, the
                            // response is still success, with an empty responseData list.
                            if (ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                            {
                                foreach (DataRow dr in ds.Tables[0].Rows)
                                {
                                    // Rows whose Status is false are skipped, so the Status field
                                    // in the output is always true. A NULL Status makes
                                    // Convert.ToBoolean throw InvalidCastException, which turns
                                    // the whole call into an error response.
                                    if (Convert.ToBoolean(dr["Status"]))
                                    {
                                        row = new Dictionary<string, Object>();
                                        // Columns act as a whitelist: only the four named columns
                                        // are copied, and any other column the procedure returns
                                        // is dropped. If one of these columns is missing from the
                                        // result, its key is simply absent from the row. AreaName
                                        // and PinCode are stringified, so NULLs become "".
                                        foreach (DataColumn dc in ds.Tables[0].Columns)
                                        {
                                            if (Convert.ToString(dc.ColumnName) == "CityAreaId")
                                            {
                                                row.Add(dc.ColumnName, dr[dc]);
                                            }
                                            else  if (Convert.ToString(dc.ColumnName) == "AreaName")
                                            {
                                                row.Add(dc.ColumnName, Convert.ToString(dr[dc]));
                                            }
                                            else if (Convert.ToString(dc.ColumnName) == "PinCode")
                                            {
                                                row.Add(dc.ColumnName, Convert.ToString(dr[dc]));
                                            }
                                            else if (Convert.ToString(dc.ColumnName) == "Status")
                                            {
                                                row.Add(dc.ColumnName, dr[dc]);
                                            }
                                        }
                                        // Each kept row becomes one dictionary in TBL1, in the
                                        // order the procedure returned the rows.
                                        TBL1.Add(row);
                                    }
                                }
                                // The list is wrapped in an outer array with a single object that
                                // pairs responseData with Status, which is the success envelope
                                // shared by the read methods in this file.
                                Dictionary<string, Object> Temp = new Dictionary<string, Object>();
                                Temp.Add("responseData", TBL1);
                                Temp.Add("Status", "success");
                                Table.Add(Temp);
                                jsonString = serializer.Serialize(Table);
                                jsonString = jsonString.Replace(@"\u0026", "&");
                            }
                            else { throw new Exception("No Records Found."); }
                        }
                        else
                        { throw new Exception("Invalid SessionId or SessionId is not valid."); }
                    }
                    else
                    {
                        // The same message covers both an unknown BusinessPartnerId and a null
                        // scalar, so the client cannot tell which one happened.
                        throw new Exception("Invalid SessionId or BusinessPartnerId.");
                    }
                }
                else { throw new Exception(requestData); }
            }
            catch (Exception er)
            {
                // Any exception ends up here, including ones thrown by the helpers, the SQL calls
                // and the conversions. Only its Message is returned and the exception is not
                // rethrown, so the service call itself completes normally with an error payload.
                row = new Dictionary<string, Object>();
                row.Add("Status", "error");
                row.Add("StatusMsg", er.Message.ToString());
                TBL1.Add(row);
                jsonString = serializer.Serialize(TBL1);
            }
            // This final Replace matches "u0026" without the backslash and runs on both the
            // success and the error JSON. On the success path the escaped form was already
            // replaced above.
            return jsonString.Replace("u0026", "&");
        }

        #endregion

        #region BusinessPartner
        #region BP_Get_By_BusinessPartnerId
        /// <summary>
        /// Returns the partner's master record. Unlike the list methods it emits every column the
        /// procedure returns, adjusting only dates, address text and SchemeOpted, and it does not
        /// filter on Status.
        /// </summary>
        public string BP_Get_By_BusinessPartnerId(string requestData)
        {
            string jsonString = "";
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            List<Dictionary<string, Object>> TBL1 = new List<Dictionary<string, Object>>();
            Dictionary<string, object> row;
            List<Dictionary<string, Object>> Table = new List<Dictionary<string, Object>>();

            try
            {
                DataSet dsReq = Helper.convertJsonStringToDataSet(requestData);
                if (dsReq.Tables[0].Rows.Count > 0)
                {
                    DataTable dtreqHeader = dsReq.Tables[0];
                    if (!dtreqHeader.Columns.Contains("BusinessPartnerId")) { throw new Exception("BusinessPartnerId Missing"); }
                    if (!dtreqHeader.Columns.Contains("SessionID")) { throw new Exception("SessionId Missing"); }
                    if (!dtreqHeader.Columns.Contains("DeviceID")) { throw new Exception("DeviceID Missing"); }

                    string BusinessPartnerId = Convert.ToString(dtreqHeader.Rows[0]["BusinessPartnerId"]);
                    string SessionId = Convert.ToString(dtreqHeader.Rows[0]["SessionId"]);

                    //Authentication & Authorization                  
                    string[] SqlParams = { "@BusinessPartnerId" };
                    object[] SqlValues = { BusinessPartnerId };
                    List<SqlParameter> spcollection = new List<SqlParameter>();
                    spcollection = SqlHelper.Set_SQL_Parameters(SqlParams, SqlValues);

                    object reader = (object)SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_BusinessPartnerId_4_App_Authentication", spcollection.ToArray());
                    if (reader != null)
                    {
                        string[] result = Convert.ToString(reader).Split(new char[] { '|' });
                        if (Helper.Generate_N_Validate_Session(result[0], result[1]) == SessionId)
                        {
                            // This call passes the same parameter array built for authentication,
                            // so the profile is fetched by the same @BusinessPartnerId that was
                            // just validated.
                            DataSet dsCredential = SqlHelper.ExecuteDataset(connString, CommandType.StoredProcedure, "BusinessPartnerMaster_Get", spcollection.ToArray());
                            if (dsCredential.Tables.Count > 0 && dsCredential.Tables[0].Rows.Count > 0)
                            {
                                foreach (DataRow dr in dsCredential.Tables[0].Rows)
                                {
                                    row = new Dictionary<string, Object>();
                                    foreach (DataColumn dc in dsCredential.Tables[0].Columns)
                                    {
                                        // Both date columns are sent as day/month/four-digit-year
                                        // text. That is the same pattern BP_UpdateProfile_Via_App
                                        // parses RegistrationDate with, so a value read here can
                                        // be posted back unchanged.
                                        if (Convert.ToString(dc.ColumnName) == "RegistrationDate" || Convert.ToString(dc.ColumnName) == "CreatedDateTime")
                                        {
                                            // A NULL date makes Convert.ToDateTime throw, and the
                                            // caller gets an error response instead of a record
                                            // with an empty date.
                                            row.Add(dc.ColumnName, Convert.ToDateTime(dr[dc]).ToString("dd/MM/yyyy"));
                                        }
                                        else if (Convert.ToString(dc.ColumnName) == "Address1" || Convert.ToString(dc.ColumnName) == "Address2" || Convert.ToString(dc.ColumnName) == "Landmark")
                                        {
                                            // These text columns are stringified so that a
                                            // database NULL is sent as "" rather than as a null
                                            // value.
                                            row.Add(dc.ColumnName, Convert.ToString(dr[dc]));
                                        }
                                        else if (Convert.ToString(dc.ColumnName) == "SchemeOpted")
                                        {
                                            // The bit is turned into "Yes"/"No". The update method
                                            // maps only the exact string "Yes" back to true, so
                                            // this output survives a round trip.
                                            row.Add(dc.ColumnName, Convert.ToBoolean(dr[dc]) ? "Yes" : "No");
                                        }
                                        else
                                        {
                                            // All other columns, including any added to the
                                            // procedure later, are passed through with their
                                            // database value and type.
                                            row.Add(dc.ColumnName, dr[dc]);
                                        }
                                    }
                                    TBL1.Add(row);
                                }
                                Dictionary<string, Object> Temp = new Dictionary<string, Object>();
                                Temp.Add("responseData", TBL1);
                                Temp.Add("Status", "success");
                                Table.Add(Temp);
                                // The success envelope matches BP_Master_CityArea_By_CityId: an
                                // array with one object holding responseData and Status.
                                jsonString = serializer.Serialize(Table);
                                jsonString = jsonString.Replace(@"\u0026", "&");
                            }
                            else { throw new Exception("No Records Found."); }

                        }
                        else
                        { throw new Exception("Invalid SessionId or SessionId is not valid."); }
                    }
                    else
                    {
                        throw new Exception("Invalid SessionId or Business Partner Id.");
                    }
                }
                else { throw new Exception(requestData); }
            }
            catch (Exception er)
            {
                row = new Dictionary<string, Object>();
                row.Add("Status", "error");
                row.Add("StatusMsg", er.Message.ToString());
                TBL1.Add(row);
                jsonString = serializer.Serialize(TBL1);
            }
            // The extra "u0026" pass also runs here, so text that happens to contain those five
            // characters would also have them replaced with '&'.
            return jsonString.Replace("u0026", "&");
        }
        #endregion

        #region BP_UpdateProfile_Via_App
        /// <summary>
        /// Saves a full profile edit sent by the app. It validates that every field is present,
        /// authenticates, resolves state, city and area names to ids, parses the registration date,
        /// and then calls BusinessPartnerMaster_Save with 34 positional parameters. Its success
        /// response is a single row with Status and StatusMsg, with no responseData wrapper.
        /// </summary>
        public string BP_UpdateProfile_Via_App(string requestData)
        {
            string jsonString = "";

            JavaScriptSerializer serializer = new JavaScriptSerializer();
            List<Dictionary<string, Object>> TBL1 = new List<Dictionary<string, Object>>();

            Dictionary<string, object> row;

            try
            {
                DataSet dsReq = Helper.convertJsonStringToDataSet(requestData);
                if (dsReq.Tables[0].Rows.Count > 0)
                {
                    DataTable dtreqHeader = dsReq.Tables[0];
                    // All of these fields are required as keys, even ones the client wants to
                    // leave blank. A key with an empty value passes the check and is sent to the
                    // save procedure as "".
                    if (!dtreqHeader.Columns.Contains("SessionID")) { throw new Exception("SessionId Missing"); }
                    if (!dtreqHeader.Columns.Contains("DeviceID")) { throw new Exception("DeviceID Missing"); }
                    if (!dtreqHeader.Columns.Contains("BusinessPartnerId")) { throw new Exception("BusinessPartnerId Missing"); }
                    if (!dtreqHeader.Columns.Contains("Code")) { throw new Exception("Code Missing"); }
                    if (!dtreqHeader.Columns.Contains("FirstName")) { throw new Exception("FirstName Missing"); }
                    if (!dtreqHeader.Columns.Contains("MiddleName")) { throw new Exception("MiddleName Missing"); }
                    if (!dtreqHeader.Columns.Contains("LastName")) { throw new Exception("LastName Missing"); }
                    if (!dtreqHeader.Columns.Contains("CustomerTypeId")) { throw new Exception("CustomerTypeId Missing"); }
                    if (!dtreqHeader.Columns.Contains("RegistrationDate")) { throw new Exception("RegistrationDate Missing"); }
                    if (!dtreqHeader.Columns.Contains("SchemeOpted")) { throw new Exception("SchemeOpted Missing"); }
                    if (!dtreqHeader.Columns.Contains("BusinessName")) { throw new Exception("BusinessName Missing"); }

                    if (!dtreqHeader.Columns.Contains("Phone1")) { throw new Exception("Phone1 Missing"); }
                    if (!dtreqHeader.Columns.Contains("Phone2")) { throw new Exception("Phone2 Missing"); }
                    if (!dtreqHeader.Columns.Contains("Address1")) { throw new Exception("Address1 Missing"); }
                    if (!dtreqHeader.Columns.Contains("StateName")) { throw new Exception("StateName Missing"); }
                    if (!dtreqHeader.Columns.Contains("CityName")) { throw new Exception("CityName Missing"); }
                    if (!dtreqHeader.Columns.Contains("PinCode")) { throw new Exception("PinCode Missing"); }
                    if (!dtreqHeader.Columns.Contains("CityAreaName")) { throw new Exception("CityAreaName Missing"); }
                    if (!dtreqHeader.Columns.Contains("Latitude")) { throw new Exception("Latitude Missing"); }
                    if (!dtreqHeader.Columns.Contains("Longitude")) { throw new Exception("Longitude Missing"); }
                    if (!dtreqHeader.Columns.Contains("PANCardNo")) { throw new Exception("PANCardNo Missing"); }
                    if (!dtreqHeader.Columns.Contains("DLNo")) { throw new Exception("DLNo Missing"); }

                    if (!dtreqHeader.Columns.Contains("EmailId")) { throw new Exception("EmailId Missing"); }
                    if (!dtreqHeader.Columns.Contains("BestDaytoVisit")) { throw new Exception("BestDaytoVisit Missing"); }
                    if (!dtreqHeader.Columns.Contains("BusinessCapacity")) { throw new Exception("BusinessCapacity Missing"); }
                    if (!dtreqHeader.Columns.Contains("Classification")) { throw new Exception("Classification Missing"); }
                    if (!dtreqHeader.Columns.Contains("CreditDays")) { throw new Exception("CreditDays Missing"); }
                    if (!dtreqHeader.Columns.Contains("CreditLimit")) { throw new Exception("CreditLimit Missing"); }
                    if (!dtreqHeader.Columns.Contains("SiteLocation")) { throw new Exception("SiteLocation Missing"); }
                    if (!dtreqHeader.Columns.Contains("CaptureLocation")) { throw new Exception("CaptureLocation Missing"); }
                    if (!dtreqHeader.Columns.Contains("SchemeId")) { throw new Exception("SchemeId Missing"); }

                    // Values are read as strings, and type conversion waits until the parameter
                    // array is built. A malformed CustomerTypeId or BusinessPartnerId therefore
                    // fails only after authentication has succeeded.
                    string SessionId = Convert.ToString(dtreqHeader.Rows[0]["SessionId"]);
                    string BusinessPartnerId = Convert.ToString(dtreqHeader.Rows[0]["BusinessPartnerId"]);
                    string Code = Convert.ToString(dtreqHeader.Rows[0]["Code"]);
                    string FirstName = Convert.ToString(dtreqHeader.Rows[0]["FirstName"]);
                    string MiddleName = Convert.ToString(dtreqHeader.Rows[0]["MiddleName"]);
                    string LastName = Convert.ToString(dtreqHeader.Rows[0]["LastName"]);
                    string CustomerTypeId = Convert.ToString(dtreqHeader.Rows[0]["CustomerTypeId"]);
                    string RegistrationDate = Convert.ToString(dtreqHeader.Rows[0]["RegistrationDate"]);
                    string SchemeOpted = Convert.ToString(dtreqHeader.Rows[0]["SchemeOpted"]);
                    string BusinessName = Convert.ToString(dtreqHeader.Rows[0]["BusinessName"]);

                    string Phone1 = Convert.ToString(dtreqHeader.Rows[0]["Phone1"]);
                    string Phone2 = Convert.ToString(dtreqHeader.Rows[0]["Phone2"]);
                    string Address1 = Convert.ToString(dtreqHeader.Rows[0]["Address1"]);
                    string StateName = Convert.ToString(dtreqHeader.Rows[0]["StateName"]);
                    string CityName = Convert.ToString(dtreqHeader.Rows[0]["CityName"]);
                    string PinCode = Convert.ToString(dtreqHeader.Rows[0]["PinCode"]);
                    string CityAreaName = Convert.ToString(dtreqHeader.Rows[0]["CityAreaName"]);
                    string Latitude = Convert.ToString(dtreqHeader.Rows[0]["Latitude"]);
                    string Longitude = Convert.ToString(dtreqHeader.Rows[0]["Longitude"]);
                    string PANCardNo = Convert.ToString(dtreqHeader.Rows[0]["PANCardNo"]);
                    string DLNo = Convert.ToString(dtreqHeader.Rows[0]["DLNo"]);

                    string EmailId = Convert.ToString(dtreqHeader.Rows[0]["EmailId"]);
                    string BestDaytoVisit = Convert.ToString(dtreqHeader.Rows[0]["BestDaytoVisit"]);
                    string BusinessCapacity = Convert.ToString(dtreqHeader.Rows[0]["BusinessCapacity"]);
                    string Classification = Convert.ToString(dtreqHeader.Rows[0]["Classification"]);
                    string CreditDays = Convert.ToString(dtreqHeader.Rows[0]["CreditDays"]);
                    string CreditLimit = Convert.ToString(dtreqHeader.Rows[0]["CreditLimit"]);
                    string SiteLocation = Convert.ToString(dtreqHeader.Rows[0]["SiteLocation"]);
                    string CaptureLocation = Convert.ToString(dtreqHeader.Rows[0]["CaptureLocation"]);
                    // SchemeId is converted before authentication, unlike the other numeric
                    // fields. A non-numeric SchemeId returns a FormatException message even when
                    // the session would also have been rejected.
                    long SchemeId = Convert.ToInt64(dtreqHeader.Rows[0]["SchemeId"]);

                    //Authentication & Authorization                  
                    string[] SqlParams = { "@BusinessPartnerId" };
                    object[] SqlValues = { BusinessPartnerId };
                    List<SqlParameter> spcollection = new List<SqlParameter>();
                    spcollection = SqlHelper.Set_SQL_Parameters(SqlParams, SqlValues);

                    // The session check repeats the read methods' flow, and every database write
                    // below happens only after it passes.
                    object reader = (object)SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_BusinessPartnerId_4_App_Authentication", spcollection.ToArray());
                    if (reader != null)
                    {
                        string[] result = Convert.ToString(reader).Split(new char[] { '|' });
                        if (Helper.Generate_N_Validate_Session(result[0], result[1]) == SessionId)
                        {
                            // Only the exact, case-sensitive "Yes" becomes true. "yes", "Y" or an
                            // empty value all save as false.
                            bool Schemeopted = SchemeOpted == "Yes" ? true : false;
                            // The three lookups are chained: the city is resolved within the state
                            // id found first, and the area within that city. Their order cannot
                            // change, because each call needs the id returned by the one before.
                            long StateId = Helper.State_Id_Get_By_StateName(connString, StateName, 0);
                            long CityId1 = Helper.City_Id_Get_By_CityName(connString, CityName, StateId, 0);
                            long CityAreaId = Helper.CityArea_Id_Get_By_CityAreaName(connString, CityAreaName, CityId1, 0);
                            // ParseExact requires exactly two-digit day, two-digit month and
                            // four-digit year separated by '/'. Single-digit parts or another
                            // separator throw FormatException, and no save is attempted.
                            DateTime Registerdate = DateTime.ParseExact(RegistrationDate, "dd/MM/yyyy", CultureInfo.InvariantCulture);

                            // Names and values are matched by index, so a new field must be
                            // inserted at the same position in both arrays. Both arrays currently
                            // hold 34 entries.
                            string[] InsParams2 = {"@BusinessPartnerId","@Code","@FirstName","@MiddleName","@LastName","@CustomerType"
                            ,"@RegistrationDate","@SchemeOpted","@BusinessName"
                            ,"@Phone1","@Phone2","@Address1","@Address2","@Landmark","@StateId","@CityId","@PinCode","@AreaTerritoryId","@CityAreaId"
                            ,"@Latitude","@Longitude","@PANCardNo","@DLNo","@Remark","@EmployeeId"
                            ,"@EmailId","@BestDaytoVisit","@BusinessCapacity","@Clasification","@CreditDays","@CreditLimit","@SiteLocation","@CaptureLocation"
                            ,"@SchemeId"
                            };
                            // Some values are fixed instead of coming from the request: Address2
                            // and Landmark are sent empty, AreaTerritoryId and EmployeeId are sent
                            // as 0, and Remark is fixed text. CustomerTypeId is narrowed to Int16,
                            // so a value above 32767 throws OverflowException.
                            object[] InsValues2 = { Convert.ToInt64(BusinessPartnerId)
                            ,Code,FirstName,MiddleName,LastName,Convert.ToInt16(CustomerTypeId),Registerdate
                            ,Schemeopted,BusinessName
                            ,Phone1,Phone2,Address1,"","",StateId,CityId1,PinCode,0,CityAreaId,Latitude,Longitude,PANCardNo,DLNo,"Business Partner Update via APP",0
                            ,EmailId,BestDaytoVisit,BusinessCapacity,Classification,CreditDays,CreditLimit,SiteLocation,CaptureLocation,SchemeId
                            };
                            List<SqlParameter> spcollection2 = new List<SqlParameter>();
                            spcollection2 = SqlHelper.Set_SQL_Parameters(InsParams2, InsValues2);

                            // The save result is read as one scalar and converted with
                            // Convert.ToInt64. A procedure error surfaces as an exception and is
                            // returned as the StatusMsg.
                            long NewReceiptId2 = Convert.ToInt64((object)SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "BusinessPartnerMaster_Save", spcollection2.ToArray()));
                            #region Response
                            // Success is reported as soon as the save call returns without
                            // throwing.
                            row = new Dictionary<string, Object>();
                            row.Add("Status", "success");
                            row.Add("StatusMsg", "Profile successfully Updated");

                            TBL1.Add(row);
                            jsonString = serializer.Serialize(TBL1);
                            #endregion
                        }
                        else
                        { throw new Exception("Invalid SessionId or SessionId is not valid."); }
                    }
                    else
                    {
                        throw new Exception("Invalid SessionId or Business Partner Id.");
                    }

                }
                else { throw new Exception(requestData); }
            }
            catch (Exception er)
            {
                row = new Dictionary<string, Object>();

                row.Add("Status", "error");
                row.Add("StatusMsg", er.Message.ToString());
                TBL1.Add(row);
                jsonString = serializer.Serialize(TBL1);
            }
            // Unlike the read methods, this return applies no "u0026" replacement, because the
            // response contains only fixed status text or an exception message.
            return jsonString;
        }




        #endregion
        #endregion

        #region Master Data

        #region BP_Master_Category
        /// <summary>
        /// Returns active product categories. It calls ProductCategory_Get with a fixed argument of
        /// 0, authenticates like the other read methods, and keeps only CategoryId, CategoryName
        /// and Status for each row.
        /// </summary>
        public string BP_Master_Category(string requestData)
        {
            string jsonString = "";
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            List<Dictionary<string, Object>> TBL1 = new List<Dictionary<string, Object>>();
            Dictionary<string, object> row;
            List<Dictionary<string, Object>> Table = new List<Dictionary<string, Object>>();

            try
            {
                DataSet dsReq = Helper.convertJsonStringToDataSet(requestData);
                if (dsReq.Tables[0].Rows.Count > 0)
                {
                    DataTable dtreqHeader = dsReq.Tables[0];
                    if (!dtreqHeader.Columns.Contains("BusinessPartnerId")) { throw new Exception("BusinessPartnerId Missing"); }
                    if (!dtreqHeader.Columns.Contains("SessionID")) { throw new Exception("SessionId Missing"); }
                    if (!dtreqHeader.Columns.Contains("DeviceID")) { throw new Exception("DeviceID Missing"); }
                    string BusinessPartnerId = Convert.ToString(dtreqHeader.Rows[0]["BusinessPartnerId"]);
                    string SessionId = Convert.ToString(dtreqHeader.Rows[0]["SessionId"]);

                    //Authentication & Authorization                  
                    string[] SqlParams = { "@BusinessPartnerId" };
                    object[] SqlValues = { BusinessPartnerId };
                    List<SqlParameter> spcollection = new List<SqlParameter>();
                    spcollection = SqlHelper.Set_SQL_Parameters(SqlParams, SqlValues);

                    object reader = (object)SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_BusinessPartnerId_4_App_Authentication", spcollection.ToArray());
                    if (reader != null)
                    {
                        string[] result = Convert.ToString(reader).Split(new char[] { '|' });
                        if (Helper.Generate_N_Validate_Session(result[0], result[1]) == SessionId)
                        {
                            // The single positional value 0 is passed for the procedure's first
                            // parameter, and the request supplies no filter to this call.
                            DataSet ds = SqlHelper.ExecuteDataset(connString, "ProductCategory_Get", new object[] { 0 });
                            if (ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                            {
                                foreach (DataRow dr in ds.Tables[0].Rows)
                                {
                                    // Inactive categories are dropped. If every category is
                                    // inactive, the result is success with an empty list.
                                    if (Convert.ToBoolean(dr["Status"]))
                                    {
                                        row = new Dictionary<string, Object>();
                                        // CategoryName is stringified so that NULL becomes "".
                                        // CategoryId and Status keep their database types in the
                                        // JSON.
                                        foreach (DataColumn dc in ds.Tables[0].Columns)
                                        {
                                            if (Convert.ToString(dc.ColumnName) == "CategoryId")
                                            {
                                                row.Add(dc.ColumnName, dr[dc]);
                                            }
                                            else if (Convert.ToString(dc.ColumnName) == "CategoryName")
                                            {
                                                row.Add(dc.ColumnName, Convert.ToString(dr[dc]));
                                            }
                                            else if (Convert.ToString(dc.ColumnName) == "Status")
                                            {
                                                row.Add(dc.ColumnName, dr[dc]);
                                            }
                                        }
                                        TBL1.Add(row);
                                    }
                                }
                                Dictionary<string, Object> Temp = new Dictionary<string, Object>();
                                Temp.Add("responseData", TBL1);
                                Temp.Add("Status", "success");
                                Table.Add(Temp);
                                jsonString = serializer.Serialize(Table);
                                jsonString = jsonString.Replace(@"\u0026", "&");
                            }
                            else { throw new Exception("No Records Found."); }
                        }
                        else
                        { throw new Exception("Invalid SessionId or SessionId is not valid."); }
                    }
                    else
                    {
                        throw new Exception("Invalid SessionId or BusinessPartnerId.");
                    }
                }
                else { throw new Exception(requestData); }
            }
            catch (Exception er)
            {
                row = new Dictionary<string, Object>();
                row.Add("Status", "error");
                row.Add("StatusMsg", er.Message.ToString());
                TBL1.Add(row);
                jsonString = serializer.Serialize(TBL1);
            }
            // This return matches the other read methods: the error and success payloads both go
            // through the "u0026" replacement.
            return jsonString.Replace("u0026", "&");
        }
        #endregion


        #region BP_Master_Brand
        /// <summary>
        /// Returns active brands filtered by category and subcategory through
        /// ProductBrand_Get_Filter_by_Category_SubCategory_Telrimex, using the same authentication,
        /// whitelist and envelope as the category and city-area lists.
        /// </summary>
        public string BP_Master_Brand(string requestData)
        {
            string jsonString = "";
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            List<Dictionary<string, Object>> TBL1 = new List<Dictionary<string, Object>>();
            Dictionary<string, object> row;
            List<Dictionary<string, Object>> Table = new List<Dictionary<string, Object>>();

            try
            {
                DataSet dsReq = Helper.convertJsonStringToDataSet(requestData);
                if (dsReq.Tables[0].Rows.Count > 0)
                {
                    DataTable dtreqHeader = dsReq.Tables[0];
                    if (!dtreqHeader.Columns.Contains("BusinessPartnerId")) { throw new Exception("BusinessPartnerId Missing"); }
                    if (!dtreqHeader.Columns.Contains("SessionID")) { throw new Exception("SessionId Missing"); }
                    if (!dtreqHeader.Columns.Contains("DeviceID")) { throw new Exception("DeviceID Missing"); }
                    // Both filter keys must be present in the request, though either may hold an
                    // empty string.
                    if (!dtreqHeader.Columns.Contains("CategoryId")) { throw new Exception("CategoryId Missing"); }
                    if (!dtreqHeader.Columns.Contains("SubCategoryId")) { throw new Exception("SubCategoryId Missing"); }


                    string BusinessPartnerId = Convert.ToString(dtreqHeader.Rows[0]["BusinessPartnerId"]);
                    string SessionId = Convert.ToString(dtreqHeader.Rows[0]["SessionId"]);
                    string CategoryId = Convert.ToString(dtreqHeader.Rows[0]["CategoryId"]);
                    string SubCategoryId = Convert.ToString(dtreqHeader.Rows[0]["SubCategoryId"]);

                    //Authentication & Authorization                  
                    string[] SqlParams = { "@BusinessPartnerId" };
                    object[] SqlValues = { BusinessPartnerId };
                    List<SqlParameter> spcollection = new List<SqlParameter>();
                    spcollection = SqlHelper.Set_SQL_Parameters(SqlParams, SqlValues);

                    object reader = (object)SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_BusinessPartnerId_4_App_Authentication", spcollection.ToArray());
                    if (reader != null)
                    {
                        string[] result = Convert.ToString(reader).Split(new char[] { '|' });
                        if (Helper.Generate_N_Validate_Session(result[0], result[1]) == SessionId)
                        {
                            // An empty string becomes 0 and any other value is parsed as Int64.
                            // For example, CategoryId "" with SubCategoryId "7" sends (0, 7). A
                            // value of " " is not empty, so it throws FormatException.
                            long CategoryId1 = CategoryId == "" ? 0 : Convert.ToInt64(CategoryId);
                            long SubCategoryId1 = SubCategoryId == "" ? 0 : Convert.ToInt64(SubCategoryId);

                            // The two ids are passed positionally, category first and subcategory
                            // second, which must match the procedure's parameter order.
                            DataSet ds = SqlHelper.ExecuteDataset(connString, "ProductBrand_Get_Filter_by_Category_SubCategory_Telrimex", new object[] { CategoryId1, SubCategoryId1 });
                            if (ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                            {
                                foreach (DataRow dr in ds.Tables[0].Rows)
                                {
                                    if (Convert.ToBoolean(dr["Status"]))
                                    {
                                        row = new Dictionary<string, Object>();
                                        // Only ProductBrandId, BrandName and Status are copied
                                        // from each active row, with BrandName stringified so that
                                        // NULL becomes "".
                                        foreach (DataColumn dc in ds.Tables[0].Columns)
                                        {
                                            if (Convert.ToString(dc.ColumnName) == "ProductBrandId")
                                            {
                                                row.Add(dc.ColumnName, dr[dc]);
                                            }
                                            else if (Convert.ToString(dc.ColumnName) == "BrandName")
                                            {
                                                row.Add(dc.ColumnName, Convert.ToString(dr[dc]));
                                            }
                                            else if (Convert.ToString(dc.ColumnName) == "Status")
                                            {
                                                row.Add(dc.ColumnName, dr[dc]);
                                            }
                                        }
                                        TBL1.Add(row);
                                    }
                                }
                                Dictionary<string, Object> Temp = new Dictionary<string, Object>();
                                Temp.Add("responseData", TBL1);
                                Temp.Add("Status", "success");
                                Table.Add(Temp);
                                jsonString = serializer.Serialize(Table);
                                jsonString = jsonString.Replace(@"\u0026", "&");
                            }
                            else { throw new Exception("No Records Found."); }
                        }
                        else
                        { throw new Exception("Invalid SessionId or SessionId is not valid."); }
                    }
                    else
                    {
                        throw new Exception("Invalid SessionId or BusinessPartnerId.");
                    }
                }
                else { throw new Exception(requestData); }
            }
            catch (Exception er)
            {
                row = new Dictionary<string, Object>();
                row.Add("Status", "error");
                row.Add("StatusMsg", er.Message.ToString());
                TBL1.Add(row);
                jsonString = serializer.Serialize(TBL1);
            }
            return jsonString.Replace("u0026", "&");
        }
        #endregion



        #endregion

    }
}
