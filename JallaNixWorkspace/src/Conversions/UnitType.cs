using System;

namespace JallaNix.Workspace.Conversions
{
    /// <summary>
    /// Units of sensor readings and hole depths. The unit name (_units) is what the
    /// configuration files and the conversions file hold.
    /// </summary>
    public class UnitType
    {
        /// <summary>
        /// Member order must match _units; values are used directly as indexes.
        /// </summary>
        public enum UnitTypes
        {
            DIGITS,
            MICROSTRAIN,
            PSI,
            KPA,
            MPA,
            BAR,
            POUNDS,
            KILOGRAMS,
            KILONEWTONS,
            INCHES,
            MILLIMETERS,
            FEET,
            METERS,
            Celsius,
            Fractional_dF__,
            OTHER
        }

        public static string[] _units = { "digits", "microstrain", "psi", "kPa", "MPa", "bar", "lbs", "kg", "kN",
                                           "inches", "mm", "feet", "meters", "Celsius", "Fractional (dF)", "other" };

        public static string GetName(UnitTypes unit)
        {
            return _units[(int)unit];
        }

        /// <summary>
        /// The unit with this name, ignoring case; an empty or unknown name gives OTHER.
        /// </summary>
        public static UnitTypes GetEnum(string name)
        {
            for (int i = 0; i < _units.Length; i++)
            {
                if (string.Equals(name, _units[i], StringComparison.OrdinalIgnoreCase))
                    return (UnitTypes)i;
            }
            return UnitTypes.OTHER;
        }
    }
}
