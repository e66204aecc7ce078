/*
 * Represents one row of the TemplateCategory entity set as an Entity Framework EntityObject, so an
 * object context can track it, save it and relate it to other rows. Each scalar value lives in a
 * private field. Every setter passes the new value through StructuralObject.SetValidValue between
 * ReportPropertyChanging and ReportPropertyChanged, and that is how the change tracker learns of
 * edits. The navigation properties keep no state of their own: each one asks the
 * RelationshipManager, reached through IEntityWithRelationships, for the collection or reference
 * of a named association and role. Categories form a tree through a self-association and also link
 * to locale names, templates and paper kinds.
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
    [EdmEntityTypeAttribute(NamespaceName="DatabaseModel", Name="TemplateCategory")]
    [Serializable()]
    [DataContractAttribute(IsReference=true)]
    public class TemplateCategory : EntityObject
    {
        #region Factory Method
        /// <summary>
        /// Create a new TemplateCategory object.
        /// </summary>
        /// <param name="id">Initial value of the Id property.</param>
        /// <param name="guid">Initial value of the Guid property.</param>
        /// <param name="isHidden">Initial value of the IsHidden property.</param>
        public static TemplateCategory CreateTemplateCategory(global::System.Int32 id, global::System.Guid guid, global::System.Boolean isHidden)
        {
            // Builds a detached instance with the three non-nullable scalars filled in. The values
            // go through the public setters rather than the fields, so they pass SetValidValue and
            // raise change notifications like any later edit. ParentId is left null, so the new
            // category has no parent until one is set, and nothing here adds it to a context.
            TemplateCategory templateCategory = new TemplateCategory();
            templateCategory.Id = id;
            templateCategory.Guid = guid;
            templateCategory.IsHidden = isHidden;
            return templateCategory;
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
                // Id is the entity key, so a change is reported only when the value really
                // differs. Writing the same key again, for example 7 over 7, leaves the tracker
                // untouched, while Entity Framework refuses a reported change to the key of an
                // entity its context already tracks.
                if (_Id != value)
                {
                    this.ReportPropertyChanging("Id");
                    _Id = StructuralObject.SetValidValue(value);
                    this.ReportPropertyChanged("Id");
                }
            }
        }
        private global::System.Int32 _Id;
    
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
                // Unlike Id there is no equality check here, so assigning the same Guid again
                // still raises both change notifications; SetValidValue returns a Guid as it is.
                this.ReportPropertyChanging("Guid");
                _Guid = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("Guid");
            }
        }
        private global::System.Guid _Guid;
    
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
            // ParentId is mapped with IsNullable=true, so null is a valid stored value, and
            // SetValidValue returns the Nullable<int> unchanged, null included.
            set
            {
                this.ReportPropertyChanging("ParentId");
                _ParentId = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("ParentId");
            }
        }
        private Nullable<global::System.Int32> _ParentId;
    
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
            // A plain flag with no guard: every assignment, even false over false, is reported to
            // the change tracker.
            set
            {
                this.ReportPropertyChanging("IsHidden");
                _IsHidden = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("IsHidden");
            }
        }
        private global::System.Boolean _IsHidden;

        #endregion

        #region Navigation Properties
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmRelationshipNavigationPropertyAttribute("DatabaseModel", "FK_TemplateCategoryTemplateCategory", "TemplateCategory1")]
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        public EntityCollection<TemplateCategory> Children
        {
            get
            {
                // Children and Parent are the two ends of one self-association. This getter uses
                // role TemplateCategory1, the many end, and Parent uses role TemplateCategory. The
                // returned EntityCollection holds only the related categories the context has
                // already attached or loaded, and calling Load on it reads the rest from the
                // store.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<TemplateCategory>("DatabaseModel.FK_TemplateCategoryTemplateCategory", "TemplateCategory1");
            }
            set
            {
                // A null assignment is ignored, so this setter cannot clear the children. A
                // non-null collection is handed to InitializeRelatedCollection, which lets a
                // serializer attach a deserialized collection to this end.
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<TemplateCategory>("DatabaseModel.FK_TemplateCategoryTemplateCategory", "TemplateCategory1", value);
                }
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmRelationshipNavigationPropertyAttribute("DatabaseModel", "FK_TemplateCategoryTemplateCategory", "TemplateCategory")]
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        public TemplateCategory Parent
        {
            get
            {
                // Value is null whenever no parent entity is attached to this end, which covers a
                // root category as well as a parent that has not been loaded yet.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<TemplateCategory>("DatabaseModel.FK_TemplateCategoryTemplateCategory", "TemplateCategory").Value;
            }
            // Assigning a category here also shows this one in that category's Children, because
            // both properties read the same association; assigning null removes the link.
            set
            {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<TemplateCategory>("DatabaseModel.FK_TemplateCategoryTemplateCategory", "TemplateCategory").Value = value;
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [BrowsableAttribute(false)]
        [DataMemberAttribute()]
        public EntityReference<TemplateCategory> ParentReference
        {
            get
            {
                // Returns the EntityReference itself rather than its Value, so callers can Load
                // the parent explicitly; BrowsableAttribute(false) keeps it out of property grids.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<TemplateCategory>("DatabaseModel.FK_TemplateCategoryTemplateCategory", "TemplateCategory");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<TemplateCategory>("DatabaseModel.FK_TemplateCategoryTemplateCategory", "TemplateCategory", value);
                }
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmRelationshipNavigationPropertyAttribute("DatabaseModel", "FK_TemplateCategoryTemplateCategoryLocale", "TemplateCategoryLocale")]
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        public EntityCollection<TemplateCategoryLocale> Locales
        {
            get
            {
                // Localized name rows come from FK_TemplateCategoryTemplateCategoryLocale, whose
                // other end is TemplateCategoryLocale.Category, so adding a row here and setting
                // that row's Category are two views of one link.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<TemplateCategoryLocale>("DatabaseModel.FK_TemplateCategoryTemplateCategoryLocale", "TemplateCategoryLocale");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<TemplateCategoryLocale>("DatabaseModel.FK_TemplateCategoryTemplateCategoryLocale", "TemplateCategoryLocale", value);
                }
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmRelationshipNavigationPropertyAttribute("DatabaseModel", "TemplateTemplateCategory", "Template")]
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        public EntityCollection<Template> Templates
        {
            get
            {
                // Templates uses association TemplateTemplateCategory with the Template role, and
                // like the other collections it reflects only entities already in the context
                // until Load is called.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<Template>("DatabaseModel.TemplateTemplateCategory", "Template");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<Template>("DatabaseModel.TemplateTemplateCategory", "Template", value);
                }
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmRelationshipNavigationPropertyAttribute("DatabaseModel", "PaperKindTemplateCategory", "PaperKind")]
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        public EntityCollection<PaperKind> PaperKinds
        {
            get
            {
                // The Xml and Soap ignore attributes keep this and the other navigation properties
                // out of XML serialization. DataMember keeps them in data contract serialization,
                // where IsReference=true lets a category and its related objects refer back to
                // each other without endless nesting.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<PaperKind>("DatabaseModel.PaperKindTemplateCategory", "PaperKind");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<PaperKind>("DatabaseModel.PaperKindTemplateCategory", "PaperKind", value);
                }
            }
        }

        #endregion

    }
}
