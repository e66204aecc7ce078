using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Telranix.MediaExpert.Editor.Controls
{
    /// <summary>
    /// The editor's view of the document: shows the DesignView scaled by Scale around the document
    /// point (CenterX, CenterY) under the adorner layer, and keeps the compare image and fast image the shell sets.
    /// </summary>
    public sealed class Artboard : ContentControl
    {
        public static readonly DependencyProperty CenterXProperty = DependencyProperty.Register("CenterX", typeof(double), typeof(Artboard), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsArrange));

        public static readonly DependencyProperty CenterYProperty = DependencyProperty.Register("CenterY", typeof(double), typeof(Artboard), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsArrange));

        public static readonly DependencyProperty ScaleProperty = DependencyProperty.Register("Scale", typeof(double), typeof(Artboard), new FrameworkPropertyMetadata(1.0, FrameworkPropertyMetadataOptions.AffectsArrange));

        public static readonly DependencyProperty CompareImageProperty = DependencyProperty.Register("CompareImage", typeof(ImageSource), typeof(Artboard), new UIPropertyMetadata());

        public static readonly DependencyProperty FastImageProperty = DependencyProperty.Register("FastImage", typeof(ImageSource), typeof(Artboard), new UIPropertyMetadata());

        public static readonly DependencyProperty FastImageSizeProperty = DependencyProperty.Register("FastImageSize", typeof(Size), typeof(Artboard), new UIPropertyMetadata(Size.Empty));

        public static readonly DependencyProperty SplitModeProperty = DependencyProperty.Register("SplitMode", typeof(ArtboardSplitMode), typeof(Artboard), new UIPropertyMetadata(ArtboardSplitMode.None));

        public static readonly DependencyProperty CroppedAreaBrushProperty = DependencyProperty.Register("CroppedAreaBrush", typeof(Brush), typeof(Artboard), new UIPropertyMetadata(new SolidColorBrush(Color.FromArgb(128, 0, 0, 0))));

        private static readonly double[] ZoomLevels = { 0.05, 0.1, 0.25, 0.5, 0.75, 1, 1.5, 2, 3, 4, 6, 8, 16 };

        private readonly DesignView _designView = new DesignView();

        public Artboard()
        {
            // The editor's adorner layer (handles, frames) lies over the design view, unzoomed; a click beside the
            // document hits the artboard too, so the tool gets it (the pointer tool then unselects).
            Content = new Grid { Background = Brushes.Transparent, Children = { _designView, new AdornerDecorator() } };
            ClipToBounds = true;
        }

        public DesignView DesignView
        {
            get { return _designView; }
        }

        public double CenterX
        {
            get { return (double)GetValue(CenterXProperty); }
            set { SetValue(CenterXProperty, value); }
        }

        public double CenterY
        {
            get { return (double)GetValue(CenterYProperty); }
            set { SetValue(CenterYProperty, value); }
        }

        public double Scale
        {
            get { return (double)GetValue(ScaleProperty); }
            set { SetValue(ScaleProperty, value); }
        }

        public ImageSource CompareImage
        {
            get { return (ImageSource)GetValue(CompareImageProperty); }
            set { SetValue(CompareImageProperty, value); }
        }

        public ImageSource FastImage
        {
            get { return (ImageSource)GetValue(FastImageProperty); }
            set { SetValue(FastImageProperty, value); }
        }

        public Size FastImageSize
        {
            get { return (Size)GetValue(FastImageSizeProperty); }
            set { SetValue(FastImageSizeProperty, value); }
        }

        public ArtboardSplitMode SplitMode
        {
            get { return (ArtboardSplitMode)GetValue(SplitModeProperty); }
            set { SetValue(SplitModeProperty, value); }
        }

        public Brush CroppedAreaBrush
        {
            get { return (Brush)GetValue(CroppedAreaBrushProperty); }
            set { SetValue(CroppedAreaBrushProperty, value); }
        }

        /// <summary>
        /// The next zoom level above (steps &gt; 0) or below (steps &lt; 0) the current scale.
        /// </summary>
        public double GetIncrementedScale(int steps)
        {
            var scale = Scale;
            if (steps > 0)
                return ZoomLevels.Where(z => z > scale + 1e-9).DefaultIfEmpty(ZoomLevels.Last()).First();
            if (steps < 0)
                return ZoomLevels.Where(z => z < scale - 1e-9).DefaultIfEmpty(ZoomLevels.First()).Last();
            return scale;
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            var size = base.ArrangeOverride(arrangeBounds);
            var scale = Scale;
            _designView.RenderTransform = new MatrixTransform(scale, 0, 0, scale,
                                                              arrangeBounds.Width / 2 - CenterX * scale,
                                                              arrangeBounds.Height / 2 - CenterY * scale);
            return size;
        }
    }

    /// <summary>
    /// Shows the edited document with its selection layer above it.
    /// </summary>
    public sealed class DesignView : Decorator
    {
        private Document _document;

        public Document Document
        {
            get { return _document; }
            set
            {
                if (Child != null)
                    ((Grid)Child).Children.Clear();
                _document = value;
                Child = value == null ? null : new Grid { Children = { value.Output, value.SelectionLayer.Output } };
            }
        }

        protected override Size MeasureOverride(Size constraint)
        {
            base.MeasureOverride(new Size(double.PositiveInfinity, double.PositiveInfinity));
            return new Size();
        }

        protected override Size ArrangeOverride(Size arrangeSize)
        {
            var child = Child;
            if (child != null)
                child.Arrange(new Rect(child.DesiredSize));
            return arrangeSize;
        }
    }

    /// <summary>
    /// A tool canvas that follows the crop size of the document.
    /// </summary>
    public interface ICropSizeAware
    {
    }

    /// <summary>
    /// A tool canvas placed over the design view, that follows its transform.
    /// </summary>
    public interface IDesignViewTransformAware
    {
    }
}
