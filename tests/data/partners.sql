-- Data of the business-partner tests: an RM 5001 over a BM 5002 (and a BM 5003 with no partners), their logins,
-- a customer type, partners of the BM, an order, a tour plan with one finished and one pending call.
REPLACE INTO CustomerType (CustomerTypeId, CustomerTypeName) VALUES (5001, 'Retailer');
REPLACE INTO EmployeeMaster (EmployeeId, EmployeeCode, FirstName, LastName, EmailId, DesignationId, ParentEmployeeId, StateId, CityId, HeadQuater) VALUES
    (5001, 'PRM5001', 'Parth', 'Rana', 'prm@example.com', 3, NULL, 1, 1, 'Ahmedabad'),
    (5002, 'PBM5002', 'Pooja', 'Bhatt', 'pbm@example.com', 4, 5001, 1, 1, 'Ahmedabad'),
    (5003, 'PBM5003', 'Pinal', 'Bose', 'pbm3@example.com', 4, 5001, 1, 1, 'Ahmedabad');
REPLACE INTO Login (LoginId, EmployeeId, DeviceID, IsFirstTimeLogin) VALUES (5001, 5001, 'device-1', 0), (5002, 5002, 'device-1', 0), (5003, 5003, 'device-1', 0);
REPLACE INTO BusinessPartnerMaster (BusinessPartnerId, BusinessPartnerCode, FirstName, LastName, FirmName, CustomerTypeId, EmployeeId,
    StateId, CityId, CityAreaId, EmailId, MobileNo, IsApproved, BestDaytoVisit) VALUES
    (5001, 'RE5001', 'Amit', 'Joshi', 'Joshi Medical', 5001, 5002, 1, 1, 1, 'joshi@example.com', '9000005001', 1, 'Monday'),
    (5002, 'RE5002', 'Bela', 'Kapoor', 'Kapoor Pharma', 5001, 5002, 1, 1, 1, 'kapoor@example.com', '9000005002', 0, 'Tuesday'),
    (5003, 'RE5003', 'Chetan', 'Lal', 'Lal Stores', 5001, 5002, 1, 1, NULL, 'lal@example.com', '9000005003', 1, 'Monday'),
    (5004, 'RE5004', 'Dev', 'Mistry', 'Mistry Chemists', 5001, 5002, 1, 1, 1, 'mistry@example.com', '9000005004', 0, 'Friday'),
    (5005, 'RE5005', 'Esha', 'Nair', 'Nair Medicos', 5001, 5002, 1, 1, 1, 'nair@example.com', '9000005005', 0, 'Friday');
REPLACE INTO OrderMaster (OrderId, OrderNo, BusinessPartnerId, EmployeeId, OrderDate, TotalAmount, OrderStatus) VALUES
    (5001, 'P/5001', 5003, 5002, '2025-03-10 11:00:00', 1500.00, 'Placed');
REPLACE INTO TourPlan (TourPlanId, EmployeeId, TourPlanDate, TourPlanName) VALUES (5001, 5002, '2025-03-10', 'Navrangpura beat');
REPLACE INTO TourPlanDetail (TourPlanDetailId, TourPlanId, BusinessPartnerId, CustomerTypeId, IsMeetingFinished) VALUES
    (5001, 5001, 5001, 5001, 1), (5002, 5001, 5002, 5001, 0);
REPLACE INTO HQMaster (HQId, HQName, HQCode) VALUES (5001, 'Ahmedabad', 'AMD');
UPDATE EmployeeMaster SET HeadQuaterId = 5001 WHERE EmployeeId = 5001;
DELETE FROM HQLocation WHERE EmployeeId = 5001;
