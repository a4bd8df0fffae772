-- Business partners: lists, registration, approval, delete requests, head-quarter location, and the
-- statistics of a Business Manager's partners, orders and calls.

-- Columns of this part.
-- 1: the employee asked the admin to delete the partner.
ALTER TABLE BusinessPartnerMaster ADD COLUMN IF NOT EXISTS IsDelete BOOL NOT NULL DEFAULT 0;
ALTER TABLE BusinessPartnerMaster ADD COLUMN IF NOT EXISTS ApprovalRemark VARCHAR(500) NULL;
ALTER TABLE BusinessPartnerMaster ADD COLUMN IF NOT EXISTS ApprovalDateTime DATETIME NULL;

-- Lists of an employee's business partners.
DROP PROCEDURE IF EXISTS BusinessPartnerMaster_Get_List_4_App_By_EmployeeId;
DELIMITER //
-- One page (PageIndex from 1) of the employee's active partners (BusinessPartnerId 0: all of them) whose
-- name, firm, code or phone holds SearchText; RecordCount is the count of all that match.
CREATE PROCEDURE BusinessPartnerMaster_Get_List_4_App_By_EmployeeId(IN BusinessPartnerId BIGINT, IN EmployeeId BIGINT,
    IN PageIndex INT, IN PageSize INT, IN SearchText VARCHAR(200))
BEGIN
    DECLARE vSize INT DEFAULT GREATEST(IFNULL(PageSize, 25), 1);
    DECLARE vSkip INT DEFAULT (GREATEST(IFNULL(PageIndex, 1), 1) - 1) * GREATEST(IFNULL(PageSize, 25), 1);
    SELECT COUNT(*) OVER () AS RecordCount, b.BusinessPartnerId, b.BusinessPartnerCode AS Code, b.FirstName, b.LastName,
           ct.CustomerTypeName, b.FirmName AS BusinessName, b.EmailId, b.Latitude, b.Longitude, s.StateName, c.CityName,
           b.Landmark, a.CityAreaName AS AreaName, b.MobileNo AS Phone1, CAST(b.IsApproved AS SIGNED) AS IsApproved, b.BestDaytoVisit, b.IsDelete
    FROM BusinessPartnerMaster b
    LEFT JOIN CustomerType ct ON ct.CustomerTypeId = b.CustomerTypeId
    LEFT JOIN StateMaster s ON s.StateId = b.StateId
    LEFT JOIN CityMaster c ON c.CityId = b.CityId
    LEFT JOIN CityAreaMaster a ON a.CityAreaId = b.CityAreaId
    WHERE b.EmployeeId = EmployeeId AND b.IsActive = 1
      AND (IFNULL(BusinessPartnerId, 0) = 0 OR b.BusinessPartnerId = BusinessPartnerId)
      AND (IFNULL(SearchText, '') = '' OR CONCAT_WS(' ', b.FirstName, b.LastName, b.FirmName, b.BusinessPartnerCode, b.MobileNo)
           LIKE CONCAT('%', SearchText, '%'))
    ORDER BY b.FirmName, b.BusinessPartnerId
    LIMIT vSkip, vSize;
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS BusinessPartnerMaster_Get_List_4_App_By_EmployeeId_4_FieldVisit;
DELIMITER //
-- The employee's active partners whose name, firm, code or phone holds SearchText.
CREATE PROCEDURE BusinessPartnerMaster_Get_List_4_App_By_EmployeeId_4_FieldVisit(IN EmployeeId BIGINT, IN SearchText VARCHAR(200))
BEGIN
    SELECT b.BusinessPartnerId, b.BusinessPartnerCode AS Code, b.FirstName, b.LastName, ct.CustomerTypeName,
           b.FirmName AS BusinessName, b.MobileNo AS Phone1, CAST(b.IsApproved AS SIGNED) AS IsApproved, b.CustomerTypeId, a.CityAreaName AS AreaName, s.StateName
    FROM BusinessPartnerMaster b
    LEFT JOIN CustomerType ct ON ct.CustomerTypeId = b.CustomerTypeId
    LEFT JOIN StateMaster s ON s.StateId = b.StateId
    LEFT JOIN CityAreaMaster a ON a.CityAreaId = b.CityAreaId
    WHERE b.EmployeeId = EmployeeId AND b.IsActive = 1
      AND (IFNULL(SearchText, '') = '' OR CONCAT_WS(' ', b.FirstName, b.LastName, b.FirmName, b.BusinessPartnerCode, b.MobileNo)
           LIKE CONCAT('%', SearchText, '%'))
    ORDER BY b.FirmName, b.BusinessPartnerId;
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS BusinessPartnerMaster_Get_All_List_4_App_By_EmployeeId;
DELIMITER //
-- All the employee's active partners.
CREATE PROCEDURE BusinessPartnerMaster_Get_All_List_4_App_By_EmployeeId(IN EmployeeId BIGINT)
BEGIN
    SELECT b.BusinessPartnerId, b.BusinessPartnerCode AS Code, b.FirstName, b.LastName, ct.CustomerTypeName,
           b.FirmName AS BusinessName, b.EmailId, a.CityAreaName AS AreaName, s.StateName
    FROM BusinessPartnerMaster b
    LEFT JOIN CustomerType ct ON ct.CustomerTypeId = b.CustomerTypeId
    LEFT JOIN StateMaster s ON s.StateId = b.StateId
    LEFT JOIN CityAreaMaster a ON a.CityAreaId = b.CityAreaId
    WHERE b.EmployeeId = EmployeeId AND b.IsActive = 1
    ORDER BY b.FirmName, b.BusinessPartnerId;
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS BusinessPartnerMaster_Get_List_4_App_By_EmployeeId_Filter_New;
DELIMITER //
-- A page of the employee's partners, filtered: PreferedDay '' any day, IsApprovedStatus 0/1/2 pending/approved/
-- rejected (another value: any), CustomerTypeId 0 any type.
CREATE PROCEDURE BusinessPartnerMaster_Get_List_4_App_By_EmployeeId_Filter_New(IN BusinessPartnerId BIGINT, IN EmployeeId BIGINT,
    IN PageIndex INT, IN PageSize INT, IN SearchText VARCHAR(200), IN PreferedDay VARCHAR(20), IN IsApprovedStatus INT,
    IN CustomerTypeId INT)
BEGIN
    DECLARE vSize INT DEFAULT GREATEST(IFNULL(PageSize, 25), 1);
    DECLARE vSkip INT DEFAULT (GREATEST(IFNULL(PageIndex, 1), 1) - 1) * GREATEST(IFNULL(PageSize, 25), 1);
    SELECT COUNT(*) OVER () AS RecordCount, b.BusinessPartnerId, b.BusinessPartnerCode AS Code, b.FirstName, b.LastName,
           ct.CustomerTypeName, b.FirmName AS BusinessName, b.EmailId, s.StateName, c.CityName, b.Landmark,
           a.CityAreaName AS AreaName, b.MobileNo AS Phone1, CAST(b.IsApproved AS SIGNED) AS IsApproved, b.BestDaytoVisit
    FROM BusinessPartnerMaster b
    LEFT JOIN CustomerType ct ON ct.CustomerTypeId = b.CustomerTypeId
    LEFT JOIN StateMaster s ON s.StateId = b.StateId
    LEFT JOIN CityMaster c ON c.CityId = b.CityId
    LEFT JOIN CityAreaMaster a ON a.CityAreaId = b.CityAreaId
    WHERE b.EmployeeId = EmployeeId AND b.IsActive = 1
      AND (IFNULL(BusinessPartnerId, 0) = 0 OR b.BusinessPartnerId = BusinessPartnerId)
      AND (IFNULL(SearchText, '') = '' OR CONCAT_WS(' ', b.FirstName, b.LastName, b.FirmName, b.BusinessPartnerCode, b.MobileNo)
           LIKE CONCAT('%', SearchText, '%'))
      AND (IFNULL(PreferedDay, '') = '' OR b.BestDaytoVisit = PreferedDay)
      AND (IFNULL(IsApprovedStatus, -1) NOT IN (0, 1, 2) OR b.IsApproved = IsApprovedStatus)
      AND (IFNULL(CustomerTypeId, 0) = 0 OR b.CustomerTypeId = CustomerTypeId)
    ORDER BY b.FirmName, b.BusinessPartnerId
    LIMIT vSkip, vSize;
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS BusinessPartnerMaster_Get_List_4_App_By_EmployeeId_Filter_New_RM;
DELIMITER //
-- The same filtered page, for an RM who looks at one of his BMs (EmployeeId is the BM).
CREATE PROCEDURE BusinessPartnerMaster_Get_List_4_App_By_EmployeeId_Filter_New_RM(IN BusinessPartnerId BIGINT, IN EmployeeId BIGINT,
    IN PageIndex INT, IN PageSize INT, IN SearchText VARCHAR(200), IN PreferedDay VARCHAR(20), IN IsApprovedStatus INT,
    IN CustomerTypeId INT)
BEGIN
    CALL BusinessPartnerMaster_Get_List_4_App_By_EmployeeId_Filter_New(BusinessPartnerId, EmployeeId, PageIndex, PageSize,
        SearchText, PreferedDay, IsApprovedStatus, CustomerTypeId);
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS BusinessPartnerMaster_Get_Pending_List_4_App_By_EmployeeId;
DELIMITER //
-- The employee's active partners that wait for approval.
CREATE PROCEDURE BusinessPartnerMaster_Get_Pending_List_4_App_By_EmployeeId(IN EmployeeId BIGINT)
BEGIN
    SELECT b.BusinessPartnerId, b.FirstName, b.LastName, b.FirmName AS BusinessName, ct.CustomerTypeName,
           a.CityAreaName AS AreaName
    FROM BusinessPartnerMaster b
    LEFT JOIN CustomerType ct ON ct.CustomerTypeId = b.CustomerTypeId
    LEFT JOIN CityAreaMaster a ON a.CityAreaId = b.CityAreaId
    WHERE b.EmployeeId = EmployeeId AND b.IsActive = 1 AND b.IsApproved = 0
    ORDER BY b.BusinessPartnerId;
END //
DELIMITER ;

-- Registration, code, delete request, approval.
DROP PROCEDURE IF EXISTS BusinessPartnerMaster_Get_Count_By_CustomerTypeId;
DELIMITER //
-- How many partners of the type the employee has.
CREATE PROCEDURE BusinessPartnerMaster_Get_Count_By_CustomerTypeId(IN CustomerTypeId INT, IN EmployeeId BIGINT)
BEGIN
    SELECT COUNT(*) FROM BusinessPartnerMaster b WHERE b.CustomerTypeId = CustomerTypeId AND b.EmployeeId = EmployeeId;
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS BusinessPartnerMaster_Delete;
DELIMITER //
-- Marks the partner for deletion by the admin and returns 1; returns 0 (and marks nothing) if it has orders.
CREATE PROCEDURE BusinessPartnerMaster_Delete(IN BusinessPartnerId BIGINT)
BEGIN
    IF EXISTS (SELECT 1 FROM OrderMaster o WHERE o.BusinessPartnerId = BusinessPartnerId) THEN
        SELECT 0;
    ELSE
        UPDATE BusinessPartnerMaster b SET b.IsDelete = 1 WHERE b.BusinessPartnerId = BusinessPartnerId;
        SELECT 1;
    END IF;
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS BusinessPartnerMaster_Update_ApprovalStatus_By_ParentEmployeeId;
DELIMITER //
-- IsApproved 1 approves, 2 rejects.
CREATE PROCEDURE BusinessPartnerMaster_Update_ApprovalStatus_By_ParentEmployeeId(IN BusinessPartnerId BIGINT, IN IsApproved INT,
    IN Remark VARCHAR(500))
BEGIN
    UPDATE BusinessPartnerMaster b SET b.IsApproved = IsApproved, b.ApprovalRemark = Remark, b.ApprovalDateTime = NOW()
    WHERE b.BusinessPartnerId = BusinessPartnerId;
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS BusinessPartner_EmployeeId_Get_By_BusinessPartnerId;
DELIMITER //
-- The employee the partner belongs to.
CREATE PROCEDURE BusinessPartner_EmployeeId_Get_By_BusinessPartnerId(IN BusinessPartnerId BIGINT)
BEGIN
    SELECT IFNULL(b.EmployeeId, 0) FROM BusinessPartnerMaster b WHERE b.BusinessPartnerId = BusinessPartnerId;
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS Territory_MarketDetail_BusinessPartner_Save;
DELIMITER //
-- Adds the partner to the beat (once).
CREATE PROCEDURE Territory_MarketDetail_BusinessPartner_Save(IN TerritoryMarketDetailId BIGINT, IN BusinessPartnerId BIGINT,
    IN CustomerTypeId INT, IN IsStockist BOOL)
BEGIN
    IF NOT EXISTS (SELECT 1 FROM TerritoryMarketBusinessPartner t
                   WHERE t.TerritoryMarketDetailId = TerritoryMarketDetailId AND t.BusinessPartnerId = BusinessPartnerId) THEN
        INSERT INTO TerritoryMarketBusinessPartner (TerritoryMarketDetailId, BusinessPartnerId, CustomerTypeId, IsStockist)
        VALUES (TerritoryMarketDetailId, BusinessPartnerId, CustomerTypeId, IFNULL(IsStockist, 0));
    END IF;
END //
DELIMITER ;

-- Head-quarter location and the employee's record.
DROP PROCEDURE IF EXISTS SetHQLocation_Save_4_EmployeeId;
DELIMITER //
-- Sets the employee's head-quarter location (one row per employee).
CREATE PROCEDURE SetHQLocation_Save_4_EmployeeId(IN HeadQuaterName VARCHAR(100), IN Address1 VARCHAR(500), IN Address2 VARCHAR(500),
    IN Landmark VARCHAR(200), IN StateId BIGINT, IN CityId BIGINT, IN PinCode VARCHAR(20), IN AreaTerritoryId BIGINT,
    IN CityAreaId BIGINT, IN Latitude VARCHAR(30), IN Longitude VARCHAR(30), IN EmployeeId BIGINT)
BEGIN
    DELETE FROM HQLocation WHERE HQLocation.EmployeeId = EmployeeId;
    INSERT INTO HQLocation (EmployeeId, HeadQuaterName, Address1, Address2, Landmark, StateId, CityId, PinCode, AreaTerritoryId,
                            CityAreaId, Latitude, Longitude)
    VALUES (EmployeeId, HeadQuaterName, Address1, Address2, Landmark, NULLIF(StateId, 0), NULLIF(CityId, 0), PinCode,
            NULLIF(AreaTerritoryId, 0), NULLIF(CityAreaId, 0), CAST(NULLIF(Latitude, '') AS DECIMAL(12,8)),
            CAST(NULLIF(Longitude, '') AS DECIMAL(12,8)));
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS EmployeeMaster_Get;
DELIMITER //
-- The employee's record with the names of its designation, place and head quarter, and its parent's code.
CREATE PROCEDURE EmployeeMaster_Get(IN EmployeeId BIGINT)
BEGIN
    SELECT e.*, d.DesignationName, s.StateName, c.CityName, a.CityAreaName AS AreaName, h.HQName AS HqName, h.HQCode AS HqCode,
           p.EmployeeCode AS ParentEmployeeCode
    FROM EmployeeMaster e
    LEFT JOIN EmployeeMaster p ON p.EmployeeId = e.ParentEmployeeId
    LEFT JOIN Designation d ON d.DesignationId = e.DesignationId
    LEFT JOIN StateMaster s ON s.StateId = e.StateId
    LEFT JOIN CityMaster c ON c.CityId = e.CityId
    LEFT JOIN CityAreaMaster a ON a.CityAreaId = e.CityAreaId
    LEFT JOIN HQMaster h ON h.HQId = e.HeadQuaterId
    WHERE e.EmployeeId = EmployeeId;
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS Employee_And_Designation_Get_By_DesignationName_And_EmployeeId;
DELIMITER //
-- The employee if active and of that designation.
CREATE PROCEDURE Employee_And_Designation_Get_By_DesignationName_And_EmployeeId(IN EmployeeId BIGINT, IN DesignationName VARCHAR(100))
BEGIN
    SELECT e.EmployeeId, e.EmployeeCode, e.DesignationId, d.DesignationName
    FROM EmployeeMaster e
    JOIN Designation d ON d.DesignationId = e.DesignationId
    WHERE e.EmployeeId = EmployeeId AND e.IsActive = 1 AND d.DesignationName = DesignationName;
END //
DELIMITER ;

-- Tour plans of a month.
DROP PROCEDURE IF EXISTS TourPlan_Get_By_Month_And_EmployeeId_4_App;
DELIMITER //
-- The employee's plans of the month, with the count of their partners.
CREATE PROCEDURE TourPlan_Get_By_Month_And_EmployeeId_4_App(IN EmployeeId BIGINT, IN TourPlanMonth INT, IN TourPlanYear INT)
BEGIN
    SELECT t.TourPlanId, t.TourPlanDate, t.TourPlanName,
           (SELECT COUNT(*) FROM TourPlanDetail d WHERE d.TourPlanId = t.TourPlanId) AS BPCount
    FROM TourPlan t
    WHERE t.EmployeeId = EmployeeId AND MONTH(t.TourPlanDate) = TourPlanMonth AND YEAR(t.TourPlanDate) = TourPlanYear
    ORDER BY t.TourPlanDate, t.TourPlanId;
END //
DELIMITER ;

-- Statistics of a Business Manager.
DROP PROCEDURE IF EXISTS Get_BM_Statictics;
DELIMITER //
-- First: the BM's active partners, orders and finished visits of the year; then one result per month of the
-- year: its name and the amount of the BM's orders.
CREATE PROCEDURE Get_BM_Statictics(IN DesignationId INT, IN EmployeeCode VARCHAR(50), IN EmployeeId BIGINT, IN Year INT)
BEGIN
    DECLARE m INT DEFAULT 1;
    SELECT (SELECT COUNT(*) FROM BusinessPartnerMaster b WHERE b.EmployeeId = EmployeeId AND b.IsActive = 1) AS TotalBusinessPartners,
           (SELECT COUNT(*) FROM OrderMaster o WHERE o.EmployeeId = EmployeeId AND YEAR(o.OrderDate) = Year) AS TotalOrders,
           (SELECT COUNT(*) FROM TourPlanDetail d JOIN TourPlan t ON t.TourPlanId = d.TourPlanId
            WHERE t.EmployeeId = EmployeeId AND YEAR(t.TourPlanDate) = Year AND d.IsMeetingFinished = 1) AS TotalVisits;
    WHILE m <= 12 DO
        SELECT MONTHNAME(MAKEDATE(Year, 1) + INTERVAL (m - 1) MONTH) AS MonthName, SUM(o.TotalAmount) AS TotalAmount
        FROM OrderMaster o
        WHERE o.EmployeeId = EmployeeId AND YEAR(o.OrderDate) = Year AND MONTH(o.OrderDate) = m;
        SET m = m + 1;
    END WHILE;
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS Get_BM_Visited_Total;
DELIMITER //
-- The BM's finished visits of the month.
CREATE PROCEDURE Get_BM_Visited_Total(IN EmployeeId BIGINT, IN Year INT, IN Month INT)
BEGIN
    SELECT COUNT(*) AS TotalMonthlyVisit
    FROM TourPlanDetail d JOIN TourPlan t ON t.TourPlanId = d.TourPlanId
    WHERE t.EmployeeId = EmployeeId AND YEAR(t.TourPlanDate) = Year AND MONTH(t.TourPlanDate) = Month AND d.IsMeetingFinished = 1;
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS Get_BM_Monthly_Order_Total;
DELIMITER //
-- The BM's orders of the month.
CREATE PROCEDURE Get_BM_Monthly_Order_Total(IN EmployeeId BIGINT, IN Year INT, IN Month INT)
BEGIN
    SELECT COUNT(*) AS TotalMonthlyOrders FROM OrderMaster o
    WHERE o.EmployeeId = EmployeeId AND YEAR(o.OrderDate) = Year AND MONTH(o.OrderDate) = Month;
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS Get_BM_Calls_Statictics;
DELIMITER //
-- For each of the month's days: the calls the BM planned, then those finished, then those pending.
CREATE PROCEDURE Get_BM_Calls_Statictics(IN EmployeeId BIGINT, IN Year INT, IN Month INT, IN days INT)
BEGIN
    DROP TEMPORARY TABLE IF EXISTS tmpBMCalls;
    CREATE TEMPORARY TABLE tmpBMCalls AS
    WITH RECURSIVE Days AS (
        SELECT 1 AS DayNo UNION ALL SELECT DayNo + 1 FROM Days WHERE DayNo < days
    )
    SELECT MAKEDATE(Year, 1) + INTERVAL (Month - 1) MONTH + INTERVAL (Days.DayNo - 1) DAY AS VisitDate,
           COUNT(d.TourPlanDetailId) AS TotalBM,
           IFNULL(SUM(d.IsMeetingFinished = 1), 0) AS TotalMeetingFinished,
           IFNULL(SUM(d.IsMeetingFinished = 0), 0) AS TotalMeetingPending
    FROM Days
    LEFT JOIN TourPlan t ON t.EmployeeId = EmployeeId
         AND t.TourPlanDate = MAKEDATE(Year, 1) + INTERVAL (Month - 1) MONTH + INTERVAL (Days.DayNo - 1) DAY
    LEFT JOIN TourPlanDetail d ON d.TourPlanId = t.TourPlanId
    GROUP BY Days.DayNo;
    SELECT VisitDate, TotalBM FROM tmpBMCalls ORDER BY VisitDate;
    SELECT VisitDate, TotalMeetingFinished FROM tmpBMCalls ORDER BY VisitDate;
    SELECT VisitDate, TotalMeetingPending FROM tmpBMCalls ORDER BY VisitDate;
    DROP TEMPORARY TABLE tmpBMCalls;
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS Get_BM_Calls_Statictics_year;
DELIMITER //
-- For each month (its number) of the year: the calls the BM planned.
CREATE PROCEDURE Get_BM_Calls_Statictics_year(IN EmployeeId BIGINT, IN Year INT)
BEGIN
    WITH RECURSIVE Months AS (SELECT 1 AS MonthNo UNION ALL SELECT MonthNo + 1 FROM Months WHERE MonthNo < 12)
    SELECT Months.MonthNo AS MonthName, COUNT(d.TourPlanDetailId) AS TotalBM
    FROM Months
    LEFT JOIN TourPlan t ON t.EmployeeId = EmployeeId AND YEAR(t.TourPlanDate) = Year AND MONTH(t.TourPlanDate) = Months.MonthNo
    LEFT JOIN TourPlanDetail d ON d.TourPlanId = t.TourPlanId
    GROUP BY Months.MonthNo
    ORDER BY Months.MonthNo;
END //
DELIMITER ;
