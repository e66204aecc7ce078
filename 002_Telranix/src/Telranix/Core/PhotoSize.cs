/*
 * Describes one stored rendition of a photo by pixel width, height and URL; FSPhoto picks the
 * entry closest to a requested size and treats the last one as its own.
 */
using System;
using System.Collections.ObjectModel;
namespace Telranix.Core
{
    public class PhotoSize
    {
        public int Width
        {
            get;
            set;
        }

        public int Height
        {
            get;
            set;
        }

        public string Url
        {
            get;
            set;
        }

        public PhotoSize(int width, int height, string url)
        {
            // Only the constructor checks values; the public setters accept anything afterwards.
            if (width <= 0) throw new ArgumentOutOfRangeException("width");
            if (height <= 0) throw new ArgumentOutOfRangeException("height");
            if (string.IsNullOrEmpty(url)) throw new ArgumentOutOfRangeException("url");

            Width = width;
            Height = height;
            Url = url;

        }

    }

    public class PhotoSizeCollection : Collection<PhotoSize>
    {
        public PhotoSizeCollection()
        {

        }
    }

}
