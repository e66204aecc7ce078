using System;
using Telranix.MediaExpert.Print;
using Xunit;

namespace BRAVATRO.Tests
{
    public class Part007PrintLayoutTests
    {
        [Fact]
        public void FixedLayoutsGiveThePresetPhotoSizeInTheChosenUnit()
        {
            // Layout 3 is the 10 x 15 cm / 4 x 6 in photo; height is the longer side.
            Assert.Equal(10, FixedImageSize.GetWidth(UnitMode.Cm, 3));
            Assert.Equal(15, FixedImageSize.GetHeight(UnitMode.Cm, 3));
            Assert.Equal(4, FixedImageSize.GetWidth(UnitMode.Inch, 3));
            Assert.Equal(6, FixedImageSize.GetHeight(UnitMode.Inch, 3));
        }

        [Fact]
        public void FullPageAndCustomLayoutsHaveNoFixedSizeAndOthersAreOutOfRange()
        {
            // 0 (full page) and 6 (custom) mark "no preset" with -1.
            Assert.Equal(-1, FixedImageSize.GetWidth(UnitMode.Cm, 0));
            Assert.Equal(-1, FixedImageSize.GetHeight(UnitMode.Inch, 6));
            Assert.Throws<ArgumentOutOfRangeException>(() => FixedImageSize.GetWidth(UnitMode.Cm, 7));
        }
    }
}
