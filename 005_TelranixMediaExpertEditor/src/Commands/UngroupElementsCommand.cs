/*
 * Ungroups a single selected ElementGroup, recording an undo step first and then selecting each of
 * the group's former children.
 */
using System.Linq;
using Telranix.MediaExpert.Editor.Helpers;

namespace Telranix.MediaExpert.Editor.Commands
{
	/// <summary>
	/// Ungroup elements
	/// </summary>
	public sealed class UngroupElementsCommand : EditorContextCommand
	{
		#region Initialization

		public UngroupElementsCommand()
		{
			DisplayInfo.SetDisplayName(this, Properties.Resources.UngroupElements);
		}

		#endregion Initialization

		#region Behavior

		///<summary>
		///Gets whether the given parameters allow us to execute the command. 
		///</summary>
		protected override bool CanExecuteOverride(object parameter)
		{
			var selectedElements = EditorContext.SelectedElements;

			// No selection, several selected elements, or one element that is not a group all
			// disable the command.
			return selectedElements.Count == 1 && selectedElements[0] is ElementGroup;
		}

		/// <summary>
		/// Apply UngroupElementCommand
		/// </summary>
		protected override void OnExecute(object parameter)
		{
			var element = (ElementGroup)EditorContext.SelectedElements[0];
			// The children are copied into an array first, so they are still known for reselection
			// after DocumentHelper.UngroupElements runs.
			var childrens = element.Children.ToArray();
			// The undo point is taken before the change, so undoing returns to the grouped state.
			CreateUndo(Properties.Resources.UngroupElements);
			DocumentHelper.UngroupElements(element);
			foreach (var elem in childrens)
				elem.IsSelected = true;
		}

		#endregion Behavior
	}
}
