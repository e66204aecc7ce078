using System.Windows;
using System.Windows.Shapes;

namespace Telranix.AldeTro.DesignSurface.Models
{
    /// <summary>
    /// An ellipse filling the node's frame.
    /// </summary>
    public class EllipseDocumentNode : ShapeDocumentNode
    {
        public override UIElement ConvertToUIElement(IDocumentLoader loader)
        {
            return ApplyProperties(new Ellipse());
        }
    }

    /// <summary>
    /// A line across the node's frame, from its top-left to its bottom-right corner.
    /// </summary>
    public class LineDocumentNode : ShapeDocumentNode
    {
        public override UIElement ConvertToUIElement(IDocumentLoader loader)
        {
            Line line = new Line();
            UIElement result = ApplyProperties(line);
            line.X2 = Width;
            line.Y2 = Height;
            return result;
        }
    }

    /// <summary>
    /// A two-dimensional bar code (a matrix code rather than bars).
    /// </summary>
    public class Barcode2DDocumentNode : BarcodeDocumentNode
    {
    }
}
