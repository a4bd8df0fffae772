/*
 * Gathers static helpers for an order web application. It sends SMTP mail using settings from app
 * configuration, and it builds HTML order emails by running stored procedures through SqlHelper
 * and nesting the tables that one builder returns inside another. It also offers hashing,
 * distance, order-number, lookup-or-create, time-zone and random-value helpers. A typical email
 * goes from a body builder such as Email_Template_Order_Detail, through a wrapper such as
 * Email_Standard_Template, to one of the send methods. The order and detail HTML builders report
 * failure by returning "1|" plus the exception message instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Web;
using System.Net.Mail;
using System.Net;
using System.IO;
using System.Text;

using System.Data.SqlClient;
using System.Data;

using System.Xml;
using Newtonsoft.Json;
using System.Web.Configuration;
using System.Security.Cryptography;
using System.Device.Location;
using System.Globalization;

namespace SynoLia
{
    /// <summary>
    /// Keeps no fields; every method works only from its arguments, configuration, the clock or the
    /// database on each call.
    /// </summary>
    public class Helper
    {
        /// <summary>
        /// Sends a high-priority HTML message from sFromEmailId under a fixed display name. It
        /// signs in with the SMTP_Username_RA and SMTP_Password_RA settings rather than the general
        /// account that SendEmail uses. sCC and sBCC take semicolon-separated addresses. Only the
        /// Send call is guarded: a malformed address throws FormatException from MailAddress before
        /// any network work starts, while a send failure is written to the console and then
        /// rethrown.
        /// </summary>
        public static void send_Email_Retailer_App(string sTo, string sHTMLBody, string sSubject, string sBCC, string sCC, string sFromEmailId)
        {
            MailAddress fromAddress = new MailAddress(sFromEmailId, "Norlavel Orders");
            MailAddress toAddress = new MailAddress(sTo, "");

            MailMessage mailMessage = new MailMessage(fromAddress, toAddress);
            mailMessage.Subject = sSubject;
            mailMessage.Body = sHTMLBody;
            mailMessage.IsBodyHtml = true;
            mailMessage.Priority = MailPriority.High;

            if (!string.IsNullOrEmpty(sCC))
            {
                string[] sCCList;
                // Empty pieces from doubled or trailing semicolons are skipped, so two addresses
                // separated by ";;" and followed by a final ";" add exactly two CC entries.
                sCCList = sCC.Split(';');
                for (int i = 0; i < sCCList.Length; i++)
                {
                    if (!string.IsNullOrEmpty(sCCList[i]))
                    {
                        mailMessage.CC.Add(new MailAddress(sCCList[i]));
                    }
                }
            }

            // BCC follows the same splitting rule as CC; these recipients receive the mail but do
            // not appear in the visible headers.
            if (!string.IsNullOrEmpty(sBCC))
            {
                string[] sBCCList;
                sBCCList = sBCC.Split(';');
                for (int i = 0; i < sBCCList.Length; i++)
                {
                    if (!string.IsNullOrEmpty(sBCCList[i]))
                    {
                        mailMessage.Bcc.Add(new MailAddress(sBCCList[i]));
                    }
                }
            }

            // Convert.ToInt16 turns a missing SMTP_Port setting into 0 and throws
            // OverflowException for any port above 32767.
            SmtpClient smtpMailClient = new SmtpClient(ConfigurationManager.AppSettings["SMTP_Host"], Convert.ToInt16(ConfigurationManager.AppSettings["SMTP_Port"]));
            NetworkCredential basicCredential = new NetworkCredential();
            basicCredential.UserName = Convert.ToString(ConfigurationManager.AppSettings["SMTP_Username_RA"]);
            basicCredential.Password = Convert.ToString(ConfigurationManager.AppSettings["SMTP_Password_RA"]);

            smtpMailClient.Credentials = basicCredential;
            // SSL is enabled only when the setting is exactly the lowercase text "true"; "True" or
            // "1" leaves it off.
            smtpMailClient.EnableSsl = ConfigurationManager.AppSettings["SMTP_SSL"] == "true" ? true : false;
            smtpMailClient.DeliveryMethod = SmtpDeliveryMethod.Network;
            try
            {
                smtpMailClient.Send(mailMessage);
            }
            catch (Exception e)
            {
                Console.WriteLine("Exception caught in CreateCopyMessage(): {0}", e.ToString());
                // A bare throw keeps the original exception and its stack trace for the caller.
                throw;
            }
        }

        /// <summary>
        /// Builds the same kind of high-priority HTML message but hands delivery to SendEmail,
        /// which signs in with the general SMTP_Username and SMTP_Password settings. An empty
        /// sFromEmailId falls back to the SMTP_FromEmail setting, while a null one throws
        /// NullReferenceException on Length. Every failure inside, including bad addresses, is
        /// rethrown as a plain Exception that carries only the message, so the original exception
        /// type and stack trace do not reach the caller.
        /// </summary>
        public static void Send_Email_Custom_Sender(string sTo, string sHTMLBody, string sSubject, string sBCC, string sCC, string sFromEmailId)
        {
            try
            {
                //Creating MailMessage instance  
                MailMessage objMailMessage = new MailMessage();
                //Setting MailMessage "Subject", "Body" and "To'"  
                objMailMessage.Subject = sSubject;
                objMailMessage.Body = sHTMLBody;
                // sTo is parsed as one address, unlike the semicolon lists accepted for CC and
                // BCC.
                objMailMessage.To.Add(new MailAddress(sTo));
                if (sFromEmailId.Length == 0)
                {
                    objMailMessage.From = new MailAddress(Convert.ToString(ConfigurationManager.AppSettings["SMTP_FromEmail"]));
                }
                else
                {
                    objMailMessage.From = new MailAddress(sFromEmailId);
                }

                // Same rule as in send_Email_Retailer_App: empty pieces are skipped, and each
                // remaining piece must parse as an address or MailAddress throws.
                if (!string.IsNullOrEmpty(sCC))
                {
                    string[] sCCList;
                    sCCList = sCC.Split(';');
                    for (int i = 0; i < sCCList.Length; i++)
                    {
                        if (!string.IsNullOrEmpty(sCCList[i]))
                        {
                            objMailMessage.CC.Add(new MailAddress(sCCList[i]));
                        }
                    }
                }
                if (!string.IsNullOrEmpty(sBCC))
                {
                    string[] sBCCList;
                    sBCCList = sBCC.Split(';');
                    for (int i = 0; i < sBCCList.Length; i++)
                    {
                        if (!string.IsNullOrEmpty(sBCCList[i]))
                        {
                            objMailMessage.Bcc.Add(new MailAddress(sBCCList[i]));
                        }
                    }
                }
                objMailMessage.IsBodyHtml = true;
                //Setting MailMessage Priority to high   
                objMailMessage.Priority = MailPriority.High;

                // Delivery is synchronous; an exception already wrapped by SendEmail is wrapped
                // again below, still keeping only its message text.
                SendEmail(objMailMessage);
            }
            catch (Exception e)
            {
                throw new System.Exception(e.Message.ToString());
            }
        }

        /// <summary>
        /// Accepts object and casts it to MailMessage; the cast sits outside the try, so a
        /// non-MailMessage argument throws InvalidCastException directly. The client reads the same
        /// SMTP_Host, SMTP_Port and SMTP_SSL settings as send_Email_Retailer_App but uses the
        /// general credentials. Only SmtpException is turned into a plain Exception with the same
        /// message. Other failures, such as FormatException from a non-numeric port setting,
        /// propagate unchanged.
        /// </summary>
        public static void SendEmail(object mailMsg)
        {
            //Converting MailMessage object to MailMessage class instance compatible with MailMessage() need object to be passed in parameter  
            MailMessage objMailMessage = (MailMessage)mailMsg;

            try
            {
                // Setting SMTP client details and send Email  
                SmtpClient oSmtp = new SmtpClient(ConfigurationManager.AppSettings["SMTP_Host"], Convert.ToInt16(ConfigurationManager.AppSettings["SMTP_Port"]));
                NetworkCredential basicCredential = new NetworkCredential();
                basicCredential.UserName = Convert.ToString(ConfigurationManager.AppSettings["SMTP_Username"]);
                basicCredential.Password = Convert.ToString(ConfigurationManager.AppSettings["SMTP_Password"]);

                oSmtp.Credentials = basicCredential;
                oSmtp.EnableSsl = ConfigurationManager.AppSettings["SMTP_SSL"] == "true" ? true : false;
                oSmtp.DeliveryMethod = SmtpDeliveryMethod.Network;
                oSmtp.Send(objMailMessage);
            }
            catch (SmtpException e)
            {
                throw new System.Exception(e.Message.ToString());
            }

        }

        /// <summary>
        /// Wraps sEmailBody in an 800-pixel centred page, with a logo row above it and two footer
        /// rows below. sEmailBody must already be HTML because it is inserted without encoding. The
        /// logo URL is the domainName setting followed directly by a relative image path, so that
        /// setting must end with a slash.
        /// </summary>
        public static string Email_Standard_Template(string sEmailBody)
        {
            StringBuilder EmailBody = new StringBuilder();
            EmailBody.Append("<!doctype html><html><head><meta charset=\"utf-8\"><style>body {font-size: 14px;font-family: 'Myriad Pro', 'DejaVu Sans Condensed', Helvetica, Arial, 'sans-serif';text-transform: capatilize;padding: 0px;margin: 2px;font-weight: 300;}.customisation-display ul {background: #fff;margin: 0;padding: 0;font-size: 14px;list-style: none;}.customisation-display ul li {float: left;margin-right: 30px;}.customisation-display span {margin-right: 5px;font-weight: 300;}table tr td {border: 1px solid #f7f7f7;padding:5px;}</style></head>");
            EmailBody.Append("<body style=\"background-color: #f7f7f7;\">");
            EmailBody.Append("<table width=\"800\" border=\"0\" align=\"center\" cellpadding=\"0\" cellspacing=\"0\" bgcolor=\"#fff\">");
            EmailBody.Append("<tbody>");
            EmailBody.Append("<tr><td align=\"center\" valign=\"middle\" style=\"padding: 20px\">");
            EmailBody.Append("<img src=\"" + ConfigurationManager.AppSettings["domainName"] + "img/kh-logo-default.png\" alt=\"\" />");
            EmailBody.Append("</td></tr>");
            // The whole body becomes the content of one cell, so nested tables such as those from
            // Email_Template_Order_Detail render as they are.
            EmailBody.Append("<tr><td>" + sEmailBody + "</td></tr>");
            EmailBody.Append("<tr><td align=\"center\" style=\"padding: 20px 10px; font-family: 'Myriad Pro', 'DejaVu Sans Condensed', Helvetica, Arial, 'sans-serif'; font-size: 12px; color: #787878; border-top: 1px solid #efefef\">Unit 10, 2nd Floor, Example Trade Centre, Sample Road, Sampletown - 000000</td></tr>");
            EmailBody.Append("<tr><td align=\"center\" style=\"padding: 10px; font-family: 'Myriad Pro', 'DejaVu Sans Condensed', Helvetica, Arial, 'sans-serif'; font-size: 12px; color: #787878; border-top: 1px solid #efefef\">&copy; 2020 BradetoHealth</td></tr>");
            EmailBody.Append("</body>");
            EmailBody.Append("</html>");
            return EmailBody.ToString();
        }

        /// <summary>
        /// Same wrapping, for messages sent through send_Email_Retailer_App. It differs in a
        /// 750-pixel width, a fixed absolute logo URL instead of the domainName setting, smaller
        /// cell padding, and an empty 30-pixel spacer row before the footer.
        /// </summary>
        public static string Email_Standard_Template_RetailerApp(string sEmailBody)
        {
            StringBuilder EmailBody = new StringBuilder();
            EmailBody.Append("<!doctype html><html><head><meta charset=\"utf-8\"><style>body {font-size: 14px;font-family: 'Myriad Pro', 'DejaVu Sans Condensed', Helvetica, Arial, 'sans-serif';text-transform: capatilize;padding: 0px;margin: 2px;font-weight: 300;}.customisation-display ul {background: #fff;margin: 0;padding: 0;font-size: 14px;list-style: none;}.customisation-display ul li {float: left;margin-right: 30px;}.customisation-display span {margin-right: 5px;font-weight: 300;}table tr td {padding:2px;}</style></head>");
            EmailBody.Append("<body style=\"background-color: #f7f7f7;\">");
            EmailBody.Append("<table width=\"750\" border=\"0\" align=\"center\" cellpadding=\"0\" cellspacing=\"0\" bgcolor=\"#fff\">");
            EmailBody.Append("<tbody>");
            EmailBody.Append("<tr><td align=\"center\" valign=\"middle\" style=\"padding: 20px\">");
            EmailBody.Append("<img src=\"https://norlavel.example/assets/img/norlavel-logo.png\" style=\"width:200px;\" alt=\"\" />");
            EmailBody.Append("</td></tr>");
            EmailBody.Append("<tr><td>" + sEmailBody + "</td></tr>");
            EmailBody.Append("<tr><td style=\"height: 30px;\"></td></tr>");
            EmailBody.Append("<tr><td colspan=\"2\" align=\"center\" style=\"padding: 20px 10px; font-family: 'Myriad Pro', 'DejaVu Sans Condensed', Helvetica, Arial, 'sans-serif'; font-size: 12px; color: #787878; border-top: 1px solid #efefef\">Unit 10, 2nd Floor, Example Trade Centre, Sample Road, Sampletown - 000000</td></tr>");
            EmailBody.Append("<tr><td colspan=\"2\" align=\"center\" style=\"padding: 10px; font-family: 'Myriad Pro', 'DejaVu Sans Condensed', Helvetica, Arial, 'sans-serif'; font-size: 12px; color: #787878; border-top: 1px solid #efefef\">&copy; 2020 norlavel</td></tr>");
            EmailBody.Append("</body>");
            EmailBody.Append("</html>");
            return EmailBody.ToString();
        }

        /// <summary>
        /// Builds an order email body from the Order_Details_Get_By_OrderId result. It writes a
        /// header with the order number and date, a priced line table and a totals block. It then
        /// adds three sections produced by the stockist, business-partner and employee builders for
        /// the same order. Each of those runs its own query, so one call makes four database round
        /// trips. Any exception ends the method with "1|" plus the message instead of HTML,
        /// including the one raised when the result has no rows and Rows[0] does not exist.
        /// </summary>
        public static string Email_Template_Order_Detail(long OrderId, string connString)
        {
            string sResult = "";
            StringBuilder HTML = new StringBuilder();
            try
            {
                object[] paramValue = { OrderId };
                DataSet ds = SqlHelper.ExecuteDataset(connString, "Order_Details_Get_By_OrderId", paramValue);

                int iTotalStockQty = 0;
                int iTotalSchemeQty = 0;

                decimal dTotalStockAmount, dTotalSchemeAmount;
                dTotalStockAmount = dTotalSchemeAmount = 0;

                HTML.Append("<table border=\"0\" align=\"center\" cellpadding=\"10\" cellspacing=\"0\" bgcolor=\"#fff\" style=\"width:100%;color: #787878\">");
                HTML.Append("<tbody>");
                HTML.Append("<tr><td>");
                HTML.Append("<table border=\"0\" cellspacing=\"0\" cellpadding=\"0\" style=\"width:100%\">");
                HTML.Append("<tr>");
                HTML.Append("<td align=\"left\" style=\"padding: 10px 20px; font-family: 'Myriad Pro', 'DejaVu Sans Condensed', Helvetica, Arial, 'sans-serif'; font-size: 13px; color: #787878\">");
                // The header reads the first row only, so OrderNo and CreatedDateTime are taken
                // from whichever line comes first; the date is printed day first.
                HTML.Append("ORDER NO : #" + Convert.ToString(ds.Tables[0].Rows[0]["OrderNo"]));
                HTML.Append("</td>");
                HTML.Append("<td align=\"right\" style=\"padding: 10px 20px; font-family: 'Myriad Pro', 'DejaVu Sans Condensed', Helvetica, Arial, 'sans-serif'; font-size: 13px; color: #787878\">");
                HTML.Append("ORDER DATE : " + Convert.ToDateTime(ds.Tables[0].Rows[0]["CreatedDateTime"]).ToString("dd/MM/yyyy"));
                HTML.Append("</td>");
                HTML.Append("</tr>");
                HTML.Append("<tr><td colspan=\"2\" align=\"center\" style=\"font-family: 'Myriad Pro', 'DejaVu Sans Condensed', Helvetica, Arial, 'sans-serif'; font-size: 13px; color: #787878; border-bottom: 1px solid #efefef\">SALES ORDER INTIMATION</td></tr>");
                HTML.Append("</table><br>");
                HTML.Append("<table border=\"0\" cellspacing=\"0\" cellpadding=\"0\" style=\"width:100%;color: #787878;\">");
                HTML.Append("<thead><tr style=\"background:#f7f7f7\"><td align=\"left\" style=\"font-family: 'Myriad Pro', 'DejaVu Sans Condensed', Helvetica, Arial, 'sans-serif'; font-size: 13px; color: #787878; border-bottom: 1px solid #efefef\"><b>Product Name</b></td><td align=\"right\" style=\"font-family: 'Myriad Pro', 'DejaVu Sans Condensed', Helvetica, Arial, 'sans-serif'; font-size: 13px; color: #787878; border-bottom: 1px solid #efefef\"><b>MRP with GST</b></td><td align=\"right\" style=\"font-family: 'Myriad Pro', 'DejaVu Sans Condensed', Helvetica, Arial, 'sans-serif'; font-size: 13px; color: #787878; border-bottom: 1px solid #efefef\"><b>PTR</b></td><td width=\"80px\" align=\"right\" style=\"font-family: 'Myriad Pro', 'DejaVu Sans Condensed', Helvetica, Arial, 'sans-serif'; font-size: 13px; color: #787878; border-bottom: 1px solid #efefef\"><b>Unit</b></td><td width=\"80px\" align=\"right\" style=\"font-family: 'Myriad Pro', 'DejaVu Sans Condensed', Helvetica, Arial, 'sans-serif'; font-size: 13px; color: #787878; border-bottom: 1px solid #efefef\"><b>Discount</b></td><td width=\"100px\" align=\"right\" style=\"font-family: 'Myriad Pro', 'DejaVu Sans Condensed', Helvetica, Arial, 'sans-serif'; font-size: 13px; color: #787878; border-bottom: 1px solid #efefef\"><b>Final Rate to Retailer</b></td><td width=\"100px\" align=\"right\" style=\"font-family: 'Myriad Pro', 'DejaVu Sans Condensed', Helvetica, Arial, 'sans-serif'; font-size: 13px; color: #787878; border-bottom: 1px solid #efefef\"><b>Amount</b></td></tr></thead>");
                HTML.Append("<tbody>");
                // DataTable.Select with SchemeId='0' picks the plain stock lines, and SchemeId 1
                // lines are rendered separately below. A line with any other SchemeId appears in
                // neither group.
                DataRow[] drStockList = ds.Tables[0].Select("SchemeId='0'");
                if (drStockList.Length > 0)
                {
                    for (int i = 0; i < drStockList.Length; i++)
                    {
                        decimal dcd_StockRATE = 0;

                        // GST is added on top of MRP as a percentage: MRP 100 with GST 12 gives
                        // 100 + 100 × 12 / 100 = 112, shown as 112.00. A zero MRP skips the
                        // multiplication and stays 0.
                        decimal MRP_GST_Incl = Convert.ToDecimal(drStockList[i]["MRP"]) + (Convert.ToDecimal(drStockList[i]["MRP"]) == 0 ? 0 : (Convert.ToDecimal(drStockList[i]["MRP"]) * Convert.ToDecimal(drStockList[i]["GST"]) / 100));

                        HTML.Append("<tr>");

                        HTML.Append("<td align=\"left\" style=\"font-family: 'Myriad Pro', 'DejaVu Sans Condensed', Helvetica, Arial, 'sans-serif'; font-size: 13px; color: #787878; border-bottom: 1px solid #efefef\">" + Convert.ToString(drStockList[i]["ProductName"]));
                        HTML.Append("</td>");
                        HTML.Append("<td width=\"80px\" align=\"right\" style=\"font-family: 'Myriad Pro', 'DejaVu Sans Condensed', Helvetica, Arial, 'sans-serif'; font-size: 13px; color: #787878; border-bottom: 1px solid #efefef\">" + String.Format("{0:0.00}", MRP_GST_Incl) + "</td>");
                        HTML.Append("<td width=\"80px\" align=\"right\" style=\"font-family: 'Myriad Pro', 'DejaVu Sans Condensed', Helvetica, Arial, 'sans-serif'; font-size: 13px; color: #787878; border-bottom: 1px solid #efefef\">" + String.Format("{0:0.00}", Convert.ToDecimal(drStockList[i]["PTR"])) + "</td>");
                        HTML.Append("<td width=\"80px\" align=\"right\" style=\"font-family: 'Myriad Pro', 'DejaVu Sans Condensed', Helvetica, Arial, 'sans-serif'; font-size: 13px; color: #787878; border-bottom: 1px solid #efefef\">" + Convert.ToString(drStockList[i]["Qty"]) + "</td>");
                        // The discount cell stays blank when DiscountApplicable is zero. Otherwise
                        // the value is converted to an int, formatted with two decimals and
                        // followed by a percent sign, so 10 shows as 10.00%.
                        HTML.Append("<td width=\"80px\" align=\"right\" align=\"right\" style=\"font-family: 'Myriad Pro', 'DejaVu Sans Condensed', Helvetica, Arial, 'sans-serif'; font-size: 13px; color: #787878; border-bottom: 1px solid #efefef\">" + (Convert.ToInt32(drStockList[i]["DiscountApplicable"]) == 0 ? "" : (String.Format("{0:0.00}", Convert.ToInt32(drStockList[i]["DiscountApplicable"])) + "%")) + "</td>");

                        // The final rate takes the discount percentage off PTR: PTR 80 with
                        // discount 10 gives 80 − 80 × 10 / 100 = 72.00.
                        dcd_StockRATE = Convert.ToDecimal(drStockList[i]["PTR"]) - (Convert.ToInt32(drStockList[i]["DiscountApplicable"]) == 0 ? 0 : (Convert.ToDecimal(drStockList[i]["PTR"]) * Convert.ToDecimal(drStockList[i]["DiscountApplicable"]) / 100));
                        HTML.Append("<td width=\"80px\" align=\"right\" style=\"font-family: 'Myriad Pro', 'DejaVu Sans Condensed', Helvetica, Arial, 'sans-serif'; font-size: 13px; color: #787878; border-bottom: 1px solid #efefef\">" + String.Format("{0:0.00}", dcd_StockRATE) + "</td>");

                        // Qty is read as a 16-bit integer, so a quantity above 32767 throws
                        // OverflowException and ends the method through the catch. Qty 5 at rate
                        // 72 gives a line total of 360.00, which is added to the stock total.
                        decimal dc_ItemTotal = Convert.ToInt16(drStockList[i]["Qty"]) * dcd_StockRATE;
                        dTotalStockAmount += dc_ItemTotal;
                        HTML.Append("<td width=\"100px\" align=\"right\" style=\"font-family: 'Myriad Pro', 'DejaVu Sans Condensed', Helvetica, Arial, 'sans-serif'; font-size: 13px; color: #787878; border-bottom: 1px solid #efefef\">" + String.Format("{0:0.00}", dc_ItemTotal) + "</td>");

                        HTML.Append("</tr>");

                        // This running quantity feeds the Total Qty row of the totals block.
                        iTotalStockQty += Convert.ToInt16(drStockList[i]["Qty"]);
                    }
                }
                // For each scheme line the table shows the product with its description, the
                // scheme name and voucher code joined by "|", the quantity, the PTR and the
                // quantity × PTR total. Those amounts use the default ToString form rather than
                // two fixed decimals.
                DataRow[] drSchemeList = ds.Tables[0].Select("SchemeId='1'");
                if (drSchemeList.Length > 0)
                {
                    for (int i = 0; i < drSchemeList.Length; i++)
                    {
                        HTML.Append("<tr>");
                        HTML.Append("<td align=\"left\">" + Convert.ToString(drSchemeList[i]["ProductName"]) + "<p style=\"font-weight: 300;\">" + Convert.ToString(drSchemeList[i]["ProductDescription"]) + "</p></td>");
                        HTML.Append("<td align=\"left\">" + (Convert.ToInt64(drSchemeList[i]["SchemeId"]) == 0 ? "" : (Convert.ToString(drSchemeList[i]["SchemeName"]) + "|" + Convert.ToString(drSchemeList[i]["VoucherCode"]))) + "</td>");
                        HTML.Append("<td width=\"80px\" align=\"right\">" + Convert.ToString(drSchemeList[i]["Qty"]) + "</td>");
                        HTML.Append("<td width=\"100px\" align=\"right\">" + Convert.ToString(drSchemeList[i]["PTR"]) + "</td>");
                        decimal dc_ItemTotal = Convert.ToInt16(drSchemeList[i]["Qty"]) * Convert.ToDecimal(drSchemeList[i]["PTR"]);
                        dTotalSchemeAmount += dc_ItemTotal;
                        HTML.Append("<td width=\"100px\" align=\"right\">" + Convert.ToString(dc_ItemTotal) + "</td>");
                        HTML.Append("</tr>");

                        iTotalSchemeQty += Convert.ToInt16(drSchemeList[i]["Qty"]);
                    }
                }

                string sTotalAmount = Convert.ToString(ds.Tables[0].Rows[0]["TotalAmount"]);

                HTML.Append("<tr>");
                HTML.Append("<td colspan='10' align=\"right\">");
                HTML.Append("<table border=\"0\" cellspacing=\"0\" cellpadding=\"0\" class=\"table\" style=\"width:100%\">");
                HTML.Append("<tbody>");
                // The totals block shows only the stock lines: Total Qty is iTotalStockQty and
                // Grand Total is dTotalStockAmount, so scheme quantities and amounts enter neither
                // figure.
                HTML.Append("<tr><td align=\"right\" style=\"font-family: 'Myriad Pro', 'DejaVu Sans Condensed', Helvetica, Arial, 'sans-serif'; font-size: 13px; color: #787878; border-bottom: 1px solid #efefef\"><b>Total Qty</b></td><td align=\"right\" width=\"100px\" style=\"font-family: 'Myriad Pro', 'DejaVu Sans Condensed', Helvetica, Arial, 'sans-serif'; font-size: 13px; color: #787878; border-bottom: 1px solid #efefef\"><b>" + iTotalStockQty.ToString() + "</b></td></tr>");
                HTML.Append("<tr><td align=\"right\" style=\"font-family: 'Myriad Pro', 'DejaVu Sans Condensed', Helvetica, Arial, 'sans-serif'; font-size: 13px; color: #787878; border-bottom: 1px solid #efefef\"><b>Grand Total</b></td><td align=\"right\" width=\"100px\" style=\"font-family: 'Myriad Pro', 'DejaVu Sans Condensed', Helvetica, Arial, 'sans-serif'; font-size: 13px; color: #787878; border-bottom: 1px solid #efefef\"><b>" + String.Format("{0:0.00}", dTotalStockAmount) + "</b></td></tr>");
                HTML.Append("</td></tbody></table>");
                HTML.Append("</tr>");

                HTML.Append("</tbody>");
                HTML.Append("</table>");
                HTML.Append("</td></tr>");

                HTML.Append("<tr><td align=\"center\" style=\"font-family: 'Myriad Pro', 'DejaVu Sans Condensed', Helvetica, Arial, 'sans-serif'; font-size: 12px; color: #787878; border-bottom: 1px solid #efefef\">Stockist Detail</td></tr>");
                HTML.Append("<tr><td>");
                // Each nested builder returns either its own table or its "1|message" string, so a
                // failure there appears as text inside the email rather than failing this method.
                HTML.Append(Email_Template_Stockist_Detail_By_OrderId(OrderId, connString));
                HTML.Append("</td></tr>");

                HTML.Append("<tr><td align=\"center\" style=\"font-family:'Myriad Pro', 'DejaVu Sans Condensed', Helvetica, Arial, 'sans-serif'; font-size: 12px; color: #787878; border-bottom: 1px solid #efefef\">Business Partner</td></tr>");
                HTML.Append("<tr><td>");
                HTML.Append(Email_Template_BusinessPartner_Detail_By_OrderId(OrderId, connString));
                HTML.Append("</td></tr>");

                HTML.Append("<tr><td align=\"center\" style=\"font-family: 'Myriad Pro', 'DejaVu Sans Condensed', Helvetica, Arial, 'sans-serif'; font-size: 12px; color: #787878; border-bottom: 1px solid #efefef\">Employee</td></tr>");
                HTML.Append("<tr><td>");
                HTML.Append(Email_Template_Employee_Detail_By_OrderId(OrderId, connString));
                HTML.Append("</td></tr>");

                HTML.Append("<tr><td align=\"center\" style=\"padding-top:20px;font-family:'Myriad Pro', 'DejaVu Sans Condensed', Helvetica, Arial, 'sans-serif'; font-size: 14px; color: #787878;\">Thank You,<br /> Team Bradeto Health</td></tr>");
                HTML.Append("</tbody></table>");

                // A successful build returns from inside the try; the final return is reached only
                // after the catch has set the error string.
                return sResult = HTML.ToString();
            }
            catch (Exception ex)
            {
                // Callers detect failure by the leading "1|"; the partly built HTML is discarded.
                sResult = "1|" + ex.Message.ToString();
            }
            return sResult;
        }

        /// <summary>
        /// Builds the retailer-app order body from Order_Details_Get_By_OrderId_Retailer_App. It
        /// shows the order number and date, places the business-partner and employee blocks side by
        /// side, and then adds a four-column summary of the stock lines. Unlike
        /// Email_Template_Order_Detail it applies no GST or discount and lists no scheme lines.
        /// Failures return "1|" plus the exception message.
        /// </summary>
        public static string Email_Template_Order_Detail_RetailerApp(long OrderId, string connString)
        {
            string sResult = "";
            StringBuilder HTML = new StringBuilder();
            try
            {
                object[] paramValue = { OrderId };
                DataSet ds = SqlHelper.ExecuteDataset(connString, "Order_Details_Get_By_OrderId_Retailer_App", paramValue);

                int iTotalStockQty = 0;
                // Running total of Qty × PTR over the stock lines, held as a double and printed as
                // the Total Val. figure.
                double iDiscountAvail = 0;

                HTML.Append("<table style=\"width:100%;border:none;\">");
                HTML.Append("<tr>");
                HTML.Append("<td align=\"left\" style=\"padding-bottom:20px;width:50%;\">");
                HTML.Append("<strong>Order No :</strong> #" + Convert.ToString(ds.Tables[0].Rows[0]["OrderNo"]));
                HTML.Append("</td>");
                HTML.Append("<td align=\"left\" style=\"padding-bottom:20px;width:50%;\">");
                HTML.Append("<strong>Order Date :</strong> " + Convert.ToDateTime(ds.Tables[0].Rows[0]["CreatedDateTime"]).ToString("dd/MM/yyyy"));
                HTML.Append("</td>");
                HTML.Append("</tr>");
                HTML.Append("<tr><td align=\"left\"><strong>Retailer Details</strong></td><td align=\"left\"><strong>Business Manager Details</strong></td></tr>");
                HTML.Append("<tr><td align=\"left\" style=\"vertical-align:top;\">");
                // Both nested builders run their own queries; an error in either shows its
                // "1|message" text inside that cell.
                HTML.Append(Email_Template_BusinessPartner_Detail_By_OrderId_RetailerApp(OrderId, connString));
                HTML.Append("</td>");
                HTML.Append("<td align=\"left\" style=\"vertical-align:top;\">");
                HTML.Append(Email_Template_Employee_Detail_By_OrderId_RetailerApp(OrderId, connString));
                HTML.Append("</td></tr>");
                HTML.Append("<tr><td colspan=\"2\" style=\"height:30px;\"></td></tr>");
                HTML.Append("<tr><td colspan=\"2\" align=\"center\" style=\"font-size:18px;padding:5px;background:#f7f7f7;\"><strong>Order Summary</strong></td></tr>");
                HTML.Append("<tr>");
                HTML.Append("<td style=\"border:0px;\" colspan=\"2\">");
                HTML.Append("<table style=\"width:100%;border:none;\" cellspacing=\"0\" cellpadding=\"5\">");
                HTML.Append("<tr><td align=\"left\" style=\"padding:5px;border:1px solid #e7e7e7;border-right:0px\"><strong>Product Name</strong></td><td align=\"right\" style=\"border:1px solid #e7e7e7;border-left:0px;border-right:0px;\"><strong>Qty</strong></td><td align=\"right\" style=\"border:1px solid #e7e7e7;border-left:0px;border-right:0px;\"><strong>Rate</strong></td><td align=\"right\" style=\"border:1px solid #e7e7e7;border-left:0px;\"><strong>Value</strong></td></tr>");

                DataRow[] drStockList = ds.Tables[0].Select("SchemeId='0'");
                if (drStockList.Length > 0)
                {
                    for (int i = 0; i < drStockList.Length; i++)
                    {
                        HTML.Append("<tr>");
                        HTML.Append("<td align=\"left\">" + Convert.ToString(drStockList[i]["ProductName"]) + "</td>");
                        HTML.Append("<td width=\"80px\" align=\"right\">" + Convert.ToString(drStockList[i]["Qty"]) + "</td>");
                        HTML.Append("<td width=\"100px\" align=\"right\">" + Convert.ToString(drStockList[i]["PTR"]) + "</td>");
                        // Values are printed with default ToString rather than fixed decimals, so
                        // Qty 3 at PTR 12.5 shows 37.5.
                        double dc_ItemTotal = Convert.ToInt16(drStockList[i]["Qty"]) * Convert.ToDouble(drStockList[i]["PTR"]);
                        iDiscountAvail += dc_ItemTotal;
                        HTML.Append("<td width=\"100px\" align=\"right\">" + Convert.ToString(dc_ItemTotal) + "</td>");                        
                        HTML.Append("</tr>");

                        iTotalStockQty += Convert.ToInt16(drStockList[i]["Qty"]);
                    }

                    string sTotalAmount = Convert.ToString(ds.Tables[0].Rows[0]["TotalAmount"]);

                    // The Total Qty and Total Val. rows are written only when at least one stock
                    // line exists; with none, the summary holds only its header row.
                    HTML.Append("<tr><td align=\"right\" colspan=\"4\" style=\"height:30px;\"></td></tr>");
                    HTML.Append("<tr><td align=\"right\" colspan=\"3\"><strong>Total Qty</strong></td><td align=\"right\"><strong>" + iTotalStockQty.ToString() + "</strong></td></tr>");
                    HTML.Append("<tr><td align=\"right\" colspan=\"3\"><strong>Total Val. (without GST)</strong></td><td align=\"right\"><strong>" + iDiscountAvail.ToString() + "</strong></td></tr>");
                }
                HTML.Append("</table>");


                return sResult = HTML.ToString();
            }
            catch (Exception ex)
            {
                sResult = "1|" + ex.Message.ToString();
            }
            return sResult;
        }

        /// <summary>
        /// Renders one table row per stockist returned by Order_Get_Stockist_By_OrderId, under a
        /// fixed header, so an empty result gives a header-only table. Values are inserted without
        /// HTML encoding, and errors return "1|" plus the message.
        /// </summary>
        public static string Email_Template_Stockist_Detail_By_OrderId(long OrderId, string connString)
        {
            string sResult = "";
            StringBuilder HTML = new StringBuilder();

            StringBuilder sStockName = new StringBuilder();
            StringBuilder sEmailId = new StringBuilder();
            StringBuilder sMobileNo = new StringBuilder();
            try
            {
                object[] paramValue = { OrderId };
                DataSet ds = SqlHelper.ExecuteDataset(connString, "Order_Get_Stockist_By_OrderId", paramValue);

                HTML.Append("<table border=\"0\" cellspacing=\"0\" cellpadding=\"0\" class=\"table\" style=\"width:100%;color: #787878\">");
                HTML.Append("<thead><tr style=\"background:#f7f7f7\"><td colspan=\"2\" align=\"left\">Stockist Name</td><td align=\"left\">Email Id</td><td colspan=\"2\" width=\"80px\" align=\"left\">ContactNo</td></tr></thead>");
                HTML.Append("<tbody>");
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    HTML.Append("<tr>");
                    HTML.Append("<td colspan=\"2\" align=\"left\">" + Convert.ToString(dr["StockistName"]) + "</td>");
                    HTML.Append("<td align=\"left\">" + Convert.ToString(dr["Email"]) + "</td>");
                    HTML.Append("<td colspan=\"2\" width=\"100px\" align=\"left\">" + Convert.ToString(dr["ContactNo"]) + "</td>");
                    HTML.Append("</tr>");
                }
                HTML.Append("</tbody>");
                HTML.Append("</table>");

                return sResult = HTML.ToString();
            }
            catch (Exception ex)
            {
                sResult = "1|" + ex.Message.ToString();
            }
            return sResult;
        }

        /// <summary>
        /// Renders one five-column row per employee returned by Order_Get_Employee_By_OrderId,
        /// under a fixed header, so no employees gives a header-only table. Errors return "1|" plus
        /// the message.
        /// </summary>
        public static string Email_Template_Employee_Detail_By_OrderId(long OrderId, string connString)
        {
            string sResult = "";
            StringBuilder HTML = new StringBuilder();
            try
            {
                object[] paramValue = { OrderId };
                DataSet ds = SqlHelper.ExecuteDataset(connString, "Order_Get_Employee_By_OrderId", paramValue);

                HTML.Append("<table border=\"0\" cellspacing=\"0\" cellpadding=\"0\" class=\"table\" style=\"width:100%;color: #787878\">");
                HTML.Append("<thead><tr style=\"background:#f7f7f7\"><td>EmployeeCode</td><td align=\"left\">Name</td><td align=\"left\">HQ</td><td width=\"80px\" align=\"left\">Email</td><td width=\"150px\" align=\"left\">Designation</td></tr></thead>");
                HTML.Append("<tbody>");
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    HTML.Append("<tr>");
                    HTML.Append("<td align=\"left\" align=\"left\">" + Convert.ToString(dr["EmployeeCode"]) + "</td>");
                    HTML.Append("<td align=\"left\">" + Convert.ToString(dr["Name"]) + "</td>");
                    HTML.Append("<td align=\"left\">" + Convert.ToString(dr["HQname"]) + "</td>");
                    HTML.Append("<td width=\"80px\" align=\"left\">" + Convert.ToString(dr["OfficialEmailId"]) + "</td>");
                    HTML.Append("<td width=\"100px\" align=\"left\">" + Convert.ToString(dr["DesignationName"]) + "</td>");
                    HTML.Append("</tr>");
                }
                HTML.Append("</tbody>");
                HTML.Append("</table>");

                return sResult = HTML.ToString();
            }
            catch (Exception ex)
            {
                sResult = "1|" + ex.Message.ToString();
            }
            return sResult;
        }

        /// <summary>
        /// Uses the same Order_Get_Employee_By_OrderId procedure but fits the narrow retailer-app
        /// layout. Each employee becomes a vertical block of name, HQ, code and official email,
        /// with one table row per field. Errors return "1|" plus the message.
        /// </summary>
        public static string Email_Template_Employee_Detail_By_OrderId_RetailerApp(long OrderId, string connString)
        {
            string sResult = "";
            StringBuilder HTML = new StringBuilder();
            try
            {
                object[] paramValue = { OrderId };
                DataSet ds = SqlHelper.ExecuteDataset(connString, "Order_Get_Employee_By_OrderId", paramValue);

                HTML.Append("<table style=\"width:100%;border:1px solid #e7e7e7;\" cellpadding=\"2\">");
                HTML.Append("<tbody>");
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    HTML.Append("<tr><td align=\"left\">" + Convert.ToString(dr["Name"]) + "</td></tr>");
                    HTML.Append("<tr><td align=\"left\">" + Convert.ToString(dr["HQname"]) + "</td></tr>");
                    HTML.Append("<tr><td align=\"left\">" + Convert.ToString(dr["EmployeeCode"]) + "</td></tr>");
                    HTML.Append("<tr><td align=\"left\">" + Convert.ToString(dr["OfficialEmailId"]) + "</td></tr>");
                }
                HTML.Append("</tbody>");
                HTML.Append("</table>");

                return sResult = HTML.ToString();
            }
            catch (Exception ex)
            {
                sResult = "1|" + ex.Message.ToString();
            }
            return sResult;
        }

        /// <summary>
        /// Renders one five-column row per business partner returned by
        /// Order_Get_BusinessPartner_By_OrderId, showing business name, contact person, email,
        /// first phone and first address line. Errors return "1|" plus the message.
        /// </summary>
        public static string Email_Template_BusinessPartner_Detail_By_OrderId(long OrderId, string connString)
        {
            string sResult = "";
            StringBuilder HTML = new StringBuilder();
            try
            {
                object[] paramValue = { OrderId };
                DataSet ds = SqlHelper.ExecuteDataset(connString, "Order_Get_BusinessPartner_By_OrderId", paramValue);

                HTML.Append("<table border=\"0\" cellspacing=\"0\" cellpadding=\"0\" class=\"table\" style=\"width:100%;color: #787878\">");
                HTML.Append("<thead><tr style=\"background:#f7f7f7\"><td>BusinessName</td><td align=\"left\">Contact Person</td><td align=\"left\">Email Id</td><td width=\"80px\" align=\"left\">Contact No</td><td width=\"150px\" align=\"left\">Address</td></tr></thead>");
                HTML.Append("<tbody>");
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    HTML.Append("<tr>");
                    HTML.Append("<td align=\"left\" align=\"left\">" + Convert.ToString(dr["BusinessName"]) + "</td>");
                    HTML.Append("<td align=\"left\">" + Convert.ToString(dr["BussinessPartnerName"]) + "</td>");
                    HTML.Append("<td align=\"left\">" + Convert.ToString(dr["EmailId"]) + "</td>");
                    HTML.Append("<td width=\"80px\" align=\"left\">" + Convert.ToString(dr["Phone1"]) + "</td>");
                    HTML.Append("<td width=\"100px\" align=\"left\">" + Convert.ToString(dr["Address1"]) + "</td>");
                    HTML.Append("</tr>");
                }
                HTML.Append("</tbody>");
                HTML.Append("</table>");

                return sResult = HTML.ToString();
            }
            catch (Exception ex)
            {
                sResult = "1|" + ex.Message.ToString();
            }
            return sResult;
        }

        /// <summary>
        /// Uses the same business-partner procedure, stacking business name, address, phone and
        /// email as four single-cell rows per partner for the retailer-app layout. Errors return
        /// "1|" plus the message.
        /// </summary>
        public static string Email_Template_BusinessPartner_Detail_By_OrderId_RetailerApp(long OrderId, string connString)
        {
            string sResult = "";
            StringBuilder HTML = new StringBuilder();
            try
            {
                object[] paramValue = { OrderId };
                DataSet ds = SqlHelper.ExecuteDataset(connString, "Order_Get_BusinessPartner_By_OrderId", paramValue);

                HTML.Append("<table style=\"width:100%;border:1px solid #e7e7e7;\" cellpadding=\"2\">");
                HTML.Append("<tbody>");
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    HTML.Append("<tr><td align=\"left\">" + Convert.ToString(dr["BusinessName"]) + "</td></tr>");
                    HTML.Append("<tr><td align=\"left\">" + Convert.ToString(dr["Address1"]) + "</td></tr>");
                    // A DBNull or empty value prints nothing; any other value prints as its
                    // string.
                    HTML.Append("<tr><td align=\"left\">" + (dr["Phone1"] == System.DBNull.Value ? "" : (Convert.ToString(dr["Phone1"]) == "" ? "" : Convert.ToString(dr["Phone1"]))) + "</td></tr>");
                    HTML.Append("<tr><td align=\"left\">" + (dr["EmailId"] == System.DBNull.Value ? "" : (Convert.ToString(dr["EmailId"]) == "" ? "" : Convert.ToString(dr["EmailId"]))) + "</td></tr>");
                }
                HTML.Append("</tbody>");
                HTML.Append("</table>");
                return sResult = HTML.ToString();
            }
            catch (Exception ex)
            {
                sResult = "1|" + ex.Message.ToString();
            }
            return sResult;
        }

        /// <summary>
        /// Converts a JSON object into a DataSet by way of XML. Json.NET's DeserializeXmlNode
        /// builds an XmlDocument, and DataSet.ReadXml then infers tables from it, so repeated
        /// elements such as the items of an array are read as rows of an inferred table. A null
        /// jsonString throws NullReferenceException at Trim.
        /// </summary>
        public static DataSet convertJsonStringToDataSet(string jsonString)
        {
            XmlDocument xd = new XmlDocument();
            // An XML document needs exactly one root, so the caller's outer braces are stripped
            // and the content is wrapped under a single rootNode property. For example,
            // {"Items":[...]} becomes { "rootNode": {"Items":[...]} }. TrimStart and TrimEnd
            // remove every leading "{" and trailing "}", not just one of each.
            jsonString = "{ \"rootNode\": {" + jsonString.Trim().TrimStart('{').TrimEnd('}') + "} }";
            xd = JsonConvert.DeserializeXmlNode(jsonString);
            DataSet _oDS = new DataSet();
            _oDS.ReadXml(new XmlNodeReader(xd));
            return _oDS;
        }

        /// <summary>
        /// Runs Employee_And_Designation_Get_By_DesignationName_And_EmployeeId with the fixed
        /// designation "Business Manager". It reads its connection string from web configuration
        /// instead of taking one as a parameter. paramName and paramValue are handed to
        /// Set_SQL_Parameters as parallel arrays, so their orders must match.
        /// </summary>
        public static DataSet Get_Employee_Designation_By_EmployeeId(long EmployeeId)
        {
            // A missing accolades_db_connection entry makes the indexer return null, and reading
            // ConnectionString then throws NullReferenceException.
            string connString = System.Web.Configuration.WebConfigurationManager.ConnectionStrings["accolades_db_connection"].ConnectionString;
            string[] paramName = { "@EmployeeId", "@DesignationName" };
            object[] paramValue = { EmployeeId, "Business Manager" };

            List<SqlParameter> sqlParams = new List<SqlParameter>();

            sqlParams = SqlHelper.Set_SQL_Parameters(paramName, paramValue);
            return SqlHelper.ExecuteDataset(connString, CommandType.StoredProcedure, "Employee_And_Designation_Get_By_DesignationName_And_EmployeeId", sqlParams.ToArray());
        }

        /// <summary>
        /// Returns the SHA-512 digest of the UTF-8 bytes of sText as lowercase hex. The 64 digest
        /// bytes become 128 characters because {0:x2} writes each byte as two digits, so byte 10
        /// becomes "0a". Equal input always gives equal output, and a null sText throws
        /// ArgumentNullException from GetBytes.
        /// </summary>
        public static string Generate_HASH512(string sText)
        {
            byte[] message = Encoding.UTF8.GetBytes(sText);

            UnicodeEncoding UE = new UnicodeEncoding();

            SHA512Managed hashString = new SHA512Managed();
            string sHashValue = "";

            foreach (byte x in hashString.ComputeHash(message))
            {
                sHashValue += String.Format("{0:x2}", x);
            }

            return sHashValue;
        }

        /// <summary>
        /// Joins the employee id, login id, the AuthSalt setting and today's local date with "|"
        /// and hashes the result with Generate_HASH512. Because the date is part of the input, the
        /// same pair yields the same token all day and a different one after local midnight. A
        /// check that recomputes and compares therefore matches only on the day the token was
        /// issued.
        /// </summary>
        public static string Generate_N_Validate_Session(string EmployeeId, string LoginId)
        {
            return Generate_HASH512(EmployeeId + "|" + LoginId + "|" + ConfigurationManager.AppSettings["AuthSalt"] + "|" + DateTime.Today.ToString("ddMMyyyy"));
        }

        /// <summary>
        /// GeoCoordinate.GetDistanceTo returns metres along the earth's surface, which are divided
        /// by 1000 to give kilometres. GeoCoordinate rejects latitudes outside −90 to 90 and
        /// longitudes outside −180 to 180 with ArgumentOutOfRangeException.
        /// </summary>
        public static double CalculateDistanceInKms(double sLatitude, double sLongitude, double eLatitude, double eLongitude)
        {
            var sCoord = new GeoCoordinate(sLatitude, sLongitude);
            var eCoord = new GeoCoordinate(eLatitude, eLongitude);
            return Convert.ToDouble(sCoord.GetDistanceTo(eCoord) / 1000);
        }

        /// <summary>
        /// Returns the scalar from EmployeeMaster_Get_ParentEmployeeId as a long. Convert.ToInt64
        /// turns a null result into 0, but a DBNull value throws InvalidCastException.
        /// </summary>
        public static long getParentEmployeeId(long EmployeeId, string connectionString)
        {
            return Convert.ToInt64(SqlHelper.ExecuteScalar(connectionString, "EmployeeMaster_Get_ParentEmployeeId", new object[] { EmployeeId }));
        }

        /// <summary>
        /// Degrees to radians: 180 gives π and 90 gives π/2.
        /// </summary>
        private static double deg2rad(double deg)
        {
            return (deg * Math.PI / 180.0);
        }

        /* :::  This function converts radians to decimal degrees             :::    */
        private static double rad2deg(double rad)
        {
            // π gives 180 and π/2 gives 90.
            return (rad / Math.PI * 180.0);
        }

        /// <summary>
        /// Computes the great-circle distance between two points in decimal degrees by the
        /// spherical law of cosines. The result is first in statute miles and is then scaled by
        /// unit: 'K', the default, gives kilometres, 'N' gives nautical miles, and any other
        /// character leaves miles. Identical points return 0 at once. The method also returns 0
        /// unless all four coordinates are strictly positive, so any point with a south latitude or
        /// a west longitude, or lying on the equator or prime meridian, yields 0.
        /// </summary>
        public static double distanceInKilometer(double lat1, double lon1, double lat2, double lon2, char unit = 'K')
        {
            // The early return also keeps identical points away from Acos, where rounding could
            // push the cosine just past 1 and give NaN.
            if ((lat1 == lat2) && (lon1 == lon2))
            {
                return 0;
            }
            else
            {
                if ((lat1 > 0) && (lon1 > 0) && (lat2 > 0) && (lon2 > 0))
                {
                    double theta = lon1 - lon2;
                    // The cosine of the central angle is sin φ1 · sin φ2 + cos φ1 · cos φ2 · cos
                    // Δλ; Acos then turns it into the angle in radians.
                    double dist = Math.Sin(deg2rad(lat1)) * Math.Sin(deg2rad(lat2)) + Math.Cos(deg2rad(lat1)) * Math.Cos(deg2rad(lat2)) * Math.Cos(deg2rad(theta));
                    dist = Math.Acos(dist);
                    dist = rad2deg(dist);
                    // Each degree of arc is 60 nautical miles, and 1.1515 converts those to
                    // statute miles; 1.609344 below converts statute miles to kilometres. One
                    // degree of arc gives 60 × 1.1515 = 69.09 miles, about 111.19 km.
                    dist = dist * 60 * 1.1515;
                    if (unit == 'K')
                    {
                        dist = dist * 1.609344;
                    }
                    else if (unit == 'N')
                    {
                        dist = dist * 0.8684;
                    }

                    return dist;
                }
                else
                    return 0;
            }
        }

        /// <summary>
        /// Turns a display name into a lowercase, hyphenated name: spaces and apostrophes become
        /// hyphens, and : &amp; ? + # are dropped. "Blue Cap's Set #2" becomes "blue-cap-s-set-2".
        /// "A &amp; B" becomes "a--b", because the spaces on either side of the ampersand turn into
        /// hyphens before it is removed. Other characters, such as slashes, pass through, and a
        /// null name throws NullReferenceException.
        /// </summary>
        public static string Format_Image_Name(string _Name)
        {
            return _Name.Replace(" ", "-").Replace(":", "").Replace("'", "-").Replace("&", "").Replace("?", "").Replace("+", "").Replace("#", "").ToLower();
        }

        /// <summary>
        /// Converts the current UTC instant to India Standard Time. It uses the IANA id
        /// Asia/Kolkata on Unix and the Windows id otherwise, because the two platforms name zones
        /// differently. A zone missing from the machine throws TimeZoneNotFoundException.
        /// </summary>
        public static DateTime getIndianTime()
        {
            TimeZoneInfo indianZone = TimeZoneInfo.FindSystemTimeZoneById(Environment.OSVersion.Platform == PlatformID.Unix ? "Asia/Kolkata" : "India Standard Time");

            DateTime dIndiandtime = TimeZoneInfo.ConvertTimeFromUtc(DateTime.UtcNow, indianZone);
            return dIndiandtime;
        }

        /// <summary>
        /// Produces the next order number as a four-digit year span, a slash and a four-digit
        /// counter, such as YYYY/NNNN. The span runs April to March by the server's local clock.
        /// The counter restarts at 0001 when Order_Get_OrderNo_Latest returns no row, an empty
        /// number, a number without a slash, or a number from another span. Otherwise it is the
        /// latest counter plus one.
        /// </summary>
        public static string Order_Get_New_OrderNo(string connString)
        {
            string OrderNo = string.Empty;

            DataSet dsOrders = SqlHelper.ExecuteDataset(connString, "Order_Get_OrderNo_Latest");            

            string CurrYear = string.Empty;
            string OrderTimeStamp = string.Empty;
            // Months 1 to 3 belong to the span that began the previous April. Month 2 of a year
            // ending in 31 gives "3031", while month 5 of that year gives "3132".
            if (DateTime.Now.Month < 4)
                CurrYear = DateTime.Now.AddYears(-1).ToString("yy") + DateTime.Now.ToString("yy");
            else
                CurrYear = DateTime.Now.ToString("yy") + DateTime.Now.AddYears(1).ToString("yy");

            string sThisYear = CurrYear;
            
            DateTimeFormatInfo dt = CultureInfo.CurrentCulture.DateTimeFormat;
            string sMonthName = dt.GetAbbreviatedMonthName(DateTime.Now.Month);

            if (dsOrders.Tables[0].Rows.Count == 0)
            {
                OrderTimeStamp = String.Format("{0:D4}", 1);
            }
            else
            {
                // A DBNull OrderNo converts to an empty string here, which also restarts the
                // counter at 0001.
                string sOrderNo = dsOrders.Tables[0].Rows[0]["OrderNo"].ToString();
                if (sOrderNo == null || sOrderNo == string.Empty)
                {
                    OrderTimeStamp = String.Format("{0:D4}", 1);
                }
                else
                {
                    // The latest number is split on "/". If its first piece is the current span
                    // and its second is "0041", the new number ends in 0042. D4 only sets a
                    // minimum width, so the counter after 9999 prints as 10000. A non-numeric
                    // second piece throws FormatException, which nothing here catches.
                    string[] OrderNoAfterSplit = sOrderNo.Split('/');
                    if (OrderNoAfterSplit.Length <= 1)
                    {
                        OrderTimeStamp = String.Format("{0:D4}", 1);
                    }
                    else
                    {
                        // The span test is an exact text comparison, so a latest number from the
                        // previous span restarts the counter at 0001.
                        if (sThisYear != OrderNoAfterSplit[0])
                        {
                            OrderTimeStamp = String.Format("{0:D4}", 1);
                        }
                        else
                        {
                            int Orderno = Convert.ToInt32(OrderNoAfterSplit[1]);
                            OrderTimeStamp = String.Format("{0:D4}", Orderno + 1);
                        }
                    }
                }
            }


            OrderNo = (CurrYear + "/" + OrderTimeStamp);
            return OrderNo;
        }

        /// <summary>
        /// Returns the id of the state named sStateName, creating the state through
        /// StateMaster_Save when StateMaster_Get_StateId_By_StateName finds none. Any exception
        /// makes the method return 0, so 0 means the id could be neither found nor created.
        /// </summary>
        public static long State_Id_Get_By_StateName(string connString, string sStateName, long CreatedBy)
        {
            long iStateId = 0;
            try
            {
                object oStateId = SqlHelper.ExecuteScalar(connString, "StateMaster_Get_StateId_By_StateName", new object[] { sStateName });
                // Only a null scalar triggers creation. A DBNull scalar takes the else branch,
                // where Convert.ToInt64 throws and the catch returns 0.
                if (oStateId == null)
                {
                    //Create State and return StateId
                    iStateId = Convert.ToInt64(SqlHelper.ExecuteScalar(connString, "StateMaster_Save", 0, sStateName, sStateName, 3, CreatedBy));
                }
                else
                {
                    iStateId = Convert.ToInt64(oStateId);
                }
            }
            catch (Exception e)
            {
                iStateId = 0;
            }
            return iStateId;
        }

        /// <summary>
        /// Same lookup-or-create pattern for cities, passing StateId to both
        /// CityMaster_Get_CityId_By_CityName and CityMaster_Save. As with states, only a null
        /// lookup result creates a record, and any exception returns 0.
        /// </summary>
        public static long City_Id_Get_By_CityName(string connString, string sCityName, long StateId, long CreatedBy)
        {
            long iCityId = 0;
            try
            {
                object oCityId = SqlHelper.ExecuteScalar(connString, "CityMaster_Get_CityId_By_CityName", sCityName, StateId);
                if (oCityId == null)
                {
                    //Create City and return CityId
                    iCityId = Convert.ToInt64(SqlHelper.ExecuteScalar(connString, "CityMaster_Save", 0, sCityName, sCityName, StateId, CreatedBy));
                }
                else
                {
                    iCityId = Convert.ToInt64(oCityId);
                }
            }
            catch (Exception e)
            {
                iCityId = 0;
            }
            return iCityId;
        }

        /// <summary>
        /// Same lookup-or-create pattern for areas within CityId; the save passes an empty string
        /// as its fourth value. The area id is held in iCityId, and any exception returns 0.
        /// </summary>
        public static long CityArea_Id_Get_By_CityAreaName(string connString, string sAreaName, long CityId, long CreatedBy)
        {
            long iCityId = 0;
            try
            {
                object oCityAreaId = SqlHelper.ExecuteScalar(connString, "CityAreaMaster_Get_CityAreaId_By_CityAreaName_N_CityId", new object[] { sAreaName, CityId });
                if (oCityAreaId == null)
                {
                    //Create City Area and return CityAreaId
                    iCityId = Convert.ToInt64(SqlHelper.ExecuteScalar(connString, "CityAreaMaster_Save", new object[] { 0, CityId, sAreaName, "", CreatedBy }));
                }
                else
                {
                    iCityId = Convert.ToInt64(oCityAreaId);
                }
            }
            catch (Exception e)
            {
                iCityId = 0;
            }
            return iCityId;
        }

        /// <summary>
        /// Requests url with WebRequest, which uses GET by default for http and https, and returns
        /// the whole response body as text without parsing it. An HTTP error status or a network
        /// failure throws WebException to the caller.
        /// </summary>
        public static string Call_SMS_URL(string url)
        {
            var request = System.Net.WebRequest.Create(url);
            var response = request.GetResponse();
            var dataStream = response.GetResponseStream();
            var reader = new StreamReader(dataStream);
            var details = reader.ReadToEnd();
            return details.ToString();
        }


        /// <summary>
        /// Removing the hyphens leaves 32 lowercase hex digits, so length must be 1 to 32. A length
        /// of 8, for example, yields eight characters drawn from 0–9 and a–f. Any length outside
        /// that range throws ArgumentException.
        /// </summary>
        public static string GetRandomPasswordUsingGUID(int length)
        {
            //Get the GUID
            string guidResult = System.Guid.NewGuid().ToString();

            //Remove the hyphens
            guidResult = guidResult.Replace("-", string.Empty);

            //Make sure length is valid
            if (length <= 0 || length > guidResult.Length)
                throw new ArgumentException("Length must be between 1 and " + guidResult.Length.ToString());

            //Return the first length bytes
            return guidResult.Substring(0, length);
        }

        /// <summary>
        /// Concatenates year, month, day, hour, minute, second and millisecond without zero
        /// padding, so the length varies: month 3, day 7 and hour 9 contribute "3", "7" and "9"
        /// rather than "03", "07" and "09". Two calls within the same millisecond return the same
        /// string.
        /// </summary>
        public static string getRandomNumericDateTimeValue()
        {
            return DateTime.Today.Year.ToString() + DateTime.Today.Month.ToString() + DateTime.Today.Day.ToString() + DateTime.Now.Hour.ToString() + DateTime.Now.Minute.ToString() + DateTime.Now.Second.ToString() + DateTime.Now.Millisecond.ToString();
        }

        /// <summary>
        /// Draws four bytes from a cryptographic generator, reads them as an unsigned 32-bit value
        /// and maps that into eight digits. 10000000 plus the remainder modulo 89999999 always
        /// falls between 10000000 and 99999998; a raw value of 90000000, for instance, leaves
        /// remainder 1 and yields 10000001.
        /// </summary>
        public static string generateRandom8DigitNumber()
        {
            using (RNGCryptoServiceProvider randomNumber = new RNGCryptoServiceProvider())
            {
                byte[] randomBytes = new byte[4];
                randomNumber.GetBytes(randomBytes);
                uint randomValue = BitConverter.ToUInt32(randomBytes, 0);
                return (10000000 + (randomValue % 89999999)).ToString();
            }
        }

    }
}
