using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Telranix.AldeTro.DesignSurface.Models
{
    /// <summary>
    /// A free shape: a path geometry in element coordinates, stroked and filled like the other shapes.
    /// </summary>
    public class PathDocumentNode : ShapeDocumentNode
    {
        public PathGeometry PathGeometry { get; set; }

        internal override UIElement ApplyProperties(UIElement element)
        {
            Path path = element as Path;
            UIElement result = base.ApplyProperties(element);
            if (path != null)
            {
                // The geometry is already in element coordinates, so it is not stretched.
                path.Stretch = Stretch.None;
                path.Data = PathGeometry == null ? null : PathGeometry.CloneCurrentValue();
            }
            return result;
        }

        public override UIElement ConvertToUIElement(IDocumentLoader loader)
        {
            return ApplyProperties(new Path());
        }
    }
}
