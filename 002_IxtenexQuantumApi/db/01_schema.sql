-- Company directory (read by the library's IDefaultDbService) and the users who log in.
-- The directory lives in the default database; its one company points back at this same database.

CREATE TABLE IF NOT EXISTS t_s_Database (
  iId INT NOT NULL PRIMARY KEY,                 -- EntityId of the company
  sCompany VARCHAR(200) NOT NULL,
  sDatabase VARCHAR(64) NOT NULL                -- the company's database on the default server
);

CREATE TABLE IF NOT EXISTS t_s_CompanyUser (
  LoginName VARCHAR(100) NOT NULL,
  DatabaseId INT NOT NULL,
  PRIMARY KEY (LoginName, DatabaseId)
);

CREATE TABLE IF NOT EXISTS t_s_Role (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  Name VARCHAR(100) NOT NULL UNIQUE,
  CreatedBy INT NULL,
  CreatedOn DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  ModifiedBy INT NULL,
  ModifiedOn DATETIME NULL,
  IsDeleted TINYINT(1) NOT NULL DEFAULT 0
);

-- Password holds SHA2(password, 256) as lowercase hex (PasswordHelper.Encrypt(password, true)).
CREATE TABLE IF NOT EXISTS t_s_User (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  LoginName VARCHAR(100) NOT NULL UNIQUE,
  Password VARCHAR(500) NOT NULL,
  UserName VARCHAR(200) NULL,
  Email VARCHAR(256) NULL,
  Phone VARCHAR(20) NULL,
  Mobile VARCHAR(20) NULL,
  Role INT NULL,
  UserType INT NULL,
  VendorId INT NULL,
  TimeZone INT NULL,
  Image VARCHAR(260) NULL,
  Signature VARCHAR(260) NULL,
  IsActive TINYINT(1) NOT NULL DEFAULT 1,
  CreatedBy INT NULL,
  CreatedOn DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  ModifiedBy INT NULL,
  ModifiedOn DATETIME NULL,
  IsDeleted TINYINT(1) NOT NULL DEFAULT 0
);

-- Devices of a user, one row per user and device; xsp_s_Logout_DL records each logout.
CREATE TABLE IF NOT EXISTS t_s_UserDevice (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  UserId INT NOT NULL,
  DeviceToken VARCHAR(500) NOT NULL,
  ChannelId INT NULL,
  CreatedOn DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  LogoutOn DATETIME NULL
);

INSERT IGNORE INTO t_s_Database (iId, sCompany, sDatabase) VALUES (1, 'Ixtenex Quantum', 'IxtenexQuantum');
INSERT IGNORE INTO t_s_Role (Id, Name) VALUES (1, 'Administrator');
INSERT IGNORE INTO t_s_User (Id, LoginName, Password, UserName, Role, UserType, IsActive)
  VALUES (1, 'admin', SHA2('Admin@123', 256), 'Administrator', 1, 1, 1);
INSERT IGNORE INTO t_s_CompanyUser (LoginName, DatabaseId) VALUES ('admin', 1);
