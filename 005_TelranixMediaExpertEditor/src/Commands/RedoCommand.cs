/*
 * Redoes the last undone change of the current document. Availability follows the document's undo
 * service: the command listens for CanRedoChanged on the document present at construction and
 * re-evaluates itself on each change. Whenever the document changes, it moves that subscription to
 * the new document.
 */
namespace Telranix.MediaExpert.Editor.Commands {
    using System;

    public class RedoCommand : EditorContextCommand {
        public RedoCommand() {
            var document = this.EditorContext.Document;

            if (document != null) {
                document.UndoService.CanRedoChanged += HandleCanRedoChanged;
            }
        }

        protected override bool CanExecuteOverride(object parameter) {
            var document = this.EditorContext.Document;

            return document != null && document.UndoService.CanRedo;
        }

        private void HandleCanRedoChanged(object sender, EventArgs e) {
            InvalidateCommand();
        }

        /// <summary>
        /// Unsubscribing from the old document stops its undo service from notifying this command
        /// after the switch.
        /// </summary>
        protected override void OnDocumentChanged(Document oldDocument, Document newDocument) {
            base.OnDocumentChanged(oldDocument, newDocument);

            if (oldDocument != null) {
                oldDocument.UndoService.CanRedoChanged -= HandleCanRedoChanged;
            }

            if (newDocument != null) {
                newDocument.UndoService.CanRedoChanged += HandleCanRedoChanged;
            }
        }

        protected override void OnExecute(object parameter) {
            // Relies on CanExecute having confirmed a document whose undo service can redo.
            this.EditorContext.Document.UndoService.Redo();
        }
    }
}
