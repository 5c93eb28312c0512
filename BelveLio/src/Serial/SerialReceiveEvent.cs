using System.IO.Ports;

namespace BelveLio.Serial
{
  /// <summary>
  /// Method call definition for serial communications.
  /// </summary>
  /// <param name="sender">The object initiating/originating the event.</param>
  /// <param name="e"><code>TextUpdateEventArgs</code></param>
  public delegate void SerialReceiveEvent(object sender, TextUpdateEventArgs e);
}
