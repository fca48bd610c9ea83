/*
 * Checks the ScaleRange depth scale by showing it at a fixed size, setting its range and mode,
 * then reading pixel colours and counting text lines in a captured picture. The constructor gives
 * short ticks red, long ticks yellow, numbers white and the background black, so the colour of a
 * pixel tells which mark lies under it. One fact builds a second control so that assigning the
 * palette is its first draw.
 */
using System.Drawing;
using System.Threading;
using Torrimex.Obdatra.Applications.Sounder;
using Xunit;

namespace Sounder.Tests
{
    public class ScaleRangeTests
    {
        /// <summary>
        /// xUnit builds a new test class instance for each fact, so each test starts with its own
        /// scale and palette.
        /// </summary>
        private readonly ScaleRange scale = new ScaleRange();

        public ScaleRangeTests()
        {
            SounderPalette palette = new SounderPalette();
            palette.RangeLineShort = Color.Red;
            palette.RangeLineLong = Color.Yellow;
            palette.RangeForeground = Color.White;
            scale.BackColor = Color.Black;
            scale.SounderPalette = palette;
        }

        [Fact]
        public void DrawsTicksAndDepthNumbersForTheRangeAndItsShift()
        {
            using (Host.Show(scale, 80, 500))
            {
                // 10 units: a long tick every unit (50 px) and 100 short ticks (5 px)
                scale.RangeCurrentUnits = 10;
                Bitmap picture = Host.Picture(scale);
                // y = 100 is 2 units down and falls on a long tick, y = 105 is the next 5 px short
                // tick, and y = 103 lies between them, so it keeps the back colour.
                Host.SameColor(Color.Yellow, picture.GetPixel(2, 100));
                Host.SameColor(Color.Red, picture.GetPixel(2, 105));
                Host.SameColor(Color.Black, picture.GetPixel(2, 103));
                // 0 at the top, 1 to 9 on the ticks and 10 at the bottom
                Assert.Equal(11, Host.TextLines(picture, 40, Color.White));

                // The shift relabels the scale, so the pixel at (75, 250) must change, while
                // eleven numbers are still drawn.
                scale.RangeShiftCurrentUnits = 5;
                Bitmap shifted = Host.Picture(scale);
                Assert.NotEqual(picture.GetPixel(75, 250), shifted.GetPixel(75, 250));
                Assert.Equal(11, Host.TextLines(shifted, 40, Color.White));
            }
        }

        [Fact]
        public void ExplicitAndAutomaticModesPickTheirSteps()
        {
            using (Host.Show(scale, 80, 500))
            {
                // explicit, 50 units: 25 short ticks, a long one every 4 units
                scale.IsModeExplicit = true;
                scale.RangeCurrentUnits = 50;
                // 500 px over 50 units is 10 px per unit, so one short tick every 2 units is 20 px
                // and a long tick every 4 units is 40 px. That puts a long tick at y = 40 and a
                // short one at y = 20.
                Assert.Equal(25, scale.NumberOfLines);
                Assert.Equal(4, scale.RangeDivisor);
                Bitmap picture = Host.Picture(scale);
                Host.SameColor(Color.Yellow, picture.GetPixel(2, 40));
                Host.SameColor(Color.Red, picture.GetPixel(2, 20));

                // automatic, 37 units: down to 30, a long tick every 3 units, 50 short ticks
                scale.IsModeExplicit = false;
                scale.RangeCurrentUnits = 37;
                // 30 units over 500 px is about 16.7 px per unit, so a long tick every 3 units
                // falls every 50 px and 50 short ticks fall every 10 px. Range reads back the
                // rounded span.
                Assert.Equal(3, scale.RangeDivisor);
                Assert.Equal(50, scale.NumberOfLines);
                Assert.Equal(3000, scale.Range);
                picture = Host.Picture(scale);
                Host.SameColor(Color.Yellow, picture.GetPixel(2, 50));
                Host.SameColor(Color.Red, picture.GetPixel(2, 60));
            }

            // explicit, 5000 units in the first draw: a long tick every 200 units (20 px)
            SounderPalette palette = new SounderPalette();
            ScaleRange large = new ScaleRange();
            large.IsModeExplicit = true;
            large.RangeCurrentUnits = 5000;
            using (Host.Show(large, 80, 500))
            {
                // The palette is set on another thread so that a draw that never ends fails the
                // test after 10 s instead of hanging the run.
                Thread draw = new Thread(() => large.SounderPalette = palette);
                draw.Start();
                bool drawn = draw.Join(10000);
                if (!drawn)
                    draw.Abort();
                Assert.True(drawn, "the scale never finished drawing");
                Assert.Equal(200, large.RangeDivisor);
                // 5000 units over 500 px is 0.1 px per unit, so the first long tick after the top
                // lands at y = 20.
                Host.SameColor(palette.RangeLineLong, Host.Picture(large).GetPixel(2, 20));
            }
        }

        [Fact]
        public void ASmallControlShowsEverySecondNumber()
        {
            using (Host.Show(scale, 80, 300))
            {
                // At 300 px high and 10 units, automatic mode labels only every second unit.
                scale.RangeCurrentUnits = 10;
                // 0, 2, 4, 6, 8 and 10
                Assert.Equal(6, Host.TextLines(Host.Picture(scale), 40, Color.White));

                // at 5 units or less, explicit mode shows them all
                scale.IsModeExplicit = true;
                scale.RangeCurrentUnits = 5;
                Assert.Equal(6, Host.TextLines(Host.Picture(scale), 40, Color.White));
                // 4 units give the labels 0 to 4, which is five numbers, so explicit mode labels
                // each unit here.
                scale.RangeCurrentUnits = 4;
                Assert.Equal(5, Host.TextLines(Host.Picture(scale), 40, Color.White));
            }
        }

        [Fact]
        public void ANonPositiveRangeIsIgnored()
        {
            using (Host.Show(scale, 80, 500))
            {
                scale.RangeCurrentUnits = 10;
                scale.Range = 2000;
                Bitmap before = Host.Picture(scale);

                // A zero or negative unit count and a zero Range are each rejected, keeping the
                // earlier 10 units and 2000. The tick column sampled every 5 px must then match
                // the earlier picture.
                scale.RangeCurrentUnits = 0;
                scale.RangeCurrentUnits = -4;
                scale.Range = 0;
                Assert.Equal(10, scale.RangeCurrentUnits);
                Assert.Equal(2000, scale.Range);
                Bitmap after = Host.Picture(scale);
                for (int y = 0; y < 500; y += 5)
                    Assert.Equal(before.GetPixel(2, y), after.GetPixel(2, y));
            }
        }
    }
}
