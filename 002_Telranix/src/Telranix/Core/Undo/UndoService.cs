using System.Collections.Generic;

namespace Telranix.Core.Undo
{
    /// <summary>
    /// Undo and redo stacks of a document.
    /// </summary>
    public class UndoService
    {
        private readonly List<IUndoUnitContainer> _openContainers = new List<IUndoUnitContainer>();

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
        /// Applies the unit (its Redo) and records it: in the innermost open container, else as an
        /// undo step of its own; a new step clears the redo stack.
        /// </summary>
        public void Add(IUndoUnit unit)
        {
            unit.Redo();
            this.Record(unit);
        }

        /// <summary>
        /// Opens a container (an edit transaction): units added until it is closed join it.
        /// </summary>
        public void Open(IUndoUnitContainer container)
        {
            _openContainers.Add(container);
        }

        /// <summary>
        /// Closes an open container; kept with units, it becomes one unit of the container around it
        /// or one undo step.
        /// </summary>
        public void Close(IUndoUnitContainer container, bool keep)
        {
            _openContainers.Remove(container);
            if (keep && container.UndoUnits.Count > 0)
            {
                this.Record(container);
            }
        }

        private void Record(IUndoUnit unit)
        {
            if (_openContainers.Count > 0)
            {
                _openContainers[_openContainers.Count - 1].UndoUnits.Add(unit);
                return;
            }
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
