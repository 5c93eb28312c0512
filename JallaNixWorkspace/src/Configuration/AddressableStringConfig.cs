/*
 * Loads, edits and saves the configuration of one addressable string: its sensors, thermistor
 * numbers, data file name and data file mode. createFromConfiguration reads an Xmlconfig from disk
 * and passes it to the private constructor. That constructor copies the settings into fields,
 * loads each listed sensor from its own folder under this string's path, and keeps at most 256
 * sensors. The Xmlconfig held in _addrStringConfiguration is shared by AddSensor, save and
 * saveAsNewConfiguration. An object built from just an id therefore needs saveAsNewConfiguration
 * before AddSensor or save. SetProperties writes the single-valued fields, and save also rebuilds
 * the sensor id list from _sensorList.
 */
using JallaNix.Workspace.Conversions;
using JallaNix.XMLConfiguration;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace JallaNix.Workspace.Configuration
{
    /**
     * Class used for defining a configuration of an IPI string.
     */
    public class AddressableStringConfig : ProjectChildConfig
    {

        #region Local variables
        /// <summary>
        /// Sensor cap applied when loading from disk, also exposed through MaxChannelCount.
        /// </summary>
        private const int CHANNEL_COUNT = 256;

        /**
         * The name of the field that specifies whether data files are overwriteable or appendable.
         */
        private static String CFG_DATA_FILE_MODE = "dataFileMode";

        /**
         * The name of the field out output filename.
         */
        private static String CFG_DATA_FILE_NAME = "dataFileName";

        /**
         * The name of the field that specifies the thermistors attached to the string.
         */
        private static String CFG_THERM_STRING = "thermString";

        /**
         * Internal parameter to specify data file mode.
         */
        private DataFileMode.Type _dataFileMode = DataFileMode.Type.APPEND_TO_THE_END;

        /**
         * List of sensors on the string.
         */
        private List<SensorConfig> _sensorList = new List<SensorConfig>();

        /**
         * List of thermistors on the string.
         */
        private List<UInt16> _thermList = null;

        /**
         * Output file name.
         */
        private String _dataFileName = null;

        /**
         * Internal parameter holding the configuration of this string.
         */
        private Xmlconfig _addrStringConfiguration = null;
        #endregion

        /**
         * Constructor.
         * @param id
         */
        public AddressableStringConfig(String id)
            : base(id, ConfigurationType.ADDR_STRING)
        {
        }

        /**
         * Constructor, init's from a config file on disk.
         * @param addrStringConfiguration
         */
        private AddressableStringConfig(Xmlconfig addrStringConfiguration)
            : this(addrStringConfiguration.Settings[BaseConfigObject.CFG_ID].Value)
        {
            // Keeping the document lets save, AddSensor and saveAsNewConfiguration write back into
            // the same file that was read.
            _addrStringConfiguration = addrStringConfiguration;

            FullPath = addrStringConfiguration.GetPath();
            Name = addrStringConfiguration.Settings[BaseConfigObject.CFG_NAME].Value;
            Description = addrStringConfiguration.Settings[BaseConfigObject.CFG_DESCRIPTION].Value;
            DateCreated = addrStringConfiguration.Settings[BaseConfigObject.CFG_CREATION_DATE].Value;
            // The ordinal is read as an integer, with 0 passed to ValueToInt as its fallback.
            OrdinalPosition = addrStringConfiguration.Settings[BaseConfigObject.CFG_ORDINAL_POSITION].ValueToInt(0);
            // Each sensor entry holds only an id. The sensor's own settings are loaded from a
            // folder named by that id under this string's path.
            List<ConfigSetting> childIds = addrStringConfiguration.Settings[BaseConfigObject.CFG_SENSOR].GetNamedChildren("sensor");
            foreach (ConfigSetting el in childIds)
            {
                String childId = ConfigUtils.GetConfigString(el, "id");
                // The id is appended to FullPath with no separator added. Sensors whose
                // configuration yields null are left out of the list.
                SensorConfig s = SensorConfig.createFromConfiguration(FullPath + childId);
                if (s != null)
                    _sensorList.Add(s);
            }

            // Thermistor numbers are stored as one comma-separated string, for example "3,7,12".
            ParseThermList(addrStringConfiguration.Settings[CFG_THERM_STRING].Value);

            this._dataFileName = addrStringConfiguration.Settings[CFG_DATA_FILE_NAME].Value;

            try
            {
                String fileMode = addrStringConfiguration.Settings[CFG_DATA_FILE_MODE].Value;
                // The parse ignores case, so "append_to_the_end" is accepted. A missing or unknown
                // value throws, and the catch then falls back to APPEND_TO_THE_END.
                this._dataFileMode = (DataFileMode.Type)Enum.Parse(typeof(DataFileMode.Type), fileMode, true);
            }
            catch (Exception)
            {
                this._dataFileMode = DataFileMode.Type.APPEND_TO_THE_END;
            }

            int maxChannels = CHANNEL_COUNT;
            // Keeps the first 256 loaded sensors. For example, 300 sensors in the file leaves
            // indices 0 to 255 and drops the last 44.
            if (_sensorList.Count > maxChannels)
            {
                _sensorList.RemoveRange(maxChannels, _sensorList.Count - maxChannels);
            }
        }

        /// <summary>
        /// Leaves _thermList null when the string is null or empty, so ThermList can return null.
        /// Otherwise it builds a new list from the tokens that parse as UInt16. For example, "3,
        /// 7,x,70000" gives [3, 7], because surrounding spaces are allowed, while "x" fails to
        /// parse and 70000 overflows.
        /// </summary>
        private void ParseThermList(String therms)
        {
            if (String.IsNullOrEmpty(therms))
                return;

            String[] tokens = therms.Split(',');

            if (tokens == null || tokens.Length == 0)
                return;

            this._thermList = new List<UInt16>();

            foreach (String token in tokens)
            {
                try
                {
                    // Empty, non-numeric or out-of-range tokens throw here, and the catch drops
                    // only that token.
                    this._thermList.Add(UInt16.Parse(token));
                }
                catch (Exception) { }
            }
        }

        /**
         * Internal method that sets the parameters in the Xmlconfig object.
         * @param addrStringConfiguration
         */
        private void SetProperties(Xmlconfig addrStringConfiguration)
        {
            // Any exception is logged, and the settings after the failing one are not written.
            try
            {
                addrStringConfiguration.Settings[BaseConfigObject.CFG_ID].Value = Id;
                addrStringConfiguration.Settings[BaseConfigObject.CFG_NAME].Value = Name;
                addrStringConfiguration.Settings[BaseConfigObject.CFG_DESCRIPTION].Value = Description;
                addrStringConfiguration.Settings[BaseConfigObject.CFG_CREATION_DATE].Value = DateCreated;
                // With no thermistors, the stored thermString is left unchanged rather than
                // cleared.
                if (_thermList != null && _thermList.Count > 0)
                {
                    StringBuilder sb = new StringBuilder();
                    foreach (ushort therm in _thermList)
                    {
                        sb.Append(',').Append(therm);
                    }

                    // Each number is written with a leading comma, and Substring(1) removes the
                    // first one. For example, [3, 7] builds ",3,7" and stores "3,7", the format
                    // ParseThermList reads back.
                    addrStringConfiguration.Settings[CFG_THERM_STRING].Value = sb.ToString().Substring(1);
                }
                // Stored as the enum member name, which the case-insensitive parse in the loading
                // constructor reads back.
                addrStringConfiguration.Settings[CFG_DATA_FILE_MODE].Value = _dataFileMode.ToString();
                addrStringConfiguration.Settings[CFG_DATA_FILE_NAME].Value = _dataFileName;
                addrStringConfiguration.Settings[BaseConfigObject.CFG_ORDINAL_POSITION].IntValue = OrdinalPosition;
            }
            catch (Exception e)
            {
                Log.Error("Error saving string properties: ", e);
            }
        }

        #region Accessors
        /**
         * Return the string of the data installation path
         * @return
         */
        public String DataPath
        {
            get
            {
                // Adds a "data" folder and a trailing separator to FullPath with no separator in
                // between, so FullPath must already end in one.
                return FullPath + "data" + Path.DirectorySeparatorChar;
            }
        }

        /**
         * The data file writing mode
         */
        public DataFileMode.Type DataFileModeType
        {
            get
            {
                return _dataFileMode;
            }
            set
            {
                _dataFileMode = value;
            }
        }

        /**
         * The output filename.
         */
        public String DataFileName
        {
            get
            {
                return _dataFileName;
            }
            set
            {
                _dataFileName = value;
            }
        }

        public int MaxChannelCount
        {
            get
            {
                return AddressableStringConfig.CHANNEL_COUNT;
            }
        }

        /// <summary>
        /// The getter returns the list itself rather than a copy. save later writes whatever list
        /// is held here.
        /// </summary>
        public List<SensorConfig> SensorList
        {
            get
            {
                return this._sensorList;
            }

            set
            {
                this._sensorList = value;
            }
        }

        /// <summary>
        /// Null until a non-empty thermistor string is parsed or AddThermistor is called.
        /// </summary>
        public List<UInt16> ThermList
        {
            get
            {
                return this._thermList;
            }
        }
        #endregion Accessors
        #region Public and abstract methods

        /**
         * Adds a sensor to the string.
         * @param sensor
         */
        public void AddSensor(SensorConfig sensor, bool resetList)
        {
            // Resetting clears both the in-memory list and the sensors node of the document, so
            // _addrStringConfiguration must already exist.
            if (resetList)
            {
                _sensorList.Clear();
                _addrStringConfiguration.Settings["sensors"].RemoveChildren();
            }

            AddSensor(sensor);
        }

        /// <summary>
        /// Rejects a null or empty id, then saves the sensor's own configuration under FullPath
        /// plus its id. It then adds the sensor to the list and appends an id entry to the sensors
        /// node. A failed Commit is only logged, so the sensor stays in the list.
        /// </summary>
        public void AddSensor(SensorConfig sensor)
        {
            if (sensor.Id == null || sensor.Id.Length == 0)
            {
                throw new Exception("Invalid sensor ID: "
                        + sensor.Id);
            }
            sensor.saveAsNewConfiguration(this.FullPath + sensor.Id);

            _sensorList.Add(sensor);
            ConfigSetting cs = _addrStringConfiguration.Settings["sensors/sensor##"];
            cs["id"].Value = sensor.Id;

            try
            {
                _addrStringConfiguration.Commit();
            }
            catch (Exception ex)
            {
                Log.Error("ERROR saving new Probe in Datalogger configuration: ", ex);
            }
        }

        /**
         * Add a sensor to the sensor list
         * @param id
         * @param probe
         */
        public void AddSensor(String id, SensorConfig sensor)
        {
            // Adds to the in-memory list only. The id argument is not used, and nothing is written
            // until save.
            _sensorList.Add(sensor);
        }

        /// <summary>
        /// Creates the list on first use. With resetList set, the list ends up holding just this
        /// value. Duplicate numbers are not checked.
        /// </summary>
        public void AddThermistor(UInt16 sensor, bool resetList)
        {
            if (this._thermList == null) this._thermList = new List<UInt16>();
            if (resetList) this._thermList.Clear();
            this._thermList.Add(sensor);
        }

        /**
         * Returns a copy of the string configuration.  However, the Id field
         * must be unique.
         * 
         * @param newId
         * @return
         */
        public AddressableStringConfig Copy(String newId)
        {
            // Only Description, DateCreated and the data file mode are carried over. Name,
            // sensors, thermistors, file name and the Xmlconfig are not, so the copy needs
            // saveAsNewConfiguration before save or AddSensor.
            AddressableStringConfig ac = new AddressableStringConfig(newId);

            //          IPI String specific props.
            ac.Description = Description;
            ac.DateCreated = DateCreated;
            ac._dataFileMode = _dataFileMode;
            return ac;
        }

        /**
         * Creates a IPI String configuration object from a <code>Xmlconfig</code>
         * read from disk.
         * @param ipiStringConfigPath
         * @return
         */
        public static AddressableStringConfig createFromConfiguration(
                 String ipiStringConfigFile)
        {
            AddressableStringConfig ipiStringConfig = null;

            // Returns null when no configuration file can be read at this path.
            Xmlconfig ipiStringConf = ConfigUtils.getConfiguration(ipiStringConfigFile,
                    Configuration.BaseConfigObject.ADDR_STRING_CONFIG_FILE);

            if (null != ipiStringConf)
            {
                ipiStringConfig = new AddressableStringConfig(ipiStringConf);
                // A configuration whose stored id is empty is rejected as a whole.
                if (ipiStringConfig.Id == "") return null;
            }

            return ipiStringConfig;
        }

        /**
         * Deletes a child from this configuration.
         * @param childObject
         * @return
         */
        public override bool delete(Configuration.BaseConfigObject childObject)
        {
            // The test passes when the object's runtime type is SensorConfig or a type that
            // SensorConfig derives from.
            if (childObject.GetType().IsAssignableFrom(typeof(SensorConfig)))
            {
                try
                {
                    SensorConfig s = (SensorConfig)childObject;
                    // Removes the first entry the list considers equal, then save rewrites the
                    // file from the list. If save throws, false is returned, but the sensor is
                    // already gone from memory.
                    _sensorList.Remove(s);
                    save();
                }
                catch (CaltetixConfigurationException e)
                {
                    Log.Error("Sensor delete failed: " + e.Message);
                    return false;
                }
            }
            else
            {
                Log.Error("Sensor delete did not take place: wrong object type: "
                    + childObject.GetType().Name);
                return false;
            }
            return true;
        }

        public static String generateNewId()
        {
            // Uses the local time's month, day, hour, minute and second, ten digits in all. Two
            // ids made in the same second, or at the same time of day in different years, are
            // identical.
            return "ADDR" + DateTime.Now.ToString("MMddHHmmss");
        }

        /**
         * Gets a unique, user recognizable, identifier for this probe configuration
         * @return
         */
        public override String GetLabel()
        {
            return "STR: " + Name;
        }

        public SensorConfig GetSensorByName(String name)
        {
            // A null or empty name returns null without searching.
            if (null == name || "".Equals(name)) return null;

            foreach (SensorConfig s in _sensorList)
            {
                // Matching is exact and case-sensitive, and the first match in list order wins.
                if (s.Name == name) return s;
            }

            return null;
        }

        public SensorConfig GetSensorById(String id)
        {
            if (null == id || "".Equals(id)) return null;

            foreach (SensorConfig s in _sensorList)
            {
                // Returns the first sensor in list order whose id matches exactly.
                if (s.Id == id) return s;
            }

            return null;
        }

        /**
         * Saves the configuration to disk.
         */
        public override void save()
        {
            // Objects built by the public constructor reach this until saveAsNewConfiguration has
            // created a document.
            if (null == _addrStringConfiguration)
            {
                throw new CaltetixConfigurationException(
                        "Invalid save operation.  Configuration does not exist for this String.");
            }
            _addrStringConfiguration.Clean();
            SetProperties(_addrStringConfiguration);
            // The sensors node is emptied and then rebuilt in list order, so the file lists
            // exactly the sensors held in memory.
            _addrStringConfiguration.Settings["sensors"].RemoveChildren();
            foreach (SensorConfig sensor in _sensorList)
            {
                // Null entries in the list are skipped.
                if (null != sensor)
                {
                    ConfigSetting cs = _addrStringConfiguration.Settings["sensors/sensor##"];
                    cs["id"].Value = sensor.Id;
                    try
                    {
                        _addrStringConfiguration.Commit();
                    }
                    catch (Exception ex)
                    {
                        Log.Error("ERROR saving new child in String configuration: ", ex);
                        // After a failed Commit, that sensor's own configuration is not saved.
                        continue;
                    }
                    sensor.save();
                }
            }

            try
            {
                // A save failure is logged here and not rethrown.
                _addrStringConfiguration.Save(_addrStringConfiguration.GetPath() + _addrStringConfiguration.GetFile());
            }
            catch (CaltetixConfigurationException e)
            {
                Log.Error("Error saving existing IpiString configuration: " + e);
            }
        }

        /**
         * Saves a new configuration to disk.
         * @param ipiStringConfigPath
         */
        public void saveAsNewConfiguration(String ipiStringConfigPath)
        {
            // Creates a new document with a "configuration" root at the given path the first time.
            // Later calls clear that node's children instead.
            if (null == _addrStringConfiguration)
            {
                _addrStringConfiguration = ConfigUtils.createNewConfiguration(
                        ipiStringConfigPath, Configuration.BaseConfigObject.ADDR_STRING_CONFIG_FILE,
                        "configuration");
            }
            else
            {
                //			clear out the earlier children
                _addrStringConfiguration.Settings["configuration"].RemoveChildren();
            }
            // The creation date is reset to now on every call.
            DateCreated = getCurrentDate();
            SetProperties(_addrStringConfiguration);
            // FullPath is taken from the document's path, so later sensor folders go under it.
            // Sensors themselves are not written by this method.
            FullPath = _addrStringConfiguration.GetPath();
            try
            {
                _addrStringConfiguration.Save(_addrStringConfiguration.GetPath() + _addrStringConfiguration.GetFile());
            }
            catch (Exception e)
            {
                Log.Error("Error saving new IpiString configuration: " + e);
            }
        }

        public override string ToString()
        {
            // Returns the Id alone, so two configurations with the same id print the same.
            return Id;
        }
        #endregion
    }
}
