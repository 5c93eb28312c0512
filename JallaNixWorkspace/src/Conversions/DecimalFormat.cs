using System;
using System.Globalization;

namespace JallaNix.Workspace.Conversions
{
    /// <summary>
    /// Formats numbers with a .NET custom pattern such as "##0.000", always with a '.' decimal point.
    /// </summary>
    public class DecimalFormat
    {
        private string _pattern;

        public DecimalFormat(string pattern)
        {
            _pattern = pattern;
        }

        public string Format(double value)
        {
            return value.ToString(_pattern, CultureInfo.InvariantCulture);
        }
    }
}
