/*
 * Sends a bare "Y" reply, using it as the command id.
 */
namespace Caltetix.Protocol
{
    public class SendYesResponseCmd: LoggerCommand
    {
        public SendYesResponseCmd() : base("Y")
        {
        }

        public override string toString()
        {
            return GetId();
        }
    }
}
