/*
 * Rectangle shape view model that keeps one corner radius in its document node and draws its
 * geometry from it.
 */
using Telranix.Controls;
using System.Windows.Media;
using Telranix.AldeTro.DesignSurface.Models;

namespace Telranix.AldeTro.DesignSurface.ViewModels
{
    public class RectangleElement : ShapeElement
    {
        #region Properties

        /// <summary>
        /// Null when the underlying node is not a rectangle node, because of the `as` cast.
        /// </summary>
        protected RectangleDocumentNode RectangleDocumentNode
        {
            get { return DocumentNode as RectangleDocumentNode; }
        }

        /// <summary>
        /// The editor attribute limits the radius to 0–100 in the property grid. The getter reads
        /// only `RadiusX`, while the setter writes the same value to both axes, so corners stay
        /// circular. `PropertyChanged` is raised only when the value actually changes.
        /// </summary>
        [PropertyEditor(Caption = "Property_Radius",
                        ResourceSource = typeof(StringTable),
                        EditorType = PropertyEditorType.Numeric,
                        Category = "PropertyGroup_Basic", Minimum = 0, Maximum = 100, Priority = 1010
                        )]
        public double Radius
        {
            get { return RectangleDocumentNode.RadiusX; }
            set
            {
                if (RectangleDocumentNode.RadiusX != value)
                {
                    RectangleDocumentNode.RadiusX = value;
                    RectangleDocumentNode.RadiusY = value;
                    OnPropertyChanged("Radius");
                }
            }
        }

        /// <summary>
        /// Rebuilt on each read from the current bounds. For example, bounds 100×50 with `Radius`
        /// 10 give a rectangle whose corners are quarter circles of radius 10.
        /// </summary>
        protected override Geometry DefiningGeometry
        {
            get
            {
                return new RectangleGeometry(GetBounds(), Radius, Radius);
            }
        }


        #endregion  
    }
}
