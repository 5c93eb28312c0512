namespace Caltetix.Protocol
{
    /// <summary>
    /// Sends the system status query, not the data logger status query.
    /// </summary>
    public class GetSystemStatusCmd : LoggerCommand
    {
        public GetSystemStatusCmd()
            : base(MessageProtocol.GetId(MessageProtocol.Cmds.GET_SYSTEM_STATUS))
        {
        }

        public override string toString()
        {
            return GetId();
        }
    }
}
