/*
 * The tests drive the sonar's mouse handlers through reflection and record the line-moved events,
 * the new-depth events and the mouse-move count. They check a drag of the depth line, the dragged
 * line drawn on the screen, a release below the control, the rows that grab the line, and that
 * zoom view stops grabbing.
 */
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Torrimex.Obdatra.Applications.Sounder;
using Xunit;

namespace Sounder.Tests
{
    public class DepthLineTests
    {
        private readonly SounderPalette palette = new SounderPalette();
        private readonly BottomScopeSonar sonar = new BottomScopeSonar();
        private readonly List<int> moved = new List<int>();
        private readonly List<int> released = new List<int>();
        private int mouseMoves;

        public DepthLineTests()
        {
            sonar.SounderPalette = palette;
            sonar.ShowDepthLine = true;
            sonar.DepthLineY = 40;
            sonar.OnDepthLineMovedEventHandler += (sender, e) => moved.Add(e.locationY);
            sonar.OnDepthNewEventHandler += (sender, e) => released.Add(e.locationY);
            sonar.OnMouseMovedEventHandler += (sender, e) => mouseMoves++;
        }

        /// <summary>Delivers a mouse event the way Windows Forms does, through the control's handler.</summary>
        private void Mouse(string handler, int y)
        {
            // The protected handlers are found on Control, and Invoke dispatches to the sonar's
            // override. Each event is a single left-button click at x 10.
            typeof(Control).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(sonar, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 10, y, 0) });
        }

        [Fact]
        public void DraggingTheDepthLineRaisesItsMovesAndTheNewDepth()
        {
            using (Host.Show(sonar, 100, 100))
            {
                // Row 42 is within the grab band of the line at 40, so hovering there sets the
                // split cursor.
                Mouse("OnMouseMove", 42);
                Assert.Equal(Cursors.HSplit, sonar.Cursor);
                Mouse("OnMouseDown", 42);
                Mouse("OnMouseMove", 60);
                Mouse("OnMouseMove", 70);
                Mouse("OnMouseUp", 70);
                Mouse("OnMouseMove", 10);

                // Only the moves made while the button is held are reported, and the release
                // reports the final row once.
                Assert.Equal(new[] { 60, 70 }, moved);
                Assert.Equal(new[] { 70 }, released);
                Assert.Equal(70, sonar.DepthLineY);
                // All four moves raise the mouse-moved event, including the hover before the drag
                // and the move after the release.
                Assert.Equal(4, mouseMoves);
                Assert.NotEqual(Cursors.HSplit, sonar.Cursor);

                // the line being dragged is drawn over the picture on the screen
                sonar.UpdateScope(Host.Ping(100, y => 50), new ArrayList(), 200, 20, 50, false);
                sonar.DrawDepthLineMouse(30);
                // The line is read back from the screen rather than through Host.Picture.
                Bitmap screen = new Bitmap(100, 100);
                using (Graphics graphics = Graphics.FromImage(screen))
                    graphics.CopyFromScreen(sonar.PointToScreen(Point.Empty), Point.Empty, screen.Size);
                Host.SameColor(palette.DepthMoving, screen.GetPixel(50, 31));
                Host.SameColor(palette.GetBackgroundColor(), screen.GetPixel(50, 35));

                // released below the control, the new depth is where the line was last drawn
                Mouse("OnMouseDown", 70);
                Mouse("OnMouseMove", 80);
                Mouse("OnMouseMove", 130);
                Mouse("OnMouseUp", 130);
                Assert.Equal(new[] { 70, 80 }, released);
            }
        }

        [Fact]
        public void TheGrabBandIsTheLineAndThreePixelsBelowItOutsideZoomView()
        {
            using (Host.Show(sonar, 100, 100))
            {
                // Only rows 40 and 43 grab the line at 40; rows 39 and 44 fall outside the band.
                foreach (int y in new[] { 39, 40, 43, 44 })
                {
                    Mouse("OnMouseDown", y);
                    Mouse("OnMouseMove", 50);
                    Mouse("OnMouseUp", 50);
                    // The line is put back at 40 after each try, so every press meets the same
                    // band.
                    sonar.DepthLineY = 40;
                }
                Assert.Equal(new[] { 50, 50 }, released);

                sonar.IsZoomView = true;
                Mouse("OnMouseDown", 40);
                Mouse("OnMouseMove", 50);
                // The press at 40 in zoom view grabs nothing: moved still holds only the two
                // earlier drags.
                Assert.Equal(new[] { 50, 50 }, moved);
            }
        }
    }
}
