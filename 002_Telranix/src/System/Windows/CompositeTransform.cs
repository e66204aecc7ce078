using System.ComponentModel;
using System.Windows.Media;

namespace System.Windows
{
    /// <summary>
    /// Represents a transformation composed of separate transforms that are combined together based on the order that they are defined in the CenterX, CenterY, Rotation, ScaleX, ScaleY, SkewX, SkewY, TranslateX and TranslateY properties.
    /// </summary>
    public class CompositeTransform : ICloneable
    {
        #region Constructors

        /// <summary>
        /// Initalizes a new instance of the CompositeTransform class.
        /// </summary>
        public CompositeTransform()
        {
            // The child order scale, skew, rotate, translate is fixed here and every property
            // below indexes into it by position; changing the order or count breaks all accessors.
            this.TransformGroup = new TransformGroup();
            this.TransformGroup.Children.Add(new ScaleTransform());
            this.TransformGroup.Children.Add(new SkewTransform());
            this.TransformGroup.Children.Add(new RotateTransform());
            this.TransformGroup.Children.Add(new TranslateTransform());
        }

        /// <summary>
        /// Initalizes a new instance of the CompositeTransform class with a TransformGroup.
        /// </summary>
        /// <param name="group">The TransformGroup composed of separate Transforms that are combined together.</param>
        public CompositeTransform(TransformGroup group)
        {
            // A group that does not hold exactly ScaleTransform, SkewTransform, RotateTransform,
            // TranslateTransform at indices 0 to 3 makes the property accessors fail with a null
            // reference, because they cast with "as" and dereference directly.
            this.TransformGroup = group.Clone();
        }
        #endregion

        #region Properties

        /// <summary>
        /// The Group containing the transform
        /// </summary>
        public TransformGroup TransformGroup { get; private set; }

        /// <summary>
        /// Gets or sets the center point in the x direction of the CompositeTransform.
        /// </summary>
        [DefaultValue(0d)]
        public double CenterX
        {
            // The getter reads only the scale child; the setter keeps scale, skew and rotate
            // centers equal, so the three stay in sync only if they are set through this property.
            get { return (this.TransformGroup.Children[0] as ScaleTransform).CenterX; }
            set
            {
                (this.TransformGroup.Children[0] as ScaleTransform).CenterX = value;
                (this.TransformGroup.Children[1] as SkewTransform).CenterX = value;
                (this.TransformGroup.Children[2] as RotateTransform).CenterX = value;
            }
        }

        /// <summary>
        /// Gets or sets the center point in the y direction of the CompositeTransform.
        /// </summary>
        [DefaultValue(0d)]
        public double CenterY
        {
            // Same rule as CenterX: the getter trusts the scale child because the setter writes
            // all three centers together.
            get { return (this.TransformGroup.Children[0] as ScaleTransform).CenterY; }
            set
            {
                (this.TransformGroup.Children[0] as ScaleTransform).CenterY = value;
                (this.TransformGroup.Children[1] as SkewTransform).CenterY = value;
                (this.TransformGroup.Children[2] as RotateTransform).CenterY = value;
            }
        }

        /// <summary>
        /// Gets or sets the distance to translate in the x direction of the CompositeTransform.
        /// </summary>
        [DefaultValue(0d)]
        public double TranslateX
        {
            // Translation has no center, so it is the only child not touched by CenterX and
            // CenterY.
            get { return (this.TransformGroup.Children[3] as TranslateTransform).X; }
            set { (this.TransformGroup.Children[3] as TranslateTransform).X = value; }
        }

        /// <summary>
        /// Gets or sets the distance to translate in the y direction of the CompositeTransform.
        /// </summary>
        [DefaultValue(0d)]
        public double TranslateY
        {
            get { return (this.TransformGroup.Children[3] as TranslateTransform).Y; }
            set { (this.TransformGroup.Children[3] as TranslateTransform).Y = value; }
        }

        /// <summary>
        /// Gets or sets the scale factor in the x direction of the CompositeTransform
        /// </summary>
        [DefaultValue(1d)]
        public double ScaleX
        {
            get { return (this.TransformGroup.Children[0] as ScaleTransform).ScaleX; }
            set { (this.TransformGroup.Children[0] as ScaleTransform).ScaleX = value; }
        }

        /// <summary>
        /// Gets or sets the scale factor in the y direction of the CompositeTransform.
        /// </summary>
        [DefaultValue(1d)]
        public double ScaleY
        {
            get { return (this.TransformGroup.Children[0] as ScaleTransform).ScaleY; }
            set { (this.TransformGroup.Children[0] as ScaleTransform).ScaleY = value; }
        }

        /// <summary>
        /// Gets or sets the rotation, in degrees, of the CompositeTransform.
        /// </summary>
        [DefaultValue(0d)]
        public double Rotation
        {
            get { return (this.TransformGroup.Children[2] as RotateTransform).Angle; }
            set { (this.TransformGroup.Children[2] as RotateTransform).Angle = value; }
        }

        /// <summary>
        /// Gets or sets the angle, in degrees, of the skew along the x-axis of the CompositeTransform.
        /// </summary>
        [DefaultValue(0d)]
        public double SkewX
        {
            get { return (this.TransformGroup.Children[1] as SkewTransform).AngleX; }
            set { (this.TransformGroup.Children[1] as SkewTransform).AngleX = value; }
        }

        /// <summary>
        /// Gets or sets the angle, in degrees, of the skew along the y-axis of the CompositeTransform.
        /// </summary>
        [DefaultValue(0d)]
        public double SkewY
        {
            get { return (this.TransformGroup.Children[1] as SkewTransform).AngleY; }
            set { (this.TransformGroup.Children[1] as SkewTransform).AngleY = value; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Creates a copy of the CompositeTransform.
        /// </summary>
        /// <returns>A copy of the CompositeTransform.</returns>
        public object Clone()
        {
            // Clone copies the group, so the new instance shares no child transforms with this one
            // and edits on either side stay independent.
            return new CompositeTransform { TransformGroup = this.TransformGroup.Clone() };
        }

        /// <summary>
        /// Applies the transformation to the specified point.
        /// </summary>
        /// <param name="point">The point to transform.</param>
        /// <returns>The transformed point.</returns>
        public Point Transform(Point point)
        {
            return TransformGroup.Transform(point);
        }

        /// <summary>
        /// Applies the transformation to the specified vector.
        /// </summary>
        /// <param name="vector">The vector to transform</param>
        /// <returns>The transformed vector.</returns>
        public Vector Transform(Vector vector)
        {
            // The vector overload goes through the matrix, which skips OffsetX and OffsetY, so
            // translation does not affect vectors, unlike the point overload above.
            return TransformGroup.Value.Transform(vector);
        }

        /// <summary>
        /// The combined matrix of all four children, in their group order.
        /// </summary>
        public Matrix Value
        {
            get
            {
                return this.TransformGroup.Value;
            }
        }
        #endregion
    }
}
