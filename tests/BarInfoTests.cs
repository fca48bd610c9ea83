/*
 * The tests show the info bar in a 600 by 24 form and read its picture back. A separator is a
 * column that is in the fore colour from top to bottom, and a section has text when any pixel
 * differs from the back colour. One test counts the sections and checks their place, and the other
 * tests when the fish alarm clears.
 */
using System.Collections.Generic;
using System.Drawing;
using Torrimex.Obdatra.Applications.Sounder;
using Xunit;

namespace Sounder.Tests
{
    public class BarInfoTests
    {
        private readonly usrBarInfo bar = new usrBarInfo();

        /// <summary>The left columns of the separators: columns in the fore colour from top to bottom.</summary>
        private List<int> Separators()
        {
            Bitmap picture = Host.Picture(bar);
            List<int> separators = new List<int>();
            for (int x = 0; x < picture.Width; x++)
            {
                bool line = true;
                for (int y = 0; y < picture.Height && line; y++)
                    line = picture.GetPixel(x, y).ToArgb() == bar.ForeColor.ToArgb();
                // A run of adjacent full-height columns counts once, at its left column, so a
                // 2-pixel-wide separator is one entry; callers skip it with + 2.
                if (line && !separators.Contains(x - 1))
                    separators.Add(x);
            }
            return separators;
        }

        private bool HasText(int left, int right)
        {
            Bitmap picture = Host.Picture(bar);
            // Counts non-background pixels in columns from left up to but not including right.
            return Host.CountPixels(picture, new Rectangle(left, 0, right - left, picture.Height),
                c => c.ToArgb() != bar.BackColor.ToArgb()) > 0;
        }

        [Fact]
        public void ShowsItsSectionsBetweenSeparatorsAndTheUnitsAtUnitsX()
        {
            using (Host.Show(bar, 600, 24))
            {
                bar.Frequency = "50 kHz";
                bar.DisplayMode = "Sonar";
                bar.CursorDepth = "12.0 m";
                bar.Units = "Meters";
                bar.UnitsX = 450;

                List<int> separators = Separators();
                // The separators come after the frequency, after the display mode, after the
                // cursor depth, and at UnitsX.
                Assert.Equal(4, separators.Count);
                Assert.InRange(separators[3], 449, 450);
                Assert.True(HasText(0, separators[0]));
                Assert.True(HasText(separators[0] + 2, separators[1]));
                Assert.True(HasText(separators[1] + 2, separators[2]));
                // The space between the cursor depth and UnitsX holds no text, and the units sit
                // right of UnitsX.
                Assert.False(HasText(separators[2] + 2, separators[3]));
                Assert.True(HasText(separators[3] + 2, 600));

                // a longer frequency moves the next sections right
                bar.Frequency = "200 kHz";
                Assert.True(Separators()[0] > separators[0]);

                bar.FishAlarm = "FISH";
                // The fish alarm and then the test string each add one more separated section.
                Assert.Equal(5, Separators().Count);
                bar.TestString = "Test";
                Assert.Equal(6, Separators().Count);
            }
        }

        [Fact]
        public void TheFishAlarmClearsThreeSecondsAfterItWasLastSet()
        {
            using (Host.Show(bar, 600, 24))
            {
                // The alarm is set at 0 ms and set again at 2000 ms. It is still shown at 4000 ms
                // and gone by 5500 ms, so the three seconds count from the last time it was set.
                bar.FishAlarm = "FISH";
                // Host.Pump keeps handling window messages for the whole wait, so the clearing can
                // happen while the test waits.
                Host.Pump(2000);
                bar.FishAlarm = "FISH";
                Host.Pump(2000);
                Assert.Equal("FISH", bar.FishAlarm);
                Host.Pump(1500);
                Assert.Equal("", bar.FishAlarm);
                // With the alarm cleared, its section and separator go too, leaving four
                // separators.
                Assert.Equal(4, Separators().Count);
            }
        }
    }
}
