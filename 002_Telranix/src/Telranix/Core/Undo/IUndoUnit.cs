namespace Telranix.Core.Undo
{
    /// <summary>
    /// One reversible change. Redo applies the change, Undo reverts it.
    /// </summary>
    public interface IUndoUnit
    {
        void Undo();

        void Redo();
    }

    /// <summary>
    /// A unit made of several units that are undone and redone as one step.
    /// </summary>
    public interface IUndoUnitContainer : IUndoUnit
    {
        System.Collections.Generic.IList<IUndoUnit> UndoUnits { get; }
    }
}
