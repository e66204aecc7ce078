/*
 * Groups the selected elements into a new, named group. The command is enabled only for at least
 * two selected elements that pass a shared-parent check. Execution records an undo step, groups
 * the elements under their common ElementGroup or the document, names the group with the next free
 * group name, and selects it.
 */
namespace Telranix.MediaExpert.Editor.Commands {
    using System.Linq;
    using Telranix.MediaExpert.Editor.Helpers;
    using Properties;

    public class GroupElementsCommand : EditorContextCommand {
        public GroupElementsCommand() {
            DisplayInfo.SetDisplayName(this, Resources.GroupElements);
        }

        protected override bool CanExecuteOverride(object parameter) {
            var context = this.EditorContext;
            var selection = context.SelectedElements;
            DocumentItem lastParent = null;
            var canExecute = true;

            // Walking from the last element, the first ElementGroup parent found becomes the
            // reference; elements before it whose parent isn't a group are not compared, and any
            // later mismatch, including a parent that isn't a group, disables the command.
            for (var i = selection.Count - 1; i > -1; i--) {
                var element = selection[i];

                if (lastParent == null) {
                    lastParent = element.LogicalParent as ElementGroup;
                }
                else {
                    var group = element.LogicalParent as ElementGroup;

                    if (group != lastParent) {
                        canExecute = false;
                        break;
                    }
                }
            }

            return context.SelectedElements.Count > 1 && canExecute;
        }

        protected override void OnExecute(object parameter) {
            CreateUndo(Resources.GroupElements);

            var context = this.EditorContext;
            var elements = context.SelectedElements.ToList();
            // SingleOrNothing reduces the distinct parents; a result that isn't an ElementGroup,
            // including null, falls back to the document.
            var parentElement = elements.Select(e => e.LogicalParent).Distinct().SingleOrNothing() as ElementGroup ?? context.Document;
            var group = DocumentHelper.GroupElements(elements, parentElement);
            // The next free name is looked up from the designer's root, using the group
            // display-name resource as the pattern.
            var name = DocumentHelper.GetNextElementName(context.Designer.RootElement, Resources.GroupDisplayName);

            DisplayInfo.SetDisplayName(group, name);

            group.IsSelected = true;
        }
    }
}
