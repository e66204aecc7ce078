/*
 * Code-behind for the IFF options pane. It keeps the owning file type in a FileType dependency
 * property that bindings can target.
 */
namespace Telranix.MediaExpert.LeadToolEffects.FileTypes.Panes
{
    using System.Windows;
    using System.Windows.Controls;

    using Telranix.MediaExpert.Editor.FileTypes;

    public partial class IffFileTypePane : UserControl
    {
        public static readonly DependencyProperty FileTypeProperty = 
            DependencyProperty.Register("FileType", typeof(FileType), typeof(IffFileTypePane), new UIPropertyMetadata());

        public IffFileTypePane(FileType fileType)
        {
            InitializeComponent();
            // Assigned after InitializeComponent, so the loaded markup already exists when the
            // property changes.
            FileType = fileType;
        }

        public FileType FileType
        {
            get { return (FileType)GetValue(FileTypeProperty); }
            set { SetValue(FileTypeProperty, value); }
        }
    }
}
