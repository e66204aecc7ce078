namespace Telranix.MediaExpert.Editor.Commands
{
	/// <summary>
	/// Command will select all elements in the document.
	/// </summary>
	public class SelectAllCommand : EditorContextCommand
	{
		#region Behavior

		/// <summary>
		/// Select all elements in the document.
		/// If no Document is defined, no element will be selected.
		/// </summary>
		/// <param name="parameter">Parameter passed to the command.</param>
		protected override void OnExecute(object parameter)
		{
			var designer = this.EditorContext.Designer;
			// With no designer there is nothing to select, so the command silently does nothing.
			if (designer != null)
			{
			    designer.RootElement.SelectAll();
			}
		}

		#endregion Behavior
	}
}
