/*
 * Bundles what a load action uses: a cancellation token, an input cache stream, a Completed
 * callback and an Error string.
 */
using Telranix.MediaExpert.Browser.Caching;
using System;

namespace Telranix.MediaExpert.Browser.Indexing
{
    #region Class: LoadActionArgs

    internal sealed class LoadActionArgs
    {
        #region Instance fields

        internal CancellationToken Cancellation;
        internal Action Completed;
        internal string Error;
        internal MediaCacheStream InputStream;

        #endregion
    }

    #endregion
}
