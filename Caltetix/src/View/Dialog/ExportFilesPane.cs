/*
 * Lists the data files recorded in history.xml under the logger's data path in a two-column grid
 * so the user can mark files for export, while a detail panel shows the path and the last export
 * and collection times of the clicked file. Each history entry becomes a DataFile in _files and a
 * row in _dataTab at the same index, which is how GetSelectedFiles maps marked rows back to full
 * names. InitControls sets the name column width before parsing the history, because name fitting
 * needs it. Marks are the YES and NO strings in the second column, toggled by a cell click or the
 * context menu.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Collections.Generic;

using JallaNix.Workspace.Configuration;
using JallaNix.Workspace.Conversions;
using JallaNix.XMLConfiguration;
using BelveLio;
using BelveLio.utils;
using BelveLio.Settings;

namespace Caltetix.View.Dialog
{
    public class ExportFilesPane : DialogPane
    {
		/// <summary>
		/// These padded strings are both the cell text shown and the values compared when toggling
		/// and collecting selections, so the padding is part of the match.
		/// </summary>
		private const string NO = "     No";
		private const string YES = "     Yes";

		/// <summary>
		/// Pixel width of the file-name column, set in InitControls and used by FitFileName as its
		/// limit.
		/// </summary>
		private int _fileWid = 0;

		/// <summary>
		/// One history entry: the full file name plus the collection and export times, already
		/// formatted for display.
		/// </summary>
		private class DataFile
		{
			private bool _selected = false;
			private string _fileName = "";
			private string _lastCollected = "";
			private string _lastExported = "";
			public DataFile(string name, string collected, string exported)
			{
				_fileName = name;
				_lastCollected = collected;
				_lastExported = exported;
			}
			public bool Select
			{
				get { return _selected; }
				set { _selected = value; }
			}
			public string Name
			{
				get { return _fileName; }
				set { _fileName = value; }
			}
			public string Collected
			{
				get { return _lastCollected; }
				set { _lastCollected = value; }
			}
			public string Exported
			{
				get { return _lastExported; }
				set { _lastExported = value; }
			}

		}
		private TextBox filePath = new TextBox();
		private TextBox exportDate = new TextBox();
		private TextBox collectedDate = new TextBox();
            
        private Xmlconfig _dataFileHistory = null;
        private DataGridEx _myDataGrid = null;
        private DataTable _dataTab = null;
		private List<DataFile> _files = null;
		private string[] _header = new string[]
       {
           "File Name",
		   "Selected"
        };


        #region Constructor

        public ExportFilesPane(Control myParent, DataLoggerConfig logger) : base(myParent, logger)
		{
			// Padding and row height are scaled before InitControls, which lays out every control
			// from them.
			_xPad = ScaleY(_xPad);
			_yPad = ScaleY(_yPad);
			_hite = ScaleY(12);

			InitControls();
		}
		#endregion

		#region utility / suppprt methods
        /// <summary>
        /// Column names and order must match _header and the indexes 0 and 1 used elsewhere; on
        /// failure the message is shown and the table built so far is returned.
        /// </summary>
        private DataTable CreateNewDataTable()
        {
            DataTable dtb = new DataTable("NewOrder");
            try
            {
                dtb.Columns.Add(new DataColumn("File Name", Type.GetType("System.String")));
                dtb.Columns.Add(new DataColumn("Selected", Type.GetType("System.String")));
                return dtb;
            }
            catch (Exception ee)
            {
                MessageBox.Show(ee.Message);
                return dtb;
            }
        }
		/// <summary>
		/// Trims one character per pass from the end until the name plus "..." fits _fileWid, so a
		/// name wider than the column comes back shortened with the ellipsis, and a name that
		/// already fits comes back unchanged.
		/// </summary>
		private string FitFileName(string name)
		{
			string cont = "";
			Graphics dc = CreateGraphics();
			int wid = (int)System.Math.Ceiling(dc.MeasureString(name, _myDataGrid.Font).Width);
			while (wid > _fileWid)
			{
				cont = "...";
				name = name.Substring(0, name.Length - 1);
				wid = (int)System.Math.Ceiling(dc.MeasureString(name + "...", _myDataGrid.Font).Width);
			}
			return name + cont;
		}
		/// <summary>
		/// Expects a "yyyyDDD" year and day-of-year token, then a space and a time token that is
		/// copied as is. A day of 045 adds 44 days to January 1, giving that year's 45th day in
		/// short date form. Null or empty input yields an empty string.
		/// </summary>
		private string GetFileDateAndTime(string time)
		{
			if (time == null || time.Length == 0)
				return "";
			else
			{
				string[] sepTime = time.Split(' ');
				//Parse out file date
				DateTime dt = new DateTime(Int32.Parse(sepTime[0].Substring(0, 4)), 1, 1);
				dt = dt.AddDays(Double.Parse(sepTime[0].Substring(4, 3)) - 1);
				
				return String.Format("{0} {1}", dt.ToShortDateString(), sepTime[1]);
			}
		}
		/// <summary>
		/// Row index ii maps to _files[ii] because ParseDataFileInfo adds both in step; the full
		/// names are returned, not the shortened grid text.
		/// </summary>
		private List<string> GetSelectedFiles()
		{
			List<string> fileList = new List<string>();
			for (int ii = 0; ii < _dataTab.Rows.Count; ii++)
			{
				DataRow dr = _dataTab.Rows[ii];
				if ((string)dr[1] == YES)
					fileList.Add(_files[ii].Name);
			}
			return fileList;
		}
		#endregion

		#region UI Initialization
        private void InitControls()
        {
			Label lab = new Label();
			lab.Text = "Select file(s) to export:";
			lab.Size = new Size(this.Width - 2 * _xPad, _hite);
			lab.Location = new Point(_xPad, _yPad / 2);

			_myDataGrid = new DataGridEx();
			_myDataGrid.Width = this.Width - 2 * _xPad;
            _myDataGrid.Location = new Point(_xPad, lab.Bottom + _yPad / 4);
            _myDataGrid.HiRes = _hiRes;
			// The name column gets three quarters and the Selected column one quarter of the grid
			// width less 20 scaled pixels.
			int dataWid = _myDataGrid.Width - ScaleX(20);
			int[] columnWid = new int[] { (dataWid * 3 / 4), (dataWid / 4) };
			_fileWid = columnWid[0];

            _myDataGrid.CellSelected += new SelectionEvent(dataGridEx1_CellSelected);
            // The table must exist before ParseDataFileInfo adds rows to it, and the column styles
            // are applied after the rows are in place.
            _dataTab = CreateNewDataTable();
            ParseDataFileInfo();
            _myDataGrid.SetColumnStyles(_header, columnWid, _dataTab);

			// context menu for selecting or deselecting multiple files at a time
			ContextMenu menu = new ContextMenu();
			MenuItem item = new MenuItem();
			item.Text = "Select";
			item.Click += new EventHandler(selectFile_Click);
			menu.MenuItems.Add(item);
			item = new MenuItem();
			item.Text = "Deselect";
			item.Click += new EventHandler(deselectFile_Click);
			menu.MenuItems.Add(item);
			// Both menu items act on the grid's current row.
			_myDataGrid.ContextMenu = menu;
            _myDataGrid.RowSelect(0, true);
			this.Controls.Add(lab);
			this.Controls.Add(_myDataGrid);

			// The detail panel starts with the first file's times and sits near the bottom of the
			// pane; the grid then takes the height between the label and the panel.
			_myPane = new GroupingPanel("Data File Info (" + _dataLoggerCfg.Name + ")", true);
            _myPane.Margin = new int[] {ScaleY(5), 0, ScaleX(5), ScaleX(5)};
            _myPane.Ypad = ScaleY(5);
			_myPane.Xpad = ScaleX(5);
			_myPane.InitialPad = ScaleY(20);
			_myPane.InterPad = ScaleY(3);
			_myPane.CtrlHite = ScaleY(15);
			_myPane.ValueWidth = ScaleX(145);
            _myPane.Width = this.Width;
            _myPane.CtrlFont = new Font("Tahoma", 8, FontStyle.Regular);
            _myPane.AddPropertyDisplayRow("Path:", filePath);
			_myPane.AddPropertyDisplayRow("Last Exported:", exportDate);
			_myPane.AddPropertyDisplayRow("Last Collected:", collectedDate);
			exportDate.ReadOnly = true;
			filePath.ReadOnly = true;
			collectedDate.ReadOnly = true;
			filePath.Text = _dataLoggerCfg.DataPath;
			exportDate.Text = _files[0].Exported;
			collectedDate.Text = _files[0].Collected;
			_myPane.Height = _myPane.PrevCtrl.Bottom + (_yPad / 2);
			_myPane.Visible = true;
			this.Controls.Add(_myPane);
			_myPane.Location = new Point(0, this.Bottom - (_myPane.Height + (_yPad / 2) + ScaleY(20)));

			_myDataGrid.Height = _myPane.Top - (lab.Height + _yPad);
        }
        #endregion

		#region Support Methods


		/// <summary>
        /// Parse informaiton from history.xml file and populates the data grid
        /// </summary>
        private void ParseDataFileInfo()
        {
            // If no history is found, _files stays null and the table gets no rows.
            _dataFileHistory = Utils.getConfiguration(_dataLoggerCfg.DataPath, "history.xml");
            if (null != _dataFileHistory)
            {
				_files = new List<DataFile>();
                List<ConfigSetting> dataFileList = _dataFileHistory.Settings["Files"].GetNamedChildren("File");
                foreach (ConfigSetting setting in dataFileList )
                {
                    string fileName = setting["FileName"].Value;
                    string collectedDate = GetFileDateAndTime(setting["CollectDate"].Value);   //collected
                    string exportDate = GetFileDateAndTime(setting["ExportDate"].Value);       //last export
					DataFile df = new DataFile(fileName, collectedDate, exportDate);
					_files.Add(df);
					// Rows start unmarked, with the name shortened to fit the column, while _files
					// keeps the full name.
					DataRow dRow = _dataTab.NewRow();
                    dRow[0] = FitFileName(fileName);
                    dRow[1] = NO;
                    _dataTab.Rows.Add(dRow);
                }
            }
        }
		#endregion

		#region Event Handlers

		/// <summary>
		/// Clears the mark on the current grid row; selectFile_Click below sets it.
		/// </summary>
		private void deselectFile_Click(object sender, EventArgs e)
		{
			int rowIdx = _myDataGrid.GetCurrentRowIndex();
			_dataTab.Rows[rowIdx][1] = NO;
			_myDataGrid.Refresh();
		}
		private void selectFile_Click(object sender, EventArgs e)
		{
			int rowIdx = _myDataGrid.GetCurrentRowIndex();
			_dataTab.Rows[rowIdx][1] = YES;
			_myDataGrid.Refresh();
		}
		/// <summary>
		/// Clicking a name cell shows that file's details; clicking the Selected cell flips its
		/// mark between NO and YES and clears the grid selection.
		/// </summary>
		private void dataGridEx1_CellSelected(object sender, SelectionEventArgs e)
		{
			int rIdx = e.Row;
			int cIdx = e.Column;
			string val = (string)e.CellValue;

			if (cIdx == 0)
			{
				DataFile df = _files[rIdx];
				filePath.Text = _dataLoggerCfg.DataPath;
				exportDate.Text = df.Exported;
				collectedDate.Text = df.Collected;
				
			}
			else
			{
				if (val == NO)
					_dataTab.Rows[rIdx][1] = YES;
				else
					_dataTab.Rows[rIdx][1] = NO;
				_myDataGrid.ClearSelection();
			}
		}
		#endregion
		#region DialogPane abstract members

        public override void setErrorMessage(string message)
		{
			this.errorMessageLabel.Text = message;
		}
		/// <summary>
		/// The wizard navigation and settings hooks do nothing for this pane.
		/// </summary>
		public override void NextButtonClickAction()
		{
		}
		public override void PreviousButtonClickAction()
		{
		}
		public override void  setLoggerModel(JallaNix.Workspace.Models.DataLoggerModel.DataLoggerModels model)
		{
		}

		public override void UpdateSettings()
		{
		}
		
		#endregion 

		#region Properties

        /// <summary>
        /// Rebuilt from the table on every read, so it reflects the current marks.
        /// </summary>
        public List<string> FileList
		{
			get { return GetSelectedFiles(); }
        }

        /// <summary>
        /// The loaded history configuration, or null when none was found.
        /// </summary>
        public Xmlconfig DataFileHistory
        {
            get { return _dataFileHistory; }
        }

		#endregion properties

	}
}
