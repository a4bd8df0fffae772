/*
 * Answers tour-plan requests from the app: each public string method takes a JSON request and
 * returns a JSON string. It parses the request into a DataSet and checks the required columns. It
 * then authenticates the employee by rebuilding a session value from the login lookup and
 * comparing it with the SessionId sent. After that it runs a tour-plan stored procedure and maps
 * its rows into dictionaries. Failures anywhere inside the try are turned into a Status "error"
 * entry instead of propagating. The last method is a typed database helper with no request parsing
 * or session check.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Device.Location;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Cryptography;
using System.Web;
using System.Web.Script.Serialization;
using System.Xml.Serialization;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.Web.UI;
using System.Net.NetworkInformation;
using System.Web.UI.WebControls;
using System.Reflection;

namespace SynoLia
{
	public partial class Service1 : IService1
	{
		#region TourPlan Section
		/// <summary>
		/// Returns every detail row of one tour plan for the given employee, adding the request's
		/// TourPlanId to each row. The output is a single-element array whose object holds the row
		/// list under "responseData" and "success" under "Status". An empty result is reported as
		/// the error "No Records Found."
		/// </summary>
		public String Employee_TourPlan_Detail_Get_For_Approval_Rejection_By_ParentEmployeeId_N_TourPlanId_v2(String requestData)
		{
			string responseData = "";

			JavaScriptSerializer js = new JavaScriptSerializer();
			List<Dictionary<string, object>> dataSource = new List<Dictionary<string, object>>();
			Dictionary<string, object> drrow;
			List<Dictionary<string, object>> response = new List<Dictionary<string, object>>();
			try
			{
				// Only the first row of the first table is read below. If parsing yields no table,
				// the index throws and the catch returns that exception's message.
				DataSet ds = SynoLia.Helper.convertJsonStringToDataSet(requestData);
				// An empty first table is rejected with the raw request text itself as the error
				// message.
				if (ds.Tables[0].Rows.Count > 0)
				{
					DataTable dt = ds.Tables[0];

					// Each check throws, so only the first missing column is reported, in this
					// order. The check uses "SessionID" but the read below uses "SessionId";
					// DataTable column lookup falls back to a case-insensitive match, so both find
					// the same column.
					if (!dt.Columns.Contains("EmployeeId"))
						throw (new Exception("EmployeeId Missing"));
					if (!dt.Columns.Contains("SessionID"))
						throw (new Exception("SessionId Missing"));
					else if (!dt.Columns.Contains("DeviceID"))
						throw (new Exception("DeviceID Missing"));
					else if (!dt.Columns.Contains("TourPlanId"))
						throw (new Exception("TourPlanId Missing"));

					String EmployeeId = Convert.ToString(dt.Rows[0]["EmployeeId"]);
					String SessionId = Convert.ToString(dt.Rows[0]["SessionId"]);
					String TourPlanId = Convert.ToString(dt.Rows[0]["TourPlanId"]);

					String[] paramname = { "@EmployeeId" };
					Object[] paramvalue = { EmployeeId };

					List<SqlParameter> sqlParams = new List<SqlParameter>();
					sqlParams = SqlHelper.Set_SQL_Parameters(paramname, paramvalue);
					// ExecuteScalar yields null when the procedure returns no row, which leads to
					// the "Invalid SessionId or EmployeeId." error.
					Object EmpDetail = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", sqlParams.ToArray());
					if (EmpDetail != null)
					{
						// The login value must contain at least two '|'-separated parts. With
						// fewer, including a DBNull result that converts to "", index 1 throws and
						// the catch reports it. Only the first two parts feed the session
						// generator.
						String[] EmpDetailSplit = Convert.ToString(EmpDetail).Split('|');
						String generatedSessionID = SynoLia.Helper.Generate_N_Validate_Session(EmpDetailSplit[0].ToString(), EmpDetailSplit[1].ToString());
						// This is an ordinal, case-sensitive string comparison, so the client must
						// send the generated value exactly.
						if (generatedSessionID == SessionId)
						{
							// A non-numeric TourPlanId makes Convert.ToInt64 throw a
							// FormatException, which surfaces as StatusMsg. The values go to the
							// procedure by position: the numeric plan id first, then the employee
							// id as text.
							DataSet dsTourPlanDetails = SqlHelper.ExecuteDataset(connString, "TourPlan_Detail_Get_By_TourPlanId_v2", new Object[] { Convert.ToInt64(TourPlanId), EmployeeId });
							if (dsTourPlanDetails.Tables.Count > 0 && dsTourPlanDetails.Tables[0].Rows.Count > 0)
							{
								foreach (DataRow drTourPlanDetails in dsTourPlanDetails.Tables[0].Rows)
								{
									drrow = new Dictionary<string, object>();
									drrow.Add("TourPlanId", (String)TourPlanId);
									drrow.Add("TourPlanDetailId", Convert.ToString(drTourPlanDetails["TourPlanDetailId"]));
									drrow.Add("BusinessPartnerId", Convert.ToString(drTourPlanDetails["BusinessPartnerId"]));
									drrow.Add("Code", Convert.ToString(drTourPlanDetails["Code"]));
									drrow.Add("FirstName", Convert.ToString(drTourPlanDetails["FirstName"]));
									drrow.Add("LastName", Convert.ToString(drTourPlanDetails["LastName"]));
									drrow.Add("BusinessName", Convert.ToString(drTourPlanDetails["BusinessName"]));
									drrow.Add("PreferredDay", Convert.ToString(drTourPlanDetails["PreferredDay"]));
									drrow.Add("CustomerTypeName", Convert.ToString(drTourPlanDetails["CustomerTypeName"]));
									// The source column is named CustomerType, but it is published
									// under the key CustomerTypeId.
									drrow.Add("CustomerTypeId", Convert.ToString(drTourPlanDetails["CustomerType"]));
									drrow.Add("TPDEIsApproved", Convert.ToString(drTourPlanDetails["TPDEIsApproved"]));
									dataSource.Add(drrow);
								}
								Dictionary<string, object> finalresult = new Dictionary<string, object>();
								finalresult.Add("responseData", dataSource);
								finalresult.Add("Status", "success");
								response.Add(finalresult);
								responseData = js.Serialize(response);
								responseData = responseData.Replace(@"\u0026", "&");
							}
							else
							{
								throw (new Exception("No Records Found."));
							}
						}
						else
						{
							throw (new Exception("Invalid SessionId or SessionId is not valid."));
						}
					}
					else
					{
						throw (new Exception("Invalid SessionId or EmployeeId."));
					}
				}
				else
				{
					throw (new Exception(requestData));
				}
			}
			catch (Exception ex)
			{
				// The error shape is a flat array entry with Status and StatusMsg and no
				// responseData wrapper. If the exception happened mid-loop, rows already added to
				// dataSource are serialized ahead of this entry.
				drrow = new Dictionary<string, object>();
				drrow.Add("Status", "error");
				drrow.Add("StatusMsg", ex.Message.ToString());
				dataSource.Add(drrow);
				responseData = js.Serialize(dataSource);
			}
			return responseData.Replace(@"u0026", @"&");
		}

		/// <summary>
		/// Lists business partners the employee can add to a tour plan, filtered by customer type,
		/// day of week and area. Stockists come from a different procedure and are reshaped into
		/// the same keys as other partners.
		/// </summary>
		public String TourPlan_Search_BusinessPartner_v2(String requestData)
		{
			string responseData = "";

			JavaScriptSerializer js = new JavaScriptSerializer();
			List<Dictionary<string, object>> dataSource = new List<Dictionary<string, object>>();
			Dictionary<string, object> drrow;
			List<Dictionary<string, object>> response = new List<Dictionary<string, object>>();
			try
			{
				DataSet ds = SynoLia.Helper.convertJsonStringToDataSet(requestData);
				if (ds.Tables[0].Rows.Count > 0)
				{
					DataTable dt = ds.Tables[0];

					if (!dt.Columns.Contains("EmployeeId"))
						throw (new Exception("EmployeeId Missing"));
					if (!dt.Columns.Contains("SessionID"))
						throw (new Exception("SessionId Missing"));
					else if (!dt.Columns.Contains("DeviceID"))
						throw (new Exception("DeviceID Missing"));
					else if (!dt.Columns.Contains("CustomerTypeId"))
						throw (new Exception("CustomerTypeId Missing"));
					else if (!dt.Columns.Contains("DayOfWeek"))
						throw (new Exception("DayOfWeek Missing"));
					else if (!dt.Columns.Contains("AreaName"))
						throw (new Exception("AreaName Missing"));

					String EmployeeId = Convert.ToString(dt.Rows[0]["EmployeeId"]);
					String SessionId = Convert.ToString(dt.Rows[0]["SessionId"]);
					String AreaName = Convert.ToString(dt.Rows[0]["AreaName"]);
					// An empty CustomerTypeId becomes 0; for example "3" gives 3 and "" gives 0. A
					// non-numeric or out-of-Int16-range value throws and is reported as the error
					// message.
					int CustomerTypeId = Convert.ToString(dt.Rows[0]["CustomerTypeId"]) != "" ? Convert.ToInt16(dt.Rows[0]["CustomerTypeId"]) : 0;
					String DayOfWeek = Convert.ToString(dt.Rows[0]["DayOfWeek"]);

					String[] paramname = { "@EmployeeId" };
					Object[] paramvalue = { EmployeeId };

					List<SqlParameter> sqlParams = new List<SqlParameter>();
					sqlParams = SqlHelper.Set_SQL_Parameters(paramname, paramvalue);
					Object EmpDetail = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", sqlParams.ToArray());
					if (EmpDetail != null)
					{
						String[] EmpDetailSplit = Convert.ToString(EmpDetail).Split('|');
						String generatedSessionID = SynoLia.Helper.Generate_N_Validate_Session(EmpDetailSplit[0].ToString(), EmpDetailSplit[1].ToString());
						if (generatedSessionID == SessionId)
						{
							// These named parameters are built for both branches but are only sent
							// on the non-stockist path. EmployeeId must be numeric here or
							// Convert.ToInt64 throws.
							String[] paramname_tp = { "@EmployeeId", "@CustomerType", "@BestDaytoVisit", "@AreaName" };
							Object[] paramvalue_tp = { Convert.ToInt64(EmployeeId), CustomerTypeId, DayOfWeek, AreaName };

							sqlParams = new List<SqlParameter>();
							sqlParams = SqlHelper.Set_SQL_Parameters(paramname_tp, paramvalue_tp);
							DataSet dsbp = new DataSet();
							// The stockist branch passes values by position: 0 and the employee
							// id.
							if (CustomerTypeId == (int)PartyType.Stockist)
							{
								dsbp = SqlHelper.ExecuteDataset(connString, "StockistMaster_Get_4_App", new Object[] { 0, Convert.ToInt64(EmployeeId) });
							}
							else
							{
								dsbp = SqlHelper.ExecuteDataset(connString, CommandType.StoredProcedure, "TourPlan_Search_BusinessPartner", sqlParams.ToArray());
							}
							if (dsbp.Tables.Count > 0 && dsbp.Tables[0].Rows.Count > 0)
							{
								if (CustomerTypeId == (int)PartyType.Stockist)
								{
									foreach (DataRow dr in dsbp.Tables[0].Rows)
									{
										drrow = new Dictionary<string, object>();
										drrow.Add("BusinessPartnerId", dr["StockistId"]);
										drrow.Add("FirstName", dr["StockistName"]);
										drrow.Add("LastName", "");
										// Stockist rows always report CustomerTypeId as the fixed
										// string "2". The stockist code is published under
										// BusinessName, and LastName is empty.
										drrow.Add("CustomerTypeId", "2");
										drrow.Add("BusinessName", dr["StockistCode"]);
										// When AreaName is DBNull, the stockist's StateName is
										// sent in its place.
										drrow.Add("AreaName", (dr["AreaName"] == System.DBNull.Value) ? dr["StateName"] : dr["AreaName"]);
										dataSource.Add(drrow);
									}
								}
								else
								{
									foreach (DataRow dr in dsbp.Tables[0].Rows)
									{
										drrow = new Dictionary<string, object>();
										// Only the listed columns are copied, under their own
										// names; other result columns are dropped. Keys appear
										// only if the procedure returns those columns, and values
										// are raw objects rather than strings.
										foreach (DataColumn dc in dsbp.Tables[0].Columns)
										{
											if (Convert.ToString(dc.ColumnName) == "BusinessPartnerId")
											{
												drrow.Add("BusinessPartnerId", dr[dc]);
											}
											else if (Convert.ToString(dc.ColumnName) == "Code")
											{
												drrow.Add("Code", dr[dc]);
											}
											else if (Convert.ToString(dc.ColumnName) == "FirstName")
											{
												drrow.Add("FirstName", dr[dc]);
											}
											else if (Convert.ToString(dc.ColumnName) == "LastName")
											{
												drrow.Add("LastName", dr[dc]);
											}
											else if (Convert.ToString(dc.ColumnName) == "BusinessName")
											{
												drrow.Add("BusinessName", dr[dc]);
											}
											else if (Convert.ToString(dc.ColumnName) == "BestDaytoVisit")
											{
												drrow.Add("BestDaytoVisit", dr[dc]);
											}
											else if (Convert.ToString(dc.ColumnName) == "IsApproved")
											{
												drrow.Add("IsApproved", dr[dc]);
											}
											else if (Convert.ToString(dc.ColumnName) == "AreaName")
											{
												// The area falls back to StateName when it is null.
												// A result without a StateName column then throws,
												// which aborts the whole response.
												drrow.Add("AreaName", (dr[dc] == System.DBNull.Value) ? dr["StateName"] : dr[dc]);
											}
											else if (Convert.ToString(dc.ColumnName) == "CustomerTypeId")
											{
												drrow.Add("CustomerTypeId", dr[dc]);
											}
										}
										dataSource.Add(drrow);
									}
								}

								Dictionary<string, object> finalresult = new Dictionary<string, object>();
								finalresult.Add("responseData", dataSource);
								finalresult.Add("Status", "success");
								response.Add(finalresult);
								responseData = js.Serialize(response);
								responseData = responseData.Replace(@"\u0026", "&");
							}
							else
							{
								throw (new Exception("No Records Found."));
							}
						}
						else
						{
							throw (new Exception("Invalid SessionId or SessionId is not valid."));
						}
					}
					else
					{
						throw (new Exception("Invalid SessionId or EmployeeId."));
					}
				}
				else
				{
					throw (new Exception(requestData));
				}
			}
			catch (Exception ex)
			{
				drrow = new Dictionary<string, object>();
				drrow.Add("Status", "error");
				drrow.Add("StatusMsg", ex.Message.ToString());
				dataSource.Add(drrow);
				responseData = js.Serialize(dataSource);
			}
			return responseData.Replace(@"u0026", @"&");
		}

		/// <summary>
		/// Lists the employee's own tour plans for a month and year, formatting each plan for
		/// editing. The plan's EmployeeId is replaced by a per-plan lookup.
		/// </summary>
		public String TourPlan_Search_By_RM_By_TourDate_4_Edit_v2(String requestData)
		{
			string responseData = "";

			JavaScriptSerializer js = new JavaScriptSerializer();
			List<Dictionary<string, object>> dataSource = new List<Dictionary<string, object>>();
			Dictionary<string, object> drrow;
			List<Dictionary<string, object>> response = new List<Dictionary<string, object>>();
			try
			{
				DataSet ds = SynoLia.Helper.convertJsonStringToDataSet(requestData);
				if (ds.Tables[0].Rows.Count > 0)
				{
					DataTable dt = ds.Tables[0];

					if (!dt.Columns.Contains("EmployeeId"))
						throw (new Exception("EmployeeId Missing"));
					if (!dt.Columns.Contains("SessionID"))
						throw (new Exception("SessionId Missing"));
					else if (!dt.Columns.Contains("DeviceID"))
						throw (new Exception("DeviceID Missing"));
					else if (!dt.Columns.Contains("TourPlanMonth"))
						throw (new Exception("TourPlanMonth Missing"));
					else if (!dt.Columns.Contains("TourPlanYear"))
						throw (new Exception("TourPlanYear Missing"));

					String EmployeeId = Convert.ToString(dt.Rows[0]["EmployeeId"]);
					String SessionId = Convert.ToString(dt.Rows[0]["SessionId"]);

					String TourPlanMonth = Convert.ToString(dt.Rows[0]["TourPlanMonth"]);
					String TourPlanYear = Convert.ToString(dt.Rows[0]["TourPlanYear"]);

					String[] paramname = { "@EmployeeId" };
					Object[] paramvalue = { EmployeeId };

					List<SqlParameter> sqlParams = new List<SqlParameter>();
					sqlParams = SqlHelper.Set_SQL_Parameters(paramname, paramvalue);
					Object EmpDetail = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", sqlParams.ToArray());
					if (EmpDetail != null)
					{
						String[] EmpDetailSplit = Convert.ToString(EmpDetail).Split('|');
						String generatedSessionID = SynoLia.Helper.Generate_N_Validate_Session(EmpDetailSplit[0].ToString(), EmpDetailSplit[1].ToString());
						if (generatedSessionID == SessionId)
						{
							String[] paramname_tp = { "@EmployeeId", "@TourPlanMonth", "@TourPlanYear" };
							Object[] paramvalue_tp = { EmployeeId, TourPlanMonth, TourPlanYear };

							sqlParams = new List<SqlParameter>();
							sqlParams = SqlHelper.Set_SQL_Parameters(paramname_tp, paramvalue_tp);
							DataSet dsTourPlanDate = SqlHelper.ExecuteDataset(connString, CommandType.StoredProcedure, "TourPlan_Get_By_RM_From_RMID_TourMonthYear_v2", sqlParams.ToArray());
							if (dsTourPlanDate.Tables.Count > 0 && dsTourPlanDate.Tables[0].Rows.Count > 0)
							{
								foreach (DataRow dr in dsTourPlanDate.Tables[0].Rows)
								{

									drrow = new Dictionary<string, object>();
									foreach (DataColumn dc in dsTourPlanDate.Tables[0].Columns)
									{
										if (dc.ColumnName == "TourPlanDate")
										{
											// Formats as day/month/year with two-digit day and
											// month, so day 5 of month 3 becomes "05/03/" plus the
											// year. The '/' in a custom format is the current
											// culture's date separator. A null date gives "".
											drrow.Add(dc.ColumnName, (dr[dc] != System.DBNull.Value) ? Convert.ToDateTime(dr[dc]).ToString("dd/MM/yyyy") : "");
										}
										else if (dc.ColumnName == "BPCount" ||
										dc.ColumnName == "TourPlanName" ||
										dc.ColumnName == "TourPlanId" ||
										dc.ColumnName == "IsApproved" ||
										dc.ColumnName == "Remark")
										{
											drrow.Add(dc.ColumnName, (dr[dc] == System.DBNull.Value) ? "" : Convert.ToString(dr[dc]));
										}
										else if (dc.ColumnName == "EmployeeId")
										{
											// This runs one extra stored-procedure call per row.
											// It needs the row's TourPlanId to be non-null and
											// numeric. A null scalar converts to "".
											String BMEmployeeId = Convert.ToString(SqlHelper.ExecuteScalar(connString, "GetBMEmployeeId_By_TourPlan_v2"
										, new Object[] { Convert.ToInt64(dr["TourPlanId"]) }));
											// The looked-up id is sent only when the row's own
											// EmployeeId is non-null; otherwise an empty string is
											// sent.
											drrow.Add(dc.ColumnName, (dr[dc] == System.DBNull.Value) ? "" : Convert.ToString(BMEmployeeId));
										}
										else if (dc.ColumnName == "TourPlanType")
										{
											// Type "1" becomes "Other Work
											// (<OtherFieldWorkName>)", for example "Other Work
											// (Meeting)"; every other value, including null,
											// becomes "Field Work". This requires an
											// OtherFieldWorkName column in the result.
											drrow.Add("TourPlanType", (Convert.ToString(dr["TourPlanType"]) == "1") ? "Other Work ("+ Convert.ToString(dr["OtherFieldWorkName"]) + ")" : "Field Work");
										}
									}
									dataSource.Add(drrow);
								}
								Dictionary<string, object> finalresult = new Dictionary<string, object>();
								finalresult.Add("responseData", dataSource);
								finalresult.Add("Status", "success");
								response.Add(finalresult);
								responseData = js.Serialize(response);
								responseData = responseData.Replace(@"\u0026", "&");
							}
							else
							{
								throw (new Exception("No Records Found."));
							}
						}
						else
						{
							throw (new Exception("Invalid SessionId or SessionId is not valid."));
						}
					}
					else
					{
						throw (new Exception("Invalid SessionId or EmployeeId."));
					}
				}
				else
				{
					throw (new Exception(requestData));
				}
			}
			catch (Exception ex)
			{
				drrow = new Dictionary<string, object>();
				drrow.Add("Status", "error");
				drrow.Add("StatusMsg", ex.Message.ToString());
				dataSource.Add(drrow);
				responseData = js.Serialize(dataSource);
			}
			return responseData.Replace(@"u0026", @"&");
		}

		/// <summary>
		/// Deletes one tour plan on behalf of the employee once the session check passes.
		/// </summary>
		public String TourPlan_Delete_By_RM_v2(String requestData)
		{
			string responseData = "";

			JavaScriptSerializer js = new JavaScriptSerializer();
			List<Dictionary<string, object>> dataSource = new List<Dictionary<string, object>>();
			Dictionary<string, object> drrow;
			List<Dictionary<string, object>> response = new List<Dictionary<string, object>>();
			try
			{
				DataSet ds = SynoLia.Helper.convertJsonStringToDataSet(requestData);
				if (ds.Tables[0].Rows.Count > 0)
				{
					DataTable dt = ds.Tables[0];

					if (!dt.Columns.Contains("EmployeeId"))
						throw (new Exception("EmployeeId Missing"));
					if (!dt.Columns.Contains("SessionID"))
						throw (new Exception("SessionId Missing"));
					else if (!dt.Columns.Contains("DeviceID"))
						throw (new Exception("DeviceID Missing"));

					else if (!dt.Columns.Contains("TourPlanId"))
						throw (new Exception("TourPlanId Missing"));

					String EmployeeId = Convert.ToString(dt.Rows[0]["EmployeeId"]);
					String SessionId = Convert.ToString(dt.Rows[0]["SessionId"]);

					String[] paramname = { "@EmployeeId" };
					Object[] paramvalue = { EmployeeId };

					List<SqlParameter> sqlParams = new List<SqlParameter>();
					sqlParams = SqlHelper.Set_SQL_Parameters(paramname, paramvalue);
					Object EmpDetail = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", sqlParams.ToArray());
					if (EmpDetail != null)
					{
						String[] EmpDetailSplit = Convert.ToString(EmpDetail).Split('|');
						String generatedSessionID = SynoLia.Helper.Generate_N_Validate_Session(EmpDetailSplit[0].ToString(), EmpDetailSplit[1].ToString());
						if (generatedSessionID == SessionId)
						{
							// TourPlanId is converted only after authentication, so a bad id is
							// reported only for a valid session.
							long TourPlanId = Convert.ToInt64(dt.Rows[0]["TourPlanId"]);

							String[] paramname_tp = { "@TourPlanId", "@EmployeeId"};
							Object[] paramvalue_tp = {TourPlanId, EmployeeId };

							sqlParams = new List<SqlParameter>();
							sqlParams = SqlHelper.Set_SQL_Parameters(paramname_tp, paramvalue_tp);
							// The affected row count is not read. Success is reported whenever the
							// procedure completes without throwing.
							SqlHelper.ExecuteNonQuery(connString, CommandType.StoredProcedure, "TourPlan_Delete_By_TourPlanId_By_RM_v2", sqlParams.ToArray());


							// The success shape here carries StatusMsg instead of a responseData
							// list.
							Dictionary<string, object> finalresult = new Dictionary<string, object>();
							finalresult.Add("Status", "success");
							finalresult.Add("StatusMsg", "Tour Plan successfully deleted.");
							response.Add(finalresult);
							responseData = js.Serialize(response);
							responseData = responseData.Replace(@"\u0026", "&");
						}
						else
						{
							throw (new Exception("Invalid SessionId or SessionId is not valid."));
						}
					}
					else
					{
						throw (new Exception("Invalid SessionId or EmployeeId."));
					}
				}
				else
				{
					throw (new Exception(requestData));
				}
			}
			catch (Exception ex)
			{
				drrow = new Dictionary<string, object>();
				drrow.Add("Status", "error");
				drrow.Add("StatusMsg", ex.Message.ToString());
				dataSource.Add(drrow);
				responseData = js.Serialize(dataSource);
			}
			// Unlike the other request methods, the text is returned without the final u0026
			// replacement.
			return responseData;
		}

		/// <summary>
		/// Lists the employee's tour plans for a month and year as seen from the given
		/// BMEmployeeId. Only date, count, name and id are returned per plan.
		/// </summary>
		public String TourPlan_Search_By_RM_From_BMId_N_TourDate_v2(String requestData)
		{
			string responseData = "";

			JavaScriptSerializer js = new JavaScriptSerializer();
			List<Dictionary<string, object>> dataSource = new List<Dictionary<string, object>>();
			Dictionary<string, object> drrow;
			List<Dictionary<string, object>> response = new List<Dictionary<string, object>>();
			try
			{
				DataSet ds = SynoLia.Helper.convertJsonStringToDataSet(requestData);
				if (ds.Tables[0].Rows.Count > 0)
				{
					DataTable dt = ds.Tables[0];

					if (!dt.Columns.Contains("EmployeeId"))
						throw (new Exception("EmployeeId Missing"));
					if (!dt.Columns.Contains("SessionID"))
						throw (new Exception("SessionId Missing"));
					else if (!dt.Columns.Contains("DeviceID"))
						throw (new Exception("DeviceID Missing"));
					else if (!dt.Columns.Contains("BMEmployeeId"))
						throw (new Exception("BMEmployeeId Missing"));
					else if (!dt.Columns.Contains("TourPlanMonth"))
						throw (new Exception("TourPlanMonth Missing"));
					else if (!dt.Columns.Contains("TourPlanYear"))
						throw (new Exception("TourPlanYear Missing"));

					String EmployeeId = Convert.ToString(dt.Rows[0]["EmployeeId"]);
					String SessionId = Convert.ToString(dt.Rows[0]["SessionId"]);

					String BMEmployeeId = Convert.ToString(dt.Rows[0]["BMEmployeeId"]);
					String TourPlanMonth = Convert.ToString(dt.Rows[0]["TourPlanMonth"]);
					String TourPlanYear = Convert.ToString(dt.Rows[0]["TourPlanYear"]);

					String[] paramname = { "@EmployeeId" };
					Object[] paramvalue = { EmployeeId };

					List<SqlParameter> sqlParams = new List<SqlParameter>();
					sqlParams = SqlHelper.Set_SQL_Parameters(paramname, paramvalue);
					Object EmpDetail = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "Login_Get_By_EmployeeId_4_App_Authentication", sqlParams.ToArray());
					if (EmpDetail != null)
					{
						String[] EmpDetailSplit = Convert.ToString(EmpDetail).Split('|');
						String generatedSessionID = SynoLia.Helper.Generate_N_Validate_Session(EmpDetailSplit[0].ToString(), EmpDetailSplit[1].ToString());
						if (generatedSessionID == SessionId)
						{
							String[] paramname_tp = { "@EmployeeId", "@TourPlanMonth", "@TourPlanYear", "@BMEmployeeId" };
							Object[] paramvalue_tp = { EmployeeId, TourPlanMonth, TourPlanYear, BMEmployeeId};

							sqlParams = new List<SqlParameter>();
							sqlParams = SqlHelper.Set_SQL_Parameters(paramname_tp, paramvalue_tp);
							// The BMEmployeeId is sent as the fourth named parameter. All ids and
							// the month and year are passed as text.
							DataSet dsTourPlanDate = SqlHelper.ExecuteDataset(connString, CommandType.StoredProcedure, "TourPlan_Get_By_RM_From_BMID_TourMonthYear_v2", sqlParams.ToArray());
							if (dsTourPlanDate.Tables.Count > 0 && dsTourPlanDate.Tables[0].Rows.Count > 0)
							{
								foreach (DataRow dr in dsTourPlanDate.Tables[0].Rows)
								{

									drrow = new Dictionary<string, object>();
									foreach (DataColumn dc in dsTourPlanDate.Tables[0].Columns)
									{
										if (dc.ColumnName == "TourPlanDate")
										{
											drrow.Add(dc.ColumnName, (dr[dc] != System.DBNull.Value) ? Convert.ToDateTime(dr[dc]).ToString("dd/MM/yyyy") : "");
										}
										else if (dc.ColumnName == "BusinessPartnerCount" ||
										dc.ColumnName == "TourPlanName" ||
										dc.ColumnName == "TourPlanId")
										{
											drrow.Add(dc.ColumnName, (dr[dc] == System.DBNull.Value) ? "" : Convert.ToString(dr[dc]));
										}
									}
									dataSource.Add(drrow);
								}

								Dictionary<string, object> finalresult = new Dictionary<string, object>();
								finalresult.Add("responseData", dataSource);
								finalresult.Add("Status", "success");
								response.Add(finalresult);
								responseData = js.Serialize(response);
								responseData = responseData.Replace(@"\u0026", "&");
							}
							else
							{
								throw (new Exception("No Records Found."));
							}
						}
						else
						{
							throw (new Exception("Invalid SessionId or SessionId is not valid."));
						}
					}
					else
					{
						throw (new Exception("Invalid SessionId or EmployeeId."));
					}
				}
				else
				{
					throw (new Exception(requestData));
				}
			}
			catch (Exception ex)
			{
				drrow = new Dictionary<string, object>();
				drrow.Add("Status", "error");
				drrow.Add("StatusMsg", ex.Message.ToString());
				dataSource.Add(drrow);
				responseData = js.Serialize(dataSource);
			}
			return responseData.Replace(@"u0026", @"&");
		}

		#endregion


		/// <summary>
		/// Returns the scalar from TourPlan_Exists_4_Deviation_new as Int64, or 0 when the
		/// procedure yields no row or a null value. For example, a returned 42 gives 42. Conversion
		/// and database exceptions are not caught here and reach the caller.
		/// </summary>
		public Int64 TourPlan_Exists_4_Deviation_new(Int64 EmployeeId, DateTime TourPlanDate)
		{
			String[] paramname = { "@EmployeeId", "@TourPlanDate" };
			Object[] paramvalue = { EmployeeId, TourPlanDate };

			List<SqlParameter> sqlParams = new List<SqlParameter>();
			sqlParams = SqlHelper.Set_SQL_Parameters(paramname, paramvalue);

			Object dt = SqlHelper.ExecuteScalar(connString, CommandType.StoredProcedure, "TourPlan_Exists_4_Deviation_new", sqlParams.ToArray());
			// Both DBNull (a row with a null first column) and null (no row at all) map to 0, so
			// callers cannot tell these apart from a stored 0.
			if (dt != System.DBNull.Value)
			{
				if (dt != null)
				{
					return Convert.ToInt64(dt);
				}
				else
				{
					return 0;
				}
			}
			else
			{
				return 0;
			}
		}

	}
}
