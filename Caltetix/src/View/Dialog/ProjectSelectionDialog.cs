/*
 * Shows a dialog where the user picks an existing project from a combo box or, when new projects
 * are allowed, types a new name into a text box laid over the combo box's edit area. The
 * constructor stores the message and flag, runs InitializeComponent to build the Cancel and Select
 * menu items, then InitControls to build the title pane, labels and project list. SelectedProject
 * reads the text box or the combo box, depending on the flag. The menu handlers set DialogResult
 * and close the form, so the caller reads the outcome after the dialog returns.
 */
namespace Caltetix.View.Dialog
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    using NLog;

    public class ProjectSelectionDialog : BelveLio.Dialogs.DialogBase
    {
        protected NLog.Logger log;
        private bool _allowNewProject = true;
        private Label line1;
        private Label line2;
        private Label title;
        private string folderSeperator = System.IO.Path.PathSeparator.ToString();
        private ComboBox projectNameCB;
        private TextBox idField;
        private Label lblProjectNames;
        private string _message = "";
        private JallaNix.Workspace.Configuration.ProjectConfig[] _projects;
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.MenuItem menuItemCancel;
        private System.Windows.Forms.MenuItem menuItemSelect;

        /// <summary>
        /// This instantiates a new UI to request user for project name
        /// </summary>
        /// <param name="projects">Existing projects to select from</param>
        public ProjectSelectionDialog(JallaNix.Workspace.Configuration.ProjectConfig[] projects) :
            this(projects, true, "Select the project (or enter a new name) where the new datalogger will be imported to:")
        {
        }

        /// <summary>
        /// This instantiates a new UI to request user for project name
        /// </summary>
        /// <param name="projects">Existing projects to select from</param>
        public ProjectSelectionDialog(JallaNix.Workspace.Configuration.ProjectConfig[] projects, bool allowNewProj, string message) :
            base()
        {
            log = Caltetix.Program.Log;
            _message = message;
            _allowNewProject = allowNewProj;
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            // The projects must be stored before InitControls runs, because InitControls fills the
            // combo box from them; without them no combo box would be created.
            _projects = projects;
            this.Text = "Select...";
            InitControls();
        }

        /// <summary>
        /// This creates and initializes the controls used for selecting the project
        /// </summary>
        private void InitControls()
        {
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            // title
            Panel titlePane = new Panel();
            titlePane.Width = Width;
            titlePane.BackColor = Color.AliceBlue;
            title = new Label();
            title.Width = titlePane.Width;
            title.Height = ScaleY(14);
            title.Top = titlePane.Top;
            title.Text = @"             ...Project:";
            title.Font = new Font("Tahoma", 10, FontStyle.Bold);
            titlePane.Controls.Add(title);

            // line 1
            line1 = new Label();
            line1.Width = titlePane.Width;
            line1.Height = ScaleY(28);
            line1.Top = title.Bottom + ScaleY(10);
            titlePane.Controls.Add(line1);

            // line 2
            line2 = new Label();
            line2.Width = titlePane.Width;
            line2.Height = line1.Height;
            line2.Top = line1.Bottom + ScaleY(10);
            titlePane.Controls.Add(line2);

            // The pane holds the three labels plus 30 scaled pixels, covering the two 10-pixel
            // gaps between them and a bottom margin.
            titlePane.Height = title.Height + line1.Height + line2.Height + ScaleY(30);
            Controls.Add(titlePane);
            titlePane.Visible = true;
            //
            if ((_projects != null) && (_projects.Length > 0))
            {
                // The combo box is created only when at least one project is given, so
                // projectNameCB stays null otherwise and the later layout block is skipped.
                projectNameCB = new ComboBox();
                foreach (JallaNix.Workspace.Configuration.ProjectConfig proj in _projects)
                {
                    projectNameCB.Items.Add(proj.Name);
                }
                Controls.Add(projectNameCB);
                // set the platform project as the selected project, which is idx 0
                projectNameCB.SelectedIndex = 0;
            }
            // Project Description
            lblProjectNames = new Label();
            Controls.Add(lblProjectNames);
            idField = new TextBox();
            Controls.Add(idField);

            // set the visibility of the controls
            lblProjectNames.Visible = true;
            lblProjectNames.Top = titlePane.Bottom + ScaleY(20);
            // With line1 hidden, line2 is moved up into its slot, 20 scaled pixels below the
            // title, and made taller to fit the message.
            line1.Visible = false;
            line2.Text = _message;
            line2.Top = title.Bottom + ScaleY(20);
            line2.Height = ScaleY(42);
            lblProjectNames.Text = @"Project names:";
            lblProjectNames.Height = ScaleY(14);
            idField.Visible = false;
            //
            if (projectNameCB != null)
            {
                projectNameCB.Visible = true;
                lblProjectNames.Width = Width;
                projectNameCB.Width = Width - ScaleX(40);
                // Location of the text field within the panel. Panel
                // border starts at {0,0}
                projectNameCB.Top = lblProjectNames.Bottom + ScaleY(5);
                projectNameCB.Left = 20;
                projectNameCB.Width = Width - ScaleX(40);
                projectNameCB.Top = lblProjectNames.Bottom + ScaleY(5);
                // The last assignments win, so the combo box ends up 20 scaled pixels from the
                // left and 40 scaled pixels narrower than the form.
                projectNameCB.Left = ScaleX(20);
                idField.BorderStyle = BorderStyle.None;
                // Both controls start with the first project's name, so SelectedProject returns
                // that name if the user changes nothing.
                projectNameCB.Text = idField.Text = (string)projectNameCB.Items[0];
                if (_allowNewProject)
                {
                    // With ScaleX as identity and a 200-pixel combo box at left 20, the text box
                    // starts at 22 and is 184 wide, ending at 206 and leaving the last 14 pixels
                    // (206 to 220) free for the drop-down button.
                    int comboBoxButtonWidth = ScaleX(14);
                    // needed to cover up the drop down button
                    idField.Top = projectNameCB.Top + ScaleY(2);
                    idField.Left = projectNameCB.Left + ScaleX(2);
                    idField.Width = projectNameCB.Width - (comboBoxButtonWidth + ScaleX(2));
                    idField.Height = projectNameCB.Height;
                    idField.Visible = true;
                    // Bringing the text box to the front hides the combo box's own edit area, and
                    // the focus call puts the caret there for typing.
                    idField.BringToFront();
                    idField.Focus();
                    // The handler is attached only in this mode, since only here does the text box
                    // mirror the combo box.
                    projectNameCB.SelectedIndexChanged += new EventHandler(projectNameCB_SelectedIndexChanged);
                }
            }
        }

        /// <summary>
        /// Returns the selected or new project name
        /// </summary>
        public string SelectedProject
        {
            get
            {
                // In new-project mode the typed text wins; otherwise the name comes from the combo
                // box.
                if (_allowNewProject)
                    return idField.Text;
                else
                    return projectNameCB.Text;
            }
        }

        private void projectNameCB_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // Picking an item from the list replaces whatever the user had typed.
            idField.Text = projectNameCB.Text;
            idField.Focus();
        }

        private void menuItemCancel_Click(object sender, System.EventArgs e)
        {
            // DialogResult is set before Close so the caller sees Cancel as the dialog's result.
            DialogResult = DialogResult.Cancel;
            this.Close();

        }

        private void menuItemSelect_Click(object sender, System.EventArgs e)
        {
            // Setting OK before closing tells the caller to read SelectedProject.
            DialogResult = DialogResult.OK;
            this.Close();
        }

        #region Windows Form Designer generated code

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }


        /// <summary>
        /// The two menu items are added to mainMenu1 and wired to their click handlers, and the
        /// form uses DPI scaling on a 240 by 268 client area with no control box.
        /// </summary>
        private void InitializeComponent()
        {
            this.menuItemCancel = new System.Windows.Forms.MenuItem();
            this.menuItemSelect = new System.Windows.Forms.MenuItem();
            this.SuspendLayout();
            //
            // mainMenu1
            //
            this.mainMenu1.MenuItems.Add(this.menuItemCancel);
            this.mainMenu1.MenuItems.Add(this.menuItemSelect);
            //
            // menuItemCancel
            //
            this.menuItemCancel.Text = "Cancel";
            this.menuItemCancel.Click += new EventHandler(menuItemCancel_Click);
            //
            // menuItemSelect
            //
            this.menuItemSelect.Text = "Select";
            this.menuItemSelect.Click += new EventHandler(menuItemSelect_Click);
            //
            // ProjectSelectionDialog
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.ControlBox = false;
            this.Menu = this.mainMenu1;
            this.MinimizeBox = false;
            this.Name = "ProjectSelectionDialog";
            this.Text = "ProjectSelectionDialog";
            this.ResumeLayout(false);
        }




        #endregion

    }
}
