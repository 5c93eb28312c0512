// Stand-in for the firmware of a vibrating-wire datalogger (models LC1, LC2, LC2x4, LC2x16,
// LC3) as the program talks to it over the serial line: the command set, the replies the
// program parses, and the logger's own state (clock, ID, logging and monitor flags, scan and
// log intervals, stored arrays with the MS/OP/UP pointers, gauge settings per channel, date
// and time formats, memory wrap, readings total, network address). Readings are computed
// from the time they are taken and the channel; each stored array keeps its values.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Threading;

namespace DataloggerStandIn
{
    public enum Model { LC1, LC2, LC2x4, LC2x16, LC3 }

    /// <summary>
    /// One channel's conversion: gauge code, linear (zero reading, gauge factor, offset) or
    /// polynomial (A·1e6, B·1e3, C as sent).
    /// </summary>
    public class Gauge
    {
        public int Code = 1;
        public bool Linear = true;
        public double ZR = 0, GF = 1, GO = 0;
        public double PA = 0, PB = 1000, PC = 0;

        public double Convert(double raw)
        {
            if (Linear)
                return (raw - ZR) * GF + GO;
            return PA * 1e-6 * raw * raw + PB * 1e-3 * raw + PC;
        }
    }

    public class Reading
    {
        public DateTime Time;
        public double Battery;
        public double LoggerTemp;
        public double[] Values;
        public double[] Temps;
        public int Number;
    }

    public class Datalogger
    {
        // "DF<code>"/"TF<code>" and the names in "Date format is ..."/"Time format is ...",
        // indexed by code: the same as JallaNixWorkspace's Conversions/DateFormat and TimeFormat.
        static readonly string[] DATE_FORMATS = { "YYYY,DDD", "YYYY,MM,DD" };
        static readonly string[] TIME_FORMATS = { "HHMM,SS", "HH,MM,SS" };
        const string BANNER = "Hello. Press ? for Help.";

        readonly Model _model;
        readonly int _channels;
        readonly object _state = new object();
        Link _link;
        bool _echo;

        // clock: the logger's time is the computer's time plus this offset (set by CS)
        TimeSpan _clockOffset = TimeSpan.Zero;
        string _id;
        bool _asleep = true;
        bool _logging;
        bool _monitor;
        int _scanInterval;
        bool _logIntervalsOn;
        readonly int[] _ivLength = new int[6];
        readonly int[] _ivIterations = new int[6];
        int _ivIndex, _ivDone;
        DateTime _nextScan;                 // computer time of the next reading while logging
        DateTime? _startAt, _stopAt;        // logger time (ST<HH:MM>, SP<HH:MM>)
        string _startText, _stopText;
        readonly Gauge[] _gauges;
        bool _linearConversion = true;      // LC / PC (single-channel models)
        int _dateFormat, _timeFormat;
        bool _arrayNumbers = true;
        bool _wrap;
        int _capacity = 16000;
        bool _networkOn;
        int _networkAddress = 1;
        bool _awaitingYes;
        long _readingsTaken;
        // memory: slot i holds the array at position i+1
        readonly List<Reading> _memory = new List<Reading>();
        int _op = 1, _up = 1;
        bool _wrapped;
        readonly Queue<string> _monitorLines = new Queue<string>();
        volatile bool _busy;

        public Datalogger(Model model, string id, int scanInterval)
        {
            _model = model;
            _channels = model == Model.LC2x4 ? 4 : model == Model.LC2x16 ? 16 : model == Model.LC3 ? 2 : 1;
            _gauges = new Gauge[_channels];
            for (int i = 0; i < _channels; i++)
                _gauges[i] = new Gauge();
            // the LC3 reads a biaxial MEMS sensor: gauge 80, A-axis on channel A, B-axis on B
            if (model == Model.LC3)
                _gauges[0].Code = _gauges[1].Code = 80;
            _scanInterval = Math.Max(1, scanInterval);
            _id = id ?? "LC" + Clock.ToString("MMddHHmmss", CultureInfo.InvariantCulture);
        }

        public static Model ParseModel(string name)
        {
            foreach (Model m in Enum.GetValues(typeof(Model)))
                if (string.Equals(m.ToString(), name.Replace("-", ""), StringComparison.OrdinalIgnoreCase))
                    return m;
            throw new ArgumentException("unknown model " + name + " (LC1, LC2, LC2x4, LC2x16, LC3)");
        }

        public string ModelName { get { return _model.ToString(); } }
        public string Id { get { return _id; } }

        bool SingleChannel { get { return _model == Model.LC1 || _model == Model.LC2; } }
        DateTime Clock { get { return DateTime.Now + _clockOffset; } }

        public void Start(Link link, bool echo, int arrays)
        {
            _link = link;
            _echo = echo;
            lock (_state)
            {
                // arrays already in memory, as if logged at the scan interval up to now
                DateTime now = Clock;
                for (int i = arrays; i >= 1; i--)
                    Store(TakeReading(now.AddSeconds(-(double)i * _scanInterval)));
            }
            Thread scan = new Thread(ScanLoop);
            scan.IsBackground = true;
            scan.Start();
        }

        // ---------------------------------------------------------------- readings

        Reading TakeReading(DateTime time)
        {
            double day = 2 * Math.PI * time.TimeOfDay.TotalSeconds / 86400.0;
            Reading r = new Reading();
            r.Time = time;
            // Battery voltage here is not measured, as a real logger's is: it starts at 3.30 V and
            // drops 0.00002 V for each reading taken, so after 10000 readings it shows 3.10 V, and
            // it never goes below 2.6 V. The logger temperature on the next line is not measured
            // either: it follows a daily sine of 21 ± 2 °C, lowest at midnight and highest at
            // noon.
            r.Battery = Math.Max(2.6, 3.30 - 0.00002 * _readingsTaken);
            r.LoggerTemp = 21.0 + 2.0 * Math.Sin(day - Math.PI / 2);
            r.Values = new double[_channels];
            r.Temps = new double[_channels];
            for (int ch = 0; ch < _channels; ch++)
            {
                double raw = 2500.0 + 250.0 * ch + 40.0 * Math.Sin(day + ch) + 0.5 * (time.DayOfYear % 7);
                r.Values[ch] = _gauges[ch].Convert(raw);
                r.Temps[ch] = 18.0 + 0.5 * ch + 3.0 * Math.Sin(day - Math.PI / 2);
            }
            _readingsTaken++;
            return r;
        }

        /// <summary>
        /// Stores at OP. A full memory wraps to position 1 when wrap is on; otherwise logging stops.
        /// </summary>
        bool Store(Reading r)
        {
            if (_op > _capacity)
            {
                if (!_wrap)
                {
                    _logging = false;
                    _link.Log("memory full, logging stopped");
                    return false;
                }
                _op = 1;
                _wrapped = true;
            }
            r.Number = _op;
            if (_op <= _memory.Count)
                _memory[_op - 1] = r;
            else
                _memory.Add(r);
            _op++;
            return true;
        }

        int NextDelay()
        {
            if (_logIntervalsOn)
            {
                List<int> usable = new List<int>();
                for (int i = 0; i < 6; i++)
                    if (_ivLength[i] > 0 && _ivIterations[i] > 0)
                        usable.Add(i);
                if (usable.Count > 0)
                {
                    int k = usable[Math.Min(_ivIndex, usable.Count - 1)];
                    if (++_ivDone >= _ivIterations[k] && _ivIndex < usable.Count - 1)
                    {
                        _ivIndex++;
                        _ivDone = 0;
                    }
                    return _ivLength[k];
                }
            }
            return _scanInterval;
        }

        void StartLogging()
        {
            _logging = true;
            _startAt = null;
            _ivIndex = 0;
            _ivDone = 0;
            LogReading();
        }

        void LogReading()
        {
            Reading r = TakeReading(Clock);
            _nextScan = DateTime.Now.AddSeconds(NextDelay());
            if (Store(r) && _monitor)
                _monitorLines.Enqueue(FormatArray(r, true));
        }

        void ScanLoop()
        {
            while (true)
            {
                Thread.Sleep(100);
                lock (_state)
                {
                    DateTime clock = Clock;
                    if (_startAt.HasValue && clock >= _startAt.Value)
                    {
                        _link.Log("start time reached");
                        StartLogging();
                    }
                    else if (_logging && DateTime.Now >= _nextScan)
                        LogReading();
                    if (_stopAt.HasValue && clock >= _stopAt.Value)
                    {
                        _link.Log("stop time reached");
                        _logging = false;
                        _stopAt = null;
                    }
                    if (!_monitor)
                        _monitorLines.Clear();
                }
                // monitor output only on a quiet line, never inside a command or its reply
                while (_monitorLines.Count > 0 && !_busy && !_link.InputPending && _link.QuietSeconds > 0.3)
                {
                    lock (_link.Lock)
                    {
                        if (_busy || _link.InputPending)
                            break;
                        string line;
                        lock (_state)
                        {
                            if (_monitorLines.Count == 0)
                                break;
                            line = _monitorLines.Dequeue();
                        }
                        _link.Write(line + "\r\n");
                    }
                }
            }
        }

        // ---------------------------------------------------------------- formatting

        static string F(double v, string format)
        {
            return v.ToString(format, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// [ID,]date,time,battery,loggerTemp,reading×N,temperature×N[,arrayNumber]
        /// </summary>
        string FormatArray(Reading r, bool withNumber)
        {
            StringBuilder sb = new StringBuilder();
            if (_id.Length > 0)
                sb.Append(_id).Append(',');
            DateTime t = r.Time;
            sb.Append(t.Year).Append(',');
            if (_dateFormat == 0)
                sb.Append(t.DayOfYear).Append(',');
            else
                sb.Append(t.Month).Append(',').Append(t.Day).Append(',');
            if (_timeFormat == 0)
                sb.Append(t.ToString("HHmm", CultureInfo.InvariantCulture)).Append(',');
            else
                sb.Append(t.ToString("HH", CultureInfo.InvariantCulture)).Append(',')
                  .Append(t.ToString("mm", CultureInfo.InvariantCulture)).Append(',');
            sb.Append(t.Second).Append(',');
            sb.Append(F(r.Battery, "0.00")).Append(',').Append(F(r.LoggerTemp, "0.0"));
            foreach (double v in r.Values)
                sb.Append(',').Append(F(v, "0.000"));
            foreach (double v in r.Temps)
                sb.Append(',').Append(F(v, "0.0"));
            if (withNumber && _arrayNumbers)
                sb.Append(',').Append(r.Number);
            return sb.ToString();
        }

        string Pointers()
        {
            return "MS:" + _memory.Count + " OP:" + _op + " UP:" + _up;
        }

        string LoggingStatus(string stoppedText)
        {
            if (_logging)
                return "Logging started.";
            if (_startAt.HasValue)
                return "Logging will start at: " + _startText;
            return stoppedText;
        }

        static string G6(double v)
        {
            return v.ToString("0.0#####", CultureInfo.InvariantCulture);
        }

        string GaugeLine(int ch)
        {
            Gauge g = _gauges[ch];
            string head;
            if (_model == Model.LC3)
                head = "GT:" + g.Code + (ch == 0 ? "A" : "B");
            else if (SingleChannel)
                head = "GT:" + g.Code;
            else
                head = "CH:" + (ch + 1) + " GT:" + g.Code;
            if (g.Linear)
                return head + " ZR:" + G6(g.ZR) + " GF:" + G6(g.GF) + " GO:" + G6(g.GO);
            return head + " PA:" + G6(g.PA) + " PB:" + G6(g.PB) + " PC:" + G6(g.PC);
        }

        /// <summary>
        /// Multi-channel models answer a channel's gauge with two lines, one for a disabled
        /// channel (gauge code 0).
        /// </summary>
        void MultiGaugeLines(int ch, List<string> reply)
        {
            Gauge g = _gauges[ch];
            if (g.Code == 0)
            {
                reply.Add("CH:" + (ch + 1) + " GT:0 disabled.");
                return;
            }
            reply.Add("CH:" + (ch + 1) + " GT:" + g.Code + (g.Linear ? " linear" : " polynomial"));
            if (g.Linear)
                reply.Add("ZR:" + G6(g.ZR) + " GF:" + G6(g.GF) + " GO:" + G6(g.GO));
            else
                reply.Add("PA:" + G6(g.PA) + " PB:" + G6(g.PB) + " PC:" + G6(g.PC));
        }

        // ---------------------------------------------------------------- commands

        /// <summary>
        /// One command line (without its CR). The reply goes out as echo, CRLF lines and the
        /// "*" prompt in one write; a download (D n, n > 1) is paced as a real logger's.
        /// </summary>
        public void Handle(string line)
        {
            _busy = true;
            try
            {
                _link.Log("<< " + line);
                if (line.Length == 0)
                {
                    bool asleep;
                    lock (_state)
                    {
                        asleep = _asleep;
                        _asleep = false;
                    }
                    _link.Write(asleep ? BANNER + "\r\n*" : "\r\n*");
                    return;
                }

                List<string> reply = new List<string>();
                string prompt = "*";
                List<string> rows = null;
                lock (_state)
                {
                    _asleep = false;
                    if (_awaitingYes)
                    {
                        _awaitingYes = false;
                        if (line.Trim().ToUpperInvariant() == "Y")
                        {
                            ClearMemory();
                            reply.Add("Memory cleared.");
                        }
                        else
                            reply.Add("Memory not cleared.");
                    }
                    else if (line.Trim() == "R" || line.Trim() == "r")
                    {
                        _awaitingYes = true;
                        prompt = "";
                        reply = null;
                    }
                    else
                        rows = Execute(line.Trim(), reply);
                }

                StringBuilder sb = new StringBuilder();
                if (_echo)
                    sb.Append(line).Append("\r\n");
                if (reply == null)
                {
                    // the reset question has no line end; the answer comes without a wake-up
                    _link.Write(sb.Append("Are you sure(Y/N)?").ToString());
                    return;
                }
                if (rows != null)
                {
                    // download: the program switches to collection mode after sending D<n>
                    if (sb.Length > 0)
                        _link.Write(sb.ToString());
                    Thread.Sleep(600);
                    foreach (string row in rows)
                        _link.Write(row + "\r\n");
                    Thread.Sleep(1200);
                    _link.Write(prompt);
                    return;
                }
                foreach (string l in reply)
                    sb.Append(l).Append("\r\n");
                _link.Write(sb.Append(prompt).ToString());
            }
            finally
            {
                _link.Touch();
                _busy = false;
            }
        }

        void ClearMemory()
        {
            _memory.Clear();
            _op = 1;
            _up = 1;
            _wrapped = false;
        }

        static bool TryInt(string s, out int value)
        {
            return int.TryParse(s.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out value);
        }

        static bool TryDouble(string s, out double value)
        {
            return double.TryParse(s.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out value);
        }

        /// <summary>
        /// Next logger time at HH:MM (today or tomorrow); null if the text is no such time.
        /// </summary>
        DateTime? TimeOfDay(string text)
        {
            string[] parts = text.Trim().Split(':');
            int h, m;
            if (parts.Length != 2 || !TryInt(parts[0], out h) || !TryInt(parts[1], out m) || h > 24 || m > 59)
                return null;
            DateTime clock = Clock;
            DateTime at = clock.Date.AddHours(h).AddMinutes(m);
            if (at <= clock)
                at = at.AddDays(1);
            return at;
        }

        /// <summary>
        /// Runs a non-empty command; fills the reply lines, or returns the rows of a download.
        /// </summary>
        List<string> Execute(string line, List<string> reply)
        {
            string cmd = line.ToUpperInvariant();
            string arg;
            int n;

            switch (cmd)
            {
                case "?":
                    reply.Add("Commands: S SV ID ST SP N M ME MD MS P Pn Dn X G C CS DF TF SC L LC PC LE LD WF NE ND NA RT R E" + (_model == Model.LC1 ? " Bn" : ""));
                    return null;
                case "SV":
                    reply.Add("Software version: " + (SingleChannel ? "5.2" : _model == Model.LC3 ? "1.0" : "3.1"));
                    return null;
                case "ID":
                    reply.Add("Datalogger ID:" + _id);
                    return null;
                case "S":
                    StatusLines(reply);
                    return null;
                case "SS":
                    reply.Add("Battery: " + F(Math.Max(2.6, 3.30 - 0.00002 * _readingsTaken), "0.00") + " V  Temperature: "
                        + F(TakeReadingNoCount().LoggerTemp, "0.0") + " C  Readings taken: " + _readingsTaken);
                    return null;
                case "ST":
                    if (_logging)
                        reply.Add("Logging already started!");
                    else
                    {
                        StartLogging();
                        reply.Add("Logging started.");
                    }
                    return null;
                case "SP":
                    _logging = false;
                    _startAt = null;
                    reply.Add("Logging stopped.");
                    return null;
                case "N":
                    if (_logging)
                        reply.Add("Next time to read: " + (Clock + (_nextScan - DateTime.Now)).ToString("HH:mm:ss", CultureInfo.InvariantCulture));
                    else if (_startAt.HasValue)
                        reply.Add("Next time to read: " + _startAt.Value.ToString("HH:mm:ss", CultureInfo.InvariantCulture));
                    else
                        reply.Add("Logging stopped.");
                    return null;
                case "M":
                    reply.Add(_monitor ? "Monitor mode enabled." : "Monitor mode disabled.");
                    return null;
                case "ME":
                    reply.Add(_monitor ? "Monitor mode already enabled!" : "Monitor mode enabled.");
                    _monitor = true;
                    return null;
                case "MD":
                    reply.Add(_monitor ? "Monitor mode disabled." : "Monitor mode already disabled!");
                    _monitor = false;
                    return null;
                case "MS":
                    reply.Add(_capacity + " readings maximum");
                    reply.Add(Pointers());
                    reply.Add(_wrap ? "Memory wrap enabled." : "Memory wrap disabled.");
                    return null;
                case "P":
                    reply.Add(Pointers());
                    return null;
                case "X":
                    reply.Add(FormatArray(TakeReadingNoCount(), false));
                    return null;
                case "G":
                    for (int ch = 0; ch < _channels; ch++)
                    {
                        if (SingleChannel || _model == Model.LC3)
                            reply.Add(GaugeLine(ch));
                        else
                            MultiGaugeLines(ch, reply);
                    }
                    return null;
                case "C":
                    reply.Add(Clock.ToString("MM/dd/yy HH:mm:ss", CultureInfo.InvariantCulture));
                    return null;
                case "DF":
                    reply.Add("Date format is " + DATE_FORMATS[_dateFormat] + ".");
                    return null;
                case "TF":
                    reply.Add("Time format is " + TIME_FORMATS[_timeFormat] + ".");
                    return null;
                case "LC":
                case "PC":
                    if (!SingleChannel)
                        break;
                    _linearConversion = cmd == "LC";
                    _gauges[0].Linear = _linearConversion;
                    reply.Add(_linearConversion ? "Linear conversion selected." : "Polynomial conversion selected.");
                    return null;
                case "LE":
                case "LD":
                    _logIntervalsOn = cmd == "LE";
                    reply.Add(_logIntervalsOn ? "Log intervals enabled." : "Log intervals disabled.");
                    return null;
                case "L":
                    for (int i = 0; i < 6; i++)
                        reply.Add(IntervalLine(i));
                    return null;
                case "WF":
                    reply.Add(WrapLine());
                    return null;
                case "NE":
                case "ND":
                    _networkOn = cmd == "NE";
                    reply.Add(_networkOn ? "Network recognition enabled." : "Network recognition disabled.");
                    return null;
                case "NS":
                    reply.Add(_networkOn ? "Network recognition enabled." : "Network recognition disabled.");
                    return null;
                case "NA":
                    reply.Add("Network address: " + _networkAddress);
                    return null;
                case "RT":
                    reply.Add(_capacity + " readings maximum");
                    return null;
                case "E":
                    _asleep = true;
                    reply.Add("Entering sleep mode.");
                    return null;
            }

            if (cmd.StartsWith("SS") && TryInt(cmd.Substring(2), out n))
            {
                _arrayNumbers = n == 0;
                reply.Add(_arrayNumbers ? "Array number display enabled." : "Array number display disabled.");
                return null;
            }
            if (cmd.StartsWith("SC") && TryInt(cmd.Substring(2), out n) && n > 0)
            {
                _scanInterval = n;
                if (_logging && !_logIntervalsOn)
                    _nextScan = DateTime.Now.AddSeconds(n);
                reply.Add("Scan interval: " + n + " seconds.");
                return null;
            }
            if (cmd.StartsWith("ST") && TimeOfDay(cmd.Substring(2)).HasValue)
            {
                _startText = cmd.Substring(2).Trim();
                _startAt = TimeOfDay(_startText);
                reply.Add("Logging will start at: " + _startText);
                return null;
            }
            if (cmd.StartsWith("SP") && TimeOfDay(cmd.Substring(2)).HasValue)
            {
                _stopText = cmd.Substring(2).Trim();
                _stopAt = TimeOfDay(_stopText);
                reply.Add("Logging will stop at: " + _stopText);
                return null;
            }
            if (cmd.StartsWith("ID"))
            {
                _id = line.Substring(2).Trim();
                reply.Add("Datalogger ID:" + _id);
                return null;
            }
            if (cmd.StartsWith("DF") && TryInt(cmd.Substring(2), out n) && n >= 0 && n < DATE_FORMATS.Length)
            {
                _dateFormat = n;
                reply.Add("Date format is " + DATE_FORMATS[n] + ".");
                return null;
            }
            if (cmd.StartsWith("TF") && TryInt(cmd.Substring(2), out n) && n >= 0 && n < TIME_FORMATS.Length)
            {
                _timeFormat = n;
                reply.Add("Time format is " + TIME_FORMATS[n] + ".");
                return null;
            }
            if (cmd.StartsWith("CS"))
            {
                DateTime set;
                if (DateTime.TryParseExact(cmd.Substring(2).Trim(), "MM/dd/yy/HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out set))
                {
                    _clockOffset = set - DateTime.Now;
                    reply.Add("Clock set.");
                }
                else
                    reply.Add("Invalid clock setting.");
                return null;
            }
            if (cmd.StartsWith("RT") && TryInt(cmd.Substring(2), out n) && n > 0)
            {
                _capacity = n * 1000;
                if (_memory.Count > _capacity)
                    ClearMemory();
                reply.Add(_capacity + " readings maximum");
                return null;
            }
            if (cmd.StartsWith("WF") && TryInt(cmd.Substring(2), out n))
            {
                _wrap = n != 0;
                reply.Add(WrapLine());
                return null;
            }
            if (cmd.StartsWith("NA") && TryInt(cmd.Substring(2), out n))
            {
                _networkAddress = n;
                reply.Add("Network address: " + n);
                return null;
            }
            if (cmd.StartsWith("L") && cmd.Contains("/"))
            {
                string[] p = cmd.Substring(1).Split('/');
                int i, len, iter;
                if (p.Length == 3 && TryInt(p[0], out i) && i >= 1 && i <= 6 && TryInt(p[1], out len) && TryInt(p[2], out iter))
                {
                    _ivLength[i - 1] = len;
                    _ivIterations[i - 1] = iter;
                    reply.Add(IntervalLine(i - 1));
                    return null;
                }
            }
            if (cmd.StartsWith("P") && TryInt(cmd.Substring(1), out n))
            {
                int last = _wrapped ? _capacity : _memory.Count + 1;
                _up = Math.Max(1, Math.Min(n, last));
                reply.Add(Pointers());
                return null;
            }
            if (cmd.StartsWith("B") && _model == Model.LC1 && TryInt(cmd.Substring(1), out n) && n >= 0)
            {
                _up = Math.Max(1, _up - n);
                reply.Add(Pointers());
                return null;
            }
            if (cmd.StartsWith("D") && TryInt(cmd.Substring(1), out n) && n > 0)
            {
                List<string> rows = new List<string>();
                foreach (Reading r in Walk(n))
                    rows.Add(FormatArray(r, true));
                if (rows.Count == 0)
                    rows.Add("There are no arrays to display.");
                else
                    rows.Add(Pointers());
                if (n > 1)
                    return rows;
                reply.AddRange(rows);
                return null;
            }
            if (cmd.StartsWith("G") && cmd.Length > 1 && SetGauge(cmd.Substring(1), reply))
                return null;

            reply.Add("Unknown command.");
            return null;
        }

        Reading TakeReadingNoCount()
        {
            Reading r = TakeReading(Clock);
            _readingsTaken--;
            return r;
        }

        string WrapLine()
        {
            return _wrap ? "Logging will not stop when memory is full." : "Logging will stop when memory is full.";
        }

        string IntervalLine(int i)
        {
            return "Interval #" + (i + 1) + " Length: " + _ivLength[i] + " Iterations: " + _ivIterations[i];
        }

        /// <summary>
        /// Up to n arrays from UP, stopping after the newest; UP moves past them.
        /// </summary>
        List<Reading> Walk(int n)
        {
            List<Reading> list = new List<Reading>();
            int count = _memory.Count;
            if (count == 0)
                return list;
            int newest = _op - 1 < 1 ? count : _op - 1;
            int p = _up;
            while (list.Count < n)
            {
                if (p > count)
                {
                    if (!_wrapped)
                        break;
                    p = 1;
                }
                list.Add(_memory[p - 1]);
                bool last = p == newest;
                p++;
                if (last)
                    break;
            }
            _up = p;
            return list;
        }

        void StatusLines(List<string> reply)
        {
            string scan = "Scan interval: " + _scanInterval + " seconds.";
            string stamp = "Date/time: " + Clock.ToString("yyyy/", CultureInfo.InvariantCulture) + Clock.DayOfYear.ToString("000")
                + Clock.ToString(" HH:mm:ss", CultureInfo.InvariantCulture);
            string intervals = _logIntervalsOn ? "Log intervals enabled." : "Log intervals disabled.";
            string monitor = _monitor ? "Monitor mode enabled." : "Monitor mode disabled.";
            reply.Add(Pointers());
            if (_model == Model.LC3)
            {
                reply.Add(scan);
                reply.Add(LoggingStatus("Logging Stopped."));
                reply.Add(intervals);
                reply.Add(monitor);
                reply.Add(stamp);
                return;
            }
            if (SingleChannel)
                reply.Add(stamp);
            else
                reply.Add(_model == Model.LC2x16 ? "16 Channel Multiplexer." : "4 Channel Multiplexer.");
            reply.Add(scan);
            reply.Add(LoggingStatus("Logging Stopped."));
            reply.Add(intervals);
            reply.Add(monitor);
        }

        /// <summary>
        /// G commands that set a gauge:
        /// LC1/LC2  G&lt;code&gt;/v1/v2/v3 (linear or polynomial as selected by LC/PC);
        /// LC2x4/LC2x16  G&lt;ch&gt;/L|P/&lt;code&gt;/v1/v2/v3 (code 0 disables the channel);
        /// LC3  G&lt;gauge&gt;A|B/L|P/v1/v2/v3 (A is channel 1, B channel 2).
        /// </summary>
        bool SetGauge(string text, List<string> reply)
        {
            string[] p = text.Split('/');
            double v1, v2, v3;
            int code, ch;
            Gauge g;
            if (SingleChannel)
            {
                if (p.Length != 4 || !TryInt(p[0], out code) || !TryDouble(p[1], out v1) || !TryDouble(p[2], out v2) || !TryDouble(p[3], out v3))
                    return false;
                g = _gauges[0];
                g.Code = code;
                g.Linear = _linearConversion;
                SetValues(g, v1, v2, v3);
                reply.Add(GaugeLine(0));
                return true;
            }
            if (p.Length != (_model == Model.LC3 ? 5 : 6) || (p[1] != "L" && p[1] != "P"))
                return false;
            int values = _model == Model.LC3 ? 2 : 3;
            if (!TryDouble(p[values], out v1) || !TryDouble(p[values + 1], out v2) || !TryDouble(p[values + 2], out v3))
                return false;
            if (_model == Model.LC3)
            {
                string gt = p[0];
                if (gt.Length < 2 || (!gt.EndsWith("A") && !gt.EndsWith("B")) || !TryInt(gt.Substring(0, gt.Length - 1), out code))
                    return false;
                ch = gt.EndsWith("A") ? 0 : 1;
            }
            else
            {
                if (!TryInt(p[0], out ch) || ch < 1 || ch > _channels || !TryInt(p[2], out code))
                    return false;
                ch--;
            }
            g = _gauges[ch];
            g.Code = code;
            g.Linear = p[1] == "L";
            SetValues(g, v1, v2, v3);
            if (_model == Model.LC3)
                reply.Add(GaugeLine(ch));
            else
                MultiGaugeLines(ch, reply);
            return true;
        }

        static void SetValues(Gauge g, double v1, double v2, double v3)
        {
            if (g.Linear)
            {
                g.ZR = v1;
                g.GF = v2;
                g.GO = v3;
            }
            else
            {
                g.PA = v1;
                g.PB = v2;
                g.PC = v3;
            }
        }
    }
}
