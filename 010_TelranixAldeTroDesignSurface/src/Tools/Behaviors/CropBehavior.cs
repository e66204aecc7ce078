/*
 * Crops an image element by editing its brush transform instead of its bounds. Attaching takes the
 * primary selection as the editing element and shows the crop adorner. A button press hit-tests
 * the handles in two frames: the element bounds, where an edge handle hands the drag to a pushed
 * BrushResizeTask, and the unit square mapped through the brush transform, where a handle starts a
 * scale drag or the interior starts a move. Each drag step adds an undo unit for
 * BrushRelativeTransform to a lazily opened edit transaction, and the drag end commits it and pops
 * the behavior.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Input;
using System.Diagnostics;
using Telranix.DesignSurface;
using Telranix.DesignSurface.Tools;
using Telranix.AldeTro.DesignSurface.ViewModels;
using Telranix.AldeTro.DesignSurface.Views;
using static Telranix.Controls.ZoomViewer;

namespace Telranix.AldeTro.DesignSurface.Tools.Behaviors
{
    public class CropBehavior : ToolBehavior
    {
        public CropBehavior(ToolBehaviorContext toolBehaviorContext)
            :
            base(toolBehaviorContext)
        {
            _handleHelper = new HandleHelper();
  
            // Handle positions are fractions of the rectangle passed to HitTest, so one set of
            // handles serves both the element bounds and the brush unit square.
            _handleHelper.AddPointHandle(CropHandleHitResult.TopLeft, new Point(0, 0), new Vector(-1, -1), 0, 9);   
            _handleHelper.AddPointHandle(CropHandleHitResult.TopRight, new Point(1, 0), new Vector(1, -1), 0, 9);
            _handleHelper.AddPointHandle(CropHandleHitResult.BottomLeft, new Point(0, 1), new Vector(-1, 1), 0, 9);
            _handleHelper.AddPointHandle(CropHandleHitResult.BottomRight, new Point(1, 1), new Vector(1, 1), 0, 9);

            _handleHelper.AddLineHandle(CropHandleHitResult.Top, new Point(0, 0), new Point(1, 0), new Vector(0, -1), 0, 9);
            _handleHelper.AddLineHandle(CropHandleHitResult.Left, new Point(0, 0), new Point(0, 1), new Vector(-1, 0), 0, 9);
            _handleHelper.AddLineHandle(CropHandleHitResult.Right, new Point(1, 0), new Point(1, 1), new Vector(1, 0), 0, 9);
            _handleHelper.AddLineHandle(CropHandleHitResult.Bottom, new Point(0, 1), new Point(1, 1), new Vector(0, 1), 0, 9);

            _handleHelper.AddAreaHandle(CropHandleHitResult.Move, new Rect(0, 0, 1, 1));
        }

        protected override void OnAttach()
        {
            base.OnAttach();

            // This is null when the primary selection is not an ImageElement, and then
            // OnButtonDown skips all handle tests and only reselects.
            EditingElement = ActiveSceneViewModel.ElementSelectionSet.PrimarySelection as ImageElement;
            ActiveView.CropAdornerVisibility = System.Windows.Visibility.Visible;
        }

        protected override void OnDetach()
        {
            EditingElement = null;
            ActiveView.CropAdornerVisibility = System.Windows.Visibility.Collapsed;

            base.OnDetach();
        }

        /// <summary>
        /// A drag stops snapping, commits the transaction and pops, while a plain click only pops,
        /// so no edit is committed for a click.
        /// </summary>
        protected override bool OnDragEnd(Point dragStartPosition, Point dragEndPosition)
        {
            AllDone();
            PopSelf();
            return true;
        }

        protected override bool OnClickEnd(Point pointerPosition, int clickCount)
        {
            PopSelf();
            return true;
        }

        protected virtual void AllDone()
        {
            // Snapping is stopped and the snap lines cleared before the commit, so no snap guides
            // stay drawn after the crop.
            if (ToolBehaviorContext.SnappingEngine.IsStarted)
            {
                ToolBehaviorContext.SnappingEngine.Stop();
                if (ActiveView.SnapLineAdorner != null)
                {
                    ActiveView.SnapLineAdorner.UpdateSnapLines(Rect.Empty, null);
                }
            }
            CommitEditTransaction();
        }

        protected override bool OnButtonDown(System.Windows.Point pointerPosition)
        {
            // The active handle is reset so that a press which hits no handle leaves OnDrag
            // falling through to the base behavior.
            _activeHandle = CropHandleHitResult.None;

            // Determine if there is a crop shape over the mouse location
            if (EditingElement != null)
            {
                // Compute absolute to relative matrix
                Matrix toElementMatrix = EditingElement.GetTransformToRoot();
                // Inverting the element-to-root matrix gives root-to-element, which puts the
                // pointer in the same local space as GetBounds for the first hit test.
                toElementMatrix.Invert();
                Point relativePoint = toElementMatrix.Transform(pointerPosition);

                // Hit test the handle helper with the element bounds.
                object handleHit = _handleHelper.HitTest(relativePoint, EditingElement.GetBounds(), Matrix.Identity, ActiveView.Zoom);

                // Determine if the move handle was hit
                bool moveCrop = (handleHit != null && (handleHit is CropHandleHitResult) && ((CropHandleHitResult)handleHit == CropHandleHitResult.Move));  
                
                // Did the element handles get hit?
                if (handleHit != null && (handleHit is CropHandleHitResult) && !moveCrop)
                {
                    CropHandleHitResult cropHit = (CropHandleHitResult)handleHit;
                    if (cropHit != CropHandleHitResult.Move)
                    {
                        // Get the stuff for the handle
                        // It will look for edges.  Simplistic if you don't handle rotate 
                        BrushResizeTask brushResizeTask = new BrushResizeTask(ToolBehaviorContext);

                        // The task gets the brush-to-element-parent matrix as it stands at press
                        // time, built from the complete brush transform followed by the render
                        // transform.
                        brushResizeTask._startBrushToElementParent = EditingElement.GetCompleteBrushTransform() * EditingElement.GetEffectiveRenderTransform();

                        // Each element handle maps to the edges it moves; for example, TopLeft
                        // moves Left and Top, and Top moves only Top.
                        switch (cropHit)
                        {
                            case CropHandleHitResult.TopLeft:
                                brushResizeTask.EdgeFlags = EdgeFlags.Left | EdgeFlags.Top;
                                break;
                            case CropHandleHitResult.Top:
                                brushResizeTask.EdgeFlags = EdgeFlags.Top;
                                break;
                            case CropHandleHitResult.TopRight:
                                brushResizeTask.EdgeFlags = EdgeFlags.Right | EdgeFlags.Top;
                                break;
                            case CropHandleHitResult.Left:
                                brushResizeTask.EdgeFlags = EdgeFlags.Left;
                                break;
                            case CropHandleHitResult.Right:
                                brushResizeTask.EdgeFlags = EdgeFlags.Right;
                                break;
                            case CropHandleHitResult.BottomLeft:
                                brushResizeTask.EdgeFlags = EdgeFlags.Left | EdgeFlags.Bottom;
                                break;
                            case CropHandleHitResult.Bottom:
                                brushResizeTask.EdgeFlags = EdgeFlags.Bottom;
                                break;
                            case CropHandleHitResult.BottomRight:
                                brushResizeTask.EdgeFlags = EdgeFlags.Right | EdgeFlags.Bottom;
                                break;
                            default:
                                Debug.Assert(false, "Unknown handle");
                                break;
                        }

                        // Let the brush resize handle
                        PushBehavior(brushResizeTask);

                        // Consume it
                        return true;
                    }
                }
                else
                {
                    // This second test runs when the element handles missed or hit only their Move
                    // area. It maps the unit square through the brush transform, so it finds the
                    // handles of the cropped brush region itself.
                    handleHit = _handleHelper.HitTest(relativePoint, new Rect(0, 0, 1, 1), EditingElement.GetCompleteBrushTransform(), ActiveView.Zoom);
                    if (handleHit != null && (handleHit is CropHandleHitResult))
                    {
                        CropHandleHitResult cropHit = (CropHandleHitResult)handleHit;
                        if (cropHit != CropHandleHitResult.Move)
                        {
                            // The brush transform at press time is kept because UpdateScale always
                            // rebuilds from it, not from the last step.
                            _initialBrushTransform = EditingElement.BrushRelativeTransform;
                            Matrix toBrush = EditingElement.GetCompleteBrushTransform().SafeInverse();
                            // Root to element, then element to brush, gives a matrix that places
                            // drag points in brush unit space, where 0 to 1 spans the brush.
                            _initialRootToBrushMatrix = toElementMatrix * toBrush;
                            _dragStartPosition = _initialRootToBrushMatrix.Transform(pointerPosition);
                            _dragCurrentPosition = _dragStartPosition;
                            // Holding Alt at press makes the scale anchor the brush centre rather
                            // than the opposite handle.
                            _scaleAroundCenter = IsAltDown;
                            _activeHandle = cropHit;
                            // This must follow the assignment of _activeHandle, because
                            // ShouldConstrainAspectRatio reads it to tell corner handles from edge
                            // handles.
                            _constrainAspectRatio = ShouldConstrainAspectRatio;
                            // UpdateCenter depends on both _activeHandle and _scaleAroundCenter,
                            // so it has to run after both are set.
                            UpdateCenter();
                            return true;
                        }
                        else
                        {
                            moveCrop = true;
                        }
                    }
                }

                // A move is started by the Move area of either the element bounds or the brush.
                // Unlike a scale drag, it keeps the start point in root coordinates.
                if (moveCrop)
                {
                    _activeHandle = CropHandleHitResult.Move;
                    _dragStartPosition = pointerPosition;
                    _lastMove = new Vector(0, 0);
                    return true;
                }
            }

            // A press that starts no crop drag reselects instead: the element under the pointer,
            // or nothing. Only an ImageElement becomes the new editing element, so a later press
            // can hit its handles.
            SceneElement selectableElement = ActiveView.GetSelectableElementAtPoint(pointerPosition, false, null);
            if (selectableElement != null)
            {
                ActiveSceneViewModel.ElementSelectionSet.SetSelection(selectableElement);
            }
            else
            {
                ActiveSceneViewModel.ElementSelectionSet.Clear();
            }
            EditingElement = selectableElement as ImageElement;

            return base.OnButtonDown(pointerPosition);
        }

        /// <summary>
        /// Corner handles keep the aspect ratio unless Shift is held, and edge handles keep it only
        /// while Shift is held.
        /// </summary>
        private bool ShouldConstrainAspectRatio
        {
            get
            {
                bool diagonal = _activeHandle == CropHandleHitResult.BottomLeft ||
                                _activeHandle == CropHandleHitResult.BottomRight ||
                                _activeHandle == CropHandleHitResult.TopLeft ||
                                _activeHandle == CropHandleHitResult.TopRight;
                if (diagonal)
                    return !IsShiftDown;
                else
                    return IsShiftDown;
            }
        }

        /// <summary>
        /// A move drag opens a translate transaction on its first step, updates the Shift axis lock
        /// and applies the movement in root coordinates.
        /// </summary>
        protected override bool OnDrag(Point dragStartPosition, Point dragCurrentPosition, bool scrollNow)
        {
            if ( _activeHandle == CropHandleHitResult.Move )
            {
                if (!IsEditTransactionOpen)
                {
                    EnsureEditTransaction(StringTable.UndoUnit_Translate);
                }

                _dragCurrentPosition = dragCurrentPosition;
                _isConstraining = IsShiftDown;
                UpdateTranslation();

                return true;
            }
            else if (_activeHandle != CropHandleHitResult.None)
            {
                if (!IsEditTransactionOpen)
                {
                    EnsureEditTransaction(StringTable.UndoUnit_Resize);
                }

                // A scale drag maps the pointer into brush unit space with the matrix captured at
                // press, so UpdateScale can compare it with the start point and the anchor.
                _dragCurrentPosition = _initialRootToBrushMatrix.Transform(dragCurrentPosition);

                UpdateScale();

                return true;

            }

            // Any other drag is left to the base behavior.
            return base.OnDrag(dragStartPosition, dragCurrentPosition, scrollNow);
        }

        private Cursor GetCursor(Vector vector)
        {
            // AngleBetween gives a signed angle from straight up, and the loop folds it into 0 to
            // 360. The 45-degree sectors then pick a cursor: (1,0) gives 90 and SizeWE, and (1,-1)
            // gives 45 and SizeNESW. Angles of 337.5 and above reach the final SizeNS.
            double angle = Vector.AngleBetween(new Vector(0,-1), vector);
            while(angle < 0) angle += 360;

            if ( angle >= -22.5 && angle < 22.5 ) return Cursors.SizeNS;
            if ( angle >= 22.5 && angle < 67.5 ) return Cursors.SizeNESW;
            if ( angle >= 67.5 && angle < 112.5 ) return Cursors.SizeWE;
            if ( angle >= 112.5 && angle < 157.5 ) return Cursors.SizeNWSE;
            if ( angle >= 157.5 && angle < 202.5 ) return Cursors.SizeNS;
            if ( angle >= 202.5 && angle < 247.5 ) return Cursors.SizeNESW;
            if ( angle >= 247.5 && angle < 292.5 ) return Cursors.SizeWE;
            if ( angle >= 292.5 && angle < 337.5 ) return Cursors.SizeNWSE;
            return Cursors.SizeNS;
        }

        /// <summary>
        /// Hover uses the same two-frame test as a press to set the cursor. Element handles win,
        /// but where none is hit, or only the Move area, the brush handles are tried, and a bare
        /// element Move still shows the hand. Hover always reports the event as handled.
        /// </summary>
        protected override bool OnHover(Point pointerPosition)
        {
            if (EditingElement != null)
            {
                Matrix toElementMatrix = EditingElement.GetTransformToRoot();
                toElementMatrix.Invert();
                Point relativePoint = toElementMatrix.Transform(pointerPosition);

                object handleHit = _handleHelper.HitTest(relativePoint, EditingElement.GetBounds(), Matrix.Identity, ActiveView.Zoom);

                bool moveCrop = (handleHit != null && (handleHit is CropHandleHitResult) && ((CropHandleHitResult)handleHit == CropHandleHitResult.Move));

                if (handleHit == null || moveCrop)
                {
                    Matrix cropMatrix = EditingElement.GetCompleteBrushTransform();
                    handleHit = _handleHelper.HitTest(relativePoint, new Rect(0, 0, 1, 1), cropMatrix, ActiveView.Zoom);
                    if (handleHit == null)
                    {
                        if (moveCrop)
                        {
                            handleHit = CropHandleHitResult.Move;
                        }
                    }
                }

                if (handleHit != null && (handleHit is CropHandleHitResult))
                {
                    moveCrop = false;
                    CropHandleHitResult cropHit = (CropHandleHitResult)handleHit;

                    switch (cropHit)
                    {
                        case CropHandleHitResult.None:
                            Cursor = null;
                            break;

                        case CropHandleHitResult.TopLeft:
                            // Each handle direction goes through the render transform first, so a
                            // rotated image gets a resize cursor that matches the handle on
                            // screen.
                            Cursor = GetCursor(EditingElement.GetEffectiveRenderTransform().Transform(new Vector(-1, -1)));
                            break;
                        case CropHandleHitResult.Top:
                            Cursor = GetCursor(EditingElement.GetEffectiveRenderTransform().Transform(new Vector(0, -1)));
                            break;
                        case CropHandleHitResult.TopRight:
                            Cursor = GetCursor(EditingElement.GetEffectiveRenderTransform().Transform(new Vector(1, -1)));
                            break;
                        case CropHandleHitResult.Left:
                            Cursor = GetCursor(EditingElement.GetEffectiveRenderTransform().Transform(new Vector(-1, 0)));
                            break;
                        case CropHandleHitResult.Right:
                            Cursor = GetCursor(EditingElement.GetEffectiveRenderTransform().Transform(new Vector(1, 0)));
                            break;
                        case CropHandleHitResult.BottomLeft:
                            Cursor = GetCursor(EditingElement.GetEffectiveRenderTransform().Transform(new Vector(-1, 1)));
                            break;
                        case CropHandleHitResult.Bottom:
                            Cursor = GetCursor(EditingElement.GetEffectiveRenderTransform().Transform(new Vector(0, 1)));
                            break;
                        case CropHandleHitResult.BottomRight:
                            Cursor = GetCursor(EditingElement.GetEffectiveRenderTransform().Transform(new Vector(1, 1)));
                            break;

                        case CropHandleHitResult.Move:
                            Cursor = Cursors.Hand;
                            break;

                        default:
                            Cursor = null;
                            break;
                    }

                    return true;
                }
            }

            Cursor = null;
            return true;
        }
      
        /// <summary>
        /// During a scale drag, every key event re-reads Alt and Shift and consumes the key, Escape
        /// included. A change of Alt moves the anchor, and either change rescales at once without
        /// moving the mouse.
        /// </summary>
        protected override bool OnKey(System.Windows.Input.KeyEventArgs e)
        {
            if ( _activeHandle != CropHandleHitResult.None && _activeHandle != CropHandleHitResult.Move )
            {
                bool needMatrixUpdate = false;

                bool oldScaleAroundCenter = _scaleAroundCenter;
                _scaleAroundCenter = IsAltDown;
                if ( oldScaleAroundCenter != _scaleAroundCenter )
                {
                    UpdateCenter();
                    needMatrixUpdate = true;
                }

                bool oldConstrainAspectRatio = _constrainAspectRatio;
                _constrainAspectRatio = ShouldConstrainAspectRatio;
                if (needMatrixUpdate || oldConstrainAspectRatio != _constrainAspectRatio)
                {
                    UpdateScale();
                }

                return true;
            }

            // Outside a scale drag, Escape switches back to the last selection tool.
            if (e.Key == Key.Escape)
            {
                ToolBehaviorContext.ToolManager.ActiveTool = ToolBehaviorContext.ToolManager.LastSelectionTool;
                return true;
            }

            return base.OnKey(e);
        }

        /// <summary>
        /// Keeps the larger component and zeroes the other; for example, (5,-3) becomes (5,0). On a
        /// tie such as (4,4), X is zeroed.
        /// </summary>
        private Vector ConstrainDeltaToAxis(Vector delta)
        {
            Vector newDelta = delta;
            if ( Math.Abs(delta.X) > Math.Abs(delta.Y))
            {
                newDelta.Y = 0;
            }
            else
            {
                newDelta.X = 0;
            }
            return newDelta;
        }

        /// <summary>
        /// The anchor in brush unit space sits opposite the dragged handle, such as (0,0) for
        /// BottomRight. With Alt, or for handles not in the switch, it stays at the centre
        /// (0.5,0.5).
        /// </summary>
        private void UpdateCenter()
        {
            _currentCenter = new Point(0.5, 0.5);
            if (!_scaleAroundCenter)
            {
                switch (_activeHandle)
                {
                    case CropHandleHitResult.TopLeft:
                        _currentCenter = new Point(1, 1);
                        break;
                    case CropHandleHitResult.Top:
                        _currentCenter = new Point(0.5, 1);
                        break;
                    case CropHandleHitResult.TopRight:
                        _currentCenter = new Point(0, 1);
                        break;
                    case CropHandleHitResult.Left:
                        _currentCenter = new Point(1, 0.5);
                        break;
                    case CropHandleHitResult.Right:
                        _currentCenter = new Point(0, 0.5);
                        break;
                    case CropHandleHitResult.BottomLeft:
                        _currentCenter = new Point(1, 0);
                        break;
                    case CropHandleHitResult.Bottom:
                        _currentCenter = new Point(0.5, 0);
                        break;
                    case CropHandleHitResult.BottomRight:
                        _currentCenter = new Point(0, 0);
                        break;
                }
            }
        }

        /// <summary>
        /// The movement since the start, minus what has already been applied (_lastMove), gives the
        /// step to add. For example, a delta of (10,4) with _lastMove at (6,2) adds (4,2). While
        /// Alt is held nothing is applied and _lastMove stays put, so the held-back movement is
        /// added once Alt is released.
        /// </summary>
        private void UpdateTranslation()
        {
            // Compute raw offset
            Vector delta = _dragCurrentPosition - _dragStartPosition;
            if (_isConstraining)
            {
                delta = ConstrainDeltaToAxis(delta);
            }

            if (delta != _lastMove)
            {
                if (!IsAltDown)
                {
                    Vector offset = delta - _lastMove;

                    if (EditingElement != null)
                    {
                        // Convert to parent's coordinate space
                        Matrix transformToElementParent = EditingElement.GetEffectiveRenderTransform();
                        transformToElementParent.Invert();
                        Matrix transformToBrushParent = EditingElement.GetCompleteBrushTransform().SafeInverse();

                        // The screen offset is taken back through the inverse render transform and
                        // the inverse brush transform, then through the brush's composite
                        // transform, before it is added to the brush translation.
                        Vector elementParentOffset = offset * transformToElementParent * transformToBrushParent;
                        CompositeTransform newTransform = new CompositeTransform(EditingElement.BrushRelativeTransform as TransformGroup);
                        elementParentOffset = newTransform.Transform(elementParentOffset);

                        double newTranslateX = Telranix.Core.RoundingHelper.RoundLength(newTransform.TranslateX + elementParentOffset.X);
                        double newTranslateY = Telranix.Core.RoundingHelper.RoundLength(newTransform.TranslateY + elementParentOffset.Y);
                        newTransform.TranslateX = newTranslateX;
                        newTransform.TranslateY = newTranslateY;
                        // The undo unit holds frozen clones of the old and the new brush
                        // transform, so later changes to either object do not alter it.
                        EditTransaction.AddUndoUnit(new PropertyDictionaryChangeUndoUnit(ActiveSceneViewModel, EditingElement.DocumentNode, "BrushRelativeTransform", EditingElement.BrushRelativeTransform.CloneCurrentValue(), newTransform.TransformGroup.CloneCurrentValue()));

                        _lastMove = delta;
                    }
                }
            }
        }

        /// <summary>
        /// Each axis scales by the ratio of the pointer's distance from the anchor now to its
        /// distance at the start. For example, a BottomRight drag anchored at (0,0) from (1,1) to
        /// (1.2,0.9) gives (1.2,0.9). With the aspect locked both become 1.2, each keeping its own
        /// sign. A start distance near zero leaves that axis at 1.
        /// </summary>
        private void UpdateScale()
        {
            // Note that we have to use references and recompute every time since the offsets keep changing as the scale happens
            Vector scale = new Vector(1,1);
            if ( _constrainAspectRatio )
            {
                // With the aspect locked, an axis the handle does not drive stays 0, so the
                // maximum below takes the driven axis. Without the lock it stays 1.
                scale.X = scale.Y = 0;
            }

            if ( _activeHandle != CropHandleHitResult.Top && _activeHandle != CropHandleHitResult.Bottom )
            {
                double hdelta = _dragStartPosition.X - _currentCenter.X;
                if (Math.Abs(hdelta) < 0.000001)
                    scale.X = 1.0;
                else
                    scale.X = (_dragCurrentPosition.X - _currentCenter.X)/hdelta;
            }
            if ( _activeHandle != CropHandleHitResult.Left && _activeHandle != CropHandleHitResult.Right )
            {
                double vdelta = _dragStartPosition.Y - _currentCenter.Y;
                if (Math.Abs(vdelta) < 0.000001)
                    scale.Y = 1.0;
                else
                    scale.Y = (_dragCurrentPosition.Y - _currentCenter.Y)/vdelta;
            }


            if (_constrainAspectRatio)
            {
                double newScale = Math.Max(Math.Abs(scale.X), Math.Abs(scale.Y));
                scale.X = scale.X < 0 ? -newScale : newScale;
                scale.Y = scale.Y < 0 ? -newScale : newScale;
            }
      
            // Both composites come from the press-time transform, so each step replaces the last
            // one rather than adding to it. The first is read only for its centre.
            CompositeTransform newTransform = new CompositeTransform(_initialBrushTransform as TransformGroup);

            CompositeTransform currentTransform = new CompositeTransform(_initialBrushTransform as TransformGroup);

              // Now, we need to do this all in our initial brush space
            TransformHelper.UpdateCenter(currentTransform, new Point(newTransform.CenterX, newTransform.CenterY));
            TransformHelper.ApplyScale(currentTransform, scale, new Point(currentTransform.CenterX, currentTransform.CenterY), _currentCenter);

            EditTransaction.AddUndoUnit(new PropertyDictionaryChangeUndoUnit(ActiveSceneViewModel, EditingElement.DocumentNode, "BrushRelativeTransform", EditingElement.BrushRelativeTransform.CloneCurrentValue(), currentTransform.TransformGroup.CloneCurrentValue()));
        }

        /// <summary>
        /// This is null whenever nothing croppable is selected, and the button, hover and move
        /// paths check it first.
        /// </summary>
        public ImageElement EditingElement { get; set; }

        /// <summary>
        /// The base view is cast with as, so this is null when the active view is not a PrintView.
        /// </summary>
        public PrintView ActiveView
        {
            get { return base.ActiveView as PrintView; }
        }

        public PrintViewModel ActiveSceneViewModel
        {
            get { return base.ActiveSceneViewModel as PrintViewModel; }
        }

        private HandleHelper _handleHelper;
        /// <summary>
        /// This is the brush transform at press time, and each UpdateScale starts over from it.
        /// </summary>
        private Transform _initialBrushTransform;
        /// <summary>
        /// This maps root coordinates to brush unit space and is fixed for the length of one scale
        /// drag.
        /// </summary>
        private Matrix _initialRootToBrushMatrix;

        private Point _dragStartPosition;
        private Point _dragCurrentPosition;
        private bool _constrainAspectRatio;
        private bool _scaleAroundCenter;
        private bool _isConstraining;

        /// <summary>
        /// This is the scale anchor in brush unit space, set by UpdateCenter.
        /// </summary>
        private Point _currentCenter;

        private CropHandleHitResult _activeHandle;
        /// <summary>
        /// This is the part of the move delta already written into the brush translation.
        /// </summary>
        private Vector _lastMove;
    }
}
