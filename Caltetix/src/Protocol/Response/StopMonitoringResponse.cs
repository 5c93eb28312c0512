/*
 * Interprets the reply to turning monitor mode off.
 */
using System;

namespace Caltetix.Protocol.Response {
  public class StopMonitoringResponse : LoggerCommand {
    private static String MONITORING_DISABLED = "Monitor mode disabled." ;
    private static String MONITORING_ALREADY_ENABLED = "Monitor mode already disabled!";
    private bool _isMonitoringDisabled = false;

    public StopMonitoringResponse() : base(MessageProtocol.GetId(MessageProtocol.Cmds.GET_NEXT_READ_TIME)) { }
    public StopMonitoringResponse(String response) : this() {
      // True only on an exact, case-sensitive match of either message, so "already disabled" also
      // counts as success. Null, extra whitespace or any other text gives false.
      _isMonitoringDisabled = (MONITORING_DISABLED.Equals(response) || MONITORING_ALREADY_ENABLED.Equals(response));
    }
    public bool IsMonitoringDisabled { get { return _isMonitoringDisabled; } }
    public override string toString() {
      return GetId();
    }
  }
}
