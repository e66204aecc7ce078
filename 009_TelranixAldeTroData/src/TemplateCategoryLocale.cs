/*
 * Represents one localized name of a template category: a row keyed by the pair CategoryId and
 * LocaleId that holds a required Name. The scalar setters pass values through SetValidValue
 * between change notifications, so the Entity Framework context sees every edit. Two navigation
 * pairs ask the RelationshipManager for the category end and the locale end of their associations.
 * Because the key is the pair, a category has at most one name per locale within a context.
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
    [EdmEntityTypeAttribute(NamespaceName="DatabaseModel", Name="TemplateCategoryLocale")]
    [Serializable()]
    [DataContractAttribute(IsReference=true)]
    public class TemplateCategoryLocale : EntityObject
    {
        #region Factory Method
        /// <summary>
        /// Create a new TemplateCategoryLocale object.
        /// </summary>
        /// <param name="categoryId">Initial value of the CategoryId property.</param>
        /// <param name="localeId">Initial value of the LocaleId property.</param>
        /// <param name="name">Initial value of the Name property.</param>
        public static TemplateCategoryLocale CreateTemplateCategoryLocale(global::System.Int32 categoryId, global::System.Int32 localeId, global::System.String name)
        {
            // Sets both key parts and the name through the setters. Name is mapped as
            // non-nullable, so passing null here fails in the Name setter before any object is
            // returned.
            TemplateCategoryLocale templateCategoryLocale = new TemplateCategoryLocale();
            templateCategoryLocale.CategoryId = categoryId;
            templateCategoryLocale.LocaleId = localeId;
            templateCategoryLocale.Name = name;
            return templateCategoryLocale;
        }

        #endregion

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
                // CategoryId is half of the composite key. Like any key it is reported only when
                // it changes, so reassigning the current value on a tracked row does nothing.
                if (_CategoryId != value)
                {
                    this.ReportPropertyChanging("CategoryId");
                    _CategoryId = StructuralObject.SetValidValue(value);
                    this.ReportPropertyChanged("CategoryId");
                }
            }
        }
        private global::System.Int32 _CategoryId;
    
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
                // Same guard for the other half of the key. For example, a row with CategoryId 3
                // and LocaleId 1 and a row with 3 and 2 are separate names for the same category.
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
                this.ReportPropertyChanging("Name");
                // The false argument tells SetValidValue that null is not allowed, so a null name
                // throws ConstraintException and the field keeps its old value;
                // ReportPropertyChanging has already run by then. An empty string is accepted.
                _Name = StructuralObject.SetValidValue(value, false);
                this.ReportPropertyChanged("Name");
            }
        }
        private global::System.String _Name;

        #endregion

        #region Navigation Properties
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmRelationshipNavigationPropertyAttribute("DatabaseModel", "FK_LocaleTemplateCategoryLocale", "Locale")]
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        public Locale Locale
        {
            get
            {
                // Read through FK_LocaleTemplateCategoryLocale. Value stays null until the locale
                // entity is attached or loaded, even when LocaleId already holds a number.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Locale>("DatabaseModel.FK_LocaleTemplateCategoryLocale", "Locale").Value;
            }
            set
            {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Locale>("DatabaseModel.FK_LocaleTemplateCategoryLocale", "Locale").Value = value;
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
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Locale>("DatabaseModel.FK_LocaleTemplateCategoryLocale", "Locale");
            }
            // Null is ignored; a non-null EntityReference is installed with
            // InitializeRelatedReference, for example when a deserialized reference is reattached.
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<Locale>("DatabaseModel.FK_LocaleTemplateCategoryLocale", "Locale", value);
                }
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmRelationshipNavigationPropertyAttribute("DatabaseModel", "FK_TemplateCategoryTemplateCategoryLocale", "TemplateCategory")]
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        public TemplateCategory Category
        {
            get
            {
                // Category is the inverse end of TemplateCategory.Locales, so setting it to a
                // category also puts this row into that category's Locales collection.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<TemplateCategory>("DatabaseModel.FK_TemplateCategoryTemplateCategoryLocale", "TemplateCategory").Value;
            }
            set
            {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<TemplateCategory>("DatabaseModel.FK_TemplateCategoryTemplateCategoryLocale", "TemplateCategory").Value = value;
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [BrowsableAttribute(false)]
        [DataMemberAttribute()]
        public EntityReference<TemplateCategory> CategoryReference
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<TemplateCategory>("DatabaseModel.FK_TemplateCategoryTemplateCategoryLocale", "TemplateCategory");
            }
            // As with LocaleReference, a null assignment does nothing and only a non-null
            // reference is installed.
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<TemplateCategory>("DatabaseModel.FK_TemplateCategoryTemplateCategoryLocale", "TemplateCategory", value);
                }
            }
        }

        #endregion

    }
}
