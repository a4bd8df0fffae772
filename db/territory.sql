-- Territories (area types and breakups), beats/markets and their approval by the parent employee, the business
-- partners' areas, and the claim of a v2 tour plan's expenses. The tables TerritoryType, TerritoryBreakup and
-- TerritoryStandardFareChart are in fares.sql; TerritoryMarketDetail and TerritoryMarketBusinessPartner in approval.sql.
ALTER TABLE TerritoryType ADD COLUMN IF NOT EXISTS Status VARCHAR(20) NOT NULL DEFAULT 'Active';
-- A beat's approval (0 pending, 1 approved, 2 rejected) is dated; the BM asks for its deletion with IsDelete.
ALTER TABLE TerritoryMarketDetail ADD COLUMN IF NOT EXISTS ApprovalDateTime DATETIME NULL;
ALTER TABLE TerritoryMarketDetail ADD COLUMN IF NOT EXISTS IsDelete BOOL NOT NULL DEFAULT 0;

-- ===================== Area types and territory breakups =====================
DROP PROCEDURE IF EXISTS TerritoryType_Get;
DROP PROCEDURE IF EXISTS TerritoryBreakUp_CheckDuplicate;
DROP PROCEDURE IF EXISTS Territory_BreakUp_Save;
DROP PROCEDURE IF EXISTS Territory_BreakUp_Approve_By_RM;
DROP PROCEDURE IF EXISTS TerritoryBreakUp_ApprovedStatus_By_ParentEmployeeId;
DROP PROCEDURE IF EXISTS TerritoryBreakUp_Delete;
DROP PROCEDURE IF EXISTS TerritoryBreakup_Get_BM;
DROP PROCEDURE IF EXISTS TerritoryBreakup_Get_Details_BM;
DROP PROCEDURE IF EXISTS TerritoryBreakup_Get_new_RM;
DROP PROCEDURE IF EXISTS BusinessPartnerMaster_AreaName_Get;
DELIMITER //
-- Active area types (TerritoryTypeId 0: all of them).
CREATE PROCEDURE TerritoryType_Get(IN TerritoryTypeId INT)
BEGIN
    SELECT t.TerritoryTypeId, t.TerritoryTypeName, t.Status FROM TerritoryType t
    WHERE t.Status = 'Active' AND (IFNULL(TerritoryTypeId, 0) = 0 OR t.TerritoryTypeId = TerritoryTypeId)
    ORDER BY t.TerritoryTypeId;
END //

-- How many active breakups of the employee have this name and area type.
CREATE PROCEDURE TerritoryBreakUp_CheckDuplicate(IN TerritoryBreakUpName VARCHAR(200), IN EmployeeId BIGINT, IN TerritoryTypeId INT)
BEGIN
    SELECT COUNT(*) FROM TerritoryBreakup b
    WHERE b.EmployeeId = EmployeeId AND b.TerritoryBreakupName = TerritoryBreakUpName AND b.TerritoryTypeId = TerritoryTypeId AND b.IsActive = 1;
END //

-- TerritoryBreakupId 0 adds a breakup of the employee, another id changes the employee's breakup; either waits for
-- approval again. Returns the id (0: none of the employee's).
CREATE PROCEDURE Territory_BreakUp_Save(IN TerritoryBreakupId BIGINT, IN TerritoryTypeId INT, IN TerritoryBreakUpName VARCHAR(200),
    IN IsHillstation BOOL, IN EmployeeId BIGINT)
BEGIN
    IF IFNULL(TerritoryBreakupId, 0) = 0 THEN
        INSERT INTO TerritoryBreakup (TerritoryBreakupName, EmployeeId, TerritoryTypeId, IsHillstation, IsApproved, Status)
        VALUES (TerritoryBreakUpName, EmployeeId, TerritoryTypeId, IFNULL(IsHillstation, 0), 0, 'Pending');
        SELECT LAST_INSERT_ID();
    ELSE
        UPDATE TerritoryBreakup b
        SET b.TerritoryBreakupName = TerritoryBreakUpName, b.TerritoryTypeId = TerritoryTypeId, b.IsHillstation = IFNULL(IsHillstation, 0),
            b.IsApproved = 0, b.Status = 'Pending', b.ApprovedParentId = NULL, b.ApprovalDateTime = NULL
        WHERE b.TerritoryBreakupId = TerritoryBreakupId AND b.EmployeeId = EmployeeId AND b.IsActive = 1;
        SELECT IFNULL((SELECT b.TerritoryBreakupId FROM TerritoryBreakup b
                       WHERE b.TerritoryBreakupId = TerritoryBreakupId AND b.EmployeeId = EmployeeId AND b.IsActive = 1), 0);
    END IF;
END //

-- The parent (EmployeeId) corrects a breakup of his BM and approves (1) or rejects (2) it. Returns its id (0: no such
-- breakup of that BM).
CREATE PROCEDURE Territory_BreakUp_Approve_By_RM(IN TerritoryBreakupId BIGINT, IN TerritoryTypeId INT, IN TerritoryBreakUpName VARCHAR(200),
    IN IsHillstation BOOL, IN EmployeeId BIGINT, IN BMEmployeeId BIGINT, IN IsApproved INT)
BEGIN
    UPDATE TerritoryBreakup b
    SET b.TerritoryTypeId = TerritoryTypeId, b.TerritoryBreakupName = TerritoryBreakUpName, b.IsHillstation = IFNULL(IsHillstation, 0),
        b.IsApproved = IsApproved, b.Status = CASE IsApproved WHEN 1 THEN 'Approved' WHEN 2 THEN 'Rejected' ELSE 'Pending' END,
        b.ApprovedParentId = EmployeeId, b.ApprovalDateTime = NOW()
    WHERE b.TerritoryBreakupId = TerritoryBreakupId AND b.EmployeeId = BMEmployeeId AND b.IsActive = 1;
    SELECT IFNULL((SELECT b.TerritoryBreakupId FROM TerritoryBreakup b
                   WHERE b.TerritoryBreakupId = TerritoryBreakupId AND b.EmployeeId = BMEmployeeId AND b.IsActive = 1), 0);
END //

-- The parent approves (1) or rejects (2) a breakup as it is; the caller counts the rows changed.
CREATE PROCEDURE TerritoryBreakUp_ApprovedStatus_By_ParentEmployeeId(IN TerritoryBreakupId BIGINT, IN IsApproved INT, IN ApprovedParentId BIGINT)
BEGIN
    UPDATE TerritoryBreakup b
    SET b.IsApproved = IsApproved, b.Status = CASE IsApproved WHEN 1 THEN 'Approved' WHEN 2 THEN 'Rejected' ELSE 'Pending' END,
        b.ApprovedParentId = ApprovedParentId, b.ApprovalDateTime = NOW()
    WHERE b.TerritoryBreakupId = TerritoryBreakupId AND b.IsActive = 1;
END //

-- The employee removes his breakup (kept, inactive). Returns its id (0: no such active breakup of his).
CREATE PROCEDURE TerritoryBreakUp_Delete(IN TerritoryBreakupId BIGINT, IN EmployeeId BIGINT)
BEGIN
    UPDATE TerritoryBreakup b SET b.IsActive = 0
    WHERE b.TerritoryBreakupId = TerritoryBreakupId AND b.EmployeeId = EmployeeId AND b.IsActive = 1;
    SELECT IF(ROW_COUNT() > 0, TerritoryBreakupId, 0);
END //

-- The employee's active breakups, whatever their approval (TerritoryBreakupId 0: all of them), with their area type.
CREATE PROCEDURE TerritoryBreakup_Get_BM(IN TerritoryBreakupId BIGINT, IN EmployeeId BIGINT)
BEGIN
    SELECT t.TerritoryTypeName, b.TerritoryTypeId, b.TerritoryBreakupId, b.TerritoryBreakupName, b.IsHillstation,
           b.IsApproved AS Isapproved, b.EmployeeId, b.ApprovedParentId, b.ApprovalDateTime, b.Status, b.CreatedDateTime
    FROM TerritoryBreakup b
    LEFT JOIN TerritoryType t ON t.TerritoryTypeId = b.TerritoryTypeId
    WHERE b.EmployeeId = EmployeeId AND b.IsActive = 1
      AND (IFNULL(TerritoryBreakupId, 0) = 0 OR b.TerritoryBreakupId = TerritoryBreakupId)
    ORDER BY b.TerritoryBreakupName;
END //

-- The same breakups, as the BM and his parent read their details.
CREATE PROCEDURE TerritoryBreakup_Get_Details_BM(IN TerritoryBreakupId BIGINT, IN EmployeeId BIGINT)
BEGIN
    CALL TerritoryBreakup_Get_BM(TerritoryBreakupId, EmployeeId);
END //

-- A BM's breakups as his parent reviews them: the ones waiting for approval first, then the newest.
CREATE PROCEDURE TerritoryBreakup_Get_new_RM(IN TerritoryBreakupId BIGINT, IN EmployeeId BIGINT)
BEGIN
    SELECT t.TerritoryTypeName, b.TerritoryTypeId, b.TerritoryBreakupId, b.TerritoryBreakupName, b.IsHillstation,
           b.IsApproved AS Isapproved, b.Status, b.CreatedDateTime
    FROM TerritoryBreakup b
    LEFT JOIN TerritoryType t ON t.TerritoryTypeId = b.TerritoryTypeId
    WHERE b.EmployeeId = EmployeeId AND b.IsActive = 1
      AND (IFNULL(TerritoryBreakupId, 0) = 0 OR b.TerritoryBreakupId = TerritoryBreakupId)
    ORDER BY b.IsApproved <> 0, b.CreatedDateTime DESC, b.TerritoryBreakupId DESC;
END //

-- The areas of the employee's active business partners; IsApproved 1 only when all partners of the area are.
CREATE PROCEDURE BusinessPartnerMaster_AreaName_Get(IN EmployeeId BIGINT)
BEGIN
    SELECT a.CityAreaName AS AreaName, a.CityAreaId, c.CityName, MIN(b.IsApproved) AS IsApproved, b.EmployeeId
    FROM BusinessPartnerMaster b
    JOIN CityAreaMaster a ON a.CityAreaId = b.CityAreaId
    JOIN CityMaster c ON c.CityId = a.CityId
    WHERE b.EmployeeId = EmployeeId AND b.IsActive = 1
    GROUP BY a.CityAreaName, a.CityAreaId, c.CityName, b.EmployeeId
    ORDER BY a.CityAreaName;
END //
DELIMITER ;

-- ===================== Beats (territory markets) =====================
DROP PROCEDURE IF EXISTS TerritoryMarket_CheckDuplicate;
DROP PROCEDURE IF EXISTS Territory_MarketDetail_Save;
DROP PROCEDURE IF EXISTS Territory_MarketDetail_BusinessPartner_delete;
DROP PROCEDURE IF EXISTS TerritoryMarket_Details_Delete;
DROP PROCEDURE IF EXISTS TerritoryMarketDetail_Get_By_EmployeeId;
DROP PROCEDURE IF EXISTS TerritoryMarketDetails_BusinessPartner_Count;
DROP PROCEDURE IF EXISTS TerritoryMarket_ApprovedStatus_By_ParentEmployeeId;
DELIMITER //
-- How many other beats of the employee have this name.
CREATE PROCEDURE TerritoryMarket_CheckDuplicate(IN TerritoryMarketDetailId BIGINT, IN EmployeeId BIGINT, IN TerritoryMarketName VARCHAR(200))
BEGIN
    SELECT COUNT(*) FROM TerritoryMarketDetail m
    WHERE m.EmployeeId = EmployeeId AND m.TerritoryMarketName = TerritoryMarketName
      AND m.TerritoryMarketDetailId <> IFNULL(TerritoryMarketDetailId, 0);
END //

-- TerritoryMarketDetailId 0 adds a beat of the employee, another id renames the employee's beat; either waits for
-- approval again. Returns the id (0: none of the employee's).
CREATE PROCEDURE Territory_MarketDetail_Save(IN TerritoryMarketDetailId BIGINT, IN TerritoryMarketName VARCHAR(200), IN EmployeeId BIGINT)
BEGIN
    IF IFNULL(TerritoryMarketDetailId, 0) = 0 THEN
        INSERT INTO TerritoryMarketDetail (TerritoryMarketName, EmployeeId, IsApproved) VALUES (TerritoryMarketName, EmployeeId, 0);
        SELECT LAST_INSERT_ID();
    ELSE
        UPDATE TerritoryMarketDetail m
        SET m.TerritoryMarketName = TerritoryMarketName, m.IsApproved = 0, m.ApprovedParentId = NULL, m.ApprovalDateTime = NULL
        WHERE m.TerritoryMarketDetailId = TerritoryMarketDetailId AND m.EmployeeId = EmployeeId;
        SELECT IFNULL((SELECT m.TerritoryMarketDetailId FROM TerritoryMarketDetail m
                       WHERE m.TerritoryMarketDetailId = TerritoryMarketDetailId AND m.EmployeeId = EmployeeId), 0);
    END IF;
END //

-- Takes every business partner out of the beat (the caller then adds the ones it names).
CREATE PROCEDURE Territory_MarketDetail_BusinessPartner_delete(IN TerritoryMarketDetailId BIGINT)
BEGIN
    DELETE FROM TerritoryMarketBusinessPartner WHERE TerritoryMarketBusinessPartner.TerritoryMarketDetailId = TerritoryMarketDetailId;
END //

-- The employee asks for his beat to be deleted. Returns its id (0: no such beat of his).
CREATE PROCEDURE TerritoryMarket_Details_Delete(IN TerritoryMarketdetailId BIGINT, IN EmployeeId BIGINT)
BEGIN
    UPDATE TerritoryMarketDetail m SET m.IsDelete = 1
    WHERE m.TerritoryMarketDetailId = TerritoryMarketdetailId AND m.EmployeeId = EmployeeId;
    SELECT IFNULL((SELECT m.TerritoryMarketDetailId FROM TerritoryMarketDetail m
                   WHERE m.TerritoryMarketDetailId = TerritoryMarketdetailId AND m.EmployeeId = EmployeeId), 0);
END //

-- The employee's beats (TerritoryMarketDetailId 0: all of them), with their approval and deletion request.
CREATE PROCEDURE TerritoryMarketDetail_Get_By_EmployeeId(IN TerritoryMarketDetailId BIGINT, IN EmployeeId BIGINT)
BEGIN
    SELECT m.TerritoryMarketDetailId, m.TerritoryMarketName, m.IsApproved AS Isapproved, m.EmployeeId, m.ApprovedParentId, m.ApprovalDateTime,
           CASE m.IsApproved WHEN 1 THEN 'Approved' WHEN 2 THEN 'Rejected' ELSE 'Pending' END AS Status, m.IsDelete
    FROM TerritoryMarketDetail m
    WHERE m.EmployeeId = EmployeeId AND (IFNULL(TerritoryMarketDetailId, 0) = 0 OR m.TerritoryMarketDetailId = TerritoryMarketDetailId)
    ORDER BY m.TerritoryMarketName;
END //

CREATE PROCEDURE TerritoryMarketDetails_BusinessPartner_Count(IN TerritoryMarketDetailId BIGINT)
BEGIN
    SELECT COUNT(*) AS BusinessPartnerCount FROM TerritoryMarketBusinessPartner mb WHERE mb.TerritoryMarketDetailId = TerritoryMarketDetailId;
END //

-- The parent approves (1) or rejects (2) a beat.
CREATE PROCEDURE TerritoryMarket_ApprovedStatus_By_ParentEmployeeId(IN TerritoryMarketDetailId BIGINT, IN IsApproved INT, IN ApprovedParentId BIGINT)
BEGIN
    UPDATE TerritoryMarketDetail m SET m.IsApproved = IsApproved, m.ApprovedParentId = ApprovedParentId, m.ApprovalDateTime = NOW()
    WHERE m.TerritoryMarketDetailId = TerritoryMarketDetailId;
END //
DELIMITER ;

-- ===================== The claim of a v2 plan's expenses =====================
DROP PROCEDURE IF EXISTS TourPlan_Detail_Get_IsMeetingFinish_4_ClaimExpense_v2;
DROP PROCEDURE IF EXISTS Tour_Travel_Details_Get_By_DateTime_And_EmployeeId_v2;
DROP PROCEDURE IF EXISTS TourPlan_TotalFare_Get_By_TourPlanId;
DROP PROCEDURE IF EXISTS EmployeeMaster_GPS_Enable_Get;
DROP PROCEDURE IF EXISTS Check_OtherExpenses_Details_v2;
DELIMITER //
-- The details of the plan that are the employee's: his own plan's, or those he has a share of. The app's name for it,
-- TourPlan_Detail_Get_by_TourPlanId_4_Checking_IsMeetingFinish_4_ClaimExpense_v2, is longer than MariaDB's 64 characters.
CREATE PROCEDURE TourPlan_Detail_Get_IsMeetingFinish_4_ClaimExpense_v2(IN TourPlanId BIGINT, IN EmployeeId BIGINT)
BEGIN
    SELECT d.TourPlanDetailId, d.BusinessPartnerId, d.IsMeetingFinished
    FROM TourPlanDetail d JOIN TourPlan t ON t.TourPlanId = d.TourPlanId
    WHERE d.TourPlanId = TourPlanId
      AND (t.EmployeeId = EmployeeId OR EXISTS (SELECT 1 FROM TourPlanDetailEmployee de
                                                 WHERE de.TourPlanDetailId = d.TourPlanDetailId AND de.EmployeeId = EmployeeId))
    ORDER BY d.TourPlanDetailId;
END //

-- The six result sets of the first version, on the visits the employee logged (VisitDetail holds the employee).
CREATE PROCEDURE Tour_Travel_Details_Get_By_DateTime_And_EmployeeId_v2(IN EmployeeId BIGINT, IN TourPlanId BIGINT, IN TourPlanDetailsId BIGINT)
BEGIN
    CALL Tour_Travel_Details_Get_By_DateTime_And_EmployeeId(EmployeeId, TourPlanId, TourPlanDetailsId);
END //

-- The fare of the plan's latest expense claim (0: none claimed).
CREATE PROCEDURE TourPlan_TotalFare_Get_By_TourPlanId(IN TourPlanId BIGINT)
BEGIN
    SELECT IFNULL((SELECT e.Fare FROM TourPlanExpense e WHERE e.TourPlanId = TourPlanId ORDER BY e.TourplanExpenseId DESC LIMIT 1), 0);
END //

CREATE PROCEDURE EmployeeMaster_GPS_Enable_Get(IN EmployeeId BIGINT)
BEGIN
    SELECT e.IsGPSEnable FROM EmployeeMaster e WHERE e.EmployeeId = EmployeeId;
END //

-- How many other expenses the plan already has.
CREATE PROCEDURE Check_OtherExpenses_Details_v2(IN TourPlanId BIGINT)
BEGIN
    SELECT COUNT(*) FROM TourPlanOtherExpense o WHERE o.TourPlanId = TourPlanId;
END //
DELIMITER ;
