-- Login path: the company directory lookups of the library (IDefaultDbService), the password
-- login and the logout of a device.

DELIMITER //

CREATE OR REPLACE PROCEDURE xsp_s_GetCompany(IN LoginName VARCHAR(100))
BEGIN
  SELECT d.iId AS EntityId, d.sCompany AS Company
  FROM t_s_CompanyUser cu
  JOIN t_s_Database d ON d.iId = cu.DatabaseId
  WHERE cu.LoginName = LoginName
  ORDER BY d.sCompany;
END //

CREATE OR REPLACE PROCEDURE xsp_s_GetDatabase(IN EntityId INT)
BEGIN
  SELECT d.sDatabase AS DataBase FROM t_s_Database d WHERE d.iId = EntityId;
END //

-- OutId = the user's id on success (it becomes the token's UserId), 0 on failure; the user's
-- profile row only on success.
CREATE OR REPLACE PROCEDURE ssp_s_UserLogin_GT(
  IN LoginName VARCHAR(100), IN Password VARCHAR(500), IN ChannelId INT,
  OUT OutId BIGINT, OUT OutMsg VARCHAR(500))
BEGIN
  DECLARE vId INT DEFAULT NULL;
  SELECT u.Id INTO vId FROM t_s_User u
  WHERE u.LoginName = LoginName AND u.Password = SHA2(Password, 256) AND u.IsActive = 1 AND u.IsDeleted = 0
  LIMIT 1;
  IF vId IS NULL THEN
    SET OutId = 0, OutMsg = 'Invalid Login Name or Password';
  ELSE
    SET OutId = vId, OutMsg = 'Login Successful';
    SELECT u.Id AS UserId, u.LoginName, u.UserName, u.Email, u.Role, r.Name AS RoleName, u.UserType, u.VendorId
    FROM t_s_User u LEFT JOIN t_s_Role r ON r.Id = u.Role
    WHERE u.Id = vId;
  END IF;
END //

CREATE OR REPLACE PROCEDURE xsp_s_Logout_DL(
  IN `User` INT, IN DeviceToken VARCHAR(500),
  OUT OutId BIGINT, OUT OutMsg VARCHAR(500))
BEGIN
  IF EXISTS (SELECT 1 FROM t_s_UserDevice d WHERE d.UserId = `User` AND d.DeviceToken = DeviceToken) THEN
    UPDATE t_s_UserDevice d SET d.LogoutOn = NOW() WHERE d.UserId = `User` AND d.DeviceToken = DeviceToken;
  ELSE
    INSERT INTO t_s_UserDevice (UserId, DeviceToken, LogoutOn) VALUES (`User`, DeviceToken, NOW());
  END IF;
  SET OutId = `User`, OutMsg = 'Logged out successfully';
END //

DELIMITER ;
