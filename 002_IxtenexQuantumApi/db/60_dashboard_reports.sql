-- Notifications, the dashboard and the reports (read from the transactions of 50 and the vendors of 40).
--   t_d_Notification one row a recipient (UserId) and event; NotificationType: the DocType number for
--                    documents, 7 for a vendor registration; TransId the document's (vendor's) id.
--                    IsRead: seen (RSPNew); IsResponded: dealt with (RSP).

CREATE TABLE IF NOT EXISTS t_d_NotificationType (
  Id INT NOT NULL PRIMARY KEY,
  Name VARCHAR(100) NOT NULL
);

CREATE TABLE IF NOT EXISTS t_d_Notification (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  NotificationType INT NOT NULL,
  TransId INT NOT NULL,
  UserId INT NOT NULL,
  BE INT NULL,
  Message VARCHAR(500) NOT NULL,
  IsRead TINYINT(1) NOT NULL DEFAULT 0,
  IsResponded TINYINT(1) NOT NULL DEFAULT 0,
  CreatedBy INT NULL,
  CreatedOn DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  KEY ix_t_d_Notification_User (UserId, IsResponded)
);

INSERT IGNORE INTO t_d_NotificationType (Id, Name) VALUES
  (1, 'Purchase Request'), (2, 'RFQ'), (3, 'Quotation'), (4, 'Purchase Order'), (6, 'Purchase Invoice'),
  (7, 'Vendor Registration');

DELIMITER //

-- The caller's notifications, newest first: GT those not dealt with, of one Type (0: every type);
-- GTNew every one.
CREATE OR REPLACE PROCEDURE ssp_d_Notification_List(IN pType INT, IN pBE INT, IN pUser INT, IN pAll INT)
  SELECT n.Id, n.NotificationType, t.Name AS NotificationName, n.TransId, n.Message, n.IsRead, n.IsResponded, n.CreatedOn
  FROM t_d_Notification n LEFT JOIN t_d_NotificationType t ON t.Id = n.NotificationType
  WHERE n.UserId = pUser AND (pAll = 1 OR n.IsResponded = 0) AND (IFNULL(pType, 0) = 0 OR n.NotificationType = pType)
    AND (n.BE IS NULL OR IFNULL(pBE, 0) = 0 OR n.BE = pBE)
  ORDER BY n.CreatedOn DESC, n.Id DESC //

CREATE OR REPLACE PROCEDURE ssp_d_Notification_GT(IN Type INT, IN BE INT, IN ChannelId INT, IN `User` INT)
  CALL ssp_d_Notification_List(Type, BE, `User`, 0) //

CREATE OR REPLACE PROCEDURE ssp_d_Notification_GTNew(IN BE INT, IN ChannelId INT, IN `User` INT)
  CALL ssp_d_Notification_List(0, BE, `User`, 1) //

-- Marks the caller's notifications of a type (and TransId, unless 0) dealt with (pRespond 1) or read.
-- OutId = the newest one marked; 0 when there is none.
CREATE OR REPLACE PROCEDURE ssp_d_Notification_Mark(IN pTransId INT, IN pBE INT, IN pType INT, IN pUser INT, IN pRespond INT,
  OUT OutId BIGINT, OUT OutMsg VARCHAR(500))
BEGIN
  CREATE OR REPLACE TEMPORARY TABLE tmp_d_Ids AS SELECT n.Id FROM t_d_Notification n
  WHERE n.UserId = pUser AND n.NotificationType = pType AND (IFNULL(pTransId, 0) = 0 OR n.TransId = pTransId)
    AND IF(pRespond = 1, n.IsResponded, n.IsRead) = 0 AND (n.BE IS NULL OR IFNULL(pBE, 0) = 0 OR n.BE = pBE);
  UPDATE t_d_Notification n JOIN tmp_d_Ids i ON i.Id = n.Id SET n.IsRead = 1, n.IsResponded = GREATEST(n.IsResponded, pRespond);
  SELECT IFNULL(MAX(i.Id), 0) INTO OutId FROM tmp_d_Ids i;
  SET OutMsg = IF(OutId > 0, IF(pRespond = 1, 'Notification updated successfully', 'Notification status updated successfully'),
    'Notification not found');
  DROP TEMPORARY TABLE tmp_d_Ids;
END //

CREATE OR REPLACE PROCEDURE ssp_d_Notification_RSP(IN TransId INT, IN BE INT, IN NotificationType INT, IN `User` INT,
  IN ChannelId INT, OUT OutId BIGINT, OUT OutMsg VARCHAR(500))
  CALL ssp_d_Notification_Mark(TransId, BE, NotificationType, `User`, 1, OutId, OutMsg) //

CREATE OR REPLACE PROCEDURE ssp_d_Notification_RSPNew(IN TransId INT, IN BE INT, IN NotificationType INT, IN `User` INT,
  IN ChannelId INT, OUT OutId BIGINT, OUT OutMsg VARCHAR(500))
  CALL ssp_d_Notification_Mark(TransId, BE, NotificationType, `User`, 0, OutId, OutMsg) //

-- The dashboard as one JSON text: the documents dated FromDate..ToDate by type and status, the value
-- of the approved and confirmed orders, vendors awaiting approval and the caller's unread notifications.
CREATE OR REPLACE PROCEDURE ssp_d_Dashboard_GT(IN FromDate DATETIME, IN ToDate DATETIME, IN `User` INT, IN ChannelId INT, IN BE INT)
  SELECT JSON_OBJECT('FromDate', DATE(FromDate), 'ToDate', DATE(ToDate),
    'Documents', JSON_QUERY(IFNULL((SELECT JSON_ARRAYAGG(JSON_OBJECT('DocType', x.DocType, 'Name', t.Name, 'Status', x.Status, 'Count', x.N) ORDER BY x.DocType, x.Status)
      FROM (SELECT d.DocType, d.Status, COUNT(*) AS N FROM v_t_Document d
        WHERE d.`Date` BETWEEN DATE(FromDate) AND DATE(ToDate) AND (IFNULL(BE, 0) = 0 OR d.BE = BE) GROUP BY d.DocType, d.Status) x
      JOIN t_m_DocType t ON t.DocType = x.DocType), '[]'), '$'),
    'OrderValue', (SELECT IFNULL(SUM(p.NetValue), 0) FROM t_t_POHd p WHERE p.IsDeleted = 0 AND p.Status IN (1, 4)
      AND p.`Date` BETWEEN DATE(FromDate) AND DATE(ToDate) AND (IFNULL(BE, 0) = 0 OR p.BE = BE)),
    'VendorsPendingApproval', (SELECT COUNT(*) FROM t_m_Vendor v WHERE v.Status = 0 AND v.IsDeleted = 0),
    'UnreadNotifications', (SELECT COUNT(*) FROM t_d_Notification n WHERE n.UserId = `User` AND n.IsRead = 0)) AS Dashboard //

-- ===== Reports =====
-- Each report fills tmp_r_Report (RowNo first, in report order); ssp_r_Page answers the page (PageNo
-- from 1, PageSize 0: every row) and TotalRows/TotalPages. Rows are dated FromDate..ToDate; BE 0, a
-- NULL or 0 filter and Status 0 mean every one; Search looks in the document number or vendor name.
CREATE OR REPLACE PROCEDURE ssp_r_Page(IN pPageNo INT, IN pPageSize INT)
BEGIN
  DECLARE vTotal INT;
  DECLARE vSize INT DEFAULT IF(IFNULL(pPageSize, 0) > 0, pPageSize, NULL);
  DECLARE vFrom INT DEFAULT (GREATEST(IFNULL(pPageNo, 1), 1) - 1) * IFNULL(vSize, 0);
  SELECT COUNT(*) INTO vTotal FROM tmp_r_Report;
  SELECT * FROM tmp_r_Report r WHERE r.RowNo > vFrom AND (vSize IS NULL OR r.RowNo <= vFrom + vSize) ORDER BY r.RowNo;
  SELECT vTotal AS TotalRows, IF(vSize IS NULL, IF(vTotal > 0, 1, 0), CEIL(vTotal / vSize)) AS TotalPages;
  DROP TEMPORARY TABLE tmp_r_Report;
END //

-- Purchase requests; pPosting adds their posting to Focus.
CREATE OR REPLACE PROCEDURE ssp_r_PRRows(IN pFrom DATETIME, IN pTo DATETIME, IN pBE INT, IN pSearch VARCHAR(200), IN pStatus INT,
  IN pPosting INT)
  CREATE OR REPLACE TEMPORARY TABLE tmp_r_Report AS
  SELECT ROW_NUMBER() OVER (ORDER BY h.`Date` DESC, h.Id DESC) AS RowNo, h.Id, h.DocNo, h.`Date`, dp.Name AS DepartmentName,
    ru.UserName AS RequestedbyName, (SELECT COUNT(*) FROM t_t_PRB b WHERE b.HeaderId = h.Id) AS Items, r.DocNo AS RFQNo, h.Status,
    ELT(h.Status + 1, 'Draft', 'Submitted', 'Ordered') AS StatusName, IF(pPosting, h.Posted, NULL) AS Posted,
    IF(pPosting, h.PostedOn, NULL) AS PostedOn
  FROM t_t_PRHd h LEFT JOIN t_m_Master dp ON dp.Id = h.Department LEFT JOIN t_s_User ru ON ru.Id = IFNULL(h.Requestedby, h.CreatedBy)
  LEFT JOIN t_t_RFQHd r ON r.PRHeaderId = h.Id AND r.IsDeleted = 0
  WHERE h.IsDeleted = 0 AND h.`Date` BETWEEN DATE(pFrom) AND DATE(pTo) AND (IFNULL(pBE, 0) = 0 OR h.BE = pBE)
    AND (IFNULL(pStatus, 0) = 0 OR h.Status = pStatus) AND h.DocNo LIKE CONCAT('%', IFNULL(pSearch, ''), '%') //

CREATE OR REPLACE PROCEDURE ssp_r_PR(IN FromDate DATETIME, IN ToDate DATETIME, IN PageNo INT, IN PageSize INT, IN BE INT,
  IN Search VARCHAR(200), IN Status INT, IN `User` INT)
BEGIN
  CALL ssp_r_PRRows(FromDate, ToDate, BE, Search, Status, 0);
  CALL ssp_r_Page(PageNo, PageSize);
END //

CREATE OR REPLACE PROCEDURE ssp_r_Pr_Posting(IN FromDate DATETIME, IN ToDate DATETIME, IN PageNo INT, IN PageSize INT, IN BE INT,
  IN Search VARCHAR(200), IN Status INT, IN `User` INT)
BEGIN
  CALL ssp_r_PRRows(FromDate, ToDate, BE, Search, Status, 1);
  CALL ssp_r_Page(PageNo, PageSize);
END //

-- RFQs with the quotations received (Vendor: those the vendor quoted for).
CREATE OR REPLACE PROCEDURE ssp_r_RFQ(IN FromDate DATETIME, IN ToDate DATETIME, IN PageNo INT, IN PageSize INT, IN BE INT,
  IN Search VARCHAR(200), IN PR INT, IN Vendor INT, IN Status INT, IN `User` INT, IN ChannelId INT)
BEGIN
  CREATE OR REPLACE TEMPORARY TABLE tmp_r_Report AS
  SELECT ROW_NUMBER() OVER (ORDER BY r.`Date` DESC, r.Id DESC) AS RowNo, r.Id, r.DocNo, r.`Date`, h.DocNo AS PrNo, r.SubmisionDeadLine,
    (SELECT COUNT(*) FROM t_t_QuotationHd q WHERE q.HeaderId = r.Id AND q.IsDeleted = 0 AND q.Status > 0) AS Quotations,
    r.Status, ELT(r.Status, 'Open', 'Closed') AS StatusName
  FROM t_t_RFQHd r LEFT JOIN t_t_PRHd h ON h.Id = r.PRHeaderId
  WHERE r.IsDeleted = 0 AND r.`Date` BETWEEN DATE(FromDate) AND DATE(ToDate) AND (IFNULL(BE, 0) = 0 OR r.BE = BE)
    AND (IFNULL(PR, 0) = 0 OR r.PRHeaderId = PR) AND (IFNULL(Status, 0) = 0 OR r.Status = Status)
    AND (IFNULL(Vendor, 0) = 0 OR EXISTS (SELECT 1 FROM t_t_QuotationHd q WHERE q.HeaderId = r.Id AND q.Vendor = Vendor))
    AND r.DocNo LIKE CONCAT('%', IFNULL(Search, ''), '%');
  CALL ssp_r_Page(PageNo, PageSize);
END //

-- Current quotations (Revision: only those at that revision). A vendor's login sees its own.
CREATE OR REPLACE PROCEDURE ssp_r_Quotation(IN FromDate DATETIME, IN ToDate DATETIME, IN PageNo INT, IN PageSize INT, IN BE INT,
  IN Search VARCHAR(200), IN Quotation INT, IN Vendor INT, IN Status INT, IN Revision INT, IN `User` INT, IN ChannelId INT)
BEGIN
  CREATE OR REPLACE TEMPORARY TABLE tmp_r_Report AS
  SELECT ROW_NUMBER() OVER (ORDER BY q.CreatedOn DESC, q.Id DESC) AS RowNo, q.Id, q.DocNo, IFNULL(q.`Date`, DATE(q.CreatedOn)) AS `Date`, q.RFQNo, q.PrNo,
    v.CompanyName AS VendorName, q.Revision, q.Currency, q.Gross, q.NetValue, q.Status,
    ELT(q.Status + 1, 'Draft', 'Submitted', 'Approved', 'Rejected', 'Under negotiation', 'Awarded') AS StatusName
  FROM t_t_QuotationHd q LEFT JOIN t_m_Vendor v ON v.Id = q.Vendor
  WHERE q.IsDeleted = 0 AND IFNULL(q.`Date`, DATE(q.CreatedOn)) BETWEEN DATE(FromDate) AND DATE(ToDate) AND (IFNULL(BE, 0) = 0 OR q.BE = BE)
    AND (IFNULL(Quotation, 0) = 0 OR q.Id = Quotation) AND (IFNULL(Vendor, 0) = 0 OR q.Vendor = Vendor)
    AND (IFNULL(Status, 0) = 0 OR q.Status = Status) AND (Revision IS NULL OR q.Revision = Revision)
    AND q.Vendor = IFNULL(fn_t_UserVendor(`User`), q.Vendor)
    AND CONCAT(q.DocNo, ' ', IFNULL(v.CompanyName, '')) LIKE CONCAT('%', IFNULL(Search, ''), '%');
  CALL ssp_r_Page(PageNo, PageSize);
END //

-- Orders (pStatement: the approved and confirmed ones up to pTo, vendor by vendor, with the running
-- total as Balance). A vendor's login sees its own.
CREATE OR REPLACE PROCEDURE ssp_r_PORows(IN pFrom DATETIME, IN pTo DATETIME, IN pBE INT, IN pSearch VARCHAR(200), IN pPO INT,
  IN pVendor INT, IN pStatus INT, IN pUser INT, IN pStatement INT)
  CREATE OR REPLACE TEMPORARY TABLE tmp_r_Report AS
  SELECT ROW_NUMBER() OVER (ORDER BY IF(pStatement, v.CompanyName, NULL), IF(pStatement, p.`Date`, NULL), p.`Date` DESC, p.Id) AS RowNo,
    p.Id, p.DocNo, p.`Date`, q.DocNo AS QuotationNo, p.Vendor, v.CompanyName AS VendorName, p.Currency, p.NetValue, p.Status,
    ELT(p.Status + 1, 'Draft', 'Approved', 'Rejected', 'Cancelled', 'Confirmed') AS StatusName, p.Amendment,
    (SELECT COUNT(*) FROM t_t_PI i WHERE i.POId = p.Id) AS Invoices,
    IF(pStatement, SUM(IFNULL(p.NetValue, 0)) OVER (PARTITION BY p.Vendor ORDER BY p.`Date`, p.Id), NULL) AS Balance
  FROM t_t_POHd p LEFT JOIN t_t_QuotationHd q ON q.Id = p.QuotationId LEFT JOIN t_m_Vendor v ON v.Id = p.Vendor
  WHERE p.IsDeleted = 0 AND p.`Date` BETWEEN DATE(IFNULL(pFrom, '1900-01-01')) AND DATE(pTo) AND (IFNULL(pBE, 0) = 0 OR p.BE = pBE)
    AND (IFNULL(pPO, 0) = 0 OR p.Id = pPO) AND (IFNULL(pVendor, 0) = 0 OR p.Vendor = pVendor)
    AND (IFNULL(pStatus, 0) = 0 OR p.Status = pStatus) AND (pStatement = 0 OR p.Status IN (1, 4))
    AND p.Vendor = IFNULL(fn_t_UserVendor(pUser), p.Vendor)
    AND CONCAT(p.DocNo, ' ', IFNULL(v.CompanyName, '')) LIKE CONCAT('%', IFNULL(pSearch, ''), '%') //

CREATE OR REPLACE PROCEDURE ssp_r_PO(IN FromDate DATETIME, IN ToDate DATETIME, IN PageNo INT, IN PageSize INT, IN BE INT,
  IN Search VARCHAR(200), IN PO INT, IN Vendor INT, IN Status INT, IN `User` INT, IN ChannelId INT)
BEGIN
  CALL ssp_r_PORows(FromDate, ToDate, BE, Search, PO, Vendor, Status, `User`, 0);
  CALL ssp_r_Page(PageNo, PageSize);
END //

CREATE OR REPLACE PROCEDURE ssp_r_VendorStatement(IN Vendor INT, IN ToDate DATETIME, IN PageNo INT, IN PageSize INT, IN BE INT,
  IN Search VARCHAR(200), IN `User` INT, IN ChannelId INT)
BEGIN
  CALL ssp_r_PORows(NULL, ToDate, BE, Search, NULL, Vendor, NULL, `User`, 1);
  CALL ssp_r_Page(PageNo, PageSize);
END //

-- What was done to documents and vendors, read from their own stamps: Actions (t_s_Action) 2 Add
-- (created), 3 Edit (last change), 5 Approve (the last decision).
CREATE OR REPLACE PROCEDURE ssp_r_log(IN FromDate DATETIME, IN ToDate DATETIME, IN PageNo INT, IN PageSize INT, IN BE INT,
  IN Search VARCHAR(200), IN DocType INT, IN Actions INT, IN SelectedUser INT, IN `User` INT, IN ChannelId INT)
BEGIN
  CREATE OR REPLACE TEMPORARY TABLE tmp_r_Report AS
  SELECT ROW_NUMBER() OVER (ORDER BY l.ActionOn DESC, l.DocType, l.TransId) AS RowNo, l.DocType, d.Name AS DocName, l.TransId,
    l.DocNo, l.Action, a.Name AS ActionName, l.UserId, u.UserName, l.ActionOn
  FROM (SELECT 1 AS DocType, h.Id AS TransId, h.DocNo, h.BE, 2 AS Action, h.CreatedBy AS UserId, h.CreatedOn AS ActionOn FROM t_t_PRHd h
    UNION ALL SELECT 1, h.Id, h.DocNo, h.BE, 3, h.ModifiedBy, h.ModifiedOn FROM t_t_PRHd h
    UNION ALL SELECT 3, q.Id, q.DocNo, q.BE, 2, q.CreatedBy, q.CreatedOn FROM t_t_QuotationHd q
    UNION ALL SELECT 3, q.Id, q.DocNo, q.BE, 3, q.ModifiedBy, q.ModifiedOn FROM t_t_QuotationHd q
    UNION ALL SELECT 3, q.Id, q.DocNo, q.BE, 5, q.AuthBy, q.AuthOn FROM t_t_QuotationHd q
    UNION ALL SELECT 4, p.Id, p.DocNo, p.BE, 2, p.CreatedBy, p.CreatedOn FROM t_t_POHd p
    UNION ALL SELECT 4, p.Id, p.DocNo, p.BE, 3, p.ModifiedBy, p.ModifiedOn FROM t_t_POHd p
    UNION ALL SELECT 4, p.Id, p.DocNo, p.BE, 5, p.AuthBy, p.AuthOn FROM t_t_POHd p
    UNION ALL SELECT 0, v.Id, v.CompanyName, NULL, 2, v.CreatedBy, v.CreatedOn FROM t_m_Vendor v
    UNION ALL SELECT 0, v.Id, v.CompanyName, NULL, 5, v.ApprovedBy, v.ApprovedOn FROM t_m_Vendor v) l
  LEFT JOIN t_m_DocType d ON d.DocType = l.DocType LEFT JOIN t_s_Action a ON a.Id = l.Action LEFT JOIN t_s_User u ON u.Id = l.UserId
  WHERE DATE(l.ActionOn) BETWEEN DATE(FromDate) AND DATE(ToDate) AND (l.BE IS NULL OR IFNULL(BE, 0) = 0 OR l.BE = BE)
    AND (DocType IS NULL OR l.DocType = DocType) AND (IFNULL(Actions, 0) = 0 OR l.Action = Actions)
    AND (IFNULL(SelectedUser, 0) = 0 OR l.UserId = SelectedUser) AND l.DocNo LIKE CONCAT('%', IFNULL(Search, ''), '%');
  CALL ssp_r_Page(PageNo, PageSize);
END //

-- Documents not yet posted to Focus, of one DocType: 1 submitted requests, 4 confirmed orders,
-- 6 invoices (other types are never posted: no rows).
CREATE OR REPLACE PROCEDURE ssp_r_UnPosted(IN FromDate DATETIME, IN ToDate DATETIME, IN PageNo INT, IN PageSize INT, IN BE INT,
  IN Search VARCHAR(200), IN DocType INT, IN `User` INT)
BEGIN
  CREATE OR REPLACE TEMPORARY TABLE tmp_r_Report AS
  SELECT ROW_NUMBER() OVER (ORDER BY x.`Date` DESC, x.Id DESC) AS RowNo, x.*
  FROM (SELECT h.Id, h.DocNo, h.`Date`, NULL AS VendorName, h.BE FROM t_t_PRHd h
      WHERE DocType = 1 AND h.IsDeleted = 0 AND h.Status >= 1 AND h.Posted = 0
    UNION ALL SELECT p.Id, p.DocNo, p.`Date`, v.CompanyName, p.BE FROM t_t_POHd p LEFT JOIN t_m_Vendor v ON v.Id = p.Vendor
      WHERE DocType = 4 AND p.IsDeleted = 0 AND p.Status = 4 AND p.Posted = 0
    UNION ALL SELECT i.Id, CONCAT(p.DocNo, ' / ', i.PINo), i.PIDate, v.CompanyName, p.BE
      FROM t_t_PI i JOIN t_t_POHd p ON p.Id = i.POId LEFT JOIN t_m_Vendor v ON v.Id = p.Vendor WHERE DocType = 6 AND i.Posted = 0) x
  WHERE x.`Date` BETWEEN DATE(FromDate) AND DATE(ToDate) AND (IFNULL(BE, 0) = 0 OR x.BE = BE)
    AND CONCAT(x.DocNo, ' ', IFNULL(x.VendorName, '')) LIKE CONCAT('%', IFNULL(Search, ''), '%');
  CALL ssp_r_Page(PageNo, PageSize);
END //

DELIMITER ;
