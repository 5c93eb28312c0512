using System;
using System.Collections.Generic;
using System.Windows.Forms;

using JallaNix.Workspace.Configuration;
using JallaNix.Workspace.Models;

using BelveLio.utils;

namespace BelveLio.Settings
{
    /// <summary>
    /// Base for wizard step panes. Subclasses lay their controls out in _myPane and supply the
    /// button actions. Only the constructors that take a parent create the buttons and read the
    /// screen DPI.
    /// </summary>
    public abstract class DialogPane : Panel
    {
        public event PrevNextButtonClickEvent PreviousButtonClick;
        public event PrevNextButtonClickEvent NextButtonClick;
        public event FocusChangedEvent GotFocusEvent;
        public event FocusChangedEvent LostFocusEvent;

        /// <summary>
        /// True when either axis exceeds 96 DPI. Subclasses use it to pick larger button images.
        /// </summary>
        protected bool _hiRes = false; // true if resolution is greater than 96 DPI.  This will dictate sizes for some of the controls
        protected bool _isError = false;
        protected bool _noCheck = false;
        protected bool _isDisposed = false;

        /* formatting variables */
        protected int _interPad = 5;  // vertical distance between each row
        protected int _xPad = 5;  // inset from left and right
        protected int _yPad = 10;  // inset from bottom
        protected int _hite = 12;  // height of each row
        protected int _cumHite = 0;  // used when setting the height of the pane
        protected int _rowCounter = 0;  // to help position & number each pane
        protected int _valueWid = 115;
        protected int _firstLinePad = 30; // inset from the TOP of the dialog to the first control

        /* Resolution Scalers */
        private float _dpiX = 0;
        private float _dpiY = 0;

        protected Control _prevCtrl = null;

        protected Label _propertyName = null;

        protected DataLoggerConfig _dataLoggerCfg = null;

        protected Label errorMessageLabel = new Label();

        protected ImageButton _nextBtn = null;
        protected ImageButton _prevBtn = null;

        protected GroupingPanel _myPane = null;

        private delegate void DisposeControlCallback(Control ctrl);
        private delegate void DisposePanelCallback(Panel ctrl);
        private delegate void RemoveHandlerCallback(Control ctrl, EventHandler ev);

        protected DialogPane()
        {
            errorMessageLabel.ForeColor = System.Drawing.Color.Red;
        } // end  C'tor

        /// <summary>
        /// Takes its size from the parent's client area (on the handheld a dialog's whole size; on a
        /// desktop the frame and menu lie outside it), so the parent must already be sized. The
        /// buttons start hidden; a subclass positions them and makes them visible.
        /// </summary>
        protected DialogPane(Control parent)
            : this()
        {
            this.Parent = parent;
            Width = Parent.ClientSize.Width;
            Height = Parent.ClientSize.Height;
            _nextBtn = new ImageButton(false);
            this.Controls.Add(_nextBtn);
            _nextBtn.Click += new EventHandler(this._nextBtn_Click);
            _prevBtn = new ImageButton(false);
            this.Controls.Add(_prevBtn);

            _prevBtn.Click += new EventHandler(this._prevBtn_Click);

            _nextBtn.Visible = false;
            _prevBtn.Visible = false;

            // The DPI is read once here. A later change of screen density is not picked up.
            _dpiX = this.CreateGraphics().DpiX;
            _dpiY = this.CreateGraphics().DpiY;
            if (_dpiX > 96 || _dpiY > 96)
                _hiRes = true;

        } // end 2-arg C'tor

        protected DialogPane(DataLoggerConfig logger)
            : this()
        {
            _dataLoggerCfg = logger;
        } // end  C'tor

        protected DialogPane(Control parent, DataLoggerConfig logger)
            : this(parent)
        {
            _dataLoggerCfg = logger;
        } // end  C'tor

        ~DialogPane()
        {

        } // end Destructor

        #region public methods

        public bool IsError
        {
            get { return this._isError; }
            protected set { _isError = value; }
        }

        // a handy method to look for the control that has focus
        public Control ControlWithFocus()
        {
            if (_myPane == null)
                return null;
            foreach (Control control in _myPane.Controls)
            {
                if (control.Focused)
                    return control;
            }
            return null;
        } // end  ControlWithFocus

        // used when the device is too small, and the pane has to be shifted
        public void ShiftPane(int val) 
        {
            if(_myPane!=null)
                _myPane.Top -= val;
        }

        #endregion public methods

        #region protected methods

        protected void ControlGotFocus(Object sender, EventArgs e)
        {
            if (GotFocusEvent != null)
                GotFocusEvent(sender, new EventArgs());
        } // end  ControlGotFocus

        protected void ControlLostFocus(Object sender, EventArgs e)
        {
            if (LostFocusEvent != null)
                LostFocusEvent(sender, new EventArgs());
        } // end  ControlLostFocus

        /// <summary>
        /// An empty string gives an empty string. Any other input must match "MM/dd/yyyy HH:mm:ss"
        /// exactly, or ParseExact throws. The result is a current-culture short date plus a 24-hour
        /// time.
        /// </summary>
        protected string ConvertDate(string date)
        {
            if (date == "")
                return "";
            DateTime d = DateTime.ParseExact(date, "MM/dd/yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
            string ret = d.ToShortDateString() + " " + d.ToString("HH:mm:ss");
            return ret;
        } // end  ConvertDate

        protected override void Dispose(bool disposing)
        {
            if (disposing) { }
            // Handlers are detached before each button is disposed. Image disposal comes first
            // because the button does not own its image.
            try
            {
                if (_nextBtn != null)
                {
                    if (_nextBtn.Image != null)
                        DisposeImage(_nextBtn);
                    RemoveHandler(_nextBtn, new EventHandler(this._nextBtn_Click));
                    DisposeControl(_nextBtn);
                }
                if (_prevBtn != null)
                {
                    if (_prevBtn.Image != null)
                        DisposeImage(_prevBtn);
                    RemoveHandler(_prevBtn, new EventHandler(this._prevBtn_Click));
                    DisposeControl(_prevBtn);
                }
                if (_myPane != null)
                    DisposePanel(_myPane);
            }
            catch (ObjectDisposedException) { }
            // From the finalizer thread the pane's handle may be gone, and Invoke then throws.
            catch (InvalidOperationException) { }
            base.Dispose(disposing);
        }

        /// <summary>
        /// These helpers re-enter themselves through Invoke so the work runs on the UI thread when
        /// called from another thread.
        /// </summary>
        private void DisposeControl(Control recip)
        {
            if (recip.InvokeRequired)
            {
                DisposeControlCallback cb = new DisposeControlCallback(DisposeControl);
                this.Invoke(cb, new object[] { recip });
            }
            else
            {
                recip.Dispose();
            }
        } //end  DisposeControl

        private void DisposeImage(Control recip)
        {
            if (recip.InvokeRequired)
            {
                DisposeControlCallback cb = new DisposeControlCallback(DisposeImage);
                this.Invoke(cb, new object[] { recip });
            }
            else
            {
                ((ImageButton)recip).Image.Dispose();
            }
        } // end  DisposeImage

        private void DisposePanel(Panel recip)
        {
            if (recip.InvokeRequired)
            {
                DisposePanelCallback cb = new DisposePanelCallback(DisposePanel);
                this.Invoke(cb, new object[] { recip });
            }
            else
            {
                recip.Dispose();
            }
        }//end  DisposePanel

        private void RemoveHandler(Control recip, EventHandler ev)
        {
            if (recip.InvokeRequired)
            {
                RemoveHandlerCallback cb = new RemoveHandlerCallback(RemoveHandler);
                this.Invoke(cb, new object[] { recip, ev });
            }
            else
            {
                recip.Click -= ev;
            }
        }

        /// <summary>
        /// Truncates toward zero. At 120 DPI, ScaleY(5) = 5 * 1.25 = 6.25, giving 6. At 144 DPI,
        /// ScaleX(24) = 36.
        /// </summary>
        protected int ScaleX(int val)
        {
            return (int)(val * (_dpiX / 96f));
        }

        protected int ScaleY(int val)
        {
            return (int)(val * (_dpiY / 96f));
        } // end  ScaleY

        protected void NameField_TextChanged(object sender, EventArgs e)
        {
            TextBox name = (TextBox)sender;

            try
            {
                // Removes the character just before the caret, which is where a typed character
                // lands. The catch covers a caret at 0, where Remove(-1, 1) throws.
                if (name.Text.IndexOfAny(Constants.VERBOTEN_CHARS) >= 0)
                {
                    // count backwards to the start of the new string
                    int ptr = name.SelectionStart - 1;
                    name.Text = name.Text.Remove(ptr, 1);
                    name.SelectionStart = ptr;
                    name.SelectionLength = 0;
                }
            }
            catch (Exception)
            {
                // Doesn't matter.  The field will always have focus
            }

        } // end  NameField_TextChanged

        protected void NumberField_TextChanged(object sender, EventArgs e)
        {
            // Setting Text below raises TextChanged again. This flag stops that nested call from
            // filtering a second time.
            if (_noCheck)
                return;
            _noCheck = true;

            TextBox ctrl = (TextBox)sender;

            String ret = ctrl.Text;

            try
            {
                // Any non-digit is dropped, including '-' and '.', so only unsigned whole numbers
                // survive. Each pass removes the first remaining copy of that character from ret.
                // Example: "1a2a" gives "12".
                foreach (char c in ctrl.Text)
                {
                    if (!Char.IsDigit(c))
                    {
                        ret = ret.Remove(ret.IndexOf(c), 1);
                    }
                }
                // Assigning only on a change avoids an extra TextChanged event and a reset of the
                // caret.
                if (ret != ctrl.Text)
                    ctrl.Text = ret;
            }
            catch (Exception)
            {
                // don't care
            }
            _noCheck = false;

        } // end  NumberField_TextChanged

        #endregion protected methods

        #region event handlers

        public abstract void NextButtonClickAction();
        public abstract void PreviousButtonClickAction();
        public abstract void setLoggerModel(DataLoggerModel.DataLoggerModels model);
        public abstract void setErrorMessage(string message);


        /// <summary>
        /// The subclass action runs before listeners are told, so its effects are visible to them.
        /// </summary>
        private void _nextBtn_Click(object sender, EventArgs e)
        {
            NextButtonClickAction();
            if (this.NextButtonClick != null)
                NextButtonClick(this, new EventArgs());
        } // end  _nextBtn_Click

        private void _prevBtn_Click(object sender, EventArgs e)
        {
            PreviousButtonClickAction();
            if (this.PreviousButtonClick != null)
                PreviousButtonClick(this, new EventArgs());
        } // end  _prevBtn_Click

        public abstract void UpdateSettings();

        #endregion event handlers
    } // end class  DialogPane
} // end namespace  BelveLio.Settings
