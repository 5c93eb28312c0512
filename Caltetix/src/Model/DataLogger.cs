/*
 * Abstract base for one data logger. It opens a connection, sends protocol commands, waits for
 * their replies, downloads stored arrays into a temporary file, then copies that file into the
 * configured data file and records it in a history file. Each reply goes from the connection to
 * ConnectionMonitor, which puts it on a static queue. A QueueWatcher thread takes each message off
 * the queue, passes it to finalizeRequest to complete the command held in _currentRequest, and
 * then notifies the registered listeners. The sendMessageAndWait methods set _currentRequest under
 * a static mutex and poll it until a reply arrives or time runs out, so only one command is in
 * flight at a time. A download starts with collectAllData or collectNewData, which open the
 * temporary file; writeData appends to it, and finalizeDataCollection copies it out and deletes
 * it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using Caltetix.Comm;
using System.Windows.Forms;
using NLog;
using System.Diagnostics;
using System.IO.Ports;
using Caltetix.Controller;

namespace Caltetix.Model
{
    
    /// <summary>
    /// Holds one logger's configuration, connection and collection state. The command mutex, the
    /// listener mutex and the incoming message queue are static, so every DataLogger instance in
    /// the process shares them.
    /// </summary>
    public abstract class DataLogger : BaseModel
    {

        #region Variables

        /// <summary>
        /// Persistent settings for this logger. Several methods change it and call save(), so a
        /// download also updates positions, formats and file names on disk.
        /// </summary>
        protected JallaNix.Workspace.Configuration.DataLoggerConfig _configuration = null;

        /// <summary>
        /// Open connection to the device. It is null when disconnected; isConnected also treats a
        /// closed connection as disconnected.
        /// </summary>
        protected Caltetix.Comm.Connection conn;
        
        /// <summary>
        /// Writer for the temporary collection file. It is set by openTemporaryDataCollectionFile
        /// and cleared by finalizeDataCollection; writeData needs it to be non-null.
        /// </summary>
        private Caltetix.util.DataFileHandler dataFileHandler = null;
        /// <summary>
        /// Guards every read and write of _currentRequest, both on the caller's thread, which sets
        /// and polls it, and on the QueueWatcher thread, which stores replies through
        /// finalizeRequest.
        /// </summary>
        private static Mutex _cmdMutex = new Mutex();
        /// <summary>
        /// This mutex is used to prevent concurrent access to the _loggerListeners object
        /// between this base class, and its subclasses.
        /// </summary>
        private static Mutex _listenerMutex = new Mutex();
        /// <summary>
        /// While true, finalizeRequest does not store replies on _currentRequest and addListener
        /// does not turn response checking back on. Incoming data then reaches only the listeners.
        /// </summary>
        private bool _collectingData = false;

        /// <summary>
        /// Messages received from the connection, waiting to be processed by the queue watcher.
        /// </summary>
        protected static Queue<string> incomingMessageQueue = new Queue<string>();

        /// <summary>
        /// Monitoring and logging flags captured before a collection stops them, so that
        /// restoreSavedState or restoreSavedStateWithLogging can restart them afterwards.
        /// </summary>
        protected DataLoggerState savedState = new DataLoggerState();

        /// <summary>
        /// Listeners keyed by ID. Every access goes through _listenerMutex, because the
        /// QueueWatcher and ConnectionMonitor threads iterate it while callers add or remove
        /// entries.
        /// </summary>
        protected Dictionary<String, IConnectionListener> loggerListeners = new Dictionary<String, IConnectionListener>();

        /// <summary>
        /// Keeps track of our current command (i.e. the command which was sent to the datalogger that is still in progress and waiting for a response).
        /// </summary>
        protected Caltetix.Protocol.LoggerCommand _currentRequest = null;

        /// <summary>
        /// Cached time format. NOT_SET makes updateDataArrayFormat query the logger before the next
        /// read.
        /// </summary>
        protected volatile JallaNix.Workspace.Conversions.TimeFormat.Type currentTimeFormat = JallaNix.Workspace.Conversions.TimeFormat.Type.NOT_SET;

        /// <summary>
        /// Cached date format. It follows the same NOT_SET rule as currentTimeFormat.
        /// </summary>
        protected volatile JallaNix.Workspace.Conversions.DateFormat.Type currentDateFormat = JallaNix.Workspace.Conversions.DateFormat.Type.NOT_SET;                

        protected int lastArrayNumber = -1;

        protected Sensor sensor = null;

        protected int cmdRetryCount = 0;

        protected int _cmdResponseTime = 0;

        protected string lastArrayDateDownloaded = null;

        protected JallaNix.Workspace.Models.DateSeparator.Type dateSeparatorType = JallaNix.Workspace.Models.DateSeparator.Type.INVALID;

        /// <summary>
        /// Lock object held in a field; no code in this class locks on it.
        /// </summary>
        protected volatile Object requestSemaphore = new Object();
        /// <summary>
        /// Set by connect() after a successful connection. AllowBaudRateChange reads its revisions
        /// without a null check, so it needs a prior connect.
        /// </summary>
        protected volatile BelveLio.utils.SoftwareVersion currentFirmwareVersion = null;
        /// <summary>
        /// Becomes true once getId returns a non-empty ID. It controls whether writeData replaces
        /// the ID with the configured name.
        /// </summary>
        private volatile bool _hasId = false;
        protected Caltetix.Model.Array.DataArrayFactory dataArrayFactory = null;

        /// <summary>
        /// Shared counter for the recursive retry methods (start/stop logging and monitoring,
        /// isLoggingEnabled, ReadSingleArray). It is reset on success, on final failure and by each
        /// public Do… wrapper.
        /// </summary>
        protected int commandRetryCounter = 0;

        /// <summary>
        /// The last array written to the data file
        /// </summary>
        protected string lastCollectedArray = null;

        /// <summary>
        /// Background reader started by MakeConnection. It is stopped and cleared by disconnect,
        /// ClosePort and nukeConn.
        /// </summary>
        protected QueueWatcher queueWatcher = null;

        /// <summary>
        /// Hold a record of minimum scan interval
        /// </summary>
        private double _minScan = 3 ;

        #endregion

        #region Properties

        /// <summary>
        /// Public flag read by the connection and request paths. Setting it directly changes how
        /// incoming replies are routed.
        /// </summary>
        public bool CollectingData
        {
            get { return _collectingData; }
            set { _collectingData = value; }
        }

        public JallaNix.Workspace.Configuration.DataLoggerConfig Configuration
        {
            get { return _configuration; }
        }

        public BelveLio.utils.SoftwareVersion CurrentFirmwareVersion
        {
            get { return currentFirmwareVersion; }
        }

        /// <summary>
        /// Live port rate when connected; otherwise the configured direct baud rate.
        /// </summary>
        public int DirectBaudRate
        {
            get
            {
                if (isConnected())
                    return conn.GetCurrentBaudRate();

                return _configuration.ConnDirectBaudRate;
            }
        }

        #endregion

        #region Constructors
        
        /// <summary>
        /// Leaves the configuration and factory null and _minScan at 3. Most methods dereference
        /// _configuration, so a subclass using this constructor must set it.
        /// </summary>
        protected DataLogger() : base()
        { }

        /// <summary>
        /// Stores the configuration and factory and takes the retry bound from the model's minimum
        /// scan interval.
        /// </summary>
        protected DataLogger(JallaNix.Workspace.Configuration.DataLoggerConfig configuration, Caltetix.Model.Array.DataArrayFactory dataArrayFactory)
            :base(){ 
            _configuration = configuration;

            this.dataArrayFactory = dataArrayFactory;
            _minScan = JallaNix.Workspace.Configuration.DataLoggerConfig.getMinimumScanInterval(_configuration.Model);
        }


        #endregion

        #region Public Methods

        #region Abstract Methods

        /// <summary>
        ///  Calibrates the zero readings for a given datalogger configuration
        /// </summary>
        /// <param name="sensorConfig">The sensor configuration object</param>
        public abstract string calibrateBaseReading(JallaNix.Workspace.Configuration.SensorConfig sensorConfig);


        /// <summary>
        /// Plural form of calibrateBaseReading, taking a list of sensor configurations and
        /// returning one string per entry.
        /// </summary>
        public abstract List<String> calibrateBaseReadings(List<JallaNix.Workspace.Configuration.SensorConfig> sensorConfigList);

        /// <summary>
        /// Processes data received from the DataLogger during data collection.
        /// </summary>
        public abstract int collectData(String message);
        /// <summary>
        /// Converts a record in a data file to a list of DataArrays
        /// </summary>
        /// <param name="message">A record from a file, assumed to be a DataArray formatted record</param>                
        public abstract List<Caltetix.Model.Array.DataArray> convertDataFileRecordToDataArray(String message);
        /// <summary>
        /// Convert a DataLogger or File record to a string suitable for 
        /// export (.CSV format). 
        /// </summary>
        /// <param name="message">A DataArray presumed to have come from a DataLogger or File</param>
        /// <param name="dft">The DateFormat to use for the date conversion</param>
        /// <param name="tft">The TimeFormat to use for the time conversion</param>

        public abstract string convertDataFileRecordForExport(string message,
            JallaNix.Workspace.Conversions.DateFormat.Type dft, JallaNix.Workspace.Conversions.TimeFormat.Type tft);
        /// <summary>
        /// Convert the message to a DataArray suitable for output 
        /// </summary>
        /// <param name="message">The message. Must be a valid DataArray</param>
        public abstract List<Caltetix.Model.Array.DataArray> convertMessageToDataArrayForOutput(String message);

        /// <summary>
        /// Convert the message to a DataArray suitable for storage
        /// </summary>
        /// <param name="message">The message. Must be a valid DataArray</param>

        public abstract Caltetix.Model.Array.DataArray convertMessageToDataArrayForStorage(String message);

                
        /// <summary>
        /// Returns the number of channels on the DataLogger
        /// </summary>
        public abstract int getChannelCount();
        /// <summary>
        /// Returns the response tolerance, how long to wait for a response to a command
        /// </summary>
        public abstract int getCommandResponseTolerance();
        /// <summary>
        /// Returns the current sensor connected to the DataLogger
        /// </summary>
        public abstract Sensor getCurrentSensor();

        /// <summary>
        /// Returns how long to wait during data collection
        /// </summary>
        public abstract int getDataCollectionResponseTolerance();
        /// <summary>
        /// Source of MemoryStatus and OutputPosition for the collect methods. A null result makes
        /// them report failure (-1 or false).
        /// </summary>
        public abstract DataLoggerStatus getDataLoggerStatus();
        
        /// <summary>
        /// Returns the header labels of a DataLogger DataArray.
        /// </summary>
        public abstract string getHeaders(JallaNix.Workspace.Conversions.DateFormat.Type dft,
            JallaNix.Workspace.Conversions.TimeFormat.Type tft);

        /// <summary>
        /// Same as the two-format overload, with an explicit separator between the header labels.
        /// </summary>
        public abstract string getHeaders(JallaNix.Workspace.Conversions.DateFormat.Type dft,
            JallaNix.Workspace.Conversions.TimeFormat.Type tft, string separator);

        /// <summary>
        /// Base multiplier that GetAdjustedGageFactor negates or applies to a sensor's gage factor.
        /// </summary>
        public abstract double getZeroReadFormat();

        /// <summary>
        /// Model-specific battery check.
        /// </summary>
        public abstract bool isBatteryVoltageLow();
        
        public abstract bool isConversionToFahrenheitEnabled();

        /// <summary>
        /// Model-specific: whether the logger reads more than one channel.
        /// </summary>
        public abstract bool isMultichannel();
        
        /// <summary>
        /// Model-specific: whether a single on-demand read is supported.
        /// </summary>
        public abstract bool isSingleReadSupported();
        
        /// <summary>
        /// Informs the presently connected device about the position where data has already been collected so
        /// that future collections may be "New" versus "All"
        /// </summary>
        public abstract void saveUserPosition();
        
        /// <summary>
        /// Pushes the configured settings to the connected device.
        /// </summary>
        public abstract void uploadSettings();
        
        /// <summary>
        /// To verify that logger model defined in the config file matches logger attached
        /// </summary>
        public abstract bool verifyModel();


        #endregion {}


        #region Things from LvmDataLogger
        /// <summary>
        /// Result codes of verifyLoggerMemoryWrap: OK when nothing changed or there is nothing to
        /// compare, WRAP when the stored date differs, BAD when the check itself failed.
        /// </summary>
        public const bool FOR_OUTPUT = true;
        public const int RET_OK = 0;
        public const int RET_WRAP = 1;
        public const int RET_BAD = 2;

        /// <summary>
        /// Registers a listener and always returns true. An existing non-null listener under the
        /// same ID is kept, not replaced. Outside a collection it also calls
        /// conn.EnableResponseChecking, so conn must be non-null at that point.
        /// </summary>
        public bool addListener(string listenerID, IConnectionListener loggerListener)
        {
            bool ret = false;
            // The listener dictionary is also iterated by the QueueWatcher and ConnectionMonitor
            // threads, so changes are made under the shared mutex.
            _listenerMutex.WaitOne();

            if ( !loggerListeners.ContainsKey(listenerID) || loggerListeners[listenerID] == null)
            {
                loggerListeners[listenerID] = loggerListener;
            }

            _listenerMutex.ReleaseMutex();
            
            ret = true;

            // During a collection, response checking stays as EnableDataCollection set it.
            if (_collectingData)
                return ret;

            conn.EnableResponseChecking();

            return ret;
        }
        

        #region Data Collection

        /// <summary>
        /// Starts a full download and returns the logger's memory count, 0 when memory is empty, or
        /// -1 on a missing status or a failed save. It sends the start pointer and the multi-array
        /// request, then sets _collectingData so that incoming arrays reach the listeners and not
        /// finalizeRequest.
        /// </summary>
        public int collectAllData()
        {
            updateDataArrayFormat();

            // Stops monitoring if it was on, so it can be restarted after the download. The
            // empty-memory path below restores it.
            saveCurrentState();
            int newStartPosition = _configuration.UserPosition;

            DataLoggerStatus status = getDataLoggerStatus();
            if (status == null)
                return -1;

            int currentMemoryStatus = status.MemoryStatus;

            if (currentMemoryStatus == 0)
            {
                restoreSavedState();
                return currentMemoryStatus;
            }

            // Any IOException is handled inside the call, so the download continues even if the
            // temporary file could not be opened.
            openTemporaryDataCollectionFile();

            // User collection position
            int currentOutputPosition = status.OutputPosition;

            // Start after the output position when it is below the memory count: output 40 of 100
            // starts at 41. Otherwise start at array 1.
            if (currentOutputPosition < currentMemoryStatus)
            {
                if (currentOutputPosition < currentMemoryStatus)
                {
                    newStartPosition = currentOutputPosition + 1;
                }
                else
                {
                    newStartPosition = 1;
                }
            }
            else 
            {
                newStartPosition = 1;
            }

            var set = new Caltetix.Protocol.SetArrayPointerCmd(newStartPosition);
            sendMessageAndWait(set, getCommandResponseTolerance());
            var getMultipleArrays = new Caltetix.Protocol.GetMultipleArraysCmd(currentMemoryStatus);
            // Short pause between the pointer command and the collection request.
            BelveLio.utils.Utils.Sleep(50);
            // Unlike sendMessageAndWait, this hands the request to the connection's collection
            // mode and returns without waiting. Arrays then arrive asynchronously.
            conn.EnableDataCollection(getMultipleArrays.toString(), getCommandResponseTolerance());

            int totalReadings = JallaNix.Workspace.Models.TotalReadings.ToInt(_configuration.TotalReadingsType);
            int arraysToCollect = 0;

            // For example, with 8000 total readings, start 7990 and 20 in memory, 8010 > 8000, so
            // the value is 20 - (8000 - 7990) = 10. With start 5 and 20 in memory it is 25. The
            // result is saved as the new UserPosition.
            if (newStartPosition + currentMemoryStatus > totalReadings)
                arraysToCollect = currentMemoryStatus - (totalReadings - newStartPosition);
            else
                arraysToCollect = newStartPosition + currentMemoryStatus;

            _configuration.UserPosition = arraysToCollect;
            
            try
            {
                _configuration.save();
            }
            catch (JallaNix.Workspace.Configuration.CaltetixConfigurationException e)
            {
                Caltetix.Program.Log.Error(this.GetType().ToString() + ": ERROR saving user position at " + newStartPosition + " - " + e);
                return -1;
            }

            _collectingData = true;
            return currentMemoryStatus;
        }
        /// <summary>
        /// Synchronously fetches the last requestedArrayCount arrays, waiting for that many
        /// replies. It does not open the temporary file or set _collectingData. It returns false on
        /// a missing status or when the output position is 0, and true otherwise.
        /// </summary>
        public bool collectLastArrays(int requestedArrayCount)
        {

            updateDataArrayFormat();

            DataLoggerStatus status = getDataLoggerStatus();
            if (status == null)
                return false;

            int currentMemoryStatus = status.MemoryStatus;
            int currentOutputPosition = status.OutputPosition;

            if (currentOutputPosition == 0)
            {
                return false;
            }

            // If memory holds no more than requested, all of memory is read from array 1.
            // Otherwise the pointer moves back: output 50 with 10 requested starts at 40.
            if (currentMemoryStatus <= requestedArrayCount)
            {
                requestedArrayCount = currentMemoryStatus;
                currentOutputPosition = 1;
            }
            else
            {
                currentOutputPosition -= requestedArrayCount;
            }

            var set = new Caltetix.Protocol.SetArrayPointerCmd(currentOutputPosition);
            sendMessageAndWait(set, getCommandResponseTolerance());

            System.Threading.Thread.Sleep(100);
            var getMulti = new Caltetix.Protocol.GetMultipleArraysCmd(requestedArrayCount);
            // The response-count overload polls the ComplexLoggerCommand's Responses list,
            // stopping once it holds requestedArrayCount entries or the steps run out.
            sendMessageAndWait(getMulti, getCommandResponseTolerance(), requestedArrayCount);
            
            Program.Log.Debug(this.GetType().ToString() + ": Received GetMultipleArrays response: " + getMulti.GetResponse());

            return true;
        }
        /// <summary>
        /// Downloads only the arrays added since the saved UserPosition and returns how many were
        /// requested. It returns 0 or less when there is nothing new, -1 on a missing status, and 0
        /// when the temporary file throws an exception other than IOException.
        /// </summary>
        public int collectNewData()
        {

            int memStatus = -1;
            int currentOutputPosition = -1;
            
            // Read before updateDataArrayFormat and saveCurrentState, both of which talk to the
            // device but do not change UserPosition.
            int newStartPosition = _configuration.UserPosition;

            updateDataArrayFormat();

            saveCurrentState();
            
            DataLoggerStatus status = getDataLoggerStatus();
            if (status == null)
                return -1;

            memStatus = status.MemoryStatus;
            currentOutputPosition = status.OutputPosition;

            // If starting position is greater than the current memory size plus one, start over at the beginning
            if (newStartPosition > memStatus + 1)
            {
                // For example, with 100 in memory a saved position of 150 resets to 1.
                newStartPosition = 1;
            }

            // Every branch below replaces this first value.
            int arraysToCollect = currentOutputPosition - newStartPosition;
            if (currentOutputPosition < memStatus)
            {

                // With memory 100 and output 50: start 20 gives 30; start 80 has wrapped and gives
                // 100 - 80 + 50 = 70; start 49 or 50 gives 0.
                if (newStartPosition < currentOutputPosition- 1)
                {
                    // If starting position is before the output position - one, all is normal... collect data from there to output position
                    arraysToCollect = currentOutputPosition - newStartPosition;
                }
                else if (newStartPosition > currentOutputPosition)
                {
                    // The logger memory has wrapped - collect from the starting position to the end of memory,
                    // then from the beginning up to the output position
                    arraysToCollect = memStatus - newStartPosition + currentOutputPosition;
                }
                else
                {
                    arraysToCollect = 0;
                }
            } 
            else // Otherwise (currentOutputPosition >= memStatus, as we've read it off the machine...)
            {
                // When the output position has reached the memory count, for example output 100
                // with start 60, the result is 40. A start at or past the output gives 0.
                if (newStartPosition < currentOutputPosition)
                {
                    //If the starting position is less than the current output position, collect data from there to output position,
                    arraysToCollect = currentOutputPosition - newStartPosition;
                }
                else
                {
                    // otherwise, collect nothing
                    arraysToCollect = 0;
                }
            }

            if (arraysToCollect <= 0)
            {
                Caltetix.Program.Log.Debug(this.GetType().ToString() + ": No new arrays since last download.");
                // Restarts monitoring only when there is nothing to download. The download path
                // leaves it stopped until the caller restores it.
                restoreSavedState();
                return arraysToCollect;
            }

            try
            {
                // This method catches IOException itself, so only other exception types reach the
                // catch below.
                openTemporaryDataCollectionFile();
            }
            catch (Exception e)
            {
                Caltetix.Program.Log.Error(string.Format("Problem opening temporary file: {0}, {1}", e.Message, e.InnerException != null ? e.InnerException.Message : ""));
                return 0;
            }
            var set = new Caltetix.Protocol.SetArrayPointerCmd(newStartPosition);
            sendMessageAndWait(set, getCommandResponseTolerance());

            BelveLio.utils.Utils.Sleep(50);
            var getMulti = new Caltetix.Protocol.GetMultipleArraysCmd(arraysToCollect);
            Caltetix.Program.Log.Debug(this.GetType().ToString() + ": Sending GetMultipleArrays command: " + arraysToCollect);
            // Asynchronous like collectAllData: the count is sent and arrays arrive later through
            // the listeners.
            conn.EnableDataCollection(getMulti.toString(), getCommandResponseTolerance());
            _collectingData = true;
            
            return arraysToCollect;
        }

        #endregion

        #region Connection Handling

        /// <summary>
        /// Attempts to connect to the logger.  If there is no response on a direct connection, the other serial ports may be tried.
        /// </summary>
        public bool connect()
        {
            // MakeConnection returns 1 when the logger answered, 0 when it did not and the user
            // chose to try another port, and -1 when the user declined. The port scan below
            // changes only this copy, never _configuration.
            int failValue = 0;
            JallaNix.Workspace.Configuration.DataLoggerConfig connectCfg = _configuration.copy("connecting");

            failValue = MakeConnection(connectCfg);

            // The user declined to retry, so the port is closed without sending a disconnect
            // command.
            if (0 > failValue)
            {
                ClosePort();
                return false;
            }

            // Retrying only makes sense for serial connections. Each other port name is tried in
            // turn, skipping the one that just failed, and the loop stops at the first result
            // other than 0: success, or the user declining.
            if (0 == failValue)
            {
                if (conn != null)
                    disconnect();

                if (JallaNix.Workspace.Configuration.ConnectionType.SERIAL_PORT_CONNECTION !=
                    connectCfg.ConnType)
                    return false;

                string lastTryPort = connectCfg.ConnDirectPort;
                string[] portsList = SerialPort.GetPortNames();
                foreach (string newPort in portsList)
                {
                    if (newPort == lastTryPort)
                    { }
                    else
                    {
                        if (conn != null)
                            disconnect();

                        connectCfg.ConnDirectPort = newPort;

                        if ((failValue = MakeConnection(connectCfg)) != 0)
                            break;

                        if (conn != null)
                            conn.close();
                    }
                }
            }

            // After connecting, monitoring is turned off and the firmware version is read;
            // AllowBaudRateChange later depends on that version.
            if (1 == failValue)
            {
                stopMonitoring();
                currentFirmwareVersion = getFirmwareVersion();
                return true;
            }
            
            Program.Log.Info(this.GetType().ToString() + ": No response from Datalogger - connection attempt failed...");

            // Covers running out of ports, a declined retry inside the scan, and a non-serial
            // connection with no answer.
            if (conn != null) 
            { 
                conn.close(); 
                conn = null;    
            }

            if (queueWatcher != null)
                queueWatcher.stop();

            return false;
        }

        /// <summary>
        /// Sends DisconnectCmd only while the connection is open, waits one second, then closes the
        /// port and stops the queue watcher. It returns true unless something throws; in that case
        /// the connection is dropped, the watcher stopped, and false returned.
        /// </summary>
        public bool disconnect()
        {
            bool retVal = false;
            try
            {
                if (isConnected())
                {
                    var disconnect = new Caltetix.Protocol.DisconnectCmd();
                    // Waits on a reply polled from _currentRequest, the same mechanism used for
                    // the connect command.
                    sendMessageAndWaitForEnter(disconnect, getCommandResponseTolerance());
                }

                Thread.Sleep(1000);

                if (conn != null && !conn.isClosed())
                {
                    conn.close(); conn = null;
                }

                if (null != queueWatcher)
                {
                    queueWatcher.stop();
                    queueWatcher = null;
                }

                retVal = true;
            }
            catch (Exception e)
            {
                Program.Log.Error(this.GetType().ToString() + ": Error disconnecting Datalogger", e);
                conn = null;

                if (null != queueWatcher)
                {
                    queueWatcher.stop();
                }
            }
            return retVal;

        }
        
        #endregion

        /// <summary>
        /// Acts only after a collect method has opened the temporary file. If not cancelled, it
        /// copies the temporary data into the target file according to DataFileModeType and updates
        /// history.xml. In every case it then deletes and closes the temporary file and clears
        /// _collectingData. It returns true only when not cancelled, even for an unrecognized mode.
        /// </summary>
        public bool finalizeDataCollection(bool isDataCollectionCancelled)
        {
            bool returnValue = false;

            if (null != dataFileHandler)
            {
                //If the download was cancelled, the downloaded data must not be copied into the data file.
                if (!isDataCollectionCancelled)
                {
                    switch (_configuration.DataFileModeType)
                    {
                        case JallaNix.Workspace.Conversions.DataFileMode.Type.APPEND_TO_THE_END:
                            writeToExistingDataFile();
                            break;

                        case JallaNix.Workspace.Conversions.DataFileMode.Type.WRITE_TO_NEW_FILE:
                            writeToNewDataFile();
                            break;

                        case JallaNix.Workspace.Conversions.DataFileMode.Type.CREATE_NEW_FILE_THEN_APPEND:
                            writeToNewFileThenAppend();
                            break;

                        default:
                            Caltetix.Program.Log.Error(this.GetType().ToString() + ": INVALID data file mode detected in logger configuration: " + _configuration.DataFileModeType.ToString());
                            break;
                    }



                    returnValue = true;

                    UpdateFileHistory();
                }

                // The temporary file is deleted whether or not its contents were copied, so a
                // cancelled download leaves no data behind.
                dataFileHandler.deleteFile();
                dataFileHandler.close();

                Program.Log.Debug("Nulling \"dataFileHandler\" in finalizeDataCollection.");
                dataFileHandler = null;
                _collectingData = false;
            }

            return returnValue;

        }
        
        /// <summary>
        /// Runs on the QueueWatcher thread for every incoming message. It stores the message as the
        /// reply to _currentRequest, which the sendMessageAndWait polling loops are waiting to see.
        /// A null _currentRequest is only logged, and exceptions are logged rather than rethrown so
        /// the watcher loop keeps running.
        /// </summary>
        public void finalizeRequest(string message)
        {
            try
            {
                if (message.StartsWith("Hello"))
                {
                    // ignore the Hello that logger happens to send...
                    return;
                }

                if (null == _currentRequest)
                {
                    Caltetix.Program.Log.Error(this.GetType().ToString() + ": Unhandled case of finalize request... ");
                    return;
                }
                else
                {
                    // During a collection, incoming lines are array data for the listeners, not a
                    // reply to the pending command.
                    if (!_collectingData)
                    {
                        _cmdMutex.WaitOne();
                        _currentRequest.SetResponse(message);
                        _cmdMutex.ReleaseMutex();
                        // Yields so a waiting sender can pick up the reply promptly.
                        Thread.Sleep(0);
                    }

                }
            }
            catch (Exception e)
            {
                Caltetix.Program.Log.Error(this.GetType().ToString() + ": finalizeRequest error: ", e);
            }
        }
        
        /// <summary>
        /// Returns the gage factor multiplied by getZeroReadFormat(), with the sign set by the
        /// sensor's output calculation. For example, a multiplier of 1.0 and gage factor 0.25 give
        /// -0.25 for R0_MINUS_R1 and 0.25 for R1_MINUS_R0. A disabled or digits-only sensor returns
        /// the bare multiplier. -999999.0 signals a cancelled choice or a failed save.
        /// </summary>
        public double GetAdjustedGageFactor(JallaNix.Workspace.Configuration.SensorConfig sc, bool saveSensor)
        {
            double zeroReadingMultiplier = getZeroReadFormat();
            if (!sc.IsSensorEnabled)
                return zeroReadingMultiplier;

            switch (sc.OutputCalcType)
            {
                // The method is not set, so the user is asked. This shows a modal dialog and so
                // blocks the calling thread until answered.
                case JallaNix.Workspace.Models.OutputCalculation.Type.UNKNOWN:
                    string[] buttonTextArray = new string[4]
                        {
                            "G(R0 - R1)",
                            "G(R1 - R0)",
                            "Digits Only",
                            "  Cancel  "
                        };

                    BelveLio.Dialogs.ShowOptionsDialog optionsDlg = new BelveLio.Dialogs.ShowOptionsDialog(
                        "The output calculation method must be selected for sensor " +
                        "" + (sc.SensorIndex + 1) + " before the current operation can continue!" +
                        "\n\nPlease consult your calibration sheet and select a method below.",
                        "Output calculation not set", buttonTextArray, 0, 0);

                    DialogResult dr = optionsDlg.ShowDialog();

                    // The code maps OK to R0-R1 (sign negated), Yes to R1-R0 (sign unchanged) and
                    // No to digits only. Any other result that is not Cancel or Abort leaves both
                    // the multiplier and OutputCalcType unchanged and continues to the save step.
                    if (dr == DialogResult.OK)
                    {
                        zeroReadingMultiplier *= -1.0;
                        sc.OutputCalcType = JallaNix.Workspace.Models.OutputCalculation.Type.R0_MINUS_R1;
                    }
                    else if (dr == DialogResult.Yes)
                    {
                        zeroReadingMultiplier *= 1.0;
                        sc.OutputCalcType = JallaNix.Workspace.Models.OutputCalculation.Type.R1_MINUS_R0;
                    }
                    else if (dr == DialogResult.No)
                    {
                        sc.OutputCalcType = JallaNix.Workspace.Models.OutputCalculation.Type.DIGITS_ONLY;
                        return zeroReadingMultiplier;
                    }
                    else if (dr == DialogResult.Cancel || dr == DialogResult.Abort)
                    {
                        return -999999.0;
                    }

                    // The chosen method is persisted only on request, and only in this branch.
                    if(saveSensor)
                    {
                        try
                        {
                            sc.save();
                        }
                        catch (JallaNix.Workspace.Configuration.CaltetixConfigurationException e)
                        {
                            Program.Log.Debug(e.Message);
                            return -999999.0;
                        }
                    }

                    break;
                case JallaNix.Workspace.Models.OutputCalculation.Type.R0_MINUS_R1:
                    zeroReadingMultiplier *= -1.0;
                    break;
                case JallaNix.Workspace.Models.OutputCalculation.Type.R1_MINUS_R0:
                    break;
                case JallaNix.Workspace.Models.OutputCalculation.Type.DIGITS_ONLY:
                    return zeroReadingMultiplier;
            }

            return sc.GageFactor * zeroReadingMultiplier;
        }

        /// <summary>
        /// Returns a new, empty dictionary on each call.
        /// </summary>
        public Dictionary<string, string> getAllSettings()
        {
            Dictionary<string, string> allSettings = new Dictionary<string, string>();

            return allSettings;
        }

        public JallaNix.Workspace.Configuration.DataLoggerConfig getConfiguration()
        {
            return _configuration;
        }

        public string getConnNetworkAddress()
        {
            // Sends the query and reads NetworkAddress from the parsed reply.
            var network = new Caltetix.Protocol.GetNetworkAddressCmd();
            sendMessageAndWait(network, getCommandResponseTolerance());
            return network.getParsedResponse().NetworkAddress;

        }

        /// <summary>
        /// Refreshes the cache from the configuration without asking the device; getTimeFormat is
        /// the version that queries it.
        /// </summary>
        public JallaNix.Workspace.Conversions.TimeFormat.Type getCurrentTimeFormat()
        {
            currentTimeFormat = _configuration.TimeFormatType;
            return currentTimeFormat;
        }
        public JallaNix.Workspace.Conversions.DateFormat.Type getCurrentDateFormat()
        {
            currentDateFormat = _configuration.DateFormatType;
            return currentDateFormat;
        }
        public JallaNix.Workspace.Configuration.DataCollection.Type getDataCollectionMode()
        {
            return _configuration.DataCollectionType;
        }

        /// <summary>
        /// Asks the logger for its date format. On an empty or null reply it falls back to the
        /// configured value, which may still be NOT_SET. Otherwise it stores the parsed value in
        /// the configuration and saves it; a save failure is only logged.
        /// </summary>
        public JallaNix.Workspace.Conversions.DateFormat.Type getDateFormat()
        {
            var dateFormat = new Caltetix.Protocol.GetDateFormatCmd();
            sendMessageAndWait(dateFormat, getCommandResponseTolerance());
            if (null != dateFormat)
            {
                if (Caltetix.Program.Log.IsDebugEnabled)
                {
                    Caltetix.Program.Log.Debug(this.GetType().ToString() + ": getDateFormat response: " +
                        dateFormat.GetResponse());
                }
            }

            JallaNix.Workspace.Conversions.DateFormat.Type toReturn = JallaNix.Workspace.Conversions.DateFormat.Type.NOT_SET;

            if (null == dateFormat.GetResponse() || dateFormat.GetResponse().Length == 0)
            {
                toReturn = _configuration.DateFormatType;
            } 
            else
            {
                toReturn = dateFormat.GetParsedResponse().DateFormatType;
                _configuration.DateFormatType = toReturn;

                try
                {
                    _configuration.save();
                }
                catch (JallaNix.Workspace.Configuration.CaltetixConfigurationException gce)
                {
                    Caltetix.Program.Log.Error(this.GetType().ToString() + ": ERROR saving configuration on getTimeFormat"+ gce);
                }
            }
            return toReturn;
        }

        /// <summary>
        /// Reads the system version string and wraps it in a SoftwareVersion. It returns null when
        /// no parsed reply is available.
        /// </summary>
        public BelveLio.utils.SoftwareVersion getFirmwareVersion()
        {
            var systemVersionCmd = new Caltetix.Protocol.GetSystemVersionCmd();
            sendMessageAndWait(systemVersionCmd, getCommandResponseTolerance());
            Thread.Sleep(50);
            Caltetix.Protocol.Response.GetSystemVersionResponse rstd = systemVersionCmd.getParsedResponse();

            BelveLio.utils.SoftwareVersion toRet = null;
            if (null != rstd)
            {
                Program.Log.Debug(rstd.toString());
                String response = rstd.getSystemVersion();
                toRet = new BelveLio.utils.SoftwareVersion(response);
            }
            return toRet;
        }

        /// <summary>
        /// Queries the device ID and returns the parsed reply as text. updateDataArrayFormat treats
        /// an empty string as "no ID".
        /// </summary>
        public string getId()
        {
            var getId = new Caltetix.Protocol.GetDataLoggerIdCmd();
            
            sendMessageAndWait(getId, getCommandResponseTolerance());
            if (null != getId)
            {
                if (Caltetix.Program.Log.IsDebugEnabled)
                {
                    Caltetix.Program.Log.Debug(this.GetType().ToString() + ": Response to getId: " + getId.GetResponse());
                }
            }

            string toReturn = getId.getParsedResponse().toString();
            return toReturn;
        }

        public JallaNix.Workspace.Models.DataLoggerModel.DataLoggerModels getModel()
        {
            return _configuration.Model;
        }

        public string getName()
        {
            return _configuration.Name;
        }

        /// <summary>
        /// Reading capacity by model, as text. It defaults to 8000, and the LC2 answers with its
        /// current setting ("RT").
        /// </summary>
        public string getReadingsTotal()
        {
            // LC1 and any model not listed keep the 8000 default. LC2 is the only case that asks
            // the device.
            string retval = "8000";
            switch (getModel())
            {
                case JallaNix.Workspace.Models.DataLoggerModel.DataLoggerModels.LC1:
                    break;
                case JallaNix.Workspace.Models.DataLoggerModel.DataLoggerModels.LC2:
                    Caltetix.Protocol.GetReadingsTotalCmd readingsTotal = new Caltetix.Protocol.GetReadingsTotalCmd();
                    sendMessageAndWait(readingsTotal, getCommandResponseTolerance());
                    retval = readingsTotal.GetParsedResponse().ReadingsTotal;
                    break;
                case JallaNix.Workspace.Models.DataLoggerModel.DataLoggerModels.LC3:
                    retval = "21000";
                    break;
                case JallaNix.Workspace.Models.DataLoggerModel.DataLoggerModels.LC2x4:
                    retval = "10666";
                    break;
                case JallaNix.Workspace.Models.DataLoggerModel.DataLoggerModels.LC2x16:
                    retval = "3255";
                    break;
            }
            return retval;
        }

        public DataLoggerState getSavedState()
        {
            return savedState;
        }

        public int getSensorCount()
        {
            return _configuration.getSensorList().Count;
        }

        /// <summary>
        /// Same pattern as getDateFormat for the time format: fall back to the configured value on
        /// an empty or null reply, otherwise store and save the parsed value.
        /// </summary>
        public JallaNix.Workspace.Conversions.TimeFormat.Type getTimeFormat()
        {
            var timeFormat = new Caltetix.Protocol.GetTimeFormatCmd();
            sendMessageAndWait(timeFormat, getCommandResponseTolerance());
            if (null != timeFormat)
            {
                if (Caltetix.Program.Log.IsDebugEnabled)
                {
                    Caltetix.Program.Log.Debug(this.GetType().ToString() + ": Response to getTimeFormat: " + timeFormat.GetResponse());
                }
            }
            else
            {
                Program.Log.Debug(this.GetType().ToString() + ": Response to getTimeFormat was null");
            }

            JallaNix.Workspace.Conversions.TimeFormat.Type toReturn = JallaNix.Workspace.Conversions.TimeFormat.Type.NOT_SET;

            if (null == timeFormat.GetResponse() || timeFormat.GetResponse().Length == 0)
            {
                toReturn = _configuration.TimeFormatType;
            }
            else
            {
                toReturn = timeFormat.getParsedResponse().TimeFormatType;
                _configuration.TimeFormatType = toReturn;

                
                try
                {
                    _configuration.save();
                }
                catch (JallaNix.Workspace.Configuration.CaltetixConfigurationException gce)
                {
                    Program.Log.Debug(this.GetType().ToString() + ": Error saving configuration on getTimeFormat" + gce);
                }
            }

            return toReturn;
        }

        /// <summary>
        /// While disconnected and before any ID has been seen, this reports true. Once connected it
        /// reflects whether getId returned a non-empty value.
        /// </summary>
        public bool hasId() 
        {
            if (!_hasId && !isConnected())
                return true;

            return _hasId;
        }

        /// <summary>
        /// Passes the configured output date separator to the factory that builds DataArrays.
        /// </summary>
        public void initializeDataOutput()
        {
            dataArrayFactory.setDateSeparator(_configuration.OutputDateSeparator);
        }

        public bool isConnected()
        {
            if (conn != null && !conn.isClosed()) 
                return true;

            return false;
        }

        /// <summary>
        /// Public entry point: resets the shared retry counter so the recursive check below gets
        /// its full number of attempts.
        /// </summary>
        public Boolean IsLoggingEnabled()
        {
            commandRetryCounter = 0;
            return isLoggingEnabled();
        }
        /// <summary>
        /// Returns the logging flag from the first valid parsed reply. An invalid reply is retried
        /// recursively until the bound from _minScan is exceeded; then a message box is shown and
        /// false returned.
        /// </summary>
        protected bool isLoggingEnabled()
        {
            string response = "";
            var logEnabled = new Caltetix.Protocol.GetLoggingStatusCmd();
            sendMessageAndWait(logEnabled, getCommandResponseTolerance());
            if (null != logEnabled)
            {
                response = logEnabled.GetResponse();
            }
            var rstd = logEnabled.getParsedResponse();
            if (rstd.IsResponseValid)
            {
                commandRetryCounter = 0;
                return rstd.IsLoggingEnabled;
            }

            if (commandRetryCounter <= System.Math.Ceiling(_minScan / 2))
            {
                commandRetryCounter++;
                return (isLoggingEnabled());

            }
            else
            {
                // Reset counter and return false with message - seen too many false positives, taking that hint
                commandRetryCounter = 0;
                MessageBox.Show("Logger not responding.", "Logging Enable Check");
                Program.Log.Debug("Invalid reading in: isLoggingEnabled()");
                return false;
            }
        }
     
        /// <summary>
        /// Compares the device ID with the configured ID using exact, case-sensitive string
        /// equality.
        /// </summary>
        public bool isIdMatchingConfiguration()
        {
            bool idMatch = false;
            string id = getId();

            if (null != id)
            {
                if (id.Equals(_configuration.Id))
                {
                    idMatch = true;
                }
            }
            return idMatch;
        }

        public bool isModelMatchingConfiguration()
        { 
            return verifyModel();
        }

        /// <summary>
        /// Sends one query and returns the parsed monitoring flag. There is no retry, unlike the
        /// start and stop methods.
        /// </summary>
        public bool isMonitoringEnabled()
        {
            var monitorEnabled = new Caltetix.Protocol.GetMonitoringStatusCmd();
            
            sendMessageAndWait(monitorEnabled, getCommandResponseTolerance());
            return monitorEnabled.GetParsedResponse().IsMonitoringEnabled;
        }

        public bool isMemoryWrappingEnabled()
        {
            var memoryWrapFormat = new Caltetix.Protocol.GetMemoryWrapFormatCmd();
            sendMessageAndWait(memoryWrapFormat, getCommandResponseTolerance());
            return memoryWrapFormat.getParsedResponse().IsMemoryWrapEnabled;
        }

        public bool isNetworkEnabled()
        {
            var network = new Caltetix.Protocol.GetNetworkStatusCmd();
            sendMessageAndWait(network, getCommandResponseTolerance());
            return network.getParsedResponse().IsNetworkEnabled;
        }

        /// <summary>
        /// Public entry point: resets the retry counter before the recursive read.
        /// </summary>
        public String DoSingleRead()
        {
            commandRetryCounter = 0;
            return ReadSingleArray();
        }

        /// <summary>
        /// Returns the first non-empty reply to a single-array read. Empty replies are retried
        /// under the same _minScan bound as the other retry methods; on final failure it shows a
        /// message box and returns "".
        /// </summary>
        protected string ReadSingleArray()
        {
            string status = "";
            var read = new Caltetix.Protocol.ReadSingleArrayCmd();
            updateDataArrayFormat();
            sendMessageAndWait(read, getCommandResponseTolerance());
            BelveLio.utils.Utils.Sleep(25);
            status = read.GetResponse();

            if (status.Length != 0)
            {
                commandRetryCounter = 0;
                return status;
            }

            if (commandRetryCounter <= System.Math.Ceiling(_minScan / 2))
            {
                commandRetryCounter++;
                return (ReadSingleArray());
            }
            else
            {
                // Reset counter and return false with message - seen too many false positives, taking that hint
                commandRetryCounter = 0;
                MessageBox.Show("Initial read did not finish.", "Initial Read Error");
                Program.Log.Debug("Single array read error!");
                return "";
            }
        }

        /// <summary>
        /// Sends the read and returns true regardless of the reply. Any reply stays on the command
        /// object, which is not kept.
        /// </summary>
        public bool readSingleArray()
        {
            var read = new Caltetix.Protocol.ReadSingleArrayCmd();
            updateDataArrayFormat();
            sendMessageAndWait(read, getCommandResponseTolerance());
            

            return true;

        }
        /// <summary>
        /// Response checking is switched off while the dictionary changes and switched back on only
        /// if listeners remain. A NullReferenceException from a null conn is swallowed, so removal
        /// still works while disconnected.
        /// </summary>
        public void RemoveListener(string listenerID)
        {
            int numListeners = 0;

            try
            {
                conn.DisableResponseChecking();
                
            } catch (NullReferenceException) {

            }

            _listenerMutex.WaitOne();

            if (loggerListeners.ContainsKey(listenerID))
                loggerListeners.Remove(listenerID);

            numListeners = loggerListeners.Count;

            _listenerMutex.ReleaseMutex();

            try{
                if (numListeners > 0)
                    conn.EnableResponseChecking();
            } catch (NullReferenceException) {

            }
        }
        /// <summary>
        /// Clearing memory takes two steps: the logger asks "Are you sure", and the yes command
        /// must then produce "Memory cleared". Any other reply at either step returns false.
        /// </summary>
        public bool resetMemory()
        {
            bool success = false;
            string response = "";

            var resetMem = new Caltetix.Protocol.ResetMemoryCmd();
            sendMessageAndWait(resetMem, getCommandResponseTolerance());

            BelveLio.utils.Utils.Sleep(25);
            response = resetMem.GetResponse();

            if (response.Contains("Are you sure"))
            {
                var confirmYes = new Caltetix.Protocol.SendYesResponseCmd();
                // wakeMe is false here; the logger is in the middle of its confirmation prompt.
                sendMessageAndWait(confirmYes, getCommandResponseTolerance(), false);
                BelveLio.utils.Utils.Sleep(25);
                response = confirmYes.GetResponse();

                if (response.Contains("Memory cleared"))
                    success = true;
            }
            return success;
        }
        /// <summary>
        /// Sends raw text without setting _currentRequest or waiting for a reply. It returns the
        /// connection's send result, or false when conn is null or the send throws.
        /// </summary>
        public  bool sendMessage(string command)
        {
            bool wasDataSent = false;
            try
            {
                if (null != conn)
                {
                    wasDataSent = conn.Send(command);
                }

            }
            catch (Exception e)
            {
                Program.Log.Error(this.GetType().ToString() + ": Error sending text command, " + command + " to datalogger. " + e.Message);
                return false;
            }
            finally
            {

            }
            return wasDataSent;
        }

        /// <summary>
        /// Sets the logger clock to the local time of this machine. It returns the time reported
        /// back, or null when no reply arrived.
        /// </summary>
        public string setTime()
        {
            var setClock = new Caltetix.Protocol.SetClockCmd(DateTime.Now);
            sendMessageAndWait(setClock, getCommandResponseTolerance());

            if (string.IsNullOrEmpty(setClock.GetResponse()))
                return null;

            return setClock.getTime();
        }
        /// <summary>
        /// These four public wrappers reset commandRetryCounter so each recursive start or stop
        /// begins with a full retry allowance.
        /// </summary>
        public bool DoStartLogging()
        {
            commandRetryCounter = 0;
            return startLogging();
        }
        public bool DoStartMonitoring()
        {
            commandRetryCounter = 0;
            return startMonitoring();
        }
        public bool DoStopLogging()
        {
            commandRetryCounter = 0;
            return stopLogging();
        }
        public bool DoStopMonitoring()
        {
            commandRetryCounter = 0;
            return stopMonitoring();
        }

        /// <summary>
        /// Detects whether logger memory changed since the last download. It reads the array just
        /// before the saved UserPosition (never below 1; for example position 120 reads 119) and
        /// compares its "date time" text with LastCollectedDate. It returns RET_OK when there is no
        /// saved date or the values match.
        /// </summary>
        public int verifyLoggerMemoryWrap()
        {
            int startPosition = 1;
            int ret = RET_OK;
            updateDataArrayFormat();
            string savedDate = _configuration.LastCollectedDate;
            if (null == savedDate || savedDate.Length == 0)
            {
                // No record of a previous download to compare to.
                return ret;
            }

            startPosition = _configuration.UserPosition - 1;
            if (startPosition < 1)
                startPosition = 1;

            var set = new Caltetix.Protocol.SetArrayPointerCmd(startPosition);

            sendMessageAndWait(set, getCommandResponseTolerance());

            var singleArray = new Caltetix.Protocol.GetSingleArrayCmd();
            // A single array may take longer than a short command, so the wait is doubled.
            sendMessageAndWait(singleArray, getCommandResponseTolerance() * 2);

            if (null != singleArray.getParsedResponse())
            {
                string testArray = singleArray.getParsedResponse().DataArray;
                if (null != testArray)
                {
                    Caltetix.Model.Array.DataArray da = convertMessageToDataArrayForStorage(testArray);
                    if (null != da)
                    {
                        // The date and time fields are joined with one space, and the result must
                        // match the saved string exactly.
                        string readDate = da.getValueAt(Caltetix.Model.Array.DataArray.getArrayIndexForDate()) + " " + da.getValueAt(Caltetix.Model.Array.DataArray.getArrayIndexForTime());
                        if (readDate != savedDate) ret = RET_WRAP;
                    }
                    else
                    {
                        Program.Log.Error(this.GetType().ToString() + ": ERROR verifying last downloaded date when verifying memory wrap - conversion of response to data arrays returned null");
                        ret = RET_BAD;
                    }
                }
                else
                {
                    Program.Log.Error(this.GetType().ToString() + ": ERROR verifying last downloaded date when verifying memory wrap - no response received to single array request");
                    ret = RET_BAD;
                }
            }
            else
            {
                Program.Log.Error(this.GetType().ToString() + ": ERROR verifying last downloaded date when verifying memory wrap - no response received to single array request");
                ret = RET_BAD;
            }
            return ret;
        }

        /// <summary>
        /// Appends one line to the temporary collection file and remembers it as the last collected
        /// array. When the logger reported an ID, each occurrence of the configured ID in the line
        /// is replaced by the configured name. It needs a collect method to have opened the file
        /// first.
        /// </summary>
        public void writeData(string data)
        {

            if (_hasId)
            {
                data = data.Replace(_configuration.Id, _configuration.Name);
            }
            lastCollectedArray = data;
            dataFileHandler.writeLine(data);
            
        }

        #endregion
        #region Private Methods

        /// <summary>
        /// Closes an open connection and stops the queue watcher. On an exception the connection
        /// reference is dropped and the watcher stopped, but the watcher reference is kept.
        /// </summary>
        private void ClosePort()
        {
            try
            {
                if (conn != null && !conn.isClosed())
                {
                    conn.close();

                    if (null != queueWatcher)
                    {
                        queueWatcher.stop();
                        queueWatcher = null;
                    }

                    conn = null;
                }
            }
            catch (Exception)
            {
                conn = null;

                if (null != queueWatcher)
                {
                    queueWatcher.stop();
                }
            }
        }

        /// <summary>
        /// Asks whether to try another port. Yes maps to 0, which makes connect() continue its
        /// scan; No, the default button, maps to -1, which stops it.
        /// </summary>
        private int ConnectionFailedQuery(string message)
        {
            DialogResult dr = MessageBox.Show(message,
                    "Connection Failure",
                    MessageBoxButtons.YesNo, MessageBoxIcon.Question,
                    MessageBoxDefaultButton.Button2);

            if (dr == DialogResult.Yes)
                return 0;

            return -1;
        }

        private string GetDate_yyyyDDD(DateTime dateTime, bool withTime)
        {
            // Year followed by the day of year padded to three digits with "00#": day 36 becomes
            // 036 and day 5 becomes 005. The optional time is 24-hour HH:mm:ss.
            string retVal = dateTime.ToString("yyyy") + dateTime.DayOfYear.ToString("00#");

            if (withTime)
            {
                retVal += " " + dateTime.ToString("HH:mm:ss");
            }

            return retVal;
        }

        /// <summary>
        /// Opens one connection and checks that the logger answers. It returns 1 on a reply, or the
        /// result of the retry question (0 or -1) when the port fails to open, throws
        /// ConnectionException, or stays silent after two connect commands. Exceptions other than
        /// ConnectionException from opening, and failures registering the listener, propagate to
        /// the caller.
        /// </summary>
        private int MakeConnection(JallaNix.Workspace.Configuration.DataLoggerConfig connectCfg)
        {
            int returnValue = 0;

            int timeoutToleranceForConnect = 0;

            ConnectionManager myConn = ConnectionManager.getConnectionManager();

            try
            {
                conn = myConn.getConnection(connectCfg);

                if (!conn.open())
                {
                    conn.close(); conn = null;
                    return ConnectionFailedQuery(
                        string.Format("Connection timed-out for unknown reason.{0}"
                        , "\n\nTry to connect with another COM Port?")
                    );
                }
            }
            catch (ConnectionException ex)
            {
                conn.close(); conn = null;
                Program.Log.Debug(ex.Message);
                return ConnectionFailedQuery(String.Format("{0}\n\nTry to connect with another COM Port?",
                    ex.Message));
            }

            var connectcmd = new Caltetix.Protocol.ConnectCmd();

            // The watcher thread starts before the listener is added, so each message the listener
            // enqueues has a consumer. The queue itself is static and shared.
            queueWatcher = new QueueWatcher(incomingMessageQueue, this);

            Thread queueWatcherThread = new Thread(new ThreadStart(queueWatcher.run));
            queueWatcherThread.Start();

            // Connect gets extra time: with a tolerance of 2 seconds, that is 6 seconds with a
            // network address enabled and 8 without.
            if (_configuration.IsNetworkAddressEnabled)
                timeoutToleranceForConnect = getCommandResponseTolerance() * 3;
            else
                timeoutToleranceForConnect = getCommandResponseTolerance() * 4;

            try
            {
                // ConnectionMonitor feeds incoming text into incomingMessageQueue and forwards
                // open and close events to the listeners.
                conn.addListener(new ConnectionMonitor(this));
            }
            catch (Exception e)
            {
                Program.Log.Error(String.Format("{0}: {1}", this.GetType(), "Creating connection failed"), e);
                queueWatcher.stop();
                throw;
            }

            sendMessageAndWaitForEnter(connectcmd, timeoutToleranceForConnect);            

            string connTest = connectcmd.GetResponse();

            if (null != connTest && connTest.Length > 0)
            {
                returnValue = 1;
            }
            else
            {
                // One more attempt after a one-second pause before asking the user.
                Thread.Sleep(1000);

                sendMessageAndWaitForEnter(connectcmd, timeoutToleranceForConnect);
                connTest = connectcmd.GetResponse();

                if (null != connTest && connTest.Length > 0)
                {
                    returnValue = 1;
                }
            }
            if (returnValue == 0)
                return ConnectionFailedQuery(string.Format("No response from port: {0}.{1}"
                    , connectCfg.ConnDirectPort, "\n\nTry to connect with another COM Port?"));

            return returnValue;  
        }
        /// <summary>
        /// Called by the QueueWatcher after finalizeRequest. Each listener gets the message in
        /// turn; an exception from one is logged and does not stop the others.
        /// </summary>
        private void notifyListenersOnMessage(String message)
        {
            _listenerMutex.WaitOne();
            foreach (IConnectionListener ls in loggerListeners.Values)
            {
                try
                {
                    ls.onMessageReceived(message);
                }
                catch (Exception e)
                {
                    Program.Log.Error(String.Format("{0}: Error processing message in LoggerListener", this.GetType()), e);
                }
            }

            _listenerMutex.ReleaseMutex();

        }
        /// <summary>
        /// Records the collected data file in history.xml in the data directory, creating that file
        /// if needed. CollectDate is taken from the data file's last write time in yyyyDDD HH:mm:ss
        /// form. Paths are built by plain concatenation, so DataPath is expected to end with a
        /// directory separator.
        /// </summary>
        private void UpdateFileHistory()
        {
            bool exists = false;
            string fileName = _configuration.DataFileName;
            string filePath = _configuration.DataPath;
            JallaNix.XMLConfiguration.Xmlconfig cfg = null;

            if (System.IO.File.Exists(filePath + "history.xml"))
            {
                cfg = BelveLio.utils.Utils.getConfiguration(filePath, "history.xml");
                DateTime lastModifiedTime =
                    System.IO.File.GetLastWriteTime(filePath + fileName);

                List<JallaNix.XMLConfiguration.ConfigSetting> fileList = cfg.Settings["Files"].GetNamedChildren("File");

                
                // Matching is by exact file name. On a match only CollectDate changes, and the
                // Save at the end of the method writes it out.
                foreach (JallaNix.XMLConfiguration.ConfigSetting file in fileList)
                {
                    string name0 = file["FileName"].Value;

                    if (fileName.Equals(name0))
                    {
                        exists = true;
                        file["CollectDate"].Value =
                            GetDate_yyyyDDD(lastModifiedTime, true);

                        break;
                    }
                }

               if (!exists)
                {
                    // The Files/File## path is used here to obtain the entry for a file not yet
                    // listed, with an empty ExportDate.
                    var new_entry = cfg.Settings["Files/File##"];
                    new_entry["FileName"].Value = fileName;
                    new_entry["CollectDate"].Value = GetDate_yyyyDDD(lastModifiedTime, true);
                    new_entry["ExportDate"].Value = "";

                    try
                    {
                        cfg.Commit();
                    }
                    catch (Exception ex)
                    {
                        Program.Log.Error(this.GetType().ToString() + ": ERROR saving new file in file history configuration: ", ex);
                    }
                }

            }
            else
            {
                // There is no history yet, so the file is created with this data file as its first
                // entry.
                cfg = BelveLio.utils.Utils.createNewConfiguration(filePath, "history.xml", "configuration");
                DateTime lastModifiedTime =
                    System.IO.File.GetLastWriteTime(filePath + fileName);

                JallaNix.XMLConfiguration.ConfigSetting new_entry = cfg.Settings["Files/File##"];
                new_entry["FileName"].Value = fileName;
                new_entry["CollectDate"].Value = GetDate_yyyyDDD(lastModifiedTime, true);
                new_entry["ExportDate"].Value = "";

                try
                {
                    cfg.Commit();
                }
                catch (Exception ex)
                {
                    Program.Log.Error(this.GetType().ToString() + ": ERROR saving new file in file history configuration: ", ex);
                }
            }

            // This runs for every branch above, after any Commit, and writes the configuration to
            // its own path and file name.
            try
            {
                cfg.Save(cfg.GetPath() + cfg.GetFile());
            }
            catch (JallaNix.Workspace.Configuration.CaltetixConfigurationException e)
            {
                Program.Log.Debug(this.GetType().ToString() + ": Failed saving configuration to \"History.xml\": " + e.Message);
            }
        }

        /// <summary>
        /// Creates a data file named Name_yyyyMMdd_HHmmss.dat from the current time, saves that
        /// name into the configuration, then copies the temporary collection file into it. Copy
        /// errors are logged at debug level only, and the new file's writer is always closed.
        /// </summary>
        private void writeToNewDataFile()
        {
            
            DateTime dateTime = DateTime.Now;

            string dirpath = _configuration.getDataPath();

            if (!System.IO.Directory.Exists(dirpath)) System.IO.Directory.CreateDirectory(dirpath);

            StringBuilder tempFileNameBuilder = new StringBuilder()
                .Append(_configuration.Name)
                .Append("_")
                .Append(dateTime.ToString("yyyyMMdd"))
                .Append("_")
                .Append(dateTime.ToString("HHmmss"))
                .Append(".dat");

            // Saved first so UpdateFileHistory and later appends use this new name even if the
            // copy fails.
            _configuration.DataFileName = tempFileNameBuilder.ToString();

            try
            {
                _configuration.save();
            }
            catch (JallaNix.Workspace.Configuration.CaltetixConfigurationException)
            {
                Caltetix.Program.Log.Error(this.GetType().ToString() + ": ERROR saving new data file name in the logger configuration");
            }

            Caltetix.Program.Log.Debug("Opening file " + tempFileNameBuilder.ToString() + " for output");
            
            Caltetix.util.DataFileHandler fileWriter = null;

            try
            {
                fileWriter = new Caltetix.util.DataFileHandler(_configuration.getDataPath()+ tempFileNameBuilder.ToString(), true);

                Caltetix.util.FileCopyUtility fileCopy = new Caltetix.util.FileCopyUtility();

                // The temporary file was opened with true when written. It is closed and reopened
                // by name with false to serve as the source of the copy.
                string tempFileName = dataFileHandler.FileName;
                dataFileHandler.close();
                dataFileHandler = null;
                Program.Log.Debug("Creating new dataFileHandler in writeToNewDataFile()");
                dataFileHandler = new Caltetix.util.DataFileHandler(tempFileName, false);
                fileCopy.copyDataFile(dataFileHandler, fileWriter);
            }
            catch (Exception e)
            {
                Program.Log.Debug("Error finishing up collection: " + e.Message);
            }
            finally
            {
                if (fileWriter != null) fileWriter.close();
                fileWriter = null;
            }
        }

        /// <summary>
        /// Appends the temporary data to the configured data file, or creates a new file when no
        /// name is configured.
        /// </summary>
        private void writeToExistingDataFile()
        {
            if ("" == _configuration.DataFileName ||
                _configuration.DataFileName.Length == 0)
            {
                writeToNewDataFile();
            }
            else
            {
                Caltetix.util.DataFileHandler fileWriter = new Caltetix.util.DataFileHandler(_configuration.getDataPath()
                    + _configuration.DataFileName, true);

                Caltetix.util.FileCopyUtility fileCopy = new Caltetix.util.FileCopyUtility();
                Caltetix.Program.Log.Debug("Closing then creating new dataFileHandler in writeToExistingDataFile()");
                dataFileHandler.close();
                // The temporary handler is replaced by a new handler opened with false and used as
                // the copy source.
                dataFileHandler = new Caltetix.util.DataFileHandler(dataFileHandler.FileName, false);
                fileCopy.copyDataFile(dataFileHandler, fileWriter);
                fileWriter.close();
            }
        }

        /// <summary>
        /// Writes this download to a fresh file, then switches the configuration to append mode.
        /// ALL_DATA becomes NEW_DATA, so later downloads append to that file. A failed save is
        /// logged, and the mode change then stays in memory only.
        /// </summary>
        private void writeToNewFileThenAppend()
        {
            writeToNewDataFile();

            _configuration.DataFileModeType = JallaNix.Workspace.Conversions.DataFileMode.Type.APPEND_TO_THE_END;
            if (_configuration.DataCollectionType == JallaNix.Workspace.Configuration.DataCollection.Type.ALL_DATA)
                _configuration.DataCollectionType = JallaNix.Workspace.Configuration.DataCollection.Type.NEW_DATA;

            try
            {
                _configuration.save();
            }
            catch (JallaNix.Workspace.Configuration.CaltetixConfigurationException e)
            {
                Caltetix.Program.Log.Error(this.GetType().ToString() + ": WriteToNewFileThenAppend failed when updating Datalogger configuration.Unable to change data file mode to APPEND.", e);
            }
        }

        #endregion

        #region Things from v1LinuxDataLogger

        #region Data Collection


        /// <summary>
        /// Listener attached to the connection. It relays open and close events to the logger's
        /// listeners under the static listener mutex and queues every incoming message for the
        /// QueueWatcher thread.
        /// </summary>
        internal class ConnectionMonitor : IConnectionListener
        {

            private DataLogger _myMe = null;

            public ConnectionMonitor(DataLogger me2)
            {
                _myMe = me2;
            }

            #region IConnectionListener Members

            public void onConnectionOpen(string connectionId)
            {
                _listenerMutex.WaitOne();

                foreach (IConnectionListener loggerListener in _myMe.loggerListeners.Values)
                {
                    loggerListener.onConnectionOpen(connectionId);
                }

                _listenerMutex.ReleaseMutex();
            }

            /// <summary>
            /// Listeners are told first, then the owning logger disconnects and stops its watcher.
            /// The mutex is released before disconnect so it is not held during that call.
            /// </summary>
            public void onConnectionClosed(string connectionId)
            {
                _listenerMutex.WaitOne();
                foreach (IConnectionListener loggerListener in _myMe.loggerListeners.Values)
                {
                    loggerListener.onConnectionClosed(connectionId);
                }
                _listenerMutex.ReleaseMutex();

                _myMe.disconnect();
            }

            /// <summary>
            /// Only enqueues, so the connection's thread returns at once. Processing happens on the
            /// QueueWatcher thread, under the same Monitor lock.
            /// </summary>
            public void onMessageReceived(string message)
            {
                Monitor.Enter(incomingMessageQueue);
                incomingMessageQueue.Enqueue(message);
                Monitor.Exit(incomingMessageQueue);
            }

            #endregion
        }

        /// <summary>
        /// Polling consumer of the static message queue, run on its own thread. For each message it
        /// first completes the pending command through finalizeRequest, then notifies the
        /// listeners.
        /// </summary>
        protected class QueueWatcher
        {
            private System.Collections.Generic.Queue<string> watchedQueue;
            private bool isClosing = false;
            private DataLogger _myDataLogger = null;
            private string incomingMessage = "";

            public QueueWatcher(System.Collections.Generic.Queue<string> watchedQueue, DataLogger myDl)
            {
                this.watchedQueue = watchedQueue;

                _myDataLogger = myDl;

            }

            /// <summary>
            /// Ends the run loop and discards any queued messages that have not been processed yet.
            /// </summary>
            public void stop()
            {
                isClosing = true;
                // release everything
                Monitor.Enter(watchedQueue);
                watchedQueue.Clear();
                Monitor.Exit(watchedQueue);
            }

            #region IRunnable Members
            public void run()
            {
                int queueHasCount = 0;

                // Checks the count and dequeues under separate locks, so the queue is never held
                // while a message is handled. When the queue is empty the loop yields with
                // Sleep(0), not a timed wait.
                while (!isClosing)
                {
                    try
                    {
                        Monitor.Enter(watchedQueue);
                        queueHasCount = watchedQueue.Count;
                        Monitor.Exit(watchedQueue);
                        if (queueHasCount > 0)
                        {
                            Monitor.Enter(watchedQueue);
                            incomingMessage = watchedQueue.Dequeue();
                            Monitor.Exit(watchedQueue);
                            if (null != incomingMessage)
                            {
                                try
                                {
                                    // finalizeRequest runs before the listeners, so a waiting
                                    // sender sees its reply before any listener does.
                                    _myDataLogger.finalizeRequest(incomingMessage);
                                }
                                catch (NullReferenceException e)
                                {
                                    Program.Log.Error(this.GetType().ToString() + ": GOT NPE in finalizeRequest", e);
                                }
                                _myDataLogger.notifyListenersOnMessage(incomingMessage);
                                Thread.Sleep(0);
                            }
                            else
                            {
                                Thread.Sleep(10);
                            }
                        }
                        else
                            Thread.Sleep(0);
                    }
                    catch (Exception e)
                    {
                        Program.Log.Error(this.GetType().ToString() + ": error processing event: " + e + e.StackTrace);
                    }
                }
            }
            #endregion
        }
        /// <summary>
        /// Runs a given action once, when Signal has been called count times. Interlocked.Decrement
        /// makes concurrent signals safe. With count 3, the third Signal runs the action, and later
        /// signals only drive Remaining below zero.
        /// </summary>
        protected class CountdownLatch<T>
        {
            private int remain;
            private Action<T> action;
            private T state;

            public CountdownLatch(int count, T state, Action<T> action)
            {
                if (count < 1) throw new ArgumentOutOfRangeException("count");
                if (action == null) throw new ArgumentNullException("action");
                remain = count;
                this.action = action;
                this.state = state;
            }
            public void Signal()
            {
                if (Interlocked.Decrement(ref remain) == 0)
                    action(state);
            }

            public int Remaining
            {
                get { return remain; }
            }
        }
        public enum CollectionStatii
        {
            DONE,
            CANCELLED,
            FAILED,
            INITIALIZING,
            READING_DATA,
            RUNNING,
            SAVING_DATA,
            TIME_OUT,
            COLLECTION_DONE,
            EXPORT_DONE,
            NONE
        };

        
        public enum statii
        {
            CMD_DONE,
            COLLECTING,
            CONNECTED,
            CONNECTING,
            DISCONNECTED,
            DISCONNECTING,
            EXPORTING,
            EXPORTING_LOGGER,
            EXPORTING_PROJ,
            FAILED,
            IDLE,
            ID_MISMATCH,
            IMPORTING_LOGGER,
            IMPORTING_PROJ,
            LOGGING,
            LOGGER_EXPORT_DONE,
            LOGGER_IMPORT_DONE,
            MONITORING,
            NONE,
            PROJECT_EXPORT_DONE,
            PROJECT_IMPORT_DONE,
            SHUTTING_DOWN,
            START_LOGGING,
            STOP_LOGGING,
            START_MONITORING,
            STOP_MONITORING,
            UPLOADING_SETTINGS,
            UPLOAD_DONE

        }
        #endregion

        /// <summary>
        /// Classifies incoming records by position: a header or METADATA record in first place and
        /// a METADATA record in second place make it return early. Its two flags ensure each
        /// position is checked only once.
        /// </summary>
        private class DataFileConsumer
        {
            bool isFirstRecord = true;
            bool isSecondRecord = true;

            public void consumeData(String message)
            {
                if (isFirstRecord)
                {
                    isFirstRecord = false;
                    if (Caltetix.Model.Array.DataArray.isHeaderRecord(message))
                    {
                        return;
                    }

                    if (message.StartsWith("METADATA"))
                    {
                        return;
                    }

                }
                else if (isSecondRecord)
                {
                    isSecondRecord = false;
                    if (message.StartsWith("METADATA"))
                    {
                        return;
                    }
                }
            }

        }
        #endregion



        #endregion

        #region Protected methods

        #region 'Other' methods

        /// <summary>
        /// Same close-and-stop sequence as ClosePort, available to subclasses.
        /// </summary>
        protected void nukeConn()
        {
            try
            {
                if (conn != null && !conn.isClosed())
                {
                    conn.close();

                    if (null != queueWatcher)
                    {
                        queueWatcher.stop();
                        queueWatcher = null;
                    }

                    conn = null;
                }
            }
            catch (Exception)
            {
                conn = null;
                if (null != queueWatcher)
                {
                    queueWatcher.stop();
                }
            }
        }
        /// <summary>
        /// Creates the data directory if needed and starts a fresh tempDataCollection.dat there,
        /// deleting any leftover file first so a new download never mixes with the previous one. An
        /// IOException is logged and dataFileHandler is left unchanged.
        /// </summary>
        protected void openTemporaryDataCollectionFile()
        {
            try
            {
                string dirpath = _configuration.getDataPath();
                if (!System.IO.Directory.Exists(dirpath))
                {
                    System.IO.Directory.CreateDirectory(dirpath);
                }
                dirpath += "tempDataCollection.dat";

                if (System.IO.File.Exists(dirpath))
                {
                    System.IO.File.Delete(dirpath);
                }
                Program.Log.Error("datafileHandler pointing to temporary file");
                dataFileHandler = new Caltetix.util.DataFileHandler(dirpath, true);
            }
            catch (System.IO.IOException ioe)
            {
                Program.Log.Error(this.GetType().ToString() + ": Error opening temporary data collection file for write", ioe);

            }
        }

        /// <summary>
        /// Reads UserPosition from a pointer reply and converts it down by one when positive. For
        /// example, 15 becomes 14, and 0 stays 0.
        /// </summary>
        protected int parseUserPosition(string message)
        {
            int userPosition = 0;
            var arrayPointer = new Caltetix.Protocol.Response.GetArrayPointersResponse(message);

            userPosition = arrayPointer.UserPosition;
            if (userPosition > 0)
                userPosition -= 1;
            return userPosition;
        }

        /// <summary>
        /// Counterpart of saveCurrentState. It restarts monitoring only, never logging.
        /// </summary>
        protected void restoreSavedState()
        {
            if (savedState.IsMonitoringEnabled)
            {
                DoStartMonitoring();
            }
        }

        /// <summary>
        /// Replaces savedState with the given object, without copying it, then restarts whatever
        /// monitoring and logging it records.
        /// </summary>
        public void RestoreLoggingState(Caltetix.Model.DataLoggerState stateToRestore)
        {
            savedState = stateToRestore;
            restoreSavedStateWithLogging();
        }

        protected void restoreSavedStateWithLogging()
        {
            if (savedState.IsMonitoringEnabled)
            {
                DoStartMonitoring();
            }

            if (savedState.IsLoggingEnabled)
            {
                DoStartLogging();
            }
        }
        /// <summary>
        /// Records whether monitoring was on and stops it, so commands during a download are not
        /// mixed with monitor output.
        /// </summary>
        protected void saveCurrentState()
        {
            bool monitorState = isMonitoringEnabled();

            if (monitorState)
            {
                stopMonitoring();
            }

            savedState.IsMonitoringEnabled = monitorState;
        }

        /// <summary>
        /// This has side effects: it stops monitoring and logging on the device. The returned clone
        /// is not changed by later saves into savedState.
        /// </summary>
        public DataLoggerState GetCurrentLoggingState()
        {
            return saveCurrentStateWithLogging().Clone();
        }
        /// <summary>
        /// Like saveCurrentState but also stops logging. It goes through the public
        /// IsLoggingEnabled so the retry counter starts at zero.
        /// </summary>
        protected DataLoggerState saveCurrentStateWithLogging()
        {
            bool monitorState = isMonitoringEnabled();
            if (monitorState)
            {
                stopMonitoring();
            }

            bool loggingState = IsLoggingEnabled(); 
            if (loggingState)
            {
                stopLogging();
            }

            savedState.IsMonitoringEnabled = monitorState;
            savedState.IsLoggingEnabled = loggingState;

            return savedState;
        }

        /// <summary>
        /// Saves the last array date only when one was recorded. verifyLoggerMemoryWrap compares
        /// against this value on the next download.
        /// </summary>
        protected void saveLastDateDownloaded()
        {
            if (null != lastArrayDateDownloaded && lastArrayDateDownloaded.Length > 0)
            {
                _configuration.LastCollectedDate = lastArrayDateDownloaded;
                try
                {
                    _configuration.save();
                }
                catch (JallaNix.Workspace.Configuration.CaltetixConfigurationException e)
                {
                    Program.Log.Error(this.GetType().ToString() + ": ERROR saving logger configuration with updated last date collected.", e);
                }
            }
        }

        /// <summary>
        /// Default overload with wakeMe true.
        /// </summary>
        protected void sendMessageAndWait(Caltetix.Protocol.LoggerCommand command, int timeoutInSeconds)
        {
            sendMessageAndWait(command, timeoutInSeconds, true);
        }

        /// <summary>
        /// Makes command the pending request, sends it, then polls its response every 5 ms until it
        /// is non-empty or the timeout passes. It returns nothing; callers read the reply from the
        /// command object. When conn is null it returns at once without changing _currentRequest.
        /// </summary>
        protected void sendMessageAndWait(Caltetix.Protocol.LoggerCommand command, int timeoutInSeconds, bool wakeMe)
        {
            long now = 0;
            long timeout = 0;

            string testResponse = "";
            bool didLock = false;
            try
            {
                if (null != conn)
                {
                    Program.Log.Debug(this.GetType().ToString() + ": sendMessageAndWait: setting request - " +  command.toString());
                    _cmdMutex.WaitOne();
                    didLock = true;
                    _currentRequest = command;
                    _cmdMutex.ReleaseMutex();
                    didLock = false;

                    int timeoutMs = timeoutInSeconds * 1000;
                    // There are 10,000 ticks in a millisecond, so a 2-second timeout is 2000 ms,
                    // or 20,000,000 ticks, measured against DateTime.Now.Ticks.
                    timeout = timeoutMs * 10000;
                    now = DateTime.Now.Ticks;
                    conn.Send(command.toString(), timeoutMs, wakeMe);

                    // The mutex is taken only around each read, so finalizeRequest on the watcher
                    // thread can store the reply between polls.
                    while (DateTime.Now.Ticks - now < timeout)
                    {
                        _cmdMutex.WaitOne();
                        didLock = true;
                        testResponse = _currentRequest.GetResponse();
                        _cmdMutex.ReleaseMutex();
                        didLock = false;

                        if (testResponse != "")
                        {
                            break;
                        }

                        Thread.Sleep(5);
                    }
                }

            }
            catch (Exception e)
            {
                Program.Log.Error(this.GetType().ToString() + ": Event "
            + "waiting for response has been interrupted", e.Message);
                // didLock records whether the exception happened while the mutex was held, so it
                // is released on exactly the paths that took it.
                if (didLock)
                    _cmdMutex.ReleaseMutex();
            }
            finally
            {
            }
        }

        /// <summary>
        /// Waits for several replies to a ComplexLoggerCommand. The timeout is split into equal
        /// steps, and after each step the number of collected responses is checked. For example, 5
        /// seconds and 10 responses give 500 ms steps, at most 11 of them. A count of 0 throws
        /// DivideByZeroException, which the catch logs, and nothing is sent.
        /// </summary>
        protected void sendMessageAndWait(Caltetix.Protocol.LoggerCommand command, int timeoutInSeconds, int numberOfResponses)
        {
            bool didLock = false;
            try
            {
                _cmdResponseTime = timeoutInSeconds * 1000;
                int responseTimeStep = _cmdResponseTime / numberOfResponses;

                if (null != conn)
                {
                    _cmdMutex.WaitOne();
                    didLock = true;
                    _currentRequest = command;
                    _cmdMutex.ReleaseMutex();
                    didLock = false;
                    Program.Log.Debug(this.GetType().ToString() + ": Sending Command: " + command.toString());
                    conn.Send(command.toString(), _cmdResponseTime, numberOfResponses);

                    int i = 0;
                    int numberCompleted = 0;

                    for (i = 0; i < numberOfResponses + 1; )
                    {
                        i = i + 1;
                        Thread.Sleep(responseTimeStep);
                        _cmdMutex.WaitOne();
                        didLock = true;
                        // The pending request must be a ComplexLoggerCommand; otherwise the cast
                        // throws and the catch logs it.
                        numberCompleted = ((Caltetix.Protocol.ComplexLoggerCommand)_currentRequest).Responses.Count;
                        _cmdMutex.ReleaseMutex();
                        didLock = false;

                        if (numberCompleted == numberOfResponses)
                        {
                            break;
                        }
                    }
                }

            }
            catch (Exception e)
            {
                Program.Log.Error(this.GetType().ToString() + ": Event waiting for response has been interrupted" + e.Message);
                if (didLock)
                    _cmdMutex.ReleaseMutex();
            }
            finally
            {
            }
        }

        /// <summary>
        /// Same send-and-poll loop as the LoggerCommand overload, for raw text wrapped in a
        /// GenericCmd, which becomes the pending request.
        /// </summary>
        protected void sendMessageAndWait(string command, int timeoutInSeconds)
        {
            bool didLock = false;
            long now = 0;
            long timeout = 0;

            string testResponse = "";

            try
            {
                var cmd = new Caltetix.Protocol.GenericCmd(command);
                if (null != conn)
                {
                    Program.Log.Debug(this.GetType().ToString() + ": sendMessageAndWait: setting request - " + command);
                    _cmdMutex.WaitOne();
                    didLock = true;
                    _currentRequest = cmd;
                    _cmdMutex.ReleaseMutex();
                    didLock = false;

                    int timeoutMs = timeoutInSeconds * 1000;
                    timeout = timeoutMs * 10000;
                    now = DateTime.Now.Ticks;
                    conn.Send(cmd.toString(), timeoutMs);

                    while (DateTime.Now.Ticks - now < timeout)
                    {
                        _cmdMutex.WaitOne();
                        didLock = true;
                        testResponse = _currentRequest.GetResponse();
                        _cmdMutex.ReleaseMutex();
                        didLock = false;
                        if (testResponse != "")
                        {
                            break;
                        }

                        Thread.Sleep(5);
                    }
                }

            }
            catch (Exception e)
            {
                Program.Log.Error(this.GetType().ToString() + ": Event "
            + "waiting for response has been interrupted", e.Message);
                if (didLock)
                    _cmdMutex.ReleaseMutex();
            }
            finally
            {
            }
        }

        /// <summary>
        /// Makes command the pending request even when conn is null, then sends its text through
        /// the string overload, which polls that request.
        /// </summary>
        protected void sendMessageAndWaitForEnter(Caltetix.Protocol.LoggerCommand command, int timeoutInSeconds)
        {
            _cmdMutex.WaitOne();
            _currentRequest = command;
            _cmdMutex.ReleaseMutex();
            sendMessageAndWaitForEnter(command.toString(), timeoutInSeconds);
        }

        /// <summary>
        /// Does not set _currentRequest itself: it sends the raw text and polls whatever request is
        /// already pending, so the caller must set it first, as the overload above does. A null
        /// pending request throws inside the loop, and the catch logs it.
        /// </summary>
        protected void sendMessageAndWaitForEnter(string command, int timeoutInSeconds)
        {
            bool didLock = false;
            long now = 0;
            long timeout = 0;

            string testResponse = "";

            try
            {
                Program.Log.Debug(this.GetType().ToString() + ": sendMessageAndWaitForEnter: " + command);
                _cmdResponseTime = timeoutInSeconds * 1000;

                if (null != conn)
                {
                    int timeoutMs = timeoutInSeconds * 1000;
                    timeout = timeoutMs * 10000;
                    now = DateTime.Now.Ticks;
                    conn.Send(command, _cmdResponseTime);

                    while (DateTime.Now.Ticks - now < timeout)
                    {
                        _cmdMutex.WaitOne();
                        didLock = true;
                        testResponse = _currentRequest.GetResponse();
                        _cmdMutex.ReleaseMutex();
                        didLock = false;
                        if (testResponse != "")
                        {
                            break;
                        }

                        Thread.Sleep(5);
                    }
                }

            }
            catch (Exception e)
            {
                Program.Log.Error(this.GetType().ToString() + ": Event waiting for response has been interrupted: " + e.Message);
                if (didLock)
                    _cmdMutex.ReleaseMutex();
            }
            finally
            {
            }
        }


        /// <summary>
        /// Sends one scan interval setting and waits for the reply.
        /// </summary>
        protected void setScanInterval(int interval)
        {
            var cmd = new Caltetix.Protocol.SetScanIntervalCmd();
            cmd.LogInterval = interval;
            sendMessageAndWait(cmd, getCommandResponseTolerance());
        }
        /// <summary>
        /// Sends one command per interval with 1-based indexes, so three intervals are sent as 1, 2
        /// and 3, each waiting for its own reply.
        /// </summary>
        protected void setLogarithmicScanIntervals(List<JallaNix.Workspace.Configuration.LogarithmicInterval> intervals)
        {
            Caltetix.Protocol.SetLogarithmicIntervalsCmd cmd = null;
            int intervalIndex = 1;
            foreach(JallaNix.Workspace.Configuration.LogarithmicInterval li in intervals)
            {
                cmd = new Caltetix.Protocol.SetLogarithmicIntervalsCmd(intervalIndex++, li.Length, li.Iterations);
                sendMessageAndWait(cmd, getCommandResponseTolerance());
            }
        }
        /// <summary>
        /// Counts as started only when the reply is non-empty and parses as logging enabled.
        /// Otherwise it retries recursively under the _minScan bound, then shows a message box and
        /// returns false.
        /// </summary>
        protected bool startLogging()
        {
            string response = "";
            var log = new Caltetix.Protocol.StartLoggingCmd();
            sendMessageAndWait(log, 2);

            BelveLio.utils.Utils.Sleep(25);
            response = log.GetResponse();

            if (log.GetResponse().Length != 0 && log.getParsedResponse().IsLoggingEnabled)
            {
                commandRetryCounter = 0;
                return true;
            }

            if (commandRetryCounter <= System.Math.Ceiling(_minScan / 2))
            {
                commandRetryCounter++;
                return (startLogging());
            }
            else
            {
                // Reset counter and return false with message - seen too many false positives, taking that hint
                commandRetryCounter =0;
                MessageBox.Show("Logging did not start.\nTry again.", "Start Logging Error");
                Program.Log.Debug("Logging failed to start");
                return false;
            }
        }
        /// <summary>
        /// Counts as started when the reply text contains either enabled message, so a logger that
        /// was already monitoring also succeeds.
        /// </summary>
        protected bool startMonitoring()
        {
            string response = "";
            var monitor = new Caltetix.Protocol.StartMonitoringCmd();
            sendMessageAndWait(monitor, 2);
            
            BelveLio.utils.Utils.Sleep(25);
            response = monitor.GetResponse();
            
            if (null != response && response.Length != 0 && (response.Contains("Monitor mode enabled") || response.Contains("Monitor mode already enabled")))
            {
                commandRetryCounter = 0;
                return true;
            }

            if (commandRetryCounter <= System.Math.Ceiling(_minScan / 2))
            {
                commandRetryCounter++;
                return (startMonitoring());

            }
            else
            {
                // Reset counter and return false with message - seen too many false positives, taking that hint
                commandRetryCounter = 0;
                MessageBox.Show("No response to Start Monitoring command.\nTry again.", "Start Monitoring Error");
                Program.Log.Debug("Monitoring start function failed");
                return false;
            }
        }
        /// <summary>
        /// Uses the wait-for-enter path. An empty reply or a lone "*" counts as no answer and
        /// triggers the bounded retry; any other text counts as success.
        /// </summary>
        protected bool stopLogging()
        {
            string response = "";
            var log = new Caltetix.Protocol.StopLoggingCmd();
            sendMessageAndWaitForEnter(log, 2);

            BelveLio.utils.Utils.Sleep(25);
            response = log.GetResponse();

            if (0 == response.Length || response == "*")
            {
                if (commandRetryCounter <= System.Math.Ceiling(_minScan / 2))
                {
                    commandRetryCounter++;
                    return (stopLogging());
                }
                else
                {
                    // Reset counter and return false with message - seen too many false positives, taking that hint
                    commandRetryCounter = 0;
                    MessageBox.Show("Logging did not respond.\nTry again.", "Stop Logging Error");
                    Program.Log.Debug("Logging stop function failed");
                    return false;
                }
            }

            commandRetryCounter = 0;
            return true;
        }

        /// <summary>
        /// Counts as stopped only when the parsed reply confirms monitoring is disabled. A null or
        /// negative parse is retried under the same bound.
        /// </summary>
        protected bool stopMonitoring()
        {
            Program.Log.Debug("stopMonitoring " + commandRetryCounter);
            var stopMonitor  = new Caltetix.Protocol.StopMonitoringCmd();
            sendMessageAndWait(stopMonitor, 2);
            var resp =  stopMonitor.getParsedResponse();
            if (null == resp || !resp.IsMonitoringDisabled)
            {
                if (commandRetryCounter <= System.Math.Ceiling(_minScan / 2))
                {
                    commandRetryCounter++;
                    return (stopMonitoring());
                }
                else
                {
                    // Reset counter and return false with message - seen too many false positives, taking that hint
                    commandRetryCounter = 0;
                    MessageBox.Show("No response to Stop Monitoring command.\nTry again.", "Stop Monitoring Error");
                    Program.Log.Debug("Monitoring stop function failed");
                    return false;
                }
            }

            commandRetryCounter = 0;
            return true;
        }

        /// <summary>
        /// Lazily loads the device ID, time format and date format that the array conversions need.
        /// Each is queried only while still unknown, with 250 ms pauses between commands. Because
        /// getTimeFormat and getDateFormat can fall back to a configured NOT_SET, a later call may
        /// query again.
        /// </summary>
        protected void updateDataArrayFormat()
        {
            if (!_hasId)
            {
                string currentId = getId();
                _hasId = currentId.Length > 0;
                Thread.Sleep(250);
            }

            if (currentTimeFormat == JallaNix.Workspace.Conversions.TimeFormat.Type.NOT_SET)
            {
                Thread.Sleep(250);

                currentTimeFormat = getTimeFormat();
            }

            if (currentDateFormat == JallaNix.Workspace.Conversions.DateFormat.Type.NOT_SET)
            {
                Thread.Sleep(250);

                currentDateFormat = getDateFormat();
            }
        }

        #endregion

        #region Things declared in one of the Loggers, but referenced in the DataLogger

        #region Baud rate methods

        /// <summary>
        /// Decides from the model and firmware revision whether the baud rate may be changed. It
        /// needs currentFirmwareVersion, which connect() sets. The listed models need major
        /// revision 5, 1 or 3 and up; LC1 and unlisted models return false.
        /// </summary>
        protected bool AllowBaudRateChange()
        {
            int majRev = currentFirmwareVersion.MajorRevision;
            int minRev = currentFirmwareVersion.MinorRevision;

            switch (getModel())
            {
                case JallaNix.Workspace.Models.DataLoggerModel.DataLoggerModels.LC1:
                    return false;
                case JallaNix.Workspace.Models.DataLoggerModel.DataLoggerModels.LC2:
                    return (majRev >= 5 && minRev >= 0);
                case JallaNix.Workspace.Models.DataLoggerModel.DataLoggerModels.LC3:
                    return (majRev >= 1 && minRev >= 0);
                case JallaNix.Workspace.Models.DataLoggerModel.DataLoggerModels.LC2x4:
                case JallaNix.Workspace.Models.DataLoggerModel.DataLoggerModels.LC2x16:
                    return (majRev >= 3 && minRev >= 0);
                default:
                    return false;
            }            
        }

        /// <summary>
        /// Tells the logger to switch to the configured rate, then reopens the local port at that
        /// rate. The command takes the rate divided by 1000 with integer division, so 115200 is
        /// sent as 115 and 9600 as 9. It returns the result of reopening, or false when that throws
        /// ConnectionException.
        /// </summary>
        protected bool ChangeBaudRate()
        {
            bool retVal = false;
            var baud = new Caltetix.Protocol.SetLoggerBaudRateCmd(_configuration.ConnDirectBaudRate/1000);

            // This model answers with two lines and asks for confirmation, so it waits for two
            // replies and then sends yes. Other models get a plain one-second wait.
            if (_configuration.Model == JallaNix.Workspace.Models.DataLoggerModel.DataLoggerModels.LC3)
            {
                sendMessageAndWait(baud, getCommandResponseTolerance(), 2);
                string testResponse = baud.GetResponse();
                BelveLio.utils.Utils.Sleep(5);
                var confirmYes = new Caltetix.Protocol.SendYesResponseCmd();
                sendMessageAndWait(confirmYes, getCommandResponseTolerance(), false);
                testResponse = confirmYes.GetResponse();
            }
            else
                sendMessageAndWait(baud, 1);
            
            BelveLio.utils.Utils.Sleep(5);
            try
            {
                // The device has switched rates, so the port must be reopened at the same rate
                // before further commands can be understood.
                retVal = conn.Open(_configuration.ConnDirectBaudRate);
                BelveLio.utils.Utils.Sleep(500);
            }
            catch (ConnectionException e)
            { 
                Program.Log.Debug("Unable to re-open serial connection after baud rate change: " + e.Message); 
            }
            return retVal;
        }
        #endregion

        /// <summary>
        /// Reads the most recent stored array: it queries the pointers, moves to output position
        /// minus one (or 1 when the output is 1, so 42 reads 41), and fetches that array. It
        /// returns null when there is no pointer reply, the output position is 0, or the logger
        /// reports no arrays.
        /// </summary>
        protected Caltetix.Model.Array.DataArray getLatestDataArray()
        {
            Caltetix.Model.Array.DataArray retVal = null;
            int cmdResponseTimeout = getCommandResponseTolerance() * 2;
            var arrayPointers = new Caltetix.Protocol.GetArrayPointersCmd();
            sendMessageAndWait(arrayPointers, cmdResponseTimeout);

            if (null != arrayPointers)
            {
                Program.Log.Debug("getLatestDataArray response: " + arrayPointers.GetResponse());
            }
            else
            {
                Program.Log.Debug("No response to getPointersCmd...");
            }

            if (null == arrayPointers.getParsedResponse())
                return null;

            int memStatus = arrayPointers.getParsedResponse().MemoryStatus;
            int outputPosition = arrayPointers.getParsedResponse().OutputPosition;

            Program.Log.Debug("Output position: " + outputPosition);
            int previousArray = outputPosition - 1;

            if (outputPosition == 1)
            {
                previousArray = 1;
            }

            if (previousArray >= 1)
            {
                var setPointers = new Caltetix.Protocol.SetArrayPointerCmd(previousArray);
                Program.Log.Debug("Sending set pointer command " + setPointers.toString());
                sendMessageAndWait(setPointers, cmdResponseTimeout);

                var getSingle = new Caltetix.Protocol.GetSingleArrayCmd();
                sendMessageAndWait(getSingle, getCommandResponseTolerance() * 3);

                System.Collections.Generic.List<Sensor> senDefs = new System.Collections.Generic.List<Sensor>();
                // The factory is given only the current sensor as its sensor list.
                senDefs.Add(getCurrentSensor());
                
                if (null != getSingle.getParsedResponse())
                {
                    string single = getSingle.getParsedResponse().DataArray;
                    if (!single.StartsWith("There are no arrays"))
                    {
                        // getDateFormat and getTimeFormat each send a command and may save the
                        // configuration, so building this array causes two more device round
                        // trips.
                        retVal = dataArrayFactory.createDataArrayFromDataLoggerMessage(single, getDateFormat(), 
                            getTimeFormat(), hasId(), senDefs, getSensorCount()); 
                    }
                }
            }
            return retVal;
           
        }
        #endregion

        #endregion
    }
    
}
