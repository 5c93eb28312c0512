/*
 * Declares the sensor kinds; INVALID is set to 100, apart from the others, which count up from
 * zero.
 */
namespace JallaNix.Workspace.Models
{
    public enum SensorType
    {
        VIBRATING_WIRE,
        SYSTEM,
        MEMS,
        MEMS_INT,
        MEMS_EXT_UNI,
        MEMS_EXT_BI,
        INVALID = 100
    }
}
