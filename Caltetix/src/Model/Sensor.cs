/*
 * Turns raw sensor and temperature strings from a logger into numbers, optionally applying a
 * linear temperature correction defined by the wrapped SensorConfig. It also converts Celsius
 * readings to Fahrenheit text. The properties and both methods all read the one configuration
 * object supplied at construction.
 */
using System;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Runtime.CompilerServices;
using System.Configuration;
using System.Globalization;
using System.Drawing.Printing;
using System.Windows.Forms;
using NLog;

using JallaNix.Workspace.Conversions;
using JallaNix.Workspace.Configuration;

namespace Caltetix.Model
{
	public class Sensor : BaseModel
	{
		protected static double _toFahrenheitConversionFactor = 1.8;
		protected static DecimalFormat _temperatureFormat = new DecimalFormat("#0.0");
		protected SensorConfig _configuration = null;
		/// <summary>
		/// Parsing with en-US keeps '.' as the decimal separator whatever the machine's current
		/// culture is.
		/// </summary>
		protected CultureInfo _english = new CultureInfo("en-US");

		#region Constructor

		public Sensor(SensorConfig configuration)
		{
			_configuration = configuration;
		}

		#endregion Constructor

		#region Properties
		
		public SensorConfig Configuration
		{
			get { return _configuration; }
		}

		public Boolean IsConversionToFahrenheitEnabled
		{
			get { return _configuration.IsConvertTempToF; }
		}

		public String Id
		{
			get { return _configuration.Id; }
		}

		public Int32 SensorIndex
		{
			get { return _configuration.SensorIndex; }
		}
		#endregion Properties

		#region Methods

		public double adjustSensorReading(String temperatureReading, String sensorReading)
		{
			// Sentinel returned when no value can be produced: an empty sensor reading, a
			// corrected sensor reading that ends in "-" or equals "nan", or an exception in the
			// corrected calculation.
			double retVal = -999999;
			
			// When either string is empty, no correction is possible: an empty sensor reading
			// returns the sentinel, and otherwise the sensor value is parsed as is. That parse and
			// the one in the uncorrected branch sit outside the try, so a malformed value throws
			// to the caller.
			if (!String.IsNullOrEmpty(temperatureReading) && (!String.IsNullOrEmpty(sensorReading)))
			{//applied temp correction
				double temp = 1;
				double gage = 1;

				if (_configuration.IsApplyTempCorrection)
				{
					if (sensorReading.EndsWith("-") || sensorReading.Equals("nan"))
						return retVal;

					double initTemp = _configuration.InitialTemp;
					double tempFactor = _configuration.ConversionFactor;
					if (_configuration.IsConvertTempToF)
					{//celcius is always the setting we're converting to
						// InitialTemp is taken as Fahrenheit here and brought to Celsius, e.g. 68
						// becomes (68 - 32) / 1.8 = 20.
						initTemp = (initTemp - 32) / _toFahrenheitConversionFactor;
					}

					try
					{
						gage = double.Parse(sensorReading.ToString(), _english);

						// A temperature marked this way yields the uncorrected gage value rather
						// than the sentinel.
						if (temperatureReading.EndsWith("-") || temperatureReading.Equals("nan"))
						{
							return gage;
						}
						temp = double.Parse(temperatureReading.ToString(), _english);
						// Example: gage 100, TempFactor 0.5, temperature 30, initial 20 and
						// ConversionFactor 1 give 100 + 0.5 * 10 * 1 = 105.
						retVal = gage + _configuration.TempFactor * (temp - initTemp) * tempFactor;
					}
					catch (Exception ee)
					{
						Program.Log.Error("Error computing temperature corrected sensor reading: " + "\ngage factor = " + _configuration.GageFactor
							+ "\nzero reading = " + _configuration.ZeroReading + "\nsensor reading = " + sensorReading + "\ntermal factor = "
							+ _configuration.TempFactor + "\ntemp reading = " + temperatureReading + "\ninitial temp = " + _configuration.InitialTemp + "\nexception: " + ee);
					}

				}
				else
					retVal = double.Parse(sensorReading.ToString(), _english);
			}
			else
			if (String.IsNullOrEmpty(sensorReading))
				return retVal;
			else
				return double.Parse( sensorReading.ToString(), _english);

			return (retVal);
		}

		/// <summary>
		/// this function converts a temperature reading to farhrenheit from celcius
		/// </summary>
		/// <returns></returns>
		public String convertToFahrenheit(String temperatureReading)
		{
			if ((temperatureReading != null) && (temperatureReading.Length > 0))
			{
				double currentTemperature = double.Parse(temperatureReading, _english); ;
				// Example: "25" becomes 25 * 1.8 + 32 = 77 before it is formatted with the "#0.0"
				// pattern.
				currentTemperature = (currentTemperature * _toFahrenheitConversionFactor) + 32;

				return _temperatureFormat.Format(currentTemperature);
			}
			else
				return "";
		}
		#endregion
	}
}
