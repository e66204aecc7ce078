/*
 * Adds a new shape element: if the selection layer holds anything, it hands off to a shared
 * resource command and stops; otherwise it adds, selected, a rectangle path covering the whole
 * rendered document.
 */
namespace Telranix.MediaExpert.Editor.Commands {
    using System.Windows;
    using System.Windows.Media;
    using System.Windows.Shapes;

    public sealed class CreateAutoShapeCommand : EditorContextCommand {
        protected override void OnExecute(object parameter) {
            if (this.EditorContext.Document.SelectionLayer.Children.Count > 0) {
                // If the resource is missing or isn't an EditorContextCommand, the cast yields
                // null and the command does nothing.
                var command = Application.Current.FindResource("ShapeFromSelectionCommand") as EditorContextCommand;
                if (command == null) {
                    return;
                }

                command.Execute(null);

                return;
            }

            var documentSize = this.EditorContext.Document.Output.RenderSize;
            var path = new Path {
                Data = new RectangleGeometry(new Rect(documentSize)),
                Stretch = Stretch.Fill
            };

            var designer = DocumentDesigner.Current;
            var element = designer.CreateElement(path);

            element.IsSelected = true;

            designer.AddElement(element);
        }
    }
}
