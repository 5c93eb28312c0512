using System;

namespace Caltetix.Protocol {
    /// <summary>
    /// Set network address
    /// 
    /// Note:  Even though the interface may support addresses for user
    /// selection from '0' to '15', the parser will kick back with
    /// "Address out of range." for anything other than [0-9]
    /// </summary>
    public class SetNetworkAddressCmd : LoggerCommand {

        private int _networkAddress = 0;

        #region Constructors

        public SetNetworkAddressCmd() :
            base(MessageProtocol.GetId(MessageProtocol.Cmds.SET_NETWORK_ADDRESS)) {

        }

        public void setNetworkAddress(int networkAddress) {
            _networkAddress = networkAddress;
        }
        #endregion Constructors


        public override String toString() {
            // The address is appended as decimal digits, so 12 is sent as "12".
            return GetId() + _networkAddress;
        }

    }
}
