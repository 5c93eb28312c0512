/*
 * Converts comma-separated data files into reformatted delimited text files, using options the
 * user picks in a dialog. The constructor stores paired source and destination paths plus default
 * metadata, and builds the option controls. On Save, each source file is read into the shared
 * _arrays rows. Each row is rewritten: its date and time columns are parsed into a DateTime,
 * written back in the chosen output form, and numeric columns are rounded. Each file is then
 * written out with an optional report header and column header. The SingleDestination, AltMeta and
 * SensorMetas properties must be set before Save is clicked, because the save loop reads them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.IO;
using CSV_reader.Csv;
using BelveLio.utils;

namespace BelveLio.Dialogs
{
    /// <summary>
    /// Modal dialog that closes with DialogResult.OK after writing every source/destination pair,
    /// or with Cancel without writing anything.
    /// </summary>
    public class ExtendedFormattingDlg : DialogBase 
    {
        private System.Windows.Forms.MenuItem menuCancel;
        private System.Windows.Forms.MenuItem menuSave;
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// True only when AltMeta is non-null; then any source file whose name contains "All_" is
        /// formatted with the alternate metadata.
        /// </summary>
        private bool _mixedFiles = false;
        /// <summary>
        /// When true, every file is appended to its destination, the report header is written only
        /// once, and column headers are repeated only when the object name changes.
        /// </summary>
        private bool _singleDestination = false;
        /// <summary>
        /// Set after each write to the value of _singleDestination, so the report header is skipped
        /// on later files only in single-destination mode.
        /// </summary>
        private bool _reportHeaderAdded = false;
        private int _xPad = 5;
        /// <summary>
        /// Sentinel that no real object name is expected to match, so the first file always gets
        /// its column header.
        /// </summary>
        private string _prevObjectName = "no_name";
        /// <summary>
        /// Text taken from a source file name after "Therm", used to fill the "Thermistor:" report
        /// row. It keeps its previous value when a file name lacks "Therm".
        /// </summary>
        private string _name = "";
        private List<MetaData> _sensorMetas = null;
        private List<string> _sourceFiles = null;
        private List<string> _destFiles = null;
        private List<string> _headerLn1 = null;
        private List<string> _headerLn2 = null;
        /// <summary>
        /// Rows of the currently loaded file, each a string array of column values. They are
        /// replaced in place by formatted rows before saving.
        /// </summary>
        private List<string[]> _arrays = null;
        private MetaData _altMetaData = null;
        private MetaData _metaData = null;
        private CheckBox _useY1900dateAndTime = new CheckBox();
        private CheckBox _arraysContainSensorName = new CheckBox();
        private CheckBox _columnHeaderText = new CheckBox();
        private CheckBox _addReportHeader = new CheckBox();    
        private CheckBox _arrayContainsRawReadings = new CheckBox();
        private ComboBox _dateFormatSelect = new ComboBox();
        private ComboBox _timeFormatSelect = new ComboBox();
        private ComboBox _saveDataFileCsvOrText = new ComboBox();
        /// <summary>
        /// en-US culture gives a fixed '.' decimal separator for parsing and writing numbers, and
        /// its calendar is used for two-digit year expansion.
        /// </summary>
        private System.Globalization.CultureInfo _englishCulture = new System.Globalization.CultureInfo("en-US"); 
        private GroupingPanel dateTimeFormatGroup;
        private GroupingPanel reportContentGroup;
        private GroupingPanel arrayContentGroup;

        /// <summary>
        /// InitializeComponent must run first because it creates the grouping panels that
        /// InitControls fills. _metaData must be set before InitControls because the controls'
        /// captions and enabled states are read from it.
        /// </summary>
        public ExtendedFormattingDlg(List<string> source, List<string> dest,  MetaData metaData)
        {
            InitializeComponent();
            _xPad = ScaleX(_xPad);
            this.Text = "Extended Format";
            _sourceFiles = source;
            _destFiles = dest;
            _metaData = metaData;
            InitControls();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.menuCancel = new System.Windows.Forms.MenuItem();
            this.menuSave = new System.Windows.Forms.MenuItem();
            this.reportContentGroup = new GroupingPanel();
            this.dateTimeFormatGroup = new GroupingPanel();
            this.arrayContentGroup = new GroupingPanel();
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
            // reportContentGroup
            // 
            this.reportContentGroup.Border = true;
            this.reportContentGroup.Location = new System.Drawing.Point(13, 167);
            this.reportContentGroup.Name = "reportContentGroup";
            this.reportContentGroup.Size = new System.Drawing.Size(213, 50);
            // 
            // dateTimeFormatGroup
            // 
            this.dateTimeFormatGroup.Location = new System.Drawing.Point(13, 14);
            this.dateTimeFormatGroup.Name = "dateTimeFormatGroup";
            this.dateTimeFormatGroup.Size = new System.Drawing.Size(213, 53);
            // 
            // arrayContentGroup
            // 
            this.arrayContentGroup.Location = new System.Drawing.Point(13, 94);
            this.arrayContentGroup.Name = "arrayContentGroup";
            this.arrayContentGroup.Size = new System.Drawing.Size(213, 47);
            // 
            // ExtendedFormattingDlg
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.ControlBox = false;
            this.Controls.Add(this.arrayContentGroup);
            this.Controls.Add(this.reportContentGroup);
            this.Controls.Add(this.dateTimeFormatGroup);
            this.Name = "ExtendedFormattingDlg";
            this.Text = "ExtendedFormattingDlg";
            this.ResumeLayout(false);
        }

        #region Properties
        /// <summary>
        /// SingleDestination, AltMeta and SensorMetas are only read in menuSave_Click and
        /// SaveToDestination, so they take effect if set any time before Save.
        /// </summary>
        public bool SingleDestination { get { return _singleDestination; } set { _singleDestination = value; } }
        /// <summary>
        /// Setting a non-null value also turns on mixed-file handling; setting null turns it off.
        /// </summary>
        public MetaData AltMeta { get { return _altMetaData; } set { _altMetaData = value; _mixedFiles = _altMetaData != null; } }
        public List<MetaData> SensorMetas { get { return _sensorMetas; } set { _sensorMetas = value; } }
        #endregion

        #region Private methods
        /// <summary>
        /// Replaces every row of _arrays with its formatted version, so a row's column count and
        /// order after this call follow the dialog options, not the source file.
        /// </summary>
        private void ApplyFormatting(MetaData metaData)
        {
            for (int i = 0; i < _arrays.Count ; ++i)
            {
                var newArray = FormatArray(_arrays[i], metaData);
                //Set to new formatted array
                _arrays[i] = newArray;
            }
        }

        /// <summary>
        /// Builds the two column header lines so they line up with the columns FormatArray
        /// produces. cnt counts the source columns consumed by the name, date and time. Example: a
        /// name column, DateFormat "yyyy,ddd" and TimeFormat "HH,mm,ss" give cnt 1+2+3 = 6, so
        /// copying of source header names starts at column 6.
        /// </summary>
        private void CreateHeader(MetaData metaData)
        {
            int end = 0;
            int cnt = 0;
            string delim = metaData.Delimiter;
            string spacer = "                             ";
            string name = "";
            string[] head1 = _arrays[0]; //Use first rows - contains no header info
            string[] dateFormat = metaData.DateFormat.Split(new char[] {','}), 
				timeFormat = metaData.TimeFormat.Split(new char[] {','}), 
				selectDate = _dateFormatSelect.Text.Split(new char[] {','}), 
				selectTime = _timeFormatSelect.Text.Split(new char[] {','});
                 
            // Both header rows are split on the first character of the delimiter only.
            string [] headerLine1 = metaData.HeaderRow1.Split(delim[0]), headerLine2 = metaData.HeaderRow2.Split(delim[0]); 
            _headerLn1 = new List<string>();
            _headerLn2 = new List<string>();

            if (metaData.DataContainsName) cnt++; 
            if (_arraysContainSensorName.Checked) 
            {
                name = metaData.ObjectType + " Name";
                _headerLn1.Add(name);
                _headerLn2.Add(spacer.Substring(0, name.Length));
            }

            cnt += dateFormat.Length == 1 ? 1 : dateFormat.Length;//1 for date, 2 for year/day
            cnt += timeFormat.Length == 1 ? 1 : timeFormat.Length;//1 for time, 3 for hh mm ss
            //-------------Date and time displays
            if (_useY1900dateAndTime.Checked)
            {
                name = "Date and Time";
                _headerLn1.Add(name);
                _headerLn2.Add(spacer.Substring(0, name.Length));
            }
            else
            {
                //-------------Date
                if (selectDate.Length == 1)
                {
                    _headerLn1.Add("Date"); _headerLn2.Add("    ");
                }
                else
                foreach (string s in selectDate)
                switch (s)
                {
                    case "Year": _headerLn1.Add("Year"); _headerLn2.Add("    "); break;
                    case "Day": _headerLn1.Add("Day"); _headerLn2.Add("   "); break;
                }

                //-------------Time
                if (selectTime.Length == 1)
                {
                    _headerLn1.Add("Time"); _headerLn2.Add("    ");
                }
                else
                foreach (string s in selectTime)
                switch (s)
                {
                    case "HH": _headerLn1.Add("Hour"); _headerLn2.Add("    "); break;
                    case "HHmm": _headerLn1.Add("HourMin"); _headerLn2.Add("       "); break;
                    case "mm": _headerLn1.Add("Min"); _headerLn2.Add("   "); break;
                    case "ss": _headerLn1.Add("Sec"); _headerLn2.Add("   "); break;
                }
            }
            //Get last col of header in preparation to starting raw reading data cols
            end = headerLine1.Length - 1;
            // Ends the copied names where FormatArray stops copying data columns: before the last
            // column when raw readings are kept, otherwise at RawReadStartCol.
            if (!_arrayContainsRawReadings.Checked)
                end = metaData.RawReadStartCol;

            for (int x=cnt; x < end; ++x)
                {
                    name = headerLine1[x];
                    _headerLn1.Add(name);
                    // Where the source's second header row is blank for a column, the second line
                    // gets spaces matching the first line's name width.
                    if (headerLine2[x] == "")
                        _headerLn2.Add(spacer.Substring(0, name.Length));
                    else _headerLn2.Add(headerLine2[x]);
                }

            //results header col
            end = headerLine1.Length - 1;
            {
                // The last source column is always emitted last, matching the results column that
                // FormatArray always appends.
                _headerLn1.Add(headerLine1[end]);
                _headerLn2.Add(headerLine2[end]);                        
            }
        }

        /// <summary>
        /// Parses the source's date and time columns, starting at arrayIdx, according to
        /// _metaData's DateFormat and TimeFormat. arrayIdx is advanced past every column consumed,
        /// so the caller continues with the first data column. If neither format matches, the
        /// result stays DateTime's default and arrayIdx is unchanged.
        /// </summary>
        private DateTime CreateRawDateTime(string[] sourceArray, ref int arrayIdx)
        {
            int yr = 0, mo = 0, da = 0,
                dayNbr = 0, hr = 0, min = 0, sec = 0;
            DateTime dt = default(DateTime);

            switch (_metaData.DateFormat)
            {
                // Year plus day-of-year in two columns, e.g. "2021","32" gives 1 Jan 2021 + 31
                // days = 1 Feb 2021.
                case "yyyy,ddd":
                    yr = int.Parse(sourceArray[arrayIdx++]);
                    dayNbr = int.Parse(sourceArray[arrayIdx++]);
                    dt = new DateTime(yr, 1, 1);
                    dt = dt.AddDays(dayNbr - 1);
                    break;
                case "yyyy,MM,dd": case "YYYY,MM,dd": case "yyyy,MM,DD":
                    yr = int.Parse(sourceArray[arrayIdx++]);
                    mo = int.Parse(sourceArray[arrayIdx++]);
                    da = int.Parse(sourceArray[arrayIdx++]);
                    dt = new DateTime(yr, mo, da);
                    break;
                // One combined column, e.g. "2021032": the first four characters give the year and
                // the rest give day 32, which is 1 Feb 2021.
                case "yyyyddd":
                    yr = int.Parse(sourceArray[arrayIdx].Substring(0, 4));
                    dayNbr = int.Parse(sourceArray[arrayIdx++].Substring(4)); //leaves off yr
                    dt = new DateTime(yr, 1, 1); //get year start
                    dt = dt.AddDays(dayNbr - 1); //accounts for incremental counter so subtract 1
                    break;
                case "MM/dd/yyyy": case "MM-dd-yyyy": case "MM.dd.yyyy": 
                case "MM/dd/yy": case "MM-dd-yy": case "MM.dd.yy": 
                    // Fixed positions assume two-digit month and day with a one-character
                    // separator. For example, "03/15/21" gives month 3, day 15 and year text "21",
                    // which the culture's calendar expands to four digits.
                    mo = int.Parse(sourceArray[arrayIdx].Substring(0, 2));
                    da = int.Parse(sourceArray[arrayIdx].Substring(3, 2));
                    yr = _englishCulture.Calendar.ToFourDigitYear(int.Parse(sourceArray[arrayIdx++].Substring(6)));
                    dt = new DateTime(yr, mo, da);
                    break;
                case "dd/MM/yyyy": case "dd-MM-yyyy": case "dd.MM.yyyy": 
                case "dd/MM/yy": case "dd-MM-yy": case "dd.MM.yy": 
                    da = int.Parse(sourceArray[arrayIdx].Substring(0, 2));
                    mo = int.Parse(sourceArray[arrayIdx].Substring(3, 2));
                    yr = _englishCulture.Calendar.ToFourDigitYear(int.Parse(sourceArray[arrayIdx++].Substring(6)));
                    dt = new DateTime(yr, mo, da);
                    break;
            }
            switch (_metaData.TimeFormat)
            {
                case "HH:mm:ss": 
                    hr = int.Parse(sourceArray[arrayIdx].Substring(0, 2));
                    min = int.Parse(sourceArray[arrayIdx].Substring(3, 2));
                    sec = int.Parse(sourceArray[arrayIdx++].Substring(6));
                    break;
                // The first column holds hours and minutes together, e.g. "1430", and the next
                // holds seconds, e.g. "15", giving 14:30:15. This case consumes two columns.
                case "HHmm,ss":
                    hr = int.Parse(sourceArray[arrayIdx].Substring(0, 2));
                    min = int.Parse(sourceArray[arrayIdx++].Substring(2, 2));
                    sec = int.Parse(sourceArray[arrayIdx++]);
                    break;
                case "HH,mm,ss":
                    hr = int.Parse(sourceArray[arrayIdx++]);
                    min = int.Parse(sourceArray[arrayIdx++]);
                    sec = int.Parse(sourceArray[arrayIdx++]);
                    break;
            }
            // Time is added to the date's midnight, so out-of-range parts roll over rather than
            // throw; for example, 90 minutes becomes 1 h 30 min.
            dt = dt.AddHours(hr);
            dt = dt.AddMinutes(min);
            dt = dt.AddSeconds(sec);
            return dt;
        }

        //Returns reformatted string array
        string[] FormatArray(string[] sourceArray, MetaData metaData)
        {
            // startIdx walks the source columns in order: the optional name, then the date/time
            // columns, then the data columns. endIdx bounds the data columns copied.
            int startIdx = 0,
                endIdx = sourceArray.Length-1;
            
            var formattedList = new List<string>();
            // If the name is wanted but the source has none, the metadata's ObjectName is
            // inserted. If the source has a name that isn't wanted, it is skipped.
            if (_arraysContainSensorName.Checked)
            {
                if (_metaData.DataContainsName)
                     formattedList.Add(sourceArray[startIdx++]); //Add directly
                else formattedList.Add(metaData.ObjectName);    
            }
            else if (_metaData.DataContainsName)
                startIdx++;

            // The column index is passed by reference so that parsing leaves startIdx on the first
            // column after the time.
            var dt = CreateRawDateTime(sourceArray, ref startIdx);
            // Writes the date/time columns for the chosen output format into formattedList right
            // after the optional name.
            dt = ReformatDateTime(formattedList, dt);
            //Endidx is col of header before 1st reading: either by using raw reads or using the raw read start col (presumably the results col) 
            if (!_arrayContainsRawReadings.Checked)
                 endIdx = metaData.RawReadStartCol;

            //Load raw readings
            for (;startIdx < endIdx; startIdx++)
                 formattedList.Add(ReformatData(sourceArray[startIdx]));
 
            //Set results col
           endIdx = sourceArray.Length-1;
           // The source's last column is appended unchanged. When raw readings are included, the
           // loop above stops just before it, so it is not copied twice.
           formattedList.Add(sourceArray[endIdx]);
             
            return formattedList.ToArray();
        }

        /// <summary>
        /// Values containing '.' are parsed with en-US rules and rounded to one decimal, e.g.
        /// "12.346" becomes "12.3". Other values pass through unchanged. A dotted value that is not
        /// a number makes double.Parse throw.
        /// </summary>
        string ReformatData(string value)
        {
            return !value.Contains('.') ? value : double.Parse(value, _englishCulture).ToString("0.0", _englishCulture);                            
        }
        #endregion

        #region Private methods
        void InitControls()
        {
            // The name option is shown, and checked by default, only when the metadata has an
            // object type.
            bool sensor = _metaData.ObjectType != null;
            //Date and time format controls, methods. Populate and display on Dialog
            dateTimeFormatGroup.TitleText = "Date and Time Format";
            dateTimeFormatGroup.Border = true;
            dateTimeFormatGroup.Location = new Point(0, 0);
            dateTimeFormatGroup.Margin = new int[] { ScaleY(5), 0, _xPad, _xPad };
            dateTimeFormatGroup.Xpad = _xPad;
            dateTimeFormatGroup.Ypad = ScaleY(5);
            dateTimeFormatGroup.InitialPad = ScaleY(25);
            dateTimeFormatGroup.InterPad = ScaleY(5);
            dateTimeFormatGroup.CtrlHite = ScaleY(15);
            dateTimeFormatGroup.ValueWidth = ScaleX(90);
            dateTimeFormatGroup.Width =  Width;
            dateTimeFormatGroup.CtrlFont = new Font("Tahoma", 8, FontStyle.Regular);
            _useY1900dateAndTime.Text = "Use Excel (Y1900) Date/Time Format"; 
            dateTimeFormatGroup.Controls.Add(_useY1900dateAndTime);
            _useY1900dateAndTime.Location = new Point(ScaleX(20), ScaleY(25));
            _useY1900dateAndTime.Font = new Font("Tahoma", 8, FontStyle.Regular);
            // Marks the checkbox as the control that the following property rows are placed below.
            dateTimeFormatGroup.PrevCtrl = _useY1900dateAndTime;
            _useY1900dateAndTime.Size = new Size(ScaleX(195), ScaleY(15));
            _useY1900dateAndTime.CheckStateChanged += new EventHandler(_useY1900dateAndTime_CheckStateChanged);

            dateTimeFormatGroup.CenterControls = true;
            dateTimeFormatGroup.AddPropertyDisplayRow("Date Format:", _dateFormatSelect);
            dateTimeFormatGroup.AddPropertyDisplayRow("Time Format:", _timeFormatSelect);
            //Expand group height to last control with addition space
            dateTimeFormatGroup.Height = _timeFormatSelect.Bottom + ScaleY(7);
            // The three groups are stacked vertically, each placed from the previous group's
            // Bottom, so a group's height must be set before the next group is positioned.
            dateTimeFormatGroup.Visible = true;
 
            _dateFormatSelect.Items.Add("Year,Day");
            _dateFormatSelect.Items.Add("MM/dd/yyyy");
            _dateFormatSelect.Items.Add("d/MM/yyyy");
            // Combo box defaults are "Year,Day" and "HH,mm,ss". These texts are the exact keys
            // that CreateHeader and ReformatDateTime switch on.
            _dateFormatSelect.Text = "Year,Day";
            _dateFormatSelect.TextChanged += new EventHandler(DateFormatChanged);

            _timeFormatSelect.Items.Add("HHmm,ss");
            _timeFormatSelect.Items.Add("HH:mm:ss");
            _timeFormatSelect.Items.Add("HH,mm,ss");
            _timeFormatSelect.Text = "HH,mm,ss";
            _timeFormatSelect.TextChanged += new EventHandler(TimeFormatChanged);
             
            //-------------------------Array formatting methods
            arrayContentGroup.TitleText = "Array Content";
            arrayContentGroup.Border = true;
            arrayContentGroup.Location = new Point(0, dateTimeFormatGroup.Bottom + ScaleY(3));
            arrayContentGroup.Margin = new int[] {ScaleY(5), 0, _xPad, _xPad};
            arrayContentGroup.Width = Width; 
            arrayContentGroup.CtrlFont = new Font("Tahoma", 8, FontStyle.Regular);
            if (sensor)
            {
                _arraysContainSensorName.Text = "Include " + _metaData.ObjectType + " Name";
                arrayContentGroup.Controls.Add(_arraysContainSensorName);
                _arraysContainSensorName.Location = new Point(ScaleX(20), ScaleY(25));
                _arraysContainSensorName.Size = new Size(ScaleX(165), ScaleY(15));
                _arraysContainSensorName.Font = new Font("Tahoma", 8, FontStyle.Regular);
            }
            _arraysContainSensorName.Checked = sensor;

            // The raw readings checkbox sits below the name checkbox when that is shown, otherwise
            // at a fixed offset.
            int y = sensor ?  _arraysContainSensorName.Bottom : ScaleY(20);
            _arrayContainsRawReadings.Text = "Include Raw Readings";
            arrayContentGroup.Controls.Add(_arrayContainsRawReadings);
            _arrayContainsRawReadings.Location = new Point(ScaleX(20), y + ScaleY(5));
            _arrayContainsRawReadings.Size = new Size(ScaleX(165), ScaleY(15));
            arrayContentGroup.Height = _arrayContainsRawReadings.Bottom + ScaleY(7);
            // Raw readings are included by default, which makes FormatArray copy every column up
            // to the last one.
            _arrayContainsRawReadings.Checked = true;
            _arrayContainsRawReadings.Font = new Font("Tahoma", 8, FontStyle.Regular);
            //-------------------------------- Data file Fomatting methods;
            reportContentGroup.TitleText = "Report Content";
            reportContentGroup.Border = true;
            reportContentGroup.Margin = new int[] { ScaleY(5), 0, _xPad, _xPad };
            reportContentGroup.Location = new Point(0, arrayContentGroup.Bottom + ScaleY(3));
            reportContentGroup.Xpad = _xPad;
            reportContentGroup.Ypad = ScaleY(5);
            reportContentGroup.InitialPad = ScaleY(25);
            reportContentGroup.InterPad = ScaleY(5);
            reportContentGroup.CtrlHite = ScaleY(15);
            reportContentGroup.ValueWidth = ScaleX(50);
            reportContentGroup.Width = Width;
            reportContentGroup.CtrlFont = new Font("Tahoma", 8, FontStyle.Regular);
            _columnHeaderText.Text = "Include Column Header Text"; 
            reportContentGroup.Controls.Add(_columnHeaderText);
            _columnHeaderText.Location = new Point(ScaleX(20), ScaleY(25));
            _columnHeaderText.Size = new Size(ScaleX(185), ScaleY(15));
            // Column headers can't be chosen when the metadata has no first header row.
            if (_metaData.HeaderRow1 == "") _columnHeaderText.Enabled = false;
            _columnHeaderText.Font = new Font("Tahoma", 8, FontStyle.Regular);
	        _addReportHeader.Text = "Include Report Header";
	        reportContentGroup.Controls.Add(_addReportHeader);
            _addReportHeader.Location = new Point(ScaleX(20), _columnHeaderText.Bottom + ScaleY(5));
            _addReportHeader.Size = new Size(ScaleX(185), ScaleY(15));
	        // The report header can't be chosen when the metadata has no report rows, because
	        // SaveToDestination iterates them.
	        if (_metaData.ReportMetaDataRows == null) _addReportHeader.Enabled = false;
            _addReportHeader.Font = new Font("Tahoma", 8, FontStyle.Regular);
            reportContentGroup.PrevCtrl = _addReportHeader;
            reportContentGroup.CenterControls = true;
            reportContentGroup.AddPropertyDisplayRow("File Extension: ", _saveDataFileCsvOrText);
            //Expand group height to last control with addition space
            reportContentGroup.Height = _saveDataFileCsvOrText.Bottom + ScaleY(7);

            _saveDataFileCsvOrText.Items.Add(".TXT");
            _saveDataFileCsvOrText.Items.Add(".CSV");
            // The chosen text replaces the destination's extension and decides the delimiter:
            // ".TXT" gives tabs, anything else gives the metadata delimiter.
            _saveDataFileCsvOrText.Text = ".CSV";
            _saveDataFileCsvOrText.TextChanged += new EventHandler(SaveDataFileCsvOrTextChanged);
        }

        /// <summary>
        /// Reads every row of the file as comma-separated text, replacing the rows of any
        /// previously loaded file. It returns the row count, and 0 makes the save loop skip the
        /// file.
        /// </summary>
        int LoadData(string filePath)
        {
            using (var reader = new CsvReader(new StreamReader(filePath, UTF8Encoding.UTF8), false, ','))
                _arrays = reader.ToList();
            return _arrays.Count;
        }

        DateTime ReformatDateTime(List<string> formattedList, DateTime dt)
        {
            // Excel serial date: days since the 1900 epoch with the time as a fraction, e.g. 1 Feb
            // 2021 12:00 becomes "44228.5".
            if (_useY1900dateAndTime.Checked)
                formattedList.Add(dt.ToOADate().ToString("#.0############", _englishCulture));
            else
            {
                string dateFormat = _dateFormatSelect.Text;
                string timeFormat = _timeFormatSelect.Text;

                switch (dateFormat)
                {
                    // Year and day-of-year go into two columns, e.g. "2021" and "32".
                    case "Year,Day":
                        formattedList.Add(dt.ToString("yyyy"));
                        formattedList.Add(dt.DayOfYear.ToString());
                        break;
                    case "MM/dd/yyyy": case "d/MM/yyyy":
                        formattedList.Add(dt.ToString(dateFormat));
                        break;
                }

                String tmS; //string formatting
                switch (timeFormat)
                {
                    case "HHmm,ss":
                        tmS = dt.ToString(timeFormat);
                        formattedList.Add(dt.ToString("HHmm"));
                        formattedList.Add(dt.Second.ToString());
                        break;
                    case "HH:mm:ss":
                        formattedList.Add(dt.ToString(timeFormat));
                        break;
                    // Hours, minutes and seconds are written without zero padding, e.g. 09:05:07
                    // becomes "9","5","7".
                    case "HH,mm,ss":
                        formattedList.Add(dt.Hour.ToString());
                        formattedList.Add(dt.Minute.ToString());
                        formattedList.Add(dt.Second.ToString());
                        break;
                }
            }
            return dt;
        }

        /// <summary>
        /// Writes one destination file: the optional report header, a blank line, the optional
        /// two-line column header, and then every row of _arrays joined with the chosen delimiter.
        /// </summary>
        void SaveToDestination(string destFile, MetaData metaData)
        {
            int idx = destFile.LastIndexOf('.');
            string output = metaData.Delimiter;
            StreamWriter writer = null;

            // Replaces everything from the last '.' with the selected extension, so the path must
            // contain a '.' or Substring throws.
            destFile = destFile.Substring(0, idx);
            destFile += _saveDataFileCsvOrText.Text;
            // Position of the last backslash, used later to take just the file name for the "File
            // Name" row; without a backslash it is -1 and the whole path is used.
            idx = destFile.LastIndexOf('\\');
            // The second argument turns on appending in single-destination mode, so successive
            // files accumulate in one file instead of overwriting it.
            writer = new StreamWriter(destFile, _singleDestination, UTF8Encoding.UTF8);
            if (destFile.Contains(".TXT")) output = "\t";

            if (_addReportHeader.Checked && !_reportHeaderAdded)
            {
                // In single-destination mode the report rows come from the dialog's default
                // metadata, because only one header is written for all files.
                MetaData sd = _singleDestination ? _metaData: metaData;
                foreach (var value in sd.ReportMetaDataRows)
                {
                    var wrtr = value;
                    // A row containing "File Name" loses its last character and gets the
                    // destination file name plus the delimiter appended. For example, "File
                    // Name:," becomes "   File Name: out.CSV,".
                    if (wrtr.Contains("File Name"))
                    {
                        wrtr = wrtr.Substring(0, wrtr.Length-1);
                        wrtr = string.Format("   {0} {1}{2}",wrtr, destFile.Substring(idx+1), output);
                    }
                    else if (wrtr.Contains("Sensor Name")) 
                    { 
                       // Location for fields which change with each sensor
                        if (!_singleDestination)
                        {
                            // Keeps the text up to and including the first ':' and appends this
                            // file's value. In single-destination mode the row is written as
                            // stored because it would differ per file.
                            wrtr = wrtr.Substring(0, wrtr.IndexOf(':')+1);
                            wrtr = string.Format(" {0} {1}{2}", wrtr, metaData.ObjectName, output);
                        }
                    }
                    else if (wrtr.Contains("Sensor Model"))
                    {
                        if (!_singleDestination)
                        {
                            wrtr = wrtr.Substring(0, wrtr.IndexOf(':')+1);
                            wrtr = string.Format("{0} {1}{2}", wrtr, metaData.ObjectModel, output);
                        }
                    }
                    else if (wrtr.Contains("Thermistor:"))
                    {
                         if (!_singleDestination)
                         {
                            wrtr = wrtr.Substring(0, wrtr.IndexOf(':') + 1);
                            wrtr = string.Format(" {0} {1}{2}", wrtr, _name, output);
                        }
                    }

                    if (output == "\t")  //Removes trailing comma on line
                        wrtr = wrtr.Substring(0, wrtr.Length-1);

                    writer.WriteLine(wrtr); 
                }
            }
            writer.WriteLine(); //Add required blank line
            // After a write in single-destination mode, later calls skip the report header; in
            // separate-file mode the flag stays false so every file gets one.
            _reportHeaderAdded = _singleDestination;

            // Column headers are written for every separate file, but in single-destination mode
            // only when the object name differs from the previous file's.
            if (_columnHeaderText.Checked && (!_singleDestination || (_prevObjectName != metaData.ObjectName)))
            {
                CreateHeader(metaData);
                StringBuilder sb = new StringBuilder();
                StringBuilder sb1= new StringBuilder();
                // Joins the parallel header lists with the output delimiter, so each second-line
                // entry sits under its first-line name.
                sb.Append(_headerLn1[0]);
                sb1.Append(_headerLn2[0]);
                for (int i = 1; i < _headerLn1.Count; ++i)
                {
                   sb.Append(output).Append(_headerLn1[i]);
                   sb1.Append(output).Append(_headerLn2[i]);
                }
                writer.WriteLine(sb.ToString());
                writer.WriteLine(sb1.ToString());
                _prevObjectName = metaData.ObjectName;
            }

            // Each formatted row is written with its columns joined by the delimiter chosen above:
            // a tab for .TXT, otherwise the metadata delimiter.
            foreach (var value in _arrays)
            {
                var sb = new StringBuilder();
                sb.Append(value[0]);
                for (int i = 1; i < value.Length; ++i)
                {
                    sb.Append(output).Append(value[i]);
                }
                writer.WriteLine(sb.ToString());
            }
            // Flush and Close release the file so that the next append in single-destination mode
            // can reopen it.
            writer.Flush();
            writer.Close();
        }
#endregion

         #region Private Events
        void DateFormatChanged(Object sender, EventArgs e) { }
        void SaveDataFileCsvOrTextChanged(Object sender, EventArgs e) {}
        void TimeFormatChanged(Object sender, EventArgs e) { }
         #endregion
        //-----------------------Utility methods-----------------------
        private void menuCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// Processes source and destination pairs by index. Extra entries in the longer list are
        /// ignored, and the dialog closes with OK even when some files were skipped.
        /// </summary>
        private void menuSave_Click(object sender, EventArgs e)
        {
            int idx;
            MetaData metaData;
            int cntDest = Math.Min(_sourceFiles.Count, _destFiles.Count);
            for (int i = 0; i < cntDest; i++) 
            {
                idx = _sourceFiles[i].LastIndexOf('\\') + 1;
                var fl = _sourceFiles[i].Substring(idx);
			    // Per-file metadata comes from SensorMetas at the same index when it is set, so
			    // that list must have at least as many entries as are processed.
			    metaData = _sensorMetas != null ? _sensorMetas[i] : _metaData;
				// In mixed mode, files whose name contains "All_" use the alternate metadata
				// instead.
				if (_mixedFiles && fl.Contains("All_")) metaData = _altMetaData;
				// Empty files are skipped entirely, so nothing is written to their destination.
				if (LoadData(_sourceFiles[i]) <= 0) continue;
                if (fl.Contains("Therm"))
                {
                      // Takes the text after "Therm" up to the next '_', e.g. "LogTherm12_A.csv"
                      // gives "12". A name without a '_' after "Therm" makes Substring throw.
                      _name = fl.Substring(fl.IndexOf("Therm")+5);
                      _name = _name.Substring(0, _name.IndexOf("_"));
                }
                // Formatting must run before saving because SaveToDestination writes _arrays as it
                // stands.
                ApplyFormatting(metaData);
                
                SaveToDestination(_destFiles[i], metaData);
			}
            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// The Excel date/time output ignores both format selections, so they are disabled while it
        /// is checked.
        /// </summary>
        void _useY1900dateAndTime_CheckStateChanged(object sender, EventArgs e)
        {
             _dateFormatSelect.Enabled = !_useY1900dateAndTime.Checked;
             _timeFormatSelect.Enabled = !_useY1900dateAndTime.Checked;
        }
    }
}
