-- GSG orders, wish lists and carts (GsgTransactionScripts), and the Excel/PDF documents
-- (DocumentScripts): the RFQ import field map, the staging table t_RFQB_IMP and the procedures
-- that fill the RFQ/PO workbooks and the PO print.

-- An order: header and lines (OrderRequest / OrderRequestBody).
CREATE TABLE IF NOT EXISTS t_t_Order (
  iTransId INT AUTO_INCREMENT PRIMARY KEY,
  sDocNo VARCHAR(30) NULL,
  dDate DATE NOT NULL,
  iCountry INT NOT NULL,
  iBE INT NULL,
  iChannelId INT NULL,
  iCustomer INT NULL,
  sDeliveryAddress VARCHAR(500) NULL,
  sEventName VARCHAR(200) NULL,
  sRemarks VARCHAR(1000) NULL,
  iDiscountType INT NULL,
  iPayTerms INT NULL,
  sDiscountCouponRef VARCHAR(100) NULL,
  sDiscountRef VARCHAR(100) NULL,
  iSampleRequestBy INT NULL,
  sDeliveryTerms VARCHAR(500) NULL,
  dDeliveryDate DATE NULL,
  iCreatedBy INT NULL,
  dCreatedOn DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  iModifiedBy INT NULL,
  dModifiedOn DATETIME NULL,
  bDeleted TINYINT(1) NOT NULL DEFAULT 0
);

CREATE TABLE IF NOT EXISTS t_t_OrderBody (
  iId INT AUTO_INCREMENT PRIMARY KEY,
  iTransId INT NOT NULL,
  iProduct INT NOT NULL,
  fQty DECIMAL(18,4) NULL,
  iHeaderId INT NULL,
  iVoucherType INT NULL,
  fRate DECIMAL(18,4) NULL,
  iUnit INT NULL,
  fVat DECIMAL(18,4) NULL,
  fAddcharges DECIMAL(18,4) NULL,
  fDiscount DECIMAL(18,4) NULL,
  fDiscountAmt DECIMAL(18,4) NULL,
  sDiscountRemarks VARCHAR(500) NULL,
  sRemarks VARCHAR(1000) NULL,
  KEY (iTransId)
);

-- One product a customer wishes for (WishListRequest).
CREATE TABLE IF NOT EXISTS t_t_WishList (
  iTransId INT AUTO_INCREMENT PRIMARY KEY,
  iProduct INT NOT NULL,
  fQuantity DECIMAL(18,4) NOT NULL,
  iCustomer INT NULL,
  sRemarks VARCHAR(1000) NULL,
  iBE INT NULL,
  iChannelId INT NULL,
  iCreatedBy INT NULL,
  dCreatedOn DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  iModifiedBy INT NULL,
  dModifiedOn DATETIME NULL,
  bDeleted TINYINT(1) NOT NULL DEFAULT 0
);

-- One cart line: header and a single product (CartRequest).
CREATE TABLE IF NOT EXISTS t_t_Cart (
  iTransId INT AUTO_INCREMENT PRIMARY KEY,
  dDate DATE NOT NULL,
  iCustomer INT NULL,
  iWarehouse INT NULL,
  sRemarks VARCHAR(1000) NULL,
  iDiscountType INT NULL,
  sDiscountCouponRef VARCHAR(100) NULL,
  sDiscountRef VARCHAR(100) NULL,
  iSampleRequestedBy INT NULL,
  iProduct INT NOT NULL,
  fQty DECIMAL(18,4) NOT NULL,
  fRate DECIMAL(18,4) NULL,
  iUnit INT NULL,
  fTotalRate DECIMAL(18,4) NULL,
  fAddCharges DECIMAL(18,4) NULL,
  fDiscount DECIMAL(18,4) NULL,
  fDiscountAmt DECIMAL(18,4) NULL,
  sDiscountRemarks VARCHAR(500) NULL,
  iBE INT NULL,
  iChannelId INT NULL,
  iCreatedBy INT NULL,
  dCreatedOn DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  iModifiedBy INT NULL,
  dModifiedOn DATETIME NULL,
  bDeleted TINYINT(1) NOT NULL DEFAULT 0
);

-- 50's v_t_Document, made here once the orders' table exists: the procurement documents and the
-- GSG orders (DocType 7, numbered by ssp_t_Order_AM).
CREATE OR REPLACE VIEW v_t_Document AS
SELECT 1 AS DocType, h.Id, h.DocNo, h.`Date`, h.BE, h.Status FROM t_t_PRHd h WHERE h.IsDeleted = 0
UNION ALL SELECT 2, r.Id, r.DocNo, r.`Date`, r.BE, r.Status FROM t_t_RFQHd r WHERE r.IsDeleted = 0
UNION ALL SELECT 3, q.Id, q.DocNo, q.`Date`, q.BE, q.Status FROM t_t_QuotationHd q WHERE q.IsDeleted = 0
UNION ALL SELECT 4, p.Id, p.DocNo, p.`Date`, p.BE, p.Status FROM t_t_POHd p WHERE p.IsDeleted = 0
UNION ALL SELECT 7, o.iTransId, o.sDocNo, o.dDate, o.iBE, NULL FROM t_t_Order o WHERE o.bDeleted = 0;

DELIMITER //

-- Orders: OutId = the order's TransId (posted to Focus by the caller), 0 when the order to update
-- is not there. A new order takes the next number of DocType 7 in its BE.
CREATE OR REPLACE PROCEDURE ssp_t_Order_AM(
  IN t_type_OrderBody LONGTEXT, IN TransId INT, IN `Date` DATETIME, IN Country INT, IN BE INT,
  IN iCustomer INT, IN DeliveryAddress VARCHAR(500), IN EventName VARCHAR(200), IN Remarks VARCHAR(1000),
  IN DiscountType INT, IN PayTerms INT, IN DiscountCouponRef VARCHAR(100), IN DiscountRef VARCHAR(100),
  IN SampleRequestBy INT, IN DeliveryTerms VARCHAR(500), IN DeliveryDate DATETIME, IN `User` INT,
  IN ChannelId INT, OUT OutId BIGINT, OUT OutMsg VARCHAR(500))
proc: BEGIN
  DECLARE vId INT DEFAULT IFNULL(TransId, 0);
  DECLARE vDocNo VARCHAR(30);
  DECLARE EXIT HANDLER FOR SQLEXCEPTION
  BEGIN
    GET DIAGNOSTICS CONDITION 1 OutMsg = MESSAGE_TEXT;
    ROLLBACK;
    SET OutId = -2;
  END;
  IF vId > 0 AND NOT EXISTS (SELECT 1 FROM t_t_Order o WHERE o.iTransId = vId AND o.bDeleted = 0) THEN
    SET OutId = 0, OutMsg = 'Order not found';
    LEAVE proc;
  END IF;
  IF EXISTS (SELECT 1 FROM JSON_TABLE(IFNULL(t_type_OrderBody, '[]'), '$[*]' COLUMNS(Product INT PATH '$.Product')) j
      LEFT JOIN t_m_Product p ON p.Id = j.Product WHERE p.Id IS NULL) THEN
    SET OutId = 0, OutMsg = 'Product not found';
    LEAVE proc;
  END IF;
  START TRANSACTION;
  IF vId = 0 THEN
    CALL ssp_t_NextDocNo(7, BE, vDocNo);
    INSERT INTO t_t_Order (sDocNo, dDate, iCountry, iBE, iChannelId, iCustomer, sDeliveryAddress, sEventName, sRemarks, iDiscountType,
      iPayTerms, sDiscountCouponRef, sDiscountRef, iSampleRequestBy, sDeliveryTerms, dDeliveryDate, iCreatedBy)
    VALUES (vDocNo, `Date`, Country, BE, ChannelId, iCustomer, DeliveryAddress, EventName, Remarks, DiscountType,
      PayTerms, DiscountCouponRef, DiscountRef, SampleRequestBy, DeliveryTerms, DeliveryDate, `User`);
    SET vId = LAST_INSERT_ID();
  ELSE
    UPDATE t_t_Order o SET o.dDate = `Date`, o.iCountry = Country, o.iBE = BE, o.iCustomer = iCustomer,
      o.sDeliveryAddress = DeliveryAddress, o.sEventName = EventName, o.sRemarks = Remarks,
      o.iDiscountType = DiscountType, o.iPayTerms = PayTerms, o.sDiscountCouponRef = DiscountCouponRef,
      o.sDiscountRef = DiscountRef, o.iSampleRequestBy = SampleRequestBy, o.sDeliveryTerms = DeliveryTerms,
      o.dDeliveryDate = DeliveryDate, o.iModifiedBy = `User`, o.dModifiedOn = NOW()
    WHERE o.iTransId = vId;
    DELETE FROM t_t_OrderBody WHERE iTransId = vId;
  END IF;
  INSERT INTO t_t_OrderBody (iTransId, iProduct, fQty, iHeaderId, iVoucherType, fRate, iUnit, fVat, fAddcharges,
    fDiscount, fDiscountAmt, sDiscountRemarks, sRemarks)
  SELECT vId, j.Product, j.Qty, j.HeaderId, j.VoucherType, j.Rate, j.Unit, j.Vat, j.Addcharges,
    j.Discount, j.DiscountAmt, j.DiscountRemarks, j.Remarks
  FROM JSON_TABLE(IFNULL(t_type_OrderBody, '[]'), '$[*]' COLUMNS(
    Product INT PATH '$.Product', Qty DECIMAL(18,4) PATH '$.Qty', HeaderId INT PATH '$.HeaderId',
    VoucherType INT PATH '$.VoucherType', Rate DECIMAL(18,4) PATH '$.Rate', Unit INT PATH '$.Unit',
    Vat DECIMAL(18,4) PATH '$.Vat', Addcharges DECIMAL(18,4) PATH '$.Addcharges',
    Discount DECIMAL(18,4) PATH '$.Discount', DiscountAmt DECIMAL(18,4) PATH '$.DiscountAmt',
    DiscountRemarks VARCHAR(500) PATH '$.DiscountRemarks', Remarks VARCHAR(1000) PATH '$.Remarks')) j;
  COMMIT;
  SET OutId = vId, OutMsg = 'Order saved successfully';
END //

-- Wish list: OutId = the entry's TransId; -1 when the customer already wishes for the product.
CREATE OR REPLACE PROCEDURE ssp_t_WishList_AM(
  IN TransId INT, IN Product INT, IN Quantity DECIMAL(18,4), IN Customer INT, IN Remarks VARCHAR(1000),
  IN BE INT, IN `User` INT, IN ChannelId INT, OUT OutId BIGINT, OUT OutMsg VARCHAR(500))
proc: BEGIN
  DECLARE vId INT DEFAULT IFNULL(TransId, 0);
  IF vId > 0 AND NOT EXISTS (SELECT 1 FROM t_t_WishList w WHERE w.iTransId = vId AND w.bDeleted = 0) THEN
    SET OutId = 0, OutMsg = 'Wish list entry not found';
    LEAVE proc;
  END IF;
  IF NOT EXISTS (SELECT 1 FROM t_m_Product p WHERE p.Id = Product) THEN
    SET OutId = 0, OutMsg = 'Product not found';
    LEAVE proc;
  END IF;
  IF EXISTS (SELECT 1 FROM t_t_WishList w WHERE w.bDeleted = 0 AND w.iTransId <> vId AND w.iProduct = Product
      AND w.iCustomer <=> Customer AND w.iBE <=> BE) THEN
    SET OutId = -1, OutMsg = 'The product is already in the wish list';
    LEAVE proc;
  END IF;
  IF vId = 0 THEN
    INSERT INTO t_t_WishList (iProduct, fQuantity, iCustomer, sRemarks, iBE, iChannelId, iCreatedBy)
    VALUES (Product, Quantity, Customer, Remarks, BE, ChannelId, `User`);
    SET vId = LAST_INSERT_ID();
  ELSE
    UPDATE t_t_WishList w SET w.iProduct = Product, w.fQuantity = Quantity, w.iCustomer = Customer,
      w.sRemarks = Remarks, w.iBE = BE, w.iModifiedBy = `User`, w.dModifiedOn = NOW()
    WHERE w.iTransId = vId;
  END IF;
  SET OutId = vId, OutMsg = 'Wish list saved successfully';
END //

-- Cart: OutId = the cart line's TransId.
CREATE OR REPLACE PROCEDURE ssp_t_Cart_AM(
  IN TransId INT, IN `Date` DATETIME, IN Customer INT, IN Warehouse INT, IN Remarks VARCHAR(1000),
  IN DiscountType INT, IN DiscountCouponRef VARCHAR(100), IN DiscountRef VARCHAR(100), IN SampleRequestedBy INT,
  IN Product INT, IN Qty DECIMAL(18,4), IN Rate DECIMAL(18,4), IN Unit INT, IN TotalRate DECIMAL(18,4),
  IN AddCharges DECIMAL(18,4), IN Discount DECIMAL(18,4), IN DiscountAmt DECIMAL(18,4),
  IN DiscountRemarks VARCHAR(500), IN BE INT, IN `User` INT, IN ChannelId INT, OUT OutId BIGINT, OUT OutMsg VARCHAR(500))
proc: BEGIN
  DECLARE vId INT DEFAULT IFNULL(TransId, 0);
  IF vId > 0 AND NOT EXISTS (SELECT 1 FROM t_t_Cart c WHERE c.iTransId = vId AND c.bDeleted = 0) THEN
    SET OutId = 0, OutMsg = 'Cart item not found';
    LEAVE proc;
  END IF;
  IF NOT EXISTS (SELECT 1 FROM t_m_Product p WHERE p.Id = Product) THEN
    SET OutId = 0, OutMsg = 'Product not found';
    LEAVE proc;
  END IF;
  IF vId = 0 THEN
    INSERT INTO t_t_Cart (dDate, iCustomer, iWarehouse, sRemarks, iDiscountType, sDiscountCouponRef, sDiscountRef,
      iSampleRequestedBy, iProduct, fQty, fRate, iUnit, fTotalRate, fAddCharges, fDiscount, fDiscountAmt,
      sDiscountRemarks, iBE, iChannelId, iCreatedBy)
    VALUES (`Date`, Customer, Warehouse, Remarks, DiscountType, DiscountCouponRef, DiscountRef,
      SampleRequestedBy, Product, Qty, Rate, Unit, TotalRate, AddCharges, Discount, DiscountAmt,
      DiscountRemarks, BE, ChannelId, `User`);
    SET vId = LAST_INSERT_ID();
  ELSE
    UPDATE t_t_Cart c SET c.dDate = `Date`, c.iCustomer = Customer, c.iWarehouse = Warehouse, c.sRemarks = Remarks,
      c.iDiscountType = DiscountType, c.sDiscountCouponRef = DiscountCouponRef, c.sDiscountRef = DiscountRef,
      c.iSampleRequestedBy = SampleRequestedBy, c.iProduct = Product, c.fQty = Qty, c.fRate = Rate, c.iUnit = Unit,
      c.fTotalRate = TotalRate, c.fAddCharges = AddCharges, c.fDiscount = Discount, c.fDiscountAmt = DiscountAmt,
      c.sDiscountRemarks = DiscountRemarks, c.iBE = BE, c.iModifiedBy = `User`, c.dModifiedOn = NOW()
    WHERE c.iTransId = vId;
  END IF;
  SET OutId = vId, OutMsg = 'Cart saved successfully';
END //

-- Summaries: every live row of the business entity (all when BE is 0) that the user made on the
-- channel; the caller caches, pages and searches the list.
CREATE OR REPLACE PROCEDURE ssp_t_Order_GS(IN `User` INT, IN BE INT, IN ChannelId INT)
BEGIN
  SELECT o.iTransId AS TransId, o.sDocNo AS DocNo, o.dDate AS `Date`, o.iCountry AS Country, o.iBE AS BE,
    o.iCustomer AS Customer, cu.Name AS CustomerName, co.Name AS CountryName, o.sEventName AS EventName,
    o.dDeliveryDate AS DeliveryDate, COUNT(b.iId) AS LineCount, SUM(b.fQty) AS TotalQty,
    SUM(IFNULL(b.fQty, 0) * IFNULL(b.fRate, 0) - IFNULL(b.fDiscountAmt, 0) + IFNULL(b.fAddcharges, 0) + IFNULL(b.fVat, 0)) AS NetAmount
  FROM t_t_Order o LEFT JOIN t_t_OrderBody b ON b.iTransId = o.iTransId
  LEFT JOIN t_m_Master cu ON cu.Id = o.iCustomer LEFT JOIN t_m_Master co ON co.Id = o.iCountry
  WHERE o.bDeleted = 0 AND (IFNULL(BE, 0) = 0 OR o.iBE = BE) AND o.iCreatedBy = `User` AND o.iChannelId = ChannelId
  GROUP BY o.iTransId ORDER BY o.iTransId DESC;
END //

CREATE OR REPLACE PROCEDURE ssp_t_WishList_GS(IN `User` INT, IN BE INT, IN ChannelId INT)
BEGIN
  SELECT w.iTransId AS TransId, w.iProduct AS Product, p.Name AS ProductName, w.fQuantity AS Quantity,
    w.iCustomer AS Customer, w.sRemarks AS Remarks, w.iBE AS BE, w.dCreatedOn AS CreatedOn
  FROM t_t_WishList w LEFT JOIN t_m_Product p ON p.Id = w.iProduct
  WHERE w.bDeleted = 0 AND (IFNULL(BE, 0) = 0 OR w.iBE = BE) AND w.iCreatedBy = `User` AND w.iChannelId = ChannelId
  ORDER BY w.iTransId DESC;
END //

CREATE OR REPLACE PROCEDURE ssp_t_Cart_GS(IN `User` INT, IN BE INT, IN ChannelId INT)
BEGIN
  SELECT c.iTransId AS TransId, c.dDate AS `Date`, c.iCustomer AS Customer, cu.Name AS CustomerName,
    c.iWarehouse AS Warehouse, wh.Name AS WarehouseName, c.iProduct AS Product, p.Name AS ProductName,
    c.fQty AS Qty, c.fRate AS Rate, c.fTotalRate AS TotalRate, c.iBE AS BE
  FROM t_t_Cart c LEFT JOIN t_m_Product p ON p.Id = c.iProduct
  LEFT JOIN t_m_Master cu ON cu.Id = c.iCustomer LEFT JOIN t_m_Master wh ON wh.Id = c.iWarehouse
  WHERE c.bDeleted = 0 AND (IFNULL(BE, 0) = 0 OR c.iBE = BE) AND c.iCreatedBy = `User` AND c.iChannelId = ChannelId
  ORDER BY c.iTransId DESC;
END //

-- Details: RS0 the header (named Header by the caller), RS1 the lines (Body); nothing when the
-- entry is not there.
CREATE OR REPLACE PROCEDURE ssp_t_Order_GT(IN Id INT, IN `User` INT, IN BE INT)
BEGIN
  SELECT o.iTransId AS TransId, o.sDocNo AS DocNo, o.dDate AS `Date`, o.iCountry AS Country, o.iBE AS BE,
    o.iCustomer AS iCustomer, o.sDeliveryAddress AS DeliveryAddress, o.sEventName AS EventName, o.sRemarks AS Remarks,
    o.iDiscountType AS DiscountType, o.iPayTerms AS PayTerms, o.sDiscountCouponRef AS DiscountCouponRef,
    o.sDiscountRef AS DiscountRef, o.iSampleRequestBy AS SampleRequestBy, o.sDeliveryTerms AS DeliveryTerms,
    o.dDeliveryDate AS DeliveryDate
  FROM t_t_Order o WHERE o.iTransId = Id AND o.bDeleted = 0;
  SELECT b.iId AS Id, b.iTransId AS TransId, b.iProduct AS Product, p.Name AS ProductName, b.fQty AS Qty,
    b.iHeaderId AS HeaderId, b.iVoucherType AS VoucherType, b.fRate AS Rate, b.iUnit AS Unit, b.fVat AS Vat,
    b.fAddcharges AS Addcharges, b.fDiscount AS Discount, b.fDiscountAmt AS DiscountAmt,
    b.sDiscountRemarks AS DiscountRemarks, b.sRemarks AS Remarks
  FROM t_t_OrderBody b JOIN t_t_Order o ON o.iTransId = b.iTransId AND o.bDeleted = 0
  LEFT JOIN t_m_Product p ON p.Id = b.iProduct
  WHERE b.iTransId = Id ORDER BY b.iId;
END //

CREATE OR REPLACE PROCEDURE ssp_t_WishList_GT(IN Id INT, IN `User` INT, IN BE INT)
BEGIN
  SELECT w.iTransId AS TransId, w.iCustomer AS Customer, w.sRemarks AS Remarks, w.iBE AS BE, w.dCreatedOn AS CreatedOn
  FROM t_t_WishList w WHERE w.iTransId = Id AND w.bDeleted = 0;
  SELECT w.iProduct AS Product, p.Name AS ProductName, w.fQuantity AS Quantity
  FROM t_t_WishList w LEFT JOIN t_m_Product p ON p.Id = w.iProduct
  WHERE w.iTransId = Id AND w.bDeleted = 0;
END //

CREATE OR REPLACE PROCEDURE ssp_t_Cart_GT(IN Id INT, IN `User` INT, IN BE INT)
BEGIN
  SELECT c.iTransId AS TransId, c.dDate AS `Date`, c.iCustomer AS Customer, c.iWarehouse AS Warehouse,
    c.sRemarks AS Remarks, c.iDiscountType AS DiscountType, c.sDiscountCouponRef AS DiscountCouponRef,
    c.sDiscountRef AS DiscountRef, c.iSampleRequestedBy AS SampleRequestedBy, c.iBE AS BE
  FROM t_t_Cart c WHERE c.iTransId = Id AND c.bDeleted = 0;
  SELECT c.iProduct AS Product, p.Name AS ProductName, c.fQty AS Qty, c.fRate AS Rate, c.iUnit AS Unit,
    c.fTotalRate AS TotalRate, c.fAddCharges AS AddCharges, c.fDiscount AS Discount, c.fDiscountAmt AS DiscountAmt,
    c.sDiscountRemarks AS DiscountRemarks
  FROM t_t_Cart c LEFT JOIN t_m_Product p ON p.Id = c.iProduct
  WHERE c.iTransId = Id AND c.bDeleted = 0;
END //

-- Deletes: OutId = the number of entries removed, 0 when none of the ids was there.
CREATE OR REPLACE PROCEDURE ssp_t_Order_DL(IN t_type_iId LONGTEXT, IN BE INT, IN `User` INT, OUT OutId BIGINT, OUT OutMsg VARCHAR(500))
BEGIN
  UPDATE t_t_Order o JOIN JSON_TABLE(IFNULL(t_type_iId, '[]'), '$[*]' COLUMNS(Id INT PATH '$.Id')) j ON j.Id = o.iTransId
  SET o.bDeleted = 1, o.iModifiedBy = `User`, o.dModifiedOn = NOW() WHERE o.bDeleted = 0;
  SET OutId = ROW_COUNT();
  SET OutMsg = IF(OutId > 0, 'Order(s) deleted successfully', 'Order(s) not found');
END //

CREATE OR REPLACE PROCEDURE ssp_t_WishList_DL(IN t_type_iId LONGTEXT, IN BE INT, IN `User` INT, OUT OutId BIGINT, OUT OutMsg VARCHAR(500))
BEGIN
  UPDATE t_t_WishList w JOIN JSON_TABLE(IFNULL(t_type_iId, '[]'), '$[*]' COLUMNS(Id INT PATH '$.Id')) j ON j.Id = w.iTransId
  SET w.bDeleted = 1, w.iModifiedBy = `User`, w.dModifiedOn = NOW() WHERE w.bDeleted = 0;
  SET OutId = ROW_COUNT();
  SET OutMsg = IF(OutId > 0, 'Wish list entries deleted successfully', 'Wish list entries not found');
END //

CREATE OR REPLACE PROCEDURE ssp_t_Cart_DL(IN t_type_iId LONGTEXT, IN BE INT, IN `User` INT, OUT OutId BIGINT, OUT OutMsg VARCHAR(500))
BEGIN
  UPDATE t_t_Cart c JOIN JSON_TABLE(IFNULL(t_type_iId, '[]'), '$[*]' COLUMNS(Id INT PATH '$.Id')) j ON j.Id = c.iTransId
  SET c.bDeleted = 1, c.iModifiedBy = `User`, c.dModifiedOn = NOW() WHERE c.bDeleted = 0;
  SET OutId = ROW_COUNT();
  SET OutMsg = IF(OutId > 0, 'Cart item(s) deleted successfully', 'Cart item(s) not found');
END //

DELIMITER ;

-- ===== Documents =====
-- RFQ/PO workbooks and the PO print read 50's tables (t_t_RFQHd/B, t_t_POHd/B, t_t_QuotationHd/B,
-- t_t_Atc, fn_t_UserVendor), 40's t_m_Vendor and 30's t_m_Product/t_m_Master. A vendor login sees
-- what 50's summaries show it: open RFQs (or those it quoted for) and its own confirmed orders.

-- The company contact block of the PO workbook and print, per business entity (0: every other).
CREATE TABLE IF NOT EXISTS t_m_CompanyContact (
  BE INT NOT NULL PRIMARY KEY,
  Address VARCHAR(500) NULL,
  Telephone VARCHAR(50) NULL,
  Email VARCHAR(256) NULL,
  Website VARCHAR(256) NULL
);

-- Import field map: the staging column (sTblCol) each workbook column heading (sExlCol) fills,
-- by DocType (2 RFQ) and section (1 header, 2 item, 3 footer); sUser and sRFQNo are set by the code.
CREATE TABLE IF NOT EXISTS t_s_ImpFld (
  iDocType INT NOT NULL,
  iSection INT NOT NULL,
  iOrder INT NOT NULL,
  sTblCol VARCHAR(50) NOT NULL,
  sExlCol VARCHAR(100) NULL,
  PRIMARY KEY (iDocType, iSection, iOrder)
);

INSERT IGNORE INTO t_s_ImpFld (iDocType, iSection, iOrder, sTblCol, sExlCol) VALUES
  (2, 2, 1, 'sUser', NULL), (2, 2, 2, 'sRFQNo', NULL), (2, 2, 3, 'sSlNo', 'No'), (2, 2, 4, 'sItem', 'Item'),
  (2, 2, 5, 'sPartNo', 'PartNo'), (2, 2, 6, 'sDescription', 'Description'), (2, 2, 7, 'sManufacturer', 'Manufacturer'),
  (2, 2, 8, 'sModel', 'Model'), (2, 2, 9, 'sType', 'Type'), (2, 2, 10, 'sUOM', 'UOM'), (2, 2, 11, 'sReqQty', 'ReqQty'),
  (2, 2, 12, 'sOfferedQty', 'OfferedQty'), (2, 2, 13, 'sUnitPrice', 'UnitPrice'), (2, 2, 14, 'sGross', 'Gross'),
  (2, 2, 15, 'sDiscount', 'Discount'), (2, 2, 16, 'sDiscountAmount', 'DiscountAmount'), (2, 2, 17, 'sNet', 'Net'),
  (2, 2, 18, 'sAttachment', 'Attachment'), (2, 2, 19, 'sComments', 'Comments'), (2, 2, 20, 'sRemarks', 'Remarks'),
  (2, 2, 21, 'sDeliveryDate', 'DeliveryDate');

-- Item rows of an RFQ workbook as read, one set per user (sUser), cleared before each read.
CREATE TABLE IF NOT EXISTS t_RFQB_IMP (
  iId INT AUTO_INCREMENT PRIMARY KEY,
  sUser VARCHAR(20) NOT NULL,
  sRFQNo VARCHAR(30) NULL,
  sSlNo VARCHAR(20) NULL, sItem VARCHAR(500) NULL, sPartNo VARCHAR(200) NULL, sDescription VARCHAR(500) NULL,
  sManufacturer VARCHAR(200) NULL, sModel VARCHAR(200) NULL, sType VARCHAR(200) NULL, sUOM VARCHAR(100) NULL,
  sReqQty VARCHAR(50) NULL, sOfferedQty VARCHAR(50) NULL, sUnitPrice VARCHAR(50) NULL, sGross VARCHAR(50) NULL,
  sDiscount VARCHAR(50) NULL, sDiscountAmount VARCHAR(50) NULL, sNet VARCHAR(50) NULL, sAttachment VARCHAR(1000) NULL,
  sComments VARCHAR(500) NULL, sRemarks VARCHAR(500) NULL, sDeliveryDate VARCHAR(50) NULL,
  KEY (sUser)
);

DELIMITER //

-- A number as a workbook cell shows it ('1,250.00'); NULL when blank.
CREATE OR REPLACE FUNCTION fn_t_ImpDecimal(pText VARCHAR(50)) RETURNS DECIMAL(18,4) DETERMINISTIC
  RETURN CAST(NULLIF(REPLACE(TRIM(pText), ',', ''), '') AS DECIMAL(18,4)) //

DELIMITER ;

-- Staged rows matched to their RFQ line (by RFQ number and line number), in quotation-line form.
CREATE OR REPLACE VIEW v_t_RFQImp AS
SELECT i.sUser, r.Id AS RFQId, r.DocNo AS RFQNo, rb.Id AS RFQBodyId, rb.SlNo AS Slno, rb.Product, p.Name AS ProductName,
  rb.PartNo, rb.Description, rb.Manufacturer, rb.Model, rb.MakeType AS Type, rb.UOM, rb.ReqQty AS RequiredQty,
  fn_t_ImpDecimal(i.sOfferedQty) AS OfferedQty, fn_t_ImpDecimal(i.sUnitPrice) AS UnitPrice,
  ROUND(fn_t_ImpDecimal(i.sOfferedQty) * fn_t_ImpDecimal(i.sUnitPrice), 4) AS Gross,
  fn_t_ImpDecimal(i.sDiscount) AS Discount, fn_t_ImpDecimal(i.sDiscountAmount) AS DiscountAmount,
  NULLIF(i.sRemarks, '') AS Remarks, rb.Comments, NULLIF(i.sDeliveryDate, '') AS DeliveryDate
FROM t_RFQB_IMP i
JOIN t_t_RFQHd r ON r.DocNo = i.sRFQNo AND r.IsDeleted = 0
JOIN t_t_RFQB rb ON rb.HeaderId = r.Id AND rb.SlNo = i.sSlNo
LEFT JOIN t_m_Product p ON p.Id = rb.Product;

DELIMITER //

CREATE OR REPLACE PROCEDURE ssp_ImpFld_GT(IN DocType INT, IN UserId INT, IN EntityId INT)
BEGIN
  SELECT f.sTblCol, f.sExlCol, f.iSection FROM t_s_ImpFld f WHERE f.iDocType = DocType ORDER BY f.iSection, f.iOrder;
END //

CREATE OR REPLACE PROCEDURE ssp_ImpData_DL(IN DocType INT, IN UserId INT, IN EntityId INT)
BEGIN
  IF DocType = 2 THEN
    DELETE FROM t_RFQB_IMP WHERE sUser = UserId;
  END IF;
END //

-- The read lines of the caller's workbook as quotation lines (QuotationBody columns) to fill a
-- quotation with; nothing when no line matches an RFQ line.
CREATE OR REPLACE PROCEDURE ssp_t_RFQBody_IMP(IN `User` INT)
BEGIN
  IF EXISTS (SELECT 1 FROM v_t_RFQImp v WHERE v.sUser = `User`) THEN
    SELECT 0 AS BodyId, v.RFQId, v.RFQNo, v.Slno, v.Product, v.ProductName, v.PartNo, v.Description, v.Manufacturer, v.Model,
      v.Type, v.UOM, v.RequiredQty, v.OfferedQty, v.UnitPrice, v.Gross, v.Discount, v.DiscountAmount, v.Remarks, v.Comments,
      v.DeliveryDate
    FROM v_t_RFQImp v WHERE v.sUser = `User` ORDER BY v.Slno;
  END IF;
END //

-- The caller's (a vendor login's) workbook becomes its draft quotation for the RFQ, through 50's
-- ssp_t_Quotation_AM (DocRef = the stored workbook). OutId = the quotation's id, and its lines;
-- 0 when no line matches an RFQ line or the login is no approved vendor; -1 as ssp_t_Quotation_AM.
CREATE OR REPLACE PROCEDURE ssp_t_RFQ_IMP(IN ExcelName VARCHAR(260), IN `User` INT, OUT OutId BIGINT, OUT OutMsg VARCHAR(255))
proc: BEGIN
  DECLARE vRFQ INT;
  DECLARE vBody LONGTEXT;
  SELECT MIN(v.RFQId), JSON_ARRAYAGG(JSON_OBJECT('Slno', v.Slno, 'Product', v.Product, 'PartNo', v.PartNo,
      'Description', v.Description, 'Manufacturer', v.Manufacturer, 'Model', v.Model, 'Type', v.Type, 'UOM', v.UOM,
      'RequiredQty', v.RequiredQty, 'OfferedQty', v.OfferedQty, 'UnitPrice', v.UnitPrice, 'Discount', v.Discount,
      'DiscountAmount', v.DiscountAmount, 'Remarks', v.Remarks, 'Comments', v.Comments, 'DeliveryDate', v.DeliveryDate))
    INTO vRFQ, vBody
  FROM v_t_RFQImp v WHERE v.sUser = `User`;
  IF vRFQ IS NULL THEN
    SET OutId = 0, OutMsg = CONCAT('No line of RFQ ', IFNULL((SELECT MIN(i.sRFQNo) FROM t_RFQB_IMP i WHERE i.sUser = `User`), ''), ' found in the workbook');
    LEAVE proc;
  END IF;
  CALL ssp_t_Quotation_AM(0, vRFQ, NULL, NULL, NOW(), ExcelName, NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL,
    NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL, 1, NULL, NULL, vBody, NULL, `User`, OutId, OutMsg);
  IF OutId > 0 THEN
    SELECT b.Id AS BodyId, b.Slno, b.Product, p.Name AS ProductName, b.RequiredQty, b.OfferedQty, b.UnitPrice, b.Gross,
      b.Discount, b.DiscountAmount, b.Remarks, b.DeliveryDate
    FROM t_t_QuotationB b LEFT JOIN t_m_Product p ON p.Id = b.Product WHERE b.HeaderId = OutId ORDER BY b.Slno;
  END IF;
END //

-- RFQ workbook: RS0 header placeholders, RS1 item rows, RS2 footer placeholders (from the vendor
-- login's quotation, if any; taxRate as a fraction for the sheet's percent cell).
CREATE OR REPLACE PROCEDURE ssp_t_RFQ_DW(IN HeaderId INT, IN BE INT, IN `User` INT)
BEGIN
  DECLARE vVendor INT DEFAULT fn_t_UserVendor(`User`);
  DECLARE vId INT;
  SELECT r.Id INTO vId FROM t_t_RFQHd r WHERE r.Id = HeaderId AND r.IsDeleted = 0 AND (IFNULL(BE, 0) = 0 OR r.BE = BE)
    AND (vVendor IS NULL OR r.Status = 1 OR EXISTS (SELECT 1 FROM t_t_QuotationHd q WHERE q.HeaderId = r.Id AND q.Vendor = vVendor));
  SELECT r.DocNo AS RFQNo, DATE_FORMAT(r.`Date`, '%Y-%m-%d') AS RFQDate, h.DocNo AS PrNo,
    IFNULL(DATE_FORMAT(r.SubmisionDeadLine, '%Y-%m-%d %H:%i'), '') AS Deadline, IFNULL(v.CompanyName, '') AS Vendor
  FROM t_t_RFQHd r JOIN t_t_PRHd h ON h.Id = r.PRHeaderId LEFT JOIN t_m_Vendor v ON v.Id = vVendor WHERE r.Id = vId;
  SELECT b.SlNo AS `No`, p.Name AS Item, pn.Name AS PartNo, b.Description, mf.Name AS Manufacturer, md.Name AS Model,
    mt.Name AS `Type`, un.Name AS UOM, b.ReqQty,
    (SELECT GROUP_CONCAT(a.FileName ORDER BY a.SlNo SEPARATOR ', ') FROM t_t_Atc a
     WHERE a.Type = 2 AND ((a.DocType = 2 AND a.TransId = b.HeaderId AND a.TransdtId = b.Id)
       OR (a.DocType = 1 AND a.TransId = r.PRHeaderId AND a.TransdtId = b.PRBodyId))) AS Attachment,
    b.Comments, DATE_FORMAT(b.DeliveryDate, '%Y-%m-%d') AS DeliveryDate
  FROM t_t_RFQB b JOIN t_t_RFQHd r ON r.Id = b.HeaderId
  LEFT JOIN t_m_Product p ON p.Id = b.Product LEFT JOIN t_m_Master pn ON pn.Id = b.PartNo
  LEFT JOIN t_m_Master mf ON mf.Id = b.Manufacturer LEFT JOIN t_m_Master md ON md.Id = b.Model
  LEFT JOIN t_m_Master mt ON mt.Id = b.MakeType LEFT JOIN t_m_Master un ON un.Id = b.UOM
  WHERE b.HeaderId = vId ORDER BY b.SlNo;
  SELECT IFNULL(q.TaxRate, 0) / 100 AS taxRate, IFNULL(q.Shipping, 0) AS shipping, IFNULL(q.Other, 0) AS Other
  FROM (SELECT vId AS Id) x
  LEFT JOIN t_t_QuotationHd q ON q.HeaderId = x.Id AND q.Vendor = vVendor AND q.IsDeleted = 0
  WHERE x.Id IS NOT NULL;
END //

-- A purchase order for its workbook and print: RS0 header, RS1 lines, RS2 totals and the company
-- contact block.
CREATE OR REPLACE PROCEDURE ssp_t_PO_Doc(IN pId INT)
BEGIN
  SELECT p.DocNo AS PONo, DATE_FORMAT(p.`Date`, '%Y-%m-%d') AS PODate, v.CompanyName AS Vendor, IFNULL(v.Email, '') AS VendorEmail,
    IFNULL(v.Phone, '') AS VendorPhone, IFNULL(q.DocNo, '') AS QuotationNo, IFNULL(h.DocNo, '') AS PrNo,
    IFNULL(cu.Name, '') AS Currency, IFNULL(p.PaymentTerms, '') AS PaymentTerms, IFNULL(p.WarrantyTerms, '') AS WarrantyTerms,
    IFNULL(p.Incoterms, '') AS Incoterms, IFNULL(p.DeliveryLocation, '') AS DeliveryLocation,
    IFNULL(p.DeliveryTime, '') AS DeliveryTime, IFNULL(p.DocRef, '') AS DocRef, IFNULL(p.OtherDetails, '') AS OtherDetails
  FROM t_t_POHd p JOIN t_m_Vendor v ON v.Id = p.Vendor LEFT JOIN t_t_QuotationHd q ON q.Id = p.QuotationId
  LEFT JOIN t_t_PRHd h ON h.Id = p.PRHeaderId LEFT JOIN t_m_Master cu ON cu.Id = p.Currency
  WHERE p.Id = pId;
  SELECT b.Slno, pr.Name AS Item, pn.Name AS PartNo, b.Description, mf.Name AS Manufacturer, md.Name AS Model,
    mt.Name AS `Type`, un.Name AS UOM, IFNULL(b.AcceptanceQty, 0) AS Qty, IFNULL(b.UnitPrice, 0) AS UnitPrice,
    IFNULL(b.Gross, 0) AS GrossValue
  FROM t_t_POB b LEFT JOIN t_m_Product pr ON pr.Id = b.Product LEFT JOIN t_m_Master pn ON pn.Id = b.PartNo
  LEFT JOIN t_m_Master mf ON mf.Id = b.Manufacturer LEFT JOIN t_m_Master md ON md.Id = b.Model
  LEFT JOIN t_m_Master mt ON mt.Id = b.Type LEFT JOIN t_m_Master un ON un.Id = b.UOM
  WHERE b.HeaderId = pId ORDER BY b.Slno;
  SELECT IFNULL(p.Gross, 0) AS Gross, IFNULL(p.TaxRate, 0) / 100 AS taxRate, IFNULL(p.Tax, 0) AS tax,
    IFNULL(p.Shipping, 0) AS Shipping, IFNULL(p.Other, 0) AS Other, IFNULL(p.NetValue, 0) AS Net,
    IFNULL(c.Address, '') AS Address, IFNULL(c.Telephone, '') AS Telephone, IFNULL(c.Email, '') AS Email,
    IFNULL(c.Website, '') AS Website
  FROM t_t_POHd p LEFT JOIN t_m_CompanyContact c ON c.BE = IFNULL(p.BE, 0) WHERE p.Id = pId;
END //

CREATE OR REPLACE PROCEDURE ssp_t_PO_DW(IN HeaderId INT, IN BE INT, IN `User` INT)
BEGIN
  DECLARE vVendor INT DEFAULT fn_t_UserVendor(`User`);
  DECLARE vId INT;
  SELECT p.Id INTO vId FROM t_t_POHd p WHERE p.Id = HeaderId AND p.IsDeleted = 0 AND (IFNULL(BE, 0) = 0 OR p.BE = BE)
    AND (vVendor IS NULL OR (p.Vendor = vVendor AND p.Status = 4));
  IF vId IS NOT NULL THEN
    CALL ssp_t_PO_Doc(vId);
  END IF;
END //

-- The PO print's data sets DataSet1..3 (as ssp_t_PO_DW); nothing when the order is not there.
CREATE OR REPLACE PROCEDURE ssp_t_PO_PrintGT(IN Id INT, IN BE INT, IN `User` INT, IN ChannelId INT)
BEGIN
  CALL ssp_t_PO_DW(Id, BE, `User`);
END //

DELIMITER ;
