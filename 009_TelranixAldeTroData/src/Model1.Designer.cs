using System;
using System.ComponentModel;
using System.Data.EntityClient;
using System.Data.Objects;
using System.Data.Objects.DataClasses;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Telranix.AldeTro.Data
{
    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [EdmEntityTypeAttribute(NamespaceName="DatabaseModel", Name="Zone")]
    [Serializable()]
    [DataContract(IsReference=true)]
    public partial class Zone : EntityObject
    {
        #region Factory Method
    
        /// <summary>
        /// Create a new Zone object.
        /// </summary>
        /// <param name="id">Initial value of the Id property.</param>
        /// <param name="guid">Initial value of the Guid property.</param>
        /// <param name="paperKindId">Initial value of the PaperKindId property.</param>
        /// <param name="size">Initial value of the Size property.</param>
        /// <param name="side">Initial value of the Side property.</param>
        /// <param name="bleed">Initial value of the Bleed property.</param>
        /// <param name="safeArea">Initial value of the SafeArea property.</param>
        /// <param name="landscapeRotation">Initial value of the LandscapeRotation property.</param>
        /// <param name="portraitRotation">Initial value of the PortraitRotation property.</param>
        public static Zone CreateZone(global::System.Int32 id, global::System.Guid guid, global::System.Int32 paperKindId, global::System.String size, global::System.Byte side, global::System.String bleed, global::System.String safeArea, global::System.Byte landscapeRotation, global::System.Byte portraitRotation)
        {
            Zone zone = new Zone();
            zone.Id = id;
            zone.Guid = guid;
            zone.PaperKindId = paperKindId;
            zone.Size = size;
            zone.Side = side;
            zone.Bleed = bleed;
            zone.SafeArea = safeArea;
            zone.LandscapeRotation = landscapeRotation;
            zone.PortraitRotation = portraitRotation;
            return zone;
        }
        #endregion
        #region Primitive Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 Id
        {
            get
            {
                return _Id;
            }
            set
            {
                if (_Id != value)
                {
                    OnIdChanging(value);
                    ReportPropertyChanging("Id");
                    _Id = StructuralObject.SetValidValue(value);
                    ReportPropertyChanged("Id");
                    OnIdChanged();
                }
            }
        }
        private global::System.Int32 _Id;
        partial void OnIdChanging(global::System.Int32 value);
        partial void OnIdChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Guid Guid
        {
            get
            {
                return _Guid;
            }
            set
            {
                OnGuidChanging(value);
                ReportPropertyChanging("Guid");
                _Guid = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("Guid");
                OnGuidChanged();
            }
        }
        private global::System.Guid _Guid;
        partial void OnGuidChanging(global::System.Guid value);
        partial void OnGuidChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 PaperKindId
        {
            get
            {
                return _PaperKindId;
            }
            set
            {
                OnPaperKindIdChanging(value);
                ReportPropertyChanging("PaperKindId");
                _PaperKindId = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("PaperKindId");
                OnPaperKindIdChanged();
            }
        }
        private global::System.Int32 _PaperKindId;
        partial void OnPaperKindIdChanging(global::System.Int32 value);
        partial void OnPaperKindIdChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.String Size
        {
            get
            {
                return _Size;
            }
            set
            {
                OnSizeChanging(value);
                ReportPropertyChanging("Size");
                _Size = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("Size");
                OnSizeChanged();
            }
        }
        private global::System.String _Size;
        partial void OnSizeChanging(global::System.String value);
        partial void OnSizeChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Byte Side
        {
            get
            {
                return _Side;
            }
            set
            {
                OnSideChanging(value);
                ReportPropertyChanging("Side");
                _Side = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("Side");
                OnSideChanged();
            }
        }
        private global::System.Byte _Side;
        partial void OnSideChanging(global::System.Byte value);
        partial void OnSideChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.String Bleed
        {
            get
            {
                return _Bleed;
            }
            set
            {
                OnBleedChanging(value);
                ReportPropertyChanging("Bleed");
                _Bleed = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("Bleed");
                OnBleedChanged();
            }
        }
        private global::System.String _Bleed;
        partial void OnBleedChanging(global::System.String value);
        partial void OnBleedChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.String SafeArea
        {
            get
            {
                return _SafeArea;
            }
            set
            {
                OnSafeAreaChanging(value);
                ReportPropertyChanging("SafeArea");
                _SafeArea = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("SafeArea");
                OnSafeAreaChanged();
            }
        }
        private global::System.String _SafeArea;
        partial void OnSafeAreaChanging(global::System.String value);
        partial void OnSafeAreaChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.String CropMask
        {
            get
            {
                return _CropMask;
            }
            set
            {
                OnCropMaskChanging(value);
                ReportPropertyChanging("CropMask");
                _CropMask = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("CropMask");
                OnCropMaskChanged();
            }
        }
        private global::System.String _CropMask;
        partial void OnCropMaskChanging(global::System.String value);
        partial void OnCropMaskChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.String BleedMask
        {
            get
            {
                return _BleedMask;
            }
            set
            {
                OnBleedMaskChanging(value);
                ReportPropertyChanging("BleedMask");
                _BleedMask = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("BleedMask");
                OnBleedMaskChanged();
            }
        }
        private global::System.String _BleedMask;
        partial void OnBleedMaskChanging(global::System.String value);
        partial void OnBleedMaskChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.String SafeAreaMask
        {
            get
            {
                return _SafeAreaMask;
            }
            set
            {
                OnSafeAreaMaskChanging(value);
                ReportPropertyChanging("SafeAreaMask");
                _SafeAreaMask = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("SafeAreaMask");
                OnSafeAreaMaskChanged();
            }
        }
        private global::System.String _SafeAreaMask;
        partial void OnSafeAreaMaskChanging(global::System.String value);
        partial void OnSafeAreaMaskChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.String HorizontalFolds
        {
            get
            {
                return _HorizontalFolds;
            }
            set
            {
                OnHorizontalFoldsChanging(value);
                ReportPropertyChanging("HorizontalFolds");
                _HorizontalFolds = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("HorizontalFolds");
                OnHorizontalFoldsChanged();
            }
        }
        private global::System.String _HorizontalFolds;
        partial void OnHorizontalFoldsChanging(global::System.String value);
        partial void OnHorizontalFoldsChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.String VerticalFolds
        {
            get
            {
                return _VerticalFolds;
            }
            set
            {
                OnVerticalFoldsChanging(value);
                ReportPropertyChanging("VerticalFolds");
                _VerticalFolds = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("VerticalFolds");
                OnVerticalFoldsChanged();
            }
        }
        private global::System.String _VerticalFolds;
        partial void OnVerticalFoldsChanging(global::System.String value);
        partial void OnVerticalFoldsChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Byte LandscapeRotation
        {
            get
            {
                return _LandscapeRotation;
            }
            set
            {
                OnLandscapeRotationChanging(value);
                ReportPropertyChanging("LandscapeRotation");
                _LandscapeRotation = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("LandscapeRotation");
                OnLandscapeRotationChanged();
            }
        }
        private global::System.Byte _LandscapeRotation;
        partial void OnLandscapeRotationChanging(global::System.Byte value);
        partial void OnLandscapeRotationChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Byte PortraitRotation
        {
            get
            {
                return _PortraitRotation;
            }
            set
            {
                OnPortraitRotationChanging(value);
                ReportPropertyChanging("PortraitRotation");
                _PortraitRotation = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("PortraitRotation");
                OnPortraitRotationChanged();
            }
        }
        private global::System.Byte _PortraitRotation;
        partial void OnPortraitRotationChanging(global::System.Byte value);
        partial void OnPortraitRotationChanged();

        #endregion
        #region Navigation Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnore()]
        [EdmRelationshipNavigationPropertyAttribute("DatabaseModel", "FK_PaperKindZone", "PaperKind")]
        [DataMemberAttribute()]
        public PaperKind PaperKind
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<PaperKind>("DatabaseModel.FK_PaperKindZone", "PaperKind").Value;
            }
            set
            {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<PaperKind>("DatabaseModel.FK_PaperKindZone", "PaperKind").Value = value;
            }
        }

        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [BrowsableAttribute(false)]
        [DataMemberAttribute()]
        public EntityReference<PaperKind> PaperKindReference
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<PaperKind>("DatabaseModel.FK_PaperKindZone", "PaperKind");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<PaperKind>("DatabaseModel.FK_PaperKindZone", "PaperKind", value);
                }
            }
        }
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnore()]
        [EdmRelationshipNavigationPropertyAttribute("DatabaseModel", "FK_ZoneZonePlacement", "ZonePlacement")]
        [DataMemberAttribute()]
        public EntityCollection<ZonePlacement> ZonePlacements
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<ZonePlacement>("DatabaseModel.FK_ZoneZonePlacement", "ZonePlacement");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<ZonePlacement>("DatabaseModel.FK_ZoneZonePlacement", "ZonePlacement", value);
                }
            }
        }

        #endregion
    }
    
    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [EdmEntityTypeAttribute(NamespaceName="DatabaseModel", Name="ZonePlacement")]
    [Serializable()]
    [DataContract(IsReference=true)]
    public partial class ZonePlacement : EntityObject
    {
        #region Factory Method
    
        /// <summary>
        /// Create a new ZonePlacement object.
        /// </summary>
        /// <param name="paperId">Initial value of the PaperId property.</param>
        /// <param name="zoneId">Initial value of the ZoneId property.</param>
        /// <param name="origin">Initial value of the Origin property.</param>
        public static ZonePlacement CreateZonePlacement(global::System.Int32 paperId, global::System.Int32 zoneId, global::System.String origin)
        {
            ZonePlacement zonePlacement = new ZonePlacement();
            zonePlacement.PaperId = paperId;
            zonePlacement.ZoneId = zoneId;
            zonePlacement.Origin = origin;
            return zonePlacement;
        }
        #endregion
        #region Primitive Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 PaperId
        {
            get
            {
                return _PaperId;
            }
            set
            {
                if (_PaperId != value)
                {
                    OnPaperIdChanging(value);
                    ReportPropertyChanging("PaperId");
                    _PaperId = StructuralObject.SetValidValue(value);
                    ReportPropertyChanged("PaperId");
                    OnPaperIdChanged();
                }
            }
        }
        private global::System.Int32 _PaperId;
        partial void OnPaperIdChanging(global::System.Int32 value);
        partial void OnPaperIdChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 ZoneId
        {
            get
            {
                return _ZoneId;
            }
            set
            {
                if (_ZoneId != value)
                {
                    OnZoneIdChanging(value);
                    ReportPropertyChanging("ZoneId");
                    _ZoneId = StructuralObject.SetValidValue(value);
                    ReportPropertyChanged("ZoneId");
                    OnZoneIdChanged();
                }
            }
        }
        private global::System.Int32 _ZoneId;
        partial void OnZoneIdChanging(global::System.Int32 value);
        partial void OnZoneIdChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.String Origin
        {
            get
            {
                return _Origin;
            }
            set
            {
                OnOriginChanging(value);
                ReportPropertyChanging("Origin");
                _Origin = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("Origin");
                OnOriginChanged();
            }
        }
        private global::System.String _Origin;
        partial void OnOriginChanging(global::System.String value);
        partial void OnOriginChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<global::System.Int32> Columns
        {
            get
            {
                return _Columns;
            }
            set
            {
                OnColumnsChanging(value);
                ReportPropertyChanging("Columns");
                _Columns = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("Columns");
                OnColumnsChanged();
            }
        }
        private Nullable<global::System.Int32> _Columns;
        partial void OnColumnsChanging(Nullable<global::System.Int32> value);
        partial void OnColumnsChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<global::System.Int32> Rows
        {
            get
            {
                return _Rows;
            }
            set
            {
                OnRowsChanging(value);
                ReportPropertyChanging("Rows");
                _Rows = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("Rows");
                OnRowsChanged();
            }
        }
        private Nullable<global::System.Int32> _Rows;
        partial void OnRowsChanging(Nullable<global::System.Int32> value);
        partial void OnRowsChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<global::System.Double> ColumnSpacing
        {
            get
            {
                return _ColumnSpacing;
            }
            set
            {
                OnColumnSpacingChanging(value);
                ReportPropertyChanging("ColumnSpacing");
                _ColumnSpacing = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("ColumnSpacing");
                OnColumnSpacingChanged();
            }
        }
        private Nullable<global::System.Double> _ColumnSpacing;
        partial void OnColumnSpacingChanging(Nullable<global::System.Double> value);
        partial void OnColumnSpacingChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<global::System.Double> RowSpacing
        {
            get
            {
                return _RowSpacing;
            }
            set
            {
                OnRowSpacingChanging(value);
                ReportPropertyChanging("RowSpacing");
                _RowSpacing = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("RowSpacing");
                OnRowSpacingChanged();
            }
        }
        private Nullable<global::System.Double> _RowSpacing;
        partial void OnRowSpacingChanging(Nullable<global::System.Double> value);
        partial void OnRowSpacingChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.String Offsets
        {
            get
            {
                return _Offsets;
            }
            set
            {
                OnOffsetsChanging(value);
                ReportPropertyChanging("Offsets");
                _Offsets = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("Offsets");
                OnOffsetsChanged();
            }
        }
        private global::System.String _Offsets;
        partial void OnOffsetsChanging(global::System.String value);
        partial void OnOffsetsChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.String MaxBleed
        {
            get
            {
                return _MaxBleed;
            }
            set
            {
                OnMaxBleedChanging(value);
                ReportPropertyChanging("MaxBleed");
                _MaxBleed = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("MaxBleed");
                OnMaxBleedChanged();
            }
        }
        private global::System.String _MaxBleed;
        partial void OnMaxBleedChanging(global::System.String value);
        partial void OnMaxBleedChanged();

        #endregion
        #region Navigation Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnore()]
        [EdmRelationshipNavigationPropertyAttribute("DatabaseModel", "FK_PaperZonePlacement", "Paper")]
        [DataMemberAttribute()]
        public Paper Paper
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Paper>("DatabaseModel.FK_PaperZonePlacement", "Paper").Value;
            }
            set
            {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Paper>("DatabaseModel.FK_PaperZonePlacement", "Paper").Value = value;
            }
        }

        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [BrowsableAttribute(false)]
        [DataMemberAttribute()]
        public EntityReference<Paper> PaperReference
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Paper>("DatabaseModel.FK_PaperZonePlacement", "Paper");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<Paper>("DatabaseModel.FK_PaperZonePlacement", "Paper", value);
                }
            }
        }
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnore()]
        [EdmRelationshipNavigationPropertyAttribute("DatabaseModel", "FK_ZoneZonePlacement", "Zone")]
        [DataMemberAttribute()]
        public Zone Zone
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Zone>("DatabaseModel.FK_ZoneZonePlacement", "Zone").Value;
            }
            set
            {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Zone>("DatabaseModel.FK_ZoneZonePlacement", "Zone").Value = value;
            }
        }

        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [BrowsableAttribute(false)]
        [DataMemberAttribute()]
        public EntityReference<Zone> ZoneReference
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Zone>("DatabaseModel.FK_ZoneZonePlacement", "Zone");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<Zone>("DatabaseModel.FK_ZoneZonePlacement", "Zone", value);
                }
            }
        }

        #endregion
    }

}
