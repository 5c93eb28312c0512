/*
 * Live monitoring panel that shows one channel's sensor reading and sensor temperature, plus
 * battery voltage, the reading's date and time, and the logger's temperature, all taken from data
 * arrays passed to UpdateValues. The constructor sizes the panel from its parent and the scale
 * factors before InitControls runs, because every position is derived from Width. Choosing a
 * channel updates the static _chIdx and redraws from the last array received. Read Now sends a
 * single-read command on a new thread, and Stop Monitor raises MonitorClosingEvent. Every text
 * write goes through SetControlText, which marshals to the UI thread when needed, so UpdateValues
 * can be driven from another thread.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Caltetix.Protocol;
using JallaNix.Workspace.Configuration;
using BelveLio.utils;
using Caltetix.Properties;

namespace Caltetix.View
{
    public class Monitor : BelveLio.GroupingPanel
    {
        /// <summary>
        /// Static, so one gate is shared by every Monitor; UpdateValues uses it both as a lock
        /// object and as a mutex it waits on and releases.
        /// </summary>
        private static System.Threading.Mutex _updateMutex = new System.Threading.Mutex();
        private ButtonClickEvent _monitorClosing            = null;
        /// <summary>
        /// True while UpdateValues is running; a call that arrives meanwhile returns at once, so
        /// its array is dropped rather than queued.
        /// </summary>
        private bool        _updatingVals                   = false;
        /// <summary>
        /// Static zero-based index of the displayed channel, shared by all Monitor instances;
        /// UpdateValues offsets its array positions by it.
        /// </summary>
        private static int  _chIdx                          = 0;
        /// <summary>
        /// Static channel count from the logger; it separates the block of sensor readings from the
        /// block of temperatures in the data array.
        /// </summary>
        private static int  _sensorCount                    = 0;
        /// <summary>
        /// Pads start as unscaled pixel values and are replaced once by their scaled values in the
        /// constructor.
        /// </summary>
        private int         _xPad                           = 10;
        private int         _yPad                           = 10;
        private float       _factorX                        = 1.0F;
        private float       _factorY                        = 1.0F;
        /// <summary>
        /// Last array displayed without error; kept so a channel change can redraw without waiting
        /// for new data.
        /// </summary>
        private Caltetix.Model.Array.DataArray _lastArray     = null;
        private Caltetix.Model.DataLogger _myLogger           = null;
        private ComboBox    _myChannels                     = null;
        private TextBox     _sensorReading                  = null;
        private TextBox     _temperature                    = null;
        private TextBox     _batteryVolts                   = null;
        private TextBox     _dateAndTime                    = null;
        private TextBox     _loggerTemp                     = null;
        private Label       _sensorTitle                    = null;
        private Label       _channelLabel                   = null;
        private Label       _tempTitle                      = null;
        private Label       _batTitle                       = null;
        private Label       _dateTitle                      = null;
        private Label       _loggrTempTitle                 = null;
        private BelveLio.ImageButton _monitorOff               = null;
        private BelveLio.ImageButton _readNow                  = null;
        private System.Threading.Thread _commandThread       = null;
        /// <summary>
        /// ConvertCulture parses incoming value strings with this culture.
        /// </summary>
        private CultureInfo _englishCulture                  = new CultureInfo("en-US");

        /// <summary>
        /// Signature used to re-enter SetControlText through Invoke.
        /// </summary>
        private delegate void SetControlTextCallback(Control control, string text);

        /// <summary>
        /// CTOR
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="title"></param>
        /// <param name="dlogger"></param>
        /// <param name="factorX"></param>
        /// <param name="factorY"></param>
        public Monitor(Control parent, string title, Caltetix.Model.DataLogger dlogger, float factorX, float factorY) : base(title, true)
        {
            _factorX        = factorX;
            _factorY        = factorY;
            // The scale factors must be stored before these calls because ScaleX and ScaleY read
            // them; with factor 1.5 the pad of 10 becomes 15.
            _xPad           = ScaleX(_xPad);
            _yPad           = ScaleY(_yPad);
            // Size is set before InitControls, which derives every width and position from Width.
            Size            = new Size((parent.Width  - (2 * _xPad)),
                                       (parent.Height - (3 * _yPad)));
            _myLogger       = dlogger;
            _sensorCount    = dlogger.getChannelCount();
            
            InitializeComponent();
            InitControls();
        }

        /// <summary>
        /// Converts the specified decimal value string into the proper culture
        /// </summary>
        /// <param name="decimalVal"></param>
        /// <returns></returns>
        private string  ConvertCulture(string decimalVal, string pattern)
        {
            // Compares culture names. Under en-US the string is returned unchanged; otherwise it
            // is parsed as en-US and reformatted with the pattern in the current culture, so 12.5
            // with ###0.0### becomes 12,5 where the decimal separator is a comma. A string that
            // does not parse throws to the caller.
            if(CultureInfo.CurrentCulture.Name == _englishCulture.Name)
                return decimalVal;
            else
                return double.Parse(decimalVal, _englishCulture).ToString(pattern);                
        }

        /// <summary>
        /// Sends a message to the logger to output a reading NOW
        /// </summary>
        private void    DoReadNow()
        {
            int  cnt = 0;
            // send the read command - do this here, so GUI
            // remains responsive
            string msg = MessageProtocol.GetId(MessageProtocol.Cmds.GET_SINGLE_READ);
            // A false return from sendMessage triggers a retry after half the command response
            // tolerance. cnt is tested after each sleep, so at most six sends are made before the
            // method gives up without reporting failure.
            while(false == _myLogger.sendMessage(msg))
            {
                Utils.Sleep(_myLogger.getCommandResponseTolerance() / 2);
                if(cnt++ > 4) return;
            }
        }

        /// <summary>
        /// Creates all required controls for this panel
        /// </summary>
        private void    InitControls()
        {
            // create the controls
            // sensor
            _sensorReading                  = new TextBox();
            // Readings are shown in borderless read-only boxes, which look like large labels but
            // whose text can still be selected.
            _sensorReading.Text             = "";
            _sensorReading.BorderStyle      = BorderStyle.None;
            _sensorReading.ReadOnly         = true;
            _sensorReading.Font             = new Font("Tahoma", 18, FontStyle.Bold);
            // select which channel to display
            _myChannels                     = new ComboBox();
            _myChannels.Text                = "";
            _channelLabel                   = new Label();
            _channelLabel.Text              = "Chan:";
            // sensor temp
            _temperature                    = new TextBox();
            _temperature.Text               = "";
            _temperature.BorderStyle        = BorderStyle.None;
            _temperature.ReadOnly           = true;
            _temperature.Font               = new Font("Tahoma", 18, FontStyle.Bold);
            // battery
            _batteryVolts                   = new TextBox();
            _batteryVolts.Text              = "";
            _batteryVolts.BorderStyle       = BorderStyle.None;
            _batteryVolts.ReadOnly          = true;
            _batteryVolts.Font              = new Font("Tahoma", 18, FontStyle.Bold);
            // logger temp
            _loggerTemp                     = new TextBox();
            _loggerTemp.Text                = "";
            _loggerTemp.BorderStyle         = BorderStyle.None;
            _loggerTemp.ReadOnly            = true;
            _loggerTemp.Font                = new Font("Tahoma", 12, FontStyle.Bold);
            // display the sensor title
            _sensorTitle                    = new Label();
            _sensorTitle.Text               = "Sensor Reading:";
            // display the temp title
            _tempTitle                      = new Label();
            _tempTitle.Text                 = "Sensor Temp:";
            // display the battery title
            _batTitle                       = new Label();
            _batTitle.Text                  = "Battery:";
            // display the time of last reading title
            _dateTitle                      = new Label();
            _dateTitle.Text                 = "Date and Time of Reading:";
            // display the time of the last sensor reading
            _dateAndTime                    = new TextBox();
            _dateAndTime.Text               = "";
            _dateAndTime.BorderStyle        = BorderStyle.None;
            _dateAndTime.ReadOnly           = true;
            _dateAndTime.Font               = new Font("Tahoma", 12, FontStyle.Bold);
            // display the logger temp title
            _loggrTempTitle                 = new Label();
            _loggrTempTitle.Text            = "Logger Temp:";

            Controls.Add(_sensorReading);
            Controls.Add(_myChannels);
            Controls.Add(_channelLabel);
            Controls.Add(_temperature);
            Controls.Add(_batteryVolts);
            Controls.Add(_sensorTitle);
            Controls.Add(_tempTitle);
            Controls.Add(_batTitle);
            Controls.Add(_dateTitle);
            Controls.Add(_dateAndTime);
            Controls.Add(_loggrTempTitle);
            Controls.Add(_loggerTemp);

            // add the coorinates
            _sensorTitle.Size       = new Size((Width - (2 * _xPad)), ScaleY(16));
            _sensorTitle.Location   = new Point(_xPad, _yPad * 2);
            // sensor
            _sensorReading.Size     = new Size((Width - (2 * _xPad)), ScaleY(24));
            _sensorReading.Location = new Point(_xPad, _sensorTitle.Bottom + _yPad/4);
            // channel
            _myChannels.Size        = new Size(ScaleX(45), ScaleY(16));
            // The combo box is right-aligned in the panel and its bottom lines up with the sensor
            // title's bottom.
            _myChannels.Location    = new Point(Width - (_xPad + _myChannels.Width), _sensorTitle.Bottom - _myChannels.Height);
            // channels to display
            foreach(SensorConfig sensor in _myLogger.getConfiguration().SensorList)
            {
                // Only enabled sensors are listed, each by its ChannelNumber.
                if(sensor.IsSensorEnabled)
                {
                    _myChannels.Items.Add(sensor.ChannelNumber);
                }
            }
            // Shows the current sensor as a one-based channel number while _chIdx keeps the
            // zero-based index, so SensorIndex 2 shows 3 and sets _chIdx to 2. Text is set before
            // the handler is attached, so this does not trigger a redraw.
            _myChannels.Text                = (_myLogger.getCurrentSensor().SensorIndex + 1).ToString(); // A little hack
            _chIdx                          = _myLogger.getCurrentSensor().SensorIndex;
            this._myChannels.TextChanged    += new EventHandler(this._myChannels_TextChanged);
            // channel label
            _channelLabel.Size              = new Size(ScaleX(40), ScaleY(16));
            _channelLabel.Location          = new Point(_myChannels.Left - (_channelLabel.Width + (_xPad / 2)), 
                                                        _sensorTitle.Top);
            // temp title
            _tempTitle.Size                 = new Size((Width / 2) - (2 * _xPad), ScaleY(16));
            // The temperature column takes the left half and the battery column the right half,
            // both directly below the sensor reading.
            _tempTitle.Location             = new Point(_xPad, _sensorReading.Bottom + _yPad);
            // temp
            _temperature.Size               = new Size((Width / 2) - (2 * _xPad), ScaleY(24));
            _temperature.Location           = new Point(_xPad, _tempTitle.Bottom + _yPad/4);
            // battery title
            _batTitle.Size                  = new Size((Width / 2) - (3 * _xPad), ScaleY(16));
            _batTitle.Location              = new Point((Width / 2) + (2 * _xPad), _sensorReading.Bottom + _yPad);
            // battery
            _batteryVolts.Size              = new Size((Width / 2) - (3 * _xPad), ScaleY(24));
            _batteryVolts.Location          = new Point((Width / 2) + (2 * _xPad), _batTitle.Bottom + _yPad/4);
            // date title - time of last reading
            _dateTitle.Size                 = new Size((Width - (2 * _xPad)), ScaleY(16));
            _dateTitle.Location             = new Point(_xPad, _temperature.Bottom + _yPad);
            // date time - time of last reading
            _dateAndTime.Size               = new Size((Width - (2 * _xPad)), 20);
            _dateAndTime.Location           = new Point(_xPad, _dateTitle.Bottom + _yPad/4);
            // logger temp title
            _loggrTempTitle.Size            = new Size((Width / 3) + (2 * _xPad), ScaleY(16));
            _loggrTempTitle.Location        = new Point(_xPad, _dateAndTime.Bottom + _yPad);
            // logger temp
            _loggerTemp.Size                = new Size((Width / 3), ScaleY(20));
            _loggerTemp.Location            = new Point(_xPad, _loggrTempTitle.Bottom + _yPad/4);


            // create the buttons
            _monitorOff = new BelveLio.ImageButton(false, "Stop Monitor",
                Resources.IMG_MONITOR_STOP, _factorX, _factorY);
            Controls.Add(this._monitorOff);
            this._monitorOff.Visible = true;
            this._monitorOff.Enabled = true;
            this._monitorOff.Click += new System.EventHandler(this._monitorOff_Click);
            // Stop Monitor is right-aligned, half its own height plus a pad below the date title.
            _monitorOff.Location     = new Point(	Width - (_xPad + _monitorOff.Width), 
                                                    _dateTitle.Bottom + (_monitorOff.Height / 2) + _yPad);

            _readNow = new BelveLio.ImageButton(      false, "Read Now",
                Resources.IMG_READ_NOW, _factorX, _factorY);
            Controls.Add(this._readNow);
            this._readNow.Visible       = true;
            this._readNow.Enabled       = true;
            this._readNow.Click         += new System.EventHandler(this._readNow_Click);
            // Read Now's left edge is computed from Stop Monitor's width, so _monitorOff must
            // exist first; the button sits half a pad to its left and ScaleY(3) lower.
            _readNow.Location           = new Point(Width - (_xPad + 
                                                            _monitorOff.Width + (_xPad / 2) +
                                                            _readNow.Width),
                                        _dateTitle.Bottom + (_readNow.Height / 2) + _yPad + ScaleY(3));
        }

		/// <summary>
		/// Scales the specified horizontal value
		/// </summary>
		/// <param name="val"></param>
		/// <returns></returns>
		private int ScaleX(int val)
		{
			// The cast truncates toward zero: 10 * 1.25 = 12.5 gives 12.
			return (int)(val * this._factorX);
		}

		/// <summary>
		/// Scales the specified vertical value
		/// </summary>
		/// <param name="val"></param>
		/// <returns></returns>
		private int ScaleY(int val)
		{
			return (int)(val * this._factorY);
		}

        /// <summary>
        /// Sets the control's Text property to the specified msg parameter
        /// </summary>
        /// <param name="ctrl"></param>
        /// <param name="msg"></param>
        private void    SetControlText(Control ctrl, string msg)
        {
            // if we are on a Windows thread, then update the control
            // otherwise use a call back
            if(ctrl.InvokeRequired)
            {
                // Off the UI thread, Invoke runs this same method synchronously on the thread that
                // owns the panel, where InvokeRequired is false and the text is set directly.
                SetControlTextCallback d = new SetControlTextCallback(SetControlText);
                this.Invoke(d, new object[] { ctrl, msg });
            }
            else
            {
                ctrl.Text = msg;
            }            
        }

        /// <summary>
        /// Fires when the selected channel changes
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void    _myChannels_TextChanged(object sender, EventArgs e)
        {
            int channel;
            // Ignores text that is not a number from 1 to the sensor count; valid text 3 selects
            // _chIdx 2.
            if(!int.TryParse(_myChannels.Text, out channel) || channel < 1 ||
               channel > _myLogger.getConfiguration().SensorList.Count)
                return;

            _chIdx = channel-1;
            // The panel title follows the selected sensor's name.
            this.Text = "Monitoring: " + _myLogger.getConfiguration().SensorList[_chIdx].Name;

            // Redraws from the last array so the new channel appears at once; before any data has
            // arrived nothing is drawn.
            if(null != _lastArray)
                this.UpdateValues(_lastArray);
        }

        /// <summary>
        /// Fires when the READ NOW button is clicked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _readNow_Click(object sender, EventArgs e)
        {
            // Each click starts a new thread running DoReadNow; _commandThread keeps only the most
            // recent one.
            _commandThread = new System.Threading.Thread(new System.Threading.ThreadStart(DoReadNow));
            _commandThread.Start();
        }

        /// <summary>
        /// Fires when the MONITOR OFF button is clicked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _monitorOff_Click(object sender, EventArgs e)
        {
            Utils.Sleep(10);

            EventArgs ea = new EventArgs();
            // The wait cursor is set only when a handler is subscribed; this class never resets
            // it.
            if (null != _monitorClosing)
            {
                Cursor.Current = Cursors.WaitCursor;
                _monitorClosing(this, ea);
            }
        }

        /// <summary>
        /// Updates the displayed values using the specified data array
        /// </summary>
        /// <param name="da"></param>
        public void     UpdateValues(Caltetix.Model.Array.DataArray da)
        {
            // The flag is checked and set under the lock so two callers cannot both see it false;
            // the later caller returns without drawing.
            lock(_updateMutex)
            {
                if(_updatingVals) return;

                _updatingVals        = true;
            }
            // The mutex is held for the whole update and released after the try/catch, so a
            // failing array still frees it and clears the flag.
            _updateMutex.WaitOne();
            try
            {
                string  txt 	= "";
                string  yearStr = "";
                string  dayStr  = "";
                string  sensVal = "";
                string  tempVal = "";
                // The unit suffix follows the logger's Fahrenheit setting; values are shown as
                // received, with no conversion here.
                string  temperatureUnits = this._myLogger.isConversionToFahrenheitEnabled() ? " F" : " C";

                // Array layout used here: all sensor readings start at the base index, and all
                // temperatures follow after _sensorCount slots. With base b, 4 channels and _chIdx
                // 1, the reading is at b+1 and the temperature at b+5.
                int     sensLocation    = Caltetix.Model.Array.DataArray.getArrayIndexForSensorReading() + _chIdx;
                int     tempLocation    = Caltetix.Model.Array.DataArray.getArrayIndexForSensorReading() +
                                _sensorCount + _chIdx;

                //              update the sensor reading
                SetControlText(  _sensorReading,ConvertCulture(da.getValueAt(sensLocation), "###0.0###"));
                //              sensor temperature reading
                tempVal = string.Format("{0}{1}", ConvertCulture(da.getValueAt(tempLocation), "##0.0#"),
                    temperatureUnits);
                SetControlText(_temperature, tempVal);
                //              battery voltage
                sensVal = string.Format("{0} V", ConvertCulture(da.getValueAt(
                    Caltetix.Model.Array.DataArray.getArrayIndexForBatteryVoltage()), "#0.0#"));
                SetControlText(_batteryVolts, sensVal);
                //              date
                yearStr = da.Date.Substring(0, 4);
                dayStr  = da.Date.Substring(4);
                DateTime dt      = new DateTime(int.Parse(yearStr), 1, 1);
                         dt      = dt.AddDays(int.Parse(dayStr) - 1);

				// The date uses the current culture's short pattern, and the time string is
				// appended unchanged.
				txt = string.Format("{0} {1}", dt.ToString(CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern),  
                                               da.Time);
                SetControlText(_dateAndTime, txt);
                //              logger temperature reading
                tempVal = ConvertCulture(da.getValueAt(
                    Caltetix.Model.Array.DataArray.getArrayIndexForLoggerTemperature()), "##0.0#");
                tempVal = string.Format("{0}{1}", tempVal, temperatureUnits);
                SetControlText(_loggerTemp, tempVal);
                // reset the last array received
                _lastArray = da;
            }
            catch(Exception ex)
            {
                // Failures are only logged at debug level. Fields already written keep their new
                // text, later ones keep their previous values, and _lastArray is left unchanged.
                Program.Log.Debug("Exception while updating Monitor Controls: " + ex.Message);
            }
            _updateMutex.ReleaseMutex();
            _updatingVals   = false;
        }

        /// <summary>
        /// Close button click event
        /// </summary>
        public event ButtonClickEvent   MonitorClosingEvent
        {
            // Synchronized accessors lock on the instance while adding or removing handlers, so
            // subscriptions from different threads do not overwrite each other.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { _monitorClosing += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { _monitorClosing -= value; }
        }

        /// <summary>
        /// Empty; all controls are built in InitControls.
        /// </summary>
        private void InitializeComponent()
        {
        }
    }
}
