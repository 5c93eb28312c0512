/*
 * Sends the data logger status query, which yields several reply lines collected in Responses;
 * getParsedResponse hands that whole list to the lc2 GetDataLoggerStatusResponse.
 */
using Caltetix.Protocol.lc2.Response;

namespace Caltetix.Protocol.lc2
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
            return new GetDataLoggerStatusResponse(Responses);
        }
    }
}
