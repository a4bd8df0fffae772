-- Tour plans v2 and their approval by RM, ZM and NSM: the employees of a plan, each employee's share of its
-- details, the masters a plan names (other field work, beats/markets, territories), and their procedures.

-- The v2 columns of a plan; a plan's employees (TourPlanEmployee, each with the parent's approval: 0 pending,
-- 1 approved, 2 rejected) and each employee's share of its details (TourPlanDetailEmployee).
ALTER TABLE TourPlan ADD COLUMN IF NOT EXISTS TourPlanName VARCHAR(200) NULL;
ALTER TABLE TourPlan ADD COLUMN IF NOT EXISTS PreferredDay VARCHAR(20) NULL;
ALTER TABLE TourPlan ADD COLUMN IF NOT EXISTS TourPlanType INT NOT NULL DEFAULT 0;
ALTER TABLE TourPlan ADD COLUMN IF NOT EXISTS TerritoryMarketDetailId BIGINT NOT NULL DEFAULT 0;
ALTER TABLE TourPlan ADD COLUMN IF NOT EXISTS OtherFieldWorkId INT NOT NULL DEFAULT 0;
ALTER TABLE TourPlan ADD COLUMN IF NOT EXISTS OtherFieldWorkRemark VARCHAR(500) NULL;
-- The detail of a subordinate's plan that an RM/ZM detail was made from.
ALTER TABLE TourPlanDetail ADD COLUMN IF NOT EXISTS ReferenceTourPlanDetailId BIGINT NULL;
ALTER TABLE BusinessPartnerMaster ADD COLUMN IF NOT EXISTS BestDaytoVisit VARCHAR(20) NULL;
ALTER TABLE StockistMaster ADD COLUMN IF NOT EXISTS StockistCode VARCHAR(50) NULL;

CREATE TABLE IF NOT EXISTS TourPlanEmployee (
    TourPlanEmployeeId BIGINT AUTO_INCREMENT PRIMARY KEY,
    TourPlanId BIGINT NOT NULL,
    EmployeeId BIGINT NOT NULL,
    IsApproved INT NOT NULL DEFAULT 0,
    Remark VARCHAR(500) NULL,
    CreatedDate DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
    UNIQUE KEY UX_TourPlanEmployee (TourPlanId, EmployeeId)
);

CREATE TABLE IF NOT EXISTS TourPlanDetailEmployee (
    TourPlanDetailEmployeeId BIGINT AUTO_INCREMENT PRIMARY KEY,
    TourPlanDetailId BIGINT NOT NULL,
    EmployeeId BIGINT NOT NULL,
    IsApproved INT NOT NULL DEFAULT 0,
    TourPlanId BIGINT NOT NULL,
    UNIQUE KEY UX_TourPlanDetailEmployee (TourPlanDetailId, EmployeeId)
);

-- A beat (patch/market) an employee visits, and its business partners.
CREATE TABLE IF NOT EXISTS TerritoryMarketDetail (
    TerritoryMarketDetailId BIGINT AUTO_INCREMENT PRIMARY KEY,
    TerritoryMarketName VARCHAR(200) NOT NULL,
    EmployeeId BIGINT NULL,
    IsApproved INT NOT NULL DEFAULT 0,
    ApprovedParentId BIGINT NULL,
    CreatedDate DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
);

CREATE TABLE IF NOT EXISTS TerritoryMarketBusinessPartner (
    TerritoryMarketBusinessPartnerId BIGINT AUTO_INCREMENT PRIMARY KEY,
    TerritoryMarketDetailId BIGINT NOT NULL,
    BusinessPartnerId BIGINT NOT NULL,
    CustomerTypeId INT NULL,
    IsStockist BOOL NOT NULL DEFAULT 0
);

-- A plan's details with the partner (or, for IsStockist, the stockist) they name.
CREATE OR REPLACE VIEW TourPlanDetailPartnerView AS
SELECT d.TourPlanDetailId, d.TourPlanId, d.BusinessPartnerId, d.CustomerTypeId, d.IsStockist,
       IF(d.IsStockist, s.StockistCode, bp.BusinessPartnerCode) AS Code,
       IF(d.IsStockist, s.StockistName, bp.FirstName) AS FirstName,
       IF(d.IsStockist, '', bp.LastName) AS LastName,
       IF(d.IsStockist, s.StockistName, bp.FirmName) AS BusinessName,
       bp.BestDaytoVisit AS PreferredDay,
       ct.CustomerTypeName,
       IF(d.IsStockist, sc.CityName, ca.CityAreaName) AS AreaName,
       st.StateName
FROM TourPlanDetail d
LEFT JOIN BusinessPartnerMaster bp ON d.IsStockist = 0 AND bp.BusinessPartnerId = d.BusinessPartnerId
LEFT JOIN StockistMaster s ON d.IsStockist = 1 AND s.StockistId = d.BusinessPartnerId
LEFT JOIN CustomerType ct ON ct.CustomerTypeId = d.CustomerTypeId
LEFT JOIN CityAreaMaster ca ON ca.CityAreaId = bp.CityAreaId
LEFT JOIN CityMaster sc ON sc.CityId = s.CityId
LEFT JOIN StateMaster st ON st.StateId = COALESCE(bp.StateId, sc.StateId);

-- A business partner as the tour-plan searches list it.
CREATE OR REPLACE VIEW TourPlanPartnerView AS
SELECT bp.BusinessPartnerId, bp.FirstName, bp.LastName, bp.FirmName AS BusinessName, bp.CustomerTypeId,
       ca.CityAreaName AS AreaName, st.StateName, bp.EmployeeId AS BMId, bp.BestDaytoVisit,
       bp.IsApproved, bp.IsActive
FROM BusinessPartnerMaster bp
LEFT JOIN CityAreaMaster ca ON ca.CityAreaId = bp.CityAreaId
LEFT JOIN StateMaster st ON st.StateId = bp.StateId;

-- ===================== Saving a plan, its employees and details =====================
DROP PROCEDURE IF EXISTS TourPlan_Save_v2;
DROP PROCEDURE IF EXISTS TourPlan_CheckDuplicate_v2;
DROP PROCEDURE IF EXISTS TourPlan_Employee_Save_v2;
DROP PROCEDURE IF EXISTS TourPlan_Detail_Save_v2;
DROP PROCEDURE IF EXISTS TourPlan_Details_Employee_Save_v2;
DROP PROCEDURE IF EXISTS TourPlan_Detail_Get_by_TourPlanId_4_APP_4_Edit_BM;
DROP PROCEDURE IF EXISTS TourPlan_Employee_Save_By_RMZM;
DROP PROCEDURE IF EXISTS TourPlan_Detail_Save_RM_v2;
DROP PROCEDURE IF EXISTS TourPlan_Detail_Save_By_RMZM;
DROP PROCEDURE IF EXISTS TourPlan_Details_Employee_Save_By_RMZM;
DROP PROCEDURE IF EXISTS TourPlan_Detail_Employee_Delete_By_EmployeeId_v2;
DROP PROCEDURE IF EXISTS TourPlan_Detail_Get_By_TourPlanId_BusinessPartnerId_v2;
DROP PROCEDURE IF EXISTS TourPlan_Get_TourPlanId_By_TourPlanDate;
DELIMITER //
-- TourPlanId 0 adds a plan (its employees are saved by TourPlan_Employee_Save_v2); another id updates it. Returns its id.
CREATE PROCEDURE TourPlan_Save_v2(IN TourPlanId BIGINT, IN TourPlanName VARCHAR(200), IN PreferredDay VARCHAR(20),
    IN TourPlanDate DATE, IN TourPlanType INT, IN TerritoryMarketDetailId BIGINT, IN OtherFieldWorkId INT,
    IN OtherFieldWorkRemark VARCHAR(500))
BEGIN
    IF IFNULL(TourPlanId, 0) = 0 THEN
        INSERT INTO TourPlan (EmployeeId, TourPlanDate, TourPlanName, PreferredDay, TourPlanType, TerritoryMarketDetailId,
                              OtherFieldWorkId, OtherFieldWorkRemark)
        VALUES (0, TourPlanDate, TourPlanName, PreferredDay, IFNULL(TourPlanType, 0), IFNULL(TerritoryMarketDetailId, 0),
                IFNULL(OtherFieldWorkId, 0), OtherFieldWorkRemark);
        SELECT LAST_INSERT_ID();
    ELSE
        UPDATE TourPlan t SET t.TourPlanName = TourPlanName, t.PreferredDay = PreferredDay, t.TourPlanDate = TourPlanDate,
               t.TourPlanType = IFNULL(TourPlanType, t.TourPlanType),
               t.TerritoryMarketDetailId = IFNULL(TerritoryMarketDetailId, t.TerritoryMarketDetailId),
               t.OtherFieldWorkId = IFNULL(OtherFieldWorkId, t.OtherFieldWorkId),
               t.OtherFieldWorkRemark = IFNULL(OtherFieldWorkRemark, t.OtherFieldWorkRemark)
        WHERE t.TourPlanId = TourPlanId;
        SELECT TourPlanId;
    END IF;
END //

-- The id of another plan of the employee on that date (0: none).
CREATE PROCEDURE TourPlan_CheckDuplicate_v2(IN TourPlanId BIGINT, IN TourPlanName VARCHAR(200), IN EmployeeId BIGINT,
    IN PreferredDay VARCHAR(20), IN TourPlanDate DATE)
BEGIN
    SELECT IFNULL(MAX(t.TourPlanId), 0) FROM TourPlan t
    WHERE t.TourPlanDate = TourPlanDate AND t.TourPlanId <> IFNULL(TourPlanId, 0)
      AND (t.EmployeeId = EmployeeId
           OR EXISTS (SELECT 1 FROM TourPlanEmployee te WHERE te.TourPlanId = t.TourPlanId AND te.EmployeeId = EmployeeId));
END //

-- The employee takes part in the plan, its approval pending again; the first employee is the plan's owner.
CREATE PROCEDURE TourPlan_Employee_Save_v2(IN TourPlanId BIGINT, IN EmployeeId BIGINT, IN Remark VARCHAR(500))
BEGIN
    IF EXISTS (SELECT 1 FROM TourPlanEmployee te WHERE te.TourPlanId = TourPlanId AND te.EmployeeId = EmployeeId) THEN
        UPDATE TourPlanEmployee te SET te.IsApproved = 0, te.Remark = IFNULL(Remark, te.Remark)
        WHERE te.TourPlanId = TourPlanId AND te.EmployeeId = EmployeeId;
    ELSE
        INSERT INTO TourPlanEmployee (TourPlanId, EmployeeId, IsApproved, Remark) VALUES (TourPlanId, EmployeeId, 0, Remark);
    END IF;
    UPDATE TourPlan t SET t.EmployeeId = EmployeeId WHERE t.TourPlanId = TourPlanId AND t.EmployeeId = 0;
    SELECT te.TourPlanEmployeeId FROM TourPlanEmployee te WHERE te.TourPlanId = TourPlanId AND te.EmployeeId = EmployeeId;
END //

-- The plan's detail of that business partner, added if missing; returns its id.
CREATE PROCEDURE TourPlan_Detail_Save_v2(IN TourPlanId BIGINT, IN BusinessPartnerId BIGINT, IN CustomerTypeId INT, IN IsStockist BOOL)
BEGIN
    DECLARE vId BIGINT DEFAULT NULL;
    SELECT d.TourPlanDetailId INTO vId FROM TourPlanDetail d
    WHERE d.TourPlanId = TourPlanId AND d.BusinessPartnerId = BusinessPartnerId LIMIT 1;
    IF vId IS NULL THEN
        INSERT INTO TourPlanDetail (TourPlanId, BusinessPartnerId, CustomerTypeId, IsStockist)
        VALUES (TourPlanId, BusinessPartnerId, CustomerTypeId, IFNULL(IsStockist, 0));
        SET vId = LAST_INSERT_ID();
    END IF;
    SELECT vId;
END //

-- The employee visits the detail (or its approval changes).
CREATE PROCEDURE TourPlan_Details_Employee_Save_v2(IN TourPlanDetailId BIGINT, IN EmployeeId BIGINT, IN IsApproved INT, IN TourPlanId BIGINT)
BEGIN
    IF EXISTS (SELECT 1 FROM TourPlanDetailEmployee de WHERE de.TourPlanDetailId = TourPlanDetailId AND de.EmployeeId = EmployeeId) THEN
        UPDATE TourPlanDetailEmployee de SET de.IsApproved = IFNULL(IsApproved, 0)
        WHERE de.TourPlanDetailId = TourPlanDetailId AND de.EmployeeId = EmployeeId;
    ELSE
        INSERT INTO TourPlanDetailEmployee (TourPlanDetailId, EmployeeId, IsApproved, TourPlanId)
        VALUES (TourPlanDetailId, EmployeeId, IFNULL(IsApproved, 0), TourPlanId);
    END IF;
    SELECT de.TourPlanDetailEmployeeId FROM TourPlanDetailEmployee de
    WHERE de.TourPlanDetailId = TourPlanDetailId AND de.EmployeeId = EmployeeId;
END //

-- The details of the plan that the employee visits, with the partner, its area and the employee's approval.
CREATE PROCEDURE TourPlan_Detail_Get_by_TourPlanId_4_APP_4_Edit_BM(IN TourPlanId BIGINT, IN EmployeeId BIGINT)
BEGIN
    SELECT v.TourPlanDetailId, v.TourPlanId, v.BusinessPartnerId, v.Code, v.FirstName, v.LastName, v.BusinessName,
           v.PreferredDay, v.CustomerTypeId, v.CustomerTypeName, v.IsStockist, de.IsApproved, v.AreaName, v.StateName
    FROM TourPlanDetailPartnerView v
    JOIN TourPlanDetailEmployee de ON de.TourPlanDetailId = v.TourPlanDetailId AND de.EmployeeId = EmployeeId
    WHERE v.TourPlanId = TourPlanId
    ORDER BY v.TourPlanDetailId;
END //

-- A plan that a parent (RM/ZM) makes for a subordinate without one.
CREATE PROCEDURE TourPlan_Employee_Save_By_RMZM(IN TourPlanId BIGINT, IN EmployeeId BIGINT, IN ParentEmployeeId BIGINT)
BEGIN
    IF NOT EXISTS (SELECT 1 FROM TourPlanEmployee te WHERE te.TourPlanId = TourPlanId AND te.EmployeeId = EmployeeId) THEN
        INSERT INTO TourPlanEmployee (TourPlanId, EmployeeId, Remark)
        VALUES (TourPlanId, EmployeeId, CONCAT('Tour Plan Created by ', ParentEmployeeId));
    END IF;
    UPDATE TourPlan t SET t.EmployeeId = EmployeeId WHERE t.TourPlanId = TourPlanId AND t.EmployeeId = 0;
    SELECT te.TourPlanEmployeeId FROM TourPlanEmployee te WHERE te.TourPlanId = TourPlanId AND te.EmployeeId = EmployeeId;
END //

-- A detail that an RM puts back in a subordinate's plan: the partner's own customer type.
CREATE PROCEDURE TourPlan_Detail_Save_RM_v2(IN TourPlanId BIGINT, IN BusinessPartnerId BIGINT)
BEGIN
    INSERT INTO TourPlanDetail (TourPlanId, BusinessPartnerId, CustomerTypeId, IsStockist)
    SELECT TourPlanId, BusinessPartnerId, bp.CustomerTypeId, 0 FROM BusinessPartnerMaster bp WHERE bp.BusinessPartnerId = BusinessPartnerId;
    SELECT IF(ROW_COUNT() > 0, LAST_INSERT_ID(), 0);
END //

-- A detail of an RM/ZM plan, made from the subordinate's detail TourPlanDetailId.
CREATE PROCEDURE TourPlan_Detail_Save_By_RMZM(IN TourPlanId BIGINT, IN BusinessPartnerId BIGINT, IN CustomerTypeId INT,
    IN IsStockist BOOL, IN TourPlanDetailId BIGINT)
BEGIN
    INSERT INTO TourPlanDetail (TourPlanId, BusinessPartnerId, CustomerTypeId, IsStockist, ReferenceTourPlanDetailId)
    VALUES (TourPlanId, BusinessPartnerId, CustomerTypeId, IFNULL(IsStockist, 0), TourPlanDetailId);
    SELECT LAST_INSERT_ID();
END //

CREATE PROCEDURE TourPlan_Details_Employee_Save_By_RMZM(IN TourPlanDetailId BIGINT, IN EmployeeId BIGINT, IN IsApproved INT,
    IN TourPlanId BIGINT, IN ParentEmployeeId BIGINT)
BEGIN
    IF EXISTS (SELECT 1 FROM TourPlanDetailEmployee x WHERE x.TourPlanDetailId = TourPlanDetailId AND x.EmployeeId = EmployeeId) THEN
        UPDATE TourPlanDetailEmployee x SET x.IsApproved = IFNULL(IsApproved, 0)
        WHERE x.TourPlanDetailId = TourPlanDetailId AND x.EmployeeId = EmployeeId;
    ELSE
        INSERT INTO TourPlanDetailEmployee (TourPlanDetailId, TourPlanId, EmployeeId, IsApproved)
        VALUES (TourPlanDetailId, TourPlanId, EmployeeId, IFNULL(IsApproved, 0));
    END IF;
    SELECT x.TourPlanDetailEmployeeId FROM TourPlanDetailEmployee x WHERE x.TourPlanDetailId = TourPlanDetailId AND x.EmployeeId = EmployeeId;
END //

-- Removes one employee's share of the plan's details (the details stay).
CREATE PROCEDURE TourPlan_Detail_Employee_Delete_By_EmployeeId_v2(IN EmployeeId BIGINT, IN TourPlanId BIGINT)
BEGIN
    DELETE FROM TourPlanDetailEmployee WHERE TourPlanDetailEmployee.EmployeeId = EmployeeId AND TourPlanDetailEmployee.TourPlanId = TourPlanId;
    SELECT ROW_COUNT();
END //

CREATE PROCEDURE TourPlan_Detail_Get_By_TourPlanId_BusinessPartnerId_v2(IN TourPlanId BIGINT, IN BusinessPartnerId BIGINT)
BEGIN
    SELECT IFNULL(MIN(d.TourPlanDetailId), 0) FROM TourPlanDetail d
    WHERE d.TourPlanId = TourPlanId AND d.BusinessPartnerId = BusinessPartnerId;
END //

CREATE PROCEDURE TourPlan_Get_TourPlanId_By_TourPlanDate(IN EmployeeId BIGINT, IN TourPlanDate DATETIME)
BEGIN
    SELECT IFNULL(MAX(t.TourPlanId), 0) FROM TourPlan t
    JOIN TourPlanEmployee te ON te.TourPlanId = t.TourPlanId
    WHERE te.EmployeeId = EmployeeId AND t.TourPlanDate = DATE(TourPlanDate);
END //
DELIMITER ;

-- ===================== Approval =====================
DROP PROCEDURE IF EXISTS TourPlan_Update_ApprovalStatus_by_ParentEmployeeId_v2;
DROP PROCEDURE IF EXISTS TourPlan_Detail_Update_ApprovalStatus_By_Parent_By_TourPlanId;
DROP PROCEDURE IF EXISTS TourPlan_Get_By_Month_And_EmployeeId_4_App_v2;
DROP PROCEDURE IF EXISTS TourPlan_Get_By_Month_And_EmployeeId_4_App_v2_ZM;
DROP PROCEDURE IF EXISTS TourPlan_Get_By_RM_From_BMID_TourMonthYear_v2_zm;
DROP PROCEDURE IF EXISTS TourPlan_Detail_Get_By_TourPlanId_v2_RM_1;
DROP PROCEDURE IF EXISTS TourPlan_Detail_Get_By_TourPlanId_v2_RM_2;
DROP PROCEDURE IF EXISTS TourPlan_Detail_Get_By_TourPlanId_v2_RM_GET;
DROP PROCEDURE IF EXISTS TourPlan_Detail_Get_By_TourPlanId_v2_RM_GET_ZM;
DROP PROCEDURE IF EXISTS View_TourPlan_By_RM_v2;
DELIMITER //
-- The parent's decision on a subordinate's plan.
CREATE PROCEDURE TourPlan_Update_ApprovalStatus_by_ParentEmployeeId_v2(IN TourPlanId BIGINT, IN IsApproved INT, IN Remark VARCHAR(500),
    IN ApprovedParentId BIGINT, IN BMEmployeeId BIGINT)
BEGIN
    UPDATE TourPlanEmployee te SET te.IsApproved = IsApproved, te.Remark = IFNULL(Remark, te.Remark)
    WHERE te.TourPlanId = TourPlanId AND te.EmployeeId = BMEmployeeId;
    SELECT ROW_COUNT();
END //

-- The same decision on each of the subordinate's details of the plan. (The caller named it
-- TourPlan_Detail_Update_ApprovalStatus_by_ParentEmployeeId_By_TourPlanId, longer than MariaDB's 64 characters.)
CREATE PROCEDURE TourPlan_Detail_Update_ApprovalStatus_By_Parent_By_TourPlanId(IN TourPlanId BIGINT, IN IsApproved INT,
    IN EmployeeId BIGINT, IN ApprovedParentId BIGINT)
BEGIN
    UPDATE TourPlanDetailEmployee x SET x.IsApproved = IsApproved
    WHERE x.TourPlanId = TourPlanId AND x.EmployeeId = EmployeeId;
    SELECT ROW_COUNT();
END //

-- An employee's plans of a month, with how many partners each visits.
CREATE PROCEDURE TourPlan_Get_By_Month_And_EmployeeId_4_App_v2(IN BMEmployeeId BIGINT, IN TourPlanMonth INT, IN TourPlanYear INT)
BEGIN
    SELECT t.TourPlanId, t.TourPlanDate, t.TourPlanName, t.TourPlanType, o.OtherFieldWorkName, m.TerritoryMarketName AS BeatName,
           (SELECT COUNT(*) FROM TourPlanDetailEmployee x WHERE x.TourPlanId = t.TourPlanId AND x.EmployeeId = te.EmployeeId) AS BusinessPartnerCount,
           te.IsApproved
    FROM TourPlan t
    JOIN TourPlanEmployee te ON te.TourPlanId = t.TourPlanId AND te.EmployeeId = BMEmployeeId
    LEFT JOIN OtherFieldWork o ON o.OtherFieldWorkId = t.OtherFieldWorkId
    LEFT JOIN TerritoryMarketDetail m ON m.TerritoryMarketDetailId = t.TerritoryMarketDetailId
    WHERE MONTH(t.TourPlanDate) = TourPlanMonth AND YEAR(t.TourPlanDate) = TourPlanYear
    ORDER BY t.TourPlanDate;
END //

-- A ZM reads the plans of a month of an employee under him.
CREATE PROCEDURE TourPlan_Get_By_Month_And_EmployeeId_4_App_v2_ZM(IN EmployeeId BIGINT, IN BMEmployeeId BIGINT, IN TourPlanMonth INT, IN TourPlanYear INT)
BEGIN
    SELECT t.TourPlanId, t.TourPlanDate, t.TourPlanName, t.TourPlanType, o.OtherFieldWorkName,
           (SELECT COUNT(*) FROM TourPlanDetailEmployee x WHERE x.TourPlanId = t.TourPlanId AND x.EmployeeId = te.EmployeeId) AS BusinessPartnerCount,
           te.IsApproved
    FROM TourPlan t
    JOIN TourPlanEmployee te ON te.TourPlanId = t.TourPlanId AND te.EmployeeId = BMEmployeeId
    LEFT JOIN OtherFieldWork o ON o.OtherFieldWorkId = t.OtherFieldWorkId
    WHERE MONTH(t.TourPlanDate) = TourPlanMonth AND YEAR(t.TourPlanDate) = TourPlanYear
    ORDER BY t.TourPlanDate;
END //

-- A ZM reads an RM's plans of a month.
CREATE PROCEDURE TourPlan_Get_By_RM_From_BMID_TourMonthYear_v2_zm(IN EmployeeId BIGINT, IN TourPlanMonth INT, IN TourPlanYear INT, IN RMEmployeeId BIGINT)
BEGIN
    SELECT t.TourPlanId, t.TourPlanDate, t.TourPlanName,
           (SELECT COUNT(*) FROM TourPlanDetailEmployee x WHERE x.TourPlanId = t.TourPlanId AND x.EmployeeId = te.EmployeeId) AS BusinessPartnerCount
    FROM TourPlan t
    JOIN TourPlanEmployee te ON te.TourPlanId = t.TourPlanId AND te.EmployeeId = RMEmployeeId
    WHERE MONTH(t.TourPlanDate) = TourPlanMonth AND YEAR(t.TourPlanDate) = TourPlanYear
    ORDER BY t.TourPlanDate;
END //

-- The details of a BM's plan that the RM (EmployeeId) joins ...
CREATE PROCEDURE TourPlan_Detail_Get_By_TourPlanId_v2_RM_1(IN TourPlanId BIGINT, IN EmployeeId BIGINT, IN BMEmployeeId BIGINT)
BEGIN
    SELECT v.TourPlanDetailId, v.BusinessPartnerId, v.Code, v.FirstName, v.LastName, v.BusinessName, v.PreferredDay,
           v.CustomerTypeName, v.CustomerTypeId AS CustomerType
    FROM TourPlanDetailPartnerView v
    WHERE v.TourPlanId = TourPlanId
      AND EXISTS (SELECT 1 FROM TourPlanDetailEmployee x WHERE x.TourPlanDetailId = v.TourPlanDetailId AND x.EmployeeId = EmployeeId)
    ORDER BY v.TourPlanDetailId;
END //

-- ... and the BM's details that the RM does not join.
CREATE PROCEDURE TourPlan_Detail_Get_By_TourPlanId_v2_RM_2(IN TourPlanId BIGINT, IN EmployeeId BIGINT, IN BMEmployeeId BIGINT)
BEGIN
    SELECT v.TourPlanDetailId, v.BusinessPartnerId, v.Code, v.FirstName, v.LastName, v.BusinessName, v.PreferredDay,
           v.CustomerTypeName, v.CustomerTypeId AS CustomerType
    FROM TourPlanDetailPartnerView v
    WHERE v.TourPlanId = TourPlanId
      AND EXISTS (SELECT 1 FROM TourPlanDetailEmployee x WHERE x.TourPlanDetailId = v.TourPlanDetailId AND x.EmployeeId = BMEmployeeId)
      AND NOT EXISTS (SELECT 1 FROM TourPlanDetailEmployee x WHERE x.TourPlanDetailId = v.TourPlanDetailId AND x.EmployeeId = EmployeeId)
    ORDER BY v.TourPlanDetailId;
END //

-- A plan's details with the owner's approval of each.
CREATE PROCEDURE TourPlan_Detail_Get_By_TourPlanId_v2_RM_GET(IN TourPlanId BIGINT)
BEGIN
    SELECT v.TourPlanDetailId, v.BusinessPartnerId, v.Code, v.FirstName, v.LastName, v.BusinessName, v.PreferredDay,
           v.CustomerTypeName, v.CustomerTypeId AS CustomerType, IFNULL(x.IsApproved, 0) AS TPDEIsApproved
    FROM TourPlanDetailPartnerView v
    JOIN TourPlan t ON t.TourPlanId = v.TourPlanId
    LEFT JOIN TourPlanDetailEmployee x ON x.TourPlanDetailId = v.TourPlanDetailId AND x.EmployeeId = t.EmployeeId
    WHERE v.TourPlanId = TourPlanId
    ORDER BY v.TourPlanDetailId;
END //

-- A plan's details with the given RM's share of each.
CREATE PROCEDURE TourPlan_Detail_Get_By_TourPlanId_v2_RM_GET_ZM(IN TourPlanId BIGINT, IN RMEmployeeId BIGINT)
BEGIN
    SELECT v.TourPlanDetailId, v.BusinessPartnerId, v.Code, v.FirstName, v.LastName, v.BusinessName, v.PreferredDay,
           v.CustomerTypeName, v.CustomerTypeId AS CustomerType, IFNULL(x.IsApproved, 0) AS TPDEIsApproved
    FROM TourPlanDetailPartnerView v
    LEFT JOIN TourPlanDetailEmployee x ON x.TourPlanDetailId = v.TourPlanDetailId AND x.EmployeeId = RMEmployeeId
    WHERE v.TourPlanId = TourPlanId
    ORDER BY v.TourPlanDetailId;
END //

-- A BM's plan as the RM views it: the details the BM visits, with the BM's approval of each.
CREATE PROCEDURE View_TourPlan_By_RM_v2(IN TourPlanId BIGINT, IN BMEmployeeId BIGINT)
BEGIN
    SELECT v.TourPlanDetailId, v.BusinessPartnerId, v.Code, v.FirstName, v.LastName, v.BusinessName,
           v.CustomerTypeName, v.CustomerTypeId AS CustomerType, x.IsApproved AS TPDEIsApproved
    FROM TourPlanDetailPartnerView v
    JOIN TourPlanDetailEmployee x ON x.TourPlanDetailId = v.TourPlanDetailId AND x.EmployeeId = BMEmployeeId
    WHERE v.TourPlanId = TourPlanId
    ORDER BY v.TourPlanDetailId;
END //

DELIMITER ;

-- ===================== Searches of a parent (RM, ZM, NSM) over the employees under him =====================
DROP PROCEDURE IF EXISTS BusinessManager_List_Get_by_Parent_EmployeeId_N_Headquater;
DROP PROCEDURE IF EXISTS BusinessManager_List_Get_by_Parent_EmployeeId_N_Headquater_4_NSM;
DROP PROCEDURE IF EXISTS BusinessPartner_Get_Distinct_Area_EmployeeWise_By_Parent;
DROP PROCEDURE IF EXISTS BusinessPartnerMaster_AreaName_Get_By_Parent_HeadQuater;
DROP PROCEDURE IF EXISTS StockistMaster_Get_4_App_by_RMZM;
DROP PROCEDURE IF EXISTS TourPlan_Search_BusinessPartner_4_RMZM;
DROP PROCEDURE IF EXISTS TourPlan_Search_BusinessPartner_By_Area_By_Parent;
DROP PROCEDURE IF EXISTS TerritoryMarketBusinessPartner_Get;
DELIMITER //
-- Every active employee under the parent, at any depth, with name, designation and head quarter.
CREATE PROCEDURE BusinessManager_List_Get_by_Parent_EmployeeId_N_Headquater(IN EmployeeId BIGINT)
BEGIN
    WITH RECURSIVE team AS (
        SELECT e.EmployeeId FROM EmployeeMaster e WHERE e.ParentEmployeeId = EmployeeId
        UNION
        SELECT e.EmployeeId FROM EmployeeMaster e JOIN team ON e.ParentEmployeeId = team.EmployeeId
    )
    SELECT e.EmployeeId,
           CONCAT(IFNULL(e.FirstName, ''), ' ', IFNULL(e.LastName, ''), ' (', IFNULL(d.ShortName, ''), ' - ', IFNULL(e.HeadQuater, ''), ')') AS EmployeeDetail,
           e.HeadQuater, d.ShortName AS Designation, e.ParentEmployeeId
    FROM team JOIN EmployeeMaster e ON e.EmployeeId = team.EmployeeId
    LEFT JOIN Designation d ON d.DesignationId = e.DesignationId
    WHERE e.IsActive = 1
    ORDER BY e.HeadQuater, e.FirstName;
END //

-- The same for an NSM, of one designation (EntityType: NSM, ZM, RM, BM) when given.
CREATE PROCEDURE BusinessManager_List_Get_by_Parent_EmployeeId_N_Headquater_4_NSM(IN EmployeeId BIGINT, IN EntityType VARCHAR(20))
BEGIN
    WITH RECURSIVE team AS (
        SELECT e.EmployeeId FROM EmployeeMaster e WHERE e.ParentEmployeeId = EmployeeId
        UNION
        SELECT e.EmployeeId FROM EmployeeMaster e JOIN team ON e.ParentEmployeeId = team.EmployeeId
    )
    SELECT e.EmployeeId,
           CONCAT(IFNULL(e.FirstName, ''), ' ', IFNULL(e.LastName, ''), ' (', IFNULL(d.ShortName, ''), ' - ', IFNULL(e.HeadQuater, ''), ')') AS EmployeeDetail,
           e.HeadQuater, d.ShortName AS Designation, e.ParentEmployeeId
    FROM team JOIN EmployeeMaster e ON e.EmployeeId = team.EmployeeId
    LEFT JOIN Designation d ON d.DesignationId = e.DesignationId
    WHERE e.IsActive = 1 AND (IFNULL(EntityType, '') = '' OR d.ShortName = EntityType)
    ORDER BY e.HeadQuater, e.FirstName;
END //

-- Areas of the partners of the given employees (a list such as '10','11').
CREATE PROCEDURE BusinessPartner_Get_Distinct_Area_EmployeeWise_By_Parent(IN EmployeeId VARCHAR(4000))
BEGIN
    SELECT DISTINCT v.AreaName FROM TourPlanPartnerView v
    WHERE FIND_IN_SET(v.BMId, REPLACE(REPLACE(EmployeeId, '''', ''), ' ', '')) > 0 AND v.AreaName IS NOT NULL AND v.IsActive = 1
    ORDER BY v.AreaName;
END //

-- Areas of the partners of every employee under the parent.
CREATE PROCEDURE BusinessPartnerMaster_AreaName_Get_By_Parent_HeadQuater(IN EmployeeId BIGINT)
BEGIN
    WITH RECURSIVE team AS (
        SELECT e.EmployeeId FROM EmployeeMaster e WHERE e.ParentEmployeeId = EmployeeId
        UNION
        SELECT e.EmployeeId FROM EmployeeMaster e JOIN team ON e.ParentEmployeeId = team.EmployeeId
    )
    SELECT DISTINCT v.AreaName FROM TourPlanPartnerView v JOIN team ON team.EmployeeId = v.BMId
    WHERE v.AreaName IS NOT NULL AND v.IsActive = 1
    ORDER BY v.AreaName;
END //

-- Stockists of the given employees (a list such as '10','11').
CREATE PROCEDURE StockistMaster_Get_4_App_by_RMZM(IN EmployeeId VARCHAR(4000))
BEGIN
    SELECT s.StockistId, s.StockistName, s.StockistCode, c.CityName AS AreaName, st.StateName, s.EmployeeId AS BMId
    FROM StockistMaster s
    LEFT JOIN CityMaster c ON c.CityId = s.CityId
    LEFT JOIN StateMaster st ON st.StateId = c.StateId
    WHERE FIND_IN_SET(s.EmployeeId, REPLACE(REPLACE(EmployeeId, '''', ''), ' ', '')) > 0 AND s.IsActive = 1
    ORDER BY s.StockistName;
END //

-- Partners of the given employees of a customer type (0: any) best visited on the day (empty: any).
CREATE PROCEDURE TourPlan_Search_BusinessPartner_4_RMZM(IN EmployeeId VARCHAR(4000), IN CustomerType INT, IN BestDaytoVisit VARCHAR(20), IN AreaName VARCHAR(4000))
BEGIN
    SELECT v.BusinessPartnerId, v.FirstName, v.LastName, v.BusinessName, v.CustomerTypeId, v.AreaName, v.StateName, v.BMId
    FROM TourPlanPartnerView v
    WHERE FIND_IN_SET(v.BMId, REPLACE(REPLACE(EmployeeId, '''', ''), ' ', '')) > 0 AND v.IsActive = 1
      AND (IFNULL(CustomerType, 0) = 0 OR v.CustomerTypeId = CustomerType)
      AND (IFNULL(BestDaytoVisit, '') = '' OR v.BestDaytoVisit = BestDaytoVisit)
      AND (IFNULL(AreaName, '') = '' OR FIND_IN_SET(v.AreaName, REPLACE(AreaName, '''', '')) > 0)
    ORDER BY v.BusinessName;
END //

-- Partners of the given employees in the given areas (lists such as '10','11' and 'A','B').
CREATE PROCEDURE TourPlan_Search_BusinessPartner_By_Area_By_Parent(IN EmployeeId VARCHAR(4000), IN AreaName VARCHAR(4000))
BEGIN
    SELECT v.BusinessPartnerId, v.FirstName, v.LastName, v.BusinessName, v.CustomerTypeId, v.AreaName, v.StateName, v.BMId
    FROM TourPlanPartnerView v
    WHERE FIND_IN_SET(v.BMId, REPLACE(REPLACE(EmployeeId, '''', ''), ' ', '')) > 0 AND v.IsActive = 1
      AND FIND_IN_SET(v.AreaName, REPLACE(IFNULL(AreaName, ''), '''', '')) > 0
    ORDER BY v.BusinessName;
END //

-- The partners of a beat.
CREATE PROCEDURE TerritoryMarketBusinessPartner_Get(IN TerritoryMarketDetailId BIGINT)
BEGIN
    SELECT v.BusinessPartnerId, v.FirstName, v.LastName, v.BusinessName, v.CustomerTypeId, v.AreaName, v.StateName, v.BMId,
           v.IsApproved, mb.IsStockist, mb.TerritoryMarketDetailId, bp.BusinessPartnerCode AS Code, ct.CustomerTypeName
    FROM TerritoryMarketBusinessPartner mb
    JOIN TourPlanPartnerView v ON v.BusinessPartnerId = mb.BusinessPartnerId
    JOIN BusinessPartnerMaster bp ON bp.BusinessPartnerId = mb.BusinessPartnerId
    LEFT JOIN CustomerType ct ON ct.CustomerTypeId = v.CustomerTypeId
    WHERE mb.TerritoryMarketDetailId = TerritoryMarketDetailId;
END //

DELIMITER ;
