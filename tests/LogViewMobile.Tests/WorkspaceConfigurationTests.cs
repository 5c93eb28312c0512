using System;
using System.IO;
using JallaNix.Workspace.Configuration;
using JallaNix.Workspace.Conversions;
using JallaNix.Workspace.Manager;
using JallaNix.Workspace.Models;
using Xunit;

namespace LogViewMobile.Tests
{
    public class WorkspaceConfigurationTests : IDisposable
    {
        // The program joins folders with '\' (mapped to '/' by MONO_IOMAP).
        private readonly string _root = Path.Combine(Path.GetTempPath(), "a1ws" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            if (Directory.Exists(_root))
                Directory.Delete(_root, true);
        }

        private string DataFolder()
        {
            string repo = AppDomain.CurrentDomain.BaseDirectory;
            while (!Directory.Exists(Path.Combine(repo, "003_Caltetix")))
                repo = Path.GetDirectoryName(repo.TrimEnd(Path.DirectorySeparatorChar));
            string data = _root + "\\AppData\\";
            Directory.CreateDirectory(data);
            File.Copy(Path.Combine(repo, "003_Caltetix", "logViewConversions.xml"), data + "logViewConversions.xml");
            return data;
        }

        [Fact]
        public void WorkspaceProjectLoggerAndSensorComeBackFromTheFiles()
        {
            string data = DataFolder();
            WorkspaceManager mgr = WorkspaceManager.initializeConfiguration(data + "logViewConfig.xml", data + "logViewConversions.xml");
            Assert.Null(mgr.CurrentWorkspace);

            // as WorkspaceSelectionDialog makes a workspace in an empty folder
            string wsPath = _root + "\\Site A";
            WorkspaceConfig ws = new WorkspaceConfig("", "Site A", "", wsPath, true);
            ws.saveAsNewConfiguration(wsPath);
            mgr.AddWorkspace(ws);
            mgr.CurrentWorkspace = ws;
            // ProjectExplorer lists the projects when it shows the workspace
            Assert.Empty(ws.getProjects());

            // as ProjectPropertiesDialog.SaveProject
            ProjectConfig project = new ProjectConfig(ProjectConfig.generateNewId());
            project.Name = "Dam";
            project.Description = "north wall";
            WorkspaceManager.getInstance().addProject(project);

            // as DataLoggerPropertiesDialog.saveDataLogger
            string loggerId = DataLoggerConfig.generateNewId();
            DataLoggerConfig logger = new DataLoggerConfig(loggerId, project.FullPath + loggerId);
            logger.Name = "Logger 1";
            logger.Model = DataLoggerModel.DataLoggerModels.LC2x4;
            logger.DateFormatType = DateFormat.Type.DATE_FORMAT_MMDD;
            logger.TimeFormatType = TimeFormat.Type.HOUR_DOT_MINUTE;
            logger.DataFileModeType = DataFileMode.Type.WRITE_TO_NEW_FILE;
            logger.ConnType = ConnectionType.SERIAL_PORT_CONNECTION;
            logger.ConnDirectPort = "COM5";
            project.addDataLogger(logger);

            // as SensorPropertiesDialog saves its channels
            SensorConfig sensor = new SensorConfig(SensorConfig.generateNewId());
            sensor.Name = "Channel1";
            sensor.IsSensorEnabled = true;
            sensor.Model = SensorModel.SensorModels.GAGE_4000;
            logger.AddSensor(sensor, true);
            sensor.save();

            WorkspaceManager again = WorkspaceManager.initializeConfiguration(data + "logViewConfig.xml", data + "logViewConversions.xml");

            Assert.Equal("Site A", again.CurrentWorkspace.Name);
            ProjectConfig p = again.CurrentWorkspace.getProjects()[0];
            Assert.Equal("Dam", p.Name);
            Assert.Equal("north wall", p.Description);
            // ProjectExplorer loads the selected logger from its folder
            DataLoggerConfig l = DataLoggerConfig.createFromConfiguration(p.getDataLoggers()[0].FullPath);
            Assert.Equal("Logger 1", l.Name);
            Assert.Equal(DataLoggerModel.DataLoggerModels.LC2x4, l.Model);
            Assert.Equal(DateFormat.Type.DATE_FORMAT_MMDD, l.DateFormatType);
            Assert.Equal(TimeFormat.Type.HOUR_DOT_MINUTE, l.TimeFormatType);
            Assert.Equal(DataFileMode.Type.WRITE_TO_NEW_FILE, l.DataFileModeType);
            Assert.Equal(ConnectionType.SERIAL_PORT_CONNECTION, l.ConnType);
            Assert.Equal("COM5", l.ConnDirectPort);
            Assert.Equal("Channel1", l.SensorList[0].Name);
            Assert.True(l.SensorList[0].IsSensorEnabled);
        }

        [Fact]
        public void BrokenConfigurationFileLoadsAsNull()
        {
            string data = DataFolder();
            File.WriteAllText(data + "logViewConfig.xml", "<configuration><workspaces>");

            Assert.Null(WorkspaceManager.initializeConfiguration(data + "logViewConfig.xml", data + "logViewConversions.xml"));
        }
    }
}
