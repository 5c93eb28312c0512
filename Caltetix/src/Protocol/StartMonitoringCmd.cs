/*
 * Command that enables monitoring; its text is only the SET_MONITOR_ENABLE id.
 */
namespace Caltetix.Protocol {
    public class StartMonitoringCmd : LoggerCommand {
        public StartMonitoringCmd() 
            : base(MessageProtocol.GetId(MessageProtocol.Cmds.SET_MONITOR_ENABLE)) {
        }

        public override string toString() {
            return GetId();
        }
    }
}
