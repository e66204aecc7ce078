/*
 * Holds one image to print with its header, legend and footer text, metadata and a thumbnail flag
 * (AQPrintImage), and a WPF Grid cell that shows such an image (AQImageCell). Each text-changed
 * handler on the cell passes the cell's AQPrintImage and the new text to the matching method of
 * the factory assigned to it. When no factory is set, edits are ignored.
 */
using System.Windows.Media.Imaging;
using System.Windows.Controls;
using Telranix.MediaExpert.Print.Controls;
using Telranix.MediaExpert.Print.Properties;
using System.Windows;

namespace Telranix.MediaExpert.Print
{
    public class AQPrintImage
    {
        /// <summary>
        /// The three text properties start as placeholder strings from resources, and every new
        /// image starts flagged as a thumbnail.
        /// </summary>
        public AQPrintImage()
        {
            this.Header = Resources.HeaderClickToChange;
            this.Legend = Resources.LegendClickToChange;
            this.Footer = Resources.FooterClickToChange;

            this.IsThumbnail = true;
            
        }

        public string FileName { get; set; }

        public string Legend { get; set; }

        public string Header { get; set; }

        public string Footer { get; set; }

        public Metadata Meta { get; set; }

        public BitmapSource Image { get; set; }

        ///<summary>
        /// used to flag an image as being a thumbnail or not
        ///</summary>
        public bool IsThumbnail { get; set; }

    }

    public class AQImageCell : Grid
    {
        /// <summary>
        /// Assigned through Factory. It may stay null, in which case all three text-changed
        /// handlers do nothing.
        /// </summary>
        private AQPrinterFactory _factory;
        private Image _image;
        
        public AQPrinterFactory Factory
        {
            get { return _factory; }
            set { _factory = value; }
        }

        public Image CellImage
        {
            get { return _image; }
            set { _image = value; }
        }

        /// <summary>
        /// The model the handlers pass to the factory. It is not checked for null here.
        /// </summary>
        public AQPrintImage AQPrintImage { get; set; }

        public Border Border { get; set; }

        public EditableTextBlock CellHeader { get; set; }

        public EditableTextBlock CellLegend { get; set; }

        public EditableTextBlock CellFooter { get; set; }

        public bool Rotated { get; set; }
        //for editable text blocks management
        public void OnLegendTextChanged(object sender, RoutedPropertyChangedEventArgs<string> e)
        {
            if (_factory != null)
            {
                _factory.OnCellLegendChanged(this.AQPrintImage, e.NewValue);
            }
        }
        public void OnHeaderTextChanged(object sender, RoutedPropertyChangedEventArgs<string> e)
        {
            if (_factory != null)
            {
                _factory.OnCellHeaderChanged(this.AQPrintImage, e.NewValue);
            }
        }
        public void OnFooterTextChanged(object sender, RoutedPropertyChangedEventArgs<string> e)
        {
            if (_factory != null)
            {
                _factory.OnCellFooterChanged(this.AQPrintImage, e.NewValue);
            }
        }
    }
}
