/*
 * Builds the command that sets the logger clock from a DateTime held since construction.
 */
using System;
using System.Globalization;

namespace Caltetix.Protocol
{

    /// <summary>
    /// Summary description for SetClockCommand.
    /// </summary>
    public class SetClockCmd : LoggerCommand
    {
        private DateTime time;

        public SetClockCmd(DateTime time)
            : base(MessageProtocol.GetId(MessageProtocol.Cmds.SET_CLOCK))
        {
            this.time = time;
        }

        public override String toString()
        {
            // The invariant culture keeps literal slashes and colons, giving the id, then
            // two-digit month, day and year, then 24-hour time, with a slash between date and
            // time.
            return this.GetId() + this.time.ToString("MM/dd/yy/HH:mm:ss", CultureInfo.InvariantCulture);
        }

        public String getTime()
        {
            // This display form uses a space, and since no culture is given, the current culture's
            // separators replace / and :.
            return time.ToString("MM/dd/yy HH:mm:ss");
        }
    } // end class
} // end namespace
