/*
 * Base for the nodes of the document tree. Each node reports dependency property and collection
 * changes through its own event first and then up the ParentItem chain, so a handler on the root
 * sees changes anywhere below with the originating node as source. SetParent, called when a node
 * is placed or removed, recomputes effective visibility, then loads the node if the new parent is
 * loaded or unloads it when it loses its parent. Clearing a node's cached raster also clears its
 * ancestors' rasters, and a change on a bound object clears it.
 */
using System.Collections;
using System.Windows;
using System.Windows.Media;
using Telranix.MediaExpert.Editor.Helpers;
using Telranix.MediaExpert.Editor.PropertySystem;

namespace Telranix.MediaExpert.Editor
{
    /// <summary>
    /// A node of the editor's document tree (elements and their decorators). Property and
    /// collection changes are reported to the node itself and then up through ParentItem.
    /// LogicalParent is the group or decorator group that holds the node.
    /// </summary>
    public abstract class DocumentItem : DependencyObject
    {
        /// <summary>
        /// A change of IsVisible recomputes IsVisibleInternal for this node only;
        /// OnIsVisibleInternalChanged is where a subclass can react.
        /// </summary>
        public static readonly DependencyProperty IsVisibleProperty = DependencyProperty.Register("IsVisible", typeof(bool), typeof(DocumentItem), new UIPropertyMetadata(true, (o, e) => ((DocumentItem)o).UpdateIsVisibleInternal()));

        public static readonly DependencyProperty DisplayNameProperty = DisplayInfo.DisplayNameProperty.AddOwner(typeof(DocumentItem));

        public static readonly DependencyProperty ThumbnailProperty = DisplayInfo.ThumbnailProperty.AddOwner(typeof(DocumentItem));

        public static readonly DependencyProperty IsSelectedProperty = System.Windows.Controls.Primitives.Selector.IsSelectedProperty.AddOwner(typeof(DocumentItem));

        private bool _isVisibleInternal;
        private BitmapCached _rasterizedImage;
        private bool _isLoaded;

        public event DocumentCollectionChangedEventHandler CollectionChanged;

        public event DocumentPropertyChangedEventHandler PropertyChanged;

        public DocumentItem ParentItem { get; private set; }

        public DocumentItem LogicalParent { get; private set; }

        public string DisplayName
        {
            get { return (string)GetValue(DisplayNameProperty); }
            set { SetValue(DisplayNameProperty, value); }
        }

        public Brush Thumbnail
        {
            get { return (Brush)GetValue(ThumbnailProperty); }
            set { SetValue(ThumbnailProperty, value); }
        }

        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        /// <summary>
        /// The cached raster of this item; clearing it clears the parents' too, as their raster
        /// shows this item.
        /// </summary>
        public BitmapCached RasterizedImage
        {
            get { return _rasterizedImage; }
            set
            {
                _rasterizedImage = value;
                if (value == null)
                {
                    // OnClearRasterizedImage runs on every null assignment, even when the cache
                    // was already empty.
                    OnClearRasterizedImage();
                    // Climbing stops at the first ancestor without a raster, so clearing under a
                    // parent whose raster is already null leaves ancestors above that parent
                    // untouched.
                    if (ParentItem != null && ParentItem.RasterizedImage != null)
                        ParentItem.RasterizedImage = null;
                }
            }
        }

        public bool IsVisible
        {
            get { return (bool)GetValue(IsVisibleProperty); }
            set { SetValue(IsVisibleProperty, value); }
        }

        /// <summary>
        /// Visible itself and through all its parents.
        /// </summary>
        public bool IsVisibleInternal
        {
            get { return _isVisibleInternal; }
            internal set
            {
                // OnIsVisibleInternalChanged is called only on a real change.
                if (_isVisibleInternal == value)
                    return;
                _isVisibleInternal = value;
                OnIsVisibleInternalChanged();
            }
        }

        internal bool IsLoaded
        {
            get { return _isLoaded; }
        }

        internal void SetParent(DocumentItem logicalParent, DocumentItem parent)
        {
            LogicalParent = logicalParent;
            ParentItem = parent;
            // Visibility is recomputed from the new parent before loading, so OnLoaded sees the
            // right value.
            UpdateIsVisibleInternal();
            // A loaded node moved under an unloaded parent stays loaded; only a null parent
            // unloads it.
            if (parent != null && parent._isLoaded)
                Load();
            else if (parent == null && _isLoaded)
                Unload();
        }

        /// <summary>
        /// The nearest logical ancestor of the type, or null.
        /// </summary>
        public T FindLogicalParent<T>() where T : DocumentItem
        {
            // The search starts at LogicalParent, so the node itself is never returned even when
            // it is a T.
            for (var parent = LogicalParent; parent != null; parent = parent.LogicalParent)
            {
                var result = parent as T;
                if (result != null)
                    return result;
            }
            return null;
        }

        internal void HandleBindableObjectPropertyChanged(BindableObject bindableObject, BindableObjectPropertyChangedEventArgs e)
        {
            RasterizedImage = null;
        }

        internal void UpdateIsVisibleInternal()
        {
            var parent = ParentItem;
            IsVisibleInternal = IsVisible && (parent == null || parent.IsVisibleInternal);
        }

        internal void Load()
        {
            if (_isLoaded)
                return;
            _isLoaded = true;
            OnLoaded();
        }

        internal void Unload()
        {
            if (!_isLoaded)
                return;
            // OnUnloading runs while the node still counts as loaded, just as Load sets the flag
            // before OnLoaded, so both hooks see it loaded.
            OnUnloading();
            _isLoaded = false;
        }

        internal void RaiseCollectionChanged(IList oldValue, IList newValue)
        {
            OnCollectionChanged(this, new DocumentCollectionChangedEventArgs(oldValue, newValue));
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            // That an effect waits to be rendered changes nothing in the document (the effect would take it as a
            // change of its own and the undo stack as a step): only its element, which renders it, is told.
            var decorator = this as DecoratorBase;
            // IsEffectDirty changes go no further: they raise PropertyChanged neither here nor on
            // any ancestor. Setting it to true asks the decorated element to render later, and
            // setting it to false does nothing more.
            if (decorator != null && e.Property == DecoratorBase.IsEffectDirtyProperty)
            {
                if ((bool)e.NewValue && decorator.DecoratedElement != null)
                    decorator.DecoratedElement.RenderLater();
                return;
            }
            OnPropertyChanged(this, new DocumentPropertyChangedEventArgs(this, e));
        }

        protected virtual void OnPropertyChanged(DocumentItem source, DocumentPropertyChangedEventArgs e)
        {
            // At every level the originating node is passed as sender, not the node raising the
            // event.
            var handler = PropertyChanged;
            if (handler != null)
                handler(source, e);
            if (ParentItem != null)
                ParentItem.OnPropertyChanged(source, e);
        }

        protected virtual void OnCollectionChanged(DocumentItem source, DocumentCollectionChangedEventArgs e)
        {
            var handler = CollectionChanged;
            if (handler != null)
                handler(source, e);
            if (ParentItem != null)
                ParentItem.OnCollectionChanged(source, e);
        }

        protected virtual void OnIsVisibleInternalChanged()
        {
        }

        protected virtual void OnLoaded()
        {
        }

        protected virtual void OnUnloading()
        {
        }

        protected internal virtual void OnClearRasterizedImage()
        {
        }
    }
}
