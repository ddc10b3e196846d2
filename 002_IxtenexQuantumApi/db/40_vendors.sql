-- Vendors (business data: none ship here). Other files read these tables:
--   t_m_Vendor     Status 0 awaiting approval, 1 approved, other values rejected; UserId = its login
--                  in t_s_User (whose VendorId points back), made on approval
--   t_m_VendorBank bank accounts; t_m_VendorAtc documents (DocType 0, TransId = vendor Id): rows named
--                  at registration whose FileName an upload fills in (ssp_t_Atc_UT/_DL hand DocType 0
--                  to ssp_m_VendorAtc_UT/_DL below)

CREATE TABLE IF NOT EXISTS t_m_Vendor (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  CompanyName VARCHAR(200) NOT NULL,
  Country INT NOT NULL,                         -- t_m_Master id (TagId 8)
  Phone VARCHAR(20) NULL,
  Contact VARCHAR(20) NULL,
  Email VARCHAR(256) NOT NULL,
  Status TINYINT NOT NULL DEFAULT 0,
  Remarks VARCHAR(500) NULL,
  UserId INT NULL,
  ApprovedBy INT NULL,
  ApprovedOn DATETIME NULL,
  CreatedBy INT NULL,
  CreatedOn DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  ModifiedBy INT NULL,
  ModifiedOn DATETIME NULL,
  IsDeleted TINYINT(1) NOT NULL DEFAULT 0,
  KEY ix_t_m_Vendor_Email (Email)
);

CREATE TABLE IF NOT EXISTS t_m_VendorBank (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  VendorId INT NOT NULL,
  BankName VARCHAR(200) NOT NULL,
  AccountNo VARCHAR(50) NOT NULL,
  SwiftCode VARCHAR(20) NULL,
  KEY ix_t_m_VendorBank_Vendor (VendorId)
);

CREATE TABLE IF NOT EXISTS t_m_VendorAtc (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  VendorId INT NOT NULL,
  SlNo INT NOT NULL,
  AttachType INT NULL,
  RefNo VARCHAR(100) NULL,
  FileName VARCHAR(260) NULL,
  CreatedBy INT NULL,
  CreatedOn DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  UNIQUE KEY ux_t_m_VendorAtc (VendorId, SlNo)
);

DELIMITER //

-- Id 0 registers (anonymous), Id > 0 updates a vendor still awaiting approval (or by a signed-in
-- user). OutId = the vendor's id; -1 when the e-mail is already registered; 0 when not found.
-- A new registration mails the vendor and notifies the administrators (60: t_d_Notification).
CREATE OR REPLACE PROCEDURE ssp_m_Vendor_AM(
  IN Id INT, IN CompanyName VARCHAR(200), IN Country INT, IN Phone VARCHAR(20), IN Contact VARCHAR(20),
  IN Email VARCHAR(256), IN ty_Vendor_Bank LONGTEXT, IN ty_Vendor_Atc LONGTEXT, IN `User` INT,
  OUT OutId BIGINT, OUT OutMsg VARCHAR(500))
BEGIN
  DECLARE vId INT DEFAULT IFNULL(Id, 0);
  DECLARE EXIT HANDLER FOR SQLEXCEPTION BEGIN ROLLBACK; RESIGNAL; END;
  IF vId > 0 AND NOT EXISTS (SELECT 1 FROM t_m_Vendor v WHERE v.Id = vId AND v.IsDeleted = 0
                             AND (v.Status = 0 OR IFNULL(`User`, 0) > 0)) THEN
    SET OutId = 0, OutMsg = 'Vendor not found';
  ELSEIF EXISTS (SELECT 1 FROM t_m_Vendor v WHERE v.Email = Email AND v.Id <> vId AND v.IsDeleted = 0 AND v.Status IN (0, 1))
      OR EXISTS (SELECT 1 FROM t_s_User u WHERE u.LoginName = Email AND u.IsDeleted = 0 AND IFNULL(u.VendorId, 0) <> vId) THEN
    SET OutId = -1, OutMsg = 'Email already registered';
  ELSE
    START TRANSACTION;
    IF vId = 0 THEN
      INSERT INTO t_m_Vendor (CompanyName, Country, Phone, Contact, Email, CreatedBy)
      VALUES (CompanyName, Country, Phone, Contact, Email, NULLIF(`User`, 0));
      SET vId = LAST_INSERT_ID();
    ELSE
      UPDATE t_m_Vendor v SET v.CompanyName = CompanyName, v.Country = Country, v.Phone = Phone, v.Contact = Contact,
        v.Email = Email, v.ModifiedBy = NULLIF(`User`, 0), v.ModifiedOn = NOW()
      WHERE v.Id = vId;
    END IF;
    IF ty_Vendor_Bank IS NOT NULL THEN
      DELETE FROM t_m_VendorBank WHERE VendorId = vId;
      INSERT INTO t_m_VendorBank (VendorId, BankName, AccountNo, SwiftCode)
      SELECT vId, j.BankName, j.AccountNo, j.SwiftCode FROM JSON_TABLE(ty_Vendor_Bank, '$[*]' COLUMNS(
        BankName VARCHAR(200) PATH '$.BankName', AccountNo VARCHAR(50) PATH '$.AccountNo', SwiftCode VARCHAR(20) PATH '$.SwiftCode')) j;
    END IF;
    INSERT INTO t_m_VendorAtc (VendorId, SlNo, AttachType, RefNo, FileName, CreatedBy)
    SELECT vId, j.SlNo, j.AttachType, j.RefNo, j.FileName, NULLIF(`User`, 0) FROM JSON_TABLE(IFNULL(ty_Vendor_Atc, '[]'), '$[*]' COLUMNS(
      FileName VARCHAR(260) PATH '$.FileName', RefNo VARCHAR(100) PATH '$.RefNo', SlNo INT PATH '$.SlNo', AttachType INT PATH '$.AttachType')) j
    ON DUPLICATE KEY UPDATE AttachType = VALUES(AttachType), RefNo = VALUES(RefNo), FileName = IFNULL(VALUES(FileName), t_m_VendorAtc.FileName);
    IF IFNULL(Id, 0) = 0 THEN
      INSERT INTO t_d_Notification (NotificationType, TransId, UserId, Message)
      SELECT 7, vId, u.Id, CONCAT('Vendor ', CompanyName, ' is awaiting approval') FROM t_s_User u
      WHERE u.Role = 1 AND u.IsActive = 1 AND u.IsDeleted = 0;
    END IF;
    COMMIT;
    SET OutId = vId, OutMsg = IF(IFNULL(Id, 0) = 0, 'Vendor registered successfully', 'Vendor updated successfully');
    IF IFNULL(Id, 0) = 0 THEN
      SELECT CompanyName AS UserName, Email AS RecipientEmail, NULL AS CC, NULL AS BCC,
        'Vendor registration received' AS EmailSubject,
        CONCAT('<p>Thank you for registering ', CompanyName, ' as a vendor.</p><p>Your registration awaits approval; ',
          'your login details will be mailed to ', Email, ' once it is approved.</p>') AS EmailContent;
    END IF;
  END IF;
END //

-- OutId 1 when the e-mail is already registered (a vendor awaiting approval or approved, or a login).
CREATE OR REPLACE PROCEDURE ssp_m_Vendor_Email_CHK(
  IN Email VARCHAR(256), IN BE INT, IN Type INT, OUT OutId BIGINT, OUT OutMsg VARCHAR(500))
BEGIN
  IF EXISTS (SELECT 1 FROM t_m_Vendor v WHERE v.Email = Email AND v.IsDeleted = 0 AND v.Status IN (0, 1))
     OR EXISTS (SELECT 1 FROM t_s_User u WHERE u.LoginName = Email AND u.IsDeleted = 0) THEN
    SET OutId = 1, OutMsg = 'Email already registered';
  ELSE
    SET OutId = 0, OutMsg = 'Email is available';
  END IF;
END //

-- Countries (t_m_Master, TagId 8) for the registration form.
CREATE OR REPLACE PROCEDURE ssp_m_Country_DDL(
  IN Search VARCHAR(200), IN TagId INT, IN BE INT, IN Type INT, IN Language INT)
BEGIN
  SELECT m.Id, m.Code, m.Name FROM t_m_Master m
  WHERE m.TagId = 8 AND m.IsActive = 1 AND (m.BE IS NULL OR m.BE = BE OR IFNULL(BE, 0) = 0)
    AND (m.LanguageId IS NULL OR m.LanguageId = Language OR IFNULL(Language, 0) = 0)
    AND (IFNULL(Search, '') = '' OR m.Name LIKE CONCAT('%', Search, '%'))
  ORDER BY m.Name;
END //

CREATE OR REPLACE PROCEDURE ssp_t_VendorApprovalPending_GS(IN Search VARCHAR(200), IN BE INT, IN `User` INT)
BEGIN
  SELECT v.Id, v.CompanyName, v.Country, c.Name AS CountryName, v.Phone, v.Contact, v.Email, v.CreatedOn,
    (SELECT COUNT(*) FROM t_m_VendorBank b WHERE b.VendorId = v.Id) AS BankCount
  FROM t_m_Vendor v LEFT JOIN t_m_Master c ON c.Id = v.Country AND c.TagId = 8
  WHERE v.Status = 0 AND v.IsDeleted = 0
    AND (IFNULL(Search, '') = '' OR v.CompanyName LIKE CONCAT('%', Search, '%') OR v.Email LIKE CONCAT('%', Search, '%'))
  ORDER BY v.CreatedOn, v.Id;
END //

-- Status 1 approves: the vendor gets a login (LoginName = its e-mail, Password = the SHA-256 hex
-- the service sends) and a company directory row; the mail row's EmailContent is the login name,
-- which the service replaces with the credentials. Other Status values reject (no mail).
-- OutId = the vendor's id; 0 not found; -1 already processed or the login name taken.
CREATE OR REPLACE PROCEDURE ssp_m_VendorApprove(
  IN Id INT, IN BE INT, IN Remarks VARCHAR(500), IN Status INT, IN Password VARCHAR(500), IN `User` INT,
  OUT OutId BIGINT, OUT OutMsg VARCHAR(500))
BEGIN
  DECLARE vEmail VARCHAR(256);
  DECLARE vUserId, vStatus INT;
  DECLARE EXIT HANDLER FOR SQLEXCEPTION BEGIN ROLLBACK; RESIGNAL; END;
  SELECT v.Email, v.Status INTO vEmail, vStatus FROM t_m_Vendor v WHERE v.Id = Id AND v.IsDeleted = 0;
  IF vEmail IS NULL THEN
    SET OutId = 0, OutMsg = 'Vendor not found';
  ELSEIF vStatus <> 0 OR (Status = 1 AND EXISTS (SELECT 1 FROM t_s_User u WHERE u.LoginName = vEmail)) THEN
    SET OutId = -1, OutMsg = IF(vStatus <> 0, 'Vendor already processed', 'A login with this e-mail already exists');
  ELSE
    START TRANSACTION;
    IF Status = 1 THEN
      INSERT INTO t_s_User (LoginName, Password, UserName, Email, Phone, VendorId, IsActive, CreatedBy)
      SELECT v.Email, Password, v.CompanyName, v.Email, v.Phone, v.Id, 1, `User` FROM t_m_Vendor v WHERE v.Id = Id;
      SET vUserId = LAST_INSERT_ID();
      INSERT IGNORE INTO t_s_CompanyUser (LoginName, DatabaseId)
      SELECT vEmail, d.iId FROM t_s_Database d WHERE d.sDatabase = DATABASE();
    END IF;
    UPDATE t_m_Vendor v SET v.Status = Status, v.Remarks = Remarks, v.UserId = vUserId,
      v.ApprovedBy = `User`, v.ApprovedOn = NOW() WHERE v.Id = Id;
    UPDATE t_d_Notification n SET n.IsResponded = 1 WHERE n.NotificationType = 7 AND n.TransId = Id;
    COMMIT;
    SET OutId = Id, OutMsg = IF(Status = 1, 'Vendor approved successfully', 'Vendor rejected');
    IF Status = 1 THEN
      SELECT v.CompanyName AS UserName, v.Email AS EmailContent, 'Vendor registration approved' AS EmailSubject,
        v.Email AS RecipientEmail, NULL AS CC, NULL AS BCC
      FROM t_m_Vendor v WHERE v.Id = Id;
    END IF;
  END IF;
END //

-- Attachments of a vendor (DocType 0), called by ssp_t_Atc_UT / ssp_t_Atc_DL with their
-- parameters: t_type_Atc rows {SLNo, FileName, TransDtId, Type} fill in the row of that SlNo.
CREATE OR REPLACE PROCEDURE ssp_m_VendorAtc_UT(
  IN TransId INT, IN `User` INT, IN t_type_Atc LONGTEXT, OUT OutId BIGINT, OUT OutMsg VARCHAR(500))
BEGIN
  IF NOT EXISTS (SELECT 1 FROM t_m_Vendor v WHERE v.Id = TransId AND v.IsDeleted = 0) THEN
    SET OutId = 0, OutMsg = 'Vendor not found';
  ELSEIF JSON_LENGTH(IFNULL(t_type_Atc, '[]')) = 0 THEN
    SET OutId = 0, OutMsg = 'No attachment to save';
  ELSE
    INSERT INTO t_m_VendorAtc (VendorId, SlNo, AttachType, FileName, CreatedBy)
    SELECT TransId, j.SLNo, j.Type, j.FileName, NULLIF(`User`, 0) FROM JSON_TABLE(t_type_Atc, '$[*]' COLUMNS(
      SLNo INT PATH '$.SLNo', FileName VARCHAR(260) PATH '$.FileName', Type INT PATH '$.Type')) j
    ON DUPLICATE KEY UPDATE FileName = VALUES(FileName);
    SET OutId = TransId, OutMsg = 'Attachment(s) saved successfully';
  END IF;
END //

CREATE OR REPLACE PROCEDURE ssp_m_VendorAtc_DL(
  IN TransId INT, IN SLNo INT, IN `User` INT, OUT OutId BIGINT, OUT OutMsg VARCHAR(500))
BEGIN
  DELETE a FROM t_m_VendorAtc a WHERE a.VendorId = TransId AND a.SlNo = SLNo;
  IF ROW_COUNT() = 0 THEN
    SET OutId = 0, OutMsg = 'Attachment not found';
  ELSE
    SET OutId = TransId, OutMsg = 'Attachment deleted successfully';
  END IF;
END //

-- The vendors a PR's quotations came from (submitted ones, current revisions).
CREATE OR REPLACE PROCEDURE ssp_m_VendorQuAnalysis(IN Search VARCHAR(200), IN HeaderId_PR INT, IN BE INT, IN `User` INT)
BEGIN
  SELECT v.Id, v.CompanyName, v.Email, v.Phone, q.Id AS QuotationId, q.DocNo AS QuotationNo, q.Revision, q.Currency,
    q.NetValue, q.Status
  FROM t_t_QuotationHd q JOIN t_m_Vendor v ON v.Id = q.Vendor
  WHERE q.PrHeaderId = HeaderId_PR AND q.IsDeleted = 0 AND q.Status > 0 AND (IFNULL(BE, 0) = 0 OR q.BE = BE)
    AND (IFNULL(Search, '') = '' OR v.CompanyName LIKE CONCAT('%', Search, '%'))
  ORDER BY v.CompanyName, q.Id;
END //

-- TransactionRepository with DocType 0: every vendor (Type: one Status) for the cached summary; one
-- vendor as Header, Body (bank accounts), Attachments; soft delete of {Id} rows (their logins are
-- closed). A vendor's own login sees only its vendor. DL: OutId = the last vendor deleted, 0 none.
CREATE OR REPLACE PROCEDURE ssp_m_Vendor_GS(IN `User` INT, IN BE INT, IN Type INT)
BEGIN
  DECLARE vVendor INT DEFAULT fn_t_UserVendor(`User`);
  SELECT v.Id, v.CompanyName, v.Country, c.Name AS CountryName, v.Phone, v.Contact, v.Email, v.Status,
    CASE v.Status WHEN 0 THEN 'Awaiting approval' WHEN 1 THEN 'Approved' ELSE 'Rejected' END AS StatusName, v.CreatedOn
  FROM t_m_Vendor v LEFT JOIN t_m_Master c ON c.Id = v.Country AND c.TagId = 8
  WHERE v.IsDeleted = 0 AND (Type IS NULL OR v.Status = Type) AND (vVendor IS NULL OR v.Id = vVendor)
  ORDER BY v.Id DESC;
END //

CREATE OR REPLACE PROCEDURE ssp_m_Vendor_GT(IN Id INT, IN BE INT, IN Revision INT, IN `User` INT)
BEGIN
  DECLARE vId INT;
  SELECT v.Id INTO vId FROM t_m_Vendor v WHERE v.Id = Id AND v.IsDeleted = 0 AND v.Id = IFNULL(fn_t_UserVendor(`User`), v.Id);
  SELECT v.Id, v.CompanyName, v.Country, c.Name AS CountryName, v.Phone, v.Contact, v.Email, v.Status, v.Remarks,
    u.LoginName, v.ApprovedOn, v.CreatedOn
  FROM t_m_Vendor v LEFT JOIN t_m_Master c ON c.Id = v.Country AND c.TagId = 8 LEFT JOIN t_s_User u ON u.Id = v.UserId
  WHERE v.Id = vId;
  SELECT b.Id, b.BankName, b.AccountNo, b.SwiftCode FROM t_m_VendorBank b WHERE b.VendorId = vId ORDER BY b.Id;
  SELECT a.SlNo, a.AttachType, a.RefNo, a.FileName FROM t_m_VendorAtc a WHERE a.VendorId = vId ORDER BY a.SlNo;
END //

CREATE OR REPLACE PROCEDURE ssp_m_Vendor_DL(IN t_type_iId LONGTEXT, IN BE INT, IN `User` INT, OUT OutId BIGINT, OUT OutMsg VARCHAR(500))
BEGIN
  SELECT IFNULL(MAX(v.Id), 0) INTO OutId FROM t_m_Vendor v
  JOIN JSON_TABLE(IFNULL(t_type_iId, '[]'), '$[*]' COLUMNS(Id INT PATH '$.Id')) j ON j.Id = v.Id WHERE v.IsDeleted = 0;
  UPDATE t_m_Vendor v JOIN JSON_TABLE(IFNULL(t_type_iId, '[]'), '$[*]' COLUMNS(Id INT PATH '$.Id')) j ON j.Id = v.Id
  LEFT JOIN t_s_User u ON u.Id = v.UserId
  SET v.IsDeleted = 1, v.ModifiedBy = `User`, v.ModifiedOn = NOW(), u.IsActive = 0 WHERE v.IsDeleted = 0;
  SET OutMsg = IF(OutId > 0, 'Vendor(s) deleted successfully', 'Vendor not found');
END //

DELIMITER ;
