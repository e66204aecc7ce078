/*
 * Drives a WPF serial number screen: it reads the licence status from SnapMapping, shows either an
 * already-activated welcome, a trial countdown or an error text, and submits serial numbers the
 * user types. The static constructor creates the routed commands once, and each instance fills its
 * named template parts in OnApplyTemplate before CheckSNI picks the starting view. Guid and
 * KeyName changes are written straight into SnapMapping's static members, so every instance shares
 * them. Help, Buy and Continue start processes for the URL properties. Back re-reads the status.
 * Try, Quit and Activate only forward to the ICommand properties the host supplies.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Diagnostics;
using System.Runtime.InteropServices;

using SnapImport;

namespace Telranix.Tools
{
    /// <summary>
    /// The Template Control to handle the Serialization
    /// </summary>
    public class SerializationControl : Control
    {
        #region DependencyProperties

        /// <summary>
        /// Each change is copied into SnapMapping.Guid as text by OnGuidChanged; the callback runs
        /// only when the value really changes.
        /// </summary>
        public static readonly DependencyProperty GuidProperty =
            DependencyProperty.Register("Guid",
                                        typeof(Guid),
                                        typeof(SerializationControl),
                                        new FrameworkPropertyMetadata(default(Guid), OnGuidPropertyChanged));

        /// <summary>
        /// Each change is copied into SnapMapping.KeyName by OnKeyNameChanged.
        /// </summary>
        public static readonly DependencyProperty KeyNameProperty =
            DependencyProperty.Register("KeyName",
                                        typeof(string),
                                        typeof(SerializationControl),
                                        new FrameworkPropertyMetadata(null, OnKeyNamePropertyChanged));

        /// <summary>
        /// Each change reformats the activate and welcome titles through UpdateAppName.
        /// </summary>
        public static readonly DependencyProperty AppNameProperty =
            DependencyProperty.Register("AppName",
                                        typeof(string),
                                        typeof(SerializationControl),
                                        new FrameworkPropertyMetadata(null, OnAppNamePropertyChanged));

        public static readonly DependencyProperty IconProperty =
            DependencyProperty.Register("Icon",
                                        typeof(object),
                                        typeof(SerializationControl),
                                        new FrameworkPropertyMetadata(null));

        /// <summary>
        /// Each change runs OnSerialNumberChanged, which submits the trimmed text once it has one
        /// of the two accepted lengths.
        /// </summary>
        public static readonly DependencyProperty SerialNumberProperty =
            DependencyProperty.Register("SerialNumber",
                                        typeof(string),
                                        typeof(SerializationControl),
                                        new FrameworkPropertyMetadata(null, OnSerialNumberPropertyChanged));

        public static readonly DependencyProperty ContinueUrlProperty =
            DependencyProperty.Register("ContinueUrl",
                                        typeof(string),
                                        typeof(SerializationControl),
                                        new FrameworkPropertyMetadata(null));

        public static readonly DependencyProperty HelpUrlProperty =
            DependencyProperty.Register("HelpUrl",
                                        typeof(string),
                                        typeof(SerializationControl),
                                        new FrameworkPropertyMetadata(null));

        public static readonly DependencyProperty BuyUrlProperty =
            DependencyProperty.Register("BuyUrl",
                                        typeof(string),
                                        typeof(SerializationControl),
                                        new FrameworkPropertyMetadata(null));

        /// <summary>
        /// Case 0: Show Provide/Valid Activation Code
        /// Case 1: Show Invalid Activation Code
        /// Case 2: Shows Welcome message 
        /// </summary>
        public static readonly DependencyProperty StateProperty =
            DependencyProperty.Register("State",
                                        typeof(int),
                                        typeof(SerializationControl),
                                        new FrameworkPropertyMetadata(0, OnStatePropertyChanged));

        /// <summary>
        /// Set only by OnSerialNumberChanged: 1 after a rejected serial, 2 after a successful
        /// activation; it stays 0 until a serial of an accepted length is entered.
        /// </summary>
        public static readonly DependencyProperty ActivateStateProperty =
            DependencyProperty.Register("ActivateState",
                                        typeof(int),
                                        typeof(SerializationControl),
                                        new FrameworkPropertyMetadata(0, OnActivateStatePropertyChanged));

        /// <summary>
        /// Number of Days left in the trial.
        /// </summary>
        public static readonly DependencyProperty DaysLeftProperty =
            DependencyProperty.Register("DaysLeft",
                                        typeof(int),
                                        typeof(SerializationControl),
                                        new FrameworkPropertyMetadata(0, OnDaysLeftPropertyChanged));

        public static readonly DependencyProperty TryCommandProperty =
            DependencyProperty.Register("TryCommand",
                                        typeof(ICommand),
                                        typeof(SerializationControl),
                                        new FrameworkPropertyMetadata(null));

        public static readonly DependencyProperty QuitCommandProperty =
            DependencyProperty.Register("QuitCommand",
                                        typeof(ICommand),
                                        typeof(SerializationControl),
                                        new FrameworkPropertyMetadata(null));

        public static readonly DependencyProperty ActivateCommandProperty =
            DependencyProperty.Register("ActivateCommand",
                                        typeof(ICommand),
                                        typeof(SerializationControl),
                                        new FrameworkPropertyMetadata(null));

        /// <summary>
        /// CheckSNI sets this to false for the activated and error cases; the trial case leaves
        /// whatever value the host gave it.
        /// </summary>
        public static readonly DependencyProperty HasRadioButtonsProperty =
            DependencyProperty.Register("HasRadioButtons",
                                        typeof(bool),
                                        typeof(SerializationControl),
                                        new FrameworkPropertyMetadata(false));

        #endregion

        /// <summary>
        /// Static c'tor
        /// </summary>
        static SerializationControl()
        {
            // Makes the control look up its default style, and so its template, under its own type
            // key instead of Control's.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SerializationControl),
                                                     new FrameworkPropertyMetadata(typeof(SerializationControl)));

            // Must be called once.
            // The InitializeCommands performs the command subscribe.
            SerializationControl.InitializeCommands();
        }

        /// <summary>
        /// Writes text into the named template part, as Text on a TextBlock or Content on a button.
        /// Before the template is applied, or when the part is absent, GetTemplateChild returns
        /// null and nothing happens.
        /// </summary>
        private void SetText(string name, string text)
        {
            DependencyObject obj = GetTemplateChild(name);
            if (obj is TextBlock)
                ((TextBlock)obj).Text = text;
            else if (obj is ButtonBase)
                ((ButtonBase)obj).Content = text;
        }
        /// <summary>
        /// Template parts exist only from here on, so all texts are written now. Earlier calls to
        /// UpdateAppName or UpdateDaysLeft from property callbacks found no parts and wrote
        /// nothing.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            SetText("PART_ProvideSerialNumber", StringTable.ProvideSerialText);
            SetText("PART_ValidSerialNumber", StringTable.ValidSerialText);
            SetText("PART_InvalidSerialNumber", StringTable.InvalidSerialText);

            SetText("PART_YouNeedASerialNumber", StringTable.YouNeedASerialNumber);

            SetText("PART_BuyButton", StringTable.Purchase);
            SetText("PART_QuitButton", StringTable.Quit);
            SetText("PART_HelpButton", StringTable.Help);

            SetText("PART_BackButton", StringTable.Back);
            SetText("PART_ContinueButton", StringTable.Activate);

            SetText("PART_ActivateButton", StringTable.Finish);
            SetText("PART_TryButton", StringTable.Try);

            SetText("PART_ActivateRadio", StringTable.Activate);

            // Runs after the fixed texts so it can write the status-specific PART_Trial text and
            // set State, HasRadioButtons and DaysLeft. UpdateAppName follows to fill the titles
            // with the AppName set before the template existed.
            CheckSNI();
            UpdateAppName();
        }

        /// <summary>
        /// Chooses the view from one status read: no error with SNState 1 and InstallMode 1 shows
        /// the welcome (State 2). No error with InstallMode 3 shows the remaining trial days.
        /// Anything else shows an error text. In the last two cases State is not changed.
        /// </summary>
        void CheckSNI()
        {
            SNInfo info = SnapMapping.GetSNI();

            // Valid Serial Number
            if (info.SNError == 0 &&
                info.SNState == 1 &&
                info.InstallMode == 1)
            {
                HasRadioButtons = false;
                SetText("PART_Trial", StringTable.AlreadyActivated);
                State = 2;
            }
            else if (info.SNError == 0 &&
                     info.InstallMode == 3)
            {
                // The explicit call is needed because assigning an unchanged value raises no
                // property-changed callback. If DaysLeft is already 0 and the status also reports
                // 0, only this call writes the expired text.
                DaysLeft = (int)info.DaysLeft;
                UpdateDaysLeft();
            }
            else
            {
                // Three of the four error arms show the same text. Only RegistryKeyPathNotFound
                // gets its own message.
                HasRadioButtons = false;
                if (info.SNError == (int)SnapErrorConstants.SerialNotFound)
                {
                    SetText("PART_Trial", StringTable.SerialNumberNotFoundOrNotValid);
                }
                else if (info.SNError == (int)SnapErrorConstants.SerialEmpty)
                {
                    SetText("PART_Trial", StringTable.SerialNumberNotFoundOrNotValid);
                }
                else if (info.SNError == (int)SnapErrorConstants.RegistryKeyPathNotFound)
                {
                    SetText("PART_Trial", StringTable.RegistryKeyPathNotFound);
                }
                else
                {
                    SetText("PART_Trial", StringTable.SerialNumberNotFoundOrNotValid);
                }
            }
        }

        #region Commands

        /// <summary>
        /// Initializes all CommandBindings in the class to be used by this control.
        /// </summary>
        private static void InitializeCommands()
        {
            // Creates each static RoutedCommand and registers its handler for this type. Because
            // the static constructor runs once, the commands and handlers are set up once for all
            // instances.
            Type ownerType = typeof(SerializationControl);

            Quit = new RoutedCommand("Quit", ownerType);
            CommandHelpers.RegisterCommandHandler(ownerType, Quit, new ExecutedRoutedEventHandler(OnQuitCommand));
            Help = new RoutedCommand("Help", ownerType);
            CommandHelpers.RegisterCommandHandler(ownerType, Help, new ExecutedRoutedEventHandler(OnHelpCommand));
            Back = new RoutedCommand("Back", ownerType);
            CommandHelpers.RegisterCommandHandler(ownerType, Back, new ExecutedRoutedEventHandler(OnBackCommand));
            Activate = new RoutedCommand("Activate", ownerType);
            CommandHelpers.RegisterCommandHandler(ownerType, Activate, new ExecutedRoutedEventHandler(OnActivateCommand));
            Buy = new RoutedCommand("Buy", ownerType);
            CommandHelpers.RegisterCommandHandler(ownerType, Buy, new ExecutedRoutedEventHandler(OnBuyCommand));
            Continue = new RoutedCommand("Continue", ownerType);
            CommandHelpers.RegisterCommandHandler(ownerType, Continue, new ExecutedRoutedEventHandler(OnContinueCommand));
            Try = new RoutedCommand("Try", ownerType);
            CommandHelpers.RegisterCommandHandler(ownerType, Try, new ExecutedRoutedEventHandler(OnTryCommand));
        }

        #endregion

        #region Properties

        public Guid Guid
        {
            get { return (Guid)GetValue(GuidProperty); }
            set { SetValue(GuidProperty, value); }
        }

        /// <summary>
        /// Like the other property callbacks, this casts the sender to SerializationControl and
        /// forwards old and new values to a virtual hook, so a subclass can override the reaction.
        /// </summary>
        private static void OnGuidPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SerializationControl control = (SerializationControl)d;
            control.OnGuidChanged((Guid)e.OldValue, (Guid)e.NewValue);
        }

        /// <summary>
        /// Notification for owner.
        /// </summary>
        protected virtual void OnGuidChanged(Guid oldValue, Guid newValue)
        {
            // Stored as the Guid's string form in a static member, so the last instance to change
            // it sets the value for all.
            SnapMapping.Guid = newValue.ToString();
        }

        public string KeyName
        {
            get
            {
                return (string)GetValue(KeyNameProperty);
            }
            set
            {
                SetValue(KeyNameProperty, value);
            }
        }

        private static void OnKeyNamePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SerializationControl control = (SerializationControl)d;
            control.OnKeyNameChanged((string)e.OldValue, (string)e.NewValue);
        }

        /// <summary>
        /// Notification for owner.
        /// </summary>
        protected virtual void OnKeyNameChanged(string oldValue, string newValue)
        {
            // A null KeyName is passed through unchanged.
            SnapMapping.KeyName = newValue;
        }

        public string AppName
        {
            get
            {
                return (string)GetValue(AppNameProperty);
            }
            set
            {
                SetValue(AppNameProperty, value);
            }
        }

        private static void OnAppNamePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SerializationControl control = (SerializationControl)d;
            control.OnAppNameChanged((string)e.OldValue, (string)e.NewValue);
        }

        /// <summary>
        /// Notification for owner.
        /// </summary>
        protected virtual void OnAppNameChanged(string oldValue, string newValue)
        {
            UpdateAppName();
        }

        /// <summary>
        /// Inserts AppName into the format strings for both titles. A null AppName is formatted as
        /// an empty string by string.Format.
        /// </summary>
        void UpdateAppName()
        {
            SetText("PART_ActivateTitle",
                    string.Format(StringTable.ActivateApp, AppName));
            SetText("PART_WelcomeTitle",
                    string.Format(StringTable.WelcomeToApp, AppName));
        }

        public object Icon
        {
            get
            {
                return GetValue(IconProperty);
            }
            set
            {
                SetValue(IconProperty, value);
            }
        }

        public string SerialNumber
        {
            get { return (string)GetValue(SerialNumberProperty); }
            set { SetValue(SerialNumberProperty, value); }
        }

        private static void OnSerialNumberPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SerializationControl control = (SerializationControl)d;
            control.OnSerialNumberChanged((string)e.OldValue, (string)e.NewValue);
        }

        /// <summary>
        /// Notification for owner.
        /// </summary>
        protected virtual void OnSerialNumberChanged(string oldValue, string newValue)
        {
            // Null becomes an empty string and surrounding spaces are removed, so " X " and "X"
            // are treated alike.
            string str = newValue == null ? "" : newValue.Trim();

            // Only trimmed lengths of exactly 29 or 35 are submitted. Any other length, such as a
            // partly typed value, makes no call and leaves ActivateState unchanged.
            if (str.Length == 29 || str.Length == 35)
            {
                int result = SnapMapping.AddSerialFull(str);
                // A zero result from AddSerialFull is not enough on its own. The status is read
                // again and must show the same activated combination CheckSNI uses for its welcome
                // case, or the result is forced to 1.
                if (result == 0)
                {
                    SNInfo info = SnapMapping.GetSNI();
                    if (info.SNError != 0 ||
                        info.SNState != 1 ||
                        info.InstallMode != 1)
                        result = 1;
                }

                if (result == 0)
                {
                    IntPtr hWnd = SnapMapping.hWnd;
                    // The flag is set before ActivProd is called.
                    SnapMapping.ActivProdFlag = true;
                    SnapMapping.ActivProd();
                    ActivateState = 2;

                    // Making the activate button the default and focusing it lets Enter trigger it
                    // right after a successful activation.
                    Button activateButton = GetTemplateChild("PART_ActivateButton") as Button;
                    if (activateButton != null)
                    {
                        activateButton.IsDefault = true;
                        activateButton.Focus();
                    }
                }
                else
                {
                    // Any failure, whether from AddSerialFull or from the status check, ends up
                    // here as ActivateState 1.
                    ActivateState = 1;
                }
            }
        }

        public string ContinueUrl
        {
            get { return (string)GetValue(ContinueUrlProperty); }
            set { SetValue(ContinueUrlProperty, value); }
        }

        public string HelpUrl
        {
            get { return (string)GetValue(HelpUrlProperty); }
            set { SetValue(HelpUrlProperty, value); }
        }

        public string BuyUrl
        {
            get { return (string)GetValue(BuyUrlProperty); }
            set { SetValue(BuyUrlProperty, value); }
        }
        #endregion

        /// <summary>
        /// Returns an ICommand that shows the Help
        /// </summary>
        public static RoutedCommand Help { get; private set; }

        /// <summary>
        /// The routed command handler casts the sender to the control and calls the virtual OnHelp.
        /// The other command handlers below follow the same pattern.
        /// </summary>
        private static void OnHelpCommand(object sender, ExecutedRoutedEventArgs e)
        {
            SerializationControl control = (SerializationControl)sender;
            if (control != null)
                control.OnHelp();
        }

        /// <summary>
        /// Does nothing when HelpUrl is null or empty. Otherwise it starts a process with the URL
        /// as its file name.
        /// </summary>
        protected virtual void OnHelp()
        {
            if (!string.IsNullOrEmpty(HelpUrl))
            {
                var startInfo = new ProcessStartInfo(HelpUrl);
                Process.Start(startInfo);
            }
        }

        /// <summary>
        /// Returns an ICommand that opens the Buy Url
        /// </summary>
        public static RoutedCommand Buy { get; private set; }

        private static void OnBuyCommand(object sender, ExecutedRoutedEventArgs e)
        {
            SerializationControl control = (SerializationControl)sender;
            if (control != null)
                control.OnBuy();
        }

        /// <summary>
        /// Does nothing when BuyUrl is null or empty. Otherwise it starts a process for that URL.
        /// </summary>
        protected virtual void OnBuy()
        {
            if (!string.IsNullOrEmpty(BuyUrl))
            {
                var startInfo = new ProcessStartInfo(BuyUrl);
                Process.Start(startInfo);
            }
        }

        /// <summary>
        /// Returns an ICommand that opens the Continue Url and shows the serial number entry.
        /// </summary>
        public static RoutedCommand Continue { get; private set; }

        private static void OnContinueCommand(object sender, ExecutedRoutedEventArgs e)
        {
            SerializationControl control = (SerializationControl)sender;
            if (control != null)
                control.OnContinue();
        }

        /// <summary>
        /// The URL is opened only when set, but the switch to State 1 and the focus on the serial
        /// entry box always happen.
        /// </summary>
        protected virtual void OnContinue()
        {
            if (!string.IsNullOrEmpty(ContinueUrl))
            {
                var startInfo = new ProcessStartInfo(ContinueUrl);
                Process.Start(startInfo);
            }

            State = 1;
            TextBox serialBox = GetTemplateChild("PART_TextBox") as TextBox;
            if (serialBox != null)
                serialBox.Focus();
        }

        /// <summary>
        /// Returns an ICommand that navigates back
        /// </summary>
        public static RoutedCommand Back { get; private set; }

        private static void OnBackCommand(object sender, ExecutedRoutedEventArgs e)
        {
            SerializationControl control = (SerializationControl)sender;
            if (control != null)
                control.OnBack();
        }

        /// <summary>
        /// CheckSNI runs first and may set State to 2 for an activated product. The assignment
        /// after it still leaves State at 0.
        /// </summary>
        protected virtual void OnBack()
        {
            CheckSNI();
            State = 0;
        }

        /// <summary>
        /// Returns an ICommand that indicate that the user wants to try out the Application.
        /// </summary>
        
        public static RoutedCommand Try { get; private set; }

        private static void OnTryCommand(object sender, ExecutedRoutedEventArgs e)
        {
            SerializationControl control = (SerializationControl)sender;
            if (control != null)
                control.OnTry();
        }

        /// <summary>
        /// Forwards to the host's TryCommand with a null parameter, and only when one is set and
        /// its CanExecute(null) returns true.
        /// </summary>
        protected virtual void OnTry()
        {
            if (TryCommand != null)
                if (TryCommand.CanExecute(null))
                    TryCommand.Execute(null);
        }

        /// <summary>
        /// Returns an ICommand that will indicate the caller to shutdown the app.
        /// </summary>
        public static RoutedCommand Quit { get; private set; }

        private static void OnQuitCommand(object sender, ExecutedRoutedEventArgs e)
        {
            SerializationControl control = (SerializationControl)sender;
            if (control != null)
                control.OnQuit();
        }

        /// <summary>
        /// Forwards to the host's QuitCommand with a null parameter, and only when one is set and
        /// its CanExecute(null) returns true.
        /// </summary>
        protected virtual void OnQuit()
        {
            if (QuitCommand != null)
                if (QuitCommand.CanExecute(null))
                    QuitCommand.Execute(null);
        }

        /// <summary>
        /// Returns an ICommand that indicates that the user want to activate the application.
        /// </summary>
        public static RoutedCommand Activate { get; private set; }

        private static void OnActivateCommand(object sender, ExecutedRoutedEventArgs e)
        {
            SerializationControl control = (SerializationControl)sender;
            if (control != null)
                control.OnActivate();
        }

        /// <summary>
        /// Forwards to the host's ActivateCommand with a null parameter, and only when one is set
        /// and its CanExecute(null) returns true.
        /// </summary>
        protected virtual void OnActivate()
        {
            if (ActivateCommand != null)
                if (ActivateCommand.CanExecute(null))
                    ActivateCommand.Execute(null);
        }

        /// <summary>
        /// Case 0: Show Provide/Valid Activation Code
        /// Case 1: Show Invalid Activation Code
        /// Case 2: Shows Welcome message 
        /// </summary>
        public int State
        {
            get { return (int)GetValue(StateProperty); }
            set { SetValue(StateProperty, value); }
        }

        private static void OnStatePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SerializationControl control = (SerializationControl)d;
            control.OnStateChanged((int)e.OldValue, (int)e.NewValue);
        }

        /// <summary>
        /// Notification for owner.
        /// </summary>
        protected virtual void OnStateChanged(int oldValue, int newValue)
        {
        }

        /// <summary>
        /// See ActivateStateProperty for the values.
        /// </summary>
        public int ActivateState
        {
            get { return (int)GetValue(ActivateStateProperty); }
            set { SetValue(ActivateStateProperty, value); }
        }

        private static void OnActivateStatePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SerializationControl control = (SerializationControl)d;
            control.OnActivateStateChanged((int)e.OldValue, (int)e.NewValue);
        }

        /// <summary>
        /// Notification for owner.
        /// </summary>
        protected virtual void OnActivateStateChanged(int oldValue, int newValue)
        {
        }

        /// <summary>
        /// Number of Days left in the trial.
        /// </summary>
        public int DaysLeft
        {
            get { return (int)GetValue(DaysLeftProperty); }
            set { SetValue(DaysLeftProperty, value); }
        }

        private static void OnDaysLeftPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SerializationControl control = (SerializationControl)d;
            control.OnDaysLeftChanged((int)e.OldValue, (int)e.NewValue);
        }

        /// <summary>
        /// Notification for owner.
        /// </summary>
        protected virtual void OnDaysLeftChanged(int oldValue, int newValue)
        {
            UpdateDaysLeft();
        }

        /// <summary>
        /// Picks the text by count: 0 gives the expired text, 1 the single-day text, and above 1
        /// the count is formatted in, so DaysLeft 5 puts 5 into ExpireText. The same text goes to
        /// both the trial radio button and PART_Trial.
        /// </summary>
        void UpdateDaysLeft()
        {
            if (DaysLeft == 0)
            {
                SetText("PART_TryRadio", StringTable.ExpiredText);
                SetText("PART_Trial", StringTable.ExpiredText);
            }
            else if (DaysLeft == 1)
            {
                SetText("PART_TryRadio", StringTable.ExpireOneText);
                SetText("PART_Trial", StringTable.ExpireOneText);
            }
            else if (DaysLeft > 1)
            {
                SetText("PART_TryRadio", string.Format(StringTable.ExpireText, DaysLeft));
                SetText("PART_Trial", string.Format(StringTable.ExpireText, DaysLeft));
            }
            else
            {
                // A negative DaysLeft, whether set directly or taken from the status in CheckSNI,
                // throws here.
                throw new Exception("Invalid DaysLeft");
            }
        }

        /// <summary>
        /// Supplied by the host; OnTry runs it.
        /// </summary>
        public ICommand TryCommand
        {
            get { return (ICommand)GetValue(TryCommandProperty); }
            set { SetValue(TryCommandProperty, value); }
        }

        /// <summary>
        /// Supplied by the host; OnQuit runs it.
        /// </summary>
        public ICommand QuitCommand
        {
            get { return (ICommand)GetValue(QuitCommandProperty); }
            set { SetValue(QuitCommandProperty, value); }
        }

        /// <summary>
        /// Supplied by the host; OnActivate runs it.
        /// </summary>
        public ICommand ActivateCommand
        {
            get { return (ICommand)GetValue(ActivateCommandProperty); }
            set { SetValue(ActivateCommandProperty, value); }
        }

        public bool HasRadioButtons
        {
            get { return (bool)GetValue(HasRadioButtonsProperty); }
            set { SetValue(HasRadioButtonsProperty, value); }
        }
    }
}
