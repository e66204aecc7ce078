/*
 * Polygon shape whose point count and inner radius are stored on its PolygonDocumentNode. Changing
 * either value raises a property change, which OnPropertyChangedInternal turns into a geometry
 * reset. CacheDefiningGeometry builds the outline from the current bounds and stores it for
 * DefiningGeometry.
 */
using System.Windows.Media;
using Telranix.AldeTro.DesignSurface.Models;
using Telranix.Core;
using Telranix.Controls;
using System.Windows;

namespace Telranix.AldeTro.DesignSurface.ViewModels
{
    public class PolygonElement : ShapeElement
    {
        /// <summary>
        /// Null until CacheDefiningGeometry first runs; after that it holds either Geometry.Empty
        /// or the polygon.
        /// </summary>
        private Geometry _polylineGeometry;

        public PolygonElement()
        {
            Stretch = Stretch.None;
        }

        private PolygonDocumentNode PolygonDocumentNode
        {
            get { return base.DocumentNode as PolygonDocumentNode; }
        }

        /// <summary>
        /// The attribute gives the property editor a range of 3 to 50 points; the setter itself
        /// stores whatever value it receives.
        /// </summary>
        [PropertyEditor(Caption = "Property_PointCount", Category = "PropertyGroup_Basic", ResourceSource = typeof(StringTable), EditorType = PropertyEditorType.GenericLookup, Minimum = 3, Maximum = 50, Priority = 1010)]
        public int PointCount
        {
            get
            {
                return PolygonDocumentNode.PointCount;
            }
            set
            {
                // The value is written and a change raised only when it differs, so assigning the
                // same value does not reset the geometry.
                if (PolygonDocumentNode.PointCount != value)
                {
                    PolygonDocumentNode.PointCount = value;
                    OnPropertyChanged("PointCount");
                }
            }
        }

        [PropertyEditor(Caption = "Property_InnerRadius", Category = "PropertyGroup_Basic", ResourceSource = typeof(StringTable), EditorType = PropertyEditorType.GenericNumeric, Minimum = 0, Maximum = 1, Priority = 1009)]
        public double InnerRadius
        {
            get
            {
                return PolygonDocumentNode.InnerRadius;
            }
            set
            {
                if (PolygonDocumentNode.InnerRadius != value)
                {
                    PolygonDocumentNode.InnerRadius = value;
                    OnPropertyChanged("InnerRadius");
                }
            }
        }

        protected override void OnPropertyChangedInternal(string propertyName)
        {
            base.OnPropertyChangedInternal(propertyName);

            // Only PointCount and InnerRadius reset the rendered geometry here; other properties
            // get only the base handling.
            if (propertyName == "PointCount" || propertyName == "InnerRadius")
            {
                ResetRenderedGeometry();
            }
        }

        internal override void CacheDefiningGeometry()
        {
            Geometry newGeometry = Geometry.Empty;
            // A side no larger than the stroke leaves the geometry Empty: width 4 with stroke 4
            // draws nothing.
            if (Width > StrokeThickness && Height > StrokeThickness)
            {
                // The polygon is built inside the logical bounds computed for the stroke, and
                // skipped if that rectangle is empty.
                Rect logicalBounds = PolygonGeometrySource.GetLogicalBounds(GetBounds(), Stroke, StrokeThickness);
                if (!logicalBounds.IsEmpty)
                {
                    newGeometry = PolygonGeometrySource.CreateGeometry(logicalBounds, PointCount, InnerRadius);
                }
            }
            _polylineGeometry = newGeometry;
        }

        protected override Geometry DefiningGeometry
        {
            get { return _polylineGeometry; }
        }
    }
}
