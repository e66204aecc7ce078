/*
 * Code-behind for a WPF pane that holds the FileType it edits in a dependency property, so the
 * pane's XAML can bind to that object's settings.
 */
using System.Windows;

namespace Telranix.MediaExpert.Editor.FileTypes
{
    /// <summary>
    /// Interaction logic for JpegFileTypePane.xaml
    /// </summary>
    public partial class JpegFileTypePane
    {
        #region FileType Property

        /// <summary>
        /// No default value is given, so FileType stays null until the constructor assigns it.
        /// </summary>
        public static readonly DependencyProperty FileTypeProperty = DependencyProperty.Register("FileType", typeof(FileType), typeof(JpegFileTypePane), new UIPropertyMetadata());

        public FileType FileType
        {
            get { return (FileType)GetValue(FileTypeProperty); }
            set { SetValue(FileTypeProperty, value); }
        }
        #endregion

        #region Constructor

        public JpegFileTypePane(FileType fileType)
        {
            InitializeComponent();
            // This is set after InitializeComponent, so bindings the XAML has already created are
            // notified of the new value.
            FileType = fileType;
        }

        #endregion
    }
}
