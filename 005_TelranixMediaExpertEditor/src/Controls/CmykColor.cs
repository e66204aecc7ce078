/*
 * Holds a colour as cyan, magenta, yellow and black plus alpha, and converts to and from
 * ScRgbColor. Every property setter clamps its input to 0..1 through Coerce, so a value stored
 * through a setter stays in that range. The constructor computes the ink components itself and
 * copies alpha as given, without clamping it.
 */
using System;
namespace Telranix.MediaExpert.Editor.Controls
{
    public struct CmykColor : IEquatable<CmykColor>
    {
        #region Fields
        /// <summary>
        /// Opaque pure black: Cyan, Magenta and Yellow keep their default 0, so ToScRgbColor yields
        /// 0 for R, G and B.
        /// </summary>
        public static readonly CmykColor BlackColor = new CmykColor {Alpha = 1, Black = 1};
        private float _alpha;
        private float _black;
        private float _cyan;
        private float _magenta;
        private float _yellow;
        #endregion Fields
        #region Constructors
        /// <summary>
        /// Inverts each clamped channel, takes the smallest ink as black, then rescales the other
        /// inks against what black leaves. Example: R 0.5, G 0.25, B 0 gives inks 0.5, 0.75 and 1,
        /// so K is 0.5, and C, M and Y become 0, 0.5 and 1.
        /// </summary>
        public CmykColor(ScRgbColor color)
        {
            _alpha = color.A;
            _cyan = 1f - Coerce(color.R);
            _magenta = 1f - Coerce(color.G);
            _yellow = 1f - Coerce(color.B);
            _black = Math.Min(_cyan, Math.Min(_magenta, _yellow));
            // For pure black, 1 - K would be zero in the divisions below, so the other inks are
            // set to zero instead.
            if (_black == 1.0f)
            {
                _cyan = _magenta = _yellow = 0f;
            }
            else
            {
                _cyan = Coerce((_cyan - _black) / (1f - _black));
                _magenta = Coerce((_magenta - _black) / (1f - _black));
                _yellow = Coerce((_yellow - _black) / (1f - _black));
            }
            _black = Coerce(_black);
        }
        #endregion Constructors
        #region Methods
        private static float Coerce(float value)
        {
            if (value < 0)
            {
                return 0;
            }
            if (value > 1)
            {
                return 1;
            }
            return value;
        }
        /// <summary>
        /// Compares all five components with exact float equality, so values that differ only by
        /// rounding are unequal.
        /// </summary>
        public bool Equals(CmykColor other)
        {
            return other.Alpha == Alpha && other.Black == Black && other.Cyan == Cyan && other.Magenta == Magenta && other.Yellow == Yellow;
        }
        /// <summary>
        /// Inverse of the constructor: each channel is (1 - ink)(1 - K), written out in expanded
        /// form. The example above gives back R 0.5, G 0.25 and B 0.
        /// </summary>
        public ScRgbColor ToScRgbColor()
        {
            return new ScRgbColor
            {
                A = _alpha,
                B = Coerce(1.0f - Yellow * (1.0f - Black) - Black),
                G = Coerce(1.0f - Magenta * (1.0f - Black) - Black),
                R = Coerce(1.0f - Cyan * (1.0f - Black) - Black)
            };
        }
        #endregion Methods
        #region Properties
        public float Alpha
        {
            get { return _alpha; }
            set { _alpha = Coerce(value); }
        }
        public float Cyan
        {
            get { return _cyan; }
            set { _cyan = Coerce(value); }
        }
        public float Black
        {
            get { return _black; }
            set { _black = Coerce(value); }
        }
        public float Magenta
        {
            get { return _magenta; }
            set { _magenta = Coerce(value); }
        }
        public float Yellow
        {
            get { return _yellow; }
            set { _yellow = Coerce(value); }
        }
        #endregion Properties
        #region Object Overrides
        public override string ToString()
        {
            return string.Format("C={0}, M={1}, Y={2}, B={3}", Cyan, Magenta, Yellow, Black);
        }
        #endregion Object Overrides
    }
}
