/*
 * DependencyObject that collects the state of one save as bindable properties: the target file
 * type, file name and path, the last save time as text, the original bitmap and its metadata. It
 * has no save logic of its own. Being a DependencyObject, it can be read and written only on the
 * thread that created it.
 */
using System.Windows;
using System.Windows.Media.Imaging;
using Telranix.MediaExpert.Editor.FileTypes;

namespace Telranix.MediaExpert.Editor.Services
{
    public sealed class FileTypeSaveConfigService : DependencyObject
    {

        #region Public Properties

        #region FileType

        /// <summary>
        /// This is the only property registered with a change callback.
        /// </summary>
        public static readonly DependencyProperty FileTypeProperty = DependencyProperty.Register("FileType", typeof(FileType), typeof(FileTypeSaveConfigService), new UIPropertyMetadata(OnFileTypeChanged));

        public FileType FileType
        {
            get { return (FileType)GetValue(FileTypeProperty); }
            set { SetValue(FileTypeProperty, value); }
        }

        private static void OnFileTypeChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
        }

        #endregion

        #region FileName

        /// <summary>
        /// Like the other properties here, it is registered without a default, so it reads as null
        /// until it is set.
        /// </summary>
        public static readonly DependencyProperty FileNameProperty = DependencyProperty.Register("FileName", typeof(string), typeof(FileTypeSaveConfigService), new UIPropertyMetadata());

        public string FileName
        {
            get { return (string)GetValue(FileNameProperty); }
            set { SetValue(FileNameProperty, value); }
        }

        #endregion

        #region FilePath

        /// <summary>
        /// The path is kept separate from FileName and is not derived from it; each one is set on
        /// its own.
        /// </summary>
        public static readonly DependencyProperty FilePathProperty = DependencyProperty.Register("FilePath", typeof(string), typeof(FileTypeSaveConfigService), new UIPropertyMetadata());

        public string FilePath
        {
            get { return (string)GetValue(FilePathProperty); }
            set { SetValue(FilePathProperty, value); }
        }

        #endregion

        #region LastSaveTime

        /// <summary>
        /// Stored as a string rather than a DateTime, so its format is whatever the code that sets
        /// it writes.
        /// </summary>
        public static readonly DependencyProperty LastSaveTimeProperty = DependencyProperty.Register("LastSaveTime", typeof(string), typeof(FileTypeSaveConfigService), new UIPropertyMetadata());

        public string LastSaveTime
        {
            get { return (string)GetValue(LastSaveTimeProperty); }
            set { SetValue(LastSaveTimeProperty, value); }
        }

        #endregion

        #region OrignialBitmapSource

        /// <summary>
        /// The registered name keeps the same spelling as the CLR property, which bindings by that
        /// name depend on.
        /// </summary>
        public static readonly DependencyProperty OrignialBitmapSourceProperty = DependencyProperty.Register("OrignialBitmapSource", typeof(BitmapSource), typeof(FileTypeSaveConfigService), new UIPropertyMetadata());

        public BitmapSource OrignialBitmapSource
        {
            get { return (BitmapSource)GetValue(OrignialBitmapSourceProperty); }
            set { SetValue(OrignialBitmapSourceProperty, value); }
        }

        #endregion

        #region Metadata

        /// <summary>
        /// Held separately from OrignialBitmapSource, so the bitmap and its metadata can be
        /// replaced independently.
        /// </summary>
        public static readonly DependencyProperty MetadataProperty = DependencyProperty.Register("Metadata", typeof(BitmapMetadata), typeof(FileTypeSaveConfigService), new UIPropertyMetadata());

        public BitmapMetadata Metadata
        {
            get { return (BitmapMetadata)GetValue(MetadataProperty); }
            set { SetValue(MetadataProperty, value); }
        }

        #endregion
        #endregion
    }
}
