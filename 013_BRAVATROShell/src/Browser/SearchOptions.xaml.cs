namespace BRAVATRO.Shell.Browser
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    using Telranix.MediaExpert.Browser;
    using Telranix.MediaExpert.Browser.Commands;
    using Telranix.MediaExpert.Browser.Helpers;
    using Telranix.MediaExpert.Browser.Organizing;

    using BRAVATRO.Shell.Properties;

    /// <summary>
    ///     Represents a control used to set the options of a search filter.
    /// </summary>
    public class SearchOptions : Control, IModalDialog
    {
        #region Dependency property registration

        /// <summary>
        ///     Identifies the <see cref="AutoCompleteSource"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty AutoCompleteSourceProperty =
            DependencyProperty.Register(
                "AutoCompleteSource",
                typeof(AutoCompleteSource),
                typeof(SearchOptions),
                new UIPropertyMetadata());

        /// <summary>
        ///     Identifies the <see cref="Filter"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty FilterProperty =
            DependencyProperty.Register(
                "Filter",
                typeof(Filter),
                typeof(SearchOptions),
                new UIPropertyMetadata());

        /// <summary>
        ///     Identifies the <see cref="FilterSource"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty FilterSourceProperty =
            DependencyProperty.Register(
                "FilterSource",
                typeof(FilterSource),
                typeof(SearchOptions),
                new UIPropertyMetadata());

        /// <summary>
        ///     Identifies the <see cref="MediaView"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty MediaViewProperty =
            DependencyProperty.Register(
                "MediaView",
                typeof(MediaView),
                typeof(SearchOptions),
                new UIPropertyMetadata());

        /// <summary>
        ///     Identifies the <see cref="SearchDateRange"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SearchDateRangeProperty =
            DependencyProperty.Register(
                "SearchDateRange",
                typeof(bool),
                typeof(SearchOptions),
                new UIPropertyMetadata(true));

        #endregion Dependency property registration

        /// <summary>
        /// Snapshot of the filter taken on load, so that cancelling can roll back the edits made
        /// through the dialog. It stays null if no filter was set before the control loaded.
        /// </summary>
        private TransactedObject _trackObject;

        static SearchOptions()
        {
            // Without this override the control would keep the base Control style and render
            // nothing, since it has no template of its own in code.
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(SearchOptions),
                new FrameworkPropertyMetadata(typeof(SearchOptions)));
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="SearchOptions"/> class.
        /// </summary>
        public SearchOptions()
        {
            // Initialize properties
            this.Filter = new Filter();
            // The application's view and filters, unless the opener sets its own.
            this.SetResourceReference(MediaViewProperty, "MediaView");
            this.SetResourceReference(FilterSourceProperty, "Filters");

            // Initialize commands
            this.ApplyCommand = new RelayCommand(this.HandleApplyCommand);
            this.CancelCommand = new RelayCommand(this.HandleCancelCommand);

            // Tracking and BeginEdit are deferred to Loaded so that they see the Filter and
            // FilterSource assigned by object initializers or bindings after construction.
            this.Loaded += new RoutedEventHandler(this.HandleLoaded);
        }

        #region IModalDialog members

        /// <summary>
        ///     Occurs when the <see cref="SearchOptions"/> is closed.
        /// </summary>
        public event EventHandler Closed;

        /// <summary>
        ///     Closes the <see cref="SearchOptions"/>.
        /// </summary>
        public void Close()
        {
            if (this.Closed != null)
            {
                this.Closed(this, EventArgs.Empty);
            }
        }

        #endregion IModalDialog members

        #region Commands

        /// <summary>
        ///     Gets a value that contains the command used to apply the search filters.
        /// </summary>
        public ICommand ApplyCommand
        {
            get;
            private set;
        }

        /// <summary>
        ///     Gets a value that contains the command used to cancel the search filters edition.
        /// </summary>
        public ICommand CancelCommand
        {
            get;
            private set;
        }

        #endregion Commands

        #region Public properties

        /// <summary>
        ///     Gets or sets the object used to interface the user input in the 'Author' and 'Copyright' textboxs.
        /// </summary>
        public AutoCompleteSource AutoCompleteSource
        {
            get
            {
                return (AutoCompleteSource)this.GetValue(AutoCompleteSourceProperty);
            }

            set
            {
                this.SetValue(AutoCompleteSourceProperty, value);
            }
        }

        /// <summary>
        ///     Gets or sets the filter being currently updated.
        /// </summary>
        public Filter Filter
        {
            get
            {
                return (Filter)this.GetValue(FilterProperty);
            }

            set
            {
                this.SetValue(FilterProperty, value);
            }
        }

        /// <summary>
        ///     Gets or sets the object containing the current filters list.
        /// </summary>
        public FilterSource FilterSource
        {
            get
            {
                return (FilterSource)this.GetValue(FilterSourceProperty);
            }

            set
            {
                this.SetValue(FilterSourceProperty, value);
            }
        }

        /// <summary>
        ///     Gets a value indicating if the <see cref="Filter"/> was effectively applied to the <see cref="MediaView"/>.
        /// </summary>
        public bool HasApplied
        {
            get;
            private set;
        }

        /// <summary>
        ///     Gets or sets the view in which to search.
        /// </summary>
        public MediaView MediaView
        {
            get
            {
                return (MediaView)this.GetValue(MediaViewProperty);
            }

            set
            {
                this.SetValue(MediaViewProperty, value);
            }
        }

        /// <summary>
        ///     Gets or sets a value that indicates if the <see cref="SearchOptions"/> control uses a date range or time period filtering mode.
        /// </summary>
        public bool SearchDateRange
        {
            get
            {
                return (bool)this.GetValue(SearchDateRangeProperty);
            }

            set
            {
                this.SetValue(SearchDateRangeProperty, value);
            }
        }

        #endregion Public properties

        #region Private members

        /// <summary>
        ///     Handles the <see cref="SearchOptions.ApplyCommand"/>.
        /// </summary>
        /// <param name="obj">
        ///     The command parameter.
        /// </param>
        private void HandleApplyCommand(object obj)
        {
            // Clear irrelevant search filter parts
            if (this.SearchDateRange)
            {
                // The time period setting is cleared only when both ends of the range are set in
                // both UTC and local form; a half-filled range keeps RecentDays.
                if (this.Filter.StartDateUtc.HasValue &&
                    this.Filter.StartDate.HasValue &&
                    this.Filter.EndDateUtc.HasValue &&
                    this.Filter.EndDate.HasValue)
                {
                    this.Filter.RecentDays = 0;
                }
            }
            else
            {
                // A period of zero days means none is set, so in that case any dates already
                // stored are kept.
                if (this.Filter.RecentDays > 0)
                {
                    this.Filter.StartDateUtc = null;
                    this.Filter.StartDate = null;
                    this.Filter.EndDateUtc = null;
                    this.Filter.EndDate = null;
                }
            }

            // Ends the edit opened in HandleLoaded. FilterSource must be set by then, or this line
            // throws.
            this.FilterSource.EndEdit();
            if (this.MediaView != null && this.Filter != null)
            {
                // The filter is applied only when a view is attached; HasApplied is still set
                // below, so a new filter gets added by its creator even without a view.
                this.MediaView.ApplySearchFilter(new SearchFilter(this.Filter, this.FilterSource));
            }

            // Close the pane
            this.HasApplied = true;
            // Close raises Closed, whose handlers read HasApplied, so the flag must be set first.
            this.Close();
        }

        /// <summary>
        ///     Handles the <see cref="SearchOptions.CancelCommand"/>.
        /// </summary>
        /// <param name="obj">
        ///     The command parameter.
        /// </param>
        private void HandleCancelCommand(object obj)
        {
            // This throws if Loaded ran with a null Filter, because no tracker was created then.
            // Cancel leaves the FilterSource edit opened on load unended.
            this._trackObject.CancelChanges();
            this.Close();
        }

        /// <summary>
        ///     Executed when the control is loaded.
        /// </summary>
        /// <param name="sender">
        ///     The event sender.  
        /// </param>
        /// <param name="e">
        ///     Information about the event.
        /// </param> 
        private void HandleLoaded(object sender, RoutedEventArgs e)
        {
            if (this.Filter != null)
            {
                // Must run before any edit reaches the filter, so that the snapshot holds the
                // values from before the dialog opened.
                this._trackObject = new TransactedObject(this.Filter);
            }

            this.FilterSource.BeginEdit();
        }

        #endregion Private members
    }
}
