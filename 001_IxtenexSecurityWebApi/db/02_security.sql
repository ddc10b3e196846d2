-- Users, roles, profiles and rights of service 001 (MariaDB stands in for SQL Server).
CREATE TABLE IF NOT EXISTS t_sec_Menu (
    iId INT PRIMARY KEY,
    sName VARCHAR(100) NOT NULL,
    iParentId INT NOT NULL DEFAULT 0,
    iOrder INT NOT NULL DEFAULT 0
);

CREATE TABLE IF NOT EXISTS t_sec_Action (
    iId INT PRIMARY KEY,
    sName VARCHAR(50) NOT NULL
);

-- The actions each screen offers.
CREATE TABLE IF NOT EXISTS t_sec_MenuAction (
    iMenu INT NOT NULL,
    iAction INT NOT NULL,
    PRIMARY KEY (iMenu, iAction)
);

-- Masters a role's entries can be restricted to; iId is the Masters enum value. sTable/sIdColumn/sNameColumn
-- name where the master's items (tags) live, NULL where this service keeps none.
CREATE TABLE IF NOT EXISTS t_sec_Masters (
    iId INT PRIMARY KEY,
    sName VARCHAR(100) NOT NULL,
    sTable VARCHAR(100),
    sIdColumn VARCHAR(100),
    sNameColumn VARCHAR(100)
);

CREATE TABLE IF NOT EXISTS t_sec_Profile (
    iId INT AUTO_INCREMENT PRIMARY KEY,
    sName VARCHAR(100) NOT NULL UNIQUE,
    iCreatedBy INT,
    dCreatedDate DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
    iModifiedBy INT,
    dModifiedDate DATETIME
);

CREATE TABLE IF NOT EXISTS t_sec_ProfileMenuAction (
    iProfile INT NOT NULL,
    iMenu INT NOT NULL,
    iAction INT NOT NULL,
    PRIMARY KEY (iProfile, iMenu, iAction)
);

CREATE TABLE IF NOT EXISTS t_s_Roles (
    iId INT AUTO_INCREMENT PRIMARY KEY,
    sName VARCHAR(100) NOT NULL UNIQUE,
    iCreatedBy INT,
    dCreatedDate DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
    iModifiedBy INT,
    dModifiedDate DATETIME
);

CREATE TABLE IF NOT EXISTS t_s_RoleProfiles (
    iRole INT NOT NULL,
    iProfile INT NOT NULL,
    PRIMARY KEY (iRole, iProfile)
);

-- Actions a role gets beyond its profiles (bExclude 0) or loses from them (bExclude 1).
CREATE TABLE IF NOT EXISTS t_sec_RoleMenuAction (
    iRole INT NOT NULL,
    iMenu INT NOT NULL,
    iAction INT NOT NULL,
    bExclude TINYINT(1) NOT NULL,
    PRIMARY KEY (iRole, iMenu, iAction)
);

-- Entry restriction: the master items (tags) a role may use.
CREATE TABLE IF NOT EXISTS t_m_RolesMasters (
    iRole INT NOT NULL,
    iMasterTypeId INT NOT NULL,
    iTagId INT NOT NULL,
    bMaster TINYINT(1) NOT NULL DEFAULT 0,
    bTransaction TINYINT(1) NOT NULL DEFAULT 0,
    bReport TINYINT(1) NOT NULL DEFAULT 0,
    bView TINYINT(1) NOT NULL DEFAULT 0,
    PRIMARY KEY (iRole, iMasterTypeId, iTagId)
);

CREATE TABLE IF NOT EXISTS t_s_RoleTransRights (
    iRole INT PRIMARY KEY,
    iCannotAddAfter INT,
    iCannotEditAfter INT,
    iCannotEditAfterDaysOfMon INT,
    bCannotAddFutureTrans TINYINT(1),
    iBudgetLimitWarn INT,
    iCrLimitWarn INT,
    iNegativeStkChk INT,
    iNegativeCashChk INT,
    bAllowBillWiseAcc TINYINT(1),
    iCannotAddPrevEntries INT,
    bNoCustomize TINYINT(1),
    iCantPrintAfterValue INT,
    iCantPrintAfterOption INT,
    iCantRePrintAfterValue INT,
    iCantRePrintAfterOption INT
);

INSERT IGNORE INTO t_sec_Menu (iId, sName, iParentId, iOrder) VALUES
    (1, 'Security', 0, 1), (2, 'Users', 1, 1), (3, 'Roles', 1, 2), (4, 'Profiles', 1, 3),
    (5, 'Masters', 0, 2), (6, 'City', 5, 1), (7, 'Country', 5, 2), (8, 'Department', 5, 3), (9, 'Employee', 5, 4),
    (10, 'Procurement', 0, 3), (11, 'Vendor', 10, 1), (12, 'Purchase Request', 10, 2), (13, 'RFQ', 10, 3),
    (14, 'Quotation', 10, 4), (15, 'Purchase Order', 10, 5), (16, 'Invoice', 10, 6);

INSERT IGNORE INTO t_sec_Action (iId, sName) VALUES (1, 'View'), (2, 'Add'), (3, 'Edit'), (4, 'Delete'), (5, 'Print');

INSERT IGNORE INTO t_sec_MenuAction (iMenu, iAction)
SELECT m.iId, a.iId FROM t_sec_Menu m JOIN t_sec_Action a ON a.iId <= 4 OR m.iParentId = 10 WHERE m.iParentId <> 0;

INSERT IGNORE INTO t_sec_Masters (iId, sName, sTable, sIdColumn, sNameColumn) VALUES
    (0, 'Customer', 'Customers', 'iCustomerId', 'sCustomerName'), (1, 'Warehouse', NULL, NULL, NULL),
    (2, 'SalesMan', NULL, NULL, NULL), (3, 'Outlet', NULL, NULL, NULL), (4, 'Location', NULL, NULL, NULL),
    (5, 'Product', NULL, NULL, NULL), (6, 'Bank', NULL, NULL, NULL), (7, 'Company', NULL, NULL, NULL),
    (8, 'Unit', NULL, NULL, NULL), (9, 'PriceList', NULL, NULL, NULL), (10, 'City', 't_m_City', 'iId', 'sName'),
    (11, 'Country', 't_m_Country', 'iId', 'sName'), (12, 'Department', 't_m_Department', 'iId', 'sName');

-- The administrator's role (t_s_Users.iRole 1) and its profile with every action.
INSERT IGNORE INTO t_sec_Profile (iId, sName, iCreatedBy) VALUES (1, 'Administrator', 1);
INSERT IGNORE INTO t_sec_ProfileMenuAction (iProfile, iMenu, iAction) SELECT 1, iMenu, iAction FROM t_sec_MenuAction;
INSERT IGNORE INTO t_s_Roles (iId, sName, iCreatedBy) VALUES (1, 'Administrator', 1);
INSERT IGNORE INTO t_s_RoleProfiles (iRole, iProfile) VALUES (1, 1);
INSERT IGNORE INTO t_s_RoleTransRights (iRole, iCannotAddAfter, iCannotEditAfter, iCannotEditAfterDaysOfMon, bCannotAddFutureTrans,
    iBudgetLimitWarn, iCrLimitWarn, iNegativeStkChk, iNegativeCashChk, bAllowBillWiseAcc, iCannotAddPrevEntries, bNoCustomize,
    iCantPrintAfterValue, iCantPrintAfterOption, iCantRePrintAfterValue, iCantRePrintAfterOption)
VALUES (1, 0, 0, 0, 0, 0, 0, 0, 0, 1, 0, 0, 0, 0, 0, 0);

DELIMITER //

-- Users (UsersScripts, UserScripts)
CREATE OR REPLACE PROCEDURE xsp_sec_GetUserSummary()
BEGIN
    SELECT u.iId, u.sLoginName, u.sUserName, u.sEmail, u.sPhoneNo, u.bWeb, u.bMob, u.iRole, r.sName AS sRoleName
    FROM t_s_Users u LEFT JOIN t_s_Roles r ON r.iId = u.iRole ORDER BY u.iId;
END//

CREATE OR REPLACE PROCEDURE xsp_sec_u_getRole()
BEGIN
    SELECT r.iId, r.sName FROM t_s_Roles r ORDER BY r.sName;
END//

CREATE OR REPLACE PROCEDURE xsp_sec_u_getUserDetails(IN iId INT)
BEGIN
    SELECT u.iId, u.sLoginName, u.sUserName, u.sPassword, u.sPhoneNo, u.sEmail, u.bWeb, u.bMob, u.iRole, r.sName AS sRoleName
    FROM t_s_Users u LEFT JOIN t_s_Roles r ON r.iId = u.iRole WHERE u.iId = iId;
END//

-- iId: one id or a comma list. 1 = deleted; -1 = the acting user was in the list and was kept; 0 = nothing deleted.
CREATE OR REPLACE PROCEDURE xsp_sec_Delete_User(IN iId VARCHAR(4000), IN iUser INT)
BEGIN
    DECLARE vIds VARCHAR(4000) DEFAULT REPLACE(IFNULL(iId, ''), ' ', '');
    DECLARE vDeleted INT;
    DELETE u FROM t_s_Users u WHERE FIND_IN_SET(u.iId, vIds) > 0 AND NOT u.iId <=> iUser;
    SET vDeleted = ROW_COUNT();
    SELECT CASE WHEN FIND_IN_SET(iUser, vIds) > 0 THEN -1 WHEN vDeleted > 0 THEN 1 ELSE 0 END AS iResult;
END//

-- iId 0 inserts, else updates. Conflicts answer only iId -1 (login/user name), -2 (email) or -3 (phone) and change
-- nothing (0 rows affected); otherwise the user's id follows the insert or update.
CREATE OR REPLACE PROCEDURE xsp_s_InsUser(IN iId INT, IN sLoginName VARCHAR(100), IN sUserName VARCHAR(100), IN sPassword VARCHAR(200),
    IN sPhoneNo VARCHAR(20), IN sEmail VARCHAR(200), IN bWeb TINYINT, IN bMob TINYINT, IN iRole INT, IN iuserId INT)
main: BEGIN
    DECLARE vId INT DEFAULT IFNULL(iId, 0);
    IF EXISTS (SELECT 1 FROM t_s_Users u WHERE (u.sLoginName = sLoginName OR u.sUserName = sUserName) AND u.iId <> vId) THEN
        SELECT -1 AS iId; LEAVE main;
    END IF;
    IF EXISTS (SELECT 1 FROM t_s_Users u WHERE u.sEmail = sEmail AND u.iId <> vId) THEN
        SELECT -2 AS iId; LEAVE main;
    END IF;
    IF EXISTS (SELECT 1 FROM t_s_Users u WHERE u.sPhoneNo = sPhoneNo AND u.iId <> vId) THEN
        SELECT -3 AS iId; LEAVE main;
    END IF;
    IF vId = 0 THEN
        INSERT INTO t_s_Users (sLoginName, sUserName, sPassword, sPhoneNo, sEmail, bWeb, bMob, iRole, iCreatedBy)
        VALUES (sLoginName, sUserName, sPassword, sPhoneNo, sEmail, IFNULL(bWeb, 1), IFNULL(bMob, 0), iRole, iuserId);
        SET vId = LAST_INSERT_ID();
    ELSE
        UPDATE t_s_Users u SET u.sLoginName = sLoginName, u.sUserName = sUserName, u.sPassword = sPassword, u.sPhoneNo = sPhoneNo,
            u.sEmail = sEmail, u.bWeb = IFNULL(bWeb, u.bWeb), u.bMob = IFNULL(bMob, u.bMob), u.iRole = iRole,
            u.iModifiedBy = iuserId, u.dModifiedDate = NOW()
        WHERE u.iId = vId;
    END IF;
    SELECT vId AS iId;
END//

-- Roles (RoleScripts)
CREATE OR REPLACE PROCEDURE xsp_Sec_GetRoleSummary()
BEGIN
    SELECT r.iId, r.sName AS sRoleName, GROUP_CONCAT(p.sName ORDER BY p.sName SEPARATOR ', ') AS sProfiles,
        (SELECT COUNT(*) FROM t_s_Users u WHERE u.iRole = r.iId) AS iUsers
    FROM t_s_Roles r LEFT JOIN t_s_RoleProfiles rp ON rp.iRole = r.iId LEFT JOIN t_sec_Profile p ON p.iId = rp.iProfile
    GROUP BY r.iId, r.sName ORDER BY r.sName;
END//

-- Every profile, marked where the role has it.
CREATE OR REPLACE PROCEDURE xsp_Sec_GetProfiles(IN iRoleId INT)
BEGIN
    SELECT p.iId, p.sName AS sProfileName,
        EXISTS (SELECT 1 FROM t_s_RoleProfiles rp WHERE rp.iRole = iRoleId AND rp.iProfile = p.iId) AS bSelected
    FROM t_sec_Profile p ORDER BY p.sName;
END//

CREATE OR REPLACE PROCEDURE xsp_secRoleProfiles(IN iRoleId INT)
BEGIN
    SELECT p.iId, p.sName AS sProfileName
    FROM t_s_RoleProfiles rp JOIN t_sec_Profile p ON p.iId = rp.iProfile WHERE rp.iRole = iRoleId ORDER BY p.sName;
END//

-- The role with its profile ids (as UpsertRole takes them), one row per added or excluded menu action.
CREATE OR REPLACE PROCEDURE xsp_sec_GetRoleDetails(IN iRole INT)
BEGIN
    SELECT r.iId, r.sName AS sRoleName,
        (SELECT GROUP_CONCAT(rp.iProfile ORDER BY rp.iProfile) FROM t_s_RoleProfiles rp WHERE rp.iRole = r.iId) AS sProfiles,
        rma.iMenu, rma.iAction, rma.bExclude
    FROM t_s_Roles r LEFT JOIN t_sec_RoleMenuAction rma ON rma.iRole = r.iId
    WHERE r.iId = iRole ORDER BY rma.bExclude, rma.iMenu, rma.iAction;
END//

-- The actions of a screen; bProfile marks those that one of the profiles (an id or a comma list) grants.
CREATE OR REPLACE PROCEDURE xsp_Sec_Role_getActions(IN iMenu INT, IN iProfile VARCHAR(4000))
BEGIN
    SELECT ma.iMenu, ma.iAction, a.sName AS sAction,
        EXISTS (SELECT 1 FROM t_sec_ProfileMenuAction pma WHERE pma.iMenu = ma.iMenu AND pma.iAction = ma.iAction
            AND FIND_IN_SET(pma.iProfile, REPLACE(IFNULL(iProfile, ''), ' ', '')) > 0) AS bProfile
    FROM t_sec_MenuAction ma JOIN t_sec_Action a ON a.iId = ma.iAction WHERE ma.iMenu = iMenu ORDER BY ma.iAction;
END//

CREATE OR REPLACE PROCEDURE xsp_sec_GetMasters()
BEGIN
    SELECT m.iId, m.sName FROM t_sec_Masters m ORDER BY m.iId;
END//

-- The items (tags) of a master whose name contains Condition; iType > 0 picks the item with that id.
CREATE OR REPLACE PROCEDURE xsp_sec_GetMasterData(IN iMaster INT, IN `Condition` VARCHAR(200), IN iType INT)
BEGIN
    DECLARE vTable, vKey, vName VARCHAR(100);
    SELECT m.sTable, m.sIdColumn, m.sNameColumn INTO vTable, vKey, vName FROM t_sec_Masters m WHERE m.iId = iMaster AND m.sTable IS NOT NULL;
    IF vTable IS NOT NULL THEN
        SET @xsp_sec_GetMasterData = CONCAT('SELECT ', iMaster, ' AS iMasterTypeId, `', vKey, '` AS iTagId, `', vName, '` AS sName FROM `', vTable,
            '` WHERE (? = 0 OR `', vKey, '` = ?) AND `', vName, '` LIKE CONCAT(''%'', ?, ''%'') ORDER BY 3');
        PREPARE stmt FROM @xsp_sec_GetMasterData;
        EXECUTE stmt USING IFNULL(iType, 0), IFNULL(iType, 0), IFNULL(`Condition`, '');
        DEALLOCATE PREPARE stmt;
    END IF;
END//

CREATE OR REPLACE PROCEDURE xsp_sec_get_r_EntryRestriction(IN iRoleId INT)
BEGIN
    SELECT rm.iMasterTypeId, m.sName AS sMaster, rm.iTagId, rm.bMaster, rm.bTransaction, rm.bReport, rm.bView
    FROM t_m_RolesMasters rm LEFT JOIN t_sec_Masters m ON m.iId = rm.iMasterTypeId
    WHERE rm.iRole = iRoleId ORDER BY rm.iMasterTypeId, rm.iTagId;
END//

CREATE OR REPLACE PROCEDURE xsp_sec_get_r_TransactionRights(IN iRoleId INT)
BEGIN
    SELECT t.* FROM t_s_RoleTransRights t WHERE t.iRole = iRoleId;
END//

-- iRole: one id or a comma list. -1 (nothing deleted) while a user has one of the roles, else the roles deleted.
CREATE OR REPLACE PROCEDURE xsp_sec_Delete_Role(IN iRole VARCHAR(4000), IN iUser INT)
main: BEGIN
    DECLARE vIds VARCHAR(4000) DEFAULT REPLACE(IFNULL(iRole, ''), ' ', '');
    DECLARE vDeleted INT;
    IF EXISTS (SELECT 1 FROM t_s_Users u WHERE FIND_IN_SET(u.iRole, vIds) > 0) THEN
        SELECT -1 AS iResult; LEAVE main;
    END IF;
    DELETE x FROM t_s_RoleProfiles x WHERE FIND_IN_SET(x.iRole, vIds) > 0;
    DELETE x FROM t_sec_RoleMenuAction x WHERE FIND_IN_SET(x.iRole, vIds) > 0;
    DELETE x FROM t_m_RolesMasters x WHERE FIND_IN_SET(x.iRole, vIds) > 0;
    DELETE x FROM t_s_RoleTransRights x WHERE FIND_IN_SET(x.iRole, vIds) > 0;
    DELETE r FROM t_s_Roles r WHERE FIND_IN_SET(r.iId, vIds) > 0;
    SET vDeleted = ROW_COUNT();
    SELECT vDeleted AS iResult;
END//

-- iRoleId 0 inserts, else updates; -2 when another role has the name. The table-valued parameters arrive as JSON
-- (NULL when the caller sends none) and replace what the role had; iProfiles is a comma list of profile ids.
CREATE OR REPLACE PROCEDURE xsp_sec_CreateRole_ixtenex(IN iRoleId INT, IN sRoleName VARCHAR(100), IN iuser INT, IN iProfiles VARCHAR(4000),
    IN t_m_RolesMastersType LONGTEXT, IN t_s_RoleTransRights_Type LONGTEXT, IN t_sec_type_Menu_Action_Add LONGTEXT, IN t_sec_type_Menu_Action_Exc LONGTEXT)
main: BEGIN
    DECLARE vId INT DEFAULT IFNULL(iRoleId, 0);
    IF EXISTS (SELECT 1 FROM t_s_Roles r WHERE r.sName = sRoleName AND r.iId <> vId) THEN
        SELECT -2 AS iId; LEAVE main;
    END IF;
    IF vId = 0 THEN
        INSERT INTO t_s_Roles (sName, iCreatedBy) VALUES (sRoleName, iuser);
        SET vId = LAST_INSERT_ID();
    ELSEIF NOT EXISTS (SELECT 1 FROM t_s_Roles r WHERE r.iId = vId) THEN
        SELECT 0 AS iId; LEAVE main;
    ELSE
        UPDATE t_s_Roles r SET r.sName = sRoleName, r.iModifiedBy = iuser, r.dModifiedDate = NOW() WHERE r.iId = vId;
    END IF;
    DELETE x FROM t_s_RoleProfiles x WHERE x.iRole = vId;
    INSERT INTO t_s_RoleProfiles (iRole, iProfile)
    SELECT vId, p.iId FROM t_sec_Profile p WHERE FIND_IN_SET(p.iId, REPLACE(IFNULL(iProfiles, ''), ' ', '')) > 0;
    DELETE x FROM t_m_RolesMasters x WHERE x.iRole = vId;
    INSERT IGNORE INTO t_m_RolesMasters (iRole, iMasterTypeId, iTagId, bMaster, bTransaction, bReport, bView)
    SELECT vId, j.iMasterTypeId, j.iTagId, IFNULL(j.bMaster, 0), IFNULL(j.bTransaction, 0), IFNULL(j.bReport, 0), IFNULL(j.bView, 0)
    FROM JSON_TABLE(t_m_RolesMastersType, '$[*]' COLUMNS (iMasterTypeId INT PATH '$.iMasterTypeId', iTagId INT PATH '$.iTagId',
        bMaster TINYINT PATH '$.bMaster', bTransaction TINYINT PATH '$.bTransaction', bReport TINYINT PATH '$.bReport', bView TINYINT PATH '$.bView')) j;
    DELETE x FROM t_s_RoleTransRights x WHERE x.iRole = vId;
    INSERT INTO t_s_RoleTransRights (iRole, iCannotAddAfter, iCannotEditAfter, iCannotEditAfterDaysOfMon, bCannotAddFutureTrans,
        iBudgetLimitWarn, iCrLimitWarn, iNegativeStkChk, iNegativeCashChk, bAllowBillWiseAcc, iCannotAddPrevEntries, bNoCustomize,
        iCantPrintAfterValue, iCantPrintAfterOption, iCantRePrintAfterValue, iCantRePrintAfterOption)
    SELECT vId, j.* FROM JSON_TABLE(t_s_RoleTransRights_Type, '$[0]' COLUMNS (iCannotAddAfter INT PATH '$.iCannotAddAfter',
        iCannotEditAfter INT PATH '$.iCannotEditAfter', iCannotEditAfterDaysOfMon INT PATH '$.iCannotEditAfterDaysOfMon',
        bCannotAddFutureTrans TINYINT PATH '$.bCannotAddFutureTrans', iBudgetLimitWarn INT PATH '$.iBudgetLimitWarn',
        iCrLimitWarn INT PATH '$.iCrLimitWarn', iNegativeStkChk INT PATH '$.iNegativeStkChk', iNegativeCashChk INT PATH '$.iNegativeCashChk',
        bAllowBillWiseAcc TINYINT PATH '$.bAllowBillWiseAcc', iCannotAddPrevEntries INT PATH '$.iCannotAddPrevEntries',
        bNoCustomize TINYINT PATH '$.bNoCustomize', iCantPrintAfterValue INT PATH '$.iCantPrintAfterValue',
        iCantPrintAfterOption INT PATH '$.iCantPrintAfterOption', iCantRePrintAfterValue INT PATH '$.iCantRePrintAfterValue',
        iCantRePrintAfterOption INT PATH '$.iCantRePrintAfterOption')) j;
    DELETE x FROM t_sec_RoleMenuAction x WHERE x.iRole = vId;
    INSERT IGNORE INTO t_sec_RoleMenuAction (iRole, iMenu, iAction, bExclude)
    SELECT vId, j.iMenu, j.iAction, 0 FROM JSON_TABLE(t_sec_type_Menu_Action_Add, '$[*]' COLUMNS (iMenu INT PATH '$.iMenu', iAction INT PATH '$.iAction')) j
    UNION ALL
    SELECT vId, j.iMenu, j.iAction, 1 FROM JSON_TABLE(t_sec_type_Menu_Action_Exc, '$[*]' COLUMNS (iMenu INT PATH '$.iMenu', iAction INT PATH '$.iAction')) j;
    SELECT vId AS iId;
END//

-- Profiles (ProfileScripts)
CREATE OR REPLACE PROCEDURE xsp_sec_GetProfileSummary()
BEGIN
    SELECT p.iId, p.sName AS sProfileName, COUNT(pma.iAction) AS iMenuActions,
        (SELECT COUNT(*) FROM t_s_RoleProfiles rp WHERE rp.iProfile = p.iId) AS iRoles
    FROM t_sec_Profile p LEFT JOIN t_sec_ProfileMenuAction pma ON pma.iProfile = p.iId
    GROUP BY p.iId, p.sName ORDER BY p.sName;
END//

CREATE OR REPLACE PROCEDURE xsp_sec_GetActions(IN iMenu INT)
BEGIN
    SELECT ma.iMenu, ma.iAction, a.sName AS sAction
    FROM t_sec_MenuAction ma JOIN t_sec_Action a ON a.iId = ma.iAction WHERE ma.iMenu = iMenu ORDER BY ma.iAction;
END//

CREATE OR REPLACE PROCEDURE xsp_sec_GetMenuData()
BEGIN
    SELECT m.iId, m.sName, m.iParentId, m.iOrder FROM t_sec_Menu m
    ORDER BY IF(m.iParentId = 0, m.iOrder, (SELECT pm.iOrder FROM t_sec_Menu pm WHERE pm.iId = m.iParentId)), m.iParentId <> 0, m.iOrder;
END//

-- Rows only when a profile has the name.
CREATE OR REPLACE PROCEDURE xsp_sec_checkProfileName(IN sProfileName VARCHAR(100))
BEGIN
    SELECT p.iId, p.sName AS sProfileName FROM t_sec_Profile p WHERE p.sName = sProfileName;
END//

-- iProfile 0 inserts, else updates an existing profile whose new name no other profile has. The caller reads the
-- rows affected, so the profile row is written last: 1 when saved, 0 when nothing was.
CREATE OR REPLACE PROCEDURE xsp_sec_AddProfile(IN iProfile INT, IN sProfileName VARCHAR(100), IN iUser INT, IN t_sec_type_Menu_Action LONGTEXT)
main: BEGIN
    DECLARE vId INT DEFAULT IFNULL(iProfile, 0);
    IF vId = 0 THEN
        INSERT INTO t_sec_Profile (sName, iCreatedBy) VALUES (sProfileName, iUser);
        SET vId = LAST_INSERT_ID();
    ELSEIF NOT EXISTS (SELECT 1 FROM t_sec_Profile p WHERE p.iId = vId)
        OR EXISTS (SELECT 1 FROM t_sec_Profile p WHERE p.sName = sProfileName AND p.iId <> vId) THEN
        LEAVE main;
    END IF;
    DELETE x FROM t_sec_ProfileMenuAction x WHERE x.iProfile = vId;
    INSERT IGNORE INTO t_sec_ProfileMenuAction (iProfile, iMenu, iAction)
    SELECT vId, ma.iMenu, ma.iAction
    FROM JSON_TABLE(t_sec_type_Menu_Action, '$[*]' COLUMNS (iMenu INT PATH '$.iMenu', iAction INT PATH '$.iAction')) j
    JOIN t_sec_MenuAction ma ON ma.iMenu = j.iMenu AND ma.iAction = j.iAction;
    UPDATE t_sec_Profile p SET p.sName = sProfileName, p.iModifiedBy = iUser, p.dModifiedDate = NOW() WHERE p.iId = vId;
END//

-- Two result sets: the profile, then its menu actions.
CREATE OR REPLACE PROCEDURE xsp_sec_GetProfileDetails(IN iProfile INT)
BEGIN
    SELECT p.iId, p.sName AS sProfileName FROM t_sec_Profile p WHERE p.iId = iProfile;
    SELECT pma.iMenu, m.sName AS sMenu, pma.iAction, a.sName AS sAction
    FROM t_sec_ProfileMenuAction pma JOIN t_sec_Menu m ON m.iId = pma.iMenu JOIN t_sec_Action a ON a.iId = pma.iAction
    WHERE pma.iProfile = iProfile ORDER BY pma.iMenu, pma.iAction;
END//

-- iProfile: one id or a comma list. The caller reads the rows affected, so the profiles are deleted last.
CREATE OR REPLACE PROCEDURE xsp_sec_Delete_Profile(IN iProfile VARCHAR(4000), IN iUser INT)
BEGIN
    DECLARE vIds VARCHAR(4000) DEFAULT REPLACE(IFNULL(iProfile, ''), ' ', '');
    DELETE x FROM t_sec_ProfileMenuAction x WHERE FIND_IN_SET(x.iProfile, vIds) > 0;
    DELETE x FROM t_s_RoleProfiles x WHERE FIND_IN_SET(x.iProfile, vIds) > 0;
    DELETE p FROM t_sec_Profile p WHERE FIND_IN_SET(p.iId, vIds) > 0;
END//

DELIMITER ;
