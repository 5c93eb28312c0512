/*
 * Builds the logger-ID query command; toString sends only the code, and getParsedResponse wraps
 * the stored reply in a new GetLoggerIdResponse on each call.
 */
using Caltetix.Protocol.Response;

namespace Caltetix.Protocol
{
    public class GetDataLoggerIdCmd : LoggerCommand
    {
        public GetDataLoggerIdCmd()
            : base(MessageProtocol.GetId(MessageProtocol.Cmds.GET_SET_ID))
        { }

        public override string toString()
        {
            return GetId();

        }//toString

        public GetLoggerIdResponse getParsedResponse()
        {
            return new GetLoggerIdResponse(GetResponse());
        }//getParsedResponse
    }//class_GetDataLoggerIdCmd
}
