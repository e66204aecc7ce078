/*
 * A lookless control whose appearance comes entirely from the default style keyed to its own type,
 * with no state of its own.
 */
namespace BRAVATRO.Shell.Browser {
    using System.Windows;
    using System.Windows.Controls;

    using Telranix.MediaExpert.Browser;
    using Telranix.MediaExpert.Browser.Behaviors;
    using Telranix.MediaExpert.Browser.Commands;
    using Telranix.MediaExpert.Browser.Helpers;
    using Telranix.MediaExpert.Browser.Organizing;

    public class MapView : Control {
        static MapView() {
            // The style key is overridden for MapView here.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(MapView), new FrameworkPropertyMetadata(typeof(MapView)));
        }

        public MapView() {
            // In the designer the constructor returns before attaching the Loaded handler, which
            // does nothing.
            if (Helper.IsInDesignMode) {
                return;
            }
            Loaded += HandleLoaded;
        }

        private void HandleLoaded(object sender, RoutedEventArgs e) {
        }
    }
}
