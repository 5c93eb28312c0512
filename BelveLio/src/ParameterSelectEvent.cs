using System;

namespace BelveLio
{
  /// <summary>
  /// Method definition for <code>ParameterSelectEvent</code> handlers. Raised with the label
  /// text and value when a value control added with a numeric Tag gets a mouse-up.
  /// </summary>
  /// <param name="sender">The sender of the event.</param>
  /// <param name="e"><code>StatusEventArgs</code></param>
  public delegate void ParameterSelectEvent(Object sender, StatusEventArgs e);
}
