/*
 * Shows one sensor's stored zero reading and initial temperature beside empty fields for new
 * values, plus a choice of saving readings for this channel or for all channels. The
 * three-argument constructor picks the sensor from the logger's sensor list and builds the layout
 * in InitControls. It then disables the whole pane when the sensor is off or its output
 * calculation is DIGITS_ONLY. Afterwards a caller pushes values in: UpdateCurrent rewrites the
 * current fields, UpdateDisplay fills the new fields unless the pane is disabled, and SaveAll
 * reads the user's radio choice.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using BelveLio;
using BelveLio.Settings;
using JallaNix.Workspace.Configuration;
using JallaNix.Workspace.Models;

namespace Caltetix.View.Dialog
{
    public class ZeroReadPane : DialogPane
    {
        /// <summary>
        /// Sensor chosen by index in the three-argument constructor; it stays null with the other
        /// constructors, which never call InitControls.
        /// </summary>
        private SensorConfig                _sensor                 = null;
        private GroupingPanel               _currentSettings        = null;
        private GroupingPanel               _futureSettings         = null;
        private GroupingPanel               _channelSettings        = null;
        /// <summary>
        /// The boxes ending in 1 show the stored values and are made read-only; the boxes ending in
        /// 2 start empty, stay editable and receive new values through UpdateDisplay.
        /// </summary>
        private TextBox                     _zeroRead1              = new TextBox();
        private TextBox                     _initialTemp1           = new TextBox();
        private TextBox                     _zeroRead2              = new TextBox();
        private TextBox                     _initialTemp2           = new TextBox();
        private ComboBox                    _channelRead            = new ComboBox();
        private RadioButton                 _saveAllChansRB         = new RadioButton();
        private RadioButton                 _saveThisChanRB         = new RadioButton();

        /// <summary>
        /// Initial radio choice passed to the constructor; SaveAll reports the live radio state
        /// instead, so this value only seeds the default.
        /// </summary>
        private bool                        _saveAll                = false;
        private bool                        _pageDisabled           = false;
        /// <summary>
        /// Number of sensors in the logger; a count of 1 disables both channel radio buttons.
        /// </summary>
        private int                         _sensorCount            = 0;

        /// <summary>
        /// Read-only property indicating the sensor is disabled or configed for 
        /// diff.
        /// </summary>
        public bool PageDisabled
        {
            get { return _pageDisabled; }
        }

        /// <summary>
        /// Read-only property
        /// </summary>
        public bool SaveAll
        {
            get { return _saveAllChansRB.Checked; }
        }

        /// <summary>
        /// This is required by the designer.
        /// </summary>
        private IContainer      components              = null;

        /// <summary>
        /// CTOR
        /// </summary>
        public ZeroReadPane()
        {
            InitializeComponent();
        }

        /// <summary>
        /// CTOR
        /// </summary>
        /// <param name="container"></param>
        public ZeroReadPane(IContainer container)
        {
            // Registers the pane with the supplied container so it is disposed along with it; a
            // null container throws here.
            container.Add(this);

            InitializeComponent();
        }

        /// <summary>
        /// CTOR
        /// </summary>
        /// <param name="myParent"></param>
        /// <param name="logger"></param>
        /// <param name="sensorIdx"></param>
        /// <param name="saveAll"></param>
        public ZeroReadPane(    Control myParent, DataLoggerConfig logger, 
                                int sensorIdx, bool saveAll)
                              : base(myParent,logger)
        {
            // sensorIdx is used directly as an index into SensorList with no range check.
            _sensor         = logger.SensorList[sensorIdx];
            _saveAll        = saveAll;
            _sensorCount    = logger.SensorList.Count;

            // Layout must run before the disable check so the loop below finds the grouping panels
            // in Controls; disabling a panel also disables the text boxes and radio buttons inside
            // it.
            InitControls();

            // determine if we should disable this control
            if(false == _sensor.IsSensorEnabled || OutputCalculation.Type.DIGITS_ONLY == _sensor.OutputCalcType)
            {
                foreach (Control ctrl in this.Controls)
                    ctrl.Enabled = false;

                // Read by UpdateDisplay and PageDisabled so new values are not written into a
                // disabled pane.
                _pageDisabled = true;
            }
        }

        /// <summary>
        /// Create the required controls
        /// </summary>
        private void InitControls()
        {
            // Pads are scaled through the base class's ScaleX and ScaleY so the layout grows with
            // the display factors; xtraPad leaves one pad on each side of every full-width panel.
            int     xPad    = ScaleX(5);
            int     yPad    = ScaleY(5);
            int     xtraPad = 2 * xPad;

            this._currentSettings                   = new GroupingPanel("Current Settings", true);
            this._currentSettings.Location          = new Point(xPad, yPad);
            this._currentSettings.Width             = this.Width - xtraPad;
            this._currentSettings.Xpad              = xPad;
            this._currentSettings.Ypad              = ScaleY(8);
            this._currentSettings.InterPad          = yPad;
            this._currentSettings.ValueWidth        = ScaleX(85);
            this._currentSettings.InitialPad        = ScaleY(25);
            this._currentSettings.CtrlHite          = ScaleY(18);

            // Both formats show at least one decimal: ###0.0### keeps up to four, so 12.34567
            // becomes 12.3457 and 5 becomes 5.0; ##0.0# keeps up to two, so 21.456 becomes 21.46.
            this._zeroRead1.Text                    =  _sensor.ZeroReading.ToString("###0.0###");
            this._initialTemp1.Text                 =  _sensor.InitialTemp.ToString("##0.0#");
            this._zeroRead1.ReadOnly                = true;
            this._initialTemp1.ReadOnly             = true;

            this._currentSettings.AddPropertyDisplayRow("Zero Reading:",        _zeroRead1);
            this._currentSettings.AddPropertyDisplayRow("Initial Temperature:", _initialTemp1);

            Controls.Add(this._currentSettings);
            // The panel's size is set from GroupBottom only after both rows have been added.
            this._currentSettings.Size              = new Size(this.Width - xtraPad, _currentSettings.GroupBottom);
            this._currentSettings.Visible           = true;


            this._futureSettings                    = new GroupingPanel("New Settings", true);
            // Each panel is placed 2*yPad below the bottom of the one above, so the three groups
            // stack in creation order; moving one panel's creation shifts every position after it.
            this._futureSettings.Location           = new Point(xPad, _currentSettings.Bottom + (2*yPad));
            this._futureSettings.Width              = this.Width - xtraPad;
            this._futureSettings.Xpad               = xPad;
            this._futureSettings.Ypad               = ScaleY(8);
            this._futureSettings.InterPad           = yPad;
            this._futureSettings.ValueWidth         = ScaleX(85);
            this._futureSettings.InitialPad         = ScaleY(25);
            this._futureSettings.CtrlHite           = ScaleY(18);

            this._zeroRead2.Text                    = "";
            this._initialTemp2.Text                 = "";

            this._futureSettings.AddPropertyDisplayRow("Zero Reading:", _zeroRead2);
            this._futureSettings.AddPropertyDisplayRow("Initial Temperature:", _initialTemp2);
            
            Controls.Add(this._futureSettings);
            this._futureSettings.Height              = _futureSettings.GroupBottom;
            this._futureSettings.Visible             = true;


            // radio buttons
            this._saveThisChanRB.Text               = "This Channel";
            this._saveAllChansRB.Text               = "All Channels";
            this._channelSettings                   = new GroupingPanel("Save Readings For: ", true);
            this._channelSettings.Controls.Add(this._saveThisChanRB);
            this._channelSettings.Controls.Add(this._saveAllChansRB);
            this._channelSettings.Location          = new Point(5, _futureSettings.Bottom + (2*yPad));
            this._channelSettings.Width             = this.Width - xtraPad;
            // Each radio button takes half the panel width less 1.5 pads, leaving a pad on the
            // left and between them: with width 300 and xPad 5, each is 150 - 7 = 143, and 5 + 143
            // + 5 + 143 = 296.
            this._saveThisChanRB.Width              = (_channelSettings.Width / 2) - ((3 * xPad) / 2);
            this._saveAllChansRB.Width              = _saveThisChanRB.Width;
            this._saveThisChanRB.Location           = new Point(xPad, ScaleY(25));
            this._saveAllChansRB.Location           = new Point(_saveThisChanRB.Right + xPad, _saveThisChanRB.Top);

            Controls.Add(this._channelSettings);

            this._saveThisChanRB.Height             = ScaleY(18);
            this._saveAllChansRB.Height             = ScaleY(18);
            // The panel ends two pads below the radio row; the radio heights are set first because
            // Bottom depends on them.
            this._channelSettings.Height            = _saveThisChanRB.Bottom + (2*yPad);
            this._channelSettings.Visible           = true;

            // default
            this._saveThisChanRB.Checked            = !_saveAll;
            // Exactly one button starts checked, matching the saveAll argument.
            this._saveAllChansRB.Checked            = _saveAll;

            // With a single sensor both choices are locked at the default set just above.
            if (_sensorCount == 1)
            {
                this._saveThisChanRB.Enabled        = false;
                this._saveAllChansRB.Enabled        = false;
            }

            // The base class's navigation buttons are hidden and disabled; the matching click
            // overrides below are empty.
            this._prevBtn.Visible                   = false;
            this._prevBtn.Enabled                   = false;
            this._nextBtn.Visible                   = false;
            this._nextBtn.Enabled                   = false;

            this.Visible                            = true;
        }

        /// <summary>
        /// Set the error message
        /// </summary>
        /// <param name="blah"></param>
        public override void setErrorMessage(string blah)
        {
            // Shows the base class's error label; no method in this class hides it again.
            this.errorMessageLabel.Visible = true;
            this.errorMessageLabel.Text    = blah;
        }

        /// <summary>
        /// Next button event - not implemented
        /// </summary>
        public override void NextButtonClickAction()
        {
        }

        /// <summary>
        /// Previous button event - not implemented
        /// </summary>
        public override void PreviousButtonClickAction()
        {
        }

        /// <summary>
        /// Updates the "current" zero reading and initial temperature in the 
        /// controls text property.
        /// </summary>
        /// <param name="read"></param>
        /// <param name="temp"></param>
        public void UpdateCurrent(string read, string temp)
        {
            // Not gated by _pageDisabled, unlike UpdateDisplay, so current values refresh even on
            // a disabled pane.
            this._zeroRead1.Text    = read;
            this._initialTemp1.Text = temp;
        }

        /// <summary>
        /// Updates the "new" zero reading and initial temperature in the controls text property.
        /// </summary>
        /// <param name="read"></param>
        /// <param name="temp"></param>
        public void UpdateDisplay(string read, string temp)
        {
            // On a disabled pane new values are dropped and the fields keep their empty start
            // text.
            if (!_pageDisabled)
            {
                this._zeroRead2.Text    = read;
                this._initialTemp2.Text = temp;
            }
        }

        /// <summary>
        /// Update settings - not implemented
        /// </summary>
        public override void UpdateSettings()
        {
        }

        /// <summary>
        /// Set the new logger model - not implemented
        /// </summary>
        /// <param name="model"></param>
        public override void setLoggerModel(DataLoggerModel.DataLoggerModels model)
        {
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose( bool disposing )
        {
            // Disposes the container created in InitializeComponent before the base class releases
            // its own resources.
            if( disposing && (components != null) )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
        #endregion
    }
}
