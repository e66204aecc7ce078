/*
 * Carries the data of one save action: an output stream, a cancellation token, a Completed
 * callback, save-as and completed flags, and an Error string.
 */
using Telranix.MediaExpert.Browser.Caching;
using System;
using System.IO;

namespace Telranix.MediaExpert.Browser.Indexing
{
    #region Class: SaveActionArgs

    internal sealed class SaveActionArgs
    {
        #region Instance fields

        internal CancellationToken Cancellation;
        internal Action Completed;
        internal string Error;
        internal bool IsCompleted;
        internal bool IsSaveAs;
        internal Stream OutputStream;

        #endregion
    }

    #endregion
}
