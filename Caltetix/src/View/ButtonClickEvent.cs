/*
 * Button click handler signature taking a sender and EventArgs.
 */
using System;

namespace Caltetix.View {
    public delegate void ButtonClickEvent(object sender, EventArgs e);
}
