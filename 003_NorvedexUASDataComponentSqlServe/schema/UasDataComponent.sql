-- Schema of the sign-in server's SQL Server data component (part 003): the tables and columns its SQL
-- uses, in schema dbo (some statements name tables without a schema, so dbo must be the user's default).
-- Clients, scopes and users are kept as JSON in Properties. Names are compared through LOWER() or with the
-- database's case-insensitive default collation. Run once on an empty database named in the connection
-- string of Authentication.DataComponentParameters.

CREATE TABLE [dbo].[Client] (
    [ClientId]   NVARCHAR(200) NOT NULL CONSTRAINT [PK_Client] PRIMARY KEY,
    [Properties] NVARCHAR(MAX) NOT NULL
);

-- One row per allowed origin; storing an origin again gives it to the new client.
CREATE TABLE [dbo].[CORS] (
    [Origin]   NVARCHAR(400) NOT NULL CONSTRAINT [PK_CORS] PRIMARY KEY,
    [ClientId] NVARCHAR(200) NOT NULL
);

-- Subject and client are stored lower-cased; Scopes is a comma-separated list.
CREATE TABLE [dbo].[Consent] (
    [Subject]  NVARCHAR(200) NOT NULL,
    [ClientId] NVARCHAR(200) NOT NULL,
    [Scopes]   NVARCHAR(MAX) NOT NULL,
    CONSTRAINT [PK_Consent] PRIMARY KEY ([Subject], [ClientId])
);

-- Parameters is the provider's settings as a JSON object.
CREATE TABLE [dbo].[IdentityProvider] (
    [Name]       NVARCHAR(200) NOT NULL CONSTRAINT [PK_IdentityProvider] PRIMARY KEY,
    [Parameters] NVARCHAR(MAX) NULL
);

-- Name is stored lower-cased. Emptied with TRUNCATE TABLE, so no foreign key may refer to it.
CREATE TABLE [dbo].[Scope] (
    [Name]       NVARCHAR(200) NOT NULL CONSTRAINT [PK_Scope] PRIMARY KEY,
    [Properties] NVARCHAR(MAX) NOT NULL
);

-- Grants (authorization codes, token handles, refresh tokens, Windows sign-in codes): Key, ClientId and
-- SubjectId are stored lower-cased; TokenType is 1 authorization code, 2 token handle, 3 refresh token
-- (0 for the Windows sign-in service's codes); JsonCode is the grant as JSON.
CREATE TABLE [dbo].[Token] (
    [Key]       NVARCHAR(200)  NOT NULL CONSTRAINT [PK_Token] PRIMARY KEY,
    [ClientId]  NVARCHAR(200)  NOT NULL,
    [SubjectId] NVARCHAR(200)  NULL,
    [Expiry]    DATETIMEOFFSET NOT NULL,
    [JsonCode]  NVARCHAR(MAX)  NULL,
    [TokenType] INT            NOT NULL
);
CREATE INDEX [IX_Token_SubjectId] ON [dbo].[Token] ([SubjectId]);

CREATE TABLE [dbo].[User] (
    [UserName]   NVARCHAR(200) NOT NULL CONSTRAINT [PK_User] PRIMARY KEY,
    [Properties] NVARCHAR(MAX) NULL
);
