# Expenses and their approval: expense types, other expenses (receipts) of a plan, an employee's claim, the RM's
# approval of a BM's claim, and the monthly views of the first and second versions. Data: tests/data/expenses.sql
# (RM 12001 > BMs 12002, 12003; plans 12001-12005 of May 2032, v2 plans 12010-12011 of June 2032).
import base64
import os

from conftest import call, log_visit, signed_in, sql

RM, BM = 12001, 12002
WEB = os.path.join(os.path.dirname(__file__), "..", "web")


def rm(**fields):
    return signed_in(RM, RM, BMEmployeeId=str(BM), **fields)


def bm(**fields):
    return signed_in(BM, BM, **fields)


def other_expense(expense_id, plan, **fields):
    request = dict(TourPlanOtherExpenseId=str(expense_id), TourPlanId=str(plan), ExpenseTypeId="12001", ReceiptNo="R-new",
                   ExpenseAmount="75.5", Remark="Parking", ExpenseRecieptImageName="", TravelType="Local", TravelMode="Car")
    request.update(fields)
    return call("Employee_TourPlan_OtherExpense_Save", bm(**request))


# ---- one test a job ----

def test_list_the_active_expense_types():
    answer = call("Employee_ExpenseType_Get", bm())
    assert answer[0]["Status"] == "success"
    types = {t["ExpenseTypeId"]: t for t in answer[0]["responseData"]}
    assert types[12001] == {"ExpenseTypeId": 12001, "ExpenseTypeName": "Toll 12001", "Status": True}
    assert 12002 not in types  # inactive


def test_save_an_other_expense_with_its_receipt_image():
    sql("DELETE FROM TourPlanOtherExpense WHERE TourPlanId = 12002 AND TourPlanOtherExpenseId NOT BETWEEN 12000 AND 12999")
    image = os.path.join(WEB, "expense-type", "12002_12001_12002.jpg")
    if os.path.exists(image):
        os.remove(image)
    answer = other_expense(0, 12002, ExpenseRecieptImageName=base64.b64encode(b"receipt-12002").decode())
    assert answer == [{"Status": "success", "StatusMsg": "Expense Details Successfull Saved"}]
    assert sql("SELECT ExpenseTypeId, RecieptNo, ExpenseAmount, Remark, ExpenseRecieptImageName, TravelType, TravelMode "
               "FROM TourPlanOtherExpense WHERE TourPlanId = 12002 AND TourPlanOtherExpenseId NOT BETWEEN 12000 AND 12999") == [
        ["12001", "R-new", "75.50", "Parking", "12002_12001_12002.jpg", "Local", "Car"]]
    assert open(image, "rb").read() == b"receipt-12002"


def test_read_an_other_expense_by_its_id():
    answer = call("Employee_TourPlan_OtherExpense_Get_Id", bm(TourPlanOtherExpenseId="12001"))
    row = answer[0]["responseData"][0]
    assert (row["TourPlanId"], row["ExpenseTypeName"], row["RecieptNo"], row["ExpenseAmount"], row["CreatedDateTime"]) == (
        12001, "Toll 12001", "R12001", 100.0, "10/05/2032")
    assert row["ExpenseRecieptImageName"].endswith("/expense-type/12001_12001_12002.jpg")


def test_list_the_other_expenses_of_a_plan():
    answer = call("Employee_TourPlan_OtherExpense_Get_By_TourPlanId", bm(TourPlanId="12010"))
    assert [(r["TourPlanOtherExpenseId"], r["ExpenseAmount"], r["ApprovedAmount"]) for r in answer[0]["responseData"]] == [(12010, 50.0, 40.0)]


def test_delete_an_other_expense():
    sql("REPLACE INTO TourPlanOtherExpense (TourPlanOtherExpenseId, TourPlanId, ExpenseAmount) VALUES (12099, 12002, 10)")
    answer = call("Employee_TourPlan_OtherExpense_Delete", bm(TourPlanOtherExpenseId="12099"))
    assert answer == [{"Status": "success", "StatusMsg": "Expense Details Successfull Deleted"}]
    assert sql("SELECT COUNT(*) FROM TourPlanOtherExpense WHERE TourPlanOtherExpenseId = 12099") == [["0"]]


def test_claim_the_expenses_of_a_plan():
    sql("DELETE FROM TourPlanExpense WHERE TourPlanId = 12003")
    sql("DELETE FROM NotificationDetails WHERE SenderEmployeeId = %d AND EventName = 'has Claimed TourPlan Expense.'" % BM)
    answer = call("Employee_TourPlan_Claim_Expense", bm(TourPlanId="12003", DailyAllowance="200", Fare="90"))
    assert answer == [{"StatusMsg": "Tour Plan Expense successfully submitted.", "Status": "success"}]
    # the total is the daily allowance and the plan's other expenses (30)
    assert sql("SELECT EmployeeId, TotalExpense, IsClaimed, DailyAllowance, Fare, IsApproved FROM TourPlanExpense WHERE TourPlanId = 12003") == [
        ["12002", "230.00", "1", "200.00", "90.00", "0"]]
    assert sql("SELECT ReceiverEmployeeId FROM NotificationDetails WHERE SenderEmployeeId = %d AND EventName = 'has Claimed TourPlan Expense.'" % BM) == [["12001"]]


def test_rm_lists_the_claimed_plans_of_a_bm_month():
    answer = call("BM_Expense_Approval_Search_Tour_By_MonthYear", rm(TourPlanMonth="5", TourPlanYear="2032"))
    plans = {p["TourPlanId"]: p for p in answer[0]["responseData"]}
    assert plans["12001"] == {"TourPlanId": "12001", "Status": "Claimed", "TourPlanName": "EXP12001", "TourPlanDate": "10/05/2032", "BPCount": "2"}
    # not met yet, already approved
    assert not {"12002", "12005"} & set(plans)


def test_rm_reads_the_travel_of_a_claimed_plan():
    answer = call("BM_Expense_Approval_Detail_By_TourPlanId_N_RM", rm(TourPlanId="12001"))
    assert (answer[0]["Status"], answer[0]["TotalDA"], answer[0]["TotalOtherExpense"]) == ("success", "150", "100")
    first, second = answer[0]["responseData"]
    assert (first["BusinessName"], first["OptionName"], first["aLatLng"], first["bLatLng"], first["KM"]) == (
        "Hari Medicals", "Order booked", "23.0225,72.5714", "23.0395,72.566", "4.500")
    assert "TourStartDateTime" in first and "TourEndDateTime" in first
    assert second["BusinessName"] == "Isha Stores" and "KM" not in second


def test_rm_lists_the_other_expenses_of_a_claim():
    answer = call("BM_Expense_Approval_Get_OtherExpense_List", rm(TourPlanId="12001"))
    assert [(r["TourPlanOtherExpenseId"], r["RecieptNo"], r["ExpenseAmount"]) for r in answer[0]["responseData"]] == [(12001, "R12001", 100.0)]


def test_rm_approves_a_claim_and_its_other_expenses():
    sql("UPDATE TourPlanExpense SET IsApproved = 0, ApprovedAmount = NULL WHERE TourplanExpenseId = 12004")
    request = rm(TourPlanId="12004", Remark="Fine", DAAmount="140", IsApproved="1",
                 OtherExpenseDetail=[{"TourPlanOtherExpenseId": "12004", "ApprovedAmount": "25"}])
    assert call("BM_TourPlan_Approval_Commit_by_RM", request) == [{"StatusMsg": "success", "Status": "success"}]
    assert sql("SELECT IsApproved, ApprovedAmount, ApprovedBy, ApprovalRemark FROM TourPlanExpense WHERE TourplanExpenseId = 12004") == [
        ["1", "140.00", "12001", "Fine"]]
    assert sql("SELECT ApprovedAmount FROM TourPlanOtherExpense WHERE TourPlanOtherExpenseId = 12004") == [["25.00"]]
    # an approved claim leaves the RM's list of claims to approve
    answer = call("BM_Expense_Approval_Search_Tour_By_MonthYear", rm(TourPlanMonth="5", TourPlanYear="2032"))
    assert "12004" not in [p["TourPlanId"] for p in answer[0]["responseData"]]


def test_bm_scans_the_parent_for_joint_field_work():
    answer = call("BM_Scan_For_JointFieldWork", bm(ParentEmployeeId=str(RM), TourPlanDetailId="12010"))
    assert answer == [{"responseData": [{"EmployeeCode": "EXRM12001", "FirstName": "Esha", "DesignationName": "Region Manager", "ParentEmployeeCode": "ZM001"}],
                       "Status": "success"}]


def test_rm_lists_the_claimed_v2_plans_of_a_bm_month():
    answer = call("BM_Expense_Approval_Search_Tour_By_MonthYear_v2", rm(TourPlanMonth="6", TourPlanYear="2032"))
    assert answer == [{"responseData": [{"TourPlanId": "12010", "Status": "Claimed", "TourPlanName": "EXP12010", "TourPlanDate": "10/06/2032", "BPCount": "1"}],
                       "Status": "success"}]


def test_bm_reads_the_execution_of_a_v2_plan():
    km = log_visit(BM, 12010, ("23.1", "72.5"), ("23.2", "72.6"), ("23.3", "72.7"))
    answer = call("Employee_TourPlan_Execution_Detail_by_TourPlanId_v2", bm(TourPlanId="12010"))[0]
    assert (answer["Status"], answer["TotalDA"], answer["TotalOtherExpense"], answer["TotalApprovedAmount"]) == ("success", "120", "50", 40)
    assert (answer["IsGpsEnable"], answer["Fare"], answer["DistanceInKM"], answer["TourPlanId"]) == ("True", 80.0, float(km), "12010")
    detail = answer["responseData"][0]
    assert (detail["TourPlanName"], detail["aLatLng"], detail["bLatLng"], detail["WayPoints"], detail["KM"]) == (
        "EXP12010", "23.1,72.5", "23.3,72.7", [{"aLat": "23.2", "bLng": "72.6"}], km)
    assert float(km) > 15  # start to arrival


def test_bm_lists_a_month_of_v2_plans_for_claims():
    answer = call("Employee_TourPlan_Search_by_MonthYear_4_ExpenseClaim_v2", bm(TourPlanMonth="6", TourPlanYear="2032"))[0]
    assert (answer["TotalExpense"], answer["TotalFare"], answer["TotalDailyAllowance"], answer["TotalApprovedOtherExpense"]) == (
        "170.00", "80.00", "120.00", "40.00")
    assert [(p["TourPlanId"], p["BusinessPartnerCount"], p["MarketName"], p["OtherFieldWorkName"], p["ClaimStatus"]) for p in answer["responseData"]] == [
        ("12010", 1, "Market 12001", "", "Claimed"), ("12011", 0, "", "Review meeting", "UnClaimed")]


# ---- rules and error paths ----

def test_saving_an_other_expense_again_updates_it_and_keeps_its_image():
    sql("REPLACE INTO TourPlanOtherExpense (TourPlanOtherExpenseId, TourPlanId, ExpenseAmount, ExpenseRecieptImageName) VALUES (12098, 12002, 10, 'old.jpg')")
    assert other_expense(12098, 12002, ExpenseAmount="12")[0]["Status"] == "success"
    assert sql("SELECT ExpenseAmount, ExpenseRecieptImageName FROM TourPlanOtherExpense WHERE TourPlanOtherExpenseId = 12098") == [["12.00", "old.jpg"]]


def test_a_wrong_session_is_refused():
    request = bm(TourPlanId="12010")
    request["SessionID"] = "not-the-session"
    assert call("Employee_TourPlan_OtherExpense_Get_By_TourPlanId", request) == [
        {"Status": "error", "StatusMsg": "Invalid SessionId or SessionId is not valid."}]


def test_an_unknown_employee_is_refused():
    assert call("Employee_ExpenseType_Get", signed_in(12999, 12999)) == [{"Status": "error", "StatusMsg": "Invalid SessionId or EmployeeId."}]


def test_missing_fields_are_reported():
    cases = [("Employee_TourPlan_Claim_Expense", bm(TourPlanId="12003", DailyAllowance="1"), "Fare Missing"),
             ("Employee_TourPlan_OtherExpense_Save", bm(TourPlanOtherExpenseId="0", TourPlanId="12002"), "ExpenseTypeId Missing"),
             ("Employee_TourPlan_OtherExpense_Delete", bm(), "TourPlanOtherExpenseId"),
             ("Employee_TourPlan_OtherExpense_Get_Id", bm(), "TourPlanOtherExpenseId Missing"),
             ("BM_TourPlan_Approval_Commit_by_RM", rm(TourPlanId="12004", Remark="", DAAmount="1"), "IsApproved Missing"),
             ("BM_Scan_For_JointFieldWork", bm(ParentEmployeeId=str(RM)), "TourPlanDetailId Missing"),
             ("Employee_TourPlan_Execution_Detail_by_TourPlanId_v2", bm(), "TourPlanId Missing"),
             ("Employee_TourPlan_Search_by_MonthYear_4_ExpenseClaim_v2", bm(TourPlanMonth="6"), "TourPlanYear Missing"),
             ("BM_Expense_Approval_Search_Tour_By_MonthYear_v2", signed_in(RM, RM, TourPlanMonth="6", TourPlanYear="2032"), "BMEmployeeId Missing"),
             ("BM_Expense_Approval_Detail_By_TourPlanId_N_RM", rm(), "TourPlanId Missing")]
    for operation, request, message in cases:
        assert call(operation, request) == [{"Status": "error", "StatusMsg": message}], operation


def test_an_empty_id_is_refused():
    assert call("BM_Expense_Approval_Get_OtherExpense_List", rm(TourPlanId=" ")) == [{"Status": "error", "StatusMsg": "Invalid Tour Plan Id"}]
    assert call("Employee_TourPlan_OtherExpense_Get_Id", bm(TourPlanOtherExpenseId="")) == [
        {"Status": "error", "StatusMsg": "Invalid Tour Plan Other Expense Id"}]


def test_a_month_without_plans_has_no_records():
    for operation in ("BM_Expense_Approval_Search_Tour_By_MonthYear", "BM_Expense_Approval_Search_Tour_By_MonthYear_v2"):
        assert call(operation, rm(TourPlanMonth="1", TourPlanYear="2031")) == [{"Status": "error", "StatusMsg": "No Records Found."}], operation
    assert call("Employee_TourPlan_Search_by_MonthYear_4_ExpenseClaim_v2", bm(TourPlanMonth="1", TourPlanYear="2031")) == [
        {"Status": "error", "StatusMsg": "No Records Found."}]


def test_a_month_with_no_claim_to_approve_says_so():
    # July 2032 holds only plan 12006, whose meeting is not over
    answer = call("BM_Expense_Approval_Search_Tour_By_MonthYear", rm(TourPlanMonth="7", TourPlanYear="2032"))
    assert answer == [{"StatusMsg": "No Records Found", "Status": "error"}]


def test_a_scan_of_someone_not_the_parent_is_refused():
    assert call("BM_Scan_For_JointFieldWork", bm(ParentEmployeeId="12003", TourPlanDetailId="12010")) == [
        {"Status": "error", "StatusMsg": "Parent Employee is not valid."}]
