-- Data of the sign-in tests (ids 3000-3999): a ZM 3001 > RM 3002 > BMs 3003-3007 hierarchy with logins
-- (passwords as CryptorEngine.Encrypt(p, true): pass3003, pass3006), business partners, masters.
REPLACE INTO HQMaster (HQId, HQName, HQCode) VALUES (3001, 'Surat', 'SUR');
REPLACE INTO StateMaster (StateId, StateName, IsActive) VALUES (3001, 'Rajasthan', 1);
REPLACE INTO CityMaster (CityId, StateId, CityName, IsActive) VALUES (3001, 3001, 'Jaipur', 1), (3002, 3001, 'Ajmer', 0);
REPLACE INTO EmployeeMaster (EmployeeId, EmployeeCode, FirstName, LastName, EmailId, MobileNo, DesignationId, ParentEmployeeId,
    StateId, CityId, HeadQuater, HeadQuaterId, OfficialEmailId, DepartmentName, IsActive) VALUES
    (3001, 'ZM3001', 'Zara', 'Desai', 'zm3001@example.com', '9800030001', 2, NULL, 1, 1, 'Surat', 3001, NULL, 'Sales', 1),
    (3002, 'RM3002', 'Rohan', 'Joshi', 'rm3002@example.com', '9800030002', 3, 3001, 1, 1, 'Surat', 3001, NULL, 'Sales', 1),
    (3003, 'BM3003', 'Bela', 'Shah', 'bm3003@example.com', '9800030003', 4, 3002, 1, 1, 'Surat', 3001, 'bela@corp.example', 'Sales', 1),
    (3004, 'BM3004', 'Ivan', 'Rao', 'bm3004@example.com', '9800030004', 4, 3002, 1, 1, 'Surat', 3001, NULL, 'Sales', 0),
    (3005, 'BM3005', 'Farah', 'Kapoor', 'bm3005@example.com', '9800030005', 4, 3002, 1, 1, 'Surat', 3001, NULL, 'Sales', 1),
    (3006, 'BM3006', 'Chirag', 'Vora', 'bm3006@example.com', '9800030006', 4, 3002, 1, 1, 'Surat', 3001, NULL, 'Sales', 1),
    (3007, 'BM3007', 'Asha', 'Nair', 'bm3007@example.com', '9800030007', 4, 3002, 1, 1, 'Surat', 3001, NULL, 'Sales', 1),
    (3008, 'BM3008', 'Dev', 'Iyer', 'bm3008@example.com', '9800030008', 4, 3002, 1, 1, 'Surat', NULL, NULL, 'Sales', 1);
REPLACE INTO Login (LoginId, EmployeeId, Password, DeviceID, IsFirstTimeLogin, AssetPolicyAgree) VALUES
    (3001, 3001, '7fK3bqnLgqGAXlBh+r4NTw==', 'device-1', 0, 0),
    (3002, 3002, '7fK3bqnLgqGAXlBh+r4NTw==', 'device-1', 0, 0),
    (3003, 3003, '7fK3bqnLgqGAXlBh+r4NTw==', 'device-1', 0, 1),
    (3004, 3004, '7fK3bqnLgqGAXlBh+r4NTw==', 'device-1', 0, 0),
    (3005, 3005, NULL, 'device-1', 1, 0),
    (3006, 3006, 'JdAxDCZ9Fb6AXlBh+r4NTw==', 'device-1', 0, 0),
    (3007, 3007, '7fK3bqnLgqGAXlBh+r4NTw==', 'device-1', 0, 0),
    (3008, 3008, NULL, 'device-1', 1, 0);
REPLACE INTO HQLocation (HQLocationId, EmployeeId, HeadQuaterName, Address1, StateId, CityId, PinCode, CityAreaId, Latitude, Longitude)
    VALUES (3001, 3003, 'Surat HQ', 'Ring Road', 1, 1, '395001', 1, 21.17, 72.83);
REPLACE INTO PopUpMessage (MessageId, Description, IsActive) VALUES
    (3001, 'Submit your tour plan by the 25th', 1), (3002, 'Old notice', 0), (3003, 'Seen notice', 1);
REPLACE INTO PopUpMessageEmployeeDetails (PopUpMessageEmployeeDetailId, MessageId, EmployeeId) VALUES (3001, 3003, 3003);
REPLACE INTO AssetDeviceMaster (AssetDeviceId, EmployeeId, DeviceName, DeviceID, SerialNo, IMEINo, MACID, Model, PartNo) VALUES
    (3001, 3003, 'Phone', 'device-1', 'SN3001', '350000000003001', 'AA:BB:CC:00:30:01', 'Galaxy A14', 'PN3001'),
    (3002, 3007, 'Tablet', 'device-7', 'SN3002', '350000000003002', 'AA:BB:CC:00:30:02', 'Tab A8', 'PN3002');
REPLACE INTO CustomerType (CustomerTypeId, CustomerTypeName, IsActive) VALUES (3001, 'Clinic 3001', 1), (3002, 'Closed type 3002', 0);
REPLACE INTO ProductCategory (CategoryId, CategoryName, IsActive) VALUES (3001, 'Cardiac 3001', 1), (3002, 'Retired 3002', 0);
REPLACE INTO ProductSubCategory (SubCategoryId, CategoryId, SubCategoryName, IsActive) VALUES (3001, 3001, 'Statins 3001', 1);
REPLACE INTO ProductBrand (BrandId, BrandName, IsActive) VALUES (3001, 'Corvita 3001', 1);
REPLACE INTO ProductMaster (ProductId, ProductName, CategoryId, SubCategoryId, BrandId, MRP, PTR, IsActive) VALUES
    (3001, 'Atorva 10 3001', 3001, 3001, 3001, 120, 100, 1);
-- Partners: 3001 signs in (password bp3001pass, OTP verified), 3002 and 3004 have no password yet, 3003 is inactive.
REPLACE INTO BusinessPartnerMaster (BusinessPartnerId, BusinessPartnerCode, FirstName, LastName, FirmName, CustomerTypeId, EmployeeId,
    StateId, CityId, CityAreaId, EmailId, MobileNo, Password, IsFirstTimeLogin, IsApproved, IsActive) VALUES
    (3001, 'BP3001', 'Kiran', 'Mehta', 'Mehta Medicals', 3001, 3003, 1, 1, 1, 'bp3001@example.com', '9700030001', 'JlOvqeeeq3EMrsw6WhAVMw==', 0, 1, 1),
    (3002, 'BP3002', 'Manoj', 'Shah', 'Shah Pharma', 3001, 3003, 1, 1, 1, 'bp3002@example.com', '9700030002', NULL, 1, 1, 1),
    (3003, 'BP3003', 'Nisha', 'Rana', 'Rana Chemist', 3001, 3003, 1, 1, 1, 'bp3003@example.com', '9700030003', 'JlOvqeeeq3EMrsw6WhAVMw==', 0, 1, 0),
    (3004, 'BP3004', 'Omar', 'Khan', 'Khan Stores', 3001, 3003, 1, 1, 1, 'bp3004@example.com', '9700030004', NULL, 1, 1, 1);
REPLACE INTO RetailerApp_OTPSession (BusinessPartnerId, OTP, OTPVerified) VALUES (3001, '12345678', 1);
