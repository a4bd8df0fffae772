-- Sign-in, passwords, employee profiles and the master lists of the sign-in screens.

-- Columns and tables of this part.
ALTER TABLE EmployeeMaster ADD COLUMN IF NOT EXISTS IsGPSEnable BOOL NOT NULL DEFAULT 1;
ALTER TABLE EmployeeMaster ADD COLUMN IF NOT EXISTS HeadQuaterId BIGINT NULL;
ALTER TABLE Login ADD COLUMN IF NOT EXISTS AssetPolicyAgree BOOL NOT NULL DEFAULT 0;
ALTER TABLE Login ADD COLUMN IF NOT EXISTS AssetPolicyAgreeDate DATETIME NULL;
ALTER TABLE EmployeeMaster ADD COLUMN IF NOT EXISTS OfficialEmailId VARCHAR(200) NULL;
ALTER TABLE EmployeeMaster ADD COLUMN IF NOT EXISTS DepartmentName VARCHAR(100) NULL;
ALTER TABLE CustomerType ADD COLUMN IF NOT EXISTS IsActive BOOL NOT NULL DEFAULT 1;

-- Company assets (phones, tablets, laptops) given to an employee.
CREATE TABLE IF NOT EXISTS AssetDeviceMaster (
    AssetDeviceId BIGINT AUTO_INCREMENT PRIMARY KEY,
    EmployeeId BIGINT NOT NULL,
    DeviceName VARCHAR(100) NOT NULL,
    DeviceID VARCHAR(200) NULL,
    SerialNo VARCHAR(100) NULL,
    IMEINo VARCHAR(50) NULL,
    MACID VARCHAR(50) NULL,
    Model VARCHAR(100) NULL,
    PartNo VARCHAR(100) NULL,
    IsActive BOOL NOT NULL DEFAULT 1
);

-- Head quarters an employee is posted to.
CREATE TABLE IF NOT EXISTS HQMaster (
    HQId BIGINT AUTO_INCREMENT PRIMARY KEY,
    HQName VARCHAR(100) NOT NULL,
    HQCode VARCHAR(50) NULL,
    IsActive BOOL NOT NULL DEFAULT 1
);

-- The head-quarter location an employee sets from the app.
CREATE TABLE IF NOT EXISTS HQLocation (
    HQLocationId BIGINT AUTO_INCREMENT PRIMARY KEY,
    EmployeeId BIGINT NOT NULL,
    HeadQuaterName VARCHAR(100) NULL,
    Address1 VARCHAR(500) NULL,
    Address2 VARCHAR(500) NULL,
    Landmark VARCHAR(200) NULL,
    StateId BIGINT NULL,
    CityId BIGINT NULL,
    PinCode VARCHAR(20) NULL,
    AreaTerritoryId BIGINT NULL,
    CityAreaId BIGINT NULL,
    Latitude DECIMAL(12,8) NULL,
    Longitude DECIMAL(12,8) NULL,
    CreatedDate DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
);

-- Messages shown to employees when they sign in, and which employee has seen which.
CREATE TABLE IF NOT EXISTS PopUpMessage (
    MessageId BIGINT AUTO_INCREMENT PRIMARY KEY,
    Description VARCHAR(1000) NOT NULL,
    IsActive BOOL NOT NULL DEFAULT 1
);

CREATE TABLE IF NOT EXISTS PopUpMessageEmployeeDetails (
    PopUpMessageEmployeeDetailId BIGINT AUTO_INCREMENT PRIMARY KEY,
    MessageId BIGINT NOT NULL,
    EmployeeId BIGINT NOT NULL,
    CreatedDate DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
);

-- One-time passwords of the retailer app, one row per business partner.
CREATE TABLE IF NOT EXISTS RetailerApp_OTPSession (
    BusinessPartnerId BIGINT PRIMARY KEY,
    OTP VARCHAR(20) NULL,
    OTPVerified BOOL NOT NULL DEFAULT 0,
    DeviceID VARCHAR(200) NULL,
    CreatedDate DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
);

-- Sign-in and session procedures.
DROP PROCEDURE IF EXISTS Login_Get_By_EmployeeId_4_App_Authentication;
DELIMITER //
-- "EmployeeId|LoginId" of the employee's login, from which the daily session is computed.
CREATE PROCEDURE Login_Get_By_EmployeeId_4_App_Authentication(IN EmployeeId BIGINT)
BEGIN
    SELECT CONCAT(l.EmployeeId, '|', l.LoginId) FROM Login l WHERE l.EmployeeId = EmployeeId;
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS Login_Get_By_BusinessPartnerId_4_App_Authentication;
DELIMITER //
-- "BusinessPartnerId|LoginId" of a business partner's login; a partner signs in on its own row,
-- so its LoginId is its BusinessPartnerId.
CREATE PROCEDURE Login_Get_By_BusinessPartnerId_4_App_Authentication(IN BusinessPartnerId BIGINT)
BEGIN
    SELECT CONCAT(b.BusinessPartnerId, '|', b.BusinessPartnerId) FROM BusinessPartnerMaster b
    WHERE b.BusinessPartnerId = BusinessPartnerId;
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS Login_Authenticate_Employee_By_EmployeeCode;
DELIMITER //
CREATE PROCEDURE Login_Authenticate_Employee_By_EmployeeCode(IN EmployeeCode VARCHAR(50))
BEGIN
    SELECT e.EmployeeId, l.LoginId, e.EmployeeCode, e.FirstName, e.LastName, l.Password,
           e.IsActive AS Status, l.IsFirstTimeLogin, d.DesignationName, e.IsGPSEnable AS isGPSEnable,
           e.ProfilePhoto, l.AssetPolicyAgree, IFNULL(e.HeadQuaterId, 0) AS HeadQuaterId
    FROM EmployeeMaster e
    JOIN Login l ON l.EmployeeId = e.EmployeeId
    LEFT JOIN Designation d ON d.DesignationId = e.DesignationId
    WHERE e.EmployeeCode = EmployeeCode;
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS EmployeeMaster_Get_RMZM_Detail;
DELIMITER //
-- The RM and the ZM above an employee in the hierarchy (0 and '' where there is none).
CREATE PROCEDURE EmployeeMaster_Get_RMZM_Detail(IN EmployeeId BIGINT)
BEGIN
    WITH RECURSIVE Chain AS (
        SELECT e.EmployeeId, e.ParentEmployeeId, 0 AS Depth FROM EmployeeMaster e WHERE e.EmployeeId = EmployeeId
        UNION ALL
        SELECT p.EmployeeId, p.ParentEmployeeId, c.Depth + 1 FROM EmployeeMaster p JOIN Chain c ON p.EmployeeId = c.ParentEmployeeId
        WHERE c.Depth < 20
    )
    SELECT IFNULL(MAX(CASE WHEN d.ShortName = 'RM' THEN a.EmployeeId END), 0) AS RMEmployeeId,
           IFNULL(MAX(CASE WHEN d.ShortName = 'RM' THEN CONCAT(a.FirstName, ' ', a.LastName) END), '') AS RMName,
           IFNULL(MAX(CASE WHEN d.ShortName = 'ZM' THEN a.EmployeeId END), 0) AS ZMEmployeeId,
           IFNULL(MAX(CASE WHEN d.ShortName = 'ZM' THEN CONCAT(a.FirstName, ' ', a.LastName) END), '') AS ZMName
    FROM Chain c
    JOIN EmployeeMaster a ON a.EmployeeId = c.EmployeeId
    JOIN Designation d ON d.DesignationId = a.DesignationId
    WHERE c.Depth > 0;
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS Hqmaster_Get_By_HQNameCode;
DELIMITER //
-- "HQName - HQCode" of a head quarter.
CREATE PROCEDURE Hqmaster_Get_By_HQNameCode(IN HQId BIGINT)
BEGIN
    SELECT CONCAT(h.HQName, IFNULL(CONCAT(' - ', h.HQCode), '')) FROM HQMaster h WHERE h.HQId = HQId;
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS SetHQLocation_Get_4_EmployeeId;
DELIMITER //
-- The head-quarter location an employee has set (the latest).
CREATE PROCEDURE SetHQLocation_Get_4_EmployeeId(IN EmployeeId BIGINT)
BEGIN
    SELECT h.HQLocationId, h.EmployeeId, h.HeadQuaterName, h.Address1, h.Address2, h.Landmark, h.StateId, s.StateName,
           h.CityId, c.CityName, h.PinCode, h.CityAreaId, a.CityAreaName AS AreaName, h.Latitude, h.Longitude,
           hq.HQName AS HqName
    FROM HQLocation h
    LEFT JOIN StateMaster s ON s.StateId = h.StateId
    LEFT JOIN CityMaster c ON c.CityId = h.CityId
    LEFT JOIN CityAreaMaster a ON a.CityAreaId = h.CityAreaId
    LEFT JOIN EmployeeMaster e ON e.EmployeeId = h.EmployeeId
    LEFT JOIN HQMaster hq ON hq.HQId = e.HeadQuaterId
    WHERE h.EmployeeId = EmployeeId
    ORDER BY h.HQLocationId DESC LIMIT 1;
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS Popup_Message_Show_By_EmployeeId;
DELIMITER //
-- Active messages the employee has not yet marked as seen.
CREATE PROCEDURE Popup_Message_Show_By_EmployeeId(IN EmployeeId BIGINT)
BEGIN
    SELECT m.MessageId, m.Description, m.IsActive AS Status FROM PopUpMessage m
    WHERE m.IsActive = 1
      AND NOT EXISTS (SELECT 1 FROM PopUpMessageEmployeeDetails p WHERE p.MessageId = m.MessageId AND p.EmployeeId = EmployeeId)
    ORDER BY m.MessageId;
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS Login_Authenticate_BusinessPartner_By_Code;
DELIMITER //
CREATE PROCEDURE Login_Authenticate_BusinessPartner_By_Code(IN Code VARCHAR(50))
BEGIN
    SELECT b.BusinessPartnerId, b.BusinessPartnerId AS LoginId, b.BusinessPartnerCode AS Code, b.FirstName, b.LastName,
           b.FirmName AS BusinessName, b.MobileNo AS Phone1, b.EmailId, b.Password, b.IsActive AS Status, b.IsFirstTimeLogin
    FROM BusinessPartnerMaster b
    WHERE b.BusinessPartnerCode = Code;
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS RetailerApp_OTPSession_Get;
DELIMITER //
CREATE PROCEDURE RetailerApp_OTPSession_Get(IN BusinessPartnerId BIGINT)
BEGIN
    SELECT o.BusinessPartnerId, o.OTP, o.OTPVerified FROM RetailerApp_OTPSession o WHERE o.BusinessPartnerId = BusinessPartnerId;
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS RetailerApp_OTPSession_Save;
DELIMITER //
CREATE PROCEDURE RetailerApp_OTPSession_Save(IN BusinessPartnerId BIGINT, IN OTP VARCHAR(20), IN DeviceID VARCHAR(200))
BEGIN
    INSERT INTO RetailerApp_OTPSession (BusinessPartnerId, OTP, OTPVerified, DeviceID) VALUES (BusinessPartnerId, OTP, 0, DeviceID)
    ON DUPLICATE KEY UPDATE OTP = VALUES(OTP), DeviceID = VALUES(DeviceID);
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS Login_Get_EmployeeId_By_EmployeeCode;
DELIMITER //
CREATE PROCEDURE Login_Get_EmployeeId_By_EmployeeCode(IN EmployeeCode VARCHAR(50))
BEGIN
    SELECT e.EmployeeId FROM EmployeeMaster e WHERE e.EmployeeCode = EmployeeCode;
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS Login_Create_Password_4_First_Time;
DELIMITER //
-- Sets the employee's first password; the first-time sign-in is then done.
CREATE PROCEDURE Login_Create_Password_4_First_Time(IN EmployeeId BIGINT, IN Password VARCHAR(200))
BEGIN
    INSERT INTO Login (EmployeeId, Password, IsFirstTimeLogin) VALUES (EmployeeId, Password, 0)
    ON DUPLICATE KEY UPDATE Password = VALUES(Password), IsFirstTimeLogin = 0;
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS Login_ChangePassword;
DELIMITER //
CREATE PROCEDURE Login_ChangePassword(IN EmployeeId BIGINT, IN Password VARCHAR(200))
BEGIN
    UPDATE Login l SET l.Password = Password WHERE l.EmployeeId = EmployeeId;
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS EmployeeMaster_Get_EmployeeId_By_EmployeeCode;
DELIMITER //
CREATE PROCEDURE EmployeeMaster_Get_EmployeeId_By_EmployeeCode(IN EmployeeCode VARCHAR(50))
BEGIN
    SELECT e.EmployeeId, CONCAT(e.FirstName, ' ', e.LastName) AS EmployeeName, l.LoginId AS loginId, l.Password,
           e.MobileNo AS ContactNo, e.EmailId
    FROM EmployeeMaster e
    JOIN Login l ON l.EmployeeId = e.EmployeeId
    WHERE e.EmployeeCode = EmployeeCode;
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS RE_Get_By_RECode;
DELIMITER //
-- A retailer (business partner) by its code.
CREATE PROCEDURE RE_Get_By_RECode(IN RECode VARCHAR(50))
BEGIN
    SELECT b.BusinessPartnerId, b.FirmName AS BusinessName, b.FirstName, b.LastName, b.Password, b.MobileNo AS ContactNo, b.EmailId
    FROM BusinessPartnerMaster b
    WHERE b.BusinessPartnerCode = RECode;
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS Login_Get_BusinessPartnerId_By_Code;
DELIMITER //
CREATE PROCEDURE Login_Get_BusinessPartnerId_By_Code(IN Code VARCHAR(50))
BEGIN
    SELECT b.BusinessPartnerId FROM BusinessPartnerMaster b WHERE b.BusinessPartnerCode = Code;
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS Login_Create_BusinessPartner_Password_4_First_Time;
DELIMITER //
CREATE PROCEDURE Login_Create_BusinessPartner_Password_4_First_Time(IN BusinessPartnerId BIGINT, IN Password VARCHAR(200))
BEGIN
    UPDATE BusinessPartnerMaster b SET b.Password = Password, b.IsFirstTimeLogin = 0 WHERE b.BusinessPartnerId = BusinessPartnerId;
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS CustomerTypeMaster_Get;
DELIMITER //
-- All customer types (CustomerTypeId 0) or one.
CREATE PROCEDURE CustomerTypeMaster_Get(IN CustomerTypeId INT)
BEGIN
    SELECT c.CustomerTypeId, c.CustomerTypeName, c.IsActive AS Status
    FROM CustomerType c
    WHERE IFNULL(CustomerTypeId, 0) = 0 OR c.CustomerTypeId = CustomerTypeId
    ORDER BY c.CustomerTypeId;
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS AssetDeviceMaster_Get_By_EmployeeId;
DELIMITER //
CREATE PROCEDURE AssetDeviceMaster_Get_By_EmployeeId(IN EmployeeId BIGINT)
BEGIN
    SELECT a.AssetDeviceId, a.DeviceName, a.DeviceID, a.SerialNo, a.IMEINo, a.MACID, a.Model, a.PartNo
    FROM AssetDeviceMaster a
    WHERE a.EmployeeId = EmployeeId AND a.IsActive = 1
    ORDER BY a.AssetDeviceId;
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS Login_Employee_Policy_Check;
DELIMITER //
-- 1 once the employee has agreed to the asset policy, else 0.
CREATE PROCEDURE Login_Employee_Policy_Check(IN EmployeeId BIGINT)
BEGIN
    SELECT CAST(l.AssetPolicyAgree AS SIGNED) AS AssetPolicyAgree FROM Login l WHERE l.EmployeeId = EmployeeId;
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS Asset_Policy_Agree;
DELIMITER //
CREATE PROCEDURE Asset_Policy_Agree(IN EmployeeId BIGINT, IN AssetPolicyAgree BOOL)
BEGIN
    UPDATE Login l SET l.AssetPolicyAgree = AssetPolicyAgree, l.AssetPolicyAgreeDate = NOW() WHERE l.EmployeeId = EmployeeId;
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS Employee_Email_Get_by_EmployeeId;
DELIMITER //
CREATE PROCEDURE Employee_Email_Get_by_EmployeeId(IN EmployeeId BIGINT)
BEGIN
    SELECT e.EmailId FROM EmployeeMaster e WHERE e.EmployeeId = EmployeeId;
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS EmployeeMaster_Get_ParentEmailId;
DELIMITER //
-- The email of the employee's manager (ParentEmployeeId).
CREATE PROCEDURE EmployeeMaster_Get_ParentEmailId(IN EmployeeId BIGINT)
BEGIN
    SELECT p.EmailId FROM EmployeeMaster e JOIN EmployeeMaster p ON p.EmployeeId = e.ParentEmployeeId WHERE e.EmployeeId = EmployeeId;
END //
DELIMITER ;
