using System;
using System.Windows.Forms;

namespace BelveLio.Settings
{
  /// <summary>
  /// Method definition for <code>FocusChangedEvent</code> events.
  /// </summary>
  /// <param name="sender">The sender of the event.</param>
  /// <param name="e"><code>EventArgs</code></param>
  public delegate void FocusChangedEvent(object sender, EventArgs e);
}
