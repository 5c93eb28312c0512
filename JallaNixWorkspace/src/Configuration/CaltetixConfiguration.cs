/*
 * Keeps a probe's identity fields and its two-channel calibration values (zero reading, gage
 * factor and gage offset for channels A and B), and moves them between an XML settings file, the
 * parameter string a probe reports, and a formatted per-channel command string. Loading from disk
 * goes createFromConfiguration, then the private constructor, then InitProbeParams and
 * GetSingleProbeParams; a probe built from its reported string goes through GetProbeInformation
 * instead. The two-element arrays indexed by GAGE_A and GAGE_B are shared by the public
 * properties, the parser, the command builder and SetProperties. save only works once a backing
 * Xmlconfig exists, which comes from loading a file, from saveAsNewConfiguration, or from Clone
 * copying the source's reference.
 */
using System;
using NLog;
using JallaNix.XMLConfiguration;
using JallaNix.Workspace;
using JallaNix.Workspace.Models;
using JallaNix.Workspace.Conversions;

namespace JallaNix.Workspace.Configuration
{
    /// <summary>
    /// Raised by GetProbeInformation when the reported string lacks a GT: or ZR: marker or the
    /// split point is too early; number-format failures in that parser come out as the framework's
    /// own parse exceptions instead.
    /// </summary>
    public class CaltetixConfigurationException : Exception
    {
        public CaltetixConfigurationException(string errorMessage)
            : base(errorMessage)
        {
        }
    }

    public class ProbeConfig : BaseConfigObject
    {
        //specific probe params
        private static string CFG_LAST_EDIT_DATE = "lastEdited";
        /// <summary>
        /// Setting keys read by InitProbeParams and GetSingleProbeParams and written by
        /// SetProperties; a key renamed on one side makes that value fall back to its default when
        /// files are reloaded.
        /// </summary>
        private static string CFG_MODEL_NUM = "modelNum";
        private static string CFG_SERIAL_NUM = "serialNum";
        private static string CFG_ZERO_READING_A = "zeroReadA";
        private static string CFG_ZERO_READING_B = "zeroReadB";
        private static string CFG_GAGE_FACTOR_A = "gageFactorA";
        private static string CFG_GAGE_FACTOR_B = "gageFactorB";
        private static string CFG_GAGE_OFFSET_A = "gageOffsetA";
        private static string CFG_GAGE_OFFSET_B = "gageOffsetB";
        private static string CFG_TYPE = "type";

        /// <summary>
        /// Positions in the per-channel arrays below; channel A is always slot 0 and channel B slot
        /// 1 for the properties and GenerateGageCommands.
        /// </summary>
        private static int GAGE_A = 0;
        private static int GAGE_B = 1;

        /// <summary>
        /// Sizes every per-channel array and the two-part split in GetProbeInformation.
        /// </summary>
        private static int CHANNELS = 2;
        // parsing the result from get probe parameters command

        private static string GAGE_TYPE = "GT:";
        /// <summary>
        /// Within each channel segment the parser expects the markers in the order GT:, ZR:, GF:,
        /// GO:, and reads each value as the text between one marker and the next.
        /// </summary>
        private static string ZERO_READ = "ZR:";
        private static string GAGE_FACTOR = "GF:";
        private static string GAGE_OFFSET = "GO:";

        // probe type
        private ProbeType _type = ProbeType.INVALID;

        private string _serNum;
        private string _modNum;

        // polling interval, in seconds
        private double _interval;

        // current probe sensor for probes with individual sensors
        private int _currentProbeIndex = 0;

        //only single probes now, can be enhanced in the future to work with other configurations, so keep flags as arrays
        private bool[] _isPolynomial = new bool[CHANNELS];

        // gage type
        private int[] _gageType = new int[CHANNELS];

        // zero reading 
        private double[] _zeroReading = new double[CHANNELS];

        // gage factor 
        private double[] _gageFactor = new double[CHANNELS];

        // gage offset
        private double[] _gageOffset = new double[CHANNELS];

        // last edit date
        private string _lastEdited = "";

        // US culture used for formatting number to string 
        private System.Globalization.CultureInfo _englishCulture
            = new System.Globalization.CultureInfo("en-US");

        //this is file backing of the probe configuration
        private Xmlconfig _probeConfig = null;

        /* public probe configuration constructor */
        public ProbeConfig(string id) : base(id, ConfigurationType.PROBE)
        {
        }

        // private cosntructor for initializing fields needed for probe configuration file
        private ProbeConfig(Xmlconfig probeConfig)
            : this(probeConfig.Settings[CFG_ID].Value)
        {
            // Kept so save can later rewrite the same file; InitProbeParams must run after this
            // assignment because it reads every value from it.
            _probeConfig = probeConfig;
            SetFullPath(probeConfig);

            InitProbeParams();
        }

        public int CurrentProbeIndex
        {
            set { _currentProbeIndex = value; }
            get { return _currentProbeIndex; }
        }

        /// <summary>
        /// Rebuilt on every read from the current channel A values, so property changes show up
        /// without any refresh call.
        /// </summary>
        public string GageCommandA
        {
            get
            {
                return GenerateGageCommands(true);
            }
        }

        public string GageCommandB
        {
            get
            {
                return GenerateGageCommands(false);
            }
        }

        public double GageFactorA
        {
            set { _gageFactor[GAGE_A] = value; }
            get { return _gageFactor[GAGE_A]; }
        }

        public double GageFactorB
        {
            set { _gageFactor[GAGE_B] = value; }
            get { return _gageFactor[GAGE_B]; }
        }

        public double GageOffsetA
        {
            set { _gageOffset[GAGE_A] = value; }
            get { return _gageOffset[GAGE_A]; }
        }

        public double GageOffsetB
        {
            set { _gageOffset[GAGE_B] = value; }
            get { return _gageOffset[GAGE_B]; }
        }

        public double Interval
        {
            set { _interval = value; }
            get { return _interval; }
        }

        /// <summary>
        /// True only for COMPASS probes.
        /// </summary>
        public bool IsSpiral
        {
            get {
                return (Type == ProbeType.COMPASS);
            }
        }

        /// <summary>
        /// True for both plate and digital tiltmeter types.
        /// </summary>
        public bool IsTiltmeter
        {
            get
            {
                return (Type == ProbeType.TILT_PLATE || Type == ProbeType.DIG_TILTMTR);
            }
        }

        public string LastEdited
        {
            set { _lastEdited = value; }
            get { return _lastEdited; }
        }

        public string ModelNum
        {
            set { _modNum = value; }
            get { return _modNum; }
        }

        public string SerialNumber
        {
            set { _serNum = value; }
            get { return _serNum; }
        }

        public ProbeType Type
        {
            set { _type = value; }
            get { return _type; }
        }

        public double ZeroReadingA
        {
            set { _zeroReading[GAGE_A] = value; }
            get { return _zeroReading[GAGE_A]; }
        }

        public double ZeroReadingB
        {
            set { _zeroReading[GAGE_B] = value; }
            get { return _zeroReading[GAGE_B]; }
        }

        /// <summary>
        /// Returns null, with a debug log, when the file cannot be loaded as a probe configuration;
        /// callers must check for it.
        /// </summary>
        public static ProbeConfig createFromConfiguration(string probeConfigFile)
        {
            ProbeConfig probe = null;

            Xmlconfig config = ConfigUtils.getConfiguration(probeConfigFile, PROBE_CONFIG_FILE);

            if (null == config) 
            {
                Log.Debug("ERROR: load failure due to invalid probe configuration.");
                return null;
            }
            
            probe = new ProbeConfig(config);
            return probe;
        }
        
        // will clone a lot of things, but not all
        public ProbeConfig Clone(string newId)
        {
            // Shares the same Xmlconfig object as the source whatever newId is, so saving the
            // clone rewrites the source's file; FullPath, gage types, polynomial flags and
            // CurrentProbeIndex are not copied.
            ProbeConfig newProbeConfig = new ProbeConfig(newId);

            newProbeConfig._probeConfig = this._probeConfig;
            newProbeConfig.Name = Name;
            newProbeConfig.Description = Description;
            newProbeConfig.DateCreated = DateCreated;
            newProbeConfig._lastEdited = _lastEdited;
            newProbeConfig._type = _type;
            newProbeConfig.InitProbeVars(1);

            newProbeConfig._modNum = _modNum;
            newProbeConfig._serNum = _serNum;
            newProbeConfig._interval = _interval;

            newProbeConfig.ZeroReadingA = ZeroReadingA;
            newProbeConfig.ZeroReadingB = ZeroReadingB;
            newProbeConfig.GageFactorA = GageFactorA;
            newProbeConfig.GageFactorB = GageFactorB;
            newProbeConfig.GageOffsetA = GageOffsetA;
            newProbeConfig.GageOffsetB = GageOffsetB;

            return newProbeConfig;
        }

        /// <summary>
        /// Builds an unsaved probe from the gage settings string the probe reports; throws
        /// CaltetixConfigurationException when that string cannot be parsed, and throws on a null
        /// modelNum.
        /// </summary>
        public static ProbeConfig CreateFromProbeParameters(string gageParams, string serialNum, string modelNum)
        {
            // create a new one
            ProbeConfig newProbeConfig = new ProbeConfig(GenerateNewId());

            newProbeConfig.SerialNumber = serialNum;
            newProbeConfig.ModelNum = modelNum;
            // Parsing runs before Type and DateCreated are set, so a throw here means no probe is
            // returned at all.
            newProbeConfig.GetProbeInformation(gageParams);
            newProbeConfig.DateCreated = newProbeConfig.getCurrentDate();
            
            // "6100D-" is tested before "6101D"; any model containing neither gets INVALID, and
            // once saved such a probe reloads with no model, serial or gage values read, because
            // InitProbeParams skips them for INVALID.
            if (modelNum.Contains("6100D-")) // digital probes
            {
                    newProbeConfig.Type = ProbeType.DIGITAL;
            }
           else if (modelNum.Contains("6101D")) // digital Tiltmeter
            {
               newProbeConfig.Type = ProbeType.DIG_TILTMTR;
            }
            else // analog probes
            {
                newProbeConfig.Type = ProbeType.INVALID;
            }

            return newProbeConfig;
        }



        /// <summary>
        /// A probe has no children, so deletion always reports success.
        /// </summary>
        public override bool delete(BaseConfigObject childObject)
        {
            // this is the end of the line...
            return true;
        }

        /// <summary>
        /// Month, day, hour, minute and second only, giving "PRB" plus ten digits; two ids made
        /// within the same second are equal, and the year is not part of the id.
        /// </summary>
        public static string GenerateNewId()
        {
            return ("PRB" + DateTime.Now.ToString("MMddHHmmss"));
        }

        public override string GetLabel()
        {
            return "PRB: " + Name;
        }

        public void InitializeProbe()
        {
            InitProbeVars(1);
        }

        /// <summary>
        /// Probes made by CreateFromProbeParameters have no backing file yet and only log here;
        /// they need saveAsNewConfiguration first.
        /// </summary>
        public override void save()
        {
            if (null == _probeConfig)
            {
                Log.Error("Invalid save operation.  Configuration does not exist for this probe.");
                return;
            }

            // Existing children are cleared first so SetProperties writes one fresh set of
            // settings instead of adding to the old ones.
            _probeConfig.Settings["configuration"].RemoveChildren();
            SetProperties(_probeConfig);
            try
            {
                // A write failure is only logged; the caller is not told the save failed.
                _probeConfig.Save(_probeConfig.GetPath() + _probeConfig.GetFile());
            }
            catch (Exception ex)
            {
                Log.Error("ERROR saving existing probe configuration: " + ex);
            }

        }

        // take a path only, the file name is already known
        public void saveAsNewConfiguration(string probeConfigPath)
        {

            // initialize is only so useful, we are going to create a new configuration here

            _probeConfig = ConfigUtils.createNewConfiguration(
                probeConfigPath, PROBE_CONFIG_FILE, "configuration");

            // The creation date is reset on every call, while the last-edit value is written
            // unchanged.
            DateCreated = getCurrentDate();
            SetProperties(_probeConfig);

            // FullPath follows the new file's folder so later lookups use where the probe now
            // lives.
            FullPath = _probeConfig.GetPath();

            try
            {
                _probeConfig.Save(_probeConfig.GetPath() + _probeConfig.GetFile());
            }
            catch (Exception ex)
            {
                Log.Error("ERROR saving new probe configuration: " + ex);
            }

        }

        // should really never be used, but needed anyway
        public void SetOrdinal(int position)
        {
            OrdinalPosition = position;
        }

        public void UpdateCreationDate(string nuDate)
        {
            DateCreated = nuDate;
        }

        /* internal funtion to be called at the end of the parsing, 
         * internally, logger-net command for Analog logger only for now
         */
        string GenerateGageCommands(bool isChanA)
        {
            // For example zero 1234.5, factor 0.0025 and offset 0 on channel A give
            // "G70A/L/1234.5/0.0025/0.0"; "0.0###" keeps at least one and at most four decimals,
            // rounding 0.123456 to 0.1235, and en-US forces a dot separator on any machine
            // culture.
            int chanIndex = (isChanA) ? GAGE_A : GAGE_B;

            return string.Format("G70{0}/L/{1}/{2}/{3}",
                (isChanA) ? "A" : "B",
                _zeroReading[chanIndex].ToString("0.0###", _englishCulture),
                _gageFactor[chanIndex].ToString("0.0###", _englishCulture),
                _gageOffset[chanIndex].ToString("0.0###", _englishCulture));
        }

        /// <summary>
        /// Splits the reported string at its last GT: into two channel segments, then reads gage
        /// type, zero reading, gage factor and gage offset from each into the per-channel arrays.
        /// </summary>
        private void GetProbeInformation(string gageParams) 
        {
            int currentIndex = 0;
            int equalOrdinal = 0;
            int gageAIndex = 0;
            int gageBIndex = 0;
            int probeChanIndex = 0;

            string trimmedValue = "";

            // first separate the channels, should only have 2 strings for analog loggers
            string[] initValue = new string[CHANNELS];
            // A missing GT: gives -1, and any last GT: before position 35 is also rejected, so a
            // string holding only one channel segment fails here.
            int repeatIndex = gageParams.LastIndexOf(GAGE_TYPE);

            if (repeatIndex < 35)
                throw (new CaltetixConfigurationException(
                    "Problem with probe parameters: " + gageParams));

            // The first segment is everything before the last GT:, the second is that GT: onward;
            // both are trimmed so marker positions are measured in the trimmed text.
            initValue[0] = gageParams.Substring(0, repeatIndex).Trim();
            initValue[1] = gageParams.Substring(repeatIndex).Trim();

            // parsing out the gage type, zero reading, gage factor and gage offset
            foreach (string stringBitch in initValue)
            {
                if (!stringBitch.Contains(GAGE_TYPE))
                {
                    throw (new CaltetixConfigurationException(
                        "Problem with probe parameter GT: " + stringBitch));
                }

                currentIndex = stringBitch.IndexOf(GAGE_TYPE) + GAGE_TYPE.Length;

                if (stringBitch.Contains(ZERO_READ))
                {
                    equalOrdinal = stringBitch.IndexOf(ZERO_READ);
                    trimmedValue = stringBitch.Substring(currentIndex, equalOrdinal - 1).Trim();    

                    // gage type on channel A is stored as type * 10, on channel B as type * 10 + 1
                    gageAIndex = trimmedValue.IndexOf('A');
                    // The gage type is the integer before the channel letter, so "1A" stores 10
                    // and "1B" stores 11.
                    gageBIndex = trimmedValue.IndexOf('B');

                    double zeroRead = 0;
                    double gageFac = 0;
                    double gageOff = 0;

                    // If neither letter is found the gage type stays unset, but the three numbers
                    // are still parsed into the current channel.
                    if (gageAIndex >= 0)
                    {
                        _gageType[probeChanIndex] = int.Parse(trimmedValue.Substring(0, gageAIndex)) * 10; 
                    }
                    else if (gageBIndex >= 0)
                    {
                        //gageType B
                        if (probeChanIndex == GAGE_A) probeChanIndex++;
                        _gageType[probeChanIndex] = int.Parse(trimmedValue.Substring(0, gageBIndex)) * 10 + 1;
                    }

                    // A missing GF: or GO: marker makes the computed length negative, and
                    // Substring then throws ArgumentOutOfRangeException rather than the
                    // configuration exception.
                    currentIndex = equalOrdinal + ZERO_READ.Length;

                    equalOrdinal = stringBitch.IndexOf(GAGE_FACTOR);

                    zeroRead = double.Parse(
                        stringBitch.Substring(currentIndex, equalOrdinal - currentIndex).Trim(), _englishCulture);

                    currentIndex = equalOrdinal + GAGE_FACTOR.Length;

                    equalOrdinal = stringBitch.IndexOf(GAGE_OFFSET);

                    gageFac = double.Parse(
                        stringBitch.Substring(currentIndex, equalOrdinal - currentIndex).Trim(), _englishCulture);

                    currentIndex = equalOrdinal + GAGE_OFFSET.Length;

                    gageOff = double.Parse(
                        stringBitch.Substring(currentIndex).Trim(), _englishCulture);

                    // The three values are stored only after all of them parse, so a parse failure
                    // leaves this channel's readings untouched, though its gage type may already
                    // be written.
                    _zeroReading[probeChanIndex] = zeroRead;
                    _gageFactor[probeChanIndex] = gageFac;
                    _gageOffset[probeChanIndex] = gageOff;
                }
                else
                {
                    throw (new CaltetixConfigurationException(
                        "Problem with probe parameter: " + stringBitch));
                }

                probeChanIndex++;
            }
        }
            

        // get the parameters of a single probe from the configuration

        private void GetSingleProbeParams() 
        {
            // load defaults if not set...
            ZeroReadingA = _probeConfig.Settings[CFG_ZERO_READING_A].ValueToDouble(0);
            // The argument is the fallback, so a missing gage factor becomes 1 while readings and
            // offsets become 0.
            GageFactorA = _probeConfig.Settings[CFG_GAGE_FACTOR_A].ValueToDouble(1);
            GageOffsetA = _probeConfig.Settings[CFG_GAGE_OFFSET_A].ValueToDouble(0);

            ZeroReadingB = _probeConfig.Settings[CFG_ZERO_READING_B].ValueToDouble(0);
            GageFactorB = _probeConfig.Settings[CFG_GAGE_FACTOR_B].ValueToDouble(1);
            GageOffsetB = _probeConfig.Settings[CFG_GAGE_OFFSET_B].ValueToDouble(0);

            // Model and serial are read only here, so probes of INVALID type keep them null.
            _modNum = _probeConfig.Settings[CFG_MODEL_NUM].Value;
            _serNum = _probeConfig.Settings[CFG_SERIAL_NUM].Value;
        }

        // this function parses the probe configuration file 
        // and put names, dates, last edit time and the gages parameters to the gage parameter fields 

        private void InitProbeParams()
        {
            // only single probes for now so these are false always..
            _isPolynomial[GAGE_A] = false;
            _isPolynomial[GAGE_B] = false;

            Name = _probeConfig.Settings[CFG_NAME].Value;
            Description = _probeConfig.Settings[CFG_DESCRIPTION].Value;
            DateCreated = _probeConfig.Settings[CFG_CREATION_DATE].Value;
            _lastEdited = _probeConfig.Settings[CFG_LAST_EDIT_DATE].Value;

            // The type is stored as an int; missing, unparseable or undefined values all become
            // INVALID.
            int value = _probeConfig.Settings[CFG_TYPE].ValueToInt((int)ProbeType.INVALID);

            _type = (Enum.IsDefined(typeof(ProbeType), value))
                        ? ((ProbeType)value) : ProbeType.INVALID;

            // INVALID skips GetSingleProbeParams, leaving the gage arrays at zero, so factors are
            // 0 there rather than the usual fallback of 1.
            switch (_type)
            {
                case ProbeType.ANALOG:
                case ProbeType.DIGITAL:
                case ProbeType.COMPASS:
                case ProbeType.TILT_PLATE:
                case ProbeType.DIG_TILTMTR:
                    GetSingleProbeParams();
                    break;

                case ProbeType.INVALID:
                    break;
            }
        }

        private void InitProbeVars(int count)
        {
            /* Not used at this moment */
        }

       /// <summary>
       /// FullPath is the folder of the loaded file, not the file itself.
       /// </summary>
       private void SetFullPath(Xmlconfig sensorConfiguration)
        {
            FullPath = sensorConfiguration.GetPath();
        }

        // sets the configuration properties only
        private void SetProperties(Xmlconfig sensorConfig)
        {
            // Interval and the parsed gage types are not written, so they do not survive a save
            // and reload.
            sensorConfig.Settings[CFG_ID].Value = Id;
            sensorConfig.Settings[CFG_TYPE].IntValue = (int)_type;
            sensorConfig.Settings[CFG_NAME].Value = Name;
            sensorConfig.Settings[CFG_DESCRIPTION].Value = Description;
            sensorConfig.Settings[CFG_CREATION_DATE].Value = DateCreated;
            sensorConfig.Settings[CFG_LAST_EDIT_DATE].Value = _lastEdited;

            sensorConfig.Settings[CFG_MODEL_NUM].Value = ModelNum;
            sensorConfig.Settings[CFG_SERIAL_NUM].Value = SerialNumber;
            sensorConfig.Settings[CFG_ZERO_READING_A].DoubleValue = ZeroReadingA;
            sensorConfig.Settings[CFG_ZERO_READING_B].DoubleValue = ZeroReadingB;
            sensorConfig.Settings[CFG_GAGE_FACTOR_A].DoubleValue = GageFactorA;
            sensorConfig.Settings[CFG_GAGE_FACTOR_B].DoubleValue = GageFactorB;
            sensorConfig.Settings[CFG_GAGE_OFFSET_A].DoubleValue = GageOffsetA;
            sensorConfig.Settings[CFG_GAGE_OFFSET_B].DoubleValue = GageOffsetB;
        }
    }
}
