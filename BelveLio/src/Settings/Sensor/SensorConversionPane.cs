/*
 * Edits how a sensor's reading is converted, choosing between a linear method (output calculation,
 * zero reading, gage factor, offset) and a polynomial method (coefficients A to C). Two
 * coefficient panels share one position under the method radio buttons, and the linear button's
 * CheckedChanged keeps exactly one of them visible. Picking DIGITS_ONLY in the output-calculation
 * combo disables the zero reading and gage factor and writes microstrain units and a factor of 1.0
 * straight onto the sensor as soon as it is selected. UpdateSettings later copies back only the
 * fields of the active method, turning text that fails to parse into NaN.
 */
#region Imports

using System;
using System.Drawing;
using System.Windows.Forms;

using JallaNix.Workspace.Conversions;
using JallaNix.Workspace.Configuration;
using JallaNix.Workspace.Models;

#endregion

namespace BelveLio.Settings.Sensor
{
	public class SensorConversionPane : DialogPane
	{
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if( disposing )
			{
                if (components != null)
                {
                    components.Dispose();
                }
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

        #region Attributes

        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Set by DisableUnitsConversion and cleared when SetR0_R1_Behaviour sees a selection other
        /// than DIGITS_ONLY. ConversionDisabled exposes it.
        /// </summary>
        private bool _conversionDisabled = false;

        private System.Windows.Forms.RadioButton _linearRB = new System.Windows.Forms.RadioButton();
        private System.Windows.Forms.RadioButton _polynomialRB = new System.Windows.Forms.RadioButton();
        private System.Windows.Forms.ComboBox _outCalcSelect = new System.Windows.Forms.ComboBox();
        private System.Windows.Forms.TextBox _zeroReading = new System.Windows.Forms.TextBox();
        private System.Windows.Forms.TextBox _gageFactor = new System.Windows.Forms.TextBox();
        private System.Windows.Forms.TextBox _sensorOffset = new System.Windows.Forms.TextBox();
        private System.Windows.Forms.TextBox _polyCoef_A = new System.Windows.Forms.TextBox();
        private System.Windows.Forms.TextBox _polyCoef_B = new System.Windows.Forms.TextBox();
        private System.Windows.Forms.TextBox _polyCoef_C = new System.Windows.Forms.TextBox();

        private SensorConfig _sensor = null;

        private GroupingPanel _conversionMethod = null;
        private GroupingPanel _linearCoefficients = null;
        private GroupingPanel _polynomialCoefficients = null;

        /// <summary>
        /// Help button next to the output-calculation combo. Its click shows an explanation of the
        /// R0/R1 calculation.
        /// </summary>
        private ImageButton _imageButton1 = null;

        #endregion

        #region Constructors/Initializers

		public SensorConversionPane()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

        public SensorConversionPane( System.ComponentModel.IContainer container )
		{
			///
			/// Required for Windows.Forms Class Composition Designer support
			///
			container.Add( this );
			InitializeComponent();
		}

        public SensorConversionPane( Control myParent, DataLoggerConfig logger, SensorConfig mySensor )
            : base( myParent, logger )
        {
            _sensor = mySensor;

            // Padding is scaled before InitControls because the layout there reads _xPad and _yPad
            // directly.
            _xPad = ScaleX( _xPad );
            _yPad = ScaleY( _yPad );

            InitControls();
        }

        public bool ConversionDisabled
        {
            get{ return _conversionDisabled; }
        }

        /// <summary>
        /// Writes to the sensor immediately rather than waiting for UpdateSettings, so these values
        /// stay on the sensor even if the pane is left without saving.
        /// </summary>
        private void DisableUnitsConversion()
        {
            _sensor.MeasureType = MeasurementType.DEFAULT;
            _sensor.InputUnits = UnitType.UnitTypes.MICROSTRAIN;
            _sensor.OutputUnits = UnitType.UnitTypes.MICROSTRAIN;
            _sensor.ConversionFactor = 1.0;

            _conversionDisabled = true;
        }

        private void InitControls()
        {
            _linearRB.Text = "Linear";
            _polynomialRB.Text = "Polynomial";

            _conversionMethod = new GroupingPanel( "Conversion Method", true );
            _conversionMethod.Controls.Add( _linearRB );
            _conversionMethod.Location = new System.Drawing.Point( 0,0 );

            _conversionMethod.Margin = new int[] { ScaleY( 5 ), 0, ScaleX( 5 ), ScaleX( 5 ) };

            // Splits the width between two radio buttons after five pads. A width of 240 with
            // _xPad 8 gives (240 - 40) / 2 = 100 each.
            int buttonWide = (Width - 5 * _xPad) / 2;

            _linearRB.Size = new System.Drawing.Size( buttonWide, ScaleY( 15 ) );
            _polynomialRB.Size = new System.Drawing.Size( buttonWide, ScaleY( 15 ) );

            _linearRB.Location = new System.Drawing.Point( ScaleX( 15 ), ScaleY( 25 ) );
            _conversionMethod.Controls.Add( _polynomialRB );
            _polynomialRB.Location = new System.Drawing.Point( _linearRB.Right + _xPad, ScaleY( 25 ) );

            _linearCoefficients = new GroupingPanel( "Linear Coefficients ", true );

            _outCalcSelect.Items.Add( OutputCalculation.FromType( OutputCalculation.Type.R0_MINUS_R1 ) );
            _outCalcSelect.Items.Add( OutputCalculation.FromType( OutputCalculation.Type.R0_PLUS_R1 ) );
            _outCalcSelect.Items.Add( OutputCalculation.FromType( OutputCalculation.Type.R1_MINUS_R0 ) );
            _outCalcSelect.Items.Add( OutputCalculation.FromType( OutputCalculation.Type.DIGITS_ONLY ) );
            
            _conversionMethod.Visible = true;
            // The method group ends one pad below the radio buttons, and both coefficient panels
            // are positioned from its Bottom.
            _conversionMethod.Size = new System.Drawing.Size( this.Width, _linearRB.Bottom + _yPad );
            Controls.Add( _conversionMethod );

            // The initial text is set before the change handler is attached, so loading it does
            // not run SetR0_R1_Behaviour. That case is handled at the end of this method.
            _outCalcSelect.Text = OutputCalculation.FromType( _sensor.OutputCalcType );
            _outCalcSelect.SelectedValueChanged += new EventHandler( _outCalcSelect_SelectedValueChanged );

            _zeroReading.Text = _sensor.ZeroReading.ToString();
            _gageFactor.Text = _sensor.GageFactor.ToString();
            _sensorOffset.Text = _sensor.Offset.ToString();

            _linearCoefficients.Width = Width;

            _linearCoefficients.Margin = new int[] { ScaleY( 5 ), 0, ScaleX( 5 ), ScaleX( 5 ) };
            _linearCoefficients.Xpad = ScaleX( _linearCoefficients.Xpad );
            _linearCoefficients.Ypad = ScaleY( _linearCoefficients.Ypad );
            // Integer arithmetic: _yPad 6 gives 30 / 2 = 15, while _yPad 5 gives 25 / 2 = 12.
            _linearCoefficients.InitialPad = (_yPad * 5)/2;

            _linearCoefficients.CtrlHite = ScaleY( 14 );
            _linearCoefficients.ValueWidth = ScaleX( 100 );
            _linearCoefficients.CtrlFont = new System.Drawing.Font( "Tahoma", 9, FontStyle.Regular );
            _linearCoefficients.AddPropertyDisplayRow( "Output Calculation:", _outCalcSelect );
            // Narrows PrevCtrl to 77 scaled pixels, leaving room for the help button placed to the
            // right of _outCalcSelect.
            _linearCoefficients.PrevCtrl.Width = ScaleX( 77 );

            _linearCoefficients.AddPropertyDisplayRow( "Zero Reading:", _zeroReading );
            _linearCoefficients.AddPropertyDisplayRow( "Gage Factor:", _gageFactor );
            _linearCoefficients.AddPropertyDisplayRow( "Gage Offset:", _sensorOffset );
            _linearCoefficients.Location = new System.Drawing.Point( 0, _conversionMethod.Bottom + _yPad );
            // Panel height runs to one pad below the last row, the offset field.
            _linearCoefficients.Height = _sensorOffset.Bottom + _yPad;
            Controls.Add( _linearCoefficients );

            if(_hiRes)
                _imageButton1 = new ImageButton( true, BelveLio.Resources.MyResources.GetImage( "IMG_Help_32x32" ) );
            else
                _imageButton1 = new ImageButton( true, BelveLio.Resources.MyResources.GetImage( "IMG_Help_16x16" ) );

            _linearCoefficients.Controls.Add( _imageButton1 );
            _imageButton1.Location = new System.Drawing.Point( _outCalcSelect.Right + _xPad/2, _outCalcSelect.Top );
            _imageButton1.Click += new System.EventHandler( _imageButton1_Click );

            _polynomialCoefficients = new GroupingPanel( "Polynomial Coefficients ", true );
            _polynomialCoefficients.Width = Width;

            _polynomialCoefficients.Xpad = ScaleX( _polynomialCoefficients.Xpad );
            _polynomialCoefficients.Ypad = ScaleY( _polynomialCoefficients.Ypad );
            _polynomialCoefficients.InitialPad = (_yPad * 5) / 2;

            _polynomialCoefficients.Margin = new int[] { ScaleY( 5 ), 0, ScaleX( 5 ), ScaleX( 5 ) };
            _polynomialCoefficients.ValueWidth = ScaleX( 107 );

            _polynomialCoefficients.CtrlHite = ScaleY( 14 );
            _polynomialCoefficients.CtrlFont = new System.Drawing.Font( "Tahoma", 9, FontStyle.Regular );
            
            _polyCoef_A.Text = _sensor.PolynomialCoefficientA.ToString();
            _polyCoef_B.Text = _sensor.PolynomialCoefficientB.ToString();
            _polyCoef_C.Text = _sensor.PolynomialCoefficientC.ToString();

            _polynomialCoefficients.AddPropertyDisplayRow( "Coefficient A:", _polyCoef_A );
            _polynomialCoefficients.AddPropertyDisplayRow( "Coefficient B:", _polyCoef_B );
            _polynomialCoefficients.AddPropertyDisplayRow( "Coefficient C:", _polyCoef_C );
            // Shares the linear panel's location. Only visibility tells the two apart.
            _polynomialCoefficients.Location = new System.Drawing.Point( 0, _conversionMethod.Bottom + _yPad );
            _polynomialCoefficients.Height = _polyCoef_C.Bottom + _yPad;
            Controls.Add( _polynomialCoefficients );

            // The radio states are set before CheckedChanged is subscribed, so panel visibility is
            // set explicitly at the end of this method instead.
            _linearRB.Checked = _sensor.IsLinear;
            _polynomialRB.Checked = !_sensor.IsLinear;
            _linearRB.CheckedChanged += new EventHandler( _linearRB_CheckedChanged );

            _nextBtn.Size = new System.Drawing.Size( this.ScaleX( 24 ), this.ScaleY( 24 ) );
            _nextBtn.Location = new System.Drawing.Point( this.Right - this.ScaleX( 29 ),
                            this.Bottom - ScaleY( 47 ) );

            _prevBtn.Size = new System.Drawing.Size( this.ScaleX( 24 ),
													  this.ScaleY( 24 ) );
            _prevBtn.Location = new System.Drawing.Point( this.ScaleX( 5 ),
                            this.Bottom - ScaleY( 47 ) );

            if( _hiRes ) 
            {
                _nextBtn.Image = BelveLio.Resources.MyResources.GetImage( "IMG_Next_48x48" );
                _prevBtn.Image = BelveLio.Resources.MyResources.GetImage( "IMG_Prev_48x48" );
            }
            else 
            {
                _nextBtn.Image = BelveLio.Resources.MyResources.GetImage( "IMG_Next_24x24" );
                _prevBtn.Image = BelveLio.Resources.MyResources.GetImage( "IMG_Prev_24x24" );
            }
            
            _prevBtn.Visible = true;
            _prevBtn.Enabled = true;
            _nextBtn.Visible = true;
            _nextBtn.Enabled = true;

            this.Visible = true;

            // A sensor already saved as DIGITS_ONLY gets the disabled fields and forced units on
            // load, but only when it is in linear mode. The check reads the combo text set
            // earlier, which must parse back to DIGITS_ONLY.
            if( _linearRB.Checked )
            {
                if( _sensor.OutputCalcType == OutputCalculation.Type.DIGITS_ONLY )
                    SetR0_R1_Behaviour();

                _linearCoefficients.Visible = true;
                _polynomialCoefficients.Visible = false;
            }
            else
            {
                _linearCoefficients.Visible = false;
                _polynomialCoefficients.Visible = true;
            }
        }

        private void SetR0_R1_Behaviour()
        {
            // Decides from the combo's current text, not from the sensor's saved type.
            if( OutputCalculation.Type.DIGITS_ONLY == OutputCalculation.FromString( _outCalcSelect.Text ) )
            {
                _zeroReading.Enabled = false;
                _gageFactor.Enabled = false;

                this.DisableUnitsConversion();
            }
            else
            {
                _zeroReading.Enabled = true;
                _gageFactor.Enabled = true;
                // Only the flag is reset here. The units and factor that DisableUnitsConversion
                // wrote stay on the sensor.
                _conversionDisabled = false;
            }
        }

        private void _imageButton1_Click( object sender, System.EventArgs e )
        {
            MessageBox.Show( "The SELSAVIO-405 needs to know this information to correctly convert the sensor output " +
                             "to engineering units.\n\nConsult the calibration sheet to determine if the " +
                             "output, in engineering units, is calculated as G(R0 - R1) or G(R1 - R0).\n\n" +
                             "Refer to the SELSAVIO-405 Vibrating Wire Readout User's Manual for more information.",
                             "Output method calculation", MessageBoxButtons.OK, MessageBoxIcon.Information,
                             MessageBoxDefaultButton.Button1 );
        }

        private void _linearRB_CheckedChanged( object sender, System.EventArgs e )
        {
            // Both panels change together, so exactly one is shown at a time.
            _linearCoefficients.Visible = _linearRB.Checked;
            _polynomialCoefficients.Visible = !_linearRB.Checked;
        }


        private void _outCalcSelect_SelectedValueChanged( object sender, EventArgs e )
        {
            SetR0_R1_Behaviour();
        }

        public override void setErrorMessage( string blah )
        {
            errorMessageLabel.Visible = true;
            errorMessageLabel.Text = blah;
        }

        public override void setLoggerModel( DataLoggerModel.DataLoggerModels model )
        {
        }

        public override void NextButtonClickAction()
        {
            // Only sets the wait cursor. No settings are written here.
            Cursor.Current = Cursors.WaitCursor;
        }

        public override void PreviousButtonClickAction()
        {
        }

        public override void UpdateSettings()
        {
            // Only the active method's fields are copied back, so the other method's saved values
            // are kept as they were.
            _sensor.IsLinear = _linearRB.Checked;

            if( _sensor.IsLinear )
            {
                // Converts the combo text back to an OutputCalculation.Type.
                _sensor.OutputCalcType = OutputCalculation.FromString( _outCalcSelect.Text );
                _sensor.ZeroReading = ParseDouble( _zeroReading.Text );
                _sensor.GageFactor = ParseDouble( _gageFactor.Text );
                _sensor.Offset = ParseDouble( _sensorOffset.Text );
            }
            else
            {
                _sensor.PolynomialCoefficientA = ParseDouble( _polyCoef_A.Text );
                _sensor.PolynomialCoefficientB = ParseDouble( _polyCoef_B.Text );
                _sensor.PolynomialCoefficientC = ParseDouble( _polyCoef_C.Text );
            }
        }

        /// <summary>
        /// Double.Parse uses the current culture, matching the ToString calls that filled the
        /// boxes. Empty text, malformed text or any other exception from the parse gives NaN, so
        /// invalid entries reach the sensor as NaN rather than raising an error.
        /// </summary>
        private double ParseDouble( string val )
        {
            double retVal = Double.NaN;

            try
            {
                retVal = Double.Parse( val );
            }
            catch( Exception ) { }

            return retVal;
        }

        #endregion
    } // END class SensorConversionPane : DialogPane
} // END namespace BelveLio.Settings.Sensor
