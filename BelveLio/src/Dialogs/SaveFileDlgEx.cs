/*
 * Collects a file name and a destination folder for a save operation. The constructor builds the
 * controls and hooks Load. InitControls then writes the instruction text and the save menu text
 * from the extension, save-what, object and menu-label fields, so callers must set those before
 * the form is shown. The folder box is read-only: the user changes it only through Browse, which
 * opens a folder-only picker, though callers can preset it through Folder. Save and Cancel set
 * DialogResult and close, and the FileName and Folder getters then append the extension and a
 * trailing backslash to the typed text.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using MobilePractices.OpenFileDialogEx;

namespace BelveLio.Dialogs
{
    /// <summary>
    /// Dialog that collects a file name and a folder. The caller reads FileName, Folder and
    /// UseCommonFolder only after ShowDialog returns OK.
    /// </summary>
    public class SaveFileDlgEx : System.Windows.Forms.Form
    {
        private System.Windows.Forms.MainMenu mainMenu1;
        private System.Windows.Forms.MenuItem menuCancel;
        private Label label1;
        private Label label3;
        private TextBox textBox2;
        private Label label2;
        private Button btnBrowse;
        private TextBox textBox1;
        private MenuItem menuSave;
        private CheckBox checkBox1;

        /// <summary>
        /// Fixed by the bool constructor and never changed afterwards. It decides both whether the
        /// checkbox is visible and whether UseCommonFolder can ever be true.
        /// </summary>
        bool _commonDestFolder = false;
        /// <summary>
        /// These defaults feed the label text and FileName whenever the caller sets nothing.
        /// </summary>
        string _extension = ".gkn";
        string _saveWhat = "data";
        string _menuSaveLabel = "Save";
        string _object = "hole";

        private System.ComponentModel.IContainer components = null;

        public SaveFileDlgEx()
        {
            InitializeComponent();
            // Labels and menu text are filled in on Load, not here, so Extension, SaveWhat, Object
            // and MenuSaveLabel set after construction still take effect.
            this.Load += new EventHandler(SaveFileDlgEx_Load);
        }

        /// <summary>
        /// Chaining to the parameterless constructor builds the controls and hooks Load before the
        /// flag is stored. The flag is read only on Load, so this order is enough.
        /// </summary>
        public SaveFileDlgEx(bool commonFolder): this()
        {
            _commonDestFolder = commonFolder;
        }

        private void InitControls()
        {
            // The common-folder option is shown only when the dialog was built with commonFolder
            // true.
            checkBox1.Visible = _commonDestFolder;

            // This replaces the designer's placeholder text. With the defaults it reads "save data
            // to", names ".gkn" as the extension and ends with "for the selected hole".
            label1.Text =
                "Enter a file name to save " + _saveWhat + " to. A file extension of \"" +
                _extension + "\" will automatically be appended to this filename.\n\n" +
                " If no folder is specified, the file will be saved in the default data folder for the selected " + _object +
                ". Tap the \"Browse\" button if another folder is desired.";

            menuSave.Text = _menuSaveLabel;

        }

        #region Properties

        public string Extension
        {
            get { return _extension; }
            set { _extension = value; }
        }

        public string FileName
        {
            get
            {
                string name = textBox1.Text;
                // The extension is added only when it appears nowhere in the typed name: "run"
                // gives "run.gkn", while "run.gkn" stays as typed.
                if (!name.Contains(_extension))
                    name += _extension;

                return name;
            }
            set { textBox1.Text = value; }
        }

        public string Folder
        {
            get
            {
                // The result always ends in a backslash so a file name can be appended directly.
                // An empty box gives a lone "\\".
                if (textBox2.Text.EndsWith("\\"))
                    return textBox2.Text;
                else
                    return textBox2.Text + "\\";
            }
            set
            {
                textBox2.Text = value;
            }
        }

        public string MenuSaveLabel
        {
            get { return _menuSaveLabel; }
            set { _menuSaveLabel = value; }
        }

        public string Object
        {
            get { return _object; }
            set { _object = value; }
        }

        public string SaveWhat
        {
            get { return _saveWhat; }
            set { _saveWhat = value; }
        }

        public bool UseCommonFolder
        {
            // This is true only when the option was enabled at construction and the user ticked
            // it.
            get { return (_commonDestFolder && checkBox1.Checked); }
        }
        #endregion

        #region Event Handlers

        private void SaveFileDlgEx_Load(object sender, EventArgs e)
        {
            InitControls();
        }

        private void btnBrowse_Click_1(object sender, EventArgs e)
        {
            OpenFileDialogEx dlg = new OpenFileDialogEx();
            dlg.Text = "Select data folder";
            // Seeding the picker with the current folder text means a second Browse starts where
            // the last choice left off.
            dlg.InitialDirectory = textBox2.Text;
            dlg.SelectionMode = OpenFileDialogEx.SelectionModes.OnlyFolderSelection;

            DialogResult dr = dlg.ShowDialog();

            // Both OK and Yes count as a confirmed folder choice. Any other result leaves the
            // current folder unchanged.
            if (dr == DialogResult.OK || dr == DialogResult.Yes)
            {
                textBox2.Text = dlg.CurrentPath;
            }

            // Disposed only after CurrentPath has been copied into the box.
            dlg.Dispose();
        }

        private void menuCancel_Click(object sender, EventArgs e)
        {
            // Setting DialogResult before Close makes ShowDialog return Cancel to the caller.
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        private void menuSave_Click(object sender, EventArgs e)
        {
            // No check is made on the name here. An empty box still returns OK, and FileName then
            // yields just the extension, ".gkn" with the defaults.
            this.DialogResult = DialogResult.OK;
            this.Close();

        }

        #endregion

        #region WinForms Designer Code
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The components container is disposed only on an explicit Dispose and only when one
            // was assigned. The finalizer path skips it.
            if (disposing && (components != null))
                components.Dispose();

            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.menuCancel = new System.Windows.Forms.MenuItem();
            this.menuSave = new System.Windows.Forms.MenuItem();
            this.label1 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.textBox2 = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.btnBrowse = new System.Windows.Forms.Button();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.checkBox1 = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.menuCancel);
            this.mainMenu1.MenuItems.Add(this.menuSave);
            // 
            // menuCancel
            // 
            this.menuCancel.Text = "Cancel";
            this.menuCancel.Click += new System.EventHandler(this.menuCancel_Click);
            // 
            // menuSave
            // 
            this.menuSave.Text = "Save";
            this.menuSave.Click += new System.EventHandler(this.menuSave_Click);
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(2, 4);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(234, 124);
            this.label1.Text = "Enter a file name to save data to. A file extension of \".dat\" will automatically be appended to this filename.\r\n\r\nIf no folder is specified, the file will be saved in the hole data folder. Tap the \"Browse\" button if another folder is desired";
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(4, 192);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(81, 16);
            this.label3.Text = "Folder Name:";
            // 
            // textBox2
            // 
            this.textBox2.Location = new System.Drawing.Point(3, 208);
            this.textBox2.Name = "textBox2";
            this.textBox2.ReadOnly = true;
            this.textBox2.Size = new System.Drawing.Size(174, 21);
            this.textBox2.TabIndex = 12;
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(3, 146);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(70, 16);
            this.label2.Text = "File Name:";
            // 
            // btnBrowse
            // 
            this.btnBrowse.Location = new System.Drawing.Point(184, 209);
            this.btnBrowse.Name = "btnBrowse";
            this.btnBrowse.Size = new System.Drawing.Size(54, 20);
            this.btnBrowse.TabIndex = 10;
            this.btnBrowse.Text = "Browse";
            this.btnBrowse.Click += new System.EventHandler(this.btnBrowse_Click_1);
            // 
            // textBox1
            // 
            this.textBox1.Location = new System.Drawing.Point(3, 164);
            this.textBox1.Name = "textBox1";
            this.textBox1.Size = new System.Drawing.Size(174, 21);
            this.textBox1.TabIndex = 9;
            // 
            // checkBox1
            // 
            this.checkBox1.Location = new System.Drawing.Point(1, 241);
            this.checkBox1.Name = "checkBox1";
            this.checkBox1.Size = new System.Drawing.Size(200, 21);
            this.checkBox1.TabIndex = 15;
            this.checkBox1.Text = "Use common folder for all files";
            // 
            // SaveFileDlgEx
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.Controls.Add(this.checkBox1);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.textBox2);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.btnBrowse);
            this.Controls.Add(this.textBox1);
            this.Controls.Add(this.label1);
            this.Menu = this.mainMenu1;
            this.MinimizeBox = false;
            this.Name = "SaveFileDlgEx";
            this.Text = "Save File";
            this.ResumeLayout(false);

        }

        #endregion
        #endregion

    }
}
