/*
 * Draws a vertical depth scale into an off-screen bitmap and copies that bitmap to the screen on
 * paint. DrawScale turns the range, in display units, into a count of short ticks and a unit step
 * between long ticks. It draws both sets of horizontal ticks from the left edge, then writes the
 * shift value at the top, labels beside long ticks, and range plus shift at the bottom right.
 * Setting the palette, RangeCurrentUnits or RangeShiftCurrentUnits redraws at once; the other
 * setters only store a value for the next draw. OnLayout rebuilds the bitmap at the new size
 * before redrawing, and DrawScale draws nothing until a palette has been set.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Torrimex.Obdatra.Applications.Sounder
{
    /// <summary>
    /// Summary description for ScaleRange.
    /// </summary>
    public class ScaleRange : UserControl
    {
        #region const        
        private const int CENTIMETERS_PER_METER = 100;
        private const int RANGE_FONT_SIZE = 12;
        private const int LINE_LEFT_X = 1;
        private const int LINE_HEIGHT = 1;
        /// <summary>
        /// Controls shorter than this many pixels count as small, and on them only every second
        /// long tick gets a label.
        /// </summary>
        private const int SHORT_HEIGHT = 400;
        /// <summary>
        /// Short ticks end at this fraction of the distance from the left line start to the label
        /// column; long ticks run the full distance.
        /// </summary>
        private const double SHORT_TO_LONG_RATIO = 0.7;        
        #endregion

        private System.ComponentModel.Container components;
        /// <summary>
        /// Back buffer that DrawScale paints into and OnPaint copies to the screen; OnLayout
        /// replaces it on every layout with a positive size.
        /// </summary>
        private Bitmap myBmpPreVisible;
        /// <summary>
        /// Graphics made from myBmpPreVisible; it draws only into that bitmap, so it has to be
        /// recreated whenever the bitmap is.
        /// </summary>
        private Graphics myGrx;

        #region properties
        /// <summary>
        /// Set-only, and it redraws immediately, since DrawScale returns without drawing while the
        /// palette is null.
        /// </summary>
        public SounderPalette SounderPalette
        {
            set
            {
                _sounderPalette = value;
                DrawScale();
            }
        }
        
        /// <summary>
        /// Chooses between the fixed range table and rounding the range down to a multiple of 10 in
        /// DrawScale; setting it does not redraw.
        /// </summary>
        public bool IsModeExplicit
        {
            get { return _isModeExplicit; }
            set { _isModeExplicit = value; }
        }        
        /// <summary>
        /// DrawScale overwrites this and RangeDivisor on every draw that gets past the visibility
        /// check, so values set through these properties are replaced before they are used.
        /// </summary>
        public double NumberOfLines
        {
            get { return _numberOfLines; }
            set { _numberOfLines = value; }
        }
        /// <summary>
        /// Non-positive values are ignored and the previous range is kept. DrawScale also rewrites
        /// this in the non-explicit mode above 10 units, to the rounded-down range times 100.
        /// </summary>
        public int Range
        {
            get { return _range; }
            set
            {                
                if (value > 0)
                    _range = value;
            }
        }
        public int RangeShift
        {
            get { return _rangeShift; }
            set { _rangeShift = value; }
        }
        /// <summary>
        /// Depth shown at the top edge; it is added to every label value, and setting it redraws.
        /// </summary>
        public int RangeShiftCurrentUnits
        {
            get { return _rangeShiftCurrentUnits; }
            set { _rangeShiftCurrentUnits = value;
                DrawScale();
            }
        }
        /// <summary>
        /// Number of units the full control height spans. Non-positive values are ignored, but the
        /// scale is redrawn either way.
        /// </summary>
        public int RangeCurrentUnits
        {
            get {  return _rangeCurrentUnits; }
            set
            {                
                if (value > 0)
                    _rangeCurrentUnits = value;

                DrawScale();
            }
        }
        public double RangeDivisor
        {
            get { return _rangeDivisor; }
            set { _rangeDivisor = value; }
        }

        protected int _range = 1000;
        protected SounderPalette _sounderPalette;
        protected int _rangeCurrentUnits = 10;
        protected bool _isModeExplicit;
        protected double _numberOfLines;

        protected int _rangeShift;
        protected int _rangeShiftCurrentUnits;
        protected double _rangeDivisor;
        #endregion

        #region constructors
        /// <summary>
        /// Creates the first back buffer at the control's current size, compatible with the
        /// screen's Graphics; OnLayout replaces it when the size changes.
        /// </summary>
        public ScaleRange()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            // prepare draw 'back buffer'
            Graphics screen = this.CreateGraphics();
            myBmpPreVisible = new Bitmap(this.Width, this.Height,
                                         screen);
            screen.Dispose();
            myGrx = Graphics.FromImage(myBmpPreVisible);
        }
        /// <summary>
        /// Releases the back buffer and its Graphics along with the designer components, but only
        /// when disposing explicitly.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }

                if (myGrx != null)
                {
                    myGrx.Dispose();
                }

                if (myBmpPreVisible != null)
                {
                    myBmpPreVisible.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();

        }
        #endregion

        #region scale range drawing methods

        /// <summary>
        /// Repaints the whole scale into the back buffer and then invalidates so that OnPaint shows
        /// it.
        /// </summary>
        public void DrawScale()
        {
            int index;
            int xPoint, lineXLongDivision = 2,
                yPoint, xPointForNumber;
            int shortLineHeight;
            bool isSmall = false;

            if (_sounderPalette == null) return;

            // redraw only control is visible
            if (this.Visible)
            {
                lock (this)
                {
                SolidBrush brush;
                Font font;
                Pen penLine;
                SizeF sizeText;
                Point pointStart;
                Point pointEnd;

                // clear background
                brush = new SolidBrush(this.BackColor);
                myGrx.FillRectangle(brush, 0, 0, this.Width, this.Height);
                brush.Dispose();

                font = new Font(
                    "Microsoft Sans Serif", RANGE_FONT_SIZE,
                    FontStyle.Bold);
                brush = new SolidBrush(this.ForeColor);
                penLine = new Pen(brush, LINE_HEIGHT);

                // so the number stays within the bounds start drawing the
                // numbers inside the boundaries
                sizeText = myGrx.MeasureString("0000", font);
                // Labels are right-aligned, so the label column is reserved with the width of a
                // four-digit number in the label font. LINE_LEFT_X is added and subtracted,
                // leaving Width minus that text width; long ticks end at this x.
                xPointForNumber = LINE_LEFT_X + this.Width - (int)sizeText.Width - LINE_LEFT_X;

                // Short-tick end, 70% of the way from the line start to the label column. With a
                // label column at 60, it is 1 + 59 * 0.7 = 42.3, truncated to 42.
                shortLineHeight = (int)(LINE_LEFT_X +
                ((xPointForNumber - LINE_LEFT_X) * SHORT_TO_LONG_RATIO));

                pointStart = new Point();
                pointEnd = new Point();

                pointStart.X = LINE_LEFT_X;

                // Local copy, so the non-explicit branch can round it down without changing the
                // stored RangeCurrentUnits.
                int currentUnits = _rangeCurrentUnits;

                if (this.Height < SHORT_HEIGHT) // condition only for small displays
                    isSmall = true;
                else
                    isSmall = false;

                // Picks the short tick count and the unit step between long ticks from the range.
                // For 50 units: 25 short ticks and a long tick every 4 units; above 1000 units, a
                // long tick every 200.
                if (_isModeExplicit)
                {
                    // Ranges of 5 units or fewer are never treated as small, so every long tick is
                    // labelled however short the control is.
                    if (currentUnits <= 5)
                    {
                        _numberOfLines = currentUnits * 10;
                        _rangeDivisor = 1;
                        isSmall = false;
                    }
                    else if (currentUnits <= 10)
                    {
                        _numberOfLines = currentUnits * 10;
                        _rangeDivisor = 1;
                    }
                    else if (currentUnits > 10 && currentUnits <= 20)
                    {
                        _numberOfLines = currentUnits;
                        _rangeDivisor = 2;
                    }
                    else if (currentUnits > 20 && currentUnits <= 60)
                    {
                        // Integer division: 25 units give 12 short ticks, not 12.5.
                        _numberOfLines = currentUnits / 2;
                        _rangeDivisor = 4;
                    }
                    else if (currentUnits > 60 && currentUnits <= 100)
                    {
                        _numberOfLines = currentUnits / 2;
                        _rangeDivisor = 10;
                    }
                    else if (currentUnits > 100 && currentUnits <= 200)
                    {
                        _numberOfLines = currentUnits / 5;
                        _rangeDivisor = 20;
                    }
                    else if (currentUnits > 200 && currentUnits <= 1000)
                    {
                        _numberOfLines = currentUnits / 10;
                        _rangeDivisor = 50;
                    }
                    else if (currentUnits > 1000)
                    {
                        _numberOfLines = currentUnits / 100;
                        _rangeDivisor = 200;
                    }
                }
                else
                {
                    if (currentUnits <= 10)
                    {
                        _numberOfLines = currentUnits * 10;
                        _rangeDivisor = 1;
                    }
                    else // go down from given value till divisible by 10
                    {
                        // Steps down to the nearest multiple of 10. For example, 37 becomes 30,
                        // giving a long tick every 3 units (ten long intervals), 50 short ticks
                        // and a stored range of 3000. Because currentUnits is above 10 here, the
                        // loop stops at 10 or more, so the divisor is at least 1.
                        for (index = currentUnits; (index % 10) != 0; index--) ;
                        _rangeDivisor = index / 10;
                        currentUnits = index;

                        _numberOfLines = 50;
                        _range = index * 100;
                    }
                }

                // paint ticks by short lines
                penLine.Color = _sounderPalette.RangeLineShort;

                pointEnd.X = shortLineHeight;

                // Short ticks are spread evenly from the top edge, and the tick for i equal to the
                // count, at the bottom, is not drawn in this loop.
                for (double i = 0; i < _numberOfLines; i++)
                {
                    yPoint = (int)(((i / _numberOfLines) * this.Height));
                    pointStart.Y = yPoint;
                    pointEnd.Y = yPoint;

                    // Draw short line
                    myGrx.DrawLine(penLine, pointStart, pointEnd);
                }

                // paint ticks by long lines
                penLine.Color = _sounderPalette.RangeLineLong;

                penLine.Width = lineXLongDivision;
                pointEnd.X = xPointForNumber;

                // The quotient is a double, so a range that the step doesn't divide leaves a
                // shorter last interval. For 50 units with a step of 4, ticks at 0, 4 ... 48 fall
                // at 0%, 8% ... 96% of the height.
                for (double i = 0; i <= currentUnits / _rangeDivisor; i++)
                {
                    yPoint = (int)((i / (currentUnits / _rangeDivisor) * this.Height));
                        pointStart.Y = yPoint;
                        pointEnd.Y = yPoint;

                    // Draw long line
                    myGrx.DrawLine(penLine, pointStart, pointEnd);
                }

                // draws bottom line
                pointStart.Y = this.Height - 1;
                // When the range is a multiple of the step, the last long tick lands at y =
                // Height, one row below the bitmap, so the bottom edge is drawn again on the last
                // row.
                pointEnd.Y = this.Height - 1;
                myGrx.DrawLine(penLine, pointStart, pointEnd);

                // draws text range
                brush.Color = _sounderPalette.RangeForeground;

                    // draws the very top range shift value text
                    SizeF sizeShiftText = myGrx.MeasureString(
                        _rangeShiftCurrentUnits.ToString(), font);
                    // Right-aligns the shift value, which is the depth at the top edge, against
                    // the control's right side.
                    xPoint = (int)sizeShiftText.Width;
                    xPoint = this.Width - xPoint;
                    yPoint = 0; /* always draw at top screen */
                    myGrx.DrawString(
                        _rangeShiftCurrentUnits.ToString(),
                        font, brush, xPoint, yPoint);

                // format string
                StringFormat stringFormat = new StringFormat();
                // Centres each middle label vertically on its tick's y; the top and bottom labels
                // are drawn without this format.
                stringFormat.LineAlignment = StringAlignment.Center;

                // the number of long lines below the top one
                double numberOfLongLines =
                    currentUnits / _rangeDivisor;

                // on a small display, keep the values from overlapping
                bool isOverlap = false;
                // Compares an estimate of the height the labels need when every second one is
                // drawn with the height left after one label row; only small displays act on the
                // result.
                if (sizeText.Height * numberOfLongLines / 2 > this.Height - sizeText.Height)
                {
                    if (isSmall)
                        isOverlap = true;
                }

                // draws numbers corresponding with range
                for (double i = 1; i < numberOfLongLines; i++)
                {
                    if (!isSmall || i % 2 == 0) // small display will have numbers at every second line
                    {
                        // On a crowded small display this also drops the labels on the second and
                        // second-to-last long ticks. The second-to-last test only matches when the
                        // long-tick count is a whole number.
                        if (!isSmall || !isOverlap || (i != 2 && i != numberOfLongLines - 2))
                        {// skip numbers that would overlap
                            // Label value is the tick's depth plus the shift. With a step of 4 and
                            // a shift of 10, the third tick reads 22 and sits at 12/50 of the
                            // height when the range is 50.
                            index = (int)Math.Round((i * _rangeDivisor) + _rangeShiftCurrentUnits);
                            xPoint = (int)myGrx.MeasureString(index.ToString(), font).Width;
                            xPoint = this.Width - xPoint;

                            yPoint =
                                (int)((i * _rangeDivisor /
                                currentUnits) * this.Height);
                            pointStart.Y = yPoint;
                            pointEnd.Y = yPoint;

                            myGrx.DrawString(
                                index.ToString(), font, brush,
                                xPoint, yPoint, stringFormat);
                        }
                    }
                }

                    // draw right most text range
                    sizeText = myGrx.MeasureString((currentUnits +
                        _rangeShiftCurrentUnits).ToString(), font);
                    // Bottom label shows range plus shift and sits fully inside the bottom edge,
                    // like the top label at y = 0, rather than centred on a tick.
                    xPoint = (int)(this.Width - sizeText.Width);
                    yPoint = (int)(this.Height - sizeText.Height);
                    pointStart.Y = yPoint;
                    pointEnd.Y = yPoint;

                    myGrx.DrawString((currentUnits +
                        _rangeShiftCurrentUnits).ToString(), font, brush,
                        xPoint, yPoint);

                font.Dispose();
                brush.Dispose();
                penLine.Dispose();
                stringFormat.Dispose();

                // Only schedules a repaint; OnPaint then copies the finished bitmap.
                this.Invalidate();
            }
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            try
            {
                // Copies the back buffer unchanged; any exception is caught and discarded.
                e.Graphics.DrawImageUnscaled(myBmpPreVisible, 0, 0);
            }
            catch(Exception exception)
            {
                string mes = exception.Message;
            }
        }

        protected override void OnLayout(LayoutEventArgs e)
        {
            try
            {
                base.OnLayout(e);
                // A bitmap can't be created with a zero dimension, so the rebuild is skipped until
                // both sides are positive.
                if (this.Height > 0 && this.Width > 0)
                {
                    // prepare tube: draw 'back buffer'
                    if (myGrx != null) myGrx.Dispose();
                    // Old Graphics and bitmap are disposed before being replaced. The new Graphics
                    // must come from the new bitmap, or drawing would go to the discarded one.
                    if (myBmpPreVisible != null) myBmpPreVisible.Dispose();

                    Graphics screen = this.CreateGraphics();
                    myBmpPreVisible = new Bitmap(this.Width, this.Height, 
                        screen);
                    screen.Dispose();
                myGrx = Graphics.FromImage(myBmpPreVisible);

                // Tick and label positions scale with Height and Width, so the whole scale is
                // redrawn into the new buffer.
                DrawScale();
                this.Invalidate();
            }
            }
            catch (Exception exception)
            {
                string mes = exception.Message;
            }
        } 
        #endregion
    }
}
