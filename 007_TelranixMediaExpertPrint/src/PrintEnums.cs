namespace Telranix.MediaExpert.Print
{
    /// <summary>Unit the print sizes are shown and entered in.</summary>
    public enum UnitMode
    {
        Cm,
        Inch
    }

    /// <summary>Where a cell's caption shows; the order is the caption list's order in GridCaption.</summary>
    public enum CaptionMode
    {
        Header,
        Footer,
        Legend,
        None
    }

    /// <summary>Which pages are printed, as chosen in GridPrinter.</summary>
    public enum PrintRange
    {
        All,
        Pages,
        CurrentView,
        CurrentPage
    }

    /// <summary>The subset of the range; the order is GridPrinter's subset list.</summary>
    public enum PrintRangeSubset
    {
        AllPagesInRange,
        OddPages,
        EvenPages
    }

    /// <summary>The metadata a caption can be made of, in GridCaption's list order.</summary>
    public enum MetaDataType
    {
        Filename,
        Tags,
        Description,
        Title,
        Subject,
        CameraModelAndMaker,
        DateTaken
    }
}
