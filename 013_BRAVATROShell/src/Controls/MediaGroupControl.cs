/*
 * A templated control for a media group that runs ClickCommand when the group is double-clicked
 * and carries KeyContent describing the group.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace BRAVATRO.Shell.Controls
{
    public class MediaGroupControl : Control
    {
        #region Fields

        public static readonly DependencyProperty KeyContentProperty;
        public static readonly DependencyProperty ClickCommandProperty;

        #endregion Fields

        #region Constructors

        static MediaGroupControl()
        {
            ClickCommandProperty = DependencyProperty.Register(
                "ClickCommand",
                typeof (ICommand),
                typeof (MediaGroupControl),
                new UIPropertyMetadata());

            KeyContentProperty = DependencyProperty.Register(
                "KeyContent",
                typeof (object),
                typeof (MediaGroupControl),
                new UIPropertyMetadata());

            // Points the default style key at this type, so the theme style declared for
            // MediaGroupControl is applied instead of Control's.
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof (MediaGroupControl),
                new FrameworkPropertyMetadata(typeof (MediaGroupControl)));
        }

        #endregion Constructors

        #region Property

        public ICommand ClickCommand
        {
            get { return (ICommand) GetValue(ClickCommandProperty); }
            set { SetValue(ClickCommandProperty, value); }
        }

        /// <summary>
        /// Gets or sets the content that describes the group for a user.
        /// </summary>
        /// <example>
        /// for a rating group, the content will likely be a techincal star rating.
        /// </example>
        public object KeyContent
        {
            get { return GetValue(KeyContentProperty); }
            set { SetValue(KeyContentProperty, value); }
        }

        #endregion Property

        #region Event Overrides

        protected override void OnPreviewMouseDoubleClick(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseDoubleClick(e);

            // The preview phase lets this run before child elements see the double-click; one
            // already marked handled, or a missing command, leaves the event untouched.
            if (e.Handled || ClickCommand == null)
            {
                return;
            }

            // The command runs with a null parameter, and marking the event handled keeps later
            // handlers that ignore handled events from acting on the same double-click.
            ClickCommand.Execute(null);
            e.Handled = true;
        }

        #endregion Event Overrides
    }
}
