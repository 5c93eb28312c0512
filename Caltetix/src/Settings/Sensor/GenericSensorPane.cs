/*
 * A dialog pane that shows and edits the general settings of one sensor of a data logger. The
 * three-argument constructor stores the SensorConfig and calls InitControls. InitControls fills
 * the fields from the sensor, limits the type list by logger model, lays the rows out on a
 * grouping panel, and places the previous/next buttons and the error label. Changing the type
 * reloads the model list through PopulateSensors. UpdateSettings copies the edits back into the
 * same SensorConfig, so the sensor changes only when UpdateSettings runs, apart from the LC1/LC2
 * forced enable.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using JallaNix.Workspace.Configuration;
using JallaNix.Workspace.Models;

namespace Caltetix.Settings.Sensor
{
    /// <summary>
    /// Sensor settings for generic sensors that require no special formats.
    /// </summary>
	public class GenericSensorPane : BelveLio.Settings.DialogPane
	{
        #region Constructor
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// This constructor and the container one only create the components container; they set no
        /// sensor and build no controls.
        /// </summary>
        public GenericSensorPane()
        {
            InitializeComponent();
        }

		/// <summary>
		/// Adding the pane to the container lets the container dispose it together with its other
		/// components.
		/// </summary>
		public GenericSensorPane(System.ComponentModel.IContainer container)
		{
			///
			/// Required for Windows.Forms Class Composition Designer support
			///
			container.Add(this);
			InitializeComponent();
		}

		public GenericSensorPane(Control myParent, DataLoggerConfig logger, SensorConfig mySensor, int bot)
            :base(myParent, logger)
		{
            // This must be set before InitControls, which reads the sensor throughout; bot is the
            // bottom edge used to place the buttons.
            _sensor = mySensor;

            InitControls(bot);
        }

		#endregion Constructor

		#region Control Definitions

		#region Displays and Buttons
        // first group of settings
        private TextBox _idField = new TextBox();
        private TextBox _nameField = new TextBox();
        private TextBox _descriptionField = new TextBox();
        private TextBox _dateCreatedField = new TextBox();

        // second group of settings
        private ComboBox _typeCB = new ComboBox();
        private ComboBox _modelCB = new ComboBox();
        /// <summary>
        /// Holds the strings "Enabled" and "Disabled"; UpdateSettings treats any text other than
        /// "Enabled" as disabled.
        /// </summary>
        private ComboBox _sensorEnabled = new ComboBox();

        // reference to the settings object
        private SensorConfig _sensor = null;   // pointer to settings.Sensors[] entry

        // group settings panel
        private BelveLio.GroupingPanel _genSetsPane = null;
        #endregion Displays and Buttons

        #endregion Control Definitions

        #region Component Designer generated code

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Managed components are released only on an explicit Dispose; the base class is
            // disposed in both cases.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }

        #endregion Dispose and Designer (if any)

        #region Initialization

        /// <summary>
        /// Initializes the basic controls
        /// </summary>
        /// <param name="baseBottom"></param>
        private void InitControls(int baseBottom)
        {
            /// Adjust spacing and paddgin to hi res units
            _xPad = ScaleX(_xPad);  _yPad = ScaleY(_yPad);

            _sensorEnabled.Items.Add("Enabled");
            _sensorEnabled.Items.Add("Disabled");

            _idField.Text = _sensor.Id;
            _nameField.Text = _sensor.Name;
            _descriptionField.Text = _sensor.Description;

            // Stays true unless the logger model is LC1 or LC2.
            bool canChangeSensorEnabled = true;

            // The allowed sensor types depend on the logger model. LC1 and LC2 sensors are
            // forced on, and their enabled box is locked.
            switch (_dataLoggerCfg.Model)
            {
                // For LC3 the type list is the _typeNames entries at positions 3, 4 and 5, chosen
                // by position rather than by SensorType.
                case DataLoggerModel.DataLoggerModels.LC3:
                    _typeCB.Items.Add(SensorModel._typeNames[3]);
                    _typeCB.Items.Add(SensorModel._typeNames[4]);
                    _typeCB.Items.Add(SensorModel._typeNames[5]);
                    break;
                case DataLoggerModel.DataLoggerModels.LC1:
                case DataLoggerModel.DataLoggerModels.LC2:
                    _typeCB.Items.Add(SensorModel._typeNames[(int)SensorType.VIBRATING_WIRE]);
                    _typeCB.Items.Add(SensorModel._typeNames[(int)SensorType.SYSTEM]);
                    // This writes the forced value into the SensorConfig right away, before
                    // UpdateSettings, and the enabled combo is locked below.
                    _sensor.IsSensorEnabled = true;
                    canChangeSensorEnabled = false;
                    break;
                // LC2x4 and LC2x16 offer only vibrating wire. Any other model adds no types,
                // though the type text is still set below.
                case DataLoggerModel.DataLoggerModels.LC2x4:
                case DataLoggerModel.DataLoggerModels.LC2x16:
                    _typeCB.Items.Add(SensorModel._typeNames[(int)SensorType.VIBRATING_WIRE]);
                    break;
            }

            // The type text comes straight from the sensor's type name, whatever items were added
            // above.
            _typeCB.Text = SensorModel._typeNames[(int)_sensor.Type];
            _sensorEnabled.Text = _sensor.IsSensorEnabled ? "Enabled" : "Disabled";
            _sensorEnabled.Enabled = canChangeSensorEnabled;

            // Fills the model list for the sensor's current type, which for LC3 is also filtered
            // by sensor index.
            PopulateSensors(_sensor.Type);            
            _modelCB.Text = SensorModel.Models[(int)_sensor.Model];

            _dateCreatedField.Text = _sensor.DateCreated;

            // group all display elements on one panel
            _genSetsPane = new BelveLio.GroupingPanel("General Sensor Information", true);
            _genSetsPane.Location = new Point(ScaleX(5), ScaleY(5));
            _descriptionField.Multiline = true;
            _descriptionField.WordWrap = true;

            _genSetsPane.Width = Width - ScaleX(10);
            _genSetsPane.Xpad = _xPad;
            _genSetsPane.Ypad = ScaleY(8);
            _genSetsPane.InterPad = ScaleY(3);
            _genSetsPane.ValueWidth = ScaleX(135);

            _genSetsPane.InitialPad = ScaleY(25);
            // This replaces the ScaleY(3) set above, so rows are spaced by ScaleY(5).
            _genSetsPane.InterPad = ScaleY(5);
            _genSetsPane.Width = Width - ScaleX(10);

            // write the texboxes ...

            _genSetsPane.CtrlHite = ScaleY(18);
            // CtrlHite is set before each group of rows: 18 for the combo rows, 16 for the text
            // rows. The label carries the channel number, so channel 3 gives "Sensor (3):".
            _genSetsPane.AddPropertyDisplayRow("Sensor (" + _sensor.ChannelNumber.ToString() + "):",_sensorEnabled);
            _genSetsPane.CtrlHite = ScaleY(16);
            _genSetsPane.AddPropertyDisplayRow("Sensor name:", _nameField);
            _genSetsPane.AddPropertyDisplayRow("Description: ", _descriptionField);
            // _descriptionField.Font differs from normal font, so size it from the name field
            _genSetsPane.AccumulatedHite -= _descriptionField.Height;
            _descriptionField.Height = _nameField.Height*2;
            _genSetsPane.AccumulatedHite += _descriptionField.Height;
            
            _genSetsPane.AddPropertyDisplayRow("Sensor ID:", _idField);
            _genSetsPane.AddPropertyDisplayRow("Date created: ", _dateCreatedField);

            // write the combo boxes ...

            _genSetsPane.CtrlHite = ScaleY(18);
            // LC3 widens the value column to ScaleX(155) for the type and ScaleX(178) for the
            // model; other models keep ScaleX(135).
            if (_dataLoggerCfg.Model == DataLoggerModel.DataLoggerModels.LC3)
                _genSetsPane.ValueWidth= ScaleX(155);
            _genSetsPane.AddPropertyDisplayRow("Type: ", _typeCB);

            if (_dataLoggerCfg.Model == DataLoggerModel.DataLoggerModels.LC3)
                _genSetsPane.ValueWidth= ScaleX(178);
            _genSetsPane.AddPropertyDisplayRow("Model:", _modelCB);


            // The error label sits on the pane itself, outside the grouping panel, and is placed
            // between the buttons below.
            base.Controls.Add(errorMessageLabel);
            ///----------------------------default data values can not be changed
            _idField.ReadOnly = true;
            _dateCreatedField.ReadOnly = true;

            _modelCB.Enabled = true;
            _modelCB.Font = new Font("Tahoma", 8.0F, FontStyle.Regular);

            // This fits the panel to the bottom of the last row added, so it must come after every
            // AddPropertyDisplayRow.
            _genSetsPane.Height = _genSetsPane.PrevCtrl.Bottom + _yPad;
            _genSetsPane.Visible = true;
            base.Controls.Add(_genSetsPane);

            // layout the sensor prev/next buttons
            _nextBtn.Size = new Size(ScaleX(24), ScaleY(24));
            // The next button sits 29 scaled units from the right edge and 30 above baseBottom;
            // the previous button shares its top edge at the left padding.
            _nextBtn.Location = new Point(Right - ScaleX(29), baseBottom - ScaleY(30));
            
            _prevBtn.Size = new Size(ScaleX(24), ScaleY(24));
            _prevBtn.Location = new Point(_xPad, _nextBtn.Top);

            // The label fills the space between the two buttons: a 300-wide panel with 24-wide
            // buttons gives 300 - 2*(24+3) = 246.
            errorMessageLabel.Size = new Size(_genSetsPane.Width - 2* (_prevBtn.Width + ScaleX(3)), _prevBtn.Height);
            errorMessageLabel.Location = new Point(_prevBtn.Right + _xPad, _prevBtn.Top);
            errorMessageLabel.Visible = false;

            // assign images
            _nextBtn.Image = BelveLio.Resources.MyResources.GetImage(_hiRes ? "IMG_Next_48x48" : "IMG_Next_24x24");
            // The previous button gets the disabled image to match its disabled state below.
            _prevBtn.Image = BelveLio.Resources.MyResources.GetImage(_hiRes ? "IMG_Prev_48x48_Disab" : "IMG_Prev_24x24_Disab");

            // only next button is appropriate when sensors pane is activated
            _prevBtn.Visible = true;  _prevBtn.Enabled = false;
            _nextBtn.Visible = true;  _nextBtn.Enabled = true;

            // The handler is subscribed last, so the assignments above cannot trigger a reload of
            // the model list.
            _typeCB.SelectedValueChanged += new EventHandler(TypeSelectedValueChanged);

            base.Visible = true;

            return;
        }

        /// <summary>
        /// Reloads the model list from the same-index arrays SensorModel.Models, Types and Codes,
        /// keeping the models whose type matches. Clearing first stops repeated type changes from
        /// piling up entries.
        /// </summary>
        private void PopulateSensors(SensorType type)
        {
            _modelCB.Items.Clear();

            for (int i = 0; i < SensorModel.Models.Length; i++)
            {
                if (SensorModel.Types[i] == type)
                {
                    if (_dataLoggerCfg.Model == DataLoggerModel.DataLoggerModels.LC3)
                    {
                        // On LC3 a model is listed only when the last decimal digit of its code
                        // equals the sensor index: code 42 is shown for index 2.
                        if (_sensor.SensorIndex == SensorModel.Codes[i] % 10)
                        {
                            _modelCB.Items.Add(SensorModel.Models[i]);
                        }
                    }
                    else
                    {
                        _modelCB.Items.Add(SensorModel.Models[i]);
                    }
                }
            }

            return;
        }

        #endregion Initialization

        #region DialogPane Override
        /// <summary>
        /// Labels a sensor model as invalid.
        /// </summary>
        /// <param name="blah">Message describing the error with the model.</param>
        public override void setErrorMessage(string blah)
		{
			// The label stays hidden from layout time until this method shows it.
			errorMessageLabel.Visible = true;
			errorMessageLabel.Text = blah;
		}


		public override void NextButtonClickAction()
		{
		}


		public override void PreviousButtonClickAction()
		{
		}


		public override void setLoggerModel(DataLoggerModel.DataLoggerModels model)
		{

		}


		/// <summary>
		/// Type and model are looked up from the text shown in the combos.
		/// </summary>
		public override void UpdateSettings()
		{
			// update the selected sensor
			this._sensor.IsSensorEnabled = (_sensorEnabled.Text == "Enabled");

            _sensor.Name = _nameField.Text;
            _sensor.Description = _descriptionField.Text;

            _sensor.Type  = SensorModel.GetType(_typeCB.Text);
            _sensor.Model = SensorModel.GetEnum(_modelCB.Text);

			return;
		}
        #endregion DialogPane Overrides

        #region Events
        /// <summary>
        /// Reloads the model list for the type now shown in the type combo.
        /// </summary>
        private void TypeSelectedValueChanged(object sender, EventArgs e)
		{
			// clear the list
			PopulateSensors(SensorModel.GetType(_typeCB.Text));
		}
        #endregion Events
    }
}
