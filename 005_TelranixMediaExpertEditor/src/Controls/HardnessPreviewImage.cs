/*
 * Shows a bitmap drawn by a HardnessRenderer from the Fill, Geometry, Hardness, Rotation and
 * UseGeometryRatio dependency properties. The renderer is created only once the control has
 * loaded, seeded with the current property values and the control's actual size. After that,
 * property callbacks and size changes pass new values on to it; before load they do nothing. When
 * the renderer raises Completed, its RenderedBitmap becomes Source, and OnRender draws that source
 * scaled and centred within the render size.
 */
#region using directives

using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using Telranix.MediaExpert.Editor.Helpers;

#endregion

namespace Telranix.MediaExpert.Editor.Controls
{
    /// <summary>
    /// Represents a specialized <see cref="Image"/> control that allow defining
    /// an hardness factor.
    /// </summary>
    public sealed class HardnessPreviewImage : Image
    {
        #region Constants and Fields

        /// <summary>
        /// Defaults to a black brush, so a renderer built without an explicit Fill still gets a
        /// brush.
        /// </summary>
        public static readonly DependencyProperty FillProperty =
            DependencyProperty.Register("Fill", typeof(Brush), typeof(HardnessPreviewImage),
                new UIPropertyMetadata(Brushes.Black, HandleFillChanged));

        /// <summary>
        /// Has no default value, so Geometry stays null until it is set.
        /// </summary>
        public static readonly DependencyProperty GeometryProperty =
            DependencyProperty.Register("Geometry", typeof(Geometry), typeof(HardnessPreviewImage),
                new UIPropertyMetadata(HandleGeometryChanged));

        public static readonly DependencyProperty HardnessProperty =
            DependencyProperty.Register("Hardness", typeof(double), typeof(HardnessPreviewImage),
                new UIPropertyMetadata(1.0D, HandleHardnessChanged));

        /// <summary>
        /// Defaults to NaN, which is handed unchanged to the renderer's RotationAngle when no
        /// rotation is set.
        /// </summary>
        public static readonly DependencyProperty RotationProperty =
            DependencyProperty.Register("Rotation", typeof(double), typeof(HardnessPreviewImage),
                new UIPropertyMetadata(Double.NaN, HandleRotationChanged));

        public static readonly DependencyProperty UseGeometryRatioProperty =
            DependencyProperty.Register("UseGeometryRatio", typeof(bool), typeof(HardnessPreviewImage),
                new UIPropertyMetadata(false, HandleUseGeometryRatioChanged));

        /// <summary>
        /// Null until the first Loaded event, so every change callback and OnRenderSizeChanged
        /// checks it before use.
        /// </summary>
        private HardnessRenderer _renderer;

        #endregion

        #region Ctors

        public HardnessPreviewImage()
        {
            Loaded += HandleLoaded;
        }

        #endregion

        #region Base class overrides

        /// <summary>
        /// Takes the whole size the parent offers rather than the image's natural size, so the
        /// final size comes entirely from layout.
        /// </summary>
        protected override Size ArrangeOverride(Size arrangeSize)
        {
            return arrangeSize;
        }

        private void HandleLoaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribing first means a later Loaded, for example after the control is removed
            // and re-added, does not build a second renderer.
            Loaded -= HandleLoaded;
            // ActualWidth and ActualHeight are only meaningful once the control has loaded, which
            // is why the renderer is built here and not in the constructor.
            _renderer = new HardnessRenderer
                            {
                                Fill = Fill,
                                Geometry = Geometry,
                                GeometryHeight = ActualHeight,
                                GeometryWidth = ActualWidth,
                                Hardness = Hardness,
                                RotationAngle = Rotation,
                                UseGeometryRatio = UseGeometryRatio
                            };
            // Subscribing before Start means a completion raised during Start is still handled.
            _renderer.Completed += HandleRendererCompleted;
            _renderer.Start();
        }

        private void HandleRendererCompleted(object sender, EventArgs e)
        {
            // Each completed render replaces Source, so the most recent bitmap is the one shown.
            Source = _renderer.RenderedBitmap;
        }

        protected override Size MeasureOverride(Size constraint)
        {
            // Asks for no space, so the control never grows its parent and relies on
            // ArrangeOverride for its size.
            return default(Size);
        }

        protected override void OnRender(DrawingContext dc)
        {
            var source = Source;
            if (source == null)
            {
                return;
            }
            // Starts from the source's own Width and Height, then scales them by the Stretch and
            // StretchDirection factors.
            var sourceSize = new Size(source.Width, source.Height);
            var scale = Helper.ComputeScaleFactor(RenderSize, sourceSize, Stretch, StretchDirection);

            sourceSize.Width *= scale.Width;
            sourceSize.Height *= scale.Height;

            // Centres the scaled image. For a 200 by 100 render size and a 100 by 100 scaled
            // source, left is 50 and top is 0. A source larger than the render size gets negative
            // offsets and overflows evenly on both sides.
            var left = (RenderSize.Width - sourceSize.Width) / 2.0D;
            var top = (RenderSize.Height - sourceSize.Height) / 2.0D;

            dc.DrawImage(source, new Rect(left, top, sourceSize.Width, sourceSize.Height));
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);

            // Size changes that arrive before Loaded are not lost, because HandleLoaded reads
            // ActualWidth and ActualHeight when it builds the renderer.
            if (_renderer == null)
            {
                return;
            }

            _renderer.GeometryHeight = sizeInfo.NewSize.Height;
            _renderer.GeometryWidth = sizeInfo.NewSize.Width;
        }

        #endregion

        #region Properties

        public Brush Fill
        {
            get { return (Brush) GetValue(FillProperty); }
            set { SetValue(FillProperty, value); }
        }

        private static void HandleFillChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var value = e.NewValue;
            // Compares boxed references, so only an identical Brush instance is skipped. An equal
            // but separate brush is still passed on.
            if (value == e.OldValue)
            {
                return;
            }

            var image = (HardnessPreviewImage) o;
            if (image._renderer != null)
            {
                image._renderer.Fill = (Brush) value;
            }
        }

        public Geometry Geometry
        {
            get { return (Geometry) GetValue(GeometryProperty); }
            set { SetValue(GeometryProperty, value); }
        }

        private static void HandleGeometryChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var value = e.NewValue;
            if (value == e.OldValue)
            {
                return;
            }

            var image = (HardnessPreviewImage) o;
            if (image._renderer != null)
            {
                image._renderer.Geometry = (Geometry) value;
            }
        }

        public double Hardness
        {
            get { return (double) GetValue(HardnessProperty); }
            set { SetValue(HardnessProperty, value); }
        }

        /// <summary>
        /// Unlike Fill and Geometry, this callback has no equality check and forwards every change
        /// it receives.
        /// </summary>
        private static void HandleHardnessChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var image = (HardnessPreviewImage) o;
            if (image._renderer != null)
            {
                image._renderer.Hardness = (double) e.NewValue;
            }
        }

        public double Rotation
        {
            get { return (double) GetValue(RotationProperty); }
            set { SetValue(RotationProperty, value); }
        }

        private static void HandleRotationChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var image = (HardnessPreviewImage) o;
            if (image._renderer != null)
            {
                image._renderer.RotationAngle = (double) e.NewValue;
            }
        }

        public bool UseGeometryRatio
        {
            get { return (bool) GetValue(UseGeometryRatioProperty); }
            set { SetValue(UseGeometryRatioProperty, value); }
        }

        private static void HandleUseGeometryRatioChanged(DependencyObject o,
            DependencyPropertyChangedEventArgs e)
        {
            var image = (HardnessPreviewImage) o;
            if (image._renderer != null)
            {
                image._renderer.UseGeometryRatio = (bool) e.NewValue;
            }
        }

        #endregion
    }
}
