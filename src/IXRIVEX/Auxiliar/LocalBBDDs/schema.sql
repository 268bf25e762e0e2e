-- Schema of the program's local database, local_DB.mdf (tables read and written by
-- Auxiliar/Controllers/LocalBBDDConnection.cs). Run it with sqlcmd against the LocalDB database, e.g.
--   sqlcmd -S "(LocalDB)\MSSQLLocalDB" -d local_DB -i schema.sql
--
-- Table names are the ones in the SQL text. The IXRIVEX_TAMANY, IXRIVEX_TEMPLATE and IXRIVEX_TEMPLATE_RECTANGLE
-- constants are not used by any query. Columns that only hidden StringResources fragments name are
-- missing here.
-- Sizes and coordinates are NVARCHAR. The code writes them as quoted, culture-formatted doubles
-- (for example '152,4' under es-ES) and reads them back with Double.Parse in the same culture.

-- Key/value settings. Clave is the lookup key: the code checks whether it exists, then inserts or updates it.
IF OBJECT_ID(N'dbo.IXRIVEX_SYSTEM_CONFIGURATION', N'U') IS NULL
CREATE TABLE dbo.IXRIVEX_SYSTEM_CONFIGURATION (
    Clave NVARCHAR(100) NOT NULL PRIMARY KEY,
    Valor NVARCHAR(MAX) NULL
);
GO

-- Print services. Id is read back by name after the insert, so the database generates it.
IF OBJECT_ID(N'dbo.IXRIVEX_SERVICE', N'U') IS NULL
CREATE TABLE dbo.IXRIVEX_SERVICE (
    Id          INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    Nombre      NVARCHAR(255) NULL,
    Tipo        NVARCHAR(50)  NULL,
    Zona        NVARCHAR(50)  NULL,
    Destino     NVARCHAR(255) NULL,
    Tamanyo     NVARCHAR(50)  NULL,
    Orientacion NVARCHAR(50)  NULL
);
GO

-- Page templates. Id is read back after the insert, so the database generates it.
-- Nombre_Servicio holds the service Id as text.
IF OBJECT_ID(N'dbo.template', N'U') IS NULL
CREATE TABLE dbo.template (
    Id              INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    Nombre          NVARCHAR(255) NULL,
    name            NVARCHAR(255) NULL,
    Nombre_Servicio NVARCHAR(255) NULL,
    Zone            NVARCHAR(50)  NULL,
    Tipo            NVARCHAR(50)  NULL,
    Orientacion     NVARCHAR(50)  NULL,
    Width           NVARCHAR(50)  NULL,
    Height          NVARCHAR(50)  NULL,
    Tamanyo         NVARCHAR(50)  NULL
);
GO

-- Photo rectangles that are read back for a template. Nombre ends in "_<number>".
-- Id_Template is text because the code sometimes passes a template name instead of an Id.
IF OBJECT_ID(N'dbo.RECTANGLES', N'U') IS NULL
CREATE TABLE dbo.RECTANGLES (
    Nombre          NVARCHAR(255) NULL,
    Nombre_Template NVARCHAR(255) NULL,
    Id_Template     NVARCHAR(255) NULL,
    X               NVARCHAR(50)  NULL,
    Y               NVARCHAR(50)  NULL,
    Width           NVARCHAR(50)  NULL,
    Height          NVARCHAR(50)  NULL
);
GO

-- Photo rectangles that the code updates. Id is the rectangle's number within its template,
-- not a unique row id, so it gets no key.
IF OBJECT_ID(N'dbo.template_rectangle', N'U') IS NULL
CREATE TABLE dbo.template_rectangle (
    Id          INT           NULL,
    Id_Template NVARCHAR(255) NULL,
    X           NVARCHAR(50)  NULL,
    Y           NVARCHAR(50)  NULL,
    Width       NVARCHAR(50)  NULL,
    Height      NVARCHAR(50)  NULL
);
GO

-- Paper sizes. The insert writes the size text (e.g. "10x15") into Nombre, where lookups read it.
IF OBJECT_ID(N'dbo.tamanyo', N'U') IS NULL
CREATE TABLE dbo.tamanyo (
    Id     NVARCHAR(50) NULL,
    Nombre NVARCHAR(50) NULL,
    Width  NVARCHAR(50) NULL,
    Height NVARCHAR(50) NULL
);
GO
