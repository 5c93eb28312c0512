using System;
using System.IO;
using System.Reflection;
using Caltetix;
using Caltetix.View;
using JallaNix.Workspace.Configuration;
using JallaNix.Workspace.Manager;
using JallaNix.Workspace.Models;

// WorkspaceManager.getInstance() is one per process, so test classes must not run side by side.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace LogViewMobile.Tests
{
    // A temp folder with the program's data files, and a workspace, projects, loggers and sensors made
    // through the calls the program's dialogs make. The program joins folders with '\' (mapped by MONO_IOMAP).
    internal sealed class TestWorkspace : IDisposable
    {
        public readonly string Root = Path.Combine(Path.GetTempPath(), "lvws" + Guid.NewGuid().ToString("N"));
        public readonly WorkspaceManager Manager;

        public TestWorkspace()
        {
            string repo = AppDomain.CurrentDomain.BaseDirectory;
            while (!Directory.Exists(Path.Combine(repo, "Caltetix")))
                repo = Path.GetDirectoryName(repo.TrimEnd(Path.DirectorySeparatorChar));
            string data = Root + "\\AppData\\";
            Directory.CreateDirectory(data);
            File.Copy(Path.Combine(repo, "Caltetix", "logViewConversions.xml"), data + "logViewConversions.xml");
            Manager = WorkspaceManager.initializeConfiguration(data + "logViewConfig.xml", data + "logViewConversions.xml");
        }

        // as WorkspaceSelectionDialog makes a workspace in an empty folder
        public WorkspaceConfig AddWorkspace(string name)
        {
            string wsPath = Root + "\\" + name;
            WorkspaceConfig ws = new WorkspaceConfig("", name, "", wsPath, true);
            ws.saveAsNewConfiguration(wsPath);
            Manager.AddWorkspace(ws);
            Manager.CurrentWorkspace = ws;
            // ProjectExplorer lists the projects when it shows the workspace
            ws.getProjects();
            return ws;
        }

        // as ProjectPropertiesDialog.SaveProject (ids are made per second, so a test may pass its own)
        public ProjectConfig AddProject(string id, string name)
        {
            ProjectConfig project = new ProjectConfig(id);
            project.Name = name;
            WorkspaceManager.getInstance().addProject(project);
            return project;
        }

        // as DataLoggerPropertiesDialog.saveDataLogger, then SensorPropertiesDialog saving one channel
        public DataLoggerConfig AddLogger(ProjectConfig project, string name)
        {
            string loggerId = DataLoggerConfig.generateNewId();
            DataLoggerConfig logger = new DataLoggerConfig(loggerId, project.FullPath + loggerId);
            logger.Name = name;
            logger.Model = DataLoggerModel.DataLoggerModels.LC2x4;
            project.addDataLogger(logger);

            SensorConfig sensor = new SensorConfig(SensorConfig.generateNewId());
            sensor.Name = "Channel1";
            sensor.IsSensorEnabled = true;
            logger.AddSensor(sensor, true);
            sensor.save();
            return logger;
        }

        // as Program.LoadWorkspaceConfiguration reads the data files at the next start
        public WorkspaceManager Reload()
        {
            return WorkspaceManager.initializeConfiguration(Root + "\\AppData\\logViewConfig.xml", Root + "\\AppData\\logViewConversions.xml");
        }

        // as Program.Main: the Program singleton holding the manager, then the main window
        public static MainForm StartProgram(WorkspaceManager manager)
        {
            BindingFlags hidden = BindingFlags.NonPublic | BindingFlags.Static;
            Program program = (Program)Activator.CreateInstance(typeof(Program), true);
            program.WorkspaceMgr = manager;
            typeof(Program).GetField("_program", hidden).SetValue(null, program);
            MainForm mainForm = new MainForm();
            typeof(Program).GetField("_mainForm", hidden).SetValue(null, mainForm);
            return mainForm;
        }

        public void Dispose()
        {
            if (Directory.Exists(Root))
                Directory.Delete(Root, true);
        }
    }
}
