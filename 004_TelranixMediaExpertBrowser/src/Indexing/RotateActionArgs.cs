/*
 * Carries the data of one rotate action: an Angle, a Completed callback and an Error string.
 */
using System;

namespace Telranix.MediaExpert.Browser.Indexing
{
    #region Class: RotateActionArgs

    internal class RotateActionArgs
    {
        #region Instance fields

        internal int Angle;
        internal Action Completed;
        internal string Error;

        #endregion
    }

    #endregion
}
