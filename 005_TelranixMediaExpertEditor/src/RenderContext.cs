using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;
using Telranix.MediaExpert.Editor.Helpers;

namespace Telranix.MediaExpert.Editor
{
    /// <summary>
    /// One render of a decorator chain: starts from the input bitmap, and each step (an effect, a
    /// rendered bitmap, a blend through a mask) replaces the output. Disposing it cancels the
    /// render; steps then do nothing.
    /// </summary>
    public sealed class RenderContext : IDisposable
    {
        private BitmapCached _input;
        private BitmapCached _output;

        public RenderContext(BitmapCached input, RenderingInfo renderingInfo)
        {
            _input = _output = input;
            RenderingInfo = renderingInfo ?? new RenderingInfo();
        }

        public bool IsDisposed { get; private set; }

        public RenderingInfo RenderingInfo { get; private set; }

        /// <summary>
        /// The bitmap the current step starts from.
        /// </summary>
        public BitmapSource Input
        {
            get { return _input == null ? null : _input.Bitmap; }
        }

        /// <summary>
        /// The result of the steps so far.
        /// </summary>
        public BitmapCached OutputCached
        {
            get { return _output; }
        }

        public void RenderEffect(Effect effect)
        {
            var input = Input;
            if (IsDisposed || input == null)
                return;
            var image = new Image { Source = input, Width = input.PixelWidth, Height = input.PixelHeight, Effect = effect };
            _output = new BitmapCached(BitmapSourceHelper.Rasterize(image, null, 96, 96));
        }

        public void RenderEffect(BitmapSource result)
        {
            if (IsDisposed || result == null)
                return;
            _output = new BitmapCached(result);
        }

        public void RenderEffect(BitmapCached result)
        {
            if (IsDisposed)
                return;
            _output = result;
        }

        /// <summary>
        /// Blends the step's output over its input: through the mask (inverted or not) and by the
        /// transition level (0 keeps the input, 1 the output). The result is the next input.
        /// </summary>
        public void RenderBlend(BitmapSource mask, double transitionLevel, bool isMaskInverted)
        {
            if (IsDisposed || _output == null)
                return;
            var input = Input;
            if (input != null && (mask != null || transitionLevel < 1.0 || isMaskInverted))
            {
                var output = _output.Bitmap;
                var canvas = new Grid { Width = output.PixelWidth, Height = output.PixelHeight };
                canvas.Children.Add(new Image { Source = input, Stretch = Stretch.Fill });
                var top = new Image { Source = output, Stretch = Stretch.Fill, Opacity = transitionLevel };
                if (mask != null)
                {
                    var maskBrush = new ImageBrush(mask);
                    if (isMaskInverted)
                    {
                        var inverted = new FormatConvertedBitmap(mask, PixelFormats.Bgra32, null, 0);
                        maskBrush = new ImageBrush(InvertAlpha(inverted));
                    }
                    top.OpacityMask = maskBrush;
                }
                canvas.Children.Add(top);
                _output = new BitmapCached(BitmapSourceHelper.Rasterize(canvas, null, 96, 96));
            }
            _input = _output;
        }

        public void Dispose()
        {
            IsDisposed = true;
        }

        private static BitmapSource InvertAlpha(BitmapSource bgra)
        {
            var stride = bgra.PixelWidth * 4;
            var pixels = new byte[stride * bgra.PixelHeight];
            bgra.CopyPixels(pixels, stride, 0);
            for (var i = 3; i < pixels.Length; i += 4)
                pixels[i] = (byte)(255 - pixels[i]);
            return BitmapSource.Create(bgra.PixelWidth, bgra.PixelHeight, bgra.DpiX, bgra.DpiY, PixelFormats.Bgra32, null, pixels, stride);
        }
    }
}
