/*
 * Edits the document's selection layer as a mask built from elements, and combines newly drawn
 * shapes into it according to SelectionMode. The SelectionMode change callback turns the mode into
 * a stored GeometryCombineMode, or into null for Normal and Replace. CombineSelection reads that
 * field and either just selects the added element or merges every child of the layer into a single
 * flattened path. Changing documents repoints the root at the new document's selection layer, and
 * selection drawing or pointing tools make this designer active.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using GeometryHelper = Telranix.MediaExpert.Editor.Helpers.GeometryHelper;
using Telranix.MediaExpert.Editor.Controls;
using Telranix.MediaExpert.Editor.Helpers;
using Telranix.MediaExpert.Editor.Properties;
using Telranix.MediaExpert.Editor.PropertySystem;
using Telranix.MediaExpert.Editor.Tools;

namespace Telranix.MediaExpert.Editor
{
    public sealed class SelectionDesigner : Designer
    {
        #region Fields

        /// <summary>
        /// Shares the common feather property, with a default of 0 for this owner.
        /// </summary>
        public static readonly DependencyProperty FeatherLevelProperty = CommonProperties.FeatherLevelProperty.AddOwner(
            typeof(SelectionDesigner), new PropertyMetadata(0d));

        /// <summary>
        /// The change callback does not run for the default Replace, so _combineMode starts as
        /// null, which is also what Replace maps to.
        /// </summary>
        public static readonly DependencyProperty SelectionModeProperty = CommonProperties.SelectionModeProperty.AddOwner(
            typeof(SelectionDesigner), new PropertyMetadata(SelectionMode.Replace, HandleSelectionModeChanged));

        static SelectionDesigner _current;
        /// <summary>
        /// Holds a boxed GeometryCombineMode, or null when new elements replace the selection
        /// rather than combine with it.
        /// </summary>
        object _combineMode;

        #endregion
        #region Methods

        /// <summary>
        /// Clears the selection mask.
        /// </summary>
        public void ClearSelection()
        {
            RootElement.Children.Clear();
        }

        /// <summary>
        /// Combines the selection mask with another element.
        /// </summary>
        /// <param name="element"></param>
        public void CombineSelection(Element element)
        {
            if (_combineMode == null)
            {
                // Without a combine mode the element is only selected, and the layer's children
                // are left as they are.
                element.IsSelected = true;
                return;
            }

            var designer = this;
            var rootElement = designer.RootElement;
            var parent = designer.Document.Output;
            var items = rootElement.Children.Select(c => c as Element);
            // Geometries are taken relative to the document output, so all children share one
            // coordinate space.
            var geometries = GeometryHelper.GetGeometries(items, parent);
            // With fewer than two geometries there is nothing to combine, and the layer is left
            // unchanged.
            if (geometries.Count < 2)
                return;

            var mergedPath = GeometryHelper.UnifyGeometries(geometries.Skip(1));
            // The first child's geometry is the second operand and the union of the other children
            // is the first. Exclude therefore keeps the area of the others that lies outside the
            // first child, and Intersect keeps their overlap.
            var combined = new CombinedGeometry((GeometryCombineMode)_combineMode, mergedPath, geometries[0]);
            var bounds = combined.Bounds;
            // Moves the result so it starts at the origin. For bounds at X 40, Y 25 the path
            // shifts by -40, -25, and the new element's render transform below moves it back by
            // 40, 25, so the shape stays where it was.
            combined.Transform = new TranslateTransform(-bounds.X, -bounds.Y);

            DocumentHelper.RemoveElement(element);

            // Flattening turns curves into line segments, so the new Path holds only
            // straight-edged figures.
            element = CreateElement(new Path {Data = combined.GetFlattenedPathGeometry()});
            element.RenderTransform = new TranslateTransform(bounds.X, bounds.Y);

            // All previous children are replaced by the single combined element.
            rootElement.Children.Clear();
            rootElement.Children.Add(element);
        }

        private static void HandleSelectionModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var designer = (SelectionDesigner)d;
            // Any mode not listed here leaves _combineMode unchanged.
            switch ((SelectionMode)e.NewValue)
            {
            case SelectionMode.Add:
                designer._combineMode = GeometryCombineMode.Union;
                break;

            case SelectionMode.Intersect:
                designer._combineMode = GeometryCombineMode.Intersect;
                break;

            case SelectionMode.Remove:
                designer._combineMode = GeometryCombineMode.Exclude;
                break;

            case SelectionMode.Normal:
            case SelectionMode.Replace:
                designer._combineMode = null;
                break;
            }
        }

        /// <summary>
        /// Provides the behavior for the OnDocumentChanged method.
        /// </summary>
        /// <param name="oldValue"></param>
        /// <param name="newValue"></param>
        protected override void OnDocumentChanged(Document oldValue, Document newValue)
        {
            // Null when no document is set, which leaves the designer with no root.
            RootElement = newValue == null ? null : newValue.SelectionLayer;
        }

        /// <summary>
        /// Provides the behavior for the OnToolChanged method.
        /// </summary>
        /// <param name="oldValue"></param>
        /// <param name="newValue"></param>
        protected override void OnToolChanged(Tools.Tool oldValue, Tools.Tool newValue)
        {
            base.OnToolChanged(oldValue, newValue);

            if (newValue == null)
                return;

            switch (newValue.EditMode)
            {
            // Only the selection modes activate this designer; element tools are left to the other
            // designers.
            case EditMode.SelectionDrawing:
            case EditMode.SelectionPointing:
                EditorContext.Designer = this;
                break;
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the default designer of selections.
        /// </summary>
        public static SelectionDesigner Current
        {
            // The instance is cached and shared. If the as cast yields null, _current stays null
            // and the lookup repeats on the next call.
            get { return _current ?? (_current = Application.Current.FindResource("SelectionDesigner") as SelectionDesigner); }
        }
        /// <summary>
        /// Gets or sets the size of the fuzzy border of the selection.
        /// </summary>
        [PropertyEntry]
        public double FeatherLevel
        {
            get { return (double)GetValue(FeatherLevelProperty); }
            set { SetValue(FeatherLevelProperty, value); }
        }
        /// <summary>
        /// Gets or sets how a new element added to the selection mask combines with any existing elements.
        /// </summary>
        [PropertyEntry]
        public SelectionMode SelectionMode
        {
            get { return (SelectionMode)GetValue(SelectionModeProperty); }
            set { SetValue(SelectionModeProperty, value); }
        }
        #endregion
    }
}
