/*
 * Drives a serial handshake with a remote probe module and tracks its progress as a small state
 * machine. StartProbeConnection opens the port and sends an init command. QueryModuleType and its
 * helpers then send more commands in a fixed order, each time setting _probeStatus to
 * WAITING_FOR_ACK and spinning in WaitForStatusChange. The spin pumps Windows messages so that the
 * 250 ms timer's ProbeStatusTimer_Tick runs: it reads _probeResponse, which the serial receive
 * handler fills, and either moves _prevStatus and _probeStatus forward or counts ticks toward a
 * 60-tick timeout. Received text reaches RecvdMsgEvent subscribers only once _isConnected is set
 * at the end of the handshake.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Linq;
using System.Threading;
using JallaNix.Workspace.Configuration;
using JallaNix.Workspace.Conversions;
using JallaNix.Workspace.Models;
using BelveLio.Serial;
using BelveLio.utils;
using BelveLio.Settings.Workspace;
using CSV_reader;
using BelveLio.Settings.Probe;
using NLog;

namespace BelveLio.Connections
{
	public class RemoteModuleConnection
	{
		private static NLog.Logger _logger = NLog.LogManager.GetLogger("*");

		/// <summary>
		/// Current and previous state, advanced together by each timer tick. The waits below watch
		/// _prevStatus, which only reaches a target state one tick after _probeStatus has held it.
		/// </summary>
		private ProbeStatus _probeStatus = ProbeStatus.IDLE;
		private ProbeStatus _prevStatus = ProbeStatus.IDLE;
		private ComFailStat _failureStat = ComFailStat.NONE;
		private bool _isConnected = false;
		/// <summary>
		/// When false, the module-type query is skipped and the connection counts as made as soon
		/// as the init command is acknowledged.
		/// </summary>
		private bool _query = true;
		/// <summary>
		/// Set when a new probe is saved to the library or a hole is given a new probe, so callers
		/// can tell that stored settings changed.
		/// </summary>
		private bool _foundNew = false;
		/// <summary>
		/// Timer ticks counted while connecting or waiting for a reply. At the 250 ms interval, the
		/// limit of 60 used throughout is about 15 seconds.
		/// </summary>
		private int _timerTicks = 0;
		private string _prbStatusMsg = "";
		private string _probeLibPath = "";
		private string _firmwareVersion = "";
		private string _probeResponse = "";
		private string _serNum = "";
		private string _modelNum = "";
		/// <summary>
		/// Guards _probeResponse and the forwarding check in the receive handler.
		/// </summary>
		private Mutex _mutx = new Mutex();

		private HoleConfig _hole = null;
		private ProbeConfig _currentProbe = null;
		private SerialPortConnection _myCom = null;
		private SoftwareVersion _probeVersion = null;
		private SoftwareVersion _reelVersion = null;

		private System.Windows.Forms.Timer _probeStatusTimer = new System.Windows.Forms.Timer();

		public event RM_ReceiveEvent RecvdMsgEvent;

		public RemoteModuleConnection(String myProbeLibPath, HoleConfig myHole, String comm, bool queryModuleType)
			: this(myProbeLibPath, myHole, comm)
        {
            _query = queryModuleType;
        }

		public RemoteModuleConnection(String myProbeLibPath, HoleConfig myHole, String comm)
		{
			_probeLibPath = myProbeLibPath;
			_hole = myHole;

			// The port is only created here; nothing is opened or sent until StartProbeConnection.
			_myCom = new SerialPortConnection(comm, 9600);
			_myCom.RecvdMsgEvent += new SerialReceiveEvent(_myCom_RecvdMsgEvent);

			// The timer is left disabled until StartProbeConnection starts it.
			_probeStatusTimer.Interval = 250;
			_probeStatusTimer.Tick += new EventHandler(ProbeStatusTimer_Tick);
		}

		public ProbeConfig CurrentProbe { get { return _currentProbe; } }

		public ComFailStat FailureStatus { get { return _failureStat; } }

		public String FirmwareVersion { get { return _firmwareVersion; } }

		public bool FoundNew { get { return _foundNew; } }

		public bool IsConnected { get { return _isConnected; } }

		public String ModelNumber { get { return _modelNum; } }

		public String ProbeResponse { get { return _probeResponse; } }

		public SoftwareVersion ProbeVersion { get { return _probeVersion; } }

		public SoftwareVersion ReelVersion { get { return _reelVersion; } }

		public ProbeStatus RM_Status { get { return _probeStatus; } }

		public String SerialNumber { get { return _serNum; } }

		/// <summary>
		/// Returns false while under the limit. At or past it, warns the user and closes the port,
		/// so any later step sees a closed connection.
		/// </summary>
		bool HasProbeTimedOut(int timeOutVal)
		{
			if (_timerTicks < timeOutVal)
				return false;

			MessageBox.Show("Probe communications timeout! Try to re-connect.", "Probe Error", MessageBoxButtons.OK,
				MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
			_myCom.Close();
			return true;
		}

		/// <summary>
		/// Order matters: the gage-parameter command, a settle back to CONNECTED, then the firmware
		/// version command. Each command clears _probeResponse first, so the tick handler counts
		/// only the new reply as its ack. Every early return leaves _isConnected false, so replies
		/// are never forwarded.
		/// </summary>
		private void QueryModuleType()
		{
			int pos = 0;
			_firmwareVersion = "";
			_probeResponse = "";
			_myCom.Send("G", false);
			_probeStatus = ProbeStatus.WAITING_FOR_ACK;

			_logger.Debug("GET GAGE PARAMS cmd sent, waiting for ack...");
			// A false return means the timeout message was already shown and the port closed.
			if (!WaitForStatusChange(ref _prevStatus, ProbeStatus.WAITING_FOR_ACK, 60))
				return;

			_logger.Debug("Ack received, checking response...");
			// A reply containing GT: marks a digital module and an exact ? marks an analog one.
			// Any other reply sets no probe here, and the version reply is then read as an analog
			// module's.
			if (_probeResponse.Contains("GT:"))
			{
				// Any false result from the digital setup is recorded here as a units mismatch,
				// whichever step failed.
				if (!ConnectToDigitalProbe())
				{
					_failureStat = ComFailStat.UNITS_MISMATCH;
					return;
				}
			}
			else if (_probeResponse == "?")
			{
				//Found analog module
				_logger.Debug("Found analog module!");
				_currentProbe = new ProbeConfig("ANA_PROBE");
				_currentProbe.Type = ProbeType.ANALOG;
			}

			// Waits one more tick so that _prevStatus settles on CONNECTED before the next command
			// is sent.
			if (!WaitForStatusChange(ref _prevStatus, ProbeStatus.CONNECTED, 60))
			{
				_logger.Debug("Timed out updating CONNECTED status!");
				_failureStat = ComFailStat.CONNECT_TIMEOUT;
				return;
			}

			_probeResponse = "";
			_myCom.Send("4", false);
			_probeStatus = ProbeStatus.WAITING_FOR_ACK;
			if (!WaitForStatusChange(ref _prevStatus, ProbeStatus.WAITING_FOR_ACK, 60))
			{
				_logger.Debug("Timed out waiting for ack on firmware version cmd!");
				_failureStat = ComFailStat.ACK_TIMEOUT;
				return;
			}

			// Text after the first VER, upper-cased for the search, gives the version. For a reply
			// of Ver 2.10, pos is 0 and Substring(3).Trim() gives 2.10.
			if ((pos = _probeResponse.ToUpper().IndexOf("VER")) >= 0)
			{
				_firmwareVersion = _probeResponse;
				// A digital module gives the probe version here and needs a separate command for
				// the reel version. Any other case treats the version as the reel's.
				if (_currentProbe != null && _currentProbe.Type == ProbeType.DIGITAL)
				{
					_logger.Debug("Digital probe firmware version: " + _firmwareVersion);
					_probeVersion = new SoftwareVersion(_probeResponse.Substring(pos+3).Trim());
					_reelVersion = GetDigitalReelVersion();
					if (_reelVersion != null) _logger.Debug("Digital reel firmware version: " + _reelVersion.ToString());
				}
				else
				{
					_logger.Debug("Analog reel firmware version: " + _firmwareVersion);
					_reelVersion = new SoftwareVersion(_probeResponse.Substring(pos+3).Trim());
				}
			}
			else if (_probeResponse.Contains('?'))
			{
				// When the reply holds a ? and the library gave a digital tiltmeter, the probe
				// version comes from the separate version command and no reel version is kept.
				if (_currentProbe != null && _currentProbe.Type == ProbeType.DIG_TILTMTR)
				{
					_probeVersion = GetDigitalReelVersion();
					if (_probeVersion != null) _logger.Debug("Digital tiltmeter probe version: " + _probeVersion.ToString());
					_reelVersion = null;
				}
			}

			// Setting this opens forwarding of received text to RecvdMsgEvent, even when no probe
			// type was matched above.
			_isConnected = true;
		}

		private bool ConnectToDigitalProbe()
		{
			// Copied now because the serial-number and gage commands below overwrite
			// _probeResponse.
			string gageParams = _probeResponse;
			ProbeLibConfig probelib = ProbeLibConfig.createFromConfiguration(_probeLibPath);
			_logger.Debug("Probe library path: " + _probeLibPath);
			_logger.Debug("Found digital module!");
			if (!WaitForStatusChange(ref _prevStatus, ProbeStatus.CONNECTED, 60))
				return false;

			if (!GetDigitalProbeSerialNum(probelib, gageParams))
				return false;

			// A feet hole rejects a model number containing -M, and a meters hole rejects one
			// containing -E. Without a hole, this check is skipped.
			if (_hole != null && ( ((_hole.InputUnits == UnitType.UnitTypes.FEET) && _modelNum.Contains("-M")) ||
                ((_hole.InputUnits == UnitType.UnitTypes.METERS) && _modelNum.Contains("-E")) ) )
			{
				MessageBox.Show("Probe units do not match hole units. Please select a different probe or hole and try again",
					"Mismatched units", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                return false;
            }

            // A null probe here means the serial number lookup found no library entry.
            if (_currentProbe == null)
			{

			    if (!_myCom.IsClosed)
				{
					Thread.Sleep(100);
					MessageBox.Show("Probe matching serial number: " + _serNum + ", not found in library. Adding to Probe Library.",
					  "New Probe Found", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);

                    Cursor.Current = Cursors.WaitCursor;

                    // Built from the probe's own gage parameters. If the dialog is not accepted,
                    // this unsaved config stays the current probe.
                    _currentProbe = ProbeConfig.CreateFromProbeParameters(gageParams, _serNum, _modelNum);

					ProbePropertiesDialog PpForm = new ProbePropertiesDialog(probelib, _currentProbe, true);
					DialogResult dlgRes = PpForm.ShowDialog();
					if (dlgRes == DialogResult.OK || dlgRes == DialogResult.Yes)
					{
						_logger.Debug("New probe saved. Serial number: " + PpForm.Probe.SerialNumber);
						_currentProbe = PpForm.Probe;
						_logger.Debug("Serial #: " + _currentProbe.SerialNumber + ", Model #: " + _currentProbe.ModelNum);
						_foundNew = true;
					}

					PpForm.Dispose();
					//make a backup of probelibth
					File.Copy(_probeLibPath + ".prblib", _probeLibPath + "prblib.sav", true);
				}
			}
			else
			{
				_logger.Debug("Gage params: " + gageParams);
				// Only the six gage values of this temporary config are compared below, so its
				// serial and model strings are not used further.
				ProbeConfig prbTemp = ProbeConfig.CreateFromProbeParameters(gageParams, "BlahBlah", "BlehBleh");
				if (prbTemp.GageFactorA != _currentProbe.GageFactorA ||
					prbTemp.GageFactorB != _currentProbe.GageFactorB ||
					prbTemp.ZeroReadingA != _currentProbe.ZeroReadingA ||
					prbTemp.ZeroReadingB != _currentProbe.ZeroReadingB ||
					prbTemp.GageOffsetA != _currentProbe.GageOffsetA ||
					prbTemp.GageOffsetB != _currentProbe.GageOffsetB)
				{
					_logger.Debug("Found settings mismatch!");
					ProbeSettingsMismatch PsmForm = new ProbeSettingsMismatch(prbTemp, _currentProbe);
					DialogResult dlgRes = PsmForm.ShowDialog();
					// Yes sends the library's gage command A and then B to the probe, each
					// acknowledged, with a settle back to CONNECTED between them. No only backs up
					// the library file, and any other result changes nothing.
					if (dlgRes == DialogResult.Yes)
					{
						if (!WaitForStatusChange(ref _prevStatus, ProbeStatus.CONNECTED, 60))
						{
							_logger.Debug("Timed out Connected status1!");
							return false;
						}
						_probeResponse = "";
						_myCom.Send(_currentProbe.GageCommandA, false);
						_probeStatus = ProbeStatus.WAITING_FOR_ACK;
						if (!WaitForStatusChange(ref _prevStatus, ProbeStatus.WAITING_FOR_ACK, 60))
						{
							_logger.Debug("Timed out waiting for ack on Gage A cmd!");
							return false;
						}

						if (!WaitForStatusChange(ref _prevStatus, ProbeStatus.CONNECTED, 60))
						{
							_logger.Debug("Timed out Connected status2!");
							return false;
						}

						_probeResponse = "";
						_myCom.Send(_currentProbe.GageCommandB, false);
						_probeStatus = ProbeStatus.WAITING_FOR_ACK;
						if (!WaitForStatusChange(ref _prevStatus, ProbeStatus.WAITING_FOR_ACK, 60))
						{
							_logger.Debug("Timed out waiting for ack on Gage B cmd!");
							return false;
						}
					}
					else if (dlgRes == DialogResult.No)
					{
						//make a backup of probelibth
						File.Copy(_probeLibPath + ".prblib", _probeLibPath + "prblib.sav", true);
					}
					PsmForm.Dispose();
				}
			}

			// A ProbeID of ??? is reported as unknown, and any other ID that differs as incorrect.
			// Accepting saves the hole at once and flags the change through _foundNew.
			if (_hole != null && (_hole.ProbeID == "???" || _hole.ProbeID != _currentProbe.Id))
			{
				string msgQuestion =  (_hole.ProbeID == "???") ? "Unknown" : "Incorrect";
				string msgText = string.Format("Hole: {0} has an {1} probe associated with it. {2}",
					_hole.Name, msgQuestion.ToLower(), "Would you like to associate the current probe with this hole?");
				DialogResult msgResult = MessageBox.Show(msgText, string.Format("{0} probe association", msgQuestion),
					MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
				if (msgResult == DialogResult.Yes)
				{
					_hole.ProbeID = _currentProbe.Id;
					_hole.save();
					_foundNew = true;
				}
			}
			return true;
		}

		/// <summary>
		/// The reply is expected as model number, comma, serial number, split at the first comma:
		/// AB-M,1234 gives model AB-M and serial 1234. An empty reply, one equal to the literal
		/// checked below, or one with no comma ends the connection. With a library, the probe is
		/// looked up by serial number; without one, it is built from the gage parameters.
		/// </summary>
		private bool GetDigitalProbeSerialNum(ProbeLibConfig parent, string gageParams)
		{
			//Get serial number
			_probeStatus = ProbeStatus.WAITING_FOR_ACK;
			_probeResponse = "";
			_myCom.Send("#", false);
			if (!WaitForStatusChange(ref _prevStatus, ProbeStatus.WAITING_FOR_ACK, 60))
				return false;
			string tmpResult = _probeResponse.Trim();
			if (tmpResult == "" || tmpResult == "FFFFFFFFFFFFFFFF" || !tmpResult.Contains(","))
			{
				MessageBox.Show("Probe has no serial number! Please contact Caltetix.", "Invalid Serial Number",
					MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
				_currentProbe = null;
				_myCom.Close();
				_isConnected = false;
				return false;
			}
			else
			{
				//Extract serial number from "ModelNumber,SerialNumber"
				int commaIndex = 0;
				_serNum = tmpResult;
				commaIndex = tmpResult.IndexOf(',');
				_serNum = tmpResult.Substring(commaIndex + 1);
				_modelNum = tmpResult.Substring(0, commaIndex);

				_currentProbe = (parent == null) ? ProbeConfig.CreateFromProbeParameters(gageParams, _serNum, _modelNum) : parent.GetProbeWithSerialNum(_serNum);
			}
			return true;
		}

		private SoftwareVersion GetDigitalReelVersion()
		{
			int pos = -1;
			_probeResponse = "";
			_myCom.Send("V", false);
			_probeStatus = ProbeStatus.WAITING_FOR_ACK;
			// Forcing _prevStatus to CONNECTED makes the tick that sees the reply hand control
			// back to CONNECTED.
			_prevStatus = ProbeStatus.CONNECTED;
			if (!WaitForStatusChange(ref _prevStatus, ProbeStatus.WAITING_FOR_ACK, 60))
			{
				_logger.Debug("Timed out waiting for ack on firmware version cmd!");
				return null;
			}

			if ((pos = _probeResponse.ToUpper().IndexOf("VER")) >= 0)
				return new SoftwareVersion(_probeResponse.Substring(pos+3).Trim());
            
			_logger.Debug("Unknown response to GetReelVersion cmd: " + _probeResponse);
			return null;
        }

        /// <summary>
        /// Takes the status by ref so that changes made by the timer tick during DoEvents are seen
        /// on each loop pass. It ends when the target is reached or _timerTicks hits the limit, and
        /// then reports a timeout through HasProbeTimedOut.
        /// </summary>
        private bool WaitForStatusChange(ref ProbeStatus status, ProbeStatus nextStatus, int timeOutVal)
        {
            while (status != nextStatus && _timerTicks < timeOutVal)
            {
                Thread.Sleep(5);
                Application.DoEvents();
            }
            return !HasProbeTimedOut(timeOutVal); //if not timed out, returns true...
        }

        #region Methods exposed to main app...

        public void Close()
        {
            _logger.Debug("RemoteModuleConnection closing...");
            // The handler is unsubscribed before closing so that no late reply writes into this
            // instance.
            if (_myCom != null)
            {
                _logger.Debug("Closing _myCom...");
                _myCom.RecvdMsgEvent -= new SerialReceiveEvent(_myCom_RecvdMsgEvent);
                _myCom.Close();
            }

            // The mutex and timer released here are used by receive handling and by starting a
            // connection, so Close ends the instance's use.
            _mutx.Close();

            _probeStatusTimer.Enabled = false;
            _probeStatusTimer.Tick -= ProbeStatusTimer_Tick;
            _probeStatusTimer.Dispose();
            _currentProbe = null;
            _hole = null;
        }

        /// <summary>
        /// Send a command through the serial port to the connected probe.
        /// </summary>
        /// <param name="cmd">Command to be sent.</param>
        /// <param name="terminate">Flag if the command string should be terminated with carriage-return.</param>
        public void SendCommand(string cmd, bool terminate)
        {
            // A command sent while the port is closed is dropped with no error.
            if (!_myCom.IsClosed)
                _myCom.Send(cmd, false, terminate);
        }

        /// <summary>
        /// Start the connection back to the probe.
        /// </summary>
        /// <param name="comPort">Name of COM port to connect to.</param>
        public void StartProbeConnection(string comPort)
        {
            // The old port's handler is removed and the port closed before a new one is created
            // for the given name.
            if (_myCom != null)
                _myCom.RecvdMsgEvent -= new SerialReceiveEvent(_myCom_RecvdMsgEvent);

            if (!_myCom.IsClosed)
                _myCom.Close();

            _myCom = new SerialPortConnection(comPort, 9600);
            _myCom.RecvdMsgEvent += new SerialReceiveEvent(_myCom_RecvdMsgEvent);
            StartProbeConnection();
        }

        /// <summary>
        /// Start the connection back to the probe with a COM port.
        /// </summary>
        public void StartProbeConnection()
        {
			try
			{
				_logger.Debug("Opening connection...");
				if (_myCom.Open())
				{
                    _logger.Debug("Connection open!");

                    // A new handshake starts from a fresh status and tick count, not from an
                    // earlier connection's.
                    _prevStatus = ProbeStatus.IDLE;
                    _timerTicks = 0;
                    _probeStatus = ProbeStatus.CONNECTING;
					_probeStatusTimer.Enabled = true;
					_myCom.EnableResponseChecking();
					_logger.Debug("Sending init cmd...");
					_myCom.Send("%", false);
					_logger.Debug("Init cmd sent, waiting for ack...");
					// The tick handler resends the init command every 250 ms until a reply marks
					// CONNECTED, or until 60 ticks.
					while (_prevStatus != ProbeStatus.CONNECTED && _timerTicks < 60)
					{
						Thread.Sleep(5);
						Application.DoEvents();
					}

					// On timeout, ticks are reset and a carriage return is sent, giving one more
					// 60-tick try. HasProbeTimedOut then warns and closes the port if that also
					// fails.
					if (_timerTicks >= 60)
					{
						_probeStatusTimer.Enabled = false;
						_timerTicks = 0;
						_probeStatus = ProbeStatus.CONNECTING;
						_probeStatusTimer.Enabled = true;
						_myCom.Send("\r", false);
						while (_prevStatus != ProbeStatus.CONNECTED && _timerTicks < 60)
						{
                            Thread.Sleep(5);
                            Application.DoEvents();
                        }
						if (HasProbeTimedOut(60))
							return;
                    }

                    if (_query)
                    {
                        _logger.Debug("Ack received, query module type...");
                        QueryModuleType();
                    }
                    else
                        _isConnected = true;
                }
            }
			catch (ConnectionException)
            {
                // Restarting the timer lets the tick handler record the failure message and
                // restore the default cursor.
                _probeStatus = ProbeStatus.CONNECTION_FAILED;
                _probeStatusTimer.Enabled = true;
                _isConnected = false;
            }

            Cursor.Current = Cursors.Default;
        }
        #endregion Methods exposed to main app

        #region Event handlers

        /// <summary>
        /// Each reply replaces _probeResponse, which the tick handler reads as the ack. The mutex
        /// is released before subscribers are called, so they never run while holding it.
        /// </summary>
        private void _myCom_RecvdMsgEvent(object sender, TextUpdateEventArgs e)
        {
			_mutx.WaitOne();
            _probeResponse = e.TextReceived;
            if (_isConnected)
			{
				_mutx.ReleaseMutex();
				if (RecvdMsgEvent != null) RecvdMsgEvent(this, e);
			}
            else
				_mutx.ReleaseMutex();
        }

        /// <summary>
        /// Computes the next state into tmp, then commits by moving the old state into _prevStatus.
        /// For example, with _prevStatus CONNECTED, a WAITING_FOR_ACK tick that sees a reply sets
        /// _prevStatus to WAITING_FOR_ACK and _probeStatus to CONNECTED. The next tick makes both
        /// CONNECTED.
        /// </summary>
        private void ProbeStatusTimer_Tick(object sender, EventArgs e)
        {
            ProbeStatus tmp = _probeStatus;

            switch (_probeStatus)
            {
                case ProbeStatus.CONNECTING:
                    // Any of these three markers counts as the module acknowledging the init
                    // command.
                    if (_probeResponse.Contains("?") || _probeResponse.Contains("parse routine") || _probeResponse.Contains("E2"))
                    {
                        tmp = ProbeStatus.CONNECTED;
                        _probeResponse = "";
                        _timerTicks = 0;
                    }
                    else
                    {
                        // Setting _probeStatus back to _prevStatus before the commit keeps
                        // _prevStatus unchanged across ticks with no reply, so the waits keep
                        // waiting.
                        if (++_timerTicks >= 60)
                        {
                            _probeStatus = _prevStatus;
                            tmp = ProbeStatus.CONNECTION_FAILED;
                            _probeStatusTimer.Enabled = false;
                        }
                        else
                        {
                            _probeStatus = _prevStatus;
                            tmp = ProbeStatus.CONNECTING;
                            if (_myCom != null && !_myCom.IsClosed)
                            {
                                _myCom.Send("%", false);
                            }
                        }
                    }
                    break;
                case ProbeStatus.CONNECTED:
                    if (_prevStatus == ProbeStatus.IDLE || _prbStatusMsg != "Connected")
                    {
                        _prbStatusMsg = "Connected";
                    }
                    break;
                case ProbeStatus.CONNECTION_FAILED:
                    if (_prevStatus == ProbeStatus.IDLE || _prbStatusMsg != "Connection Failed!")
                    {
                        _prbStatusMsg = "Connection Failed!";
                        Cursor.Current = Cursors.Default;
                    }
                    break;
                case ProbeStatus.WAITING_FOR_ACK:
                    if (_probeResponse != "")
                    {
                        _timerTicks = 0;
                        tmp = _prevStatus;
                    }
                    else
                    {
                        if (++_timerTicks >= 60)
                        {
                            // At 60 ticks with no reply, the timer stops. Since the tick counter
                            // is no longer advanced, the wait loop ends through HasProbeTimedOut.
                            tmp = ProbeStatus.CONNECTION_FAILED;
                            _probeStatusTimer.Enabled = false;
                        }
                        else
                        {
                            _probeStatus = _prevStatus;
                            tmp = ProbeStatus.WAITING_FOR_ACK;
                        }
                    }
                    break;
            }
            // The two assignments form the commit, and their order matters: _prevStatus must take
            // the old value before _probeStatus is overwritten.
            _prevStatus = _probeStatus;
            _probeStatus = tmp;
        }
		#endregion Event handlers
	}
}
