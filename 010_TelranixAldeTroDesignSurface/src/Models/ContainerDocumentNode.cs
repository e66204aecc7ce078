/*
 * Models a container that converts its Base2DDocumentNode children recursively and places them on
 * a Canvas. The Canvas then receives the shared base properties and a cloned background.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Xml.Serialization;
using Telranix.Controls;
using Telranix.DesignSurface;

namespace Telranix.AldeTro.DesignSurface.Models
{
	public class ContainerDocumentNode : Base2DDocumentNode
	{

		public Brush Background { get; set; }

        internal override UIElement ApplyProperties(UIElement element)
		{
            // The Canvas is cast before the base call because the base may return an
            // EffectDecorator that wraps it; the background still goes on the Canvas itself.
            Canvas panel = element as Canvas;
            UIElement baseElement = base.ApplyProperties(element);

			if (panel != null)
			{
				panel.Background = Background == null ? null : Background.CloneCurrentValue();
			}
            return baseElement;
		}

		public override UIElement ConvertToUIElement(IDocumentLoader loader)
        {
            Canvas canvas = new Canvas();

            // Children that are not a Base2DDocumentNode are skipped.
            foreach (var obj in this.Children)
            {
                Base2DDocumentNode node = obj as Base2DDocumentNode;
                if (node != null)
                {
                    UIElement childElement = node.ConvertToUIElement(loader);

                    canvas.Children.Add(childElement);
                }
            }

            return ApplyProperties(canvas);
        }
	}
}
