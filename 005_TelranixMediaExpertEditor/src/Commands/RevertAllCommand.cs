using System;
using System.Diagnostics;
using Telranix.MediaExpert.Editor.Properties;

namespace Telranix.MediaExpert.Editor.Commands
{
	/// <summary>
	/// Command will revert all changes made in a document since its openning.
	/// </summary>
	public class RevertAllCommand : EditorContextCommand
	{
		/// <summary>
		/// The constructor hooks only the document present at creation; documents opened later are
		/// wired up in OnDocumentChanged.
		/// </summary>
		public RevertAllCommand()
		{
			var document = this.EditorContext.Document;
			if (document != null)
			{
				document.UndoService.CanUndoChanged += HandleCanUndoChanged;
			}
		}

		#region Behavior

		///<summary>
		///Gets whether the given parameters allow us to execute the command. 
		///</summary>
		protected override bool CanExecuteOverride(object parameter)
		{
			var document = this.EditorContext.Document;
			if (document == null)
				return false;
			var stack = document.UndoService.Stack;
			// Disabled when nothing can be undone, and also when the stack already sits at the
			// revert point, where executing would change nothing.
			return document.UndoService.CanUndo && stack.CurrentIndex != stack.RevertAllIndex;
		}

        protected override void OnDocumentChanged(Document oldDocument, Document newDocument)
        {
            base.OnDocumentChanged(oldDocument, newDocument);

            // Unhook the old document before hooking the new one, so a closed document no longer
            // refreshes this command.
            if (oldDocument != null)
                oldDocument.UndoService.CanUndoChanged -= HandleCanUndoChanged;
            if (newDocument != null)
                newDocument.UndoService.CanUndoChanged += HandleCanUndoChanged;
        }

		private void HandleCanUndoChanged(object sender, EventArgs e)
		{
			InvalidateCommand();
		}

		/// <summary>
		/// Execute the command with the given parameter.
		/// </summary>
		protected override void OnExecute(object parameter)
		{
			var undoStack = this.EditorContext.Document.UndoService.Stack;
			Debug.Assert(undoStack.RevertAllIndex != 0 && undoStack.RevertAllIndex < undoStack.Count);
			// Moving CurrentIndex straight to the stored revert point rolls back every later step
			// at once.
			undoStack.CurrentIndex = undoStack.RevertAllIndex;
		}

		#endregion Behavior
	}
}
