/*
 * Builds a rectangle that stretches to fill its bounds and is painted solid green, with the shared
 * 2D properties applied by the base class.
 */
namespace Telranix.AldeTro.DesignSurface.Models
{
  using System.Windows;
  using System.Windows.Shapes;
  using System.Windows.Media;

  public class BarcodeDocumentNode : Base2DDocumentNode
  {
    public BarcodeDocumentNode()
    {
    }

    /// <summary>
    /// Applies the properties.
    /// </summary>
    /// <param name="element">The element.</param>
    internal override UIElement ApplyProperties(UIElement element)
    {
      Rectangle rect = element as Rectangle;

      // The base call runs first, so the green Fill set below overrides any Fill it assigns;
      // element types other than Rectangle get only the base properties.
      UIElement baseResult = base.ApplyProperties(element);

      if (rect != null)
      {
        rect.Fill = System.Windows.Media.Brushes.Green;
      }

      return baseResult;
    }

    public override UIElement ConvertToUIElement(IDocumentLoader loader)
    {
      Rectangle rect = new Rectangle()
      {
        Stretch = System.Windows.Media.Stretch.Fill
      };

      return ApplyProperties(rect);
    }
  }
}
