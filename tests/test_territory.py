# Territories, beats and their approval (data: tests/data/territory.sql): RM 13001 over BMs 13002 and 13003.
import os
import subprocess

import pytest

from conftest import call, log_visit, rows, signed_in, sql

RM, BM, BM2 = 13001, 13002, 13003
DATA = os.path.join(os.path.dirname(__file__), "data", "territory.sql")


@pytest.fixture(autouse=True, scope="module")
def own_rows():
    """Starts from the file's rows, without the ones these tests add."""
    sql("DELETE FROM TerritoryBreakup WHERE EmployeeId = 13003 AND TerritoryBreakupName = 'Bodakdev'")
    sql("DELETE mb, m FROM TerritoryMarketDetail m LEFT JOIN TerritoryMarketBusinessPartner mb ON mb.TerritoryMarketDetailId = m.TerritoryMarketDetailId "
        "WHERE m.EmployeeId = 13002 AND m.TerritoryMarketName = 'West beat'")
    sql("DELETE FROM TerritoryMarketBusinessPartner WHERE TerritoryMarketDetailId = 13001")
    sql("DELETE FROM TerritoryStandardFareChart WHERE EmployeeId = 13002 AND StandardFareChartId <> 13001")
    with open(DATA) as data:
        subprocess.run(["mysql", "synolia"], stdin=data, check=True)
    yield


def error(answer):
    assert answer[0]["Status"].lower() == "error", answer
    return answer[0]["StatusMsg"]


# ---- One test a job: reading ----

def test_area_types_are_the_active_ones():
    assert [t["TerritoryTypeName"] for t in rows(call("Get_Offline_Territory_Type", signed_in(BM, TerritoryTypeId="0")))] == ["Head quarter", "Out station"]
    assert error(call("Get_Offline_Territory_Type", signed_in(BM, TerritoryTypeId="13003"))) == "No Records Found."


def test_bm_lists_his_breakups_with_their_type_and_approval():
    answer = rows(call("Get_Offline_TerritoryBreakUp_Type", signed_in(BM, TerritoryBreakupId="0")))
    assert [(b["TerritoryBreakupName"], b["TerritoryTypeName"], b["Status"]) for b in answer] == [
        ("Kalol", "Out station", "Approved"), ("Thaltej", "Head quarter", "Approved")]


def test_bm_reads_one_breakup():
    answer = rows(call("Get_Offline_TerritoryBreakUp_Details_Get_BM", signed_in(BM2, TerritoryBreakupId="13003")))
    assert [(b["TerritoryBreakupName"], b["IsHillstation"], b["Isapproved"], b["EmployeeId"]) for b in answer] == [("Saputara", "True", "0", "13003")]


def test_rm_reads_a_bms_breakup():
    answer = rows(call("Get_Offline_TerritoryBreakUp_Details_Get_RM", signed_in(RM, BMEmployeeId=str(BM), TerritoryBreakupId="13001")))
    assert [(b["TerritoryBreakupName"], b["Status"]) for b in answer] == [("Thaltej", "Approved")]


def test_rm_reviews_a_bms_breakups_pending_first_newest_first():
    answer = rows(call("Get_Offline_TerritoryBreakUp_Type_RM", signed_in(RM, BMEmployeeId=str(BM2), TerritoryBreakupId="0")))
    assert [(b["TerritoryBreakupId"], b["CreatedDateTime"]) for b in answer] == [
        ("13006", "06/01/2031"), ("13005", "05/01/2031"), ("13004", "04/01/2031"), ("13003", "03/01/2031")]


def test_bm_lists_the_areas_of_his_partners():
    answer = rows(call("offline_BusinessPartnerAreaName_Get", signed_in(BM)))
    assert [(a["AreaName"], a["AreaId"], a["IsApproved"]) for a in answer] == [("Gota", "13001", "1"), ("Sola", "13002", "0")]


def test_rm_lists_the_areas_of_a_bms_partners():
    answer = rows(call("offline_BusinessPartnerAreaName_Get_By_RM", signed_in(RM, BMEmployeeId=str(BM))))
    assert [a["AreaName"] for a in answer] == ["Gota", "Sola"]
    assert error(call("offline_BusinessPartnerAreaName_Get_By_RM", signed_in(RM, BMEmployeeId=str(RM)))) == "No Records Found."


def test_fare_routes_join_every_two_breakups():
    answer = rows(call("Get_Offline_TerritoryBreakUp_Type_Fare", signed_in(BM, TerritoryBreakupId="0")))
    assert [r["TerritoryBreakupId"] for r in answer] == ["13001|13001", "13001|13002", "13002|13001", "13002|13002"]
    assert answer[1]["TerritoryBreakupName"] == "Thaltej\u2194Kalol"


def test_new_fare_routes_leave_out_the_charted_route_both_ways():
    answer = rows(call("Get_Offline_TerritoryBreakUp_Type_Fare_New", signed_in(BM, TerritoryBreakupId="0")))
    assert [r["TerritoryBreakupId"] for r in answer] == ["13001|13001", "13002|13002"]


def test_parent_reads_a_bms_routes_left_out_by_his_own_charts():
    answer = rows(call("Get_Offline_TerritoryBreakUp_Type_Fare_4_Parents", signed_in(RM, BMEmployeeId=str(BM), TerritoryBreakupId="0")))
    assert len(answer) == 4
    assert error(call("Get_Offline_TerritoryBreakUp_Type_Fare_4_Parents", signed_in(RM, BMEmployeeId=str(RM), TerritoryBreakupId="0"))) == "No Records Found."


def test_beat_lists_its_partners():
    answer = rows(call("Offline_TerritoryMarketDetailGet_AllBusinessPartner_Detail", signed_in(BM, TerritoryMarketDetailId="13001")))
    assert answer == [{"BusinessPartnerId": "13001", "Code": "TBP13001", "FirstName": "Uma", "LastName": "Desai", "BusinessName": "Desai Medical",
                       "CustomerTypeId": "1", "CustomerTypeName": "Retailer", "IsApproved": "1", "AreaName": "Gota"}]
    assert error(call("Offline_TerritoryMarketDetailGet_AllBusinessPartner_Detail", signed_in(BM, TerritoryMarketDetailId="13002"))) == "No Records Found."


def test_bm_lists_his_beats_with_their_partner_count():
    answer = rows(call("Get_Offline_Territory_Market_Detail", signed_in(BM, TerritoryMarketDetailId="0")))
    assert [(m["TerritoryMarketName"], m["Status"], m["BusinessPartnerCount"], m["IsDelete"]) for m in answer] == [
        ("East beat", "Pending", "0", False), ("North beat", "Approved", "1", False), ("South beat", "Pending", "0", False)]


def test_rm_lists_a_bms_beats_waiting_for_approval():
    answer = rows(call("Get_Offline_Territory_Market_Detail_Get_By_RM", signed_in(RM, BMEmployeeId=str(BM), TerritoryMarketDetailId="0")))
    assert [m["TerritoryMarketName"] for m in answer] == ["East beat", "South beat"]
    assert error(call("Get_Offline_Territory_Market_Detail_Get_By_RM", signed_in(RM, BMEmployeeId=str(BM), TerritoryMarketDetailId="13001"))) == "No Records Found."


def test_rm_reads_a_bms_expense_claim_of_a_plan():
    km = log_visit(BM, 13001, ("23.1", "72.5"), ("23.12", "72.54"), ("23.12", "72.54"))
    answer = call("BM_Expense_Approval_Detail_By_TourPlanId_N_RM_v2", signed_in(RM, BMEmployeeId=str(BM), TourPlanId="13001"))
    detail = rows(answer)[0]
    assert (detail["BusinessName"], detail["aLatLng"], detail["bLatLng"], detail["KM"]) == ("Desai Medical", "23.1,72.5", "23.12,72.54", km)
    assert float(km) > 4
    assert (answer[0]["TotalDA"], answer[0]["Fare"], answer[0]["TotalOtherExpense"], answer[0]["IsGpsEnable"]) == ("250", "60.00", "85", True)


def test_other_expenses_of_a_plan_are_found():
    assert call("Employee_TourPlan_OtherExpense_Check_v2", {"TourPlanId": "13001"})[0]["Status"] == "Duplicate"
    assert call("Employee_TourPlan_OtherExpense_Check_v2", {"TourPlanId": "13999"})[0]["Status"] == "NoDuplicate"


# ---- One test a job: changing ----

def test_bm_saves_a_breakup_that_waits_for_approval():
    fields = dict(TerritoryBreakupId="0", TerritoryTypeId="13001", TerritoryBreakUpName="Bodakdev", IsHillstation="false")
    assert call("Offline_Territory_Breakup_Master_save", signed_in(BM2, **fields))[0]["Status"] == "success"
    assert sql("SELECT IsApproved, Status FROM TerritoryBreakup WHERE EmployeeId = %d AND TerritoryBreakupName = 'Bodakdev'" % BM2) == [["0", "Pending"]]
    assert error(call("Offline_Territory_Breakup_Master_save", signed_in(BM2, **fields))) == "Territory Breakup Detail already exists"


def test_rm_corrects_and_approves_a_breakup():
    answer = call("Offline_Territory_Breakup_Master_Update", signed_in(RM, TerritoryBreakupId="13006", TerritoryTypeId="13002", TerritoryBreakUpName="Varachha Road",
                                                                 IsHillstation="false", BMEmployeeId=str(BM2), IsApproved="1"))
    assert answer == [{"Status": "success", "StatusMsg": "successfully Approved."}]
    assert sql("SELECT TerritoryBreakupName, TerritoryTypeId, Status, ApprovedParentId FROM TerritoryBreakup WHERE TerritoryBreakupId = 13006") == [
        ["Varachha Road", "13002", "Approved", "13001"]]


def test_rm_rejects_a_breakup_of_his_bm_only():
    fields = dict(TerritoryBreakupId="13004", TerritoryTypeId="13002", TerritoryBreakUpName="Mehsana", IsHillstation="false", IsApproved="2")
    answer = call("Offline_TerritoryBreakUp_Type_ApproveStatus_RM", signed_in(RM, BMEmployeeId=str(BM), **fields))
    assert answer[0]["StatusMsg"] == "Area Break Up Not Approved Or Reject."
    assert call("Offline_TerritoryBreakUp_Type_ApproveStatus_RM", signed_in(RM, BMEmployeeId=str(BM2), **fields))[0]["Status"] == "success"
    assert sql("SELECT Status FROM TerritoryBreakup WHERE TerritoryBreakupId = 13004") == [["Rejected"]]


def test_rm_approves_a_breakup_as_it_is():
    assert call("Offline_Territory_Breakup_Master_Approved_Status", signed_in(RM, TerritoryBreakupId="13003", IsApproved="1"))[0]["Status"] == "success"
    assert sql("SELECT IsApproved, ApprovedParentId FROM TerritoryBreakup WHERE TerritoryBreakupId = 13003") == [["1", "13001"]]
    assert call("Offline_Territory_Breakup_Master_Approved_Status", signed_in(RM, TerritoryBreakupId="13999", IsApproved="1"))[0]["StatusMsg"] == "Territory Breakup Not Approval."


def test_bm_deletes_his_breakup_once():
    assert call("Offline_Territory_Breakup_Master_Delete", signed_in(BM, TerritoryBreakupId="13005"))[0]["StatusMsg"] == "Territory Breakup not Deleted."
    assert call("Offline_Territory_Breakup_Master_Delete", signed_in(BM2, TerritoryBreakupId="13005"))[0]["Status"] == "success"
    assert call("Offline_Territory_Breakup_Master_Delete", signed_in(BM2, TerritoryBreakupId="13005"))[0]["StatusMsg"] == "Territory Breakup not Deleted."
    assert "13005" not in [b["TerritoryBreakupId"] for b in rows(call("Get_Offline_TerritoryBreakUp_Type", signed_in(BM2, TerritoryBreakupId="0")))]


def test_bm_saves_a_beat_with_its_partners():
    partners = [{"BusinessPartnerId": "13001", "CustomerTypeId": "1"}, {"BusinessPartnerId": "13002", "CustomerTypeId": "1"}]
    answer = call("Offline_Territory_Market_Detail_Save", signed_in(BM, TerritoryMarketDetailId="0", TerritoryMarketName="West beat", TerritoryBPDetails=partners))
    assert answer[0]["Status"] == "success"
    assert sql("SELECT mb.BusinessPartnerId FROM TerritoryMarketDetail m JOIN TerritoryMarketBusinessPartner mb ON mb.TerritoryMarketDetailId = m.TerritoryMarketDetailId "
               "WHERE m.EmployeeId = %d AND m.TerritoryMarketName = 'West beat' ORDER BY 1" % BM) == [["13001"], ["13002"]]


def test_a_beat_name_is_used_once_and_a_resave_replaces_the_partners():
    answer = call("Offline_Territory_Market_Detail_Save", signed_in(BM, TerritoryMarketDetailId="0", TerritoryMarketName="North beat",
                                                               TerritoryBPDetails=[{"BusinessPartnerId": "13002", "CustomerTypeId": "1"}]))
    assert error(answer) == "Market Detail already exists"
    answer = call("Offline_Territory_Market_Detail_Save", signed_in(BM, TerritoryMarketDetailId="13001", TerritoryMarketName="North beat",
                                                               TerritoryBPDetails=[{"BusinessPartnerId": "13002", "CustomerTypeId": "1"}]))
    assert answer[0]["Status"] == "success"
    assert sql("SELECT BusinessPartnerId FROM TerritoryMarketBusinessPartner WHERE TerritoryMarketDetailId = 13001") == [["13002"]]
    assert sql("SELECT IsApproved FROM TerritoryMarketDetail WHERE TerritoryMarketDetailId = 13001") == [["0"]]


def test_bm_asks_for_his_beat_to_be_deleted():
    assert call("Offline_Territory_Market_Detail_Delete", signed_in(BM, TerritoryMarketdetailId="13003"))[0]["Status"] == "success"
    assert sql("SELECT IsDelete FROM TerritoryMarketDetail WHERE TerritoryMarketDetailId = 13003") == [["1"]]
    assert call("Offline_Territory_Market_Detail_Delete", signed_in(RM, TerritoryMarketdetailId="13002"))[0]["StatusMsg"] == "Unable to delete Market Details"


def test_rm_approves_a_beat():
    answer = call("Offline_Territory_MarketDetail_Approved_Status", signed_in(RM, TerritoryMarketDetailId="13002", IsApproved="1", TerritoryBPDetails="{}"))
    assert answer == [{"Status": "success", "StatusMsg": "Market Detail successfully Approved."}]
    assert sql("SELECT IsApproved, ApprovedParentId FROM TerritoryMarketDetail WHERE TerritoryMarketDetailId = 13002") == [["1", "13001"]]
    answer = call("Offline_Territory_MarketDetail_Approved_Status", signed_in(RM, TerritoryMarketDetailId="13002", IsApproved="1"))
    assert error(answer) == "Territory BusinessPartner Details Missing"


def test_bm_saves_a_fare_chart_of_a_route_once_either_way():
    def chart(*routes):
        return signed_in(BM, IsActualFare="false", IsApproved="0", SFCDetails=[{"StandardFareChartId": "0", "TerritoryBreakupId": route, "TerritoryBreakupName": "",
                                                                         "ModeOfTravel": "Bus", "DistanceInKM": "5", "Fare": "20", "TravelTypeId": ""} for route in routes])
    assert call("Offline_TerritoryStandardFareChart_Save", chart("13001|13001"))[0]["Status"] == "success"
    assert sql("SELECT Fare, Status FROM TerritoryStandardFareChart WHERE EmployeeId = %d AND TerritoryBreakupId_From = 13001 AND TerritoryBreakupId_To = 13001" % BM) == [
        ["20.00", "Pending"]]
    assert error(call("Offline_TerritoryStandardFareChart_Save", chart("13002|13001"))) == "Territory Standard Fare Chart Detail already exists"
    assert error(call("Offline_TerritoryStandardFareChart_Save", chart("13002|13002", "13002|13001"))) == "Territory Standard Fare Chart Detail already exists"
    assert error(call("Offline_TerritoryStandardFareChart_Save", chart("13003|13004", "13004|13003"))) == "Territory Standard Fare Chart Detail already exists"
    assert sql("SELECT COUNT(*) FROM TerritoryStandardFareChart WHERE EmployeeId = %d AND TerritoryBreakupId_From IN (13002, 13003, 13004)" % BM) == [["0"]]


# ---- Rules and error paths ----

def test_a_missing_field_is_named():
    assert error(call("Get_Offline_TerritoryBreakUp_Type_RM", signed_in(RM, TerritoryBreakupId="0"))) == "BMEmployeeId Missing"
    request = signed_in(BM, TerritoryBreakupId="13001")
    del request["DeviceID"]
    assert error(call("Offline_Territory_Breakup_Master_Delete", request)) == "DeviceId Missing"
    assert error(call("Employee_TourPlan_OtherExpense_Check_v2", {"EmployeeId": str(BM)})) == "TourPlanId Missing"


def test_a_wrong_session_is_refused():
    request = signed_in(BM, TerritoryMarketDetailId="13001")
    request["SessionID"] = "not-the-session"
    assert error(call("Offline_TerritoryMarketDetailGet_AllBusinessPartner_Detail", request)) == "Invalid SessionId or SessionId is not valid."
    assert error(call("Offline_Territory_Market_Detail_Save", signed_in(13999, TerritoryMarketDetailId="0", TerritoryMarketName="x"))) == "Invalid SessionId or EmployeeId."


def test_an_employee_without_breakups_has_no_routes():
    assert error(call("Get_Offline_TerritoryBreakUp_Type_Fare", signed_in(RM, TerritoryBreakupId="0"))) == "No Records Found."
    assert error(call("Get_Offline_TerritoryBreakUp_Details_Get_BM", signed_in(BM, TerritoryBreakupId="13006"))) == "No Records Found."
