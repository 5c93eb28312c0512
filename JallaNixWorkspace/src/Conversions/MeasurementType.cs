/*
 * Declares the measurement kinds; DEFAULT comes first, so it is the enum's zero value.
 */
using System.Xml.XPath;

namespace JallaNix.Workspace.Conversions
{
    public enum MeasurementType
    {
        DEFAULT,
        PRESSURE,
        LOAD,
        DISTANCE,
        STRAIN
    }
}
