using System;
using System.Collections.Generic;
using System.Text;
using System.Globalization;
using JallaNix.Workspace.Conversions;


namespace Caltetix.Model.Array
{
    /// <summary>
    /// Factory for creating loggers that have more than one sensor. More
    /// specifically, DataLoggerModels were changed from inheritance
    /// to composition. Now there is a generic DataLoggerModel class
    /// that uses a particular DataArrayMultiChannel object which is created
    /// using this factory.
    /// 
    /// This factory exists because while it is only necessary to know
    /// how many sensors are in use, that information is hard coded
    /// in this code.
    /// </summary>
    public class MultiChannelDataArrayFactory: DataArrayFactory
    {
        //----------------------------------------------
        // Instance Methods
        //----------------------------------------------

        //-----------------------------------------
        //--- Non-Public Methods
        //-----------------------------------------

        /// <summary>
        /// Constructs a properly configured DataArrayMultiChannel
        /// object (assuming that channelCount is valid)
        /// </summary>
        /// <param name="channelCount">Logger's sensor/channel count</param>
        /// <returns>properly configured DataArrayMultiChannel object
        /// (assuming that channelCount is valid)</returns>
        private DataArrayMultiChannel createArrayObject(int channelCount)
        {
            // Only 2, 4 and 16 channels are mapped to an array type. Any other count leaves
            // dataArray null.
            DataArrayMultiChannel dataArray = null;

            switch (channelCount)
            {
                case 2:
                    {
                        dataArray = new DataArray2Channel();
                        break;
                    }
                case 4:
                    {
                        dataArray = new DataArray4Channel();
                        break;
                    }
                case 16:
                    {
                        dataArray = new DataArray16Channel();
                        break;
                    }

                default:
                    break;
            }

            return dataArray;
        }

        //---------------------------------------
        //--- Interface Methods
        //---------------------------------------
        
        #region DataArrayFactory Members

        /// <summary>
        /// Constructs a properly configured DataArrayMultiChannel
        /// object (assuming that channelCount is valid) setup to
        /// view local data files
        /// </summary>
        /// <param name="comaDelimitedList">DataArrayMultiChannel parsing
        /// pattern</param>
        /// <param name="outputDateFormat">date format to output</param>
        /// <param name="outputTimeFormat">time format to output</param>
        /// <param name="channelCount">Logger's sensor/channel count</param>
        /// <returns>properly configured DataArrayMultiChannel object
        /// (assuming that channelCount is valid) setup to
        /// view local data files</returns>
        public override DataArray createDataArrayFromDataFileRecord(
            string comaDelimitedList,
            DateFormat.Type outputDateFormat,
            TimeFormat.Type outputTimeFormat,
            int channelCount)
        {
            bool formatConvert = false;
            // Token 0 holds the id, which is added later. Date and time are read first from tokens
            // 1 and 2, so the counter starts at 1.
            int tokenCtr = 1;

            String decimalSeparator = System.Globalization.CultureInfo.
                CurrentCulture.NumberFormat.NumberDecimalSeparator;
            string sqmResult = null;
            string phasResult = null;

            String[] rowTokens = comaDelimitedList.Split(',');

            //-------------------------------------
            // DAMC_InternalDate
            string damc_InternalDate = rowTokens[tokenCtr++];

            //-------------------------------------
            // DAMC_InternalTime
            string damc_InternalTime = rowTokens[tokenCtr++];

            //--------------------------
            DataArrayMultiChannel dataArray =
                createArrayObject(channelCount);
            // File records take the separator the last five-argument overload stored; arrays built
            // from logger messages for storage keep the default ','.
            dataArray.Separator = _separator;

            // Readings are only rewritten when the current culture already uses "." as its decimal
            // separator. The flag and the separator are both passed to ConvertFormat.
            formatConvert = (decimalSeparator == ".");

            //-----------------------------------------
            // DAMC_Id
            dataArray.AddValue(rowTokens[0]);


            // The date is formatted together with the raw time. It has to happen before
            // damc_InternalTime is reformatted below.
            damc_InternalDate =
               formatDateInFileRecord(outputDateFormat,
               damc_InternalDate, damc_InternalTime);

            //-------------------------------------
            // DAMC_SQMResult
            sqmResult =
                ConvertFormat(rowTokens[tokenCtr++], formatConvert, decimalSeparator);

            //-----------------------------
            // DAMC_PHASResult
            phasResult =
                ConvertFormat(rowTokens[tokenCtr++], formatConvert, decimalSeparator);

            //-----------------------------------------
            // DAMC_Date
            dataArray.AddValue(damc_InternalDate);

            // In YEAR_RELATIVE_AT_24_HRS date format no separate time column is added. The row is therefore one value
            // shorter than in the other formats.
            if (outputDateFormat != DateFormat.Type.YEAR_RELATIVE_AT_24_HRS)
            {
                damc_InternalTime = formatTimeInDataFileRecord(outputTimeFormat,
                        damc_InternalTime);

                //------------------------------------
                // DAMC_Time
                dataArray.AddValue(damc_InternalTime);
            }

            //--------------------------------
            // DAMC_SQMResult
            dataArray.AddValue(sqmResult);

            //-------------------------------
            // DAMC_PHASResult
            dataArray.AddValue(phasResult);

            int i;

            // The file record holds all first-excitation values for every channel, then all
            // second-excitation values. With 4 channels that is tokens 5-8, then 9-12.
            for(i = 0; i < channelCount; i++)
            {
            //-------------------------------
            // ChannelN_ExcitationResult
                dataArray.AddValue(ConvertFormat(rowTokens[tokenCtr++],
                    formatConvert, decimalSeparator));
            }   


            for (i = 0; i < channelCount; i++)
            {
                //-------------------------------
                // ChannelN_Excitation2Result
                dataArray.AddValue(ConvertFormat(rowTokens[tokenCtr++],
                    formatConvert, decimalSeparator));
            } 

           
            //-------------------------------------
            // DAMC_ExternalDevice
            if (tokenCtr < rowTokens.Length)
            {
                try
                {
                    dataArray.AddValue(rowTokens[tokenCtr]);
                }
                catch (IndexOutOfRangeException)
                {
                    // do nothing.
                    // if the token is not found return the dataArray as it. 
                }
            }


            return dataArray;

        }

         

        /// <summary>
        /// Constructs a properly configured DataArrayMultiChannel
        /// object (assuming that channelCount is valid) setup to
        /// view local data files
        /// </summary>
        /// <param name="comaDelimitedList">DataArrayMultiChannel parsing
        /// pattern</param>
        /// <param name="outputDateFormat">date format to output</param>
        /// <param name="outputTimeFormat">time format to output</param>
        /// <param name="channelCount">Logger's sensor/channel count</param>
        /// <param name="separator">Line/Display token separator</param>
        /// <returns>properly configured DataArrayMultiChannel object
        /// (assuming that channelCount is valid) setup to
        /// view local data files</returns>
        public override DataArray createDataArrayFromDataFileRecord(
            string comaDelimitedList,
            DateFormat.Type outputDateFormat,
            TimeFormat.Type outputTimeFormat,
            int channelCount,
            char separator)
        {
            // This stores the separator on the factory itself, so later calls to the four-argument
            // overload reuse it.
            this._separator = separator;

            return createDataArrayFromDataFileRecord(comaDelimitedList,
                       outputDateFormat,
                       outputTimeFormat,
                       channelCount);

        }
        

        /// <summary>
        /// Constructs a properly configured DataArray object
        /// used to manipulate dataLogger live data
        /// </summary>
        /// <param name="dataLoggerMessage">string representation of a datalogger
        /// message</param>
        /// <param name="incomingDateFormat">Live datalogger date output format</param>
        /// <param name="incomingTimeFormat">Live datalogger time output format</param>
        /// <param name="hasId">Does dataLoggerMessage come with a dataLogger
        /// ID at the beginning?</param>
        /// <param name="sensors">List of sensors
        /// to apply to measurements</param>
        /// <param name="channelCount">Channel count</param>
        /// <returns>A properly configured DataArray object
        /// used to manipulate dataLogger live data</returns>
        public override DataArray createDataArrayFromDataLoggerMessage(
            string dataLoggerMessage,
            DateFormat.Type incomingDateFormat,
            TimeFormat.Type incomingTimeFormat,
            bool hasId,
            List<Sensor> sensors,
            int channelCount)
        {
            //-------------------------
            DataArrayMultiChannel dataArray =
                createArrayObject(channelCount);

            string[] rowTokens = dataLoggerMessage.Split(',');
            int tokenCtr = 0;

            // An id is taken from token 0 when the caller says so, or when the token starts with
            // the logger id prefix. Otherwise a placeholder id is added and parsing starts at
            // token 0.
            if (hasId || rowTokens[0].
                StartsWith(DataArray.LOGGER_ID_PREFIX))
            {
                dataArray.AddValue(rowTokens[0]);
                tokenCtr = 1;
            }
            else
            {
                dataArray.AddValue(
                   DataArray.UNKNOWN_LOGGER_ID);
            }

            string damc_InternalDate = null;
            string damc_Time = null;
            string damc_PHASResult = null;
            string damc_TempResult = null;
            string ichannel_TResult = null;
            string damc_ExternalDevice = null;

            ///////////////////////////////////
            // SETTING DATE
            ///////////////////////////////////

            switch(incomingDateFormat)
            {
                case DateFormat.Type.DATE_FORMAT_JULIAN:
                {
                    // In DATE_FORMAT_JULIAN the first token is kept as is. The second is left-padded with zeros
                    // to three characters, so "5" becomes "005" and "12" becomes "012".
                    StringBuilder dateBuilder = new StringBuilder
                        (rowTokens[tokenCtr++]);

                    string temp = rowTokens[tokenCtr++];

                    switch (temp.Length)
                    {
                        case 1:
                            dateBuilder.Append("00").Append(temp);
                            break;
                        case 2:
                            dateBuilder.Append("0").Append(temp);
                            break;
                        default:
                            dateBuilder.Append(temp);
                            break;

                    }
                    damc_InternalDate = dateBuilder.ToString();
                    break;
                }
                // In DATE_FORMAT_MMDD the month and day tokens are zero-padded to two digits. "2015","3","7"
                // becomes "20150307". Three tokens are always consumed, even if the catch runs.
                case DateFormat.Type.DATE_FORMAT_MMDD:
                {
                    try
                    {
                        int incrementToken1 = tokenCtr + 1;
                        int incrementToken2 = tokenCtr + 2;

                        string fieldValue1;
                        string fieldValue2;
                     
                        fieldValue1 = (rowTokens[incrementToken1].Length == 1) ?
                                            "0" + rowTokens[incrementToken1] : rowTokens[incrementToken1];

                        fieldValue2 = (rowTokens[incrementToken2].Length == 1) ?
                                            "0" + rowTokens[incrementToken2]:rowTokens[incrementToken2];

                        damc_InternalDate = rowTokens[tokenCtr] + fieldValue1 + fieldValue2;

                    }
                    catch (ParseException)
                    {
                        damc_InternalDate = "unknown";
                    }
                    tokenCtr += 3;
                    break;
                }

            }
            ///////////////////////////////////
            // SETTING TIME
            ///////////////////////////////////
            switch(incomingTimeFormat)
            {
                // HOUR_MINUTE splits one token after its first two characters. "1230" and "5" become
                // "12:30:05". The seconds token is padded to two digits.
                case TimeFormat.Type.HOUR_MINUTE:
                {
                     StringBuilder timeBuilder = new StringBuilder(rowTokens[tokenCtr].Substring(0, 2)).Append(":")
                             .Append(rowTokens[tokenCtr++].Substring(2)).Append(":");

                    if (rowTokens[tokenCtr].Length == 1)
                        timeBuilder.Append("0");

                    timeBuilder.Append(rowTokens[tokenCtr++]);
                    damc_Time = timeBuilder.ToString();

                    break;
                }

                // HOUR_DOT_MINUTE takes hours, minutes and seconds as three tokens. Only the seconds are
                // zero-padded.
                case TimeFormat.Type.HOUR_DOT_MINUTE:
                {                 

                    StringBuilder timeBuilder = new StringBuilder(
                        rowTokens[tokenCtr++]).Append(":").Append(
                        rowTokens[tokenCtr++]).Append(":");
                    
                    if (rowTokens[tokenCtr].Length == 1)
                        timeBuilder.Append("0");   

                    timeBuilder.Append(rowTokens[tokenCtr++]);
                    damc_Time = timeBuilder.ToString();

                    break;
                }
                // For any other time format the time is a null marker and parsing jumps to token
                // 2. The jump ignores how many id and date tokens were actually consumed above.
                default:
                {
                        damc_Time = DataArray.TIME_NULL_VALUE;
                        tokenCtr = 2;
                    
                    break;
                }
            }

            // The PHAS result and the main temperature follow the date and time. tokenCtr then
            // points at the first per-channel reading.
            damc_PHASResult = rowTokens[tokenCtr++];
            damc_TempResult = rowTokens[tokenCtr++];
           

            dataArray.AddValue(damc_InternalDate);
            dataArray.AddValue(damc_Time);                    
            dataArray.AddValue(damc_PHASResult);

            Sensor sensor = null;
            if (sensors != null &&
                sensors.Count > 0)
            {
                // The first sensor's Fahrenheit setting decides how the logger-level temperature
                // is shown.
                sensor = sensors[0];

                if (sensor.IsConversionToFahrenheitEnabled)
                {
                    // convert temp value to F
                    damc_TempResult = sensor.convertToFahrenheit(damc_TempResult);
                }
            }
            
            dataArray.AddValue(damc_TempResult);

            // A live message holds channelCount readings, then channelCount temperatures. The
            // temperatures are read ahead first so each reading can be adjusted with its own
            // channel's temperature.
            List<string> temperatures = new List<string>(channelCount);

            int tempToken = tokenCtr + channelCount;

            for (int i = 0; i < channelCount; i++)
            {                //--------------------------
                ichannel_TResult = rowTokens[tempToken++];
                temperatures.Add(ichannel_TResult);
            }

            tempToken = 0;
            for (int i = 0; i < channelCount; i++)
            {
                //---------------------------------------
                ichannel_TResult = rowTokens[tokenCtr++];

                // Readings ending in "-" or equal to "nan" are passed through unchanged. Only
                // enabled sensors with a matching list entry adjust the raw value.
                if (sensors != null &&
                    !ichannel_TResult.EndsWith("-") &&
                    !ichannel_TResult.Equals("nan"))
                {
                    if (sensors.Count > i)
                    {
                        sensor = sensors[i];

                        if (sensor.Configuration.IsSensorEnabled 
                            && ichannel_TResult != null
                            && !ichannel_TResult.Equals("---"))
                        {
                            try
                            {
                                //adjustSensorReading

                                double d = sensor.
                                    adjustSensorReading(
                                        temperatures[tempToken], ichannel_TResult);

                                // The adjusted value is written with the invariant English format
                                // so the decimal separator does not depend on the user's culture.
                                // If adjustment fails, the raw token is kept.
                                ichannel_TResult = d.ToString(SENSOR_FORMAT, _english);

                            }
                            catch (Exception ex)
                            {
                                Program.Log.Error("Error calculating measurement.", ex);
                            }

                        }
                    }
                }
                // tempToken advances for every channel, even skipped ones, so the temperatures
                // stay aligned with their readings.
                tempToken++;

                dataArray.AddValue(ichannel_TResult);

            }

            // This second pass consumes the same temperature tokens read ahead above. Here they
            // are optionally converted to Fahrenheit for display.
            for (int i = 0; i < channelCount; i++)
            {
                //---------------------------------------
                ichannel_TResult = rowTokens[tokenCtr++];
                    

                if (sensors != null &&
                    !ichannel_TResult.EndsWith("-"))
                {
                    if (sensors.Count > i)
                    {
                        sensor = sensors[i];
                        {
                            if (sensor.Configuration.IsSensorEnabled)
                            {
                                if (sensor.IsConversionToFahrenheitEnabled)
                                {
                                    ichannel_TResult = sensor.convertToFahrenheit(ichannel_TResult);
                                }

                            }
                        }
                    }
                }
                
                dataArray.AddValue(ichannel_TResult);
            }

            //damc_ExternalDevice
            if (tokenCtr < rowTokens.Length)
            {
                damc_ExternalDevice = rowTokens[tokenCtr];
                try
                {
                     dataArray.AddValue(damc_ExternalDevice);
                }
                catch (IndexOutOfRangeException)
                {
                    // do nothing.
                    // if the token is not found return the dataArray as it. 
                }
                
            }

           
            return dataArray;
        }

        /// <summary>
        /// Constructs a properly configured DataArray object
        /// used to manipulate dataLogger live data
        /// </summary>
        /// <param name="dataLoggerMessage">string representation of a datalogger
        /// message</param>
        /// <param name="incomingDateFormat">Date format of dataLoggerMessage</param>
        /// <param name="incomingTimeFormat">Time format of dataLoggerMessage</param>
        /// <param name="outputDateFormat">Converted date format</param>
        /// <param name="outputTimeFormat">Converted time format</param>
        /// <param name="hasId">Does dataLoggerMessage have an ID at the beginning?</param>
        /// <param name="sensors">sensors
        /// to apply to measurements</param>
        /// <param name="channelCount">Channel count</param>
        /// <returns>A properly configured DataArray object
        /// used to manipulate dataLogger live data</returns>
        public override DataArray createDataArrayFromDataLoggerMessage(
              string dataLoggerMessage,
              DateFormat.Type incomingDateFormat,
              TimeFormat.Type incomingTimeFormat,
              DateFormat.Type outputDateFormat,
              TimeFormat.Type outputTimeFormat,
              bool hasId,
              List<Sensor> sensors,
              int channelCount)
        {
            // Parsing is delegated to the overload without output formats. The cast holds because
            // createArrayObject always returns a DataArrayMultiChannel.
            DataArrayMultiChannel dataArray = 
                (DataArrayMultiChannel)this.createDataArrayFromDataLoggerMessage(
                dataLoggerMessage,
                            incomingDateFormat,
                            incomingTimeFormat,
                            hasId,
                            sensors,
                            channelCount);

            // Only the date is converted to the output format. The time stays in the incoming
            // format.
            if (incomingDateFormat != outputDateFormat)
            {
                string date = formatDateInLoggerMessage(incomingDateFormat,
                    outputDateFormat, dataArray.Date);

                dataArray.Date = date;
            }

            return dataArray;
        }


        #endregion DataArrayFactory Members

    }
}
