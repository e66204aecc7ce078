/*
 * Keeps a crop rectangle, CroppedArea, in step with a template element that the user moves and
 * sizes through its RenderTransform. The rectangle is stored in that transform as a scale equal to
 * its size followed by a translation to its centre. UpdateTargetArea writes this encoding and
 * GetRectFromTransform reads it back. The private MoveSizeTransform property is bound two-way to
 * the element's RenderTransform, and the _shouldProcessChange flag stops each side's own write
 * from being handled as a new edit. Rectangles reaching past MaxSize are pulled back by a deferred
 * set, and CroppedAreaGeometry is rebuilt as the control's area minus the crop.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Ink;
using System.Windows.Input.StylusPlugIns;
using System.Windows.Media;
using System.Windows.Threading;

using Telranix.MediaExpert.Editor.Controls;
using Telranix.MediaExpert.Editor.Helpers;

namespace Telranix.MediaExpert.Editor.ToolsCanvas
{
    [TemplatePart(Name = TargetAreaPartName, Type = typeof(FrameworkElement))]
    public sealed class CropDocumentCanvas : Control, ICropSizeAware, IDesignViewTransformAware
    {
        /// <summary>
        /// A template without an element of this name leaves TargetArea null, so no transform is
        /// bound and only CroppedAreaGeometry follows CroppedArea.
        /// </summary>
        public const string TargetAreaPartName = "TargetAreaPart";
        public static readonly DependencyProperty CroppedAreaProperty = DependencyProperty.Register("CroppedArea", typeof(Rect), typeof(CropDocumentCanvas), new UIPropertyMetadata(default(Rect), OnCroppedAreaChanged));
        public static readonly DependencyProperty CroppedAreaBrushProperty = Controls.Artboard.CroppedAreaBrushProperty.AddOwner(typeof(CropDocumentCanvas));
        private static readonly DependencyPropertyKey CroppedAreaGeometryPropertyKey = DependencyProperty.RegisterReadOnly("CroppedAreaGeometry", typeof(Geometry), typeof(CropDocumentCanvas), new UIPropertyMetadata());
        public static readonly DependencyProperty CroppedAreaGeometryProperty = CroppedAreaGeometryPropertyKey.DependencyProperty;
        private static readonly DependencyPropertyKey CropTransformPropertyKey = DependencyProperty.RegisterReadOnly("CropTransform", typeof(Transform), typeof(CropDocumentCanvas), new UIPropertyMetadata());
        public static readonly DependencyProperty CropTransformProperty = CropTransformPropertyKey.DependencyProperty;
        public static readonly DependencyProperty DesignViewTransformProperty = DependencyProperty.Register("DesignViewTransform", typeof(Transform), typeof(CropDocumentCanvas), new UIPropertyMetadata(Transform.Identity, OnDesignViewTransformChanged));
        public static readonly DependencyProperty KeepAspectRatioProperty = DependencyProperty.Register("KeepAspectRatio", typeof(bool), typeof(CropDocumentCanvas), new UIPropertyMetadata(true));
        /// <summary>
        /// Mirrors the target element's RenderTransform through the binding made in the TargetArea
        /// setter; its callback is where the user's moves and resizes arrive.
        /// </summary>
        private static readonly DependencyProperty MoveSizeTransformProperty = DependencyProperty.Register("MoveSizeTransform", typeof(Transform), typeof(CropDocumentCanvas), new UIPropertyMetadata(OnMoveSizeTransformChanged));
        /// <summary>
        /// While false, both change callbacks return at once, so writes the control makes itself
        /// are not taken as fresh edits.
        /// </summary>
        private bool _shouldProcessChange;
        private FrameworkElement _targetArea;

        public CropDocumentCanvas()
        {
            _shouldProcessChange = true;
        }

        static CropDocumentCanvas()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(CropDocumentCanvas), new FrameworkPropertyMetadata(typeof(CropDocumentCanvas)));
        }

        /// <summary>
        /// Clamps the origin to zero and trims the size to MaxSize, with slack below one unit: X =
        /// -0.5 has a ceiling of 0 and is kept; with MaxSize.Width 800, a Right of 800.9 floors to
        /// 800 and is kept, while 801.2 cuts Width to 800 - X.
        /// </summary>
        private Rect ClipRect(Rect rect)
        {
            if (Math.Ceiling(rect.X) < 0)
            {
                rect.X = 0;
            }
            if (Math.Ceiling(rect.Y) < 0)
            {
                rect.Y = 0;
            }
            if (Math.Floor(rect.Right) > Math.Ceiling(MaxSize.Width))
            {
                Size src = MaxSize;
                rect.Width = src.Width - rect.X;
            }
            if (Math.Floor(rect.Bottom) > Math.Ceiling(MaxSize.Height))
            {
                rect.Height = MaxSize.Height - rect.Y;
            }
            return rect;
        }

        /// <summary>
        /// Reverses the encoding from UpdateTargetArea by taking half the scale off the centre,
        /// e.g. scale (100, 50) at translation (60, 45) gives Rect(10, 20, 100, 50). A negative
        /// scale collapses that axis: scale.X -40 at translation 100 ends at X 160, width 0.
        /// </summary>
        private static Rect GetRectFromTransform(Transform t)
        {
            CanonicalDecomposition decomposition = new CanonicalDecomposition(t.Value);
            Vector translation = decomposition.Translation;
            Vector scale = decomposition.Scale;
            translation.X -= scale.X / 2.0;
            translation.Y -= scale.Y / 2.0;
            if (scale.X < 0)
            {
                translation.X -= scale.X;
                scale.X = 0;
            }
            if (scale.Y < 0)
            {
                translation.Y -= scale.Y;
                scale.Y = 0;
            }
            return new Rect(translation.X, translation.Y, scale.X, scale.Y);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            TargetArea = GetTemplateChild(TargetAreaPartName) as FrameworkElement;
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            UpdateCroppedAreaGeometry();
        }

        /// <summary>
        /// Builds the part of the control lying outside CroppedArea: the full render rectangle
        /// minus the crop rectangle mapped through DesignViewTransform, rebuilt on resize too.
        /// </summary>
        private void UpdateCroppedAreaGeometry()
        {
            Rect rect = CroppedArea;
            Transform transform = DesignViewTransform;
            RectangleGeometry include = new RectangleGeometry(new Rect(RenderSize));
            // The transform is cloned because freezing the combined geometry also freezes its
            // parts, which would otherwise freeze the object held by DesignViewTransform.
            RectangleGeometry exclude = new RectangleGeometry(rect, 0, 0, transform == null ? null : transform.Clone());
            CombinedGeometry geometry = new CombinedGeometry(GeometryCombineMode.Exclude, include, exclude);
            geometry.Freeze();
            CroppedAreaGeometry = geometry;
        }

        /// <summary>
        /// Writes CroppedArea onto the element, e.g. Rect(10, 20, 100, 50) becomes scale (100, 50)
        /// then translation (60, 45).
        /// </summary>
        private void UpdateTargetArea()
        {
            FrameworkElement targetArea = TargetArea;
            if (targetArea == null)
            {
                return;
            }
            // The binding carries this new transform back into MoveSizeTransform, and the guard
            // makes that callback do nothing.
            _shouldProcessChange = false;
            try
            {
                Rect croppedArea = CroppedArea;
                Matrix matrix = default(Matrix);
                // Each scale is at least 1, so an empty rectangle still gives no zero scale.
                matrix.Scale(Math.Max(croppedArea.Width, 1), Math.Max(croppedArea.Height, 1));
                matrix.Translate(croppedArea.X + (croppedArea.Width / 2), croppedArea.Y + (croppedArea.Height / 2));
                targetArea.RenderTransform = new MatrixTransform(matrix);
            }
            finally
            {
                _shouldProcessChange = true;
            }
        }

        public Rect CroppedArea
        {
            get { return (Rect)GetValue(CroppedAreaProperty); }
            set { SetValue(CroppedAreaProperty, value); }
        }

        /// <summary>
        /// A rectangle reaching beyond (0, 0, MaxSize) is replaced by its intersection with that
        /// area; otherwise the geometry and the element are updated.
        /// </summary>
        private static void OnCroppedAreaChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            CropDocumentCanvas control = (CropDocumentCanvas)o;
            if (!control._shouldProcessChange)
            {
                return;
            }
            Rect croppedArea = (Rect)e.NewValue;
            Rect rect2 = Rect.Intersect(croppedArea, new Rect(control.MaxSize));
            if (!Tolerances.AreClose(croppedArea, rect2))
            {
                // The corrected value is set later through the dispatcher rather than inside this
                // callback, and that second change then runs through this callback again.
                control.Dispatcher.BeginInvoke(new Action(() => control.SetValue(CroppedAreaProperty, rect2)));
            }
            else
            {
                Rect rect3 = control.ClipRect(croppedArea);
                if (rect3 != croppedArea)
                {
                    control.CroppedArea = croppedArea;
                }
                control.UpdateCroppedAreaGeometry();
                control.UpdateTargetArea();
            }
        }

        public Brush CroppedAreaBrush
        {
            get { return (Brush)GetValue(CroppedAreaBrushProperty); }
            set { SetValue(CroppedAreaBrushProperty, value); }
        }

        public Geometry CroppedAreaGeometry
        {
            get { return (Geometry)GetValue(CroppedAreaGeometryProperty); }
            private set { SetValue(CroppedAreaGeometryPropertyKey, value); }
        }

        public Transform CropTransform
        {
            get { return (Transform)GetValue(CropTransformProperty); }
            set { SetValue(CropTransformPropertyKey, value); }
        }

        public Transform DesignViewTransform
        {
            get { return (Transform)GetValue(DesignViewTransformProperty); }
            set { SetValue(DesignViewTransformProperty, value); }
        }

        private static void OnDesignViewTransformChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            CropDocumentCanvas control = (CropDocumentCanvas)o;
            control.UpdateCroppedAreaGeometry();
        }

        public bool KeepAspectRatio
        {
            get { return (bool)GetValue(KeepAspectRatioProperty); }
            set { SetValue(KeepAspectRatioProperty, value); }
        }

        /// <summary>
        /// Because this is a plain CLR property, changing it raises no callback, so CroppedArea is
        /// checked against a new size only on its next change.
        /// </summary>
        public Size MaxSize { get; set; }

        /// <summary>
        /// A rectangle read from the new transform is accepted when it lies within (0, 0, MaxSize).
        /// Otherwise the previous transform is restored if it was in bounds, or failing that the
        /// element is snapped to the in-bounds intersection.
        /// </summary>
        private static void OnMoveSizeTransformChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            CropDocumentCanvas control = (CropDocumentCanvas)o;
            if (!control._shouldProcessChange)
            {
                return;
            }
            Transform t = e.NewValue as Transform;
            if (t == null)
            {
                return;
            }
            // With the guard off, setting CroppedArea below leaves its callback silent, so no
            // transform is written back onto the element being dragged; the geometry is therefore
            // rebuilt here.
            control._shouldProcessChange = false;
            try
            {
                Rect rectFromTransform = GetRectFromTransform(t);
                Rect rect2 = Rect.Intersect(rectFromTransform, new Rect(control.MaxSize));
                Transform transform2 = e.OldValue as Transform;
                if (!Tolerances.AreClose(rectFromTransform, rect2))
                {
                    if (transform2 != null)
                    {
                        rectFromTransform = GetRectFromTransform(transform2);
                        rect2 = Rect.Intersect(rectFromTransform, new Rect(control.MaxSize));
                        if (Tolerances.AreClose(rectFromTransform, rect2))
                        {
                            // Deferred so the revert lands after the current transfer, with the
                            // guard restored; it is then handled as an in-bounds change.
                            o.Dispatcher.BeginInvoke(new Action(() => o.SetValue(MoveSizeTransformProperty, transform2)));
                            return;
                        }
                    }
                    Matrix matrix = Matrix.Identity;
                    matrix.Scale(Math.Max(rect2.Width, 1), Math.Max(rect2.Height, 1));
                    matrix.Translate(rect2.X + (rect2.Width / 2), rect2.Y + (rect2.Height / 2));
                    MatrixTransform mt = new MatrixTransform(matrix);
                    mt.Freeze();
                    o.Dispatcher.BeginInvoke(new Action(() => o.SetValue(MoveSizeTransformProperty, mt)));
                }
                else
                {
                    control.CroppedArea = rect2;
                    control.UpdateCroppedAreaGeometry();
                }
            }
            finally
            {
                control._shouldProcessChange = true;
            }
        }

        private FrameworkElement TargetArea
        {
            get
            {
                return _targetArea;
            }
            set
            {
                if (_targetArea == value)
                {
                    return;
                }
                _targetArea = value;
                if (value == null)
                {
                    this.ClearValue(MoveSizeTransformProperty);
                }
                else
                {
                    // The guard covers the first transfer of the element's existing
                    // RenderTransform, which would otherwise overwrite CroppedArea.
                    // UpdateTargetArea then puts the current CroppedArea onto the element.
                    _shouldProcessChange = false;
                    try
                    {
                        this.Bind(MoveSizeTransformProperty, value, FrameworkElement.RenderTransformProperty, BindingMode.TwoWay);
                        UpdateTargetArea();
                    }
                    finally
                    {
                        _shouldProcessChange = true;
                    }
                }
            }
        }
    }
}
