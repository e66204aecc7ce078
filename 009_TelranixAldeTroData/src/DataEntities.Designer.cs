namespace Telranix.AldeTro.Data
{
    using System;
    using System.Data.EntityClient;
    using System.Data.Objects;
    using System.Data.Objects.DataClasses;
    using System.Runtime.Serialization;
    using System.Xml.Serialization;
    
    
    #region Contexts
    
    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    public partial class DataEntities : ObjectContext
    {
        #region Constructors
    
        /// <summary>
        /// Initializes a new DataEntities object using the connection string found in the 'DataEntities' section of the application configuration file.
        /// </summary>
        public DataEntities() : base("name=DataEntities", "DataEntities")
        {
            this.ContextOptions.LazyLoadingEnabled = true;
        }
    
        /// <summary>
        /// Initialize a new DataEntities object.
        /// </summary>
        public DataEntities(string connectionString) : base(connectionString, "DataEntities")
        {
            this.ContextOptions.LazyLoadingEnabled = true;
        }
    
        /// <summary>
        /// Initialize a new DataEntities object.
        /// </summary>
        public DataEntities(EntityConnection connection) : base(connection, "DataEntities")
        {
            this.ContextOptions.LazyLoadingEnabled = true;
        }

        #endregion
        #region ObjectSet Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<ClipartCategory> ClipartCategories
        {
            get
            {
                if ((_ClipartCategories == null))
                {
                    _ClipartCategories = base.CreateObjectSet<ClipartCategory>("ClipartCategories");
                }
                return _ClipartCategories;
            }
        }
        private ObjectSet<ClipartCategory> _ClipartCategories;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<ClipartCategoryLocale> ClipartCategoryLocales
        {
            get
            {
                if ((_ClipartCategoryLocales == null))
                {
                    _ClipartCategoryLocales = base.CreateObjectSet<ClipartCategoryLocale>("ClipartCategoryLocales");
                }
                return _ClipartCategoryLocales;
            }
        }
        private ObjectSet<ClipartCategoryLocale> _ClipartCategoryLocales;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<Clipart> Cliparts
        {
            get
            {
                if ((_Cliparts == null))
                {
                    _Cliparts = base.CreateObjectSet<Clipart>("Cliparts");
                }
                return _Cliparts;
            }
        }
        private ObjectSet<Clipart> _Cliparts;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<ImageCategory> ImageCategories
        {
            get
            {
                if ((_ImageCategories == null))
                {
                    _ImageCategories = base.CreateObjectSet<ImageCategory>("ImageCategories");
                }
                return _ImageCategories;
            }
        }
        private ObjectSet<ImageCategory> _ImageCategories;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<ImageCategoryLocale> ImageCategoryLocales
        {
            get
            {
                if ((_ImageCategoryLocales == null))
                {
                    _ImageCategoryLocales = base.CreateObjectSet<ImageCategoryLocale>("ImageCategoryLocales");
                }
                return _ImageCategoryLocales;
            }
        }
        private ObjectSet<ImageCategoryLocale> _ImageCategoryLocales;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<Image> Images
        {
            get
            {
                if ((_Images == null))
                {
                    _Images = base.CreateObjectSet<Image>("Images");
                }
                return _Images;
            }
        }
        private ObjectSet<Image> _Images;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<Keyword> Keywords
        {
            get
            {
                if ((_Keywords == null))
                {
                    _Keywords = base.CreateObjectSet<Keyword>("Keywords");
                }
                return _Keywords;
            }
        }
        private ObjectSet<Keyword> _Keywords;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<Locale> Locales
        {
            get
            {
                if ((_Locales == null))
                {
                    _Locales = base.CreateObjectSet<Locale>("Locales");
                }
                return _Locales;
            }
        }
        private ObjectSet<Locale> _Locales;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<PaperKindLocale> PaperKindLocales
        {
            get
            {
                if ((_PaperKindLocales == null))
                {
                    _PaperKindLocales = base.CreateObjectSet<PaperKindLocale>("PaperKindLocales");
                }
                return _PaperKindLocales;
            }
        }
        private ObjectSet<PaperKindLocale> _PaperKindLocales;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<PaperKind> PaperKinds
        {
            get
            {
                if ((_PaperKinds == null))
                {
                    _PaperKinds = base.CreateObjectSet<PaperKind>("PaperKinds");
                }
                return _PaperKinds;
            }
        }
        private ObjectSet<PaperKind> _PaperKinds;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<PaperLocale> PaperLocales
        {
            get
            {
                if ((_PaperLocales == null))
                {
                    _PaperLocales = base.CreateObjectSet<PaperLocale>("PaperLocales");
                }
                return _PaperLocales;
            }
        }
        private ObjectSet<PaperLocale> _PaperLocales;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<Paper> Papers
        {
            get
            {
                if ((_Papers == null))
                {
                    _Papers = base.CreateObjectSet<Paper>("Papers");
                }
                return _Papers;
            }
        }
        private ObjectSet<Paper> _Papers;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<TemplateCategory> TemplateCategories
        {
            get
            {
                if ((_TemplateCategories == null))
                {
                    _TemplateCategories = base.CreateObjectSet<TemplateCategory>("TemplateCategories");
                }
                return _TemplateCategories;
            }
        }
        private ObjectSet<TemplateCategory> _TemplateCategories;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<TemplateCategoryLocale> TemplateCategoryLocales
        {
            get
            {
                if ((_TemplateCategoryLocales == null))
                {
                    _TemplateCategoryLocales = base.CreateObjectSet<TemplateCategoryLocale>("TemplateCategoryLocales");
                }
                return _TemplateCategoryLocales;
            }
        }
        private ObjectSet<TemplateCategoryLocale> _TemplateCategoryLocales;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<Template> Templates
        {
            get
            {
                if ((_Templates == null))
                {
                    _Templates = base.CreateObjectSet<Template>("Templates");
                }
                return _Templates;
            }
        }
        private ObjectSet<Template> _Templates;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<TextCategory> TextCategories
        {
            get
            {
                if ((_TextCategories == null))
                {
                    _TextCategories = base.CreateObjectSet<TextCategory>("TextCategories");
                }
                return _TextCategories;
            }
        }
        private ObjectSet<TextCategory> _TextCategories;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<TextCategoryLocale> TextCategoryLocales
        {
            get
            {
                if ((_TextCategoryLocales == null))
                {
                    _TextCategoryLocales = base.CreateObjectSet<TextCategoryLocale>("TextCategoryLocales");
                }
                return _TextCategoryLocales;
            }
        }
        private ObjectSet<TextCategoryLocale> _TextCategoryLocales;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<TextLocale> TextLocales
        {
            get
            {
                if ((_TextLocales == null))
                {
                    _TextLocales = base.CreateObjectSet<TextLocale>("TextLocales");
                }
                return _TextLocales;
            }
        }
        private ObjectSet<TextLocale> _TextLocales;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<Text> Texts
        {
            get
            {
                if ((_Texts == null))
                {
                    _Texts = base.CreateObjectSet<Text>("Texts");
                }
                return _Texts;
            }
        }
        private ObjectSet<Text> _Texts;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<ZonePlacement> ZonePlacements
        {
            get
            {
                if ((_ZonePlacements == null))
                {
                    _ZonePlacements = base.CreateObjectSet<ZonePlacement>("ZonePlacements");
                }
                return _ZonePlacements;
            }
        }
        private ObjectSet<ZonePlacement> _ZonePlacements;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<Zone> Zones
        {
            get
            {
                if ((_Zones == null))
                {
                    _Zones = base.CreateObjectSet<Zone>("Zones");
                }
                return _Zones;
            }
        }
        private ObjectSet<Zone> _Zones;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<KeywordLocale> KeywordLocales
        {
            get
            {
                if ((_KeywordLocales == null))
                {
                    _KeywordLocales = base.CreateObjectSet<KeywordLocale>("KeywordLocales");
                }
                return _KeywordLocales;
            }
        }
        private ObjectSet<KeywordLocale> _KeywordLocales;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<ColorLabel> ColorLabels
        {
            get
            {
                if ((_ColorLabels == null))
                {
                    _ColorLabels = base.CreateObjectSet<ColorLabel>("ColorLabels");
                }
                return _ColorLabels;
            }
        }
        private ObjectSet<ColorLabel> _ColorLabels;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<PaperCategory> PaperCategories
        {
            get
            {
                if ((_PaperCategories == null))
                {
                    _PaperCategories = base.CreateObjectSet<PaperCategory>("PaperCategories");
                }
                return _PaperCategories;
            }
        }
        private ObjectSet<PaperCategory> _PaperCategories;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<PaperCategoryLocale> PaperCategoryLocales
        {
            get
            {
                if ((_PaperCategoryLocales == null))
                {
                    _PaperCategoryLocales = base.CreateObjectSet<PaperCategoryLocale>("PaperCategoryLocales");
                }
                return _PaperCategoryLocales;
            }
        }
        private ObjectSet<PaperCategoryLocale> _PaperCategoryLocales;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<TemplateLocale> TemplateLocales
        {
            get
            {
                if ((_TemplateLocales == null))
                {
                    _TemplateLocales = base.CreateObjectSet<TemplateLocale>("TemplateLocales");
                }
                return _TemplateLocales;
            }
        }
        private ObjectSet<TemplateLocale> _TemplateLocales;

        #endregion

        #region AddTo Methods
    
        /// <summary>
        /// Deprecated Method for adding a new object to the ClipartCategories EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
        /// </summary>
        public void AddToClipartCategories(ClipartCategory clipartCategory)
        {
            base.AddObject("ClipartCategories", clipartCategory);
        }
    
        /// <summary>
        /// Deprecated Method for adding a new object to the ClipartCategoryLocales EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
        /// </summary>
        public void AddToClipartCategoryLocales(ClipartCategoryLocale clipartCategoryLocale)
        {
            base.AddObject("ClipartCategoryLocales", clipartCategoryLocale);
        }
    
        /// <summary>
        /// Deprecated Method for adding a new object to the Cliparts EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
        /// </summary>
        public void AddToCliparts(Clipart clipart)
        {
            base.AddObject("Cliparts", clipart);
        }
    
        /// <summary>
        /// Deprecated Method for adding a new object to the ImageCategories EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
        /// </summary>
        public void AddToImageCategories(ImageCategory imageCategory)
        {
            base.AddObject("ImageCategories", imageCategory);
        }
    
        /// <summary>
        /// Deprecated Method for adding a new object to the ImageCategoryLocales EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
        /// </summary>
        public void AddToImageCategoryLocales(ImageCategoryLocale imageCategoryLocale)
        {
            base.AddObject("ImageCategoryLocales", imageCategoryLocale);
        }
    
        /// <summary>
        /// Deprecated Method for adding a new object to the Images EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
        /// </summary>
        public void AddToImages(Image image)
        {
            base.AddObject("Images", image);
        }
    
        /// <summary>
        /// Deprecated Method for adding a new object to the Keywords EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
        /// </summary>
        public void AddToKeywords(Keyword keyword)
        {
            base.AddObject("Keywords", keyword);
        }
    
        /// <summary>
        /// Deprecated Method for adding a new object to the Locales EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
        /// </summary>
        public void AddToLocales(Locale locale)
        {
            base.AddObject("Locales", locale);
        }
    
        /// <summary>
        /// Deprecated Method for adding a new object to the PaperKindLocales EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
        /// </summary>
        public void AddToPaperKindLocales(PaperKindLocale paperKindLocale)
        {
            base.AddObject("PaperKindLocales", paperKindLocale);
        }
    
        /// <summary>
        /// Deprecated Method for adding a new object to the PaperKinds EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
        /// </summary>
        public void AddToPaperKinds(PaperKind paperKind)
        {
            base.AddObject("PaperKinds", paperKind);
        }
    
        /// <summary>
        /// Deprecated Method for adding a new object to the PaperLocales EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
        /// </summary>
        public void AddToPaperLocales(PaperLocale paperLocale)
        {
            base.AddObject("PaperLocales", paperLocale);
        }
    
        /// <summary>
        /// Deprecated Method for adding a new object to the Papers EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
        /// </summary>
        public void AddToPapers(Paper paper)
        {
            base.AddObject("Papers", paper);
        }
    
        /// <summary>
        /// Deprecated Method for adding a new object to the TemplateCategories EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
        /// </summary>
        public void AddToTemplateCategories(TemplateCategory templateCategory)
        {
            base.AddObject("TemplateCategories", templateCategory);
        }
    
        /// <summary>
        /// Deprecated Method for adding a new object to the TemplateCategoryLocales EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
        /// </summary>
        public void AddToTemplateCategoryLocales(TemplateCategoryLocale templateCategoryLocale)
        {
            base.AddObject("TemplateCategoryLocales", templateCategoryLocale);
        }
    
        /// <summary>
        /// Deprecated Method for adding a new object to the Templates EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
        /// </summary>
        public void AddToTemplates(Template template)
        {
            base.AddObject("Templates", template);
        }
    
        /// <summary>
        /// Deprecated Method for adding a new object to the TextCategories EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
        /// </summary>
        public void AddToTextCategories(TextCategory textCategory)
        {
            base.AddObject("TextCategories", textCategory);
        }
    
        /// <summary>
        /// Deprecated Method for adding a new object to the TextCategoryLocales EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
        /// </summary>
        public void AddToTextCategoryLocales(TextCategoryLocale textCategoryLocale)
        {
            base.AddObject("TextCategoryLocales", textCategoryLocale);
        }
    
        /// <summary>
        /// Deprecated Method for adding a new object to the TextLocales EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
        /// </summary>
        public void AddToTextLocales(TextLocale textLocale)
        {
            base.AddObject("TextLocales", textLocale);
        }
    
        /// <summary>
        /// Deprecated Method for adding a new object to the Texts EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
        /// </summary>
        public void AddToTexts(Text text)
        {
            base.AddObject("Texts", text);
        }
    
        /// <summary>
        /// Deprecated Method for adding a new object to the ZonePlacements EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
        /// </summary>
        public void AddToZonePlacements(ZonePlacement zonePlacement)
        {
            base.AddObject("ZonePlacements", zonePlacement);
        }
    
        /// <summary>
        /// Deprecated Method for adding a new object to the Zones EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
        /// </summary>
        public void AddToZones(Zone zone)
        {
            base.AddObject("Zones", zone);
        }
    
        /// <summary>
        /// Deprecated Method for adding a new object to the KeywordLocales EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
        /// </summary>
        public void AddToKeywordLocales(KeywordLocale keywordLocale)
        {
            base.AddObject("KeywordLocales", keywordLocale);
        }
    
        /// <summary>
        /// Deprecated Method for adding a new object to the ColorLabels EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
        /// </summary>
        public void AddToColorLabels(ColorLabel colorLabel)
        {
            base.AddObject("ColorLabels", colorLabel);
        }
    
        /// <summary>
        /// Deprecated Method for adding a new object to the PaperCategories EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
        /// </summary>
        public void AddToPaperCategories(PaperCategory paperCategory)
        {
            base.AddObject("PaperCategories", paperCategory);
        }
    
        /// <summary>
        /// Deprecated Method for adding a new object to the PaperCategoryLocales EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
        /// </summary>
        public void AddToPaperCategoryLocales(PaperCategoryLocale paperCategoryLocale)
        {
            base.AddObject("PaperCategoryLocales", paperCategoryLocale);
        }
    
        /// <summary>
        /// Deprecated Method for adding a new object to the TemplateLocales EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
        /// </summary>
        public void AddToTemplateLocales(TemplateLocale templateLocale)
        {
            base.AddObject("TemplateLocales", templateLocale);
        }

        #endregion

    }

    #endregion

    #region Entities
    
    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [Serializable()]
    [DataContract(IsReference=true)]
    [EdmEntityTypeAttribute(NamespaceName="DatabaseModel", Name="Clipart")]
    public partial class Clipart : EntityObject
    {
        #region Factory Method
    
        /// <summary>
        /// Create a new Clipart object.
        /// </summary>
        /// <param name="id">Initial value of the Id property.</param>
        /// <param name="guid">Initial value of the Guid property.</param>
        /// <param name="fileName">Initial value of the FileName property.</param>
        /// <param name="extension">Initial value of the Extension property.</param>
        /// <param name="width">Initial value of the Width property.</param>
        /// <param name="height">Initial value of the Height property.</param>
        /// <param name="fileSize">Initial value of the FileSize property.</param>
        /// <param name="isHidden">Initial value of the IsHidden property.</param>
        public static Clipart CreateClipart(global::System.Int32 id, global::System.Guid guid, global::System.String fileName, global::System.String extension, global::System.Int32 width, global::System.Int32 height, global::System.Int32 fileSize, global::System.Boolean isHidden)
        {
            return new Clipart()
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

        #endregion
        #region Primitive Properties
    
        /// <summary>
        /// Gets or sets the value of the Id property.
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
                if (_Id != value)
                {
                    OnIdChanging(value);
                    ReportPropertyChanging("Id");
                    _Id = StructuralObject.SetValidValue(value);
                    ReportPropertyChanged("Id");
                    OnIdChanged();
                }
            }
        }
        private global::System.Int32 _Id;
        partial void OnIdChanging(int value);
        partial void OnIdChanged();
    
        /// <summary>
        /// Gets or sets the value of the Guid property.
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
                OnGuidChanging(value);
                ReportPropertyChanging("Guid");
                _Guid = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("Guid");
                OnGuidChanged();
            }
        }
        private global::System.Guid _Guid;
        partial void OnGuidChanging(global::System.Guid value);
        partial void OnGuidChanged();
    
        /// <summary>
        /// Gets or sets the value of the FileName property.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.String FileName
        {
            get
            {
                return _FileName;
            }
            set
            {
                OnFileNameChanging(value);
                ReportPropertyChanging("FileName");
                _FileName = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("FileName");
                OnFileNameChanged();
            }
        }
        private global::System.String _FileName;
        partial void OnFileNameChanging(global::System.String value);
        partial void OnFileNameChanged();
    
        /// <summary>
        /// Gets or sets the value of the Extension property.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.String Extension
        {
            get
            {
                return _Extension;
            }
            set
            {
                OnExtensionChanging(value);
                ReportPropertyChanging("Extension");
                _Extension = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("Extension");
                OnExtensionChanged();
            }
        }
        private global::System.String _Extension;
        partial void OnExtensionChanging(global::System.String value);
        partial void OnExtensionChanged();
    
        /// <summary>
        /// Gets or sets the value of the Width property.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 Width
        {
            get
            {
                return _Width;
            }
            set
            {
                OnWidthChanging(value);
                ReportPropertyChanging("Width");
                _Width = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("Width");
                OnWidthChanged();
            }
        }
        private global::System.Int32 _Width;
        partial void OnWidthChanging(int value);
        partial void OnWidthChanged();
    
        /// <summary>
        /// Gets or sets the value of the Height property.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 Height
        {
            get
            {
                return _Height;
            }
            set
            {
                OnHeightChanging(value);
                ReportPropertyChanging("Height");
                _Height = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("Height");
                OnHeightChanged();
            }
        }
        private global::System.Int32 _Height;
        partial void OnHeightChanging(int value);
        partial void OnHeightChanged();
    
        /// <summary>
        /// Gets or sets the value of the FileSize property.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 FileSize
        {
            get
            {
                return _FileSize;
            }
            set
            {
                OnFileSizeChanging(value);
                ReportPropertyChanging("FileSize");
                _FileSize = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("FileSize");
                OnFileSizeChanged();
            }
        }
        private global::System.Int32 _FileSize;
        partial void OnFileSizeChanging(int value);
        partial void OnFileSizeChanged();
    
        /// <summary>
        /// Gets or sets the value of the Copyright property.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.String Copyright
        {
            get
            {
                return _Copyright;
            }
            set
            {
                OnCopyrightChanging(value);
                ReportPropertyChanging("Copyright");
                _Copyright = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("Copyright");
                OnCopyrightChanged();
            }
        }
        private global::System.String _Copyright;
        partial void OnCopyrightChanging(global::System.String value);
        partial void OnCopyrightChanged();
    
        /// <summary>
        /// Gets or sets the value of the IsHidden property.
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
                OnIsHiddenChanging(value);
                ReportPropertyChanging("IsHidden");
                _IsHidden = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("IsHidden");
                OnIsHiddenChanged();
            }
        }
        private global::System.Boolean _IsHidden;
        partial void OnIsHiddenChanging(bool value);
        partial void OnIsHiddenChanged();

        #endregion

        #region Navigation Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("DatabaseModel", "ClipartClipartCategory", "ClipartCategory")]
        public EntityCollection<ClipartCategory> Categories
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<ClipartCategory>("DatabaseModel.ClipartClipartCategory", "ClipartCategory");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<ClipartCategory>("DatabaseModel.ClipartClipartCategory", "ClipartCategory", value);
                }
            }
        }
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("DatabaseModel", "ClipartTemplate", "Template")]
        public EntityCollection<Template> Templates
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<Template>("DatabaseModel.ClipartTemplate", "Template");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<Template>("DatabaseModel.ClipartTemplate", "Template", value);
                }
            }
        }
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("DatabaseModel", "KeywordClipart", "Keyword")]
        public EntityCollection<Keyword> Keywords
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<Keyword>("DatabaseModel.KeywordClipart", "Keyword");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<Keyword>("DatabaseModel.KeywordClipart", "Keyword", value);
                }
            }
        }

        #endregion
    
    }
    
    #endregion
    
    
}
