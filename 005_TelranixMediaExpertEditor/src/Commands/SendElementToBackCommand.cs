using System;
using System.Linq;
using Telranix.MediaExpert.Editor.Helpers;
using Telranix.MediaExpert.Editor.Properties;

namespace Telranix.MediaExpert.Editor.Commands
{
	/// <summary>
	/// Move element to the back of the document
	/// </summary>
	public sealed class SendElementToBackCommand : EditorContextCommand
	{
		#region Behavior

		///<summary>
		///Gets whether the given parameters allow us to execute the command. 
		///</summary>
		protected override bool CanExecuteOverride(object parameter)
		{
			int index;
			var element = EditorContext.Designer.SelectedElements.SingleOrNothing();
			return element != null && DocumentHelper.GetSendBackwardGroup(element, out index) != null;
		}

		/// <summary>
		/// Apply Send Element To Back Command
		/// </summary>
		protected override void OnExecute(object parameter)
		{
			var element = EditorContext.Designer.SelectedElements.SingleOrNothing();
			var rootElement = element.FindLogicalParent<RootElement>();

			CreateUndo(Resources.SendToBack);

			if (element.LogicalParent == rootElement)
			{
				var index = rootElement.Children.IndexOf(element);
				// The last index is the back, so with 4 children the element moves to index 3.
				rootElement.Children.Move(index, rootElement.Children.Count - 1);
			}

			else
			{
				// Inserting at Count places the element after every existing root child, at the
				// very back.
				DocumentHelper.MoveElementToGroup(element, rootElement, rootElement.Children.Count);
			}

			element.IsSelected = true;
		}

		#endregion Behavior
	}
}
