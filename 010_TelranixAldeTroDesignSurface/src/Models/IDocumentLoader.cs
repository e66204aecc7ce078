/*
 * Declares how a document loader fills WPF receivers: shapes, content controls, rich text boxes
 * and canvases receive metafiles, images, XAML text or render targets.
 */
using System.Windows;
using System.Windows.Shapes;
using System.Windows.Controls;
using Telranix.DesignSurface;
using Telranix.AldeTro.DesignSurface.ViewModels;
using Telranix.Documents;
namespace Telranix.AldeTro.DesignSurface.Models {
    public interface IDocumentLoader {

        void AddMetafile(Shape receiver, string url);
        void AddMetafile(ContentControl receiver, string url);
        void AddImage(Shape receiver, string path);
        void AddTextBox(RichTextBox receiver, string xaml);
        void AddPathText(Canvas receiver, string xaml);
        void AddRenderTargetElement(UIElement receiver);

    }
}
