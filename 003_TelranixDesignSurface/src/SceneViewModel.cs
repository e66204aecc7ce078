using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Xaml;
using Telranix.Documents;
using Telranix.Documents.Commands;
using Telranix.Documents.Undo;
using System.ComponentModel;
using Telranix.Core;
using Telranix.Core.Undo;
using Telranix.Controls;
using System.Windows.Media.Effects;
using System.Windows.Media.Animation;

namespace Telranix.DesignSurface
{
    /// <summary>
    /// ViewModel class for the scene.
    /// </summary>
    public class SceneViewModel : DisposableObject, INotifyPropertyChanged
    {
        /// <summary>
        /// View.
        /// </summary>
        private SceneView _defaultView = null;

        /// <summary>
        /// Designer context.
        /// </summary>
        protected DesignerContext _designerContext;

        /// <summary>
        /// Initializes an instance of SceneViewModel class.
        /// </summary>
        /// <param name="document">Document.</param>
        /// <param name="designerContext">Designer context.</param>
        public SceneViewModel(SceneDocument document, DesignerContext designerContext)
        {
            this.Document = document;
            this._designerContext = designerContext;
            this.ElementSelectionSet = new SceneElementSelectionSet(this, new SceneElementComparer());
            this.ElementSelectionSet.Changed += new EventHandler(this.ElementSelectionSet_SelectionChanged);
            this.ElementSelectionSet.Changing += new EventHandler<Telranix.Core.SelectionSetChangingEventArgs<SceneElement>>(this.ElementSelectionSet_Changing);
        }

        #region Selection

        /// <summary>
        /// Gets the element selection set.
        /// </summary>
        public SceneElementSelectionSet ElementSelectionSet
        {
            get;
            private set;
        }

        #endregion

        /// <summary>
        /// Gets the designer context.
        /// </summary>
        public DesignerContext DesignerContext
        {
            get
            {
                return this._designerContext;
            }
        }

        protected override void DisposeManagedResources()
        {
            // Unsubscribing drops the selection set's references to this view model. Delegates
            // with the same target and method compare equal, so the new instances remove the ones
            // that were added.
            this.ElementSelectionSet.Changed -= new EventHandler(this.ElementSelectionSet_SelectionChanged);
            this.ElementSelectionSet.Changing -= new EventHandler<Telranix.Core.SelectionSetChangingEventArgs<SceneElement>>(this.ElementSelectionSet_Changing);
            base.DisposeManagedResources();
        }

        #region INotifyPropertyChanged Members

        /// <summary>
        /// Property changed event.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises property changed event for given property.
        /// </summary>
        /// <param name="propertyName">Name of the changed property.</param>
        public void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

        /// <summary>
        /// Gets the command service associated with this view model.
        /// </summary>
        public ICommandService CommandService
        {
            get
            {
                return _designerContext.CommandService;
            }
        }

        /// <summary>
        /// Gets or sets the default view of this view model.
        /// </summary>
        public SceneView DefaultView
        {
            get
            {
                return _defaultView;
            }
            set
            {
                // Only the first assignment takes effect. Later assignments are ignored, even
                // after a null was stored.
                if (_defaultView == null)
                {
                    _defaultView = value;
                }
            }
        }

        public FileManager FileManager
        {
            get
            {
                // This is null when the context has no FileManager service.
                return _designerContext.GetService(typeof(FileManager)) as FileManager;
            }
        }

        virtual public SceneElement ActiveSceneInsertionPoint
        {
            get;
            set;
        }

        private void ElementSelectionSet_Changing(object sender, SelectionSetChangingEventArgs<SceneElement> e)
        {

        }


        /// <summary>
        /// Event raised when the selection has changed.
        /// </summary>
        public event EventHandler SelectionChanged;

        protected virtual void OnSelectionChanged()
        {
        }

        private void ElementSelectionSet_SelectionChanged(object sender, EventArgs e)
        {
            // The derived class reacts before outside subscribers are notified.
            this.OnSelectionChanged();
            if (this.SelectionChanged != null)
            {
                this.SelectionChanged(this, EventArgs.Empty);
            }
        }

        #region Undo/redo support


        /// <summary>
        /// Called by an edit transaction to undo a change.
        /// </summary>
        /// <param name="unit">Undo unit container.</param>
        internal void Undo(IUndoUnitContainer unit)
        {
            this.Document.Undo(unit);
            // The selection is refreshed after the document has been restored, so the selection
            // handles match the undone state.
            this.RefreshSelection();
        }

        /// <summary>
        /// Called by an edit transaction to redo a change.
        /// </summary>
        /// <param name="unit">Undo unit container.</param>
        internal void Redo(IUndoUnitContainer unit)
        {
            this.Document.Redo(unit);
            // The selection is refreshed after the redo, so the handles match the reapplied state.
            this.RefreshSelection();
        }
        #endregion

        /// <summary>
        /// Refreshes selection states (e.g. selection handles).
        /// </summary>
        public virtual void RefreshSelection()
        {
        }

        /// <summary>
        /// Called by child to apply child change.
        /// </summary>
        /// <param name="node">Parent node.</param>
        /// <param name="index">Child node index.</param>
        /// <param name="oldChildNode">Old child node, null for appending.</param>
        /// <param name="newChildNode">New child node, null for deletion.</param>
        public void ApplyChildrenChange(DocumentNode node, int index, DocumentNode oldChildNode, DocumentNode newChildNode)
        {
            // A null old child means insert at index, and a null new child means remove at index.
            // When both are given, the child at index is replaced.
            if (oldChildNode == null)
            {
                // Apppend new node.
                this.GetSceneElement(node).Children.Insert(index, this.GetSceneElement(newChildNode));
            }
            else if (newChildNode == null)
            {
                // Delete item.
                this.GetSceneElement(node).Children.RemoveAt(index);
            }
            else
            {
                var sceneElement = this.GetSceneElement(node);
                // The old child is removed before the new one is inserted, so the new child takes
                // exactly the same position.
                sceneElement.Children.RemoveAt(index);
                sceneElement.Children.Insert(index, this.GetSceneElement(newChildNode));
            }
        }

        public SceneElement InsertSceneNode(SceneElement parent, DocumentNode node, int index = -1)
        {
            if (this.Document.UndoService != null)
            {
                // Create undo unit.
                this.Document.UndoService.Add(new DocumentNodeCollectionChangeUndoUnit(this, parent.DocumentNode, index == -1 ? parent.Children.Count : index, null, node));
            }
            return this.GetSceneElement(node);
        }

        public SceneElement CreateSceneNode(SceneElement parent, Type type, int index = -1)
        {
            var node = DocumentNodeFactory.CreateInstance(type);
            if (this.Document.UndoService != null)
            {
                // Create undo unit.
                this.Document.UndoService.Add(new DocumentNodeCollectionChangeUndoUnit(this, parent.DocumentNode, index == -1 ? parent.Children.Count : index, null, node));
            }
            return this.GetSceneElement(node);
        }

        public void RemoveElement(SceneElement child)
        {
            child.Remove();
        }

        public IEnumerable<SceneElement> AllElements 
        {
            get
            {
                // ActiveSceneInsertionPoint must be set before this property is read.
                return this.ActiveSceneInsertionPoint.GetDescendants();
            }
        }

        public virtual void OnNodeAdding(SceneElement parent, SceneElement child)
        {

        }

        public virtual void OnNodeAdded(SceneElement parent, SceneElement child) 
        {
            // Bindings on AllElements re-query after a node is added.
            this.OnPropertyChanged("AllElements");
        }

        public virtual void OnNodeRemoving(SceneElement parent, SceneElement child)
        {

        }

        public virtual void OnNodeRemoved(SceneElement parent, SceneElement child) 
        {
            // Bindings on AllElements re-query after a node is removed.
            this.OnPropertyChanged("AllElements");
        }        



        /// <summary>
        /// Gets the document of this view model.
        /// </summary>
        public SceneDocument Document
        {
            get;
            protected set;
        }

        /// <summary>
        /// Gets the SceneElement bound to a DocumentNode.
        /// </summary>
        /// <param name="node">The DocumentNode.</param>
        /// <returns>The SceneElement object.</returns>
        public SceneElement GetSceneElement(DocumentNode node)
        {
            SceneElement element = null;
            // A null node gives a null element.
            if(node == null)
            {
                return element;
            }
            // Check bound element first.
            element = (SceneElement)node.GetSceneElement();
            // An element bound to a different view model is not reused. A new element is created
            // and bound to this view model instead.
            if (element != null && element.ViewModel == this)
                return element;

            // The node's assembly-qualified type name is mapped to an element type name, so
            // "Models" and "DocumentNode" become "ViewModels" and "Element" everywhere in the
            // name, the assembly name included. For example, "App.Models.ButtonDocumentNode, App"
            // becomes "App.ViewModels.ButtonElement, App". Type.GetType returns null when no type
            // has the mapped name.
            string elementTypeName = node.GetType().AssemblyQualifiedName.Replace("DocumentNode", "Element").Replace("Models", "ViewModels");
            Type t = Type.GetType(elementTypeName);

            element = Activator.CreateInstance(t) as SceneElement;
            // Bind node to the element.
            element.Initialize(this, node);

            return element;
        }

        public void ApplyCollectionChange(string propertyKey, int index, object oldValue, object newValue)
        {
            // Create edit transaction.
            using (var transaction = this.Document.CreateEditTransaction(propertyKey))
            {
                // Each selected element adds one undo unit to the same transaction, so a single
                // undo step reverts the change on all of them. An empty selection adds no units.
                foreach (var t in this.ElementSelectionSet.Selection)
                {
                    // Create undo unit.
                    IUndoUnit undoUnit;
                    // An index of int.MaxValue with no old value means append. The index is
                    // resolved per selected element to that element's own collection count, so
                    // element counts of 2 and 5 append at 2 and 5.
                    if ((index == int.MaxValue) && (oldValue == null))
                    {
                        // The effect is cloned on each pass, so every selected element receives
                        // its own instance rather than one shared object.
                        if (newValue is Effect)
                        {
                            newValue = ((Effect)newValue).CloneCurrentValue() as Effect;
                        }

                        // The property is found by reflection on the node's runtime type, so
                        // propertyKey must name a public property whose value is an IList.
                        var collection = t.DocumentNode.GetType().GetProperty(propertyKey).GetValue(t.DocumentNode, null) as IList;
                        undoUnit = new CollectionChangeUndoUnit(this, t.DocumentNode, propertyKey, collection.Count, oldValue, newValue);
                    }
                    else
                    {
                        undoUnit = new CollectionChangeUndoUnit(this, t.DocumentNode, propertyKey, index, oldValue, newValue);
                    }

                    transaction.AddUndoUnit(undoUnit);
                }

                // Commit changes.
                transaction.Commit();
            }
        }

        /// <summary>
        /// Applies a property change.
        /// </summary>
        /// <param name="propertyKey">The property key.</param>
        /// <param name="newValue">The new value, or a dictionary of elements and their new values.</param>
        public virtual void ApplyPropertyChange(string propertyKey, object newValue)
        {
            // Create edit transaction.
            using (var transaction = this.Document.CreateEditTransaction(propertyKey))
            {
                // Check if all items should be changed.
                if (newValue is Dictionary<object, object>)
                {
                    // In dictionary mode the current selection is ignored. Each key element
                    // receives its own value.
                    foreach (var kvp in ((Dictionary<object, object>)newValue))
                    {
                        var element = kvp.Key as SceneElement;
                        // Keys that go through "Children[0]." are read from and recorded on the
                        // parent, so the old value and the undo unit refer to the parent's node.
                        if (propertyKey.Contains("Children[0]."))
                        {
                            element = element.ParentNode;
                        }
                        var oldValue = element.GetPropertyValue(propertyKey);

                        // Create undo unit.
                        IUndoUnit undoUnit = new PropertyDictionaryChangeUndoUnit(this, element.DocumentNode, propertyKey, oldValue, kvp.Value);

                        transaction.AddUndoUnit(undoUnit);
                    }
                }
                else
                {
                    foreach (var t in this.ElementSelectionSet.Selection)
                    {
                        // Styles and key frame collections are cloned for each selected element,
                        // so no two elements share one mutable value.
                        if (newValue is CalendarCellStyle)
                        {
                            newValue = ((CalendarCellStyle)newValue).CloneStyle();
                        }

                        if(newValue is DoubleKeyFrameCollection)
                        {
                            newValue = ((DoubleKeyFrameCollection)newValue).CloneCurrentValue();
                        }
                        var oldValue = t.GetPropertyValue(propertyKey);
                        // Create undo unit.
                        IUndoUnit undoUnit = new PropertyDictionaryChangeUndoUnit(this, t.DocumentNode, propertyKey, oldValue, newValue);

                        transaction.AddUndoUnit(undoUnit);
                    }
                }

                // Commit changes.
                transaction.Commit();
            }
        }
    }
}
