-- Tour plans (first version) and field visits: RM 8003 with BMs 8004 and 8005, their partners, plans of March 2031,
-- the visit logged at plan 8001's first partner and the expenses claimed for the plans.
REPLACE INTO CustomerType (CustomerTypeId, CustomerTypeName) VALUES (8001, 'Chemist');
REPLACE INTO CityAreaMaster (CityAreaId, CityId, CityAreaName) VALUES (8001, 1, 'Satellite');
REPLACE INTO EmployeeMaster (EmployeeId, EmployeeCode, FirstName, LastName, EmailId, DesignationId, ParentEmployeeId, StateId, CityId, HeadQuater) VALUES
    (8003, 'TRM8003', 'Tara', 'Rao', 'trm8003@example.com', 3, NULL, 1, 1, 'Ahmedabad'),
    (8004, 'TBM8004', 'Tejas', 'Bhatt', 'tbm8004@example.com', 4, 8003, 1, 1, 'Ahmedabad'),
    (8005, 'TBM8005', 'Tina', 'Bose', 'tbm8005@example.com', 4, 8003, 1, 1, 'Ahmedabad');
REPLACE INTO Login (LoginId, EmployeeId, DeviceID, IsFirstTimeLogin) VALUES (8003, 8003, 'device-1', 0), (8004, 8004, 'device-1', 0), (8005, 8005, 'device-1', 0);
REPLACE INTO BusinessPartnerMaster (BusinessPartnerId, BusinessPartnerCode, FirstName, LastName, FirmName, CustomerTypeId, EmployeeId, StateId, CityId, CityAreaId, BestDaytoVisit, IsApproved) VALUES
    (8001, 'BP8001', 'Amit', 'Shah', 'Alpha Pharma', 8001, 8004, 1, 1, 1, 'Monday', 1),
    (8002, 'BP8002', 'Bela', 'Jain', 'Beta Medicals', 8001, 8004, 1, 1, 8001, 'Tuesday', 1),
    (8003, 'BP8003', 'Chirag', 'Vora', 'Gamma Chemists', 8001, 8005, 1, 1, 1, 'Monday', 1);
REPLACE INTO StockistMaster (StockistId, StockistName, StockistCode, EmployeeId, StateId, CityId) VALUES (8001, 'Delta Distributors', 'ST8001', 8004, 1, 1);
REPLACE INTO BMMeetingOptions (BMMeetingOptionsId, OptionName) VALUES (8001, 'Order taken');
REPLACE INTO TourPlan (TourPlanId, EmployeeId, TourPlanDate, TourPlanName, PreferredDay, StateId, CityId, CityAreaId, CustomerTypeId, Remarks) VALUES
    (8001, 8004, '2031-03-10', 'TPN10032031', 'Monday', 1, 1, 1, 8001, 'Monday round'),
    (8002, 8005, '2031-03-11', 'TPN11032031', 'Tuesday', 1, 1, 1, 8001, 'Tuesday round');
REPLACE INTO TourPlanDetail (TourPlanDetailId, TourPlanId, BusinessPartnerId, CustomerTypeId, IsMeetingFinished) VALUES
    (8001, 8001, 8001, 8001, 1), (8002, 8001, 8002, 8001, 0), (8003, 8002, 8003, 8001, 1);
REPLACE INTO VisitDetail (VisitDetailId, TourPlanDetailId, EmployeeId, TourStartDateTime, TourReachedDestinationDateTime, TourEndDateTime, Latitude, Longitude, BMMeetingOptionId, VisitStatus, KMTravelled) VALUES
    (8001, 8001, 8004, '2031-03-10 09:00:00', NULL, NULL, '23.0225', '72.5714', NULL, 1, 0),
    (8002, 8001, 8004, NULL, '2031-03-10 09:40:00', NULL, '23.0395', '72.5660', NULL, 2, 1.950),
    (8003, 8001, 8004, NULL, NULL, '2031-03-10 10:30:00', '23.0395', '72.5660', 8001, 4, 0);
REPLACE INTO TourPlanExpense (TourplanExpenseId, EmployeeId, TourPlanId, TotalExpense, IsClaimed, DailyAllowance, Fare) VALUES
    (8001, 8004, 8001, 400, 0, 150, 250), (8002, 8005, 8002, 300, 1, 150, 150);
REPLACE INTO TourPlanOtherExpense (TourPlanOtherExpenseId, TourPlanId, ExpenseTypeId, RecieptNo, ExpenseAmount, ApprovedAmount) VALUES
    (8001, 8001, 1, 'R-8001', 100, 80);
REPLACE INTO Visit (VisitId, VisitDate, TravelMode, VehicleRegistrationNo, EmployeeId, TourPlanId) VALUES (8001, '2031-03-09', 'Car', 'GJ01AB8001', 8005, 8002);
