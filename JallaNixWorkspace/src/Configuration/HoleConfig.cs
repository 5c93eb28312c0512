using JallaNix.Workspace.Conversions;
using JallaNix.Workspace.Models;
using JallaNix.XMLConfiguration;
using System;

namespace JallaNix.Workspace.Configuration
{
	/// <summary>
	/// This class holds all the fields to be saved a configuration for DataMgr
	/// </summary>
	public class HoleConfig : ProjectChildConfig
	{
		static string CFG_PROBE = "probe"; // this is an attribute
		static string CFG_INPUT_UNITS = "inputUnits";
		static string CFG_OUTPUT_UNITS = "outputUnits";
		static string CFG_INITIAL_DEPTH = "initialDepth";
		static string CFG_INCREMENT = "increment";
		static string CFG_AUTO_INC_SFX = "autoIncSuffix";
		static string CFG_TOP_ELEVATION = "topElevation";
		static string CFG_AZIMUTH_ANGLE = "azimuthAngle";
		/// <summary>
		/// input units, feet by default
		/// </summary>
		UnitType.UnitTypes _inputUnits = UnitType.UnitTypes.FEET;
		/// <summary>
		/// output units, e.g. meters or feet
		/// </summary>
		UnitType.UnitTypes _outputUnits = UnitType.UnitTypes.FEET;
		/// <summary>
		/// id of the probe defined for use in this configuration
		/// </summary>
		string _probeId = "";
		/// <summary>
		/// the depth at which readings will be taken.
		/// </summary>
		double _initialDepth = 0;
		/// <summary>
		/// how many feet to increment the sensor
		/// </summary>
		double _increment = 2;
		/// <summary>
		/// the elevation as reported by a survey
		/// </summary>
		double _topElevation = 0;
		/// <summary>
		/// the azimuth angle of the hole
		/// </summary>
		double _azimuthAngle = 0;

		/// <summary>
		/// how many times to increment
		/// </summary>
		int _autoIncSfx = 0;

		/// <summary>
		/// holds the configuration for this configuration
		/// </summary>
		Xmlconfig _holeConfig = null;

		public HoleConfig(String id) : base(id, ConfigurationType.HOLE) { }

		/// <summary>
		/// Loads an existing hole from its XML; the id setting becomes the base id and the same
		/// Xmlconfig is kept for later save().
		/// </summary>
		private HoleConfig(Xmlconfig holeConfig) : this(holeConfig.Settings[CFG_ID].Value)
		{
			_holeConfig = holeConfig;
			String strTemp = "";

			setFullPath(holeConfig);
			Name = holeConfig.Settings[CFG_NAME].Value;
			Description = holeConfig.Settings[CFG_DESCRIPTION].Value;
			DateCreated = holeConfig.Settings[CFG_CREATION_DATE].Value;
			OrdinalPosition = holeConfig.Settings[CFG_ORDINAL_POSITION].ValueToInt(0);

			_probeId = holeConfig.Settings[CFG_PROBE].GetAttributeValue("ID");

			strTemp = holeConfig.Settings[CFG_INPUT_UNITS].Value;
			// An empty units value falls back to FEET; any other text goes to UnitType.GetEnum
			// unchecked.
			_inputUnits = (strTemp == "") ? UnitType.UnitTypes.FEET : UnitType.GetEnum(strTemp);


			strTemp = holeConfig.Settings[CFG_OUTPUT_UNITS].Value;
			_outputUnits = (strTemp == "") ? UnitType.UnitTypes.FEET : UnitType.GetEnum(strTemp);

			_initialDepth = holeConfig.Settings[CFG_INITIAL_DEPTH].ValueToDouble(0.0);
			// A missing or unreadable increment loads as 1.0, while a new HoleConfig starts with
			// 2, so the default depends on how the object was made.
			_increment = holeConfig.Settings[CFG_INCREMENT].ValueToDouble(1.0);

			_topElevation = holeConfig.Settings[CFG_TOP_ELEVATION].ValueToDouble(0.0);
			_azimuthAngle = holeConfig.Settings[CFG_AZIMUTH_ANGLE].ValueToDouble(0.0);

			_autoIncSfx = holeConfig.Settings[CFG_AUTO_INC_SFX].ValueToInt(0);
		}

		public Int32 AutoIncSfx
		{
			get
			{
				return _autoIncSfx;
			}
			set
			{
				_autoIncSfx = value;
			}
		}

		public double AzimuthAngle
		{
			get
			{
				return _azimuthAngle;
			}
			set
			{
				_azimuthAngle = value;
			}
		}

		public double Increment
		{
			get
			{
				return _increment;
			}
			set
			{
				_increment = value;
			}
		}

		public double InitialDepth
		{
			get
			{
				return _initialDepth;
			}
			set
			{
				_initialDepth = value;
			}
		}

		public UnitType.UnitTypes InputUnits
		{
			get
			{
				return _inputUnits;
			}
			set
			{
				_inputUnits = value;
			}
		}

		public UnitType.UnitTypes OutputUnits
		{
			get
			{
				return _outputUnits;
			}
			set
			{
				_outputUnits = value;
			}
		}

		public String ProbeID
		{
			get
			{
				return _probeId;
			}
			set
			{
				_probeId = value;
			}
		}

		public double TopElevation
		{
			get
			{
				return _topElevation;
			}
			set
			{
				_topElevation = value;
			}
		}

		/// <summary>
		/// Returns null, after logging, when the file cannot be loaded, so callers must check the
		/// result before use.
		/// </summary>
		public static HoleConfig createFromConfiguration(String sensorConfigFile)
		{

			HoleConfig sensor = null;

			Xmlconfig sensorConfig = ConfigUtils.getConfiguration(sensorConfigFile, HOLE_CONFIG_FILE);

			if (sensorConfig == null)
			{

				Log.Debug("ERROR Sensor load failure due to invalid sensor configuration. ");

				return null;
			}

			sensor = new HoleConfig(sensorConfig);

			return sensor;
		}
		public override bool delete(BaseConfigObject childObject)
		{
			/* no children to delete for holes */
			return true;
		}
		public override string GetLabel()
		{
			return "HL: " + Name;
		}
		public override void save()
		{
			// Only a hole loaded from a file, or already saved once, has a backing Xmlconfig;
			// otherwise the save is logged and dropped.
			if (_holeConfig == null)
			{
				Log.Error("Invalid save operation.  Configuration does not exist for this sensor.");
				return;
			}

			// Clears every child under "configuration" before writing, so a setting not written by
			// setProperties does not survive a save.
			_holeConfig.Settings["configuration"].RemoveChildren();
			setProperties(_holeConfig);
			try
			{
				// Save failures are logged and swallowed, so callers get no signal that the file
				// was not written.
				_holeConfig.Save(_holeConfig.GetPath() + _holeConfig.GetFile());
			}
			catch (Exception e)
			{
				Log.Error("ERROR saving existing sensor configuration: " + e);
			}
		}
		public void saveAsNewConfiguration(String sensorConfigPath)
		{
			if (_holeConfig == null)
			{
				// The first save creates the file under sensorConfigPath; later calls rewrite the
				// file already held.
				_holeConfig = ConfigUtils.createNewConfiguration(sensorConfigPath, HOLE_CONFIG_FILE, "configuration");
			}
			else
			{
				_holeConfig.Settings["configuration"].RemoveChildren();
			}

			// The creation date is reset on every call here, unlike save(), which keeps the stored
			// date.
			DateCreated = getCurrentDate(); //overwrite the date if this is the first time or a save to a new project

			setProperties(_holeConfig);
			this.FullPath = _holeConfig.GetPath();
			try
			{
				_holeConfig.Save(_holeConfig.GetPath() + _holeConfig.GetFile());
			}
			catch (Exception e)
			{
				Log.Error("ERROR saving new sensor configuration: " + e);
			}
		}
		/// <summary>
		/// The copy has no Xmlconfig of its own until saveAsNewConfiguration is called, so it never
		/// writes this object's file. OrdinalPosition is not copied.
		/// </summary>
		public HoleConfig Clone(String newId)
		{
			HoleConfig cloneConfig = new HoleConfig(newId);
			cloneConfig._holeConfig = null;
			cloneConfig.Name = Name;
			cloneConfig.Description = Description;
			cloneConfig.DateCreated = DateCreated;
			cloneConfig._probeId = _probeId;

			cloneConfig._inputUnits = _inputUnits;
			cloneConfig._outputUnits = _outputUnits;
			cloneConfig._increment = _increment;
			cloneConfig._initialDepth = _initialDepth;
			cloneConfig._topElevation = _topElevation;
			cloneConfig._azimuthAngle = _azimuthAngle;
			cloneConfig._autoIncSfx = _autoIncSfx;

			return cloneConfig;
		}
		public static string generateNewId()
		{
			// Ids come from the clock to the second, e.g. "HL0314093005"; two calls within one
			// second give the same id, and the year is not part of it.
			return "HL" + System.DateTime.Now.ToString("MMddHHmmss");
		}
		public void setOrdinalPosition(int position)
		{ /* not currently being used */}
		public void UpdateCreationDate(String nuDate)
		{
			DateCreated = nuDate;
		}
		private void setFullPath(Xmlconfig sensorConfiguration)
		{
			FullPath = sensorConfiguration.GetPath();
		}
		private void setProperties(Xmlconfig sensorConfig)
		{
			sensorConfig.Settings[CFG_ID].Value = Id;
			sensorConfig.Settings[CFG_NAME].Value = Name;
			sensorConfig.Settings[CFG_DESCRIPTION].Value = Description;
			sensorConfig.Settings[CFG_CREATION_DATE].Value = DateCreated;
			sensorConfig.Settings[CFG_PROBE].SetAttributeValue("ID", _probeId);
			sensorConfig.Settings[CFG_ORDINAL_POSITION].IntValue = OrdinalPosition;

			// The enum value is used as an index into UnitType._units, so the enum order and that
			// array must stay in step.
			sensorConfig.Settings[CFG_INPUT_UNITS].Value = UnitType._units[(int)_inputUnits];
			sensorConfig.Settings[CFG_OUTPUT_UNITS].Value = UnitType._units[(int)_outputUnits];
			sensorConfig.Settings[CFG_INCREMENT].DoubleValue = _increment;
			sensorConfig.Settings[CFG_INITIAL_DEPTH].DoubleValue = _initialDepth;
			sensorConfig.Settings[CFG_AUTO_INC_SFX].IntValue = _autoIncSfx;
			sensorConfig.Settings[CFG_TOP_ELEVATION].DoubleValue = _topElevation;
			sensorConfig.Settings[CFG_AZIMUTH_ANGLE].DoubleValue = _azimuthAngle;
		}
	}
}
