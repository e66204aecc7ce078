/*
 * Exposes WPF commands that act on a media view's filter: a base command holding a MediaView
 * dependency property, one command that clears the view's filter, and one that adds the view's
 * current filter to a filter collection under a unique name. When the MediaView or Filters
 * property is replaced, its change callback moves the event subscription from the old object to
 * the new one and invalidates the command. Later FilterChanged or CollectionChanged events
 * invalidate it again, so the enabled state follows both the view and the collection.
 */
using System;
using System.Linq;
using System.Windows;
using Telranix.MediaExpert.Browser.Properties;
using MediaView = Telranix.MediaExpert.Browser.Organizing.MediaView;
using FilterSource = Telranix.MediaExpert.Browser.Organizing.FilterSource;

namespace Telranix.MediaExpert.Browser.Commands
{
    #region Base class

    /// <summary>
    /// Shared base for commands that need a media view; subclasses read MediaView in their
    /// CanExecuteOverride and OnExecute overrides.
    /// </summary>
    public abstract class FilterCommand : BaseCommand
    {
        /// <summary>
        /// Identifie la dependancy property.
        /// </summary>
        public static readonly DependencyProperty MediaViewProperty = DependencyProperty.Register(
             "MediaView",                       // Nom de la propriété à enregistrer.
             typeof(MediaView),                 // le type de la propriété à enregistrer.
             typeof(FilterCommand),             // Le type à laquelle on ajoute la propriété
             new UIPropertyMetadata(new PropertyChangedCallback(HandleMediasChanged)));

        /// <summary>
        /// Runs on each FilterChanged of the assigned view, so the enabled state is requeried after
        /// the filter changes.
        /// </summary>
        private void HandleMediaViewFilterChanged(object sender, EventArgs e)
        {
            InvalidateCommand();
        }

        #region Properties

        /// <summary>
        /// Obtient ou définit la propriété <see cref="FilterCommand"/>.
        /// </summary>
        public MediaView MediaView
        {
            get { return (MediaView)GetValue(MediaViewProperty); }
            set { SetValue(MediaViewProperty, value); }
        }

        /// <summary>
        /// Detaching from the old view before attaching to the new one keeps the command from
        /// reacting to a view it no longer holds.
        /// </summary>
        private static void HandleMediasChanged(
            DependencyObject o,
            DependencyPropertyChangedEventArgs e)
        {
            var command = (FilterCommand)o;
            var oldMediaView = (MediaView)e.OldValue;
            var newMediaView = (MediaView)e.NewValue;

            if (oldMediaView != null)
            { oldMediaView.FilterChanged -= command.HandleMediaViewFilterChanged; }
            if (newMediaView != null)
            { newMediaView.FilterChanged += command.HandleMediaViewFilterChanged; }

            // Invalidated even without an event, because the new view, or null, can change the
            // CanExecute result at once.
            command.InvalidateCommand();
        }

        #endregion Properties
    }

    #endregion Base class

    public sealed class ClearFilterCommand : FilterCommand
    {
        #region Methods

        /// <summary>
        /// Disabled when no view is set or the view has no filter to clear.
        /// </summary>
        protected override bool CanExecuteOverride(object parameter)
        {
            return MediaView != null && MediaView.IsFiltered;
        }

        protected override void OnExecute(object parameter)
        {
            MediaView.ApplySearchFilter(null);
        }

        #endregion Methods
    }

    public sealed class AddToFilterSourceCommand : FilterCommand
    {
        /// <summary>
        /// Identifie la dependancy property.
        /// </summary>
        public static readonly DependencyProperty FiltersProperty = DependencyProperty.Register(
             "Filters",                         // Nom de la propriété à enregistrer.
             typeof(FilterSource),              // le type de la propriété à enregistrer.
             typeof(AddToFilterSourceCommand),  // Le type à laquelle on ajoute la propriété
             new UIPropertyMetadata(new PropertyChangedCallback(HandleFiltersChanged)));

        #region Methods

        /// <summary>
        /// Enabled only when a collection is set and the view's current filter is not already in
        /// it, so the same filter is not added twice. With no view, the check is made against null.
        /// </summary>
        protected override bool CanExecuteOverride(object parameter)
        {
            Telranix.MediaExpert.Browser.Filter currentFilter = MediaView == null ? null : MediaView.Filter;
            return Filters != null && !Filters.Contains(currentFilter);
        }

        private void HandleFiltersCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            InvalidateCommand();
        }

        protected override void OnExecute(object parameter)
        {
            Telranix.MediaExpert.Browser.Filter currentFilter = MediaView.Filter;

            StringComparer comparer = StringComparer.OrdinalIgnoreCase;
            // Name preference is the filter's own Name, then its Text, then the resource default;
            // blank or whitespace-only values are skipped.
            string proposedName = Resources.DefaultFilter;
            if (!string.IsNullOrWhiteSpace(currentFilter.Name)) proposedName = currentFilter.Name;
            else if (!string.IsNullOrWhiteSpace(currentFilter.Text)) proposedName = currentFilter.Text;
            // The undecorated name is kept so each retry formats from it rather than from the last
            // attempt, and suffixes do not pile up.
            var proposedNamePrefix = proposedName;

            int index = 1;
            // The check ignores case. With an existing filter named "beach" and a proposed name
            // "Beach", the loop formats the prefix with index 1, then 2, and so on until no
            // existing name matches.
            while (Filters.Any(f => comparer.Equals(f.Name, proposedName)))
            {
                proposedName = string.Format(Resources.DefaultFilterNameFormat, proposedNamePrefix, index);
                ++index;
            }

            // The chosen name is set before the filter is added, so the collection never receives
            // a name that collides, ignoring case, with an existing one.
            currentFilter.Name = proposedName;
            Filters.Add(currentFilter);
        }

        #region Properties

        /// <summary>
        /// Obtient ou définit la propriété <see cref="FilterCommand"/>.
        /// </summary>
        public FilterSource Filters
        {
            get { return (FilterSource)GetValue(FiltersProperty); }
            set { SetValue(FiltersProperty, value); }
        }

        /// <summary>
        /// Mirrors the MediaView callback: it moves the CollectionChanged subscription to the new
        /// collection and requeries, since adding or removing the current filter flips CanExecute.
        /// </summary>
        private static void HandleFiltersChanged(
            DependencyObject o,
            DependencyPropertyChangedEventArgs e)
        {
            var command = (AddToFilterSourceCommand)o;
            var oldFilters = (FilterSource)e.OldValue;
            var newFilters = (FilterSource)e.NewValue;

            if (oldFilters != null)
            { oldFilters.CollectionChanged -= command.HandleFiltersCollectionChanged; }
            if (newFilters != null)
            { newFilters.CollectionChanged += command.HandleFiltersCollectionChanged; }
            command.InvalidateCommand();
        }

        #endregion Properties

        #endregion Methods
    }
}
