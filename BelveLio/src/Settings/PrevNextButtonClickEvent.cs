using System;
using System.Windows.Forms;

namespace BelveLio.Settings
{
  /// <summary>
  /// Method definition for Next or Previous button click events.
  /// </summary>
  /// <param name="sender">The sender of the event.</param>
  /// <param name="e"><code>EventArgs</code></param>
  public delegate void PrevNextButtonClickEvent(object sender, EventArgs e);
}
