/*
 * Models a rectangle shape whose corner radii are kept as defaults, like the other shape settings,
 * and are set on a WPF Rectangle during conversion.
 */
using System.ComponentModel;
using System.Windows.Shapes;
using System.Windows;
using System.Xml.Serialization;

namespace Telranix.AldeTro.DesignSurface.Models
{
	public class RectangleDocumentNode : ShapeDocumentNode
	{
        /// <summary>
        /// Static corner radii recorded by UpdateDefaultValues and applied to later rectangles by
        /// SetDefaults; both start at 0.
        /// </summary>
        private static double DefaultRadiusX;
        private static double DefaultRadiusY;

		public override void UpdateDefaultValues()
		{
			DefaultRadiusX = RadiusX;
            DefaultRadiusY = RadiusY;
            base.UpdateDefaultValues();
		}

        protected override void SetDefaults()
        {
            RadiusX = DefaultRadiusX;
            RadiusY = DefaultRadiusY;
            base.SetDefaults();
        }

		[System.ComponentModel.TypeConverter(typeof(System.Windows.LengthConverter))]
        [DefaultValue(0.0)]
        public double
            RadiusX
        {
            get;
            set;
        }

		[System.ComponentModel.TypeConverter(typeof(System.Windows.LengthConverter))]
        [DefaultValue(0.0)]
        public double
            RadiusY
        {
            get;
            set;
        }

		internal override UIElement ApplyProperties(UIElement element)
        {
            // The Rectangle is cast before the base call, since an EffectDecorator may be returned
            // in its place; the radii are still set on the Rectangle inside that decorator.
            Rectangle rect = element as Rectangle;
            UIElement r = base.ApplyProperties(element);
			if (rect != null)
			{
				rect.RadiusX = this.RadiusX;
				rect.RadiusY = this.RadiusY;
			}
            return r;
        }

        public override UIElement ConvertToUIElement(IDocumentLoader loader)
        {
            var rectangle = new Rectangle();
            return ApplyProperties(rectangle);
        }
	}
}
