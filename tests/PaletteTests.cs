/*
 * Checks that GetColor maps numbers 1 to 17 to the trace colours and that it reflects values set
 * through the properties. Numbers out of range give colour 1, and GetBackgroundColor gives
 * TraceBackground.
 */
using System.Collections.Generic;
using System.Drawing;
using Torrimex.Obdatra.Applications.Sounder;
using Xunit;

namespace Sounder.Tests
{
    public class PaletteTests
    {
        [Fact]
        public void GetColorGivesTheTraceColoursByNumberAndColour1ForAnUnknownNumber()
        {
            SounderPalette palette = new SounderPalette();
            palette.TraceColor9 = Color.Teal;
            palette.TraceBackground = Color.Navy;

            HashSet<int> colours = new HashSet<int>();
            for (int n = 1; n <= 17; n++)
                colours.Add(palette.GetColor(n).ToArgb());
            // With TraceColor9 changed to Teal, all 17 numbers still give distinct colours.
            Assert.Equal(17, colours.Count);
            Assert.Equal(Color.Teal, palette.GetColor(9));
            Assert.Equal(palette.TraceColor17, palette.GetColor(17));
            // Both 0 and 18 fall outside 1 to 17 and give TraceColor1.
            Assert.Equal(palette.TraceColor1, palette.GetColor(0));
            Assert.Equal(palette.TraceColor1, palette.GetColor(18));
            Assert.Equal(Color.Navy, palette.GetBackgroundColor());
        }
    }
}
