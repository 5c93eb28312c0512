using System;
using System.Collections.Generic;

using JallaNix.Workspace.Configuration;
using JallaNix.Workspace.Conversions;

using Caltetix.Model.Array;

namespace Caltetix.Model
{
    /// <summary>
    /// Represents a 4-Channel LC2x4 data logger
    /// </summary>
    public class DataLoggerLC2x4 : DataLoggerMultiChannel
    {        
        #region Constructor 

        public DataLoggerLC2x4(DataLoggerConfig config)
            : base(config, new MultiChannelDataArrayFactory())
        { }

        #endregion Constructor

        #region Local Static Variables
        static private int MAX_DATA_COLLECTION_INTERVAL_TOLERANCE = 10;     // in seconds
        #endregion

        #region Public Interface

        /// <summary>
        /// One data file record holds all four channels. It is split into four single-channel
        /// arrays in channel order 0 to 3.
        /// </summary>
        public override List<Caltetix.Model.Array.DataArray> convertDataFileRecordToDataArray(string message)
        {
            // 4-channel data file record element has 4 data array

            List<DataArray>      elements = new List<DataArray>(4);
            DataArray4Channel    multiArray;

            multiArray = (DataArray4Channel)dataArrayFactory.createDataArrayFromDataFileRecord( message, DateFormat.Type.DATE_FORMAT_MMDD,
                                                                                                TimeFormat.Type.STANDARD_TIME, 4);

            DataArray            oneArray;

            for (int i = 0; i < 4; i++)
            {
                oneArray = multiArray.extractSingleChannelDataArray(i, 4);
                elements.Add(oneArray);
            }

            return elements;
        }

        /// <summary>
        /// Converts a data logger message to a data array for storage.
        /// </summary>
        public override DataArray convertMessageToDataArrayForStorage(string message)
        {
            // Storage keeps the combined four-channel array, with the output date and time formats
            // left at their defaults.
            return dataArrayFactory.createDataArrayFromDataLoggerMessage(message, 
                                                                       getCurrentDateFormat(),
                                                                       getCurrentTimeFormat(),
                                                                       default(DateFormat.Type),
                                                                       default(TimeFormat.Type),
                                                                       hasId(),
                                                                       getSensors(),
                                                                       4);
        }

        /// <summary>
        /// Display format for DataLoggerLC2x4 is slightly different:
        /// Date Format: DD/MM/YY
        /// </summary>
        public override List<DataArray> convertMessageToDataArrayForOutput(string message)
        {
            // 4-channel data logger has 4 data arrays
            List<DataArray> dataArrays = new List<DataArray>(4);

            DataArray4Channel   _4ChannelDataArray;

            // Output uses the DD/MM/YY date format but keeps the logger's current time format.
            _4ChannelDataArray = (DataArray4Channel)dataArrayFactory.createDataArrayFromDataLoggerMessage( message, 
                                                                               getCurrentDateFormat(),
                                                                               getCurrentTimeFormat(),
                                                                               DateFormat.Type.EUR_STYLE,
                                                                               getCurrentTimeFormat(),            
                                                                               hasId(), getSensors(), 4);

            DataArray oneArray = null;

            for (int i = 0; i < 4; i++)
            {
                oneArray = _4ChannelDataArray.extractSingleChannelDataArray(i, 4);
                dataArrays.Add(oneArray);
            }

            return dataArrays;
        }

        public override int  getChannelCount() { return 4; }

        /// <summary>
        /// The tolerance used to verify the next DC response time in SECONDS starting from the next logging time.
        /// For the LC2x4 model, due to the data collection time incurred by the multiplexers mounted on the logger, 
        /// we need to allow the next time to read listed in the GT: to be off by some amount in differences.
        /// </summary>
        public override int getDataCollectionResponseTolerance() { return MAX_DATA_COLLECTION_INTERVAL_TOLERANCE; }

        /// <summary>
        /// This method is used to determine if the battery voltage in the latest array is considered low.
        /// </summary>
        public override bool isBatteryVoltageLow()
        {
            // The result defaults to not low when there is no array or the voltage text does not
            // parse.
            bool        isBatteryVoltageLow = false;

            // get the last DataArray
            DataArray   lastDataArray = getLatestDataArray();

            if (null != lastDataArray)
            {
                string  batteryVoltageString = lastDataArray.getValueAt(DataArray.getArrayIndexForBatteryVoltage());

                if (Caltetix.Program.Log.IsDebugEnabled)
                {
                    Caltetix.Program.Log.Debug("Battery voltage measured as: " + batteryVoltageString);
                }

                try
                {
                    // Readings below 1.7 count as low; 1.7 itself does not.
                    if (double.Parse(batteryVoltageString, System.Globalization.CultureInfo.InvariantCulture) < 1.7)
                        isBatteryVoltageLow = true;
                }
                catch (Exception ex)
                {
                    Caltetix.Program.Log.Error("Battery voltage not available in latest data array", ex);
                }
            }
            else
            {
                Caltetix.Program.Log.Error("Battery voltage not available - no data arrays found");
            }

            return isBatteryVoltageLow;
        }

        /// <summary>
        /// Overrided saveUserPosition for the LC2x4 model so we can save the 'user position' (
        /// index pointing to the last array data seen by the user) to the .ini file.
        /// </summary>
        public override void saveUserPosition()
        {
            // -1 means no array has been seen, so nothing is saved.
            if (lastArrayNumber > -1)
            {
                try
                {
                    _configuration.UserPosition = lastArrayNumber;
                    this._configuration.save();
                }
                catch (CaltetixConfigurationException ex)
                {
                    Program.Log.Error("ERROR saving user position - " + ex);
                }
            }

        }

        /// <summary>
        /// The LC2x4 datalogger has 4 multiplexers mounted on it.  There is no way of determining
        /// which data collection routine is being executed.  All we know is that it has a data-
        /// collection routine and it has multiplexers mounted on it.
        /// 
        /// Since we know the model of the dataloggers from the settings: we need to verify that
        /// the model from the settings is consistent with what the dataloggers is reporting, 
        /// which is LC2x4.
        /// </summary>
        public override bool verifyModel()
        {
            bool                result = false;
            DataLoggerStatus    status;

            status = getDataLoggerStatus();

            // True only when the logger itself reports the LC2x4 model.
            result = (status != null && status.LoggerModel == JallaNix.Workspace.Models.DataLoggerModel.DataLoggerModels.LC2x4);

            return result;
        }

        #endregion Interface
    }
}
