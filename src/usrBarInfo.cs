/*
 * Draws a one-line status bar into an off-screen bitmap. It holds label and value pairs for
 * frequency, view and cursor, plus optional fish-alarm and test texts, each group closed by a
 * white vertical line, then the units text in its own area starting at UnitsX. Every value setter
 * redraws through DrawInfo, and OnPaint only copies the bitmap to the screen. Setting FishAlarm
 * also arms a one-shot timer, whose callback goes through SingletonApplicationContext.Invoke to
 * TimerEventHandlerLocal, which clears the alarm and stops the timer. DrawInfo and the back-buffer
 * rebuild in OnLayout both lock myThreadSync, so the bitmap is not replaced while it is being
 * drawn into.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Torrimex.Obdatra.Common;
using Torrimex.Toolkit.LanguageTranslation;

namespace Torrimex.Obdatra.Applications.Sounder
{
    /// <summary>
    /// Summary description for usrBarInfo.
    /// </summary>
    public class usrBarInfo : UserControl
    {
        // constants
        private const int HEADER_FONT_SIZE = 11;
        private const int VALUE_FONT_SIZE = 10;
        private const int X_SPACE = 4;
        private const int VERTICAL_LINE_WIDTH = 2;

        private const string NAME_FISH_ALARM = "FISH ALARM";
        /// <summary>
        /// Milliseconds a fish-alarm text stays on the bar before the timer clears it.
        /// </summary>
        private const int TIMEOUT_FISH_ALARM = 3000;

        /// <summary>
        /// Signature for TimerEventHandlerLocal when it is handed to
        /// SingletonApplicationContext.Invoke.
        /// </summary>
        private delegate void TimerHandlerDelegate(object state);

        private System.ComponentModel.Container components;
        /// <summary>
        /// Back buffer for DrawInfo; OnLayout replaces it under myThreadSync when the size changes.
        /// </summary>
        private Bitmap myBmpPreVisible;
        private Graphics myGrx;
        /// <summary>
        /// Both fonts start as the control's font. Only myFontValue follows later font changes, and
        /// it is the one used for all drawing.
        /// </summary>
        private Font myFontHeader;
        private Font myFontValue;
        private SolidBrush myBrush;
        private StringFormat myStringFormat;
        /// <summary>
        /// One-shot timer that clears the fish alarm; it is created stopped.
        /// </summary>
        private System.Threading.Timer myTimer;
        private object myThreadSync = new object();

        /// <summary>
        /// Default label texts, replaced in the constructor by their LT.Get results.
        /// </summary>
        private string NAME_FREQUENCY = "Freq:";
        private string NAME_MODE = "View:";
        private string NAME_CURSOR = "Cursor:";

        // properties
        public string CursorDepth
        {
            get { return _cursorDepth; }
            set
            {
                _cursorDepth = value;
                DrawInfo();
            }
        }
        public string DisplayMode
        {
            get { return _displayMode; }
            set
            {
                _displayMode = value;
                DrawInfo();
            }
        }
        /// <summary>
        /// Each assignment, even of an empty string, restarts the 3-second countdown; a period of 0
        /// makes the timer fire only once.
        /// </summary>
        public string FishAlarm
        {
            get { return _fishAlarm; }
            set
            {
                _fishAlarm = value;
                DrawInfo();
                myTimer.Change(TIMEOUT_FISH_ALARM, 0);
            }
        }
        public string Frequency
        {
            get { return _frequency; }
            set
            {
                _frequency = value;
                DrawInfo();
            }
        }
        public string TestString
        {
            get { return _testString; }
            set
            {
                _testString = value;
                DrawInfo();
            }
        }
        public string Units
        {
            get { return _units; }
            set
            {
                _units = value;
                DrawInfo();
            }
        }


        protected string _cursorDepth = LT.NoValue;
        protected string _displayMode = LT.NoValue;
        protected string _fishAlarm = "";
        protected string _frequency = LT.NoValue;
        protected string _testString = "";
        protected string _units = "Meters";
        /// <summary>
        /// X, in pixels from the left, of the divider before the units text; everything right of it
        /// is cleared before the units are drawn.
        /// </summary>
        protected int _unitsX = 538;
        public int UnitsX
        {
            get { return _unitsX; }
            set
            {
                _unitsX = value;
                DrawInfo();
            }
        }


        // constructor
        public usrBarInfo()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            // Labels go through LT.Get, so their widths, and the positions of everything drawn
            // after them, depend on the returned text.
            NAME_FREQUENCY = LT.Get("Freq:");
            NAME_MODE = LT.Get("View:");
            NAME_CURSOR = LT.Get("Cursor:");

            // prepare double buffer
            this.SetStyle(ControlStyles.UserPaint, true);
            this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            // Together these styles make the control paint only through OnPaint, into an
            // off-screen buffer, which avoids flicker.
            this.SetStyle(ControlStyles.DoubleBuffer, true);

            Graphics screen = this.CreateGraphics();
            // First buffer at the size the control has at construction; OnLayout replaces it
            // whenever the control is laid out visible with a positive size.
            myBmpPreVisible = new Bitmap(this.Width, this.Height,
                                         screen);
            screen.Dispose();
            myGrx = Graphics.FromImage(myBmpPreVisible);

            myGrx.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;

            myFontHeader = this.Font;
            myFontValue = this.Font;

            myBrush = new SolidBrush(
                this.ForeColor);

            // string format
            myStringFormat = new StringFormat();
            myStringFormat.LineAlignment = StringAlignment.Center;

            // create and close the timer
            System.Threading.TimerCallback timerDelegate = new System.Threading.TimerCallback(TimerEventHandler);

            // A due time of Infinite leaves the timer stopped until FishAlarm is set.
            myTimer = new System.Threading.Timer(
                timerDelegate, null, System.Threading.Timeout.Infinite, 0);

        }

        // cleanup
        protected override void Dispose(bool disposing)
        {
            // Fields are nulled after disposal; TimerEventHandlerLocal checks the disposed state
            // before it touches them.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                    components = null;
                }

                if (myTimer != null)
                {
                    myTimer.Dispose();
                    myTimer = null;
                }

                if (myGrx != null)
                {
                    myGrx.Dispose();
                    myGrx = null;
                }

                if (myBmpPreVisible != null)
                {
                    myBmpPreVisible.Dispose();
                    myBmpPreVisible = null;
                }

                if (myBrush != null)
                {
                    myBrush.Dispose();
                    myBrush = null;
                }

                if (myStringFormat != null)
                {
                    myStringFormat.Dispose();
                    myStringFormat = null;
                }
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.BackColor = Color.DodgerBlue;
            this.ForeColor = Color.White;
            this.Name = "usrBarInfo";
        }

        #region drawing

        protected override void OnPaint(PaintEventArgs e)
        {
            try
            {
                e.Graphics.DrawImageUnscaled(
                    myBmpPreVisible, 0, 0);
            }
            catch (Exception exception)
            {
                string mes = exception.Message;
            }
        }

        protected override void OnLayout(LayoutEventArgs e)
        {
            try
            {
                base.OnLayout(e);

                // only resize if control is visible
                if (this.Visible && this.Width > 0 && this.Height > 0)
                {
                    // resize backbuffer
                    lock(myThreadSync)
                    {
                        // Old buffer and its Graphics are released and rebuilt at the new size
                        // inside the lock, so a concurrent DrawInfo can't draw into the Graphics
                        // being replaced.
                        if (myGrx != null) myGrx.Dispose();
                        if (myBmpPreVisible != null) myBmpPreVisible.Dispose();

                        Graphics screen = this.CreateGraphics();
                        myBmpPreVisible = new Bitmap(this.Width, this.Height,
                            screen);
                        screen.Dispose();
                        myGrx = Graphics.FromImage(myBmpPreVisible);
                    }
                    DrawInfo();
                    this.Invalidate();
                }
            }
            catch (Exception exception)
            {
                string mes = exception.Message;
            }
        }

        // draws the information
        private void DrawInfo()
        {
            int x;
            SolidBrush brush;

            lock(myThreadSync)
            {
                try
                {
                    // only draw if control is visible
                    if (this.Visible && this.Width > 0 && this.Height > 0)
                    {
                        // fill backcolor
                        brush = new SolidBrush(this.BackColor);
                        myGrx.FillRectangle(brush, 0, 0,
                            this.Width, this.Height);

                        x = X_SPACE;

                        DrawInfoString(NAME_FREQUENCY, ref x);
                        DrawInfoString(_frequency, ref x);
                        DrawLineVertical(myGrx, x);
                        x += X_SPACE + VERTICAL_LINE_WIDTH;
                        DrawInfoString(NAME_MODE, ref x);
                        DrawInfoString(_displayMode, ref x);
                        DrawLineVertical(myGrx, x);
                        x += X_SPACE + VERTICAL_LINE_WIDTH;
                        DrawInfoString(NAME_CURSOR, ref x);
                        DrawInfoString(_cursorDepth, ref x);
                        DrawLineVertical(myGrx, x);
                        x += X_SPACE + VERTICAL_LINE_WIDTH;

                        // fishalarm empty?
                        if (_fishAlarm != "")
                        {
                            // An empty alarm text takes neither space nor a divider; the test text
                            // below follows the same rule.
                            DrawInfoString(_fishAlarm, ref x);
                            DrawLineVertical(myGrx, x);
                            x += X_SPACE + VERTICAL_LINE_WIDTH;
                        }

                        // testString empty?
                        if (_testString != "")
                        {
                            DrawInfoString(_testString, ref x);
                            DrawLineVertical(myGrx, x);
                            x += X_SPACE + VERTICAL_LINE_WIDTH;
                        }

                        // draw line between units and other info
                        x = _unitsX;
                        // Units always start at UnitsX, however far the left items reached. The
                        // fill that follows covers anything drawn right of the divider, so long
                        // left-side text is cut off at UnitsX instead of overlapping the units.
                        DrawLineVertical(myGrx, x);

                        myGrx.FillRectangle(brush, x + VERTICAL_LINE_WIDTH, 0,
                            this.Width - x, this.Height);
                        brush.Dispose();

                        x += VERTICAL_LINE_WIDTH;

                        // Units text starts directly after the divider, without the X_SPACE gap
                        // the other items get.
                        DrawInfoString(_units, ref x);

                        this.Invalidate();
                    }
                }
                catch (Exception exception)
                {
                    string mes = exception.Message;
                }
            }
        }

        private void DrawInfoString(string prValue, ref int prLocationX)
        {
            SizeF size;
            // myStringFormat centres the text vertically on the bar's mid-height, so only x has to
            // be tracked.
            int locationY = this.Height / 2;

            myGrx.DrawString(prValue, myFontValue, myBrush,
                prLocationX, locationY, myStringFormat);

            size = myGrx.MeasureString(prValue, myFontValue);
            // Advances the caller's x past the text plus one gap, measured in the same font the
            // text was drawn with.
            prLocationX += (int)size.Width + X_SPACE;
        }

        private void DrawLineVertical(
            Graphics drawingContext, int locationX)
        {
            Point pointStart = new Point(locationX, 0);
            Point pointEnd = new Point(locationX, this.Height);

            Pen pen = new Pen(Color.White, VERTICAL_LINE_WIDTH);
            drawingContext.DrawLine(pen, pointStart, pointEnd);
            pen.Dispose();
        }

        #endregion

        #region timer methods

        /// <summary>
        /// Runs on a thread-pool thread. It does not touch the control itself; it passes
        /// TimerEventHandlerLocal and the state to SingletonApplicationContext.Invoke.
        /// </summary>
        public void TimerEventHandler(object state)
        {
            TimerHandlerDelegate timerHandlerDelegate =
                new TimerHandlerDelegate(TimerEventHandlerLocal);

            SingletonApplicationContext.Invoke(timerHandlerDelegate,
                true, state);
        }            

        private void TimerEventHandlerLocal(object state)
        {
            // not trying to stop timmer when disposing component
            if (!this.IsDisposed && !this.Disposing)
            {
                // After Dispose, myTimer and the back buffer are null, so the disposed checks keep
                // this code from running against them.
                FishAlarm = "";
                // This call has to follow the FishAlarm assignment: that setter rearms the timer
                // for another 3 seconds, and this call stops it again.
                myTimer.Change(System.Threading.Timeout.Infinite, 0);
            }
        }
        #endregion

        #region overrides

        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            // Only the value font follows, and myFontHeader keeps the font from construction. The
            // bar is not redrawn here, so the new font shows at the next DrawInfo.
            myFontValue = this.Font;
        }
        #endregion
    }
}
