-- The WebAdmin database: its users and their sign-ins through single sign-on.
CREATE TABLE WAUser (sUserId VARCHAR(50) PRIMARY KEY, sLoginGroupId VARCHAR(50))
GO
CREATE TABLE WADietSession (sUserId VARCHAR(50), sSessionId VARCHAR(100), sGroupId VARCHAR(50))
GO
-- The single sign-on page leaves @Password empty: the token has been checked instead.
CREATE PROCEDURE stp_WAGetUser @UserId VARCHAR(50), @Password VARCHAR(50)
AS
SELECT sUserId, sLoginGroupId FROM WAUser WHERE sUserId = @UserId
GO
CREATE PROCEDURE stp_WAInsertDietSession @UserId VARCHAR(50), @SessionId VARCHAR(100), @GroupId VARCHAR(50)
AS
INSERT INTO WADietSession (sUserId, sSessionId, sGroupId) VALUES (@UserId, @SessionId, @GroupId)
GO
