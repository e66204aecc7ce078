using Telranix.MediaExpert.Editor.Helpers;
using Telranix.MediaExpert.Editor.Properties;

namespace Telranix.MediaExpert.Editor.Commands
{
	/// <summary>
	/// Move element up compared to elements on the same level
	/// </summary>
	public sealed class BringElementForwardCommand : EditorContextCommand
	{
		#region Behavior

		///<summary>
		///Gets whether the given parameters allow us to execute the command. 
		///</summary>
		protected override bool CanExecuteOverride(object parameter)
		{
			int index;
			var element = EditorContext.Designer.SelectedElements.SingleOrNothing();
			return element != null && DocumentHelper.GetBringForwardGroup(element, out index) != null;
		}

		/// <summary>
		/// Apply Bring Element Forward Command
		/// </summary>
		protected override void OnExecute(object parameter)
		{
			int index;
			var element = EditorContext.Designer.SelectedElements.SingleOrNothing();
			// The helper returns both the target group and the position to use in it.
			var parentGroup = DocumentHelper.GetBringForwardGroup(element, out index);

			CreateUndo(Resources.BringForward);

			if (parentGroup == element.LogicalParent)
			{
				// Within the same parent, the item at index + 1 is moved to index. Otherwise the
				// element is moved into the other group at index.
				parentGroup.Children.Move(index + 1, index);
			}

			else
			{
				DocumentHelper.MoveElementToGroup(element, parentGroup, index);
			}

			element.IsSelected = true;
		}

		#endregion Behavior
	}
}
