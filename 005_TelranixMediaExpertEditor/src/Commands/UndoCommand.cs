/*
 * Undoes the last change in the current document, and is enabled only while that document's undo
 * service reports it can undo. It listens to the service's CanUndoChanged event and moves that
 * subscription whenever the document changes, so its enabled state is refreshed as the undo
 * history grows or shrinks.
 */
using System;

namespace Telranix.MediaExpert.Editor.Commands
{
    /// <summary>
    /// Undo the last executed command
    /// </summary>
    public class UndoCommand : EditorContextCommand
    {
		#region Initialization
		public UndoCommand()
		{
			var document = EditorContext.Document;
			if (document != null)
			{
				document.UndoService.CanUndoChanged += HandleCanUndoChanged;
			}
		}

        /// <summary>
        /// Detaches from the old document's undo service before attaching to the new one, so only
        /// the current document's history re-queries this command.
        /// </summary>
        protected override void OnDocumentChanged(Document oldDocument, Document newDocument)
        {
            base.OnDocumentChanged(oldDocument, newDocument);

            if (oldDocument != null)
                oldDocument.UndoService.CanUndoChanged -= HandleCanUndoChanged;
            if (newDocument != null)
                newDocument.UndoService.CanUndoChanged += HandleCanUndoChanged;
        }

		#endregion Initialization

		#region Behavior

        private void HandleCanUndoChanged(object sender, EventArgs e)
        {
            InvalidateCommand();
        }
		///<summary>
		///Gets whether the given parameters allow us to execute the command. 
		///</summary>
		protected override bool CanExecuteOverride(object parameter)
		{
			var document = EditorContext.Document;
			return document != null && document.UndoService.CanUndo;
		}

		protected override void OnExecute(object parameter)
		{
            // Relies on a document being present, which CanExecuteOverride checks.
            EditorContext.Document.UndoService.Undo();
		}

		#endregion Behavior
	}
}
