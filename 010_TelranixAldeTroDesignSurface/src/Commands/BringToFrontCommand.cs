using System.Collections.Generic;
using Telranix.DesignSurface;

namespace Telranix.AldeTro.DesignSurface.Commands
{
    /// <summary>
    /// Moves the selected children above (toFront) or below all their siblings, keeping their
    /// order among themselves.
    /// </summary>
    public class BringToFrontCommand : ArrangeCommand
    {
        private readonly bool _toFront;

        public BringToFrontCommand(SceneViewModel vm, bool toFront)
            : base(vm)
        {
            _toFront = toFront;
        }

        protected override void ArrangeElements(SceneEditTransaction transaction, SceneElement node, IList<SceneElement> selectedChildren)
        {
            SceneElementChildrenCollection children = node.Children;
            List<SceneElement> ordered = new List<SceneElement>(selectedChildren);
            ordered.Sort((a, b) => children.IndexOf(a).CompareTo(children.IndexOf(b)));
            for (int i = 0; i < ordered.Count; i++)
            {
                // Each unit is applied when added, so every index is read after the moves before it.
                SceneElement element = ordered[_toFront ? i : ordered.Count - 1 - i];
                int index = children.IndexOf(element);
                int target = _toFront ? children.Count - 1 : 0;
                if (index != target)
                {
                    transaction.AddUndoUnit(new DocumentNodeCollectionChangeUndoUnit(SceneViewModel, node.DocumentNode, index, element.DocumentNode, null));
                    transaction.AddUndoUnit(new DocumentNodeCollectionChangeUndoUnit(SceneViewModel, node.DocumentNode, target, null, element.DocumentNode));
                }
            }
        }

        protected override string UndoDescription
        {
            get { return _toFront ? StringTable.UndoUnit_BringToFront : StringTable.UndoUnit_SendToBack; }
        }
    }
}
