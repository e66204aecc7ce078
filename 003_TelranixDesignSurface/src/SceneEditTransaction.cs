using System;
using System.Collections;
using System.Collections.Generic;
using Telranix.Core.Undo;
using Telranix.Documents.Undo;

namespace Telranix.DesignSurface
{
    /// <summary>
    /// A group of changes made as one undo step. Each unit added, here or to the document's undo
    /// service while it is open, is applied at once; Commit puts the group on the document's undo
    /// stack (or into the transaction around it), and disposing an uncommitted transaction undoes
    /// its units in reverse order.
    /// </summary>
    public class SceneEditTransaction : IDisposable
    {
        private readonly SceneDocument _document;
        private readonly SceneUndoUnitContainer _container;
        private bool _completed;

        internal SceneEditTransaction(SceneDocument document, string description)
        {
            _document = document;
            _container = new SceneUndoUnitContainer(description);
            _document.UndoService.Open(_container);
        }

        public string Description
        {
            get { return _container.Description; }
        }

        public void AddUndoUnit(IUndoUnit unit)
        {
            unit.Redo();
            _container.UndoUnits.Add(unit);
        }

        public void Commit()
        {
            if (_completed)
            {
                return;
            }
            _completed = true;
            _document.UndoService.Close(_container, true);
            if (_container.UndoUnits.Count > 0)
            {
                _document.IsDirty = true;
            }
        }

        public void Cancel()
        {
            if (_completed)
            {
                return;
            }
            _completed = true;
            _document.UndoService.Close(_container, false);
            for (int i = _container.UndoUnits.Count - 1; i >= 0; i--)
            {
                _container.UndoUnits[i].Undo();
            }
        }

        public void Dispose()
        {
            this.Cancel();
        }
    }

    /// <summary>
    /// The undo step of a committed transaction: undone and redone through the view model of its
    /// units, which refreshes the selection afterwards.
    /// </summary>
    internal class SceneUndoUnitContainer : UndoUnitContainer
    {
        public SceneUndoUnitContainer(string description) : base(description)
        {
        }

        private SceneViewModel ViewModel
        {
            get
            {
                foreach (IUndoUnit unit in this.UndoUnits)
                {
                    SceneUndoUnit sceneUnit = unit as SceneUndoUnit;
                    if (sceneUnit != null)
                    {
                        return sceneUnit.ViewModel;
                    }
                }
                return null;
            }
        }

        public override void Undo()
        {
            if (this.ViewModel != null) this.ViewModel.Undo(this); else base.Undo();
        }

        public override void Redo()
        {
            if (this.ViewModel != null) this.ViewModel.Redo(this); else base.Redo();
        }
    }

    /// <summary>
    /// A change of one node of a scene view model.
    /// </summary>
    public abstract class SceneUndoUnit : IUndoUnit
    {
        private readonly SceneViewModel _viewModel;

        protected SceneUndoUnit(SceneViewModel viewModel, DocumentNode node)
        {
            _viewModel = viewModel;
            this.DocumentNode = node;
        }

        /// <summary>
        /// Gets the view model whose element the node has now: a view rebuilt over the document
        /// (after the print pane or another module) binds the nodes to the elements of its own
        /// view model, and an undo has to change those.
        /// </summary>
        public SceneViewModel ViewModel
        {
            get
            {
                SceneElement element = this.DocumentNode.GetSceneElement() as SceneElement;
                return element != null ? element.ViewModel : _viewModel;
            }
        }

        public DocumentNode DocumentNode { get; private set; }

        public abstract void Undo();

        public abstract void Redo();
    }

    /// <summary>
    /// Inserts (old null), removes (new null) or replaces a child node at an index.
    /// </summary>
    public class DocumentNodeCollectionChangeUndoUnit : SceneUndoUnit
    {
        private readonly int _index;
        private readonly DocumentNode _oldChild;
        private readonly DocumentNode _newChild;

        public DocumentNodeCollectionChangeUndoUnit(SceneViewModel viewModel, DocumentNode node, int index, DocumentNode oldChildNode, DocumentNode newChildNode)
            : base(viewModel, node)
        {
            _index = index;
            _oldChild = oldChildNode;
            _newChild = newChildNode;
        }

        public override void Redo()
        {
            this.ViewModel.ApplyChildrenChange(this.DocumentNode, _index, _oldChild, _newChild);
        }

        public override void Undo()
        {
            this.ViewModel.ApplyChildrenChange(this.DocumentNode, _index, _newChild, _oldChild);
        }
    }

    /// <summary>
    /// Sets a property path of a node's element from the old to the new value.
    /// </summary>
    public class PropertyDictionaryChangeUndoUnit : SceneUndoUnit
    {
        private readonly string _propertyKey;
        private readonly object _oldValue;
        private readonly object _newValue;

        public PropertyDictionaryChangeUndoUnit(SceneViewModel viewModel, DocumentNode node, string propertyKey, object oldValue, object newValue)
            : base(viewModel, node)
        {
            _propertyKey = propertyKey;
            _oldValue = oldValue;
            _newValue = newValue;
        }

        public override void Redo()
        {
            this.ViewModel.GetSceneElement(this.DocumentNode).SetPropertyValue(_propertyKey, _newValue);
        }

        public override void Undo()
        {
            this.ViewModel.GetSceneElement(this.DocumentNode).SetPropertyValue(_propertyKey, _oldValue);
        }
    }

    /// <summary>
    /// Inserts (old null), removes (new null) or replaces an item of a node's list property.
    /// </summary>
    public class CollectionChangeUndoUnit : SceneUndoUnit
    {
        private readonly string _propertyKey;
        private readonly int _index;
        private readonly object _oldValue;
        private readonly object _newValue;

        public CollectionChangeUndoUnit(SceneViewModel viewModel, DocumentNode node, string propertyKey, int index, object oldValue, object newValue)
            : base(viewModel, node)
        {
            _propertyKey = propertyKey;
            _index = index;
            _oldValue = oldValue;
            _newValue = newValue;
        }

        public override void Redo()
        {
            this.Apply(_oldValue, _newValue);
        }

        public override void Undo()
        {
            this.Apply(_newValue, _oldValue);
        }

        private void Apply(object oldValue, object newValue)
        {
            IList list = (IList)this.DocumentNode.GetType().GetProperty(_propertyKey).GetValue(this.DocumentNode, null);
            if (oldValue == null)
            {
                list.Insert(_index, newValue);
            }
            else if (newValue == null)
            {
                list.RemoveAt(_index);
            }
            else
            {
                list[_index] = newValue;
            }
            this.ViewModel.GetSceneElement(this.DocumentNode).OnPropertyChanged(_propertyKey);
        }
    }
}
