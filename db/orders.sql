-- Schemes and business-partner orders: scheme lists and scratch-card schemes by order value, orders placed by
-- employees and business partners and their history, a business partner's target slabs, and the checks and sign-in
-- of a business partner an RM registers.

-- Columns and tables of this part.
ALTER TABLE SchemeMaster ADD COLUMN IF NOT EXISTS CustomerTypeId INT NULL;
ALTER TABLE SchemeMaster ADD COLUMN IF NOT EXISTS SpecialProductId BIGINT NULL;
ALTER TABLE SchemeMaster ADD COLUMN IF NOT EXISTS IsFreeGift BOOL NOT NULL DEFAULT 0;

ALTER TABLE SchemeProduct ADD COLUMN IF NOT EXISTS Quantity INT NOT NULL DEFAULT 1;

ALTER TABLE ProductMaster ADD COLUMN IF NOT EXISTS PTS DECIMAL(18,2) NULL;
ALTER TABLE ProductMaster ADD COLUMN IF NOT EXISTS NetPTS DECIMAL(18,2) NULL;

ALTER TABLE StockistMaster ADD COLUMN IF NOT EXISTS EmailId VARCHAR(200) NULL;

ALTER TABLE OrderMaster ADD COLUMN IF NOT EXISTS TourPlanDetailId BIGINT NULL;
ALTER TABLE OrderMaster ADD COLUMN IF NOT EXISTS OrderStatusId INT NULL;
ALTER TABLE OrderMaster ADD COLUMN IF NOT EXISTS IsOrderFinished BOOL NOT NULL DEFAULT 0;
ALTER TABLE OrderMaster ADD COLUMN IF NOT EXISTS PlaceByNetPrice BOOL NOT NULL DEFAULT 0;

CREATE TABLE IF NOT EXISTS SchemeType (
    SchemeTypeId INT AUTO_INCREMENT PRIMARY KEY,
    SchemeTypeName VARCHAR(100) NOT NULL
);

-- The voucher codes of a scheme's scratch cards.
CREATE TABLE IF NOT EXISTS SchemeVouchers (
    VoucherId BIGINT AUTO_INCREMENT PRIMARY KEY,
    SchemeId BIGINT NOT NULL,
    VoucherCode VARCHAR(100) NOT NULL,
    IsUsed BOOL NOT NULL DEFAULT 0
);

-- The schemes a business partner has joined; the scheme's eligibility price is its yearly target.
CREATE TABLE IF NOT EXISTS BusinessPartnerSchemes (
    BusinessPartnerSchemeId BIGINT AUTO_INCREMENT PRIMARY KEY,
    BusinessPartnerId BIGINT NOT NULL,
    SchemeId BIGINT NOT NULL,
    SchemeCardNumber VARCHAR(50) NULL,
    JoinDate DATETIME NULL,
    IsCompleted BOOL NOT NULL DEFAULT 0
);

DROP PROCEDURE IF EXISTS BusinessPartner_CustomerType_Get_By_BusinessPartnerId;
DROP PROCEDURE IF EXISTS SchemeMaster_Get_4_BusinessPartner;
DROP PROCEDURE IF EXISTS SchemeMaster_Get_By_EligibilityPrice_min_max;
DROP PROCEDURE IF EXISTS SchemeMaster_Get_By_EligibilityPrice;
DROP PROCEDURE IF EXISTS SchemeMaster_Get_By_EligibilityPrice_MultiOption;
DROP PROCEDURE IF EXISTS SchemeMaster_Get_By_SpecialProductId;
DROP PROCEDURE IF EXISTS Scheme_Product_Get_By_SchemeId;
DROP PROCEDURE IF EXISTS SchemeVouchers_Get_By_SchemeId_V26092019;
DROP PROCEDURE IF EXISTS BusinessPartner_Target_remaining_year_month_weekwise;
DROP PROCEDURE IF EXISTS BusinessPartner_Schemes_Save;
DROP PROCEDURE IF EXISTS BusinessPartner_Confirm_PhoneNo_Via_TourPlanDetailId;
DROP PROCEDURE IF EXISTS Order_Save_Via_App;
DROP PROCEDURE IF EXISTS Order_Products_Get_By_OrderId;
DROP PROCEDURE IF EXISTS GETOrder_Gift_Product_Detail_By_OrderId;
DROP PROCEDURE IF EXISTS Order_Get_By_BusinessPartnerId;
DROP PROCEDURE IF EXISTS Order_Get_By_EmployeeId_N_BusinessPartnerId;
DROP PROCEDURE IF EXISTS BusinessPartnerMaster_CheckDuplicate_BName_N_MobileNo;
DROP PROCEDURE IF EXISTS BusinessPartner_Login_Save;
DELIMITER //

-- Schemes ------------------------------------------------------------------------------------------------------

CREATE PROCEDURE BusinessPartner_CustomerType_Get_By_BusinessPartnerId(IN BusinessPartnerId BIGINT)
BEGIN
    SELECT IFNULL(b.CustomerTypeId, 0) FROM BusinessPartnerMaster b WHERE b.BusinessPartnerId = BusinessPartnerId;
END //

-- Active schemes running today for the partner's customer type (or for every type).
CREATE PROCEDURE SchemeMaster_Get_4_BusinessPartner(IN CustomerTypeId INT, IN BusinessPartnerId BIGINT)
BEGIN
    SELECT s.SchemeId, s.SchemeName, s.SchemeDescription, s.SchemePhoto, s.EligibilityPrice AS EligibilityCriteriaPrice,
           s.StartDate AS ValidFrom, s.EndDate AS ValidTo, s.SchemeTypeId, t.SchemeTypeName
    FROM SchemeMaster s
    LEFT JOIN SchemeType t ON t.SchemeTypeId = s.SchemeTypeId
    WHERE s.IsActive = 1 AND CURDATE() BETWEEN s.StartDate AND s.EndDate
      AND (s.CustomerTypeId IS NULL OR s.CustomerTypeId = CustomerTypeId)
    ORDER BY s.SchemeId;
END //

-- The distinct eligibility prices of the running value schemes, lowest first.
CREATE PROCEDURE SchemeMaster_Get_By_EligibilityPrice_min_max()
BEGIN
    SELECT DISTINCT s.EligibilityPrice FROM SchemeMaster s
    WHERE s.IsActive = 1 AND s.SpecialProductId IS NULL AND s.EligibilityPrice > 0
      AND (s.StartDate IS NULL OR s.StartDate <= CURDATE()) AND (s.EndDate IS NULL OR s.EndDate >= CURDATE())
    ORDER BY s.EligibilityPrice;
END //

-- The running value schemes of the highest eligibility price that the given value reaches.
CREATE PROCEDURE SchemeMaster_Get_By_EligibilityPrice(IN EligibilityPrice DECIMAL(18,2))
BEGIN
    SELECT s.SchemeId, s.SchemeName, s.SchemeDescription, s.SchemePhoto, s.EligibilityPrice AS EligibilityCriteriaPrice
    FROM SchemeMaster s
    WHERE s.IsActive = 1 AND s.SpecialProductId IS NULL
      AND (s.StartDate IS NULL OR s.StartDate <= CURDATE()) AND (s.EndDate IS NULL OR s.EndDate >= CURDATE())
      AND s.EligibilityPrice = (SELECT MAX(m.EligibilityPrice) FROM SchemeMaster m
                                WHERE m.IsActive = 1 AND m.SpecialProductId IS NULL AND m.EligibilityPrice > 0
                                  AND (m.StartDate IS NULL OR m.StartDate <= CURDATE()) AND (m.EndDate IS NULL OR m.EndDate >= CURDATE())
                                  AND m.EligibilityPrice <= EligibilityPrice)
    ORDER BY s.SchemeId;
END //

-- Every running value scheme the given value reaches, highest price first.
CREATE PROCEDURE SchemeMaster_Get_By_EligibilityPrice_MultiOption(IN EligibilityPrice DECIMAL(18,2))
BEGIN
    SELECT s.SchemeId, s.SchemeName, s.SchemeDescription, s.SchemePhoto, s.EligibilityPrice AS EligibilityCriteriaPrice
    FROM SchemeMaster s
    WHERE s.IsActive = 1 AND s.SpecialProductId IS NULL AND s.EligibilityPrice > 0 AND s.EligibilityPrice <= EligibilityPrice
      AND (s.StartDate IS NULL OR s.StartDate <= CURDATE()) AND (s.EndDate IS NULL OR s.EndDate >= CURDATE())
    ORDER BY s.EligibilityPrice DESC, s.SchemeId;
END //

-- The running schemes earned by buying a given product.
CREATE PROCEDURE SchemeMaster_Get_By_SpecialProductId(IN ProductId BIGINT)
BEGIN
    SELECT s.SchemeId, s.SchemeName, s.SchemeDescription, s.SchemePhoto, s.EligibilityPrice AS EligibilityCriteriaPrice,
           s.IsFreeGift AS isFreeGift
    FROM SchemeMaster s
    WHERE s.IsActive = 1 AND s.SpecialProductId = ProductId AND s.EligibilityPrice > 0
      AND (s.StartDate IS NULL OR s.StartDate <= CURDATE()) AND (s.EndDate IS NULL OR s.EndDate >= CURDATE())
    ORDER BY s.EligibilityPrice DESC, s.SchemeId;
END //

CREATE PROCEDURE Scheme_Product_Get_By_SchemeId(IN SchemeId BIGINT)
BEGIN
    SELECT sp.ProductId, p.ProductName, p.ProductImageName, p.MRP, sp.Quantity
    FROM SchemeProduct sp
    JOIN ProductMaster p ON p.ProductId = sp.ProductId
    WHERE sp.SchemeId = SchemeId
    ORDER BY sp.SchemeProductId;
END //

-- The unused voucher codes of a scheme.
CREATE PROCEDURE SchemeVouchers_Get_By_SchemeId_V26092019(IN SchemeId BIGINT)
BEGIN
    SELECT v.VoucherId AS VoucheId, v.VoucherCode FROM SchemeVouchers v
    WHERE v.SchemeId = SchemeId AND v.IsUsed = 0
    ORDER BY v.VoucherId;
END //

-- For each scheme the partner has joined: the yearly target (the scheme's eligibility price), what remains of it
-- after this year's orders, the monthly target (a twelfth) and what remains after this month's orders, the weekly
-- target (a fifty-second).
CREATE PROCEDURE BusinessPartner_Target_remaining_year_month_weekwise(IN BusinessPartnerId BIGINT)
BEGIN
    SELECT s.EligibilityPrice AS YearTarget,
           GREATEST(s.EligibilityPrice - IFNULL((SELECT SUM(o.TotalAmount) FROM OrderMaster o
               WHERE o.BusinessPartnerId = bs.BusinessPartnerId AND YEAR(o.OrderDate) = YEAR(CURDATE())), 0), 0) AS RemainYearTarget,
           ROUND(s.EligibilityPrice / 12, 2) AS MonthTarget,
           GREATEST(ROUND(s.EligibilityPrice / 12, 2) - IFNULL((SELECT SUM(o.TotalAmount) FROM OrderMaster o
               WHERE o.BusinessPartnerId = bs.BusinessPartnerId AND YEAR(o.OrderDate) = YEAR(CURDATE())
                 AND MONTH(o.OrderDate) = MONTH(CURDATE())), 0), 0) AS RemainMonthTarget,
           ROUND(s.EligibilityPrice / 52, 2) AS WeekTarget,
           s.SchemeId
    FROM BusinessPartnerSchemes bs
    JOIN SchemeMaster s ON s.SchemeId = bs.SchemeId
    WHERE bs.BusinessPartnerId = BusinessPartnerId
    ORDER BY bs.BusinessPartnerSchemeId;
END //

CREATE PROCEDURE BusinessPartner_Schemes_Save(IN BusinessPartnerId BIGINT, IN SchemeId BIGINT, IN SchemeCardNumber VARCHAR(50),
                                              IN JoinDate DATETIME, IN IsCompleted BOOL)
BEGIN
    INSERT INTO BusinessPartnerSchemes (BusinessPartnerId, SchemeId, SchemeCardNumber, JoinDate, IsCompleted)
    VALUES (BusinessPartnerId, SchemeId, SchemeCardNumber, JoinDate, IFNULL(IsCompleted, 0));
    SELECT LAST_INSERT_ID();
END //

-- Orders -------------------------------------------------------------------------------------------------------

-- The phone number confirmed on a visit becomes the visited partner's mobile number.
CREATE PROCEDURE BusinessPartner_Confirm_PhoneNo_Via_TourPlanDetailId(IN TourPlanDetailId BIGINT, IN Phone1 VARCHAR(20))
BEGIN
    UPDATE BusinessPartnerMaster b JOIN TourPlanDetail t ON t.BusinessPartnerId = b.BusinessPartnerId
    SET b.MobileNo = Phone1
    WHERE t.TourPlanDetailId = TourPlanDetailId;
END //

-- An order an employee takes on a tour-plan visit: the partner is the one of the visit.
CREATE PROCEDURE Order_Save_Via_App(IN OrderNo VARCHAR(50), IN TourPlanDetailId BIGINT, IN EmployeeId BIGINT, IN StockistId BIGINT,
                                    IN TotalAmount DECIMAL(18,2), IN Remark VARCHAR(500), IN OrderViaEmployee BOOL)
BEGIN
    INSERT INTO OrderMaster (OrderNo, TourPlanDetailId, BusinessPartnerId, EmployeeId, StockistId, TotalAmount, Remark,
                             OrderViaEmployee, OrderStatusId, OrderStatus)
    SELECT OrderNo, TourPlanDetailId, (SELECT t.BusinessPartnerId FROM TourPlanDetail t WHERE t.TourPlanDetailId = TourPlanDetailId),
           EmployeeId, StockistId, TotalAmount, Remark, IFNULL(OrderViaEmployee, 1), 1, 'Pending';
    SELECT LAST_INSERT_ID();
END //

-- The ordered products of an order (scheme prizes are its gifts).
CREATE PROCEDURE Order_Products_Get_By_OrderId(IN OrderId BIGINT)
BEGIN
    SELECT op.OrderProductId, op.OrderId, op.ProductId, p.ProductName, p.ProductImageName, op.Quantity AS Qty,
           IFNULL(p.MRP, 0) AS MRP, IFNULL(p.PTR, 0) AS PTR, IFNULL(p.PTS, 0) AS PTS, IFNULL(p.NetPTS, 0) AS NetPTS,
           IFNULL(p.GST, 0) AS GST, IFNULL(op.Rate, 0) AS Rate, IFNULL(op.Amount, 0) AS Amount, op.FreeQuantity, o.PlaceByNetPrice
    FROM OrderProduct op
    JOIN OrderMaster o ON o.OrderId = op.OrderId
    JOIN ProductMaster p ON p.ProductId = op.ProductId
    WHERE op.OrderId = OrderId AND IFNULL(op.SchemeId, 0) = 0
    ORDER BY op.OrderProductId;
END //

-- The scheme prizes of an order.
CREATE PROCEDURE GETOrder_Gift_Product_Detail_By_OrderId(IN OrderId BIGINT)
BEGIN
    SELECT p.ProductName, op.Quantity AS Qty
    FROM OrderProduct op
    JOIN ProductMaster p ON p.ProductId = op.ProductId
    WHERE op.OrderId = OrderId AND IFNULL(op.SchemeId, 0) > 0
    ORDER BY op.OrderProductId;
END //

-- A partner's orders of a month.
CREATE PROCEDURE Order_Get_By_BusinessPartnerId(IN BusinessPartnerId BIGINT, IN Month INT, IN Year INT)
BEGIN
    SELECT o.OrderId, o.OrderNo, o.OrderDate AS CreatedDateTime, o.TotalAmount, o.OrderStatusId, o.OrderStatus AS OrderStatusName,
           o.Remark, o.StockistId, s.StockistName, o.OrderViaEmployee
    FROM OrderMaster o
    LEFT JOIN StockistMaster s ON s.StockistId = o.StockistId
    WHERE o.BusinessPartnerId = BusinessPartnerId AND MONTH(o.OrderDate) = Month AND YEAR(o.OrderDate) = Year
    ORDER BY o.OrderId DESC;
END //

-- The orders an employee took from a partner in a month, with the visit, stockist, partner and invoice claim.
CREATE PROCEDURE Order_Get_By_EmployeeId_N_BusinessPartnerId(IN EmployeeId BIGINT, IN BusinessPartnerId BIGINT, IN iMonth INT, IN iYear INT)
BEGIN
    SELECT o.OrderId, o.OrderDate AS CreatedDateTime, o.ClaimApprovebyRM, o.ClaimApproveByZM, o.ClaimRejectbyRM, o.ClaimRejectByZM,
           o.InvoiceClaimDateTime, o.OrderNo, o.StockistId, o.TotalAmount, o.OrderStatusId, o.OrderStatus AS OrderStatusName,
           o.IsOrderFinished, o.Remark, o.OrderViaEmployee, s.StockistName, s.EmailId AS Email, s.MobileNo AS ContactNo,
           o.TourPlanDetailId, o.EmployeeId, DATE_FORMAT(tp.TourPlanDate, '%d/%m/%Y') AS TourPlanName, o.BusinessPartnerId,
           b.BusinessPartnerCode AS Code, b.FirstName, b.LastName, ct.CustomerTypeName, b.FirmName AS BusinessName,
           a.CityAreaName AS AreaName, o.InvoiceNo, IFNULL(td.IsStockist, 0) AS IsStockist, o.InvoiceValue, o.NorlavelInvoiceValue,
           o.InvoiceImage, o.PlaceByNetPrice
    FROM OrderMaster o
    LEFT JOIN StockistMaster s ON s.StockistId = o.StockistId
    LEFT JOIN TourPlanDetail td ON td.TourPlanDetailId = o.TourPlanDetailId
    LEFT JOIN TourPlan tp ON tp.TourPlanId = td.TourPlanId
    LEFT JOIN BusinessPartnerMaster b ON b.BusinessPartnerId = o.BusinessPartnerId
    LEFT JOIN CustomerType ct ON ct.CustomerTypeId = b.CustomerTypeId
    LEFT JOIN CityAreaMaster a ON a.CityAreaId = b.CityAreaId
    WHERE o.EmployeeId = EmployeeId AND o.BusinessPartnerId = BusinessPartnerId
      AND MONTH(o.OrderDate) = iMonth AND YEAR(o.OrderDate) = iYear
    ORDER BY o.OrderId DESC;
END //

-- Business partners registered from the app ---------------------------------------------------------------------

-- How many other active partners have this business name and mobile number.
CREATE PROCEDURE BusinessPartnerMaster_CheckDuplicate_BName_N_MobileNo(IN BusinessPartnerId BIGINT, IN BusinessName VARCHAR(200), IN Phone1 VARCHAR(20))
BEGIN
    SELECT COUNT(*) FROM BusinessPartnerMaster b
    WHERE b.IsActive = 1 AND b.FirmName = BusinessName AND b.MobileNo = Phone1 AND b.BusinessPartnerId <> IFNULL(BusinessPartnerId, 0);
END //

-- A partner's sign-in: its password, set afresh and to be changed at first sign-in.
CREATE PROCEDURE BusinessPartner_Login_Save(IN BusinessPartnerId BIGINT, IN Password VARCHAR(200), IN Remark VARCHAR(500))
BEGIN
    UPDATE BusinessPartnerMaster b SET b.Password = Password, b.IsFirstTimeLogin = 1 WHERE b.BusinessPartnerId = BusinessPartnerId;
END //

DELIMITER ;
