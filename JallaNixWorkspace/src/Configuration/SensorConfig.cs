using System;
using JallaNix.XMLConfiguration;
using JallaNix.Workspace;
using NLog;
using JallaNix.Workspace.Models;
using JallaNix.Workspace.Conversions;

namespace JallaNix.Workspace.Configuration
{
    /// <summary>
    /// Configuration for one sensor channel: units, linear or polynomial conversion, temperature
    /// correction and channel index, backed by an XML file once loaded or saved.
    /// </summary>
    public class SensorConfig : BaseConfigObject
    {

        // use new common config values for name, description, creation date, id and full path

        //sesnor configuration file specific property names
        private static string CFG_TYPE = "type";
        private static string CFG_MEASUREMENT = "measurementType";
        private static string CFG_CONVERSION_FACTOR = "conversionFactor";
        private static string CFG_INPUT_UNITS = "inputUnits";
        private static string CFG_OUTPUT_UNITS = "outputUnits";
        private static string CFG_OUTPUT_CALC_TYPE = "outputCalcType";
        private static string CFG_ZERO_READING = "zeroReading";
        private static string CFG_GAGE_FACTOR = "gageFactor";
        private static string CFG_OFFSET = "offset";
        private static string CFG_LINEAR = "isLinear";
        private static string CFG_POLYNOMIAL_COEFF_A = "polynomialCoefficientA";
        private static string CFG_POLYNOMIAL_COEFF_B = "polynomialCoefficientB";
        private static string CFG_POLYNOMIAL_COEFF_C = "polynomialCoefficientC";
        private static string CFG_APPLY_TEMP_CORRECTION = "applyTempCorrection";
        private static string CFG_INITIAL_TEMP = "initialTemp";
        private static string CFG_TEMP_FACTOR = "tempFactor";
        private static string CFG_CONVERT_TEMP_TO_FAHRENHEIT = "convertTempToFahrenheit";
        private static string CFG_SENSOR_ENABLED = "sensorEnabled";
        private static string CFG_SENSOR_INDEX = "sensorIndex";
        private static string CFG_SENSORS_PER_GAGE = "sensorsPerGage";

        //sensor type, sensor state, sensor index
        private SensorModel.SensorModels model = SensorModel.SensorModels.GAGE_INVALID;
        private SensorType type = SensorType.INVALID;
        private bool isEnabled = false;
        private int sensorIndex = 0; 
        private int _sensorsPerGage = 1;        // default 1 only sensor per gage, only strings support 16

        //unitType and measurementType
        private MeasurementType measurementType = MeasurementType.DEFAULT;
        private UnitType.UnitTypes inputUnits = UnitType.UnitTypes.KILOGRAMS;
        private UnitType.UnitTypes outputUnits = UnitType.UnitTypes.KILOGRAMS;
        private OutputCalculation.Type _outCalcType = OutputCalculation.Type.UNKNOWN;
        private double _conversionFactor = 1;

        //conversion params        
        private double zeroReading = 0;
        private double gageFactor = -1;
        private double offset = 0;
        private bool isLinear = true;
        private double polynomialCoefficientA = 0;
        private double polynomialCoefficientB = 0;
        private double polynomialCoefficientC = 0;

        //temp correction params
        private bool isApplyTempCorrection = false;
        private double initialTemp = 0;
        private double tempFactor = 1;

        //temp conversion to fahrenheit
        bool isConversionToFahrenheitEnabled = false;

        //this is file backing of the sensor configuration
        private Xmlconfig sensorConfig = null;

        //Constructor to be called from createFromConfiguration
        public SensorConfig(string id) : base(id, ConfigurationType.SENSOR)
        {   
        }

        //private constructor for initializing dynamic fields needed for accessors
        private SensorConfig(Xmlconfig sensorConfig) : this (sensorConfig.Settings[CFG_ID].Value)
        {
            //sensor configuration may not exist if sensor loaded off of project configuration only
            //so this could be null on occassion which represents a new (unsaved) sensor
            this.sensorConfig = sensorConfig;

            //update tree and files fields
            setFullPath(sensorConfig);

            //update common fields
            Name = sensorConfig.Settings[CFG_NAME].Value;
            Description = sensorConfig.Settings[CFG_DESCRIPTION].Value;
            model = SensorModel.GetEnum(sensorConfig.Settings[CFG_MODEL].Value);
            DateCreated = sensorConfig.Settings[CFG_CREATION_DATE].Value; 

            //update non default fields
            string value = "";

            // Stored integers that are not a defined enum value fall back to INVALID or DEFAULT
            // instead of being cast blindly.
            int tmp = sensorConfig.Settings[CFG_TYPE].ValueToInt((int)SensorType.INVALID);

            type = (Enum.IsDefined(typeof(SensorType), tmp))
                        ? ((SensorType)tmp) : SensorType.INVALID;

            tmp = sensorConfig.Settings[CFG_MEASUREMENT].ValueToInt((int)MeasurementType.DEFAULT);

            measurementType = (Enum.IsDefined(typeof(MeasurementType), tmp))
                        ? ((MeasurementType)tmp) : MeasurementType.DEFAULT;

            value = sensorConfig.Settings[CFG_INPUT_UNITS].Value;

            // An empty unit setting falls back to kilograms, the same as the field default.
            if (value == "")
                inputUnits = UnitType.UnitTypes.KILOGRAMS;
            else
                inputUnits = UnitType.GetEnum(value);

            value = sensorConfig.Settings[CFG_OUTPUT_UNITS].Value;

            if (value == "")
                outputUnits = UnitType.UnitTypes.KILOGRAMS;
            else
                outputUnits = UnitType.GetEnum(value);

            value = sensorConfig.Settings[CFG_OUTPUT_CALC_TYPE].Value;

            if (value == "")
                _outCalcType = OutputCalculation.Type.UNKNOWN;
            else
                _outCalcType = OutputCalculation.FromString(value);

            _conversionFactor = sensorConfig.Settings[CFG_CONVERSION_FACTOR].ValueToDouble(1);
            zeroReading = sensorConfig.Settings[CFG_ZERO_READING].ValueToDouble(0);
            // A missing gage factor reads as -1, matching the field default.
            gageFactor = sensorConfig.Settings[CFG_GAGE_FACTOR].ValueToDouble(-1);
            offset = sensorConfig.Settings[CFG_OFFSET].ValueToDouble(0);
            isLinear = sensorConfig.Settings[CFG_LINEAR].BoolValue;
            polynomialCoefficientA = sensorConfig.Settings[CFG_POLYNOMIAL_COEFF_A].ValueToDouble(0);
            polynomialCoefficientB = sensorConfig.Settings[CFG_POLYNOMIAL_COEFF_B].ValueToDouble(0);
            polynomialCoefficientC = sensorConfig.Settings[CFG_POLYNOMIAL_COEFF_C].ValueToDouble(0);
            isApplyTempCorrection = sensorConfig.Settings[CFG_APPLY_TEMP_CORRECTION].BoolValue;
            initialTemp = sensorConfig.Settings[CFG_INITIAL_TEMP].ValueToDouble(0);
            tempFactor = sensorConfig.Settings[CFG_TEMP_FACTOR].ValueToDouble(1);
            isConversionToFahrenheitEnabled = sensorConfig.Settings[CFG_CONVERT_TEMP_TO_FAHRENHEIT].BoolValue;

            //update dynamic fields
            isEnabled = sensorConfig.Settings[CFG_SENSOR_ENABLED].BoolValue;
            sensorIndex = sensorConfig.Settings[CFG_SENSOR_INDEX].ValueToInt(0);
            // A missing value means one sensor per gage.
            _sensorsPerGage = sensorConfig.Settings[CFG_SENSORS_PER_GAGE].ValueToInt(1);
        }

        // Dynamic fields: enabled, index, channel, 

        public double ConversionFactor
        {
            set { _conversionFactor = value; }
            get { return _conversionFactor; }
        }

        public SensorModel.SensorModels Model
        {
            set { model = value; }
            get { return model; }
        }

        public OutputCalculation.Type OutputCalcType
        {
            set { _outCalcType = value; }
            get { return _outCalcType; }
        }

        // access to sensor type
        public SensorType Type
        {
            set { type = value; }
            get { return type; }
        }

        // access to measurement type
        public MeasurementType MeasureType
        {
            set { measurementType = value; }
            get { return measurementType; }
        }

        //access to zero reading
        public double ZeroReading
        {
            set { zeroReading = value; }
            get { return zeroReading; }
        }

        //access to gage factor
        public double GageFactor
        {
            set { gageFactor = value; }
            get { return gageFactor; }
        }

        //access to offset
        public double Offset
        {
            set { offset = value; }
            get { return offset; }
        }

        //access to polynomial coefficient A
        public double PolynomialCoefficientA
        {
            set { polynomialCoefficientA = value; }
            get { return polynomialCoefficientA; }
        }

        //access to polynomial coefficient B
        public double PolynomialCoefficientB
        {
            set { polynomialCoefficientB = value; }
            get { return polynomialCoefficientB; }
        }

        //access to polynomial coefficient C
        public double PolynomialCoefficientC
        {
            set { polynomialCoefficientC = value; }
            get { return polynomialCoefficientC; }
        }

        //access to isLinear
        public bool IsLinear
        {
            set { isLinear = value; }
            get { return isLinear; }
        }

        //access to input units
        public UnitType.UnitTypes InputUnits
        {
            set { inputUnits = value; }
            get { return inputUnits; }
        }

        //access to output units
        public UnitType.UnitTypes OutputUnits
        {
            set { outputUnits = value; }
            get { return outputUnits; }
        }

        //access to temperature correction enabled
        public bool IsApplyTempCorrection
        {
            set { isApplyTempCorrection = value; }
            get { return isApplyTempCorrection; }
        }

        //access to temperature correction initial temp
        public double InitialTemp
        {
            set { initialTemp = value; }
            get { return initialTemp; }
        }

        //access to temperature correction temp factor
        public double TempFactor
        {
            set { tempFactor = value; }
            get { return tempFactor; }
        }

        //access to temperature conversion to fahrenheit enabled
        public bool IsConvertTempToF
        {
            set { isConversionToFahrenheitEnabled = value; }
            get { return isConversionToFahrenheitEnabled; }
        }

        //access to sensor enabled
        public bool IsSensorEnabled
        {
            set { isEnabled = value; }
            get { return isEnabled; }
        }

        public int SensorsPerGage
        {
            set { _sensorsPerGage = value; }
            get { return _sensorsPerGage; }
        }
        //access to sensor index
        public int SensorIndex
        {
            set { sensorIndex = value; }
            get { return sensorIndex; }
        }

        //convenience function to convert sensor index to channel
        public int ChannelNumber
        {
            // Channel numbers are one-based, so index 0 is channel 1.
            get { return sensorIndex + 1; }
        }

        //configuration stored on file system...
        public static SensorConfig createFromConfiguration(string sensorConfigFile)
        { 
            //sensor configuration object to return
            SensorConfig sensorConfigObj = null;

            // Returns null and logs when the file cannot be loaded as a sensor configuration.
            Xmlconfig config = ConfigUtils.getConfiguration(sensorConfigFile, SENSOR_CONFIG_FILE);

            //test for successful load
            if (null == config) 
            {
                Log.Debug("ERROR Sensor load failure due to invalid sensor configuration. ");
                return null;
            }
            
            sensorConfigObj = new SensorConfig(config);

            return sensorConfigObj;
        }

        public override bool delete(BaseConfigObject childObject)
        {
            // this is the end of the line...
            return true;
        }
        
        public override string GetLabel()
        {
            // Example: index 2 named "Load" gives the label "CH3: Load".
            return "CH" + (sensorIndex + 1) + ": " + Name;            
        }

        /// <summary>
        /// Only works for a sensor that was loaded or already saved; a new sensor must go through
        /// saveAsNewConfiguration first.
        /// </summary>
        public override void save()
        {

            if (null == sensorConfig)
            {
                Log.Error("Invalid save operation.  Configuration does not exist for this sensor.");
                return;
            }

            //existing sensor primitives are cleared... should also call for children to clear
            //otherwise there will be an extra ungrouped section

            // now add properties (which will put them into an ungrouped section)
            sensorConfig.Settings["configuration"].RemoveChildren();
            setProperties(sensorConfig);

            try
            {
                sensorConfig.Save(sensorConfig.GetPath() + sensorConfig.GetFile());
            }
            catch (Exception ex)
            {
                Log.Error("ERROR saving existing sensor configuration: " + ex);
            }
        }

        

        //more convenient way to save sensor configuration file
        public void saveAsNewConfiguration(string sensorConfigPath)
        {
            //if user tries to set a second primitive of the same type
            //then interrogation will fail.  to fix this, sensorConfig.Settings[CFG_CONFIGURATION].RemoveChildren();  should be used to nuke existing primitives
            sensorConfig = ConfigUtils.createNewConfiguration(
                sensorConfigPath, SENSOR_CONFIG_FILE, "configuration");

            //refresh the creation date
            DateCreated = getCurrentDate();
            setProperties(sensorConfig);

            //refresh paths
            FullPath = sensorConfig.GetPath();

            try
            {
                sensorConfig.Save(sensorConfig.GetPath() + sensorConfig.GetFile());
            }
            catch (Exception ex)
            {
                Log.Error("ERROR saving new sensor configuration: " + ex);
            }
        }

        /// <summary>
        /// Copies every stored setting under the given id. A clone under the same id shares the
        /// backing XML object, so saving either copy writes the same file; a clone under a new id
        /// has none until saveAsNewConfiguration is called.
        /// </summary>
        public SensorConfig clone(string newId)
        {
            SensorConfig newSensorConfig = new SensorConfig(newId);

            //these are not changed by the clone
            newSensorConfig.sensorConfig = (newId == Id) ? sensorConfig : null;

            //these are the common properties across all components
            newSensorConfig.model = model;
            newSensorConfig.Name = Name;
            newSensorConfig.Description = Description;
            newSensorConfig.DateCreated = DateCreated;

            //these are specific sensor configuration file properties
            newSensorConfig.type = type;
            newSensorConfig.measurementType = measurementType;
            newSensorConfig._outCalcType = _outCalcType;
            newSensorConfig._conversionFactor = _conversionFactor;
            newSensorConfig.inputUnits = inputUnits;
            newSensorConfig.outputUnits = outputUnits;
            newSensorConfig.zeroReading = zeroReading;
            newSensorConfig.gageFactor = gageFactor;
            newSensorConfig.offset = offset;
            newSensorConfig.isLinear = isLinear;
            newSensorConfig.polynomialCoefficientA = polynomialCoefficientA;
            newSensorConfig.polynomialCoefficientB = polynomialCoefficientB;
            newSensorConfig.polynomialCoefficientC = polynomialCoefficientC;
            newSensorConfig.isApplyTempCorrection = isApplyTempCorrection;
            newSensorConfig.initialTemp = initialTemp;
            newSensorConfig.tempFactor = tempFactor;
            newSensorConfig.isConversionToFahrenheitEnabled = isConversionToFahrenheitEnabled;

            //these are dynamic properties set in sensor configuration at run time
            newSensorConfig.isEnabled = isEnabled;
            newSensorConfig.DateCreated = DateCreated;

            newSensorConfig.sensorIndex = sensorIndex;
            newSensorConfig._sensorsPerGage = _sensorsPerGage;
            
            return newSensorConfig;
        }

        public static string generateNewId()
        {
            // The id is built from the current time down to seconds with no year, so two sensors
            // created within the same second get the same id.
            return ("G" + DateTime.Now.ToString("MMddHHmmss"));
        }

        // removed, these fields are no longer available at the device level
        //per conversation the sensor will display the channel number not the index
        public void setOrdinalPosition(int position)
        {
        }

        public void UpdateCreationDate(string nuDate)
        {
            DateCreated = nuDate;
        }

        private void setFullPath(Xmlconfig sensorConfiguration)
        {
            FullPath = sensorConfiguration.GetPath();
        }

        private void setProperties(Xmlconfig sensorConfig)
        {
            //this used to be obvious when it called ConfigProperty set value
            sensorConfig.Settings[CFG_ID].Value = Id;
            sensorConfig.Settings[CFG_NAME].Value = Name;
            sensorConfig.Settings[CFG_DESCRIPTION].Value = Description;
            // The model and unit enums are written as names looked up by their integer value,
            // which is the form the loading constructor reads back through GetEnum.
            sensorConfig.Settings[CFG_MODEL].Value = SensorModel.Models[(int)model];
            sensorConfig.Settings[CFG_CREATION_DATE].Value = DateCreated;

            sensorConfig.Settings[CFG_TYPE].IntValue = (int)type;
            sensorConfig.Settings[CFG_MEASUREMENT].IntValue = (int)measurementType;
            sensorConfig.Settings[CFG_CONVERSION_FACTOR].DoubleValue = _conversionFactor;
            sensorConfig.Settings[CFG_INPUT_UNITS].Value = UnitType._units[(int)inputUnits];
            sensorConfig.Settings[CFG_OUTPUT_UNITS].Value = UnitType._units[(int)outputUnits];

            sensorConfig.Settings[CFG_ZERO_READING].DoubleValue = zeroReading;
            sensorConfig.Settings[CFG_OUTPUT_CALC_TYPE].Value = OutputCalculation.FromType(_outCalcType);
            sensorConfig.Settings[CFG_GAGE_FACTOR].DoubleValue = gageFactor; 
            sensorConfig.Settings[CFG_OFFSET].DoubleValue = offset;
            sensorConfig.Settings[CFG_LINEAR].BoolValue = isLinear;
            sensorConfig.Settings[CFG_POLYNOMIAL_COEFF_A].DoubleValue = polynomialCoefficientA;
            sensorConfig.Settings[CFG_POLYNOMIAL_COEFF_B].DoubleValue = polynomialCoefficientB;
            sensorConfig.Settings[CFG_POLYNOMIAL_COEFF_C].DoubleValue = polynomialCoefficientC;
            sensorConfig.Settings[CFG_APPLY_TEMP_CORRECTION].BoolValue = isApplyTempCorrection;
            sensorConfig.Settings[CFG_INITIAL_TEMP].DoubleValue= initialTemp;
            sensorConfig.Settings[CFG_TEMP_FACTOR].DoubleValue = tempFactor;
            sensorConfig.Settings[CFG_CONVERT_TEMP_TO_FAHRENHEIT].BoolValue = isConversionToFahrenheitEnabled;

            sensorConfig.Settings[CFG_SENSOR_ENABLED].BoolValue = isEnabled;
            sensorConfig.Settings[CFG_SENSOR_INDEX].IntValue = sensorIndex;

            // Sensors per gage is written only for the GAGE_49XX model; other models leave it out
            // and read back as 1.
            if (model == SensorModel.SensorModels.GAGE_49XX)
                sensorConfig.Settings[CFG_SENSORS_PER_GAGE].IntValue = _sensorsPerGage;
        }
    }
}
