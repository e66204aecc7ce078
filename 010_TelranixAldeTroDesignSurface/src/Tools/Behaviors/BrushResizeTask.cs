/*
 * Extends a resize so that, after each drag step, the edited image element's brush transform is
 * recomputed. The goal is to hold the brush in place relative to the element's parent while the
 * element's bounds change. Both OnDrag overloads let the base resize run first and then call
 * UpdateBrushInPlace. That method records the new BrushRelativeTransform as an undo unit in the
 * edit transaction.
 */
using System.Windows;
using System.Windows.Media;
using Telranix.AldeTro.DesignSurface.Tools.Behaviors.Tasks;
using Telranix.DesignSurface.Tools;
using Telranix.Documents.Undo;
using Telranix.DesignSurface;
using Telranix.AldeTro.DesignSurface.ViewModels;

namespace Telranix.AldeTro.DesignSurface.Tools.Behaviors
{
    public class BrushResizeTask : ResizeTask
    {
        /// <summary>
        /// Brush-to-parent matrix from the start of the drag; UpdateBrushInPlace applies it first,
        /// then the inverses of the element's current transform and bounds.
        /// </summary>
        public Matrix _startBrushToElementParent;

        public BrushResizeTask(ToolBehaviorContext toolBehaviorContext) : base(toolBehaviorContext)
        {

        }

        protected override bool OnDrag(Point dragStartPosition, Point dragCurrentPosition, bool scrollNow)
        {
            bool result = base.OnDrag(dragStartPosition, dragCurrentPosition, scrollNow);
            UpdateBrushInPlace();
            return result;
        }

        protected override void OnDrag(Point dragStartPosition, Point dragCurrentPosition)
        {
            // The base call must come first so that UpdateBrushInPlace reads the bounds and
            // transform this drag step has just set.
            base.OnDrag(dragStartPosition, dragCurrentPosition);
            UpdateBrushInPlace();
        }

        private void UpdateBrushInPlace()
        {
            Matrix elementTreeRoot2ElementParent = EditingElement.GetEffectiveRenderTransform().SafeInverse();

            Rect originalElementBounds = EditingElement.GetBounds();
            // Inverse of the matrix that maps the unit square onto the bounds: with bounds at
            // (10,20) sized 100×50, the point (60,45) maps to (0.5,0.5).
            Matrix unitBounds2ElementParentCoordinates = new Matrix(originalElementBounds.Width, 0, 0, originalElementBounds.Height, originalElementBounds.X, originalElementBounds.Y).SafeInverse();

            Matrix elementTreeRootMinusEp = elementTreeRoot2ElementParent * unitBounds2ElementParentCoordinates;

            // Consider the fact that the parent element might be transformed (=> like when editing the brush of an element in a group)
            Matrix t2 = this._startBrushToElementParent * elementTreeRootMinusEp;

            CompositeTransform newBrushToElementParent = new CompositeTransform();
            // Only M11, M22 and the offsets of t2 are taken, so the new brush transform holds
            // scale and translation alone.
            newBrushToElementParent.ScaleX = t2.M11;
            newBrushToElementParent.ScaleY = t2.M22;
            newBrushToElementParent.TranslateX = t2.OffsetX;
            newBrushToElementParent.TranslateY = t2.OffsetY;

            this.EditTransaction.AddUndoUnit(new PropertyDictionaryChangeUndoUnit(this.ActiveSceneViewModel, EditingElement.DocumentNode, "BrushRelativeTransform", (EditingElement as ImageElement).BrushRelativeTransform.CloneCurrentValue(), newBrushToElementParent.TransformGroup.CloneCurrentValue()));
        }
    }
}
