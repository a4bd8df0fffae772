# Tour plan approval by RM, ZM and NSM (data: tests/data/approval.sql): NSM 10001 > ZM 10002 > RM 10003 > BMs 10004, 10005.
from conftest import call, rows, signed_in, sql

NSM, ZM, RM = (10001, 10001), (10002, 10002), (10003, 10003)


def column(answer, name):
    return [r[name] for r in rows(answer)]


# ---- One test a job ----

def test_rm_reads_a_bm_plan_split_into_joined_and_not_joined_details():
    answer = call("Employee_TourPlan_Detail_Get_For_Approval_Rejection_By_ParentEmployeeId_N_TourPlanId_v2_RM",
                  signed_in(*RM, TourPlanId="10001", BMEmployeeId="10004"))
    assert [(r["BusinessPartnerId"], r["BusinessName"], r["TPDEIsApproved"]) for r in rows(answer)] == [
        ("10001", "Shah Medical", "1"), ("10002", "Dave Pharma", "0")]


def test_rm_reads_a_plan_with_the_owners_approval_of_each_detail():
    answer = call("Employee_TourPlan_Detail_Get_For_Approval_Rejection_By_ParentEmployeeId_N_TourPlanId_v2_RM_GET",
                  signed_in(*RM, TourPlanId="10001"))
    assert [(r["Code"], r["PreferredDay"], r["CustomerTypeName"], r["TPDEIsApproved"]) for r in rows(answer)] == [
        ("ABP10001", "Monday", "Chemist", "0"), ("ABP10002", "Tuesday", "Chemist", "0")]


def test_rm_lists_a_bms_plans_of_a_month():
    answer = call("Employee_TourPlan_Monthly_Approval_Rejection_By_ParentEmployeeId_v2",
                  signed_in(*RM, BMEmployeeId="10004", TourPlanMonth="3", TourPlanYear="2031"))
    plan = [r for r in rows(answer) if r["TourPlanId"] == "10001"][0]
    assert plan["TourPlanDate"] == "10/03/2031"
    assert (plan["TourPlanName"], plan["BusinessPartnerCount"], plan["BeatName"]) == ("Monday visits", "2", "West beat")


def test_rm_approves_a_plan_and_each_of_its_details():
    answer = call("Employee_TourPlan_Monthly_Approval_Rejection_Commit_By_ParentEmployeeId_v2",
                  signed_in(*RM, TourPlanId="10002", IsApproved="1", Reason="Fine", TourPlanDetailId="",
                            BMEmployeeId="10004", TourPlanType="0"))
    assert answer == [{"Status": "success", "StatusMsg": "Tourplan successfully submitted"}]
    assert sql("SELECT IsApproved, Remark FROM TourPlanEmployee WHERE TourPlanId = 10002 AND EmployeeId = 10004") == [["1", "Fine"]]
    assert sql("SELECT IsApproved FROM TourPlanDetailEmployee WHERE TourPlanId = 10002 AND EmployeeId = 10004") == [["1"]]


def test_rm_joins_the_partners_of_a_bm_plan():
    answer = call("TourPlan_Save_By_RM_v2", signed_in(*RM, TourPlanId="10003", PlanDetails=[
        {"BusinessPartnerId": "10001", "IsApproved": "1"}, {"BusinessPartnerId": "10002", "IsApproved": "0"}]))
    assert answer[0]["Status"] == "success"
    assert sql("SELECT TourPlanDetailId, IsApproved FROM TourPlanDetailEmployee WHERE TourPlanId = 10003 AND EmployeeId = 10003 "
               "ORDER BY TourPlanDetailId") == [["10004", "1"], ["10005", "0"]]
    assert sql("SELECT COUNT(*) FROM TourPlanEmployee WHERE TourPlanId = 10003 AND EmployeeId = 10003") == [["1"]]
    assert sql("SELECT COUNT(*) FROM NotificationDetails WHERE SenderEmployeeId = 10003 AND ReceiverEmployeeId = 10002") != [["0"]]


def test_rm_reads_the_details_of_a_plan_he_joins():
    answer = call("Employee_TourPlan_Detail_Get_For_Approval_Rejection_By_ParentEmployeeId_N_TourPlanId_v2_RM_NEW",
                  signed_in(*RM, TourPlanId="10001", BMEmployeeId="10004"))
    assert [(r["TourPlanDetailId"], r["TPDEIsApproved"], r["AreaName"]) for r in rows(answer)] == [("10001", "1", "Satellite")]


def test_zm_reads_an_rm_plan():
    answer = call("Employee_TourPlan_Detail_Get_For_Approval_Rejection_By_ParentEmployeeId_N_TourPlanId_v2_ZM_GET",
                  signed_in(*ZM, TourPlanId="10004", RMEmployeeId="10003"))
    assert [(r["TourPlanDetailId"], r["FirstName"], r["TPDEIsApproved"]) for r in rows(answer)] == [("10006", "Kiran", "1")]


def test_zm_lists_an_rms_plans_of_a_month():
    answer = call("Employee_TourPlan_Monthly_Approval_Rejection_By_ParentEmployeeId_v2_ZM",
                  signed_in(*ZM, BMEmployeeId="10003", TourPlanMonth="3", TourPlanYear="2031"))
    plan = [r for r in rows(answer) if r["TourPlanId"] == "10004"][0]
    assert (plan["TourPlanDate"], plan["TourPlanName"], plan["BusinessPartnerCount"]) == ("10/03/2031", "RM visits", "1")


def test_zm_searches_an_rms_plans_by_month():
    answer = call("TourPlan_Search_By_RM_From_BMId_N_TourDate_v2_ZM",
                  signed_in(*ZM, RMEmployeeId="10003", TourPlanMonth="3", TourPlanYear="2031"))
    assert {"TourPlanId": "10004", "TourPlanDate": "10/03/2031", "TourPlanName": "RM visits", "BusinessPartnerCount": "1"} in rows(answer)


def test_rm_rewrites_the_details_of_a_bm_plan():
    answer = call("TourPlan_Approval_Save_By_RM_v2", signed_in(
        *RM, TourPlanId="10901", TourPlanName="Thursday visits", TourPlanDate="13/03/2031", Remark="", CustomerTypeId="10001",
        BMEmployeeId="10005", PlanDetails=[{"BusinessPartnerId": "10001", "IsApproved": "1"}, {"BusinessPartnerId": "10003", "IsApproved": "0"}]))
    assert answer[0]["Status"] == "success"
    assert sql("SELECT d.BusinessPartnerId, de.EmployeeId, de.IsApproved FROM TourPlanDetail d JOIN TourPlanDetailEmployee de "
               "ON de.TourPlanDetailId = d.TourPlanDetailId WHERE d.TourPlanId = 10901 ORDER BY d.BusinessPartnerId") == [
        ["10001", "10005", "1"], ["10003", "10005", "0"]]


def test_rm_views_a_bm_plan():
    sql("UPDATE BusinessPartnerMaster SET FirmName = 'Shah''s Medical' WHERE BusinessPartnerId = 10001")
    answer = call("View_TourPlan_By_RM_v2", signed_in(*RM, TourPlanId="10001", BMEmployeeId="10004"))
    sql("UPDATE BusinessPartnerMaster SET FirmName = 'Shah Medical' WHERE BusinessPartnerId = 10001")
    assert column(answer, "BusinessPartnerId") == ["10001", "10002"]
    assert rows(answer)[0]["BusinessName"] == "Shah's Medical"


def test_nsm_lists_the_bms_under_him():
    answer = call("Employee_List_Get_By_ParentEmployeeId_4_NSM", signed_in(*NSM, EntityType="BM"))
    assert column(answer, "EmployeeId") == ["10004", "10005"]
    assert rows(answer)[1]["EmployeeDetail"] == "Anu Bose (BM - Surat)"


def test_rm_and_zm_plan_together_and_a_second_plan_that_day_is_refused():
    sql("DELETE t, te FROM TourPlan t LEFT JOIN TourPlanEmployee te ON te.TourPlanId = t.TourPlanId "
        "WHERE t.EmployeeId = 10003 AND t.TourPlanDate IN ('2031-03-17', '2031-03-18')")
    request = signed_in(*RM, TourPlanId="0", TourPlanName="Joint visits", TourPlanDate="17/03/2031", TourPlanType="0",
                        TerritoryMarketDetailId="0", OtherFieldWorkId="0", BMEmployeeIds="10004", PlanDetails=[
                            {"BusinessPartnerId": "10001", "IsApproved": "1", "CustomerTypeId": "10001", "TourPlanDetailId": "10001", "BMEmployeeId": "10004"}])
    assert call("TourPlan_Save_By_RMZM", request)[0]["Status"] == "success"
    assert sql("SELECT t.TourPlanName, d.BusinessPartnerId, d.ReferenceTourPlanDetailId, de.IsApproved FROM TourPlan t "
               "JOIN TourPlanEmployee te ON te.TourPlanId = t.TourPlanId JOIN TourPlanDetail d ON d.TourPlanId = t.TourPlanId "
               "JOIN TourPlanDetailEmployee de ON de.TourPlanDetailId = d.TourPlanDetailId AND de.EmployeeId = 10003 "
               "WHERE te.EmployeeId = 10003 AND t.TourPlanDate = '2031-03-17'") == [["Joint visits", "10001", "10001", "1"]]
    assert call("TourPlan_Save_By_RMZM", request) == [{"Status": "error", "StatusMsg": "TourPlan detail already exists"}]
    # a plan without partners is saved too
    del request["PlanDetails"]
    request["TourPlanDate"] = "18/03/2031"
    assert call("TourPlan_Save_By_RMZM", request)[0]["Status"] == "success"


def test_nsm_lists_everyone_under_him():
    answer = call("TourPlan_Search_Employee_HeadQuater_Wise_4_NSM", signed_in(*NSM))
    assert sorted(column(answer, "EmployeeId")) == ["10002", "10003", "10004", "10005"]


def test_rm_lists_the_areas_of_chosen_bms():
    answer = call("get_Distinct_BusinessPartner_Area_EmployeeWise_By_Parent", signed_in(*RM, BMEmployeeId="10004, 10005"))
    assert column(answer, "AreaName") == ["Bodakdev", "Satellite"]


def test_rm_gets_routes_from_a_place_without_a_fare_yet():
    answer = call("Offline_Territory_Marketwise_Get_Filter_By_Parent", signed_in(*RM, TerritoryBreakUpId="10001"))
    ids = column(answer, "TerritoryBreakupId")
    assert "10001|10002" in ids and "10001|10003" not in ids
    assert "Naroda\u2194Odhav" in column(answer, "TerritoryBreakupName")


def test_rm_searches_partners_of_bms_by_day_with_their_saved_plan():
    answer = call("TourPlan_Search_BusinessPartner_4_RMZM", signed_in(
        *RM, CustomerTypeId="10001", DayOfWeek="Monday", TourPlanType="0", TerritoryMarketDetailId="0",
        BMEmployeeIds="10004,10005", TourPlanDate="10/03/2031"))
    assert sorted(r["BusinessPartnerId"] for r in rows(answer)) == [10001, 10003]
    saved = answer[0]["BusinessParterSavedList"]
    assert {(r["TourPlanDetailId"], r["BusinessName"], r["EmployeeId"]) for r in saved} == {
        (10001, "Shah Medical", "10004"), (10002, "Dave Pharma", "10004")}


def test_rm_lists_the_bms_under_him():
    answer = call("TourPlan_Search_Employee_HeadQuater_Wise", signed_in(*RM))
    assert column(answer, "EmployeeId") == ["10004", "10005"]


def test_rm_lists_the_areas_of_his_team():
    answer = call("offline_BusinessPartnerAreaName_Get_By_ParentHeadQuater", signed_in(*RM))
    assert column(answer, "AreaName") == ["Bodakdev", "Satellite"]


# ---- Rules and error paths ----

def search(**fields):
    base = dict(CustomerTypeId="0", DayOfWeek="", TourPlanType="0", TerritoryMarketDetailId="0", BMEmployeeIds="10004", TourPlanDate="")
    base.update(fields)
    return call("TourPlan_Search_BusinessPartner_4_RMZM", signed_in(*RM, **base))


def test_search_of_stockists_lists_the_bms_stockists():
    answer = search(CustomerTypeId="2")
    assert [(r["BusinessPartnerId"], r["BusinessName"], r["CustomerTypeId"]) for r in rows(answer)] == [(10001, "AST10001", "2")]


def test_search_by_beat_lists_only_approved_partners():
    assert [r["BusinessPartnerId"] for r in rows(search(TourPlanType="2", TerritoryMarketDetailId="10001"))] == [10001]


def test_search_by_beat_needs_a_beat():
    assert search(TourPlanType="2") == [{"Status": "error", "StatusMsg": "Invalid Patch/Beat. Please select appropriate Patch/Beat"}]


def test_search_by_area():
    answer = search(TourPlanType="3", BMEmployeeIds="10004,10005", AreaName="Satellite")
    assert sorted(r["BusinessPartnerId"] for r in rows(answer)) == [10001, 10003]


def test_rejection_of_an_other_work_plan_leaves_its_details():
    answer = call("Employee_TourPlan_Monthly_Approval_Rejection_Commit_By_ParentEmployeeId_v2",
                  signed_in(*RM, TourPlanId="10001", IsApproved="2", Reason="Wrong day", TourPlanDetailId="",
                            BMEmployeeId="10004", TourPlanType="1"))
    assert answer[0]["Status"] == "success"
    assert sql("SELECT IsApproved FROM TourPlanEmployee WHERE TourPlanId = 10001 AND EmployeeId = 10004") == [["2"]]
    assert sql("SELECT IsApproved FROM TourPlanDetailEmployee WHERE TourPlanId = 10001 AND EmployeeId = 10004") == [["0"], ["0"]]


def test_plan_without_details_for_the_rm_is_reported():
    answer = call("Employee_TourPlan_Detail_Get_For_Approval_Rejection_By_ParentEmployeeId_N_TourPlanId_v2_RM",
                  signed_in(*RM, TourPlanId="10901", BMEmployeeId="10005"))
    assert answer == [{"Status": "error", "StatusMsg": "No Records Found."}]


def test_month_without_plans_is_reported():
    answer = call("Employee_TourPlan_Monthly_Approval_Rejection_By_ParentEmployeeId_v2_ZM",
                  signed_in(*ZM, BMEmployeeId="10003", TourPlanMonth="1", TourPlanYear="2031"))
    assert answer == [{"Status": "error", "StatusMsg": "No Records Found."}]


def test_missing_fields_are_reported():
    assert call("View_TourPlan_By_RM_v2", signed_in(*RM, TourPlanId="10001")) == [
        {"Status": "error", "StatusMsg": "BMEmployeeId Missing"}]
    assert call("TourPlan_Search_By_RM_From_BMId_N_TourDate_v2_ZM", signed_in(*ZM, TourPlanMonth="3", TourPlanYear="2031")) == [
        {"Status": "error", "StatusMsg": "RMEmployeeId Missing"}]
    assert call("Employee_List_Get_By_ParentEmployeeId_4_NSM", signed_in(*NSM)) == [
        {"Status": "error", "StatusMsg": "EntityType Missing"}]


def test_wrong_session_is_refused():
    request = signed_in(*RM, TourPlanId="10001", BMEmployeeId="10004")
    request["SessionID"] = "stale"
    assert call("View_TourPlan_By_RM_v2", request) == [
        {"Status": "error", "StatusMsg": "Invalid SessionId or SessionId is not valid."}]
