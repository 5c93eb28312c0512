/*
 * Shows one sensor's settings in a grouping panel and writes the edited values back into that same
 * SensorConfig. The three-argument constructor stores the sensor and then builds the rows from its
 * fields. Only the name, description, model and Sensors/Gage fields can be edited. The model box's
 * change handler shows the Sensors/Gage row and resizes the panel only for the GAGE_49XX model.
 * UpdateSettings copies the control values back, storing Sensors/Gage only for that model.
 */
using System;
using System.ComponentModel;
using System.Drawing;

using System.Windows.Forms;
using JallaNix.Workspace.Configuration;
using JallaNix.Workspace.Models;
using NLog;

namespace BelveLio.Settings.Sensor {
	public class GenericSensorPane : DialogPane {
		private IContainer components = null;
		private TextBox _idField = new TextBox();
		private TextBox _nameField = new TextBox();
		private TextBox _descriptionField = new TextBox();
		private TextBox _dateCreatedField = new TextBox();
		private ComboBox _typeCB = new ComboBox();
		private ComboBox _modelCB = new ComboBox();
		private ComboBox _sensorEnabled = new ComboBox();
		private TextBox _sensorsPerGage = new TextBox();

		/// <summary>
		/// Sensor being shown and edited. Only the three-argument constructor sets it, and both
		/// InitControls and UpdateSettings read it.
		/// </summary>
		private SensorConfig _sensor = null;

		public GenericSensorPane ()
		{
			InitializeComponent ();
		}

		public GenericSensorPane (IContainer container)
		{
			///
			/// Required for Windows.Forms Class Composition Designer support
			///
			container.Add (this);

			//
			// Required for Windows.Forms Class Composition Designer support
			//
			InitializeComponent();
		}


		public GenericSensorPane (Control myParent, DataLoggerConfig logger, SensorConfig mySensor): base (myParent, logger)
		{
			_sensor = mySensor;
			InitControls ();
		}

		private void InitControls ()
		{
			_sensorEnabled.Items.Add ("Enabled");
			_sensorEnabled.Items.Add ("Disabled");
			// The combo is disabled, so this "Enabled"/"Disabled" text comes back unchanged when
			// UpdateSettings compares it with "Enabled".
			_sensorEnabled.Text = _sensor.IsSensorEnabled ? "Enabled" : "Disabled";
			_sensorEnabled.Enabled = false;
			_idField.Text = _sensor.Id;
			_nameField.Text = _sensor.Name;
			_descriptionField.Text = _sensor.Description;

			// Only the first type name is offered, and the box is disabled. UpdateSettings writes
			// back the type parsed from this text.
			_typeCB.Items.Add (SensorModel._typeNames [0]);
			_typeCB.Text = SensorModel._typeNames [0];
			_typeCB.Enabled = false;

			// The model list is filtered by the sensor's stored type, not by the text shown in
			// _typeCB.
			PopulateSensors (_sensor.Type);
			_dateCreatedField.Text = _sensor.DateCreated;
			_sensorsPerGage.Text = _sensor.SensorsPerGage.ToString();

			_myPane = new GroupingPanel ("General Sensor Information", true);
			_myPane.Location = new Point (0, 0);
			_descriptionField.Multiline = true;
			_descriptionField.WordWrap = true;
			_myPane.Width = this.Width;
			_myPane.Margin = new Int32[] { ScaleY (5), 0, ScaleX (5), ScaleX (5) };
			_myPane.Xpad = ScaleX(10);
			_myPane.Ypad = ScaleY(8);
			_myPane.InterPad = ScaleY (3);
			_myPane.CtrlHite = ScaleY(14);
			_myPane.ValueWidth = ScaleX(115);
			_myPane.InitialPad = ScaleY (25);
			// the control font needs to be configured after otherwise the Ypad and such don't match up right.
			_myPane.CtrlFont = new Font ("Tahoma", 8.5f, FontStyle.Regular);
			// now add properties
			_myPane.AddPropertyDisplayRow ("Sensor: ", _sensorEnabled);
			_myPane.AddPropertyDisplayRow ("Sensor name:", _nameField);
			_myPane.AddPropertyDisplayRow ("Description: ", _descriptionField);
			// The description row was added at single height. Its old height is taken out of the
			// running total, it is resized to twice the name box, and the new height is added back
			// so later rows start lower. For example, with both boxes 20 high, the total drops by
			// 20 and rises by 40, pushing later rows down 20.
			_myPane.AccumulatedHite -= _descriptionField.Height;
			_descriptionField.Height = (int)(_nameField.Height * 2.0);
			_myPane.AccumulatedHite += _descriptionField.Height;
			_myPane.AddPropertyDisplayRow ("Sensor ID:", _idField);
			_myPane.AddPropertyDisplayRow ("Date created: ", _dateCreatedField);
			_myPane.AddPropertyDisplayRow ("Sensor type: ", _typeCB);
			_myPane.AddPropertyDisplayRow ("Sensor model:", _modelCB);
			_myPane.AddPropertyDisplayRow ("Sensors/Gage:", _sensorsPerGage);
			Controls.Add (errorMessageLabel);
			_idField.ReadOnly = true;
			_dateCreatedField.ReadOnly = true;
			// configure the model combo box
			_modelCB.Enabled = true;

			_myPane.Visible = true;
			Controls.Add (_myPane);

			// event listeners
			_modelCB.TextChanged += new EventHandler (_modelCB_TextChanged);
			// The handler is attached before this, so setting the text runs _modelCB_TextChanged
			// and sizes the panel for the stored model. The model enum's int value must match its
			// position in SensorModel.Models.
			_modelCB.Text = SensorModel.Models [(int)_sensor.Model];

			// last of all, configure the next button
			_nextBtn.Size = new Size (ScaleX (24), ScaleY (24));
			// The Next button sits near the bottom-right, 29 scaled units in from the right edge
			// and 47 up from the bottom.
			_nextBtn.Location = new Point (Right - ScaleX (29), Bottom - ScaleY (47));
			// Add this extra button for symmetry
			_prevBtn.Size = new Size (ScaleX (24), ScaleY (24));
			_prevBtn.Location = new Point (ScaleX (5), _nextBtn.Top);
			// The label fills the gap between the two buttons: the panel width minus both button
			// widths and a 3-unit margin on each side. For a 240-wide panel with 24-wide buttons,
			// that is 240 - 2 * 27 = 186.
			errorMessageLabel.Size = new Size (_myPane.Width - 2 * (_prevBtn.Width + 3), _prevBtn.Height);
			errorMessageLabel.Location = new Point (_prevBtn.Right + 3, _prevBtn.Top);
			errorMessageLabel.Visible = false;

			// _hiRes selects the 48x48 images instead of the 24x24 ones.
			_nextBtn.Image = BelveLio.Resources.MyResources.GetImage (_hiRes ? "IMG_Next_48x48" : "IMG_Next_24x24");
			_prevBtn.Image = BelveLio.Resources.MyResources.GetImage (_hiRes ? "IMG_Prev_48x48_Disab" : "IMG_Prev_24x24_Disab");
			_prevBtn.Visible = true;
			_prevBtn.Enabled = false;
			_nextBtn.Visible = true;
			_nextBtn.Enabled = true;
			// handler to prevent non-numerical intake in the suspect values
			_nameField.TextChanged += new EventHandler (NameField_TextChanged);
			_sensorsPerGage.GotFocus += new EventHandler (ControlGotFocus);
			_sensorsPerGage.LostFocus += new EventHandler (ControlLostFocus);
			_sensorsPerGage.TextChanged += new EventHandler (NumberField_TextChanged);

			_typeCB.SelectedValueChanged += new EventHandler (_typeCB_SelectedValueChanged);
			Visible = true;
		}

		private void PopulateSensors (SensorType type)
		{
			_modelCB.Items.Clear ();
			for (int i = 0; i < SensorModel.Models.Length; i++) {
				if (SensorModel.Types [i] == type) {
					_modelCB.Items.Add (SensorModel.Models [i]);
				}
			}
		}

		private void _modelCB_TextChanged (object sender, EventArgs e)
		{
			// Only the GAGE_49XX model uses Sensors/Gage; for any other model the pane is
			// shortened to end just below the model box, hiding that row.
			bool isEmbed = _modelCB.Text == SensorModel.Models [(int)SensorModel.SensorModels.GAGE_49XX];
			// The new panel height is the bottom of the last visible row plus Ypad.
			int hite = isEmbed ? _sensorsPerGage.Bottom : _modelCB.Bottom;
			hite += _myPane.Ypad;
			_sensorsPerGage.Visible = isEmbed;
			((Label)_sensorsPerGage.Tag).Visible = isEmbed;
			_myPane.Height = hite;
			_myPane.Invalidate ();
		}

		/// <summary>
		/// Refills the model list with the models whose type matches the name now shown. The
		/// current model text is not checked against the new list.
		/// </summary>
		private void _typeCB_SelectedValueChanged (object sender, EventArgs e)
		{
			// We have a choose so update the model field as needed...
			PopulateSensors (SensorModel.GetType (_typeCB.Text));
		}

		/// <summary>
		/// The label stays visible after this; nothing in this class hides it again.
		/// </summary>
		public override void setErrorMessage (string blah)
		{
			errorMessageLabel.Visible = true;
			errorMessageLabel.Text = blah;
		}

		/// <summary>
		/// This pane does not change with the logger model.
		/// </summary>
		public override void setLoggerModel (DataLoggerModel.DataLoggerModels model)
		{
		}

		/// <summary>
		/// Next and Previous have no action of their own in this pane.
		/// </summary>
		public override void NextButtonClickAction ()
		{
		}

		public override void PreviousButtonClickAction ()
		{
		}

		public override void UpdateSettings ()
		{
			_sensor.IsSensorEnabled = _sensorEnabled.Text == "Enabled";
			_sensor.Name = _nameField.Text;
			_sensor.Description = _descriptionField.Text;
			_sensor.Type = SensorModel.GetType (_typeCB.Text);
			_sensor.Model = SensorModel.GetEnum (_modelCB.Text);

			// An empty Sensors/Gage box keeps the stored count.
			int sensorsPerGage;
			// Sensors/Gage is stored only for GAGE_49XX and only when the text parses as an
			// integer. For any other model, or text such as "abc", the stored count is left as it
			// was.
			if (_sensor.Model == SensorModel.SensorModels.GAGE_49XX && int.TryParse (_sensorsPerGage.Text, out sensorsPerGage))
				_sensor.SensorsPerGage = sensorsPerGage;
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent ()
		{
			this.components = new System.ComponentModel.Container ();
		}

		protected override void Dispose (bool disposing)
		{
			if (disposing && components != null) {
				components.Dispose ();
			}

			base.Dispose (disposing);
		}
		#endregion

	}
}
