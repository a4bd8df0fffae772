-- Data of the direct-order, invoice-claim and statistics tests: a hierarchy NSM 7001 > ZM 7002 > RM 7003 > BM 7004
-- (and BM 7005 under RM 7003) in state 7001, a business partner, products, stockists, an order and its invoice,
-- a scheme, territory break-ups, a holiday, a leave and today's tour plan.
REPLACE INTO StateMaster (StateId, StateName) VALUES (7001, 'Invoice State');
REPLACE INTO EmployeeMaster (EmployeeId, EmployeeCode, FirstName, LastName, EmailId, DesignationId, ParentEmployeeId, StateId, CityId, HeadQuater) VALUES
    (7001, 'INV-NSM', 'Ina', 'Nair', 'inv-nsm@example.com', 1, NULL, 7001, 1, 'HQ-INV-N'),
    (7002, 'INV-ZM', 'Ivo', 'Zaveri', 'inv-zm@example.com', 2, 7001, 7001, 1, 'HQ-INV-Z'),
    (7003, 'INV-RM', 'Ira', 'Rao', 'inv-rm@example.com', 3, 7002, 7001, 1, 'HQ-INV-R'),
    (7004, 'INV-BM', 'Isha', 'Bose', 'inv-bm@example.com', 4, 7003, 7001, 1, 'HQ-INV-B'),
    (7005, 'INV-BM2', 'Indu', 'Basu', 'inv-bm2@example.com', 4, 7003, 7001, 1, 'HQ-INV-B');
REPLACE INTO Login (LoginId, EmployeeId, DeviceID, IsFirstTimeLogin) VALUES
    (7001, 7001, 'device-1', 0), (7002, 7002, 'device-1', 0), (7003, 7003, 'device-1', 0), (7004, 7004, 'device-1', 0), (7005, 7005, 'device-1', 0);
REPLACE INTO CityAreaMaster (CityAreaId, CityId, CityAreaName) VALUES (7001, 1, 'Invoice Market'), (7002, 1, 'Invoice Square');
REPLACE INTO BusinessPartnerMaster (BusinessPartnerId, BusinessPartnerCode, FirstName, LastName, FirmName, CustomerTypeId, EmployeeId, StateId, CityId, CityAreaId, MobileNo, BestDaytoVisit, IsApproved) VALUES
    (7001, 'INV-BP1', 'Arun', 'Kale', 'Kale Medicals', 1, 7004, 7001, 1, 7001, '9000070001', 'Monday', 1),
    (7002, 'INV-BP2', 'Bela', 'Kale', 'Bela Pharma', 1, 7005, 7001, 1, 7002, '9000070002', 'Tuesday', 0);
REPLACE INTO ProductDivision (DivisionId, Product_DivisionName) VALUES (7001, 'Invoice Division');
REPLACE INTO ProductMaster (ProductId, ProductName, ProductCode, MRP, PTR, GST, ProductImageName) VALUES
    (7001, 'Invoice Syrup', 'INV-P1', 120.00, 100.00, 12.00, 'inv-syrup.jpg'),
    (7002, 'Invoice Tablet', 'INV-P2', 60.00, 50.00, 5.00, NULL);
REPLACE INTO ProductCOA (ProductCOAId, ProductId, COAFileName) VALUES (7001, 7001, 'inv-syrup-coa.pdf');
REPLACE INTO StockistMaster (StockistId, StockistName, StockistCode, EmployeeId, CityId) VALUES
    (7001, 'Invoice Stockist', 'INV-S1', 7004, 1), (7002, 'Invoice Depot', 'INV-S2', 7004, 1);
REPLACE INTO SchemeMaster (SchemeId, SchemeName, SchemeTypeId, EligibilityPrice, StartDate, EndDate, SchemePhoto, SchemeDescription, DivisionId) VALUES
    (7001, 'Invoice Scheme', 1, 5000.00, '2020-01-01', '2099-12-31', 'inv-scheme.jpg', 'Buy more, get more', 7001);
REPLACE INTO SchemeProduct (SchemeProductId, SchemeId, ProductId) VALUES (7001, 7001, 7001);
REPLACE INTO OrderMaster (OrderId, OrderNo, BusinessPartnerId, EmployeeId, StockistId, OrderDate, TotalAmount, OrderStatus) VALUES
    (7001, 'INV/7001', 7001, 7004, 7001, NOW(), 350.00, 'Placed'),
    (7002, 'INV/7002', 7002, 7005, 7001, NOW(), 100.00, 'Placed');
REPLACE INTO OrderProduct (OrderProductId, OrderId, ProductId, Quantity, Rate, Amount) VALUES
    (7001, 7001, 7001, 2, 100.00, 200.00), (7002, 7001, 7002, 3, 50.00, 150.00);
REPLACE INTO OrderInvoiceImage (OrderInvoiceImageId, OrderId, InvoiceNo, InvoiceValue, NorlavelInvoiceValue, InvoiceImage, DivisionId, InvoiceDate, InvoiceClaimDateTime) VALUES
    (7001, 7001, 'INV-7001', 200.00, 180.00, '7001_7004.jpg', 7001, CURDATE(), NOW()),
    (7002, 7001, 'INV-7001', 150.00, 140.00, '7001_7004.jpg', NULL, CURDATE(), NOW()),
    (7003, 7002, 'INV-7002', 100.00, 90.00, '7002_7005.jpg', NULL, CURDATE(), NOW());
REPLACE INTO TerritoryBreakup (TerritoryBreakupId, TerritoryBreakupName, EmployeeId, HeadQuater) VALUES
    (7001, 'Invoice North', 7003, 'HQ-INV-R'), (7002, 'Invoice South', 7003, 'HQ-INV-R');
REPLACE INTO TerritoryStandardFareChart (StandardFareChartId, EmployeeId, TerritoryBreakupId_From, TerritoryBreakupId_To, Fare) VALUES
    (7001, 7004, 7001, 7002, 150.00);
REPLACE INTO HolidayMaster (HolidayId, HolidayName, HolidayDate, StateId) VALUES (7001, 'Invoice Day', '2025-01-14', 7001);
REPLACE INTO EmployeeLeave (EmployeeLeaveId, EmployeeId, StartDate, EndDate, LeaveStatus) VALUES (7001, 7004, '2025-01-20', '2025-01-21', 'Approved');
REPLACE INTO TourPlan (TourPlanId, EmployeeId, TourPlanDate, TourPlanStatus) VALUES
    (7001, 7004, CURDATE(), 'Approved'), (7002, 7003, CURDATE(), 'Approved');
REPLACE INTO TourPlanDetail (TourPlanDetailId, TourPlanId, BusinessPartnerId, CustomerTypeId, IsMeetingFinished) VALUES
    (7001, 7001, 7001, 1, 1), (7002, 7001, 7002, 1, 0), (7003, 7002, 7001, 1, 1);
