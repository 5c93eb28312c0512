using System;

namespace BelveLio
{
  /// <summary>
  /// Delegate describing an action of a change in selection of an item of a ComboBox.
  /// </summary>
  /// <param name="sender">The sender of the event.</param>
  /// <param name="e"><code>StatusEventArgs</code></param>
  public delegate void ComboSelectionChangedEvent(Object sender, StatusEventArgs e);
}
