/*
 * Builds a settings page that edits how one sensor's readings are converted: either as a linear
 * set (output calculation, zero reading, gage factor, offset) or as three polynomial coefficients.
 * The full constructor stores the SensorConfig and lays out all controls once, and the two radio
 * buttons decide which of the two stacked coefficient panels is shown. Choosing the digits-only
 * calculation, or a sensor type whose name contains MEMS, greys out inputs and resets the sensor's
 * unit conversion at once. The typed coefficients reach the SensorConfig only when UpdateSettings
 * parses them.
 */
using System;
using System.Windows.Forms;
using JallaNix.Workspace.Configuration;
using JallaNix.Workspace.Conversions;
using BelveLio;
using BelveLio.Settings;
using BelveLio.Resources;
using JallaNix.Workspace.Models;

namespace Caltetix.Settings.Sensor
{
	public class SensorConversionPane : DialogPane
	{
		/// <summary>
		/// Set to true whenever DisableUnitsConversion runs and cleared when a calculation other
		/// than digits only is chosen; it is read through ConversionDisabled.
		/// </summary>
		private bool _conversionDisabled = false;

		private System.ComponentModel.IContainer components = null;
		private RadioButton _linearRB = new RadioButton();
		private RadioButton _polynomialRB = new RadioButton();
		private GroupingPanel _conversionMethod = null;

		private ComboBox _outCalcSelect = new ComboBox();
		private TextBox _zeroReading = new TextBox();
		private TextBox _gageFactor = new TextBox();
		private TextBox _sensorOffset = new TextBox();
		private GroupingPanel _linearCoefficients = null;

		private TextBox _polyCoef_A = new TextBox();
		private TextBox _polyCoef_B = new TextBox();
		private TextBox _polyCoef_C = new TextBox();
		private GroupingPanel _polynomialCoefficients = null;
		private ImageButton _imageButton1 = null;

		private SensorConfig _sensor = null;

		protected override void Dispose( bool disposing )
		{
			if ( disposing && ( components != null ) )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
		}

		/// <summary>
		/// Only creates the components container; no sensor is stored and no controls are laid out,
		/// so the pane stays empty.
		/// </summary>
		public SensorConversionPane() : base()
		{
			InitializeComponent();
		}

		public SensorConversionPane( System.ComponentModel.IContainer container ) : base()
		{
			container.Add( this );
			InitializeComponent();
		}

		/// <summary>
		/// This constructor does the real setup: mySensor must not be null because InitControls
		/// reads it at once, and bot is the bottom edge used to place the previous and next
		/// buttons.
		/// </summary>
		public SensorConversionPane( Control myParent, DataLoggerConfig logger, SensorConfig mySensor, int bot ) : base( myParent,logger )
		{
			_sensor = mySensor;
			InitControls( bot );
		}

		public bool ConversionDisabled { get { return _conversionDisabled; } }

		private void InitControls( int baseBottom )
		{
			// The inherited paddings are scaled in place, so InitControls must run only once per
			// pane or they would be scaled twice.
			_xPad = base.ScaleX( _xPad );
			_yPad = base.ScaleY( _yPad );
			_linearRB.Text = "Linear";
			_polynomialRB.Text = "Polynomial";

			_conversionMethod = new GroupingPanel( "Conversion Method", true );
			_conversionMethod.Location = new System.Drawing.Point( base.ScaleX( 5 ), base.ScaleY( 5));
			_conversionMethod.Width = Width - base.ScaleX( 10 );
			_conversionMethod.Controls.Add( _linearRB );
			// The two buttons share the panel width minus three paddings; for example, a width of
			// 220 and a pad of 6 give (220 - 18) / 2 = 101 each.
			int rbWidth = ( _conversionMethod.Width - 3 * _xPad ) / 2;
			_linearRB.Size = new System.Drawing.Size( rbWidth, base.ScaleY( 16 ) );
			_polynomialRB.Size = new System.Drawing.Size( rbWidth, base.ScaleY( 16 ) );
			// This centres the pair: with Width 230 at unit scale, (230 - 10 - (101 + 6 + 101)) /
			// 2 = 6.
			int startX = ( Width - base.ScaleX( 10 ) - ( _linearRB.Width + _xPad + _polynomialRB.Width ) ) / 2;
			_linearRB.Location = new System.Drawing.Point( startX, 2 * _yPad );
			
			_conversionMethod.Controls.Add( _polynomialRB );
			_polynomialRB.Location = new System.Drawing.Point( _linearRB.Right + _xPad, 2 * _yPad );
			_conversionMethod.Height = _linearRB.Bottom + _yPad;
			this.Controls.Add( _conversionMethod );
			_conversionMethod.Visible = true;

			_linearCoefficients = new GroupingPanel( "Linear Coefficients (Sensor " + _sensor.ChannelNumber.ToString() + ")", true );
			// A sensor type whose name contains MEMS gets a fixed R0 + R1 calculation, with the
			// method buttons and the dropdown disabled and its unit conversion reset on the sensor
			// immediately.
			if ( _sensor.Type.ToString().Contains( "MEMS" ) )
			{
				_linearRB.Enabled = false;
				_polynomialRB.Enabled = false;
				_outCalcSelect.Items.Add( OutputCalculation.FromType( OutputCalculation.Type.R0_PLUS_R1 ) );
				_outCalcSelect.Enabled = false;

				//kill unit conversions etc... set MeasurementType to.. whatever is the generic case
				DisableUnitsConversion();
			}
			else
			{
				// The checked-changed handler is attached only on this branch, so MEMS panels
				// change coefficient panels only through the direct call further down.
				_linearRB.CheckedChanged += new EventHandler( _linearRB_CheckedChanged );
				_outCalcSelect.Items.Add ( OutputCalculation.FromType ( OutputCalculation.Type.R0_MINUS_R1 ) );
				_outCalcSelect.Items.Add ( OutputCalculation.FromType ( OutputCalculation.Type.R1_MINUS_R0 ) );
				_outCalcSelect.Items.Add ( OutputCalculation.FromType ( OutputCalculation.Type.R0_PLUS_R1 ) );
				_outCalcSelect.Items.Add ( OutputCalculation.FromType ( OutputCalculation.Type.DIGITS_ONLY ) );
			}
			
			_outCalcSelect.Text = OutputCalculation.FromType ( _sensor.OutputCalcType );
			// The handler is subscribed after the initial Text is set, so that assignment is made
			// before the handler is attached.
			_outCalcSelect.SelectedValueChanged += new EventHandler( _outCalcSelect_SelectedValueChanged );
			
			_zeroReading.Text = _sensor.ZeroReading.ToString();
			_gageFactor.Text = _sensor.GageFactor.ToString();
			_sensorOffset.Text = _sensor.Offset.ToString();
			_linearCoefficients.Width = Width - base.ScaleX( 10 );
			_linearCoefficients.ValueWidth = base.ScaleX( 77 );
			_linearCoefficients.Xpad = _xPad;
			_linearCoefficients.Ypad = _yPad;
			_linearCoefficients.InitialPad = ( int ) ( 2.25 * _yPad );
			_linearCoefficients.InterPad = base.ScaleY( 5 );
			_linearCoefficients.CtrlHite = base.ScaleY( 18 );

			// ValueWidth and CtrlHite are changed after this row, so the dropdown row and the
			// three text-box rows are added with different widths and heights.
			_linearCoefficients.AddPropertyDisplayRow( "Output Calculation:", _outCalcSelect );
			_linearCoefficients.ValueWidth = base.ScaleX( 107 );
			_linearCoefficients.CtrlHite = base.ScaleY( 16 );
			_linearCoefficients.AddPropertyDisplayRow( "Zero Reading:", _zeroReading );
			_linearCoefficients.AddPropertyDisplayRow( "Gage Factor:", _gageFactor );
			_linearCoefficients.AddPropertyDisplayRow( "Offset:",_sensorOffset );

			_linearCoefficients.Location = new System.Drawing.Point( base.ScaleX( 5 ), _conversionMethod.Bottom + _yPad );
			// The height is taken from the bottom of the last text box, so it depends on the rows
			// having been placed by the calls above.
			_linearCoefficients.Height = _sensorOffset.Bottom + _yPad;
			this.Controls.Add( _linearCoefficients );

			//fix the Output Calculation dropdown box to match the other dropboxes
			_outCalcSelect.Left = _zeroReading.Left;
			( (Label)_outCalcSelect.Tag).Width = ( (Label)_zeroReading.Tag).Width;

			_imageButton1 = new ImageButton( true,
				BelveLio.Resources.MyResources.GetImage( _hiRes ? "IMG_Help_32x32" : "IMG_Help_16x16" ) );
			this._linearCoefficients.Controls.Add( _imageButton1 );
			
			// The help button is placed after the dropdown has been lined up with the text boxes,
			// so it sits half a pad to the right of the moved dropdown.
			_imageButton1.Location = new System.Drawing.Point( _outCalcSelect.Right + _xPad/2, _outCalcSelect.Top );
			_imageButton1.Click += new EventHandler( _imageButton1_Click );


			_polynomialCoefficients = new GroupingPanel( "Polynomial Coefficients (Sensor " + _sensor.ChannelNumber.ToString() + ")", true );
			_polynomialCoefficients.Xpad = _xPad;
			_polynomialCoefficients.Ypad = _yPad;
			// This panel uses the same location as the linear panel, and only one of the two is
			// visible at a time.
			_polynomialCoefficients.Location = new System.Drawing.Point( base.ScaleX( 5 ), _conversionMethod.Bottom + _yPad );
			_polynomialCoefficients.Width = Width - base.ScaleX( 10 );
			_polynomialCoefficients.CtrlHite = base.ScaleY( 16 );
			_polynomialCoefficients.ValueWidth = base.ScaleX( 107 );
			_polynomialCoefficients.InitialPad = ( int ) ( 2.25 * _yPad );
			_polynomialCoefficients.InterPad = _linearCoefficients.InterPad;

			_polyCoef_A.Text = _sensor.PolynomialCoefficientA.ToString();
			_polyCoef_B.Text = _sensor.PolynomialCoefficientB.ToString();
			_polyCoef_C.Text = _sensor.PolynomialCoefficientC.ToString();
			
			_polynomialCoefficients.AddPropertyDisplayRow( "Coefficient A:", _polyCoef_A );
			_polynomialCoefficients.AddPropertyDisplayRow( "Coefficient B:", _polyCoef_B );
			_polynomialCoefficients.AddPropertyDisplayRow( "Coefficient C:", _polyCoef_C );
			_polynomialCoefficients.Height = _polyCoef_C.Bottom + _yPad;
			this.Controls.Add( _polynomialCoefficients );

			_nextBtn.Size = new System.Drawing.Size( base.ScaleX( 24 ), base.ScaleY( 24 ) );
			_prevBtn.Size = new System.Drawing.Size( base.ScaleX( 24 ), base.ScaleY( 24 ) );
			_nextBtn.Image = BelveLio.Resources.MyResources.GetImage( this._hiRes ?"IMG_Next_48x48" : "IMG_Next_24x24" );
			_prevBtn.Image = BelveLio.Resources.MyResources.GetImage( this._hiRes ? "IMG_Prev_48x48" : "IMG_Prev_24x24" );
			// The buttons sit 30 scaled units above baseBottom, with the previous button at the
			// left pad and the next button 29 units in from the right edge.
			_prevBtn.Location = new System.Drawing.Point( _xPad, baseBottom - base.ScaleY( 30 ) );
			_nextBtn.Location = new System.Drawing.Point( Right - base.ScaleX( 29 ), _prevBtn.Top );
			_prevBtn.Visible = true;
			_prevBtn.Enabled = true;
			_nextBtn.Visible = true;
			_nextBtn.Enabled = true;

			// If IsLinear is false and the box is already unchecked, no change event fires, so
			// the polynomial button and panel visibility are applied directly.
			_linearRB.Checked = _sensor.IsLinear;
			_polynomialRB.Checked = !_sensor.IsLinear;
			if ( !_sensor.IsLinear ) _linearRB_CheckedChanged( _linearRB, EventArgs.Empty );

			this.Controls.Add( errorMessageLabel );
			this.Visible = true;
			// The error label fills the gap between the two buttons, leaving 3 units of margin per
			// button, and is twice as tall as a button.
			errorMessageLabel.Size = new System.Drawing.Size( ( _linearCoefficients.Width - 2 * ( _prevBtn.Width + base.ScaleX( 3 ) ) ), _prevBtn.Height * 2 );
			errorMessageLabel.Location = new System.Drawing.Point( _prevBtn.Right + _xPad, _prevBtn.Top );
			errorMessageLabel.Visible = false;
		}

		private void _outCalcSelect_SelectedValueChanged( object sender, EventArgs e )
		{
			SetR0_R1_Behaviour();
		}
		private void SetR0_R1_Behaviour()
		{
			// Digits only disables the zero reading and the gage factor but leaves the offset
			// editable.
			if ( OutputCalculation.Type.DIGITS_ONLY == OutputCalculation.FromString( _outCalcSelect.Text ) )
			{
				_zeroReading.Enabled = false;
				_gageFactor.Enabled = false;
				//also kill Unit conversion
				DisableUnitsConversion();
			}
			else
			{
				_zeroReading.Enabled = true;
				_gageFactor.Enabled = true;
				// Only the flag is cleared here; the measure type, units and factor written by
				// DisableUnitsConversion remain on the sensor.
				_conversionDisabled = false;
			}
		}

		private void DisableUnitsConversion() 
		{
				// These writes go straight to the SensorConfig and take effect on it before
				// UpdateSettings runs.
				_sensor.MeasureType = MeasurementType.DEFAULT;
				_sensor.InputUnits = UnitType.UnitTypes.OTHER;
				_sensor.OutputUnits = UnitType.UnitTypes.OTHER;
				_sensor.ConversionFactor = 1.0;
				_conversionDisabled = true;
		}

		private void _imageButton1_Click( object sender, EventArgs e )
		{
			MessageBox.Show(
				"LogView needs to know this information to adjust for " +
				"possible sign mismatches between the logger and the sensor." +
				"\n\nPlease consult your calibration sheet to determine " +
				"if the output, in engineering units, is calculated as " +
				"G(R0 - R1) or G(R1 - R0)." +
				"\n\nRefer to the LogView Mobile User's Manual for more information.",
				"Output method calculation" );
		}

		private void _linearRB_CheckedChanged( object sender, EventArgs e )
		{
			int bottom = 0;
			// The two panels share one location, so toggling their visibility changes which
			// coefficient set the user sees.
			_linearCoefficients.Visible = _linearRB.Checked;
			_polynomialCoefficients.Visible = !_linearRB.Checked;
			if ( _linearRB.Checked )
			{
				// This reapplies the digits-only state from the sensor's stored calculation type,
				// not from the current dropdown text.
				if ( OutputCalculation.Type.DIGITS_ONLY == _sensor.OutputCalcType ) SetR0_R1_Behaviour();
				bottom = _linearCoefficients.Bottom + _yPad;
			}
			else
				bottom = _polynomialCoefficients.Bottom + _yPad;
		}

		public override void setErrorMessage( string blah )
		{
			errorMessageLabel.Visible = true;
			errorMessageLabel.Text = blah;
		}

		public override void NextButtonClickAction()
		{
			Cursor.Current = Cursors.WaitCursor;
		}

		public override void PreviousButtonClickAction()
		{
		}

		public override void UpdateSettings()
		{
			// Only the fields for the chosen method are written; the other set keeps its earlier
			// values on the sensor.
			_sensor.IsLinear = _linearRB.Checked;
			if ( _sensor.IsLinear )
			{
				_sensor.OutputCalcType = OutputCalculation.FromString( _outCalcSelect.Text );
				// double.Parse throws FormatException on non-numeric text and nothing here catches
				// it, so fields assigned before the failing one, such as IsLinear and
				// OutputCalcType, are already changed.
				_sensor.ZeroReading = double.Parse( _zeroReading.Text );
				_sensor.GageFactor = double.Parse( _gageFactor.Text );
				_sensor.Offset = double.Parse( _sensorOffset.Text );
			}
			else
			{
				_sensor.PolynomialCoefficientA = double.Parse( _polyCoef_A.Text );
				_sensor.PolynomialCoefficientB = double.Parse( _polyCoef_B.Text );
				_sensor.PolynomialCoefficientC = double.Parse( _polyCoef_C.Text );
			}
		}

		public override void setLoggerModel( DataLoggerModel.DataLoggerModels model )
		{
		}
	}
}
