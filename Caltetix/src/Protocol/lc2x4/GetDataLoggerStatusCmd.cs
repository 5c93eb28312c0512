using System;
using Caltetix.Protocol.lc2x4.Response;

namespace Caltetix.Protocol.lc2x4
{
	/// <summary>
	/// Summary description for GetDataLoggerStatusCommand.
	/// </summary>
	public class GetDataLoggerStatusCmd : ComplexLoggerCommand
	{
        public GetDataLoggerStatusCmd()
            : base(MessageProtocol.GetId(MessageProtocol.Cmds.GET_DATALOGGER_STATUS))
        {
        }

		public override String toString()
		{
			return this.GetId();
		}

		/// <summary>
		/// Return the responses to the get datalogger status command that was sent back from the Logger when the logger responded to this command
		/// </summary>
		/// <returns>GetLoggerStatus</returns>
		public GetDataLoggerStatusResponse getParsedResponse() {
			// Builds a new parse from the collected reply lines on each call.
			return new GetDataLoggerStatusResponse(this.Responses);
		}
	} // end of call
} // end of name space
