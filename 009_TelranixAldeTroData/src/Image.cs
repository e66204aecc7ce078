namespace Telranix.AldeTro.Data {
    using System;
    using System.Data.Objects.DataClasses;
    using System.Runtime.Serialization;
    using System.Xml.Serialization;

    /// <summary>
    /// IsReference keeps one serialized copy of an image that several categories or templates
    /// share.
    /// </summary>
    [Serializable()]
    [DataContract(IsReference = true)]
    [EdmEntityType(NamespaceName="DatabaseModel", Name="Image")]
    public class Image : EntityObject {
        /// <summary>
        /// Takes every non-nullable scalar in one call; a null fileName or extension throws
        /// ConstraintException from the string setters, so an Image cannot be built without both.
        /// </summary>
        public static Image CreateImage(int id, global::System.Guid guid, string fileName, string extension, int width, int height, int fileSize, bool isHidden) {
            return new Image
            {
                Id = id,
                Guid = guid,
                FileName = fileName,
                Extension = extension,
                Width = width,
                Height = height,
                FileSize = fileSize,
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
                // Same-value Id writes are dropped, so the context never sees a key change report
                // for an identical key.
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
                // Guid is not part of the entity key, so unlike Id its setter reports a change on
                // every write without comparing first.
                this.ReportPropertyChanging("Guid");
                this._Guid = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("Guid");
            }
        }

        private string _FileName;
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=false)]
        [DataMember()]
        public string FileName {
            get {
                return this._FileName;
            }
            set {
                this.ReportPropertyChanging("FileName");
                // SetValidValue(value, false) rejects null with ConstraintException but does not
                // check length or content; Extension follows the same rule.
                this._FileName = StructuralObject.SetValidValue(value, false);
                this.ReportPropertyChanged("FileName");
            }
        }

        private string _Extension;
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=false)]
        [DataMember()]
        public string Extension {
            get {
                return this._Extension;
            }
            set {
                this.ReportPropertyChanging("Extension");
                this._Extension = StructuralObject.SetValidValue(value, false);
                this.ReportPropertyChanged("Extension");
            }
        }

        private int _Width;
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=false)]
        [DataMember()]
        public int Width {
            get {
                return this._Width;
            }
            set {
                // No range check happens here: SetValidValue returns an int unchanged, so zero or
                // negative widths are stored as given. The same holds for Height and FileSize.
                this.ReportPropertyChanging("Width");
                this._Width = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("Width");
            }
        }

        private int _Height;
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=false)]
        [DataMember()]
        public int Height {
            get {
                return this._Height;
            }
            set {
                this.ReportPropertyChanging("Height");
                this._Height = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("Height");
            }
        }

        private int _FileSize;
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=false)]
        [DataMember()]
        public int FileSize {
            get {
                return this._FileSize;
            }
            set {
                this.ReportPropertyChanging("FileSize");
                this._FileSize = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("FileSize");
            }
        }

        private string _Copyright;
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=true)]
        [DataMember()]
        public string Copyright {
            get {
                return this._Copyright;
            }
            set {
                this.ReportPropertyChanging("Copyright");
                this._Copyright = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("Copyright");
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
        /// Collection end of ImageImageCategory. ImageCategory.Images is a collection too, so the
        /// association is many-to-many, and adding a category here also shows this image in that
        /// category's Images.
        /// </summary>
        [XmlIgnore()]
        [SoapIgnore()]
        [DataMember()]
        [EdmRelationshipNavigationProperty("DatabaseModel", "ImageImageCategory", "ImageCategory")]
        public EntityCollection<ImageCategory> Categories {
            get {
                return ((IEntityWithRelationships)(this)).RelationshipManager.GetRelatedCollection<ImageCategory>("DatabaseModel.ImageImageCategory", "ImageCategory");
            }
            set {
                // Null is ignored; a non-null collection is bound to this entity via
                // InitializeRelatedCollection, as a data-contract deserializer does with the
                // collection it rebuilt.
                if ((value != null)) {
                    ((IEntityWithRelationships)(this)).RelationshipManager.InitializeRelatedCollection<ImageCategory>("DatabaseModel.ImageImageCategory", "ImageCategory", value);
                }
            }
        }

        /// <summary>
        /// Template entities linked through ImageTemplate, navigated the same way as Categories.
        /// </summary>
        [XmlIgnore()]
        [SoapIgnore()]
        [DataMember()]
        [EdmRelationshipNavigationProperty("DatabaseModel", "ImageTemplate", "Template")]
        public EntityCollection<Template> Templates {
            get {
                return ((IEntityWithRelationships)(this)).RelationshipManager.GetRelatedCollection<Template>("DatabaseModel.ImageTemplate", "Template");
            }
            set {
                if ((value != null)) {
                    ((IEntityWithRelationships)(this)).RelationshipManager.InitializeRelatedCollection<Template>("DatabaseModel.ImageTemplate", "Template", value);
                }
            }
        }

        /// <summary>
        /// Keyword entities linked through KeywordImage; XmlIgnore and SoapIgnore keep all three
        /// collections out of XML and SOAP output, while DataMember keeps them in data-contract
        /// output.
        /// </summary>
        [XmlIgnore()]
        [SoapIgnore()]
        [DataMember()]
        [EdmRelationshipNavigationProperty("DatabaseModel", "KeywordImage", "Keyword")]
        public EntityCollection<Keyword> Keywords {
            get {
                return ((IEntityWithRelationships)(this)).RelationshipManager.GetRelatedCollection<Keyword>("DatabaseModel.KeywordImage", "Keyword");
            }
            set {
                if ((value != null)) {
                    ((IEntityWithRelationships)(this)).RelationshipManager.InitializeRelatedCollection<Keyword>("DatabaseModel.KeywordImage", "Keyword", value);
                }
            }
        }
    }
}
