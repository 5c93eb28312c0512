// ----------------------------------------------------------------------------
//
// This class is used to send the command which stops logging data
// at user defined intervals.
//
// ----------------------------------------------------------------------------
using System.IO.Ports;

namespace Caltetix.Protocol
{
    /// <summary>
    /// Stops timed logging; it reuses LoggingCmd's parsing of the reply.
    /// </summary>
    public class StopLoggingCmd : LoggingCmd
    {
        #region constructor

        public StopLoggingCmd(  ) : base( MessageProtocol.GetId( MessageProtocol.Cmds.STOP_LOGGING ) )
        {
        }
        #endregion  // end constructor

        /// <summary>
        /// Return a command string based on the current selected options
        /// </summary>
        /// <returns>The command string</returns>
        public override string toString()
        {
            // Takes no options, so the text sent is the command ID alone.
            return GetId();
        }
    }
    // end StopLoggingCmd class
}
