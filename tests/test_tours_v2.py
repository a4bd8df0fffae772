# Tour plans v2: saving, editing and deleting plans, the parent's views of them, visits and additions from a field
# visit. Data: tests/data/tours_v2.sql (NSM 9001 > ZM 9002 > RM 9003 > BM 9004, BM 9005; plans 9001-9003 of January 2030).
from conftest import call, signed_in, sql

BM, BM2, RM, ZM = 9004, 9005, 9003, 9002


def clear_plans(date):
    """Removes the plans of the data's employees on that date (yyyy-mm-dd) that an earlier run saved."""
    plans = "SELECT TourPlanId FROM TourPlan WHERE TourPlanDate = '%s' AND EmployeeId BETWEEN 9000 AND 9999 AND TourPlanId NOT BETWEEN 9000 AND 9999" % date
    for table in ("TourPlanDetailEmployee", "TourPlanDetail", "TourPlanEmployee", "TourPlan"):
        sql("DELETE FROM %s WHERE TourPlanId IN (SELECT TourPlanId FROM (%s) p)" % (table, plans))


def save_plan(employee, date, partners, **fields):
    request = dict(TourPlanId="0", TourPlanName="Plan " + date, TourPlanDate=date, TourPlanType="0",
                   TerritoryMarketDetailId="", OtherFieldWorkId="0",
                   PlanDetails=[{"BusinessPartnerId": str(p), "IsApproved": "0", "CustomerTypeId": "1"} for p in partners])
    request.update(fields)
    return call("TourPlan_Save_v2", signed_in(employee, employee, **request))


def plan_of(employee, date):
    return sql("SELECT t.TourPlanId FROM TourPlan t JOIN TourPlanEmployee te ON te.TourPlanId = t.TourPlanId "
               "WHERE te.EmployeeId = %d AND t.TourPlanDate = '%s'" % (employee, date))[0][0]


# ---- one test a job ----

def test_check_a_date_is_free_for_a_plan():
    request = signed_in(BM, BM, TourPlanId="0", TourPlanName="x", TourPlanDate="20/01/2030")
    assert call("TourPlan_CheckDuplicate_By_Date_v2", request) == [{"Status": "success", "StatusMsg": "success"}]


def test_save_a_plan_with_its_partners():
    clear_plans("2030-02-03")
    answer = save_plan(BM, "03/02/2030", [9001, 9003])
    assert answer == [{"Status": "success", "StatusMsg": "Tour Plan successfully created. Kindly wait for approval"}]
    plan = plan_of(BM, "2030-02-03")
    assert sql("SELECT TourPlanName, PreferredDay, EmployeeId FROM TourPlan WHERE TourPlanId = %s" % plan) == [["Plan 03/02/2030", "Sunday", "9004"]]
    assert sql("SELECT d.BusinessPartnerId, x.EmployeeId, x.IsApproved FROM TourPlanDetail d JOIN TourPlanDetailEmployee x "
               "ON x.TourPlanDetailId = d.TourPlanDetailId WHERE d.TourPlanId = %s ORDER BY 1" % plan) == [["9001", "9004", "0"], ["9003", "9004", "0"]]
    assert sql("SELECT COUNT(*) FROM NotificationDetails WHERE SenderEmployeeId = 9004 AND ReceiverEmployeeId = 9003")[0][0] != "0"
    # saved again without its partners, it keeps none
    assert save_plan(BM, "03/02/2030", [], TourPlanId=plan)[0]["Status"] == "success"
    assert sql("SELECT COUNT(*) FROM TourPlanDetail WHERE TourPlanId = %s" % plan) == [["0"]]


def test_list_the_plans_of_a_month():
    answer = call("TourPlan_Get_List_By_EmployeeId_v2", signed_in(BM, BM, iMonth="1", iYear="2030"))
    plans = {p["TourPlanId"]: p for p in answer[0]["responseData"]}
    assert answer[0]["Status"] == "success"
    assert plans[9001]["TourPlanType"] == "Field Work" and plans[9001]["BusinessPartnerCount"] == 2
    assert plans[9002]["TourPlanType"] == "Other Work (Training)" and plans[9002]["TourPlanDate"] == "16/01/2030"


def test_read_a_plan_for_editing():
    answer = call("TourPlan_Get_List_By_TourPlanId_v2", signed_in(BM, BM, TourPlanId="9001"))[0]
    assert answer["Status"] == "success"
    assert answer["tourData"][0]["TourPlanName"] == "TP9001" and answer["tourData"][0]["TourPlanDate"] == "15/01/2030"
    assert [(d["BusinessPartnerId"], d["AreaName"]) for d in answer["tourdetailData"]] == [(9001, "Navrangpura"), (9002, "Navrangpura")]


def test_send_a_rejected_plan_again():
    sql("UPDATE TourPlanEmployee SET IsApproved = 2 WHERE TourPlanEmployeeId = 9001")
    answer = call("TourPlan_Save_Update_Pending_Status_From_Rejected", signed_in(BM, BM, TourPlanId="9001"))
    assert answer[0]["Status"] == "success"
    assert sql("SELECT IsApproved FROM TourPlanEmployee WHERE TourPlanEmployeeId = 9001") == [["0"]]


def test_delete_a_plan():
    clear_plans("2030-02-05")
    save_plan(BM, "05/02/2030", [9001])
    plan = plan_of(BM, "2030-02-05")
    answer = call("TourPlan_Delete_By_TourPlanId_v2", signed_in(BM, BM, TourPlanId=plan))
    assert answer == [{"Status": "success", "StatusMsg": "Tour Plan successfully deleted."}]
    assert sql("SELECT (SELECT COUNT(*) FROM TourPlan WHERE TourPlanId = {0}) + (SELECT COUNT(*) FROM TourPlanDetail WHERE TourPlanId = {0})"
               " + (SELECT COUNT(*) FROM TourPlanEmployee WHERE TourPlanId = {0})".format(plan)) == [["0"]]


def test_parent_reads_a_plan_for_approval():
    answer = call("Employee_TourPlan_Detail_Get_For_Approval_Rejection_By_ParentEmployeeId_N_TourPlanId_v2", signed_in(RM, RM, TourPlanId="9001"))
    rows = answer[0]["responseData"]
    assert [(r["BusinessPartnerId"], r["PreferredDay"], r["CustomerTypeName"]) for r in rows] == [("9001", "Monday", "Retailer"), ("9002", "Tuesday", "Retailer")]


def test_rm_leaves_his_own_plan_and_it_goes():
    clear_plans("2030-02-06")
    save_plan(RM, "06/02/2030", [9001])
    plan = plan_of(RM, "2030-02-06")
    assert call("TourPlan_Delete_By_RM_v2", signed_in(RM, RM, TourPlanId=plan))[0]["Status"] == "success"
    assert sql("SELECT COUNT(*) FROM TourPlan WHERE TourPlanId = %s" % plan) == [["0"]]


def test_search_partners_for_a_plan():
    answer = call("TourPlan_Search_BusinessPartner_v2", signed_in(BM, BM, CustomerTypeId="1", DayOfWeek="Monday", AreaName=""))
    assert [(p["BusinessPartnerId"], p["AreaName"]) for p in answer[0]["responseData"]] == [(9001, "Navrangpura"), (9003, "Gujarat")]
    stockists = call("TourPlan_Search_BusinessPartner_v2", signed_in(BM, BM, CustomerTypeId="2", DayOfWeek="", AreaName=""))[0]["responseData"]
    assert stockists == [{"BusinessPartnerId": 9001, "FirstName": "Tv2 Distributors", "LastName": "", "CustomerTypeId": "2", "BusinessName": "ST9001", "AreaName": "Ahmedabad"}]


def test_rm_lists_the_plans_he_joins_with_their_bm():
    answer = call("TourPlan_Search_By_RM_By_TourDate_4_Edit_v2", signed_in(RM, RM, TourPlanMonth="1", TourPlanYear="2030"))
    plan = [p for p in answer[0]["responseData"] if p["TourPlanId"] == "9001"][0]
    assert plan["EmployeeId"] == "9004" and plan["BPCount"] == "1" and plan["TourPlanType"] == "Field Work"


def test_rm_lists_the_plans_of_his_bm():
    answer = call("TourPlan_Search_By_RM_From_BMId_N_TourDate_v2", signed_in(RM, RM, BMEmployeeId="9004", TourPlanMonth="1", TourPlanYear="2030"))
    plans = {p["TourPlanId"]: p for p in answer[0]["responseData"]}
    assert plans["9001"] == {"TourPlanId": "9001", "TourPlanName": "TP9001", "TourPlanDate": "15/01/2030", "BusinessPartnerCount": "2"}


def test_rm_sees_which_partners_of_the_bm_he_joins():
    answer = call("RM_TourPlan_Update_v2", signed_in(RM, RM, TourPlanId="9001", BMEmployeeId="9004"))
    assert [(r["BusinessPartnerId"], r["TPDEIsApproved"]) for r in answer[0]["responseData"]] == [("9001", "1"), ("9002", "0")]


def test_read_the_plan_of_a_day():
    answer = call("TourPlan_Get_List_By_EmployeeId_N_TourPlanDate_v2", signed_in(BM, BM, TourPlanDate="15/01/2030"))[0]
    assert answer["Status"] == "success" and answer["IsClaim"] == 1 and answer["AllMeetingFinished"] == "0"
    assert [(d["BusinessPartnerId"], d["Mobile"]) for d in answer["tourdetailData"]] == [(9001, "9000000001"), (9002, "9000000002")]


def test_zm_edit_list_names_the_owner_of_each_plan():
    answer = call("TourPlan_Search_By_ZM_By_TourDate_4_Edit_v2", signed_in(RM, RM, TourPlanMonth="1", TourPlanYear="2030"))[0]
    plan = [p for p in answer["responseData"] if p["TourPlanId"] == "9001"][0]
    assert plan["EmployeeId"] == "Bhavin Rao" and answer["EmployeeDetails"] == answer["responseData"]


def test_visit_steps_are_logged_and_the_meeting_ends():
    def step(status, **fields):
        request = dict(TourPlanDetailId="9001", TourStatus=str(status), BMMeetingOptionId="", OtherRemark="", PEmployeeId="9005",
                       IsBatteryStatus="80", TrackMode="true", IsGPSEnable="true")
        request.update(fields)
        return call("VisitDetail_Save_4_APP_v2", signed_in(BM, BM, **request))
    assert step(1, Latitude="23.03", Longitude="72.56") == [{"Status": "success", "StatusMsg": "Visit Details successfully saved"}]
    assert step(2, Latitude="23.05", Longitude="72.58")[0]["Status"] == "success"
    assert float(sql("SELECT KMTravelled FROM VisitDetail WHERE TourPlanDetailId = 9001 AND VisitStatus = 2 ORDER BY VisitDetailId DESC LIMIT 1")[0][0]) > 2
    assert step(4, BMMeetingOptionId="1", OtherRemark="done")[0]["Status"] == "success"
    assert sql("SELECT IsMeetingFinished FROM TourPlanDetail WHERE TourPlanDetailId = 9001") == [["1"]]
    assert sql("SELECT COUNT(*), MIN(IsMeetingFinished) FROM VisitEmployeeDetail WHERE TourPlanDetailId = 9001 AND EmployeeId = 9005") == [["1", "1"]]


def test_deviation_adds_the_partner_to_a_plan_of_that_day():
    clear_plans("2030-02-07")
    assert call("TourPlan_Save_4_Deviation_v2", signed_in(BM, BM, TourPlanDate="07/02/2030", TourPlanDetailId="9002")) == [{"Status": "success", "StatusMsg": "success"}]
    plan = plan_of(BM, "2030-02-07")
    assert sql("SELECT TourPlanName FROM TourPlan WHERE TourPlanId = %s" % plan) == [["TPN07022030"]]
    call("TourPlan_Save_4_Deviation_v2", signed_in(BM, BM, TourPlanDate="07/02/2030", TourPlanDetailId="9001"))
    assert sql("SELECT d.BusinessPartnerId, x.IsApproved FROM TourPlanDetail d JOIN TourPlanDetailEmployee x ON x.TourPlanDetailId = d.TourPlanDetailId "
               "WHERE d.TourPlanId = %s ORDER BY 1" % plan) == [["9001", "1"], ["9002", "1"]]


def test_partner_added_during_a_field_visit():
    clear_plans("2030-02-09")
    save_plan(BM, "09/02/2030", [9001])
    plan = plan_of(BM, "2030-02-09")
    answer = call("TourPlan_Save_From_FieldVisit_v2", signed_in(BM, BM, TourPlanId=plan, TourPlanName="x", TourPlanDate="09/02/2030",
                                                                 PlanDetails=[{"BusinessPartnerId": "9003"}]))
    assert answer == [{"Status": "success", "StatusMsg": "Tour Plan successfully created"}]
    assert sql("SELECT x.IsApproved FROM TourPlanDetail d JOIN TourPlanDetailEmployee x ON x.TourPlanDetailId = d.TourPlanDetailId "
               "WHERE d.TourPlanId = %s AND d.BusinessPartnerId = 9003 AND x.EmployeeId = 9004" % plan) == [["1"]]


def test_existing_partner_added_during_a_field_visit_is_joined_by_the_rm_too():
    answer = call("TourPlan_Save_Existing_BusinessPartner_List_From_FieldVisit_v2",
                  signed_in(BM, BM, TourPlanId="9003", PlanDetails=[{"BusinessPartnerId": "9002", "IsApproved": "1", "CustomerTypeId": "1"}]))
    assert answer == [{"Status": "success", "StatusMsg": "Tour Plan successfully created"}]
    joined = sql("SELECT DISTINCT x.EmployeeId FROM TourPlanDetail d JOIN TourPlanDetailEmployee x ON x.TourPlanDetailId = d.TourPlanDetailId "
                 "WHERE d.TourPlanId = 9003 AND d.BusinessPartnerId = 9002 ORDER BY 1")
    assert joined == [["9003"], ["9004"]]


def test_rm_joins_a_visit_by_scanning_a_qr_code():
    sql("UPDATE EmployeeQRCode SET IsScanned = 0 WHERE QRCodeId = '9003-qr-open'")
    sql("DELETE FROM VisitEmployeeDetail WHERE TourPlanDetailId = 9002 AND EmployeeId = 9003")
    answer = call("Visit_Tour_Save_Join_FieldWork", signed_in(RM, RM, TourPlanDetailId="9002", PEmployeeId="9003-qr-open"))
    assert answer == [{"Status": "success", "BusinessPartnerName": "Bharat Shah", "RegionManagerName": "Rita Rao", "StatusMsg": "success"}]
    assert sql("SELECT IsScanned FROM EmployeeQRCode WHERE QRCodeId = '9003-qr-open'") == [["1"]]
    assert sql("SELECT COUNT(*) FROM VisitEmployeeDetail WHERE TourPlanDetailId = 9002 AND EmployeeId = 9003") == [["1"]]
    sql("UPDATE TourPlanDetail SET IsMeetingFinished = 1 WHERE TourPlanDetailId = 9002")
    answer = call("Visit_Tour_Save_Join_FieldWork", signed_in(RM, RM, TourPlanDetailId="9002", PEmployeeId="9003"))
    sql("UPDATE TourPlanDetail SET IsMeetingFinished = 0 WHERE TourPlanDetailId = 9002")
    assert answer == [{"Status": "success", "StatusMsg": "success"}]


# ---- rules and error paths ----

def test_a_second_plan_on_a_date_is_refused():
    assert call("TourPlan_CheckDuplicate_By_Date_v2", signed_in(BM, BM, TourPlanId="0", TourPlanName="x", TourPlanDate="15/01/2030")) == [
        {"Status": "error", "StatusMsg": "failure"}]
    assert save_plan(BM, "15/01/2030", [9001]) == [{"Status": "error", "StatusMsg": "TourPlan detail already exists"}]


def test_plan_of_other_field_work_keeps_no_partners():
    clear_plans("2030-02-04")
    assert save_plan(BM, "04/02/2030", [9001], TourPlanType="1", OtherFieldWorkId="9001")[0]["Status"] == "success"
    assert sql("SELECT COUNT(*) FROM TourPlanDetail WHERE TourPlanId = %s" % plan_of(BM, "2030-02-04")) == [["0"]]


def test_a_day_of_other_field_work_answers_its_name():
    assert call("TourPlan_Get_List_By_EmployeeId_N_TourPlanDate_v2", signed_in(BM, BM, TourPlanDate="16/01/2030")) == [
        {"Status": "error", "StatusMsg": "Training"}]


def test_reads_without_plans_answer_no_records():
    assert call("TourPlan_Get_List_By_EmployeeId_v2", signed_in(BM, BM, iMonth="5", iYear="2031"))[0]["StatusMsg"] == "No Records Found."
    assert call("TourPlan_Get_List_By_TourPlanId_v2", signed_in(BM2, BM2, TourPlanId="9001"))[0]["StatusMsg"] == "No Records Found."


def test_only_the_parent_reads_a_plan_of_his_bm():
    assert call("Employee_TourPlan_Detail_Get_For_Approval_Rejection_By_ParentEmployeeId_N_TourPlanId_v2",
                signed_in(ZM, ZM, TourPlanId="9001"))[0]["StatusMsg"] == "No Records Found."
    assert call("TourPlan_Search_By_RM_From_BMId_N_TourDate_v2",
                signed_in(ZM, ZM, BMEmployeeId="9004", TourPlanMonth="1", TourPlanYear="2030"))[0]["StatusMsg"] == "No Records Found."


def test_missing_fields_are_reported():
    assert call("TourPlan_Save_v2", signed_in(BM, BM, TourPlanId="0", TourPlanName="x", TourPlanDate="01/03/2030"))[0]["StatusMsg"] == "TourPlanType Missing"
    assert call("VisitDetail_Save_4_APP_v2", signed_in(BM, BM, TourPlanDetailId="9001"))[0]["StatusMsg"] == "TourStatus Missing"
    assert call("TourPlan_Save_4_Deviation_v2", signed_in(BM, BM, TourPlanDate="07/02/2030"))[0]["StatusMsg"] == "TourPlanDetailId Missing"
    assert call("TourPlan_Delete_By_RM_v2", signed_in(RM, RM))[0]["StatusMsg"] == "TourPlanId Missing"


def test_field_visit_needs_a_plan():
    answer = call("TourPlan_Save_From_FieldVisit_v2", signed_in(BM, BM, TourPlanId="0", TourPlanName="x", TourPlanDate="09/02/2030",
                                                                 PlanDetails=[{"BusinessPartnerId": "9003"}]))
    assert answer == [{"Status": "error", "StatusMsg": "Invalid TourPlanId or TourPlanId is 0."}]


def test_a_used_qr_code_or_an_employee_without_a_plan_cannot_join():
    answer = call("Visit_Tour_Save_Join_FieldWork", signed_in(RM, RM, TourPlanDetailId="9002", PEmployeeId="9003-qr-used"))
    assert answer[0]["StatusMsg"].startswith("QR Code scanned does not matched")
    answer = call("Visit_Tour_Save_Join_FieldWork", signed_in(RM, RM, TourPlanDetailId="9002", PEmployeeId="9005"))
    assert answer == [{"Status": "error", "StatusMsg": "No Tour Plan Exists for selected Scan."}]


def test_a_wrong_session_is_refused():
    request = signed_in(BM, BM, TourPlanId="9001")
    request["SessionID"] = "not-the-session"
    assert call("TourPlan_Delete_By_TourPlanId_v2", request) == [{"Status": "error", "StatusMsg": "Invalid SessionId or SessionId is not valid."}]
    assert sql("SELECT COUNT(*) FROM TourPlan WHERE TourPlanId = 9001") == [["1"]]
