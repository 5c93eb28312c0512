/*
 * Loads and saves one modem's settings, along with its list of string configurations, through an
 * Xmlconfig object that backs it. createFromConfiguration reads the modem file through the private
 * constructor, which fills the fields and loads each listed string from its own file under
 * FullPath. save, AddString and saveAsNewConfiguration write the in-memory state back into that
 * backing object and to disk. save throws until the backing object exists, so either
 * createFromConfiguration or saveAsNewConfiguration must come first.
 */
using System;
using System.Collections.Generic;
using JallaNix.XMLConfiguration;
using NLog;

namespace JallaNix.Workspace.Configuration
{
  /// <summary>
  /// Pivot class containing the Modem IPI configuration settings
  /// </summary>
  public class ModemConfig : ProjectChildConfig
  {
    /// <summary>
    /// File name given to ConfigUtils, joined with a folder path, both when reading and when
    /// creating the modem configuration.
    /// </summary>
    private static string MODEM_CONFIG_FILE = ".modem";
    private static string CFG_STRINGS = "ipiStrings";
    private static string CFG_COM_PORT = "comPort";
    private static string CFG_MODEM_SERIAL_NUMBER = "modemSerialNumber";

    private string _modemSerialNumber;
    private string _model = "8020-70";

    private int _comPort = -1;
    private List<AddressableStringConfig> _stringList = new List<AddressableStringConfig>();

    private Xmlconfig _modemConfiguration = null;

    /// <summary>Modem configuration constructor</summary>
    /// <param name="id">unique Modem identifier</param>
    public ModemConfig(string id)
        : base(id, ConfigurationType.MODEM)
    {
    }

    /// <summary>
    /// Reads the id first so it can chain to the public constructor, then copies the stored
    /// settings into the fields.
    /// </summary>
    private ModemConfig(Xmlconfig modemConfiguration)
        : this(modemConfiguration.Settings[BaseConfigObject.CFG_ID].Value)
    {
      _modemConfiguration = modemConfiguration;

      FullPath = modemConfiguration.GetPath();
      Name = modemConfiguration.Settings[BaseConfigObject.CFG_NAME].Value;
      Description = modemConfiguration.Settings[BaseConfigObject.CFG_DESCRIPTION].Value;

      _model = modemConfiguration.Settings[BaseConfigObject.CFG_MODEL].Value;

      DateCreated = modemConfiguration.Settings[BaseConfigObject.CFG_CREATION_DATE].Value;

      _comPort = modemConfiguration.Settings[CFG_COM_PORT].ValueToInt(9600);
      OrdinalPosition = modemConfiguration.Settings[BaseConfigObject.CFG_ORDINAL_POSITION].ValueToInt(0);
      List<ConfigSetting> _stringsConfig = modemConfiguration.Settings[CFG_STRINGS].GetNamedChildren("ipiString");

      foreach (ConfigSetting _stringConfig in _stringsConfig)
      {
        string _id = ConfigUtils.GetConfigString(_stringConfig, "id");
        // Each string lives in its own file, named by the modem folder path plus the string id.
        string _stringConfigFile = FullPath + _id;

        AddressableStringConfig _ipiString = AddressableStringConfig.createFromConfiguration(_stringConfigFile);
        // Strings whose file fails to load come back as null and are left out without an error.
        if (_ipiString != null)
          this._stringList.Add(_ipiString);
      }

      //if more strings exist than allowed, truncate the list.
      //this allows projects created with a current version display strings created with the beta version
      if (_stringList.Count > ModemConfig.MaxStringCount)
      {
        // With 8 strings loaded, RemoveRange(6, 2) keeps the first six in file order and drops the
        // last two.
        _stringList.RemoveRange(ModemConfig.MaxStringCount, (_stringList.Count - ModemConfig.MaxStringCount));
      }
    }

    /// <summary>
    /// Copies the in-memory values into the configuration settings. Any exception is logged and
    /// swallowed, so callers carry on even if some fields were not written.
    /// </summary>
    private void SetProperties(Xmlconfig modemConfiguration)
    {
      try
      {
        modemConfiguration.Settings[BaseConfigObject.CFG_ID].Value = Id;
        modemConfiguration.Settings[BaseConfigObject.CFG_NAME].Value = Name;
        modemConfiguration.Settings[BaseConfigObject.CFG_DESCRIPTION].Value = Description;
        modemConfiguration.Settings[BaseConfigObject.CFG_MODEL].Value = _model;
        modemConfiguration.Settings[BaseConfigObject.CFG_CREATION_DATE].Value = DateCreated;
        modemConfiguration.Settings[CFG_COM_PORT].IntValue = _comPort;
        modemConfiguration.Settings[CFG_MODEM_SERIAL_NUMBER].Value = _modemSerialNumber;
      }
      catch (Exception e)
      {
        Log.Error("Error saving logger properties: ", e);
      }
    }

    public int ComPort
    {
      get { return _comPort; }
      set { _comPort = value; }
    }

    /// <summary>
    /// Fixed cap of six. It is applied only when loading; AddString does not check it.
    /// </summary>
    public static int MaxStringCount
    {
      get { return 6; }
    }

    public string Model
    {
      get { return _model; }
      set { _model = value; }
    }

    /// <summary>
    /// There is no setter. SetProperties writes the value and Copy carries it over, but the loading
    /// constructor does not read it back.
    /// </summary>
    public string ModemSerialNumber
    {
      get { return _modemSerialNumber; }
    }

    public List<AddressableStringConfig> StringList
    {
      get { return _stringList; }
      set { _stringList = value; }
    }

    public void AddString(AddressableStringConfig sensor, bool resetList)
    {
      // Clears both the in-memory list and the ipiStrings entries in the configuration, so the new
      // string becomes the only one.
      if (resetList)
      {
        _stringList.Clear();
        _modemConfiguration.Settings["ipiStrings"].RemoveChildren();
      }

      AddString(sensor);
    }

    public void AddString(AddressableStringConfig sensor)
    {
      // Rejects a null or empty id before anything is written, because that id also names the
      // string's file.
      if (sensor.Id == null || sensor.Id.Length == 0)
        throw new Exception("Invalid string ID: " + sensor.Id);

      // The string's file is written before the modem entry is added. If Commit fails below, the
      // file and the list entry stay in place and the error is only logged.
      sensor.saveAsNewConfiguration(FullPath + sensor.Id);

      this._stringList.Add(sensor);

      ConfigSetting config = _modemConfiguration.Settings["ipiStrings/ipiString##"];
      config["id"].Value = sensor.Id;

      try
      {
        this._modemConfiguration.Commit();
      }
      catch (Exception ex)
      {
        Log.Error("ERROR saving new String in Modem configuration: ", ex);
      }
    }

    public void AddString(string id, AddressableStringConfig sensor)
    {
      // Adds to the in-memory list only. Nothing goes into the configuration or to disk until save
      // runs.
      this._stringList.Add(sensor);
    }

    /// <summary>
    /// Creates a copy of the Modem configuration and saves only in memory.
    /// </summary>
    public ModemConfig Copy(string newId)
    {
      // The copy gets no strings, no Name and no backing configuration, so save on it throws until
      // saveAsNewConfiguration is called.
      ModemConfig modem = new ModemConfig(newId);
      modem._model = this._model;
      modem.Description = this.Description;
      modem.DateCreated = this.DateCreated;
      modem._comPort = this._comPort;
      modem._modemSerialNumber = this._modemSerialNumber;

      return modem;
    }

    public static ModemConfig createFromConfiguration(string modemConfigFile)
    {
      ModemConfig modem = null;
      Xmlconfig _modemConfig = ConfigUtils.getConfiguration(modemConfigFile, MODEM_CONFIG_FILE);
      if (null != _modemConfig)
      {
        modem = new ModemConfig(_modemConfig);
       // A missing file gives null, and so does a loaded file with an empty model.
       if ((modem.Model) == "") return null;
      }
      return modem;
    }

    public override bool delete(BaseConfigObject childObject)
    {
      // If this check fails, or save throws CaltetixConfigurationException, the method returns
      // false. A string not found in the list still triggers save and returns true.
      if (childObject.GetType().IsAssignableFrom(typeof(AddressableStringConfig)))
      {
        try
        {
          AddressableStringConfig sensor = (AddressableStringConfig)childObject;
          this._stringList.Remove(sensor);
          save();
        }
        catch (CaltetixConfigurationException geoEx)
        {
          Log.Error("String delete failed: " + geoEx.Message);
          return false;
        }
      }
      else
      {
        Log.Error("String delete failed: wrong object type: " + childObject.GetType().Name);
        return false;
      }

      return true;
    }

    public static string generateNewId()
    {
      // Ten digits of local month, day, hour, minute and second, so two calls in the same second
      // give the same id.
      return "MD" + DateTime.Now.ToString("MMddHHmmss");
    }

    public override string GetLabel()
    {
      // Gives model and name, for example "8020-70: Pump A". ToString gives only the id.
      return (this.Model + ": " + Name);
    }

    public AddressableStringConfig GetIpiString(int sensorIndex)
    {
      // An index past the end returns null. A negative index still reaches the list indexer, which
      // throws ArgumentOutOfRangeException.
      if (_stringList.Count > sensorIndex)
        return this._stringList[sensorIndex];
      else
        return null;
    }

    public override void save()
    {
      if (null == _modemConfiguration)
      {
        throw new CaltetixConfigurationException("Invalid save operation.  Configuration does not exist for this Modem.");
      }

      this._modemConfiguration.Clean();

      this.SetProperties(this._modemConfiguration);

      // The ipiStrings entries are rebuilt from the current list, so strings removed from the list
      // also leave the file.
      this._modemConfiguration.Settings["ipiStrings"].RemoveChildren();
      foreach (AddressableStringConfig _stringCfg in this._stringList)
      {
        if (_stringCfg != null)
        {
          ConfigSetting config = _modemConfiguration.Settings["ipiStrings/ipiString##"];
          config["id"].Value = _stringCfg.Id;

          try
          {
            this._modemConfiguration.Commit();
          }
          catch (Exception ex)
          {
            Log.Error("ERROR saving new child in modem configuration: ", ex);
            // If Commit fails, that string's own save is skipped while the remaining strings are
            // still processed.
            continue;
          }
          // Each string writes its own file after its entry has been committed.
          _stringCfg.save();
        }
      }

      try
      {
        // Only CaltetixConfigurationException is logged here; other exceptions reach the caller.
        this._modemConfiguration.Save(this._modemConfiguration.GetPath() + this._modemConfiguration.GetFile());
      }
      catch (CaltetixConfigurationException ex)
      {
        Log.Error("Error saving existing Modem configuration: " + ex);
      }
    }

    public void saveAsNewConfiguration(string modemConfigPath)
    {
      if (null == this._modemConfiguration)
      {
        this._modemConfiguration = ConfigUtils.createNewConfiguration(modemConfigPath, MODEM_CONFIG_FILE,"configuration");
      }
      else
      {
        // An existing backing configuration is reused after its children are cleared, so settings
        // left from an earlier save do not remain.
        this._modemConfiguration.Settings["configuration"].RemoveChildren();
      }

      this.DateCreated = getCurrentDate();

      SetProperties(this._modemConfiguration);

      // FullPath is updated to the new folder so that AddString later writes string files beside
      // the modem file.
      this.FullPath = this._modemConfiguration.GetPath();

      //Save the modem configuration file BUT DO NOT SAVE CHILDREN (IPI Strings).  They will be saved individually
      //as new sensors are configured.
      try
      {
        this._modemConfiguration.Save(this._modemConfiguration.GetPath() + this._modemConfiguration.GetFile());
      }
      catch (Exception ex)
      {
        Log.Error("Error saving new Modem configuration: " + ex);
      }
    }

    /// <summary>Provide a text representation of the Modem</summary>
    /// <returns>Modem identifier</returns>
    public override string ToString()
    {
      return (this.Id);
    }
  }
}
