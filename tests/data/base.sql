-- Data every test may use: designations, customer types (a stockist is 2, as PartyType.Stockist), one sales hierarchy (NSM 1 > ZM 2 > RM 3 > BM 4), their logins, a place.
INSERT INTO Designation (DesignationId, DesignationName, ShortName) VALUES
    (1, 'National Sales Manager', 'NSM'), (2, 'Zone Manager', 'ZM'), (3, 'Region Manager', 'RM'), (4, 'Business Manager', 'BM');
INSERT INTO CustomerType (CustomerTypeId, CustomerTypeName) VALUES (1, 'Retailer'), (2, 'Stockist');
INSERT INTO StateMaster (StateId, StateName) VALUES (1, 'Gujarat');
INSERT INTO CityMaster (CityId, StateId, CityName) VALUES (1, 1, 'Ahmedabad');
INSERT INTO CityAreaMaster (CityAreaId, CityId, CityAreaName) VALUES (1, 1, 'Navrangpura');
INSERT INTO EmployeeMaster (EmployeeId, EmployeeCode, FirstName, LastName, EmailId, DesignationId, ParentEmployeeId, StateId, CityId, HeadQuater) VALUES
    (1, 'NSM001', 'Nina', 'Shah', 'nsm@example.com', 1, NULL, 1, 1, 'Ahmedabad'),
    (2, 'ZM001', 'Zeel', 'Mehta', 'zm@example.com', 2, 1, 1, 1, 'Ahmedabad'),
    (3, 'RM001', 'Ravi', 'Modi', 'rm@example.com', 3, 2, 1, 1, 'Ahmedabad'),
    (4, 'BM001', 'Bina', 'Patel', 'bm@example.com', 4, 3, 1, 1, 'Ahmedabad');
INSERT INTO Login (LoginId, EmployeeId, DeviceID, IsFirstTimeLogin) VALUES (1, 1, 'device-1', 0), (2, 2, 'device-1', 0), (3, 3, 'device-1', 0), (4, 4, 'device-1', 0);
