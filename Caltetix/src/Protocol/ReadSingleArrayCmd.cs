/*
 * Single-read command whose text is only the GET_SINGLE_READ protocol id, with no arguments.
 */
namespace Caltetix.Protocol
{
    public class ReadSingleArrayCmd : LoggerCommand
    {
        public ReadSingleArrayCmd() 
            : base(MessageProtocol.GetId(MessageProtocol.Cmds.GET_SINGLE_READ))
        {

        }

        public override string toString() {
            return GetId();
        }
    }
}
