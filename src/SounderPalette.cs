using System;
using System.Drawing;

namespace Torrimex.Obdatra.Applications.Sounder
{
    /// <summary>
    /// Palette class for the sounder
    /// Holds all colours for the sounder display
    /// </summary>
    public class SounderPalette 
    {
        #region variables

        /// Trace colors
        /// Trace colour at the top of the colorbar menu item
        protected Color color1 = Color.Black;
        /// Trace colour next to the top of the colorbar menu item
        protected Color color2 = Color.MediumBlue;
        /// Trace colour in the middle of the colorbar menu item
        protected Color color3 = Color.Blue;
        /// Trace colour in the middle of the colorbar menu item
        protected Color color4 = Color.CornflowerBlue;
        /// Trace colour next to the bottom of the colorbar menu item
        protected Color color5 = Color.LightSteelBlue;
        /// <summary>
        /// color6 to color17 continue the ramp from color1; GetColor reaches them by index 6 to 17.
        /// </summary>
        protected Color color6 = Color.DarkSeaGreen;
        protected Color color7 = Color.LimeGreen;
        protected Color color8 = Color.Lime;
        protected Color color9 = Color.LightGreen;
        protected Color color10 = Color.Yellow;
        protected Color color11 = Color.Gold;
        protected Color color12 = Color.Goldenrod;
        protected Color color13 = Color.Orange;
        protected Color color14 = Color.DarkOrange;
        protected Color color15 = Color.OrangeRed;
        protected Color color16 = Color.Red;
        /// <summary>
        /// The highest index GetColor maps; anything above falls back to color1.
        /// </summary>
        protected Color color17 = Color.Firebrick;
        /// Trace colour at the bottom of the colorbar menu item
        protected Color traceText = Color.White;

        /// Colours relating to scope and splitter
        /// Background of the scope and sonar displays
        protected Color traceBackground = Color.DarkBlue;

        /// Depth numbers drawn in the depthmoving color
        protected Font infoFont = new Font("Microsoft Sans Serif", 12);

        // special features -----------
        /// Colour of the range numbers on the range bar
        protected Font rangeFont = new Font("Microsoft Sans Serif", 12);

        /// <summary>
        /// Each of the three splitter colours is kept separately, although they share the same
        /// default.
        /// </summary>
        protected Color splitterScopesLeft = Color.Red;
        protected Color splitterScopesRight = Color.Red;
        protected Color splitterScopes = Color.Red;

        /// Colour of the depth threshold line
        protected Color lineThreshold = Color.White;
        /// Colour of the maximum gain threshold line
        protected Color lineMaxGain = Color.Firebrick;

        // General features -------------
        /// the depth which moves up and down with the cursor
        protected Color depthMoving = Color.White;
        /// grey depth text drawn in the background
        protected Color depth = Color.Beige;
        /// grey depth text drawn in the background
        protected Color depthBorder = Color.Black;
        /// Depth area background
        protected Color infoBackground = Color.DodgerBlue;
        /// Depth area foreground
        protected Color infoForeground = Color.Beige;
        /// Range bar background
        protected Color rangeBackground = Color.Blue;
        /// Range bar text foreground
        protected Color rangeForeground = Color.White;
        /// Range bar horizontal time lines
        protected Color rangeLineShort = Color.Beige;
        /// Range bar longer horizontal time lines
        protected Color rangeLineLong = Color.Beige;

        /// The colour to return from the GetColor method
        protected Color returnColor;

        #endregion

        /// <summary>
        /// Default Constructor 
        /// </summary>
        public SounderPalette()
        {
        }

        #region properties

        //------------Trace Colors -----------------------
        /// <summary>
        /// Trace colour at the top of the colorbar menu item
        /// </summary>
        public Color TraceColor1
        {
            get
            {
                return color1;
            }
            set
            {
                color1 = value;
            }
        }

        /// <summary>
        /// Trace colour next to the top of the colorbar menu item
        /// </summary>
        public Color TraceColor2
        {
            get
            {
                return color2;
            }
            set
            {
                color2 = value;
            }
        }

        /// <summary>
        /// Trace colour in the middle of the colorbar menu item
        /// </summary>
        public Color TraceColor3
        {
            get
            {
                return color3;
            }
            set
            {
                color3 = value;
            }
        }

        /// <summary>
        /// Trace colour in the middle of the colorbar menu item
        /// </summary>
        public Color TraceColor4
        {
            get
            {
                return color4;
            }
            set
            {
                color4 = value;
            }
        }

        /// <summary>
        /// Trace colour next to the bottom of the colorbar menu item
        /// </summary>
        public Color TraceColor5
        {
            get
            {
                return color5;
            }
            set
            {
                color5 = value;
            }
        }

        /// <summary>
        /// Like the other TraceColor properties, this sets the colour GetColor returns for its
        /// index. Color is a value type, so the palette keeps its own copy.
        /// </summary>
        public Color TraceColor6
        {
            get
            {
                return color6;
            }
            set
            {
                color6 = value;
            }
        }
        public Color TraceColor7
        {
            get
            {
                return color7;
            }
            set
            {
                color7 = value;
            }
        }
        public Color TraceColor8
        {
            get
            {
                return color8;
            }
            set
            {
                color8 = value;
            }
        }
        public Color TraceColor9
        {
            get
            {
                return color9;
            }
            set
            {
                color9 = value;
            }
        }
        public Color TraceColor10
        {
            get
            {
                return color10;
            }
            set
            {
                color10 = value;
            }
        }
        public Color TraceColor11
        {
            get
            {
                return color11;
            }
            set
            {
                color11 = value;
            }
        }
        public Color TraceColor12
        {
            get
            {
                return color12;
            }
            set
            {
                color12 = value;
            }
        }
        public Color TraceColor13
        {
            get
            {
                return color13;
            }
            set
            {
                color13 = value;
            }
        }
        public Color TraceColor14
        {
            get
            {
                return color14;
            }
            set
            {
                color14 = value;
            }
        }
        public Color TraceColor15
        {
            get
            {
                return color15;
            }
            set
            {
                color15 = value;
            }
        }
        public Color TraceColor16
        {
            get
            {
                return color16;
            }
            set
            {
                color16 = value;
            }
        }
        public Color TraceColor17
        {
            get
            {
                return color17;
            }
            set
            {
                color17 = value;
            }
        }

        /// <summary>
        /// Trace colour at the bottom of the colorbar menu item
        /// </summary>
        public Color TraceText
        {
            // Also used, with a translucent alpha, for the paused text and the zoom area fill in
            // the sonar scope.
            get
            {
                return traceText;
            }
            set
            {
                traceText = value;
            }
        }

        //------------Backgrounds, foregrounds and borders 
        /// <summary>
        /// Background of the scope and sonar displays
        /// </summary>
        public Color TraceBackground
        {
            get
            {
                return traceBackground;
            }
            set
            {
                // GetBackgroundColor returns this value too. The sonar scope erases each new ping
                // column with it, so a change affects only columns drawn afterwards; columns
                // already in the back buffer keep the old colour.
                traceBackground = value;
            }
        }

        /// <summary>
        /// color of the whole splitter in scope mode
        /// </summary>
        public Color SplitterScopesLeft
        {
            get
            {
                return splitterScopesLeft;
            }
            set
            {
                splitterScopesLeft = value;
            }
        }
        /// <summary>
        /// color of the whole splitter in scope mode
        /// </summary>
        public Color SplitterScopesRight
        {
            get
            {
                return splitterScopesRight;
            }
            set
            {
                splitterScopesRight = value;
            }
        }

        /// <summary>
        /// color of the whole splitter
        /// </summary>
        public Color SplitterScopes
        {
            get
            {
                return splitterScopes;
            }
            set
            {
                splitterScopes = value;
            }
        }

        //------------General Features

        /// <summary>
        /// the depthmoving which moves up and down with the cursor
        /// </summary>
        public Color DepthMoving
        {
            get
            {
                return depthMoving;
            }
            set
            {
                depthMoving = value;
            }
        }

        /// <summary>
        /// small grey depth text drawn in the background
        /// </summary>
        public Color Depth
        {
            get
            {
                return depth;
            }
            set
            {
                depth = value;
            }
        }
        /// <summary>
        /// small grey depth text drawn in the background
        /// </summary>
        public Color DepthBorder
        {
            get
            {
                return depthBorder;
            }
            set
            {
                depthBorder = value;
            }
        }
        /// <summary>
        /// Depth area background
        /// </summary>
        public Color InfoBackground
        {
            get
            {
                return infoBackground;
            }
            set
            {
                infoBackground = value;
            }
        }

        /// <summary>
        /// Depth text foreground
        /// </summary>
        public Color InfoForeground
        {
            get
            {
                return infoForeground;
            }
            set
            {
                infoForeground = value;
            }
        }

        /// <summary>
        /// Range bar background
        /// </summary>
        public Color RangeBackground
        {
            get
            {
                return rangeBackground;
            }
            set
            {
                rangeBackground = value;
            }
        }

        /// <summary>
        /// Range bar foreground
        /// </summary>
        public Color RangeForeground
        {
            get
            {
                return rangeForeground;
            }
            set
            {
                rangeForeground = value;
            }
        }

        /// <summary>
        /// Range bar short lines
        /// </summary>
        public Color RangeLineShort
        {
            get
            {
                return rangeLineShort;
            }
            set
            {
                rangeLineShort = value;
            }
        }

        /// <summary>
        /// Range bar long lines
        /// </summary>
        public Color RangeLineLong
        {
            get
            {
                return rangeLineLong;
            }
            set
            {
                rangeLineLong = value;
            }
        }

        /// <summary>
        /// Depth Threhold line color
        /// </summary>
        public Color LineThreshold
        {
            get
            {
                return lineThreshold;
            }
            set
            {
                lineThreshold = value;
            }
        }
        /// <summary>
        /// Max Gain line color
        /// </summary>
        public Color LineMaxGain
        {
            get
            {
                return lineMaxGain;
            }
            set
            {
                lineMaxGain = value;
            }
        }

        /// <summary>
        /// Info Font size
        /// </summary>
        public Font InfoFont
        {
            get
            {
                return infoFont;
            }
            set
            {
                // The palette keeps the Font object it is given, not a copy, so disposing it
                // elsewhere affects this palette.
                infoFont = value;
            }
        }

        /// <summary>
        /// Range Font size
        /// </summary>
        public Font RangeFont
        {
            get
            {
                return rangeFont;
            }
            set
            {
                // Same as InfoFont: the given Font object itself is stored.
                rangeFont = value;
            }
        }

        #endregion

        #region private member functions

        /// <summary>
        /// Get the color to return for the sounder palette, identified by interger value
        /// </summary>
        /// <param name="color">The value to match a colour to</param>
        /// <returns>The color specified for the user</returns>
        public Color GetColor(int color)
        {
            // Indexes 1 to 17 map to color1 to color17. Anything else, including 0 and negatives,
            // falls back to color1, so a caller never gets an unset colour.
            switch (color)
            {
                case 1: returnColor = color1;
                    break;
                case 2: returnColor = color2;
                    break;
                case 3: returnColor = color3;
                    break;
                case 4: returnColor = color4;
                    break;
                case 5: returnColor = color5;
                    break;
                case 6: returnColor = color6;
                    break;
                case 7: returnColor = color7;
                    break;
                case 8: returnColor = color8;
                    break;
                case 9: returnColor = color9;
                    break;
                case 10: returnColor = color10;
                    break;
                case 11: returnColor = color11;
                    break;
                case 12: returnColor = color12;
                    break;
                case 13: returnColor = color13;
                    break;
                case 14: returnColor = color14;
                    break;
                case 15: returnColor = color15;
                    break;
                case 16: returnColor = color16;
                    break;
                case 17: returnColor = color17;
                    break;
                 // An out-of-range index such as 18 from the colour bar ends up here and draws as
                 // color1.
                 default: returnColor = color1;
                    break;
            }

            // The result passes through the returnColor field, which every call overwrites.
            return returnColor;
        }

        /// <summary>
        /// Return the background colour for the sonar display
        /// </summary>
        /// <returns>The colour of the background</returns>
        public Color GetBackgroundColor()
        {
            // Equal to TraceBackground; DrawPing uses it to clear each ping column before the
            // samples above threshold are drawn.
            return traceBackground;
        }

        #endregion
    }
}
