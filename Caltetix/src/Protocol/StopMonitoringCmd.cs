using System;
using Caltetix.Protocol.Response;

namespace Caltetix.Protocol
{
	/// <summary>
	/// Summary description for StopMonitoringCommand.
	/// </summary>
	public class StopMonitoringCmd : LoggerCommand
	{
		public StopMonitoringCmd():base(MessageProtocol.GetId(MessageProtocol.Cmds.SET_MONITOR_DISABLE))
		{
		}

		public override String toString()
		{
			return this.GetId();
		}

		/// <summary>
		/// Return the response to the stop monitoring command that was sent back from the Logger when the logger responded to this command
		/// </summary>
		/// <returns>StopMonitoringResponse</returns>
		public StopMonitoringResponse getParsedResponse() {
			// Wraps the logger's raw reply to this command.
			return new StopMonitoringResponse(base.GetResponse());
		}
	} // end of class
} // end of namespace 
