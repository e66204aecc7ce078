/*
 * Drives a templated WPF activation screen: it reads licence status from SnapImport.SnapMapping,
 * writes StringTable text into named template parts, and exposes State, ActivateState and DaysLeft
 * for the template to react to. OnApplyTemplate fills the parts and then calls CheckSNI, which
 * sorts the status into three branches and sets texts, State, DaysLeft and TotalDays. Routed
 * commands registered in the static constructor call per-instance virtual handlers, which forward
 * to bindable ICommand properties, open URLs or switch State. A serial entered through
 * SerialNumber is passed to SnapMapping, and ActivateState is set from the status read back
 * afterwards. Guid and KeyName are copied into SnapMapping, which every instance shares.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Diagnostics;

namespace Telranix.Tools
{
    public class SerializationControl : Control
    {
        #region PromoUrl Property
        /// <summary>
        /// Optional page for the PART_Browser web browser; null by default, so nothing is loaded
        /// until a non-empty value is set.
        /// </summary>
        public static readonly DependencyProperty PromoUrlProperty = DependencyProperty.Register(
           "PromoUrl", typeof(string), typeof(SerializationControl), 
           new FrameworkPropertyMetadata(null, new PropertyChangedCallback(OnPromoUrlPropertyChanged)));

        public string PromoUrl
        {
            get { return (string)GetValue(PromoUrlProperty); }
            set { SetValue(PromoUrlProperty, value); }
        }

        private static void OnPromoUrlPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SerializationControl obj = (SerializationControl)d;
            obj.OnPromoUrlChanged((string)e.OldValue, (string)e.NewValue);
        }

        /// <summary>
        /// Navigates PART_Browser when the template is already applied; before that
        /// GetTemplateChild finds nothing and the call does nothing, which is why OnApplyTemplate
        /// repeats the same navigation. A string that is not an absolute URI makes the Uri
        /// constructor throw.
        /// </summary>
        protected virtual void OnPromoUrlChanged(string oldValue, string newValue)
        {
            var b = GetTemplateChild("PART_Browser") as WebBrowser;
            if (b != null && !string.IsNullOrEmpty(PromoUrl))
            {
                b.Source = new Uri(PromoUrl);
            }
        }
        #endregion

        /// <summary>
        /// Reads the current status from SnapMapping and updates the screen. The status counts as
        /// installed only when SNError is 0 and SNState is 1; InstallMode 1 and 3 then pick the two
        /// installed branches, and every other combination lands in the error branch. Called from
        /// OnApplyTemplate and again from OnBack, so it must tolerate running more than once.
        /// </summary>
        private void CheckSNI()
        {
            var sni = SnapImport.SnapMapping.GetSNI();
            var snNotInstalled = sni.SNError != 0 || sni.SNState != 1;
            var snInstalledTrial = !snNotInstalled && sni.InstallMode == 1;
            var snInstalled = !snNotInstalled && sni.InstallMode == 3;
            if (snInstalledTrial)
            {
                // The InstallMode 1 branch hides the radio buttons, shows the already-activated
                // text and moves the screen to State 2.
                HasRadioButtons = false;
                SetText("PART_Trial", StringTable.AlreadyActivated);
                State = 2;
            }
            else if (snInstalled)
            {
                // TotalDays is ExpireValue scaled by 7 for ExpireMode 2 and by 1 for ExpireMode 3;
                // for example ExpireValue 4 with ExpireMode 2 gives 28, and with ExpireMode 3
                // gives 4.
                if (sni.ExpireMode == 3 || sni.ExpireMode == 2)
                {
                    DaysLeft = (int)sni.DaysLeft;
                    TotalDays = sni.ExpireValue * (sni.ExpireMode == 2 ? 7 : 1);
                }
                else
                {
                    // Any other ExpireMode is shown through the -1 case of UpdateDaysLeft, which
                    // displays the feature-limited message.
                    DaysLeft = -1;
                }
                // Called directly because assigning DaysLeft the value it already holds raises no
                // property-changed callback, so the texts would otherwise stay as they were.
                UpdateDaysLeft();
            }
            else
            {
                // The error branch hides the radio buttons and puts a message into PART_Trial
                // chosen from SNError; only 0x2 gets the registry-path text, every other code
                // shows the serial-not-found text.
                HasRadioButtons = false;
                if (sni.SNError == 0x103)
                {
                    SetText("PART_Trial", StringTable.SerialNumberNotFoundOrNotValid);
                }
                else
                    if (sni.SNError == 0x17)
                    {
                        SetText("PART_Trial", StringTable.SerialNumberNotFoundOrNotValid);
                    }
                    else if (sni.SNError == 0x57)
                    {
                        SetText("PART_Trial", StringTable.SerialNumberNotFoundOrNotValid);
                    }
                    else if (sni.SNError == 0x0D)
                    {
                        SetText("PART_Trial", StringTable.SerialNumberNotFoundOrNotValid);
                    }
                    else if (sni.SNError == 0x2)
                    {
                        SetText("PART_Trial", StringTable.RegistryKeyPathNotFound);
                    }
                    else
                    {
                        SetText("PART_Trial", StringTable.SerialNumberNotFoundOrNotValid);
                    }
            }
        }

        #region Guid Property
        /// <summary>
        /// Defaults to the empty Guid; the change callback only runs when a different value is set,
        /// so leaving it at the default never writes to SnapMapping.
        /// </summary>
        public static readonly DependencyProperty GuidProperty = DependencyProperty.Register(
          "Guid", typeof(Guid), typeof(SerializationControl),
          new FrameworkPropertyMetadata(default(Guid), new PropertyChangedCallback(OnGuidPropertyChanged)));

        public Guid Guid
        {
            get { return (Guid)GetValue(GuidProperty); }
            set { SetValue(GuidProperty, value); }
        }

        private static void OnGuidPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SerializationControl obj = (SerializationControl)d;
            obj.OnGuidChanged((Guid)e.OldValue, (Guid)e.NewValue);
        }

        /// <summary>
        /// Copies the value into SnapMapping as a string in the standard hyphenated form, so it
        /// should be set before OnApplyTemplate calls CheckSNI for the status read to use it.
        /// </summary>
        protected virtual void OnGuidChanged(Guid oldValue, Guid newValue)
        {
            SnapImport.SnapMapping.Guid = newValue.ToString();
        }
        #endregion

        #region KeyName Property
        public static readonly DependencyProperty KeyNameProperty = DependencyProperty.Register(
           "KeyName", typeof(string), typeof(SerializationControl),
           new FrameworkPropertyMetadata(null, new PropertyChangedCallback(OnKeyNamePropertyChanged)));

        public string KeyName
        {
            get { return (string)GetValue(KeyNameProperty); }
            set { SetValue(KeyNameProperty, value); }
        }

        private static void OnKeyNamePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SerializationControl obj = (SerializationControl)d;
            obj.OnKeyNameChanged((string)e.OldValue, (string)e.NewValue);
        }

        /// <summary>
        /// Stores the name in SnapMapping with no null or empty check; like Guid, it is shared by
        /// all instances.
        /// </summary>
        protected virtual void OnKeyNameChanged(string oldValue, string newValue)
        {
            SnapImport.SnapMapping.KeyName = newValue;
        }
        #endregion

        #region AppName Property
        /// <summary>
        /// Name inserted into the activate and welcome titles through string.Format.
        /// </summary>
        public static readonly DependencyProperty AppNameProperty = DependencyProperty.Register(
           "AppName", typeof(string), typeof(SerializationControl),
           new FrameworkPropertyMetadata(null, new PropertyChangedCallback(OnAppNamePropertyChanged)));

        public string AppName
        {
            get { return (string)GetValue(AppNameProperty); }
            set { SetValue(AppNameProperty, value); }
        }

        private static void OnAppNamePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SerializationControl obj = (SerializationControl)d;
            obj.OnAppNameChanged((string)e.OldValue, (string)e.NewValue);
        }

        protected virtual void OnAppNameChanged(string oldValue, string newValue)
        {
            UpdateAppName();
        }
        /// <summary>
        /// Formats both titles with the current AppName; a null AppName formats as an empty string.
        /// Does nothing for parts that are absent, so OnApplyTemplate calls it again once the parts
        /// exist.
        /// </summary>
        private void UpdateAppName()
        {
            SetText("PART_ActivateTitle", string.Format(StringTable.ActivateApp, AppName));
            SetText("PART_WelcomeTitle", string.Format(StringTable.WelcomeToApp, AppName));
        }
        #endregion

        #region Icon Property
        /// <summary>
        /// Plain object with no change callback; whatever is set is left to the template to
        /// display.
        /// </summary>
        public static readonly DependencyProperty IconProperty = DependencyProperty.Register(
           "Icon", typeof(object), typeof(SerializationControl), new FrameworkPropertyMetadata(null));

        public object Icon
        {
            get { return GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }
        #endregion

        /// <summary>
        /// Template parts exist only after base.OnApplyTemplate, so all texts are written here and
        /// not in the constructor. CheckSNI runs after the fixed captions so its status texts
        /// replace the defaults, and PromoUrl and AppName are reapplied because their change
        /// callbacks may have run before any part existed.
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
            // Formats the continue caption with whatever TotalDays holds at this moment.
            SetText("PART_ContinueButton", string.Format(StringTable.ActivateProduct, TotalDays));
            SetText("PART_ActivateButton", StringTable.Finish);
            SetText("PART_TryButton", StringTable.Try);
            SetText("PART_ActivateRadio", StringTable.Activate);
            CheckSNI();

            var b = GetTemplateChild("PART_Browser") as WebBrowser;
            if(b != null && !string.IsNullOrEmpty(PromoUrl))
            {
                b.Source = new Uri(PromoUrl);
            }
            UpdateAppName();
        }

        /// <summary>
        /// Writes text into a named template part: a TextBlock gets Text, any ButtonBase (button,
        /// radio button, toggle) gets Content, and a missing part or any other element type is
        /// silently ignored.
        /// </summary>
        void SetText(string name, string text)
        {
            var c = GetTemplateChild(name);
            var tb = c as TextBlock;
            if(tb != null)
            {
                tb.Text = text;
            }
            else
            {
                var bb = c as ButtonBase;
                if(bb != null)
                {
                    bb.Content = text;
                }
            }
        }

        /// <summary>
        /// Creates each static RoutedCommand and assigns it to its property inline, registering it
        /// with CommandHelpers together with the static handler that forwards to the instance; the
        /// command properties stay null until this runs.
        /// </summary>
        static void InitializeCommands()
        {
            CommandHelpers.RegisterCommandHandler(typeof(SerializationControl), Quit = new RoutedCommand("Quit", typeof(SerializationControl)), OnQuitCommand);
            CommandHelpers.RegisterCommandHandler(typeof(SerializationControl), Help = new RoutedCommand("Help", typeof(SerializationControl)), OnHelpCommand);
            CommandHelpers.RegisterCommandHandler(typeof(SerializationControl), Back = new RoutedCommand("Back", typeof(SerializationControl)), OnBackCommand);
            CommandHelpers.RegisterCommandHandler(typeof(SerializationControl), Activate = new RoutedCommand("Activate", typeof(SerializationControl)), OnActivateCommand);
            CommandHelpers.RegisterCommandHandler(typeof(SerializationControl), Buy = new RoutedCommand("Buy", typeof(SerializationControl)), OnBuyCommand);
            CommandHelpers.RegisterCommandHandler(typeof(SerializationControl), Continue = new RoutedCommand("Continue", typeof(SerializationControl)), OnContinueCommand);
            CommandHelpers.RegisterCommandHandler(typeof(SerializationControl), Try = new RoutedCommand("Try", typeof(SerializationControl)), OnTryCommand);
        }

        /// <summary>
        /// Overrides the default style key so the control picks up the style keyed by its own type,
        /// then registers the commands once per type.
        /// </summary>
        static SerializationControl()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(SerializationControl), new FrameworkPropertyMetadata(typeof(SerializationControl)));

            InitializeCommands();
        }

        #region Command Handlers
        #region Quit Command
        public static RoutedCommand Quit { get; private set; }
        /// <summary>
        /// Casts the command source to this control and forwards to the overridable instance
        /// method; the other command handlers below follow the same pattern.
        /// </summary>
        private static void OnQuitCommand(object sender, ExecutedRoutedEventArgs e)
        {
            var sc = (SerializationControl)sender;
            if (sc != null)
            {
                sc.OnQuit();
            }
        }
        /// <summary>
        /// Delegates to the bindable QuitCommand, passing null as parameter; when no command is
        /// bound or CanExecute returns false nothing happens.
        /// </summary>
        protected virtual void OnQuit()
        {
            if(QuitCommand != null && QuitCommand.CanExecute(null))
            {
                QuitCommand.Execute(null);
            }
        }
        #endregion

        #region Help Command
        public static RoutedCommand Help { get; private set; }
        private static void OnHelpCommand(object sender, ExecutedRoutedEventArgs e)
        {
            var sc = (SerializationControl)sender;
            if (sc != null)
            {
                sc.OnHelp();
            }
        }
        /// <summary>
        /// Passes HelpUrl to Process.Start through a ProcessStartInfo; null or empty HelpUrl does
        /// nothing.
        /// </summary>
        protected virtual void OnHelp()
        {
            if(!string.IsNullOrEmpty(HelpUrl))
            {
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(HelpUrl));
            }
        }

        #endregion

        #region Buy Command
        public static RoutedCommand Buy { get; private set; }
        private static void OnBuyCommand(object sender, ExecutedRoutedEventArgs e)
        {
            var sc = (SerializationControl)sender;
            if (sc != null)
            {
                sc.OnBuy();
            }
        }
        /// <summary>
        /// Same as OnHelp but with BuyUrl.
        /// </summary>
        protected virtual void OnBuy()
        {
            if (!string.IsNullOrEmpty(BuyUrl))
            {
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(BuyUrl));
            }
        }

        #endregion

        #region HelpUrl Property
        /// <summary>
        /// Address given to Process.Start by the Help command; null by default.
        /// </summary>
        public static readonly DependencyProperty HelpUrlProperty = DependencyProperty.Register(
          "HelpUrl", typeof(string), typeof(SerializationControl),
           new FrameworkPropertyMetadata(null));


        public string HelpUrl
        {
            get { return (string)GetValue(HelpUrlProperty); }
            set { SetValue(HelpUrlProperty, value); }
        }
        #endregion

        #region BuyUrl Property

        /// <summary>
        /// Address given to Process.Start by the Buy command; null by default.
        /// </summary>
        public static readonly DependencyProperty BuyUrlProperty = DependencyProperty.Register(
           "BuyUrl", typeof(string), typeof(SerializationControl), new FrameworkPropertyMetadata(null));

        public string BuyUrl
        {
            get { return (string)GetValue(BuyUrlProperty); }
            set { SetValue(BuyUrlProperty, value); }
        }

        #endregion

        #region Continue Command
        public static RoutedCommand Continue { get; private set; }
        private static void OnContinueCommand(object sender, ExecutedRoutedEventArgs e)
        {
            var sc = (SerializationControl)sender;
            if (sc != null)
            {
                sc.OnContinue();
            }
        }
        /// <summary>
        /// Navigates PART_Browser to ContinueUrl when one is set, then always switches to State 1
        /// and focuses PART_TextBox so the serial can be typed straight away. An invalid
        /// ContinueUrl makes the Uri constructor throw before State changes.
        /// </summary>
        protected virtual void OnContinue()
        {
            if (!string.IsNullOrEmpty(ContinueUrl))
            {
                var b = GetTemplateChild("PART_Browser") as WebBrowser;
                if (b != null)
                {
                    b.Source = new Uri(ContinueUrl);
                }
            }
            State = 1;
            var tb = GetTemplateChild("PART_TextBox") as TextBox;
            if(tb != null)
            {
                tb.Focus();
            }
        }
        #endregion

        #region Back Command
        public static RoutedCommand Back { get; private set; }
        private static void OnBackCommand(object sender, ExecutedRoutedEventArgs e)
        {
            var sc = (SerializationControl)sender;
            if (sc != null)
            {
                sc.OnBack();
            }
        }
        /// <summary>
        /// Re-reads the status before returning to State 0 so the texts match any change made while
        /// on the serial page.
        /// </summary>
        protected virtual void OnBack()
        {
            CheckSNI();
            State = 0;
        }
        #endregion

        #region Try Command
        public static RoutedCommand Try { get; private set; }
        private static void OnTryCommand(object sender, ExecutedRoutedEventArgs e)
        {
            var sc = (SerializationControl)sender;
            if (sc != null)
            {
                sc.OnTry();
            }
        }
        /// <summary>
        /// Delegates to the bindable TryCommand with a null parameter; unbound or non-executable
        /// means no action.
        /// </summary>
        protected virtual void OnTry()
        {
            if(TryCommand != null && TryCommand.CanExecute(null))
            {
                TryCommand.Execute(null);
            }
        }
        #endregion

        #region Activate Command
        public static RoutedCommand Activate { get; private set; }
        private static void OnActivateCommand(object sender, ExecutedRoutedEventArgs e)
        {
            var sc = (SerializationControl)sender;
            if (sc != null)
            {
                sc.OnActivate();
            }
        }
        /// <summary>
        /// Delegates to the bindable ActivateCommand with a null parameter; unbound or
        /// non-executable means no action.
        /// </summary>
        protected virtual void OnActivate()
        {
            if(ActivateCommand != null && ActivateCommand.CanExecute(null))
            {
                ActivateCommand.Execute(null);
            }
        }
        #endregion
        #endregion
        #region SerialNumber Property
        /// <summary>
        /// Each change runs the serial check in OnSerialNumberChanged, so binding this to a text
        /// box checks the input on every change the binding passes through.
        /// </summary>
        public static readonly DependencyProperty SerialNumberProperty = DependencyProperty.Register(
           "SerialNumber", typeof(string), typeof(SerializationControl),
           new FrameworkPropertyMetadata(null, new PropertyChangedCallback(OnSerialNumberPropertyChanged)));

        public string SerialNumber
        {
            get { return (string)GetValue(SerialNumberProperty); }
            set { SetValue(SerialNumberProperty, value); }
        }

        private static void OnSerialNumberPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SerializationControl obj = (SerializationControl)d;
            obj.OnSerialNumberChanged((string)e.OldValue, (string)e.NewValue);
        }

        /// <summary>
        /// Trims the input and acts only when it is 29 or 35 characters long; any other length,
        /// including null or empty, leaves ActivateState unchanged. With index 8 equal to '1', the
        /// serial goes to AddSerialFull and the status is read back: InstallMode 1 sets
        /// ActivateState 2, InstallMode 3 sets 1, both call ActivProd; anything else sets 1 without
        /// it. For example a 29-character serial whose ninth character is '7' only sets
        /// ActivateState 1.
        /// </summary>
        protected virtual void OnSerialNumberChanged(string oldValue, string newValue)
        {
            string serial = newValue == null ? "" : newValue.Trim();
            if (serial.Length == 29 || serial.Length == 35)
            {
                if(serial[8] == '1')
                {
                    int val = SnapImport.SnapMapping.AddSerialFull(serial);
                    var sni = SnapImport.SnapMapping.GetSNI();
                    var snNotInstalled = sni.SNError != 0 || sni.SNState != 1;
                    var snInstalledTrial = !snNotInstalled && sni.InstallMode == 1;
                    var snInstalled = !snNotInstalled && sni.InstallMode == 3;

                    // The outcome is chosen from the status read after AddSerialFull, using the
                    // same installed test as CheckSNI.
                    if (snInstalledTrial)
                    {
                        val = 0;
                    }
                    else if (snInstalled)
                    {
                        val = 2;
                    }
                    else
                    {
                        val = 1;
                    }
                    // The InstallMode 1 result makes PART_ActivateButton the default, focused
                    // button and disables PART_BackButton, so the user can only finish from here.
                    if (val == 0)
                    {
                        IntPtr hWnd = SnapImport.SnapMapping.hWnd;
                        SnapImport.SnapMapping.ActivProdFlag = true;
                        SnapImport.SnapMapping.ActivProd();
                        ActivateState = 2;
                        var b = GetTemplateChild("PART_ActivateButton") as Button;
                        if(b != null)
                        {
                            b.IsDefault = true;
                            b.Focus();
                        }
                        b = GetTemplateChild("PART_BackButton") as Button;
                        if(b != null)
                        {
                            b.IsEnabled = false;
                        }
                    }
                    else if (val == 2)
                    {
                        IntPtr hWnd = SnapImport.SnapMapping.hWnd;
                        SnapImport.SnapMapping.ActivProdFlag = true;
                        SnapImport.SnapMapping.ActivProd();
                        ActivateState = 1;
                        var b = GetTemplateChild("PART_ActivateButton") as Button;
                        if(b != null)
                        {
                            b.IsDefault = true;
                            b.Focus();
                        }
                    }
                    else
                    {
                        ActivateState = 1;
                    }
                }
            }
            // A serial of a valid length whose ninth character is not '1' is never passed to
            // SnapMapping and only sets ActivateState 1.
            if (serial.Length == 29 || serial.Length == 35)
            {
                if(serial[8] != '1')
                {
                    ActivateState = 1;
                }
            }
        }
        #endregion
        #region ContinueUrl Property
        /// <summary>
        /// Page loaded into PART_Browser by the Continue command; null leaves the browser as it is.
        /// </summary>
        public static readonly DependencyProperty ContinueUrlProperty = DependencyProperty.Register(
           "ContinueUrl", typeof(string), typeof(SerializationControl), new FrameworkPropertyMetadata(null));

        public string ContinueUrl
        {
            get { return (string)GetValue(ContinueUrlProperty); }
            set { SetValue(ContinueUrlProperty, value); }
        }
        #endregion
        #region CanTry Property
        /// <summary>
        /// Boolean that defaults to true; nothing here reads it, so its effect depends on bindings
        /// in the template.
        /// </summary>
        public static readonly DependencyProperty CanTryProperty = DependencyProperty.Register(
           "CanTry", typeof(bool), typeof(SerializationControl), new FrameworkPropertyMetadata(true));

        public bool CanTry
        {
            get { return (bool)GetValue(CanTryProperty); }
            set { SetValue(CanTryProperty, value); }
        }

        #endregion
        #region FeatureLimitedMessage Property
        /// <summary>
        /// Overrides StringTable.FeatureLimited in the DaysLeft -1 case when it is non-empty.
        /// </summary>
        public static readonly DependencyProperty FeatureLimitedMessageProperty = DependencyProperty.Register(
          "FeatureLimitedMessage", typeof(string), typeof(SerializationControl),
           new FrameworkPropertyMetadata(null));

        public string FeatureLimitedMessage
        {
            get { return (string)GetValue(FeatureLimitedMessageProperty); }
            set { SetValue(FeatureLimitedMessageProperty, value); }
        }
        #endregion
        #region State Property
        /// <summary>
        /// Screen page: CheckSNI sets 2, Continue sets 1 and Back sets 0; the default is 0.
        /// </summary>
        public static readonly DependencyProperty StateProperty = DependencyProperty.Register(
           "State", typeof(int), typeof(SerializationControl),
           new FrameworkPropertyMetadata(0, OnStatePropertyChanged));

        public int State
        {
            get { return (int)GetValue(StateProperty); }
            set { SetValue(StateProperty, value); }
        }

        private static void OnStatePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SerializationControl obj = (SerializationControl)d;
            obj.OnStateChanged((int)e.OldValue, (int)e.NewValue);
        }

        /// <summary>
        /// Empty hook for derived classes; the base class itself does nothing when the page
        /// changes.
        /// </summary>
        protected virtual void OnStateChanged(int oldValue, int newValue)
        {
        }
        #endregion

        #region ActivateState Property
        /// <summary>
        /// Result of serial entry: 0 by default, 1 or 2 after a serial of a valid length is checked
        /// in OnSerialNumberChanged.
        /// </summary>
        public static readonly DependencyProperty ActivateStateProperty = DependencyProperty.Register(
          "ActivateState", typeof(int), typeof(SerializationControl),
          new FrameworkPropertyMetadata(0, OnActivateStatePropertyChanged));

        public int ActivateState
        {
            get { return (int)GetValue(ActivateStateProperty); }
            set { SetValue(ActivateStateProperty, value); }
        }

        private static void OnActivateStatePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SerializationControl obj = (SerializationControl)d;
            obj.OnActivateStateChanged((int)e.OldValue, (int)e.NewValue);
        }

        /// <summary>
        /// Empty hook for derived classes, called after each ActivateState change.
        /// </summary>
        protected virtual void OnActivateStateChanged(int oldValue, int newValue)
        {
        }
        #endregion

        #region DaysLeft Property
        /// <summary>
        /// Remaining days as shown by UpdateDaysLeft; -1 selects the feature-limited message, and
        /// the default 0 shows the expired text.
        /// </summary>
        public static readonly DependencyProperty DaysLeftProperty = DependencyProperty.Register(
          "DaysLeft", typeof(int), typeof(SerializationControl),
          new FrameworkPropertyMetadata(0, OnDaysLeftPropertyChanged));

        public int DaysLeft
        {
            get { return (int)GetValue(DaysLeftProperty); }
            set { SetValue(DaysLeftProperty, value); }
        }

        private static void OnDaysLeftPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SerializationControl obj = (SerializationControl)d;
            obj.OnDaysLeftChanged((int)e.OldValue, (int)e.NewValue);
        }

        protected virtual void OnDaysLeftChanged(int oldValue, int newValue)
        {
            UpdateDaysLeft();
        }
        /// <summary>
        /// Plain CLR property with no change notification; CheckSNI sets it only in the ExpireMode
        /// 2 and 3 cases.
        /// </summary>
        public int TotalDays { get; set; }

        /// <summary>
        /// Picks one text for both PART_TryRadio and PART_Trial: 0 gives the expired text, 1 the
        /// one-day text, values above 1 are formatted into ExpireText (for example 5 gives
        /// ExpireText with 5), -1 gives the feature-limited message. Any value below -1 throws, and
        /// the exception surfaces from whichever setter or caller changed DaysLeft.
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
                SetText("PART_TryRadio", string.IsNullOrEmpty(FeatureLimitedMessage) ? StringTable.FeatureLimited : FeatureLimitedMessage);
                SetText("PART_Trial", string.IsNullOrEmpty(FeatureLimitedMessage) ? StringTable.FeatureLimited : FeatureLimitedMessage);
            }
            else
            {
                throw new Exception("Invalid DaysLeft");
            }
        }

        #endregion

        #region TryCommand Property
        /// <summary>
        /// Bound command run by the Try routed command; null makes Try do nothing.
        /// </summary>
        public static readonly DependencyProperty TryCommandProperty = DependencyProperty.Register(
           "TryCommand", typeof(ICommand), typeof(SerializationControl),
           new FrameworkPropertyMetadata(null));

        public ICommand TryCommand
        {
            get { return (ICommand)GetValue(TryCommandProperty); }
            set { SetValue(TryCommandProperty, value); }
        }
        #endregion
        #region QuitCommand Property
        /// <summary>
        /// Bound command run by the Quit routed command; null makes Quit do nothing.
        /// </summary>
        public static readonly DependencyProperty QuitCommandProperty = DependencyProperty.Register(
           "QuitCommand", typeof(ICommand), typeof(SerializationControl),
           new FrameworkPropertyMetadata(null));

        public ICommand QuitCommand
        {
            get { return (ICommand)GetValue(QuitCommandProperty); }
            set { SetValue(QuitCommandProperty, value); }
        }
        #endregion
        #region ActivateCommand Property
        /// <summary>
        /// Bound command run by the Activate routed command; null makes Activate do nothing.
        /// </summary>
        public static readonly DependencyProperty ActivateCommandProperty = DependencyProperty.Register(
           "ActivateCommand", typeof(ICommand), typeof(SerializationControl),
           new FrameworkPropertyMetadata(null));

        public ICommand ActivateCommand
        {
            get { return (ICommand)GetValue(ActivateCommandProperty); }
            set { SetValue(ActivateCommandProperty, value); }
        }
        #endregion

        #region HasRadioButtons Property
        /// <summary>
        /// Defaults to false and is only ever set to false here, in CheckSNI's InstallMode 1 and
        /// error branches.
        /// </summary>
        public static readonly DependencyProperty HasRadioButtonsProperty = DependencyProperty.Register(
           "HasRadioButtons", typeof(bool), typeof(SerializationControl), new FrameworkPropertyMetadata(false));

        public bool HasRadioButtons
        {
            get { return (bool)GetValue(HasRadioButtonsProperty); }
            set { SetValue(HasRadioButtonsProperty, value); }
        }
        #endregion
    }
}
