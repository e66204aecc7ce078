// Stand-in for the LEADTOOLS imaging SDK (namespaces Leadtools, Leadtools.Codecs, Leadtools.Windows.Media),
// which no registry serves and which is not rebuilt here. Only the members that part 006 calls. A
// RasterImage holds a GDI+ bitmap; the codecs load what GDI+ reads and save PNG; saving any other
// format fails with RasterException. Image-processing commands (RasterCommands.cs)
// report progress and leave the image unchanged.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;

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

    /// <summary>A raster image of one or more pages, each a GDI+ bitmap.</summary>
    public class RasterImage : IDisposable
    {
        private readonly List<Bitmap> _pages = new List<Bitmap>();

        public RasterImage(Bitmap bitmap)
        {
            if (bitmap == null)
                throw new ArgumentNullException("bitmap");
            _pages.Add(new Bitmap(bitmap));
        }

        internal Bitmap Bitmap { get { return _pages[0]; } }

        public int Width { get { return Bitmap.Width; } }
        public int Height { get { return Bitmap.Height; } }
        public int BitsPerPixel { get { return System.Drawing.Image.GetPixelFormatSize(Bitmap.PixelFormat); } }

        public void AddPage(RasterImage image)
        {
            if (image == null)
                throw new ArgumentNullException("image");
            _pages.Add(new Bitmap(image.Bitmap));
        }

        public RasterImage Clone()
        {
            return new RasterImage(Bitmap);
        }

        public void Dispose()
        {
            foreach (Bitmap page in _pages)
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
        public RasterCodecs()
        {
            Options = new CodecsOptions();
        }

        public CodecsOptions Options { get; private set; }

        public static void Startup()
        {
        }

        public RasterImage Load(Stream stream)
        {
            try
            {
                using (var image = System.Drawing.Image.FromStream(stream))
                using (var bitmap = new Bitmap(image))
                    return new RasterImage(bitmap);
            }
            catch (ArgumentException e)
            {
                throw new RasterException("Invalid file format", e);
            }
        }

        /// <summary>Loads the first page; the bit depth and byte order of the bitmap are kept.</summary>
        public RasterImage Load(Stream stream, int bitsPerPixel, CodecsLoadByteOrder order, int firstPage, int lastPage)
        {
            return Load(stream);
        }

        public void Save(RasterImage image, Stream stream, RasterImageFormat format, int bitsPerPixel)
        {
            if (format != RasterImageFormat.Png)
                throw new RasterException("Format not supported: " + format);
            image.Bitmap.Save(stream, ImageFormat.Png);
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
        public static ImageSource ConvertFrom(RasterImage image, RasterImageMediaConverterFromFlags flags)
        {
            using (var stream = new MemoryStream())
            {
                image.Bitmap.Save(stream, ImageFormat.Png);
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
                using (var bitmap = new Bitmap(stream))
                    return new RasterImage(bitmap);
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
