/*
 * Packs workspace items (projects, holes, dataloggers, probes and probe libraries) into zip
 * archives, and brings such archives back into the workspace. Export methods walk an item's folder
 * recursively into a DotNetZip archive whose stored paths are relative to the item's parent, so
 * the archive holds the item's own folder at its top level. Import methods extract an archive into
 * a temporary folder, check that it holds exactly one folder with the expected marker file, move
 * that folder under the parent's path named by the item's id, reload and register it, and then
 * delete the temporary folder. The workspace manager, project id and archive path given to the
 * constructor decide what each call works on. Results and failures are reported either through
 * ErrorMessage or in message boxes.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Ionic.Zip;
using System.IO;
using NLog;

using JallaNix.Workspace.Manager;
using JallaNix.Workspace.Configuration;

namespace JallaNix.ImporterExporter
{
    /// <summary>
    /// One import or export job, bound at construction to a workspace manager, a project id and a
    /// path. Each public Export or Import method runs one complete operation on that state.
    /// </summary>
    public class ImportExport
    {
        /// <summary>
        /// Workspace reference taken from the manager when the object is built; later changes to
        /// the manager's current workspace do not reach this field.
        /// </summary>
        private WorkspaceConfig _currentWorkspace = null;
        /// <summary>
        /// Platform directory separator as a string, used both to build paths and to split them
        /// again after an import.
        /// </summary>
        private static string _folderSeparator = Path.DirectorySeparatorChar.ToString();
        /// <summary>
        /// Probe library reference taken once in the constructor. ImportProbe and ExportProbe work
        /// on it; ExportProbe checks it for null only through the null probe it gets back.
        /// </summary>
        private ProbeLibConfig _currentProbeLib = null;
        private WorkspaceManager _wrkSpcMgr = null;
        private static NLog.Logger Log = NLog.LogManager.GetLogger("*");

        /// <summary>
        /// Last result text. Import methods set it on failure and also on success, such as "import
        /// complete!", so callers read it in either case.
        /// </summary>
        private string _errorMessage = "";
        /// <summary>
        /// Project id that selects the parent project for datalogger and hole operations, and the
        /// project for ExportProject.
        /// </summary>
        private string _importExportProject = "";
        /// <summary>
        /// For exports, a folder prefix to which the item name and extension are appended to form
        /// the archive file name. For imports, the full path of the archive to read.
        /// </summary>
        private string _importExportPath = "";


        /// <summary>
        /// Stores the manager and copies its current workspace and probe library. If either is null
        /// here, the methods that use it will fail.
        /// </summary>
        public ImportExport(WorkspaceManager wrkSpcMgr, string projId, string path)
        {
            _currentWorkspace = wrkSpcMgr.CurrentWorkspace;
            _currentProbeLib = wrkSpcMgr.CurrentProbLib;
            _wrkSpcMgr = wrkSpcMgr;
            _importExportProject = projId;
            _importExportPath = path;
        }

        public string ErrorMessage
        {
            get { return _errorMessage; }
        }

        /// <summary>
        /// Adds every file under srcFolder, recursively, to zip, removing the prefix path from each
        /// stored directory. Example: path "C:\ws\p1\" and file "C:\ws\p1\h7\d\a.cfg" give
        /// "h7\d\a.cfg", then the directory "h7\d\", so the archive's top level is the item folder.
        /// </summary>
        private void AddFolderToZip(string path, string srcFolder, ZipFile zip)
        {
            // Mono joins a trailing '\' and the entry name with '/', so the zip would hold "id\/file"
            srcFolder = srcFolder.TrimEnd('\\', '/');
            // These listings run outside the try, so a missing or unreadable srcFolder throws to
            // the caller, where the export method's catch shows it.
            string[] filesInFolder = Directory.GetFiles(srcFolder);
            string[] subFolders = Directory.GetDirectories(srcFolder);
            // Kept outside the loop so the catch can log the entry that was being added when the
            // failure happened.
            string storedPath = "";

            // If one file fails, the remaining files of this folder are skipped, but the
            // subfolders below are still visited.
            try
            {
                // Add files to Zip
                foreach (string f in filesInFolder)
                {
                    // Without a prefix match the full path is kept, so the stored directory then
                    // carries the whole source path.
                    storedPath = f;

                    // Remove any unnecessary path.
                    if (("" != path) && (true == f.Contains(path)))
                    {
                        // Contains is tested, but the cut is by length from the start, so this
                        // strips the prefix only when path begins f.
                        storedPath = f.Substring(path.Length);
                    }

                    // Remove file name... just keep the path
                    storedPath = storedPath.Substring(0, storedPath.LastIndexOfAny(new char[] { '\\', '/' }) + 1);

                    // Add the file.
                    zip.AddFile(f, storedPath);
                }
            }
            catch (Exception e)
            {
                // A failure is logged and not rethrown, so the export still saves whatever was
                // added.
                Log.Error("Problem adding " + storedPath + " to export. - " + e.Message);
            }
            // Call this function recursively for each sub folder.
            foreach (string s in subFolders)
            {
                // Each subfolder reuses the same prefix, which keeps every stored path relative to
                // the same parent.
                AddFolderToZip(path, s, zip);
            }
        }

        /// <summary>
        /// Checks that an extracted archive holds exactly one folder and no loose files, and that
        /// this folder contains a marker file named just by the extension. For example, "hole"
        /// needs "X\.hole". On success it returns that folder's path with a trailing separator. On
        /// failure it returns "" and sets _errorMessage.
        /// </summary>
        private String CheckForCfgFolder(string path, string type)
        {
            string[] files = Directory.GetFiles(path);
            string[] folders = Directory.GetDirectories(path);

            // Default marker extension, used for "project" and for any type not matched below.
            string extTest = ".proj";

            // Determine extenstion.
            if ("datalogger" == type) extTest = ".logger";
            else if ("hole" == type) extTest = ".hole";
            else if ("probe" == type) extTest = ".probe";
            else if ("probeLib" == type) extTest = ".prblib";
 
            // These checks run in order, so an empty extraction is reported before extra content
            // is.
            if (folders.Length < 1)
            {
                this._errorMessage = "No " + type + " folder found in " + type + " import: " + path;
                return "";
            }
            else if ((folders.Length > 1) || (files.Length > 0))
            {
                _errorMessage = "Extra files or folders found in " + type + " import: " + path;
                return "";
            }
            else if (!File.Exists(folders[0] + _folderSeparator + extTest))
            {
                this._errorMessage = "No " + type + " file found in " + type + " import: " + path + _folderSeparator + folders[0];
                return "";
            }

            // The trailing separator added here is later trimmed off by the import methods before
            // they split out the folder name.
            return folders[0] + _folderSeparator;
        }

        /// <summary>
        /// Resolves every entry against destPath before anything is written, and throws IOException
        /// if any entry would land outside it. In that case nothing is extracted. Example: destPath
        /// "/w/_tmpHole" and entry "../x" resolve to "/w/x", which lacks the prefix "/w/_tmpHole/"
        /// and so throws.
        /// </summary>
        private static void ExtractAllWithinFolder(ZipFile zip, string destPath)
        {
            // The appended separator stops a sibling such as "/w/_tmpHole2/..." from passing the
            // prefix test.
            string root = Path.GetFullPath(destPath).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            foreach (ZipEntry entry in zip)
            {
                string target = Path.GetFullPath(Path.Combine(destPath, entry.FileName));
                // The comparison ignores case, so prefixes that differ only in letter case are
                // treated as equal.
                if (!target.StartsWith(root, StringComparison.OrdinalIgnoreCase))
                    throw new IOException("Invalid entry path in import: " + entry.FileName);
            }
            // Extraction runs only after every entry has passed the check above.
            zip.ExtractAll(destPath);
        }

        /// <summary>
        /// Accepts a value only if it can serve as one folder name. It rejects null, "", ".", ".."
        /// and any character the platform forbids in file names. The directory separator is one of
        /// those forbidden characters, so a value that passes cannot add a path segment when it is
        /// appended to a parent path.
        /// </summary>
        private static bool IsSingleFolderName(string name)
        {
            return !string.IsNullOrEmpty(name)
                && name != "."
                && name != ".."
                && name.IndexOfAny(Path.GetInvalidFileNameChars()) < 0;
        }

        /// <summary>
        /// Deletes a folder tree and swallows any error, so one failed cleanup does not break the
        /// import flow. A missing folder or "" does nothing, which covers imports that fail before
        /// the temporary path is set.
        /// </summary>
        public static void CleanUp(string path)
        {
            try {
                if (Directory.Exists(path))
                {
                    Directory.Delete(path, true);
                }
            }
            catch (Exception e) {
                string msg = e.Message; //catch this so that cleanup will continue
            }
        }

        /// <summary>
        /// Takes the extracted hole folder from CheckForCfgFolder and loads it. It rejects a
        /// duplicate id or an id that is not a single folder name, moves the folder to project path
        /// + id, reloads it from there and registers it with the project. It returns false with
        /// _errorMessage set on failure, or false alone for an empty path.
        /// </summary>
        private bool MakeNewHole(string path, ProjectConfig pc)
        {
            if ("" == path)
                return false;

            string oldPath = "";

            HoleConfig hole = HoleConfig.createFromConfiguration(path);
            string holeName = hole.Name;

            // The duplicate check runs before the move, so a rejected hole leaves its folder in
            // the temporary area for cleanup.
            if (null != pc.FindHole(hole.Id))
            {
                this._errorMessage = "Project already contains hole \"" + holeName + "\"!";
                hole = null;
                return false;
            }

            if (!IsSingleFolderName(hole.Id))
            {
                this._errorMessage = "Invalid hole id in import: \"" + holeName + "\"!";
                hole = null;
                return false;
            }

            // Move the hole folder into the master folder.
            oldPath = path;
            // Plain concatenation, so pc.FullPath has to end with a separator for the hole to land
            // inside the project folder.
            path = pc.FullPath + hole.Id;
            Directory.Move(oldPath, path);

            // Re-Load the hole.
            hole = null;
            // Loaded again from the moved folder, so the registered object is read from its final
            // location, not the temporary one.
            hole = HoleConfig.createFromConfiguration(path);

            try
            {
                pc.AddHole(hole);
            }
            catch (CaltetixConfigurationException)
            {
                // At this point the folder has already been moved into the project.
                this._errorMessage = "Problem adding hole: " + holeName + " to project: "+pc.Name+"!";
                return false;
            }

            return true;
        }

        /// <summary>
        /// Same flow as MakeNewHole for a datalogger, but failures are shown in message boxes and
        /// do not set _errorMessage.
        /// </summary>
        private bool MakeNewLogger(string path, ProjectConfig pc)
        {
            if ("" == path)
                return false;

            string oldPath = "";
            DataLoggerConfig logger = DataLoggerConfig.createFromConfiguration(path);
            string loggerName = logger.Name;

            // Duplicate detection uses the datalogger id, not its display name.
            if (null != pc.findDataLogger(logger.Id))
            {
                this.ShowMessage("Project already contains datalogger \"" + loggerName + "\"!","Datalogger exists!");
                logger = null;
                return false;
            }

            if (!IsSingleFolderName(logger.Id))
            {
                this.ShowMessage("Invalid datalogger id in import: \"" + loggerName + "\"!", "Datalogger Configuration");
                logger = null;
                return false;
            }

            // Move the logger folder into the master folder.
            oldPath = path;
            // The id becomes the folder name under the project path.
            path = pc.FullPath + logger.Id;
            Directory.Move(oldPath, path);

            // Re-Load the data logger.
            logger = null;
            // Loaded again from the moved folder, so the registered datalogger is read from its
            // final location, not the temporary one.
            logger = DataLoggerConfig.createFromConfiguration(path);

            try
            {
                pc.addDataLogger(logger);
            }
            catch (CaltetixConfigurationException)
            {
                this.ShowMessage("Problem adding datalogger " + loggerName + "!", "Datalogger Configuration");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Same flow as MakeNewHole for a probe, checked against and added to the given probe
        /// library, with its folder moved to library path + id.
        /// </summary>
        private bool MakeNewProbe(string path, ProbeLibConfig wc)
        {
            if ("" == path)
                return false;

            string oldPath = "";

            ProbeConfig pr = ProbeConfig.createFromConfiguration(path);
            string probeName = pr.Name;

            // Verify this probe is not already in the probe library.
            if (wc.ContainsProbe(pr.Id))
            {
                this._errorMessage = "Probe library already contains probe \"" + probeName + "\"!";
                pr = null;
                return false;
            }


            if (!IsSingleFolderName(pr.Id))
            {
                this._errorMessage = "Invalid probe id in import: \"" + probeName + "\"!";
                pr = null;
                return false;
            }

            // Move the probe folder into the master folder.
            oldPath = path;
            // The id becomes the folder name under the library path.
            path = wc.FullPath + pr.Id;
            Directory.Move(oldPath, path);

            // Re-Load the probe.
            pr = null;
            // Loaded again from the moved folder, so the probe added to the library is read from
            // its final location.
            pr = ProbeConfig.createFromConfiguration(path);

            try
            {
                wc.AddProbe(pr);
            }
            catch (CaltetixConfigurationException)
            {
                this._errorMessage = "Problem adding probe \"" + probeName + "\"!";
                return false;
            }

            return true;
        }

        /// <summary>
        /// Same flow for a probe library, except that the folder is named after the library's Name,
        /// not an id, and is moved to destPath + Name. When makeCurrent is set, the manager's
        /// present current library loses its flag before the new one is marked and added.
        /// </summary>
        private bool MakeNewProbeLib(string path, string destPath, bool makeCurrent)
        {
            if ("" == path)
                return false;

            string oldPath = "";

            ProbeLibConfig pr = ProbeLibConfig.createFromConfiguration(path);
            string probeName = pr.Name;

            // Verify this library is not already in the workspace.
            if (_wrkSpcMgr.ProbeLibrarys.Contains(pr))
            {
                this._errorMessage = "Probe Library (" + probeName + ") already exists!";
                pr = null;
                return false;
            }

            // The name is checked because it, not an id, becomes the folder name.
            if (!IsSingleFolderName(pr.Name))
            {
                this._errorMessage = "Invalid probe library name in import: \"" + probeName + "\"!";
                pr = null;
                return false;
            }

            // Move the probe library folder into the master folder.
            oldPath = path;
            path = destPath + pr.Name;
            Directory.Move(oldPath, path);

            // Re-Load the probe library.
            pr = null;
            pr = ProbeLibConfig.createFromConfiguration(path);

            try
            {
                // The old flag is cleared first, so the new library is not added while another one
                // is still flagged as current.
                if ((true == makeCurrent) && (null != _wrkSpcMgr.CurrentProbLib))
                {
                    _wrkSpcMgr.CurrentProbLib.IsCurrent = false;
                }

                pr.IsCurrent = makeCurrent;
                _wrkSpcMgr.AddProbeLib(pr);
            }
            catch (CaltetixConfigurationException)
            {
                this._errorMessage = "Problem adding probe library " + probeName + "!";
                return false;
            }

            return true;
        }

        /// <summary>
        /// Same flow as MakeNewHole for a project within the workspace, with the folder moved to
        /// workspace path + project id.
        /// </summary>
        private bool MakeNewProject(string path, WorkspaceConfig wc)
        {
            if ("" == path)
                return false;

            string oldPath = "";

            ProjectConfig pr = ProjectConfig.createFromConfiguration(path);
            string projName = pr.Name;

            // Verify this project is not already in the workspace.
            if (wc.ContainsProject(pr.Id))
            {
                this._errorMessage = "Workspace already contains project \"" + projName + "\"!";
                pr = null;
                return false;
            }

            if (!IsSingleFolderName(pr.Id))
            {
                this._errorMessage = "Invalid project id in import: \"" + projName + "\"!";
                pr = null;
                return false;
            }

            // Move the project folder into the master folder.
            oldPath = path;
            // The id becomes the folder name under the workspace path.
            path = wc.FullPath + pr.Id;
            Directory.Move(oldPath, path);

            // Re-Load the project.
            pr = null;
            // Loaded again from the moved folder, so the project added to the workspace is read
            // from its final location.
            pr = ProjectConfig.createFromConfiguration(path);

            try
            {
                wc.addProject(pr);
            }
            catch (CaltetixConfigurationException)
            {
                this._errorMessage = "Problem adding project " + projName + "!";
                return false;
            }

            return true;
        }

        #region Import/Export functions
        /// <summary>
        /// Zips the datalogger folder into "&lt;path&gt;&lt;logger name&gt;.lvde", with stored
        /// paths relative to the chosen project folder. Any exception is shown in a message box.
        /// </summary>
        public void ExportDataLogger(string loggerToExport)
        {
            string holePath = "";

            // Find the logger with that id.
            DataLoggerConfig logger = null;

            try
            {
                // The datalogger is looked up across the workspace, while the path prefix comes
                // from the project picked by _importExportProject.
                logger = _currentWorkspace.findDataLogger(loggerToExport);

                // Get the full path of the project.
                holePath = _currentWorkspace.GetProject(_importExportProject).FullPath;

                // Create a zip file of our logger.
                ZipFile zip = new ZipFile(_importExportPath + logger.Name + ".lvde");
                // Add the folder
                this.AddFolderToZip(holePath, logger.FullPath, zip);
                // Save writes the archive to disk; the entries added above are only recorded until
                // this point.
                zip.Save();
                zip.Dispose();
            }
            catch (Exception e)
            {
                this.ShowMessage(e.Message, "Logger Export Problem");
            }
        }

        /// <summary>
        /// Zips a hole folder of the selected project into "&lt;path&gt;&lt;hole name&gt;.lvhe",
        /// relative to that project's folder. A missing project or hole is reported and exports
        /// nothing.
        /// </summary>
        public void ExportHoleConfig(string holeToExport)
        {
            string holePath = "";

            // Find the hole with that id.
            HoleConfig hole = null;

            try
            {
                ProjectConfig proj = _currentWorkspace.GetProject(_importExportProject);
                if (proj == null) {
                    this.ShowMessage("Problem finding parent project matching ID: " + _importExportProject, "Hole Export Problem");
                    return;
                }

                hole = proj.FindHole(holeToExport);

                if (hole == null) {
                    this.ShowMessage("Could not find Hole matching ID: " + holeToExport, "Hole Export Problem");
                    return;
                }

                // Get the full path of the project.
                holePath = _currentWorkspace.GetProject(_importExportProject).FullPath;

                // Create a zip file of our hole.
                ZipFile zip = new ZipFile(_importExportPath + hole.Name + ".lvhe");
                // Add the folder
                this.AddFolderToZip(holePath, hole.FullPath, zip);
                // Save writes the archive to disk before Dispose releases it.
                zip.Save();
                zip.Dispose();
            }
            catch (Exception e)
            {
                this.ShowMessage(e.Message, "Hole Export Problem");
            }
        }

        /// <summary>
        /// Zips a probe folder of the current probe library into "&lt;path&gt;&lt;probe
        /// name&gt;.gkpe", relative to the library folder.
        /// </summary>
        public void ExportProbe(string probeID)
        {
            string probePath = "";

            // Find the probe with that id.
            ProbeConfig probe = null;

            try
            {
                probe = _currentProbeLib.GetProbe(probeID);

                if (probe == null)
                {
                    this.ShowMessage("Could not find probe matching ID: " + probeID, "Probe Export Problem");
                    return;
                }

                // Get the full path of the probe library.
                probePath = _currentProbeLib.FullPath;

                // Create a zip file of our probe.
                ZipFile zip = new ZipFile(_importExportPath + probe.Name + ".gkpe");
                // Add the folder
                this.AddFolderToZip(probePath, probe.FullPath, zip);
                // Save writes the archive to disk before Dispose releases it.
                zip.Save();
                zip.Dispose();
            }
            catch (Exception e)
            {
                this.ShowMessage(e.Message, "Probe Export Problem");
            }
        }

        /// <summary>
        /// Zips the current probe library into "&lt;path&gt;&lt;library name&gt;.gple". Stored
        /// paths are relative to sharedPath, so the library folder is expected to lie directly
        /// under it, matching the one-folder layout that import checks.
        /// </summary>
        public void ExportProbeLibrary(string sharedPath)
        {
            string probeLibPath = "";

            try
            {
                if (_currentProbeLib == null)
                {
                    this.ShowMessage("Could not find probe library to export.", "Probe Library Export Problem");
                    return;
                }

                // Get the full path of the probe library.
                probeLibPath = sharedPath;

                // Create a zip file of our probe library.
                ZipFile zip = new ZipFile(_importExportPath + _currentProbeLib.Name + ".gple");
                // Add the folder
                this.AddFolderToZip(probeLibPath, _currentProbeLib.FullPath, zip);
                // Save writes the archive to disk before Dispose releases it.
                zip.Save();
                zip.Dispose();
            }
            catch (Exception e)
            {
                this.ShowMessage(e.Message, "Probe Library Export Problem");
            }
        }

        /// <summary>
        /// Finds the project by id with a linear scan and zips its folder into
        /// "&lt;path&gt;&lt;project name&gt;.lvpe", relative to the workspace folder.
        /// </summary>
        public void ExportProject()
        {
            string workspacePath = "";

            // Find the project with that id.
            ProjectConfig proj = null;
            // Read before the try, so a failure here throws to the caller instead of showing a
            // message box.
            ProjectConfig[] projs = _currentWorkspace.getProjects();

            try
            {
                // Find the project.
                foreach (ProjectConfig project in projs)
                {
                    if (project.Id == _importExportProject)
                    {
                        proj = project;
                        break;
                    }
                }
                if (proj == null) {
                    this.ShowMessage("Could not find project matching ID: " + _importExportProject, "Project Export Problem");
                    return;
                }


                // Get the full path of the workspace.
                workspacePath = _currentWorkspace.FullPath;

                // Create a zip file of our project.
                ZipFile zip = new ZipFile(_importExportPath + proj.Name + ".lvpe");
                // Add the folder
                this.AddFolderToZip(workspacePath, proj.FullPath, zip);
                zip.Save();
                zip.Dispose();
            }
            catch (Exception e)
            {
                this.ShowMessage(e.Message, "Project Export Problem");
            }
        }

        /// <summary>
        /// Imports a datalogger archive into the selected project and returns the registered
        /// datalogger, or null. Every failure and the success notice are shown as message boxes.
        /// </summary>
        public DataLoggerConfig ImportDatalogger()
        {
            string tmpExportPath = "";
            string loggerName = "";

            // Find the parent project.
            ProjectConfig project = null;
            ProjectConfig[] projs = _currentWorkspace.getProjects();

            DataLoggerConfig dataLog = null;

            foreach (ProjectConfig proj in projs)
            {
                if (proj.Id == _importExportProject)
                {
                    project = proj;
                    break;
                }
            }

            if (null == project) {
                this.ShowMessage("No valid parent project!", "Logger Import Problem");
                return dataLog; 
            }

            try {
                // ZipFile.Read throws for a missing or invalid archive. The catch then cleans up
                // tmpExportPath, which is still "" if the read failed, and so deletes nothing.
                using (ZipFile zip = ZipFile.Read(_importExportPath))
                {
                    // Extract the entire thing.
                    tmpExportPath = project.FullPath + "_tmpLogger";

                    if (!Directory.Exists(tmpExportPath))
                    {
                        // An existing temporary folder is reused, so content left from an earlier
                        // run would make CheckForCfgFolder report extra folders.
                        Directory.CreateDirectory(tmpExportPath);
                    }

                    ExtractAllWithinFolder(zip, tmpExportPath);
                }
            }
            catch(Exception e){
                this.ShowMessage(e.Message, "Logger Import Problem");

                // Clean up.
                CleanUp(tmpExportPath);
                return dataLog;
            }

            // Check for cfg folder.
            string tmpExportPath2 = tmpExportPath;
            // The original temporary path is kept in tmpExportPath2 because this call replaces
            // tmpExportPath with "" on failure.
            tmpExportPath = this.CheckForCfgFolder(tmpExportPath, "datalogger");

            if ("" == tmpExportPath)
            {
                this.ShowMessage(_errorMessage, "Logger Import Problem");
                CleanUp(tmpExportPath2);
                return dataLog;
            }

            // After a successful move, the path is cut back from "..._tmpLogger/X/" to
            // "..._tmpLogger", so the cleanup below removes the whole temporary folder.
            if (true == this.MakeNewLogger(tmpExportPath, project))
            {
                // Remove the trailing slash if it exists.
                if (true == tmpExportPath.EndsWith(_folderSeparator))
                    tmpExportPath = tmpExportPath.Remove(tmpExportPath.Length - 1, 1);

                // FolderName
                loggerName = tmpExportPath.Substring(tmpExportPath.LastIndexOf(_folderSeparator) + 1);

                // Path.
                tmpExportPath = tmpExportPath.Substring(0, tmpExportPath.LastIndexOf(_folderSeparator));

                // Lookup uses the extracted folder's name, the last segment cut above.
                dataLog = project.findDataLogger(loggerName);

                if (null != dataLog)
                {
                    loggerName = dataLog.Name;
                    ShowMessage("Datalogger \"" + loggerName + "\" import complete!\n", "Datalogger Import");
                }
            }

            // Clean up.
            CleanUp(tmpExportPath);
            // Null unless the lookup after registration found the datalogger.
            return dataLog;
        }

        /// <summary>
        /// Imports a hole archive into the selected project and returns the registered hole, or
        /// null. The outcome text is left in ErrorMessage and not shown.
        /// </summary>
        public HoleConfig ImportHole()
        {
            string tmpExportPath = "";
            string tmpExportPath2 = "";
            string holeName = "";
            HoleConfig hole = null;

            // Held apart from hole and returned only when the lookup after the move finds it, so
            // every failure path returns null.
            HoleConfig hole2 = null;

            // Find the parent project.
            ProjectConfig project = null;
            ProjectConfig[] projs = _currentWorkspace.getProjects();

            foreach (ProjectConfig proj in projs)
            {
                if (proj.Id == _importExportProject)
                {
                    project = proj;
                    break;
                }
            }

            if (null == project) {
                // No message box here; callers must read ErrorMessage.
                _errorMessage = "No valid parent project!";
                return hole2;
            }

            try
            {
                using (ZipFile zip = ZipFile.Read(_importExportPath))
                {
                    // Extract the entire thing.
                    tmpExportPath = project.FullPath + "_tmpHole";

                    if (!Directory.Exists(tmpExportPath))
                    {
                        Directory.CreateDirectory(tmpExportPath);
                    }

                    // Throws IOException before any write if an entry points outside the temporary
                    // folder; the catch below reports this and cleans up.
                    ExtractAllWithinFolder(zip, tmpExportPath);
                }
            }
            catch (Exception e)
            {
                _errorMessage = e.Message;

                // Clean up.
                CleanUp(tmpExportPath);
                return hole2;
            }

            tmpExportPath2 = tmpExportPath;

            // Check for cfg folder.
            tmpExportPath = this.CheckForCfgFolder(tmpExportPath, "hole");

            if ("" == tmpExportPath)
            {
                CleanUp(tmpExportPath2);
                return hole2;
            }

            // Import the folder
            if (true == this.MakeNewHole(tmpExportPath, project))
            {
                // Remove the trailing slash if it exists.
                if (true == tmpExportPath.EndsWith(_folderSeparator))
                    tmpExportPath = tmpExportPath.Remove(tmpExportPath.Length - 1, 1);

                // FolderName is the hole id.
                holeName = tmpExportPath.Substring(tmpExportPath.LastIndexOf(_folderSeparator) + 1);

                // Path is the project path.
                tmpExportPath = tmpExportPath.Substring(0, tmpExportPath.LastIndexOf(_folderSeparator));


                // Verify the import again.
                hole2 = project.FindHole(holeName);

                if (null != hole2)
                {
                    holeName = hole2.Name;
                    _errorMessage = "Hole Configuration (" + holeName + ") import complete!";
                }
                else
                {
                    _errorMessage = "Hole import verification problem!";
                }
            }
            else
            {
                // On failure the whole temporary folder is restored for cleanup, not just the
                // inner folder.
                tmpExportPath = tmpExportPath2;
            }

            // Clean up.
            CleanUp(tmpExportPath);
            return hole2;
        }

        /// <summary>
        /// Imports a probe archive into the current probe library and returns the probe, or null.
        /// The result text is left in ErrorMessage.
        /// </summary>
        public ProbeConfig ImportProbe()
        {
            string tmpExportPath="";
            string tmpExportPath2="";
            string probeName="";

            // Probe is null on failure.
            ProbeConfig probe = null;

            try {
                using (ZipFile zip = ZipFile.Read(_importExportPath))
                {
                    // Extract the entire thing.
                    tmpExportPath = _currentProbeLib.FullPath + "_tmpProbe";

                    if (!Directory.Exists(tmpExportPath))
                    {
                        Directory.CreateDirectory(tmpExportPath);
                    }

                    // Throws IOException before any write if an entry points outside the temporary
                    // folder; the catch below reports this and cleans up.
                    ExtractAllWithinFolder(zip, tmpExportPath);
                }
            }
            catch (Exception e) {
                _errorMessage = e.Message;

                // Clean up.
                CleanUp(tmpExportPath);
                return null;
            }

            tmpExportPath2 = tmpExportPath;
            
            // Check for cfg folder.
            tmpExportPath = this.CheckForCfgFolder(tmpExportPath, "probe");

            if ("" == tmpExportPath)
            {
                CleanUp(tmpExportPath2);
                return null;
            }
            
            // Import the folder
            if (true == this.MakeNewProbe(tmpExportPath, _currentProbeLib))
            {

                // Remove the trailing slash if it exists.
                if (true == tmpExportPath.EndsWith(_folderSeparator))
                    tmpExportPath = tmpExportPath.Remove(tmpExportPath.Length - 1, 1);

                // FolderName is the probe id.
                probeName = tmpExportPath.Substring(tmpExportPath.LastIndexOf(_folderSeparator) + 1);

                // Path is the probe library path.
                tmpExportPath = tmpExportPath.Substring(0, tmpExportPath.LastIndexOf(_folderSeparator));

                // Verify the import again.
                probe = _currentProbeLib.GetProbe(probeName);

                if (null != probe)
                {
                    probeName = probe.Name;
                    _errorMessage = "Probe (" + probeName + ") import complete!";
                }
                else
                {
                    _errorMessage = "Probe import verification problem!";
                }
            }
            else
            {
                // On failure the whole temporary folder is restored for cleanup, not just the
                // inner folder.
                tmpExportPath = tmpExportPath2;
            }

            // Clean up.
            CleanUp(tmpExportPath);
            return probe;
        }

        /// <summary>
        /// Imports a probe library archive under sharedPath, optionally making it current, and
        /// returns whether it was registered. Failure text is left in ErrorMessage.
        /// </summary>
        public bool ImportProbeLibrary(bool isCurrent, string sharedPath)
        {
            bool success = false;

            string tmpExportPath = "";
            string tmpExportPath2 = "";
            string probeLibName = "";

            try
            {
                using (ZipFile zip = ZipFile.Read(_importExportPath))
                {
                    // Extract the entire thing.
                    tmpExportPath = sharedPath + "_tmpProbeLib";

                    if (!Directory.Exists(tmpExportPath))
                    {
                        Directory.CreateDirectory(tmpExportPath);
                    }

                    // Throws IOException before any write if an entry points outside the temporary
                    // folder; the catch below reports this and cleans up.
                    ExtractAllWithinFolder(zip, tmpExportPath);
                }
            }
            catch (Exception e)
            {
                _errorMessage = e.Message;

                // Clean up.
                CleanUp(tmpExportPath);
                return false;
            }

            tmpExportPath2 = tmpExportPath;

            // Check for cfg folder.
            tmpExportPath = this.CheckForCfgFolder(tmpExportPath, "probeLib");

            if ("" == tmpExportPath)
            {
                CleanUp(tmpExportPath2);
                return false;
            }

            // Import the folder
            if (true == this.MakeNewProbeLib(tmpExportPath, sharedPath, isCurrent))
            {
                // Remove the trailing slash if it exists.
                if (true == tmpExportPath.EndsWith(_folderSeparator))
                    tmpExportPath = tmpExportPath.Remove(tmpExportPath.Length - 1, 1);

                // FolderName is the probe library name.
                probeLibName = tmpExportPath.Substring(tmpExportPath.LastIndexOf(_folderSeparator) + 1);

                // Path is the shared path.
                tmpExportPath = tmpExportPath.Substring(0, tmpExportPath.LastIndexOf(_folderSeparator));

                success = true;
            }
            else
            {
                // On failure the whole temporary folder is restored for cleanup, not just the
                // inner folder.
                tmpExportPath = tmpExportPath2;
                success = false;
            }

            // Clean up.
            CleanUp(tmpExportPath);
            return success;
        }

        /// <summary>
        /// Imports a project archive into the current workspace and returns the project, or null.
        /// The outcome text is left in ErrorMessage.
        /// </summary>
        public ProjectConfig ImportProject()
        {
            string tmpExportPath = "";
            string tmpExportPath2 = "";
            string projName = "";
            ProjectConfig proj = null;
            ProjectConfig tmpProj = null;

            try
            {
                using (ZipFile zip = ZipFile.Read(_importExportPath))
                {
                    // Extract the entire thing.
                    tmpExportPath = _currentWorkspace.FullPath + "_tmpProject";

                    if (!Directory.Exists(tmpExportPath))
                    {
                        Directory.CreateDirectory(tmpExportPath);
                    }

                    // Throws IOException before any write if an entry points outside the temporary
                    // folder; the catch below reports this and cleans up.
                    ExtractAllWithinFolder(zip, tmpExportPath);
                }
            }
            catch (Exception e)
            {
                _errorMessage = e.Message;

                // Clean up.
                CleanUp(tmpExportPath);
                return tmpProj;
            }

            tmpExportPath2 = tmpExportPath;

            // Check for cfg folder.
            tmpExportPath = this.CheckForCfgFolder(tmpExportPath, "project");

            if ("" == tmpExportPath)
            {
                CleanUp(tmpExportPath2);
                return tmpProj;
            }

            // Import the folder
            if (true == this.MakeNewProject(tmpExportPath, _currentWorkspace))
            {

                // Remove the trailing slash if it exists.
                if (true == tmpExportPath.EndsWith(_folderSeparator))
                    tmpExportPath = tmpExportPath.Remove(tmpExportPath.Length - 1, 1);

                // FolderName is the project id.
                projName = tmpExportPath.Substring(tmpExportPath.LastIndexOf(_folderSeparator) + 1);

                // Path is the workspace path.
                tmpExportPath = tmpExportPath.Substring(0, tmpExportPath.LastIndexOf(_folderSeparator));

                // Verify the import again.
                proj = _currentWorkspace.GetProject(projName);

                if (null != proj)
                {
                    projName = proj.Name;
                    _errorMessage = "Project (" + projName + ") import complete!";
                    tmpProj = proj;
                }
                else
                {
                    _errorMessage = "Project import verification problem!";
                }
            }
            else
            {
                // On failure the whole temporary folder is restored for cleanup, not just the
                // inner folder.
                tmpExportPath = tmpExportPath2;
            }

            // Clean up.
            CleanUp(tmpExportPath);
            return tmpProj;
        }
        #endregion

        #region Helper functions
        /// <summary>
        /// Delegate whose parameters match ShowMessageBox, in the form needed to pass that method
        /// to Control.Invoke.
        /// </summary>
        private delegate DialogResult ShowMessageBoxCallback(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultBtn);

        /// <summary>
        /// Shows a modal message box with the given buttons, icon and default button, and returns
        /// the button the user chose.
        /// </summary>
        private DialogResult ShowMessageBox(string msg, string title, MessageBoxButtons buttonsSelected, MessageBoxIcon icon, MessageBoxDefaultButton defaultBtn)
        {
        return MessageBox.Show(msg, title, buttonsSelected, icon, defaultBtn);
        }

        /// <summary>
        /// Delegate whose parameters match ShowMessage.
        /// </summary>
        private delegate void ShowMessageCallback(string text, string caption);

        /// <summary>
        /// Shows a modal message box with an OK button, and blocks the calling thread until the
        /// user closes it.
        /// </summary>
        private void ShowMessage(string text, string caption)
        {
            MessageBox.Show(text, caption);
        }
        #endregion

    }
}
