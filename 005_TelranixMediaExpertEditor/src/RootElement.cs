using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Telranix.MediaExpert.Editor
{
    /// <summary>
    /// The top group of a tree: a document, a mask or the selection layer.
    /// </summary>
    public abstract class RootElement : ElementGroup
    {
        protected RootElement()
        {
            IsVisibleInternal = true;
        }

        /// <summary>
        /// The selected elements, topmost first; a selected group stands for its children.
        /// </summary>
        public ReadOnlyCollection<ElementBase> SelectedElements
        {
            get
            {
                var selected = new List<ElementBase>();
                ForEachChildElement(e =>
                {
                    if (!e.IsSelected)
                        return TreeNavigationResult.ContinueWithChild;
                    selected.Add(e);
                    return TreeNavigationResult.Continue;
                });
                return selected.AsReadOnly();
            }
        }

        public void SelectAll()
        {
            foreach (var child in Children)
                child.IsSelected = true;
        }
    }
}
