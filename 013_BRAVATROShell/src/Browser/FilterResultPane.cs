/*
 * Shows how many items of a MediaView remain in its view against the total, and opens or closes
 * itself as filtering starts and stops. Setting MediaView moves three subscriptions from the old
 * view to the new one: the default collection view's CollectionChanged updates ResultCount, the
 * MediaView's own CollectionChanged updates TotalCount, and FilterChanged calls Open or Close.
 * Each count change rebuilds FilterCountText from a resource format string. Close also clears the
 * search filter on the MediaView, and EditFilterCommand opens SearchOptions on the current filter.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Telranix.MediaExpert.Browser;
using Telranix.MediaExpert.Browser.Commands;
using Telranix.MediaExpert.Browser.Organizing;

namespace BRAVATRO.Shell.Browser
{
    public class FilterResultPane : Control
    {
        /// <summary>
        /// Both commands are supplied by the host; this pane only exposes them for its template.
        /// </summary>
        public static readonly DependencyProperty AddToFilterSourceCommandProperty = DependencyProperty.Register("AddToFilterSourceCommand", typeof(ICommand), typeof(FilterResultPane), new UIPropertyMetadata());
        public static readonly DependencyProperty ClearFilterCommandProperty = DependencyProperty.Register("ClearFilterCommand", typeof(ICommand), typeof(FilterResultPane), new UIPropertyMetadata());
        public static readonly DependencyProperty FilterCountTextProperty = DependencyProperty.Register("FilterCountText", typeof(string), typeof(FilterResultPane), new UIPropertyMetadata());
        public static readonly DependencyProperty IsOpenedProperty = DependencyProperty.Register("IsOpened", typeof(bool), typeof(FilterResultPane), new UIPropertyMetadata());
        public static readonly DependencyProperty MediaViewProperty = DependencyProperty.Register("MediaView", typeof(MediaView), typeof(FilterResultPane), new UIPropertyMetadata(HandleMediaViewChanged));
        /// <summary>
        /// Read-only to callers; only the collection handlers set it through the private key.
        /// </summary>
        private static readonly DependencyPropertyKey ResultCountPropertyKey = DependencyProperty.RegisterReadOnly("ResultCount", typeof(int), typeof(FilterResultPane), new UIPropertyMetadata());
        public static readonly DependencyProperty ResultCountProperty = ResultCountPropertyKey.DependencyProperty;
        private static readonly DependencyPropertyKey TotalCountPropertyKey = DependencyProperty.RegisterReadOnly("TotalCount", typeof(int), typeof(FilterResultPane), new UIPropertyMetadata());
        public static readonly DependencyProperty TotalCountProperty = TotalCountPropertyKey.DependencyProperty;

        static FilterResultPane()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(FilterResultPane), new FrameworkPropertyMetadata(typeof(FilterResultPane)));
        }

        public FilterResultPane()
        {
            EditFilterCommand = new RelayCommand(HandleEditFilterCommand);
        }

        /// <summary>
        /// Hides the pane and removes the search filter; with no MediaView only IsOpened changes.
        /// It is also reached from the FilterChanged handler once the view is no longer filtered.
        /// </summary>
        public void Close()
        {
            IsOpened = false;
            if (MediaView != null)
            {
                MediaView.ApplySearchFilter(null);
            }
        }

        private void HandleEditFilterCommand(object obj)
        {
            // MediaView must be set, since its Filter is read directly; the dialog receives the
            // current filter object.
            ModalDialog.ShowModal(new SearchOptions() { Filter = MediaView.Filter });
        }

        private void HandleCollectionViewChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // The default view of a MediaView is cast to ListCollectionView and its Count becomes
            // ResultCount; a null sender, as when MediaView is cleared, gives 0.
            ResultCount = sender == null ? 0 : ((ListCollectionView)sender).Count;
            UpdateFilterCountText();
        }

        private void HandleMediaViewCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // The total comes from MediaView.Count rather than from the sender, so any sender
            // works; with no MediaView it is 0.
            TotalCount = MediaView == null ? 0 : MediaView.Count;
            UpdateFilterCountText();
        }

        private void HandleMediaViewFilterChanged(object sender, EventArgs e)
        {
            // Closes when the view is gone or no longer filtered, otherwise opens.
            if (MediaView == null || !MediaView.IsFiltered)
            {
                Close();
                return;
            }
            Open();
        }

        public void Open()
        {
            IsOpened = true;
        }

        private void UpdateFilterCountText()
        {
            var filter = MediaView == null ? null : MediaView.Filter;
            // ResultCount and TotalCount are passed as format arguments 0 and 1, and a space is
            // prepended; a collection filter adds " -" in front, so a formatted value X becomes "
            // X" or " - X".
            var text = ' ' + string.Format(Properties.Resources.FilterCountTextFormat, ResultCount, TotalCount);
            if (filter != null && filter.IsCollection)
            {
                text = " -" + text;
            }
            FilterCountText = text;
        }

        public ICommand AddToFilterSourceCommand
        {
            get { return (ICommand)GetValue(AddToFilterSourceCommandProperty); }
            set { SetValue(AddToFilterSourceCommandProperty, value); }
        }

        public ICommand ClearFilterCommand
        {
            get { return (ICommand)GetValue(ClearFilterCommandProperty); }
            set { SetValue(ClearFilterCommandProperty, value); }
        }

        public ICommand EditFilterCommand { get; private set;}

        public string FilterCountText
        {
            get { return (string)GetValue(FilterCountTextProperty); }
            set { SetValue(FilterCountTextProperty, value); }
        }

        public bool IsOpened
        {
            get { return (bool)GetValue(IsOpenedProperty); }
            set { SetValue(IsOpenedProperty, value); }
        }

        public MediaView MediaView
        {
            get { return (MediaView)GetValue(MediaViewProperty); }
            set { SetValue(MediaViewProperty, value); }
        }

        /// <summary>
        /// Unhooks the old MediaView before hooking the new one; GetDefaultView returns the same
        /// cached view for the same source, so the removal reaches the view the handler was added
        /// to, and a replaced view stops updating this pane.
        /// </summary>
        private static void HandleMediaViewChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var resultPane = (FilterResultPane)o;

            ICollectionView oldView;

            var previousMediaView = (MediaView)e.OldValue;
            if(previousMediaView != null)
            {
                oldView = CollectionViewSource.GetDefaultView(previousMediaView);
                oldView.CollectionChanged  -= resultPane.HandleCollectionViewChanged;
                previousMediaView.FilterChanged -= resultPane.HandleMediaViewFilterChanged;
                ((INotifyCollectionChanged)previousMediaView).CollectionChanged -= resultPane.HandleMediaViewCollectionChanged;
            }

            ICollectionView newView = null;

            var newMediaView = (MediaView)e.NewValue;
            if (newMediaView != null)
            { 
                newView = CollectionViewSource.GetDefaultView(newMediaView);
                newView.CollectionChanged += resultPane.HandleCollectionViewChanged;
                newMediaView.FilterChanged += resultPane.HandleMediaViewFilterChanged;
                ((INotifyCollectionChanged)newMediaView).CollectionChanged += resultPane.HandleMediaViewCollectionChanged;
            }

            // Recomputes the counts right away for the new view. The total handler only reads MediaView,
            // so passing newView as the sender does not affect its result; the match count is read from newView.
            resultPane.HandleMediaViewCollectionChanged(newView, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            resultPane.HandleCollectionViewChanged(newView, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        public int ResultCount
        {
            get { return (int)GetValue(ResultCountProperty); }
            private set { SetValue(ResultCountPropertyKey, value); }
        }

        public int TotalCount
        {
            get { return (int)GetValue(TotalCountProperty); }
            private set { SetValue(TotalCountPropertyKey, value); }
        }
    }
}
