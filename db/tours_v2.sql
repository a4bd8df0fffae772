-- Tour plans v2: saving, editing, deleting a plan and adding to it from a field visit. A plan's employees
-- (TourPlanEmployee), their share of its details (TourPlanDetailEmployee) and the plan's v2 columns are in
-- approval.sql. Here: the columns the first version's TourPlan_Save names, the visits of a plan's details
-- (VisitDetail, one row per status the app reports), the employees who join a visit (VisitEmployeeDetail) and the
-- QR codes they show for it.

CREATE TABLE IF NOT EXISTS VisitDetail (
    VisitDetailId BIGINT AUTO_INCREMENT PRIMARY KEY,
    TourPlanDetailId BIGINT NOT NULL,
    EmployeeId BIGINT NULL,
    TourStartDateTime DATETIME NULL,
    TourReachedDestinationDateTime DATETIME NULL,
    TourMeetingStartedDateTime DATETIME NULL,
    TourEndDateTime DATETIME NULL,
    Latitude VARCHAR(50) NULL,
    Longitude VARCHAR(50) NULL,
    BMMeetingOptionId INT NULL,
    VisitStatus INT NOT NULL,
    OtherRemark VARCHAR(500) NULL,
    KMTravelled DECIMAL(12,3) NULL,
    IsGPSEnable BOOL NULL,
    IsBatteryStatus VARCHAR(50) NULL,
    TrackMode BOOL NULL,
    CreatedDate DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
);

CREATE TABLE IF NOT EXISTS VisitEmployeeDetail (
    VisitEmployeeDetailId BIGINT AUTO_INCREMENT PRIMARY KEY,
    VisitType INT NOT NULL DEFAULT 1,
    TourPlanDetailId BIGINT NOT NULL,
    EmployeeId BIGINT NOT NULL,
    IsMeetingFinished BOOL NOT NULL DEFAULT 0,
    CreatedDate DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
);

-- QR codes an employee shows for joint field work ("EmployeeId-..."); each may be scanned once.
CREATE TABLE IF NOT EXISTS EmployeeQRCode (
    QRCodeId VARCHAR(100) PRIMARY KEY,
    EmployeeId BIGINT NOT NULL,
    IsScanned BOOL NOT NULL DEFAULT 0,
    ScannedDateTime DATETIME NULL,
    CreatedDate DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
);

-- An employee's claim of the expenses of a tour plan.
CREATE TABLE IF NOT EXISTS TourPlanExpense (
    TourplanExpenseId BIGINT AUTO_INCREMENT PRIMARY KEY,
    EmployeeId BIGINT NOT NULL,
    TourPlanId BIGINT NOT NULL,
    TotalExpense DECIMAL(18,2) NULL,
    IsClaimed BOOL NOT NULL DEFAULT 0,
    DailyAllowance DECIMAL(18,2) NULL,
    Fare DECIMAL(18,2) NULL,
    CreatedDate DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
);

DROP PROCEDURE IF EXISTS TourPlan_Save;
DROP PROCEDURE IF EXISTS TourPlan_Details_Employee_Delete_v2;
DROP PROCEDURE IF EXISTS TourPlan_Employee_Update_Rejected_Status_V2;
DROP PROCEDURE IF EXISTS TourPlan_Get_By_EmployeeId_4_App_v2_news;
DROP PROCEDURE IF EXISTS TourPlan_Delete_By_TourPlanId_v2;
DROP PROCEDURE IF EXISTS TourPlan_Get_by_TourPlanId_4_APP_v2_New;
DELIMITER //


-- TourPlanId 0 adds a plan, another id updates that one; returns the plan's id. The first version names the
-- employee here, the second through TourPlan_Employee_Save_v2.
CREATE PROCEDURE TourPlan_Save(IN TourPlanId BIGINT, IN TourPlanName VARCHAR(200), IN EmployeeId BIGINT,
    IN PreferredDay VARCHAR(20), IN TourPlanDate DATE, IN Remark VARCHAR(500), IN StateId BIGINT, IN CityId BIGINT,
    IN CityAreaId BIGINT, IN CustomerTypeId INT, IN RMEmployeeId BIGINT, IN ZMEmployeeId BIGINT, IN TourPlanType INT,
    IN TerritoryMarketDetailId BIGINT, IN OtherFieldWorkId INT, IN OtherFieldWorkRemark VARCHAR(500))
BEGIN
    IF IFNULL(TourPlanId, 0) = 0 THEN
        INSERT INTO TourPlan (EmployeeId, TourPlanDate, TourPlanName, PreferredDay, Remarks, StateId, CityId, CityAreaId,
            CustomerTypeId, RMEmployeeId, ZMEmployeeId, TourPlanType, TerritoryMarketDetailId, OtherFieldWorkId, OtherFieldWorkRemark)
        VALUES (IFNULL(EmployeeId, 0), TourPlanDate, TourPlanName, PreferredDay, Remark, StateId, CityId, CityAreaId,
            CustomerTypeId, RMEmployeeId, ZMEmployeeId, IFNULL(TourPlanType, 0), IFNULL(TerritoryMarketDetailId, 0),
            IFNULL(OtherFieldWorkId, 0), OtherFieldWorkRemark);
        SELECT LAST_INSERT_ID();
    ELSE
        UPDATE TourPlan t SET t.TourPlanDate = TourPlanDate, t.TourPlanName = TourPlanName, t.PreferredDay = PreferredDay,
            t.EmployeeId = IF(IFNULL(EmployeeId, 0) = 0, t.EmployeeId, EmployeeId), t.Remarks = IFNULL(Remark, t.Remarks),
            t.StateId = IFNULL(StateId, t.StateId), t.CityId = IFNULL(CityId, t.CityId), t.CityAreaId = IFNULL(CityAreaId, t.CityAreaId),
            t.CustomerTypeId = IFNULL(CustomerTypeId, t.CustomerTypeId), t.TourPlanType = IFNULL(TourPlanType, t.TourPlanType),
            t.TerritoryMarketDetailId = IFNULL(TerritoryMarketDetailId, t.TerritoryMarketDetailId),
            t.OtherFieldWorkId = IFNULL(OtherFieldWorkId, t.OtherFieldWorkId),
            t.OtherFieldWorkRemark = IFNULL(OtherFieldWorkRemark, t.OtherFieldWorkRemark)
        WHERE t.TourPlanId = TourPlanId;
        SELECT TourPlanId;
    END IF;
END //






-- Removes the employee's assignments in the plan whose detail no longer exists.
CREATE PROCEDURE TourPlan_Details_Employee_Delete_v2(IN EmployeeId BIGINT, IN TourPlanId BIGINT)
BEGIN
    DELETE de FROM TourPlanDetailEmployee de
    WHERE de.EmployeeId = EmployeeId AND de.TourPlanId = TourPlanId
      AND NOT EXISTS (SELECT 1 FROM TourPlanDetail d WHERE d.TourPlanDetailId = de.TourPlanDetailId);
    SELECT ROW_COUNT();
END //

-- A rejected plan goes back to pending for the employee; returns the plan's id.
CREATE PROCEDURE TourPlan_Employee_Update_Rejected_Status_V2(IN TourPlanId BIGINT, IN EmployeeId BIGINT)
BEGIN
    UPDATE TourPlanEmployee te SET te.IsApproved = 0
    WHERE te.TourPlanId = TourPlanId AND te.EmployeeId = EmployeeId AND te.IsApproved = 2;
    SELECT TourPlanId;
END //

CREATE PROCEDURE TourPlan_Get_By_EmployeeId_4_App_v2_news(IN EmployeeId BIGINT, IN iMonth INT, IN iYear INT)
BEGIN
    SELECT t.TourPlanId, t.TourPlanName, t.PreferredDay, t.TourPlanDate, IFNULL(t.TourPlanType, 0) AS TourPlanType, o.OtherFieldWorkName,
           (SELECT COUNT(*) FROM TourPlanDetailEmployee de WHERE de.TourPlanId = t.TourPlanId AND de.EmployeeId = te.EmployeeId) AS BusinessPartnerCount,
           te.IsApproved, te.Remark
    FROM TourPlanEmployee te
    JOIN TourPlan t ON t.TourPlanId = te.TourPlanId
    LEFT JOIN OtherFieldWork o ON o.OtherFieldWorkId = t.OtherFieldWorkId
    WHERE te.EmployeeId = EmployeeId AND MONTH(t.TourPlanDate) = iMonth AND YEAR(t.TourPlanDate) = iYear
    ORDER BY t.TourPlanDate, t.TourPlanId;
END //

CREATE PROCEDURE TourPlan_Delete_By_TourPlanId_v2(IN TourPlanId BIGINT)
BEGIN
    DELETE de FROM TourPlanDetailEmployee de WHERE de.TourPlanId = TourPlanId;
    DELETE d FROM TourPlanDetail d WHERE d.TourPlanId = TourPlanId;
    DELETE te FROM TourPlanEmployee te WHERE te.TourPlanId = TourPlanId;
    DELETE t FROM TourPlan t WHERE t.TourPlanId = TourPlanId;
END //

-- The plan as the employee sees it.
CREATE PROCEDURE TourPlan_Get_by_TourPlanId_4_APP_v2_New(IN TourPlanId BIGINT, IN EmployeeId BIGINT)
BEGIN
    SELECT t.TourPlanId, t.TourPlanName, t.PreferredDay, t.TourPlanDate, t.TourPlanType, t.TerritoryMarketDetailId,
           t.OtherFieldWorkId, o.OtherFieldWorkName, t.OtherFieldWorkRemark, te.IsApproved, te.Remark
    FROM TourPlan t
    JOIN TourPlanEmployee te ON te.TourPlanId = t.TourPlanId AND te.EmployeeId = EmployeeId
    LEFT JOIN OtherFieldWork o ON o.OtherFieldWorkId = t.OtherFieldWorkId
    WHERE t.TourPlanId = TourPlanId;
END //

DELIMITER ;

DROP PROCEDURE IF EXISTS TourPlan_Get_by_TourPlanDate_4_APP_v2;
DROP PROCEDURE IF EXISTS TourPlan_Get_4_OtherFieldWork_By_TPD_EmployeeId;
DROP PROCEDURE IF EXISTS TourPlan_Detail_Get_by_TourPlanId_4_APP_v2_BM_NEW;
DROP PROCEDURE IF EXISTS TourPlan_Detail_Get_Meeting_N_TourPlan_Count;
DROP PROCEDURE IF EXISTS Claim_Detail_Get_By_TourPlanID;
DROP PROCEDURE IF EXISTS TourPlan_Detail_Get_By_TourPlanId_v2;
DROP PROCEDURE IF EXISTS TourPlan_Detail_Get_By_TourPlanId_v2_RM_1_N;
DROP PROCEDURE IF EXISTS TourPlan_Delete_By_TourPlanId_By_RM_v2;
DROP PROCEDURE IF EXISTS TourPlan_Get_By_RM_From_RMID_TourMonthYear_v2;
DROP PROCEDURE IF EXISTS GetBMEmployeeId_By_TourPlan_v2;
DROP PROCEDURE IF EXISTS TourPlan_Get_By_ZM_From_TourPlanId;
DROP PROCEDURE IF EXISTS TourPlan_Get_By_RM_From_BMID_TourMonthYear_v2;
DELIMITER //
-- The employee's plans of that date.
CREATE PROCEDURE TourPlan_Get_by_TourPlanDate_4_APP_v2(IN TourPlanDate DATETIME, IN EmployeeId BIGINT)
BEGIN
    SELECT t.TourPlanId, t.TourPlanName, t.TourPlanDate, IFNULL(t.TourPlanType, 0) AS TourPlanType, te.IsApproved
    FROM TourPlan t JOIN TourPlanEmployee te ON te.TourPlanId = t.TourPlanId AND te.EmployeeId = EmployeeId
    WHERE t.TourPlanDate = DATE(TourPlanDate)
    ORDER BY t.TourPlanId;
END //

-- The other field work (TourPlanType 1) the employee planned for that date instead of visits.
CREATE PROCEDURE TourPlan_Get_4_OtherFieldWork_By_TPD_EmployeeId(IN TourPlanDate DATETIME, IN EmployeeId BIGINT)
BEGIN
    SELECT o.OtherFieldWorkName
    FROM TourPlan t
    JOIN TourPlanEmployee te ON te.TourPlanId = t.TourPlanId AND te.EmployeeId = EmployeeId
    JOIN OtherFieldWork o ON o.OtherFieldWorkId = t.OtherFieldWorkId
    WHERE t.TourPlanDate = DATE(TourPlanDate) AND t.TourPlanType = 1;
END //

-- The details of the plan that the employee visits, with the partner's place and whether the meeting is over.
CREATE PROCEDURE TourPlan_Detail_Get_by_TourPlanId_4_APP_v2_BM_NEW(IN TourPlanId BIGINT, IN EmployeeId BIGINT)
BEGIN
    SELECT v.TourPlanDetailId, v.TourPlanId, v.BusinessPartnerId, v.Code, v.FirstName, v.LastName, v.BusinessName,
           v.CustomerTypeId AS CustomerType, x.IsApproved AS BPIsApproved,
           IF(v.IsStockist, NULL, bp.Latitude) AS Latitude, IF(v.IsStockist, NULL, bp.Longitude) AS Longitude,
           IF(v.IsStockist, NULL, bp.MobileNo) AS Mobile, v.CustomerTypeName, d.IsMeetingFinished, v.AreaName, v.StateName
    FROM TourPlanDetailPartnerView v
    JOIN TourPlanDetail d ON d.TourPlanDetailId = v.TourPlanDetailId
    JOIN TourPlanDetailEmployee x ON x.TourPlanDetailId = v.TourPlanDetailId AND x.EmployeeId = EmployeeId
    LEFT JOIN BusinessPartnerMaster bp ON bp.BusinessPartnerId = v.BusinessPartnerId
    WHERE v.TourPlanId = TourPlanId
    ORDER BY v.TourPlanDetailId;
END //

-- 1 when every detail of the plan that the employee visits has its meeting finished, else 0.
CREATE PROCEDURE TourPlan_Detail_Get_Meeting_N_TourPlan_Count(IN TourPlanId BIGINT, IN EmployeeId BIGINT)
BEGIN
    SELECT IF(COUNT(*) > 0 AND COUNT(*) = SUM(d.IsMeetingFinished), 1, 0)
    FROM TourPlanDetail d
    JOIN TourPlanDetailEmployee x ON x.TourPlanDetailId = d.TourPlanDetailId AND x.EmployeeId = EmployeeId
    WHERE d.TourPlanId = TourPlanId;
END //

-- 1 when the employee has claimed the expenses of the plan, else 0.
CREATE PROCEDURE Claim_Detail_Get_By_TourPlanID(IN TourPlanId BIGINT, IN EmployeeId BIGINT)
BEGIN
    SELECT IF(EXISTS (SELECT 1 FROM TourPlanExpense e
                      WHERE e.TourPlanId = TourPlanId AND e.EmployeeId = EmployeeId AND e.IsClaimed = 1), 1, 0);
END //

-- A subordinate's plan as the parent (EmployeeId) approves it: its details with the owner's approval of each.
CREATE PROCEDURE TourPlan_Detail_Get_By_TourPlanId_v2(IN TourPlanId BIGINT, IN EmployeeId BIGINT)
BEGIN
    SELECT v.TourPlanDetailId, v.BusinessPartnerId, v.Code, v.FirstName, v.LastName, v.BusinessName, v.PreferredDay,
           v.CustomerTypeName, v.CustomerTypeId AS CustomerType, IFNULL(x.IsApproved, 0) AS TPDEIsApproved
    FROM TourPlanDetailPartnerView v
    JOIN TourPlan t ON t.TourPlanId = v.TourPlanId
    JOIN EmployeeMaster owner ON owner.EmployeeId = t.EmployeeId AND owner.ParentEmployeeId = EmployeeId
    LEFT JOIN TourPlanDetailEmployee x ON x.TourPlanDetailId = v.TourPlanDetailId AND x.EmployeeId = t.EmployeeId
    WHERE v.TourPlanId = TourPlanId
    ORDER BY v.TourPlanDetailId;
END //

-- The BM's details of the plan that the RM (EmployeeId) does not visit.
CREATE PROCEDURE TourPlan_Detail_Get_By_TourPlanId_v2_RM_1_N(IN TourPlanId BIGINT, IN EmployeeId BIGINT, IN BMEmployeeId BIGINT)
BEGIN
    CALL TourPlan_Detail_Get_By_TourPlanId_v2_RM_2(TourPlanId, EmployeeId, BMEmployeeId);
END //

-- The RM leaves the plan: his share of it goes; a plan nobody is left in goes with its details.
CREATE PROCEDURE TourPlan_Delete_By_TourPlanId_By_RM_v2(IN TourPlanId BIGINT, IN EmployeeId BIGINT)
BEGIN
    DELETE x FROM TourPlanDetailEmployee x WHERE x.TourPlanId = TourPlanId AND x.EmployeeId = EmployeeId;
    DELETE te FROM TourPlanEmployee te WHERE te.TourPlanId = TourPlanId AND te.EmployeeId = EmployeeId;
    IF NOT EXISTS (SELECT 1 FROM TourPlanEmployee te WHERE te.TourPlanId = TourPlanId) THEN
        DELETE x FROM TourPlanDetailEmployee x WHERE x.TourPlanId = TourPlanId;
        DELETE d FROM TourPlanDetail d WHERE d.TourPlanId = TourPlanId;
        DELETE t FROM TourPlan t WHERE t.TourPlanId = TourPlanId;
    END IF;
END //

-- The plans of a month that the employee (RM or ZM) takes part in.
CREATE PROCEDURE TourPlan_Get_By_RM_From_RMID_TourMonthYear_v2(IN EmployeeId BIGINT, IN TourPlanMonth INT, IN TourPlanYear INT)
BEGIN
    SELECT t.TourPlanId, t.TourPlanName, t.TourPlanDate, t.EmployeeId, IFNULL(t.TourPlanType, 0) AS TourPlanType, o.OtherFieldWorkName,
           (SELECT COUNT(*) FROM TourPlanDetailEmployee x WHERE x.TourPlanId = t.TourPlanId AND x.EmployeeId = te.EmployeeId) AS BPCount,
           te.IsApproved, te.Remark
    FROM TourPlanEmployee te
    JOIN TourPlan t ON t.TourPlanId = te.TourPlanId
    LEFT JOIN OtherFieldWork o ON o.OtherFieldWorkId = t.OtherFieldWorkId
    WHERE te.EmployeeId = EmployeeId AND MONTH(t.TourPlanDate) = TourPlanMonth AND YEAR(t.TourPlanDate) = TourPlanYear
    ORDER BY t.TourPlanDate, t.TourPlanId;
END //

-- The BM (Designation 4) who takes part in the plan.
CREATE PROCEDURE GetBMEmployeeId_By_TourPlan_v2(IN TourPlanId BIGINT)
BEGIN
    SELECT te.EmployeeId FROM TourPlanEmployee te
    JOIN EmployeeMaster e ON e.EmployeeId = te.EmployeeId AND e.DesignationId = 4
    WHERE te.TourPlanId = TourPlanId
    ORDER BY te.TourPlanEmployeeId LIMIT 1;
END //

-- The name of the plan's owner.
CREATE PROCEDURE TourPlan_Get_By_ZM_From_TourPlanId(IN TourPlanId BIGINT)
BEGIN
    SELECT CONCAT(e.FirstName, ' ', e.LastName) FROM TourPlan t JOIN EmployeeMaster e ON e.EmployeeId = t.EmployeeId
    WHERE t.TourPlanId = TourPlanId;
END //

-- The plans of a month of a BM who reports to the RM (EmployeeId).
CREATE PROCEDURE TourPlan_Get_By_RM_From_BMID_TourMonthYear_v2(IN EmployeeId BIGINT, IN TourPlanMonth INT, IN TourPlanYear INT, IN BMEmployeeId BIGINT)
BEGIN
    SELECT t.TourPlanId, t.TourPlanName, t.TourPlanDate,
           (SELECT COUNT(*) FROM TourPlanDetailEmployee x WHERE x.TourPlanId = t.TourPlanId AND x.EmployeeId = te.EmployeeId) AS BusinessPartnerCount
    FROM TourPlanEmployee te
    JOIN TourPlan t ON t.TourPlanId = te.TourPlanId
    JOIN EmployeeMaster bm ON bm.EmployeeId = te.EmployeeId AND bm.ParentEmployeeId = EmployeeId
    WHERE te.EmployeeId = BMEmployeeId AND MONTH(t.TourPlanDate) = TourPlanMonth AND YEAR(t.TourPlanDate) = TourPlanYear
    ORDER BY t.TourPlanDate, t.TourPlanId;
END //

DELIMITER ;

DROP PROCEDURE IF EXISTS Visit_Employee_Detail_Get;
DROP PROCEDURE IF EXISTS Visit_Detail_Employee_Save_new;
DROP PROCEDURE IF EXISTS Visit_Detail_LatLong_Update_Meeting_Status_4_JointFieldWork;
DROP PROCEDURE IF EXISTS Visit_Detail_Latitude_Longitude_From_APP_Save_new;
DROP PROCEDURE IF EXISTS Check_Employee_QRCode_Elibigility;
DROP PROCEDURE IF EXISTS QRCode_Scan_Update;
DROP PROCEDURE IF EXISTS Check_Employee_TourVisit_Elibigility;
DROP PROCEDURE IF EXISTS TourPlan_Detail_Get_By_TourPlanDetailId;
DROP PROCEDURE IF EXISTS TourPlanVisit_Employee_Detail_Get;
DROP PROCEDURE IF EXISTS EmployeeMaster_Details_Get_By_EmployeeId;
DROP PROCEDURE IF EXISTS BusinessPartnerMaster_Get;
DROP PROCEDURE IF EXISTS TourPlan_Get_Details_4_Deviation;
DROP PROCEDURE IF EXISTS TourPlan_Exists_4_Deviation_new;
DROP PROCEDURE IF EXISTS TourPlan_Get_By_Date_And_EmployeeId_new;
DROP PROCEDURE IF EXISTS TourPlan_Get_Distinct_Tourplan_4_JointFieldWork_RMZM;
DROP PROCEDURE IF EXISTS TourPlan_Detail_Save_4_JointField_Work_During_FieldVisit;
DELIMITER //
-- How many times the employee joined the visit of that detail.
CREATE PROCEDURE Visit_Employee_Detail_Get(IN VisitType INT, IN TourPlanDetailId BIGINT, IN EmployeeId BIGINT)
BEGIN
    SELECT COUNT(*) FROM VisitEmployeeDetail v
    WHERE v.VisitType = VisitType AND v.TourPlanDetailId = TourPlanDetailId AND v.EmployeeId = EmployeeId;
END //

CREATE PROCEDURE Visit_Detail_Employee_Save_new(IN VisitType INT, IN TourPlanDetailId BIGINT, IN EmployeeId BIGINT)
BEGIN
    INSERT INTO VisitEmployeeDetail (VisitType, TourPlanDetailId, EmployeeId) VALUES (VisitType, TourPlanDetailId, EmployeeId);
    SELECT LAST_INSERT_ID();
END //



-- A joined employee's meeting of that detail is over. The app's name for it,
-- Visit_Detail_Latitude_Longitude_From_APP_Update_Meeting_Status_4_JointFieldWork, is longer than MariaDB's 64 characters.
CREATE PROCEDURE Visit_Detail_LatLong_Update_Meeting_Status_4_JointFieldWork(IN TourPlanDetailId BIGINT, IN EmployeeId BIGINT)
BEGIN
    UPDATE VisitEmployeeDetail v SET v.IsMeetingFinished = 1
    WHERE v.TourPlanDetailId = TourPlanDetailId AND v.EmployeeId = EmployeeId;
    SELECT ROW_COUNT();
END //

-- One status of a visit (1 started, 2 reached, 3 meeting started, 4 meeting over, 5/6 ended otherwise), kept for the
-- employee whose plan the detail is; at 4 the detail's meeting is finished.
CREATE PROCEDURE Visit_Detail_Latitude_Longitude_From_APP_Save_new(IN TourPlanDetailId BIGINT, IN TourStartDateTime DATETIME,
    IN TourReachedDestinationDateTime DATETIME, IN TourMeetingStartedDateTime DATETIME, IN TourEndDateTime DATETIME,
    IN Latitude VARCHAR(50), IN Longitude VARCHAR(50), IN BMMeetingOptionId INT, IN VisitStatus INT, IN OtherRemark VARCHAR(500),
    IN KMTravelled DECIMAL(12,3), IN IsGPSEnable BOOL, IN IsBatteryStatus VARCHAR(50), IN TrackMode BOOL)
BEGIN
    INSERT INTO VisitDetail (TourPlanDetailId, EmployeeId, TourStartDateTime, TourReachedDestinationDateTime, TourMeetingStartedDateTime,
        TourEndDateTime, Latitude, Longitude, BMMeetingOptionId, VisitStatus, OtherRemark, KMTravelled, IsGPSEnable, IsBatteryStatus, TrackMode)
    VALUES (TourPlanDetailId, (SELECT t.EmployeeId FROM TourPlanDetail d JOIN TourPlan t ON t.TourPlanId = d.TourPlanId
                               WHERE d.TourPlanDetailId = TourPlanDetailId), TourStartDateTime, TourReachedDestinationDateTime, TourMeetingStartedDateTime,
        TourEndDateTime, Latitude, Longitude, BMMeetingOptionId, VisitStatus, OtherRemark, KMTravelled, IsGPSEnable, IsBatteryStatus, TrackMode);
    IF VisitStatus = 4 THEN
        UPDATE TourPlanDetail d SET d.IsMeetingFinished = 1 WHERE d.TourPlanDetailId = TourPlanDetailId;
    END IF;
    SELECT LAST_INSERT_ID() AS VisitDetailId;
END //

-- 1 when the QR code exists and has not been scanned yet.
CREATE PROCEDURE Check_Employee_QRCode_Elibigility(IN QRCodeId VARCHAR(100))
BEGIN
    SELECT COUNT(*) FROM EmployeeQRCode q WHERE q.QRCodeId = QRCodeId AND q.IsScanned = 0;
END //

CREATE PROCEDURE QRCode_Scan_Update(IN QRCodeId VARCHAR(100))
BEGIN
    UPDATE EmployeeQRCode q SET q.IsScanned = 1, q.ScannedDateTime = NOW() WHERE q.QRCodeId = QRCodeId;
    SELECT ROW_COUNT();
END //

-- How many plans the employee has on the date of the plan that holds the detail.
CREATE PROCEDURE Check_Employee_TourVisit_Elibigility(IN EmployeeId BIGINT, IN TourPlanDetailId BIGINT)
BEGIN
    SELECT COUNT(*) FROM TourPlanDetail d
    JOIN TourPlan t ON t.TourPlanId = d.TourPlanId
    JOIN TourPlan t2 ON t2.TourPlanDate = t.TourPlanDate
    JOIN TourPlanEmployee te ON te.TourPlanId = t2.TourPlanId AND te.EmployeeId = EmployeeId
    WHERE d.TourPlanDetailId = TourPlanDetailId;
END //

CREATE PROCEDURE TourPlan_Detail_Get_By_TourPlanDetailId(IN TourPlanDetailId BIGINT)
BEGIN
    SELECT d.TourPlanDetailId, d.TourPlanId, d.BusinessPartnerId, d.CustomerTypeId, d.IsStockist, d.IsMeetingFinished
    FROM TourPlanDetail d WHERE d.TourPlanDetailId = TourPlanDetailId;
END //

-- The employees who joined the visit of that detail.
CREATE PROCEDURE TourPlanVisit_Employee_Detail_Get(IN TourPlanDetailId BIGINT)
BEGIN
    SELECT v.VisitEmployeeDetailId, v.EmployeeId, v.IsMeetingFinished FROM VisitEmployeeDetail v
    WHERE v.TourPlanDetailId = TourPlanDetailId ORDER BY v.VisitEmployeeDetailId;
END //

CREATE PROCEDURE EmployeeMaster_Details_Get_By_EmployeeId(IN EmployeeId BIGINT)
BEGIN
    SELECT e.EmployeeId, e.EmployeeCode, e.FirstName, e.LastName, e.EmailId, e.MobileNo, e.DesignationId, d.DesignationName,
           e.ParentEmployeeId, e.StateId, e.CityId, e.HeadQuater
    FROM EmployeeMaster e LEFT JOIN Designation d ON d.DesignationId = e.DesignationId
    WHERE e.EmployeeId = EmployeeId;
END //

CREATE PROCEDURE BusinessPartnerMaster_Get(IN BusinessPartnerId BIGINT)
BEGIN
    SELECT bp.BusinessPartnerId, bp.BusinessPartnerCode, bp.FirstName, bp.LastName, bp.FirmName, bp.CustomerTypeId,
           bp.EmployeeId, bp.StateId, bp.CityId, bp.CityAreaId, bp.Address, bp.EmailId, bp.MobileNo, bp.MobileNo AS Phone1, bp.Latitude,
           bp.Longitude, bp.IsApproved, bp.IsActive, bp.MiddleName, IFNULL(bp.RegistrationDate, bp.CreatedDate) AS RegistrationDate,
           bp.SchemeOpted, bp.Phone2, bp.Address AS Address1, bp.Address2, bp.Landmark, bp.PinCode, bp.AreaTerritoryId, bp.PANCardNo, bp.DLNo,
           bp.Remark, bp.BestDaytoVisit, bp.BusinessCapacity, bp.Clasification, bp.CreditDays, bp.CreditLimit, bp.SiteLocation,
           bp.CaptureLocation, bp.SchemeId, bp.CreatedDate AS CreatedDateTime
    FROM BusinessPartnerMaster bp WHERE bp.BusinessPartnerId = BusinessPartnerId;
END //

-- The detail a deviation copies, with its plan's type and market.
CREATE PROCEDURE TourPlan_Get_Details_4_Deviation(IN TourPlanDetailId BIGINT)
BEGIN
    SELECT d.BusinessPartnerId, IFNULL(d.CustomerTypeId, 0) AS CustomerTypeId, d.IsStockist,
           IFNULL(t.TourPlanType, 0) AS TourPlanType, IFNULL(t.TerritoryMarketDetailId, 0) AS TerritoryMarketDetailId
    FROM TourPlanDetail d JOIN TourPlan t ON t.TourPlanId = d.TourPlanId
    WHERE d.TourPlanDetailId = TourPlanDetailId;
END //

-- The employee's plan of that date, none if there is none.
CREATE PROCEDURE TourPlan_Exists_4_Deviation_new(IN EmployeeId BIGINT, IN TourPlanDate DATETIME)
BEGIN
    SELECT MIN(t.TourPlanId) FROM TourPlan t
    JOIN TourPlanEmployee te ON te.TourPlanId = t.TourPlanId AND te.EmployeeId = EmployeeId
    WHERE t.TourPlanDate = DATE(TourPlanDate);
END //

-- The same, the date given as dd/MM/yyyy.
CREATE PROCEDURE TourPlan_Get_By_Date_And_EmployeeId_new(IN TourPlanDate VARCHAR(20), IN EmployeeId BIGINT)
BEGIN
    SELECT t.TourPlanId, t.TourPlanName, t.TourPlanDate FROM TourPlan t
    JOIN TourPlanEmployee te ON te.TourPlanId = t.TourPlanId AND te.EmployeeId = EmployeeId
    WHERE t.TourPlanDate = STR_TO_DATE(TourPlanDate, '%d/%m/%Y')
    ORDER BY t.TourPlanId;
END //

-- The other employees (RM, ZM) who take part in the plan.
CREATE PROCEDURE TourPlan_Get_Distinct_Tourplan_4_JointFieldWork_RMZM(IN TourPlanId BIGINT)
BEGIN
    SELECT DISTINCT te.TourPlanId, te.EmployeeId FROM TourPlanEmployee te
    JOIN TourPlan t ON t.TourPlanId = te.TourPlanId
    WHERE te.TourPlanId = TourPlanId AND te.EmployeeId <> t.EmployeeId;
END //

-- Such an employee visits the partner added to the plan during the field visit too.
CREATE PROCEDURE TourPlan_Detail_Save_4_JointField_Work_During_FieldVisit(IN TourPlanId BIGINT, IN BusinessPartnerId BIGINT,
    IN CustomerTypeId INT, IN IsStockist BOOL, IN TourPlanDetailId BIGINT, IN EmployeeId BIGINT)
BEGIN
    IF NOT EXISTS (SELECT 1 FROM TourPlanDetailEmployee x WHERE x.TourPlanDetailId = TourPlanDetailId AND x.EmployeeId = EmployeeId) THEN
        INSERT INTO TourPlanDetailEmployee (TourPlanDetailId, TourPlanId, EmployeeId, IsApproved)
        VALUES (TourPlanDetailId, TourPlanId, EmployeeId, 1);
    END IF;
    SELECT x.TourPlanDetailEmployeeId FROM TourPlanDetailEmployee x WHERE x.TourPlanDetailId = TourPlanDetailId AND x.EmployeeId = EmployeeId;
END //
DELIMITER ;

-- The parent's approval of a claim (1 approved, 2 rejected), set by TourPlan_Expense_Approved_From_App (expenses.sql).
ALTER TABLE TourPlanExpense ADD COLUMN IF NOT EXISTS IsApproved INT NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS ApprovedAmount DECIMAL(18,2) NULL, ADD COLUMN IF NOT EXISTS ApprovedBy BIGINT NULL, ADD COLUMN IF NOT EXISTS ApprovalRemark VARCHAR(500) NULL;
