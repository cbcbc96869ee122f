-- Sample rows for a local run of the SQL Server stand-in.
INSERT INTO WAUser (sUserId, sLoginGroupId) VALUES ('U1001', 'ADMIN');
