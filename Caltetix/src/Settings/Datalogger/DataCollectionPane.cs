/*
 * Builds a data logger settings pane with two pages, which the next and previous buttons swap. The
 * first page shows the last data file name, the data file mode and the collection type. The second
 * page shows the time and date formats. InitControls fills every control from the DataLoggerConfig
 * passed to the base constructor, using defaults when it is null, and stacks the groups top to
 * bottom using scaled sizes. setLoggerModel controls the warning label and whether the format
 * groups are enabled, and the getter methods read the checked choices back as enum values.
 */
using BelveLio.Settings;
using System.Windows.Forms;
using System.Drawing;
using System;
using JallaNix.Workspace.Models;
using JallaNix.Workspace.Configuration;
using BelveLio;
using Caltetix.Model;
using Caltetix.Protocol;
using JallaNix.Workspace.Conversions;

namespace Caltetix.Settings.Datalogger {
    /// <summary>
    /// Uses inherited members that are not declared here: _dataLoggerCfg, the ScaleX/ScaleY
    /// helpers, the padding fields, _hiRes, _nextBtn, _prevBtn and errorMessageLabel.
    /// </summary>
    internal class DataCollectionPane : DialogPane {
#region members
        private Label currentDataFileName;
		
		private RadioButton appendToFileRB					= new RadioButton();
		private RadioButton writeToNewFileRB				= new RadioButton();
		private RadioButton createNewFileThenAppendRB		= new RadioButton();
		private	RadioButton collectAllDataRB				= new RadioButton();
		private	RadioButton collectNewDataRB				= new RadioButton();
		private	RadioButton timeFormat0RB					= new RadioButton();
		private	RadioButton timeFormat1RB					= new RadioButton();
		private RadioButton dateFormatJulianRB				= new RadioButton();
		private RadioButton dateFormatMMDDRB				= new RadioButton();
		/// <summary>
		/// Hidden until setLoggerModel receives the LC1 or INVALID model; both cases replace the
		/// text set in InitControls.
		/// </summary>
		private Label LC1warningMsg							= new Label();
		private CheckBox writeFileHeadersCheckBox			= new CheckBox();
		private CheckBox startTimeCheckBox					= new CheckBox();
		private CheckBox stopTimeCheckBox					= new CheckBox();
		private CheckBox enableVolatileEditsCheckBox		= new CheckBox();
		private TextBox startTimeField						= new TextBox();
		private TextBox stopTimeField						= new TextBox();

		/// <summary>
		/// Created in InitControls. The first three groups form the first page and the last two
		/// form the second page.
		/// </summary>
		private GroupingPanel dataFilePane					= null;
		private GroupingPanel dataFileOptionsPane			= null;
		private GroupingPanel dataCollectionOptionsPane		= null;
		private GroupingPanel timeFormatPane				= null;
		private GroupingPanel dateFormatPane				= null;
#endregion

#region static members
		/// <summary>
		/// Radio buttons added to the same GroupingPanel are mutually exclusive, because WinForms
		/// groups radio buttons by their parent container.
		/// </summary>
		private static string DATA_FILE_APPEND					= "Append data to existing file";
		private static string DATA_FILE_WRITE_NEW				= "Write data to new file:";
		private static string DATA_FILE_CREATE_NEW_THEN_APPEND	= "Create new file then append data";
		private static string DATA_FILE_NA						= "  No data file was found";
		private static string COLLECT_ALL_DATA					= "All data";
		private static string COLLECT_NEW_DATA					= "New data since last download";
		private static string TIME_FORMAT_0						= "HourMinute (hhmm)";
		private static string TIME_FORMAT_1						= "Hour,Minute (hh,mm)";
		private static string DATE_FORMAT_JULIAN				= "Day of the year";
		private static string DATE_FORMAT_MMDD					= "Month,Day (MM,DD)";
#endregion

		/// <summary>
		/// InitControls reads _dataLoggerCfg and Width, so it runs only after the base constructor
		/// has finished.
		/// </summary>
		public DataCollectionPane(Control myParent, DataLoggerConfig dataLogger) : base(myParent, dataLogger) {
            InitControls();
        }

        /// <summary>
        /// _yPad is scaled from its current value, while the other spacings are set from fixed
        /// numbers, so running this twice would scale _yPad a second time.
        /// </summary>
        private void InitControls() {
            _interPad   = ScaleY(3);
            _yPad       = ScaleY(_yPad);
            _xPad       = ScaleX(10);
            _hite       = ScaleY(16);

			// Top offset of the first control in each group, below the group caption. With _yPad =
			// 8 it is 2*8 + 8/4 = 18, using integer division.
			int yy = 2 * _yPad + _yPad/4;

			LC1warningMsg.Text					= "WARNING: Date and Time formats must match the formats as dictated by LC-1 datalogger DIP switch settings.";
			appendToFileRB.Text					= DATA_FILE_APPEND;
			writeToNewFileRB.Text				= DATA_FILE_WRITE_NEW;
			createNewFileThenAppendRB.Text		= DATA_FILE_CREATE_NEW_THEN_APPEND;
			collectAllDataRB.Text				= COLLECT_ALL_DATA;
			collectNewDataRB.Text				= COLLECT_NEW_DATA;
			timeFormat0RB.Text					= TIME_FORMAT_0;
			timeFormat1RB.Text					= TIME_FORMAT_1;
			dateFormatJulianRB.Text				= DATE_FORMAT_JULIAN;
			dateFormatMMDDRB.Text				= DATE_FORMAT_MMDD;
			writeFileHeadersCheckBox.Text		= "Write file headers";
			startTimeCheckBox.Text				= "Use start time: ";
			stopTimeCheckBox.Text				= "Use stop time: ";
			enableVolatileEditsCheckBox.Text	= "Enable volatile edits: ";

			currentDataFileName					= new Label();
			string str							= (_dataLoggerCfg == null) ? "" : _dataLoggerCfg.DataFileName;
			// An absent config and an empty file name both show DATA_FILE_NA.
			currentDataFileName.Text			= (_dataLoggerCfg == null) ? DATA_FILE_NA : ((str == "") ? DATA_FILE_NA : str);

            startTimeField.Text					= (_dataLoggerCfg == null) ? "" : _dataLoggerCfg.StartTime;
			stopTimeField.Text					= (_dataLoggerCfg == null) ? "" : _dataLoggerCfg.StopTime;
			// Unchecked when there is no config.
			writeFileHeadersCheckBox.Checked	= (_dataLoggerCfg != null) && _dataLoggerCfg.IsWriteFileHeadersEnabled;
		
			appendToFileRB.Click			+= new EventHandler(appendToFileRB_Click);
			collectAllDataRB.Click			+= new EventHandler(collectAllDataRB_Click);

			LC1warningMsg.ForeColor			= System.Drawing.Color.Red;
			LC1warningMsg.Visible			= false;

			// Last recorded data file
            dataFilePane = new GroupingPanel("Last recorded data file", true);
		
			dataFilePane.Controls.Add(currentDataFileName);
			dataFilePane.Location			= new Point(ScaleX(5), ScaleY(5));
			currentDataFileName.Location	= new Point(_xPad / 2, yy);
			// The group leaves _xPad of margin inside the pane, the label is narrower by another
			// _xPad, and the group ends _yPad/2 below the label's bottom.
			dataFilePane.Width				= Width - _xPad;
			currentDataFileName.Size		= new Size(dataFilePane.Width - _xPad, ScaleY(14));
			dataFilePane.Height				= currentDataFileName.Bottom + _yPad/2; 

			BelveLio.utils.Utils.CheckTextForFit(currentDataFileName, dataFilePane);

			// Data File Options
            dataFileOptionsPane = new GroupingPanel("Data file options", true);

			// With no config, create-then-append is the default. A mode type matching none of the
			// three cases leaves every button unchecked, and getDataFileMode then reports
			// create-then-append.
			if (_dataLoggerCfg == null) {
				createNewFileThenAppendRB.Checked = true;
			} else {
				switch (_dataLoggerCfg.DataFileModeType) {
					case DataFileMode.Type.APPEND_TO_THE_END:
						appendToFileRB.Checked = true; break;
					case DataFileMode.Type.WRITE_TO_NEW_FILE:
						writeToNewFileRB.Checked = true; break;
					case DataFileMode.Type.CREATE_NEW_FILE_THEN_APPEND:
						createNewFileThenAppendRB.Checked = true; break;
				}
			}
		
			dataFileOptionsPane.Controls.Add(appendToFileRB);
			dataFileOptionsPane.Controls.Add(writeToNewFileRB);
			dataFileOptionsPane.Controls.Add(createNewFileThenAppendRB);
			// Each group sits 6 scaled units below the previous group, and each radio button sits
			// _interPad below the Bottom of the one above it.
			dataFileOptionsPane.Location		= new Point(ScaleX(5), dataFilePane.Bottom + ScaleY(6));
			appendToFileRB.Size					= new Size(Width - ScaleX(30), _hite);
			writeToNewFileRB.Size				= new Size(Width - ScaleX(30), _hite);
			createNewFileThenAppendRB.Size		= new Size(Width - ScaleX(30), _hite);
			appendToFileRB.Location				= new Point(_xPad, yy);
			writeToNewFileRB.Location			= new Point(_xPad, appendToFileRB.Bottom + _interPad);
			createNewFileThenAppendRB.Location	= new Point(_xPad, writeToNewFileRB.Bottom + _interPad);
			dataFileOptionsPane.Size			= new Size(Width - _xPad, createNewFileThenAppendRB.Bottom + _yPad/2); 

			// Data Collection Options
            dataCollectionOptionsPane = new GroupingPanel("Data collection options", true);

			// With no config, appendToFileRB was left unchecked above, so this always selects All
			// data.
			if (_dataLoggerCfg == null) {
				if (appendToFileRB.Checked)
					collectNewDataRB.Checked = true;
				else
					collectAllDataRB.Checked = true;
			} else {
				switch (_dataLoggerCfg.DataCollectionType) {
					case DataCollection.Type.ALL_DATA:
						collectAllDataRB.Checked = true; break;
					case DataCollection.Type.NEW_DATA:
						collectNewDataRB.Checked = true; break;
				}
			}

			dataCollectionOptionsPane.Controls.Add(collectAllDataRB);
			dataCollectionOptionsPane.Controls.Add(collectNewDataRB);
			dataCollectionOptionsPane.Location	= new Point(ScaleX(5), dataFileOptionsPane.Bottom + ScaleY(6));
			collectAllDataRB.Size				= new Size(Width - ScaleX(30), _hite);
			collectNewDataRB.Size				= new Size(Width - ScaleX(30), _hite);
			collectAllDataRB.Location			= new Point(_xPad, yy);
			collectNewDataRB.Location			= new Point(_xPad, collectAllDataRB.Bottom + _interPad);
			dataCollectionOptionsPane.Size		= new Size(Width - _xPad, collectNewDataRB.Bottom + _yPad/2); 

			// Time format pane
            timeFormatPane = new GroupingPanel("Data File Time Format", true);
			// With no config, hhmm is checked. A config holding any other TimeFormat type leaves
			// both unchecked, and getTimeFormat then returns HOUR_DOT_MINUTE.
			timeFormat0RB.Checked	= (_dataLoggerCfg == null) || (_dataLoggerCfg.TimeFormatType == TimeFormat.Type.HOUR_MINUTE);
			timeFormat1RB.Checked	= (_dataLoggerCfg != null) && (_dataLoggerCfg.TimeFormatType == TimeFormat.Type.HOUR_DOT_MINUTE);
			timeFormatPane.Controls.Add(timeFormat0RB);
			timeFormatPane.Controls.Add(timeFormat1RB);
			// Uses the same top position as dataFilePane, because the two pages are never shown
			// together.
			timeFormatPane.Location				= new Point(ScaleX(5), ScaleY(5));
			timeFormat0RB.Size					= new Size(Width - ScaleX(30), _hite);
			timeFormat1RB.Size					= new Size(Width - ScaleX(30), _hite);
			timeFormat0RB.Location				= new Point(_xPad, yy);
			timeFormat1RB.Location				= new Point(_xPad, timeFormat0RB.Bottom + _interPad);
			timeFormatPane.Size					= new Size(Width - _xPad, timeFormat1RB.Bottom + _yPad/2); 

			// Date File Pane
            dateFormatPane = new GroupingPanel("Data File Date Format", true);
			// Day of the year is the default. getDateFormat reports MMDD whenever this button is
			// not checked.
			dateFormatJulianRB.Checked		= (_dataLoggerCfg == null) || (_dataLoggerCfg.DateFormatType == DateFormat.Type.DATE_FORMAT_JULIAN);
			dateFormatMMDDRB.Checked		= (_dataLoggerCfg != null) && (_dataLoggerCfg.DateFormatType == DateFormat.Type.DATE_FORMAT_MMDD);
			dateFormatPane.Controls.Add(dateFormatJulianRB);
			dateFormatPane.Controls.Add(dateFormatMMDDRB);
			dateFormatPane.Location				= new Point(ScaleX(5), timeFormatPane.Bottom + ScaleY(6));
			dateFormatJulianRB.Size				= new Size(Width - ScaleX(30), _hite);
			dateFormatMMDDRB.Size				= new Size(Width - ScaleX(30), _hite);
			dateFormatJulianRB.Location			= new Point(_xPad, yy);
			dateFormatMMDDRB.Location			= new Point(_xPad, dateFormatJulianRB.Bottom + _interPad);
			dateFormatPane.Size					= new Size(Width - _xPad, dateFormatMMDDRB.Bottom + _yPad/2); 


			this.Controls.Add(dataFilePane);
			this.Controls.Add(dataFileOptionsPane);
			this.Controls.Add(dataCollectionOptionsPane);
			this.Controls.Add(timeFormatPane);
			this.Controls.Add(dateFormatPane);
			this.Controls.Add(errorMessageLabel);
			this.Controls.Add(LC1warningMsg);
			LC1warningMsg.Location			= new Point(dateFormatPane.Left, dateFormatPane.Bottom + _yPad/2);
			// Placed just below the date group, with the same width and three quarters of its
			// height.
			LC1warningMsg.Size				= new Size(dateFormatPane.Width, 3 * dateFormatPane.Height / 4);

			// Hide these panes for now - add to existing "next" and "previous" procedures
			timeFormatPane.Visible  = false;
			dateFormatPane.Visible  = false;

			// The pane opens on the first page, so previous starts disabled with its greyed image
			// and next starts enabled.
			_nextBtn.Size					= new Size(ScaleX(24), ScaleY(24));
			_nextBtn.Location				= new Point(Right - ScaleX(29) , Bottom - ScaleY(30));
			_prevBtn.Size					= new Size(ScaleX(24), ScaleY(24));
			_prevBtn.Location				= new Point(_xPad, Bottom - ScaleY(30));
			_nextBtn.Visible				= true;
			_prevBtn.Visible				= true;
			_prevBtn.Enabled				= false;
			_nextBtn.Enabled				= true;
			// _hiRes selects the 48x48 images instead of the 24x24 ones.
			_nextBtn.Image					= BelveLio.Resources.MyResources.GetImage(_hiRes ? "IMG_Next_48x48" : "IMG_Next_24x24");
			_prevBtn.Image					= BelveLio.Resources.MyResources.GetImage(_hiRes ? "IMG_Prev_48x48_Disab" : "IMG_Prev_24x24_Disab");
			
			errorMessageLabel.Visible		= true;
			errorMessageLabel.Size			= new Size(dateFormatPane.Width, ScaleY(14));
			// Placed under the collection group, so it lines up with the first page.
			errorMessageLabel.Location		= new Point(_xPad, dataCollectionOptionsPane.Bottom + _yPad/3);

			this.Visible					= true;
		}

        /// <summary>
        /// Moves to the second, and last, page. Previous is enabled, next is disabled, their images
        /// are swapped to match, the first-page groups are hidden and the two format groups are
        /// shown.
        /// </summary>
        public override void NextButtonClickAction() {
			_prevBtn.Enabled			= true;    
			_prevBtn.Image				= BelveLio.Resources.MyResources.GetImage(_hiRes ? "IMG_Prev_48x48" : "IMG_Prev_24x24");
			_prevBtn.Invalidate();

			// next_btn
			_nextBtn.Enabled			= false;    
			_nextBtn.Image				= BelveLio.Resources.MyResources.GetImage(_hiRes ? "IMG_Next_48x48_Disab" : "IMG_Next_24x24_Disab");

			dataFilePane.Visible		= false;
			dataFileOptionsPane.Visible = false;
			dataCollectionOptionsPane.Visible	= false;
			timeFormatPane.Visible		= true;
			dateFormatPane.Visible		= true;
        }

        /// <summary>
        /// Mirrors NextButtonClickAction to return to the first page and restore the opening button
        /// states.
        /// </summary>
        public override void PreviousButtonClickAction() {
			// _prev__btn
			_prevBtn.Enabled			= false;
			_prevBtn.Image				= BelveLio.Resources.MyResources.GetImage(_hiRes ? "IMG_Prev_48x48_Disab" : "IMG_Prev_24x24_Disab");
			
			// next_btn
			_nextBtn.Enabled			= true;    
			_nextBtn.Image				= BelveLio.Resources.MyResources.GetImage(_hiRes ? "IMG_Next_48x48" : "IMG_Next_24x24");
			_nextBtn.Invalidate();

			dataFilePane.Visible		= true;
			dataFileOptionsPane.Visible = true;
			dataCollectionOptionsPane.Visible	= true;
			timeFormatPane.Visible		= false;
			dateFormatPane.Visible		= false;
		}

		private void collectAllDataRB_Click(object sender, EventArgs e) {
		}

        private void appendToFileRB_Click(object sender, EventArgs e) {
        }

        public override void setErrorMessage(string message) {
            errorMessageLabel.Text = message;
        }

        /// <summary>
        /// Both format groups are enabled first, so a later non-INVALID model undoes an earlier
        /// disable. LC1 shows the DIP switch warning. INVALID shows a not-set message and disables
        /// the format groups while keeping their checked choices. Any other model hides the
        /// warning.
        /// </summary>
        public override void setLoggerModel(DataLoggerModel.DataLoggerModels model) {
			timeFormatPane.Enabled = true;
			dateFormatPane.Enabled = true;
        	switch (model) {
        		case DataLoggerModel.DataLoggerModels.LC1:
				LC1warningMsg.Text			= "WARNING: Date and Time formats must match the formats dictated by LC-1 datalogger DIP switch settings.";
        		LC1warningMsg.Visible		= true;	// show warning
        			break;
				case DataLoggerModel.DataLoggerModels.INVALID:	// We are in no datalogger situation - take settings from workspace, but disable pane choices
				LC1warningMsg.Visible		= true;	// show warning
				LC1warningMsg.Text			= "Datalogger Model not set yet!";
				timeFormatPane.Enabled		= false;
				dateFormatPane.Enabled		= false;
					break;
        		default:
        			LC1warningMsg.Visible	= false;
        			break;
        	}
        }

		/// <summary>
		/// Create-then-append is returned whenever neither of the first two buttons is checked,
		/// including when no button is checked.
		/// </summary>
		public DataFileMode.Type getDataFileMode() {
			if (appendToFileRB.Checked) {
				return DataFileMode.Type.APPEND_TO_THE_END;
			} else if (writeToNewFileRB.Checked) {
				return DataFileMode.Type.WRITE_TO_NEW_FILE;
			} else {
				return DataFileMode.Type.CREATE_NEW_FILE_THEN_APPEND;
			}
		}

		/// <summary>
		/// NEW_DATA is returned whenever All data is not checked.
		/// </summary>
		public  DataCollection.Type getDataCollectionType() {
			if (collectAllDataRB.Checked) {
				return DataCollection.Type.ALL_DATA;
			}
			else {
				return DataCollection.Type.NEW_DATA;
			}
		}

		public bool isWriteFileHeadersEnabled() {
			return writeFileHeadersCheckBox.Checked;
		}

		public DateFormat.Type getDateFormat() {
			if (dateFormatJulianRB.Checked) {
				return DateFormat.Type.DATE_FORMAT_JULIAN;
			}
			else {
				return DateFormat.Type.DATE_FORMAT_MMDD;
			}
		}

		public TimeFormat.Type getTimeFormat() {
			if (timeFormat0RB.Checked) {
				return TimeFormat.Type.HOUR_MINUTE;
			}
			else {
				return TimeFormat.Type.HOUR_DOT_MINUTE;
			}
		}





        public override void UpdateSettings() {
        }
    }
}
