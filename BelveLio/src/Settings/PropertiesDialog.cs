/*
 * Base dialog for the settings screens. It builds a hidden tab control, a Cancel item and a Menu
 * holding Save Settings. It gives subclasses shared row captions, layout values, four standard
 * text fields and an error label. Helpers convert stored dates for display, strip characters not
 * allowed in names as they are typed, and show the input panel while a field has focus. When a
 * field gains focus, CalculatePaneShift works out how far that field's bottom reaches past the
 * usable height and stores it in _paneShift.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using BelveLio.Dialogs;

using JallaNix.Workspace.Configuration;

namespace BelveLio.Settings
{
    public class PropertiesDialog : DialogBase
    {
        /// <summary>
        /// Caption texts for property rows; subclasses pass them to AddPropertyDisplayRow.
        /// </summary>
        protected const string WORKSPACE_ID = "Workspace ID: ";
        protected const string ID = "ID: ";
        protected const string WORKSPACE_NAME = "Workspace name: ";
        protected const string NAME = "Name: ";
        protected const string DESCRIPTION = "Description:";
        protected const string DATECREATED = "Date created: ";
        protected const string CREATED = "Created: ";        
        protected const string PROJECT_ID = "Project ID: ";
        protected const string PROJECT_NAME = "Project Name: ";
        protected const string HOLE_ID = "Hole ID: ";
        protected const string HOLE_NAME = "Hole name: ";
        protected const string MODEM_ID = "Modem ID: ";
        protected const string MODEM_NAME = "Modem name: ";
        protected const string COM_PORT = "COM Port: ";
        protected const string SERIAL_NUMBER = "Serial Number: ";

        protected System.Windows.Forms.TabControl tabControl1;
        protected System.Windows.Forms.TabPage generalPage;
        protected System.Windows.Forms.TabPage intervalsPage;
        protected System.Windows.Forms.TabPage connectionPage;
        protected System.Windows.Forms.TabPage collectionPage;
        protected System.Windows.Forms.TabPage formatPage;
        protected System.Windows.Forms.MenuItem menuCancel;
        protected System.Windows.Forms.MenuItem menu;
        protected System.Windows.Forms.MenuItem menuSaveSettings;
        private Microsoft.WindowsCE.Forms.InputPanel inputPanel1;
        private System.ComponentModel.IContainer components = null;

        protected TreeNode _parentNode = null;

        /// <summary>
        /// Shared error line that subclasses add as a row and color.
        /// </summary>
        protected Label errorMessageLabel = new Label();
        protected int _pad = 7;
        /// <summary>
        /// Stays -1 until CalculatePaneShift finds a field that reaches too low. It is written only
        /// in that case, so otherwise an earlier value is kept.
        /// </summary>
        protected int _paneShift = -1;
        protected Font font = new Font("Tahoma", 8, FontStyle.Regular);

        protected int _rowCounter = 0;
        /// <summary>
        /// Padding in unscaled pixels; ProjectPropertiesDialog passes _xPad and _yPad through
        /// ScaleX or ScaleY.
        /// </summary>
        protected int _xPad = 5;
        protected int _yPad = 10;
        protected int _hite = 12;
        protected int _cumHite = 0;
        protected int _valueWid = 115;
        protected int _interPad = 5;
        protected int _yPadStart = 30;
        protected GroupingPanel _settingsPane = null;
        
        /// <summary>
        /// Created here so every subclass has them; each subclass decides which ones become rows.
        /// </summary>
        protected TextBox _idField = new TextBox();
        protected TextBox _nameField = new TextBox();
        protected TextBox _descriptionField = new TextBox();
        protected TextBox _dateCreatedField = new TextBox();
        
        public PropertiesDialog()
        {
            InitializeComponent();
            // The designer tabs stay hidden; subclasses add their own panes instead.
            tabControl1.Visible = false;
        }

        public PropertiesDialog(TreeNode parentNode)
        {
            _parentNode = parentNode;
            InitializeComponent();
            tabControl1.Visible = false;
        }      

        /// <summary>
        /// offset works out to the pane's top plus the control's bottom, that is, the control's
        /// bottom in form coordinates. With offset 200, space 162 and _yPad 10, the shift is 200 -
        /// 162 + 10 = 48.
        /// </summary>
        protected void CalculatePaneShift(Control ctrl, Panel myPane)
        {
            //calculate vertical offset for control      
            int offset = myPane.Bottom - (myPane.Height - ctrl.Bottom);

            //calculate free space in view
            int space = Bottom - ScaleY(106);

            if (space < offset)
            {
                _paneShift = offset - space + _yPad;
            }
        }

        protected string ConvertDate(string date)
        {
            // An empty stored date gives an empty display string instead of a parse error.
            if (date == "") return "";

            // The stored text must match MM/dd/yyyy HH:mm:ss exactly, whatever the device culture.
            // The output uses the device's short date followed by a 24-hour time.
            DateTime dateTime = DateTime.ParseExact(date, "MM/dd/yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);

            string result = dateTime.ToShortDateString() + " " + dateTime.ToString("HH:mm:ss");

            return result;        
        }

        private void menuSaveSettings_Click(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// TextChanged handler for name boxes.
        /// </summary>
        protected void NameField_TextChanged(object sender, EventArgs e)
        {
            TextBox tBox = (TextBox)sender;

            try
            {
                //Keep the textbox from allowing certain characters
                char[] invalidChars = { '\\', '/', ':', '*', '?', '"', '<', '>', '|', '!' };
                // Any of these characters triggers removal of the character just before the caret,
                // which is where a typed character lands.
                if (0 <= tBox.Text.IndexOfAny(invalidChars))
                {
                    // With the caret at 0 the index is -1 and Remove throws. The empty catch below
                    // ignores this, and the text is left as it is.
                    int tempStart = tBox.SelectionStart - 1;

                    //remove character
                    tBox.Text = tBox.Text.Remove(tempStart, 1);

                    //reset the cursor position
                    tBox.SelectionStart = tempStart;
                    tBox.SelectionLength = 0;
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Focus handlers for fields: gaining focus computes the pane shift and shows the input
        /// panel, and losing focus hides it.
        /// </summary>
        protected void LostFocusEvent(object sender, EventArgs e)
        {
            Keyboard.Enabled = false;
        }

        protected void GotFocusEvent(object sender, EventArgs e)
        {
            CalculatePaneShift((Control)sender, _settingsPane);
            Keyboard.Enabled = true;
        }

        /// <summary>
        /// Gives subclasses the designer-created input panel.
        /// </summary>
        protected Microsoft.WindowsCE.Forms.InputPanel Keyboard
        {
            get { return inputPanel1; }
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

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.generalPage = new System.Windows.Forms.TabPage();
            this.intervalsPage = new System.Windows.Forms.TabPage();
            this.connectionPage = new System.Windows.Forms.TabPage();
            this.collectionPage = new System.Windows.Forms.TabPage();
            this.formatPage = new System.Windows.Forms.TabPage();
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.menuCancel = new System.Windows.Forms.MenuItem();
            this.menu = new System.Windows.Forms.MenuItem();
            this.menuSaveSettings = new System.Windows.Forms.MenuItem();
            this.inputPanel1 = new Microsoft.WindowsCE.Forms.InputPanel(this.components);
            this.tabControl1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.generalPage);
            this.tabControl1.Controls.Add(this.intervalsPage);
            this.tabControl1.Controls.Add(this.connectionPage);
            this.tabControl1.Controls.Add(this.collectionPage);
            this.tabControl1.Controls.Add(this.formatPage);
            this.tabControl1.Location = new System.Drawing.Point(0, 0);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(240, 268);
            this.tabControl1.TabIndex = 1;
            // 
            // generalPage
            // 
            this.generalPage.Location = new System.Drawing.Point(0, 0);
            this.generalPage.Name = "generalPage";
            this.generalPage.Size = new System.Drawing.Size(240, 245);
            this.generalPage.Text = "General";
            // 
            // intervalsPage
            // 
            this.intervalsPage.Location = new System.Drawing.Point(0, 0);
            this.intervalsPage.Name = "intervalsPage";
            this.intervalsPage.Size = new System.Drawing.Size(232, 242);
            this.intervalsPage.Text = "Intervals";
            // 
            // connectionPage
            // 
            this.connectionPage.Location = new System.Drawing.Point(0, 0);
            this.connectionPage.Name = "connectionPage";
            this.connectionPage.Size = new System.Drawing.Size(232, 242);
            this.connectionPage.Text = "Connection";
            // 
            // collectionPage
            // 
            this.collectionPage.Location = new System.Drawing.Point(0, 0);
            this.collectionPage.Name = "collectionPage";
            this.collectionPage.Size = new System.Drawing.Size(232, 242);
            this.collectionPage.Text = "Collection";
            // 
            // formatPage
            // 
            this.formatPage.Location = new System.Drawing.Point(0, 0);
            this.formatPage.Name = "formatPage";
            this.formatPage.Size = new System.Drawing.Size(232, 242);
            this.formatPage.Text = "Memory";
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.menuCancel);
            this.mainMenu1.MenuItems.Add(this.menu);
            // 
            // menuCancel
            // 
            this.menuCancel.Text = "Cancel";
            // 
            // menu
            // 
            this.menu.MenuItems.Add(this.menuSaveSettings);
            this.menu.Text = "Menu";
            // 
            // menuSaveSettings
            // 
            this.menuSaveSettings.Text = "Save Settings";
            // 
            // PropertiesDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.Controls.Add(this.tabControl1);
            this.Menu = this.mainMenu1;
            this.Name = "PropertiesDialog";
            this.Text = "PropertiesDialog";
            this.tabControl1.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
