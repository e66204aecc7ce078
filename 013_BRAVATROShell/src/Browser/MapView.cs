namespace BRAVATRO.Shell.Browser {
    using System.Windows;
    using System.Windows.Controls;

    using Telranix.MediaExpert.Browser;
    using Telranix.MediaExpert.Browser.Behaviors;
    using Telranix.MediaExpert.Browser.Commands;
    using Telranix.MediaExpert.Browser.Helpers;
    using Telranix.MediaExpert.Browser.Organizing;

    /// <summary>
    /// Empty control with no behavior on load.
    /// </summary>
    public class MapView : Control {
        static MapView() {
            // The style key is overridden for MediaList here, not for MapView.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(MediaList), new FrameworkPropertyMetadata(typeof(MediaList)));
        }

        public MapView() {
            if (Helper.IsInDesignMode) {
                return;
            }
            Loaded += HandleLoaded;
        }

        private void HandleLoaded(object sender, RoutedEventArgs e) {
        }
    }
}
