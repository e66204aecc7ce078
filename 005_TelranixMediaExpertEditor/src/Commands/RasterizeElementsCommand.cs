/*
 * Rasterizes elements in whichever designer is attached, preferring the document designer over the
 * mask designer. The command is enabled only when a designer is attached and the selection holds
 * fewer than two elements, or holds elements that share one ElementGroup parent at consecutive
 * child indices. With no selection, all root children are rasterized; with no children, nothing
 * happens.
 */
namespace Telranix.MediaExpert.Editor.Commands {
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using Telranix.MediaExpert.Editor;
    using Telranix.MediaExpert.Editor.Helpers;

    public class RasterizeElementsCommand : EditorContextCommand {
        private static bool AreSelectedElementsContiuous(RootElement element) {
            if (element.SelectedElements.Count < 2) {
                return true;
            }

            ElementGroup parent = null;
            var indices = new List<int>();
            ReadOnlyCollection<ElementBase> elements = element.SelectedElements;

            for (var i = elements.Count - 1; i > -1; i--) {
                var item = elements[i];
                var group = item.LogicalParent as ElementGroup;

                // An element whose parent isn't an ElementGroup fails the check at once.
                if (group == null) {
                    return false;
                }

                indices.Add(group.Children.IndexOf((ElementBase) item));

                if (parent == null) {
                    parent = group;
                }
                else if (parent != group) {
                    return false;
                }
            }

            indices.Sort();

            // Counting down from the largest sorted index, each earlier index must be exactly one
            // less: 3,4,5 passes, while 3,5 fails because 5 minus 1 is 4.
            var startIndex = indices[indices.Count - 1];

            for (var i = indices.Count - 2; i > -1; i--) {
                if (--startIndex != indices[i]) {
                    return false;
                }
            }

            return true;
        }

        protected override bool CanExecuteOverride(object parameter) {
            var designer = GetAttachedDesigner();

            return designer != null && AreSelectedElementsContiuous(designer.RootElement);
        }

        private static Designer GetAttachedDesigner() {
            if (!DocumentDesigner.Current.IsAttached) {
                if (!MaskDesigner.Current.IsAttached) {
                    return null;
                }

                return MaskDesigner.Current;
            }

            return DocumentDesigner.Current;
        }

        protected override void OnExecute(object parameter) {
            var designer = GetAttachedDesigner();
            var root = designer.RootElement;
            var elements = root.SelectedElements;

            if (root.SelectedElements.Count == 0) {
                if (root.Children.Count == 0) {
                    return;
                }

                // The children are copied to an array first, so the collection passed on does not
                // follow later changes to root.Children.
                elements = new ReadOnlyCollection<ElementBase>(root.Children.ToArray());
            }

            // Undo is recorded only when there is something to rasterize.
            CreateUndo(Properties.Resources.Rasterize);
            DocumentHelper.Rasterize(elements, designer);
        }
    }
}
