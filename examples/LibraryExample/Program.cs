/*
 * Builds one window whose tree mirrors the example's configuration on disk: each project with its
 * children and each string's sensors, then the current probe library and its probes. Every node's
 * Tag holds its configuration object, and the menu handlers read the selected Tag, hand it to a
 * library dialog, connection or importer, and mostly rebuild the tree through LoadWorkspace
 * afterwards. On a first start MakeWorkspace writes the configuration, workspace, two projects and
 * a probe library before LoadWorkspace reads them back. The data commands work on the files in the
 * selected string's data folder, and the port from the command line (COM1 by default) serves the
 * probe connection and the terminal.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using BelveLio.Connections;
using BelveLio.CustomControls;
using BelveLio.Dialogs;
using BelveLio.Settings.AddressableString;
using BelveLio.Settings.Probe;
using BelveLio.Settings.Sensor;
using BelveLio.utils;
using JallaNix.ImporterExporter;
using JallaNix.Workspace.Configuration;
using JallaNix.Workspace.Manager;
using MobilePractices.OpenFileDialogEx;

/*
   An example program for the library parts LogView Mobile never opens: probes, addressable
   strings, data file dialogs and hole/probe/library import and export. Usage: LibraryExample [PORT]
 */

namespace LibraryExample
{
    /// <summary>
    /// One window: a tree of the example's projects (holes, strings, sensors) and probe library, and
    /// a menu whose items hand the selected configuration to the library's own dialogs.
    /// </summary>
    public class ExampleForm : Form
    {
        // The example's own data folder, made on the first run.
        private static string _dataFolder = "\\Application Data\\Caltetix\\Library Example\\";

        /// <summary>
        /// Serial port name, set once in the constructor and passed to RemoteModuleConnection and
        /// TerminalWindow.
        /// </summary>
        private string _port;
        /// <summary>
        /// Replaced by a new manager on every LoadWorkspace call, so handlers always use the one
        /// read last.
        /// </summary>
        private WorkspaceManager _manager = null;
        private ProbeLibConfig _probeLib = null;
        private TreeView _tree = new TreeView();
        /// <summary>
        /// Root node of the probe library; ProbePropertiesDialog gets it as the parent for added or
        /// edited probes, and it is rebuilt with the rest of the tree on each load.
        /// </summary>
        private TreeNode _probeLibNode = null;
        private AnimatedControl _animation = new AnimatedControl();

        [STAThread]
        static void Main(string[] args)
        {
            // The first argument, when there is one, is the port; with no arguments "COM1" is
            // used.
            Application.Run(new ExampleForm(args.Length > 0 ? args[0] : "COM1"));
        }

        public ExampleForm(string port)
        {
            _port = port;
            Text = "Library Example";
            ClientSize = new Size(240, 294);
            _tree.Dock = DockStyle.Fill;
            Controls.Add(_tree);
            _animation.Dock = DockStyle.Bottom;
            _animation.Height = 32;
            Controls.Add(_animation);

            MainMenu menu = new MainMenu();
            // After the menu title, AddMenu takes pairs of item text and handler.
            AddMenu(menu, "Probe", "Add Probe", new EventHandler(AddProbe_Click), "Edit Probe", new EventHandler(EditProbe_Click),
                "Connect to Probe", new EventHandler(ConnectProbe_Click), "Terminal", new EventHandler(Terminal_Click));
            AddMenu(menu, "String", "Add String", new EventHandler(AddString_Click), "Edit String", new EventHandler(EditString_Click),
                "Add Sensor", new EventHandler(AddSensor_Click), "Edit Sensor", new EventHandler(EditSensor_Click));
            // Both export items share ExportFiles_Click, which tells them apart by the clicked
            // item's text, so that text must stay "Export Extended" in both places.
            AddMenu(menu, "Data", "Export Files", new EventHandler(ExportFiles_Click), "Export Extended", new EventHandler(ExportFiles_Click),
                "Delete Files", new EventHandler(DeleteFiles_Click), "Delete Sensor Files", new EventHandler(DeleteSensorFiles_Click),
                "View Readings", new EventHandler(ViewReadings_Click), "Play Animation", new EventHandler(PlayAnimation_Click));
            AddMenu(menu, "Import/Export", "Export Selected", new EventHandler(Export_Click), "Import", new EventHandler(Import_Click));
            Menu = menu;

            // MakeWorkspace runs only when the configuration file is missing, but LoadWorkspace
            // always runs, so even on the first run the tree comes from what was just saved rather
            // than from the objects MakeWorkspace built.
            if (!File.Exists(_dataFolder + "exampleConfig.xml"))
                MakeWorkspace();
            LoadWorkspace();
        }

        private static void AddMenu(MainMenu menu, string text, params object[] items)
        {
            MenuItem top = menu.MenuItems.Add(text);
            // Steps by two: each even index is an item's text and the next one its handler; the
            // casts throw if a pair is out of order.
            for (int i = 0; i < items.Length; i += 2)
                top.MenuItems.Add((string)items[i], (EventHandler)items[i + 1]);
        }

        #region Workspace

        /// <summary>
        /// First run: a workspace with two projects, a hole in the first, and a current probe library.
        /// </summary>
        private void MakeWorkspace()
        {
            // Same two files that LoadWorkspace reads, so what is saved here is what the tree
            // shows.
            _manager = WorkspaceManager.initializeConfiguration(_dataFolder + "exampleConfig.xml", Application.StartupPath + "\\logViewConversions.xml");

            string wsPath = _dataFolder + "Workspace";
            // The workspace is saved to its own folder before it is added to the manager and made
            // current.
            WorkspaceConfig workspace = new WorkspaceConfig("", "Library Example", "", wsPath, true);
            workspace.saveAsNewConfiguration(wsPath);
            _manager.AddWorkspace(workspace);
            _manager.CurrentWorkspace = workspace;
            workspace.getProjects();

            // Project ids are fixed here, while the hole's id comes from HoleConfig.generateNewId.
            ProjectConfig project = new ProjectConfig("proj_1");
            project.Name = "Project 1";
            _manager.addProject(project);
            HoleConfig hole = new HoleConfig(HoleConfig.generateNewId());
            hole.Name = "Hole 1";
            project.AddHole(hole);

            ProjectConfig second = new ProjectConfig("proj_2");
            second.Name = "Project 2";
            _manager.addProject(second);

            // The library is saved at its FullPath before being added; SaveConfigurations then
            // writes the manager's configuration once, after every addition.
            ProbeLibConfig probeLib = new ProbeLibConfig("", "Probe Library", "", _dataFolder + "Probes\\Probe Library", true);
            probeLib.saveAsNewConfiguration(probeLib.FullPath);
            _manager.AddProbeLib(probeLib);
            _manager.SaveConfigurations();
        }

        /// <summary>
        /// Loads the configuration as at every start, so the tree shows what is on disk.
        /// </summary>
        private void LoadWorkspace()
        {
            // A fresh manager is read on each call; the probe library shown is whichever one it
            // holds as current.
            _manager = WorkspaceManager.initializeConfiguration(_dataFolder + "exampleConfig.xml", Application.StartupPath + "\\logViewConversions.xml");
            _probeLib = _manager.CurrentProbLib;

            // Clearing and rebuilding also drops the selection, since the old nodes are gone.
            _tree.Nodes.Clear();
            foreach (ProjectConfig project in _manager.CurrentWorkspace.getProjects())
            {
                TreeNode projectNode = _tree.Nodes.Add(project.GetLabel());
                projectNode.Tag = project;
                // Children are added in the order of getOrderedChildList; only addressable strings
                // get a third level, with sensors in SensorList order, which EditSensor_Click
                // relies on when it uses a sensor node's index.
                foreach (ProjectChildConfig child in project.getOrderedChildList())
                {
                    TreeNode node = projectNode.Nodes.Add(child.GetLabel());
                    node.Tag = child;
                    if (child is AddressableStringConfig)
                    {
                        foreach (SensorConfig sensor in ((AddressableStringConfig)child).SensorList)
                            node.Nodes.Add(sensor.GetLabel()).Tag = sensor;
                    }
                }
            }
            // The probe library becomes the last root node, after all projects.
            _probeLibNode = _tree.Nodes.Add(_probeLib.GetLabel());
            _probeLibNode.Tag = _probeLib;
            foreach (ProbeConfig probe in _probeLib.Probes)
                _probeLibNode.Nodes.Add(probe.GetLabel()).Tag = probe;
            _tree.ExpandAll();
        }

        private object Selected
        {
            // Null when nothing is selected, so every type test below fails and the handlers do
            // nothing.
            get { return (_tree.SelectedNode == null) ? null : _tree.SelectedNode.Tag; }
        }

        /// <summary>
        /// Reloads whatever the dialog's result, so the tree matches the disk after a cancel too.
        /// </summary>
        private void ShowAndReload(Form dialog)
        {
            dialog.ShowDialog();
            dialog.Dispose();
            LoadWorkspace();
        }

        #endregion

        #region Probe

        private void AddProbe_Click(object sender, EventArgs e)
        {
            // A probe is added under the library node whatever node is selected.
            ShowAndReload(new ProbePropertiesDialog(_probeLibNode));
        }

        private void EditProbe_Click(object sender, EventArgs e)
        {
            if (Selected is ProbeConfig)
                ShowAndReload(new ProbePropertiesDialog(_probeLibNode, (ProbeConfig)Selected));
        }

        private void ConnectProbe_Click(object sender, EventArgs e)
        {
            // The selected hole, if any, gets the connected probe associated with it.
            HoleConfig hole = Selected as HoleConfig;
            // hole is null unless a hole node is selected.
            RemoteModuleConnection connection = new RemoteModuleConnection(_probeLib.FullPath, hole, _port);
            connection.StartProbeConnection();
            // Details appear only when the connection succeeded and a probe was identified; the
            // hole's ProbeID is shown beside them, and the connection is closed and the tree
            // reloaded in every case.
            if (connection.IsConnected && connection.CurrentProbe != null)
            {
                MessageBox.Show(string.Format("Probe: {0}\nModel: {1}, serial: {2}\n{3}\nHole probe: {4}", connection.CurrentProbe.Name,
                    connection.ModelNumber, connection.SerialNumber, connection.FirmwareVersion, (hole == null) ? "" : hole.ProbeID), "Probe Connected");
            }
            connection.Close();
            LoadWorkspace();
        }

        private void Terminal_Click(object sender, EventArgs e)
        {
            // The terminal dialog opens only when its connection succeeded; it is disposed either
            // way.
            TerminalWindow terminal = new TerminalWindow(_port);
            if (terminal.Connected)
                terminal.ShowDialog();
            terminal.Dispose();
        }

        #endregion

        #region String

        private void AddString_Click(object sender, EventArgs e)
        {
            // A project must be selected; its node becomes the new string's parent.
            if (Selected is ProjectConfig)
                ShowAndReload(new AddrStringPropertiesDialog(_tree.SelectedNode));
        }

        private void EditString_Click(object sender, EventArgs e)
        {
            // Editing passes the string together with its project node.
            if (Selected is AddressableStringConfig)
                ShowAndReload(new AddrStringPropertiesDialog((AddressableStringConfig)Selected, _tree.SelectedNode.Parent));
        }

        private void AddSensor_Click(object sender, EventArgs e)
        {
            // Sensors are added to the selected string's node and configuration.
            if (Selected is AddressableStringConfig)
                ShowAndReload(new SensorPropertiesDialog(_tree.SelectedNode, (AddressableStringConfig)Selected));
        }

        private void EditSensor_Click(object sender, EventArgs e)
        {
            if (Selected is SensorConfig)
            {
                TreeNode stringNode = _tree.SelectedNode.Parent;
                // The sensor node's index under its string equals its index in SensorList, because
                // LoadWorkspace adds sensor nodes in that order.
                ShowAndReload(new SensorPropertiesDialog(stringNode, (AddressableStringConfig)stringNode.Tag, stringNode.Nodes.IndexOf(_tree.SelectedNode)));
            }
        }

        #endregion

        #region Data files

        /// <summary>
        /// The data files of the selected string, or of the selected sensor's string.
        /// </summary>
        private AddressableStringConfig SelectedString
        {
            get
            {
                // A sensor node's parent always holds a string, since LoadWorkspace puts sensors
                // only under strings.
                if (Selected is SensorConfig)
                    return (AddressableStringConfig)_tree.SelectedNode.Parent.Tag;
                return Selected as AddressableStringConfig;
            }
        }

        private string[] DataFiles()
        {
            // With no string selected or no data folder, a message is shown and an empty array
            // returned; an existing but empty folder also yields an empty array, without a
            // message. Callers treat length zero as the signal to stop.
            if (SelectedString == null || !Directory.Exists(SelectedString.DataPath))
            {
                MessageBox.Show("Select a string with data files in its data folder.", "No Data Files");
                return new string[0];
            }
            // Every file directly in the folder, of any extension; subfolders are not searched.
            return Directory.GetFiles(SelectedString.DataPath);
        }

        private void ExportFiles_Click(object sender, EventArgs e)
        {
            string[] files = DataFiles();
            if (files.Length == 0)
                return;
            DataExportDialog export;
            // For a string S1 in workspace W the header lines are "Workspace: W,", "String Name:
            // S1," and "File Name:,". RawReadStartCol 2 is where Reading falls when Date is
            // counted from zero.
            if (((MenuItem)sender).Text == "Export Extended")
            {
                // The string's files hold: date, time, reading, temperature, result.
                MetaData metaData = new MetaData(new string[] { "Workspace: " + _manager.CurrentWorkspace.Name + ",", "String Name: " + SelectedString.Name + ",", "File Name:," },
                    "Date,Time,Reading,Temperature,Result", ",,digits,C,", "MM/dd/yyyy", "HH:mm:ss");
                metaData.Delimiter = ",";
                metaData.ObjectType = "String";
                metaData.ObjectName = SelectedString.Name;
                metaData.RawReadStartCol = 2;
                export = new DataExportDialog(files, SelectedString.Name, true, metaData);
            }
            else
                export = new DataExportDialog(files, SelectedString.Name, true);
            // This handler does not create the Exports folder; Export_Click does.
            export.ExportPath = _dataFolder + "Exports\\";
            export.ShowDialog();
            export.Dispose();
        }

        private void DeleteFiles_Click(object sender, EventArgs e)
        {
            string[] files = DataFiles();
            // The dialog gets every file of the string; the tree is reloaded after it closes.
            if (files.Length > 0)
                ShowAndReload(new DeleteDataFilesDlg(files, SelectedString.Name));
        }

        private void DeleteSensorFiles_Click(object sender, EventArgs e)
        {
            if (!(Selected is SensorConfig))
                return;
            string name = ((SensorConfig)Selected).Name;
            List<string> files = new List<string>();
            foreach (string file in DataFiles())
            {
                // Files match when their name contains the sensor's name anywhere, so a sensor
                // named T1 selects both T1.csv and T12.csv.
                if (Path.GetFileName(file).Contains(name))
                    files.Add(file);
            }
            // The dialog opens even when no file matched; only OK deletes the files it returns,
            // and no reload follows.
            SelectFileToDeleteDlg select = new SelectFileToDeleteDlg(files.ToArray(), name);
            if (select.ShowDialog() == DialogResult.OK)
            {
                foreach (string file in select.FilesToDelete)
                    File.Delete(file);
            }
            select.Dispose();
        }

        private void ViewReadings_Click(object sender, EventArgs e)
        {
            string[] files = DataFiles();
            if (files.Length == 0)
                return;
            // Each row of the string's files: date, time, reading, temperature, ...
            List<StoredRead> reads = new List<StoredRead>();
            // Files are read in sorted path order, so the reading treated as newest below is just
            // the last row of the last file in that order.
            Array.Sort(files);
            foreach (string file in files)
            {
                foreach (string line in File.ReadAllLines(file))
                {
                    // Rows with fewer than four fields are skipped; a row whose first two fields
                    // do not parse as a date and time makes DateTime.Parse throw and ends the
                    // handler.
                    string[] values = line.Split(',');
                    if (values.Length > 3)
                        reads.Add(new StoredRead(DateTime.Parse(values[0] + " " + values[1], System.Globalization.CultureInfo.InvariantCulture).Ticks, values[2], values[3], SelectedString.Name));
                }
            }
            if (reads.Count == 0)
                return;
            // The newest reading arrives after the viewer is up.
            StoredRead newest = reads[reads.Count - 1];
            reads.RemoveAt(reads.Count - 1);
            // Column headings, StoredRead property names and widths are paired by position.
            DataViewer viewer = new DataViewer(reads, SelectedString.Name, new string[] { "Date", "Reading", "Temp" },
                new string[] { "DateStored", "VibOut", "ThermOut" }, new int[] { 110, 60, 50 });
            // Shown modeless and not disposed here; the held-back row is added once the viewer is
            // up.
            viewer.Show();
            viewer.AddRow(newest);
        }

        private void PlayAnimation_Click(object sender, EventArgs e)
        {
            // A placeholder strip of four 32 x 32 frames, each a different grey.
            Bitmap strip = new Bitmap(4 * 32, 32);
            using (Graphics g = Graphics.FromImage(strip))
            {
                // i from 0 to 3 gives grey levels 0, 60, 120 and 180 at x 0, 32, 64 and 96.
                for (int i = 0; i < 4; i++)
                    g.FillRectangle(new SolidBrush(Color.FromArgb(60 * i, 60 * i, 60 * i)), i * 32, 0, 32, 32);
            }
            _animation.StartAnimation(strip, 32, 250, 3, true);
        }

        #endregion

        #region Import and export

        /// <summary>
        /// Writes the selected hole, probe or (current) probe library to the Exports folder; a library
        /// is stored under the name of its own folder.
        /// </summary>
        private void Export_Click(object sender, EventArgs e)
        {
            string folder = _dataFolder + "Exports\\";
            // CreateDirectory does nothing when the folder already exists.
            Directory.CreateDirectory(folder);
            // A hole is exported with its parent project's id, probes and libraries with "". For a
            // library, the trailing '\' is trimmed and the path is cut after the last remaining
            // one: "\A\Probes\Lib\" becomes "\A\Probes\".
            if (Selected is HoleConfig)
                new ImportExport(_manager, ((ProjectConfig)_tree.SelectedNode.Parent.Tag).Id, folder).ExportHoleConfig(((HoleConfig)Selected).Id);
            else if (Selected is ProbeConfig)
                new ImportExport(_manager, "", folder).ExportProbe(((ProbeConfig)Selected).Id);
            else if (Selected is ProbeLibConfig)
                new ImportExport(_manager, "", folder).ExportProbeLibrary(_probeLib.FullPath.Substring(0, _probeLib.FullPath.TrimEnd('\\').LastIndexOf('\\') + 1));
        }

        /// <summary>
        /// Reads a hole into the selected project, a probe into the current probe library, or a
        /// probe library into the Imported folder, where it becomes the current one.
        /// </summary>
        private void Import_Click(object sender, EventArgs e)
        {
            OpenFileDialogEx open = new OpenFileDialogEx();
            open.Text = "Select File";
            // The extension of the chosen file, not the filter, decides which import runs.
            open.Filter = "*.lvhe;*.gkpe;*.gple";
            open.InitialDirectory = _dataFolder + "Exports";
            if (open.ShowDialog() != DialogResult.OK)
                return;
            // The project id is "" unless a project node is selected; the chosen file takes the
            // place that the export gave to a folder.
            ImportExport importer = new ImportExport(_manager, (Selected is ProjectConfig) ? ((ProjectConfig)Selected).Id : "", open.FileName);
            // The comparisons are case-sensitive, so a file ending ".LVHE" falls through to the
            // probe library import.
            if (open.FileName.EndsWith(".lvhe"))
                importer.ImportHole();
            else if (open.FileName.EndsWith(".gkpe"))
                importer.ImportProbe();
            else
                importer.ImportProbeLibrary(true, _dataFolder + "Imported\\");
            // A probe library import reports only its problems.
            MessageBox.Show((importer.ErrorMessage == "") ? "Probe library import complete!" : importer.ErrorMessage, "Import");
            // Reload so imported holes, probes or a new current library appear in the tree.
            LoadWorkspace();
        }

        #endregion
    }
}
