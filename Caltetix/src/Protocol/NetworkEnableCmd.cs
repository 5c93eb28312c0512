namespace Caltetix.Protocol {
    /// <summary>
    /// Carries no payload of its own; the command is identified entirely by the protocol id for
    /// SET_NETWORK_ENABLE.
    /// </summary>
    public class NetworkEnableCmd : LoggerCommand {

        /// <summary>
        /// Constructor. 
        /// </summary>
        public NetworkEnableCmd() : base(MessageProtocol.GetId(MessageProtocol.Cmds.SET_NETWORK_ENABLE)) { }

        /// <summary>
        /// Debug version of this command.
        /// </summary>
        public override string toString() {
            return GetId();
        }
    }
}
