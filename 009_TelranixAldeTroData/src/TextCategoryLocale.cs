/*
 * Maps one row of the DatabaseModel TextCategoryLocale entity for the Entity Framework object
 * layer: a locale-specific Name for a text category, identified by the pair CategoryId and
 * LocaleId. Scalar setters wrap each write in ReportPropertyChanging and ReportPropertyChanged so
 * the change tracker sees both the old and the new value. The Locale and Category navigation
 * properties read and write through the entity's RelationshipManager, using relationship name
 * strings that must match the model's associations.
 */
namespace Telranix.AldeTro.Data {
    using System;
    using System.ComponentModel;
    using System.Data.Objects.DataClasses;
    using System.Runtime.Serialization;
    using System.Xml.Serialization;
    
    
    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [EdmEntityTypeAttribute(NamespaceName="DatabaseModel", Name="TextCategoryLocale")]
    [Serializable()]
    [DataContractAttribute(IsReference=true)]
    public class TextCategoryLocale : EntityObject {
        /// <summary>
        /// Create a new TextCategoryLocale object.
        /// </summary>
        /// <param name="categoryId">Initial value of the CategoryId property.</param>
        /// <param name="localeId">Initial value of the LocaleId property.</param>
        /// <param name="name">Initial value of the Name property.</param>
        public static TextCategoryLocale CreateTextCategoryLocale(int categoryId, int localeId, string name) {
            // Assigns through the property setters, so their checks apply: a null name is rejected
            // by SetValidValue, and a key of 0 equals the field's default, so
            // CreateTextCategoryLocale(0, 3, "News") raises no notices for CategoryId while
            // LocaleId goes from 0 to 3 with both notices.
            return new TextCategoryLocale() { CategoryId = categoryId, LocaleId = localeId, Name = name };
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public int CategoryId {
            get {
                return _CategoryId;
            }
            set {
                // Writing the current key value again skips both notifications entirely.
                if (_CategoryId != value) {
                    // Changing is reported before the field is overwritten so the tracker can
                    // capture the original value; Changed follows the write to complete the pair.
                    this.ReportPropertyChanging("CategoryId");
                    _CategoryId = StructuralObject.SetValidValue(value);
                    this.ReportPropertyChanged("CategoryId");
                }
            }
        }
        /// <summary>
        /// Backing field for one half of the composite key; CategoryId together with LocaleId
        /// identifies a row.
        /// </summary>
        private int _CategoryId;
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public int LocaleId {
            get {
                return _LocaleId;
            }
            set {
                // Same equality guard as CategoryId: repeating the current locale id raises no
                // notices.
                if (_LocaleId != value) {
                    this.ReportPropertyChanging("LocaleId");
                    _LocaleId = StructuralObject.SetValidValue(value);
                    this.ReportPropertyChanged("LocaleId");
                }
            }
        }
        /// <summary>
        /// Backing field for the other half of the composite key.
        /// </summary>
        private int _LocaleId;
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public string Name {
            get {
                return _Name;
            }
            // Unlike the key setters there is no equality check, so assigning an identical string
            // still reports a change pair.
            set {
                this.ReportPropertyChanging("Name");
                // Passing false marks the column as non-nullable, so SetValidValue throws on null
                // instead of storing it.
                _Name = StructuralObject.SetValidValue(value, false);
                this.ReportPropertyChanged("Name");
            }
        }
        private string _Name;

        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("DatabaseModel", "FK_LocaleTextCategoryLocale", "Locale")]
        public Locale Locale {
            get {
                // Returns whatever Locale the reference currently holds, or null if none is
                // attached; the qualified name joins the attribute's DatabaseModel namespace with
                // the association name.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Locale>("DatabaseModel.FK_LocaleTextCategoryLocale", "Locale").Value;
            }
            // Assigning goes through the same EntityReference, so the relationship is updated in
            // the RelationshipManager.
            set {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Locale>("DatabaseModel.FK_LocaleTextCategoryLocale", "Locale").Value = value;
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [BrowsableAttribute(false)]
        [DataMemberAttribute()]
        public EntityReference<Locale> LocaleReference {
            get {
                // Exposes the EntityReference object itself, so callers can Load it or read its
                // EntityKey without reading the Locale.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Locale>("DatabaseModel.FK_LocaleTextCategoryLocale", "Locale");
            }
            set {
                // A null argument is skipped, so the reference cannot be cleared through this
                // setter; a non-null one is passed to InitializeRelatedReference.
                if ((value != null)) {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<Locale>("DatabaseModel.FK_LocaleTextCategoryLocale", "Locale", value);
                }
            }
        }
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("DatabaseModel", "FK_TextCategoryTextCategoryLocale", "TextCategory")]
        public TextCategory Category {
            // Same pattern as Locale over the TextCategory end of
            // FK_TextCategoryTextCategoryLocale; XmlIgnore and SoapIgnore keep it out of XML and
            // SOAP serialization, while DataMember keeps it in data-contract serialization.
            get {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<TextCategory>("DatabaseModel.FK_TextCategoryTextCategoryLocale", "TextCategory").Value;
            }
            set {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<TextCategory>("DatabaseModel.FK_TextCategoryTextCategoryLocale", "TextCategory").Value = value;
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [BrowsableAttribute(false)]
        [DataMemberAttribute()]
        public EntityReference<TextCategory> CategoryReference {
            get {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<TextCategory>("DatabaseModel.FK_TextCategoryTextCategoryLocale", "TextCategory");
            }
            set {
                // As with LocaleReference, null input is ignored.
                if ((value != null)) {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<TextCategory>("DatabaseModel.FK_TextCategoryTextCategoryLocale", "TextCategory", value);
                }
            }
        }
    }
}
