using System.Windows;

namespace BRAVATRO.Shell.Browser
{
    /// <summary>Whether the media properties popup is shown or hidden.</summary>
    public enum PopupState
    {
        Normal,
        Hidden,
    }

    /// <summary>How a file source is scanned for media.</summary>
    public enum Scanning
    {
        NoScan,
        FullScan,
        SpecificFolders,
        UserDocuments,
    }

    /// <summary>A size that e-mailed photos are reduced to (App.xaml: Display1024x768SizeFormat); an empty size keeps
    /// the photos as they are.</summary>
    public class SizeFormat
    {
        public string Name { get; set; }

        public Size Size { get; set; }
    }
}

namespace BRAVATRO.Shell.Controls
{
    /// <summary>Which children a <see cref="SizeStackPanel"/> hides first when space runs out.</summary>
    public enum RemoveDirection
    {
        First,
        Last,
    }
}

namespace BRAVATRO.Shell.Browser
{
    /// <summary>The pane of a media source where a new album (folder) is named; CreateAlbumCommand creates it.</summary>
    public class MediaSourcePane : System.Windows.Controls.Control
    {
        public static readonly DependencyProperty NewAlbumPathProperty =
            DependencyProperty.Register("NewAlbumPath", typeof(string), typeof(MediaSourcePane), new UIPropertyMetadata());

        public static readonly DependencyProperty SourceProperty =
            DependencyProperty.Register("Source", typeof(Telranix.MediaExpert.Browser.Source), typeof(MediaSourcePane), new UIPropertyMetadata());

        public string NewAlbumPath { get { return (string)GetValue(NewAlbumPathProperty); } set { SetValue(NewAlbumPathProperty, value); } }

        public Telranix.MediaExpert.Browser.Source Source { get { return (Telranix.MediaExpert.Browser.Source)GetValue(SourceProperty); } set { SetValue(SourceProperty, value); } }
    }
}
