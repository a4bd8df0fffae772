-- Visits (visit.svc): whom the employee met, the photos of the order booked (POB), the products shown and the
-- partner's wish list; notifications and pop-up messages; the tour-visit statistics of an employee and of a team
-- (a partner of a plan counts as visited once its meeting is finished, as in invoices.sql).
ALTER TABLE TourPlanDetail ADD COLUMN IF NOT EXISTS IsMeetingWithOwner BOOL NOT NULL DEFAULT 0;
ALTER TABLE TourPlanDetail ADD COLUMN IF NOT EXISTS VisitMeetingPersonName VARCHAR(200) NULL;

-- Photos taken at a visit to a plan's partner.
CREATE TABLE IF NOT EXISTS VisitPOBPhoto (
    VisitPOBPhotoId BIGINT AUTO_INCREMENT PRIMARY KEY,
    TourPlanDetailId BIGINT NOT NULL,
    EmployeeId BIGINT NOT NULL,
    RetailerPhotoName VARCHAR(300) NULL,
    PhotoType VARCHAR(50) NULL,
    CreatedDate DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
);

-- Products shown to a partner at a visit: its certificate, the video and how long it ran, the image.
CREATE TABLE IF NOT EXISTS VisitProductShowcase (
    VisitProductShowcaseId BIGINT AUTO_INCREMENT PRIMARY KEY,
    TourPlanDetailId BIGINT NOT NULL,
    EmployeeId BIGINT NOT NULL,
    ProductId BIGINT NOT NULL,
    COAName VARCHAR(200) NULL,
    VideoId VARCHAR(100) NULL,
    VideoStartTime VARCHAR(50) NULL,
    VideoEndTime VARCHAR(50) NULL,
    ImageName VARCHAR(200) NULL,
    CreatedDate DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
);

-- ===================== A visit to a plan's partner =====================
DROP PROCEDURE IF EXISTS Visit_Detail_Meeting_With_Save;
DROP PROCEDURE IF EXISTS Visit_Detail_POB_Photos_Save;
DROP PROCEDURE IF EXISTS Visit_Detail_Product_Showcase_Save;
DROP PROCEDURE IF EXISTS Product_Wishlist_Save;
DROP PROCEDURE IF EXISTS Product_Wishlist_Delete;
DROP PROCEDURE IF EXISTS Product_Wishlist_Get_By_BusinessPartnerId;
DELIMITER //
CREATE PROCEDURE Visit_Detail_Meeting_With_Save(IN VisitMeetingPersonName VARCHAR(200), IN IsMeetingWithOwner BOOL, IN TourPlanDetailId BIGINT)
BEGIN
    UPDATE TourPlanDetail d SET d.VisitMeetingPersonName = VisitMeetingPersonName, d.IsMeetingWithOwner = IFNULL(IsMeetingWithOwner, 0)
    WHERE d.TourPlanDetailId = TourPlanDetailId;
END //

CREATE PROCEDURE Visit_Detail_POB_Photos_Save(IN TourPlanDetailId BIGINT, IN RetailerPhotoName VARCHAR(300), IN EmployeeId BIGINT, IN PhotoType VARCHAR(50))
BEGIN
    INSERT INTO VisitPOBPhoto (TourPlanDetailId, EmployeeId, RetailerPhotoName, PhotoType)
    VALUES (TourPlanDetailId, EmployeeId, RetailerPhotoName, PhotoType);
    SELECT LAST_INSERT_ID();
END //

CREATE PROCEDURE Visit_Detail_Product_Showcase_Save(IN TourPlanDetailId BIGINT, IN EmployeeId BIGINT, IN ProductId BIGINT,
    IN COAName VARCHAR(200), IN VideoId VARCHAR(100), IN VideoStartTime VARCHAR(50), IN VideoEndTime VARCHAR(50), IN ImageName VARCHAR(200))
BEGIN
    INSERT INTO VisitProductShowcase (TourPlanDetailId, EmployeeId, ProductId, COAName, VideoId, VideoStartTime, VideoEndTime, ImageName)
    VALUES (TourPlanDetailId, EmployeeId, ProductId, COAName, VideoId, VideoStartTime, VideoEndTime, ImageName);
    SELECT LAST_INSERT_ID();
END //

-- A product is on a partner's wish list once.
CREATE PROCEDURE Product_Wishlist_Save(IN BusinessPartnerId BIGINT, IN EmployeeId BIGINT, IN TourPlanDetailId BIGINT, IN ProductId BIGINT)
BEGIN
    INSERT INTO ProductWishlist (BusinessPartnerId, EmployeeId, TourPlanDetailId, ProductId)
    SELECT BusinessPartnerId, EmployeeId, TourPlanDetailId, ProductId FROM DUAL
    WHERE NOT EXISTS (SELECT 1 FROM ProductWishlist w WHERE w.BusinessPartnerId = BusinessPartnerId AND w.ProductId = ProductId);
    SELECT w.ProductWishlistId FROM ProductWishlist w WHERE w.BusinessPartnerId = BusinessPartnerId AND w.ProductId = ProductId;
END //

CREATE PROCEDURE Product_Wishlist_Delete(IN BusinessPartnerId BIGINT, IN ProductId BIGINT)
BEGIN
    DELETE FROM ProductWishlist WHERE ProductWishlist.BusinessPartnerId = BusinessPartnerId AND ProductWishlist.ProductId = ProductId;
    SELECT ROW_COUNT();
END //

-- The products on the partner's wish list, with the first running scheme that offers them (ValidDate: its end).
CREATE PROCEDURE Product_Wishlist_Get_By_BusinessPartnerId(IN BusinessPartnerId BIGINT)
BEGIN
    SELECT p.ProductId, p.ProductCode, p.ProductName, p.ProductDescription, p.Pack,
           IFNULL(p.MRP, 0) AS MRP, IFNULL(p.PTR, 0) AS PTR, IFNULL(p.NetPrice, IFNULL(p.PTR, 0)) AS NetPrice,
           IFNULL(p.DiscountApplicable, 0) AS DiscountApplicable, p.VideoLink,
           c.CategoryName, s.SubCategoryName AS subCategoryName, b.BrandName, p.GST,
           sm.SchemeName, sp.Quantity, sp.FreeQuantity, sm.EndDate AS ValidDate
    FROM ProductWishlist w
    JOIN ProductMaster p ON p.ProductId = w.ProductId
    LEFT JOIN ProductCategory c ON c.CategoryId = p.CategoryId
    LEFT JOIN ProductSubCategory s ON s.SubCategoryId = p.SubCategoryId
    LEFT JOIN ProductBrand b ON b.BrandId = p.BrandId
    LEFT JOIN SchemeProduct sp ON sp.SchemeProductId = (
        SELECT MIN(x.SchemeProductId) FROM SchemeProduct x JOIN SchemeMaster y ON y.SchemeId = x.SchemeId
        WHERE x.ProductId = p.ProductId AND y.IsActive = 1 AND (y.EndDate IS NULL OR y.EndDate >= CURDATE()))
    LEFT JOIN SchemeMaster sm ON sm.SchemeId = sp.SchemeId
    WHERE w.BusinessPartnerId = BusinessPartnerId AND p.IsActive = 1
    ORDER BY w.ProductWishlistId;
END //
DELIMITER ;

-- ===================== Notifications, pop-up messages, patches, break-ups =====================
DROP PROCEDURE IF EXISTS Notification_Details_Get;
DROP PROCEDURE IF EXISTS Notification_Status_Update;
DROP PROCEDURE IF EXISTS EmployeeMaster_GetName_By_EmployeeId;
DROP PROCEDURE IF EXISTS Sp_PopUpMessageEmployeeDetails_Save;
DROP PROCEDURE IF EXISTS Get_Patch_By_EmployeeId;
DROP PROCEDURE IF EXISTS TerritoryBreakup_Get;
DELIMITER //
-- The messages sent to the employee, newest first.
CREATE PROCEDURE Notification_Details_Get(IN ReceiverEmployeeId BIGINT)
BEGIN
    SELECT n.MessageId, n.SenderEmployeeId, n.MessageText, n.EventName, n.ReceiverEmployeeId, n.Status, n.CreatedDateTime
    FROM NotificationDetails n WHERE n.ReceiverEmployeeId = ReceiverEmployeeId
    ORDER BY n.CreatedDateTime DESC, n.MessageId DESC;
END //

-- Status true: the receiver has read the message; false: unread again.
CREATE PROCEDURE Notification_Status_Update(IN EmployeeId BIGINT, IN MessageId BIGINT, IN Status BOOL)
BEGIN
    UPDATE NotificationDetails n SET n.Status = IF(Status, 'Read', 'Unread')
    WHERE n.MessageId = MessageId AND n.ReceiverEmployeeId = EmployeeId;
    SELECT ROW_COUNT();
END //

CREATE PROCEDURE EmployeeMaster_GetName_By_EmployeeId(IN EmployeeId BIGINT)
BEGIN
    SELECT CONCAT(IFNULL(e.FirstName, ''), ' ', IFNULL(e.LastName, '')) FROM EmployeeMaster e WHERE e.EmployeeId = EmployeeId;
END //

-- The employee has seen the pop-up message (once).
CREATE PROCEDURE Sp_PopUpMessageEmployeeDetails_Save(IN MessageId BIGINT, IN EmployeeId BIGINT)
BEGIN
    INSERT INTO PopUpMessageEmployeeDetails (MessageId, EmployeeId)
    SELECT MessageId, EmployeeId FROM DUAL
    WHERE NOT EXISTS (SELECT 1 FROM PopUpMessageEmployeeDetails p WHERE p.MessageId = MessageId AND p.EmployeeId = EmployeeId);
END //

-- The employee's patches (beats).
CREATE PROCEDURE Get_Patch_By_EmployeeId(IN EmployeeId BIGINT)
BEGIN
    SELECT m.TerritoryMarketDetailId, m.TerritoryMarketName FROM TerritoryMarketDetail m
    WHERE m.EmployeeId = EmployeeId ORDER BY m.TerritoryMarketName, m.TerritoryMarketDetailId;
END //

-- The employee's active territory break-ups (TerritoryBreakupId 0: all of them).
CREATE PROCEDURE TerritoryBreakup_Get(IN TerritoryBreakupId BIGINT, IN EmployeeId BIGINT)
BEGIN
    SELECT b.TerritoryBreakupId, b.TerritoryBreakupName, b.EmployeeId, b.TerritoryTypeId, b.IsHillstation, b.IsApproved
    FROM TerritoryBreakup b
    WHERE b.EmployeeId = EmployeeId AND b.IsActive = 1
      AND (IFNULL(TerritoryBreakupId, 0) = 0 OR b.TerritoryBreakupId = TerritoryBreakupId)
    ORDER BY b.TerritoryBreakupId;
END //
DELIMITER ;

-- ===================== Lists for a parent (RM, ZM, NSM) =====================
DROP PROCEDURE IF EXISTS Get_Visit_Infor_By_Parent;
DROP PROCEDURE IF EXISTS SchemeMaster_Get_4_BMRMZM;
DROP PROCEDURE IF EXISTS BusinessPartnerMaster_Get_List_4_App_4_FieldVisit_By_RMZM;
DROP PROCEDURE IF EXISTS EmployeeMaster_Get_By_ParentEployeeID_4_API;
DROP PROCEDURE IF EXISTS EmployeeMaster_Get_Detail_By_NSMEmployeeId;
DELIMITER //
-- The details of the day's plans of the employees under the parent (at any depth).
CREATE PROCEDURE Get_Visit_Infor_By_Parent(IN EmployeeId BIGINT, IN TourPlanDate VARCHAR(20))
BEGIN
    WITH RECURSIVE team AS (
        SELECT e.EmployeeId FROM EmployeeMaster e WHERE e.ParentEmployeeId = EmployeeId
        UNION
        SELECT e.EmployeeId FROM EmployeeMaster e JOIN team ON e.ParentEmployeeId = team.EmployeeId
    )
    SELECT d.TourPlanDetailId, d.TourPlanId, d.BusinessPartnerId, d.IsMeetingFinished, t.EmployeeId, t.TourPlanDate
    FROM TourPlan t JOIN team ON team.EmployeeId = t.EmployeeId
    JOIN TourPlanDetail d ON d.TourPlanId = t.TourPlanId
    WHERE t.TourPlanDate = STR_TO_DATE(TourPlanDate, '%Y/%m/%d')
    ORDER BY d.TourPlanDetailId;
END //

-- The schemes running today, with their type.
CREATE PROCEDURE SchemeMaster_Get_4_BMRMZM()
BEGIN
    SELECT s.SchemeId, s.SchemeName, s.SchemeDescription, s.SchemePhoto, s.EligibilityPrice AS EligibilityCriteriaPrice,
           s.StartDate AS ValidFrom, s.EndDate AS ValidTo, s.SchemeTypeId, t.SchemeTypeName
    FROM SchemeMaster s LEFT JOIN SchemeType t ON t.SchemeTypeId = s.SchemeTypeId
    WHERE s.IsActive = 1 AND CURDATE() BETWEEN s.StartDate AND s.EndDate
    ORDER BY s.SchemeId;
END //

-- The active partners of the employee and of those under him (at any depth) whose code, name or firm holds the text.
-- (The caller's name for it, BusinessPartnerMaster_Get_List_4_App_By_EmployeeId_4_FieldVisit_By_RMZM, is longer than
-- MariaDB's 64 characters.)
CREATE PROCEDURE BusinessPartnerMaster_Get_List_4_App_4_FieldVisit_By_RMZM(IN EmployeeId BIGINT, IN SearchText VARCHAR(200))
BEGIN
    WITH RECURSIVE team AS (
        SELECT e.EmployeeId FROM EmployeeMaster e WHERE e.EmployeeId = EmployeeId
        UNION
        SELECT e.EmployeeId FROM EmployeeMaster e JOIN team ON e.ParentEmployeeId = team.EmployeeId
    )
    SELECT b.BusinessPartnerId, b.BusinessPartnerCode AS Code, b.FirstName, b.LastName, c.CustomerTypeName,
           b.FirmName AS BusinessName, b.MobileNo AS Phone1, b.IsApproved, b.CustomerTypeId
    FROM BusinessPartnerMaster b JOIN team ON team.EmployeeId = b.EmployeeId
    LEFT JOIN CustomerType c ON c.CustomerTypeId = b.CustomerTypeId
    WHERE b.IsActive = 1
      AND (IFNULL(SearchText, '') = '' OR CONCAT_WS(' ', b.BusinessPartnerCode, b.FirstName, b.LastName, b.FirmName) LIKE CONCAT('%', SearchText, '%'))
    ORDER BY b.FirstName, b.BusinessPartnerId;
END //

-- The active employees reporting to the parent who hold the designation.
CREATE PROCEDURE EmployeeMaster_Get_By_ParentEployeeID_4_API(IN ParentEmployeeId BIGINT, IN DesignationName VARCHAR(100))
BEGIN
    SELECT e.EmployeeId, CONCAT(IFNULL(e.FirstName, ''), ' ', IFNULL(e.LastName, '')) AS EmployeeName, e.EmployeeCode
    FROM EmployeeMaster e JOIN Designation d ON d.DesignationId = e.DesignationId
    WHERE e.ParentEmployeeId = ParentEmployeeId AND e.IsActive = 1 AND d.DesignationName = DesignationName
    ORDER BY e.EmployeeId;
END //

-- The active employees under the NSM (at any depth) of the type (short designation, '': any).
CREATE PROCEDURE EmployeeMaster_Get_Detail_By_NSMEmployeeId(IN EmployeeId BIGINT, IN EntityType VARCHAR(20))
BEGIN
    WITH RECURSIVE team AS (
        SELECT e.EmployeeId FROM EmployeeMaster e WHERE e.ParentEmployeeId = EmployeeId
        UNION
        SELECT e.EmployeeId FROM EmployeeMaster e JOIN team ON e.ParentEmployeeId = team.EmployeeId
    )
    SELECT e.EmployeeId, e.EmployeeCode,
           CONCAT(IFNULL(e.FirstName, ''), ' ', IFNULL(e.LastName, ''), ' (', IFNULL(d.ShortName, ''), ' - ', IFNULL(e.HeadQuater, ''), ')') AS EmployeeDetail,
           d.ShortName AS Designation, e.HeadQuater
    FROM team JOIN EmployeeMaster e ON e.EmployeeId = team.EmployeeId
    LEFT JOIN Designation d ON d.DesignationId = e.DesignationId
    WHERE e.IsActive = 1 AND (IFNULL(EntityType, '') = '' OR d.ShortName = EntityType)
    ORDER BY e.EmployeeId;
END //
DELIMITER ;

-- ===================== Attendance and holidays =====================
DROP PROCEDURE IF EXISTS Get_Holiday_Details_StateWise_By_EmployeeID;
DROP PROCEDURE IF EXISTS TourPlan_Get_4_OtherFieldWork_By_TPD_EmployeeId_4_Attendence;
DELIMITER //
-- The holidays of the employee's state.
CREATE PROCEDURE Get_Holiday_Details_StateWise_By_EmployeeID(IN EmployeeId BIGINT)
BEGIN
    SELECT h.HolidayName, h.HolidayDate, h.StateId, e.EmployeeId
    FROM HolidayMaster h JOIN EmployeeMaster e ON e.StateId = h.StateId
    WHERE e.EmployeeId = EmployeeId ORDER BY h.HolidayDate;
END //

-- How many of the employee's plans of the day are other field work (he counts as present).
CREATE PROCEDURE TourPlan_Get_4_OtherFieldWork_By_TPD_EmployeeId_4_Attendence(IN TourPlanDay INT, IN TourPlanMonth INT,
    IN TourPlanYear INT, IN EmployeeId BIGINT)
BEGIN
    SELECT COUNT(*) FROM TourPlan t
    WHERE t.OtherFieldWorkId > 0
      AND t.TourPlanDate = MAKEDATE(TourPlanYear, 1) + INTERVAL (TourPlanMonth - 1) MONTH + INTERVAL (TourPlanDay - 1) DAY
      AND (t.EmployeeId = EmployeeId
           OR EXISTS (SELECT 1 FROM TourPlanEmployee te WHERE te.TourPlanId = t.TourPlanId AND te.EmployeeId = EmployeeId));
END //
DELIMITER ;

-- ===================== Tour-visit statistics =====================
-- Each row: Rownumber, TotalBP (partners planned), VisitBP (met), iDay, iMonth, iYear, EmployeeId, OrderCnt, OrderValue
-- (orders the employee took that day); the team lists add EmpName and EmployeeCode.
DROP PROCEDURE IF EXISTS TourVisitEmployeeBusinessPartnerCount_10Days;
DROP PROCEDURE IF EXISTS TourVisitEmployeeBusinessPartnerCount_10Days_By_RM;
DROP PROCEDURE IF EXISTS TourVisitEmployeeBusinessPartnerCount_1Days_By_RM;
DROP PROCEDURE IF EXISTS TourVisitEmployeeBusinessPartnerCount_1Days_By_ZM_4_BM;
DROP PROCEDURE IF EXISTS TourVisitEmployeeBusinessPartnerCount_1Days_By_NSM_4_BM;
DROP PROCEDURE IF EXISTS TourVisitEmployeeBusinessPartnerCount_5Days_By_NSM_4_ZM_By_ZMId;
DELIMITER //
-- The employee's last ten days, today last.
CREATE PROCEDURE TourVisitEmployeeBusinessPartnerCount_10Days(IN EmployeeId BIGINT)
BEGIN
    WITH RECURSIVE days AS (SELECT 1 AS n UNION ALL SELECT n + 1 FROM days WHERE n < 10),
    cal AS (SELECT n, CURDATE() - INTERVAL (10 - n) DAY AS d FROM days)
    SELECT cal.n AS Rownumber,
           Employee_Day_Partners(EmployeeId, cal.d, 0) AS TotalBP,
           Employee_Day_Partners(EmployeeId, cal.d, 1) AS VisitBP,
           DAY(cal.d) AS iDay, MONTH(cal.d) AS iMonth, YEAR(cal.d) AS iYear, EmployeeId AS EmployeeId,
           Employee_Day_Orders(EmployeeId, cal.d) AS OrderCnt,
           Employee_Day_OrderValue(EmployeeId, cal.d) AS OrderValue
    FROM cal ORDER BY cal.n;
END //

-- The last ten days of each active BM reporting to the RM.
CREATE PROCEDURE TourVisitEmployeeBusinessPartnerCount_10Days_By_RM(IN EmployeeId BIGINT)
BEGIN
    WITH RECURSIVE days AS (SELECT 1 AS n UNION ALL SELECT n + 1 FROM days WHERE n < 10),
    cal AS (SELECT n, CURDATE() - INTERVAL (10 - n) DAY AS d FROM days)
    SELECT cal.n AS Rownumber,
           Employee_Day_Partners(b.EmployeeId, cal.d, 0) AS TotalBP,
           Employee_Day_Partners(b.EmployeeId, cal.d, 1) AS VisitBP,
           DAY(cal.d) AS iDay, MONTH(cal.d) AS iMonth, YEAR(cal.d) AS iYear, b.EmployeeId,
           CONCAT(b.FirstName, ' ', b.LastName) AS EmpName, b.EmployeeCode,
           Employee_Day_Orders(b.EmployeeId, cal.d) AS OrderCnt,
           Employee_Day_OrderValue(b.EmployeeId, cal.d) AS OrderValue
    FROM EmployeeMaster b
    JOIN Designation g ON g.DesignationId = b.DesignationId
    CROSS JOIN cal
    WHERE b.ParentEmployeeId = EmployeeId AND b.IsActive = 1 AND g.ShortName = 'BM'
    ORDER BY b.EmployeeId, cal.n;
END //

-- One row for each active BM reporting to the RM, of the day.
CREATE PROCEDURE TourVisitEmployeeBusinessPartnerCount_1Days_By_RM(IN EmployeeId BIGINT, IN `Day` INT, IN `Month` INT, IN `Year` INT)
BEGIN
    DECLARE vDate DATE DEFAULT MAKEDATE(`Year`, 1) + INTERVAL (`Month` - 1) MONTH + INTERVAL (`Day` - 1) DAY;
    SELECT ROW_NUMBER() OVER (ORDER BY b.EmployeeId) AS Rownumber,
           Employee_Day_Partners(b.EmployeeId, vDate, 0) AS TotalBP,
           Employee_Day_Partners(b.EmployeeId, vDate, 1) AS VisitBP,
           `Day` AS iDay, `Month` AS iMonth, `Year` AS iYear, b.EmployeeId,
           CONCAT(b.FirstName, ' ', b.LastName) AS EmpName, b.EmployeeCode,
           Employee_Day_Orders(b.EmployeeId, vDate) AS OrderCnt,
           Employee_Day_OrderValue(b.EmployeeId, vDate) AS OrderValue
    FROM EmployeeMaster b
    JOIN Designation g ON g.DesignationId = b.DesignationId
    WHERE b.ParentEmployeeId = EmployeeId AND b.IsActive = 1 AND g.ShortName = 'BM'
    ORDER BY b.EmployeeId;
END //

-- One row for each active BM under the ZM (at any depth), of the day.
CREATE PROCEDURE TourVisitEmployeeBusinessPartnerCount_1Days_By_ZM_4_BM(IN EmployeeId BIGINT, IN `Day` INT, IN `Month` INT, IN `Year` INT)
BEGIN
    DECLARE vDate DATE DEFAULT MAKEDATE(`Year`, 1) + INTERVAL (`Month` - 1) MONTH + INTERVAL (`Day` - 1) DAY;
    WITH RECURSIVE team AS (
        SELECT e.EmployeeId FROM EmployeeMaster e WHERE e.ParentEmployeeId = EmployeeId
        UNION
        SELECT e.EmployeeId FROM EmployeeMaster e JOIN team ON e.ParentEmployeeId = team.EmployeeId
    )
    SELECT ROW_NUMBER() OVER (ORDER BY b.EmployeeId) AS Rownumber,
           Employee_Day_Partners(b.EmployeeId, vDate, 0) AS TotalBP,
           Employee_Day_Partners(b.EmployeeId, vDate, 1) AS VisitBP,
           `Day` AS iDay, `Month` AS iMonth, `Year` AS iYear, b.EmployeeId,
           CONCAT(b.FirstName, ' ', b.LastName) AS EmpName, b.EmployeeCode,
           Employee_Day_Orders(b.EmployeeId, vDate) AS OrderCnt,
           Employee_Day_OrderValue(b.EmployeeId, vDate) AS OrderValue
    FROM team JOIN EmployeeMaster b ON b.EmployeeId = team.EmployeeId
    JOIN Designation g ON g.DesignationId = b.DesignationId
    WHERE b.IsActive = 1 AND g.ShortName = 'BM'
    ORDER BY b.EmployeeId;
END //

-- One row for each active BM under the NSM (at any depth), of the day.
CREATE PROCEDURE TourVisitEmployeeBusinessPartnerCount_1Days_By_NSM_4_BM(IN EmployeeId BIGINT, IN `Day` INT, IN `Month` INT, IN `Year` INT)
BEGIN
    CALL TourVisitEmployeeBusinessPartnerCount_1Days_By_ZM_4_BM(EmployeeId, `Day`, `Month`, `Year`);
END //

-- The ZM's own row of the day. (The caller's name for it,
-- TourVisitEmployeeBusinessPartnerCount_5Days_By_NSM_4_ZM_By_ZMEmployeeId, is longer than MariaDB's 64 characters.)
CREATE PROCEDURE TourVisitEmployeeBusinessPartnerCount_5Days_By_NSM_4_ZM_By_ZMId(IN ZMEmployeeId BIGINT, IN `Day` INT, IN `Month` INT, IN `Year` INT)
BEGIN
    DECLARE vDate DATE DEFAULT MAKEDATE(`Year`, 1) + INTERVAL (`Month` - 1) MONTH + INTERVAL (`Day` - 1) DAY;
    SELECT 1 AS Rownumber,
           Employee_Day_Partners(z.EmployeeId, vDate, 0) AS TotalBP,
           Employee_Day_Partners(z.EmployeeId, vDate, 1) AS VisitBP,
           `Day` AS iDay, `Month` AS iMonth, `Year` AS iYear, z.EmployeeId,
           CONCAT(z.FirstName, ' ', z.LastName) AS EmpName, z.EmployeeCode,
           Employee_Day_Orders(z.EmployeeId, vDate) AS OrderCnt,
           Employee_Day_OrderValue(z.EmployeeId, vDate) AS OrderValue
    FROM EmployeeMaster z WHERE z.EmployeeId = ZMEmployeeId AND z.IsActive = 1;
END //
DELIMITER ;
