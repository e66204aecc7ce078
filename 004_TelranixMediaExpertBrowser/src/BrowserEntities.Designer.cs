namespace Telranix.MediaExpert.Browser {
    using System;
    using System.ComponentModel;
    using System.Data.EntityClient;
    using System.Data.Objects;
    using System.Data.Objects.DataClasses;
    using System.Runtime.Serialization;
    using System.Xml.Serialization;
    

    #region Entities

    #region AppSetting
    /// <summary>
    /// There are no comments for AppSetting in the schema.
    /// </summary>
    [EdmEntityTypeAttribute(NamespaceName="DatabaseModel", Name="AppSetting")]
    [Serializable()]
    [DataContractAttribute(IsReference=true)]
    public class AppSetting : EntityObject {
        /// <summary>
        /// Create a new AppSetting object.
        /// </summary>
        /// <param name="id">Initial value of the Id property.</param>
        /// <param name="isSoftwareRenderingMode">Initial value of the IsSoftwareRenderingMode property.</param>
        /// <param name="updateAt">Initial value of the UpdateAt property.</param>
        /// <param name="isInitialized">Initial value of the IsInitialized property.</param>
        /// <param name="showPreview">Initial value of the ShowPreview property.</param>
        /// <param name="previewDelay">Initial value of the PreviewDelay property.</param>
        /// <param name="showSourceIndicator">Initial value of the ShowSourceIndicator property.</param>
        /// <param name="isMediaTrayExpanded">Initial value of the IsMediaTrayExpanded property.</param>
        /// <param name="showFileExtension">Initial value of the ShowFileExtension property.</param>
        /// <param name="isAnimationEnabled">Initial value of the IsAnimationEnabled property.</param>
        /// <param name="showEffectPreview">Initial value of the ShowEffectPreview property.</param>
        /// <param name="fileDoubleClickToEdit">Initial value of the FileDoubleClickToEdit property.</param>
        /// <param name="viewerMousewheelZoom">Initial value of the ViewerMousewheelZoom property.</param>
        /// <param name="viewerShowImageInfo">Initial value of the ViewerShowImageInfo property.</param>
        /// <param name="viewerSlideshowImageDuration">Initial value of the ViewerSlideshowImageDuration property.</param>
        /// <param name="viewerIsToolbarPinned">Initial value of the ViewerIsToolbarPinned property.</param>
        /// <param name="videoCardModel">Initial value of the VideoCardModel property.</param>
        /// <param name="editorMaxPixel">Initial value of the EditorMaxPixel property.</param>
        /// <param name="showWelcomeScreen">Initial value of the ShowWelcomeScreen property.</param>
        /// <param name="isMaximized">Initial value of the IsMaximized property.</param>
        /// <param name="scanPictureLibrary">Initial value of the ScanPictureLibrary property.</param>
        public static AppSetting CreateAppSetting(global::System.Guid id, global::System.Boolean isSoftwareRenderingMode, global::System.DateTime updateAt, global::System.Boolean isInitialized, global::System.Boolean showPreview, global::System.Int32 previewDelay, global::System.Boolean showSourceIndicator, global::System.Boolean isMediaTrayExpanded, global::System.Boolean showFileExtension, global::System.Boolean isAnimationEnabled, global::System.Boolean showEffectPreview, global::System.Boolean fileDoubleClickToEdit, global::System.Boolean viewerMousewheelZoom, global::System.Boolean viewerShowImageInfo, global::System.Int32 viewerSlideshowImageDuration, global::System.Boolean viewerIsToolbarPinned, global::System.Boolean videoCardModel, global::System.Int64 editorMaxPixel, global::System.Boolean showWelcomeScreen, global::System.Boolean isMaximized, global::System.Boolean scanPictureLibrary) {
            AppSetting appSetting = new AppSetting();
            appSetting.Id = id;
            appSetting.IsSoftwareRenderingMode = isSoftwareRenderingMode;
            appSetting.UpdateAt = updateAt;
            appSetting.IsInitialized = isInitialized;
            appSetting.ShowPreview = showPreview;
            appSetting.PreviewDelay = previewDelay;
            appSetting.ShowSourceIndicator = showSourceIndicator;
            appSetting.IsMediaTrayExpanded = isMediaTrayExpanded;
            appSetting.ShowFileExtension = showFileExtension;
            appSetting.IsAnimationEnabled = isAnimationEnabled;
            appSetting.ShowEffectPreview = showEffectPreview;
            appSetting.FileDoubleClickToEdit = fileDoubleClickToEdit;
            appSetting.ViewerMousewheelZoom = viewerMousewheelZoom;
            appSetting.ViewerShowImageInfo = viewerShowImageInfo;
            appSetting.ViewerSlideshowImageDuration = viewerSlideshowImageDuration;
            appSetting.ViewerIsToolbarPinned = viewerIsToolbarPinned;
            appSetting.VideoCardModel = videoCardModel;
            appSetting.EditorMaxPixel = editorMaxPixel;
            appSetting.ShowWelcomeScreen = showWelcomeScreen;
            appSetting.IsMaximized = isMaximized;
            appSetting.ScanPictureLibrary = scanPictureLibrary;
            return appSetting;
        }
        #region Primitive Properties
        /// <summary>
        /// There are no comments for Id in the schema.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Guid Id {
            get {
                return _Id;
            }
            set {
                if (_Id != value) {
                    ReportPropertyChanging("Id");
                    _Id = StructuralObject.SetValidValue(value);
                    ReportPropertyChanged("Id");
                }
            }
        }
        private global::System.Guid _Id;
        
        /// <summary>
        /// There are no comments for isSoftwareRenderingMode in the schema.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Boolean IsSoftwareRenderingMode {
            get {
                return _IsSoftwareRenderingMode;
            }
            set {
                ReportPropertyChanging("IsSoftwareRenderingMode");
                _IsSoftwareRenderingMode = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("IsSoftwareRenderingMode");
            }
        }
        private global::System.Boolean _IsSoftwareRenderingMode;
        
        /// <summary>
        /// There are no comments for updateAt in the schema.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.DateTime UpdateAt {
            get {
                return _UpdateAt;
            }
            set {
                ReportPropertyChanging("UpdateAt");
                _UpdateAt = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("UpdateAt");
            }
        }
        private global::System.DateTime _UpdateAt;
        
        /// <summary>
        /// There are no comments for isInitialized in the schema.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Boolean IsInitialized {
            get {
                return _IsInitialized;
            }
            set {
                ReportPropertyChanging("IsInitialized");
                _IsInitialized = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("IsInitialized");
            }
        }
        private global::System.Boolean _IsInitialized;
        
        /// <summary>
        /// There are no comments for GroupTileViewFields in the schema.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.String GroupTileViewFields {
            get {
                return _GroupTileViewFields;
            }
            set {
                ReportPropertyChanging("GroupTileViewFields");
                _GroupTileViewFields = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("GroupTileViewFields");
            }
        }
        private global::System.String _GroupTileViewFields;
        
        /// <summary>
        /// There are no comments for GroupTileViewScaleFactor in the schema.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<global::System.Decimal> GroupTileViewScaleFactor {
            get {
                return _GroupTileViewScaleFactor;
            }
            set {
                ReportPropertyChanging("GroupTileViewScaleFactor");
                _GroupTileViewScaleFactor = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("GroupTileViewScaleFactor");
            }
        }
        private Nullable<global::System.Decimal> _GroupTileViewScaleFactor;
        
        /// <summary>
        /// There are no comments for CurrentGroupMapping in the schema.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<global::System.Int32> CurrentGroupMapping {
            get {
                return _CurrentGroupMapping;
            }
            set {
                ReportPropertyChanging("CurrentGroupMapping");
                _CurrentGroupMapping = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("CurrentGroupMapping");
            }
        }
        private Nullable<global::System.Int32> _CurrentGroupMapping;
        
        /// <summary>
        /// There are no comments for SelectedMediaSummaryPaneHeight in the schema.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<global::System.Decimal> SelectedMediaSummaryPaneHeight {
            get {
                return _SelectedMediaSummaryPaneHeight;
            }
            set {
                ReportPropertyChanging("SelectedMediaSummaryPaneHeight");
                _SelectedMediaSummaryPaneHeight = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("SelectedMediaSummaryPaneHeight");
            }
        }
        private Nullable<global::System.Decimal> _SelectedMediaSummaryPaneHeight;
        
        /// <summary>
        /// There are no comments for IsSelectedMediaSummaryPaneVisible in the schema.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Boolean IsSelectedMediaSummaryPaneVisible {
            get {
                return _IsSelectedMediaSummaryPaneVisible;
            }
            set {
                ReportPropertyChanging("IsSelectedMediaSummaryPaneVisible");
                _IsSelectedMediaSummaryPaneVisible = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("IsSelectedMediaSummaryPaneVisible");
            }
        }
        private global::System.Boolean _IsSelectedMediaSummaryPaneVisible = true;
        
        /// <summary>
        /// There are no comments for MediaNavigationPaneWidth in the schema.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<global::System.Decimal> MediaNavigationPaneWidth {
            get {
                return _MediaNavigationPaneWidth;
            }
            set {
                ReportPropertyChanging("MediaNavigationPaneWidth");
                _MediaNavigationPaneWidth = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("MediaNavigationPaneWidth");
            }
        }
        private Nullable<global::System.Decimal> _MediaNavigationPaneWidth;
        
        /// <summary>
        /// There are no comments for IsMediaNavigationPaneVisible in the schema.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Boolean IsMediaNavigationPaneVisible {
            get {
                return _IsMediaNavigationPaneVisible;
            }
            set {
                ReportPropertyChanging("IsMediaNavigationPaneVisible");
                _IsMediaNavigationPaneVisible = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("IsMediaNavigationPaneVisible");
            }
        }
        private global::System.Boolean _IsMediaNavigationPaneVisible = true;
        
        /// <summary>
        /// There are no comments for ShowPreview in the schema.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Boolean ShowPreview {
            get {
                return _ShowPreview;
            }
            set {
                ReportPropertyChanging("ShowPreview");
                _ShowPreview = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("ShowPreview");
            }
        }
        private global::System.Boolean _ShowPreview;
        
        /// <summary>
        /// There are no comments for PreviewDelay in the schema.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 PreviewDelay {
            get {
                return _PreviewDelay;
            }
            set {
                ReportPropertyChanging("PreviewDelay");
                _PreviewDelay = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("PreviewDelay");
            }
        }
        private global::System.Int32 _PreviewDelay;
        
        /// <summary>
        /// There are no comments for ShowSourceIndicator in the schema.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Boolean ShowSourceIndicator {
            get {
                return _ShowSourceIndicator;
            }
            set {
                ReportPropertyChanging("ShowSourceIndicator");
                _ShowSourceIndicator = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("ShowSourceIndicator");
            }
        }
        private global::System.Boolean _ShowSourceIndicator;
        
        /// <summary>
        /// There are no comments for ColorThemeKey in the schema.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.String ColorThemeKey {
            get {
                return _ColorThemeKey;
            }
            set {
                ReportPropertyChanging("ColorThemeKey");
                _ColorThemeKey = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("ColorThemeKey");
            }
        }
        private global::System.String _ColorThemeKey;
        
        /// <summary>
        /// There are no comments for LastGroupMapping in the schema.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.String LastGroupMapping {
            get {
                return _LastGroupMapping;
            }
            set {
                ReportPropertyChanging("LastGroupMapping");
                _LastGroupMapping = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("LastGroupMapping");
            }
        }
        private global::System.String _LastGroupMapping;
        
        /// <summary>
        /// There are no comments for LastGroupMappingOrder in the schema.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.String LastGroupMappingOrder {
            get {
                return _LastGroupMappingOrder;
            }
            set {
                ReportPropertyChanging("LastGroupMappingOrder");
                _LastGroupMappingOrder = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("LastGroupMappingOrder");
            }
        }
        private global::System.String _LastGroupMappingOrder;
        
        /// <summary>
        /// There are no comments for LastElementInstanceSortType in the schema.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.String LastElementInstanceSortType {
            get {
                return _LastElementInstanceSortType;
            }
            set {
                ReportPropertyChanging("LastElementInstanceSortType");
                _LastElementInstanceSortType = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("LastElementInstanceSortType");
            }
        }
        private global::System.String _LastElementInstanceSortType;
        
        /// <summary>
        /// There are no comments for LastElementInstanceOrder in the schema.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.String LastElementInstanceOrder {
            get {
                return _LastElementInstanceOrder;
            }
            set {
                ReportPropertyChanging("LastElementInstanceOrder");
                _LastElementInstanceOrder = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("LastElementInstanceOrder");
            }
        }
        private global::System.String _LastElementInstanceOrder;
        
        /// <summary>
        /// There are no comments for MediaTrayHeight in the schema.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<global::System.Decimal> MediaTrayHeight {
            get {
                return _MediaTrayHeight;
            }
            set {
                ReportPropertyChanging("MediaTrayHeight");
                _MediaTrayHeight = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("MediaTrayHeight");
            }
        }
        private Nullable<global::System.Decimal> _MediaTrayHeight;
        
        /// <summary>
        /// There are no comments for IsMediaTrayExpanded in the schema.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Boolean IsMediaTrayExpanded {
            get {
                return _IsMediaTrayExpanded;
            }
            set {
                ReportPropertyChanging("IsMediaTrayExpanded");
                _IsMediaTrayExpanded = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("IsMediaTrayExpanded");
            }
        }
        private global::System.Boolean _IsMediaTrayExpanded;
        
        /// <summary>
        /// There are no comments for ShowFileExtension in the schema.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Boolean ShowFileExtension {
            get {
                return _ShowFileExtension;
            }
            set {
                ReportPropertyChanging("ShowFileExtension");
                _ShowFileExtension = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("ShowFileExtension");
            }
        }
        private global::System.Boolean _ShowFileExtension;
        
        /// <summary>
        /// There are no comments for IsAnimationEnabled in the schema.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Boolean IsAnimationEnabled {
            get {
                return _IsAnimationEnabled;
            }
            set {
                ReportPropertyChanging("IsAnimationEnabled");
                _IsAnimationEnabled = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("IsAnimationEnabled");
            }
        }
        private global::System.Boolean _IsAnimationEnabled;
        
        /// <summary>
        /// There are no comments for ShowEffectPreview in the schema.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Boolean ShowEffectPreview {
            get {
                return _ShowEffectPreview;
            }
            set {
                ReportPropertyChanging("ShowEffectPreview");
                _ShowEffectPreview = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("ShowEffectPreview");
            }
        }
        private global::System.Boolean _ShowEffectPreview;
        
        /// <summary>
        /// There are no comments for FileDoubleClickToEdit in the schema.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Boolean FileDoubleClickToEdit {
            get {
                return _FileDoubleClickToEdit;
            }
            set {
                ReportPropertyChanging("FileDoubleClickToEdit");
                _FileDoubleClickToEdit = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("FileDoubleClickToEdit");
            }
        }
        private global::System.Boolean _FileDoubleClickToEdit;
        
        /// <summary>
        /// There are no comments for ViewerMousewheelZoom in the schema.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Boolean ViewerMousewheelZoom {
            get {
                return _ViewerMousewheelZoom;
            }
            set {
                ReportPropertyChanging("ViewerMousewheelZoom");
                _ViewerMousewheelZoom = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("ViewerMousewheelZoom");
            }
        }
        private global::System.Boolean _ViewerMousewheelZoom;
        
        /// <summary>
        /// There are no comments for ViewerShowImageInfo in the schema.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Boolean ViewerShowImageInfo {
            get {
                return _ViewerShowImageInfo;
            }
            set {
                ReportPropertyChanging("ViewerShowImageInfo");
                _ViewerShowImageInfo = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("ViewerShowImageInfo");
            }
        }
        private global::System.Boolean _ViewerShowImageInfo;
        
        /// <summary>
        /// There are no comments for ViewerSlideshowImageDuration in the schema.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 ViewerSlideshowImageDuration {
            get {
                return _ViewerSlideshowImageDuration;
            }
            set {
                ReportPropertyChanging("ViewerSlideshowImageDuration");
                _ViewerSlideshowImageDuration = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("ViewerSlideshowImageDuration");
            }
        }
        private global::System.Int32 _ViewerSlideshowImageDuration;
        
        /// <summary>
        /// There are no comments for ViewerIsToolbarPinned in the schema.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Boolean ViewerIsToolbarPinned {
            get {
                return _ViewerIsToolbarPinned;
            }
            set {
                ReportPropertyChanging("ViewerIsToolbarPinned");
                _ViewerIsToolbarPinned = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("ViewerIsToolbarPinned");
            }
        }
        private global::System.Boolean _ViewerIsToolbarPinned;
        
        /// <summary>
        /// There are no comments for VideoCardModel in the schema.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Boolean VideoCardModel {
            get {
                return _VideoCardModel;
            }
            set {
                ReportPropertyChanging("VideoCardModel");
                _VideoCardModel = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("VideoCardModel");
            }
        }
        private global::System.Boolean _VideoCardModel;
        
        /// <summary>
        /// There are no comments for EditorMaxPixel in the schema.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int64 EditorMaxPixel {
            get {
                return _EditorMaxPixel;
            }
            set {
                ReportPropertyChanging("EditorMaxPixel");
                _EditorMaxPixel = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("EditorMaxPixel");
            }
        }
        private global::System.Int64 _EditorMaxPixel;
        
        /// <summary>
        /// There are no comments for ShowWelcomeScreen in the schema.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Boolean ShowWelcomeScreen {
            get {
                return _ShowWelcomeScreen;
            }
            set {
                ReportPropertyChanging("ShowWelcomeScreen");
                _ShowWelcomeScreen = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("ShowWelcomeScreen");
            }
        }
        private global::System.Boolean _ShowWelcomeScreen;
        
        /// <summary>
        /// There are no comments for IsMaximized in the schema.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Boolean IsMaximized {
            get {
                return _IsMaximized;
            }
            set {
                ReportPropertyChanging("IsMaximized");
                _IsMaximized = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("IsMaximized");
            }
        }
        private global::System.Boolean _IsMaximized;
        
        /// <summary>
        /// There are no comments for ScanPictureLibrary in the schema.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Boolean ScanPictureLibrary {
            get {
                return _ScanPictureLibrary;
            }
            set {
                ReportPropertyChanging("ScanPictureLibrary");
                _ScanPictureLibrary = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("ScanPictureLibrary");
            }
        }
        private global::System.Boolean _ScanPictureLibrary;
        #endregion
    }
    #endregion
    
    #region ExcludedFolder
    /// <summary>
    /// There are no comments for DatabaseModel.ExcludedFolder in the schema.
    /// </summary>
    [EdmEntityTypeAttribute(NamespaceName="DatabaseModel", Name="ExcludedFolder")]
    [Serializable()]
    [DataContractAttribute(IsReference=true)]
    public class ExcludedFolder : EntityObject {
        /// <summary>
        /// Create a new ExcludedFolder object.
        /// </summary>
        /// <param name="id">Initial value of the Id property.</param>
        /// <param name="path">Initial value of the Path property.</param>
        /// <param name="sourceId">Initial value of the SourceId property.</param>
        public static ExcludedFolder CreateExcludedFolder(global::System.Guid id, global::System.String path, global::System.Guid sourceId) {
            ExcludedFolder excludedFolder = new ExcludedFolder();
            excludedFolder.Id = id;
            excludedFolder.Path = path;
            excludedFolder.SourceId = sourceId;
            return excludedFolder;
        }
        #region Primitive Properties
        /// <summary>
        /// There are no comments for Id in the schema.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Guid Id {
            get {
                return _Id;
            }
            set {
                if (_Id != value) {
                    ReportPropertyChanging("Id");
                    _Id = StructuralObject.SetValidValue(value);
                    ReportPropertyChanged("Id");
                }
            }
        }
        private global::System.Guid _Id;
        
        /// <summary>
        /// There are no comments for Path in the schema.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.String Path {
            get {
                return _Path;
            }
            set {
                ReportPropertyChanging("Path");
                _Path = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("Path");
            }
        }
        private global::System.String _Path;
        
        /// <summary>
        /// There are no comments for SourceId in the schema.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Guid SourceId {
            get {
                return _SourceId;
            }
            set {
                ReportPropertyChanging("SourceId");
                _SourceId = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("SourceId");
            }
        }
        private global::System.Guid _SourceId;
        #endregion
        #region Navigation Properties
        
        /// <summary>
        /// There are no comments for Source in the schema.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("DatabaseModel", "FK_ExcludedPath_SourceId", "Source")]
        public Source Source {
            get {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Source>("DatabaseModel.FK_ExcludedPath_SourceId", "Source").Value;
            }
            set {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Source>("DatabaseModel.FK_ExcludedPath_SourceId", "Source").Value = value;
            }
        }
        /// <summary>
        /// There are no comments for Source in the schema.
        /// </summary>
        [BrowsableAttribute(false)]
        [DataMemberAttribute()]
        public EntityReference<Source> SourceReference {
            get {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Source>("DatabaseModel.FK_ExcludedPath_SourceId", "Source");
            }
            set {
                if ((value != null)) {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<Source>("DatabaseModel.FK_ExcludedPath_SourceId", "Source", value);
                }
            }
        }

        #endregion
    }
    #endregion

    #region FacebookSetting
    /// <summary>
    /// There are no comments for FacebookSetting in the schema.
    /// </summary>
    [EdmEntityTypeAttribute(NamespaceName="DatabaseModel", Name="FacebookSetting")]
    [Serializable()]
    [DataContractAttribute(IsReference=true)]
    public class FacebookSetting : EntityObject {
        /// <summary>
        /// Create a new FacebookSetting object.
        /// </summary>
        /// <param name="id">Initial value of the Id property.</param>
        /// <param name="isRefresh">Initial value of the IsRefresh property.</param>
        /// <param name="timer">Initial value of the Timer property.</param>
        /// <param name="scanContacts">Initial value of the ScanContacts property.</param>
        /// <param name="sourceId">Initial value of the SourceId property.</param>
        public static FacebookSetting CreateFacebookSetting(global::System.Guid id, global::System.Boolean isRefresh, global::System.Int32 timer, global::System.Boolean scanContacts, global::System.Guid sourceId) {
            FacebookSetting facebookSetting = new FacebookSetting();
            facebookSetting.Id = id;
            facebookSetting.IsRefresh = isRefresh;
            facebookSetting.Timer = timer;
            facebookSetting.ScanContacts = scanContacts;
            facebookSetting.SourceId = sourceId;
            return facebookSetting;
        }
        #region Primitive Properties
        /// <summary>
        /// There are no comments for Id in the schema.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Guid Id {
            get {
                return _Id;
            }
            set {
                if (_Id != value) {
                    ReportPropertyChanging("Id");
                    _Id = StructuralObject.SetValidValue(value);
                    ReportPropertyChanged("Id");
                }
            }
        }
        private global::System.Guid _Id;
        
        /// <summary>
        /// There are no comments for IsRefresh in the schema.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Boolean IsRefresh {
            get {
                return _IsRefresh;
            }
            set {
                ReportPropertyChanging("IsRefresh");
                _IsRefresh = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("IsRefresh");
            }
        }
        private global::System.Boolean _IsRefresh;
        
        /// <summary>
        /// There are no comments for Timer in the schema.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 Timer {
            get {
                return _Timer;
            }
            set {
                ReportPropertyChanging("Timer");
                _Timer = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("Timer");
            }
        }
        private global::System.Int32 _Timer;
        
        /// <summary>
        /// There are no comments for ScanContacts in the schema.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Boolean ScanContacts {
            get {
                return _ScanContacts;
            }
            set {
                ReportPropertyChanging("ScanContacts");
                _ScanContacts = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("ScanContacts");
            }
        }
        private global::System.Boolean _ScanContacts;
        
        /// <summary>
        /// There are no comments for SourceId in the schema.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Guid SourceId {
            get {
                return _SourceId;
            }
            set {
                ReportPropertyChanging("SourceId");
                _SourceId = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("SourceId");
            }
        }
        private global::System.Guid _SourceId;
        
        /// <summary>
        /// There are no comments for Token in the schema.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.String Token {
            get {
                return _Token;
            }
            set {
                ReportPropertyChanging("Token");
                _Token = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("Token");
            }
        }
        private global::System.String _Token;
        
        /// <summary>
        /// There are no comments for Folders in the schema.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.String Folders {
            get {
                return _Folders;
            }
            set {
                ReportPropertyChanging("Folders");
                _Folders = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("Folders");
            }
        }
        private global::System.String _Folders;
        #endregion
        #region Navigation Properties
        
        /// <summary>
        /// There are no comments for Source in the schema.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("DatabaseModel", "Source_FacebookSetting", "Source")]
        public Source Source {
            get {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Source>("DatabaseModel.Source_FacebookSetting", "Source").Value;
            }
            set {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Source>("DatabaseModel.Source_FacebookSetting", "Source").Value = value;
            }
        }
        /// <summary>
        /// There are no comments for Source in the schema.
        /// </summary>
        [BrowsableAttribute(false)]
        [DataMemberAttribute()]
        public EntityReference<Source> SourceReference {
            get {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Source>("DatabaseModel.Source_FacebookSetting", "Source");
            }
            set {
                if ((value != null)) {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<Source>("DatabaseModel.Source_FacebookSetting", "Source", value);
                }
            }
        }
        #endregion

        #region Custom methods
        public static FacebookSetting GetDefault(Guid sourceId) {
            var item = new FacebookSetting { Id = Guid.NewGuid() };
            item.IsRefresh = true;
            item.ScanContacts = false;
            item.SourceId = sourceId;
            item.Timer = 5;
            return item;
        }
        #endregion
    }
    #endregion

    #endregion
}
