/*
 * Edits sensor settings either for every channel of a data logger or for one sensor on an
 * addressable string, working on cloned or newly made sensors until Save writes them back. Each
 * sensor gets a numbered tab, and that tab shows one pane at a time through four stages: generic
 * settings, sensor conversion, units conversion and temperature correction. The Next and Previous
 * buttons or the '>' and '<' keys move between stages. On every pane swap the old pane first
 * writes its values into the current sensor and is detached, then a new pane of the chosen type is
 * built by reflection for the sensor at _currentSensorIndex, so that index must still name the old
 * tab during the swap. A temperature unit switch made on the last stage is applied to all sensors
 * when that stage is left by Previous or a tab change. Saving validates the sensors, then adds or
 * replaces them in the parent config and saves each one.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using BelveLio.utils;
using JallaNix.Workspace;
using JallaNix.Workspace.Configuration;
using JallaNix.Workspace.Conversions;
using JallaNix.Workspace.Models;
using NLog;

namespace BelveLio.Settings.Sensor
{
    /// <summary>
    /// Derives from PropertiesDialog, which supplies tabControl1, the two menus, _parentNode,
    /// _paneShift and CalculatePaneShift used here.
    /// </summary>
    public class SensorPropertiesDialog : PropertiesDialog
    {
        /// <summary>
        /// Delegates to the logger constructor with sensor index 0, which loads and shows
        /// everything before this body runs, so this title replaces "Edit Sensor Settings" only
        /// after the controls are built.
        /// </summary>
        public SensorPropertiesDialog(TreeNode parentNode, DataLoggerConfig parentConfig)
            : this(parentNode, parentConfig, 0)
        {
            this.Text = "Add Sensors";
        }

        /// <summary>
        /// Written to only when generateNextId fails to parse an ID.
        /// </summary>
        private static NLog.Logger _logger = LogManager.GetLogger("*");

        /// <summary>
        /// Carries the ConversionDisabled choice from SensorConversionPane to UnitsConversionPane,
        /// because the first pane is disposed before the second is built, in either direction.
        /// </summary>
        private bool _disabConversions = false;
        /// <summary>
        /// True only when an existing string sensor is being edited; SaveSensor then replaces it in
        /// the string's list instead of adding it.
        /// </summary>
        private bool _editing = false;
        /// <summary>
        /// Unit last read from TemperatureCorrectionPane; comparing it with the pane's current
        /// IsCelsius detects a unit switch that still has to be applied to InitialTemp of all
        /// sensors.
        /// </summary>
        private bool _isCelsius = true;
        /// <summary>
        /// Index into both _sensors and the tab pages for the sensor whose pane is shown;
        /// CreateDefaultSensor also reads it for the new sensor's name and SensorIndex.
        /// </summary>
        private int _currentSensorIndex = 0;
        /// <summary>
        /// Working set edited by the panes; nothing reaches the parent config until SaveSensor.
        /// </summary>
        private List<SensorConfig> _sensors = new List<SensorConfig>();
        /// <summary>
        /// The constructors set exactly one of the two parents, and InitControls picks the loading
        /// path from whichever is non-null.
        /// </summary>
        private DataLoggerConfig _parentDataLogger = null;
        private AddressableStringConfig _parentString = null;
        /// <summary>
        /// The single pane currently shown; it is disposed and replaced on every stage or tab
        /// change.
        /// </summary>
        private DialogPane _sensorPane = null;
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// To initialize settings from the DataLoggerConfig object and use the user's selections for a given sensor, call this constructor.
        /// </summary>
        /// <param name="parentNode"></param>
        /// <param name="parentLogger"></param>
        /// <param name="sensorIndex"></param>
        public SensorPropertiesDialog(TreeNode parentNode, DataLoggerConfig parentLogger, int sensorIndex)
        {
            this._parentNode = parentNode;
            this._parentDataLogger = parentLogger;
            this._currentSensorIndex = sensorIndex;

            this.Text = "Edit Sensor Settings";

            // InitControls sizes the tab control from ClientSize, which InitializeComponent sets,
            // so InitializeComponent must run first.
            this.InitializeComponent();

            this.InitControls();
        }

        /// <summary>
        /// Public constructor to add a new sensor to a string
        /// </summary>
        public SensorPropertiesDialog(TreeNode parentNode, AddressableStringConfig parentConfig)
            : this(parentNode, parentConfig, Int32.MaxValue)
        {
            // Passing Int32.MaxValue makes the chained constructor take its add branch whenever
            // the string has a sensor list, placing the new sensor after the last one.
            this.Text = "Add Sensor";
        }

        /// <summary>
        /// Use this constructor to add or edit a sensor on an addressable string
        /// </summary>
        /// <param name="parentNode"></param>
        /// <param name="parentConfig"></param>
        /// <param name="sensorIndex"></param>
        public SensorPropertiesDialog(TreeNode parentNode, AddressableStringConfig parentConfig, int sensorIndex)
        {
            // An index at or past the end of the list means adding: with 3 sensors, an index of 3
            // or Int32.MaxValue becomes 3, so the new sensor is named "Channel4". A null config or
            // list falls to the edit branch.
            if ((parentConfig != null) && (parentConfig.SensorList != null) && (sensorIndex >= parentConfig.SensorList.Count))
            {
                this._currentSensorIndex = parentConfig.SensorList.Count;
                // The title is set before InitControls because GetSensorFromString looks for "Add"
                // in it to choose between adding and editing.
                this.Text = "Add Sensor";
            }
            else
            {
                this._currentSensorIndex = sensorIndex;
                this.Text = "Edit Sensor Settings";
            }
            this._parentNode = parentNode;
            this._parentString = parentConfig;

            this.InitializeComponent();

            this.InitControls();
        }

        /// <summary>
        /// Rescales InitialTemp on every sensor, not only the one shown, and sets each sensor's
        /// Fahrenheit flag. To Fahrenheit it computes (t - 0) * 1.8 + 32, so 20 becomes 68; back it
        /// computes (t - 32) * 0.5556 + 0, so 68 becomes 20. It updates _isCelsius so the same
        /// switch is not applied twice.
        /// </summary>
        private void ConvertTemperatureUnits(bool toFahrenheit)
        {
            double multFactor = 1.8;
            double offset = 0.0;
            double addFactor = 32.0;
            this._isCelsius = !toFahrenheit;
            if (!toFahrenheit)
            {
                multFactor = 0.55555555555555556;
                offset = 32.0;
                addFactor = 0.0;
            }

            foreach (SensorConfig currSensor in this._sensors)
            {
                currSensor.IsConvertTempToF = toFahrenheit;
                double initTemp = currSensor.InitialTemp;
                initTemp -= offset;
                initTemp *= multFactor;
                initTemp += addFactor;
                currSensor.InitialTemp = initTemp;
            }
            return;
        }

        /// <summary>
        /// Gives the default sensor a freshly generated ID.
        /// </summary>
        private SensorConfig CreateDefaultSensor()
        {
            return CreateDefaultSensor(SensorConfig.generateNewId());
        }

        /// <summary>
        /// Builds an enabled vibrating-wire GAGE_4000 sensor whose name and SensorIndex come from
        /// _currentSensorIndex, so index 2 yields "Channel3" with SensorIndex 2; callers must set
        /// the index first.
        /// </summary>
        private SensorConfig CreateDefaultSensor(string sensorId)
        {
            SensorConfig sensor = new SensorConfig(sensorId);
            sensor.Name = String.Format("Channel{0}", this._currentSensorIndex + 1);
            sensor.IsSensorEnabled = true;
            sensor.SensorIndex = this._currentSensorIndex;
            sensor.Type = SensorType.VIBRATING_WIRE;
            sensor.Model = SensorModel.SensorModels.GAGE_4000;
            return sensor;
        }

        /// <summary>
        /// Advances one stage in the order generic, sensor conversion, units conversion,
        /// temperature correction; on the last stage it does nothing.
        /// </summary>
        private void DisplayNextPane()
        {
            if (_sensorPane.GetType() == typeof(TemperatureCorrectionPane))
                return;
            // Stores the current pane's edits and detaches it from its tab, which the new pane
            // then reuses.
            TabPage currTabPage = UpdateAndRemovePage();
            if (_sensorPane.GetType() == typeof(GenericSensorPane))
            {
                MakeNewSensorPane(typeof(SensorConversionPane), currTabPage);
            }
            else if (_sensorPane.GetType() == typeof(SensorConversionPane))
            {
                // The choice is kept in a field because this pane is disposed when the next one is
                // built.
                this._disabConversions = ((SensorConversionPane)_sensorPane).ConversionDisabled;
                MakeNewSensorPane(typeof(UnitsConversionPane), currTabPage);
                ((UnitsConversionPane)_sensorPane).ConversionDisabled = this._disabConversions;
            }
            else if (_sensorPane.GetType() == typeof(UnitsConversionPane))
            {
                MakeNewSensorPane(typeof(TemperatureCorrectionPane), currTabPage);
                // Records the unit the pane opens with as the baseline for detecting a later unit
                // switch.
                this._isCelsius = ((TemperatureCorrectionPane)_sensorPane).IsCelsius;
            }
        }

        /// <summary>
        /// Steps back one stage; on the generic pane it does nothing.
        /// </summary>
        private void DisplayPreviousPane()
        {
            if (_sensorPane.GetType() == typeof(GenericSensorPane))
                return;
            // As on a tab change, all sensors are converted before UpdateAndRemovePage stores the
            // current one as shown, so that one is not converted twice.
            if ((_sensorPane.GetType() == typeof(TemperatureCorrectionPane)) && (this._isCelsius != ((TemperatureCorrectionPane)_sensorPane).IsCelsius))
            {
                this.ConvertTemperatureUnits(!((TemperatureCorrectionPane)_sensorPane).IsCelsius);
            }
            TabPage currTabPage = UpdateAndRemovePage();
            if (_sensorPane.GetType() == typeof(TemperatureCorrectionPane))
            {
                // The units pane is rebuilt, so the ConversionDisabled choice saved earlier is
                // restored into it.
                MakeNewSensorPane(typeof(UnitsConversionPane), currTabPage);
                ((UnitsConversionPane)_sensorPane).ConversionDisabled = this._disabConversions;
            }
            else if (_sensorPane.GetType() == typeof(UnitsConversionPane))
            {
                MakeNewSensorPane(typeof(SensorConversionPane), currTabPage);
            }
            else if (_sensorPane.GetType() == typeof(SensorConversionPane))
            {
                MakeNewSensorPane(typeof(GenericSensorPane), currTabPage);
            }
        }

        /// <summary>
        /// Derives the next ID from one of the form "G" plus ten digits, read as an MMddHHmmss
        /// timestamp moved one second later: "G0101120059" gives "G0101120100", and "G1231235959"
        /// rolls over to "G0101000000". Any other form, or a value that fails to parse, gives null.
        /// </summary>
        private String generateNextId(string sensorId)
        {
            if (sensorId.StartsWith("G"))
            {
                string sensorIdDecimal = sensorId.Substring(1);
                if (Utils.IsNumber(sensorIdDecimal) && (sensorIdDecimal.Length == 10))
                {
                    try
                    {
                        System.Globalization.CultureInfo enUs = new System.Globalization.CultureInfo("en-US", true);
                        // Parsing as a date lets the added second carry into minutes, hours, days
                        // and months.
                        DateTime newId = DateTime.ParseExact(sensorIdDecimal, "MMddHHmmss", enUs);
                        newId = newId.AddSeconds(1);
                        sensorIdDecimal = newId.ToString("MMddHHmmss");
                    }
                    catch (ParseException)
                    {
                        _logger.Debug("Parse error when creating new sensor ID");
                        return null;
                    }
                    catch (FormatException)
                    {
                        _logger.Debug("Parse error when creating new sensor ID");
                        return null;
                    }
                    return "G" + sensorIdDecimal;
                }
            }
            return null;
        }

        /// <summary>
        /// Loads all of the logger's sensors as clones, pads the list with default sensors up to
        /// the logger model's channel count and makes one tab per channel. If the channels disagree
        /// on Fahrenheit conversion, it moves them all to Fahrenheit.
        /// </summary>
        private void GetSensorsFromLogger()
        {
            bool isCelsius = false;
            bool isMixed = false;
            int numSensors = 0;
            SensorConfig newSensor = null;
            SensorModel.SensorModels model401 = SensorModel.SensorModels.GAGE_4000;

            foreach (SensorConfig sensor in _parentDataLogger.SensorList)
            {
                _sensors.Add(sensor.clone(sensor.Id));
            }

            // Channel count per model: LC3 has 2, LC2x4 has 4, LC2x16 has 16, and LC1, LC2 or any
            // other model has 1. Only LC3 changes the base model for padded sensors.
            switch (_parentDataLogger.Model)
            {
                case DataLoggerModel.DataLoggerModels.LC1:
                case DataLoggerModel.DataLoggerModels.LC2:
                default:
                    numSensors = 1;
                    break;

                case DataLoggerModel.DataLoggerModels.LC3:
                    numSensors = 2;
                    model401 = SensorModel.SensorModels.GAGE_DUAL_UNI_MEMS_A;
                    break;

                case DataLoggerModel.DataLoggerModels.LC2x4:
                    numSensors = 4;
                    break;

                case DataLoggerModel.DataLoggerModels.LC2x16:
                    numSensors = 16;
                    break;
            }

            if (_sensors.Count < numSensors)
            {
                // Then we are adding new sensors...
                int savedCurrSensorIndex = this._currentSensorIndex;
                for (int i = _sensors.Count; i < numSensors; i++)
                {
                    // The index is borrowed so CreateDefaultSensor names each new sensor by its
                    // channel, then restored so the dialog still opens on the requested sensor.
                    this._currentSensorIndex = i;
                    // Only the first sensor gets a fresh ID; each later one takes the previous
                    // sensor's ID plus one second, so IDs of padded channels follow on.
                    if (i == 0)
                        newSensor = CreateDefaultSensor();
                    else
                        newSensor = CreateDefaultSensor(this.generateNextId(_sensors[i - 1].Id));

                    if (_parentDataLogger.Model == DataLoggerModel.DataLoggerModels.LC3)
                    {
                        // Relies on enum ordering. Sensor 0 gets GAGE_DUAL_UNI_MEMS_A and sensor
                        // 1 gets the enum value right after it.
                        newSensor.Model = (SensorModel.SensorModels)((int)model401 + i);
                        newSensor.OutputCalcType = OutputCalculation.Type.R1_MINUS_R0;
                        newSensor.MeasureType = MeasurementType.DEFAULT;
                        newSensor.InputUnits = UnitType.UnitTypes.Celsius;
                        newSensor.OutputUnits = UnitType.UnitTypes.Celsius;
                    }

                    _sensors.Add(newSensor);
                }
                this._currentSensorIndex = savedCurrSensorIndex;
            }

            // Tabs are made only up to the model's channel count, so sensors beyond it stay in the
            // list without a tab. The flag compared here is sensor 0's Fahrenheit flag.
            isCelsius = _sensors[0].IsConvertTempToF;
            for (int i = 0; i < numSensors; i++)
            {
                if (isCelsius != _sensors[i].IsConvertTempToF) isMixed = true;
                MakeNewTabPage(i);
            }

            // With mixed flags, every sensor not yet in Fahrenheit is converted, e.g. an
            // InitialTemp of 25 becomes 77, so all sensors share one unit.
            if (isMixed)
            {
                foreach (SensorConfig sensor in _sensors)
                {
                    if (sensor.IsConvertTempToF)
                        continue;
                    sensor.InitialTemp = (sensor.InitialTemp * 1.8) + 32.0;
                    sensor.IsConvertTempToF = true;
                }
            }
        }

        /// <summary>
        /// Loads exactly one sensor for string mode: a new default sensor when the string is empty
        /// or the title says "Add", otherwise a clone of the sensor being edited.
        /// </summary>
        private void GetSensorFromString()
        {
            SensorConfig newSensor = null;

            this._sensors.Clear();

            // An empty string always makes a new sensor at index 0, whatever the title.
            if (_parentString.SensorList.Count == 0) // Adding a new sensor to a string
            {
                this._currentSensorIndex = 0;
                newSensor = CreateDefaultSensor();
                this._sensors.Add(newSensor);
                MakeNewTabPage(_currentSensorIndex);
            }
            else
            {
                if (this.Text.Contains("Add"))  // Adding a new sensor to a string w/ existing sensors
                {
                    // Naming uses the list count, so a string of 3 sensors adds "Channel4" with
                    // SensorIndex 3 on tab "4".
                    this._currentSensorIndex = _parentString.SensorList.Count;
                    newSensor = CreateDefaultSensor();
                    this._sensors.Add(newSensor);
                    MakeNewTabPage(_currentSensorIndex);
                }
                else
                {
                    // The pane edits the clone; the string's entry is replaced only in SaveSensor.
                    newSensor = _parentString.SensorList[_currentSensorIndex];
                    this._sensors.Add(newSensor.clone(newSensor.Id));
                    MakeNewTabPage(_currentSensorIndex);
                    this._editing = true;
                }
                // _sensors and the tab control hold one entry each here, so the working index
                // returns to 0 while the tab text keeps the channel number.
                this._currentSensorIndex = 0;
            }

            return;
        }

        /// <summary>
        /// Loads the sensors for whichever parent is set, then shows the generic pane for the
        /// current sensor and hooks events. With neither parent, the dialog cancels and closes.
        /// </summary>
        private void InitControls()
        {
            TabPage currTabPage = null;
            this.tabControl1.Visible = true;
            this.tabControl1.TabPages.Clear();

            if (this._parentDataLogger != null)
            {
                GetSensorsFromLogger();
            }
            else if (this._parentString != null)
            {
                GetSensorFromString();
            }
            else
            {
                this.DialogResult = DialogResult.Cancel;
                this.Close();
            }

            this.tabControl1.Height = this.ClientSize.Height;
            // The selection is set before SelectedIndexChanged is hooked below, so it does not run
            // the tab-change handler while no pane exists yet.
            this.tabControl1.SelectedIndex = this._currentSensorIndex;

            // Tab labels use a font two points smaller than the dialog's.
            this.tabControl1.Font = new System.Drawing.Font(this.Font.Name, this.Font.Size - 2, this.Font.Style);

            //display the new UI
            _sensorPane = new GenericSensorPane(this, this._parentDataLogger, this._sensors[this._currentSensorIndex]);
            currTabPage = this.tabControl1.TabPages[this._currentSensorIndex];
            currTabPage.Controls.Add(_sensorPane);
            currTabPage.Visible = true;

            // Register handlers for keyboard, pane, tab and menu events...
            Keyboard.EnabledChanged += new EventHandler(Keyboard_EnabledChanged);
            _sensorPane.PreviousButtonClick += new PrevNextButtonClickEvent(_sensorPane_PreviousButtonClick);
            _sensorPane.NextButtonClick += new PrevNextButtonClickEvent(_sensorPane_NextButtonClick);
            _sensorPane.GotFocusEvent += new FocusChangedEvent(_sensorPane_GotFocusEvent);
            _sensorPane.LostFocusEvent += new FocusChangedEvent(_sensorPane_LostFocusEvent);
            this.tabControl1.SelectedIndexChanged += new EventHandler(tabControl1_SelectedIndexChanged);
            this.menuCancel.Click += new System.EventHandler(this.menuCancel_Click);
            this.menuSaveSettings.Click += new System.EventHandler(this.menuSave_Click);
            base.Activated += new EventHandler(this.SensorPropertiesDialog_Activated);
            base.KeyPress += new KeyPressEventHandler(this.SensorPropertiesDialog_KeyPress);
            base.Closing += new System.ComponentModel.CancelEventHandler(this.SensorPropertiesDialog_Closing);

        }

        /// <summary>
        /// Disposes the current pane and builds one of the given type through its three-parameter
        /// constructor, passing this dialog, the logger parent (null in string mode) and the sensor
        /// at _currentSensorIndex. The new pane gets the button and focus handlers and is added to
        /// the given tab.
        /// </summary>
        private void MakeNewSensorPane(Type sensorPaneType, TabPage tp)
        {
            this._sensorPane.Dispose();
            ConstructorInfo[] infos = sensorPaneType.GetConstructors();
            if (infos != null)
            {
                foreach (ConstructorInfo ci in infos)
                {
                    if (ci.GetParameters().Length == 3)
                    {
                        Object dpObj = ci.Invoke(new object[] { this, _parentDataLogger, _sensors[this._currentSensorIndex] });
                        _sensorPane = (DialogPane)dpObj;
                        // Register handlers for button and focus events...
                        _sensorPane.PreviousButtonClick += new PrevNextButtonClickEvent(_sensorPane_PreviousButtonClick);
                        _sensorPane.NextButtonClick += new PrevNextButtonClickEvent(_sensorPane_NextButtonClick);
                        _sensorPane.GotFocusEvent += new FocusChangedEvent(_sensorPane_GotFocusEvent);
                        _sensorPane.LostFocusEvent += new FocusChangedEvent(_sensorPane_LostFocusEvent);
                        tp.Controls.Add(_sensorPane);
                    }
                }
            }
        }

        /// <summary>
        /// Appends a tab labeled with the one-based channel number, so i = 0 shows "1".
        /// </summary>
        private void MakeNewTabPage(int i)
        {
            TabPage newTabPage = new TabPage();
            tabControl1.Controls.Add(newTabPage);
            newTabPage.Visible = false;
            newTabPage.Text = (i + 1).ToString();
            newTabPage.Visible = true;
        }

        /// <summary>
        /// Returns false and shows a message, leaving the dialog open, when validation fails;
        /// otherwise writes every sensor to its parent and saves it.
        /// </summary>
        private bool SaveSensor()
        {

            // The shown pane's edits are pulled into its sensor first, since they otherwise reach
            // _sensors only when a pane is removed.
            this._sensorPane.UpdateSettings();

            if ((this._parentDataLogger != null) && (this._parentDataLogger.Model == DataLoggerModel.DataLoggerModels.LC3))
            {
                // An LC3 logger always has at least two sensors, because
                // GetSensorsFromLogger pads it to two.
                SensorConfig sensor1 = this._sensors[0];
                SensorConfig sensor2 = this._sensors[1];
                // The checks apply only when both channels are enabled. A universal uni-axis A
                // model on channel 1 forbids enabling both, and each paired A model on channel 1
                // requires its matching B model on channel 2.
                if (sensor1.IsSensorEnabled && sensor2.IsSensorEnabled)
                {
                    if (sensor1.Model == SensorModel.SensorModels.GAGE_UNIVERSAL_UNI_MEMS_A)
                    {
                        MessageBox.Show("Both sensors cannot be enabled in this configuration. Check sensor models for channels 1 & 2.", "Unable to Save Sensors");
                        return false;
                    }
                    if ((sensor1.Model == SensorModel.SensorModels.GAGE_UNIVERSAL_BI_MEMS_A) && (sensor2.Model != SensorModel.SensorModels.GAGE_UNIVERSAL_BI_MEMS_B))
                    {
                        MessageBox.Show("Sensor settings do not match! If both sensors are enabled the sensor models must be set as a pair, i.e., \"61xx-2 A-Axis\" and \"61xx-2, B-Axis\". Check sensor models for channels 1 & 2.", "Unable to Save Sensors");
                        return false;
                    }
                    if ((sensor1.Model == SensorModel.SensorModels.GAGE_DUAL_UNI_MEMS_A) && (sensor2.Model != SensorModel.SensorModels.GAGE_DUAL_UNI_MEMS_B))
                    {
                        MessageBox.Show("Sensor settings do not match! If both sensors are enabled the sensor models must be set as a pair, i.e., \"Internal - Channel A\" and \"Internal - Channel B\". Check sensor models for channels 1 & 2.", "Unable to Save Sensors");
                        return false;
                    }
                    if ((sensor1.Model == SensorModel.SensorModels.GAGE_DUAL_UNI_TILT_SENSOR_A) && (sensor2.Model != SensorModel.SensorModels.GAGE_DUAL_UNI_TILT_SENSOR_B))
                    {
                        MessageBox.Show("Sensor settings do not match! If both sensors are enabled the sensor models must be set as a pair, i.e., \"61xx-1, Logger ChA\" and \"61xx-1, Logger ChB\". Check sensor models for channels 1 & 2.", "Unable to Save Sensors");
                        return false;
                    }
                }
            }
            else
            {
                // For other parents, an enabled sensor needs a known output calculation. Every
                // sensor, enabled or not, needs non-NaN values for whichever of the linear or
                // polynomial parameters it uses.
                foreach (SensorConfig sensor in this._sensors)
                {
                    if (sensor.IsSensorEnabled && sensor.OutputCalcType.Equals(OutputCalculation.Type.UNKNOWN))
                    {
                        MessageBox.Show("Output calculation method must be specified for Sensor!", "Unable to Save Sensors");
                        return false;
                    }
                    if (sensor.IsLinear && (Double.IsNaN(sensor.ZeroReading) || Double.IsNaN(sensor.GageFactor) || Double.IsNaN(sensor.Offset)))
                    {
                        MessageBox.Show("Illegal Zero Reading, Gage Factor or Gage Offset value!", "Unable to Save Sensors");
                        return false;
                    }
                    if (!sensor.IsLinear && (Double.IsNaN(sensor.PolynomialCoefficientA) || Double.IsNaN(sensor.PolynomialCoefficientB) || Double.IsNaN(sensor.PolynomialCoefficientC)))
                    {
                        MessageBox.Show("Illegal Coef A, Coef B or Coef C value!", "Unable to Save Sensors");
                        return false;
                    }
                }
            }
            bool isFirstRecord = true;
            SensorConfig newSensor = null;
            SensorConfig enabledSensor = null;
            Cursor.Current = Cursors.WaitCursor;
            // isFirstRecord is true only for the first sensor passed to the logger's AddSensor.
            for (int i = 0; i < this._sensors.Count; i++)
            {
                newSensor = this._sensors[i];
                // The creation date is read before the add call and reapplied after it when
                // non-empty.
                String creationDate = newSensor.DateCreated;
                if (this._parentDataLogger != null)
                    this._parentDataLogger.AddSensor(newSensor, isFirstRecord);
                else
                {
                    // In edit mode the sensor replaces the list entry at its SensorIndex instead
                    // of being added a second time.
                    if (this._editing)
                        this._parentString.SensorList[newSensor.SensorIndex] = newSensor;
                    else
                        this._parentString.AddSensor(newSensor);
                }
                isFirstRecord = false;
                if (creationDate.Length > 0)
                    newSensor.UpdateCreationDate(creationDate);
                newSensor.save();
                if (newSensor.IsSensorEnabled)
                    enabledSensor = newSensor;
            }
            Cursor.Current = Cursors.Default;
            return true;
        }

        /// <summary>
        /// Writes the pane's values into the current sensor, removes the pane from the tab at
        /// _currentSensorIndex and unhooks it, then returns that tab. Callers must change the index
        /// only after this call; the pane itself is disposed by the MakeNewSensorPane call that
        /// follows.
        /// </summary>
        private TabPage UpdateAndRemovePage()
        {
            this._sensorPane.UpdateSettings();
            TabPage currTabPage = this.tabControl1.TabPages[this._currentSensorIndex];
            currTabPage.Controls.Remove(this._sensorPane);
            this._sensorPane.GotFocusEvent -= new FocusChangedEvent(this._sensorPane_GotFocusEvent);
            this._sensorPane.LostFocusEvent -= new FocusChangedEvent(this._sensorPane_LostFocusEvent);
            this._sensorPane.PreviousButtonClick -= new PrevNextButtonClickEvent(this._sensorPane_PreviousButtonClick);
            this._sensorPane.NextButtonClick -= new PrevNextButtonClickEvent(this._sensorPane_NextButtonClick);

            return currTabPage;
        }

        /// <summary>
        /// Moves the pane so the focused control stays clear of the on-screen keyboard. A
        /// _paneShift of -1 marks no shift; otherwise it holds the amount applied, which is undone
        /// with its negative when the keyboard hides.
        /// </summary>
        private void Keyboard_EnabledChanged(object sender, EventArgs e)
        {
            if (Keyboard.Enabled)
            {
                // A shift already computed, as by the got-focus handler, is applied as is;
                // otherwise one is computed for the focused control.
                if (_paneShift > -1)
                {
                    // Shift pane back to original position...
                    _sensorPane.ShiftPane(_paneShift);
                }
                else
                {
                    // Determine new pane shift...
                    Control ctrl = _sensorPane.ControlWithFocus();
                    if (ctrl != null)
                    {
                        CalculatePaneShift(ctrl, _sensorPane);
                        // Shift pane if necessary for control...
                        if (_paneShift > -1) _sensorPane.ShiftPane(_paneShift);
                    }
                }
            }
            else
            {
                // Shift pane back to original position...
                if (_paneShift > -1)
                {
                    _sensorPane.ShiftPane(-_paneShift);
                    _paneShift = -1;
                }
            }
        }

        private void SensorPropertiesDialog_Activated(object sender, EventArgs e)
        {
            Cursor.Current = Cursors.Default;
        }

        /// <summary>
        /// Unhooks the pane, keyboard, key and menu handlers and disposes the pane, so keyboard
        /// changes no longer call into this dialog.
        /// </summary>
        private void SensorPropertiesDialog_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Unregister handlers for GotFocus and LostFocus events...
            _sensorPane.GotFocusEvent -= new FocusChangedEvent(_sensorPane_GotFocusEvent);
            _sensorPane.LostFocusEvent -= new FocusChangedEvent(_sensorPane_LostFocusEvent);
            _sensorPane.PreviousButtonClick -= new PrevNextButtonClickEvent(_sensorPane_PreviousButtonClick);
            _sensorPane.NextButtonClick -= new PrevNextButtonClickEvent(_sensorPane_NextButtonClick);
            // Un-register with Keyboard control...
            Keyboard.EnabledChanged -= new EventHandler(this.Keyboard_EnabledChanged);
            base.KeyPress -= new KeyPressEventHandler(this.SensorPropertiesDialog_KeyPress);
            this.menuCancel.Click -= new System.EventHandler(this.menuCancel_Click);
            this.menuSaveSettings.Click -= new System.EventHandler(this.menuSave_Click);
            this._sensorPane.Dispose();

        }

        /// <summary>
        /// The '&gt;' and '&lt;' keys step through the stages like the Next and Previous buttons.
        /// </summary>
        private void SensorPropertiesDialog_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == '>')
                DisplayNextPane();
            else if (e.KeyChar == '<')
                DisplayPreviousPane();
            return;
        }

        /// <summary>
        /// The shift is computed before the keyboard is turned on, so Keyboard_EnabledChanged can
        /// apply the value already in _paneShift.
        /// </summary>
        private void _sensorPane_GotFocusEvent(object sender, EventArgs e)
        {
            // Determine pane shift...
            CalculatePaneShift((Control)sender, _sensorPane);
            // Show the Keyboard...
            Keyboard.Enabled = true;
        }

        private void _sensorPane_LostFocusEvent(object sender, EventArgs e)
        {
            // Hide the Keyboard...
            Keyboard.Enabled = false;
        }

        private void _sensorPane_NextButtonClick(object sender, EventArgs e)
        {
            DisplayNextPane();
        }

        private void _sensorPane_PreviousButtonClick(object sender, EventArgs e)
        {
            DisplayPreviousPane();
        }

        /// <summary>
        /// Keeps the same pane stage when moving to another sensor's tab. The old sensor's values
        /// are stored first, using the old index, and only then is the index switched.
        /// </summary>
        private void tabControl1_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Save current tab's settings in _sensors
            if (this._sensorPane.GetType() == typeof(TemperatureCorrectionPane))
            {
                if (this._isCelsius != ((TemperatureCorrectionPane)_sensorPane).IsCelsius)
                {
                    this.ConvertTemperatureUnits(!((TemperatureCorrectionPane)_sensorPane).IsCelsius);
                }
            }

            TabPage currTabPage = this.UpdateAndRemovePage();
            currTabPage.Visible = false;

            // Go to new tab's settings in _sensors
            this._currentSensorIndex = tabControl1.SelectedIndex;
            currTabPage = this.tabControl1.TabPages[this._currentSensorIndex];
            // The new pane has the same type as the old one and is built for the newly selected
            // sensor.
            MakeNewSensorPane(_sensorPane.GetType(), currTabPage);
            currTabPage.Visible = true;

        }

        /// <summary>
        /// On failed validation the dialog stays open with the user's edits.
        /// </summary>
        private void menuSave_Click(object sender, EventArgs e)
        {
            if (SaveSensor())
            {
                DialogResult = DialogResult.OK;
                this.Close();
            }
        }

        /// <summary>
        /// Discards the edits; parent configs are written only by SaveSensor.
        /// </summary>
        private void menuCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            this.Close();
        }

        /// <summary>
        /// Releases designer components when disposing, then the base form's resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Sets a 240 by 294 client size scaled by DPI, with no control box or minimize box.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // SensorPropertiesDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(240, 294);
            this.ControlBox = false;
            this.MinimizeBox = false;
            this.Name = "SensorPropertiesDialog";
            this.ResumeLayout(false);

        }

    }
}
