using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Telranix.MediaExpert.Editor.Effects
{
    /// <summary>
    /// Makes the element transparent where its mask is (the delete command hides the selected
    /// part of an element this way): its own output is empty, and the decorator blend shows the
    /// input only outside the mask.
    /// </summary>
    public sealed class OpacityEffect : DecoratorBase
    {
        public OpacityEffect()
        {
            InternalOutput = new FastPresenter();
        }

        protected override void OnRenderAsync(RenderContext context)
        {
            var input = context.Input;
            if (input == null)
                return;
            var stride = input.PixelWidth * 4;
            var empty = BitmapSource.Create(input.PixelWidth, input.PixelHeight, input.DpiX, input.DpiY, PixelFormats.Pbgra32, null, new byte[stride * input.PixelHeight], stride);
            context.RenderEffect(empty);
        }
    }
}
