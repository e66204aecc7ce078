// Stand-in for the LEADTOOLS imaging SDK (namespaces Leadtools, Leadtools.Codecs, Leadtools.Windows.Media),
// which no registry serves. Only the members that part 006 calls. The work is handed on to ImageMagick
// through the served Magick.NET: a RasterImage holds ImageMagick images, the codecs read and write the
// formats through its coders (IFF ILBM, which has none, through IffCodec.cs), and the image-processing
// commands (RasterCommands.cs) run its operations or a few lines of pixel code.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using ImageMagick;

namespace Leadtools
{
    public class RasterException : Exception
    {
        public RasterException(string message) : base(message) { }
        public RasterException(string message, Exception innerException) : base(message, innerException) { }
    }

    public enum RasterColorChannel { Master = 0, Red = 1, Green = 2, Blue = 3, AllChannels = 4 }

    public enum RasterImageFormat
    {
        Png, Jp2, Iff, IffIlbmUncompressed, Pcx, Psd, Ras, RasRle, Sgi, SgiRle, Tga, TgaRle, Wbmp
    }

    public struct RasterColor
    {
        public RasterColor(int r, int g, int b) : this(255, r, g, b) { }

        public RasterColor(int a, int r, int g, int b) : this()
        {
            A = (byte)a;
            R = (byte)r;
            G = (byte)g;
            B = (byte)b;
        }

        public RasterColor(System.Drawing.Color color) : this(color.A, color.R, color.G, color.B) { }

        public byte A { get; set; }
        public byte R { get; set; }
        public byte G { get; set; }
        public byte B { get; set; }
    }

    /// <summary>A raster image of one or more pages, each an ImageMagick image.</summary>
    public class RasterImage : IDisposable
    {
        private readonly List<MagickImage> _pages = new List<MagickImage>();

        public RasterImage(Bitmap bitmap)
        {
            if (bitmap == null)
                throw new ArgumentNullException("bitmap");
            using (var stream = new MemoryStream())
            {
                bitmap.Save(stream, ImageFormat.Png);
                stream.Position = 0;
                _pages.Add(new MagickImage(stream));
            }
        }

        internal RasterImage(MagickImage image)
        {
            _pages.Add(image);
        }

        internal MagickImage Image { get { return _pages[0]; } }
        internal IList<MagickImage> Pages { get { return _pages; } }

        public int Width { get { return (int)Image.Width; } }
        public int Height { get { return (int)Image.Height; } }
        public int BitsPerPixel { get { return (int)(Image.Depth * Image.ChannelCount); } }

        public void AddPage(RasterImage image)
        {
            if (image == null)
                throw new ArgumentNullException("image");
            _pages.Add((MagickImage)image.Image.Clone());
        }

        public RasterImage Clone()
        {
            return new RasterImage((MagickImage)Image.Clone());
        }

        public void Dispose()
        {
            foreach (MagickImage page in _pages)
                page.Dispose();
            _pages.Clear();
        }
    }
}

namespace Leadtools.Codecs
{
    public enum CodecsLoadByteOrder { Rgb, Bgr }

    public enum CodecsJpeg2000CompressionControl { Lossless, Ratio, TargetSize }

    public enum CodecsJpeg2000ProgressionsOrder { LayerResolutionComponentPosition }

    public class CodecsJpeg2000SaveOptions
    {
        public CodecsJpeg2000CompressionControl CompressionControl { get; set; }
        public float CompressionRatio { get; set; }
        public long TargetFileSize { get; set; }
        public bool AlphaChannelLossless { get; set; }
        public int ReferenceTileWidth { get; set; }
        public int ReferenceTileHeight { get; set; }
        public int DecompositionLevels { get; set; }
        public CodecsJpeg2000ProgressionsOrder ProgressingOrder { get; set; }
    }

    public class CodecsJpeg2000Options
    {
        public CodecsJpeg2000Options() { Save = new CodecsJpeg2000SaveOptions(); }
        public CodecsJpeg2000SaveOptions Save { get; private set; }
    }

    public class CodecsOptions
    {
        public CodecsOptions() { Jpeg2000 = new CodecsJpeg2000Options(); }
        public CodecsJpeg2000Options Jpeg2000 { get; private set; }
    }

    public class RasterCodecs : IDisposable
    {
        // ImageMagick has no IFF (ILBM) coder: those formats are not in this table, IffCodec writes them.
        private static readonly Dictionary<RasterImageFormat, MagickFormat> Formats = new Dictionary<RasterImageFormat, MagickFormat>
        {
            { RasterImageFormat.Png, MagickFormat.Png }, { RasterImageFormat.Jp2, MagickFormat.Jp2 },
            { RasterImageFormat.Pcx, MagickFormat.Pcx }, { RasterImageFormat.Psd, MagickFormat.Psd },
            { RasterImageFormat.Ras, MagickFormat.Sun }, { RasterImageFormat.RasRle, MagickFormat.Sun },
            { RasterImageFormat.Sgi, MagickFormat.Sgi }, { RasterImageFormat.SgiRle, MagickFormat.Sgi },
            { RasterImageFormat.Tga, MagickFormat.Tga }, { RasterImageFormat.TgaRle, MagickFormat.Tga },
            { RasterImageFormat.Wbmp, MagickFormat.Wbmp }
        };

        public RasterCodecs()
        {
            Options = new CodecsOptions();
        }

        public CodecsOptions Options { get; private set; }

        /// <summary>
        /// Startup does nothing in this stub; in LEADTOOLS it must run once to start the codec
        /// engine before any RasterCodecs is made.
        /// </summary>
        public static void Startup()
        {
        }

        public RasterImage Load(Stream stream)
        {
            return Load(stream, 0, CodecsLoadByteOrder.Bgr, 1, 1);
        }

        /// <summary>Loads the first page asked for; the file's own bit depth is kept.</summary>
        public RasterImage Load(Stream stream, int bitsPerPixel, CodecsLoadByteOrder order, int firstPage, int lastPage)
        {
            // The byte order and lastPage are ignored here, so a single page comes back in
            // ImageMagick's own channel order, whereas LEADTOOLS loads every page from firstPage
            // to lastPage in the order asked for.
            if (IffCodec.IsIlbm(stream))
                return IffCodec.Read(stream);
            long start = stream.Position;
            MagickException error = null;
            // TGA and WBMP carry no signature: a file that no coder recognises is tried as each of them.
            foreach (MagickFormat format in new[] { MagickFormat.Unknown, MagickFormat.Tga, MagickFormat.Wbmp })
            {
                stream.Position = start;
                try
                {
                    var settings = new MagickReadSettings { Format = format, FrameIndex = (uint)(firstPage - 1), FrameCount = 1 };
                    return new RasterImage(new MagickImage(stream, settings));
                }
                catch (MagickException e)
                {
                    error = error ?? e;
                }
            }
            throw new RasterException("Invalid file format", error);
        }

        /// <summary>
        /// Only the first page is written, and bitsPerPixel does nothing beyond the alpha step
        /// below, whereas LEADTOOLS converts the image to the bit depth asked for before saving.
        /// </summary>
        public void Save(RasterImage image, Stream stream, RasterImageFormat format, int bitsPerPixel)
        {
            if (format == RasterImageFormat.Iff || format == RasterImageFormat.IffIlbmUncompressed)
            {
                IffCodec.Write(image.Image, stream, format == RasterImageFormat.Iff);
                return;
            }
            MagickFormat magickFormat;
            if (!Formats.TryGetValue(format, out magickFormat))
                throw new RasterException("Format not supported: " + format);
            using (var copy = (MagickImage)image.Image.Clone())
            {
                // ImageMagick writes SUN rasters without RLE.
                if (format == RasterImageFormat.SgiRle || format == RasterImageFormat.TgaRle)
                    copy.Settings.Compression = CompressionMethod.RLE;
                else if (format == RasterImageFormat.Sgi || format == RasterImageFormat.Tga)
                    copy.Settings.Compression = CompressionMethod.NoCompression;
                // 24 bits or fewer hold no alpha channel; WBMP reduces to one bit itself.
                if (bitsPerPixel > 0 && bitsPerPixel <= 24)
                    copy.Alpha(AlphaOption.Off);
                if (format == RasterImageFormat.Jp2)
                    SetJpeg2000Options(copy, Options.Jpeg2000.Save);
                try
                {
                    copy.Write(stream, magickFormat);
                }
                catch (MagickException e)
                {
                    throw new RasterException(e.Message, e);
                }
            }
        }

        /// <summary>Compression ratio (a target size becomes the ratio that reaches it), resolution levels and
        /// progression order; the codec picks the tiles.</summary>
        private static void SetJpeg2000Options(MagickImage image, CodecsJpeg2000SaveOptions options)
        {
            double ratio = 0;
            if (options.CompressionControl == CodecsJpeg2000CompressionControl.Ratio)
                ratio = options.CompressionRatio;
            else if (options.CompressionControl == CodecsJpeg2000CompressionControl.TargetSize && options.TargetFileSize > 0)
                ratio = (double)image.Width * image.Height * image.ChannelCount / options.TargetFileSize;
            if (ratio > 1)
                image.Settings.SetDefine(MagickFormat.Jp2, "rate", ratio.ToString(CultureInfo.InvariantCulture));
            if (options.DecompositionLevels > 0)
                image.Settings.SetDefine(MagickFormat.Jp2, "number-resolutions", (options.DecompositionLevels + 1).ToString(CultureInfo.InvariantCulture));
            image.Settings.SetDefine(MagickFormat.Jp2, "progression-order", "LRCP");
        }

        public void Dispose()
        {
        }
    }
}

namespace Leadtools.Windows.Media
{
    [Flags]
    public enum RasterImageMediaConverterFromFlags { None = 0, Palette = 1, Resolution = 2 }

    [Flags]
    public enum RasterImageMediaConverterToFlags { None = 0 }

    /// <summary>Converts between RasterImage and WPF bitmaps through PNG.</summary>
    public static class RasterImageMediaConverter
    {
        /// <summary>
        /// The flags are ignored and only the first page is converted, whereas LEADTOOLS honours
        /// Palette and Resolution when it builds the WPF bitmap.
        /// </summary>
        public static ImageSource ConvertFrom(RasterImage image, RasterImageMediaConverterFromFlags flags)
        {
            using (var stream = new MemoryStream())
            {
                image.Image.Write(stream, MagickFormat.Png);
                stream.Position = 0;
                BitmapFrame frame = BitmapDecoder.Create(stream, BitmapCreateOptions.None, BitmapCacheOption.OnLoad).Frames[0];
                frame.Freeze();
                return frame;
            }
        }

        public static RasterImage ConvertTo(ImageSource source, RasterImageMediaConverterToFlags flags)
        {
            var encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create((BitmapSource)source));
            using (var stream = new MemoryStream())
            {
                encoder.Save(stream);
                stream.Position = 0;
                return new RasterImage(new MagickImage(stream));
            }
        }
    }

    public static class Colors
    {
        /// <summary>Hue in degrees (0 to 360), saturation and value from 0 to 1.</summary>
        public static System.Drawing.Color ConvertHsvToRgb(double hue, double saturation, double value)
        {
            double h = ((hue % 360) + 360) % 360 / 60;
            int sector = (int)Math.Floor(h);
            double f = h - sector;
            double p = value * (1 - saturation), q = value * (1 - saturation * f), t = value * (1 - saturation * (1 - f));
            double r, g, b;
            switch (sector)
            {
                case 0: r = value; g = t; b = p; break;
                case 1: r = q; g = value; b = p; break;
                case 2: r = p; g = value; b = t; break;
                case 3: r = p; g = q; b = value; break;
                case 4: r = t; g = p; b = value; break;
                default: r = value; g = p; b = q; break;
            }
            return System.Drawing.Color.FromArgb(ToByte(r), ToByte(g), ToByte(b));
        }

        private static int ToByte(double channel)
        {
            return (int)Math.Round(Math.Max(0, Math.Min(1, channel)) * 255);
        }
    }
}
