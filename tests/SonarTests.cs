/*
 * Tests BottomScopeSonar, a scrolling sounder picture, and BottomScopeA by feeding them synthetic
 * pings through UpdateScope and then checking pixels, text and raised events. The constructor sets
 * up the shared sonar with one palette, auto-fishing off and an exception handler that collects
 * messages into a list, so many tests end by asserting that the list is empty. Feed pushes
 * constant-amplitude pings as tall as the control with fixed numeric arguments. Each ping moves
 * earlier columns one pixel left and draws the newest ping at the right edge. Fish icons are
 * recognised by the ICON colour.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using Torrimex.Obdatra.Applications.Sounder;
using Torrimex.Obdatra.Common;
using Xunit;

namespace Sounder.Tests
{
    public class SonarTests
    {
        /// <summary>
        /// IsIcon compares this colour through ToArgb, because Color equality also compares whether
        /// a colour is named.
        /// </summary>
        private static readonly Color ICON = Color.FromArgb(248, 0, 248);

        private readonly SounderPalette palette = new SounderPalette();
        private readonly BottomScopeSonar sonar = new BottomScopeSonar();
        private readonly List<string> exceptions = new List<string>();

        public SonarTests()
        {
            sonar.SounderPalette = palette;
            // gain 10 stays: amplitudes below 103 are under the threshold, 118-120 are colour 6
            // and 151 and above colour 17
            sonar.IsAutoFishing = false;
            // The collected messages let a test assert that no drawing error was reported.
            sonar.OnExceptionMessageEventHandler += (sender, e) => exceptions.Add(e.Message);
        }

        /// <summary>
        /// Sends count identical pings in which every sample equals amplitude. A fish list, when
        /// one is given, goes with every ping of this call; otherwise each ping gets a fresh empty
        /// list.
        /// </summary>
        private void Feed(int amplitude, int count, ArrayList fish = null)
        {
            for (int i = 0; i < count; i++)
                sonar.UpdateScope(Host.Ping(sonar.Height, y => amplitude), fish ?? new ArrayList(), 200, 20, 50, false);
        }

        private static bool IsIcon(Color c)
        {
            return c.ToArgb() == ICON.ToArgb();
        }

        [Fact]
        public void PingsScrollInFromTheRightEdgeInPaletteColours()
        {
            using (Host.Show(sonar, 200, 100))
            {
                int w = sonar.Width;
                // Rows 0-29 at 50 are under the threshold, rows 30-59 at 120 map to colour 6 and
                // rows from 60 at 255 map to colour 17. The four pings after it push this column
                // to x = w - 5.
                sonar.UpdateScope(Host.Ping(100, y => y < 30 ? 50 : y < 60 ? 120 : 255), new ArrayList(), 255, 20, 50, false);
                Feed(50, 4);

                Bitmap picture = Host.Picture(sonar);
                Host.SameColor(palette.GetBackgroundColor(), picture.GetPixel(w - 5, 15));
                Host.SameColor(palette.TraceColor6, picture.GetPixel(w - 5, 45));
                Host.SameColor(palette.TraceColor17, picture.GetPixel(w - 5, 80));
                Host.SameColor(palette.GetBackgroundColor(), picture.GetPixel(w - 6, 80));
                Host.SameColor(palette.GetBackgroundColor(), picture.GetPixel(w - 1, 80));
                // the top row of a ping below the threshold stays background after one above it
                Host.SameColor(palette.GetBackgroundColor(), picture.GetPixel(w - 4, 0));
                Assert.Empty(exceptions);
            }
        }

        [Fact]
        public void In8ColoursThePictureIsDrawnInTheColourBarsColours()
        {
            sonar.IsColorBarVisible = true;
            sonar.Is8Color = true;
            using (Host.Show(sonar, 200, 160))
            {
                // Each ping ramps 80 + y from 80 up to 239 across the threshold. The newest column
                // at x = 199 must therefore use 9 distinct non-background colours, exactly the set
                // found in the colour bar at x = 3.
                for (int i = 0; i < 10; i++)
                    sonar.UpdateScope(Host.Ping(160, y => 80 + y), new ArrayList(), 255, 20, 50, false);

                Bitmap picture = Host.Picture(sonar);
                HashSet<int> bar = new HashSet<int>(), column = new HashSet<int>();
                for (int y = 0; y < 160; y++)
                {
                    bar.Add(picture.GetPixel(3, y).ToArgb());
                    if (picture.GetPixel(199, y).ToArgb() != palette.GetBackgroundColor().ToArgb())
                        column.Add(picture.GetPixel(199, y).ToArgb());
                }
                Assert.Equal(9, column.Count);
                Assert.Equal(bar, column);
                Assert.Empty(exceptions);
            }
        }

        [Fact]
        public void OverlaysDrawWhenSwitchedOn()
        {
            using (Host.Show(sonar, 200, 160))
            {
                // A first ping at 50 with no overlays gives a uniform picture, as checked below,
                // so any pixel that differs after the switches come from an overlay.
                Feed(50, 1);
                Bitmap plain = Host.Picture(sonar);

                sonar.ShowRange = true;
                sonar.ScaleZoomMin = "0";
                sonar.ScaleZoomCenter = "5";
                sonar.ScaleZoomMax = "10";
                sonar.ShowDepthLine = true;
                sonar.DepthLineY = 20;
                sonar.ShowDepthValue = true;
                sonar.DepthValue = "12.3";
                sonar.DepthUnits = "m";
                sonar.IsSimulation = true;
                sonar.IsColorBarVisible = true;
                sonar.ShowZoomArea = true;
                sonar.ZoomTopY = 120;
                sonar.ZoomBottomY = 130;
                Feed(50, 1);
                Bitmap picture = Host.Picture(sonar);

                Func<Color, bool> text = c => c.ToArgb() == palette.TraceText.ToArgb();
                Assert.Equal(0, Host.CountPixels(plain, new Rectangle(0, 0, 200, 160), c => c != plain.GetPixel(100, 100)));
                // range labels at the top right and its tick at a quarter of the height
                Assert.True(Host.CountPixels(picture, new Rectangle(150, 0, 40, 20), text) > 0);
                // A quarter of 160 px is row 40.
                Host.SameColor(palette.TraceText, picture.GetPixel(185, 40));
                // depth line: border, depth colour, border
                Host.SameColor(palette.DepthBorder, picture.GetPixel(100, 20));
                Host.SameColor(palette.Depth, picture.GetPixel(100, 21));
                Host.SameColor(palette.DepthBorder, picture.GetPixel(100, 22));
                // depth value at the bottom left, "Simulation" in the middle
                Assert.True(Host.CountPixels(picture, new Rectangle(0, 100, 80, 60), text) > 0);
                Assert.True(Host.CountPixels(picture, new Rectangle(50, 70, 100, 20), c => c.ToArgb() == Color.Beige.ToArgb()) > 0);
                // colour bar down the left edge, colour 17 at the top
                Host.SameColor(palette.TraceColor17, picture.GetPixel(3, 2));
                // the zoom band lightens the picture between its top and bottom
                Assert.NotEqual(palette.GetBackgroundColor().ToArgb(), picture.GetPixel(120, 125).ToArgb());
                // Row 135 lies below ZoomBottomY (130), so it keeps the background.
                Host.SameColor(palette.GetBackgroundColor(), picture.GetPixel(120, 135));
            }
        }

        [Fact]
        public void APingOfAnotherLengthIsIgnored()
        {
            BottomScopeA scope = new BottomScopeA();
            scope.SounderPalette = palette;
            // With auto-fishing on, Gain is read before and after the bad ping to check that the
            // ping was not taken in.
            sonar.IsAutoFishing = true;
            using (Host.Show(sonar, 200, 100))
            using (Host.Show(scope, 200, 100))
            {
                Feed(50, 1);
                Bitmap before = Host.Picture(sonar);
                Bitmap scopeBefore = Host.Picture(scope);
                int gain = sonar.Gain;

                // 101 and 99 samples do not match the 100 px height, so both controls must drop
                // these pings: the last columns, the middle pixel of the scope and the gain all
                // stay as they were, and no exception is reported.
                sonar.UpdateScope(new byte[101], new ArrayList(), 255, 30, 50, false);
                scope.UpdateScope(Host.Ping(99, y => 255), 255, 30, 50, false);

                Bitmap after = Host.Picture(sonar);
                Host.SameColor(before.GetPixel(199, 50), after.GetPixel(199, 50));
                Host.SameColor(before.GetPixel(198, 50), after.GetPixel(198, 50));
                Host.SameColor(scopeBefore.GetPixel(100, 50), Host.Picture(scope).GetPixel(100, 50));
                Assert.Equal(gain, sonar.Gain);
                Assert.Equal(10, scope.Gain);
                Assert.Empty(exceptions);
            }
        }

        [Fact]
        public void FishOfAtLeastTheFilterShowAsIconsThatDriftLeftAndRaiseTheAlarm()
        {
            List<int> alarms = new List<int>();
            sonar.OnFishAlarmEventHandler += (sender, e) => alarms.Add(e.fishSize);
            sonar.ShowFishIcons = true;
            // FishFilter 1 drops the size-0 fish at depth 200, so only the size-2 icon is drawn
            // and only size 2 reaches the alarm.
            sonar.FishFilter = 1;
            sonar.Range = 1000;
            using (Host.Show(sonar, 200, 100))
            {
                ArrayList fish = new ArrayList();
                fish.Add(new BottomScope.FishSonar { Depth = 200, Size = 0 });
                fish.Add(new BottomScope.FishSonar { Depth = 500, Size = 2 });
                Feed(50, 1, fish);
                Feed(50, 10);

                // the 22 x 14 icon of size 2 starts at Width - 21, centred on 500 / 1000 * Height
                Bitmap picture = Host.Picture(sonar);
                Assert.Equal(22 * 14, Host.CountPixels(picture, new Rectangle(0, 0, 200, 100), IsIcon));
                // 500 / 1000 of 100 px is row 50, so the 14 px high icon covers roughly rows 43 to
                // 56. Ten more pings move its left edge from 179 to 169, which leaves x = 168
                // clear at row 50.
                Assert.True(IsIcon(picture.GetPixel(200 - 21 - 10, 43)));
                Assert.True(IsIcon(picture.GetPixel(200 - 21 - 10 + 21, 56)));
                Assert.False(IsIcon(picture.GetPixel(200 - 21 - 11, 50)));
                Host.SameColor(palette.GetBackgroundColor(), picture.GetPixel(100, 20));
                Assert.Equal(new[] { 2 }, alarms);

                // in zoom view the fish in the middle of the zoom range 300-700 is centred
                sonar.IsZoomView = true;
                sonar.OffsetZoom = 300;
                sonar.RangeZoom = 400;
                Feed(50, 1);
                picture = Host.Picture(sonar);
                Assert.Equal(22 * 14, Host.CountPixels(picture, new Rectangle(0, 0, 200, 100), IsIcon));
                // (500 - 300) / 400 of 100 px is again row 50, and the one extra ping moves the
                // left edge of the icon to 168.
                Assert.True(IsIcon(picture.GetPixel(200 - 21 - 11, 43)));
                Assert.Empty(exceptions);
            }
        }

        [Fact]
        public void FishMoveWithAResizeAndDropOffAtTheLeftEdge()
        {
            sonar.ShowFishIcons = true;
            using (Form form = Host.Show(sonar, 200, 100))
            {
                ArrayList fish = new ArrayList();
                fish.Add(new BottomScope.FishSonar { Depth = 500, Size = 2 });
                Feed(50, 1, fish);

                // the icon's right edge scales with the width: (179 + 22) / 2 - 22 = 78
                form.ClientSize = new Size(100, 100);
                Application.DoEvents();
                // The ping after the resize moves the icon one column left, from 78 to 77.
                Feed(50, 1);
                Bitmap picture = Host.Picture(sonar);
                Assert.True(IsIcon(picture.GetPixel(77, 50)));
                Assert.False(IsIcon(picture.GetPixel(76, 50)));

                // 98 more pings take the left edge from 77 to -21, so only the rightmost column of
                // the 22 px icon is left, at x = 0. One more ping drops the icon.
                Feed(50, 77 + 21);
                Assert.True(IsIcon(Host.Picture(sonar).GetPixel(0, 50)));
                Feed(50, 1);
                Assert.Equal(0, Host.CountPixels(Host.Picture(sonar), new Rectangle(0, 0, 100, 100), IsIcon));
                Assert.Empty(exceptions);
            }
        }

        /// <summary>
        /// Keeps trace messages in a list without calling the base method, so the test can see what
        /// the base constructor reports.
        /// </summary>
        private class TracingSonar : BottomScopeSonar
        {
            public List<TraceMessageEventArgs> Traces;

            protected override void OnTraceMessage(TraceMessageEventArgs e)
            {
                // runs from the base constructor, before any field initializer of this class
                if (Traces == null)
                    Traces = new List<TraceMessageEventArgs>();
                Traces.Add(e);
            }
        }

        [Fact]
        public void AMissingFishIconRaisesAWarning()
        {
            // ImageResourceBasePath is static, so it is restored in finally for the other tests.
            // Set to "Missing", it makes the constructor report one warning that names the size-0
            // icon resource.
            string basePath = AppSettingsHelper.ImageResourceBasePath;
            AppSettingsHelper.ImageResourceBasePath = "Missing";
            try
            {
                TracingSonar missing = new TracingSonar();
                Assert.Single(missing.Traces);
                Assert.Equal(TraceLevel.Warning, missing.Traces[0].traceLevel);
                Assert.Contains("Missing.FishIcons.FishSize0.gif", missing.Traces[0].message);
            }
            finally
            {
                AppSettingsHelper.ImageResourceBasePath = basePath;
            }
            // With the real path back, no trace is raised, so Traces is never created and stays
            // null.
            Assert.Null(new TracingSonar().Traces);
        }

        [Fact]
        public void PausedShowsTheLastPictureWithItsMessageCentredInAFontThatFits()
        {
            // The depth line at row 10 takes rows 10-12, so the message search starts at row 13.
            // It also stops before the last column, which holds the full-strength ping.
            sonar.ShowDepthLine = true;
            sonar.DepthLineY = 10;
            sonar.MessagePaused = "Sounder paused";
            using (Host.Show(sonar, 300, 100))
            {
                Feed(255, 1);
                sonar.UpdateScopePaused();

                Bitmap picture = Host.Picture(sonar);
                Host.SameColor(palette.TraceColor17, picture.GetPixel(299, 90));
                Host.SameColor(palette.Depth, picture.GetPixel(100, 11));
                int left = 300, right = -1, top = 100, bottom = -1;
                for (int x = 0; x < 299; x++)
                    for (int y = 13; y < 100; y++)
                        if (picture.GetPixel(x, y).ToArgb() != palette.GetBackgroundColor().ToArgb())
                        {
                            left = Math.Min(left, x);
                            right = Math.Max(right, x);
                            top = Math.Min(top, y);
                            bottom = Math.Max(bottom, y);
                        }
                // The message must be wider than 100 px and clear of both edges. Its left and
                // right margins may differ by at most 6 px, and its top and bottom margins by at
                // most 12 px.
                Assert.True(left > 0 && right < 298 && right - left > 100, left + ".." + right);
                Assert.InRange(left - (298 - right), -6, 6);
                Assert.InRange(top - (99 - bottom), -12, 12);
            }
        }

        [Fact]
        public void NoDataDrawsTheMessageOneWordALineAndClearsTheFish()
        {
            sonar.ShowFishIcons = true;
            using (Form form = Host.Show(sonar, 200, 130))
            {
                ArrayList fish = new ArrayList();
                fish.Add(new BottomScope.FishSonar { Depth = 500, Size = 2 });
                Feed(50, 1, fish);

                // The no-data message is drawn in chartreuse as three text lines at this size. The
                // ping after it shows no icon, so the earlier fish were cleared.
                sonar.DrawNoDataIndication();
                Assert.Equal(3, Host.TextLines(Host.Picture(sonar), 0, Color.Chartreuse));
                Feed(50, 1);
                Assert.Equal(0, Host.CountPixels(Host.Picture(sonar), new Rectangle(0, 0, 200, 130), IsIcon));

                // With IsModeNoData set, the resize repaints the same three-line message.
                sonar.IsModeNoData = true;
                form.ClientSize = new Size(180, 130);
                Application.DoEvents();
                Assert.Equal(3, Host.TextLines(Host.Picture(sonar), 0, Color.Chartreuse));
                Assert.Empty(exceptions);
            }
        }

        [Fact]
        public void HistoryRepaintsAStoredPingAtWidthLessItsIndex()
        {
            using (Host.Show(sonar, 200, 100))
            {
                Feed(50, 1);
                // The stored full-strength ping at index 50 belongs at column 200 - 50 = 150. The
                // ping after it shifts that column one left to 149, while 148 and 150 stay
                // background.
                sonar.UpdateBackBuffer(Host.Ping(100, y => 255), 50);
                Feed(50, 1);

                Bitmap picture = Host.Picture(sonar);
                Host.SameColor(palette.TraceColor17, picture.GetPixel(149, 60));
                Host.SameColor(palette.GetBackgroundColor(), picture.GetPixel(148, 60));
                Host.SameColor(palette.GetBackgroundColor(), picture.GetPixel(150, 60));
            }
        }

        [Fact]
        public void DrawingFailuresGoToTheExceptionEventWithTheMethodName()
        {
            BottomScopeA scope = new BottomScopeA();
            scope.SounderPalette = palette;
            scope.OnExceptionMessageEventHandler += (sender, e) => exceptions.Add(e.Message);
            using (Host.Show(sonar, 200, 100))
            using (Host.Show(scope, 200, 100))
            {
                // A null ping makes each control report through its exception event instead of
                // throwing. Each message ends with a newline, the class name and UpdateScope.
                sonar.UpdateScope(null, new ArrayList(), 200, 20, 50, false);
                scope.UpdateScope(null, 200, 20, 50, false);

                Assert.Equal(2, exceptions.Count);
                Assert.EndsWith("\nBottomScopeSonar:UpdateScope", exceptions[0]);
                Assert.EndsWith("\nBottomScopeA:UpdateScope", exceptions[1]);
            }
        }
    }
}
