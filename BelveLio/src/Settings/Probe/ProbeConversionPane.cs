/*
 * A settings pane that shows a probe's conversion coefficients and lets the user edit them: zero
 * shift, gage factor and gage offset, each for channels A and B, plus an interval for IPI_STRING
 * probes. Only the constructor that takes a parent and a ProbeConfig builds the UI. It relies on
 * the base DialogPane to size the pane and create the previous and next buttons, then InitControls
 * lays out a GroupingPanel, loads the fields from the probe and routes focus events.
 * UpdateSettings parses the text back into the same ProbeConfig, and Dispose unhooks and frees the
 * text boxes before the base dialog tears down the buttons and the panel.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;

using JallaNix.Workspace.Configuration;
using JallaNix.Workspace.Models;
using System.Drawing;


namespace BelveLio.Settings.Probe
{
    public class ProbeConversionPane : DialogPane
    {
        /// <summary>
        /// Each A/B pair maps to the probe's A and B coefficients. _interval is always created but
        /// is added to the pane only for IPI_STRING probes.
        /// </summary>
        private System.Windows.Forms.TextBox _zeroReading = new TextBox();
        private System.Windows.Forms.TextBox _zeroReadingB = new TextBox();
        private TextBox _gageFactor = new TextBox();
        private TextBox _gageFactorB = new TextBox();
        private TextBox _gageOffset = new TextBox();
        private TextBox _gageOffsetB = new TextBox();
        private TextBox _interval = new TextBox();

        /// <summary>
        /// The probe is edited in place, so UpdateSettings changes the object the caller passed in.
        /// </summary>
        private ProbeConfig _probe = null;

        private System.ComponentModel.IContainer components = null;

        #region Constructors
        /// <summary>
        /// The designer constructors call the parameterless base, so there is no parent, no buttons
        /// and no probe, and InitControls never runs.
        /// </summary>
        public ProbeConversionPane()
        {
            InitializeComponent();
        }
        public ProbeConversionPane(IContainer container)
        {
            ///
            /// Required for Windows.Forms Class Composition Designer support
            ///
            container.Add(this);

            InitializeComponent();
        }
        /// <summary>
        /// base(myParent) has to run first because it sizes the pane from the parent and creates
        /// _nextBtn and _prevBtn for InitControls to place. _probe must be set before InitControls,
        /// which reads _probe.Name.
        /// </summary>
        public ProbeConversionPane(Control myParent, ProbeConfig mySensor)
            : base(myParent)
        {
            _probe = mySensor;
            InitControls();
        }
        #endregion Constructors

        #region
        private void InitControls()
        {
            /* formatting variables */
            _myPane = new GroupingPanel("Probe Coefficients (" + _probe.Name + ")", true);
            _myPane.Width = this.Width;
            _myPane.Margin = new int[] { _yPad, 0, _xPad, _xPad };
            _myPane.Xpad = 2 * _xPad;
            _myPane.Ypad = _yPad;
            // Sizes scale with DPI: at 96 DPI ScaleY(5) is 5, at 192 DPI it is 10, and at 120 DPI
            // ScaleY(14) gives (int)17.5 = 17.
            _myPane.InterPad = ScaleY(5);  // vertical distance between each row
            _myPane.CtrlHite = ScaleY(14);  // height of each row
            _myPane.ValueWidth = ScaleX(110);  // width of value-displaying control (textbox or combo)
            _myPane.InitialPad = ScaleY(25);  // distance from group-box label to line 1.  no bueno if < 25
            _myPane.CtrlFont = new Font("Tahoma", 9f, FontStyle.Regular);

            // populate the text fields with pertinent info
            _zeroReading.Text = this._probe.ZeroReadingA.ToString();
            // ToString here and Double.Parse in UpdateSettings both use the current culture, so
            // the decimal separator round-trips.
            _zeroReadingB.Text = this._probe.ZeroReadingB.ToString();
            _gageFactor.Text = this._probe.GageFactorA.ToString();
            _gageFactorB.Text = this._probe.GageFactorB.ToString();
            _gageOffset.Text = this._probe.GageOffsetA.ToString();
            _gageOffsetB.Text = this._probe.GageOffsetB.ToString();

            // add each of the property display rows
            _myPane.AddPropertyDisplayRow("Zero Shift A:", _zeroReading);
            _myPane.AddPropertyDisplayRow("Zero Shift B:", _zeroReadingB);
            _myPane.AddPropertyDisplayRow("Gage Factor A:", _gageFactor);
            _myPane.AddPropertyDisplayRow("Gage Factor B:", _gageFactorB);
            _myPane.AddPropertyDisplayRow("Gage Offset A:", _gageOffset);
            _myPane.AddPropertyDisplayRow("Gage Offset B:", _gageOffsetB);
            if (this._probe.Type == ProbeType.IPI_STRING)
            {
                _interval.Text = this._probe.Interval.ToString();
                _myPane.AddPropertyDisplayRow("Interval:", _interval);
            }

            // The height comes from the bottom of PrevCtrl, so this line must come after the last
            // AddPropertyDisplayRow.
            _myPane.Height = _myPane.PrevCtrl.Bottom + _yPad;
            this.Controls.Add(_myPane);

            // The base handlers re-raise GotFocusEvent and LostFocusEvent with the text box as the
            // sender. _interval is not hooked up here.
            _zeroReading.GotFocus += new EventHandler(this.ControlGotFocus);
            _zeroReading.LostFocus += new EventHandler(this.ControlLostFocus);
            _zeroReadingB.GotFocus += new EventHandler(this.ControlGotFocus);
            _zeroReadingB.LostFocus += new EventHandler(this.ControlLostFocus);
            _gageFactor.GotFocus += new EventHandler(this.ControlGotFocus);
            _gageFactor.LostFocus += new EventHandler(this.ControlLostFocus);
            _gageFactorB.GotFocus += new EventHandler(this.ControlGotFocus);
            _gageFactorB.LostFocus += new EventHandler(this.ControlLostFocus);
            _gageOffset.GotFocus += new EventHandler(this.ControlGotFocus);
            _gageOffset.LostFocus += new EventHandler(this.ControlLostFocus);
            _gageOffsetB.GotFocus += new EventHandler(this.ControlGotFocus);
            _gageOffsetB.LostFocus += new EventHandler(this.ControlLostFocus);

            // The buttons sit 30 scaled pixels above this.Bottom. For example, a Bottom of 300 at
            // 96 DPI gives y = 270.
            int y = this.Bottom - ScaleY(30);

            _nextBtn.Size = new Size(ScaleX(24), ScaleY(24));
            // Next is right-aligned to the group panel's right edge, inset by _xPad, while
            // Previous sits _xPad from the left.
            _nextBtn.Location = new Point(_myPane.Right - (_nextBtn.Width + _xPad), y);
            _prevBtn.Size = new Size(ScaleX(24), ScaleY(24));
            _prevBtn.Location = new Point(_xPad, y);
            // _hiRes is set when either DPI axis is above 96. It selects the 48x48 images, while
            // the button size still comes from ScaleX(24) and ScaleY(24).
            if (_hiRes)
            {
                _nextBtn.Image = BelveLio.Resources.MyResources.GetImage("IMG_Next_48x48_Disab");
                _prevBtn.Image = BelveLio.Resources.MyResources.GetImage("IMG_Prev_48x48");
            }
            else
            {
                _nextBtn.Image = BelveLio.Resources.MyResources.GetImage("IMG_Next_24x24_Disab");
                _prevBtn.Image = BelveLio.Resources.MyResources.GetImage("IMG_Prev_24x24");
            }
            _prevBtn.Visible = true;
            _prevBtn.Enabled = true;
            _nextBtn.Visible = true;
            // Next starts disabled and shows its disabled image, and nothing in this class enables
            // it.
            _nextBtn.Enabled = false;

            // The error label sits just below the group panel and spans its width minus _xPad on
            // each side. It stays hidden until setErrorMessage is called.
            this.errorMessageLabel.Size = new Size(_myPane.Width - 2 * _xPad, _myPane.CtrlHite);
            this.errorMessageLabel.Location = new Point(_xPad, _myPane.Bottom + _yPad);
            this.errorMessageLabel.Visible = false;
            this.Controls.Add(this.errorMessageLabel);

            this.Visible = true;
        } // end  InitControls
        #endregion

        #region public methods
        public override void setLoggerModel(DataLoggerModel.DataLoggerModels model)
        {
            //do nothing
        } // end setLoggerModel

        public override void setErrorMessage(string blah)
        {
            // Once shown, the label stays visible, because no code here hides it again.
            this.errorMessageLabel.Visible = true;
            this.errorMessageLabel.Text = blah;
        } // end setErrorMessage

        /// <summary>
        /// This only sets the wait cursor. The base click handler then raises NextButtonClick.
        /// </summary>
        public override void NextButtonClickAction()
        {
            Cursor.Current = Cursors.WaitCursor;
        } // end  NextButtonClickAction

        public override void PreviousButtonClickAction()
        {
            // do nothing
        }// end  PreviousButtonClickAction

        /// <summary>
        /// Fields are written one at a time, so if Double.Parse throws on empty or non-numeric
        /// text, the fields before it are already updated. Values are rounded to 4 decimals, so
        /// 1.234567 becomes 1.2346.
        /// </summary>
        public override void UpdateSettings()
        {
            _probe.ZeroReadingA = System.Math.Round(Double.Parse(_zeroReading.Text), 4);
            _probe.ZeroReadingB = System.Math.Round(Double.Parse(_zeroReadingB.Text), 4);
            _probe.GageFactorA = System.Math.Round(Double.Parse(_gageFactor.Text), 4);
            _probe.GageFactorB = System.Math.Round(Double.Parse(_gageFactorB.Text), 4);
            _probe.GageOffsetA = System.Math.Round(Double.Parse(_gageOffset.Text), 4);
            _probe.GageOffsetB = System.Math.Round(Double.Parse(_gageOffsetB.Text), 4);
            // Interval is written only for IPI_STRING probes and is not rounded.
            if (this._probe.Type == ProbeType.IPI_STRING)
                this._probe.Interval = Double.Parse(_interval.Text);
        } // end  UpdateSettings
        #endregion public methods

        /// <summary>
        /// The focus handlers are removed before the text boxes are disposed. base.Dispose is
        /// inside the try, so an ObjectDisposedException from an earlier step skips it.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            try
            {
                _zeroReading.GotFocus -= new EventHandler(this.ControlGotFocus);
                _zeroReading.LostFocus -= new EventHandler(this.ControlLostFocus);
                _zeroReadingB.GotFocus -= new EventHandler(this.ControlGotFocus);
                _zeroReadingB.LostFocus -= new EventHandler(this.ControlLostFocus);
                _gageFactor.GotFocus -= new EventHandler(this.ControlGotFocus);
                _gageFactor.LostFocus -= new EventHandler(this.ControlLostFocus);
                _gageFactorB.GotFocus -= new EventHandler(this.ControlGotFocus);
                _gageFactorB.LostFocus -= new EventHandler(this.ControlLostFocus);
                _gageOffset.GotFocus -= new EventHandler(this.ControlGotFocus);
                _gageOffset.LostFocus -= new EventHandler(this.ControlLostFocus);
                _gageOffsetB.GotFocus -= new EventHandler(this.ControlGotFocus);
                _gageOffsetB.LostFocus -= new EventHandler(this.ControlLostFocus);

                _zeroReading.Dispose();
                _zeroReadingB.Dispose();
                _gageFactor.Dispose();
                _gageFactorB.Dispose();
                _gageOffset.Dispose();
                _gageOffsetB.Dispose();
                // _interval is disposed even when it was never added to the pane.
                _interval.Dispose();
                base.Dispose(disposing);
            }
            catch (ObjectDisposedException) { }
        } // end  Dispose

        #region
        /// <summary>
        /// This only creates the component container that Dispose releases.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
        #endregion
    }
}// end namespace  BelveLio.Settings.Probe
