using System;
using System.Drawing;
using System.Windows.Forms;

namespace Torrimex.Obdatra.Applications.Sounder
{
    /// <summary>
    /// A-scope bottom Sounder display user control
    /// </summary>
    public class BottomScopeA : BottomScope
    {
        #region const
        /// <summary>
        /// Height in pixels of the gain strip drawn across the top of the scope in advanced
        /// display.
        /// </summary>
        private const int GAIN_BAR_HEIGHT = 18;
        private const int VERTICAL_LINE_WIDTH = 1;
        #endregion

        #region properties

        /// <summary>
        /// Off by default. When set, DrawPing also draws the gain cells, the threshold line and the
        /// top-of-gain line over each ping.
        /// </summary>
        private bool _isAdvancedDisplay = false;
        public bool IsAdvancedDisplay
        {
            get { return _isAdvancedDisplay; }
            set { _isAdvancedDisplay = value; }
        }

        #endregion

        #region constructors

        /// <summary>
        /// constructor
        /// </summary>
        public BottomScopeA()
        {
            myName = "BottomScopeA";
        }

        #endregion

        #region paint

        /// <summary>
        /// update scope display with new data
        /// </summary>
        /// <param name="pingData">ascii byte stream representing ping amplitudes</param>
        /// <param name="prFrequency">current frequency in khz</param>
        /// <param name="prAmplitudeMaxADC">maximum value found in data sent from sounder engine</param>
        /// <param name="prIsMixedFrequency">if Mixed then showing Blue or Red as Frequency</param>
        /// <param name="prAmplitudeNoise">current noise amplitude</param>
        public override void UpdateScope(
            byte[] pingData,
            int prAmplitudeMaxADC,
            int prAmplitudeNoise,
            int prFrequency,
            bool prIsMixedFrequency)
        {
            // OnLayout takes the same lock around DoResize, so a layout pass never runs while a
            // ping is being drawn.
            lock (myThreadSync)
            {
                // A ping is drawn only when it holds exactly one amplitude per pixel row. Any
                // other length, or a hidden or zero-sized control, skips the update and draws
                // nothing.
                try
                {
                    // ignore a call if the control is not visible
                    if (this.Width > 0 && this.Height > 0 &&
                        this.Height == pingData.Length && this.Visible)
                    {
                        myFrequency = prFrequency;
                        myIsMixedFrequency = prIsMixedFrequency;

                        // Runs before DrawPing so that this ping is scaled with gain worked out
                        // from its own maximum and noise amplitudes.
                        DoAutoGain(prAmplitudeMaxADC, prAmplitudeNoise);

                        //classical result (0..height-1)
                        DrawPing(myGrxGdiPreVisible, pingData, myThreshold);

                        //results of simulation, (depth in meters)
                        if (_isSimulation)
                            DrawSimulation(myGrxGdiPreVisible);

                        if (_showDepthLine)
                            DrawDepthLinePing(myGrxGdiPreVisible);

                        // Drawing above goes only into the back buffer. Invalidating makes the
                        // control repaint from it.
                        this.Invalidate();
                    }
                }
                catch (Exception exception)
                {
                    // Failures are reported through OnExceptionMessage, with the method name
                    // appended, instead of being thrown to the caller.
                    string returnString = exception.Message;
                    returnString += "\nBottomScopeA:UpdateScope";
                    Exception newException = new Exception(returnString);
                    OnExceptionMessage(newException);
                }
            }
        }

        /// <summary>
        /// draw ping
        /// </summary>
        /// <param name="drawingContext">drawing context</param>
        /// <param name="pingData">ping data containing ping strength of points for an entire scope</param>
        protected void DrawPing(Graphics drawingContext, byte[] pingData, int threshold)
        {
            if (this.Height > 0 && this.Width > 0)
            {
                try
                {
                    Point pointStart = new Point(0, 0);
                    Point pointEnd = new Point(this.Width, 0);

                    // clear back ground: whole picture is a color of
                    // the least amplitude
                    SolidBrush brush = new SolidBrush(
                        _sounderPalette.GetBackgroundColor());
                    drawingContext.FillRectangle(brush, 0, 0, this.Width, this.Height);
                    brush.Dispose();

                    // draw ping
                    for (int height = 0; height < this.Height; height++)
                    {
                        // Amplitudes are bytes, so myColorIndexes must hold an entry for every
                        // value from the threshold up to 255.
                        int ampl = pingData[height];

                        // check threshold and define color
                        Pen pen;
                        if (ampl >= myThreshold)
                        {
                            // get color index
                            int index = myColorIndexes[ampl];
                            pen = myPens[index];   
                        }
                        else
                            pen = myPenLeastAmplitude;

                        // draw ping
                        pointStart.Y = height;
                        pointEnd.Y = height;
                        // Bar length is the amplitude as a fraction of the calculated gain
                        // maximum, times the pixel x of that maximum. Amplitudes above the maximum
                        // run past myGainMaxPixel.
                        pointEnd.X = (int)(ampl/myCalculatedGainMax * myGainMaxPixel);

                        // One horizontal line per pixel row, starting at x = 0.
                        drawingContext.DrawLine(pen, pointStart, pointEnd);
                    }

                    //advanced display-line Gain, line threshold

                    if (_isAdvancedDisplay)
                    {
                        //drawing area from S to dB
                        DrawGainCells(drawingContext);

                        //line threshold
                        DrawLineThreshold(drawingContext);

                        //line Top of Gain
                        DrawLineTopOfGain(drawingContext);
                    }
                }
                catch (Exception exception)
                {
                    string returnString = exception.Message;
                    returnString += "\nBottomScopeA:DrawPing";
                    Exception newException = new Exception(returnString);
                    OnExceptionMessage(newException);
                }
            }
        }

        private void DrawLineThreshold(Graphics drawingContext)
        {
            // Places the threshold at the fraction _threshold of the gain area, counted back from
            // myGainMaxPixel. With myGainMaxPixel 300, an area of 200 and _threshold 0.25, x = 300
            // - 150 = 150. It reads myGainAreaPixelWidth, so DrawGainCells must run first.
            int locationX = (int)(myGainMaxPixel - (myGainAreaPixelWidth - myGainAreaPixelWidth * _threshold));

            Color color = _sounderPalette.LineThreshold;

            DrawLineVertical(drawingContext, locationX, color);
        }

        private void DrawLineTopOfGain(Graphics drawingContext)
        {
            Color color = _sounderPalette.LineMaxGain;

            DrawLineVertical(drawingContext, (int)(myGainMaxPixel), color);
        }

        private void DrawGainCells(Graphics drawingContext)
        {
            int quadrant = 0, cellWidthInPixel;
            double dbColorCount, colorIndexMax, colorIndex;
            int locationX, locationY, width, height;          

            // Right edge of the gain cells, as a share DISPLAY_GAIN_TOP of the control width.
            int displayGainTop = (int)(this.Width * DISPLAY_GAIN_TOP);

            colorIndexMax = GetPaletteSize();

            //the width of the area, in counterclockwise from the great value of amplitude of 50 dB
            //this needs ONLY FOR COMPUTED myGainMaxPixel
            myGainAreaPixelWidth = displayGainTop - myCalculatedGainMin * displayGainTop / myCalculatedGainMax;            

            // The gain area is displayGainTop * (1 - min / max). With top 400, min 10 and max 50
            // that gives 400 - 80 = 320 px, and 16 palette colours then give 20 px per cell.
            cellWidthInPixel = System.Convert.ToInt32(myGainAreaPixelWidth / colorIndexMax);
            
        
            //draw area for amplitude 0dB to Top of Gain
            SolidBrush brushUpToZeroZone = new SolidBrush(
               _sounderPalette.GetColor((int)colorIndexMax + 1));

            // The strip right of displayGainTop is filled with the palette entry one past the last
            // cell colour.
            locationX = displayGainTop;
            locationY = quadrant; 
            width = this.Width - displayGainTop;
            height = GAIN_BAR_HEIGHT;

            drawingContext.FillRectangle(brushUpToZeroZone, locationX, locationY, width, height);

            dbColorCount = 0;
            // One extra pixel makes neighbouring cells overlap, so rounded positions leave no
            // gaps.
            width = cellWidthInPixel + 1;

            int limitLocationCell = this.Width - displayGainTop;

            for (colorIndex = colorIndexMax; colorIndex > 0; colorIndex--)
            {                
                dbColorCount++;

                // In 8-colour mode only odd palette entries are used: index 8 maps to 15, index 1
                // maps to 1.
                double colorDecrement = _is8Color ? (colorIndex * 2) - 1 : colorIndex;
                
                brushUpToZeroZone.Color = _sounderPalette.GetColor((int)colorDecrement);

                // This equals displayGainTop. Cells are laid leftwards from it, with the highest
                // colour index nearest and the lowest at the far left end of the gain area.
                double leftSide = this.Width - limitLocationCell;
                double rightSide = dbColorCount / colorIndexMax;
                double amplitudeGain = rightSide * myGainAreaPixelWidth;

                locationX = System.Convert.ToInt32(leftSide - amplitudeGain);

                drawingContext.FillRectangle(brushUpToZeroZone, locationX, locationY, width, height); 
            }
            brushUpToZeroZone.Dispose();
        }

        private void DrawLineVertical(Graphics drawingContext,
            int locationX, Color color)
        {
            Point pointStart = new Point(locationX, 0);
            Point pointEnd = new Point(locationX, this.Height);

            Pen pen = new Pen(color, VERTICAL_LINE_WIDTH);
            drawingContext.DrawLine(pen, pointStart, pointEnd);
            pen.Dispose();
        }
        #endregion

        #region layout
        /// <summary>
        /// Holds the lock UpdateScope uses, so DoResize never overlaps a ping update.
        /// </summary>
        protected override void OnLayout(LayoutEventArgs e)
        {
            lock (myThreadSync)
            {
                DoResize();
            }
        }
        #endregion
    }
}
