using System.Windows.Controls;
using System.Windows.Media;

namespace Telranix.MediaExpert.Editor.Effects
{
    /// <summary>
    /// An effect computed on the element's bitmap (OnRenderAsync renders it into the context):
    /// it shows its input until the rendered result is there, then the result.
    /// </summary>
    public abstract class RasterEffect : DecoratorBase
    {
        private readonly Image _image = new Image { Stretch = Stretch.None };

        protected RasterEffect()
        {
            InternalOutput = new FastPresenter { Content = _image };
        }

        protected override void OnInputChanged(System.Windows.FrameworkElement oldValue, System.Windows.FrameworkElement newValue)
        {
            base.OnInputChanged(oldValue, newValue);
            UpdateImage();
        }

        protected override void OnUnPrepareForRender()
        {
            base.OnUnPrepareForRender();
            UpdateImage();
        }

        protected override bool OnRequestIsContentReady()
        {
            return RenderedResult != null;
        }

        private void UpdateImage()
        {
            var result = RenderedResult;
            var input = Input as VirtualImage;
            _image.Source = result != null ? result.Bitmap : input == null ? null : input.Source;
        }
    }
}
