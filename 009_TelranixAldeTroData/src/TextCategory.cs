/*
 * Represents a node in a tree of text categories. It has the same shape as the template category
 * tree: an integer key, a Guid, a nullable ParentId and a hidden flag, each kept in a private
 * field behind a setter that reports changes to the Entity Framework context. Parent and Children
 * are the two roles of FK_TextCategoryTextCategory, and the other collections give the localized
 * names and the texts filed in the category. All navigation state lives in the RelationshipManager
 * rather than in fields of this class.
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
    [EdmEntityTypeAttribute(NamespaceName="DatabaseModel", Name="TextCategory")]
    [Serializable()]
    [DataContractAttribute(IsReference=true)]
    public class TextCategory : EntityObject
    {
        #region Factory Method
        /// <summary>
        /// Create a new TextCategory object.
        /// </summary>
        /// <param name="id">Initial value of the Id property.</param>
        /// <param name="guid">Initial value of the Guid property.</param>
        /// <param name="isHidden">Initial value of the IsHidden property.</param>
        public static TextCategory CreateTextCategory(global::System.Int32 id, global::System.Guid guid, global::System.Boolean isHidden)
        {
            // Creates a detached category with its key, Guid and visibility set through the
            // setters. ParentId stays null, so the category starts as a root.
            TextCategory textCategory = new TextCategory();
            textCategory.Id = id;
            textCategory.Guid = guid;
            textCategory.IsHidden = isHidden;
            return textCategory;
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
                // Key guard: writes of the same value are skipped, so code that reassigns the
                // current Id does not trip the key-change check on a tracked entity.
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
                // Reported on every assignment, whether the value changes or not.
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
            set
            {
                // ParentId accepts null as its mapping allows, and SetValidValue returns nullable
                // values unchanged.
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
            set
            {
                // A flag setter with no guard, so each write is reported.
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
        [EdmRelationshipNavigationPropertyAttribute("DatabaseModel", "FK_TextCategoryTextCategory", "TextCategory1")]
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        public EntityCollection<TextCategory> Children
        {
            get
            {
                // Role TextCategory1 is the child end of the self-association. An empty Children
                // may still have children in the store that have not been loaded.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<TextCategory>("DatabaseModel.FK_TextCategoryTextCategory", "TextCategory1");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<TextCategory>("DatabaseModel.FK_TextCategoryTextCategory", "TextCategory1", value);
                }
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmRelationshipNavigationPropertyAttribute("DatabaseModel", "FK_TextCategoryTextCategory", "TextCategory")]
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        public TextCategory Parent
        {
            get
            {
                // Null means no parent entity is attached, either because this category is a root
                // or because its parent has not been loaded.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<TextCategory>("DatabaseModel.FK_TextCategoryTextCategory", "TextCategory").Value;
            }
            // Setting a parent also places this category in that parent's Children, and setting
            // null removes the link.
            set
            {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<TextCategory>("DatabaseModel.FK_TextCategoryTextCategory", "TextCategory").Value = value;
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [BrowsableAttribute(false)]
        [DataMemberAttribute()]
        public EntityReference<TextCategory> ParentReference
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<TextCategory>("DatabaseModel.FK_TextCategoryTextCategory", "TextCategory");
            }
            // Ignores null; a non-null EntityReference is installed through
            // InitializeRelatedReference.
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<TextCategory>("DatabaseModel.FK_TextCategoryTextCategory", "TextCategory", value);
                }
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmRelationshipNavigationPropertyAttribute("DatabaseModel", "FK_TextCategoryTextCategoryLocale", "TextCategoryLocale")]
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        public EntityCollection<TextCategoryLocale> Locales
        {
            get
            {
                // Localized names from FK_TextCategoryTextCategoryLocale, reached through the
                // TextCategoryLocale role.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<TextCategoryLocale>("DatabaseModel.FK_TextCategoryTextCategoryLocale", "TextCategoryLocale");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<TextCategoryLocale>("DatabaseModel.FK_TextCategoryTextCategoryLocale", "TextCategoryLocale", value);
                }
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmRelationshipNavigationPropertyAttribute("DatabaseModel", "TextTextCategory", "Text")]
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        public EntityCollection<Text> Texts
        {
            get
            {
                // Texts is the other end of Text.Categories, and both read TextTextCategory.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<Text>("DatabaseModel.TextTextCategory", "Text");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<Text>("DatabaseModel.TextTextCategory", "Text", value);
                }
            }
        }

        #endregion

    }
}
