# Tour plans (first version) and field visits, over HTTP; data in tests/data/tours.sql (RM 8003 over BMs 8004, 8005).
from conftest import call, ok, signed_in, sql

BM, BM2, RM = (8004, 8004), (8005, 8005), (8003, 8003)


def bm(**fields):
    return signed_in(*BM, **fields)


def rm(**fields):
    return signed_in(*RM, **fields)


def plan(plan_id, employee_id, date, *partners):
    """A plan made here (ids 8090-8099) with its partners as details (ids = plan id * 10 + n)."""
    sql("DELETE FROM TourPlanDetail WHERE TourPlanId = %d; DELETE FROM TourPlan WHERE TourPlanId = %d;" % (plan_id, plan_id))
    sql("INSERT INTO TourPlan (TourPlanId, EmployeeId, TourPlanDate, TourPlanName) VALUES (%d, %d, '%s', 'Plan %d')"
        % (plan_id, employee_id, date, plan_id))
    for n, partner in enumerate(partners):
        sql("INSERT INTO TourPlanDetail (TourPlanDetailId, TourPlanId, BusinessPartnerId) VALUES (%d, %d, %d)"
            % (plan_id * 10 + n, plan_id, partner))


def drop_plans(employee_id, date):
    sql("DELETE d FROM TourPlanDetail d JOIN TourPlan t ON t.TourPlanId = d.TourPlanId WHERE t.EmployeeId = %d AND t.TourPlanDate = '%s';"
        "DELETE FROM TourPlan WHERE EmployeeId = %d AND TourPlanDate = '%s'" % (employee_id, date, employee_id, date))


def details(employee_id, date):
    return sql("SELECT d.BusinessPartnerId, d.IsApproved FROM TourPlanDetail d JOIN TourPlan t ON t.TourPlanId = d.TourPlanId "
               "WHERE t.EmployeeId = %d AND t.TourPlanDate = '%s' ORDER BY d.BusinessPartnerId" % (employee_id, date))


# ---------- one test a job ----------

def test_save_a_plan_and_find_it_in_the_month():
    drop_plans(8004, "2031-04-01")
    request = bm(TourPlanId="0", TourPlanName="TPN01042031", TourPlanDate="01/04/2031", Remark="April", CustomerTypeId="8001",
                 StateId="1", CityId="1", CityAreaId="1", PlanDetails=[{"BusinessPartnerId": "8001"}, {"BusinessPartnerId": "8002"}])
    assert ok(call("TourPlan_Save", request))["StatusMsg"] == "Tour Plan successfully created. Kindly wait for approval"
    assert details(8004, "2031-04-01") == [["8001", "0"], ["8002", "0"]]
    listed = ok(call("TourPlan_Get_List_By_EmployeeId", bm(iMonth="4", iYear="2031")))["responseData"]
    assert [(p["TourPlanName"], p["TourPlanDate"], p["PreferredDay"], p["BusinessPartnerCount"]) for p in listed] == [
        ("TPN01042031", "01/04/2031", "Tuesday", 2)]
    assert call("TourPlan_Save", request) == [{"Status": "error", "StatusMsg": "TourPlan detail already exists"}]


def test_duplicate_check_by_date():
    request = bm(TourPlanId="0", TourPlanName="x", TourPlanDate="10/03/2031")
    assert call("TourPlan_CheckDuplicate_By_Date", request) == [{"Status": "error", "StatusMsg": "failure"}]
    request.update(TourPlanId="8001")
    assert ok(call("TourPlan_CheckDuplicate_By_Date", request))["StatusMsg"] == "success"


def test_read_a_plan_with_its_partners():
    answer = ok(call("TourPlan_Get_List_By_TourPlanId", bm(TourPlanId="8001")))
    assert answer["tourData"][0]["TourPlanName"] == "TPN10032031"
    assert answer["tourData"][0]["TourPlanDate"] == "10/03/2031"
    assert [d["BusinessName"] for d in answer["tourdetailData"]] == ["Alpha Pharma", "Beta Medicals"]


def test_read_the_plan_of_a_day_with_where_each_visit_stands():
    answer = ok(call("TourPlan_Get_List_By_EmployeeId_N_TourPlanDate", bm(TourPlanDate="10/03/2031")))
    assert answer["tourData"][0]["TourPlanId"] == 8001
    assert [(d["BusinessPartnerId"], d["VisitStatus"]) for d in answer["tourdetailData"]] == [(8001, 4), (8002, 0)]
    assert call("TourPlan_Get_List_By_EmployeeId_N_TourPlanDate", bm(TourPlanDate="11/03/2031")) == [
        {"Status": "error", "StatusMsg": "No Records Found."}]


def test_delete_a_plan():
    plan(8090, 8004, "2031-05-02", 8001)
    assert ok(call("TourPlan_Delete_By_TourPlanId", bm(TourPlanId="8090")))["StatusMsg"] == "Tour Plan successfully deleted."
    assert sql("SELECT COUNT(*) FROM TourPlan WHERE TourPlanId = 8090 UNION ALL "
               "SELECT COUNT(*) FROM TourPlanDetail WHERE TourPlanId = 8090") == [["0"], ["0"]]


def test_deviation_makes_a_plan_for_the_day_then_adds_to_it():
    drop_plans(8004, "2031-03-13")
    ok(call("TourPlan_Save_4_Deviation", bm(TourPlanDate="13/03/2031", TourPlanDetailId="8003")))
    assert sql("SELECT TourPlanName, PreferredDay, Remarks FROM TourPlan WHERE EmployeeId = 8004 AND TourPlanDate = '2031-03-13'") == [
        ["TPN13032031", "Thursday", "Deviation Executed"]]
    ok(call("TourPlan_Save_4_Deviation", bm(TourPlanDate="13/03/2031", TourPlanDetailId="8002")))
    assert details(8004, "2031-03-13") == [["8002", "1"], ["8003", "1"]]


def test_search_partners_by_type_and_day_or_stockists():
    found = ok(call("TourPlan_Search_BusinessPartner", bm(CustomerTypeId="8001", DayOfWeek="Monday")))["responseData"]
    assert [(p["BusinessPartnerId"], p["Code"], p["BusinessName"]) for p in found] == [(8001, "BP8001", "Alpha Pharma")]
    stockists = ok(call("TourPlan_Search_BusinessPartner", bm(CustomerTypeId="2", DayOfWeek="")))["responseData"]
    assert stockists == [{"BusinessPartnerId": 8001, "FirstName": "Delta Distributors", "LastName": "", "CustomerTypeId": "2",
                          "BusinessName": "ST8001"}]


def test_advanced_search_by_area_and_beat():
    request = bm(CustomerTypeId="8001", DayOfWeek="", TourPlanType="3", TerritoryMarketDetailId="0", AreaName="Satellite,Nowhere")
    found = ok(call("TourPlan_Search_BusinessPartner_Advanced", request))["responseData"]
    assert [(p["BusinessPartnerId"], p["AreaName"]) for p in found] == [(8002, "Satellite")]
    request.update(TourPlanType="2")
    assert call("TourPlan_Search_BusinessPartner_Advanced", request) == [
        {"Status": "error", "StatusMsg": "Invalid Patch/Beat. Please select appropriate Patch/Beat"}]


def test_add_a_partner_to_a_plan_from_the_field():
    plan(8091, 8004, "2031-05-03")
    ok(call("TourPlan_Save_From_FieldVisit", bm(TourPlanId="8091", TourPlanName="x", TourPlanDate="03/05/2031",
                                                PlanDetails=[{"BusinessPartnerId": "8001"}])))
    assert details(8004, "2031-05-03") == [["8001", "1"]]
    assert call("TourPlan_Save_From_FieldVisit", bm(TourPlanId="0", TourPlanName="x", TourPlanDate="03/05/2031",
                                                    PlanDetails=[{"BusinessPartnerId": "8001"}])) == [
        {"Status": "error", "StatusMsg": "Invalid TourPlanId or TourPlanId is 0."}]


def test_add_existing_partners_to_a_plan_from_the_field_once_each():
    plan(8092, 8004, "2031-05-04", 8001)
    ok(call("TourPlan_Save_Existing_BusinessPartner_List_From_FieldVisit",
            bm(TourPlanId="8092", TourPlanName="x", TourPlanDate="04/05/2031",
               PlanDetails=[{"BusinessPartnerId": "8001"}, {"BusinessPartnerId": "8002"}])))
    assert details(8004, "2031-05-04") == [["8001", "1"], ["8002", "1"]]


def test_save_a_visit():
    visit_id = ok(call("Visit_Save", bm(VisitId="0", TourPlanId="8001", TravelMode="Bike", VehicleRegistrationNo="GJ01XY1234",
                                        VisitDate="10/03/2031", TravelledWithSenior="1")))["VisitId"]
    assert sql("SELECT VisitDate, TravelMode, TravelledWithSenior, EmployeeId, TourPlanId FROM Visit WHERE VisitId = " + visit_id) == [
        ["2031-03-10", "Bike", "0", "8004", "8001"]]


def test_save_the_meetings_of_a_visit():
    sql("DELETE l FROM VisitDetailLatLong l JOIN VisitPartnerDetail d ON d.VisitDetailId = l.VisitDetailId WHERE d.VisitId = 8001;"
        "DELETE FROM VisitPartnerDetail WHERE VisitId = 8001")
    meeting = dict(BMMeetingOptionsId="8001", OtherRemark="ok", TourPlanDetailId="8003", Latitude="23.03", Longitude="72.56",
                   KMTravelled="7", FromTime="10:00", ToTime="10:45")
    ok(call("VisitDetail_Save", signed_in(*BM2, VisitId="8001", VisitDetails=[meeting])))
    assert sql("SELECT d.BMMeetingOptionId, d.TourPlanDetailId, l.KMTravelled, l.FromTime, l.ToTime FROM VisitPartnerDetail d "
               "JOIN VisitDetailLatLong l ON l.VisitDetailId = d.VisitDetailId WHERE d.VisitId = 8001") == [
        ["8001", "8003", "7", "10:00", "10:45"]]


def test_list_the_visits_of_an_employee():
    visits = ok(call("Visit_Get_By_EmployeeId", signed_in(*BM2)))["VisitData"]
    assert [(v["VisitId"], v["VisitDate"], v["TravelMode"], v["TourPlanName"]) for v in visits] == [
        (8001, "09/03/2031", "Car", "TPN11032031")]
    assert call("Visit_Get_By_EmployeeId", signed_in(*RM)) == [{"Status": "error", "StatusMsg": "No Records Found."}]


def test_log_a_visit_from_the_app_and_measure_the_way_to_the_partner():
    plan(8093, 8004, "2031-05-05", 8002)
    sql("DELETE FROM VisitDetail WHERE TourPlanDetailId = 80930")
    step = dict(TourPlanDetailId="80930", BMMeetingOptionId="", OtherRemark="", ParentEmployeeId="")
    ok(call("VisitDetail_Save_4_APP", bm(TourStatus="1", Latitude="23.0225", Longitude="72.5714", **step)))
    ok(call("VisitDetail_Save_4_APP", bm(TourStatus="2", Latitude="23.0395", Longitude="72.5660", **step)))
    ok(call("VisitDetail_Save_4_APP", bm(TourStatus="4", **dict(step, BMMeetingOptionId="8001"))))
    logged = sql("SELECT VisitStatus, TourStartDateTime IS NOT NULL, TourReachedDestinationDateTime IS NOT NULL, "
                 "TourEndDateTime IS NOT NULL, ROUND(KMTravelled, 1), IFNULL(BMMeetingOptionId, '') FROM VisitDetail "
                 "WHERE TourPlanDetailId = 80930 ORDER BY VisitDetailId")
    assert logged == [["1", "1", "0", "0", "0.0", ""], ["2", "0", "1", "0", "2.0", ""], ["4", "0", "0", "1", "0.0", "8001"]]
    assert sql("SELECT IsMeetingFinished FROM TourPlanDetail WHERE TourPlanDetailId = 80930") == [["1"]]
    assert call("VisitDetail_Save_4_APP", bm(TourPlanDetailId="80930")) == [{"Status": "error", "StatusMsg": "TourStatus Missing"}]


def test_execution_of_a_plan_for_the_expense_claim():
    answer = ok(call("Employee_TourPlan_Execution_Detail_by_TourPlanId", bm(TourPlanId="8001")))
    first = answer["responseData"][0]
    assert (first["BusinessName"], first["OptionName"], first["KM"]) == ("Alpha Pharma", "Order taken", "1.950")
    assert first["aLatLng"] == "23.0225,72.5714" and first["bLatLng"] == "23.0395,72.566"
    assert "2031" in first["TourStartDateTime"] and "2031" in first["TourEndDateTime"]
    assert (answer["TotalDA"], answer["TotalOtherExpense"], answer["TotalApprovedAmount"]) == ("150", "100", 80)


def test_plans_of_the_month_for_the_expense_claim_with_their_state():
    plans = ok(call("Employee_TourPlan_Search_by_MonthYear_4_ExpenseClaim", signed_in(*BM2, TourPlanMonth="3", TourPlanYear="2031")))
    assert [(p["TourPlanId"], p["Status"]) for p in plans["responseData"]] == [("8002", "Claimed")]
    plans = ok(call("Employee_TourPlan_Search_by_MonthYear_4_ExpenseClaim", bm(TourPlanMonth="3", TourPlanYear="2031")))
    assert ("8001", "Upcoming") in [(p["TourPlanId"], p["Status"]) for p in plans["responseData"]]


def test_rm_edits_a_plan_of_a_bm():
    plan(8094, 8005, "2031-05-06", 8003)
    ok(call("TourPlan_Save_By_RM", rm(TourPlanId="8094", PlanDetails=[{"BusinessPartnerId": "8001"}, {"BusinessPartnerId": "8002"}])))
    assert sql("SELECT BusinessPartnerId, RMEmployeeId FROM TourPlanDetail WHERE TourPlanId = 8094 ORDER BY 1") == [
        ["8001", "8003"], ["8002", "8003"]]
    assert sql("SELECT RMEmployeeId FROM TourPlan WHERE TourPlanId = 8094") == [["8003"]]


def test_rm_deletes_a_plan():
    plan(8095, 8005, "2031-05-07", 8003)
    ok(call("TourPlan_Delete_By_RM", rm(TourPlanId="8095")))
    assert sql("SELECT COUNT(*) FROM TourPlan WHERE TourPlanId = 8095") == [["0"]]


def test_rm_lists_the_plans_of_the_team_for_the_month():
    plans = ok(call("TourPlan_Search_By_RM_By_TourDate_4_Edit", rm(TourPlanMonth="3", TourPlanYear="2031")))["responseData"]
    assert {"TourPlanId": "8002", "TourPlanName": "TPN11032031", "TourPlanDate": "11/03/2031", "BPCount": "1",
            "IsRMApproved": "0"} in plans
    assert "8001" in [p["TourPlanId"] for p in plans]
    assert call("TourPlan_Search_By_RM_By_TourDate_4_Edit", rm(TourPlanMonth="3")) == [
        {"Status": "error", "StatusMsg": "TourPlanYear Missing"}]


def test_rm_reads_a_plan_to_approve():
    rows = ok(call("Employee_TourPlan_Detail_Get_For_Approval_Rejection_By_ParentEmployeeId_N_TourPlanId", rm(TourPlanId="8001")))
    assert [(r["TourPlanDetailId"], r["Code"], r["PreferredDay"], r["CustomerTypeId"]) for r in rows["responseData"]] == [
        ("8001", "BP8001", "Monday", "8001"), ("8002", "BP8002", "Monday", "8001")]


def test_rm_approves_a_plan_and_rejects_one_partner():
    plan(8096, 8005, "2031-05-08", 8001, 8003)
    request = rm(TourPlanId="8096", IsApproved="1", Reason="fine", TourPlanDetailId="{80960=1,80961=2}")
    ok(call("Employee_TourPlan_Monthly_Approval_Rejection_Commit_By_ParentEmployeeId", request))
    assert sql("SELECT IsApproved, ApprovalRemark, ApprovalDateTime IS NOT NULL FROM TourPlan WHERE TourPlanId = 8096") == [["1", "fine", "1"]]
    assert sql("SELECT IsApproved FROM TourPlanDetail WHERE TourPlanId = 8096 ORDER BY TourPlanDetailId") == [["1"], ["2"]]
    del request["Reason"]
    assert call("Employee_TourPlan_Monthly_Approval_Rejection_Commit_By_ParentEmployeeId", request) == [
        {"Status": "error", "StatusMsg": "Reason Missing"}]


def test_rm_makes_a_plan_for_a_bm():
    drop_plans(8005, "2031-06-20")
    request = rm(TourPlanId="0", TourPlanName="TPN20062031", TourPlanDate="20/06/2031", Remark="by RM", CustomerTypeId="8001",
                 StateId="1", CityId="1", CityAreaId="", BMEmployeeId="8005", PlanDetails=[{"BusinessPartnerId": "8003"}])
    ok(call("TourPlan_Approval_Save_By_RM", request))
    assert details(8005, "2031-06-20") == [["8003", "0"]]
    assert call("TourPlan_Approval_Save_By_RM", request) == [{"Status": "error", "StatusMsg": "TourPlan detail already exists"}]


def test_rm_searches_the_partners_of_a_bm_by_area():
    request = rm(CustomerTypeId="8001", DayOfWeek="", BMEmployeeId="8004", AreaName="Navrangpura")
    found = ok(call("TourPlan_Search_By_RM_4_TourPlanApproval", request))["responseData"]
    assert [(p["BusinessPartnerId"], p["AreaName"], p["BestDaytoVisit"]) for p in found] == [(8001, "Navrangpura", "Monday")]
    request.update(AreaName="Nowhere")
    assert call("TourPlan_Search_By_RM_4_TourPlanApproval", request) == [{"Status": "error", "StatusMsg": "No Records Found."}]


def test_rm_lists_the_plans_of_one_bm_for_the_month():
    plans = ok(call("TourPlan_Search_By_RM_From_BMId_N_TourDate", rm(BMEmployeeId="8004", TourPlanMonth="3", TourPlanYear="2031")))
    assert {"TourPlanId": "8001", "TourPlanName": "TPN10032031", "TourPlanDate": "10/03/2031", "BPCount": "2"} in plans["responseData"]


# ---------- the signed-in check these operations rest on ----------

def test_a_wrong_session_is_refused():
    request = bm(TourPlanId="8001")
    request["SessionID"] = "stale"
    assert call("TourPlan_Get_List_By_TourPlanId", request) == [
        {"Status": "error", "StatusMsg": "Invalid SessionId or SessionId is not valid."}]


def test_an_employee_without_login_is_refused():
    assert call("TourPlan_Delete_By_RM", signed_in(8999, 8999, TourPlanId="8001")) == [
        {"Status": "error", "StatusMsg": "Invalid SessionId or EmployeeId."}]
