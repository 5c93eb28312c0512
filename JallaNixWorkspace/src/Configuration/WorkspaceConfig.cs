/*
 * Represents one workspace: it reads its settings and project entries from an Xmlconfig, holds the
 * projects, and writes them back. Projects are held twice: in a Hashtable keyed by id for lookup,
 * and in orderedList by display position. Loading places each project through FillProjectList at
 * its stored ordinal, then compacts the array when a listed project could not be loaded.
 * addProject, delete and the move methods keep each project's ordinal equal to its array index.
 * save renumbers the projects from the array and saves each one. The Xmlconfig is set only by the
 * loading constructor or saveAsNewConfiguration, and addProject and save both use it.
 */
using JallaNix.XMLConfiguration;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace JallaNix.Workspace.Configuration
{
    /**
     * This class represents a Workspace configuration object. It will read and
     * write the configuration file (.xml).
     */
    public class WorkspaceConfig : BaseConfigObject
    {

        #region Variables
        /**
	     * Configuration element specifying whether this workspace is the current
	     * workspace in the application.
	     */
        private static String CFG_CURRENT = "isCurrent";
        /// <summary>
        /// Setting name for the flag that says whether the temperature gage is shown, stored as a
        /// bool.
        /// </summary>
        private static String CFG_SHOW_TEMP_SENSOR = "showTempGage";
        /// <summary>
        /// Attribute on each project entry that records whether that project is expanded.
        /// </summary>
        private static String CFG_IS_OPEN = "isOpen";

        /**
	     * Reference to Xmlconfig object for handling details of the configuration file.
	     */
        private Xmlconfig workspaceConfiguration = null;

        /**
	     * Flag to denote if the gage containing the temperature sensor should be shown.
	     */
        private bool isTempSensorShown = false;

        /**
	     * Flag to denote if this is the current workspace in the application.
	     */
        private bool isCurrent = false;

        /**
	     * List of the Project configurations in this workspace
	     */
        private Hashtable projects = new Hashtable();
        /// <summary>
        /// Projects by position; after loading, adding, deleting or moving, each project's ordinal
        /// equals its index. Null until loaded, added or requested through getProjects.
        /// </summary>
        private ProjectConfig[] orderedList = null;
        #endregion

        /**
         * Constructor 
         * @param id
         */
        public WorkspaceConfig(String id) :
            base(id, ConfigurationType.WORKSPACE)
        {
            // An empty id is replaced by "wkspc_" plus the local time as yyyyMMdd_HHmmss. A null
            // id is kept as is.
            if ("".Equals(id))
            {
                //			initialize id since it is empty
                Id = "wkspc_" + DateTime.Now.ToString("yyyyMMdd_HHmmss");
            }
        }

        /**
         * Non-default constructor - It calls the default constructor first.
         * @param id
         * @param name
         * @param description
         */
        public WorkspaceConfig(String id, String name, String description, String fullPath, bool isCurrent) :
            this(id)
        {
            this.Name = name;
            this.Description = description;
            // A trailing backslash is added when missing, so joins such as FullPath plus a project
            // id name a subfolder.
            this.FullPath = (fullPath.EndsWith(@"\")) ? fullPath : fullPath + @"\";
            this.isCurrent = isCurrent;
        }

        /**
         * Constructor - initializes the object from Xmlconfig object
         * @param workspaceConfiguratio
         */
        public WorkspaceConfig(Xmlconfig workspaceConfiguration) : this(workspaceConfiguration.Settings[CFG_ID].Value)
        {
            this.workspaceConfiguration = workspaceConfiguration;

            String path = workspaceConfiguration.GetPath();
            this.FullPath = (path.EndsWith(@"\")) ? path : path + @"\";
            this.Name = workspaceConfiguration.Settings[CFG_NAME].Value;
            this.Description = workspaceConfiguration.Settings[CFG_DESCRIPTION].Value;
            this.DateCreated = workspaceConfiguration.Settings[CFG_CREATION_DATE].Value;
            this.isCurrent = workspaceConfiguration.Settings[CFG_CURRENT].BoolValue;
            Log.Debug("Workspace " + this.Name + " init using XMLConfiguration - " + ((this.isCurrent) ? "Current" : "Not Current"));
            this.isTempSensorShown = workspaceConfiguration.Settings[CFG_SHOW_TEMP_SENSOR].BoolValue;

            // Each project entry supplies a path relative to the workspace folder and an isOpen
            // flag.
            List<ConfigSetting> projectNodes = workspaceConfiguration.Settings["projects"].GetNamedChildren("project");
            // Sized to the number of entries, so slots stay null for projects that fail to load.
            this.orderedList = new ProjectConfig[projectNodes.Count];
            bool missingProject = false;
            foreach (ConfigSetting cs in projectNodes)
            {
                String projectPath = ConfigUtils.GetConfigString(cs, "path");
                if (null != this.FullPath)
                {
                    projectPath = this.FullPath + projectPath;
                }
                ProjectConfig project = ProjectConfig.createFromConfiguration(projectPath);
                // Only a value equal to "true", in any case, counts as open; anything else is
                // closed.
                bool isOpen = ConfigUtils.GetConfigString(cs, CFG_IS_OPEN).ToLower() == bool.TrueString.ToLower();
                if (null != project)
                {
                    project.IsExpanded = isOpen;
                    // Two entries with the same project id make Hashtable.Add throw, and that
                    // exception is not caught here.
                    this.projects.Add(project.Id, project);
                    try
                    {
                        // A project that cannot be placed is logged and left out of orderedList,
                        // but it stays in the Hashtable.
                        FillProjectList(project);
                    }
                    catch (IndexOutOfRangeException exOOR)
                    {
                        Log.Error("Error initializing workspace: " + this.Name + " - invalid project ordinal position." + exOOR.Message);
                        continue;
                    }
                }
                else
                {
                    Log.Debug("Project corresponding to path \"" + projectPath + "\" is missing!");
                    missingProject = true;
                }

            }
            // Removes null slots and renumbers the rest from 0. For example, [A, null, C] becomes
            // [A, C], and C's ordinal moves from 2 to 1.
            if (missingProject)
            {
                int i = 0;
                List<ProjectConfig> list = new List<ProjectConfig>();
                foreach (ProjectConfig p in this.orderedList)
                {
                    if (null != p)
                    {
                        list.Add(p);
                        p.SetOrdinal(i++);
                    }
                }
                this.orderedList = list.ToArray();
            }
        }

        /**
         * Inserts project in ordered list.
         * @param project
         */
        private void FillProjectList(ProjectConfig project)
        {
            // Places the project at its stored ordinal, or at the next free slot after it if that
            // slot is taken. An ordinal at or beyond the end of the array goes to the first free slot.
            int ordinal = project.OrdinalPosition;
            if (ordinal >= this.orderedList.Count())
            {
                int index = 0;
                // The post-increment leaves index one past the free slot, hence the minus one
                // below. If the array has no free slot, the loop reads past its end and throws
                // IndexOutOfRangeException.
                while (this.orderedList[index++] != null)
                    ;
                ordinal = index - 1;
            }
            else
            {
                // Example with three slots and slot 1 taken: ordinal 1 moves on to slot 2. An
                // ordinal of 5 instead takes slot 0, the first free one.
                while (ordinal < this.orderedList.Count() && this.orderedList[ordinal] != null)
                    ordinal++;
                // No free slot after the stored ordinal: take the first free slot. If every slot is
                // full, the index is -1 and the write below throws IndexOutOfRangeException.
                if (ordinal == this.orderedList.Count())
                    ordinal = Array.IndexOf(this.orderedList, null);
            }
            this.orderedList[ordinal] = project;
            // Stores the slot actually used, so the project's ordinal matches its index.
            project.SetOrdinal(ordinal);
        }

        /**
         * This method sets the properties in the Xmlconfig object.
         * @param workspaceConfiguration
         */
        private void setProperties(Xmlconfig workspaceConfiguration)
        {
            // Writes only the single-valued fields; project entries are written by save and
            // addProject.
            workspaceConfiguration.Settings[CFG_ID].Value = Id;
            workspaceConfiguration.Settings[CFG_NAME].Value = Name;
            workspaceConfiguration.Settings[CFG_DESCRIPTION].Value = Description;
            workspaceConfiguration.Settings[CFG_CURRENT].BoolValue = isCurrent;
            workspaceConfiguration.Settings[CFG_CREATION_DATE].Value = DateCreated;
            workspaceConfiguration.Settings[CFG_SHOW_TEMP_SENSOR].BoolValue = isTempSensorShown;
        }

        /**
         * Adds project configuration to list of project configurations
         * @param project
         */
        public void addProject(ProjectConfig project)
        {
            //		Check to see if the Project id and name are valid and unique
            if (null == project.Id || project.Id.Length == 0
                || projects.ContainsKey(project.Id))
            {
                // Null, empty and already-used ids all end here.
                throw new CaltetixConfigurationException("Project with this ID already exists");
            }

            // Names must differ by exact, case-sensitive comparison. These checks run before the
            // project's configuration is written, so a rejected project writes nothing.
            foreach (ProjectConfig aProject in projects.Values)
            {
                if (aProject.Name.Equals(project.Name))
                {
                    throw new CaltetixConfigurationException("Project with Name: "
                        + project.Name + " already exists");
                }
            }
            //		Now add project
            project.saveAsNewConfiguration(FullPath + project.Id);
            projects.Add(project.Id, project);

            if (null == this.orderedList) this.orderedList = new ProjectConfig[0];
            // Grows the array by one and appends the project. For example, with three projects the
            // new one gets index and ordinal 3.
            ProjectConfig[] tempList = new ProjectConfig[this.orderedList.Length + 1];
            int i = 0;
            for (; i < this.orderedList.Length; ++i)
                tempList[i] = this.orderedList[i];
            tempList[i] = project;
            this.orderedList = tempList;
            project.SetOrdinal(i);

            ConfigSetting cs = workspaceConfiguration.Settings["projects/project##"];
            cs["id"].Value = project.Id;
            // The path is the id, relative to the workspace folder, matching how the loading
            // constructor joins it to FullPath.
            cs["path"].Value = project.Id;
            cs["isOpen"].BoolValue = false;

            try
            {
                // A failed Commit is only logged; the project stays in both collections.
                workspaceConfiguration.Commit();
            }
            catch (Exception ex)
            {
                Log.Error("ERROR saving new Project in workspace configuration: ", ex);
            }
        }

        public bool ContainsProject(String id)
        {
            if (this.projects.ContainsKey(id))
                return true;
            else
                return false;
        }

        /**
         * Creates a Workspace configuration object from a <code>Xmlconfig</code>
         * read from disk.
         * 
         * @param workspaceConfigPath
         * @return
         */

        public static WorkspaceConfig createFromConfiguration(String workspaceConfigPath)
        {
            WorkspaceConfig workspaceConfig = null;

            Xmlconfig workspaceConf = ConfigUtils.getConfiguration(workspaceConfigPath,
                    WKSPC_CONFIG_FILE);

            if (null != workspaceConf)
            {
                // Null is returned when no configuration file is found at the path.
                workspaceConfig = new WorkspaceConfig(workspaceConf);
            }

            return workspaceConfig;
        }

        public override bool delete(BaseConfigObject childObject)
        {
            // Passes when the runtime type is ProjectConfig or a type that ProjectConfig derives
            // from.
            if (childObject.GetType().IsAssignableFrom(typeof(ProjectConfig)))
            {
                try
                {
                    ProjectConfig p = (ProjectConfig)childObject;
                    projects.Remove(p.Id);
                    // Clears the slot at the project's ordinal, then copies the remaining projects
                    // into a new array sized to the Hashtable count and renumbers them. For
                    // example, deleting B from [A, B, C] gives [A, C], with C's ordinal going from
                    // 2 to 1.
                    this.orderedList[p.OrdinalPosition] = null;
                    ProjectConfig[] temp = new ProjectConfig[projects.Count];
                    for (int i = 0, j = 0; i < orderedList.Length; i++)
                    {
                        if (orderedList[i] != null)
                        {
                            temp[j] = orderedList[i];
                            temp[j].SetOrdinal(j++);
                        }
                    }
                    orderedList = temp;
                    // If save throws, false is returned, but the project is already gone from
                    // memory.
                    save();
                }
                catch (CaltetixConfigurationException e)
                {
                    Log.Error("Workspace delete failed: " + e.Message);
                    return false;
                }
            }
            else
            {
                Log.Error("Workspace delete failed: wrong object type: "
                    + childObject.GetType().Name);
                return false;
            }
            return true;
        }

        public DataLoggerConfig findDataLogger(String loggerID)
        {
            DataLoggerConfig logger = null;
            // Projects are searched in Hashtable order, and the first logger found is returned.
            foreach (ProjectConfig p in projects.Values)
            {
                logger = p.findDataLogger(loggerID);
                if (null != logger)
                {
                    break;
                }
            }
            return logger;
        }

        /**
         * @see BaseConfigObject#getLabel()
         */
        public override String GetLabel()
        {
            // Falls back to Description when Name is null.
            return (null != Name) ? Name : Description;
        }

        /**
         * 
         * @param id
         * @return
         */
        public ProjectConfig GetProject(String id)
        {
            // Returns null for an unknown id.
            if (projects.ContainsKey(id))
                return (ProjectConfig)projects[id];
            else
                return null;
        }


        public String GetProjectId(String name)
        {
            // Searches in display order and returns "" rather than null when no name matches
            // exactly.
            foreach (ProjectConfig p in this.orderedList)
            {
                if (null != p)
                {
                    if (p.Name == name) return p.Id;
                }
            }

            return "";
        }

        public String GetProjectName(String id)
        {
            // Returns "" for an unknown id.
            if (projects.ContainsKey(id))
                return ((ProjectConfig)projects[id]).Name;
            else
                return "";
        }

        public ProjectConfig[] getProjects()
        {
            // Returns the live array, not a copy, after replacing a null array with an empty one.
            if (null == this.orderedList) this.orderedList = new ProjectConfig[0];

            return this.orderedList;
        }

        /**
         * 
         * @param workspaceConfigPath
         * @return flag = true denotes it is current workspace, false otherwise
         */
        public static bool IsCurrentWorkspace(String workspaceConfigPath)
        {
            // Reads only the current flag, without building a WorkspaceConfig; a missing file
            // counts as not current.
            Xmlconfig workspaceConf = ConfigUtils.getConfiguration(workspaceConfigPath,
                    WKSPC_CONFIG_FILE);
            if (null == workspaceConf)
            {
                return false;
            }
            else
                return workspaceConf.Settings[CFG_CURRENT].BoolValue;
        }

        /**
         * Changes the position of this workspace project to the order before than the current value
         * @param projectConfig
         */
        public void moveProjectUp(ProjectConfig projectConfig)
        {
            // Swaps the project with the one before it and updates both ordinals. For example,
            // ordinal 2 trades places with ordinal 1; position 0 is left alone.
            if (projectConfig.OrdinalPosition > 0)
            {
                int newPos = projectConfig.OrdinalPosition - 1;
                orderedList[projectConfig.OrdinalPosition] = orderedList[newPos];
                orderedList[projectConfig.OrdinalPosition].SetOrdinal(projectConfig.OrdinalPosition);
                orderedList[newPos] = projectConfig;
                projectConfig.SetOrdinal(newPos);
            }
        }

        /**
         * Changes the position of this workspace project to the order later than the current value
         * @param projectConfig
         */
        public void moveProjectDown(ProjectConfig projectConfig)
        {
            // For the last project, reading the next slot throws before anything changes, and the
            // catch turns this into no move.
            if (projectConfig.OrdinalPosition >= 0)
            {
                try
                {
                    int newPos = projectConfig.OrdinalPosition + 1;
                    orderedList[projectConfig.OrdinalPosition] = orderedList[newPos];
                    orderedList[projectConfig.OrdinalPosition].SetOrdinal(projectConfig.OrdinalPosition);
                    orderedList[newPos] = projectConfig;
                    projectConfig.SetOrdinal(newPos);
                }
                catch (IndexOutOfRangeException)
                {
                }
            }
        }

        /// <summary>
        /// Creates or clears the document and writes only the single-valued fields. Project entries
        /// and FullPath are not touched, and the creation date is reset to now.
        /// </summary>
        public void saveAsNewConfiguration(String workspaceConfigPath)
        {
            if (null == workspaceConfiguration)
            {
                workspaceConfiguration = ConfigUtils.createNewConfiguration(
                        workspaceConfigPath, WKSPC_CONFIG_FILE, "configuration");
            }
            else
            {
                //			clear out the earlier children
                workspaceConfiguration.Settings["configuration"].RemoveChildren();
            }
            this.DateCreated = getCurrentDate();
            setProperties(workspaceConfiguration);
            try
            {
                workspaceConfiguration.Save(workspaceConfiguration.GetPath()
                        + workspaceConfiguration.GetFile());
            }
            catch (CaltetixConfigurationException e)
            {
                Log.Log(NLog.LogLevel.Error, "Error saving new project configuration: " + e.Message);
            }
        }

        /**
         * @see BaseConfigObject#save()
         */
        public override void save()
        {
            // Needs a document from loading or from saveAsNewConfiguration.
            if (null == workspaceConfiguration)
            {
                throw new CaltetixConfigurationException(
                        "Invalid save operation.  Configuration does not exist for this workspace.");
            }
            // The projects node is emptied and rebuilt from orderedList, so the file's order
            // matches the array.
            workspaceConfiguration.Clean();
            setProperties(workspaceConfiguration);
            int newOrdPos = 0;
            //		now save children
            workspaceConfiguration.Settings["projects"].RemoveChildren();

            if (null != orderedList)
            {
                foreach (ProjectConfig project in orderedList)
                {
                    if (null != project)
                    {
                        ConfigSetting cs = workspaceConfiguration.Settings["projects/project##"];
                        cs["id"].Value = project.Id;
                        cs["path"].Value = project.Id;
                        cs["isOpen"].BoolValue = project.IsExpanded;
                        try
                        {
                            workspaceConfiguration.Commit();
                        }
                        catch (Exception ex)
                        {
                            Log.Error("ERROR saving new child in workspace configuration: ", ex);
                            continue;
                        }
                        // Only entries that committed get a new ordinal. For example, if the
                        // second of three fails, the third gets 1.
                        project.SetOrdinal(newOrdPos++);
                        // Each project is saved after its ordinal is set, so its own file holds
                        // the new position.
                        project.save();
                    }
                }
            }
            try
            {
                workspaceConfiguration.Save(workspaceConfiguration.GetPath()
                        + workspaceConfiguration.GetFile());
            }
            catch (CaltetixConfigurationException e)
            {
                Log.Error("Error saving workspace configuration: " + e.Message);
                // Unlike the other save failures in this class, this one is rethrown to the
                // caller.
                throw;
            }
        }

        /**
         * @param name
         * @param desciption
         */
        public void UpdateParams(String name, String desciption)
        {
            // Changes memory only; save writes the new values.
            this.Name = name;
            this.Description = desciption;
        }

        #region Accessors
        /// <summary>
        /// Stored by setProperties on the next save or saveAsNewConfiguration.
        /// </summary>
        public bool IsCurrent
        {
            set
            {
                this.isCurrent = value;
            }

            get
            {
                return this.isCurrent;
            }
        }
        #endregion
    }
}
