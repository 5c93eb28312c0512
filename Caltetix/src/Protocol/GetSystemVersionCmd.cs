// ----------------------------------------------------------------------------
//
// This class is used to send the command to retreive the software version
// of the datalogger.
//
// ----------------------------------------------------------------------------
using System.IO.Ports;
using Caltetix.Protocol.Response;

namespace Caltetix.Protocol
{
    /// <summary>
    /// Asks the datalogger for its software version.
    /// </summary>
    public class GetSystemVersionCmd : LoggerCommand
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public GetSystemVersionCmd() : base( MessageProtocol.GetId( MessageProtocol.Cmds.GET_SOFTWARE_VER ) )
        {
        }


        /// <summary>
        /// Return the command string.
        /// </summary>
        /// <returns>The command string</returns>
        public override string toString()
        {
            return GetId();
        }


        /// <summary>
        /// Return the datalogger response.
        /// </summary>
        public GetSystemVersionResponse getParsedResponse()
        {
            // The reply is trimmed before parsing. If ClearResponse has been called, the response
            // is null and Trim throws.
            return new GetSystemVersionResponse( GetResponse().Trim() );
        }
    }  // end GetSystemVersionCmd class
}
