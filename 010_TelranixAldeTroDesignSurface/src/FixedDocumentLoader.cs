using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Windows.Threading;
using Telranix.Core;
using Telranix.AldeTro.DesignSurface.Models;

namespace Telranix.AldeTro.DesignSurface
{
    /// <summary>
    /// Fills the controls of a document being printed (or thumbnailed) with its pictures,
    /// cliparts and texts, at full size, through the file manager. LoadAsync reports on the
    /// dispatcher, once the controls are laid out, whether every file could be read.
    /// </summary>
    public class FixedDocumentLoader : IDocumentLoader
    {
        private readonly FileManager _fileManager;
        private readonly bool _showErrors;
        private readonly List<UIElement> _renderTargets = new List<UIElement>();
        private bool _failed;

        public FixedDocumentLoader(FileManager fileManager, bool showErrors)
        {
            _fileManager = fileManager;
            _showErrors = showErrors;
        }

        public void AddImage(Shape receiver, string path)
        {
            FileSystemResult<FSPhoto> result = _fileManager.GetFile<FSPhoto>(path);
            if (result.HasError)
                _failed = true;
            else
                receiver.Fill = new ImageBrush(result.Result.GetImage(int.MaxValue, false)) { Stretch = Stretch.Fill };
        }

        public void AddMetafile(Shape receiver, string url)
        {
            Canvas clipart = GetClipart(url);
            if (clipart != null)
                receiver.Fill = new VisualBrush(clipart) { Stretch = Stretch.Fill };
        }

        public void AddMetafile(ContentControl receiver, string url)
        {
            receiver.Content = GetClipart(url);
        }

        public void AddTextBox(RichTextBox receiver, string xaml)
        {
            receiver.Document = (FlowDocument)XamlReader.Parse(xaml);
        }

        public void AddPathText(Canvas receiver, string xaml)
        {
            receiver.Children.Add((UIElement)XamlReader.Parse(xaml));
        }

        public void AddRenderTargetElement(UIElement receiver)
        {
            _renderTargets.Add(receiver);
        }

        private Canvas GetClipart(string url)
        {
            FileSystemResult<FSClipart> result = _fileManager.GetFile<FSClipart>(url);
            Canvas clipart = result.HasError ? null : result.Result.GetClipart().Result;
            _failed |= clipart == null;
            return clipart;
        }

        /// <summary>
        /// Calls back with true when every file was read; with showErrors a failure is also told
        /// to the user.
        /// </summary>
        public void LoadAsync(Action<bool> callback)
        {
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Loaded, new Action(() =>
            {
                foreach (UIElement element in _renderTargets)
                    element.UpdateLayout();
                if (_failed && _showErrors)
                    MessageBox.Show(StringTable.PrintCommand_MissingFiles);
                callback(!_failed);
            }));
        }
    }

    internal static class RenderHelper
    {
        /// <summary>
        /// Renders a laid-out element to a bitmap, scaled down so its longer edge is at most
        /// maxLongEdge pixels.
        /// </summary>
        public static BitmapSource Render(this FrameworkElement element, int maxLongEdge)
        {
            double scale = Math.Min(1.0, maxLongEdge / Math.Max(1.0, Math.Max(element.ActualWidth, element.ActualHeight)));
            RenderTargetBitmap bitmap = new RenderTargetBitmap(Math.Max(1, (int)Math.Ceiling(element.ActualWidth * scale)), Math.Max(1, (int)Math.Ceiling(element.ActualHeight * scale)), 96 * scale, 96 * scale, PixelFormats.Pbgra32);
            bitmap.Render(element);
            bitmap.Freeze();
            return bitmap;
        }
    }
}
