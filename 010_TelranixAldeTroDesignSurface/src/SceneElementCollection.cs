/*
 * Named list type for scene elements; it adds nothing to `List<SceneElement>`.
 */
using System.Collections.Generic;

using Telranix.DesignSurface;


namespace Telranix.AldeTro.DesignSurface
{
    public class SceneElementCollection : List<SceneElement>
    {
        #region Constructors
        public SceneElementCollection() : base() { }
        #endregion
    }
}
