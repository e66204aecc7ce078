/*
 * Base for designers that edit one root element of the editor context's document. Attach
 * subscribes to the context's document and tool changes, then calls OnAttached, then
 * OnDocumentChanged with a null old value so a subclass handles the current document at once.
 * Detach reverses this and clears the context's Designer if it is this one. Setting RootElement
 * walks the old and new roots, handing each non-root element to every inspector with wiring off,
 * then on. Later collection changes wire only arriving elements and unwire leaving ones.
 * Activation only sets IsActive and notifies the subclass.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Telranix.MediaExpert.Editor.Helpers;
using Telranix.MediaExpert.Editor.PropertySystem;

namespace Telranix.MediaExpert.Editor
{
    /// <summary>
    /// Edits one root element of the current document (the document itself, its selection layer or
    /// a mask). While attached to the editor context it follows its document and tool, and its
    /// inspectors wire every element of the root (and unwire them when the root changes).
    /// </summary>
    public abstract class Designer : DependencyObject
    {
        public static readonly DependencyProperty IsActiveProperty = DependencyProperty.Register("IsActive", typeof(bool), typeof(Designer), new UIPropertyMetadata(false));

        public static readonly DependencyProperty IsAttachedProperty = DependencyProperty.Register("IsAttached", typeof(bool), typeof(Designer), new UIPropertyMetadata(false));

        private readonly Collection<Inspector> _inspectors = new Collection<Inspector>();
        private readonly PropertyContext _propertyContext = new PropertyContext();
        private RootElement _rootElement;

        public EditorContext EditorContext { get; private set; }

        public Document Document
        {
            get { return EditorContext == null ? null : EditorContext.Document; }
        }

        public Collection<Inspector> Inspectors
        {
            get { return _inspectors; }
        }

        public PropertyContext PropertyContext
        {
            get { return _propertyContext; }
        }

        public bool IsActive
        {
            get { return (bool)GetValue(IsActiveProperty); }
            private set { SetValue(IsActiveProperty, value); }
        }

        public bool IsAttached
        {
            get { return (bool)GetValue(IsAttachedProperty); }
            private set { SetValue(IsAttachedProperty, value); }
        }

        /// <summary>
        /// The root this designer edits; its elements are unwired from the old root and wired on
        /// the new one.
        /// </summary>
        public RootElement RootElement
        {
            get { return _rootElement; }
            set
            {
                // Setting the same root again does nothing, so its elements are not wired twice.
                if (_rootElement == value)
                    return;
                if (_rootElement != null)
                {
                    _rootElement.CollectionChanged -= HandleRootCollectionChanged;
                    // Unsubscribing before unwiring keeps later changes of the old root from
                    // reaching the inspectors.
                    Inspect(_rootElement, false);
                }
                _rootElement = value;
                if (_rootElement != null)
                {
                    _rootElement.CollectionChanged += HandleRootCollectionChanged;
                    Inspect(_rootElement, true);
                }
            }
        }

        /// <summary>
        /// The selected elements of the root, topmost first.
        /// </summary>
        public ReadOnlyCollection<ElementBase> SelectedElements
        {
            get
            {
                var root = _rootElement;
                // Without a root an empty list is returned, so callers can loop without a null
                // check.
                return root == null ? new List<ElementBase>().AsReadOnly() : root.SelectedElements;
            }
        }

        public void Attach(EditorContext editorContext)
        {
            // A second Attach is ignored even with a different context; Detach has to come first.
            if (IsAttached)
                return;
            EditorContext = editorContext;
            IsAttached = true;
            editorContext.DocumentChanged += HandleDocumentChanged;
            editorContext.ToolChanged += HandleToolChanged;
            OnAttached();
            // Passing null as the old document lets subclasses treat attaching as a change from no
            // document.
            OnDocumentChanged(null, editorContext.Document);
        }

        public void Detach()
        {
            if (!IsAttached)
                return;
            // OnDetaching runs while the designer is still attached and subscribed, so a subclass
            // can still read the context.
            OnDetaching();
            if (EditorContext.Designer == this)
                EditorContext.Designer = null;
            EditorContext.DocumentChanged -= HandleDocumentChanged;
            EditorContext.ToolChanged -= HandleToolChanged;
            IsAttached = false;
        }

        /// <summary>
        /// Makes a new element showing the child, ready for AddElement.
        /// </summary>
        public Element CreateElement(FrameworkElement child)
        {
            return DocumentHelper.CreateElement(child, this is SelectionDesigner);
        }

        public Element CreateElement(System.Windows.Media.Imaging.BitmapSource bitmapSource)
        {
            return DocumentHelper.CreateElement(bitmapSource);
        }

        /// <summary>
        /// Adds the element on top of the root's insert group, named after displayName (a format
        /// with {0} for the number, or a plain name that gets one).
        /// </summary>
        public void AddElement(ElementBase element, string displayName = null)
        {
            var root = RootElement;
            if (root == null)
                return;
            // Without a display name, the element keeps whatever name it already has.
            if (displayName != null)
                DisplayInfo.SetDisplayName(element, DocumentHelper.GetNextElementName(root, displayName));
            // Index 0 puts the element on top of the insert group.
            DocumentHelper.GetInsertGroup(root).Children.Insert(0, element);
        }

        public void UnselectAll()
        {
            foreach (var element in SelectedElements)
                element.IsSelected = false;
        }

        internal void Activate(Designer previousDesigner)
        {
            IsActive = true;
            OnActivated(previousDesigner);
        }

        internal void Deactivate()
        {
            IsActive = false;
        }

        protected virtual void OnActivated(Designer previousDesigner)
        {
        }

        protected virtual void OnAttached()
        {
        }

        protected virtual void OnDetaching()
        {
        }

        protected virtual void OnDocumentChanged(Document oldValue, Document newValue)
        {
        }

        protected virtual void OnToolChanged(Tools.Tool oldValue, Tools.Tool newValue)
        {
        }

        private void HandleDocumentChanged(object sender, ValueChangedEventArgs<Document> e)
        {
            OnDocumentChanged(e.OldValue, e.NewValue);
        }

        private void HandleToolChanged(object sender, ValueChangedEventArgs<Tools.Tool> e)
        {
            OnToolChanged(e.OldValue, e.NewValue);
        }

        private void HandleRootCollectionChanged(DocumentItem source, DocumentCollectionChangedEventArgs e)
        {
            // OldValue is a copy of the items before the change and NewValue the collection now,
            // so set differences give exactly the removed and added elements. For example, old
            // {A,B} and new {B,C} unwire A and wire C, leaving B untouched. Changes bubbled up
            // from nested groups arrive here as well, and the differences are taken on whichever
            // collection changed.
            var oldItems = e.OldValue == null ? new List<ElementBase>() : e.OldValue.OfType<ElementBase>().ToList();
            var newItems = e.NewValue == null ? new List<ElementBase>() : e.NewValue.OfType<ElementBase>().ToList();
            foreach (var element in oldItems.Except(newItems))
                Inspect(element, false);
            foreach (var element in newItems.Except(oldItems))
                Inspect(element, true);
        }

        private void Inspect(ElementBase element, bool isWiring)
        {
            var group = element as ElementGroup;
            if (group != null)
            {
                foreach (var child in group.Children)
                    Inspect(child, isWiring);
                // Children are inspected before their group, and nested groups are inspected as
                // elements too. The root itself is never handed to the inspectors.
                if (group is RootElement)
                    return;
            }
            var args = new InspectionArgs(element, this, isWiring);
            foreach (var inspector in _inspectors)
                inspector.Inspect(args);
        }
    }
}
