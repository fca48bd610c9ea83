#region Using Directives

using System;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Extended;
using System.Windows.Forms;
using System.Runtime.CompilerServices;

using Torrimex.Toolkit.LanguageTranslation;

#endregion Using Directives

namespace Torrimex.Obdatra.Applications.Sounder
{
	/// <summary>
	/// BottomScope has the responsibility for displaying the sounder depths.
	/// </summary>
	public class BottomScope : System.Windows.Forms.UserControl
	{
		#region Inner Classes
		
		/// <summary>
		/// Inner class GainChangedEventArgs.  This class defines the arguments passed to the event.
		/// </summary>
		public class GainChangedEventArgs : System.EventArgs
		{
			#region Public Contants

			/// <summary>Contains the changed gain value.</summary>
			public readonly int gain;
			
			/// <summary>Contains whether the depth source is mixed.</summary>
			public readonly bool isMixedFrequency;

			/// <summary>Contains the transceiver frequency.</summary>
			public readonly int frequency;

			#endregion Public Constants

			/// <summary>
			/// Constructor, Needs a value to initialize it.
			/// </summary>
			/// <param name="gain">New gain value</param>
			public GainChangedEventArgs(int gain, bool isMixedFrequency, int frequency)
			{
				this.gain = gain;
				this.isMixedFrequency = isMixedFrequency;
				this.frequency = frequency;
			}
			
		} //End inner class GainChangedEventArgs
		
		/// <summary>
		/// Inner class ThresholdChangedEventArgs.  This class defines the arguments passed to the event.
		/// </summary>
		public class ThresholdChangedEventArgs : System.EventArgs
		{
			#region Public Contants

			/// <summary>Contains the changed threshold value.</summary>
			public readonly int threshold;
			
			/// <summary>Contains whether the depth source is mixed.</summary>
			public readonly bool isMixedFrequency;

			/// <summary>Contains the transceiver frequency.</summary>
			public readonly int frequency;

			#endregion Public Constants

			/// <summary>
			/// Constructor, Needs a value to initialize it.
			/// </summary>
			/// <param name="threshold">Threshold value</param>
			public ThresholdChangedEventArgs(int threshold, bool isMixedFrequency, int frequency)
			{
				this.threshold = threshold;
				this.isMixedFrequency = isMixedFrequency;
				this.frequency = frequency;
			}
			
		} //End inner class ThresholdChangedEventArgs
		
		/// <summary>
		/// Inner class DepthLineMovedEventArgs.  This class defines the arguments passed to the event.
		/// </summary>
		public class DepthLineMovedEventArgs : System.EventArgs
		{
			#region Public Contants

			/// <summary>Contains the Y coordinated inside the control.</summary>
			public readonly int locationY;
			
			#endregion Public Constants

			/// <summary>
			/// Constructor, Needs a value to initialize it.
			/// </summary>
			/// <param name="locationY">Contains the Y coordinated inside the control.</param>
			public DepthLineMovedEventArgs(int locationY)
			{
				this.locationY = locationY;
			}
			
		} //End inner class DepthLineMovedEventArgs
		
		/// <summary>
		/// Inner class.  This class defines the arguments passed to the event.
		/// </summary>
		public class TraceMessageEventArgs : System.EventArgs
		{
			#region Public Contants

			public readonly TraceLevel traceLevel;
			
			#endregion Public Constants

			#region Public Attributes
			public string message;
			#endregion Public Attributes

			/// <summary>
			/// Constructor, Needs a value to initialize it.
			/// </summary>
			/// <param name="prMessage"></param>
			public TraceMessageEventArgs(TraceLevel prTraceLevel, string prMessage)
			{
				this.message = prMessage;
				this.traceLevel = prTraceLevel;
			}
			
		} //End inner class TraceMessageEventArgs
		
		/// <summary>
		/// Define the data structure of the gain scale
		/// </summary>
		public class GainCell 
		{
			public int upperLimit;
			public Color color;
			
			public GainCell() {}
		} // End inner class GainCell
		
		/// <summary>
		/// Fish information to draw
		/// </summary>
		public class FishSonar 
		{
			private Bitmap _icon;
			private int _depth;
			private int _widthPixel;
			private int _size;
			private int _locationX;

			#region Public Methods
			
			/// <summary>
			/// Icon of fish image to be displayed on sounder screen
			/// </summary>
			public Bitmap Icon
			{
				get { return _icon; }
				set	{ _icon = value; }
			}
			
			/// <summary>
			/// Depth of fish image to be displayed on sounder screen
			/// </summary>
			public int Depth
			{
				get { return _depth;}
				set	{ _depth = value; }
			}
			
			/// <summary>
			/// Width of fish image to be displayed on sounder screen
			/// </summary>
			public int WidthPixel
			{
				get { return _widthPixel;}
				set { _widthPixel = value; }
			}
			
			/// <summary>
			/// Size of fish image to be displayed on sounder screen
			/// </summary>
			public int Size
			{
				get	{ return _size;	}
				set	{ _size = value; }
			}

			/// <summary>
			/// X coordination to be displayed on sounder screen
			/// </summary>
			public int LocationX
			{
				get { return _locationX; }
				set	{ _locationX = value; }
			}
		
			#endregion Public Methods
		} // End inner class FishSonar
		
		#endregion Inner Classes

	  #region Constants

		protected const double AMPLITUDE_MAX = 255.0;
		protected const double BOTTOM_LOCK_RENDER_OFFSET = 0.75;
		protected const double DISPLAY_GAIN_TOP = 0.8;
		protected const double THRESHOLD_MAX = 0.75;
		protected const double THRESHOLD_UNIT_OF_CHANGE = 0.01;
		protected const double GAIN_RANGE = 48.0;
		protected const int COLOR_BAR_WIDTH = 7;
		protected const int DEPTH_LINE_WIDTH = 3;
		private   const int DEVICE_RANGE_FACTOR = 1;
		protected const double USER_GAIN_MAX = 20.0;
		protected const int LINE_WIDTH = 1;
		protected const int PALETTE_8 = 8;
		protected const int PALETTE_16 = 16;
		protected const string DEPTH_FONT = "Microsoft Sans Serif";
		protected const int NOISE_FLOOR_FUDGE_FACTOR = 3;
		protected const int RANGE_FONT_SIZE = 12;
		protected const int DEPTH_FONT_SIZE_SMALL = 22;
		protected const int DEPTH_FONT_SIZE_LARGE = 44;	
		protected const int DEPTH_VALUE_CLEARANCE = 4;
		protected const int RANGE_SCALE_LEFT = 10;
		protected const int RANGE_SCALE_LINE_LENGTH = 10;
		protected const int RANGE_SCALE_WIDTH = 10;
		protected const int RECTANGLE_RADIUS = 10;
		protected const int SCROLL_STEP_SIZE = -1;
		protected const int TRANSLUCENCE_DEPTH = 150;
		protected const int TRANSLUCENCE_ZOOM = 99;
		protected const int UNITS_FONT_SIZE_SMALL = 10;
		protected const int UNITS_FONT_SIZE_LARGE = 18;
		protected double[] RANGE_SCALE = {0.25, 0.50, 0.75};

		#endregion Constants

		#region Protected Attributes

		protected ArrayList myFishVisible;
		protected int[] myColorIndexes;
		protected Pen[] myPens;
		protected Pen myPenBackground;
		protected Pen myPenLeastAmplitude;
		protected int myDepthLineY;
		protected int myFrequency;
		protected bool myIsMixedFrequency;
		protected bool myIsYin = true;
		protected bool myIsZoomView = true;
		protected int myOldWidth = 500;
		protected int myThreshold;
		protected bool myMovingDepthLine;
		protected string myName;
		protected double[] myGainMinSteps;
		protected double[] myGainMaxSteps;
		
		protected double myCalculatedGainMax;
		protected double myCalculatedGainMin;
		protected object myThreadSync = new object();
		
		protected double myGainAreaPixelWidth;
		protected double myGainMaxPixel;
		protected int myPreviousUpperLimit;
		protected readonly string NO_BOTTOM = LT.NoValue;
		protected Pen myPenDatum;
		protected Bitmap myBmpYin;
		protected Bitmap myBmpPreVisible;
		protected Graphics myGrxYin;
		protected Graphics myGrxPreVisible;

		/// <summary>GDI Device Content bitmap handle for the 'Yin' Surface</summary>
		protected IntPtr myDCBmpYin;

		/// <summary>GDI Device Content bitmap handle for 'Pre Visible' surface. </summary>
		protected IntPtr myDCBmpPreVisible;

		/// <summary>GDI Device Content handle for the 'Yin' Surface</summary>
		protected IntPtr myGdiMemDCYin;
		
		/// <summary>GDI device content handle for 'Pre Visible' surface.
		/// the device handle is drawn to offscreen when we know the
		/// sounder is about to render its image.  myGDIMemDCPreVisible
		/// is blitted back to the screen when OnPaint() is called internally
		/// by base Application.NET code.</summary>
		protected IntPtr myGdiMemDCPreVisible;
		/// <summary>Upon object destruction, we have to clean up after
		/// using GDI to create device-dependent bitmaps.  This handle
		/// is used to restore original state.</summary>
		protected IntPtr myOldGdiMemDCYin;

		/// <summary>Upon object destruction, we have to clean up after
		/// using GDI to create device-dependent bitmaps.  This handle
		/// is used to restore original state.</summary>
		protected IntPtr myOldGdiMemDCPreVisible;
		protected Graphics myGrxGdiYin;
		protected Graphics myGrxGdiPreVisible;

		protected SounderPalette _sounderPalette;
		protected bool _isAutoCruising;
		protected bool _isModeNoData;
		protected bool _isZoomView;
		protected bool _is8Color;
		protected bool _isSimulation;
		protected bool _doRangeChange;
		protected bool _showRange;
		protected bool _showDepthLine;
		protected bool _showDepthValue;
		protected bool _showZoomArea;
		protected bool _depthValueIsLarge;
		private   int _paintCount;

		#endregion Protected Attributes
		
		#region Events and Delegates
		#region Method Delegates
		public delegate void ExceptionMessageDelegate(object sender, Exception e);
		#region Method Definitions
		#endregion Method Definitions
		#endregion Method Delegates
		#region Method Delegates
		public delegate void TraceMessageDelegate(object sender, TraceMessageEventArgs e);
		#region Method Definitions
		#endregion Method Definitions
		#endregion Method Delegates
		#region Method Delegates
		public delegate void GainChangedDelegate(object sender, GainChangedEventArgs e);
		#region Method Definitions
		#endregion Method Definitions
		#endregion Method Delegates
		#region Method Delegates
		public delegate void ThresholdChangedDelegate(object sender, ThresholdChangedEventArgs e);
		#region Method Definitions
		#endregion Method Definitions
		#endregion Method Delegates
		#region Method Delegates
		public delegate void DepthLineMovedDelegate(object sender, DepthLineMovedEventArgs e);
		#region Method Definitions
		#endregion Method Definitions
		#endregion Method Delegates
		#region Method Delegates
		public delegate void DepthNewDelegate(object sender, DepthLineMovedEventArgs e);
		#region Method Definitions
		#endregion Method Definitions
		#endregion Method Delegates
		#region Method Delegates
		public delegate void MouseMovedDelegate(object sender, MouseEventArgs e);
		#region Method Definitions
		#endregion Method Definitions
		#endregion Method Delegates
		#endregion Events and Delegates
		
		#region Public Properties

		/// <summary>The SounderPalette object should be provided before first use.
		/// This object holds the color palette for displaying returned sound.</summary>		
		public SounderPalette SounderPalette
		{
			set  
			{
				_sounderPalette = value;
				// SetColors must run before BuildGainCells, and the palette must be set before any
				// drawing, because both methods use _sounderPalette.
				SetColors();
				BuildGainCells();
			}
		}
		/// <summary>Sets the color palette we are to use.  The default is black palette.</summary>		
		public string ColorPalette
		{
			get { return _colorPalette; }
			set { _colorPalette = value; }
		}
		protected string _colorPalette = "black";

		/// <summary>Sound gain, between 0-20.  Gain value fires the GainChanged
		/// event.</summary>
		public int Gain
		{
			get { return (int)_gain; }
			set  
			{ 
				SetGain(value, true);
			}
		}
		/// <summary>Sound gain, between 0-20.  This value does not fire the
		/// gain changed event.</summary>
		public int GainNoChangeEvent
		{
			get { return (int)_gain; }
			set  
			{ 
				SetGain(value, false);
			}
		}
		protected double _gain = 10.0;

		public bool IsAutoCruising 
		{ 
			get{ return _isAutoCruising;}
			set 
			{ 
				if (value)
				{
					IsAutoFishing = false;
				}
				_isAutoCruising = value ; 
			} 
		}

		/// <summary>IsMixedFrequency is a 'get/set' member that allows the value of
		/// myIsMixedFrequency to be queried and set.  Note that, this does not update the 
		/// rest of the control.  It merely allows an external user of BottomScope to remember
		/// 'dual frequency' mode.</summary>
		public bool IsMixedFrequency 
		{ 
			get{ return myIsMixedFrequency;}
			set{ myIsMixedFrequency = value ; } 
		}

		/// <summary>IsModeNoData allows an external user of BottomScope to remember
		/// 'no conversations with sounder' mode.  Note, no BottomScope interlal logic
		/// or painting are affected by IsModeNoData.</summary>
		public bool IsModeNoData 
		{ 
			get{ return _isModeNoData;}
			set{ _isModeNoData = value ; } 
		}
		protected bool _isAutoFishing = true;
		
		/// <summary>IsAutoFishing mode</summary>
		public bool IsAutoFishing 
		{ 
			get{ return _isAutoFishing;}
			set 
			{ 
				if (value)
				{
					IsAutoCruising = false;
				}
				_isAutoFishing = value; 
			} 
		}

		/// <summary>Get/set whether we should display a zoomed view and Range Scale Calibration.</summary>
		public bool IsZoomView 
		{ 
			get{ return _isZoomView;}
			set{ _isZoomView = value ; } 
		}

		/// <summary>Get/set the range of ping data displayed.</summary>
		public double RangeChangeRatio 
		{ 
			get{ return _rangeChangeRatio;}
			set
			{_rangeChangeRatio = value;
				_doRangeChange = true;}
		}
		protected double _rangeChangeRatio = 1.0;

		/// <summary>Get/set whether to use 8 color.  16 color is default.</summary>
		public bool Is8Color 
		{ 
			get{ return _is8Color;}
			set
			{
				_is8Color = value;
				BuildGainCells();}
		}
		/// <summary>Get/set whether this is a simulation, in which case the display
		/// indicates this.</summary>
		public bool IsSimulation 
		{ 
			get{ return _isSimulation;}
			set{ _isSimulation = value ; }
		}
		/// <summary>Get/set whether we need to change our display's range in terms of
		/// pixels/meter.</summary> 
		public bool DoRangeChange 
		{ 
			get{ return _doRangeChange;}
			set{ _doRangeChange = value ; }
		}
		/// <summary>Get/set whether we are to show the range indicator.</summary>
		public bool ShowRange 
		{ 
			get{ return _showRange;}
			set{ _showRange = value ; }
		}
		/// <summary>Get/set whether we are to show the user-adjustable depth line.</summary>
		public bool ShowDepthLine 
		{ 
			get{ return _showDepthLine;}
			set{ _showDepthLine = value ; }
		}
		/// <summary>Get/set whether we are to show the depth value on the screen.</summary>
		public bool ShowDepthValue 
		{ 
			get{ return _showDepthValue;}
			set{ _showDepthValue = value ; }
		}
		/// <summary>Get/set whether we are to show the zoom area if we are in zoom view.</summary>
		public bool ShowZoomArea 
		{ 
			get{ return _showZoomArea;}
			set{ _showZoomArea = value; }
		}
		/// <summary>Get/set whether the big depth area is shown.</summary>
		public bool DepthValueIsLarge 
		{ 
			get{ return _depthValueIsLarge;}
			set{ _depthValueIsLarge = value ; }
		}
		/// <summary>Get/set the threshold value.</summary>
		public int Threshold
		{
			get { return (int)Math.Round(_threshold * 100); }
			set  
			{ 
				// Setting Threshold stores the value as a fraction (value / 100) and recomputes
				// the amplitude threshold against the current gain. It raises no ThresholdChanged
				// event.
				if ((value / 100.0) != _threshold)
				{
					_threshold = value / 100.0;
				}
				myThreshold = CalculateThreshold(_threshold);
			}
		}
		protected double _threshold;

		/// <summary>Userrange is a 'get/set' member that allows the value of
		/// userrange to be queried and set.  Note that, this does not update the 
		/// rest of the control.  It merely allows an external user of BottomScope to remember
		/// current userrange.  Range will NOT be used in the depth calculation any more.</summary>
		public int Range
		{			
			get{ return _userRange;}
			set{ _userRange = value; } 
		}
		protected int _userRange = 1000;
		/// <summary>Get/set the depth line locationY value.</summary>
		public int DepthLineY
		{
			get { return _depthLineY; }
			set  
			{ 
				_depthLineY = value ;
			}
		}
		protected int _depthLineY;

		/// <summary>Paintcount is a member used for development purposes, only.</summary>
		public int PaintCount
		{
			get { return _paintCount; }
			set { _paintCount = value; }
		}

		/// <summary>MessageNoData is used to set the message displayed when no sounder data
		/// is being received.  The default is "No Sounder Data".</summary>
		public string MessageNoData 
		{ 
			get{ return _messageNoData;}
			set{ _messageNoData = value;} 
		}
		protected string _messageNoData = "No Sounder Data";
		/// <summary>ScaleZoomMin represents the minimum depth of the upper panel of
		/// the "zoom scale" view.</summary>
		public string ScaleZoomMin 
		{ 
			get{ return _scaleZoomMin;}
			set{ _scaleZoomMin = value; } 
		}
		/// <summary>ScaleZoomMax represents the maximum depth of the zoom scale view.</summary>
		public string ScaleZoomMax 
		{ 
			get{ return _scaleZoomMax;}
			set
			{
				_scaleZoomMax = value ;
				myIsZoomView = 
					(Convert.ToDouble(_scaleZoomMax) < 0) ? false : true; 
			}
		}
		/// <summary>ScaleZoomCenter represents the center depth of the upper panel of
		/// the "zoom scale" view.</summary>
		public string ScaleZoomCenter 
		{ 
			get{ return _scaleZoomCenter;}
			set{ _scaleZoomCenter = value; } 
		}
		/// <summary>Depthvalue is set externally.</summary>
		public string DepthValue 
		{ 
			get{ return _depthValue;}
			set{ _depthValue = value; }
		}
		/// <summary>DepthUnits is set externally.</summary>
		public string DepthUnits 
		{ 
			get{ return _depthUnits;}
			set{ _depthUnits = value; }
		}
		protected string _scaleZoomMin;
		protected string _scaleZoomMax;
		protected string _scaleZoomCenter;
		protected string _depthValue = LT.NoValue;
		protected string _depthUnits = string.Empty;

		public Cursor DefaultCursor
		{
			set { _defaultCursor = value; }
		}
		protected Cursor _defaultCursor;
		
		#endregion Public Properties

		private Container components;

		private ExceptionMessageDelegate exceptionMessageHandler;
	
		private TraceMessageDelegate traceMessageHandler;

		/// <summary>
		/// Constructor, sets up the painting styles, gain steps, pens and drawing surfaces.
		/// </summary>
		public BottomScope()
		{
			InitializeComponent();
			this.SetStyle(ControlStyles.UserPaint, true);
			this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			_paintCount = 0;
			myGainMaxSteps = new double[(int)USER_GAIN_MAX + 1];
			myGainMinSteps = new double[(int)USER_GAIN_MAX + 1];
			InitializeGainMax();
			InitializeGainMin();
			// The pen array is sized with the default 16-colour palette (18 slots), and SetColors
			// fills indexes 1..17.
			myPens = new Pen[GetPaletteSize() + 2];
			// There is one colour index for each amplitude value from 0 to 255.
			myColorIndexes = new int[(int)AMPLITUDE_MAX + 1];
			myPenDatum = new Pen(Color.Black, LINE_WIDTH);
			Graphics screen = this.CreateGraphics();
			myBmpYin = new Bitmap(this.Width, GetBackSurfaceHeight(), screen);
			myGrxYin = Graphics.FromImage(myBmpYin);
			myBmpPreVisible = new Bitmap(this.Width, this.Height, screen);
			myGrxPreVisible = Graphics.FromImage(myBmpPreVisible);
			screen.Dispose();
			BuildBitBltObjects();
		}

		private void InitializeComponent()
		{
			this.Name = "BottomScope";
		}

		private GainChangedDelegate gainChangedHandler;

		private ThresholdChangedDelegate thresholdChangedHandler;

		private DepthLineMovedDelegate depthLineMovedHandler;

		private DepthNewDelegate depthNewHandler;

		private MouseMovedDelegate mouseMovedHandler;
		
		#region Event Handling Methods
		
		/// <summary>Primary entry point into bottom scope display logic.  This
		/// method passes ADC result data to ping data from the sounder subsystem.</summary>
		/// <param name="pingData">ADC data from the sounder subsystem.</param>
		/// <param name="amplitudeMaxADC">Maximum ADC data value in set</param>
		/// <param name="amplitudeNoise">Minumum noise data value in set</param>                
		public virtual void UpdateScope(byte[] pingData, int amplitudeMaxADC,
			int amplitudeNoise, int frequency, bool isMixedFrequency)
		{
		}

		public virtual void UpdateScope(byte[] pingData, ArrayList fishArray, int amplitudeMaxADC,
			int amplitudeNoise, int frequency, bool isMixedFrequency)
		{
		}
		
		#endregion Event Handling Methods

		#region Events

		#region Event: OnExceptionMessage

		/// <summary>Occurs when a method inside BottomScope generates a raises an exception.</summary>
		public event ExceptionMessageDelegate OnExceptionMessageEventHandler
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { exceptionMessageHandler += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { exceptionMessageHandler -= value; }
		}
		
		/// <summary>Raises the OnExceptionMessage event.</summary>
		/// <param name="e">An <c>Exception</c> that contains the event data.</param>
		protected virtual void OnExceptionMessage(Exception e)
		{
			if (exceptionMessageHandler != null)
			{
				// Invoke the delegate(s).
				exceptionMessageHandler(this, e);
			}
		}
		
		#endregion Event: OnExceptionMessage

		#region Event: OnTraceMessage
		
		/// <summary>Occurs when an internal method generates a Trace message.</summary>
		public event TraceMessageDelegate OnTraceMessageEventHandler
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { traceMessageHandler += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { traceMessageHandler -= value; }
		}
		
		/// <summary>Raises the OnTraceMessage event.</summary>
		/// <param name="e">A <c>TraceMessageEventArgs</c> that contains the event data.</param>
		protected virtual void OnTraceMessage(TraceMessageEventArgs e)
		{
			if (traceMessageHandler != null)
			{
				// Invoke the delegate(s).
				traceMessageHandler(this, e);
			}
		}
		
		#endregion Event: OnTraceMessage

		#region Event: OnGainChanged

		/// <summary>Occurs when a calculated sound gain value is recorded.</summary> 
		public event GainChangedDelegate OnGainChangedEventHandler
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { gainChangedHandler += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { gainChangedHandler -= value; }
		}
		
		/// <summary>Raises the GainChanged event.</summary>
		/// <param name="gain">The new gain value.</param>
		protected virtual void OnGainChanged(int gain)
		{
			GainChangedEventArgs e = new GainChangedEventArgs(gain, myIsMixedFrequency, myFrequency);
			if (gainChangedHandler != null)
			{
				// Invoke the delegate(s).
				gainChangedHandler(this, e);
			}
		}
		
		#endregion Event: OnGainChanged

		#region Event: OnThresholdChanged
	
		/// <summary>Occurs when a threshold value is recorded.</summary> 
		public event ThresholdChangedDelegate OnThresholdChangedEventHandler
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { thresholdChangedHandler += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { thresholdChangedHandler -= value; }
		}
		
		/// <summary>Raises the ThresholdChanged event.</summary>
		/// <param name="threshold">The new threshold value.</param>
		protected virtual void OnThresholdChanged(int threshold)
		{
			ThresholdChangedEventArgs e = new ThresholdChangedEventArgs(threshold, myIsMixedFrequency, myFrequency);
			if (thresholdChangedHandler != null)
			{
				// Invoke the delegate(s).
				thresholdChangedHandler(this, e);
			}
		}
		
		#endregion Event: OnThresholdChanged
		
		#region Event: OnDepthLineMoved
		
		/// <summary>OnDepthLineMovedEventHandler allows us to tell outside world
		/// that we need to redraw the depth line based on the Y coordinate passed.</summary>
		public event DepthLineMovedDelegate OnDepthLineMovedEventHandler
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { depthLineMovedHandler += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { depthLineMovedHandler -= value; }
		}
		
		/// <summary>Raises the DepthLineMoved event.</summary>
		/// <param name="locationY">The Y coordinate of the depth line.</param>
		protected virtual void OnDepthLineMoved(int locationY)
		{
			DepthLineMovedEventArgs e = new DepthLineMovedEventArgs(locationY);
			if (depthLineMovedHandler != null)
			{
				// Invoke the delegate(s).
				depthLineMovedHandler(this, e);
			}
		}
		
		#endregion Event: OnDepthLineMoved

		#region Event: OnDepthNew
		
		/// <summary>OnDepthNewEventHandler allows us to tell outside world
		/// that we have a new depth based the Y coordinate passed as
		/// DepthLineMovedEventArgs.locationY</summary>
		public event DepthNewDelegate OnDepthNewEventHandler
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { depthNewHandler += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { depthNewHandler -= value; }
		}
		
		/// <summary>Raises the DepthNew event.</summary>
		/// <param name="locationY">The Y coordinate of the new depth line.</param>
		protected virtual void OnDepthNew(int locationY)
		{
			DepthLineMovedEventArgs e = new DepthLineMovedEventArgs(locationY);
			if (depthNewHandler != null)
			{
				// Invoke the delegate(s).
				depthNewHandler(this, e);
			}
		}
		
		#endregion Event: OnDepthNew

		#region Event: OnMouseMoved
		
		/// <summary>OnMouseMovedEventHandler allows us to tell outside world
		/// that the mouse has moved and its standard event values.</summary>
		public event MouseMovedDelegate OnMouseMovedEventHandler
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { mouseMovedHandler += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { mouseMovedHandler -= value; }
		}
		
		/// <summary>Raises the MouseMoved event.</summary>
		/// <param name="e">A <c>MouseEventArgs</c> that contains the event data.</param>
		protected virtual void OnMouseMoved(MouseEventArgs e)
		{
			if (mouseMovedHandler != null)
			{
				// Invoke the delegate(s).
				mouseMovedHandler(this, e);
			}
		}
		
		#endregion Event: OnMouseMoved

		#endregion Events

	  #region Support Methods
		
		#region DrawRange
		//  Draws range choices, in meters
		public void DrawRange(Graphics drawingContext)
		{
			int locationY = 2;
			string strMin = _scaleZoomMin;
			string strMax = _scaleZoomMax;
			string strCenter = _scaleZoomCenter;
			Font elementFont = new Font(DEPTH_FONT, RANGE_FONT_SIZE, FontStyle.Bold);

			SizeF textSize = drawingContext.MeasureString(strMin, elementFont);
			int locationX = (this.Width -RANGE_SCALE_LEFT) - (int)(textSize.Width);

			Point pointStart = new Point();
			Point pointEnd = new Point();
			Brush brush = new SolidBrush(_sounderPalette.TraceText);
			Pen pen = new Pen(brush, 2);

			// Draw uper limit of range
			drawingContext.DrawString(strMin, elementFont, brush, locationX, 
				locationY);

			// Draw center of range
			textSize = drawingContext.MeasureString(strCenter, elementFont);
			// The centre label sits above the middle of the control in zoom view, and above the
			// three-quarter mark otherwise.
			if (myIsZoomView)
			{
				locationY = (int)(this.Height / 2.0) - (int)textSize.Height - (int)pen.Width;
			}
			else
			{
				locationY = (int)(this.Height * 0.75) - (int)textSize.Height - (int)pen.Width;
			}
			locationX = (this.Width -RANGE_SCALE_LEFT) - (int)(textSize.Width);
			drawingContext.DrawString(strCenter, elementFont, brush, locationX, locationY);

			// Draw bottom limit of range
			textSize = drawingContext.MeasureString(strMax, elementFont);
			locationY = (this.Height - 2) - (int)(textSize.Height);

			locationX = (this.Width -RANGE_SCALE_LEFT )- (int)(textSize.Width);
			drawingContext.DrawString(strMax, elementFont, brush, locationX, 
				locationY);

			
			locationX = this.Width - 2*RANGE_SCALE_LEFT;
			pointStart.X = locationX;
			pointEnd.X = pointStart.X + RANGE_SCALE_LINE_LENGTH;
			
			foreach(double element in RANGE_SCALE)
			{
				locationY = (int)(this.Height * element);
				pointStart.Y = locationY ;
				pointEnd.Y = locationY ;
				drawingContext.DrawLine(pen, pointStart, pointEnd);
			}
			elementFont.Dispose();
			brush.Dispose();
			pen.Dispose();
		}
		#endregion DrawRange

		#region DrawDepthLineMouse
		/// <summary>
		/// Paint repeated depth line using the mouse locationY, during the mouse move.
		/// </summary>
		/// <param name="locationY">Mouse locationY when the mouse is moved</param>
		public void DrawDepthLineMouse(int locationY)
		{
			if (this.Width > 0)
			{
				Brush brush = new SolidBrush(_sounderPalette.DepthMoving);
				Graphics mygr = this.CreateGraphics();
				Bitmap bmp = null;
				Graphics grx = null;
				lock(this)
				{
					try
					{
						// Draws the moving line over a copy of the pre-visible surface. The stored
						// surface is left unchanged, so the line can be redrawn at each new
						// position.
						bmp = new Bitmap(this.Width, this.Height, mygr);
						grx = Graphics.FromImage(bmp);
						DoBitBlt(myGrxGdiPreVisible, grx, 0);
						grx.FillRectangle(brush, 0, locationY,this.Width,DEPTH_LINE_WIDTH);
						mygr.DrawImage(bmp, 0, 0);
						this.Invalidate();
					}
					catch(Exception exp)
					{
						string strMessage = exp.Message;
						strMessage += "\nBottomScope:DrawDepthLineMouse";
						Exception e = new Exception(strMessage);
						this.OnExceptionMessage(e);
					}
					finally
					{
						// null only when making them failed
						if (grx != null) grx.Dispose();
						if (bmp != null) bmp.Dispose();
						mygr.Dispose();
						brush.Dispose();
					}
				}
			}
		}
		#endregion DrawDepthLineMouse

		#region Dispose
		protected override void Dispose(bool disposing)
		{
			if( disposing )
			{
				try
				{
					if (myGrxYin != null)
					{
						myGrxYin.Dispose();
					}
					if (myGrxPreVisible != null)
					{
						myGrxPreVisible.Dispose();
					}
					if (myBmpYin != null)
					{
						myBmpYin.Dispose();
					}
					if (myBmpPreVisible != null)
					{
						myBmpPreVisible.Dispose();
					}
					// The memory DCs and their GDI bitmaps go as in BuildBitBltObjects.
					if (myGrxGdiYin != null)
					{
						Win32Support.SelectObject(myGdiMemDCYin, myOldGdiMemDCYin);
						Win32Support.DeleteDC(myGdiMemDCYin);
						Win32Support.DeleteObject(myDCBmpYin);
						myGrxGdiYin.Dispose();
					}
					if (myGrxGdiPreVisible != null)
					{
						Win32Support.SelectObject(myGdiMemDCPreVisible, myOldGdiMemDCPreVisible);
						Win32Support.DeleteDC(myGdiMemDCPreVisible);
						Win32Support.DeleteObject(myDCBmpPreVisible);
						myGrxGdiPreVisible.Dispose();
					}

					if(components != null)
					{
						components.Dispose();
					}
				}
				catch(Exception exceptionDispose)
				{
					string strMessage = exceptionDispose.Message;
					strMessage += "\nBottomScope:Dispose";
					Exception e1 = new Exception(strMessage);
					this.OnExceptionMessage(e1);
				}
			}
			base.Dispose( disposing );
		}
		#endregion Dispose

		#region OnPaintBackground
		/// <summary>
		/// Left empty on purpose. OnPaint copies the whole surface, so erasing the background first
		/// would only cause flicker.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs pevent)
		{
		}

		#endregion OnPaintBackground
		#region OnPaint
		/// <summary>
		/// This is an entry point to UserControl handling the control update.
		/// It is called when the control is invalidated, e.g. by DrawNoDataIndication().
		/// </summary>
		/// <param name="ePaint">Is automatically given by UserControl interface</param>
		protected override void OnPaint(PaintEventArgs ePaint)
		{
			try
			{
				lock(myThreadSync)
				{
					_paintCount++;
					// Only copies the prepared off-screen surface. All drawing happens elsewhere,
					// under the same myThreadSync lock.
					DoBitBlt(myGrxGdiPreVisible, ePaint.Graphics, 0);
				}
			}
			catch(Exception exOnPaint)
			{
				string strMessage = exOnPaint.Message;
				strMessage += "\nBottomScope:OnPaint";
				Exception e = new Exception(strMessage);
				this.OnExceptionMessage(e);
			}
		}
		#endregion OnPaint
	
		#region DoAutoGain
		/// <summary>
		/// Set proper value for gain.  This function is called byUpdateScope on
		/// ADC data acquisition.
		/// </summary>
		/// <param name="prAmplitudeMaxADC">Max value in the ADC data set</param>
		/// <param name="prAmplitudeNoise">Noise floor value in the ADC data set</param>
		protected void DoAutoGain(int prAmplitudeMaxADC,int prAmplitudeNoise)
		{
			// When a bottom is shown (_depthValue differs from NO_BOTTOM), the noise floor is
			// raised by NOISE_FLOOR_FUDGE_FACTOR (3) before either auto mode uses it.
			int bottomFloor = prAmplitudeNoise; // Initialize to no bottom

			if (_depthValue != NO_BOTTOM)
			{
				bottomFloor += NOISE_FLOOR_FUDGE_FACTOR;
			}

			// The IsAutoCruising and IsAutoFishing setters clear each other when set to true,
			// so at most one of these calls normally runs.
			if (IsAutoCruising) 
			{
				this.AutoGainCruising(prAmplitudeMaxADC, bottomFloor);
			}
			if (IsAutoFishing)
			{
				this.AutoGainFishing(bottomFloor);
			}
		}
		#endregion DoAutoGain

		#region DoResize
		/// <summary>
		/// Recreate gdi memory contents on Resize.
		/// </summary>
		protected virtual void DoResize()
		{
			try
			{
				if (_sounderPalette != null)
				{
					SolidBrush eraseColor;
					Color backgroundColor = _sounderPalette.GetBackgroundColor();
					
					eraseColor = new SolidBrush(backgroundColor);
					
					// Bitmaps cannot be created with zero size, so the surfaces are rebuilt only
					// when the control is visible and has a non-zero size.
					if ((this.Visible) && (this.Width > 0) && (this.Height > 0))
					{
						myGainMaxPixel = (int)(this.Width * DISPLAY_GAIN_TOP);
						
						if (myBmpYin != null)
						{
							myBmpYin.Dispose();
						}
						if (myBmpPreVisible != null)
						{
							myBmpPreVisible.Dispose();
						}
						
						if (this.myGrxYin != null)
						{
							this.myGrxYin.Dispose();
						}
						
						if (this.myGrxPreVisible != null)
						{
							this.myGrxPreVisible.Dispose();
						}
						
						Graphics screen = this.CreateGraphics();
						myBmpYin = new Bitmap(this.Width, GetBackSurfaceHeight(), screen);
						myGrxYin = Graphics.FromImage(myBmpYin);
					
						myBmpPreVisible = new Bitmap(this.Width, this.Height, screen);
						myGrxPreVisible = Graphics.FromImage(myBmpPreVisible);
						screen.Dispose();
                    
						myGrxYin.FillRectangle(eraseColor, 0, 0, this.Width, GetBackSurfaceHeight());
						myGrxPreVisible.FillRectangle(eraseColor, 0, 0, this.Width, this.Height);

						// Must run after the new bitmaps exist, because it takes GDI copies of
						// myBmpYin and myBmpPreVisible.
						this.BuildBitBltObjects();
						
						if (_isModeNoData)
						{
							DrawNoDataIndication();									
						}
						else
						{
							this.Invalidate();
						}
					}
					eraseColor.Dispose();
				}
			}
			catch (Exception exceptionResize)
			{
				string strMessage = exceptionResize.Message;
				strMessage += "\nBottomScope:DoResize";
				Exception e = new Exception(strMessage);
				this.OnExceptionMessage(e);
				// After a failed rebuild, the surfaces are set to null. Code that uses them
				// afterwards has to expect null.
				myBmpYin = null;
				myGrxYin = null;
				myBmpPreVisible = null;
				myGrxPreVisible = null;
				myGrxGdiYin = null;
				myGrxGdiPreVisible = null;
			}
		}
		#endregion DoResize

		#region DrawSimulation
		/// <summary>
		/// Adds the word 'Simulation' to the bottom scope display to indicate
		/// to the user that sounder data is being simulated by the software.  This
		/// is useful for training and demo purposes.
		/// </summary>
		/// <param name="drawingContext">Is automatically given by this.CreateGraphics() method.</param>
		///<returns>void</returns> 
		protected void DrawSimulation(Graphics drawingContext)
		{
			string	simulationString = "Simulation";
			PointF drawingPoint =
				new PointF(this.Width / 2,
				this.Height / 2);
			StringFormat stringFormat = new StringFormat();
			stringFormat.Alignment = StringAlignment.Center;
			stringFormat.LineAlignment = StringAlignment.Center;
			Font elementFont = new Font("Tahoma", 12, FontStyle.Bold);
			drawingContext.MeasureString(simulationString, elementFont);
            
			Brush brush = new SolidBrush(Color.Beige);
			drawingContext.DrawString(simulationString, elementFont, brush, drawingPoint, stringFormat);
			stringFormat.Dispose();
			elementFont.Dispose();
			brush.Dispose();
		}
		#endregion DrawSimulation

		#region DrawDepthLinePing
		/// <summary>
		/// Draw depth line
		/// </summary>
		/// <param name="drawingContext">Is automatically given by this.CreateGraphics() method.</param>
		protected void DrawDepthLinePing(Graphics drawingContext)
		{
			Pen pen = new Pen(_sounderPalette.DepthBorder, LINE_WIDTH);
			Point pointStart = new Point(0, _depthLineY);
			Point pointEnd = new Point(this.Width, _depthLineY);
			drawingContext.DrawLine(pen, pointStart, pointEnd);

			// fill the rest with deep colour			
			pen.Color = _sounderPalette.Depth;
			pointStart.Y = _depthLineY + 1;
			pointEnd.Y = _depthLineY + 1;
			drawingContext.DrawLine(pen, pointStart, pointEnd);

			pen.Color = _sounderPalette.DepthBorder;
			pointStart.Y = _depthLineY + 2;
			pointEnd.Y = _depthLineY + 2;
			drawingContext.DrawLine(pen, pointStart, pointEnd);
			pen.Dispose();
		}
		#endregion DrawDepthLinePing

		#region DrawDepthValue
		/// <summary>
		/// Draw value of depth
		/// </summary>
		/// <param name="prDrawingContext">
		/// Is automatically given by this.CreateGraphics() method
		/// </param>
		/// <param name="prDrawBackground">
		/// Is used to draw depth item background.  This is useful
		/// to prevent the depth background from obsfucating displayed
		/// sounder info when depth value is very large vertically.  If 
		/// obsfuscation occurs, we lose the "bottom" of the returned sound.
		/// </param>
		/// 
		/// <exception>n/a</exception>
		/// <returns>void</returns> 
		protected void DrawDepthValue(Graphics prDrawingContext, bool prDrawBackground)
		{
			int depthFontSize;
			int unitsFontSize;
			Font depthFont;
			Font unitsFont;
			int locationX, locationY;
			SizeF depthTextSize, unitsTextSize;
			Brush depthTextBrush  = new SolidBrush(_sounderPalette.TraceText);
			Brush backgroundBrush;
			FontFamily fontFamily = new FontFamily(DEPTH_FONT);
				
			if (_depthValueIsLarge)
			{ 
				depthFontSize = DEPTH_FONT_SIZE_LARGE;
				unitsFontSize = UNITS_FONT_SIZE_LARGE;
			}
			else
			{ 
				depthFontSize = DEPTH_FONT_SIZE_SMALL;
				unitsFontSize = UNITS_FONT_SIZE_SMALL;
			}
			depthFont  = new Font(DEPTH_FONT, depthFontSize,
				FontStyle.Bold);
			unitsFont  = new Font(DEPTH_FONT, unitsFontSize,
				FontStyle.Bold);

			depthTextSize = prDrawingContext.MeasureString(_depthValue, depthFont);

			//If the strind is larger than the control, get a smaller font
			if (depthTextSize.Width + DEPTH_VALUE_CLEARANCE > this.Width && depthFontSize == DEPTH_FONT_SIZE_LARGE) 
			{
				depthFont.Dispose();
				unitsFont.Dispose();
				depthFont = new Font(DEPTH_FONT, DEPTH_FONT_SIZE_SMALL, FontStyle.Bold);
				unitsFont = new Font(DEPTH_FONT, UNITS_FONT_SIZE_SMALL, FontStyle.Bold);
				depthTextSize = prDrawingContext.MeasureString(_depthValue, depthFont);
			}
			//Derive the distance from the baseline r.e. the size of the font.
			int metricCorrection = (int)((fontFamily.GetCellDescent(unitsFont.Style) * unitsFont.Size)/fontFamily.GetEmHeight(unitsFont.Style));

			unitsTextSize = prDrawingContext.MeasureString(_depthUnits, unitsFont);
			if (prDrawBackground)
			{
				ExtendedGraphics extGraphics = new ExtendedGraphics(prDrawingContext);
				locationX = DEPTH_VALUE_CLEARANCE;
				locationY = (this.Height - (int)depthTextSize.Height - (int)unitsTextSize.Height);

				// Show the brush a bit of transparency behind the numbers.
				backgroundBrush = new SolidBrush(Color.FromArgb(TRANSLUCENCE_DEPTH,_sounderPalette.TraceText));
			
				// Draw the depth;
				depthTextBrush.Dispose();
				depthTextBrush = new SolidBrush(_sounderPalette.TraceBackground);
				int heightBackground = ((int)depthTextSize.Height + (int)unitsTextSize.Height -DEPTH_VALUE_CLEARANCE);

				extGraphics.FillRoundRectangle(backgroundBrush, locationX, locationY, depthTextSize.Width, heightBackground, RECTANGLE_RADIUS);
				backgroundBrush.Dispose();
			}
			locationX = DEPTH_VALUE_CLEARANCE*2;
			locationY = (this.Height - (int)unitsTextSize.Height - DEPTH_VALUE_CLEARANCE - metricCorrection);
			prDrawingContext.DrawString(_depthUnits, unitsFont, 
				depthTextBrush, locationX, locationY);
			locationX = DEPTH_VALUE_CLEARANCE;
			locationY = (this.Height - (int)depthTextSize.Height - (int)unitsTextSize.Height);
			prDrawingContext.DrawString(_depthValue, depthFont, 
				depthTextBrush, locationX, locationY);
			depthFont.Dispose();
			unitsFont.Dispose();
			depthTextBrush.Dispose();
			fontFamily.Dispose();
		}
		#endregion DrawDepthValue

		#region GetPaletteSize
		protected int GetPaletteSize()
		{
			int paletteSize = (_is8Color) ? PALETTE_8 : PALETTE_16;
			
			return paletteSize;
		}
		#endregion GetPaletteSize

		#region OnMouseMove
		/// <summary>
		/// OnMouseMove specific calculation for depth line movement.
		/// </summary>
		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove (e);
			
			// Tell external that mouse move has occurred.
			OnMouseMoved(e);
			// Dragging the depth line is only possible when the line is shown and zoom view is
			// off. OnMouseDown applies the same condition.
			if (_showDepthLine && (!_isZoomView))
			{
			
				if (e.Y >= 0 && (e.Y < this.Height)) 
				{
					if (HitTest(e.Y))
					{
						this.Cursor = Cursors.HSplit;
					}
					else
					{
						this.Cursor = _defaultCursor;
					}

					// The new position is reported on every move. The final depth is reported
					// once, by OnMouseUp.
					if (myMovingDepthLine)
					{
						_depthLineY = e.Y;
						
						OnDepthLineMoved(_depthLineY);
						
					}
				}
			}
		}
		#endregion OnMouseMove

		#region OnMouseDown
		protected override void OnMouseDown(MouseEventArgs e)
		{
			if (_showDepthLine && (!_isZoomView))
			{
				myMovingDepthLine = HitTest(e.Y);
			}
		}
		#endregion OnMouseDown

		#region OnMouseUp
		protected override void OnMouseUp(MouseEventArgs e)
		{
			if (myMovingDepthLine) 
			{
				// Released outside the control, where moves leave the line alone, the new depth
				// is where the line was last drawn.
				OnDepthNew((e.Y >= 0 && e.Y < this.Height) ? e.Y : _depthLineY);
			}
			
			myMovingDepthLine = false;
		}
		#endregion OnMouseUp

		#region DoBitBlt
		/// <summary>
		/// Copy upper onsceen image (prGrxSource) through prGrxDestination
		/// calling BitBlt().  The width of prGrxSource must be same as the one of
		/// prGrxDestination to copy.
		/// </summary>
		/// <param name="prGrxSource">Source image</param>
		/// <param name="prGrxDestination">Destination</param>
		/// <param name="prDestinationX">X coordinate of destination to write image</param>
		protected void DoBitBlt(Graphics prGrxSource, Graphics prGrxDestination, int prDestinationX)
		{
			DoBitBlt(prGrxSource, prGrxDestination, prDestinationX, this.Width, this.Height);
		}
		protected void DoBitBlt(Graphics prGrxSource, Graphics prGrxDestination, int prDestinationX, int prWidth, int prHeight)
		{
			IntPtr hSrc, hDest;
			// GetHdc locks each Graphics until ReleaseHdc is called. Both handles must be
			// released, in this method, before either Graphics is used again.
			hSrc = prGrxSource.GetHdc();
			hDest = prGrxDestination.GetHdc();
			Win32Support.BitBlt(
				hDest, // hdc
				prDestinationX, 0, //destination
				prWidth, prHeight, // size
				hSrc, // source hdc
				0, 0, // source
                Win32Support.TernaryRasterOperations.SRCCOPY // raster op code
				);
			
			prGrxSource.ReleaseHdc(hSrc);
			prGrxDestination.ReleaseHdc(hDest);

		}
		#endregion DoBitBlt
		protected int GetBackSurfaceHeight()
		{
			return this.Height;
		}
		protected Bitmap GetCurrentBitmap()
		{
			// Copies the GDI surface back into the managed bitmap so the returned Bitmap shows
			// what was drawn there.
			DoBitBlt(myGrxGdiYin, myGrxYin, 0, myBmpYin.Width, myBmpYin.Height);
			return myBmpYin;
		}
		protected void BuildBitBltObjects()
		{
			// Creating graphics or DCs on a disposed control would throw, so the method returns
			// early in that case.
			if (this.IsDisposed)
			{
				return;
			}
            
			try
			{
				if (myGrxGdiYin != null)
				{
					// The original object must be selected back into the memory DC before the DC
					// and the bitmap are deleted, because a bitmap still selected into a DC cannot
					// be freed.
					Win32Support.SelectObject(myGdiMemDCYin, myOldGdiMemDCYin);
					Win32Support.DeleteDC(myGdiMemDCYin);
					Win32Support.DeleteObject(myDCBmpYin);
					myGrxGdiYin.Dispose();
				}
				if (myGrxGdiPreVisible != null)
				{
					Win32Support.SelectObject(myGdiMemDCPreVisible, myOldGdiMemDCPreVisible);
					Win32Support.DeleteDC(myGdiMemDCPreVisible);
					Win32Support.DeleteObject(myDCBmpPreVisible);
					myGrxGdiPreVisible.Dispose();
				}

                Graphics gr = this.CreateGraphics();
				IntPtr hdc = gr.GetHdc();
				
				myGdiMemDCYin = Win32Support.CreateCompatibleDC(hdc);
				// GetHbitmap makes a separate GDI copy of the bitmap. Drawing through myGrxGdiYin
				// therefore does not change myBmpYin until GetCurrentBitmap copies it back.
				myDCBmpYin = myBmpYin.GetHbitmap();
				myOldGdiMemDCYin = Win32Support.SelectObject(myGdiMemDCYin, myDCBmpYin);
				
				myGrxGdiYin = Graphics.FromHdc(myGdiMemDCYin);
				
				gr.ReleaseHdc(hdc);
				gr.Dispose();

				gr = this.CreateGraphics();
                hdc = gr.GetHdc();
				
				myGdiMemDCPreVisible = Win32Support.CreateCompatibleDC(hdc);
				myDCBmpPreVisible = myBmpPreVisible.GetHbitmap();
				myOldGdiMemDCPreVisible = Win32Support.SelectObject(myGdiMemDCPreVisible, myDCBmpPreVisible);
				
				myGrxGdiPreVisible = Graphics.FromHdc(myGdiMemDCPreVisible);
				
				gr.ReleaseHdc(hdc);
				gr.Dispose();
				
			}
			catch(Exception exceptionBuildBitBlt)
			{
				string strMessage = exceptionBuildBitBlt.Message;
				strMessage += "\nBottomScope:BuildBitBltObjects";
				Exception e = new Exception(strMessage);
				this.OnExceptionMessage(e);
			}
		}
		
		#region AutoGainCruising
		/// <summary>Auto gain process for cruising mode</summary>
		/// <param name="prAmplitudeMaxADC">raw ADC from transceiver</param>
		/// <param name="prAmplitudeNoise">raw ADC from transceiver</param>
		protected void AutoGainCruising(int prAmplitudeMaxADC,int prAmplitudeNoise)
		{
			int gain = 0;
			double gainMinThresholdLimit = 0.0;
			int maxGain = 0;
			int bottomGain = 0;

			// maxGain is the highest gain whose scale top is still above the strongest return, so
			// the strongest echo stays below the top colour. For a max ADC of 100 that is gain 14
			// (255 - 10.35 * 14 = 110.1). When no step exceeds the value, for example at exactly
			// 255, maxGain stays 0.
			if(prAmplitudeMaxADC > AMPLITUDE_MAX)
			{
				maxGain = 0;
			}
			else
			{
				for(int counter = (int)USER_GAIN_MAX; counter >= 0; counter-- )
				{
					if( myGainMaxSteps[counter] > prAmplitudeMaxADC )
					{
						maxGain = counter;
						break;
					}
				}
			}

			bottomGain = GainFromNoiseFloor( prAmplitudeNoise );
			// Takes the lower of the two gains, so whichever of the echo peak and the noise floor
			// is more restrictive decides the gain.
			gain = (bottomGain < maxGain) ? bottomGain : maxGain;

			// Assigning Gain raises the GainChanged event and rebuilds the colour map, so it is
			// only done when the value actually differs.
			if (Gain != gain)
			{
				this.Gain = gain;
			}
					
			// Set threshold
			if (_gain == 0.0) 
			{
				// At gain 0 the limit is 207 + threshold * 48. For example, a threshold of 0.25
				// gives 219.
				gainMinThresholdLimit = myGainMinSteps[0] + _threshold*GAIN_RANGE;
			
				// Noise at or above the threshold limit: raise the threshold
				if (prAmplitudeNoise >= gainMinThresholdLimit)
				{
					// Steps by 0.01 up to at most 0.75, which matches THRESHOLD_MAX. Rounding to
					// two places keeps the value on whole hundredths, so the Threshold property
					// (threshold * 100, rounded) reports the step that was just taken.
					if (_threshold <= 0.74)
					{
						_threshold = Math.Round((_threshold + THRESHOLD_UNIT_OF_CHANGE), 2);
						RaiseThresholdChanged(this.Threshold);
					}
				}
				// Noise well below the threshold limit: lower the threshold
				else if ((this.Threshold > 0) &&  (prAmplitudeNoise < gainMinThresholdLimit - 1) && (_threshold > 0))
				{
					_threshold = Math.Round((_threshold - THRESHOLD_UNIT_OF_CHANGE), 2);
					RaiseThresholdChanged(this.Threshold);
				}
					
			}
			else if (_threshold > 0.0)
			{
				_threshold = 0.0;
				RaiseThresholdChanged(this.Threshold);
			} 
			
			
		}
		#endregion AutoGainCruising

		#region AutoGainFishing
		/// <summary>Auto gain process for fishing mode</summary>
		/// <param name="prAmplitudeNoise">Noise floor value</param>
		protected void AutoGainFishing(int prAmplitudeNoise)
		{
			int gain;

			// Fishing mode sets gain from the noise floor only. It ignores the peak amplitude and
			// never touches the threshold.
			gain = this.GainFromNoiseFloor(prAmplitudeNoise);
			
			if (Gain != gain)
			{
				this.Gain = gain;
			}
		}
		#endregion AutoGainFishing

		#region SetSurfaceToBackgroundColor
		/// <summary>
		/// Called by sounder clients only when the user has changed the background
		/// color, and no sounder data have resulted as yet, and therefore the control
		/// has no foreground color painted.  Hence the above message, "No Sounder Data",
		/// is still displayed during this time.
		/// </summary>
		/// <returns>void</returns>
		public void SetSurfacesToBackgroundColor()
		{
			lock(myThreadSync)
			{
				Color backgroundColor = _sounderPalette.GetBackgroundColor();
				SolidBrush eraseColor = new SolidBrush(backgroundColor);
				
				//Default dimensions in pixels
				Graphics clearSurface = Graphics.FromImage(myBmpYin);
				clearSurface.FillRectangle(eraseColor, 0, 0, myBmpYin.Width, myBmpYin.Height);
				clearSurface.Dispose();
				BuildBitBltObjects();
			}
		}
		#endregion SetSurfaceToBackgroundColor

		#region DrawNoDataIndication
		/// <summary>
		/// Draw "No Data" indicator on the screen
		/// </summary>
		public virtual void DrawNoDataIndication()
		{
			int locationX = 8;
			int locationY = 8;
			char[] delimiters = {' '};
			// Each word of the message is drawn on its own line, with the line height taken from
			// the first word.
			string[] strings = _messageNoData.Split(delimiters);

			SetSurfacesToBackgroundColor();
			Graphics graphics = myGrxGdiPreVisible;
			Brush brush = new SolidBrush(Color.Black);
			
			graphics.FillRectangle(brush, 0, 0, myBmpYin.Width, myBmpYin.Height);

			FontFamily fontFamily = new FontFamily(DEPTH_FONT);
			int fontSize = DEPTH_FONT_SIZE_SMALL;
			
			Font elementFont  = new Font(BottomScope.DEPTH_FONT, fontSize,
				FontStyle.Bold);
			//Derive the distance from the baseline r.e. the size of the font.
			Int32 metricCorrection = (Int32)((fontFamily.GetCellDescent(elementFont.Style) * elementFont.Size)/fontFamily.GetEmHeight(elementFont.Style));

			//Get the string size for "**No data**".
			SizeF textSize = graphics.MeasureString(strings[0], elementFont);
			brush = new SolidBrush(Color.Chartreuse);
			foreach(string element in strings)
			{
				graphics.DrawString(element, elementFont, 
					brush, locationX, locationY);

				locationY += (int)(textSize.Height);
			}

			this.Invalidate();
		}
		#endregion DrawNoDataIndication

		#region BuildGainCells
		private void BuildGainCells()
		{
			if (_sounderPalette != null)
			{
				int counter = 0;
				int cellCounter = 0;
				int colorCounter, paletteValue, paletteSize;
				
				paletteSize = this.GetPaletteSize();

				// The order matters here. Gain max/min must be computed before CalculateThreshold,
				// because the threshold is placed inside that min..max range.
				myCalculatedGainMax = this.CalculateGainMax(_gain);
				
				myCalculatedGainMin = myCalculatedGainMax - GAIN_RANGE;
				
				myThreshold = this.CalculateThreshold(this._threshold);
			
				myPreviousUpperLimit = 0; // This is reset for every gain change
				
				// Initialize the map
				for (counter = 1; counter <= paletteSize; counter++)
				{
					paletteValue = (this._is8Color) ? ((counter * 2) - 1) : counter;
					
					_sounderPalette.GetColor(paletteValue);
					
					// Each colour covers GAIN_RANGE / paletteSize amplitude units: 3 with 16
					// colours and 6 with 8 colours. The first colour also takes every amplitude
					// from 0 up to its limit. At gain 10 (min 103.5), colour 1 covers 0..105, and
					// then each further colour covers 3 units up to 151.
					int upperLimit = (int)(myCalculatedGainMin + (GAIN_RANGE / paletteSize) * counter);

					// Final amp value that color matches up to
					int range =  upperLimit - myPreviousUpperLimit; 
					for (colorCounter = 0; colorCounter < range; colorCounter++)
					{
						// The map stores paletteValue (1, 3, ..., 15 with 8 colours), the colours
						// the colour bar shows. These are indexes into myPens and the palette.
						myColorIndexes[cellCounter] = paletteValue;
						cellCounter++;
					}
					myPreviousUpperLimit = upperLimit;
				}
				// Fill the rest of the amplitudes with last color
				paletteValue = this._is8Color ? ((paletteSize + 1) * 2) - 1 : paletteSize + 1;
			
				// myColorIndexes has 256 entries (indexes 0..255). The highest upperLimit is 255,
				// reached at gain 0, so the loop above never writes past the array.
				for (; cellCounter <= BottomScope.AMPLITUDE_MAX; cellCounter++)
				{
					myColorIndexes[cellCounter] = paletteValue;
				}
			}
		}
		#endregion BuildGainCells

		#region CalculateThreshold
		private int CalculateThreshold(double prUserThreshold)	
		{
			int threshold = 0;

			// The threshold is placed as a fraction of the 48-unit window above the gain minimum.
			// For example, at gain 10 and 0.5 the result is (int)(103.5 + 24) = 127.
			threshold = (int)(myCalculatedGainMin + ((myCalculatedGainMax - myCalculatedGainMin) * prUserThreshold));

			return threshold;
		}
		#endregion CalculateThreshold

		#region GainFromNoiseFloor
		/// <summary>
		/// Calculate value of gain from given noise floor
		/// </summary>
		/// <param name="prAmplitudeNoise">Noise floor</param>
		/// <returns>value of gain</returns>
		private int GainFromNoiseFloor(int prAmplitudeNoise)
		{
			int gain = 0;
            
			// if the noise floor is not at the minimum on the scale
			if( prAmplitudeNoise < myGainMinSteps[0] )
			{
				// remember the scale is being used in reverse order
				for( int counter = (int)USER_GAIN_MAX; counter >= 0; counter-- )
				{
					// myGainMinSteps[20] is 0 and the noise here is below 207, so a non-negative
					// noise value always matches before the loop ends.
					if( myGainMinSteps[counter] >= prAmplitudeNoise )
					{
						gain = counter;
						break;
					}
				}
			}
			return gain;
		}
		#endregion GainFromNoiseFloor

		#region RaiseThresholdChanged
		/// <summary>Do everything we need after the threshold has changed.</summary>
		/// <param name="prThreshold">new threshold setting</param>
		private void RaiseThresholdChanged(int prThreshold)
		{
			this.BuildGainCells();
			this.OnThresholdChanged(prThreshold);
		}
		#endregion RaiseThresholdChanged

		#region HitTest
		/// <summary>Determines if the depth line can be moved from this point.</summary>
		///<returns>bool indicates whether the depth line may be moved by the user.</returns>
		private bool HitTest(int locationY)
		{
			// The grab band is DEPTH_LINE_WIDTH + 1 pixels tall (from _depthLineY to _depthLineY +
			// 3, inclusive). This matches the three lines drawn by DrawDepthLinePing.
			if (locationY >= _depthLineY && locationY <= (_depthLineY + BottomScope.DEPTH_LINE_WIDTH))
			{
				return true;
			}

			return false;
		}
		#endregion HitTest

		#region SetColors
		/// <summary>Create pens for the color depiction.</summary>
		private void SetColors()
		{
			this.BackColor = _sounderPalette.TraceBackground;
			// Initialize the pens, all 17 in 8-colour mode too: the colour map fills with index 17

			for (int counter = 1; counter < myPens.Length; counter++)
			{
				myPens[counter] = new Pen(_sounderPalette.GetColor(counter), LINE_WIDTH);
			}
			
			myPenBackground = new Pen(_sounderPalette.GetBackgroundColor(), LINE_WIDTH);
			myPenLeastAmplitude = new Pen(_sounderPalette.GetColor(1), LINE_WIDTH);
		}
		#endregion SetColors

		#region CalculateGainMax
		private double CalculateGainMax(double prUserGain)
		{
			// Maps user gain 0..20 to the top amplitude of the colour scale: 255 - (gain / 20) *
			// (255 - 48). Gain 0 gives 255, gain 10 gives 151.5 and gain 20 gives 48, so a higher
			// gain pulls the scale down toward weaker returns.
			return BottomScope.AMPLITUDE_MAX - ((prUserGain / BottomScope.USER_GAIN_MAX) * (AMPLITUDE_MAX - GAIN_RANGE));
		}
		#endregion CalculateGainMax

		#region InitializeGainMax
		private void InitializeGainMax()
		{
			// Max Gain settings
			for (int counter = 0; counter <= USER_GAIN_MAX; counter++)
			{
				myGainMaxSteps[counter] = this.CalculateGainMax(counter);
			}
		}
		#endregion InitializeGainMax

		#region InitializeGainMin
		private void InitializeGainMin()
		{
			//Min Gain settings
			for( int counter = 0; counter <= USER_GAIN_MAX; counter++)
			{
				// The bottom of each step is always GAIN_RANGE (48) below its top: 207 at gain 0,
				// 103.5 at gain 10 and 0 at gain 20. The values fall as gain rises, so searches
				// over this table run from index 20 down.
				myGainMinSteps[counter] = this.CalculateGainMax(counter) - GAIN_RANGE;
			}
		}
		#endregion InitializeGainMin

		#region SetGain
		/// <summary> Set the sounder's gain to <paramref name="prNewGain"/> in the range
		/// from 0 to 20. 0 is minimum, 20 is maximum.  </summary>
		/// <param name="prNewGain">A <see cref="int"/> that is the new gain setting.</param>
		/// <param name="prRaiseEvent">A <see cref="bool"/> that indicates whether the GainChanged event handler
		///  should be invoked as a result of this operation.</param> 
		/// <returns>void</returns> 
		/// <exception>n/a</exception>
		private void SetGain(int prNewGain, bool prRaiseEvent)
		{
			// The comparison is made on the integer gain, so setting the same value does nothing:
			// no rebuild and no event.
			if ((int)_gain != prNewGain)
			{
				_gain = prNewGain;
				this.BuildGainCells();
					
				if (prRaiseEvent)
				{
					this.OnGainChanged(this.Gain);
				}
			}
		}
		#endregion SetGain
		#endregion Support Methods
    } // End BottomScope
}
