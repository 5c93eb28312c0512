/*
 * Starts the application and keeps its startup state. Main creates the single Program instance,
 * logs unhandled exceptions, starts a splash screen on its own thread and then calls
 * LoadConfigurations. LoadConfigurations first tries LoadWorkspaceConfiguration, which loads or
 * creates the workspace and conversion XML files in the shared data folder. If that fails, it
 * falls back to a workspace selection dialog or to the first named workspace. Only when a
 * workspace is loaded and no initialization exception was recorded does Main stop the splash
 * thread and run MainForm. ExitApplication disconnects the current data logger before saving the
 * workspace and configurations.
 */
using System;
using System.Windows.Forms;
using JallaNix.Workspace.Manager;
using JallaNix.Workspace.Configuration;
using BelveLio.Dialogs;
using Caltetix.View;
using System.IO;
using Caltetix.View.Dialog;
using System.Linq;
using Caltetix.Model;
using Caltetix.Controller;

/*
   This is kind of the program's main class - kinda
 */

namespace Caltetix
{
    public class Program
    {
        /// <summary>
        /// Set to true only by LoadConfigurations. Main reads it through WorkspaceLoaded to choose
        /// between the error message box and running MainForm.
        /// </summary>
        private bool _workspaceLoaded = false;
        /// <summary>
        /// Set when the fallback path in LoadConfigurations catches an exception. That path has
        /// already shown a message box, so Main then returns without showing anything further.
        /// </summary>
        private bool _programInitExeption = false;

        /// <summary>
        /// Static so that the static Main, OnUnhandledException and instance code share one logger,
        /// which the Log setter can replace.
        /// </summary>
        private static NLog.Logger _logger = NLog.LogManager.GetLogger("*");
        private static MainForm _mainForm = null;
		private static string folderSeperator;
		private static string appFolder;
		private static string commonAppDataFolder;
		private WorkspaceManager _workspaceManager = null;
		/// <summary>
		/// Started in Main before configuration loading, because LoadConfigurations may call Abort
		/// on it. It is aborted either just before the welcome dialog or just before MainForm is
		/// created.
		/// </summary>
		private System.Threading.Thread _splashThread = null;

        // Singleton
        private static Program _program = null;
        /// <summary>
        /// Returns null until Main has assigned the instance, because nothing creates it lazily.
        /// </summary>
        public static Program Instance {
            get { return _program; }
        }

        /// <summary>
        /// Builds rooted paths that end in a separator, so file names can be appended directly. For
        /// company C and product P, appFolder becomes \Program Files\C\P\ and commonAppDataFolder
        /// becomes \Application Data\C\P\.
        /// </summary>
        static Program() {
            folderSeperator = "\\";
            appFolder = String.Format("{0}Program Files{0}{1}{0}{2}{0}", folderSeperator, CompanyName, ProductName);
            commonAppDataFolder = String.Format("{0}Application Data{0}{1}{0}{2}{0}", folderSeperator, CompanyName, ProductName);
        }

        public static string ApplicationFolder {
            get { return appFolder; }
        }

        public static string ApplicationDataFolder {
            get { return commonAppDataFolder; }
        }

		/// <summary>
		/// Keeps only the text before the first comma of the assembly company value, so "X, Inc."
		/// gives "X". A value without a comma is returned unchanged.
		/// </summary>
		public static string CompanyName {
			get {
				string temp = AboutLVM.AssemblyCompany;
				if (temp.Contains(","))
					temp = temp.Substring(0, temp.IndexOf(","));
				return temp;
			}
		}

		public string FolderSeperator {
			get { return folderSeperator; }
		}

        public static NLog.Logger Log {
            get { return _logger; }
            set { _logger = value; }
        }

        public static MainForm MainForm {
            get { return _mainForm; }
        }

        public static string ProductName {
            get { return AboutLVM.AssemblyProduct; }
        }

        public bool ProgramInitExeption {
            get { return _programInitExeption; }
        }

        /// <summary>
        /// Depends on commonAppDataFolder ending in a separator, so the result ends in
        /// ...\Workspaces\ with a trailing separator.
        /// </summary>
        public static string SharedWorkspacesFolder {
            get { return commonAppDataFolder + "Workspaces" + folderSeperator; }
        }

        public System.Threading.Thread SplashThread {
            get { return _splashThread; }
        }
        
        public bool WorkspaceLoaded {
            get { return _workspaceLoaded; }
        }

        public WorkspaceManager WorkspaceMgr {
            get { return _workspaceManager; }
            set { _workspaceManager = value; }
        }

        /// <summary>
        /// Private, so the instance that Main stores in _program is the only one.
        /// </summary>
        private Program() {
            _logger.Debug("Instantiating Program class");
            _workspaceLoaded = false;
        }

        /// <summary>
        /// When loading fails, the outcome depends on what WorkspaceMgr was left holding. Null
        /// shows the settings variant of the selection dialog. A manager with workspace names
        /// switches to the first name. A manager with no names shows the welcome variant.
        /// Exceptions inside this fallback are reported and recorded; LoadWorkspaceConfiguration is
        /// called outside the try.
        /// </summary>
        public void LoadConfigurations() {
			if (LoadWorkspaceConfiguration())
			{
				_workspaceLoaded = true;
			}
			else
			{
				try
                {
                    if (null == WorkspaceMgr) {
                        _workspaceLoaded = ShowWorkspaceSelection(false);  // User selected Exit - workspace not loaded
                    } else if (WorkspaceMgr.WorkspaceNames != null && WorkspaceMgr.WorkspaceNames.Length > 0) {
                        LoadWorkspace(WorkspaceMgr.WorkspaceNames[0]);
                        _workspaceLoaded = true;
                    } else {
                        // The splash thread is stopped only on the branch that shows the welcome
                        // dialog; the branch for a null manager leaves it running.
                        _splashThread.Abort();
                        _workspaceLoaded = ShowWorkspaceSelection(true);  // User selected Exit - workspace not loaded
                    }
                } catch (Exception ex) {
                    _logger.Debug("Exception in 'Program' constructor: " + ex.Message);
                    MessageBox.Show("Problems Initializing Workspace: " + ex.Message, "Initialization error");
                    _programInitExeption = true;
                }
            }
        }
		
		// if firstTime == true, use "Welcome", else "Workplace settings"
        public bool ShowWorkspaceSelection(bool firstTime) {
            WorkspaceSelectionDialog wksSelDialog = new WorkspaceSelectionDialog(ProductName, firstTime);
            DialogResult diaResult = wksSelDialog.ShowDialog();
            wksSelDialog.Dispose();
            if (diaResult == DialogResult.Cancel)
                return false;
            else
                return true;
        }

        /// <summary>
        /// Order matters: _program must exist before the handler and LoadConfigurations use it, and
        /// _splashThread must be started before LoadConfigurations, whose fallback calls Abort on
        /// it.
        /// </summary>
        [MTAThread]
        static void Main() {
            _program = new Program();
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(OnUnhandledException);

			_program._splashThread = new System.Threading.Thread(new System.Threading.ThreadStart(Splash.CreateSplash));
			_program._splashThread.Start();

            _program.LoadConfigurations();

            if (_program != null && !_program.ProgramInitExeption) {
                if (!_program.WorkspaceLoaded) {
                    Cursor.Current = Cursors.Default;
                    MessageBox.Show("Problem loading workspace!", "LogView Mobile Launch");
                }
                else {
                    // Under Mono, libgdiplus crashes when two threads draw text at once, so the splash
                    // ends before the main window is built.
                    _program._splashThread.Abort();
                    // Join waits until the aborted splash thread has actually ended, so no splash
                    // drawing overlaps the construction of MainForm.
                    _program._splashThread.Join();
                    _mainForm = new MainForm();
                    // Blocks until MainForm closes, after which Main returns.
                    Application.Run(_mainForm);
                }
            }
        }

        /// <summary>
        /// Only logs. ExceptionObject need not be an Exception, so the as-cast can yield null, and
        /// that case gets the generic message.
        /// </summary>
        private static void OnUnhandledException(object sender, UnhandledExceptionEventArgs e) {
            Exception ex = e.ExceptionObject as Exception;
            if (ex != null) {
                _logger.Error("OnUnhandledException fired! " + ex.Message);
            }
			else {
				_logger.Error("OnUnhandledException fired for unknown reasons!");
			}
        }

        /// <summary>
        /// Returns true only when a manager with a current workspace is obtained, either by loading
        /// the two files or, if that gives null, by creating new ones. Empty conversions trigger a
        /// restore from the application folder followed by a reload. A missing backup is logged and
        /// loading still succeeds without conversions. Every other path returns false, including a
        /// caught CaltetixConfigurationException.
        /// </summary>
        private bool LoadWorkspaceConfiguration() {
            bool configsGood = false;
            string workspaceFile    = ApplicationDataFolder + @"logViewConfig.xml";
            string conversionFile   = ApplicationDataFolder + @"logViewConversions.xml";

            try {
                WorkspaceMgr = WorkspaceManager.initializeConfiguration(workspaceFile, conversionFile);
                if (WorkspaceMgr == null) {
                    _logger.Debug("Failed to initialize configuration. Try creating a new one.");
                    WorkspaceMgr = WorkspaceManager.createNewConfiguration(workspaceFile, conversionFile);
                }
                if (WorkspaceMgr != null && WorkspaceMgr.CurrentWorkspace != null) {
                    if (WorkspaceMgr.Conversions == null || WorkspaceMgr.Conversions.Count == 0) {
                        // Main conversion file is messed up - check if user has a old backup
                        if (File.Exists(ApplicationFolder + @"logViewConversions.xml")) {
                            // The true argument overwrites the existing conversions file in the
                            // data folder with the copy from the application folder.
                            File.Copy(ApplicationFolder + @"logViewConversions.xml", conversionFile, true);
                            // A non-null reload is accepted without checking its CurrentWorkspace
                            // or conversions again; only the newly created fallback is checked for
                            // a current workspace.
                            WorkspaceMgr = WorkspaceManager.initializeConfiguration(workspaceFile, conversionFile);
                            if (WorkspaceMgr == null) {
                                _logger.Debug("Failed to initialize configuration. Try creating a new one.");
                                WorkspaceMgr = WorkspaceManager.createNewConfiguration(workspaceFile, conversionFile);
                                if (WorkspaceMgr == null || WorkspaceMgr.CurrentWorkspace == null)
                                    return false;
                            }
                        }
                        else    // no backup conversion file was found - continue possibly without any conversion
                            _logger.Debug("Failed to initialize conversions! No backup exists. Continuing with none.");
                    }
                    _logger.Debug("Loaded workspaces - good to go!");
                    return true;
                }
            } catch (CaltetixConfigurationException ex) {
                _logger.Error("Error starting application: " + ex.Message);
            }

            return configsGood;
        }

        /// <summary>
        /// Needs WorkspaceMgr to be non-null. LoadConfigurations calls this only from the branch
        /// where the manager exists and has at least one name.
        /// </summary>
        public void LoadWorkspace(string workspaceName) {
            WorkspaceMgr.SetCurrentWorkspace(workspaceName);
        }


        public void ExitApplication() {
            try {
                // disconnect the datalogger if connected
                DataLogger dataLogger = Navigator.CurrentDataLogger;
                // If a logger is connected, this waits in a Sleep(0) loop until it reports that it
                // is disconnected, so saving begins only after the disconnect. If isConnected
                // never returns false, this method does not return.
                if (dataLogger != null && dataLogger.isConnected()) {
                    dataLogger.disconnect();
                    while (dataLogger.isConnected()) {
                        System.Threading.Thread.Sleep(0);
                    }
                }

                Log.Debug("Saving workspace on exit");
                // Only CaltetixConfigurationException is caught, so other failures during the
                // disconnect or save escape this method.
                WorkspaceMgr.CurrentWorkspace.save();
                Log.Debug("Workspace saved on exit");
                WorkspaceMgr.SaveConfigurations();
            }
            catch (CaltetixConfigurationException ex) {
                Log.Error("Error exiting application - failed to save workspace: ", ex);
            }
        }
    }
}
