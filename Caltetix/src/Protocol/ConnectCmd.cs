namespace Caltetix.Protocol
{
    /// <summary>
    /// The 'connect' command as the established protocol to connect with the _dataLogger.
    /// </summary>
    public class ConnectCmd : LoggerCommand
    {
        /// <summary>
        /// Sends the connect command with no arguments.
        /// </summary>
        public ConnectCmd()
            : base(MessageProtocol.GetId(MessageProtocol.Cmds.CONNECT))
        {
        }

        /// <summary>
        /// Return the id information.
        /// </summary>
        public override string toString()
        {
            return GetId();
        }
    }
}
