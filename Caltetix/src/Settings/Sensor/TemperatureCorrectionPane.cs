namespace Caltetix.Settings.Sensor
{
    using System;
    using System.Windows.Forms;
    using System.Drawing;
    using NLog;
    using JallaNix.Workspace.Models;
    using JallaNix.Workspace.Configuration;
    using BelveLio.Resources; 

    /// <summary>
    /// This class creates the UI control used for editing the temperature correction
    /// settings of a sensor within the datalogger configuration UI
    /// </summary>
    public class TemperatureCorrectionPane : BelveLio.Settings.DialogPane
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public TemperatureCorrectionPane()
        {
            //
            // Required for Windows.Forms Class Composition Designer support
            //
            InitializeComponent();
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public TemperatureCorrectionPane(System.ComponentModel.IContainer container)
        {
            ///
            /// Required for Windows.Forms Class Composition Designer support
            ///
            container.Add(this);
            // The pane is registered with the container before its own components are created, so
            // the container disposes it.
            InitializeComponent();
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


        /// <summary>
        /// Releases the resources used by the TemperatureCorrectionPane.
        /// </summary>
        /// <param name="disposing">true to release both managed and unmanaged resources; false to releases only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);	// code to dispose the base class
        }

        private System.ComponentModel.IContainer components = null;

        private ComboBox _tempCorrectCB = new ComboBox();
        private TextBox _initialTemp = new TextBox();
        private TextBox _thermalFactor = new TextBox();
        private ComboBox _tempConvertCB = new ComboBox();

        /// <summary>
        /// Label whose text contains either Celsius or Fahrenheit
        /// </summary>
        private Label _tempLabel = null;

        private SensorConfig _sensor = null;
        private BelveLio.GroupingPanel _tempCorrectionPane = null;

        /// <summary>
        /// bot is the bottom edge of the host area. The navigation buttons are placed 30 units
        /// above it.
        /// </summary>
        public TemperatureCorrectionPane(Control myParent, DataLoggerConfig logger, SensorConfig mySensor, int bot) :
            base(myParent, logger)
        {
            _sensor = mySensor;
            InitControls(bot);
        }

        /// <summary>
        /// This compares the combo's current text, so it reflects an unsaved choice as well as the
        /// stored setting.
        /// </summary>
        public bool IsCelsius
        {
            get
            {
                return _tempConvertCB.Text == "Celsius";
            }
        }

        private void InitControls(int baseBottom)
        {
            // Padding is scaled in place, so this method must run only once per instance.
            _xPad = ScaleX(_xPad);
            _yPad = ScaleY(_yPad);
            _tempCorrectCB.Items.Add("Enabled");
            _tempCorrectCB.Items.Add("Disabled");
            // Combo boxes are driven by text, and UpdateSettings compares the same literal
            // strings. The item texts and those comparisons must change together.
            _tempCorrectCB.Text = _sensor.IsApplyTempCorrection ? "Enabled" : "Disabled";
            // The "0.#0" format always shows two decimals: 21.5 becomes "21.50" and 3 becomes
            // "3.00".
            _initialTemp.Text = _sensor.InitialTemp.ToString("0.#0");
            _thermalFactor.Text = _sensor.TempFactor.ToString();
            // initial temperature group pane
            _tempConvertCB.Items.Add("Celsius");
            _tempConvertCB.Items.Add("Fahrenheit");
            // This is set before SelectedValueChanged is hooked, so the initial selection does not
            // convert the temperature.
            _tempConvertCB.Text = _sensor.IsConvertTempToF ? "Fahrenheit" : "Celsius";

            _tempCorrectionPane = new BelveLio.GroupingPanel("Temperature Correction", true);
            _tempCorrectionPane.Location = new System.Drawing.Point(ScaleX(5), ScaleY(5));
            _tempCorrectionPane.Xpad = _xPad;
            _tempCorrectionPane.Ypad = _yPad;
            // account for the title line
            _tempCorrectionPane.InitialPad = (int)(_yPad * 2.25);
            _tempCorrectionPane.InterPad = ScaleY(5);
            _tempCorrectionPane.ValueWidth = ScaleX(75);
            _tempCorrectionPane.CtrlHite = ScaleY(18);
            // The label follows the stored unit, since InitialTemp is saved in whichever unit
            // IsConvertTempToF selects.
            string tempLabel = @"Initial Temp (degrees C):";
            if (_sensor.IsConvertTempToF)
                tempLabel = @"Initial Temp (degrees F):";

            _tempCorrectionPane.Width = Width - ScaleX(10);
            _tempCorrectionPane.AddPropertyDisplayRow("Sensor (" + _sensor.ChannelNumber + ") Correction:", _tempCorrectCB);
            // Rows alternate control heights: 18 for combo boxes, 16 for text boxes.
            _tempCorrectionPane.CtrlHite = ScaleY(16);
            _tempCorrectionPane.AddPropertyDisplayRow(tempLabel, _initialTemp);
            // PrevCtrl.Tag holds the label of the Initial Temp row, taken before the next row is
            // added. The unit handler rewrites this label.
            _tempLabel = (Label)_tempCorrectionPane.PrevCtrl.Tag;
            _tempCorrectionPane.AddPropertyDisplayRow("Thermal Factor:", _thermalFactor);
            _tempCorrectionPane.CtrlHite = ScaleY(18);
            _tempCorrectionPane.AddPropertyDisplayRow("Display Temperature in:", _tempConvertCB);
            // The pane ends one pad below the last row added.
            _tempCorrectionPane.Height = _tempCorrectionPane.PrevCtrl.Bottom + _yPad;

            _tempCorrectionPane.Visible = true;
            Controls.Add(_tempCorrectionPane);

            _nextBtn.Size = new Size(ScaleX(24), ScaleY(24));
            // A 24-unit button with a 5-unit right margin. It sits 30 units above the given bottom
            // edge.
            _nextBtn.Location = new System.Drawing.Point(this.Right - ScaleX(29), baseBottom - ScaleY(30));
            _prevBtn.Size = new Size(ScaleX(24), ScaleY(24));
            _prevBtn.Location = new System.Drawing.Point(_xPad, _nextBtn.Top);
            _nextBtn.Image = MyResources.GetImage(_hiRes ? "IMG_Next_48x48_Disab" : "IMG_Next_24x24_Disab");
            _prevBtn.Image = MyResources.GetImage(_hiRes ? "IMG_Prev_48x48" : "IMG_Prev_24x24");
            _prevBtn.Visible = true;
            _prevBtn.Enabled = true;
            _nextBtn.Visible = true;
            // Next stays disabled and uses its disabled image. Only Previous is usable on this
            // pane.
            _nextBtn.Enabled = false;

            //
            // disable controls if it's a vibrating wire sensor
            //
            if (null != _sensor)
            {
                // For these models correction is forced off, and the whole group is disabled,
                // including the display-unit choice. UpdateSettings then saves
                // IsApplyTempCorrection as false.
                if (_sensor.Model.Equals(SensorModel.SensorModels.GAGE_4200) ||
                    _sensor.Model.Equals(SensorModel.SensorModels.GAGE_421X))
                {
                    _tempCorrectCB.Text = "Disabled";
                    _tempCorrectionPane.Enabled = false;
                }
            }
            _tempConvertCB.SelectedValueChanged += new EventHandler(_tempConvertCB_SelectedValueChanged);
            this.Controls.Add(errorMessageLabel);
            //
            // adjust it's size and location
            //
            errorMessageLabel.Size = new System.Drawing.Size(
                _tempCorrectionPane.Width - (2 * (_prevBtn.Width + ScaleX(3))), _prevBtn.Height * 2);
            errorMessageLabel.Location = new Point(_prevBtn.Right + _xPad, _prevBtn.Top);
            errorMessageLabel.Visible = false;
            Visible = true;
        }

        private void _tempConvertCB_SelectedValueChanged(object sender, EventArgs e)
        {
            // An empty or non-numeric box leaves the text unchanged, and only the label changes.
            double tempTmp;
            bool isNumber = double.TryParse(_initialTemp.Text, out tempTmp);
            if (_tempConvertCB.Text == "Fahrenheit")
            {
                // For example, 20 C becomes 68 F and 68 F becomes 20 C. Each toggle rounds the
                // result to two decimals.
                tempTmp = (tempTmp * 9.0 / 5.0) + 32;
                _tempLabel.Text = @"Initial Temp (degrees F):";
            }
            else
            {
                tempTmp = ((tempTmp - 32) * 5.0 / 9.0);
                _tempLabel.Text = @"Initial Temp (degrees C):";
            }
            if (isNumber)
                _initialTemp.Text = tempTmp.ToString("0.#0");
        }

        /// <summary>
        /// Set the error message - make visible if it isn't already (to messageString)
        /// </summary>
        /// <param name="messageString">Message to display</param>
        override public void setErrorMessage(string messageString) 
        {
            errorMessageLabel.Visible = true;
            errorMessageLabel.Text = messageString;
        }


        override public void NextButtonClickAction()
        {
            // override this to process the next button click
        }

        override public void PreviousButtonClickAction()
        {
            // override this to process the previous button click
        }

        override public void setLoggerModel(DataLoggerModel.DataLoggerModels model) { }

        override public void UpdateSettings()
        {
            // InitialTemp is saved in the unit currently shown, together with the matching
            // IsConvertTempToF flag. A non-numeric field throws here before any later field is
            // saved.
            _sensor.IsApplyTempCorrection = (_tempCorrectCB.Text == "Enabled") ? true : false;
            _sensor.InitialTemp = double.Parse(_initialTemp.Text);
            _sensor.TempFactor = double.Parse(_thermalFactor.Text);
            _sensor.IsConvertTempToF = (_tempConvertCB.Text == "Fahrenheit") ? true : false;
        }
    }
}
