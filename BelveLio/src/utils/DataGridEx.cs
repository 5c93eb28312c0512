/*
 * Wraps a Windows Forms DataGrid that sits under a separate HeaderControl, which draws the column
 * captions; the grid's own column headers, row headers and grid lines are turned off. Callers
 * build columns through a SetColumnStyles overload. The array overloads work against a DataSource
 * already set, and the DataTable overloads also bind the table. Each overload replaces the table
 * style, lays out the header and then sizes the grid below it. HiRes must be set before
 * SetColumnStyles, because it picks the margins used there and later by OnResize. Current-cell
 * changes are raised again as CellSelected carrying row, column and value.
 */
using System;
using System.Data;
using System.ComponentModel;
using System.Windows.Forms;

using CustomDataGridColumns;

namespace BelveLio.utils
{
	/// <summary>
	/// Summary description for DataGridEx.
	/// </summary>
	public class DataGridEx : System.Windows.Forms.UserControl
	{
		public event SelectionEvent CellSelected;

		bool _hiRes = false;
		/// <summary>
		/// OnResize returns early until the constructor finishes. This covers resizes raised while
		/// designer code sets Size, before the header and grid have been placed.
		/// </summary>
		bool _initDone = false;
		/// <summary>
		/// Height margin used by OnResize and SetColumnStyles. Starts at 15 and becomes 30 once any
		/// SetColumnStyles runs with HiRes; nothing sets it back.
		/// </summary>
		int _scrollHite = 15; //+3.3.9 - was 30
		int _rowCount = 0;

		/// <summary>
		/// Empty text box that ClearSelection focuses to move focus off the grid.
		/// </summary>
		TextBox lab = new TextBox();
		/// <summary>
		/// Used only by the array overloads. The four-argument overload stores name and mapping, so
		/// later two-argument calls reuse them. A null _mapping makes columns map to "Column0",
		/// "Column1" and so on.
		/// </summary>
		string _mappingName = "NewOrder"; //+3.2a - was MainTable
		string[] _mapping = null;  //+6.10.0 - was "MainTable"

		private System.Windows.Forms.DataGrid dataGrid1;
		private HeaderControl myHdrControl;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public DataGridEx()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			
			myHdrControl.BorderColor = System.Drawing.Color.DarkGray;
			myHdrControl.Font = new System.Drawing.Font("Tahoma", 8, System.Drawing.FontStyle.Regular); //+3.4.1b - was 6.75
			//+6.10.0
			dataGrid1.Width = Width;
			dataGrid1.Left = 0;
			myHdrControl.Location = new System.Drawing.Point(0,0);
			dataGrid1.Top = myHdrControl.Bottom + 1; //+++++++++
			dataGrid1.Height = Height - myHdrControl.Height;
			///////

			this.dataGrid1.CurrentCellChanged += new System.EventHandler(this.dataGrid1_CurrentCellChanged); //++ 3.3.0
			lab.Text = ""; //+6.1.12 - was dummyGrid.Text , causing visible text appeared in window
			this.Controls.Add(lab); //++3.3.0

			_initDone = true;
		}

		public int CurrentRowIndex
		{
			get { return dataGrid1.CurrentRowIndex; }
			set { dataGrid1.CurrentRowIndex = value; }
		}


		public object DataSource
		{
			get { return dataGrid1.DataSource; }
			set { dataGrid1.DataSource = value; }
		}

		public ContextMenu ContextMnu
		{
			get{ return dataGrid1.ContextMenu; }
			set{dataGrid1.ContextMenu = value;}
		}

		public bool HiRes
		{
			get { return _hiRes; }
			set { _hiRes = value; }
		}

		/// <summary>
		/// h is true when the outer height exceeds the client height by at least _scrollHite. With
		/// _scrollHite 15, a 25-pixel header and Height 115, the grid gets 115-(25+15)=75 when h is
		/// true. Otherwise it gets 115-(25+2)=88, because 15/7 is integer division giving 2 (30/7
		/// gives 4).
		/// </summary>
		protected override void OnResize(EventArgs e)
		{
			//-->++6.10.0
			if (!_initDone)
				return;

			dataGrid1.Top = myHdrControl.Bottom;
			dataGrid1.Width = myHdrControl.Width;

			System.Drawing.Rectangle rc = this.ClientRectangle;
			bool w = (this.Width >= (rc.Width + _scrollHite));
			bool h = (this.Height >= (rc.Height + _scrollHite));

			//+++++++
			if (h)
			{
				dataGrid1.Height = (this.Height - (myHdrControl.Height + _scrollHite));
			}
			else
			{
				dataGrid1.Height = (this.Height - (myHdrControl.Height + _scrollHite / 7));
			}
			///////
		}
		
		public object GetValue(int row, int col)
		{
			return dataGrid1[row, col];
		}
		public void SetValue(int row, int col, object val)
		{
			dataGrid1[row, col] = val;
		}
		public void SetColumnStyles(string[] header, string[] mapping, int[] hdrWid, string name)
		{
			_mappingName = name;
			_mapping = mapping;
			SetColumnStyles(header, hdrWid);
		}
		/// <summary>
		/// Builds min(header, hdrWid, _mapping) columns, so extra entries are ignored. For example,
		/// 5 headers, 4 widths and no mapping give Column0..Column3. Headers are trimmed. The
		/// DataSource is not set here; the grid applies the style only to a table whose name
		/// matches _mappingName.
		/// </summary>
		public void SetColumnStyles(string[] header, int[] hdrWid)
		{
			int len = header.Length;
			int scrlAddition = 15;
			int size2Sub = 2;

			DataGridTableStyle ts1 = new DataGridTableStyle();
			if (HiRes)
			{
				scrlAddition = 30;
				_scrollHite = 30;
				size2Sub = 4;
			}

			ts1.MappingName = _mappingName;
			//-->++6.10.0
			len = Math.Min(len, hdrWid.Length);
			if (_mapping != null)
				len = Math.Min(len, _mapping.Length);
			for (int i = 0; i < len; i++)
			{
				DataGridTextBoxColumn TextCol = new DataGridTextBoxColumn();
				TextCol.MappingName = (_mapping != null) ? _mapping[i] : "Column" + i.ToString();
				TextCol.HeaderText = header[i].Trim();
				TextCol.Width = hdrWid[i];
				ts1.GridColumnStyles.Add(TextCol);
			}
			dataGrid1.TableStyles.Clear();
			dataGrid1.TableStyles.Add(ts1);
			///////

			dataGrid1.ColumnHeadersVisible = false;
			dataGrid1.RowHeadersVisible = false;
			dataGrid1.GridLineStyle = DataGridLineStyle.None;

			dataGrid1.Left = (0);
			// The header control gets the full arrays, not the truncated column count.
			myHdrControl.SetColumnsTextAndWidth(header, hdrWid, HiRes); //+3.3.9 - added alternate header display for HiRes support //+6.10.5 - clean up // this is last -->+6.10.0 - fix colum locations
			myHdrControl.AddScrollMargin(); //+6.6.14 - activate add indicator for vert scroll if in DS2 LoggingIntervals
			//+6.10.0
			dataGrid1.Top = myHdrControl.Bottom;
			dataGrid1.Width = myHdrControl.Width;
			///////
			this.Refresh(); // !!! + may ne due to PDA1 dynamic table only
			System.Threading.Thread.Sleep(15);
			System.Drawing.Rectangle rc = this.ClientRectangle;
			bool w = (this.Width >= (rc.Width + scrlAddition));
			bool h = (this.Height >= (rc.Height + scrlAddition));

			//+++++++
			if (h)
			{
				dataGrid1.Height = (this.Height - (myHdrControl.Height + _scrollHite));
			}
			else
			{
				dataGrid1.Height = (this.Height - (myHdrControl.Height + size2Sub));
			}
			///////
			this.Refresh();
			System.Threading.Thread.Sleep(15);
			// Only the current row is unselected, and only when the grid shows rows.
			if (dataGrid1.VisibleRowCount > 0)
				dataGrid1.UnSelect(dataGrid1.CurrentRowIndex);  //++6.10.0
		}
		/// <summary>
		/// One column per DataTable column, with the column name as both mapping and caption, while
		/// the header control shows the header array. hdrWid needs at least as many entries as
		/// dt.Columns, or the indexer throws. The table style's mapping name is the table name, and
		/// the table is bound at the end.
		/// </summary>
		public void SetColumnStyles(string[] header, int[] hdrWid, DataTable dt)
		{
			int i = 0; /*must start at zero */;
			
			int scrlAddition = 15;
			int size2Sub = 2;

			DataGridTableStyle ts1 = new DataGridTableStyle();
			ts1.MappingName = dt.TableName; // ++ +3.2a

			if (HiRes)
			{
				scrlAddition = 30;
				_scrollHite = 30;
				size2Sub = 4;
			}


			foreach (DataColumn cd in dt.Columns)
			{
				DataGridTextBoxColumn TextCol = new DataGridTextBoxColumn();
				TextCol.Width = hdrWid[i++];
				TextCol.MappingName = cd.ColumnName;
                TextCol.HeaderText = cd.ColumnName;
				ts1.GridColumnStyles.Add(TextCol);
			}

			dataGrid1.TableStyles.Clear();
			dataGrid1.TableStyles.Add(ts1);
			dataGrid1.DataSource = dt;

			dataGrid1.ColumnHeadersVisible = false;
			dataGrid1.RowHeadersVisible = false;
			dataGrid1.GridLineStyle = DataGridLineStyle.None;
			
			dataGrid1.Left = (0); 

			myHdrControl.SetColumnsTextAndWidth(header, hdrWid, HiRes); //+3.3.9 - added alternate header display for HiRes support //+6.10.5 - clean up
			myHdrControl.AddScrollMargin(); //+6.6.14 - activate add indicator for vert scroll if in DS2 LoggingIntervals 

			//+6.10.0
			dataGrid1.Top = myHdrControl.Bottom;
			dataGrid1.Width = myHdrControl.Width;
			///////
			this.Refresh(); // ++ +3.1 - + may ne due to PDA1 dynamic table only
			System.Threading.Thread.Sleep(15);
			System.Drawing.Rectangle rc = this.ClientRectangle;
			bool w = (this.Width >= (rc.Width + scrlAddition));
			bool h = (this.Height >= (rc.Height + scrlAddition));

			//+++++++
			if (h)
			{
				dataGrid1.Height = (this.Height - (myHdrControl.Height + _scrollHite));
			}
			else
			{
				dataGrid1.Height = (this.Height - (myHdrControl.Height + size2Sub));
			}
			///////
			this.Refresh();
			System.Threading.Thread.Sleep(15);
			// ClearSelection uses this count when no DataTable is bound. Only the DataTable overloads set it.
			_rowCount = dt.Rows.Count;
		}

		/// <summary>
		/// Same as the DataTable overload, but uses read-only custom columns owned by dataGrid1,
		/// all with the given alignment.
		/// </summary>
		public void SetColumnStyles(string[] header, int[] hdrWid, DataTable dt, HorizontalAlignment align)
		{
			int i = 0; /*must start at zero */;

			int scrlAddition = 15;
			int size2Sub = 2;

			DataGridTableStyle ts1 = new DataGridTableStyle();
			ts1.MappingName = dt.TableName; // ++ +3.2a

			if (HiRes)
			{
				scrlAddition = 30;
				_scrollHite = 30;
				size2Sub = 4;
			}


			foreach (DataColumn cd in dt.Columns)
			{
				DataGridCustomTextBoxColumn TextCol = new DataGridCustomTextBoxColumn();
				TextCol.Width = hdrWid[i++];
				TextCol.MappingName = cd.ColumnName;
				TextCol.HeaderText = cd.ColumnName;
				TextCol.Owner = dataGrid1;
				TextCol.Alignment = align;
				TextCol.ReadOnly = true;
				ts1.GridColumnStyles.Add(TextCol);
			}

			dataGrid1.TableStyles.Clear();
			dataGrid1.TableStyles.Add(ts1);
			dataGrid1.DataSource = dt;

			dataGrid1.ColumnHeadersVisible = false;
			dataGrid1.RowHeadersVisible = false;
			dataGrid1.GridLineStyle = DataGridLineStyle.None;

			dataGrid1.Left = (0);

			myHdrControl.SetColumnsTextAndWidth(header, hdrWid, HiRes); //+3.3.9 - added alternate header display for HiRes support //+6.10.5 - clean up
			myHdrControl.AddScrollMargin(); //+6.6.14 - activate add indicator for vert scroll if in DS2 LoggingIntervals 

			//+6.10.0
			dataGrid1.Top = myHdrControl.Bottom;
			dataGrid1.Width = myHdrControl.Width;
			///////
			this.Refresh(); // ++ +3.1 - + may ne due to PDA1 dynamic table only
			System.Threading.Thread.Sleep(15);
			System.Drawing.Rectangle rc = this.ClientRectangle;
			bool w = (this.Width >= (rc.Width + scrlAddition));
			bool h = (this.Height >= (rc.Height + scrlAddition));

			//+++++++
			if (h)
			{
				dataGrid1.Height = (this.Height - (myHdrControl.Height + _scrollHite));
			}
			else
			{
				dataGrid1.Height = (this.Height - (myHdrControl.Height + size2Sub));
			}
			///////
			this.Refresh();
			System.Threading.Thread.Sleep(15);
			_rowCount = dt.Rows.Count;
		}

		/// <summary>
		/// The row count comes from the bound DataTable's DefaultView when there is one, otherwise
		/// from _rowCount. After every row is unselected, the current cell moves to column 0 of the
		/// same row, which raises CellSelected, and focus goes to lab.
		/// </summary>
		public void ClearSelection()
		{
			int count = _rowCount;
			DataTable src = dataGrid1.DataSource as DataTable;
			if (src != null)
				count = src.DefaultView.Count;
			for(int i = 0;i < count; i++)
				dataGrid1.UnSelect(i);

			//+3.3.9 - added this to force typo in txtBox is immediate
			int rowNumber = dataGrid1.CurrentCell.RowNumber;
			dataGrid1.CurrentCell = new DataGridCell(rowNumber, 0);

			dataGrid1.Refresh();
			lab.Focus();
		}
		/// <summary>
		/// Hit-tests the mouse pointer's position in the grid, so the result is the row under the
		/// pointer, not the current cell's row.
		/// </summary>
		public int GetCurrentRowIndex()
		{
			System.Drawing.Point pt = dataGrid1.PointToClient(Control.MousePosition);
			DataGrid.HitTestInfo hitInfo = dataGrid1.HitTest(pt.X, pt.Y);
			return hitInfo.Row;
		}

		//+6.10.7 - should be in helper
		public void RowSelect(int row, bool selectState)
		{
			if (selectState)
				dataGrid1.Select(row);
			else
				dataGrid1.UnSelect(row);
		}

		/// <summary>
		/// Setting CurrentCell raises CurrentCellChanged and therefore CellSelected.
		/// </summary>
		public void RowSelect(int row, int col)
		{
			dataGrid1.CurrentCell = new DataGridCell(row, col);
		}


		/// <summary>
		/// Reads the value through the grid indexer at the new current cell and raises CellSelected
		/// only when it has subscribers.
		/// </summary>
		private void dataGrid1_CurrentCellChanged(object sender, System.EventArgs e)
		{
			//+3.3.1 added code to support passing cell info back to the parent
			int rowNo = dataGrid1.CurrentCell.RowNumber;
			int colNo = dataGrid1.CurrentCell.ColumnNumber;
			object cellVal = dataGrid1[rowNo,colNo];

			SelectionEventArgs evt = new SelectionEventArgs(rowNo, colNo, cellVal);

			if ( CellSelected != null)
				CellSelected(this, evt);
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.dataGrid1 = new System.Windows.Forms.DataGrid();
			this.myHdrControl = new HeaderControl();
			this.SuspendLayout();
			// 
			// dataGrid1
			// 
			this.dataGrid1.BackgroundColor = System.Drawing.Color.FromArgb(128, 128, 128);
			this.dataGrid1.Location = new System.Drawing.Point(3, 34);
			this.dataGrid1.Name = "dataGrid1";
			this.dataGrid1.Size = new System.Drawing.Size(118, 78);
			this.dataGrid1.TabIndex = 0;
			// 
			// myHdrControl
			// 
			this.myHdrControl.Location = new System.Drawing.Point(3, 3);
			this.myHdrControl.Name = "myHdrControl";
			this.myHdrControl.Size = new System.Drawing.Size(118, 25);
			this.myHdrControl.TabIndex = 1;
			this.myHdrControl.Text = "headerControl1";
			// 
			// DataGridEx
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.AutoScroll = true;
			this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.Controls.Add(this.myHdrControl);
			this.Controls.Add(this.dataGrid1);
			this.Name = "DataGridEx";
			this.Size = new System.Drawing.Size(125, 115);
			this.ResumeLayout(false);
		}
		#endregion

	}

	/// <summary>
	/// Read-only snapshot of the row, column and value at the time of the cell change.
	/// </summary>
	public class SelectionEventArgs : System.EventArgs
	{
		int _row = 0;
		int _col = 0;
		object _value = null;

		public SelectionEventArgs(int row, int column, object val)
		{
			_row = row;
			_col = column;
			_value = val;
		}

		public object CellValue
		{
			get { return _value; }
		}
		public int Column
		{
			get { return _col; }
		}
		public int Row
		{
			get { return _row; }
		}
}

	
}
