/*
 * Represents an editable image document as the root element: it holds the page size, resolution, a
 * dirty flag, a selection layer and the undo machinery. The static Create path turns a bitmap into
 * a one-layer document. It first shrinks the bitmap to the configured megapixel cap and re-renders
 * it at 96 DPI when needed, then wraps it as a child element. Create leaves the undo history empty
 * and the document clean. After that, every property or collection change that reaches the
 * overrides marks the document dirty and is passed to the undo monitor, which records into the
 * undo service. Resize and Crop rewrite each child's render transform before updating the page
 * size.
 */
#region Using Directives

using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Telranix.MediaExpert.Editor;
using Telranix.MediaExpert.Editor.Helpers;
using Telranix.MediaExpert.Editor.Properties;
using Image = System.Windows.Controls.Image;

#endregion

namespace Telranix.MediaExpert.Editor
{
    public sealed class Document : RootElement, ISupportInitialize
    {
        public static readonly DependencyProperty DpiXProperty = DependencyProperty.Register("DpiX",
                                                                                             typeof (double),
                                                                                             typeof (Document),
                                                                                             new UIPropertyMetadata(96.0));

        public static readonly DependencyProperty DpiYProperty = DependencyProperty.Register("DpiY",
                                                                                             typeof (double),
                                                                                             typeof (Document),
                                                                                             new UIPropertyMetadata(96.0));

        public static readonly DependencyProperty IsDirtyProperty = DependencyProperty.Register("IsDirty",
                                                                                                typeof (bool),
                                                                                                typeof (Document),
                                                                                                new UIPropertyMetadata());

        private SelectionLayer _selectionLayer;

        /// <summary>
        /// Receives every qualifying property and collection change from the overrides below and
        /// records it into _undoService, which it is constructed around.
        /// </summary>
        private readonly UndoMonitor _undoMonitor;

        private readonly UndoService _undoService;

        /// <summary>
        /// Initializes a new instance of the Document class.
        /// </summary>
        public Document()
        {
            Width = 1024.0D;
            Height = 768.0D;
            Output.ClipToBounds = true;
            IsScaleToFit = true;
            IsVisibleInternal = true;

            // The selection layer is attached before the undo service and monitor exist, so any
            // change it raises here is not recorded.
            SelectionLayer = new SelectionLayer();
            _undoService = new UndoService();
            _undoMonitor = new UndoMonitor(_undoService);
            // Resets the flag after all the assignments above, so a freshly constructed document
            // starts clean.
            IsDirty = false;
        }

        public void BeginInit()
        {
            // Sets a single flag on the shared UndoAwareUpdater.Current rather than per document,
            // and EndInit clears it unconditionally, so nested or overlapping initialisations are
            // not counted.
            UndoAwareUpdater.Current.IsInitializing = true;
        }

        /// <summary>
        /// Creates the specified bitmap source.
        /// </summary>
        /// <param name="bitmapSource">The bitmap source.</param>
        /// <param name="bitmapMetadata">The bitmap metadata.</param>
        /// <returns>Document.</returns>
        public static Document Create(BitmapSource bitmapSource, BitmapMetadata bitmapMetadata = null)
        {
            var pixelWidth = bitmapSource.PixelWidth;
            var pixelHeight = bitmapSource.PixelHeight;

            // A factor of exactly 1.0 means the bitmap already fits the cap and is used unchanged;
            // any other value resamples both axes by the same factor.
            var scaleFactor = Helper.ComputeScaleFactorFromMaxMegaPixel(new Size(pixelWidth, pixelHeight),
                                                                        EditorSettings.Current.MaxMegaPixel);
            if (scaleFactor != 1.0d)
            {
                var transformBitmap = new TransformedBitmap();
                transformBitmap.BeginInit();
                transformBitmap.Source = bitmapSource;
                transformBitmap.Transform = new ScaleTransform(scaleFactor, scaleFactor);
                transformBitmap.EndInit();

                // Materialises the scaled result into a new bitmap, so later steps work on the
                // resized pixels rather than on a transform chain.
                bitmapSource = new WriteableBitmap(transformBitmap);
            }

            var dpiX = bitmapSource.DpiX;
            // A resolution of 1 or less is treated as missing and replaced by 96 on each axis
            // independently.
            if (dpiX <= 1.0d)
            {
                dpiX = 96.0d;
            }

            var dpiY = bitmapSource.DpiY;
            if (dpiY <= 1.0d)
            {
                dpiY = 96.0d;
            }

            // For example, a 300 DPI scan is drawn into an Image sized to its pixel dimensions and
            // rasterised at 96 DPI. This keeps the pixel count, while the document still records
            // 300 as DpiX and DpiY.
            if (dpiX != 96.0d || dpiY != 96.0d)
            {
                var image = new Image
                                {
                                    Source = bitmapSource,
                                    Width = bitmapSource.PixelWidth,
                                    Height = bitmapSource.PixelHeight
                                };
                bitmapSource = BitmapSourceHelper.Rasterize(image, null, 96, 96);
            }

            var element = DocumentHelper.CreateElement(bitmapSource);
            var document = new Document
                               {
                                   DpiX = dpiX,
                                   DpiY = dpiY,
                                   Height = bitmapSource.Height,
                                   Metadata = (bitmapMetadata == null) ? null : DocumentMetadata.Create(bitmapMetadata),
                                   Width = bitmapSource.Width
                               };
            // The name is requested after the document exists so that GetNextElementName can
            // inspect that document.
            element.DisplayName = DocumentHelper.GetNextElementName(document, Resources.ImageDisplayName);
            document.Children.Add(element);
            // Adding the first layer and setting the initial properties pass through the change
            // handlers, so the history is emptied and the flag cleared to make the loaded image
            // the clean baseline.
            document._undoService.Stack.Clear();
            document.IsDirty = false;
            return document;
        }

        public void EndInit()
        {
            UndoAwareUpdater.Current.IsInitializing = false;
        }

        /// <summary>
        /// Called when [collection changed].
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="e">The <see cref="DocumentCollectionChangedEventArgs" /> instance containing the event data.</param>
        protected override void OnCollectionChanged(DocumentItem source, DocumentCollectionChangedEventArgs e)
        {
            // Every collection change, including one raised by any descendant, marks the document
            // dirty and is offered to the undo monitor. Unlike property changes, there is no
            // filter.
            base.OnCollectionChanged(source, e);
            IsDirty = true;
            _undoMonitor.HandleCollectionChanged(source, e);
        }

        /// <summary>
        /// Called when [is visible internal changed].
        /// </summary>
        protected override void OnIsVisibleInternalChanged()
        {
            base.OnIsVisibleInternalChanged();
            if (_selectionLayer != null)
            {
                // The selection layer is shown only while the document is internally visible and
                // the layer's own IsVisible is true.
                _selectionLayer.IsVisibleInternal = IsVisibleInternal && _selectionLayer.IsVisible;
            }
        }

        /// <summary>
        /// Called when [loaded].
        /// </summary>
        protected override void OnLoaded()
        {
            base.OnLoaded();
            if (_selectionLayer != null)
            {
                _selectionLayer.Load();
            }
        }

        /// <summary>
        /// Called when [property changed].
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="e">The <see cref="DocumentPropertyChangedEventArgs" /> instance containing the event data.</param>
        protected override void OnPropertyChanged(DocumentItem source, DocumentPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(source, e);

            // Geometry changes, selection and the dirty flag itself are skipped, so setting IsDirty
            // does not re-enter this handler and neither geometry updates nor selection clicks mark
            // the document as changed or reach the undo monitor.
            if (e.Property == ElementBase.GeometryProperty || e.Property == IsDirtyProperty || e.Property == IsSelectedProperty)
            {
                return;
            }

            IsDirty = true;
            // Guards calls that arrive before the constructor has assigned the monitor.
            if (_undoMonitor != null)
            {
                _undoMonitor.HandlePropertyChanged(source, e);
            }
        }

        /// <summary>
        /// Called when [unloading].
        /// </summary>
        protected override void OnUnloading()
        {
            base.OnUnloading();
            if (_selectionLayer != null)
            {
                _selectionLayer.Unload();
            }
        }

        internal void RaiseVisualUpdated()
        {
            // Raised only on request from within the assembly; with no subscribers the call does
            // nothing.
            if (DocumentVisualUpdated != null)
            {
                DocumentVisualUpdated(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Resizes the specified new size.
        /// </summary>
        /// <param name="newSize">The new size.</param>
        public void Resize(Size newSize)
        {
            var oldSize = new Size(Width, Height);
            // Per-axis ratio of new to old size. For example, going from 1024 by 768 to 512 by 384
            // gives (0.5, 0.5).
            var factor = new Vector(newSize.Width / oldSize.Width, newSize.Height / oldSize.Height);

            // An unchanged size leaves both the children and the page untouched.
            if (factor.X == 1.0d && factor.Y == 1.0d)
            {
                return;
            }

            foreach (ElementBase child in Children)
            {
                var visual = child.Output;
                var transform = visual.RenderTransform ?? Transform.Identity;
                var matrix = transform.Value;
                var renderSize = visual.RenderSize;
                var renderCenter = new Point(renderSize.Width/2.0d, renderSize.Height/2.0d);
                // The scale is appended to the child's current transform, so earlier moves and
                // scales are kept. The point passed is the negated centre of the child's rendered
                // size.
                matrix.ScaleAt(factor.X, factor.Y, -renderCenter.X, -renderCenter.Y);
                var matrixTransform = new MatrixTransform(matrix);
                // Freezing makes the transform unmodifiable, so the value assigned below cannot be
                // altered through a shared reference.
                matrixTransform.Freeze();
                visual.RenderTransform = matrixTransform;
            }

            // The page size is set only after every child has been rescaled.
            Width = newSize.Width;
            Height = newSize.Height;
        }

        /// <summary>
        /// Crops the document to <paramref name="area"/>: every layer moves by the area's offset and
        /// the document takes its size.
        /// </summary>
        public void Crop(Rect area)
        {
            foreach (ElementBase child in Children)
            {
                // Uses the child's own RenderTransform, while Resize reads the transform on
                // child.Output.
                var matrix = (child.RenderTransform ?? Transform.Identity).Value;
                // For example, cropping to (100, 50, 400, 300) shifts every layer by (-100, -50)
                // and makes the page 400 by 300.
                matrix.Translate(-area.X, -area.Y);
                var transform = new MatrixTransform(matrix);
                transform.Freeze();
                child.RenderTransform = transform;
            }

            Width = area.Width;
            Height = area.Height;
        }

        /// <summary>
        /// Gets or sets the dpi X.
        /// </summary>
        /// <value>The dpi X.</value>
        public double DpiX
        {
            get { return (double) GetValue(DpiXProperty); }
            set { SetValue(DpiXProperty, value); }
        }

        /// <summary>
        /// Gets or sets the dpi Y.
        /// </summary>
        /// <value>The dpi Y.</value>
        public double DpiY
        {
            get { return (double) GetValue(DpiYProperty); }
            set { SetValue(DpiYProperty, value); }
        }

        /// <summary>
        /// Gets or sets the filename.
        /// </summary>
        /// <value>The filename.</value>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string Filename { get; set; }

        /// <summary>
        /// Set by the change handlers and cleared by the constructor and Create; the designer
        /// serialiser skips it.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool IsDirty
        {
            get { return (bool) GetValue(IsDirtyProperty); }
            set { SetValue(IsDirtyProperty, value); }
        }

        public bool IsScaleToFit { get; set; }
        public double ScaleFactor { get; set; }

        public Point CenterPoint { get; set; }

        /// <summary>
        /// Gets or sets the metadata.
        /// </summary>
        /// <value>The metadata.</value>
        public DocumentMetadata Metadata { get; set; }

        /// <summary>
        /// Gets or sets the selection layer.
        /// </summary>
        /// <value>The selection layer.</value>
        public SelectionLayer SelectionLayer
        {
            get { return _selectionLayer; }
            set
            {
                // Assigning the current layer again returns early, so it is not detached and
                // re-bound.
                if (_selectionLayer == value)
                {
                    return;
                }

                if (_selectionLayer != null)
                {
                    // Before the old layer is detached, the values on its output's Width and
                    // Height are cleared so that it no longer tracks this document's size.
                    _selectionLayer.Output.ClearValue(WidthProperty);
                    _selectionLayer.Output.ClearValue(HeightProperty);
                    _selectionLayer.SetParent(null, null);
                }

                if (value != null)
                {
                    value.SetParent(this, this);
                    // The new layer's output follows the document's Width and Height, so Resize
                    // and Crop also resize the selection layer.
                    value.Output.Bind(FrameworkElement.WidthProperty, this, WidthProperty);
                    value.Output.Bind(FrameworkElement.HeightProperty, this, HeightProperty);
                }

                _selectionLayer = value;
            }
        }

        /// <summary>
        /// Occurs when [document visual updated].
        /// </summary>
        public event EventHandler DocumentVisualUpdated;

        /// <summary>
        /// Gets the undo service.
        /// </summary>
        /// <value>The undo service.</value>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public UndoService UndoService
        {
            get { return _undoService; }
        }

        /// <summary>
        /// Gets or sets undo stack.
        /// </summary>
        /// <value>The undo stack.</value>
        public UndoStack UndoStack
        {
            get { return _undoService.Stack; }
            // Replacing the stack swaps the history held by the undo service itself, so the
            // monitor records into the new stack from then on.
            set { _undoService.Stack = value; }
        }

        /// <summary>
        /// Occurs when [resolve property].
        /// </summary>
        public event ResolveUndoablePropertyEventHandler ResolveProperty
        {
            // Subscriptions are forwarded to the undo monitor, so handlers attach to the monitor's
            // event and not to the document.
            add { _undoMonitor.ResolveProperty += value; }
            remove { _undoMonitor.ResolveProperty -= value; }
        }
    }
}
