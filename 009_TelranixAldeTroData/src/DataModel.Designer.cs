using System;
using System.ComponentModel;
using System.Data.EntityClient;
using System.Data.Objects;
using System.Data.Objects.DataClasses;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Telranix.AldeTro.Data
{
#region Entities

        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmEntityTypeAttribute(NamespaceName="DatabaseModel", Name="Paper")]
        [Serializable()]
        [DataContractAttribute(IsReference=true)]
        public partial class Paper : EntityObject
        {
            /// <summary>
            /// Create a new Paper object.
            /// </summary>
            /// <param name="id">Initial value of the Id property.</param>
            /// <param name="guid">Initial value of the Guid property.</param>
            /// <param name="paperKindId">Initial value of the PaperKindId property.</param>
            /// <param name="size">Initial value of the Size property.</param>
            /// <param name="isDoubleSided">Initial value of the IsDoubleSided property.</param>
            /// <param name="isMirrored">Initial value of the IsMirrored property.</param>
            /// <param name="isHidden">Initial value of the IsHidden property.</param>
            public static Paper CreatePaper(global::System.Int32 id, global::System.Guid guid, global::System.Int32 paperKindId, global::System.String size, global::System.Boolean isDoubleSided, global::System.Boolean isMirrored, global::System.Boolean isHidden)
            {
                Paper paper = new Paper();
                paper.Id = id;
                paper.Guid = guid;
                paper.PaperKindId = paperKindId;
                paper.Size = size;
                paper.IsDoubleSided = isDoubleSided;
                paper.IsMirrored = isMirrored;
                paper.IsHidden = isHidden;
                return paper;
            }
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
            public global::System.Boolean IsDoubleSided
            {
                get
                {
                    return _IsDoubleSided;
                }
                set
                {
                    OnIsDoubleSidedChanging(value);
                    ReportPropertyChanging("IsDoubleSided");
                    _IsDoubleSided = StructuralObject.SetValidValue(value);
                    ReportPropertyChanged("IsDoubleSided");
                    OnIsDoubleSidedChanged();
                }
            }
            private global::System.Boolean _IsDoubleSided;
            partial void OnIsDoubleSidedChanging(global::System.Boolean value);
            partial void OnIsDoubleSidedChanged();
    
            /// <summary>
            /// No Metadata Documentation available.
            /// </summary>
            [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
            [DataMemberAttribute()]
            public global::System.Boolean IsMirrored
            {
                get
                {
                    return _IsMirrored;
                }
                set
                {
                    OnIsMirroredChanging(value);
                    ReportPropertyChanging("IsMirrored");
                    _IsMirrored = StructuralObject.SetValidValue(value);
                    ReportPropertyChanged("IsMirrored");
                    OnIsMirroredChanged();
                }
            }
            private global::System.Boolean _IsMirrored;
            partial void OnIsMirroredChanging(global::System.Boolean value);
            partial void OnIsMirroredChanged();
    
            /// <summary>
            /// No Metadata Documentation available.
            /// </summary>
            [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
            [DataMemberAttribute()]
            public global::System.Boolean IsHidden
            {
                get
                {
                    return _IsHidden;
                }
                set
                {
                    OnIsHiddenChanging(value);
                    ReportPropertyChanging("IsHidden");
                    _IsHidden = StructuralObject.SetValidValue(value);
                    ReportPropertyChanged("IsHidden");
                    OnIsHiddenChanged();
                }
            }
            private global::System.Boolean _IsHidden;
            partial void OnIsHiddenChanging(global::System.Boolean value);
            partial void OnIsHiddenChanged();

            #endregion
            #region Navigation Properties
    
            /// <summary>
            /// No Metadata Documentation available.
            /// </summary>
            [XmlIgnoreAttribute()]
            [SoapIgnore()]
            [DataMemberAttribute()]
            [EdmRelationshipNavigationPropertyAttribute("DatabaseModel", "FK_PaperKindPaper", "PaperKind")]
            public PaperKind PaperKind
            {
                get
                {
                    return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<PaperKind>("DatabaseModel.FK_PaperKindPaper", "PaperKind").Value;
                }
                set
                {
                    ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<PaperKind>("DatabaseModel.FK_PaperKindPaper", "PaperKind").Value = value;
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
                    return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<PaperKind>("DatabaseModel.FK_PaperKindPaper", "PaperKind");
                }
                set
                {
                    if ((value != null))
                    {
                        ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<PaperKind>("DatabaseModel.FK_PaperKindPaper", "PaperKind", value);
                    }
                }
            }
    
            /// <summary>
            /// No Metadata Documentation available.
            /// </summary>
            [XmlIgnoreAttribute()]
            [SoapIgnore()]
            [DataMemberAttribute()]
            [EdmRelationshipNavigationPropertyAttribute("DatabaseModel", "FK_PaperPaperLocale", "PaperLocale")]
            public EntityCollection<PaperLocale> Locales
            {
                get
                {
                    return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<PaperLocale>("DatabaseModel.FK_PaperPaperLocale", "PaperLocale");
                }
                set
                {
                    if ((value != null))
                    {
                        ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<PaperLocale>("DatabaseModel.FK_PaperPaperLocale", "PaperLocale", value);
                    }
                }
            }
    
            /// <summary>
            /// No Metadata Documentation available.
            /// </summary>
            [XmlIgnoreAttribute()]
            [SoapIgnore()]
            [DataMemberAttribute()]
            [EdmRelationshipNavigationPropertyAttribute("DatabaseModel", "FK_PaperZonePlacement", "ZonePlacement")]
            public EntityCollection<ZonePlacement> ZonePlacements
            {
                get
                {
                    return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<ZonePlacement>("DatabaseModel.FK_PaperZonePlacement", "ZonePlacement");
                }
                set
                {
                    if ((value != null))
                    {
                        ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<ZonePlacement>("DatabaseModel.FK_PaperZonePlacement", "ZonePlacement", value);
                    }
                }
            }
    
            /// <summary>
            /// No Metadata Documentation available.
            /// </summary>
            [XmlIgnoreAttribute()]
            [SoapIgnore()]
            [DataMemberAttribute()]
            [EdmRelationshipNavigationPropertyAttribute("DatabaseModel", "PaperPaperCategory", "PaperCategory")]
            public EntityCollection<PaperCategory> Categories
            {
                get
                {
                    return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<PaperCategory>("DatabaseModel.PaperPaperCategory", "PaperCategory");
                }
                set
                {
                    if ((value != null))
                    {
                        ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<PaperCategory>("DatabaseModel.PaperPaperCategory", "PaperCategory", value);
                    }
                }
            }

            #endregion
        }
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmEntityTypeAttribute(NamespaceName="DatabaseModel", Name="PaperCategory")]
        [Serializable()]
        [DataContractAttribute(IsReference=true)]
        public partial class PaperCategory : EntityObject
        {
            /// <summary>
            /// Create a new PaperCategory object.
            /// </summary>
            /// <param name="id">Initial value of the Id property.</param>
            /// <param name="guid">Initial value of the Guid property.</param>
            /// <param name="isHidden">Initial value of the IsHidden property.</param>
            public static PaperCategory CreatePaperCategory(global::System.Int32 id, global::System.Guid guid, global::System.Boolean isHidden)
            {
                PaperCategory paperCategory = new PaperCategory();
                paperCategory.Id = id;
                paperCategory.Guid = guid;
                paperCategory.IsHidden = isHidden;
                return paperCategory;
            }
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
            [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
            [DataMemberAttribute()]
            public Nullable<global::System.Int32> ParentId
            {
                get
                {
                    return _ParentId;
                }
                set
                {
                    OnParentIdChanging(value);
                    ReportPropertyChanging("ParentId");
                    _ParentId = StructuralObject.SetValidValue(value);
                    ReportPropertyChanged("ParentId");
                    OnParentIdChanged();
                }
            }
            private Nullable<global::System.Int32> _ParentId;
            partial void OnParentIdChanging(Nullable<global::System.Int32> value);
            partial void OnParentIdChanged();
    
            /// <summary>
            /// No Metadata Documentation available.
            /// </summary>
            [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
            [DataMemberAttribute()]
            public global::System.Boolean IsHidden
            {
                get
                {
                    return _IsHidden;
                }
                set
                {
                    OnIsHiddenChanging(value);
                    ReportPropertyChanging("IsHidden");
                    _IsHidden = StructuralObject.SetValidValue(value);
                    ReportPropertyChanged("IsHidden");
                    OnIsHiddenChanged();
                }
            }
            private global::System.Boolean _IsHidden;
            partial void OnIsHiddenChanging(global::System.Boolean value);
            partial void OnIsHiddenChanged();

            #endregion
            #region Navigation Properties
    
            /// <summary>
            /// No Metadata Documentation available.
            /// </summary>
            [XmlIgnoreAttribute()]
            [SoapIgnore()]
            [DataMemberAttribute()]
            [EdmRelationshipNavigationPropertyAttribute("DatabaseModel", "FK_PaperCategoryPaperCategory", "PaperCategory1")]
            public EntityCollection<PaperCategory> Children
            {
                get
                {
                    return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<PaperCategory>("DatabaseModel.FK_PaperCategoryPaperCategory", "PaperCategory1");
                }
                set
                {
                    if ((value != null))
                    {
                        ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<PaperCategory>("DatabaseModel.FK_PaperCategoryPaperCategory", "PaperCategory1", value);
                    }
                }
            }
    
            /// <summary>
            /// No Metadata Documentation available.
            /// </summary>
            [XmlIgnoreAttribute()]
            [SoapIgnore()]
            [DataMemberAttribute()]
            [EdmRelationshipNavigationPropertyAttribute("DatabaseModel", "FK_PaperCategoryPaperCategory", "PaperCategory")]
            public PaperCategory Parent
            {
                get
                {
                    return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<PaperCategory>("DatabaseModel.FK_PaperCategoryPaperCategory", "PaperCategory").Value;
                }
                set
                {
                    ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<PaperCategory>("DatabaseModel.FK_PaperCategoryPaperCategory", "PaperCategory").Value = value;
                }
            }
            /// <summary>
            /// No Metadata Documentation available.
            /// </summary>
            [BrowsableAttribute(false)]
            [DataMemberAttribute()]
            public EntityReference<PaperCategory> ParentReference
            {
                get
                {
                    return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<PaperCategory>("DatabaseModel.FK_PaperCategoryPaperCategory", "PaperCategory");
                }
                set
                {
                    if ((value != null))
                    {
                        ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<PaperCategory>("DatabaseModel.FK_PaperCategoryPaperCategory", "PaperCategory", value);
                    }
                }
            }
    
            /// <summary>
            /// No Metadata Documentation available.
            /// </summary>
            [XmlIgnoreAttribute()]
            [SoapIgnore()]
            [DataMemberAttribute()]
            [EdmRelationshipNavigationPropertyAttribute("DatabaseModel", "PaperCategoryPaperCategoryLocale", "PaperCategoryLocale")]
            public EntityCollection<PaperCategoryLocale> Locales
            {
                get
                {
                    return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<PaperCategoryLocale>("DatabaseModel.PaperCategoryPaperCategoryLocale", "PaperCategoryLocale");
                }
                set
                {
                    if ((value != null))
                    {
                        ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<PaperCategoryLocale>("DatabaseModel.PaperCategoryPaperCategoryLocale", "PaperCategoryLocale", value);
                    }
                }
            }
    
            /// <summary>
            /// No Metadata Documentation available.
            /// </summary>
            [XmlIgnoreAttribute()]
            [SoapIgnore()]
            [DataMemberAttribute()]
            [EdmRelationshipNavigationPropertyAttribute("DatabaseModel", "PaperPaperCategory", "Paper")]
            public EntityCollection<Paper> Papers
            {
                get
                {
                    return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<Paper>("DatabaseModel.PaperPaperCategory", "Paper");
                }
                set
                {
                    if ((value != null))
                    {
                        ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<Paper>("DatabaseModel.PaperPaperCategory", "Paper", value);
                    }
                }
            }

            #endregion
        }
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmEntityTypeAttribute(NamespaceName="DatabaseModel", Name="PaperCategoryLocale")]
        [Serializable()]
        [DataContractAttribute(IsReference=true)]
        public partial class PaperCategoryLocale : EntityObject
        {
            /// <summary>
            /// Create a new PaperCategoryLocale object.
            /// </summary>
            /// <param name="categoryId">Initial value of the CategoryId property.</param>
            /// <param name="localeId">Initial value of the LocaleId property.</param>
            /// <param name="name">Initial value of the Name property.</param>
            public static PaperCategoryLocale CreatePaperCategoryLocale(global::System.Int32 categoryId, global::System.Int32 localeId, global::System.String name)
            {
                PaperCategoryLocale paperCategoryLocale = new PaperCategoryLocale();
                paperCategoryLocale.CategoryId = categoryId;
                paperCategoryLocale.LocaleId = localeId;
                paperCategoryLocale.Name = name;
                return paperCategoryLocale;
            }
            #region Primitive Properties
    
            /// <summary>
            /// No Metadata Documentation available.
            /// </summary>
            [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
            [DataMemberAttribute()]
            public global::System.Int32 CategoryId
            {
                get
                {
                    return _CategoryId;
                }
                set
                {
                    if (_CategoryId != value)
                    {
                        OnCategoryIdChanging(value);
                        ReportPropertyChanging("CategoryId");
                        _CategoryId = StructuralObject.SetValidValue(value);
                        ReportPropertyChanged("CategoryId");
                        OnCategoryIdChanged();
                    }
                }
            }
            private global::System.Int32 _CategoryId;
            partial void OnCategoryIdChanging(global::System.Int32 value);
            partial void OnCategoryIdChanged();
    
            /// <summary>
            /// No Metadata Documentation available.
            /// </summary>
            [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
            [DataMemberAttribute()]
            public global::System.Int32 LocaleId
            {
                get
                {
                    return _LocaleId;
                }
                set
                {
                    if (_LocaleId != value)
                    {
                        OnLocaleIdChanging(value);
                        ReportPropertyChanging("LocaleId");
                        _LocaleId = StructuralObject.SetValidValue(value);
                        ReportPropertyChanged("LocaleId");
                        OnLocaleIdChanged();
                    }
                }
            }
            private global::System.Int32 _LocaleId;
            partial void OnLocaleIdChanging(global::System.Int32 value);
            partial void OnLocaleIdChanged();
    
            /// <summary>
            /// No Metadata Documentation available.
            /// </summary>
            [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
            [DataMemberAttribute()]
            public global::System.String Name
            {
                get
                {
                    return _Name;
                }
                set
                {
                    OnNameChanging(value);
                    ReportPropertyChanging("Name");
                    _Name = StructuralObject.SetValidValue(value, false);
                    ReportPropertyChanged("Name");
                    OnNameChanged();
                }
            }
            private global::System.String _Name;
            partial void OnNameChanging(global::System.String value);
            partial void OnNameChanged();

            #endregion
            #region Navigation Properties
    
            /// <summary>
            /// No Metadata Documentation available.
            /// </summary>
            [XmlIgnoreAttribute()]
            [SoapIgnore()]
            [DataMemberAttribute()]
            [EdmRelationshipNavigationPropertyAttribute("DatabaseModel", "LocalePaperCategoryLocale", "Locale")]
            public Locale Locale
            {
                get
                {
                    return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Locale>("DatabaseModel.LocalePaperCategoryLocale", "Locale").Value;
                }
                set
                {
                    ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Locale>("DatabaseModel.LocalePaperCategoryLocale", "Locale").Value = value;
                }
            }
            /// <summary>
            /// No Metadata Documentation available.
            /// </summary>
            [BrowsableAttribute(false)]
            [DataMemberAttribute()]
            public EntityReference<Locale> LocaleReference
            {
                get
                {
                    return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Locale>("DatabaseModel.LocalePaperCategoryLocale", "Locale");
                }
                set
                {
                    if ((value != null))
                    {
                        ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<Locale>("DatabaseModel.LocalePaperCategoryLocale", "Locale", value);
                    }
                }
            }
    
            /// <summary>
            /// No Metadata Documentation available.
            /// </summary>
            [XmlIgnoreAttribute()]
            [SoapIgnore()]
            [DataMemberAttribute()]
            [EdmRelationshipNavigationPropertyAttribute("DatabaseModel", "PaperCategoryPaperCategoryLocale", "PaperCategory")]
            public PaperCategory Category
            {
                get
                {
                    return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<PaperCategory>("DatabaseModel.PaperCategoryPaperCategoryLocale", "PaperCategory").Value;
                }
                set
                {
                    ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<PaperCategory>("DatabaseModel.PaperCategoryPaperCategoryLocale", "PaperCategory").Value = value;
                }
            }
            /// <summary>
            /// No Metadata Documentation available.
            /// </summary>
            [BrowsableAttribute(false)]
            [DataMemberAttribute()]
            public EntityReference<PaperCategory> CategoryReference
            {
                get
                {
                    return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<PaperCategory>("DatabaseModel.PaperCategoryPaperCategoryLocale", "PaperCategory");
                }
                set
                {
                    if ((value != null))
                    {
                        ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<PaperCategory>("DatabaseModel.PaperCategoryPaperCategoryLocale", "PaperCategory", value);
                    }
                }
            }

            #endregion
        }
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmEntityTypeAttribute(NamespaceName="DatabaseModel", Name="PaperKind")]
        [Serializable()]
        [DataContractAttribute(IsReference=true)]
        public partial class PaperKind : EntityObject
        {
            /// <summary>
            /// Create a new PaperKind object.
            /// </summary>
            /// <param name="id">Initial value of the Id property.</param>
            /// <param name="guid">Initial value of the Guid property.</param>
            /// <param name="unit">Initial value of the Unit property.</param>
            /// <param name="isLandscape">Initial value of the IsLandscape property.</param>
            /// <param name="canLandscape">Initial value of the CanLandscape property.</param>
            /// <param name="canPortrait">Initial value of the CanPortrait property.</param>
            public static PaperKind CreatePaperKind(global::System.Int32 id, global::System.Guid guid, global::System.String unit, global::System.Boolean isLandscape, global::System.Boolean canLandscape, global::System.Boolean canPortrait)
            {
                PaperKind paperKind = new PaperKind();
                paperKind.Id = id;
                paperKind.Guid = guid;
                paperKind.Unit = unit;
                paperKind.IsLandscape = isLandscape;
                paperKind.CanLandscape = canLandscape;
                paperKind.CanPortrait = canPortrait;
                return paperKind;
            }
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
            public global::System.String Unit
            {
                get
                {
                    return _Unit;
                }
                set
                {
                    OnUnitChanging(value);
                    ReportPropertyChanging("Unit");
                    _Unit = StructuralObject.SetValidValue(value, false);
                    ReportPropertyChanged("Unit");
                    OnUnitChanged();
                }
            }
            private global::System.String _Unit;
            partial void OnUnitChanging(global::System.String value);
            partial void OnUnitChanged();
    
            /// <summary>
            /// No Metadata Documentation available.
            /// </summary>
            [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
            [DataMemberAttribute()]
            public global::System.Boolean IsLandscape
            {
                get
                {
                    return _IsLandscape;
                }
                set
                {
                    OnIsLandscapeChanging(value);
                    ReportPropertyChanging("IsLandscape");
                    _IsLandscape = StructuralObject.SetValidValue(value);
                    ReportPropertyChanged("IsLandscape");
                    OnIsLandscapeChanged();
                }
            }
            private global::System.Boolean _IsLandscape;
            partial void OnIsLandscapeChanging(global::System.Boolean value);
            partial void OnIsLandscapeChanged();
    
            /// <summary>
            /// No Metadata Documentation available.
            /// </summary>
            [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
            [DataMemberAttribute()]
            public global::System.Boolean CanLandscape
            {
                get
                {
                    return _CanLandscape;
                }
                set
                {
                    OnCanLandscapeChanging(value);
                    ReportPropertyChanging("CanLandscape");
                    _CanLandscape = StructuralObject.SetValidValue(value);
                    ReportPropertyChanged("CanLandscape");
                    OnCanLandscapeChanged();
                }
            }
            private global::System.Boolean _CanLandscape;
            partial void OnCanLandscapeChanging(global::System.Boolean value);
            partial void OnCanLandscapeChanged();
    
            /// <summary>
            /// No Metadata Documentation available.
            /// </summary>
            [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
            [DataMemberAttribute()]
            public global::System.Boolean CanPortrait
            {
                get
                {
                    return _CanPortrait;
                }
                set
                {
                    OnCanPortraitChanging(value);
                    ReportPropertyChanging("CanPortrait");
                    _CanPortrait = StructuralObject.SetValidValue(value);
                    ReportPropertyChanged("CanPortrait");
                    OnCanPortraitChanged();
                }
            }
            private global::System.Boolean _CanPortrait;
            partial void OnCanPortraitChanging(global::System.Boolean value);
            partial void OnCanPortraitChanged();

            #endregion
            #region Navigation Properties
    
            /// <summary>
            /// No Metadata Documentation available.
            /// </summary>
            [XmlIgnoreAttribute()]
            [SoapIgnore()]
            [DataMemberAttribute()]
            [EdmRelationshipNavigationPropertyAttribute("DatabaseModel", "FK_PaperKindPaperKindLocale", "PaperKindLocale")]
            public EntityCollection<PaperKindLocale> Locales
            {
                get
                {
                    return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<PaperKindLocale>("DatabaseModel.FK_PaperKindPaperKindLocale", "PaperKindLocale");
                }
                set
                {
                    if ((value != null))
                    {
                        ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<PaperKindLocale>("DatabaseModel.FK_PaperKindPaperKindLocale", "PaperKindLocale", value);
                    }
                }
            }
    
            /// <summary>
            /// No Metadata Documentation available.
            /// </summary>
            [XmlIgnoreAttribute()]
            [SoapIgnore()]
            [DataMemberAttribute()]
            [EdmRelationshipNavigationPropertyAttribute("DatabaseModel", "FK_PaperKindPaper", "Paper")]
            public EntityCollection<Paper> Papers
            {
                get
                {
                    return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<Paper>("DatabaseModel.FK_PaperKindPaper", "Paper");
                }
                set
                {
                    if ((value != null))
                    {
                        ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<Paper>("DatabaseModel.FK_PaperKindPaper", "Paper", value);
                    }
                }
            }
    
            /// <summary>
            /// No Metadata Documentation available.
            /// </summary>
            [XmlIgnoreAttribute()]
            [SoapIgnore()]
            [DataMemberAttribute()]
            [EdmRelationshipNavigationPropertyAttribute("DatabaseModel", "FK_PaperKindTemplate", "Template")]
            public EntityCollection<Template> Templates
            {
                get
                {
                    return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<Template>("DatabaseModel.FK_PaperKindTemplate", "Template");
                }
                set
                {
                    if ((value != null))
                    {
                        ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<Template>("DatabaseModel.FK_PaperKindTemplate", "Template", value);
                    }
                }
            }
    
            /// <summary>
            /// No Metadata Documentation available.
            /// </summary>
            [XmlIgnoreAttribute()]
            [SoapIgnore()]
            [DataMemberAttribute()]
            [EdmRelationshipNavigationPropertyAttribute("DatabaseModel", "FK_PaperKindZone", "Zone")]
            public EntityCollection<Zone> Zones
            {
                get
                {
                    return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<Zone>("DatabaseModel.FK_PaperKindZone", "Zone");
                }
                set
                {
                    if ((value != null))
                    {
                        ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<Zone>("DatabaseModel.FK_PaperKindZone", "Zone", value);
                    }
                }
            }
    
            /// <summary>
            /// No Metadata Documentation available.
            /// </summary>
            [XmlIgnoreAttribute()]
            [SoapIgnore()]
            [DataMemberAttribute()]
            [EdmRelationshipNavigationPropertyAttribute("DatabaseModel", "PaperKindTemplateCategory", "TemplateCategory")]
            public EntityCollection<TemplateCategory> Categories
            {
                get
                {
                    return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<TemplateCategory>("DatabaseModel.PaperKindTemplateCategory", "TemplateCategory");
                }
                set
                {
                    if ((value != null))
                    {
                        ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<TemplateCategory>("DatabaseModel.PaperKindTemplateCategory", "TemplateCategory", value);
                    }
                }
            }

            #endregion
        }

#endregion

}
