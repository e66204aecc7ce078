using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Markup;

namespace Telranix.DesignSurface
{
    /// <summary>
    /// A node of a scene document's model tree. Its scene element (the view model bound to it) is
    /// kept on the node, so one node keeps one element per view model.
    /// </summary>
    [ContentProperty("Children")]
    public class DocumentNode
    {
        private readonly DocumentNodeCollection _children;
        private object _sceneElement;

        public DocumentNode()
        {
            _children = new DocumentNodeCollection(this);
        }

        /// <summary>
        /// Gets the parent node, null for a root or a detached node.
        /// </summary>
        public DocumentNode Parent { get; internal set; }

        /// <summary>
        /// Gets the child nodes.
        /// </summary>
        public DocumentNodeCollection Children
        {
            get { return _children; }
        }

        public bool ShouldSerializeChildren()
        {
            return _children.Count > 0;
        }

        /// <summary>
        /// Gets the children, their children and so on, depth first.
        /// </summary>
        public IEnumerable<DocumentNode> GetDescendants()
        {
            foreach (DocumentNode child in _children)
            {
                yield return child;
                foreach (DocumentNode descendant in child.GetDescendants())
                {
                    yield return descendant;
                }
            }
        }

        /// <summary>
        /// Gets the scene element bound to this node, or null.
        /// </summary>
        public object GetSceneElement()
        {
            return _sceneElement;
        }

        internal void SetSceneElement(object element)
        {
            _sceneElement = element;
        }

        /// <summary>
        /// Makes the values of this node the defaults of the nodes created later.
        /// </summary>
        public virtual void UpdateDefaultValues()
        {
        }

        /// <summary>
        /// Sets the default values on a node the factory creates.
        /// </summary>
        protected virtual void SetDefaults()
        {
        }

        internal void InitializeDefaults()
        {
            this.SetDefaults();
        }
    }

    /// <summary>
    /// The children of a node; adding a node sets its parent, removing it clears it.
    /// </summary>
    public class DocumentNodeCollection : Collection<DocumentNode>
    {
        private readonly DocumentNode _owner;

        public DocumentNodeCollection(DocumentNode owner)
        {
            _owner = owner;
        }

        protected override void InsertItem(int index, DocumentNode item)
        {
            item.Parent = _owner;
            base.InsertItem(index, item);
        }

        protected override void SetItem(int index, DocumentNode item)
        {
            this[index].Parent = null;
            item.Parent = _owner;
            base.SetItem(index, item);
        }

        protected override void RemoveItem(int index)
        {
            this[index].Parent = null;
            base.RemoveItem(index);
        }

        protected override void ClearItems()
        {
            foreach (DocumentNode node in this)
            {
                node.Parent = null;
            }
            base.ClearItems();
        }
    }

    /// <summary>
    /// Creates document nodes with their defaults set.
    /// </summary>
    public static class DocumentNodeFactory
    {
        public static DocumentNode CreateInstance(Type type)
        {
            DocumentNode node = (DocumentNode)Activator.CreateInstance(type);
            node.InitializeDefaults();
            return node;
        }
    }
}
