/*
 * Implements a WPF control for one grouping choice of a media view, with a popup options pane
 * opened from an indicator part. Opening the popup captures the mouse on the control's subtree.
 * Class-level mouse-down and lost-capture handlers then close it when input lands outside.
 * Selecting the control pushes its GroupMapping onto the application-wide "MediaView" resource and
 * records it in shell settings when a service is set. A relay command flips the mapping's sort
 * direction and saves it to the first AppSettings row of a database created per instance.
 */
namespace BRAVATRO.Shell.Browser
{
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using Telranix.MediaExpert.Browser;
    using Telranix.MediaExpert.Browser.Commands;
    using Telranix.MediaExpert.Browser.Organizing;
    using Settings;

    public class MediaViewSetter : Control
    {
        #region Members

        /// <summary>
        /// OnMouseButtonDown reads this without a null check, so the template is expected to
        /// provide PART_Popup.
        /// </summary>
        private FrameworkElement _popup;
        private FrameworkElement _popupIndicator;
        /// <summary>
        /// Created once in the constructor and used only by the sort-direction command to persist
        /// the chosen order.
        /// </summary>
        private readonly Database _database;

        #endregion

        #region Dependency Properties Registration

        public static readonly DependencyProperty GroupMappingProperty = DependencyProperty.Register("GroupMapping",
            typeof(GroupMapping), typeof(MediaViewSetter), new UIPropertyMetadata());

        /// <summary>
        /// Binds two-way by default, so a bound source follows the popup state when the control
        /// closes the popup itself.
        /// </summary>
        public static readonly DependencyProperty IsOpenedProperty =
            DependencyProperty.Register("IsOpened", typeof(bool),
                typeof(MediaViewSetter),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                    OnIsOpenedChanged));

        public static readonly DependencyProperty IsSelectedProperty =
            DependencyProperty.Register("IsSelected", typeof(bool), typeof(MediaViewSetter),
                new UIPropertyMetadata(false, HandleIsSelectedChanged));

        public static readonly DependencyProperty IsSortableProperty =
            DependencyProperty.Register("IsSortable", typeof(bool), typeof(MediaViewSetter),
                new UIPropertyMetadata(true));

        public static readonly DependencyProperty MediaViewOptionPaneProperty
            = DependencyProperty.Register("MediaViewOptionPane", typeof(FrameworkElement), typeof(MediaViewSetter),
                new UIPropertyMetadata(HandleMediaViewOptionPaneChanged));

        public static readonly DependencyProperty ShellSettingsServiceProperty =
            DependencyProperty.Register("ShellSettingsService", typeof(ShellSettingsService), typeof(MediaViewSetter),
                new UIPropertyMetadata());

        #endregion

        static MediaViewSetter()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(MediaViewSetter),
                new FrameworkPropertyMetadata(typeof(MediaViewSetter)));
            // The trailing true makes these handlers run even after a child inside the popup has
            // already handled the event.
            EventManager.RegisterClassHandler(typeof(MediaViewSetter), Mouse.MouseDownEvent,
                new MouseButtonEventHandler(OnMouseButtonDown), true);
            EventManager.RegisterClassHandler(typeof(MediaViewSetter), Mouse.LostMouseCaptureEvent,
                new MouseEventHandler(OnLostMouseCapture), true);
        }

        public MediaViewSetter()
        {
            SetSortDirectionCommand = new RelayCommand(HandleSetSortDirectionCommand);
            _database = Database.Create();
        }

        private void HandleSetSortDirectionCommand(object obj)
        {
            // Toggles the direction: Ascending becomes Descending, and Descending becomes
            // Ascending. GroupMapping must be set before the command runs.
            GroupMapping.SortDirection = GroupMapping.SortDirection == ListSortDirection.Ascending
                ? ListSortDirection.Descending
                : ListSortDirection.Ascending;

            // Only the first settings row is updated. With no row, the toggle still takes effect
            // but is not saved.
            var appSetting = _database.AppSettings.FirstOrDefault();
            if (appSetting == null)
            {
                return;
            }

            // Stored as the enum name, for example "Descending".
            appSetting.LastGroupMappingOrder = GroupMapping.SortDirection.ToString();
            _database.SaveChanges();
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Both parts are optional, because the as casts yield null when the template lacks
            // them.
            _popupIndicator = GetTemplateChild("PART_PopupIndicator") as FrameworkElement;
            _popup = GetTemplateChild("PART_Popup") as FrameworkElement;

            if (_popupIndicator == null)
            {
                return;
            }
            // With no pane the indicator is Collapsed here, while the change handler later uses
            // Hidden, which keeps its layout space.
            _popupIndicator.Visibility = MediaViewOptionPane != null ? Visibility.Visible : Visibility.Collapsed;
        }

        private static void OnLostMouseCapture(object sender, MouseEventArgs e)
        {
            var setter = (MediaViewSetter) sender;
            // Capture that moved to an element inside this control's subtree, such as a popup
            // child, does not count as leaving.
            if (setter.IsMouseCaptureWithin)
            {
                return;
            }

            if (!setter.IsOpened)
            {
                return;
            }

            // If nothing holds capture, the open popup takes it back so outside clicks keep
            // arriving here. If another element took capture, the popup closes.
            if (Mouse.Captured == null)
            {
                Mouse.Capture(setter, CaptureMode.SubTree);
            }
            else
            {
                setter.IsOpened = false;
            }
            e.Handled = true;
        }

        private static void OnMouseButtonDown(object sender, MouseButtonEventArgs e)
        {
            var setter = (MediaViewSetter) sender;
            // Every mouse-down routed to this control is marked handled, including clicks outside
            // it while subtree capture is active.
            e.Handled = true;

            // A click on the indicator opens the popup, and a click inside the popup leaves it
            // open. Any other click closes it.
            if (e.OriginalSource == setter._popupIndicator)
            {
                setter.IsOpened = true;
                return;
            }

            if (setter._popup.IsMouseCaptureWithin)
            {
                return;
            }
            setter.IsOpened = false;
        }

        public GroupMapping GroupMapping
        {
            get { return (GroupMapping) GetValue(GroupMappingProperty); }
            set { SetValue(GroupMappingProperty, value); }
        }

        public bool IsOpened
        {
            get { return (bool) GetValue(IsOpenedProperty); }
            set { SetValue(IsOpenedProperty, value); }
        }

        private static void OnIsOpenedChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var setter = (MediaViewSetter) o;
            // Without a pane the popup cannot open, so any change is forced back to false. That
            // reset re-enters this handler and hits the same guard.
            if (setter.MediaViewOptionPane == null)
            {
                setter.IsOpened = false;
                return;
            }
            var oldValue = (bool) e.OldValue;
            var newValue = (bool) e.NewValue;
            if (oldValue == newValue)
            {
                return;
            }

            if (newValue)
            {
                // SubTree capture routes all mouse input to this control while it is open, which
                // is how outside clicks are detected.
                Mouse.Capture(setter, CaptureMode.SubTree);
            }
            else if(setter.IsMouseCaptured)
            {
                setter.ReleaseMouseCapture();
            }
        }

        public bool IsSelected
        {
            get { return (bool) GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        private static void HandleIsSelectedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var selected = (bool) e.NewValue;
            // Only a change to true acts, so deselecting leaves the media view and settings as
            // they are.
            if (!selected)
            {
                return;
            }
            var mediaView = (MediaView) Application.Current.FindResource("MediaView");
            if (mediaView == null)
            {
                return;
            }
            var setter = (MediaViewSetter) d;
            mediaView.GroupMapping = setter.GroupMapping;
            if (setter.ShellSettingsService != null)
            {
                // The mapping is recorded as its ToString text.
                setter.ShellSettingsService.Settings.LastGroupMapping = setter.GroupMapping.ToString();
            }
        }

        public bool IsSortable
        {
            get { return (bool) GetValue(IsSortableProperty); }
            set { SetValue(IsSortableProperty, value); }
        }

        public FrameworkElement MediaViewOptionPane
        {
            get { return (FrameworkElement) GetValue(MediaViewOptionPaneProperty); }
            set { SetValue(MediaViewOptionPaneProperty, value); }
        }

        private static void HandleMediaViewOptionPaneChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            var setter = (MediaViewSetter) d;
            // Before the template is applied there is no indicator, and OnApplyTemplate sets its
            // visibility later.
            if (setter._popupIndicator == null)
            {
                return;
            }
            setter._popupIndicator.Visibility =
                e.NewValue != null ? Visibility.Visible : Visibility.Hidden;
        }

        public RelayCommand SetSortDirectionCommand { get; set; }

        public ShellSettingsService ShellSettingsService
        {
            get { return (ShellSettingsService) GetValue(ShellSettingsServiceProperty); }
            set { SetValue(ShellSettingsServiceProperty, value); }
        }
    }
}
