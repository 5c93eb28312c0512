namespace Caltetix.Protocol
{
    /// <summary>
    /// Sends the same command id as the data logger status query.
    /// </summary>
    public class GetSystemStatusCmd : LoggerCommand
    {
        public GetSystemStatusCmd()
            : base(MessageProtocol.GetId(MessageProtocol.Cmds.GET_DATALOGGER_STATUS))
        {
        }

        public override string toString()
        {
            return GetId();
        }
    }
}
