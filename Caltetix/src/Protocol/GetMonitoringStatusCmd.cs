/*
 * Builds the monitor-status command, whose toString is only its protocol id, and wraps the base
 * command's raw reply in a GetMonitorStatusResponse.
 */
using Caltetix.Protocol.Response;

namespace Caltetix.Protocol {
    public class GetMonitoringStatusCmd:LoggerCommand {
        public GetMonitoringStatusCmd():base(MessageProtocol.GetId(MessageProtocol.Cmds.GET_MONITOR_STATUS)) {

        
        }

        public override string toString() {
            return GetId();
        }

        public GetMonitorStatusResponse GetParsedResponse() {
            return new GetMonitorStatusResponse(GetResponse());
        }
    }
}
