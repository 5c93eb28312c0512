using System.Windows.Forms;
using System.IO.Ports;
using NLog;

namespace BelveLio.Connections
{
  /// <summary>
  /// Enumeration of comm/ack fail stati.
  /// </summary>
  public enum ComFailStat
  {
    /// <summary>
    /// NONE comes first, so it is the default value, 0.
    /// </summary>
    NONE,
    UNITS_MISMATCH,
    CONNECT_TIMEOUT,
    ACK_TIMEOUT
  }
}
