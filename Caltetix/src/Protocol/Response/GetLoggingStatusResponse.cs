/*
 * Reads the reply to the next-read-time query as a logging state. A reply equal to the stopped
 * text means logging is off, a reply containing the next-read prefix means it is on, and any other
 * reply is marked invalid.
 */
using System;

namespace Caltetix.Protocol.Response
{
    public class GetLoggingStatusResponse : LoggerCommand
    {
        private static string LOGGING_DISABLED = "Logging stopped.";
        private static string LOGGING_ENABLED  = "Next time to read:";

        private bool _isLoggingEnabled = false;
        private bool _isValidResponse = false;

        public GetLoggingStatusResponse() 
            :base(MessageProtocol.GetId(MessageProtocol.Cmds.GET_NEXT_READ_TIME))
        {

        }

        public GetLoggingStatusResponse(String response)
            : this()
        {
            // Null or unrecognised text leaves both flags false; "Next time to read: ..." gives
            // valid and enabled.
            _isValidResponse = LOGGING_DISABLED.Equals(response) || (response != null && response.Contains(LOGGING_ENABLED));
            _isLoggingEnabled = _isValidResponse && !LOGGING_DISABLED.Equals(response);
        }

        public bool IsLoggingEnabled { get { return _isLoggingEnabled; } }

        public bool IsResponseValid { get { return _isValidResponse; } }

        public override string toString()
        {
            return GetId();
        }
    }
}
