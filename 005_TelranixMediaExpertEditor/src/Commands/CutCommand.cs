/*
 * Implements cut as copy followed by delete. Both steps are dependency properties bound by
 * resource reference to the CopyCommand and DeleteCommand resources, and execution records one
 * undo step before running them in that order.
 */
namespace Telranix.MediaExpert.Editor.Commands {
    using System.Windows;
    using System.Windows.Input;
    using Properties;

    public class CutCommand : EditorContextCommand {
        public static readonly DependencyProperty CopyCommandProperty = DependencyProperty.Register(
            "CopyCommand", typeof(ICommand), typeof(CutCommand), new UIPropertyMetadata(null));

        public static readonly DependencyProperty DeleteCommandProperty = DependencyProperty.Register(
            "DeleteCommand", typeof(ICommand), typeof(CutCommand), new UIPropertyMetadata(null));

        public CutCommand() {
            // SetResourceReference keeps each property tracking its resource, so replacing the
            // resource later changes which command runs.
            this.SetResourceReference(CopyCommandProperty, "CopyCommand");
            this.SetResourceReference(DeleteCommandProperty, "DeleteCommand");
        }

        protected override void OnExecute(object parameter) {
            CreateUndo(Resources.Cut);
            // Copy runs first so the content is captured before delete removes it; a property
            // whose resource never resolved is null, and calling it throws.
            this.CopyCommand.Execute(null);
            this.DeleteCommand.Execute(null);
        }

        public ICommand CopyCommand {
            get {
                return (ICommand) GetValue(CopyCommandProperty);
            }
            set {
                this.SetValue(CopyCommandProperty, value);
            }
        }

        public ICommand DeleteCommand {
            get {
                return (ICommand) GetValue(DeleteCommandProperty);
            }
            set {
                this.SetValue(DeleteCommandProperty, value);
            }
        }
    }
}
