/*
 * Shows a dialog with one checkbox per file name passed in, plus a "Select All Files" box above
 * them, and hands back the checked names. The constructor must run InitializeComponent before it
 * sets label2 and builds the boxes, because both need controls created there. Each file box
 * remembers in its Tag the state the user last gave it, so unchecking Select All restores those
 * individual choices. Pressing Select replaces the stored list with the checked names, which
 * FilesToDelete then returns.
 */
using System;
using System.Collections.Generic;
using Microsoft.WindowsCE.Forms;
using System.Windows.Forms;
using System.Drawing;

namespace BelveLio.Dialogs
{
    public class SelectFileToDeleteDlg : DialogBase
    {
        private Label label1;
        private Label label2;
        private MenuItem menuCancel;
        protected MenuItem menuSelect;
        private Panel panel1;

        /// <summary>
        /// Holds the list passed in until Select replaces it with the checked subset; after Cancel
        /// it still holds the full input list, so callers tell the two apart by DialogResult.
        /// </summary>
        string[] _files = null;
        private CheckBox[] _chkBoxes = null;

        private System.ComponentModel.IContainer components = null;

        public SelectFileToDeleteDlg(string[] files, string sensorName)
        {    
            _files = files;
            InitializeComponent();
            label2.Text = sensorName;
            InitControls();
        }

        public string[] FilesToDelete
        {
            get { return _files; }
        }

        private void InitControls()
        {
            int fileCnt = _files.Length;
            int yLoc = 0;
            int hite = ScaleY(14);
            int xLoc = ScaleX(5);
            int yInter = ScaleY(5);

            CheckBox selAll = new CheckBox();
            selAll.Text = "Select All Files";
            panel1.Controls.Add(selAll);
            selAll.Location = new System.Drawing.Point(xLoc, yInter);
            selAll.Size = new System.Drawing.Size(panel1.Width - (4*xLoc), hite);
            // yLoc follows the bottom of the last box placed, so each new box goes yInter below it
            // and the boxes stack down the scrolling panel.
            yLoc = selAll.Bottom;

            _chkBoxes = new CheckBox[fileCnt];
            for (int i = 0; i < fileCnt; i++)
            {
                _chkBoxes[i] = new CheckBox();
                _chkBoxes[i].Text = _files[i];
                panel1.Controls.Add(_chkBoxes[i]);
                _chkBoxes[i].Location = new System.Drawing.Point(xLoc, yLoc + yInter);
                _chkBoxes[i].Size = new System.Drawing.Size(panel1.Width - (4*xLoc), hite);
                yLoc = _chkBoxes[i].Bottom;
                // Tag keeps the state the user last clicked into this box, false at first,
                // separate from Checked, which Select All can override.
                _chkBoxes[i].Tag = false;
                _chkBoxes[i].Click += new EventHandler(SelectFileToDeleteDlg_Click);
            }

            selAll.CheckStateChanged += new EventHandler(selectAll_CheckStateChanged);
        }

        #region Event Handlers

        /// <summary>
        /// Click comes from the user's own clicks, not from code assigning Checked, so Tag keeps
        /// only the user's choice.
        /// </summary>
        void SelectFileToDeleteDlg_Click(object sender, EventArgs e)
        {
            ((CheckBox)sender).Tag = ((CheckBox)sender).Checked;
        }
        
        /// <summary>
        /// Checking sets every file box; unchecking puts each back to its Tag, so boxes the user
        /// had ticked before stay ticked.
        /// </summary>
        private void selectAll_CheckStateChanged(object sender, EventArgs e)
        {
            bool check = ((CheckBox)sender).Checked;

            if (check)
            {
                foreach (CheckBox cb in _chkBoxes)
                    cb.Checked = check;
            }
            else
            {
                foreach (CheckBox cb in _chkBoxes)
                    cb.Checked = (bool)cb.Tag;
            }
        }

        private void menuCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        /// <summary>
        /// Collects the Text of each checked box in display order; with no boxes checked, or no
        /// files at all, the result is an empty array.
        /// </summary>
        private void menuSelect_Click(object sender, EventArgs e)
        {
            List<string> list = new List<string>();
            foreach (CheckBox cb in _chkBoxes)
            {
                if (cb.Checked)
                    list.Add(cb.Text);
            }

            _files = list.ToArray();

            DialogResult = DialogResult.OK;
            this.Close();
    
        }
        #endregion

        #region WinForms Designer Code
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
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
            this.menuSelect = new System.Windows.Forms.MenuItem();
            this.menuCancel = new System.Windows.Forms.MenuItem();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.menuSelect);
            this.mainMenu1.MenuItems.Add(this.menuCancel);
            // 
            // menuSelect
            // 
            this.menuSelect.Text = "Select";
            this.menuSelect.Click += new System.EventHandler(this.menuSelect_Click);
            // 
            // menuCancel
            // 
            this.menuCancel.Text = "Cancel";
            this.menuCancel.Click += new System.EventHandler(this.menuCancel_Click);
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(0, 10);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(140, 23);
            this.label1.Text = " Delete Files for Sensor:";
            // 
            // label2
            // 
            this.label2.ForeColor = System.Drawing.SystemColors.ActiveCaption;
            this.label2.Location = new System.Drawing.Point(146, 10);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(91, 23);
            this.label2.Text = "Sensor1";
            // 
            // panel1
            // 
            this.panel1.AutoScroll = true; 
            this.panel1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
            this.panel1.Location = new System.Drawing.Point(0, 36);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(239, 229);
            // 
            // SelectFileToDeleteDlg
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.ControlBox = false;
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Menu = this.mainMenu1;
            this.MinimizeBox = false;
            this.Name = "SelectFileToDeleteDlg";
            this.Text = "Delete Data Files";
            this.ResumeLayout(false);

        }

        #endregion
        #endregion
    }
}
