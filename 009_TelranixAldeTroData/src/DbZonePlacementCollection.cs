namespace Telranix.AldeTro.Data
{
    using System.Collections.Generic;

    /// <summary>
    /// Provides a list of zone placements
    /// </summary>
    public class DbZonePlacementCollection : List<DbZonePlacement>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DbZonePlacementCollection"/> class
        /// </summary>
        public DbZonePlacementCollection()
        {
        }
    }
}
