/*
 * Builds the Artboard's control template in code, once, in the static constructor, and installs it
 * as the default Template of every Artboard. The ZoomContentPresenter property later finds the
 * template's named presenter. The refresh button reaches back to the Artboard it is templated on
 * to raise ForceRefresh.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Telranix.Controls;

namespace Telranix.AldeTro.DesignSurface
{
    /// <summary>
    /// The zoomable board a view shows its zone on: a ZoomViewer with a navigation bar above it
    /// (NavigationContent, the pager of the view) and a refresh button that raises ForceRefresh
    /// while CanRefresh is set.
    /// </summary>
    public class Artboard : ZoomViewer
    {
        public static readonly DependencyProperty NavigationContentProperty =
            DependencyProperty.Register("NavigationContent", typeof(object), typeof(Artboard));

        public static readonly DependencyProperty CanRefreshProperty =
            DependencyProperty.Register("CanRefresh", typeof(bool), typeof(Artboard));

        public event EventHandler ForceRefresh;

        static Artboard()
        {
            FrameworkElementFactory root = new FrameworkElementFactory(typeof(DockPanel));
            FrameworkElementFactory bar = new FrameworkElementFactory(typeof(DockPanel));
            bar.SetValue(DockPanel.DockProperty, Dock.Top);
            FrameworkElementFactory refresh = new FrameworkElementFactory(typeof(Button));
            // Docked right and appended before the navigation presenter, because a DockPanel lets
            // its last child fill the remaining space.
            refresh.SetValue(DockPanel.DockProperty, Dock.Right);
            refresh.SetValue(ContentControl.ContentProperty, "\u21bb");
            refresh.SetBinding(UIElement.IsEnabledProperty, new Binding("CanRefresh") { RelativeSource = RelativeSource.TemplatedParent });
            // The button's TemplatedParent is the Artboard that owns the template instance, so one
            // shared handler serves every Artboard.
            refresh.AddHandler(Button.ClickEvent, new RoutedEventHandler((s, e) => ((Artboard)((FrameworkElement)s).TemplatedParent).OnForceRefresh()));
            bar.AppendChild(refresh);
            FrameworkElementFactory navigation = new FrameworkElementFactory(typeof(ContentPresenter));
            navigation.SetBinding(ContentPresenter.ContentProperty, new Binding("NavigationContent") { RelativeSource = RelativeSource.TemplatedParent });
            bar.AppendChild(navigation);
            root.AppendChild(bar);
            // As the last child of the root, the zoom presenter fills the space below the bar;
            // ZoomContentPresenter searches for this name.
            FrameworkElementFactory presenter = new FrameworkElementFactory(typeof(ZoomContentPresenter), "PART_ZoomContentPresenter");
            root.AppendChild(presenter);
            ControlTemplate template = new ControlTemplate(typeof(Artboard)) { VisualTree = root };
            // Because the metadata default is overridden, an Artboard that is given no other
            // Template still gets this one.
            TemplateProperty.OverrideMetadata(typeof(Artboard), new FrameworkPropertyMetadata(template));
        }

        public object NavigationContent
        {
            get { return GetValue(NavigationContentProperty); }
            set { SetValue(NavigationContentProperty, value); }
        }

        public bool CanRefresh
        {
            get { return (bool)GetValue(CanRefreshProperty); }
            set { SetValue(CanRefreshProperty, value); }
        }

        /// <summary>
        /// The presenter of the template, which zooms the content; null before the template is applied.
        /// </summary>
        public new ZoomContentPresenter ZoomContentPresenter
        {
            // The new modifier hides the inherited member, so callers that hold a plain ZoomViewer
            // reference reach the base member instead.
            get { return Template == null ? null : Template.FindName("PART_ZoomContentPresenter", this) as ZoomContentPresenter; }
        }

        protected virtual void OnForceRefresh()
        {
            if (ForceRefresh != null)
                ForceRefresh(this, EventArgs.Empty);
        }
    }
}
