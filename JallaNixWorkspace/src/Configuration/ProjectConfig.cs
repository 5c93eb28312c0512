/*
 * Holds one project's configuration. It reads the project file and then each child's own file from
 * a folder named after the child's id under FullPath. Loggers, holes, strings and modems are kept
 * in per-type Hashtables and in one ordered list. createFromConfiguration is the entry point for
 * an existing project and returns null when the file cannot be read. Each Add method writes the
 * child's file, appends the child to the ordered list and commits an id entry to the project file.
 * delete, the move methods and save all work on that ordered list, and save renumbers every child
 * from its list position before writing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Caltetix;
using JallaNix.XMLConfiguration;
using JallaNix.Workspace.Models;

namespace JallaNix.Workspace.Configuration
{
    /// <summary>
    /// This class encapsulates project configuration information
    /// </summary>
    public class ProjectConfig : BaseConfigObject
    {
        #region Member data

        /// <summary>
        /// Kept only in memory: SetProperties does not write it, so it resets on every load.
        /// </summary>
        protected bool _isExpanded = false;

        /// <summary>
        /// Stays null until the private constructor or saveAsNewConfiguration sets it. save throws
        /// while it is null, and the Add methods read its Settings.
        /// </summary>
        protected Xmlconfig _projectConfiguration = null;
        /// <summary>
        /// Keyed by logger id. The loader stores the logger's name as the value, while
        /// addDataLogger stores the DataLoggerConfig itself. Only the keys are read in this class.
        /// </summary>
        private Hashtable _loggerList = new Hashtable();
        /// <summary>
        /// Keyed by hole id. The Add method uses it for the duplicate-id and duplicate-name checks,
        /// and delete removes from it.
        /// </summary>
        private Hashtable _holeList = new Hashtable();
        private Hashtable _modemList = new Hashtable();
        private Hashtable _stringList = new Hashtable();
        /// <summary>
        /// Holds every child type in display and save order. save assigns each child's
        /// OrdinalPosition from its index here. The capacity of 30 only preallocates space and is
        /// not a limit.
        /// </summary>
        private List<ProjectChildConfig> _orderedList = new List<ProjectChildConfig>(30);

        #endregion

        #region Construction

        /// <summary>
        /// A normal constructor.  Intended to be called from createFromConfiguration()
        /// </summary>
        /// <param name="id">
        /// The Id of the configuration element
        /// </param>
        public ProjectConfig(String id)
            : base(id, ConfigurationType.PROJECT)
        {
            // A null id, including one read from a project file with no id value, is replaced by a
            // time-based id from generateNewId.
            if (null == id) Id = generateNewId();
        }

        public String GetHoleId(String holeName)
        {
            // Searches children of every type by Name, not only holes. It returns the first match
            // in list order, or "" when nothing matches.
            foreach (ProjectChildConfig config in _orderedList)
            {
                if (config.Name == holeName) return config.Id;
            }
            return "";
        }

        /// <summary>
        /// Loads loggers, holes, strings and modems from the project file, each from its own folder under
        /// FullPath, then sorts them. Network entries are not read here.
        /// </summary>
        private ProjectConfig(Xmlconfig projectConfiguration)
            : this(projectConfiguration.Settings[CFG_ID].Value)
        {
            this._projectConfiguration = projectConfiguration;

            FullPath = projectConfiguration.GetPath();
            // FullPath always ends with a backslash, so FullPath + id is the folder of that child.
            // saveAsNewConfiguration normalises it the same way.
            FullPath = FullPath.EndsWith("\\") ? FullPath : FullPath + "\\";
            Name = projectConfiguration.Settings[CFG_NAME].Value;
            Description = projectConfiguration.Settings[CFG_DESCRIPTION].Value;
            DateCreated = projectConfiguration.Settings[CFG_CREATION_DATE].Value;
            // The header settings are read first, so Name is already set for the error messages
            // logged while loading holes and strings.
            OrdinalPosition = projectConfiguration.Settings[CFG_ORDINAL_POSITION].IntValue;

            
            IList<ConfigSetting> data_loggers = projectConfiguration.Settings["dataLoggers"].GetNamedChildren("dataLogger");
            foreach (ConfigSetting spec in data_loggers)
            {
                IList<ConfigSetting> ids = spec.GetNamedChildren("id");
                // An entry with two or more id children aborts the whole load with
                // ApplicationException.
                if (ids.Count > 1) throw new ApplicationException("Project configuration error: cannot have more than one id field per datalogger");
                String id = ids[0].Value;
                
                // When the same logger id is listed twice, the later entries are skipped.
                if (!_loggerList.ContainsKey(id))
                {
                    String fullPath = FullPath + id;
                    Xmlconfig logger = ConfigUtils.getConfiguration(fullPath, DATA_LOGGER_CONFIG_FILE);
                    // A logger whose file cannot be read is skipped without a log entry and is not
                    // recorded in _loggerList, so a later addDataLogger with that id is allowed.
                    if (null == logger) continue;
                    String name   = logger.Settings[CFG_NAME].Value;
                    String desc   = logger.Settings[CFG_DESCRIPTION].Value;
                    String model  = logger.Settings[CFG_MODEL].Value;

                    // Only the name is stored. The id is the key that addDataLogger and delete
                    // use.
                    _loggerList.Add(id, name);

                    DataLoggerConfig dataLogger = new DataLoggerConfig(id, fullPath);
                    dataLogger.Name = name;
                    // The model text stored in the logger's file is converted through
                    // DataLoggerModel.fromString.
                    dataLogger.Model = DataLoggerModel.fromString(model);
                    dataLogger.Description = desc;
                    _orderedList.Add(dataLogger);
                }
            }

            // Unlike loggers, holes with a repeated id are not skipped: Hashtable.Add throws
            // ArgumentException on the second one, and the load stops.
            IList<ConfigSetting> holeSettings = projectConfiguration.Settings["Holes"].GetNamedChildren("hole");
            foreach (ConfigSetting spec in holeSettings)
            {
                IList<ConfigSetting> ids = spec.GetNamedChildren("id");
                if (ids.Count > 1) throw new ApplicationException("Project configuration error: cannot have more than one id field per hole");

                String id = ids[0].Value;
                String fullPath = FullPath + id;
                // createFromConfiguration returning null leaves the hole out of both collections.
                HoleConfig hole = HoleConfig.createFromConfiguration(fullPath);
                if (null != hole)
                {
                    _holeList.Add(hole.Id, hole);
                    try
                    {
                        _orderedList.Add(hole);
                    }
                    catch (IndexOutOfRangeException eoor)
                    {
                        Log.Error("Error initializing project: " + this.Name + " - invalid hole ordinal position." + eoor.Message);
                        _orderedList.Add(hole);
                    }
                }
            }

            IList<ConfigSetting> strings = projectConfiguration.Settings["Strings"].GetNamedChildren("String");
            foreach (ConfigSetting spec in strings)
            {
                IList<ConfigSetting> ids = spec.GetNamedChildren("id");
                if (ids.Count > 1) throw new ApplicationException("String configuration error: cannot have more than one id field per hole");

                String id = ids[0].Value;
                String fullPath = FullPath + id;
                // Each string block is loaded from its own folder, FullPath plus its id, in the
                // same way as holes.
                AddressableStringConfig string_block = AddressableStringConfig.createFromConfiguration(fullPath);
                if (null != string_block)
                {
                    // A repeated string id also makes Hashtable.Add throw ArgumentException and
                    // stops the load.
                    _stringList.Add(string_block.Id, string_block);
                    try
                    {
                        _orderedList.Add(string_block);
                    }
                    catch (IndexOutOfRangeException eoor)
                    {
                        Log.Error("Error initializing project: " + this.Name + " - invalid string ordinal position." + eoor.Message);
                        _orderedList.Add(string_block);
                    }
                }
            }

            IList<ConfigSetting> modems = projectConfiguration.Settings["modems"].GetNamedChildren("modem");
            foreach (ConfigSetting spec in modems)
            {
                // Modems take the first id child without checking how many there are.
                ModemConfig modem = ModemConfig.createFromConfiguration(FullPath + spec.GetNamedChildren("id")[0].Value);
                if (null != modem)
                {
                    _modemList.Add(modem.Id, modem);
                    _orderedList.Add(modem);
                }
            }

            // Sort orders by ProjectChildConfig's own comparison, replacing the
            // loggers-holes-strings-modems load order.
            _orderedList.Sort();
        }

        #endregion

        #region Public Methods
        public void addDataLogger(DataLoggerConfig dataLogger)
        {
            // Only the id is validated here. Unlike AddHole, AddModem and AddString, logger names
            // are not checked for duplicates.
            if ((null == dataLogger.Id) || (dataLogger.Id.Length == 0))
            {
                throw new CaltetixConfigurationException("Invalid Datalogger ID: " + dataLogger.Id);
            }

            if (_loggerList.ContainsKey(dataLogger.Id))
            {
                throw new CaltetixConfigurationException("DataLogger with ID: " + dataLogger.Id + " already exists");
            }

            // The child's file is written before any in-memory change, so if this call throws, the
            // project stays unchanged.
            dataLogger.saveAsNewConfiguration(FullPath + dataLogger.Id);
            
            _loggerList.Add(dataLogger.Id, dataLogger);
            // The new child takes the index it is appended at. With 4 children already present, it
            // gets ordinal 4.
            int pos = _orderedList.Count;
            _orderedList.Add(dataLogger);
            dataLogger.SetOrdinal(pos);

            // The returned setting receives the new logger's id under "id". AddNewChild uses the
            // same pattern for save.
            ConfigSetting child = _projectConfiguration.Settings["dataLoggers/dataLogger##"];
            child["id"].Value = dataLogger.Id;

            try
            {
                _projectConfiguration.Commit();
            }
            catch (Exception e)
            {
                Log.Error("ERROR saving new Datalogger in Project configuration: ", e);
            }
        }

        /// <summary>
        /// Adds a new hole to this project
        /// </summary>
        /// <param name="hole">
        /// A new hole to add to the configuration 
        /// </param>
        public void AddHole(HoleConfig hole)
        {
            // The checks run in order: empty id, existing id, then existing name. Any of them
            // throws before anything is written.
            if ((null == hole.Id) || (hole.Id.Length == 0))
            {
                throw new CaltetixConfigurationException("Invalid Hole ID!");
            }

            if (_holeList.ContainsKey(hole.Id))
            {
                throw new CaltetixConfigurationException("Hole with ID: " + hole.Id + " already exists");
            }

            foreach (HoleConfig holec in _holeList.Values)
            {
                // The name comparison is exact and case-sensitive, so "H1" and "h1" count as
                // different holes.
                if (holec.Name.Equals(hole.Name))
                {
                    throw new CaltetixConfigurationException("Hole with name: " + hole.Name + " already exists");
                }
            }
    
            // The hole's folder is FullPath plus its id, the same path the loader reads from.
            hole.saveAsNewConfiguration(FullPath + hole.Id);
            _holeList.Add(hole.Id, hole);
            int pos = _orderedList.Count;
            _orderedList.Add(hole);
            // The ordinal equals the list index at the time of adding. Later moves change it
            // through save or the move methods.
            hole.SetOrdinal(pos);

            ConfigSetting child = _projectConfiguration.Settings["Holes/hole##"];
            child["id"].Value = hole.Id;
            
            try
            {
                _projectConfiguration.Commit();
            }
            catch (Exception e)
            {
                Log.Error("ERROR saving new hole in Project configuration: ", e);
            }
        }

        /// <summary>
        /// Adds a new modem to this project
        /// </summary>
        /// <param name="modem">The modem to add</param>
        public void AddModem(ModemConfig modem)
        {
            // Validation and the write order follow AddHole: id, duplicate id, duplicate name,
            // then the child file, the in-memory collections and the project entry.
            if ((null == modem.Id) || (modem.Id.Length == 0))
            {
                throw new CaltetixConfigurationException("Invalid Modem ID!");
            }

            if (_modemList.ContainsKey(modem.Id))
            {
                throw new CaltetixConfigurationException("Modem with ID: " + modem.Id + " already exists");
            }

            foreach (ModemConfig modemc in _modemList.Values)
            {
                if (modemc.Name.Equals(modem.Name))
                {
                    throw new CaltetixConfigurationException("Modem with name: " + modem.Name + " already exists");
                }
            }

            modem.saveAsNewConfiguration(FullPath + modem.Id);
            _modemList.Add(modem.Id, modem);
            int pos = _orderedList.Count;
            _orderedList.Add(modem);
            modem.SetOrdinal(pos);

            ConfigSetting child = _projectConfiguration.Settings["modems/modem##"];
            child["id"].Value = modem.Id;

            try
            {
                // As with the other Add methods, a commit failure is logged and the modem is kept
                // in memory.
                _projectConfiguration.Commit();
            }
            catch (Exception e)
            {
                Log.Error("ERROR saving new modem in Project configuration: ", e);
            }
        }
        /// <summary>
        /// Add a new string block.
        /// </summary>
        /// <param name="addr">A new string block to add to the configuration</param>
        public void AddString(AddressableStringConfig addr)
        {
            // The same checks and steps as AddHole, applied to string blocks and the
            // "Strings/String##" entry.
            if ((null == addr.Id) || (addr.Id.Length == 0))
            {
                throw new CaltetixConfigurationException("Invalid String ID!");
            }

            if (_stringList.ContainsKey(addr.Id))
            {
                throw new CaltetixConfigurationException("String with ID: " + addr.Id + " already exists");
            }

            foreach (AddressableStringConfig addr_c in _stringList.Values)
            {
                if (addr_c.Name.Equals(addr.Name))
                {
                    throw new CaltetixConfigurationException("String with name: " + addr.Name + " already exists");
                }
            }

            // The string block's file is written to FullPath plus its id before it joins any
            // collection.
            addr.saveAsNewConfiguration(FullPath + addr.Id);
            _stringList.Add(addr.Id, addr);
            int pos = _orderedList.Count;
            _orderedList.Add(addr);
            addr.SetOrdinal(pos);

            ConfigSetting child = _projectConfiguration.Settings["Strings/String##"];
            child["id"].Value = addr.Id;

            try
            {
                _projectConfiguration.Commit();
            }
            catch (Exception e)
            {
                Log.Error("ERROR saving new String in Project configuration: ", e);
            }
        }

        public static ProjectConfig createFromConfiguration(String projectConfigFile)
        {
            ProjectConfig projectConfig = null;
            // projectConfigFile is passed as the location argument together with PROJ_CONFIG_FILE,
            // the same way child files are read with their folder path.
            Xmlconfig projectConfiguration = ConfigUtils.getConfiguration(projectConfigFile, PROJ_CONFIG_FILE);
            if (null == projectConfiguration)
            {
                // Failure is logged and null is returned, so callers must check for null.
                Log.Error("Error Project load failure due to invalid project configuration. ");
            }
            else
            {
                projectConfig = new ProjectConfig(projectConfiguration);
            }

            return projectConfig;
        }

        /// <summary>
        /// Always returns true, even when a failure was logged or the type was not handled.
        /// </summary>
        public override bool delete(BaseConfigObject childObject)
        {
            switch (childObject.ConfigType)
            {
                case ConfigurationType.DATA_LOGGER:
                    try
                    {
                        // A child whose ConfigType does not match its class throws
                        // InvalidCastException, which is not caught here.
                        DataLoggerConfig dataLoggerConfig = (DataLoggerConfig)childObject;
                        _loggerList.Remove(dataLoggerConfig.Id);

                        // Loggers are removed by id, and only the first entry with that id is
                        // removed.
                        for (int i = 0; i < _orderedList.Count; i++)
                        {
                            if (_orderedList[i].Id == dataLoggerConfig.Id)
                            {
                                _orderedList.RemoveAt(i);
                                break;
                            }
                        }
                        // Only CaltetixConfigurationException is caught; other exceptions from
                        // save() propagate.
                        save();
                    }
                    catch (CaltetixConfigurationException e)
                    {
                        Log.Error("Logger delete failed: " + e.Message);
                    }
                    break;
                // Network children are left in place and nothing is saved.
                case ConfigurationType.NETWORK:
                    break;
                case ConfigurationType.HOLE:
                    try
                    {
                        HoleConfig holeConfig = (HoleConfig)childObject;
                        _holeList.Remove(holeConfig.Id);
                        // Holes and modems are removed by object through List.Remove, which
                        // removes only the first equal entry.
                        _orderedList.Remove(holeConfig);
                        save();
                    }
                    catch (CaltetixConfigurationException e)
                    {
                        Log.Error("Hole delete failed: " + e.Message);
                    }
                    break;
                case ConfigurationType.MODEM:
                    try
                    {
                        ModemConfig modemConfig = (ModemConfig)childObject;
                        _modemList.Remove(modemConfig.Id);
                        _orderedList.Remove(modemConfig);
                        save();
                    }
                    catch (CaltetixConfigurationException e)
                    {
                        Log.Error("Modem delete failed: " + e.Message);
                    }
                    break;
                // ADDR_STRING children end up here, so string blocks are logged as the wrong type
                // and are not removed.
                default:
                    Log.Error("Node delete failed: wrong object type: " + childObject.GetType().Name);
                    break;
            }
            return true;
        }

        /// <summary>
        /// Generate an Id based on the current time.  
        /// Can't do anything about preventing identical ids if a user 
        /// creates projects rapid-fire, but they'd have to do that on 
        /// purpose.  Projects are created in human time...
        /// </summary>
        /// <returns>
        /// A string representation of an id
        /// </returns>
        public static String generateNewId()
        {
            // The result is "proj_" followed by an 8-digit date, an underscore and a 6-digit time.
            // Two calls within the same second return equal ids.
            return ("proj_" + DateTime.Now.ToString("yyyyMMdd_HHmmss"));
        }

        public List<DataLoggerConfig> getDataLoggers()
        {
            // Only top-level loggers are returned, in list order. Loggers inside networks are
            // reached through findDataLogger.
            List<DataLoggerConfig> data_loggers = new List<DataLoggerConfig>(_orderedList.Count);

            foreach (ProjectChildConfig cc in _orderedList)
            {
                if (cc.ConfigType == ConfigurationType.DATA_LOGGER)
                {
                    data_loggers.Add((DataLoggerConfig)cc);
                }
            }
            return data_loggers;
        }

        public override string GetLabel()
        {
            return Name;
        }

        public List<ProjectChildConfig> getOrderedChildList()
        {
            // Returns the live list, not a copy, so changes made by callers reorder or remove the
            // project's own children.
            return _orderedList;
        }

        /// <summary>
        /// The function allows to search knowing only the loggerID
        /// If the logger is under a network, no problem
        /// </summary>
        /// <param name="loggerID"></param>
        /// <returns></returns>
        public DataLoggerConfig findDataLogger(String loggerID)
        {
            DataLoggerConfig answer = null;
            bool found = false;
            // Walks children in list order and stops at the first match. The result is null when
            // neither a top-level logger nor any network has the id.
            foreach (ProjectChildConfig pchild in _orderedList)
            {
                switch (pchild.ConfigType)
                {
                    case ConfigurationType.DATA_LOGGER:
                        if (((DataLoggerConfig)pchild).Id.Equals(loggerID))
                        {
                            answer = (DataLoggerConfig)pchild;
                            found = true;
                        }
                        break;
                    case ConfigurationType.NETWORK:
                        NetworkConfig netconf = (NetworkConfig)pchild;
                        // Each network is asked to search its own loggers, and a non-null answer
                        // ends the loop.
                        DataLoggerConfig loggerConfig = netconf.findDataLogger(loggerID);
                        if (null != loggerConfig)
                        {
                            answer = loggerConfig;
                            found = true;
                        }
                        break;
                }
                if (found) break;
            }
            return answer;
        }

        public HoleConfig FindHole(String holeID)
        {
            HoleConfig answer = null;
            // A linear scan of holes only. It compares ids by value and returns null when no hole
            // matches.
            foreach (ProjectChildConfig pchild in _orderedList)
            {
                if (pchild.ConfigType == ConfigurationType.HOLE)
                {
                    if (((HoleConfig)pchild).Id == holeID)
                    {
                        answer = (HoleConfig)pchild;
                        break;
                    }

                }
            }
            return answer;
        }
        /// <summary>
        /// Function returns the span string with the specified id
        /// </summary>
        /// <param name="stringID"></param>
        /// <returns></returns>
        public AddressableStringConfig FindString(String stringID)
        {
            AddressableStringConfig answer = null;
            // The same scan restricted to ADDR_STRING children. It returns null when none has the
            // id.
            foreach (ProjectChildConfig pchild in _orderedList)
            {
                if (pchild.ConfigType == ConfigurationType.ADDR_STRING)
                {
                    if (((AddressableStringConfig)pchild).Id == stringID)
                    {
                        answer = (AddressableStringConfig)pchild;
                        break;
                    }
                }
            }
            return answer;
        }


        /// <summary>
        /// If the OrdinalPosition of childConfig is greater than zero, decrements it by 1, 
        /// effectively moving the childConfig up one position within the project children collection
        /// </summary>
        /// <param name="childConfig">child node here is the actual hole configuration.</param>
        public void moveChildNodeUp(ProjectChildConfig childConfig)
        {
            // The child is re-inserted one place earlier in the list; save() renumbers ordinals
            // from list order.
            if (childConfig.OrdinalPosition > 0)
            {
                // With [A,B,C] and C at ordinal 2, C is removed and given ordinal 1, then inserted
                // at index 1, giving [A,C,B]. B keeps ordinal 1 until save renumbers. A child not
                // in the list is appended at the end.
                int index = _orderedList.IndexOf(childConfig);
                _orderedList.Remove(childConfig);

                // The new ordinal is taken from the child's old ordinal, not from its list index.
                // The two differ when the ordinals are out of step with the list.
                int pos = childConfig.OrdinalPosition - 1;
                childConfig.SetOrdinal(pos);

                if (index < 0) _orderedList.Add(childConfig);
                else _orderedList.Insert(Math.Max(index - 1, 0), childConfig);
            }
        }

        /// <summary>
        /// Sets the OrdinalPosition of childConfig to one past its current index in the list, 
        /// effectively moving the childConfig down one position within the project children collection
        /// </summary>
        /// <param name="childConfig">child node here is the actual hole configuration.</param>
        public void moveChildNodeDown(ProjectChildConfig childConfig)
        {
            // Any ordinal of 0 or more is moved, including the last child.
            if (childConfig.OrdinalPosition >= 0)
            {
                try
                {
                    ProjectChildConfig copy = childConfig;

                    // IndexOf is always less than Count, so pos is always increased. A child not
                    // in the list gets pos 0 and is inserted at the front.
                    int pos = _orderedList.IndexOf(childConfig);
                    if (pos < _orderedList.Count) pos++;
                    // After the removal, Count is one smaller. For [A,B,C], A gets pos 1 and ends
                    // as [B,A,C]. C gets pos 3, is capped to index 2 and stays last, but its
                    // ordinal becomes 3.
                    _orderedList.Remove(copy);

                    childConfig.SetOrdinal(pos);

                    // The child is re-inserted one place later in the list, or stays last.
                    _orderedList.Insert(Math.Min(pos, _orderedList.Count), childConfig);
                }
                catch (IndexOutOfRangeException)
                {
                    //childConfig is already at the bottom.  
                    //Restore it's position in the list
                    _orderedList.Add(childConfig);
                }
            }
        }
        public override void save()
        {
            // A project made with the public constructor has no configuration until
            // saveAsNewConfiguration is called.
            if (null == _projectConfiguration)
            {
                throw new CaltetixConfigurationException("Invalid save operation.  Configuration does not exist for this project.");
            }

            _projectConfiguration.Clean();

            SetProperties(_projectConfiguration);
            // The logger, network and hole sections are rebuilt from the list. The Strings and
            // modems sections are not cleared or rewritten here.
            _projectConfiguration.Settings["dataLoggers"].RemoveChildren();
            _projectConfiguration.Settings["networks"].RemoveChildren();
            _projectConfiguration.Settings["Holes"].RemoveChildren();
            
            // Every child, of any type, is renumbered from 0 in list order, so ordinals match list
            // indexes after a save.
            int pos = 0;
            foreach (ProjectChildConfig it in _orderedList)
            {
                it.SetOrdinal(pos++);
                switch (it.ConfigType)
                {
                    case ConfigurationType.DATA_LOGGER:
                        // Each AddNewChild commits on its own. A false result, after the error is
                        // logged, does not stop the loop.
                        AddNewChild("dataLoggers/dataLogger##", "id", it.Id);
                        break;
                    case ConfigurationType.NETWORK:
                        AddNewChild("networks/network##", "id", it.Id);
                        // Networks and holes also save their own files. Loggers, strings and
                        // modems only get their new ordinal.
                        it.save();
                        break;
                    case ConfigurationType.HOLE:
                        AddNewChild("Holes/hole##", "id", it.Id);
                        it.save();
                        break;
                }
            }

            try
            {
                // Only CaltetixConfigurationException is logged; other exceptions from Save
                // propagate.
                _projectConfiguration.Save(_projectConfiguration.GetPath() + _projectConfiguration.GetFile());
            }
            catch (CaltetixConfigurationException e)
            {
                Log.Error("Error saving existing project configuration: " + e.Message);
            }
        }

        public void saveAsNewConfiguration(String projectConfigPath)
        {
            if (null == _projectConfiguration)
            {
                // The file is created at projectConfigPath, with "configuration" as its root.
                _projectConfiguration = ConfigUtils.createNewConfiguration(projectConfigPath, PROJ_CONFIG_FILE, "configuration");
            }
            else
            {
                // An existing configuration has all its children cleared before the header is
                // rewritten.
                _projectConfiguration.Settings["configuration"].RemoveChildren();
            }
            // The creation date is reset to now even if the project already had one.
            DateCreated = getCurrentDate();
            SetProperties(_projectConfiguration);
            FullPath = _projectConfiguration.GetPath();
            // FullPath is normalised to end in a backslash before it is used for the file path and
            // for later child folders.
            FullPath = FullPath.EndsWith("\\") ? FullPath : FullPath + "\\";

            try
            {
                _projectConfiguration.Save(FullPath + _projectConfiguration.GetFile());
            }
            catch (CaltetixConfigurationException e)
            {
                // A save failure is logged and the in-memory state is kept.
                Log.Log(NLog.LogLevel.Error, "Error saving new project configuration: " + e.Message);
            }
        }

        public void SetOrdinal(int ord)
        {
            OrdinalPosition = ord;
        }

        /// <summary>
        /// This is a plain method, not an override of Object.ToString, so string formatting does
        /// not use it.
        /// </summary>
        public String toString()
        {
            return Name;
        }
        #endregion

        #region Private Methods
        private bool AddNewChild(String child, String property, String val)
        {
            // The child path is passed straight to Settings, and the returned setting's property
            // is set to val.
            ConfigSetting newChildSetting = _projectConfiguration.Settings[child];
            newChildSetting[property].Value = val;

            try
            {
                _projectConfiguration.Commit();
            }
            catch (Exception e)
            {
                Log.Error("ERROR saving new child in project configuration: ", e);
                // The error is logged and false is returned. save ignores this result.
                return false;
            }
            return true;
        }

        private void SetProperties(Xmlconfig projectConfiguration)
        {
            // Writes the five header values that the private constructor reads back on load.
            projectConfiguration.Settings[CFG_ID].Value = Id;
            projectConfiguration.Settings[CFG_NAME].Value = Name;
            projectConfiguration.Settings[CFG_DESCRIPTION].Value = Description;
            projectConfiguration.Settings[CFG_CREATION_DATE].Value = DateCreated;
            projectConfiguration.Settings[CFG_ORDINAL_POSITION].IntValue = OrdinalPosition;
        }
        #endregion

        public List<HoleConfig> Holes
        {
            get
            {
                // A new list is built on each read, holding holes in list order. Changing it does
                // not change the project.
                List<HoleConfig> retval = new List<HoleConfig>(_orderedList.Count);
                foreach (ProjectChildConfig cc in _orderedList)
                {
                    if (cc.ConfigType == ConfigurationType.HOLE)
                    {
                        retval.Add((HoleConfig)cc);
                    }
                }
                return retval;
            }
        }

        public List<ModemConfig> Modems
        {
            get
            {
                // Modems are filtered from the ordered list into a fresh list on each read.
                List<ModemConfig> retval = new List<ModemConfig>(_orderedList.Count);
                foreach (ProjectChildConfig cc in _orderedList)
                {
                    if (cc.ConfigType == ConfigurationType.MODEM)
                    {
                        retval.Add((ModemConfig)cc);
                    }
                }
                return retval;
            }
        }
        /// <summary>
        /// Returns all the list of Spans in the project.
        /// </summary>
        public List<AddressableStringConfig> AddrStrings
        {
            get
            {
                // String blocks are filtered in list order into a new list on each call.
                List<AddressableStringConfig> retval = new List<AddressableStringConfig>(_orderedList.Count);
                foreach (ProjectChildConfig cc in _orderedList)
                {
                    if (cc.ConfigType == ConfigurationType.ADDR_STRING)
                    {
                        retval.Add((AddressableStringConfig)cc);
                    }
                }
                return retval;
            }
        }


        public bool IsExpanded
        {
            get { return _isExpanded; }
            // Only the in-memory flag changes, and nothing is saved.
            set { _isExpanded = value; }
        }
    }
}
