-- Direct orders placed by employees, invoice claims and their approval, and the tour-visit statistics.

-- Columns and tables of this part.
ALTER TABLE OrderMaster ADD COLUMN IF NOT EXISTS Remark VARCHAR(500) NULL;
ALTER TABLE OrderMaster ADD COLUMN IF NOT EXISTS OrderViaEmployee BOOL NOT NULL DEFAULT 0;
ALTER TABLE OrderMaster ADD COLUMN IF NOT EXISTS InvoiceNo VARCHAR(50) NULL;
ALTER TABLE OrderMaster ADD COLUMN IF NOT EXISTS InvoiceValue DECIMAL(18,2) NULL;
ALTER TABLE OrderMaster ADD COLUMN IF NOT EXISTS NorlavelInvoiceValue DECIMAL(18,2) NULL;
ALTER TABLE OrderMaster ADD COLUMN IF NOT EXISTS InvoiceImage VARCHAR(200) NULL;
ALTER TABLE OrderMaster ADD COLUMN IF NOT EXISTS InvoiceClaimDateTime DATETIME NULL;
ALTER TABLE OrderMaster ADD COLUMN IF NOT EXISTS ClaimApprovebyRM DATETIME NULL;
ALTER TABLE OrderMaster ADD COLUMN IF NOT EXISTS ClaimApproveByZM DATETIME NULL;
ALTER TABLE OrderMaster ADD COLUMN IF NOT EXISTS ClaimRejectbyRM DATETIME NULL;
ALTER TABLE OrderMaster ADD COLUMN IF NOT EXISTS ClaimRejectByZM DATETIME NULL;
ALTER TABLE OrderProduct ADD COLUMN IF NOT EXISTS SchemeOpted BOOL NOT NULL DEFAULT 0;
ALTER TABLE OrderProduct ADD COLUMN IF NOT EXISTS VoucherId BIGINT NULL;
ALTER TABLE OrderProduct ADD COLUMN IF NOT EXISTS SchemeId BIGINT NULL;
ALTER TABLE OrderProduct ADD COLUMN IF NOT EXISTS FreeQuantity INT NOT NULL DEFAULT 0;
ALTER TABLE OrderProduct ADD COLUMN IF NOT EXISTS VoucherCode VARCHAR(50) NULL;
ALTER TABLE ProductMaster ADD COLUMN IF NOT EXISTS ProductCode VARCHAR(50) NULL;
ALTER TABLE ProductMaster ADD COLUMN IF NOT EXISTS GST DECIMAL(5,2) NULL;
ALTER TABLE SchemeMaster ADD COLUMN IF NOT EXISTS SchemePhoto VARCHAR(200) NULL;
ALTER TABLE SchemeMaster ADD COLUMN IF NOT EXISTS SchemeDescription VARCHAR(1000) NULL;
ALTER TABLE SchemeMaster ADD COLUMN IF NOT EXISTS DivisionId BIGINT NULL;
-- A business partner of a tour plan counts as visited once its meeting is finished.
ALTER TABLE TourPlanDetail ADD COLUMN IF NOT EXISTS IsMeetingFinished BOOL NOT NULL DEFAULT 0;

-- Product divisions (the division an invoice and a scheme belong to).
CREATE TABLE IF NOT EXISTS ProductDivision (
    DivisionId BIGINT AUTO_INCREMENT PRIMARY KEY,
    Product_DivisionName VARCHAR(100) NOT NULL,
    IsActive BOOL NOT NULL DEFAULT 1
);

-- Certificates of analysis of a product.
CREATE TABLE IF NOT EXISTS ProductCOA (
    ProductCOAId BIGINT AUTO_INCREMENT PRIMARY KEY,
    ProductId BIGINT NOT NULL,
    COAFileName VARCHAR(200) NOT NULL
);

-- Products that a scheme offers.
CREATE TABLE IF NOT EXISTS SchemeProduct (
    SchemeProductId BIGINT AUTO_INCREMENT PRIMARY KEY,
    SchemeId BIGINT NOT NULL,
    ProductId BIGINT NOT NULL
);

-- The further stockists an order is sent to (the first is OrderMaster.StockistId).
CREATE TABLE IF NOT EXISTS OrderStockist (
    OrderStockistId BIGINT AUTO_INCREMENT PRIMARY KEY,
    OrderId BIGINT NOT NULL,
    StockistId BIGINT NOT NULL
);

-- An invoice claimed against an order, and its approval or rejection by the RM and the ZM.
CREATE TABLE IF NOT EXISTS OrderInvoiceImage (
    OrderInvoiceImageId BIGINT AUTO_INCREMENT PRIMARY KEY,
    OrderId BIGINT NOT NULL,
    InvoiceNo VARCHAR(100) NOT NULL,
    InvoiceValue DECIMAL(18,2) NULL,
    NorlavelInvoiceValue DECIMAL(18,2) NULL,
    InvoiceImage VARCHAR(200) NULL,
    DivisionId BIGINT NULL,
    InvoiceDate DATE NULL,
    InvoiceClaimDateTime DATETIME NULL,
    ClaimApproveByRM DATETIME NULL,
    ClaimApproveByZM DATETIME NULL,
    ClaimRejectByRM DATETIME NULL,
    ClaimRejectByZM DATETIME NULL
);

-- Territory break-ups and their fare charts are created in db/fares.sql; the head quarter a break-up belongs to.
ALTER TABLE TerritoryBreakup ADD COLUMN IF NOT EXISTS HeadQuater VARCHAR(100) NULL;

-- Direct orders.
DROP PROCEDURE IF EXISTS BusinessPartner_Confirm_PhoneNo;
DROP PROCEDURE IF EXISTS Order_Get_OrderNo_Latest;
DROP PROCEDURE IF EXISTS Order_Save_Via_App_By_BusinessPartner;
DROP PROCEDURE IF EXISTS Order_Products_PTR_Amount_Get_By_ProductId;
DROP PROCEDURE IF EXISTS Order_Products_Save_Via_App;
DROP PROCEDURE IF EXISTS Order_Stockist_Save;
DROP PROCEDURE IF EXISTS EmployeeMaster_Get_By_ParentEployeeID;
DELIMITER //
CREATE PROCEDURE BusinessPartner_Confirm_PhoneNo(IN BusinessPartnerId BIGINT, IN PhoneNo VARCHAR(20))
BEGIN
    UPDATE BusinessPartnerMaster b SET b.MobileNo = PhoneNo WHERE b.BusinessPartnerId = BusinessPartnerId;
END //

-- The order number given last ("yyyy/nnnn"), from which the next is counted.
CREATE PROCEDURE Order_Get_OrderNo_Latest()
BEGIN
    SELECT o.OrderNo FROM OrderMaster o WHERE o.OrderNo LIKE '%/%' ORDER BY o.OrderId DESC LIMIT 1;
END //

CREATE PROCEDURE Order_Save_Via_App_By_BusinessPartner(IN OrderNo VARCHAR(50), IN StockistId BIGINT, IN TotalAmount DECIMAL(18,2),
    IN Remark VARCHAR(500), IN OrderViaEmployee BOOL, IN BusinessPartnerId BIGINT, IN EmployeeId BIGINT)
BEGIN
    INSERT INTO OrderMaster (OrderNo, StockistId, TotalAmount, Remark, OrderViaEmployee, BusinessPartnerId, EmployeeId, OrderStatus)
    VALUES (OrderNo, StockistId, TotalAmount, Remark, IFNULL(OrderViaEmployee, 0), BusinessPartnerId, EmployeeId, 'Placed');
    SELECT LAST_INSERT_ID();
END //

CREATE PROCEDURE Order_Products_PTR_Amount_Get_By_ProductId(IN ProductId BIGINT)
BEGIN
    SELECT IFNULL(p.PTR, 0) FROM ProductMaster p WHERE p.ProductId = ProductId;
END //

-- Amount is the price of one unit; the line's amount is that times the quantity.
CREATE PROCEDURE Order_Products_Save_Via_App(IN OrderId BIGINT, IN ProductId BIGINT, IN Qty INT, IN Amount DECIMAL(18,2),
    IN SchemeOpted BOOL, IN VoucherId BIGINT, IN SchemeId BIGINT, IN FreeQuantity INT, IN VoucherCode VARCHAR(50))
BEGIN
    INSERT INTO OrderProduct (OrderId, ProductId, Quantity, Rate, Amount, SchemeOpted, VoucherId, SchemeId, FreeQuantity, VoucherCode)
    VALUES (OrderId, ProductId, IFNULL(Qty, 0), Amount, Amount * IFNULL(Qty, 0), IFNULL(SchemeOpted, 0), VoucherId, SchemeId,
            IFNULL(FreeQuantity, 0), VoucherCode);
END //

CREATE PROCEDURE Order_Stockist_Save(IN OrderId BIGINT, IN StockistId BIGINT)
BEGIN
    INSERT INTO OrderStockist (OrderId, StockistId) VALUES (OrderId, StockistId);
END //

-- The active employees reporting to an employee.
CREATE PROCEDURE EmployeeMaster_Get_By_ParentEployeeID(IN ParentEmployeeId BIGINT)
BEGIN
    SELECT e.EmployeeId, e.EmployeeCode, e.FirstName, e.LastName,
           CONCAT(e.FirstName, ' ', e.LastName, ' (', e.EmployeeCode, ')') AS EmployeeDetail,
           d.ShortName AS Designation, e.HeadQuater
    FROM EmployeeMaster e
    LEFT JOIN Designation d ON d.DesignationId = e.DesignationId
    WHERE e.ParentEmployeeId = ParentEmployeeId AND e.IsActive = 1
    ORDER BY e.EmployeeId;
END //
DELIMITER ;

-- Products of an order.
DROP PROCEDURE IF EXISTS Order_Product_Get_By_OrderId;
DROP PROCEDURE IF EXISTS ProductImage_Get_By_ProductId;
DROP PROCEDURE IF EXISTS Product_COA_Get_By_ProductId;
DELIMITER //
CREATE PROCEDURE Order_Product_Get_By_OrderId(IN OrderId BIGINT)
BEGIN
    SELECT op.ProductId, p.ProductCode, p.ProductName, IFNULL(p.MRP, 0) AS MRP, IFNULL(p.PTR, 0) AS PTR,
           IFNULL(op.Rate, 0) AS NetPrice, p.GST, op.Quantity AS Qty
    FROM OrderProduct op
    JOIN ProductMaster p ON p.ProductId = op.ProductId
    WHERE op.OrderId = OrderId
    ORDER BY op.OrderProductId;
END //

CREATE PROCEDURE ProductImage_Get_By_ProductId(IN ProductId BIGINT)
BEGIN
    SELECT p.ProductImageName FROM ProductMaster p WHERE p.ProductId = ProductId AND IFNULL(p.ProductImageName, '') <> '';
END //

CREATE PROCEDURE Product_COA_Get_By_ProductId(IN ProductId BIGINT)
BEGIN
    SELECT c.COAFileName FROM ProductCOA c WHERE c.ProductId = ProductId ORDER BY c.ProductCOAId;
END //
DELIMITER ;

-- Invoices and their claims.
DROP PROCEDURE IF EXISTS Order_InvoiceNo_Save;
DROP PROCEDURE IF EXISTS Order_Invoice_Claim_Get;
DROP PROCEDURE IF EXISTS Get_InvoiceImageIds_By_InvoiceNo_N_OrderId;
DROP PROCEDURE IF EXISTS Order_Invoice_Claim_Approval_Update;
DROP PROCEDURE IF EXISTS Order_Get_EmployeeId;
DELIMITER //
CREATE PROCEDURE Order_InvoiceNo_Save(IN OrderId BIGINT, IN InvoiceNo VARCHAR(100), IN InvoiceValue DECIMAL(18,2),
    IN NorlavelInvoiceValue DECIMAL(18,2), IN InvoiceImage VARCHAR(200), IN InvoiceClaimDateTime DATETIME)
BEGIN
    INSERT INTO OrderInvoiceImage (OrderId, InvoiceNo, InvoiceValue, NorlavelInvoiceValue, InvoiceImage, InvoiceDate, InvoiceClaimDateTime)
    VALUES (OrderId, InvoiceNo, InvoiceValue, NorlavelInvoiceValue, InvoiceImage, DATE(InvoiceClaimDateTime), InvoiceClaimDateTime);
    -- the order shows its latest claimed invoice
    UPDATE OrderMaster o SET o.InvoiceNo = InvoiceNo, o.InvoiceValue = InvoiceValue, o.NorlavelInvoiceValue = NorlavelInvoiceValue,
        o.InvoiceImage = InvoiceImage, o.InvoiceClaimDateTime = InvoiceClaimDateTime
    WHERE o.OrderId = OrderId;
END //

-- The invoices claimed in a month on the orders of an employee; the RM sees the claims not yet decided by an RM,
-- the ZM those an RM approved.
CREATE PROCEDURE Order_Invoice_Claim_Get(IN EmployeeId BIGINT, IN iMonth INT, IN iYear INT, IN ParentType VARCHAR(10))
BEGIN
    SELECT i.OrderInvoiceImageId, o.OrderId, o.OrderNo, i.InvoiceImage, i.InvoiceNo, i.InvoiceValue, i.NorlavelInvoiceValue,
           d.Product_DivisionName, i.InvoiceClaimDateTime, i.ClaimApproveByRM, i.ClaimApproveByZM, i.ClaimRejectByRM,
           i.ClaimRejectByZM, i.InvoiceDate
    FROM OrderInvoiceImage i
    JOIN OrderMaster o ON o.OrderId = i.OrderId
    LEFT JOIN ProductDivision d ON d.DivisionId = i.DivisionId
    WHERE o.EmployeeId = EmployeeId
      AND MONTH(i.InvoiceClaimDateTime) = iMonth AND YEAR(i.InvoiceClaimDateTime) = iYear
      AND ((ParentType = 'RM' AND i.ClaimApproveByRM IS NULL AND i.ClaimRejectByRM IS NULL)
        OR (ParentType = 'ZM' AND i.ClaimApproveByRM IS NOT NULL AND i.ClaimApproveByZM IS NULL AND i.ClaimRejectByZM IS NULL))
    ORDER BY i.InvoiceNo, i.OrderInvoiceImageId;
END //

CREATE PROCEDURE Get_InvoiceImageIds_By_InvoiceNo_N_OrderId(IN OrderId BIGINT, IN InvoiceNo VARCHAR(100))
BEGIN
    SELECT GROUP_CONCAT(i.OrderInvoiceImageId ORDER BY i.OrderInvoiceImageId) FROM OrderInvoiceImage i
    WHERE i.OrderId = OrderId AND i.InvoiceNo = InvoiceNo;
END //

-- IsApprove 1 approves the claim as the RM or the ZM (ParentType), 0 rejects it; OrderInvoieImageId 0 means every
-- invoice of the order.
CREATE PROCEDURE Order_Invoice_Claim_Approval_Update(IN OrderId BIGINT, IN ParentType VARCHAR(10), IN IsApprove INT,
    IN ClaimDateTime DATETIME, IN OrderInvoieImageId BIGINT)
BEGIN
    UPDATE OrderInvoiceImage i
    SET i.ClaimApproveByRM = IF(ParentType = 'RM' AND IsApprove = 1, ClaimDateTime, i.ClaimApproveByRM),
        i.ClaimRejectByRM = IF(ParentType = 'RM' AND IsApprove = 0, ClaimDateTime, i.ClaimRejectByRM),
        i.ClaimApproveByZM = IF(ParentType = 'ZM' AND IsApprove = 1, ClaimDateTime, i.ClaimApproveByZM),
        i.ClaimRejectByZM = IF(ParentType = 'ZM' AND IsApprove = 0, ClaimDateTime, i.ClaimRejectByZM)
    WHERE i.OrderId = OrderId AND (IFNULL(OrderInvoieImageId, 0) = 0 OR i.OrderInvoiceImageId = OrderInvoieImageId);
    -- the order shows the decision too
    UPDATE OrderMaster o
    SET o.ClaimApprovebyRM = IF(ParentType = 'RM' AND IsApprove = 1, ClaimDateTime, o.ClaimApprovebyRM),
        o.ClaimRejectbyRM = IF(ParentType = 'RM' AND IsApprove = 0, ClaimDateTime, o.ClaimRejectbyRM),
        o.ClaimApproveByZM = IF(ParentType = 'ZM' AND IsApprove = 1, ClaimDateTime, o.ClaimApproveByZM),
        o.ClaimRejectByZM = IF(ParentType = 'ZM' AND IsApprove = 0, ClaimDateTime, o.ClaimRejectByZM)
    WHERE o.OrderId = OrderId;
END //

-- The employee who took an order.
CREATE PROCEDURE Order_Get_EmployeeId(IN OrderId BIGINT)
BEGIN
    SELECT o.EmployeeId FROM OrderMaster o WHERE o.OrderId = OrderId;
END //
DELIMITER ;

-- Schemes.
DROP PROCEDURE IF EXISTS SchemeMaster_Get_4_BM;
DROP PROCEDURE IF EXISTS Scheme_Product_Details_Get_Retailer;
DELIMITER //
-- The active schemes running today.
CREATE PROCEDURE SchemeMaster_Get_4_BM()
BEGIN
    SELECT s.SchemeId, s.SchemeName, s.SchemePhoto, s.SchemeDescription, s.EligibilityPrice AS EligibilityCriteriaPrice,
           s.DivisionId, d.Product_DivisionName
    FROM SchemeMaster s
    LEFT JOIN ProductDivision d ON d.DivisionId = s.DivisionId
    WHERE s.IsActive = 1 AND (s.StartDate IS NULL OR s.StartDate <= CURDATE()) AND (s.EndDate IS NULL OR s.EndDate >= CURDATE())
    ORDER BY s.SchemeId;
END //

-- The products of the active schemes running today.
CREATE PROCEDURE Scheme_Product_Details_Get_Retailer()
BEGIN
    SELECT s.SchemeId, s.SchemeName, p.ProductId, p.ProductCode, p.ProductName, p.MRP, p.PTR, p.ProductImageName,
           s.EndDate AS ValidDate
    FROM SchemeProduct sp
    JOIN SchemeMaster s ON s.SchemeId = sp.SchemeId
    JOIN ProductMaster p ON p.ProductId = sp.ProductId
    WHERE s.IsActive = 1 AND p.IsActive = 1
      AND (s.StartDate IS NULL OR s.StartDate <= CURDATE()) AND (s.EndDate IS NULL OR s.EndDate >= CURDATE())
    ORDER BY s.SchemeId, p.ProductId;
END //
DELIMITER ;

-- Business partners, stockists and territories of a head quarter.
DROP PROCEDURE IF EXISTS BusinessPartner_Get_Distinct_Area_EmployeeWise;
DROP PROCEDURE IF EXISTS StockistMaster_Get_4_App_By_Parent;
DROP PROCEDURE IF EXISTS TourPlan_Search_BusinessPartner_By_Parent_HeadQuater;
DROP PROCEDURE IF EXISTS TerritoryBreakup_Get_By_Parent_HQ;
DROP PROCEDURE IF EXISTS tblTerritory_StandardFare_Duplicate;
DELIMITER //
CREATE PROCEDURE BusinessPartner_Get_Distinct_Area_EmployeeWise(IN EmployeeId BIGINT)
BEGIN
    SELECT DISTINCT a.CityAreaName AS AreaName
    FROM BusinessPartnerMaster b
    JOIN CityAreaMaster a ON a.CityAreaId = b.CityAreaId
    WHERE b.EmployeeId = EmployeeId AND b.IsActive = 1
    ORDER BY a.CityAreaName;
END //

-- The stockists of an employee and of the employees reporting to it; StockistId 0 means all of them.
CREATE PROCEDURE StockistMaster_Get_4_App_By_Parent(IN StockistId BIGINT, IN EmployeeId BIGINT)
BEGIN
    SELECT s.StockistId, s.StockistName, s.StockistCode, c.CityName AS AreaName, st.StateName
    FROM StockistMaster s
    LEFT JOIN EmployeeMaster e ON e.EmployeeId = s.EmployeeId
    LEFT JOIN CityMaster c ON c.CityId = s.CityId
    LEFT JOIN StateMaster st ON st.StateId = c.StateId
    WHERE s.IsActive = 1 AND (s.EmployeeId = EmployeeId OR e.ParentEmployeeId = EmployeeId)
      AND (IFNULL(StockistId, 0) = 0 OR s.StockistId = StockistId)
    ORDER BY s.StockistName;
END //

-- The business partners of an employee and of the employees reporting to it, of a customer type (0: any), best visited
-- on a day ('': any), in an area ('': any).
CREATE PROCEDURE TourPlan_Search_BusinessPartner_By_Parent_HeadQuater(IN EmployeeId BIGINT, IN CustomerType INT,
    IN BestDaytoVisit VARCHAR(20), IN AreaName VARCHAR(100))
BEGIN
    SELECT b.BusinessPartnerId, b.BusinessPartnerCode AS Code, b.FirstName, b.LastName, b.FirmName AS BusinessName,
           b.BestDaytoVisit, b.IsApproved, a.CityAreaName AS AreaName, b.CustomerTypeId, st.StateName
    FROM BusinessPartnerMaster b
    LEFT JOIN EmployeeMaster e ON e.EmployeeId = b.EmployeeId
    LEFT JOIN CityAreaMaster a ON a.CityAreaId = b.CityAreaId
    LEFT JOIN StateMaster st ON st.StateId = b.StateId
    WHERE b.IsActive = 1 AND (b.EmployeeId = EmployeeId OR e.ParentEmployeeId = EmployeeId)
      AND (IFNULL(CustomerType, 0) = 0 OR b.CustomerTypeId = CustomerType)
      AND (IFNULL(BestDaytoVisit, '') = '' OR b.BestDaytoVisit = BestDaytoVisit)
      AND (IFNULL(AreaName, '') = '' OR a.CityAreaName = AreaName)
    ORDER BY b.FirstName, b.BusinessPartnerId;
END //

-- The territory break-ups of the head quarter of the employee's parent; TerritoryBreakupId 0 means all of them,
-- another id that one.
CREATE PROCEDURE TerritoryBreakup_Get_By_Parent_HQ(IN TerritoryBreakupId BIGINT, IN EmployeeId BIGINT)
BEGIN
    SELECT t.TerritoryBreakupId, t.TerritoryBreakupName
    FROM TerritoryBreakup t
    JOIN EmployeeMaster p ON p.HeadQuater = t.HeadQuater
    JOIN EmployeeMaster e ON e.ParentEmployeeId = p.EmployeeId
    WHERE e.EmployeeId = EmployeeId AND t.IsActive = 1
      AND (IFNULL(TerritoryBreakupId, 0) = 0 OR t.TerritoryBreakupId = TerritoryBreakupId)
    ORDER BY t.TerritoryBreakupId;
END //

-- How many fares the employee already has between the two break-ups (either way round).
CREATE PROCEDURE tblTerritory_StandardFare_Duplicate(IN EmployeeId BIGINT, IN FromTerritoryBreakupId BIGINT, IN ToTerritoryBreakupId BIGINT)
BEGIN
    SELECT COUNT(*) FROM TerritoryStandardFareChart f
    WHERE f.EmployeeId = EmployeeId
      AND ((f.TerritoryBreakupId_From = FromTerritoryBreakupId AND f.TerritoryBreakupId_To = ToTerritoryBreakupId)
        OR (f.TerritoryBreakupId_From = ToTerritoryBreakupId AND f.TerritoryBreakupId_To = FromTerritoryBreakupId));
END //
DELIMITER ;

-- Leaves, holidays and attendance.
DROP PROCEDURE IF EXISTS EmployeeLeave_Details_Get_By_EmployeeId;
DROP PROCEDURE IF EXISTS EmployeeLeave_Details_Get_By_EmployeeId_V1;
DROP PROCEDURE IF EXISTS Get_Holiday_Details_StateWise_By_EmployeeID_Date_Wise;
DROP PROCEDURE IF EXISTS BM_Reports_Attendance_Statistics;
DROP PROCEDURE IF EXISTS RM_Reports_Attendance_Statistics;
DELIMITER //
-- An employee's leaves, StartDate as dd-MM-yyyy, LeaveCount the days they cover; StartDay, startMonth, iYear: the start's parts.
CREATE PROCEDURE EmployeeLeave_Details_Get_By_EmployeeId(IN EmployeeId BIGINT)
BEGIN
    SELECT l.EmployeeLeaveId, l.EmployeeId, DATE_FORMAT(l.StartDate, '%d-%m-%Y') AS StartDate,
           DATE_FORMAT(l.EndDate, '%d-%m-%Y') AS EndDate, DATEDIFF(l.EndDate, l.StartDate) + 1 AS LeaveCount, l.LeaveStatus,
           DAY(l.StartDate) AS StartDay, MONTH(l.StartDate) AS startMonth, YEAR(l.StartDate) AS iYear
    FROM EmployeeLeave l WHERE l.EmployeeId = EmployeeId ORDER BY l.StartDate;
END //

-- How many approved leaves of the employee cover the day (d-M-yyyy).
CREATE PROCEDURE EmployeeLeave_Details_Get_By_EmployeeId_V1(IN EmployeeId BIGINT, IN LeaveDate VARCHAR(20))
BEGIN
    SELECT COUNT(*) FROM EmployeeLeave l
    WHERE l.EmployeeId = EmployeeId AND l.LeaveStatus = 'Approved'
      AND STR_TO_DATE(LeaveDate, '%d-%m-%Y') BETWEEN l.StartDate AND l.EndDate;
END //

-- How many holidays of the employee's state fall on the day.
CREATE PROCEDURE Get_Holiday_Details_StateWise_By_EmployeeID_Date_Wise(IN EmployeeId BIGINT, IN iDay VARCHAR(4), IN iMonth VARCHAR(4), IN iYear VARCHAR(6))
BEGIN
    SELECT COUNT(*) FROM HolidayMaster h
    JOIN EmployeeMaster e ON e.StateId = h.StateId
    WHERE e.EmployeeId = EmployeeId
      AND h.HolidayDate = MAKEDATE(CAST(iYear AS UNSIGNED), 1) + INTERVAL (CAST(iMonth AS UNSIGNED) - 1) MONTH + INTERVAL (CAST(iDay AS UNSIGNED) - 1) DAY;
END //

-- Attendance of a day: how many business partners of the employee's tour plan of the day it met (0: absent).
CREATE PROCEDURE BM_Reports_Attendance_Statistics(IN iDay INT, IN iMonth INT, IN iYear INT, IN EmployeeId BIGINT)
BEGIN
    SELECT Employee_Day_Partners(EmployeeId, MAKEDATE(iYear, 1) + INTERVAL (iMonth - 1) MONTH + INTERVAL (iDay - 1) DAY, 1);
END //

CREATE PROCEDURE RM_Reports_Attendance_Statistics(IN iDay INT, IN iMonth INT, IN iYear INT, IN EmployeeId BIGINT)
BEGIN
    CALL BM_Reports_Attendance_Statistics(iDay, iMonth, iYear, EmployeeId);
END //
DELIMITER ;

DROP FUNCTION IF EXISTS Employee_Day_Partners;
DROP FUNCTION IF EXISTS Employee_Day_Orders;
DROP FUNCTION IF EXISTS Employee_Day_OrderValue;
DELIMITER //
-- How many business partners the employee's tour plan of the day holds (MetOnly: only those it met).
CREATE FUNCTION Employee_Day_Partners(EmployeeId BIGINT, TourDate DATE, MetOnly BOOL) RETURNS BIGINT READS SQL DATA
RETURN (SELECT COUNT(*) FROM TourPlan t JOIN TourPlanDetail d ON d.TourPlanId = t.TourPlanId
        WHERE t.EmployeeId = EmployeeId AND t.TourPlanDate = TourDate AND (NOT MetOnly OR d.IsMeetingFinished = 1)) //

-- How many orders the employee took that day, and their value.
CREATE FUNCTION Employee_Day_Orders(EmployeeId BIGINT, OrderDay DATE) RETURNS BIGINT READS SQL DATA
RETURN (SELECT COUNT(*) FROM OrderMaster o WHERE o.EmployeeId = EmployeeId AND DATE(o.OrderDate) = OrderDay) //

CREATE FUNCTION Employee_Day_OrderValue(EmployeeId BIGINT, OrderDay DATE) RETURNS DECIMAL(40,2) READS SQL DATA
RETURN (SELECT SUM(o.TotalAmount) FROM OrderMaster o WHERE o.EmployeeId = EmployeeId AND DATE(o.OrderDate) = OrderDay) //
DELIMITER ;

-- Tour-visit statistics of a day: the business partners planned (TotalBP) and visited (VisitBP), the orders taken.
DROP PROCEDURE IF EXISTS TourVisitEmployeeBusinessPartnerCount_Monthwise;
DROP PROCEDURE IF EXISTS TourVisitEmployeeBusinessPartnerCount_1Days_JoinFieldWork_By_RM;
DROP PROCEDURE IF EXISTS Employee_Tour_Visit_Statistics_DateWise;
DROP PROCEDURE IF EXISTS TourVisitEmployeeBusinessPartnerCount_1Days_By_ZM_4_RM;
DROP PROCEDURE IF EXISTS Total_BM_FINDOUT_BY_RM;
DELIMITER //
CREATE PROCEDURE TourVisitEmployeeBusinessPartnerCount_Monthwise(IN EmployeeId BIGINT, IN `Day` INT, IN `Month` INT, IN `Year` INT)
BEGIN
    DECLARE vDate DATE DEFAULT MAKEDATE(`Year`, 1) + INTERVAL (`Month` - 1) MONTH + INTERVAL (`Day` - 1) DAY;
    SELECT `Day` AS Rownumber,
           Employee_Day_Partners(EmployeeId, vDate, 0) AS TotalBP,
           Employee_Day_Partners(EmployeeId, vDate, 1) AS VisitBP,
           `Day` AS iDay, `Month` AS iMonth, `Year` AS iYear, EmployeeId AS EmployeeId,
           Employee_Day_Orders(EmployeeId, vDate) AS OrderCnt,
           Employee_Day_OrderValue(EmployeeId, vDate) AS OrderValue;
END //

-- The employee's own field work of the day: its row only when a tour plan stands on that day.
CREATE PROCEDURE TourVisitEmployeeBusinessPartnerCount_1Days_JoinFieldWork_By_RM(IN EmployeeId BIGINT, IN `Day` INT, IN `Month` INT, IN `Year` INT)
BEGIN
    IF EXISTS (SELECT 1 FROM TourPlan t WHERE t.EmployeeId = EmployeeId
               AND t.TourPlanDate = MAKEDATE(`Year`, 1) + INTERVAL (`Month` - 1) MONTH + INTERVAL (`Day` - 1) DAY) THEN
        CALL TourVisitEmployeeBusinessPartnerCount_Monthwise(EmployeeId, `Day`, `Month`, `Year`);
    END IF;
END //

CREATE PROCEDURE Employee_Tour_Visit_Statistics_DateWise(IN EmployeeId BIGINT, IN `Day` INT, IN `Month` INT, IN `Year` INT)
BEGIN
    CALL TourVisitEmployeeBusinessPartnerCount_Monthwise(EmployeeId, `Day`, `Month`, `Year`);
END //

-- One row a day for each active RM reporting to the ZM.
CREATE PROCEDURE TourVisitEmployeeBusinessPartnerCount_1Days_By_ZM_4_RM(IN EmployeeId BIGINT, IN `Day` INT, IN `Month` INT, IN `Year` INT)
BEGIN
    DECLARE vDate DATE DEFAULT MAKEDATE(`Year`, 1) + INTERVAL (`Month` - 1) MONTH + INTERVAL (`Day` - 1) DAY;
    SELECT ROW_NUMBER() OVER (ORDER BY r.EmployeeId) AS Rownumber,
           Employee_Day_Partners(r.EmployeeId, vDate, 0) AS TotalBP,
           Employee_Day_Partners(r.EmployeeId, vDate, 1) AS VisitBP,
           `Day` AS iDay, `Month` AS iMonth, `Year` AS iYear, r.EmployeeId,
           CONCAT(r.FirstName, ' ', r.LastName) AS EmpName, r.EmployeeCode,
           Employee_Day_Orders(r.EmployeeId, vDate) AS OrderCnt,
           Employee_Day_OrderValue(r.EmployeeId, vDate) AS OrderValue
    FROM EmployeeMaster r
    JOIN Designation g ON g.DesignationId = r.DesignationId
    WHERE r.ParentEmployeeId = EmployeeId AND r.IsActive = 1 AND g.ShortName = 'RM'
    ORDER BY r.EmployeeId;
END //

-- The active BMs reporting to the RM.
CREATE PROCEDURE Total_BM_FINDOUT_BY_RM(IN EmployeeId BIGINT)
BEGIN
    SELECT b.EmployeeId, b.EmployeeCode, CONCAT(b.FirstName, ' ', b.LastName) AS EmpName
    FROM EmployeeMaster b
    JOIN Designation g ON g.DesignationId = b.DesignationId
    WHERE b.ParentEmployeeId = EmployeeId AND b.IsActive = 1 AND g.ShortName = 'BM'
    ORDER BY b.EmployeeId;
END //
DELIMITER ;
