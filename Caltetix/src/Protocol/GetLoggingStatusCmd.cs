/*
 * Sends the query with the next-read-time command id; getParsedResponse builds a new
 * GetLoggingStatusResponse from the raw reply that GetResponse returns, on every call.
 */
namespace Caltetix.Protocol
{
    public class GetLoggingStatusCmd : LoggerCommand
    {
        public GetLoggingStatusCmd()
            : base(MessageProtocol.GetId(MessageProtocol.Cmds.GET_NEXT_READ_TIME))
        {
        }

        public override string toString()
        {
            return GetId();
        }

        public Response.GetLoggingStatusResponse getParsedResponse()
        {
            return new Caltetix.Protocol.Response.GetLoggingStatusResponse(GetResponse());
        }
    }
}
