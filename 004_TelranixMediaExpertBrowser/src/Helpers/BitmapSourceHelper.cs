using System;
using System.IO;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Telranix.MediaExpert.Browser.Helpers
{
	/// <summary>
	/// Provides helpers for the <see cref="BitmapSource"/> class.
	/// </summary>
	public static class BitmapSourceHelper
	{
		#region Fields

		/// <summary>
		/// Represents the default thumbnail dimensions.
		/// </summary>
		public static readonly Size DefaultThumbnailSize = new Size( 256, 256 );

		#endregion

		#region Methods

		/// <summary>
		/// Computes the needed scale between available and desired size based on a stretch.
		/// </summary>
		/// <param name="availableSize">Represents the size we stretch into.</param>
		/// <param name="contentSize">Represents the content size we want to stretch.</param>
		/// <param name="stretch">The stretch requested for the content.</param>
		/// <param name="stretchDirection">The stretch direction requested.</param>
		/// <returns>The scale factor, 1 means no scale.</returns>
		public static Size ComputeScaleFactor( Size availableSize, Size contentSize, Stretch stretch, StretchDirection stretchDirection )
		{
			double scaleX = 1.0;
			double scaleY = 1.0;
			if ( stretch == Stretch.Uniform || stretch == Stretch.UniformToFill || stretch == Stretch.Fill )
			{
				// Zero or negative content gives a scale of 0 instead of a division by zero or a
				// negative factor.
				scaleX = contentSize.Width <= 0 ? 0.0 : availableSize.Width / contentSize.Width;
				scaleY = contentSize.Height <= 0 ? 0.0 : availableSize.Height / contentSize.Height;

				switch ( stretch )
				{
					case Stretch.Uniform:
                        scaleX = scaleY = Math.Min( scaleX, scaleY ); break;
					case Stretch.UniformToFill:
                        if ( !double.IsPositiveInfinity( availableSize.Width ) && !double.IsPositiveInfinity( availableSize.Height ) )
                            scaleX = scaleY = Math.Max( scaleX, scaleY );
                        break;
					case Stretch.Fill: default: break;
				}

				// An infinite available dimension makes that axis follow the other one; if both
				// are infinite the scale is 1, as in WPF layout measuring with unconstrained
				// space.
				if ( double.IsPositiveInfinity( availableSize.Width ) )
				{
					if ( double.IsPositiveInfinity( availableSize.Height ) )
						scaleY = 1.0;
					scaleX = scaleY;
				}
				else if ( double.IsPositiveInfinity( availableSize.Height ) ) scaleY = scaleX;

				// Direction clamps apply after the uniform choice; for example 4000x3000 into
				// 256x256 gives 0.064 each way under Uniform, which DownOnly keeps and UpOnly
				// raises to 1.
				switch ( stretchDirection )
				{
					case StretchDirection.UpOnly:
						if ( scaleX < 1.0 ) scaleX = 1.0;
						if ( scaleY < 1.0 ) scaleY = 1.0;
						break;

					case StretchDirection.DownOnly:
						if ( scaleX > 1.0 ) scaleX = 1.0;
						if ( scaleY > 1.0 ) scaleY = 1.0;
						break;
				}
			}

			return new Size( scaleX, scaleY );
		}

		/// <summary>
		/// Creates a thumbnail for the specified bitmap.
		/// </summary>
		/// <param name="source">The source bitmap.</param>
		/// <param name="desiredSize">The desired size of the thumbnail, or an unspecified size to use the default maximum size.</param>
		/// <returns>The converted bitmap, which is frozen.</returns>
		/// <remarks>
		/// The source <paramref name="source"/> should be already loaded in memory before using this
		/// method for maximum performance.
		/// </remarks>
		public static BitmapSource CreateThumbnail( this BitmapSource source, Size? desiredSize = null )
		{
			// Uniform with DownOnly shrinks to fit the 256x256 box but never enlarges small
			// images.
			if ( !desiredSize.HasValue ) desiredSize = DefaultThumbnailSize;
			BitmapSource thumb = ScaleBitmapSource( source, desiredSize.Value, Stretch.Uniform, StretchDirection.DownOnly );
			// Frozen so the bitmap can be handed to the UI thread from a background loader.
			thumb.Freeze();
			return thumb;
		}

		/// <summary>
		/// Returns the <see cref="BitmapSource"/> associated to the URL.
		/// </summary>
		public static BitmapSource GetBitmapSource( string url )
		{
			if ( string.IsNullOrEmpty( url ) ) throw new ArgumentNullException( "url" );
			using ( var client = new WebClient() )
			{
				BitmapSource result = null;
				try
				{
					// Download failures return null through the outer catch; decode failures leave
					// the result null through the inner catch.
					var bytes = client.DownloadData( url );
					using ( var memoryStream = new MemoryStream( bytes ) )
					{
						try
						{
							var bitmapSource = BitmapFrame.Create( memoryStream );
							// Copying into a WriteableBitmap detaches the image from the memory
							// stream, which is disposed when the using block ends.
							result = new WriteableBitmap( bitmapSource );
							result.Freeze();
						}
						catch ( Exception ) { } // No information available
					}
				}
				catch ( WebException ) { return null; } // Return null if the provided URL results in an error.
				return result;
			}
		}

		/// <summary>
		/// Returns the <see cref="BitmapSource"/> associated to the URL and initialize image size.
		/// </summary>
		public static BitmapSource GetBitmapSource( string url, out long imageSize )
		{
            if (string.IsNullOrEmpty(url)) throw new ArgumentNullException("url");
			imageSize = 0;
			using ( var client = new WebClient() )
			{
				BitmapSource result = null;
				try
				{
					var bytes = client.DownloadData( url );
				    // The reported size is the downloaded byte count, set even when decoding later
				    // fails.
				    imageSize = bytes.LongLength;
					using ( var memoryStream = new MemoryStream( bytes ) )
					{
						try
						{
							// Color profiles are ignored; the next line copies the pixels out
							// before the stream is disposed.
							result = BitmapFrame.Create( memoryStream, BitmapCreateOptions.IgnoreColorProfile, BitmapCacheOption.None );
							result = new WriteableBitmap( result );
							result.Freeze();
						}
						catch ( Exception ) { } // No information available
					}
				}
				catch ( WebException ) { return null; } // Return null if the provided URL results in an error.
				return result;
			}
		}

		/// <summary>
		/// This method serves the same purpose as <see cref="CreateThumbnail"/>, but with more specific parameters.
		/// </summary>
		/// <param name="source">The source bitmap from which to perform the conversion.</param>
		/// <param name="stretch">Defines how the result should be stretched.</param>
		/// <param name="stretchDirection">Defines how the result should be stretched, applied after <paramref name="stretch"/>.</param>
		/// <param name="desiredSize">The size we want to stretch into.</param>
		/// <returns>The converted bitmap, or <paramref name="source"/> itself if no scaling is needed.</returns>
		public static BitmapSource ScaleBitmapSource( BitmapSource source, Size desiredSize, Stretch stretch = Stretch.Uniform, StretchDirection stretchDirection = StretchDirection.Both )
		{
			if ( source == null ) throw new ArgumentNullException( "source" );

			var contentSize = new Size( source.PixelWidth, source.PixelHeight );
			var scale = ComputeScaleFactor( desiredSize, contentSize, stretch, stretchDirection );
			// Exact 1.0 on both axes returns the source itself, so callers may get back the same
			// object they passed in.
			if ( scale.Width == 1.0 && scale.Height == 1.0 ) return source;
			var transformedBitmap = new TransformedBitmap( source, new ScaleTransform( scale.Width, scale.Height ) );
			return transformedBitmap;
		}

		#endregion
	}
}
