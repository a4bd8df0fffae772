-- Territories, beats and their approval: RM 13001 over BMs 13002 and 13003; area types; BM 13002's breakups (13001, 13002,
-- approved) and a chart of one route; BM 13003's pending breakups (13003 to approve, 13004 to reject, 13005 to delete,
-- 13006 for the RM to correct); BM 13002's partners in two areas, his beats (13001 with one partner, 13002 to approve, 13003 to delete);
-- a plan 13001 of BM 13002 with one detail (its visit logged by the test), its claim and one other expense.
REPLACE INTO EmployeeMaster (EmployeeId, EmployeeCode, FirstName, LastName, EmailId, DesignationId, ParentEmployeeId, StateId, CityId, HeadQuater) VALUES
    (13001, 'TRM13001', 'Tara', 'Mistry', 'trm@example.com', 3, NULL, 1, 1, 'Ahmedabad'),
    (13002, 'TBM13002', 'Tejas', 'Barot', 'tbm@example.com', 4, 13001, 1, 1, 'Ahmedabad'),
    (13003, 'TBM13003', 'Tina', 'Bhalla', 'tbb@example.com', 4, 13001, 1, 1, 'Surat');
REPLACE INTO Login (LoginId, EmployeeId, DeviceID, IsFirstTimeLogin) VALUES (13001, 13001, 'device-1', 0), (13002, 13002, 'device-1', 0), (13003, 13003, 'device-1', 0);
REPLACE INTO TerritoryType (TerritoryTypeId, TerritoryTypeName, Status) VALUES (13001, 'Head quarter', 'Active'), (13002, 'Out station', 'Active'), (13003, 'Old type', 'Inactive');
REPLACE INTO TerritoryBreakup (TerritoryBreakupId, TerritoryBreakupName, EmployeeId, TerritoryTypeId, IsHillstation, IsApproved, Status, CreatedDateTime) VALUES
    (13001, 'Thaltej', 13002, 13001, 0, 1, 'Approved', '2031-01-01 10:00:00'),
    (13002, 'Kalol', 13002, 13002, 0, 1, 'Approved', '2031-01-02 10:00:00'),
    (13003, 'Saputara', 13003, 13002, 1, 0, 'Pending', '2031-01-03 10:00:00'),
    (13004, 'Mehsana', 13003, 13002, 0, 0, 'Pending', '2031-01-04 10:00:00'),
    (13005, 'Dholka', 13003, 13002, 0, 0, 'Pending', '2031-01-05 10:00:00'),
    (13006, 'Varachha', 13003, 13001, 0, 0, 'Pending', '2031-01-06 10:00:00');
REPLACE INTO TerritoryStandardFareChart (StandardFareChartId, TerritoryBreakupId_From, TerritoryBreakupId_To, EmployeeId, ModeOfTravel, DistanceInKM, Fare, IsApproved, Status) VALUES
    (13001, 13001, 13002, 13002, 'Bus', 25, 60, 1, 'Approved');
REPLACE INTO CityAreaMaster (CityAreaId, CityId, CityAreaName) VALUES (13001, 1, 'Gota'), (13002, 1, 'Sola');
REPLACE INTO BusinessPartnerMaster (BusinessPartnerId, BusinessPartnerCode, FirstName, LastName, FirmName, CustomerTypeId, EmployeeId, StateId, CityId, CityAreaId, IsApproved) VALUES
    (13001, 'TBP13001', 'Uma', 'Desai', 'Desai Medical', 1, 13002, 1, 1, 13001, 1),
    (13002, 'TBP13002', 'Ved', 'Joshi', 'Joshi Pharma', 1, 13002, 1, 1, 13002, 1),
    (13003, 'TBP13003', 'Yash', 'Kapadia', 'Kapadia Chemist', 1, 13002, 1, 1, 13002, 0);
REPLACE INTO TerritoryMarketDetail (TerritoryMarketDetailId, TerritoryMarketName, EmployeeId, IsApproved, ApprovedParentId, IsDelete) VALUES
    (13001, 'North beat', 13002, 1, 13001, 0), (13002, 'South beat', 13002, 0, NULL, 0), (13003, 'East beat', 13002, 0, NULL, 0);
REPLACE INTO TerritoryMarketBusinessPartner (TerritoryMarketBusinessPartnerId, TerritoryMarketDetailId, BusinessPartnerId, CustomerTypeId, IsStockist) VALUES
    (13001, 13001, 13001, 1, 0);
REPLACE INTO TourPlan (TourPlanId, EmployeeId, TourPlanDate, TourPlanName) VALUES (13001, 13002, '2031-02-03', 'Gota round');
REPLACE INTO TourPlanDetail (TourPlanDetailId, TourPlanId, BusinessPartnerId, CustomerTypeId, IsStockist, IsMeetingFinished) VALUES (13001, 13001, 13001, 1, 0, 1);
REPLACE INTO TourPlanExpense (TourplanExpenseId, EmployeeId, TourPlanId, TotalExpense, IsClaimed, DailyAllowance, Fare) VALUES (13001, 13002, 13001, 395, 1, 250, 60);
REPLACE INTO TourPlanOtherExpense (TourPlanOtherExpenseId, TourPlanId, ExpenseAmount, Remark) VALUES (13001, 13001, 85, 'Parking');
