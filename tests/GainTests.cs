using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using Torrimex.Obdatra.Applications.Sounder;
using Xunit;

namespace Sounder.Tests
{
    public class GainTests
    {
        private readonly BottomScopeA scope = new BottomScopeA();
        private readonly List<int> gains = new List<int>();
        private readonly List<int> thresholds = new List<int>();

        public GainTests()
        {
            scope.SounderPalette = new SounderPalette();
            scope.OnGainChangedEventHandler += (sender, e) => gains.Add(e.gain);
            scope.OnThresholdChangedEventHandler += (sender, e) => thresholds.Add(e.threshold);
        }

        private void Feed(int maxADC, int noise)
        {
            scope.UpdateScope(Host.Ping(scope.Height, y => noise), maxADC, noise, 50, false);
        }

        [Fact]
        public void AutoFishingSetsTheGainFromTheNoiseFloorOnEveryPing()
        {
            using (Host.Show(scope, 100, 100))
            {
                // the highest gain whose scale bottom is at or above the noise: 31.05 at gain 17
                Feed(255, 30);
                Assert.Equal(17, scope.Gain);

                // a bottom shown raises the noise floor by 3: 41.4 at gain 16
                scope.DepthValue = "12.3";
                Feed(255, 30);
                Assert.Equal(16, scope.Gain);
                Assert.Equal(new[] { 17, 16 }, gains);
                Assert.Empty(thresholds);
            }
        }

        [Fact]
        public void AutoCruisingTakesTheLowerOfPeakAndNoiseGainsAndStepsTheThresholdAtGainZero()
        {
            scope.IsAutoCruising = true;
            Assert.False(scope.IsAutoFishing);
            using (Host.Show(scope, 100, 100))
            {
                // a peak of 100 stays under the scale top up to gain 14, the noise allows 17
                Feed(100, 30);
                Assert.Equal(14, scope.Gain);

                // at gain 0 noise at or above 207 + threshold * 48 raises the threshold a step
                Feed(255, 210);
                Assert.Equal(0, scope.Gain);
                Feed(255, 210);
                Assert.Equal(2, scope.Threshold);
                // noise under the limit lowers it a step
                Feed(255, 100);
                Assert.Equal(1, scope.Threshold);
                // above gain 0 it goes back to 0
                Feed(100, 30);
                Assert.Equal(0, scope.Threshold);

                Assert.Equal(new[] { 14, 0, 14 }, gains);
                Assert.Equal(new[] { 1, 2, 1, 0 }, thresholds);

                // a step down from 30 reports 29
                scope.Threshold = 30;
                Feed(255, 100);
                Assert.Equal(29, scope.Threshold);
            }
        }

        [Fact]
        public void GainRaisesItsEventOnAChangeAndGainNoChangeEventDoesNot()
        {
            scope.Gain = 12;
            scope.Gain = 12;
            scope.GainNoChangeEvent = 5;
            Assert.Equal(5, scope.Gain);
            Assert.Equal(new[] { 12 }, gains);
        }

        [Fact]
        public void ThresholdPaletteAndSurfaceSettingsShowInThePicture()
        {
            SounderPalette palette = new SounderPalette();
            palette.TraceBackground = Color.Green;
            palette.TraceColor17 = Color.Yellow;
            BottomScopeSonar sonar = new BottomScopeSonar();
            sonar.SounderPalette = palette;
            sonar.IsAutoFishing = false;
            using (Host.Show(sonar, 100, 100))
            {
                // threshold 50 at gain 10 puts 120 under the threshold
                sonar.Threshold = 50;
                sonar.UpdateScope(Host.Ping(100, y => y < 50 ? 120 : 200), new ArrayList(), 200, 20, 50, false);
                Bitmap picture = Host.Picture(sonar);
                Host.SameColor(Color.Green, picture.GetPixel(99, 25));
                Host.SameColor(Color.Yellow, picture.GetPixel(99, 75));

                // the surfaces take a new background colour, and the earlier pings are gone
                palette.TraceBackground = Color.Purple;
                sonar.SetSurfacesToBackgroundColor();
                sonar.UpdateScope(Host.Ping(100, y => 50), new ArrayList(), 200, 20, 50, false);
                picture = Host.Picture(sonar);
                Host.SameColor(Color.Purple, picture.GetPixel(98, 75));
                Host.SameColor(Color.Purple, picture.GetPixel(99, 75));
            }
        }
    }
}
