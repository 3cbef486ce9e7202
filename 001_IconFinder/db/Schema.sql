-- Tables and procedure that the program uses: CUSTOMER, CONFIG and CONFIGKEY in the configuration
-- database, mticons in each icon database. Batches are separated by GO.
CREATE TABLE [dbo].[CUSTOMER] (
    [Id] BIGINT NOT NULL PRIMARY KEY,
    [Code] NVARCHAR(50) NOT NULL,
    [Name] NVARCHAR(200) NULL,
    [RowInactive] INT NOT NULL DEFAULT 0
);
CREATE TABLE [dbo].[CONFIG] (
    [ID] BIGINT NOT NULL PRIMARY KEY,
    [CUSTOMERID] BIGINT NOT NULL REFERENCES [dbo].[CUSTOMER] ([Id]),
    [MODULENAME] NVARCHAR(100) NOT NULL,
    [SUBMODULENAME] NVARCHAR(100) NOT NULL,
    [APPTYPE] NVARCHAR(50) NOT NULL,
    [ISACTIVE] BIT NOT NULL DEFAULT 1
);
CREATE TABLE [dbo].[CONFIGKEY] (
    [ID] BIGINT NOT NULL PRIMARY KEY,
    [CONFIGID] BIGINT NOT NULL REFERENCES [dbo].[CONFIG] ([ID]),
    [PARENTID] BIGINT NULL REFERENCES [dbo].[CONFIGKEY] ([ID]),
    [CONFIGKEY] NVARCHAR(200) NOT NULL,
    [CONFIGVALUE] NVARCHAR(MAX) NOT NULL,
    [ISENCRYPTED] SMALLINT NOT NULL DEFAULT 0,
    [ISACTIVE] BIT NOT NULL DEFAULT 1
);
CREATE TABLE [dbo].[mticons] (
    [IconKey] VARCHAR(200) NOT NULL,
    [CreatedComputerId] BIGINT NOT NULL,
    [CreatedBy] BIGINT NOT NULL,
    [CreatedAt] DATETIME NOT NULL,
    [CreatedLocationId] BIGINT NOT NULL,
    [ModifiedComputerId] BIGINT NOT NULL,
    [ModifiedBy] BIGINT NOT NULL,
    [ModifiedAt] DATETIME NOT NULL,
    [ModifiedLocationId] BIGINT NOT NULL,
    [IsActive] BIT NOT NULL,
    [IconImage] VARBINARY(MAX) NULL
);
GO
CREATE PROCEDURE [dbo].[usp_GetCustomerInfoByCode] @Code NVARCHAR(50), @RowInactive INT
AS
SELECT [Id], [Code], [Name] FROM [dbo].[CUSTOMER] WHERE [Code] = @Code AND [RowInactive] = @RowInactive
GO
