/*
 * Checks that configuration made through the program's own calls survives a write and a fresh
 * read. Each test builds a throwaway TestWorkspace, saves a workspace, project, logger, sensor,
 * network or modem as the dialogs would, then reads it back through Reload or
 * createFromConfiguration and compares the result. Some tests first damage the files (a cut-off
 * config, a deleted logger folder, a conversion with an empty factor) to pin down what the loader
 * returns instead. Disposing the TestWorkspace deletes its folder after each test.
 */
using System.IO;
using JallaNix.Workspace.Configuration;
using JallaNix.Workspace.Conversions;
using JallaNix.Workspace.Manager;
using JallaNix.Workspace.Models;
using Xunit;

namespace LogViewMobile.Tests
{
    public class WorkspaceConfigurationTests
    {
        [Fact]
        public void WorkspaceProjectLoggerAndSensorComeBackFromTheFiles()
        {
            using (TestWorkspace tw = new TestWorkspace())
            {
                tw.AddWorkspace("Site A");

                // as ProjectPropertiesDialog.SaveProject
                ProjectConfig project = new ProjectConfig(ProjectConfig.generateNewId());
                project.Name = "Dam";
                project.Description = "north wall";
                WorkspaceManager.getInstance().addProject(project);

                // AddLogger also saves one enabled sensor named Channel1, which the last two
                // asserts read back.
                DataLoggerConfig logger = tw.AddLogger(project, "Logger 1");
                logger.DateFormatType = DateFormat.Type.DATE_FORMAT_MMDD;
                logger.TimeFormatType = TimeFormat.Type.HOUR_DOT_MINUTE;
                logger.DataFileModeType = DataFileMode.Type.WRITE_TO_NEW_FILE;
                logger.ConnType = ConnectionType.SERIAL_PORT_CONNECTION;
                logger.ConnDirectPort = "COM5";
                // The formats and connection set after AddLogger reach the logger's file only
                // through this save, before Reload reads it.
                logger.save();

                // Reload runs initializeConfiguration again on the same data files, as at the next
                // program start, so the asserts check what was written to disk, not the objects
                // still in memory.
                WorkspaceManager again = tw.Reload();

                Assert.Equal("Site A", again.CurrentWorkspace.Name);
                // Only one project was added, so index 0 is the Dam project.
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
        }

        [Fact]
        public void BrokenConfigurationFileLoadsAsNull()
        {
            using (TestWorkspace tw = new TestWorkspace())
            {
                // Opening tags with no closing tags make the file unreadable as XML.
                File.WriteAllText(tw.Root + "\\AppData\\logViewConfig.xml", "<configuration><workspaces>");

                // A broken file yields a null manager rather than an exception.
                Assert.Null(tw.Reload());
            }
        }

        [Fact]
        public void ProjectLoadsWhenALoggerFolderIsGone()
        {
            using (TestWorkspace tw = new TestWorkspace())
            {
                tw.AddWorkspace("Site A");
                DataLoggerConfig logger = tw.AddLogger(tw.AddProject("proj_1", "Dam"), "L1");
                // The project's files still list this logger, but its folder is gone.
                Directory.Delete(logger.FullPath, true);

                ProjectConfig[] projects = tw.Reload().CurrentWorkspace.getProjects();
                Assert.Equal("Dam", projects[0].Name);
                // The project still loads; the missing logger is left out of the list.
                Assert.Empty(projects[0].getDataLoggers());
            }
        }

        [Fact]
        public void ConversionWithAnEmptyFactorIsSkipped()
        {
            using (TestWorkspace tw = new TestWorkspace())
            {
                tw.AddWorkspace("Site A");
                // The conversion count before the bad entry is added serves as the baseline.
                int count = tw.Reload().Conversions.Count;
                string file = tw.Root + "\\AppData\\logViewConversions.xml";
                // Puts a conversion with an empty factor value at the front of the list; an
                // unchanged count shows it was skipped on load.
                File.WriteAllText(file, File.ReadAllText(file).Replace("<conversions>",
                    "<conversions><conversion><type value=\"PRESSURE\" /><from value=\"psi\" /><to value=\"kPa\" /><factor value=\"\" /></conversion>"));

                Assert.Equal(count, tw.Reload().Conversions.Count);
            }
        }

        [Fact]
        public void NetworkGroupKeepsItsLoggersAcrossASave()
        {
            using (TestWorkspace tw = new TestWorkspace())
            {
                // The network is saved in a folder of its own, outside any workspace or project.
                NetworkConfig network = new NetworkConfig(NetworkConfig.generateNewId());
                network.saveAsNewConfiguration(tw.Root + "\\net");
                DataLoggerConfig logger = new DataLoggerConfig(DataLoggerConfig.generateNewId());
                logger.Model = DataLoggerModel.DataLoggerModels.LC2;
                network.addDataLogger(logger);
                network.save();

                // Reading the saved folder afresh must return the logger added before save, by id.
                Assert.Equal(logger.Id, NetworkConfig.createFromConfiguration(network.FullPath).getDataLoggers()[0].Id);
            }
        }

        [Fact]
        public void ProjectKeepsItsModemWhenReopened()
        {
            using (TestWorkspace tw = new TestWorkspace())
            {
                tw.AddWorkspace("Site A");
                ProjectConfig project = tw.AddProject("proj_1", "Dam");
                ModemConfig modem = new ModemConfig(ModemConfig.generateNewId());
                modem.Name = "Modem 1";
                // The project is not saved again after AddModem, so the reload checks that
                // AddModem alone writes the modem.
                project.AddModem(modem);

                Assert.Equal(modem.Id, tw.Reload().CurrentWorkspace.getProjects()[0].Modems[0].Id);
            }
        }

        [Fact]
        public void SensorClonedUnderANewIdLeavesTheOriginalsFile()
        {
            using (TestWorkspace tw = new TestWorkspace())
            {
                tw.AddWorkspace("Site A");
                SensorConfig sensor = tw.AddLogger(tw.AddProject("proj_1", "Dam"), "L1").SensorList[0];
                // The copy gets a new id and is renamed and saved; the original's file must still
                // read Channel1.
                SensorConfig copy = sensor.clone(SensorConfig.generateNewId() + "C");
                copy.Name = "Copy";
                copy.save();

                Assert.Equal("Channel1", SensorConfig.createFromConfiguration(sensor.FullPath).Name);
            }
        }
    }
}
