# Masters, the product catalogue and profile updates (data: tests/data/masters.sql, ids 4000-4999).
import base64
import os

import pytest

from conftest import call, partner_signed_in, signed_in, sql


def emp(employee_id=4001, **fields):
    return signed_in(employee_id, **fields)


def bp(partner_id=4001, **fields):
    return partner_signed_in(partner_id, **fields)


def ok(operation, payload):
    answer = call(operation, payload)
    assert answer[0]["Status"] == "success", answer
    return answer[0].get("responseData")


def ids(rows, key, lo=4000, hi=4999):
    return [r[key] for r in rows if lo <= r[key] <= hi]


# One test a job.
def test_states_list_only_active_states():
    rows = ok("Master_State", emp())
    assert {"StateId": 4001, "StateName": "Masters State", "Status": True} in rows
    assert 4002 not in ids(rows, "StateId")


def test_cities_of_a_state():
    assert ok("Master_City_By_StateId", emp(StateId="4001")) == [{"CityId": 4001, "CityName": "Masters City", "Status": True}]


def test_areas_of_a_city_with_their_pin_codes():
    expected = [{"CityAreaId": 4001, "AreaName": "North Area", "PinCode": "380001", "Status": True},
                {"CityAreaId": 4002, "AreaName": "South Area", "PinCode": "380002", "Status": True}]
    assert ok("Master_CityArea_By_CityId", emp(CityId="4001")) == expected


def test_partner_reads_the_areas_of_a_city():
    assert ids(ok("BP_Master_CityArea_By_CityId", bp(CityId="4001")), "CityAreaId") == [4001, 4002]


def test_territories_that_start_or_end_at_an_area():
    assert ids(ok("Master_AreaTerritory_By_CityAreaId", emp(CityAreaId="4001")), "AreaTerritoryId") == [4001]
    rows = ok("Master_AreaTerritory_By_CityAreaId", emp(CityAreaId="4002"))
    assert sorted(ids(rows, "AreaTerritoryId")) == [4001, 4002]
    assert rows[0]["FromCityAreaId"] in (4001, 4002)


def test_stockists_of_the_employees_headquarters():
    rows = ok("Master_Stockist", emp())
    assert sorted(ids(rows, "StockistId")) == [4001, 4002]
    shree = [r for r in rows if r["StockistId"] == 4001][0]
    assert shree["CreatedDateTime"] == "05/03/2024" and shree["Address1"] == "Ring Road" and shree["Address2"] == ""


def test_partner_reads_the_stockists_of_its_employee():
    rows = ok("BP_Stockist_Get", bp())
    assert ids(rows, "StockistId") == [4001]
    assert rows[0]["StockistName"] == "Shree Stockist"


def test_meeting_options_list_only_active_ones():
    rows = ok("BMMeetingOptions", emp())
    assert {"BMMeetingOptionsId": 4001, "OptionName": "Product demo", "Status": True} in rows
    assert 4002 not in ids(rows, "BMMeetingOptionsId")


def test_brands_of_a_category_with_their_category_names():
    rows = ok("Master_Brand", emp(CategoryId="4001", SubCategoryId=""))
    assert sorted(ids(rows, "ProductBrandId")) == [4001, 4002]
    relief = [r for r in rows if r["ProductBrandId"] == 4001][0]
    assert relief["CategoryName"] == "Masters Tablets" and relief["SubCategoryName"] == "Masters Pain"


def test_partner_reads_the_brands_of_a_sub_category():
    assert ok("BP_Master_Brand", bp(CategoryId="4001", SubCategoryId="4002")) == [
        {"ProductBrandId": 4002, "BrandName": "Masters Cool", "Status": True}]


def test_partner_reads_the_categories():
    assert {"CategoryId": 4001, "CategoryName": "Masters Tablets", "Status": True} in ok("BP_Master_Category", bp())


def test_sub_categories_of_a_category_leave_out_inactive_ones():
    rows = ok("Master_SubCategory_By_categoryId", emp(CategoryId="4001"))
    assert rows == [{"SubCategoryId": 4002, "CategoryId": 4001, "subCategoryName": "Masters Fever", "Status": True},
                    {"SubCategoryId": 4001, "CategoryId": 4001, "subCategoryName": "Masters Pain", "Status": True}]


def test_partner_reads_the_sub_categories():
    assert ids(ok("BP_Master_SubCategory_By_categoryId", bp(CategoryId="4001")), "SubCategoryId") == [4002, 4001]


def test_product_detail_by_id():
    assert ok("Master_ProductDetail_By_productId", emp(ProductId="4001")) == [
        {"ProductCode": "PM4001", "ProductName": "Masterol 500", "ProductDescription": "Pain tablet", "Pack": "10x10",
         "GST": 12.0, "Status": True}]


def test_partner_reads_a_product_detail():
    rows = ok("BP_Master_ProductDetail_By_ProductId", bp(ProductId="4002"))
    assert rows == [{"ProductCode": "PM4002", "ProductName": "Mastercool 250", "ProductDescription": "Fever tablet",
                     "Pack": "10x15", "Status": True}]


def test_products_of_a_category_with_images_scheme_and_wish_list():
    rows = ok("Master_ProductDetail_By_category_subcategory_and_brand_Id",
              emp(SearchKeyword="", BusinessPartnerId="4001", CategoryId="4001", SubCategoryId="", BrandId=""))
    assert [r["ProductId"] for r in rows] == [4002, 4001]
    cool, masterol = rows
    assert masterol["Images"][0].endswith("admin/media/product/masterol.jpg")
    assert masterol["COA"][0].endswith("admin/media/coa/masterol-coa.pdf")
    assert (masterol["SchemeName"], masterol["Quantity"], masterol["FreeQuantity"]) == ("Masters 10+1", "10", "1")
    assert masterol["IsWishlist"] is True and masterol["NetPrice"] == 75 and masterol["Discount"] == 5
    assert "Images" not in cool and cool["IsWishlist"] is False and cool["SchemeName"] == ""
    assert cool["NetPrice"] == 40  # no net price: the PTR


def test_partner_searches_the_products_of_a_brand():
    rows = ok("BP_Master_ProductDetail_By_categoty_subcategory_and_brand_Id",
              bp(SearchKeyword="Masterol", CategoryId="", SubCategoryId="", BrandId="4001"))
    assert [r["ProductId"] for r in rows] == [4001]
    assert rows[0]["SchemeName"] == "Masters 10+1" and rows[0]["ValidDate"] == "12/31/2099"


def test_partner_search_fields_hold_active_products_categories_sub_categories_and_brands():
    fields = [r["SearchField"] for r in ok("BP_Product_Category_SubCategory_Brand_Filter", bp())]
    for name in ("Masterol 500", "Mastercool 250", "Masters Tablets", "Masters Pain", "Masters Fever", "Masters Relief", "Masters Cool"):
        assert name in fields
    assert "Masterol Old" not in fields and "Masters Retired" not in fields


def test_partner_reads_its_own_record():
    rows = ok("BP_Get_By_BusinessPartnerId", bp())
    assert rows[0]["BusinessPartnerId"] == 4001 and rows[0]["EmployeeId"] == 4001


PROFILE = dict(Code="BP4002", FirstName="Nilesh", MiddleName="K", LastName="Rana", CustomerTypeId="1", RegistrationDate="15/01/2024",
               SchemeOpted="Yes", BusinessName="Rana Pharma Plus", Phone1="9000004999", Phone2="", Address1="New Lake Road",
               StateName="Masters State", CityName="Masters City", PinCode="380009", CityAreaName="South Area", Latitude="23.0225",
               Longitude="72.5714", PANCardNo="ABCDE1234F", DLNo="DL-1", EmailId="rana@example.com", BestDaytoVisit="Monday",
               BusinessCapacity="Large", Classification="A", CreditDays="30", CreditLimit="50000", SiteLocation="Lake",
               CaptureLocation="Lake", SchemeId="0")


def test_partner_updates_its_profile_and_places_are_found_by_name():
    assert call("BP_UpdateProfile_Via_App", bp(4002, **PROFILE)) == [{"Status": "success", "StatusMsg": "Profile successfully Updated"}]
    assert sql("SELECT FirmName, MobileNo, StateId, CityId, CityAreaId, DATE(RegistrationDate), SchemeOpted, Latitude "
               "FROM BusinessPartnerMaster WHERE BusinessPartnerId = 4002") == [
        ["Rana Pharma Plus", "9000004999", "4001", "4001", "4002", "2024-01-15", "1", "23.02250000"]]
    saved = ok("BP_Get_By_BusinessPartnerId", bp(4002))[0]
    created = sql("SELECT DATE_FORMAT(CreatedDate, '%d/%m/%Y') FROM BusinessPartnerMaster WHERE BusinessPartnerId = 4002")[0][0]
    assert {k: saved[k] for k in ("RegistrationDate", "CreatedDateTime", "SchemeOpted", "Address1", "MiddleName", "PinCode", "PANCardNo", "DLNo",
                                  "BestDaytoVisit", "Clasification", "CreditLimit", "SiteLocation")} == dict(
        RegistrationDate="15/01/2024", CreatedDateTime=created, SchemeOpted="Yes", Address1="New Lake Road", MiddleName="K", PinCode="380009",
        PANCardNo="ABCDE1234F", DLNo="DL-1", BestDaytoVisit="Monday", Clasification="A", CreditLimit="50000", SiteLocation="Lake")


EMPLOYEE = dict(FirstName="Kiran", MiddleName="P", LastName="Joshi", Gender="Male", DateOfBirth="05/06/1990", MaritalStatus="Married",
                BloodGroup="B+", SpouseName="Asha", Qualification="B.Pharm", AadharCardNo="1234", DateOfJoining="01/02/2020",
                DateOfResignation="", LastDateOfWork="", OfficialEmailId="kiran@corp.example", PrimaryVehicleDetail="Bike",
                ContactNo="9000004002", Address1="A1", Address2="A2", StateId="4001", CityId="4001", PinCode="380001", CityAreaId="4001",
                OtherEmailId="", PanCardNo="P1", BankName="Bank", BankBranch="Br", BankAccountNo="111", IFSCCode="IFSC1",
                EmergencyContactNo="9", UANPFNo="U1", Remark="r", TotalExperience="5", LastCompany="X", LastDesignation="Y")


def test_employee_updates_the_profile_and_its_photo():
    photo = b"\xff\xd8masters-photo"
    answer = call("Employee_Update_Profile_Via_App", emp(4002, ProfilePhoto=base64.b64encode(photo).decode(), **EMPLOYEE))
    assert answer == [{"Status": "success", "StatusMsg": "Profile Successfull Updated"}]
    assert sql("SELECT MiddleName, Gender, DateOfBirth, DateOfJoining, DateOfResignation, ProfilePhoto, CityAreaId, MobileNo "
               "FROM EmployeeMaster WHERE EmployeeId = 4002") == [
        ["P", "Male", "1990-06-05", "2020-02-01", "NULL", "Kiran_Joshi_4002.jpg", "4001", "9000004002"]]
    path = os.path.join(os.path.dirname(__file__), "..", "web", "profile-photo", "Kiran_Joshi_4002.jpg")
    assert open(path, "rb").read() == photo
    # Without a photo the one saved stays.
    assert call("Employee_Update_Profile_Via_App", emp(4002, ProfilePhoto="", **EMPLOYEE))[0]["Status"] == "success"
    assert sql("SELECT ProfilePhoto FROM EmployeeMaster WHERE EmployeeId = 4002") == [["Kiran_Joshi_4002.jpg"]]
    os.remove(path)


# Rules and error paths.
@pytest.mark.parametrize("operation, payload, message", [
    ("Master_City_By_StateId", emp(), "StateId Missing"),
    ("Master_CityArea_By_CityId", emp(), "CityId Missing"),
    ("BP_Master_CityArea_By_CityId", bp(), "CityId Missing"),
    ("Master_AreaTerritory_By_CityAreaId", emp(), "CityAreaId Missing"),
    ("Master_Brand", emp(CategoryId="4001"), "SubCategoryId Missing"),
    ("BP_Master_Brand", bp(SubCategoryId=""), "CategoryId Missing"),
    ("Master_SubCategory_By_categoryId", emp(), "CategoryId Missing"),
    ("BP_Master_SubCategory_By_categoryId", bp(), "CategoryId Missing"),
    ("Master_ProductDetail_By_productId", emp(), "ProductId Missing"),
    ("BP_Master_ProductDetail_By_ProductId", bp(), "ProductId Missing"),
    ("Master_ProductDetail_By_category_subcategory_and_brand_Id", emp(SearchKeyword=""), "BusinessPartnerId Missing"),
    ("BP_Master_ProductDetail_By_categoty_subcategory_and_brand_Id", bp(), "SearchKeyword Missing"),
    ("BP_UpdateProfile_Via_App", bp(4002, **{k: v for k, v in PROFILE.items() if k != "SchemeId"}), "SchemeId Missing"),
    ("Employee_Update_Profile_Via_App", emp(4002, **EMPLOYEE), "ProfilePhoto"),
    ("Master_State", {"EmployeeId": "4001", "DeviceID": "device-1"}, "SessionId Missing"),
    ("BMMeetingOptions", {"EmployeeId": "4001", "SessionID": "x"}, "DeviceID Missing"),
    ("Master_Stockist", {"SessionID": "x", "DeviceID": "device-1"}, "EmployeeId Missing"),
    ("BP_Master_Category", {"SessionID": "x", "DeviceID": "device-1"}, "BusinessPartnerId Missing"),
    ("BP_Get_By_BusinessPartnerId", {"BusinessPartnerId": "4001", "SessionID": "x"}, "DeviceID Missing"),
    ("BP_Stockist_Get", {"BusinessPartnerId": "4001", "DeviceID": "device-1"}, "SessionId Missing"),
    ("BP_Product_Category_SubCategory_Brand_Filter", {"SessionID": "x", "DeviceID": "device-1"}, "BusinessPartnerId Missing"),
])
def test_a_missing_field_is_named(operation, payload, message):
    assert call(operation, payload) == [{"Status": "error", "StatusMsg": message}]


def test_a_partner_with_a_wrong_session_is_refused():
    request = bp(CategoryId="4001")
    request["SessionID"] = "not-the-session"
    assert call("BP_Master_SubCategory_By_categoryId", request) == [
        {"Status": "error", "StatusMsg": "Invalid SessionId or SessionId is not valid."}]


def test_an_unknown_partner_is_refused():
    assert call("BP_Master_Category", bp(4999)) == [{"Status": "error", "StatusMsg": "Invalid SessionId or BusinessPartnerId."}]


def test_an_employee_with_a_wrong_session_is_refused():
    request = emp(StateId="4001")
    request["SessionID"] = "not-the-session"
    assert call("Master_City_By_StateId", request) == [
        {"Status": "error", "StatusMsg": "Invalid SessionId or SessionId is not valid."}]


@pytest.mark.parametrize("operation, payload", [
    ("Master_City_By_StateId", emp(StateId="4002")),  # its only city is closed
    ("Master_Stockist", emp(4003)),  # no stockist at the employee's headquarters
    ("Master_ProductDetail_By_category_subcategory_and_brand_Id",
     emp(SearchKeyword="nothing-like-this", BusinessPartnerId="4001", CategoryId="4001", SubCategoryId="", BrandId="")),
])
def test_nothing_to_list_is_reported(operation, payload):
    assert call(operation, payload) == [{"Status": "error", "StatusMsg": "No Records Found."}]
