using System;
using JallaNix.Workspace.Conversions;
using Caltetix.Protocol.Response;

namespace Caltetix.Protocol
{
	/// <summary>
	/// Summary description for SetTimeFormatCommand.
	/// </summary>
	public class SetTimeFormatCmd : LoggerCommand
	{
		private TimeFormat.Type _timeFormat;

		public SetTimeFormatCmd():base(MessageProtocol.GetId(MessageProtocol.Cmds.GET_SET_TIME_FORMAT))
		{
		}

		public override String toString()
		{
			// The id followed by the code for the chosen format; the default is the enum's zero
			// value unless TimeFormatType is set.
			return this.GetId() + TimeFormat.getCode(this._timeFormat);
		}

		/// <summary>
		/// Return the response for the get time format that was returned when the logger responded to this command
		/// </summary>
		/// <returns>GetTimeFormatResponse</returns>
		public GetTimeFormatResponse getParsedResponse() {
			return new GetTimeFormatResponse(base.GetResponse());
		}

		public TimeFormat.Type TimeFormatType
		{
			set
			{
				this._timeFormat = value;
			}
			get
			{
				return this._timeFormat;
			}
		}

	} // end of class
} // end namespace
