/*
 * Maps a TextLocale row of DatabaseModel for Entity Framework: the localized Title and Content of
 * one text in one locale, identified by the TextId and LocaleId pair. The key setters report a
 * change only when the value differs, while Title and Content report one on every assignment; each
 * write sits between ReportPropertyChanging and ReportPropertyChanged for the object context. The
 * Text and Locale navigation properties and their EntityReference counterparts resolve through
 * RelationshipManager by name strings that must match the EDM associations.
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
    [EdmEntityTypeAttribute(NamespaceName="DatabaseModel", Name="TextLocale")]
    [Serializable()]
    [DataContractAttribute(IsReference=true)]
    public class TextLocale : EntityObject {
        /// <summary>
        /// Create a new TextLocale object.
        /// </summary>
        /// <param name="textId">Initial value of the TextId property.</param>
        /// <param name="localeId">Initial value of the LocaleId property.</param>
        /// <param name="content">Initial value of the Content property.</param>
        public static TextLocale CreateTextLocale(int textId, int localeId, string content) {
            // Title is not a factory parameter, so a new object starts with a null Title, which
            // its nullable column allows; Content passes through its setter and so must not be
            // null.
            return new TextLocale() { TextId = textId, LocaleId = localeId, Content = content };
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public int TextId {
            get {
                return _TextId;
            }
            set {
                // Equality guard: setting TextId from 5 to 5 leaves the tracker untouched, and
                // only a real change raises the notice pair.
                if (_TextId != value) {
                    // The changing notice precedes the assignment so the old key value is captured
                    // before it is overwritten.
                    this.ReportPropertyChanging("TextId");
                    _TextId = StructuralObject.SetValidValue(value);
                    this.ReportPropertyChanged("TextId");
                }
            }
        }
        /// <summary>
        /// Backing field for the text half of the two-part key.
        /// </summary>
        private int _TextId;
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
                // Same guard as TextId for the locale half of the key.
                if (_LocaleId != value) {
                    this.ReportPropertyChanging("LocaleId");
                    _LocaleId = StructuralObject.SetValidValue(value);
                    this.ReportPropertyChanged("LocaleId");
                }
            }
        }
        /// <summary>
        /// Backing field for the locale half of the key.
        /// </summary>
        private int _LocaleId;
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string Title {
            get {
                return _Title;
            }
            set {
                this.ReportPropertyChanging("Title");
                // Passing true tells SetValidValue the column is nullable, so null is stored as
                // given; Title is the only scalar in this class that accepts null.
                _Title = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("Title");
            }
        }
        private string _Title;
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public string Content {
            get {
                return _Content;
            }
            set {
                this.ReportPropertyChanging("Content");
                // Passing false makes SetValidValue throw on a null Content, matching
                // IsNullable=false on the attribute; with no equality check, an unchanged value
                // still raises both notices.
                _Content = StructuralObject.SetValidValue(value, false);
                this.ReportPropertyChanged("Content");
            }
        }
        private string _Content;

        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("DatabaseModel", "FK_LocaleTextLocale", "Locale")]
        public Locale Locale {
            get {
                // Returns the Locale the reference currently holds, or null if none is attached.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Locale>("DatabaseModel.FK_LocaleTextLocale", "Locale").Value;
            }
            set {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Locale>("DatabaseModel.FK_LocaleTextLocale", "Locale").Value = value;
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [BrowsableAttribute(false)]
        [DataMemberAttribute()]
        public EntityReference<Locale> LocaleReference {
            get {
                // Returns the reference object itself, so callers can Load it or inspect its
                // EntityKey.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Locale>("DatabaseModel.FK_LocaleTextLocale", "Locale");
            }
            set {
                // A null argument does nothing; only a non-null reference reaches
                // InitializeRelatedReference.
                if ((value != null)) {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<Locale>("DatabaseModel.FK_LocaleTextLocale", "Locale", value);
                }
            }
        }
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("DatabaseModel", "FK_TextTextLocale", "Text")]
        public Text Text {
            get {
                // Resolves the Text end of FK_TextTextLocale; the qualified name joins the
                // attribute's DatabaseModel namespace with the association name.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Text>("DatabaseModel.FK_TextTextLocale", "Text").Value;
            }
            // Assigning sets Value on the same EntityReference, relinking this row to a different
            // Text.
            set {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Text>("DatabaseModel.FK_TextTextLocale", "Text").Value = value;
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [BrowsableAttribute(false)]
        [DataMemberAttribute()]
        public EntityReference<Text> TextReference {
            get {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Text>("DatabaseModel.FK_TextTextLocale", "Text");
            }
            set {
                // Same null skip as LocaleReference: the Text reference cannot be cleared through
                // this setter.
                if ((value != null)) {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<Text>("DatabaseModel.FK_TextTextLocale", "Text", value);
                }
            }
        }
    }
}
