/*
 * Plain holder whose internal fields bundle a cancellation token, asynchronous-operation
 * completion arguments and a PicasaService instance.
 */
using Google.GData.Photos;
using Telranix.MediaExpert.Browser.Caching;
using Google.GData.Client;

namespace Telranix.MediaExpert.Browser.Helpers
{
    internal sealed class PicasaAsyncToken
    {
        internal CancellationToken Cancellation;
        internal AsyncOperationCompletedEventArgs CompletedEventArgs;
        internal PicasaService PicasaApi;
    }
}
