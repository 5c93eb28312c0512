using JallaNix.Workspace.Configuration;
using BelveLio.Settings.Project;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using Caltetix.Controller;
using Caltetix.Settings.Datalogger;
using Caltetix.Settings.Sensor;
using JallaNix.Workspace.Models;

namespace Caltetix.View
{
    /// <summary>
    /// Side-panel tree of workspace, projects, data loggers and sensors. Each node's Tag holds its
    /// config object, except the placeholder sensor node under each logger, whose Tag is null.
    /// </summary>
    public class ProjectExplorer : System.Windows.Forms.TreeView
    {
        /// <summary>
        /// These indices must follow the order in which InitializeTreeView adds the images to
        /// _myImageList: closed workspace, project, logger, sensor, open workspace.
        /// </summary>
        private const int WRKSPC_CLOSED_IMG = 0;
        private const int PROJECT_IMG = 1;
        private const int DATALOGGER_IMG = 2;
        private const int SENSOR_IMG = 3;
        private const int WRKSPC_OPEN_IMG = 4;
        /// <summary>
        /// While true, AfterSelect does nothing. This keeps selections made in code, such as
        /// setting SelectedNode in PaintSelectedNode, from running SetExplorerVars again.
        /// </summary>
        private bool _noReselect = false;
        private bool _hiRes = false;
        private TreeNode _currentNodeSelection = null;
        /// <summary>
        /// Node last painted with highlight colours, so AfterSelect can reset its colours once the
        /// next selection is accepted.
        /// </summary>
        private TreeNode _nodeToDeselect = null;
        /// <summary>
        /// Holds "Workspace", "Project", "Datalogger" or "Sensor". FindNodeToSelect switches on
        /// these exact strings.
        /// </summary>
        private string _currentlyDisplaying = "";
        private WorkspaceConfig _currentWorkspaceConfig = null;
        private ProjectConfig _currentProjectConfig = null;
        private DataLoggerConfig _currentLoggerConfig = null;
        private SensorConfig _currentSensorConfig = null;
        private ImageList _myImageList = null;

        // This is the parent context menu system for the project explorer
        private MenuItem _mnuSwWrkspc = new MenuItem();
        private MenuItem _mnuAddSensor = new MenuItem();
        private MenuItem _mnuAddProj = new MenuItem();
        private MenuItem _mnuAddLogger = new MenuItem();
        private MenuItem _mnuEditSets = new MenuItem();

        private System.ComponentModel.IContainer components = null;

        //
        // Gets the currently highlighted (selected) node object
        //
        public TreeNode CurrentNodeSelection
        {
            get { return(_currentNodeSelection); }
        }

        //
        // Allows the explorer context menu to know what object we are looking at
        // when we right clicked on it (For the purposes of adding a sensor, add datalogger, etc...)
        //
        public string CurrentlyDisplaying
        {
            get { return (_currentlyDisplaying); }
        }

        //
        // Gets the current item that is selected
        //
        public BaseConfigObject CurrentSelection
        {
            // Throws when nothing has been selected yet, because _currentNodeSelection starts out
            // null.
            get { return((BaseConfigObject) _currentNodeSelection.Tag); }
        }

        public bool IsDataLoggerSelected
        {
            get { return (((BaseConfigObject)_currentNodeSelection.Tag).ConfigType == ConfigurationType.DATA_LOGGER); }
        }

        public bool IsProjectSelected
        {
            get { return (((BaseConfigObject)_currentNodeSelection.Tag).ConfigType == ConfigurationType.PROJECT); }
        }

        #region Accessors
        public WorkspaceConfig CurrentWorkspaceConfig
        {
            get { return (_currentWorkspaceConfig); }
            set { _currentWorkspaceConfig = value; }
        }

        public ProjectConfig CurrentProjectConfig
        {
            get { return (_currentProjectConfig); }
            set { _currentProjectConfig = value; }
        }

        public DataLoggerConfig CurrentLoggerConfig
        {
            get { return (_currentLoggerConfig); }
            set { _currentLoggerConfig = value; }
        }

        public SensorConfig CurrentSensorConfig
        {
            get { return (_currentSensorConfig); }
            set { _currentSensorConfig = value; }
        }
        #endregion

		public ProjectExplorer(WorkspaceConfig wrkSpcConfig, bool isHiRes)
		{
			InitializeComponent();
			
			// The designer code sets Name to "ProjectExplorer", and this assignment replaces it.
			this.Location = new System.Drawing.Point(0,0);
			this.Name = "treeView1";
			
			_hiRes = isHiRes;
						
			InitializeTreeView(wrkSpcConfig);
		}

        //
        // This function deletes the entire treeview
        //
        private void DeleteTree()
        {
            if (Nodes != null && Nodes.Count > 0)
            {
                Nodes.Clear();
            }
        }

        //
        // Draws the project explore tree based on the Workspace data structure
        //
        private void DrawTree(WorkspaceConfig parent)
        {
            int projCount = 0;
            int logrCount = 0;
            _currentWorkspaceConfig = parent;

            BeginUpdate();
			// The image list is attached before ImageSize is set, so the size applies to the list
			// the tree uses.
			ImageList = _myImageList;
			
			// Add the Workspace as the root node
			Nodes.Add(parent.Name);
			Nodes[0].ImageIndex = WRKSPC_CLOSED_IMG;
			Nodes[0].Tag = parent;

			if (_hiRes)
				ImageList.ImageSize = new System.Drawing.Size(32,32);
			else
				ImageList.ImageSize = new System.Drawing.Size(22,16);
			
			ProjectConfig[] projList = parent.getProjects();
			
			// Iterate through each project
			foreach (ProjectConfig project in projList)
			{
				// Project nodes are addressed by projCount, so it must equal the index of the node
				// just added.
				Nodes[0].Nodes.Add(project.Name);
				Nodes[0].Nodes[projCount].ImageIndex 			= PROJECT_IMG;
				Nodes[0].Nodes[projCount].SelectedImageIndex 	= PROJECT_IMG; // When item is SELECTED show this icon
				Nodes[0].Nodes[projCount].Tag 					= project;
										
				// Now we iterate through the dataloggers
				List<DataLoggerConfig> loggersList = project.getDataLoggers();
				// The logger index restarts for each project because it indexes that project's
				// child collection.
				logrCount = 0;
				foreach (DataLoggerConfig dlog in loggersList)
				{
					Nodes[0].Nodes[projCount].Nodes.Add(dlog.GetLabel());
					Nodes[0].Nodes[projCount].Nodes[logrCount].ImageIndex = DATALOGGER_IMG;
					Nodes[0].Nodes[projCount].Nodes[logrCount].SelectedImageIndex = DATALOGGER_IMG;
					Nodes[0].Nodes[projCount].Nodes[logrCount].Tag = dlog;
					// Placeholder child so the logger node shows an expand glyph. AfterExpand
					// replaces it with the real sensors or clears it.
					Nodes[0].Nodes[projCount].Nodes[logrCount].Nodes.Add("TBD");
                    Nodes[0].Nodes[projCount].Nodes[logrCount].Nodes[0].ImageIndex = SENSOR_IMG;
                    Nodes[0].Nodes[projCount].Nodes[logrCount].Nodes[0].Tag = null;
					Nodes[0].Nodes[projCount].Nodes[logrCount].Nodes[0].SelectedImageIndex = SENSOR_IMG;
					logrCount++;
				}
				projCount++;
			}
			
			// The root is expanded first so the project nodes can show as expanded beneath it.
			Nodes[0].Expand();
			
			// Reset the counter
			projCount = 0;
			
			// Set which projects where expanded when the view closed
			foreach (ProjectConfig project in projList)
			{
				// Expand raises AfterExpand, which sets IsExpanded to true again, so the saved
				// flag is left as it was.
				if (project.IsExpanded) Nodes[0].Nodes[projCount].Expand();
				projCount++;
			}
			
			// If the loop ran zero times the workspace has no projects, and the root is collapsed
			// again.
			if (projCount == 0) Nodes[0].Collapse();
			else Nodes[0].SelectedImageIndex = WRKSPC_OPEN_IMG;
			
			EndUpdate();
		}

		//
		// Initializes the project explorer tree. Creates project nodes for each project in the
		// workspace, and logger nodes and sensor nodes for each logger in each project.
		//
		private void InitializeTreeView(WorkspaceConfig parent)
		{
			// A tree view for the Project Explorer window
			_myImageList = new ImageList();
			_myImageList.Images.Add(Caltetix.Properties.Resources.IMG_WRKSPC_CLOSED);
			_myImageList.Images.Add(Caltetix.Properties.Resources.IMG_PROJECT);
			_myImageList.Images.Add(Caltetix.Properties.Resources.IMG_DATALOGGER);
            _myImageList.Images.Add(Caltetix.Properties.Resources.IMG_SENSOR);
			_myImageList.Images.Add(Caltetix.Properties.Resources.IMG_WRKSPC_OPEN);
			
			DrawTree(parent);
			Visible = true;
			
			// Add event handler so that we know when an element is selected
			AfterSelect 	+= new TreeViewEventHandler (ProjectExplorer_AfterSelect);
			AfterExpand 	+= new TreeViewEventHandler (ProjectExplorer_AfterExpand);
			AfterCollapse 	+= new TreeViewEventHandler (ProjectExplorer_AfterCollapse);
			
			// Here we initialize the context menu for the project explorer
			ContextMenu menu = new ContextMenu();
			
			_mnuSwWrkspc.Text = "Switch Workspace";
			_mnuSwWrkspc.Click += new EventHandler(this.SwitchWorkspaceMenu_Click);
			
			menu.MenuItems.Add(_mnuSwWrkspc);
			
			_mnuAddProj.Text = "Add Project";
			_mnuAddProj.Click += new EventHandler(this.AddProjectMenu_Click);
			menu.MenuItems.Add(_mnuAddProj);
			
			_mnuAddLogger.Text = "Add Logger";
			_mnuAddLogger.Click += new EventHandler(this.AddLoggerMenu_Click);
			menu.MenuItems.Add(_mnuAddLogger);
			
			_mnuAddSensor.Text = "Add Sensor";
			_mnuAddSensor.Click += new EventHandler(this.AddSensorMenu_Click);
			menu.MenuItems.Add(_mnuAddSensor);
			
			MenuItem mDash = new MenuItem();
			mDash.Text = "-";
			menu.MenuItems.Add(mDash);
			
			_mnuEditSets.Text = "Edit Settings";
			_mnuEditSets.Click += new EventHandler(this.EditSettingsMenu_Click);
			menu.MenuItems.Add(_mnuEditSets);
			
			this.ContextMenu = menu;
		}

        //
        // Delegate function to paint the selected node on the foreground thread
        //
        private delegate void ProjectExplorerCallback();

        //
        // May be called from a non-UI thread, so we use an Invoke to access the UI.
        // Updates the new and old nodes so that they are rendered appropriately.
        //
        private void PaintSelectedNode()
        {
            // Invoke runs this method again on the UI thread and blocks the caller until it
            // returns.
            if (this.InvokeRequired)
            {
                // Invoke a call back to this same method from the UI thread
                ProjectExplorerCallback pxc = new ProjectExplorerCallback(PaintSelectedNode);
                this.Invoke(pxc);
            }
            else
            {
                if (Visible && _currentNodeSelection != null)
                {
                    try
                    {
                        // Setting SelectedNode raises AfterSelect, so callers set _noReselect
                        // around this call when that must not run the selection logic.
                        SelectedNode = _currentNodeSelection;
                        SelectedNode.BackColor = SystemColors.Highlight;
                        // Remembered so the highlight colours can be undone on the next accepted
                        // selection.
                        _nodeToDeselect = this.SelectedNode;
                    }
                    catch (Exception e)
                    {
                        // Nothing to do about it - Proplem sometimes starting up
                        string ex = e.Message;
                    }
                }
            }
        }

        private int PopulateSensors(DataLoggerConfig logger, TreeNode logrNode)
        {
            List<SensorConfig> sl = logger.getSensorList();
            int newSenCtr = 0;
            
            // Removes the placeholder or old sensor nodes before counting. From here on the node
            // has no children.
            logrNode.Nodes.Clear();
            
            // First count the sensors that are to be shown
            foreach (SensorConfig thisSensor in sl)
            {
                // LC2x4 and LC2x16 loggers list every sensor. Other models list only enabled
                // sensors. The same test is repeated in the adding loop, so the two must be kept
                // alike.
                if (thisSensor.IsSensorEnabled || 
                    logger.Model == DataLoggerModel.DataLoggerModels.LC2x4 ||
                    logger.Model == DataLoggerModel.DataLoggerModels.LC2x16)
                {
                    newSenCtr++;
                }
            }
            
            // If we have zero enabled sensors, or we couldn't add any, don't do anything
            if (newSenCtr == 0 || newSenCtr == logrNode.Nodes.Count) return newSenCtr;
            // Now add the new nodes
            else
            {
                foreach (SensorConfig thisSensor in sl)
                {
                    if (thisSensor.IsSensorEnabled || 
                        logger.Model == DataLoggerModel.DataLoggerModels.LC2x4 ||
                        logger.Model == DataLoggerModel.DataLoggerModels.LC2x16)
                    {
                        TreeNode senNode = logrNode.Nodes.Add(thisSensor.GetLabel());
                        senNode.ImageIndex = SENSOR_IMG;
                        senNode.Tag = thisSensor;
                        senNode.SelectedImageIndex = SENSOR_IMG;
                    }
                }
                return newSenCtr;
            }
        }

        // Finds the node within the tree based on pre-defined saved varibales
        // This function is used to reselect the previos node instance after
        // the tree has been refreshed
        public void FindNodeToSelect(string displaying)
        {
            // Only the four strings set in SetExplorerVars are handled. Any other value returns
            // without repainting.
            switch(displaying)
            {
                case "Project":
                    foreach(TreeNode proj in Nodes[0].Nodes)
                    {
                        // Projects are matched by reference, so the current project config must be
                        // the same object held in the redrawn tree.
                        if((ProjectConfig) proj.Tag == _currentProjectConfig)
                        {
                            _currentNodeSelection = proj;
                            break;
                        }
                    }
                break;
                case "Datalogger":
                    _currentNodeSelection = null;
                    foreach(TreeNode proj in Nodes[0].Nodes)
                    {
                        foreach(TreeNode logger in proj.Nodes)
                        {
                            // Loggers are matched by Id rather than by reference, so a logger
                            // config rebuilt from its configuration still finds its node.
                            if(((DataLoggerConfig) logger.Tag).Id == _currentLoggerConfig.Id)
                            {
                                _currentNodeSelection = logger;
                                break;
                            }
                        }
                        if(_currentNodeSelection != null)
                        {
                            // No need to look through more projects
                            break;
                        }
                    }
                break;
                case "Sensor":
                    _currentNodeSelection = null;
                    TreeNode currLogNode = null;
                    foreach(TreeNode proj in Nodes[0].Nodes)
                    {
                        foreach(TreeNode logger in proj.Nodes)
                        {
                            if(((DataLoggerConfig) logger.Tag).Id == _currentLoggerConfig.Id)
                            {
                                currLogNode = logger;
                            }
                            // Sensors are matched by reference. Sensor nodes exist only under
                            // loggers whose sensors have been populated.
                            foreach(TreeNode sensor in logger.Nodes)
                            {
                                if((SensorConfig) sensor.Tag == _currentSensorConfig)
                                {
                                    _currentNodeSelection = sensor;
                                    break;
                                }
                            }
                            if(_currentNodeSelection != null)
                            {
                                // No need to look for more sensors
                                break;
                            }
                        }
                        if(_currentNodeSelection != null)
                        {
                            // No need to look through more projects
                            break;
                        }
                    }
                    // The sensor was not found, but its logger's node exists, for example when
                    // that logger has not been expanded. The current sensor is appended there so
                    // the selection has a node to land on.
                    if((_currentNodeSelection == null) && (currLogNode != null))
                    {
                        TreeNode senNode = currLogNode.Nodes.Add(_currentSensorConfig.GetLabel());
					    senNode.ImageIndex = SENSOR_IMG;
					    senNode.Tag = _currentSensorConfig;
					    senNode.SelectedImageIndex = SENSOR_IMG;
                        _currentNodeSelection = senNode;
                    }
                break;
                case "Workspace":
                    _currentNodeSelection = Nodes[0];
                break;
                default:
                return;
            }
            PaintSelectedNode();
        }

        //
        // Restores the given node to its prior expanded and selected state
        // This function is used when adding/deleting/editing a project to restore the project explorer view
        //
        public void RestoreTree(WorkspaceConfig parent, BaseConfigObject configObject)
        {
            // Suppresses AfterSelect while the tree is rebuilt and the previous selection is
            // painted back.
            _noReselect = true;
            
            DeleteTree();
            DrawTree(parent);
            
            // This uses the config passed in, not the old node, because DeleteTree discarded every
            // node that was held before.
            SetExplorerVars(configObject);
            FindNodeToSelect(_currentlyDisplaying);

            _noReselect = false;
        }

        //
        // Selects a datalogger node in the tree
        //
        public void SelectDataloggerNode(DataLoggerConfig dataLogger)
        {
            bool found = false;
            foreach(TreeNode proj in Nodes[0].Nodes)
            {
                foreach(TreeNode logger in proj.Nodes)
                {
                    if(((DataLoggerConfig) logger.Tag).Equals(dataLogger))
                    {
                        _currentNodeSelection = logger;
                        found = true;
                        break;
                    }
                }
                if(found)
                {
                    // No need to look through more projects
                    break;
                }
            }
            if(!found) return;
            
            PaintSelectedNode();
        }

        public bool SetExplorerVars(BaseConfigObject bco)
        {
            string path;
            string id;
            if(bco == null) return(false);

            switch(bco.ConfigType)
            {
                case ConfigurationType.WORKSPACE:
                    _currentlyDisplaying = "Workspace";
                    _currentWorkspaceConfig = (WorkspaceConfig) bco;
                    _currentProjectConfig = null;
                    _currentLoggerConfig = null;
                    _currentSensorConfig = null;
                    
                    _mnuAddProj.Enabled = true;
                    Program.MainForm.DeleteProjectEnabDisab = false; ;
                    Program.MainForm.DeviceConnectMenuEnable = false;
                    
                    _mnuAddLogger.Enabled = false;
                    Program.MainForm.DeleteLoggerEnabDisab = false; ;
                    
                    _mnuAddSensor.Enabled = false;
                break;
                case ConfigurationType.PROJECT:
                    _currentlyDisplaying = "Project";
                    _currentProjectConfig = (ProjectConfig) bco;
                    
                    _mnuAddProj.Enabled = false;
                    Program.MainForm.DeleteProjectEnabDisab = true;
                    Program.MainForm.DeviceConnectMenuEnable = false;
                    
                    _mnuAddLogger.Enabled = true;
                    Program.MainForm.DeleteLoggerEnabDisab = false;
                    
                    _mnuAddSensor.Enabled = false;
                break;
                case ConfigurationType.DATA_LOGGER:
                    _currentlyDisplaying = "Datalogger";
                    if(_currentLoggerConfig != null)
                    {
                        // A different logger (Ids compared case-insensitively) cannot be selected
                        // while the current one is connected. Returning false makes AfterSelect
                        // restore the previous node.
                        if (Navigator.CurrentDataLogger.isConnected() && !((DataLoggerConfig) bco).Id.Equals(Navigator.CurrentDataLogger.getConfiguration().Id, StringComparison.OrdinalIgnoreCase)) {
                            MessageBox.Show("Cannot select another Datalogger while " + Navigator.CurrentDataLogger.getName() + " is connected!", "Invalid Selection",
                                MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                            return false;
                        }
                    }
                    
                    path = bco.FullPath;
                    // The logger config is loaded fresh from its path rather than reusing the
                    // node's Tag object.
                    _currentLoggerConfig = DataLoggerConfig.createFromConfiguration(path);
                    // The path is cut just before the last occurrence of the logger Id, leaving
                    // its parent folder. For example, "C:\ws\P1\L2" with Id "L2" gives "C:\ws\P1",
                    // and the project Id becomes "P1".
                    path = path.Substring(0, path.LastIndexOf(bco.Id) - 1);
                    id = path.Substring(path.LastIndexOf("\\") + 1);
                    
                    _currentProjectConfig = _currentWorkspaceConfig.GetProject(id);
                   
                    // The navigator takes the freshly loaded config unless it holds a connected logger
                    // with the same Id, so a connected logger is kept and edits reach the one used next.
                    if (Navigator.CurrentDataLogger == null || !Navigator.CurrentDataLogger.isConnected() || !_currentLoggerConfig.Id.Equals(Navigator.CurrentDataLogger.getConfiguration().Id, StringComparison.OrdinalIgnoreCase)) Navigator.setCurrentDataLogger(_currentLoggerConfig);
                    
                    _mnuAddProj.Enabled = false;
                    Program.MainForm.DeleteProjectEnabDisab = false;
                    Program.MainForm.DeviceConnectMenuEnable = true;
                    
                    _mnuAddLogger.Enabled = false;
                    Program.MainForm.DeleteLoggerEnabDisab = true;

                    // Save our state 
                    bool addSensor = (_currentLoggerConfig.SensorList.Count == 0);
                    // AfterSelect stores the logger node before calling this method; the settings
                    // view's picker calls it with the project's node, so the logger node under it is taken.
                    if (_currentNodeSelection.Tag is ProjectConfig)
                        foreach (TreeNode logrNode in _currentNodeSelection.Nodes)
                            if (((DataLoggerConfig) logrNode.Tag).Id == _currentLoggerConfig.Id) _currentNodeSelection = logrNode;
                    PopulateSensors(_currentLoggerConfig, _currentNodeSelection);
                    _mnuAddSensor.Enabled = addSensor;
                break;
                case ConfigurationType.SENSOR:
                    path = ((SensorConfig) bco).FullPath;
                    // A sensor's parent folder is its logger. Here path becomes the logger's
                    // folder and id the logger Id, as in the example above.
                    path = path.Substring(0, path.LastIndexOf(bco.Id) - 1);
                    id = path.Substring(path.LastIndexOf("\\") + 1);

                    DataLoggerConfig dlc = null;
                    // Since a Datalogger is required for this to exist, we reuse the current
                    // datalogger if it matches this one, otherwise we simply build the datalogger config
                    if(_currentLoggerConfig == null || _currentLoggerConfig.Id != id)
                        dlc = DataLoggerConfig.createFromConfiguration(path);
                    else
                        dlc = _currentLoggerConfig;
                    
                    // Guarantees that the navigator has a logger before the comparison below
                    // dereferences it.
                    if(null == Navigator.CurrentDataLogger)
                        SetCurrentLoggerAndProject(dlc);
                        
                    // When a different logger is needed, the switch happens only if the current
                    // one is not connected. Otherwise the selection is refused.
                    if(!Navigator.CurrentDataLogger.getConfiguration().Equals(dlc))
                    {
                        if(!Navigator.CurrentDataLogger.isConnected())
                        {
                            SetCurrentLoggerAndProject(dlc);
                        }
                        else
                        {
                            MessageBox.Show("Cannot select Sensor while another Datalogger is connected!", "Invalid Selection",
                                MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                            return false;
                        }
                    }
                   
                    _currentlyDisplaying = "Sensor";
                    _currentSensorConfig = (SensorConfig) bco;
                    
                    _mnuAddProj.Enabled = false;
                    Program.MainForm.DeleteProjectEnabDisab = false;
                    Program.MainForm.DeviceConnectMenuEnable = true;
                    
                    _mnuAddLogger.Enabled = false;
                    Program.MainForm.DeleteLoggerEnabDisab = false;
                   
                    _mnuAddSensor.Enabled = false;
                break;
                default:
                break;
            }
            return(true);
        }

        //
        // Sets the localized and persistent
        // datalogger and porject variables
        //
        void SetCurrentLoggerAndProject(DataLoggerConfig dlc)
        {
            // Uses the same path rule as SetExplorerVars: cut before the logger Id, then take the
            // last folder name as the project Id.
            string id = dlc.Id;
            string path = dlc.FullPath;
            
            _currentLoggerConfig = dlc;
            Navigator.setCurrentDataLogger(_currentLoggerConfig);
            
            path = path.Substring(0, path.LastIndexOf(id) - 1);
            id = path.Substring(path.LastIndexOf("\\") + 1);

            _currentProjectConfig = _currentWorkspaceConfig.GetProject(id);
        }

        //
        // This event handler is called when a context menu item is selected (right-clicked upon)
        //
        private void AddProjectMenu_Click(object sender, EventArgs e)
        {
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;

            // The menu item is enabled only while the workspace is displayed, so the selection is
            // the root node and its Tag is the WorkspaceConfig.
            TreeNode workSpace = _currentNodeSelection;
            ProjectPropertiesDialog ppd = new ProjectPropertiesDialog (workSpace);

            if (ppd.ShowDialog() == DialogResult.OK)
            {   
				System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
				
				TreeNode projectNode = new TreeNode (ppd.Project.Name);
                projectNode.Tag = ppd.Project;
                workSpace.Nodes.Add(projectNode);

                // RestoreTree rebuilds the whole tree from the workspace, so the node added just
                // above is replaced. The new project becomes the selection.
                Program.MainForm.ProjectExplorer.RestoreTree((WorkspaceConfig) workSpace.Tag, ppd.Project);
                Cursor.Current = Cursors.Default;
			}
			ppd.Dispose();
            Program.MainForm.Visible = true;
        }

        //
        // This event handler is called when a context menu item is selected (right-clicked upon)
        //
        private void AddLoggerMenu_Click(object sender, EventArgs e)
        {
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;

            // Add Logger is enabled only while a project is displayed, so the Tag cast to
            // ProjectConfig matches.
            TreeNode project = _currentNodeSelection;
            DataLoggerPropertiesDialog dpd = new DataLoggerPropertiesDialog (project, (ProjectConfig) project.Tag);
            dpd.ShowDialog();
            
            Visible = true;
            Program.MainForm.Visible = true;
        }

        //
        // This event handler is called when a context menu item is selected (right-clicked upon)
        //
        private void AddSensorMenu_Click(object sender, EventArgs e)
        {
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;

            // Add Sensor is enabled only for a logger with no sensors, and the dialog works with
            // the current logger config rather than the node's Tag.
            TreeNode logger = _currentNodeSelection;
            SensorPropertiesDialog spd = new SensorPropertiesDialog(logger, _currentLoggerConfig);
            spd.ShowDialog();
            spd.Dispose();

            Visible = true;
            Program.MainForm.Visible = true;
        }
/**  The remaining context menu handlers are pretty straight-forward. Except for one.
 *  The EditSettingsMenu_Click handler calls a similar handler in the main form. This is so other parts 
 *  of the project can effectively edit settings as well.
 */   
        private void EditSettingsMenu_Click(object sender, EventArgs e)
        {
            Program.MainForm.EditExplorerElement();
        }
        
/**  The next 2 handlers deal with what will happen to the project explorer tree
 *   when a node is expanded or collapsed.
 */    
        //
        // This method fires when an expandable node in the tree has just had it's branches collapsed
        //
        private void ProjectExplorer_AfterCollapse(object sender, TreeViewEventArgs e)
        {
			// Every node reaching here needs a config Tag, because the cast runs before the type
			// test.
			if (((BaseConfigObject) e.Node.Tag).ConfigType == ConfigurationType.PROJECT)
                ((ProjectConfig) e.Node.Tag).IsExpanded = false;
            else if (((BaseConfigObject) e.Node.Tag).ConfigType == ConfigurationType.WORKSPACE)
			{
				e.Node.ImageIndex = WRKSPC_CLOSED_IMG;
				e.Node.SelectedImageIndex = WRKSPC_CLOSED_IMG;
			}
        }

        //
        // This method fires when a node is expanded - it uses the config object held in the tag
        // that was created in the DrawTree() Method. A project is marked as expanded, the workspace
        // shows its open icon, and a datalogger loads its sensors if needed and lists them.
        //
        private void ProjectExplorer_AfterExpand(object sender, TreeViewEventArgs e)
        {
            switch(((BaseConfigObject) e.Node.Tag).ConfigType)
            {
                case ConfigurationType.PROJECT:
                    ((ProjectConfig) e.Node.Tag).IsExpanded = true;
                break;
                case ConfigurationType.WORKSPACE:
					e.Node.ImageIndex = WRKSPC_OPEN_IMG;
					e.Node.SelectedImageIndex = WRKSPC_OPEN_IMG;
				break;
				case ConfigurationType.DATA_LOGGER:
                    // Sensors are loaded only for a logger that is not the current one, and only
                    // when its list is missing or empty. The current logger's own config is reused
                    // instead.
                    bool load = _currentLoggerConfig == null || (_currentLoggerConfig.Id != ((DataLoggerConfig) e.Node.Tag).Id);
                    if(load && (((DataLoggerConfig)e.Node.Tag).SensorList == null || ((DataLoggerConfig)e.Node.Tag).SensorList.Count == 0))
                    {
                        ((DataLoggerConfig)e.Node.Tag).FillSensorList();
                    }
                    DataLoggerConfig logger = load ? (DataLoggerConfig)e.Node.Tag : _currentLoggerConfig;
                    if (logger.SensorList.Count == 0){
                        MessageBox.Show("No sensors found! Please check configuration files.", "Sensor Load Error",
                                        MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                        // Removes the placeholder so the node no longer appears to have children.
                        e.Node.Nodes.Clear();
                    }
                    else PopulateSensors(logger, e.Node);
                break;
            }
        }
        
        //
        // When a node is selected, update the appropriate class variables.
        // If the selection is not allowed, the previous node is selected again.
        //
        private void ProjectExplorer_AfterSelect(object sender, TreeViewEventArgs e)
        {
            if (_noReselect) return;
            
			// Kept so a refused selection can be put back.
			TreeNode oldSelectedNode = _currentNodeSelection;
            _currentNodeSelection = e.Node;

            if (SetExplorerVars((BaseConfigObject)e.Node.Tag))
            {
                if (_nodeToDeselect != null)
                {
                    // Undoes the highlight painted by PaintSelectedNode once the new selection is
                    // accepted.
                    _nodeToDeselect.ForeColor = System.Drawing.Color.DarkBlue;
                    _nodeToDeselect.BackColor = System.Drawing.SystemColors.Window;
                    _nodeToDeselect = null;
                }
            }
            else
            {
                _currentNodeSelection = oldSelectedNode;
                // Repainting the old node sets SelectedNode, which would raise AfterSelect again.
                // The flag stops that from running the selection logic a second time.
                _noReselect = true;
                this.PaintSelectedNode();
                _noReselect = false;
            }
        }

        //
        // This event handler is called when a context menu item is selected (right-clicked upon)
        //
        private void SwitchWorkspaceMenu_Click(object sender, EventArgs e)
        {
            Program.MainForm.SwitchWorkspace();
        }

        #region Windows Form Designer generated code

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent ()
		{
			this.SuspendLayout();
			// 
			// ProjectExplorer
			//
			
			//
			// treeView
			//
			this.Location = new System.Drawing.Point(0, 0);
			this.Name = "treeView1";
			this.Size = new System.Drawing.Size(240, 241);
			this.TabIndex = 0;
			// 
			// ProjectExplorer
			// 
			this.ClientSize = new System.Drawing.Size(240, 268);
			this.Name = "ProjectExplorer";
			this.ResumeLayout(false);
		}
        #endregion
    }//ProjectExplorer
}//namespace
