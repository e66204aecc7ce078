using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using Telranix.Core;

namespace Telranix.DesignSurface
{
    /// <summary>
    /// The view model of one document node inside a scene view model. Its children are the
    /// elements of its node's children.
    /// </summary>
    public class SceneElement : DisposableObject, INotifyPropertyChanged
    {
        private SceneElementChildrenCollection _children;

        /// <summary>
        /// Gets whether the element was disposed; late callbacks (downloads) then leave it alone.
        /// </summary>
        public bool IsDisposed { get; private set; }

        protected override void DisposeManagedResources()
        {
            this.IsDisposed = true;
            base.DisposeManagedResources();
        }

        /// <summary>
        /// Gets whether dropped content may be put into this element.
        /// </summary>
        public virtual bool IsDropTarget
        {
            get { return false; }
        }

        /// <summary>
        /// Gets whether the selection commands may select this element.
        /// </summary>
        public virtual bool IsSelectable
        {
            get { return true; }
        }

        public SceneViewModel ViewModel { get; private set; }

        public DocumentNode DocumentNode { get; private set; }

        /// <summary>
        /// Binds this element to a node of a view model.
        /// </summary>
        public virtual void Initialize(SceneViewModel viewModel, DocumentNode node)
        {
            this.ViewModel = viewModel;
            this.DocumentNode = node;
            node.SetSceneElement(this);
            _children = new SceneElementChildrenCollection(this);
        }

        public SceneElementChildrenCollection Children
        {
            get { return _children; }
        }

        /// <summary>
        /// Gets the element of the parent node, null at the root.
        /// </summary>
        public SceneElement ParentNode
        {
            get { return this.ViewModel.GetSceneElement(this.DocumentNode.Parent); }
        }

        /// <summary>
        /// Gets the elements below this one, depth first.
        /// </summary>
        public IEnumerable<SceneElement> GetDescendants()
        {
            foreach (SceneElement child in this.Children)
            {
                yield return child;
                foreach (SceneElement descendant in child.GetDescendants())
                {
                    yield return descendant;
                }
            }
        }

        /// <summary>
        /// Removes this element from its parent, through the undo service when the document has one.
        /// </summary>
        public void Remove()
        {
            SceneElement parent = this.ParentNode;
            int index = parent.Children.IndexOf(this);
            if (this.ViewModel.Document.UndoService != null)
            {
                this.ViewModel.Document.UndoService.Add(new DocumentNodeCollectionChangeUndoUnit(this.ViewModel, parent.DocumentNode, index, this.DocumentNode, null));
            }
            else
            {
                parent.Children.RemoveAt(index);
            }
        }

        /// <summary>
        /// Reads a property path such as "Opacity" or "Children[0].Fill" on this element.
        /// </summary>
        public object GetPropertyValue(string propertyKey)
        {
            object target;
            PropertyInfo property = this.ResolveProperty(propertyKey, out target);
            return property.GetValue(target, null);
        }

        /// <summary>
        /// Writes a property path such as "Opacity" or "Children[0].Fill" on this element.
        /// </summary>
        public void SetPropertyValue(string propertyKey, object value)
        {
            object target;
            PropertyInfo property = this.ResolveProperty(propertyKey, out target);
            property.SetValue(target, value, null);
            if (target != this)
            {
                this.OnPropertyChanged(propertyKey);
            }
        }

        private PropertyInfo ResolveProperty(string propertyKey, out object target)
        {
            target = this;
            string[] parts = propertyKey.Split('.');
            for (int i = 0; i < parts.Length - 1; i++)
            {
                target = GetPathPart(target, parts[i]);
            }
            PropertyInfo property = target.GetType().GetProperty(parts[parts.Length - 1]);
            if (property == null)
            {
                throw new ArgumentException("Unknown property: " + propertyKey, "propertyKey");
            }
            return property;
        }

        private static object GetPathPart(object target, string part)
        {
            int bracket = part.IndexOf('[');
            string name = bracket < 0 ? part : part.Substring(0, bracket);
            object value = target.GetType().GetProperty(name).GetValue(target, null);
            if (bracket >= 0)
            {
                int index = int.Parse(part.Substring(bracket + 1, part.IndexOf(']') - bracket - 1), CultureInfo.InvariantCulture);
                value = value.GetType().GetProperty("Item", new[] { typeof(int) }).GetValue(value, new object[] { index });
            }
            return value;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged(string propertyName)
        {
            this.OnPropertyChangedInternal(propertyName);
        }

        /// <summary>
        /// Raises PropertyChanged; derived elements add the properties that depend on the changed one.
        /// </summary>
        protected virtual void OnPropertyChangedInternal(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }

    /// <summary>
    /// The children of an element, read from its node's children. Inserting and removing change the
    /// node's children and tell the view model.
    /// </summary>
    public class SceneElementChildrenCollection : IList<SceneElement>, INotifyCollectionChanged
    {
        private readonly SceneElement _owner;

        /// <summary>
        /// Raised after an element is inserted or removed through this collection, so the views
        /// that list the children (the design surface's scene tree) follow.
        /// </summary>
        public event NotifyCollectionChangedEventHandler CollectionChanged;

        private void OnCollectionChanged(NotifyCollectionChangedAction action, SceneElement item, int index)
        {
            if (this.CollectionChanged != null)
            {
                this.CollectionChanged(this, new NotifyCollectionChangedEventArgs(action, item, index));
            }
        }

        public SceneElementChildrenCollection(SceneElement owner)
        {
            _owner = owner;
        }

        private DocumentNodeCollection Nodes
        {
            get { return _owner.DocumentNode.Children; }
        }

        public SceneElement this[int index]
        {
            get { return _owner.ViewModel.GetSceneElement(this.Nodes[index]); }
            set
            {
                this.RemoveAt(index);
                this.Insert(index, value);
            }
        }

        public int Count
        {
            get { return this.Nodes.Count; }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public int IndexOf(SceneElement item)
        {
            return item == null ? -1 : this.Nodes.IndexOf(item.DocumentNode);
        }

        public void Insert(int index, SceneElement item)
        {
            SceneViewModel viewModel = _owner.ViewModel;
            viewModel.OnNodeAdding(_owner, item);
            this.Nodes.Insert(index, item.DocumentNode);
            this.OnCollectionChanged(NotifyCollectionChangedAction.Add, item, index);
            viewModel.OnNodeAdded(_owner, item);
        }

        public void RemoveAt(int index)
        {
            SceneViewModel viewModel = _owner.ViewModel;
            SceneElement item = this[index];
            viewModel.OnNodeRemoving(_owner, item);
            this.Nodes.RemoveAt(index);
            this.OnCollectionChanged(NotifyCollectionChangedAction.Remove, item, index);
            viewModel.OnNodeRemoved(_owner, item);
        }

        public void Add(SceneElement item)
        {
            this.Insert(this.Count, item);
        }

        public bool Remove(SceneElement item)
        {
            int index = this.IndexOf(item);
            if (index < 0)
            {
                return false;
            }
            this.RemoveAt(index);
            return true;
        }

        public void Clear()
        {
            while (this.Count > 0)
            {
                this.RemoveAt(this.Count - 1);
            }
        }

        public bool Contains(SceneElement item)
        {
            return this.IndexOf(item) >= 0;
        }

        public void CopyTo(SceneElement[] array, int arrayIndex)
        {
            for (int i = 0; i < this.Count; i++)
            {
                array[arrayIndex + i] = this[i];
            }
        }

        public IEnumerator<SceneElement> GetEnumerator()
        {
            for (int i = 0; i < this.Count; i++)
            {
                yield return this[i];
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
    }

    /// <summary>
    /// Orders elements by document order (depth-first position in the tree).
    /// </summary>
    public class SceneElementComparer : IComparer<SceneElement>
    {
        public int Compare(SceneElement x, SceneElement y)
        {
            if (ReferenceEquals(x, y))
            {
                return 0;
            }
            List<DocumentNode> px = GetPath(x.DocumentNode), py = GetPath(y.DocumentNode);
            for (int i = 1; i < Math.Min(px.Count, py.Count); i++)
            {
                if (px[i] != py[i])
                {
                    return px[i - 1].Children.IndexOf(px[i]).CompareTo(py[i - 1].Children.IndexOf(py[i]));
                }
            }
            return px.Count.CompareTo(py.Count);
        }

        private static List<DocumentNode> GetPath(DocumentNode node)
        {
            List<DocumentNode> path = new List<DocumentNode>();
            for (; node != null; node = node.Parent)
            {
                path.Insert(0, node);
            }
            return path;
        }
    }
}
