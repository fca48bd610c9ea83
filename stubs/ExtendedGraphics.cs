// Stand-in for the System.Drawing.Extended library, which can't be had here: rounded rectangles
// on a Graphics, with only the member Sounder calls.
using System.Drawing.Drawing2D;

namespace System.Drawing.Extended
{
    /// <summary>
    /// Extra drawing operations on a Graphics.
    /// </summary>
    public class ExtendedGraphics
    {
        private Graphics mGraphics;

        public ExtendedGraphics(Graphics graphics)
        {
            mGraphics = graphics;
        }

        /// <summary>
        /// Fills a rectangle whose corners are rounded with the given radius.
        /// </summary>
        public void FillRoundRectangle(Brush brush, float x, float y, float width, float height, float radius)
        {
            float diameter = Math.Min(2 * radius, Math.Min(width, height));

            using (GraphicsPath path = new GraphicsPath())
            {
                path.AddArc(x, y, diameter, diameter, 180, 90);
                path.AddArc(x + width - diameter, y, diameter, diameter, 270, 90);
                path.AddArc(x + width - diameter, y + height - diameter, diameter, diameter, 0, 90);
                path.AddArc(x, y + height - diameter, diameter, diameter, 90, 90);
                path.CloseFigure();
                mGraphics.FillPath(brush, path);
            }
        }
    }
}
