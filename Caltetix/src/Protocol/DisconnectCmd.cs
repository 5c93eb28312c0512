namespace Caltetix.Protocol
{
	public class DisconnectCmd : LoggerCommand
	{
		/// <summary>
		/// Default constructor for Disconnect command
		/// </summary>
		public DisconnectCmd()
			: base(MessageProtocol.GetId(MessageProtocol.Cmds.DISCONNECT))
		{
		}

		/// <summary>
		/// String representation of command
		/// </summary>
		/// <returns>String</returns>
		public override string toString()
		{
			// The command text is the protocol id alone, with no arguments.
			return GetId();
		}
	}
}
