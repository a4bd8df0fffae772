-- Data of the scheme and business-partner order tests: RM 6001 > BM 6002, retailers 6001-6003 with their sign-ins,
-- a stockist, products, value schemes (6100, 6300), a special-product scheme, a visit, and orders of this month.
REPLACE INTO EmployeeMaster (EmployeeId, EmployeeCode, FirstName, LastName, EmailId, DesignationId, ParentEmployeeId, StateId, CityId, HeadQuater) VALUES
    (6001, 'ORD-RM', 'Omi', 'Rana', 'ord-rm@example.com', 3, NULL, 1, 1, 'Ahmedabad'),
    (6002, 'ORD-BM', 'Ojas', 'Bhatt', 'ord-bm@example.com', 4, 6001, 1, 1, 'Ahmedabad');
REPLACE INTO Login (LoginId, EmployeeId, DeviceID, IsFirstTimeLogin) VALUES (6001, 6001, 'device-1', 0), (6002, 6002, 'device-1', 0);
REPLACE INTO CustomerType (CustomerTypeId, CustomerTypeName) VALUES (6001, 'Retailer');
REPLACE INTO BusinessPartnerMaster (BusinessPartnerId, BusinessPartnerCode, FirstName, LastName, FirmName, CustomerTypeId, EmployeeId, StateId, CityId, CityAreaId, MobileNo, IsApproved) VALUES
    (6001, 'ORD-BP1', 'Om', 'Shah', 'Om Medicals', 6001, 6002, 1, 1, 1, '9600060001', 1),
    (6002, 'ORD-BP2', 'Ojal', 'Shah', 'Ojal Stores', NULL, 6002, 1, 1, 1, '9600060002', 1),
    (6003, 'ORD-BP3', 'Oshin', 'Shah', 'Oshin Pharma', 6001, 6002, 1, 1, 1, '9600060003', 1);
REPLACE INTO StockistMaster (StockistId, StockistName, EmployeeId, CityId, EmailId, MobileNo) VALUES
    (6001, 'Orders Stockist', 6002, 1, 'ord-stockist@example.com', '9600069001'), (6002, 'Orders Depot', 6002, 1, NULL, NULL);
REPLACE INTO ProductMaster (ProductId, ProductName, MRP, PTR, PTS, NetPTS, GST, ProductImageName) VALUES
    (6001, 'Orders Syrup', 150.00, 100.00, 90.00, 85.00, 12.00, 'ord-syrup.jpg'),
    (6002, 'Orders Prize Watch', 900.00, 700.00, 650.00, 640.00, 18.00, 'ord-watch.jpg'),
    (6003, 'Orders Special Cream', 300.00, 250.00, 240.00, 230.00, 12.00, 'ord-cream.jpg');
REPLACE INTO SchemeType (SchemeTypeId, SchemeTypeName) VALUES (6001, 'Scratch Card');
REPLACE INTO SchemeMaster (SchemeId, SchemeName, SchemeTypeId, EligibilityPrice, StartDate, EndDate, SchemePhoto, SchemeDescription, CustomerTypeId, SpecialProductId, IsFreeGift) VALUES
    (6001, 'Orders Watch Scheme', 6001, 6100.00, '2020-01-01', '2099-12-31', 'ord-watch-scheme.jpg', 'Order 6100, win a watch', 6001, NULL, 0),
    (6002, 'Orders Yearly Slab', 6001, 6300.00, '2020-01-01', '2099-12-31', 'ord-slab.jpg', 'Yearly slab', 6001, NULL, 0),
    (6003, 'Orders Cream Scheme', 6001, 600.00, '2020-01-01', '2099-12-31', 'ord-cream-scheme.jpg', 'Every 600 of cream, a card', NULL, 6003, 0);
REPLACE INTO SchemeProduct (SchemeProductId, SchemeId, ProductId, Quantity) VALUES (6001, 6001, 6002, 1), (6002, 6003, 6001, 2);
REPLACE INTO SchemeVouchers (VoucherId, SchemeId, VoucherCode, IsUsed) VALUES (6001, 6001, 'ORDV6001', 0);
REPLACE INTO BusinessPartnerSchemes (BusinessPartnerSchemeId, BusinessPartnerId, SchemeId, SchemeCardNumber, JoinDate) VALUES
    (6001, 6003, 6002, 'ORDCARD6001', '2020-01-01');
REPLACE INTO TourPlan (TourPlanId, EmployeeId, TourPlanDate, TourPlanStatus) VALUES (6001, 6002, CURDATE(), 'Approved');
REPLACE INTO TourPlanDetail (TourPlanDetailId, TourPlanId, BusinessPartnerId, CustomerTypeId, IsStockist) VALUES (6001, 6001, 6001, 6001, 0);
REPLACE INTO OrderMaster (OrderId, OrderNo, TourPlanDetailId, BusinessPartnerId, EmployeeId, StockistId, OrderDate, TotalAmount, OrderStatus, Remark, OrderViaEmployee, PlaceByNetPrice) VALUES
    (6001, 'ORD-6001', 6001, 6001, 6002, 6001, NOW(), 370.00, 'Pending', 'Weekly order', 1, 1),
    (6002, 'ORD-6002', NULL, 6003, NULL, 6001, NOW(), 300.00, 'Pending', 'Slab order', 0, 0),
    (6003, 'ORD-6003', NULL, 6001, 6002, 6001, NOW(), 0.00, 'Pending', 'Empty order', 1, 0);
REPLACE INTO OrderProduct (OrderProductId, OrderId, ProductId, Quantity, Rate, Amount, SchemeId) VALUES
    (6001, 6001, 6001, 2, 85.00, 170.00, NULL),
    (6002, 6001, 6002, 1, 700.00, 700.00, 6001),
    (6003, 6002, 6001, 3, 100.00, 300.00, 0);
