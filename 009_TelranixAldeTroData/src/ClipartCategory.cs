/*
 * Defines the ClipartCategory entity as an Entity Framework EntityObject. Scalar properties keep
 * their values in private fields and wrap each write in change notifications, while navigation
 * properties store nothing and delegate to the relationship manager. Categories form a tree
 * through one self-referencing association, seen downward as Children and upward as Parent. They
 * also link to per-locale name rows and to Clipart entities.
 */
namespace Telranix.AldeTro.Data {
    using System;
    using System.ComponentModel;
    using System.Data.Objects.DataClasses;
    using System.Runtime.Serialization;
    using System.Xml.Serialization;

    /// <summary>
    /// IsReference = true makes the DataContractSerializer write each object once and refer back to
    /// it, so the Parent and Children cycle does not recurse endlessly.
    /// </summary>
    [Serializable]
    [EdmEntityType(NamespaceName="DatabaseModel", Name="ClipartCategory")]
    [DataContract(IsReference = true)]
    public class ClipartCategory : EntityObject {
        /// <summary>
        /// Sets only the non-nullable scalars Id, Guid and IsHidden; ParentId stays null and the
        /// new object has no context until one adds it.
        /// </summary>
        public static ClipartCategory CreateClipartCategory(int id, global::System.Guid guid, bool isHidden) {
            return new ClipartCategory
            {
                Id = id,
                Guid = guid,
                IsHidden = isHidden
            };
        }

        private int _Id;
        [EdmScalarProperty(EntityKeyProperty=true, IsNullable=false)]
        [DataMember()]
        public int Id {
            get {
                return this._Id;
            }
            set {
                // Id is the entity key, so a same-value write skips notification; a tracking
                // context rejects a key change report for an attached entity.
                if ((this._Id != value)) {
                    this.ReportPropertyChanging("Id");
                    this._Id = StructuralObject.SetValidValue(value);
                    this.ReportPropertyChanged("Id");
                }
            }
        }

        private global::System.Guid _Guid;
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=false)]
        [DataMember()]
        public global::System.Guid Guid {
            get {
                return this._Guid;
            }
            set {
                // Non-key setters report a change on every write, even when the value is
                // unchanged.
                this.ReportPropertyChanging("Guid");
                this._Guid = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("Guid");
            }
        }

        private global::System.Nullable<int> _ParentId;
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=true)]
        [DataMember()]
        public global::System.Nullable<int> ParentId {
            get {
                return this._ParentId;
            }
            set {
                this.ReportPropertyChanging("ParentId");
                this._ParentId = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("ParentId");
            }
        }

        private bool _IsHidden;
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=false)]
        [DataMember()]
        public bool IsHidden {
            get {
                return this._IsHidden;
            }
            set {
                this.ReportPropertyChanging("IsHidden");
                this._IsHidden = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("IsHidden");
            }
        }

        /// <summary>
        /// Downward role ClipartCategory1 of the self-referencing association whose other role,
        /// ClipartCategory, backs Parent. The relationship manager keeps both ends consistent, so a
        /// child added here reports this category as its Parent.
        /// </summary>
        [XmlIgnore()]
        [SoapIgnore()]
        [DataMember()]
        [EdmRelationshipNavigationProperty("DatabaseModel", "FK_ClipartCategoryClipartCategory", "ClipartCategory1")]
        public EntityCollection<ClipartCategory> Children {
            get {
                return ((IEntityWithRelationships)(this)).RelationshipManager.GetRelatedCollection<ClipartCategory>("DatabaseModel.FK_ClipartCategoryClipartCategory", "ClipartCategory1");
            }
            set {
                // Null is ignored; a non-null collection is bound to this entity through
                // InitializeRelatedCollection, the path taken when deserializing.
                if ((value != null)) {
                    ((IEntityWithRelationships)(this)).RelationshipManager.InitializeRelatedCollection<ClipartCategory>("DatabaseModel.FK_ClipartCategoryClipartCategory", "ClipartCategory1", value);
                }
            }
        }

        /// <summary>
        /// Reading returns the reference's Value, which is null when no parent is attached or
        /// loaded; writing null removes the link.
        /// </summary>
        [XmlIgnore()]
        [SoapIgnore()]
        [DataMember()]
        [EdmRelationshipNavigationProperty("DatabaseModel", "FK_ClipartCategoryClipartCategory", "ClipartCategory")]
        public ClipartCategory Parent {
            get {
                return ((IEntityWithRelationships)(this)).RelationshipManager.GetRelatedReference<ClipartCategory>("DatabaseModel.FK_ClipartCategoryClipartCategory", "ClipartCategory").Value;
            }
            set {
                ((IEntityWithRelationships)(this)).RelationshipManager.GetRelatedReference<ClipartCategory>("DatabaseModel.FK_ClipartCategoryClipartCategory", "ClipartCategory").Value = value;
            }
        }
        /// <summary>
        /// Exposes the EntityReference itself so callers can Load the parent or read its EntityKey;
        /// Browsable(false) hides it in property grids.
        /// </summary>
        [BrowsableAttribute(false)]
        [DataMember()]
        public EntityReference<ClipartCategory> ParentReference {
            get {
                return ((IEntityWithRelationships)(this)).RelationshipManager.GetRelatedReference<ClipartCategory>("DatabaseModel.FK_ClipartCategoryClipartCategory", "ClipartCategory");
            }
            set {
                if ((value != null)) {
                    ((IEntityWithRelationships)(this)).RelationshipManager.InitializeRelatedReference<ClipartCategory>("DatabaseModel.FK_ClipartCategoryClipartCategory", "ClipartCategory", value);
                }
            }
        }

        /// <summary>
        /// One-to-many: each ClipartCategoryLocale has a single Category reference back to its
        /// owning category.
        /// </summary>
        [XmlIgnore()]
        [SoapIgnore()]
        [DataMember()]
        [EdmRelationshipNavigationProperty("DatabaseModel", "FK_ClipartCategoryClipartCategoryLocale", "ClipartCategoryLocale")]
        public EntityCollection<ClipartCategoryLocale> Locales {
            get {
                return ((IEntityWithRelationships)(this)).RelationshipManager.GetRelatedCollection<ClipartCategoryLocale>("DatabaseModel.FK_ClipartCategoryClipartCategoryLocale", "ClipartCategoryLocale");
            }
            set {
                if ((value != null)) {
                    ((IEntityWithRelationships)(this)).RelationshipManager.InitializeRelatedCollection<ClipartCategoryLocale>("DatabaseModel.FK_ClipartCategoryClipartCategoryLocale", "ClipartCategoryLocale", value);
                }
            }
        }

        /// <summary>
        /// Clipart entities related through ClipartClipartCategory; XmlIgnore and SoapIgnore leave
        /// it out of XML and SOAP output, while DataMember keeps it in data-contract output.
        /// </summary>
        [XmlIgnore()]
        [SoapIgnore()]
        [DataMember()]
        [EdmRelationshipNavigationProperty("DatabaseModel", "ClipartClipartCategory", "Clipart")]
        public EntityCollection<Clipart> Cliparts {
            get {
                return ((IEntityWithRelationships)(this)).RelationshipManager.GetRelatedCollection<Clipart>("DatabaseModel.ClipartClipartCategory", "Clipart");
            }
            set {
                if ((value != null)) {
                    ((IEntityWithRelationships)(this)).RelationshipManager.InitializeRelatedCollection<Clipart>("DatabaseModel.ClipartClipartCategory", "Clipart", value);
                }
            }
        }
    }
}
