/*
 * Draws an ellipse filling the element's bounds, built anew each time the geometry is read.
 */
using System.Windows.Media;

namespace Telranix.AldeTro.DesignSurface.ViewModels
{
    public class EllipseElement : ShapeElement
    {
        protected override Geometry DefiningGeometry
        {
            get { return new EllipseGeometry(GetBounds()); }
        }
    }
}
