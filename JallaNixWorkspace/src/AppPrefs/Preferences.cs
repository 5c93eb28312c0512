/*
 * Loads application preferences from the "preferences" section of an Xmlconfig into typed fields
 * and a name-to-value dictionary, then writes them back. The constructor reads each "preference"
 * child's name and value attributes. It routes seven known names to fields, skips "invalid", and
 * stores any other name in _genericPrefs. Callers read extras through GetPreference or
 * GetIntPreference and change them with the public SetPreference, which only updates memory.
 * Nothing reaches the file until Save clears the section and rewrites every entry, committing
 * after each one.
 */
using JallaNix.XMLConfiguration;
using System;
using System.Collections.Generic;
using NLog;

namespace JallaNix.Workspace.AppPrefs
{
	public class Preferences
	{
		private static Logger Log = LogManager.GetLogger("*");
		private static String CFG_PREFERENCES = "preferences";
		private static String CFG_PREF = "preference";
		private static String CFG_NAME = "name";
		private static String CFG_VALUE = "value";
		
		private bool _showTemperatureGage = false;
		private bool _autoIncEnabled = false;
		private String _lastComPort = "COM5";
		private String _lastHoleId = "";
		private String _lastProbeId = "";
		private String _lastProject = "";
		private String _lastSensorId = "";
		/// <summary>
		/// Kept from the constructor so the parameterless Save writes back to the same
		/// configuration.
		/// </summary>
		private Xmlconfig _myXmlConfig = null;
		/// <summary>
		/// Holds preferences that have no dedicated field, keyed by exact, case-sensitive name;
		/// values are stored untrimmed and trimmed on read.
		/// </summary>
		private Dictionary<string, string> _genericPrefs = new Dictionary<string, string>();

		public bool AutoIncEnabled
		{
			get { return _autoIncEnabled; }
			set { _autoIncEnabled = value; }
		}
		public string LastComPort
		{
			get { return _lastComPort; }
			set { _lastComPort = value; }
		}

		public string LastHoleId
		{
			get { return _lastHoleId; }
			set { _lastHoleId = value; }
		}

		public string LastProbeId
		{
			get { return _lastProbeId; }
			set { _lastProbeId = value; }
		}

		public string LastProject
		{
			get { return _lastProject; }
			set { _lastProject = value; }
		}

		public string LastSensorId
		{
			get { return _lastSensorId; }
			set { _lastSensorId = value; }
		}

		public bool ShowTemperatureGage
		{
			get { return _showTemperatureGage; }
			set { _showTemperatureGage = value; }
		}

		/// <summary>
		/// Preferences constructor
		/// </summary>
		/// <param name="unitConversionConfiguration"></param>
		public Preferences(Xmlconfig unitConversionConfiguration)
		{
			// The name is read before the switch; an ApplicationException from reading it is
			// rethrown carrying only its message.
			string prefName = "";
			_myXmlConfig = unitConversionConfiguration;
			IList<ConfigSetting> prefList = unitConversionConfiguration.Settings[CFG_PREFERENCES].GetNamedChildren(CFG_PREF);
			foreach (ConfigSetting setting in prefList)
			{
				try
				{
					prefName = setting.GetAttributeValue(CFG_NAME);
				}
				catch (ApplicationException e)
				{
					throw new ApplicationException(e.Message);
				}
				switch (prefName)
				{
					case "lastComPort":
						_lastComPort = setting.GetAttributeValue(CFG_VALUE).ToUpper(); //attempted hack for Linux to be case insensitive
						break;
					case "autoIncEnabled":
						// A value of "true" in any case, such as "TRUE", gives true; anything
						// else, including "yes" or "1", gives false.
						_autoIncEnabled = setting.GetAttributeValue(CFG_VALUE).ToLower() == Boolean.TrueString.ToLower();
						break;
					case "lastHoleId":
						_lastHoleId = setting.GetAttributeValue(CFG_VALUE);
						break;
					case "lastProject":
						_lastProject = setting.GetAttributeValue(CFG_VALUE);
						break;
					case "lastProbeId":
						_lastProbeId = setting.GetAttributeValue(CFG_VALUE);
						break;
					case "lastSensorId":
						_lastSensorId = setting.GetAttributeValue(CFG_VALUE);
						break;
					case "showTemperatureGage":
						_showTemperatureGage = setting.GetAttributeValue(CFG_VALUE).ToLower() == Boolean.TrueString.ToLower();
						break;
					case "invalid":
						break;
					default:
						// Dictionary.Add throws if two unrecognised preferences share a name,
						// which stops the constructor.
						_genericPrefs.Add(prefName, setting.GetAttributeValue(CFG_VALUE));
						break;
				}
			}
		}
        /// <summary>
        /// Trims the stored text before parsing, so " 42 " returns 42, while "4x" or a missing name
        /// returns deFault.
        /// </summary>
        public int GetIntPreference(string name, int deFault)
        {
			string strPref = null;
            int retVal;			
            if (_genericPrefs.ContainsKey(name))
            {
                strPref = _genericPrefs[name].Trim();
                try
                {
                    retVal = Int32.Parse(strPref);
                }
                catch (FormatException) {
                    retVal = deFault;
                }
            }
            else
            {
                retVal = deFault;
            }
            return retVal;
        }
		/// <summary>
		/// Returns the trimmed stored value, or deFault unchanged when the name is absent.
		/// </summary>
		public String GetPreference(String name, String deFault)
		{
			if (_genericPrefs.ContainsKey(name))
				return _genericPrefs[name].Trim();
			else
				return deFault;
		}
		public void Save()
		{
			if (_myXmlConfig != null)
			{
				Save(_myXmlConfig);
			}
		}
        public void Save(Xmlconfig configuration)
		{
			// Clearing first makes the section hold exactly what follows: the seven fixed
			// preferences, then every dictionary entry.
			configuration.Settings[CFG_PREFERENCES].RemoveChildren();
			SetPreference(configuration, "lastComPort", _lastComPort);
			SetPreference(configuration, "autoIncEnabled", _autoIncEnabled.ToString());
			SetPreference(configuration, "lastHoleId", _lastHoleId);
			SetPreference(configuration, "lastProject", _lastProject);
			SetPreference(configuration, "lastProbeId", _lastProbeId);
			SetPreference(configuration, "lastSensorId", _lastSensorId);
			SetPreference(configuration, "showTemperatureGage", _showTemperatureGage.ToString());
			foreach (KeyValuePair<string, string> kvp in _genericPrefs)
			{
				SetPreference(configuration, kvp.Key, kvp.Value);
			}
		}
		/// <summary>
		/// Adds or replaces an entry in memory only; Save must be called to persist it.
		/// </summary>
		public void SetPreference(string name, string value)
		{
			if (_genericPrefs.ContainsKey(name))
				_genericPrefs[name] = value;
			else
				_genericPrefs.Add(name, value);
		}
		/// <summary>
		/// Appends one preference element with name and value attributes and commits immediately; a
		/// commit failure is logged and not rethrown, so Save goes on to the next entry.
		/// </summary>
		private void SetPreference(Xmlconfig configuration, string name, string value)
		{
			/* we use ## because we may be saving NEW preferences */
			ConfigSetting newSetting = configuration.Settings[CFG_PREFERENCES + "/" + CFG_PREF + "##"];
			newSetting.SetAttributeValue(CFG_NAME, name);
			newSetting.SetAttributeValue(CFG_VALUE, value);
			try
			{
				configuration.Commit();

			}
			catch (Exception e)
			{
				Log.Error<Exception>("ERROR saving new child (" + name + ") in preference configuration: ", e);
			}
		}
	}
}
