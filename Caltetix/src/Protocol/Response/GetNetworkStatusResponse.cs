namespace Caltetix.Protocol.Response 
{
    /// <summary>
    /// This class handles the 'V' response to the 'V' command request
    /// by the datalogger. Telling the user if network mode is ebabled.
    /// </summary>
    public class GetNetworkStatusResponse : LoggerCommand
    {
        private bool _isNetworkEnabled = false;

        private static string NETWORK_ENABLED = "Network recognition enabled.";

        public GetNetworkStatusResponse() :
            base(MessageProtocol.GetId(MessageProtocol.Cmds.GET_NETWORK_STATUS))
        {
        }

        public GetNetworkStatusResponse(string response) :
            this()
        {
            // Enabled only when the whole response equals the phrase, ignoring case. Extra text,
            // surrounding whitespace or a null response all read as disabled.
            _isNetworkEnabled = NETWORK_ENABLED.Equals(response, System.StringComparison.OrdinalIgnoreCase);
        }

        public bool IsNetworkEnabled
        {
            get
            {
                return _isNetworkEnabled;
            }
        }

        public override string toString()
        { 
           // The request is the bare id with no arguments.
           return GetId();
        }

    }
}
