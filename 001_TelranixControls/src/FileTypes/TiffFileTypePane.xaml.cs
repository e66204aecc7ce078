/*
 * User control that displays settings for the FileType passed to its constructor, which is kept in
 * a dependency property so the pane's XAML can bind to it.
 */
using System.Windows;
using System.Windows.Controls;

namespace Telranix.Controls.FileTypes
{
	public partial class TiffFileTypePane : UserControl
	{
		public static readonly DependencyProperty FileTypeProperty =
			DependencyProperty.Register("FileType", typeof(FileType), typeof(TiffFileTypePane), new UIPropertyMetadata());

		public TiffFileTypePane(FileType fileType)
		{
			// Loads the XAML-defined content before FileType is assigned.
			this.InitializeComponent();
			this.FileType = fileType;
		}

		public FileType FileType
		{
			get { return (FileType)this.GetValue(FileTypeProperty); }
			set { this.SetValue(FileTypeProperty, value); }
		}
	}
}
