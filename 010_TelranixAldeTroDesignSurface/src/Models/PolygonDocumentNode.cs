/*
 * Describes a polygon by point count and inner radius and renders it as a Path whose geometry is
 * generated from them. Two static fields hold defaults shared by every instance:
 * UpdateDefaultValues copies this node's values into them, and SetDefaults copies them back into a
 * node.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using System.ComponentModel;

using Telranix.Core;

namespace Telranix.AldeTro.DesignSurface.Models
{
    public class PolygonDocumentNode : ShapeDocumentNode
    {
		/// <summary>
		/// Static, so one change affects every later SetDefaults call.
		/// </summary>
		private static int DefaultPointCount = 5;
		private static double DefaultInnerRadius = 0.5;

		public override void UpdateDefaultValues()
		{
			base.UpdateDefaultValues ();
			DefaultPointCount = PointCount;
			DefaultInnerRadius = InnerRadius;
		}

        public PolygonDocumentNode()
        {
            // Literal values matching the DefaultValue attributes, not the shared statics.
            PointCount = 5;
            InnerRadius = 0.5;
        }

		protected override void SetDefaults()
		{
			PointCount = DefaultPointCount;
			InnerRadius = DefaultInnerRadius;
			base.SetDefaults();
		}

        [DefaultValue(5)]
        public int PointCount { get; set; }

        [DefaultValue(0.5)]
        public double InnerRadius { get; set; }

        internal override System.Windows.UIElement ApplyProperties(System.Windows.UIElement element)
        {
            Path path = element as Path;
            UIElement view = base.ApplyProperties(element);

            if (path != null)
            {
				// Remove stretch from path
				path.Stretch = System.Windows.Media.Stretch.None;
                // Geometry is built for a Width by Height rectangle at the origin, adjusted for
                // the stroke.
                Rect logicalBounds = PolygonGeometrySource.GetLogicalBounds(new Rect(0, 0, this.Width, this.Height), this.Stroke, this.StrokeThickness);
                path.Data = PolygonGeometrySource.CreateGeometry(logicalBounds, PointCount, InnerRadius);
                
            }
            return view;
        }

        public override System.Windows.UIElement ConvertToUIElement(IDocumentLoader loader)
        {
            Path view = new Path();
            // Always a Path, so the geometry branch of ApplyProperties runs.
            return ApplyProperties(view);
        }
    }
}
