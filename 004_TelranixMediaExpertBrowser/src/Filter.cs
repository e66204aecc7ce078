/*
 * Extends the Filter entity with what a search form needs beyond the stored columns: date, size
 * and dimension properties that convert between input text, local dates and stored ticks;
 * per-property validation exposed through IDataErrorInfo; apply and delete commands; and cached
 * Summary and Description strings. Stored values change through the entity setters, which call the
 * On...Changed hooks here, and those hooks rewrite the matching text property and run validation
 * again. Text edits go the other way: a ...String setter parses its input, writes the stored value
 * when parsing succeeds, then validates. Notifications that reach the OnPropertyChanged override
 * drop the cached description, so it is rebuilt on the next read.
 */
namespace Telranix.MediaExpert.Browser
{
    using Telranix.MediaExpert.Browser.Organizing;
    using System;
    using System.ComponentModel;
    using System.Globalization;
    using System.Collections.Generic;
    using System.Windows.Input;
    using System.Data.Objects.DataClasses;
    using Telranix.MediaExpert.Browser.Converters;
using Telranix.MediaExpert.Browser.Commands;
    using System.Text;

	partial class Filter : IDataErrorInfo
	{
        /// <summary>
        /// One converter instance is shared by all filters and is used only to format byte counts
        /// in CreateSizeDescription.
        /// </summary>
        static Filter()
        {
            SizeConverter = new FileSizeToStringConverter();
        }
        public Filter()
        {
            // Created before anything else because the property assignments below already trigger
            // validation (MaxRating runs ValidateRating), and SetError writes to this dictionary.
            _errorByProperty = new Dictionary<string, string>();

            // Create default commands.
            this.ApplyFilterCommand = new RelayCommand(this.HandleApplyFilterCommand);
            this.DeleteCommand = new RelayCommand(this.HandleDeleteCommand);

            // Apply default values.
            this.Id = Guid.NewGuid();
            this.IsAllWordMatching = true;
            // MinRating keeps its default of 0, so a new filter covers ratings 0 to 5 and
            // ValidateRating finds no conflict.
            this.MaxRating = 5;
            this.FilterSearchDateBy = FilterSearchDateBy.DateTaken;
            this.SearchInDate = true;
            this.SearchInFileName = true;
            this.SearchInComment = true;
            this.SearchInSubject = true;
            this.SearchInFilterName = true;
            this.SearchInFolderName = true;
            this.SearchInKeywords = true;
            this.SearchInTitle = true;
        }

		#region Properties

		/// <summary>
		/// Null rather than empty when no criteria are set; see EnsureDescription.
		/// </summary>
		public string Description
		{
			get { return EnsureDescription(); }
		}

		public DateTime? EndDate
		{
            // Stored ticks become a DateTime with unspecified kind, and no offset is removed on
            // the way out.
            get { var utc = this.EndDateUtc; return utc.HasValue ? (DateTime?)new DateTime(utc.Value) : null; }
			set
			{
                // The value is shifted to UTC, then the local offset for that date is added back.
                // At UTC+2, a local 10:00 becomes the ticks of 08:00 plus two hours, which are the
                // ticks of 10:00, and the getter returns 10:00 unchanged.
                this.EndDateUtc = value.HasValue ? (long?)value.Value.ToUniversalTime().Ticks : (long?)null;
                if (value.HasValue)
                    this.EndDateUtc += TimeZoneInfo.Local.GetUtcOffset(value.Value).Ticks;
                // EndDateUtc is written before this check, so the StartDate setter already sees an
                // end date and does not set it again. Setting only an end of 10 March fills in a
                // start of 9 March.
                if (value.HasValue && !this.StartDate.HasValue)
                    this.StartDate = value.Value.AddDays(-1);
			}
		}

        public ICommand ApplyFilterCommand { get; private set; }

        public ICommand DeleteCommand { get; private set; }

        public string Error { get; set; }

        /// <summary>
        /// Typed view of the stored int column; writes reach OnSearchDateByChanged, which raises
        /// both this name and SearchDateByValue.
        /// </summary>
        public FilterSearchDateBy FilterSearchDateBy
        {
            get { return (FilterSearchDateBy)SearchDateBy; }
            set { SearchDateBy = (int)value; }
        }

	    internal FilterSource FilterSource { get; set; }

	    /// <summary>
	    /// Zero-based form of SearchDateBy: a stored 1 reads as 0, and writing 2 stores 3.
	    /// </summary>
	    public int SearchDateByValue
        {
            get { return SearchDateBy - 1; }
            set { SearchDateBy = (int)value + 1; }
        }

        /// <summary>
        /// True while SetError holds any entry, including date and rating conflicts as well as text
        /// errors.
        /// </summary>
        public bool HasErrors
        {
            get { return _errorByProperty.Count != 0; }
        }

        public int Index { get; set; }

        public bool IsCollection
        {
            get { return _isCollection; }
            internal set
            {
                if (_isCollection == value) return;
                _isCollection = value;
                OnPropertyChanged("IsCollection");
            }
        }

        public bool IsLastPreset { get; set; }

        public bool IsPreset
        {
            get { return _isPreset; }
            internal set
            {
                if (_isPreset == value) return;
                _isPreset = value;
                OnPropertyChanged("IsPreset");
            }
        }

        /// <summary>
        /// Raw text bound to an input box. Parsed text overwrites MaxHeight, whose change hook
        /// writes canonical text back, and the equality guard stops that round trip from recursing.
        /// Text that fails to parse leaves MaxHeight unchanged and only produces a validation
        /// error.
        /// </summary>
        public string MaxHeightString
        {
            get { return _maxHeightString; }
            set
            {
                if (_maxHeightString == value) return;
                _maxHeightString = value;
                int? val;
                if (Parse(value, out val))
                    MaxHeight = val;
                ValidateHeight();
            }
        }

        public string MaxSizeString
        {
            get { return _maxSizeString; }
            set
            {
                if (_maxSizeString == value) return;
                _maxSizeString = value;
                long? val;
                if (Parse(value, out val))
                    MaxSize = !val.HasValue ? null : (long?)val.Value * 1024;
                ValidateSize();
            }
        }

        public string MaxWidthString
        {
            get { return _maxWidthString; }
            set
            {
                if (_maxWidthString == value) return;
                _maxWidthString = value;
                int? val;
                if (Parse(value, out val))
                    MaxWidth = val;
                ValidateWidth();
            }
        }

        public string MinHeightString
        {
            get { return _minHeightString; }
            set
            {
                if (_minHeightString == value) return;
                _minHeightString = value;
                int? val;
                if (Parse(value, out val))
                    MinHeight = val;
                ValidateHeight();
            }
        }

        public string MinSizeString
        {
            get { return _minSizeString; }
            set
            {
                if (_minSizeString == value) return;
                _minSizeString = value;
                long? val;
                if (Parse(value, out val))
                    MinSize = !val.HasValue ? null : (long?)val.Value * 1024;
                ValidateSize();
            }
        }

        public string MinWidthString
        {
            get { return _minWidthString; }
            set
            {
                if (_minWidthString == value) return;
                _minWidthString = value;
                int? val;
                if (Parse(value, out val))
                    MinWidth = val;
                ValidateWidth();
            }
        }

	    public double RecentDays
        {
            // Converts stored ticks to days: 7 days is 6,048,000,000,000 ticks and reads back as
            // 7.0.
            get { return TimeSpan.FromTicks(RecentTimeSpan).TotalDays; }
	        set
            {
	            // Day counts that TimeSpan cannot hold, such as a huge value or NaN, throw, and
	            // the catch falls back to the largest span.
	            try { RecentTimeSpan = TimeSpan.FromDays(value).Ticks; }
	            catch (Exception) /* out of range */ { RecentTimeSpan = TimeSpan.MaxValue.Ticks; } 
	        }
	    }

        public DateTime? StartDate
        {
            // Uses the same tick handling as EndDate, so the getter returns the wall-clock value
            // that was set.
            get { var utc = this.StartDateUtc; return utc.HasValue ? (DateTime?)new DateTime(utc.Value) : null; }
            set
            {
                StartDateUtc = value.HasValue ? (long?)value.Value.ToUniversalTime().Ticks : (long?)null;
                if (value.HasValue)
                    this.StartDateUtc += TimeZoneInfo.Local.GetUtcOffset(value.Value).Ticks;
                // Counterpart of the EndDate rule: a start date on its own gets an end date one
                // day later. StartDateUtc is assigned first, so the EndDate setter finds a start
                // and does not come back here.
                if (value.HasValue && !EndDate.HasValue)
                    EndDate = value.Value.AddDays(1);
            }
        }

        public string Summary
        {
            get { return EnsureSummary(); }
        }

		#endregion

        /// <summary>
        /// Adds one line for the date range. Its wording depends on which date is searched and
        /// which bounds are present, and nothing is written when neither bound is set.
        /// </summary>
        private void CreateDateDescription(StringBuilder sb)
        {
            if (!StartDate.HasValue && !EndDate.HasValue) return;
            // Puts a line break between this line and earlier ones; each Create...Description
            // method follows the same pattern.
            if (sb.Length > 0) sb.AppendLine();

            switch (FilterSearchDateBy)
            {
                case FilterSearchDateBy.DateTaken:
                    if (StartDate.HasValue && EndDate.HasValue)
                        sb.AppendFormat(Properties.Resources.BetweenDateTaken, StartDate.Value, EndDate.Value);
                    else if (StartDate.HasValue)
                        sb.AppendFormat(Properties.Resources.StartAtDateTaken, StartDate.Value);
                    else
                        sb.AppendFormat(Properties.Resources.EndAtDateTaken, EndDate.Value);
                    break;
                case FilterSearchDateBy.DateModified:
                    if (StartDate.HasValue && EndDate.HasValue)
                        sb.AppendFormat(Properties.Resources.BetweenDateModified, StartDate.Value, EndDate.Value);
                    else if (StartDate.HasValue)
                        sb.AppendFormat(Properties.Resources.StartAtDateModified, StartDate.Value);
                    else
                        sb.AppendFormat(Properties.Resources.EndAtDateModified, EndDate.Value);
                    break;
                case FilterSearchDateBy.Both:
                    if (StartDate.HasValue && EndDate.HasValue)
                        sb.AppendFormat(Properties.Resources.BetweenDateTakenOrModified, StartDate.Value, EndDate.Value);
                    else if (StartDate.HasValue)
                        sb.AppendFormat(Properties.Resources.StartAtDateTakenOrModified, StartDate.Value);
                    else
                        sb.AppendFormat(Properties.Resources.EndAtDateTakenOrModified, EndDate.Value);
                    break;
            }
        }

        private void CreateRecentDaysDescription(StringBuilder sb)
        {
            // A zero or negative span adds no line.
            if (RecentDays <= 0) return;
            if (sb.Length > 0) sb.AppendLine();

            switch (FilterSearchDateBy)
            {
                case FilterSearchDateBy.DateTaken:
                    sb.AppendFormat(Properties.Resources.TakenRecentDays, RecentDays);
                    break;
                case FilterSearchDateBy.DateModified:
                    sb.AppendFormat(Properties.Resources.ModifiedRecentDays, RecentDays);
                    break;
                case FilterSearchDateBy.Both:
                    sb.AppendFormat(Properties.Resources.TakenOrModifiedRecentDays, RecentDays);
                    break;
            }
        }

        private void CreateDimensionDescription(StringBuilder sb)
        {
            // A bound counts only when it is set and positive, so 0 behaves like an empty field.
            // Width and height each get their own line.
            var maxWidth = MaxWidth > 0 && MaxWidth != null;
            var maxHeight = MaxHeight > 0 && MaxHeight != null;
            var minWidth = MinWidth > 0 && MinWidth != null;
            var minHeight = MinHeight > 0 && MinHeight != null;

            if (sb.Length > 0 && (maxWidth || minWidth)) sb.AppendLine();
            if (maxWidth && minWidth)
                sb.AppendFormat(Properties.Resources.BetweenWidth, MinWidth.Value, MaxWidth.Value);
            else if (minWidth)
                sb.AppendFormat(Properties.Resources.StartAtWidth, MinWidth.Value);
            else if (maxWidth)
                sb.AppendFormat(Properties.Resources.EndAtWidth, MaxWidth.Value);
            
            // Checked again here, so a width line written just above is followed by a break before
            // the height line.
            if (sb.Length > 0 && (maxHeight || minHeight)) sb.AppendLine();
            if (maxHeight && minHeight)
                sb.AppendFormat(Properties.Resources.BetweenHeight, MinHeight.Value, MaxHeight.Value);
            else if (minHeight)
                sb.AppendFormat(Properties.Resources.StartAtHeight, MinHeight.Value);
            else if (maxHeight)
                sb.AppendFormat(Properties.Resources.EndAtHeight, MaxHeight.Value);
        }

        private void CreateSizeDescription(StringBuilder sb)
        {
            var maxSize = MaxSize > 0 && MaxSize != null;
            var minSize = MinSize > 0 && MinSize != null;

            if (sb.Length > 0 && (maxSize || minSize)) sb.AppendLine();
            // Byte counts are formatted through the shared converter, and only when the bound
            // applies.
            var maxSizeString = maxSize ? SizeConverter.Convert(MaxSize.Value, typeof(string), null, CultureInfo.CurrentUICulture) : null;
            if (minSize)
            {
                var minSizeString = SizeConverter.Convert(MinSize.Value, typeof(string), null, CultureInfo.CurrentUICulture);
                if (maxSize)
                    sb.AppendFormat(Properties.Resources.BetweenSize, minSizeString, maxSizeString);
                else
                    sb.AppendFormat(Properties.Resources.StartAtSize, minSizeString);
            }
            else if (maxSize)
                sb.AppendFormat(Properties.Resources.EndAtSize, maxSizeString);
        }

        /// <summary>
        /// Builds the text once and caches it in _description until OnPropertyChanged resets the
        /// cache. The lines appear in this order: search text, date range, recent days, size,
        /// dimensions. An empty result is cached too, but callers receive null.
        /// </summary>
        private string EnsureDescription()
        {
            if (_description == null)
            {
                var builder = new StringBuilder();
                if (!string.IsNullOrEmpty(Text))
                {
                    builder.AppendFormat(Properties.Resources.SearchTextSummary, Text);
                }
                CreateDateDescription(builder);
                CreateRecentDaysDescription(builder);
                CreateSizeDescription(builder);
                CreateDimensionDescription(builder);
                _description = builder.ToString();
            }
            return !string.IsNullOrEmpty(_description) ? _description : null;
        }

        /// <summary>
        /// Stays cached until OnTextChanged clears it; blank Text gives the empty-text resource
        /// instead of the search-text format.
        /// </summary>
        private string EnsureSummary()
        {
            if (_summary == null)
                _summary = string.IsNullOrEmpty(Text) ? Properties.Resources.EmptyTextSummary : string.Format(Properties.Resources.SearchTextSummary, Text);
            return !string.IsNullOrEmpty(_summary) ? _summary : null;
        }

        private void HandleApplyFilterCommand(object obj)
        {
            // Skips the call when this filter is already active, so applying it again does not
            // create another SearchFilter.
            if (FilterSource != null && FilterSource.Medias != null && FilterSource.Medias.Filter != this)
                FilterSource.Medias.ApplySearchFilter(new SearchFilter(this, FilterSource));
        }

        private void HandleDeleteCommand(object obj)
        {
            if (FilterSource == null)
                return;

            // Detaches the filter from the media view before it leaves its source, so the view is
            // not still filtered by a removed filter.
            if (FilterSource.Medias.Filter == this)
                FilterSource.Medias.ApplySearchFilter(null);

            FilterSource.Remove(this);
        }

        /// <summary>
        /// Raises the DateTime view of the change and checks the start/end order again.
        /// </summary>
        private void OnEndDateUtcChanged()
        {
            OnPropertyChanged("EndDate");
            ValidateDate();
        }

        private void OnMaxHeightChanged()
        {
            // Nullable ToString gives an empty string for null, so clearing the number also clears
            // the box. Validation runs here too because the string setter returns early when the
            // text has not changed.
            MaxHeightString = MaxHeight.ToString();
            ValidateHeight();
        }

        private void OnMaxRatingChanged()
        {
            ValidateRating();
        }
        private void OnMaxSizeChanged()
        {
            // Converts bytes back to kilobytes by integer division: 1,500 bytes shows as 1.
            MaxSizeString = MaxSize != null ? (MaxSize / 1024).ToString() : null;
            ValidateSize();
        }

        private void OnMaxWidthChanged()
        {
            MaxWidthString = MaxWidth.ToString();
            ValidateWidth();
        }

        private void OnMinHeightChanged()
        {
            MinHeightString = MinHeight.ToString();
            ValidateHeight();
        }

        private void OnMinRatingChanged()
        {
            ValidateRating();
        }

        private void OnMinSizeChanged()
        {
            MinSizeString = MinSize != null ? (MinSize / 1024).ToString() : null;
            ValidateSize();
        }

        private void OnMinWidthChanged()
        {
            MinWidthString = MinWidth.ToString();
            ValidateWidth();
        }

        private void OnTextChanged()
        {
            // Only Text feeds the summary, so only this hook clears its cache.
            _summary = null;
            OnPropertyChanged("Summary");
        }

        /// <summary>
        /// Any notification other than Description or Summary clears the cached description and
        /// raises Description. RecentTimeSpan also raises RecentDays, which passes through here
        /// again and clears the cache a second time.
        /// </summary>
        protected override void OnPropertyChanged(string property)
        {
            base.OnPropertyChanged(property);

            // Stops the Description notification below from recursing into itself.
            if (property == "Description" || property == "Summary")
                return;

            if (property == "RecentTimeSpan")
                OnPropertyChanged("RecentDays");

            _description = null;
            OnPropertyChanged("Description");
        }

        private void OnSearchDateByChanged()
        {
            OnPropertyChanged("FilterSearchDateBy");
            OnPropertyChanged("SearchDateByValue");
        }

        private void OnStartDateUtcChanged()
        {
            OnPropertyChanged("StartDate");
            ValidateDate();
        }

        /// <summary>
        /// Blank input is valid and gives null, meaning no bound. The current UI culture is tried
        /// first, then the invariant culture. NumberStyles.Number accepts a sign and thousands
        /// separators, so negative numbers parse here and are rejected later by the validators;
        /// fractional input such as 12.5 fails.
        /// </summary>
        private static bool Parse(string s, out int? value)
        {
            value = null;

            if (string.IsNullOrWhiteSpace(s))
                return true;

            int val;
            if (int.TryParse(s, NumberStyles.Number, CultureInfo.CurrentUICulture, out val) ||
                int.TryParse(s, NumberStyles.Number, CultureInfo.InvariantCulture, out val))
            {
                value = val;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Follows the same rules as the int overload, for size values.
        /// </summary>
        private static bool Parse(string s, out long? value)
        {
            value = null;

            if (string.IsNullOrWhiteSpace(s))
                return true;

            long val;
            if (long.TryParse(s, NumberStyles.Number, CultureInfo.CurrentUICulture, out val) ||
                long.TryParse(s, NumberStyles.Number, CultureInfo.InvariantCulture, out val))
            {
                value = val;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Records or clears the error for one property and raises that property's name so bindings
        /// read the indexer again. Clearing an error that is absent, or setting the same error
        /// again, raises nothing.
        /// </summary>
        private void SetError(string property, string error)
        {
            if (string.IsNullOrEmpty(error))
            {
                if (_errorByProperty.Remove(property))
                    OnPropertyChanged(property);
                return;
            }

            string oldError;
            if (_errorByProperty.TryGetValue(property, out oldError) &&
                error == oldError)
                return;

            _errorByProperty[property] = error;
            OnPropertyChanged(property);
        }

        /// <summary>
        /// Shared min/max check on the raw width or height text. For each side, a later failing
        /// check overwrites an earlier error message. The cross check runs only when both sides
        /// parsed to non-negative numbers: min 200 and max 100 flags both fields with their
        /// messages. A side that passes every check has its error cleared at the end.
        /// </summary>
        private void ValidateInt(string maxProperty, string minProperty, string maxValueString, string minValueString, string minGreatherThanMaxMsg, string maxSmallerThanMinMsg)
        {
            int? min, max;
            var minInvalid = !Parse(minValueString, out min);
            var maxInvalid = !Parse(maxValueString, out max);

            if (minInvalid)
                SetError(minProperty, string.Format(Properties.Resources.FormatException_InvalidNumber, minValueString));

            if (maxInvalid)
                SetError(maxProperty, string.Format(Properties.Resources.FormatException_InvalidNumber, maxValueString));

            if (min.HasValue && min < 0)
            {
                minInvalid = true;
                SetError(minProperty, Properties.Resources.ValueCannotBeNegative);
            }

            if (max.HasValue && max < 0)
            {
                maxInvalid = true;
                SetError(maxProperty, Properties.Resources.ValueCannotBeNegative);
            }

            if (!minInvalid && !maxInvalid && min.HasValue && max.HasValue && min > max)
            {
                minInvalid = true;
                maxInvalid = true;
                SetError(minProperty, minGreatherThanMaxMsg);
                SetError(maxProperty, maxSmallerThanMinMsg);
            }

            if (!minInvalid)
                SetError(minProperty, null);

            if (!maxInvalid)
                SetError(maxProperty, null);
        }

        private void ValidateDate()
        {
            // Equal dates are accepted; when the end is before the start, both fields are flagged
            // together.
            var invalid = StartDate.HasValue && EndDate.HasValue && EndDate < StartDate;
            SetError("StartDate", invalid ? Properties.Resources.StartDateGreaterThanEndDate : null);
            SetError("EndDate", invalid ? Properties.Resources.EndDateSmallerThanStartDate : null);
        }

        private void ValidateHeight()
        {
            // Passes the backing text rather than the parsed numbers, so text that failed to parse
            // is still reported.
            ValidateInt("MaxHeightString", "MinHeightString", _maxHeightString, _minHeightString, Properties.Resources.MinHeightGreaterThanMax, Properties.Resources.MaxHeightSmallerThanMin);
        }

        private void ValidateRating()
        {
            // Equal ratings are allowed; only a minimum above the maximum flags both fields.
            var invalid = MinRating > MaxRating;
            SetError("MaxRating", invalid ? Properties.Resources.MaxRatingSmallerThanMin : null);
            SetError("MinRating", invalid ? Properties.Resources.MinRatingGreaterThanMax : null);
        }

        /// <summary>
        /// Follows the same steps as ValidateInt, on long values with size messages, and compares
        /// the kilobyte numbers as typed, before the multiplication by 1024.
        /// </summary>
        private void ValidateSize()
        {
            long? min, max;
            var minInvalid = !Parse(_minSizeString, out min);
            var maxInvalid = !Parse(_maxSizeString, out max);

            if (minInvalid)
                SetError("MinSizeString", string.Format(Properties.Resources.FormatException_InvalidNumber, _minSizeString));

            if (maxInvalid)
                SetError("MaxSizeString", string.Format(Properties.Resources.FormatException_InvalidNumber, _maxSizeString));

            if (min.HasValue && min < 0)
            {
                minInvalid = true;
                SetError("MinSizeString", Properties.Resources.ValueCannotBeNegative);
            }

            if (max.HasValue && max < 0)
            {
                maxInvalid = true;
                SetError("MaxSizeString", Properties.Resources.ValueCannotBeNegative);
            }

            if (!minInvalid && !maxInvalid && min.HasValue && max.HasValue && min > max)
            {
                minInvalid = true;
                maxInvalid = true;
                SetError("MinSizeString", Properties.Resources.MinSizeGreaterThanMax);
                SetError("MaxSizeString", Properties.Resources.MaxSizeSmallerThanMin);
            }

            if (!minInvalid)
                SetError("MinSizeString", null);

            if (!maxInvalid)
                SetError("MaxSizeString", null);
        }

        private void ValidateWidth()
        {
            ValidateInt("MaxWidthString", "MinWidthString", _maxWidthString, _minWidthString, Properties.Resources.MinWidthGreaterThanMax, Properties.Resources.MaxWidthSmallerThanMin);
        }

        #region Indexer for Column name

        /// <summary>
        /// Error lookup by property name for IDataErrorInfo; returns null when that property has no
        /// recorded error.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                string error;
                _errorByProperty.TryGetValue(columnName, out error);
                return error;
            }
        }

        #endregion

        #region Private

        /// <summary>
        /// Cached description; null means it is rebuilt on the next read.
        /// </summary>
        private string _description;
        /// <summary>
        /// Error text by property name, written by SetError and read by the indexer and HasErrors.
        /// </summary>
        private readonly Dictionary<string, string> _errorByProperty;
        private bool _isCollection;
        private bool _isPreset;
        /// <summary>
        /// Raw text for each bound, kept apart from the stored numbers so invalid input stays
        /// visible while the last valid number is kept.
        /// </summary>
        private string _maxHeightString;
        private string _maxSizeString;
        private string _maxWidthString;
        private string _minHeightString;
        private string _minSizeString;
        private string _minWidthString;
        private string _summary;

        /// <summary>
        /// Created in the static constructor and used by every instance.
        /// </summary>
        private static readonly FileSizeToStringConverter SizeConverter;

        #endregion
    }
}
