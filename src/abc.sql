CREATE TABLE [dbo].[Number] ([IDNumber] INTEGER IDENTITY NOT NULL PRIMARY KEY, [digit] INT NOT NULL);
INSERT INTO [dbo].[Number] ([digit]) VALUES (4), (7), (8), (10);
