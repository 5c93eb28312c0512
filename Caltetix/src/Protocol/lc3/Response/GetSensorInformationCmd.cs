namespace Caltetix.Protocol.lc3.Response
{
	public class GetSensorInformationCmd : ComplexLoggerCommand
	{
		/// <summary>
		/// Default contructor
		/// </summary>
		public GetSensorInformationCmd()
			: base(MessageProtocol.GetId(MessageProtocol.Cmds.SET_SENSOR_INFO))
		{
		}

		/// <summary>
		/// String representation of Command
		/// </summary>
		public override string toString()
		{
			return GetId();
		}

		/// <summary>
		/// Parses raw response and returns an LC3 response object 
		/// </summary>
		public GetLC3SensorInformationCmdResponse getParsedResponse()
		{
			// Wraps the gathered Responses in a fresh object on every call.
			return new GetLC3SensorInformationCmdResponse(Responses);
		}
	}
}
