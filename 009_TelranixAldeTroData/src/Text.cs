/*
 * Represents a text entity identified by an integer key and a Guid, with no other scalar data; its
 * content is reached through related entities. Setters report each edit to the Entity Framework
 * change tracker around SetValidValue. The four collection properties return the EntityCollections
 * that the RelationshipManager keeps for locales, keywords, templates and categories. Assigning
 * null to any of these collections is ignored.
 */
#pragma warning disable 1591

using System;
using System.Data.Objects.DataClasses;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Telranix.AldeTro.Data
{
    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [EdmEntityTypeAttribute(NamespaceName="DatabaseModel", Name="Text")]
    [Serializable()]
    [DataContractAttribute(IsReference=true)]
    public class Text : EntityObject
    {
        #region Factory Method
        /// <summary>
        /// Create a new Text object.
        /// </summary>
        /// <param name="id">Initial value of the Id property.</param>
        /// <param name="guid">Initial value of the Guid property.</param>
        public static Text CreateText(global::System.Int32 id, global::System.Guid guid)
        {
            // Fills the key and the Guid through the setters so both are validated and reported.
            // The related collections hold nothing on a detached instance.
            Text text = new Text();
            text.Id = id;
            text.Guid = guid;
            return text;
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
                // Key guard: the change is reported only when the new Id differs, because Entity
                // Framework refuses a key change on an entity its context tracks.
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
                // No equality check, so each assignment is reported even if the Guid is unchanged.
                this.ReportPropertyChanging("Guid");
                _Guid = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("Guid");
            }
        }
        private global::System.Guid _Guid;

        #endregion

        #region Navigation Properties
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmRelationshipNavigationPropertyAttribute("DatabaseModel", "FK_TextTextLocale", "TextLocale")]
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        public EntityCollection<TextLocale> Locales
        {
            get
            {
                // Returns the TextLocale rows of FK_TextTextLocale; only attached or loaded rows
                // are present until Load is called on the collection.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<TextLocale>("DatabaseModel.FK_TextTextLocale", "TextLocale");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<TextLocale>("DatabaseModel.FK_TextTextLocale", "TextLocale", value);
                }
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmRelationshipNavigationPropertyAttribute("DatabaseModel", "KeywordText", "Keyword")]
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        public EntityCollection<Keyword> Keywords
        {
            get
            {
                // Keywords reads association KeywordText with role Keyword. Adding a keyword here
                // links the two entities in the context, and the link is written when the context
                // saves.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<Keyword>("DatabaseModel.KeywordText", "Keyword");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<Keyword>("DatabaseModel.KeywordText", "Keyword", value);
                }
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmRelationshipNavigationPropertyAttribute("DatabaseModel", "TextTemplate", "Template")]
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        public EntityCollection<Template> Templates
        {
            get
            {
                // Templates comes from association TextTemplate, read from the Template role.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<Template>("DatabaseModel.TextTemplate", "Template");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<Template>("DatabaseModel.TextTemplate", "Template", value);
                }
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmRelationshipNavigationPropertyAttribute("DatabaseModel", "TextTextCategory", "TextCategory")]
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        public EntityCollection<TextCategory> Categories
        {
            get
            {
                // Categories is the inverse of TextCategory.Texts, and both are built on
                // TextTextCategory, so a link made from either side shows up on the other.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<TextCategory>("DatabaseModel.TextTextCategory", "TextCategory");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<TextCategory>("DatabaseModel.TextTextCategory", "TextCategory", value);
                }
            }
        }

        #endregion

    }
}
