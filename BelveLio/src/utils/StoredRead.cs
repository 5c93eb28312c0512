/*
 * Holds one stored sensor reading as read-only values. Each constructor fills one group of fields:
 * either the timestamp, vibration, thermal, raw-read and sensor-name fields, or the level and A/B
 * fields. Any field a constructor skips keeps its default of "" or "0" (or 0 and null for the
 * timestamp and raw reads). DataViewer reads the string properties by name through reflection.
 */
using System;

namespace BelveLio.utils
{
    public class StoredRead
    {
        /// <summary>
        /// Timestamp in DateTime ticks; the 0 left by the level constructor yields the minimum
        /// DateTime.
        /// </summary>
        private long _dateTime = 0;
        private double[] _rawReads = null;

        private string _vibOut = "";
        private string _thermOut = "";

        private string _level = "0";
        private string _aPlus = "0";
        private string _aMinus = "0";
        private string _bPlus = "0";
        private string _bMinus = "0";

        private string _sensorName = "";

        // for MD-485
        public StoredRead(long dateTime, string vwOut, string thermOut)
        {
            _dateTime = dateTime;
            _vibOut = vwOut;
            _thermOut = thermOut;
        }

        public StoredRead(long dateTime, string vwOut, string thermOut, string sensorName):this(dateTime, vwOut, thermOut)
        {
            _sensorName = sensorName;
        }

        public StoredRead(long dateTime, double[] rawReads, string vwOut, string thermOut, string sensorName)
            : this(dateTime, rawReads, thermOut)
        {
            // The chain first sets VibOut to "" through the raw-reads constructor, then this line
            // overwrites it.
            _vibOut = vwOut;
            _sensorName = sensorName;
        }

        public StoredRead(long dateTime, double[] rawReads, string thermOut)
            : this(dateTime, "", thermOut)
        {
            _rawReads = rawReads;
        }

        public StoredRead(string level, string aPlus, string aMinus, string bPlus, string bMinus)
        {
            _level = level;
            _aPlus = aPlus;
            _aMinus = aMinus;
            _bPlus = bPlus;
            _bMinus = bMinus;

        }

        public string DateStored
        {
            get
            {
                DateTime dt = new DateTime(_dateTime);
                // In this custom format, '/' and ':' are replaced by the current culture's date
                // and time separators.
                return dt.ToString("MM/dd/yyyy HH:mm:ss");
            }
        }

        public string VibOut
        {
            get { return _vibOut; }
        }

        public string ThermOut
        {
            get { return _thermOut; }
        }

        public DateTime DateAndTime
        {
            get { return new DateTime(_dateTime); }
        }

        public double[] RawReads
        {
            // Returns the stored array itself, which is null unless a raw-reads constructor was
            // used.
            get { return _rawReads; }
        }

        public string SensorName
        {
            get { return _sensorName; }
        }

        public string Level
        {
            get { return _level; }
        }

        public string Aminus
        {
            get { return _aMinus; }
        }

        public string Aplus
        {
            get { return _aPlus; }
        }

        public string Bminus
        {
            get { return _bMinus; }
        }

        public string Bplus
        {
            get { return _bPlus; }
        }
    }
}
