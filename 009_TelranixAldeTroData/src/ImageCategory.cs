/*
 * Models a hierarchical image category as an Entity Framework entity with the same shape as
 * ClipartCategory. It has an integer key, a Guid, an optional ParentId and a hidden flag, plus
 * navigation to child and parent categories, per-locale rows and images. Scalars live in private
 * fields with change notifications around each write. Navigation properties keep no state and go
 * through the relationship manager, which keeps both ends of each association in step.
 */
namespace Telranix.AldeTro.Data {
    using System;
    using System.ComponentModel;
    using System.Data.Objects.DataClasses;
    using System.Runtime.Serialization;
    using System.Xml.Serialization;

    [Serializable()]
    [DataContract(IsReference = true)]
    [EdmEntityType(NamespaceName="DatabaseModel", Name="ImageCategory")]
    public class ImageCategory : EntityObject {
        /// <summary>
        /// Supplies only the non-nullable scalars; ParentId is left null, and no parent, children,
        /// locales or images are attached.
        /// </summary>
        public static ImageCategory CreateImageCategory(int id, global::System.Guid guid, bool isHidden) {
            return new ImageCategory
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
                // Guarded so that re-assigning the current Id, for example 5 over 5, raises no key
                // change report that a tracking context would refuse.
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
                // Reports a change on every write, even of the same Guid, since only the key
                // setter compares first.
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
                // SetValidValue passes a null Nullable<int> through, so ParentId can be cleared.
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
        /// Children and Parent are the two roles, ImageCategory1 and ImageCategory, of one
        /// self-referencing association. A category placed in A.Children reports A as its Parent,
        /// because the relationship manager keeps both ends.
        /// </summary>
        [XmlIgnore()]
        [SoapIgnore()]
        [DataMember()]
        [EdmRelationshipNavigationProperty("DatabaseModel", "FK_ImageCategoryImageCategory", "ImageCategory1")]
        public EntityCollection<ImageCategory> Children {
            get {
                return ((IEntityWithRelationships)(this)).RelationshipManager.GetRelatedCollection<ImageCategory>("DatabaseModel.FK_ImageCategoryImageCategory", "ImageCategory1");
            }
            set {
                // Null is skipped; a non-null collection is attached to this entity's relationship
                // manager, which is how deserialized collections are rejoined.
                if ((value != null)) {
                    ((IEntityWithRelationships)(this)).RelationshipManager.InitializeRelatedCollection<ImageCategory>("DatabaseModel.FK_ImageCategoryImageCategory", "ImageCategory1", value);
                }
            }
        }

        /// <summary>
        /// Writing null detaches this category from its parent; reading returns null when no parent
        /// is attached or loaded.
        /// </summary>
        [XmlIgnore()]
        [SoapIgnore()]
        [DataMember()]
        [EdmRelationshipNavigationProperty("DatabaseModel", "FK_ImageCategoryImageCategory", "ImageCategory")]
        public ImageCategory Parent {
            get {
                return ((IEntityWithRelationships)(this)).RelationshipManager.GetRelatedReference<ImageCategory>("DatabaseModel.FK_ImageCategoryImageCategory", "ImageCategory").Value;
            }
            set {
                ((IEntityWithRelationships)(this)).RelationshipManager.GetRelatedReference<ImageCategory>("DatabaseModel.FK_ImageCategoryImageCategory", "ImageCategory").Value = value;
            }
        }
        /// <summary>
        /// Hidden from property grids; use it to Load the parent or reach its EntityKey without
        /// loading it.
        /// </summary>
        [BrowsableAttribute(false)]
        [DataMember()]
        public EntityReference<ImageCategory> ParentReference {
            get {
                return ((IEntityWithRelationships)(this)).RelationshipManager.GetRelatedReference<ImageCategory>("DatabaseModel.FK_ImageCategoryImageCategory", "ImageCategory");
            }
            set {
                // A null assignment is ignored, which leaves the current reference in place.
                if ((value != null)) {
                    ((IEntityWithRelationships)(this)).RelationshipManager.InitializeRelatedReference<ImageCategory>("DatabaseModel.FK_ImageCategoryImageCategory", "ImageCategory", value);
                }
            }
        }

        /// <summary>
        /// Per-locale rows of this category, reached through FK_ImageCategoryImageCategoryLocale.
        /// </summary>
        [XmlIgnore()]
        [SoapIgnore()]
        [DataMember()]
        [EdmRelationshipNavigationProperty("DatabaseModel", "FK_ImageCategoryImageCategoryLocale", "ImageCategoryLocale")]
        public EntityCollection<ImageCategoryLocale> Locales {
            get {
                return ((IEntityWithRelationships)(this)).RelationshipManager.GetRelatedCollection<ImageCategoryLocale>("DatabaseModel.FK_ImageCategoryImageCategoryLocale", "ImageCategoryLocale");
            }
            set {
                if ((value != null)) {
                    ((IEntityWithRelationships)(this)).RelationshipManager.InitializeRelatedCollection<ImageCategoryLocale>("DatabaseModel.FK_ImageCategoryImageCategoryLocale", "ImageCategoryLocale", value);
                }
            }
        }

        /// <summary>
        /// Opposite end of Image.Categories; both ends are collections, so an image can sit in
        /// several categories and a category can hold several images.
        /// </summary>
        [XmlIgnore()]
        [SoapIgnore()]
        [DataMember()]
        [EdmRelationshipNavigationProperty("DatabaseModel", "ImageImageCategory", "Image")]
        public EntityCollection<Image> Images {
            get {
                return ((IEntityWithRelationships)(this)).RelationshipManager.GetRelatedCollection<Image>("DatabaseModel.ImageImageCategory", "Image");
            }
            set {
                if ((value != null)) {
                    ((IEntityWithRelationships)(this)).RelationshipManager.InitializeRelatedCollection<Image>("DatabaseModel.ImageImageCategory", "Image", value);
                }
            }
        }
    }
}
