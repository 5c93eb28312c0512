using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using JallaNix.Workspace.Configuration;
using JallaNix.Workspace.Manager;
using BelveLio;

namespace BelveLio.Settings.Workspace
{
	public class WorkspacePropertiesDialog : PropertiesDialog
	{
		private WorkspaceConfig _workspace = null;

		private System.ComponentModel.IContainer components = null;

		#region Constructors and initialization..

		public WorkspacePropertiesDialog(TreeNode parentNode)
			: this(null, parentNode)
		{
			// The chained constructor body runs first, so this overrides its title. A null
			// workspace means add mode with empty fields.
			Text = "Add Workspace";
		}

		public WorkspacePropertiesDialog(WorkspaceConfig wrkSpace, TreeNode parentNode)
			: base(parentNode)
		{
			_workspace = wrkSpace;
			this.Text = "Edit Workspace Settings";

			// InitControls must follow InitializeComponent, which sets the form size that the
			// settings pane width is taken from.
			InitializeComponent();  //this is all auto-generated...
			InitControls();			//things were put in here that needed to be done outside auto-generated code...
		}

		private void InitControls()
		{
			//Layout things, scale, fonts, sizes, paddings...
			_settingsPane = new GroupingPanel("Workspace Settings", true);
			_settingsPane.Location = new Point(0, 0);
			_settingsPane.Width = this.Width;
			_settingsPane.Margin = new[] { ScaleY(_xPad), 0, ScaleX(_xPad), ScaleX(_xPad) };
			_settingsPane.Xpad = ScaleX(7);
			_settingsPane.Ypad = ScaleY(_yPad);
			_settingsPane.InterPad = ScaleY(5);
			_settingsPane.CtrlHite = ScaleY(14);
			_settingsPane.ValueWidth = ScaleX(132);
			_settingsPane.InitialPad = ScaleY(25);
			_settingsPane.CtrlFont = new Font("Tahoma", 8.5f, FontStyle.Regular);

			_idField.Text = (_workspace == null) ? "" : _workspace.Id;

			_nameField.Text = (_workspace == null) ? "" : _workspace.Name;

			_dateCreatedField.Text = (_workspace == null) ? "" : ConvertDate(_workspace.DateCreated);

			_descriptionField.Multiline = true;
			_descriptionField.WordWrap = true;
			_descriptionField.Text = (_workspace == null) ? "" : _workspace.Description;

			_settingsPane.AddPropertyDisplayRow(ID, _idField);
			_settingsPane.AddPropertyDisplayRow(NAME, _nameField);
			_settingsPane.AddPropertyDisplayRow(DESCRIPTION, _descriptionField);
			// Enlarges the description box to 2.5 times the name field height, truncated: 21 gives
			// 52. Correcting the accumulated height places later rows below the taller box, so
			// this must come before the CREATED row.
			_settingsPane.AccumulatedHite -= _descriptionField.Height;
			_descriptionField.Height = (int)(_nameField.Height*2.5);
			_settingsPane.AccumulatedHite += _descriptionField.Height;
			_settingsPane.AddPropertyDisplayRow(CREATED, _dateCreatedField);
			_settingsPane.AddPropertyDisplayRow("", errorMessageLabel);

			Controls.Add(_settingsPane);

			_idField.ReadOnly = true;
			_dateCreatedField.ReadOnly = true;

			// Must follow the last AddPropertyDisplayRow, since the pane height comes from the
			// bottom of the last control.
			_settingsPane.Height = _settingsPane.PrevCtrl.Bottom + ScaleY(_yPad);
			_settingsPane.Visible = true;

			menuCancel.Click += new EventHandler(menuCancel_Click);
			menuSaveSettings.Click += new EventHandler(menuSaveSettings_Click);
			_nameField.GotFocus += new EventHandler(GotFocusEvent);
			_nameField.LostFocus += new EventHandler(LostFocusEvent);
			_descriptionField.GotFocus += new EventHandler(GotFocusEvent);
			_descriptionField.LostFocus += new EventHandler(LostFocusEvent);
			_nameField.TextChanged += NameField_TextChanged;
			Cursor.Current = Cursors.Default;
			errorMessageLabel.ForeColor = Color.Red;
        }

		#endregion constructors and initialization


		void menuCancel_Click(object sender, EventArgs e)
		{
			this.Close();
		}

		void menuSaveSettings_Click(object sender, EventArgs e)
		{
			saveWorkspace();
			if (null != _workspace)
				this.Close();
		}

		/// <summary>
		/// Adds a new workspace when none was given, else updates name and description (and the
		/// manager's list when the name changed).
		/// If AddWorkspace fails, its message is shown and the dialog stays open. On update only CaltetixConfigurationException
		/// is ignored; any other exception leaves menuSaveSettings_Click before Close.
		/// </summary>
		protected void saveWorkspace()
		{
			if (null == _workspace)
			{
				_workspace = new WorkspaceConfig(_idField.Text, _nameField.Text, _descriptionField.Text, "", true);
				try {
					WorkspaceManager.getInstance().AddWorkspace(_workspace);
				}
				catch (Exception ex)
				{
					_workspace = null;
					errorMessageLabel.Text = ex.Message;
				}
			} else
			{
				string oldName = _workspace.Name;
				_workspace.UpdateParams(_nameField.Text, _descriptionField.Text);
				try { _workspace.save(); }
				catch (CaltetixConfigurationException) { }
				// The manager lists workspaces by name, so a renamed one is listed again under its new name.
				if (!oldName.Equals(_workspace.Name))
				{
					WorkspaceManager.getInstance().RemoveWorkspace(oldName);
					WorkspaceManager.getInstance().AddWorkspace(_workspace);
				}
			}
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.SuspendLayout();
			this.AutoScaleDimensions = new SizeF(96F, 96F);
			this.AutoScaleMode = AutoScaleMode.Dpi;
			this.ClientSize = new System.Drawing.Size(240, 294);
			this.ControlBox = false;
			this.MinimizeBox = false;
			this.Name = "WorkspacePropertiesDialog";
			this.ResumeLayout(false);
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		#endregion
	}
}
