-- Sample data for the SQL Server stand-in's configuration database: one customer (practice code
-- DEMO01) and its DATABASES settings. The connection strings point at the stand-in on 127.0.0.1,14333
-- and are encrypted with IconFinder's EncrypDecrypt.Encrypt(value, true):
--   ICONDB1 and ICONDB2: icon databases IconDb1 and IconDb2 (ICONDB1 with the child key Primary)
--   INSTRUMENTATIONDATABASE: left out of the icon databases by the program
INSERT INTO [dbo].[CUSTOMER] ([Id], [Code], [Name], [RowInactive]) VALUES (1, 'DEMO01', 'Demo practice', 0);
INSERT INTO [dbo].[CONFIG] ([ID], [CUSTOMERID], [MODULENAME], [SUBMODULENAME], [APPTYPE], [ISACTIVE]) VALUES (1, 1, 'DATABASES', 'NA', 'Windows', 1);
INSERT INTO [dbo].[CONFIGKEY] ([ID], [CONFIGID], [PARENTID], [CONFIGKEY], [CONFIGVALUE], [ISENCRYPTED], [ISACTIVE]) VALUES
    (1, 1, NULL, 'ICONDB1', 'oNHVYoKC1tpRjc6OhCtNSiUz1ts+1nkkJRiNMglf6QUp2kYrl6ZpTluqF4WhFkB+9bK/wYn6SRz4AtG3es+kUU47sGqi3CDOphgmTcjOys3Ku1NjvEozqA==', 1, 1),
    (2, 1, 1, 'Primary', '1', 0, 1),
    (3, 1, NULL, 'ICONDB2', 'oNHVYoKC1tpRjc6OhCtNSiUz1ts+1nkkJRiNMglf6QUp2kYrl6ZpTluqF4WhFkB+7tVGsS9z7m/4AtG3es+kUU47sGqi3CDOphgmTcjOys3Ku1NjvEozqA==', 1, 1),
    (4, 1, NULL, 'INSTRUMENTATIONDATABASE', 'oNHVYoKC1tpRjc6OhCtNSiUz1ts+1nkkJRiNMglf6QUp2kYrl6ZpTpmlU1R5upOdMOmGUcPZA17CCxSeXJR7LPgC0bd6z6RRTjuwaqLcIM6mGCZNyM7Kzcq7U2O8SjOo', 1, 1);
