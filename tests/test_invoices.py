# Direct orders by employees, invoice claims and their approval by the RM and the ZM, and the tour-visit statistics.
# Data: tests/data/invoices.sql (NSM 7001 > ZM 7002 > RM 7003 > BMs 7004, 7005; order 7001 of BM 7004 with invoice INV-7001).
import base64
import datetime
import os

from conftest import call, ok, partner_signed_in, signed_in, sql

TODAY = datetime.date.today()


def test_bm_places_a_direct_order_for_a_partner():
    answer = ok(call("Employee_Direct_Order_Placed_Via_APP_4_BPartner", signed_in(
        7004, 7004, BusinessPartnerId="7001", StockistId="7001,7002", TotalAmount="250", Remark="bm direct order",
        Phone1="9000070111", ProductDetails=[{"ProductId": "7001", "Qty": "2", "SchemeFlag": "0"},
                                             {"ProductId": "7002", "Qty": "1", "SchemeFlag": "0"}])))
    order_no = answer["StatusMsg"].split("Order No:")[1]
    order_id, employee, stockist, total, via = sql(
        "SELECT OrderId, EmployeeId, StockistId, TotalAmount, OrderViaEmployee FROM OrderMaster WHERE OrderNo = '%s'" % order_no)[0]
    assert (employee, stockist, total, via) == ("7004", "7001", "250.00", "1")
    # each line at the product's PTR; the second stockist linked to the order; the phone confirmed
    assert sql("SELECT ProductId, Quantity, Rate, Amount FROM OrderProduct WHERE OrderId = %s ORDER BY ProductId" % order_id) == [
        ["7001", "2", "100.00", "200.00"], ["7002", "1", "50.00", "50.00"]]
    assert sql("SELECT StockistId FROM OrderStockist WHERE OrderId = %s" % order_id) == [["7002"]]
    assert sql("SELECT MobileNo FROM BusinessPartnerMaster WHERE BusinessPartnerId = 7001") == [["9000070111"]]


def test_rm_places_a_direct_order_in_the_name_of_a_bm():
    answer = ok(call("RM_Employee_Direct_Order_Placed_Via_APP_4_BPartner", signed_in(
        7003, 7003, BMEmployeeId="7005", BusinessPartnerId="7002", StockistId="7001", TotalAmount="100", Remark="rm order",
        ProductDetails=[{"ProductId": "7001", "Qty": "1", "SchemeFlag": "0"}])))
    order_no = answer["StatusMsg"].split("Order No:")[1]
    assert sql("SELECT EmployeeId, BusinessPartnerId FROM OrderMaster WHERE OrderNo = '%s'" % order_no) == [["7005", "7002"]]


def test_order_numbers_count_up_within_the_financial_year():
    first = ok(call("RM_Employee_Direct_Order_Placed_Via_APP_4_BPartner", signed_in(
        7003, 7003, BMEmployeeId="7005", BusinessPartnerId="7002", StockistId="7001", TotalAmount="", Remark="",
        ProductDetails=[{"ProductId": "7002", "Qty": "1", "SchemeFlag": "0"}])))["StatusMsg"].split("Order No:")[1]
    second = ok(call("RM_Employee_Direct_Order_Placed_Via_APP_4_BPartner", signed_in(
        7003, 7003, BMEmployeeId="7005", BusinessPartnerId="7002", StockistId="7001", TotalAmount="", Remark="",
        ProductDetails=[{"ProductId": "7002", "Qty": "1", "SchemeFlag": "0"}])))["StatusMsg"].split("Order No:")[1]
    year, number = first.split("/")
    assert second == "%s/%04d" % (year, int(number) + 1)


def test_direct_order_without_a_partner_is_refused():
    answer = call("Employee_Direct_Order_Placed_Via_APP_4_BPartner", signed_in(
        7004, 7004, BusinessPartnerId="0", StockistId="7001", TotalAmount="1", Remark="",
        ProductDetails=[{"ProductId": "7001", "Qty": "1", "SchemeFlag": "0"}]))
    assert answer == [{"Status": "error", "StatusMsg": "Something went wrong. We cannot find Tour Plan Detail Info."}]


def test_direct_order_needs_a_quantity_per_product():
    answer = call("Employee_Direct_Order_Placed_Via_APP_4_BPartner", signed_in(
        7004, 7004, BusinessPartnerId="7001", StockistId="7001", TotalAmount="1", Remark="",
        ProductDetails=[{"ProductId": "7001", "SchemeFlag": "0"}]))
    assert answer == [{"Status": "error", "StatusMsg": "Qty Missing in Product Details"}]


def test_zm_lists_the_bms_of_an_rm():
    rows = ok(call("Employee_List_Get_By_ParentEmployeeId_ZM", signed_in(7002, 7002, RMEmployeeId="7003")))["responseData"]
    assert [(r["EmployeeId"], r["EmployeeCode"]) for r in rows] == [("7004", "INV-BM"), ("7005", "INV-BM2")]


def test_employee_list_without_employees_reports_none():
    answer = call("Employee_List_Get_By_ParentEmployeeId_ZM", signed_in(7002, 7002, RMEmployeeId="7005"))
    assert answer == [{"Status": "error", "StatusMsg": "No Records Found."}]


def test_bm_claims_an_invoice_with_its_image():
    image = b"invoice-7002"
    ok(call("Order_InvoiceNo_Save", signed_in(7005, 7005, OrderId="7002", InvoiceNo="INV-7002-B", InvoiceValue="99.50",
                                             NorlavelInvoiceValue="90", InvoiceImage=base64.b64encode(image).decode())))
    assert sql("SELECT InvoiceValue, NorlavelInvoiceValue, InvoiceImage, InvoiceDate = DATE(UTC_TIMESTAMP() + INTERVAL 330 MINUTE) FROM OrderInvoiceImage "
               "WHERE OrderId = 7002 AND InvoiceNo = 'INV-7002-B' ORDER BY OrderInvoiceImageId DESC LIMIT 1") == [
        ["99.50", "90.00", "7002_7005.jpg", "1"]]
    assert sql("SELECT InvoiceNo, InvoiceValue FROM OrderMaster WHERE OrderId = 7002") == [["INV-7002-B", "99.50"]]
    with open(os.path.join("web", "invoiceImages", "7002_7005.jpg"), "rb") as saved:
        assert saved.read() == image


def test_invoice_claim_needs_its_image_field():
    answer = call("Order_InvoiceNo_Save", signed_in(7005, 7005, OrderId="7002", InvoiceNo="X", InvoiceValue="1",
                                                    NorlavelInvoiceValue="1"))
    assert answer == [{"Status": "error", "StatusMsg": "InvoiceImage Missing"}]


def test_rm_reads_the_claims_of_a_bm_grouped_by_invoice():
    answer = ok(call("Order_Invoice_Claim_Get_4_RMZM", signed_in(
        7003, 7003, BMEmployeeId="7004", ByMonth=str(TODAY.month), ByYear=str(TODAY.year), ParentType="RM")))
    invoice = [o for o in answer["Order"] if o["InvoiceNo"] == "INV-7001"][0]
    assert invoice["OrderId"] == 7001 and invoice["OrderNo"] == "INV/7001"
    assert invoice["InvoiceDate"] == TODAY.strftime("%d/%m/%Y")
    assert invoice["OrderInvoiceImageId"] == "7001,7002"
    assert invoice["objOrderInvoiceData_DivisinWise"] == [
        {"InvoiceValue": 200.0, "Product_DivisionName": "Invoice Division"}, {"InvoiceValue": 150.0, "Product_DivisionName": ""}]
    # the ZM is not the BM's RM
    assert call("Order_Invoice_Claim_Get_4_RMZM", signed_in(
        7002, 7002, BMEmployeeId="7004", ByMonth=str(TODAY.month), ByYear=str(TODAY.year), ParentType="RM")) == [
        {"Status": "error", "StatusMsg": "Invalid BMEmployeeId."}]


def test_claim_approved_by_rm_goes_on_to_the_zm():
    fields = dict(BMEmployeeId="7005", ByMonth=str(TODAY.month), ByYear=str(TODAY.year))
    sql("UPDATE OrderInvoiceImage SET ClaimApproveByRM = NULL, ClaimRejectByRM = NULL, ClaimApproveByZM = NULL, "
        "ClaimRejectByZM = NULL WHERE OrderId = 7002")
    # a BM beside the order's BM decides nothing on it
    assert call("Order_Invoice_Claim_Approval_Update_By_RMZM", signed_in(
        7004, 7004, ParentType="RM", OrderDetails=[{"OrderId": "7002", "IsApproved": "0", "OrderInvoiceImageId": "7003"}])) == [
        {"Status": "error", "StatusMsg": "Invalid OrderId."}]
    ok(call("Order_Invoice_Claim_Approval_Update_By_RMZM", signed_in(
        7003, 7003, ParentType="RM", OrderDetails=[{"OrderId": "7002", "IsApproved": "1", "OrderInvoiceImageId": "7003"}])))
    assert sql("SELECT ClaimApproveByRM IS NOT NULL, ClaimRejectByRM IS NULL FROM OrderInvoiceImage WHERE OrderInvoiceImageId = 7003") == [["1", "1"]]
    zm = ok(call("Order_Invoice_Claim_Get_4_RMZM", signed_in(7002, 7002, ParentType="ZM", **fields)))
    assert [o["InvoiceNo"] for o in zm["Order"]] == ["INV-7002"]
    ok(call("Order_Invoice_Claim_Approval_Update_By_RMZM", signed_in(
        7002, 7002, ParentType="ZM", OrderDetails=[{"OrderId": "7002", "IsApproved": "0", "OrderInvoiceImageId": "7003"}])))
    assert sql("SELECT ClaimRejectByZM IS NOT NULL FROM OrderInvoiceImage WHERE OrderInvoiceImageId = 7003") == [["1"]]
    assert sql("SELECT ClaimApprovebyRM IS NOT NULL, ClaimRejectByZM IS NOT NULL FROM OrderMaster WHERE OrderId = 7002") == [["1", "1"]]
    assert call("Order_Invoice_Claim_Get_4_RMZM", signed_in(7002, 7002, ParentType="ZM", **fields)) == [
        {"Status": "error", "StatusMsg": "No Records Found."}]


def test_claim_approval_needs_the_order_details():
    answer = call("Order_Invoice_Claim_Approval_Update_By_RMZM", signed_in(
        7003, 7003, ParentType="RM", OrderDetails=[{"OrderId": "7002", "OrderInvoiceImageId": "7003"}]))
    assert answer == [{"Status": "error", "StatusMsg": "IsApproved Missing in Order Details"}]


def test_order_products_with_images_and_certificates():
    rows = ok(call("Get_Order_Product_Detail_By_OrderId", signed_in(7004, 7004, OrderId="7001")))["responseData"]
    assert [(r["ProductCode"], r["OrderQuantity"], r["NetPrice"], r["GST"]) for r in rows] == [
        ("INV-P1", "2", 100, "12.00"), ("INV-P2", "3", 50, "5.00")]
    assert rows[0]["Images"][0].endswith("admin/media/product/inv-syrup.jpg")
    assert rows[0]["COA"][0].endswith("admin/media/coa/inv-syrup-coa.pdf")
    assert "Images" not in rows[1]


def test_order_without_products_reports_none():
    answer = call("Get_Order_Product_Detail_By_OrderId", signed_in(7004, 7004, OrderId="7999"))
    assert answer == [{"Status": "error", "StatusMsg": "No Records Found."}]


def test_partner_reads_the_running_schemes():
    rows = ok(call("BM_Scheme_Type_GetList_4_Retailer_App", partner_signed_in(7001)))["responseData"]
    scheme = [r for r in rows if r["SchemeId"] == 7001][0]
    assert (scheme["EligibilityCriteriaPrice"], scheme["DivisionName"]) == (5000.0, "Invoice Division")


def test_partner_with_a_wrong_session_is_refused():
    request = partner_signed_in(7001)
    request["SessionID"] = "wrong"
    assert call("BM_Scheme_Type_GetList_4_Retailer_App", request) == [
        {"Status": "error", "StatusMsg": "Invalid SessionId or SessionId is not valid."}]


def test_employee_reads_the_products_of_the_schemes():
    rows = ok(call("BP_Scheme_Product_Details_4_BMRMZM", signed_in(7004, 7004)))["ProductDetails"]
    product = [r for r in rows if r["SchemeId"] == 7001][0]
    assert product["ProductId"] == 7001 and product["ValidDate"] == "31/12/2099"
    assert product["ProductImageName"].endswith("admin/media/product/inv-syrup.jpg")


def test_distinct_areas_of_an_employees_partners():
    rows = ok(call("get_Distinct_BusinessPartner_Area_EmployeeWise", signed_in(7004, 7004)))["responseData"]
    assert rows == [{"AreaName": "Invoice Market"}]


def test_rm_searches_partners_and_stockists_of_its_head_quarter():
    partners = ok(call("TourPlan_Search_BusinessPartner_By_Parent_HeadQuater", signed_in(
        7003, 7003, CustomerTypeId="1", DayOfWeek="Tuesday", AreaName="")))["responseData"]
    assert [(p["BusinessPartnerId"], p["AreaName"]) for p in partners] == [(7002, "Invoice Square")]
    stockists = ok(call("TourPlan_Search_BusinessPartner_By_Parent_HeadQuater", signed_in(
        7003, 7003, CustomerTypeId="2", DayOfWeek="", AreaName="")))["responseData"]
    assert sorted((s["BusinessPartnerId"], s["BusinessName"]) for s in stockists) == [(7001, "INV-S1"), (7002, "INV-S2")]


def test_partner_search_needs_the_area():
    answer = call("TourPlan_Search_BusinessPartner_By_Parent_HeadQuater", signed_in(7003, 7003, CustomerTypeId="1", DayOfWeek=""))
    assert answer == [{"Status": "error", "StatusMsg": "AreaName Missing"}]


def test_fare_routes_of_the_parent_head_quarter_leave_out_charted_ones():
    rows = ok(call("Get_Offline_TerritoryBreakUp_Type_Fare_By_Parent_HeadQuater", signed_in(
        7004, 7004, TerritoryBreakupId="0")))["responseData"]
    assert sorted(r["TerritoryBreakupId"] for r in rows) == ["7001|7001", "7002|7002"]


def test_fare_routes_of_an_employee_without_break_ups_report_none():
    answer = call("Get_Offline_TerritoryBreakUp_Type_Fare_By_Parent_HeadQuater", signed_in(7002, 7002, TerritoryBreakupId="0"))
    assert answer == [{"Status": "error", "StatusMsg": "No Records Found."}]


def test_ten_days_statistics_of_a_bm():
    rows = ok(call("Get_10_Days_TourVisit_Statistics", signed_in(7004, 7004)))["responseData"]
    assert len(rows) == 5
    today = [r for r in rows if r["sDay"] == str(TODAY.day) and r["sMonth"] == str(TODAY.month)][0]
    if TODAY.strftime("%a") != "Sun":
        assert (today["TotalBP"], today["VisitBP"], today["Attendance"]) == ("2", "1", "P")


def test_one_day_statistics_of_the_rms_of_a_zm():
    rows = ok(call("Get_1_Days_TourVisit_Statistics_By_NSM_4_ZM_Wise_RM", signed_in(7001, 7001, ZMEmployeeId="7002")))["responseData"]
    assert [(r["EmployeeId"], r["EmployeeCode"], r["TotalBP"], r["VisitBP"], r["Attendance"]) for r in rows] == [
        ("7003", "INV-RM", "1", "1", "P")]


def test_one_day_statistics_of_a_zm_without_rms_report_none():
    answer = call("Get_1_Days_TourVisit_Statistics_By_NSM_4_ZM_Wise_RM", signed_in(7001, 7001, ZMEmployeeId="7004"))
    assert answer == [{"Status": "error", "StatusMsg": "No Records Found."}]


def test_month_statistics_of_a_bm_mark_holidays_leaves_and_sundays():
    answer = ok(call("Get_Monthwise_TourVisit_Statistics_By_BM", signed_in(7004, 7004, Month="1", Year="2025")))
    days = {r["sDay"]: r["Attendance"] for r in answer["responseData"]}
    assert (days["14"], days["20"], days["21"], days["5"], days["15"]) == ("H", "L", "L", "WO", "A")
    assert (answer["TotalDays"], answer["TotalHoliday"], answer["TotalLeave"], answer["TotalWeekOff"]) == ("31", "1", "2", "4")


def test_month_statistics_need_the_year():
    answer = call("Get_Monthwise_TourVisit_Statistics_By_BM", signed_in(7004, 7004, Month="1"))
    assert answer == [{"Status": "error", "StatusMsg": "Year Missing"}]


def test_rm_reads_the_month_statistics_of_its_bms():
    request = signed_in(7003, 7003, Month="1", Year="2025", EmployeeList=[{"EmployeeId": "7005"}])
    rows = ok(call("Get_Monthwise_TourVisit_Statistics_By_RM", request))["responseData"]
    assert [(r["EmployeeId"], r["EmployeeName"], r["TotalHoliday"], r["TotalLeave"]) for r in rows] == [("7005", "Indu Basu", "1", "0")]


def test_rm_month_report():
    answer = ok(call("getRMMonthly_TourVisit_Report", signed_in(7003, 7003, Month="1", Year="2025")))
    assert (answer["TotalDays"], answer["TotalHoliday"], answer["TotalWeekOff"], answer["TotalAbsent"]) == ("31", "1", "4", "26")


def test_rm_month_report_needs_the_month():
    answer = call("getRMMonthly_TourVisit_Report", signed_in(7003, 7003, Year="2025"))
    assert answer == [{"Status": "error", "StatusMsg": "Month Missing"}]
