/*
 * A Windows Forms dialog that either adds a new addressable string under a project tree node or
 * edits an existing one, depending on whether the constructor receives a config. InitControls
 * fills the property fields from the config or from defaults, stacks a settings panel and a
 * data-file-options panel vertically, and shows the config's data file mode as one of three combo
 * texts. On save, SetProperties copies the fields back and turns the combo text into a mode.
 * SaveString then adds the new config to the parent node's ProjectConfig, or saves the existing
 * one, and sets DialogResult to OK only if that completes without a handled error.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using JallaNix.Workspace.Configuration;
using JallaNix.Workspace.Conversions;

namespace BelveLio.Settings.AddressableString
{
	public class AddrStringPropertiesDialog : PropertiesDialog
	{
	    /// <summary>
	    /// Null means add mode; SaveString replaces it with a newly built config, and the
	    /// AddrString property then returns that new object.
	    /// </summary>
	    private AddressableStringConfig _addrString = null;
        private ComboBox dataFileOptionCombo = new ComboBox();

        /// <summary>
        /// Chaining to the edit constructor sets the edit title first, and this body runs
        /// afterwards, so the title ends up as the add title.
        /// </summary>
        public AddrStringPropertiesDialog(TreeNode parentNode) : this (null, parentNode)
        {
            this.Text = "Add Addressable String";
        }


        private System.ComponentModel.IContainer components = null;

        public AddrStringPropertiesDialog(AddressableStringConfig addrString, TreeNode parentNode) : base (parentNode)
        {
            _addrString = addrString;
            this.Text = "Edit Addressable String Settings";
            InitializeComponent();
            InitControls();
        }

        public AddressableStringConfig AddrString
        {
            get { return _addrString; }
        }

        private void InitControls()
        {
            _settingsPane = new GroupingPanel("Addressable String Settings", true);
            _settingsPane.Location = new Point(0, 0);
            _settingsPane.Width = Width;

            _settingsPane.Margin = new int[] { ScaleY(_xPad), 0, ScaleX(_xPad), ScaleX(_xPad) };
            _settingsPane.Xpad = ScaleX(2 * _xPad);
            _settingsPane.Ypad = ScaleY(_yPad);
            _settingsPane.InterPad = ScaleY(5);
            _settingsPane.CtrlHite = ScaleY(14);
            _settingsPane.ValueWidth = ScaleX(125);
            _settingsPane.InitialPad = ScaleY(25);
            _settingsPane.CtrlFont = new Font("Tahoma", 9, FontStyle.Regular);

            // A new string gets a freshly generated id, and its created date stays blank because
            // there is no date to show yet.
            _idField.Text = (_addrString == null) ? AddressableStringConfig.generateNewId() : _addrString.Id;
            _nameField.Text = (_addrString == null) ? "" : _addrString.Name;
            _dateCreatedField.Text = (_addrString == null) ? "" : ConvertDate(_addrString.DateCreated);
            _descriptionField.Text = (_addrString == null) ? "" : _addrString.Description;
            _descriptionField.Multiline = true;
            _descriptionField.WordWrap = true;

            _settingsPane.AddPropertyDisplayRow(ID, _idField);
            _settingsPane.AddPropertyDisplayRow(NAME, _nameField);
            _settingsPane.AddPropertyDisplayRow(DESCRIPTION, _descriptionField);
            // Subtracting the old height and adding the new one changes AccumulatedHite by only
            // the difference. For example, a 21-pixel name field gives (int)52.5 = 52, adding 52
            // minus the old height, so the created-date row added next sits below the taller box.
            _settingsPane.AccumulatedHite -= _descriptionField.Height;
            _descriptionField.Height = (int)(_nameField.Height * 2.5);
            _settingsPane.AccumulatedHite += _descriptionField.Height;
            _settingsPane.AddPropertyDisplayRow(CREATED, _dateCreatedField);

            Controls.Add(_settingsPane);

            _idField.ReadOnly = true;
            _dateCreatedField.ReadOnly = true;


            // The pane ends one scaled vertical pad below its last row, the created date.
            _settingsPane.Height = _dateCreatedField.Bottom + ScaleY(_yPad);
            _settingsPane.Visible = true;

		    menuCancel.Click += new EventHandler(menuCancel_Click);
		    menuSaveSettings.Click += new EventHandler(menuSaveSettings_Click);

		    _nameField.GotFocus += new EventHandler(GotFocusEvent);
		    _nameField.LostFocus += new EventHandler(LostFocusEvent);
		    _descriptionField.GotFocus += new EventHandler(GotFocusEvent);
		    _descriptionField.LostFocus += new EventHandler(LostFocusEvent);

		    _nameField.TextChanged += new EventHandler(NameField_TextChanged);
		    
		    Cursor.Current = Cursors.Default;
            

            // data file creation options
            _hite = ScaleY(16);

            dataFileOptionCombo.Items.Add("Append data to existing file");
            dataFileOptionCombo.Items.Add("Write data to new file");
            dataFileOptionCombo.Items.Add("Create new file then append data");

            GroupingPanel options = new GroupingPanel("Data file options", true);
            options.CtrlFont = new Font("Tahoma", 9, FontStyle.Regular);
            options.Width = Width;

            options.Margin = new int[] { ScaleY(_xPad), 0, ScaleX(_xPad), ScaleX(_xPad) };
            options.Controls.Add(dataFileOptionCombo);
            // New strings default to "Create new file then append data". For an existing string, a
            // mode outside the three cases leaves the combo text unchanged, because the switch has
            // no default.
            if (null == _addrString)
            {
                dataFileOptionCombo.Text = "Create new file then append data";
            }
            else
            {
                switch (_addrString.DataFileModeType)
                {
                    case DataFileMode.Type.APPEND_TO_THE_END:
                        dataFileOptionCombo.Text = "Append data to existing file";
                        break;
                    case DataFileMode.Type.WRITE_TO_NEW_FILE:
                        dataFileOptionCombo.Text = "Write data to new file";
                        break;
                    case DataFileMode.Type.CREATE_NEW_FILE_THEN_APPEND:
                        dataFileOptionCombo.Text = "Create new file then append data";
                        break;
                }
            }

            // The options panel starts two scaled pads below the settings pane, so it moves down
            // if the settings pane grows.
            options.Location = new Point(0, _settingsPane.Bottom + ScaleY(2 * _yPad));
            dataFileOptionCombo.Location = new Point(2 * ScaleX(_xPad), ScaleY(30));
            // The width leaves six scaled horizontal pads of margin, two of them on the left.
            dataFileOptionCombo.Size = new Size(Width - ScaleX(6 * _xPad), _hite);

            options.Height = dataFileOptionCombo.Bottom + ScaleY(2 * _yPad);
            Controls.Add(options);


		}

        /// <summary>
        /// Nothing is written back to a config until this runs. In add mode, the new config is
        /// built with the id shown in the read-only id field.
        /// </summary>
        private void SaveString()
        {
            if (_addrString == null)
            {
                _addrString = new AddressableStringConfig(_idField.Text);
                SetProperties();
                // The parent node's Tag must hold a ProjectConfig. Any exception here, including a
                // failed cast, shows a message and returns without setting DialogResult.
                try
                {
                    ((ProjectConfig) _parentNode.Tag).AddString(_addrString);
                }
                catch (Exception)
                {
                    MessageBox.Show("Problems adding Addressable String to Project!");
                    return;
                }
            }
            else
            {
                SetProperties();

                // Only CaltetixConfigurationException is caught, so any other exception from save
                // propagates to the caller.
                try
                {
                    _addrString.save();
                }
                catch (CaltetixConfigurationException)
                {
                    MessageBox.Show("Problems saving Addressable String!");
                    return;
                }
            }

    		DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// The case labels must match the combo item strings added in InitControls exactly. Any
        /// other text, including an empty selection, leaves DataFileModeType as it was.
        /// </summary>
        private void SetProperties()
		{
			_addrString.Name = _nameField.Text;
			_addrString.Description = _descriptionField.Text;

            string modeType = this.dataFileOptionCombo.Text;
            switch (modeType)
            {
                case "Append data to existing file":
                    _addrString.DataFileModeType = DataFileMode.Type.APPEND_TO_THE_END;
                    break;
                case "Write data to new file":
                    _addrString.DataFileModeType = DataFileMode.Type.WRITE_TO_NEW_FILE;
                    break;
                case "Create new file then append data":
                    _addrString.DataFileModeType = DataFileMode.Type.CREATE_NEW_FILE_THEN_APPEND;
                    break;
            }

        }


		private void menuCancel_Click(object sender, EventArgs e)
		{
            this.Close();
		}

		/// <summary>
		/// The dialog closes whether or not SaveString succeeded. A failed save leaves DialogResult
		/// unset rather than OK.
		/// </summary>
		private void menuSaveSettings_Click(object sender, EventArgs e)
		{
            SaveString();
			this.Close();
		}
		
		
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // Components are released only on an explicit Dispose, not when finalizing, while the
            // base class always gets the call.
            if( disposing )
            {
                if (components != null) 
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }


        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // WorkspacePropertiesDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(240, 294);
            this.ControlBox = false;
            this.MinimizeBox = false;
            this.Name = "WorkspacePropertiesDialog";
            this.ResumeLayout(false);

        }


	}
}
