using System;

namespace BelveLio.Settings.Probe
{
    /// <summary>
    /// A delegate that is used to notify about selection combo changes made by user.
    /// </summary>
    /// <param name="o">The sender of the event.</param>
    /// <param name="ea">Event arguments of the selection change.</param>
    public delegate void TypeChangeEvent(object o, System.EventArgs ea);

}
