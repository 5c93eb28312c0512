using System;

namespace Caltetix.Protocol
{
	/// <summary>
	/// Summary description for SetConversionToLinearCommand.
	/// </summary>
	public class SetConversionToLinearCmd : LoggerCommand
	{
		/// <summary>
		/// Sends the bare id, with no arguments.
		/// </summary>
		public SetConversionToLinearCmd() : base(MessageProtocol.GetId(MessageProtocol.Cmds.SET_LINEAR_CONVERSION))
		{
		}

		public override String toString()
		{
			return this.GetId();
		}
	} // end of class
} // end name
