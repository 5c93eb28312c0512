/*
 * Shows tabular sensor data in a grid dialog, loaded either from a delimited text file or from a
 * list of StoredRead objects. The file constructors read every record through CachedCsvReader,
 * retrying with other encodings on one kind of failure, and add each row after reformatting
 * '.'-decimal numbers for the current culture. The StoredRead constructors pull each mapped column
 * out of the object by property name through reflection. Both paths scale the caller's column
 * widths, bind a DataTable to the grid and stretch the grid to the client area. Later rows can be
 * appended with AddRow or replaced wholesale through Arrays.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Resources;
using System.Text;
using System.Windows.Forms;
using BelveLio.utils;
using System.Globalization;
using NLog;
using NLog.Config;
using NLog.Targets;
using CSV_reader.Csv;

namespace BelveLio.Dialogs
{
    public partial class DataViewer : DialogBase
    {
        private bool _initFail = false;
        /// <summary>
        /// Column widths in unscaled units, one per header or mapping entry; InitControls
        /// overwrites each entry with its ScaleX result.
        /// </summary>
        private int[] _wids = null;
        private char _delim = ',';
        private string _fileName = "";
        /// <summary>
        /// Column titles: in the file path they name the DataTable columns, and in both paths they
        /// are passed to SetColumnStyles.
        /// </summary>
        private string[] _header = null;
        /// <summary>
        /// Names of StoredRead string properties that become the DataTable columns in the reads
        /// path.
        /// </summary>
        private string[] _mapping = null;
        /// <summary>
        /// Parsed records of the file path; ConvertRow alters these same arrays in place as they
        /// are added to the table.
        /// </summary>
        private List<string[]> _arrays = null;

        /// <summary>
        /// Fixed culture used to parse cell text written with '.' as the decimal point, whatever
        /// the device's current culture is.
        /// </summary>
        private CultureInfo _engCulture = new CultureInfo("en-US");

        public DataViewer(string filename, string name, string[] header, int[] wids)
            : this(filename, name, header, wids, ',')
        {
        }

        public DataViewer(string filename, string name, string[] header, int[] wids, char delim)
        {
            _delim = delim;
            _fileName = filename;
            _header = header;
            _wids = wids;
            // InitializeComponent must run first, because InitControls binds data to dataGridEx1
            // and sizes it against the client area.
            InitializeComponent();
            InitControls();

            sensorNameLab.ForeColor = Color.FromArgb(103375);
            sensorName.Text = name;
            sensorNameLab.Visible = true;
            sensorName.Visible = true;
        }

        public DataViewer(List<StoredRead> myReads, string[] header, string[] mapping, int[] wids)
            
        {
            _header = header;
            _mapping = mapping;
            _wids = wids;
            InitializeComponent();
            InitControls(myReads);

            // The reads path hides the sensor labels unless the naming overload below turns them
            // back on.
            sensorNameLab.Visible = false;
            sensorName.Visible = false;
        }

        public DataViewer(List<StoredRead> myReads, string name, string[] header, string[] mapping, int[] wids)
            : this(myReads, header, mapping, wids)
        {
            // Runs after the chained constructor, so it undoes that constructor's hiding of the
            // labels.
            sensorName.Text = name;
            sensorNameLab.Visible = true;
            sensorName.Visible = true;
        }

        public List<string[]> Arrays
        {
            get { return _arrays; }
            set
            {
                _arrays = value;
                // Replaces all grid rows with the given arrays, filling columns by position.
                // Unlike the file path, values are not passed through ConvertRow. The grid must
                // already be bound to a DataTable by InitControls.
                DataTable dt = (DataTable)dataGridEx1.DataSource;
                dt.Rows.Clear();
                string[] nextArray;
                foreach (string[] arrayPart in _arrays)
                {
                    nextArray = arrayPart;
                    dt.Rows.Add(nextArray);
                }
            }
        }

        public string LabelText
        {
            get { return sensorNameLab.Text; }
            set { sensorNameLab.Text = value; }
        }

        public string TitleText
        {
            get { return this.Text; }
            set { this.Text = value; }
        }
        private void AddRow(StoredRead sr, DataTable dt)
        {
            DataRow dr = dt.NewRow();

            foreach (string col in _mapping)
            {
                // For each name in _mapping, the public property of that name is read from sr and
                // stored under the column of the same name. Each mapped property must exist and be
                // string-typed: GetProperty returns null for an unknown name, and a non-string
                // property such as DateAndTime fails the cast.
                object obj = sr.GetType().GetProperty(col).GetValue(sr, null);
                string colValue = (string)obj;
                dr[col] = ConvertValue(colValue);
            }

            dt.Rows.Add(dr);
        }

        private string[] ConvertRow(string[] row)
        {
            // Any cell holding '.' is read as an en-US number and rewritten with one decimal in
            // the current culture. In de-DE, "12.36" becomes "12,4". The row is changed in place,
            // and a non-numeric cell holding '.' is left as it is.
            if ((CultureInfo.CurrentCulture.Name == "en-US")) return row;

            for (int i = 0; i < row.Length; i++)
            {
                double d;
                if (row[i].Contains('.') && Double.TryParse(row[i], NumberStyles.Float | NumberStyles.AllowThousands, _engCulture, out d))
                {
                    row[i] = d.ToString("0.0");
                }
            }
            return row;
        }

        /// <summary>
        /// Applies the ConvertRow rule to a single reflected value. Only a culture named exactly
        /// en-US skips it, so en-GB still rounds "12.36" to "12.4", and "12", which has no point,
        /// passes through unchanged.
        /// </summary>
        private string ConvertValue(string val)
        {
            if (CultureInfo.CurrentCulture.Name == "en-US") return val;

            double d;
            if (val.Contains('.') && Double.TryParse(val, NumberStyles.Float | NumberStyles.AllowThousands, _engCulture, out d))
            {
                val = d.ToString("0.0");
            }

            return val;
        }

        private void InitControls()
        {
            int currentHeader = 0;

            OSinfo myOS = new OSinfo();

            // Each attempt reads the whole file into _arrays, one string array per record, split
            // on _delim.
            StreamReader reader = new StreamReader(_fileName, Encoding.UTF8);
            try
            {
                CachedCsvReader csvReader = new CachedCsvReader(reader, false, _delim);
                try
                {
                    _arrays = csvReader.ToList<string[]>();
                }
                finally
                {
                    csvReader.Dispose();
                }
            }
            catch (Exception e)
            {
                // Only a MissingManifestResourceException triggers a retry, first with UTF-16
                // (Encoding.Unicode) and then with ASCII. Any other exception from an attempt
                // propagates out of the constructor.
                if (e.GetType() == typeof(MissingManifestResourceException))
                {
                    try
                    {
                        reader = new StreamReader(_fileName, Encoding.Unicode);
                        CachedCsvReader csvReader = new CachedCsvReader(reader, false, _delim);
                        try
                        {
                            _arrays = csvReader.ToList<string[]>();
                        }
                        finally
                        {
                            csvReader.Dispose();
                        }
                    }
                    catch (Exception e2)
                    {
                        if (e2.GetType() == typeof(MissingManifestResourceException))
                        {
                            try
                            {
                                reader = new StreamReader(_fileName, Encoding.ASCII);
                                CachedCsvReader csvReader = new CachedCsvReader(reader, false, _delim);
                                try
                                {
                                    _arrays = csvReader.ToList<string[]>();
                                }
                                finally
                                {
                                    csvReader.Dispose();
                                }
                            }
                            catch (Exception e3)
                            {
                                // If the ASCII attempt fails with any exception, the user is told
                                // and the dialog closes. Returning here skips all table setup.
                                MessageBox.Show(
                                    string.Format("Could not open {0} for viewing because of exception:\n\n{1}.{2}",
                                      _fileName, e3.Message, "\n\nPossible file format issue."), "View problem", MessageBoxButtons.OK,
                                      MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                                Close();
                                return;
                            }
                        }
                        else throw e2;
                    }
                }
                else throw e;
            }

            // Closes the reader of whichever attempt succeeded, since reader is reassigned before
            // each retry.
            reader.Close();


            DataTable dt = new DataTable();
            // Each header adds a column and scales the matching width, so _wids needs at least as
            // many entries as _header. The caller's array itself is changed, not a copy.
            foreach (string header in _header)
            {
                dt.Columns.Add(header);
                _wids[currentHeader] = ScaleX(_wids[currentHeader]);
                currentHeader++;
            }
            string[] nextArray;
            foreach (string[] arrayPart in _arrays)
            {
                nextArray = arrayPart;
                // Record values fill columns by position, after ConvertRow has rewritten numeric
                // cells in the same array.
                dt.Rows.Add(ConvertRow(nextArray));

            }

            dataGridEx1.DataSource = dt;
            dataGridEx1.HiRes = _hiRes;
            dataGridEx1.SetColumnStyles(_header, _wids, dt);
            sensorNameLab.ForeColor = Color.FromArgb(103375);
            this.Text = "Sensor Reads";

            this.Activated += new EventHandler(DataFileViewer_Activated);
            if (myOS.MyOStype != OSinfo.OStype.WinMob6_5 && myOS.MyOStype != OSinfo.OStype.WinMob6_5_3)
            {
                Menu.Dispose();
            }

            // Stretches the grid from its top edge to the bottom of the client area.
            dataGridEx1.Height = this.ClientSize.Height - dataGridEx1.Top;
        }

        private void InitControls(IList<StoredRead> reads)
        {
            DataTable myTable = new DataTable();
            int currentHeader = 0;
            OSinfo myOS = new OSinfo();

            // Columns are named from _mapping, which AddRow relies on to store each property under
            // its own name. Widths are scaled per mapping entry, while _header goes only to
            // SetColumnStyles.
            foreach (string header in _mapping)
            {
                myTable.Columns.Add(header);
                _wids[currentHeader] = ScaleX(_wids[currentHeader]);
                currentHeader++;
            }
            foreach (StoredRead read in reads)
            {
                AddRow(read, myTable);
            }

            dataGridEx1.DataSource = myTable;
            dataGridEx1.HiRes = _hiRes;
            dataGridEx1.SetColumnStyles(_header, _wids, myTable);
            sensorNameLab.ForeColor = Color.FromArgb(103375);
            this.Text = "Sensor Reads";

            this.Activated += new EventHandler(DataFileViewer_Activated);
            if (myOS.MyOStype != OSinfo.OStype.WinMob6_5 && myOS.MyOStype != OSinfo.OStype.WinMob6_5_3)
            {
                Menu.Dispose();
            }

            dataGridEx1.Height = this.ClientSize.Height - dataGridEx1.Top;
        }

        public void AddRow(StoredRead sr)
        {
            DataTable myTable = (DataTable)dataGridEx1.DataSource;
            AddRow(sr, myTable);
            
            // Moves the current row and the selection to the row just appended; Count - 1 is at
            // least 0 because a row was just added.
            dataGridEx1.CurrentRowIndex = myTable.Rows.Count - 1;
            dataGridEx1.RowSelect(myTable.Rows.Count - 1, false);
        }

        private void DataFileViewer_Activated(object sender, EventArgs e)
        {
            // Restores the default cursor each time the dialog is activated.
            System.Windows.Forms.Cursor.Current = Cursors.Default;
            if (_initFail) Close();
        }
    }
}
