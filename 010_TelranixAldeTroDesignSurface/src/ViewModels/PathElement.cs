using System.Windows;
using System.Windows.Media;
using Telranix.AldeTro.DesignSurface.Models;

namespace Telranix.AldeTro.DesignSurface.ViewModels
{
    /// <summary>
    /// The element of a path node: it draws the node's geometry as it is.
    /// </summary>
    public class PathElement : ShapeElement, IPathElement
    {
        public PathElement()
        {
            Stretch = Stretch.None;
        }

        protected PathDocumentNode PathDocumentNode
        {
            get { return DocumentNode as PathDocumentNode; }
        }

        public override PathGeometry PathGeometry
        {
            get { return PathDocumentNode.PathGeometry; }
            set
            {
                PathDocumentNode.PathGeometry = value;
                OnPropertyChanged("PathGeometry");
                ResetRenderedGeometry();
            }
        }

        /// <summary>
        /// Gets half the drawn stroke, the margin the outline reaches beyond the geometry.
        /// </summary>
        public override double HalfStrokeThickness
        {
            get { return GetStrokeThickness() / 2; }
        }

        public PathTransformHelper TryCreateTransformHelper(Size startSize)
        {
            return PathGeometry == null ? null : new PathTransformHelper(this, startSize);
        }

        protected override Geometry DefiningGeometry
        {
            get { return PathGeometry; }
        }
    }
}
