/*
 * Drives a multi-channel data logger by building command objects and sending them through
 * sendMessageAndWait. It also parses the logger's replies and file records into per-channel
 * DataArray objects for storage, output and export. The abstract base class does the shared work:
 * calibrating base readings, uploading settings, collecting downloaded records and building export
 * headers. The 16-channel subclass supplies the channel count and the parsing into single-channel
 * arrays. Calibration follows a fixed order: save the logger state, neutralise the channel
 * settings, take one reading, send the real settings back, then restore the saved state. Shared
 * state lives in the inherited _configuration, savedState, the cached sensor and lastArrayNumber.
 */
using System;
using System.Collections.Generic;
using System.Text;


using Caltetix.Protocol;
using Caltetix.Model.Array;
using Caltetix.util;
using JallaNix.Workspace.Configuration;
using JallaNix.Workspace.Conversions;
using Caltetix.Protocol.Response;
using Caltetix.Protocol.lc2x4;
using Caltetix.Protocol.lc2x4.Response;
using Caltetix.Model;
using JallaNix.Workspace.Models;

namespace Caltetix.Model
{
    /// <summary>
    /// Base for loggers with several channels. Subclasses supply getChannelCount and the
    /// conversions from messages and file records to DataArray lists, and the methods here rely on
    /// those conversions returning one array per channel.
    /// </summary>
    public abstract class DataLoggerMultiChannel : DataLogger
    {
        protected DataLoggerMultiChannel(DataLoggerConfig configuration, MultiChannelDataArrayFactory dataArrayFactory)
            : base(configuration, dataArrayFactory)
        {
        }

        /// <summary>
        /// Returns the raw reading of one channel as a string. The channel's zero reading, factor
        /// and offset are neutralised for the read and set to their real values afterwards. If the
        /// logger sends no reply, the result is "0.0" rather than null.
        /// </summary>
        public override string calibrateBaseReading(SensorConfig sensorConfig)
        {
            string reading = null;

            // The data array format is refreshed before the state is saved, so the single read
            // below is parsed with the logger's current date and time formats.
            updateDataArrayFormat();
            DataLoggerState newState = saveCurrentStateWithLogging().Clone();

            // A gage factor of 0 means it is unused and the conversion factor is sent alone.
            // Otherwise the two are multiplied: for example, a gage factor of 2 and a conversion
            // factor of 0.5 give 1.0.
            double convertionFactorGF = sensorConfig.GageFactor;
            if (convertionFactorGF == 0)
            {
                convertionFactorGF = sensorConfig.ConversionFactor;
            }
            else
            {
                convertionFactorGF = sensorConfig.ConversionFactor * convertionFactorGF;
            }

            // The channel is set to a zero reading of 0, a factor of 1 and an offset of 0, so the
            // next single read gives the raw value. The adjusted factor worked out above is sent
            // back with the real zero reading and offset after the read.
            SetSensorInformationCmd setSensorInfoCmd =
                new SetSensorInformationCmd(sensorConfig.ChannelNumber, true, SensorModel.getSensorCode(sensorConfig.Model), 0, 1, 0);

            sendMessageAndWait(setSensorInfoCmd, MessageProtocol.MAX_COMMAND_TIMEOUT, 2);

            // testDataArray stays null when no reply arrives, which makes the method return "0.0".
            DataArray testDataArray = null;
            ReadSingleArrayCmd singleArrayCmd = new ReadSingleArrayCmd();
            sendMessageAndWait(singleArrayCmd, getCommandResponseTolerance());
            if (null != singleArrayCmd.GetResponse())
            {
                String response = singleArrayCmd.GetResponse();
                List<Sensor> sensors = getSensors();
                List<DataArray> dataArrays = convertMessageToDataArrayForOutput(response);

                // SensorIndex selects one entry from the per-channel list, so it must lie within
                // that list (0 to 15 for the 16-channel logger).
                testDataArray = dataArrays[sensorConfig.SensorIndex];
            }

            // The real zero reading, the combined factor and the offset are sent back whether or
            // not the read produced a reply.
            setSensorInfoCmd =
                new SetSensorInformationCmd(sensorConfig.ChannelNumber, true, SensorModel.getSensorCode(sensorConfig.Model),
                                                sensorConfig.ZeroReading, convertionFactorGF, sensorConfig.Offset);
            sendMessageAndWait(setSensorInfoCmd, MessageProtocol.MAX_COMMAND_TIMEOUT, 2);

            // Logging is stopped before the scan interval is reset and the saved state is
            // restored, so the restore decides whether logging resumes.
            stopLogging();

            reading = testDataArray != null ? testDataArray.Measurement : null;

            setScanInterval(this._configuration.IntervalLength);
            // The clone taken at the start replaces savedState, so the restore returns the logger
            // to its state from before calibration.
            this.savedState = newState;
            restoreSavedStateWithLogging();

            return reading == null ? "0.0" : reading;
        }

        /// <summary>
        /// Calibrates every enabled sensor with a single read. The returned list holds two strings
        /// per parsed channel array, its measurement followed by its sensor temperature, in channel
        /// order. That makes 32 entries for a 16-channel logger, and an empty list if the logger
        /// does not reply.
        /// </summary>
        public override List<string> calibrateBaseReadings(List<SensorConfig> sensorConfigList)
        {
            List<String> readingList = new List<String>();

            updateDataArrayFormat();
            DataLoggerState newState = saveCurrentStateWithLogging();

            double convertionFactorGF;
            SetSensorInformationCmd setSensorInfoCmd;

            // The factor sent for the raw read depends on the firmware: 1 from revision 3.1 on, -1
            // before it.
            double convertionFactor = getZeroReadFormat();
            foreach (SensorConfig sensorInfo in sensorConfigList)
            {
                // Disabled sensors are skipped both here and in the restore loop, so their
                // settings on the logger stay as they were.
                if (sensorInfo.IsSensorEnabled)
                {
                    setSensorInfoCmd =
                        new SetSensorInformationCmd(sensorInfo.ChannelNumber, true, SensorModel.getSensorCode(sensorInfo.Model), 0, convertionFactor, 0);
                    sendMessageAndWait(setSensorInfoCmd, MessageProtocol.MAX_COMMAND_TIMEOUT, 2);
                }
            }

            ReadSingleArrayCmd singleArrayCmd = new ReadSingleArrayCmd();
            sendMessageAndWait(singleArrayCmd, getCommandResponseTolerance());

            if (null != singleArrayCmd.GetResponse())
            {
                String response = singleArrayCmd.GetResponse();
                List<DataArray> dataArrays = convertMessageToDataArrayForOutput(response);
                // One array is expected per channel; each contributes its measurement and its
                // temperature column, read at the index DataArray reports for sensor temperature.
                foreach (DataArray dataArray in dataArrays)
                {
                    readingList.Add(dataArray.Measurement);
                    readingList.Add(dataArray.getValueAt(DataArray.getArrayIndexForSensorTemp()));
                }
            }

            foreach (SensorConfig sensorInfo in sensorConfigList)
            {
                if (sensorInfo.IsSensorEnabled)
                {
                    // A result of -999999 from GetAdjustedGageFactor is treated as a missing
                    // output calculation method. The exception then leaves the remaining sensors
                    // unrestored and skips the stop and the state restore below.
                    convertionFactorGF = GetAdjustedGageFactor(sensorInfo, true);
                    if (convertionFactorGF == -999999)
                        throw new CaltetixConfigurationException("Output calculation method not set.");

                    // Same rule as for a single sensor: 0 means the conversion factor is sent
                    // alone, any other value is multiplied by it.
                    if (convertionFactorGF == 0)
                    {
                        convertionFactorGF = sensorInfo.ConversionFactor;
                    }
                    else
                    {
                        convertionFactorGF *= sensorInfo.ConversionFactor;
                    }

                    setSensorInfoCmd =
                        new SetSensorInformationCmd(sensorInfo.ChannelNumber, true, SensorModel.getSensorCode(sensorInfo.Model),
                                                        sensorInfo.ZeroReading, convertionFactorGF, sensorInfo.Offset);               
                    sendMessageAndWait(setSensorInfoCmd, MessageProtocol.MAX_COMMAND_TIMEOUT, 2);
                }
            }
           
            stopLogging();

            setScanInterval(this._configuration.IntervalLength);
            restoreSavedStateWithLogging();

            return readingList;
        }

        /// <summary>
        /// Handles one downloaded line. A line with a comma is parsed as a data record and written
        /// out, and 0 is returned. A line with "UP:" marks the end of the download and returns 1.
        /// Any other line returns 0, and any exception returns -1.
        /// </summary>
        public override int collectData(string message)
        {
            int returnValue = 0;
            int dateIndex = 0;
            int timeIndex = 0;

            DataArray dataArray = null;
            try
            {
                // The comma test comes first, so a line with both a comma and "UP:" is stored as
                // data.
                if (message.Contains(","))
                {
                    // now convert to a data array
                    dataArray = convertMessageToDataArrayForStorage(message);
                    dateIndex = DataArray.getArrayIndexForDate();
                    timeIndex = DataArray.getArrayIndexForTime();
                    // The date and time columns of the record are joined with a space and kept as
                    // the last array date downloaded.
                    lastArrayDateDownloaded = dataArray.getValueAt(dateIndex) + " " + dataArray.getValueAt(timeIndex);
                    writeData(dataArray.toString());
                }
                else if (message.Contains("UP:"))
                {
                    // The next array number is one past the user position: a parsed position of
                    // 120 sets lastArrayNumber to 121. The last download date is saved after it.
                    lastArrayNumber = parseUserPosition(message) + 1;

                    saveLastDateDownloaded();

                    returnValue = 1;
                }
            }
            catch (Exception e)
            {
                Program.Log.Debug("ERROR in MultichannelDataLogger:collectData: " + e.Message);
                returnValue = -1;
            }

            return returnValue;
        }

        public override string convertDataFileRecordForExport(string message, DateFormat.Type dft, TimeFormat.Type tft)
        {
            // The Month-Day file format is exported as year, month and day in their own columns,
            // under the three headers getHeaders writes for it.
            if (dft == DateFormat.Type.DATE_FORMAT_MMDD)
            {
                dft = DateFormat.Type.YEAR_SEPARATOR_MONTH_SEPARATOR_DAY;
            }

            // The record is parsed with this logger's channel count and the separator character
            // set in the configuration for exports.
            DataArray dataArray = dataArrayFactory.createDataArrayFromDataFileRecord(
                message, dft, tft,
                getChannelCount(), DataExportUtility.GetSeparatorChar(this.Configuration.ExportSeparatorChar));

            return dataArray.toString();
        }

        public override int getCommandResponseTolerance()
        {
            // Base tolerance of 6 plus the connection's response delay factor, for example 6 + 4 =
            // 10. Without a connection the tolerance is 6.
            return MAX_RESPONSE_INTERVAL_TOLERANCE + (this.conn != null ? this.conn.getResponseDelayFactor() : 0);
        }

        /// <summary>
        /// Built lazily from the first sensor configuration and cached in this.sensor. It stays
        /// null, and is retried on the next call, while the list is empty or its first entry is
        /// null.
        /// </summary>
        public override Sensor getCurrentSensor()
        {
            if (null == this.sensor)
            {
                SensorConfig config = null;

                if (this._configuration.getSensorList() != null &&
                   this._configuration.getSensorList().Count != 0)
                {
                    config = this._configuration.getSensorList()[0];

                    if (null != config)
                    {
                        this.sensor = new Sensor(config);
                    }
                }
            }

            return this.sensor;
        }

        public override DataLoggerStatus getDataLoggerStatus()
        {
            DataLoggerStatus status = null;
            GetDataLoggerStatusCmd dlStatusCmd = new GetDataLoggerStatusCmd();

            // The reply is parsed into a status only when it contains the memory locations
            // section. Otherwise the method returns null, which verifyModel reads as a mismatch.
            sendMessageAndWait(dlStatusCmd, getCommandResponseTolerance(), 6);

            // This check is always true, because the command was just constructed. A reply without
            // the memory line is what leaves the returned status null.
            if (null != dlStatusCmd)
            {
                Program.Log.Debug("Response: " + dlStatusCmd.GetResponse());
            }

            GetDataLoggerStatusResponse parsed = dlStatusCmd.getParsedResponse();
            if (parsed != null && parsed.MemoryLocationsResponse != null)
            {
                GetArrayPointersResponse memResponse = parsed.MemoryLocationsResponse;
                status = new DataLoggerStatus(memResponse.MemoryStatus, memResponse.OutputPosition, memResponse.UserPosition);
                status.LoggerModel = parsed.LoggerModel;
                status.IsLoggingEnabled = parsed.IsLoggingEnabled;
                status.AreLogIntervalsEnabled = parsed.AreLogIntervalsEnabled;
                status.IsMonitoringEnabled = parsed.IsMonitoringEnabled;
                status.ScanInterval = parsed.ScanInterval;
            }

            return status;
        }

        public override string getHeaders(DateFormat.Type dft, TimeFormat.Type tft)
        {
            return getHeaders(dft, tft, Caltetix.Model.Array.DataArray.HDR_SEPARATOR);            
        }

        /// <summary>
        /// Builds one header line. The column order is logger name, date headers, time headers,
        /// voltage and internal temperature, then all reading headers, then all external
        /// temperature headers, and finally the array number.
        /// </summary>
        public override string getHeaders(DateFormat.Type dft, TimeFormat.Type tft, string separator)
        {
            int channelCount = 0;
            StringBuilder header = new StringBuilder();

            header.Append(DataArray.HDR_LoggerName).Append(separator);

            // The date and time header text comes from the factory, which also appends the
            // separators it needs.
            header.Append(dataArrayFactory.getDateHeaders(dft, separator));

            // The YEAR_RELATIVE_AT_24_HRS date format has no separate time columns in its header.
            if(dft != DateFormat.Type.YEAR_RELATIVE_AT_24_HRS)
                header.Append(dataArrayFactory.getTimeHeaders(tft, separator));

            header.Append(DataArray.HDR_VOLTAGE).Append(separator)
                  .Append(DataArray.HDR_INTERNAL_TEMP).Append(separator);

            channelCount = getChannelCount();
            StringBuilder readingHeader = new StringBuilder();
            StringBuilder sensorTemp = new StringBuilder();
            // Channels are numbered from 1. A channel gets its sensor name in parentheses only if
            // the sensor list has an entry at that position. With 16 channels and 2 configured
            // sensors, channels 3 to 16 get no name.
            for (int i = 1; i <= channelCount; i++)
            {
                string sensorName = "";
                if (this._configuration.SensorList != null && this._configuration.SensorList.Count >= i)
                {
                    sensorName = String.Format(" ({0})", this._configuration.SensorList[i - 1].Name);
                }

                readingHeader.Append(DataArray.HDR_READING).Append(i).Append(sensorName).Append(separator);
                sensorTemp.Append(DataArray.HDR_EXTERNAL_TEMP).Append(i).Append(sensorName).Append(separator);
            }

            // Readings and temperatures are built in separate builders, so every reading column
            // comes before every temperature column instead of the two alternating.
            header.Append(readingHeader).Append(sensorTemp).Append(DataArray.HDR_ARRAY_NUMBER);

            return header.ToString();
        }

        /// <summary>
        /// Returns one Sensor for each non-null configuration, in list order. Null entries are
        /// dropped, so a later sensor moves up one place in the list.
        /// </summary>
        protected List<Sensor> getSensors()
        {
            List<Sensor> sensors = new List<Sensor>();

            foreach (SensorConfig config in this._configuration.getSensorList())
            {
                if (null != config)
                {
                    sensors.Add(new Sensor(config));
                }
            }

            return sensors;
        }

        /// <summary>
        /// Firmware 3.1 or later gives 1, anything older gives -1: for example 3.0 gives -1, 3.2
        /// gives 1 and 4.0 gives 1.
        /// </summary>
        public override double getZeroReadFormat()
        {
            int majorRev = currentFirmwareVersion.MajorRevision;
            int minorRev = currentFirmwareVersion.MinorRevision;

            if ((majorRev > 3) || ((majorRev == 3) && (minorRev >= 1)))
                return 1;
            return -1;
        }

        public override bool isMultichannel()
        {
            return true;
        }

        /// <summary>
        /// Returns false when there is no current sensor, for example when the sensor list is
        /// empty.
        /// </summary>
        public override bool isConversionToFahrenheitEnabled()
        {
            Sensor sensor = getCurrentSensor();
            if (null != sensor && sensor.IsConversionToFahrenheitEnabled)
            {
                return true;
            }
            return false;
        }

        public override bool isSingleReadSupported()
        {
            return true;
        }

        /// <summary>
        /// Sends the whole configuration in this order: baud rate, array number display, scan
        /// intervals, logger id, memory wrap, sensor information, date and time formats, start and
        /// stop times, network address.
        /// </summary>
        public override void uploadSettings()
        {
            int delay = this.getCommandResponseTolerance();

            Program.Log.Debug("Upload settings - save current state");

            // When the baud rates differ and a change is not allowed, the configuration takes the
            // logger's current rate. A failed change restores the saved state and returns before
            // any other setting is sent.
            if (this.DirectBaudRate != this._configuration.ConnDirectBaudRate)
            {
                if (AllowBaudRateChange())
                {
                    if (!ChangeBaudRate())
                    {
                        Program.Log.Error("Failed to change baud rate");
                        restoreSavedStateWithLogging();
                        return;
                    }
                }
                else
                    this._configuration.ConnDirectBaudRate = this.DirectBaudRate;
            }

            // Thread.Sleep(0) only gives up the rest of the thread's time slice between commands.
            System.Threading.Thread.Sleep(0);
            
            SetArrayNumberDisplayCmd arrayDisplaycmd = new SetArrayNumberDisplayCmd();
            sendMessageAndWait(arrayDisplaycmd, delay);
            System.Threading.Thread.Sleep(0);

            Program.Log.Debug("Upload settings - set scan interval");

            // A single interval disables logarithmic intervals and sends the interval length.
            // Otherwise logarithmic intervals are enabled and the configured list is sent.
            if (this._configuration.IsSingleIntervalEnabled)
            {
                SetLogarithmicIntervalsDisableCmd singleScanIntervalCmd = new SetLogarithmicIntervalsDisableCmd();
                sendMessageAndWait(singleScanIntervalCmd, delay);
                setScanInterval(this._configuration.IntervalLength);
            }
            else
            {
                SetLogarithmicIntervalsEnableCmd multiScanIntervalsCmd = new SetLogarithmicIntervalsEnableCmd();
                sendMessageAndWait(multiScanIntervalsCmd, delay);
                setLogarithmicScanIntervals(this._configuration.LogarithmicIntervals);
            }
            System.Threading.Thread.Sleep(0);

            Program.Log.Debug("Upload settings - set Datalogger id");

            SetDataLoggerIdCmd setDLIdCommand = new SetDataLoggerIdCmd();
            setDLIdCommand.DataLoggerID = this._configuration.Id;
            sendMessageAndWait(setDLIdCommand, delay);
            System.Threading.Thread.Sleep(0);

            SetMemoryWrapFormatCmd memWrapFormatCmd =
                new SetMemoryWrapFormatCmd(this._configuration.IsMemoryWrappingEnabled);
            sendMessageAndWait(memWrapFormatCmd, delay);
            System.Threading.Thread.Sleep(0);

            uploadSensorInformation(this._configuration.getSensorList());

            // A longer pause of 150 ms follows the sensor uploads, before the date and time
            // formats are sent with a wait value of 5.
            System.Threading.Thread.Sleep(150);

            Program.Log.Debug("Upload settings - set date format");
            SetDateFormatCmd dateFormatCmd = new SetDateFormatCmd();
            dateFormatCmd.DateFormatType = this._configuration.DateFormatType;
            sendMessageAndWait(dateFormatCmd, 5);
            // The current formats are recorded right after they are sent, so later parsing of
            // messages uses the formats just configured.
            this.currentDateFormat = this._configuration.DateFormatType;

            Program.Log.Debug("Upload settings - set time format");
            SetTimeFormatCmd timeFormatCmd = new SetTimeFormatCmd();
            timeFormatCmd.TimeFormatType = this._configuration.TimeFormatType;
            sendMessageAndWait(timeFormatCmd, 5);
            this.currentTimeFormat = this._configuration.TimeFormatType;

            System.Threading.Thread.Sleep(50);

            // A start time that fails validation is only logged, and the upload goes on. A valid
            // one is followed by a connect command, and savedState is marked as not logging.
            if (this._configuration.IsStartTimeEnabled)
            {
                StartLoggingTimeCmd startTimeCmd = new StartLoggingTimeCmd(this._configuration.StartTime);
                if (startTimeCmd.validateTimeEntry())
                {
                    sendMessageAndWait(startTimeCmd, delay);
                    sendMessageAndWait(new ConnectCmd(), delay);
                    // do our virtual equiv of starting log for now
                    savedState.IsLoggingEnabled = false;
                }
                else
                {
                    Program.Log.Debug("Invalid logging start time detected.");
                }
            }

            if (this._configuration.IsStopTimeEnabled)
            {
                StopLoggingTimeCmd stopTimeCmd = new StopLoggingTimeCmd(this._configuration.StopTime);
                if (stopTimeCmd.validateTimeEntry())
                {
                    sendMessageAndWait(stopTimeCmd, delay);
                }
                else
                {
                    Program.Log.Debug("Invalid logging stop time detected.");
                }
            }
            // The network address is enabled only for serial port connections; every other case
            // sends a disable command. Both branches mark the setting as applied and save the
            // configuration, and a failed save is logged without stopping the upload.
            if (this._configuration.IsNetworkAddressEnabled && this._configuration.ConnType == ConnectionType.SERIAL_PORT_CONNECTION)
            {
                NetworkEnableCmd networkEnableCmd = new NetworkEnableCmd();
                sendMessageAndWait(networkEnableCmd, delay);
                this._configuration.IsNetworkAddressEnabledSet = true;
                try
                {
                    this._configuration.save();
                }
                catch (CaltetixConfigurationException e1)
                {
                    Program.Log.Error("Configuration save failed during upload of settings", e1);
                }

                SetNetworkAddressCmd netAddr = new SetNetworkAddressCmd();
                netAddr.setNetworkAddress(this._configuration.ConnNetworkAddress);
                sendMessageAndWait(netAddr, delay);
            }
            else
            {
                NetworkDisableCmd networkDisableCmd = new NetworkDisableCmd();
                sendMessageAndWait(networkDisableCmd, delay);
                this._configuration.IsNetworkAddressEnabledSet = true;
                try
                {
                    this._configuration.save();
                }
                catch (CaltetixConfigurationException e1)
                {
                    Program.Log.Error("Configuration save failed during upload of settings", e1);
                }
            }
            
            Program.Log.Debug("Upload settings - restore saved settings");
        }

        /// <summary>
        /// Sends one set-sensor-information command per non-null configuration. Enabled sensors get
        /// their model code and disabled ones get 0. Afterwards the cached sensor is cleared so the
        /// next getCurrentSensor rebuilds it.
        /// </summary>
        public bool uploadSensorInformation(List<SensorConfig> sensorList)
        {
            bool responseReceived = false;
            int delay = this.getCommandResponseTolerance();

            int modelNumber = 0;

            foreach (SensorConfig sensorInfo in sensorList)
            {
                if (null != sensorInfo)
                {
                    Program.Log.Debug("Upload settings - set sensor information");
                    SetSensorInformationCmd setSensorInfoCmd = null;

                    double conversionFactorGF = sensorInfo.ConversionFactor;

                    modelNumber = sensorInfo.IsSensorEnabled ? SensorModel.getSensorCode(sensorInfo.Model) : 0;

                    // linear
                    if (sensorInfo.IsLinear)
                    {
                        // Linear sensors use the adjusted gage factor with the same rules as
                        // calibration: -999999 throws, 0 means the conversion factor alone, and
                        // anything else is multiplied by it.
                        conversionFactorGF = GetAdjustedGageFactor(sensorInfo, true);
                        if (conversionFactorGF == -999999)
                            throw new CaltetixConfigurationException("Output calculation method not set.");

                        if (conversionFactorGF == 0)
                        {
                            conversionFactorGF = sensorInfo.ConversionFactor;
                        }
                        else
                        {
                            conversionFactorGF *= sensorInfo.ConversionFactor;
                        }

                        // Digits-only output is uploaded with a zero reading of 0. Other linear types
                        // send their configured zero reading.
                        double zeroReading = (sensorInfo.OutputCalcType == OutputCalculation.Type.DIGITS_ONLY) ?
                                             0 : sensorInfo.ZeroReading;

                        setSensorInfoCmd =
                            new SetSensorInformationCmd(sensorInfo.ChannelNumber, true, modelNumber,
                                                        zeroReading, conversionFactorGF, sensorInfo.Offset);
                    }
                    else // polynomial
                    {
                        // Polynomial coefficients are sent scaled by the conversion factor and by
                        // a fixed power of ten: A times 1,000,000, B times 1000, C unchanged. For
                        // example, with a factor of 1, A = 0.000002, B = 0.003 and C = 1 are sent
                        // as 2, 3 and 1.
                        setSensorInfoCmd =
                            new SetSensorInformationCmd(sensorInfo.ChannelNumber, sensorInfo.IsLinear, modelNumber,
                                                        sensorInfo.PolynomialCoefficientA * conversionFactorGF * 1000000,
                                                        sensorInfo.PolynomialCoefficientB * conversionFactorGF * 1000,
                                                        sensorInfo.PolynomialCoefficientC * conversionFactorGF);
                    }

                    // Enabled sensors are sent with sendMessageAndWait and a value of 2, while
                    // disabled sensors use sendMessageAndWaitForEnter.
                    if (sensorInfo.IsSensorEnabled)
                    {
                        sendMessageAndWait(setSensorInfoCmd, delay, 2);
                    }
                    else
                    {
                        sendMessageAndWaitForEnter(setSensorInfoCmd, delay);
                    }

                    // A 50 ms pause separates the commands of consecutive sensors.
                    System.Threading.Thread.Sleep(50);
                }
            }

            sensor = null; // null out the sensor and have it recreated since settings have changed

            return responseReceived;
        }

        /// <summary>
        /// Base response tolerance used by getCommandResponseTolerance before the connection's
        /// delay factor is added.
        /// </summary>
        protected static int MAX_RESPONSE_INTERVAL_TOLERANCE = 6;
    } // end class DataLoggerMultiChannel

    /// <summary>
    /// Sixteen-channel logger. It splits each parsed record into 16 single-channel arrays and
    /// checks the model reported by the logger against LC2x16.
    /// </summary>
    public class DataLoggerLCx16 : DataLoggerMultiChannel
    {
        /// <summary>
        /// Tolerance this model returns from getDataCollectionResponseTolerance.
        /// </summary>
        private static int MAX_DATA_COLLECTION_INTERVAL_TOLERANCE = 16;

        public DataLoggerLCx16(DataLoggerConfig config)
            : base(config, new MultiChannelDataArrayFactory())
        {
        }

        /// <summary>
        /// File records are always parsed as year-dash-month-dash-day dates with standard time,
        /// whatever format the logger uses now.
        /// </summary>
        public override List<DataArray> convertDataFileRecordToDataArray(string message)
        {
            List<DataArray> dataArrays = new List<DataArray>(16);

            // The cast requires the factory to return a DataArray16Channel for 16 channels; any
            // other type throws an InvalidCastException.
            DataArray16Channel dataArray16Ch =
                (DataArray16Channel)dataArrayFactory.createDataArrayFromDataFileRecord(
                        message, DateFormat.Type.YEAR_DASH_MONTH_DASH_DAY, TimeFormat.Type.STANDARD_TIME, 16);

            DataArray child = null;
            // Channels are extracted by zero-based index 0 to 15, so list position i holds channel
            // i + 1.
            for (int i = 0; i < 16; i++)
            {
                child = dataArray16Ch.extractSingleChannelDataArray(i, 16);
                dataArrays.Add(child);
            }

            return dataArrays;
        }

        /// <summary>
        /// Stored records are parsed from the logger's current date and time formats, with the
        /// Julian date and hour-minute time types also passed to the factory.
        /// </summary>
        public override DataArray convertMessageToDataArrayForStorage(string message)
        {
            return dataArrayFactory.createDataArrayFromDataLoggerMessage(
                message, getCurrentDateFormat(), getCurrentTimeFormat(), DateFormat.Type.DATE_FORMAT_JULIAN, TimeFormat.Type.HOUR_MINUTE, hasId(), getSensors(), 16);
        }

        public override List<DataArray> convertMessageToDataArrayForOutput(string message)
        {
            List<DataArray> dataArrays = new List<DataArray>(16);

            // Unlike storage, output parsing passes the year-dash-month-dash-day type and the
            // current time format instead of the Julian and hour-minute types.
            DataArray16Channel dataArray16Ch =
                (DataArray16Channel)dataArrayFactory.createDataArrayFromDataLoggerMessage(
                    message, getCurrentDateFormat(), getCurrentTimeFormat(), DateFormat.Type.YEAR_DASH_MONTH_DASH_DAY, getCurrentTimeFormat(), hasId(), getSensors(), 16);

            DataArray child = null;
            for (int i = 0; i < 16; i++)
            {
                child = dataArray16Ch.extractSingleChannelDataArray(i, 16);
                dataArrays.Add(child);
            }

            return dataArrays;
        }

        public override int getChannelCount()
        {
            return 16;
        }

        public override int getDataCollectionResponseTolerance()
        {
            return MAX_DATA_COLLECTION_INTERVAL_TOLERANCE;
        }

        /// <summary>
        /// This model always reports the battery voltage as not low.
        /// </summary>
        public override bool isBatteryVoltageLow()
        {
            bool batteryVoltageLow = false;
            return batteryVoltageLow;
        }

        /// <summary>
        /// Stores the last array number as the user position and saves the configuration. Values of
        /// -1 or less are ignored, and a failed save is logged rather than thrown.
        /// </summary>
        public override void saveUserPosition()
        {
            if (lastArrayNumber > -1)
            {
                try
                {
                    this._configuration.UserPosition = lastArrayNumber;
                    this._configuration.save();
                }
                catch (Exception e)
                {
                    Program.Log.Error<Exception>("ERROR saving user position - ", e);
                }
            }
        }

        /// <summary>
        /// Asks the logger for its status and accepts it only if the reported model is LC2x16.
        /// </summary>
        public override bool verifyModel()
        {
            DataLoggerStatus status = this.getDataLoggerStatus();
            // No status read gives false.
            return (status != null && status.LoggerModel == DataLoggerModel.DataLoggerModels.LC2x16);
        }
    }
}
