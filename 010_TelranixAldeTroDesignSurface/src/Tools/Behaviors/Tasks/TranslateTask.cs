/*
 * Moves the editing element set by dragging the pointer. Button-down captures the pointer, the
 * element's translation, the set's shared render-transform translation and its bounds. Each drag
 * rebuilds the full offset from those start values instead of adding increments. The offset is
 * then snapped, optionally locked to one axis, and written both to the element transform and to
 * the shared transform. When the click ends without a drag, selection is handled instead: the
 * first click on an unedited text element enters text editing, repeated clicks step through
 * stacked elements, and other clicks change the primary selection.
 */
using System;
using System.Windows;
using System.Collections.Generic;
using Telranix.DesignSurface;
using Telranix.DesignSurface.Tools;
using Telranix.AldeTro.DesignSurface.ViewModels;

namespace Telranix.AldeTro.DesignSurface.Tools.Behaviors.Tasks {
  public class TranslateTask : TransformTask {
    #region fields

    private Point _dragStartPosition;
    private Point _dragCurrentPosition;
    private bool _isConstraining;

    /// <summary>
    /// Start values captured in OnButtonDown; every later delta is applied to these, never to the
    /// current values.
    /// </summary>
    private Vector _startTranslation;
    /// <summary>
    /// Last delta that was applied; reset to zero on button down, so a zero delta does not trigger
    /// an update.
    /// </summary>
    private Vector _lastMove;

    private Rect _startSharedBoundsInParent;

    private Vector _startSharedTranslation;
    internal Point _lastMousePosition;

    internal int _clickIndex;

    #endregion

    #region construction

    public TranslateTask(ToolBehaviorContext ctx)
        : base(ctx) {
    }

    #endregion

    #region Task protocol

    protected virtual void Initialize() {
    }

    /// <summary>
    /// Initialize runs after the start state is captured, so overrides can read it.
    /// </summary>
    protected override bool OnButtonDown(Point pointerPosition) {
      _dragStartPosition = pointerPosition;
      _lastMove = new Vector(0, 0);
      _startTranslation = new Vector(EditingElement.TranslateX, EditingElement.TranslateY);
      _startSharedTranslation = new Vector(EditingElementSet.RenderTransform.TranslateX, EditingElementSet.RenderTransform.TranslateY);
      _startSharedBoundsInParent = EditingElementSet.GetBoundsInAdornerLayer();
      Initialize();
      return true;
    }

    protected override void OnDrag(Point dragStartPosition, Point dragCurrentPosition) {
      _dragCurrentPosition = dragCurrentPosition;
      _isConstraining = IsShiftDown;
      // this also takes care of snapping by changing vector
      UpdateTranslation();
    }

    /// <summary>
    /// Keeps only the larger component, e.g. (10,-4) becomes (10,0). On a tie such as (3,3), X is
    /// zeroed and (0,3) is kept.
    /// </summary>
    private Vector ConstrainDeltaToAxis(Vector delta) {
      Vector result = delta;
      if (Math.Abs(delta.X) > Math.Abs(delta.Y)) {
        result.Y = 0;
      } else {
        result.X = 0;
      }
      return result;
    }

    private void UpdateTranslation() {
      // delta expressed in window coordinate system
      Vector delta = _dragCurrentPosition - _dragStartPosition;

      // apply snapping
      if (!ToolBehaviorContext.SnappingEngine.IsStarted) {
        // The snapping engine is started once per drag, on the first move, with every element of
        // the set as snap candidates.
        var snapRects = new List<SceneElement>();
        foreach (SceneElement e in EditingElementSet.Elements) {
          snapRects.Add(e);
        }
        ToolBehaviorContext.SnappingEngine.Start(ToolBehaviorContext, EditingElement, snapRects);
      }

      // The shared start bounds are offset by the raw delta, e.g. x 100 moved by 37 becomes 137,
      // and the vector SnapRect returns is added to delta. The axis constraint applies after
      // snapping, so it can drop a snapped component.
      Rect newBounds = _startSharedBoundsInParent;
      newBounds.Offset(delta);
      Vector snapped = ToolBehaviorContext.SnappingEngine.SnapRect(newBounds, EdgeFlags.All);
      delta += snapped;

      if (_isConstraining) {
        delta = ConstrainDeltaToAxis(delta);
      }

      // Skips writes when the delta is unchanged. While Alt is held nothing is applied and
      // _lastMove keeps its old value, so the next move without Alt applies the current delta.
      if (delta != _lastMove && !IsAltDown) {
        ApplyTranslation(delta);
        EditingElementSet.RenderTransform.TranslateX = _startSharedTranslation.X + delta.X;
        EditingElementSet.RenderTransform.TranslateY = _startSharedTranslation.Y + delta.Y;
        EditingElementSet.OnTrackerChanged();
        _lastMove = delta;
      }
    }

    /// <summary>
    /// The virtual hook through which subclasses can redirect how the element itself receives the
    /// move; the shared render transform is updated separately by the caller.
    /// </summary>
    protected virtual void ApplyTranslation(Vector delta) {
      var targetTransform = new CompositeTransform();
      targetTransform.TranslateX = _startTranslation.X + delta.X;
      targetTransform.TranslateY = _startTranslation.Y + delta.Y;
      UpdateElementTransform(EditingElement, targetTransform, TransformFlags.Translate);
    }

    public override string UndoUnitString {
      get { return StringTable.UndoUnit_Translate; }
    }

    protected override bool OnClickEnd(Point pointerPosition, int clickCount) {
      var textElement = ActiveView.GetSelectableElementAtPoint(pointerPosition, true) as RichTextElement;
      if (_clickIndex == 1 && textElement != null && !textElement.IsEditing) {
        ActiveSceneViewModel.ElementSelectionSet.SetSelection(textElement);
        textElement.IsEditing = true;
      } else if (_clickIndex > 0 && ActiveSceneViewModel.ElementSelectionSet.Count == 1) {
        var elts = ActiveView.GetElementsAtPoint(pointerPosition);
        if (elts != null && elts.Count >= 2) {
          var except = new List<SceneElement>();
          var flip = _clickIndex % elts.Count;
          for (int i = 0; i < flip; i++) {
            if (i < elts.Count) {
              except.Add(elts[i]);
            }
          }
          var elt = ActiveView.GetSelectableElementAtPoint(pointerPosition, true, except);
          ActiveSceneViewModel.ElementSelectionSet.SetSelection(elt);
        }
      } else {
        var el = ActiveView.GetSelectableElementAtPoint(pointerPosition, true);
        // Clicking an element already in the selection keeps the selection and passes el as the
        // second argument when it is not yet primary. Clicking empty space (el null) leaves the
        // selection untouched.
        if (ActiveSceneViewModel.ElementSelectionSet.Selection.Contains(el)) {
          if (ActiveSceneViewModel.ElementSelectionSet.PrimarySelection != el) {
            ActiveSceneViewModel.ElementSelectionSet.SetSelection(ActiveSceneViewModel.ElementSelectionSet.Selection, el);
          }
        } else if (el != null) {
          ActiveSceneViewModel.ElementSelectionSet.SetSelection(el);
        }
      }
      return base.OnClickEnd(pointerPosition, clickCount);
    }
    #endregion
  }
}
