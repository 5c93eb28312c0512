/*
 * Builds the set-scan-interval command: the GET_SET_SCAN_INTERVAL id followed directly by
 * LogInterval in decimal, so a LogInterval of 60 sends "SC60".
 */
using System;

namespace Caltetix.Protocol
{
    public class SetScanIntervalCmd : LoggerCommand
    {
        private Int32 _logInterval = 0;

        public SetScanIntervalCmd() : base(MessageProtocol.GetId(MessageProtocol.Cmds.GET_SET_SCAN_INTERVAL)){
        }//End.

        public Int32 LogInterval {
            get { return _logInterval; }
            set { _logInterval = value; }
        }

        public override string toString()
        {
            return GetId() + _logInterval;
        }
    }//End class
}//End namespace.
