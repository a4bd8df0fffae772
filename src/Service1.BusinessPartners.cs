/*
 * Handles JSON requests for business partner records and an employee's headquarters location, and
 * every operation returns a JSON string. Each one follows the same path:
 * Helper.convertJsonStringToDataSet turns the request into a DataSet, required columns are checked
 * on its first table, and values are read from row 0. The caller is then authenticated by passing
 * @EmployeeId to a stored procedure and comparing the value that
 * Helper.Generate_N_Validate_Session derives from the result with the SessionId sent. Only after
 * that check is data read or changed through SqlHelper, using the class's connString. Any
 * exception, including the validation failures thrown on purpose, is caught and returned as a
 * one-element array holding Status "error" and the exception message.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Web.Script.Serialization;

namespace SynoLia
{
    public partial class Service1 : IService1
    {
        /// <summary>
        /// Returns every column of the business partner whose id is given, with every value turned
        /// into a display string. Success gives [{"responseData":[...],"Status":"success"}].
        /// Everything else, including an unknown id, gives the error array built in the catch
        /// block.
        /// </summary>
        public string BusinessPartner_Get_List_By_BusinessPartnerId(string requestData)
        {
            // Stays empty unless a branch below assigns it, so it is only ever returned as set by
            // the success path or the catch block.
            string response = "";
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            // Holds the converted data rows on success. On failure the catch block reuses it to
            // hold the single error object.
            List<Dictionary<string, object>> rows = new List<Dictionary<string, object>>();
            Dictionary<string, object> dict;
            // Wraps the success object so that success, like the error path, serializes to a JSON
            // array.
            List<Dictionary<string, object>> final = new List<Dictionary<string, object>>();

            try
            {
                Dictionary<string, object> finalResponse;

                // Parses the raw JSON request into tables. The fields of the first object become
                // the columns read below.
                DataSet ds = Helper.convertJsonStringToDataSet(requestData);
                // A request that parses to no rows falls to the else branch, which reports the raw
                // request text as the error message.
                if (ds.Tables[0].Rows.Count > 0)
                {
                    DataTable dt = ds.Tables[0];
                    // The checks run in a fixed order, so the first missing column is the only one
                    // reported. For example, a request lacking both EmployeeId and SessionId gets
                    // "EmployeeId Missing".
                    if (!dt.Columns.Contains("EmployeeId"))
                    {
                        throw new Exception("EmployeeId Missing");
                    }
                    // Column names in a DataTable are matched without regard to case when no two
                    // columns differ only by case. That is why checking "SessionID" here and
                    // reading "SessionId" below reach the same column.
                    if (!dt.Columns.Contains("SessionID"))
                    {
                        throw new Exception("SessionId Missing");
                    }
                    // DeviceID must be present, but its value is not read anywhere in this method.
                    if (!dt.Columns.Contains("DeviceID"))
                    {
                        throw new Exception("DeviceID Missing");
                    }

                    if (!dt.Columns.Contains("BusinessPartnerId"))
                    {
                        throw new Exception("BusinessPartnerId Missing");
                    }

                    // Only row 0 is used. Extra rows in the request are ignored.
                    string employeeId = Convert.ToString(dt.Rows[0]["EmployeeId"]);
                    string sessionId = Convert.ToString(dt.Rows[0]["SessionId"]);
                    string businessPartnerId = Convert.ToString(dt.Rows[0]["BusinessPartnerId"]);

                    // Builds the single @EmployeeId parameter by pairing the names array with the
                    // values array by position.
                    string[] Param1 = { "@EmployeeId" };
                    object[] Val = { employeeId };
                    List<SqlParameter> param2 = new List<SqlParameter>();
                    param2 = SqlHelper.Set_SQL_Parameters(Param1, Val);

                    // Looks up the caller's login by employee id. The scalar result is expected to
                    // hold at least two '|'-separated parts that feed the session check.
                    object obj = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", param2.ToArray());
                    // A null result means no login row came back for this employee, so the request
                    // fails as an invalid session or employee.
                    if (obj != null)
                    {
                        // A result with no '|' gives a one-element array, so reading index 1
                        // throws. That exception lands in the catch block and becomes an error
                        // response.
                        var checkSessionIdData = Convert.ToString(obj).Split('|');

                        // Authentication passes only when the value derived from the two stored
                        // parts equals the SessionId in the request exactly, as an ordinal string
                        // comparison.
                        if (Helper.Generate_N_Validate_Session(checkSessionIdData[0], checkSessionIdData[1]) == sessionId)
                        {
                            // Passes the id as a positional parameter value to the stored
                            // procedure. A non-numeric BusinessPartnerId throws FormatException
                            // here, and it is reported through the catch block.
                            DataSet ds1 = SqlHelper.ExecuteDataset(connString, "BusinessPartnerMaster_Get", Convert.ToInt64(businessPartnerId));
                            // Checks for a missing table as well as an empty one, so both give "No
                            // Records Found." instead of an exception.
                            if (ds1.Tables.Count > 0 && ds1.Tables[0].Rows.Count > 0)
                            {
                                foreach (DataRow dr in ds1.Tables[0].Rows)
                                {
                                    // A fresh dictionary per data row keeps each row's columns
                                    // separate. Because Add is used, every column name must be
                                    // unique within the result.
                                    dict = new Dictionary<string, object>();
                                    foreach (DataColumn col in ds1.Tables[0].Columns)
                                    {
                                        // These three columns are sent as dates only. Any time of
                                        // day is dropped by the format below.
                                        if (col.ColumnName == "CreatedDateTime" || col.ColumnName == "ApprovalDateTime"|| col.ColumnName== "RegistrationDate")
                                        {
                                            // For example, a stored value of 5 March 2024 14:30
                                            // becomes "05/03/2024", and a database null becomes
                                            // "".
                                            dict.Add(col.ColumnName, dr[col] != DBNull.Value ? Convert.ToDateTime(dr[col]).ToString("dd/MM/yyyy") : "");

                                        }
                                        else if (col.ColumnName == "SchemeOpted")
                                        {
                                            // Null and false both become "No", and only true
                                            // becomes "Yes". This means a null flag and a false
                                            // flag look the same to the client.
                                            dict.Add(col.ColumnName, dr[col] == DBNull.Value ? "No" : Convert.ToBoolean(dr[col]) ? "Yes" : "No");
                                        }
                                        else
                                        {
                                            // Every other column is sent as a string, so numbers
                                            // and booleans arrive as text and nulls arrive as "".
                                            dict.Add(col.ColumnName, dr[col] == DBNull.Value ? "" : Convert.ToString(dr[col]));
                                        }
                                    }
                                    rows.Add(dict);
                                }
                                finalResponse = new Dictionary<string, object>();
                                // The response key is "responseData", with a capital S on
                                // "Status". Clients read these exact keys.
                                finalResponse.Add("responseData", rows);
                                finalResponse.Add("Status", "success");
                                final.Add(finalResponse);
                                response = serializer.Serialize(final);
                                response = response.Replace(@"\u0026", "&");
                            }
                            else
                            {
                                // An empty result is reported through the error path, so the
                                // client gets Status "error" rather than an empty success list.
                                throw new Exception("No Records Found.");
                            }
                        }
                        else
                        {
                            // Reached when a login row exists but the derived value does not match
                            // the SessionId sent.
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
                    // The whole request text becomes the error message, so the client sees exactly
                    // what was received.
                    throw new Exception(requestData);
                }
            }
            catch (Exception ex)
            {
                // Every failure, whether thrown on purpose above or raised by parsing, conversion
                // or SQL, ends here with the exception's message as StatusMsg.
                dict = new Dictionary<string, object>();
                dict.Add("Status", "error");
                dict.Add("StatusMsg", ex.Message.ToString());
                rows.Add(dict);
                // The error output is an array holding one {"Status":"error","StatusMsg":...}
                // object, with no responseData key.
                response = serializer.Serialize(rows);
            }

            // Runs on both the success and the error output. It removes the letters "u0026"
            // wherever they remain in the serialized text.
            response = response.Replace("u0026", "&");
            return response;
        }

        /// <summary>
        /// Asks the database to delete a business partner and reports the outcome as JSON. A zero
        /// result from the stored procedure is treated as a refusal because orders exist.
        /// </summary>
        public string BusinessPartner_Delete_By_BusinessPartnerId(string requestData)
        {
            string response = "";
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            List<Dictionary<string, object>> rows = new List<Dictionary<string, object>>();
            Dictionary<string, object> dict;
            List<Dictionary<string, object>> final = new List<Dictionary<string, object>>();

            try
            {
                Dictionary<string, object> finalResponse;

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

                    if (!dt.Columns.Contains("BusinessPartnerId"))
                    {
                        throw new Exception("BusinessPartnerId Missing");
                    }

                    // BusinessPartnerId is not read until authentication succeeds. A bad id
                    // therefore cannot fail the request before the session check.
                    string employeeId = Convert.ToString(dt.Rows[0]["EmployeeId"]);
                    string sessionId = Convert.ToString(dt.Rows[0]["SessionId"]);

                    string[] Param1 = { "@EmployeeId" };
                    object[] Val = { employeeId };
                    List<SqlParameter> param2 = new List<SqlParameter>();
                    param2 = SqlHelper.Set_SQL_Parameters(Param1, Val);

                    object obj = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", param2.ToArray());
                    if (obj != null)
                    {
                        var checkSessionIdData = Convert.ToString(obj).Split('|');

                        if (Helper.Generate_N_Validate_Session(checkSessionIdData[0], checkSessionIdData[1]) == sessionId)
                        {
                            // Converted straight from the request cell. A non-numeric value throws
                            // FormatException, and the catch block reports it.
                            long businessPartnerId = Convert.ToInt64(dt.Rows[0]["BusinessPartnerId"]);
                            string[] Param2 = { "@BusinessPartnerId" };
                            object[] Val2 = { businessPartnerId };
                            List<SqlParameter> paramList = new List<SqlParameter>();
                            paramList = SqlHelper.Set_SQL_Parameters(Param2, Val2);
                            // The stored procedure's first returned value decides the outcome. A
                            // null scalar converts to 0 and is therefore treated like a refusal.
                            var result = Convert.ToInt32(SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "BusinessPartnerMaster_Delete", paramList.ToArray()));
                            // Zero is the only value treated as refused. Any other number counts
                            // as success.
                            if (result == 0)
                            {
                                throw new Exception("Cannot delete Business Partner as we found order against Business Partner.");
                            }

                            finalResponse = new Dictionary<string, object>();
                            finalResponse.Add("Status", "success");
                            // On success the client receives only this fixed message, with no data
                            // about the partner.
                            finalResponse.Add("StatusMsg", "Business Partner deleted request send to admin");
                            final.Add(finalResponse);
                            response = serializer.Serialize(final);
                            response = response.Replace(@"\u0026", "&");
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
                dict = new Dictionary<string, object>();
                dict.Add("Status", "error");
                dict.Add("StatusMsg", ex.Message.ToString());
                rows.Add(dict);
                response = serializer.Serialize(rows);
            }
            return response;
        }

        /// <summary>
        /// Builds a suggested business code for a new partner. The code is two uppercase letters
        /// from the customer type name followed by a number made from a stored count and a random
        /// part. Only the code is returned, in StatusMsg; nothing is written to the database.
        /// </summary>
        public string BusinessPartner_Get_BusinessAutoCode(string requestData)
        {
            string response = "";
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            List<Dictionary<string, object>> rows = new List<Dictionary<string, object>>();
            Dictionary<string, object> dict;
            List<Dictionary<string, object>> final = new List<Dictionary<string, object>>();

            try
            {
                Dictionary<string, object> finalResponse;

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

                    // Both customer type fields are required. The id feeds the number, and the
                    // name supplies the letter prefix.
                    if (!dt.Columns.Contains("CustomerTypeId"))
                    {
                        throw new Exception("CustomerTypeId Missing");
                    }

                    if (!dt.Columns.Contains("CustomerTypeName"))
                    {
                        throw new Exception("CustomerTypeName Missing");
                    }

                    string employeeId = Convert.ToString(dt.Rows[0]["EmployeeId"]);
                    string sessionId = Convert.ToString(dt.Rows[0]["SessionId"]);
                    string customerTypeId = Convert.ToString(dt.Rows[0]["CustomerTypeId"]);
                    string customerTypeName = Convert.ToString(dt.Rows[0]["CustomerTypeName"]);

                    string[] Param1 = { "@EmployeeId" };
                    object[] Val = { employeeId };
                    List<SqlParameter> param2 = new List<SqlParameter>();
                    param2 = SqlHelper.Set_SQL_Parameters(Param1, Val);
                    object obj = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", param2.ToArray());
                    if (obj != null)
                    {
                        var checkSessionIdData = Convert.ToString(obj).Split('|');

                        if (Helper.Generate_N_Validate_Session(checkSessionIdData[0], checkSessionIdData[1]) == sessionId)
                        {
                            // A new Random is created on every call, so each call draws its own
                            // offset in the range 0 to 9999.
                            Random r = new Random();
                            // Passes customerTypeId and employeeId as positional values to the
                            // count stored procedure. The result may be DBNull, which the next
                            // lines handle.
                            object lastCount = SqlHelper.ExecuteScalar(connString, "BusinessPartnerMaster_Get_Count_By_CustomerTypeId", customerTypeId, employeeId);
                            // The random part is employee id + customer type id + 0..9999. For
                            // example, 120 + 3 + 500 = 623. A customerTypeId above 32767 overflows
                            // Int16 and throws, and the catch block reports it.
                            var random = Convert.ToInt64(employeeId) + Convert.ToInt16(customerTypeId) + r.Next(10000);
                            // The random part is added twice when the count is DBNull. With random
                            // 623 and a count of 7, newNo = 7 + 1 + 623 = 631. With a DBNull
                            // count, newNo = 623 + 1 + 623 = 1247.
                            var newNo = ((lastCount == DBNull.Value) ? random : Convert.ToInt64(lastCount)) + 1 + random;
                            // With the name "dealer" and newNo 631 the code is "DE631". A name
                            // shorter than two characters throws in Substring, and the request
                            // gets the error response.
                            var autocustomerCode = customerTypeName.Substring(0, 2).Trim().ToUpper() + newNo.ToString();
                            finalResponse = new Dictionary<string, object>();
                            finalResponse.Add("Status", "success");
                            finalResponse.Add("StatusMsg", autocustomerCode);
                            final.Add(finalResponse);
                            response = serializer.Serialize(final);
                            response = response.Replace(@"\u0026", "&");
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
                dict = new Dictionary<string, object>();
                dict.Add("Status", "error");
                dict.Add("StatusMsg", ex.Message.ToString());
                rows.Add(dict);
                response = serializer.Serialize(rows);
            }
            return response;
        }

        /// <summary>
        /// Lists the business partners for the employee named in BMEmployeeId. The caller
        /// authenticates as EmployeeId, so the listed employee can differ from the caller. Only six
        /// named columns are sent to the client.
        /// </summary>
        public string BusinessPartner_Get_Pending_List_By_EmployeeId(string requestData)
        {
            string response = "";
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            List<Dictionary<string, object>> rows = new List<Dictionary<string, object>>();
            Dictionary<string, object> dict;
            List<Dictionary<string, object>> final = new List<Dictionary<string, object>>();

            try
            {
                Dictionary<string, object> finalResponse;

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

                    // This is the employee whose pending partners are listed. It is separate from
                    // the EmployeeId used for authentication.
                    if (!dt.Columns.Contains("BMEmployeeId"))
                    {
                        throw new Exception("BMEmployeeId Missing");
                    }

                    string employeeId = Convert.ToString(dt.Rows[0]["EmployeeId"]);
                    string sessionId = Convert.ToString(dt.Rows[0]["SessionId"]);
                    string requestEmployeeId = Convert.ToString(dt.Rows[0]["BMEmployeeId"]);
                    string[] Param1 = { "@EmployeeId" };
                    object[] Val = { employeeId };
                    List<SqlParameter> param2 = new List<SqlParameter>();
                    param2 = SqlHelper.Set_SQL_Parameters(Param1, Val);
                    object obj = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", param2.ToArray());
                    if (obj != null)
                    {
                        var checkSessionIdData = Convert.ToString(obj).Split('|');

                        if (Helper.Generate_N_Validate_Session(checkSessionIdData[0], checkSessionIdData[1]) == sessionId)
                        {
                            // The listing uses requestEmployeeId, not the authenticated
                            // employeeId. A non-numeric BMEmployeeId throws FormatException, and
                            // the catch block reports it.
                            DataSet ds1 = SqlHelper.ExecuteDataset(connString, "BusinessPartnerMaster_Get_Pending_List_4_App_By_EmployeeId", Convert.ToInt64(requestEmployeeId));
                            if (ds1.Tables.Count > 0 && ds1.Tables[0].Rows.Count > 0)
                            {
                                foreach (DataRow dr in ds1.Tables[0].Rows)
                                {
                                    dict = new Dictionary<string, object>();
                                    // Any column not named in the branches below is dropped from
                                    // the output. Column order follows the stored procedure's
                                    // result.
                                    foreach (DataColumn col in ds1.Tables[0].Columns)
                                    {
                                        if (Convert.ToString(col.ColumnName) == "BusinessPartnerId")
                                        {
                                            // BusinessPartnerId, FirstName and LastName are passed
                                            // as their raw database values, without the string or
                                            // null conversion used for the other columns.
                                            dict.Add(col.ColumnName, dr[col]);
                                        }
                                        else if (Convert.ToString(col.ColumnName) == "FirstName")
                                        {
                                            dict.Add(col.ColumnName, dr[col]);
                                        }
                                        else if (Convert.ToString(col.ColumnName) == "LastName")
                                        {
                                            dict.Add(col.ColumnName, dr[col]);
                                        }
                                        else if (Convert.ToString(col.ColumnName) == "BusinessName")
                                        {
                                            // Convert.ToString turns a database null into "", so
                                            // BusinessName and CustomerTypeName never reach the
                                            // client as null.
                                            dict.Add(col.ColumnName, Convert.ToString(dr[col]));
                                        }
                                        else if (Convert.ToString(col.ColumnName) == "CustomerTypeName")
                                        {
                                            dict.Add(col.ColumnName, Convert.ToString(dr[col]));
                                        }
                                        else if (Convert.ToString(col.ColumnName) == "AreaName")
                                        {
                                            // AreaName gets an explicit null check that gives "".
                                            // It ends up as text just like the two branches above.
                                            dict.Add(col.ColumnName, dr[col] == DBNull.Value ? "" : Convert.ToString(dr[col]));
                                        }
                                    }
                                    rows.Add(dict);
                                }
                                finalResponse = new Dictionary<string, object>();
                                finalResponse.Add("responseData", rows);
                                finalResponse.Add("Status", "success");
                                final.Add(finalResponse);
                                response = serializer.Serialize(final);
                                response = response.Replace(@"\u0026", "&");
                            }
                            else
                            {
                                // As in the single-partner lookup, an empty list is reported with
                                // Status "error".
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
                dict = new Dictionary<string, object>();
                dict.Add("Status", "error");
                dict.Add("StatusMsg", ex.Message.ToString());
                rows.Add(dict);
                response = serializer.Serialize(rows);
            }

            response = response.Replace("u0026", "&");
            return response;
        }

        /// <summary>
        /// Saves a headquarters location for the calling employee. State, city and city area names
        /// are first resolved to ids, then the location is saved, and a notification is raised for
        /// the employee's supervisor. The client is asked to log in again afterwards.
        /// </summary>
        public string Set_HQ_Location(string requestData)
        {
            string response = "";
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            List<Dictionary<string, object>> rows = new List<Dictionary<string, object>>();
            List<Dictionary<string, object>> final = new List<Dictionary<string, object>>();
            Dictionary<string, object> dict;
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
                    // All ten location fields must be present as columns. Only their presence is
                    // checked, so empty values pass.
                    if (!dt.Columns.Contains("HQLocationId"))
                    {
                        throw new Exception("HQLocationId Missing");
                    }
                    if (!dt.Columns.Contains("HeadQuaterName"))
                    {
                        throw new Exception("HeadQuaterName Missing");
                    }
                    if (!dt.Columns.Contains("Address1"))
                    {
                        throw new Exception("Address1 Missing");
                    }
                    if (!dt.Columns.Contains("StateName"))
                    {
                        throw new Exception("StateName Missing");
                    }
                    if (!dt.Columns.Contains("CityName"))
                    {
                        throw new Exception("CityName Missing");
                    }
                    if (!dt.Columns.Contains("PinCode"))
                    {
                        throw new Exception("PinCode Missing");
                    }
                    if (!dt.Columns.Contains("CityAreaName"))
                    {
                        throw new Exception("CityAreaName Missing");
                    }
                    if (!dt.Columns.Contains("Latitude"))
                    {
                        throw new Exception("Latitude Missing");
                    }
                    if (!dt.Columns.Contains("Longitude"))
                    {
                        throw new Exception("Longitude Missing");
                    }
                    string employeeId = Convert.ToString(dt.Rows[0]["EmployeeId"]);
                    string sessionId = Convert.ToString(dt.Rows[0]["SessionId"]);
                    string hqLocationId = Convert.ToString(dt.Rows[0]["HQLocationId"]);
                    string headQuaterName = Convert.ToString(dt.Rows[0]["HeadQuaterName"]);
                    string address1 = Convert.ToString(dt.Rows[0]["Address1"]);
                    string stateName = Convert.ToString(dt.Rows[0]["StateName"]);
                    string cityName = Convert.ToString(dt.Rows[0]["CityName"]);
                    string pinCode = Convert.ToString(dt.Rows[0]["PinCode"]);
                    string cityAreaName = Convert.ToString(dt.Rows[0]["CityAreaName"]);
                    string latitude = Convert.ToString(dt.Rows[0]["Latitude"]);
                    string longitude = Convert.ToString(dt.Rows[0]["Longitude"]);

                    string[] Param1 = { "@EmployeeId" };
                    object[] Val = { employeeId };
                    List<SqlParameter> param2 = new List<SqlParameter>();
                    param2 = SqlHelper.Set_SQL_Parameters(Param1, Val);
                    object obj = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", param2.ToArray());
                    if (obj != null)
                    {
                        var checkSessionIdData = Convert.ToString(obj).Split('|');

                        if (Helper.Generate_N_Validate_Session(checkSessionIdData[0], checkSessionIdData[1]) == sessionId)
                        {
                            // Resolves the state name to an id through Helper. The employee id is
                            // passed along with the name.
                            long state = Helper.State_Id_Get_By_StateName(connString, stateName, Convert.ToInt64(employeeId));
                            // The city is looked up within the resolved state, so the state must
                            // be resolved first.
                            long city = Helper.City_Id_Get_By_CityName(connString, cityName, state, Convert.ToInt64(employeeId));
                            // The city area is looked up within the resolved city, which keeps the
                            // chain state → city → area in order.
                            long cityAreaId = Helper.CityArea_Id_Get_By_CityAreaName(connString, cityAreaName, city, Convert.ToInt64(employeeId));

                            // Names and values pair by position, so both arrays must keep the same
                            // order and length. Address2 and Landmark are sent as empty strings
                            // and AreaTerritoryId as 0.
                            string[] Param2 = { "@HeadQuaterName", "@Address1", "@Address2",
                               "@Landmark", "@StateId", "@CityId", "@PinCode", "@AreaTerritoryId", "@CityAreaId", "@Latitude", "@Longitude", "@EmployeeId" };
                            object[] Val2 = { headQuaterName, address1, "",
                               "", state, city, pinCode, 0, cityAreaId, latitude, longitude, Convert.ToInt64(employeeId) };
                            List<SqlParameter> paramList = new List<SqlParameter>();
                            paramList = SqlHelper.Set_SQL_Parameters(Param2, Val2);

                            // The save runs before the notification. If the notification steps
                            // throw, the location is already saved and the client still gets an
                            // error response.
                            SqlHelper.ExecuteNonQuery(connString, CommandType.StoredProcedure, "SetHQLocation_Save_4_EmployeeId", paramList.ToArray());
                            // Finds the employee's parent employee, who becomes the recipient of
                            // the notification below.
                            long supr_employeeid = Helper.getParentEmployeeId(Convert.ToInt64(employeeId), connString);
                            // Records a "HeadQuater Created" notification from the employee to the
                            // parent employee found above.
                            Add_Notification_Details(Convert.ToInt64(employeeId), "HeadQuater Created", "has Created HeadQuater.", Convert.ToInt64(supr_employeeid));
                            dict = new Dictionary<string, object>();
                            dict.Add("Status", "success");
                            dict.Add("StatusMsg", "HQ Location successfully set. Kindly Re-Login into your account.");
                            rows.Add(dict);
                            response = serializer.Serialize(rows);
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
                dict = new Dictionary<string, object>();
                dict.Add("Status", "error");
                dict.Add("StatusMsg", ex.Message.ToString());
                rows.Add(dict);
                response = serializer.Serialize(rows);
            }
            return response;
        }

        /// <summary>
        /// Returns the calling employee's headquarters location. It reads the saved location first
        /// and falls back to the headquarters data in the employee's own record when none is saved.
        /// </summary>
        public string Get_HQ_Location(string requestData)
        {
            string response = "";
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            List<Dictionary<string, object>> rows = new List<Dictionary<string, object>>();
            Dictionary<string, object> dict;
            List<Dictionary<string, object>> final = new List<Dictionary<string, object>>();

            try
            {
                Dictionary<string, object> finalResponse;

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

                    string employeeId = Convert.ToString(dt.Rows[0]["EmployeeId"]);
                    string sessionId = Convert.ToString(dt.Rows[0]["SessionId"]);

                    string[] Param1 = { "@EmployeeId" };
                    object[] Val = { employeeId };
                    List<SqlParameter> param2 = new List<SqlParameter>();
                    param2 = SqlHelper.Set_SQL_Parameters(Param1, Val);

                    object obj = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", param2.ToArray());
                    if (obj != null)
                    {
                        var checkSessionIdData = Convert.ToString(obj).Split('|');

                        if (Helper.Generate_N_Validate_Session(checkSessionIdData[0], checkSessionIdData[1]) == sessionId)
                        {
                            // Looks up a location saved by Set_HQ_Location for this employee,
                            // selected by the caller's own EmployeeId.
                            DataSet ds1 = SqlHelper.ExecuteDataset(connString, "SetHQLocation_Get_4_EmployeeId", Convert.ToInt64(employeeId));
                            if (ds1.Tables.Count > 0 && ds1.Tables[0].Rows.Count > 0)
                            {
                                foreach (DataRow dr in ds1.Tables[0].Rows)
                                {
                                    dict = new Dictionary<string, object>();
                                    // Columns are copied under fixed output names. Any column not
                                    // listed is left out.
                                    foreach (DataColumn col in ds1.Tables[0].Columns)
                                    {
                                        if (col.ColumnName == "HeadQuaterName")
                                        {
                                            dict.Add("HeadQuaterName", Convert.ToString(dr[col]));
                                        }
                                        else if (col.ColumnName == "Address1")
                                        {
                                            dict.Add("Address1", dr[col]);
                                        }
                                        else if (col.ColumnName == "Address2")
                                        {
                                            dict.Add("Address2", dr[col]);
                                        }
                                        else if (col.ColumnName == "StateName")
                                        {
                                            dict.Add("StateName", dr[col]);
                                        }
                                        else if (col.ColumnName == "CityName")
                                        {
                                            dict.Add("CityName", dr[col]);
                                        }
                                        else if (col.ColumnName == "PinCode")
                                        {
                                            dict.Add("PinCode", dr[col]);
                                        }
                                        else if (col.ColumnName == "AreaName")
                                        {
                                            // The stored AreaName column is sent as
                                            // "CityAreaName", matching the field name
                                            // Set_HQ_Location expects.
                                            dict.Add("CityAreaName", dr[col]);
                                        }
                                        else if (col.ColumnName == "Latitude")
                                        {
                                            dict.Add("Latitude", dr[col]);
                                        }
                                        else if (col.ColumnName == "Longitude")
                                        {
                                            dict.Add("Longitude", dr[col]);
                                        }
                                    }
                                    rows.Add(dict);
                                }
                                finalResponse = new Dictionary<string, object>();
                                finalResponse.Add("responseData", rows);
                                finalResponse.Add("Status", "success");
                                final.Add(finalResponse);
                                response = serializer.Serialize(final);
                                response = response.Replace(@"\u0026", "&");
                            }
                            else
                            {
                                // Fallback when no saved location exists. The employee's own
                                // record supplies the headquarters details.
                                DataSet ds2 = SqlHelper.ExecuteDataset(connString, "EmployeeMaster_Get", Convert.ToInt64(employeeId));
                                if (ds2.Tables.Count > 0 && ds2.Tables[0].Rows.Count > 0)
                                {
                                    foreach (DataRow dr in ds2.Tables[0].Rows)
                                    {
                                        dict = new Dictionary<string, object>();
                                        foreach (DataColumn col in ds2.Tables[0].Columns)
                                        {
                                            if (col.ColumnName == "HqName")
                                            {
                                                // The name is built from HqName and HqCode, for
                                                // example "North" and "N01" give "North-N01". A
                                                // result with no HqCode column throws, and the catch
                                                // block reports it.
                                                dict.Add("HeadQuaterName", Convert.ToString(dr[col]) + "-" + Convert.ToString(dr["HqCode"]));
                                            }
                                            else if (col.ColumnName == "Address1")
                                            {
                                                dict.Add("Address1", dr[col]);
                                            }
                                            else if (col.ColumnName == "Address2")
                                            {
                                                dict.Add("Address2", dr[col]);
                                            }
                                            else if (col.ColumnName == "StateName")
                                            {
                                                dict.Add("StateName", dr[col]);
                                            }
                                            else if (col.ColumnName == "CityName")
                                            {
                                                dict.Add("CityName", dr[col]);
                                            }
                                            else if (col.ColumnName == "PinCode")
                                            {
                                                dict.Add("PinCode", dr[col]);
                                            }
                                            else if (col.ColumnName == "AreaName")
                                            {
                                                // Unlike the saved-location branch, the area keeps
                                                // the key "AreaName", and no Latitude or Longitude
                                                // is sent. Clients get a different shape from each
                                                // branch.
                                                dict.Add("AreaName", dr[col]);
                                            }
                                        }
                                        rows.Add(dict);
                                    }
                                    // If the employee record is also empty, no branch assigns
                                    // response. The method then returns an empty string rather
                                    // than JSON.
                                    finalResponse = new Dictionary<string, object>();
                                    finalResponse.Add("responseData", rows);
                                    finalResponse.Add("Status", "success");
                                    final.Add(finalResponse);
                                    response = serializer.Serialize(final);
                                    response = response.Replace(@"\u0026", "&");
                                }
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
                dict = new Dictionary<string, object>();
                dict.Add("Status", "error");
                dict.Add("StatusMsg", ex.Message.ToString());
                rows.Add(dict);
                response = serializer.Serialize(rows);
            }

            // Applied to every output of this method, including the error array and the empty
            // string from the double-miss case.
            response = response.Replace("u0026", "&");
            return response;
        }
    }
}
