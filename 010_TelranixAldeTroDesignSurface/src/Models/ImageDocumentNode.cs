/*
 * A media node drawn as a stretched Rectangle, whose picture is requested from the document loader
 * by Path.
 */
using Telranix.DesignSurface;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Telranix.AldeTro.DesignSurface.Models
{
	public class ImageDocumentNode : MediaDocumentNode
	{
		/// <summary>
		/// Both settings are excluded from designer serialization, and the constructor defaults
		/// them to asynchronous loading and a maximum width of 1024.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool IsAsync
		{
			get;
			set;
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int MaxImageWidth
		{
			get;
			set;
		}

		public ImageDocumentNode()
		{
			this.IsAsync = true;
			this.MaxImageWidth = 1024;
		}

		internal override UIElement ApplyProperties(UIElement element)
		{
			Rectangle rectangle = element as Rectangle;
			UIElement result = base.ApplyProperties(element);
			if (rectangle != null)
			{
				// The base properties are applied first. The fill is then replaced by a fresh
				// ImageBrush that carries a modifiable copy of the node's current relative
				// transform group.
				ImageBrush imageBrush = new ImageBrush();
				rectangle.Fill = imageBrush;
				imageBrush.RelativeTransform = base.BrushRelativeTransform.TransformGroup.CloneCurrentValue();
			}
			return result;
		}

		public override UIElement ConvertToUIElement(IDocumentLoader loader)
		{
			Rectangle rectangle = new Rectangle
			{
				Stretch = Stretch.Fill
			};
			// The rectangle and Path are handed to the loader, which is responsible for supplying
			// the image.
			loader.AddImage(rectangle, base.Path);
			return this.ApplyProperties(rectangle);
		}
	}
}
