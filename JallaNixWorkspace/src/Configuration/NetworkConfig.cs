using System.Collections.Generic;
using System;
using System.IO;
using JallaNix.XMLConfiguration;
using NLog;

namespace JallaNix.Workspace.Configuration
{
	/// <summary>
	/// Class to represent the configuration of a network group
	/// </summary>
	public class NetworkConfig : ProjectChildConfig
	{
		private static string NETWORK_CONFIG_FILE = ".net";

		private int ordinalPosition = 0;
		private string description = null;
		private string dateCreated = null;
		

		private Xmlconfig networkConfiguration = null;

		/// <summary>
		/// Lookup by id, kept alongside _orderedList; both must gain and lose the same loggers or
		/// findDataLogger and the display order disagree.
		/// </summary>
		private Dictionary<string, DataLoggerConfig> _loggerList = new Dictionary<string, DataLoggerConfig>();
		/// <summary>
		/// Display order of the loggers, rebuilt by Sort after load; 30 is only the starting
		/// capacity, the list grows past it.
		/// </summary>
		private List<DataLoggerConfig> _orderedList = new List<DataLoggerConfig>(30);

		public NetworkConfig(string id) :
			base(id, ConfigurationType.NETWORK)
		{
		}

		/// <summary>
		/// Loads a group from its parsed file; the id comes from the file before any other field is
		/// read.
		/// </summary>
		private NetworkConfig(Xmlconfig networkConfiguration):
			this( networkConfiguration.Settings[CFG_ID].Value)
		{
			
			this.networkConfiguration = networkConfiguration;
			setFullPath(networkConfiguration);
			this.Name = networkConfiguration.Settings[CFG_NAME].Value;
			this.description = networkConfiguration.Settings[CFG_DESCRIPTION].Value;
			this.dateCreated = networkConfiguration.Settings[CFG_CREATION_DATE].Value;
			this.ordinalPosition = networkConfiguration.Settings[CFG_ORDINAL_POSITION].IntValue;

			// Each dataLogger entry names a subfolder under FullPath that holds that logger's own
			// configuration.
			IList<ConfigSetting> dataLoggerList = networkConfiguration.Settings["dataLoggers"].GetNamedChildren("dataLogger");
			foreach (ConfigSetting setting in dataLoggerList)
			{
				IList<ConfigSetting> idTagList = setting.GetNamedChildren("id");
				
				//error if more than one id per dataLogger tag
				if (idTagList.Count > 1)
				{
					throw new ApplicationException("Project configuration error: cannot have more than one id field per datalogger");
				}
				// An entry with no id child throws here, since index 0 does not exist.
				string dataLoggerId = idTagList[0].Value;
				// FullPath ends with a separator, so the id is appended directly, e.g. "C:\proj\"
				// + "DL1" gives "C:\proj\DL1".
				string dataLoggerConfigPath = FullPath + dataLoggerId;
				DataLoggerConfig dlCon = DataLoggerConfig.createFromConfiguration(dataLoggerConfigPath);
				if (null != dlCon)
				{
					// A duplicate logger id in the file throws from Dictionary.Add and stops the
					// load.
					_loggerList.Add(dlCon.Id, dlCon);
					try
					{
						_orderedList.Add(dlCon);
					}
					catch (IndexOutOfRangeException e)
					{
						Log.Error("Error initializing project: " + this.Name + " - invalid logger ordinal position." + e.Message);
						_orderedList.Add(dlCon);
					}
				}
			}
			// Order depends on how DataLoggerConfig compares itself, so the file order of entries
			// does not decide display order.
			_orderedList.Sort();
		}

		//path to data logger configuration passed into the constructor
		//netConfigFilePath - should be the full path of the project folder, not including the configuration file itself.
		public static NetworkConfig createFromConfiguration( string dataLoggerConfigFile)
		{
			NetworkConfig netConfig = null;

			Xmlconfig networkConfiguration = ConfigUtils.getConfiguration(dataLoggerConfigFile, NETWORK_CONFIG_FILE);
			if(null != networkConfiguration)
			{
				netConfig = new NetworkConfig(networkConfiguration);
			}

			return netConfig;

		}

		public void setName(string name)
		{
			this.Name = name;
		}

		/// <summary>
		/// Ids are unique only per second; two groups made in the same second get the same id.
		/// </summary>
		public static string generateNewId()
		{
			string newId = "NET" + DateTime.Now.ToString("yyyyMMdd_HHmmss");
 			return newId;
		}

		public override string GetLabel()
		{
			return "NET: " + this.Name;
		}

		public string getDescription()
		{
			return this.description;
		}

		public void setDescription(string description)
		{
			this.description = description;
		}

		public override void save()
		{
			//must have a configuration file to save
			if (null == networkConfiguration)
			{
				throw new CaltetixConfigurationException("Invalid save operation.  Configuration does not exist for this network group.");
			}
			// Settings are rewritten from scratch, so any key not written by setProperties is lost
			// on save.
			networkConfiguration.Clean();

			setProperties(networkConfiguration);
			//delete all configurations be fore we save

			networkConfiguration.Settings["dataLoggers"].RemoveChildren();

			// Renumbers loggers 0..n-1 in list order so stored ordinals have no gaps after moves
			// or deletes, and re-adds each logger's id entry.
			int i = 0;
			foreach (DataLoggerConfig child in _orderedList)
			{
				child.SetOrdinal(i++);
				networkConfiguration.Settings["dataLoggers/dataLogger##"]["id"].Value = child.Id;
			}
			try
			{
				networkConfiguration.Save(networkConfiguration.GetPath() + networkConfiguration.GetFile());
			}
			catch (Exception e)
			{
				Log.Error("Error saving existing network group configuration: " + e.Message);
			}
		}

		/// <summary>
		/// Creates or reuses the file at the given folder and stamps a new creation date.
		/// </summary>
		public void saveAsNewConfiguration(string dataLoggerConfigPath)
		{
			if (null == networkConfiguration)
			{
				networkConfiguration = ConfigUtils.createNewConfiguration(dataLoggerConfigPath, NETWORK_CONFIG_FILE, "configuration");
			}
			else
			{
				// Reuses the loaded document but drops its old settings before writing the current
				// values.
				networkConfiguration.Settings["configuration"].RemoveChildren();
			}

			this.dateCreated = getCurrentDate();

			setProperties(networkConfiguration);
			//set the new path
			setFullPath(networkConfiguration);

			try
			{
				networkConfiguration.Save(networkConfiguration.GetPath() + networkConfiguration.GetFile());
			}
			catch (System.Xml.XmlException e)
			{
				Log.Debug("Error saving new network configuration: " + e.Message);
			}
		}

		private void setProperties(Xmlconfig dataLoggerConfiguration)
		{
			try
			{
				dataLoggerConfiguration.Settings[CFG_ID].Value = this._id;
				dataLoggerConfiguration.Settings[CFG_NAME].Value = this.Name;
				dataLoggerConfiguration.Settings[CFG_DESCRIPTION].Value = this.description;
				dataLoggerConfiguration.Settings[CFG_CREATION_DATE].Value = this.dateCreated;
				dataLoggerConfiguration.Settings[CFG_ORDINAL_POSITION].IntValue = this.ordinalPosition;
			}
			catch (Exception e)
			{
				Log.Debug("Error saving network properties: " + e);
			}
		}

		private void setFullPath(Xmlconfig dataLoggerConfiguration)
		{
			this.FullPath = dataLoggerConfiguration.GetPath();
		}

		/// <summary>
		/// The copy keeps description and creation date only; name, path and loggers start empty.
		/// </summary>
		public NetworkConfig copy(string newId)
		{
			NetworkConfig clone = new NetworkConfig(newId);
			clone.description = this.description;
			clone.dateCreated = this.dateCreated;
			return clone;
		}

        public string getPath()
        {
            return FullPath;
        }

        //Returns the path to the data folder for datalogger's with this network code
		public string getDataPath()
		{
			// For FullPath "C:\proj\" this gives "C:\proj\data\".
			return FullPath + "data" + Path.DirectorySeparatorChar;
		}

		//sets the display order of the list
		//0 is the first probe, otherwise, 
		public int getOrdinalPosition()
		{
			return ordinalPosition;
		}

		public void setOrdinalPosition(int ordinalPosition)
		{
			this.ordinalPosition = ordinalPosition;
		}

		public List<DataLoggerConfig> getDataLoggers()
		{
			return _orderedList;
		}

		protected void addDataLogger(string id, DataLoggerConfig dataLogger)
		{
			_loggerList.Add(id, dataLogger);
			_orderedList.Add(dataLogger);
		}

		public void addDataLogger(DataLoggerConfig dataLogger)
		{
			if ((dataLogger.Id == null) || (dataLogger.Id.Length == 0))
			{
				throw new CaltetixConfigurationException("Invalid Datalogger ID: " + dataLogger.Id);
			}
			if (_loggerList.ContainsKey(dataLogger.Id))
			{
				throw new CaltetixConfigurationException("DataLogger with ID: " + dataLogger.Id + " already exists");
			}
			dataLogger.saveAsNewConfiguration(this.FullPath + dataLogger.Id);

			_loggerList.Add(dataLogger.Id, dataLogger);
			_orderedList.Add(dataLogger);
		}

		public void moveDataLoggerUp(DataLoggerConfig projectConfig)
		{
			// Position 0 is already first, so only later loggers move.
			if (projectConfig.OrdinalPosition > 0)
			{
				int index = this._orderedList.IndexOf(projectConfig);
				//first remove the probe
				this._orderedList.Remove(projectConfig);
				//decrease its ordinal position
				int newPosition = projectConfig.OrdinalPosition - 1;
				// The list is not re-sorted here; the ordinal changes and the logger goes one place
				// earlier in the list.
				projectConfig.SetOrdinal(newPosition);
				//re-add the probe
				this._orderedList.Insert(Math.Max(0, index - 1), projectConfig);
			}
		}

		public void moveDataLoggerDown(DataLoggerConfig loggerConfig)
		{
			// Any logger passes this test, so there is no upper bound on the new ordinal.
			if (loggerConfig.OrdinalPosition >= 0)
			{
				try
				{
					int index = this._orderedList.IndexOf(loggerConfig);
					//first remove the probe
					this._orderedList.Remove(loggerConfig);
	
					//store the new position
					int newPosition = loggerConfig.OrdinalPosition + 1;
					//increase its ordinal position
					loggerConfig.SetOrdinal(newPosition);
					//re-add the probe
					this._orderedList.Insert(Math.Min(index + 1, this._orderedList.Count), loggerConfig);
				}
				catch (IndexOutOfRangeException)
				{
					//if we can't get a higher ordinal for the logger, push it back on the list
					this._orderedList.Add(loggerConfig);
				}
			}
		}

		/// <summary>
		/// Always returns true, even when the type is wrong or saving fails; callers cannot tell
		/// from the result.
		/// </summary>
		public override bool delete(BaseConfigObject childObject)
		{
			switch (childObject.ConfigType)
			{
				case ConfigurationType.DATA_LOGGER:
					try
					{
						DataLoggerConfig childProject = (DataLoggerConfig)childObject;
						this._loggerList.Remove(childProject.Id);
						_orderedList.Remove(childProject);
						// Saves straight away so the file matches the in-memory lists after
						// removal.
						this.save();
					}
					catch (CaltetixConfigurationException e)
					{
						Log.Error("Project delete failed: " + e.Message);
					}
					break;
				default:
					Log.Error("Node delete failed: wrong object type: " + childObject.GetType().Name);
					break;
			}

			return true;
		}

		public DataLoggerConfig findDataLogger(string loggerID)
		{
			if (this._loggerList.ContainsKey(loggerID))
				return this._loggerList[loggerID];
			else
				return null;
		}
	}
}
