using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using Torrimex.Obdatra.Common;

namespace Torrimex.Obdatra.Applications.Sounder
{
	/// <summary>
	/// Bottom scope used in sonar mode
	/// </summary>
	public class BottomScopeSonar : BottomScope
	{		
		public class FishAlarmEventArgs : EventArgs
		{
			public readonly int fishSize;

			public FishAlarmEventArgs( int fishSize )
			{
				this.fishSize = fishSize;
			}
		}

		public delegate void FishAlarmEventDelegate( object sender, FishAlarmEventArgs e );

		public event FishAlarmEventDelegate OnFishAlarmEventHandler;

		protected virtual void OnFishAlarm( int fishSize )
		{
			FishAlarmEventArgs args;
			args = new FishAlarmEventArgs( fishSize );
			if( OnFishAlarmEventHandler != null )
				OnFishAlarmEventHandler( this, args );
		}

        public delegate void SonarResizedDelegate();
        public event SonarResizedDelegate OnSonarResizedEventHandler;

        protected virtual void OnSonarResized()
        {
            if( OnSonarResizedEventHandler != null )
                OnSonarResizedEventHandler();
        }

        public bool IsColorBarVisible
        {
            get
            {
                return _isColorBarVisible;
            }
            set
            {
                _isColorBarVisible = value;
            }
        }

        public string MessagePaused
        {
            get
            {
                return _messagePaused;
            }
            set
            {
                _messagePaused = value;
            }
        }

        public int OffsetZoom
        {
            get
            {
                return _offsetZoom;
            }
            set
            {
                _offsetZoom = value;
            }
        }

        public int RangeZoom
        {
            get
            {
                return _rangeZoom;
            }
            set
            {
                _rangeZoom = value;
            }
        }

        public bool ShowFishIcons
        {
            get
            {
                return _showFishIcons;
            }
            set
            {
                _showFishIcons = value;
            }
        }

        public int FishFilter
        {
            get
            {
                return _fishFilter;
            }
            set
            {
                _fishFilter = value;
            }
        }

        public int ZoomBottomY
        {
            get
            {
                return _zoomBottomY;
            }
            set
            {
                _zoomBottomY = value;
            }
        }

        public int ZoomTopY
        {
            get
            {
                return _zoomTopY;
            }
            set
            {
                _zoomTopY = value;
            }
        }

        private const int FISH_SIZE_MAX = 2;
        public const int FISH_ARRAY_SIZE = 10;

        // used for drawing the pings in different colours
        // based on user-selectable palette
        #region variables
        private int myPreviousPenIndex = 0;
        private bool myBelowThresholdOccured = false;
        private bool myAboveThresholdOccured = false;

        private ArrayList myFishIcons = null;

        private bool _isColorBarVisible = false;
        private int _offsetZoom;
        private int _rangeZoom;
        protected bool _showFishIcons = false;
        protected int _fishFilter;
        private int _zoomBottomY;
        private int _zoomTopY;

        private string _messagePaused = "Paused";
        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
		public BottomScopeSonar()
        {
            myName = "BottomScopeSonar";
            base.myFishVisible = new ArrayList();
            myFishIcons = new ArrayList();

            LoadFishIcons();
        }

        /// <summary>
        /// Update the scope (before the BitBlt) of the visible bitmap
        /// </summary>
        /// <param name="pingData">The data for the ping (y axis)</param>
        /// <param name="prFishArray">Array of fish to display</param>
        /// <param name="prAmplitudeMaxADC">Maximum amplitude adc value - used in the autogain</param>
        /// <param name="prAmplitudeNoise">Noise amplitude adc value - used in the autogain</param>
        ///  <param name="prFrequency">Sounder Frequency</param>
        ///  <param name="prIsMixedFrequency">Is there two Sounder Frequencies</param>
        public override void UpdateScope( byte[] pingData, ArrayList prFishArray, 
                                          int prAmplitudeMaxADC, int prAmplitudeNoise, 
                                          int prFrequency, bool prIsMixedFrequency )
        {
            // Held for the whole draw so OnLayout cannot rebuild the bitmaps in the middle of a
            // ping; Invalidate runs after the lock is released.
            lock( myThreadSync )
            {

                try
                {
                    // do not bother updating if window is not visible
                    // or initialising
                    if( Width > 0 && Height > 0 && Height == pingData.Length && Visible )
                    {
                        myFrequency = prFrequency;
                        myIsMixedFrequency = prIsMixedFrequency;

                        DoAutoGain( prAmplitudeMaxADC, prAmplitudeNoise );

                        // Draw current ping on the Yin hdc
                        // Copy the Yin hdc to the pre-visible
                        // Do any overlays on pre-visible
                        // Copy to the visible hdc
                        // Invalidate (control will then render to itself on WM_Paint)

                        Graphics grafx = GetCurrentDrawingContext();
                        // The newest ping goes in the rightmost column, which
                        // GetCurrentDrawingContext has just left free by blitting the back buffer
                        // across by SCROLL_STEP_SIZE.
                        int iLocationX = Width-1;

                        this.DrawPing( grafx, pingData, myThreshold, iLocationX );

                        // GDIYin should now have the latest ping
                        // and GDIYin has been scrolled (bitblt)
                        this.DoBitBlt( grafx, myGrxGdiYin, 0);

                        // Overlays are drawn only after pre-visible has been copied back into Yin,
                        // so fish, range, depth and colour bar never reach the back buffer; if
                        // they did, they would scroll along with the trace on later pings.
                        // ProcessFish runs even with icons hidden so fish positions keep moving in
                        // step with the trace.
                        ProcessFish( prFishArray );

                        if ( this._showFishIcons )
                        {
                            DrawFish();                        
                        }

                        // draw the range under the scopes
                        if ( _showRange )
                            DrawRange( grafx );

                        if ( _isSimulation )
                            DrawSimulation( grafx );

                        if ( _showDepthLine )
                        {
                            DrawDepthLinePing( grafx );
                        }

                        if ( _showDepthValue )
                            DrawDepthValue( grafx, false );

                        if( _isColorBarVisible )
                            DrawColorBar( grafx );


                        if ( _showZoomArea )
                            DrawZoomArea( grafx );
                    }
                }
                catch( System.Exception x )
                {
                    // The message is lowercased first, so the prefix test ignores case; only that
                    // message triggers a rebuild of the buffers, and every other error is only
                    // reported.
                    string sMsg = x.Message;
                    sMsg = sMsg.ToLower();

                    if( sMsg.StartsWith( "invalid parameter used" ) )
                    {
                        DoResize();
                    }


                    sMsg += "\nBottomScopeSonar:UpdateScope";

                    // Only the message text with the method name is passed on; the original
                    // exception type and stack are dropped.
                    Exception ex = new Exception( sMsg );
                    OnExceptionMessage( ex );
                }

            }// endlock

            // refresh after update
            Invalidate();

        }


        /// <summary>
        /// Draw paused information on the current context
        /// </summary>
        public void UpdateScopePaused()
        {
            // A zero offset copies the frozen trace unscrolled, so each paused redraw paints the
            // overlays over the same image.
            DoBitBlt( myGrxGdiYin, myGrxGdiPreVisible, 0 );

            Graphics context = myGrxGdiPreVisible;

            if ( _showFishIcons )
            {
                DrawFish();
            }

            // draw the range under the scopes
            if ( _showRange )
                DrawRange(context);

            if ( _isSimulation )
                DrawSimulation( context );

            if ( _showDepthLine )
                DrawDepthLinePing( context );

            if (_isColorBarVisible)
                DrawColorBar(context);

            if ( _showDepthValue )
                DrawDepthValue(context, true);
            

            // Drawn last so it lies on top, and only on pre-visible, so the first scrolled update
            // after resuming removes it.
            AnnunciatePaused(context, _messagePaused);

            Invalidate();
        }


        /// <summary>
        /// Update the back buffer with the ping information
        /// </summary>
        /// <param name="pingData">ping data to update</param>
        /// <param name="pingIndex">the last horisontal index</param>
        public void UpdateBackBuffer( byte[] pingData, int pingIndex )
        {
            // pingIndex counts back from the right edge. With Width 400, pingIndex 1 draws at
            // column 399 and pingIndex 400 gives 0, which is skipped, as is anything further left.
            // It draws into the back buffer only, so nothing shows until the next blit.
            int locationX = Width - pingIndex;
            if( locationX > 0 )
            {
                DrawPing( myGrxGdiYin, pingData, myThreshold, locationX );
            }
        }


        /// <summary>
        /// Draw the 'no data' to video buffer.
        /// </summary>
        public override void DrawNoDataIndication()
        {
            base.DrawNoDataIndication();
            // Clearing stops stale fish icons from being drawn over the no-data display.
            myFishVisible.Clear();
        }

		#region private member functions

        /// <summary>
        /// Draw a single sounder ping
        /// </summary>
        /// <param name="drawingContext_">Graphics context to draw on</param>
        /// <param name="pingData_">Ping data - assume no surface ping info included in this</param>
        /// <param name="threshold_">Threshold as received in system parameters info (adc value)</param>
        /// <param name="locationX_">Horz location to draw this ping</param>
        protected void DrawPing( Graphics drawingContext_, byte[] pingData_, 
                                int threshold_, int locationX_ )
        {
            try
            {
                int colorInADC = 0;
                int colorIndex = 0;

                // The column is cleared to background first, because rows below threshold are
                // never drawn and would otherwise keep the old pixels.
                Pen pen = new Pen( _sounderPalette.GetBackgroundColor(), LINE_WIDTH );

                int heightToBackSurface = GetBackSurfaceHeight();

                Point start = new Point( locationX_, 0 );
                Point end = new Point( locationX_, heightToBackSurface );

                drawingContext_.DrawLine( pen, start, end );
                pen.Dispose();

                // myColorIndexes is indexed by the raw sample byte, 0 to 255. pingData_ must hold
                // at least GetBackSurfaceHeight entries.
                this.myPreviousPenIndex = myColorIndexes[ pingData_[ 0 ] ];
                // threshold crossings are tracked within this ping only
                myAboveThresholdOccured = false;
                myBelowThresholdOccured = false;

                // Rows of the same colour are merged into a single DrawLine. For example, samples
                // at rows 0 to 4 mapping to colour A and rows 5 to 9 mapping to B give one A line
                // from row 0 to 5, and B then starts at row 5.
                for( int pixelY = 0; pixelY < heightToBackSurface; pixelY++ )
                {
                    colorInADC = pingData_[ pixelY ];

                    if( colorInADC >= myThreshold )
                    {
                        myAboveThresholdOccured = true;

                        // just passed threshold so recalculate start pixel
                        if( myBelowThresholdOccured )
                        {
                            myBelowThresholdOccured = false;
                            // After a below-threshold gap, the new run starts one row past the
                            // first sample that is back above threshold.
                            start.Y = pixelY + 1;

                            myPreviousPenIndex = myColorIndexes[ colorInADC ];
                        }

                        colorIndex = myColorIndexes[ colorInADC ];


                        if( myPreviousPenIndex != colorIndex )
                        {
                            // change of pen type, draw previous.
                            pen = myPens[ myPreviousPenIndex ];
                            // Draw from y1 to end of segment end y
                            end.Y = pixelY + 1;
                            drawingContext_.DrawLine( pen, start, end );

                            // The next run starts where the last one ended, so adjacent runs share
                            // their boundary row.
                            start.Y = end.Y;

                            myPreviousPenIndex = colorIndex;
                        }


                        // last pass of this loop - force draw
                        if( pixelY == heightToBackSurface - 1 )
                        {
                            // change of pen type, draw previous.
                            pen = myPens[ myPreviousPenIndex ];
                            // Draw from y1 to end of segment end y
                            end.Y = pixelY;
                            
                            drawingContext_.DrawLine( pen, start, end );
                        }
                    }// end new colour
                    else
                    {
                        myBelowThresholdOccured = true;
                        // just passed below threshold, so draw previous segment
                        if( myAboveThresholdOccured )
                        {
                            // Dropping below threshold closes the open run; the rows below
                            // threshold keep the background drawn at the top.
                            myAboveThresholdOccured = false;

                            pen = myPens[ myPreviousPenIndex ];
                            end.Y = pixelY + 1;

                            drawingContext_.DrawLine( pen, start, end );
                        }
                    }
                }// end y pixel loop

            }
            catch( System.Exception x )
            {
                string sMsg = x.Message;

                sMsg += "\nBottomScopeSonar:DrawPing";

                Exception ex = new Exception( sMsg );
                OnExceptionMessage( ex );
            }

        }// end DrawPing


        #region reactive functions

        /// <summary>
        /// Do layout for sonar - call resize
        /// </summary>
        /// <param name="e">Layout args</param>
        protected override void OnLayout( LayoutEventArgs e )
        {
            // A zero-sized control, such as a minimised one, is ignored so the bitmaps are never
            // rebuilt at zero size.
            if( Width > 0 && Height > 0 )
            {
                lock( myThreadSync )
                {
                    // Layout passes that leave the size unchanged do not rebuild the back buffer,
                    // so the trace survives them.
                    if ( myBmpYin.Width != Width || myBmpYin.Height != Height )
                    {
                        // Captured before DoResize replaces myBmpYin, since AdjustFishX needs the
                        // old width to rescale.
                        int oldWidth = myBmpYin.Width;
                        // this will rebuild the back buffer and resize to the window
                        // size
                        DoResize();

                        DoResizeSonar( oldWidth );
                    }
                }

                // Raised outside the lock, and on every layout with a non-zero size, whether or
                // not a resize happened.
                OnSonarResized();
            }
        }

        /// <summary>
        /// Additional resize functionality for sonar only - the fish icons
        /// </summary>
        /// <param name="prOldWidth"></param>
        protected void DoResizeSonar( int prOldWidth )
        {
            // shift time indications to the new resize size            
            AdjustFishX( prOldWidth, Width );
        }

        #endregion reactive functions

        /// <summary>
        /// Displays text depending on which scope was paused
        /// </summary>
        /// <param name="prGraphicsContext">Context to display to</param>
        /// <param name="prMessage">Message to display</param>
        protected void AnnunciatePaused( Graphics prGraphicsContext, string prMessage )
        {
            // decrease font size until string fits the window width
            SizeF stringSize = new SizeF( 0.0f, 0.0f );

            Color transColor = Color.FromArgb( TRANSLUCENCE_DEPTH, _sounderPalette.TraceText );
            Brush textBrush = new SolidBrush( transColor );
            // Disposed again at the start of the loop; it only ensures tempFont is assigned. If no
            // size down to 10 fits, size 10 is used anyway and locX can go negative.
            Font tempFont = new Font( DEPTH_FONT, DEPTH_FONT_SIZE_LARGE, FontStyle.Bold );

            for ( int s = DEPTH_FONT_SIZE_LARGE; s >= 10; s-- )
            {
                tempFont.Dispose();
                tempFont = new Font( DEPTH_FONT, s, FontStyle.Bold );
                stringSize = prGraphicsContext.MeasureString( prMessage, tempFont );

                if ( stringSize.Width < Width )
                    break;
            }

             // Centres the text. For example, Width 400 and text 120 wide gives locX 140.
             int locX = (Width/2) - ((int)stringSize.Width/2);
             int locY = (Height/2) - ((int)stringSize.Height/2);
            prGraphicsContext.DrawString( prMessage, tempFont, textBrush, locX, locY );
            tempFont.Dispose();
            textBrush.Dispose();
        }

        /// <summary>
        /// Colours in the zoom area for zoom view
        /// </summary>
        /// <param name="prDrawingContext">Context to draw on</param>
        protected void DrawZoomArea( Graphics prDrawingContext )
        {
            Brush brush = new SolidBrush(Color.FromArgb(TRANSLUCENCE_ZOOM,_sounderPalette.TraceText));
            // Height is ZoomBottomY minus ZoomTopY, so the bottom is expected to be at or below
            // the top. The alpha lets the trace show through.
            prDrawingContext.FillRectangle(brush, 0, ZoomTopY, this.Width, ZoomBottomY - ZoomTopY );
            brush.Dispose();
        }

        /// <summary>
        /// Move x locations of fish by prOldWidth / prNewWidth
        /// </summary>
        /// <param name="prOldWidth"></param>
        /// <param name="prNewWidth"></param>
        private void AdjustFishX( int prOldWidth, int prNewWidth )
        {
            // get ratio of figures
            double ratio = prNewWidth / (double)prOldWidth;

            // set each vertical line according to ratio
            foreach ( BottomScope.FishSonar f in myFishVisible )
            {
                // This is the icon's right edge, LocationX plus the full width. For example, old
                // width 400, new width 800, LocationX 380 and icon 20 give 400 scaled to 800, so
                // the new LocationX is 780.
                int fishCentre = f.LocationX + f.Icon.Width;

                int newX = (int)(fishCentre * ratio) - f.Icon.Width;

                f.LocationX = newX;

            }
        }

        /// <summary>
        /// Moves all the fish in the Visible fish buffer to the left one ping.
        /// pixel per second.
        /// </summary>
        private void ProcessFish( ArrayList prFishArray )
        {
            // shift left, then add
            ShiftFishLeft();
            AddFish( prFishArray );
        }

        /// <summary>
        /// Shift each fish left one pixel
        /// </summary>
        private void ShiftFishLeft()
        {
            try
            {           
                // ensure this fish should still be left of the screen
                // -1 step - move 1 left
                for ( int index = 0; index < myFishVisible.Count; index++ )
                {
                    BottomScope.FishSonar f = (BottomScope.FishSonar)myFishVisible[index];

                    // if still partially off screen
                    if ( f.LocationX - SCROLL_STEP_SIZE + f.WidthPixel > 0 )
                    {
                        f.LocationX += SCROLL_STEP_SIZE;
                    }
                    else
                    {
                        // The index steps back so the element shifted into this slot is not
                        // skipped.
                        myFishVisible.RemoveAt( index );
                        index--;
                    }
                }
                
            }
            catch( System.Exception x )
            {
                string sMsg = x.Message;

                sMsg += "\nBottomScopeSonar:ShiftFishLeft";

                Exception ex = new Exception( sMsg );
                OnExceptionMessage( ex );
            }
        }

        /// <summary>
        /// Add the fish to the Visible fish array
        /// </summary>
        private void AddFish( ArrayList prFishArray )
        {
            try
            {                
                foreach ( BottomScope.FishSonar f in prFishArray )
                {
                    // the smaller the value of fish size, the less significant
                    // ie drawn before and more likely to be overwritten by a larger
                    //fish.
                    if ( f.Size >= _fishFilter )
                    {
                        // If the icons failed to load, the list is empty and this index throws.
                        // The catch then reports the error and skips the rest of this batch.
                        if( myFishIcons[f.Size] != null )
                        {
                            f.Icon = (Bitmap)myFishIcons[ f.Size ];
                        }

                        
                        // The icon starts almost entirely on screen at the right edge. A 25-pixel
                        // icon gives x = Width - 24.
                        int x = Width - (int)( f.Icon.Width * 0.96);
                        f.LocationX = x;
                        // ShiftFishLeft uses WidthPixel to decide when the fish has left the
                        // screen.
                        f.WidthPixel = f.Icon.Width;

                        myFishVisible.Add( f );

                        // One alarm is raised per fish added, and only while icons are shown.
                        if ( _showFishIcons )
                            OnFishAlarm( f.Size );
                }
                }
            }
            catch( System.Exception x )
            {
                string sMsg = x.Message;

                sMsg += "\nBottomScopeSonar:AddFish";

                Exception ex = new Exception( sMsg );
                OnExceptionMessage( ex );
            }
        }

        /// <summary>
        /// Draw the fish icons
        /// </summary>
        private void DrawFish()
        {
            int yCoordinate = 0;

            int locX;
            double dep;

            foreach ( BottomScope.FishSonar f in myFishVisible )
            {
                locX = f.LocationX;
                yCoordinate = 0;

                if ( _isZoomView )
                {
                    // In zoom view the depth window from _offsetZoom to _offsetZoom + _rangeZoom
                    // maps linearly onto the height. For example, offset 10, range 20 and depth 15
                    // give 0.25 × Height.
                    if ( f.Depth >= _offsetZoom && f.Depth <= _offsetZoom + _rangeZoom )
                    {                       
                        dep = (f.Depth - _offsetZoom);

                        dep /= _rangeZoom;
                        dep *= Height;

                        yCoordinate = (int)dep;
                    }
                }
                else
                {
                    if(f.Depth <= _userRange)
                    {
                        yCoordinate = (int)( f.Depth / (double)_userRange * Height );
                    }
                }


                // A result of 0 means the fish is outside the range, so a fish mapping exactly to
                // row 0 is not drawn either.
                if ( yCoordinate != 0 )
                {
                    // The icon is centred vertically on the depth and drawn unscaled onto
                    // pre-visible only.
                    yCoordinate -= f.Icon.Height / 2;
                    myGrxGdiPreVisible.DrawImageUnscaled( f.Icon, locX, yCoordinate );
                }
            }
        }


        /// <summary>
        /// Loads fish icons of fish size 0-2
        /// </summary>
        private void LoadFishIcons()
        {
            string resourceName;
            string path = AppSettingsHelper.ImageResourceBasePath;

            // The list index must equal the fish size, so icons load in size order, for example
            // path + ".FishIcons.FishSize0.gif".
            for ( int fish = 0; fish<=FISH_SIZE_MAX; fish++ )
            {
                resourceName = string.Format( "{0}.FishIcons.FishSize{1}.gif", path, fish );
                Bitmap fishBitmap = ImageLoader.IL.GetBitmap( resourceName );

                if( fishBitmap != null )
                {
                    myFishIcons.Add( fishBitmap );
                }
                else
                {
                    // Any missing icon empties the list, so a partial set, whose indexes would not
                    // match sizes, is never kept.
                    myFishIcons.Clear();
                    TraceMessageEventArgs args;                    
                    args = new TraceMessageEventArgs( System.Diagnostics.TraceLevel.Warning, "Fish icon not found: "+resourceName );
                    OnTraceMessage( args );
                    break;
                }
            }
        }

        /// <summary>
        /// Draw thecolour indicators used as the palette
        /// </summary>
        private void DrawColorBar(Graphics drawingContext_)
        {
            int pixelY = 0;

            Point start = new Point(0, pixelY);
            Point end = new Point(COLOR_BAR_WIDTH, pixelY);

            int paletteSize = GetPaletteSize();
            // There are paletteSize + 1 bands, each hPix + 1 rows tall because of the <= test,
            // stacked from the top with the highest colour index first.
            int hPix = Height / (paletteSize + 1);



            for (int count = paletteSize+1; count > 0; count--)
            {
                int col;
                // In 8-colour mode only odd indexes are used. For example, with paletteSize 7,
                // count runs from 8 down to 1, giving 15, 13 and so on down to 1. GetColor returns
                // color1 for anything above 17.
                if( _is8Color )
                    col = (count*2) - 1;
                else
                    col = count;

                Pen pen = new Pen( _sounderPalette.GetColor( col ) );

                for (int counti = 0; counti <= hPix; counti++)
                {

                    drawingContext_.DrawLine(pen, start, end);
                    pixelY++;
                    start.Y = pixelY;
                    end.Y = pixelY;
                }
                pen.Dispose();
            }   
        }

		/// <summary>
		/// Returns pre-visible already holding the back buffer shifted by SCROLL_STEP_SIZE, ready
		/// for the new ping column.
		/// </summary>
		private Graphics GetCurrentDrawingContext()
        {
            // Copy the Yin hdc to the pre-visible
            // Do any overlays on pre-visible
            // Copy to the visible hdc
            // Invalidate (control will then render to itself on WM_Paint)

            // backbuffer should be scrolled to correct amount (-1 pixels here)
            DoBitBlt(myGrxGdiYin, myGrxGdiPreVisible, SCROLL_STEP_SIZE);

            return myGrxGdiPreVisible;

        }
        #endregion


    }
}
