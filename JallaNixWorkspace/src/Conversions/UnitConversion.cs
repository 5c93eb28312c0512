/*
 * Holds one read-only conversion: a measurement type, source and target units, and the factor that
 * turns input into output; the name properties give the units as UnitType names them in files.
 */
using System;

namespace JallaNix.Workspace.Conversions
{
    /// <summary>
    /// One entry of the conversions file: output = input * Factor, for one measurement type.
    /// </summary>
    public class UnitConversion
    {
        private MeasurementType _type;
        private UnitType.UnitTypes _fromUnit;
        private UnitType.UnitTypes _toUnit;
        /// <summary>
        /// Used as output = input * factor; for example, with a factor of 25.4, an input of 2 gives
        /// an output of 50.8.
        /// </summary>
        private double _factor;

        public UnitConversion(MeasurementType type, UnitType.UnitTypes fromUnit, UnitType.UnitTypes toUnit, double factor)
        {
            _type = type;
            _fromUnit = fromUnit;
            _toUnit = toUnit;
            _factor = factor;
        }

        public MeasurementType Type
        {
            get { return _type; }
        }

        public UnitType.UnitTypes FromUnit
        {
            get { return _fromUnit; }
        }

        public string FromUnitName
        {
            get { return UnitType.GetName(_fromUnit); }
        }

        public string ToUnitName
        {
            get { return UnitType.GetName(_toUnit); }
        }

        public double Factor
        {
            get { return _factor; }
        }
    }
}
