/*
 * Each test draws an A-scope docked over a borderless 200 by 100 form, then reads pixels back with
 * Host.Picture to check bar lengths, the advanced-display gain cells and lines, and the 16- and
 * 8-colour maps. xUnit makes a new class instance for each test, so every test starts from the
 * constructor's settings.
 */
using System.Drawing;
using System.Windows.Forms;
using Torrimex.Obdatra.Applications.Sounder;
using Xunit;

namespace Sounder.Tests
{
    public class AScopeTests
    {
        private readonly SounderPalette palette = new SounderPalette();
        /// <summary>
        /// The constructor's settings apply to this scope; the last test makes a second scope of
        /// its own.
        /// </summary>
        private readonly BottomScopeA scope = new BottomScopeA();

        public AScopeTests()
        {
            scope.SounderPalette = palette;
            // gain 10 stays: the gain maximum is 151.5 at pixel (int)(200 * 0.8) = 160
            scope.IsAutoFishing = false;
        }

        [Fact]
        public void EachRowIsABarAsLongAsItsAmplitudeAgainstTheGainMaximum()
        {
            // The scope fills the form, so picture coordinates are the scope's own.
            using (Host.Show(scope, 200, 100))
            {
                // 50 is under the threshold: drawn in colour 1, (int)(50 / 151.5 * 160) = 52 long;
                // 120 is colour 6, 126 long
                scope.UpdateScope(Host.Ping(100, y => y < 50 ? 50 : 120), 120, 20, 50, false);

                Bitmap picture = Host.Picture(scope);
                // Row 25 holds 50, whose bar is 52 pixels long: column 50 is inside it and column
                // 54 is past its end.
                Host.SameColor(palette.TraceColor1, picture.GetPixel(50, 25));
                Host.SameColor(palette.GetBackgroundColor(), picture.GetPixel(54, 25));
                // Row 75 holds 120, whose bar is 126 pixels long: column 124 is inside it and
                // column 128 is past it.
                Host.SameColor(palette.TraceColor6, picture.GetPixel(124, 75));
                Host.SameColor(palette.GetBackgroundColor(), picture.GetPixel(128, 75));
                // Column 158 of row 5 is background here, while the advanced display draws a gain
                // cell at that point.
                Host.SameColor(palette.GetBackgroundColor(), picture.GetPixel(158, 5));
            }
        }

        [Fact]
        public void AdvancedDisplayAddsTheGainCellsTheThresholdAndTheTopOfGainLines()
        {
            // Set before the scope is shown, so the first drawing is already in advanced mode.
            scope.IsAdvancedDisplay = true;
            using (Host.Show(scope, 200, 100))
            {
                scope.UpdateScope(Host.Ping(100, y => 50), 50, 20, 50, false);

                // the gain area is 160 - 103.5 * 160 / 151.5 = 50.7 pixels left of pixel 160
                Bitmap picture = Host.Picture(scope);
                // Sampled at row 5: a cell right of pixel 160, one just left of it, and one near
                // the left edge of the gain area at about 109.3.
                Host.SameColor(palette.TraceColor17, picture.GetPixel(180, 5));
                Host.SameColor(palette.TraceColor16, picture.GetPixel(158, 5));
                Host.SameColor(palette.TraceColor1, picture.GetPixel(112, 5));
                // At row 50 the right-hand cell area is background, so the cells sit in a band
                // near the top.
                Host.SameColor(palette.GetBackgroundColor(), picture.GetPixel(180, 50));
                // The threshold line falls at column 109, which is 160 - 50.7 rounded down; the
                // top-of-gain line is at column 160.
                Host.SameColor(palette.LineThreshold, picture.GetPixel(109, 50));
                Host.SameColor(palette.LineMaxGain, picture.GetPixel(160, 50));
            }
        }

        [Fact]
        public void TheColourMapCoversEveryByteIn16Or8ColoursAboveTheThreshold()
        {
            using (Host.Show(scope, 200, 100))
            {
                // threshold 50 puts the threshold at (int)(103.5 + 24) = 127
                scope.Threshold = 50;
                // Four 25-row bands (120, 130, 150 and 255), sampled at column 60 in the middle
                // rows 12, 37, 62 and 87.
                byte[] ping = Host.Ping(100, y => y < 25 ? 120 : y < 50 ? 130 : y < 75 ? 150 : 255);

                scope.UpdateScope(ping, 255, 20, 50, false);
                Bitmap picture = Host.Picture(scope);
                Host.SameColor(palette.TraceColor1, picture.GetPixel(60, 12));
                Host.SameColor(palette.TraceColor10, picture.GetPixel(60, 37));
                Host.SameColor(palette.TraceColor16, picture.GetPixel(60, 62));
                Host.SameColor(palette.TraceColor17, picture.GetPixel(60, 87));

                // 8 colours of 6 units each over the same 48 units, in the odd palette
                // entries: 130 is the 5th (colour 9), 150 the 8th (colour 15)
                scope.Is8Color = true;
                scope.UpdateScope(ping, 255, 20, 50, false);
                picture = Host.Picture(scope);
                Host.SameColor(palette.TraceColor1, picture.GetPixel(60, 12));
                Host.SameColor(palette.TraceColor9, picture.GetPixel(60, 37));
                Host.SameColor(palette.TraceColor15, picture.GetPixel(60, 62));
                Host.SameColor(palette.TraceColor17, picture.GetPixel(60, 87));

                // at gain 2 the 8 colours still fit the map: the 8th covers 228-233
                scope.GainNoChangeEvent = 2;
                scope.UpdateScope(Host.Ping(100, y => 230), 255, 20, 50, false);
                Host.SameColor(palette.TraceColor15, Host.Picture(scope).GetPixel(60, 50));
            }

            // a palette given in 8-colour mode has a pen for the colour above the scale too
            BottomScopeA eight = new BottomScopeA();
            // Is8Color is set before the palette is given, so the palette arrives in 8-colour
            // mode.
            eight.Is8Color = true;
            eight.SounderPalette = palette;
            eight.IsAutoFishing = false;
            using (Host.Show(eight, 200, 100))
            {
                // Every row is 255, above the scale, so the sample must be colour 17.
                eight.UpdateScope(Host.Ping(100, y => 255), 255, 20, 50, false);
                Host.SameColor(palette.TraceColor17, Host.Picture(eight).GetPixel(60, 50));
            }
        }
    }
}
