/*
 * A modem properties dialog built on PropertiesDialog: the constructor sets the "Add Modem" title,
 * and the class holds a COM port combo box and a serial number text box. Save closes the dialog,
 * while Cancel first sets DialogResult to Cancel and then closes. Dispose releases the designer's
 * component container before handing off to the base dialog.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;

namespace BelveLio.Settings.Modem
{
    /// <summary>
    /// Summary description for ModemPropertiesDialog.
    /// </summary>
    public class ModemPropertiesDialog : PropertiesDialog
    {
        /// <summary>
        /// The component container is disposed only on an explicit dispose, and only if it was
        /// created; base.Dispose runs in every case.
        /// </summary>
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
        #endregion
        #region members
        private System.ComponentModel.IContainer components = null;
        private ComboBox _comPort = new ComboBox();
        private TextBox _serialNum = new TextBox();
        #endregion members

        public ModemPropertiesDialog(TreeNode parentNode)
        {
            this.Text = "Add Modem";
        }

        #region Event Handlers
        private void ModemPropertiesDialog_Activated(object sender, System.EventArgs e)
        {
            Cursor.Current = Cursors.Default;
        }
        #endregion

        #region Start Menu Handlers (and some button handlers)
        private void menuSave_Click(object sender, System.EventArgs e)
        {
            this.Close();
        }
        private void menuCancel_Click(object sender, System.EventArgs e)
        {
            // DialogResult is set before Close so that a caller of ShowDialog gets Cancel back.
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }
        #endregion Start Menu Handlers
    } // end class ModemPropertiesDialog
} //end namespace BelveLio.Settings.Modem
