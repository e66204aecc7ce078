/*
 * Models a filled and stroked shape. Fill, stroke and stroke thickness are kept as static defaults
 * alongside the base ones and are set on a WPF Shape during conversion.
 * GetEffectiveRenderTransform returns the node's transform matrix with its origin resolved against
 * the node's size.
 */
using System.ComponentModel;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace Telranix.AldeTro.DesignSurface.Models
{
	public class ShapeDocumentNode : Base2DDocumentNode
	{
		public override void UpdateDefaultValues()
		{
			base.UpdateDefaultValues();
            DefaultFill = Fill.CloneBrush();
            DefaultStroke = Stroke.CloneBrush();
            DefaultStrokeThickness = StrokeThickness;
		}

        protected override void SetDefaults()
        {
            base.SetDefaults();
            StrokeThickness = DefaultStrokeThickness;
            Fill = DefaultFill.CloneBrush();
            Stroke = DefaultStroke.CloneBrush();
        }

        /// <summary>
        /// Shared starting values for all shape nodes until UpdateDefaultValues replaces them with
        /// the values of a particular node.
        /// </summary>
        protected static Brush DefaultFill = new SolidColorBrush(Color.FromArgb(0xFF, 0xFF, 0xDD, 0x00));
        protected static Brush DefaultStroke = Brushes.Black;
        protected static double DefaultStrokeThickness = 1;


        public Brush Fill { get; set; }

        public Brush Stroke { get; set; }

		[System.ComponentModel.TypeConverter(typeof(System.Windows.LengthConverter))]
        [DefaultValue(0.0)]
        public double
            StrokeThickness
        {
            get;
            set;
        }

		internal override UIElement ApplyProperties(UIElement element)
        {
            Shape shape = element as Shape;
            UIElement firststate = base.ApplyProperties(element);

			if (shape != null)
			{
				shape.Fill = this.Fill.CloneBrush();
                shape.Stroke = this.Stroke.CloneBrush();
				shape.StrokeThickness = this.StrokeThickness;
				// Stretch.Fill scales the shape's geometry to the element's Width and Height.
				shape.Stretch = Stretch.Fill;
			}
            return firststate;
        }

        /// <summary>
        /// In the same manner as XAML, the output of RenderTransformOrigin
        /// is relative to the layout size
        /// </summary>
        /// <returns></returns>
        public Matrix GetEffectiveRenderTransform()
        {
            Rect bounds = new Rect(0, 0, this.Width, this.Height);
            // Example: Width 100, Height 50 and origin (0.5, 0.5) resolve to the point (50, 25).
            // The matrix becomes translate(-50,-25), then the stored transform, then
            // translate(50,25), so a rotation turns about that point.
            Matrix matrix = this.RenderTransform.Value;

            // ...this needs to be inside for rotation to rotate about the correct place
            Point origin = bounds.Center(this.RenderTransformOrigin);
            matrix.TranslatePrepend(-origin.X, -origin.Y);
            matrix.Translate(origin.X, origin.Y);

            return matrix;
        }
	}
}
