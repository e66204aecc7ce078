/*
 * Converts colors between WPF Color, the byte-based RgbColor and the float-based ScRgbColor. Each
 * struct can be built from a WPF Color or from the other struct, and ToColor converts it back.
 * Moving between the two structs divides or multiplies each channel by 255. When a Color's string
 * form starts with "#sc", its float channels are read; otherwise its byte channels are read.
 */
using System;
using System.Windows.Media;

namespace Telranix.MediaExpert.Editor.Controls
{
    /// <summary>
    /// Struct represent a non scRgb color. 
    /// </summary>
    public struct RgbColor : IEquatable<RgbColor>
    {
        #region Fields

        /// <summary>
        /// R, G and B keep their default of zero, so only alpha has to be set to make opaque black.
        /// </summary>
        public static readonly RgbColor Black = new RgbColor {A = 255};

        #endregion

        #region Constructors/Destructors

        public RgbColor(Color color)
            : this()
        {
            A = color.A;
            // The prefix test picks which channel set to read, and ConvertToByte clamps the float
            // channels before they become bytes.
            if (color.ToString().StartsWith("#sc"))
            {
                B = ConvertToByte(color.ScB);
                G = ConvertToByte(color.ScG);
                R = ConvertToByte(color.ScR);
            }
            else
            {
                B = color.B;
                G = color.G;
                R = color.R;
            }
        }

        public RgbColor(ScRgbColor color)
            : this()
        {
            // No clamp is needed here because the ScRgbColor.A setter already keeps alpha in 0..1;
            // the cast truncates, so 0.5 becomes 127.
            A = (byte) (color.A*255);
            B = ConvertToByte(color.B);
            G = ConvertToByte(color.G);
            R = ConvertToByte(color.R);
        }

        #endregion

        #region Properties

        public byte A { get; set; }

        public byte B { get; set; }

        public byte G { get; set; }

        public byte R { get; set; }

        #endregion

        #region Methods

        public static byte ConvertToByte(float v)
        {
            // Out-of-range input is clamped and in-range input is truncated rather than rounded:
            // 1.2 gives 255, -0.1 gives 0, and 0.5 gives 127 (from 127.5).
            return v > 1 ? (byte) 255 : v < 0 ? (byte) 0 : (byte) (v*255);
        }

        #region IEquatable<RgbColor> Members

        public bool Equals(RgbColor other)
        {
            return other.A == A && other.B == B && other.G == G && other.R == R;
        }

        #endregion

        public Color ToColor()
        {
            return Color.FromArgb(A, R, G, B);
        }

        public ScRgbColor ToScRgbColor()
        {
            return new ScRgbColor(this);
        }

        public override string ToString()
        {
            // For "#FF102030", Remove(0, 1) gives "FF102030", while Remove(0, 3) also drops the
            // alpha digits and gives "102030".
            return EditorSettings.Current.IsColorSpacesVisible ? ToColor().ToString().Remove(0, 1) : ToColor().ToString().Remove(0, 3);
        }

        #endregion
    }

    /// <summary>
    /// Struct represent an scRgb color. 
    /// </summary>
    public struct ScRgbColor : IEquatable<ScRgbColor>
    {
        #region Fields

        #region Properties

        private float _a;
                      
        public float A
        {
            get
            {
                return _a;
            }

            set
            {
                // Only alpha is clamped to 0..1; R, G and B accept any float.
                _a = value < 0 ? 0 : value > 1 ? 1 : value;
            }
        }

        public float B { get; set; }

        public float G { get; set; }

        public float R { get; set; }

        #endregion

        public static readonly ScRgbColor Black = new ScRgbColor {A = 1};

        #endregion

        #region Constructors/Destructors

        public ScRgbColor(Color color)
            : this()
        {
            if (color.ToString().StartsWith("#sc"))
            {
                B = color.ScB;
                G = color.ScG;
                R = color.ScR;
            }
            else
            {
                B = color.B/(float) 255;
                G = color.G/(float) 255;
                R = color.R/(float) 255;
            }
            // Alpha comes from ScA in both branches and passes through the clamping setter.
            A = color.ScA;
        }

        public ScRgbColor(RgbColor color) : this()
        {
            // Each byte maps exactly onto 0..1, for example 255 gives 1.0 and 128 gives about
            // 0.502.
            A = color.A/(float) 255;
            B = color.B/(float) 255;
            G = color.G/(float) 255;
            R = color.R/(float) 255;
        }

        #endregion

        #region IEquatable<ScRgbColor> Members

        /// <summary>
        /// Checks if this object equals other object.
        /// </summary>
        /// <param name="other">ScRgb color to compare with</param>
        /// <returns>true if object equals other</returns>
        public bool Equals(ScRgbColor other)
        {
            // Floats are compared exactly, so a round trip through RgbColor can yield a value that
            // is not equal, because bytes truncate.
            return
                other.A == A &&
                other.B == B &&
                other.G == G &&
                other.R == R;
        }

        #endregion

        public Color ToColor()
        {
            return Color.FromScRgb(A, R, G, B);
        }

        public RgbColor ToRgbColor()
        {
            return new RgbColor(this);
        }

        public override string ToString()
        {
            // Unlike RgbColor.ToString, the WPF string is returned untrimmed.
            return ToColor().ToString();
        }
    }
}
