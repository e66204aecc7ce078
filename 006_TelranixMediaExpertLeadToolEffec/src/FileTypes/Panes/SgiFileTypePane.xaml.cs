namespace Telranix.MediaExpert.LeadToolEffects.FileTypes.Panes {
    #region USINGS

    using System.Windows;
    using System.Windows.Controls;
    using Telranix.MediaExpert.Editor.FileTypes;

    #endregion

    /// <summary>
    ///   A configuration pane dedicated to the Sgi file type
    /// </summary>
    public partial class SgiFileTypePane {
        #region STATIC VARIABLES

        /// <summary>
        ///   Identifies the <see cref="FileType" /> dependency property
        /// </summary>
        public static readonly DependencyProperty FileTypeProperty =
            DependencyProperty.Register("FileType",
                                        typeof (FileType),
                                        typeof (SgiFileTypePane),
                                        new UIPropertyMetadata());

        #endregion

        #region CTORS

        /// <summary>
        ///   Instanciates a new <see cref="SgiFileTypePane" /> object
        /// </summary>
        /// <param name="fileType">the file type to be associated to this pane</param>
        public SgiFileTypePane(FileType fileType) {
            // Builds the XAML content, which is an empty grid, before the file type is assigned to
            // the pane.
            InitializeComponent();
            // Stored through the dependency property so that bindings can read it; no check is
            // made, so a null file type is kept as it is.
            this.FileType = fileType;
        }

        #endregion

        #region PROPERTIES

        /// <summary>
        ///   Gets or sets the file type to which this pane is currently bound
        /// </summary>
        public FileType FileType {
            // The cast also works while the property is unset, because the registered metadata
            // gives no default and the value is then null.
            get { return (FileType) GetValue(FileTypeProperty); }
            set { SetValue(FileTypeProperty, value); }
        }

        #endregion
    }
}
