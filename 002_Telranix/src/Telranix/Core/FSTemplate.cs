/*
 * Fetches a template from a path as text or raw bytes, each in a blocking and a callback form.
 * Each method first looks for paths under the content root in the local zip data file through
 * ZipHelper. It falls back to a WebClient download when that lookup throws or finds nothing.
 * Failures are returned inside DownloadResult instead of being thrown. The async downloads pass
 * the caller's callback as WebClient's UserState, and a completion handler detaches itself and
 * unwraps it.
 */
using System;
using System.Net;
using System.Text;
using Telranix.Core.Helpers;

namespace Telranix.Core
{
    public class FSTemplate : Asset
    {
        private string _path;
        public FSTemplate(string path)
        {
            if (string.IsNullOrEmpty(path))
                throw new ArgumentNullException("path");

            _path = path;
        }

        public DownloadResult<string> GetString()
        {
            // The part after UriRoot is the zip entry name; an exception or a null result drops
            // through to the network.
            if (_path.StartsWith(UriRoot))
            {
                try
                {
                    byte[] data = ZipHelper.GetInstance(ZipHelper.DataFileName).GetBytes(_path.Substring(UriRoot.Length));
                    if (data != null)
                    {
                        // Zip content is decoded as UTF-8, while the network branch uses
                        // WebClient's own Encoding setting.
                        string str = System.Text.Encoding.UTF8.GetString(data);
                        return new DownloadResult<string>(str, null);
                    }
                }
                catch (Exception)
                {
                    //not there
                }
            }
            WebClient loader = new WebClient();
            try
            {
                return new DownloadResult<string>(loader.DownloadString(new Uri(_path)), null);
            }
            catch (Exception e)
            {
                return new DownloadResult<string>(null, e);
            }
        }

        /// <summary>
        /// On a zip hit the callback runs synchronously before this method returns; otherwise it
        /// runs later from the completion event.
        /// </summary>
        public void GetStringAsync(
            Action<DownloadResult<string>> callback)
        {
            if (_path.StartsWith(UriRoot))
            {
                try
                {
                    byte[] data = ZipHelper.GetInstance(ZipHelper.DataFileName).GetBytes(_path.Substring(UriRoot.Length));
                    if (data != null)
                    {
                        string str = System.Text.Encoding.UTF8.GetString(data);
                        callback(new DownloadResult<string>(str, null));
                        return;
                    }
                }
                catch (Exception)
                {
                    //not there
                }
            }

            WebClient loader = new WebClient();
            
            loader.DownloadStringCompleted += new DownloadStringCompletedEventHandler(client_DownloadStringCompleted);
            // The callback rides along as UserState so client_DownloadStringCompleted can reach
            // it.
            loader.DownloadStringAsync(new Uri(_path), callback);
        }

        private void client_DownloadStringCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            WebClient loader = sender as WebClient;
            // A new delegate over the same instance and method equals the one added, so this
            // detaches it.
            loader.DownloadStringCompleted -= new DownloadStringCompletedEventHandler(client_DownloadStringCompleted);

            if (e.Error != null)
            {
                ((Action<DownloadResult<string>>)e.UserState).Invoke(new DownloadResult<string>(null, e.Error));
            }
            else
            {
                ((Action<DownloadResult<string>>)e.UserState).Invoke(new DownloadResult<string>(e.Result, null));
            }
        }

        /// <summary>
        /// Same lookup order as GetString, returning the bytes without decoding.
        /// </summary>
        public DownloadResult<byte[]> GetData()
        {
            if (_path.StartsWith(UriRoot))
            {
                try
                {
                    byte[] data = ZipHelper.GetInstance(ZipHelper.DataFileName).GetBytes(_path.Substring(UriRoot.Length));
                    if (data != null)
                        return new DownloadResult<byte[]>(data, null);
                }
                catch (Exception)
                {
                    //not there
                }
            }
            WebClient loader = new WebClient();
            byte[] data1;
            try
            {
                data1 = loader.DownloadData(new Uri(_path));
                return new DownloadResult<byte[]>(data1, null);
            }
            catch (Exception e)
            {
                return new DownloadResult<byte[]>(null, e);
            }
        }

        public void GetDataAsync(
            Action<DownloadResult<byte[]>> callback)
        {
            if (_path.StartsWith(UriRoot))
            {
                try
                {
                    byte[] data = ZipHelper.GetInstance(ZipHelper.DataFileName).GetBytes(_path.Substring(UriRoot.Length));
                    if (data != null)
                    {
                        callback(new DownloadResult<byte[]>(data, null));
                        return;
                    }
                }
                catch (Exception)
                {
                    //not there
                }
            }
            WebClient loader = new WebClient();
            
            loader.DownloadDataCompleted += new DownloadDataCompletedEventHandler(client_DownloadDataCompleted);
            loader.DownloadDataAsync(new Uri(_path), callback);

        }

        /// <summary>
        /// Mirrors the string handler: it detaches itself and hands the callback either the bytes
        /// or the error.
        /// </summary>
        private void client_DownloadDataCompleted(object sender, DownloadDataCompletedEventArgs e)
        {
            WebClient loader = sender as WebClient;
            loader.DownloadDataCompleted -= new DownloadDataCompletedEventHandler(client_DownloadDataCompleted);

            if (e.Error != null)
            {
                ((Action<DownloadResult<byte[]>>)e.UserState).Invoke(new DownloadResult<byte[]>(null, e.Error));
            }
            else
            {
                ((Action<DownloadResult<byte[]>>)e.UserState).Invoke(new DownloadResult<byte[]>(e.Result, null));
            }
        }

    }
}
