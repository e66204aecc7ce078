using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Telranix.MediaExpert.Print.Controls;

namespace Telranix.MediaExpert.Print
{
    /// <summary>
    /// One sheet of the print: a white page with a dashed frame marking the margins (preview only)
    /// over the grid of image cells that the factory fills.
    /// </summary>
    public class AQPrintPage : UserControl
    {
        internal readonly Grid imageContainer = new Grid();
        internal readonly Rectangle rtFrame = new Rectangle { Stroke = Brushes.LightGray, StrokeDashArray = new DoubleCollection { 4, 2 } };

        public AQPrintPage()
        {
            Background = Brushes.White;
            BorderBrush = Brushes.Gray;
            BorderThickness = new Thickness(1);
            var root = new Grid();
            root.Children.Add(rtFrame);
            root.Children.Add(imageContainer);
            Content = root;
        }

        /// <summary>A double click on a caption starts editing it.</summary>
        public void TextBoxMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var text = sender as EditableTextBlock;
            if (text == null || e.ClickCount != 2)
                return;
            text.IsEditing = true;
            e.Handled = true;
        }
    }
}
