/*
 * Takes a zero reading of a logger's sensors and saves the results into the sensor configuration.
 * The dialog shows one tab per sensor and moves a single ZeroReadPane to whichever tab is
 * selected. Zero Reading starts a thread that calls calibrateBaseReadings and fills the static
 * arrays. A one-second timer polls the static done and failed flags, updates the pane and menus,
 * and gives up after 160 ticks. Save writes parsed values to the current sensor or to every
 * enabled sensor. The statics are shared by all instances, so InitControls recreates the arrays
 * and clears the done flag.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;
using Caltetix.Model;
using Caltetix.Protocol.Response;
using Caltetix.Protocol.lc2x4;
using JallaNix.Workspace.Configuration;
using BelveLio.utils;
using BelveLio.Settings;
using BelveLio.Dialogs;
using System.Globalization;

namespace Caltetix.View.Dialog {
  public class ZeroReadDialog : DialogBase {
    private TabControl tabControl1;
    private TabPage tabPage1;
    private TabPage tabPage2;
    private MenuItem menuSave;
    private MenuItem menuZeroRead;
    /// <summary>
    /// Last values written by UpdateSensor. _firstTemp is reused when a sensor's temperature reads
    /// "---".
    /// </summary>
    private double _firstTemp = 0.0;
    private double _currentZero = 0.0;
    DataLoggerConfig _loggerConfig = null;
    private System.Windows.Forms.Timer _statusTimer = null;
    private int _elapsedTime = 0;
    /// <summary>
    /// Written by the reading thread and read by the timer on the UI thread.
    /// </summary>
    private static bool _doneZeroRead = false;
    private static bool _zeroReadFailed = false;
    private Thread _zeroReadThread = null;
    /// <summary>
    /// Kept across dialog instances, so a new dialog opens on the tab last selected, or on the
    /// first tab when the logger has fewer sensors.
    /// </summary>
    private static int _currentSensorIndex = 0;
    /// <summary>
    /// One entry per tab, index matching the sensor list. The elements stay null until a reading
    /// finishes.
    /// </summary>
    private static string[] _zeroReads = null;
    private static string[] _initialTemps = null;
    /// <summary>
    /// Static, so each new dialog replaces the logger used by DoZeroRead.
    /// </summary>
    static DataLogger _logger = null;

    DialogPane _zeroReadPane = null;

    private CultureInfo _englishCulture = new CultureInfo("en-US");

    private System.ComponentModel.IContainer components = null;


    /// <summary>
    /// InitializeComponent must run first because InitControls uses tabControl1 and the menus, and
    /// _loggerConfig must be set before InitControls reads the sensor count.
    /// </summary>
    public ZeroReadDialog(DataLogger logger) {

      this.InitializeComponent();
      _logger = logger;
      this._loggerConfig = logger.getConfiguration();
      this.InitControls();
      this.Load += new EventHandler(ZeroReadDialog_Load);
    }

    /// <summary>
    /// After Thread.Abort, waits 100 ms before dropping the reference so a later read starts with a
    /// fresh thread.
    /// </summary>
    private void AbortZeroRead() {
      if(this._zeroReadThread != null) this._zeroReadThread.Abort();
      BelveLio.utils.Utils.Sleep(100);
      this._zeroReadThread = null;
    }

    private void DoZeroRead() {
      int initIndex = 0;
      
      // The returned list alternates reading and temperature per sensor. For example,
      // ["1234.5","21.3","2345.6","---"] gives _zeroReads {1234.5, 2345.6} and _initialTemps
      // {21.3, ---}.
      List<String> l = _logger.calibrateBaseReadings(_logger.getConfiguration().getSensorList());

      if (l != null && l.Count > 0) {

        bool isEven = true;
        foreach (String str in l) {
          if (isEven) {
            _zeroReads[initIndex] = str;
          } else {
            _initialTemps[initIndex++] = str;
          }
          isEven = !isEven;
        }
        _doneZeroRead = true;
      } 
      else
      {
        // A null or empty list sets the failed flag, and the timer's next tick reports it.
        _zeroReadFailed = true;
      }
    }

    private void InitControls() {

      this._statusTimer = new System.Windows.Forms.Timer();
      // With 1000 ms ticks, _elapsedTime counts seconds.
      this._statusTimer.Interval = 1000;
      this._statusTimer.Tick += new EventHandler(this._statusTimer_Tick);

      int noTabs = this._loggerConfig.SensorList.Count;
      // A saved index beyond this logger's sensor count falls back to the first tab.
      if (_currentSensorIndex >= noTabs) _currentSensorIndex = 0;

      // Add tabs to tab collection
      TabPage page = null;
      // Removes the designer's placeholder pages and adds one page per sensor, labelled from 1.
      tabControl1.TabPages.Clear();
      for (int i = 0; i < noTabs; i++) {
        page = new TabPage();
        this.tabControl1.Controls.Add(page);
        page.Visible = false;
        page.Text = (i + 1).ToString();
        page.Visible = true;
      }

      _zeroReads = new string[noTabs];
      _initialTemps = new string[noTabs];
      // Clearing the flag keeps results from an earlier dialog from showing on these fresh arrays.
      _doneZeroRead = false;

      this.tabControl1.SelectedIndex = _currentSensorIndex;
      this.tabControl1.Font = new Font(this.Font.Name, this.Font.Size - 2, this.Font.Style);
      this.tabControl1.Visible = true;

      this.tabControl1.SelectedIndexChanged += new EventHandler(this.tabControl1_SelectedIndexChanged);

      // Passes false here, where the tab handler passes the previous pane's SaveAll.
      this._zeroReadPane = new ZeroReadPane(this, this._loggerConfig, _currentSensorIndex, false);
      // Save stays disabled until a reading finishes.
      menuSave.Enabled = false;
      page = tabControl1.TabPages[_currentSensorIndex];
      page.Controls.Add(this._zeroReadPane);
      page.Visible = true;
    }

    private void UpdateNewVals () {
      // Parsed as en-US so dot decimals work under any locale. "###0.0###" turns 12.5 into "12.5"
      // and 0.123456 into "0.1235". "---" marks a missing temperature and is shown as it is.
      double zeroReading = Double.Parse(_zeroReads[_currentSensorIndex], this._englishCulture);
      string firstTemp = _initialTemps[_currentSensorIndex];
      if ("---" != firstTemp) firstTemp = Double.Parse(firstTemp, this._englishCulture).ToString("##0.0#");
      ((ZeroReadPane)this._zeroReadPane).UpdateDisplay(zeroReading.ToString("###0.0###"), firstTemp);
    }
    /// <summary>
    /// Stores the parsed zero and temperature in the sensor's config, then saves it. When the
    /// temperature is "---", the last _firstTemp is written, or 0.0 if none has been parsed.
    /// </summary>
    private void UpdateSensor(int sensorIndex) {
      _currentZero = Double.Parse(_zeroReads[sensorIndex], this._englishCulture);
      this._loggerConfig.SensorList[sensorIndex].ZeroReading = _currentZero;

      if ("---" != _initialTemps[sensorIndex]) {
        _firstTemp = Double.Parse(_initialTemps[sensorIndex], this._englishCulture);
        this._loggerConfig.SensorList[sensorIndex].InitialTemp = _firstTemp;
      }
      else
      {
        this._loggerConfig.SensorList[sensorIndex].InitialTemp = _firstTemp;
      }
      this._loggerConfig.SensorList[sensorIndex].save();
    }
    
    #region Event Handlers

    /// <summary>
    /// The old tab must be read before _currentSensorIndex changes. A new pane is built for the new
    /// sensor, carrying over the SaveAll choice.
    /// </summary>
    void tabControl1_SelectedIndexChanged(object sender, EventArgs e) {
      bool isSaveAll = ((ZeroReadPane)this._zeroReadPane).SaveAll;
      TabPage oldTab = this.tabControl1.TabPages[_currentSensorIndex];

      oldTab.Controls.Remove(this._zeroReadPane);
      oldTab.Visible = false;

      _currentSensorIndex = this.tabControl1.SelectedIndex;
      TabPage newTab = this.tabControl1.TabPages[_currentSensorIndex];

      this._zeroReadPane = new ZeroReadPane(this, this._loggerConfig, _currentSensorIndex, isSaveAll);

      newTab.Controls.Add(this._zeroReadPane);

      // Shows the finished reading for the newly selected sensor.
      if (_doneZeroRead && _zeroReads != null) {
        this.UpdateNewVals();
        menuZeroRead.Enabled = true;
      }
       newTab.Visible = true;
    }

    /// <summary>
    /// Checks success, then failure, then timeout. Each case stops the timer and re-enables Zero
    /// Reading.
    /// </summary>
    void _statusTimer_Tick(object sender, EventArgs e) {
      this._elapsedTime++;
      if (_doneZeroRead) {
        this._statusTimer.Enabled = false;

        Cursor.Current = Cursors.Default;

        UpdateNewVals();

        menuZeroRead.Enabled = true;
        menuSave.Enabled = true;
      }

      if (_zeroReadFailed) {
        this._statusTimer.Enabled = false;

        this.AbortZeroRead();

        Cursor.Current = Cursors.Default;

        MessageBox.Show("Zero Read function failed. Please check connections and try again.", "Zero Read Failure", MessageBoxButtons.OK, MessageBoxIcon.Error);

        menuZeroRead.Enabled = true;
      }

      // A value greater than 160 means the timeout fires on the 161st tick, about 161 seconds
      // after the start.
      if (this._elapsedTime > 160) {
        this._statusTimer.Enabled = false;

        this.AbortZeroRead();

        Cursor.Current = Cursors.Default;

        MessageBox.Show("Zero Read function timed out. Please check connections and try again.", "Time out", MessageBoxButtons.OK, MessageBoxIcon.Error);

        menuZeroRead.Enabled = true;
      }
    }

    private void menuSave_Click(object sender, EventArgs e) {
      // The arrays are null only if InitControls has never run.
      if (_zeroReads == null || _initialTemps == null) {
        return;
      }

      try {
        // With SaveAll, every enabled sensor is updated and the dialog closes. Otherwise only the
        // current sensor is saved and the pane is refreshed, and the dialog closes only when the
        // logger has a single sensor.
        if (((ZeroReadPane)this._zeroReadPane).SaveAll) {
          for (int i = 0; i < this._loggerConfig.SensorList.Count; i++) {
            if (this._loggerConfig.SensorList[i].IsSensorEnabled)
              this.UpdateSensor(i);
          }
          this.Close();

        } else {
          this.UpdateSensor(_currentSensorIndex);
          ((ZeroReadPane)this._zeroReadPane).UpdateCurrent(this._currentZero.ToString("###0.0###"), this._firstTemp.ToString("##0.0#"));
          if (this._loggerConfig.SensorList.Count == 1)
            this.Close();
        }
      } catch (FormatException) {
        MessageBox.Show("Unable to save zero readings. Please perform reading again", "Parse Exception Error");
        return;
      }
    }

    private void menuZeroRead_Click(object sender, EventArgs e) {
      DialogResult dr = MessageBox.Show("This function will reset sensor information in the Datalogger.\nYou will need to upload settings to set the new sensor configuration.\nWould you like to continue?", "Zero Reading Warning", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);

      if (dr == DialogResult.Yes) {
        this.menuZeroRead.Enabled = false;

        Cursor.Current = Cursors.WaitCursor;

        this._elapsedTime = 0;
        this._statusTimer.Enabled = true;
        // Both flags are cleared before the thread starts, so the timer cannot act on a previous
        // result.
        _doneZeroRead = false;
        _zeroReadFailed = false;
        // Records the selected tab so UpdateNewVals shows that sensor's result when the reading
        // completes.
        _currentSensorIndex = this.tabControl1.SelectedIndex;
        this._zeroReadThread = new Thread(new ThreadStart(DoZeroRead));
        this._zeroReadThread.Start();
      }
    }
    /// <summary>
    /// Closes at once if no sensor is enabled with a conversion other than digits only, the
    /// same test ZeroReadPane uses to disable its page.
    /// </summary>
    private void ZeroReadDialog_Load(object sender, EventArgs e) {
      bool result = true;
      foreach (SensorConfig sensor in this._loggerConfig.SensorList)
        if (sensor.IsSensorEnabled && JallaNix.Workspace.Models.OutputCalculation.Type.DIGITS_ONLY != sensor.OutputCalcType) {
          result = false;
          break;
        }

      if (result) {
        MessageBox.Show("All channels of this datalogger are either disabled or set to \"DIGITS ONLY\". No readings will be taken!", "No channels availabled", MessageBoxButtons.OK, MessageBoxIcon.Error);
        Close();
      }

    }

    #endregion


    #region Windows Form Designer generated code

    /// <summary> 
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing) {
      if (disposing) {
        if (components != null) {
          components.Dispose();
        }
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent() {
      this.tabControl1 = new System.Windows.Forms.TabControl();
      this.tabPage1 = new System.Windows.Forms.TabPage();
      this.tabPage2 = new System.Windows.Forms.TabPage();
      this.menuSave = new System.Windows.Forms.MenuItem();
      this.menuZeroRead = new System.Windows.Forms.MenuItem();
      this.tabControl1.SuspendLayout();
      this.SuspendLayout();
      // 
      // tabControl1
      // 
      this.tabControl1.Controls.Add(this.tabPage1);
      this.tabControl1.Controls.Add(this.tabPage2);
      this.tabControl1.Location = new System.Drawing.Point(0, 0);
      this.tabControl1.Name = "tabControl1";
      this.tabControl1.SelectedIndex = 0;
      this.tabControl1.Size = new System.Drawing.Size(257, 267);
      this.tabControl1.TabIndex = 0;
      // 
      // tabPage1
      // 
      this.tabPage1.Location = new System.Drawing.Point(0, 0);
      this.tabPage1.Name = "tabPage1";
      this.tabPage1.Size = new System.Drawing.Size(257, 244);
      this.tabPage1.Text = "tabPage1";
      // 
      // tabPage2
      // 
      this.tabPage2.Location = new System.Drawing.Point(0, 0);
      this.tabPage2.Name = "tabPage2";
      this.tabPage2.Size = new System.Drawing.Size(249, 241);
      this.tabPage2.Text = "tabPage2";
      // 
      // menu items
      // 
      this.mainMenu1.MenuItems.Add(this.menuSave);
      this.mainMenu1.MenuItems.Add(this.menuZeroRead);

      this.menuSave.Text = "Save";
      this.menuSave.Click += new System.EventHandler(this.menuSave_Click);

      this.menuZeroRead.Text = "Zero Reading";
      this.menuZeroRead.Click += new System.EventHandler(this.menuZeroRead_Click);

      // 
      // ZeroReadDialog
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
      this.AutoScroll = true;
      this.ClientSize = new System.Drawing.Size(257, 268);
      this.Controls.Add(this.tabControl1);

      this.Menu = mainMenu1;

      this.MinimizeBox = false;

      this.Name = "ZeroReadDialog";
      this.Text = "Zero Reading ";
      this.tabControl1.ResumeLayout(false);
      
      this.ResumeLayout(false);

    }
    #endregion
  }
}
