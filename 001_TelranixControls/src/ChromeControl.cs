using System;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media;

namespace Telranix.Controls
{
    /// <summary>
    /// Use to host a button and apply a consistent appearance to a ContentControl.
    /// </summary>
    public class ChromeControl : ContentControl
    {
        /// <summary>
        /// Only the base call runs here, so no named template parts are looked up. Any code added
        /// later that uses template parts must run after the base call, once the template's visual
        /// tree exists.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
        }

        ///<summary>
        /// Type: CornerRadius
        /// The corner radius of the border that surrounds the ChromeButton.
        ///</summary>
        public static readonly DependencyProperty CornerRadiusProperty =
            DependencyProperty.Register("CornerRadius",
            typeof(CornerRadius), 
            typeof(ChromeControl),
            new UIPropertyMetadata(new CornerRadius())
        );

        ///<summary>
        /// Type: CornerRadius
        /// The corner radius of the border that surrounds the ChromeButton.
        ///</summary>
        public CornerRadius CornerRadius
        {
            // This wrapper only forwards to the dependency property. XAML and bindings call
            // GetValue and SetValue directly and skip it, so validation or side effects placed
            // here would not run for them. The default is a zero CornerRadius.
            get { return (CornerRadius)GetValue(CornerRadiusProperty); }
            set { SetValue(CornerRadiusProperty, value); }
        }

        ///<summary>
        /// Type: Boolean
        /// Specifies if the corners of the ChromeButton's border should be rounded. This overrides the CornerRadius property.
        ///</summary>
        public static readonly DependencyProperty RoundCornersProperty =
            DependencyProperty.Register("RoundCorners",
            typeof(bool),
            typeof(ChromeControl),
            new UIPropertyMetadata(true)
        );

        ///<summary>
        /// Type: Boolean
        /// Specifies if the corners of the ChromeButton's border should be rounded. This overrides the CornerRadius property.
        ///</summary>
        public bool RoundCorners
        {
            // The registered default is true, so an unset instance reads as rounded even while
            // CornerRadius stays at zero. Nothing in this class links the two values; any
            // precedence between them must come from the template.
            get { return (bool)GetValue(RoundCornersProperty); }
            set { SetValue(RoundCornersProperty, value); }
        }

        ///<summary>
        /// Type: Brush
        /// Defines the outer border brush for use with the ChromeButton's border.
        ///</summary>
        public static readonly DependencyProperty OuterBorderBrushProperty =
            DependencyProperty.Register("OuterBorderBrush",
            typeof(System.Windows.Media.Brush),
            typeof(ChromeControl)
        );

        ///<summary>
        /// Type: Brush
        /// Defines the outer border brush for use with the ChromeButton's border.
        ///</summary>
        public System.Windows.Media.Brush OuterBorderBrush
        {
            // This property is registered without metadata, so it reads null until set. The
            // template must tolerate a null brush.
            get { return (System.Windows.Media.Brush)GetValue(OuterBorderBrushProperty); }
            set { SetValue(OuterBorderBrushProperty, value); }
        }

        ///<summary>
        /// Type: Brush
        /// Defines the inner border brush for use with the ChromeButton.
        ///</summary>
        public static readonly DependencyProperty InnerBorderBrushProperty =
            DependencyProperty.Register("InnerBorderBrush",
             typeof(System.Windows.Media.Brush),
            typeof(ChromeControl)
        );

        ///<summary>
        /// Type: Brush
        /// Defines the inner border brush for use with the ChromeButton.
        ///</summary>
        public System.Windows.Media.Brush InnerBorderBrush
        {
            // This property also defaults to null, like the outer brush.
            get { return (System.Windows.Media.Brush)GetValue(InnerBorderBrushProperty); }
            set { SetValue(InnerBorderBrushProperty, value); }
        }

        ///<summary>
        /// Type: Thickness
        /// The thickness of the outer border.
        ///</summary>
        public static readonly DependencyProperty OuterBorderThicknessProperty =
            DependencyProperty.Register("OuterBorderThickness",
            typeof(Thickness),
            typeof(ChromeControl),
            new PropertyMetadata(new Thickness())
    );

        ///<summary>
        /// Type: Thickness
        /// The thickness of the outer border.
        ///</summary>
        public Thickness OuterBorderThickness
        {
            // The default is a zero Thickness on all four sides, so the outer border takes no
            // space until set.
            get { return (Thickness)GetValue(OuterBorderThicknessProperty); }
            set { SetValue(OuterBorderThicknessProperty, value); }
        }

        ///<summary>
        /// Type: Thickness
        /// The thickness of the inner border.
        ///</summary>
        public static readonly DependencyProperty InnerBorderThicknessProperty =
            DependencyProperty.Register("InnerBorderThickness",
            typeof(Thickness),
            typeof(ChromeControl),
            new PropertyMetadata(new Thickness())
        );

        ///<summary>
        /// Type: Thickness
        /// The thickness of the inner border.
        ///</summary>
        public Thickness InnerBorderThickness
        {
            // The default is a zero Thickness, the same as the outer border thickness.
            get { return (Thickness)GetValue(InnerBorderThicknessProperty); }
            set { SetValue(InnerBorderThicknessProperty, value); }
        }

        ///<summary>
        /// Type: DoubleCollection
        /// Used internally to specify the corner shape of the button.
        ///</summary>
        public static readonly DependencyProperty CornerRadiusMaskProperty =
            DependencyProperty.Register("CornerRadiusMask",
            typeof(DoubleCollection),
            typeof(ChromeControl),
            new UIPropertyMetadata(null)
        );

        ///<summary>
        /// Type: DoubleCollection
        /// Used internally to specify the corner shape of the button.
        ///</summary>
        public DoubleCollection CornerRadiusMask
        {
            // The default is null rather than an empty collection, so bindings to it must tolerate
            // null. A DoubleCollection is a Freezable; if it is shared between instances, each
            // instance sees changes made through another unless the collection is frozen.
            get { return (DoubleCollection)GetValue(CornerRadiusMaskProperty); }
            set { SetValue(CornerRadiusMaskProperty, value); }
        }

        ///<summary>
        /// Type: DoubleCollection
        /// Used internally to specify the border thickness of the button.
        ///</summary>
        public static readonly DependencyProperty BorderThicknessMaskProperty =
            DependencyProperty.Register("BorderThicknessMask",
            typeof(DoubleCollection),
            typeof(ChromeControl),
            new UIPropertyMetadata(null)
        );

        ///<summary>
        /// Type: DoubleCollection
        /// Used internally to specify the border thickness of the button.
        ///</summary>
        public DoubleCollection BorderThicknessMask
        {
            // The default is null, and the same null and sharing rules apply as for
            // CornerRadiusMask.
            get { return (DoubleCollection)GetValue(BorderThicknessMaskProperty); }
            set { SetValue(BorderThicknessMaskProperty, value); }
        }
    }
}
