-- Masters (states, cities, areas, territories, stockists, meeting options), the product catalogue and the
-- employee's profile update. (The business-partner sign-in check is in login.sql, the partner's read and save in orders.sql.)

-- Columns and tables of this part.
ALTER TABLE CityAreaMaster ADD COLUMN IF NOT EXISTS PinCode VARCHAR(20) NULL;

CREATE TABLE IF NOT EXISTS AreaTerritoryMaster (
    AreaTerritoryId BIGINT AUTO_INCREMENT PRIMARY KEY,
    AreaTerritoryName VARCHAR(200) NOT NULL,
    FromCityAreaId BIGINT NULL,
    ToCityAreaId BIGINT NULL,
    IsActive BOOL NOT NULL DEFAULT 1
);

CREATE TABLE IF NOT EXISTS BMMeetingOptions (
    BMMeetingOptionsId BIGINT AUTO_INCREMENT PRIMARY KEY,
    OptionName VARCHAR(200) NOT NULL,
    IsActive BOOL NOT NULL DEFAULT 1
);

ALTER TABLE StockistMaster ADD COLUMN IF NOT EXISTS Address1 VARCHAR(500) NULL;
ALTER TABLE StockistMaster ADD COLUMN IF NOT EXISTS Address2 VARCHAR(500) NULL;
ALTER TABLE StockistMaster ADD COLUMN IF NOT EXISTS Address3 VARCHAR(500) NULL;
ALTER TABLE StockistMaster ADD COLUMN IF NOT EXISTS MobileNo VARCHAR(20) NULL;
ALTER TABLE StockistMaster ADD COLUMN IF NOT EXISTS HeadQuater VARCHAR(100) NULL;
ALTER TABLE StockistMaster ADD COLUMN IF NOT EXISTS CreatedDateTime DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP;

ALTER TABLE ProductBrand ADD COLUMN IF NOT EXISTS CategoryId BIGINT NULL;
ALTER TABLE ProductBrand ADD COLUMN IF NOT EXISTS SubCategoryId BIGINT NULL;
ALTER TABLE ProductMaster ADD COLUMN IF NOT EXISTS ProductDescription VARCHAR(1000) NULL;
ALTER TABLE ProductMaster ADD COLUMN IF NOT EXISTS Pack VARCHAR(100) NULL;
ALTER TABLE ProductMaster ADD COLUMN IF NOT EXISTS NetPrice DECIMAL(18,2) NULL;
ALTER TABLE ProductMaster ADD COLUMN IF NOT EXISTS DiscountApplicable DECIMAL(18,2) NULL;
ALTER TABLE ProductMaster ADD COLUMN IF NOT EXISTS VideoLink VARCHAR(500) NULL;
ALTER TABLE ProductMaster ADD COLUMN IF NOT EXISTS SpecialSchemeApplicable VARCHAR(200) NULL;
ALTER TABLE SchemeProduct ADD COLUMN IF NOT EXISTS FreeQuantity INT NOT NULL DEFAULT 0;

CREATE TABLE IF NOT EXISTS ProductWishlist (
    ProductWishlistId BIGINT AUTO_INCREMENT PRIMARY KEY,
    BusinessPartnerId BIGINT NOT NULL,
    EmployeeId BIGINT NULL,
    TourPlanDetailId BIGINT NULL,
    ProductId BIGINT NOT NULL,
    CreatedDate DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
);


ALTER TABLE EmployeeMaster ADD COLUMN IF NOT EXISTS MiddleName VARCHAR(100) NULL;
ALTER TABLE EmployeeMaster ADD COLUMN IF NOT EXISTS Gender VARCHAR(20) NULL;
ALTER TABLE EmployeeMaster ADD COLUMN IF NOT EXISTS DateOfBirth DATE NULL;
ALTER TABLE EmployeeMaster ADD COLUMN IF NOT EXISTS MaritalStatus VARCHAR(20) NULL;
ALTER TABLE EmployeeMaster ADD COLUMN IF NOT EXISTS BloodGroup VARCHAR(10) NULL;
ALTER TABLE EmployeeMaster ADD COLUMN IF NOT EXISTS SpouseName VARCHAR(100) NULL;
ALTER TABLE EmployeeMaster ADD COLUMN IF NOT EXISTS Qualification VARCHAR(100) NULL;
ALTER TABLE EmployeeMaster ADD COLUMN IF NOT EXISTS AadharCardNo VARCHAR(20) NULL;
ALTER TABLE EmployeeMaster ADD COLUMN IF NOT EXISTS DateOfJoining DATE NULL;
ALTER TABLE EmployeeMaster ADD COLUMN IF NOT EXISTS DateOfResignation DATE NULL;
ALTER TABLE EmployeeMaster ADD COLUMN IF NOT EXISTS LastDateOfWork DATE NULL;
ALTER TABLE EmployeeMaster ADD COLUMN IF NOT EXISTS PrimaryVehicleDetail VARCHAR(200) NULL;
ALTER TABLE EmployeeMaster ADD COLUMN IF NOT EXISTS ContactNo VARCHAR(20) NULL;
ALTER TABLE EmployeeMaster ADD COLUMN IF NOT EXISTS Address1 VARCHAR(500) NULL;
ALTER TABLE EmployeeMaster ADD COLUMN IF NOT EXISTS Address2 VARCHAR(500) NULL;
ALTER TABLE EmployeeMaster ADD COLUMN IF NOT EXISTS PinCode VARCHAR(20) NULL;
ALTER TABLE EmployeeMaster ADD COLUMN IF NOT EXISTS CityAreaId BIGINT NULL;
ALTER TABLE EmployeeMaster ADD COLUMN IF NOT EXISTS OtherEmailId VARCHAR(200) NULL;
ALTER TABLE EmployeeMaster ADD COLUMN IF NOT EXISTS PanCardNo VARCHAR(20) NULL;
ALTER TABLE EmployeeMaster ADD COLUMN IF NOT EXISTS BankName VARCHAR(100) NULL;
ALTER TABLE EmployeeMaster ADD COLUMN IF NOT EXISTS BankBranch VARCHAR(100) NULL;
ALTER TABLE EmployeeMaster ADD COLUMN IF NOT EXISTS BankAccountNo VARCHAR(50) NULL;
ALTER TABLE EmployeeMaster ADD COLUMN IF NOT EXISTS IFSCCode VARCHAR(20) NULL;
ALTER TABLE EmployeeMaster ADD COLUMN IF NOT EXISTS EmergencyContactNo VARCHAR(20) NULL;
ALTER TABLE EmployeeMaster ADD COLUMN IF NOT EXISTS UANPFNo VARCHAR(50) NULL;
ALTER TABLE EmployeeMaster ADD COLUMN IF NOT EXISTS Remark VARCHAR(500) NULL;
ALTER TABLE EmployeeMaster ADD COLUMN IF NOT EXISTS TotalExperience VARCHAR(50) NULL;
ALTER TABLE EmployeeMaster ADD COLUMN IF NOT EXISTS LastCompany VARCHAR(200) NULL;
ALTER TABLE EmployeeMaster ADD COLUMN IF NOT EXISTS LastDesignation VARCHAR(100) NULL;

-- Places.
DROP PROCEDURE IF EXISTS StateMaster_Get_4_APP;
DELIMITER //
-- Active states; StateId 0 gives all of them.
CREATE PROCEDURE StateMaster_Get_4_APP(IN StateId BIGINT)
BEGIN
    SELECT s.StateId, s.StateName, s.IsActive AS Status
    FROM StateMaster s
    WHERE s.IsActive = 1 AND (IFNULL(StateId, 0) = 0 OR s.StateId = StateId)
    ORDER BY s.StateName;
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS CityMaster_Get_By_StateId;
DELIMITER //
CREATE PROCEDURE CityMaster_Get_By_StateId(IN StateId BIGINT)
BEGIN
    SELECT c.CityId, c.CityName, c.StateId, c.IsActive AS Status
    FROM CityMaster c
    WHERE c.StateId = StateId AND c.IsActive = 1
    ORDER BY c.CityName;
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS CityAreaMaster_Get_By_CityId;
DELIMITER //
CREATE PROCEDURE CityAreaMaster_Get_By_CityId(IN CityId BIGINT)
BEGIN
    SELECT a.CityAreaId, a.CityAreaName AS AreaName, a.PinCode, a.CityId, a.IsActive AS Status
    FROM CityAreaMaster a
    WHERE a.CityId = CityId AND a.IsActive = 1
    ORDER BY a.CityAreaName;
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS AreaTerritoryMaster_Get_By_Area;
DELIMITER //
-- Territories that start or end at the area.
CREATE PROCEDURE AreaTerritoryMaster_Get_By_Area(IN CityAreaId BIGINT)
BEGIN
    SELECT t.AreaTerritoryId, t.AreaTerritoryName, t.FromCityAreaId, t.ToCityAreaId, t.IsActive AS Status
    FROM AreaTerritoryMaster t
    WHERE t.IsActive = 1 AND (t.FromCityAreaId = CityAreaId OR t.ToCityAreaId = CityAreaId)
    ORDER BY t.AreaTerritoryName;
END //
DELIMITER ;

-- Stockists and meeting options.
DROP PROCEDURE IF EXISTS StockistMaster_Get_4_App;
DELIMITER //
-- Active stockists of the employee (StockistId 0: all of them).
CREATE PROCEDURE StockistMaster_Get_4_App(IN StockistId BIGINT, IN EmployeeId BIGINT)
BEGIN
    SELECT s.StockistId, s.StockistCode, s.StockistName, s.Address1, s.Address2, s.Address3, s.MobileNo,
           s.CityId, c.CityName, s.EmployeeId, s.HeadQuater, s.CreatedDateTime, c.CityName AS AreaName, st.StateName
    FROM StockistMaster s
    LEFT JOIN CityMaster c ON c.CityId = s.CityId
    LEFT JOIN StateMaster st ON st.StateId = c.StateId
    WHERE s.IsActive = 1 AND s.EmployeeId = EmployeeId AND (IFNULL(StockistId, 0) = 0 OR s.StockistId = StockistId)
    ORDER BY s.StockistName;
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS StockistMaster_Get_4_App_HQs;
DELIMITER //
-- Active stockists of the employee's headquarters (StockistId 0: all of them).
CREATE PROCEDURE StockistMaster_Get_4_App_HQs(IN StockistId BIGINT, IN EmployeeId BIGINT)
BEGIN
    SELECT s.StockistId, s.StockistCode, s.StockistName, s.Address1, s.Address2, s.Address3, s.MobileNo,
           s.CityId, c.CityName, s.EmployeeId, s.HeadQuater, s.CreatedDateTime
    FROM StockistMaster s
    JOIN EmployeeMaster e ON e.EmployeeId = EmployeeId AND s.HeadQuater = e.HeadQuater
    LEFT JOIN CityMaster c ON c.CityId = s.CityId
    WHERE s.IsActive = 1 AND (IFNULL(StockistId, 0) = 0 OR s.StockistId = StockistId)
    ORDER BY s.StockistName;
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS BM_Meeting_Option_Get;
DELIMITER //
CREATE PROCEDURE BM_Meeting_Option_Get(IN BMMeetingOptionsId BIGINT)
BEGIN
    SELECT o.BMMeetingOptionsId, o.OptionName, o.IsActive AS Status
    FROM BMMeetingOptions o
    WHERE IFNULL(BMMeetingOptionsId, 0) = 0 OR o.BMMeetingOptionsId = BMMeetingOptionsId
    ORDER BY o.BMMeetingOptionsId;
END //
DELIMITER ;

-- Catalogue.
DROP PROCEDURE IF EXISTS ProductCategory_Get;
DELIMITER //
CREATE PROCEDURE ProductCategory_Get(IN CategoryId BIGINT)
BEGIN
    SELECT c.CategoryId, c.CategoryName, c.IsActive AS Status
    FROM ProductCategory c
    WHERE IFNULL(CategoryId, 0) = 0 OR c.CategoryId = CategoryId
    ORDER BY c.CategoryName;
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS ProductSubcategory_Get_By_CategoryId;
DELIMITER //
CREATE PROCEDURE ProductSubcategory_Get_By_CategoryId(IN CategoryId BIGINT)
BEGIN
    SELECT s.SubCategoryId, s.CategoryId, s.SubCategoryName AS subCategoryName, s.IsActive AS Status
    FROM ProductSubCategory s
    WHERE s.CategoryId = CategoryId
    ORDER BY s.SubCategoryName;
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS ProductSubcategory_Get_All;
DELIMITER //
CREATE PROCEDURE ProductSubcategory_Get_All()
BEGIN
    SELECT s.SubCategoryId, s.CategoryId, s.SubCategoryName AS subCategoryName, s.IsActive AS Status
    FROM ProductSubCategory s
    ORDER BY s.SubCategoryName;
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS ProductBrand_Get_Filter_by_Category_SubCategory_Telrimex;
DELIMITER //
-- Brands of the category and sub-category (0: any).
CREATE PROCEDURE ProductBrand_Get_Filter_by_Category_SubCategory_Telrimex(IN CategoryId BIGINT, IN SubCategoryId BIGINT)
BEGIN
    SELECT b.BrandId AS ProductBrandId, b.BrandName, b.IsActive AS Status, b.CategoryId, b.SubCategoryId,
           c.CategoryName, s.SubCategoryName
    FROM ProductBrand b
    LEFT JOIN ProductCategory c ON c.CategoryId = b.CategoryId
    LEFT JOIN ProductSubCategory s ON s.SubCategoryId = b.SubCategoryId
    WHERE (IFNULL(CategoryId, 0) = 0 OR b.CategoryId = CategoryId)
      AND (IFNULL(SubCategoryId, 0) = 0 OR b.SubCategoryId = SubCategoryId)
    ORDER BY b.BrandName;
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS ProductBrand_Get_Filter_by_Category_SubCategory_Koffice;
DELIMITER //
CREATE PROCEDURE ProductBrand_Get_Filter_by_Category_SubCategory_Koffice(IN CategoryId BIGINT, IN SubCategoryId BIGINT)
BEGIN
    CALL ProductBrand_Get_Filter_by_Category_SubCategory_Telrimex(CategoryId, SubCategoryId);
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS ProductMaster_Get;
DELIMITER //
-- One product (ProductId 0: all of them).
CREATE PROCEDURE ProductMaster_Get(IN ProductId BIGINT)
BEGIN
    SELECT p.ProductId, p.ProductCode, p.ProductName, p.ProductDescription, p.Pack, p.GST, p.MRP, p.PTR,
           p.CategoryId, p.SubCategoryId, p.BrandId, p.IsActive AS Status
    FROM ProductMaster p
    WHERE IFNULL(ProductId, 0) = 0 OR p.ProductId = ProductId
    ORDER BY p.ProductName;
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS ProductMaster_Get_Telrimex;
DELIMITER //
CREATE PROCEDURE ProductMaster_Get_Telrimex(IN ProductId BIGINT)
BEGIN
    CALL ProductMaster_Get(ProductId);
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS ProductMaster_Get_Koffice;
DELIMITER //
CREATE PROCEDURE ProductMaster_Get_Koffice(IN ProductId BIGINT)
BEGIN
    CALL ProductMaster_Get(ProductId);
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS ProductMaster_Get_By_CategoryId_SubCategoryId_BrandId;
DELIMITER //
-- Active products of the category, sub-category and brand (NULL: any) whose name holds the keyword,
-- with the first running scheme that offers them and whether the business partner has them in the wish list.
CREATE PROCEDURE ProductMaster_Get_By_CategoryId_SubCategoryId_BrandId(IN CategoryId BIGINT, IN SubCategoryId BIGINT, IN BrandId BIGINT,
    IN SearchKeyword VARCHAR(200), IN BusinessPartnerId VARCHAR(50))
BEGIN
    SELECT p.ProductId, p.ProductCode, p.ProductName, p.ProductDescription, p.Pack,
           IFNULL(p.MRP, 0) AS MRP, IFNULL(p.PTR, 0) AS PTR, IFNULL(p.NetPrice, IFNULL(p.PTR, 0)) AS NetPrice,
           IFNULL(p.DiscountApplicable, 0) AS DiscountApplicable, p.VideoLink,
           c.CategoryName, s.SubCategoryName AS subCategoryName, b.BrandName, p.GST,
           sm.SchemeName, sp.Quantity, sp.FreeQuantity, sm.EndDate AS ValidDate, p.SpecialSchemeApplicable,
           EXISTS (SELECT 1 FROM ProductWishlist w WHERE w.ProductId = p.ProductId AND w.BusinessPartnerId = BusinessPartnerId) AS IsWishlist
    FROM ProductMaster p
    LEFT JOIN ProductCategory c ON c.CategoryId = p.CategoryId
    LEFT JOIN ProductSubCategory s ON s.SubCategoryId = p.SubCategoryId
    LEFT JOIN ProductBrand b ON b.BrandId = p.BrandId
    LEFT JOIN SchemeProduct sp ON sp.SchemeProductId = (
        SELECT MIN(x.SchemeProductId) FROM SchemeProduct x JOIN SchemeMaster y ON y.SchemeId = x.SchemeId
        WHERE x.ProductId = p.ProductId AND y.IsActive = 1 AND (y.EndDate IS NULL OR y.EndDate >= CURDATE()))
    LEFT JOIN SchemeMaster sm ON sm.SchemeId = sp.SchemeId
    WHERE p.IsActive = 1
      AND (CategoryId IS NULL OR p.CategoryId = CategoryId)
      AND (SubCategoryId IS NULL OR p.SubCategoryId = SubCategoryId)
      AND (BrandId IS NULL OR p.BrandId = BrandId)
      AND (IFNULL(SearchKeyword, '') = '' OR p.ProductName LIKE CONCAT('%', SearchKeyword, '%'))
    ORDER BY p.ProductName;
END //
DELIMITER ;

-- Business partners.
-- Employees.
DROP PROCEDURE IF EXISTS Employee_Profile_Update;
DELIMITER //
-- Updates the employee's own profile; a blank photo name keeps the photo the employee has.
CREATE PROCEDURE Employee_Profile_Update(IN EmployeeId BIGINT, IN FirstName VARCHAR(100), IN MiddleName VARCHAR(100),
    IN LastName VARCHAR(100), IN Gender VARCHAR(20), IN DateOfBirth DATE, IN MaritalStatus VARCHAR(20), IN BloodGroup VARCHAR(10),
    IN SpouseName VARCHAR(100), IN Qualification VARCHAR(100), IN AadharCardNo VARCHAR(20), IN DateOfJoining DATE,
    IN DateOfResignation DATE, IN LastDateOfWork DATE, IN OfficialEmailId VARCHAR(200), IN PrimaryVehicleDetail VARCHAR(200),
    IN ContactNo VARCHAR(20), IN Address1 VARCHAR(500), IN Address2 VARCHAR(500), IN StateId VARCHAR(20), IN CityId VARCHAR(20),
    IN PinCode VARCHAR(20), IN CityAreaId VARCHAR(20), IN OtherEmailId VARCHAR(200), IN PanCardNo VARCHAR(20),
    IN BankName VARCHAR(100), IN BankBranch VARCHAR(100), IN BankAccountNo VARCHAR(50), IN IFSCCode VARCHAR(20),
    IN EmergencyContactNo VARCHAR(20), IN UANPFNo VARCHAR(50), IN Remark VARCHAR(500), IN TotalExperience VARCHAR(50),
    IN LastCompany VARCHAR(200), IN LastDesignation VARCHAR(100), IN ProfilePhoto VARCHAR(200))
BEGIN
    UPDATE EmployeeMaster e SET
        e.FirstName = FirstName, e.MiddleName = MiddleName, e.LastName = LastName, e.Gender = Gender,
        e.DateOfBirth = DateOfBirth, e.MaritalStatus = MaritalStatus, e.BloodGroup = BloodGroup, e.SpouseName = SpouseName,
        e.Qualification = Qualification, e.AadharCardNo = AadharCardNo, e.DateOfJoining = DateOfJoining,
        e.DateOfResignation = DateOfResignation, e.LastDateOfWork = LastDateOfWork, e.OfficialEmailId = OfficialEmailId,
        e.PrimaryVehicleDetail = PrimaryVehicleDetail, e.ContactNo = ContactNo, e.MobileNo = ContactNo,
        e.Address1 = Address1, e.Address2 = Address2,
        e.StateId = CAST(NULLIF(StateId, '') AS UNSIGNED), e.CityId = CAST(NULLIF(CityId, '') AS UNSIGNED),
        e.PinCode = PinCode, e.CityAreaId = CAST(NULLIF(CityAreaId, '') AS UNSIGNED), e.OtherEmailId = OtherEmailId,
        e.PanCardNo = PanCardNo, e.BankName = BankName, e.BankBranch = BankBranch, e.BankAccountNo = BankAccountNo,
        e.IFSCCode = IFSCCode, e.EmergencyContactNo = EmergencyContactNo, e.UANPFNo = UANPFNo, e.Remark = Remark,
        e.TotalExperience = TotalExperience, e.LastCompany = LastCompany, e.LastDesignation = LastDesignation,
        e.ProfilePhoto = IF(IFNULL(ProfilePhoto, '') = '', e.ProfilePhoto, ProfilePhoto)
    WHERE e.EmployeeId = EmployeeId;
    SELECT ROW_COUNT();
END //
DELIMITER ;

-- Places found by name, or added (Helper.State_Id_Get_By_StateName and the city and area ones), and a partner's save.
ALTER TABLE StateMaster ADD COLUMN IF NOT EXISTS StateCode VARCHAR(50) NULL;
ALTER TABLE StateMaster ADD COLUMN IF NOT EXISTS CountryId INT NULL;
ALTER TABLE CityMaster ADD COLUMN IF NOT EXISTS CityCode VARCHAR(50) NULL;
ALTER TABLE BusinessPartnerMaster ADD COLUMN IF NOT EXISTS MiddleName VARCHAR(100) NULL;
ALTER TABLE BusinessPartnerMaster ADD COLUMN IF NOT EXISTS RegistrationDate DATETIME NULL;
ALTER TABLE BusinessPartnerMaster ADD COLUMN IF NOT EXISTS SchemeOpted BOOL NOT NULL DEFAULT 0;
ALTER TABLE BusinessPartnerMaster ADD COLUMN IF NOT EXISTS Phone2 VARCHAR(20) NULL;
ALTER TABLE BusinessPartnerMaster ADD COLUMN IF NOT EXISTS Address2 VARCHAR(500) NULL;
ALTER TABLE BusinessPartnerMaster ADD COLUMN IF NOT EXISTS Landmark VARCHAR(200) NULL;
ALTER TABLE BusinessPartnerMaster ADD COLUMN IF NOT EXISTS PinCode VARCHAR(20) NULL;
ALTER TABLE BusinessPartnerMaster ADD COLUMN IF NOT EXISTS AreaTerritoryId BIGINT NULL;
ALTER TABLE BusinessPartnerMaster ADD COLUMN IF NOT EXISTS PANCardNo VARCHAR(50) NULL;
ALTER TABLE BusinessPartnerMaster ADD COLUMN IF NOT EXISTS DLNo VARCHAR(50) NULL;
ALTER TABLE BusinessPartnerMaster ADD COLUMN IF NOT EXISTS Remark VARCHAR(500) NULL;
ALTER TABLE BusinessPartnerMaster ADD COLUMN IF NOT EXISTS BusinessCapacity VARCHAR(100) NULL;
ALTER TABLE BusinessPartnerMaster ADD COLUMN IF NOT EXISTS Clasification VARCHAR(100) NULL;
ALTER TABLE BusinessPartnerMaster ADD COLUMN IF NOT EXISTS CreditDays VARCHAR(20) NULL;
ALTER TABLE BusinessPartnerMaster ADD COLUMN IF NOT EXISTS CreditLimit VARCHAR(20) NULL;
ALTER TABLE BusinessPartnerMaster ADD COLUMN IF NOT EXISTS SiteLocation VARCHAR(500) NULL;
ALTER TABLE BusinessPartnerMaster ADD COLUMN IF NOT EXISTS CaptureLocation VARCHAR(500) NULL;
ALTER TABLE BusinessPartnerMaster ADD COLUMN IF NOT EXISTS SchemeId BIGINT NULL;

DROP PROCEDURE IF EXISTS StateMaster_Get_StateId_By_StateName;
DROP PROCEDURE IF EXISTS StateMaster_Save;
DROP PROCEDURE IF EXISTS CityMaster_Get_CityId_By_CityName;
DROP PROCEDURE IF EXISTS CityMaster_Save;
DROP PROCEDURE IF EXISTS CityAreaMaster_Get_CityAreaId_By_CityAreaName_N_CityId;
DROP PROCEDURE IF EXISTS CityAreaMaster_Save;
DROP PROCEDURE IF EXISTS BusinessPartnerMaster_CheckDuplicate;
DROP PROCEDURE IF EXISTS BusinessPartnerMaster_Save;
DELIMITER //
CREATE PROCEDURE StateMaster_Get_StateId_By_StateName(IN StateName VARCHAR(100))
BEGIN
    SELECT s.StateId FROM StateMaster s WHERE s.StateName = StateName LIMIT 1;
END //

CREATE PROCEDURE StateMaster_Save(IN StateId BIGINT, IN StateName VARCHAR(100), IN StateCode VARCHAR(50), IN CountryId INT, IN CreatedBy BIGINT)
BEGIN
    INSERT INTO StateMaster (StateName, StateCode, CountryId) VALUES (StateName, StateCode, CountryId);
    SELECT LAST_INSERT_ID();
END //

CREATE PROCEDURE CityMaster_Get_CityId_By_CityName(IN CityName VARCHAR(100), IN StateId BIGINT)
BEGIN
    SELECT c.CityId FROM CityMaster c WHERE c.CityName = CityName AND c.StateId = StateId LIMIT 1;
END //

CREATE PROCEDURE CityMaster_Save(IN CityId BIGINT, IN CityName VARCHAR(100), IN CityCode VARCHAR(50), IN StateId BIGINT, IN CreatedBy BIGINT)
BEGIN
    INSERT INTO CityMaster (CityName, CityCode, StateId) VALUES (CityName, CityCode, StateId);
    SELECT LAST_INSERT_ID();
END //

CREATE PROCEDURE CityAreaMaster_Get_CityAreaId_By_CityAreaName_N_CityId(IN CityAreaName VARCHAR(100), IN CityId BIGINT)
BEGIN
    SELECT a.CityAreaId FROM CityAreaMaster a WHERE a.CityAreaName = CityAreaName AND a.CityId = CityId LIMIT 1;
END //

CREATE PROCEDURE CityAreaMaster_Save(IN CityAreaId BIGINT, IN CityId BIGINT, IN CityAreaName VARCHAR(100), IN PinCode VARCHAR(20), IN CreatedBy BIGINT)
BEGIN
    INSERT INTO CityAreaMaster (CityId, CityAreaName, PinCode) VALUES (CityId, CityAreaName, PinCode);
    SELECT LAST_INSERT_ID();
END //

-- Other partners with the same code, or with the same business name in the same state and city.
CREATE PROCEDURE BusinessPartnerMaster_CheckDuplicate(IN BusinessPartnerId BIGINT, IN Code VARCHAR(50), IN BusinessName VARCHAR(200), IN StateId BIGINT, IN CityId BIGINT)
BEGIN
    SELECT COUNT(*) FROM BusinessPartnerMaster b
    WHERE b.BusinessPartnerId <> BusinessPartnerId
      AND (b.BusinessPartnerCode = Code OR (b.FirmName = BusinessName AND b.StateId = StateId AND b.CityId = CityId));
END //

-- BusinessPartnerId 0 adds a partner; another id changes it (an EmployeeId of 0 keeps the partner's employee). Returns its id.
CREATE PROCEDURE BusinessPartnerMaster_Save(IN BusinessPartnerId BIGINT, IN Code VARCHAR(50), IN FirstName VARCHAR(100), IN MiddleName VARCHAR(100),
    IN LastName VARCHAR(100), IN CustomerType INT, IN RegistrationDate DATETIME, IN SchemeOpted VARCHAR(10), IN BusinessName VARCHAR(200),
    IN Phone1 VARCHAR(20), IN Phone2 VARCHAR(20), IN Address1 VARCHAR(500), IN Address2 VARCHAR(500), IN Landmark VARCHAR(200),
    IN StateId BIGINT, IN CityId BIGINT, IN PinCode VARCHAR(20), IN AreaTerritoryId BIGINT, IN CityAreaId BIGINT, IN Latitude VARCHAR(30),
    IN Longitude VARCHAR(30), IN PANCardNo VARCHAR(50), IN DLNo VARCHAR(50), IN Remark VARCHAR(500), IN EmployeeId BIGINT, IN EmailId VARCHAR(200),
    IN BestDaytoVisit VARCHAR(20), IN BusinessCapacity VARCHAR(100), IN Clasification VARCHAR(100), IN CreditDays VARCHAR(20),
    IN CreditLimit VARCHAR(20), IN SiteLocation VARCHAR(500), IN CaptureLocation VARCHAR(500), IN SchemeId BIGINT)
BEGIN
    IF IFNULL(BusinessPartnerId, 0) = 0 THEN
        INSERT INTO BusinessPartnerMaster (BusinessPartnerCode, FirstName, MiddleName, LastName, CustomerTypeId, RegistrationDate, SchemeOpted, FirmName,
            MobileNo, Phone2, Address, Address2, Landmark, StateId, CityId, PinCode, AreaTerritoryId, CityAreaId, Latitude, Longitude, PANCardNo, DLNo,
            Remark, EmployeeId, EmailId, BestDaytoVisit, BusinessCapacity, Clasification, CreditDays, CreditLimit, SiteLocation, CaptureLocation, SchemeId)
        VALUES (Code, FirstName, MiddleName, LastName, CustomerType, RegistrationDate, SchemeOpted IN ('1', 'true', 'True'), BusinessName,
            Phone1, Phone2, Address1, Address2, Landmark, NULLIF(StateId, 0), NULLIF(CityId, 0), PinCode, NULLIF(AreaTerritoryId, 0), NULLIF(CityAreaId, 0),
            CAST(NULLIF(Latitude, '') AS DECIMAL(12,8)), CAST(NULLIF(Longitude, '') AS DECIMAL(12,8)), PANCardNo, DLNo,
            Remark, NULLIF(EmployeeId, 0), EmailId, BestDaytoVisit, BusinessCapacity, Clasification, CreditDays, CreditLimit, SiteLocation, CaptureLocation, NULLIF(SchemeId, 0));
        SELECT LAST_INSERT_ID();
    ELSE
        UPDATE BusinessPartnerMaster b
        SET b.BusinessPartnerCode = Code, b.FirstName = FirstName, b.MiddleName = MiddleName, b.LastName = LastName, b.CustomerTypeId = CustomerType,
            b.RegistrationDate = RegistrationDate, b.SchemeOpted = SchemeOpted IN ('1', 'true', 'True'), b.FirmName = BusinessName, b.MobileNo = Phone1,
            b.Phone2 = Phone2, b.Address = Address1, b.Address2 = Address2, b.Landmark = Landmark, b.StateId = NULLIF(StateId, 0), b.CityId = NULLIF(CityId, 0),
            b.PinCode = PinCode, b.AreaTerritoryId = NULLIF(AreaTerritoryId, 0), b.CityAreaId = NULLIF(CityAreaId, 0),
            b.Latitude = CAST(NULLIF(Latitude, '') AS DECIMAL(12,8)), b.Longitude = CAST(NULLIF(Longitude, '') AS DECIMAL(12,8)), b.PANCardNo = PANCardNo,
            b.DLNo = DLNo, b.Remark = Remark, b.EmployeeId = IFNULL(NULLIF(EmployeeId, 0), b.EmployeeId), b.EmailId = EmailId, b.BestDaytoVisit = BestDaytoVisit,
            b.BusinessCapacity = BusinessCapacity, b.Clasification = Clasification, b.CreditDays = CreditDays, b.CreditLimit = CreditLimit,
            b.SiteLocation = SiteLocation, b.CaptureLocation = CaptureLocation, b.SchemeId = NULLIF(SchemeId, 0)
        WHERE b.BusinessPartnerId = BusinessPartnerId;
        SELECT BusinessPartnerId;
    END IF;
END //
DELIMITER ;
