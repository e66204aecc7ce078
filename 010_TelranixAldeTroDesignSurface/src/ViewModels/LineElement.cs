/*
 * Line shape for the design surface. It draws one straight line from the element's top-left to its
 * bottom-right corner and keeps Stretch at None. It reports a negative margin of half the stroke
 * thickness on each side.
 */
using System.Windows;
using System.Windows.Media;
using System.ComponentModel;

using Telranix.Controls;
using Telranix.DesignSurface;
using Telranix.Core;
using Telranix.Core.Data;
using Telranix.Documents;

using Telranix.AldeTro.DesignSurface.Models;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace Telranix.AldeTro.DesignSurface.ViewModels
{
    public class LineElement : ShapeElement
    {
        private LineGeometry _lineGeometry;

        #region PropertyEditor

        /// <summary>
        /// The attribute gives the stroke editor a range of 1 to 30; the value itself passes
        /// straight through to the base.
        /// </summary>
        [PropertyEditor(Caption = "Property_Stroke", Category = "PropertyGroup_Basic", ResourceSource = typeof(StringTable), EditorType = PropertyEditorType.NumericUpDownTrimmed, Minimum = 1, Maximum = 30, Priority = 1018)]
        public override double StrokeThickness
        {
            get { return base.StrokeThickness; }
            set { base.StrokeThickness = value; }
        }

        public override Brush Fill
        {
            get { return base.Fill; }
            set { base.Fill = value; }
        }

        #endregion

        public LineElement()
        {
            this.Stretch = Stretch.None;
        }

        #region Overrides of Element2D

        protected override void OnPropertyChangedInternal(string propertyName)
        {
            base.OnPropertyChangedInternal(propertyName);
            // Size and stroke changes also announce DefiningGeometry, so anything watching that
            // property sees the line's geometry change.
            if (propertyName == "Width" || propertyName == "Height" || propertyName == "StrokeThickness" || propertyName == "Stroke")
            {
                OnPropertyChanged("DefiningGeometry");
            }
        }

        internal override void CacheDefiningGeometry()
        {
            // With strokeExtra at zero the line runs from (0,0) to (Width, Height); for example, a
            // 100 by 40 element gives (0,0)-(100,40).
            double strokeExtra = 0.0;

            Point p1 = new Point(strokeExtra * 0.5, strokeExtra * 0.5);
            Point p2 = new Point(Width - strokeExtra, Height - strokeExtra);
            _lineGeometry = new LineGeometry(p1, p2);
        }

        protected override Geometry DefiningGeometry
        {
            get { return _lineGeometry; }
        }

        public override Thickness ComputedMargin
        {
            get
            {
                // Half the stroke on every side; for example, a thickness of 6 gives a margin of
                // -3.
                return new Thickness(-GetStrokeThickness() * 0.5);
            }
        }
        #endregion
    }
}
