using System.Collections.Generic;

namespace Telranix.Core.Undo
{
    /// <summary>
    /// Undo and redo stacks of a document.
    /// </summary>
    public class UndoService
    {
        public UndoService()
        {
            this.UndoStack = new Stack<IUndoUnit>();
            this.RedoStack = new Stack<IUndoUnit>();
        }

        public Stack<IUndoUnit> UndoStack { get; private set; }

        public Stack<IUndoUnit> RedoStack { get; private set; }

        public bool CanUndo
        {
            get { return this.UndoStack.Count > 0; }
        }

        public bool CanRedo
        {
            get { return this.RedoStack.Count > 0; }
        }

        /// <summary>
        /// Applies the unit (its Redo) and records it; a new change clears the redo stack.
        /// </summary>
        public void Add(IUndoUnit unit)
        {
            unit.Redo();
            this.UndoStack.Push(unit);
            this.RedoStack.Clear();
        }

        public void Undo()
        {
            IUndoUnit unit = this.UndoStack.Pop();
            unit.Undo();
            this.RedoStack.Push(unit);
        }

        public void Redo()
        {
            IUndoUnit unit = this.RedoStack.Pop();
            unit.Redo();
            this.UndoStack.Push(unit);
        }
    }
}
