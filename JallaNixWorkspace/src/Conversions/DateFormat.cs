using System;
using System.Globalization;

namespace JallaNix.Workspace.Conversions
{
    /// <summary>
    /// Date formats of the datalogger (DF command) and of the output, and a formatter for the
    /// stored dates: julian "yyyyDDD" or gregorian "yyyyMMdd", with an optional "HH:mm:ss" time.
    /// </summary>
    public class DateFormat
    {
        /// <summary>
        /// Stored by name in the datalogger configuration. The first two are the logger's own
        /// formats; DATE_FORMAT_JULIAN is also the storage format of the data files.
        /// </summary>
        public enum Type
        {
            DATE_FORMAT_JULIAN = 0,
            DATE_FORMAT_MMDD = 1,
            EUR_STYLE = 2,
            YEAR_DASH_MONTH_DASH_DAY = 3,
            YEAR_SEPARATOR_MONTH_SEPARATOR_DAY = 4,
            YEAR_DASH_JULIAN = 5,
            YEAR_RELATIVE_AT_24_HRS = 6,
            SHORT_YEAR_SLASH_DAY_YEAR = 7,
            NOT_SET = 8,
            INVALID = 9
        }

        /// <summary>
        /// Names the logger gives its formats in "Date format is ...", indexed by the code.
        /// </summary>
        private static string[] _loggerNames = { "YYYY,DDD", "YYYY,MM,DD" };

        private static readonly DateTime ORDINAL_BASE = new DateTime(1899, 12, 30);

        private DateTime _date;
        private bool _isValid;

        public DateFormat(string calendar, string date)
            : this(calendar, date, null)
        {
        }

        /// <summary>
        /// Never throws: a date that does not parse makes Format and GetDayOfYear throw ParseException.
        /// </summary>
        public DateFormat(string calendar, string date, string time)
        {
            int year = 0, day = 0;
            if (date == null)
            {
                _isValid = false;
            }
            else if (calendar == "julian")
            {
                _isValid = date.Length > 4
                    && int.TryParse(date.Substring(0, 4), NumberStyles.None, CultureInfo.InvariantCulture, out year)
                    && int.TryParse(date.Substring(4), NumberStyles.None, CultureInfo.InvariantCulture, out day)
                    && year >= 1 && day >= 1 && day <= (DateTime.IsLeapYear(year) ? 366 : 365);
                if (_isValid)
                    _date = new DateTime(year, 1, 1).AddDays(day - 1);
            }
            else
            {
                _isValid = DateTime.TryParseExact(date, "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out _date);
            }

            DateTime timeOfDay;
            if (_isValid && time != null
                && DateTime.TryParseExact(time, new string[] { "HH:mm:ss", "HH:mm", "HHmm" }, CultureInfo.InvariantCulture, DateTimeStyles.None, out timeOfDay))
            {
                _date = _date.Add(timeOfDay.TimeOfDay);
            }
        }

        /// <summary>
        /// Formats the date with a .NET custom pattern such as "MM/dd/yyyy".
        /// </summary>
        public string Format(string pattern)
        {
            checkValid();
            return _date.ToString(pattern, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Day of the year padded to three digits ("066"), so that it follows the year as yyyyDDD.
        /// </summary>
        public string GetDayOfYear()
        {
            checkValid();
            return _date.DayOfYear.ToString("000", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Serial date: days since 1899-12-30, the time of day as the fraction.
        /// </summary>
        public string ConvertToOrdinal()
        {
            checkValid();
            return (_date - ORDINAL_BASE).TotalDays.ToString(CultureInfo.InvariantCulture);
        }

        private void checkValid()
        {
            if (!_isValid)
                throw new ParseException("Date could not be parsed");
        }

        /// <summary>
        /// Code sent after "DF" to set the logger's format; the formats the logger lacks have none.
        /// </summary>
        public static string getCode(Type type)
        {
            switch (type)
            {
                case Type.DATE_FORMAT_JULIAN:
                    return "0";
                case Type.DATE_FORMAT_MMDD:
                    return "1";
                default:
                    return "";
            }
        }

        /// <summary>
        /// Reads the value of the logger's "Date format is ..." reply: the code, the logger's
        /// name for the format or the type name. Anything else is INVALID.
        /// </summary>
        public static Type fromString(string value)
        {
            int i = findLoggerFormat(value, _loggerNames, typeof(Type));
            return i < 0 ? Type.INVALID : (Type)i;
        }

        /// <summary>
        /// Index of the logger format whose code (the index), logger name or type name is the
        /// value; -1 for none. Shared with TimeFormat.fromString.
        /// </summary>
        internal static int findLoggerFormat(string value, string[] loggerNames, System.Type type)
        {
            for (int i = 0; i < loggerNames.Length; i++)
            {
                if (value == i.ToString(CultureInfo.InvariantCulture)
                    || string.Equals(value, loggerNames[i], StringComparison.OrdinalIgnoreCase)
                    || string.Equals(value, Enum.GetName(type, i), StringComparison.OrdinalIgnoreCase))
                {
                    return i;
                }
            }
            return -1;
        }
    }
}
