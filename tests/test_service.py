# The host and the signed-in check that every operation rests on.
from conftest import call, signed_in


def test_missing_field_is_reported_by_the_operation():
    assert call("Validate_Employee_Login", {"EmpCode": "BM001", "DeviceID": "device-1"}) == [
        {"Status": "error", "StatusMsg": "Password Missing"}]


def test_wrong_session_is_refused_after_the_database_answers():
    request = signed_in(4, 4, BusinessPartnerId="1")
    request["SessionID"] = "not-the-session"
    answer = call("Visit_Detail_Product_Wishlist_Get_By_BusinessPartnerId", request, service="visit")
    assert answer[0]["Status"] == "error"
    assert answer[0]["StatusMsg"] == "Invalid SessionId or SessionId is not valid."


def test_unknown_employee_is_refused():
    answer = call("Visit_Detail_Product_Wishlist_Get_By_BusinessPartnerId", signed_in(999, 999, BusinessPartnerId="1"), service="visit")
    assert answer[0]["Status"] == "error"
