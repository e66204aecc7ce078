/*
 * Represents a per-locale entry for a template, keyed by the pair TemplateId and LocaleId, with an
 * optional Name. It follows the same pattern as the other entities: private fields sit behind
 * setters that report changes around SetValidValue, and navigation properties fetch their ends
 * from the RelationshipManager by association and role name. Unlike the category locale rows, the
 * name here may be null.
 */
#pragma warning disable 1591

using System;
using System.ComponentModel;
using System.Data.Objects.DataClasses;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Telranix.AldeTro.Data
{
    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [EdmEntityTypeAttribute(NamespaceName="DatabaseModel", Name="TemplateLocale")]
    [Serializable()]
    [DataContractAttribute(IsReference=true)]
    public class TemplateLocale : EntityObject
    {
        #region Factory Method
        /// <summary>
        /// Create a new TemplateLocale object.
        /// </summary>
        /// <param name="templateId">Initial value of the TemplateId property.</param>
        /// <param name="localeId">Initial value of the LocaleId property.</param>
        public static TemplateLocale CreateTemplateLocale(global::System.Int32 templateId, global::System.Int32 localeId)
        {
            // Only the two key parts are required, so Name stays null on the returned object,
            // which the mapping allows.
            TemplateLocale templateLocale = new TemplateLocale();
            templateLocale.TemplateId = templateId;
            templateLocale.LocaleId = localeId;
            return templateLocale;
        }

        #endregion

        #region Primitive Properties
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 TemplateId
        {
            get
            {
                return _TemplateId;
            }
            set
            {
                // TemplateId is part of the composite key, and the inequality check means only a
                // real change reaches the change tracker.
                if (_TemplateId != value)
                {
                    this.ReportPropertyChanging("TemplateId");
                    _TemplateId = StructuralObject.SetValidValue(value);
                    this.ReportPropertyChanged("TemplateId");
                }
            }
        }
        private global::System.Int32 _TemplateId;
    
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
                // This is the second key part, so a template can have one entry per locale, such
                // as TemplateId 4 with LocaleId 1 and TemplateId 4 with LocaleId 2.
                if (_LocaleId != value)
                {
                    this.ReportPropertyChanging("LocaleId");
                    _LocaleId = StructuralObject.SetValidValue(value);
                    this.ReportPropertyChanged("LocaleId");
                }
            }
        }
        private global::System.Int32 _LocaleId;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.String Name
        {
            get
            {
                return _Name;
            }
            set
            {
                this.ReportPropertyChanging("Name");
                // The true argument lets SetValidValue accept null, so clearing the name is
                // allowed here, unlike TemplateCategoryLocale.Name, which rejects it.
                _Name = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("Name");
            }
        }
        private global::System.String _Name;

        #endregion

        #region Navigation Properties
        /// <summary>
        /// Template is reached through association TemplateTemplateLocale. Value is null while the
        /// template entity is not in the context, and setting null removes the link.
        /// </summary>
        [EdmRelationshipNavigationPropertyAttribute("DatabaseModel", "TemplateTemplateLocale", "Template")]
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        public Template Template
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Template>("DatabaseModel.TemplateTemplateLocale", "Template").Value;
            }
            set
            {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Template>("DatabaseModel.TemplateTemplateLocale", "Template").Value = value;
            }
        }
        /// <summary>
        /// Exposes the reference object itself, so a caller can Load the template explicitly. It is
        /// hidden from designers, and its setter ignores null.
        /// </summary>
        [BrowsableAttribute(false)]
        [DataMemberAttribute()]
        public EntityReference<Template> TemplateReference
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Template>("DatabaseModel.TemplateTemplateLocale", "Template");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<Template>("DatabaseModel.TemplateTemplateLocale", "Template", value);
                }
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmRelationshipNavigationPropertyAttribute("DatabaseModel", "LocaleTemplateLocale", "Locale")]
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        public Locale Locale
        {
            get
            {
                // Locale uses association LocaleTemplateLocale, which is separate from the
                // association TemplateCategoryLocale uses, so the two kinds of locale link are
                // tracked independently.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Locale>("DatabaseModel.LocaleTemplateLocale", "Locale").Value;
            }
            set
            {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Locale>("DatabaseModel.LocaleTemplateLocale", "Locale").Value = value;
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
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Locale>("DatabaseModel.LocaleTemplateLocale", "Locale");
            }
            // Null is skipped, and only a non-null reference is installed through
            // InitializeRelatedReference.
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<Locale>("DatabaseModel.LocaleTemplateLocale", "Locale", value);
                }
            }
        }

        #endregion

    }
}
