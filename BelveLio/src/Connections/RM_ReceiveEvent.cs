using BelveLio.Serial;

namespace BelveLio.Connections
{
  /// <summary>
  /// Method definition for responses from the Remote Modem.
  /// </summary>
  /// <param name="sender">Sender of the event.</param>
  /// <param name="e"><code>TextUpdateEventArgs</code> Arguments from
  /// <code>RemoteModem</code> receive method.</param>
  public delegate void RM_ReceiveEvent(object sender, TextUpdateEventArgs e);
}
