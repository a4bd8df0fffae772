/*
 * Plain data classes with no logic, for leave requests and two shapes of order invoice.
 * orderInvoiceList carries one invoice value and division name in each object. orderInvoiceData
 * keeps the invoice fields once and nests value and division pairs in a list of
 * orderInvoiceData_DivisionWise. The invoice dates are strings, so their format is whatever the
 * producer writes.
 */
using System;
using System.Collections.Generic;

namespace SynoLia
{
    public class leaveRequest
    {
        public DateTime leaveDate { get; set; }
        public string leaveStatus { get; set; }
    }

    public class cleLeaveRequest
    {
        /// <summary>
        /// No initializer creates this list, so it stays null until a caller sets it; the nested
        /// division list of orderInvoiceData is the same.
        /// </summary>
        public List<leaveRequest> objLeaveRequestList { get; set; }
    }

    public class orderInvoiceList
    {
        public string OrderInvoiceImageId { get; set; }
        public long OrderId { get; set; }
        public string OrderNo { get; set; }
        public string InvoiceImage { get; set; }
        public string InvoiceNo { get; set; }
        public decimal InvoiceValue { get; set; }
        public decimal NorlavelInvoiceValue { get; set; }
        public string Product_DivisionName { get; set; }
        public string InvoiceClaimDateTime { get; set; }
        public string ClaimApproveByRM { get; set; }
        public string ClaimApproveByZM { get; set; }
        public string ClaimRejectByRM { get; set; }
        public string ClaimRejectByZM { get; set; }
        public string InvoiceDate { get; set; }
    }

    public class orderInvoiceData
    {
        public string OrderInvoiceImageId { get; set; }
        public long OrderId { get; set; }
        public string OrderNo { get; set; }
        public string InvoiceImage { get; set; }
        public string InvoiceNo { get; set; }
        public decimal NorlavelInvoiceValue { get; set; }
        public string InvoiceClaimDateTime { get; set; }
        public string ClaimApproveByRM { get; set; }
        public string ClaimApproveByZM { get; set; }
        public string ClaimRejectByRM { get; set; }
        public string ClaimRejectByZM { get; set; }
        public string InvoiceDate { get; set; }
        public List<orderInvoiceData_DivisionWise> objOrderInvoiceData_DivisinWise { get; set; }
    }

    public class orderInvoiceData_DivisionWise
    {
        public decimal InvoiceValue { get; set; }
        public string Product_DivisionName { get; set; }
    }

    public enum PartyType
    {
        /// <summary>
        /// Stockist has the explicit value 2, so (int)PartyType.Stockist is 2, and a default
        /// PartyType, 0, names no member.
        /// </summary>
        Stockist = 2
    }
}
