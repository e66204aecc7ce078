CREATE TABLE [Source] (
  [Id] uniqueidentifier NOT NULL,
  [DriveType] int NOT NULL,
  [Uri] nvarchar(4000) NOT NULL,
  [Name] nvarchar(4000) NOT NULL,
  [IsActive] bit NOT NULL,
  [IsFullScan] bit NOT NULL,
  [IsNew] bit NOT NULL,
  [IsDisplayMediaActive] bit NOT NULL,
  [VolumeLabel] nvarchar(4000) NULL,
  [ShowThumbnailInMediaList] bit NOT NULL,
  CONSTRAINT [PK_Source] PRIMARY KEY ([Id])
)
GO
CREATE TABLE [Filter] (
  [Id] uniqueidentifier NOT NULL,
  [Name] nvarchar(4000) NULL,
  [MinSize] bigint NULL,
  [MaxSize] bigint NULL,
  [MinWidth] int NULL,
  [MaxWidth] int NULL,
  [MinHeight] int NULL,
  [MaxHeight] int NULL,
  [MinRating] int NOT NULL,
  [MaxRating] int NOT NULL,
  [Text] nvarchar(4000) NULL,
  [IsTextExactMatching] bit NOT NULL,
  [SearchInFileName] bit NOT NULL,
  [SearchInTitle] bit NOT NULL,
  [SearchInKeywords] bit NOT NULL,
  [SearchInDate] bit NOT NULL,
  [IncludeOnlineAlbum] bit NOT NULL,
  [SearchInFilterName] bit NOT NULL,
  [SearchInFolderName] bit NOT NULL,
  [IsAllWordMatching] bit NOT NULL,
  [RecentTimeSpan] bigint NOT NULL,
  [SearchDateBy] int NOT NULL,
  [StartDateUtc] bigint NULL,
  [EndDateUtc] bigint NULL,
  [SearchInComment] bit NOT NULL,
  [SearchInSubject] bit NOT NULL,
  CONSTRAINT [PK_Filter] PRIMARY KEY ([Id])
)
GO
CREATE TABLE [AppSetting] (
  [Id] uniqueidentifier NOT NULL,
  [IsSoftwareRenderingMode] bit NOT NULL,
  [UpdateAt] datetime NOT NULL,
  [IsInitialized] bit NOT NULL,
  [GroupTileViewFields] nvarchar(4000) NULL,
  [GroupTileViewScaleFactor] numeric(18,4) NULL,
  [CurrentGroupMapping] int NULL,
  [SelectedMediaSummaryPaneHeight] numeric(18,4) NULL,
  [IsSelectedMediaSummaryPaneVisible] bit NOT NULL,
  [MediaNavigationPaneWidth] numeric(18,4) NULL,
  [IsMediaNavigationPaneVisible] bit NOT NULL,
  [ShowPreview] bit NOT NULL,
  [PreviewDelay] int NOT NULL,
  [ShowSourceIndicator] bit NOT NULL,
  [ColorThemeKey] nvarchar(4000) NULL,
  [LastGroupMapping] nvarchar(4000) NULL,
  [LastGroupMappingOrder] nvarchar(4000) NULL,
  [LastElementInstanceSortType] nvarchar(4000) NULL,
  [LastElementInstanceOrder] nvarchar(4000) NULL,
  [MediaTrayHeight] numeric(18,4) NULL,
  [IsMediaTrayExpanded] bit NOT NULL,
  [ShowFileExtension] bit NOT NULL,
  [IsAnimationEnabled] bit NOT NULL,
  [ShowEffectPreview] bit NOT NULL,
  [FileDoubleClickToEdit] bit NOT NULL,
  [ViewerMousewheelZoom] bit NOT NULL,
  [ViewerShowImageInfo] bit NOT NULL,
  [ViewerSlideshowImageDuration] int NOT NULL,
  [ViewerIsToolbarPinned] bit NOT NULL,
  [VideoCardModel] bit NOT NULL,
  [EditorMaxPixel] bigint NOT NULL,
  [ShowWelcomeScreen] bit NOT NULL,
  CONSTRAINT [PK_AppSetting] PRIMARY KEY ([Id])
)
GO
CREATE TABLE [ExcludedFolder] (
  [Id] uniqueidentifier NOT NULL,
  [Path] nvarchar(4000) NOT NULL,
  [SourceId] uniqueidentifier NOT NULL,
  CONSTRAINT [PK_ExcludedFolder] PRIMARY KEY ([Id]),
  CONSTRAINT [FK_ExcludedPath_SourceId] FOREIGN KEY ([SourceId]) REFERENCES [Source] ([Id]) ON DELETE CASCADE
)
GO
CREATE TABLE [FacebookSetting] (
  [Id] uniqueidentifier NOT NULL,
  [IsRefresh] bit NOT NULL,
  [Timer] int NOT NULL,
  [ScanContacts] bit NOT NULL,
  [SourceId] uniqueidentifier NOT NULL,
  [Token] nvarchar(4000) NULL,
  CONSTRAINT [PK_FacebookSetting] PRIMARY KEY ([Id]),
  CONSTRAINT [Source_FacebookSetting] FOREIGN KEY ([SourceId]) REFERENCES [Source] ([Id]) ON DELETE CASCADE
)
GO
CREATE TABLE [FlickrSetting] (
  [Id] uniqueidentifier NOT NULL,
  [IsRefresh] bit NOT NULL,
  [Timer] int NOT NULL,
  [ScanContacts] bit NOT NULL,
  [ScanFavorites] bit NOT NULL,
  [SourceId] uniqueidentifier NOT NULL,
  [Token] nvarchar(4000) NULL,
  CONSTRAINT [PK_FlickrSetting] PRIMARY KEY ([Id]),
  CONSTRAINT [FK_FlickSetting_Source] FOREIGN KEY ([SourceId]) REFERENCES [Source] ([Id]) ON DELETE CASCADE
)
GO
CREATE TABLE [PicasaSetting] (
  [Id] uniqueidentifier NOT NULL,
  [IsRefresh] bit NOT NULL,
  [Timer] int NOT NULL,
  [ScanContacts] bit NOT NULL,
  [ScanPublic] bit NOT NULL,
  [ScanProtected] bit NOT NULL,
  [ScanPrivate] bit NOT NULL,
  [SourceId] uniqueidentifier NOT NULL,
  [Username] nvarchar(4000) NULL,
  [Password] nvarchar(4000) NULL,
  CONSTRAINT [PK_PicasaSetting] PRIMARY KEY ([Id]),
  CONSTRAINT [FK_PicasaSetting_Source] FOREIGN KEY ([SourceId]) REFERENCES [Source] ([Id]) ON DELETE CASCADE
)
GO
CREATE TABLE [PriorityFolder] (
  [Id] uniqueidentifier NOT NULL,
  [Path] nvarchar(4000) NOT NULL,
  [Index] int NOT NULL,
  [sourceId] uniqueidentifier NOT NULL,
  CONSTRAINT [PK_PriorityFolder] PRIMARY KEY ([Id]),
  CONSTRAINT [FK_PriorityFolder_SourceID] FOREIGN KEY ([sourceId]) REFERENCES [Source] ([Id]) ON DELETE CASCADE
)
GO
CREATE TABLE [MediaElement] (
  [Id] bigint NOT NULL,
  [SourceId] uniqueidentifier NOT NULL,
  [Uri] nvarchar(4000) NULL,
  [Filename] nvarchar(1024) NULL,
  [FilePath] nvarchar(4000) NULL,
  [FileSize] bigint NOT NULL,
  [FileCreateTime] bigint NOT NULL,
  [FileModifiedTime] bigint NOT NULL,
  [DateTaken] bigint NULL,
  [HasThumbnail] bit NOT NULL,
  [PixelHeight] int NOT NULL,
  [PixelWidth] int NOT NULL,
  [Rating] int NOT NULL,
  [Title] ntext NULL,
  [Subject] ntext NULL,
  [Comment] ntext NULL,
  [Copyright] ntext NULL,
  [ApplicationName] ntext NULL,
  [CameraManufacturer] ntext NULL,
  [CameraModel] ntext NULL,
  [InspectTimestamp] bigint NULL,
  [Keywords] ntext NULL,
  [IsFileReadOnly] bit NULL,
  [IsPreviewThumbnail] bit NULL,
  [IsNeedWritebackToSource] bit NULL,
  [IsMetadataWriteBack] bit NOT NULL DEFAULT 0,
  CONSTRAINT [PK_MediaElement] PRIMARY KEY ([Id])
)
GO
CREATE TABLE [Keyword] (
  [Id] bigint NOT NULL,
  [Word] nvarchar(4000) NOT NULL,
  [IsDeleted] bit NOT NULL DEFAULT 0,
  CONSTRAINT [PK_Keyword] PRIMARY KEY ([Id])
)
GO
CREATE TABLE [SendPhotosSetting] (
  [Id] uniqueidentifier NOT NULL,
  [SourceId] uniqueidentifier NOT NULL,
  CONSTRAINT [PK_SendPhotosSetting] PRIMARY KEY ([Id])
)
GO
CREATE TABLE [Version] ([Value] int NOT NULL)
