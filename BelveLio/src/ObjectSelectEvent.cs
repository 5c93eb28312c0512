using System;

namespace BelveLio
{
  /// <summary>
  /// Method definition for <code>ObjectSelectEvent</code> handlers. Raised with the combo text
  /// when the picker button beside a button-enabled combo is tapped.
  /// </summary>
  /// <param name="sender">The sender of the event.</param>
  /// <param name="e"><code>StatusEventArgs</code></param>
  public delegate void ObjectSelectEvent(Object sender, StatusEventArgs e);
}
