/*
 * Lets the user pick a logged data file and opens it in a DataViewer with comma-separated columns
 * sized for the given channel count. InitControls builds the column header and a matching width
 * list, then adds Cancel and View menu items. View finds the first row marked "Yes" and shows the
 * viewer modally. This dialog then closes with OK, or with Abort if creating or showing the viewer
 * threw.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.IO;
using BelveLio.Dialogs;
using BelveLio.utils;

namespace Caltetix.View.Dialog {
  public class DataFileViewer : DataFileSelectionDlg {
    /// <summary>
    /// These five widths belong to the five fixed header columns. InitControls replaces the array
    /// with the full list.
    /// </summary>
    int[] _wids = { 65, 70, 50, 70, 82 };
    string[] _header = null;
    public DataFileViewer(String[] files, String name, int channels):base(files, name, false){
      InitControls(channels);
    }
    private void InitControls(int channels) {
      String arrayHeader = ",Array #";

      List<Int32> widLst = new List<int>();
      StringBuilder header = new StringBuilder("Logger ID,Julian Date,Time,Battery (V),Logger Temp.");
      StringBuilder chanTempHader = new StringBuilder();

      widLst.AddRange(_wids);

      // Each channel adds a reading column and a temperature column, each 55 wide, and all
      // readings come before all temperatures. With 2 channels the tail is
      // Reading1,Reading2,Temp.1,Temp.2,Array #, giving 5 + 2·2 + 1 = 10 headers and 10 widths.
      for (int i = 1; i <= channels; i++) {
        header.Append(",").Append("Reading").Append(i);
        widLst.Add(55);
        chanTempHader.Append(",").Append("Temp.").Append(i);
        widLst.Add(55);
      }

      header.Append(chanTempHader.ToString());
      header.Append(arrayHeader);
      // Splitting on commas gives one header per column, so _header and _wids stay the same length
      // for DataViewer.
      _header = header.ToString().Split(',');
      widLst.Add(50);

      BelveLio.utils.OSinfo osInfo = new BelveLio.utils.OSinfo();

      _wids = widLst.ToArray();

      MenuItem exitMenu = new MenuItem();
      MenuItem viewMenu = new MenuItem();
      this.mainMenu1.MenuItems.Add(exitMenu);
      this.mainMenu1.MenuItems.Add(viewMenu);
      exitMenu.Text = "Cancel";
      exitMenu.Click += new System.EventHandler(this.CancelMenuItem_Click);
      viewMenu.Text = "View";
      viewMenu.Click += new System.EventHandler(this.ViewMenuItem_Click);

      this.Text = "Data File Viewer";

    }
    void CancelMenuItem_Click(object sender, EventArgs e) {
      this.DialogResult = DialogResult.Cancel;
      this.Close();
    }
    void ViewMenuItem_Click(object sender, EventArgs e) {

      String fileToView = "";
      DialogResult result = DialogResult.OK;
      DataViewer dv = null;

      // Row order matches _fileInfo, so index i picks the file shown in that row. Only the first
      // marked row is used.
      for (int i = 0; i < _dataTab.Rows.Count; i++) {
        System.Data.DataRow dr = this._dataTab.Rows[i];
        // Column 1 holds the selection text. Any value other than "Yes" after trimming counts as
        // unselected.
        if ("Yes" == ((String)dr[1]).Trim()) {
          fileToView = _fileInfo[i].FullName;
          break;
        }
      }

      if (fileToView == "") {
        MessageBox.Show("Please select a file!", "No file selected", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        return;
      }

      // Any exception from building or showing the viewer turns the result into Abort. The dialog
      // still closes.
      try {
        dv = new DataViewer(fileToView, _name, _header, _wids, ',');

        dv.ShowDialog();
      } catch (Exception ex) {
        String s = ex.Message;
        result = DialogResult.Abort;
      }

      // dv stays null if its constructor threw, so only a created viewer is disposed.
      if (dv != null) { dv.Dispose();}


      this.DialogResult = result;
      this.Close();
    }
  }
}
