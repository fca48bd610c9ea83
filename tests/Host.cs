using System;
using System.Drawing;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Sounder.Tests
{
    /// <summary>
    /// Joins a control to a shown form the way a host does, and reads its picture back.
    /// </summary>
    internal static class Host
    {
        public static Form Show(Control control, int width, int height)
        {
            Form form = new Form();
            form.FormBorderStyle = FormBorderStyle.None;
            form.StartPosition = FormStartPosition.Manual;
            form.ClientSize = new Size(width, height);
            control.Dock = DockStyle.Fill;
            form.Controls.Add(control);
            form.Show();
            Application.DoEvents();
            return form;
        }

        public static Bitmap Picture(Control control)
        {
            Bitmap bitmap = new Bitmap(control.Width, control.Height);
            control.DrawToBitmap(bitmap, new Rectangle(0, 0, control.Width, control.Height));
            return bitmap;
        }

        /// <summary>A ping of the given height whose amplitude at each row comes from amplitude.</summary>
        public static byte[] Ping(int height, Func<int, int> amplitude)
        {
            byte[] ping = new byte[height];
            for (int y = 0; y < height; y++)
                ping[y] = (byte)amplitude(y);
            return ping;
        }

        /// <summary>Processes window messages for the given time.</summary>
        public static void Pump(int milliseconds)
        {
            DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
            while (DateTime.Now < end)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(10);
            }
        }

        /// <summary>The pixels in the area of the picture that match.</summary>
        public static int CountPixels(Bitmap picture, Rectangle area, Func<Color, bool> match)
        {
            int count = 0;
            for (int x = area.Left; x < area.Right; x++)
                for (int y = area.Top; y < area.Bottom; y++)
                    if (match(picture.GetPixel(x, y)))
                        count++;
            return count;
        }

        /// <summary>The runs of rows holding pixels of the colour from column left on: lines of text.</summary>
        public static int TextLines(Bitmap picture, int left, Color color)
        {
            int lines = 0;
            bool previous = false;
            for (int y = 0; y < picture.Height; y++)
            {
                bool found = false;
                for (int x = left; x < picture.Width && !found; x++)
                    found = picture.GetPixel(x, y).ToArgb() == color.ToArgb();
                if (found && !previous)
                    lines++;
                previous = found;
            }
            return lines;
        }

        public static void SameColor(Color expected, Color actual)
        {
            Assert.Equal(expected.ToArgb(), actual.ToArgb());
        }
    }
}
