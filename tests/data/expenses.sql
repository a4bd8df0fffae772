-- Expenses: RM 12001 (under ZM 2) with BMs 12002 and 12003, the BM's partners, expense types (12002 inactive).
-- First-version plans of May 2032 of BM 12002: 12001 met and claimed (visit logged, other expense 12001), 12002 not met
-- yet, 12003 met and not claimed (other expense 12003), 12004 claimed (for the RM to approve, other expense 12004),
-- 12005 claimed and approved, 12006 (July) not met yet. Second-version plans of June 2032 that BM 12002 takes part in: 12010 met and claimed
-- (its visit logged by the test, other expense 12010), 12011 other field work.
REPLACE INTO EmployeeMaster (EmployeeId, EmployeeCode, FirstName, LastName, EmailId, DesignationId, ParentEmployeeId, StateId, CityId, HeadQuater) VALUES
    (12001, 'EXRM12001', 'Esha', 'Kapur', 'exrm12001@example.com', 3, 2, 1, 1, 'Ahmedabad'),
    (12002, 'EXBM12002', 'Eklavya', 'Desai', 'exbm12002@example.com', 4, 12001, 1, 1, 'Ahmedabad'),
    (12003, 'EXBM12003', 'Ela', 'Mistry', 'exbm12003@example.com', 4, 12001, 1, 1, 'Ahmedabad');
REPLACE INTO Login (LoginId, EmployeeId, DeviceID, IsFirstTimeLogin) VALUES (12001, 12001, 'device-1', 0), (12002, 12002, 'device-1', 0), (12003, 12003, 'device-1', 0);
REPLACE INTO BusinessPartnerMaster (BusinessPartnerId, BusinessPartnerCode, FirstName, LastName, FirmName, CustomerTypeId, EmployeeId, StateId, CityId, CityAreaId, IsApproved) VALUES
    (12001, 'BP12001', 'Hari', 'Shah', 'Hari Medicals', 1, 12002, 1, 1, 1, 1),
    (12002, 'BP12002', 'Isha', 'Shah', 'Isha Stores', 1, 12002, 1, 1, 1, 1);
REPLACE INTO ExpenseTypeMaster (ExpenseTypeId, ExpenseTypeName, Status) VALUES (12001, 'Toll 12001', 1), (12002, 'Courier 12002', 0);
REPLACE INTO BMMeetingOptions (BMMeetingOptionsId, OptionName) VALUES (12001, 'Order booked');
REPLACE INTO OtherFieldWork (OtherFieldWorkId, OtherFieldWorkName) VALUES (12001, 'Review meeting');
REPLACE INTO TerritoryMarketDetail (TerritoryMarketDetailId, TerritoryMarketName, EmployeeId, IsApproved) VALUES (12001, 'Market 12001', 12002, 1);
REPLACE INTO TourPlan (TourPlanId, EmployeeId, TourPlanDate, TourPlanName, TourPlanType, TerritoryMarketDetailId, OtherFieldWorkId, OtherFieldWorkRemark) VALUES
    (12001, 12002, '2032-05-10', 'EXP12001', 0, 0, 0, NULL), (12002, 12002, '2032-05-11', 'EXP12002', 0, 0, 0, NULL),
    (12003, 12002, '2032-05-12', 'EXP12003', 0, 0, 0, NULL), (12004, 12002, '2032-05-13', 'EXP12004', 0, 0, 0, NULL),
    (12005, 12002, '2032-05-14', 'EXP12005', 0, 0, 0, NULL), (12006, 12002, '2032-07-01', 'EXP12006', 0, 0, 0, NULL),
    (12010, 12002, '2032-06-10', 'EXP12010', 0, 12001, 0, NULL), (12011, 12002, '2032-06-12', 'EXP12011', 1, 0, 12001, 'Quarterly');
REPLACE INTO TourPlanDetail (TourPlanDetailId, TourPlanId, BusinessPartnerId, CustomerTypeId, IsStockist, IsMeetingFinished) VALUES
    (12001, 12001, 12001, 1, 0, 1), (12002, 12001, 12002, 1, 0, 1), (12003, 12002, 12001, 1, 0, 0),
    (12004, 12003, 12001, 1, 0, 1), (12005, 12004, 12001, 1, 0, 1), (12006, 12005, 12001, 1, 0, 1), (12007, 12006, 12001, 1, 0, 0),
    (12010, 12010, 12001, 1, 0, 1);
REPLACE INTO TourPlanEmployee (TourPlanEmployeeId, TourPlanId, EmployeeId, IsApproved) VALUES
    (12010, 12010, 12002, 1), (12011, 12010, 12001, 1), (12012, 12011, 12002, 1);
REPLACE INTO TourPlanDetailEmployee (TourPlanDetailEmployeeId, TourPlanDetailId, TourPlanId, EmployeeId, IsApproved) VALUES (12010, 12010, 12010, 12002, 1);
REPLACE INTO VisitDetail (VisitDetailId, TourPlanDetailId, EmployeeId, TourStartDateTime, TourEndDateTime, Latitude, Longitude, BMMeetingOptionId, VisitStatus, KMTravelled) VALUES
    (12001, 12001, 12002, '2032-05-10 09:00:00', NULL, '23.0225', '72.5714', NULL, 1, 0),
    (12002, 12001, 12002, NULL, '2032-05-10 10:30:00', '23.0395', '72.5660', 12001, 4, 4.5);
REPLACE INTO TourPlanExpense (TourplanExpenseId, EmployeeId, TourPlanId, TotalExpense, IsClaimed, DailyAllowance, Fare, IsApproved) VALUES
    (12001, 12002, 12001, 250, 1, 150, 200, 0), (12004, 12002, 12004, 180, 1, 150, 60, 0), (12005, 12002, 12005, 150, 1, 150, 0, 1),
    (12010, 12002, 12010, 170, 1, 120, 80, 0);
REPLACE INTO TourPlanOtherExpense (TourPlanOtherExpenseId, TourPlanId, ExpenseTypeId, RecieptNo, ExpenseAmount, ApprovedAmount, Remark, ExpenseRecieptImageName, TravelType, TravelMode, CreatedDateTime) VALUES
    (12001, 12001, 12001, 'R12001', 100, 0, 'Highway toll', '12001_12001_12002.jpg', 'Local', 'Car', '2032-05-10 18:00:00'),
    (12003, 12003, 12001, 'R12003', 30, 0, 'Toll', '', 'Local', 'Bike', '2032-05-12 18:00:00'),
    (12004, 12004, 12001, 'R12004', 30, 0, 'Toll', '', 'Local', 'Bike', '2032-05-13 18:00:00'),
    (12010, 12010, 12001, 'R12010', 50, 40, 'Parking', '', 'Local', 'Car', '2032-06-10 18:00:00');
