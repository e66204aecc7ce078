/*
 * Entity classes of the DatabaseModel: templates and the localized rows of papers and paper kinds,
 * in the Entity Framework EntityObject style. Each scalar property writes its field through a
 * private Set that wraps the assignment in ReportPropertyChanging and ReportPropertyChanged, so
 * the object context sees every write. Key properties call Set only when the value differs.
 * Non-nullable strings pass through StructuralObject.SetValidValue, which throws on null.
 * Template's navigation properties read and write through the entity's RelationshipManager, using
 * the relationship and role names given in their attributes.
 */
using System;
using System.Data.Objects.DataClasses;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Telranix.AldeTro.Data
{
    /// <summary>
    /// Template entity of the DatabaseModel: a design file of a paper kind with its localized names.
    /// </summary>
    [EdmEntityTypeAttribute(NamespaceName = "DatabaseModel", Name = "Template")]
    [Serializable()]
    [DataContractAttribute(IsReference = true)]
    public partial class Template : EntityObject
    {
        /// <summary>
        /// Backing fields of the scalar properties, which are only written through Set so that
        /// change tracking is reported.
        /// </summary>
        private int _Id, _PaperKindId, _TouchCount;
        private Guid _Guid;
        private string _FileName, _Extension, _Version;
        private bool _IsLandscape, _IsHidden;
        private DateTime _CreationTime, _TouchTime;

        /// <summary>
        /// The change is reported before and after the assignment, in that order, so the tracker
        /// can record the old value and then the new one.
        /// </summary>
        private void Set<T>(ref T field, T value, string name)
        {
            ReportPropertyChanging(name);
            field = value;
            ReportPropertyChanged(name);
        }

        /// <summary>
        /// Id is the entity key. Setting it to its current value skips Set, so nothing is reported.
        /// Other properties report even when the value is the same.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty = true, IsNullable = false)]
        [DataMemberAttribute()]
        public int Id { get { return _Id; } set { if (_Id != value) Set(ref _Id, value, "Id"); } }

        /// <summary>
        /// Guid is a value type, so the nullability check used for strings does not apply.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty = false, IsNullable = false)]
        [DataMemberAttribute()]
        public Guid Guid { get { return _Guid; } set { Set(ref _Guid, value, "Guid"); } }

        [EdmScalarPropertyAttribute(EntityKeyProperty = false, IsNullable = false)]
        [DataMemberAttribute()]
        public int PaperKindId { get { return _PaperKindId; } set { Set(ref _PaperKindId, value, "PaperKindId"); } }

        /// <summary>
        /// SetValidValue(value, false) rejects null with an exception before the field is touched,
        /// so FileName is never null after a successful set.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty = false, IsNullable = false)]
        [DataMemberAttribute()]
        public string FileName { get { return _FileName; } set { Set(ref _FileName, StructuralObject.SetValidValue(value, false), "FileName"); } }

        /// <summary>
        /// Extension may be null and is stored as given.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty = false, IsNullable = true)]
        [DataMemberAttribute()]
        public string Extension { get { return _Extension; } set { Set(ref _Extension, value, "Extension"); } }

        [EdmScalarPropertyAttribute(EntityKeyProperty = false, IsNullable = false)]
        [DataMemberAttribute()]
        public bool IsLandscape { get { return _IsLandscape; } set { Set(ref _IsLandscape, value, "IsLandscape"); } }

        /// <summary>
        /// Version is kept non-null the same way as FileName.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty = false, IsNullable = false)]
        [DataMemberAttribute()]
        public string Version { get { return _Version; } set { Set(ref _Version, StructuralObject.SetValidValue(value, false), "Version"); } }

        [EdmScalarPropertyAttribute(EntityKeyProperty = false, IsNullable = false)]
        [DataMemberAttribute()]
        public DateTime CreationTime { get { return _CreationTime; } set { Set(ref _CreationTime, value, "CreationTime"); } }

        [EdmScalarPropertyAttribute(EntityKeyProperty = false, IsNullable = false)]
        [DataMemberAttribute()]
        public DateTime TouchTime { get { return _TouchTime; } set { Set(ref _TouchTime, value, "TouchTime"); } }

        [EdmScalarPropertyAttribute(EntityKeyProperty = false, IsNullable = false)]
        [DataMemberAttribute()]
        public int TouchCount { get { return _TouchCount; } set { Set(ref _TouchCount, value, "TouchCount"); } }

        [EdmScalarPropertyAttribute(EntityKeyProperty = false, IsNullable = false)]
        [DataMemberAttribute()]
        public bool IsHidden { get { return _IsHidden; } set { Set(ref _IsHidden, value, "IsHidden"); } }

        /// <summary>
        /// Ignored by XML and SOAP serialization but included in the data contract.
        /// </summary>
        [EdmRelationshipNavigationPropertyAttribute("DatabaseModel", "FK_PaperKindTemplate", "PaperKind")]
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        public PaperKind PaperKind
        {
            // Reads the related PaperKind through FK_PaperKindTemplate. The value is null while
            // the relationship is not loaded or is not set.
            get { return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<PaperKind>("DatabaseModel.FK_PaperKindTemplate", "PaperKind").Value; }
            // Assigning the reference changes the relationship itself, which the relationship
            // manager tracks apart from the PaperKindId field.
            set { ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<PaperKind>("DatabaseModel.FK_PaperKindTemplate", "PaperKind").Value = value; }
        }

        /// <summary>
        /// The locales collection is linked through TemplateTemplateLocale.
        /// </summary>
        [EdmRelationshipNavigationPropertyAttribute("DatabaseModel", "TemplateTemplateLocale", "TemplateLocale")]
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        public EntityCollection<TemplateLocale> Locales
        {
            // The getter always returns the collection held by the relationship manager, even when
            // nothing is loaded into it yet.
            get { return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<TemplateLocale>("DatabaseModel.TemplateTemplateLocale", "TemplateLocale"); }
            // A null value is ignored and the current collection stays. A non-null collection is
            // attached to the relationship in place of it.
            set { if (value != null) ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<TemplateLocale>("DatabaseModel.TemplateTemplateLocale", "TemplateLocale", value); }
        }
    }

    /// <summary>
    /// Localized name and texts of a paper (DatabaseModel.PaperLocale).
    /// </summary>
    [EdmEntityTypeAttribute(NamespaceName = "DatabaseModel", Name = "PaperLocale")]
    [Serializable()]
    [DataContractAttribute(IsReference = true)]
    public partial class PaperLocale : EntityObject
    {
        /// <summary>
        /// PaperId and LocaleId together form the key, so each paper has at most one row per
        /// locale.
        /// </summary>
        private int _PaperId, _LocaleId;
        private string _Name, _Description, _Reference, _Publisher;

        /// <summary>
        /// This class has its own copy of the reporting Set, with the same changing-then-changed
        /// order as Template's.
        /// </summary>
        private void Set<T>(ref T field, T value, string name)
        {
            ReportPropertyChanging(name);
            field = value;
            ReportPropertyChanged(name);
        }

        /// <summary>
        /// Each key part is only reported when it really changes.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty = true, IsNullable = false)]
        [DataMemberAttribute()]
        public int PaperId { get { return _PaperId; } set { if (_PaperId != value) Set(ref _PaperId, value, "PaperId"); } }

        /// <summary>
        /// The second key part follows the same rule.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty = true, IsNullable = false)]
        [DataMemberAttribute()]
        public int LocaleId { get { return _LocaleId; } set { if (_LocaleId != value) Set(ref _LocaleId, value, "LocaleId"); } }

        /// <summary>
        /// Name, Description, Reference and Publisher accept null and are stored without
        /// validation.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty = false, IsNullable = true)]
        [DataMemberAttribute()]
        public string Name { get { return _Name; } set { Set(ref _Name, value, "Name"); } }

        [EdmScalarPropertyAttribute(EntityKeyProperty = false, IsNullable = true)]
        [DataMemberAttribute()]
        public string Description { get { return _Description; } set { Set(ref _Description, value, "Description"); } }

        [EdmScalarPropertyAttribute(EntityKeyProperty = false, IsNullable = true)]
        [DataMemberAttribute()]
        public string Reference { get { return _Reference; } set { Set(ref _Reference, value, "Reference"); } }

        [EdmScalarPropertyAttribute(EntityKeyProperty = false, IsNullable = true)]
        [DataMemberAttribute()]
        public string Publisher { get { return _Publisher; } set { Set(ref _Publisher, value, "Publisher"); } }
    }

    /// <summary>
    /// Localized name and description of a paper kind (DatabaseModel.PaperKindLocale).
    /// </summary>
    [EdmEntityTypeAttribute(NamespaceName = "DatabaseModel", Name = "PaperKindLocale")]
    [Serializable()]
    [DataContractAttribute(IsReference = true)]
    public partial class PaperKindLocale : EntityObject
    {
        /// <summary>
        /// The row is keyed by paper kind and locale together.
        /// </summary>
        private int _PaperKindId, _LocaleId;
        private string _Name, _Description;

        /// <summary>
        /// This is the same reporting Set used by the two classes above.
        /// </summary>
        private void Set<T>(ref T field, T value, string name)
        {
            ReportPropertyChanging(name);
            field = value;
            ReportPropertyChanged(name);
        }

        /// <summary>
        /// The key parts skip Set when the value is unchanged.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty = true, IsNullable = false)]
        [DataMemberAttribute()]
        public int PaperKindId { get { return _PaperKindId; } set { if (_PaperKindId != value) Set(ref _PaperKindId, value, "PaperKindId"); } }

        [EdmScalarPropertyAttribute(EntityKeyProperty = true, IsNullable = false)]
        [DataMemberAttribute()]
        public int LocaleId { get { return _LocaleId; } set { if (_LocaleId != value) Set(ref _LocaleId, value, "LocaleId"); } }

        /// <summary>
        /// The localized texts may be null.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty = false, IsNullable = true)]
        [DataMemberAttribute()]
        public string Name { get { return _Name; } set { Set(ref _Name, value, "Name"); } }

        [EdmScalarPropertyAttribute(EntityKeyProperty = false, IsNullable = true)]
        [DataMemberAttribute()]
        public string Description { get { return _Description; } set { Set(ref _Description, value, "Description"); } }
    }
}
