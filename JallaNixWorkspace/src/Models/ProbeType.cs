using System;

namespace JallaNix.Workspace.Models
{
    /**
     * Enum class, identifying probe types used in the application.
     */
    public enum ProbeType
    {
        ANALOG,
        DIGITAL,
        COMPASS,
        TILT_PLATE,
        DIG_TILTMTR,
        IPI_STRING,
        /// <summary>
        /// INVALID is pinned to 100 so that new values can be added below it without changing its
        /// number.
        /// </summary>
        INVALID = 100,
    }
}
