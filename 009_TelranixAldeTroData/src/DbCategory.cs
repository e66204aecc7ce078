using System;
using System.Collections.Generic;

namespace Telranix.AldeTro.Data
{
    /// <summary>
    /// Information about a category.
    /// </summary>
    public class DbCategory
    {
        // Internal locales
        private Dictionary<int, string> _names;

        /// <summary>
        /// Constructor.
        /// </summary>
        public DbCategory()
        {

        }

        /// <summary>
        /// Gets or sets the id of the categroy.
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Gets or sets the guid of the categroy.
        /// </summary>
        public Guid Guid { get; set; }

        /// <summary>
        /// Gets or sets the parent category id.
        /// </summary>
        public int? ParentId { get; set; }

        /// <summary>
        /// Gets or sets the name of the category (in the current language).
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets whether the category is hidden.
        /// </summary>
        public bool IsHidden { get; set; }

        /// <summary>
        /// Gets the names of the category by locale.
        /// </summary>
        public Dictionary<int, string> Names
        {
            // The dictionary is created on first read and kept, so callers may add entries to
            // Names directly and never get null. Keys are locale numbers, and the Name property is
            // not kept in step with this dictionary.
            get { return _names ?? (_names = new Dictionary<int, string>()); }
        }
    }
}
