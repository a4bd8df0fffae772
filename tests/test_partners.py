# Business partners: lists, registration, approval, delete requests, head-quarter location and a BM's statistics.
# Data: tests/data/partners.sql (RM 5001 over BM 5002 and BM 5003; partners 5001-5005 of BM 5002).
import re
import time

from conftest import call, ok, signed_in, sql

RM, BM, BM2 = 5001, 5002, 5003


def ids(answer):
    return [int(r["BusinessPartnerId"]) for r in ok(answer)["responseData"]]


def registration(name, phone, **more):
    fields = dict(BusinessPartnerId="0", Code="RE" + phone[-4:], FirstName="Farah", MiddleName="", LastName="Oza",
                  CustomerTypeId="5001", RegistrationDate="15/03/2025", SchemeOpted="Yes", BusinessName=name, Phone1=phone,
                  Phone2="", Address1="1 Ring Road", Address2="", Landmark="Near park", StateName="Gujarat",
                  CityName="Ahmedabad", PinCode="380009", CityAreaName="Navrangpura", Latitude="23.01", Longitude="72.55",
                  PANCardNo="", DLNo="", EmailId="oza@example.com", BestDaytoVisit="Monday", BusinessCapacity="",
                  Classification="A", CreditDays="30", CreditLimit="10000", SiteLocation="", CaptureLocation="", SchemeId="5001")
    fields.update(more)
    return signed_in(BM, BM, **fields)


# One test a job.
def test_register_a_retailer_with_a_scheme_and_read_it_back():
    phone = "8%09d" % (int(time.time() * 1000) % 10**9)
    name = "Oza Pharmacy " + phone
    try:
        answer = ok(call("BusinessPartner_Save_Via_App", registration(name, phone)))
        new_id = answer["BusinessPartnerId"]
        assert answer["StatusMsg"] == "Retailer successfully created"
        assert sql("SELECT FirmName, EmployeeId, StateId, CityId, CityAreaId, DATE(RegistrationDate), Remark FROM BusinessPartnerMaster"
                   " WHERE BusinessPartnerId = %s" % new_id) == [
            [name, str(BM), "1", "1", "1", "2025-03-15", "Retailer Registered via APP"]]
        assert sql("SELECT SchemeId, LENGTH(SchemeCardNumber) FROM BusinessPartnerSchemes WHERE BusinessPartnerId = %s" % new_id) == [
            ["5001", "15"]]
        # The same firm and phone again is refused.
        again = call("BusinessPartner_Save_Via_App", registration(name, phone))
        assert again == [{"Status": "error", "StatusMsg": "Retailer already exists for selected State and City"}]
    finally:
        sql("DELETE s FROM BusinessPartnerSchemes s JOIN BusinessPartnerMaster b ON b.BusinessPartnerId = s.BusinessPartnerId"
            " WHERE b.MobileNo = '%s'" % phone)
        sql("DELETE FROM BusinessPartnerMaster WHERE MobileNo = '%s'" % phone)


def test_list_a_page_of_the_bm_partners_with_their_count():
    answer = call("BusinessPartner_Get_List", signed_in(BM, BM, BusinessPartnerId="0", SearchText="", PageIndex="1"))
    assert ids(answer) == [5001, 5002, 5003, 5004, 5005]
    assert answer[0]["TotalRecords"] == "5"
    first = answer[0]["responseData"][0]
    assert (first["Code"], first["BusinessName"], first["AreaName"], first["IsApproved"]) == ("RE5001", "Joshi Medical", "Navrangpura", 1)


def test_field_visit_list_leaves_out_the_partners_already_chosen():
    answer = call("BusinessPartner_Get_List_4_FieldVisit", signed_in(
        BM, BM, SearchText="", BusinessPartnerList=[{"BusinessPartnerId": "5001"}, {"BusinessPartnerId": "5002"}]))
    assert ids(answer) == [5003, 5004, 5005]
    assert answer[0]["responseData"][0]["AreaName"] == "Gujarat"  # no area: the state


def test_list_all_partners_of_the_bm():
    answer = call("BusinessPartner_Get_List_All", signed_in(BM, BM))
    assert ids(answer) == [5001, 5002, 5003, 5004, 5005]


def test_filter_partners_by_day_and_approval():
    answer = call("BusinessPartner_Get_List_Filter_v2", signed_in(
        BM, BM, BusinessPartnerId="0", PageIndex="1", CustomerTypeId="0", IsApprovedStatus="1", PreferedDay="Monday"))
    assert ids(answer) == [5001, 5003]
    assert answer[0]["TotalRecords"] == "2"


def test_rm_filters_the_partners_of_a_bm():
    answer = call("BusinessPartner_Get_List_Filter_v2_RM", signed_in(
        RM, RM, BMEmployeeId=str(BM), BusinessPartnerId="0", PageIndex="1", CustomerTypeId="5001", IsApprovedStatus="3",
        PreferedDay="Friday"))
    assert ids(answer) == [5004, 5005]


def test_rm_reads_one_partner_of_a_bm():
    answer = call("RM_BusinessPartner_Get_List", signed_in(
        RM, RM, BMEmployeeId=str(BM), BusinessPartnerId="5002", SearchText="", PageIndex="1"))
    assert ids(answer) == [5002]
    assert answer[0]["TotalRecords"] == "1"


def test_rm_lists_all_partners_of_a_bm():
    answer = call("RM_BM_BusinessPartner_List", signed_in(RM, RM, BMEmployeeId=str(BM)))
    assert ids(answer) == [5001, 5002, 5003, 5004, 5005]


def test_read_a_partner_by_id():
    rows = ok(call("BusinessPartner_Get_List_By_BusinessPartnerId", signed_in(BM, BM, BusinessPartnerId="5001")))["responseData"]
    assert (rows[0]["BusinessPartnerId"], rows[0]["FirstName"]) == ("5001", "Amit")


def test_pending_list_holds_only_partners_waiting_for_approval():
    answer = call("BusinessPartner_Get_Pending_List_By_EmployeeId", signed_in(RM, RM, BMEmployeeId=str(BM)))
    assert {5002, 5004} <= set(ids(answer))
    assert not {5001, 5003} & set(ids(answer))


def test_auto_code_starts_with_the_type_and_counts_past_the_partners():
    msg = ok(call("BusinessPartner_Get_BusinessAutoCode", signed_in(BM, BM, CustomerTypeId="5001", CustomerTypeName="Retailer")))["StatusMsg"]
    assert re.fullmatch(r"RE\d+", msg)
    assert int(msg[2:]) >= 5 + 1 + BM + 5001  # count + 1 + random, random >= EmployeeId + CustomerTypeId


def test_delete_request_marks_the_partner():
    assert ok(call("BusinessPartner_Delete_By_BusinessPartnerId", signed_in(BM, BM, BusinessPartnerId="5004")))["StatusMsg"] == \
        "Business Partner deleted request send to admin"
    assert sql("SELECT IsDelete FROM BusinessPartnerMaster WHERE BusinessPartnerId = 5004") == [["1"]]


def test_rm_rejects_a_partner_and_the_bm_is_told():
    before = int(sql("SELECT COUNT(*) FROM NotificationDetails WHERE ReceiverEmployeeId = %d" % BM)[0][0])
    ok(call("Employee_BusinessPartner_Approval_Rejection_By_ParentEmployeeId", signed_in(
        RM, RM, BusinessPartnerId="5005", ApprovalStatus="0", ApprovalReason="no licence")))
    assert sql("SELECT IsApproved, ApprovalRemark FROM BusinessPartnerMaster WHERE BusinessPartnerId = 5005") == [["2", "no licence"]]
    assert sql("SELECT EventName FROM NotificationDetails WHERE ReceiverEmployeeId = %d ORDER BY MessageId DESC LIMIT 1" % BM) == [
        ["has Rejected Bussiness Partner."]]
    assert int(sql("SELECT COUNT(*) FROM NotificationDetails WHERE ReceiverEmployeeId = %d" % BM)[0][0]) == before + 1


def test_rm_reads_the_monthly_tour_plans_of_a_bm():
    rows = ok(call("Employee_TourPlan_Monthly_Approval_Rejection_By_ParentEmployeeId", signed_in(
        RM, RM, BMEmployeeId=str(BM), TourPlanMonth="3", TourPlanYear="2025")))["responseData"]
    assert rows == [{"TourPlanId": "5001", "TourPlanDate": "10/03/2025", "TourPlanName": "Navrangpura beat", "BPCount": "2"}]


def test_rm_reads_the_order_history_of_a_bm_partner():
    order = ok(call("RM_BM_Order_History", signed_in(
        RM, RM, BMEmployeeId=str(BM), BusinessPartnerId="5003", ByMonth="3", ByYear="2025")))["Order"]
    assert [(o["OrderId"], o["CreatedDateTime"], o["OrderNo"]) for o in order] == [(5001, "10/03/2025", "P/5001")]


def test_set_the_hq_location_and_read_it_back():
    ok(call("Set_HQ_Location", signed_in(
        BM2, BM2, HQLocationId="0", HeadQuaterName="Ahmedabad HQ", Address1="12 CG Road", StateName="Gujarat",
        CityName="Ahmedabad", PinCode="380009", CityAreaName="Navrangpura", Latitude="23.03", Longitude="72.56")))
    rows = ok(call("Get_HQ_Location", signed_in(BM2, BM2)))["responseData"]
    assert (rows[0]["HeadQuaterName"], rows[0]["CityAreaName"], rows[0]["PinCode"]) == ("Ahmedabad HQ", "Navrangpura", "380009")
    assert sql("SELECT COUNT(*) FROM HQLocation WHERE EmployeeId = %d" % BM2) == [["1"]]


def test_hq_location_not_set_falls_back_to_the_employee_head_quarter():
    rows = ok(call("Get_HQ_Location", signed_in(RM, RM)))["responseData"]
    assert (rows[0]["HeadQuaterName"], rows[0]["StateName"]) == ("Ahmedabad-AMD", "Gujarat")


def test_bm_statistics_of_a_year_and_month():
    answer = ok(call("Get_BM_Statictics", signed_in(BM, BM, iYear="2025", iMonth="3")))
    assert [answer[k] for k in ("TotalBusinessPartners", "TotalOrders", "TotalVisits", "TotalMonthlyVisit", "TotalMonthlyOrders")] == [
        "5", "1", "1", "1", "1"]
    assert len(answer["responseData"]) == 12
    assert answer["responseData"][2] == {"MonthName": "March", "OrderAmount": "1500.00"}
    assert answer["responseData"][3]["OrderAmount"] == "0"


def test_bm_calls_of_each_day_of_a_month():
    rows = ok(call("Get_BM_Calls_Statictics", signed_in(BM, BM, iYear="2025", iMonth="3")))["responseData"]
    assert len(rows) == 31
    assert rows[9] == {"VisitDate": "10", "TotalBM": "2", "TotalMeetingFinished": "1", "TotalMeetingPending": "1"}


# Rules and error paths.
def test_bm_calls_of_each_month_when_month_is_zero():
    rows = ok(call("Get_BM_Calls_Statictics", signed_in(BM, BM, iYear="2025", iMonth="0")))["responseData"]
    assert [r["TotalBM"] for r in rows] == ["0", "0", "2"] + ["0"] * 9


def test_statistics_are_only_for_a_business_manager():
    answer = call("Get_BM_Statictics", signed_in(RM, RM, iYear="2025", iMonth="3"))
    assert answer == [{"Status": "error", "StatusMsg":
                       "Check Employee Status and Designation Status Or there's no Business Manager with EmployeeId = 5001"}]


def test_partner_with_orders_cannot_be_deleted():
    answer = call("BusinessPartner_Delete_By_BusinessPartnerId", signed_in(BM, BM, BusinessPartnerId="5003"))
    assert answer == [{"Status": "error", "StatusMsg": "Cannot delete Business Partner as we found order against Business Partner."}]
    assert sql("SELECT IsDelete FROM BusinessPartnerMaster WHERE BusinessPartnerId = 5003") == [["0"]]


def test_bm_without_partners_gets_no_records():
    answer = call("BusinessPartner_Get_List_All", signed_in(BM2, BM2))
    assert answer == [{"Status": "error", "StatusMsg": "No Records Found."}]


def test_missing_field_is_named():
    answer = call("BusinessPartner_Get_List_Filter_v2", signed_in(BM, BM, BusinessPartnerId="0", PageIndex="1", CustomerTypeId="0",
                                                                 IsApprovedStatus="1"))
    assert answer == [{"Status": "error", "StatusMsg": "PreferedDay Missing"}]


def test_wrong_session_is_refused():
    request = signed_in(RM, RM, BMEmployeeId=str(BM))
    request["SessionID"] = "stale"
    assert call("RM_BM_BusinessPartner_List", request) == [
        {"Status": "error", "StatusMsg": "Invalid SessionId or SessionId is not valid."}]
