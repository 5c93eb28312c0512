namespace Caltetix.Comm
{
    using System.Collections.Generic;
    using NLog;
    using Caltetix.Comm;
    using System;
    using System.Threading;
    using System.Windows.Forms;

    /**
    * Each connection (such as RS232 serial, CellModem and GPRS) should derive from this class. This class
    * provides the common interface and also common functionality to all connection types.
    */
    public abstract class Connection
    {
        /**
         * The number of times to attempt to connect to the datalogger before giving up.
         */
        protected const int CONNECTION_ATTEMPTS = 4;

        /// <summary>
        /// These static fields are not readonly. They are shared by every connection type, and a
        /// reassignment affects all of them.
        /// </summary>
        public static char STAR_CHAR = '*';
        public static char A_CHAR = 'A';
        public static char U_CHAR = 'U';
        public static char W_CHAR = 'W';
        public static char q_CHAR = 'q';
        public static char K_CHAR = 'K';
        public static char RETURN_CHAR = '\r';
        public static char LINE_FEED_CHAR = '\n';
        public static string STAR_STRING = "*";
        public static string ARE_YOU_SURE = "Are you sure(Y/N)?";
        public static string UPDATE_FIRMWARE = "Update Firmware(Y/N)?";
        public static string WAITING_FOR_UPDATE = "Waiting for update...";
        protected static string WAKE_UP_RESPONSE = "Hello. Press ? for Help.";
        /// <summary>
        /// Static flags are shared across all Connection instances, so two open connections see the
        /// same collecting, receiving and timer state.
        /// </summary>
        protected static bool _collectingData = false;
        protected static bool _receivingData = false;		// when receiving large amounts of data in a single message
        protected static bool _inWakeUpTimer = false;
        protected static bool _inResponseCheckTimer = false;
        protected static bool _responseChkManOver = false;
        protected static long _responseTimerTicks = 0;
        protected static long _timeThen = 0;

        /// <summary>
        /// Per-connection state, unlike the static flags above.
        /// </summary>
        protected bool _responseReceived = false;	// Used to inform the user that period communication is still active
        protected bool _isOpen = false;
        /// <summary>
        /// Marked volatile because the receive thread and System.Threading.Timer callbacks, which
        /// run on pool threads, read and write these fields alongside the caller's thread.
        /// </summary>
        protected volatile bool _wokeUp = false;
        protected volatile bool _receiveLooping = false;
        protected int _baudRate = 0;
        protected int _cmdResponseTime = 0;
        protected int _interCharDelay = 0;
        protected int _interLineDelay = 0;
        protected int _networkAddress = 0;
        protected int _wakeUpCount = 0;		// number of consecutive wakeup responses
        protected int _responseCounter = 0;		// used to see if the logger is still logging during communication
        protected int _elapsedTime = 0;
        protected long _timeWas = 0;
        /// <summary>
        /// volatile covers only the reference to the mutex, not the locking done with it.
        /// </summary>
        protected volatile System.Threading.Mutex _mutx;
        /// <summary>
        /// volatile makes each read see the latest string reference. A read-then-append is still
        /// two separate steps.
        /// </summary>
        protected volatile string _responseString = "";	// holds response while data is being received
        protected string _pendingCommand = "";	// string and cmd response time for pending commands
        protected string _responseText = "";	// used while processing response
        protected string _wakeUpResponse = "";	// used during wake-up from low power

        /// <summary>
        /// This is created here so addListener never meets a null list.
        /// </summary>
        protected List<IConnectionListener> _connectionListeners = new System.Collections.Generic.List<IConnectionListener>();

        protected System.Threading.Timer _responseCheckTimer = null;
        protected System.Threading.Timer _wakeUpTimer = null;
        protected System.Threading.Thread _receiveThread = null;

        protected Connection()
        {
        }

        public abstract bool open();
        public abstract bool Open(int baudrate);
        public abstract bool close();
        public abstract void DisableResponseChecking();
        public abstract void EnableDataCollection(string msg, int timeout);
        public abstract void EnableResponseChecking();
        public abstract int GetCurrentBaudRate();
        public abstract int getResponseDelayFactor();
        public abstract bool Send(String message);
        public abstract void Send(String message, int responseTime);
        public abstract void Send(String message, int responseTime, bool needWaking);
        public abstract void Send(String message, int responseTime, int responses);
        public abstract void addListener(IConnectionListener listener);
        public abstract bool isClosed();
        public abstract void setNetworkEnabled(bool isNetworkEnabled);
    }
}
