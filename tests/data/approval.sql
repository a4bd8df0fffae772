-- Tour plan approval: NSM 10001 > ZM 10002 > RM 10003 > BMs 10004, 10005; their partners, a stockist, a beat,
-- territory break-ups with one fare route, plans of BM 10004 (10001 to read, 10002 to approve, 10003 to join), of RM 10003
-- (10004) and of BM 10005 (10901, for the RM to rewrite).
REPLACE INTO EmployeeMaster (EmployeeId, EmployeeCode, FirstName, LastName, EmailId, DesignationId, ParentEmployeeId, StateId, CityId, HeadQuater) VALUES
    (10001, 'ANSM10001', 'Asha', 'Nair', 'ansm@example.com', 1, NULL, 1, 1, 'Ahmedabad'),
    (10002, 'AZM10002', 'Amit', 'Zala', 'azm@example.com', 2, 10001, 1, 1, 'Ahmedabad'),
    (10003, 'ARM10003', 'Arun', 'Rao', 'arm@example.com', 3, 10002, 1, 1, 'Ahmedabad'),
    (10004, 'ABM10004', 'Anil', 'Bhatt', 'abm@example.com', 4, 10003, 1, 1, 'Ahmedabad'),
    (10005, 'ABM10005', 'Anu', 'Bose', 'abo@example.com', 4, 10003, 1, 1, 'Surat');
REPLACE INTO Login (LoginId, EmployeeId, DeviceID, IsFirstTimeLogin) VALUES
    (10001, 10001, 'device-1', 0), (10002, 10002, 'device-1', 0), (10003, 10003, 'device-1', 0), (10004, 10004, 'device-1', 0), (10005, 10005, 'device-1', 0);
REPLACE INTO CustomerType (CustomerTypeId, CustomerTypeName) VALUES (10001, 'Chemist');
REPLACE INTO CityAreaMaster (CityAreaId, CityId, CityAreaName) VALUES (10001, 1, 'Satellite'), (10002, 1, 'Bodakdev');
REPLACE INTO BusinessPartnerMaster (BusinessPartnerId, BusinessPartnerCode, FirstName, LastName, FirmName, CustomerTypeId, EmployeeId, StateId, CityId, CityAreaId, BestDaytoVisit, IsApproved) VALUES
    (10001, 'ABP10001', 'Kiran', 'Shah', 'Shah Medical', 10001, 10004, 1, 1, 10001, 'Monday', 1),
    (10002, 'ABP10002', 'Mehul', 'Dave', 'Dave Pharma', 10001, 10004, 1, 1, 10002, 'Tuesday', 1),
    (10003, 'ABP10003', 'Nila', 'Jain', 'Jain Chemist', 10001, 10005, 1, 1, 10001, 'Monday', 0);
REPLACE INTO StockistMaster (StockistId, StockistName, StockistCode, EmployeeId, CityId) VALUES (10001, 'Amba Distributors', 'AST10001', 10004, 1);
REPLACE INTO TerritoryMarketDetail (TerritoryMarketDetailId, TerritoryMarketName, EmployeeId, IsApproved) VALUES (10001, 'West beat', 10004, 1);
REPLACE INTO TerritoryMarketBusinessPartner (TerritoryMarketBusinessPartnerId, TerritoryMarketDetailId, BusinessPartnerId, CustomerTypeId) VALUES
    (10001, 10001, 10001, 10001), (10002, 10001, 10003, 10001);
REPLACE INTO TerritoryBreakup (TerritoryBreakupId, TerritoryBreakupName, EmployeeId, IsApproved) VALUES
    (10001, 'Naroda', 10004, 1), (10002, 'Odhav', 10004, 1), (10003, 'Vatva', 10004, 1);
REPLACE INTO TerritoryStandardFareChart (StandardFareChartId, EmployeeId, TerritoryBreakupId_From, TerritoryBreakupId_To, Fare) VALUES (10001, 10003, 10003, 10001, 30);
REPLACE INTO OtherFieldWork (OtherFieldWorkId, OtherFieldWorkName) VALUES (10001, 'Sales meeting');
REPLACE INTO TourPlan (TourPlanId, EmployeeId, TourPlanDate, TourPlanName, PreferredDay, TourPlanType, TerritoryMarketDetailId, OtherFieldWorkId) VALUES
    (10001, 10004, '2031-03-10', 'Monday visits', 'Monday', 0, 10001, 0),
    (10002, 10004, '2031-03-11', 'Tuesday visits', 'Tuesday', 0, 0, 0),
    (10003, 10004, '2031-03-12', 'Edit visits', 'Wednesday', 0, 0, 0),
    (10004, 10003, '2031-03-10', 'RM visits', 'Monday', 0, 0, 0),
    (10901, 10005, '2031-03-13', 'Thursday visits', 'Thursday', 0, 0, 0);
REPLACE INTO TourPlanEmployee (TourPlanEmployeeId, TourPlanId, EmployeeId, IsApproved, Remark) VALUES
    (10001, 10001, 10004, 0, 'Tour Plan Created'), (10002, 10002, 10004, 0, 'Tour Plan Created'),
    (10003, 10003, 10004, 0, 'Tour Plan Created'), (10004, 10004, 10003, 1, 'Tour Plan Created'),
    (10901, 10901, 10005, 0, 'Tour Plan Created');
REPLACE INTO TourPlanDetail (TourPlanDetailId, TourPlanId, BusinessPartnerId, CustomerTypeId, IsStockist) VALUES
    (10001, 10001, 10001, 10001, 0), (10002, 10001, 10002, 10001, 0), (10003, 10002, 10001, 10001, 0),
    (10004, 10003, 10001, 10001, 0), (10005, 10003, 10002, 10001, 0), (10006, 10004, 10001, 10001, 0),
    (10901, 10901, 10003, 10001, 0);
REPLACE INTO TourPlanDetailEmployee (TourPlanDetailEmployeeId, TourPlanDetailId, EmployeeId, IsApproved, TourPlanId) VALUES
    (10001, 10001, 10004, 0, 10001), (10002, 10002, 10004, 0, 10001), (10003, 10001, 10003, 1, 10001),
    (10004, 10003, 10004, 0, 10002), (10005, 10004, 10004, 0, 10003), (10006, 10005, 10004, 0, 10003),
    (10007, 10006, 10003, 1, 10004), (10901, 10901, 10005, 0, 10901);
