# Standard fare charts, travel types, field work, feedback and the searches by parent (RM 14001 over BM 14002).
import os

from conftest import call, signed_in, sql

RM, BM, OUTSIDER = 14001, 14002, 14003


def fare_chart(**fields):
    chart = dict(StandardFareChartId="0", TerritoryBreakupId="14001|14002", TerritoryBreakupName="", ModeOfTravel="Bus",
                 DistanceInKM="12", Fare="40", IsActualFare="false", IsApproved="0", TravelTypeId="14001")
    chart.update(fields)
    return signed_in(BM, **chart)


def test_travel_types_are_the_active_ones():
    answer = call("TravelType_Get", signed_in(BM, TravelTypeId=""))
    assert [t["TravelTypeName"] for t in answer[0]["responseData"]] == ["Bus"]
    assert call("TravelType_Get", signed_in(BM, TravelTypeId="14002"))[0]["StatusMsg"] == "No Records Found."


def test_other_field_work_says_whether_a_remark_is_needed():
    answer = call("OtherFieldWork_Get", signed_in(BM, OtherFieldWorkId="14001"))
    assert answer[0]["responseData"] == [{"OtherFieldWorkId": "14001", "OtherFieldWorkName": "Office meeting", "Status": "Active", "NeedRemark": True}]


def test_feedback_is_saved_with_its_image():
    answer = call("FeedBack_Details_Save", signed_in(BM, Subject="Sync", Description="Orders sync slowly", FeedBackImage="/9j/4AAQ"))
    assert answer == [{"Status": "success", "StatusMsg": "Feedback successfully submitted"}]
    image = sql("SELECT ImageName FROM FeedBackDetails WHERE EmployeeId = %d AND Subject = 'Sync'" % BM)[-1][0]
    assert os.path.exists(os.path.join(os.path.dirname(__file__), "..", "web", "feedback-image", image.rsplit("/", 1)[1]))
    assert call("FeedBack_Details_Save", signed_in(BM, Description="x", FeedBackImage=""))[0]["StatusMsg"] == "Subject Missing"


def test_area_names_of_the_team():
    answer = call("offline_BusinessPartnerAreaName_Get_By_ParentEmployeeId", signed_in(RM))
    assert [(a["AreaName"], a["EmployeeId"]) for a in answer[0]["responseData"]] == [("Paldi", "14002"), ("Vasna", "14002")]
    assert call("offline_BusinessPartnerAreaName_Get_By_ParentEmployeeId", signed_in(OUTSIDER))[0]["StatusMsg"] == "No Records Found."


def test_partner_search_by_parent_filters_retailers_and_lists_stockists_for_type_2():
    retailers = call("TourPlan_Search_BusinessPartner_By_Parent", signed_in(RM, CustomerTypeId="1", DayOfWeek="Monday", AreaName=""))
    assert [p["BusinessPartnerId"] for p in retailers[0]["responseData"]] == [14001]
    stockists = call("TourPlan_Search_BusinessPartner_By_Parent", signed_in(RM, CustomerTypeId="2", DayOfWeek="", AreaName=""))
    assert [(p["FirstName"], p["BusinessName"]) for p in stockists[0]["responseData"]] == [("Shree Distributors", "ST14001")]
    assert call("TourPlan_Search_BusinessPartner_By_Parent", signed_in(RM, CustomerTypeId="1", DayOfWeek="Sunday", AreaName=""))[0]["StatusMsg"] == "No Records Found."


def test_fare_routes_leave_out_the_routes_already_charted_and_unapproved_places():
    sql("DELETE FROM TerritoryStandardFareChart WHERE EmployeeId = %d AND StandardFareChartId <> 14001" % BM)
    answer = call("Get_Offline_TerritoryBreakUp_Type_Fare_By_Parent", signed_in(BM, TerritoryBreakupId="0"))
    assert [r["TerritoryBreakupId"] for r in answer[0]["responseData"]] == ["14001|14001", "14002|14002"]
    assert call("Get_Offline_TerritoryBreakUp_Type_Fare_By_Parent", signed_in(OUTSIDER, TerritoryBreakupId="0"))[0]["StatusMsg"] == "No Records Found."


def test_a_new_fare_chart_waits_for_the_rm_who_approves_it():
    sql("DELETE FROM TerritoryStandardFareChart WHERE EmployeeId = %d AND StandardFareChartId <> 14001" % BM)
    created = call("Offline_TerritoryStandardFareChart_Update", fare_chart(TerritoryBreakupId="14002|14002", ModeOfTravel="Auto", Fare="25"))
    assert created[0]["Status"] == "success"
    chart_id = sql("SELECT MAX(StandardFareChartId) FROM TerritoryStandardFareChart WHERE EmployeeId = %d" % BM)[0][0]
    seen = call("Offline_TerritoryStandardFareChart_Get_RM", signed_in(RM, BMEmployeeId=str(BM), StandardFareChartId=chart_id))[0]["responseData"]
    assert [(c["TerritoryBreakupName"], c["Fare"], c["Status"]) for c in seen] == [("Bopal↔Bopal", "25.00", "Pending")]
    approved = call("Offline_TerritoryStandardFareChart_Approved_Status_BY_RM", signed_in(RM, StandardFareChartId=chart_id, IsApproved="1",
                                                                                    ModeOfTravel="Auto", DistanceInKM="8", Fare="30", TravelTypeId="14001"))
    assert approved[0]["StatusMsg"] == "Standard Fare Chart Submitted."
    mine = call("Offline_TerritoryStandardFareChart_Get_BM", signed_in(BM, StandardFareChartId=chart_id))[0]["responseData"][0]
    assert (mine["Fare"], mine["Status"]) == ("30.00", "Approved")
    assert sql("SELECT ReceiverEmployeeId FROM NotificationDetails WHERE SenderEmployeeId = %d ORDER BY MessageId DESC LIMIT 1" % RM) == [[str(BM)]]


def test_the_same_route_either_way_round_is_refused():
    answer = call("Offline_TerritoryStandardFareChart_Update", fare_chart(TerritoryBreakupId="14002|14001"))
    assert answer == [{"Status": "error", "StatusMsg": "Standard Fare Chart already exists"}]


def test_the_bm_deletes_a_chart_only_in_the_approval_state_he_sees():
    sql("INSERT INTO TerritoryStandardFareChart (TerritoryBreakupId_From, TerritoryBreakupId_To, EmployeeId, IsApproved, Status) VALUES (14001, 14001, %d, 1, 'Approved')" % BM)
    chart_id = sql("SELECT MAX(StandardFareChartId) FROM TerritoryStandardFareChart")[0][0]
    refused = call("Offline_TerritoryStandardFareChart_delete_by_BM", signed_in(BM, StandardFareChartId=chart_id, IsApproved="0"))
    assert refused[0]["StatusMsg"] == "Territory Standard Fare Chart Detail Not Deleted."
    deleted = call("Offline_TerritoryStandardFareChart_delete_by_BM", signed_in(BM, StandardFareChartId=chart_id, IsApproved="1"))
    assert deleted[0]["StatusMsg"] == "Territory Standard Fare Chart Detail successfully Deleted"
    assert sql("SELECT COUNT(*) FROM TerritoryStandardFareChart WHERE StandardFareChartId = %s" % chart_id) == [["0"]]


def test_fare_chart_calls_name_their_missing_fields():
    assert call("Offline_TerritoryStandardFareChart_Get_RM", signed_in(RM, BMEmployeeId=str(BM)))[0]["StatusMsg"] == "StandardFareChartId Missing"
    assert call("Offline_TerritoryStandardFareChart_Update", signed_in(BM, StandardFareChartId="0"))[0]["StatusMsg"] == "TerritoryBreakupId Missing"
