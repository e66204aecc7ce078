CREATE TABLE [FileScanSetting] (
  [Id] uniqueidentifier NOT NULL,
  [ScanMyPictures] bit NOT NULL,
  [ScanMyDocuments] bit NOT NULL,
  [ScanPublicPictures] bit NOT NULL,
  [ScanPublicDocuments] bit NOT NULL,
  [SourceId] uniqueidentifier NULL,
  [ScanDesktop] bit NOT NULL,
  CONSTRAINT [PK_FileScanSetting] PRIMARY KEY ([Id])
)
