/*
 * Runs a serial link to a data logger: the port is opened with fixed settings, the device is woken
 * by sending carriage returns until it answers, and CR-terminated commands are written while
 * replies go to registered listeners. A background Receive thread appends incoming characters to
 * _responseString under _mutx. A 25 ms response-check timer moves that text into _responseText,
 * strips the command echo and wake-up text, and reports it line by line; a 100 ms wake-up timer
 * polls the same buffer while DeviceWakeUp waits. In data-collection mode Receive instead gathers
 * CR-separated rows until "*" and then reports them all. closeConnection tears down timers,
 * thread, mutex and port, which is why Open(int) restores the mutex and listeners afterwards.
 */
using System;
using System.IO;
using System.Collections.Generic; 
using System.Threading; 
using System.Text; 


using System.IO.Ports;

using BelveLio.utils;
using JallaNix.Workspace.Conversions;

namespace Caltetix.Comm.Serial
{
	/// <summary>
	/// Summary description for SerialPortConnection.
	/// </summary>
    public class SerialPortConnection : Comm.Connection
	{
        /// <summary>
        /// Inner class used to listen to incoming data on the serial port.
        /// </summary>
        public class SerialPortListener
        {
        };

        protected static string PORT_OWNER_NAME = "logView";

        protected static int MODEM_RESPONSE_DELAY_FACTOR = 1;
        /// <summary>
        /// open() copies this into _interCharDelay, which SendChars sleeps in milliseconds after
        /// every character, so a five-character command with its CR takes at least 18 ms to write.
        /// </summary>
        protected static int CHAR_XMIT_DELAY = 3;
        protected static int DEFAULT_CMD_RESPONSE_TIME = 5;
        /// <summary>The text a logger sends when a wake-up finds it asleep.</summary>
        public static string INT_FORMAT_WAKEUP = WAKE_UP_RESPONSE;

        protected bool _isNetworkEnabled = false;

        protected volatile bool _isHandshakeSent = false;

        /// <summary>
        /// Created by open() and closed, disposed and nulled by closeConnection; DeviceWakeUp and
        /// the Send paths dereference it, so open() or Open(int) must run first.
        /// </summary>
        protected SerialPort _port = null;

        protected String _lastMessageSent = "";

        protected String _portName = "";

        
        

        /// <summary>
        /// Only copies the settings and creates the mutex; the port is not opened here. The mutex
        /// exists from the start so the receive thread and both timers can lock it even before the
        /// first Open(int).
        /// </summary>
        public SerialPortConnection(SerialConnectionConfig config)
        {
            _portName = config.Port;
            _baudRate = config.BaudRate;
            _networkAddress = config.NetworkAddress;
            _isNetworkEnabled = config.IsNetworkEnabled;

            _mutx = new Mutex();

        }

        /// <summary>
        /// Makes sure the port is open and Receive is running, resets the wake state and starts
        /// wakeUpTimer_Tick, then spins for up to _cmdResponseTime milliseconds until that timer
        /// sets _wokeUp. It returns without throwing on timeout or on an open failure, so every
        /// caller checks _wokeUp afterwards.
        /// </summary>
        private void DeviceWakeUp()
        {
            long TimeNow = 0;
            Boolean isWoken = false;

            // An IOException while reopening is only logged, and _wokeUp is left false so the
            // caller treats it as a failed wake.
            if (!_port.IsOpen)
            {
                try
                {
                    _port.Open();
                    System.Threading.Thread.Sleep(50);
                }
                catch (IOException ex)
                {
                    Program.Log.Error("Failed trying to open COM Port : " + _port.PortName
                        + "! " + ex.Message);
                    _wokeUp = false;
                    return;
                }
            }

            // wakeUpTimer_Tick counts from these: _elapsedTime drives its 2000 ms send cadence and
            // _wakeUpCount its attempt limit, so both must start at zero for each wake.
            _wakeUpResponse = "";
            _wokeUp = false;
            _elapsedTime = 0;
            _wakeUpCount = 0;

            try
            {
                //Create a thread
                if (_receiveThread == null)
                {
                    // The thread is created only once and kept until Receive clears it or
                    // closeConnection stops it. The 150 ms pause gives Receive time to set
                    // _receiveLooping and enter its loop before the wake-up traffic starts.
                    _receiveThread = new Thread(new ThreadStart(Receive));
                    _receiveThread.Start();
                    Program.Log.Debug("Starting Receive thread.");
                    Thread.Sleep(150);
                }
            }
            catch (ThreadStateException)
            {
                Program.Log.Debug("Error starting Receive thread.");

                // If the thread cannot be started, the port is closed before the exception is
                // rethrown to the Send caller.
                if (_port  != null && _port.IsOpen)
                    _port.Close();

                throw;
            }

            // Stale text from an earlier exchange is cleared under the mutex, because Receive and
            // the response timer write these fields on other threads and old text could otherwise
            // pass for a wake-up reply.
            _mutx.WaitOne();

            _responseString = "";
            _responseText = "";
            _responseReceived = false;
            _mutx.ReleaseMutex();

            // Only one wake-up timer may run at a time. A due time of 0 makes the first tick fire
            // at once, and because _elapsedTime is 0 then and 0 % 2000 == 0, the first CR goes out
            // immediately.
            if (_wakeUpTimer != null)
                _wakeUpTimer.Dispose();
            _wakeUpTimer = new System.Threading.Timer(
                new TimerCallback(this.wakeUpTimer_Tick), null, 0, 100);

            // The Send overloads read _timeWas afterwards to subtract the time spent waking from
            // the command's response budget.
            _timeWas = DateTime.Now.Ticks;
            TimeNow = DateTime.Now.Ticks;
            // DateTime ticks are 100 ns, so milliseconds times 10000 gives ticks; for example,
            // 5000 ms becomes 50,000,000 ticks, or 5 s. Sleep(0) yields the processor on each
            // pass, and the loop ends early once _wokeUp is seen.
            while ((TimeNow - _timeWas) < ((long)(_cmdResponseTime * 10000)))
            {
                TimeNow = DateTime.Now.Ticks;
                Thread.Sleep(0);

                isWoken = _wokeUp;
                if (isWoken)
                    return;
            }
        }

        /// <summary>
        /// Each character is converted on its own, so every character must lie in 0..255 or
        /// Convert.ToByte throws OverflowException; for example, "AB" becomes {65, 66}.
        /// </summary>
        private byte[] GetBytes(String serText)
        {
            int ctr = 0;
            byte[] data = new byte[serText.Length];

            foreach (Char c in serText)
            {
                data[ctr++] = Convert.ToByte(c);
            }
            return data;
        }

        /// <summary>
        /// Writes and flushes one character at a time and sleeps _interCharDelay ms after each. For
        /// example, "AB\r" with a 3 ms delay takes at least 9 ms.
        /// </summary>
        private void SendChars(String serTxt)
        {
            Char[] charData = serTxt.ToCharArray();
           
            foreach(Char c in charData)
            {
                Char[] tmpBuf = new Char[1];
                tmpBuf[0] = c;

                // Write the character
                _port.Write(tmpBuf, 0, 1);
                _port.BaseStream.Flush();
                System.Threading.Thread.Sleep(_interCharDelay);
            }
            System.Threading.Thread.Sleep(0);
        }

        /// <summary>
        /// NewLine is set so that WriteLine appends the given terminator. If the port is closed,
        /// nothing is written and no error is raised; write exceptions pass up to the Send
        /// overloads, which log and rethrow them.
        /// </summary>
        private void SendLine(String txt, String newLine)
        {
            String errTxt = "";

            _port.NewLine = newLine;
            
            try
            {
                if (_port.IsOpen)
                {
                    // With no inter-character delay the whole line goes out in one call; otherwise
                    // the terminator is appended by hand, because SendChars does not use NewLine.
                    if (_interCharDelay == 0)
                        _port.WriteLine(txt);
                    else
                        SendChars(txt + newLine);

                    _port.BaseStream.Flush();

                }        
            }
            catch (Exception ex)
            {
                errTxt = ex.Message;
                throw;
            }
        }
      
        /// <summary>
        /// The flag is set before the listeners run, so the Send wait loops see the reply. When
        /// this is called from responseCheckTimer_Tick, _mutx is held, so Receive and the Send(…,
        /// responses) loop wait until every listener returns.
        /// </summary>
        private void UpdateResponseText(String txt)
        {
            _responseReceived = true;
            onMessageReceived(txt);
        }

        // ==============================================
        // Timer for checking for responses on serial port
        // ==============================================
        private void responseCheckTimer_Tick(object state)
        {

            // System.Threading.Timer can start a new callback while the previous one is still
            // running, and this flag makes such an overlapping tick return at once.
            if (_inResponseCheckTimer)
                return;

            int EOLIndex = 0;
            String tempString = "";

            _inResponseCheckTimer = true;
            _mutx.WaitOne();

            try
            {
                // Counts ticks since new characters last arrived; every append resets it.
                _responseCounter++;

                if (_responseString != "")
                {
                    _responseText = _responseText + _responseString;
                    _responseString = "";
                    _responseCounter = 0;
                }

                // The logger echoes the command. Everything up to and including the echo (the
                // command and its CR) is dropped so that it is not reported as a reply.
                string echo = _pendingCommand.TrimEnd('\r') + "\r";
                // Example: with _pendingCommand "ABC\r" the echo is "ABC\r", and "ABC\r\nOK\r\n"
                // becomes "\nOK\r\n", then "OK\r\n" after TrimStart. The non-empty check matters
                // because an empty command would make the echo just "\r" and cut at the first CR.
                if (_pendingCommand != "" && _responseText.Contains(echo))
                {
                    EOLIndex = _responseText.IndexOf(echo);
                    _responseText = _responseText.Substring(EOLIndex + echo.Length);

                    if (_responseText.StartsWith("\r") || _responseText.StartsWith("\n"))
                        _responseText = _responseText.TrimStart();
                }

                // At most one line is reported per tick, so "A\r\nB\r\n" reports A now and B on
                // the next tick, 25 ms later. Everything up to and including WAKE_UP_RESPONSE is
                // dropped first.
                if (_responseText.Contains("\r\n"))
                {
                    if (_responseText.Contains(WAKE_UP_RESPONSE))
                    {
                        EOLIndex = _responseText.IndexOf(WAKE_UP_RESPONSE);
                        _responseText = _responseText.Substring(EOLIndex + WAKE_UP_RESPONSE.Length);
                    }

                    // When the text starts with CRLF, tempString is empty and that blank line is
                    // removed without being reported.
                    EOLIndex = _responseText.IndexOf("\r\n");
                    tempString = _responseText.Substring(0, EOLIndex);

                    if (tempString != "")
                        UpdateResponseText(tempString);

                    _responseText = _responseText.Substring(EOLIndex + 2);
                }

                // This fires only when the counter equals 8, that is after about 200 ms (8 × 25
                // ms) with no new characters; partial text without CRLF, such as a prompt, is then
                // reported as it is. If the buffer is empty at that moment, the counter keeps
                // rising and this branch cannot fire again until new data resets it.
                if (_responseCounter == 8)
                {
                    if (_responseText != "")
                    {
                        Program.Log.Debug("Dumped _responseText after 8 ticks.");
                        UpdateResponseText(_responseText);
                        _responseText = "";
                        _responseCounter = 0;
                    }

                }

                // While response checking is enabled, _responseTimerTicks is refreshed at most
                // once per second (10,000,000 ticks).
                if (_responseChkManOver)
                {
                    if ((DateTime.Now.Ticks - _responseTimerTicks) > 10000000L)
                    {
                        _responseTimerTicks = DateTime.Now.Ticks;
                    }
                }

            }
            catch (Exception e)
            {
                tempString = e.Message;
                Program.Log.Debug("_responseCheckTimer error: " + tempString);
            }

            // The normal path and the catch both reach these lines, so a failed tick still
            // releases the mutex and clears the reentrancy flag.
            _mutx.ReleaseMutex();
            _inResponseCheckTimer = false;

        }

        // ==================================
        //  Timer used to restart dataLogger
        // ==================================
        private void wakeUpTimer_Tick(object state)
        {
            // Every 100 ms this checks whether the device has answered and, every 2000 ms of
            // counted time, sends another CR until CONNECTION_ATTEMPTS is exceeded. DeviceWakeUp
            // only watches _wokeUp; this timer ends itself.
            if (_inWakeUpTimer)
                return;

            Boolean isWoken = false;
            String tempString = "";

            try
            {
                // Once awake, the timer disposes itself; DeviceWakeUp's spin loop returns on its
                // own when it reads the same flag.
                isWoken = _wokeUp;
                if (isWoken)
                {
                    _wakeUpTimer.Dispose();
                    _wakeUpTimer = null;
                    return;
                }

                _inWakeUpTimer = true;

                tempString = "";

                _mutx.WaitOne();
                // The buffer is read but not cleared, so the same text is added to _wakeUpResponse
                // again on each tick until Send or the response timer empties it.
                tempString = _responseString;
                _mutx.ReleaseMutex();

                if (tempString != "")
                {
                    _wakeUpResponse += tempString;

                    Program.Log.Debug("Wake-up response: " + tempString);

                    // A "*" or "Hello" anywhere in the buffered text counts as awake.
                    if (tempString.Contains("*")
                        || tempString.Contains("Hello"))
                    {
                        Thread.Sleep(50);
                        _wokeUp = true;
                        _wakeUpResponse = "";
                        Program.Log.Debug("The beast has awakened!!");
                        _inWakeUpTimer = false;
                        return;
                    }
                }
            }
            catch (NullReferenceException)
            {
                // For example, this is reached when closeConnection has set _mutx to null; the
                // tick simply ends without counting time.
                _inWakeUpTimer = false;
                return;
            }
            catch (Exception ex)
            {
                tempString = ex.Message;
                Program.Log.Debug("Exception in wakeUpTimer_Tick: " + tempString);
                _inWakeUpTimer = false;
                return;
            }

            // Example: CRs go out at _elapsedTime 0, 2000 and 4000, so the first tick and then
            // every 20th tick sends one. Ticks that return early, through the guard, a wake or an
            // exception, do not advance _elapsedTime.
            if ((_elapsedTime % 2000) == 0)
            {
                // With CONNECTION_ATTEMPTS = N, N CRs are sent, and the next due tick gives up and
                // disposes the timer. DeviceWakeUp then runs out its own timeout with _wokeUp
                // false.
                if (++_wakeUpCount > CONNECTION_ATTEMPTS)
                {
                    _wokeUp = false;
                    Program.Log.Debug ("Tried " + CONNECTION_ATTEMPTS + " times to wake up logger!");
                    _responseText = "";

                    if (_wakeUpTimer != null)
                        _wakeUpTimer.Dispose();
                    _wakeUpTimer = null;
                }
                else
                {
                    try
                    {
                        // Uses the 3000 ms WriteTimeout set in open(); a TimeoutException stops
                        // the wake-up the same way as running out of attempts.
                        _port.Write("\r");
                        _port.BaseStream.Flush();

                        Program.Log.Debug
                         ("Attempt " + _wakeUpCount + " to wake up logger");

                    }
                    catch(TimeoutException)
                    {
                        Program.Log.Debug("Timeout exception trying to wake logger!!");
                        _wokeUp = false;
                        _responseText = "";

                        if (_wakeUpTimer != null)
                            _wakeUpTimer.Dispose();
                        _wakeUpTimer = null;
                    }
                }
            }

            _elapsedTime += 100;
            _inWakeUpTimer = false;
        }

        /// <summary>
        /// The same listener can be added twice, and it then receives every message twice.
        /// closeConnection clears the list, and Open(int) puts back a copy of it.
        /// </summary>
        public override void addListener(IConnectionListener listener)
        {
            Program.Log.Debug("Adding listener for SerialPortConnection.onMessage"
                + listener.ToString());
            _connectionListeners.Add(listener);
        }

        /// <summary>
        /// With a 250 ms delay closeConnection sleeps two or three times, so closing takes roughly
        /// 500–750 ms; closeConnection returns false on every normal return.
        /// </summary>
        public override bool close()
        {
            return closeConnection(250);
        }

        /// <summary>
        /// Clearing _responseChkManOver makes the Send overloads dispose the temporary timers they
        /// create once their wait ends.
        /// </summary>
        public override void DisableResponseChecking()
        {
            if (_responseCheckTimer != null)
            {
                // Dispose does not wait for a callback that is already running, so this spins
                // until any running tick has released the mutex and cleared its flag.
                while (_inResponseCheckTimer)
                    Thread.Sleep(0);

                _responseCheckTimer.Dispose();
            }

            _responseCheckTimer = null;
            _responseChkManOver = false;

        }

        /// <summary>
        /// Sends the command that starts a download and then hands reading over to Receive's
        /// collecting branch, which reports rows, "PARSING_DATA" and "COLLECTING_DONE".
        /// </summary>
        public override void EnableDataCollection(String msg, int timeout)
        {
            int retriesLeft = 0;

            if (_responseCheckTimer != null)
                _responseCheckTimer.Dispose();
            _responseCheckTimer = null;

            // timeout is in seconds and becomes milliseconds here (for example, 10 becomes 10000),
            // which is how long each DeviceWakeUp inside Send(msg) may wait.
            _cmdResponseTime = timeout * 1000;

            Program.Log.Debug(string.Format
                ("EnableDataCollection command response time: {0}", timeout));

            Send(msg); // Send EnableDataCollection command

            // retriesLeft reaches 3 on the third pass, so the command is sent at most three times
            // in all: once above and twice here.
            while (!_wokeUp)
            {
                retriesLeft++;
                if (retriesLeft >= 3)
                {
                    Program.Log.Debug
                        (string.Format("No response to Data Collection command: {0}", msg));
                    return;
                }

                Program.Log.Debug
                    (string.Format("Sending Data Collection command, {0} again...", msg));

                Send(msg);
            }

            // Send(msg) left a response timer running; it is removed so that only Receive reports
            // during collection.
            if (_responseCheckTimer != null)
                _responseCheckTimer.Dispose();

            _responseCheckTimer = null;
            // Receive's collecting branch reads only while BytesToRead > 0 and catches
            // TimeoutException, so a read that finds no byte just ends the current burst.
            _port.ReadTimeout = 0;

            _timeThen = DateTime.Now.Ticks;

            // _receivingData is set before _collectingData, so when Receive sees collecting mode
            // it starts by reading rather than going straight to the branch that reports the rows.
            _receivingData = true;
            _collectingData = true;

            // Tells listeners that collection has begun, before any row arrives.
            UpdateResponseText("READING_DATA");

        }

        // =====================================================
        // Start serial port response checker timer
        // Generates events RecvSerialData
        // =====================================================
        public override void EnableResponseChecking()
        {
            // Starts a 25 ms response-check timer that ticks at once, after the counter and buffer
            // it reads have been reset.
            _inResponseCheckTimer = false;
            _responseCounter = 0;
            _responseText = "";
            _responseCheckTimer = new System.Threading.Timer(
                new TimerCallback(this.responseCheckTimer_Tick), null, 0, 25);
            // While this is true, the Send overloads that wait for replies leave the timer running
            // after their wait instead of disposing it.
            _responseChkManOver = true;
        }

        public override int GetCurrentBaudRate()
        {
            return _baudRate;
        }

        public override int getResponseDelayFactor()
        {
            return SerialPortConnection.MODEM_RESPONSE_DELAY_FACTOR;
        }

        public override bool isClosed()
        {
            return !_isOpen;
        }

        /// <summary>
        /// Listeners run in the order they were added, on the calling thread. One that throws stops
        /// the rest, and adding a listener from inside a callback changes the list during foreach,
        /// which throws InvalidOperationException.
        /// </summary>
        public void onMessageReceived(String message)
        {
            foreach(IConnectionListener connectionListener in _connectionListeners)
            {
                connectionListener.onMessageReceived(message);
            }
        }

        // =================================================
        //  Open the serial port
        // =================================================
        public override bool open()
        {
            // Closing first also clears the listeners and nulls the mutex; Open(int) restores
            // both, so callers that reopen should go through it.
            if (this._isOpen)
            {
                close();
            }

            if (_port != null)
            {
                if (_port.IsOpen)
                    _port.Close();
            }

            ConnectionException connEx;

            try
            {
                _port = new SerialPort(_portName, _baudRate, Parity.None, 8, StopBits.One);
                _port.Handshake = Handshake.None;

                // With a 3 ms delay, SendLine sends every command character by character after
                // open().
                _interCharDelay = CHAR_XMIT_DELAY;
                _interLineDelay = 0;

                // Both values are in milliseconds; a write that exceeds 3000 ms raises the
                // TimeoutException that wakeUpTimer_Tick handles.
                _port.ReadTimeout = 5000;
                _port.WriteTimeout = 3000;

                _port.RtsEnable = false;
                _port.DtrEnable = true;
                _port.ReadBufferSize = 4096;

                System.Threading.Thread.Sleep(150);
                _port.Open();

                if (_port == null)
                {
                    Program.Log.Error("Error opening port " + _portName);
                    return false;
                }

                // _isOpen becomes true only here, after Open succeeds, and isClosed reports its
                // negation.
                _isOpen = true;
                Program.Log.Debug("Port " + _portName + " is open!");


            }
            catch (IOException ioEx)
            {
                // For either failure, close() below releases the half-built port, timers and
                // thread before the ConnectionException reaches the caller.
                connEx = new ConnectionException
                    ("ERROR opening dataLogger connection on port: " + _portName + ".\n"
                    + "Port may be in use: close other app, or use different port."
                    + ioEx.Message);
                close();
                throw connEx;
            }
            catch (System.Exception ex)
            {
                Program.Log.Error("ERROR opening port " + ex);
                connEx = new ConnectionException("ERROR opening dataLogger connection on port: " + _portName + ".\n"
                    + "Original cause: " + ex.Message);
                close();
                throw connEx;
            }

            return true;
        }

        public override bool Open(int baudrate)
        {
            _baudRate = baudrate;
            // A copy is taken because closeConnection calls Clear on the existing list object,
            // which would empty a shared reference. If open() throws, nothing is restored.
            List<IConnectionListener> listeners = new List<IConnectionListener>(_connectionListeners);
            bool opened = this.open();

            // A new mutex and the same listeners are needed because open() may have called
            // close(), which disposes the old mutex and clears the listeners.
            if (opened)
            {
                _mutx = new System.Threading.Mutex();
                _connectionListeners = listeners;
            }

            return opened;
        }

        public override void Send(String message, int timeOut)
        {
            Send(message, timeOut, true);
        }

        /// <summary>
        /// timeOut is in milliseconds. This waits for the first reported reply, not for all of
        /// them. When needWaking is false, the _wokeUp result of an earlier wake decides whether
        /// the command is sent.
        /// </summary>
        public override void Send(String message, int timeOut,
            Boolean needWaking
            )
        {
            // The CR is added so that responseCheckTimer_Tick can find and strip the device's echo
            // of the command.
            _pendingCommand = message + "\r";

            _responseText = "";
            _cmdResponseTime = timeOut;

            if (needWaking)
                DeviceWakeUp();

            // The time spent waking is taken from the budget; for example, timeOut 5000 with a
            // 1200 ms wake leaves 3800 ms. If the wake used everything, the value is zero or
            // negative and the wait loop below does not run.
            if (needWaking)
                _cmdResponseTime = _cmdResponseTime -
                    (int)((DateTime.Now.Ticks - _timeWas) / 10000);

            if (!_wokeUp)
            {
                Program.Log.Debug("Failed to wake up!");
                return;
            }

            // An empty message is not written; listeners receive "*" as if a prompt had arrived.
            if (message == "")
            {
                UpdateResponseText("*");
                return;
            }

            try
            {
                // The mutex stays held until the whole line is written, so Receive cannot append
                // the echo to _responseString until the command is fully out.
                _mutx.WaitOne();
                _responseText = "";
                _responseString = "";
                _responseCounter = 0;
                _responseReceived = false;

                Program.Log.Debug(this.GetType().ToString()
                    + " - (1) Sending command: " + message);

                try
                {
                    SendLine(message, "\r");
                }
                finally
                {
                    _mutx.ReleaseMutex();
                }
                // A timer left running by EnableResponseChecking is reused; otherwise a temporary
                // one is started.
                if (null == _responseCheckTimer)
                    _responseCheckTimer = new System.Threading.Timer(
                        new TimerCallback(this.responseCheckTimer_Tick), null, 0, 25);
            }
            catch (Exception ex)
            {
                String errMsg = ex.Message;
                Program.Log.Debug("Exception sending command: " + message + " - " + errMsg);

                throw;
            }

            // The remaining budget is measured from the end of the write, not from the start of
            // the call.
            _timeWas = DateTime.Now.Ticks;

            long TimeNow = DateTime.Now.Ticks;
            while ((TimeNow - _timeWas) < ((long)(_cmdResponseTime * 10000)))
            {
                Thread.Sleep(0);
                TimeNow = DateTime.Now.Ticks;

                // UpdateResponseText sets _responseReceived on the first complete line or on the
                // 8-tick dump, so the method returns after the first reply.
                if (_responseCheckTimer == null || _responseReceived)
                {
                    break;
                }

            }

            // The temporary timer is kept only if response checking was turned on through
            // EnableResponseChecking.
            if (!_responseChkManOver)
            {
                if (_responseCheckTimer != null)
                    _responseCheckTimer.Dispose();
                _responseCheckTimer = null;
            }
        }

        /// <summary>
        /// Works like the other timed Send, but it always wakes the device and waits until
        /// `responses` replies have been reported or the budget runs out. For example, with
        /// responses = 3 it returns after the third report.
        /// </summary>
        public override void Send(String message, int timeOut, int responses)
        {
            _pendingCommand = message + "\r";
            _responseText = "";
            _cmdResponseTime = timeOut;
            int responsesLeft = responses;
            Boolean isResponse = false;
            
            // A count of zero or less is rejected before any wake-up or write.
            if (responses < 1)
            {
                Program.Log.Debug("Not enough responses specified!");
                return;
            }

            Program.Log.Debug("Timeout: " + timeOut + ", "
                + "Responses: " + responses);

            DeviceWakeUp();
            _cmdResponseTime = _cmdResponseTime - (int)((DateTime.Now.Ticks - _timeWas) / 10000);

            if (!_wokeUp)
            {
                Program.Log.Debug("Device failed to wake up!");
                return;
            }

            try
            {
                _mutx.WaitOne();
                _responseText = "";
                _responseString = "";
                _responseCounter = 0;

                Program.Log.Debug(this.GetType().ToString()
                    + " - (2) Sending command: " + message);

                try
                {
                    SendLine(message, "\r");
                    // The flag is cleared inside the mutex, so the wait loop below counts only
                    // replies reported after this write.
                    _responseReceived = false;
                }
                finally
                {
                    _mutx.ReleaseMutex();
                }
                if (null == _responseCheckTimer)
                    _responseCheckTimer = new System.Threading.Timer(
                        new TimerCallback(this.responseCheckTimer_Tick), null, 0, 25);
            }
            catch (Exception ex)
            {
                String errMsg = ex.Message;
                Program.Log.Debug("Exception sending command: " + message + " - " + errMsg);

                throw;
            }

            // Set timeout counter
            _timeWas = DateTime.Now.Ticks;

            long TimeNow = DateTime.Now.Ticks;
            while ((TimeNow - _timeWas) < ((long)(_cmdResponseTime) * 10000))
            {
                Thread.Sleep(0);
                TimeNow = DateTime.Now.Ticks;

                // The flag is read and cleared under the mutex, so a reply reported between the
                // read and the clear is not lost.
                _mutx.WaitOne();
                isResponse = _responseReceived;
                if (isResponse)
                {
                    _responseReceived = false;

                    if (--responsesLeft == 0)
                    {
                        // Released here because the break skips the release at the bottom of the
                        // loop.
                        _mutx.ReleaseMutex();
                        break;
                    }
                }

                _mutx.ReleaseMutex();
            }

            if (!_responseChkManOver)
            {
                if (_responseCheckTimer != null)
                    _responseCheckTimer.Dispose();
                _responseCheckTimer = null;
            }
        }

        // =========================================
        //  Send message on serial port
        // =========================================
        public override Boolean Send(String message)
        {
            // Sends without waiting for a reply; answers arrive later through the listeners while
            // response checking stays on.
            return Send(message, true, true);
        }



        /// <summary>
        /// Unlike the timed overloads, this stores the command without a CR, which the echo
        /// stripping and Receive's row filter both handle. DeviceWakeUp waits _cmdResponseTime,
        /// which this method does not set, so the wait length comes from the last call that set it,
        /// such as EnableDataCollection.
        /// </summary>
        private Boolean Send(String message, Boolean wakeUp, Boolean responseChk)
        {
            _pendingCommand = message;
            _responseText = "";

            // The response timer is stopped first, so that only wakeUpTimer_Tick reads the buffer
            // while the device is being woken.
            DisableResponseChecking();

            if (wakeUp)
            {
                DeviceWakeUp();
                if (!_wokeUp)
                {
                    Program.Log.Debug("Failed to wake up!");
                    // Response checking is turned back on even when waking fails, so that later
                    // input still reaches the listeners.
                    EnableResponseChecking();
                    return false;
                }
            }

            try
            {
                _mutx.WaitOne();
                _responseText = "";
                _responseString = "";
                _responseCounter = 0;
                _responseReceived = false;

                Program.Log.Debug(this.GetType().ToString()
                    + " - (3) Sending command: " + message);

                try
                {
                    SendLine(message, "\r");
                }
                finally
                {
                    _mutx.ReleaseMutex();
                }

                // After a successful write, response checking stays on with _responseChkManOver
                // set, and replies reach the listeners as they arrive.
                if (responseChk)
                    EnableResponseChecking();
            }
            catch (Exception ex)
            {
                String errMsg = ex.Message;
                Program.Log.Debug("Exception sending command: " + message + " - " + errMsg);

                throw;
            }
            return true;
        }

        public override void setNetworkEnabled(bool isNetworkEnabled)
        {
            _isNetworkEnabled = isNetworkEnabled;
        }

        /// <summary>
        /// Stops everything in a fixed order: listeners first, then both timers and the receive
        /// thread, and only then the mutex and the port, because the timers and the thread use
        /// both.
        /// </summary>
        protected Boolean closeConnection(int delay)
        {
            _isOpen = false;

            Program.Log.Debug("Clearing connection listener");
            // Clearing empties the list object for anyone who still holds it; the new empty list
            // lets later addListener calls work.
            if (_connectionListeners != null)
            {
                _connectionListeners.Clear();
            }

            _connectionListeners = new List<IConnectionListener>();

            Program.Log.Debug("Disposing of _responseCheckTimer");
            if (_responseCheckTimer != null)
                _responseCheckTimer.Dispose();
            _responseCheckTimer = null;

            Program.Log.Debug("Disposing of _wakeUpTimer");
            if (_wakeUpTimer != null)
                _wakeUpTimer.Dispose();

            if (_receiveThread != null)
            {
                Program.Log.Debug("Closing receive thread");
                // Clearing _receiveLooping lets Receive leave its loop on its own; after the
                // delay, Abort ends the thread if it is still running.
                _receiveLooping = false;
                Utils.Sleep(delay);
                _receiveThread.Abort();
            }
            _receiveThread = null;

            Utils.Sleep(delay);

            Program.Log.Debug("Closing _mutx");
            // The mutex is closed only after the threads that lock it have been stopped and the
            // delay has passed.
            if (_mutx != null)
            {
                _mutx.Close();
            }
            _mutx = null;

            Program.Log.Debug("Closing connection on port " + _portName);

            if (_port != null)
            {
                _port.Close();
                Program.Log.Debug("Disposing of port " + _portName);

                _port.Dispose();

                Utils.Sleep(delay);

                _port = null;
            }


            return false;
        }

        /// <summary>
        /// Has two modes. In normal mode it drains every waiting character into _responseString
        /// every 5 ms. In collecting mode it builds rows ended by CR, reports "READING_DATA" for
        /// each row, and after a "*" reports all rows and then "COLLECTING_DONE" before returning
        /// to normal mode.
        /// </summary>
        private void Receive()
        {
            try
            {
                Char charIn;
                String strData = "";
                StringBuilder sBuilder = new StringBuilder();
                List<String> theData = new List<String>(430);
                _timeThen = DateTime.Now.Ticks;
                _receiveLooping = true;

                while (_receiveLooping)
                {
                    // When the port is found closed, the loop ends and _receiveThread is cleared,
                    // so the next DeviceWakeUp starts a new thread.
                    if (!_port.IsOpen)
                    {
                        System.Threading.Thread.Sleep(5);
                        _receiveLooping = false;
                        _receiveThread = null;
                    }

                    else if (!_collectingData)
                    {
                        while (_port.BytesToRead > 0)
                        {
                            charIn = (Char)_port.ReadChar();

                            // NUL characters are dropped and never reach the response buffer.
                            if (charIn.Equals('\x0000'))
                                continue;

                            strData = strData + charIn.ToString();

                            // Stops draining mid-burst when closeConnection clears the flag, so
                            // shutdown does not wait for a busy line.
                            if (!_receiveLooping)
                                break;
                        }

                        // Send holds this mutex while writing, so characters read during a write
                        // wait here until the whole command is out.
                        _mutx.WaitOne();
                        _responseString = _responseString + strData;
                        _mutx.ReleaseMutex();

                        if ((DateTime.Now.Ticks - _timeThen) > 10000000L)
                        {
                            _timeThen = DateTime.Now.Ticks;
                        }

                        strData = "";
                        System.Threading.Thread.Sleep(5);
                    }
                    else
                    {
                        if (_receivingData)
                        {
                            while (_port.BytesToRead > 0)
                            {
                                try
                                {
                                    charIn = (Char)_port.ReadChar();
                                }
                                catch (IOException)
                                {
                                    Program.Log.Debug(this.GetType().ToString()
                                        + ": IO Exception...");
                                    break;
                                }
                                catch (TimeoutException)
                                {
                                    Program.Log.Debug(this.GetType().ToString()
                                        + ": Timeout waiting for EOL...");
                                    break;
                                }

                                // LF is ignored, so CRLF-terminated lines end on the CR.
                                if (charIn.Equals('\n'))
                                    continue;
                                else if (charIn.Equals('*'))
                                {
                                    // A "*" that arrives before any row is dropped, such as a
                                    // prompt right after the command; after the first row it ends
                                    // the download, and the rest of the buffer is left for normal
                                    // mode.
                                    if (theData.Count > 0)
                                    {
                                        UpdateResponseText("PARSING_DATA");
                                        _receivingData = false;
                                        break;
                                    }
                                }
                                else if (charIn.Equals('\r'))
                                {
                                    // The command's echo matches _pendingCommand when it was
                                    // stored without a CR, as Send(string) does, and is then
                                    // skipped. An empty row, such as two CRs in a row, is still
                                    // added.
                                    if (sBuilder.ToString() != _pendingCommand)
                                    {
                                        theData.Add(sBuilder.ToString());
                                        UpdateResponseText("READING_DATA");
                                    }
                                    // Setting the length to zero empties the builder for the next
                                    // row.
                                    sBuilder.Length = 0;
                                }
                                else
                                    sBuilder.Append(charIn);
                            }
                        }
                        else
                        {
                            // This branch runs once per download, because _collectingData is
                            // cleared at its end. It reports the rows in arrival order and then
                            // returns to normal mode.
                            _timeThen = DateTime.Now.Ticks;
                            foreach (string s in theData)
                            {
                                UpdateResponseText(s);
                            }

                            Program.Log.Debug(this.GetType().ToString() +
                                ": Done writing rows...");

                            UpdateResponseText("COLLECTING_DONE");
                            theData.Clear();
                            _collectingData = false;
                        }
                    }
                }
            }
            catch (IOException)
            {
                // ReleaseMutex throws ApplicationException when this thread does not hold the
                // mutex; that case is ignored before the thread aborts itself.
                try
                {
                    _mutx.ReleaseMutex();
                }
                catch (ApplicationException)
                {
                    // Ignore, may happen when already closed
                }
                Thread.CurrentThread.Abort();
            }
            catch (ObjectDisposedException)
            {
                // Reached when closeConnection has disposed the port; clearing the reference lets
                // a later DeviceWakeUp start a new receive thread.
                if (_receiveThread != null)
                {
                    _receiveThread = null;
                }
            }
        }

    }//end class
}//end namespace
