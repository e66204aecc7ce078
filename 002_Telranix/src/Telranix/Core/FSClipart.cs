/*
 * Loads a clipart XAML document from a path and turns it into a Canvas, in blocking and callback
 * forms. The string methods fetch the text through WebDownloader and rewrite its XAML namespace.
 * The clipart methods build on the string methods and parse the text with XamlReader. Download and
 * parse errors are not thrown; they are carried in the DownloadResult.
 */
using System.Windows.Controls;
using System.Windows.Markup;
using System;

namespace Telranix.Core
{
    public class FSClipart : Asset
    {
        private string _path;
        public FSClipart(string path)
        {
            _path = path;
        }

        /// <summary>
        /// Rewrites the client XAML namespace URI to the WPF presentation namespace so
        /// XamlReader.Parse can resolve the elements; null is passed through.
        /// </summary>
        private string FixString(string src)
        {
            return src != null ? src.Replace("http://schemas.microsoft.com/client/2007", "http://schemas.microsoft.com/winfx/2006/xaml/presentation") : null;
        }

        public DownloadResult<string> GetString()
        {
            WebDownloader loader = new WebDownloader();
            DownloadResult<string> result = loader.DownloadString(new Uri(_path));
            string data = result.Result;
            // The text is rewritten only on success; on error, whatever text came back is passed
            // on unchanged next to the error.
            if (result.Error == null)
                data = FixString(data);
            return new DownloadResult<string>(data, result.Error);
        }

        public void GetStringAsync(
            Action<DownloadResult<string>> callback,
            Action<ProgressResult> progressCallback = null)
        {
            WebDownloader loader = new WebDownloader();
            loader.DownloadStringAsync(new Uri(_path), r =>
            {
                string data = r.Result;
                if (r.Error == null)
                    data = FixString(data);
                callback(new DownloadResult<string>(data, r.Error));
            }, progressCallback);
        }

        public DownloadResult<Canvas> GetClipart()
        {
            DownloadResult<string> result = GetString();
            if (result.Error == null)
            {
                try
                {
                    // The as cast gives a null Canvas with no error when the root element parses
                    // but is not a Canvas.
                    Canvas clipartCanvas = XamlReader.Parse(result.Result) as Canvas;
                    return new DownloadResult<Canvas>(clipartCanvas, null);
                }
                catch (Exception e)
                {
                    // returns exception when XamlReader.Parse can not parse the xaml.
                    return new DownloadResult<Canvas>(null, e);
                }
            }
            else
                return new DownloadResult<Canvas>(null, result.Error);
        }

        public void GetClipartAsync(
            Action<DownloadResult<Canvas>> callback,
            Action<ProgressResult> progressCallback = null)
        {
            // Follows the same flow as GetClipart, but parses inside the download callback and
            // hands the caller either the parsed Canvas or the error.
            GetStringAsync(r =>
            {
                if (r.Error == null)
                {
                    try
                    {
                        Canvas clipartCanvas = XamlReader.Parse(r.Result) as Canvas;
                        callback(new DownloadResult<Canvas>(clipartCanvas, null));
                    }
                    catch (Exception e)
                    {
                        callback(new DownloadResult<Canvas>(null, e));
                    }
                }
                else
                {
                    callback(new DownloadResult<Canvas>(null, r.Error));
                }
            }, progressCallback);
        }
    }
}
