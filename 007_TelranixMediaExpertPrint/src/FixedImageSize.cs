/*
 * Keeps two preset tables of print sizes, one in centimetres and one in inches, and returns a
 * width or height from them by unit and index. The static constructor fills both tables once,
 * before first use. Each table has seven entries at indexes 0 to 6. The first and last entries are
 * -1 by -1, and the real sizes sit at indexes 1 to 5.
 */
using System.Collections.ObjectModel;

namespace Telranix.MediaExpert.Print
{
    public class FixedImageSize
    {
        /// <summary>
        /// Width and Height are in the unit of whichever table holds the entry.
        /// </summary>
        public double Width;
        public double Height;

        /// <summary>
        /// Real sizes grow with the index; for example, index 3 is 10 wide by 15 high.
        /// </summary>
        private static readonly Collection<FixedImageSize> CmFixedSizes
        = new Collection<FixedImageSize>();

        /// <summary>
        /// Uses the same seven-slot layout as the centimetre table; for example, index 3 is 4 wide
        /// by 6 high.
        /// </summary>
        private static readonly Collection<FixedImageSize> InchFixedSizes
                = new Collection<FixedImageSize>();

        static FixedImageSize()
        {
            {
                // One local is reused, but each Add stores a newly built object, so no two entries
                // share an instance.
                FixedImageSize fixedImageSize
            = new FixedImageSize() { Height = -1, Width = -1 };

                CmFixedSizes.Add(fixedImageSize);

                fixedImageSize
            = new FixedImageSize() { Height = 8, Width = 5 };

                CmFixedSizes.Add(fixedImageSize);

                fixedImageSize
            = new FixedImageSize() { Height = 13, Width = 9 };

                CmFixedSizes.Add(fixedImageSize);

                fixedImageSize
            = new FixedImageSize() { Height = 15, Width = 10 };

                CmFixedSizes.Add(fixedImageSize);

                fixedImageSize
            = new FixedImageSize() { Height = 18, Width = 13 };

                CmFixedSizes.Add(fixedImageSize);

                fixedImageSize
            = new FixedImageSize() { Height = 25, Width = 20 };

                CmFixedSizes.Add(fixedImageSize);

                fixedImageSize
            = new FixedImageSize() { Height = -1, Width = -1 };

                CmFixedSizes.Add(fixedImageSize);
            }

            {
                FixedImageSize fixedImageSize
            = new FixedImageSize() { Height = -1, Width = -1 };

                InchFixedSizes.Add(fixedImageSize);

                fixedImageSize
            = new FixedImageSize() { Height = 2.8, Width = 2.1 };

                InchFixedSizes.Add(fixedImageSize);

                fixedImageSize
            = new FixedImageSize() { Height = 5, Width = 3.5 };

                InchFixedSizes.Add(fixedImageSize);

                fixedImageSize
            = new FixedImageSize() { Height = 6, Width = 4 };

                InchFixedSizes.Add(fixedImageSize);

                fixedImageSize
            = new FixedImageSize() { Height = 7, Width = 5 };

                InchFixedSizes.Add(fixedImageSize);

                fixedImageSize
            = new FixedImageSize() { Height = 10, Width = 8 };

                InchFixedSizes.Add(fixedImageSize);

                fixedImageSize
            = new FixedImageSize() { Height = -1, Width = -1 };

                InchFixedSizes.Add(fixedImageSize);
            }
        }

        /// <summary>
        /// Only UnitMode.Cm reads the centimetre table, and any other unit reads the inch table, so
        /// mode 3 gives 10 or 4. A mode outside 0 to 6 throws ArgumentOutOfRangeException from the
        /// Collection indexer.
        /// </summary>
        public static double GetWidth(UnitMode unit, int mode)
        {
            if (unit == UnitMode.Cm)
                return CmFixedSizes[mode].Width;

            return InchFixedSizes[mode].Width;
        }

        /// <summary>
        /// Uses the same lookup as GetWidth, so mode 3 gives 15 in Cm or 6 otherwise.
        /// </summary>
        public static double GetHeight(UnitMode unit, int mode)
        {
            if (unit == UnitMode.Cm)
                return CmFixedSizes[mode].Height;

            return InchFixedSizes[mode].Height;
        }
    }
}
