/*
 * Turns the reply to a start logging command into a flag that is true for either of the two known
 * messages.
 */
using System;

namespace Caltetix.Protocol.Response {
    /// <summary>
    /// Response to the start logging command
    /// </summary>
    public class StartLoggingResponse : LoggerCommand {
        //"Logging started." or "Logging already started!"
        private static String LOGGING_ENABLED = "Logging started.";
        private static String LOGGING_ALREADY_ENABLED = "Logging already started!";

        private bool _isLoggingEnabled = false;

        public StartLoggingResponse() : base(MessageProtocol.GetId(MessageProtocol.Cmds.GET_NEXT_READ_TIME)) {

        }

        public StartLoggingResponse(string response)
        : this() {
            // Matching is exact and case-sensitive, so extra whitespace, a line ending or a null
            // reply gives false.
            _isLoggingEnabled = LOGGING_ENABLED.Equals(response) || LOGGING_ALREADY_ENABLED.Equals(response);
        }

        public bool IsLoggingEnabled {
            get { return _isLoggingEnabled; }
        }

        public override String toString() {
            return GetId();
        }
    }
}
