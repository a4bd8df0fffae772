-- Tour plans (first version) and field visits. A plan (TourPlan) belongs to one employee and is approved by the
-- parent as a whole (TourPlan.IsApproved: 0 pending, 1 approved, 2 rejected); each of its business partners
-- (TourPlanDetail) is approved on its own. The app logs each step of a visit to a plan's business partner in
-- VisitDetail (1 tour started, 2 reached, 3 meeting started, 4 and 5 ended). The older visit form records a
-- Visit (travel mode, vehicle) with its meetings (VisitPartnerDetail) and their positions (VisitDetailLatLong).
ALTER TABLE TourPlan ADD COLUMN IF NOT EXISTS StateId BIGINT NULL;
ALTER TABLE TourPlan ADD COLUMN IF NOT EXISTS CityId BIGINT NULL;
ALTER TABLE TourPlan ADD COLUMN IF NOT EXISTS CityAreaId BIGINT NULL;
ALTER TABLE TourPlan ADD COLUMN IF NOT EXISTS CustomerTypeId INT NULL;
ALTER TABLE TourPlan ADD COLUMN IF NOT EXISTS RMEmployeeId BIGINT NULL;
ALTER TABLE TourPlan ADD COLUMN IF NOT EXISTS ZMEmployeeId BIGINT NULL;
ALTER TABLE TourPlan ADD COLUMN IF NOT EXISTS IsApproved INT NOT NULL DEFAULT 0;
ALTER TABLE TourPlan ADD COLUMN IF NOT EXISTS ApprovalRemark VARCHAR(500) NULL;
ALTER TABLE TourPlan ADD COLUMN IF NOT EXISTS ApprovalDateTime DATETIME NULL;
ALTER TABLE TourPlanDetail ADD COLUMN IF NOT EXISTS IsApproved INT NOT NULL DEFAULT 0;
ALTER TABLE TourPlanDetail ADD COLUMN IF NOT EXISTS RMEmployeeId BIGINT NULL;
ALTER TABLE TourPlanDetail ADD COLUMN IF NOT EXISTS ZMEmployeeId BIGINT NULL;

CREATE TABLE IF NOT EXISTS Visit (
    VisitId BIGINT AUTO_INCREMENT PRIMARY KEY,
    VisitDate DATE NOT NULL,
    TravelMode VARCHAR(100) NULL,
    VehicleRegistrationNo VARCHAR(50) NULL,
    TravelledWithSenior BOOL NOT NULL DEFAULT 0,
    Remark VARCHAR(500) NULL,
    EmployeeId BIGINT NOT NULL,
    TourPlanId BIGINT NULL,
    CreatedDate DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
);

CREATE TABLE IF NOT EXISTS VisitPartnerDetail (
    VisitDetailId BIGINT AUTO_INCREMENT PRIMARY KEY,
    VisitId BIGINT NOT NULL,
    BMMeetingOptionId INT NULL,
    OtherRemark VARCHAR(500) NULL,
    TourPlanDetailId BIGINT NULL
);

CREATE TABLE IF NOT EXISTS VisitDetailLatLong (
    VisitDetailLatLongId BIGINT AUTO_INCREMENT PRIMARY KEY,
    VisitDetailId BIGINT NOT NULL,
    Latitude VARCHAR(50) NULL,
    Longitude VARCHAR(50) NULL,
    KMTravelled INT NULL,
    FromTime VARCHAR(20) NULL,
    ToTime VARCHAR(20) NULL
);

-- ===================== Plans of an employee =====================
DROP PROCEDURE IF EXISTS TourPlan_CheckDuplicate;
DROP PROCEDURE IF EXISTS TourPlan_Exists_4_Deviation;
DROP PROCEDURE IF EXISTS TourPlan_Detail_Save;
DROP PROCEDURE IF EXISTS TourPlan_Delete_By_TourPlanId;
DROP PROCEDURE IF EXISTS TourPlan_Get_By_EmployeeId_4_App;
DROP PROCEDURE IF EXISTS TourPlan_Get_by_TourPlanId_4_APP;
DROP PROCEDURE IF EXISTS TourPlan_Get_by_TourPlanDate_4_APP;
DROP PROCEDURE IF EXISTS TourPlan_Detail_Get_by_TourPlanId_4_APP;
DROP PROCEDURE IF EXISTS TourPlan_Detail_Get_by_TourPlanId_4_APP_4_Edit;
DROP PROCEDURE IF EXISTS TourPlan_Detail_Get_BusinessPartnerId_By_TourPlanDetailId;
DROP PROCEDURE IF EXISTS BusinessPartnerMaster_Get_CustomerTypeId_By_BusinessPartnerId;
DELIMITER //

-- Plans of the employee on that date other than TourPlanId.
CREATE PROCEDURE TourPlan_CheckDuplicate(IN TourPlanId BIGINT, IN TourPlanName VARCHAR(200), IN EmployeeId BIGINT,
    IN PreferredDay VARCHAR(20), IN TourPlanDate DATE)
BEGIN
    SELECT COUNT(*) FROM TourPlan t
    WHERE t.EmployeeId = EmployeeId AND t.TourPlanDate = TourPlanDate AND t.TourPlanId <> IFNULL(TourPlanId, 0);
END //

-- The employee's plan on that date (none: no row).
CREATE PROCEDURE TourPlan_Exists_4_Deviation(IN EmployeeId BIGINT, IN TourPlanDate DATE)
BEGIN
    SELECT MIN(t.TourPlanId) FROM TourPlan t WHERE t.EmployeeId = EmployeeId AND t.TourPlanDate = TourPlanDate
    HAVING MIN(t.TourPlanId) IS NOT NULL;
END //

-- The business partner joins the plan (or has its approval set again if it is on it); returns the detail's id.
CREATE PROCEDURE TourPlan_Detail_Save(IN TourPlanId BIGINT, IN BusinessPartnerId BIGINT, IN IsApproved INT,
    IN RMEmployeeId BIGINT, IN ZMEmployeeId BIGINT)
BEGIN
    DECLARE vId BIGINT DEFAULT NULL;
    SELECT d.TourPlanDetailId INTO vId FROM TourPlanDetail d
    WHERE d.TourPlanId = TourPlanId AND d.BusinessPartnerId = BusinessPartnerId LIMIT 1;
    IF vId IS NULL THEN
        INSERT INTO TourPlanDetail (TourPlanId, BusinessPartnerId, CustomerTypeId, IsApproved, RMEmployeeId, ZMEmployeeId)
        SELECT TourPlanId, BusinessPartnerId, b.CustomerTypeId, IFNULL(IsApproved, 0), NULLIF(RMEmployeeId, 0), NULLIF(ZMEmployeeId, 0)
        FROM (SELECT 1) x LEFT JOIN BusinessPartnerMaster b ON b.BusinessPartnerId = BusinessPartnerId;
        SET vId = LAST_INSERT_ID();
    ELSE
        UPDATE TourPlanDetail d SET d.IsApproved = IFNULL(IsApproved, d.IsApproved) WHERE d.TourPlanDetailId = vId;
    END IF;
    SELECT vId;
END //

CREATE PROCEDURE TourPlan_Delete_By_TourPlanId(IN TourPlanId BIGINT)
BEGIN
    DELETE d FROM TourPlanDetail d WHERE d.TourPlanId = TourPlanId;
    DELETE t FROM TourPlan t WHERE t.TourPlanId = TourPlanId;
END //

-- The employee's plans of the month.
CREATE PROCEDURE TourPlan_Get_By_EmployeeId_4_App(IN EmployeeId BIGINT, IN iMonth INT, IN iYear INT)
BEGIN
    SELECT t.TourPlanId, t.TourPlanName, t.PreferredDay, t.TourPlanDate,
           (SELECT COUNT(*) FROM TourPlanDetail d WHERE d.TourPlanId = t.TourPlanId) AS BPCount,
           t.IsApproved, s.StateName, c.CityName
    FROM TourPlan t
    LEFT JOIN StateMaster s ON s.StateId = t.StateId
    LEFT JOIN CityMaster c ON c.CityId = t.CityId
    WHERE t.EmployeeId = EmployeeId AND MONTH(t.TourPlanDate) = iMonth AND YEAR(t.TourPlanDate) = iYear
    ORDER BY t.TourPlanDate, t.TourPlanId;
END //

CREATE PROCEDURE TourPlan_Get_by_TourPlanId_4_APP(IN TourPlanId BIGINT)
BEGIN
    SELECT t.TourPlanId, t.TourPlanName, t.EmployeeId, t.PreferredDay, t.TourPlanDate, t.Remarks AS Remark,
           t.StateId, s.StateName, t.CityId, c.CityName, t.CityAreaId, a.CityAreaName, t.CustomerTypeId,
           t.IsApproved, t.ApprovalRemark, t.ApprovalDateTime
    FROM TourPlan t
    LEFT JOIN StateMaster s ON s.StateId = t.StateId
    LEFT JOIN CityMaster c ON c.CityId = t.CityId
    LEFT JOIN CityAreaMaster a ON a.CityAreaId = t.CityAreaId
    WHERE t.TourPlanId = TourPlanId;
END //

CREATE PROCEDURE TourPlan_Get_by_TourPlanDate_4_APP(IN TourPlanDate DATE, IN EmployeeId BIGINT)
BEGIN
    SELECT t.TourPlanId, t.TourPlanName, t.EmployeeId, t.PreferredDay, t.TourPlanDate, t.Remarks AS Remark,
           t.StateId, s.StateName, t.CityId, c.CityName, t.CityAreaId, a.CityAreaName, t.CustomerTypeId,
           t.IsApproved, t.ApprovalRemark, t.ApprovalDateTime
    FROM TourPlan t
    LEFT JOIN StateMaster s ON s.StateId = t.StateId
    LEFT JOIN CityMaster c ON c.CityId = t.CityId
    LEFT JOIN CityAreaMaster a ON a.CityAreaId = t.CityAreaId
    WHERE t.EmployeeId = EmployeeId AND t.TourPlanDate = TourPlanDate
    ORDER BY t.TourPlanId;
END //

-- The plan's business partners with where their visit stands (the last step logged, 0: not started).
CREATE PROCEDURE TourPlan_Detail_Get_by_TourPlanId_4_APP(IN TourPlanId BIGINT)
BEGIN
    SELECT d.TourPlanDetailId, d.TourPlanId, d.BusinessPartnerId, b.BusinessPartnerCode AS Code, b.FirstName, b.LastName,
           b.FirmName AS BusinessName, d.CustomerTypeId, ct.CustomerTypeName, b.MobileNo, b.Address, a.CityAreaName AS AreaName,
           b.Latitude, b.Longitude, d.IsApproved, d.IsMeetingFinished,
           IFNULL((SELECT v.VisitStatus FROM VisitDetail v WHERE v.TourPlanDetailId = d.TourPlanDetailId
                   ORDER BY v.VisitDetailId DESC LIMIT 1), 0) AS VisitStatus
    FROM TourPlanDetail d
    LEFT JOIN BusinessPartnerMaster b ON b.BusinessPartnerId = d.BusinessPartnerId
    LEFT JOIN CustomerType ct ON ct.CustomerTypeId = d.CustomerTypeId
    LEFT JOIN CityAreaMaster a ON a.CityAreaId = b.CityAreaId
    WHERE d.TourPlanId = TourPlanId
    ORDER BY d.TourPlanDetailId;
END //

CREATE PROCEDURE TourPlan_Detail_Get_by_TourPlanId_4_APP_4_Edit(IN TourPlanId BIGINT)
BEGIN
    SELECT d.TourPlanDetailId, d.TourPlanId, d.BusinessPartnerId, b.BusinessPartnerCode AS Code, b.FirstName, b.LastName,
           b.FirmName AS BusinessName, d.CustomerTypeId, ct.CustomerTypeName, a.CityAreaName AS AreaName, d.IsApproved
    FROM TourPlanDetail d
    LEFT JOIN BusinessPartnerMaster b ON b.BusinessPartnerId = d.BusinessPartnerId
    LEFT JOIN CustomerType ct ON ct.CustomerTypeId = d.CustomerTypeId
    LEFT JOIN CityAreaMaster a ON a.CityAreaId = b.CityAreaId
    WHERE d.TourPlanId = TourPlanId
    ORDER BY d.TourPlanDetailId;
END //

CREATE PROCEDURE TourPlan_Detail_Get_BusinessPartnerId_By_TourPlanDetailId(IN TourPlanDetailId BIGINT)
BEGIN
    SELECT d.BusinessPartnerId FROM TourPlanDetail d WHERE d.TourPlanDetailId = TourPlanDetailId;
END //

CREATE PROCEDURE BusinessPartnerMaster_Get_CustomerTypeId_By_BusinessPartnerId(IN BusinessPartnerId BIGINT)
BEGIN
    SELECT b.CustomerTypeId FROM BusinessPartnerMaster b WHERE b.BusinessPartnerId = BusinessPartnerId;
END //
DELIMITER ;

-- ===================== Searching business partners for a plan =====================
DROP PROCEDURE IF EXISTS TourPlan_Search_BusinessPartner;
DROP PROCEDURE IF EXISTS TourPlan_Search_BusinessPartner_By_Area;
DELIMITER //

-- Active partners of the employee of that customer type (0: any), best day to visit ('' : any) and area ('' : any).
CREATE PROCEDURE TourPlan_Search_BusinessPartner(IN EmployeeId BIGINT, IN CustomerType INT, IN BestDaytoVisit VARCHAR(20),
    IN AreaName VARCHAR(200))
BEGIN
    SELECT b.BusinessPartnerId, b.BusinessPartnerCode AS Code, b.FirstName, b.LastName, b.CustomerTypeId, ct.CustomerTypeName,
           b.FirmName AS BusinessName, b.BestDaytoVisit, a.CityAreaName AS AreaName, s.StateName
    FROM BusinessPartnerMaster b
    LEFT JOIN CustomerType ct ON ct.CustomerTypeId = b.CustomerTypeId
    LEFT JOIN CityAreaMaster a ON a.CityAreaId = b.CityAreaId
    LEFT JOIN StateMaster s ON s.StateId = b.StateId
    WHERE b.IsActive = 1 AND b.EmployeeId = EmployeeId
      AND (IFNULL(CustomerType, 0) = 0 OR b.CustomerTypeId = CustomerType)
      AND (IFNULL(BestDaytoVisit, '') = '' OR b.BestDaytoVisit = BestDaytoVisit)
      AND (IFNULL(AreaName, '') = '' OR a.CityAreaName = AreaName)
    ORDER BY b.FirstName, b.LastName;
END //

-- Active partners of the employee in the areas named by AreaName, a list of quoted names ('A','B').
CREATE PROCEDURE TourPlan_Search_BusinessPartner_By_Area(IN EmployeeId BIGINT, IN AreaName VARCHAR(4000))
BEGIN
    SELECT b.BusinessPartnerId, b.BusinessPartnerCode AS Code, b.FirstName, b.LastName, b.CustomerTypeId, ct.CustomerTypeName,
           b.FirmName AS BusinessName, a.CityAreaName AS AreaName, s.StateName
    FROM BusinessPartnerMaster b
    LEFT JOIN CustomerType ct ON ct.CustomerTypeId = b.CustomerTypeId
    LEFT JOIN CityAreaMaster a ON a.CityAreaId = b.CityAreaId
    LEFT JOIN StateMaster s ON s.StateId = b.StateId
    WHERE b.IsActive = 1 AND b.EmployeeId = EmployeeId
      AND LOCATE(CONCAT('''', REPLACE(a.CityAreaName, '''', ''''''), ''''), AreaName) > 0
    ORDER BY b.FirstName, b.LastName;
END //
DELIMITER ;

-- ===================== Plans seen and edited by the RM, approval by the parent =====================
DROP PROCEDURE IF EXISTS TourPlan_Save_By_RM;
DROP PROCEDURE IF EXISTS TourPlan_Detail_Save_4_RM;
DROP PROCEDURE IF EXISTS TourPlan_Detail_Delete_By_TourPlanId_By_RM;
DROP PROCEDURE IF EXISTS TourPlan_Detail_Delete_By_TourPlanId;
DROP PROCEDURE IF EXISTS TourPlan_Delete_By_TourPlanId_By_RM;
DROP PROCEDURE IF EXISTS TourPlan_Get_By_RM_From_RMID_TourMonthYear;
DROP PROCEDURE IF EXISTS TourPlan_Get_By_RM_From_BMID_TourMonthYear;
DROP PROCEDURE IF EXISTS TourPlan_Detail_Get_By_TourPlanId;
DROP PROCEDURE IF EXISTS TourPlan_Update_ApprovalStatus_by_ParentEmployeeId;
DROP PROCEDURE IF EXISTS TourPlan_Detail_Update_ApprovalStatus_by_ParentEmployeeId;
DELIMITER //

-- The RM takes the plan over for editing.
CREATE PROCEDURE TourPlan_Save_By_RM(IN TourPlanId BIGINT, IN RMEmployeeId BIGINT)
BEGIN
    UPDATE TourPlan t SET t.RMEmployeeId = RMEmployeeId WHERE t.TourPlanId = TourPlanId;
END //

CREATE PROCEDURE TourPlan_Detail_Save_4_RM(IN TourPlanId BIGINT, IN BusinessPartnerId BIGINT, IN RMEmployeeId BIGINT)
BEGIN
    CALL TourPlan_Detail_Save(TourPlanId, BusinessPartnerId, 0, RMEmployeeId, 0);
END //

CREATE PROCEDURE TourPlan_Detail_Delete_By_TourPlanId_By_RM(IN TourPlanId BIGINT)
BEGIN
    DELETE d FROM TourPlanDetail d WHERE d.TourPlanId = TourPlanId;
    SELECT ROW_COUNT();
END //

-- A plan's details go, with each employee's share of them, before the plan is saved again.
CREATE PROCEDURE TourPlan_Detail_Delete_By_TourPlanId(IN TourPlanId BIGINT)
BEGIN
    DELETE x FROM TourPlanDetailEmployee x WHERE x.TourPlanId = TourPlanId;
    DELETE d FROM TourPlanDetail d WHERE d.TourPlanId = TourPlanId;
    SELECT ROW_COUNT();
END //

CREATE PROCEDURE TourPlan_Delete_By_TourPlanId_By_RM(IN TourPlanId BIGINT)
BEGIN
    CALL TourPlan_Delete_By_TourPlanId(TourPlanId);
END //

-- Plans of the month of the employees who report to the RM.
CREATE PROCEDURE TourPlan_Get_By_RM_From_RMID_TourMonthYear(IN EmployeeId BIGINT, IN TourPlanMonth INT, IN TourPlanYear INT)
BEGIN
    SELECT t.TourPlanId, t.TourPlanName, t.TourPlanDate, t.EmployeeId,
           (SELECT COUNT(*) FROM TourPlanDetail d WHERE d.TourPlanId = t.TourPlanId) AS BPCount, t.IsApproved AS IsRMApproved
    FROM TourPlan t
    JOIN EmployeeMaster e ON e.EmployeeId = t.EmployeeId
    WHERE e.ParentEmployeeId = EmployeeId AND MONTH(t.TourPlanDate) = TourPlanMonth AND YEAR(t.TourPlanDate) = TourPlanYear
    ORDER BY t.TourPlanDate, t.TourPlanId;
END //

-- Plans of the month of the employee.
CREATE PROCEDURE TourPlan_Get_By_RM_From_BMID_TourMonthYear(IN EmployeeId BIGINT, IN TourPlanMonth INT, IN TourPlanYear INT)
BEGIN
    SELECT t.TourPlanId, t.TourPlanName, t.TourPlanDate,
           (SELECT COUNT(*) FROM TourPlanDetail d WHERE d.TourPlanId = t.TourPlanId) AS BPCount, t.IsApproved
    FROM TourPlan t
    WHERE t.EmployeeId = EmployeeId AND MONTH(t.TourPlanDate) = TourPlanMonth AND YEAR(t.TourPlanDate) = TourPlanYear
    ORDER BY t.TourPlanDate, t.TourPlanId;
END //

CREATE PROCEDURE TourPlan_Detail_Get_By_TourPlanId(IN TourPlanId BIGINT)
BEGIN
    SELECT d.TourPlanDetailId, d.BusinessPartnerId, b.BusinessPartnerCode AS Code, b.FirstName, b.LastName,
           b.FirmName AS BusinessName, t.PreferredDay, ct.CustomerTypeName, d.CustomerTypeId AS CustomerType,
           d.RMEmployeeId, d.IsApproved
    FROM TourPlanDetail d
    JOIN TourPlan t ON t.TourPlanId = d.TourPlanId
    LEFT JOIN BusinessPartnerMaster b ON b.BusinessPartnerId = d.BusinessPartnerId
    LEFT JOIN CustomerType ct ON ct.CustomerTypeId = d.CustomerTypeId
    WHERE d.TourPlanId = TourPlanId
    ORDER BY d.TourPlanDetailId;
END //

CREATE PROCEDURE TourPlan_Update_ApprovalStatus_by_ParentEmployeeId(IN TourPlanId BIGINT, IN IsApproved INT, IN Remark VARCHAR(500))
BEGIN
    UPDATE TourPlan t SET t.IsApproved = IsApproved, t.ApprovalRemark = Remark, t.ApprovalDateTime = NOW()
    WHERE t.TourPlanId = TourPlanId;
END //

CREATE PROCEDURE TourPlan_Detail_Update_ApprovalStatus_by_ParentEmployeeId(IN TourplanDetailsId BIGINT, IN IsApproved INT)
BEGIN
    UPDATE TourPlanDetail d SET d.IsApproved = IsApproved WHERE d.TourPlanDetailId = TourplanDetailsId;
END //
DELIMITER ;

-- ===================== Visits =====================
DROP PROCEDURE IF EXISTS Visit_Save;
DROP PROCEDURE IF EXISTS Visit_Detail_Save;
DROP PROCEDURE IF EXISTS Visit_Detail_Latitude_Longitude_Save;
DROP PROCEDURE IF EXISTS Visit_Get_By_EmployeeId;
DROP PROCEDURE IF EXISTS Visit_Detail_LatLong_From_APP_Get_TourStart_By_TourPlanDetailId;
DROP PROCEDURE IF EXISTS Visit_Detail_Latitude_Longitude_From_APP_Save;
DROP PROCEDURE IF EXISTS TourPlan_Detail_Get_IsMeetingFinish_4_ClaimExpense;
DROP PROCEDURE IF EXISTS Tour_Travel_Details_Get_By_DateTime_And_EmployeeId;
DELIMITER //

-- VisitId 0 adds a visit, another id updates that one; returns the visit's id.
CREATE PROCEDURE Visit_Save(IN VisitId BIGINT, IN VisitDate DATE, IN TravelMode VARCHAR(100), IN VehicleRegistrationNo VARCHAR(50),
    IN TravelledWithSenior BOOL, IN Remark VARCHAR(500), IN EmployeeId BIGINT, IN TourPlanId BIGINT)
BEGIN
    IF IFNULL(VisitId, 0) = 0 THEN
        INSERT INTO Visit (VisitDate, TravelMode, VehicleRegistrationNo, TravelledWithSenior, Remark, EmployeeId, TourPlanId)
        VALUES (VisitDate, TravelMode, VehicleRegistrationNo, IFNULL(TravelledWithSenior, 0), Remark, EmployeeId, NULLIF(TourPlanId, 0));
        SELECT LAST_INSERT_ID();
    ELSE
        UPDATE Visit v SET v.VisitDate = VisitDate, v.TravelMode = TravelMode, v.VehicleRegistrationNo = VehicleRegistrationNo,
            v.TravelledWithSenior = IFNULL(TravelledWithSenior, 0), v.Remark = Remark, v.TourPlanId = NULLIF(TourPlanId, 0)
        WHERE v.VisitId = VisitId;
        SELECT VisitId;
    END IF;
END //

-- VisitDetailId 0 adds a meeting to the visit, another id updates that one; returns the meeting's id.
CREATE PROCEDURE Visit_Detail_Save(IN VisitDetailId BIGINT, IN VisitId BIGINT, IN BMMeetingOptionId INT, IN OtherRemark VARCHAR(500),
    IN TourPlanDetailId BIGINT)
BEGIN
    IF IFNULL(VisitDetailId, 0) = 0 THEN
        INSERT INTO VisitPartnerDetail (VisitId, BMMeetingOptionId, OtherRemark, TourPlanDetailId)
        VALUES (VisitId, BMMeetingOptionId, OtherRemark, NULLIF(TourPlanDetailId, 0));
        SELECT LAST_INSERT_ID();
    ELSE
        UPDATE VisitPartnerDetail v SET v.BMMeetingOptionId = BMMeetingOptionId, v.OtherRemark = OtherRemark,
            v.TourPlanDetailId = NULLIF(TourPlanDetailId, 0)
        WHERE v.VisitDetailId = VisitDetailId;
        SELECT VisitDetailId;
    END IF;
END //

CREATE PROCEDURE Visit_Detail_Latitude_Longitude_Save(IN VisitDetailLatLongId BIGINT, IN VisitDetailId BIGINT, IN Latitude VARCHAR(50),
    IN Longitude VARCHAR(50), IN KMTravelled INT, IN FromTime VARCHAR(20), IN ToTime VARCHAR(20))
BEGIN
    IF IFNULL(VisitDetailLatLongId, 0) = 0 THEN
        INSERT INTO VisitDetailLatLong (VisitDetailId, Latitude, Longitude, KMTravelled, FromTime, ToTime)
        VALUES (VisitDetailId, Latitude, Longitude, KMTravelled, FromTime, ToTime);
        SELECT LAST_INSERT_ID();
    ELSE
        UPDATE VisitDetailLatLong l SET l.Latitude = Latitude, l.Longitude = Longitude, l.KMTravelled = KMTravelled,
            l.FromTime = FromTime, l.ToTime = ToTime
        WHERE l.VisitDetailLatLongId = VisitDetailLatLongId;
        SELECT VisitDetailLatLongId;
    END IF;
END //

-- The employee's visits, latest first, with the number of meetings and kilometres of each.
CREATE PROCEDURE Visit_Get_By_EmployeeId(IN EmployeeId BIGINT)
BEGIN
    SELECT v.VisitId, v.VisitDate, v.TravelMode, v.VehicleRegistrationNo, v.TravelledWithSenior, v.Remark, v.TourPlanId,
           t.TourPlanName,
           (SELECT COUNT(*) FROM VisitPartnerDetail d WHERE d.VisitId = v.VisitId) AS MeetingCount,
           (SELECT IFNULL(SUM(l.KMTravelled), 0) FROM VisitPartnerDetail d JOIN VisitDetailLatLong l ON l.VisitDetailId = d.VisitDetailId
            WHERE d.VisitId = v.VisitId) AS KMTravelled
    FROM Visit v
    LEFT JOIN TourPlan t ON t.TourPlanId = v.TourPlanId
    WHERE v.EmployeeId = EmployeeId
    ORDER BY v.VisitDate DESC, v.VisitId DESC;
END //

-- "Latitude|Longitude" where the tour to the partner started (none: no row). The app's name for it,
-- Visit_Detail_Latitude_Longitude_From_APP_Get_TourStart_LatLong_By_TourPlanDetailId, is longer than MariaDB's 64 characters.
CREATE PROCEDURE Visit_Detail_LatLong_From_APP_Get_TourStart_By_TourPlanDetailId(IN TourPlanDetailId BIGINT)
BEGIN
    SELECT CONCAT(IFNULL(v.Latitude, ''), '|', IFNULL(v.Longitude, '')) FROM VisitDetail v
    WHERE v.TourPlanDetailId = TourPlanDetailId AND v.VisitStatus = 1
    ORDER BY v.VisitDetailId DESC LIMIT 1;
END //

-- Logs a step of the visit; at 4 (meeting over) the detail's meeting is finished.
CREATE PROCEDURE Visit_Detail_Latitude_Longitude_From_APP_Save(IN TourPlanDetailId BIGINT, IN TourStartDateTime DATETIME,
    IN Latitude VARCHAR(50), IN Longitude VARCHAR(50), IN TourEndDateTime DATETIME, IN VisitStatus INT, IN BMMeetingOptionId INT,
    IN OtherRemark VARCHAR(500), IN EmployeeId BIGINT, IN TourReachedDestinationDateTime DATETIME,
    IN TourMeetingStartedDateTime DATETIME, IN KMTravelled DECIMAL(12,3), IN TravellingWithParentId BIGINT)
BEGIN
    INSERT INTO VisitDetail (TourPlanDetailId, EmployeeId, TourStartDateTime, TourReachedDestinationDateTime,
        TourMeetingStartedDateTime, TourEndDateTime, Latitude, Longitude, BMMeetingOptionId, VisitStatus, OtherRemark, KMTravelled)
    VALUES (TourPlanDetailId, EmployeeId, TourStartDateTime, TourReachedDestinationDateTime, TourMeetingStartedDateTime,
        TourEndDateTime, Latitude, Longitude, NULLIF(BMMeetingOptionId, 0), VisitStatus, OtherRemark, KMTravelled);
    IF VisitStatus = 4 THEN
        UPDATE TourPlanDetail d SET d.IsMeetingFinished = 1 WHERE d.TourPlanDetailId = TourPlanDetailId;
    END IF;
    SELECT LAST_INSERT_ID();
END //

-- The app's name for it, TourPlan_Detail_Get_by_TourPlanId_4_Checking_IsMeetingFinish_4_ClaimExpense, is longer than
-- MariaDB's 64 characters.
CREATE PROCEDURE TourPlan_Detail_Get_IsMeetingFinish_4_ClaimExpense(IN TourPlanId BIGINT)
BEGIN
    SELECT d.TourPlanDetailId, d.BusinessPartnerId, d.IsMeetingFinished FROM TourPlanDetail d
    WHERE d.TourPlanId = TourPlanId ORDER BY d.TourPlanDetailId;
END //
DELIMITER ;

-- ===================== What a plan's execution cost =====================
-- Other expenses (receipts) claimed against a plan.
CREATE TABLE IF NOT EXISTS TourPlanOtherExpense (
    TourPlanOtherExpenseId BIGINT AUTO_INCREMENT PRIMARY KEY,
    TourPlanId BIGINT NOT NULL,
    ExpenseTypeId INT NULL,
    RecieptNo VARCHAR(100) NULL,
    ExpenseAmount DECIMAL(18,2) NOT NULL DEFAULT 0,
    ApprovedAmount DECIMAL(18,2) NOT NULL DEFAULT 0,
    Remark VARCHAR(500) NULL,
    ExpenseRecieptImageName VARCHAR(300) NULL,
    TravelType VARCHAR(100) NULL,
    TravelMode VARCHAR(100) NULL,
    CreatedDateTime DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
);

DROP PROCEDURE IF EXISTS TourPlan_OtherExpense_Get_By_TourPlanId;
DROP PROCEDURE IF EXISTS TourPlan_Expense_get_By_TourplanId;
DELIMITER //

-- Six result sets on the visit of one of the plan's partners by the employee: the partner and the meeting's outcome,
-- when the tour started, when it ended, the positions logged in order, the kilometres travelled, the daily allowance claimed.
CREATE PROCEDURE Tour_Travel_Details_Get_By_DateTime_And_EmployeeId(IN EmployeeId BIGINT, IN TourPlanId BIGINT, IN TourPlanDetailsId BIGINT)
BEGIN
    SELECT t.TourPlanName, b.FirmName AS BusinessName, b.FirstName, b.LastName, b.BusinessPartnerCode AS Code, ct.CustomerTypeName,
           (SELECT o.OptionName FROM VisitDetail v JOIN BMMeetingOptions o ON o.BMMeetingOptionsId = v.BMMeetingOptionId
            WHERE v.TourPlanDetailId = d.TourPlanDetailId AND v.EmployeeId = EmployeeId ORDER BY v.VisitDetailId DESC LIMIT 1) AS OptionName
    FROM TourPlanDetail d
    JOIN TourPlan t ON t.TourPlanId = d.TourPlanId
    LEFT JOIN BusinessPartnerMaster b ON b.BusinessPartnerId = d.BusinessPartnerId
    LEFT JOIN CustomerType ct ON ct.CustomerTypeId = d.CustomerTypeId
    WHERE d.TourPlanDetailId = TourPlanDetailsId AND d.TourPlanId = TourPlanId;

    SELECT v.TourStartDateTime FROM VisitDetail v
    WHERE v.TourPlanDetailId = TourPlanDetailsId AND v.EmployeeId = EmployeeId AND v.TourStartDateTime IS NOT NULL
    ORDER BY v.VisitDetailId LIMIT 1;

    SELECT v.TourEndDateTime FROM VisitDetail v
    WHERE v.TourPlanDetailId = TourPlanDetailsId AND v.EmployeeId = EmployeeId AND v.TourEndDateTime IS NOT NULL
    ORDER BY v.VisitDetailId DESC LIMIT 1;

    SELECT v.Latitude, v.Longitude FROM VisitDetail v
    WHERE v.TourPlanDetailId = TourPlanDetailsId AND v.EmployeeId = EmployeeId
    ORDER BY v.VisitDetailId;

    SELECT SUM(v.KMTravelled) FROM VisitDetail v
    WHERE v.TourPlanDetailId = TourPlanDetailsId AND v.EmployeeId = EmployeeId;

    SELECT e.DailyAllowance AS DA FROM TourPlanExpense e
    WHERE e.TourPlanId = TourPlanId AND e.EmployeeId = EmployeeId
    ORDER BY e.TourplanExpenseId DESC LIMIT 1;
END //

CREATE PROCEDURE TourPlan_OtherExpense_Get_By_TourPlanId(IN TourPlanId BIGINT)
BEGIN
    SELECT o.TourPlanOtherExpenseId, o.TourPlanId, o.ExpenseTypeId, o.RecieptNo, o.ExpenseAmount, o.ApprovedAmount, o.Remark,
           o.ExpenseRecieptImageName, o.TravelType, o.TravelMode, o.CreatedDateTime
    FROM TourPlanOtherExpense o
    WHERE o.TourPlanId = TourPlanId
    ORDER BY o.TourPlanOtherExpenseId;
END //

-- The claim of the plan's expenses and the parent's approval of it (TourPlanExpense.IsApproved, added in tours_v2.sql).
CREATE PROCEDURE TourPlan_Expense_get_By_TourplanId(IN TourPlanId BIGINT)
BEGIN
    SELECT e.TourplanExpenseId, e.EmployeeId, e.TourPlanId, e.TotalExpense, e.IsClaimed, e.IsApproved, e.DailyAllowance, e.Fare
    FROM TourPlanExpense e
    WHERE e.TourPlanId = TourPlanId
    ORDER BY e.TourplanExpenseId DESC;
END //
DELIMITER ;
