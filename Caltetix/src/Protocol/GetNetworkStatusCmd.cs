/*
 * Sends the network status query; getParsedResponse wraps the raw reply from GetResponse in a new
 * GetNetworkStatusResponse each time it is called.
 */
using Caltetix.Protocol.Response;

namespace Caltetix.Protocol
{
    public class GetNetworkStatusCmd : LoggerCommand
    {
        public GetNetworkStatusCmd()
            : base(MessageProtocol.GetId(MessageProtocol.Cmds.GET_NETWORK_STATUS))
        {
        }

        public override string toString()
        {
            return GetId();
        }

        public GetNetworkStatusResponse getParsedResponse()
        {
            return new GetNetworkStatusResponse(GetResponse());
        }
    }
}
