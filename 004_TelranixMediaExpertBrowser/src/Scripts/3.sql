CREATE TABLE [FileWriteSafeGuard] (
  [Id] uniqueidentifier NOT NULL,
  [Filename] nvarchar(4000) NOT NULL,
  CONSTRAINT [PK_FileWriteSafeGuard] PRIMARY KEY ([Id])
)
