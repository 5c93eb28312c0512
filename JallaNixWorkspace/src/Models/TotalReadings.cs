using System;
using System.Globalization;

namespace JallaNix.Workspace.Models
{
    /// <summary>
    /// Number of readings a datalogger's memory holds. The value is the count itself.
    /// </summary>
    public class TotalReadings
    {
        /// <summary>
        /// THOUSAND is only a placeholder before the logger's setting is known.
        /// </summary>
        public enum Type
        {
            THOUSAND = 1000,
            RT_3555 = 3555,
            RT_8000 = 8000,
            RT_10666 = 10666,
            RT_16000 = 16000,
            RT_21000 = 21000
        }

        /// <summary>
        /// The count as text ("8000"); this is also the stored form.
        /// </summary>
        public static string getLoggerSetting(Type type)
        {
            return ToInt(type).ToString(CultureInfo.InvariantCulture);
        }

        public static int ToInt(Type type)
        {
            return (int)type;
        }

        /// <summary>
        /// Inverse of getLoggerSetting; reads the leading count of a logger reply such as
        /// "16000 readings maximum". Anything else gives RT_8000.
        /// </summary>
        public static Type fromString(string value)
        {
            string digits = "";
            if (value != null)
            {
                value = value.Trim();
                while (digits.Length < value.Length && Char.IsDigit(value[digits.Length]))
                    digits += value[digits.Length];
            }
            int count;
            if (int.TryParse(digits, NumberStyles.None, CultureInfo.InvariantCulture, out count)
                && count != (int)Type.THOUSAND && Enum.IsDefined(typeof(Type), count))
            {
                return (Type)count;
            }
            return Type.RT_8000;
        }
    }
}
