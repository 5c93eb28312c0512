using System;

namespace BelveLio.utils
{
    /// <summary>
    /// A delegate that is used to notify about a new selection made by the user.
    /// </summary>
    public delegate void SelectionEvent(Object sender, SelectionEventArgs e);
}
