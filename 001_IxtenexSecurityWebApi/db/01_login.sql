-- Company directory and users of service 001 (MariaDB stands in for SQL Server).
CREATE TABLE IF NOT EXISTS t_s_Database (
    iId INT AUTO_INCREMENT PRIMARY KEY,
    sDatabase VARCHAR(100) NOT NULL UNIQUE,
    sConnection VARCHAR(500) NOT NULL
);

INSERT IGNORE INTO t_s_Database (iId, sDatabase, sConnection)
VALUES (1, 'IxtenexSecurity', 'Server=127.0.0.1;Port=3306;Database=IxtenexSecurity;User ID=ixtenex;Password=ixtenex');

CREATE TABLE IF NOT EXISTS t_s_Users (
    iId INT AUTO_INCREMENT PRIMARY KEY,
    sLoginName VARCHAR(100) NOT NULL UNIQUE,
    sUserName VARCHAR(100) NOT NULL,
    sPassword VARCHAR(200) NOT NULL,
    sPhoneNo VARCHAR(20),
    sEmail VARCHAR(200),
    bWeb TINYINT(1) NOT NULL DEFAULT 1,
    bMob TINYINT(1) NOT NULL DEFAULT 0,
    iRole INT,
    iCreatedBy INT,
    dCreatedDate DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
    iModifiedBy INT,
    dModifiedDate DATETIME
);

-- The administrator: password Admin@123, stored as PasswordHelper.Encrypt gives it.
INSERT IGNORE INTO t_s_Users (iId, sLoginName, sUserName, sPassword, sPhoneNo, sEmail, bWeb, bMob, iRole)
VALUES (1, 'admin', 'admin', 'JWLaIY7YiNMdhlWgZS2Jkw==', '9876543210', 'admin@ixtenex.com', 1, 0, 1);
