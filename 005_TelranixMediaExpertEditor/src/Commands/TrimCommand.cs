using System.Windows;
using Telranix.MediaExpert.Editor.Properties;

namespace Telranix.MediaExpert.Editor.Commands
{
	/// <summary>
	/// Remove everything outside the current selection
	/// </summary>
	public sealed class TrimCommand : EditorContextCommand
	{
		#region Behavior

		///<summary>
		///Gets whether the given parameters allow us to execute the command. 
		///</summary>
		protected override bool CanExecuteOverride(object parameter)
		{
			// Enabled only when the selection layer holds at least one shape.
			return this.EditorContext.Document.SelectionLayer.Children.Count > 0;
		}

		protected override void OnExecute(object parameter)
		{
			// The undo point is recorded before both the invert and the delete run.
			CreateUndo(Resources.Trim);

			// Invert selection
			var invertSelectionCommand = Application.Current.FindResource("InvertSelectionCommand") as System.Windows.Input.ICommand;

			if (invertSelectionCommand != null)
				invertSelectionCommand.Execute(null);

			// Delete selection
			var deleteCommand = Application.Current.FindResource("DeleteCommand") as DeleteCommand;

			if (deleteCommand == null)
				return;

			// The flag is set only for this one delete and reset straight after, so other uses of
			// the shared command keep the default.
			deleteCommand.IgnoreOutsideBounds = true;
			deleteCommand.Execute(null);
			deleteCommand.IgnoreOutsideBounds = false;
		}

		#endregion Behavior
	}
}
