// ----------------------------------------------------------------------------
//
// This class is used to send the command which tells the 
// datalogger to disable measurement at logarithmic intervals.
//
// ----------------------------------------------------------------------------
using System.IO.Ports;

namespace Caltetix.Protocol
{
    /// <summary>
    /// Command with no options: the text sent is just the command ID.
    /// </summary>
    public class SetLogarithmicIntervalsDisableCmd : LoggerCommand
    {
        
        /// <summary>
        /// The ID comes from the protocol table, so the text sent to the logger is set there and
        /// not here.
        /// </summary>
        public SetLogarithmicIntervalsDisableCmd() : base( MessageProtocol.GetId( MessageProtocol.Cmds.SET_LOG_INTERVALS_DISABLE ) )
        {
        }

        /// <summary>
        /// Return a command string based on the current selected options
        /// </summary>
        /// <returns>The command string</returns>
        public override string toString()
        {
            return GetId();
        }
    }
    // end SetLogarithmicIntervalsDisableCmd class
}
