    /*
     * Sends the GET_DATALOGGER_STATUS command and collects its multiline reply, then hands the
     * collected response lines to GetDataLoggerStatusResponse for parsing when getParsedResponse
     * is called.
     */
    namespace Caltetix.Protocol.lc3.Response
    {
        
        public class GetDataLoggerStatusCmd : ComplexLoggerCommand
        {
            public GetDataLoggerStatusCmd()
                : base(MessageProtocol.GetId(MessageProtocol.Cmds.GET_DATALOGGER_STATUS))
            {

            }

            public override string toString()
            {
                return GetId();
            }

            public GetDataLoggerStatusResponse getParsedResponse()
            {
                return new GetDataLoggerStatusResponse(base.Responses);
            }
        }
    }
