using System;
using Telranix.MediaExpert.Editor.Properties;

namespace Telranix.MediaExpert.Editor.Commands
{
	/// <summary>
	/// Move element down compared to elements on the same level
	/// </summary>
	public sealed class MoveElementDownCommand : EditorContextCommand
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
			// The last child cannot move further down. A higher index is further back, so index 2
			// of 5 moves to 3.
			if (index == parentGroup.Children.Count - 1)
				return false;

			return true;
		}

		/// <summary>
		/// Apply Move Element Down Command
		/// </summary>
		protected override void OnExecute(object parameter)
		{
			var element = EditorContext.Designer.SelectedElements.SingleOrNothing();
			var parentGroup = (ElementGroup)element.LogicalParent;
			var index = parentGroup.Children.IndexOf(element);

			CreateUndo(Resources.MoveDown);
			parentGroup.Children.Move(index, index + 1);

			element.IsSelected = true;
		}

		#endregion Behavior
	}
}
