namespace Caltetix.Protocol
{
	/// <summary>
	/// Command that disables the logger's network.
	/// </summary>
	public class NetworkDisableCmd : LoggerCommand
	{
#region Constructors
		/// <summary>
		/// Carries no arguments; the command text is its protocol id alone.
		/// </summary>
		public NetworkDisableCmd() : base ( MessageProtocol.GetId ( MessageProtocol.Cmds.SET_NETWORK_DISABLE ) )
		{
		}
#endregion
		
		/// <summary>
		/// Return this command as a string
		/// </summary>
		/// <returns></returns>
		public override string toString()
		{
			return GetId();
		}
	}
}
