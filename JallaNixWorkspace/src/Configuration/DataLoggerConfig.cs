/*
 * Keeps a data logger's settings in memory and maps them to and from an XML configuration file,
 * along with the list of sensor configurations that belong to the logger. The private constructor
 * reads every setting from a loaded Xmlconfig. Parse failures become defaults, and the sensors are
 * then loaded from their own files under the logger's folder. setProperties writes the fields back
 * to the same keys, and save and saveAsNewConfiguration persist them. save also rewrites the
 * sensor id list and saves each sensor. Objects built from an id alone have no backing
 * configuration until saveAsNewConfiguration creates one, and the sensor-writing methods and save
 * depend on it.
 */
using JallaNix.Workspace.Conversions;
using JallaNix.Workspace.Models;
using JallaNix.XMLConfiguration;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace JallaNix.Workspace.Configuration
{
    /// <summary>
    /// Each instance holds one logger's settings and its own Xmlconfig handle; the static tables
    /// near the end give per-model limits that LoadSensors and callers use.
    /// </summary>
    public class DataLoggerConfig : ProjectChildConfig
    {
        /// <summary>
        /// These schedule keys are stored in the same configuration file as the other settings; the
        /// load constructor and setProperties must use the same key for a value to survive a save
        /// and reload.
        /// </summary>
        private const string CFG_SCHEDULE_HOURS = "ScheduleHours";
        private const string CFG_SCHEDULE_MINUTES = "ScheduleMinutes";
        private const string CFG_SCHEDULE_REPEAT = "ScheduleRepeat";
        private const string CFG_SCHEDULE_REPEAT_INTERVAL = "SchedRepeatInterval";
        private const string CFG_SCHEDULE_ADDED = "ScheduleAdded";
        private const string CFG_SCHEDULE_EXPORT = "ScheduledExport";
        private const string CFG_PORT_TIMER_ENABLED = "portTimerEnabled";
        private const string CFG_PORT_ON_STATE_TIME = "portOnStateTime";
        private const string CFG_PORT_OFF_STATE_TIME = "portOffStateTime";
        /// <summary>
        /// Saved and restored like the other flags; nothing in this class changes it after loading.
        /// </summary>
        private const string CFG_SETTINGS_NEED_UPLOADING = "settingsNeedUploading";

        /// <summary>
        /// Leaves FullPath and the backing configuration unset, so save throws and addSensor cannot
        /// reach a configuration until saveAsNewConfiguration runs.
        /// </summary>
        public DataLoggerConfig(string id) : base(id, ConfigurationType.DATA_LOGGER)
        {
        }
        /// <summary>
        /// Normalises the folder path so that appending a sensor id or "data" yields a path inside
        /// that folder.
        /// </summary>
        public DataLoggerConfig(string id, string fullPath) : this(id)
        {
            // For example "loggers\LC1" becomes "loggers\LC1\", while "loggers\LC1\" is kept. An
            // empty string is left unchanged, because -1 from LastIndexOf equals Length - 1. A
            // null path throws.
            if (!(fullPath.LastIndexOf("\\") == fullPath.Length - 1))
                fullPath = fullPath + "\\";
            FullPath = fullPath;
        }
        /// <summary>
        /// The chain runs through the path constructor, so the folder read from the Xmlconfig also
        /// gets a trailing backslash before the settings are read.
        /// </summary>
        private DataLoggerConfig(Xmlconfig dataLoggerConfiguration) : this(dataLoggerConfiguration.Settings[CFG_ID].Value, GetFullPath(dataLoggerConfiguration))
        {
            this._dataLoggerConfiguration = dataLoggerConfiguration;
            Name = dataLoggerConfiguration.Settings[CFG_NAME].Value;
            Description = dataLoggerConfiguration.Settings[CFG_DESCRIPTION].Value;
            string stringValue = dataLoggerConfiguration.Settings[CFG_MODEL].Value;
            // The model must be set here, before LoadSensors runs, because LoadSensors trims the
            // sensor list to the model's channel count.
            this._model = DataLoggerModel.fromString(stringValue);
            isSingleIntervalEnabled = dataLoggerConfiguration.Settings[CFG_SINGLE_INTERVAL_ENABLED].BoolValue;
            this._intervalLength = dataLoggerConfiguration.Settings[CFG_SINGLE_INTERVAL].IntValue;
            DateCreated = dataLoggerConfiguration.Settings[CFG_CREATION_DATE].Value;
            isStartTimeEnabled = dataLoggerConfiguration.Settings[CFG_START_TIME_ENABLED].BoolValue;
            isStopTimeEnabled = dataLoggerConfiguration.Settings[CFG_STOP_TIME_ENABLED].BoolValue;
            this._stopTime = dataLoggerConfiguration.Settings[CFG_STOP_TIME].Value;
            this._startTime = dataLoggerConfiguration.Settings[CFG_START_TIME].Value;
            // Enum.Parse throws on an empty or unknown name, and the catch turns that into
            // APPEND_TO_THE_END instead of failing the whole load.
            try
            {
                stringValue = dataLoggerConfiguration.Settings[CFG_DATA_FILE_MODE].Value;
                this._dataFileMode = (DataFileMode.Type)Enum.Parse(typeof(DataFileMode.Type), stringValue, true);
            }
            catch (Exception exception)
            {
                this._dataFileMode = DataFileMode.Type.APPEND_TO_THE_END;
            }
            this._dataFileName = dataLoggerConfiguration.Settings[CFG_DATA_FILE_NAME].Value;
            try
            {
                stringValue = dataLoggerConfiguration.Settings[CFG_TIME_FORMAT].Value;
                // An empty value and an unparseable value both give HOUR_MINUTE. Parsing ignores
                // case, so "hour_minute" is accepted the same as "HOUR_MINUTE".
                TimeFormatType = (stringValue == "") ? TimeFormat.Type.HOUR_MINUTE : (TimeFormat.Type)Enum.Parse(typeof(TimeFormat.Type), stringValue, true);
            }
            catch (Exception e)
            {
                TimeFormatType = TimeFormat.Type.HOUR_MINUTE;
            }
            try
            {
                stringValue = dataLoggerConfiguration.Settings[CFG_DATE_FORMAT].Value;
                // The same empty-or-invalid fallback as the time format, here to the Julian date
                // format; the two output formats below follow the same pattern.
                DateFormatType = (stringValue == "") ? DateFormat.Type.DATE_FORMAT_JULIAN : (DateFormat.Type)Enum.Parse(typeof(DateFormat.Type), stringValue, true);
            }
            catch (Exception e)
            {
                DateFormatType = DateFormat.Type.DATE_FORMAT_JULIAN;
            }
            try
            {
                stringValue = dataLoggerConfiguration.Settings[CFG_OUTPUT_DATE_FORMAT].Value;
                OutputDateFormat = (stringValue == "") ? DateFormat.Type.DATE_FORMAT_JULIAN : (DateFormat.Type)Enum.Parse(typeof(DateFormat.Type), stringValue, true);
            }
            catch (Exception e)
            {
                OutputDateFormat = DateFormat.Type.DATE_FORMAT_JULIAN;
            }
            try
            {
                stringValue = dataLoggerConfiguration.Settings[CFG_OUTPUT_DATE_SEPARATOR].Value;
                OutputDateSeparator = (stringValue == "") ? DateSeparator.Type.SLASH : (DateSeparator.Type)Enum.Parse(typeof(DateSeparator.Type), stringValue, true);
            }
            catch (Exception e)
            {
                OutputDateSeparator = DateSeparator.Type.SLASH;
            }
            try
            {
                stringValue = dataLoggerConfiguration.Settings[CFG_OUTPUT_TIME_FORMAT].Value;
                OutputTimeFormat = (stringValue == "") ? TimeFormat.Type.HOUR_MINUTE : (TimeFormat.Type)Enum.Parse(typeof(TimeFormat.Type), stringValue, true);
            }
            catch (Exception e)
            {
                OutputTimeFormat = TimeFormat.Type.HOUR_MINUTE;
            }
            // This call has no try block around it, unlike the format fields above. An empty or
            // unknown connection type therefore propagates out of this constructor, and out of
            // createFromConfiguration.
            setConnType(dataLoggerConfiguration.Settings[CFG_CONN_TYPE].Value);
            this._connDirectPort = dataLoggerConfiguration.Settings[CFG_CONN_DIRECT_PORT].Value;
            // The argument handed to ValueToInt is the fallback for these numeric settings: 9600
            // for both baud rates, 0 for the network port and address, and 1 for the user
            // position.
            this._connDirectBaudRate = dataLoggerConfiguration.Settings[CFG_CONN_DIRECT_BAUDRATE].ValueToInt(9600);
            this._connModemPort = dataLoggerConfiguration.Settings[CFG_CONN_MODEM_PORT].Value;
            this._connModemBaudRate = dataLoggerConfiguration.Settings[CFG_CONN_MODEM_BAUDRATE].ValueToInt(9600);
            this._connModemNumber = dataLoggerConfiguration.Settings[CFG_CONN_MODEM_NUMBER].Value;
            this._connNetworkIp = dataLoggerConfiguration.Settings[CFG_CONN_NETWORK_IP].StringValue("127.0.0.1");
            this._connNetworkPort = dataLoggerConfiguration.Settings[CFG_CONN_NETWORK_PORT].ValueToInt(0);
            this._connNetworkGroupId = dataLoggerConfiguration.Settings[CFG_CONN_NETWORK_GROUP_ID].StringValue("");
            this._connNetworkAddress = dataLoggerConfiguration.Settings[CFG_CONN_NETWORK_ADDRESS].ValueToInt(0);
            this.isNetworkAddressEnabled = dataLoggerConfiguration.Settings[CFG_CONN_NETWORK_USE_ADDRESS].BoolValue;
            this.isNetworkAddressEnabledSet = dataLoggerConfiguration.Settings[CFG_CONN_NETWORK_USE_ADDRESS_SET].BoolValue;
            this._userPosition = dataLoggerConfiguration.Settings[CFG_USER_POSITION].ValueToInt(1);
            this._exportLocation = dataLoggerConfiguration.Settings[CFG_EXPORT_LOCATION].Value;
            this.isExportDateOrdinal = dataLoggerConfiguration.Settings[CFG_EXPORT_ORDINAL_DATE].BoolValue;
            // The export format falls back to "CSV" and the separator to the word "Comma", not to
            // a comma character.
            this._exportFileFormat = dataLoggerConfiguration.Settings[CFG_EXPORT_FILE_FORMAT].StringValue(CFG_EXPORT_FILE_FORMAT_CSV);
            this._exportSeparatorChar = dataLoggerConfiguration.Settings[CFG_EXPORT_SEPARACTOR_CHAR].StringValue(COMMA);
            this._exportMetaData = dataLoggerConfiguration.Settings[CFG_EXPORT_META_DATA].BoolValue;
            try
            {
                stringValue = dataLoggerConfiguration.Settings[CFG_TOTAL_READINGS].Value;
                // A value that TotalReadings.fromString cannot handle is caught and replaced with
                // RT_8000.
                this._totalReadings = TotalReadings.fromString(stringValue);
            }
            catch (Exception exception3)
            {
                this._totalReadings = TotalReadings.Type.RT_8000;
            }
            try
            {
                stringValue = dataLoggerConfiguration.Settings[CFG_DATA_COLLECTION_TYPE].Value;
                this._dataCollectionType = DataCollection.fromString(stringValue);
            }
            catch (Exception exception4)
            {
                this._dataCollectionType = DataCollection.Type.ALL_DATA;
            }
            this.isMemoryWrappingEnabled = dataLoggerConfiguration.Settings[CFG_MEMORY_WRAPPING].BoolValue;
            this.isWriteFileHeadersEnabled = dataLoggerConfiguration.Settings[CFG_FILE_HEADERS].BoolValue;
            OrdinalPosition = dataLoggerConfiguration.Settings[CFG_ORDINAL_POSITION].ValueToInt(0);
            this._lastCollectedDate = dataLoggerConfiguration.Settings[CFG_LAST_DATE_COLLECTED].Value;
            this._lastDataExportDate = dataLoggerConfiguration.Settings[CFG_LAST_DATA_EXPORT_DATE].Value;
            this._scheduleHours = dataLoggerConfiguration.Settings[CFG_SCHEDULE_HOURS].ValueToInt(12);
            this._scheduleMinutes = dataLoggerConfiguration.Settings[CFG_SCHEDULE_MINUTES].ValueToInt(0);
            this._scheduleRepeat = dataLoggerConfiguration.Settings[CFG_SCHEDULE_REPEAT].BoolValue;
            // The fallback for a loaded logger is 24, while objects built without a file start
            // with the field default of 0.
            this._scheduledRepeatInterval = dataLoggerConfiguration.Settings[CFG_SCHEDULE_REPEAT_INTERVAL].ValueToDouble(24);
            this._scheduleAdded = dataLoggerConfiguration.Settings[CFG_SCHEDULE_ADDED].BoolValue;
            this._scheduledExport = dataLoggerConfiguration.Settings[CFG_SCHEDULE_EXPORT].BoolValue;
            // The list is empty when this loop runs, so after loading it holds exactly six
            // intervals, read from keys suffixed 1 to 6, for example "logIntervalLength3". A
            // missing key gives length 0 or iteration count 0.
            int iterations = 0;
            int length = 0;
            for (int logIdx = 1; logIdx <= 6; ++logIdx)
            {
                length = dataLoggerConfiguration.Settings[CFG_LOG_INTERVAL_LENGTH + logIdx.ToString()].ValueToInt(0);
                iterations = dataLoggerConfiguration.Settings[CFG_LOG_INTERVAL_ITERATIONS + logIdx.ToString()].ValueToInt(0);
                this._logarithmicIntervals.Add(new LogarithmicInterval(length, iterations));
            }
            // Sensors are loaded after every logger setting, so the model is known when the list
            // is trimmed.
            LoadSensors(dataLoggerConfiguration);
            _areSettingsNeedingUploading = dataLoggerConfiguration.Settings[CFG_SETTINGS_NEED_UPLOADING].BoolValue;
        }
        /// <summary>
        /// The fixed en-US culture keeps slashes and colons in the stored creation date whatever
        /// the machine's culture; 9:05 pm becomes "21:05:00" in the time part.
        /// </summary>
        public DataLoggerConfig(string id, string fullPath, DateTime dateTime) : this(id, fullPath)
        {
            DateCreated = dateTime.ToString("MM/dd/yyyy HH:mm:ss", CultureInfo.GetCultureInfo("en-US"));
        }

        /// <summary>
        /// These keys are shared by the load constructor, setProperties and the log interval loop,
        /// and changing one breaks reading of files written with the old key.
        /// </summary>
        static string CFG_SINGLE_INTERVAL = "singleInterval";
        static string CFG_SINGLE_INTERVAL_ENABLED = "useSingleInterval";
        static string CFG_DATA_FILE_MODE = "dataFileMode";
        static string CFG_DATA_FILE_NAME = "dataFileName";
        static string CFG_START_TIME = "startTime";
        static string CFG_START_TIME_ENABLED = "useStartTime";
        static string CFG_STOP_TIME = "stopTime";
        static string CFG_STOP_TIME_ENABLED = "useStopTime";
        /// <summary>
        /// Both prefixes get the slot number 1 to 6 appended, both when reading and when writing.
        /// </summary>
        static string CFG_LOG_INTERVAL_LENGTH = "logIntervalLength";
        static string CFG_LOG_INTERVAL_ITERATIONS = "logIntervalIteration";

        static string CFG_CONN_TYPE = "connType";
        static string CFG_CONN_DIRECT_PORT = "connDirectPort";
        static string CFG_CONN_DIRECT_BAUDRATE = "connDirectBaudRate";
        static string CFG_CONN_MODEM_PORT = "connModemPort";
        static string CFG_CONN_MODEM_BAUDRATE = "connModemBaudRate";
        static string CFG_CONN_MODEM_NUMBER = "connModemNumber";
        static string CFG_CONN_NETWORK_IP = "connNetworkIp";
        static string CFG_CONN_NETWORK_PORT = "connNetworkPort";
        static string CFG_CONN_NETWORK_GROUP_ID = "connNetworkGroupId";
        static string CFG_CONN_NETWORK_ADDRESS = "connNetworkAddress";
        static string CFG_CONN_NETWORK_USE_ADDRESS = "connNetworkUseAddress";
        static string CFG_CONN_NETWORK_USE_ADDRESS_SET = "connNetworkUseAddressSet";
        static string CFG_DATE_FORMAT = "dateFormat";
        static string CFG_TIME_FORMAT = "timeFormat";
        static string CFG_USER_POSITION = "userPosition";
        static string CFG_TOTAL_READINGS = "totalReadings";
        static string CFG_MEMORY_WRAPPING = "useMemoryWrapping";
        static string CFG_FILE_HEADERS = "useFileHeaders";
        static string CFG_EXPORT_SEPARACTOR_CHAR = "exportSeparatorCharacter";
        static string CFG_EXPORT_META_DATA = "exportMetaData";
        static string CFG_EXPORT_LOCATION = "exportLocation";
        static string CFG_EXPORT_ORDINAL_DATE = "exportOrdinalDate";
        static string CFG_DATA_COLLECTION_TYPE = "dataCollectionType";
        // data logger member variables
        private string _connNetworkGroupId;
        private int _connNetworkAddress;
        private string _exportLocation;
        /// <summary>
        /// INVALID stays in place unless a model is set or loaded; createFromConfiguration returns
        /// null for a logger whose model is still INVALID after loading.
        /// </summary>
        private DataLoggerModel.DataLoggerModels _model = DataLoggerModel.DataLoggerModels.INVALID;
        bool isSingleIntervalEnabled = false;
        /// <summary>
        /// -1 marks an interval length that was never set; a loaded logger takes whatever the file
        /// holds.
        /// </summary>
        private int _intervalLength = -1;
        bool isStartTimeEnabled = false;
        private string _startTime = "";
        bool isStopTimeEnabled = false;
        private string _stopTime = "";

        private ConnectionType _connType = ConnectionType.INVALID;
        private string _connDirectPort = null;
        private string _connModemPort = null;
        private int _connDirectBaudRate = 0;
        private int _connModemBaudRate = 0;
        private string _connModemNumber = null;
        private string _connNetworkIp = null;
        private int _connNetworkPort = 0;
        private Boolean isExportDateOrdinal = false;

        private static string CFG_LAST_DATE_COLLECTED = "lastCollectedDate";

        private static string CFG_OUTPUT_DATE_FORMAT = "outputDateFormat";
        private static string CFG_OUTPUT_DATE_SEPARATOR = "outputDateSeparator";
        private static string CFG_OUTPUT_TIME_FORMAT = "outputTimeFormat";
        private static string CFG_EXPORT_FILE_FORMAT = "exportFileFormat";
        public const string CFG_EXPORT_FILE_FORMAT_VDV = "VDV";
        public const string CFG_EXPORT_FILE_FORMAT_CSV = "CSV";
        public const string CFG_EXPORT_FILE_FORMAT_DAT = "DAT";
        public const string CFG_EXPORT_FILE_FORMAT_TXT = "TXT";
        public const string COMMA = "Comma";
        public const string SEMI_COLON = "Semicolon";
        public const string TAB = "Tab";
        private string _exportFileFormat = "";
        /// <summary>
        /// Unlike the load fallback, which is the word held in COMMA, this field default is a
        /// literal comma character; objects that are never loaded keep ",".
        /// </summary>
        private string _exportSeparatorChar = ",";
        private Boolean _exportMetaData = false;
        private static string CFG_LAST_DATA_EXPORT_DATE = "lastDataExportDate";

        private Boolean isNetworkAddressEnabled = false;
        private Boolean isNetworkAddressEnabledSet = false;
        private DateFormat.Type _dateFormat = DateFormat.Type.INVALID;
        private TimeFormat.Type _timeFormat = TimeFormat.Type.INVALID;
        private DateFormat.Type _outputDateFormat = DateFormat.Type.INVALID;
        private DateSeparator.Type _outputDateSeparator = DateSeparator.Type.INVALID;
        private TimeFormat.Type _outputTimeFormat = TimeFormat.Type.INVALID;
        private DataFileMode.Type _dataFileMode = DataFileMode.Type.APPEND_TO_THE_END;
        private string _dataFileName = null;
        private int _userPosition = 1;
        private TotalReadings.Type _totalReadings = TotalReadings.Type.RT_8000;
        private Boolean isMemoryWrappingEnabled = false;
        private Boolean isWriteFileHeadersEnabled = false;
        private DataCollection.Type _dataCollectionType = DataCollection.Type.ALL_DATA;
        /// <summary>
        /// The load constructor adds six entries here; setProperties writes one pair of keys for
        /// every entry the list holds.
        /// </summary>
        private List<LogarithmicInterval> _logarithmicIntervals = new List<LogarithmicInterval>();
        private List<SensorConfig> _sensorList = new List<SensorConfig>();
        /// <summary>
        /// Set only by the load constructor or by saveAsNewConfiguration; null otherwise, which is
        /// what save checks for.
        /// </summary>
        private Xmlconfig _dataLoggerConfiguration = null;
        string _lastCollectedDate = "";

        string _lastDataExportDate = "";
        // Schedule-based remote connections
        int _scheduleHours = 12;
        int _scheduleMinutes = 0;
        bool _scheduleRepeat = false;
        double _scheduledRepeatInterval = 0;
        bool _scheduleAdded = false;
        bool _scheduledExport = false;
        bool _areSettingsNeedingUploading = false;

        /// <summary>
        /// The method copies every field into the given configuration under the same keys the load
        /// constructor reads. It only updates the in-memory settings, and save or
        /// saveAsNewConfiguration writes the file.
        /// </summary>
        private void setProperties(Xmlconfig dataLoggerConfiguration)
        {
            try
            {
                dataLoggerConfiguration.Settings[CFG_ID].Value = Id;
                dataLoggerConfiguration.Settings[CFG_NAME].Value = Name;
                dataLoggerConfiguration.Settings[CFG_DESCRIPTION].Value = Description;
                dataLoggerConfiguration.Settings[CFG_MODEL].Value = _model.ToString();
                dataLoggerConfiguration.Settings[CFG_CREATION_DATE].Value = DateCreated;
                dataLoggerConfiguration.Settings[CFG_SINGLE_INTERVAL_ENABLED].BoolValue = isSingleIntervalEnabled;
                dataLoggerConfiguration.Settings[CFG_SINGLE_INTERVAL].IntValue = _intervalLength;
                dataLoggerConfiguration.Settings[CFG_START_TIME_ENABLED].BoolValue = isStartTimeEnabled;
                dataLoggerConfiguration.Settings[CFG_START_TIME].Value = _startTime;
                dataLoggerConfiguration.Settings[CFG_STOP_TIME_ENABLED].BoolValue = isStopTimeEnabled;
                dataLoggerConfiguration.Settings[CFG_STOP_TIME].Value = _stopTime;
                // Enum fields are stored by name, which the case-insensitive Enum.Parse calls in
                // the load constructor accept.
                dataLoggerConfiguration.Settings[CFG_TIME_FORMAT].Value = _timeFormat.ToString();
                dataLoggerConfiguration.Settings[CFG_DATE_FORMAT].Value = _dateFormat.ToString();
                dataLoggerConfiguration.Settings[CFG_DATA_FILE_MODE].Value = _dataFileMode.ToString();
                dataLoggerConfiguration.Settings[CFG_DATA_FILE_NAME].Value = _dataFileName;
                dataLoggerConfiguration.Settings[CFG_CONN_TYPE].Value = _connType.ToString();
                dataLoggerConfiguration.Settings[CFG_CONN_DIRECT_PORT].Value = _connDirectPort;
                dataLoggerConfiguration.Settings[CFG_CONN_DIRECT_BAUDRATE].IntValue = _connDirectBaudRate;
                dataLoggerConfiguration.Settings[CFG_CONN_MODEM_PORT].Value = _connModemPort;
                dataLoggerConfiguration.Settings[CFG_CONN_MODEM_BAUDRATE].IntValue = _connModemBaudRate;
                dataLoggerConfiguration.Settings[CFG_CONN_MODEM_NUMBER].Value = _connModemNumber;
                dataLoggerConfiguration.Settings[CFG_CONN_NETWORK_IP].Value = _connNetworkIp;
                dataLoggerConfiguration.Settings[CFG_CONN_NETWORK_PORT].IntValue = _connNetworkPort;
                dataLoggerConfiguration.Settings[CFG_CONN_NETWORK_GROUP_ID].Value = _connNetworkGroupId;
                dataLoggerConfiguration.Settings[CFG_CONN_NETWORK_ADDRESS].IntValue = _connNetworkAddress;
                dataLoggerConfiguration.Settings[CFG_CONN_NETWORK_USE_ADDRESS].BoolValue = isNetworkAddressEnabled;
                dataLoggerConfiguration.Settings[CFG_CONN_NETWORK_USE_ADDRESS_SET].BoolValue = isNetworkAddressEnabledSet;
                dataLoggerConfiguration.Settings[CFG_USER_POSITION].IntValue = _userPosition;
                // Stored through TotalReadings.getLoggerSetting and read back through
                // TotalReadings.fromString.
                dataLoggerConfiguration.Settings[CFG_TOTAL_READINGS].Value = TotalReadings.getLoggerSetting(_totalReadings);
                dataLoggerConfiguration.Settings[CFG_MEMORY_WRAPPING].BoolValue = isMemoryWrappingEnabled;
                dataLoggerConfiguration.Settings[CFG_FILE_HEADERS].BoolValue = isWriteFileHeadersEnabled;
                dataLoggerConfiguration.Settings[CFG_ORDINAL_POSITION].IntValue = OrdinalPosition;
                dataLoggerConfiguration.Settings[CFG_EXPORT_LOCATION].Value = _exportLocation;
                dataLoggerConfiguration.Settings[CFG_EXPORT_ORDINAL_DATE].BoolValue = isExportDateOrdinal;
                dataLoggerConfiguration.Settings[CFG_EXPORT_FILE_FORMAT].Value = _exportFileFormat;
                dataLoggerConfiguration.Settings[CFG_EXPORT_SEPARACTOR_CHAR].Value = _exportSeparatorChar;
                dataLoggerConfiguration.Settings[CFG_EXPORT_META_DATA].BoolValue = _exportMetaData;
                // The enum value is used as an index into DataCollection.Names, and the stored
                // text is read back through DataCollection.fromString.
                dataLoggerConfiguration.Settings[CFG_DATA_COLLECTION_TYPE].Value = DataCollection.Names[(int)_dataCollectionType];
                dataLoggerConfiguration.Settings[CFG_LAST_DATE_COLLECTED].Value = _lastCollectedDate;
                dataLoggerConfiguration.Settings[CFG_LAST_DATA_EXPORT_DATE].Value = _lastDataExportDate;
                dataLoggerConfiguration.Settings[CFG_OUTPUT_DATE_FORMAT].Value = _outputDateFormat.ToString();
                dataLoggerConfiguration.Settings[CFG_OUTPUT_DATE_SEPARATOR].Value = _outputDateSeparator.ToString();
                dataLoggerConfiguration.Settings[CFG_OUTPUT_TIME_FORMAT].Value = _outputTimeFormat.ToString();
                dataLoggerConfiguration.Settings[CFG_SCHEDULE_HOURS].IntValue = _scheduleHours;
                dataLoggerConfiguration.Settings[CFG_SCHEDULE_MINUTES].IntValue = _scheduleMinutes;
                dataLoggerConfiguration.Settings[CFG_SCHEDULE_REPEAT].BoolValue = _scheduleRepeat;
                dataLoggerConfiguration.Settings[CFG_SCHEDULE_REPEAT_INTERVAL].DoubleValue = _scheduledRepeatInterval;
                dataLoggerConfiguration.Settings[CFG_SCHEDULE_ADDED].BoolValue = _scheduleAdded;
                dataLoggerConfiguration.Settings[CFG_SCHEDULE_EXPORT].BoolValue = _scheduledExport;
                // Slots are numbered from 1 to match the load loop. A list longer than six writes
                // keys that the load constructor never reads.
                int logIdx = 1;
                foreach (LogarithmicInterval logarithmicInterval in _logarithmicIntervals)
                {
                    dataLoggerConfiguration.Settings[CFG_LOG_INTERVAL_LENGTH + logIdx].IntValue = logarithmicInterval.Length;
                    dataLoggerConfiguration.Settings[CFG_LOG_INTERVAL_ITERATIONS + logIdx].IntValue = logarithmicInterval.Iterations;
                    ++logIdx;
                }
                dataLoggerConfiguration.Settings[CFG_SETTINGS_NEED_UPLOADING].BoolValue = _areSettingsNeedingUploading;
            }
            catch (Exception e)
            {
                Log.Error("Error saving logger properties: ", e);
            }
        }

        /// <summary>
        /// The folder comes from the Xmlconfig itself; the constructor chain adds the trailing
        /// backslash.
        /// </summary>
        private static string GetFullPath(Xmlconfig dataLoggerConfiguration)
        {
            return dataLoggerConfiguration.GetPath();
        }

        // load existing sensor objects from disk
        private void LoadSensors(Xmlconfig loggerConfiguration)
        {
            // Each child named "sensor" carries an "id", and the sensor's files are expected in a
            // subfolder of that name under FullPath. For example, FullPath "loggers\LC1\" and id
            // "S2" give "loggers\LC1\S2".
            List<ConfigSetting> sensorSettingList = loggerConfiguration.Settings[CFG_SENSOR].GetNamedChildren("sensor");
            foreach (ConfigSetting currentSetting in sensorSettingList)
            {
                // find and create each child sensor using its Id
                string sensorId = ConfigUtils.GetConfigString(currentSetting, "id");

                // search for this sensor's config file on disk
                string configPathToSensor = FullPath + sensorId;
                // A sensor whose configuration cannot be created is skipped, so the list can be
                // shorter than the id list in the file.
                SensorConfig sensor = SensorConfig.createFromConfiguration(configPathToSensor);
                if (sensor != null)
                    _sensorList.Add(sensor);
            }

            // limit the number of sensors to what the datalogger supports
            int maxChannelCount = GetMaxChannelCount(Model);
            // For an LC3, with a limit of 2, and three loaded sensors, RemoveRange(2, 1) drops the
            // third. An INVALID model gives a limit of 0 and empties the list.
            if (_sensorList.Count > maxChannelCount)
            {
                // limit sensor list to max
                _sensorList.RemoveRange(maxChannelCount, _sensorList.Count - maxChannelCount);
            }
        }

        public int ConnDirectBaudRate
        {
            get => _connDirectBaudRate;
            set => _connDirectBaudRate = value;
        }

        public string ConnDirectPort
        {
            get => _connDirectPort;
            set => _connDirectPort = value;
        }

        public int ConnModemBaudRate
        {
            get => _connModemBaudRate;
            set => _connModemBaudRate = value;
        }

        public string ConnModemNumber
        {
            get => _connModemNumber;
            set => _connModemNumber = value;
        }

        public string ConnModemPort
        {
            get => _connModemPort;
            set => _connModemPort = value;
        }

        public int ConnNetworkAddress
        {
            get => _connNetworkAddress;
            set => _connNetworkAddress = value;
        }

        public string ConnNetworkGroupId
        {
            get => _connNetworkGroupId;
            set => _connNetworkGroupId = value;
        }

        public string ConnNetworkIp
        {
            get => _connNetworkIp;
            set => _connNetworkIp = value;
        }

        public int ConnNetworkPort
        {
            get => _connNetworkPort;
            set => _connNetworkPort = value;
        }

        public ConnectionType ConnType
        {
            get => _connType;
            set => _connType = value;
        }

        /// <summary>
        /// Built the same way as getDataPath: the logger folder plus "data" and the platform's
        /// separator.
        /// </summary>
        public string DataPath => FullPath + "data" + Path.DirectorySeparatorChar;

        public string ExportFileFormat
        {
            get => _exportFileFormat;
            set => _exportFileFormat = value;
        }

        public string ExportSeparatorChar
        {
            get => _exportSeparatorChar;
            set => _exportSeparatorChar = value;
        }

        public Boolean ExportMetaData
        {
            get => _exportMetaData;
            set => _exportMetaData = value;
        }

        public int IntervalLength
        {
            get => _intervalLength;
            set => _intervalLength = value;
        }

        public Boolean IsExportDateOrdinal
        {
            get => isExportDateOrdinal;
            set => isExportDateOrdinal = value;
        }

        public Boolean IsNetworkAddressEnabled
        {
            get => isNetworkAddressEnabled;
            set => isNetworkAddressEnabled = value;
        }

        public Boolean IsNetworkAddressEnabledSet
        {
            get => isNetworkAddressEnabledSet;
            set => isNetworkAddressEnabledSet = value;
        }

        public Boolean IsStartTimeEnabled
        {
            get => isStartTimeEnabled;
            set => isStartTimeEnabled = value;
        }

        public Boolean IsStopTimeEnabled
        {
            get => isStopTimeEnabled;
            set => isStopTimeEnabled = value;
        }

        public Boolean IsSingleIntervalEnabled
        {
            get => isSingleIntervalEnabled;
            set => isSingleIntervalEnabled = value;
        }

        public Boolean IsWriteFileHeadersEnabled
        {
            get => isWriteFileHeadersEnabled;
            set => isWriteFileHeadersEnabled = value;
        }

        public Boolean IsMemoryWrappingEnabled
        {
            get => isMemoryWrappingEnabled;
            set => isMemoryWrappingEnabled = value;
        }

        public string LastDataExportDate
        {
            get => _lastDataExportDate;
            set => _lastDataExportDate = value;
        }

        /// <summary>
        /// The setter copies the given list into a new one, so later changes to the caller's list
        /// do not reach this object. The intervals themselves are shared, and a null value throws.
        /// </summary>
        public List<LogarithmicInterval> LogarithmicIntervals
        {
            get => _logarithmicIntervals;
            set => _logarithmicIntervals = new List<LogarithmicInterval>(value);
        }

        public DataLoggerModel.DataLoggerModels Model
        {
            get => _model;
            set => _model = value;
        }

        public string StartTime
        {
            get => _startTime;
            set => _startTime = value;
        }

        public string StopTime
        {
            get => _stopTime;
            set => _stopTime = value;
        }

        public DateFormat.Type DateFormatType
        {
            get => _dateFormat;
            set => _dateFormat = value;
        }

        public TimeFormat.Type TimeFormatType
        {
            get => _timeFormat;
            set => _timeFormat = value;
        }

        public DateFormat.Type OutputDateFormat
        {
            get => _outputDateFormat;
            set => _outputDateFormat = value;
        }

        public DateSeparator.Type OutputDateSeparator
        {
            get => _outputDateSeparator;
            set => _outputDateSeparator = value;
        }

        public TimeFormat.Type OutputTimeFormat
        {
            get => _outputTimeFormat;
            set => _outputTimeFormat = value;
        }

        public DataFileMode.Type DataFileModeType
        {
            get => _dataFileMode;
            set => _dataFileMode = value;
        }

        public string DataFileName
        {
            get => _dataFileName;
            set => _dataFileName = value;
        }

        public int UserPosition
        {
            get => _userPosition;
            set => _userPosition = value;
        }

        public TotalReadings.Type TotalReadingsType
        {
            get => _totalReadings;
            set => _totalReadings = value;
        }

        public string ExportLocation
        {
            get => _exportLocation;
            set => _exportLocation = value;
        }

        public DataCollection.Type DataCollectionType
        {
            get => _dataCollectionType;
            set => _dataCollectionType = value;
        }

        /// <summary>
        /// Unlike LogarithmicIntervals, this setter keeps the caller's list itself, so both sides
        /// see later changes.
        /// </summary>
        public List<SensorConfig> SensorList
        {
            get => _sensorList;
            set => _sensorList = value;
        }

        public string LastCollectedDate
        {
            get => _lastCollectedDate;
            set => _lastCollectedDate = value;
        }

        /// <summary>
        /// Read-only views; the schedule changes only through SetSchedule or loading.
        /// </summary>
        public int ScheduleHours => _scheduleHours;
        public int ScheduleMinutes => _scheduleMinutes;
        public double ScheduleRepeatInterval => _scheduledRepeatInterval;
        public bool ScheduleRepeat => _scheduleRepeat;
        public bool ScheduleAdded => _scheduleAdded;

        public bool ScheduledExport
        {
            get => _scheduledExport;
            set => _scheduledExport = value;
        }

        /// <summary>
        /// With resetList true, both the in-memory list and the sensor id entries in the
        /// configuration are cleared first. The given sensor then becomes the only one recorded.
        /// </summary>
        public void AddSensor(SensorConfig sensor, Boolean resetList)
        {
            if (resetList)
            {
                _sensorList.Clear();
                _dataLoggerConfiguration.Settings["sensors"].RemoveChildren();
            }

            addSensor(sensor);
        }

        /// <summary>
        /// The method saves the sensor's own configuration in a subfolder named by its id. It then
        /// adds the sensor to the list, appends its id to the logger configuration and commits that
        /// change. A null or empty id throws before anything is written.
        /// </summary>
        public void addSensor(SensorConfig sensor)
        {
            if (null == sensor.Id || sensor.Id.Length == 0)
            {
                throw new Exception("Invalid sensor ID: " + sensor.Id);
            }

            string newSensorConfigPath = FullPath + sensor.Id;
            sensor.saveAsNewConfiguration(newSensorConfigPath);
            _sensorList.Add(sensor);

            ConfigSetting parentSetting;
            // Each call on the "sensor##" path yields the entry that receives this sensor's id.
            // save uses the same pattern when it rebuilds the list.
            parentSetting = _dataLoggerConfiguration.Settings["sensors/sensor##"];

            parentSetting["id"].Value = sensor.Id;

            try
            {
                // A failed commit is only logged; the sensor stays in the list and its own files
                // have already been saved.
                _dataLoggerConfiguration.Commit();
            }
            catch (Exception e)
            {
                Log.Error("ERROR saving new Sensor in Datalogger configuration: ", e);
            }
        }

        /// <summary>
        /// The sensor is only added to the in-memory list; nothing is written until save runs.
        /// </summary>
        public void addSensor(string id, SensorConfig sensor)
        {
            _sensorList.Add(sensor);
        }

        /// <summary>
        /// Builds a new logger through the id-only constructor and copies the settings field by
        /// field. The copy has no backing configuration and no FullPath, and its name, data file
        /// name, sensors and logarithmic intervals are not carried over. saveAsNewConfiguration
        /// must run before the copy can be saved.
        /// </summary>
        public DataLoggerConfig copy(string newId)
        {
            DataLoggerConfig copy = new DataLoggerConfig(newId);
            copy._model = this._model;
            copy.Description = this.Description;
            copy.DateCreated = this.DateCreated;
            copy.isSingleIntervalEnabled = this.isSingleIntervalEnabled;
            copy._intervalLength = this._intervalLength;
            copy.isStartTimeEnabled = this.isStartTimeEnabled;
            copy._startTime = this._startTime;
            copy.isStopTimeEnabled = this.isStopTimeEnabled;
            copy._stopTime = this._stopTime;
            copy._connType = this._connType;
            copy._connDirectPort = this._connDirectPort;
            copy._connDirectBaudRate = this._connDirectBaudRate;
            copy._connModemPort = this._connModemPort;
            copy._connModemBaudRate = this._connModemBaudRate;
            copy._connModemNumber = this._connModemNumber;
            copy._connNetworkIp = this._connNetworkIp;
            copy._connNetworkPort = this._connNetworkPort;
            copy._connNetworkGroupId = this._connNetworkGroupId;
            copy._connNetworkAddress = this._connNetworkAddress;
            copy.isNetworkAddressEnabled = this.isNetworkAddressEnabled;
            copy.isNetworkAddressEnabledSet = this.isNetworkAddressEnabledSet;
            copy._timeFormat = this._timeFormat;
            copy._dateFormat = this._dateFormat;
            copy._dataFileMode = this._dataFileMode;
            copy._userPosition = this._userPosition;
            copy._totalReadings = this._totalReadings;
            copy.isMemoryWrappingEnabled = this.isMemoryWrappingEnabled;
            copy.isWriteFileHeadersEnabled = this.isWriteFileHeadersEnabled;
            copy._exportLocation = this._exportLocation;
            copy.isExportDateOrdinal = this.isExportDateOrdinal;
            copy._exportFileFormat = this._exportFileFormat;
            copy._exportSeparatorChar = this._exportSeparatorChar;
            copy._exportMetaData = this._exportMetaData;
            copy._dataCollectionType = this._dataCollectionType;
            copy._lastCollectedDate = this._lastCollectedDate;
            copy._lastDataExportDate = this._lastDataExportDate;
            copy._outputDateFormat = this._outputDateFormat;
            copy._outputDateSeparator = this._outputDateSeparator;
            copy._outputTimeFormat = this._outputTimeFormat;
            copy._scheduleHours = this._scheduleHours;
            copy._scheduleMinutes = this._scheduleMinutes;
            copy._scheduleRepeat = this._scheduleRepeat;
            copy._scheduledRepeatInterval = this._scheduledRepeatInterval;
            copy._scheduleAdded = this._scheduleAdded;
            copy._scheduledExport = this._scheduledExport;

            return copy;
        }

        /// <summary>
        /// Returns null when no configuration is found, and also when the loaded model is INVALID.
        /// Exceptions from the load constructor, such as an unparseable connection type, reach the
        /// caller.
        /// </summary>
        public static DataLoggerConfig createFromConfiguration(string dataLoggerConfigFile)
        {
            DataLoggerConfig dataLoggerConfigFromFile = null;
            Xmlconfig dataLoggerConfiguration = ConfigUtils.getConfiguration(dataLoggerConfigFile, DATA_LOGGER_CONFIG_FILE);
            if (null != dataLoggerConfiguration)
            {
                dataLoggerConfigFromFile = new DataLoggerConfig(dataLoggerConfiguration);
                // Sensors have already been loaded by this point, so the object is built in full
                // and then dropped.
                if (dataLoggerConfigFromFile.Model.Equals(DataLoggerModel.DataLoggerModels.INVALID))
                    return null;
            }
            return dataLoggerConfigFromFile;
        }

        /// <summary>
        /// Re-reads the logger file from FullPath and appends its sensors to the current list
        /// without clearing it first.
        /// </summary>
        public void FillSensorList()
        {
            Xmlconfig loggerConfiguration = ConfigUtils.getConfiguration(FullPath, DATA_LOGGER_CONFIG_FILE);
            LoadSensors(loggerConfiguration);
        }

        /// <summary>
        /// Returns true after removing the sensor and saving. It returns false for an object of the
        /// wrong type or when save throws a CaltetixConfigurationException, such as when no
        /// configuration exists.
        /// </summary>
        public override bool delete(BaseConfigObject childObject)
        {
            // The test passes when the object's runtime type is SensorConfig itself or one of its
            // base types.
            if(childObject.GetType().IsAssignableFrom(typeof(SensorConfig)))
            {
                try
                {
                    SensorConfig sensor = (SensorConfig)childObject;
                    // Removal happens before save, so a failed save still leaves the sensor out of
                    // the in-memory list.
                    _sensorList.Remove(sensor);
                    save();
                }
                catch(CaltetixConfigurationException e)
                {
                    Log.Error("Sensor delete failed: " + e.Message);
                    return false;
                }
            }
            else
            {
                Log.Error("Sensor delete failed: wrong object type: " + childObject.GetType().Name);
                return false;
            }
            return true;
        }

        /// <summary>
        /// The id is "LC" plus ten digits for month, day, hour, minute and second, so two calls
        /// within the same second return the same id.
        /// </summary>
        public static string generateNewId()
        {
            return "LC" + DateTime.Now.ToString("MMddHHmmss");
        }

        /// <summary>
        /// The model's enum value is used as an index into DataLoggerModel.types; an LC2 logger
        /// named "Tank" gives that entry followed by ": Tank".
        /// </summary>
        public override string GetLabel()
        {
            return DataLoggerModel.types[(int)_model] + ": " + Name;
        }

        /// <summary>
        /// Channel limits per model, which LoadSensors uses to trim the sensor list; unknown
        /// models, INVALID included, allow 0 sensors.
        /// </summary>
        public static int GetMaxChannelCount(DataLoggerModel.DataLoggerModels dlm)
        {
            switch (dlm)
            {
                case DataLoggerModel.DataLoggerModels.LC1:
                    return 1;
                case DataLoggerModel.DataLoggerModels.LC2:
                    return 1;
                case DataLoggerModel.DataLoggerModels.LC3:
                    return 2;
                case DataLoggerModel.DataLoggerModels.LC2x4:
                    return 4;
                case DataLoggerModel.DataLoggerModels.LC2x16:
                    return 16;
                default:
                    return 0;
            }
        }
        /// <summary>
        /// Returns the largest reading count each model supports, with RT_8000 for models not
        /// listed.
        /// </summary>
        public static TotalReadings.Type getMaxMemoryTotal(DataLoggerModel.DataLoggerModels dlm)
        {
            switch (dlm)
            {
                case DataLoggerModel.DataLoggerModels.LC1:
                    return TotalReadings.Type.RT_8000;
                case DataLoggerModel.DataLoggerModels.LC2:
                    return TotalReadings.Type.RT_16000;
                case DataLoggerModel.DataLoggerModels.LC3:
                    return TotalReadings.Type.RT_21000;
                case DataLoggerModel.DataLoggerModels.LC2x4:
                    return TotalReadings.Type.RT_10666;
                case DataLoggerModel.DataLoggerModels.LC2x16:
                    return TotalReadings.Type.RT_3555;
                default:
                    return TotalReadings.Type.RT_8000;
            }
        }
        /// <summary>
        /// Returns the smallest scan interval for each model, with 10 for models not listed.
        /// </summary>
        public static int getMinimumScanInterval(DataLoggerModel.DataLoggerModels dlm)
        {
            switch (dlm)
            {
                case DataLoggerModel.DataLoggerModels.LC1:
                    return 3;
                case DataLoggerModel.DataLoggerModels.LC2:
                    return 3;
                case DataLoggerModel.DataLoggerModels.LC3:
                    return 5;
                case DataLoggerModel.DataLoggerModels.LC2x4:
                    return 10;
                case DataLoggerModel.DataLoggerModels.LC2x16:
                    return 30;
                default:
                    return 10;
            }
        }
        /// <summary>
        /// Same result as the DataPath property.
        /// </summary>
        public string getDataPath()
        {
            return FullPath + "data" + Path.DirectorySeparatorChar;
        }

        public string getPath()
        {
            return FullPath;
        }
        /// <summary>
        /// Returns null for an index at or past the end. A negative index passes the check and
        /// reaches the list indexer, which throws.
        /// </summary>
        public SensorConfig getSensor(int sensorIndex)
        {
            if (_sensorList.Count > sensorIndex)
                return _sensorList[sensorIndex];
            else
                return null;
        }

        public List<SensorConfig> getSensorList()
        {
            return _sensorList;
        }

        /// <summary>
        /// Rewrites the whole file from the current state. It refreshes every setting, rebuilds the
        /// sensor id list in list order while saving each sensor, and then writes the file. It
        /// throws when the object was never loaded or saved as new.
        /// </summary>
        public override void save()
        {
            if (null == _dataLoggerConfiguration)
            {
                throw new CaltetixConfigurationException("Invalid save operation.  Configuration does not exist for this Datalogger.");
            }

            // Clean runs first, so setProperties then writes the current settings onto the cleaned
            // configuration.
            _dataLoggerConfiguration.Clean();
            setProperties(_dataLoggerConfiguration);

            // The id list is cleared and rebuilt, so sensors removed from _sensorList also
            // disappear from the file.
            _dataLoggerConfiguration.Settings["sensors"].RemoveChildren();

            foreach (SensorConfig sensor in _sensorList)
            {
                if (sensor != null)
                {
                    // Null entries in the list are skipped and get no id entry.
                    ConfigSetting parentSetting = _dataLoggerConfiguration.Settings["sensors/sensor##"];
                    parentSetting["id"].Value = sensor.Id;

                    try
                    {
                        _dataLoggerConfiguration.Commit();
                    }
                    catch (Exception e)
                    {
                        Log.Error("ERROR saving new child in datalogger configuration: ", e);
                        // If the commit fails, that sensor's own save is skipped and the loop
                        // moves on to the next one.
                        continue;
                    }

                    // The sensor is saved only after its id has been committed to the logger
                    // configuration.
                    sensor.save();
                }
            }

            try
            {
                // Only CaltetixConfigurationException is caught. Other exceptions from writing the
                // file reach the caller.
                _dataLoggerConfiguration.Save(_dataLoggerConfiguration.GetPath() + _dataLoggerConfiguration.GetFile());
            }
            catch (CaltetixConfigurationException e)
            {
                Log.Error("Error saving existing Datalogger configuration: " + e);
            }
        }
        /// <summary>
        /// Creates a configuration when none exists. Otherwise it empties the existing
        /// "configuration" node and reuses it at its current location, and the path argument is not
        /// consulted. FullPath is then taken from the configuration, so later sensor paths point
        /// into the new folder.
        /// </summary>
        public void saveAsNewConfiguration(string dataLoggerConfigPath)
        {
            if (null == _dataLoggerConfiguration)
            {
                _dataLoggerConfiguration = ConfigUtils.createNewConfiguration(dataLoggerConfigPath, DATA_LOGGER_CONFIG_FILE, "configuration");
            }
            else
            {
                // Clearing first keeps settings from an earlier save from surviving next to the
                // freshly written ones.
                _dataLoggerConfiguration.Settings["configuration"].RemoveChildren();
            }

            // Every save as new stamps the creation date again, replacing one set by a constructor
            // or by copy.
            DateCreated = getCurrentDate();
            setProperties(_dataLoggerConfiguration);
            // FullPath is set after setProperties, because setProperties does not use it and later
            // sensor saves need the new folder.
            FullPath = GetFullPath(_dataLoggerConfiguration);

            try
            {
                // Any exception here is logged and swallowed, unlike save, which catches only
                // CaltetixConfigurationException.
                _dataLoggerConfiguration.Save(_dataLoggerConfiguration.GetPath() + _dataLoggerConfiguration.GetFile());
            }
            catch (Exception e)
            {
                Log.Error("Error saving new Datalogger configuration: " + e);
            }
        }

        /// <summary>
        /// Parsing is case-sensitive, unlike the format fields, which the load constructor parses
        /// ignoring case. A null, empty or unknown name throws.
        /// </summary>
        public void setConnType(string connType)
        {
            this._connType = (ConnectionType) Enum.Parse(typeof(ConnectionType), connType);
        }

        /// <summary>
        /// The method sets the schedule time and repeat settings together. ScheduledExport keeps
        /// its own setter and is not changed here.
        /// </summary>
        public void SetSchedule(int hours, int minutes, double repeatInterval, bool repeat, bool added)
        {
            _scheduleHours = hours;
            _scheduleMinutes = minutes;
            _scheduledRepeatInterval = repeatInterval;
            _scheduleRepeat = repeat;
            _scheduleAdded = added;
        }

        /// <summary>
        /// Both forms return the id, so lists and logs show the id rather than the name.
        /// </summary>
        public override string ToString()
        {
            return Id;
        }

        /// <summary>
        /// Same result as ToString, for callers that use the lower-case name.
        /// </summary>
        public string toString()
        {
            return Id;
        }
    }
}
