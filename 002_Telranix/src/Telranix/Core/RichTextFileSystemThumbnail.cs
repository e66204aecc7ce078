/*
 * Makes a thumbnail image of text by laying out a RichTextBox with an optional bold title
 * paragraph and an optional body paragraph, then rendering it through BitmapHelper at longEdge.
 * The async method renders synchronously.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace Telranix.Core
{
    public class RichTextFileSystemThumbnail : FileSystemThumbnail
    {
        private string _title;
        private string _content;

        public RichTextFileSystemThumbnail(string title, string content)
        {
            _title = title;
            _content = content;
        }

        public override ImageSource GetThumbnail(int longEdge)
        {
            var img = new RichTextBox();
            if(!string.IsNullOrEmpty(_title)) 
                img.Document.Blocks.Add(new Paragraph(new Run(_title){FontWeight = FontWeights.Bold}) { TextAlignment = TextAlignment.Justify });
            if (!string.IsNullOrEmpty(_content))
                img.Document.Blocks.Add(new Paragraph(new Run(_content)) { TextAlignment = TextAlignment.Justify });

            // Layout is measured at 200 wide with unbounded height, and the box is then sized to
            // the measured result so the rendering captures all of the text. An empty title and
            // empty content give an empty box.
            img.Measure(new Size(200, Double.PositiveInfinity));
            img.Arrange(new Rect(img.DesiredSize));
            img.Width = img.DesiredSize.Width;
            img.Height = img.DesiredSize.Height;

            return BitmapHelper.Render(img, longEdge);
        }

        public override void GetThumbnailAsync(int longEdge, Action<ImageSource> callback)
        {
            callback(GetThumbnail(longEdge));
        }
    }
}
