namespace Telranix.MediaExpert.Browser
{
    using System;
    using System.Data.EntityClient;
    using System.Data.Objects;
    using System.Data.Objects.DataClasses;
    using System.Runtime.Serialization;
    using System.Xml.Serialization;
    using System.ComponentModel;
    using Telranix.MediaExpert.Browser.Organizing;
    using Telranix.MediaExpert.Browser.Commands;
    using Telranix.MediaExpert.Browser.Converters;
    
    
    [Serializable()]
    [DataContractAttribute(IsReference=true)]
    [EdmEntityTypeAttribute(NamespaceName="DatabaseModel", Name="Filter")]
    public partial class Filter : EntityObject, IDataErrorInfo
    {
        #region Static Methods
        
        public static Filter CreateFilter(global::System.Guid id, int minRating, int maxRating, bool isTextExactMatching, bool searchInFileName, bool searchInTitle, bool searchInKeywords, bool searchInDate, bool includeOnlineAlbum, bool searchInFilterName, bool searchInFolderName, bool isAllWordMatching, long recentTimeSpan, int searchDateBy, bool searchInComment, bool searchInSubject)
        {
            Filter filter = new Filter();
            filter.Id = id;
            filter.MinRating = minRating;
            filter.MaxRating = maxRating;
            filter.IsTextExactMatching = isTextExactMatching;
            filter.SearchInFileName = searchInFileName;
            filter.SearchInTitle = searchInTitle;
            filter.SearchInKeywords = searchInKeywords;
            filter.SearchInDate = searchInDate;
            filter.IncludeOnlineAlbum = includeOnlineAlbum;
            filter.SearchInFilterName = searchInFilterName;
            filter.SearchInFolderName = searchInFolderName;
            filter.IsAllWordMatching = isAllWordMatching;
            filter.RecentTimeSpan = recentTimeSpan;
            filter.SearchDateBy = searchDateBy;
            filter.SearchInComment = searchInComment;
            filter.SearchInSubject = searchInSubject;
            return filter;
        }
        #endregion
        #region Primitive Properties
        
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Guid Id
        {
            get
            {
                return _Id;
            }
            set
            {
                if (_Id != value)
                {
                    ReportPropertyChanging("Id");
                    _Id = StructuralObject.SetValidValue(value);
                    ReportPropertyChanged("Id");
                }
            }
        }
        private global::System.Guid _Id;
        
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.String Name
        {
            get
            {
                return _Name;
            }
            set
            {
                ReportPropertyChanging("Name");
                _Name = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("Name");
            }
        }
        private global::System.String _Name;
        
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<global::System.Int64> MinSize
        {
            get
            {
                return _MinSize;
            }
            set
            {
                ReportPropertyChanging("MinSize");
                _MinSize = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("MinSize");
                this.OnMinSizeChanged();
            }
        }
        private Nullable<global::System.Int64> _MinSize;
        
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<global::System.Int64> MaxSize
        {
            get
            {
                return _MaxSize;
            }
            set
            {
                ReportPropertyChanging("MaxSize");
                _MaxSize = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("MaxSize");
                this.OnMaxSizeChanged();
            }
        }
        private Nullable<global::System.Int64> _MaxSize;
        
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<global::System.Int32> MinWidth
        {
            get
            {
                return _MinWidth;
            }
            set
            {
                ReportPropertyChanging("MinWidth");
                _MinWidth = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("MinWidth");
                this.OnMinWidthChanged();
            }
        }
        private Nullable<global::System.Int32> _MinWidth;
        
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<global::System.Int32> MaxWidth
        {
            get
            {
                return _MaxWidth;
            }
            set
            {
                ReportPropertyChanging("MaxWidth");
                _MaxWidth = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("MaxWidth");
                this.OnMaxWidthChanged();
            }
        }
        private Nullable<global::System.Int32> _MaxWidth;
        
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<global::System.Int32> MinHeight
        {
            get
            {
                return _MinHeight;
            }
            set
            {
                ReportPropertyChanging("MinHeight");
                _MinHeight = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("MinHeight");
                this.OnMinHeightChanged();
            }
        }
        private Nullable<global::System.Int32> _MinHeight;
        
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<global::System.Int32> MaxHeight
        {
            get
            {
                return _MaxHeight;
            }
            set
            {
                ReportPropertyChanging("MaxHeight");
                _MaxHeight = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("MaxHeight");
                this.OnMaxHeightChanged();
            }
        }
        private Nullable<global::System.Int32> _MaxHeight;
        
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 MinRating
        {
            get
            {
                return _MinRating;
            }
            set
            {
                ReportPropertyChanging("MinRating");
                _MinRating = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("MinRating");
                this.OnMinRatingChanged();
            }
        }
        private global::System.Int32 _MinRating;
        
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 MaxRating
        {
            get
            {
                return _MaxRating;
            }
            set
            {
                ReportPropertyChanging("MaxRating");
                _MaxRating = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("MaxRating");
                this.OnMaxRatingChanged();
            }
        }
        private global::System.Int32 _MaxRating;
        
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.String Text
        {
            get
            {
                return _Text;
            }
            set
            {
                ReportPropertyChanging("Text");
                _Text = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("Text");
                this.OnTextChanged();
            }
        }
        private global::System.String _Text;
        
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Boolean IsTextExactMatching
        {
            get
            {
                return _IsTextExactMatching;
            }
            set
            {
                ReportPropertyChanging("IsTextExactMatching");
                _IsTextExactMatching = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("IsTextExactMatching");
            }
        }
        private global::System.Boolean _IsTextExactMatching;
        
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Boolean SearchInFileName
        {
            get
            {
                return _SearchInFileName;
            }
            set
            {
                ReportPropertyChanging("SearchInFileName");
                _SearchInFileName = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("SearchInFileName");
            }
        }
        private global::System.Boolean _SearchInFileName;
        
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Boolean SearchInTitle
        {
            get
            {
                return _SearchInTitle;
            }
            set
            {
                ReportPropertyChanging("SearchInTitle");
                _SearchInTitle = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("SearchInTitle");
            }
        }
        private global::System.Boolean _SearchInTitle;
        
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Boolean SearchInKeywords
        {
            get
            {
                return _SearchInKeywords;
            }
            set
            {
                ReportPropertyChanging("SearchInKeywords");
                _SearchInKeywords = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("SearchInKeywords");
            }
        }
        private global::System.Boolean _SearchInKeywords;
        
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Boolean SearchInDate
        {
            get
            {
                return _SearchInDate;
            }
            set
            {
                ReportPropertyChanging("SearchInDate");
                _SearchInDate = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("SearchInDate");
            }
        }
        private global::System.Boolean _SearchInDate;
        
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Boolean IncludeOnlineAlbum
        {
            get
            {
                return _IncludeOnlineAlbum;
            }
            set
            {
                ReportPropertyChanging("IncludeOnlineAlbum");
                _IncludeOnlineAlbum = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("IncludeOnlineAlbum");
            }
        }
        private global::System.Boolean _IncludeOnlineAlbum;
        
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Boolean SearchInFilterName
        {
            get
            {
                return _SearchInFilterName;
            }
            set
            {
                ReportPropertyChanging("SearchInFilterName");
                _SearchInFilterName = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("SearchInFilterName");
            }
        }
        private global::System.Boolean _SearchInFilterName;
        
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Boolean SearchInFolderName
        {
            get
            {
                return _SearchInFolderName;
            }
            set
            {
                ReportPropertyChanging("SearchInFolderName");
                _SearchInFolderName = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("SearchInFolderName");
            }
        }
        private global::System.Boolean _SearchInFolderName;
        
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Boolean IsAllWordMatching
        {
            get
            {
                return _IsAllWordMatching;
            }
            set
            {
                ReportPropertyChanging("IsAllWordMatching");
                _IsAllWordMatching = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("IsAllWordMatching");
            }
        }
        private global::System.Boolean _IsAllWordMatching;
        
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int64 RecentTimeSpan
        {
            get
            {
                return _RecentTimeSpan;
            }
            set
            {
                ReportPropertyChanging("RecentTimeSpan");
                _RecentTimeSpan = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("RecentTimeSpan");
            }
        }
        private global::System.Int64 _RecentTimeSpan;
        
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 SearchDateBy
        {
            get
            {
                return _SearchDateBy;
            }
            set
            {
                ReportPropertyChanging("SearchDateBy");
                _SearchDateBy = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("SearchDateBy");
                this.OnSearchDateByChanged();
            }
        }
        private global::System.Int32 _SearchDateBy;
        
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<global::System.Int64> StartDateUtc
        {
            get
            {
                return _StartDateUtc;
            }
            set
            {
                ReportPropertyChanging("StartDateUtc");
                _StartDateUtc = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("StartDateUtc");
                this.OnStartDateUtcChanged();
            }
        }
        private Nullable<global::System.Int64> _StartDateUtc;
        
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<global::System.Int64> EndDateUtc
        {
            get
            {
                return _EndDateUtc;
            }
            set
            {
                ReportPropertyChanging("EndDateUtc");
                _EndDateUtc = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("EndDateUtc");
                this.OnEndDateUtcChanged();
            }
        }
        private Nullable<global::System.Int64> _EndDateUtc;
        
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Boolean SearchInComment
        {
            get
            {
                return _SearchInComment;
            }
            set
            {
                ReportPropertyChanging("SearchInComment");
                _SearchInComment = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("SearchInComment");
            }
        }
        private global::System.Boolean _SearchInComment;
        
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Boolean SearchInSubject
        {
            get
            {
                return _SearchInSubject;
            }
            set
            {
                ReportPropertyChanging("SearchInSubject");
                _SearchInSubject = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("SearchInSubject");
            }
        }
        private global::System.Boolean _SearchInSubject;

        #endregion
    }
}
