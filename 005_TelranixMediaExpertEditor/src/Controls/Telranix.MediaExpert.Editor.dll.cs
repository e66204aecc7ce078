namespace Telranix.MediaExpert.Editor.Controls {
  using System;
  using System.Windows;
  using System.Windows.Media;

  /// <summary>
  /// Describes a brush preset.
  /// </summary>
  public sealed class PresetDefintion : DependencyObject  {
    /// <summary>
    /// The metadata gives no default value, so the double properties start at 0, and GroupName and
    /// Geometry start at null until set.
    /// </summary>
    public static readonly DependencyProperty GeometryProperty =
            DependencyProperty.Register("Geometry", typeof(Geometry), typeof(PresetDefintion), new UIPropertyMetadata());

    public static readonly DependencyProperty GeometryHeightProperty =
          DependencyProperty.Register("GeometryHeight", typeof(double), typeof(PresetDefintion), new UIPropertyMetadata());

    public static readonly DependencyProperty GeometryWidthProperty =
          DependencyProperty.Register("GeometryWidth", typeof(double), typeof(PresetDefintion), new UIPropertyMetadata());

    public static readonly DependencyProperty GroupNameProperty =
          DependencyProperty.Register("GroupName", typeof(string), typeof(PresetDefintion), new UIPropertyMetadata());

    public static readonly DependencyProperty HardnessProperty =
          DependencyProperty.Register("Hardness", typeof(double), typeof(PresetDefintion), new UIPropertyMetadata());

    public static readonly DependencyProperty HeightProperty =
          DependencyProperty.Register("Height", typeof(double), typeof(PresetDefintion), new UIPropertyMetadata());

    public static readonly DependencyProperty RotationProperty =
          DependencyProperty.Register("Rotation", typeof(double), typeof(PresetDefintion), new UIPropertyMetadata());

    public static readonly DependencyProperty WidthProperty =
          DependencyProperty.Register("Width", typeof(double), typeof(PresetDefintion), new UIPropertyMetadata());

    public Geometry Geometry {
      get { return (Geometry)GetValue(GeometryProperty); }
      set { SetValue(GeometryProperty, value); }
    }

    public double GeometryHeight {
      get { return (double)GetValue(GeometryHeightProperty); }
      set { SetValue(GeometryHeightProperty, value); }
    }

    public double GeometryWidth {
      get { return (double)GetValue(GeometryWidthProperty); }
      set { SetValue(GeometryWidthProperty, value); }
    }

    public string GroupName {
      get { return (string)GetValue(GroupNameProperty); }
      set { SetValue(GroupNameProperty, value); }
    }

    public double Hardness {
      get { return (double)GetValue(HardnessProperty); }
      set { SetValue(HardnessProperty, value); }
    }

    public double Height {
      get { return (double)GetValue(HeightProperty); }
      set { SetValue(HeightProperty, value); }
    }

    public double Rotation {
      get { return (double)GetValue(RotationProperty); }
      set { SetValue(RotationProperty, value); }
    }

    public double Width {
      get { return (double)GetValue(WidthProperty); }
      set { SetValue(WidthProperty, value); }
    }
  }
}
namespace Telranix.MediaExpert.Editor.Controls {
  using System;
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Data;

  using Telranix.MediaExpert.Editor.Helpers;

  /// <summary>
  /// Defines a base class for editing a property.
  /// </summary>
  public abstract class PropertyEditor : Control {
    /// <summary>
    /// An orientation.
    /// </summary>
    public static readonly DependencyProperty OrientationProperty =
        PropertiesPane.OrientationProperty.AddOwner(
            typeof(PropertyEditor));

    /// <summary>
    /// Initializes a new instance of the <see cref="PropertyEditor"/> class.
    /// </summary>
    protected PropertyEditor() {
      // The lookup is repeated on load because, when the visual parent changes, the ancestors
      // above it may not be attached yet.
      this.Loaded += HandleLoaded;
    }

    /// <summary>
    /// Handles the load of the control by updating the orientation.
    /// </summary>
    /// <param name="sender">The control.</param>
    /// <param name="e">The event data.</param>
    private void HandleLoaded(object sender, RoutedEventArgs e) {
      UpdateOrientation();
    }

    /// <summary>
    /// Invoked when the visual parent property changes. Overrides <see cref="FrameworkElement.OnVisualParentChanged"/>.
    /// </summary>
    /// <param name="oldParent">The old visual parent element.</param>
    protected override void OnVisualParentChanged(DependencyObject oldParent) {
      base.OnVisualParentChanged(oldParent);
      // Runs on every re-parenting so that an editor moved into or out of a pane follows the new
      // one.
      UpdateOrientation();
    }

    /// <summary>
    /// Updates the orientation for the current visual parent property.
    /// </summary>
    private void UpdateOrientation() {
      PropertiesPane pane = this.FindVisualParent<PropertiesPane>();
      if (pane == null) {
        // ClearValue also removes a binding set earlier, so an editor taken out of a pane stops
        // following that pane's orientation.
        this.ClearValue(OrientationProperty);
      }
      else {
        // OneWay: the pane drives the editor, and setting Orientation on the editor does not
        // change the pane.
        this.Bind(
            OrientationProperty,
            pane,
            PropertiesPane.OrientationProperty,
            BindingMode.OneWay);
      }
    }

    /// <summary>
    /// Gets or sets a the orientation.
    /// </summary>
    public Orientation Orientation {
      get { return (Orientation)this.GetValue(OrientationProperty); }
      set { this.SetValue(OrientationProperty, value); }
    }
  }
}
namespace Telranix.MediaExpert.Editor.Controls {
  using System;
  using System.Windows;

  /// <summary>
  /// Edits a rotation value for a property pane.
  /// </summary>
  /// <remarks>
  /// The <see cref="Angle"/> will be constrained between 0 an 360.
  /// </remarks>
  public class PropertyAngleEditor : PropertyEditor {
    /// <summary>
    /// The angle.
    /// </summary>
    public static readonly DependencyProperty AngleProperty =
        DependencyProperty.Register(
            "Angle",
            typeof(double),
            typeof(PropertyAngleEditor),
            new FrameworkPropertyMetadata(
                0.0,
                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                HandleAngleChanged));

    /// <summary>
    /// The internal angle.
    /// </summary>
    public static readonly DependencyProperty InternalAngleProperty =
            DependencyProperty.Register(
                "InternalAngle",
                typeof(double),
                typeof(PropertyAngleEditor),
                new UIPropertyMetadata(HandleInternalAngleChanged));

    /// <summary>
    /// Inverts the rotation angle.
    /// </summary>
    public static readonly DependencyProperty IsInvertedProperty =
        DependencyProperty.Register(
            "IsInverted",
            typeof(bool),
            typeof(PropertyAngleEditor),
            new UIPropertyMetadata());

    /// <summary>
    /// The label.
    /// </summary>
    public static readonly DependencyProperty LabelProperty =
        DependencyProperty.Register(
            "Label",
            typeof(string),
            typeof(PropertyAngleEditor),
            new UIPropertyMetadata());

    /// <summary>
    /// Whether a change should be ignored.
    /// </summary>
    private bool _shouldIgnoreChange;

    /// <summary>
    /// Initializes a new instance of the <see cref="PropertyAngleEditor"/> class.
    /// </summary>
    public PropertyAngleEditor() {
      // This handler runs after PropertyEditor's own Loaded handler, which was attached earlier in
      // the base constructor.
      this.Loaded += HandleLoaded;
    }

        /// <summary>
    /// Initializes static members of the <see cref="PropertyAngleEditor"/> class.
    /// </summary>
    static PropertyAngleEditor() {
      // Points the default style key at this type so the theme style for PropertyAngleEditor is
      // applied rather than one for a base type.
      DefaultStyleKeyProperty.OverrideMetadata(
          typeof(PropertyAngleEditor),
          new FrameworkPropertyMetadata(typeof(PropertyAngleEditor)));
    }

    /// <summary>
    /// Coerces the angle.
    /// </summary>
    /// <param name="angle">The angle.</param>
    /// <returns>The adjusted angle.</returns>
    private static double CoerceAngle(double angle) {
      // The % operator keeps the sign of the dividend, so -30 stays -30 here and the next step
      // turns it into 330. 725 becomes 5 and 360 becomes 0. NaN or an infinite input comes out as
      // NaN.
      angle %= 360;
      if (angle < 0) {
        angle += 360;
      }

      return angle;
    }

    /// <summary>
    /// Handles the load of the control.
    /// </summary>
    /// <param name="sender">The control.</param>
    /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
    private void HandleLoaded(object sender, EventArgs e) {
      // Loaded is raised with IsLoaded already true. If this changes InternalAngle,
      // HandleInternalAngleChanged writes the normalized value back to Angle. For example, an
      // Angle of 370 sets InternalAngle to 10 and then Angle to 10. If InternalAngle already holds
      // the result, nothing is written back. Loaded can be raised again after the control
      // re-enters the tree, which re-syncs the pair.
      this.InternalAngle = CoerceAngle(this.Angle);
    }

    /// <summary>
    /// Gets or sets the angle.
    /// </summary>
    public double Angle {
      get { return (double)this.GetValue(AngleProperty); }
      set { this.SetValue(AngleProperty, value); }
    }

    /// <summary>
    /// Handles when the angle has changed.
    /// </summary>
    /// <param name="o">The object.</param>
    /// <param name="e">The <see cref="System.Windows.DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
    private static void HandleAngleChanged(DependencyObject o, DependencyPropertyChangedEventArgs e) {
      PropertyAngleEditor editor = (PropertyAngleEditor)o;
      // The flag breaks the cycle: setting InternalAngle below calls HandleInternalAngleChanged,
      // which would set Angle again. Changes made before the control is loaded are ignored, and
      // HandleLoaded syncs the pair once it is loaded.
      if (editor._shouldIgnoreChange || !editor.IsLoaded) {
        return;
      }

      double angle = (double)e.NewValue;
      editor._shouldIgnoreChange = true;
      try {
        editor.InternalAngle = CoerceAngle(angle);
      }
      finally {
        // Reset in finally so that an exception from the setter does not leave the editor ignoring
        // every later change.
        editor._shouldIgnoreChange = false;
      }
    }

    /// <summary>
    /// Gets or sets the internal angle.
    /// </summary>
    public double InternalAngle {
      get { return (double)this.GetValue(InternalAngleProperty); }
      set { this.SetValue(InternalAngleProperty, value); }
    }

    /// <summary>
    /// Handles when the angle has changed internally.
    /// </summary>
    /// <param name="o">The object.</param>
    /// <param name="e">The <see cref="System.Windows.DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
    private static void HandleInternalAngleChanged(DependencyObject o, DependencyPropertyChangedEventArgs e) {
      PropertyAngleEditor editor = (PropertyAngleEditor)o;
      // Mirror of HandleAngleChanged. The flag stops the Angle write below from bouncing back into
      // InternalAngle.
      if (editor._shouldIgnoreChange || !editor.IsLoaded) {
        return;
      }

      double angle = (double)e.NewValue;
      editor._shouldIgnoreChange = true;
      try {
        editor.Angle = CoerceAngle(angle);
      }
      finally {
        editor._shouldIgnoreChange = false;
      }
    }

    /// <summary>
    /// Gets or sets a valueindicating whether the editor is inverted.
    /// </summary>
    public bool IsInverted {
      get { return (bool)this.GetValue(IsInvertedProperty); }
      set { this.SetValue(IsInvertedProperty, value); }
    }

    /// <summary>
    /// Gets or sets the label to display with the angle.
    /// </summary>
    public string Label {
      get { return (string)this.GetValue(LabelProperty); }
      set { this.SetValue(LabelProperty, value); }
    }
  }
}
