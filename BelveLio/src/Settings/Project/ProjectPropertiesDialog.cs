/*
 * Shows the inherited ID, name, description and date fields in one GroupingPanel, either to add a
 * new project or to edit an existing ProjectConfig. A null project means add mode: a fresh ID is
 * generated and the other fields start empty. Saving in add mode builds the ProjectConfig and
 * registers it with WorkspaceManager. An existing project is edited in place and written with its
 * own save call. On success DialogResult is OK and Project holds the saved configuration.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using BelveLio.Dialogs;

using JallaNix.Workspace.Manager;
using JallaNix.Workspace.Configuration;

namespace BelveLio.Settings.Project
{
    public class ProjectPropertiesDialog : PropertiesDialog
    {
        private ProjectConfig _project = null;

        /// <summary>
        /// The chained constructor runs first and sets the edit title, so this body then replaces
        /// it with the add title.
        /// </summary>
        public ProjectPropertiesDialog(TreeNode parentNode)
            : this(null, parentNode)
        {
            this.Text = "Add Project";
        }

        private System.ComponentModel.IContainer components = null;
        public ProjectPropertiesDialog(ProjectConfig project, TreeNode parentNode)
            : base(parentNode)
        {
            // Must be set before InitControls, which reads Project to choose between add and edit
            // values.
            _project = project;
            InitializeComponent();
            this.Text = "Edit Project Settings";
            InitControls();
        }
#region Properties
        public ProjectConfig Project
        {
            get { return _project; }
        }
#endregion        

        private void InitControls()
        {
            _settingsPane = new GroupingPanel("Project Settings", true);
            _settingsPane.Location = new Point(0, 0);

            _settingsPane.Width = this.Width;
            _settingsPane.Margin = new int[] { ScaleY(_xPad), 0, ScaleX(_xPad), ScaleX(_xPad) };
            _settingsPane.Xpad = ScaleX(7);
            _settingsPane.Ypad = ScaleY(_yPad);
            _settingsPane.InterPad = ScaleY(5);
            _settingsPane.CtrlHite = ScaleY(14);
            _settingsPane.ValueWidth = ScaleX(130);
            _settingsPane.InitialPad = ScaleY(25);
            _settingsPane.CtrlFont = new Font("Tahoma", 8.5f, FontStyle.Regular);

            // Add mode gets a newly generated ID. The field is made read-only below, so the ID is
            // never typed by the user.
            _idField.Text = (this.Project == null ? ProjectConfig.generateNewId() : this.Project.Id);
            _nameField.Text = (this.Project == null ? "" : this.Project.Name);
            _dateCreatedField.Text = (this.Project == null ? "" : this.ConvertDate(this.Project.DateCreated));
            _descriptionField.Multiline = true;
            _descriptionField.WordWrap = true;
            _descriptionField.Text = (this.Project == null ? "" : this.Project.Description);

            _settingsPane.AddPropertyDisplayRow(PROJECT_ID, _idField);
            _settingsPane.AddPropertyDisplayRow(PROJECT_NAME, _nameField);
            _settingsPane.AddPropertyDisplayRow(DESCRIPTION, _descriptionField);
            // The description row is added at the default box height. That height is taken back
            // out of the pane's running height and the enlarged one put in, so the date row lands
            // below the taller box. With a 21-pixel name box the description becomes 52 pixels,
            // since the cast truncates 52.5.
            _settingsPane.AccumulatedHite -= _descriptionField.Height;
            _descriptionField.Height = (int)(_nameField.Height * 2.5);
            _settingsPane.AccumulatedHite += _descriptionField.Height;
            _settingsPane.AddPropertyDisplayRow(DATECREATED, _dateCreatedField);
            _settingsPane.AddPropertyDisplayRow("", errorMessageLabel);

            _idField.ReadOnly = true;
            _dateCreatedField.ReadOnly = true;

            // The pane ends one scaled _yPad below the last row added, the error label.
            _settingsPane.Height = _settingsPane.PrevCtrl.Bottom + ScaleY(_yPad);
            _settingsPane.Visible = true;

            this.Controls.Add(_settingsPane);

            //hook events
            this.menuCancel.Click += new System.EventHandler(this.menuCancel_Click);
            this.menuSaveSettings.Click += new System.EventHandler(menuSave_Click);
            // Resetting the cursor on activation keeps a wait cursor from lingering while the
            // dialog is shown.
            this.Activated += new EventHandler(ProjectPropertiesDialog_Activated);
            errorMessageLabel.ForeColor = Color.Red;
        }

        void ProjectPropertiesDialog_Activated(object sender, EventArgs e)
        {
            Cursor.Current = Cursors.Default;
        }

        private void menuSave_Click(object sender, EventArgs e)
        {
            SaveProject();
        }

        private void menuCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            Close();
        }


        /// <summary>
        /// If adding fails, the dialog stays open with no result set. _project is cleared again,
        /// so a later save retries the add.
        /// </summary>
        protected void SaveProject()
        {
            if (this.Project == null)
            {
                // _project is set before the add call because addProject receives it through the
                // Project property.
                _project = new ProjectConfig(_idField.Text);

                _project.Name = _nameField.Text;
                _project.Description = _descriptionField.Text;

                try
                {
                    WorkspaceManager.getInstance().addProject(this.Project);
                }
                catch (CaltetixConfigurationException) { _project = null; return; }

                // Only reached when addProject did not throw.
                this.DialogResult = DialogResult.OK;
            }
            else
            {
                _project.Name = _nameField.Text;
                _project.Description = _descriptionField.Text;

                // A failed save of an existing project still closes the dialog, reporting No
                // instead of OK.
                try
                {
                    _project.save();
                    this.DialogResult = DialogResult.OK;
                }
                catch (CaltetixConfigurationException) { this.DialogResult = DialogResult.No; }
            }

            this.Close();
        }

#region Component Designer generated code
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        #endregion        
    
        /// <summary>
        /// Sets DPI scaling, a 240 by 294 client area and no control box.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // ProjectPropertiesDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(240, 294);
            this.ControlBox = false;
            this.Name = "ProjectPropertiesDialog";
            this.ResumeLayout(false);

        }
	}
}
