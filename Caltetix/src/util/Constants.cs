/*
 * Collects shared constants for the logging application: communication parameter indices, firmware
 * revision thresholds for the LC2, LC2xN and LC3 loggers, time and battery-voltage figures, file
 * names, user-facing message and label text, XML export tag names, fonts and the characters banned
 * in names. It also holds OutputFormatsPane, a settings pane in a separate namespace with
 * radio-button groups for output time format, date format and date separator. Its constructor
 * presets each group from a data logger configuration, or from fixed defaults when that
 * configuration is null, and its getters map the checked button back to the matching enum value.
 */
using System.Drawing;
using System;
using System.IO;
using System.Data.SqlTypes;
using System.Windows.Forms;

namespace Caltetix.util {
    /// <summary>
    /// Each const here is copied into calling code when that code is compiled, so a changed value
    /// takes effect only after that code is rebuilt; the static Font and char[] fields are instead
    /// read at run time.
    /// </summary>
    public static class Constants {

        //
        // Communication parameters (query device via LogView):
        //

        public const int BAUD = 0;
        /// <summary>
        /// Together with BAUD these are 0 to 3 in order, one distinct value per communication
        /// parameter; giving two of them the same number would make them indistinguishable wherever
        /// they are compared or used as positions.
        /// </summary>
        public const int DBITS = 1;
        public const int CHAR_DLY = 2;
        public const int LINE_DLY = 3;

        //LC2 version information:
        public const int LC2_BAUD_CHNG_MAJ_REV = 5;   //LC2 rev 5.0 supports non-57K baudrate
        /// <summary>
        /// Each revision is split into a major and a minor int, so a threshold test has to compare
        /// majors before minors: 4.9 is below 5.0 even though its minor 9 exceeds 0, while 5.0 and
        /// 5.1 meet it.
        /// </summary>
        public const int LC2_BAUD_CHNG_MIN_REV = 0;

        //LC2xN version information
        public const int LC2XN_BAUD_CHNG_MAJ_REV = 3; //MAJ revision dictates LC2xN
        public const int LC2XN_BAUD_CHNG_MIN_REV = 0; //MIN revision could have 57K or non-57K baud

        //LC3 version information
        public const int LC3_MAJOR_REV = 1;
        /// <summary>
        /// The LC3 pair forms revision 1.0 in the same major-then-minor split.
        /// </summary>
        public const int LC3_MINOR_REV = 0;

        // Version checking when using R0 - R1 transactions
        public const int LC2_R1_MINUS_R0_CHNG_MAJ_REV = 5;  //Rev 5.2 supports R1-R0 transactions
        /// <summary>
        /// With the line above, this is revision 5.2: an LC2 at 5.1 falls short, while 5.2 or 6.0
        /// qualifies.
        /// </summary>
        public const int LC2_R1_MINUS_R0_CHNG_MIN_REV = 2;

        public const int LC2XN_R1_MINUS_R0_CHNG_MAJ_REV = 3; //Rev 3.1 supports R1-R0 transactions
        public const int LC2XN_R1_MINUS_R0_CHNG_MIN_REV = 1;

        /// <summary>
        /// This pair is an inclusive upper bound, the reverse of the thresholds above: 1.4 and 1.5
        /// qualify, 1.6 and 2.0 do not.
        /// </summary>
        public const int LC2XN_57K_CUTOFF_MAJOR_REV = 1; // LC2xN support 57K transactions for versions
        public const int LC2XN_57K_CUTOFF_MINOR_REV = 5; //  less or equal to 1.5

        /// <summary>
        /// Evaluates to 86,400,000, which fits in an int, but int arithmetic with it overflows past
        /// 24 days: 25 × 86,400,000 = 2,160,000,000 exceeds int.MaxValue of 2,147,483,647.
        /// </summary>
        public const int MILLISECS_PER_DAY = 24 * 60 * 60 * 1000;
        /// <summary>
        /// The product is computed as the int 3,600,000 and stored as a double, so dividing
        /// milliseconds by it yields fractional hours, e.g. 5,400,000 / 3,600,000 = 1.5.
        /// </summary>
        public const double MILLISECS_PER_HOUR = 60 * 60 * 1000;

        //In volts:
        public const double LITHIUM_MAX_VOLTS = 3.2;
        /// <summary>
        /// The limits descend from the 3.2 V maximum to the mid band's 2.8 V top and 2.5 V bottom,
        /// so a 2.6 V reading lies inside the mid band.
        /// </summary>
        public const double LITHIUM_MIDBAND_HI_VOLTS = 2.8;
        public const double LITHIUM_MIDBAND_LOW_VOLTS = 2.5;

        /// <summary>
        /// These are bare file names with no folder. Used as is, they resolve against the process
        /// working directory, so callers must combine them with a folder to target a specific one.
        /// </summary>
        public const string LOGVIEW_CONFIG_FILE = "logViewConfig.xml";
        public const string LOGVIEW_CONVERSIONS_FILE = "logViewConversions.xml";
        public const string TEMP_DATA_COLLECTION_FILE = "tempDataCollection.dat";

        public const string APPLICATION_TITLE = "Caltetix LogView";

        /// <summary>
        /// These are lower-case keys, and ordinary string equality is case-sensitive, so "Julian"
        /// or "GREGORIAN" would not match them.
        /// </summary>
        public const string JULIAN_DATE = "julian";
        public const string GREGORIAN_DATE = "gregorian";

        /// <summary>
        /// The separators are strings, not chars, so they can be concatenated or passed to string
        /// methods directly; CHAR_TAB is a single tab character.
        /// </summary>
        public const string CHAR_DASH = "-";
        public const string CHAR_COMMA = ",";
        public const string CHAR_SEMI_COLON = ";";
        public const string CHAR_TAB = "\t";

        public const string DASHES = "---";

        //message strings:

        public const string MSG_COMMA = "Comma";

        public const string MSG_WRKSPC_TITLE_FOLDER = "Select Workspace Folder";
        public const string MSG_WRKSPC_TITLE_NAME = "Select Workspace Name";

        public const string MSG_WRKSPC_LINE1_FOLDER = "LogView stores your projects in a folder called a workspace."; 
        public const string MSG_WRKSPC_LINE2_FOLDER = "Choose a workspace folder for this session.";

        public const string MSG_NO_WORKSPACES_LINE1 = "An initial folder called a workspace must be created to store projects and data in.";
        public const string MSG_NO_WORKSPACES_LINE2 = "Enter a workspace folder or use the Browse button [...] to navigate to or create a new folder.";

        public const string MSG_WORKSPACES_INIT_LINE1 = "Enter a unique, descriptive, name for the initial workspace.";
        public const string MSG_WORKSPACES_INIT_LINE2 = "After pressing \"Select\", you'll be asked to specify a location for your new workspace.";

        public const string MSG_WRKSPC_LINE2_NAME = "Select the workspace to switch to from the list of names below (or enter a new name):";

        public const string MSG_SELECT_PROJECT_NAME = "Select the project (or enter a new name) where the new datalogger will be imported to:";
        public const string MSG_SELECT_PROJECT_EXPORT = "Select the project to be exported:";

        public const string MSG_WRKSPC_LINE2_NEW_NAME = "Choose a name for this new workspace.";

        /// <summary>
        /// The \n escapes split the warning into lines when it is displayed, and the text ends with
        /// a newline followed by a space.
        /// </summary>
        public const string MSG_WARN_MEMORY_RESET = "Memory reset will result in the loss of all stored data.\nDo you want to continue?\n ";
        public const string MSG_MEM_RST_WARN_DLG_TITLE = "Memory reset warning";

        public const string MSG_STATUS_LOGGING_STARTED = "Logging started";
        public const string MSG_STATUS_LOGGING_STOPPED = "Logging stopped";
        public const string MSG_STATUS_LOGGING_UNKNOWN = "";

        public const string MSG_STATUS_MONITORING_STARTED = "Monitoring started";
        public const string MSG_STATUS_MONITORING_STOPPED = "Monitoring stopped";
        public const string MSG_STATUS_UPLOADING = "Uploading settings...";

        public const string MSG_STATUS_CONNECTING = "Connecting...";
        public const string MSG_STATUS_CONNECTED = "Connected";
        public const string MSG_STATUS_DISCONNECTING = "Disconnecting...";
        public const string MSG_STATUS_DISCONNECTED = "Disconnected";

        public const string MSG_STATUS_COLLECTING = "Collecting...";

        public const string MSG_STATUS_NOT_YET = "Not Started Yet";
        public const string MSG_STATUS_WAITING = "Waiting to Start";
        public const string MSG_STATUS_ERROR = "Error. See log.";
        public const string MSG_STATUS_EXPORTING = "Exporting...";
        public const string MSG_STATUS_FINISHED = "Finished";

        /// <summary>
        /// Composite format with one placeholder: string.Format(MSG_FORMAT_COLLECTION_ERROR,
        /// "Site7") gives "Collection/export Site7 failed", while passing no argument throws
        /// FormatException.
        /// </summary>
        public const string MSG_FORMAT_COLLECTION_ERROR = "Collection/export {0} failed";

        /// <summary>
        /// The value is lower case, so an exact comparison would not match "NaN", the text
        /// double.NaN.ToString() gives under the invariant culture.
        /// </summary>
        public const string NAN_VALUE = "nan";

        // Batch XML Export tags
        public const string META_DATA_HDR = "METADATA";

        /// <summary>
        /// XML element names are case-sensitive, so the export writer and any reader must use these
        /// exact spellings.
        /// </summary>
        public const string WORKSPACE = "Workspace";
        public const string PROJECT = "Project";
        public const string NETWORK = "Network";
        public const string DATALOGGER = "Datalogger";
        public const string SENSOR = "Sensor";
        
        //Label catalogs
        public struct SensorTypes
        {
            /// <summary>
            /// These structs only group constants; members are reached through the type, e.g.
            /// Constants.SensorTypes.UnitConvert, and no instance is needed.
            /// </summary>
            public const string General = "General Info";
            public const string UnitConvert = "Unit Conversion";
            public const string TempCorrect = "Temperature Correction";
        }
        public struct LoggerTypes
        {
            /// <summary>
            /// This has the same text as SensorTypes.General, so the label alone does not tell the
            /// two catalogs apart.
            /// </summary>
            public const string General = "General Info";
            public const string MemFormat = "Memory Format";
            public const string Intervals = "Intervals";
            public const string Connection = "Connection";
            public const string DataCollect = "Data Collection";
        }

        public const string STR_SelectFile2View = "Select File to View:";
        public const string STR_File_corruption = "File corruption";

        /// <summary>
        /// The values default to Portrait = 0 and Landscape = 1, so reordering them changes any
        /// stored or cast integer.
        /// </summary>
        public enum Orient
        {
            Portrait, Landscape
        }

        /// <summary>
        /// Sizes are in points, this constructor's default unit: 10, 14 bold, 12 and 18. These four
        /// Font objects are created once when Constants is first used and then shared, so disposing
        /// one would affect every control still drawing with it.
        /// </summary>
        public static Font FONT_SMALL_BUTTON = new Font("Tahoma", 10, FontStyle.Regular);
        public static Font FONT_SMAL_LABEL = new Font("Tahoma", 14, FontStyle.Bold);
        public static Font FONT_Normal = new Font("Tahoma", 12, FontStyle.Regular);
        public static Font FONT_MEDIUM_LABEL = new Font("Tahoma", 18, FontStyle.Regular);

        /// <summary>
        /// Characters rejected in user-entered names (kept in BelveLio.utils.Constants, which the
        /// BelveLio dialogs use as well).
        /// </summary>
        public static char[] VERBOTEN_CHARS = BelveLio.utils.Constants.VERBOTEN_CHARS;

    }//end of class Constants
}//end of namespace Caltetix.util

namespace Caltetix.Settings.Datalogger {

    /// <summary>
    /// The pane's radio groups are preset once in the constructor and read back through
    /// getOutputDateFormat and getOutputTimeFormat.
    /// </summary>
    public class OutputFormatsPane : BelveLio.Settings.DialogPane {

        /// <summary>
        /// These are captions only: the patterns in parentheses describe formats to the user, and
        /// the pane itself formats no dates.
        /// </summary>
        private static string TIME_FORMAT_0 = "Time format hhmm";
        private static string TIME_FORMAT_1 = "Time format hh,mm";
        private static string TIME_FORMAT_2 = "Time format hh:mm";
        private static string DATE_FORMAT_JULIAN = "Julian date format";
        private static string DATE_FORMAT_MMDD = "Month-Day date format (mm/dd/yyyy)";
        private static string DATE_FORMAT_DDMM = "Day-Month date format (dd/mm/yyyy)";
        private static string DATE_FORMAT_ISO = "ISO date format (yyyy-mm-dd)";
        private static string DATE_SEPARATOR_DASH = "Dash (mm-dd-yyyy)";
        private static string DATE_SEPARATOR_SLASH = "Slash (mm/dd/yyyy)";
        private static string DATE_SEPARATOR_DOT = "Dot (mm.dd.yyyy)";

        /// <summary>
        /// May be null; when it is, the defaults are HOUR_MINUTE, DATE_FORMAT_MMDD and SLASH.
        /// </summary>
        private JallaNix.Workspace.Configuration.DataLoggerConfig dataLoggerConfig = null;

        /// <summary>
        /// Windows Forms radio buttons that share a parent container uncheck each other
        /// automatically, which is why each group is placed in its own Panel below.
        /// </summary>
        private RadioButton timeFormat0RB = new RadioButton();
        private RadioButton timeFormat1RB = new RadioButton();
        private RadioButton timeFormat2RB = new RadioButton();

        private RadioButton dateFormatJulianRB = new RadioButton();
        private RadioButton dateFormatMMDDRB = new RadioButton();
        private RadioButton dateFormatDDMMRB = new RadioButton();
        private RadioButton dateFormatISORB = new RadioButton();
        private RadioButton dateSeparatorDashRB = new RadioButton();
        private RadioButton dateSeparatorSlashRB = new RadioButton();
        private RadioButton dateSeparatorDotRB = new RadioButton();

        /// <summary>
        /// The config only decides which buttons start checked. A null config checks hhmm,
        /// mm/dd/yyyy and slash; a config whose value matches no button in a group leaves that
        /// group unchecked, and the getters then fall back to their last branch.
        /// </summary>
        public OutputFormatsPane(JallaNix.Workspace.Configuration.DataLoggerConfig dataLoggerConfig) {
            this.dataLoggerConfig = dataLoggerConfig;
            
            this.Size=new System.Drawing.Size(580,295);
            timeFormat0RB.Text = TIME_FORMAT_0;
            timeFormat1RB.Text = TIME_FORMAT_1;
            timeFormat2RB.Text = TIME_FORMAT_2;

            dateFormatJulianRB.Text = DATE_FORMAT_JULIAN;
            dateFormatMMDDRB.Text = DATE_FORMAT_MMDD;
            dateFormatDDMMRB.Text = DATE_FORMAT_DDMM;
            dateFormatISORB.Text = DATE_FORMAT_ISO;
            dateSeparatorDashRB.Text = DATE_SEPARATOR_DASH ;
            dateSeparatorSlashRB.Text = DATE_SEPARATOR_SLASH;
            dateSeparatorDotRB.Text = DATE_SEPARATOR_DOT;


            //Time format {0,1,2}:
            timeFormat0RB.Checked = dataLoggerConfig == null ||
                dataLoggerConfig.OutputTimeFormat == JallaNix.Workspace.Conversions.TimeFormat.Type.HOUR_MINUTE;
            // The && short-circuit keeps these tests from dereferencing a null config; for
            // example, a config of STANDARD_TIME leaves only timeFormat2RB checked.
            timeFormat1RB.Checked = dataLoggerConfig != null &&
                dataLoggerConfig.OutputTimeFormat == JallaNix.Workspace.Conversions.TimeFormat.Type.HOUR_DOT_MINUTE;
            timeFormat2RB.Checked = dataLoggerConfig != null &&
                dataLoggerConfig.OutputTimeFormat == JallaNix.Workspace.Conversions.TimeFormat.Type.STANDARD_TIME;
            // The time group sits at y 110, below the date group that spans y 0 to 100; its
            // buttons are 30 pixels apart, against 25 in the date group.
            Panel timeFormatPanel = new Panel();
            timeFormatPanel.Size = new System.Drawing.Size(250, 125);
            timeFormatPanel.Location = new System.Drawing.Point(0, 110);
            timeFormat0RB.Location = new System.Drawing.Point(0, 0);
            timeFormat1RB.Location = new System.Drawing.Point(0, 30);
            timeFormat2RB.Location = new System.Drawing.Point(0, 60);
            timeFormatPanel.Controls.Add(this.timeFormat0RB);
            timeFormatPanel.Controls.Add(this.timeFormat1RB);
            timeFormatPanel.Controls.Add(this.timeFormat2RB);

            dateFormatJulianRB.Checked = dataLoggerConfig != null &&
                dataLoggerConfig.OutputDateFormat == JallaNix.Workspace.Conversions.DateFormat.Type.DATE_FORMAT_JULIAN;
            dateFormatMMDDRB.Checked = dataLoggerConfig == null || 
                dataLoggerConfig.OutputDateFormat == JallaNix.Workspace.Conversions.DateFormat.Type.DATE_FORMAT_MMDD;
            dateFormatDDMMRB.Checked = dataLoggerConfig != null 
                && dataLoggerConfig.OutputDateFormat == JallaNix.Workspace.Conversions.DateFormat.Type.EUR_STYLE;
            dateFormatISORB.Checked = dataLoggerConfig != null 
                && dataLoggerConfig.OutputDateFormat == JallaNix.Workspace.Conversions.DateFormat.Type.YEAR_DASH_MONTH_DASH_DAY;
            Panel dateFormatPanel = new Panel();
            dateFormatPanel.Size = new System.Drawing.Size(250, 100);            
            dateFormatPanel.Location = new System.Drawing.Point(0, 0);
            dateFormatJulianRB.Location = new System.Drawing.Point(0, 0);
            dateFormatMMDDRB.Location = new System.Drawing.Point(0, 25);
            dateFormatDDMMRB.Location = new System.Drawing.Point(0, 50);
            dateFormatISORB.Location = new System.Drawing.Point(0, 75);
            dateFormatPanel.Controls.Add(this.dateFormatJulianRB);
            dateFormatPanel.Controls.Add(this.dateFormatMMDDRB);
            dateFormatPanel.Controls.Add(this.dateFormatDDMMRB);
            dateFormatPanel.Controls.Add(this.dateFormatISORB);
  
            // The separator buttons get a container of their own, so checking one does not clear
            // the date-format choice.
            Panel dateSeparatorPanel = new Panel();
            dateSeparatorPanel.Size = new System.Drawing.Size(250, 100);
            dateSeparatorPanel.Controls.Add(this.dateSeparatorSlashRB);
            dateSeparatorPanel.Controls.Add(this.dateSeparatorDashRB);
            dateSeparatorPanel.Controls.Add(this.dateSeparatorDotRB);
            
            // Slash is the separator's null default; a DASH or DOT config checks only its own
            // button.
            dateSeparatorSlashRB.Checked = dataLoggerConfig == null 
                || dataLoggerConfig.OutputDateSeparator == JallaNix.Workspace.Models.DateSeparator.Type.SLASH;
            dateSeparatorDashRB.Checked = dataLoggerConfig != null 
                && dataLoggerConfig.OutputDateSeparator == JallaNix.Workspace.Models.DateSeparator.Type.DASH;
            dateSeparatorDotRB.Checked = dataLoggerConfig != null 
                && dataLoggerConfig.OutputDateSeparator == JallaNix.Workspace.Models.DateSeparator.Type.DOT;

            // A height of 290 fits both groups, since the time panel ends at y 110 + 125 = 235.
            Panel mainPanel = new Panel();
            mainPanel.Size = new System.Drawing.Size(250, 290);
            mainPanel.Controls.Add(dateFormatPanel);
            mainPanel.Controls.Add(timeFormatPanel);

            base.Controls.Add(mainPanel);
            // errorMessageLabel is inherited from the base pane and is the label that
            // setErrorMessage writes to.
            base.Controls.Add(this.errorMessageLabel);
            base.Visible = true;
        }

        public override void setErrorMessage(string message) {
            this.errorMessageLabel.Text = message;
        }

        public override void NextButtonClickAction() {

        }

        public override void PreviousButtonClickAction() {

        }

        /// <summary>
        /// Returns YEAR_DASH_MONTH_DASH_DAY whenever none of the first three buttons is checked.
        /// </summary>
        public JallaNix.Workspace.Conversions.DateFormat.Type getOutputDateFormat() {
            // The tests run in a fixed order and the first checked button wins; with a config of
            // EUR_STYLE only the dd/mm button is checked, so this returns at the third test.
            if (dateFormatJulianRB.Checked) {
                return JallaNix.Workspace.Conversions.DateFormat.Type.DATE_FORMAT_JULIAN;
            } else if (dateFormatMMDDRB.Checked) {
                return JallaNix.Workspace.Conversions.DateFormat.Type.DATE_FORMAT_MMDD;
            } else if (dateFormatDDMMRB.Checked) {
                return JallaNix.Workspace.Conversions.DateFormat.Type.EUR_STYLE;
            } else {
                return JallaNix.Workspace.Conversions.DateFormat.Type.YEAR_DASH_MONTH_DASH_DAY;
            }
        }

        /// <summary>
        /// Returns STANDARD_TIME whenever neither of the first two buttons is checked.
        /// </summary>
        public JallaNix.Workspace.Conversions.TimeFormat.Type getOutputTimeFormat() {
            // This uses the same first-checked-wins order as the date getter; a null config checks
            // timeFormat0RB, so this returns HOUR_MINUTE.
            if (timeFormat0RB.Checked) {
                return JallaNix.Workspace.Conversions.TimeFormat.Type.HOUR_MINUTE;
            } else if (timeFormat1RB.Checked) {
                return JallaNix.Workspace.Conversions.TimeFormat.Type.HOUR_DOT_MINUTE;
            } else {
                return JallaNix.Workspace.Conversions.TimeFormat.Type.STANDARD_TIME;
            }
        }

        public JallaNix.Workspace.Models.DateSeparator.Type getDateSeparator() {
            return JallaNix.Workspace.Models.DateSeparator.Type.SLASH;
        }

        public override void setLoggerModel(JallaNix.Workspace.Models.DataLoggerModel.DataLoggerModels model) {
        }

        public override void UpdateSettings() {
        }
    }//end of class OutputFormatsPane : DialogPane

}//end of namespace Caltetix.settings.datalogger.
