/*
 * Downloads strings, byte arrays and files over one shared WebClient, synchronously or
 * asynchronously, and wraps outcomes in a DownloadResult holding a value or the exception instead
 * of throwing. String and byte requests check two caches before the network: a zip data file for
 * addresses under the configured content root, then the Caching store. Successful network results
 * are added to Caching. Asynchronous calls pass a Token as the WebClient user state, and the
 * shared progress and completion handlers read it back to find the caller's typed callbacks. Files
 * are never cached.
 */
using System;
using System.ComponentModel;
using System.Net;
using System.Text;
using Telranix.Core.Helpers;

namespace Telranix.Core
{
    public class DownloadResult<T>
    {
        T _result;
        Exception _error;

        internal DownloadResult(T result, Exception error)
        {
            _result = result;
            _error = error;
        }

        public T Result { get { return _result; } }

        public Exception Error { get { return _error; } }
    }

    public class ProgressResult
    {
        public long BytesReceived { get; set; }

        public long TotalBytesToReceive { get; set; }

        public long ProgressPercentage { get; set; }
    }

    public class WebDownloader : IDisposable
    {
        /// <summary>
        /// Callback is untyped because one Token type serves string, data and file requests; each
        /// completion handler casts it back to the Action type of its own operation.
        /// </summary>
        public class Token
        {
            public Uri Address { get; set; }
            public object Callback { get; set; }
            public Action<ProgressResult> ProgressCallback { get; set; }
            public string FileName { get; set; }
        }

        public WebDownloader()
        {
            _cacheFileName = ZipHelper.DataFileName;
            _client = new WebClient();
            _client.DownloadProgressChanged += new DownloadProgressChangedEventHandler(_client_DownloadProgressChanged);
            _client.DownloadStringCompleted += new DownloadStringCompletedEventHandler(_client_DownloadStringCompleted);
            _client.DownloadDataCompleted += new DownloadDataCompletedEventHandler(_client_DownloadDataCompleted);
            _client.DownloadFileCompleted += new AsyncCompletedEventHandler(_client_DownloadFileCompleted);
        }

        void _client_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            // UserState is the Token passed by the asynchronous call, so progress goes to that
            // request's own progress callback, if it has one.
            Token t = e.UserState as Token;
            Action<ProgressResult> callback = t.ProgressCallback;
            if (callback != null)
                callback(new ProgressResult { ProgressPercentage = e.ProgressPercentage, BytesReceived = e.BytesReceived, TotalBytesToReceive = e.TotalBytesToReceive});
        }

        void _client_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            Token t = e.UserState as Token;
            // DownloadFileAsync hands in an Action<DownloadResult<string>>.
            Action<DownloadResult<string>> callback = t.Callback as Action<DownloadResult<string>>;
            if (callback != null)
            { 
                // The file name is reported even when Error is set, unlike the string and data
                // handlers, which pass null on error.
                callback(new DownloadResult<string>(t.FileName, e.Error));
            }
        }

        void _client_DownloadDataCompleted(object sender, DownloadDataCompletedEventArgs e)
        {
            Token t = e.UserState as Token;
            Action<DownloadResult<byte[]>> callback = t.Callback as Action<DownloadResult<byte[]>>;
            // Only successful results go into the cache; the callback then gets the bytes, or null
            // with the error.
            if (e.Error == null)
                InsertInDataCache(t.Address, e.Result);
            if (callback != null)
                callback(new DownloadResult<byte[]>(e.Error == null ? e.Result : null, e.Error));
        }

        void _client_DownloadStringCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            Token t = e.UserState as Token;
            Action<DownloadResult<string>> callback = t.Callback as Action<DownloadResult<string>>;
            if(e.Error == null)
                InsertInStringCache(t.Address, e.Result);
            if (callback != null)
                callback(new DownloadResult<string>(e.Error == null ? e.Result : null, e.Error));
        }

        private string CheckStringCache(Uri address)
        {
            // Zip entries are keyed by the address with the content root cut off, so root R
            // followed by a/b.json looks up a/b.json. Any exception from the zip lookup is
            // swallowed and the Caching store is tried next.
            if (!string.IsNullOrEmpty(_cacheFileName) && address.AbsoluteUri.StartsWith(UriRoot))
            {
                try
                {
                    ZipHelper zip = ZipHelper.GetInstance(_cacheFileName);
                    byte[] data = zip.GetBytes(address.AbsoluteUri.Substring(UriRoot.Length));
                    if (data != null)
                    {
                        // Zip entries hold bytes, which are decoded here as UTF-8 text.
                        return Encoding.UTF8.GetString(data);
                    }
                }
                catch (Exception) { }
            }

            if (address != null)
            {
                return Caching.CheckStringCache(address) as string;
            }
            return null;
        }

        private byte[] CheckDataCache(Uri address)
        {
            if (!string.IsNullOrEmpty(_cacheFileName) && address.AbsoluteUri.StartsWith(UriRoot))
            {
                try
                {
                    ZipHelper zip = ZipHelper.GetInstance(_cacheFileName);
                    byte[] data = zip.GetBytes(address.AbsoluteUri.Substring(UriRoot.Length));
                    if (data != null)
                    {
                        return data;
                    }
                }
                catch (Exception) { }
            }

            if (address != null)
            {
                return Caching.CheckDataCache(address) as byte[];
            }
            return null;
        }

        private void InsertInDataCache(Uri uri, byte[] data)
        {
            if (uri != null)
            {
                Caching.AddToDataCache(uri, data);
            }
        }

        private void InsertInStringCache(Uri uri, string str)
        {
            if (uri != null)
            {
                Caching.AddToStringCache(uri, str);
            }
        }

        /// <summary>
        /// The content root comes from application settings; only addresses starting with it can be
        /// served from the zip file.
        /// </summary>
        protected static string UriRoot { get { return Properties.Settings.Default.ContentUrl; } }
        public WebClient _client;
        public string _cacheFileName; 
        
        public DownloadResult<string> DownloadString(Uri address)
        {
            // A cache hit returns without touching the network. On a miss the string is downloaded
            // and cached, and any exception is returned in the result rather than thrown.
            var cache = CheckStringCache(address);
            if (cache == null)
            {
                try
                {
                    cache = _client.DownloadString(address);
                    InsertInStringCache(address, cache);
                }
                catch (Exception e)
                {
                    return new DownloadResult<string>(null, e);
                }
            }
            return new DownloadResult<string>(cache, null);
        }

        public DownloadResult<byte[]> DownloadData(Uri address) 
        {
            var cache = CheckDataCache(address);
            if (cache == null)
            {
                try
                {
                    cache = _client.DownloadData(address);
                    InsertInDataCache(address, cache);
                }
                catch (Exception e)
                {
                    return new DownloadResult<byte[]>(null, e);
                }
            }
            return new DownloadResult<byte[]>(cache, null);
        }

        public DownloadResult<string> DownloadFile(Uri address, string fileName) 
        {
            try
            {
                // Files get no cache lookup or insert; on success the file name is returned as the
                // result.
                _client.DownloadFile(address, fileName);
            }
            catch (Exception e)
            {
                return new DownloadResult<string>(null, e);
            }

            return new DownloadResult<string>(fileName, null);
        }

        public void DownloadStringAsync(Uri address, Action<DownloadResult<string>> callback, Action<ProgressResult> progressCallback = null)
        {
            var cache = CheckStringCache(address);
            // On a cache hit the callback runs synchronously before this method returns; on a miss
            // it runs later from the WebClient completion handler.
            if (cache != null)
            {
                callback(new DownloadResult<string>(cache, null));
            }
            else
            {
                // The shared WebClient runs one operation at a time, so the previous download must
                // finish before another one starts.
                _client.DownloadStringAsync(address, new Token { Address = address, Callback = callback, ProgressCallback = progressCallback });
            }
        }

        public void DownloadDataAsync(Uri address, Action<DownloadResult<byte[]>> callback, Action<ProgressResult> progressCallback = null) 
        {
            var cache = CheckDataCache(address);
            if (cache != null)
            {
                callback(new DownloadResult<byte[]>(cache, null));
            }
            else
            {
                _client.DownloadDataAsync(address, new Token { Address = address, Callback = callback, ProgressCallback = progressCallback });
            }
        }

        public void DownloadFileAsync(Uri address, string fileName, Action<DownloadResult<string>> callback, Action<ProgressResult> progressCallback = null) 
        {
            _client.DownloadFileAsync(address, fileName, new Token { Address = address, Callback = callback, ProgressCallback = progressCallback, FileName = fileName });
        }

        public void Dispose()
        {
            // The client is set to null after disposal, so the instance can't be used for further
            // downloads.
            _client.Dispose();
            _client = null;
        }
    }
}
