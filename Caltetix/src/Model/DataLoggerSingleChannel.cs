/*
 * Provides the shared behaviour of one-channel loggers: it installs a
 * SingleChannelDataArrayFactory and sends every message and file-record conversion through it.
 * Each conversion passes fixed formats: storage asks for a Julian date, output asks for a dashed
 * date, and export swaps the file date format for a separated one. Device work is done by building
 * command objects and passing them to sendMessageAndWait, with a wait taken from
 * getCommandResponseTolerance. The calibration methods snapshot the logger state, switch the
 * logger to linear conversion and take a reading. They then call uploadConversionSettings to put
 * the configured conversion back before restoring the snapshot and the scan interval. The first
 * entry of the configured sensor list is treated as the logger's only sensor.
 */
using System;
using System.Collections.Generic;
using JallaNix.Workspace.Conversions;
using JallaNix.Workspace.Models;
using JallaNix.Workspace.Configuration;
using Caltetix.Protocol;
using Caltetix.Protocol.lc2;
using Caltetix.Protocol.lc2.Response;
using Caltetix.Protocol.Response;
using System.Threading;
using Caltetix.Model.Array;
using Caltetix.util;
using NLog;
using System.Windows.Forms;
using System.Text;

namespace Caltetix.Model
{
    public abstract class DataLoggerSingleChannel : DataLogger
    {
        public DataLoggerSingleChannel(DataLoggerConfig configuration) :
            base(configuration, new SingleChannelDataArrayFactory())
        {
        }

        /// <summary>
        /// Returns the measurement and sensor-temperature column of one reading taken in linear
        /// mode, or the two values "0.00" and "---" when no sensor is configured. If no data array
        /// is available afterwards, the list comes back empty.
        /// </summary>
        public override List<string> calibrateBaseReadings(List<SensorConfig> sensorConfigList)
        {
            List<String> resultList = new List<String>();

            if (null == sensorConfigList || sensorConfigList.Count == 0)
            {
                resultList.Add("0.00");
                resultList.Add("---");
                return resultList;
            }

            // This value is used as the gage-factor argument of the calibration command: 1.0 on
            // newer firmware and -1 on older firmware, as chosen by getZeroReadFormat.
            double tempZeroReadCommandOption = getZeroReadFormat(); // specifies resistance calibration 
            string baseReadingMeasurement = null;
            updateDataArrayFormat();

            // The snapshot is kept as a clone and is put back into savedState just before
            // restoreSavedStateWithLogging runs at the end.
            DataLoggerState savedConfiguration = saveCurrentStateWithLogging().Clone();

            // no scanning without operator requesting
            Thread.Sleep(500);
            setScanInterval(10000);

            Thread.Sleep(500);
            // set to linear conversion temporarily so that raw measurements can be taken
            // calibrateBaseReadings manipulates the physical logger (puts it in linear mode)
            SetConversionToLinearCmd setLinearCmd = new SetConversionToLinearCmd();
            sendMessageAndWait(setLinearCmd, getCommandResponseTolerance());

            // we only calibrate the base reading on the first sensor (the only sensor on single channel
            // data loggers)
            SetSensorInformationCmd setSensorInfoCmd =
                new SetSensorInformationCmd(SensorModel.getSensorCode(sensorConfigList[0].Model), 0,
                        tempZeroReadCommandOption, 0); // in "sensor calibrator" mode
            // sensor model,zero reading, GF, offset
            sendMessageAndWait(setSensorInfoCmd, 10);

            Thread.Sleep(500);
            // tell the data logger to collect a reading which will be stored in the data array
            // put logger into logging/monitoring mode 
            DoStartLogging();

            Thread.Sleep(500);

            // The reading is taken from the newest data array after the half-second wait, so the
            // result depends on the logger having produced one in that time.
            DataArray dataArray = getLatestDataArray();
            DoStopLogging();
            // Conversion settings are uploaded right after logging stops, which moves the logger
            // off the temporary linear mode before the result is read or the state is restored.
            uploadConversionSettings();
            if (null != dataArray)
            {
                baseReadingMeasurement = dataArray.Measurement;
                resultList.Add(baseReadingMeasurement);
                resultList.Add(dataArray.getValueAt(DataArray.getArrayIndexForSensorTemp()));
            }

            // restore logger
            savedState = savedConfiguration;
            restoreSavedStateWithLogging();

            // The scan interval is reset from the configuration last, replacing the temporary
            // value of 10000 set above.
            setScanInterval(_configuration.IntervalLength);

            return resultList;
        }

        /// <summary>
        /// Single-sensor variant that fetches the newest stored array directly by pointer instead
        /// of using getLatestDataArray. It returns that array's Measurement, or "0.0" when no array
        /// could be parsed.
        /// </summary>
        public override String calibrateBaseReading(SensorConfig sensorConfig)
        {
            String baseReadingMeasurement = null;
            updateDataArrayFormat();

            DataLoggerState savedConfiguration = saveCurrentStateWithLogging().Clone();

            // no scanning without operator requesting
            setScanInterval(3600);

            // set to linear conversion temporarily so that raw measurements can be taken
            if (isLoggingEnabled())
                stopLogging();
            // calibrateBaseReading manipulates the physical logger (puts it in linear mode)
            SetConversionToLinearCmd setLinearCmd = new SetConversionToLinearCmd();
            sendMessageAndWait(setLinearCmd, getCommandResponseTolerance());

            SetSensorInformationCmd setSensorInfoCmd =
                new SetSensorInformationCmd(SensorModel.getSensorCode(sensorConfig.Model), 0,
                        -1 /* sensor calibrator */, 0); // in "sensor calibrator" mode
            // sensor model,zero reading, GF, offset
            sendMessageAndWait(setSensorInfoCmd, 10);

            // put logger into logging/monitoring mode (start logging).
            startLogging();
            GetArrayPointersCmd getPtrCmd = new GetArrayPointersCmd();
            sendMessageAndWait(getPtrCmd, getCommandResponseTolerance());
            if (null != getPtrCmd)
            {
                Caltetix.Program.Log.Debug("Response: " + getPtrCmd.GetResponse());
            }
            else
            {
                Caltetix.Program.Log.Debug("No response to getPointersCmd...");
            }
            GetArrayPointersResponse ptrResp = getPtrCmd.getParsedResponse();
            // With no pointer response, a message box is shown and null is returned at once,
            // before the stop, upload and restore steps below.
            if (null == ptrResp) // try again
            {
                MessageBox.Show("Zero reading failed - try again.", "Zero Reading");
                return null;
            }
            int outputPosition = ptrResp.OutputPosition;
            Caltetix.Program.Log.Debug("Output position: " + outputPosition);
            // current array - the latest array should be collected by now since we have waited a bit anyway
            int currentArrayIndex = outputPosition - 1;
            SetArrayPointerCmd setPointerCommand = new SetArrayPointerCmd(currentArrayIndex);
            Caltetix.Program.Log.Debug("Sending set pointer command " + setPointerCommand.toString());
            sendMessageAndWait(setPointerCommand, getCommandResponseTolerance());
            // there might be a problem if something other than this program is communicating with the logger
            DataArray zeroReading = null;
            GetSingleArrayCmd getArrayCmd = new GetSingleArrayCmd();
            sendMessageAndWait(getArrayCmd, 15);

            List<Sensor> sensors = new List<Sensor>();
            sensors.Add(getCurrentSensor());
            if (null != getArrayCmd.getParsedResponse())
            {
                String arrayDataStr = getArrayCmd.getParsedResponse().DataArray;
                // The array is parsed with the logger's current formats and no output conversion;
                // when a sensor is set, the factory applies the sensor correction to the
                // measurement.
                zeroReading = dataArrayFactory.createDataArrayFromDataLoggerMessage(arrayDataStr,
                        getCurrentDateFormat(),
                        getCurrentTimeFormat(),
                        hasId(), sensors, 1);
            }

            // The restore order matches calibrateBaseReadings: stop logging, upload the configured
            // conversion, then put the snapshot back. Here, though, the scan interval is reset
            // before the restore call.
            stopLogging();
            // upload back linear or polynomial configuration the raw measurement was changed away form it
            uploadConversionSettings();
            savedState = savedConfiguration;
            baseReadingMeasurement = null == zeroReading ? null : zeroReading.Measurement;
            setScanInterval(_configuration.IntervalLength);
            restoreSavedStateWithLogging();
            return baseReadingMeasurement == null ? "0.0" : baseReadingMeasurement;
        }

        /// <summary>
        /// A message containing a comma is treated as a data record and returns 0 once written; a
        /// message without a comma is a user position and returns 1. If anything throws, the result
        /// is -1.
        /// </summary>
        public override int collectData(String message)
        {
            int result = 0;

            Caltetix.Program.Log.Debug(String.Format("In \"collectData\" with message: {0}", message));
            try
            {
                if (message.Contains(","))
                {
                    DataArray dataArray = convertMessageToDataArrayForStorage(message);
                    // The last-downloaded marker is the record's date and time columns joined by a
                    // space.
                    lastArrayDateDownloaded = dataArray.getValueAt(DataArray.getArrayIndexForDate()) + " " +
                            dataArray.getValueAt(DataArray.getArrayIndexForTime());
                    writeData(dataArray.toString());
                }
                else
                {
                    result = 1;
                    // The position after the reported one is kept: if parseUserPosition returns
                    // 123, lastArrayNumber becomes 124.
                    lastArrayNumber = parseUserPosition(message) + 1;
                    saveLastDateDownloaded();
                }
            }
            catch (Exception e)
            {
                Caltetix.Program.Log.Debug(String.Format("ERROR in SingleChannelDataLogger.collectData: RESULT = {0}, DATA = {1}, ErrMsg = {2}",
                        result, message, e.Message));
                result = -1;
            }
            return result;
        }

        /// <summary>
        /// Data-file records are already in storage format, so DATE_FORMAT_MMDD and STANDARD_TIME are used here
        /// as the stored-file defaults.
        /// </summary>
        public override List<DataArray> convertDataFileRecordToDataArray(String message)
        {
            List<DataArray> result = new List<DataArray>(1);
            // The list always holds exactly one array, since a single-channel record is one set of
            // readings.
            DataArray dataArray =
                dataArrayFactory.createDataArrayFromDataFileRecord(message,
                        DateFormat.Type.DATE_FORMAT_MMDD, // this is used as a default since any other format will be in standard output format
                        TimeFormat.Type.STANDARD_TIME,
                        1);
            result.Add(dataArray);
            return result;
        }

        /// <summary>
        /// DATE_FORMAT_MMDD is the stored-file format; for export it is switched to YEAR_SEPARATOR_MONTH_SEPARATOR_DAY, which uses a
        /// comma between day and month.
        /// </summary>
        public override String convertDataFileRecordForExport(String message, DateFormat.Type dft, TimeFormat.Type tft)
        {
            if (dft == DateFormat.Type.DATE_FORMAT_MMDD) // date file format
            {
                dft = DateFormat.Type.YEAR_SEPARATOR_MONTH_SEPARATOR_DAY; // export format (similar to date file but uses comma to separate day/month
            }
            // This uses the separator overload, which leaves the export separator set on the
            // shared factory for later file-record conversions made through the four-argument
            // overload.
            DataArray dataArray =
                dataArrayFactory.createDataArrayFromDataFileRecord(message,
                        dft,
                        tft,
                        1, DataExportUtility.GetSeparatorChar(Configuration.ExportSeparatorChar));
            return dataArray.toString();
        }

        /// <summary>
        /// Storage always uses DATE_FORMAT_JULIAN date and HOUR_MINUTE time, whatever format the logger sent, so
        /// stored records have one layout.
        /// </summary>
        public override DataArray convertMessageToDataArrayForStorage(String message)
        {
            List<Sensor> sensors = new List<Sensor>(1);
            sensors.Add(getCurrentSensor());
            DataArray dataArray = dataArrayFactory.createDataArrayFromDataLoggerMessage(message,
                    getCurrentDateFormat(),
                    getCurrentTimeFormat(),
                    DateFormat.Type.DATE_FORMAT_JULIAN, // used default format for storage
                    TimeFormat.Type.HOUR_MINUTE, // used default format for storage
                    hasId(),
                    sensors,
                    1);
            return dataArray;
        }

        /// <summary>
        /// Output always uses a YEAR_DASH_MONTH_DASH_DAY date, while the time keeps the logger's current format.
        /// </summary>
        public override List<DataArray> convertMessageToDataArrayForOutput(String message)
        {
            List<Sensor> sensors = new List<Sensor>(1);
            sensors.Add(getCurrentSensor());
            List<DataArray> dataArrayList = new List<DataArray>(1);
            DataArray dataArray = dataArrayFactory.createDataArrayFromDataLoggerMessage(message,
                    getCurrentDateFormat(),
                    getCurrentTimeFormat(),
                    DateFormat.Type.YEAR_DASH_MONTH_DASH_DAY,
                    getCurrentTimeFormat(),
                    hasId(),
                    sensors,
                    1);
            dataArrayList.Add(dataArray);
            return dataArrayList;
        }

        public override int getChannelCount()
        {
            return 1;
        }

        public override int getCommandResponseTolerance()
        {
            // The base tolerance of 5 plus the connection's delay factor, or just 5 when there is
            // no connection; for example, a delay factor of 3 gives 8.
            return MAX_RESPONSE_INTERVAL_TOLERANCE + (null == conn ? 0 : (conn.getResponseDelayFactor()));
        }

        /// <summary>
        /// Builds a new Sensor from the first sensor config on each call and stores it in the
        /// sensor field. When the list is missing, empty or starts with null, the previously stored
        /// sensor is returned, which may be null.
        /// </summary>
        public override Sensor getCurrentSensor()
        {
            SensorConfig sensorConfig = null;
            if (null != _configuration.getSensorList() &&
                    0 != _configuration.getSensorList().Count)
            {
                sensorConfig = _configuration.getSensorList()[0];
                if (null != sensorConfig)
                {
                    sensor = new Sensor(sensorConfig);
                }
            }
            return sensor;
        }

        /// <summary>
        /// Returns null when the status command gets no parsed response. Otherwise it combines the
        /// memory pointers from the embedded array-pointer response with the logging, monitoring
        /// and scan settings.
        /// </summary>
        public override DataLoggerStatus getDataLoggerStatus()
        {
            DataLoggerStatus dataLoggerStatus = null;
            GetDataLoggerStatusCmd cmd = new GetDataLoggerStatusCmd();
            // command has 35 characters so it takes it longer than usual to parse
            sendMessageAndWait(cmd, getCommandResponseTolerance() + 2, 6);
            if (null != cmd)
            {
                Caltetix.Program.Log.Debug("Response: " + cmd.GetResponse());
            }
            GetDataLoggerStatusResponse response = cmd.getParsedResponse();
            if (null != response)
            {
                GetArrayPointersResponse ptrResponse = response.MemoryLocationsResponse;
                dataLoggerStatus = new DataLoggerStatus(ptrResponse.MemoryStatus, ptrResponse.OutputPosition, ptrResponse.UserPosition);
                dataLoggerStatus.AreLogIntervalsEnabled = response.AreLogIntervalsEnabled;
                dataLoggerStatus.IsLoggingEnabled = response.IsLoggingEnabled;
                dataLoggerStatus.IsMonitoringEnabled = response.IsMonitoringEnabled;
                dataLoggerStatus.ScanInterval = response.ScanInterval;
            }
            return dataLoggerStatus;
        }

        /// <summary>
        /// Base value that getCommandResponseTolerance adds to the connection's delay factor.
        /// </summary>
        private static int MAX_RESPONSE_INTERVAL_TOLERANCE = 5;

        public override string getHeaders(DateFormat.Type dft, TimeFormat.Type tft)
        {
            return getHeaders(dft, tft, DataArray.HDR_SEPARATOR);
        }

        /// <summary>
        /// Column order follows the records the factory writes: logger name and date first, then
        /// voltage, internal temperature, reading, external temperature and array number. The first
        /// sensor's name is added to the reading and external-temperature headers, for example "
        /// (S1)", and no separator follows the last column.
        /// </summary>
        public override string getHeaders(DateFormat.Type dft, TimeFormat.Type tft, string separator)
        {
            String sensorName = "";
            StringBuilder result = new StringBuilder();
            result.Append(DataArray.HDR_LoggerName).Append(separator); // separator
            result.Append(dataArrayFactory.getDateHeaders(dft, separator));
            // The time column is left out when the date format is YEAR_RELATIVE_AT_24_HRS, matching the records built
            // by the factory.
            if (dft != DateFormat.Type.YEAR_RELATIVE_AT_24_HRS)
            {
                result.Append(dataArrayFactory.getTimeHeaders(tft, separator));
            }
            if (null != _configuration.SensorList && _configuration.SensorList.Count != 0)
            {
                sensorName = String.Format(" ({0})", _configuration.SensorList[0].Name);
            }
            result.Append(DataArray.HDR_VOLTAGE).Append(separator).
                    Append(DataArray.HDR_INTERNAL_TEMP).Append(separator).
                    Append(DataArray.HDR_READING + sensorName).Append(separator).
                    Append(DataArray.HDR_EXTERNAL_TEMP + sensorName).Append(separator).
                    Append(DataArray.HDR_ARRAY_NUMBER);

            return result.ToString();
        }

        /// <summary>
        /// Firmware 5.2 and later returns 1.0, so 6.1 also returns 1.0; earlier versions return
        /// -1.
        /// </summary>
        public override double getZeroReadFormat()
        {
            // For example, firmware 5.1 gives -1 because its minor revision is below 2, and 4.9
            // gives -1 because its major revision is below 5.
            int majorRev = this.currentFirmwareVersion.MajorRevision;
            int minorRev = this.currentFirmwareVersion.MinorRevision;
            if ((majorRev > 5) || ((majorRev == 5) && (minorRev >= 2)))
                return 1.0;    // use resistance
            else
                return -1;    // sensor calibration

        }

        public override bool isConversionToFahrenheitEnabled()
        {
            Sensor sensor = getCurrentSensor();
            if ((null != sensor) && sensor.IsConversionToFahrenheitEnabled)
                return true;
            else
                return false;
        }

        public override bool isMultichannel()
        {
            return false;
        }

        /// <summary>
        /// Sends the configured total-readings type and waits twice the normal tolerance for the
        /// reply.
        /// </summary>
        public void SetTotalReadings()
        {
            SetReadingsTotalCmd setReadingsTotalCmd = new SetReadingsTotalCmd();
            setReadingsTotalCmd.setTotalReadings(_configuration.TotalReadingsType);
            sendMessageAndWait(setReadingsTotalCmd, getCommandResponseTolerance() * 2);
            GetReadingsTotalResponse response = setReadingsTotalCmd.getParsedResponse();
            String result = response.GetResponse();
        }

        /// <summary>
        /// Puts the first sensor's configured conversion back on the logger. For a linear sensor it
        /// switches to linear mode and sends the zero reading, adjusted gage factor and offset;
        /// otherwise it switches to polynomial mode and sends three scaled coefficients. Nothing is
        /// sent when no sensor is configured.
        /// </summary>
        protected void uploadConversionSettings()
        {
            if (null != getCurrentSensor())
            {
                SensorConfig sensorConfig = getCurrentSensor().Configuration;
                SetSensorInformationCmd setSensorInfo = null;
                double convFactor = sensorConfig.ConversionFactor;
                if (sensorConfig.IsLinear)
                {
                    double adjGageFactor = GetAdjustedGageFactor(sensorConfig, true);
                    // A result of -999999 stops the upload with CaltetixConfigurationException
                    // before any command is sent.
                    if (adjGageFactor == -999999d)
                        throw new CaltetixConfigurationException("Output calculation method not set.");
                    // An adjusted factor of 0 means the conversion factor is sent on its own;
                    // otherwise the two are multiplied, so 2.5 and 4 give 10.
                    if (adjGageFactor == 0)
                    {
                        adjGageFactor = convFactor;
                    }
                    else
                    {
                        adjGageFactor *= convFactor;
                    }
                    SetConversionToLinearCmd setConvToLinearCmd = new SetConversionToLinearCmd();
                    sendMessageAndWait(setConvToLinearCmd, getCommandResponseTolerance());
                    Thread.Sleep(50);  // 50 ms delay
                    double zeroReading;
                    // Digits-only output is sent with a zero reading of 0.
                    if (sensorConfig.OutputCalcType == OutputCalculation.Type.DIGITS_ONLY)
                    {
                        zeroReading = 0.0;
                    }
                    else
                    {
                        zeroReading = sensorConfig.ZeroReading;
                    }
                    setSensorInfo = new SetSensorInformationCmd(SensorModel.getSensorCode(sensorConfig.Model), zeroReading,
                            adjGageFactor, sensorConfig.Offset);
                    sendMessageAndWait(setSensorInfo, getCommandResponseTolerance());
                }
                else
                {
                    // For example, with a conversion factor of 1, an A of 0.000002 is sent as 2
                    // and a B of 0.5 as 500, while C is only multiplied by the factor.
                    SetConversionToPolynomialCmd setConvToPolyCmd = new SetConversionToPolynomialCmd();
                    sendMessageAndWait(setConvToPolyCmd, getCommandResponseTolerance());
                    // the multiplier is to convert the scaled value to Engineering Units that are in the proper format for a 5550
                    setSensorInfo = new SetSensorInformationCmd(SensorModel.getSensorCode(sensorConfig.Model),
                        sensorConfig.PolynomialCoefficientA * convFactor * Math.Pow(10, 6),
                        sensorConfig.PolynomialCoefficientB * convFactor * Math.Pow(10, 3),
                        sensorConfig.PolynomialCoefficientC * convFactor);
                    sendMessageAndWait(setSensorInfo, getCommandResponseTolerance());
                }
            }
        }

        /// <summary>
        /// Writes the whole configuration to the logger in a fixed order: baud rate, array-number
        /// display, interval mode, ID, memory wrap, conversion, date and time formats, network
        /// address, and finally the delayed start and stop times.
        /// </summary>
        public override void uploadSettings()
        {
            int responseTolerance = getCommandResponseTolerance();
            // Change data logger baud rate before anything else because this cancels communications on the old
            // baud rate and there is no acknowledgement in this case.
            if (DirectBaudRate != _configuration.ConnDirectBaudRate)
            {
                // If a change is not allowed, the configured rate is overwritten with the current
                // DirectBaudRate so the configuration and the logger agree. If a change is allowed
                // but fails, nothing further is uploaded.
                if (AllowBaudRateChange())
                {
                    if (!ChangeBaudRate())
                    {
                        Caltetix.Program.Log.Error("Failed to change baud rate");
                        return;
                    }
                }
                else
                    _configuration.ConnDirectBaudRate = DirectBaudRate;
            }

            SetArrayNumberDisplayCmd arrayNumDisplayCommand = new SetArrayNumberDisplayCmd();
            sendMessageAndWait(arrayNumDisplayCommand, responseTolerance);

            // set to logarithmic intervals and the scan interval to look for upon startLogging command
            if (_configuration.IsSingleIntervalEnabled)
            {
                // Single-interval mode turns logarithmic intervals off and uses IntervalLength;
                // otherwise logarithmic intervals are turned on and the configured list is sent.
                SetLogarithmicIntervalsDisableCmd disableLogIntsCmd = new SetLogarithmicIntervalsDisableCmd();
                sendMessageAndWait(disableLogIntsCmd, responseTolerance);
                setScanInterval(_configuration.IntervalLength); // will use non-logarithm scan interval
            }
            else
            {
                SetLogarithmicIntervalsEnableCmd enableLogIntsCmd = new SetLogarithmicIntervalsEnableCmd();
                sendMessageAndWait(enableLogIntsCmd, responseTolerance);
                setLogarithmicScanIntervals(_configuration.LogarithmicIntervals);
            }

            SetDataLoggerIdCmd setLoggerIDCmd = new SetDataLoggerIdCmd();
            setLoggerIDCmd.DataLoggerID = _configuration.Id;
            sendMessageAndWait(setLoggerIDCmd, responseTolerance);
            SetMemoryWrapFormatCmd setMemoryWrapFormatCmd = new SetMemoryWrapFormatCmd(_configuration.IsMemoryWrappingEnabled);
            sendMessageAndWait(setMemoryWrapFormatCmd, responseTolerance);

            // Conversion settings are sent only when a first sensor is configured.
            Sensor cSensor = getCurrentSensor();
            SensorConfig sensorConfig;
            if (null != cSensor)
            {
                sensorConfig = cSensor.Configuration;
                uploadConversionSettings();
            }
            SetDateFormatCmd setDateFormatCmd = new SetDateFormatCmd();
            setDateFormatCmd.DateFormatType = _configuration.DateFormatType;
            sendMessageAndWait(setDateFormatCmd, responseTolerance);
            // currentDateFormat and currentTimeFormat are updated only after each format command
            // is sent, so they stay in step with what the logger was told.
            currentDateFormat = _configuration.DateFormatType;
            SetTimeFormatCmd setTimeFormatCmd = new SetTimeFormatCmd();
            setTimeFormatCmd.TimeFormatType = _configuration.TimeFormatType;
            sendMessageAndWait(setTimeFormatCmd, responseTolerance);
            currentTimeFormat = _configuration.TimeFormatType;
            // The network address is set only for a serial-port connection with the address
            // enabled, and every other case sends the disable command. Both branches mark
            // IsNetworkAddressEnabledSet and save the configuration, logging a failed save and
            // carrying on.
            if (_configuration.IsNetworkAddressEnabled && (_configuration.ConnType ==
                    ConnectionType.SERIAL_PORT_CONNECTION))
            {
                NetworkEnableCmd networkEnableCmd = new NetworkEnableCmd();
                sendMessageAndWait(networkEnableCmd, responseTolerance);
                _configuration.IsNetworkAddressEnabledSet = true;
                try
                {
                    _configuration.save();
                }
                catch (CaltetixConfigurationException e)
                {
                    Caltetix.Program.Log.Error("Configuration save failed during upload of settings", e);
                }
                SetNetworkAddressCmd setNetAddrCmd = new SetNetworkAddressCmd();
                setNetAddrCmd.setNetworkAddress(_configuration.ConnNetworkAddress);
                sendMessageAndWait(setNetAddrCmd, responseTolerance);
            }
            else
            {
                NetworkDisableCmd networkDisableCmd = new NetworkDisableCmd();
                sendMessageAndWait(networkDisableCmd, responseTolerance);
                _configuration.IsNetworkAddressEnabledSet = true;
                try
                {
                    _configuration.save();
                }
                catch (CaltetixConfigurationException e)
                {
                    Caltetix.Program.Log.Error("Configuration save failed during upload of settings", e);
                }
            }
            if (_configuration.IsStartTimeEnabled)
            {
                // A valid start time is sent, followed by two connect commands, and the saved
                // state's logging flag is cleared so it no longer records logging as on. An
                // invalid time is only logged.
                StartLoggingTimeCmd startLoggingTimeCmd = new StartLoggingTimeCmd(_configuration.StartTime);
                if (startLoggingTimeCmd.validateTimeEntry())
                {
                    sendMessageAndWait(startLoggingTimeCmd, responseTolerance);
                    sendMessageAndWait(new ConnectCmd(), responseTolerance);
                    sendMessageAndWait(new ConnectCmd(), responseTolerance); // works around 5550 v 4 firmware bug
                    savedState.IsLoggingEnabled = false;
                }
                else
                {
                    Caltetix.Program.Log.Debug("Invalid logging start time detected. Delayed start logging command not executed.");
                }
            }
            if (_configuration.IsStopTimeEnabled)
            {
                // The stop time is handled the same way, without the connect commands or the
                // saved-state change.
                StopLoggingTimeCmd stopLoggingTimeCmd = new StopLoggingTimeCmd(_configuration.StopTime);
                if (stopLoggingTimeCmd.validateTimeEntry())
                {
                    sendMessageAndWait(stopLoggingTimeCmd, responseTolerance);
                }
                else
                {
                    Caltetix.Program.Log.Debug("Invalid logging stop time detected. Delayed stop logging command not executed.");
                }
            }
        }
    }
}
