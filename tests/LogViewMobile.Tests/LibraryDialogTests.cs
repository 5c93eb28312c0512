/*
 * Drives the string, string-sensor and probe property dialogs without showing them, then reloads
 * the saved files from disk to check what the saves wrote. The tests set the dialogs' private
 * controls and lists through ConfigurationJobTests.Field and call their private save and paging
 * methods through ConfigurationJobTests.Call, both by name. Each test builds its own TestWorkspace
 * with a project or probe library. The string or probe that an add dialog returns becomes the
 * subject of the edit or sensor dialog that follows.
 */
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
    // The saves of BelveLio's probe, string and string-sensor dialogs, each
    // checked by loading the files again. The dialogs get the tree node a caller hands them.
    public class LibraryDialogTests
    {
        static object Field(object owner, string name)
        {
            // Field returns a plain object, so callers cast it to the control or list type they
            // expect. A field that is renamed or retyped breaks the test at this lookup or at that
            // cast.
            return ConfigurationJobTests.Field(owner, name);
        }

        /// <summary>
        /// Node builds the tree node that the dialogs take: its text is the config's Name and its
        /// Tag is the config itself, as the caller's tree would hand it over.
        /// </summary>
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
                // The constructor that takes only the node is the add form. The name is typed into
                // its private text box before SaveString runs.
                using (AddrStringPropertiesDialog dialog = new AddrStringPropertiesDialog(Node(project)))
                {
                    ((TextBox)Field(dialog, "_nameField")).Text = "String A";
                    ConfigurationJobTests.Call(dialog, "SaveString");
                    // AddrString is read after the save, and it returns the new string. That
                    // string is then the subject of the edit dialog and the parent of the sensor
                    // dialog.
                    added = dialog.AddrString;
                }
                // The edit form opens on the saved string, and only its data-file option changes.
                // The reload below must therefore still carry the name from the first save.
                using (AddrStringPropertiesDialog dialog = new AddrStringPropertiesDialog(added, Node(project)))
                {
                    ((ComboBox)Field(dialog, "dataFileOptionCombo")).Text = "Write data to new file";
                    // The combo text "Write data to new file" must come back from disk as
                    // DataFileMode.Type.WRITE_TO_NEW_FILE.
                    ConfigurationJobTests.Call(dialog, "SaveString");
                }
                // a sensor on the string, its output calculation set on the conversion pane
                using (SensorPropertiesDialog dialog = new SensorPropertiesDialog(Node(added), added))
                {
                    // Index 0 of the dialog's _sensors list is the sensor that the add dialog
                    // starts with. The test sets its fields on that object, not through the pane's
                    // controls.
                    SensorConfig sensor = ((List<SensorConfig>)Field(dialog, "_sensors"))[0];
                    sensor.OutputCalcType = OutputCalculation.Type.R1_MINUS_R0;
                    sensor.GageFactor = 0.0254;
                    // SaveSensor returns a bool, and the test requires true before it trusts the
                    // files.
                    Assert.True((bool)ConfigurationJobTests.Call(dialog, "SaveSensor"));
                }

                // createFromConfiguration reads the project again from FullPath, so the asserts
                // check what reached disk and not the objects still in memory.
                AddressableStringConfig loaded = ProjectConfig.createFromConfiguration(project.FullPath).FindString(added.Id);
                Assert.Equal("String A", loaded.Name);
                Assert.Equal(JallaNix.Workspace.Conversions.DataFileMode.Type.WRITE_TO_NEW_FILE, loaded.DataFileModeType);
                Assert.Equal(0.0254, loaded.SensorList[0].GageFactor);
                Assert.Equal(OutputCalculation.Type.R1_MINUS_R0, loaded.SensorList[0].OutputCalcType);
            }
        }

        /// <summary>
        /// AddString runs the same add-and-save flow as the first test. It gives the later tests a
        /// saved string to hang sensors on.
        /// </summary>
        static AddressableStringConfig AddString(ProjectConfig project)
        {
            using (AddrStringPropertiesDialog dialog = new AddrStringPropertiesDialog(Node(project)))
            {
                ((TextBox)Field(dialog, "_nameField")).Text = "String A";
                ConfigurationJobTests.Call(dialog, "SaveString");
                return dialog.AddrString;
            }
        }

        // "Add Sensor" on a string that already holds a sensor appends one and leaves the first as it was
        [Fact]
        public void AddASecondSensorToAString()
        {
            using (TestWorkspace tw = new TestWorkspace())
            {
                tw.AddWorkspace("Site A");
                AddressableStringConfig added = AddString(tw.AddProject("proj_1", "Dam"));
                // Each pass opens a fresh add form. Gage factor 1 on the first pass and 2 on the
                // second keeps the two sensors apart.
                for (int i = 1; i <= 2; i++)
                {
                    using (SensorPropertiesDialog dialog = new SensorPropertiesDialog(Node(added), added))
                    {
                        SensorConfig sensor = ((List<SensorConfig>)Field(dialog, "_sensors"))[0];
                        sensor.OutputCalcType = OutputCalculation.Type.R1_MINUS_R0;
                        sensor.GageFactor = i;
                        Assert.True((bool)ConfigurationJobTests.Call(dialog, "SaveSensor"));
                    }
                }

                // The count of 2, with the first sensor still holding gage factor 1, shows that
                // the second save appended a sensor instead of overwriting sensor 0. These asserts
                // check the in-memory string.
                Assert.Equal(2, added.SensorList.Count);
                Assert.Equal(1, added.SensorList[0].GageFactor);
            }
        }

        // "Edit Sensor" on a disabled 49XX sensor, its Sensors/Gage box emptied: the save keeps both
        [Fact]
        public void EditSensorKeepsItsDisabledStateAndGageCount()
        {
            using (TestWorkspace tw = new TestWorkspace())
            {
                tw.AddWorkspace("Site A");
                ProjectConfig project = tw.AddProject("proj_1", "Dam");
                AddressableStringConfig added = AddString(project);
                using (SensorPropertiesDialog dialog = new SensorPropertiesDialog(Node(added), added))
                {
                    ((List<SensorConfig>)Field(dialog, "_sensors"))[0].OutputCalcType = OutputCalculation.Type.R1_MINUS_R0;
                    // The first save creates the sensor through the dialog, so the list holds one
                    // stored sensor before it is changed by hand.
                    Assert.True((bool)ConfigurationJobTests.Call(dialog, "SaveSensor"));
                }
                SensorConfig sensor = added.SensorList[0];
                // The disabled state, the 49XX model and the 3 per gage are set directly on the
                // config and saved. The edit dialog then opens on exactly that state.
                sensor.IsSensorEnabled = false;
                sensor.Model = SensorModel.SensorModels.GAGE_49XX;
                sensor.SensorsPerGage = 3;
                sensor.save();
                Control pane;
                // The extra 0 argument opens the edit form that the test's comment names, not the
                // add form.
                using (SensorPropertiesDialog dialog = new SensorPropertiesDialog(Node(added), added, 0))
                {
                    // The pane is kept in a variable outside the using block so that IsDisposed
                    // can still be checked after the dialog is gone.
                    pane = (Control)Field(dialog, "_sensorPane");
                    ((TextBox)Field(pane, "_sensorsPerGage")).Text = "";
                    // The Sensors/Gage box was emptied just before this save, yet the reload must
                    // still show 3. An empty box must not overwrite the stored count.
                    Assert.True((bool)ConfigurationJobTests.Call(dialog, "SaveSensor"));
                }
                // closing the dialog released the pane too
                Assert.True(pane.IsDisposed);

                SensorConfig loaded = ProjectConfig.createFromConfiguration(project.FullPath).FindString(added.Id).SensorList[0];
                Assert.False(loaded.IsSensorEnabled);
                Assert.Equal(3, loaded.SensorsPerGage);
            }
        }

        // Fahrenheit picked on the temperature page, then Previous: 20 degrees C is kept as 68 degrees F
        [Fact]
        public void SwitchToFahrenheitThenPreviousConvertsTheInitialTempOnce()
        {
            using (TestWorkspace tw = new TestWorkspace())
            {
                tw.AddWorkspace("Site A");
                AddressableStringConfig added = AddString(tw.AddProject("proj_1", "Dam"));
                using (SensorPropertiesDialog dialog = new SensorPropertiesDialog(Node(added), added))
                {
                    SensorConfig sensor = ((List<SensorConfig>)Field(dialog, "_sensors"))[0];
                    // 20 is in Celsius here. The paging below has to turn it into Fahrenheit once,
                    // and only once.
                    sensor.InitialTemp = 20;
                    // general, conversion, units, then the temperature page
                    for (int i = 0; i < 3; i++)
                        ConfigurationJobTests.Call(dialog, "DisplayNextPane");
                    ((ComboBox)Field(Field(dialog, "_sensorPane"), "_tempConvertCB")).Text = "Fahrenheit";
                    // Moving back off the temperature page is what applies the unit choice. 20 × 9
                    // / 5 + 32 gives 68; a second conversion would give 154.4.
                    ConfigurationJobTests.Call(dialog, "DisplayPreviousPane");

                    Assert.True(sensor.IsConvertTempToF);
                    // The 6 compares to six decimal places, so the conversion's floating-point
                    // result need not be exactly 68.
                    Assert.Equal(68, sensor.InitialTemp, 6);
                }
            }
        }

        [Fact]
        public void AddAndEditALibraryProbe()
        {
            using (TestWorkspace tw = new TestWorkspace())
            {
                // The library is written to disk under the workspace root and also registered with
                // the manager before any dialog opens on it.
                ProbeLibConfig lib = new ProbeLibConfig("", "Probes", "", tw.Root + "\\Probes", true);
                lib.saveAsNewConfiguration(lib.FullPath);
                tw.Manager.AddProbeLib(lib);
                ProbeConfig added;
                using (ProbePropertiesDialog dialog = new ProbePropertiesDialog(Node(lib)))
                {
                    // The name and type controls live on the dialog's _sensorPane, not on the
                    // dialog itself, so the test reaches them in two steps.
                    object pane = Field(dialog, "_sensorPane");
                    ((TextBox)Field(pane, "_nameField")).Text = "Probe A";
                    ((ComboBox)Field(pane, "_typeCB")).Text = "Digital";
                    Assert.True((bool)ConfigurationJobTests.Call(dialog, "SaveSensor"));
                    // Probe is read after SaveSensor, and it gives the new probe whose Id the
                    // reload uses.
                    added = dialog.Probe;
                }
                // the conversion pane's coefficients go into the dialog's copy of the probe
                using (ProbePropertiesDialog dialog = new ProbePropertiesDialog(Node(lib), added))
                {
                    // GageFactorA is set on the edit dialog's Probe, and the reload must show
                    // 0.25.
                    dialog.Probe.GageFactorA = 0.25;
                    Assert.True((bool)ConfigurationJobTests.Call(dialog, "SaveSensor"));
                }

                ProbeConfig loaded = ProbeLibConfig.createFromConfiguration(lib.FullPath).GetProbe(added.Id);
                Assert.Equal("Probe A", loaded.Name);
                Assert.Equal(ProbeType.DIGITAL, loaded.Type);
                Assert.Equal(0.25, loaded.GageFactorA);
            }
        }

        [Fact]
        public void EditedSerialOfAnAnalogProbeIsSaved()
        {
            using (TestWorkspace tw = new TestWorkspace())
            {
                ProbeLibConfig lib = new ProbeLibConfig("", "Probes", "", tw.Root + "\\Probes", true);
                lib.saveAsNewConfiguration(lib.FullPath);
                tw.Manager.AddProbeLib(lib);
                // The analog probe is built by hand: a new Id, InitializeProbe, then its fields.
                // It is added to the library and saved, so the dialog opens on an existing probe.
                ProbeConfig probe = new ProbeConfig(ProbeConfig.GenerateNewId());
                probe.InitializeProbe();
                probe.Name = "Probe A";
                probe.Type = ProbeType.ANALOG;
                probe.ModelNum = "6000-E";
                probe.SerialNumber = "111";
                lib.AddProbe(probe);
                probe.save();
                using (ProbePropertiesDialog dialog = new ProbePropertiesDialog(Node(lib), probe))
                {
                    ((TextBox)Field(Field(dialog, "_sensorPane"), "_serialNumField")).Text = "222";
                    // Only the serial field differs from the stored probe, so this save alone must
                    // carry "222" to disk.
                    Assert.True((bool)ConfigurationJobTests.Call(dialog, "SaveSensor"));
                }

                Assert.Equal("222", ProbeLibConfig.createFromConfiguration(lib.FullPath).GetProbe(probe.Id).SerialNumber);
            }
        }
    }
}
