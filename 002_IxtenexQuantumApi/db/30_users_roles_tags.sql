-- Users, screens, actions, roles, time zones, tags (master lists), products, units, stock, rates
-- and addresses. Other files read the tag and product tables:
--   t_m_Tag      the kinds of list (TagId), shipped;     t_m_Master  the entries of every list
--   t_m_Product  products (Category/SubCategory/... are t_m_Master ids, BaseUnit a unit id)
--   t_m_ProductUnit, t_m_ProductRate, t_m_Stock, t_m_Address
-- Entries, products, stock and rates are business data: none ship here.

-- Tags (list kinds). A t_m_Master row belongs to one TagId; SubCategory rows name their Category
-- in ParentId, State rows their Country, City rows their State. Products (50) and users (51) are
-- read from their own tables.
CREATE TABLE IF NOT EXISTS t_m_Tag (
  TagId INT NOT NULL PRIMARY KEY,
  Name VARCHAR(100) NOT NULL
);

CREATE TABLE IF NOT EXISTS t_m_Master (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  TagId INT NOT NULL,
  Code VARCHAR(50) NULL,
  Name VARCHAR(200) NOT NULL,
  ParentId INT NULL,
  BE INT NULL,                                  -- NULL: every business entity
  LanguageId INT NULL,                          -- NULL: every language
  Type INT NULL,
  IsActive TINYINT(1) NOT NULL DEFAULT 1,
  CreatedBy INT NULL,
  CreatedOn DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  KEY ix_t_m_Master_Tag (TagId, ParentId)
);

CREATE TABLE IF NOT EXISTS t_m_Product (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  Code VARCHAR(50) NOT NULL,
  Name VARCHAR(200) NOT NULL,
  Description VARCHAR(500) NULL,
  Category INT NULL,
  SubCategory INT NULL,
  ItemBrand INT NULL,
  Type INT NULL,
  PartNo INT NULL,
  Manufacturer INT NULL,
  Model INT NULL,
  MakeType INT NULL,
  BaseUnit INT NULL,
  Image VARCHAR(260) NULL,
  BE INT NULL,
  IsActive TINYINT(1) NOT NULL DEFAULT 1,
  CreatedBy INT NULL,
  CreatedOn DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
);

-- Units a product is dealt in besides its BaseUnit; Factor = base units in one of this unit.
CREATE TABLE IF NOT EXISTS t_m_ProductUnit (
  ProductId INT NOT NULL,
  UnitId INT NOT NULL,
  Factor DECIMAL(18,6) NOT NULL DEFAULT 1,
  IsDefault TINYINT(1) NOT NULL DEFAULT 0,
  PRIMARY KEY (ProductId, UnitId)
);

-- Currency/Account NULL: a rate for any currency/account.
CREATE TABLE IF NOT EXISTS t_m_ProductRate (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  ProductId INT NOT NULL,
  UnitId INT NOT NULL,
  Currency INT NULL,
  Account INT NULL,
  BE INT NULL,
  Rate DECIMAL(18,4) NOT NULL,
  EffectiveFrom DATE NOT NULL DEFAULT (CURRENT_DATE),
  KEY ix_t_m_ProductRate (ProductId, UnitId)
);

CREATE TABLE IF NOT EXISTS t_m_Stock (
  ProductId INT NOT NULL,
  Warehouse INT NOT NULL,
  BE INT NOT NULL DEFAULT 0,
  Qty DECIMAL(18,4) NOT NULL DEFAULT 0,
  PRIMARY KEY (ProductId, Warehouse, BE)
);

CREATE TABLE IF NOT EXISTS t_m_Address (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  Customer INT NOT NULL,
  ContactName VARCHAR(200) NOT NULL,
  CompanyName VARCHAR(200) NULL,
  AddressLine1 VARCHAR(300) NOT NULL,
  AddressLine2 VARCHAR(300) NULL,
  Landmark VARCHAR(200) NULL,
  Country INT NOT NULL,
  State INT NOT NULL,
  City INT NOT NULL,
  PinCode VARCHAR(20) NOT NULL,
  Phone VARCHAR(20) NULL,
  Email VARCHAR(256) NULL,
  BE INT NULL,
  CreatedBy INT NULL,
  CreatedOn DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  ModifiedBy INT NULL,
  ModifiedOn DATETIME NULL,
  KEY ix_t_m_Address_Customer (Customer)
);

INSERT IGNORE INTO t_m_Tag (TagId, Name) VALUES
  (1, 'Department'), (2, 'Company'), (3, 'Category'), (4, 'SubCategory'), (5, 'BusinessUnit'),
  (6, 'Project'), (7, 'Priority'), (8, 'Country'), (9, 'State'), (10, 'City'), (11, 'Unit'),
  (12, 'Manufacturer'), (13, 'Model'), (14, 'MakeType'), (15, 'ItemBrand'), (16, 'ProductType'),
  (17, 'Warehouse'), (18, 'Currency'), (19, 'Account'), (20, 'Customer'), (21, 'DiscountType'),
  (22, 'PayTerms'), (23, 'PartNo'), (50, 'Product'), (51, 'User');

-- Screens of the application (ParentId groups them into the menu), the actions a screen offers
-- and the rights of a role. Groups offer no action of their own.
CREATE TABLE IF NOT EXISTS t_s_Screen (
  Id INT NOT NULL PRIMARY KEY,
  Name VARCHAR(100) NOT NULL,
  ParentId INT NULL,
  ChannelId INT NULL,                           -- NULL: every channel
  Route VARCHAR(200) NULL,
  SortOrder INT NOT NULL DEFAULT 0,
  IsActive TINYINT(1) NOT NULL DEFAULT 1
);

CREATE TABLE IF NOT EXISTS t_s_Action (
  Id INT NOT NULL PRIMARY KEY,
  Name VARCHAR(50) NOT NULL
);

CREATE TABLE IF NOT EXISTS t_s_ScreenAction (
  ScreenId INT NOT NULL,
  ActionId INT NOT NULL,
  PRIMARY KEY (ScreenId, ActionId)
);

CREATE TABLE IF NOT EXISTS t_s_RoleRight (
  RoleId INT NOT NULL,
  ScreenId INT NOT NULL,
  ActionId INT NOT NULL,
  PRIMARY KEY (RoleId, ScreenId, ActionId)
);

-- Type groups the list that GetTimeZone asks for (1 = time zones).
CREATE TABLE IF NOT EXISTS t_m_TimeZone (
  Id INT NOT NULL PRIMARY KEY,
  Name VARCHAR(100) NOT NULL,
  UtcOffset VARCHAR(10) NOT NULL,
  Type INT NOT NULL DEFAULT 1
);

-- The approval level of a user for a document type (DocType as the API numbers it).
CREATE TABLE IF NOT EXISTS t_s_UserDocMap (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  UserId INT NOT NULL,
  DocType INT NOT NULL,
  Level INT NOT NULL,
  CreatedOn DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  ModifiedOn DATETIME NULL,
  UNIQUE KEY ux_t_s_UserDocMap (UserId, DocType)
);

INSERT IGNORE INTO t_s_Screen (Id, Name, ParentId, ChannelId, Route, SortOrder) VALUES
  (1, 'Dashboard', NULL, 1, '/dashboard', 1),
  (2, 'Administration', NULL, 1, NULL, 2), (3, 'Users', 2, 1, '/users', 1), (4, 'Roles', 2, 1, '/roles', 2),
  (5, 'Approval Levels', 2, 1, '/approval-levels', 3),
  (6, 'Vendors', NULL, 1, NULL, 3), (7, 'Vendor Registration', 6, 1, '/vendors', 1), (8, 'Vendor Approval', 6, 1, '/vendor-approval', 2),
  (9, 'Procurement', NULL, 1, NULL, 4), (10, 'Purchase Request', 9, 1, '/purchase-request', 1), (11, 'RFQ', 9, 1, '/rfq', 2),
  (12, 'Quotation', 9, 1, '/quotation', 3), (13, 'Purchase Order', 9, 1, '/purchase-order', 4), (14, 'Purchase Invoice', 9, 1, '/purchase-invoice', 5),
  (15, 'Reports', NULL, 1, NULL, 5), (16, 'Quotation Report', 15, 1, '/reports/quotation', 1), (17, 'PO Report', 15, 1, '/reports/po', 2),
  (18, 'RFQ Report', 15, 1, '/reports/rfq', 3), (19, 'PR Report', 15, 1, '/reports/pr', 4), (20, 'Vendor Statement', 15, 1, '/reports/vendor-statement', 5),
  (21, 'Log Report', 15, 1, '/reports/log', 6), (22, 'PR Posting Report', 15, 1, '/reports/pr-posting', 7), (23, 'Unposted Report', 15, 1, '/reports/unposted', 8),
  (24, 'Sales', NULL, 1, NULL, 6), (25, 'Orders', 24, 1, '/orders', 1), (26, 'Wish List', 24, 1, '/wish-list', 2), (27, 'Cart', 24, 1, '/cart', 3),
  (28, 'Addresses', 24, 1, '/addresses', 4);

INSERT IGNORE INTO t_s_Action (Id, Name) VALUES
  (1, 'View'), (2, 'Add'), (3, 'Edit'), (4, 'Delete'), (5, 'Approve'), (6, 'Print'), (7, 'Export'), (8, 'Import');

-- View on every screen but the groups; Add/Edit/Delete on the entry screens; Approve where a
-- document is approved; Print/Export on reports, RFQ and PO; Import on quotations.
INSERT IGNORE INTO t_s_ScreenAction (ScreenId, ActionId)
SELECT s.Id, a.Id FROM t_s_Screen s JOIN t_s_Action a
WHERE s.Route IS NOT NULL AND (a.Id = 1
  OR (a.Id IN (2, 3, 4) AND s.Id IN (3, 4, 5, 7, 10, 11, 12, 13, 14, 25, 26, 27, 28))
  OR (a.Id = 5 AND s.Id IN (8, 10, 12, 13, 14))
  OR (a.Id IN (6, 7) AND (s.ParentId = 15 OR s.Id IN (11, 13)))
  OR (a.Id = 8 AND s.Id = 12));

-- The administrator role holds every right.
INSERT IGNORE INTO t_s_RoleRight (RoleId, ScreenId, ActionId) SELECT 1, sa.ScreenId, sa.ActionId FROM t_s_ScreenAction sa;

INSERT IGNORE INTO t_m_TimeZone (Id, Name, UtcOffset, Type) VALUES
  (1, 'Coordinated Universal Time', '+00:00', 1), (2, 'Greenwich Mean Time (London)', '+00:00', 1),
  (3, 'Central European Time (Berlin, Paris)', '+01:00', 1), (4, 'Eastern European Time (Athens, Cairo)', '+02:00', 1),
  (5, 'Arabia Standard Time (Riyadh, Kuwait)', '+03:00', 1), (6, 'Gulf Standard Time (Dubai, Muscat)', '+04:00', 1),
  (7, 'Pakistan Standard Time (Karachi)', '+05:00', 1), (8, 'India Standard Time (Kolkata)', '+05:30', 1),
  (9, 'China Standard Time (Beijing)', '+08:00', 1), (10, 'Singapore Standard Time', '+08:00', 1),
  (11, 'Japan Standard Time (Tokyo)', '+09:00', 1), (12, 'Australian Eastern Time (Sydney)', '+10:00', 1),
  (13, 'Eastern Time (New York)', '-05:00', 1), (14, 'Central Time (Chicago)', '-06:00', 1),
  (15, 'Pacific Time (Los Angeles)', '-08:00', 1);

-- A product with the names of its list entries.
CREATE OR REPLACE VIEW v_m_Product AS
SELECT p.Id, p.Code, p.Name, p.Description, p.Category, c.Name AS CategoryName, p.SubCategory, sc.Name AS SubCategoryName,
  p.ItemBrand, b.Name AS ItemBrandName, p.Type, t.Name AS TypeName, p.PartNo, pn.Name AS PartNoName,
  p.Manufacturer, mf.Name AS ManufacturerName, p.Model, md.Name AS ModelName, p.MakeType, mk.Name AS MakeTypeName,
  p.BaseUnit, un.Name AS BaseUnitName, p.Image, p.BE, p.IsActive
FROM t_m_Product p
LEFT JOIN t_m_Master c ON c.Id = p.Category LEFT JOIN t_m_Master sc ON sc.Id = p.SubCategory
LEFT JOIN t_m_Master b ON b.Id = p.ItemBrand LEFT JOIN t_m_Master t ON t.Id = p.Type
LEFT JOIN t_m_Master pn ON pn.Id = p.PartNo LEFT JOIN t_m_Master mf ON mf.Id = p.Manufacturer
LEFT JOIN t_m_Master md ON md.Id = p.Model LEFT JOIN t_m_Master mk ON mk.Id = p.MakeType
LEFT JOIN t_m_Master un ON un.Id = p.BaseUnit;

DELIMITER //

-- Users. Lists and summaries leave deleted users out; Search matches anywhere in the text.

CREATE OR REPLACE PROCEDURE ssp_s_Screen_GS(IN `User` INT, IN ChannelId INT)
BEGIN
  SELECT s.Id AS ScreenId, s.Name AS ScreenName, s.ParentId, s.Route, s.SortOrder
  FROM t_s_Screen s LEFT JOIN t_s_Screen g ON g.Id = s.ParentId
  WHERE s.IsActive = 1 AND (IFNULL(ChannelId, 0) = 0 OR s.ChannelId IS NULL OR s.ChannelId = ChannelId)
  ORDER BY IFNULL(g.SortOrder, s.SortOrder), s.ParentId IS NOT NULL, s.SortOrder;
END //

-- The screens the user's role has a right on, with the groups above them.
CREATE OR REPLACE PROCEDURE xsp_s_UserScreen_GT(IN `User` INT, IN ChannelId INT)
BEGIN
  SELECT s.Id AS ScreenId, s.Name AS ScreenName, s.ParentId, s.Route, s.SortOrder
  FROM t_s_Screen s LEFT JOIN t_s_Screen g ON g.Id = s.ParentId
  WHERE s.IsActive = 1 AND (IFNULL(ChannelId, 0) = 0 OR s.ChannelId IS NULL OR s.ChannelId = ChannelId)
    AND EXISTS (SELECT 1 FROM t_s_User u JOIN t_s_RoleRight r ON r.RoleId = u.Role JOIN t_s_Screen c ON c.Id = r.ScreenId
                WHERE u.Id = `User` AND (c.Id = s.Id OR c.ParentId = s.Id))
  ORDER BY IFNULL(g.SortOrder, s.SortOrder), s.ParentId IS NOT NULL, s.SortOrder;
END //

-- Nothing (not found) when the user has no right on the screen.
CREATE OR REPLACE PROCEDURE ssp_s_UserAction_GT(IN Screen INT, IN UserId INT)
BEGIN
  IF EXISTS (SELECT 1 FROM t_s_User u JOIN t_s_RoleRight r ON r.RoleId = u.Role WHERE u.Id = UserId AND r.ScreenId = Screen) THEN
    SELECT a.Id AS ActionId, a.Name AS ActionName
    FROM t_s_User u JOIN t_s_RoleRight r ON r.RoleId = u.Role JOIN t_s_Action a ON a.Id = r.ActionId
    WHERE u.Id = UserId AND r.ScreenId = Screen
    ORDER BY a.Id;
  END IF;
END //

-- Page PageNo (from 1) of PageSize rows, every row when PageSize is 0; then TotalRows/TotalPages.
CREATE OR REPLACE PROCEDURE ssp_s_User_GS(IN `User` INT, IN Search VARCHAR(200), IN PageNo INT, IN PageSize INT)
BEGIN
  DECLARE vSize INT DEFAULT IF(IFNULL(PageSize, 0) > 0, PageSize, 2147483647);
  DECLARE vOffset INT DEFAULT IF(IFNULL(PageSize, 0) > 0, (GREATEST(IFNULL(PageNo, 1), 1) - 1) * PageSize, 0);
  SELECT SQL_CALC_FOUND_ROWS u.Id, u.LoginName, u.UserName, u.Email, u.Phone, u.Mobile, u.Role, r.Name AS RoleName,
    u.UserType, u.TimeZone, t.Name AS TimeZoneName, u.IsActive
  FROM t_s_User u LEFT JOIN t_s_Role r ON r.Id = u.Role LEFT JOIN t_m_TimeZone t ON t.Id = u.TimeZone
  WHERE u.IsDeleted = 0 AND (IFNULL(Search, '') = '' OR CONCAT_WS(' ', u.LoginName, u.UserName, u.Email, u.Mobile, r.Name) LIKE CONCAT('%', Search, '%'))
  ORDER BY u.Id
  LIMIT vOffset, vSize;
  SELECT FOUND_ROWS() AS TotalRows, IF(IFNULL(PageSize, 0) > 0, (FOUND_ROWS() + PageSize - 1) DIV PageSize, IF(FOUND_ROWS() > 0, 1, 0)) AS TotalPages;
END //

-- Nothing (not found) for an unknown or deleted user.
CREATE OR REPLACE PROCEDURE ssp_s_User_GT(IN Id INT)
BEGIN
  IF EXISTS (SELECT 1 FROM t_s_User u WHERE u.Id = Id AND u.IsDeleted = 0) THEN
    SELECT u.Id, u.LoginName, u.UserName, u.Email, u.Phone, u.Mobile, u.Role, r.Name AS RoleName, u.UserType,
      u.TimeZone, t.Name AS TimeZoneName, u.VendorId, u.Image, u.Signature, u.IsActive
    FROM t_s_User u LEFT JOIN t_s_Role r ON r.Id = u.Role LEFT JOIN t_m_TimeZone t ON t.Id = u.TimeZone
    WHERE u.Id = Id;
  END IF;
END //

-- Id 0 adds a user (and lists it in the company directory), Id > 0 updates one; an empty
-- Password on update keeps the old one. -1 when the login name or e-mail is taken.
CREATE OR REPLACE PROCEDURE ssp_s_User_AM(
  IN Id INT, IN LoginName VARCHAR(100), IN Password VARCHAR(500), IN Phone VARCHAR(20), IN Mobile VARCHAR(20),
  IN Role INT, IN UserType INT, IN Email VARCHAR(256), IN UserName VARCHAR(200), IN TimeZone INT, IN `User` INT,
  OUT OutId BIGINT, OUT OutMsg VARCHAR(500))
BEGIN
  DECLARE vOld VARCHAR(100);
  SET Id = IFNULL(Id, 0);
  IF Id > 0 AND NOT EXISTS (SELECT 1 FROM t_s_User u WHERE u.Id = Id AND u.IsDeleted = 0) THEN
    SET OutId = 0, OutMsg = 'User not found';
  ELSEIF NOT EXISTS (SELECT 1 FROM t_s_Role r WHERE r.Id = Role AND r.IsDeleted = 0) THEN
    SET OutId = 0, OutMsg = 'Role not found';
  ELSEIF EXISTS (SELECT 1 FROM t_s_User u WHERE u.LoginName = LoginName AND u.Id <> Id) THEN
    SET OutId = -1, OutMsg = 'Login name already exists';
  ELSEIF EXISTS (SELECT 1 FROM t_s_User u WHERE u.Email = Email AND u.IsDeleted = 0 AND u.Id <> Id) THEN
    SET OutId = -1, OutMsg = 'Email already exists';
  ELSEIF Id = 0 THEN
    INSERT INTO t_s_User (LoginName, Password, UserName, Email, Phone, Mobile, Role, UserType, TimeZone, CreatedBy)
    VALUES (LoginName, SHA2(Password, 256), IFNULL(UserName, LoginName), Email, Phone, Mobile, Role, UserType, TimeZone, `User`);
    SET OutId = LAST_INSERT_ID(), OutMsg = 'User saved successfully';
    INSERT IGNORE INTO t_s_CompanyUser (LoginName, DatabaseId) SELECT LoginName, d.iId FROM t_s_Database d WHERE d.sDatabase = DATABASE();
  ELSE
    SELECT u.LoginName INTO vOld FROM t_s_User u WHERE u.Id = Id;
    UPDATE t_s_User u SET u.LoginName = LoginName, u.Password = IF(IFNULL(Password, '') = '', u.Password, SHA2(Password, 256)),
      u.UserName = IFNULL(UserName, u.UserName), u.Email = Email, u.Phone = Phone, u.Mobile = Mobile, u.Role = Role,
      u.UserType = UserType, u.TimeZone = TimeZone, u.ModifiedBy = `User`, u.ModifiedOn = NOW()
    WHERE u.Id = Id;
    UPDATE t_s_CompanyUser c SET c.LoginName = LoginName WHERE c.LoginName = vOld;
    SET OutId = Id, OutMsg = 'User updated successfully';
  END IF;
END //

-- Marks the users deleted and takes them out of the company directory; OutId = how many.
CREATE OR REPLACE PROCEDURE ssp_s_User_DL(IN `User` INT, IN t_y_iId LONGTEXT, OUT OutId BIGINT, OUT OutMsg VARCHAR(500))
BEGIN
  DECLARE vCount INT;
  IF `User` IN (SELECT j.Id FROM JSON_TABLE(IFNULL(t_y_iId, '[]'), '$[*]' COLUMNS(Id INT PATH '$.Id')) j) THEN
    SET OutId = -1, OutMsg = 'You cannot delete your own user';
  ELSE
    UPDATE t_s_User u SET u.IsDeleted = 1, u.IsActive = 0, u.ModifiedBy = `User`, u.ModifiedOn = NOW()
    WHERE u.IsDeleted = 0 AND u.Id IN (SELECT j.Id FROM JSON_TABLE(IFNULL(t_y_iId, '[]'), '$[*]' COLUMNS(Id INT PATH '$.Id')) j);
    SET vCount = ROW_COUNT();
    IF vCount = 0 THEN
      SET OutId = 0, OutMsg = 'User not found';
    ELSE
      DELETE c FROM t_s_CompanyUser c JOIN t_s_User u ON u.LoginName = c.LoginName
      WHERE u.IsDeleted = 1 AND u.Id IN (SELECT j.Id FROM JSON_TABLE(IFNULL(t_y_iId, '[]'), '$[*]' COLUMNS(Id INT PATH '$.Id')) j);
      SET OutId = vCount, OutMsg = CONCAT(vCount, ' user(s) deleted successfully');
    END IF;
  END IF;
END //

CREATE OR REPLACE PROCEDURE ssp_m_TimeZone_DDL(IN `Type` INT, IN `User` INT, IN Search VARCHAR(100))
BEGIN
  SELECT t.Id, t.Name, t.UtcOffset
  FROM t_m_TimeZone t
  WHERE t.Type = `Type` AND (IFNULL(Search, '') = '' OR CONCAT_WS(' ', t.Name, t.UtcOffset) LIKE CONCAT('%', Search, '%'))
  ORDER BY t.Id;
END //

CREATE OR REPLACE PROCEDURE ssp_s_Role_DDL(IN `User` INT, IN Search VARCHAR(100))
BEGIN
  SELECT r.Id, r.Name
  FROM t_s_Role r
  WHERE r.IsDeleted = 0 AND (IFNULL(Search, '') = '' OR r.Name LIKE CONCAT('%', Search, '%'))
  ORDER BY r.Name;
END //

-- Stores the file names of a user's photo and signature; NULL leaves that one as it is.
CREATE OR REPLACE PROCEDURE ssp_s_UserImageSignature_UT(
  IN NewUserId INT, IN Image VARCHAR(260), IN Signature VARCHAR(260), IN `User` INT,
  OUT OutId BIGINT, OUT OutMsg VARCHAR(500))
BEGIN
  UPDATE t_s_User u SET u.Image = IFNULL(Image, u.Image), u.Signature = IFNULL(Signature, u.Signature),
    u.ModifiedBy = `User`, u.ModifiedOn = NOW()
  WHERE u.Id = NewUserId AND u.IsDeleted = 0;
  IF ROW_COUNT() = 0 THEN
    SET OutId = 0, OutMsg = 'User not found';
  ELSE
    SET OutId = NewUserId, OutMsg = 'User files updated successfully';
  END IF;
END //

-- Type is the FieldType name: File_Image or File_Signature.
CREATE OR REPLACE PROCEDURE ssp_s_UserImageSignature_DL(
  IN NewUserId INT, IN `Type` VARCHAR(50), IN `User` INT, OUT OutId BIGINT, OUT OutMsg VARCHAR(500))
BEGIN
  IF IFNULL(`Type`, '') NOT IN ('File_Image', 'File_Signature') THEN
    SET OutId = 0, OutMsg = 'Invalid file type';
  ELSE
    UPDATE t_s_User u SET u.Image = IF(`Type` = 'File_Image', NULL, u.Image), u.Signature = IF(`Type` = 'File_Signature', NULL, u.Signature),
      u.ModifiedBy = `User`, u.ModifiedOn = NOW()
    WHERE u.Id = NewUserId AND u.IsDeleted = 0;
    IF ROW_COUNT() = 0 THEN
      SET OutId = 0, OutMsg = 'User not found';
    ELSE
      SET OutId = NewUserId, OutMsg = IF(`Type` = 'File_Image', 'Image deleted successfully', 'Signature deleted successfully');
    END IF;
  END IF;
END //

CREATE OR REPLACE PROCEDURE ssp_s_Password_UT(
  IN OldPassword VARCHAR(500), IN NewPassword VARCHAR(500), IN `User` INT, OUT OutMsg VARCHAR(500), OUT OutId BIGINT)
BEGIN
  UPDATE t_s_User u SET u.Password = SHA2(NewPassword, 256), u.ModifiedBy = `User`, u.ModifiedOn = NOW()
  WHERE u.Id = `User` AND u.IsDeleted = 0 AND u.Password = SHA2(OldPassword, 256);
  IF ROW_COUNT() = 0 THEN
    SET OutId = 0, OutMsg = 'Old password is incorrect';
  ELSE
    SET OutId = `User`, OutMsg = 'Password updated successfully';
  END IF;
END //

CREATE OR REPLACE PROCEDURE ssp_s_OtherUserPassword_UT(
  IN Password VARCHAR(500), IN `User` INT, IN UserId INT, OUT OutMsg VARCHAR(500), OUT OutId BIGINT)
BEGIN
  UPDATE t_s_User u SET u.Password = SHA2(Password, 256), u.ModifiedBy = `User`, u.ModifiedOn = NOW()
  WHERE u.Id = UserId AND u.IsDeleted = 0;
  IF ROW_COUNT() = 0 THEN
    SET OutId = 0, OutMsg = 'User not found';
  ELSE
    SET OutId = UserId, OutMsg = 'Password updated successfully';
  END IF;
END //

-- Sets the calling user's approval level for a document type; OutId = the mapping's id.
CREATE OR REPLACE PROCEDURE ssp_t_UserDocMap_AM(IN DocType INT, IN `Level` INT, IN `User` INT, OUT OutId BIGINT, OUT OutMsg VARCHAR(500))
BEGIN
  INSERT INTO t_s_UserDocMap (UserId, DocType, Level) VALUES (`User`, DocType, `Level`)
  ON DUPLICATE KEY UPDATE Level = VALUES(Level), ModifiedOn = NOW();
  SELECT m.Id INTO OutId FROM t_s_UserDocMap m WHERE m.UserId = `User` AND m.DocType = DocType;
  SET OutMsg = 'Document mapping saved successfully';
END //

DELIMITER ;

DELIMITER //

-- Roles. A role's rights arrive as JSON rows {ScreenId, ActionId}; each pair must be one that
-- the screen offers.

CREATE OR REPLACE PROCEDURE ssp_s_Role_GS(IN `User` INT, IN Search VARCHAR(200), IN PageNo INT, IN PageSize INT)
BEGIN
  DECLARE vSize INT DEFAULT IF(IFNULL(PageSize, 0) > 0, PageSize, 2147483647);
  DECLARE vOffset INT DEFAULT IF(IFNULL(PageSize, 0) > 0, (GREATEST(IFNULL(PageNo, 1), 1) - 1) * PageSize, 0);
  SELECT SQL_CALC_FOUND_ROWS r.Id, r.Name,
    (SELECT COUNT(*) FROM t_s_User u WHERE u.Role = r.Id AND u.IsDeleted = 0) AS Users, r.CreatedOn
  FROM t_s_Role r
  WHERE r.IsDeleted = 0 AND (IFNULL(Search, '') = '' OR r.Name LIKE CONCAT('%', Search, '%'))
  ORDER BY r.Name
  LIMIT vOffset, vSize;
  SELECT FOUND_ROWS() AS TotalRows, IF(IFNULL(PageSize, 0) > 0, (FOUND_ROWS() + PageSize - 1) DIV PageSize, IF(FOUND_ROWS() > 0, 1, 0)) AS TotalPages;
END //

-- The role, then its rights (both empty for an unknown role).
CREATE OR REPLACE PROCEDURE ssp_s_Role_GT(IN Id INT, IN `User` INT)
BEGIN
  SELECT r.Id, r.Name FROM t_s_Role r WHERE r.Id = Id AND r.IsDeleted = 0;
  SELECT rr.ScreenId, s.Name AS ScreenName, s.ParentId, rr.ActionId, a.Name AS ActionName
  FROM t_s_RoleRight rr JOIN t_s_Role r ON r.Id = rr.RoleId AND r.IsDeleted = 0
  JOIN t_s_Screen s ON s.Id = rr.ScreenId JOIN t_s_Action a ON a.Id = rr.ActionId
  WHERE rr.RoleId = Id
  ORDER BY s.SortOrder, rr.ScreenId, rr.ActionId;
END //

CREATE OR REPLACE PROCEDURE ssp_s_Action_GT(IN `User` INT, IN ScreenId INT)
BEGIN
  SELECT a.Id AS ActionId, a.Name AS ActionName
  FROM t_s_ScreenAction sa JOIN t_s_Action a ON a.Id = sa.ActionId
  WHERE sa.ScreenId = ScreenId
  ORDER BY a.Id;
END //

-- Role 0 adds a role, Role > 0 updates one; the rights sent replace the role's rights.
CREATE OR REPLACE PROCEDURE ssp_s_Role_AM(
  IN Role INT, IN Name VARCHAR(100), IN `User` INT, IN t_type_RoleDetails LONGTEXT, OUT OutId BIGINT, OUT OutMsg VARCHAR(255))
BEGIN
  DECLARE vId INT DEFAULT IFNULL(Role, 0);
  IF vId > 0 AND NOT EXISTS (SELECT 1 FROM t_s_Role r WHERE r.Id = vId AND r.IsDeleted = 0) THEN
    SET OutId = 0, OutMsg = 'Role not found';
  ELSEIF EXISTS (SELECT 1 FROM t_s_Role r WHERE r.Name = TRIM(Name) AND r.Id <> vId) THEN
    SET OutId = -1, OutMsg = 'Role name already exists';
  ELSEIF EXISTS (SELECT 1 FROM JSON_TABLE(IFNULL(t_type_RoleDetails, '[]'), '$[*]' COLUMNS(ScreenId INT PATH '$.ScreenId', ActionId INT PATH '$.ActionId')) d
                 LEFT JOIN t_s_ScreenAction sa ON sa.ScreenId = d.ScreenId AND sa.ActionId = d.ActionId WHERE sa.ScreenId IS NULL) THEN
    SET OutId = 0, OutMsg = 'A screen does not offer one of the actions given';
  ELSE
    IF vId = 0 THEN
      INSERT INTO t_s_Role (Name, CreatedBy) VALUES (TRIM(Name), `User`);
      SET vId = LAST_INSERT_ID(), OutMsg = 'Role saved successfully';
    ELSE
      UPDATE t_s_Role r SET r.Name = TRIM(Name), r.ModifiedBy = `User`, r.ModifiedOn = NOW() WHERE r.Id = vId;
      SET OutMsg = 'Role updated successfully';
    END IF;
    DELETE rr FROM t_s_RoleRight rr WHERE rr.RoleId = vId;
    INSERT IGNORE INTO t_s_RoleRight (RoleId, ScreenId, ActionId)
    SELECT vId, d.ScreenId, d.ActionId
    FROM JSON_TABLE(IFNULL(t_type_RoleDetails, '[]'), '$[*]' COLUMNS(ScreenId INT PATH '$.ScreenId', ActionId INT PATH '$.ActionId')) d;
    SET OutId = vId;
  END IF;
END //

-- -1 while a role is held by a user; OutId = how many roles were removed.
CREATE OR REPLACE PROCEDURE ssp_s_Role_DL(IN `User` INT, IN t_y_iId LONGTEXT, OUT OutId BIGINT, OUT OutMsg VARCHAR(500))
BEGIN
  DECLARE vCount INT;
  IF EXISTS (SELECT 1 FROM t_s_User u WHERE u.IsDeleted = 0
             AND u.Role IN (SELECT j.Id FROM JSON_TABLE(IFNULL(t_y_iId, '[]'), '$[*]' COLUMNS(Id INT PATH '$.Id')) j)) THEN
    SET OutId = -1, OutMsg = 'The role is assigned to users';
  ELSE
    DELETE r FROM t_s_Role r WHERE r.Id IN (SELECT j.Id FROM JSON_TABLE(IFNULL(t_y_iId, '[]'), '$[*]' COLUMNS(Id INT PATH '$.Id')) j);
    SET vCount = ROW_COUNT();
    IF vCount = 0 THEN
      SET OutId = 0, OutMsg = 'Role not found';
    ELSE
      DELETE rr FROM t_s_RoleRight rr WHERE rr.RoleId NOT IN (SELECT r.Id FROM t_s_Role r);
      SET OutId = vCount, OutMsg = CONCAT(vCount, ' role(s) deleted successfully');
    END IF;
  END IF;
END //

DELIMITER ;

DELIMITER //

-- Tags, products, stock, rates and addresses. BE 0 (or none) means every business entity; an
-- entry with BE NULL belongs to every one.

-- The entries of list TagId (products for 50, users for 51), filtered by Type and Language;
-- ParentId is the parent entry (a product's category, a user's role).
CREATE OR REPLACE PROCEDURE ssp_Tags_DDL(
  IN Search VARCHAR(200), IN TagId INT, IN BE INT, IN `Type` INT, IN `Language` INT, IN `User` INT)
BEGIN
  IF TagId = 50 THEN
    SELECT p.Id, p.Code, p.Name, p.Category AS ParentId
    FROM t_m_Product p
    WHERE p.IsActive = 1 AND (IFNULL(BE, 0) = 0 OR p.BE IS NULL OR p.BE = BE) AND (`Type` IS NULL OR p.Type = `Type`)
      AND (IFNULL(Search, '') = '' OR CONCAT_WS(' ', p.Code, p.Name) LIKE CONCAT('%', Search, '%'))
    ORDER BY p.Name;
  ELSEIF TagId = 51 THEN
    SELECT u.Id, u.LoginName AS Code, u.UserName AS Name, u.Role AS ParentId
    FROM t_s_User u
    WHERE u.IsDeleted = 0 AND u.IsActive = 1 AND (`Type` IS NULL OR u.UserType = `Type`)
      AND (IFNULL(Search, '') = '' OR CONCAT_WS(' ', u.LoginName, u.UserName) LIKE CONCAT('%', Search, '%'))
    ORDER BY u.UserName;
  ELSE
    SELECT m.Id, m.Code, m.Name, m.ParentId
    FROM t_m_Master m
    WHERE m.TagId = TagId AND m.IsActive = 1 AND (IFNULL(BE, 0) = 0 OR m.BE IS NULL OR m.BE = BE)
      AND (`Type` IS NULL OR m.Type = `Type`) AND (IFNULL(`Language`, 0) = 0 OR m.LanguageId IS NULL OR m.LanguageId = `Language`)
      AND (IFNULL(Search, '') = '' OR CONCAT_WS(' ', m.Code, m.Name) LIKE CONCAT('%', Search, '%'))
    ORDER BY m.Name;
  END IF;
END //

-- The product's base unit (factor 1) and its other units.
CREATE OR REPLACE PROCEDURE ssp_m_Productunit_ddl(IN Search VARCHAR(100), IN Product INT, IN BE INT, IN `User` INT)
BEGIN
  SELECT x.UnitId AS Id, un.Code, un.Name, x.Factor, x.IsDefault
  FROM (SELECT p.BaseUnit AS UnitId, 1 AS Factor,
          NOT EXISTS (SELECT 1 FROM t_m_ProductUnit d WHERE d.ProductId = p.Id AND d.IsDefault = 1) AS IsDefault
        FROM t_m_Product p WHERE p.Id = Product AND p.BaseUnit IS NOT NULL
        UNION ALL
        SELECT pu.UnitId, pu.Factor, pu.IsDefault
        FROM t_m_ProductUnit pu JOIN t_m_Product p ON p.Id = pu.ProductId
        WHERE pu.ProductId = Product AND NOT pu.UnitId <=> p.BaseUnit) x
  JOIN t_m_Master un ON un.Id = x.UnitId
  WHERE IFNULL(Search, '') = '' OR CONCAT_WS(' ', un.Code, un.Name) LIKE CONCAT('%', Search, '%')
  ORDER BY x.Factor, un.Name;
END //

-- Quantity in the base unit; Product or Warehouse 0 means every one.
CREATE OR REPLACE PROCEDURE ssp_GetStock(IN Product INT, IN Warehouse INT, IN BE INT, IN `User` INT)
BEGIN
  SELECT s.ProductId AS Product, p.Code AS ProductCode, p.Name AS ProductName, s.Warehouse, w.Name AS WarehouseName,
    s.BE, s.Qty, p.BaseUnit AS Unit, p.BaseUnitName AS UnitName
  FROM t_m_Stock s JOIN v_m_Product p ON p.Id = s.ProductId LEFT JOIN t_m_Master w ON w.Id = s.Warehouse
  WHERE (IFNULL(Product, 0) = 0 OR s.ProductId = Product) AND (IFNULL(Warehouse, 0) = 0 OR s.Warehouse = Warehouse)
    AND (IFNULL(BE, 0) = 0 OR s.BE = BE)
  ORDER BY p.Name, w.Name;
END //

-- Entry Id of list TagId (every entry when Id is 0); products (50) with all their names.
CREATE OR REPLACE PROCEDURE ssp_AllMasterDetails(IN TagId INT, IN BE INT, IN `User` INT, IN Id INT)
BEGIN
  IF TagId = 50 THEN
    SELECT p.* FROM v_m_Product p
    WHERE (IFNULL(Id, 0) = 0 OR p.Id = Id) AND (IFNULL(BE, 0) = 0 OR p.BE IS NULL OR p.BE = BE)
    ORDER BY p.Name;
  ELSE
    SELECT m.Id, m.TagId, t.Name AS Tag, m.Code, m.Name, m.ParentId, pm.Name AS ParentName, m.Type, m.BE, m.LanguageId, m.IsActive
    FROM t_m_Master m JOIN t_m_Tag t ON t.TagId = m.TagId LEFT JOIN t_m_Master pm ON pm.Id = m.ParentId
    WHERE m.TagId = TagId AND (IFNULL(Id, 0) = 0 OR m.Id = Id) AND (IFNULL(BE, 0) = 0 OR m.BE IS NULL OR m.BE = BE)
    ORDER BY m.Name;
  END IF;
END //

-- The rate in force today for the product and unit: one for the currency, account and business
-- entity asked for before one for any of them.
CREATE OR REPLACE PROCEDURE ssp_ProductRate(
  IN ProductId INT, IN UnitId INT, IN BE INT, IN `User` INT, IN Account INT, IN Currency INT)
BEGIN
  SELECT r.Id, r.ProductId, p.Name AS ProductName, r.UnitId, un.Name AS UnitName, r.Currency, r.Account, r.BE, r.Rate, r.EffectiveFrom
  FROM t_m_ProductRate r JOIN t_m_Product p ON p.Id = r.ProductId LEFT JOIN t_m_Master un ON un.Id = r.UnitId
  WHERE r.ProductId = ProductId AND (IFNULL(UnitId, 0) = 0 OR r.UnitId = UnitId) AND r.EffectiveFrom <= CURDATE()
    AND (IFNULL(Currency, 0) = 0 OR r.Currency IS NULL OR r.Currency = Currency)
    AND (IFNULL(Account, 0) = 0 OR r.Account IS NULL OR r.Account = Account)
    AND (IFNULL(BE, 0) = 0 OR r.BE IS NULL OR r.BE = BE)
  ORDER BY r.Currency <=> Currency DESC, r.Currency IS NOT NULL, r.Account <=> Account DESC, r.Account IS NOT NULL,
    r.BE <=> BE DESC, r.BE IS NOT NULL, r.EffectiveFrom DESC, r.Id DESC
  LIMIT 1;
END //

-- Every active product of the category (0: all), with its stock; the API pages and searches it.
CREATE OR REPLACE PROCEDURE Ssp_Product(
  IN `User` INT, IN BE INT, IN Category INT, IN SubCategory INT, IN ItemBrand INT, IN `Type` INT)
BEGIN
  SELECT p.*, (SELECT IFNULL(SUM(s.Qty), 0) FROM t_m_Stock s WHERE s.ProductId = p.Id AND (IFNULL(BE, 0) = 0 OR s.BE = BE)) AS Stock
  FROM v_m_Product p
  WHERE p.IsActive = 1 AND (IFNULL(BE, 0) = 0 OR p.BE IS NULL OR p.BE = BE) AND (IFNULL(Category, 0) = 0 OR p.Category = Category)
    AND (IFNULL(SubCategory, 0) = 0 OR p.SubCategory = SubCategory) AND (IFNULL(ItemBrand, 0) = 0 OR p.ItemBrand = ItemBrand)
    AND (IFNULL(`Type`, 0) = 0 OR p.Type = `Type`)
  ORDER BY p.Name;
END //

CREATE OR REPLACE PROCEDURE Ssp_Subcategory(IN Category INT, IN BE INT, IN `User` INT)
BEGIN
  SELECT m.Id, m.Code, m.Name
  FROM t_m_Master m
  WHERE m.TagId = 4 AND m.ParentId = Category AND m.IsActive = 1 AND (IFNULL(BE, 0) = 0 OR m.BE IS NULL OR m.BE = BE)
  ORDER BY m.Name;
END //

-- Id 0 adds an address of the customer, Id > 0 updates it; -1 when the customer already has
-- the same address.
CREATE OR REPLACE PROCEDURE ssp_m_Address(
  IN Id INT, IN Customer INT, IN ContactName VARCHAR(200), IN CompanyName VARCHAR(200), IN AddressLine1 VARCHAR(300),
  IN AddressLine2 VARCHAR(300), IN Landmark VARCHAR(200), IN Country INT, IN State INT, IN City INT,
  IN PinCode VARCHAR(20), IN Phone VARCHAR(20), IN Email VARCHAR(256), IN BE INT, IN `User` INT,
  OUT OutId BIGINT, OUT OutMsg VARCHAR(500))
BEGIN
  SET Id = IFNULL(Id, 0);
  IF Id > 0 AND NOT EXISTS (SELECT 1 FROM t_m_Address a WHERE a.Id = Id AND a.Customer = Customer) THEN
    SET OutId = 0, OutMsg = 'Address not found';
  ELSEIF EXISTS (SELECT 1 FROM t_m_Address a WHERE a.Customer = Customer AND a.Id <> Id AND a.AddressLine1 = AddressLine1
                 AND a.AddressLine2 <=> AddressLine2 AND a.City = City AND a.PinCode = PinCode) THEN
    SET OutId = -1, OutMsg = 'This address already exists for the customer';
  ELSEIF Id = 0 THEN
    INSERT INTO t_m_Address (Customer, ContactName, CompanyName, AddressLine1, AddressLine2, Landmark, Country, State, City,
      PinCode, Phone, Email, BE, CreatedBy)
    VALUES (Customer, ContactName, CompanyName, AddressLine1, AddressLine2, Landmark, Country, State, City,
      PinCode, Phone, Email, BE, `User`);
    SET OutId = LAST_INSERT_ID(), OutMsg = 'Address saved successfully';
  ELSE
    UPDATE t_m_Address a SET a.ContactName = ContactName, a.CompanyName = CompanyName, a.AddressLine1 = AddressLine1,
      a.AddressLine2 = AddressLine2, a.Landmark = Landmark, a.Country = Country, a.State = State, a.City = City,
      a.PinCode = PinCode, a.Phone = Phone, a.Email = Email, a.BE = BE, a.ModifiedBy = `User`, a.ModifiedOn = NOW()
    WHERE a.Id = Id;
    SET OutId = Id, OutMsg = 'Address updated successfully';
  END IF;
END //

-- Nothing (not found) when the customer has no address Id.
CREATE OR REPLACE PROCEDURE ssp_m_GetAddress(IN Customer INT, IN BE INT, IN `User` INT, IN Id INT)
BEGIN
  IF EXISTS (SELECT 1 FROM t_m_Address a WHERE a.Id = Id AND a.Customer = Customer) THEN
    SELECT a.Id, a.Customer, cu.Name AS CustomerName, a.ContactName, a.CompanyName, a.AddressLine1, a.AddressLine2, a.Landmark,
      a.Country, co.Name AS CountryName, a.State, st.Name AS StateName, a.City, ci.Name AS CityName,
      a.PinCode, a.Phone, a.Email, a.BE
    FROM t_m_Address a LEFT JOIN t_m_Master cu ON cu.Id = a.Customer LEFT JOIN t_m_Master co ON co.Id = a.Country
    LEFT JOIN t_m_Master st ON st.Id = a.State LEFT JOIN t_m_Master ci ON ci.Id = a.City
    WHERE a.Id = Id;
  END IF;
END //

DELIMITER ;
