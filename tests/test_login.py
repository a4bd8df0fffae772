# Sign-in, passwords, employee profiles and the master lists of the sign-in screens (data: tests/data/login.sql).
import os

from conftest import call, partner_signed_in, session, signed_in, sql

MAIL_LOG = "/tmp/synolia-smtp.log"


def employee_login(code, password):
    return call("Validate_Employee_Login", {"EmpCode": code, "Password": password, "DeviceID": "device-1"})


def partner_login(code, password):
    return call("Validate_BusinessPartner_Login", {"BPCode": code, "Password": password, "DeviceID": "device-1"})


def responses(answer):
    assert answer[0]["Status"] == "success", answer
    return answer[0]["responseData"]


# One test a job.
def test_employee_signs_in_with_session_managers_hq_and_unseen_messages():
    row = employee_login("BM3003", "pass3003")[0]
    assert row["Status"] == "success" and row["SessionId"] == session(3003, 3003)
    assert (row["EmployeeName"], row["Designation"], row["HqName"], row["HeadQuaterId"]) == (
        "Bela Shah", "Business Manager", "Surat - SUR", 1)
    assert (row["RMEmployeeId"], row["RNName"], row["ZMEmployeeId"], row["ZMName"]) == ("3002", "Rohan Joshi", "3001", "Zara Desai")
    messages = [m["MessageId"] for m in row["PopMessageDetails"]]
    assert "3001" in messages and "3002" not in messages and "3003" not in messages


def test_first_time_check_tells_whether_a_password_must_be_made():
    assert call("ValidateLogin_Check_Employee_FirstTime_Login", {"EmpCode": "BM3008", "DeviceID": "d"}) == [
        {"Status": "success", "FirstTimeLogin": True}]
    assert call("ValidateLogin_Check_Employee_FirstTime_Login", {"EmpCode": "BM3003", "DeviceID": "d"})[0]["FirstTimeLogin"] is False


def test_create_first_password_then_sign_in_with_it():
    sql("UPDATE Login SET Password = NULL, IsFirstTimeLogin = 1 WHERE EmployeeId = 3005")
    assert call("Create_Password_For_FirstTime", {"EmpCode": "BM3005", "Password": "first3005"})[0]["Status"] == "success"
    assert sql("SELECT IsFirstTimeLogin FROM Login WHERE EmployeeId = 3005") == [["0"]]
    assert employee_login("BM3005", "first3005")[0]["SessionId"] == session(3005, 3005)


def test_change_password_then_sign_in_with_the_new_one():
    sql("UPDATE Login SET Password = 'JdAxDCZ9Fb6AXlBh+r4NTw==' WHERE EmployeeId = 3006")
    answer = call("Employee_Change_Password", signed_in(3006, 3006, EmpCode="BM3006", OldPassword="pass3006", NewPassword="newpass3006"))
    assert answer == [{"Status": "success", "StatusMsg": "Your Password has been successfully Changed"}]
    assert employee_login("BM3006", "newpass3006")[0]["Status"] == "success"
    assert employee_login("BM3006", "pass3006")[0]["StatusMsg"] == "Invalid Employee Code or Password."


def test_forgot_password_finds_the_employee_and_the_retailer():
    ok = "Your Password has been sent to you registered mobile no. Kindly reset your password."
    assert call("ForgotPassword_By_Employee_Send_Email", {"EmpCode": "BM3003", "DeviceID": "d"})[0]["StatusMsg"] == ok
    assert call("ForgotPassword_By_Retailer_Send_Email", {"Code": "BP3001"})[0]["StatusMsg"] == ok


def test_master_lists_hold_the_active_rows_only():
    categories = {r["CategoryId"]: r["CategoryName"] for r in responses(call("Master_Category", signed_in(3003, 3003)))}
    assert categories[3001] == "Cardiac 3001" and 3002 not in categories
    types = {r["CustomerTypeId"] for r in responses(call("Master_CustomerType", signed_in(3003, 3003)))}
    assert 3001 in types and 3002 not in types


def test_product_filter_lists_product_category_subcategory_and_brand_names():
    fields = [r["SearchField"] for r in responses(call("Product_Category_SubCategory_Brand_Filter", signed_in(3003, 3003)))]
    for name in ("Atorva 10 3001", "Cardiac 3001", "Statins 3001", "Corvita 3001"):
        assert name in fields
    assert "Retired 3002" not in fields


def test_partner_signs_in_with_session_and_verified_otp():
    row = partner_login("BP3001", "bp3001pass")[0]
    assert row["Status"] == "success" and row["SessionId"] == session(3001, 3001)
    assert (row["Code"], row["Name"], row["BusinessName"], row["OTPVerified"]) == ("BP3001", "Kiran Mehta", "Mehta Medicals", True)


def test_partner_first_time_check_and_password_creation():
    assert call("ValidateLogin_Check_BusinessPartner_FirstTime_Login", {"BPCode": "BP3004", "DeviceID": "d"})[0]["FirstTimeLogin"] is True
    sql("UPDATE BusinessPartnerMaster SET Password = NULL, IsFirstTimeLogin = 1 WHERE BusinessPartnerId = 3002")
    assert call("Create_BusinessPartner_Password_For_FirstTime", {"BPCode": "BP3002", "Password": "bp3002pass"})[0]["Status"] == "success"
    assert call("ValidateLogin_Check_BusinessPartner_FirstTime_Login", {"BPCode": "BP3002", "DeviceID": "d"})[0]["FirstTimeLogin"] is False
    assert partner_login("BP3002", "bp3002pass")[0]["SessionId"] == session(3002, 3002)


def test_partner_masters_state_city_and_customer_type():
    states = {r["StateId"]: r["StateName"] for r in responses(call("BP_Master_State", partner_signed_in(3001)))}
    assert states[3001] == "Rajasthan"
    assert responses(call("BP_Master_City_By_StateId", partner_signed_in(3001, StateId="3001"))) == [
        {"CityId": 3001, "CityName": "Jaipur", "Status": True}]
    assert 3001 in {r["CustomerTypeId"] for r in responses(call("BP_Master_CustomerType", partner_signed_in(3001)))}


def test_profile_and_team_of_an_employee():
    profile = responses(call("Employee_Profile_Get_By_Id", signed_in(3003, 3003)))[0]
    assert (profile["EmployeeCode"], profile["DesignationName"], profile["HqName"]) == ("BM3003", "Business Manager", "Surat")
    team = [r["EmployeeId"] for r in responses(call("Employee_List_Get_By_ParentEmployeeId", signed_in(3002, 3002)))]
    assert team == ["3003", "3005", "3006", "3007", "3008"]


def test_asset_policy_shows_employee_devices_and_agreement():
    answer = call("Employee_Asset_Policy", signed_in(3003, 3003))[0]
    employee, device = answer["responseData"]
    assert (employee["OfficialEmailId"], employee["DepartmentName"], employee["HQLocation"]) == ("bela@corp.example", "Sales", "Surat - SUR")
    assert (device["DeviceName"], device["IMEINo"]) == ("Phone", "350000000003001")
    assert answer["PolicyAgreement"] == "1"


def test_asset_policy_agreement_is_saved_and_mailed():
    sql("UPDATE Login SET AssetPolicyAgree = 0 WHERE EmployeeId = 3007")
    start = os.path.getsize(MAIL_LOG) if os.path.exists(MAIL_LOG) else 0
    assert call("Employee_Asset_Policy_Agreement_Commit", signed_in(3007, 3007)) == [{"Status": "success", "StatusMsg": "success"}]
    assert sql("SELECT AssetPolicyAgree FROM Login WHERE EmployeeId = 3007") == [["1"]]
    with open(MAIL_LOG) as log:
        log.seek(start)
        mail = log.read()
    assert "To: bm3007@example.com" in mail and "rm3002@example.com" in mail
    assert call("Employee_Asset_Policy", signed_in(3007, 3007))[0]["PolicyAgreement"] == "1"


# Rules and error paths.
def test_employee_sign_in_refusals():
    assert employee_login("BM3003", "wrong")[0]["StatusMsg"] == "Invalid Employee Code or Password."
    assert employee_login("BM3004", "pass3003")[0]["StatusMsg"] == "Employee Status is inactive. Kindly coordinate with Administrator."
    assert employee_login("NOPE3999", "x")[0]["StatusMsg"] == "Employee Code does not exists"
    assert call("Create_Password_For_FirstTime", {"EmpCode": "NOPE3999", "Password": "x"})[0]["StatusMsg"] == \
        "Invalid Employee Code or Employee Code does not exists"


def test_partner_sign_in_refusals():
    assert partner_login("BP3001", "wrong")[0]["StatusMsg"] == "Invalid Username or Password."
    assert partner_login("BP3003", "bp3001pass")[0]["StatusMsg"] == \
        "Business Partner Status is inactive. Kindly coordinate with Administrator."
    assert partner_login("BP3004", "x")[0]["StatusMsg"] == "Your Password does not exist. Kindly create your password in order to Login."
    assert call("Create_BusinessPartner_Password_For_FirstTime", {"BPCode": "BP3999", "Password": "x"})[0]["StatusMsg"] == \
        "Invalid Username or Username does not exists"


def test_sessions_are_checked_for_employees_and_partners():
    bad = signed_in(3003, 3003)
    bad["SessionID"] = session(3003, 3004)
    assert call("Employee_Profile_Get_By_Id", bad)[0]["StatusMsg"] == "Invalid SessionId or SessionId is not valid."
    assert call("Master_Category", signed_in(3999, 3999))[0]["StatusMsg"] == "Invalid SessionId or EmployeeId."
    assert call("BP_Master_State", partner_signed_in(3999))[0]["StatusMsg"] == "Invalid SessionId or BusinessPartnerId."
    other = partner_signed_in(3001)
    other["SessionID"] = session(3002, 3002)
    assert call("BP_Master_CustomerType", other)[0]["StatusMsg"] == "Invalid SessionId or SessionId is not valid."


def test_change_password_needs_the_old_one():
    answer = call("Employee_Change_Password", signed_in(3003, 3003, EmpCode="BM3003", OldPassword="wrong", NewPassword="x"))
    assert answer[0]["StatusMsg"] == "Old Password does not match."
    assert employee_login("BM3003", "pass3003")[0]["Status"] == "success"
