using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace BelveLio.Dialogs {
    public class DataFileSelectionDlg : DialogBase {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private bool _selectMultiple = false;
        private int[] _wids = new int[] { 125, 50 };
        protected string _exportPath = "\\My Documents";
        protected string _name = "";
        private string[] _header = new string[] { "File Name", "Selected" };
        protected System.IO.FileInfo[] _fileInfo = null;
        protected System.Data.DataTable _dataTab = null;
        private const string NO = "     No";
        private const string YES = "     Yes";

        private System.Windows.Forms.TextBox _fileName = new TextBox();
        private System.Windows.Forms.TextBox _filePath = new TextBox();
        private System.Windows.Forms.TextBox _lastMod = new TextBox();
        private GroupingPanel _myPane = null;
        private Timer t1 = new Timer();

        public DataFileSelectionDlg(string[] files, string name, bool selectMultiple) {
            _name = name;
            _selectMultiple = selectMultiple;
            List<System.IO.FileInfo> listOfValidFiles = new List<System.IO.FileInfo>();
            foreach (string f in files) {
                System.IO.FileInfo fi = new System.IO.FileInfo(f);
                if (fi.Length > 0) {
                    listOfValidFiles.Add(fi);
                }
            }
            _fileInfo = listOfValidFiles.ToArray();
            InitializeComponent();
            InitControls();
            t1.Interval = 10;
            t1.Tick += new EventHandler(t1_Tick);
        }

        private System.Data.DataTable CreateNewDataTable() {
            System.Data.DataTable myTable = new System.Data.DataTable("NewOrder");

            try {
                // Declare DataColumn variable.
                System.Data.DataColumn column;
                // Create new DataColumn, set DataType, ColumnName, and add to DataTable.
                column = new System.Data.DataColumn("File Name", System.Type.GetType("System.String"));
                myTable.Columns.Add(column);
                column = new System.Data.DataColumn("Selected", System.Type.GetType("System.String"));
                myTable.Columns.Add(column);
                return myTable;
            } catch (Exception e) {
                System.Windows.Forms.MessageBox.Show(e.Message);
                return myTable;
            }
        }

        private void InitControls() {
            this.Text = "Select File to Export";
            int tInt = dataGridEx1.Width - ScaleX(20);
            //Set the column widths
            _wids[0] = tInt * 3 / 4;
            _wids[1] = tInt / 4;

            dataGridEx1.CellSelected += new BelveLio.utils.SelectionEvent(dataGridEx1_CellSelected);
            _dataTab = CreateNewDataTable();
            ParseDataFileInfo();
            dataGridEx1.DataSource = _dataTab;

            dataGridEx1.HiRes = _hiRes;
            dataGridEx1.SetColumnStyles(_header, _wids, _dataTab);
            System.Windows.Forms.ContextMenu cMnu = new System.Windows.Forms.ContextMenu();
            System.Windows.Forms.MenuItem zchoice = new System.Windows.Forms.MenuItem();
            zchoice.Text = "Select";
            zchoice.Click += new EventHandler(selectFile_Click);
            cMnu.MenuItems.Add(zchoice);
            System.Windows.Forms.MenuItem ychoice = new System.Windows.Forms.MenuItem();
            ychoice.Text = "Deselect";
            ychoice.Click += new EventHandler(deselectFile_Click);
            cMnu.MenuItems.Add(ychoice);
            if (_selectMultiple) {
                System.Windows.Forms.MenuItem xchoice = new System.Windows.Forms.MenuItem();
                xchoice.Text = "Select All";
                xchoice.Click += new EventHandler(selectAllThings_Click);
                cMnu.MenuItems.Add(xchoice);
                System.Windows.Forms.MenuItem wchoice = new System.Windows.Forms.MenuItem();
                wchoice.Text = "Deselect All";
                wchoice.Click += new EventHandler(deselectAllThings_Click);
                cMnu.MenuItems.Add(wchoice);
            }
            dataGridEx1.ContextMnu = cMnu;
            _logger.Debug("Rows: " + _dataTab.Rows.Count.ToString());
            dataGridEx1.RowSelect(0, true);

            _myPane = new GroupingPanel("Data File Info (" + _name + ")", true);
            _myPane.Location = new Point(0, dataGridEx1.Bottom);
            _myPane.Margin = new int[] { ScaleY(5), 0, ScaleX(5), ScaleX(5) };
            _myPane.Ypad = ScaleY(5);
            _myPane.Xpad = ScaleX(5);
            _myPane.InitialPad = ScaleY(20);
            _myPane.InterPad = ScaleY(3);
            _myPane.CtrlHite = ScaleY(15);
            _myPane.ValueWidth = ScaleX(145);
            _myPane.Width = this.Width;
            _myPane.CtrlFont = new System.Drawing.Font("Tahoma", 8, FontStyle.Regular);

            _myPane.AddPropertyDisplayRow("File Name:", this._fileName);
            _myPane.AddPropertyDisplayRow("Path:", this._filePath);
            _myPane.AddPropertyDisplayRow("Last Modified:", this._lastMod);
            if (_fileInfo.Length > 0) {
                _fileName.Text = _fileInfo[0].Name;
                _filePath.Text = _fileInfo[0].DirectoryName;
                _lastMod.Text = _fileInfo[0].LastWriteTime.ToString("MM/dd/yyyy HH:mm:ss");
            }
            _fileName.ReadOnly = _filePath.ReadOnly = _lastMod.ReadOnly = true;
            _myPane.Height = ScaleY(95);
            _myPane.Visible = true;
            this.Controls.Add(_myPane);
        }

        private void ParseDataFileInfo() {
            Array.Sort(_fileInfo, new BelveLio.utils.ModTimeCompare());
            foreach (System.IO.FileInfo fi in _fileInfo) {
                System.Data.DataRow orow = _dataTab.NewRow();
                orow[0] = fi.Name;
                orow[1] = NO;
                _dataTab.Rows.Add(orow);
            }
        }

        private void dataGridEx1_CellSelected(object sender, BelveLio.utils.SelectionEventArgs e) {
            int row = e.Row;
            int col = e.Column;
            string cVal = (string)e.CellValue;
            if (col == 0) {
                System.IO.FileInfo f = _fileInfo[row];
                _fileName.Text = f.Name;
                _filePath.Text = f.DirectoryName;
                _lastMod.Text = f.LastWriteTime.ToString("MM/dd/yyyy  HH:mm:ss");
            } else {
                if (cVal == NO) {
                    if (!_selectMultiple) {
                        for (int i = 0; i < _dataTab.Rows.Count; i++) _dataTab.Rows[i][1] = NO;
                    }
                    _dataTab.Rows[row][1] = YES;
                } else {
                    _dataTab.Rows[row][1] = NO;
                }
                dataGridEx1.ClearSelection();
            }
        }

        private void deselectFile_Click(object sender, EventArgs e) {
            int row = dataGridEx1.GetCurrentRowIndex();
            _dataTab.Rows[row][1] = NO;
            dataGridEx1.Refresh();
        }

        private void selectFile_Click(object sender, EventArgs e) {
            if (!_selectMultiple) {
                for (int i = 0; i < _dataTab.Rows.Count; i++) _dataTab.Rows[i][1] = NO;
            }
            int row = dataGridEx1.GetCurrentRowIndex();
            _dataTab.Rows[row][1] = YES;
            dataGridEx1.Refresh();
        }

        private void deselectAllThings_Click(object sender, EventArgs e) {
            foreach (System.Data.DataRow orow in _dataTab.Rows) orow[1] = NO;
        }

        private void selectAllThings_Click(object sender, EventArgs e) {
            foreach (System.Data.DataRow orow in _dataTab.Rows) orow[1] = YES;
            dataGridEx1.Refresh();
        }

        private void t1_Tick(object sender, EventArgs e) {
            dataGridEx1.ClearSelection();
            t1.Enabled = false;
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
            this.dataGridEx1 = new BelveLio.utils.DataGridEx();
            this.SuspendLayout();

            // 
            // dataGridEx1
            // 
            this.dataGridEx1.Location = new System.Drawing.Point(3, 3);
            this.dataGridEx1.Name = "dataGridEx1";
            this.dataGridEx1.Size = new System.Drawing.Size(234, 161);
            this.dataGridEx1.TabIndex = 0;
            // 
            // DataFileSelectionDlg
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(240, 294);
            this.ControlBox = false;
            this.Controls.Add(this.dataGridEx1);
            this.MinimizeBox = false;
            this.Name = "DataFileSelectionDlg";
            this.Text = "DataFileSelectionDlg";
            this.ResumeLayout(false);

        }
        #endregion

        private BelveLio.utils.DataGridEx dataGridEx1;
        private static NLog.Logger _logger = NLog.LogManager.GetLogger("*");
    }
}
