// Stand-in for the LEADTOOLS image-processing commands (namespaces Leadtools.ImageProcessing,
// .Color, .Effects, .SpecialEffects). Only the commands and members that part 006 calls. A command
// holds its settings and, when run, changes the first page of the image through the closest
// ImageMagick operation (Magick.NET) or a few lines of pixel code, then reports progress.
using System;
using System.Collections.Generic;
using System.Drawing;
using ImageMagick;

namespace Leadtools.ImageProcessing
{
    public class RasterCommandProgressEventArgs : EventArgs
    {
        public RasterCommandProgressEventArgs(int percent) { Percent = percent; }
        public int Percent { get; private set; }
        public bool Cancel { get; set; }
    }

    public abstract class RasterCommand
    {
        public event EventHandler<RasterCommandProgressEventArgs> Progress;

        public void Run(RasterImage image)
        {
            if (image == null)
                throw new ArgumentNullException("image");
            Apply(image);
            var handler = Progress;
            if (handler != null)
                handler(this, new RasterCommandProgressEventArgs(100));
        }

        internal abstract void Apply(RasterImage image);

        /// <summary>The pixels as bytes R, G, B, A, row by row.</summary>
        internal static byte[] GetPixels(MagickImage image)
        {
            using (var pixels = image.GetPixelsUnsafe())
                return pixels.ToByteArray(PixelMapping.RGBA);
        }

        internal static void SetPixels(MagickImage image, byte[] rgba)
        {
            image.ImportPixels(rgba, new PixelImportSettings(image.Width, image.Height, StorageType.Char, PixelMapping.RGBA));
        }

        /// <summary>Calls change with the pixels, the index of each pixel's red byte and its x and y.</summary>
        internal static void ForEachPixel(MagickImage image, Action<byte[], int, int, int> change)
        {
            byte[] data = GetPixels(image);
            int width = (int)image.Width;
            for (int i = 0; i < data.Length; i += 4)
                change(data, i, i / 4 % width, i / 4 / width);
            SetPixels(image, data);
        }

        /// <summary>Each pixel takes the pixel whose index source(x, y) gives, or the fill colour for -1.</summary>
        internal static void Remap(MagickImage image, Func<int, int, int> source, RasterColor fill)
        {
            byte[] data = GetPixels(image), result = new byte[data.Length];
            int width = (int)image.Width;
            for (int i = 0; i < data.Length; i += 4)
            {
                int s = source(i / 4 % width, i / 4 / width);
                if (s < 0)
                    SetColor(result, i, fill.R, fill.G, fill.B, fill.A);
                else
                    Buffer.BlockCopy(data, s * 4, result, i, 4);
            }
            SetPixels(image, result);
        }

        /// <summary>The index of pixel (x, y), wrapped around or held at the edges when it lies outside.</summary>
        internal static int IndexOf(MagickImage image, int x, int y, bool wrap)
        {
            int width = (int)image.Width, height = (int)image.Height;
            x = wrap ? (x % width + width) % width : Math.Max(0, Math.Min(width - 1, x));
            y = wrap ? (y % height + height) % height : Math.Max(0, Math.Min(height - 1, y));
            return y * width + x;
        }

        internal static void SetColor(byte[] data, int i, double r, double g, double b, double a)
        {
            data[i] = Clamp(r);
            data[i + 1] = Clamp(g);
            data[i + 2] = Clamp(b);
            data[i + 3] = Clamp(a);
        }

        internal static byte Clamp(double value)
        {
            return (byte)Math.Max(0, Math.Min(255, Math.Round(value)));
        }

        /// <summary>Each output channel is a weighted sum of the input red, green and blue (rows r, g, b).</summary>
        internal static void MixChannels(MagickImage image, double[] r, double[] g, double[] b)
        {
            image.ColorMatrix(new MagickColorMatrix(3, r[0], r[1], r[2], g[0], g[1], g[2], b[0], b[1], b[2]));
        }
    }

    [Flags]
    public enum CombineCommandFlags
    {
        None = 0, WriteRedChannel = 0x1, WriteGreenChannel = 0x2, WriteBlueChannel = 0x4, WriteOpacity = 0x8,
        MaximumBlending = 0x100
    }

    public class CombineCommand : RasterCommand
    {
        public RasterImage SourceImage { get; set; }
        public Rectangle DestinationRectangle { get; set; }
        public Point SourcePoint { get; set; }
        public CombineCommandFlags Flags { get; set; }

        /// <summary>Lays the source from SourcePoint over DestinationRectangle: maximum blending keeps the
        /// brighter value, else the source replaces; only the channels asked for are written.</summary>
        internal override void Apply(RasterImage image)
        {
            Rectangle rect = DestinationRectangle;
            Channels channels = Channels.Undefined;
            if ((Flags & CombineCommandFlags.WriteRedChannel) != 0) channels |= Channels.Red;
            if ((Flags & CombineCommandFlags.WriteGreenChannel) != 0) channels |= Channels.Green;
            if ((Flags & CombineCommandFlags.WriteBlueChannel) != 0) channels |= Channels.Blue;
            if ((Flags & CombineCommandFlags.WriteOpacity) != 0) channels |= Channels.Alpha;
            using (var part = SourceImage.Image.CloneArea(SourcePoint.X, SourcePoint.Y, (uint)rect.Width, (uint)rect.Height))
                image.Image.Composite(part, rect.X, rect.Y,
                    (Flags & CombineCommandFlags.MaximumBlending) != 0 ? CompositeOperator.Lighten : CompositeOperator.Copy, channels);
        }
    }
}

namespace Leadtools.ImageProcessing.Color
{
    public class AdjustTintCommand : RasterCommand
    {
        public int AngleA { get; set; }
        public int AngleB { get; set; }

        /// <summary>Turns the grey axis of the colour space towards the tint colour, whose direction the two
        /// angles (hundredths of a degree) give: AngleA the doubled polar angle from blue less 109.47 degrees,
        /// AngleB the doubled angle from red in the red-green plane less 90, so 0 and 0 leave grey.</summary>
        internal override void Apply(RasterImage image)
        {
            double beta = (AngleA / 100.0 + 109.47) / 2 * Math.PI / 180, alpha = (AngleB / 100.0 + 90) / 2 * Math.PI / 180;
            double[] d = { Math.Sin(beta) * Math.Cos(alpha), Math.Sin(beta) * Math.Sin(alpha), Math.Cos(beta) };
            double g = 1 / Math.Sqrt(3);
            // Rotation about k = grey x d by the angle between them (Rodrigues).
            double[] k = { g * (d[2] - d[1]), g * (d[0] - d[2]), g * (d[1] - d[0]) };
            double sin = Math.Sqrt(k[0] * k[0] + k[1] * k[1] + k[2] * k[2]), cos = g * (d[0] + d[1] + d[2]);
            if (sin < 1e-9)
                return;
            for (int i = 0; i < 3; i++)
                k[i] /= sin;
            var m = new double[3][];
            for (int r = 0; r < 3; r++)
            {
                m[r] = new double[3];
                for (int c = 0; c < 3; c++)
                    m[r][c] = (r == c ? cos : 0) + (1 - cos) * k[r] * k[c] + sin * (r == (c + 1) % 3 ? k[(c + 2) % 3] : r == (c + 2) % 3 ? -k[(c + 1) % 3] : 0);
            }
            MixChannels(image.Image, m[0], m[1], m[2]);
        }
    }

    public class AutoColorLevelCommand : RasterCommand
    {
        internal override void Apply(RasterImage image)
        {
            image.Image.AutoLevel(Channels.RGB);
        }
    }

    public class BalanceColorCommandFactor
    {
        public BalanceColorCommandFactor(double red, double green, double blue)
        {
            Red = red;
            Green = green;
            Blue = blue;
        }

        public double Red { get; set; }
        public double Green { get; set; }
        public double Blue { get; set; }
    }

    public class BalanceColorsCommand : RasterCommand
    {
        public BalanceColorCommandFactor RedFactor { get; set; }
        public BalanceColorCommandFactor GreenFactor { get; set; }
        public BalanceColorCommandFactor BlueFactor { get; set; }

        /// <summary>Each output channel is its factor's mix of the input red, green and blue.</summary>
        internal override void Apply(RasterImage image)
        {
            MixChannels(image.Image, new[] { RedFactor.Red, RedFactor.Green, RedFactor.Blue },
                        new[] { GreenFactor.Red, GreenFactor.Green, GreenFactor.Blue },
                        new[] { BlueFactor.Red, BlueFactor.Green, BlueFactor.Blue });
        }
    }

    public class ChangeHueCommand : RasterCommand
    {
        public ChangeHueCommand(int angle) { Angle = angle; }
        public int Angle { get; set; }

        /// <summary>Turns the hue by Angle degrees.</summary>
        internal override void Apply(RasterImage image)
        {
            image.Image.Modulate(new Percentage(100), new Percentage(100), new Percentage(100 + Angle * 100.0 / 180));
        }
    }

    public class ContrastBrightnessIntensityCommand : RasterCommand
    {
        public ContrastBrightnessIntensityCommand(int contrast, int brightness, int intensity)
        {
            Contrast = contrast;
            Brightness = brightness;
            Intensity = intensity;
        }

        public int Contrast { get; set; }
        public int Brightness { get; set; }
        public int Intensity { get; set; }

        /// <summary>Each value from -1000 to 1000: contrast and brightness in tenths of a percent, intensity
        /// scales the colour channels by 1 + Intensity / 1000.</summary>
        internal override void Apply(RasterImage image)
        {
            if (Contrast != 0 || Brightness != 0)
                image.Image.BrightnessContrast(new Percentage(Brightness / 10.0), new Percentage(Contrast / 10.0));
            if (Intensity != 0)
                image.Image.Evaluate(Channels.RGB, EvaluateOperator.Multiply, 1 + Intensity / 1000.0);
        }
    }

    public class ConvertToColoredGrayCommand : RasterCommand
    {
        public ConvertToColoredGrayCommand(int redFactor, int greenFactor, int blueFactor,
                                           int redGrayFactor, int greenGrayFactor, int blueGrayFactor)
        {
            RedFactor = redFactor;
            GreenFactor = greenFactor;
            BlueFactor = blueFactor;
            RedGrayFactor = redGrayFactor;
            GreenGrayFactor = greenGrayFactor;
            BlueGrayFactor = blueGrayFactor;
        }

        public int RedFactor { get; set; }
        public int GreenFactor { get; set; }
        public int BlueFactor { get; set; }
        public int RedGrayFactor { get; set; }
        public int GreenGrayFactor { get; set; }
        public int BlueGrayFactor { get; set; }

        /// <summary>Grey from the factors (thousandths), then each channel lifted by its grey factor
        /// (thousandths of the grey).</summary>
        internal override void Apply(RasterImage image)
        {
            double[] grey = { RedFactor / 1000.0, GreenFactor / 1000.0, BlueFactor / 1000.0 };
            Func<int, double[]> row = f => new[] { grey[0] * (1 + f / 1000.0), grey[1] * (1 + f / 1000.0), grey[2] * (1 + f / 1000.0) };
            MixChannels(image.Image, row(RedGrayFactor), row(GreenGrayFactor), row(BlueGrayFactor));
        }
    }

    public class GrayScaleExtendedCommand : RasterCommand
    {
        public GrayScaleExtendedCommand() { }

        public GrayScaleExtendedCommand(int redFactor, int greenFactor, int blueFactor)
        {
            RedFactor = redFactor;
            GreenFactor = greenFactor;
            BlueFactor = blueFactor;
        }

        public int RedFactor { get; set; }
        public int GreenFactor { get; set; }
        public int BlueFactor { get; set; }

        /// <summary>Grey as the weighted sum of red, green and blue (factors in thousandths).</summary>
        internal override void Apply(RasterImage image)
        {
            double[] grey = { RedFactor / 1000.0, GreenFactor / 1000.0, BlueFactor / 1000.0 };
            MixChannels(image.Image, grey, grey, grey);
        }
    }

    public enum GrayScaleToDuotoneCommandMixingType { Replace, Add }
    public enum GrayScaleToMultitoneCommandToneType { Duotone, Tritone, Quadtone, Gradient }
    public enum GrayScaleToMultitoneCommandDistributionType { Linear, Parabolic, Cubic, UserDefined }

    public class GrayScaleToMultitoneCommand : RasterCommand
    {
        public GrayScaleToDuotoneCommandMixingType Type { get; set; }
        public GrayScaleToMultitoneCommandToneType Tone { get; set; }
        public GrayScaleToMultitoneCommandDistributionType Distribution { get; set; }
        public RasterColor[,] Gradient { get; set; }

        /// <summary>Each grey level (the red channel of a grey image) takes the colour of the tones laid over
        /// each other, as inks multiply: the rows of Gradient, two for duotone, three for tritone, four for
        /// quadtone, all for a gradient. Replace puts that colour in place of the pixel, Add adds it.</summary>
        internal override void Apply(RasterImage image)
        {
            int tones = Tone == GrayScaleToMultitoneCommandToneType.Gradient ? Gradient.GetLength(0) : (int)Tone + 2;
            tones = Math.Min(tones, Gradient.GetLength(0));
            ForEachPixel(image.Image, (data, i, x, y) =>
            {
                byte level = data[i];
                double r = 1, g = 1, b = 1;
                for (int t = 0; t < tones; t++)
                {
                    r *= Gradient[t, level].R / 255.0;
                    g *= Gradient[t, level].G / 255.0;
                    b *= Gradient[t, level].B / 255.0;
                }
                double add = Type == GrayScaleToDuotoneCommandMixingType.Add ? 1 : 0;
                SetColor(data, i, add * data[i] + r * 255, add * data[i + 1] + g * 255, add * data[i + 2] + b * 255, data[i + 3]);
            });
        }
    }

    /// <summary>Order of the nine colour ranges in the array handed to SelectiveColorCommand.</summary>
    public enum SelectiveCommandColorTypes { Red, Yellow, Green, Cyan, Blue, Magenta, White, Neutral, Black }

    public class SelectiveColorCommandData
    {
        public SelectiveColorCommandData(int cyan, int magenta, int yellow, int black)
        {
            Cyan = cyan;
            Magenta = magenta;
            Yellow = yellow;
            Black = black;
        }

        public int Cyan { get; set; }
        public int Magenta { get; set; }
        public int Yellow { get; set; }
        public int Black { get; set; }
    }

    public class SelectiveColorCommand : RasterCommand
    {
        public SelectiveColorCommand(SelectiveColorCommandData[] colorsData) { ColorsData = colorsData; }
        public SelectiveColorCommandData[] ColorsData { get; set; }

        /// <summary>Takes cyan, magenta, yellow and black (percent, -100 to 100) from or adds them to the pixels
        /// of each range (ColorsData in SelectiveCommandColorTypes order), as far as a pixel belongs to it.</summary>
        internal override void Apply(RasterImage image)
        {
            ForEachPixel(image.Image, (data, i, x, y) =>
            {
                int max = Math.Max(data[i], Math.Max(data[i + 1], data[i + 2])), min = Math.Min(data[i], Math.Min(data[i + 1], data[i + 2]));
                int mid = data[i] + data[i + 1] + data[i + 2] - max - min;
                var weights = new double[9];
                for (int c = 0; c < 3; c++)
                {
                    if (data[i + c] == max && max > mid) weights[2 * c] = max - mid;          // Red, Green, Blue
                    if (data[i + c] == min && mid > min) weights[(2 * c + 3) % 6] = mid - min; // Cyan, Magenta, Yellow
                }
                weights[(int)SelectiveCommandColorTypes.White] = Math.Max(0, min - 128) * 2;
                weights[(int)SelectiveCommandColorTypes.Black] = Math.Max(0, 128 - max) * 2;
                weights[(int)SelectiveCommandColorTypes.Neutral] = Math.Max(0, 255 - Math.Abs(max - 128) - Math.Abs(min - 128));
                double[] ink = new double[3];
                for (int t = 0; t < 9 && t < ColorsData.Length; t++)
                {
                    SelectiveColorCommandData d = ColorsData[t];
                    if (d == null || weights[t] == 0)
                        continue;
                    ink[0] += weights[t] / 100.0 * (d.Cyan + d.Black);
                    ink[1] += weights[t] / 100.0 * (d.Magenta + d.Black);
                    ink[2] += weights[t] / 100.0 * (d.Yellow + d.Black);
                }
                SetColor(data, i, data[i] - ink[0], data[i + 1] - ink[1], data[i + 2] - ink[2], data[i + 3]);
            });
        }
    }

    public class SolarizeCommand : RasterCommand
    {
        public int Threshold { get; set; }

        /// <summary>Inverts every channel value above Threshold (0 to 255).</summary>
        internal override void Apply(RasterImage image)
        {
            image.Image.Solarize(new Percentage(Threshold * 100.0 / 255));
        }
    }
}

namespace Leadtools.ImageProcessing.Effects
{
    public class AddNoiseCommand : RasterCommand
    {
        public AddNoiseCommand(int range, RasterColorChannel channel)
        {
            Range = range;
            Channel = channel;
        }

        public int Range { get; set; }
        public RasterColorChannel Channel { get; set; }

        /// <summary>Uniform noise, stronger with Range (0 to 1000), on the channel asked for.</summary>
        internal override void Apply(RasterImage image)
        {
            var channels = new[] { Channels.RGB, Channels.Red, Channels.Green, Channels.Blue, Channels.RGB };
            image.Image.AddNoise(NoiseType.Uniform, Range / 100.0, channels[(int)Channel]);
        }
    }

    public enum AntiAliasingCommandType { Type1 }

    public class AntiAliasingCommand : RasterCommand
    {
        public int Dimension { get; set; }
        public AntiAliasingCommandType Filter { get; set; }
        public int Threshold { get; set; }

        /// <summary>Pixels that differ from their blurred neighbourhood (Dimension) by more than Threshold take
        /// the blurred value; the rest stay.</summary>
        internal override void Apply(RasterImage image)
        {
            byte[] blurred;
            using (var copy = (MagickImage)image.Image.Clone())
            {
                copy.Blur(Dimension, Math.Max(0.5, Dimension / 2.0));
                blurred = GetPixels(copy);
            }
            ForEachPixel(image.Image, (data, i, x, y) =>
            {
                int difference = 0;
                for (int c = 0; c < 3; c++)
                    difference = Math.Max(difference, Math.Abs(data[i + c] - blurred[i + c]));
                if (difference > Threshold)
                    Buffer.BlockCopy(blurred, i, data, i, 4);
            });
        }
    }

    [Flags]
    public enum CubismCommandFlags
    {
        None = 0, Triangles = 0x1, Hexagons = 0x2, NewColorPerRow = 0x10, NewColorPerColumn = 0x20, Fill = 0x100
    }

    public class CubismCommand : RasterCommand
    {
        public int Length { get; set; }
        public int Space { get; set; }
        public int Brightness { get; set; }
        public int Angle { get; set; }
        public CubismCommandFlags Flags { get; set; }

        /// <summary>Cells of Length pixels, turned by Angle (degrees), each of one colour (the pixel at its
        /// centre, plus Brightness), Space tenths of a cell apart with the gaps black (Fill) or unchanged.
        /// Triangles halve the cells along a diagonal; hexagons lay every other row (or column) half a cell
        /// over.</summary>
        internal override void Apply(RasterImage image)
        {
            MagickImage img = image.Image;
            int length = Math.Max(2, Length);
            double angle = Angle * Math.PI / 180, cos = Math.Cos(angle), sin = Math.Sin(angle);
            double gap = length * Math.Min(Space, 90) / 1000.0;
            bool perColumn = (Flags & CubismCommandFlags.NewColorPerColumn) != 0;
            Remap(img, (x, y) =>
            {
                double u = x * cos + y * sin, v = y * cos - x * sin;
                if (perColumn) { double t = u; u = v; v = t; }
                double row = Math.Floor(v / length);
                if ((Flags & CubismCommandFlags.Hexagons) != 0 && ((int)row & 1) != 0)
                    u += length / 2.0;
                double column = Math.Floor(u / length), cu = u - column * length, cv = v - row * length;
                if (cu < gap || cv < gap)
                    return (Flags & CubismCommandFlags.Fill) != 0 ? -1 : IndexOf(img, x, y, false);
                double centreU = (column + 0.5) * length, centreV = (row + 0.5) * length;
                if ((Flags & CubismCommandFlags.Triangles) != 0)
                {
                    double shift = cu > cv ? length / 4.0 : -length / 4.0;
                    centreU += shift;
                    centreV -= shift;
                }
                if (perColumn) { double t = centreU; centreU = centreV; centreV = t; }
                return IndexOf(img, (int)(centreU * cos - centreV * sin), (int)(centreU * sin + centreV * cos), false);
            }, new RasterColor(0, 0, 0));
            if (Brightness != 0)
                img.Evaluate(Channels.RGB, EvaluateOperator.Add, Brightness);
        }
    }

    public enum EdgeDetectEffectCommandType { Solid, Convolution }

    public class EdgeDetectEffectCommand : RasterCommand
    {
        public int Level { get; set; }
        public int Threshold { get; set; }
        public EdgeDetectEffectCommandType Type { get; set; }

        /// <summary>ImageMagick's edge filter, wider with Level (1 to 100); edges darker than Threshold are
        /// dropped. Both types give the same filter.</summary>
        internal override void Apply(RasterImage image)
        {
            image.Image.Edge(Math.Max(1, Level / 25.0));
            if (Threshold > 0)
                image.Image.Level(new Percentage(Threshold * 100.0 / 255), new Percentage(100));
        }
    }

    public class GaussianCommand : RasterCommand
    {
        public GaussianCommand() { }
        public GaussianCommand(int radius) { Radius = radius; }
        public int Radius { get; set; }

        internal override void Apply(RasterImage image)
        {
            image.Image.Blur(Radius, Math.Max(0.5, Radius / 2.0));
        }
    }

    public class OilifyCommand : RasterCommand
    {
        public int Dimension { get; set; }

        internal override void Apply(RasterImage image)
        {
            image.Image.OilPaint(Math.Max(1, Dimension), 1);
        }
    }

    /// <summary>Builds a mosaic from the other pages of the image it runs on.</summary>
    public class PicturizeListCommand : RasterCommand
    {
        public PicturizeListCommand(int cellWidth, int cellHeight, int lightnessFactor)
        {
            CellWidth = cellWidth;
            CellHeight = cellHeight;
            LightnessFactor = lightnessFactor;
        }

        public int CellWidth { get; set; }
        public int CellHeight { get; set; }
        public int LightnessFactor { get; set; }

        /// <summary>Each cell of the first page gets the other page (scaled to the cell) whose mean colour is
        /// closest to the cell's, moved towards the cell's colour by LightnessFactor (0 to 1000).</summary>
        internal override void Apply(RasterImage image)
        {
            IList<MagickImage> pages = image.Pages;
            if (pages.Count < 2 || CellWidth < 1 || CellHeight < 1)
                return;
            var tiles = new List<byte[]>();
            var means = new List<double[]>();
            for (int p = 1; p < pages.Count; p++)
                using (var tile = (MagickImage)pages[p].Clone())
                {
                    tile.Resize(new MagickGeometry((uint)CellWidth, (uint)CellHeight) { IgnoreAspectRatio = true });
                    tiles.Add(GetPixels(tile));
                    means.Add(Mean(tiles[tiles.Count - 1], 0, 0, CellWidth, CellWidth, CellHeight));
                }
            MagickImage img = image.Image;
            int width = (int)img.Width, height = (int)img.Height;
            byte[] data = GetPixels(img);
            for (int top = 0; top < height; top += CellHeight)
                for (int left = 0; left < width; left += CellWidth)
                {
                    double[] cell = Mean(data, left, top, width, Math.Min(CellWidth, width - left), Math.Min(CellHeight, height - top));
                    int best = 0;
                    for (int t = 1; t < tiles.Count; t++)
                        if (Distance(means[t], cell) < Distance(means[best], cell))
                            best = t;
                    for (int y = top; y < Math.Min(height, top + CellHeight); y++)
                        for (int x = left; x < Math.Min(width, left + CellWidth); x++)
                        {
                            int i = (y * width + x) * 4, s = ((y - top) * CellWidth + x - left) * 4;
                            double f = LightnessFactor / 1000.0;
                            byte[] tile = tiles[best];
                            SetColor(data, i, tile[s] + f * (cell[0] - means[best][0]), tile[s + 1] + f * (cell[1] - means[best][1]),
                                     tile[s + 2] + f * (cell[2] - means[best][2]), data[i + 3]);
                        }
                }
            SetPixels(img, data);
        }

        private static double[] Mean(byte[] data, int left, int top, int stride, int width, int height)
        {
            var sum = new double[3];
            for (int y = top; y < top + height; y++)
                for (int x = left; x < left + width; x++)
                    for (int c = 0; c < 3; c++)
                        sum[c] += data[(y * stride + x) * 4 + c];
            for (int c = 0; c < 3; c++)
                sum[c] /= Math.Max(1, width * height);
            return sum;
        }

        private static double Distance(double[] a, double[] b)
        {
            return (a[0] - b[0]) * (a[0] - b[0]) + (a[1] - b[1]) * (a[1] - b[1]) + (a[2] - b[2]) * (a[2] - b[2]);
        }
    }
}

namespace Leadtools.ImageProcessing.SpecialEffects
{
    [Flags]
    public enum AgingCommandFlags { None = 0, AddDust = 0x4, AddPits = 0x10, SelectAddedPits = 0x40 }

    public class AgingCommand : RasterCommand
    {
        public int DustDensity { get; set; }
        public int PitsDensity { get; set; }
        public int MaximumPitSize { get; set; }
        public AgingCommandFlags Flags { get; set; }

        /// <summary>With AddDust, dark specks of dust (DustDensity per ten thousand pixels) and, with AddPits, light pits of
        /// up to MaximumPitSize pixels (PitsDensity per hundred thousand pixels).</summary>
        internal override void Apply(RasterImage image)
        {
            MagickImage img = image.Image;
            int width = (int)img.Width, height = (int)img.Height;
            var random = new Random(0);
            byte[] data = GetPixels(img);
            long pixels = (long)width * height;
            if ((Flags & AgingCommandFlags.AddDust) != 0)
                for (long n = pixels * DustDensity / 10000; n > 0; n--)
                {
                    int i = (random.Next(height) * width + random.Next(width)) * 4;
                    SetColor(data, i, data[i] / 3, data[i + 1] / 3, data[i + 2] / 3, data[i + 3]);
                }
            if ((Flags & AgingCommandFlags.AddPits) != 0)
                for (long n = pixels * PitsDensity / 100000; n > 0; n--)
                {
                    int size = 1 + random.Next(Math.Max(1, MaximumPitSize)), left = random.Next(width), top = random.Next(height);
                    for (int y = top; y < Math.Min(height, top + size); y++)
                        for (int x = left; x < Math.Min(width, left + size); x++)
                        {
                            int i = (y * width + x) * 4;
                            SetColor(data, i, 230, 225, 215, data[i + 3]);
                        }
                }
            SetPixels(img, data);
        }
    }

    public class DryCommand : RasterCommand
    {
        public int Dimension { get; set; }

        /// <summary>Dry paint: colours flattened over Dimension / 10 pixels and reduced to few levels.</summary>
        internal override void Apply(RasterImage image)
        {
            image.Image.MedianFilter((uint)Math.Max(1, Dimension / 10));
            image.Image.Posterize(Math.Max(2, 12 - Dimension / 10));
        }
    }

    [Flags]
    public enum GlassEffectCommandFlags { None = 0, AntiAliasing = 0x1, WrapAtEdges = 0x2 }

    public class GlassEffectCommand : RasterCommand
    {
        public int CellWidth { get; set; }
        public int CellHeight { get; set; }
        public GlassEffectCommandFlags Flags { get; set; }

        /// <summary>Glass blocks: within each cell the picture is seen magnified twice from the cell's centre,
        /// wrapped around the edges or held there; anti-aliasing softens the seams.</summary>
        internal override void Apply(RasterImage image)
        {
            MagickImage img = image.Image;
            int cw = Math.Max(1, CellWidth), ch = Math.Max(1, CellHeight);
            bool wrap = (Flags & GlassEffectCommandFlags.WrapAtEdges) != 0;
            Remap(img, (x, y) => IndexOf(img, x + x % cw - cw / 2, y + y % ch - ch / 2, wrap), new RasterColor(0, 0, 0));
            if ((Flags & GlassEffectCommandFlags.AntiAliasing) != 0)
                img.Blur(1, 0.5);
        }
    }

    public class ImpressionistCommand : RasterCommand
    {
        public int HorizontalDimension { get; set; }
        public int VerticalDimension { get; set; }

        /// <summary>Brush strokes: each pixel takes a pixel up to the dimensions away at random.</summary>
        internal override void Apply(RasterImage image)
        {
            MagickImage img = image.Image;
            var random = new Random(0);
            int h = Math.Max(1, HorizontalDimension), v = Math.Max(1, VerticalDimension);
            Remap(img, (x, y) => IndexOf(img, x + random.Next(h) - h / 2, y + random.Next(v) - v / 2, false), new RasterColor(0, 0, 0));
        }
    }

    public enum LensFlareCommandType { Lens100Mm, LensZoom, Movie }

    public class LensFlareCommand : RasterCommand
    {
        public Point CenterPoint { get; set; }
        public int Brightness { get; set; }
        public RasterColor Color { get; set; }
        public LensFlareCommandType Type { get; set; }

        /// <summary>Adds a glow of Color around CenterPoint, Brightness percent strong: the 100 mm lens a
        /// small one, the zoom lens a larger one with a ring, the movie lens a horizontal streak.</summary>
        internal override void Apply(RasterImage image)
        {
            MagickImage img = image.Image;
            double radius = Math.Min(img.Width, img.Height) * (Type == LensFlareCommandType.Lens100Mm ? 0.1 : 0.2);
            double strength = Brightness / 100.0 * Color.A / 255;
            ForEachPixel(img, (data, i, x, y) =>
            {
                double dx = (x - CenterPoint.X) / radius, dy = (y - CenterPoint.Y) / radius, d = Math.Sqrt(dx * dx + dy * dy);
                double glow = Math.Exp(-d * d);
                if (Type == LensFlareCommandType.LensZoom)
                    glow += 0.4 * Math.Exp(-(d - 2) * (d - 2) * 20);
                else if (Type == LensFlareCommandType.Movie)
                    glow += Math.Exp(-dy * dy * 100 - Math.Abs(dx) / 4);
                glow *= strength;
                SetColor(data, i, data[i] + glow * Color.R, data[i + 1] + glow * Color.G, data[i + 2] + glow * Color.B, data[i + 3]);
            });
        }
    }

    [Flags]
    public enum PointillistCommandFlags { None = 0, AntiAliasing = 0x1, WrapAtEdges = 0x2 }

    public class PointillistCommand : RasterCommand
    {
        public int Size { get; set; }
        public RasterColor FillColor { get; set; }
        public PointillistCommandFlags Flags { get; set; }

        /// <summary>Dots of Size pixels, each of the colour at its centre, on FillColor.</summary>
        internal override void Apply(RasterImage image)
        {
            MagickImage img = image.Image;
            int size = Math.Max(2, Size);
            bool wrap = (Flags & PointillistCommandFlags.WrapAtEdges) != 0;
            Remap(img, (x, y) =>
            {
                int cx = x / size * size + size / 2, cy = y / size * size + size / 2;
                double dx = x - cx, dy = y - cy;
                return dx * dx + dy * dy <= size * size / 4.0 ? IndexOf(img, cx, cy, wrap) : -1;
            }, FillColor);
            if ((Flags & PointillistCommandFlags.AntiAliasing) != 0)
                img.Blur(1, 0.5);
        }
    }

    [Flags]
    public enum PuzzleEffectCommandFlags { None = 0, Border = 0x1, Rotate = 0x2 }

    public class PuzzleEffectCommand : RasterCommand
    {
        public int XBlock { get; set; }
        public int YBlock { get; set; }
        public int Randomize { get; set; }
        public PuzzleEffectCommandFlags Flags { get; set; }

        /// <summary>Cuts the picture into XBlock by YBlock pieces and shuffles them (Randomize seeds the order),
        /// turning every other piece half round (Rotate) and drawing their edges (Border).</summary>
        internal override void Apply(RasterImage image)
        {
            MagickImage img = image.Image;
            int bw = Math.Max(1, (int)img.Width / Math.Max(1, XBlock)), bh = Math.Max(1, (int)img.Height / Math.Max(1, YBlock));
            int columns = (int)img.Width / bw, rows = (int)img.Height / bh;
            var random = new Random(Randomize);
            var order = new int[columns * rows];
            for (int n = 0; n < order.Length; n++)
                order[n] = n;
            for (int n = order.Length - 1; n > 0; n--)
            {
                int k = random.Next(n + 1), t = order[n];
                order[n] = order[k];
                order[k] = t;
            }
            Remap(img, (x, y) =>
            {
                int column = x / bw, row = y / bh, ox = x % bw, oy = y % bh;
                if (column >= columns || row >= rows)
                    return IndexOf(img, x, y, false);
                if ((Flags & PuzzleEffectCommandFlags.Border) != 0 && (ox == 0 || oy == 0))
                    return -1;
                int piece = order[row * columns + column];
                if ((Flags & PuzzleEffectCommandFlags.Rotate) != 0 && piece % 2 == 1)
                {
                    ox = bw - 1 - ox;
                    oy = bh - 1 - oy;
                }
                return IndexOf(img, piece % columns * bw + ox, piece / columns * bh + oy, false);
            }, new RasterColor(0, 0, 0));
        }
    }

    [Flags]
    public enum VignnetCommandFlags { None = 0, Color = 0x1, Brightness = 0x2, Elliptic = 0x4, KeepPicture = 0x8 }

    public class VignnetCommand : RasterCommand
    {
        public Point Origin { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public int Fading { get; set; }
        public int FadingRate { get; set; }
        public RasterColor VignetteColor { get; set; }
        public VignnetCommandFlags Flags { get; set; }

        /// <summary>Outside the ellipse (Elliptic) or rectangle of half-sizes Width and Height around Origin the
        /// picture fades into VignetteColor over Fading percent of that size; inside it is kept.</summary>
        internal override void Apply(RasterImage image)
        {
            double fade = Math.Max(1, Fading) / 100.0;
            ForEachPixel(image.Image, (data, i, x, y) =>
            {
                double dx = Math.Abs(x - Origin.X) / (double)Math.Max(1, Width), dy = Math.Abs(y - Origin.Y) / (double)Math.Max(1, Height);
                double d = (Flags & VignnetCommandFlags.Elliptic) != 0 ? Math.Sqrt(dx * dx + dy * dy) : Math.Max(dx, dy);
                double t = Math.Max(0, Math.Min(1, (d - 1) / fade)) * VignetteColor.A / 255;
                SetColor(data, i, data[i] + t * (VignetteColor.R - data[i]), data[i + 1] + t * (VignetteColor.G - data[i + 1]),
                         data[i + 2] + t * (VignetteColor.B - data[i + 2]), data[i + 3]);
            });
        }
    }

    [Flags]
    public enum WaveCommandFlags { None = 0 }

    public class WaveCommand : RasterCommand
    {
        public int Amplitude { get; set; }
        public int WaveLength { get; set; }
        public int Angle { get; set; }
        public int HorizontalFactor { get; set; }
        public int VerticalFactor { get; set; }
        public RasterColor FillColor { get; set; }
        public WaveCommandFlags Flags { get; set; }

        /// <summary>Shifts the pixels by a sine of Amplitude pixels, HorizontalFactor percent of it sideways and
        /// VerticalFactor percent up and down, with waves of WaveLength pixels running along Angle (degrees,
        /// 0 down the picture); uncovered pixels take FillColor.</summary>
        internal override void Apply(RasterImage image)
        {
            MagickImage img = image.Image;
            double angle = Angle * Math.PI / 180, cos = Math.Cos(angle), sin = Math.Sin(angle);
            Remap(img, (x, y) =>
            {
                double shift = Amplitude * Math.Sin(2 * Math.PI * (y * cos + x * sin) / Math.Max(1, WaveLength));
                int sx = (int)Math.Round(x + shift * HorizontalFactor / 100), sy = (int)Math.Round(y + shift * VerticalFactor / 100);
                return sx < 0 || sy < 0 || sx >= img.Width || sy >= img.Height ? -1 : sy * (int)img.Width + sx;
            }, FillColor);
        }
    }

    public class WindCommand : RasterCommand
    {
        public int Dimension { get; set; }
        public int Angle { get; set; }
        public int Opacity { get; set; }

        /// <summary>Streaks blown along Angle (hundredths of a degree, counter-clockwise from the right, so
        /// 9000 blows upwards, in steps of 45 degrees): each pixel's colour trails off over about Dimension
        /// pixels; the picture stays under the streaks at Opacity percent.</summary>
        internal override void Apply(RasterImage image)
        {
            MagickImage img = image.Image;
            int width = (int)img.Width, height = (int)img.Height;
            double angle = Angle / 100.0 * Math.PI / 180, keep = 1 - 1.0 / Math.Max(1, Dimension), opacity = Opacity / 100.0;
            int sx = (int)Math.Round(Math.Cos(angle)), sy = -(int)Math.Round(Math.Sin(angle));
            byte[] data = GetPixels(img), streak = (byte[])data.Clone();
            // Visited so that the pixel the wind comes from is done first.
            for (int row = 0; row < height; row++)
                for (int column = 0; column < width; column++)
                {
                    int x = sx < 0 ? width - 1 - column : column, y = sy < 0 ? height - 1 - row : row, px = x - sx, py = y - sy;
                    if (px < 0 || py < 0 || px >= width || py >= height)
                        continue;
                    int i = (y * width + x) * 4, p = (py * width + px) * 4;
                    for (int c = 0; c < 3; c++)
                        streak[i + c] = (byte)Math.Max(streak[i + c], streak[p + c] * keep);
                }
            for (int i = 0; i < data.Length; i++)
                if (i % 4 != 3)
                    data[i] = Clamp(data[i] * opacity + streak[i] * (1 - opacity));
            SetPixels(img, data);
        }
    }
}
