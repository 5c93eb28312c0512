using System.Collections.Generic;
using System.Reflection;
using System.IO;
using System.Linq;
using NLog;
using JallaNix.XMLConfiguration;
using JallaNix.Workspace.Configuration;
using JallaNix.Workspace.Conversions;
using JallaNix.Workspace.AppPrefs;
using System;


namespace JallaNix.Workspace.Manager
{
    public class WorkspaceManager
    {
        private static Logger Log = LogManager.GetLogger("*");
        private Preferences _preferences;
        private WorkspaceConfig _currentWorkspace = null;
        private ProbeLibConfig _currentProbeLib = null;
        private Xmlconfig _configuration = null;
        private Xmlconfig _converts = null;
        private Dictionary<string, string> _workspaces = new Dictionary<string, string>();
        private List<UnitConversion> _conversions = new List<UnitConversion>();
        private List<ProbeLibConfig> _probeLibs = new List<ProbeLibConfig>();

        private static WorkspaceManager _pmInstance = null;

        private static string CFG_CONV = "conversions";
        private static string CFG_PROBES = "probeLibraries";

        private static string CFG_CONV_MEASUREMENT_TYPE = "type";
        private static string CFG_CONV_FROM_UNIT = "from";
        private static string CFG_CONV_TO_UNIT = "to";
        private static string CFG_CONV_FACTOR = "factor";
        

        public WorkspaceManager()
        {
        }
        /// <summary>
        /// Pass in a Xmlconfig object of the WorkspaceManager config file.
        /// </summary>
        /// <param name="logViewConfiguration"></param>
        private WorkspaceManager(Xmlconfig logViewConfiguration)
        {
            _currentWorkspace = null;
            _currentProbeLib = null;
            _configuration = null;
            _converts = null;
            _workspaces = new Dictionary<string, string>();
            _conversions = new List<UnitConversion>();
            _probeLibs = new List<ProbeLibConfig>();

            string workspacePath = "";
            string name = "";
            string msg = "";
            _configuration = logViewConfiguration;
            List<ConfigSetting> configs = logViewConfiguration.Settings["workspaces"].GetNamedChildren("workspace");
            foreach (ConfigSetting config in configs)
            {
                try
                {
                    name = ConfigUtils.GetConfigString(config, "name");
                    workspacePath = ConfigUtils.GetConfigString(config, "fullPath");

                }
                catch (System.ApplicationException ae)
                {
                    throw new System.ApplicationException(ae.Message);
                }
                // Directory paths are kept with a trailing backslash because both the existence
                // test and GetWorkspacePath callers join file names directly onto them.
                workspacePath = workspacePath.EndsWith("\\") ? workspacePath : workspacePath + "\\"; // preferably, the configuration entries have ending "\"'s , the LogView project
                // does not want this as part of teh value, but it is the native windows format for directories
                if (Directory.Exists(workspacePath))
                {
                    // Dictionary.Add throws on a repeated name, so two workspace entries with the
                    // same name stop construction.
                    _workspaces.Add(name, workspacePath);
                    // load all workspaces
                    if (WorkspaceConfig.IsCurrentWorkspace(workspacePath))
                    {
                        WorkspaceConfig wc = WorkspaceConfig.createFromConfiguration(workspacePath);
                        if (null == wc)
                        {
                            Log.Debug("Workspace " + name + " IS null!");
                            _workspaces.Remove(name);
                        }
                        else if ((name == wc.Name) && (wc.Name != "")  && (wc.Id != ""))
                        {
                            // The first valid current workspace wins; reading continues so later
                            // entries are still added to _workspaces.
                            if (_currentWorkspace == null)
                                _currentWorkspace = wc;
                        }
                        else
                        {
                            msg = "Workspace problem, Config name: {0}, Workspace name: {1}, ID: {2}";
                            Log.Debug(string.Format(msg, name, wc.Name, wc.Id));
                            _workspaces.Remove(name);
                        }
                    }
                }
            }// (config in configs)
            // Falls back to the first listed workspace when none is marked current.
            if (_currentWorkspace == null)
            {
                if (_workspaces.Count >= 1)
                {
                    // With no valid current workspace, the first entry in dictionary order is
                    // loaded. If it fails to load, LoadWorkspace removes it and no current
                    // workspace is set.
                    LoadWorkspace(_workspaces.Keys.ToArray<string>()[0], _workspaces.Values.ToArray<string>()[0]);
                }
            }
            LoadProbeConfigs(logViewConfiguration);
            _preferences = new Preferences(logViewConfiguration);
        }

        /// <summary>
        /// Consturctor for creating a new WorkspaceManager configuration.
        /// </summary>
        /// <param name="logViewConfig"></param>
        /// <param name="logViewConvert"></param>
        private WorkspaceManager(Xmlconfig logViewConfig, Xmlconfig logViewConvert)
        {
            string workspacePath = "";
            string name = "";
            string msg = "";

            _configuration = logViewConfig;
            _converts = logViewConvert;
            _currentWorkspace = null;
            IList<ConfigSetting> configs = _configuration.Settings["workspaces"].GetNamedChildren("workspace");
            foreach (ConfigSetting config in configs)
            {
                name = ConfigUtils.GetConfigString(config, "name");
                workspacePath = ConfigUtils.GetConfigString(config, "fullPath");
                workspacePath = workspacePath.EndsWith("\\") ? workspacePath : workspacePath + "\\";
                // Test for Win32 compliant node on file system.
                if (Directory.Exists(workspacePath))
                {
                    _workspaces.Add(name, workspacePath);
                    // is it a  caltetix workspace? does the directory contain the
                    // necessary file name?
                    if (WorkspaceConfig.IsCurrentWorkspace(workspacePath))
                    {
                        WorkspaceConfig wc = WorkspaceConfig.createFromConfiguration(workspacePath);
                        if (null == wc)
                        {
                            Log.Debug("Workspace " + name + " IS null!");
                            _workspaces.Remove(name);
                        }
                        else if ((name == wc.Name) && (wc.Name != "") && (wc.Id != ""))
                        {
                            // Like the single-file constructor, this one keeps scanning so every
                            // workspace is listed. The first valid current workspace wins, and
                            // later ones flagged current are ignored.
                            if (_currentWorkspace == null)
                                _currentWorkspace = wc;
                        }
                        else
                        {
                            msg = "Workspace problem, Config name: {0}, Workspace name: {1}, ID: {2}";
                            Log.Debug(string.Format(msg, name, wc.Name, wc.Id));
                            _workspaces.Remove(name);
                        }
                    }
                } // Directory exists
            } // foreach configuration in configs

            // didn't find a default workspace configuration
            if (_currentWorkspace == null)
            {
                if (_workspaces.Count >= 1)
                {
                    LoadWorkspace(_workspaces.Keys.ToArray<string>()[0], _workspaces.Values.ToArray<string>()[0]);
                }
            }

            // Preferences are built before the lists are loaded, and conversions before probe
            // libraries. A null conversions file leaves the conversion list empty.
            _preferences = new Preferences(_configuration);
            LoadUnitConversions(_converts);
            LoadProbeConfigs(_configuration);
        }

        /// <summary>
        /// Adds a probe library information  to the configuration file.
        /// </summary>
        /// <param name="probeLib"></param>
        public void AddProbeLib(ProbeLibConfig probeLib)
        {
            _probeLibs.Add(probeLib);

            // Assigning through the property clears and saves the previous current library first.
            if (probeLib.IsCurrent)
                CurrentProbLib = probeLib;

            // save to Xmlconfig
            ConfigSetting cs = _configuration.Settings["probeLibraries/probeLibrary##"];
            cs["name"].Value = probeLib.Name;
            cs["fullPath"].Value = probeLib.FullPath;
            try
            {
                _configuration.Commit();
            }
            catch (System.Exception e)
            {
                Log.Error("ERROR saving new probe library in LogView configuration: ", e);
            }
        }

        /// <summary>
        /// Adds a project configuration to the current operational workspace.
        /// </summary>
        /// <param name="project">The new project configuration.</param>
        public void addProject(ProjectConfig project)
        {
            // Throws a NullReferenceException when no workspace is current.
            _currentWorkspace.addProject(project);
        }

        public  void AddWorkspace(WorkspaceConfig workspace)
        {
            // Throws if a workspace with the same name already exists.
            _workspaces.Add(workspace.Name, workspace.FullPath);
            

            // Set the current workspace if this your first one. Otherwise the CurrentWorkspace
            // setter switches, so the old one is saved as no longer current.
            if (workspace.IsCurrent && null == _currentWorkspace)
                _currentWorkspace = workspace;


            // save it to Xmlconfig
            ConfigSetting cs = _configuration.Settings["workspaces/workspace##"];
            cs["name"].Value = workspace.Name;
            cs["fullPath"].Value =  workspace.FullPath;
            try
            {
                _configuration.Commit();
            }
            catch (System.Exception e)
            {
                Log.Error("ERROR saving new workspace in LogView configuration: ", e);
            }
        }

        public static WorkspaceManager createNewConfiguration(string configFile)
        {
            // Splits the full file name at its last backslash; with no backslash, LastIndexOf
            // gives -1, so the folder becomes "" and the whole string is kept as the file name.
            int index = configFile.LastIndexOf('\\');
            string configPath = configFile.Substring(0, index + 1);
            configFile = configFile.Substring(index + 1);
            Xmlconfig configFromFile = ConfigUtils.createNewConfiguration(configPath, configFile, "configuration");
            try
            {
                // If construction throws, the exception is logged and the previously held
                // instance, possibly null, is returned.
                _pmInstance = new WorkspaceManager(configFromFile);
            }
            catch (System.Exception ex)
            {
                Log.Error("Error creating new workspace configuration: " + ex.Message);
            }
            return _pmInstance;
        }

        public static WorkspaceManager createNewConfiguration(string configFile, string conversionsFile)
        {
            int index = configFile.LastIndexOf('\\');
            // The folder always comes from the running assembly's location, so any folder in
            // configFile is discarded and only its file name is kept. The conversions file is also
            // read from that folder.
            string configPath = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location); 
            configFile = configFile.Substring(index + 1);
            Xmlconfig configFromFile = ConfigUtils.createNewConfiguration(configPath, configFile, "configuration");

            index = conversionsFile.LastIndexOf('\\');
            conversionsFile = conversionsFile.Substring(index + 1);
            Xmlconfig convertFromFile = ConfigUtils.getConfiguration(configPath, conversionsFile);
            try
            {
                _pmInstance = new WorkspaceManager(configFromFile, convertFromFile);
            }
            catch (System.Exception ex)
            {
                Log.Error("Error creating new workspace configuration: " + ex.Message);
            }
            return _pmInstance;
        }
        /// <summary>
        /// This method returns the current WorkspaceManager ,and
        /// initalizes a workspace manager if it doesn't exist. 
        /// </summary>
        /// <returns>A configured WorkspaceManager object which stores
        /// workspace and unit conversion parameters.</returns>
        public static WorkspaceManager getInstance()
        {
            if (null == _pmInstance)
            {
                _pmInstance = new WorkspaceManager();
            }
            return _pmInstance;
        }

        /// <summary>
        /// This method will load the preferences file if it exists.
        /// <param name="configPath">
        /// Path to the configuration file.
        /// </param>
        /// <param name="configFile">
        /// The configuration file name.
        /// </param>
        /// </summary>
        public static Preferences GetPreferences(string configPath, string configFile)
        {
            // The path is joined by plain concatenation, so configPath must end with a separator.
            if (File.Exists(configPath + configFile))
                return new Preferences(ConfigUtils.getConfiguration(configPath, configFile));
            else
                return null;
        }

        public ProbeLibConfig GetProbeLibrary(string probeLibName) 
        {
            foreach (ProbeLibConfig plc in _probeLibs)
            {
                if (plc.Name == probeLibName)
                    return plc;
            }
            return null;
        }

        public WorkspaceConfig getWorkspace(string workspaceName)
        {
            string path = GetWorkspacePath(workspaceName);
            // An unknown name gives an empty path, and what happens then is left to
            // createFromConfiguration.
            return WorkspaceConfig.createFromConfiguration(path);
        }

        /// <summary>
        /// Returns a folder location where the workspace is stored
        /// on the local filesystem.
        /// </summary>
        /// <param name="workspaceName"></param>
        /// <returns></returns>
        public string GetWorkspacePath(string workspaceName)
        {
            try
            {
                // A missing name gives "" rather than throwing; callers treat "" as not found.
                return _workspaces[workspaceName];
            }
            catch (KeyNotFoundException)
            {
                return "";
            }
        }

        public static WorkspaceManager initializeConfiguration(string logViewConfigFile)
        {
            // Reads from the process's current working directory, not the executable's folder.
            Xmlconfig config = ConfigUtils.getConfiguration(".", logViewConfigFile);
            if (null == config)
            {
                Log.Log(LogLevel.Error, "Workspace load failure due to invalid project configuration. ");
                return null;
            }
            _pmInstance = new WorkspaceManager(config);
            return _pmInstance;
        }

        public static WorkspaceManager initializeConfiguration(string configFile, string conversionsFile)
        {
            int index = configFile.LastIndexOf('\\');
            string configPath = configFile.Substring(0, index + 1);
            Xmlconfig configFromFile = null;
            Xmlconfig convertFromFile = null;

            configFile = configFile.Substring(index + 1);
            // A missing main configuration file is created empty, but a missing conversions file
            // leaves convertFromFile null, and then no conversions are loaded.
            if (File.Exists(configPath + configFile))
                configFromFile = ConfigUtils.getConfiguration(configPath, configFile);
            else
                configFromFile = ConfigUtils.createNewConfiguration(configPath, configFile, "configuration");

            index = conversionsFile.LastIndexOf('\\');
            configPath = conversionsFile.Substring(0, index + 1);
            conversionsFile = conversionsFile.Substring(index + 1);
            if (File.Exists(configPath + conversionsFile))
            {
                convertFromFile = ConfigUtils.getConfiguration(configPath, conversionsFile);
            }

            if (null == configFromFile)
            {
                Log.Error("Workspace load failure due to invalid project configuration. ");
                return null;
            }

            _pmInstance = new WorkspaceManager(configFromFile, convertFromFile);
            return _pmInstance;
        }

        /// <summary>
        /// Removes a probe_lib configuration from the inmemory manager and commits
        /// the new configuration.
        /// </summary>
        /// <param name="probeLib"></param>
        public void RemoveProbeLibrary(ProbeLibConfig probeLib)
        {
            if (probeLib.IsCurrent)
                _currentProbeLib = null;

            ProbeLibrarys.Remove(probeLib);

            // Rewrites the whole probeLibraries section from the in-memory list and commits after
            // each entry.
            _configuration.Settings["probeLibraries"].RemoveChildren();
            foreach (ProbeLibConfig plc in ProbeLibrarys)
            {

                // save it to Xmlconfig
                ConfigSetting cs = _configuration.Settings["probeLibraries/probeLibrary##"];
                cs["name"].Value = plc.Name;
                cs["fullPath"].Value = plc.FullPath;
                try
                {
                    _configuration.Commit();
                }
                catch (System.Exception e)
                {
                    Log.Error("ERROR saving new probe library in GK-604 configuration: ", e);
                }
            }

            // With no libraries left, the loop above never commits, so the emptied section is
            // committed here.
            if (ProbeLibrarys.Count == 0)
            {
                try
                {
                    _configuration.Commit();
                }
                catch (System.Exception e)
                {
                    Log.Error("ERROR saving new probe library in GK-604 configuration: ", e);
                }
            }

        }

        /// <summary>
        /// Removes a workspace from the WorkspaceManager configuration.
        /// </summary>
        /// <param name="workspaceName">
        /// The name of the workspace to be removed.
        /// </param>
        public void RemoveWorkspace(string workspaceName)
        {
            string path = GetWorkspacePath(workspaceName);
            if (path == "")
            { // no workspace to remove
                return;
            }

            // Decides whether the workspace is current by reading the files in its folder, not by
            // comparing it with _currentWorkspace.
            if (WorkspaceConfig.IsCurrentWorkspace(path))
                _currentWorkspace = null;
            _workspaces.Remove(workspaceName);
            // Only the name list is saved; the workspace's own files on disk are left as they are.
            CommitConfigs();
        }

        public void RemoveWorkspace(WorkspaceConfig workspace)
        {
            if (workspace.IsCurrent)
                _currentWorkspace = null;

            _workspaces.Remove(workspace.Name);
            CommitConfigs();
        }

        public void SaveConfigurations()
        {
            ConfigSetting csw = _configuration.Settings["workspaces"];
            // Clears and rebuilds the workspaces section so that removed entries disappear. An
            // empty dictionary gives no commit here, and CommitConfigs handles that case.
            csw.RemoveChildren();

            foreach (KeyValuePair<string, string> kvp in this._workspaces)
            {
                ConfigSetting cs = _configuration.Settings["workspaces/workspace##"];
                cs["name"].Value = kvp.Key;
                cs["fullPath"].Value = kvp.Value;
                try
                {
                    _configuration.Commit();
                }
                catch (System.Exception e)
                {
                    Log.Error("ERROR saving new workspace in LogView configuration: ", e);
                }
            }
        }

        public void SavePreferences()
        {
            _preferences.Save(_configuration);
        }
        public void SetCurrentWorkspace(string name)
        {
            WorkspaceConfig current = null;
            bool loaded = false;
            Log.Debug("Attempting to set " + name + " as current workspace");
            foreach (KeyValuePair<string, string> kvp in this._workspaces)
            {
                Log.Debug("Name = " + name + ", workspaceConfig.Name = " + kvp.Key + "" );
                if (kvp.Key == name)
                {
                    // Keeps the previous current workspace so it can be un-flagged once the new
                    // one has loaded.
                    current = _currentWorkspace;
                    // A failed load removes the entry from _workspaces, and the loop breaks at
                    // once, so the changed dictionary is never enumerated again.
                    loaded = LoadWorkspace(name, kvp.Value);
                    break;
                }
            }

            if (loaded)
            {
                // The new workspace is saved before the old one is cleared. If the first save
                // throws, the old one keeps its current flag.
                _currentWorkspace.IsCurrent = true;
                try
                {
                    _currentWorkspace.save();
                    if (current != null)
                    {
                        current.IsCurrent = false;
                        current.save();
                    }
                }
                catch (CaltetixConfigurationException gce)
                {
                    Log.Error("ERROR saving workspace configuration: " + name + " " + gce.Message);
                }
            }
        }

        private void CommitConfigs()
        {
            SaveConfigurations();

            // SaveConfigurations commits only inside its loop, so an empty list needs this
            // separate commit.
            if (_workspaces.Count == 0)
            {
                try
                {
                    _configuration.Commit();
                }
                catch (System.Exception e)
                {
                    Log.Error("ERROR saving new workspace in LogView configuration: ", e);
                }
            }

        }

        /// <summary>
        /// Loads all specified probelib configurations from the main workspace manager configuration.
        /// </summary>
        /// <param name="configuration"></param>
        private void LoadProbeConfigs(Xmlconfig configuration)
        {
            string name = "";
            string workspacePath = "";
            _probeLibs.Clear();
            if (null == configuration)
                return;

            List<ConfigSetting> configs = configuration.Settings[CFG_PROBES].GetNamedChildren("probeLibrary");
            // Returning here leaves the list empty.
            if (configs == null)
                return;

            foreach (ConfigSetting config in configs)
            {
                try
                {
                    name = ConfigUtils.GetConfigString(config, "name");
                    workspacePath = ConfigUtils.GetConfigString(config, "fullPath");
                }
                catch (System.ApplicationException ae)
                {
                    throw new System.ApplicationException(ae.Message);
                }

                workspacePath = workspacePath.EndsWith("\\") ? workspacePath : workspacePath + "\\"; // preferably, the configuration entries have ending "\"'s , the LogView project
                // does not want this as part of teh value, but it is the native windows format for directories

                ProbeLibConfig probeLib = ProbeLibConfig.createFromConfiguration(workspacePath);
                // Entries that cannot be loaded are skipped and not kept in the configuration
                // list.
                if (null == probeLib)
                    continue;

                _probeLibs.Add(probeLib);
                // The first library flagged current wins. Later flagged ones are cleared in memory
                // only, because this branch does not save.
                if ((_currentProbeLib == null) && probeLib.IsCurrent)
                {
                    _currentProbeLib = probeLib;
                }
                else if(configs.Count == 1)
                {
                        CurrentProbLib = probeLib;
                }
                else
                {
                    probeLib.IsCurrent = false;
                }
            } // foreach configuration in configs
        }

        /// <summary>
        /// This loads unit conversions from an xml configutaion file. The file
        /// contains conversions for time, length and other values 
        /// depending on the default measurement system(metric or imperial).
        /// </summary>
        /// <param name="unitConversionConfiguration"></param>
        private void LoadUnitConversions(Xmlconfig unitConversionConfiguration)
        {
            _conversions.Clear();
            if (null == unitConversionConfiguration)
                return;

            List<ConfigSetting> configs = unitConversionConfiguration.Settings[CFG_CONV].GetNamedChildren("conversion");

            foreach (ConfigSetting config in configs)
            {
                double factor = 0;
                MeasurementType type;
                UnitType.UnitTypes from;
                UnitType.UnitTypes to;
                try
                {
                    type = (MeasurementType)Enum.Parse(typeof(MeasurementType),
                        ConfigUtils.GetConfigString(config, CFG_CONV_MEASUREMENT_TYPE), true);
                    from = UnitType.GetEnum(ConfigUtils.GetConfigString(config, CFG_CONV_FROM_UNIT));
                    to = UnitType.GetEnum( ConfigUtils.GetConfigString(config, CFG_CONV_TO_UNIT));
                    // The factor is parsed with en-US rules, so "0.3048" uses a dot whatever the
                    // machine's culture is.
                    factor = Convert.ToDouble(ConfigUtils.GetConfigString(config, CFG_CONV_FACTOR), new System.Globalization.CultureInfo("en-US"));
                }
                catch (System.ArgumentException)
                {
                    continue; // skip invalid stuff
                }
                catch (System.FormatException)
                {
                    continue; // skip invalid stuff
                }
                UnitConversion uc = new UnitConversion(type, from, to, factor);
                _conversions.Add(uc);
            } // foreach configuration in configs
        }

        private bool LoadWorkspace(string name, string fullPath)
        {
            bool foundIt = false;

            WorkspaceConfig wc = WorkspaceConfig.createFromConfiguration(fullPath);
            if (null == wc)
            {
                Log.Debug("Could not load workspace: " + name);
                _workspaces.Remove(name);
            }
            else if ((name == wc.Name) && (wc.Name != "") && (wc.Id != ""))
            {
                _currentWorkspace = wc;
                foundIt = true;
            }
            else
            {
                string msg = "Workspace problem, Config name: {0}, Workspace name: {1}, ID: {2}";
                Log.Debug(string.Format(msg, name, wc.Name, wc.Id));
                _workspaces.Remove(name);
            }
            return foundIt;
        }

        /// <summary>
        /// Gets the unit conversions currently in the worksapce.
        /// </summary>
        public List<UnitConversion> Conversions
        {
            get
            {
                return _conversions;
            }
        }

        public ProbeLibConfig CurrentProbLib
        {
            get { return _currentProbeLib; }
            set
            {
                // Setting a library that is not yet in the list adds it in memory only, not to the
                // configuration file.
                if (!_probeLibs.Contains(value))
                    _probeLibs.Add(value);

                if (null != _currentProbeLib)
                {
                    _currentProbeLib.IsCurrent = false;
                    try
                    {
                        _currentProbeLib.save();
                    }
                    catch (CaltetixConfigurationException ge)
                    {
                        Log.Error("ERROR saving probe library configuration: " + value.Name + " " + ge.Message);
                    }
                }

                _currentProbeLib = value;
                // A null value throws here, after the previous library has already been
                // un-flagged.
                _currentProbeLib.IsCurrent = true;
                try
                {
                    _currentProbeLib.save();
                }
                catch (CaltetixConfigurationException ge)
                {
                    Log.Error("ERROR saving probe library configuration: " + value.Name + " " + ge.Message);
                }
            }
        }

        /// <summary>
        /// Gets an array of project configs from the current active workspace.
        /// </summary>
        public ProjectConfig[] CurrentProjects
        {
            get
            {
                // Throws when no workspace is current.
                return _currentWorkspace.getProjects();
            }
        }

        /// <summary>
        /// Gets and sets the current workspace.
        /// </summary>
        public WorkspaceConfig CurrentWorkspace
        {
            get { return _currentWorkspace; }
            set
            {
                // Adds an unknown workspace by name in memory; it is written to the file only when
                // the configurations are next saved.
                if (!_workspaces.ContainsKey(value.Name))
                    _workspaces.Add(value.Name, value.FullPath);

                if (null != _currentWorkspace)
                {
                    _currentWorkspace.IsCurrent = false;
                    try
                    {
                        _currentWorkspace.save();
                    }
                    catch (CaltetixConfigurationException gce)
                    {
                        Log.Error("ERROR saving workspace configuration: " + value.Name + " " + gce.Message);
                    }
                }

                _currentWorkspace = value;
                _currentWorkspace.IsCurrent = true;
                try
                {
                    _currentWorkspace.save();
                }
                catch (CaltetixConfigurationException gce)
                {
                    Log.Error("ERROR saving workspace configuration: " + value.Name + " " + gce.Message);
                }

            }
        }

        /// <summary>
        /// This static method is the entry point to accessing the
        /// manager properties and other members. This static
        /// method properties are available immediatedly 
        /// after the WorkspaceManager is loaded. To create one use 
        /// the following:
        /// 
        /// WorkspaceManager.initializeConfiguration(logViewConfigFile) for default locations to application config and 
        ///         conversions files
        /// 
        ///  WorkspaceManager.initializeConfiguration(appConfigFileName, convertConfigFileName) for locations specified in the two string
        /// parameters.
        /// </summary>
        public static WorkspaceManager Instance
        {
            get
            {
                // Returns null until one of the initialize or create methods has run. getInstance
                // instead makes an empty manager with no configuration.
                return _pmInstance;
            }
        }

        /// <summary>
        /// The preferences file holds user specific information like
        /// how the user whats the files sorted before opening up a log event.
        /// 
        /// </summary>
        public Preferences Preferences
        {
            get { return _preferences; }
        }

        /// <summary>
        /// Gets all the probe library configurations loaded from the main workspace configuration file
        /// as ProbeLibConfig objects.
        /// </summary>
        public List<ProbeLibConfig> ProbeLibrarys
        {
            // This returns the live list, so changes made by callers are not committed to the
            // file.
            get { return _probeLibs; }
        }

        /// <summary>
        /// Gets the names of all workspaces configurations found
        /// in the main workspace configuration.
        /// </summary>
        /// <returns>A string array of workspace names or null if
        /// no workspaces are configured.</returns>
        public string[] WorkspaceNames
        {
            get
            {
                // An empty list gives null rather than an empty array.
                if (_workspaces.Count == 0)
                    return null;
                return _workspaces.Keys.ToArray<string>();
            }
        }
    }
}
