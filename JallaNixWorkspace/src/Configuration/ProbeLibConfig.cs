/*
 * Loads, edits and writes back a probe library: a header of id, name, description, creation date
 * and a current flag, plus a list of probe entries whose own files sit in folders named by probe
 * id under the library path. Probes are held twice, in a hashtable keyed by id for lookups and in
 * an array whose index is each probe's ordinal position; adding, deleting and moving update both
 * and the ordinals. A library comes either from an existing configuration through
 * createFromConfiguration, or from memory given a file by saveAsNewConfiguration, and save
 * rewrites the whole entry list in array order.
 */
using System;
using System.Collections;
using JallaNix.XMLConfiguration;

namespace JallaNix.Workspace.Configuration
{
	public class ProbeLibConfig : BaseConfigObject, IEquatable<ProbeLibConfig>
	{
        private static string CFG_CURRENT = "isCurrent";

        private Xmlconfig _prbLibConfiguration = null;

		private Boolean _isCurrent = false;
		/// <summary>
		/// Keyed by probe Id; also keeps a probe that could not be given a slot in _orderedList
		/// during loading.
		/// </summary>
		private Hashtable _probes = new Hashtable();

		/// <summary>
		/// Slot i holds the probe whose ordinal is i; null for a library built from an id until the
		/// Probes getter creates an empty array, and after loading a slot stays null where a listed
		/// probe could not be read.
		/// </summary>
		private ProbeConfig[] _orderedList = null;

        public ProbeLibConfig(string id)
            : base(id, ConfigurationType.PROB_LIB)
        {
            // Only the empty string triggers the generated id, prblib_ followed by a
            // yyyyMMdd_HHmmss timestamp; a null id is kept as it is.
            if (String.Empty == id)
            {
                Id = "prblib_" + DateTime.Now.ToString("yyyyMMdd_HHmmss");
            }
        }


		public ProbeLibConfig(string id, String name, String description, String fullPath, bool isCurrent) : this(id)
		{
			Name = name;
			Description = description;
			// A backslash is appended when missing because probe folders are found by plain
			// concatenation of FullPath and probe id.
			FullPath = fullPath.EndsWith("\\") ? fullPath : fullPath + "\\";
			_isCurrent = isCurrent;
		}

		public ProbeLibConfig(Xmlconfig prblibConfiguration)
			: this(prblibConfiguration.Settings[CFG_ID].Value)
		{
			string path = "";
			_prbLibConfiguration = prblibConfiguration;
			path = prblibConfiguration.GetPath();
			FullPath = path.EndsWith("\\") ? path : path + "\\";
			Name = prblibConfiguration.Settings[CFG_NAME].Value;
			Description = prblibConfiguration.Settings[CFG_DESCRIPTION].Value;
			DateCreated = prblibConfiguration.Settings[CFG_CREATION_DATE].Value;
			_isCurrent = prblibConfiguration.Settings[CFG_CURRENT].BoolValue;

			var probeList = prblibConfiguration.Settings["probes"].GetNamedChildren("probe");
			// One slot per listed entry, so an ordinal at or beyond the entry count cannot be
			// placed.
			_orderedList = new ProbeConfig[probeList.Count];
			foreach (ConfigSetting setting in probeList)
			{
				string probeConfigPath = ConfigUtils.GetConfigString(setting, "path");
				if (null != FullPath)
				{
					// Stored paths are relative (save and AddProbe write the probe id), so they
					// are resolved against the library folder here.
					probeConfigPath = FullPath + probeConfigPath;
				}
				ProbeConfig probe = ProbeConfig.createFromConfiguration(probeConfigPath);

				if (null != probe)
				{
					_probes.Add(probe.Id, probe);
					try
					{
						FillProbeList(probe);
					}
					catch (IndexOutOfRangeException e)
					{
						// The probe stays in _probes but has no array slot, so it can be found by
						// id yet is not listed by Probes or written by save.
						Log.Error("Error initializing Probe Library: " + Name + " - invalid probe ordinal position." + e.Message);
						continue;
					}
				}
			}
		}

		/// <summary>
		/// Places a probe at its stored ordinal or, when that slot is taken, at the next free one,
		/// then rewrites the ordinal to the slot used. With three slots and stored ordinals 0, 0,
		/// 1: the first goes to 0, the second finds 0 taken and goes to 1, the third finds 1 taken
		/// and goes to 2. An ordinal past the last free slot, or a negative one, throws
		/// IndexOutOfRangeException back to the constructor.
		/// </summary>
		private void FillProbeList(ProbeConfig probe)
		{
			int listPos = probe.OrdinalPosition;
			while (_orderedList[listPos++] != null)
			{
				//skip the occupied entries up to the first free list entry
			}
			//at this point, the list pos is one element higher than it needs 
			//to be.  Decrement for use as index
			--listPos;

			_orderedList[listPos] = probe;
			//reassign the ordinal position, in case it is wrong
			probe.SetOrdinal(listPos);
		}

        //add more attributes if using this method
		public Boolean Equals(ProbeLibConfig other)
		{
			// Probe contents are not compared, only array lengths, which count empty slots too.
			if (this.Name == other.Name && this.Id == other.Id && this.Probes.Length.Equals(other.Probes.Length))
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		public Boolean ContainsProbe(String id)
		{
			if (_probes.ContainsKey(id))
				return true;
			else
				return false;
		}

		public ProbeConfig GetProbe(String id)
		{
			// Null and empty ids return null before the lookup, since Hashtable.ContainsKey throws
			// on a null key.
			if ((id == null) || (id == ""))
				return null;
			if (!_probes.ContainsKey(id))
				return null;
			else
				return (ProbeConfig)_probes[id];
		}
		
		public String GetProbeId(String name)
		{
			// Searches in ordinal order and returns the first name match; an empty string means no
			// match.
			foreach (ProbeConfig probe in _orderedList)
				if (probe.Name == name)
					return probe.Id;
			return "";
		}

        public ProbeConfig GetProbeWithSerialNum(String serNum)
        {
            foreach (ProbeConfig probe in _orderedList)
                if (probe.SerialNumber == serNum)
                    return probe;
            return null;
        }

		public String GetProbeName(String id)
		{
			if (!_probes.ContainsKey(id))
				return "";
			return ((ProbeConfig)_probes[id]).Name;
		}
		
		public void UpdateParams(String name, String description)
		{
			Name = name;
			Description = description;
		}

		public override string GetLabel()
		{
			return Name != null ? Name : Description;
		}

		public override bool delete(BaseConfigObject childObject)
		{
			// Only a child whose runtime type passes this check against ProbeConfig is removed;
			// anything else is logged and reported as false.
			if(childObject.GetType().IsAssignableFrom(typeof(ProbeConfig)))
			{
				try
				{
					ProbeConfig childProbe = (ProbeConfig)childObject;
					this._probes.Remove(childProbe.Id);
					// Clearing the slot by ordinal relies on the probe's ordinal matching its
					// array index.
					_orderedList[childProbe.OrdinalPosition] = null;
					
					//pack the ordered list - this is what we are saving	
					ProbeConfig[] tmpList = new ProbeConfig[_probes.Count];
					// Copies the remaining probes down and renumbers them from 0; deleting B from
					// [A, B, C] gives [A, C] with ordinals 0 and 1.
					for (int i = 0, cnt=0; i < _orderedList.Length; i++)
					{
						if (null != _orderedList[i])
						{
							tmpList[cnt] = _orderedList[i];
							tmpList[cnt].SetOrdinal(cnt++);
						}
					}
					_orderedList = tmpList;

					// A failed save yields false, though the probe is already gone from memory.
					this.save();
				}
				catch (CaltetixConfigurationException e)
				{
					Log.Error("Probe Library delete failed: " + e.Message);
					return false;
				}
			}
			else
			{
				Log.Error("Probe Library delete failed: wrong object type: " + childObject.GetType().Name);
				return false;
			}

			return true;
		}

		public static ProbeLibConfig createFromConfiguration(string probeLibConfigPath)
		{
			ProbeLibConfig prblibConfig = null;

			Xmlconfig prblibConfiguration = ConfigUtils.getConfiguration(probeLibConfigPath, PROBE_LIB_CONFIG_FILE);
			if (null != prblibConfiguration)
			{
				prblibConfig = new ProbeLibConfig(prblibConfiguration);
			}

			return prblibConfig;
		}

		public Boolean IsCurrent
		{
			get { return this._isCurrent; }
			set { this._isCurrent = value; }
		}

		public ProbeConfig[] Probes
		{
			get
			{
				// A never-loaded library thus reports zero probes instead of null.
				if (null == _orderedList)
					_orderedList = new ProbeConfig[0];
				return _orderedList;
			}
		}

		public override void save()
		{
			//must have a configuration file to save
			if (null == _prbLibConfiguration)
			{
				throw new CaltetixConfigurationException("Invalid save operation.  Configuration does not exist for this probe library.");
			}
			// We're re-writing all channels, so start clean
			_prbLibConfiguration.Clean();
			setProperties(_prbLibConfiguration);

			int i = 0;
			// All entries are removed and rebuilt from the array, so the file order follows the
			// ordinals.
			_prbLibConfiguration.Settings["probes"].RemoveChildren();
			if (null != _orderedList)
			{
				foreach (ProbeConfig child in _orderedList)
				{
					if (null != child)
					{
						// Each probe gets a new probes/probe## entry; id and path both store the
						// probe id, which the loading constructor resolves against FullPath.
						var settings = _prbLibConfiguration.Settings["probes/probe##"];
						settings["id"].Value = child.Id;
						settings["path"].Value = child.Id;
						try
						{
							// Commit it to the configuration, so can later pull it back as a ConfigSetting...
							_prbLibConfiguration.Commit();

						}
						catch (Exception e)
						{
							Log.Error("ERROR saving new child in probe library configuration: ", e);
							// A probe whose commit fails is skipped: its ordinal is not renumbered
							// and its own file is not saved.
							continue;
						}
						// Ordinals count only committed probes, so empty slots and skipped probes
						// leave no gaps.
						child.SetOrdinal(i++);

						//save children explicitly here
						child.save();
					}
				}
			}
			try
			{
				_prbLibConfiguration.Save(_prbLibConfiguration.GetPath() + _prbLibConfiguration.GetFile());
			}
			catch (CaltetixConfigurationException)
			{
				//ignore file exists - it's fine, we already know it's there.
			}
		}

		public void AddProbe(ProbeConfig probe)
		{
			// Checks run as non-empty id, unique id, non-empty name, then a name unique among
			// loaded probes by exact match; any failure throws before anything is written.
			if ((probe.Id == null) || (probe.Id.Length == 0))
			{
				throw new CaltetixConfigurationException("Invalid Probe ID!");
			}
			if (_probes.ContainsKey(probe.Id))
			{
				throw new CaltetixConfigurationException("Probe with this ID already exists");
			}
			if (string.IsNullOrEmpty(probe.Name))
			{
				throw new CaltetixConfigurationException("Probe must have a name");
			}
			foreach (ProbeConfig chkProbe in _probes.Values)
			{
				if (chkProbe.Name.Equals(probe.Name))
				{
					throw new CaltetixConfigurationException("Probe with Name: " + probe.Name + " already exists");
				}
			}

			// The probe's own file goes to a folder named by its id, matching the relative path
			// recorded below.
			probe.saveAsNewConfiguration(FullPath + probe.Id);

            _probes.Add(probe.Id, probe);

            // Grows the array by one and appends; with three probes the new one lands at index 3
            // and gets ordinal 3.
            ProbeConfig[] tmpList = new ProbeConfig[_orderedList.Length + 1];
            int i = 0;
            for (; i < _orderedList.Length; i++)
                tmpList[i] = _orderedList[i];
            tmpList[i] = probe;

			_orderedList = tmpList;

			probe.SetOrdinal(i);

			// The entry is committed, but this method does not call Save on the library file.
			var settings = _prbLibConfiguration.Settings["probes/probe##"];
			settings["id"].Value = probe.Id;
			settings["path"].Value = probe.Id;
			settings["isOpen"].BoolValue = false;
			try
			{
				// Commit it to the configuration, so can later pull it back as a ConfigSetting...
				_prbLibConfiguration.Commit();

			}
			catch (Exception e)
			{
				Log.Error("ERROR saving new Probe in Probe Library configuration: ", e);
			}
		}
		
		public void saveAsNewConfiguration(string prbLibConfigPath)
		{
			// Reuses the existing configuration after clearing its configuration section,
			// otherwise creates one at the given path; probe entries are not written here.
			if (null == _prbLibConfiguration)
			{
				_prbLibConfiguration = ConfigUtils.createNewConfiguration(prbLibConfigPath, PROBE_LIB_CONFIG_FILE, "configuration");
			}
			else
			{
				_prbLibConfiguration.Settings["configuration"].RemoveChildren();
			}

			DateCreated = getCurrentDate();
			setProperties(_prbLibConfiguration);

			try
			{
				_prbLibConfiguration.Save(_prbLibConfiguration.GetPath() + _prbLibConfiguration.GetFile());
			}
			catch (CaltetixConfigurationException e)
			{
				Log.Error("Error saving new probe configuration: " + e.Message);
			}
		}

		private void setProperties(Xmlconfig workspaceConfiguration)
		{
			workspaceConfiguration.Settings[CFG_ID].Value = Id;
			workspaceConfiguration.Settings[CFG_NAME].Value = Name;
			workspaceConfiguration.Settings[CFG_DESCRIPTION].Value = Description;
			workspaceConfiguration.Settings[CFG_CURRENT].BoolValue = _isCurrent;
			workspaceConfiguration.Settings[CFG_CREATION_DATE].Value = DateCreated;
		}

		public void moveProbeUp(ProbeConfig projectConfig)
		{
			// Swaps with the previous slot and updates both ordinals; a probe at ordinal 2 trades
			// places with slot 1, and at ordinal 0 nothing changes.
			if (projectConfig.OrdinalPosition > 0)
			{
				//switch the probes
				int switchPos = projectConfig.OrdinalPosition - 1;
				_orderedList[projectConfig.OrdinalPosition] = _orderedList[switchPos];
				_orderedList[projectConfig.OrdinalPosition].SetOrdinal(projectConfig.OrdinalPosition);

				_orderedList[switchPos] = projectConfig;
				projectConfig.SetOrdinal(switchPos);
			}
		}

		public void moveProbeDown(ProbeConfig projectConfig)
		{
			if (projectConfig.OrdinalPosition >= 0)
			{
				try
				{
					//switch the probes
					int switchPos = projectConfig.OrdinalPosition + 1;
					// At the last slot this read of switchPos throws before any write, so the
					// catch leaves the order unchanged.
					_orderedList[projectConfig.OrdinalPosition] = _orderedList[switchPos];
					_orderedList[projectConfig.OrdinalPosition].SetOrdinal(projectConfig.OrdinalPosition);

					_orderedList[switchPos] = projectConfig;
					projectConfig.SetOrdinal(switchPos);
				}
				catch (IndexOutOfRangeException)
				{
					//catch exception if the probe can't go down in the order.
				}
			}
		} 
	}
}
