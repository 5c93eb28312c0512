/*
 * Lets the user pick a sensor's measurement type, input units and output units from the
 * conversions the workspace manager holds, and shows the matching conversion factor read-only.
 * InitControls sorts every conversion into a list for its measurement type and selects the
 * sensor's current type. It then fills the input combo, then the output combo filtered by the
 * chosen input, then the factor, in that order because each step reads the previous combo's text.
 * The selection handlers repeat that chain from the combo that changed, and the _changing flag
 * stops the combos' own events from re-entering it. UpdateSettings copies the final choices back
 * onto the sensor.
 */
using BelveLio;
using JallaNix.Workspace.Manager;
using BelveLio.Resources;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using JallaNix.Workspace.Configuration;
using JallaNix.Workspace.Conversions;
using JallaNix.Workspace.Models;
using DataLoggerModels = JallaNix.Workspace.Models.DataLoggerModel.DataLoggerModels;

namespace BelveLio.Settings.Sensor
{
    public class UnitsConversionPane : BelveLio.Settings.DialogPane
    {
        /// <summary>
        /// Set while a Populate method rewrites a units combo, so the SelectedIndexChanged events
        /// raised by that rewrite do not start another repopulation.
        /// </summary>
        private bool _changing = false;
        private bool _conversionDisabled = false;
        private ComboBox _measurementTypeCB = new ComboBox();
        private ComboBox _inputUnitsCB = new ComboBox();
        private ComboBox _outputUnitsCB = new ComboBox();
        private TextBox _conversionFactor = new TextBox();
        /// <summary>
        /// Holds one list of conversions per measurement type, indexed by the enum's integer value;
        /// PopulateMeasurementCombo creates and fills the lists.
        /// </summary>
        private List<JallaNix.Workspace.Conversions.UnitConversion>[] _conversionsLists = new List<JallaNix.Workspace.Conversions.UnitConversion>[BelveLio.utils.Utils.getEnumValues<MeasurementType>().Count];
        private SensorConfig _sensor = null;
        private GroupingPanel _conversionPane = null;
        private IContainer components = null;

        #region Constructors
        public UnitsConversionPane() { InitializeComponent(); }
        /// <summary>
        /// The designer constructors only create the component container and never call
        /// InitControls, so the combos stay empty and no sensor is attached.
        /// </summary>
        public UnitsConversionPane(IContainer container)
        {
            container.Add(this);
            InitializeComponent();
        }
        public UnitsConversionPane(Control myParent, DataLoggerConfig logger, SensorConfig mySensor, int bot) : base(myParent, logger)
        {
            _sensor = mySensor;
            InitControls(bot);
        }
        /// <summary>
        /// Places the navigation buttons relative to the base pane's bottom edge less 17 scaled
        /// pixels; the other overload lets the caller give that edge.
        /// </summary>
        public UnitsConversionPane(Control myParent, DataLoggerConfig logger, SensorConfig mySensor) : base(myParent, logger)
        {
            _sensor = mySensor;
            InitControls(base.Bottom - base.ScaleY(17));
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Enables or disables the three combos together; the factor box is read-only in every
        /// case, so it is left alone.
        /// </summary>
        public bool ConversionDisabled
        {
            get { return _conversionDisabled; }
            set
            {
                _conversionDisabled = value;
                _measurementTypeCB.Enabled = !_conversionDisabled;
                _inputUnitsCB.Enabled = !_conversionDisabled;
                _outputUnitsCB.Enabled = !_conversionDisabled;
            }
        }
        #endregion

        #region Private Methods
        private void InitControls(int baseBottom)
        {
            // Converts the inherited paddings to scaled pixels in place.
            _xPad = base.ScaleX(_xPad);
            _yPad = base.ScaleY(_yPad);
            Cursor.Current = Cursors.WaitCursor;
            MeasurementType mtype = _sensor.MeasureType;
            // Must run before SelectedIndex is set, because it creates the items and the per-type
            // lists; the index assumes item positions match the enum's integer values.
            PopulateMeasurementCombo();
            _measurementTypeCB.SelectedIndex = (int)mtype;
            // Attached after the initial selection so that selecting the sensor's type does not
            // run the handler; the three Populate calls below do that work once.
            _measurementTypeCB.SelectedIndexChanged += new EventHandler(_measurementTypeCB_SelectedIndexChanged);
            // Input comes before output, and output before the factor, because
            // PopulateOutputCombos filters by the input combo's text and PopulateConversionFactor
            // matches on both.
            PopulateInputCombos(mtype);
            PopulateOutputCombos(mtype);
            PopulateConversionFactor(mtype);
            // Attached after the initial fill so the first population is not repeated by the
            // combos' events.
            _inputUnitsCB.SelectedIndexChanged += new EventHandler(_inputUnitsCB_SelectedIndexChanged);
            _outputUnitsCB.SelectedIndexChanged += new EventHandler(_outputUnitsCB_SelectedIndexChanged);

            _conversionPane = new GroupingPanel("Unit Conversion (Sensor " + _sensor.ChannelNumber.ToString() + ")", true);
            _conversionPane.Location = new Point(base.ScaleX(5), base.ScaleY(5));
            _conversionPane.Width = base.Width - base.ScaleX(10);
            _conversionPane.Xpad = _xPad;
            _conversionPane.Ypad = _yPad;
            // Top padding inside the group is 2.25 times the row padding; for example, a scaled
            // _yPad of 8 gives 18.
            _conversionPane.InitialPad = (int)(_yPad * 2.25);
            _conversionPane.InterPad = base.ScaleY(5);
            _conversionPane.ValueWidth = base.ScaleX(90);
            _conversionPane.CtrlHite = base.ScaleY(18);
            _conversionPane.AddPropertyDisplayRow("Measurement:", _measurementTypeCB);
            _conversionPane.AddPropertyDisplayRow("Input Units:", _inputUnitsCB);
            _conversionPane.AddPropertyDisplayRow("Output Units:", _outputUnitsCB);
            // The text box row gets a smaller height than the three combo rows.
            _conversionPane.CtrlHite = base.ScaleY(16);
            _conversionPane.AddPropertyDisplayRow("Conversion Factor:", _conversionFactor);
            _conversionFactor.ReadOnly = true;
            errorMessageLabel.Visible = false;
            // Sizes the group so it ends one padding below the last added row.
            _conversionPane.Height = _conversionPane.PrevCtrl.Bottom + _yPad;
            _conversionPane.Visible = true;
            base.Controls.Add(_conversionPane);

            _nextBtn.Size = new Size(base.ScaleX(24), base.ScaleY(24));
            // Both buttons are 24 by 24 scaled pixels; Next sits 29 scaled pixels in from the
            // right, and both share a top 30 scaled pixels above baseBottom.
            _nextBtn.Location = new Point(base.Right - base.ScaleX(29), baseBottom - base.ScaleY(30));
            _prevBtn.Size = new Size(base.ScaleX(24), base.ScaleY(24));
            _prevBtn.Location = new Point(_xPad, _nextBtn.Top);
            // When _hiRes is set, the 48x48 images are used in the same scaled 24x24 buttons.
            _nextBtn.Image = MyResources.GetImage(_hiRes ? "IMG_Next_48x48" : "IMG_Next_24x24");
            _prevBtn.Image = MyResources.GetImage(_hiRes ? "IMG_Prev_48x48" : "IMG_Prev_24x24");
            _prevBtn.Visible = true;
            _prevBtn.Enabled = true;
            _nextBtn.Visible = true;
            _nextBtn.Enabled = true;

            base.Controls.Add(errorMessageLabel);
            // The label fills the gap between the buttons: a pane 300 wide with 24-wide buttons
            // and a 3-pixel margin gives 300 - 2*(24+3) = 246. The label is two button heights
            // tall.
            errorMessageLabel.Size = new Size(_conversionPane.Width - 2 * (_prevBtn.Width + base.ScaleX(3)), _prevBtn.Height * 2);
            errorMessageLabel.Location = new Point(_prevBtn.Right + _xPad, _prevBtn.Top);
            errorMessageLabel.Visible = false;
            base.Visible = true;
            Cursor.Current = Cursors.Default;
        }
        private void _measurementTypeCB_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The combo items are the enum names, so parsing the displayed text, ignoring case,
            // recovers the selected type.
            MeasurementType mtype = (MeasurementType)Enum.Parse(typeof(MeasurementType), _measurementTypeCB.Text, true);
            PopulateInputCombos(mtype);
            PopulateOutputCombos(mtype);
            PopulateConversionFactor(mtype);
        }
        /// <summary>
        /// Changing the input reloads the outputs valid for it and then the factor; this is skipped
        /// while a Populate call is rewriting the combos.
        /// </summary>
        private void _inputUnitsCB_SelectedIndexChanged(object sender, EventArgs e)
        {
            MeasurementType mtype = (MeasurementType)Enum.Parse(typeof(MeasurementType), _measurementTypeCB.Text, true);
            if (!_changing)
            {
                PopulateOutputCombos(mtype);
                PopulateConversionFactor(mtype);
            }
        }
        private void _outputUnitsCB_SelectedIndexChanged(object sender, EventArgs e)
        {
            MeasurementType mtype = (MeasurementType)Enum.Parse(typeof(MeasurementType), _measurementTypeCB.Text, true);
            if (!_changing)
                PopulateConversionFactor(mtype);
        }

        /// <summary>
        /// Adds one item per measurement type and uses the index that Add returns to create that
        /// type's list, then drops each workspace conversion into the list for its Type.
        /// </summary>
        private void PopulateMeasurementCombo()
        {
            _measurementTypeCB.Items.Clear();
            foreach (MeasurementType mtype in BelveLio.utils.Utils.getEnumValues<MeasurementType>())
            {
                int index = _measurementTypeCB.Items.Add(mtype.ToString());
                _conversionsLists[index] = new List<JallaNix.Workspace.Conversions.UnitConversion>();
            }
            foreach (JallaNix.Workspace.Conversions.UnitConversion conv in WorkspaceManager.getInstance().Conversions)
            {
                _conversionsLists[(int)conv.Type].Add(conv);
            }
        }
        /// <summary>
        /// Fills the input combo with the distinct FromUnitName values for the type and clears the
        /// output items, which PopulateOutputCombos must refill afterwards. Returns at once if
        /// another population is already in progress.
        /// </summary>
        private void PopulateInputCombos(MeasurementType mt)
        {
            if (_changing)
                return;

            _changing = true;
            bool bFoundIt = false;
            int indx = (int)mt;
            string availUnit = "";

            _inputUnitsCB.Items.Clear();
            _outputUnitsCB.Items.Clear();

            foreach (JallaNix.Workspace.Conversions.UnitConversion conv in _conversionsLists[indx])
            {
                availUnit = conv.FromUnitName;
                if (!_inputUnitsCB.Items.Contains(availUnit))
                {
                    _inputUnitsCB.Items.Add(availUnit);
                }
            }
            // The candidate is the combo's current text, or the sensor's saved input unit name
            // when that text is empty. It is kept if listed; otherwise the first item is taken, or
            // empty when the type has no conversions.
            availUnit = _inputUnitsCB.Text;
            if (availUnit == "") availUnit = UnitType.GetName(_sensor.InputUnits);
            foreach (object item in _inputUnitsCB.Items)
            {
                if (availUnit == (string)item) bFoundIt = true;
            }
            if (bFoundIt)
                _inputUnitsCB.Text = availUnit;
            else
                _inputUnitsCB.Text = (_inputUnitsCB.Items != null && _inputUnitsCB.Items.Count > 0 ? (string)_inputUnitsCB.Items[0] : "");
            _changing = false;
        }
        /// <summary>
        /// Lists only the distinct ToUnitName values of conversions whose FromUnit equals the input
        /// combo's unit; with conversions A→B, A→C and B→A and input A, the outputs are B and C.
        /// </summary>
        private void PopulateOutputCombos(MeasurementType mt)
        {
            if (_changing)
                return;

            _changing = true;
            bool bFoundIt = false;
            int indx = (int)mt;
            string availUnit = "";
            JallaNix.Workspace.Conversions.UnitType.UnitTypes fromType = JallaNix.Workspace.Conversions.UnitType.GetEnum(_inputUnitsCB.Text);

            _outputUnitsCB.Items.Clear();

            foreach (JallaNix.Workspace.Conversions.UnitConversion conv in _conversionsLists[indx])
            {
                if (fromType.Equals(conv.FromUnit))
                {
                    availUnit = conv.ToUnitName;
                    if (!_outputUnitsCB.Items.Contains(availUnit))
                    {
                        _outputUnitsCB.Items.Add(availUnit);
                    }
                }
            }
            // Uses the same selection rule as the input combo, falling back to the sensor's saved
            // output unit name.
            availUnit = _outputUnitsCB.Text;
            if (availUnit == "") availUnit = UnitType.GetName(_sensor.OutputUnits);
            foreach (object item in _outputUnitsCB.Items)
            {
                if (availUnit == (string)item) bFoundIt = true;
            }
            if (bFoundIt)
                _outputUnitsCB.Text = availUnit;
            else
                _outputUnitsCB.Text = (_outputUnitsCB.Items != null && _outputUnitsCB.Items.Count > 0 ? (string)_outputUnitsCB.Items[0] : "");

            _changing = false;
        }
        /// <summary>
        /// Shows the Factor of the first conversion whose unit names match both combos, and the
        /// sensor's stored factor when none matches. It is not guarded by _changing, so it runs
        /// whenever called.
        /// </summary>
        private void PopulateConversionFactor(MeasurementType mt)
        {
            bool bFoundIt = false;
            int indx = (int)mt;
            foreach (JallaNix.Workspace.Conversions.UnitConversion conv in _conversionsLists[indx])
            {
                if (conv.FromUnitName == _inputUnitsCB.Text && conv.ToUnitName == _outputUnitsCB.Text)
                {
                    bFoundIt = true;
                    _conversionFactor.Text = conv.Factor.ToString();
                    break;
                }
            }
            if (!bFoundIt)
                _conversionFactor.Text = _sensor.ConversionFactor.ToString();
        }
        #endregion

        #region Base DialogPanel Methods
        /// <summary>
        /// Shows the text in the label between the navigation buttons, which InitControls leaves
        /// hidden.
        /// </summary>
        public override void setErrorMessage(string blah)
        {
            errorMessageLabel.Visible = true;
            errorMessageLabel.Text = blah;
        }
        /// <summary>
        /// The navigation and logger-model hooks of the base pane have no effect here.
        /// </summary>
        public override void NextButtonClickAction() { }
        public override void PreviousButtonClickAction() { }
        public override void setLoggerModel(DataLoggerModels model) { }
        /// <summary>
        /// Writes the measurement type and both unit names back to the sensor as enum values parsed
        /// from the combo texts.
        /// </summary>
        public override void UpdateSettings()
        {
            _sensor.MeasureType = (MeasurementType)Enum.Parse(typeof(MeasurementType), _measurementTypeCB.Text, true);
            _sensor.InputUnits = UnitType.GetEnum(_inputUnitsCB.Text);
            _sensor.OutputUnits = UnitType.GetEnum(_outputUnitsCB.Text);
            // If the factor text does not convert to a double, the exception is caught and the
            // sensor keeps its earlier factor, while its type and units are already updated.
            try
            {
                _sensor.ConversionFactor = Convert.ToDouble(_conversionFactor.Text.Trim());
            }
            catch (ParseException pe)
            {
                string blah = pe.Message;
            }
            catch (Exception e)
            {
                string blah = e.Message;
            }
        }
        #endregion

        #region Components
        /// <summary>
        /// Disposes the designer container before the base pane's own disposal.
        /// </summary>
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
            this.components = new System.ComponentModel.Container();
        }
        #endregion
    }
}
