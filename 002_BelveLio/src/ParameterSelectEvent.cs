using System;

namespace BelveLio
{
  /// <summary>
  /// Method definition for <code>ParameterSelectEvent</code> handlers.
  /// </summary>
  /// <param name="sender">The sender of the event.</param>
  /// <param name="e"><code>StatusEventArgs</code></param>
  public delegate void ParameterSelectEvent(Object sender, StatusEventArgs e);
}
