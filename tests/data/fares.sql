-- Fare charts, travel types, field work: RM 14001 over BM 14002, and an employee 14003 outside that team.
REPLACE INTO EmployeeMaster (EmployeeId, EmployeeCode, FirstName, LastName, EmailId, DesignationId, ParentEmployeeId, StateId, CityId) VALUES
    (14001, 'FRM14001', 'Farid', 'Rana', 'frm@example.com', 3, NULL, 1, 1),
    (14002, 'FBM14002', 'Falak', 'Bhatt', 'fbm@example.com', 4, 14001, 1, 1),
    (14003, 'FBM14003', 'Fenil', 'Bose', 'fbo@example.com', 4, NULL, 1, 1);
REPLACE INTO Login (LoginId, EmployeeId, DeviceID, IsFirstTimeLogin) VALUES (14001, 14001, 'device-1', 0), (14002, 14002, 'device-1', 0), (14003, 14003, 'device-1', 0);
REPLACE INTO CityAreaMaster (CityAreaId, CityId, CityAreaName) VALUES (14001, 1, 'Paldi'), (14002, 1, 'Vasna');
REPLACE INTO TravelType (TravelTypeId, TravelTypeName, Status) VALUES (14001, 'Bus', 'Active'), (14002, 'Train', 'Inactive');
REPLACE INTO OtherFieldWork (OtherFieldWorkId, OtherFieldWorkName, Status, NeedRemark) VALUES (14001, 'Office meeting', 'Active', 1);
REPLACE INTO TerritoryBreakup (TerritoryBreakupId, TerritoryBreakupName, EmployeeId, IsApproved, Status) VALUES
    (14001, 'Maninagar', 14002, 1, 'Approved'), (14002, 'Bopal', 14002, 1, 'Approved'), (14003, 'Sanand', 14002, 0, 'Pending');
REPLACE INTO TerritoryStandardFareChart (StandardFareChartId, TerritoryBreakupId_From, TerritoryBreakupId_To, EmployeeId, ModeOfTravel, DistanceInKM, Fare, IsActualFare, IsApproved, Status, TravelTypeId) VALUES
    (14001, 14001, 14002, 14002, 'Bus', 12.50, 40.00, 0, 0, 'Pending', 14001);
REPLACE INTO BusinessPartnerMaster (BusinessPartnerId, BusinessPartnerCode, FirstName, LastName, FirmName, CustomerTypeId, EmployeeId, StateId, CityId, CityAreaId, BestDaytoVisit, IsApproved) VALUES
    (14001, 'BP14001', 'Rita', 'Soni', 'Soni Medical', 1, 14002, 1, 1, 14001, 'Monday', 1),
    (14002, 'BP14002', 'Hari', 'Vora', 'Vora Pharma', 1, 14002, 1, 1, 14002, 'Tuesday', 0);
REPLACE INTO StockistMaster (StockistId, StockistName, StockistCode, EmployeeId, CityId, StateId, CityAreaId) VALUES (14001, 'Shree Distributors', 'ST14001', 14002, 1, 1, 14001);
