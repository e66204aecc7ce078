namespace BRAVATRO.Shell
{
    /// <summary>The parts of the program that this edition shows; the App sets it up at start.</summary>
    public sealed class AppFeatures
    {
        public static readonly AppFeatures Current = new AppFeatures();

        private AppFeatures()
        {
            IsBrowseVisible = true;
            IsEditorVisible = true;
            IsAldeTro = true;
            IsTrayVisible = true;
        }

        public bool IsBrowseVisible { get; set; }

        public bool IsEditorVisible { get; set; }

        /// <summary>When set, the editor starts in its cut-out mode.</summary>
        public bool IsCutOutVisible { get; set; }

        /// <summary>Whether the template design module (AldeTro) is shown.</summary>
        public bool IsAldeTro { get; set; }

        /// <summary>Whether the project tray is shown under the modules.</summary>
        public bool IsTrayVisible { get; set; }

        public bool IsBuyPaperButtonVisible { get; set; }

        /// <summary>The page where a licence is bought; none by default.</summary>
        public string PurchaseLink { get; set; }

        /// <summary>Ids of the template categories offered, separated by ';'; empty offers all.</summary>
        public string AldeTroTemplateCategories { get; set; }
    }
}
