# Schemes and business-partner orders: scratch-card schemes by order value, orders placed by employees and
# business partners and their history, slab targets, and retailers an RM registers.
import datetime
import time

import pytest

from conftest import call, partner_signed_in, signed_in, sql

TODAY = datetime.date.today()


def only(answer):
    assert len(answer) == 1, answer
    return answer[0]


def test_employee_travels_with_the_parent_of_the_hierarchy():
    assert call("Employee_Travel_With_Parent", signed_in(6002, 6002)) == [
        {"StatusMsg": [{"ParentEmployeeId": 6001}], "Status": "success"}]


def test_bm_lists_the_running_schemes():
    schemes = {s["SchemeId"]: s for s in only(call("BM_Scheme_Type_GetList", signed_in(6002, 6002)))["responseData"]}
    assert schemes[6001]["EligibilityCriteriaPrice"] == 6100.0
    assert schemes[6001]["SchemeName"] == "Orders Watch Scheme"


def test_special_product_value_earns_one_card_per_eligibility_price():
    answer = only(call("Special_Scheme_Get_Details_By_Value", signed_in(6002, 6002, Amount="1200", ProductId="6003")))
    assert answer["Status"] == "success"
    assert [s["SchemeId"] for s in answer["Schemes"]] == [6003, 6003]
    assert answer["Schemes"][0]["Voucher"][0]["ProductName"] == "Orders Syrup"


def test_employee_value_lists_every_scheme_it_reaches():
    answer = only(call("Scheme_Get_Details_By_Value", signed_in(6002, 6002, Amount="6100")))
    ids = [s["SchemeId"] for s in answer["Schemes"]]
    assert 6001 in ids and 6002 not in ids and 6003 not in ids
    watch = next(s for s in answer["Schemes"] if s["SchemeId"] == 6001)
    assert watch["Voucher"][0]["ProductQty"] == 1


def test_employee_is_told_how_much_more_reaches_a_scheme():
    assert call("Scheme_Get_Details_By_Value_Probability", signed_in(6002, 6002, Amount="5000")) == [
        {"StatusMsg": "Add more ₹1500 valued Product and you will get scratch card free.", "Status": "success"}]


def test_special_products_are_counted_before_the_value_schemes():
    request = signed_in(6002, 6002, Amount="6100", SpecialProducts=[{"ProductId": "6003", "Amount": "1200"}])
    ids = [s["SchemeId"] for s in only(call("Scheme_Get_Details_By_Amount_N_SpecialProduct", request))["Schemes"]]
    assert ids.count(6003) == 2
    assert 6001 not in ids  # the 1200 of cream leaves 4900 for the value schemes


def test_partner_value_gets_the_cards_of_the_highest_price_reached_with_vouchers():
    answer = only(call("BP_Scheme_Get_Details_By_Value", partner_signed_in(6001, Amount="6100")))
    assert [s["SchemeId"] for s in answer["Schemes"]] == [6001]
    assert answer["Schemes"][0]["Voucher"][0]["VoucherCode"] == "ORDV6001"


def test_partner_is_told_how_much_more_reaches_a_scheme():
    assert only(call("BP_Scheme_Get_Details_By_Value_Probability", partner_signed_in(6001, Amount="5000")))["StatusMsg"] == \
        "Add more ₹1500 valued Product and you will get scratch card free."


def test_partner_lists_the_schemes_of_its_customer_type():
    schemes = {s["SchemeId"]: s for s in only(call("BP_Scheme_List", partner_signed_in(6001)))["responseData"]}
    assert schemes[6001]["SchemePrice"] == 6100.0
    assert schemes[6001]["ValidTo"] == "31/12/2099"
    assert schemes[6001]["SchemeTypeName"] == "Scratch Card"


def test_partner_sees_the_prize_products_of_the_schemes():
    products = only(call("BP_Scheme_Product_Details_Via_App", partner_signed_in(6001)))["ProductDetails"]
    assert {"SchemeId": 6001, "ProductId": 6002} in [{"SchemeId": p["SchemeId"], "ProductId": p["ProductId"]} for p in products]


def test_slab_status_counts_this_years_and_months_orders_against_the_target():
    row = only(only(call("Get_BusinessPartner_Slab_Status", signed_in(6002, 6002, BusinessPartnerId="6003")))["responseData"])
    assert row == {"YearTarget": "6300.00", "RemainYearTarget": "6000.00", "MonthTarget": "525.00",
                   "RemainMonthTarget": "225.00", "WeekTarget": "121.15", "SchemeId": "6002"}


def test_order_history_of_a_partner_for_the_employee():
    request = signed_in(6002, 6002, BusinessPartnerId="6001", ByMonth=str(TODAY.month), ByYear=str(TODAY.year))
    orders = {o["OrderId"]: o for o in only(call("Order_History_By_BusinessPartnerId", request))["Order"]}
    assert orders[6001]["StockistName"] == "Orders Stockist"
    assert orders[6001]["BusinessName"] == "Om Medicals"
    assert orders[6001]["TourPlanName"] == TODAY.strftime("%d/%m/%Y")
    assert orders[6001]["InvoiceStatus"] == ""


def test_order_products_show_net_pts_when_placed_by_net_price_and_prizes_as_free_goods():
    answer = only(call("Order_History_Product_By_OrderId", signed_in(6002, 6002, OrderId="6001")))
    assert [(p["ProductId"], p["Qty"], p["PTS"]) for p in answer["OrderProduct"]] == [(6001, 2, "85.00")]
    assert answer["FreeGoods"] == [{"ProductName": "Orders Prize Watch", "Qty": "1"}]


def test_partner_reads_its_orders_of_a_month():
    answer = only(call("BP_Order_Get_Via_APP", partner_signed_in(6001, Month=str(TODAY.month), Year=str(TODAY.year))))
    order = next(o for o in answer["Order"] if o["OrderId"] == 6001)
    assert order["TotalAmount"] == 370.0 and order["CreatedDateTime"] == TODAY.strftime("%d/%m/%Y")


def test_partner_reads_the_products_of_an_order():
    products = only(call("BP_Order_Product_Get_Via_APP", partner_signed_in(6001, OrderId="6001")))["OrderProduct"]
    assert [(p["ProductName"], p["Qty"], p["Amount"]) for p in products] == [("Orders Syrup", 2, 170.0)]


def test_employee_places_an_order_on_a_visit_with_a_scheme_card_and_two_stockists():
    request = signed_in(6002, 6002, StockistId="6001,6002", TourPlanDetailId="6001", TotalAmount="500", Remark="On visit",
                        Phone1="9600061111", ProductDetails=[{"ProductId": "6001", "Qty": "5", "SchemeFlag": "0"}],
                        SchemeDetails=[{"SchemeId": "6001", "ProductId": "6002", "SchemeOpted": "true", "VoucherId": "6001"}])
    answer = only(call("Order_Placed_Via_APP", request))
    assert answer["Status"] == "success", answer
    order_no = answer["StatusMsg"].split("Order No:")[1]
    order_id, partner_id, amount = sql("SELECT OrderId, BusinessPartnerId, TotalAmount FROM OrderMaster WHERE OrderNo = '%s' "
                                       "ORDER BY OrderId DESC LIMIT 1" % order_no)[0]
    assert (partner_id, amount) == ("6001", "500.00")
    assert sql("SELECT StockistId FROM OrderStockist WHERE OrderId = %s" % order_id) == [["6002"]]
    assert sql("SELECT ProductId, Rate FROM OrderProduct WHERE OrderId = %s AND SchemeId = 6001" % order_id) == [["6002", "700.00"]]
    assert sql("SELECT MobileNo FROM BusinessPartnerMaster WHERE BusinessPartnerId = 6001") == [["9600061111"]]


def test_partner_places_an_order_priced_at_ptr_for_its_employee():
    request = partner_signed_in(6001, StockistId="6001", TotalAmount="200", Remark="From the shop", ProductDetails=[{"ProductId": "6001", "Qty": "2"}])
    answer = only(call("BP_Order_Placed_Via_APP", request))
    assert answer["Status"] == "success", answer
    order_no = answer["StatusMsg"].split("Order No:")[1]
    order_id, employee_id = sql("SELECT OrderId, EmployeeId FROM OrderMaster WHERE OrderNo = '%s' ORDER BY OrderId DESC LIMIT 1" % order_no)[0]
    assert employee_id == "6002"
    assert sql("SELECT Quantity, Rate, Amount FROM OrderProduct WHERE OrderId = %s" % order_id) == [["2", "100.00", "200.00"]]


def test_order_numbers_count_on_from_the_latest():
    first = only(call("BP_Order_Placed_Via_APP", partner_signed_in(6001, StockistId="6001", TotalAmount="1", Remark="a",
                                                          ProductDetails=[{"ProductId": "6001", "Qty": "1"}])))["StatusMsg"]
    second = only(call("BP_Order_Placed_Via_APP", partner_signed_in(6001, StockistId="6001", TotalAmount="1", Remark="b",
                                                           ProductDetails=[{"ProductId": "6001", "Qty": "1"}])))["StatusMsg"]
    year, number = first.split("Order No:")[1].split("/")
    assert second.endswith("Order No:%s/%04d" % (year, int(number) + 1))


def retailer(stamp):
    return dict(BMEmployeeId="6002", BusinessPartnerId="0", Code="ORD-N" + stamp, FirstName="Nia", MiddleName="K", LastName="Shah",
                CustomerTypeId="6001", RegistrationDate="05/12/2026", SchemeOpted="Yes", BusinessName="Nia Pharmacy " + stamp,
                Phone1="97" + stamp[-8:], Phone2="", Address1="12 Road", Address2="", Landmark="Park", StateName="Gujarat",
                CityName="Ahmedabad", PinCode="380009", CityAreaName="Navrangpura", Latitude="23.03", Longitude="72.56",
                PANCardNo="P", DLNo="D", EmailId="nia@example.com", BestDaytoVisit="Monday", BusinessCapacity="Big",
                Classification="A", CreditDays="30", CreditLimit="10000", SiteLocation="s", CaptureLocation="c", SchemeId="")


def test_rm_registers_a_retailer_for_a_bm_once():
    fields = retailer(str(time.time_ns()))
    answer = only(call("RM_BusinessPartner_Save_Via_App", signed_in(6001, 6001, **fields)))
    assert answer["Status"] == "success", answer
    partner_id = answer["BusinessPartnerId"]
    assert sql("SELECT EmployeeId, StateId, CityId, CityAreaId, IsFirstTimeLogin FROM BusinessPartnerMaster WHERE BusinessPartnerId = %s"
               % partner_id) == [["6002", "1", "1", "1", "1"]]
    assert call("RM_BusinessPartner_Save_Via_App", signed_in(6001, 6001, **fields)) == [
        {"Status": "error", "StatusMsg": "Retailer already exists for selected State and City"}]


@pytest.mark.parametrize("operation, request_, message", [
    ("Employee_Travel_With_Parent", {"EmployeeId": "6002", "SessionID": "x"}, "DeviceID Missing"),
    ("BM_Scheme_Type_GetList", dict(signed_in(6002, 6002), SessionID="x"), "Invalid SessionId or SessionId is not valid."),
    ("Special_Scheme_Get_Details_By_Value", signed_in(6002, 6002, Amount="1200", ProductId="6001"), "No Records Found."),
    ("Scheme_Get_Details_By_Value", signed_in(6002, 6002, Amount="1"), "No Records Found."),
    ("Scheme_Get_Details_By_Value_Probability", signed_in(6002, 6002, Amount="1"), "No Records Found."),
    ("Scheme_Get_Details_By_Amount_N_SpecialProduct", signed_in(6002, 6002, Amount="1"), "No Record Found"),
    ("BP_Scheme_Get_Details_By_Value", partner_signed_in(6001, Amount="1"), "No Records Found."),
    ("BP_Scheme_Get_Details_By_Value_Probability", partner_signed_in(6001), "Amount Missing"),
    ("BP_Scheme_List", partner_signed_in(6002), "Invalid Customer Type or Customer Type not define"),
    ("BP_Scheme_Product_Details_Via_App", dict(partner_signed_in(6001), SessionID="x"), "Invalid SessionId or SessionId is not valid."),
    ("Get_BusinessPartner_Slab_Status", signed_in(6002, 6002, BusinessPartnerId="6001"), "No Records Found."),
    ("Order_History_By_BusinessPartnerId", signed_in(6002, 6002, BusinessPartnerId="6001", ByMonth="1", ByYear="2001"), "No Records Found."),
    ("Order_History_Product_By_OrderId", signed_in(6002, 6002, OrderId="6003"), "No Records Found."),
    ("BP_Order_Get_Via_APP", partner_signed_in(6001, Month="1", Year="2001"), "No Records Found."),
    ("BP_Order_Product_Get_Via_APP", partner_signed_in(6001), "OrderId Missing"),
    ("Order_Placed_Via_APP", signed_in(6002, 6002, StockistId="6001", TourPlanDetailId="0", TotalAmount="5", Remark="r",
                                      ProductDetails=[{"ProductId": "6001", "Qty": "1", "SchemeFlag": "0"}]),
     "Something went wrong. We cannot find Tour Plan Detail Info."),
    ("BP_Order_Placed_Via_APP", partner_signed_in(6001, StockistId="6001", TotalAmount="5", Remark="r", ProductDetails=[{"Qty": "2"}]),
     "ProductId Missing in Product Details"),
    ("RM_BusinessPartner_Save_Via_App", signed_in(6001, 6001, BMEmployeeId="6002"), "BusinessPartnerId Missing"),
])
def test_each_operation_answers_its_own_error(operation, request_, message):
    assert call(operation, request_) == [{"Status": "error", "StatusMsg": message}]
