// Stand-in for the LEADTOOLS image-processing commands (namespaces Leadtools.ImageProcessing,
// .Color, .Effects, .SpecialEffects). Only the commands and members that part 006 calls. A command
// holds its settings and, when run, reports progress and leaves the image unchanged: the SDK's
// image processing is not rebuilt here.
using System;
using System.Drawing;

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
            var handler = Progress;
            if (handler != null)
                handler(this, new RasterCommandProgressEventArgs(100));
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
    }
}

namespace Leadtools.ImageProcessing.Color
{
    public class AdjustTintCommand : RasterCommand
    {
        public int AngleA { get; set; }
        public int AngleB { get; set; }
    }

    public class AutoColorLevelCommand : RasterCommand { }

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
    }

    public class ChangeHueCommand : RasterCommand
    {
        public ChangeHueCommand(int angle) { Angle = angle; }
        public int Angle { get; set; }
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
    }

    public class SolarizeCommand : RasterCommand
    {
        public int Threshold { get; set; }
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
    }

    public enum AntiAliasingCommandType { Type1 }

    public class AntiAliasingCommand : RasterCommand
    {
        public int Dimension { get; set; }
        public AntiAliasingCommandType Filter { get; set; }
        public int Threshold { get; set; }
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
    }

    public enum EdgeDetectEffectCommandType { Solid, Convolution }

    public class EdgeDetectEffectCommand : RasterCommand
    {
        public int Level { get; set; }
        public int Threshold { get; set; }
        public EdgeDetectEffectCommandType Type { get; set; }
    }

    public class GaussianCommand : RasterCommand
    {
        public GaussianCommand() { }
        public GaussianCommand(int radius) { Radius = radius; }
        public int Radius { get; set; }
    }

    public class OilifyCommand : RasterCommand
    {
        public int Dimension { get; set; }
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
    }
}

namespace Leadtools.ImageProcessing.SpecialEffects
{
    [Flags]
    public enum AgingCommandFlags { None = 0, AddPits = 0x10, SelectAddedPits = 0x40 }

    public class AgingCommand : RasterCommand
    {
        public int DustDensity { get; set; }
        public int PitsDensity { get; set; }
        public int MaximumPitSize { get; set; }
        public AgingCommandFlags Flags { get; set; }
    }

    public class DryCommand : RasterCommand
    {
        public int Dimension { get; set; }
    }

    [Flags]
    public enum GlassEffectCommandFlags { None = 0, AntiAliasing = 0x1, WrapAtEdges = 0x2 }

    public class GlassEffectCommand : RasterCommand
    {
        public int CellWidth { get; set; }
        public int CellHeight { get; set; }
        public GlassEffectCommandFlags Flags { get; set; }
    }

    public class ImpressionistCommand : RasterCommand
    {
        public int HorizontalDimension { get; set; }
        public int VerticalDimension { get; set; }
    }

    public enum LensFlareCommandType { Lens100Mm, LensZoom, Movie }

    public class LensFlareCommand : RasterCommand
    {
        public Point CenterPoint { get; set; }
        public int Brightness { get; set; }
        public RasterColor Color { get; set; }
        public LensFlareCommandType Type { get; set; }
    }

    [Flags]
    public enum PointillistCommandFlags { None = 0, AntiAliasing = 0x1, WrapAtEdges = 0x2 }

    public class PointillistCommand : RasterCommand
    {
        public int Size { get; set; }
        public RasterColor FillColor { get; set; }
        public PointillistCommandFlags Flags { get; set; }
    }

    [Flags]
    public enum PuzzleEffectCommandFlags { None = 0, Border = 0x1, Rotate = 0x2 }

    public class PuzzleEffectCommand : RasterCommand
    {
        public int XBlock { get; set; }
        public int YBlock { get; set; }
        public int Randomize { get; set; }
        public PuzzleEffectCommandFlags Flags { get; set; }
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
    }

    public class WindCommand : RasterCommand
    {
        public int Dimension { get; set; }
        public int Angle { get; set; }
        public int Opacity { get; set; }
    }
}
