/*
 * Models one single-channel logger type on top of DataLoggerSingleChannel, adding a fixed
 * data-collection tolerance, a low-battery check on the newest data array, saving of the last
 * array number as the user position, and a model check that sends a memory-status command and
 * accepts the logger when the parsed response is valid.
 */
using System;
using NLog;

using Caltetix.Model.Array;
using Caltetix.Protocol;
using Caltetix.Protocol.lc2;
using Caltetix.Protocol.lc2.Response;
using Caltetix.Protocol.Response;
using JallaNix.Workspace.Configuration;

namespace Caltetix.Model
{
    public class DataLoggerLC2 : DataLoggerSingleChannel
    {
        public DataLoggerLC2(DataLoggerConfig config) : base(config)
        {
        }

        public override int getDataCollectionResponseTolerance()
        {
            return MAX_DATA_COLLECTION_INTERVAL_TOLERANCE;
        }

        /// <summary>
        /// Returns true only when the newest data array holds a battery voltage below the
        /// threshold, so "1.65" gives true and "1.85" gives false. A missing array, or text that
        /// fails to parse, is logged and gives false.
        /// </summary>
        public override bool isBatteryVoltageLow()
        {
            bool batteryVoltageLow = false;
            DataArray latestDataArray = getLatestDataArray();
            if (null != latestDataArray)
            {
                String batteryVoltageString = latestDataArray.getValueAt(DataArray.getArrayIndexForBatteryVoltage());
                if (Caltetix.Program.Log.IsDebugEnabled)
                {
                    Caltetix.Program.Log.Debug("Battery voltage measured as: " + batteryVoltageString);
                }
                try
                {
                    // The device reports values like "1.85" with a dot as the decimal separator,
                    // so they are parsed with the invariant culture.
                    double batteryVoltage = Double.Parse(batteryVoltageString, System.Globalization.CultureInfo.InvariantCulture);
                    if (batteryVoltage < 1.7) // voltage low if it is below 1.7 volts
                        batteryVoltageLow = true;
                }
                catch (Exception e)
                {
                    Caltetix.Program.Log.Error("Battery voltage not available in latest data array", e);
                }

            }
            else
            {
                Caltetix.Program.Log.Error("Battery voltage not available - no data arrays found");
            }
            return batteryVoltageLow;
        }

        public override bool isSingleReadSupported()
        {
            return true;
        }

        public override void saveUserPosition()
        {
            // A lastArrayNumber of -1 or lower means no position is known, so nothing is saved; a
            // failed save is logged rather than thrown.
            if (lastArrayNumber > -1)
            {
                try
                {
                    _configuration.UserPosition = lastArrayNumber;
                    _configuration.save();
                }
                catch (CaltetixConfigurationException e)
                {
                    Caltetix.Program.Log.Error("ERROR saving user position - " + e);
                }
            }
        }

        public override bool verifyModel()
        {
            GetMemoryStatusCmd memPointerCmd = new GetMemoryStatusCmd();
            // Waits twice the normal command tolerance before the parsed response is read.
            sendMessageAndWait(memPointerCmd, getCommandResponseTolerance() * 2, 3);
            GetMemoryStatusResponse response = memPointerCmd.getParsedResponse();
            return response.IsValidResponse;
        }

        /// <summary>
        /// Returned by getDataCollectionResponseTolerance as this model's data-collection
        /// tolerance.
        /// </summary>
        private static int MAX_DATA_COLLECTION_INTERVAL_TOLERANCE = 10; // a data array every 15 seconds requires at least an
                                                                       // interval of 5 seconds to account for
                                                                       // communication and timer delays.
    }
}
