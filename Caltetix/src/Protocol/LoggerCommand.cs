// ----------------------------------------------------------------------------
//
// This is the base class from which all command strings inherit.
// It is intended to enforce a consistent interface for interacting
// with the datalogger command library.  It should not be
// instantiated directly, but instead a new instance should be created
// via the xxxCmd class.
//
// ----------------------------------------------------------------------------
using System.IO.Ports;

namespace Caltetix.Protocol
{
    /// <summary>
    /// Base for every datalogger command: holds the command ID and the last response received.
    /// </summary>
    public abstract class LoggerCommand
    {
        private string id;
        public abstract string toString();
        private string response = "";

        protected LoggerCommand( string id)
        {
            this.id = id;  
        }

        /// <summary>
        /// Get the ID of the command.
        /// </summary>
        /// <returns>The command's ID</returns>
        public string GetId()
        {
            return id;
        }


        /// <summary>
        /// Get the response the datalogger returned.
        /// </summary>
        public string GetResponse()
        {
            return response;
        }


        public virtual void SetResponse( string response )
        {
            // The data-array display command is not logged, so its response stays out of the debug
            // log.
            if (id != MessageProtocol.GetId(MessageProtocol.Cmds.DISPLAY_DATA_ARRAYS))
                Program.Log.Debug("Setting Response in LoggerCommand: " + response);
            this.response = response;
        }


        public void ClearResponse()
        {
            // After this, GetResponse returns null rather than an empty string, so callers that
            // use the response must check for null.
            response = null;
        }
        
    }
    // end LoggerCommand class
}
