/*
 * Drives the configuration jobs of the mobile log viewer and checks that each one survives a
 * reload from disk. Each test builds a scratch workspace through TestWorkspace, usually starts the
 * program on it, then reaches the dialogs' private save methods, fields and event handlers by
 * reflection. Field and Call walk from an object's runtime type up through its base types to find
 * non-public instance members, and the other tests rely on them. Select and PressSelect replay a
 * tap on a tree node and on the workspace dialog's Select menu. Most checks read a fresh
 * WorkspaceManager from tw.Reload(), as the next start would, and never trust in-memory objects.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using BelveLio.Dialogs;
using BelveLio.Settings.Project;
using BelveLio.Settings.Workspace;
using Caltetix;
using Caltetix.Settings.Datalogger;
using Caltetix.Settings.Sensor;
using Caltetix.View;
using JallaNix.ImporterExporter;
using JallaNix.Workspace.Configuration;
using JallaNix.Workspace.Manager;
using JallaNix.Workspace.Models;
using Xunit;

namespace LogViewMobile.Tests
{
    // The configuration jobs through the dialogs' save code and the handlers' calls,
    // each checked by loading the files again as the next start does.
    public class ConfigurationJobTests
    {
        /// <summary>
        /// Only non-public instance members: public or static members are never found through Field
        /// or Call.
        /// </summary>
        static readonly BindingFlags Hidden = BindingFlags.NonPublic | BindingFlags.Instance;

        /// <summary>
        /// Reads a non-public instance field by name, starting at the object's own type. GetField
        /// on a derived type does not return a base class's private fields, so each base type is
        /// asked in turn. The first match wins, so a field in a derived class hides a base field of
        /// the same name.
        /// </summary>
        internal static object Field(object owner, string name)
        {
            for (Type t = owner.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, Hidden);
                if (f != null)
                    return f.GetValue(owner);
            }
            // Reached only when no type in the chain declares the field, so a renamed control
            // shows up as this exception.
            throw new MissingFieldException(name);
        }

        /// <summary>
        /// Invokes a non-public instance method by name with the given arguments, searching the
        /// type chain like Field. The arguments must match the method's parameters in count and
        /// type. A parameterless method takes an empty array. If a type declares overloads under
        /// that name, GetMethod throws AmbiguousMatchException.
        /// </summary>
        internal static object Call(object owner, string name, params object[] args)
        {
            for (Type t = owner.GetType(); t != null; t = t.BaseType)
            {
                // The first type in the chain that declares the name is used, so a derived
                // override or new method is the one invoked.
                MethodInfo m = t.GetMethod(name, Hidden);
                if (m != null)
                    return m.Invoke(owner, args);
            }
            throw new MissingMethodException(name);
        }

        // a tap on the node: the explorer's AfterSelect sets the current configs
        static TreeNode Select(MainForm mainForm, TreeNode node)
        {
            // Setting SelectedNode may raise AfterSelect itself, and the handler then records the
            // node as CurrentNodeSelection.
            mainForm.ProjectExplorer.SelectedNode = node;
            // Calls the handler directly only when the node was not recorded, so the explorer's
            // current workspace, project, logger and sensor configs are set either way. The
            // handler is not called a second time when the event already ran.
            if (mainForm.ProjectExplorer.CurrentNodeSelection != node)
                Call(mainForm.ProjectExplorer, "ProjectExplorer_AfterSelect", mainForm.ProjectExplorer, new TreeViewEventArgs(node));
            return node;
        }

        // the Select menu of the workspace dialog
        static void PressSelect(WorkspaceSelectionDialog dialog)
        {
            // The handler is invoked directly with the dialog as sender, since the menu cannot be
            // clicked without a shown form.
            Call(dialog, "menuItem2_Click", dialog, EventArgs.Empty);
        }

        /// <summary>
        /// A new workspace dialog: the first press takes the workspace name and the second press
        /// takes its folder. The same text box serves both steps.
        /// </summary>
        [Fact]
        public void FirstStartMakesTheWorkspace()
        {
            using (TestWorkspace tw = new TestWorkspace())
            using (WorkspaceSelectionDialog dialog = new WorkspaceSelectionDialog("LogView Mobile", true))
            {
                TextBox field = (TextBox)Field(dialog, "idField");
                field.Text = "Site A";
                PressSelect(dialog);
                // The folder sits under the scratch root, so the files written here are removed
                // with it.
                field.Text = tw.Root + "\\Site A";
                PressSelect(dialog);

                // DialogResult OK is the signal that the workspace was created and made current.
                Assert.Equal(DialogResult.OK, dialog.DialogResult);
                Assert.Equal("Site A", tw.Reload().CurrentWorkspace.Name);
            }
        }

        /// <summary>
        /// The first dialog makes a new workspace by name and folder. The second picks the existing
        /// one by name alone. Disk and tree must both follow each switch.
        /// </summary>
        [Fact]
        public void SwitchWorkspaceMakesAnotherAndSwitchesBack()
        {
            using (TestWorkspace tw = new TestWorkspace())
            {
                tw.AddWorkspace("Site A");
                using (MainForm mainForm = TestWorkspace.StartProgram(tw.Manager))
                {
                    // an unknown name goes on to the folder step and makes the workspace
                    using (WorkspaceSelectionDialog dialog = new WorkspaceSelectionDialog("LogView Mobile", false))
                    {
                        TextBox field = (TextBox)Field(dialog, "idField");
                        field.Text = "Site B";
                        PressSelect(dialog);
                        field.Text = tw.Root + "\\Site B";
                        PressSelect(dialog);
                        Assert.Equal(DialogResult.OK, dialog.DialogResult);
                    }
                    // as after a restart
                    Program.Instance.WorkspaceMgr = tw.Reload();
                    Assert.Equal("Site B", Program.Instance.WorkspaceMgr.CurrentWorkspace.Name);

                    // a listed name switches at once; then MainForm.SwitchWorkspace redraws the tree
                    using (WorkspaceSelectionDialog dialog = new WorkspaceSelectionDialog("LogView Mobile", false))
                    {
                        ((TextBox)Field(dialog, "idField")).Text = "Site A";
                        PressSelect(dialog);
                        Assert.Equal(DialogResult.OK, dialog.DialogResult);
                    }
                    // The dialog changes only the manager's current workspace, so the tree is
                    // rebuilt here from it. That is the step MainForm would take after the dialog
                    // closes.
                    WorkspaceConfig current = Program.Instance.WorkspaceMgr.CurrentWorkspace;
                    mainForm.ProjectExplorer.RestoreTree(current, current);
                    Assert.Equal("Site A", mainForm.ProjectExplorer.Nodes[0].Text);
                }
                // Read after the program is disposed, so the switch back must already be on disk.
                Assert.Equal("Site A", tw.Reload().CurrentWorkspace.Name);
            }
        }

        // every text the settings panel shows
        static string Texts(Control control)
        {
            // Joins the text of a control and all of its descendants, depth first, each prefixed
            // by "|". A panel with no text holding labels "L1" and "Sensors:" gives
            // "|L1|Sensors:". A search such as "|Channel1|" therefore matches a whole control
            // text, though only when another text follows it.
            string all = control.Text;
            foreach (Control child in control.Controls)
                all += "|" + Texts(child);
            return all;
        }

        /// <summary>
        /// Tapping a sensor and opening the settings view shows the sensor's page in place of the
        /// tree. The previous-window menu then shows the page of the logger above it.
        /// </summary>
        [Fact]
        public void SettingsViewShowsTheSensorThenItsLogger()
        {
            using (TestWorkspace tw = new TestWorkspace())
            {
                tw.AddWorkspace("Site A");
                // The logger made by AddLogger comes with its channels, so its first sensor exists
                // before the program starts.
                SensorConfig sensor = tw.AddLogger(tw.AddProject("proj_1", "Dam"), "L1").SensorList[0];
                // as the sensor wizard fills a channel
                sensor.Type = SensorType.VIBRATING_WIRE;
                sensor.Model = SensorModel.SensorModels.GAGE_4000;
                // Saved before StartProgram so that the tree loads the sensor as set here.
                sensor.save();
                using (MainForm mainForm = TestWorkspace.StartProgram(tw.Manager))
                {
                    // the logger node lists its sensors when tapped
                    TreeNode loggerNode = Select(mainForm, mainForm.ProjectExplorer.Nodes[0].Nodes[0].Nodes[0]);
                    // The sensor node is the logger node's first child and exists only after the
                    // logger was selected.
                    Select(mainForm, loggerNode.Nodes[0]);
                    Call(mainForm, "settingsViewMenu_Click", mainForm, EventArgs.Empty);
                    Assert.Contains("|Channel1|", Texts((Control)Field(mainForm, "_borderedPanel1")));
                    // The settings panel takes the tree's place, so the explorer is hidden while
                    // it is shown.
                    Assert.False(mainForm.ProjectExplorer.Visible);

                    // Steps back from the sensor to its logger, so the panel now lists the
                    // logger's name.
                    Call(mainForm, "menuPrevWindow_Click", mainForm, EventArgs.Empty);
                    Assert.Contains("|L1|", Texts((Control)Field(mainForm, "_borderedPanel1")));
                }
            }
        }

        // the picker button beside "Dataloggers:" opens the logger's page; the tree keeps the logger and its sensor
        [Fact]
        public void SettingsViewPickerOpensTheProjectsLogger()
        {
            // Starts on the project node and uses the picker button on the project page to reach
            // the logger.
            using (TestWorkspace tw = new TestWorkspace())
            {
                tw.AddWorkspace("Site A");
                tw.AddLogger(tw.AddProject("proj_1", "Dam"), "L1");
                using (MainForm mainForm = TestWorkspace.StartProgram(tw.Manager))
                {
                    TreeNode projectNode = Select(mainForm, mainForm.ProjectExplorer.Nodes[0].Nodes[0]);
                    Call(mainForm, "settingsViewMenu_Click", mainForm, EventArgs.Empty);
                    // The button is a private field of the bordered panel. OnClick is its
                    // protected raiser, called with no sender.
                    Call(Field(Field(mainForm, "_borderedPanel1"), "_imageButton1"), "OnClick", EventArgs.Empty);

                    // _currentlyDisplaying names the kind of page on screen and is compared here
                    // as a plain string.
                    Assert.Equal("Datalogger", Field(mainForm, "_currentlyDisplaying"));
                    Assert.Contains("|Sensors:|Channel1", Texts((Control)Field(mainForm, "_borderedPanel1")));
                    // The tree under the project must still hold the same logger and sensor, with
                    // their configs as the nodes' Tags.
                    Assert.Equal("L1", ((DataLoggerConfig)projectNode.Nodes[0].Tag).Name);
                    Assert.Equal("Channel1", ((SensorConfig)projectNode.Nodes[0].Nodes[0].Tag).Name);
                }
            }
        }

        /// <summary>
        /// The dialog is opened on the workspace root node, which is where a project is added.
        /// </summary>
        [Fact]
        public void AddProjectOnANewWorkspace()
        {
            using (TestWorkspace tw = new TestWorkspace())
            {
                tw.AddWorkspace("Site A");
                using (MainForm mainForm = TestWorkspace.StartProgram(tw.Manager))
                using (ProjectPropertiesDialog dialog = new ProjectPropertiesDialog(Select(mainForm, mainForm.ProjectExplorer.Nodes[0])))
                {
                    ((TextBox)Field(dialog, "_nameField")).Text = "Dam";
                    // SaveProject is called directly, so the name field's text is the only input.
                    Call(dialog, "SaveProject");
                    Assert.Equal(DialogResult.OK, dialog.DialogResult);
                }
                // The new project is the first and only one in the reloaded workspace.
                Assert.Equal("Dam", tw.Reload().CurrentWorkspace.getProjects()[0].Name);
            }
        }

        // a name already taken fails the add; the dialog stays open and the next name is added
        [Fact]
        public void AddProjectAfterATakenName()
        {
            // The dialog is built on a detached node carrying the workspace name, with no program
            // started. A second save on the same dialog after a failed one must still work.
            using (TestWorkspace tw = new TestWorkspace())
            {
                tw.AddWorkspace("Site A");
                tw.AddProject("proj_1", "Dam");
                using (ProjectPropertiesDialog dialog = new ProjectPropertiesDialog(new TreeNode("Site A")))
                {
                    ((TextBox)Field(dialog, "_nameField")).Text = "Dam";
                    // Fails because "Dam" is taken. The dialog is not closed, so the field can be
                    // edited again.
                    Call(dialog, "SaveProject");
                    ((TextBox)Field(dialog, "_nameField")).Text = "Weir";
                    // The second save, with a free name, closes the dialog with OK.
                    Call(dialog, "SaveProject");
                    Assert.Equal(DialogResult.OK, dialog.DialogResult);
                }

                ProjectConfig[] projects = tw.Reload().CurrentWorkspace.getProjects();
                // Only two projects exist, so the refused "Dam" was not added a second time.
                Assert.Equal(2, projects.Length);
                Assert.Equal("Weir", projects[1].Name);
            }
        }

        /// <summary>
        /// Runs once per logger model. The combo index is the enum value, so the combo's items must
        /// follow the enum's order.
        /// </summary>
        [Theory]
        [InlineData(DataLoggerModel.DataLoggerModels.LC1)]
        [InlineData(DataLoggerModel.DataLoggerModels.LC2)]
        [InlineData(DataLoggerModel.DataLoggerModels.LC2x4)]
        [InlineData(DataLoggerModel.DataLoggerModels.LC2x16)]
        [InlineData(DataLoggerModel.DataLoggerModels.LC3)]
        public void AddLoggerOfEachModel(DataLoggerModel.DataLoggerModels model)
        {
            using (TestWorkspace tw = new TestWorkspace())
            {
                tw.AddWorkspace("Site A");
                ProjectConfig project = tw.AddProject("proj_1", "Dam");
                using (MainForm mainForm = TestWorkspace.StartProgram(tw.Manager))
                using (DataLoggerPropertiesDialog dialog = new DataLoggerPropertiesDialog(Select(mainForm, mainForm.ProjectExplorer.Nodes[0].Nodes[0]), project))
                {
                    // the General tab: a name and the model picked in its combo
                    GeneralInfoPane general = (GeneralInfoPane)Field(dialog, "generalInfoPane");
                    // The name is set through the pane's own setter rather than its text box.
                    general.setDataLoggerName("L1");
                    ((ComboBox)Field(general, "modelCB")).SelectedIndex = (int)model;
                    // Only the General tab is touched. The other tabs save what they show when the
                    // dialog opens.
                    Call(dialog, "saveDataLogger");
                }

                ProjectConfig loaded = tw.Reload().CurrentWorkspace.getProjects()[0];
                // The project lists the logger's path, and the logger's own settings are read from
                // its file there.
                DataLoggerConfig logger = DataLoggerConfig.createFromConfiguration(loaded.getDataLoggers()[0].FullPath);
                Assert.Equal("L1", logger.Name);
                Assert.Equal(model, logger.Model);
                // 60 and a serial connection are what an untouched dialog saves for a new logger.
                Assert.Equal(60, logger.IntervalLength);
                Assert.Equal(ConnectionType.SERIAL_PORT_CONNECTION, logger.ConnType);
            }
        }

        /// <summary>
        /// With the model combo left alone, the model shown when the dialog opens is the one saved,
        /// here LC2.
        /// </summary>
        [Fact]
        public void AddLoggerKeepsTheModelShownAtFirst()
        {
            using (TestWorkspace tw = new TestWorkspace())
            {
                tw.AddWorkspace("Site A");
                ProjectConfig project = tw.AddProject("proj_1", "Dam");
                using (MainForm mainForm = TestWorkspace.StartProgram(tw.Manager))
                using (DataLoggerPropertiesDialog dialog = new DataLoggerPropertiesDialog(Select(mainForm, mainForm.ProjectExplorer.Nodes[0].Nodes[0]), project))
                {
                    ((GeneralInfoPane)Field(dialog, "generalInfoPane")).setDataLoggerName("L1");
                    Call(dialog, "saveDataLogger");
                }

                ProjectConfig loaded = tw.Reload().CurrentWorkspace.getProjects()[0];
                Assert.Equal(DataLoggerModel.DataLoggerModels.LC2, DataLoggerConfig.createFromConfiguration(loaded.getDataLoggers()[0].FullPath).Model);
            }
        }

        /// <summary>
        /// A logger of LC2x4 model, added without channels, gets one sensor per input when Add
        /// Sensors saves. The edits on one channel must stay on that channel.
        /// </summary>
        [Fact]
        public void AddSensorsMakesOneChannelPerInput()
        {
            using (TestWorkspace tw = new TestWorkspace())
            {
                tw.AddWorkspace("Site A");
                ProjectConfig project = tw.AddProject("proj_1", "Dam");
                // Each logger gets a fresh generated id. Its folder path is the project path with
                // the id appended.
                string loggerId = DataLoggerConfig.generateNewId();
                DataLoggerConfig cfg = new DataLoggerConfig(loggerId, project.FullPath + loggerId);
                cfg.Name = "L1";
                cfg.Model = DataLoggerModel.DataLoggerModels.LC2x4;
                // addDataLogger is expected to store the logger under the project, since the test
                // does no separate save.
                project.addDataLogger(cfg);

                using (MainForm mainForm = TestWorkspace.StartProgram(tw.Manager))
                {
                    TreeNode loggerNode = Select(mainForm, mainForm.ProjectExplorer.Nodes[0].Nodes[0].Nodes[0]);
                    // The dialog takes the logger node and the logger config that Select made
                    // current.
                    using (SensorPropertiesDialog dialog = new SensorPropertiesDialog(loggerNode, mainForm.ProjectExplorer.CurrentLoggerConfig))
                    {
                        // channel 2 enabled on its tab, with an output calculation
                        SensorConfig channel2 = ((List<SensorConfig>)Field(dialog, "_sensors"))[1];
                        channel2.IsSensorEnabled = true;
                        channel2.OutputCalcType = OutputCalculation.Type.R1_MINUS_R0;
                        // saveSensor returns whether the save went through. True is needed before
                        // disk is checked.
                        Assert.True((bool)Call(dialog, "saveSensor"));
                    }
                }

                ProjectConfig loaded = tw.Reload().CurrentWorkspace.getProjects()[0];
                List<SensorConfig> sensors = DataLoggerConfig.createFromConfiguration(loaded.getDataLoggers()[0].FullPath).SensorList;
                // Four sensors for the four inputs of an LC2x4. Only channel 2 was enabled, so
                // channel 1 stays disabled.
                Assert.Equal(4, sensors.Count);
                Assert.False(sensors[0].IsSensorEnabled);
                Assert.True(sensors[1].IsSensorEnabled);
                Assert.Equal(OutputCalculation.Type.R1_MINUS_R0, sensors[1].OutputCalcType);
            }
        }

        // a new LC2x4 logger with no sensors yet
        static void AddNewLogger(TestWorkspace tw)
        {
            // Unlike AddSensorsMakesOneChannelPerInput, this uses the fixed id "L1" for both id
            // and folder name.
            tw.AddWorkspace("Site A");
            ProjectConfig project = tw.AddProject("proj_1", "Dam");
            DataLoggerConfig cfg = new DataLoggerConfig("L1", project.FullPath + "L1");
            cfg.Model = DataLoggerModel.DataLoggerModels.LC2x4;
            project.addDataLogger(cfg);
        }

        // Add Sensors on the logger, on the temperature page, every channel at 20 degrees C
        static SensorPropertiesDialog TemperaturePage(MainForm mainForm)
        {
            // Opens Add Sensors on the first logger and sets every channel's initial temperature
            // to 20 before any page is shown. It then steps three pages forward and switches the
            // temperature unit to Fahrenheit.
            TreeNode loggerNode = Select(mainForm, mainForm.ProjectExplorer.Nodes[0].Nodes[0].Nodes[0]);
            SensorPropertiesDialog dialog = new SensorPropertiesDialog(loggerNode, mainForm.ProjectExplorer.CurrentLoggerConfig);
            foreach (SensorConfig sensor in (List<SensorConfig>)Field(dialog, "_sensors"))
                sensor.InitialTemp = 20;
            // general, conversion, units, then the temperature page
            for (int i = 0; i < 3; i++)
                Call(dialog, "_sensorPane_NextButtonClick", dialog, EventArgs.Empty);
            ((ComboBox)Field(Field(dialog, "_sensorPane"), "_tempConvertCB")).Text = "Fahrenheit";
            // The caller owns the dialog and must dispose it.
            return dialog;
        }

        /// <summary>
        /// Changing the unit rewrites both the label and the value: 20 C becomes 20 × 9 / 5 + 32 =
        /// 68, shown with two decimals as "68.00".
        /// </summary>
        [Fact]
        public void SwitchToFahrenheitRetitlesAndConvertsTheInitialTemp()
        {
            using (TestWorkspace tw = new TestWorkspace())
            {
                AddNewLogger(tw);
                using (MainForm mainForm = TestWorkspace.StartProgram(tw.Manager))
                using (SensorPropertiesDialog dialog = TemperaturePage(mainForm))
                {
                    object pane = Field(dialog, "_sensorPane");
                    Assert.Equal("68.00", ((TextBox)Field(pane, "_initialTemp")).Text);
                    Assert.Equal("Initial Temp (degrees F):", ((Label)Field(pane, "_tempLabel")).Text);

                    // an emptied box keeps only the label change
                    ((TextBox)Field(pane, "_initialTemp")).Text = "";
                    ((ComboBox)Field(pane, "_tempConvertCB")).Text = "Celsius";
                    // An empty box is not parsed or converted on the switch back, and it stays
                    // empty.
                    Assert.Equal("", ((TextBox)Field(pane, "_initialTemp")).Text);
                    Assert.Equal("Initial Temp (degrees C):", ((Label)Field(pane, "_tempLabel")).Text);
                }
            }
        }

        /// <summary>
        /// Going back a page after the unit switch must convert each channel's stored temperature
        /// once.
        /// </summary>
        [Fact]
        public void SwitchToFahrenheitThenPreviousConvertsEveryChannelOnce()
        {
            using (TestWorkspace tw = new TestWorkspace())
            {
                AddNewLogger(tw);
                using (MainForm mainForm = TestWorkspace.StartProgram(tw.Manager))
                using (SensorPropertiesDialog dialog = TemperaturePage(mainForm))
                {
                    Call(dialog, "_sensorPane_PreviousButtonClick", dialog, EventArgs.Empty);
                    // Each channel must hold 68, to six decimals. A second conversion would give
                    // 68 × 9 / 5 + 32 = 154.4.
                    foreach (SensorConfig sensor in (List<SensorConfig>)Field(dialog, "_sensors"))
                        Assert.Equal(68, sensor.InitialTemp, 6);
                }
            }
        }

        /// <summary>
        /// An existing logger is renamed through Edit Settings. Its model and sensors must be saved
        /// unchanged along with the new name.
        /// </summary>
        [Fact]
        public void EditLoggerSettings()
        {
            using (TestWorkspace tw = new TestWorkspace())
            {
                tw.AddWorkspace("Site A");
                ProjectConfig project = tw.AddProject("proj_1", "Dam");
                // AddLogger saves the logger with LC2x4 model and its channels, which the asserts
                // below expect to survive.
                DataLoggerConfig saved = tw.AddLogger(project, "L1");
                // as the Intervals tab saved it when the logger was added
                saved.IsSingleIntervalEnabled = true;
                saved.IntervalLength = 60;
                // Saved before the program starts, so that the dialog opens on these interval
                // values.
                saved.save();
                using (MainForm mainForm = TestWorkspace.StartProgram(tw.Manager))
                {
                    TreeNode loggerNode = Select(mainForm, mainForm.ProjectExplorer.Nodes[0].Nodes[0].Nodes[0]);
                    // as MainForm.EditExplorerElement opens it for the selected logger
                    using (DataLoggerPropertiesDialog dialog = new DataLoggerPropertiesDialog(mainForm.ProjectExplorer.CurrentLoggerConfig, loggerNode.Parent, (ProjectConfig)loggerNode.Parent.Tag))
                    {
                        ((GeneralInfoPane)Field(dialog, "generalInfoPane")).setDataLoggerName("L1b");
                        // Only the name field changed. Every other tab saves what it loaded.
                        Call(dialog, "saveDataLogger");
                    }
                }

                ProjectConfig loaded = tw.Reload().CurrentWorkspace.getProjects()[0];
                DataLoggerConfig logger = DataLoggerConfig.createFromConfiguration(loaded.getDataLoggers()[0].FullPath);
                Assert.Equal("L1b", logger.Name);
                // The model comes from the file, not from a default in the dialog.
                Assert.Equal(DataLoggerModel.DataLoggerModels.LC2x4, logger.Model);
                Assert.Equal("Channel1", logger.SensorList[0].Name);
            }
        }

        // Edit Settings on an LC2 logger, saved while the General tab is shown; the logger as saved
        static DataLoggerConfig SaveLC2LoggerEdit(TestWorkspace tw, bool useFileHeaders, Action<DataLoggerPropertiesDialog> edit)
        {
            tw.AddWorkspace("Site A");
            DataLoggerConfig saved = tw.AddLogger(tw.AddProject("proj_1", "Dam"), "L1");
            saved.Model = DataLoggerModel.DataLoggerModels.LC2;
            saved.IsWriteFileHeadersEnabled = useFileHeaders;
            saved.IsSingleIntervalEnabled = true;
            saved.IntervalLength = 60;
            saved.save();
            using (MainForm mainForm = TestWorkspace.StartProgram(tw.Manager))
            {
                TreeNode loggerNode = Select(mainForm, mainForm.ProjectExplorer.Nodes[0].Nodes[0].Nodes[0]);
                using (DataLoggerPropertiesDialog dialog = new DataLoggerPropertiesDialog(mainForm.ProjectExplorer.CurrentLoggerConfig, loggerNode.Parent, (ProjectConfig)loggerNode.Parent.Tag))
                {
                    // The edit runs with the dialog built but not shown, so controls change only
                    // through their fields.
                    edit(dialog);
                    Call(dialog, "saveDataLogger");
                }
            }
            // The first project's first logger, as loaded by a fresh manager.
            return DataLoggerConfig.createFromConfiguration(tw.Reload().CurrentWorkspace.getProjects()[0].getDataLoggers()[0].FullPath);
        }

        /// <summary>
        /// The 16,000-readings radio button on the memory tab must reach the saved logger's
        /// total-readings type.
        /// </summary>
        [Fact]
        public void EditLoggerKeeps16000ReadingsPickedOnTheMemoryTab()
        {
            using (TestWorkspace tw = new TestWorkspace())
            {
                DataLoggerConfig logger = SaveLC2LoggerEdit(tw, false, delegate (DataLoggerPropertiesDialog dialog)
                {
                    ((RadioButton)Field(Field(dialog, "loggerFormatsPane"), "totalReadigns16KRB")).Checked = true;
                });
                Assert.Equal(TotalReadings.Type.RT_16000, logger.TotalReadingsType);
            }
        }

        // the export's "Add column header to export" choice, stored on the logger, outlives a settings save
        [Fact]
        public void EditLoggerKeepsTheExportColumnHeaderChoice()
        {
            // The edit does nothing, so the flag set on the logger before the edit must still be
            // true after the save.
            using (TestWorkspace tw = new TestWorkspace())
                Assert.True(SaveLC2LoggerEdit(tw, true, delegate { }).IsWriteFileHeadersEnabled);
        }

        /// <summary>
        /// A stored network address must show in the connection pane's combo as soon as the dialog
        /// is built.
        /// </summary>
        [Fact]
        public void EditLoggerShowsTheStoredNetworkAddress()
        {
            using (TestWorkspace tw = new TestWorkspace())
            {
                tw.AddWorkspace("Site A");
                DataLoggerConfig saved = tw.AddLogger(tw.AddProject("proj_1", "Dam"), "L1");
                // The address is saved before the program starts, so the dialog loads it from the
                // logger's file.
                saved.ConnNetworkAddress = 32;
                saved.save();
                using (MainForm mainForm = TestWorkspace.StartProgram(tw.Manager))
                {
                    TreeNode loggerNode = Select(mainForm, mainForm.ProjectExplorer.Nodes[0].Nodes[0].Nodes[0]);
                    using (DataLoggerPropertiesDialog dialog = new DataLoggerPropertiesDialog(mainForm.ProjectExplorer.CurrentLoggerConfig, loggerNode.Parent, (ProjectConfig)loggerNode.Parent.Tag))
                        Assert.Equal("32", ((ComboBox)Field(Field(dialog, "connectionPane"), "networkAddressesCB")).Text);
                }
            }
        }

        /// <summary>
        /// A save with an invalid interval must leave the in-memory logger unchanged, name
        /// included, after the dialog is gone.
        /// </summary>
        [Fact]
        public void RejectedLoggerEditLeavesTheLoggerAsItWas()
        {
            using (TestWorkspace tw = new TestWorkspace())
            {
                tw.AddWorkspace("Site A");
                tw.AddLogger(tw.AddProject("proj_1", "Dam"), "L1");
                using (MainForm mainForm = TestWorkspace.StartProgram(tw.Manager))
                {
                    TreeNode loggerNode = Select(mainForm, mainForm.ProjectExplorer.Nodes[0].Nodes[0].Nodes[0]);
                    using (DataLoggerPropertiesDialog dialog = new DataLoggerPropertiesDialog(mainForm.ProjectExplorer.CurrentLoggerConfig, loggerNode.Parent, (ProjectConfig)loggerNode.Parent.Tag))
                    {
                        // a new name with an interval below the LC2x4's 10 s: Save refuses, then Cancel
                        ((GeneralInfoPane)Field(dialog, "generalInfoPane")).setDataLoggerName("L1b");
                        // The single-interval radio button is checked before the length, as a user
                        // would choose it.
                        object intervals = Field(dialog, "intervalsPane");
                        ((RadioButton)Field(intervals, "singleIntervalRB")).Checked = true;
                        ((TextBox)Field(intervals, "singleIntervalLength")).Text = "5";
                        Call(dialog, "saveDataLogger");
                    }
                    // CurrentLoggerConfig is the explorer's object. Its name would read "L1b" if
                    // the refused save had copied the name onto it.
                    Assert.Equal("L1", mainForm.ProjectExplorer.CurrentLoggerConfig.Name);
                }
            }
        }

        /// <summary>
        /// After the tree is rebuilt and the logger tapped again, a saved interval must reach the
        /// DataLogger held by Navigator, which connections use.
        /// </summary>
        [Fact]
        public void EditedIntervalReachesTheLoggerUsedToConnect()
        {
            using (TestWorkspace tw = new TestWorkspace())
            {
                tw.AddWorkspace("Site A");
                tw.AddLogger(tw.AddProject("proj_1", "Dam"), "L1");
                using (MainForm mainForm = TestWorkspace.StartProgram(tw.Manager))
                {
                    TreeNode loggerNode = Select(mainForm, mainForm.ProjectExplorer.Nodes[0].Nodes[0].Nodes[0]);
                    // as Add Sensor's save rebuilds the tree with the sensor selected, then the logger is tapped again
                    mainForm.ProjectExplorer.RestoreTree(tw.Manager.CurrentWorkspace, mainForm.ProjectExplorer.CurrentLoggerConfig.SensorList[0]);
                    // RestoreTree replaced the nodes, so the logger node is fetched and selected
                    // again.
                    loggerNode = Select(mainForm, mainForm.ProjectExplorer.Nodes[0].Nodes[0].Nodes[0]);
                    using (DataLoggerPropertiesDialog dialog = new DataLoggerPropertiesDialog(mainForm.ProjectExplorer.CurrentLoggerConfig, loggerNode.Parent, (ProjectConfig)loggerNode.Parent.Tag))
                    {
                        object intervals = Field(dialog, "intervalsPane");
                        ((RadioButton)Field(intervals, "singleIntervalRB")).Checked = true;
                        ((TextBox)Field(intervals, "singleIntervalLength")).Text = "10";
                        Call(dialog, "saveDataLogger");
                    }
                    // Navigator.CurrentDataLogger holds its own configuration, and that object
                    // must carry the 10-second interval after the save.
                    Assert.Equal(10, Caltetix.Controller.Navigator.CurrentDataLogger.getConfiguration().IntervalLength);
                }
            }
        }

        /// <summary>
        /// Renaming the workspace keeps it current, and keeps its projects, across a reload.
        /// </summary>
        [Fact]
        public void RenamedWorkspaceIsCurrentAfterRestart()
        {
            using (TestWorkspace tw = new TestWorkspace())
            {
                tw.AddWorkspace("Site A");
                tw.AddProject("proj_1", "Dam");
                using (MainForm mainForm = TestWorkspace.StartProgram(tw.Manager))
                {
                    TreeNode root = Select(mainForm, mainForm.ProjectExplorer.Nodes[0]);
                    // The dialog takes the workspace config from the root node's Tag along with
                    // the node itself.
                    using (WorkspacePropertiesDialog dialog = new WorkspacePropertiesDialog((WorkspaceConfig)root.Tag, root))
                    {
                        ((TextBox)Field(dialog, "_nameField")).Text = "Site A2";
                        // saveWorkspace writes both the new name and the manager's choice of
                        // current workspace.
                        Call(dialog, "saveWorkspace");
                    }
                }

                WorkspaceManager loaded = tw.Reload();
                Assert.Equal("Site A2", loaded.CurrentWorkspace.Name);
                // The project must move with the renamed workspace.
                Assert.Equal("Dam", loaded.CurrentWorkspace.getProjects()[0].Name);
            }
        }

        /// <summary>
        /// Deleting a project takes it out of the workspace list and removes its folder. Other
        /// projects stay.
        /// </summary>
        [Fact]
        public void DeleteProjectRemovesItFromWorkspaceAndDisk()
        {
            using (TestWorkspace tw = new TestWorkspace())
            {
                WorkspaceConfig ws = tw.AddWorkspace("Site A");
                ProjectConfig project = tw.AddProject("proj_1", "Dam");
                tw.AddLogger(project, "L1");
                tw.AddProject("proj_2", "Bridge");

                // as File > Delete > Project after the user says yes
                Assert.True(ws.delete(project));
                // delete only changes the workspace's list. CleanUp removes the project's folder,
                // with its logger, from disk.
                ImportExport.CleanUp(project.FullPath);

                ProjectConfig[] left = tw.Reload().CurrentWorkspace.getProjects();
                // Only "Bridge" remains and keeps its place as the first project.
                Assert.Single(left);
                Assert.Equal("Bridge", left[0].Name);
                Assert.False(Directory.Exists(project.FullPath));
            }
        }

        /// <summary>
        /// The logger version of the same two steps: remove from the project, then remove the
        /// folder.
        /// </summary>
        [Fact]
        public void DeleteLoggerRemovesItFromProjectAndDisk()
        {
            using (TestWorkspace tw = new TestWorkspace())
            {
                tw.AddWorkspace("Site A");
                ProjectConfig project = tw.AddProject("proj_1", "Dam");
                DataLoggerConfig gone = tw.AddLogger(project, "L1");

                // as File > Delete > DataLogger after the user says yes
                Assert.True(project.delete(gone));
                // CleanUp is given the logger's own folder, so the project folder stays.
                ImportExport.CleanUp(gone.FullPath);

                Assert.Empty(tw.Reload().CurrentWorkspace.getProjects()[0].getDataLoggers());
                Assert.False(Directory.Exists(gone.FullPath));
            }
        }

        /// <summary>
        /// Tree expansion is held in memory while the program runs and is written only when the
        /// program exits.
        /// </summary>
        [Fact]
        public void ExitSavesTheWorkspace()
        {
            using (TestWorkspace tw = new TestWorkspace())
            {
                tw.AddWorkspace("Site A");
                ProjectConfig project = tw.AddProject("proj_1", "Dam");
                using (MainForm mainForm = TestWorkspace.StartProgram(tw.Manager))
                {
                    // expanding a project in the tree is kept in memory until exit
                    Call(mainForm.ProjectExplorer, "ProjectExplorer_AfterExpand", mainForm.ProjectExplorer, new TreeViewEventArgs(mainForm.ProjectExplorer.Nodes[0].Nodes[0]));
                    // Read before exit: the expansion must not be on disk yet.
                    Assert.False(tw.Reload().CurrentWorkspace.getProjects()[0].IsExpanded);
                    // ExitApplication is the step that writes the workspace, expansion state
                    // included.
                    Program.Instance.ExitApplication();
                }
                // After exit, a fresh reload sees the project as expanded.
                Assert.True(tw.Reload().CurrentWorkspace.getProjects()[0].IsExpanded);
            }
        }
    }
}
