/*
 * Turns one comma-separated line into a DataArraySingleChannel, from either a stored data-file
 * record or a raw message sent by a one-channel logger. In a logger message the fields are logger
 * ID, date, time and then four readings, and their positions depend on the incoming date and time
 * formats. The reading is corrected through the first Sensor and, when that sensor asks for it,
 * both temperatures are converted to Fahrenheit. File records have fixed positions, and only their
 * date and time are reformatted. Both paths end with the array number field, or "000" when it is
 * absent, and the output-format message overload parses first and then rewrites only the date.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Globalization;
using JallaNix.Workspace.Conversions;
using Caltetix.Model.Array;

namespace Caltetix.Model.Array
{
    public class SingleChannelDataArrayFactory : DataArrayFactory
    {
        /// <summary>
        /// Expects at least seven fields: logger ID, date and time, four readings at indexes 3 to
        /// 6, and an optional array number at index 7. Fewer fields make the indexing throw
        /// IndexOutOfRangeException. The output keeps the reading order and leaves the time column
        /// out when the date format is YEAR_RELATIVE_AT_24_HRS.
        /// </summary>
        public override DataArray createDataArrayFromDataFileRecord(
                String comaDelimitedList, DateFormat.Type outputDateFormat, TimeFormat.Type outputTimeFormat, int channelCount)
        {
            bool needTransform = false;
            int nCt = 1;
            String decimalPoint = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            String temperature = null;
            String voltage = null;
            String sensorTemperature = null;
            String dateField, timeField;

            String[] splitValues = comaDelimitedList.Split(',');
            // nCt starts at 1 to step over the logger ID, so the date is read from index 1 and the
            // time from index 2; after the four reading fields nCt is 7.
            dateField = splitValues[nCt++];
            timeField = splitValues[nCt++];
            DataArraySingleChannel dataArray = new DataArraySingleChannel(_separator);
            // A transform is requested only when the current culture already uses a dot as its
            // decimal separator; that separator is passed to ConvertFormat with each reading.
            needTransform = decimalPoint == ".";
            dataArray.AddValue(splitValues[0]); // logger ID
            dateField = formatDateInFileRecord(outputDateFormat, dateField, timeField);
            temperature = ConvertFormat(splitValues[nCt++], needTransform, decimalPoint);
            voltage = ConvertFormat(splitValues[nCt++], needTransform, decimalPoint);
            String sensorReading = ConvertFormat(splitValues[nCt++], needTransform, decimalPoint);
            sensorTemperature = ConvertFormat(splitValues[nCt++], needTransform, decimalPoint);
            // The reading at index 5 is stored as Measurement and is also added as an ordinary
            // column below.
            dataArray.Measurement = sensorReading;
            dataArray.AddValue(dateField);
            if (outputDateFormat != DateFormat.Type.YEAR_RELATIVE_AT_24_HRS) // handle output date as regular date format
            {
                // The time column is written only in this branch, so a YEAR_RELATIVE_AT_24_HRS
                // record has one column fewer; DataLoggerSingleChannel.getHeaders leaves the time
                // header out in the same case.
                timeField = formatTimeInDataFileRecord(outputTimeFormat, timeField);
                dataArray.AddValue(timeField);
            }
            dataArray.AddValue(temperature);
            dataArray.AddValue(voltage);
            dataArray.AddValue(sensorReading);
            dataArray.AddValue(sensorTemperature);
            // A record of exactly seven fields has no array number, so "000" is written in its
            // place; with eight or more fields, index 7 is copied as text.
            if (nCt < splitValues.Length)
            {
                dataArray.AddValue(splitValues[nCt]); // array number
                // Only text without a dot is parsed as an integer array number. For example, "125"
                // sets array number 125, while "1.5" is kept only as text; int.Parse throws
                // FormatException on any other non-numeric text.
                if (!splitValues[nCt].Contains("."))
                {
                    dataArray.SetArrayNumber(int.Parse(splitValues[nCt]));
                }
            }
            else
            {
                dataArray.AddValue("000"); // array number
            }
            return dataArray;
        }

        /// <summary>
        /// Stores the separator in the factory's _separator field before delegating, so it also
        /// applies to later calls of the four-argument overload on this same factory instance.
        /// </summary>
        public override DataArray createDataArrayFromDataFileRecord(
                String comaDelimitedList, DateFormat.Type outputDateFormat, TimeFormat.Type outputTimeFormat, int channelCount,
                char separator)
        {
            _separator = separator;
            return createDataArrayFromDataFileRecord(comaDelimitedList,
                    outputDateFormat, outputTimeFormat, channelCount);
        }

        /// <summary>
        /// Reads a raw logger message from left to right, with currCt as the cursor: an optional
        /// logger ID, date fields chosen by incomingDateFormat, time fields chosen by
        /// incomingTimeFormat, then voltage, temperature, raw reading, sensor temperature and an
        /// optional array number. Only sensors[0] is used, and a null entry skips both the
        /// correction and the Fahrenheit conversion.
        /// </summary>
        public override DataArray createDataArrayFromDataLoggerMessage(String dataLoggerMessage,
                DateFormat.Type incomingDateFormat, TimeFormat.Type incomingTimeFormat, bool hasId, List<Sensor> sensors,
                int channelCount)
        {
            Sensor sensor = sensors[0];
            DataArraySingleChannel dataArray = new DataArraySingleChannel();
            String[] splitValues = (dataLoggerMessage).Split(',');
            int currCt = 0;
            // The first field counts as the ID when hasId is set or when it carries
            // LOGGER_ID_PREFIX; otherwise UNKNOWN_LOGGER_ID is stored and parsing starts at index
            // 0.
            if ((hasId) || splitValues[0].StartsWith(DataArray.LOGGER_ID_PREFIX))
            {
                dataArray.AddValue(splitValues[0]);
                currCt = 1;
            }
            else
            {
                dataArray.AddValue(DataArray.UNKNOWN_LOGGER_ID);
            }

            String date = null;
            String time = null;
            String temperature = null;
            String voltage = null;
            String rawReading = null;
            String sensorTemperature = null;
            // For example, a message that is only an ID field splits into one field with currCt at
            // 1, so null is returned.
            if (currCt >= splitValues.Length)
            {
                return null;
            }
            // Any incoming date format other than these two consumes no fields and leaves date
            // null.
            switch (incomingDateFormat)
            {
                case DateFormat.Type.DATE_FORMAT_JULIAN:
                    StringBuilder sbDate = new StringBuilder(splitValues[currCt++]);
                    String justDate = splitValues[currCt++];
                    // The second date field is zero-padded to three digits: "7" becomes "007" and
                    // "45" becomes "045", while longer values are appended unchanged. So the
                    // fields "X" and "7" give "X007".
                    switch (justDate.Length)
                    {
                        case 1:
                            sbDate.Append("00").Append(justDate);
                            break;
                        case 2:
                            sbDate.Append("0").Append(justDate);
                            break;
                        default:
                            sbDate.Append(justDate);
                            break;
                    }
                    date = sbDate.ToString();
                    break;
                case DateFormat.Type.DATE_FORMAT_MMDD:
                    try
                    {
                        // Three fields are read. The first is kept as it is, and the next two are
                        // padded to two digits and appended, so "A", "3" and "11" give "A0311";
                        // currCt then moves past all three.
                        int curr = currCt + 1;
                        int next = currCt + 2;
                        String day = (splitValues[curr].Length == 1) ? "0" + splitValues[curr] : splitValues[curr];
                        String month = (splitValues[next].Length == 1) ? "0" + splitValues[next] : splitValues[next];
                        date = splitValues[currCt] + day + month;
                    }
                    catch (ParseException)
                    {
                        date = "unknown";
                    }
                    currCt += 3;
                    break;
            }

            switch (incomingTimeFormat)
            {
                case TimeFormat.Type.HOUR_MINUTE:
                    // The first field holds hours and minutes run together and needs at least two
                    // characters, so "1430" becomes "14:30:". The next field gives the seconds
                    // padded to two digits, so "5" makes "14:30:05".
                    StringBuilder timeBuilder = new StringBuilder(splitValues[currCt].Substring(0, 2)).
                            Append(":").Append(splitValues[currCt++].Substring(2)).Append(":");
                    if (splitValues[currCt].Length == 1)
                    {
                        timeBuilder.Append("0");
                    }
                    timeBuilder.Append(splitValues[currCt++]);
                    time = timeBuilder.ToString();
                    break;
                case TimeFormat.Type.HOUR_DOT_MINUTE:
                    // Hours, minutes and seconds arrive as three separate fields, and only the
                    // seconds are padded; for example, "14", "30" and "5" give "14:30:05".
                    StringBuilder timeBuilder2 = new StringBuilder(splitValues[currCt++]).Append(":").
                            Append(splitValues[currCt++]).Append(":");
                    if (splitValues[currCt].Length == 1)
                    {
                        timeBuilder2.Append("0");
                    }
                    timeBuilder2.Append(splitValues[currCt++]);
                    time = timeBuilder2.ToString();
                    break;
                default:
                    // Any other time format stores TIME_NULL_VALUE and moves the cursor to index
                    // 2, whatever number of ID and date fields was read.
                    time = DataArray.TIME_NULL_VALUE;
                    currCt = 2;
                    break;
            }
            // The four readings follow in this fixed order; a message too short to hold them
            // throws IndexOutOfRangeException.
            voltage = splitValues[currCt++];
            temperature = splitValues[currCt++];
            rawReading = splitValues[currCt++];
            sensorTemperature = splitValues[currCt++];
            if (sensor != null)
            {
                try
                {
                    // The corrected reading replaces the raw one, formatted with SENSOR_FORMAT
                    // under _english. If the correction throws, the error is logged and the raw
                    // text is kept.
                    rawReading = sensor.adjustSensorReading(sensorTemperature, rawReading).ToString(SENSOR_FORMAT, _english);
                }
                catch (Exception e)
                {
                    Caltetix.Program.Log.Error("Error calculating measurement.", e);
                }
                if (sensor.IsConversionToFahrenheitEnabled)
                {
                    temperature = sensor.convertToFahrenheit(temperature);
                    sensorTemperature = sensor.convertToFahrenheit(sensorTemperature);
                }
            }
            dataArray.Measurement = rawReading; // the measurement has to set first to calculate the arrayNumber properly
            dataArray.Temperature = sensorTemperature;
            // Date and time are set as properties, not added as values, which lets the
            // output-format overload below replace Date afterwards.
            dataArray.Date = date;
            dataArray.Time = time;
            dataArray.AddValue(voltage);
            dataArray.AddValue(temperature);
            dataArray.AddValue(rawReading);
            dataArray.AddValue(sensorTemperature); // added last minute
            if (currCt < splitValues.Length) // now add array number at the end since it is not  sensor specific
            {
                dataArray.AddValue(splitValues[currCt]);
                if (!splitValues[currCt].Contains("."))
                {
                    dataArray.SetArrayNumber(int.Parse(splitValues[currCt]));
                }
            }
            else // necessary to have a default, for legacy data
            {
                dataArray.AddValue("000");
            }
            return dataArray;
        }

        public override DataArray createDataArrayFromDataLoggerMessage(String dataLoggerMessage,
                DateFormat.Type incomingDateFormat, TimeFormat.Type incomingTimeFormat,
                DateFormat.Type outputDateFormat, TimeFormat.Type outputTimeFormat,
                bool hasId, List<Sensor> sensors, int channelCount)
        {
            // Always parses as one channel, then replaces the Date property only when the incoming
            // and output date formats differ; a null parse result is returned unchanged.
            DataArraySingleChannel dataArray = (DataArraySingleChannel)createDataArrayFromDataLoggerMessage(dataLoggerMessage,
                incomingDateFormat, incomingTimeFormat, hasId, sensors, 1);
            if (dataArray != null && incomingDateFormat != outputDateFormat)
            {
                String outputDate = formatDateInLoggerMessage(incomingDateFormat, outputDateFormat, dataArray.Date);
                dataArray.Date = outputDate;
            }
            return dataArray;
        }
    }
}
