-- Tour plans v2: a hierarchy NSM 9001 > ZM 9002 > RM 9003 > BM 9004 (and BM 9005 under the same RM), the BM's
-- partners and stockist, a plan of the BM that the RM joins (9001, rejected for the BM), a plan of other field
-- work (9002), a plan of the BM that the RM joins with no partners yet (9003), the BM's expense claim of plan 9001 and QR codes of the BM.
REPLACE INTO EmployeeMaster (EmployeeId, EmployeeCode, FirstName, LastName, EmailId, DesignationId, ParentEmployeeId, StateId, CityId, HeadQuater) VALUES
    (9001, 'TV2NSM', 'Nila', 'Rao', 'tv2nsm@example.com', 1, NULL, 1, 1, 'Ahmedabad'),
    (9002, 'TV2ZM', 'Zubin', 'Rao', 'tv2zm@example.com', 2, 9001, 1, 1, 'Ahmedabad'),
    (9003, 'TV2RM', 'Rita', 'Rao', 'tv2rm@example.com', 3, 9002, 1, 1, 'Ahmedabad'),
    (9004, 'TV2BM', 'Bhavin', 'Rao', 'tv2bm@example.com', 4, 9003, 1, 1, 'Ahmedabad'),
    (9005, 'TV2BM2', 'Bela', 'Rao', 'tv2bm2@example.com', 4, 9003, 1, 1, 'Ahmedabad');
REPLACE INTO Login (LoginId, EmployeeId, DeviceID, IsFirstTimeLogin) VALUES
    (9001, 9001, 'device-1', 0), (9002, 9002, 'device-1', 0), (9003, 9003, 'device-1', 0), (9004, 9004, 'device-1', 0), (9005, 9005, 'device-1', 0);
REPLACE INTO BusinessPartnerMaster (BusinessPartnerId, BusinessPartnerCode, FirstName, LastName, FirmName, CustomerTypeId, EmployeeId, StateId, CityId, CityAreaId, MobileNo, BestDaytoVisit, IsApproved) VALUES
    (9001, 'BP9001', 'Anil', 'Shah', 'Anil Stores', 1, 9004, 1, 1, 1, '9000000001', 'Monday', 1),
    (9002, 'BP9002', 'Bharat', 'Shah', 'Bharat Medicals', 1, 9004, 1, 1, 1, '9000000002', 'Tuesday', 1),
    (9003, 'BP9003', 'Chetan', 'Shah', 'Chetan Agency', 1, 9004, 1, 1, NULL, '9000000003', 'Monday', 1);
REPLACE INTO StockistMaster (StockistId, StockistName, StockistCode, EmployeeId, CityId) VALUES (9001, 'Tv2 Distributors', 'ST9001', 9004, 1);
REPLACE INTO OtherFieldWork (OtherFieldWorkId, OtherFieldWorkName) VALUES (9001, 'Training');
REPLACE INTO TourPlan (TourPlanId, EmployeeId, TourPlanDate, TourPlanName, PreferredDay, TourPlanType, TerritoryMarketDetailId, OtherFieldWorkId) VALUES
    (9001, 9004, '2030-01-15', 'TP9001', 'Tuesday', 0, 0, 0),
    (9002, 9004, '2030-01-16', 'TP9002', 'Wednesday', 1, 0, 9001),
    (9003, 9004, '2030-01-17', 'TP9003', 'Thursday', 0, 0, 0);
REPLACE INTO TourPlanEmployee (TourPlanEmployeeId, TourPlanId, EmployeeId, IsApproved, Remark) VALUES
    (9001, 9001, 9004, 2, 'Add one more partner'), (9002, 9001, 9003, 0, NULL), (9003, 9002, 9004, 1, NULL),
    (9004, 9003, 9004, 1, NULL), (9005, 9003, 9003, 1, NULL);
REPLACE INTO TourPlanDetail (TourPlanDetailId, TourPlanId, BusinessPartnerId, CustomerTypeId, IsStockist, IsMeetingFinished) VALUES
    (9001, 9001, 9001, 1, 0, 0), (9002, 9001, 9002, 1, 0, 0);
REPLACE INTO TourPlanDetailEmployee (TourPlanDetailEmployeeId, TourPlanDetailId, TourPlanId, EmployeeId, IsApproved) VALUES
    (9001, 9001, 9001, 9004, 0), (9002, 9002, 9001, 9004, 0), (9003, 9001, 9001, 9003, 0);
REPLACE INTO TourPlanExpense (TourplanExpenseId, EmployeeId, TourPlanId, TotalExpense, IsClaimed) VALUES (9001, 9004, 9001, 250.00, 1);
REPLACE INTO EmployeeQRCode (QRCodeId, EmployeeId, IsScanned) VALUES ('9003-qr-open', 9003, 0), ('9003-qr-used', 9003, 1);
