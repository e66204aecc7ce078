using System;
using Telranix.MediaExpert.Editor.Properties;

namespace Telranix.MediaExpert.Editor.Commands
{
	/// <summary>
	/// Move element up compared to elements on the same level
	/// </summary>
	public sealed class MoveElementUpCommand : EditorContextCommand
	{
		#region Behavior

		///<summary>
		///Gets whether the given parameters allow us to execute the command. 
		///</summary>
		protected override bool CanExecuteOverride(object parameter)
		{
			if (!base.CanExecuteOverride(parameter))
				return false;

			var element = EditorContext.Designer.SelectedElements.SingleOrNothing();
			if (element == null)
				return false;
		    // The logical parent is assumed to be an ElementGroup; the cast throws otherwise.
		    var parentGroup = (ElementGroup) element.LogicalParent;
			var index = parentGroup.Children.IndexOf(element);
			// The first child (index 0) cannot move up, and neither can an element not found (-1).
			if (index <= 0)
				return false;

			return true;
		}

		/// <summary>
		/// Apply Move Element Up Command
		/// </summary>
		protected override void OnExecute(object parameter)
		{
			var element = EditorContext.Designer.SelectedElements.SingleOrNothing();
			var parentGroup = (ElementGroup)element.LogicalParent;
			var index = parentGroup.Children.IndexOf(element);

			CreateUndo(Resources.MoveDown);
			// A lower index is further forward, so index 3 moves to 2.
			parentGroup.Children.Move(index, index - 1);

			element.IsSelected = true;
		}

		#endregion Behavior
	}
}
