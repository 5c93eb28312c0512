using System;
using System.Collections.Generic;
using System.Linq;
using JallaNix.XMLConfiguration;
using NLog;
using System.Reflection;
using System.Threading;
using System.IO;

namespace JallaNix.Workspace.Configuration
{
	public class ConfigUtils
	{
		private static Logger Log = LogManager.GetLogger("*");
		
		/// <summary>
		/// retrieves the fully initialized configuration object from the path and file name
		/// </summary>
		/// <param name="basePath"></param>
		/// <param name="fileName"></param>
		/// <returns>
		/// Xmlconfig
		/// </returns>
		public static Xmlconfig getConfiguration(String basePath, String fileName)
		{
			Xmlconfig configGroup = null;
			// A trailing backslash is added so the file name joins onto the folder, e.g. "C:\data"
			// + "hole.xml" gives "C:\data\hole.xml".
			if (!basePath.EndsWith("\\"))
				basePath += "\\";

			try
			{
				configGroup = new Xmlconfig(basePath + fileName, false);
			}
			catch (System.Exception origEx)
			{
				Log.Error("Error loading configuration from file: " + basePath + fileName + ": " + origEx.Message);
				configGroup = null;
			}

			return configGroup;
		}
		public static Xmlconfig createNewConfiguration(String basePath, String fileName, String rootElement)
		{
			Xmlconfig retVal = null;
			if (!basePath.EndsWith("\\"))
				basePath += "\\";

			// On failure the empty Xmlconfig built so far is still returned, not null, so callers
			// cannot tell success from the result alone.
			try
			{
				retVal = new Xmlconfig();
				if (!Directory.Exists(basePath))
				{
					Directory.CreateDirectory(basePath);
				}

				retVal.NewXml(rootElement);
				retVal.Save(basePath + fileName);
			}
			catch (Exception e)
			{
				Log.Error("Error creating new configuration: " + e.Message);
			}
			return retVal;
		}
		public static String GetConfigString(ConfigSetting settings, String param)
		{
			IList<ConfigSetting> paramConfigs = settings.GetNamedChildren(param);
			// More than one entry with this name throws; with none, paramConfigs[0] throws an
			// index error instead of using a default.
			if (paramConfigs.Count > 1) throw new System.ApplicationException(settings.Name + " Configuration Error: cannot have more than one " + param + " field per configuration!");
			return paramConfigs[0].Value;
		}
		public static double GetConfigDouble(ConfigSetting settings, String param, double defaultVal)
		{
			IList<ConfigSetting> paramConfigs = settings.GetNamedChildren(param);
			if (paramConfigs.Count > 1) throw new System.ApplicationException(settings.Name + " Configuration Error: cannot have more than one " + param + " field per configuration!");
			double val;
			try
			{
				val = paramConfigs.Count > 0 ? paramConfigs[0].DoubleValue : defaultVal;
			}
			catch (FormatException)
			{
				val = defaultVal;
			}
			return val;
		}
		public static int GetConfigInteger(ConfigSetting settings, String param, int defaultVal)
		{
			IList<ConfigSetting> paramConfigs = settings.GetNamedChildren(param);
			if (paramConfigs.Count > 1) throw new System.ApplicationException(settings.Name + " Configuration Error: cannot have more than one " + param + " field per configuration!");
			int val;
			try
			{
				val = paramConfigs.Count > 0 ? paramConfigs[0].IntValue : defaultVal;
			}
			catch (FormatException)
			{
				val = defaultVal;
			}
			return val;
		}
		public static Boolean GetConfigBoolean(ConfigSetting settings, String param, Boolean defaultVal)
		{
			IList<ConfigSetting> paramConfigs = settings.GetNamedChildren(param);
			if (paramConfigs.Count > 1) throw new System.ApplicationException(settings.Name + " Configuration Error: cannot have more than one " + param + " field per configuration!");
			Boolean val;
			try
			{
				val = paramConfigs.Count > 0 ? paramConfigs[0].BoolValue : defaultVal;
			}
			catch (FormatException)
			{
				val = defaultVal;
			}
			return val;
		}
		
		/// <summary>
		/// returns a listing of all of the TYPES of the fields in the class (static, literal fields)
		/// NOTE: no instance of the class is created to return these values
		/// </summary>
		/// <returns></returns>

		public static List<T> getEnumValues<T>() where T : new()
		{
			Type _type = typeof(T);
			List<T> vals = new List<T>();

			// Only const (literal) fields are read, so the static value is taken without making an
			// instance.
			var fields = from field in _type.GetFields() where field.IsLiteral select field;

			foreach (FieldInfo field in fields)
			{
				Object val = field.GetValue(_type);
				vals.Add((T)val);
			}

			return vals;
		}

		/// <summary>
		/// tests if the value argument is a valid number
		/// </summary>
		/// <param name="val"></param>
		/// <returns></returns>
		public static Boolean IsNumber(String val)
		{
			// An empty string returns true, and signs or decimal points return false, e.g. "-5"
			// fails.
			foreach (char c in val)
				if (!Char.IsDigit(c))
					return false;

			return true;
		}
		/// <summary>
		/// tests if the value argument is a valid number
		/// </summary>
		/// <param name="val"></param>
		/// <returns></returns>
		public static Boolean IsFloat(String val)
		{
			// Accepts any mix of digits, dots and commas, so "1.2.3" and "," both pass.
			foreach (char c in val)
				if (!Char.IsDigit(c))
					if
					(
						c != '.' &&
						c != ','
					)
						return false;

			return true;
		}
		/// <summary>
		/// Handy DateTime sleep function as opposed to the one included in System.Windows.Form which freezes the UI
		/// </summary>
		/// <param name="delay">the delayin miliseconds</param>
		public static void Sleep(int delay)
		{
			// Converts milliseconds to DateTime ticks of 100 ns each, e.g. 50 ms gives 500000
			// ticks.
			long Delay = delay * 10000;
			long startTime = DateTime.Now.Ticks;

			// Busy-waits on the calling thread, yielding with Thread.Sleep(0), so the CPU stays
			// busy for the whole delay.
			while (DateTime.Now.Ticks - startTime < Delay)
			{
				Thread.Sleep(0);
			}
		}
	}
}
