// ----------------------------------------------------------------------------
//
// This class is used to send the command which tells the 
// datalogger to use polynomial conversion equations in computing
// position from raw values.
//
// ----------------------------------------------------------------------------
using System.IO.Ports;

namespace Caltetix.Protocol
{
    /// <summary>
    /// Switches the datalogger to polynomial conversion; the command takes no parameters.
    /// </summary>
    public class SetConversionToPolynomialCmd : LoggerCommand
    {
        public SetConversionToPolynomialCmd() : base( MessageProtocol.GetId( MessageProtocol.Cmds.SET_POLYNOMIAL_CONVERSION ) )
        {
        }

        /// <summary>
        /// Return a command string based on the current selected options.
        /// </summary>
        /// <returns>The command string</returns>
        public override string toString()
        {
            // The text sent is the command ID alone, as set in the protocol table.
            return GetId();
        }
    }// end SetConversionToPolynomialCmd class
}
