namespace Telranix.MediaExpert.LeadToolEffects.FileTypes.Panes {
    #region USINGS

    using System.Windows;
    using System.Windows.Controls;
    using Telranix.MediaExpert.Editor.FileTypes;

    #endregion

    /// <summary>
    ///   A configuration pane dedicated to the Jp2 file type
    /// </summary>
    public partial class Jp2FileTypePane {
        #region STATIC VARIABLES

        /// <summary>
        ///   Identifies the <see cref="FileType" /> dependency property
        /// </summary>
        public static readonly DependencyProperty FileTypeProperty =
            DependencyProperty.Register("FileType",
                                        typeof (FileType),
                                        typeof (Jp2FileTypePane),
                                        new UIPropertyMetadata());

        #endregion

        #region CTORS

        /// <summary>
        ///   Instanciates a new <see cref="Jp2FileTypePane" /> object
        /// </summary>
        /// <param name="fileType">the file type to be associated to this pane</param>
        public Jp2FileTypePane(FileType fileType) {
            // Builds the controls declared in the XAML (the two radio buttons and the partition
            // check box) before the file type is assigned to the pane.
            InitializeComponent();
            // Stored through the dependency property so that bindings inside the pane can read it;
            // the value is not checked and may be null.
            this.FileType = fileType;
        }

        #endregion

        #region PROPERTIES

        /// <summary>
        ///   Gets or sets the file type to which this pane is currently bound
        /// </summary>
        public FileType FileType {
            // The cast also works while the property is unset, because an unregistered default for
            // a reference type is null.
            get { return (FileType) GetValue(FileTypeProperty); }
            set { SetValue(FileTypeProperty, value); }
        }

        #endregion
    }
}
