/*
 * Builds the network-address query; the command text is just the GET_NETWORK_ADDRESS code, and
 * getParsedResponse wraps the stored reply in a new GetNetworkAddressResponse on each call.
 */
using Caltetix.Protocol.Response;

namespace Caltetix.Protocol
{
    public class GetNetworkAddressCmd : LoggerCommand
    {
        public GetNetworkAddressCmd()
            : base(
                Caltetix.Protocol.MessageProtocol.GetId(
                    MessageProtocol.Cmds.GET_NETWORK_ADDRESS))
        { }//Ctor

        public override string toString()
        {
            return GetId();
        }//toString

        public GetNetworkAddressResponse getParsedResponse()
        {
            return new GetNetworkAddressResponse(GetResponse());
        }//getParsedResponse
    }//class_GetNetworkAddress
}
