/*
 * Builds the readings-total command, whose toString yields only its protocol id, and turns the
 * base command's raw reply into a GetReadingsTotalResponse.
 */
using Caltetix.Protocol.Response;

namespace Caltetix.Protocol
{
    public class GetReadingsTotalCmd : LoggerCommand
    {
        public GetReadingsTotalCmd():base( MessageProtocol.GetId(MessageProtocol.Cmds.GET_READINGS_TOTAL)){

        }

        public override string toString() {
            return GetId();
        }

        public GetReadingsTotalResponse GetParsedResponse() {
            return new GetReadingsTotalResponse(GetResponse());
        }
    }
}
