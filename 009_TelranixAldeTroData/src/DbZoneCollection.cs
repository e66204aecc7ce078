using System.Collections.Generic;

namespace Telranix.AldeTro.Data
{
    /// <summary>
    /// Zone Collection.
    /// </summary>
    public class DbZoneCollection : List<DbZone>
    {
    }
}
