/*
 * Edits the sensor channels of one data logger in a tabbed dialog with one tab per channel,
 * keeping working copies in _sensors until the user saves. InitControls copies the logger's
 * existing sensors, adds channels up to the count for the logger model and shows a step pane for
 * the selected channel. Next and Previous move through the steps general, sensor conversion, units
 * conversion and temperature correction. A tab change rebuilds the current step for the new
 * channel, and every swap first commits the old pane through UpdateAndRemovePage. saveSensor
 * checks the channels, writes every copy back to the logger and refreshes the project tree.
 */
using System;
using System.Windows.Forms;
using JallaNix.Workspace.Configuration;
using JallaNix.Workspace.Models;
using BelveLio;
using BelveLio.Settings;
using BelveLio.Settings.Sensor;

namespace Caltetix.Settings.Sensor
{
    public class SensorPropertiesDialog : PropertiesDialog
    {
        /// <summary>
        /// Constructs a new sensor
        /// </summary>
        /// <param name="parentNode">Node attached to this sensor</param>
        public SensorPropertiesDialog(TreeNode parentNode, DataLoggerConfig parentConfig)
            : this(parentNode, parentConfig, 0)
        {
            // Runs after the chained constructor, so this title replaces "Edit Sensors", and the
            // dialog opens on channel index 0.
            Text = "Add Sensors";
        }

        /// <summary>
        /// Conversion-disabled state read from the sensor conversion pane on Next and given to each
        /// new units conversion pane, whether reached going forward or back.
        /// </summary>
        bool _disabConversions = false;
        /// <summary>
        /// Unit the temperature correction pane showed when it was last built or converted; if it
        /// differs from the pane's current IsCelsius, Previous or a tab change calls
        /// ConvertTemperatureUnits.
        /// </summary>
        bool _isCelsius = true;
        /// <summary>
        /// Index shared by _sensors and tabControl1.TabPages, so it selects both the channel being
        /// edited and its page.
        /// </summary>
        int _currentSensorIndex = 0;
        /// <summary>
        /// Working sensor entries; the parent logger receives them only when saveSensor adds them
        /// back.
        /// </summary>
        System.Collections.Generic.List<SensorConfig> _sensors = new System.Collections.Generic.List<SensorConfig>();
        DataLoggerConfig _parentDataLogger = null;
        DialogPane _sensorPane = null;
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Constructs an edit sensor dialog
        /// </summary>
        /// <param name="parentNode">Parent node of this channel configuration</param>
        /// <param name="parentLogger">Parent logger of this sensor</param>
        /// <param name="sensorIndex">Sensor to edit</param>
        public SensorPropertiesDialog(TreeNode parentNode, DataLoggerConfig parentLogger, int sensorIndex)
        {
            _parentNode = parentNode;
            _parentDataLogger = parentLogger;
            _currentSensorIndex = sensorIndex;

            Text = "Edit Sensors";

            ControlBox = false;
            InitializeComponent();
            // InitControls reads the parent logger and the sensor index, so both are set before it
            // runs.
            InitControls();
        }

        /// <summary>
        /// Converts InitialTemp of every working channel and records the target unit in _isCelsius
        /// and in each IsConvertTempToF. To Fahrenheit it subtracts 0, multiplies by 1.8 and adds
        /// 32, so 20 becomes 68. To Celsius it subtracts 32, multiplies by 1/1.8 and adds 0, so 68
        /// becomes 20. The conversion is always applied, so callers call it only after checking
        /// that the unit really changed.
        /// </summary>
        private void ConvertTemperatureUnits(bool toFahrenheit) {
            double ratio = 1.8;
            double addend = 0;
            double invAddend = 32;

            _isCelsius = !toFahrenheit;

            if (!toFahrenheit) {
                ratio = 1 / 1.8;
                addend = 32;
                invAddend = 0;
            }
            foreach (SensorConfig conf in _sensors) {
                conf.IsConvertTempToF = toFahrenheit;
                double celsius = conf.InitialTemp - addend;
                conf.InitialTemp = (celsius * ratio) + invAddend;
            }
        }

        // Give a sensor ID this method will increment it 1 second.
        // Useful when generating sensor IDs
        private string generateNextId(string sensorId)
        {
            // Only IDs made of G and ten digits are advanced. The digits are read as month, day,
            // hour, minute and second, so G0314235959 becomes G0315000000 when the second rolls
            // over into the next day. Any other shape, or a parse failure, returns null.
            if (sensorId.StartsWith("G"))
            {
                string numPart = sensorId.Substring(1);
                if (BelveLio.utils.Utils.IsNumber(numPart) && numPart.Length == 10)
                {
                    try
                    {
                        DateTime time;
                        // A fixed en-US culture makes the MMddHHmmss parse and format the same
                        // whatever the device locale is.
                        System.Globalization.CultureInfo provider = new System.Globalization.CultureInfo("en-US", true);
                        time = DateTime.ParseExact(numPart, "MMddHHmmss", provider);
                        //add 1 second to current
                        time = time.AddSeconds(1);
                        numPart = time.ToString("MMddHHmmss");
                    }
                    catch (JallaNix.Workspace.Conversions.ParseException)
                    {
                        Program.Log.Debug("Parse error when creating new sensor ID");
                        return null;
                    }
                    catch (FormatException)
                    {
                        Program.Log.Debug("Parse error when creating new sensor ID");
                        return null;
                    }
                    return "G" + numPart;
                }
            }
            return null;
        }

        /// <summary>
        /// Builds the working sensor list and the tabs, shows the step pane for
        /// _currentSensorIndex, then wires the pane, tab, menu and activation handlers.
        /// </summary>
        private void InitControls() {
            int numSensors = 0;
            int defaultSensorType = 0;
            SensorConfig definingConfig = null;

            SensorModel.SensorModels sensorModels = 0x00;

            tabControl1.Visible = true;
            
            tabControl1.TabPages.Clear();

            //load sensors and gen new ones
            foreach (SensorConfig sc in _parentDataLogger.SensorList){
                // Each existing sensor is added as sc.clone(sc.Id), keeping its Id, and the dialog
                // then edits these entries rather than the logger's list.
                _sensors.Add(sc.clone(sc.Id));
            }
            // Channel count by model: LC1 and LC2 have one, LC3 two, LC2x4 four, LC2x16 sixteen
            // and any other model one. Only LC3 changes the default sensor model and type.
            switch (_parentDataLogger.Model)
            {
                case DataLoggerModel.DataLoggerModels.LC2:
                case DataLoggerModel.DataLoggerModels.LC1:
                    {
                        numSensors = 1;
                    }
                    break;
                case DataLoggerModel.DataLoggerModels.LC3:
                    {
                        numSensors = 2;
                        sensorModels = SensorModel.SensorModels.GAGE_DUAL_UNI_MEMS_A;
                        defaultSensorType = (int)SensorType.VIBRATING_WIRE;
                    }
                    break;
                case DataLoggerModel.DataLoggerModels.LC2x4:
                    {
                        numSensors = 4;
                    }
                    break;
                case DataLoggerModel.DataLoggerModels.LC2x16:
                    {
                        numSensors = 16;
                    }
                    break;
                default:
                    {
                        numSensors = 1;
                    }
                    break;
            }

            // Missing channels are added as disabled entries named ChannelN with SensorIndex N-1.
            // For example, an LC2x4 with one saved sensor gets Channel2 to Channel4 at indexes 1
            // to 3. Sensors beyond the count are kept in the list but get no tab.
            if (_sensors.Count < numSensors)
            {
                int start = _sensors.Count;
                string nextId = SensorConfig.generateNewId();

                for (; start < numSensors; start++)
                {
                    definingConfig = new SensorConfig(nextId);
                    definingConfig.Name = "Channel" + (start + 1);
                    definingConfig.IsSensorEnabled = false;
                    definingConfig.SensorIndex = start;
                    definingConfig.Type = (SensorType)defaultSensorType;

                    if (_parentDataLogger.Model == DataLoggerModel.DataLoggerModels.LC3)
                    {
                        // Adds the channel index to the A model value, so channel 1 gets
                        // GAGE_DUAL_UNI_MEMS_A and channel 2 gets the enum value one above it.
                        definingConfig.Model = (SensorModel.SensorModels)(sensorModels + start);
                        definingConfig.OutputCalcType = JallaNix.Workspace.Models.OutputCalculation.Type.R0_PLUS_R1;
                        definingConfig.MeasureType = JallaNix.Workspace.Conversions.MeasurementType.DEFAULT;
                        definingConfig.InputUnits = JallaNix.Workspace.Conversions.UnitType.UnitTypes.Fractional_dF__;
                        definingConfig.OutputUnits = JallaNix.Workspace.Conversions.UnitType.UnitTypes.Fractional_dF__;

                    }
                    else
                        definingConfig.Model = sensorModels;

                    _sensors.Add(definingConfig);


                    // Each following new channel gets the previous ID advanced by one second.
                    nextId = generateNextId(nextId);
                }
            }

            //setup pages
            TabPage tp = null;
            // The first channel's unit flag is the reference. If any tabbed channel differs from
            // it, every sensor still in Celsius is moved to Fahrenheit below, for example 25
            // becomes 77, so all channels share one unit.
            bool initSensorFormat = _sensors[0].IsConvertTempToF;
            bool useTempF = false;
            for (int i = 0; i < numSensors; i++)
            {
                if(initSensorFormat != _sensors[i].IsConvertTempToF)
                    useTempF = true;

                // One tab per channel, labelled from 1.
                tp = new TabPage();
                tabControl1.Controls.Add(tp);
                tp.Visible = false;
                tp.Text = (i + 1).ToString();
                tp.Visible = true;
            }

            if (useTempF)
            {
                foreach (SensorConfig sc in _sensors)
                {
                    if (!sc.IsConvertTempToF)
                    {
                        sc.InitialTemp = ((sc.InitialTemp * 1.8) + 32.0);
                        sc.IsConvertTempToF = true;
                    }
                }
            }

            tabControl1.SelectedIndex = _currentSensorIndex;
            tabControl1.Font = new System.Drawing.Font(Font.Name, Font.Size - 2, Font.Style);

            // The pane is built before tp is pointed at the selected page, so its size comes from
            // the Bottom of the last tab created in the loop.
            _sensorPane = new GenericSensorPane(this, _parentDataLogger, _sensors[_currentSensorIndex], tp.Bottom);
            tp = tabControl1.TabPages[_currentSensorIndex];

            tp.Controls.Add(_sensorPane);
            tp.Visible = true;

            // MakeNewSensorPane repeats these two subscriptions on every replacement pane.
            _sensorPane.PreviousButtonClick += new PrevNextButtonClickEvent(_sensorPane_PreviousButtonClick);
            _sensorPane.NextButtonClick += new PrevNextButtonClickEvent(_sensorPane_NextButtonClick);

            tabControl1.SelectedIndexChanged += new EventHandler(tabControl1_SelectedIndexChanged);
            menuCancel.Click += new EventHandler(menuCancel_Click);
            menuSaveSettings.Click += new EventHandler(menuSave_Click);
            Activated += new EventHandler(SensorPropertiesDialog_Activated);
        }

        /// <summary>
        /// Helper method, generates new sensor pane of a give type
        /// </summary>
        /// <param name="sensorPaneType"></param>
        /// <param name="tp"></param>
        private void MakeNewSensorPane(Type sensorPaneType, TabPage tp) {
            // The outgoing pane is disposed before its replacement is built; callers detach it
            // from the page first through UpdateAndRemovePage.
            _sensorPane.Dispose();
            System.Reflection.ConstructorInfo[] ci = sensorPaneType.GetConstructors();
            if (ci != null)
            {
                foreach (System.Reflection.ConstructorInfo c in ci) {
                    // Any public constructor with four parameters is called with this dialog, the
                    // parent logger, the current channel's working entry and the page bottom. The
                    // new pane gets the Previous and Next handlers and is placed on the page.
                    if (c.GetParameters().Length == 4) {
                        object obj = c.Invoke(new object[] { this, _parentDataLogger, _sensors[_currentSensorIndex], tp.Bottom });                        
                        _sensorPane = (DialogPane)obj;
                        _sensorPane.PreviousButtonClick += new PrevNextButtonClickEvent(_sensorPane_PreviousButtonClick);
                        _sensorPane.NextButtonClick += new PrevNextButtonClickEvent(_sensorPane_NextButtonClick);
                        tp.Controls.Add(_sensorPane);
                    }
                }
            }
        }


        private TabPage UpdateAndRemovePage() {
            // Commits the visible pane's edits before it leaves the page. The pane object stays in
            // _sensorPane, so callers can still test its type to choose the next step.
            _sensorPane.UpdateSettings();

            //remove current dialog
            TabPage tp = tabControl1.TabPages[_currentSensorIndex];
            tp.Controls.Remove(_sensorPane);
            return tp;
        }

        void SensorPropertiesDialog_Activated(object sender, EventArgs e) {
            Cursor.Current = Cursors.Default;
        }

        void _sensorPane_NextButtonClick(object sender, EventArgs e) {
            TabPage tp = UpdateAndRemovePage();

            //draw new dialog
            if (_sensorPane.GetType() == typeof(GenericSensorPane)) {
                MakeNewSensorPane(typeof(SensorConversionPane), tp);
            }
            else if (_sensorPane.GetType() == typeof(SensorConversionPane)) {
                _disabConversions = ((SensorConversionPane)_sensorPane).ConversionDisabled;
                MakeNewSensorPane(typeof(UnitsConversionPane), tp);
                ((UnitsConversionPane)_sensorPane).ConversionDisabled = _disabConversions;
            }
            else if (_sensorPane.GetType() == typeof(UnitsConversionPane)) {
                MakeNewSensorPane(typeof(TemperatureCorrectionPane), tp);
                // Records the unit the new temperature pane starts with, as the baseline for the
                // later mismatch check.
                _isCelsius = ((TemperatureCorrectionPane)_sensorPane).IsCelsius;
            }
        }

        void _sensorPane_PreviousButtonClick(object sender, EventArgs e) {
            // As on a tab change, all channels are converted, only when the pane's unit differs
            // from the one recorded at entry, before UpdateAndRemovePage stores the current one as
            // shown, so that one is not converted twice.
            if (_sensorPane.GetType() == typeof(TemperatureCorrectionPane) && !_isCelsius == ((TemperatureCorrectionPane)_sensorPane).IsCelsius) {
                ConvertTemperatureUnits(!((TemperatureCorrectionPane)_sensorPane).IsCelsius);
            }
            TabPage tp = UpdateAndRemovePage();

            //draw new dialog
            if (_sensorPane.GetType() == typeof(TemperatureCorrectionPane)) {
                // Stepping back from temperature correction restores the conversion-disabled state
                // on the units pane.
                MakeNewSensorPane(typeof(UnitsConversionPane), tp);
                ((UnitsConversionPane)_sensorPane).ConversionDisabled = _disabConversions;
            }
            else if (_sensorPane.GetType() == typeof(UnitsConversionPane)) {
                MakeNewSensorPane(typeof(SensorConversionPane), tp);
            }
            else if (_sensorPane.GetType() == typeof(SensorConversionPane)) {
                MakeNewSensorPane(typeof(GenericSensorPane), tp);
            }
        }

        //tab
        void tabControl1_SelectedIndexChanged(object sender, EventArgs e) {
            if (_sensorPane.GetType() == typeof(TemperatureCorrectionPane)) {

                // True only when the pane's choice differs from _isCelsius. If the pane opened in
                // Celsius and now shows Fahrenheit, the channels are converted to Fahrenheit; the
                // reverse case converts them to Celsius.
                if (!_isCelsius == ((TemperatureCorrectionPane)_sensorPane).IsCelsius) {
                    ConvertTemperatureUnits(!((TemperatureCorrectionPane)_sensorPane).IsCelsius);
                }
            }//if temp

            TabPage tp = UpdateAndRemovePage();
            tp.Visible = false;

            // The new page is taken from SelectedIndex after the old one is committed, and the
            // same pane type is rebuilt there, so the user stays on the same step across channels.
            _currentSensorIndex = tabControl1.SelectedIndex;
            tp = tabControl1.TabPages[_currentSensorIndex];

            MakeNewSensorPane(_sensorPane.GetType(), tp);
            tp.Visible = true;
        }

        /// <summary>
        /// Saves changes in the pane then executes save sensor method
        /// </summary>
        void menuSave_Click(object sender, EventArgs e) {
            // The form stays open when validation fails so the user can correct it.
            // Close, not Dispose: a modal form disposed under Mono leaves its owner disabled.
            if(saveSensor())
                Close();
        }

        void menuCancel_Click(object sender, EventArgs e) {
            Close();
        }

        /// <summary>
        /// Saves the sensor to the parent datalogger
        /// </summary>
        protected bool saveSensor() {

            // The visible pane's edits are committed before the checks read the working entries.
            _sensorPane.UpdateSettings();

            //check the settings for 6xxx-2 to make sure they are A/B pairs
            if (_parentDataLogger.Model == DataLoggerModel.DataLoggerModels.LC3)
            {
                // LC3 checks apply only when both channels are enabled. A universal uni MEMS A
                // model on channel 1 rules out enabling channel 2. Bi MEMS A, dual uni MEMS A and
                // dual tilt A models on channel 1 need the matching B model on channel 2. Any
                // other channel 1 model passes.
                SensorConfig sensA = _sensors[0];
                SensorConfig sensB = _sensors[1];

                if (sensA.IsSensorEnabled && sensB.IsSensorEnabled) {
                    if (sensA.Model == SensorModel.SensorModels.GAGE_UNIVERSAL_UNI_MEMS_A) {
                        MessageBox.Show("Both sensors cannot be enabled in this configuration. Check sensor models for channels 1 & 2.", "Unable to Save Sensors");
                        return false;
                    }
                    else if (sensA.Model == SensorModel.SensorModels.GAGE_UNIVERSAL_BI_MEMS_A && sensB.Model != SensorModel.SensorModels.GAGE_UNIVERSAL_BI_MEMS_B) {
                        MessageBox.Show("Sensor settings do not match! If both sensors are enabled the sensor models must be set as a pair, i.e., \"61xx-2 A-Axis\" and \"61xx-2, B-Axis\". Check sensor models for channels 1 & 2.", "Unable to Save Sensors");
                        return false;
                    }
                    else if (sensA.Model == SensorModel.SensorModels.GAGE_DUAL_UNI_MEMS_A && sensB.Model != SensorModel.SensorModels.GAGE_DUAL_UNI_MEMS_B) {
                        MessageBox.Show("Sensor settings do not match! If both sensors are enabled the sensor models must be set as a pair, i.e., \"Internal - Channel A\" and \"Internal - Channel B\". Check sensor models for channels 1 & 2.", "Unable to Save Sensors");
                        return false;
                    }
                    else if (sensA.Model == SensorModel.SensorModels.GAGE_DUAL_UNI_TILT_SENSOR_A && sensB.Model != SensorModel.SensorModels.GAGE_DUAL_UNI_TILT_SENSOR_B) {
                        MessageBox.Show("Sensor settings do not match! If both sensors are enabled the sensor models must be set as a pair, i.e., \"61xx-1, Logger ChA\" and \"61xx-1, Logger ChB\". Check sensor models for channels 1 & 2.", "Unable to Save Sensors");
                        return false;
                    }
                }
            }//if parent logger is LC3
            else {
                // Other models reject any enabled channel whose output calculation is UNKNOWN,
                // naming the channel by SensorIndex plus one.
                foreach (SensorConfig sens in _sensors)
                {
                    if (sens.IsSensorEnabled && sens.OutputCalcType.Equals(JallaNix.Workspace.Models.OutputCalculation.Type.UNKNOWN))
                    {
                        MessageBox.Show("Output calculation method must be specified for Sensor " + (sens.SensorIndex + 1) + "!", "Unable to Save Sensors");
                        return false;
                    }
                }
            }

            // The first AddSensor call receives true and every later call receives false. A failed
            // check above returns before anything is written.
            bool resetSensors = true;
            SensorConfig definingConfig = null;
            SensorConfig selected = null;

            Cursor.Current = Cursors.WaitCursor;

            for (int x = 0; x < _sensors.Count; x++)
            {
                definingConfig = _sensors[x];

                // The creation date read before AddSensor is written back afterwards when it is
                // not empty.
                string datecreation = definingConfig.DateCreated;

                _parentDataLogger.AddSensor(definingConfig, resetSensors);
                resetSensors = false;

                if (datecreation.Length > 0)
                    definingConfig.UpdateCreationDate(datecreation);

                definingConfig.save();

                // Ends as the last enabled channel in list order, for example channel 3 when
                // channels 1 and 3 are enabled, or null when none is. RestoreTree receives it
                // along with the current workspace.
                if (definingConfig.IsSensorEnabled)
                    selected = definingConfig;
            }

            WorkspaceConfig workspace = Program.Instance.WorkspaceMgr.CurrentWorkspace;
            Program.MainForm.ProjectExplorer.RestoreTree(workspace, selected);

            Cursor.Current = Cursors.Default;
            return true;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
        }
    }
}
