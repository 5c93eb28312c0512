using System;
using System.Collections.Generic;
using System.Text;
using Caltetix.Controller;
using JallaNix.Workspace.Conversions;
using JallaNix.Workspace.Models;
using System.Globalization;

namespace Caltetix.Model.Array
{
	/// <summary>
	/// Abstract Factory implementation for building DataArray Object graphs.
	/// </summary>
	public abstract class DataArrayFactory
	{
		#region Instance Variables

		/// <summary>
		/// Default field separator for date and time output; formatDateInFileRecord and
		/// formatTimeInDataFileRecord join fields with it.
		/// </summary>
		protected char _separator = ',';
		/// <summary>
		/// Fixed en-US culture so number and date text does not follow the machine's regional
		/// settings.
		/// </summary>
		protected CultureInfo _english = new CultureInfo("en-US");
		#endregion Instance variables

		#region Constants

		protected const string SENSOR_FORMAT = "##0.000";


		#endregion Constants

		#region Construction

		protected DataArrayFactory() { }

		#endregion Construction

		#region Static Variables

		/// <summary>
		/// Shared by every factory instance; sensor readings print with at least one integer digit
		/// and exactly three decimals, so 12.5 becomes "12.500".
		/// </summary>
		protected static DecimalFormat SENSOR_READING_FORMAT =
			new DecimalFormat(SENSOR_FORMAT);


		#endregion Static Variables		

		#region Factory Build Methods

		/// <summary>
		/// Create a DataArray based on the argument format specifications
		/// </summary>
		/// <param name="comaDelimitedList">comma-delimited string of sensor data</param>
		public abstract DataArray createDataArrayFromDataFileRecord(string comaDelimitedList
															, DateFormat.Type outputDateFormat
															, TimeFormat.Type outputTimeFormat
															, int channelCount);

		/// <summary>
		/// Create a DataArray based on the argument format specifications
		/// </summary>
		/// <param name="comaDelimitedList">delimited string of sensor data</param>
		public abstract DataArray createDataArrayFromDataFileRecord(string comaDelimitedList
															, DateFormat.Type outputDateFormat
															, TimeFormat.Type outputTimeFormat
															, int channelCount
															, char separator);

		/// <summary>
		/// Create a DataArray with data conversions to the argument output formats
		/// </summary>
		/// <param name="dataLoggerMessage">data logger message to transfer to DataArray</param>
		/// <param name="incomingDateFormat">date format to expect in the data logger message</param>
		/// <param name="incomingTimeFormat">time format to expect in the data logger message</param>
		/// <param name="hasId">true = Data logger message contains Data logger Id,
		///                    false = Data logger message doesn't contain Id		 
		///                     -- hard coded to true</param>
		public abstract DataArray createDataArrayFromDataLoggerMessage(string dataLoggerMessage
															, DateFormat.Type incomingDateFormat
															, TimeFormat.Type incomingTimeFormat
															, bool hasId
															, List<Sensor> sensors
															, int channelCount);

		/// <summary>
		/// Create a DataArray using no conversions between the input and output argument
		/// </summary>
		/// <param name="dataLoggerMessage">data logger message to transfer to DataArray</param>
		/// <param name="incomingDateFormat">date format to expect in the data logger message</param>
		/// <param name="incomingTimeFormat">time format to expect in the data logger message</param>
		/// <param name="hasId">
		///     true = Data logger message contains Data logger Id,
		///     false = Data logger message doesn't contain Id
		///     -- hard coded to true</param>
		public abstract DataArray createDataArrayFromDataLoggerMessage(string dataLoggerMessage
															, DateFormat.Type incomingDateFormat
															, TimeFormat.Type incomingTimeFormat
															, DateFormat.Type outputDateFormat
															, TimeFormat.Type outputTimeFormat
															, bool hasId
															, List<Sensor> sensors
															, int channelCount);

		#endregion Factory Build Methods

		/// <summary>
		/// Conversion method to allow decimal character setting
		/// on data to be exported.
		/// </summary>
		protected string ConvertFormat(string val, bool noChange, string decChar)
		{
			// Only the '.' character is swapped, so "12.500" with decChar "," becomes "12,500";
			// with noChange set the value is returned untouched.
			return (noChange) ? val : val.Replace(".", decChar);
		}

		#region Conversion Methods


		/// <summary>
		/// Builds the date field for a file record of a DataArray
		/// </summary>
		/// <param name="dateField">Formatted date string found in file record</param>
		/// <param name="timeField">Fromatted time string found in file record</param>
		protected string formatDateInFileRecord(DateFormat.Type outputDateFormat,
												string dateField,
												string timeField)
		{
			// Stays empty when the output format matches no case, so callers get "" and not null.
			string output = "";
			DateFormat dateFormatter = null;

			switch (outputDateFormat)
			{
				case DateFormat.Type.DATE_FORMAT_JULIAN:
				case DateFormat.Type.YEAR_DASH_JULIAN:

					// Both Julian output types give year and day-of-year joined by _separator, so
					// the dash variant still uses the separator and not a literal dash.
					dateFormatter = new DateFormat("julian", dateField);

					try
					{
						output = dateFormatter.Format("yyyy") + _separator + dateFormatter.GetDayOfYear();						
					}
					catch (ParseException)
					{
						output = "unknown";
					}
					break;

				case DateFormat.Type.DATE_FORMAT_MMDD:

					dateFormatter = new DateFormat("julian", dateField);

					try
					{
						output = dateFormatter.Format("MM/dd/yyyy");
					}
					catch (ParseException)
					{
						output = "unknown";
					}
					break;

				case DateFormat.Type.YEAR_SEPARATOR_MONTH_SEPARATOR_DAY:

					dateFormatter = new DateFormat("julian", dateField);

					try
					{
						// The separator goes inside the format pattern, so a ',' separator yields
						// "2015,03,07" style text.
						output = dateFormatter.Format("yyyy" + _separator + "MM" + _separator + "dd");
					}
					catch (ParseException)
					{
						output = "unknown";
					}
					break;

				case (DateFormat.Type.EUR_STYLE):

					dateFormatter = new DateFormat("julian", dateField);

					try
					{
						output = dateFormatter.Format("dd/MM/yyyy");
					}
					catch (ParseException)
					{
						output = "unknown";
					}
					break;
				case DateFormat.Type.YEAR_DASH_MONTH_DASH_DAY:

					dateFormatter = new DateFormat("julian", dateField);

					try
					{
						output = dateFormatter.Format("yyyy-MM-dd");
					}
					catch (ParseException)
					{
						output = "unknown";
					}
					break;
				case DateFormat.Type.YEAR_RELATIVE_AT_24_HRS:
					// Only this case passes the time field as well, since the ordinal value
					// depends on the time of day.
					dateFormatter = new DateFormat("julian", dateField, timeField);

					try
					{
						output = dateFormatter.Format("yyyy") + _separator + dateFormatter.ConvertToOrdinal();
					}
					catch (OverflowException)
					{
						output = "unknown";
					}
					break;
			}
			return output;
		}

		/// <summary>
		/// Builds the time field for a file record of a DataArray
		/// </summary>
		protected string formatTimeInDataFileRecord(TimeFormat.Type outputTimeFormat
												  , string timeValue)
		{
			string output = null;

			switch (outputTimeFormat)
			{
				// Only the first colon is removed, so "12:30:45" becomes "1230" + separator +
				// "45", putting hours and minutes in one column.
				case TimeFormat.Type.HOUR_MINUTE:
					if (timeValue.Contains(":"))
					{
						int delimIdx = timeValue.IndexOf(':');
						output = timeValue.Remove(delimIdx, 1);
						output = output.Replace(':', _separator);
					}
					else
					{
						output = timeValue;
					}
					break;

				case TimeFormat.Type.HOUR_DOT_MINUTE:
					if (timeValue.Contains(":"))
					{
						output = timeValue.Replace(':', _separator);
					}
					else if (timeValue.Length == 4)
					{
						StringBuilder buf = new StringBuilder();
						buf.Append(timeValue.Substring(0, 2));
						buf.Append(_separator);
						buf.Append(timeValue.Substring(2));
						output = buf.ToString();
					}
					else
					{
						output = DataArray.TIME_NULL_VALUE;
					}
					break;

				case TimeFormat.Type.STANDARD_TIME:
					if (timeValue.Contains(":"))
					{
						output = timeValue;
					}
					else if (timeValue.Length == 4)
					{
						StringBuilder buf = new StringBuilder();
						buf.Append(timeValue.Substring(0, 2));
						buf.Append(":");
						buf.Append(timeValue.Substring(2));
						output = buf.ToString();					
					}
					else
					{
						output = DataArray.TIME_NULL_VALUE;
					}   
					break;

				default:
					output = DataArray.TIME_NULL_VALUE;
					break;
			}


			return output;
		}

		/// <summary>
		/// Builds the date field for logger output file format
		/// </summary>
		protected string formatDateInLoggerMessage(DateFormat.Type inputDateFormat
													, DateFormat.Type outputDateFormat
													, string dateValue)
		{
			// Stays null for input formats other than DATE_FORMAT_JULIAN and DATE_FORMAT_MMDD, and for output
			// formats with no matching case.
			string finalDate = null;
			DateFormat dateFormatter = null;

			switch (inputDateFormat)
			{
				case DateFormat.Type.DATE_FORMAT_JULIAN:
					try
					{
						dateFormatter = new DateFormat("julian", dateValue);

						switch (outputDateFormat)
						{
							case DateFormat.Type.DATE_FORMAT_JULIAN:
								// Julian to Julian returns the incoming text as it is, without
								// reformatting.
								finalDate = dateValue;
								break;
							case DateFormat.Type.DATE_FORMAT_MMDD:
								finalDate = dateFormatter.Format("MM/dd/yyyy");
								break;
							case DateFormat.Type.EUR_STYLE:
								finalDate = dateFormatter.Format("dd/MM/yyyy");
								break;
							case DateFormat.Type.YEAR_DASH_MONTH_DASH_DAY:
								finalDate = dateFormatter.Format("yyyy-MM-dd");
								break;
							case DateFormat.Type.SHORT_YEAR_SLASH_DAY_YEAR:
								finalDate = dateFormatter.Format("MM/dd/yyyy");
								break;
						}
					}
					catch (ParseException)
					{
						finalDate = "unknown";
					}
					break;
				case DateFormat.Type.DATE_FORMAT_MMDD:
					try
					{
						dateFormatter = new DateFormat("gregorian", dateValue);

						switch (outputDateFormat)
						{
							case DateFormat.Type.DATE_FORMAT_JULIAN:
								finalDate = dateFormatter.Format("yyyy");
								// The year and day-of-year are concatenated with no separator,
								// unlike formatDateInFileRecord.
								finalDate += dateFormatter.GetDayOfYear();
								break;
							case DateFormat.Type.DATE_FORMAT_MMDD:
								finalDate = dateFormatter.Format("MM/dd/yyyy");
								break;
							case DateFormat.Type.EUR_STYLE:
								finalDate = dateFormatter.Format("dd/MM/yyyy");
								break;
							case DateFormat.Type.YEAR_DASH_MONTH_DASH_DAY:
								finalDate = dateFormatter.Format("yyyy-MM-dd");
								break;
							case DateFormat.Type.SHORT_YEAR_SLASH_DAY_YEAR:
								finalDate = dateFormatter.Format("MM/dd/yyyy");
								break;
						}
					}
					catch (ParseException)
					{
						finalDate = "unknown";
					}
					break;
			}

			return finalDate;
		}

		public string getDateHeaders(DateFormat.Type outputDateFormat)
		{
			return getDateHeaders(outputDateFormat, DataArray.HDR_SEPARATOR);
		}

		public string getDateHeaders(DateFormat.Type outputDateFormat, string separator)
		{
			string output = "";

			switch (outputDateFormat)
			{
				case DateFormat.Type.DATE_FORMAT_JULIAN:
				case DateFormat.Type.YEAR_DASH_JULIAN:
					output = DataArray.HDR_YEAR + separator + DataArray.HDR_JULIAN_DAY;
					break;
				case DateFormat.Type.DATE_FORMAT_MMDD:
				case DateFormat.Type.YEAR_SEPARATOR_MONTH_SEPARATOR_DAY:
					output = DataArray.HDR_YEAR + separator + DataArray.HDR_MONTH + separator + DataArray.HDR_DAY;
					break;
				case DateFormat.Type.YEAR_RELATIVE_AT_24_HRS:
					output = DataArray.HDR_YEAR + separator + DataArray.HDR_DATE_AND_TIME;
					break;
			}
			// A separator is always appended so the time headers can follow directly; an unmatched
			// format returns just the separator.
			return output + separator;
		}

		public string getTimeHeaders(TimeFormat.Type outputTimeFormat)
		{
			return getTimeHeaders(outputTimeFormat, DataArray.HDR_SEPARATOR);
		}

		public string getTimeHeaders(TimeFormat.Type outputTimeFormat, string separator)
		{
			string output = "";

			switch (outputTimeFormat)
			{
				case TimeFormat.Type.HOUR_MINUTE:
					// The minutes-and-seconds layout puts hours and minutes in one column,
					// matching formatTimeInDataFileRecord.
					output = DataArray.HDR_HRS_MINS + separator + DataArray.HDR_SECOND;
					break;
				case TimeFormat.Type.HOUR_DOT_MINUTE:
					output = DataArray.HDR_HOUR + separator + DataArray.HDR_MINUTE + separator + DataArray.HDR_SECOND;
					break;
			}
			return output + separator;
		}

		/// <summary>
		/// Sets the separator for Julian Dates and Time fields
		/// </summary>
		public void setDateSeparator(DateSeparator.Type separatorType)
		{
			// The chosen value is kept only in this local variable, so _separator is not changed
			// by this call.
			string separator = null;
			switch (separatorType)
			{
				case DateSeparator.Type.DASH:
					separator = DateSeparator.types[1];
					break;
				case DateSeparator.Type.SLASH:
					separator = DateSeparator.types[2];
					break;
				default:
					break;
			}
		}

		#endregion Conversion Methods
	}
}
