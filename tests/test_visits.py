# Visits (visit.svc), notifications, pop-up messages and the tour-visit statistics, over HTTP.
# Data: tests/data/visits.sql (NSM 11001 > ZM 11002 > RM 11003 > BMs 11004, 11005 in state 11001; holiday 15/01/2031,
# BM 11005 on leave 16/01/2031; BM 11004's plan 11001 of 10/01/2031).
import datetime
import os

import pytest

from conftest import call, ok, signed_in, sql

NSM, ZM, RM, BM, BM2 = 11001, 11002, 11003, 11004, 11005
TODAY = datetime.date.today()
WEB = os.path.join(os.path.dirname(__file__), "..", "web")


def visit(operation, employee_id, **fields):
    return call(operation, signed_in(employee_id, **fields), service="visit")


def workday(day):
    return "WO" if day.weekday() == 6 else None


@pytest.fixture(scope="module")
def todays_plan():
    """BM 11004 plans partners 11001 and 11003 for today and finishes the meeting with 11003, by the app's operations."""
    sql("DELETE d FROM TourPlanDetail d JOIN TourPlan t ON t.TourPlanId = d.TourPlanId WHERE t.EmployeeId = %d AND t.TourPlanDate = CURDATE();"
        "DELETE FROM TourPlan WHERE EmployeeId = %d AND TourPlanDate = CURDATE()" % (BM, BM))
    ok(call("TourPlan_Save", signed_in(BM, TourPlanId="0", TourPlanName="Visits today", TourPlanDate=TODAY.strftime("%d/%m/%Y"), Remark="",
                                CustomerTypeId="11001", StateId="11001", CityId="1", CityAreaId="1",
                                PlanDetails=[{"BusinessPartnerId": "11001"}, {"BusinessPartnerId": "11003"}])))
    detail = sql("SELECT d.TourPlanDetailId FROM TourPlanDetail d JOIN TourPlan t ON t.TourPlanId = d.TourPlanId "
                 "WHERE t.EmployeeId = %d AND t.TourPlanDate = CURDATE() AND d.BusinessPartnerId = 11003" % BM)[0][0]
    ok(call("VisitDetail_Save_4_APP", signed_in(BM, TourPlanDetailId=detail, TourStatus="4", BMMeetingOptionId="", OtherRemark="", ParentEmployeeId="")))
    return detail


def today_row(rows, employee_id):
    return [r for r in rows if r["EmployeeId"] == str(employee_id) and r["sDay"] == str(TODAY.day)
            and r["sMonth"] == str(TODAY.month)][0]


def month_totals(entry):
    """An employee's month totals: week off, holiday, leave, absent, present."""
    return [entry[k] for k in ("TotalWeekOff", "TotalHoliday", "TotalLeave", "TotalAbsent", "TotalPresent")]


# ---------- one test a job: visit.svc ----------

def test_pob_photo_is_written_and_recorded():
    sql("DELETE FROM VisitPOBPhoto WHERE TourPlanDetailId = 11001")
    ok(visit("Visit_Detail_POB_Photos_Save", BM, TourPlanDetailId="11001", RetailerPhoto="aGVsbG8=", RetailerPhotoName="Shop Front", PhotoType="POB"))
    assert sql("SELECT EmployeeId, RetailerPhotoName, PhotoType FROM VisitPOBPhoto WHERE TourPlanDetailId = 11001") == [
        ["11004", "11001_11004_shop-front.jpg", "POB"]]
    with open(os.path.join(WEB, "pobPhotos", "11001_11004_shop-front.jpg"), "rb") as photo:
        assert photo.read() == b"hello"


def test_product_showcase_is_recorded():
    sql("DELETE FROM VisitProductShowcase WHERE TourPlanDetailId = 11001")
    ok(visit("Visit_Detail_Product_Showcase_Save", BM, TourPlanDetailId="11001", ProductId="11001", COAName="coa-11001.pdf",
             VideoId="vid-1", VideoStartTime="10:00:00", VideoEndTime="10:02:30", ImageName="visitol.png"))
    assert sql("SELECT EmployeeId, ProductId, COAName, VideoId, VideoStartTime, VideoEndTime, ImageName FROM VisitProductShowcase "
               "WHERE TourPlanDetailId = 11001") == [["11004", "11001", "coa-11001.pdf", "vid-1", "10:00:00", "10:02:30", "visitol.png"]]


def test_wishlist_save_and_read_back():
    sql("DELETE FROM ProductWishlist WHERE BusinessPartnerId = 11002")
    for _ in range(2):
        ok(visit("Visit_Detail_Product_Wishlist_Save", BM, TourPlanDetailId="11001", ProductId="11001", BusinessPartnerId="11002"))
    rows = ok(visit("Visit_Detail_Product_Wishlist_Get_By_BusinessPartnerId", BM, BusinessPartnerId="11002"))["responseData"]
    assert len(rows) == 1  # once on the list
    row = rows[0]
    assert (row["ProductId"], row["ProductName"], row["MRP"], row["PTR"], row["SchemeName"], row["Quantity"], row["FreeQuantity"],
            row["ValidDate"], row["IsWishlist"]) == (11001, "Visitol 500", 120, 100, "Visit Ten Plus One", "10", "1", "12/31/2099", True)
    assert row["COA"][0].endswith("admin/media/coa/coa-11001.pdf")


def test_wishlist_delete_empties_the_list():
    sql("DELETE FROM ProductWishlist WHERE BusinessPartnerId = 11002")
    ok(visit("Visit_Detail_Product_Wishlist_Save", BM, TourPlanDetailId="11001", ProductId="11002", BusinessPartnerId="11002"))
    ok(visit("Visit_Detail_Product_Wishlist_Delete", BM, ProductId="11002", BusinessPartnerId="11002"))
    assert visit("Visit_Detail_Product_Wishlist_Get_By_BusinessPartnerId", BM, BusinessPartnerId="11002") == [
        {"Status": "error", "StatusMsg": "No Records Found."}]


def test_meeting_with_owner_is_recorded_on_the_detail():
    ok(visit("Visit_Detail_Meeting_With_Save", BM, TourPlanDetailId="11002", IsMeetingWithOwner="true", VisitMeetingPersonName="Chetan"))
    assert sql("SELECT IsMeetingWithOwner, VisitMeetingPersonName FROM TourPlanDetail WHERE TourPlanDetailId = 11002") == [["1", "Chetan"]]
    ok(visit("Visit_Detail_Meeting_With_Save", BM, TourPlanDetailId="11002", IsMeetingWithOwner="false", VisitMeetingPersonName="Staff"))
    assert sql("SELECT IsMeetingWithOwner, VisitMeetingPersonName FROM TourPlanDetail WHERE TourPlanDetailId = 11002") == [["0", "Staff"]]


def test_rm_lists_the_stockists_of_a_bms_head_quarter():
    rows = ok(visit("Master_Stockist_Of_BM_By_Parent", RM, BMEmployeeId="11004"))["responseData"]
    assert [(r["StockistId"], r["StockistName"], r["HeadQuater"]) for r in rows] == [(11001, "Visitpur Distributors", "Visitpur")]


def test_bm_statistics_of_ten_days(todays_plan):
    rows = ok(visit("Get_10_Days_TourVisit_Statistics", BM))["responseData"]
    days = [TODAY - datetime.timedelta(days=n) for n in range(9, -1, -1)]
    assert [(r["sDay"], r["sMonth"], r["sYear"]) for r in rows] == [(str(d.day), str(d.month), str(d.year)) for d in days]
    assert (rows[-1]["TotalBP"], rows[-1]["VisitBP"], rows[-1]["Attendance"]) == ("2", "1", workday(TODAY) or "P")


# ---------- one test a job: statistics of a team ----------

def test_rm_sees_ten_days_of_each_bm(todays_plan):
    sql("REPLACE INTO EmployeeLeave (EmployeeLeaveId, EmployeeId, StartDate, EndDate, LeaveStatus) VALUES (11005, 11005, CURDATE(), CURDATE(), 'Approved')")
    answer = ok(call("Get_10_Days_TourVisit_Statistics_4_RM", signed_in(RM)))["responseData"]
    sql("DELETE FROM EmployeeLeave WHERE EmployeeLeaveId = 11005")
    assert [e["EmployeeId"] for e in answer] == ["11004", "11005"]
    last = answer[0]["TourStatistics"][-1]
    assert (last["TotalBP"], last["VisitBP"], last["Attendance"]) == ("2", "1", "P")
    assert answer[1]["TourStatistics"][-1]["Attendance"] == "L"


def test_rm_sees_today_of_each_bm(todays_plan):
    rows = ok(call("Get_1_Days_TourVisit_Statistics_4_RM", signed_in(RM)))["responseData"]
    assert [(r["EmployeeId"], r["EmployeeCode"], r["TotalBP"], r["VisitBP"], r["Attendance"]) for r in rows] == [
        ("11004", "VBM11004", "2", "1", "P"), ("11005", "VBM11005", "0", "0", "A")]


def test_rm_sees_own_five_days_around_today():
    rows = ok(call("Get_5_Days_TourVisit_Statistics_4_RM", signed_in(RM)))["responseData"]
    days = [TODAY + datetime.timedelta(days=n) for n in range(-2, 3)]
    assert [(r["RowNumber"], r["sDay"]) for r in rows] == [(str(n + 1), str(d.day)) for n, d in enumerate(days)]
    assert [r["Attendance"] for r in rows] == [workday(d) or "A" for d in days]


def test_nsm_sees_today_of_every_bm(todays_plan):
    rows = ok(call("Get_1_Days_TourVisit_Statistics_By_NSM_4_BM", signed_in(NSM)))["responseData"]
    assert [(r["EmployeeId"], r["TotalBP"], r["VisitBP"]) for r in rows] == [("11004", "2", "1"), ("11005", "0", "0")]


def test_nsm_sees_five_days_of_a_zm_with_a_holiday_today():
    sql("REPLACE INTO HolidayMaster (HolidayId, HolidayName, HolidayDate, StateId) VALUES (11002, 'Visit Today', CURDATE(), 11001)")
    rows = ok(call("Get_5_Days_TourVisit_Statistics_By_NSM_4_ZM", signed_in(NSM, ZMEmployeeId="11002")))["responseData"]
    sql("DELETE FROM HolidayMaster WHERE HolidayId = 11002")
    assert [(r["EmployeeId"], r["EmployeeName"], r["sDay"]) for r in rows] == [
        ("11002", "Zubin Vora", str((TODAY + datetime.timedelta(days=n)).day)) for n in range(-2, 3)]
    assert rows[2]["Attendance"] == (workday(TODAY) or "H")


def test_nsm_sees_the_month_of_a_bm_with_holiday_and_leave():
    answer = ok(call("Get_Monthwise_TourVisit_Statistics_By_NSM_4_RMBM", signed_in(NSM, Month="1", Year="2031", EntityType="BM",
                                                                              EmployeeList=[{"EmployeeId": "11005"}])))["responseData"]
    assert [(e["EmployeeId"], e["EmployeeDetail"]) for e in answer] == [("11005", "Bela Virani (BM - Visitpur)")]
    month = answer[0]["MonthWise"]
    assert (len(month), month[14]["Attendance"], month[15]["Attendance"]) == (31, "H", "L")
    assert (month_totals(answer[0]), month[4]["Attendance"]) == (["4", "1", "1", "25", "0"], "WO")  # Sundays without field work are off


def test_zm_sees_today_of_every_bm(todays_plan):
    rows = ok(call("Get_1_Days_TourVisit_Statistics_By_ZM_4_BM", signed_in(ZM)))["responseData"]
    assert [(r["EmployeeId"], r["EmployeeName"], r["TotalBP"], r["VisitBP"]) for r in rows] == [
        ("11004", "Bhavin Vasa", "2", "1"), ("11005", "Bela Virani", "0", "0")]


def test_zm_sees_today_of_each_rm():
    rows = ok(call("Get_1_Days_TourVisit_Statistics_By_ZM_4_RM", signed_in(ZM)))["responseData"]
    assert [(r["EmployeeId"], r["EmployeeCode"], r["Attendance"]) for r in rows] == [("11003", "VRM11003", "A")]


def test_team_statistics_show_an_approved_leave_starting_today():
    sql("REPLACE INTO EmployeeLeave (EmployeeLeaveId, EmployeeId, StartDate, EndDate, LeaveStatus) VALUES "
        + ", ".join("(%d, %d, CURDATE(), CURDATE() + INTERVAL 1 DAY, 'Approved')" % (e, e) for e in (11002, 11003, 11005)))
    answers = [ok(call(operation, signed_in(employee, **fields)))["responseData"] for operation, employee, fields in (
        ("Get_1_Days_TourVisit_Statistics_By_ZM_4_RM", ZM, {}), ("Get_1_Days_TourVisit_Statistics_By_ZM_4_BM", ZM, {}),
        ("Get_1_Days_TourVisit_Statistics_By_NSM_4_BM", NSM, {}), ("Get_5_Days_TourVisit_Statistics_By_NSM_4_ZM", NSM, {"ZMEmployeeId": "11002"}),
        ("Get_1_Days_TourVisit_Statistics_By_NSM_4_ZM_Wise_RM", NSM, {"ZMEmployeeId": "11002"}))]
    sql("DELETE FROM EmployeeLeave WHERE EmployeeLeaveId IN (11002, 11003, 11005)")
    on_leave = [(r["EmployeeId"], r["Attendance"], r["OrderCnt"]) for rows in answers for r in rows
                if r["EmployeeId"] != str(BM) and r["sDay"] == str(TODAY.day)]
    assert on_leave == [("11003", "L", "0"), ("11005", "L", "0"), ("11005", "L", "0"), ("11002", "L", "0"), ("11003", "L", "0")]


def test_team_statistics_take_a_holiday_of_the_team_members_state():
    sql("UPDATE EmployeeMaster SET StateId = 11002 WHERE EmployeeId IN (11003, 11005);"
        "REPLACE INTO HolidayMaster (HolidayId, HolidayName, HolidayDate, StateId) VALUES (11002, 'Team Day', CURDATE(), 11002)")
    answers = [ok(call(operation, signed_in(employee, **fields)))["responseData"] for operation, employee, fields in (
        ("Get_1_Days_TourVisit_Statistics_By_ZM_4_RM", ZM, {}), ("Get_1_Days_TourVisit_Statistics_By_ZM_4_BM", ZM, {}),
        ("Get_1_Days_TourVisit_Statistics_By_NSM_4_BM", NSM, {}), ("Get_1_Days_TourVisit_Statistics_By_NSM_4_ZM_Wise_RM", NSM, {"ZMEmployeeId": "11002"}))]
    sql("UPDATE EmployeeMaster SET StateId = 11001 WHERE EmployeeId IN (11003, 11005); DELETE FROM HolidayMaster WHERE HolidayId = 11002")
    holiday = workday(TODAY) or "H"
    assert [(r["EmployeeId"], r["Attendance"]) for rows in answers for r in rows if r["EmployeeId"] != str(BM)] == [
        ("11003", holiday), ("11005", holiday), ("11005", holiday), ("11003", holiday)]


def test_zm_sees_the_month_of_a_bm_with_sundays_off():
    answer = ok(call("Get_Monthwise_TourVisit_Statistics_By_ZM", signed_in(ZM, Month="1", Year="2031",
                                                                     EmployeeList=[{"EmployeeId": "11005"}])))["responseData"]
    assert month_totals(answer[0]) == ["4", "1", "1", "25", "0"]  # Sundays 5, 12, 19, 26
    assert answer[0]["MonthWise"][4]["Attendance"] == "WO"


def test_rm_sees_the_month_of_a_bm():
    answer = ok(call("Get_Monthwise_TourVisit_Statistics_By_ZMRM", signed_in(RM, Month="1", Year="2031",
                                                                       EmployeeList=[{"EmployeeId": "11005"}])))["responseData"]
    assert answer[0]["EmployeeDetail"] == "Bela Virani (VBM11005)"
    assert [answer[0]["MonthWise"][d]["Attendance"] for d in (4, 9, 14, 15)] == ["WO", "A", "H", "L"]
    assert month_totals(answer[0]) == ["4", "1", "1", "25", "0"]


# ---------- one test a job: lists and notifications ----------

def test_running_schemes_for_the_field():
    rows = ok(call("BP_Scheme_List_4_BMRMZM", signed_in(BM)))["responseData"]
    mine = [r for r in rows if r["SchemeId"] in (11001, 11002)]
    assert [(r["SchemeId"], r["SchemePrice"], r["ValidFrom"], r["ValidTo"], r["SchemeTypeName"]) for r in mine] == [
        (11001, 1000.0, "01/01/2020", "31/12/2099", "Visit Free Goods")]


def test_rm_searches_the_teams_partners_leaving_out_those_chosen():
    answer = ok(call("BusinessPartner_Get_List_4_FieldVisit_By_RMZM", signed_in(RM, SearchText="V", BusinessPartnerList=[{"BusinessPartnerId": "11003"}])))
    assert [(r["BusinessPartnerId"], r["Code"], r["Phone1"]) for r in answer["responseData"]] == [
        ("11001", "VBP11001", "9000011001"), ("11002", "VBP11002", "9000011002")]
    rows = ok(call("BusinessPartner_Get_List_4_FieldVisit_By_RMZM", signed_in(RM, SearchText="Vyas Med", BusinessPartnerList=[{"BusinessPartnerId": "0"}])))
    assert [r["BusinessPartnerId"] for r in rows["responseData"]] == ["11002"]


def test_patches_of_a_bm():
    rows = ok(call("Get_Patch_By_EmployeeId", signed_in(RM, BMEmployeeId="11004")))["responseData"]
    assert rows == [{"TerritoryMarketDetailId": "11001", "TerritoryMarketName": "Visit Market East"},
                    {"TerritoryMarketDetailId": "11002", "TerritoryMarketName": "Visit Market West"}]


def test_routes_from_a_breakup_leave_out_those_with_a_fare():
    rows = ok(call("Offline_Territory_Marketwise_Get_Filter", signed_in(BM, TerritoryBreakUpId="11001")))["responseData"]
    assert [r["TerritoryBreakupId"] for r in rows] == ["11001|11001", "11001|11003"]  # 11001|11002 has a fare


def test_notifications_newest_first_with_names():
    rows = ok(call("Get_Notification_Details", signed_in(BM)))["responseData"]
    assert [(r["MessageId"], r["SenderEmployeeName"], r["EventName"], r["ReceiverEmployeeName"], r["CreatedDateTime"]) for r in rows] == [
        ("11001", "Rina Vaid", "Rina Vaid approved your tour plan", "Bhavin Vasa", "02/01/2031"),
        ("11002", "Rina Vaid", "Rina Vaid rejected your tour plan", "Bhavin Vasa", "01/01/2031")]


def test_notification_read_and_unread_again():
    ok(call("Notification_Status_Update", signed_in(BM, NotificationDetails=[{"MessageId": "11002", "Status": "true"}])))
    assert sql("SELECT Status FROM NotificationDetails WHERE MessageId = 11002") == [["Read"]]
    ok(call("Notification_Status_Update", signed_in(BM, NotificationDetails=[{"MessageId": "11002", "Status": "false"}])))
    assert sql("SELECT Status FROM NotificationDetails WHERE MessageId = 11002") == [["Unread"]]


def test_popup_message_seen_once():
    sql("DELETE FROM PopUpMessageEmployeeDetails WHERE EmployeeId = 11004")
    for _ in range(2):
        ok(call("Employee_Pop_Message_Status", signed_in(BM, MessageDetails=[{"MessageId": "11001", "Status": "true"}])))
    ok(call("Employee_Pop_Message_Status", signed_in(BM, MessageDetails=[{"MessageId": "11002", "Status": "false"}])))
    assert sql("SELECT MessageId FROM PopUpMessageEmployeeDetails WHERE EmployeeId = 11004") == [["11001"]]


def test_parent_sees_the_unfinished_visits_of_the_day():
    rows = ok(call("Get_Visit_Information_By_Parent", signed_in(RM, TourPlanDate="2031-01-10")))["responseData"]
    assert rows == [{"BusinessPartnerName": "Asha Vakil", "RegionManagerName": "Rina Vaid", "BusinessManagerName": "Bhavin Vasa"}]


# ---------- rules and error paths ----------

def test_other_field_work_counts_as_present():
    day = next(TODAY - datetime.timedelta(days=n) for n in range(1, 9) if (TODAY - datetime.timedelta(days=n)).weekday() != 6)
    sql("DELETE FROM TourPlan WHERE TourPlanId = 11002")
    sql("INSERT INTO TourPlan (TourPlanId, EmployeeId, TourPlanDate, TourPlanName, TourPlanType, OtherFieldWorkId) "
        "VALUES (11002, 11005, '%s', 'Office', 1, 1)" % day.isoformat())
    rows = ok(visit("Get_10_Days_TourVisit_Statistics", BM2))["responseData"]
    sql("DELETE FROM TourPlan WHERE TourPlanId = 11002")
    assert [r["Attendance"] for r in rows if r["sDay"] == str(day.day) and r["sMonth"] == str(day.month)] == ["P"]


def test_missing_fields_are_reported():
    assert visit("Visit_Detail_POB_Photos_Save", BM, TourPlanDetailId="11001", RetailerPhoto="", RetailerPhotoName="x") == [
        {"Status": "error", "StatusMsg": "PhotoType Missing"}]
    assert visit("Master_Stockist_Of_BM_By_Parent", RM) == [{"Status": "error", "StatusMsg": "BMEmployeeId Missing"}]
    assert call("Get_5_Days_TourVisit_Statistics_By_NSM_4_ZM", signed_in(NSM)) == [{"Status": "error", "StatusMsg": "ZMEmployeeId Missing"}]
    assert call("Get_Visit_Information_By_Parent", signed_in(RM)) == [{"Status": "error", "StatusMsg": "TourPlanDate Missing"}]
    assert call("BusinessPartner_Get_List_4_FieldVisit_By_RMZM", signed_in(RM, BusinessPartnerList=[{"BusinessPartnerId": "0"}])) == [
        {"Status": "error", "StatusMsg": "SearchText Missing"}]


def test_nothing_found_is_reported():
    assert call("Get_Notification_Details", signed_in(BM2)) == [{"Status": "error", "StatusMsg": "No Records Found."}]
    assert call("Get_Patch_By_EmployeeId", signed_in(BM2)) == [{"Status": "error", "StatusMsg": "No Records Found."}]
    assert call("Get_Visit_Information_By_Parent", signed_in(RM, TourPlanDate="2031-01-11")) == [{"Status": "error", "StatusMsg": "No Records Found."}]
    assert call("Get_1_Days_TourVisit_Statistics_4_RM", signed_in(BM)) == [{"Status": "error", "StatusMsg": "No Records Found."}]


def test_wrong_session_is_refused():
    request = signed_in(ZM)
    request["SessionID"] = "stale"
    assert call("Get_1_Days_TourVisit_Statistics_By_ZM_4_BM", request) == [
        {"Status": "error", "StatusMsg": "Invalid SessionId or SessionId is not valid."}]
    request = signed_in(BM, ProductId="11001", BusinessPartnerId="11001")
    request["SessionID"] = "stale"
    assert call("Visit_Detail_Product_Wishlist_Delete", request, service="visit") == [
        {"Status": "error", "StatusMsg": "Invalid SessionId or SessionId is not valid."}]
