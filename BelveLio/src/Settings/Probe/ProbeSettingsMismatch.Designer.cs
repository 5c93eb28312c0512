using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace BelveLio.Settings.Probe {
    public class ProbeSettingsMismatch : BelveLio.Dialogs.DialogBase {
        protected int _interPad = 2;
        protected int _xPad = 5, _yPad = 5;
        protected int _hite = 8;
        protected int _cumHite = 0;
        protected int _rowCounter = 0;
        protected int _valueWid = 115;
        protected System.Windows.Forms.Control _prevCtrl = null;

        private System.Windows.Forms.TextBox _zeroReadingA_Cfg = new TextBox();
        private System.Windows.Forms.TextBox _zeroReadingB_Cfg = new TextBox();
        private System.Windows.Forms.TextBox _gageFactorA_Cfg = new TextBox();
        private System.Windows.Forms.TextBox _gageFactorB_Cfg = new TextBox();
        private System.Windows.Forms.TextBox _gageOffsetA_Cfg = new TextBox();
        private System.Windows.Forms.TextBox _gageOffsetB_Cfg = new TextBox();

        private System.Windows.Forms.TextBox _zeroReadingA_Prb = new TextBox();
        private System.Windows.Forms.TextBox _zeroReadingB_Prb = new TextBox();
        private System.Windows.Forms.TextBox _gageFactorA_Prb = new TextBox();
        private System.Windows.Forms.TextBox _gageFactorB_Prb = new TextBox();
        private System.Windows.Forms.TextBox _gageOffsetA_Prb = new TextBox();
        private System.Windows.Forms.TextBox _gageOffsetB_Prb = new TextBox();

        private JallaNix.Workspace.Configuration.ProbeConfig _cfgProbe = null;
        private JallaNix.Workspace.Configuration.ProbeConfig _cfgSettings = null;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        public ProbeSettingsMismatch(JallaNix.Workspace.Configuration.ProbeConfig myProbe,
                                     JallaNix.Workspace.Configuration.ProbeConfig myCfg) {
            _cfgProbe = myProbe;
            _cfgSettings = myCfg;
            InitializeComponent();
            this.ControlBox = false;
            this.Text = "Settings Mismatch";
            InitControls();
        }

        private void InitControls() {
            _xPad = ScaleX(_xPad);
            _yPad = ScaleY(_yPad);
            GroupingPanel tof = new GroupingPanel("Probe Values (" + _cfgSettings.Name + ")", true);
            tof.Location = new Point(0, 0);
            tof.Width = this.Width;
            tof.Margin = new int[] { _yPad, 0, _xPad, _xPad };
            tof.Xpad = 2 * _xPad;
            tof.Ypad = _yPad;
            tof.InterPad = ScaleY(3);
            tof.CtrlHite = ScaleY(14);
            tof.ValueWidth = ScaleX(100);
            tof.InitialPad = ScaleY(55);
            tof.CtrlFont = new Font("Tahoma", 9, FontStyle.Regular);

            _zeroReadingA_Prb.Text = _cfgProbe.ZeroReadingA.ToString();
            _zeroReadingB_Prb.Text = _cfgProbe.ZeroReadingB.ToString();
            _gageFactorA_Prb.Text = _cfgProbe.GageFactorA.ToString();
            _gageFactorB_Prb.Text = _cfgProbe.GageFactorB.ToString();
            _gageOffsetA_Prb.Text = _cfgProbe.GageOffsetA.ToString();
            _gageOffsetB_Prb.Text = _cfgProbe.GageOffsetB.ToString();

            _zeroReadingA_Prb.ReadOnly = _zeroReadingB_Prb.ReadOnly = true;
            _gageFactorA_Prb.ReadOnly = _gageFactorB_Prb.ReadOnly = true;
            _gageOffsetA_Prb.ReadOnly = _gageOffsetB_Prb.ReadOnly = true;
            tof.AddPropertyDisplayRow("Zero Shift A:", _zeroReadingA_Prb);
            tof.AddPropertyDisplayRow("Zero Shift B:", _zeroReadingB_Prb);
            tof.AddPropertyDisplayRow("Gage Factor A:", _gageFactorA_Prb);
            tof.AddPropertyDisplayRow("Gage Factor B:", _gageFactorB_Prb);
            tof.AddPropertyDisplayRow("Gage Offset A:", _gageOffsetA_Prb);
            tof.AddPropertyDisplayRow("Gage Offset B:", _gageOffsetB_Prb);
            tof.Height = tof.PrevCtrl.Bottom + _yPad;
            this.Controls.Add(tof);

            _zeroReadingA_Prb.Width = _zeroReadingB_Prb.Width = ScaleX(50);
            _gageFactorA_Prb.Width = _gageFactorB_Prb.Width = ScaleX(50);
            _gageOffsetA_Prb.Width = _gageOffsetB_Prb.Width = ScaleX(50);

            _zeroReadingA_Cfg.Text = _cfgSettings.ZeroReadingA.ToString();
            _zeroReadingB_Cfg.Text = _cfgSettings.ZeroReadingB.ToString();
            _gageFactorA_Cfg.Text = _cfgSettings.GageFactorA.ToString();
            _gageFactorB_Cfg.Text = _cfgSettings.GageFactorB.ToString();
            _gageOffsetA_Cfg.Text = _cfgSettings.GageOffsetA.ToString();
            _gageOffsetB_Cfg.Text = _cfgSettings.GageOffsetB.ToString();
            _zeroReadingA_Cfg.ReadOnly = _zeroReadingB_Cfg.ReadOnly = true;
            _gageFactorA_Cfg.ReadOnly = _gageFactorB_Cfg.ReadOnly = true;
            _gageOffsetA_Cfg.ReadOnly = _gageOffsetB_Cfg.ReadOnly = true;

            tof.Controls.Add(_zeroReadingA_Cfg);
            tof.Controls.Add(_zeroReadingB_Cfg);
            tof.Controls.Add(_gageFactorA_Cfg);
            tof.Controls.Add(_gageFactorB_Cfg);
            tof.Controls.Add(_gageOffsetA_Cfg);
            tof.Controls.Add(_gageOffsetB_Cfg);
            _zeroReadingA_Cfg.Size = new Size(_zeroReadingA_Prb.Width, _zeroReadingA_Prb.Height);
            _zeroReadingB_Cfg.Size = new Size(_zeroReadingB_Prb.Width, _zeroReadingB_Prb.Height);
            _gageFactorA_Cfg.Size = new Size(_gageFactorA_Prb.Width, _gageFactorA_Prb.Height);
            _gageFactorB_Cfg.Size = new Size(_gageFactorB_Prb.Width, _gageFactorB_Prb.Height);
            _gageOffsetA_Cfg.Size = new Size(_gageOffsetA_Prb.Width, _gageOffsetA_Prb.Height);
            _gageOffsetB_Cfg.Size = new Size(_gageOffsetB_Prb.Width, _gageOffsetB_Prb.Height);
            _zeroReadingA_Cfg.Location = new Point(_zeroReadingA_Prb.Right + _xPad, _zeroReadingA_Prb.Top);
            _zeroReadingB_Cfg.Location = new Point(_zeroReadingB_Prb.Right + _xPad, _zeroReadingB_Prb.Top);
            _gageFactorA_Cfg.Location = new Point(_gageFactorA_Prb.Right + _xPad, _gageFactorA_Prb.Top);
            _gageFactorB_Cfg.Location = new Point(_gageFactorB_Prb.Right + _xPad, _gageFactorB_Prb.Top);
            _gageOffsetA_Cfg.Location = new Point(_gageOffsetA_Prb.Right + _xPad, _gageOffsetA_Prb.Top);
            _gageOffsetB_Cfg.Location = new Point(_gageOffsetB_Prb.Right + _xPad, _gageOffsetB_Prb.Top);

            // The heads take the row labels' height, which fits a line of this font.
            Label forProbe = new Label() { Text = "Actual", Location = new Point(_zeroReadingA_Prb.Left, _zeroReadingA_Prb.Top - ScaleY(20)), Size = new Size(ScaleX(50), ((Label)_zeroReadingA_Prb.Tag).Height), Font = new Font("Tahoma", 9, FontStyle.Underline) };
            Label forSetting = new Label() { Text = "Saved", Location = new Point(_zeroReadingA_Cfg.Left, _zeroReadingA_Prb.Top - ScaleY(20)), Size = new Size(ScaleX(50), ((Label)_zeroReadingA_Prb.Tag).Height), Font = new Font("Tahoma", 9, FontStyle.Underline) };
            tof.Controls.Add(forProbe);
            tof.Controls.Add(forSetting);
        }

        private void menuCancel_Click(object sender, EventArgs e) {
            this.DialogResult = DialogResult.Cancel;
        }

        private void menuUploadSettingsToProbe_Click(object sender, EventArgs e) {
            this.DialogResult = DialogResult.Yes;
        }

        private void menuSaveSettingsFromProbe_Click(object sender, EventArgs e) {
            _cfgSettings.ZeroReadingA = _cfgProbe.ZeroReadingA;
            _cfgSettings.ZeroReadingB = _cfgProbe.ZeroReadingB;
            _cfgSettings.GageFactorA = _cfgProbe.GageFactorA;
            _cfgSettings.GageFactorB = _cfgProbe.GageFactorB;
            _cfgSettings.GageOffsetA = _cfgProbe.GageOffsetA;
            _cfgSettings.GageOffsetB = _cfgProbe.GageOffsetB;
            _cfgSettings.LastEdited = DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss", CultureInfo.InvariantCulture);
            _cfgSettings.save();
            this.DialogResult = DialogResult.No;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.menuCancel = new System.Windows.Forms.MenuItem();
            this.menu = new System.Windows.Forms.MenuItem();
            this.menuUploadSettingsToProbe = new System.Windows.Forms.MenuItem();
            this.menuSaveSettingsFromProbe = new System.Windows.Forms.MenuItem();
            this.SuspendLayout();

            this.mainMenu1.MenuItems.Add(this.menuCancel);
            this.mainMenu1.MenuItems.Add(this.menu);

            this.menuCancel.Text = "Cancel";
            this.menuCancel.Click += new System.EventHandler(this.menuCancel_Click);

            this.menu.MenuItems.Add(this.menuUploadSettingsToProbe);
            this.menu.MenuItems.Add(this.menuSaveSettingsFromProbe);

            this.menu.Text = "Menu";

            this.menuUploadSettingsToProbe.Text = "Upload Settings to Probe";
            this.menuUploadSettingsToProbe.Click += new System.EventHandler(this.menuUploadSettingsToProbe_Click);
            this.menuSaveSettingsFromProbe.Text = "Save Settings from Probe ";
            this.menuSaveSettingsFromProbe.Click += new System.EventHandler(this.menuSaveSettingsFromProbe_Click);
            // 
            // ProbeSettingsMismatch
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.MinimizeBox = false;
            this.Name = "ProbeSettingsMismatch";
            this.Text = "ProbeSettingsMismatch";
            this.ResumeLayout(false);

        }
        #endregion

        private MenuItem menuCancel;
        private MenuItem menu;
        private MenuItem menuUploadSettingsToProbe;
        private MenuItem menuSaveSettingsFromProbe;
    }
}
