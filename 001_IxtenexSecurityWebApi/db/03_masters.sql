-- Masters of service 001: city, country, department, employee, document types, master fields, files, customers.
-- Upserts answer a first row whose iId is the saved id, -1 (name taken) or -2 (unknown id).
CREATE TABLE IF NOT EXISTS t_m_City (iId INT AUTO_INCREMENT PRIMARY KEY, sName VARCHAR(100) NOT NULL);
CREATE TABLE IF NOT EXISTS t_m_Country (iId INT AUTO_INCREMENT PRIMARY KEY, sName VARCHAR(100) NOT NULL);
CREATE TABLE IF NOT EXISTS t_m_Department (iId INT AUTO_INCREMENT PRIMARY KEY, sName VARCHAR(100) NOT NULL);

CREATE TABLE IF NOT EXISTS t_m_DocumentType (iId INT PRIMARY KEY, sName VARCHAR(100) NOT NULL);
INSERT IGNORE INTO t_m_DocumentType (iId, sName) VALUES
    (1, 'Passport'), (2, 'National ID'), (3, 'Driving Licence'), (4, 'Resume'), (5, 'Offer Letter'), (6, 'Educational Certificate');

CREATE TABLE IF NOT EXISTS t_m_Employee (
    iId INT AUTO_INCREMENT PRIMARY KEY,
    sName VARCHAR(100) NOT NULL,
    dDob DATE,
    sAddress VARCHAR(500),
    iCityId INT,
    iCountryId INT,
    iPinCode INT,
    dDateofJoining DATE,
    iDepartmentId INT,
    nPreviousSalary DECIMAL(18,2),
    nCurrentSalary DECIMAL(18,2),
    iDepartmentRadio INT,
    bSingleCheck TINYINT(1)
);
CREATE TABLE IF NOT EXISTS t_m_EmployeeAttachment (
    iId INT AUTO_INCREMENT PRIMARY KEY,
    iEmployeeId INT NOT NULL,
    iAttachType INT,
    sRefNo VARCHAR(100),
    sFileName VARCHAR(260),
    KEY (iEmployeeId)
);
CREATE TABLE IF NOT EXISTS t_m_EmployeeDepartment (iEmployeeId INT NOT NULL, iDepartmentId INT NOT NULL, PRIMARY KEY (iEmployeeId, iDepartmentId));

-- Fields of each master (Masters enum value in iMasterId), as GET MasterField/GetMastersFields lists them.
CREATE TABLE IF NOT EXISTS t_m_MastersFields (
    iId INT PRIMARY KEY,
    iMasterId INT NOT NULL,
    sFieldName VARCHAR(100) NOT NULL,
    sCaption VARCHAR(100) NOT NULL,
    sDataType VARCHAR(20) NOT NULL,
    KEY (iMasterId)
);
INSERT IGNORE INTO t_m_MastersFields (iId, iMasterId, sFieldName, sCaption, sDataType) VALUES
    (1, 0, 'iCustomerId', 'Customer Id', 'int'), (2, 0, 'sCustomerName', 'Customer Name', 'string'),
    (3, 5, 'iProductId', 'Product Id', 'int'), (4, 5, 'sProductName', 'Product Name', 'string'), (5, 5, 'nUnitPrice', 'Unit Price', 'int'),
    (6, 10, 'iId', 'City Id', 'int'), (7, 10, 'sName', 'City', 'string'),
    (8, 11, 'iId', 'Country Id', 'int'), (9, 11, 'sName', 'Country', 'string'),
    (10, 12, 'iId', 'Department Id', 'int'), (11, 12, 'sName', 'Department', 'string');

CREATE TABLE IF NOT EXISTS t_m_File (iId INT AUTO_INCREMENT PRIMARY KEY, sFileName VARCHAR(260) NOT NULL, dCreatedDate DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP);

CREATE TABLE IF NOT EXISTS Products (iProductId INT AUTO_INCREMENT PRIMARY KEY, sProductName VARCHAR(100), nUnitPrice INT);
CREATE TABLE IF NOT EXISTS Orders (iOrderId INT AUTO_INCREMENT PRIMARY KEY, sOrderName VARCHAR(100), sOrderNo VARCHAR(50), iProductId INT);
CREATE TABLE IF NOT EXISTS Customers (iCustomerId INT AUTO_INCREMENT PRIMARY KEY, sCustomerName VARCHAR(100), iOrderId INT);

CREATE OR REPLACE VIEW View_01_CustomerDetails AS
SELECT c.iCustomerId, c.sCustomerName, o.iOrderId, o.sOrderName, o.sOrderNo, p.iProductId, p.sProductName, p.nUnitPrice
FROM Customers c LEFT JOIN Orders o ON o.iOrderId = c.iOrderId LEFT JOIN Products p ON p.iProductId = o.iProductId;

CREATE OR REPLACE VIEW View_01_Employee AS
SELECT e.iId, e.sName, e.dDob, e.sAddress, e.iCityId, c.sName AS sCity, e.iCountryId, n.sName AS sCountry, e.iPinCode,
       e.dDateofJoining, e.iDepartmentId, d.sName AS sDepartment, e.nPreviousSalary, e.nCurrentSalary, e.iDepartmentRadio, e.bSingleCheck
FROM t_m_Employee e
LEFT JOIN t_m_City c ON c.iId = e.iCityId
LEFT JOIN t_m_Country n ON n.iId = e.iCountryId
LEFT JOIN t_m_Department d ON d.iId = e.iDepartmentId;

DELIMITER //

CREATE OR REPLACE PROCEDURE xsp_m_InsCity(IN iId INT, IN sName VARCHAR(100))
BEGIN
    DECLARE vId INT DEFAULT IFNULL(iId, 0);
    IF vId > 0 AND NOT EXISTS (SELECT 1 FROM t_m_City t WHERE t.iId = vId) THEN SET vId = -2;
    ELSEIF EXISTS (SELECT 1 FROM t_m_City t WHERE t.sName = TRIM(sName) AND t.iId <> vId) THEN SET vId = -1;
    ELSEIF vId > 0 THEN UPDATE t_m_City t SET t.sName = TRIM(sName) WHERE t.iId = vId;
    ELSE INSERT INTO t_m_City (sName) VALUES (TRIM(sName)); SET vId = LAST_INSERT_ID();
    END IF;
    IF vId < 0 THEN SELECT vId AS iId; ELSE SELECT t.iId, t.sName FROM t_m_City t WHERE t.iId = vId; END IF;
END //

CREATE OR REPLACE PROCEDURE xsp_m_GetCity(IN search VARCHAR(100), IN id INT)
BEGIN
    SELECT t.iId, t.sName FROM t_m_City t
    WHERE (id IS NULL OR t.iId = id) AND (IFNULL(search, '') = '' OR t.sName LIKE CONCAT('%', search, '%'))
    ORDER BY t.sName;
END //

CREATE OR REPLACE PROCEDURE xsp_m_InsCountry(IN iId INT, IN sName VARCHAR(100))
BEGIN
    DECLARE vId INT DEFAULT IFNULL(iId, 0);
    IF vId > 0 AND NOT EXISTS (SELECT 1 FROM t_m_Country t WHERE t.iId = vId) THEN SET vId = -2;
    ELSEIF EXISTS (SELECT 1 FROM t_m_Country t WHERE t.sName = TRIM(sName) AND t.iId <> vId) THEN SET vId = -1;
    ELSEIF vId > 0 THEN UPDATE t_m_Country t SET t.sName = TRIM(sName) WHERE t.iId = vId;
    ELSE INSERT INTO t_m_Country (sName) VALUES (TRIM(sName)); SET vId = LAST_INSERT_ID();
    END IF;
    IF vId < 0 THEN SELECT vId AS iId; ELSE SELECT t.iId, t.sName FROM t_m_Country t WHERE t.iId = vId; END IF;
END //

CREATE OR REPLACE PROCEDURE xsp_m_GetCountry(IN search VARCHAR(100), IN id INT)
BEGIN
    SELECT t.iId, t.sName FROM t_m_Country t
    WHERE (id IS NULL OR t.iId = id) AND (IFNULL(search, '') = '' OR t.sName LIKE CONCAT('%', search, '%'))
    ORDER BY t.sName;
END //

CREATE OR REPLACE PROCEDURE xsp_m_InsDepartment(IN iId INT, IN sName VARCHAR(100))
BEGIN
    DECLARE vId INT DEFAULT IFNULL(iId, 0);
    IF vId > 0 AND NOT EXISTS (SELECT 1 FROM t_m_Department t WHERE t.iId = vId) THEN SET vId = -2;
    ELSEIF EXISTS (SELECT 1 FROM t_m_Department t WHERE t.sName = TRIM(sName) AND t.iId <> vId) THEN SET vId = -1;
    ELSEIF vId > 0 THEN UPDATE t_m_Department t SET t.sName = TRIM(sName) WHERE t.iId = vId;
    ELSE INSERT INTO t_m_Department (sName) VALUES (TRIM(sName)); SET vId = LAST_INSERT_ID();
    END IF;
    IF vId < 0 THEN SELECT vId AS iId; ELSE SELECT t.iId, t.sName FROM t_m_Department t WHERE t.iId = vId; END IF;
END //

CREATE OR REPLACE PROCEDURE xsp_m_GetDepartment(IN search VARCHAR(100), IN id INT)
BEGIN
    SELECT t.iId, t.sName FROM t_m_Department t
    WHERE (id IS NULL OR t.iId = id) AND (IFNULL(search, '') = '' OR t.sName LIKE CONCAT('%', search, '%'))
    ORDER BY t.sName;
END //

-- Saves the employee row of both employee upserts; OutId is the saved id, -1 (same name and birth date) or -2.
-- A NULL iDepartmentRadio/bSingleCheck keeps the stored value.
CREATE OR REPLACE PROCEDURE xsp_m_SaveEmployee(IN iId INT, IN sName VARCHAR(100), IN dDob DATE, IN sAddress VARCHAR(500), IN iCityId INT,
    IN iCountryId INT, IN iPinCode INT, IN dDateofJoining DATE, IN iDepartmentId INT, IN nPreviousSalary DECIMAL(18,2),
    IN nCurrentSalary DECIMAL(18,2), IN iDepartmentRadio INT, IN bSingleCheck TINYINT(1), OUT OutId INT)
BEGIN
    SET OutId = IFNULL(iId, 0);
    IF OutId > 0 AND NOT EXISTS (SELECT 1 FROM t_m_Employee e WHERE e.iId = OutId) THEN SET OutId = -2;
    ELSEIF EXISTS (SELECT 1 FROM t_m_Employee e WHERE e.sName = TRIM(sName) AND e.dDob <=> dDob AND e.iId <> OutId) THEN SET OutId = -1;
    ELSEIF OutId > 0 THEN
        UPDATE t_m_Employee e SET e.sName = TRIM(sName), e.dDob = dDob, e.sAddress = sAddress, e.iCityId = iCityId, e.iCountryId = iCountryId,
            e.iPinCode = iPinCode, e.dDateofJoining = dDateofJoining, e.iDepartmentId = iDepartmentId, e.nPreviousSalary = nPreviousSalary,
            e.nCurrentSalary = nCurrentSalary, e.iDepartmentRadio = IFNULL(iDepartmentRadio, e.iDepartmentRadio),
            e.bSingleCheck = IFNULL(bSingleCheck, e.bSingleCheck)
        WHERE e.iId = OutId;
    ELSE
        INSERT INTO t_m_Employee (sName, dDob, sAddress, iCityId, iCountryId, iPinCode, dDateofJoining, iDepartmentId, nPreviousSalary,
            nCurrentSalary, iDepartmentRadio, bSingleCheck)
        VALUES (TRIM(sName), dDob, sAddress, iCityId, iCountryId, iPinCode, dDateofJoining, iDepartmentId, nPreviousSalary, nCurrentSalary,
            iDepartmentRadio, bSingleCheck);
        SET OutId = LAST_INSERT_ID();
    END IF;
END //

CREATE OR REPLACE PROCEDURE xsp_m_InsEmployee(IN iId INT, IN sName VARCHAR(100), IN dDob DATE, IN sAddress VARCHAR(500), IN iCityId INT,
    IN iCountryId INT, IN iPinCode INT, IN dDateofJoining DATE, IN iDepartmentId INT, IN nPreviousSalary DECIMAL(18,2), IN nCurrentSalary DECIMAL(18,2))
BEGIN
    DECLARE vId INT;
    CALL xsp_m_SaveEmployee(iId, sName, dDob, sAddress, iCityId, iCountryId, iPinCode, dDateofJoining, iDepartmentId, nPreviousSalary,
        nCurrentSalary, NULL, NULL, vId);
    IF vId < 0 THEN SELECT vId AS iId; ELSE SELECT * FROM View_01_Employee v WHERE v.iId = vId; END IF;
END //

-- The attachment and department lists (JSON of the table-valued parameters, NULL when empty) replace the stored ones.
CREATE OR REPLACE PROCEDURE xsp_m_Ins_UP_Employee(IN iId INT, IN sName VARCHAR(100), IN dDob DATE, IN sAddress VARCHAR(500), IN iCityId INT,
    IN iCountryId INT, IN iPinCode INT, IN dDateofJoining DATE, IN iDepartmentId INT, IN nPreviousSalary DECIMAL(18,2),
    IN nCurrentSalary DECIMAL(18,2), IN iDepartmentRadio INT, IN bSingleCheck TINYINT(1), IN t_type_EMPAttachment LONGTEXT,
    IN t_type_EMPDepartment LONGTEXT)
BEGIN
    DECLARE vId INT;
    CALL xsp_m_SaveEmployee(iId, sName, dDob, sAddress, iCityId, iCountryId, iPinCode, dDateofJoining, iDepartmentId, nPreviousSalary,
        nCurrentSalary, iDepartmentRadio, bSingleCheck, vId);
    IF vId < 0 THEN
        SELECT vId AS iId;
    ELSE
        DELETE a FROM t_m_EmployeeAttachment a WHERE a.iEmployeeId = vId;
        INSERT INTO t_m_EmployeeAttachment (iEmployeeId, iAttachType, sRefNo, sFileName)
        SELECT vId, j.AttachType, j.RefNo, j.FileName
        FROM JSON_TABLE(IFNULL(t_type_EMPAttachment, '[]'), '$[*]' COLUMNS (
            AttachType INT PATH '$.AttachType', RefNo VARCHAR(100) PATH '$.RefNo', FileName VARCHAR(260) PATH '$.FileName')) j;
        DELETE d FROM t_m_EmployeeDepartment d WHERE d.iEmployeeId = vId;
        INSERT IGNORE INTO t_m_EmployeeDepartment (iEmployeeId, iDepartmentId)
        SELECT vId, j.Id FROM JSON_TABLE(IFNULL(t_type_EMPDepartment, '[]'), '$[*]' COLUMNS (Id INT PATH '$.Id')) j;
        SELECT * FROM View_01_Employee v WHERE v.iId = vId;
    END IF;
END //

CREATE OR REPLACE PROCEDURE xsp_m_GetEmployee(IN id INT)
BEGIN
    SELECT * FROM View_01_Employee v WHERE id IS NULL OR v.iId = id ORDER BY v.iId;
END //

CREATE OR REPLACE PROCEDURE xsp_m_GetDocumenttype(IN search VARCHAR(100))
BEGIN
    SELECT t.iId, t.sName FROM t_m_DocumentType t
    WHERE IFNULL(search, '') = '' OR t.sName LIKE CONCAT('%', search, '%')
    ORDER BY t.iId;
END //

-- Three result sets: the employee, its attachments (sFilePath = sPath + file name), its departments.
CREATE OR REPLACE PROCEDURE xsp_m_GetEmployeeDetails(IN iId INT, IN sPath VARCHAR(500))
BEGIN
    SELECT * FROM View_01_Employee v WHERE v.iId = iId;
    SELECT a.iId, a.iAttachType, t.sName AS sAttachType, a.sRefNo, a.sFileName, CONCAT(IFNULL(sPath, ''), a.sFileName) AS sFilePath
    FROM t_m_EmployeeAttachment a LEFT JOIN t_m_DocumentType t ON t.iId = a.iAttachType
    WHERE a.iEmployeeId = iId ORDER BY a.iId;
    SELECT d.iId, d.sName FROM t_m_EmployeeDepartment ed JOIN t_m_Department d ON d.iId = ed.iDepartmentId
    WHERE ed.iEmployeeId = iId ORDER BY d.sName;
END //

-- FileRepository.InsertFile reads the affected rows of this last statement.
CREATE OR REPLACE PROCEDURE Insert_t_m_File(IN v_sFileName VARCHAR(260))
BEGIN
    INSERT INTO t_m_File (sFileName) VALUES (v_sFileName);
END //

DELIMITER ;
