/*
 * Round-trips a logger and a project through ImportExport's archives inside a TestWorkspace that
 * is made per test and disposed with it. Each test builds workspaces and projects, exports into
 * the export folder, and imports the archive into another project or workspace. It then reloads
 * the configuration from disk to check that the logger, its sensor and its data file arrived
 * unchanged, and that the import's temporary folder is gone. Calls that may show message boxes go
 * through ClosingMessageBoxes, so the test thread is not left blocked.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using JallaNix.ImporterExporter;
using JallaNix.Workspace.Configuration;
using Xunit;

namespace LogViewMobile.Tests
{
    public class ImportExportTests : IDisposable
    {
        private readonly TestWorkspace _tw = new TestWorkspace();
        private readonly string _exportDir;

        public ImportExportTests()
        {
            // MainForm appends the separator to the chosen folder
            _exportDir = _tw.Root + Path.DirectorySeparatorChar + "export" + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(_exportDir);
        }

        public void Dispose()
        {
            _tw.Dispose();
        }

        // ImportExport shows modal message boxes; their modal loop pumps this timer, which closes this thread's forms.
        private static void ClosingMessageBoxes(Action call)
        {
            // A Windows Forms timer ticks only through the message loop of the thread that created
            // it. A modal message box runs such a loop, so Tick still fires while the call is
            // blocked.
            Timer timer = new Timer();
            timer.Interval = 100;
            timer.Tick += delegate
            {
                // OpenForms is copied to a list first because closing a form removes it from that
                // collection during enumeration. Forms that need Invoke belong to another thread
                // and are left alone.
                foreach (Form f in new List<Form>(System.Linq.Enumerable.Cast<Form>(Application.OpenForms)))
                    if (!f.InvokeRequired)
                        f.Close();
            };
            timer.Start();
            // The timer is disposed even if the call throws, so it cannot close forms belonging to
            // a later test.
            try { call(); }
            finally { timer.Dispose(); }
        }

        // a logger with one sensor and a collected data file in <logger>\data\
        private DataLoggerConfig LoggerWithData(ProjectConfig project)
        {
            DataLoggerConfig logger = _tw.AddLogger(project, "Logger 1");
            Directory.CreateDirectory(logger.DataPath);
            // AssertLoggerWithData compares the text read back with this exact string, CRLF
            // included.
            File.WriteAllText(logger.DataPath + "Logger 1.dat", "1,2013,1,0.5\r\n");
            return logger;
        }

        private static void AssertLoggerWithData(DataLoggerConfig listed)
        {
            // This reloads from FullPath instead of using the listed object, so the check covers
            // what was written to disk.
            DataLoggerConfig l = DataLoggerConfig.createFromConfiguration(listed.FullPath);
            Assert.Equal("Logger 1", l.Name);
            // The first sensor must keep the name Channel1 through the round trip, which shows
            // that the sensor list was carried along.
            Assert.Equal("Channel1", l.SensorList[0].Name);
            Assert.Equal("1,2013,1,0.5\r\n", File.ReadAllText(l.DataPath + "Logger 1.dat"));
        }

        [Fact]
        public void ExportedLoggerImportsIntoAnotherProject()
        {
            _tw.AddWorkspace("Site A");
            ProjectConfig from = _tw.AddProject(ProjectConfig.generateNewId(), "Dam");
            // The source project gets a generated id and the target a fixed one. Each ImportExport
            // picks its project by that id.
            ProjectConfig to = _tw.AddProject("proj_target", "Weir");
            DataLoggerConfig logger = LoggerWithData(from);

            ClosingMessageBoxes(() => new ImportExport(_tw.Manager, from.Id, _exportDir).ExportDataLogger(logger.Id));
            // The archive is named after the logger plus .lvde, in the folder given to the export.
            ClosingMessageBoxes(() => new ImportExport(_tw.Manager, to.Id, _exportDir + "Logger 1.lvde").ImportDatalogger());

            AssertLoggerWithData(to.getDataLoggers()[0]);
            // the temp folder is gone, the projects and the exported logger stay
            Assert.False(Directory.Exists(to.FullPath + "_tmpLogger"));
            Assert.True(File.Exists(to.FullPath + ".proj"));
            AssertLoggerWithData(from.getDataLoggers()[0]);
        }

        [Fact]
        public void LoggerImportOfAProjectArchiveLeavesNoTempFolder()
        {
            _tw.AddWorkspace("Site A");
            ProjectConfig from = _tw.AddProject(ProjectConfig.generateNewId(), "Dam");
            ProjectConfig to = _tw.AddProject("proj_target", "Weir");
            DataLoggerConfig logger = LoggerWithData(from);
            ClosingMessageBoxes(() => new ImportExport(_tw.Manager, from.Id, _exportDir).ExportProject());
            // Both archives land in one folder: the project one named after the project
            // (Dam.lvpe), the logger one named after the logger.
            ClosingMessageBoxes(() => new ImportExport(_tw.Manager, from.Id, _exportDir).ExportDataLogger(logger.Id));

            // the project archive holds no logger folder; the logger archive chosen next still imports
            ClosingMessageBoxes(() => new ImportExport(_tw.Manager, to.Id, _exportDir + "Dam.lvpe").ImportDatalogger());
            // This is checked between the failing import and the next one, which uses the same
            // target project.
            Assert.False(Directory.Exists(to.FullPath + "_tmpLogger"));
            ClosingMessageBoxes(() => new ImportExport(_tw.Manager, to.Id, _exportDir + "Logger 1.lvde").ImportDatalogger());

            AssertLoggerWithData(to.getDataLoggers()[0]);
        }

        [Fact]
        public void ExportedProjectImportsIntoAnotherWorkspace()
        {
            _tw.AddWorkspace("Site A");
            ProjectConfig project = _tw.AddProject(ProjectConfig.generateNewId(), "Dam");
            LoggerWithData(project);
            ClosingMessageBoxes(() => new ImportExport(_tw.Manager, project.Id, _exportDir).ExportProject());

            WorkspaceConfig other = _tw.AddWorkspace("Site B");
            // The project id is empty for a project import. The test expects the project to land
            // in Site B, the workspace added last.
            ImportExport import = new ImportExport(_tw.Manager, "", _exportDir + "Dam.lvpe");
            ClosingMessageBoxes(() => import.ImportProject());

            // ErrorMessage also carries the success text, so the outcome is checked through it.
            Assert.Equal("Project (Dam) import complete!", import.ErrorMessage);
            // The project keeps its id in the new workspace, so GetProject can find it under that
            // id.
            AssertLoggerWithData(other.GetProject(project.Id).getDataLoggers()[0]);
            Assert.False(Directory.Exists(other.FullPath + "_tmpProject"));
            Assert.True(File.Exists(other.FullPath + ".wkspc"));
        }
    }
}
