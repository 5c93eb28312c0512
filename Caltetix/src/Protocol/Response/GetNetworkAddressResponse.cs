/*
 * Parses a network address reply: the text after the fixed prefix becomes the address, and any
 * other reply gives "UNKNOWN".
 */
using System;

namespace Caltetix.Protocol.Response {
    /// <summary>
    /// Command to retrieve data logger network address
    /// 
    ///</summary>
    public class GetNetworkAddressResponse : LoggerCommand {

        private static String PREFIX = "Network address: ";
        private static int INDEX_OF_VALUE = 17;

        private String _networkAddress = "";

        #region Constructors

        public GetNetworkAddressResponse() : base(MessageProtocol.GetId(MessageProtocol.Cmds.GET_NETWORK_ADDRESS)) {

        }
        public GetNetworkAddressResponse(String response) : this() {
            if (null != response && response.StartsWith(PREFIX)) {
                try {
                    // 17 is the length of PREFIX, so "Network address: 3 " yields "3" after
                    // trimming; a null or unprefixed reply goes to the else branch.
                    _networkAddress = response.Substring(INDEX_OF_VALUE).Trim();
                } catch (Exception e) {
                    Program.Log.Error("Error reading network address response: " + e);
                }
            } else
                _networkAddress = "UNKNOWN";

        }

        #endregion Constructors

        public override String toString() {
            return GetId();
        }

        public String NetworkAddress {
            get { return _networkAddress; }
        }

    }
}
