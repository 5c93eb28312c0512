/*
 * Lets the user pick data logger files, a destination folder and export options, then converts
 * each selected .dat file to the chosen format on a worker thread while the UI thread waits.
 * InitControls builds three tab panes. The Export click checks the input and saves the options
 * into the logger configuration. It then works out a destination name for each source file, asking
 * about overwrite or rename when one exists. It starts ExportFilesWrapper.ExportFiles on a new
 * thread and polls its mutex-guarded InitComplete and ExportDone flags while pumping messages.
 * Afterwards it shows the result and records export and collect dates in the file history
 * configuration.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;

using BelveLio.Dialogs;
using BelveLio.Settings;
using BelveLio.utils;

using Caltetix;
using Caltetix.Model;
using Caltetix.util;

using JallaNix.Workspace.Configuration;
using JallaNix.XMLConfiguration;
using JallaNix.Workspace.Conversions;

using MobilePractices.OpenFileDialogEx;

namespace Caltetix.View.Dialog
{
    public class DataExportDialog : PropertiesDialog
    {
        #region Data Members
        /// <summary>
        /// Passed twice to ShowOptionsDialog in AskIfOverwrite; it is the index of "Overwrite" in
        /// both option arrays built by GetDestinationFiles.
        /// </summary>
        private const Int32 OVERWRITE = 0;
        private const Int32 RENAME = 1;
        private const Int32 CANCEL = 2;
        /// <summary>
        /// Caption of the prompt shown when a destination file already exists.
        /// </summary>
        private const String DEST_FILE_EXISTS = "Destination file exists!";

        private IContainer components = null;
        private ExportOptionsPane _exportOptionsPane = null;
        private ExportFilesPane _exportFilesPane = null;
        private ExportFolderPane _exportFolderPane = null;
        /// <summary>
        /// Index of the selected tab page; kept current by tabControl1_SelectedIndexChanged.
        /// </summary>
        private Int32 _currentTabIndex = 0;
        private DataLoggerConfig _dataLoggerConfig = null;
        private DataLogger _dataLogger = null;
        private List<String> availableListValues = new List<String>();
        /// <summary>
        /// Source file names relative to the logger's DataPath, re-read from the files pane on each
        /// Export click. The part before the last ".dat" is reused to build the destination name.
        /// </summary>
        private List<String> exportFiles = new List<String>();
        /// <summary>
        /// History configuration owned by the files pane; AddFileHistory edits it and
        /// menuExport_Click saves it after a successful export.
        /// </summary>
        private Xmlconfig _dataFileHistory = null;
        /// <summary>
        /// The export in progress; the UI thread polls its flags and reads its results once
        /// ExportDone is true.
        /// </summary>
        private ExportFilesWrapper _exportFilesWrapper = null;
        /// <summary>
        /// Enabled only while an export runs, so the wait cursor is re-applied on each tick.
        /// </summary>
        private System.Windows.Forms.Timer timer1 = new System.Windows.Forms.Timer();
        #endregion

        #region Public Methods
        /// <summary>
        /// constructor
        /// </summary>
        public DataExportDialog()
        {
            // Required for Windows Form Designer support
            InitializeComponent();
        }

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="parentNode"></param>
        /// <param name="title">tilte for this dialog window</param>
        public DataExportDialog(TreeNode parentNode, String title,
            DataLogger currentDataLogger) : this(parentNode, title, 300, 480, currentDataLogger)
        {
        }

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="parentNode"></param>
        /// <param name="title">tilte for this window</param>
        /// <param name="width">window width</param>
        /// <param name="height">window height</param>
        protected DataExportDialog(TreeNode parentNode, String title, Int32 width, Int32 height,
            DataLogger currentDataLogger) : base(parentNode)
        {
            // The logger and its configuration must be set before InitControls, because each pane
            // is built with _dataLoggerConfig.
            _dataLogger = currentDataLogger;
            _dataLoggerConfig = currentDataLogger.getConfiguration();
            InitControls();

            // Ticks every 500 ms, but only between the start and end of an export in
            // menuExport_Click.
            timer1.Interval = 500;
            timer1.Tick += new EventHandler(timer1_Tick);
        }

        /// <summary>
        /// To clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true-if managed resources should be disposed; 
        /// otherwise, false</param>
        protected override void Dispose(Boolean disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Sets DPI scaling and a base client size only; InitControls replaces the title, tabs and
        /// menu afterwards.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new Size(240, 294);
            this.Name = "DataExportDialog";
            this.Text = "DataExportDialog";
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Looks through the Files/File entries for one whose FileName equals name exactly
        /// (case-sensitive). On a match it updates both dates in place and returns without
        /// committing. Otherwise it adds a new entry through AddNewChild.
        /// </summary>
        private void AddFileHistory(String name, String exportDate, String collectDate)
        {
            IList<ConfigSetting> projects = _dataFileHistory.Settings["Files"].GetNamedChildren("File");
            String filename;

            foreach (ConfigSetting proj in projects)
            {
                filename = proj["FileName"].Value;

                if ((null != filename) && (filename.Equals(name)))
                {
                    proj["ExportDate"].Value = exportDate;
                    proj["CollectDate"].Value = collectDate;
                    return;
                }
            }

            // AddNewChild commits before the dates are set, so the new entry's dates reach disk
            // only through the Save at the end of menuExport_Click.
            ConfigSetting newCfg = AddNewChild(_dataFileHistory, "Files/File##", "FileName", name);
            newCfg["ExportDate"].Value = exportDate;
            newCfg["CollectDate"].Value = collectDate;
        }

        /// <summary>
        /// Gets or creates the setting at the given path, sets one property, and commits the whole
        /// configuration. If the commit throws, it logs the error and returns null instead of the
        /// setting.
        /// </summary>
        private ConfigSetting AddNewChild(Xmlconfig cfg, String child, String property, String val)
        {
            ConfigSetting cfgs = cfg.Settings[child];
            cfgs[property].Value = val;

            try
            {
                cfg.Commit();
            }
            catch (Exception ex)
            {
                Program.Log.Error("ERROR saving new child into configuration: ", ex);
                return null;
            }

            return cfgs;
        }

        /// <summary>
        /// Returns the path to write to, or null to skip this file. OK keeps destFileName
        /// (overwrite). Yes returns the name chosen in a rename dialog. No returns "ALL" when four
        /// options were offered. Cancel returns null. Any other result falls through and also
        /// returns destFileName.
        /// </summary>
        private String AskIfOverwrite(String destFileName, String[] options)
        {
            ShowOptionsDialog sod = new ShowOptionsDialog("File " + destFileName + " already exists!",
                DEST_FILE_EXISTS,
                options, OVERWRITE, OVERWRITE);

            DialogResult rc = sod.ShowDialog();

            switch (rc)
            {
                case DialogResult.OK: break;    // Overwrite, this file only
                case DialogResult.Yes:          // Rename destination file and save
                    {
                        OpenFileDialogEx renameDialog = new OpenFileDialogEx();
                        renameDialog.Text =  "Rename export file";
                        renameDialog.SelectionMode = OpenFileDialogEx.SelectionModes.FileOnly;

                        // Splits the path at its last backslash, so "C:\\exp\\log1.csv" gives the
                        // folder "C:\\exp" and the file name "log1.csv".
                        Int32 lastIndexBS = destFileName.LastIndexOf("\\");
                        String dir = destFileName.Substring(0, lastIndexBS);

                        renameDialog.InitialDirectory = dir;
                        renameDialog.FileName = destFileName.Substring(lastIndexBS + 1);

                        // The filter keeps everything from the last dot, so "log1.csv" gives
                        // "*.csv".
                        Int32 lastIndexDOT = destFileName.LastIndexOf(".");

                        renameDialog.Filter = "*" + destFileName.Substring(lastIndexDOT);

                        DialogResult rd = renameDialog.ShowDialog();

                        // Closing the rename dialog any other way than OK skips this file.
                        if (rd == DialogResult.OK)
                        {
                            return renameDialog.FileName;
                        }
                        else //assume cancel
                            return null;
                    }
                // "No" is the third button: Overwrite All in the four-option array built in
                // GetDestinationFiles, Cancel in the three-option one, which skips this file.
                case DialogResult.No:
                    {
                        // Overwrite mode ALL selected
                        if (3 < options.Length)
                            return "ALL";
                        else                        
                            return null;                        
                    }
                case DialogResult.Cancel:   // Cancel export of this file, continue with the rest
                    return null;
            }

            return destFileName;
        }

        /// <summary>
        /// Builds one destination per entry of exportFiles, in the same order. A null entry means
        /// that file is skipped. ExportFiles pairs the two lists by index, so they must stay the
        /// same length.
        /// </summary>
        private List<String> GetDestinationFiles(String extension)
        {
            #region data members
            String[] options = null;
            String newDestPath = "";
            // ExportLocation is concatenated directly with the file name, so it must end with a
            // separator for the file to land inside the folder.
            String destPath = _dataLogger.Configuration.ExportLocation;
            Int32 indexDOT = 0;
            Int32 numSelectedFiles = exportFiles.Count;
            List<String> destFileList = new List<String>();
            #endregion

            //find how many Strings are selected
            if (numSelectedFiles > 1)
            {
                options = new String[4] { "Overwrite", " Rename ", "Overwrite All", " Cancel " };
            }
            else
            {
                options = new String[3] { "Overwrite", " Rename ", " Cancel " };
            }

            foreach (String sourceFile in exportFiles)
            {
                indexDOT = sourceFile.LastIndexOf(".dat");
                // With destPath "C:\\exp\\", source "log1.dat" and extension ".csv", the
                // destination is "C:\\exp\\log1.csv".
                newDestPath = destPath + sourceFile.Substring(0, indexDOT) + extension;

                if (File.Exists(newDestPath))
                {
                    newDestPath = AskIfOverwrite(newDestPath, options);

                    // Overwrite All throws away every earlier choice, including renames and skips.
                    // It rebuilds the default destination for every file and leaves the outer
                    // loop, so the list again matches exportFiles one for one.
                    if (newDestPath == "ALL")
                    {
                        destFileList.Clear();

                        foreach (String sortCodeFileName in exportFiles)
                        {
                            indexDOT = sortCodeFileName.LastIndexOf(".dat");
                            newDestPath = destPath + sortCodeFileName.Substring(0, indexDOT) + extension;

                            destFileList.Add(newDestPath);
                        }

                        break;
                    }
                }

                // Null is added too, so the indexes stay lined up with exportFiles.
                destFileList.Add(newDestPath);
            }

            return destFileList;
        }

        /// <summary>
        /// Finds the first project in the current workspace that contains this logger's Id and
        /// builds metadata from it. The interval text is "Logarithmic" unless single-interval mode
        /// is on, in which case it is IntervalLength. Returns null when no project holds the
        /// logger, and the export then runs without metadata.
        /// </summary>
        private MetaData GetMetaData()
        {
            MetaData md = null;
            WorkspaceConfig ws = Program.Instance.WorkspaceMgr.CurrentWorkspace;
            foreach (ProjectConfig proj in ws.getProjects())
            {
                if (null != proj.findDataLogger(this._dataLoggerConfig.Id))
                {
                    String interval = "Logarithmic";

                    if (_dataLoggerConfig.IsSingleIntervalEnabled)
                        interval = _dataLoggerConfig.IntervalLength.ToString();

                    md = new MetaData(ws.Name, proj.Name, _dataLoggerConfig.Name, interval, 
                        _dataLoggerConfig.LastCollectedDate, _dataLoggerConfig.SensorList.Count);
                    break;
                }
            }

            return md;
        }

        /// <summary>
        /// Replaces the designer tabs with three panes at indexes 0 to 2: files, folder and
        /// options. Each page starts hidden and is shown when selected. The menu becomes a single
        /// Export item, and Cancel closes the dialog.
        /// </summary>
        private void InitControls()
        {
            TabPage tabPage = null;

            this.Text = "Export Data Files";
            tabControl1.Visible = true;

            // Remove pages set up in designer
            tabControl1.TabPages.Clear();

            //initialize the export files GUI pane
            tabPage = new TabPage();
            tabPage.Visible = false;
            tabPage.Text = "Export Files";
            _exportFilesPane = new ExportFilesPane(this, this._dataLoggerConfig);
            tabPage.Controls.Add(_exportFilesPane);
            tabControl1.Controls.Add(tabPage);

            //initialize the export folder GUI pane
            tabPage = new TabPage();
            tabPage.Visible = false;
            tabPage.Text = "Export Folder";
            _exportFolderPane = new ExportFolderPane(this, this._dataLoggerConfig);
            // The folder pane gets the program's folder separator.
            _exportFolderPane.FolderSeperator = Program.Instance.FolderSeperator;
            tabPage.Controls.Add(_exportFolderPane);
            tabControl1.Controls.Add(tabPage);

            //initialize the export options GUI pane
            tabPage = new TabPage();
            tabPage.Visible = false;
            tabPage.Text = "Export Options";
            _exportOptionsPane = new ExportOptionsPane(this, this._dataLoggerConfig);
            tabPage.Controls.Add(_exportOptionsPane);
            tabControl1.Controls.Add(tabPage);

            // Tab captions use the dialog font reduced by 2 in size, keeping its name and style.
            tabControl1.Font = new Font(this.Font.Name, this.Font.Size - 2, this.Font.Style);
            tabControl1.SelectedIndexChanged += new EventHandler(tabControl1_SelectedIndexChanged);

            _currentTabIndex = 0;
            tabControl1.SelectedIndex = _currentTabIndex;

            menuCancel.Click += new EventHandler(menuCancel_Click);

            this.menu.Text = "Export";
            // The submenu items are cleared so that clicking the menu itself starts the export.
            this.menu.MenuItems.Clear();
            
            menu.Click += new EventHandler(menuExport_Click);

            // Stops the timer and restores the cursor when the dialog closes, so the wait cursor
            // is not left showing.
            this.Closing += new CancelEventHandler(DataExportDialog_Closing);
            tabControl1.Height = this.ClientSize.Height;
        }

        void DataExportDialog_Closing(object sender, CancelEventArgs e)
        {
            timer1.Enabled = false;
            Cursor.Current = Cursors.Default;
        }

        private void menuCancel_Click(object sender, System.EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Checks, in this order, that files are selected, that a folder is entered and that the
        /// folder exists. Each failure shows a warning and leaves the dialog open. The options are
        /// saved to the configuration before any destination is resolved, so they persist even if
        /// every file is then skipped.
        /// </summary>
        private void menuExport_Click(object sender, System.EventArgs e)
        {
            Boolean success = false;

            exportFiles = _exportFilesPane.FileList;
            _dataFileHistory = this._exportFilesPane.DataFileHistory;

            //if not files are selected for export display error msg
            if ((null == exportFiles) || exportFiles.Count == 0)
            {
                MessageBox.Show("At least one file must be selected for export!", "No files selected!",
                MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
            }                                
            else if (_exportFolderPane.ExportPath.Length == 0)
            {
                Cursor.Current = Cursors.Default;

                MessageBox.Show("Enter a valid folder to export data files to.", "Export warning"); 
            }
            else if (!Directory.Exists(_exportFolderPane.ExportPath))
            {
                Cursor.Current = Cursors.Default;

                MessageBox.Show("Export folder does not exists!" + "\n\n" + 
                    "Use the \"Browse\" (...) button to select a valid export folder.", "Export warning"); 
            }
            else
            {
                MetaData md = null;

                if (this._exportOptionsPane.IncludeMetaData)
                {
                    md = GetMetaData();
                }

                DateFormat.Type dateFormat = _dataLogger.getDateFormat();
                String fileFormat = _exportOptionsPane.ExportFileFormat;

                _dataLoggerConfig.ExportLocation = _exportFolderPane.ExportPath;
                _dataLoggerConfig.IsExportDateOrdinal = _exportOptionsPane.OrdinalDateFormatSelected;
                _dataLoggerConfig.ExportFileFormat = fileFormat;
                _dataLoggerConfig.IsWriteFileHeadersEnabled = _exportOptionsPane.ColumnHeaderSelected;
                _dataLoggerConfig.ExportSeparatorChar = _exportOptionsPane.DataSeparator;
                _dataLoggerConfig.ExportMetaData = _exportOptionsPane.IncludeMetaData;
                _dataLoggerConfig.save();

                // VDV exports are written with the ".dat" extension; any other format is
                // lowercased, so "CSV" becomes ".csv".
                if (fileFormat == "VDV")
                    fileFormat = "DAT";

                List<String> destFiles = GetDestinationFiles(@"." + fileFormat.ToLower()); 

                Boolean ok = false;

                // ok becomes true if at least one destination survived the overwrite and rename
                // prompts.
                foreach (String dest in destFiles)
                {
                    if (null != dest)
                        ok = true;
                }

                // No destination to write to after overwrite and/or renaming selections..
                if (!ok)
                {
                    MessageBox.Show("No files selected to be overwritten.", 
                            "Data file export finished", 
                            MessageBoxButtons.OK, 
                            MessageBoxIcon.Warning, 
                            MessageBoxDefaultButton.Button1);

                    return;
                }

                Invalidate();
                Cursor.Current = Cursors.WaitCursor;

                _exportFilesWrapper = new ExportFilesWrapper(_dataLogger, exportFiles, destFiles, md);
                // The export runs on a worker thread. The loops below keep the window responsive
                // by calling Application.DoEvents between short sleeps.
                Thread t2 = new Thread(new ThreadStart(_exportFilesWrapper.ExportFiles));
                t2.Start();

                Thread.Sleep(5);
                timer1.Enabled = true;

                //spin until initialization is complete
                while (!_exportFilesWrapper.InitComplete)
                {
                    Utils.Sleep(5);
                    Application.DoEvents();
                }

                Cursor.Current = Cursors.WaitCursor;
                Application.DoEvents();

                //spin until the export is complete
                while (!_exportFilesWrapper.ExportDone)
                {
                    Utils.Sleep(5);
                    Application.DoEvents();
                }

                timer1.Enabled = false;
                Cursor.Current = Cursors.Default;
               
                // The export counts as a success when at least one file was written.
                success = _exportFilesWrapper.FilesExported > 0;

                if (success)
                {
                    MessageBox.Show(_exportFilesWrapper.ExportResults, 
                        "Data export");

                    DateTime exportDate = DateTime.Now;
                    // The date string is the four-digit year, the day of year padded to three
                    // digits ("00#" turns 36 into "036" and 5 into "005"), a space, and the
                    // 24-hour time.
                    String sExportDate = exportDate.ToString("yyyy") + 
                                         exportDate.DayOfYear.ToString("00#") + " " +
                                         exportDate.ToString("HH:mm:ss");
                    String sLastCollectDate = "";

                    try
                    {

                        foreach (String f in this.exportFiles)
                        {
                            // The collect date is the source file's last write time. History is
                            // updated for every selected file, including files whose destination
                            // was skipped.
                            DateTime collectDate = File.GetLastWriteTime(_dataLoggerConfig.DataPath + f);

                            sLastCollectDate = collectDate.ToString("yyyy") +
                                               collectDate.DayOfYear.ToString("00#") + " " +
                                               collectDate.ToString("HH:mm:ss");

                            AddFileHistory(f, sExportDate, sLastCollectDate);
                        }

                        // Only a CaltetixConfigurationException is caught here. Any other
                        // exception from the loop or the save propagates out of the click handler.
                        _dataFileHistory.Save(_dataFileHistory.GetPath() + _dataFileHistory.GetFile());
                    }
                    catch (CaltetixConfigurationException cx)
                    {
                        // The failure is only logged at debug level, and the dialog still closes
                        // below.
                        Program.Log.Debug("DataExportDialog - problem with config save: " + cx.Message);

                        Cursor.Current = Cursors.Default;
                    }                    
                }
                else
                {
                    MessageBox.Show("Problem with  File Export!",
                                    "Export problem!",
                                    MessageBoxButtons.OK,
                                    MessageBoxIcon.Warning,
                                    MessageBoxDefaultButton.Button1);
                }

                // Closes the dialog after a successful or a failed export; only the early
                // validation failures leave it open.
                this.Close();
            }
        }

        /// <summary>
        /// Pages start hidden in InitControls; each one is made visible the first time it is
        /// selected and then stays visible.
        /// </summary>
        private void tabControl1_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            TabPage currPage = null;

            _currentTabIndex = tabControl1.SelectedIndex;
            currPage = tabControl1.TabPages[_currentTabIndex];

            currPage.Visible = true;
        }

        /// <summary>
        /// Re-applies the wait cursor every half second while the export loops pump messages.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            Cursor.Current = Cursors.WaitCursor;
        }
        #endregion

        #region Classes
        /// <summary>
        /// Runs one export on a worker thread. Export settings are copied from the logger
        /// configuration at construction. Only the two progress flags are read and written under
        /// _lock.
        /// </summary>
        private class ExportFilesWrapper
        {
            #region Public Properties
            /// <summary>
            /// Set to true only at the end of ExportFiles, after ExportResults and FilesExported
            /// are final.
            /// </summary>
            public Boolean ExportDone
            {
                get
                {
                    Boolean done = false;
                    _lock.WaitOne();
                    done = _exportDone;
                    _lock.ReleaseMutex();

                    return done;
                }
            }

            /// <summary>
            /// Read without the mutex; the dialog reads them only after ExportDone returns true.
            /// </summary>
            public String ExportResults { get { return _exportResults; } }
            public Int32 FilesExported { get { return _filesExported; } }

            public Boolean InitComplete
            {
                get
                {
                    Boolean done = false;
                    _lock.WaitOne();
                    done = _initComplete;
                    _lock.ReleaseMutex();

                    return done;
                }
            }
            #endregion

            #region Data Members
            private Boolean _columnHeaders = false;
            private Boolean _exportDone = false;
            private Boolean _initComplete = false;
            private Boolean _ordinalDateFormat = false;
            private Int32 _filesExported = 0;
            private String _exportPath = "";
            private String _exportFileFormat = "";
            private String _exportResults = "";

            private DataLogger _dataLogger = null;
            private List<String> _exportFiles = null;
            private List<String> _destinationFiles = null;
            /// <summary>
            /// Guards _initComplete and _exportDone only.
            /// </summary>
            private Mutex _lock = new Mutex();
            private MetaData _metaData = null;
            #endregion

            #region Constructor
            /// <summary>
            /// The copied settings are strings and booleans, so later changes to the configuration
            /// do not affect this run.
            /// </summary>
            public ExportFilesWrapper(DataLogger logger, List<String> sourceFiles, List<String> destinationFiles)
            {
                this._dataLogger = logger;
                this._exportFiles = sourceFiles;
                this._destinationFiles = destinationFiles;
                this._exportPath = _dataLogger.Configuration.ExportLocation;
                this._exportFileFormat = _dataLogger.Configuration.ExportFileFormat;
                this._ordinalDateFormat = _dataLogger.Configuration.IsExportDateOrdinal;
                this._columnHeaders = _dataLogger.Configuration.IsWriteFileHeadersEnabled;
            }

            // 2010/06/11 - add meta data 
            public ExportFilesWrapper(DataLogger logger, List<String> sourceFiles, 
                List<String> destinationFiles, MetaData md) :
                this(logger, sourceFiles, destinationFiles)
            {
                // A null md means no metadata is added to the file headers.
                _metaData = md;
            }
            #endregion

            #region Public methods
            /// <summary>
            /// Resets both flags, picks the date and time formats, and builds one exporter that is
            /// reused for every file. It then signals InitComplete and walks the two lists by
            /// index, skipping null destinations. Finally it stamps LastDataExportDate, writes the
            /// result text, and signals ExportDone last.
            /// </summary>
            public void ExportFiles()
            {
                _lock.WaitOne();
                _initComplete = false;
                _exportDone = false;
                _lock.ReleaseMutex();

                Int32 lastIndexDOT = 0;
                String headerLine = null;

                String sourcePath = _dataLogger.Configuration.DataPath;
                String destFileName = "";
                String sourceFileName = "";
                String fileFormat = _exportFileFormat;

                DateFormat.Type exportDateFormat = DateFormat.Type.DATE_FORMAT_MMDD;
                DataExportUtility exporter = null;

                //Set the formats.
                if (fileFormat.Equals("VDV")) //VDV only when dependent
                {
                    // VDV always uses DATE_FORMAT_JULIAN dates and HOUR_MINUTE times, and it never writes
                    // column headers, regardless of the dialog options.
                    exportDateFormat = DateFormat.Type.DATE_FORMAT_JULIAN;  //only type for vdv, otherwise break
                    _columnHeaders = false;
                    headerLine = _dataLogger.getHeaders(DateFormat.Type.DATE_FORMAT_JULIAN,
                        TimeFormat.Type.HOUR_MINUTE);

                    //Build an exporter...
                    exporter = new DataExportUtility(_dataLogger,
                        exportDateFormat, TimeFormat.Type.HOUR_MINUTE, "\r\n",
                        _columnHeaders, true);

                }
                else
                {
                    // If the ordinal option is selected it overrides the logger's date format with
                    // YEAR_RELATIVE_AT_24_HRS. The time format always comes from the logger.
                    exportDateFormat = _ordinalDateFormat ? DateFormat.Type.YEAR_RELATIVE_AT_24_HRS : _dataLogger.getDateFormat();
                    // The header line uses the same date and time formats as the data rows.
                    headerLine = _dataLogger.getHeaders(exportDateFormat, _dataLogger.getTimeFormat());
                    exporter = new DataExportUtility(_dataLogger,
                        exportDateFormat, _dataLogger.getTimeFormat(), _columnHeaders);
                }

                _filesExported = 0;

                //signal that initialization is complete
                _lock.WaitOne();
                _initComplete = true;
                _lock.ReleaseMutex();

                for (Int32 i = 0; i < _exportFiles.Count; ++i)
                {
                    lastIndexDOT = _exportFiles[i].LastIndexOf(".dat");
                    
                    // DataPath and the file name are concatenated directly, so DataPath must end
                    // with a separator.
                    sourceFileName = sourcePath + _exportFiles[i];
                    destFileName = _destinationFiles[i];

                    if (null == destFileName)
                        continue;

                    if( fileFormat.Equals("VDV"))
                    {
                        // VDV writes the data file without metadata, then writes a separate VDV
                        // header file for the same destination using the same header line.
                        exporter.exportDataFile(sourceFileName, destFileName, headerLine, null);

                        //Should write the vdv header file.
                        exporter.writeVdvHeaderFile(destFileName, headerLine);

                    }else
                    {
                        // 2010/06/11 - Add meta data to the file header.. for('generic') csv formats
                        exporter.exportDataFile(sourceFileName, destFileName, headerLine, _metaData);
                    }

                    // Counts a file once its export calls return.
                    ++_filesExported;
                }

                // One file gives "Data export completed. 1 file exported."; three give "Data
                // export completed. 3 files exported."
                String pluralization = _filesExported > 1 ? " files exported." : " file exported.";

                DateTime dtNow = DateTime.Now;
                String yearDay = String.Format("{0}{1}", dtNow.ToString("yyyy"),
                                                 dtNow.DayOfYear.ToString("00#"));
                
                // Uses the same year, day-of-year and time format as the history entries, and is
                // set even when no file was exported.
                _dataLogger.Configuration.LastDataExportDate = String.Format("{0} {1}", yearDay, dtNow.ToString("HH:mm:ss"));

                if (_filesExported == 0)
                    _exportResults = "Data export failed! No files exported.";
                else
                    _exportResults = "Data export completed. " + _filesExported + pluralization;

                //signal that the export is complete
                _lock.WaitOne();
                _exportDone = true;
                _lock.ReleaseMutex();
            } //end ExportFiles
            #endregion
    
    }//end class ExportFilesWrapper
        #endregion

    }//end class DataExportDialog
}//end namespace
