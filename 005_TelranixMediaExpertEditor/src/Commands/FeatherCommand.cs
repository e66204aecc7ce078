/*
 * Adds a new Feather decorator to every selected element; an empty selection does nothing.
 */
namespace Telranix.MediaExpert.Editor.Commands {
    using Telranix.MediaExpert.Editor.Effects;
    using Telranix.MediaExpert.Editor.Helpers;

    public class FeatherCommand : EditorContextCommand {
        protected override void OnExecute(object parameter) {
            foreach (var element in this.EditorContext.SelectedElements) {
                element.AddDecorator(new Feather());
            }
        }
    }
}
