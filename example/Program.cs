// The example host for the Sounder controls. Its SounderStandIn class stands in for the sounder
// device: a timer that makes the pings.
using System;
using System.Collections;
using System.Windows.Forms;
using Torrimex.Obdatra.Applications.Sounder;

namespace Example
{
    /// <summary>
    /// A short host for the Sounder controls: one form with the info bar, the sonar picture with
    /// its range scale, and the A-scope, fed by a stand-in sounder.
    /// </summary>
    public class Program : Form
    {
        private const int RANGE = 3000;        // centimetres
        private const int RANGE_METERS = 30;

        private usrBarInfo bar = new usrBarInfo();
        private BottomScopeSonar sonar = new BottomScopeSonar();
        private ScaleRange scale = new ScaleRange();
        private BottomScopeA scopeA = new BottomScopeA();
        /// <summary>
        /// Set in the constructor, because a field initializer can't pass it the sonar field.
        /// </summary>
        private SounderStandIn sounder;
        private bool paused;

        [STAThread]
        public static void Main()
        {
            Application.Run(new Program());
        }

        public Program()
        {
            Text = "Sounder example - space pauses";
            Width = 900;
            Height = 520;
            // Lets the form's OnKeyDown see the space key even when a child control has the focus.
            KeyPreview = true;

            // One palette is shared by the three drawing controls so their colours agree; the
            // scale also takes its back colour from it.
            SounderPalette palette = new SounderPalette();
            sonar.SounderPalette = palette;
            scale.SounderPalette = palette;
            scopeA.SounderPalette = palette;

            bar.Dock = DockStyle.Top;
            bar.Height = 26;
            bar.Frequency = "50 kHz";
            bar.DisplayMode = "Sonar";
            bar.Units = "Meters";

            sonar.Dock = DockStyle.Fill;
            sonar.Range = RANGE;
            sonar.ShowDepthLine = true;
            sonar.ShowDepthValue = true;
            sonar.ShowFishIcons = true;
            sonar.ShowRange = true;
            sonar.ScaleZoomMin = "0";
            // The zoom labels are text in metres: 0, 15 and 30.
            sonar.ScaleZoomCenter = (RANGE_METERS / 2).ToString();
            sonar.ScaleZoomMax = RANGE_METERS.ToString();
            sonar.DepthLineY = 100;
            sonar.DepthUnits = "m";

            scale.Dock = DockStyle.Right;
            scale.Width = 60;
            scale.BackColor = palette.RangeBackground;
            scale.Range = RANGE;
            scale.RangeCurrentUnits = RANGE_METERS;

            scopeA.Dock = DockStyle.Right;
            scopeA.Width = 160;

            sonar.OnFishAlarmEventHandler += (sender, e) => bar.FishAlarm = "Fish size " + e.fishSize;
            // Both dragging and releasing the depth line show its depth in the bar, through
            // DepthAt.
            sonar.OnDepthLineMovedEventHandler += (sender, e) => bar.CursorDepth = DepthAt(e.locationY);
            sonar.OnDepthNewEventHandler += (sender, e) => bar.CursorDepth = DepthAt(e.locationY);
            sonar.OnExceptionMessageEventHandler += (sender, e) => Console.WriteLine("Sonar: " + e.Message);
            sonar.OnTraceMessageEventHandler += (sender, e) => Console.WriteLine("Sonar " + e.traceLevel + ": " + e.message);
            scopeA.OnExceptionMessageEventHandler += (sender, e) => Console.WriteLine("A-scope: " + e.Message);
            scopeA.OnTraceMessageEventHandler += (sender, e) => Console.WriteLine("A-scope " + e.traceLevel + ": " + e.message);

            // Docking is laid out from the last added control back to the first. The bar takes the
            // full top width, the A-scope the far right, and the scale sits left of it. The sonar,
            // added first, fills what is left.
            Controls.Add(sonar);
            Controls.Add(scale);
            Controls.Add(scopeA);
            Controls.Add(bar);

            // The handler is attached before Start, so the first tick already reaches OnPing.
            sounder = new SounderStandIn(sonar);
            sounder.Ping += OnPing;
            sounder.Start();
        }

        private string DepthAt(int locationY)
        {
            // Maps the pixel row onto the 30 m range, in double so the tenth survives: row 100 on
            // a 400-pixel sonar gives 100 * 30 / 400 = 7.5, shown as "7.5 m".
            return (locationY * (double)RANGE_METERS / sonar.Height).ToString("0.0") + " m";
        }

        private void OnPing(byte[] ping, ArrayList fish, int maxADC, int noise, double depthMeters)
        {
            sonar.DepthValue = depthMeters.ToString("0.0");
            // The same ping goes to both scopes, but only the sonar receives the fish list.
            sonar.UpdateScope(ping, fish, maxADC, noise, 50, false);
            scopeA.UpdateScope(ping, maxADC, noise, 50, false);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.KeyCode != Keys.Space)
                return;

            paused = !paused;
            if (paused)
            {
                // Stopping the timer means no ping arrives while paused; Start later resumes the
                // depth wave from the same count.
                sounder.Stop();
                sonar.UpdateScopePaused();
            }
            else
            {
                sounder.Start();
            }
        }

        /// <summary>
        /// Stand-in for the sounder device: a timer that makes a ping of the sonar's height with
        /// noise, a bottom echo at a slowly moving depth and now and then a fish.
        /// </summary>
        private class SounderStandIn : Timer
        {
            public delegate void PingDelegate(byte[] ping, ArrayList fish, int maxADC, int noise, double depthMeters);
            public event PingDelegate Ping;

            private BottomScopeSonar sonar;
            private Random random = new Random();
            private int count;

            public SounderStandIn(BottomScopeSonar sonar)
            {
                this.sonar = sonar;
                // 100 ms between ticks gives ten pings a second; the Windows Forms timer ticks on
                // the UI thread.
                Interval = 100;
                Tick += (sender, e) => MakePing();
            }

            private void MakePing()
            {
                // Read on each ping because the ping has one byte per pixel row; with no height
                // yet, no ping is made.
                int height = sonar.Height;
                if (height <= 0)
                    return;

                count++;
                // The bottom swings between 30 * 0.45 = 13.5 m and 30 * 0.75 = 22.5 m, completing
                // one swing about every 251 ticks.
                double depthMeters = RANGE_METERS * (0.6 + 0.15 * Math.Sin(count / 40.0));
                int bottomY = (int)(depthMeters / RANGE_METERS * height);
                byte[] ping = new byte[height];
                int noise = 30;
                for (int y = 0; y < height; y++)
                {
                    // Next excludes its upper bound, so the noise runs from 20 to 39.
                    int amplitude = noise + random.Next(-10, 10);
                    if (y >= bottomY)
                        amplitude = Math.Max(amplitude, 250 - (y - bottomY) * 2);
                    // Clamped to 0 to 255 so the byte cast can't wrap.
                    ping[y] = (byte)Math.Max(0, Math.Min(255, amplitude));
                }

                ArrayList fish = new ArrayList();
                // A fish appears in about one ping in 15.
                if (random.Next(15) == 0)
                {
                    BottomScope.FishSonar f = new BottomScope.FishSonar();
                    f.Size = random.Next(3);
                    // The fish depth in cm runs from 6 m down to 1 m above the bottom: at 18 m,
                    // that is 600 to 1699.
                    f.Depth = random.Next(RANGE / 5, (int)(depthMeters * 100) - 100);
                    // 1200 cm on a 400-row ping is row 160; the five rows around it are set to
                    // 180.
                    int fishY = f.Depth * height / RANGE;
                    for (int y = fishY - 2; y <= fishY + 2; y++)
                        ping[y] = 180;
                    fish.Add(f);
                }

                if (Ping != null)
                    Ping(ping, fish, 250, noise, depthMeters);
            }
        }
    }
}
