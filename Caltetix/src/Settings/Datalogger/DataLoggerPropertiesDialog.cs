/*
 * Shows a tabbed editor for a data logger's settings. It creates a new logger when no
 * DataLoggerConfig is passed and edits an existing one otherwise. Each tab holds a pane. Leaving a
 * tab asks that pane to update itself, and the switch is refused if the pane reports an error;
 * otherwise the arriving pane is told the currently chosen model. Saving checks the name, then
 * SetLoggerProperties validates times and intervals while copying every pane's values into the
 * config. The new logger is then added to the project and tree, or the edited one is saved. Any
 * failure selects the offending tab, shows a message and keeps the dialog open.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using BelveLio.Settings;
using Caltetix;
using Caltetix.Controller;
using Caltetix.util;
using JallaNix.Workspace.Configuration;
using JallaNix.Workspace.Models;
using JallaNix.Workspace.Conversions;

namespace Caltetix.Settings.Datalogger {
	public class DataLoggerPropertiesDialog : PropertiesDialog {
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		/// <summary>
		/// Index of the tab shown before the latest selection change, whose pane is validated when
		/// it is left; 0 matches the initial selection made in InitControls.
		/// </summary>
		private int			_prevIndex				= 0;
		/// <summary>
		/// Guards the tab handler against re-entry, because setting SelectedIndex inside it raises
		/// SelectedIndexChanged again.
		/// </summary>
		private bool		_settingTab				= false;
		/// <summary>
		/// saveDataLogger assigns this once a new logger is built and resets it to null if that
		/// attempt fails.
		/// </summary>
		private DataLoggerConfig dataLogger = null; // null in create mode

		private GeneralInfoPane       generalInfoPane 		= null;
		private IntervalsPane         intervalsPane   		= null;
		private ConnectionPane        connectionPane 		= null;
		private DataCollectionPane    dataCollectionPane 	= null;
		private LoggerMemoryPane      loggerFormatsPane   	= null;
		private ProjectConfig		  parentProject			= null;

		/// <summary>
		/// The cast makes the call resolve to the DataLoggerConfig overload, which puts the dialog
		/// in create mode.
		/// </summary>
		public DataLoggerPropertiesDialog(TreeNode parentNode, ProjectConfig parentProject) : this((DataLoggerConfig) null, parentNode, parentProject) {
		}

		/// <summary>
		/// The fields are set before InitControls because the panes are built from dataLogger and
		/// _parentNode.
		/// </summary>
		public DataLoggerPropertiesDialog(DataLoggerConfig dataLogger, TreeNode parentNode, ProjectConfig parentProject) {
			this.dataLogger = dataLogger;
			this._parentNode = parentNode;
			this.parentProject = parentProject;
			ControlBox = false;
			InitializeComponent();
			InitControls();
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

		private void InitializeComponent() {
			this.SuspendLayout();
			// 
			// DataLoggerPropertiesDialog
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.AutoScroll = true;
			this.ClientSize = new System.Drawing.Size(240, 268);
			this.MinimizeBox = false;
			this.Name = "DataLoggerPropertiesDialog";
			this.Text = "Form2";
			this.ResumeLayout(false);
		}
		#endregion

		private void AddTab(TabPage tabPanel, String title, Panel testPanel) {
			tabPanel.Controls.Add(testPanel);
			testPanel.Visible       = true;
		}

		/// <summary>
		/// The connection pane is created only when a parent node is given; the other panes are
		/// always built from dataLogger, which may be null.
		/// </summary>
		private void InitControls() {
			this.Text = "Edit Datalogger...";

			BaseConfigObject config;

			if(null != _parentNode) {
				config = (BaseConfigObject) _parentNode.Tag;
				{
					connectionPane    = new ConnectionPane(connectionPage, dataLogger);
				}
			}

			Panel cpanel = new Panel();

			generalInfoPane   = new GeneralInfoPane(generalPage, dataLogger);

			intervalsPane     = new IntervalsPane(intervalsPage, dataLogger);
			// In create mode no model is set yet, so the model box stays editable.
			generalInfoPane.setLoggerModel(null == dataLogger ? DataLoggerModel.DataLoggerModels.INVALID : dataLogger.Model);

			dataCollectionPane = new DataCollectionPane(collectionPage, dataLogger);
			loggerFormatsPane  = new LoggerMemoryPane(collectionPage, dataLogger);

			// Each pane becomes its page's first control, and tabControl1_SelectedIndexChanged
			// reads Controls[0] of a page as its DialogPane.
			AddTab(generalPage, 	 "General", 				generalInfoPane);
			AddTab(intervalsPage, 	 "Intervals", 				intervalsPane);
			AddTab(connectionPage,   "Connection Options",      connectionPane);
			AddTab(collectionPage,   "Data Collection Options", dataCollectionPane);
			AddTab(formatPage,  	 "Memory Options",	  		loggerFormatsPane);

			Button cancel = new Button();    cancel.Text = "Cancel";
			Button ok	  = new Button();      ok.Text = "Save";
			Panel buttonPanel = new Panel();   buttonPanel.Controls.Add(ok); buttonPanel.Controls.Add(cancel);

			if(null != dataLogger) {
				generalInfoPane.setUpdateMode();
			}

			cpanel.Controls.Add(buttonPanel);

			tabControl1.Visible = true;
			// Choosing index 0 here keeps the selection in step with _prevIndex's starting value.
			tabControl1.SelectedIndex = 0;
			tabControl1.TabIndex = 0;
			tabControl1.Invalidate();
			// add events

			menuCancel.Click      += new EventHandler(menuCancel_Click);
			menuSaveSettings.Click += new EventHandler(menuSaveSettings_Click);
			// The tab handler is attached only after the initial selection, so that selection does
			// not trigger a pane update.
			tabControl1.SelectedIndexChanged += new EventHandler(tabControl1_SelectedIndexChanged);
			Activated += new EventHandler(DataLoggerPropertiesDialog_Activated);
		}

		/// <summary>
		/// Name, description and model are written before any check. Model must come first because
		/// ValidateInterval reads dataLogger.Model for the minimum and the model name.
		/// </summary>
		private bool  SetLoggerProperties() {
			bool isValid = true;

			dataLogger.Name                   	= generalInfoPane.getDataLoggerName();
			dataLogger.Description              = generalInfoPane.getDescription();
			dataLogger.Model					= DataLoggerModel.FromType(generalInfoPane.getLoggerModel());

			// Start and stop times are checked through the protocol command objects; a failure
			// selects tab 1, the Intervals tab.
			if(intervalsPane.isStartTimeEnabled()) {
				Caltetix.Protocol.StartLoggingTimeCmd cmd = new Caltetix.Protocol.StartLoggingTimeCmd(intervalsPane.getStartTime());
				if(!cmd.validateTimeEntry()) {
					intervalsPane.setErrorMessage(" Invalid logging start time detected!!");
					tabControl1.SelectedIndex = 1;
					return false;
				}
			}

			if(intervalsPane.isStopTimeEnabled()) {
				Caltetix.Protocol.StopLoggingTimeCmd cmd = new Caltetix.Protocol.StopLoggingTimeCmd(intervalsPane.getStopTime());
				if(!cmd.validateTimeEntry()) {
					tabControl1.SelectedIndex = 1;
					intervalsPane.setErrorMessage(" Invalid logging stop time detected!!");
					return false;
				}
			}

			if(intervalsPane.isSingleIntervalEnabled()) {
				if(!ValidateInterval(intervalsPane.GetSingleIntervalLength())) {
					return false;
				}
			}
			else {
				if(intervalsPane.isStopTimeEnabled()) {
					tabControl1.SelectedIndex = 1;
					intervalsPane.setErrorMessage("Stop time not used with logarithmic intervals!!");
					return false;
				}
				foreach(LogarithmicInterval loginterval in intervalsPane.getLogarithmicIntervals()) {
					if(!ValidateInterval(loginterval)) {
						return false;
					}
				}
			}

			// Reached only when every check has passed. IntervalLength is set here from the
			// single-interval field, replacing what ValidateInterval stored.
			dataLogger.IsSingleIntervalEnabled   = intervalsPane.isSingleIntervalEnabled();
			dataLogger.IntervalLength		     = intervalsPane.GetSingleIntervalLength();
			dataLogger.IsStartTimeEnabled        = intervalsPane.isStartTimeEnabled();
			dataLogger.StartTime                 = intervalsPane.getStartTime();
			dataLogger.IsStopTimeEnabled         = intervalsPane.isStopTimeEnabled();
			dataLogger.StopTime                  = intervalsPane.getStopTime();
			dataLogger.LogarithmicIntervals      = intervalsPane.getLogarithmicIntervals();

			dataLogger.DataFileModeType			 = dataCollectionPane.getDataFileMode();
			dataLogger.TotalReadingsType		 = loggerFormatsPane.getTotalReadings();
			dataLogger.IsMemoryWrappingEnabled   = loggerFormatsPane.isMemoryWrappingEnabled();
			dataLogger.IsWriteFileHeadersEnabled = dataCollectionPane.isWriteFileHeadersEnabled();
			dataLogger.TimeFormatType       	 = dataCollectionPane.getTimeFormat();
			dataLogger.DateFormatType			 = dataCollectionPane.getDateFormat();
			dataLogger.ConnType					 = connectionPane.getConnectionType();
			dataLogger.ConnDirectPort			 = connectionPane.getUsbComPort();
			dataLogger.ConnDirectBaudRate		 = connectionPane.getUsbBaudRate();
			dataLogger.ConnModemPort			 = connectionPane.getModemComPort();
			dataLogger.ConnModemBaudRate		 = connectionPane.getModemBaudRate();
			dataLogger.ConnModemNumber			 = connectionPane.getModemNumber();
			dataLogger.ConnNetworkPort			 = connectionPane.getIpPort();
			dataLogger.ConnNetworkIp			 = connectionPane.getIpAddress();
			dataLogger.DataCollectionType		 = dataCollectionPane.getDataCollectionType();
			// The output date and time formats are fixed here, whatever the panes hold.
			dataLogger.OutputDateFormat			 = DateFormat.Type.DATE_FORMAT_MMDD;
			dataLogger.OutputDateSeparator		 = DateSeparator.Type.SLASH;
			dataLogger.OutputTimeFormat			 = TimeFormat.Type.STANDARD_TIME;
			return isValid;
		}
		/// <summary>
		/// Accepts lengths from the model's minimum scan interval up to 86,400 seconds, one day,
		/// inclusive. For example, if a model's minimum were 5, then 2 fails, 5 passes and 90000
		/// fails. Only a passing value is stored in IntervalLength; the clamped tempInterval in the
		/// error branches only feeds the message.
		/// </summary>
		private bool  ValidateInterval(int interval) {
			int tempInterval = interval;

			// The model's display name is looked up by the enum's integer value.
			string loggerType = DataLoggerModel.types[(int) dataLogger.Model] ;
			
			if(tempInterval < DataLoggerConfig.getMinimumScanInterval(dataLogger.Model)) {
				tempInterval = DataLoggerConfig.getMinimumScanInterval(dataLogger.Model);
				tabControl1.SelectedIndex = 1;				
				intervalsPane.setErrorMessage("Minimum interval for " + loggerType + " is " + tempInterval+ " seconds!!");
				return false;
			}
			else if(tempInterval > 86400) {
				tempInterval = 86400;
				tabControl1.SelectedIndex = 1;				
				intervalsPane.setErrorMessage("Maximum interval for " + loggerType + " is 86,400 seconds!!");
				return false;
			}
			dataLogger.IntervalLength = tempInterval;
			return true;
		}
		/// <summary>
		/// The length is checked first, then Iterations must lie in 0 to 255 inclusive, so 255
		/// passes and 256 fails.
		/// </summary>
		private bool  ValidateInterval(LogarithmicInterval interval) {
			if(! ValidateInterval(interval.Length)) {
				return false;
			}
			else if(interval.Iterations > 255) {
				intervalsPane.setErrorMessage("Iterations must not exceed 255!");
				tabControl1.SelectedIndex = 1;
				return false;
			}
			else if(interval.Iterations < 0) {
				intervalsPane.setErrorMessage("Iterations cannot be less than 0!");
				tabControl1.SelectedIndex = 1;
				return false;
			}
			return true;
		}
		private void DataLoggerPropertiesDialog_Activated(object sender, EventArgs e) {
			Cursor.Current = Cursors.Default;
		}

		/// <summary>
		/// On an error, reselecting the previous tab raises this event again, and _settingTab
		/// swallows that call. On success, the destination pane gets the current model and becomes
		/// the new _prevIndex.
		/// </summary>
		private void tabControl1_SelectedIndexChanged(object sender, EventArgs e) {
			if(_settingTab) return; //stop re-entrance!
			_settingTab = true;

			DialogPane dpane = (DialogPane) tabControl1.TabPages[_prevIndex].Controls[0];
			dpane.UpdateSettings();

			if(dpane.IsError) {
				tabControl1.SelectedIndex = _prevIndex;
				_settingTab = false;
				return;
			}
			else {
				// The model is read from the general pane on every switch, so the other panes see
				// an unsaved model change at once.
				string dataLoggerModel = generalInfoPane.getLoggerModel() ;
				DataLoggerModel.DataLoggerModels loggerModel = DataLoggerModel.FromType(dataLoggerModel);
				DialogPane destDpane = (DialogPane) tabControl1.TabPages[tabControl1.SelectedIndex].Controls[0];
				destDpane.setLoggerModel(loggerModel);
				_prevIndex = tabControl1.SelectedIndex;
				_settingTab = false;
			}
		}

		private void menuSaveSettings_Click(object sender, EventArgs e) {
			saveDataLogger();
		}

		private void menuCancel_Click(object sender, EventArgs e) {
			// Nothing is written to the logger before Save, so closing here discards all edits.
			// Close, not Dispose: a modal form disposed under Mono leaves its owner disabled.
			Close();
		}

		private void menuItem3_Click(object sender, EventArgs e) {
			saveDataLogger();
		}

		/// <summary>
		/// The name must be non-empty and contain none of Constants.VERBOTEN_CHARS. Either failure
		/// shows a message on tab 0 and leaves the dialog open.
		/// </summary>
		protected void saveDataLogger() {
			if(0 == generalInfoPane.getDataLoggerName().Length) {
				generalInfoPane.setErrorMessage("*** Enter valid logger name ***");
				tabControl1.SelectedIndex = 0;
			}
			else  if(-1 != generalInfoPane.getDataLoggerName().IndexOfAny(Constants.VERBOTEN_CHARS)) {
				generalInfoPane.setErrorMessage(" Invalid logger name! Use alphanumeric characters only.");
				tabControl1.SelectedIndex = 0;
			}
			else {
				if(null == dataLogger) {
					// save a new logger
					string description = generalInfoPane.getDataLoggerId();
					// The path is the project's FullPath with the id appended directly; no
					// separator is added here.
					dataLogger = new DataLoggerConfig(description, parentProject.FullPath + description);
					try {
						// A failed validation resets dataLogger to null, so the next Save again
						// takes the create branch.
						if(!SetLoggerProperties())		// returns FALSE if invalid settings
						{
							dataLogger = null;
							return;
						}
						parentProject.addDataLogger(dataLogger);
					}
					catch(CaltetixConfigurationException) {
						dataLogger = null;
						return;
					}
					Cursor.Current = Cursors.WaitCursor;
					// The new node is tagged with its config and added under the parent node,
					// after which the project explorer tree is rebuilt for the current workspace.
					TreeNode node = new TreeNode(dataLogger.Name);
					node.Tag = dataLogger;
					_parentNode.Nodes.Add(node);
					WorkspaceConfig workspace = Program.Instance.WorkspaceMgr.CurrentWorkspace;
					Program.MainForm.ProjectExplorer.RestoreTree(workspace, dataLogger);
					Cursor.Current = Cursors.Default;
				}
				else {
					// Apart from IntervalLength, which ValidateInterval writes, these are the only
					// fields SetLoggerProperties changes before a check can fail. Restoring them
					// undoes a rejected attempt.
					string oldName = dataLogger.Name;
					string oldDescription = dataLogger.Description;
					DataLoggerModel.DataLoggerModels oldModel = dataLogger.Model;
					int oldInterval = dataLogger.IntervalLength;
					try {
						if(!SetLoggerProperties())		// returns FALSE if invalid settings
						{
							dataLogger.Name = oldName;
							dataLogger.Description = oldDescription;
							dataLogger.Model = oldModel;
							dataLogger.IntervalLength = oldInterval;
							return;
						}
						dataLogger.save();
						Navigator.reSelectCurrentSelection();
					}
					catch(CaltetixConfigurationException) {
						// A configuration error during save keeps the dialog open with the
						// in-memory edits still applied.
						return;
					}
				}
				// Reached only after a logger has been created or saved successfully.
				Close();
			}
		}
	}
}
