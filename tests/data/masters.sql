-- Masters, catalogue and profile data (ids 4000-4999).
REPLACE INTO StateMaster (StateId, StateName, IsActive) VALUES (4001, 'Masters State', 1), (4002, 'Masters Closed State', 0);
REPLACE INTO CityMaster (CityId, StateId, CityName, IsActive) VALUES (4001, 4001, 'Masters City', 1), (4002, 4001, 'Masters Old City', 0);
REPLACE INTO CityAreaMaster (CityAreaId, CityId, CityAreaName, PinCode, IsActive) VALUES
    (4001, 4001, 'North Area', '380001', 1), (4002, 4001, 'South Area', '380002', 1), (4003, 4001, 'Closed Area', '380003', 0);
REPLACE INTO AreaTerritoryMaster (AreaTerritoryId, AreaTerritoryName, FromCityAreaId, ToCityAreaId, IsActive) VALUES
    (4001, 'North to South', 4001, 4002, 1), (4002, 'South loop', 4002, 4002, 1);
REPLACE INTO EmployeeMaster (EmployeeId, EmployeeCode, FirstName, LastName, EmailId, DesignationId, ParentEmployeeId, StateId, CityId, HeadQuater) VALUES
    (4001, 'MST-BM1', 'Mira', 'Desai', 'mira@example.com', 4, NULL, 1, 1, 'Masters HQ'),
    (4002, 'MST-BM2', 'Kiran', 'Joshi', 'kiran@example.com', 4, NULL, 1, 1, 'Masters HQ'),
    (4003, 'MST-BM3', 'Paras', 'Vyas', 'paras@example.com', 4, NULL, 1, 1, 'Other HQ');
REPLACE INTO Login (LoginId, EmployeeId, DeviceID, IsFirstTimeLogin) VALUES (4001, 4001, 'device-1', 0), (4002, 4002, 'device-1', 0), (4003, 4003, 'device-1', 0);
REPLACE INTO StockistMaster (StockistId, StockistName, StockistCode, EmployeeId, CityId, Address1, HeadQuater, IsActive, CreatedDateTime) VALUES
    (4001, 'Shree Stockist', 'ST4001', 4001, 4001, 'Ring Road', 'Masters HQ', 1, '2024-03-05 10:00:00'),
    (4002, 'Om Stockist', 'ST4002', 4002, 4001, 'Relief Road', 'Masters HQ', 1, '2024-03-06 10:00:00'),
    (4003, 'Closed Stockist', 'ST4003', 4001, 4001, 'Old Road', 'Masters HQ', 0, '2024-03-07 10:00:00');
REPLACE INTO BusinessPartnerMaster (BusinessPartnerId, BusinessPartnerCode, FirstName, LastName, FirmName, CustomerTypeId, EmployeeId, StateId, CityId, CityAreaId, Address, MobileNo, IsApproved, IsActive) VALUES
    (4001, 'BP4001', 'Asha', 'Shah', 'Asha Medical', NULL, 4001, 4001, 4001, 4001, 'Main Road', '9000004001', 1, 1),
    (4002, 'BP4002', 'Nilesh', 'Rana', 'Rana Pharma', NULL, 4002, 4001, 4001, 4002, 'Lake Road', '9000004002', 1, 1);
REPLACE INTO BMMeetingOptions (BMMeetingOptionsId, OptionName, IsActive) VALUES (4001, 'Product demo', 1), (4002, 'Retired option', 0);
REPLACE INTO ProductCategory (CategoryId, CategoryName, IsActive) VALUES (4001, 'Masters Tablets', 1);
REPLACE INTO ProductSubCategory (SubCategoryId, CategoryId, SubCategoryName, IsActive) VALUES (4001, 4001, 'Masters Pain', 1), (4002, 4001, 'Masters Fever', 1), (4003, 4001, 'Masters Retired', 0);
REPLACE INTO ProductBrand (BrandId, BrandName, CategoryId, SubCategoryId, IsActive) VALUES (4001, 'Masters Relief', 4001, 4001, 1), (4002, 'Masters Cool', 4001, 4002, 1);
REPLACE INTO ProductMaster (ProductId, ProductCode, ProductName, ProductDescription, Pack, CategoryId, SubCategoryId, BrandId, MRP, PTR, NetPrice, DiscountApplicable, GST, ProductImageName, IsActive) VALUES
    (4001, 'PM4001', 'Masterol 500', 'Pain tablet', '10x10', 4001, 4001, 4001, 100.00, 80.00, 75.00, 5.00, 12.00, 'masterol.jpg', 1),
    (4002, 'PM4002', 'Mastercool 250', 'Fever tablet', '10x15', 4001, 4002, 4002, 50.00, 40.00, NULL, NULL, 12.00, NULL, 1),
    (4003, 'PM4003', 'Masterol Old', 'Withdrawn', '10x10', 4001, 4001, 4001, 90.00, 70.00, 70.00, 0, 12.00, NULL, 0);
REPLACE INTO ProductCOA (ProductCOAId, ProductId, COAFileName) VALUES (4001, 4001, 'masterol-coa.pdf');
REPLACE INTO SchemeMaster (SchemeId, SchemeName, StartDate, EndDate, IsActive) VALUES (4001, 'Masters 10+1', '2024-01-01', '2099-12-31', 1);
REPLACE INTO SchemeProduct (SchemeProductId, SchemeId, ProductId, Quantity, FreeQuantity) VALUES (4001, 4001, 4001, 10, 1);
REPLACE INTO ProductWishlist (ProductWishlistId, BusinessPartnerId, EmployeeId, ProductId) VALUES (4001, 4001, 4001, 4001);
