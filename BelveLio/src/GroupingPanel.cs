/*
 * Lays out a column of name and value rows inside a panel and, when Border is set, paints a
 * rounded light-gray frame with an optional title. AddPropertyDisplayRow places each label and
 * control pair below the control it placed last, kept in _prevCtrl, using the pads, margins, width
 * and font fields as they stand at that call, so those need setting before the rows they should
 * affect. OnPaint sizes the title label and draws the outline built by
 * CalculateRoundedRectanglePts. Margin is indexed by the TOP, BOTTOM, LEFT and RIGHT constants.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

namespace BelveLio
{
    public class GroupingPanel : System.Windows.Forms.Panel, IDisposable
    {
        /// <summary>
        /// These four values index _margin, so any array assigned to Margin needs at least four
        /// entries.
        /// </summary>
        public const int TOP = 0;
        public const int BOTTOM = 1;
        public const int LEFT = 2;
        public const int RIGHT = 3;

        bool _border = false;
        bool _centerControls = false;
        bool _isDisposed = false;
        int[] _margin = new int[4];
        /// <summary>
        /// A negative width makes the next row stretch its value control across the space left
        /// after the name, and the width found is stored back here for later rows.
        /// </summary>
        int _valueWid = 115;
        int _rowCounter = 0;
        int _xPad = 5;
        int _yPad = 10;
        int _hite = 12;
        int _interPad = 5;
        /// <summary>
        /// -1 means unset: the first row copies _xPad into it.
        /// </summary>
        int _interPadX = -1;
        /// <summary>
        /// Sums only the value controls' heights; the pads between rows are not counted.
        /// </summary>
        int _cumHite = 0;
        int _initialPad = 20;
        double _radius = 5.0;
        /// <summary>
        /// The next row goes _interPad below this control's bottom; while it is null the row starts
        /// at _initialPad + Margin[TOP]. Setting PrevCtrl lets a caller continue below a control of
        /// its own or start over.
        /// </summary>
        protected Control _prevCtrl = null;
        ContentAlignment _propertyAlign = ContentAlignment.TopCenter;
        Font _font = new Font("Tahoma", 8.0f, FontStyle.Regular);
        private Label _title;

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this._title = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // _title
            // 
            this._title.Text = "";
            this.Controls.Add(this._title);
            this.ResumeLayout(false);
        }

        private System.ComponentModel.IContainer components = null;

        #region Constructor(s) & Destructor
        public GroupingPanel()
        {
            InitializeComponent();
        }

        public GroupingPanel(string title, bool hasBorder) : this()
        {
            _title.Text = title;
            _border = hasBorder;
        }

        /// <summary>
        /// Runs Dispose(false), which skips the components container but still reaches the font
        /// disposal.
        /// </summary>
        ~GroupingPanel()
        {
            this.Dispose(false);
        }
        
        
        #endregion

        #region Public Properties

        public int AccumulatedHite
        {
            get { return _cumHite; }
            set { _cumHite = value; }      
        }
        public bool Border
        {
            get { return _border; }
            set { _border = value; }
        }
        public bool CenterControls
        {
            get { return _centerControls; }
            set { _centerControls = value; }
        }
        public Font CtrlFont
        {
            get { return _font; }
            set { _font = value; }
        }
        public int CtrlHite
        {
            get { return _hite; }
            set { _hite = value; }
        }
        /// <summary>
        /// Reads _prevCtrl without a null check, so at least one row must be added or PrevCtrl set
        /// first.
        /// </summary>
        public int GroupBottom
        {
            get { return _prevCtrl.Bottom + _yPad; }
        }
        public int InitialPad
        {
            get { return _initialPad; }
            set { _initialPad = value; }
        }
        public int InterPad
        {
            get { return _interPad; }
            set { _interPad = value; }
        }
        public int InterPadX
        {
            get { return _interPadX; }
            set { _interPadX = value; }
        }
        public int[] Margin
        {
            get { return _margin; }
            set { _margin = value; }
        }
        public Control PrevCtrl
        {
            get { return _prevCtrl; }
            set { _prevCtrl = value; }
        }
        public ContentAlignment PropertyAlign
        {
            get { return _propertyAlign; }
            set { _propertyAlign = value; }
        }
        public string TitleText
        {
            get { return _title.Text; }
            set { _title.Text = value; }
        }
        public int ValueWidth
        {
            get { return _valueWid; }
            set { _valueWid = value; }
        }
        public int Xpad
        {
            get { return _xPad; }
            set { _xPad = value; }
        }
        public int Ypad
        {
            get { return _yPad; }
            set { _yPad = value; }
        }
        
        #endregion

        #region Public Methods

        public void AddPropertyDisplayRow(string name, Control value)
        {
            int yLoc = 0;
            int xLoc = _xPad + Margin[LEFT]; 
            int nameWidth = 0;
            
            if(_interPadX < 0)
                _interPadX = _xPad;

            Label lable  = new Label();
            lable.TextAlign = _propertyAlign;
            lable.Text = name;
            value.Size = new System.Drawing.Size(_valueWid, _hite);

            Graphics g = CreateGraphics();
            // Measured with _font plus 2 pixels; this width drives the layout even if the loop
            // below later picks a smaller font.
            nameWidth = (int)Math.Ceiling(g.MeasureString(name, _font).Width) + 2;
            if ((_valueWid) < 0)
            {
                // Example: Width 240, nameWidth 60, _xPad 5, _interPadX 5 gives a value 240 - (60
                // + 10 + 5) = 165 wide; _valueWid becomes 165, so later rows take the other
                // branch.
                value.Width = this.Width - (nameWidth + (2 * _xPad) + _interPadX);
                lable.Width = nameWidth;
                _valueWid = value.Width;
            }
            else
            {
                // Uncentered, the label takes the row width left after pads, margins and the
                // value; Width 240, _xPad 5, _interPadX 5, margins 0, _valueWid 115 gives a label
                // 240 - 15 - 115 = 110 wide.
                if (_centerControls)
                {
                    // Example: Width 240, _xPad 5, _valueWid 115, nameWidth 60 gives xLoc (240 -
                    // 185) / 2 = 27 and a label 65 wide, so the value starts at 27 + 65 + 5 = 97.
                    xLoc = (this.Width - ((2 * _xPad) + _valueWid + nameWidth))/2;
                    lable.Width = (nameWidth + _xPad);
                }
                else
                    lable.Width = this.Width - ((2 * _xPad) + _interPadX + (Margin[LEFT] + Margin[RIGHT])) - _valueWid;
            }

            // A row with no name gets a zero-width label; uncentered, its value spans Width - 3 *
            // _xPad instead.
            if (name.Length == 0)
            {
                lable.Width = 0;
                if(!_centerControls)
                value.Size = new System.Drawing.Size((this.Width - (3 * _xPad)), _hite);
            }

            _rowCounter++;
            yLoc = _initialPad + _margin[TOP];

            if (_prevCtrl != null)
                yLoc = _prevCtrl.Bottom + _interPad;
            
            Controls.Add(lable);
            lable.Location = new Point(xLoc, yLoc);
            // Centered, the value sits _xPad right of the label; otherwise it is placed from _xPad
            // plus label width plus _interPadX, which with the earlier example puts it at 120,
            // ending at 235.
            if (_centerControls)
                value.Location = new Point(xLoc + lable.Width + _xPad, yLoc);
            else
                value.Location = new Point(_xPad + lable.Width + _interPadX, yLoc);

            Controls.Add(value);

            // A name wider than its label would wrap onto a line that is not drawn, so it takes a
            // smaller font (Mono's stand-in for Tahoma is wider than the handheld's).
            Font nameFont = _font;
            // Steps down 0.5 pt at a time and stops at the first size that fits or once the size
            // reaches 6 pt, so an 8 pt font that is still too wide tries 7.5, 7 and so on.
            while (nameFont.Size > 6 && g.MeasureString(name, nameFont).Width > lable.Width)
                nameFont = new Font(nameFont.Name, nameFont.Size - 0.5f, nameFont.Style);
            // At least one line high: Mono draws nothing of a line that does not fit.
            lable.Height = Math.Max(_hite, (int)Math.Ceiling(g.MeasureString(name, nameFont).Height));
            lable.Font = nameFont;
            value.Font = _font;
            
            // Recording the value control here is what positions the next row below this one.
            _prevCtrl = value;
            _cumHite += value.Height;
    
            // The value control carries its label in Tag, so a caller holding the control can
            // reach the row's label.
            value.Tag = lable;
            g.Dispose();
        }

        public new void Dispose()
        {
            base.Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected override void Dispose(bool disposing)
        {
            // After the first pass the flag makes later calls do nothing, so the font is disposed
            // only once.
            if (!_isDisposed)
            {
                if (disposing && (components != null))
                {
                    components.Dispose();
                }
                // The font goes after the children that use it (Mono measures their text again
                // while they are removed).
                base.Dispose(disposing);
                _font.Dispose();
            }
            _isDisposed = true;
        }

        #endregion

        #region Protected Methods

        protected override void OnPaint(PaintEventArgs pe)
        {
            Graphics g = null;
            Pen p = null;
            Font fnt = null;

            if (_border)
            {
                g = this.CreateGraphics();
                // Scale factors relative to 96 dpi: 1.0 at 96 dpi, 2.0 at 192 dpi, applied to the
                // title offsets and sizes.
                float dx = g.DpiX/96;
                float dy = g.DpiY/96;

                p = new Pen(Color.LightGray);
                p.Width = 1;

                Rectangle rc = ClientRectangle;
                // Taking one pixel off keeps the right and bottom lines on the last visible column
                // and row instead of just outside the client area.
                rc.Width -= 1;
                rc.Height -= 1;
                rc.Width -= _margin[LEFT] + _margin[RIGHT];
                rc.Height -= _margin[TOP] + _margin[BOTTOM];
                
                if(_title !=null && _title.Text.Length > 0)
                {
                    // The frame's top drops by 8 * dy, half the title's 16 * dy height, so its top
                    // line runs level with the middle of the title.
                    rc.Height -= (int)(8*dy);
                    rc.Location = new Point(ClientRectangle.Left + _margin[LEFT], ClientRectangle.Top + (int)(8 * dy) + _margin[TOP]);

                   _title.Location = new Point((int)(16.0f*dx) + _margin[LEFT], _margin[TOP]);
                    fnt = new Font("Tahoma", 8.5f, FontStyle.Regular);
                    // Set in one step: each change of the title's bounds repaints the panel.
                    _title.Size = new Size(g.MeasureString(_title.Text, fnt).ToSize().Width + (int)(30 * dx), (int)(16 * dy));
                    _title.TextAlign = ContentAlignment.TopRight;
                    _title.Visible = true;
                    _title.ForeColor = Color.CornflowerBlue;
                }

                Point[] pts = CalculateRoundedRectanglePts(rc, _radius);
                
                g.DrawPolygon(p, pts);
            }
            
            // The base paint runs after the frame is drawn; the graphics, pen and font made here
            // are released afterwards, each only if it was created.
            base.OnPaint(pe);
            
            if (g != null) g.Dispose();
            if (p != null) p.Dispose();
            if (fnt != null) fnt.Dispose();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Builds a closed outline that goes clockwise: the upper left arc, the top edge, the upper
        /// right arc, the right edge, the lower right arc, the bottom edge, the lower left arc and
        /// the left edge, with DrawPolygon joining the last point back to the first.
        /// </summary>
        private Point[] CalculateRoundedRectanglePts(Rectangle rc, double radius)
        {
            List<Point> centers = new List<Point>(22);
            List<Point> pts = new List<Point>(360);
            int x, y;

            // get the 1/4  circle coordinates of a circle with the specified radius 
            // and center coordinates {0, 0}.
            // This list is mirrored X left and Y down to create the rectangle coordinates.
            // The top right point is {rc.Right - radius, rc.Top + radius}

            double pie = Math.PI/2;
            double angle = pie/22.0;

            // Samples angles from 0 up to, but not including, pi/2 and stores (cos, sin) * radius
            // truncated to whole pixels; at radius 5 the first point is (5, 0).
            for (double i = 0; i < pie; i += angle)
            { 
                y = (int)(Math.Sin(i) * radius);
                x = (int)(Math.Cos(i) * radius);
                centers.Add(new Point(x, y));
            }

            foreach (Point p in centers)
            {
                // Mirrors each sample into the corner; with radius 5 the first one, (5, 0), lands
                // at (Left, Top + 5) and the last ones approach (Left + 5, Top), so the arc runs
                // from the left edge to the top edge.
                x = rc.Left + ((int)radius - p.X);
                y = rc.Top + ((int)radius - p.Y);
                pts.Add(new Point(x, y)); // upper left corner
            }
            pts.Add(new Point(rc.Left + (int)radius, rc.Top));  // top 
            pts.Add(new Point(rc.Right - (int)radius, rc.Top));   // top

            // Walking the samples in reverse keeps the outline continuous: this arc starts near
            // (Right - 5, Top) and ends at (Right, Top + 5).
            for(int i = centers.Count - 1; i >= 0; i--)        // upper right corner
            {
                Point p = centers[i];
                x = rc.Right - ((int)radius - p.X);
                y = rc.Top + ((int)radius - p.Y);
                pts.Add(new Point(x, y));
            }
 
            pts.Add(new Point(rc.Right, rc.Bottom - (int)radius));  // right

            foreach (Point p in centers)                            // lower right corner
            {
                x = rc.Right - ((int)radius - p.X);
                y = rc.Bottom - ((int)radius - p.Y);
                pts.Add(new Point(x, y));
            }
            pts.Add(new Point(rc.Right - (int)radius, rc.Bottom));  // bottom
            pts.Add(new Point(rc.Left + (int)radius, rc.Bottom));   // bottom
            for(int i = centers.Count - 1; i >= 0; i--)            // lower left corner
            {
                Point p = centers[i];
                x = rc.Left + ((int)radius - p.X);
                y = rc.Bottom - ((int)radius - p.Y);
                pts.Add(new Point(x, y));
            }
            pts.Add(new Point(rc.Left, rc.Bottom - (int)radius));   // left
            pts.Add(new Point(rc.Left, rc.Top + (int)radius));      // left

            Point[] points = pts.ToArray();
            pts.Clear();
            centers.Clear();

            return points; 
        }

        #endregion
    }
}
