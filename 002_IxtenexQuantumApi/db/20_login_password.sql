-- Forgotten and reset passwords, and the client licence check of the licensed login.

-- One row per reset link mailed; a link is good for one reset within a day.
CREATE TABLE IF NOT EXISTS t_s_PasswordReset (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  UserId INT NOT NULL,
  Token CHAR(64) NOT NULL UNIQUE,
  EntityId INT NULL,
  CreatedOn DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  ExpiresOn DATETIME NOT NULL,
  UsedOn DATETIME NULL
);

-- Licensed clients, by the encrypted unique id that the client key service gives. The schema
-- ships none: a licence is entered by whoever holds one.
CREATE TABLE IF NOT EXISTS t_s_Client (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  UniqueId VARCHAR(500) NOT NULL UNIQUE,
  ChannelId INT NULL,
  ValidTill DATE NULL,
  IsActive TINYINT(1) NOT NULL DEFAULT 1
);

DELIMITER //

-- OutId = the reset row's id, with one mail row (the EmailService columns) carrying the link
-- Link?token=...&entityId=...; OutId 0 and no rows when there is no such user or no address.
CREATE OR REPLACE PROCEDURE ssp_t_ForgotPassword(
  IN LoginName VARCHAR(100), IN Link VARCHAR(1000), IN EntityId INT,
  OUT OutMsg VARCHAR(500), OUT OutId BIGINT)
BEGIN
  DECLARE vUser INT DEFAULT NULL;
  DECLARE vEmail VARCHAR(256);
  DECLARE vToken CHAR(64) DEFAULT HEX(RANDOM_BYTES(32));
  DECLARE vUrl VARCHAR(1200);
  SELECT u.Id, u.Email INTO vUser, vEmail FROM t_s_User u
  WHERE u.LoginName = LoginName AND u.IsActive = 1 AND u.IsDeleted = 0 LIMIT 1;
  IF vUser IS NULL THEN
    SET OutId = 0, OutMsg = 'User not found';
  ELSEIF NULLIF(TRIM(vEmail), '') IS NULL THEN
    SET OutId = 0, OutMsg = 'No e-mail address is registered for this user';
  ELSE
    INSERT INTO t_s_PasswordReset (UserId, Token, EntityId, ExpiresOn)
    VALUES (vUser, vToken, EntityId, NOW() + INTERVAL 1 DAY);
    SET OutId = LAST_INSERT_ID(), OutMsg = 'A password reset link has been sent to your e-mail';
    SET vUrl = CONCAT(Link, IF(LOCATE('?', Link) > 0, '&amp;', '?'), 'token=', vToken, '&amp;entityId=', EntityId);
    SELECT u.UserName, u.Email AS RecipientEmail, NULL AS CC, NULL AS BCC,
      'Password reset' AS EmailSubject,
      CONCAT('<p>A new password was asked for the login ', u.LoginName, '.</p><p><a href="', vUrl,
        '">Set a new password</a></p><p>The link can be used once, within 24 hours. If you did not ask for it, ignore this mail.</p>') AS EmailContent
    FROM t_s_User u WHERE u.Id = vUser;
  END IF;
END //

-- OutId = the user's id once the password is set; 0 when the token is unknown, used or expired.
CREATE OR REPLACE PROCEDURE ssp_t_ResetPassword_UT(
  IN Token VARCHAR(100), IN NewPassword VARCHAR(500),
  OUT OutId BIGINT, OUT OutMsg VARCHAR(500))
BEGIN
  DECLARE vUser INT DEFAULT NULL;
  SELECT r.UserId INTO vUser FROM t_s_PasswordReset r
  JOIN t_s_User u ON u.Id = r.UserId AND u.IsActive = 1 AND u.IsDeleted = 0
  WHERE r.Token = Token AND r.UsedOn IS NULL AND r.ExpiresOn > NOW() LIMIT 1;
  IF vUser IS NULL THEN
    SET OutId = 0, OutMsg = 'The reset link is invalid or has expired';
  ELSE
    UPDATE t_s_User u SET u.Password = SHA2(NewPassword, 256), u.ModifiedBy = vUser, u.ModifiedOn = NOW()
    WHERE u.Id = vUser;
    UPDATE t_s_PasswordReset r SET r.UsedOn = NOW() WHERE r.UserId = vUser AND r.UsedOn IS NULL;
    SET OutId = vUser, OutMsg = 'Password reset successfully';
  END IF;
END //

-- OutId 1 when the unique id belongs to an active, unexpired client licence of the channel; 0
-- otherwise (the login answers 0 with 400, any other value would be taken for a user id).
CREATE OR REPLACE PROCEDURE xsp_s_CheckClient_GT(
  IN UniqueId VARCHAR(500), IN LoginName VARCHAR(100), IN Password VARCHAR(500), IN ChannelId INT,
  OUT OutId BIGINT, OUT OutMsg VARCHAR(500))
BEGIN
  IF EXISTS (SELECT 1 FROM t_s_Client c
             WHERE c.UniqueId = UniqueId AND c.IsActive = 1
               AND (c.ChannelId IS NULL OR c.ChannelId = ChannelId)
               AND (c.ValidTill IS NULL OR c.ValidTill >= CURDATE())) THEN
    SET OutId = 1, OutMsg = 'Client licensed';
  ELSE
    SET OutId = 0, OutMsg = 'This client holds no licence';
  END IF;
END //

DELIMITER ;
