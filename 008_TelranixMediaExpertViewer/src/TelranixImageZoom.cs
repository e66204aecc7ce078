/*
 * A WPF Image subclass that shows a Photo's original bitmap inside a parent Canvas and lets the
 * user zoom, pan and rotate it through a rotate, scale and translate TransformGroup. The Zoom,
 * TranslateX, TranslateY and Angle dependency properties have change callbacks that write each new
 * value into the matching transform. Scaled holds the ratio that fits the bitmap into the Canvas,
 * and the scale transform uses Zoom divided by Scaled. Assigning Photo runs UpdatePhoto, which
 * works out Scaled, the transform centres, the stretch mode and the starting Zoom. Zoom commands
 * clamp their target to the range 0.01 to 10 and animate the three properties with a storyboard,
 * whose completion handlers then store the final values as plain local values.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;

namespace Telranix.MediaExpert.Viewer
{
    public class TelranixImageZoom: Image
    {
        #region DependencyProperty

        public static readonly DependencyProperty OuterCorrectionProperty = DependencyProperty.Register("OuterCorrection", typeof(int), typeof(TelranixImageZoom), new UIPropertyMetadata(6));
        public static readonly DependencyProperty ZoomDeltaMultiplierProperty = DependencyProperty.Register("ZoomDeltaMultiplier", typeof(double), typeof(TelranixImageZoom), new UIPropertyMetadata(1.2));
        /// <summary>
        /// The default of 300 ms is used in DoAnimation both as each animation's Duration and as
        /// its single key frame's KeyTime, so every zoom or pan moves linearly over that span.
        /// </summary>
        public static readonly DependencyProperty AnimationLengthProperty = DependencyProperty.Register("AnimationLength", typeof(TimeSpan), typeof(TelranixImageZoom), new UIPropertyMetadata(TimeSpan.FromMilliseconds(300)));
        /// <summary>
        /// The change callbacks of TranslateX, TranslateY, Zoom and Angle write straight into the
        /// transforms, so a storyboard that animates these properties moves the image frame by
        /// frame without any other code.
        /// </summary>
        public static readonly DependencyProperty TranslateXProperty = DependencyProperty.Register("TranslateX", typeof(double), typeof(TelranixImageZoom),
                new UIPropertyMetadata((double)0, new PropertyChangedCallback(TranslateXPropertyChanged)));
        public static readonly DependencyProperty TranslateYProperty = DependencyProperty.Register("TranslateY", typeof(double), typeof(TelranixImageZoom),
                new UIPropertyMetadata((double)0, new PropertyChangedCallback(TranslateYPropertyChanged)));
        public static readonly DependencyProperty ZoomProperty = DependencyProperty.Register("Zoom", typeof(double), typeof(TelranixImageZoom),
                new UIPropertyMetadata((double)1, new PropertyChangedCallback(ZoomPropertyChanged)));
        /// <summary>
        /// Scaled has no callback: it is written by GetImageControlRatio and only takes effect when
        /// the scale is next worked out from Zoom / Scaled.
        /// </summary>
        public static readonly DependencyProperty ScaledProperty = DependencyProperty.Register("Scaled", typeof(double), typeof(TelranixImageZoom),
                new UIPropertyMetadata((double)1));
        /// <summary>
        /// The callback only re-raises the change as the bubbling IsZoomingChanged routed event; no
        /// code in this class sets IsZooming.
        /// </summary>
        public static readonly DependencyProperty IsZoomingProperty = DependencyProperty.Register("IsZooming", typeof(bool), typeof(TelranixImageZoom),
                new UIPropertyMetadata(false, new PropertyChangedCallback(IsZoomingPropertyChanged)));
        public static readonly DependencyProperty AngleProperty = DependencyProperty.Register("Angle", typeof(double), typeof(TelranixImageZoom),
                new UIPropertyMetadata((double)0, new PropertyChangedCallback(AnglePropertyChanged)));
        /// <summary>
        /// Setting Photo to a new instance reloads the control through PhotoPropertyChanged; the
        /// CLR setter also covers reassigning the same instance.
        /// </summary>
        public static readonly DependencyProperty PhotoProperty = DependencyProperty.Register("Photo", typeof(Photo), typeof(TelranixImageZoom),
                new UIPropertyMetadata(null, new PropertyChangedCallback(PhotoPropertyChanged)));
        

        //DefaultStyleKeyProperty값 설정해 스타일 사용할수 있게 한다.
        static TelranixImageZoom()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TelranixImageZoom), new FrameworkPropertyMetadata(typeof(TelranixImageZoom)));
        }

        public PhotoZoomModes GetMode()
        {
            return _mode;
        }
        private readonly TranslateTransform _transTranslate;
        private readonly ScaleTransform _transScale;
        private readonly RotateTransform _transRotate;
        private readonly TransformGroup _transGroup;
        /// <summary>
        /// Holds the current zoom mode. SetMode, SetModeDirect and UpdatePhoto set it, DoZoom and
        /// SetZoomTranslateXY switch it to Custom, and GetMode returns it.
        /// </summary>
        private PhotoZoomModes _mode;
        /// <summary>
        /// Each DoAnimation call raises this counter. The Completed handlers of older storyboards
        /// compare their captured value with it and do nothing, so an animation that a newer one
        /// has replaced cannot write its stale end values.
        /// </summary>
        private int _animationGeneration;
        public TelranixImageZoom()
        {       

            this._transTranslate = new TranslateTransform();
            this._transScale = new ScaleTransform();
            this._transRotate = new RotateTransform();
            this._transGroup = new TransformGroup();
            
            // The children apply in this order: rotate first, then scale, then translate. So the
            // translation is in parent units and is not multiplied by the zoom.
            this._transGroup.Children.Add(this._transRotate);
            this._transGroup.Children.Add(this._transScale);
            this._transGroup.Children.Add(this._transTranslate);
            _mode = PhotoZoomModes.Uniform;
        }

        #endregion

        #region Properties

        public int OuterCorrection
        {
            get { return (int)this.GetValue(OuterCorrectionProperty); }
            set { this.SetValue(OuterCorrectionProperty, value); }
        }

        //마우스 스크롤시에 확대, 축소율
        public double ZoomDeltaMultiplier
        {
            get { return (double)this.GetValue(ZoomDeltaMultiplierProperty); }
            set { this.SetValue(ZoomDeltaMultiplierProperty, value); }
        }

        public TimeSpan AnimationLength
        {
            get { return (TimeSpan)this.GetValue(AnimationLengthProperty); }
            set { this.SetValue(AnimationLengthProperty, value); }
        }

        //가로 이동
        public double TranslateX
        {
            get
            {
                return (double)GetValue(TranslateXProperty);
            }
            set
            {
                // Passing null to BeginAnimation removes any running or held animation on the
                // property. Without it, a HoldEnd animation from DoAnimation would keep hiding the
                // local value set next.
                BeginAnimation(TranslateXProperty, null);
                SetValue(TranslateXProperty, (double)value);
            }
        }
        //세로 이동
        public double TranslateY
        {
            get { return (double)GetValue(TranslateYProperty); }
            set
            {
                BeginAnimation(TranslateYProperty, null);
                SetValue(TranslateYProperty, (double)value);
            }
        }
        //확대 비율, 이미지 전체맞춤시점을 1로한다.
        public double Zoom
        {
            get { return (double)GetValue(ZoomProperty); }
            set
            {
                // Assigning the same value raises no change callback, so UpdateZoom re-applies
                // ScaleX/ScaleY directly. This picks up a changed Scaled or changed flip flags. In
                // this path a running zoom animation is not cleared.
                if (value == (double)GetValue(ZoomProperty))
                {
                    UpdateZoom(value);
                    return;
                }
                BeginAnimation(ZoomProperty, null);
                SetValue(ZoomProperty, (double)value);
            }
        }
        public double Scaled
        {
            get { return (double)GetValue(ScaledProperty); }
            set { this.SetValue(ScaledProperty, (double)value); }
        }
        public bool IsZooming
        {
            get { return (bool)GetValue(IsZoomingProperty); }
            set { this.SetValue(IsZoomingProperty, value); }
        }
        public double Angle
        {
            get { return (double)GetValue(AngleProperty); }
            set
            {
                // An unchanged angle returns at once, so the rotate transform is not touched;
                // UpdatePhoto therefore sets _transRotate.Angle itself after assigning Angle.
                if (value == (double)GetValue(AngleProperty)) return;
                BeginAnimation(AngleProperty, null);
                SetValue(AngleProperty, (double)value);
            }
        }
        public Photo Photo
        {
            get { return (Photo)GetValue(PhotoProperty); }
            set
            {
                // Reassigning the same Photo instance raises no property change, so OnUpdatePhoto
                // is called directly to reload it. A different instance reloads through
                // PhotoPropertyChanged instead.
                Photo tmpPhoto = (Photo)GetValue(PhotoProperty);
                SetValue(PhotoProperty, value);
                if (tmpPhoto == value)
                    OnUpdatePhoto(true);
            }
        }

        #endregion

        #region EventHandlers

        //Dependency속성이 변경될때 호출하는 함수
        private static void TranslateXPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TelranixImageZoom imageZoom = (TelranixImageZoom)d;
            if (imageZoom._transTranslate == null) return;
            imageZoom._transTranslate.X = (double)e.NewValue;
        }
        private static void TranslateYPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TelranixImageZoom imageZoom = (TelranixImageZoom)d;
            if (imageZoom._transTranslate == null) return;
            imageZoom._transTranslate.Y = (double)e.NewValue;
        }
        //Dependency속성이 변경될때 호출하는 함수, static함수만 의존속성문법에 넣을수 있다.
        private static void ZoomPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TelranixImageZoom imageZoom = (TelranixImageZoom)d;
            if (imageZoom._transScale == null) return;
            double delta = (double)e.NewValue;
            // Dividing by a NaN or infinite Scaled would give unusable scale factors, so the
            // transform is left as it was.
            if (double.IsNaN(imageZoom.Scaled) || double.IsInfinity(imageZoom.Scaled))
            {
                return;
            }
            // Dividing by Scaled makes Zoom relative to the bitmap's pixel size. For example, with
            // Scaled 0.5 (fit at half size) and Zoom 1, ScaleX becomes 2, and a horizontal flip
            // makes it -2.
            imageZoom._transScale.ScaleX = delta / imageZoom.Scaled
                * (imageZoom.Photo.IsFlipX ? -1 : 1);
            imageZoom._transScale.ScaleY = delta / imageZoom.Scaled
                * (imageZoom.Photo.IsFlipY ? -1 : 1);
            // ZoomChanged carries the old and new Zoom and bubbles, but it is raised only once the
            // Photo reports IsLoaded.
            var arg = new RoutedPropertyChangedEventArgs<double>((double)e.OldValue, (double)e.NewValue);
            arg.RoutedEvent = TelranixImageZoom.ZoomChangedEvent;
            if (imageZoom.Photo.IsLoaded())
                imageZoom.RaiseEvent(arg);
        }
        /// <summary>
        /// Reads the current Zoom property rather than its argument; its only caller passes a value
        /// equal to Zoom. It has the same NaN/Infinity guard as ZoomPropertyChanged.
        /// </summary>
        void UpdateZoom(double zoom)
        {
            if (_transScale == null) return;
            if (double.IsNaN(Scaled) || double.IsInfinity(Scaled))
            {
                return;
            }
            _transScale.ScaleX = Zoom / Scaled
                * (Photo.IsFlipX ? -1 : 1);
            _transScale.ScaleY = Zoom / Scaled
                * (Photo.IsFlipY ? -1 : 1);
            
        }
        /// <summary>
        /// Works out where the transformed image lies in the parent Canvas and nudges the
        /// translation so that at least 8 units of it stay inside on each axis. Example: bitmap
        /// width 1000, Scaled 0.5 gives scaledWidth 500. On an 800-wide canvas ptLeft is 150 and
        /// diffX is 250. With ScaleX 2 and translate X -1000, centerTransX is -600, diffX becomes
        /// 500 and ptLeft becomes -1100. Then right is -100, so deltaX is 108.
        /// </summary>
        private void CorrectOuterTransform()
        {
            Canvas parent = this.Parent as Canvas;
            if (parent == null) return;
            if (this.Source == null) return;
            if (this.Source.Height <= 0) return;
            if (this.Source.Width <= 0) return;
            // The rectangle uses the Photo's original bitmap pixel size; the Source checks above
            // only stop early when there is nothing to measure.
            BitmapSource bs = this.Photo.GetOrigin();
            double scaledHeight = bs.PixelHeight * Scaled;
            double scaledWidth = bs.PixelWidth * Scaled;

            double ptTop = (parent.ActualHeight - scaledHeight) / 2.0;
            double ptLeft = (parent.ActualWidth - scaledWidth) / 2.0;
            double centerX = parent.ActualWidth / 2.0;
            double centerY = parent.ActualHeight / 2.0;
            double diffX = centerX - ptLeft;
            double diffY = centerY - ptTop;
            double centerTransX = centerX + _transTranslate.X;
            double centerTransY = centerY + _transTranslate.Y;
            // The scale pivots at the image centre, so the distance from centre to edge grows by
            // the scale factor. Abs keeps a flipped image's negative scale from turning the
            // rectangle inside out.
            diffX *= Math.Abs(_transScale.ScaleX);
            diffY *= Math.Abs(_transScale.ScaleY);
            ptLeft = centerTransX - diffX;
            ptTop = centerTransY - diffY;

            double right = (scaledWidth) * Math.Abs(_transScale.ScaleX) + ptLeft;
            double bottom = (scaledHeight) * Math.Abs(_transScale.ScaleY) + ptTop;

            double deltaX = 0;
            double deltaY = 0;
            bool corrected = false;

            // Each axis is corrected on one side only, pulling the image back from whichever edge
            // it has fully left.
            if (right < 8)
            {
                deltaX = 8 - right;
                corrected = true;
            }
            else if (ptLeft + 8 > parent.ActualWidth)
            {
                deltaX = -(ptLeft + 8 - parent.ActualWidth);
                corrected = true;
            }

            if (bottom < 8)
            {
                deltaY = 8 - bottom;
                corrected = true;
            }
            else if (ptTop + 8 > parent.ActualHeight)
            {
                deltaY = -(ptTop + 8 - parent.ActualHeight);
                corrected = true;
            }

            if (!corrected) return;
            // The transform is moved first, then both properties are brought in line with it, with
            // any held animation cleared so the new values are not hidden.
            _transTranslate.X += deltaX;
            _transTranslate.Y += deltaY;
            BeginAnimation(TranslateXProperty, null);
            SetValue(TranslateXProperty, _transTranslate.X);
            BeginAnimation(TranslateYProperty, null);
            SetValue(TranslateYProperty, _transTranslate.Y);
        }
        public event RoutedPropertyChangedEventHandler<double> ZoomChanged
        {
            add { this.AddHandler(ZoomChangedEvent, value); }
            remove { this.RemoveHandler(ZoomChangedEvent, value); }
        }

        public static readonly RoutedEvent ZoomChangedEvent =
            EventManager.RegisterRoutedEvent("ZoomChanged", RoutingStrategy.Bubble,
            typeof(RoutedPropertyChangedEventHandler<double>), typeof(TelranixImageZoom));

        private static void IsZoomingPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TelranixImageZoom tmp = (TelranixImageZoom)d;

            RoutedPropertyChangedEventArgs<bool> arg = new RoutedPropertyChangedEventArgs<bool>((bool)e.OldValue, (bool)e.NewValue);
            arg.RoutedEvent = TelranixImageZoom.IsZoomingChangedEvent;
            tmp.RaiseEvent(arg);
        }

        public event RoutedPropertyChangedEventHandler<bool> IsZoomingChanged
        {
            add { this.AddHandler(IsZoomingChangedEvent, value); }
            remove { this.RemoveHandler(IsZoomingChangedEvent, value); }
        }

        public static readonly RoutedEvent IsZoomingChangedEvent =
            EventManager.RegisterRoutedEvent("IsZoomingChanged", RoutingStrategy.Bubble,
            typeof(RoutedPropertyChangedEventHandler<bool>), typeof(TelranixImageZoom));
        private static void AnglePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TelranixImageZoom imageZoom = (TelranixImageZoom)d;
            if (imageZoom._transRotate == null) return;
            double delta = (double)e.NewValue;
            // The rotation shown is the user Angle plus the Photo's AngleFix offset. The same sum
            // is used in UpdatePhoto and OnRenderSizeChanged.
            imageZoom._transRotate.Angle = delta + imageZoom.Photo.AngleFix;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Uniform animates to Zoom = Scaled (fit), and Original animates to Zoom 1 (bitmap
        /// pixels); both also recentre the image. Any other mode is only stored.
        /// </summary>
        public void SetMode(PhotoZoomModes mode)
        {
            _mode = mode;
            switch (_mode)
            {
                case PhotoZoomModes.Uniform:
                    DoZoomToFill();
                    break;
                case PhotoZoomModes.Original:
                    DoZoomToOriginal();
                    break;
            }
        }

        /// <summary>
        /// Stores the mode without animating or changing any transform.
        /// </summary>
        public void SetModeDirect(PhotoZoomModes mode)
        {
            _mode = mode;
        }

        /// <summary>
        /// Needs a Canvas parent, a Photo and its original bitmap, and otherwise does nothing.
        /// photoChanged is true only when a Photo is assigned; then the Photo's saved translation
        /// and angle are restored as well.
        /// </summary>
        private void UpdatePhoto(bool photoChanged)
        {
            Canvas parent = this.Parent as Canvas;
            if (parent == null) return;
            if (this.Photo == null) return;
            Photo tmpPhoto = this.Photo;
            BitmapSource bs = tmpPhoto.GetOrigin();

            if (bs == null) return;


            // A Photo without a recorded width, or one that is loaded, takes the bitmap's pixel
            // size as its Width and Height.
            if (tmpPhoto.Width < 1 || tmpPhoto.IsLoaded())
            {
                tmpPhoto.Width = bs.PixelWidth;
                tmpPhoto.Height = bs.PixelHeight;
            }
            int imageWidth = bs.PixelWidth;
            int imageHeight = bs.PixelHeight;
            // The first call fits the Photo's recorded size and is kept in tmpScaled. The second
            // fits the bitmap's pixel size and overwrites Scaled for the rest of the method.
            // Example: canvas 800x600, recorded 400x300 gives tmpScaled 2; bitmap 1600x1200 gives
            // Scaled 0.5.
            GetImageControlRatio(parent.ActualWidth, parent.ActualHeight
                , tmpPhoto.Width, tmpPhoto.Height);

            double tmpScaled = this.Scaled;
            GetImageControlRatio(parent.ActualWidth, parent.ActualHeight,
                  imageWidth, imageHeight);

            // Scale and rotation pivot at the centre of the image as laid out at fit size (pixel
            // size times Scaled).
            _transScale.CenterY = imageHeight * Scaled / 2;
            _transScale.CenterX = imageWidth * Scaled / 2;
            _transRotate.CenterY = imageHeight * Scaled / 2;
            _transRotate.CenterX = imageWidth * Scaled / 2;

            if (tmpPhoto.IsLoaded())
            {
                // A loaded photo with no stretch chosen yet gets Original when the whole bitmap
                // fits the canvas at pixel size, and Uniform otherwise. For example, 640x480 in an
                // 800x600 canvas gives Original.
                if (tmpPhoto.Stretch == PhotoZoomModes.None)
                {
                    if (imageWidth <= parent.ActualWidth
                  && imageHeight <= parent.ActualHeight)
                    {

                        tmpPhoto.Stretch = PhotoZoomModes.Original;

                    }
                    else
                    {
                        tmpPhoto.Stretch = PhotoZoomModes.Uniform;
                    }
                }

            }
            else if (tmpPhoto.Width <= parent.ActualWidth
                && tmpPhoto.Height <= parent.ActualHeight)
            {
                // For a photo that is not loaded and whose recorded size fits the canvas, Zoom
                // becomes the smaller of the recorded-to-pixel size ratios.
                tmpPhoto.Stretch = PhotoZoomModes.Uniform;
                this.Zoom = Math.Min(this.Photo.Width / bs.PixelWidth,
                    this.Photo.Height / bs.PixelHeight);
            }
            else
            {
                // When the recorded size is larger than the canvas, Zoom becomes the larger size
                // ratio times the fit ratio worked out for the recorded size.
                tmpPhoto.Stretch = PhotoZoomModes.Uniform;
                this.Zoom = Math.Max(this.Photo.Width / bs.PixelWidth,
                    this.Photo.Height / bs.PixelHeight) * tmpScaled;
            }

            // The saved translation and angle go through the property setters, which cancel
            // running animations. The rotate transform is also set directly because an unchanged
            // Angle raises no callback.
            if (photoChanged)
            {
                TranslateX = tmpPhoto.TranslateX;
                TranslateY = tmpPhoto.TranslateY;
                Angle = tmpPhoto.Angle;
                _transRotate.Angle = Angle + this.Photo.AngleFix;
            }


            //mode에 따라 다르게
            switch (tmpPhoto.Stretch)
            {
                // Uniform changes Zoom to Scaled only for a loaded photo, so the Zoom set above
                // for unloaded photos stays. Original means bitmap pixel size (Zoom 1), and any
                // other stretch becomes Custom using the Photo's saved Zoom.
                case PhotoZoomModes.Uniform:
                    _mode = PhotoZoomModes.Uniform;
                    if (tmpPhoto.IsLoaded())
                        Zoom = Scaled;

                    break;
                case PhotoZoomModes.Original: //실제크기
                    _mode = PhotoZoomModes.Original;
                    Zoom = 1;
                    break;
                default:
                    _mode = PhotoZoomModes.Custom;
                    Zoom = tmpPhoto.Zoom;
                    break;
            }
        }

        /// <summary>
        /// Always recomputes with photoChanged true, so the Photo's saved position and angle are
        /// restored; repeat is not read.
        /// </summary>
        private void OnUpdatePhoto(bool repeat)
        {
            if (this.Photo != null)
            {
                UpdatePhoto(true);
                
                // Source is taken from the same original bitmap whose pixel size UpdatePhoto just
                // used.
                this.Source = this.Photo.GetOrigin();
            }

        }
        private static void PhotoPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TelranixImageZoom imageZoom = (TelranixImageZoom)d;
            imageZoom.OnUpdatePhoto(false);
        }
        #endregion
        #region Override

        /// <summary>
        /// On every layout size change the fit is recomputed without restoring the saved position.
        /// Then all four property values are re-applied to the transforms, because UpdatePhoto may
        /// skip setting Zoom or leave Zoom unchanged.
        /// </summary>
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            UpdatePhoto(false);



            _transScale.ScaleX = Zoom / Scaled * (Photo.IsFlipX ? -1 : 1);
            _transScale.ScaleY = Zoom / Scaled * (Photo.IsFlipY ? -1 : 1);
            _transRotate.Angle = Angle + this.Photo.AngleFix;
            _transTranslate.X = TranslateX;
            _transTranslate.Y = TranslateY;

            // The transform group becomes the RenderTransform only here, so the transforms have no
            // visible effect before the first render size change.
            this.RenderTransform = _transGroup;   
            base.OnRenderSizeChanged(sizeInfo);
        }
        #endregion
        #region Additional methods
        /// <summary>
        /// Stores in Scaled the largest ratio at which the image fits inside the window. Example:
        /// window 800x600, image 1000x1000 gives ratio 1 and adaption 800, which is more than 600,
        /// so height limits and Scaled is 0.6.
        /// </summary>
        private void GetImageControlRatio(double windowW, double windowH, double imageW, double imageH)
        {
            if (imageW <= 0 || imageH <= 0)
            {
                Scaled = 1;
                return;
            }
            double ratio = imageH / imageW;
            double adaption = windowW * ratio;
            // adaption is the image height when the image is stretched to the window width; if
            // that overflows the window height, height sets the ratio.
            if (adaption > windowH)
            {
                Scaled = windowH / imageH;
            }
            else
            {
                Scaled = windowW / imageW;
            }
            // A NaN or infinite window size would carry into Scaled, so 1 is used instead, keeping
            // later Zoom / Scaled divisions finite.
            if (double.IsNaN(Scaled) || double.IsInfinity(Scaled))
            {
                Scaled = 1;
            }
        }
        /// <summary>
        /// Clears the Photo's saved offset and animates to bitmap pixel size centred in the canvas.
        /// </summary>
        public void DoZoomToOriginal()
        {
            if (this.Photo == null) return;
            if (double.IsNaN(Scaled) || double.IsInfinity(Scaled))
                return;
            this.Photo.TranslateX = 0;
            this.Photo.TranslateY = 0;
            DoZoomAnimation(1, 0, 0);
        }
        /// <summary>
        /// Animates to the fit ratio centred in the canvas; the non-finite Scaled guard keeps a bad
        /// target out of the animation.
        /// </summary>
        public void DoZoomToFill()
        {
            if (this.Photo == null) return;
            if (double.IsNaN(Scaled) || double.IsInfinity(Scaled))
            {
                return;
            }
            this.Photo.TranslateX = 0;
            this.Photo.TranslateY = 0;
            DoZoomAnimation(Scaled, 0, 0);
        }
        /// <summary>
        /// Multiplies Zoom by 1.8 (for example 0.5 to 0.9) and keeps the current translation, so
        /// the image grows about its own centre.
        /// </summary>
        public void DoZoomIncrease()
        {
            if (this.Photo == null) return;
            double target = Zoom * 1.8;
            DoZoomAnimation(target, TranslateX, TranslateY);
        }
        public void DoZoomDecrease()
        {
            if (this.Photo == null) return;
            double target = Zoom / 1.8;
            DoZoomAnimation(target, TranslateX, TranslateY);
        }
        /// <summary>
        /// The point overloads go through DoZoom, which keeps the point under the cursor fixed. For
        /// a point off the image, increase falls back to the image centre (true) and decrease to
        /// the canvas centre (false).
        /// </summary>
        public void DoZoomIncrease(Point ptCenter)
        {
            if (this.Photo == null) return;
            double target = Zoom * 1.8;
            DoZoom(target, ptCenter, true);

        }
        public void DoZoomDecrease(Point ptCenter)
        {
            if (this.Photo == null) return;
            double target = Zoom / 1.8;

            DoZoom(target, ptCenter, false);
        }
        /// <summary>
        /// The point is in parent coordinates. It is shifted by the element's visual offset, mapped
        /// back through the inverse transform group, and compared with the untransformed bounds.
        /// </summary>
        public bool IsClickOnImage(System.Windows.Point pt)
        {
            if (this.Photo == null)
                return false;
            //윈도우에서보는 크기획득
            if (this._transGroup == null)
                return false;
            //윈도우에서보는 이미지의 좌표
            Rect actual_rect = VisualTreeHelper.GetDescendantBounds(this);
            //주어진 pt의 부모로부터얻은 이미지의 상대거리
            Vector offset = VisualTreeHelper.GetOffset(this);

            //주어진 pt를 부모상대좌표계로 변환
            Point newPt = pt;
            newPt.X = pt.X - offset.X;
            newPt.Y = pt.Y - offset.Y;
            //변환된 좌표게 획득
            newPt = this._transGroup.Inverse.Transform(newPt);

            //클릭된 좌표가 이미지도 컨트롤 밖에 있다면 false
            if (newPt.X < 0 || newPt.Y < 0
                || newPt.X > actual_rect.Width || newPt.Y > actual_rect.Height)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns the transformed bounds. Under a Canvas parent, the TransformToAncestor result
        /// replaces the first estimate. Only two opposite corners are mapped, so the result is the
        /// box they span. Empty bounds are returned as they are.
        /// </summary>
        public Rect GetImageBoundRect()
        {
            Rect tmp = VisualTreeHelper.GetDescendantBounds(this);
            if (!tmp.IsEmpty)
            {
                double oldHeight = tmp.Height;
                double oldWidth = tmp.Width;
                Vector offset = VisualTreeHelper.GetOffset(this);

                //윈도우내 좌표획득
                Point pt = new Point(offset.X, offset.Y);
                Point ptExt = new Point(offset.X + tmp.Width, offset.Y + tmp.Height);
                Point newPt = _transGroup.Transform(pt);
                Point newExt = _transGroup.Transform(ptExt);
                tmp.X = Math.Min(newPt.X, newExt.X);
                tmp.Y = Math.Min(newPt.Y, newExt.Y);
                tmp.Width = Math.Abs(newExt.X - newPt.X);
                tmp.Height = Math.Abs(newExt.Y - newPt.Y);

                
                //부모상대 좌표획득
                Canvas parent = this.Parent as Canvas;
                // TransformToAncestor includes the element's RenderTransform and its Canvas
                // position, giving coordinates relative to the parent.
                if (parent != null)
                {
                    Point pt1 = this.TransformToAncestor(parent).Transform(new Point(0, 0));
                    Point pt2 = this.TransformToAncestor(parent).Transform(new Point(oldWidth, oldHeight));
                    tmp.X = Math.Min(pt1.X, pt2.X);
                    tmp.Y = Math.Min(pt1.Y, pt2.Y);
                    tmp.Width = Math.Abs(pt2.X - pt1.X);
                    tmp.Height = Math.Abs(pt2.Y - pt1.Y);

                }
            }
            return tmp;
        }

        /// <summary>
        /// Gives the canvas centre unless bImageCenter is set or the parent is not a Canvas. In
        /// that case it gives the image centre mapped through the transforms plus the visual
        /// offset. With neither available it stays at (0,0).
        /// </summary>
        private Point GetCenterPoint(bool bImageCenter)
        {
            Point tmp = new Point(0, 0);
            Canvas parent = this.Parent as Canvas;


            if (parent != null && !bImageCenter)
            {
                tmp.X = parent.ActualWidth / 2;
                tmp.Y = parent.ActualHeight / 2;
            }
            else if (this._transGroup != null)
            {
                Rect actual_rect = VisualTreeHelper.GetDescendantBounds(this);
                Vector offset = VisualTreeHelper.GetOffset(this);

                tmp.Y = actual_rect.Height / 2;
                tmp.X = actual_rect.Width / 2;
                tmp = this._transGroup.Transform(tmp);
                tmp.X += offset.X;
                tmp.Y += offset.Y;

            }
            return tmp;
        }

        /// <summary>
        /// Same anchor maths as DoZoom but applied at once, without clamping or animation.
        /// Properties are set through their setters, so running animations are cancelled.
        /// </summary>
        public void SetZoomTranslateXY(double zoomTarget, Point ptCenter)
        {
            Point ptClick = ptCenter;

            if (this.Photo == null) return;
            var parent = this.Parent as Canvas;
            if (parent == null) return;


            //parent의 중앙-> Image의중앙
            Vector from_display_center_to_clicked_display_point
                = (ptClick - new Point(parent.ActualWidth / 2, parent.ActualHeight / 2));

            //Image의 원점->Image의 중앙
            Vector _offsetC_Tr = new Vector(TranslateX, TranslateY);

            Vector from_display_center_to_clicked_display_point1 = (ptClick - new Point(parent.ActualWidth / 2, parent.ActualHeight / 2));

            // The clicked point relative to the canvas centre, minus the translation and divided
            // by Zoom, is its position in unzoomed image units. Multiplied by zoomTarget, it gives
            // where that point would land, and the difference is added to the translation.
            Vector scaled_to_display_vector_unclicked
                = (from_display_center_to_clicked_display_point - _offsetC_Tr)
                / Zoom;
            Vector displaycenter_scaled_clicked_center_vector_to_zoomTarget = scaled_to_display_vector_unclicked * (zoomTarget) + _offsetC_Tr;
            Vector clicked_point_offset = from_display_center_to_clicked_display_point1 - displaycenter_scaled_clicked_center_vector_to_zoomTarget;

            // Example: Zoom 1, target 2, no translation, click 100 right of centre. The point
            // would land at 200, so TranslateX becomes -100 and the clicked spot stays under the
            // cursor.
            double newTranslateX = TranslateX + clicked_point_offset.X;
            double newTranslateY = TranslateY + clicked_point_offset.Y;

            Zoom = (zoomTarget);
            TranslateX = newTranslateX;
            TranslateY = newTranslateY;


            _mode = PhotoZoomModes.Custom;

        }
        // 클릭한 곳으로 이동
        public void DoZoom(double zoomTarget, Point ptClick, bool bImageCenter)
        {
            //현재 줌이0.005이상이면 현재줌을 그리고 1.8배에 해당하는 해당하는 이동값을구하였다가 
            //이미지가 줌되는상황이 되면 1.1배 확대됬다가 마지막에비해 비해 0.0005만큼차이나득하는 몇번 반복되다가
            //최종적으로 1.0까지 오게되다가 이동이 추가적으로되다가 0.5였던 값이 1.0으로 올라갔다가 다시
            //올라가는 떨림현상이 발생함.
            if (zoomTarget >= Zoom && Zoom == 10 || zoomTarget <= Zoom && Zoom == 0.01) return;
            // The guard above returns when Zoom already sits exactly at a limit and the target
            // pushes further; that exact comparison holds because out-of-range targets are clamped
            // to those same values. Example: Zoom 8 times 1.8 is 14.4, which is clamped to 10.
            if (zoomTarget > 10) zoomTarget = 10;
            else if (zoomTarget < 0.01) zoomTarget = 0.01;
            Point ptClick_Image = new Point(ptClick.X, ptClick.Y);
            // A point off the image is replaced by a centre point, so the zoom anchors there
            // instead.
            if (!IsClickOnImage(ptClick_Image))
                ptClick_Image = GetCenterPoint(bImageCenter);
            if (this.Photo == null) return;
            Canvas parent = this.Parent as Canvas;
            if (parent == null) return;
            


            //parent의 중앙-> Image의중앙
            Point dispCenter = new Point(parent.ActualWidth / 2, parent.ActualHeight / 2);
            Vector from_display_center_to_clicked_display_point
                = (ptClick_Image - dispCenter);

            //Image의 원점->Image의 중앙
            Vector _offsetC_Tr = new Vector(TranslateX, TranslateY);

            Vector from_display_center_to_clicked_display_point1 = (ptClick_Image - new Point(parent.ActualWidth / 2, parent.ActualHeight / 2));

            Vector scaled_to_display_vector_unclicked
                = (from_display_center_to_clicked_display_point - _offsetC_Tr)
                / Zoom;
            Vector displaycenter_scaled_clicked_center_vector_to_zoomTarget = scaled_to_display_vector_unclicked * (zoomTarget) + _offsetC_Tr;
            Vector clicked_point_offset = from_display_center_to_clicked_display_point1 - displaycenter_scaled_clicked_center_vector_to_zoomTarget;

            double newTranslateX = TranslateX + clicked_point_offset.X;
            double newTranslateY = TranslateY + clicked_point_offset.Y;

            // The same anchor maths as SetZoomTranslateXY gives end values for translation; the
            // image animates to them together with the zoom.
            DoZoomAnimation((zoomTarget), newTranslateX, newTranslateY);

            // The mode becomes Custom at once, while the animation is still running.
            _mode = PhotoZoomModes.Custom;
        }
        private void DoZoomAnimation(double targetZoom, double transformX, double transformY)
        {
            // The same limit guard and clamp as DoZoom, because fill, original and the plain
            // increase and decrease methods call this directly.
            if (targetZoom >= Zoom && Zoom == 10 || targetZoom <= Zoom && Zoom == 0.01) return;
            if (targetZoom > 10) targetZoom = 10;
            else if (targetZoom < 0.01) targetZoom = 0.01;
            DoAnimation(targetZoom, transformX, transformY);
        }
        /// <summary>
        /// Builds one storyboard of three single-key-frame linear animations for TranslateX,
        /// TranslateY and Zoom. Their change callbacks update the transforms on each frame.
        /// </summary>
        private void DoAnimation(double targetZoom, double transformX, double transformY)
        {
            Storyboard firstStoryboard = new Storyboard();
            int generation = ++_animationGeneration;

            DoubleAnimationUsingKeyFrames translateXAni = new DoubleAnimationUsingKeyFrames();
            // Each handler captures this call's generation. Only the newest storyboard's
            // completion stores its values.
            translateXAni.Completed += (s, e) => { if (generation == _animationGeneration) OnTranslateXAnimationCompleted(s, e); };
            LinearDoubleKeyFrame translateXAniKey = new LinearDoubleKeyFrame();

            DoubleAnimationUsingKeyFrames translateYAni = new DoubleAnimationUsingKeyFrames();
            translateYAni.Completed += (s, e) => { if (generation == _animationGeneration) OnTranslateYAnimationCompleted(s, e); };

            LinearDoubleKeyFrame translateYAniKey = new LinearDoubleKeyFrame();
            DoubleAnimationUsingKeyFrames zoomAni = new DoubleAnimationUsingKeyFrames();
            zoomAni.Completed += (s, e) => { if (generation == _animationGeneration) OnZoomAnimationCompleted(s, e); };
            LinearDoubleKeyFrame zoomAniKey = new LinearDoubleKeyFrame();

            translateXAni.KeyFrames.Add(translateXAniKey);
            translateXAni.Duration = AnimationLength;
            translateXAniKey.KeyTime = AnimationLength;
            translateXAniKey.Value = transformX;
            // HoldEnd keeps the end value on the property until the completion handler replaces it
            // with a plain local value.
            translateXAni.FillBehavior = FillBehavior.HoldEnd;

            Storyboard.SetTargetProperty(translateXAni, new PropertyPath(TelranixImageZoom.TranslateXProperty));

            translateYAni.KeyFrames.Add(translateYAniKey);
            translateYAni.Duration = AnimationLength;
            translateYAniKey.KeyTime = AnimationLength;
            translateYAniKey.Value = transformY;
            translateYAni.FillBehavior = FillBehavior.HoldEnd;
            Storyboard.SetTargetProperty(translateYAni, new PropertyPath(TelranixImageZoom.TranslateYProperty));

            zoomAni.KeyFrames.Add(zoomAniKey);
            zoomAni.Duration = AnimationLength;
            zoomAniKey.KeyTime = AnimationLength;
            zoomAniKey.Value = targetZoom;
            zoomAni.FillBehavior = FillBehavior.HoldEnd;

            Storyboard.SetTargetProperty(zoomAni, new PropertyPath(TelranixImageZoom.ZoomProperty));

            firstStoryboard.Children.Add(translateXAni);
            firstStoryboard.Children.Add(translateYAni);
            firstStoryboard.Children.Add(zoomAni);

           // Begin(this) targets this element, and the storyboard's animations replace any running
           // ones on the same properties, starting from their current animated values.
           firstStoryboard.Begin(this);
        }

        /// <summary>
        /// Reads the held animated end value, removes the animation and stores the value locally.
        /// Later SetValue calls, such as those in CorrectOuterTransform, then take effect instead
        /// of staying hidden behind the held animation.
        /// </summary>
        void OnTranslateXAnimationCompleted(object sender, EventArgs e)
        {
            double value = TranslateX;
            BeginAnimation(TranslateXProperty, null);
            SetValue(TranslateXProperty, value);
        }
        void OnTranslateYAnimationCompleted(object sender, EventArgs e)
        {
            double value = TranslateY;
            BeginAnimation(TranslateYProperty, null);
            SetValue(TranslateYProperty, value);
        }
        void OnZoomAnimationCompleted(object sender, EventArgs e)
        {
            double value = Zoom;
            BeginAnimation(ZoomProperty, null);
            SetValue(ZoomProperty, value);
        }

        #endregion
    }
}
