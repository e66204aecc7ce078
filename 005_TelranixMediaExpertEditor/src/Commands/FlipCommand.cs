/*
 * Mirrors content horizontally or vertically through two matching commands. Each records an undo
 * step. If elements are selected, it flips each one in place by negating one scale axis of its
 * decomposed render transform. With nothing selected, it instead scales each Element visited by
 * ForEachChildElement by -1 about a pivot derived from the page center and that element's size.
 * Transforms are replaced by new frozen MatrixTransforms rather than edited.
 */
namespace Telranix.MediaExpert.Editor.Commands {
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Media;
    using Properties;

    public class FlipHorizontalCommand : EditorContextCommand {
        public FlipHorizontalCommand() {
            DisplayInfo.SetDisplayName(this, Resources.FlipHorizontal);
        }

        protected override void OnExecute(object parameter) {
            CreateUndo(Resources.FlipHorizontal);

            var elements = this.EditorContext.SelectedElements;

            // An empty selection flips the page instead of doing nothing.
            if (elements.Count != 0) {
                FlipElements(elements);
            }
            else {
                FlipPage(this.EditorContext.Document);
            }
        }

        private static void FlipElements(IEnumerable<ElementBase> elements) {
            foreach (ElementBase element in elements) {
                // A null render transform counts as identity, so elements that were never
                // transformed flip too.
                var transform = element.RenderTransform ?? Transform.Identity;
                var decomposition = new CanonicalDecomposition(transform.Value);
                decomposition.ScaleX *= -1;
                // Mirroring reverses the direction of rotation, so the angle is adjusted along
                // with the scale; both flip directions use the same adjustment.
                decomposition.RotationAngle = Helpers.FrameworkElementHelper.FlipAngleVertically(decomposition.RotationAngle);
                var result = new MatrixTransform(decomposition.Value);
                // Frozen, so the transform can't be changed later; the next flip builds a new one.
                result.Freeze();
                element.RenderTransform = result;
            }
        }

        private static void FlipPage(RootElement document) {
            // Page center in document space: (100,50) for a 200x100 page.
            var pageCenter = new Point(document.Output.RenderSize.Width / 2, document.Output.RenderSize.Height / 2);
            document.ForEachChildElement(e => {
                                             var element = e as Element;

                                             if (element == null) {
                                                 return;
                                             }

                                             var s = element.Output.RenderSize;
                                             var @delta = new Point(s.Width / 2, element.Output.RenderSize.Height / 2);
                                             // The pivot is the page center minus half the
                                             // element's size: a 40x20 element on a 200x100 page
                                             // pivots at (80,40).
                                             var elementCenter = new Point(pageCenter.X - @delta.X, pageCenter.Y - @delta.Y);
                                             var transform = element.RenderTransform ?? Transform.Identity;
                                             var matrix = transform.Value;
                                             var helper = Matrix.Identity;

                                             // Appended after the existing transform, so the pivot
                                             // lies in the space that transform maps into; with
                                             // pivot x 80, an x maps to 160 - x.
                                             helper.ScaleAt(-1, 1, elementCenter.X, elementCenter.Y);
                                             matrix.Append(helper);

                                             var result = new MatrixTransform(matrix);

                                             result.Freeze();
                                             element.RenderTransform = result;
                                         });
        }
    }

    public class FlipVerticalCommand : EditorContextCommand {
        public FlipVerticalCommand() {
            DisplayInfo.SetDisplayName(this, Resources.FlipVertical);
        }

        protected override void OnExecute(object parameter) {
            CreateUndo(Resources.FlipVertical);

            var elements = this.EditorContext.SelectedElements;

            if (elements.Count != 0) {
                FlipElements(elements);
            }
            else {
                FlipPage(this.EditorContext.Document);
            }
        }

        private static void FlipElements(IEnumerable<ElementBase> elements) {
            foreach (ElementBase element in elements) {
                var transform = element.RenderTransform ?? Transform.Identity;
                var decomposition = new CanonicalDecomposition(transform.Value);
                // ScaleY is negated here; the rotation adjustment is the same one the horizontal
                // flip uses.
                decomposition.ScaleY *= -1;
                decomposition.RotationAngle = Helpers.FrameworkElementHelper.FlipAngleVertically(decomposition.RotationAngle);
                var result = new MatrixTransform(decomposition.Value);
                result.Freeze();
                element.RenderTransform = result;
            }
        }

        private static void FlipPage(RootElement document) {
            var pageCenter = new Point(document.Output.RenderSize.Width / 2, document.Output.RenderSize.Height / 2);
            document.ForEachChildElement(e => {
                                             var element = e as Element;

                                             if (element == null) {
                                                 return;
                                             }

                                             var s = element.Output.RenderSize;
                                             var @delta = new Point(s.Width / 2, element.Output.RenderSize.Height / 2);
                                             var elementCenter = new Point(pageCenter.X - @delta.X, pageCenter.Y - @delta.Y);
                                             var transform = element.RenderTransform ?? Transform.Identity;
                                             var matrix = transform.Value;
                                             var helper = Matrix.Identity;

                                             // Same pivot as the horizontal page flip, but scaling
                                             // Y: for a 40x20 element on a 200x100 page, a y maps
                                             // to 80 - y.
                                             helper.ScaleAt(1, -1, elementCenter.X, elementCenter.Y);
                                             matrix.Append(helper);

                                             var result = new MatrixTransform(matrix);

                                             result.Freeze();
                                             element.RenderTransform = result;
                                         });
        }
    }
}
