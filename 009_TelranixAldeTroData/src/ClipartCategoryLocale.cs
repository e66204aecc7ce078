/*
 * Holds one translated Name of a ClipartCategory for one Locale, as an Entity Framework entity
 * whose key is the pair CategoryId and LocaleId. The key setters skip notification when the value
 * is the same, and Name is checked for null on every write. The two navigation properties resolve
 * the owning category and the locale through the relationship manager.
 */
namespace Telranix.AldeTro.Data {
    using System;
    using System.ComponentModel;
    using System.Data.Objects.DataClasses;
    using System.Runtime.Serialization;
    using System.Xml.Serialization;

    [Serializable()]
    [DataContract(IsReference = true)]
    [EdmEntityType(NamespaceName="DatabaseModel", Name="ClipartCategoryLocale")]
    public class ClipartCategoryLocale : EntityObject {
        /// <summary>
        /// Sets both key parts and Name; a null name makes SetValidValue throw a
        /// ConstraintException inside the initializer, so no object is returned without a name.
        /// </summary>
        public static ClipartCategoryLocale CreateClipartCategoryLocale(int categoryId, int localeId, string name) {
            return new ClipartCategoryLocale
            {
                CategoryId = categoryId,
                LocaleId = localeId,
                Name = name
            };
        }

        private int _CategoryId;
        [EdmScalarProperty(EntityKeyProperty=true, IsNullable=false)]
        [DataMember()]
        public int CategoryId {
            get {
                return this._CategoryId;
            }
            set {
                // One half of a composite key: CategoryId 3 with LocaleId 7 identifies a single
                // row, and no other row may repeat that pair. Same-value writes skip the key
                // change report.
                if ((this._CategoryId != value)) {
                    this.ReportPropertyChanging("CategoryId");
                    this._CategoryId = StructuralObject.SetValidValue(value);
                    this.ReportPropertyChanged("CategoryId");
                }
            }
        }

        private int _LocaleId;
        [EdmScalarProperty(EntityKeyProperty=true, IsNullable=false)]
        [DataMember()]
        public int LocaleId {
            get {
                return this._LocaleId;
            }
            set {
                if ((this._LocaleId != value)) {
                    this.ReportPropertyChanging("LocaleId");
                    this._LocaleId = StructuralObject.SetValidValue(value);
                    this.ReportPropertyChanged("LocaleId");
                }
            }
        }

        private string _Name;
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=false)]
        [DataMember()]
        public string Name {
            get {
                return this._Name;
            }
            set {
                this.ReportPropertyChanging("Name");
                // The false argument marks the column non-nullable: assigning null throws
                // ConstraintException before the field changes, though ReportPropertyChanging has
                // already run.
                this._Name = StructuralObject.SetValidValue(value, false);
                this.ReportPropertyChanged("Name");
            }
        }

        /// <summary>
        /// Single-valued end of the association whose collection end is ClipartCategory.Locales;
        /// the relationship manager reflects a change here in that category's Locales.
        /// </summary>
        [XmlIgnore()]
        [SoapIgnore()]
        [DataMember()]
        [EdmRelationshipNavigationProperty("DatabaseModel", "FK_ClipartCategoryClipartCategoryLocale", "ClipartCategory")]
        public ClipartCategory Category {
            get {
                return ((IEntityWithRelationships)(this)).RelationshipManager.GetRelatedReference<ClipartCategory>("DatabaseModel.FK_ClipartCategoryClipartCategoryLocale", "ClipartCategory").Value;
            }
            set {
                ((IEntityWithRelationships)(this)).RelationshipManager.GetRelatedReference<ClipartCategory>("DatabaseModel.FK_ClipartCategoryClipartCategoryLocale", "ClipartCategory").Value = value;
            }
        }
        /// <summary>
        /// Null assignments are ignored; a non-null EntityReference is bound to this entity by
        /// InitializeRelatedReference, as happens during deserialization.
        /// </summary>
        [BrowsableAttribute(false)]
        [DataMember()]
        public EntityReference<ClipartCategory> CategoryReference {
            get {
                return ((IEntityWithRelationships)(this)).RelationshipManager.GetRelatedReference<ClipartCategory>("DatabaseModel.FK_ClipartCategoryClipartCategoryLocale", "ClipartCategory");
            }
            set {
                if ((value != null)) {
                    ((IEntityWithRelationships)(this)).RelationshipManager.InitializeRelatedReference<ClipartCategory>("DatabaseModel.FK_ClipartCategoryClipartCategoryLocale", "ClipartCategory", value);
                }
            }
        }

        /// <summary>
        /// Reference to the Locale entity through FK_LocaleClipartCategoryLocale; reading gives
        /// null when nothing is attached, and writing null removes the link.
        /// </summary>
        [XmlIgnore()]
        [SoapIgnore()]
        [DataMember()]
        [EdmRelationshipNavigationProperty("DatabaseModel", "FK_LocaleClipartCategoryLocale", "Locale")]
        public Locale Locale {
            get {
                return ((IEntityWithRelationships)(this)).RelationshipManager.GetRelatedReference<Locale>("DatabaseModel.FK_LocaleClipartCategoryLocale", "Locale").Value;
            }
            set {
                ((IEntityWithRelationships)(this)).RelationshipManager.GetRelatedReference<Locale>("DatabaseModel.FK_LocaleClipartCategoryLocale", "Locale").Value = value;
            }
        }
        /// <summary>
        /// Raw EntityReference for the locale, used for loading it or inspecting its key.
        /// </summary>
        [BrowsableAttribute(false)]
        [DataMember()]
        public EntityReference<Locale> LocaleReference {
            get {
                return ((IEntityWithRelationships)(this)).RelationshipManager.GetRelatedReference<Locale>("DatabaseModel.FK_LocaleClipartCategoryLocale", "Locale");
            }
            set {
                if ((value != null)) {
                    ((IEntityWithRelationships)(this)).RelationshipManager.InitializeRelatedReference<Locale>("DatabaseModel.FK_LocaleClipartCategoryLocale", "Locale", value);
                }
            }
        }
    }
}
