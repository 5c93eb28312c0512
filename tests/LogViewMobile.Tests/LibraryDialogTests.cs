using System.Collections.Generic;
using System.Windows.Forms;
using BelveLio.Settings.AddressableString;
using BelveLio.Settings.Probe;
using BelveLio.Settings.Sensor;
using JallaNix.Workspace.Configuration;
using JallaNix.Workspace.Models;
using Xunit;

namespace LogViewMobile.Tests
{
    // Issue 15, jobs 1, 4 and 5: the saves of 002's probe, string and string-sensor dialogs, each
    // checked by loading the files again. The dialogs get the tree node a caller hands them.
    public class LibraryDialogTests
    {
        static object Field(object owner, string name)
        {
            return ConfigurationJobTests.Field(owner, name);
        }

        static TreeNode Node(BaseConfigObject config)
        {
            TreeNode node = new TreeNode(config.Name);
            node.Tag = config;
            return node;
        }

        [Fact]
        public void AddAndEditAStringWithASensor()
        {
            using (TestWorkspace tw = new TestWorkspace())
            {
                tw.AddWorkspace("Site A");
                ProjectConfig project = tw.AddProject("proj_1", "Dam");
                AddressableStringConfig added;
                using (AddrStringPropertiesDialog dialog = new AddrStringPropertiesDialog(Node(project)))
                {
                    ((TextBox)Field(dialog, "_nameField")).Text = "String A";
                    ConfigurationJobTests.Call(dialog, "SaveString");
                    added = dialog.AddrString;
                }
                using (AddrStringPropertiesDialog dialog = new AddrStringPropertiesDialog(added, Node(project)))
                {
                    ((ComboBox)Field(dialog, "dataFileOptionCombo")).Text = "Write data to new file";
                    ConfigurationJobTests.Call(dialog, "SaveString");
                }
                // a sensor on the string, its output calculation set on the conversion pane
                using (SensorPropertiesDialog dialog = new SensorPropertiesDialog(Node(added), added))
                {
                    SensorConfig sensor = ((List<SensorConfig>)Field(dialog, "_sensors"))[0];
                    sensor.OutputCalcType = OutputCalculation.Type.R1_MINUS_R0;
                    sensor.GageFactor = 0.0254;
                    Assert.True((bool)ConfigurationJobTests.Call(dialog, "SaveSensor"));
                }

                AddressableStringConfig loaded = ProjectConfig.createFromConfiguration(project.FullPath).FindString(added.Id);
                Assert.Equal("String A", loaded.Name);
                Assert.Equal(JallaNix.Workspace.Conversions.DataFileMode.Type.WRITE_TO_NEW_FILE, loaded.DataFileModeType);
                Assert.Equal(0.0254, loaded.SensorList[0].GageFactor);
                Assert.Equal(OutputCalculation.Type.R1_MINUS_R0, loaded.SensorList[0].OutputCalcType);
            }
        }

        [Fact]
        public void AddAndEditALibraryProbe()
        {
            using (TestWorkspace tw = new TestWorkspace())
            {
                ProbeLibConfig lib = new ProbeLibConfig("", "Probes", "", tw.Root + "\\Probes", true);
                lib.saveAsNewConfiguration(lib.FullPath);
                tw.Manager.AddProbeLib(lib);
                ProbeConfig added;
                using (ProbePropertiesDialog dialog = new ProbePropertiesDialog(Node(lib)))
                {
                    object pane = Field(dialog, "_sensorPane");
                    ((TextBox)Field(pane, "_nameField")).Text = "Probe A";
                    ((ComboBox)Field(pane, "_typeCB")).Text = "Digital";
                    Assert.True((bool)ConfigurationJobTests.Call(dialog, "SaveSensor"));
                    added = dialog.Probe;
                }
                // the conversion pane's coefficients go into the dialog's copy of the probe
                using (ProbePropertiesDialog dialog = new ProbePropertiesDialog(Node(lib), added))
                {
                    dialog.Probe.GageFactorA = 0.25;
                    Assert.True((bool)ConfigurationJobTests.Call(dialog, "SaveSensor"));
                }

                ProbeConfig loaded = ProbeLibConfig.createFromConfiguration(lib.FullPath).GetProbe(added.Id);
                Assert.Equal("Probe A", loaded.Name);
                Assert.Equal(ProbeType.DIGITAL, loaded.Type);
                Assert.Equal(0.25, loaded.GageFactorA);
            }
        }
    }
}
