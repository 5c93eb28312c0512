using System;
using System.Threading;
using System.Text;
using NLog;
using BelveLio.utils;
using System.IO.Ports;

namespace BelveLio.Serial {
	/// <summary>
	/// Summary description for Serial.
	/// </summary>
	public class SerialPortConnection {
		private static Logger _logger = LogManager.GetLogger ("*");

		/// <summary>
		/// Default inter-character delay in milliseconds; Open always resets InterCharDelay to this
		/// value.
		/// </summary>
		protected static int CHAR_XMIT_DELAY = 5;		// chars sent every 5 msecs

		// To test for if the _responseCheckTimer_Tick method is in execution
		private static bool _inResponseCheckTimer = false;
		private static bool _responseChkManOver = false;
		protected static long _responseTimerTicks = 0;
		private static long _timeThen = 0;

		protected int _elapsedTime;
		protected volatile Mutex _mutx;
		// allows messages to be sent to the appropriate handler methods
		public event SerialReceiveEvent RecvdMsgEvent;
		private bool _pinChanging = false;

		protected bool _isOpen = false;
		protected bool _isStartup = true;
		protected volatile bool _receiveLooping = false;
		protected volatile bool _wokeUp = false;
		protected volatile bool _responseReceived = false;
		protected int _baudRate = 0;
		protected int _cmdResponseTime = 0;
		private int _interCharDelay = 0;
		protected int _interLineDelay = 0;
		protected int _wakeUpCount = 0;
		protected int _responseCounter = 0;
		protected SerialPort _port = null;
		protected string _lastMessageSent = "";
		protected string _portName = "";
		protected string _pendingCommand = "";
		protected volatile StringBuilder _responseString = new StringBuilder (64);
		protected StringBuilder _responseText = new StringBuilder (128);
		protected System.Threading.Timer _responseCheckTimer = null;

		protected Thread _receiveThread = null;

		public SerialPortConnection (string port, int baud) {
			_portName = port;
			_baudRate = baud;
		}

		public int InterCharDelay {
			get { return _interCharDelay; }
			set { _interCharDelay = value; }
		}

		public bool IsClosed {
			get { 
				_isOpen = _port != null && _port.IsOpen;
			return !_isOpen;
			}
		}

		#region private methods
		/// <summary>
		/// Shutdown order: stop the receive loop, wait out any running timer tick before disposing
		/// the timer, abort the thread, then close the mutex and finally the port. Always returns
		/// false.
		/// </summary>
		private bool CloseConnection (int delay) {
			_isOpen = false;
			if (_receiveThread != null) {
				_logger.Debug ("Shutting down receive thread");
				_receiveLooping = false;
				Utils.Sleep (delay);
			}
				
			_logger.Debug ("Disposing of _responseCheckTimer");
			if (_responseCheckTimer != null) {
				// need to wait for OS to finish with any pending calls in the _responseCheckTimer
				while (_inResponseCheckTimer) Thread.Sleep (5);
				_responseCheckTimer.Dispose ();
			}

			if (_receiveThread != null) {
				_logger.Debug ("Aborting receive thread");
				_receiveThread.Abort ();
			}
			_receiveThread = null;

			Utils.Sleep (delay);

			_logger.Debug ("Closing _mutx");
			if (_mutx != null) {
				_mutx.Close ();
			}
			_mutx = null;

			_logger.Debug ("Closing connection on port " + _portName);
			if (_port != null) {
				_port.Close ();
				_logger.Debug ("Disposing of port " + _portName);
				_port.Dispose ();
				Utils.Sleep (delay);
				_port = null;
			}
			return false;
		}

		private void SendChars (string serTxt) {
			char[] ch = serTxt.ToCharArray ();
			char[] ctmp;
			foreach (char c in ch) {
				ctmp = new char [] { c };
				// Writes one character at a time with a flush and a pause after each, so the
				// logger sees characters no faster than InterCharDelay allows.
				_port.Write (ctmp, 0, 1);
				// flush ...
				_port.BaseStream.Flush ();
				Thread.Sleep (_interCharDelay);
			}
			Thread.Sleep (0); // added 5/1/08 to free up time to echo back chars
		}

		/*
		 * newLine should be one or 2 chars at most; this function can be used to send just 1 char
		 * without a trailing newline due to condition args for the WriteLine method.
		 *
		 * NOTE: Should NOT be called directly; call the Send method instead.
		 *
		 */
		private void SendLine (string txt, string newLine) {
			string msg = "";
			_port.NewLine = newLine;
			try {
				_mutx.WaitOne ();
				if (_port.IsOpen) {
					// With no inter-character delay the line goes out in one write; otherwise the
					// terminator is added here and sent through SendChars one character at a time.
					if (_interCharDelay == 0) {
						_port.WriteLine (txt);
					} else {
						SendChars (txt + newLine);
					}
					_port.BaseStream.Flush ();
				}
				_mutx.ReleaseMutex ();

			} catch (TimeoutException) {
				_logger.Debug (" Timeout Exception while sending line: " + newLine);
				try {
					_mutx.ReleaseMutex ();
				} catch (ApplicationException) {
					_logger.Debug ("Exception while releasing Mutex1!");
				}
				throw new ConnectionException ("Timeout error.");
			} catch (Exception e) {
				msg = e.Message;
				_logger.Debug ("Other exception: " + msg);
				try {
					_mutx.ReleaseMutex ();
				} catch (ApplicationException) {
					_logger.Debug ("Exception while releasing Mutex2!");
				}
				throw new ConnectionException ("Generic error: " + msg);
			}
		}

		private bool SendMsg (string message, bool wakeUpCall, bool terminate) {
			_pendingCommand = message;
			// A wake-up call sent before _wokeUp is set fails at once with false, and response
			// checking is turned back on.
			_responseText = _responseText.Remove (0, _responseText.Length);
			DisableResponseChecking ();
			if (!_wokeUp && wakeUpCall) {
				_logger.Debug ("Failed to wake up!");
				EnableResponseChecking ();
				 return false;
			}
			else {
				try {
					_mutx.WaitOne ();
					// Buffers are cleared while holding the mutex so bytes from an earlier reply
					// can't be taken as the answer to this command.
					_responseString = _responseString.Remove (0, _responseString.Length);
					_responseText = _responseText.Remove (0, _responseText.Length);
					_responseCounter = 0;
					_responseReceived = false;
					_logger.Debug (GetType ().ToString () + " - (3) Sending command: " + message);
					if (terminate) SendLine (message, "\r");
					else SendChars (message);
					_mutx.ReleaseMutex ();
					EnableResponseChecking ();
				} catch (Exception e) {
					string msg = e.Message;
					_logger.Debug ("Exception sending command: " + message + " - " + msg);
					try {
						if (_mutx != null) _mutx.ReleaseMutex ();
					} catch (ApplicationException) {
						_logger.Debug ("Exception while releasing Mutex3!");
					}
					throw;
				}
				return true;
			}
		}
		private void UpdateResponseText (string txt) {
			_responseReceived = true;
			string msg;
			try {
				if (RecvdMsgEvent != null) RecvdMsgEvent (this, new TextUpdateEventArgs (txt));
			} catch (Exception e) {
				msg = e.Message;
				_logger.Debug ("UpdateResponseText error: " + msg);
			}
		}
		#endregion

		#region public methods
		public bool Close () {
			return CloseConnection(250);
		}

		public void DisableResponseChecking () {
			if (_responseCheckTimer != null) {
				// need to wait for OS to finish with any pending calls in the _responseCheckTimer
				while (_inResponseCheckTimer) Thread.Sleep (0);
				_responseCheckTimer.Dispose ();
			}

			_responseCheckTimer = null;

			_responseChkManOver = false;
		}

		public void EnableResponseChecking () {
			_inResponseCheckTimer = false;
			_responseCounter = 0;
			_responseText = _responseText.Remove (0, _responseText.Length);
			// Polls every 25 ms, starting at once; 40 polls with no new data, about 1 second,
			// triggers the buffer dump in the tick.
			_responseCheckTimer = new Timer (new TimerCallback (responseCheckTimer_Tick), null, 0, 25);
			_responseChkManOver = true;	// for the (user) test to manually check if response has timed out
		}


		public bool Open () { // Required Method
			if (_isOpen) {
				Close ();
			}

			if (_port != null) {
				if (_port.IsOpen) _port.Close ();
			}

			_isStartup = true;

			try {
				_port = new SerialPort (_portName, _baudRate, Parity.None, 8, StopBits.One);
				_port.Handshake = Handshake.None;
				_interCharDelay = CHAR_XMIT_DELAY;

				_interLineDelay = 0;

				_port.ReadTimeout = 5000;
				_port.WriteTimeout = 5000;

				_port.RtsEnable = false;
				_port.DtrEnable = true;

				_port.ReadBufferSize = 4096;
				_port.PinChanged += new SerialPinChangedEventHandler (_port_PinChanged);
				_port.ErrorReceived += new SerialErrorReceivedEventHandler (_port_ErrorReceived);

				// The old connection is torn down before a new SerialPort is made, so reopening
				// starts from a fresh port.
				Thread.Sleep (150);	// delay before opening
				_port.Open ();
				if (_port == null) {
					_logger.Error ("Error opening port " + _portName);
					return false;
				}
				_isOpen = true;
				_logger.Debug ("Port " + _portName + " is open!");
			} catch (System.IO.IOException e) {
				_logger.Error (e.Message);
				ConnectionException ex = new ConnectionException ("ERROR opening connection on port: " + _portName + ".\nPort may be in use: close other app, or use different port." + e.Message);
				Close ();
				throw ex;
			} catch (Exception e) {
				_logger.Error ("ERROR opening port " + e);
				ConnectionException ex = new ConnectionException ("ERROR opening connection on port: " + _portName + ".\nOriginal cause: " + e.Message);
				Close ();
				throw ex;
			}
			// The mutex is made only once the port is open; the sends and ticks all wait on it, so
			// none may run before Open succeeds.
			if (_mutx == null) _mutx = new Mutex ();

			try {
				if (_receiveThread == null || !_receiveThread.IsAlive) {
					_receiveThread = new Thread (new ThreadStart (Receive));
					_receiveThread.Start ();
					_logger.Debug ("Starting Receive thread.");
					Thread.Sleep (150);
				}
			} catch (ThreadStateException) {
				_logger.Debug ("Error starting Receive thread.");
				if (_port != null && _port.IsOpen) _port.Close ();
				throw;
			}
			// Clears anything read during startup so the first command starts from empty buffers.
			_mutx.WaitOne ();
			_responseString = _responseString.Remove (0, _responseString.Length);
			_responseText = _responseText.Remove (0, _responseText.Length);
			_responseReceived = false;
			_mutx.ReleaseMutex ();
			return true;
		}

		public bool Send (string message, bool wakeUpCall) {
			return SendMsg (message, wakeUpCall, true);
		}

		public bool Send (string message, bool wakeUpCall, bool terminate) {
			return SendMsg (message, wakeUpCall, terminate);
		}
		#endregion

		#region private handlers
		// Event Handler
		private void responseCheckTimer_Tick (object state) { // thread for extracting complete lines
			// Ticks can overlap on the thread pool; this flag keeps a second tick from running at
			// the same time.
			if (_inResponseCheckTimer) return;	// don't execute more than one at a time!
			int eol = 0;
			string txt = "";
			_inResponseCheckTimer = true;	// lock out any other attempts to execute this method
			// (4) Once this 'OnTimedEvent' method has begun executing, the number of ticks can increase (warning: time drift)
			// Also, it doesn't immediately detect an "end-of-command" char received occurs and then the the dump occurs.

			// Has to lock against DoRTC checks occurring in a different thread
			// This lock lets the DoRTC or dump events be fired before checking for a complete return string.

			// make sure this lock is made after the DoRTC lock has already been acquired, otherwise
			// it can results in a deadlock state.
			_mutx.WaitOne ();
			try {
				_responseCounter++;
				if (_responseString.Length > 0) {
					_responseText.Append (_responseString.ToString ());
					_responseString = _responseString.Remove (0, _responseString.Length);
					_responseCounter = 0;
				}

				// Handles at most one complete CR LF line per tick; blank lines are dropped, and
				// the line plus its two-character terminator is removed.
				if ((eol = _responseText.ToString ().IndexOf ("\r\n")) >= 0) {
					txt = _responseText.ToString (0, eol);
					if (txt != "") UpdateResponseText (txt);
					// always remove the text in the buffer
					_responseText = _responseText.Remove (0, eol+2);
				}

				// _responseCounter is reset whenever new data arrives, so this fires only when
				// partial text has sat for 40 ticks with nothing new.
				if (_responseCounter == 40 && _responseText.Length > 0) {
					// This works to automatically dump the buffer when no special response string ("*\r\n") is received.
					_logger.Debug ("Dumped _responseText after 1 second.");
					UpdateResponseText (_responseText.ToString ());
					_responseText = _responseText.Remove (0, _responseText.Length);
					_responseCounter = 0;
				}

				if (_responseChkManOver) {
					if (DateTime.Now.Ticks - _responseTimerTicks > 10000000) {
						_responseTimerTicks = DateTime.Now.Ticks;
					}
				}

			} catch (Exception e) {
				txt = e.Message;
				_logger.Debug ("_responseCheckTimer error: " + txt);
			}
			if (_mutx != null) _mutx.ReleaseMutex ();
			// if an exception occurs then I lockout a lot of queries since the timer should be timed to the sec, not faster
			_inResponseCheckTimer = false;
		}

		private void _port_PinChanged (object sender, SerialPinChangedEventArgs e) {
			// Keeps a pin event that comes in while another is still being handled from running
			// the handler again.
			if (_pinChanging) return;
			_pinChanging = true;

			switch (e.EventType) {
				case SerialPinChange.CDChanged:
					try {
						// Reading CDHolding throws IOException once the line is gone; that is
						// taken as a dropped connection and reported to listeners as
						// CONNECTION_CLOSED.
						bool i = _port.CDHolding;
					} catch (System.IO.IOException) {
						_mutx.WaitOne ();
						if (RecvdMsgEvent != null) RecvdMsgEvent (this, new TextUpdateEventArgs ("", TextUpdateEventArgs.EventStatus.CONNECTION_CLOSED));
						_logger.Error ("Connection on " + _port.PortName + " was dropped!!");
						_mutx.ReleaseMutex ();
					}
					break;
				case SerialPinChange.CtsChanged:
					break;
				default:
					break;
			}
			_pinChanging = false;
		}

		private void _port_ErrorReceived (object sender, SerialErrorReceivedEventArgs e) {
			string msg = e.EventType.ToString ();
			_logger.Error ("Error received: " + msg);
			
		}

		private void Receive () {
			try {
				char ch;
				StringBuilder rStr = new StringBuilder (64);
				_timeThen = DateTime.Now.Ticks;

				_receiveLooping = true;
				while (_receiveLooping) {

					// if the port is closed then waste some time!!
					if (!_port.IsOpen) {
						Thread.Sleep (5);
						_receiveLooping = false;
					} else {
						// NUL characters are skipped here.
						while (_port.BytesToRead > 0 && _receiveLooping) {

							ch = (char)_port.ReadChar ();
							if (ch.Equals ('\0')) {
								continue;
							}
							else rStr.Append (ch);
						}
						// check here before updating the result buffer
						if (!_receiveLooping) break;

						// Characters are gathered into a local buffer first and then handed to
						// _responseString under the mutex, so the timer tick never sees a
						// half-appended chunk.
						_mutx.WaitOne ();
						if (rStr.Length > 0) {
							_responseString.Append (rStr.ToString ());
							rStr.Remove (0, rStr.Length);
						}
						_mutx.ReleaseMutex ();
						if (DateTime.Now.Ticks - _timeThen > 10000000) {
							_timeThen = DateTime.Now.Ticks;
						}
						Thread.Sleep (5);
					}
				}
			} catch (System.IO.IOException) {
				try {
					_mutx.ReleaseMutex ();
				} catch (ApplicationException) { }
				Thread.CurrentThread.Abort ();
			} catch (ObjectDisposedException) {
				if (_receiveThread != null) {
					_receiveThread = null;
				}
			}
		}
		#endregion

	}

	#region new classes
	public class TextUpdateEventArgs : EventArgs {
		private string _myText = "";
		private EventStatus _myStat = EventStatus.READING;

		public TextUpdateEventArgs (string msgReceived) {
			_myText = msgReceived;
		}

		public TextUpdateEventArgs (string msg, EventStatus status) {
			_myText = msg;
			_myStat = status;
		}

		public string TextReceived {
			get { return _myText; }
		}

		public enum EventStatus { READING = 0, RECORD_DATA, CONNECTION_CLOSED };

		public EventStatus MyStat {
			get { return _myStat; }
			set { _myStat = value; }
		}

		//	More info for my recv'd messages, so I can better delegate how to handle them.
		//	My SerialPortConnection object can increase the RTC, so it can handle that command completely.
		//	However, when recording datafiles, I need to forward the message on to the higher
		//	level that controls what data is appended to each file.
	}

	/// <summary>
	/// Derives from IOException, so callers that catch IOException also catch these errors.
	/// </summary>
	public class ConnectionException : System.IO.IOException {
		public ConnectionException (string message) : base(message) {
		}
	}

	#endregion
}
