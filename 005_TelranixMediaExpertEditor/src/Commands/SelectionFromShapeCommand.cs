using System.Linq;
using System.Windows;
using System.Windows.Shapes;
using Telranix.MediaExpert.Editor.Properties;

namespace Telranix.MediaExpert.Editor.Commands
{
	/// <summary>
	/// Create a selection from the selected shapes
	/// </summary>
	public sealed class SelectionFromShapeCommand : EditorContextCommand
	{
		#region Behavior

		///<summary>
		///Gets whether the given parameters allow us to execute the command. 
		///</summary>
		protected override bool CanExecuteOverride(object parameter)
		{
			// Enabled only while the document layer is active and at least one element is
			// selected.
			return this.EditorContext.Designer is DocumentDesigner && this.EditorContext.Designer.SelectedElements.Count > 0;
		}

		/// <summary>
		/// Apply Selection From Shape Command
		/// </summary>
		protected override void OnExecute(object parameter)
		{
			// The undo point is recorded before any copy is made, so one undo removes all the new
			// selection shapes together.
			CreateUndo(Resources.SelectionFromShape);
			var selected = EditorContext.SelectedElements;

			// Switch back to the selection layer to build our shape there.
			var designer = SelectionDesigner.Current;

			foreach (var e in selected)
			{
				// The geometry is cloned so the new path does not share its geometry object with
				// the source element.
				var data = e.Geometry.Clone();
				var shape = new Path { Data = data };
				var newElement = designer.CreateElement(shape);
				// Copying the transform keeps each copy at the same place and rotation as its
				// source.
				newElement.RenderTransform = e.RenderTransform;
				designer.AddElement(newElement, Resources.ShapeDisplayName);
			}

			// Unselect all elements in original designer before exiting.
			EditorContext.Designer.UnselectAll();
			// The active designer is switched last, after the source layer has been left with no
			// selection.
			EditorContext.Designer = designer;
		}

		#endregion Behavior
	}
}
