using System.Linq;
using System.Windows;
using System.Windows.Shapes;
using Telranix.MediaExpert.Editor.Properties;

namespace Telranix.MediaExpert.Editor.Commands
{
	/// <summary>
	/// Create shapes from the current selection
	/// </summary>
	public sealed class ShapeFromSelectionCommand : EditorContextCommand
	{
		#region Behavior

		///<summary>
		///Gets whether the given parameters allow us to execute the command. 
		///</summary>
		protected override bool CanExecuteOverride(object parameter)
		{
			// Enabled only while the selection layer is active and at least one shape is selected.
			return this.EditorContext.Designer is SelectionDesigner && this.EditorContext.Designer.SelectedElements.Count > 0;
		}

		/// <summary>
		/// Apply Shape From Selection Command
		/// </summary>
		protected override void OnExecute(object parameter)
		{
			// One undo point covers every shape created in the loop below.
			CreateUndo(Resources.ShapeFromSelection);
			var selected = EditorContext.SelectedElements;

			// Switch back to the document layer to build our shape there.
			var designer = DocumentDesigner.Current;

			foreach (var e in selected)
			{
				// The cloned geometry and copied transform make each new document shape match its
				// selection outline in place.
				var data = e.Geometry.Clone();
				var shape = new Path { Data = data };
				var newElement = designer.CreateElement(shape);
				newElement.RenderTransform = e.RenderTransform;
				designer.AddElement(newElement, Resources.ShapeDisplayName);
				// New shapes are selected so they remain the selection once the document designer
				// becomes active.
				newElement.IsSelected = true;
			}

			// Unselect selected elements in selection desginer.
			SelectionDesigner.Current.ClearSelection();

			// Unselect all elements in selection designer.
			EditorContext.Designer.UnselectAll();
			EditorContext.Designer = designer;
		}

		#endregion Behavior
	}
}
