/*
 * Describes the three online photo services (Facebook, Flickr, Picasa) by matching a localized
 * display name to a fixed home URI and to a SourceType value stored as an int. GetOnlineSource
 * builds one entry per service, in that order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;


namespace Telranix.MediaExpert.Browser.Helpers
{
    public class OnlineSourceInfo
    {
        private const string UriFacebook = "http://www.facebook.com/";
        private const string UriFlickr = "http://www.flickr.com/";
        private const string UriPicasa = "http://picasaweb.google.com/";
        public string Name { get; set; }
        public int Type { get; set; }
        public string Uri { get; set; }
        public OnlineSourceInfo(string name)
        {
            Name = name;

            // The three checks are independent; a name that matches none of the resource strings
            // leaves Uri null and Type zero.
            if (name == Properties.Resources.Facebook)
            {
                Uri = UriFacebook;
                Type = (int) SourceType.OnlineFacebook;
            }

            if (name == Properties.Resources.Flickr)
            {
                Uri = UriFlickr;
                Type = (int) SourceType.OnlineFlickr;
            }

            if (name == Properties.Resources.Picasa)
            {
                Uri = UriPicasa;
                Type = (int) SourceType.OnlinePicasa;
            }          
        }


        public static IEnumerable<OnlineSourceInfo> GetOnlineSource()
        {
            var OnlineNameSource = new List<String>
                                        {
                                            Properties.Resources.Facebook, 
                                            Properties.Resources.Flickr, 
                                            Properties.Resources.Picasa 
                                        };

            // ToList materializes the entries, so enumerating the result repeatedly returns the
            // same objects.
            return OnlineNameSource.Select(source => new OnlineSourceInfo(source)).ToList();
        }
    }
}
