/*
 * Read-only bundle of decode output: an optional thumbnail bitmap, the image metadata, the pixel
 * size, and whether only a preview was decoded, which keeps MetadataDone from being set.
 */
using System.Windows.Media.Imaging;

namespace Telranix.MediaExpert.Browser.Indexing
{
	public struct BitmapSourceDecodeResult
	{
		public readonly BitmapSource Bitmap;

		public readonly bool IsPreviewOnly;

		public readonly BitmapMetadata Metadata;

		public readonly int PixelHeight;

		public readonly int PixelWidth;

		public BitmapSourceDecodeResult(BitmapSource bitmap, BitmapMetadata metadata, int pixelWidth, int pixelHeight, bool isPreviewOnly)
		{
			Bitmap = bitmap;
			IsPreviewOnly = isPreviewOnly;
			Metadata = metadata;
			PixelHeight = pixelHeight;
			PixelWidth = pixelWidth;
		}
	}
}
