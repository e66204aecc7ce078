/*
 * Provides a WPF replacement for the system message box. The static Show looks up an
 * IMessageDialogService, and MessageDialogService builds a MessageDialog, shows it modally and
 * reads back its result. The constructor fills the title and text, picks a system icon and builds
 * one button per possible answer, each tagged with its MessageBoxResult. A click stores that tag
 * in _result and closes the window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Telranix.MediaExpert.Browser;
using Telranix.MediaExpert.Browser.Helpers;

namespace BRAVATRO.Shell
{
    /// <summary>
    /// Interaction logic for MessageDialog.xaml
    /// </summary>
    public partial class MessageDialog : Window
    {
        #region Private fields


        /// <summary>
        /// The caller's button set; it must be assigned before CreateButtons runs, since both
        /// CreateButtons and AddButton branch on it.
        /// </summary>
        MessageBoxButton _buttons;
        /// <summary>
        /// Holds the default result until a button is clicked, then the clicked button's result. It
        /// is internal so MessageDialogService can read it after ShowDialog returns; closing the
        /// window without a button returns the default.
        /// </summary>
        internal MessageBoxResult _result;

        #endregion

        #region Methods

        public MessageDialog(
          string messageText,
          string messageTitle,
          MessageBoxButton messageButtons,
          MessageBoxImage messageIcon,
          MessageBoxResult defaultResult)
        {
            InitializeComponent();

            // Set before CreateButtons because AddButton marks as IsDefault the button whose value
            // equals _result, so Enter picks the default choice.
            _result = defaultResult;

            TextBlockTitle.Text = messageTitle;
            TextBlockMessage.Text = messageText;
            _buttons = messageButtons;
            // Lets the user move the window by pressing the left mouse button on its surface.
            MouseLeftButtonDown += (s, e) => DragMove();

            CreateIconBrush(messageIcon);
            CreateButtons();
        }

        #region Private methods

        /// <param name="content">Content of button</param>
        /// <param name="value">Value returned by MessageBox</param>
        /// <param name="column">Column in which to add button</param>
        void AddButton(string content, MessageBoxResult value, int column)
        {
            // Decides which button answers Esc: Cancel for OKCancel and YesNoCancel, No for YesNo;
            // with OK alone no button is a cancel button.
            bool isCancel = false;

            if (_buttons == MessageBoxButton.OKCancel)
            {
                isCancel = value == MessageBoxResult.Cancel;
            }

            if (_buttons == MessageBoxButton.YesNo)
            {
                isCancel = value == MessageBoxResult.No;
            }

            if (_buttons == MessageBoxButton.YesNoCancel)
            {
                isCancel = value == MessageBoxResult.Cancel;
            }

            // add the button to the panel
            var button = new Button
            {
                Tag = value,
                Content = content,
                IsDefault = _result == value,
                IsCancel = isCancel,
                Margin = new Thickness(3, 0, 3, 0)
            };
            button.Click += HandleButtonsClick;
            // Columns are shifted by one, so YesNoCancel fills grid columns 1, 2 and 3 with
            // Cancel, No and Yes, and OK or Yes always lands in column 3.
            Grid.SetColumn(button, column + 1);
            GridButtons.Children.Add(button);
        }

        void CreateButtons()
        {
            // A value outside these four cases leaves the button grid empty.
            switch (_buttons)
            {
                case MessageBoxButton.OK:
                    AddButton(Properties.Resources.Ok, MessageBoxResult.OK, 2);
                    break;

                case MessageBoxButton.OKCancel:
                    AddButton(Properties.Resources.Ok, MessageBoxResult.OK, 2);
                    AddButton(Properties.Resources.Cancel, MessageBoxResult.Cancel, 1);
                    break;

                case MessageBoxButton.YesNo:
                    AddButton(Properties.Resources.Yes, MessageBoxResult.Yes, 2);
                    AddButton(Properties.Resources.No, MessageBoxResult.No, 1);
                    break;

                case MessageBoxButton.YesNoCancel:
                    AddButton(Properties.Resources.Yes, MessageBoxResult.Yes, 2);
                    AddButton(Properties.Resources.No, MessageBoxResult.No, 1);
                    AddButton(Properties.Resources.Cancel, MessageBoxResult.Cancel, 0);
                    break;
            }
        }

        void CreateIconBrush(MessageBoxImage messageIcon)
        {
            // WPF gives Hand, Stop and Error one value, Asterisk and Information one value, and
            // Exclamation and Warning one value. The last matching check below therefore wins:
            // Hand or Stop ends with the Shield icon, Asterisk or Information with Information,
            // and Exclamation or Warning with Warning.
            System.Drawing.Bitmap bitmap = null;

            if (messageIcon == MessageBoxImage.Asterisk)
            {
                bitmap = System.Drawing.SystemIcons.Asterisk.ToBitmap();
            }

            if (messageIcon == MessageBoxImage.Hand || messageIcon == MessageBoxImage.Stop)
            {
                bitmap = System.Drawing.SystemIcons.Error.ToBitmap();
            }

            if (messageIcon == MessageBoxImage.Exclamation)
            {
                bitmap = System.Drawing.SystemIcons.Exclamation.ToBitmap();
            }

            if (messageIcon == MessageBoxImage.Hand || messageIcon == MessageBoxImage.Stop)
            {
                bitmap = System.Drawing.SystemIcons.Hand.ToBitmap();
            }

            if (messageIcon == MessageBoxImage.Asterisk || messageIcon == MessageBoxImage.Information)
            {
                bitmap = System.Drawing.SystemIcons.Information.ToBitmap();
            }

            if (messageIcon == MessageBoxImage.Question)
            {
                bitmap = System.Drawing.SystemIcons.Question.ToBitmap();
            }

            if (messageIcon == MessageBoxImage.Hand || messageIcon == MessageBoxImage.Stop)
            {
                bitmap = System.Drawing.SystemIcons.Shield.ToBitmap();
            }

            if (messageIcon == MessageBoxImage.Exclamation || messageIcon == MessageBoxImage.Warning)
            {
                bitmap = System.Drawing.SystemIcons.Warning.ToBitmap();
            }

            // None, or any value not matched above, leaves the icon rectangle unfilled.
            if (bitmap == null)
            {
                return;
            }

            // Converts the GDI bitmap to a WPF BitmapSource scaled to 30 by 30 pixels and paints
            // it into RectangleIcon.
            BitmapSource bitmapSourceObj = Imaging.CreateBitmapSourceFromHBitmap(bitmap.GetHbitmap(), IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromWidthAndHeight(30, 30));
            RectangleIcon.Fill = new ImageBrush(bitmapSourceObj);
        }

        #region Event handlers

        void HandleButtonsClick(object sender, RoutedEventArgs e)
        {
            // The Tag set in AddButton carries each button's MessageBoxResult, so one handler
            // serves every button.
            _result = (MessageBoxResult)((FrameworkElement)sender).Tag;
            Close();
        }

        #endregion

        #endregion



        #endregion

        #region Static methods

        /// <summary>
        /// Shows a message box with specified button options and a multiline message
        /// </summary>
        /// <param name="messageText">Message to display</param>
        /// <param name="messageTitle">Title of the messagebox</param>
        /// <param name="messageButtons">Buttons options for the messagebox</param>
        /// <param name="messageIcon">Icon options for the messagebox</param>
        /// <param name="defaultResult">Default dialog result</param>
        /// <returns>MessageBoxResult than the user selected</returns>
        public static MessageBoxResult Show(
          string messageText,
          string messageTitle = "",
          MessageBoxButton messageButtons = MessageBoxButton.OK,
          MessageBoxImage messageIcon = MessageBoxImage.None,
          MessageBoxResult defaultResult = MessageBoxResult.OK)
        {
            // Goes through the service obtained from Helper.GetService instead of building the
            // window here, so the registered IMessageDialogService implementation decides how the
            // message is shown.
            Telranix.MediaExpert.Browser.IMessageDialogService messageDialog = Helper.GetService<Telranix.MediaExpert.Browser.IMessageDialogService>();
            return messageDialog.Show(messageText, messageTitle, messageButtons, messageIcon, defaultResult);
        }

        #endregion
    }

    /// <summary>
    /// One Show method satisfies the browser, editor and print IMessageDialogService interfaces,
    /// which share the same signature.
    /// </summary>
    public class MessageDialogService :
        Telranix.MediaExpert.Browser.IMessageDialogService, 
        Telranix.MediaExpert.Editor.IMessageDialogService, 
        Telranix.MediaExpert.Print.IMessageDialogService
    {
        public MessageBoxResult Show(string messageText, string messageTitle = "", MessageBoxButton messageButtons = MessageBoxButton.OK, MessageBoxImage messageIcon = MessageBoxImage.None, MessageBoxResult defaultResult = MessageBoxResult.OK)
        {
            var messageDialog = new MessageDialog(messageText, messageTitle, messageButtons, messageIcon, defaultResult);
            // ShowDialog blocks until the window closes; after that, _result holds the clicked
            // button's value or the default.
            messageDialog.ShowDialog();
            return messageDialog._result;
        }
    }
}
