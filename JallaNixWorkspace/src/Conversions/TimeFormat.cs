using System;

namespace JallaNix.Workspace.Conversions
{
    /// <summary>
    /// Time formats of the datalogger (TF command) and of the output.
    /// </summary>
    public class TimeFormat
    {
        /// <summary>
        /// Stored by name in the datalogger configuration. The first two are the logger's own
        /// formats: hours and minutes in one field ("hhmm,ss") or in two ("hh,mm,ss").
        /// </summary>
        public enum Type
        {
            HOUR_MINUTE = 0,
            HOUR_DOT_MINUTE = 1,
            STANDARD_TIME = 2,
            NOT_SET = 3,
            INVALID = 4
        }

        /// <summary>
        /// Names the logger gives its formats in "Time format is ...", indexed by the code.
        /// </summary>
        private static string[] _loggerNames = { "HHMM,SS", "HH,MM,SS" };

        /// <summary>
        /// Code sent after "TF" to set the logger's format; the formats the logger lacks have none.
        /// </summary>
        public static string getCode(Type type)
        {
            switch (type)
            {
                case Type.HOUR_MINUTE:
                    return "0";
                case Type.HOUR_DOT_MINUTE:
                    return "1";
                default:
                    return "";
            }
        }

        /// <summary>
        /// Reads the value of the logger's "Time format is ..." reply: the code, the logger's
        /// name for the format or the type name. Anything else is INVALID.
        /// </summary>
        public static Type fromString(string value)
        {
            int i = DateFormat.findLoggerFormat(value, _loggerNames, typeof(Type));
            return i < 0 ? Type.INVALID : (Type)i;
        }
    }
}
