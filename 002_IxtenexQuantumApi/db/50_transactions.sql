-- The purchase flow (TransactionScripts): purchase request -> RFQ (issued when the request is
-- submitted, open to every approved vendor) -> quotations from vendors (revised after negotiation;
-- earlier revisions kept) -> analysis and winning lines (one purchase order per winning quotation)
-- -> order approval/confirmation -> invoices. Other files read these tables:
--   t_m_DocType       DocType as the API numbers it (0 Vendor .. 6 PI, 7 GSG Order), Prefix of its numbers, ListType
--                     (1 procurement documents, 2 masters) for ssp_DocList_DDL
--   t_t_DocSeries     last number used per DocType and BE
--   t_t_PRHd/t_t_PRB  purchase requests; Status 0 draft, 1 submitted (RFQ issued), 2 ordered
--   t_t_RFQHd/t_t_RFQB  RFQs (PRHeaderId, lines with PRBodyId); Status 1 open, 2 closed (awarded)
--   t_t_QuotationHd/t_t_QuotationB  current revision of each quotation (HeaderId = RFQ, line Slno =
--                     RFQ line SlNo); Status 0 draft, 1 submitted, 2 approved, 3 rejected,
--                     4 under negotiation, 5 awarded; lines IsWinner/WinQty
--   t_t_QuotationHdHS/t_t_QuotationBHS  earlier revisions (HsId + the columns of the live tables)
--   t_t_Negotiation   negotiation comments (DocType 3, TransId = quotation)
--   t_t_POHd/t_t_POB  purchase orders (QuotationId, PRHeaderId, Vendor); Status 0 draft, 1 approved,
--                     2 rejected, 3 cancelled, 4 confirmed (posted to Focus); Amendment count
--   t_t_PI            purchase invoices of an order; t_t_InvoiceRequest the invoice requests mailed
--   t_t_Atc           document attachments (DocType, TransId, TransdtId = line id, SlNo, Type 1 header
--                     / 2 line); DocType 0 (vendors) is handed to 40's ssp_m_VendorAtc_UT/_DL
--   v_t_Document      every PR/RFQ/quotation/PO and GSG order not deleted: DocType, Id, DocNo, Date,
--                     BE, Status (made in 70, after the orders' table)
-- TransactionRepository sends the vendor procedures of 40 these parameters: ssp_m_Vendor_GS (@User,
-- @BE, @Type), ssp_m_Vendor_GT (@Id, @BE, @Revision, @User), ssp_m_Vendor_DL (@t_type_iId [{Id}],
-- @BE, @User, @OutId, @OutMsg).

CREATE TABLE IF NOT EXISTS t_m_DocType (
  DocType INT NOT NULL PRIMARY KEY,
  Name VARCHAR(50) NOT NULL,
  Prefix VARCHAR(10) NULL,
  ListType INT NOT NULL DEFAULT 0
);

CREATE TABLE IF NOT EXISTS t_t_DocSeries (
  DocType INT NOT NULL,
  BE INT NOT NULL,
  LastNo INT NOT NULL DEFAULT 0,
  PRIMARY KEY (DocType, BE)
);

CREATE TABLE IF NOT EXISTS t_t_PRHd (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  DocNo VARCHAR(30) NOT NULL,
  `Date` DATE NOT NULL,
  Department INT NULL, Company INT NULL, Category INT NULL, BusinessUnit INT NULL, Project INT NULL, Priority INT NULL,
  Remarks VARCHAR(1000) NULL,
  Draft TINYINT(1) NOT NULL DEFAULT 1,
  ExpectedDeliveryDate DATE NULL,
  DeliveryInstructions VARCHAR(1000) NULL,
  BE INT NULL,
  Requestedby INT NULL,
  RecipientIssueBy INT NULL,
  Status TINYINT NOT NULL DEFAULT 0,
  Posted TINYINT(1) NOT NULL DEFAULT 0,
  PostedOn DATETIME NULL,
  CreatedBy INT NULL,
  CreatedOn DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  ModifiedBy INT NULL,
  ModifiedOn DATETIME NULL,
  IsDeleted TINYINT(1) NOT NULL DEFAULT 0
);

CREATE TABLE IF NOT EXISTS t_t_PRB (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  HeaderId INT NOT NULL,
  SlNo INT NOT NULL,
  Product INT NOT NULL,
  Description VARCHAR(500) NULL,
  PartNo INT NULL, Manufacturer INT NULL, Model INT NULL, MakeType INT NULL,
  Qty DECIMAL(18,4) NULL,
  Unit INT NULL,
  Remarks VARCHAR(500) NULL,
  UNIQUE KEY ux_t_t_PRB (HeaderId, SlNo)
);

CREATE TABLE IF NOT EXISTS t_t_RFQHd (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  DocNo VARCHAR(30) NOT NULL,
  `Date` DATE NOT NULL,
  PRHeaderId INT NOT NULL,
  SubmisionDeadLine DATETIME NULL,
  BE INT NULL,
  Status TINYINT NOT NULL DEFAULT 1,
  CreatedBy INT NULL,
  CreatedOn DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  IsDeleted TINYINT(1) NOT NULL DEFAULT 0,
  KEY ix_t_t_RFQHd_PR (PRHeaderId)
);

CREATE TABLE IF NOT EXISTS t_t_RFQB (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  HeaderId INT NOT NULL,
  PRBodyId INT NULL,
  SlNo INT NOT NULL,
  Product INT NOT NULL,
  Description VARCHAR(500) NULL,
  PartNo INT NULL, Manufacturer INT NULL, Model INT NULL, MakeType INT NULL,
  UOM INT NULL,
  ReqQty DECIMAL(18,4) NULL,
  DeliveryDate DATE NULL,
  Comments VARCHAR(500) NULL,
  UNIQUE KEY ux_t_t_RFQB (HeaderId, SlNo)
);

CREATE TABLE IF NOT EXISTS t_t_QuotationHd (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  HeaderId INT NOT NULL,
  Revision INT NOT NULL DEFAULT 0,
  DocNo VARCHAR(30) NOT NULL,
  RFQNo VARCHAR(30) NULL,
  `Date` DATE NULL,
  DocRef VARCHAR(200) NULL, PaymentTerms VARCHAR(200) NULL, WarrantyTerms VARCHAR(200) NULL, Incoterms VARCHAR(200) NULL,
  DeliveryAddressConsidered TINYINT(1) NULL,
  OtherDetails VARCHAR(1000) NULL,
  SubmisionDeadLine DATETIME NULL,
  DeliveryLocation VARCHAR(200) NULL, DeliveryTime VARCHAR(200) NULL,
  Currency INT NULL,
  Vendor INT NOT NULL,
  Approve INT NULL,
  Remark VARCHAR(1000) NULL,
  TaxRate DECIMAL(18,4) NULL, Tax DECIMAL(18,4) NULL, Shipping DECIMAL(18,4) NULL, Other DECIMAL(18,4) NULL,
  NetValue DECIMAL(18,4) NULL, Gross DECIMAL(18,4) NULL,
  FreightCharges DECIMAL(18,4) NULL, CustomDuty DECIMAL(18,4) NULL, InsuranceCharge DECIMAL(18,4) NULL,
  Draft TINYINT(1) NOT NULL DEFAULT 1,
  PrHeaderId INT NULL,
  PrNo VARCHAR(30) NULL,
  BE INT NULL,
  Status TINYINT NOT NULL DEFAULT 0,
  AuthRemarks VARCHAR(1000) NULL,
  AuthBy INT NULL,
  AuthOn DATETIME NULL,
  CreatedBy INT NULL,
  CreatedOn DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  ModifiedBy INT NULL,
  ModifiedOn DATETIME NULL,
  IsDeleted TINYINT(1) NOT NULL DEFAULT 0,
  KEY ix_t_t_QuotationHd_RFQ (HeaderId, Vendor),
  KEY ix_t_t_QuotationHd_PR (PrHeaderId)
);

CREATE TABLE IF NOT EXISTS t_t_QuotationB (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  HeaderId INT NOT NULL,
  RFQBodyId INT NULL,
  Slno INT NOT NULL,
  Product INT NOT NULL,
  PartNo INT NULL,
  Description VARCHAR(500) NULL,
  Manufacturer INT NULL, Model INT NULL, Type INT NULL, UOM INT NULL,
  RequiredQty DECIMAL(18,4) NULL, OfferedQty DECIMAL(18,4) NULL, UnitPrice DECIMAL(18,4) NULL, Gross DECIMAL(18,4) NULL,
  Discount DECIMAL(18,4) NULL, DiscountAmount DECIMAL(18,4) NULL, AdditionalCharge1 DECIMAL(18,4) NULL,
  Remarks VARCHAR(500) NULL,
  AdditionalCharge2 DECIMAL(18,4) NULL,
  Comments VARCHAR(500) NULL,
  Status INT NULL,
  DeliveryDate VARCHAR(50) NULL,
  WinQty DECIMAL(18,4) NULL,
  IsWinner TINYINT(1) NOT NULL DEFAULT 0,
  UNIQUE KEY ux_t_t_QuotationB (HeaderId, Slno)
);

-- Earlier revisions: HsId, then every column of the live table (a revision is copied with SELECT *).
CREATE TABLE IF NOT EXISTS t_t_QuotationHdHS (HsId INT AUTO_INCREMENT PRIMARY KEY, KEY ix_t_t_QuotationHdHS (Id, Revision))
  SELECT * FROM t_t_QuotationHd LIMIT 0;
CREATE TABLE IF NOT EXISTS t_t_QuotationBHS (HsId INT AUTO_INCREMENT PRIMARY KEY, Revision INT NOT NULL DEFAULT 0, KEY ix_t_t_QuotationBHS (HeaderId, Revision))
  SELECT * FROM t_t_QuotationB LIMIT 0;

CREATE TABLE IF NOT EXISTS t_t_Negotiation (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  DocType INT NOT NULL DEFAULT 3,
  TransId INT NOT NULL,
  Revision INT NULL,
  Vendor INT NULL,
  BE INT NULL,
  Comments VARCHAR(2000) NOT NULL,
  CreatedBy INT NULL,
  CreatedOn DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  KEY ix_t_t_Negotiation (DocType, TransId)
);

CREATE TABLE IF NOT EXISTS t_t_POHd (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  DocNo VARCHAR(30) NOT NULL,
  `Date` DATE NULL,
  QuotationId INT NOT NULL,
  PRHeaderId INT NULL,
  DocRef VARCHAR(200) NULL, PaymentTerms VARCHAR(200) NULL, WarrantyTerms VARCHAR(200) NULL, Incoterms VARCHAR(200) NULL,
  DeliveryAddressConsidered TINYINT(1) NULL,
  OtherDetails VARCHAR(1000) NULL,
  SubmisionDeadLine DATETIME NULL,
  DeliveryLocation VARCHAR(200) NULL, DeliveryTime VARCHAR(200) NULL,
  Currency INT NULL,
  Vendor INT NOT NULL,
  TaxRate DECIMAL(18,4) NULL, Tax DECIMAL(18,4) NULL, Shipping DECIMAL(18,4) NULL, Other DECIMAL(18,4) NULL,
  NetValue DECIMAL(18,4) NULL, Gross DECIMAL(18,4) NULL,
  FreightCharges DECIMAL(18,4) NULL, CustomDuty DECIMAL(18,4) NULL, InsuranceCharge DECIMAL(18,4) NULL,
  BE INT NULL,
  Status TINYINT NOT NULL DEFAULT 0,
  AuthRemarks VARCHAR(1000) NULL,
  AuthBy INT NULL,
  AuthOn DATETIME NULL,
  Amendment INT NOT NULL DEFAULT 0,
  Posted TINYINT(1) NOT NULL DEFAULT 0,
  PostedOn DATETIME NULL,
  CreatedBy INT NULL,
  CreatedOn DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  ModifiedBy INT NULL,
  ModifiedOn DATETIME NULL,
  IsDeleted TINYINT(1) NOT NULL DEFAULT 0,
  KEY ix_t_t_POHd_Vendor (Vendor)
);

CREATE TABLE IF NOT EXISTS t_t_POB (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  HeaderId INT NOT NULL,
  QuotationBodyId INT NULL,
  Slno INT NOT NULL,
  Product INT NOT NULL,
  PartNo INT NULL,
  Description VARCHAR(500) NULL,
  Manufacturer INT NULL, Model INT NULL, Type INT NULL, UOM INT NULL,
  RequiredQty DECIMAL(18,4) NULL, OfferedQty DECIMAL(18,4) NULL, AcceptanceQty DECIMAL(18,4) NULL,
  UnitPrice DECIMAL(18,4) NULL, Gross DECIMAL(18,4) NULL, Discount DECIMAL(18,4) NULL, DiscountAmount DECIMAL(18,4) NULL,
  AdditionalCharge1 DECIMAL(18,4) NULL,
  Remarks VARCHAR(500) NULL,
  AdditionalCharge2 DECIMAL(18,4) NULL,
  Comments VARCHAR(500) NULL,
  Status INT NULL,
  DeliveryDate VARCHAR(50) NULL,
  KEY ix_t_t_POB (HeaderId)
);

CREATE TABLE IF NOT EXISTS t_t_PI (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  POId INT NOT NULL,
  SLNo INT NOT NULL,
  PINo INT NOT NULL,
  PIDate DATE NULL,
  FileName VARCHAR(260) NULL,
  BE INT NULL,
  Status TINYINT NOT NULL DEFAULT 0,
  Posted TINYINT(1) NOT NULL DEFAULT 0,
  PostedOn DATETIME NULL,
  CreatedBy INT NULL,
  CreatedOn DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  UNIQUE KEY ux_t_t_PI (POId, SLNo)
);

CREATE TABLE IF NOT EXISTS t_t_InvoiceRequest (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  POId INT NOT NULL,
  Link VARCHAR(500) NOT NULL,
  BE INT NULL,
  RequestedBy INT NULL,
  RequestedOn DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  KEY ix_t_t_InvoiceRequest (POId)
);

CREATE TABLE IF NOT EXISTS t_t_Atc (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  DocType INT NOT NULL,
  TransId INT NOT NULL,
  TransdtId INT NOT NULL DEFAULT 0,
  SlNo INT NOT NULL,
  Type INT NOT NULL,
  FileName VARCHAR(260) NOT NULL,
  BE INT NULL,
  CreatedBy INT NULL,
  CreatedOn DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  UNIQUE KEY ux_t_t_Atc (DocType, TransId, TransdtId, Type, SlNo)
);

INSERT IGNORE INTO t_m_DocType (DocType, Name, Prefix, ListType) VALUES
  (0, 'Vendor', NULL, 2), (1, 'Purchase Request', 'PR', 1), (2, 'RFQ', 'RFQ', 1), (3, 'Quotation', 'QT', 1),
  (4, 'Purchase Order', 'PO', 1), (5, 'Quotation History', NULL, 0), (6, 'Purchase Invoice', NULL, 1),
  (7, 'Order', 'ORD', 0);

DELIMITER //

-- The vendor a login belongs to (NULL for the company's own users).
CREATE OR REPLACE FUNCTION fn_t_UserVendor(pUser INT) RETURNS INT READS SQL DATA
  RETURN (SELECT u.VendorId FROM t_s_User u WHERE u.Id = pUser);

-- Takes the next number of a document type in a business entity (inside the caller's transaction).
CREATE OR REPLACE PROCEDURE ssp_t_NextDocNo(IN pDocType INT, IN pBE INT, OUT pDocNo VARCHAR(30))
BEGIN
  INSERT INTO t_t_DocSeries (DocType, BE, LastNo) VALUES (pDocType, IFNULL(pBE, 0), 1)
  ON DUPLICATE KEY UPDATE LastNo = LastNo + 1;
  SELECT CONCAT(d.Prefix, '-', LPAD(s.LastNo, 6, '0')) INTO pDocNo
  FROM t_t_DocSeries s JOIN t_m_DocType d ON d.DocType = s.DocType
  WHERE s.DocType = pDocType AND s.BE = IFNULL(pBE, 0);
END //

-- Mail rows (the columns EmailService reads) gather in tmp_t_Mail; ssp_t_Mail_Out selects them
-- only when there is one, so a step without recipients sends nothing.
CREATE OR REPLACE PROCEDURE ssp_t_Mail_Init()
  CREATE OR REPLACE TEMPORARY TABLE tmp_t_Mail (
    UserName VARCHAR(200) NULL, RecipientEmail VARCHAR(1000) NULL, CC VARCHAR(1000) NULL, BCC VARCHAR(1000) NULL,
    EmailSubject VARCHAR(300) NOT NULL, EmailContent TEXT NULL, Footer VARCHAR(500) NULL) //

CREATE OR REPLACE PROCEDURE ssp_t_Mail_Out()
BEGIN
  IF EXISTS (SELECT 1 FROM tmp_t_Mail) THEN
    SELECT m.UserName, m.EmailContent, m.EmailSubject, m.Footer, m.RecipientEmail, m.CC, m.BCC FROM tmp_t_Mail m;
  END IF;
  DROP TEMPORARY TABLE tmp_t_Mail;
END //

-- Type 0/1: the number a new document gets; 2: the document before TransId (the last one when
-- TransId is 0); 3: the one after TransId. Nothing when there is none.
CREATE OR REPLACE PROCEDURE ssp_t_DocNo_GT(IN DocType INT, IN TransId INT, IN BE INT, IN Type INT, IN `User` INT)
BEGIN
  DECLARE vId INT;
  DECLARE vDocNo VARCHAR(30);
  IF IFNULL(Type, 0) IN (0, 1) THEN
    SELECT 0, CONCAT(d.Prefix, '-', LPAD(IFNULL(s.LastNo, 0) + 1, 6, '0')) INTO vId, vDocNo
    FROM t_m_DocType d LEFT JOIN t_t_DocSeries s ON s.DocType = d.DocType AND s.BE = IFNULL(BE, 0)
    WHERE d.DocType = DocType AND d.Prefix IS NOT NULL;
  ELSE
    SELECT x.Id, x.DocNo INTO vId, vDocNo FROM v_t_Document x
    WHERE x.DocType = DocType AND (IFNULL(BE, 0) = 0 OR x.BE = BE)
      AND IF(Type = 2, IFNULL(TransId, 0) = 0 OR x.Id < TransId, x.Id > TransId)
    ORDER BY IF(Type = 2, -x.Id, x.Id) LIMIT 1;
  END IF;
  IF vDocNo IS NOT NULL THEN
    SELECT vId AS Id, vDocNo AS DocNo;
  END IF;
END //

-- Type 1: procurement documents, 2: masters.
CREATE OR REPLACE PROCEDURE ssp_DocList_DDL(IN Search VARCHAR(200), IN Type INT, IN BE INT, IN `User` INT)
BEGIN
  SELECT d.DocType AS Id, d.Name FROM t_m_DocType d
  WHERE d.ListType = Type AND (IFNULL(Search, '') = '' OR d.Name LIKE CONCAT('%', Search, '%'))
  ORDER BY d.DocType;
END //

-- ===== Purchase requests =====

-- Saves a request (TransId 0 adds one) while it is a draft. Lines are numbered in the order sent
-- (a line keeps its id when resaved); header attachments and each line's BodyAttachments with a
-- FileName are recorded. Draft 0 submits it: an RFQ of its lines is issued and mailed to every
-- approved vendor. OutId = the request's id; 0 not found; -1 already submitted; -2 database error.
CREATE OR REPLACE PROCEDURE ssp_t_PR_AM(
  IN TransId INT, IN DocNo VARCHAR(30), IN `Date` DATETIME, IN Department INT, IN Company INT, IN Category INT,
  IN BusinessUnit INT, IN Project INT, IN Priority INT, IN Remarks VARCHAR(1000), IN Draft TINYINT,
  IN ExpectedDeliveryDate DATETIME, IN DeliveryInstructions VARCHAR(1000), IN BE INT, IN Requestedby INT,
  IN RecipientIssueBy INT, IN t_type_PRBody LONGTEXT, IN t_type_Atc LONGTEXT, IN `User` INT,
  OUT OutId BIGINT, OUT OutMsg VARCHAR(500))
proc: BEGIN
  DECLARE vId INT DEFAULT IFNULL(TransId, 0);
  DECLARE vStatus INT;
  DECLARE vDocNo, vRFQNo VARCHAR(30);
  DECLARE vRFQ INT;
  DECLARE EXIT HANDLER FOR SQLEXCEPTION
  BEGIN
    GET DIAGNOSTICS CONDITION 1 OutMsg = MESSAGE_TEXT;
    ROLLBACK;
    SET OutId = -2;
  END;
  IF vId > 0 THEN
    SELECT h.Status INTO vStatus FROM t_t_PRHd h WHERE h.Id = vId AND h.IsDeleted = 0;
    IF vStatus IS NULL THEN
      SET OutId = 0, OutMsg = 'Purchase request not found';
      LEAVE proc;
    ELSEIF vStatus <> 0 THEN
      SET OutId = -1, OutMsg = 'Purchase request is already submitted';
      LEAVE proc;
    END IF;
  END IF;
  IF JSON_LENGTH(IFNULL(t_type_PRBody, '[]')) = 0 THEN
    SET OutId = 0, OutMsg = 'Body required';
    LEAVE proc;
  END IF;
  CALL ssp_t_Mail_Init();
  START TRANSACTION;
  IF vId = 0 THEN
    CALL ssp_t_NextDocNo(1, BE, vDocNo);
    INSERT INTO t_t_PRHd (DocNo, `Date`, Department, Company, Category, BusinessUnit, Project, Priority, Remarks, Draft,
      ExpectedDeliveryDate, DeliveryInstructions, BE, Requestedby, RecipientIssueBy, CreatedBy)
    VALUES (vDocNo, DATE(`Date`), Department, Company, Category, BusinessUnit, Project, Priority, Remarks, IFNULL(Draft, 1),
      DATE(ExpectedDeliveryDate), DeliveryInstructions, BE, Requestedby, RecipientIssueBy, `User`);
    SET vId = LAST_INSERT_ID();
  ELSE
    UPDATE t_t_PRHd h SET h.`Date` = DATE(`Date`), h.Department = Department, h.Company = Company, h.Category = Category,
      h.BusinessUnit = BusinessUnit, h.Project = Project, h.Priority = Priority, h.Remarks = Remarks, h.Draft = IFNULL(Draft, 1),
      h.ExpectedDeliveryDate = DATE(ExpectedDeliveryDate), h.DeliveryInstructions = DeliveryInstructions, h.BE = BE,
      h.Requestedby = Requestedby, h.RecipientIssueBy = RecipientIssueBy, h.ModifiedBy = `User`, h.ModifiedOn = NOW()
    WHERE h.Id = vId;
  END IF;
  INSERT INTO t_t_PRB (HeaderId, SlNo, Product, Description, PartNo, Manufacturer, Model, MakeType, Qty, Unit, Remarks)
  SELECT vId, j.SlNo, j.Product, j.Description, j.PartNo, j.Manufacturer, j.Model, j.MakeType, j.Qty, j.Unit, j.Remarks
  FROM JSON_TABLE(t_type_PRBody, '$[*]' COLUMNS(SlNo FOR ORDINALITY, Product INT PATH '$.Product',
    Description VARCHAR(500) PATH '$.Description', PartNo INT PATH '$.PartNo', Manufacturer INT PATH '$.Manufacturer',
    Model INT PATH '$.Model', MakeType INT PATH '$.MakeType', Qty DECIMAL(18,4) PATH '$.Qty', Unit INT PATH '$.Unit',
    Remarks VARCHAR(500) PATH '$.Remarks')) j
  ON DUPLICATE KEY UPDATE Product = VALUES(Product), Description = VALUES(Description), PartNo = VALUES(PartNo),
    Manufacturer = VALUES(Manufacturer), Model = VALUES(Model), MakeType = VALUES(MakeType), Qty = VALUES(Qty),
    Unit = VALUES(Unit), Remarks = VALUES(Remarks);
  DELETE b FROM t_t_PRB b WHERE b.HeaderId = vId AND b.SlNo > JSON_LENGTH(t_type_PRBody);
  INSERT INTO t_t_Atc (DocType, TransId, TransdtId, SlNo, Type, FileName, BE, CreatedBy)
  SELECT 1, vId, 0, a.SlNo, a.Type, a.FileName, BE, `User` FROM JSON_TABLE(IFNULL(t_type_Atc, '[]'), '$[*]' COLUMNS(
    SlNo INT PATH '$.SlNo', Type INT PATH '$.Type', FileName VARCHAR(260) PATH '$.FileName')) a
  WHERE NULLIF(a.FileName, '') IS NOT NULL
  UNION ALL
  SELECT 1, vId, b.Id, a.SlNo, a.Type, a.FileName, BE, `User` FROM JSON_TABLE(t_type_PRBody, '$[*]' COLUMNS(Line FOR ORDINALITY,
    NESTED PATH '$.BodyAttachments[*]' COLUMNS(SlNo INT PATH '$.SlNo', Type INT PATH '$.Type', FileName VARCHAR(260) PATH '$.FileName'))) a
  JOIN t_t_PRB b ON b.HeaderId = vId AND b.SlNo = a.Line
  WHERE NULLIF(a.FileName, '') IS NOT NULL
  ON DUPLICATE KEY UPDATE FileName = VALUES(FileName);
  IF IFNULL(Draft, 1) = 0 THEN
    CALL ssp_t_NextDocNo(2, BE, vRFQNo);
    INSERT INTO t_t_RFQHd (DocNo, `Date`, PRHeaderId, BE, CreatedBy) VALUES (vRFQNo, CURDATE(), vId, BE, `User`);
    SET vRFQ = LAST_INSERT_ID();
    INSERT INTO t_t_RFQB (HeaderId, PRBodyId, SlNo, Product, Description, PartNo, Manufacturer, Model, MakeType, UOM, ReqQty, DeliveryDate, Comments)
    SELECT vRFQ, b.Id, b.SlNo, b.Product, b.Description, b.PartNo, b.Manufacturer, b.Model, b.MakeType, b.Unit, b.Qty,
      DATE(ExpectedDeliveryDate), b.Remarks
    FROM t_t_PRB b WHERE b.HeaderId = vId;
    UPDATE t_t_PRHd h SET h.Status = 1 WHERE h.Id = vId;
    INSERT INTO tmp_t_Mail (UserName, RecipientEmail, EmailSubject, EmailContent)
    SELECT v.CompanyName, v.Email, CONCAT('Request for quotation ', vRFQNo),
      CONCAT('<p>You are invited to quote for RFQ ', vRFQNo, ' (', JSON_LENGTH(t_type_PRBody), ' item(s)',
        IFNULL(CONCAT(', delivery by ', DATE(ExpectedDeliveryDate)), ''), ').</p><p>Sign in to submit your quotation.</p>')
    FROM t_m_Vendor v WHERE v.Status = 1 AND v.IsDeleted = 0 AND NULLIF(TRIM(v.Email), '') IS NOT NULL;
  END IF;
  COMMIT;
  SELECT h.DocNo INTO vDocNo FROM t_t_PRHd h WHERE h.Id = vId;
  SET OutId = vId, OutMsg = IF(vRFQ IS NULL, CONCAT('Purchase request ', vDocNo, ' saved'),
    CONCAT('Purchase request ', vDocNo, ' submitted; RFQ ', vRFQNo, ' issued'));
  CALL ssp_t_Mail_Out();
END //

CREATE OR REPLACE PROCEDURE ssp_t_PurchaseRequest_GS(IN `User` INT, IN BE INT, IN Type INT)
BEGIN
  SELECT h.Id, h.DocNo, h.`Date`, h.Department, dp.Name AS DepartmentName, h.Priority, pr.Name AS PriorityName,
    h.Remarks, h.Draft, h.Status, ELT(h.Status + 1, 'Draft', 'Submitted', 'Ordered') AS StatusName,
    h.ExpectedDeliveryDate, h.Requestedby, ru.UserName AS RequestedbyName, r.Id AS RFQId, r.DocNo AS RFQNo, h.BE, h.CreatedOn
  FROM t_t_PRHd h
  LEFT JOIN t_m_Master dp ON dp.Id = h.Department LEFT JOIN t_m_Master pr ON pr.Id = h.Priority
  LEFT JOIN t_s_User ru ON ru.Id = h.Requestedby
  LEFT JOIN t_t_RFQHd r ON r.PRHeaderId = h.Id AND r.IsDeleted = 0
  WHERE h.IsDeleted = 0 AND (IFNULL(BE, 0) = 0 OR h.BE = BE) AND (Type IS NULL OR h.Status = Type)
    AND fn_t_UserVendor(`User`) IS NULL
  ORDER BY h.Id DESC;
END //

CREATE OR REPLACE PROCEDURE ssp_t_PurchaseRequest_GT(IN Id INT, IN BE INT, IN Revision INT, IN `User` INT)
BEGIN
  SELECT h.*, ELT(h.Status + 1, 'Draft', 'Submitted', 'Ordered') AS StatusName, dp.Name AS DepartmentName,
    ru.UserName AS RequestedbyName, r.Id AS RFQId, r.DocNo AS RFQNo
  FROM t_t_PRHd h LEFT JOIN t_m_Master dp ON dp.Id = h.Department LEFT JOIN t_s_User ru ON ru.Id = h.Requestedby
  LEFT JOIN t_t_RFQHd r ON r.PRHeaderId = h.Id AND r.IsDeleted = 0
  WHERE h.Id = Id AND h.IsDeleted = 0 AND fn_t_UserVendor(`User`) IS NULL;
  SELECT b.*, p.Name AS ProductName, un.Name AS UnitName FROM t_t_PRB b
  JOIN t_t_PRHd h ON h.Id = b.HeaderId AND h.IsDeleted = 0 AND fn_t_UserVendor(`User`) IS NULL
  LEFT JOIN t_m_Product p ON p.Id = b.Product LEFT JOIN t_m_Master un ON un.Id = b.Unit
  WHERE b.HeaderId = Id ORDER BY b.SlNo;
  SELECT a.DocType, a.TransId, a.TransdtId, a.SlNo, a.Type, a.FileName FROM t_t_Atc a
  WHERE a.DocType = 1 AND a.TransId = Id AND fn_t_UserVendor(`User`) IS NULL ORDER BY a.TransdtId, a.Type, a.SlNo;
END //

CREATE OR REPLACE PROCEDURE ssp_t_PR_DDL(IN Search VARCHAR(200), IN BE INT, IN TransId INT, IN Type INT, IN `User` INT)
BEGIN
  SELECT h.Id, h.DocNo, h.`Date`, h.Status FROM t_t_PRHd h
  WHERE h.IsDeleted = 0 AND (IFNULL(BE, 0) = 0 OR h.BE = BE) AND (IFNULL(Type, 0) = 0 OR h.Status = Type)
    AND (IFNULL(Search, '') = '' OR h.DocNo LIKE CONCAT('%', Search, '%'))
  ORDER BY h.Id DESC;
END //

-- Deletes requests no quotation answers yet (and their RFQs). OutId = the number deleted.
CREATE OR REPLACE PROCEDURE ssp_t_PR_DL(IN t_type_iId LONGTEXT, IN BE INT, IN `User` INT, OUT OutId BIGINT, OUT OutMsg VARCHAR(500))
BEGIN
  CREATE OR REPLACE TEMPORARY TABLE tmp_t_Ids AS
    SELECT DISTINCT j.Id FROM JSON_TABLE(IFNULL(t_type_iId, '[]'), '$[*]' COLUMNS(Id INT PATH '$.Id')) j;
  IF EXISTS (SELECT 1 FROM t_t_QuotationHd q JOIN t_t_RFQHd r ON r.Id = q.HeaderId JOIN tmp_t_Ids i ON i.Id = r.PRHeaderId
             WHERE q.IsDeleted = 0) THEN
    SET OutId = -1, OutMsg = 'Purchase request is in use by a quotation';
  ELSE
    UPDATE t_t_PRHd h JOIN tmp_t_Ids i ON i.Id = h.Id
    SET h.IsDeleted = 1, h.ModifiedBy = `User`, h.ModifiedOn = NOW() WHERE h.IsDeleted = 0;
    SET OutId = ROW_COUNT();
    UPDATE t_t_RFQHd r JOIN t_t_PRHd h ON h.Id = r.PRHeaderId AND h.IsDeleted = 1 SET r.IsDeleted = 1 WHERE r.IsDeleted = 0;
    SET OutMsg = IF(OutId > 0, CONCAT(OutId, ' purchase request(s) deleted'), 'Purchase request not found');
  END IF;
  DROP TEMPORARY TABLE tmp_t_Ids;
END //

-- ===== RFQs =====

CREATE OR REPLACE PROCEDURE ssp_t_RFQ_GS(IN `User` INT, IN BE INT, IN Type INT)
BEGIN
  DECLARE vVendor INT DEFAULT fn_t_UserVendor(`User`);
  SELECT r.Id, r.DocNo, r.`Date`, r.PRHeaderId, h.DocNo AS PrNo, r.SubmisionDeadLine, r.Status,
    ELT(r.Status, 'Open', 'Closed') AS StatusName,
    (SELECT COUNT(*) FROM t_t_RFQB b WHERE b.HeaderId = r.Id) AS ItemCount,
    (SELECT COUNT(*) FROM t_t_QuotationHd q WHERE q.HeaderId = r.Id AND q.IsDeleted = 0 AND q.Status > 0) AS QuotationCount,
    (SELECT q.Id FROM t_t_QuotationHd q WHERE q.HeaderId = r.Id AND q.IsDeleted = 0 AND q.Vendor = vVendor LIMIT 1) AS QuotationId,
    r.BE, r.CreatedOn
  FROM t_t_RFQHd r JOIN t_t_PRHd h ON h.Id = r.PRHeaderId
  WHERE r.IsDeleted = 0 AND (IFNULL(BE, 0) = 0 OR r.BE = BE) AND (Type IS NULL OR r.Status = Type)
    AND (vVendor IS NULL OR r.Status = 1 OR EXISTS (SELECT 1 FROM t_t_QuotationHd q WHERE q.HeaderId = r.Id AND q.Vendor = vVendor))
  ORDER BY r.Id DESC;
END //

-- The RFQ, its lines, and the attachments of the RFQ and of its purchase request (DocType says which).
CREATE OR REPLACE PROCEDURE ssp_t_RFQ_GT(IN Id INT, IN BE INT, IN Revision INT, IN `User` INT)
BEGIN
  SELECT r.*, ELT(r.Status, 'Open', 'Closed') AS StatusName, h.DocNo AS PrNo, h.ExpectedDeliveryDate, h.DeliveryInstructions
  FROM t_t_RFQHd r JOIN t_t_PRHd h ON h.Id = r.PRHeaderId WHERE r.Id = Id AND r.IsDeleted = 0;
  SELECT b.*, p.Name AS ProductName, un.Name AS UOMName FROM t_t_RFQB b
  JOIN t_t_RFQHd r ON r.Id = b.HeaderId AND r.IsDeleted = 0
  LEFT JOIN t_m_Product p ON p.Id = b.Product LEFT JOIN t_m_Master un ON un.Id = b.UOM
  WHERE b.HeaderId = Id ORDER BY b.SlNo;
  SELECT a.DocType, a.TransId, a.TransdtId, a.SlNo, a.Type, a.FileName FROM t_t_Atc a JOIN t_t_RFQHd r ON r.Id = Id
  WHERE (a.DocType = 2 AND a.TransId = r.Id) OR (a.DocType = 1 AND a.TransId = r.PRHeaderId)
  ORDER BY a.DocType, a.TransdtId, a.Type, a.SlNo;
END //

-- ===== Quotations =====

-- A vendor's quotation for an RFQ (a vendor login quotes for its own vendor; others name the
-- Vendor). Lines match the RFQ's lines by Slno. Resaving a quotation that was submitted keeps the
-- old one as a revision. Draft 0 submits it and mails the requester of the purchase request.
-- OutId = the quotation's id; 0 not found; -1 RFQ closed, quotation exists or can't change.
CREATE OR REPLACE PROCEDURE ssp_t_Quotation_AM(
  IN TransId INT, IN HeaderId INT, IN DocNo VARCHAR(30), IN RFQNo VARCHAR(30), IN `Date` DATETIME, IN DocRef VARCHAR(200),
  IN PaymentTerms VARCHAR(200), IN WarrantyTerms VARCHAR(200), IN Incoterms VARCHAR(200), IN DeliveryAddressConsidered TINYINT,
  IN OtherDetails VARCHAR(1000), IN SubmisionDeadLine DATETIME, IN DeliveryLocation VARCHAR(200), IN DeliveryTime VARCHAR(200),
  IN Currency INT, IN Vendor INT, IN Approve INT, IN Remark VARCHAR(1000), IN TaxRate DECIMAL(18,4), IN Tax DECIMAL(18,4),
  IN Shipping DECIMAL(18,4), IN Other DECIMAL(18,4), IN NetValue DECIMAL(18,4), IN Gross DECIMAL(18,4), IN BE INT,
  IN FreightCharges DECIMAL(18,4), IN CustomDuty DECIMAL(18,4), IN InsuranceCharge DECIMAL(18,4), IN Draft TINYINT,
  IN PrHeaderId INT, IN PrNo VARCHAR(30), IN t_type_QuotationBody LONGTEXT, IN t_type_Atc LONGTEXT, IN `User` INT,
  OUT OutId BIGINT, OUT OutMsg VARCHAR(500))
proc: BEGIN
  DECLARE vId INT DEFAULT IFNULL(TransId, 0);
  DECLARE vVendor INT DEFAULT COALESCE(fn_t_UserVendor(`User`), Vendor);
  DECLARE vStatus, vOldVendor, vPR, vRFQStatus, vBE INT;
  DECLARE vRFQNo, vPrNo, vDocNo VARCHAR(30);
  DECLARE vGross DECIMAL(18,4);
  DECLARE EXIT HANDLER FOR SQLEXCEPTION
  BEGIN
    GET DIAGNOSTICS CONDITION 1 OutMsg = MESSAGE_TEXT;
    ROLLBACK;
    SET OutId = -2;
  END;
  SELECT r.PRHeaderId, r.DocNo, r.Status, r.BE, h.DocNo INTO vPR, vRFQNo, vRFQStatus, vBE, vPrNo
  FROM t_t_RFQHd r JOIN t_t_PRHd h ON h.Id = r.PRHeaderId WHERE r.Id = HeaderId AND r.IsDeleted = 0;
  IF vPR IS NULL THEN
    SET OutId = 0, OutMsg = 'RFQ not found';
    LEAVE proc;
  ELSEIF NOT EXISTS (SELECT 1 FROM t_m_Vendor v WHERE v.Id = vVendor AND v.Status = 1 AND v.IsDeleted = 0) THEN
    SET OutId = 0, OutMsg = 'Vendor not found';
    LEAVE proc;
  END IF;
  IF vId > 0 THEN
    SELECT q.Status, q.Vendor INTO vStatus, vOldVendor FROM t_t_QuotationHd q
    WHERE q.Id = vId AND q.HeaderId = HeaderId AND q.IsDeleted = 0;
    IF vStatus IS NULL OR vOldVendor <> vVendor THEN
      SET OutId = 0, OutMsg = 'Quotation not found';
      LEAVE proc;
    ELSEIF vStatus IN (3, 5) THEN
      SET OutId = -1, OutMsg = 'Quotation can no longer be changed';
      LEAVE proc;
    END IF;
  ELSEIF vRFQStatus <> 1 THEN
    SET OutId = -1, OutMsg = 'RFQ is closed';
    LEAVE proc;
  ELSEIF EXISTS (SELECT 1 FROM t_t_QuotationHd q WHERE q.HeaderId = HeaderId AND q.Vendor = vVendor AND q.IsDeleted = 0) THEN
    SET OutId = -1, OutMsg = 'The vendor already has a quotation for this RFQ';
    LEAVE proc;
  END IF;
  CALL ssp_t_Mail_Init();
  START TRANSACTION;
  IF vId = 0 THEN
    CALL ssp_t_NextDocNo(3, vBE, vDocNo);
    INSERT INTO t_t_QuotationHd (HeaderId, DocNo, RFQNo, Vendor, PrHeaderId, PrNo, BE, CreatedBy)
    VALUES (HeaderId, vDocNo, vRFQNo, vVendor, vPR, vPrNo, vBE, `User`);
    SET vId = LAST_INSERT_ID();
  ELSEIF vStatus <> 0 THEN
    INSERT INTO t_t_QuotationHdHS SELECT NULL, q.* FROM t_t_QuotationHd q WHERE q.Id = vId;
    INSERT INTO t_t_QuotationBHS SELECT NULL, q.Revision, b.* FROM t_t_QuotationB b JOIN t_t_QuotationHd q ON q.Id = b.HeaderId WHERE b.HeaderId = vId;
    UPDATE t_t_QuotationHd q SET q.Revision = q.Revision + 1 WHERE q.Id = vId;
  END IF;
  INSERT INTO t_t_QuotationB (HeaderId, RFQBodyId, Slno, Product, PartNo, Description, Manufacturer, Model, Type, UOM, RequiredQty,
    OfferedQty, UnitPrice, Gross, Discount, DiscountAmount, AdditionalCharge1, Remarks, AdditionalCharge2, Comments, Status, DeliveryDate)
  SELECT vId, rb.Id, j.Slno, j.Product, j.PartNo, j.Description, j.Manufacturer, j.Model, j.Type, j.UOM, IFNULL(j.RequiredQty, rb.ReqQty),
    j.OfferedQty, j.UnitPrice, IFNULL(j.Gross, ROUND(j.OfferedQty * j.UnitPrice, 4)), j.Discount, j.DiscountAmount, j.AdditionalCharge1,
    j.Remarks, j.AdditionalCharge2, j.Comments, j.Status, j.DeliveryDate
  FROM JSON_TABLE(IFNULL(t_type_QuotationBody, '[]'), '$[*]' COLUMNS(Slno INT PATH '$.Slno', Product INT PATH '$.Product',
    PartNo INT PATH '$.PartNo', Description VARCHAR(500) PATH '$.Description', Manufacturer INT PATH '$.Manufacturer',
    Model INT PATH '$.Model', Type INT PATH '$.Type', UOM INT PATH '$.UOM', RequiredQty DECIMAL(18,4) PATH '$.RequiredQty',
    OfferedQty DECIMAL(18,4) PATH '$.OfferedQty', UnitPrice DECIMAL(18,4) PATH '$.UnitPrice', Gross DECIMAL(18,4) PATH '$.Gross',
    Discount DECIMAL(18,4) PATH '$.Discount', DiscountAmount DECIMAL(18,4) PATH '$.DiscountAmount',
    AdditionalCharge1 DECIMAL(18,4) PATH '$.AdditionalCharge1', Remarks VARCHAR(500) PATH '$.Remarks',
    AdditionalCharge2 DECIMAL(18,4) PATH '$.AdditionalCharge2', Comments VARCHAR(500) PATH '$.Comments', Status INT PATH '$.Status',
    DeliveryDate VARCHAR(50) PATH '$.DeliveryDate')) j
  LEFT JOIN t_t_RFQB rb ON rb.HeaderId = HeaderId AND rb.SlNo = j.Slno
  ON DUPLICATE KEY UPDATE RFQBodyId = VALUES(RFQBodyId), Product = VALUES(Product), PartNo = VALUES(PartNo),
    Description = VALUES(Description), Manufacturer = VALUES(Manufacturer), Model = VALUES(Model), Type = VALUES(Type),
    UOM = VALUES(UOM), RequiredQty = VALUES(RequiredQty), OfferedQty = VALUES(OfferedQty), UnitPrice = VALUES(UnitPrice),
    Gross = VALUES(Gross), Discount = VALUES(Discount), DiscountAmount = VALUES(DiscountAmount),
    AdditionalCharge1 = VALUES(AdditionalCharge1), Remarks = VALUES(Remarks), AdditionalCharge2 = VALUES(AdditionalCharge2),
    Comments = VALUES(Comments), Status = VALUES(Status), DeliveryDate = VALUES(DeliveryDate);
  DELETE b FROM t_t_QuotationB b WHERE b.HeaderId = vId
    AND b.Slno NOT IN (SELECT j.Slno FROM JSON_TABLE(IFNULL(t_type_QuotationBody, '[]'), '$[*]' COLUMNS(Slno INT PATH '$.Slno')) j);
  SELECT SUM(IFNULL(b.Gross, 0) * (1 - IFNULL(b.Discount, 0) / 100) - IFNULL(b.DiscountAmount, 0)
    + IFNULL(b.AdditionalCharge1, 0) + IFNULL(b.AdditionalCharge2, 0)) INTO vGross FROM t_t_QuotationB b WHERE b.HeaderId = vId;
  SET vGross = IFNULL(Gross, vGross);
  UPDATE t_t_QuotationHd q SET q.`Date` = DATE(`Date`), q.DocRef = DocRef, q.PaymentTerms = PaymentTerms, q.WarrantyTerms = WarrantyTerms,
    q.Incoterms = Incoterms, q.DeliveryAddressConsidered = DeliveryAddressConsidered, q.OtherDetails = OtherDetails,
    q.SubmisionDeadLine = SubmisionDeadLine, q.DeliveryLocation = DeliveryLocation, q.DeliveryTime = DeliveryTime,
    q.Currency = Currency, q.Approve = Approve, q.Remark = Remark, q.TaxRate = TaxRate,
    q.Tax = IFNULL(Tax, ROUND(vGross * IFNULL(TaxRate, 0) / 100, 4)), q.Shipping = Shipping, q.Other = Other, q.Gross = vGross,
    q.NetValue = IFNULL(NetValue, vGross + IFNULL(Tax, ROUND(vGross * IFNULL(TaxRate, 0) / 100, 4)) + IFNULL(Shipping, 0) + IFNULL(Other, 0)
      + IFNULL(FreightCharges, 0) + IFNULL(CustomDuty, 0) + IFNULL(InsuranceCharge, 0)),
    q.FreightCharges = FreightCharges, q.CustomDuty = CustomDuty, q.InsuranceCharge = InsuranceCharge,
    q.Draft = IFNULL(Draft, 1), q.Status = IF(IFNULL(Draft, 1) = 1, 0, 1), q.ModifiedBy = `User`, q.ModifiedOn = NOW()
  WHERE q.Id = vId;
  INSERT INTO t_t_Atc (DocType, TransId, TransdtId, SlNo, Type, FileName, BE, CreatedBy)
  SELECT 3, vId, 0, a.SlNo, a.Type, a.FileName, vBE, `User` FROM JSON_TABLE(IFNULL(t_type_Atc, '[]'), '$[*]' COLUMNS(
    SlNo INT PATH '$.SlNo', Type INT PATH '$.Type', FileName VARCHAR(260) PATH '$.FileName')) a
  WHERE NULLIF(a.FileName, '') IS NOT NULL
  UNION ALL
  SELECT 3, vId, b.Id, a.SlNo, a.Type, a.FileName, vBE, `User` FROM JSON_TABLE(IFNULL(t_type_QuotationBody, '[]'), '$[*]' COLUMNS(
    Line INT PATH '$.Slno', NESTED PATH '$.Attachments[*]' COLUMNS(SlNo INT PATH '$.SlNo', Type INT PATH '$.Type',
    FileName VARCHAR(260) PATH '$.FileName'))) a
  JOIN t_t_QuotationB b ON b.HeaderId = vId AND b.Slno = a.Line
  WHERE NULLIF(a.FileName, '') IS NOT NULL
  ON DUPLICATE KEY UPDATE FileName = VALUES(FileName);
  IF IFNULL(Draft, 1) = 0 THEN
    INSERT INTO tmp_t_Mail (UserName, RecipientEmail, EmailSubject, EmailContent)
    SELECT u.UserName, u.Email, CONCAT('Quotation ', q.DocNo, ' received for RFQ ', q.RFQNo),
      CONCAT('<p>', v.CompanyName, ' has submitted quotation ', q.DocNo, IF(q.Revision > 0, CONCAT(' (revision ', q.Revision, ')'), ''),
        ' for RFQ ', q.RFQNo, ' of purchase request ', q.PrNo, ', net value ', FORMAT(IFNULL(q.NetValue, 0), 2), '.</p>')
    FROM t_t_QuotationHd q JOIN t_m_Vendor v ON v.Id = q.Vendor JOIN t_t_PRHd h ON h.Id = q.PrHeaderId
    JOIN t_s_User u ON u.Id = IFNULL(h.Requestedby, h.CreatedBy)
    WHERE q.Id = vId AND NULLIF(TRIM(u.Email), '') IS NOT NULL;
  END IF;
  COMMIT;
  SELECT q.DocNo INTO vDocNo FROM t_t_QuotationHd q WHERE q.Id = vId;
  SET OutId = vId, OutMsg = CONCAT('Quotation ', vDocNo, IF(IFNULL(Draft, 1) = 1, ' saved', ' submitted'));
  CALL ssp_t_Mail_Out();
END //

CREATE OR REPLACE PROCEDURE ssp_t_Quotation_GS(IN `User` INT, IN BE INT, IN Type INT)
BEGIN
  DECLARE vVendor INT DEFAULT fn_t_UserVendor(`User`);
  SELECT q.Id, q.DocNo, q.`Date`, q.HeaderId AS RFQId, q.RFQNo, q.PrHeaderId, q.PrNo, q.Vendor, v.CompanyName AS VendorName,
    q.Revision, q.Currency, q.Gross, q.NetValue, q.Draft, q.Status,
    ELT(q.Status + 1, 'Draft', 'Submitted', 'Approved', 'Rejected', 'Under negotiation', 'Awarded') AS StatusName, q.BE, q.ModifiedOn
  FROM t_t_QuotationHd q LEFT JOIN t_m_Vendor v ON v.Id = q.Vendor
  WHERE q.IsDeleted = 0 AND (IFNULL(BE, 0) = 0 OR q.BE = BE) AND (Type IS NULL OR q.Status = Type)
    AND (vVendor IS NULL OR q.Vendor = vVendor)
  ORDER BY q.Id DESC;
END //

CREATE OR REPLACE PROCEDURE ssp_t_Quotation_GT(IN Id INT, IN BE INT, IN Revision INT, IN `User` INT)
BEGIN
  DECLARE vVendor INT DEFAULT fn_t_UserVendor(`User`);
  SELECT q.*, ELT(q.Status + 1, 'Draft', 'Submitted', 'Approved', 'Rejected', 'Under negotiation', 'Awarded') AS StatusName,
    v.CompanyName AS VendorName
  FROM t_t_QuotationHd q LEFT JOIN t_m_Vendor v ON v.Id = q.Vendor
  WHERE q.Id = Id AND q.IsDeleted = 0 AND (vVendor IS NULL OR q.Vendor = vVendor);
  SELECT b.*, p.Name AS ProductName FROM t_t_QuotationB b
  JOIN t_t_QuotationHd q ON q.Id = b.HeaderId AND q.IsDeleted = 0 AND (vVendor IS NULL OR q.Vendor = vVendor)
  LEFT JOIN t_m_Product p ON p.Id = b.Product
  WHERE b.HeaderId = Id ORDER BY b.Slno;
  SELECT a.DocType, a.TransId, a.TransdtId, a.SlNo, a.Type, a.FileName FROM t_t_Atc a
  JOIN t_t_QuotationHd q ON q.Id = a.TransId AND (vVendor IS NULL OR q.Vendor = vVendor)
  WHERE a.DocType = 3 AND a.TransId = Id ORDER BY a.TransdtId, a.Type, a.SlNo;
END //

CREATE OR REPLACE PROCEDURE ssp_t_Quotation_DDL(IN Search VARCHAR(200), IN BE INT, IN TransId INT, IN Type INT, IN `User` INT)
BEGIN
  DECLARE vVendor INT DEFAULT fn_t_UserVendor(`User`);
  SELECT q.Id, q.DocNo, q.Vendor, v.CompanyName AS VendorName, q.Revision, q.Status FROM t_t_QuotationHd q
  LEFT JOIN t_m_Vendor v ON v.Id = q.Vendor
  WHERE q.IsDeleted = 0 AND (IFNULL(BE, 0) = 0 OR q.BE = BE) AND (IFNULL(TransId, 0) = 0 OR q.PrHeaderId = TransId)
    AND (IFNULL(Type, 0) = 0 OR q.Status = Type) AND (vVendor IS NULL OR q.Vendor = vVendor)
    AND (IFNULL(Search, '') = '' OR q.DocNo LIKE CONCAT('%', Search, '%') OR v.CompanyName LIKE CONCAT('%', Search, '%'))
  ORDER BY q.Id DESC;
END //

-- Revision NULL: every revision of quotation Id (the history list). A revision: its header and lines.
CREATE OR REPLACE PROCEDURE ssp_t_Quotation_HS(IN Id INT, IN BE INT, IN Revision INT, IN `User` INT)
BEGIN
  DECLARE vVendor INT DEFAULT fn_t_UserVendor(`User`);
  IF Revision IS NULL THEN
    SELECT x.Id, x.Revision, x.DocNo, x.`Date`, x.Vendor, v.CompanyName AS VendorName, x.Gross, x.NetValue, x.Status,
      ELT(x.Status + 1, 'Draft', 'Submitted', 'Approved', 'Rejected', 'Under negotiation', 'Awarded') AS StatusName,
      IFNULL(x.ModifiedOn, x.CreatedOn) AS RevisedOn, x.IsCurrent
    FROM (SELECT q.Id, q.Revision, q.DocNo, q.`Date`, q.Vendor, q.Gross, q.NetValue, q.Status, q.CreatedOn, q.ModifiedOn, 1 AS IsCurrent
          FROM t_t_QuotationHd q WHERE q.Id = Id AND q.IsDeleted = 0
          UNION ALL SELECT h.Id, h.Revision, h.DocNo, h.`Date`, h.Vendor, h.Gross, h.NetValue, h.Status, h.CreatedOn, h.ModifiedOn, 0
          FROM t_t_QuotationHdHS h WHERE h.Id = Id) x
    LEFT JOIN t_m_Vendor v ON v.Id = x.Vendor
    WHERE vVendor IS NULL OR x.Vendor = vVendor
    ORDER BY x.Revision DESC;
  ELSEIF EXISTS (SELECT 1 FROM t_t_QuotationHd q WHERE q.Id = Id AND q.Revision = Revision) THEN
    CALL ssp_t_Quotation_GT(Id, BE, NULL, `User`);
  ELSE
    SELECT h.*, v.CompanyName AS VendorName FROM t_t_QuotationHdHS h LEFT JOIN t_m_Vendor v ON v.Id = h.Vendor
    WHERE h.Id = Id AND h.Revision = Revision AND (vVendor IS NULL OR h.Vendor = vVendor);
    SELECT b.*, p.Name AS ProductName FROM t_t_QuotationBHS b JOIN t_t_QuotationHdHS h ON h.Id = b.HeaderId AND h.Revision = b.Revision
    LEFT JOIN t_m_Product p ON p.Id = b.Product
    WHERE b.HeaderId = Id AND b.Revision = Revision AND (vVendor IS NULL OR h.Vendor = vVendor) ORDER BY b.Slno;
  END IF;
END //

CREATE OR REPLACE PROCEDURE ssp_t_Revision_DDL(IN Search VARCHAR(200), IN BE INT, IN TransId INT, IN Type INT, IN `User` INT)
BEGIN
  SELECT x.Revision AS Id, CONCAT(x.DocNo, ' revision ', x.Revision) AS Name, x.RevisedOn
  FROM (SELECT q.Revision, q.DocNo, IFNULL(q.ModifiedOn, q.CreatedOn) AS RevisedOn FROM t_t_QuotationHd q WHERE q.Id = TransId AND q.IsDeleted = 0
        UNION ALL SELECT h.Revision, h.DocNo, IFNULL(h.ModifiedOn, h.CreatedOn) FROM t_t_QuotationHdHS h WHERE h.Id = TransId) x
  ORDER BY x.Revision DESC;
END //

-- Approves (ActionType 1) or rejects a submitted quotation and mails the vendor.
CREATE OR REPLACE PROCEDURE ssp_t_Quotation_APR(
  IN Id INT, IN BE INT, IN Remarks VARCHAR(1000), IN ActionType TINYINT, IN PrHeaderId INT, IN PrNo VARCHAR(30), IN `User` INT,
  OUT OutId BIGINT, OUT OutMsg VARCHAR(500))
BEGIN
  DECLARE vStatus INT;
  SELECT q.Status INTO vStatus FROM t_t_QuotationHd q WHERE q.Id = Id AND q.IsDeleted = 0;
  IF vStatus IS NULL THEN
    SET OutId = 0, OutMsg = 'Quotation not found';
  ELSEIF vStatus IN (0, 5) THEN
    SET OutId = -1, OutMsg = IF(vStatus = 0, 'Quotation is not submitted', 'Quotation is already awarded');
  ELSE
    UPDATE t_t_QuotationHd q SET q.Status = IF(ActionType, 2, 3), q.AuthRemarks = Remarks, q.AuthBy = `User`, q.AuthOn = NOW()
    WHERE q.Id = Id;
    SET OutId = Id, OutMsg = IF(ActionType, 'Quotation approved', 'Quotation rejected');
    CALL ssp_t_Mail_Init();
    INSERT INTO tmp_t_Mail (UserName, RecipientEmail, EmailSubject, EmailContent)
    SELECT v.CompanyName, v.Email, CONCAT('Quotation ', q.DocNo, IF(ActionType, ' approved', ' rejected')),
      CONCAT('<p>Your quotation ', q.DocNo, ' for RFQ ', q.RFQNo, ' has been ', IF(ActionType, 'approved', 'rejected'), '.</p>',
        IFNULL(CONCAT('<p>Remarks: ', Remarks, '</p>'), ''))
    FROM t_t_QuotationHd q JOIN t_m_Vendor v ON v.Id = q.Vendor WHERE q.Id = Id AND NULLIF(TRIM(v.Email), '') IS NOT NULL;
    CALL ssp_t_Mail_Out();
  END IF;
END //

-- Records negotiation comments on a submitted quotation; it stays under negotiation until the
-- vendor resubmits it (a new revision). OutId = the quotation's id.
CREATE OR REPLACE PROCEDURE ssp_t_Quotation_NG(
  IN Id INT, IN Vendor INT, IN BE INT, IN Comments VARCHAR(2000), IN `User` INT, OUT OutId BIGINT, OUT OutMsg VARCHAR(500))
BEGIN
  DECLARE vStatus INT;
  SELECT q.Status INTO vStatus FROM t_t_QuotationHd q WHERE q.Id = Id AND q.IsDeleted = 0 AND IFNULL(Vendor, 0) IN (0, q.Vendor);
  IF vStatus IS NULL THEN
    SET OutId = 0, OutMsg = 'Quotation not found';
  ELSEIF vStatus NOT IN (1, 2, 4) THEN
    SET OutId = -1, OutMsg = 'Quotation is not open for negotiation';
  ELSE
    INSERT INTO t_t_Negotiation (DocType, TransId, Revision, Vendor, BE, Comments, CreatedBy)
    SELECT 3, q.Id, q.Revision, q.Vendor, IFNULL(BE, q.BE), Comments, `User` FROM t_t_QuotationHd q WHERE q.Id = Id;
    UPDATE t_t_QuotationHd q SET q.Status = 4 WHERE q.Id = Id;
    SET OutId = Id, OutMsg = 'Negotiation remarks sent';
    CALL ssp_t_Mail_Init();
    INSERT INTO tmp_t_Mail (UserName, RecipientEmail, EmailSubject, EmailContent)
    SELECT v.CompanyName, v.Email, CONCAT('Negotiation on quotation ', q.DocNo),
      CONCAT('<p>We would like to negotiate your quotation ', q.DocNo, ' for RFQ ', q.RFQNo, ':</p><p>', Comments,
        '</p><p>Sign in to revise the quotation.</p>')
    FROM t_t_QuotationHd q JOIN t_m_Vendor v ON v.Id = q.Vendor WHERE q.Id = Id AND NULLIF(TRIM(v.Email), '') IS NOT NULL;
    CALL ssp_t_Mail_Out();
  END IF;
END //

CREATE OR REPLACE PROCEDURE ssp_t_NegotiationRemarks_GT(IN DocType INT, IN TransId INT, IN BE INT, IN `Date` DATETIME, IN `User` INT)
BEGIN
  DECLARE vVendor INT DEFAULT fn_t_UserVendor(`User`);
  SELECT n.Id, n.DocType, n.TransId, n.Revision, n.Vendor, v.CompanyName AS VendorName, n.Comments, n.CreatedBy,
    u.UserName AS CreatedByName, n.CreatedOn
  FROM t_t_Negotiation n LEFT JOIN t_m_Vendor v ON v.Id = n.Vendor LEFT JOIN t_s_User u ON u.Id = n.CreatedBy
  WHERE n.DocType = IFNULL(DocType, 3) AND n.TransId = TransId AND (`Date` IS NULL OR DATE(n.CreatedOn) = DATE(`Date`))
    AND (vVendor IS NULL OR n.Vendor = vVendor)
  ORDER BY n.CreatedOn, n.Id;
END //

-- The submitted quotations of a purchase request side by side, as one JSON text: the quotations
-- and, per RFQ line, each vendor's offer (the line Id is what UpdateWinningQuotation takes).
CREATE OR REPLACE PROCEDURE ssp_t_QuotationAnalysis(IN HeaderId_PR INT, IN BE INT, IN `User` INT)
BEGIN
  IF EXISTS (SELECT 1 FROM t_t_QuotationHd q WHERE q.PrHeaderId = HeaderId_PR AND q.IsDeleted = 0 AND q.Status > 0) THEN
    SELECT JSON_OBJECT('PrHeaderId', h.Id, 'PrNo', h.DocNo,
      'Quotations', JSON_QUERY((SELECT JSON_ARRAYAGG(JSON_OBJECT('QuotationId', q.Id, 'DocNo', q.DocNo, 'RFQNo', q.RFQNo,
          'Vendor', q.Vendor, 'VendorName', v.CompanyName, 'Revision', q.Revision, 'Status', q.Status, 'Currency', q.Currency,
          'PaymentTerms', q.PaymentTerms, 'DeliveryTime', q.DeliveryTime, 'Gross', q.Gross, 'NetValue', q.NetValue) ORDER BY q.NetValue, q.Id)
        FROM t_t_QuotationHd q LEFT JOIN t_m_Vendor v ON v.Id = q.Vendor
        WHERE q.PrHeaderId = h.Id AND q.IsDeleted = 0 AND q.Status > 0), '$'),
      'Items', JSON_QUERY((SELECT JSON_ARRAYAGG(JSON_OBJECT('RFQBodyId', rb.Id, 'SlNo', rb.SlNo, 'Product', rb.Product,
          'ProductName', p.Name, 'Description', rb.Description, 'ReqQty', rb.ReqQty,
          'Offers', JSON_QUERY(IFNULL((SELECT JSON_ARRAYAGG(JSON_OBJECT('Id', qb.Id, 'QuotationId', q.Id, 'Vendor', q.Vendor,
              'VendorName', v.CompanyName, 'OfferedQty', qb.OfferedQty, 'UnitPrice', qb.UnitPrice, 'Gross', qb.Gross,
              'Discount', qb.Discount, 'DiscountAmount', qb.DiscountAmount, 'DeliveryDate', qb.DeliveryDate,
              'IsWinner', qb.IsWinner, 'WinQty', qb.WinQty) ORDER BY qb.UnitPrice, qb.Id)
            FROM t_t_QuotationB qb JOIN t_t_QuotationHd q ON q.Id = qb.HeaderId AND q.IsDeleted = 0 AND q.Status > 0
            LEFT JOIN t_m_Vendor v ON v.Id = q.Vendor WHERE qb.RFQBodyId = rb.Id), '[]'), '$')) ORDER BY rb.SlNo)
        FROM t_t_RFQHd r JOIN t_t_RFQB rb ON rb.HeaderId = r.Id LEFT JOIN t_m_Product p ON p.Id = rb.Product
        WHERE r.PRHeaderId = h.Id AND r.IsDeleted = 0), '$')) AS Analysis
    FROM t_t_PRHd h WHERE h.Id = HeaderId_PR;
  END IF;
END //

-- Awards quotation lines ({Id = quotation line, Qty = quantity awarded, NULL: as offered}): one
-- draft purchase order per quotation, mailed to its vendor; the RFQ closes and the request is
-- ordered. OutId = the last order's id; 0 line not found; -1 already awarded or not awardable.
CREATE OR REPLACE PROCEDURE ssp_t_WinQuotation(IN BE INT, IN t_type_IdQty LONGTEXT, IN `User` INT, OUT OutId BIGINT, OUT OutMsg VARCHAR(500))
proc: BEGIN
  DECLARE vQ INT DEFAULT 0;
  DECLARE vPO INT;
  DECLARE vCount INT DEFAULT 0;
  DECLARE vDocNo VARCHAR(30);
  DECLARE EXIT HANDLER FOR SQLEXCEPTION
  BEGIN
    GET DIAGNOSTICS CONDITION 1 OutMsg = MESSAGE_TEXT;
    ROLLBACK;
    SET OutId = -2;
  END;
  CREATE OR REPLACE TEMPORARY TABLE tmp_t_Win AS
    SELECT j.Id, j.Qty, qb.HeaderId AS QuotationId, qb.IsWinner, q.Status
    FROM JSON_TABLE(IFNULL(t_type_IdQty, '[]'), '$[*]' COLUMNS(Id INT PATH '$.Id', Qty DECIMAL(18,4) PATH '$.Qty')) j
    LEFT JOIN t_t_QuotationB qb ON qb.Id = j.Id LEFT JOIN t_t_QuotationHd q ON q.Id = qb.HeaderId AND q.IsDeleted = 0;
  SELECT COUNT(*), SUM(w.Status IS NULL), SUM(w.IsWinner = 1 OR w.Status NOT IN (1, 2)) INTO vCount, vPO, vQ FROM tmp_t_Win w;
  IF vCount = 0 OR vPO > 0 THEN
    SET OutId = 0, OutMsg = 'Quotation line not found';
    LEAVE proc;
  ELSEIF vQ > 0 THEN
    SET OutId = -1, OutMsg = 'Only lines of submitted or approved quotations not yet awarded can win';
    LEAVE proc;
  END IF;
  SET vQ = 0, vCount = 0, vPO = NULL;
  CALL ssp_t_Mail_Init();
  START TRANSACTION;
  UPDATE t_t_QuotationB qb JOIN tmp_t_Win w ON w.Id = qb.Id SET qb.IsWinner = 1, qb.WinQty = IFNULL(w.Qty, qb.OfferedQty);
  SET vQ = (SELECT MIN(w.QuotationId) FROM tmp_t_Win w WHERE w.QuotationId > vQ);
  WHILE vQ IS NOT NULL DO
    CALL ssp_t_NextDocNo(4, (SELECT q.BE FROM t_t_QuotationHd q WHERE q.Id = vQ), vDocNo);
    INSERT INTO t_t_POHd (DocNo, `Date`, QuotationId, PRHeaderId, DocRef, PaymentTerms, WarrantyTerms, Incoterms,
      DeliveryAddressConsidered, OtherDetails, SubmisionDeadLine, DeliveryLocation, DeliveryTime, Currency, Vendor, TaxRate,
      Shipping, Other, FreightCharges, CustomDuty, InsuranceCharge, BE, CreatedBy)
    SELECT vDocNo, CURDATE(), q.Id, q.PrHeaderId, q.DocRef, q.PaymentTerms, q.WarrantyTerms, q.Incoterms,
      q.DeliveryAddressConsidered, q.OtherDetails, q.SubmisionDeadLine, q.DeliveryLocation, q.DeliveryTime, q.Currency, q.Vendor,
      q.TaxRate, q.Shipping, q.Other, q.FreightCharges, q.CustomDuty, q.InsuranceCharge, q.BE, `User`
    FROM t_t_QuotationHd q WHERE q.Id = vQ;
    SET vPO = LAST_INSERT_ID(), vCount = vCount + 1;
    INSERT INTO t_t_POB (HeaderId, QuotationBodyId, Slno, Product, PartNo, Description, Manufacturer, Model, Type, UOM, RequiredQty,
      OfferedQty, AcceptanceQty, UnitPrice, Gross, Discount, DiscountAmount, AdditionalCharge1, Remarks, AdditionalCharge2,
      Comments, Status, DeliveryDate)
    SELECT vPO, qb.Id, qb.Slno, qb.Product, qb.PartNo, qb.Description, qb.Manufacturer, qb.Model, qb.Type, qb.UOM, qb.RequiredQty,
      qb.OfferedQty, qb.WinQty, qb.UnitPrice, ROUND(qb.WinQty * qb.UnitPrice, 4), qb.Discount, qb.DiscountAmount,
      qb.AdditionalCharge1, qb.Remarks, qb.AdditionalCharge2, qb.Comments, qb.Status, qb.DeliveryDate
    FROM t_t_QuotationB qb WHERE qb.HeaderId = vQ AND qb.IsWinner = 1
      AND NOT EXISTS (SELECT 1 FROM t_t_POB b JOIN t_t_POHd p ON p.Id = b.HeaderId AND p.IsDeleted = 0 WHERE b.QuotationBodyId = qb.Id);
    UPDATE t_t_POHd p JOIN (SELECT SUM(IFNULL(b.Gross, 0) * (1 - IFNULL(b.Discount, 0) / 100) - IFNULL(b.DiscountAmount, 0)
        + IFNULL(b.AdditionalCharge1, 0) + IFNULL(b.AdditionalCharge2, 0)) AS G FROM t_t_POB b WHERE b.HeaderId = vPO) t
    SET p.Gross = t.G, p.Tax = ROUND(t.G * IFNULL(p.TaxRate, 0) / 100, 4),
      p.NetValue = t.G + ROUND(t.G * IFNULL(p.TaxRate, 0) / 100, 4) + IFNULL(p.Shipping, 0) + IFNULL(p.Other, 0)
        + IFNULL(p.FreightCharges, 0) + IFNULL(p.CustomDuty, 0) + IFNULL(p.InsuranceCharge, 0)
    WHERE p.Id = vPO;
    UPDATE t_t_QuotationHd q SET q.Status = 5 WHERE q.Id = vQ;
    UPDATE t_t_RFQHd r JOIN t_t_QuotationHd q ON q.HeaderId = r.Id AND q.Id = vQ SET r.Status = 2;
    UPDATE t_t_PRHd h JOIN t_t_QuotationHd q ON q.PrHeaderId = h.Id AND q.Id = vQ SET h.Status = 2;
    INSERT INTO tmp_t_Mail (UserName, RecipientEmail, EmailSubject, EmailContent)
    SELECT v.CompanyName, v.Email, CONCAT('Quotation ', q.DocNo, ' selected'),
      CONCAT('<p>Your quotation ', q.DocNo, ' for RFQ ', q.RFQNo, ' has been selected; purchase order ', p.DocNo,
        ' (net value ', FORMAT(IFNULL(p.NetValue, 0), 2), ') will follow once it is confirmed.</p>')
    FROM t_t_POHd p JOIN t_t_QuotationHd q ON q.Id = p.QuotationId JOIN t_m_Vendor v ON v.Id = p.Vendor
    WHERE p.Id = vPO AND NULLIF(TRIM(v.Email), '') IS NOT NULL;
    SET vQ = (SELECT MIN(w.QuotationId) FROM tmp_t_Win w WHERE w.QuotationId > vQ);
  END WHILE;
  COMMIT;
  DROP TEMPORARY TABLE tmp_t_Win;
  SET OutId = vPO, OutMsg = CONCAT('Winning quotation updated; ', vCount, ' purchase order(s) created');
  CALL ssp_t_Mail_Out();
END //

-- ===== Purchase orders =====

CREATE OR REPLACE PROCEDURE ssp_t_PO_GS(IN `User` INT, IN BE INT, IN Type INT)
BEGIN
  DECLARE vVendor INT DEFAULT fn_t_UserVendor(`User`);
  SELECT p.Id, p.DocNo, p.`Date`, p.QuotationId, q.DocNo AS QuotationNo, p.PRHeaderId, h.DocNo AS PrNo, p.Vendor,
    v.CompanyName AS VendorName, p.Currency, p.Gross, p.NetValue, p.Status,
    ELT(p.Status + 1, 'Draft', 'Approved', 'Rejected', 'Cancelled', 'Confirmed') AS StatusName, p.Amendment, p.Posted,
    (SELECT COUNT(*) FROM t_t_PI i WHERE i.POId = p.Id) AS InvoiceCount, p.BE, p.CreatedOn
  FROM t_t_POHd p LEFT JOIN t_t_QuotationHd q ON q.Id = p.QuotationId LEFT JOIN t_t_PRHd h ON h.Id = p.PRHeaderId
  LEFT JOIN t_m_Vendor v ON v.Id = p.Vendor
  WHERE p.IsDeleted = 0 AND (IFNULL(BE, 0) = 0 OR p.BE = BE) AND (Type IS NULL OR p.Status = Type)
    AND (vVendor IS NULL OR (p.Vendor = vVendor AND p.Status = 4))
  ORDER BY p.Id DESC;
END //

-- The order, its lines, its attachments (DocType 4, and 6 for invoice files) and its invoices.
CREATE OR REPLACE PROCEDURE ssp_t_PO_GT(IN Id INT, IN BE INT, IN Revision INT, IN `User` INT)
BEGIN
  DECLARE vVendor INT DEFAULT fn_t_UserVendor(`User`);
  DECLARE vId INT;
  SELECT p.Id INTO vId FROM t_t_POHd p WHERE p.Id = Id AND p.IsDeleted = 0 AND (vVendor IS NULL OR (p.Vendor = vVendor AND p.Status = 4));
  SELECT p.*, ELT(p.Status + 1, 'Draft', 'Approved', 'Rejected', 'Cancelled', 'Confirmed') AS StatusName,
    q.DocNo AS QuotationNo, h.DocNo AS PrNo, v.CompanyName AS VendorName, v.Email AS VendorEmail
  FROM t_t_POHd p LEFT JOIN t_t_QuotationHd q ON q.Id = p.QuotationId LEFT JOIN t_t_PRHd h ON h.Id = p.PRHeaderId
  LEFT JOIN t_m_Vendor v ON v.Id = p.Vendor WHERE p.Id = vId;
  SELECT b.*, pr.Name AS ProductName FROM t_t_POB b LEFT JOIN t_m_Product pr ON pr.Id = b.Product
  WHERE b.HeaderId = vId ORDER BY b.Slno;
  SELECT a.DocType, a.TransId, a.TransdtId, a.SlNo, a.Type, a.FileName FROM t_t_Atc a
  WHERE a.DocType IN (4, 6) AND a.TransId = vId ORDER BY a.DocType, a.TransdtId, a.Type, a.SlNo;
  SELECT i.Id, i.POId, i.SLNo, i.PINo, i.PIDate, i.FileName, i.Status, i.Posted, i.CreatedOn FROM t_t_PI i
  WHERE i.POId = vId ORDER BY i.SLNo;
END //

CREATE OR REPLACE PROCEDURE ssp_t_PO_DDL(IN Search VARCHAR(200), IN BE INT, IN TransId INT, IN Type INT, IN `User` INT)
BEGIN
  DECLARE vVendor INT DEFAULT fn_t_UserVendor(`User`);
  SELECT p.Id, p.DocNo, p.Vendor, v.CompanyName AS VendorName, p.Status FROM t_t_POHd p LEFT JOIN t_m_Vendor v ON v.Id = p.Vendor
  WHERE p.IsDeleted = 0 AND (IFNULL(BE, 0) = 0 OR p.BE = BE) AND (IFNULL(TransId, 0) = 0 OR p.PRHeaderId = TransId)
    AND (IFNULL(Type, 0) = 0 OR p.Status = Type) AND (vVendor IS NULL OR (p.Vendor = vVendor AND p.Status = 4))
    AND (IFNULL(Search, '') = '' OR p.DocNo LIKE CONCAT('%', Search, '%') OR v.CompanyName LIKE CONCAT('%', Search, '%'))
  ORDER BY p.Id DESC;
END //

-- Type 1 approves a draft, 2 rejects, 3 cancels, 4 confirms (issues it to the vendor, who is
-- mailed; the caller posts it to Focus). The requester is mailed of the other steps.
-- OutId = the order's id; 0 not found or unknown Type; -1 not allowed in its present status.
CREATE OR REPLACE PROCEDURE ssp_t_PO_Auth(
  IN Id INT, IN BE INT, IN Remarks VARCHAR(1000), IN Type INT, IN `User` INT, OUT OutId BIGINT, OUT OutMsg VARCHAR(500))
BEGIN
  DECLARE vStatus INT;
  SELECT p.Status INTO vStatus FROM t_t_POHd p WHERE p.Id = Id AND p.IsDeleted = 0;
  IF vStatus IS NULL OR IFNULL(Type, 0) NOT BETWEEN 1 AND 4 THEN
    SET OutId = 0, OutMsg = IF(vStatus IS NULL, 'Purchase order not found', 'Type must be 1 (approve), 2 (reject), 3 (cancel) or 4 (confirm)');
  ELSEIF FIND_IN_SET(vStatus, ELT(Type, '0', '0,1', '0,1,2', '0,1')) = 0 THEN
    SET OutId = -1, OutMsg = CONCAT('Purchase order is ', ELT(vStatus + 1, 'a draft', 'approved', 'rejected', 'cancelled', 'confirmed'));
  ELSE
    UPDATE t_t_POHd p SET p.Status = Type, p.AuthRemarks = Remarks, p.AuthBy = `User`, p.AuthOn = NOW() WHERE p.Id = Id;
    SET OutId = Id, OutMsg = CONCAT('Purchase order ', ELT(Type, 'approved', 'rejected', 'cancelled', 'confirmed'));
    CALL ssp_t_Mail_Init();
    INSERT INTO tmp_t_Mail (UserName, RecipientEmail, EmailSubject, EmailContent)
    SELECT IF(Type = 4, v.CompanyName, u.UserName), IF(Type = 4, v.Email, u.Email),
      CONCAT('Purchase order ', p.DocNo, ' ', ELT(Type, 'approved', 'rejected', 'cancelled', 'issued')),
      CONCAT('<p>Purchase order ', p.DocNo, IF(p.Amendment > 0, CONCAT(' (amendment ', p.Amendment, ')'), ''), ' to ', v.CompanyName,
        ', net value ', FORMAT(IFNULL(p.NetValue, 0), 2), ', has been ', ELT(Type, 'approved', 'rejected', 'cancelled', 'issued'), '.</p>',
        IFNULL(CONCAT('<p>Remarks: ', Remarks, '</p>'), ''))
    FROM t_t_POHd p JOIN t_m_Vendor v ON v.Id = p.Vendor LEFT JOIN t_t_PRHd h ON h.Id = p.PRHeaderId
    LEFT JOIN t_s_User u ON u.Id = IFNULL(h.Requestedby, h.CreatedBy)
    WHERE p.Id = Id AND NULLIF(TRIM(IF(Type = 4, v.Email, u.Email)), '') IS NOT NULL;
    CALL ssp_t_Mail_Out();
  END IF;
END //

-- Changes a draft order (an amended one is mailed to the vendor again): header and the lines named
-- by BodyId. OutId = the order's id; 0 order or line not found; -1 not a draft.
CREATE OR REPLACE PROCEDURE ssp_t_PO_UT(
  IN TransId INT, IN DocNo VARCHAR(30), IN `Date` DATETIME, IN DocRef VARCHAR(200), IN PaymentTerms VARCHAR(200),
  IN WarrantyTerms VARCHAR(200), IN Incoterms VARCHAR(200), IN DeliveryAddressConsidered TINYINT, IN OtherDetails VARCHAR(1000),
  IN SubmisionDeadLine DATETIME, IN DeliveryLocation VARCHAR(200), IN DeliveryTime VARCHAR(200), IN Currency INT, IN Vendor INT,
  IN TaxRate DECIMAL(18,4), IN Tax DECIMAL(18,4), IN Shipping DECIMAL(18,4), IN Other DECIMAL(18,4), IN NetValue DECIMAL(18,4),
  IN Gross DECIMAL(18,4), IN BE INT, IN FreightCharges DECIMAL(18,4), IN CustomDuty DECIMAL(18,4), IN InsuranceCharge DECIMAL(18,4),
  IN t_type_POBody LONGTEXT, IN `User` INT, OUT OutId BIGINT, OUT OutMsg VARCHAR(500))
proc: BEGIN
  DECLARE vStatus INT;
  DECLARE EXIT HANDLER FOR SQLEXCEPTION
  BEGIN
    GET DIAGNOSTICS CONDITION 1 OutMsg = MESSAGE_TEXT;
    ROLLBACK;
    SET OutId = -2;
  END;
  SELECT p.Status INTO vStatus FROM t_t_POHd p WHERE p.Id = TransId AND p.IsDeleted = 0;
  IF vStatus IS NULL THEN
    SET OutId = 0, OutMsg = 'Purchase order not found';
    LEAVE proc;
  ELSEIF vStatus <> 0 THEN
    SET OutId = -1, OutMsg = 'Only a draft purchase order can be changed';
    LEAVE proc;
  ELSEIF EXISTS (SELECT 1 FROM JSON_TABLE(IFNULL(t_type_POBody, '[]'), '$[*]' COLUMNS(BodyId INT PATH '$.BodyId')) j
                 LEFT JOIN t_t_POB b ON b.Id = j.BodyId AND b.HeaderId = TransId WHERE b.Id IS NULL) THEN
    SET OutId = 0, OutMsg = 'Purchase order line not found';
    LEAVE proc;
  END IF;
  START TRANSACTION;
  UPDATE t_t_POHd p SET p.`Date` = IFNULL(DATE(`Date`), p.`Date`), p.DocRef = DocRef, p.PaymentTerms = PaymentTerms,
    p.WarrantyTerms = WarrantyTerms, p.Incoterms = Incoterms, p.DeliveryAddressConsidered = DeliveryAddressConsidered,
    p.OtherDetails = OtherDetails, p.SubmisionDeadLine = SubmisionDeadLine, p.DeliveryLocation = DeliveryLocation,
    p.DeliveryTime = DeliveryTime, p.Currency = Currency, p.TaxRate = TaxRate, p.Tax = Tax, p.Shipping = Shipping, p.Other = Other,
    p.NetValue = NetValue, p.Gross = Gross, p.FreightCharges = FreightCharges, p.CustomDuty = CustomDuty,
    p.InsuranceCharge = InsuranceCharge, p.ModifiedBy = `User`, p.ModifiedOn = NOW()
  WHERE p.Id = TransId;
  UPDATE t_t_POB b JOIN JSON_TABLE(IFNULL(t_type_POBody, '[]'), '$[*]' COLUMNS(BodyId INT PATH '$.BodyId', Slno INT PATH '$.Slno',
    Description VARCHAR(500) PATH '$.Description', AcceptanceQty DECIMAL(18,4) PATH '$.AcceptanceQty',
    UnitPrice DECIMAL(18,4) PATH '$.UnitPrice', Gross DECIMAL(18,4) PATH '$.Gross', Discount DECIMAL(18,4) PATH '$.Discount',
    DiscountAmount DECIMAL(18,4) PATH '$.DiscountAmount', AdditionalCharge1 DECIMAL(18,4) PATH '$.AdditionalCharge1',
    Remarks VARCHAR(500) PATH '$.Remarks', AdditionalCharge2 DECIMAL(18,4) PATH '$.AdditionalCharge2',
    Comments VARCHAR(500) PATH '$.Comments', Status INT PATH '$.Status', DeliveryDate VARCHAR(50) PATH '$.DeliveryDate')) j
    ON j.BodyId = b.Id
  SET b.Slno = IFNULL(j.Slno, b.Slno), b.Description = j.Description, b.AcceptanceQty = j.AcceptanceQty, b.UnitPrice = j.UnitPrice,
    b.Gross = j.Gross, b.Discount = j.Discount, b.DiscountAmount = j.DiscountAmount, b.AdditionalCharge1 = j.AdditionalCharge1,
    b.Remarks = j.Remarks, b.AdditionalCharge2 = j.AdditionalCharge2, b.Comments = j.Comments, b.Status = j.Status,
    b.DeliveryDate = j.DeliveryDate
  WHERE b.HeaderId = TransId;
  COMMIT;
  SET OutId = TransId, OutMsg = 'Purchase order updated';
  CALL ssp_t_Mail_Init();
  INSERT INTO tmp_t_Mail (UserName, RecipientEmail, EmailSubject, EmailContent)
  SELECT v.CompanyName, v.Email, CONCAT('Purchase order ', p.DocNo, ' amended'),
    CONCAT('<p>Purchase order ', p.DocNo, ' is being amended (amendment ', p.Amendment, '); net value now ',
      FORMAT(IFNULL(p.NetValue, 0), 2), '. It will be issued again once confirmed.</p>')
  FROM t_t_POHd p JOIN t_m_Vendor v ON v.Id = p.Vendor WHERE p.Id = TransId AND p.Amendment > 0 AND NULLIF(TRIM(v.Email), '') IS NOT NULL;
  CALL ssp_t_Mail_Out();
END //

-- Reopens an approved or confirmed order as a draft of its next amendment.
CREATE OR REPLACE PROCEDURE ssp_t_PO_Amendament(IN TransId INT, IN BE INT, IN `User` INT, OUT OutId BIGINT, OUT OutMsg VARCHAR(500))
BEGIN
  DECLARE vStatus INT;
  SELECT p.Status INTO vStatus FROM t_t_POHd p WHERE p.Id = TransId AND p.IsDeleted = 0;
  IF vStatus IS NULL THEN
    SET OutId = 0, OutMsg = 'Purchase order not found';
  ELSEIF vStatus NOT IN (1, 4) THEN
    SET OutId = -1, OutMsg = 'Only an approved or confirmed purchase order can be amended';
  ELSE
    UPDATE t_t_POHd p SET p.Amendment = p.Amendment + 1, p.Status = 0, p.ModifiedBy = `User`, p.ModifiedOn = NOW() WHERE p.Id = TransId;
    SELECT CONCAT('Purchase order ', p.DocNo, ' opened for amendment ', p.Amendment) INTO OutMsg FROM t_t_POHd p WHERE p.Id = TransId;
    SET OutId = TransId;
  END IF;
END //

-- The invoices of a confirmed order ({PINo, PIDate, FileName, SLNo}, a SLNo replacing its
-- earlier row); the requester is mailed. OutId = the order's id.
CREATE OR REPLACE PROCEDURE ssp_t_PI_AM(IN TransId INT, IN BE INT, IN t_type_PIAtc LONGTEXT, IN `User` INT, OUT OutId BIGINT, OUT OutMsg VARCHAR(500))
BEGIN
  DECLARE vStatus INT;
  DECLARE vVendor INT DEFAULT fn_t_UserVendor(`User`);
  SELECT p.Status INTO vStatus FROM t_t_POHd p WHERE p.Id = TransId AND p.IsDeleted = 0 AND (vVendor IS NULL OR p.Vendor = vVendor);
  IF vStatus IS NULL THEN
    SET OutId = 0, OutMsg = 'Purchase order not found';
  ELSEIF vStatus <> 4 THEN
    SET OutId = -1, OutMsg = 'Invoices are taken for confirmed purchase orders only';
  ELSEIF JSON_LENGTH(IFNULL(t_type_PIAtc, '[]')) = 0 THEN
    SET OutId = 0, OutMsg = 'Attachments required';
  ELSE
    INSERT INTO t_t_PI (POId, SLNo, PINo, PIDate, FileName, BE, CreatedBy)
    SELECT TransId, j.SLNo, j.PINo, CAST(LEFT(j.PIDate, 10) AS DATE), j.FileName, BE, `User`
    FROM JSON_TABLE(t_type_PIAtc, '$[*]' COLUMNS(PINo INT PATH '$.PINo', PIDate VARCHAR(30) PATH '$.PIDate',
      FileName VARCHAR(260) PATH '$.FileName', SLNo INT PATH '$.SLNo')) j
    ON DUPLICATE KEY UPDATE PINo = VALUES(PINo), PIDate = VALUES(PIDate), FileName = VALUES(FileName);
    SET OutId = TransId, OutMsg = CONCAT(JSON_LENGTH(t_type_PIAtc), ' invoice(s) saved');
    CALL ssp_t_Mail_Init();
    INSERT INTO tmp_t_Mail (UserName, RecipientEmail, EmailSubject, EmailContent)
    SELECT u.UserName, u.Email, CONCAT('Invoice received for purchase order ', p.DocNo),
      CONCAT('<p>', v.CompanyName, ' has submitted ', JSON_LENGTH(t_type_PIAtc), ' invoice(s) for purchase order ', p.DocNo, '.</p>')
    FROM t_t_POHd p JOIN t_m_Vendor v ON v.Id = p.Vendor LEFT JOIN t_t_PRHd h ON h.Id = p.PRHeaderId
    JOIN t_s_User u ON u.Id = COALESCE(h.Requestedby, h.CreatedBy, p.CreatedBy)
    WHERE p.Id = TransId AND NULLIF(TRIM(u.Email), '') IS NOT NULL;
    CALL ssp_t_Mail_Out();
  END IF;
END //

-- Asks the vendors of confirmed orders ({Id}) for their invoices at Link. OutId = the number of
-- orders asked; 0 when one is not a confirmed order.
CREATE OR REPLACE PROCEDURE ssp_t_InvoiceRequest(IN Link VARCHAR(500), IN BE INT, IN t_type_iId LONGTEXT, IN `User` INT, OUT OutId BIGINT, OUT OutMsg VARCHAR(500))
BEGIN
  DECLARE vAsked, vFound INT;
  CREATE OR REPLACE TEMPORARY TABLE tmp_t_Ids AS
    SELECT DISTINCT j.Id, p.Id AS POId FROM JSON_TABLE(IFNULL(t_type_iId, '[]'), '$[*]' COLUMNS(Id INT PATH '$.Id')) j
    LEFT JOIN t_t_POHd p ON p.Id = j.Id AND p.IsDeleted = 0 AND p.Status = 4;
  SELECT COUNT(*), COUNT(i.POId) INTO vAsked, vFound FROM tmp_t_Ids i;
  IF vAsked = 0 OR vFound < vAsked THEN
    SET OutId = 0, OutMsg = 'Purchase order not found or not confirmed';
  ELSE
    INSERT INTO t_t_InvoiceRequest (POId, Link, BE, RequestedBy) SELECT i.POId, Link, BE, `User` FROM tmp_t_Ids i;
    SET OutId = ROW_COUNT(), OutMsg = 'Invoice request sent';
    CALL ssp_t_Mail_Init();
    INSERT INTO tmp_t_Mail (UserName, RecipientEmail, EmailSubject, EmailContent)
    SELECT v.CompanyName, v.Email, CONCAT('Invoice request for purchase order ', p.DocNo),
      CONCAT('<p>Please submit your invoice for purchase order ', p.DocNo, ' (net value ', FORMAT(IFNULL(p.NetValue, 0), 2),
        ') at <a href="', Link, '">', Link, '</a>.</p>')
    FROM tmp_t_Ids i JOIN t_t_POHd p ON p.Id = i.POId JOIN t_m_Vendor v ON v.Id = p.Vendor WHERE NULLIF(TRIM(v.Email), '') IS NOT NULL;
    CALL ssp_t_Mail_Out();
  END IF;
  DROP TEMPORARY TABLE tmp_t_Ids;
END //

-- ===== Attachments (files already stored; these record them) =====

-- Rows {SLNo, FileName, TransDtId, Type} against a document (DocType 6: the invoices of order
-- TransId). OutId = TransId; 0 when the document is not found or no file came.
CREATE OR REPLACE PROCEDURE ssp_t_Atc_UT(IN TransId INT, IN DocType INT, IN `User` INT, IN BE INT, IN t_type_Atc LONGTEXT,
  OUT OutId BIGINT, OUT OutMsg VARCHAR(500))
BEGIN
  IF DocType = 0 THEN
    CALL ssp_m_VendorAtc_UT(TransId, `User`, t_type_Atc, OutId, OutMsg);
  ELSEIF NOT EXISTS (SELECT 1 FROM v_t_Document d WHERE d.DocType = IF(DocType = 6, 4, DocType) AND d.Id = TransId) THEN
    SET OutId = 0, OutMsg = 'Document not found';
  ELSEIF JSON_LENGTH(IFNULL(t_type_Atc, '[]')) = 0 THEN
    SET OutId = 0, OutMsg = 'No attachment to save';
  ELSE
    INSERT INTO t_t_Atc (DocType, TransId, TransdtId, SlNo, Type, FileName, BE, CreatedBy)
    SELECT DocType, TransId, IFNULL(j.TransDtId, 0), j.SLNo, j.Type, j.FileName, BE, `User`
    FROM JSON_TABLE(t_type_Atc, '$[*]' COLUMNS(SLNo INT PATH '$.SLNo', FileName VARCHAR(260) PATH '$.FileName',
      TransDtId INT PATH '$.TransDtId', Type INT PATH '$.Type')) j
    ON DUPLICATE KEY UPDATE FileName = VALUES(FileName);
    SET OutId = TransId, OutMsg = 'Attachment(s) saved successfully';
  END IF;
END //

CREATE OR REPLACE PROCEDURE ssp_t_Atc_DL(IN TransId INT, IN TransdtId INT, IN SLNo INT, IN DocType INT, IN `User` INT, IN BE INT,
  IN Type INT, OUT OutId BIGINT, OUT OutMsg VARCHAR(500))
BEGIN
  IF DocType = 0 THEN
    CALL ssp_m_VendorAtc_DL(TransId, SLNo, `User`, OutId, OutMsg);
  ELSE
    DELETE a FROM t_t_Atc a WHERE a.DocType = DocType AND a.TransId = TransId AND a.TransdtId = IFNULL(TransdtId, 0)
      AND a.SlNo = SLNo AND a.Type = Type;
    IF ROW_COUNT() = 0 THEN
      SET OutId = 0, OutMsg = 'Attachment not found';
    ELSE
      SET OutId = TransId, OutMsg = 'Attachment deleted successfully';
    END IF;
  END IF;
END //

DELIMITER ;
