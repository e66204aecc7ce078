using Telranix.MediaExpert.Editor.Helpers;
using Telranix.MediaExpert.Editor.Properties;

namespace Telranix.MediaExpert.Editor.Commands
{
	/// <summary>
	/// Move element down compared to elements on the same level
	/// </summary>
	public sealed class SendElementBackwardCommand : EditorContextCommand
	{
		#region Behavior

		///<summary>
		///Gets whether the given parameters allow us to execute the command. 
		///</summary>
		protected override bool CanExecuteOverride(object parameter)
		{
			int index;
			var element = EditorContext.Designer.SelectedElements.SingleOrNothing();
			// Enabled only when the helper finds a group to send the single selected element back
			// into.
			return element != null && DocumentHelper.GetSendBackwardGroup(element, out index) != null;
		}

		/// <summary>
		/// Apply Send Element Backward Command
		/// </summary>
		protected override void OnExecute(object parameter)
		{
			int index;
			var element = EditorContext.Designer.SelectedElements.SingleOrNothing();
			var parentGroup = DocumentHelper.GetSendBackwardGroup(element, out index);

			CreateUndo(Resources.SendBackward);

			if (parentGroup == element.LogicalParent)
			{
				// Within the same parent, the item at index - 1 is moved to index. Otherwise the
				// element is moved into the other group at index.
				parentGroup.Children.Move(index - 1, index);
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
