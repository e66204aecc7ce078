/*
 * Shows a templated licensing control. It reads the registration status from
 * SnapImport.SnapMapping, writes text from StringTable into named template parts, and takes a
 * serial number through a dependency property. Guid and KeyName changes are copied into
 * SnapMapping. OnApplyTemplate fills the fixed labels, then calls CheckSNI and UpdateAppName to
 * set the status and title text. Text written before a template exists finds no part, so these
 * later calls are what put it on screen. Seven static routed commands send button clicks to
 * virtual handlers. These handlers open URLs, change State, or forward to ICommand properties
 * supplied by the host.
 */
#region Using directives

using System;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows;
using System.Windows.Input;
using System.Diagnostics;

#endregion

namespace Telranix.Tools
{
    /// <summary>
    /// Template parts are looked up by name each time they are needed. A part that is missing or of
    /// an unexpected type is skipped, so a template may leave out parts it does not show.
    /// </summary>
    public class LegacySerializationControl : Control
    {
        /// <summary>
        /// A change to Guid is copied into SnapMapping.Guid through OnGuidChanged. No template part
        /// is refreshed here.
        /// </summary>
        public static readonly DependencyProperty GuidProperty       = DependencyProperty.Register("Guid", typeof(Guid), typeof(LegacySerializationControl), new FrameworkPropertyMetadata(new Guid(), OnGuidPropertyChanged));
        public static readonly DependencyProperty KeyNameProperty    = DependencyProperty.Register("KeyName", typeof(string), typeof(LegacySerializationControl), new FrameworkPropertyMetadata(null, OnKeyNamePropertyChanged));
        public static readonly DependencyProperty AppNameProperty    = DependencyProperty.Register("AppName", typeof(string), typeof(LegacySerializationControl), new FrameworkPropertyMetadata(null, OnAppNamePropertyChanged));
        public static readonly DependencyProperty IconProperty       = DependencyProperty.Register("Icon", typeof(Object), typeof(LegacySerializationControl), new FrameworkPropertyMetadata(null));

        /// <summary>
        /// Every change of SerialNumber runs OnSerialNumberChanged. That method may add the serial
        /// to SnapMapping and set ActivateState.
        /// </summary>
        public static readonly DependencyProperty SerialNumberProperty = DependencyProperty.Register("SerialNumber", typeof(string), typeof(LegacySerializationControl), new FrameworkPropertyMetadata(null, OnSerialNumberPropertyChanged));
        public static readonly DependencyProperty ContinueUrlProperty  = DependencyProperty.Register("ContinueUrl", typeof(string), typeof(LegacySerializationControl), new FrameworkPropertyMetadata(null));
        public static readonly DependencyProperty HelpUrlProperty      = DependencyProperty.Register("HelpUrl", typeof(string), typeof(LegacySerializationControl), new FrameworkPropertyMetadata(null));
        public static readonly DependencyProperty BuyUrlProperty       = DependencyProperty.Register("BuyUrl", typeof(string), typeof(LegacySerializationControl), new FrameworkPropertyMetadata(null));
        public static readonly DependencyProperty FeatureLimitedMessageProperty = DependencyProperty.Register("FeatureLimitedMessage", typeof(string), typeof(LegacySerializationControl), new FrameworkPropertyMetadata(null));

        /// <summary>
        /// Only the handlers in this class set State and ActivateState: State to 0, 1 or 2, and
        /// ActivateState to 1 or 2. Their virtual change hooks are empty, so any visible reaction
        /// has to come from the template or a subclass.
        /// </summary>
        public static readonly DependencyProperty StateProperty        = DependencyProperty.Register("State", typeof(int), typeof(LegacySerializationControl), new FrameworkPropertyMetadata(0, OnStatePropertyChanged));
        public static readonly DependencyProperty ActivateStateProperty= DependencyProperty.Register("ActivateState", typeof(int), typeof(LegacySerializationControl), new FrameworkPropertyMetadata(0, OnActivateStatePropertyChanged));

        /// <summary>
        /// In practice DaysLeft may only be -1, 0 or a positive count. For any other negative value
        /// UpdateDaysLeft throws, and it runs from the change callback, so the exception comes out
        /// of the setter.
        /// </summary>
        public static readonly DependencyProperty DaysLeftProperty     = DependencyProperty.Register("DaysLeft", typeof(int), typeof(LegacySerializationControl), new FrameworkPropertyMetadata(0, OnDaysLeftPropertyChanged));

        /// <summary>
        /// The host fills these command properties. The Try, Quit and Activate routed commands
        /// forward to them only when they are set and executable.
        /// </summary>
        public static readonly DependencyProperty TryCommandProperty   = DependencyProperty.Register("TryCommand", typeof(ICommand), typeof(LegacySerializationControl), new FrameworkPropertyMetadata(null));
        public static readonly DependencyProperty QuitCommandProperty  = DependencyProperty.Register("QuitCommand", typeof(ICommand), typeof(LegacySerializationControl), new FrameworkPropertyMetadata(null));
        public static readonly DependencyProperty ActivateCommandProperty= DependencyProperty.Register("ActivateCommand", typeof(ICommand), typeof(LegacySerializationControl), new FrameworkPropertyMetadata(null));

        /// <summary>
        /// CheckSNI clears HasRadioButtons for registered and error outcomes. Nothing in this class
        /// sets it back to true.
        /// </summary>
        public static readonly DependencyProperty HasRadioButtonsProperty = DependencyProperty.Register("HasRadioButtons", typeof(bool), typeof(LegacySerializationControl), new FrameworkPropertyMetadata(false));
        public static readonly DependencyProperty ShowQuitButtonProperty  = DependencyProperty.Register("ShowQuitButton",  typeof(bool), typeof(LegacySerializationControl), new FrameworkPropertyMetadata(false));

        /// <summary>
        /// The static constructor runs once per type, so the routed commands and their class
        /// handlers are registered a single time for all instances.
        /// </summary>
        static LegacySerializationControl()
        {
            // This OverrideMetadata call tells the system that this element wants to provide a style that is different than its base class.
            // This style is defined in themes\generic.xaml
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(LegacySerializationControl), new FrameworkPropertyMetadata(typeof(LegacySerializationControl)));

            // This fills the static command properties, so they are non-null by the time any
            // instance or template refers to them.
            InitializeCommands();
        }

        /// <summary>
        /// Puts text into a named template part. A TextBlock gets it as Text, and any ButtonBase,
        /// including radio buttons, gets it as Content. Any other or missing part is ignored.
        /// </summary>
        private void SetText(string name, string text)
        {
            // GetTemplateChild returns null when no applied template has this part. Calls made
            // before OnApplyTemplate therefore fail both checks and change nothing.
            DependencyObject d = GetTemplateChild(name);
            if (d is TextBlock)
            {
                ((TextBlock) d).Text = text;
            }
            else if (d is ButtonBase)
            {
                ((ButtonBase) d).Content = text;
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // The fixed labels are written first. CheckSNI then writes the parts that depend on
            // the status, such as PART_Trial and PART_TryRadio.
            SetText("PART_ProvideSerialNumber", StringTable.ProvideSerialText);
            SetText("PART_ValidSerialNumber", StringTable.ValidSerialText);
            SetText("PART_InvalidSerialNumber", StringTable.InvalidSerialText);
            SetText("PART_YouNeedASerialNumber", StringTable.YouNeedASerialNumber);
            SetText("PART_BuyButton", StringTable.Purchase);
            SetText("PART_QuitButton", StringTable.Quit);
            SetText("PART_HelpButton", StringTable.Help);
            SetText("PART_BackButton", StringTable.Back);
            // PART_ContinueButton shows the Activate string and PART_ActivateButton shows Finish.
            // The labels are independent of which routed command each button raises.
            SetText("PART_ContinueButton", StringTable.Activate);
            SetText("PART_ActivateButton", StringTable.Finish);
            SetText("PART_TryButton", StringTable.Try);
            SetText("PART_ActivateRadio", StringTable.Activate);

            // These run again here because a status or AppName handled before the template existed
            // had no parts to write into.
            CheckSNI();
            UpdateAppName();
        }

        /// <summary>
        /// Reads the current status and shapes the view from it. A status is usable only when
        /// SNError is 0 and SNState is Valid. A usable Registered status sets State to 2, and a
        /// usable Shareware status fills DaysLeft. Anything else, including every error, puts a
        /// message into PART_Trial.
        /// </summary>
        private void CheckSNI()
        {
            SnapImport.SNInfo sni = SnapImport.SnapMapping.GetSNI();

            bool hasError = sni.SNError != 0 || sni.SNState != SnapImport.SNState.Valid;

            // Both flags are false whenever hasError is true. An error therefore always takes the
            // last branch, whatever InstallMode reads.
            bool registered = !hasError && sni.InstallMode == SnapImport.InstallMode.Registered;
            bool expired    = !hasError && sni.InstallMode == SnapImport.InstallMode.Shareware;

            if (registered)
            {
                HasRadioButtons = false;
                SetText("PART_Trial", StringTable.AlreadyActivated);
                // Only the registered branch sets State. The other branches leave it unchanged,
                // and OnBack sets it to 0 after calling this method.
                State = 2;
            }
            else if (expired)
            {
                // Only day- or week-based expiry gives a count. Any other ExpireMode becomes -1,
                // which UpdateDaysLeft shows as the feature-limited message.
                if (sni.ExpireMode == SnapImport.ExpireMode.Days || sni.ExpireMode == SnapImport.ExpireMode.Weeks)
                {
                    // sni.DaysLeft is cast to int as read, for daily and weekly expiry alike.
                    DaysLeft = (int) sni.DaysLeft;
                }
                else
                {
                    DaysLeft = -1;
                }
                // This call is needed because assigning DaysLeft the value it already holds raises
                // no change callback. Without it, a first template application with an unchanged
                // DaysLeft would leave both labels unwritten.
                UpdateDaysLeft();
            }
            else
            {
                // Radio buttons are hidden for every outcome in this branch. The message depends
                // only on SNError.
                HasRadioButtons = false;

                // Of the codes tested, only 2 picks a different string. Every other case gets the
                // generic text. That includes SNError 0 with a state that is not Valid, and
                // SNError 0 with an install mode that is neither Registered nor Shareware.
                if (sni.SNError == 259)         // ERROR_NO_MORE_ITEMS
                {
                    SetText("PART_Trial", StringTable.SerialNumberNotFoundOrNotValid);
                }
                else if (sni.SNError == 23)     // ERROR_CRC
                {
                    SetText("PART_Trial", StringTable.SerialNumberNotFoundOrNotValid);
                }
                else if (sni.SNError == 87)     // ERROR_INVALID_PARAMETER
                {
                    SetText("PART_Trial", StringTable.SerialNumberNotFoundOrNotValid);
                }
                else if (sni.SNError == 13)     // ERROR_INVALID_DATA
                {
                    SetText("PART_Trial", StringTable.SerialNumberNotFoundOrNotValid);
                }
                else if (sni.SNError == 2)      // ERROR_FILE_NOT_FOUND
                {
                    SetText("PART_Trial", StringTable.RegistryKeyPathNotFound);
                }
                else
                {
                    SetText("PART_Trial", StringTable.SerialNumberNotFoundOrNotValid);
                }
            }
        }

        /// <summary>
        /// Each routed command is created with this type as owner and stored in its static
        /// property. Its static handler is then registered through CommandHelpers. Each handler
        /// casts the sender back to this control and calls the matching virtual method.
        /// </summary>
        private static void InitializeCommands()
        {
            RoutedCommand quitCommand = new RoutedCommand("Quit", typeof(LegacySerializationControl));
            Quit = quitCommand;
            CommandHelpers.RegisterCommandHandler(typeof(LegacySerializationControl), quitCommand, OnQuitCommand);       

            RoutedCommand helpCommand = new RoutedCommand("Help", typeof(LegacySerializationControl));
            Help = helpCommand;
            CommandHelpers.RegisterCommandHandler(typeof(LegacySerializationControl), helpCommand, OnHelpCommand);       

            RoutedCommand backCommand = new RoutedCommand("Back", typeof(LegacySerializationControl));
            Back = backCommand;
            CommandHelpers.RegisterCommandHandler(typeof(LegacySerializationControl), backCommand, OnBackCommand);       

            RoutedCommand activateCommand = new RoutedCommand("Activate", typeof(LegacySerializationControl));
            Activate = activateCommand;
            CommandHelpers.RegisterCommandHandler(typeof(LegacySerializationControl), activateCommand, OnActivateCommand);       

            RoutedCommand buyCommand = new RoutedCommand("Buy", typeof(LegacySerializationControl));
            Buy = buyCommand;
            CommandHelpers.RegisterCommandHandler(typeof(LegacySerializationControl), buyCommand, OnBuyCommand);       

            RoutedCommand continueCommand = new RoutedCommand("Continue", typeof(LegacySerializationControl));
            Continue = continueCommand;
            CommandHelpers.RegisterCommandHandler(typeof(LegacySerializationControl), continueCommand, OnContinueCommand);       

            RoutedCommand tryCommand = new RoutedCommand("Try", typeof(LegacySerializationControl));
            Try = tryCommand;
            CommandHelpers.RegisterCommandHandler(typeof(LegacySerializationControl), tryCommand, OnTryCommand);       
        }

        public Guid Guid
        {
            get
            {
                return (Guid) GetValue(GuidProperty);
            }
            set
            {
                SetValue(GuidProperty, value);
            }
        }

        /// <summary>
        /// The old and new values are unboxed and passed to a virtual hook, so a subclass can
        /// change the reaction.
        /// </summary>
        private static void OnGuidPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            LegacySerializationControl serializationControl = (LegacySerializationControl) d;
            serializationControl.OnGuidChanged((Guid) e.OldValue, (Guid) e.NewValue);
        }

        /// <summary>
        /// SnapMapping's Guid is replaced with the string form of the new value. The old value is
        /// not used.
        /// </summary>
        protected virtual void OnGuidChanged(Guid oldValue, Guid newValue)
        {
            SnapImport.SnapMapping.Guid = newValue.ToString();
        }

        public string KeyName
        {
            get
            {
                return (string) GetValue(KeyNameProperty);
            }
            set
            {
                SetValue(KeyNameProperty, value);
            }
        }

        private static void OnKeyNamePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            LegacySerializationControl serializationControl = (LegacySerializationControl) d;
            serializationControl.OnKeyNameChanged((string) e.OldValue, (string) e.NewValue);
        }

        /// <summary>
        /// The new key name goes to SnapMapping as it is, including null.
        /// </summary>
        protected virtual void OnKeyNameChanged(string oldValue, string newValue)
        {
            SnapImport.SnapMapping.KeyName = newValue;
        }

        public string AppName
        {
            get
            {
                return (string) GetValue(AppNameProperty);
            }
            set
            {
                SetValue(AppNameProperty, value);
            }
        }

        private static void OnAppNamePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            LegacySerializationControl serializationControl = (LegacySerializationControl) d;
            serializationControl.OnAppNameChanged((string) e.OldValue, (string) e.NewValue);
        }

        /// <summary>
        /// Refreshes both title parts. Before a template is applied this writes nothing.
        /// </summary>
        protected virtual void OnAppNameChanged(string oldValue, string newValue)
        {
            UpdateAppName();
        }

        /// <summary>
        /// Formats AppName into the activate and welcome titles. A null AppName is formatted as an
        /// empty string.
        /// </summary>
        private void UpdateAppName()
        {
            SetText("PART_ActivateTitle", string.Format(StringTable.ActivateApp, AppName));
            SetText("PART_WelcomeTitle",  string.Format(StringTable.WelcomeToApp, AppName));
        }

        /// <summary>
        /// Icon has no change callback. It is only stored so the template can display it.
        /// </summary>
        public object Icon
        {
            get
            {
                return (Object) GetValue(IconProperty);
            }
            set
            {
                SetValue(IconProperty, value);
            }
        }

        public string SerialNumber
        {
            get
            {
                return (string) GetValue(SerialNumberProperty);
            }
            set
            {
                SetValue(SerialNumberProperty, value);
            }
        }

        private static void OnSerialNumberPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            LegacySerializationControl serializationControl = (LegacySerializationControl) d;
            serializationControl.OnSerialNumberChanged((string) e.OldValue, (string) e.NewValue);
        }

        /// <summary>
        /// A text box that updates its binding on every edit, as SerialTextBox does, makes this run
        /// on each keystroke. Only a trimmed value of length 29 or 35 whose ninth character is '1'
        /// is acted on. Anything else, including null or empty, leaves all state and SnapMapping
        /// unchanged.
        /// </summary>
        protected virtual void OnSerialNumberChanged(string oldValue, string newValue)
        {
            // Null becomes an empty string, so the length test fails. Leading and trailing spaces
            // do not count toward the length.
            string sn = newValue == null ? "" : newValue.Trim();
            if (sn.Length == 29 || sn.Length == 35)
            {
                // Index 8 is the ninth character. Both accepted lengths guarantee it exists.
                char productType = sn[8];
                if (productType == '1')
                {
                    // The serial is given to SnapMapping first. The outcome below comes from the
                    // status read right after this call, and merr is reassigned from that status.
                    int merr = SnapImport.SnapMapping.AddSerialFull(sn);
                    SnapImport.SNInfo sni = SnapImport.SnapMapping.GetSNI();

                    bool hasError = sni.SNError != 0 || sni.SNState != SnapImport.SNState.Valid;

                    bool registered = !hasError && sni.InstallMode == SnapImport.InstallMode.Registered;
                    bool expired    = !hasError && sni.InstallMode == SnapImport.InstallMode.Shareware;
                    // Maps the status onto merr as a three-way code. An error status always leads
                    // to 1, the same as any install mode other than Registered or Shareware.
                    if (registered)
                    {
                        merr = 0;       // Registered
                    }
                    else if (expired)
                    {
                        merr = 2;       // Expired
                    }
                    else
                    {
                        merr = 1;       // Trial
                    }


                    if (merr == 0)       // Registered
                    {
                        IntPtr parent = SnapImport.SnapMapping.hWnd;
                        // ActivProdFlag is set before ActivProd. When a SerializationHelper check
                        // then ends in Cancel, it sees the flag and does not call ActivProd a
                        // second time.
                        SnapImport.SnapMapping.ActivProdFlag = true;
                        SnapImport.SnapMapping.ActivProd();
                        // ActivateState is 2 only for the registered outcome.
                        ActivateState = 2;

                        Button activateButton = GetTemplateChild("PART_ActivateButton") as Button;
                        if (activateButton != null)
                        {
                            // Making Activate the default button and focusing it lets Enter
                            // finish. The null checks cover templates without this part.
                            activateButton.IsDefault = true;
                            activateButton.Focus();
                        }

                        Button backButton = GetTemplateChild("PART_BackButton") as Button;
                        if (backButton != null)
                        {
                            // Back is disabled only after a registered outcome. The shareware
                            // branch leaves it enabled.
                            backButton.IsEnabled = false;
                        }
                    }
                    else if (merr == 2)       // Expired
                    {
                        IntPtr parent = SnapImport.SnapMapping.hWnd;
                        SnapImport.SnapMapping.ActivProdFlag = true;
                        SnapImport.SnapMapping.ActivProd();
                        // The shareware outcome also calls ActivProd, but it sets ActivateState to
                        // 1, the same value used when no usable status was found.
                        ActivateState = 1;

                        Button activateButton = GetTemplateChild("PART_ActivateButton") as Button;
                        if (activateButton != null)
                        {
                            activateButton.IsDefault = true;
                            activateButton.Focus();
                        }
                    }
                    else
                    {
                        // No ActivProd call and no button change happen here, so ActivProdFlag
                        // keeps whatever value it already had.
                        ActivateState = 1;
                    }
                }
            }                
        }

        public string ContinueUrl
        {
            get
            {
                return (string) GetValue(ContinueUrlProperty);
            }
            set
            {
                SetValue(ContinueUrlProperty, value);
            }
        }

        public string HelpUrl
        {
            get
            {
                return (string) GetValue(HelpUrlProperty);
            }
            set
            {
                SetValue(HelpUrlProperty, value);
            }
        }

        public string BuyUrl
        {
            get
            {
                return (string) GetValue(BuyUrlProperty);
            }
            set
            {
                SetValue(BuyUrlProperty, value);
            }
        }

        public string FeatureLimitedMessage
        {
            get
            {
                return (string) GetValue(FeatureLimitedMessageProperty);
            }
            set
            {
                SetValue(FeatureLimitedMessageProperty, value);
            }
        }


        /// <summary>
        /// The static command objects are shared by every instance. The class handler finds the
        /// control to act on through the sender.
        /// </summary>
        public static RoutedCommand Help
        {
            get;
            private set;
        }

        /// <summary>
        /// A command raised on a sender of another type fails the cast and is ignored.
        /// </summary>
        private static void OnHelpCommand(object sender, ExecutedRoutedEventArgs e)
        {
            LegacySerializationControl serializationControl = sender as LegacySerializationControl;
            if (serializationControl != null)
            {
                serializationControl.OnHelp();
            }
        }

        /// <summary>
        /// Starts a process with HelpUrl as its file name. Nothing happens when the URL is null or
        /// empty. Exceptions from Process.Start are not caught here.
        /// </summary>
        protected virtual void OnHelp()
        {
            if (!string.IsNullOrEmpty(this.HelpUrl))
            {
                Process.Start(new ProcessStartInfo(this.HelpUrl));
            }
        }


        public static RoutedCommand Buy
        {
            get;
            private set;
        }

        private static void OnBuyCommand(object sender, ExecutedRoutedEventArgs e)
        {
            LegacySerializationControl serializationControl = sender as LegacySerializationControl;
            if (serializationControl != null)
            {
                serializationControl.OnBuy();
            }
        }

        /// <summary>
        /// Works like OnHelp, but uses BuyUrl.
        /// </summary>
        protected virtual void OnBuy()
        {
            if (!string.IsNullOrEmpty(this.BuyUrl))
            {
                Process.Start(new ProcessStartInfo(this.BuyUrl));
            }
        }

        public static RoutedCommand Continue
        {
            get;
            private set;
        }

        private static void OnContinueCommand(object sender, ExecutedRoutedEventArgs e)
        {
            LegacySerializationControl serializationControl = sender as LegacySerializationControl;
            if (serializationControl != null)
            {
                serializationControl.OnContinue();
            }
        }

        /// <summary>
        /// Opens ContinueUrl when it is set. It then always sets State to 1 and focuses
        /// PART_TextBox, so the serial can be typed at once.
        /// </summary>
        protected virtual void OnContinue()
        {
            if (!string.IsNullOrEmpty(this.ContinueUrl))
            {
                Process.Start(new ProcessStartInfo(this.ContinueUrl));
            }
            // State changes even without a URL, so Continue also works as a plain page switch.
            State = 1;

            TextBox textBox = GetTemplateChild("PART_TextBox") as TextBox;
            if (textBox != null)
            {
                textBox.Focus();
            }
        }

        public static RoutedCommand Back
        {
            get;
            private set;
        }

        private static void OnBackCommand(object sender, ExecutedRoutedEventArgs e)
        {
            LegacySerializationControl serializationControl = sender as LegacySerializationControl;
            if (serializationControl != null)
            {
                serializationControl.OnBack();
            }
        }

        /// <summary>
        /// CheckSNI runs first, so a serial added in the meantime is reflected. State is set to 0
        /// afterwards, so even a registered status, for which CheckSNI sets 2, ends at 0.
        /// </summary>
        protected virtual void OnBack()
        {
            CheckSNI();
            State = 0;
        }

        public static RoutedCommand Try
        {
            get;
            private set;
        }

        private static void OnTryCommand(object sender, ExecutedRoutedEventArgs e)
        {
            LegacySerializationControl serializationControl = sender as LegacySerializationControl;
            if (serializationControl != null)
            {
                serializationControl.OnTry();
            }
        }

        /// <summary>
        /// Forwards to the host's TryCommand with a null parameter, but only when it is bound and
        /// CanExecute returns true. Otherwise the click does nothing.
        /// </summary>
        protected virtual void OnTry()
        {
            if (TryCommand != null && TryCommand.CanExecute(null))
            {
                TryCommand.Execute(null);
            }
        }


        public static RoutedCommand Quit
        {
            get;
            private set;
        }

        private static void OnQuitCommand(object sender, ExecutedRoutedEventArgs e)
        {
            LegacySerializationControl serializationControl = sender as LegacySerializationControl;
            if (serializationControl != null)
            {
                serializationControl.OnQuit();
            }
        }

        /// <summary>
        /// Same pattern as OnTry, using QuitCommand.
        /// </summary>
        protected virtual void OnQuit()
        {
            if (QuitCommand != null && QuitCommand.CanExecute(null))
            {
                QuitCommand.Execute(null);
            }
        }


        public static RoutedCommand Activate
        {
            get;
            private set;
        }

        private static void OnActivateCommand(object sender, ExecutedRoutedEventArgs e)
        {
            LegacySerializationControl serializationControl = sender as LegacySerializationControl;
            if (serializationControl != null)
            {
                serializationControl.OnActivate();
            }
        }

        /// <summary>
        /// Same pattern as OnTry, using ActivateCommand.
        /// </summary>
        protected virtual void OnActivate()
        {
            if (ActivateCommand != null && ActivateCommand.CanExecute(null))
            {
                ActivateCommand.Execute(null);
            }
        }


        public int State
        {
            get
            {
                return ((int) (GetValue(StateProperty)));
            }
            set
            {
                SetValue(StateProperty, value);
            }
        }

        private static void OnStatePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            LegacySerializationControl serializationControl = d as LegacySerializationControl;
            serializationControl.OnStateChanged((int) e.OldValue, (int) e.NewValue);
        }

        /// <summary>
        /// Empty virtual hook. Override it to react to State values set by CheckSNI (2), OnContinue
        /// (1) and OnBack (0).
        /// </summary>
        protected virtual void OnStateChanged(int oldValue, int newValue)
        {
        }

        
        public int ActivateState
        {
            get
            {
                return ((int) (GetValue(ActivateStateProperty)));
            }
            set
            {
                SetValue(ActivateStateProperty, value);
            }
        }

        private static void OnActivateStatePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            LegacySerializationControl serializationControl = d as LegacySerializationControl;
            serializationControl.OnActivateStateChanged((int) e.OldValue, (int) e.NewValue);
        }

        /// <summary>
        /// Empty virtual hook for ActivateState, which OnSerialNumberChanged sets to 1 or 2.
        /// </summary>
        protected virtual void OnActivateStateChanged(int oldValue, int newValue)
        {
        }


        public int DaysLeft
        {
            get
            {
                return ((int) (GetValue(DaysLeftProperty)));
            }
            set
            {
                SetValue(DaysLeftProperty, value);
            }
        }

        private static void OnDaysLeftPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            LegacySerializationControl serializationControl = d as LegacySerializationControl;
            serializationControl.OnDaysLeftChanged((int) e.OldValue, (int) e.NewValue);
        }

        /// <summary>
        /// Runs only on a real change of value, which is why CheckSNI also calls UpdateDaysLeft
        /// directly.
        /// </summary>
        protected virtual void OnDaysLeftChanged(int oldValue, int newValue)
        {
            UpdateDaysLeft();
        }

        /// <summary>
        /// Chooses the same text for PART_TryRadio and PART_Trial from DaysLeft. 0 shows the
        /// expired text and 1 the single-day text. 5 is formatted into ExpireText as 5. -1 shows
        /// the feature-limited message.
        /// </summary>
        private void UpdateDaysLeft()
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
            else if (DaysLeft == -1)
            {
                // A non-empty FeatureLimitedMessage from the host replaces the StringTable
                // default. Null or empty falls back to the default.
                SetText("PART_TryRadio", string.IsNullOrEmpty(FeatureLimitedMessage) ? StringTable.FeatureLimited : FeatureLimitedMessage);
                SetText("PART_Trial", string.IsNullOrEmpty(FeatureLimitedMessage) ? StringTable.FeatureLimited : FeatureLimitedMessage);
            }
            else
            {
                // Any value below -1 ends here. Because this runs from the DaysLeft change
                // callback, the exception reaches whoever assigned DaysLeft.
                throw new Exception("Invalid DaysLeft");
            }
        }


        /// <summary>
        /// OnTry reads this at click time, so the host may set or replace it after the template is
        /// applied.
        /// </summary>
        public ICommand TryCommand
        {
            get
            {
                return (ICommand) GetValue(TryCommandProperty);
            }
            set
            {
                SetValue(TryCommandProperty, value);
            }
        }

        public ICommand QuitCommand
        {
            get
            {
                return (ICommand) GetValue(QuitCommandProperty);
            }
            set
            {
                SetValue(QuitCommandProperty, value);
            }
        }

        public ICommand ActivateCommand
        {
            get
            {
                return (ICommand) GetValue(ActivateCommandProperty);
            }
            set
            {
                SetValue(ActivateCommandProperty, value);
            }
        }

        public bool HasRadioButtons
        {
            get
            {
                return (bool) GetValue(HasRadioButtonsProperty);
            }
            set
            {
                SetValue(HasRadioButtonsProperty, value);
            }
        }

        /// <summary>
        /// Stored only; its effect on screen comes from the template.
        /// </summary>
        public bool ShowQuitButton
        {
            get
            {
                return (bool) GetValue(ShowQuitButtonProperty);
            }
            set
            {
                SetValue(ShowQuitButtonProperty, value);
            }
        }
    }
}
