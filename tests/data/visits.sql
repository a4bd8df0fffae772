-- Visits, notifications and visit statistics: NSM 11001 > ZM 11002 > RM 11003 > BMs 11004, 11005, in a state of their
-- own (11001, so its holiday touches no one else); their partners, products on a running scheme, a stockist of the head
-- quarter, patches, break-ups, notifications and a pop-up message.
REPLACE INTO StateMaster (StateId, StateName) VALUES (11001, 'Visit State');
REPLACE INTO CustomerType (CustomerTypeId, CustomerTypeName) VALUES (11001, 'Visit Chemist');
REPLACE INTO EmployeeMaster (EmployeeId, EmployeeCode, FirstName, LastName, EmailId, DesignationId, ParentEmployeeId, StateId, CityId, HeadQuater) VALUES
    (11001, 'VNSM11001', 'Neha', 'Vyas', 'v11001@example.com', 1, NULL, 11001, 1, 'Visitpur'),
    (11002, 'VZM11002', 'Zubin', 'Vora', 'v11002@example.com', 2, 11001, 11001, 1, 'Visitpur'),
    (11003, 'VRM11003', 'Rina', 'Vaid', 'v11003@example.com', 3, 11002, 11001, 1, 'Visitpur'),
    (11004, 'VBM11004', 'Bhavin', 'Vasa', 'v11004@example.com', 4, 11003, 11001, 1, 'Visitpur'),
    (11005, 'VBM11005', 'Bela', 'Virani', 'v11005@example.com', 4, 11003, 11001, 1, 'Visitpur');
REPLACE INTO Login (LoginId, EmployeeId, DeviceID, IsFirstTimeLogin) VALUES
    (11001, 11001, 'device-1', 0), (11002, 11002, 'device-1', 0), (11003, 11003, 'device-1', 0), (11004, 11004, 'device-1', 0), (11005, 11005, 'device-1', 0);
REPLACE INTO BusinessPartnerMaster (BusinessPartnerId, BusinessPartnerCode, FirstName, LastName, FirmName, CustomerTypeId, EmployeeId, StateId, CityId, CityAreaId, MobileNo, IsApproved) VALUES
    (11001, 'VBP11001', 'Asha', 'Vakil', 'Visit Pharma', 11001, 11004, 11001, 1, 1, '9000011001', 1),
    (11002, 'VBP11002', 'Bipin', 'Vyas', 'Vyas Medicals', 11001, 11005, 11001, 1, 1, '9000011002', 0),
    (11003, 'VBP11003', 'Chetan', 'Vadher', 'Vadher Chemists', 11001, 11004, 11001, 1, 1, '9000011003', 1);
REPLACE INTO ProductCategory (CategoryId, CategoryName) VALUES (11001, 'Visit Tablets');
REPLACE INTO ProductBrand (BrandId, BrandName) VALUES (11001, 'Visitol');
REPLACE INTO ProductMaster (ProductId, ProductName, ProductCode, CategoryId, BrandId, MRP, PTR, Pack) VALUES
    (11001, 'Visitol 500', 'VP11001', 11001, 11001, 120, 100, '10x10'),
    (11002, 'Visitol Syrup', 'VP11002', 11001, 11001, 80, 60, '100 ml');
REPLACE INTO ProductCOA (ProductCOAId, ProductId, COAFileName) VALUES (11001, 11001, 'coa-11001.pdf');
REPLACE INTO SchemeType (SchemeTypeId, SchemeTypeName) VALUES (11001, 'Visit Free Goods');
REPLACE INTO SchemeMaster (SchemeId, SchemeName, SchemeTypeId, EligibilityPrice, StartDate, EndDate, SchemePhoto, SchemeDescription) VALUES
    (11001, 'Visit Ten Plus One', 11001, 1000, '2020-01-01', '2099-12-31', 'visit-11001.png', 'One free in ten'),
    (11002, 'Visit Expired', 11001, 500, '2020-01-01', '2020-12-31', NULL, 'Over');
REPLACE INTO SchemeProduct (SchemeProductId, SchemeId, ProductId, Quantity, FreeQuantity) VALUES (11001, 11001, 11001, 10, 1);
REPLACE INTO StockistMaster (StockistId, StockistName, StockistCode, EmployeeId, CityId, HeadQuater) VALUES
    (11001, 'Visitpur Distributors', 'VST11001', 11004, 1, 'Visitpur');
REPLACE INTO TerritoryMarketDetail (TerritoryMarketDetailId, TerritoryMarketName, EmployeeId, IsApproved) VALUES
    (11001, 'Visit Market East', 11004, 1), (11002, 'Visit Market West', 11004, 1);
REPLACE INTO TerritoryBreakup (TerritoryBreakupId, TerritoryBreakupName, EmployeeId, StateId, CityId, IsApproved) VALUES
    (11001, 'Visit North', 11004, 11001, 1, 1), (11002, 'Visit South', 11004, 11001, 1, 1), (11003, 'Visit Hills', 11004, 11001, 1, 1);
REPLACE INTO TerritoryStandardFareChart (StandardFareChartId, EmployeeId, TerritoryBreakupId_From, TerritoryBreakupId_To) VALUES (11001, 11004, 11001, 11002);
REPLACE INTO NotificationDetails (MessageId, SenderEmployeeId, MessageText, EventName, ReceiverEmployeeId, Status, CreatedDateTime) VALUES
    (11001, 11003, 'Plan approved', 'approved your tour plan', 11004, 'Unread', '2031-01-02 10:00:00'),
    (11002, 11003, 'Plan rejected', 'rejected your tour plan', 11004, 'Unread', '2031-01-01 10:00:00');
REPLACE INTO PopUpMessage (MessageId, Description) VALUES (11001, 'Visit policy updated');
REPLACE INTO HolidayMaster (HolidayId, HolidayName, HolidayDate, StateId) VALUES (11001, 'Visit Day', '2031-01-15', 11001);
REPLACE INTO EmployeeLeave (EmployeeLeaveId, EmployeeId, StartDate, EndDate, LeaveStatus) VALUES (11001, 11005, '2031-01-16', '2031-01-16', 'Approved');
-- BM 11004's plan of 10 January 2031: partner 11001 not met yet (RM 11003 joined that visit), partner 11003 met.
REPLACE INTO TourPlan (TourPlanId, EmployeeId, TourPlanDate, TourPlanName) VALUES (11001, 11004, '2031-01-10', 'Visit plan 11001');
REPLACE INTO TourPlanDetail (TourPlanDetailId, TourPlanId, BusinessPartnerId, CustomerTypeId, IsMeetingFinished) VALUES
    (11001, 11001, 11001, 11001, 0), (11002, 11001, 11003, 11001, 1);
REPLACE INTO VisitEmployeeDetail (VisitEmployeeDetailId, TourPlanDetailId, EmployeeId) VALUES (11001, 11001, 11003), (11002, 11001, 11004);
