namespace BelveLio.Connections
{
  /// <summary>
  /// Enumeration of the command statuses of the <code>Probe</code> object.
  /// Valid statuses include:
  /// <list type="number">
  /// <item>
  /// <term>CONNECTING</term>
  /// <description>Value: 0. Connection pending.</description>
  /// </item>
  /// <item>
  /// <term>CONNECTED</term>
  /// <description>Value: 1. Connection has been established.</description>
  /// </item>
  /// <item>
  /// <term>CONNECTION_FAILED</term>
  /// <description>Value: 2. Connection attempt has failed.</description>
  /// </item>
  /// <item>
  /// <term>WAITING_FOR_ACK</term>
  /// <description>Value: 3. Waiting for acknowledgement from the probe,
  /// such as during a data transfer.</description>
  /// </item>
  /// <item>
  /// <term>IDLE</term>
  /// <description>Value: 4. The probe has reported that a command
  /// has successfully completed.</description>
  /// </item>
  /// </list>
  /// </summary>
  public enum ProbeStatus
  {
    /// <summary>
    /// The values follow declaration order, 0 to 4, as documented above. Inserting or reordering
    /// members shifts every value after that point, which changes any stored or compared integer.
    /// </summary>
    CONNECTING,              // 0 connecting
    CONNECTED,               // 1 connected
    CONNECTION_FAILED,       // 2 Connection failed
    WAITING_FOR_ACK,         // 3 command executing
    IDLE                     // 4 command executed
  }
}
