using System.Collections.Generic;
using System.Windows;

namespace Telranix.AldeTro.Data.Papers
{
    /// <summary>
    /// Represents an attributed layout of a zone into a page.
    /// </summary>
    public class PageLayoutItem
    {
        /// <summary>
        /// Index of the dimension zone of the project within its dimension type.
        /// </summary>
        /// <remarks>
        /// The index is -1 if the project's dimension is not a known dimension (photo, poster, etc.)
        /// </remarks>
        public int ZoneIndex { get; set; }
        /// <summary>
        /// Page with 0-base index.
        /// </summary>
        public int PageNumber { get; set; }
        /// <summary>
        /// Vector from left-top corner of the sheet of paper to relative left-top corner within the container.
        /// </summary>
        public Point Location { get; set; }
        /// <summary>
        /// Back page.
        /// </summary>
        public bool IsBack { get; set; }
        /// <summary>
        /// Total of the bleed of all items along their attributed sides.
        /// </summary>
        public Thickness MaxBleed { get; set; }
    }

    /// <summary>
    /// Represents an attributed layout of a project into a paper with a given physical paper style.
    /// </summary>
    public class PageLayout
    {
        /// <summary>
        /// Starts with three empty, separate lists; nothing here adds an item to more than one of
        /// them or keeps Items equal to FrontItems plus BackItems, so callers that fill one list
        /// must fill the others themselves.
        /// </summary>
        public PageLayout(bool isBack)
        {
            IsBack = isBack;
            // Every list is non-null after construction, but the setters accept null, so readers
            // cannot rely on that afterwards.
            FrontItems = new List<PageLayoutItem>();
            BackItems = new List<PageLayoutItem>();
            Items = new List<PageLayoutItem>();
        }

        /// <summary>
        /// Settable after construction and never checked against the lists, so a layout marked as
        /// back may still hold front items.
        /// </summary>
        public bool IsBack { get; set; }
        /// <summary>
        /// Zone layout along with their attribution to paper's pages (front).
        /// </summary>
        public List<PageLayoutItem> FrontItems { get; set; }
        /// <summary>
        /// Zone layout along with their attribution to paper's pages (back).
        /// </summary>
        public List<PageLayoutItem> BackItems { get; set; }
        /// <summary>
        /// All items.
        /// </summary>
        public List<PageLayoutItem> Items { get; set; }
    }
}
