/*
 * Drives a two-channel vibrating wire logger through request/response commands sent with the base
 * class's sendMessageAndWait helpers. It pushes sensor calibration, reads data arrays and splits
 * them into one array per channel, queries status and battery level, and uploads a full set of
 * settings. Settings come from the shared _configuration. uploadSettings also updates
 * currentDateFormat, currentTimeFormat, conn and savedState as it sends each command.
 * calibrateBaseReadings saves the logger state first and restores it last, so anything that stops
 * it midway leaves sensors with the raw calibration pass applied.
 */
using Caltetix.Protocol;
using Caltetix.Protocol.lc3;
using Caltetix.Protocol.lc3.Response;
using Caltetix.Protocol.Response;
using Caltetix.util;
using Caltetix.Model.Array;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using JallaNix.Workspace.Conversions;
using JallaNix.Workspace.Configuration;
using BelveLio.utils;
using JallaNix.Workspace.Models;
using System.Threading;

namespace Caltetix.Model
{
    /// <summary>
    /// Models the LC3 Vibrating Wire Datalogger.
    /// </summary>
    public class DataLoggerLC3 : DataLoggerMultiChannel
    {

        /// <summary>
        /// Returned unchanged by getDataCollectionResponseTolerance; it is static and not readonly,
        /// so any change applies to every instance.
        /// </summary>
        private static int MAX_DATA_COLLECTION_INTERVAL_TOLERANCE = 10; //seconds

        /// <summary>
        /// Battery readings strictly below this count as low in isBatteryVoltageLow; a reading of
        /// exactly 2.3 is not low.
        /// </summary>
        private const double ALKALINE_MIDBAND_LOW_VOLTS = 2.3;

        private List<Sensor> currentSensorList =  new List<Sensor>(2);
        #region Constructors

        /// <summary>
        /// The conversion methods below cast what this factory produces to DataArray2Channel, so
        /// the factory must keep returning that type.
        /// </summary>
        public DataLoggerLC3(DataLoggerConfig config) : base(config, new MultiChannelDataArrayFactory())
        {
        }

        #endregion Constructors
        #region Methods

        /// <summary>
        /// Measures base readings in two passes. First, every enabled sensor is set up with zero
        /// reading 0, gage factor getZeroReadFormat() and offset 0, so the next array holds
        /// unscaled readings. One array is then read, and each enabled sensor is re-sent with its
        /// real zero reading, adjusted gage factor and offset. The result holds a measurement and
        /// then a temperature per channel, so two channels give [m0, t0, m1, t1]; it is empty when
        /// the read gets no response.
        /// </summary>
        public override List<string> calibrateBaseReadings(List<SensorConfig> sensorConfigList)
        {
            List<string> resultsList = new List<string>(); //sensor/temp for each sensor
            updateDataArrayFormat();
            // Paired with restoreSavedStateWithLogging at the end; an exception in between skips
            // that restore.
            saveCurrentStateWithLogging();
            // This class returns 1.0, which is used as the gage factor so the calibration read is
            // not scaled.
            double zeroFormat = getZeroReadFormat();

            foreach (SensorConfig sensor in sensorConfigList)
            {
                if (sensor.IsSensorEnabled)
                {
                    // true selects the linear form of the command, the same flag
                    // uploadSensorInformation uses for linear sensors; disabled sensors are not
                    // touched.
                    SetSensorInformationCmd cmd = new SetSensorInformationCmd(sensor.ChannelNumber, true, SensorModel.getSensorCode(sensor.Model),
                                                                              0.0d, zeroFormat, 0.0d);
                    sendMessageAndWait(cmd, Caltetix.Protocol.MessageProtocol.MAX_COMMAND_TIMEOUT, Caltetix.Protocol.MessageProtocol.MAX_SLEEP_BETWEEN_COMMANDS);
                }
            }

            ReadSingleArrayCmd readCmd = new ReadSingleArrayCmd();
            // Only one array is read; its per-channel values are the base readings handed back to
            // the caller.
            sendMessageAndWait(readCmd, getCommandResponseTolerance());
            // Without a response no results are added, but the second pass below still re-sends
            // each sensor's real calibration.
            if (null != readCmd.GetResponse())
            {
                string response = readCmd.GetResponse();
                List<DataArray> dataArrayList = convertMessageToDataArrayForOutput(response);
                foreach (DataArray arr in dataArrayList)
                {
                    resultsList.Add(arr.Measurement);
                    // The temperature comes from the sensor-temperature slot of the same channel's
                    // array and directly follows its measurement in the list.
                    resultsList.Add(arr.getValueAt(DataArray.getArrayIndexForSensorTemp()));
                }
            }

            foreach (SensorConfig sensor in sensorConfigList)
            {
                if (sensor.IsSensorEnabled)
                {
                    // GetAdjustedGageFactor signals a missing output calculation method with
                    // -999999.0. Throwing here ends the loop, so later sensors keep the raw setup
                    // and the logger state is not restored.
                    double gageFactor = GetAdjustedGageFactor(sensor, true);

                    if (gageFactor == -999999.0d)
                    {
                        throw new CaltetixConfigurationException("Output calculation method not set.");
                    }
                    else
                    {
                        // A zero gage factor means the conversion factor is used alone; otherwise
                        // the two are multiplied (e.g. 0.5 and 2.0 give 1.0), as on the linear
                        // path of uploadSensorInformation.
                        if (gageFactor == 0.0d)
                        {
                            gageFactor = sensor.ConversionFactor;
                        }
                        else
                        {
                            gageFactor = (gageFactor * sensor.ConversionFactor);
                        }
                    }

                    SetSensorInformationCmd cmd = new SetSensorInformationCmd(sensor.ChannelNumber, true, SensorModel.getSensorCode(sensor.Model),
                                                                              sensor.ZeroReading, gageFactor, sensor.Offset);
                    sendMessageAndWait(cmd, Caltetix.Protocol.MessageProtocol.MAX_COMMAND_TIMEOUT, Caltetix.Protocol.MessageProtocol.MAX_SLEEP_BETWEEN_COMMANDS);
                }
            }

            // Logging is stopped and the configured scan interval is set again before the saved
            // logging state is restored.
            stopLogging();
            setScanInterval(_configuration.IntervalLength);
            restoreSavedStateWithLogging();

            return resultsList;
        }

        /// <summary>
        /// Parses a stored file record with fixed month/day dates and hour:minute times, whatever
        /// the logger's current formats are. It then splits the record into one array per channel,
        /// channel 0 first.
        /// </summary>
        public override List<DataArray> convertDataFileRecordToDataArray(String message)
        {
            List<DataArray> dataArrayList = new List<DataArray>(2); //Channel Count
            // The cast throws InvalidCastException if the factory returns any other array type.
            DataArray2Channel multiChannelDataArray = (DataArray2Channel)dataArrayFactory.createDataArrayFromDataFileRecord(message, DateFormat.Type.DATE_FORMAT_MMDD, TimeFormat.Type.HOUR_MINUTE, 2);

            int channelIndex = 0;
            DataArray singleChannelDataArray = null;
            for (channelIndex = 0; channelIndex < 2; channelIndex++)
            {
                singleChannelDataArray = multiChannelDataArray.extractSingleChannelDataArray(channelIndex, 2);
                dataArrayList.Add(singleChannelDataArray);
            }
            return dataArrayList;
        }

        /// <summary>
        /// Parses a live logger message using the current date and time formats as input and a
        /// fixed month/day date format for output. It then splits the message into the channel 0
        /// and channel 1 arrays, in that order.
        /// </summary>
        public override List<DataArray> convertMessageToDataArrayForOutput(String message)
        {
            List<DataArray> dataArrayList = new List<DataArray>(2); //Channel Count
            DataArray2Channel multiChannelDataArray = (DataArray2Channel)dataArrayFactory.createDataArrayFromDataLoggerMessage(message, getCurrentDateFormat(),
                getCurrentTimeFormat(), DateFormat.Type.DATE_FORMAT_MMDD, getCurrentTimeFormat(), hasId(), getSensors(), 2);

            DataArray singleChannelDataArray = null;
            for (int channelIndex = 0; channelIndex < 2; channelIndex++)
            {
                singleChannelDataArray = multiChannelDataArray.extractSingleChannelDataArray(channelIndex, 2);
                dataArrayList.Add(singleChannelDataArray);
            }
            return dataArrayList;
        }

        /// <summary>
        /// Keeps both channels together in one array for storage and passes default output formats
        /// instead of fixed ones.
        /// </summary>
        public override DataArray convertMessageToDataArrayForStorage(String message)
        {
            return dataArrayFactory.createDataArrayFromDataLoggerMessage(message, getCurrentDateFormat(),
                getCurrentTimeFormat(), default(DateFormat.Type), default(TimeFormat.Type), hasId(), getSensors(), 2);
        }

        public override int getDataCollectionResponseTolerance()
        {
            return MAX_DATA_COLLECTION_INTERVAL_TOLERANCE;
        }

        /// <summary>
        /// Matches the literal channel count 2 used by the conversion methods; changing one without
        /// the others splits arrays wrongly.
        /// </summary>
        public override int getChannelCount()
        {
            return 2;
        }

        /// <summary>
        /// Sends the status command, parses the reply and copies the memory pointers, model, start
        /// and stop times, and the logging, log-interval and monitoring flags into a new
        /// DataLoggerStatus. Returns null when the reply cannot be parsed, so callers must check
        /// for null.
        /// </summary>
        public override DataLoggerStatus getDataLoggerStatus()
        {
            DataLoggerStatus dataLoggerStatus = null;
            GetDataLoggerStatusCmd cmd = new GetDataLoggerStatusCmd();
            sendMessageAndWait(cmd, getCommandResponseTolerance(), 6);
            if (null != cmd)
            {
                Program.Log.Debug("Response (LC3): " + cmd.GetResponse());
            }
            GetDataLoggerStatusResponse response = cmd.getParsedResponse();

            if (null != response)
            {
                GetArrayPointersResponse arrayPointers = response.MemoryLocationsResponse;
                // Memory status and the output and user positions come from the array-pointer part
                // of the parsed reply.
                dataLoggerStatus = new DataLoggerStatus(arrayPointers.MemoryStatus, arrayPointers.OutputPosition, arrayPointers.UserPosition);
                dataLoggerStatus.LoggerModel = response.LoggerModel;
                dataLoggerStatus.LoggingStartTime = response.LoggerStartTime;
                dataLoggerStatus.LoggingStopTime = response.LoggerStopTime;
                dataLoggerStatus.IsLoggingEnabled = response.IsLoggingEnabled;
                dataLoggerStatus.AreLogIntervalsEnabled = response.AreLogIntervalsEnabled;
                dataLoggerStatus.IsMonitoringEnabled = response.IsMonitoringEnabled;
                dataLoggerStatus.ScanInterval = response.ScanInterval;
            }

            return dataLoggerStatus;
        }

        public override double getZeroReadFormat()
        {
            return 1.0d;
        }

        /// <summary>
        /// Reads the battery slot of the latest data array and parses it with the invariant
        /// culture, so '.' is the decimal separator on any locale; e.g. "2.25" gives true and
        /// "2.30" gives false. A missing array, a null value or text that does not parse is logged
        /// and gives false, so false means either a good battery or no usable reading.
        /// </summary>
        public override bool isBatteryVoltageLow()
        {
            bool isLowVoltage = false;
            DataArray dataArray = getLatestDataArray();

            if (null != dataArray)
            {
                String voltage = dataArray.getValueAt(DataArray.getArrayIndexForBatteryVoltage());
                if (Program.Log.IsDebugEnabled)
                {
                    Program.Log.Debug("Battery voltage measured as: " + voltage);
                }
                try
                {
                    double d = Double.Parse(voltage, System.Globalization.CultureInfo.InvariantCulture);
                    if (d < ALKALINE_MIDBAND_LOW_VOLTS)
                        isLowVoltage = true;
                }
                catch (Exception e)
                {
                    Program.Log.Error("Battery voltage not available in latest data array", e);
                }
            }
            else
            {
                Program.Log.Error("Battery voltage not available - no data arrays found");
            }
            return isLowVoltage;
        }

        /// <summary>
        /// Nothing is saved while lastArrayNumber is below 0. A failed save is logged, not
        /// rethrown, and the in-memory UserPosition keeps the new value.
        /// </summary>
        public override void saveUserPosition()
        {
            if (lastArrayNumber > -1)
            {
                try
                {
                    _configuration.UserPosition = lastArrayNumber;
                    _configuration.save();
                }
                catch (CaltetixConfigurationException e)
                {
                    Program.Log.Error("ERROR saving user position - " + e);
                }
            }
        }

        //NOTE: It is assumed that all of the settings have been changed internally before having
        //been invoked.
        public override void uploadSettings()
        {
            // Sends settings in a fixed order: baud rate, array number display, interval mode,
            // logger ID, memory wrap, sensors, date and time formats, network, then delayed start
            // and stop times. Every command uses the single response tolerance read here.
            int dataResponseTolerance = getCommandResponseTolerance();
            //Attempt to change the baud rate only if necessary
            if (DirectBaudRate != _configuration.ConnDirectBaudRate)
            {
                // When the baud change fails, the saved state is restored and no further settings
                // are sent.
                if (!ChangeBaudRate())
                {
                    MessageBox.Show("Problem changing baud rate. Please try again.", "Communication failure");
                    restoreSavedStateWithLogging();
                    return;
                }
            }

            //Executes at 'normal' baud rate
            SetArrayNumberDisplayCmd setArrayDisplayCmd = new SetArrayNumberDisplayCmd();
            sendMessageAndWait(setArrayDisplayCmd, dataResponseTolerance);

            // The interval mode is switched before any interval is sent: single mode disables
            // logarithmic intervals and then sets one interval, while the other branch enables
            // them and then sends the list.
            if (_configuration.IsSingleIntervalEnabled)
            {
                SetLogarithmicIntervalsDisableCmd logIntervalsDisabledCmd = new SetLogarithmicIntervalsDisableCmd();
                sendMessageAndWait(logIntervalsDisabledCmd, dataResponseTolerance);
                //Set a single time interval
                setScanInterval(_configuration.IntervalLength);
            }
            else
            {
                SetLogarithmicIntervalsEnableCmd logIntervalsEnabledCmd = new SetLogarithmicIntervalsEnableCmd();
                sendMessageAndWait(logIntervalsEnabledCmd, dataResponseTolerance);
                //Submit list of time intervals
                setLogarithmicScanIntervals(_configuration.LogarithmicIntervals);
            }

            //Set the ID number to the configuration id (period since 2000),
            //meaning that data retrieved from now forward will have this
            //ID number attached to the end of the array.
            SetDataLoggerIdCmd setDataLoggerIdCmd = new SetDataLoggerIdCmd();
            //this is the "ID" since 2000, will be included in array
            setDataLoggerIdCmd.DataLoggerID = _configuration.Id;
            sendMessageAndWait(setDataLoggerIdCmd, dataResponseTolerance);

            //Set the wrap-around-memory command as configured
            SetMemoryWrapFormatCmd setWrapFormatCmd = new SetMemoryWrapFormatCmd(_configuration.IsMemoryWrappingEnabled);
            sendMessageAndWait(setWrapFormatCmd, dataResponseTolerance);
            // Thread.Sleep(0) only yields the rest of the time slice; it adds no fixed delay
            // around the sensor upload.
            Thread.Sleep(0);
            // The bool result is not checked, so the remaining settings are still sent if the
            // sensor upload returns early.
            uploadSensorInformation(_configuration.getSensorList());
            Thread.Sleep(0);
            //Set the day/month/year check
            SetDateFormatCmd setDateFormatCmd = new SetDateFormatCmd();
            setDateFormatCmd.DateFormatType = _configuration.DateFormatType;
            sendMessageAndWait(setDateFormatCmd, dataResponseTolerance);
            // The local format field is updated only after the command is sent, so it matches what
            // the logger was just given.
            currentDateFormat = _configuration.DateFormatType;

            //Set the time format
            SetTimeFormatCmd setTimeFormatCmd = new SetTimeFormatCmd();
            setTimeFormatCmd.TimeFormatType = _configuration.TimeFormatType;
            sendMessageAndWait(setTimeFormatCmd, dataResponseTolerance);
            currentTimeFormat = _configuration.TimeFormatType;

            //Check for network address usage
            if (_configuration.IsNetworkAddressEnabled && _configuration.ConnType == ConnectionType.SERIAL_PORT_CONNECTION)
            {
                //Set network address enable
                NetworkEnableCmd networkEnableCmd = new NetworkEnableCmd();
                sendMessageAndWait(networkEnableCmd, dataResponseTolerance);
                // Set to true in both branches; whether addressing is on is carried by
                // conn.setNetworkEnabled. A failed save below is only logged.
                _configuration.IsNetworkAddressEnabledSet = true;
                conn.setNetworkEnabled(true);

                try
                {
                    _configuration.save();
                }
                catch (CaltetixConfigurationException savee)
                {
                    Program.Log.Error("Configuration save failed during upload of settings", savee);
                }

                //Set the network address
                SetNetworkAddressCmd setNetworkAddressCmd = new SetNetworkAddressCmd();
                // The address is sent only after addressing is enabled and the connection has been
                // switched to it.
                setNetworkAddressCmd.setNetworkAddress(_configuration.ConnNetworkAddress);
                sendMessageAndWait(setNetworkAddressCmd, dataResponseTolerance);
            }
            else
            {
                //Set network address disable
                NetworkDisableCmd networkDisableCmd = new NetworkDisableCmd();
                sendMessageAndWait(networkDisableCmd, dataResponseTolerance);
                _configuration.IsNetworkAddressEnabledSet = true;
                conn.setNetworkEnabled(false);

                try
                {
                    _configuration.save();
                }
                catch (CaltetixConfigurationException savee)
                {
                    Program.Log.Error("Configuration save failed during upload of settings", savee);
                }
            }

            //Check the start logging time and send an appropriate command
            if (_configuration.IsStartTimeEnabled)
            {
                StartLoggingTimeCmd startLoggingTimeCmd = new StartLoggingTimeCmd(_configuration.StartTime);
                // An invalid start time shows a warning and skips this command, and the upload
                // carries on.
                if (startLoggingTimeCmd.validateTimeEntry())
                {
                    sendMessageAndWait(startLoggingTimeCmd, dataResponseTolerance);
                    sendMessageAndWait(new ConnectCmd(), dataResponseTolerance);
                    //Workaround for loggers that begin logging records dated at
                    //approximately 1/1/2000: logging is not restored to enabled
                    //after the upload.
                    sendMessageAndWait(new ConnectCmd(), dataResponseTolerance);
                    savedState.IsLoggingEnabled = false;
                }
                else
                {
                    MessageBox.Show("Invalid logging start time detected.\nDelayed start logging command not executed.",
                        "Upload settings warning");
                }
            }

            //Check the stop logging time and send an appropriate command
            if (_configuration.IsStopTimeEnabled)
            {
                StopLoggingTimeCmd stopLoggingTimeCmd = new StopLoggingTimeCmd(_configuration.StopTime);
                // Same handling as the start time: an invalid entry is not sent and the warning
                // does not stop anything else.
                if (stopLoggingTimeCmd.validateTimeEntry())
                {
                    sendMessageAndWait(stopLoggingTimeCmd, dataResponseTolerance);
                }
                else
                {
                    MessageBox.Show("Invalid logging stop time detected.\nDelayed stop logging command not executed.",
                        "Upload settings warning");
                }
            }
        }

        /// <summary>
        /// Sends one setup command per enabled, non-null sensor. Disabled sensors send nothing but
        /// still count toward the shared temperature-unit flag, which is then written back to every
        /// non-null sensor. A NotSupportedException while building a command returns false at once,
        /// leaving later sensors unsent and every flag unchanged.
        /// </summary>
        public bool uploadSensorInformation(List<SensorConfig> sensorList)
        {
            bool result = false;
            //Temperatures are converted to F only if every sensor is set to
            //convert its temperature to F.
            bool isConvertTempToF = true;

            // This is also assumed to be zero based. Zero records the 0th sensor
            // channel is actually sensor 1.
            int myZeroBasedIndex = 0;

            int sensorTypeCode = 0;
            int dataResponseTolerance = getCommandResponseTolerance();

            foreach (var mySensor in sensorList)
            {
                if (null == mySensor)
                    continue;

                // ChannelNumber is sent unchanged as the channel index.
                myZeroBasedIndex = mySensor.ChannelNumber;
                Program.Log.Debug("Upload settings - set sensor " + myZeroBasedIndex + " information");

                SetSensorInformationCmd cmd = null;

                if (mySensor.IsSensorEnabled)
                {
                    sensorTypeCode = SensorModel.getSensorCode(mySensor.Model);
                    double conversionFactor = mySensor.ConversionFactor;

                    //Must multiply gain by the units type conversion
                    try
                    {
                        // Linear sensors send their zero reading, scaled gage factor and offset.
                        // Other sensors send false and three polynomial coefficients, each
                        // multiplied by the conversion factor; e.g. a coefficient A of 0.001 with
                        // a conversion factor of 2 is sent as 0.002.
                        if (mySensor.IsLinear)
                        {
                            var GageFactor = mySensor.GageFactor;
                            // Zero means the conversion factor alone; otherwise the product is
                            // used, e.g. 1.5 × 2.0 = 3.0.
                            if (GageFactor == 0.0d)
                                GageFactor = conversionFactor;
                            else
                                GageFactor = conversionFactor * GageFactor;

                            // For digits-only output the zero reading is sent as 0.
                            double zeroAdjustment = mySensor.OutputCalcType == OutputCalculation.Type.DIGITS_ONLY ? 0 : mySensor.ZeroReading;
                            cmd = new SetSensorInformationCmd(myZeroBasedIndex, true, sensorTypeCode, zeroAdjustment, GageFactor, mySensor.Offset);
                        }
                        else
                            cmd = new SetSensorInformationCmd(myZeroBasedIndex, false, sensorTypeCode, mySensor.PolynomialCoefficientA * conversionFactor, mySensor.PolynomialCoefficientB * conversionFactor, mySensor.PolynomialCoefficientC * conversionFactor);
                    }
                    catch (NotSupportedException ex)
                    {
                        // Logged at debug level only; the caller sees just the false result.
                        Program.Log.Debug("Bad sensor setup! " + ex.Message);
                        return false;
                    }

                    // These two sensor codes are sent with sendMessageAndWaitForEnter; every other
                    // code uses the normal wait with the inter-command sleep.
                    if (sensorTypeCode == SensorModel.DUAL_THERM || sensorTypeCode == SensorModel.VSP_4200)
                        sendMessageAndWaitForEnter(cmd, dataResponseTolerance);
                    else
                        sendMessageAndWait(cmd, dataResponseTolerance, Caltetix.Protocol.MessageProtocol.MAX_SLEEP_BETWEEN_COMMANDS);
                }

                // One sensor without F conversion turns it off for all of them: flags true, false
                // become false, false.
                isConvertTempToF = isConvertTempToF && mySensor.IsConvertTempToF;

                // The pause runs after every non-null sensor, including disabled ones.
                Utils.Sleep(50);
            }

            foreach (var mySensor in sensorList)
            {
                if (null == mySensor)
                    continue;

                mySensor.IsConvertTempToF = isConvertTempToF;
            }

            sensor = null;
            return result;
        }

        /// <summary>
        /// Reads the sensor table and checks channel 0, or channel 1 when channel 0 is disabled;
        /// channel 1 is not itself checked for being enabled. A missing reply or any non-MEMS type
        /// gives false.
        /// </summary>
        public override bool verifyModel()
        {
          int channel = 0;
          SensorType type = SensorType.INVALID;

          GetSensorInformationCmd cmd = new GetSensorInformationCmd();
          sendMessageAndWait(cmd, getCommandResponseTolerance(), 2);

          GetSensorInformationCmdResponse response = cmd.getParsedResponse();
          if (null != response)
          {
            if (false == response.isSensorEnabled(channel))
              channel++;
            
            int sensorCode = response.getGageType(channel);
            type = SensorModel.GetTypeFromCode(sensorCode);
            // Only the MEMS sensor types an LC3 takes confirm the model.
            if ( type == SensorType.MEMS_INT || type == SensorType.MEMS_EXT_UNI || type == SensorType.MEMS_EXT_BI )
              return true;
          }
            return false;
        }
        #endregion Methods
    }
}
