/*
 * Deletes either the pixels under the current selection or whole selected elements. With a
 * non-empty selection geometry and a non-empty document, the region is hidden rather than removed:
 * the geometry is clipped to the target element, turned into a mask element placed in that
 * element's space and added to an opacity effect on it, then a shader preview is applied.
 * Otherwise the designer's selected elements are removed. The selection layer is cleared
 * afterwards in both cases, and availability is re-checked whenever effect editing starts or
 * stops.
 */
namespace Telranix.MediaExpert.Editor.Commands {
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Media.Effects;
    using Telranix.MediaExpert.Editor.Controls;
    using Telranix.MediaExpert.Editor.Effects;
    using Telranix.MediaExpert.Editor.Helpers;
    using Properties;

    public class DeleteCommand : EditorContextCommand {
        /// <summary>
        /// When set, passed to CreateMask as its ignore-outside-bounds flag.
        /// </summary>
        internal bool IgnoreOutsideBounds;

        /// <summary>
        /// Kept in a field so the subscribed delegate stays referenced as long as the command does.
        /// </summary>
        private readonly ValueChangedEventHandler<bool> _handleIsEditingEffectChanged;

        public DeleteCommand() {
            _handleIsEditingEffectChanged = HandleIsEditingEffectChanged;
            DecoratorContext.Current.WeakIsEditingEffectChanged += _handleIsEditingEffectChanged;
        }

        protected override bool CanExecuteOverride(object parameter) {
            var hasElement = this.EditorContext.SelectedElements.Count > 0 || this.EditorContext.Document.SelectionLayer.Children.Count > 0;
            // Deleting is blocked only while an effect is being edited in a DocumentDesigner;
            // other designers may still delete.
            var canExecute = !DecoratorContext.Current.IsEditingEffect || !(this.EditorContext.Designer is DocumentDesigner);

            return hasElement && canExecute;
        }

        private void HandleIsEditingEffectChanged(object sender, ValueChangedEventArgs<bool> e) {
            InvalidateCommand();
        }

        protected override void OnExecute(object parameter) {
            CreateUndo(Resources.Delete);

            var document = this.EditorContext.Document;
            var selection = document.SelectionLayer;
            var geometry = selection.GetUnifiedGeometry();

            // An empty selection geometry or a document without children falls through to removing
            // whole elements.
            if (!geometry.IsEmpty() && document.Children.Count > 0) {
                var insert = DocumentHelper.GetEffectInsertElement(document);
                ElementBase element;

                // When the insert target is the document itself, its decorator is dropped and its
                // contents are grouped, giving the mask an element to attach to.
                if (insert is Document) {
                    document.Decorator = null;
                    element = DocumentHelper.GroupDocument(document);
                }
                else {
                    element = insert;
                }

                element.Output.EnsureArrangeInfinity();

                var elementToDocument = (Transform) element.Output.TransformToVisual(document.Output);
                // A null transform falls back to an identity matrix.
                var elementToDocumentMatrix = elementToDocument == null ? Matrix.Identity : elementToDocument.Value;

                var bounds = element.Output.RenderSize;
                // The element's box grows by one unit on each side: a 100x50 element gives the
                // rect (-1,-1,102,52), then mapped into document space.
                var elementBounds = new RectangleGeometry(new Rect(-1, -1, bounds.Width + 2, bounds.Height + 2)) { Transform = elementToDocument };

                // Clipping keeps only the part of the selection that overlaps the element.
                geometry = new CombinedGeometry(GeometryCombineMode.Intersect, geometry, elementBounds);

                var rect = geometry.Bounds;

                // A snapshot of the element is held while its effects change; it is cleared again
                // after the new shader is captured below.
                element.ContentPresenter.TemporaryBitmap = BitmapSourceHelper.Rasterize(element, (Geometry) null, 96, 96, null);
                element.IsEffectTransitionEnabled = false;

                // A null mask source skips all masking, but the undo step and the clearing of the
                // selection still happen.
                var source = selection.CreateMask(geometry, IgnoreOutsideBounds);

                if (source != null) {
                    var mask = DocumentHelper.CreateElement(source);

                    mask.Output.EnsureArrangeInfinity();

                    // Inverted so it maps document coordinates into the element's space.
                    elementToDocumentMatrix.Invert();

                    bounds = mask.Output.RenderSize;
                    // Applied in order: shift by rect's origin plus half the mask size, map
                    // through the inverted matrix, then shift back by half the mask size. With an
                    // identity matrix, rect at (30,40) and a 20x10 mask net out to (30,40).
                    elementToDocumentMatrix.TranslatePrepend(rect.X + bounds.Width / 2, rect.Y + bounds.Height / 2);
                    elementToDocumentMatrix.Translate(-bounds.Width / 2, -bounds.Height / 2);

                    var elementToDocumentTransform = new MatrixTransform(elementToDocumentMatrix);

                    elementToDocumentTransform.Freeze();
                    mask.RenderTransform = elementToDocumentTransform;

                    OpacityEffect opacity = null;
                    Mask m = null;

                    var group = element.Decorator as DecoratorGroup;

                    // The last decorator is reused only if it is a visible, non-inverted opacity
                    // effect at full transition level; the new mask then joins any earlier ones,
                    // and otherwise a new opacity effect is added.
                    if (group != null && group.Children.Count > 0) {
                        opacity = group.Children[group.Children.Count - 1] as OpacityEffect;

                        if (opacity != null && !opacity.IsMaskInverted && opacity.IsVisible && opacity.TransitionLevel == 1d) {
                            m = opacity.Mask;

                            if (m == null) {
                                opacity.Mask = m = new Mask();
                            }

                            m.Children.Add(mask);
                        }
                    }

                    if (m == null) {
                        m = new Mask { Children = { mask } };
                        opacity = new OpacityEffect {
                            Mask = m
                        };

                        element.AddDecorator(opacity);
                    }

                    // With several masks, all of them are merged into one bitmap covering the
                    // union of their bounds, and the new mask element is reused to hold it,
                    // leaving a single child; the cast requires that element to wrap a
                    // VirtualImage.
                    if (m.Children.Count > 1) {
                        m.UpdateBounds();

                        if (m.Geometry != null) {
                            rect.Union(m.Geometry.Bounds);
                        }

                        var bitmap = BitmapSourceHelper.Rasterize(m, rect, 96, 96);

                        m.Children.Clear();

                        // The merged bitmap starts at rect's origin, so this translation replaces
                        // the matrix placement set earlier.
                        var translateTransform = new TranslateTransform(rect.X, rect.Y);

                        translateTransform.Freeze();

                        ((VirtualImage) mask.Child).BitmapCached = new BitmapCached(bitmap);
                        mask.RenderTransform = translateTransform;
                        m.Children.Add(mask);
                    }

                    // Rasterizing mode is on only around the shader capture.
                    m.MakeIsRasterizing(true);

                    element.ContentPresenter.Effect = new OpacityShader {
                        Mask = new VisualBrush(m.Output)
                    };

                    element.ContentPresenter.IsEffectTransitionEnabled = true;
                    element.ContentPresenter.CaptureRasterize(true);
                    element.ContentPresenter.TemporaryBitmap = null;

                    m.MakeIsRasterizing(false);
                }
            }
            else {
                // Without selection geometry, the designer's selected elements are removed whole.
                var elements = this.EditorContext.Designer.SelectedElements;

                foreach (var element in elements) {
                    DocumentHelper.RemoveElement(element);
                }
            }

            // Cleared in both branches, since the selected region has been used.
            selection.Children.Clear();
        }
    }
}
