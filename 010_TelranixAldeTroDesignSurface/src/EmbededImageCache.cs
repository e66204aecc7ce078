/*
 * A list of images that each Add overload fills the same way. The input is wrapped in a
 * CachedImage, the index of the first entry with an equal MD5 hash is returned, and the image is
 * appended only when none matches. Identical content therefore shares one index, and a new entry
 * always gets the highest index.
 */
using System.Collections.Generic;
using System.IO;

namespace Telranix.AldeTro.DesignSurface
{
	public class EmbededImageCache : List<CachedImage>
	{
		public int Add(string path)
		{
			CachedImage cachedImage = new CachedImage(path);
			for (int i = 0; i < base.Count; i++)
			{
				if (this[i].AreHashEquals(cachedImage.Hash))
				{
					return i;
				}
			}
			base.Add(cachedImage);
			return base.Count - 1;
		}

		public int Add(Stream stream)
		{
			CachedImage cachedImage = new CachedImage(stream);
			for (int i = 0; i < base.Count; i++)
			{
				if (this[i].AreHashEquals(cachedImage.Hash))
				{
					return i;
				}
			}
			base.Add(cachedImage);
			return base.Count - 1;
		}

		public int Add(byte[] data)
		{
			CachedImage cachedImage = new CachedImage(data);
			for (int i = 0; i < base.Count; i++)
			{
				if (this[i].AreHashEquals(cachedImage.Hash))
				{
					return i;
				}
			}
			base.Add(cachedImage);
			return base.Count - 1;
		}
	}
}
