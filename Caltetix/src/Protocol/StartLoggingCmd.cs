/*
 * Builds the start-logging command, whose text is only the START_LOGGING code with no arguments.
 */
namespace Caltetix.Protocol
{
    public class StartLoggingCmd : LoggingCmd
    {
        public StartLoggingCmd()
            : base(Protocol.MessageProtocol.GetId(Protocol.MessageProtocol.Cmds.START_LOGGING))
        {}

        public override string toString()
        {
            return GetId();
        }
    }//class_StartLoggingCmd
}
