/*
 * Reads the reply to the monitor status query as one flag, set from an exact, case-sensitive
 * comparison.
 */
using System;

namespace Caltetix.Protocol.Response
{
    public class GetMonitorStatusResponse : LoggerCommand
    {
        private static string MONITOR_ENABLED = "Monitor mode enabled.";

        private bool _isMonitoringEnabled = false;

        public GetMonitorStatusResponse() 
            : base(MessageProtocol.GetId(MessageProtocol.Cmds.GET_MONITOR_STATUS))
        {

        }

        public GetMonitorStatusResponse(String response)
            : this()
        {
            // Null, trailing whitespace or any extra text gives false.
            _isMonitoringEnabled = MONITOR_ENABLED == response;
        }

        public bool IsMonitoringEnabled { get { return _isMonitoringEnabled; } }

        public override string toString()
        {
            return GetId();
        }
    }
}
