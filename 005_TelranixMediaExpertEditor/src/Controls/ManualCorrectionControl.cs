/*
 * Declares a WPF control that only holds values: seventeen dependency properties, thirteen of them
 * doubles defaulting to 0 and four bools defaulting to true, with no logic of its own. The static
 * constructor registers them all as binding two-way by default and points the default style key at
 * this type, so the style found for it supplies whatever shows and edits the values. Each CLR
 * property is a plain GetValue or SetValue wrapper over its identifier field.
 */
using System.Windows;
using System.Windows.Controls;

namespace Telranix.MediaExpert.Editor.Controls
{
    /// <summary>
    /// Has no event handlers or overrides; every value change is stored by the dependency property
    /// system and is seen only through bindings or the GetValue calls below.
    /// </summary>
    public sealed class ManualCorrectionControl : Control
    {
        /// <summary>
        /// Identifier fields are assigned in the static constructor rather than inline; that
        /// constructor runs before the type is first used, so they are set before anything can read
        /// them.
        /// </summary>
        public static readonly DependencyProperty BrightnessProperty;
        public static readonly DependencyProperty ContrastProperty;
        public static readonly DependencyProperty HighlightBlueProperty;
        public static readonly DependencyProperty HighlightGreenProperty;
        public static readonly DependencyProperty HighlightRedProperty;
        public static readonly DependencyProperty HueProperty;
        public static readonly DependencyProperty IsBrightnessContrastVisibleProperty;
        public static readonly DependencyProperty IsColorBalanceVisibleProperty;
        public static readonly DependencyProperty IsHueSaturationVisibleProperty;
        public static readonly DependencyProperty MidBlueProperty;
        public static readonly DependencyProperty MidGreenProperty;
        public static readonly DependencyProperty MidRedProperty;
        public static readonly DependencyProperty PreserveLightnessProperty;
        public static readonly DependencyProperty SaturationProperty;
        public static readonly DependencyProperty ShadowBlueProperty;
        public static readonly DependencyProperty ShadowGreenProperty;
        public static readonly DependencyProperty ShadowRedProperty;

        /// <summary>
        /// Runs once before the type is first used. Registering the same name twice for this owner
        /// type makes Register throw, so each name string appears only once.
        /// </summary>
        static ManualCorrectionControl()
        {
            // XAML and bindings find the property by this name string, so it must stay equal to
            // the wrapper's name. The default is written 0D because a default whose type differs
            // from the property type, such as int 0, makes Register throw and the type fail to
            // initialise.
            BrightnessProperty =
                DependencyProperty.Register(
                    "Brightness",
                    typeof(double),
                    typeof(ManualCorrectionControl),
                    new FrameworkPropertyMetadata(0D, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

            // BindsTwoWayByDefault makes a binding that omits Mode push edits back to its source;
            // no coerce or validate callback is given, so any double, negative or not, is stored
            // as given.
            ContrastProperty =
                DependencyProperty.Register(
                    "Contrast",
                    typeof(double),
                    typeof(ManualCorrectionControl),
                    new FrameworkPropertyMetadata(0D, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

            // The Highlight, Mid and Shadow groups each register Red, Green and Blue doubles, nine
            // in all, with identical metadata, so a fresh control reports 0 for all nine.
            HighlightBlueProperty =
                DependencyProperty.Register(
                    "HighlightBlue",
                    typeof(double),
                    typeof(ManualCorrectionControl),
                    new FrameworkPropertyMetadata(0D, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

            HighlightGreenProperty =
                DependencyProperty.Register(
                    "HighlightGreen",
                    typeof(double),
                    typeof(ManualCorrectionControl),
                    new FrameworkPropertyMetadata(0D, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

            HighlightRedProperty =
                DependencyProperty.Register(
                    "HighlightRed",
                    typeof(double),
                    typeof(ManualCorrectionControl),
                    new FrameworkPropertyMetadata(0D, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

            // The metadata sets no range limit here, so values outside any expected range are
            // stored unchanged.
            HueProperty =
                DependencyProperty.Register(
                    "Hue",
                    typeof(double),
                    typeof(ManualCorrectionControl),
                    new FrameworkPropertyMetadata(0D, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

            // The three visibility flags default to true, so a control that never sets them
            // reports each one as true; being two-way by default, a binding can also write them
            // back.
            IsBrightnessContrastVisibleProperty =
                DependencyProperty.Register(
                    "IsBrightnessContrastVisible",
                    typeof(bool),
                    typeof(ManualCorrectionControl),
                    new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

            IsColorBalanceVisibleProperty =
                DependencyProperty.Register(
                    "IsColorBalanceVisible",
                    typeof(bool),
                    typeof(ManualCorrectionControl),
                    new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

            IsHueSaturationVisibleProperty =
                DependencyProperty.Register(
                    "IsHueSaturationVisible",
                    typeof(bool),
                    typeof(ManualCorrectionControl),
                    new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

            MidBlueProperty =
                DependencyProperty.Register(
                    "MidBlue",
                    typeof(double),
                    typeof(ManualCorrectionControl),
                    new FrameworkPropertyMetadata(0D, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

            MidGreenProperty =
                DependencyProperty.Register(
                    "MidGreen",
                    typeof(double),
                    typeof(ManualCorrectionControl),
                    new FrameworkPropertyMetadata(0D, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

            MidRedProperty =
                DependencyProperty.Register(
                    "MidRed",
                    typeof(double),
                    typeof(ManualCorrectionControl),
                    new FrameworkPropertyMetadata(0D, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

            // The fourth bool, the only one outside the visibility flags, and it too defaults to
            // true rather than false.
            PreserveLightnessProperty =
                DependencyProperty.Register(
                    "PreserveLightness",
                    typeof(bool),
                    typeof(ManualCorrectionControl),
                    new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

            // Defaults to 0 like the other doubles; the metadata has no changed callback, so
            // setting it runs no code in this class and only bindings or listeners on the property
            // observe it.
            SaturationProperty =
                DependencyProperty.Register(
                    "Saturation",
                    typeof(double),
                    typeof(ManualCorrectionControl),
                    new FrameworkPropertyMetadata(0D, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

            ShadowBlueProperty =
                DependencyProperty.Register(
                    "ShadowBlue",
                    typeof(double),
                    typeof(ManualCorrectionControl),
                    new FrameworkPropertyMetadata(0D, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

            ShadowGreenProperty =
                DependencyProperty.Register(
                    "ShadowGreen",
                    typeof(double),
                    typeof(ManualCorrectionControl),
                    new FrameworkPropertyMetadata(0D, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

            ShadowRedProperty =
                DependencyProperty.Register(
                    "ShadowRed",
                    typeof(double),
                    typeof(ManualCorrectionControl),
                    new FrameworkPropertyMetadata(0D, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

            // Without this override the control would keep its base class's default style key, and
            // a style keyed by this type would not be found.
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(ManualCorrectionControl),
                new FrameworkPropertyMetadata(typeof(ManualCorrectionControl)));
        }

        /// <summary>
        /// XAML and bindings call SetValue on BrightnessProperty directly and bypass this wrapper,
        /// so code added to it would not run for them; a callback in the property metadata would.
        /// </summary>
        public double Brightness
        {
            get
            {
                // The cast cannot fail for values stored on this property, since the dependency
                // property system rejects values that are not double.
                return (double)GetValue(BrightnessProperty);
            }
            set
            {
                SetValue(BrightnessProperty, value);
            }
        }

        public double Contrast
        {
            get
            {
                return (double)GetValue(ContrastProperty);
            }
            set
            {
                SetValue(ContrastProperty, value);
            }
        }

        public double HighlightBlue
        {
            get
            {
                return (double)GetValue(HighlightBlueProperty);
            }
            set
            {
                SetValue(HighlightBlueProperty, value);
            }
        }

        public double HighlightGreen
        {
            get
            {
                return (double)GetValue(HighlightGreenProperty);
            }
            set
            {
                SetValue(HighlightGreenProperty, value);
            }
        }

        public double HighlightRed
        {
            get
            {
                return (double)GetValue(HighlightRedProperty);
            }
            set
            {
                SetValue(HighlightRedProperty, value);
            }
        }

        public double Hue
        {
            get
            {
                return (double)GetValue(HueProperty);
            }
            set
            {
                SetValue(HueProperty, value);
            }
        }

        /// <summary>
        /// The bool wrappers unbox the same way; a flag that was never set returns the registered
        /// default, true.
        /// </summary>
        public bool IsBrightnessContrastVisible
        {
            get
            {
                return (bool)GetValue(IsBrightnessContrastVisibleProperty);
            }
            set
            {
                SetValue(IsBrightnessContrastVisibleProperty, value);
            }
        }

        public bool IsColorBalanceVisible
        {
            get
            {
                return (bool)GetValue(IsColorBalanceVisibleProperty);
            }
            set
            {
                SetValue(IsColorBalanceVisibleProperty, value);
            }
        }

        public bool IsHueSaturationVisible
        {
            get
            {
                return (bool)GetValue(IsHueSaturationVisibleProperty);
            }
            set
            {
                SetValue(IsHueSaturationVisibleProperty, value);
            }
        }

        /// <summary>
        /// A property that was never set reads back the registered default of 0 instead of a local
        /// value.
        /// </summary>
        public double MidBlue
        {
            get
            {
                return (double)GetValue(MidBlueProperty);
            }
            set
            {
                SetValue(MidBlueProperty, value);
            }
        }

        public double MidGreen
        {
            get
            {
                return (double)GetValue(MidGreenProperty);
            }
            set
            {
                SetValue(MidGreenProperty, value);
            }
        }

        public double MidRed
        {
            get
            {
                return (double)GetValue(MidRedProperty);
            }
            set
            {
                SetValue(MidRedProperty, value);
            }
        }

        public bool PreserveLightness
        {
            get
            {
                return (bool)GetValue(PreserveLightnessProperty);
            }
            set
            {
                SetValue(PreserveLightnessProperty, value);
            }
        }

        public double Saturation
        {
            get
            {
                return (double)GetValue(SaturationProperty);
            }
            set
            {
                SetValue(SaturationProperty, value);
            }
        }

        /// <summary>
        /// These setters store a local value, which takes precedence over values from style setters
        /// or triggers.
        /// </summary>
        public double ShadowBlue
        {
            get
            {
                return (double)GetValue(ShadowBlueProperty);
            }
            set
            {
                SetValue(ShadowBlueProperty, value);
            }
        }

        public double ShadowGreen
        {
            get
            {
                return (double)GetValue(ShadowGreenProperty);
            }
            set
            {
                SetValue(ShadowGreenProperty, value);
            }
        }

        public double ShadowRed
        {
            get
            {
                return (double)GetValue(ShadowRedProperty);
            }
            set
            {
                SetValue(ShadowRedProperty, value);
            }
        }
    }
}
