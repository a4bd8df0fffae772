-- Territory breakups, standard fare charts, travel types, other field work and feedback.
CREATE TABLE IF NOT EXISTS TerritoryType (
    TerritoryTypeId INT AUTO_INCREMENT PRIMARY KEY,
    TerritoryTypeName VARCHAR(100) NOT NULL
);

CREATE TABLE IF NOT EXISTS TerritoryBreakup (
    TerritoryBreakupId BIGINT AUTO_INCREMENT PRIMARY KEY,
    TerritoryBreakupName VARCHAR(200) NOT NULL,
    EmployeeId BIGINT NOT NULL,
    TerritoryTypeId INT NULL,
    StateId BIGINT NULL,
    CityId BIGINT NULL,
    HeadQuater VARCHAR(100) NULL,
    IsHillstation BOOL NOT NULL DEFAULT 0,
    IsActive BOOL NOT NULL DEFAULT 1,
    IsApproved INT NOT NULL DEFAULT 0,
    ApprovedParentId BIGINT NULL,
    ApprovalDateTime DATETIME NULL,
    Status VARCHAR(20) NOT NULL DEFAULT 'Pending',
    CreatedDateTime DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
);

CREATE TABLE IF NOT EXISTS TravelType (
    TravelTypeId INT AUTO_INCREMENT PRIMARY KEY,
    TravelTypeName VARCHAR(100) NOT NULL,
    Status VARCHAR(20) NOT NULL DEFAULT 'Active'
);

CREATE TABLE IF NOT EXISTS TerritoryStandardFareChart (
    StandardFareChartId BIGINT AUTO_INCREMENT PRIMARY KEY,
    TerritoryBreakupId_From BIGINT NOT NULL,
    TerritoryBreakupId_To BIGINT NOT NULL,
    EmployeeId BIGINT NOT NULL,
    ModeOfTravel VARCHAR(100) NULL,
    DistanceInKM DECIMAL(18,2) NULL,
    Fare DECIMAL(18,2) NULL,
    IsActualFare BOOL NOT NULL DEFAULT 0,
    IsApproved INT NOT NULL DEFAULT 0,
    Status VARCHAR(20) NOT NULL DEFAULT 'Pending',
    TravelTypeId INT NULL,
    ApprovedParentId BIGINT NULL,
    ApprovalDateTime DATETIME NULL,
    CreatedDateTime DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
);

CREATE TABLE IF NOT EXISTS OtherFieldWork (
    OtherFieldWorkId INT AUTO_INCREMENT PRIMARY KEY,
    OtherFieldWorkName VARCHAR(100) NOT NULL,
    Status VARCHAR(20) NOT NULL DEFAULT 'Active',
    NeedRemark BOOL NOT NULL DEFAULT 0
);

CREATE TABLE IF NOT EXISTS FeedBackDetails (
    FeedBackId BIGINT AUTO_INCREMENT PRIMARY KEY,
    EmployeeId BIGINT NOT NULL,
    Subject VARCHAR(200) NULL,
    Description VARCHAR(2000) NULL,
    ImageName VARCHAR(300) NULL,
    CreatedDateTime DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
);

ALTER TABLE TerritoryBreakup ADD COLUMN IF NOT EXISTS TerritoryTypeId INT NULL;
ALTER TABLE TerritoryBreakup ADD COLUMN IF NOT EXISTS StateId BIGINT NULL;
ALTER TABLE TerritoryBreakup ADD COLUMN IF NOT EXISTS CityId BIGINT NULL;
ALTER TABLE TerritoryBreakup ADD COLUMN IF NOT EXISTS IsHillstation BOOL NOT NULL DEFAULT 0;
ALTER TABLE TerritoryBreakup ADD COLUMN IF NOT EXISTS IsApproved INT NOT NULL DEFAULT 0;
ALTER TABLE TerritoryBreakup ADD COLUMN IF NOT EXISTS ApprovedParentId BIGINT NULL;
ALTER TABLE TerritoryBreakup ADD COLUMN IF NOT EXISTS ApprovalDateTime DATETIME NULL;
ALTER TABLE TerritoryBreakup ADD COLUMN IF NOT EXISTS Status VARCHAR(20) NOT NULL DEFAULT 'Pending';
ALTER TABLE TerritoryBreakup ADD COLUMN IF NOT EXISTS CreatedDateTime DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP;
ALTER TABLE StockistMaster ADD COLUMN IF NOT EXISTS StateId BIGINT NULL;
ALTER TABLE StockistMaster ADD COLUMN IF NOT EXISTS CityAreaId BIGINT NULL;

DROP PROCEDURE IF EXISTS Territory_standard_Fare_Chart_Save;
DROP PROCEDURE IF EXISTS Territory_standard_Fare_CheckDuplicate;
DROP PROCEDURE IF EXISTS Territory_Standard_Fare_Chart_Get;
DROP PROCEDURE IF EXISTS Territory_Standard_Fare_Chart_Get_BY_RM;
DROP PROCEDURE IF EXISTS Territory_Standard_Fare_Chart_Approved_Status_RM;
DROP PROCEDURE IF EXISTS EmployeeId_Get_by_TerritoryStandardFareChartId;
DROP PROCEDURE IF EXISTS Territory_standard_Fare_Chart_delete;
DROP PROCEDURE IF EXISTS TerritoryBreakup_Get_By_Parent;
DROP PROCEDURE IF EXISTS TravelType_Get;
DROP PROCEDURE IF EXISTS OtherFieldWork_Get;
DROP PROCEDURE IF EXISTS FeedBack_Details_Save;
DROP PROCEDURE IF EXISTS BusinessPartnerMaster_AreaName_Get_By_ParentEmployeeId;
DROP PROCEDURE IF EXISTS TourPlan_Search_BusinessPartner_By_Parent;
DELIMITER //
-- StandardFareChartId 0 adds a chart (pending approval); another id changes that chart. Returns its id.
CREATE PROCEDURE Territory_standard_Fare_Chart_Save(IN StandardFareChartId BIGINT, IN TerritoryBreakUpId_From BIGINT, IN TerritoryBreakUpId_To BIGINT,
    IN EmployeeId BIGINT, IN ModeOfTravel VARCHAR(100), IN DistanceInKM DECIMAL(18,2), IN Fare DECIMAL(18,2), IN IsActualFare VARCHAR(10),
    IN IsApproved INT, IN TravelTypeId INT)
BEGIN
    IF IFNULL(StandardFareChartId, 0) = 0 THEN
        INSERT INTO TerritoryStandardFareChart (TerritoryBreakupId_From, TerritoryBreakupId_To, EmployeeId, ModeOfTravel, DistanceInKM, Fare, IsActualFare, IsApproved, Status, TravelTypeId)
        VALUES (TerritoryBreakUpId_From, TerritoryBreakUpId_To, EmployeeId, ModeOfTravel, DistanceInKM, Fare, IsActualFare IN ('1', 'true', 'True'), IsApproved,
                CASE IsApproved WHEN 1 THEN 'Approved' WHEN 2 THEN 'Rejected' ELSE 'Pending' END, TravelTypeId);
        SELECT LAST_INSERT_ID();
    ELSE
        UPDATE TerritoryStandardFareChart f
        SET f.TerritoryBreakupId_From = TerritoryBreakUpId_From, f.TerritoryBreakupId_To = TerritoryBreakUpId_To, f.ModeOfTravel = ModeOfTravel,
            f.DistanceInKM = DistanceInKM, f.Fare = Fare, f.IsActualFare = IsActualFare IN ('1', 'true', 'True'), f.IsApproved = IsApproved,
            f.Status = CASE IsApproved WHEN 1 THEN 'Approved' WHEN 2 THEN 'Rejected' ELSE 'Pending' END, f.TravelTypeId = TravelTypeId
        WHERE f.StandardFareChartId = StandardFareChartId AND f.EmployeeId = EmployeeId;
        SELECT f.StandardFareChartId FROM TerritoryStandardFareChart f WHERE f.StandardFareChartId = StandardFareChartId AND f.EmployeeId = EmployeeId;
    END IF;
END //

-- How many charts of the employee join the two breakups, either way round.
CREATE PROCEDURE Territory_standard_Fare_CheckDuplicate(IN EmployeeId BIGINT, IN TerritoryBreakUpId_From BIGINT, IN TerritoryBreakUpId_To BIGINT)
BEGIN
    SELECT COUNT(*) FROM TerritoryStandardFareChart f
    WHERE f.EmployeeId = EmployeeId
      AND ((f.TerritoryBreakupId_From = TerritoryBreakUpId_From AND f.TerritoryBreakupId_To = TerritoryBreakUpId_To)
        OR (f.TerritoryBreakupId_From = TerritoryBreakUpId_To AND f.TerritoryBreakupId_To = TerritoryBreakUpId_From));
END //


-- The employee's charts (StandardFareChartId 0: all of them), with the route's names and the travel type.
CREATE PROCEDURE Territory_Standard_Fare_Chart_Get(IN StandardFareChartId BIGINT, IN EmployeeId BIGINT)
BEGIN
    SELECT f.StandardFareChartId, f.TerritoryBreakupId_From, f.TerritoryBreakupId_To,
           CONCAT(tf.TerritoryBreakupName, '↔', tt.TerritoryBreakupName) AS TerritoryBreakupName, f.EmployeeId, f.ModeOfTravel,
           f.DistanceInKM, f.Fare, f.IsActualFare, f.IsApproved, f.Status, f.CreatedDateTime, f.TravelTypeId, t.TravelTypeName
    FROM TerritoryStandardFareChart f
    JOIN TerritoryBreakup tf ON tf.TerritoryBreakupId = f.TerritoryBreakupId_From
    JOIN TerritoryBreakup tt ON tt.TerritoryBreakupId = f.TerritoryBreakupId_To
    LEFT JOIN TravelType t ON t.TravelTypeId = f.TravelTypeId
    WHERE f.EmployeeId = EmployeeId AND (IFNULL(StandardFareChartId, 0) = 0 OR f.StandardFareChartId = StandardFareChartId)
    ORDER BY f.StandardFareChartId;
END //

-- The charts of one BM, as his RM reviews them.
CREATE PROCEDURE Territory_Standard_Fare_Chart_Get_BY_RM(IN StandardFareChartId BIGINT, IN EmployeeId BIGINT)
BEGIN
    CALL Territory_Standard_Fare_Chart_Get(StandardFareChartId, EmployeeId);
END //

-- The RM approves (1) or rejects (2) a chart, with the values he corrects.
CREATE PROCEDURE Territory_Standard_Fare_Chart_Approved_Status_RM(IN StandardFareChartId BIGINT, IN EmployeeId BIGINT, IN IsApproved INT,
    IN ModeOfTravel VARCHAR(100), IN DistanceInKM DECIMAL(18,2), IN Fare DECIMAL(18,2), IN TravelTypeId INT)
BEGIN
    UPDATE TerritoryStandardFareChart f
    SET f.IsApproved = IsApproved, f.Status = CASE IsApproved WHEN 1 THEN 'Approved' WHEN 2 THEN 'Rejected' ELSE 'Pending' END,
        f.ModeOfTravel = ModeOfTravel, f.DistanceInKM = DistanceInKM, f.Fare = Fare, f.TravelTypeId = TravelTypeId,
        f.ApprovedParentId = EmployeeId, f.ApprovalDateTime = NOW()
    WHERE f.StandardFareChartId = StandardFareChartId;
END //

CREATE PROCEDURE EmployeeId_Get_by_TerritoryStandardFareChartId(IN StandardFareChartId BIGINT)
BEGIN
    SELECT f.EmployeeId FROM TerritoryStandardFareChart f WHERE f.StandardFareChartId = StandardFareChartId;
END //

-- The BM deletes his chart while it is still in the approval state he sees.
CREATE PROCEDURE Territory_standard_Fare_Chart_delete(IN StandardFareChartId BIGINT, IN EmployeeId BIGINT, IN IsApproved INT)
BEGIN
    DELETE FROM TerritoryStandardFareChart
    WHERE TerritoryStandardFareChart.StandardFareChartId = StandardFareChartId AND TerritoryStandardFareChart.EmployeeId = EmployeeId
      AND TerritoryStandardFareChart.IsApproved = IsApproved;
END //

-- Approved breakups of the employee and of those who report to him (TerritoryBreakupId 0: all of them).
CREATE PROCEDURE TerritoryBreakup_Get_By_Parent(IN TerritoryBreakupId BIGINT, IN EmployeeId BIGINT)
BEGIN
    SELECT b.TerritoryBreakupId, b.TerritoryBreakupName, b.EmployeeId, b.TerritoryTypeId, b.IsHillstation, b.IsApproved
    FROM TerritoryBreakup b JOIN EmployeeMaster e ON e.EmployeeId = b.EmployeeId
    WHERE (b.EmployeeId = EmployeeId OR e.ParentEmployeeId = EmployeeId) AND b.IsApproved = 1
      AND (IFNULL(TerritoryBreakupId, 0) = 0 OR b.TerritoryBreakupId = TerritoryBreakupId)
    ORDER BY b.TerritoryBreakupId;
END //

-- Active travel types (TravelTypeId 0: all of them).
CREATE PROCEDURE TravelType_Get(IN TravelTypeId INT)
BEGIN
    SELECT t.TravelTypeId, t.TravelTypeName, t.Status FROM TravelType t
    WHERE t.Status = 'Active' AND (IFNULL(TravelTypeId, 0) = 0 OR t.TravelTypeId = TravelTypeId)
    ORDER BY t.TravelTypeId;
END //

CREATE PROCEDURE OtherFieldWork_Get(IN OtherFieldWorkId VARCHAR(20))
BEGIN
    SELECT o.OtherFieldWorkId, o.OtherFieldWorkName, o.Status, o.NeedRemark FROM OtherFieldWork o
    WHERE o.Status = 'Active' AND (IFNULL(OtherFieldWorkId, '') IN ('', '0') OR o.OtherFieldWorkId = OtherFieldWorkId)
    ORDER BY o.OtherFieldWorkId;
END //

CREATE PROCEDURE FeedBack_Details_Save(IN EmployeeId BIGINT, IN Subject VARCHAR(200), IN Description VARCHAR(2000), IN ImageName VARCHAR(300))
BEGIN
    INSERT INTO FeedBackDetails (EmployeeId, Subject, Description, ImageName) VALUES (EmployeeId, Subject, Description, ImageName);
    SELECT LAST_INSERT_ID();
END //

-- The areas of the business partners of the employee and of those who report to him, for each of them.
CREATE PROCEDURE BusinessPartnerMaster_AreaName_Get_By_ParentEmployeeId(IN EmployeeId BIGINT)
BEGIN
    SELECT a.CityAreaName AS AreaName, a.CityAreaId, c.CityName, MIN(b.IsApproved) AS IsApproved, b.EmployeeId
    FROM BusinessPartnerMaster b
    JOIN EmployeeMaster e ON e.EmployeeId = b.EmployeeId
    JOIN CityAreaMaster a ON a.CityAreaId = b.CityAreaId
    JOIN CityMaster c ON c.CityId = a.CityId
    WHERE (b.EmployeeId = EmployeeId OR e.ParentEmployeeId = EmployeeId) AND b.IsActive = 1
    GROUP BY a.CityAreaName, a.CityAreaId, c.CityName, b.EmployeeId
    ORDER BY a.CityAreaName;
END //


-- Business partners of the employee and of those who report to him, by type, best day to visit and area (empty: any).
CREATE PROCEDURE TourPlan_Search_BusinessPartner_By_Parent(IN EmployeeId BIGINT, IN CustomerType INT, IN BestDaytoVisit VARCHAR(20), IN AreaName VARCHAR(100))
BEGIN
    SELECT b.BusinessPartnerId, b.BusinessPartnerCode AS Code, b.FirstName, b.LastName, b.FirmName AS BusinessName, b.BestDaytoVisit,
           b.IsApproved, a.CityAreaName AS AreaName, st.StateName, b.CustomerTypeId
    FROM BusinessPartnerMaster b
    JOIN EmployeeMaster e ON e.EmployeeId = b.EmployeeId
    LEFT JOIN CityAreaMaster a ON a.CityAreaId = b.CityAreaId
    LEFT JOIN StateMaster st ON st.StateId = b.StateId
    WHERE (b.EmployeeId = EmployeeId OR e.ParentEmployeeId = EmployeeId) AND b.IsActive = 1
      AND (IFNULL(CustomerType, 0) = 0 OR b.CustomerTypeId = CustomerType)
      AND (IFNULL(BestDaytoVisit, '') = '' OR b.BestDaytoVisit = BestDaytoVisit)
      AND (IFNULL(AreaName, '') = '' OR a.CityAreaName = AreaName)
    ORDER BY b.FirstName;
END //
DELIMITER ;
