/*
 * Holds the settings for saving an image as a bindable WPF object: the chosen file type, the file
 * name, the target folder path, a last-save-time text, the source bitmap and its metadata. Each
 * CLR property is only a get/set over its registered dependency property, so values can be set by
 * data binding or by code alike. No logic here ties the properties together. No defaults are
 * given, so reference-typed properties start as null and FileType starts at its type's default.
 */
using System.Windows;
using System.Windows.Media.Imaging;

namespace Telranix.Controls.FileTypes
{
	public sealed class FileTypeSaveConfigService : DependencyObject
	{
		/// <summary>
		/// Registered with OnFileTypeChanged as its change callback; the metadata supplies no
		/// default value.
		/// </summary>
		public static readonly DependencyProperty FileTypeProperty =
					 DependencyProperty.Register("FileType",
													typeof(FileType),
													typeof(FileTypeSaveConfigService),
													 new UIPropertyMetadata(OnFileTypeChanged));

		public FileType FileType
		{
			get { return (FileType)GetValue(FileTypeProperty); }
			set { SetValue(FileTypeProperty, value); }
		}

		private static void OnFileTypeChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
		{
		}


        public static readonly DependencyProperty FileNameProperty =
          DependencyProperty.Register("FileName",
                                        typeof(string),
                                        typeof(FileTypeSaveConfigService),
                                         new UIPropertyMetadata());

        public string FileName
        {
            get { return (string)GetValue(FileNameProperty); }
            set { SetValue(FileNameProperty, value); }
        }
        

        public static readonly DependencyProperty FilePathProperty =
          DependencyProperty.Register("FilePath",
                                        typeof(string),
                                        typeof(FileTypeSaveConfigService),
                                         new UIPropertyMetadata());
        public string FilePath
        {
            get { return (string)GetValue(FilePathProperty); }
            set { SetValue(FilePathProperty, value); }
        }
        

        /// <summary>
        /// Kept as a string rather than a DateTime, so whoever sets it decides the formatting and
        /// nothing here parses it.
        /// </summary>
        public static readonly DependencyProperty LastSaveTimeProperty =
          DependencyProperty.Register("LastSaveTime",
                                        typeof(string),
                                        typeof(FileTypeSaveConfigService),
                                         new UIPropertyMetadata());
        
        public string LastSaveTime
        {
            get { return (string)GetValue(LastSaveTimeProperty); }
            set { SetValue(LastSaveTimeProperty, value); }
        }


        /// <summary>
        /// The registered name must match the CLR property name exactly, spelling included, for
        /// XAML and binding paths to resolve; renaming one means renaming the other and every
        /// binding path.
        /// </summary>
        public static readonly DependencyProperty OrignialBitmapSourceProperty =
                  DependencyProperty.Register("OrignialBitmapSource",
                                                typeof(BitmapSource),
                                                typeof(FileTypeSaveConfigService),
                                                 new UIPropertyMetadata());



        public BitmapSource OrignialBitmapSource
        {
            get { return (BitmapSource)GetValue(OrignialBitmapSourceProperty); }
            set { SetValue(OrignialBitmapSourceProperty, value); }
        }

        /// <summary>
        /// Stored apart from the bitmap source, so code that saves the image must pair the two
        /// itself.
        /// </summary>
        public static readonly DependencyProperty MetadataProperty =
                  DependencyProperty.Register("Metadata",
                                                typeof(BitmapMetadata),
                                                typeof(FileTypeSaveConfigService),
                                                 new UIPropertyMetadata());
        public BitmapMetadata Metadata
        {
            get { return (BitmapMetadata)GetValue(MetadataProperty); }
            set { SetValue(MetadataProperty, value); }
        }

	}
}
