/*
 * A sensor settings pane that loads four temperature-correction values from a SensorConfig into
 * controls inside a GroupingPanel, and writes them back in UpdateSettings. Only the constructor
 * that takes a parent, logger and sensor builds the controls; it needs a non-null sensor because
 * InitControls reads it at once. Changing the unit combo converts the initial-temperature text in
 * place and relabels its row. For GAGE_4200 and GAGE_421X sensors, correction is forced to
 * Disabled and its inputs are locked.
 */
using System;
using BelveLio.utils;

namespace BelveLio.Settings.Sensor
{
    public class TemperatureCorrectionPane : DialogPane
    {
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.ComboBox _tempCorrectCB = new System.Windows.Forms.ComboBox();
        private System.Windows.Forms.TextBox _initialTemp = new System.Windows.Forms.TextBox();
        private System.Windows.Forms.TextBox _thermalFactor = new System.Windows.Forms.TextBox();
        private System.Windows.Forms.ComboBox _tempConvertCB = new System.Windows.Forms.ComboBox();
        /// <summary>
        /// Caption label of the initial-temperature row, rewritten when the unit changes.
        /// </summary>
        private System.Windows.Forms.Label _tempLabel = null;
        private JallaNix.Workspace.Configuration.SensorConfig _sensor = null;
        private GroupingPanel _tempCorrectionPane = null;

        #region Private Members

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }

        #endregion

        #region Constructor


        /// <summary>
        /// This and the container constructor only create the component container; they add no
        /// rows, and _sensor stays null.
        /// </summary>
        public TemperatureCorrectionPane()
            : base()
        {
            InitializeComponent();
        }

        public TemperatureCorrectionPane(System.ComponentModel.IContainer container)
        {
            container.Add(this);
            InitializeComponent();
        }

        public TemperatureCorrectionPane(System.Windows.Forms.Control myParent, JallaNix.Workspace.Configuration.DataLoggerConfig logger, JallaNix.Workspace.Configuration.SensorConfig mySensor)
            : base(myParent, logger)
        {
            _sensor = mySensor;
            InitControls();
        }


        #endregion

        #region Properties

        public bool IsCelsius
        {
            get
            {
                // True only when the unit combo text is exactly "Celsius".
                return _tempConvertCB.Text == "Celsius";
            }
        }
        #endregion

        #region Support Functions

        private void InitControls()
        {
            _tempCorrectCB.Items.Add("Enabled");
            _tempCorrectCB.Items.Add("Disabled");
            _tempCorrectCB.Text = _sensor.IsApplyTempCorrection ? "Enabled" : "Disabled";

            // A NaN initial temperature shows as an empty box, which UpdateSettings turns back
            // into NaN.
            _initialTemp.Text = (_sensor.InitialTemp.Equals(Double.NaN)) ? "" : _sensor.InitialTemp.ToString("0.#0");

            _thermalFactor.Text = _sensor.TempFactor.ToString();

            _tempConvertCB.Items.Add("Celsius");
            _tempConvertCB.Items.Add("Fahrenheit");
            _tempConvertCB.Text = _sensor.IsConvertTempToF ? "Fahrenheit" : "Celsius";

            _tempCorrectionPane = new GroupingPanel("Temperature Correction", true);
            _tempCorrectionPane.Location = new System.Drawing.Point(0, 0);

            // Margins, paddings and sizes go through the base class's ScaleX and ScaleY before
            // use.
            _tempCorrectionPane.Margin = new int[] { ScaleY(5), 0, ScaleX(5), ScaleX(5) };
            _tempCorrectionPane.Xpad = ScaleX(_tempCorrectionPane.Xpad);
            _tempCorrectionPane.Ypad = ScaleY(_tempCorrectionPane.Ypad);
            _tempCorrectionPane.InterPad = ScaleY(5);
            _tempCorrectionPane.CtrlHite = ScaleY(14);  // This is not fixed for the screen resolutions ...
            _tempCorrectionPane.InitialPad = ScaleY(25);
            _tempCorrectionPane.ValueWidth = ScaleX(85);
            _tempCorrectionPane.CtrlFont = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular);
            _tempCorrectionPane.Width = this.Width;

            // The caption follows the stored unit, so the shown value matches the unit it was
            // saved in.
            string myTempTxt = "Initial Temp (°C):";
            if (_sensor.IsConvertTempToF)
                myTempTxt = "Initial Temp (°F):";

            _tempCorrectionPane.AddPropertyDisplayRow("Sensor Correction:", _tempCorrectCB);
            _tempCorrectionPane.AddPropertyDisplayRow(myTempTxt, _initialTemp);
            // Read straight after adding the initial-temperature row; the cast expects
            // PrevCtrl.Tag to be that row's Label.
            _tempLabel = (System.Windows.Forms.Label)_tempCorrectionPane.PrevCtrl.Tag;
            _tempCorrectionPane.AddPropertyDisplayRow("Thermal Factor:", _thermalFactor);
            _tempCorrectionPane.AddPropertyDisplayRow("Temperature Display:", _tempConvertCB);

            errorMessageLabel.Visible = false;

            // Makes the panel just tall enough for the last row plus bottom padding.
            _tempCorrectionPane.Height = _tempCorrectionPane.PrevCtrl.Bottom + _tempCorrectionPane.Ypad;

            _tempCorrectionPane.Visible = true;

            this.Controls.Add(_tempCorrectionPane);

            _nextBtn.Size = new System.Drawing.Size(ScaleX(24), ScaleY(24));
            // The navigation buttons are placed from this pane's right and bottom edges.
            _nextBtn.Location = new System.Drawing.Point(this.Right - ScaleX(29), this.Bottom - ScaleY(47));

            _prevBtn.Size = new System.Drawing.Size(ScaleX(24), ScaleY(24));
            _prevBtn.Location = new System.Drawing.Point(ScaleX(5), this.Bottom - ScaleY(47));

            // If Here .. one or two buttons is here ..
            if (_hiRes)
            {
                // High-resolution screens get 48-pixel images, others 24-pixel; the next button
                // gets the _Disab image, matching it being disabled below.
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
            _nextBtn.Enabled = false;

            this.Visible = true;

           
            if ( !Object.Equals(null, _sensor) )
            {
                  JallaNix.Workspace.Models.SensorModel.SensorModels mdl = _sensor.Model;

              if (    mdl.Equals(JallaNix.Workspace.Models.SensorModel.SensorModels.GAGE_4200)
                  ||  mdl.Equals(JallaNix.Workspace.Models.SensorModel.SensorModels.GAGE_421X)
                  )
              {
                 // Correction is forced off here, so UpdateSettings will store
                 // IsApplyTempCorrection as false for these models.
                 _tempCorrectCB.Text = "Disabled";
                 _tempCorrectCB.Enabled = false;

                 _initialTemp.Enabled = false;
                 _thermalFactor.Enabled = false;
                }
            }

            // Subscribed last, so setting the initial unit text during setup doesn't run the
            // conversion.
            _tempConvertCB.SelectedValueChanged += new EventHandler(_tempConvertCB_SelectedValueChanged);

        }

        // Message to INIT TEMP LABEL , VALUE .. FOR CONVERSIONS
        void _tempConvertCB_SelectedValueChanged(object sender, EventArgs e)
        {

            // noInit ends up true only when the box parsed as a number; empty or non-numeric text
            // is left as is, and only the caption changes.
            bool noInit = true;
            Double myTmp = 0.0;
            try
            {
                myTmp = double.Parse(_initialTemp.Text);
            }
            catch (ArgumentNullException)
            {
                noInit = false;
                myTmp = 0.0;
            }
            catch (FormatException)
            {
                noInit = false;
                myTmp = 0.0;
            }

            if (_tempConvertCB.Text == "Fahrenheit")
            {

                // Celsius to Fahrenheit: 20 becomes 20×9/5+32 = 68; the other branch maps 68 back
                // to (68−32)×5/9 = 20.
                myTmp = ( myTmp * 9.0 / 5.0) + 32;
                _tempLabel.Text = "Initial Temp (°F):";
            }
            else
            {
                myTmp = (((myTmp) - 32) * 5.0 / 9.0);
                _tempLabel.Text = "Initial Temp (°C):";

            }
            if( noInit )
                _initialTemp.Text = myTmp.ToString("0.#0");

        }


        #endregion

        #region Public Functions

        public override void setErrorMessage(string blah)
        {
            // Shows the error label that InitControls hid.
            errorMessageLabel.Visible = true;
            errorMessageLabel.Text = blah;
        }

        public override void NextButtonClickAction()
        {
        }

        public override void PreviousButtonClickAction()
        {
        }

        // If logger model changed .. action called (might need sensorconfig?)
        public override void setLoggerModel(JallaNix.Workspace.Models.DataLoggerModel.DataLoggerModels model)
        {
        }

        public override void UpdateSettings()
        {
            // Each flag is true exactly when its combo shows the matching text.
            _sensor.IsApplyTempCorrection = (_tempCorrectCB.Text == "Enabled" ? 1 : 0) != 0;
            // Throws FormatException on a non-numeric box; the empty text shown for a NaN
            // initial temperature is stored back as NaN.
            _sensor.InitialTemp = (_initialTemp.Text.Length == 0) ? Double.NaN : Double.Parse(_initialTemp.Text);
            // Parsed with the current culture; empty or non-numeric text throws FormatException.
            _sensor.TempFactor = Double.Parse(_thermalFactor.Text);
            _sensor.IsConvertTempToF = ( _tempConvertCB.Text == "Fahrenheit" ? 1 : 0 ) != 0;
        }
        #endregion
    }
}
