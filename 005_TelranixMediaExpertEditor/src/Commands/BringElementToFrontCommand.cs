using System;
using Telranix.MediaExpert.Editor.Helpers;
using Telranix.MediaExpert.Editor.Properties;

namespace Telranix.MediaExpert.Editor.Commands
{
	/// <summary>
	/// Move element to the front of the document
	/// </summary>
	public sealed class BringElementToFrontCommand : EditorContextCommand
	{
		#region Behavior

		///<summary>
		///Gets whether the given parameters allow us to execute the command. 
		///</summary>
		protected override bool CanExecuteOverride(object parameter)
		{
			int index;
			var element = EditorContext.Designer.SelectedElements.SingleOrNothing();
			// Enabled only for a single selected element for which the helper finds a group
			// further forward.
			return element != null && DocumentHelper.GetBringForwardGroup(element, out index) != null;
		}

		/// <summary>
		/// Apply Bring Element To Front Command
		/// </summary>
		protected override void OnExecute(object parameter)
		{
			var element = EditorContext.Designer.SelectedElements.SingleOrNothing();
			var rootElement = element.FindLogicalParent<RootElement>();

			CreateUndo(Resources.BringToFront);

			// Index 0 is the front. A direct child of the root is reordered in place; an element
			// inside a group is moved out to the front of the root.
			if (element.LogicalParent == rootElement)
			{
				var index = rootElement.Children.IndexOf(element);
				rootElement.Children.Move(index, 0);
			}

			else
			{
				DocumentHelper.MoveElementToGroup(element, rootElement, 0);
			}

			// The element is reselected after the move.
			element.IsSelected = true;
		}

		#endregion Behavior
	}
}
