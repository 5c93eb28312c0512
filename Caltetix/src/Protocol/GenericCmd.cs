using System;

namespace Caltetix.Protocol
{
	/// <summary>
	/// Summary description for GenericCommand.
	/// </summary>
	public class GenericCmd : LoggerCommand
	{
		/// <summary>
		/// The given text is used as the id and sent as it is.
		/// </summary>
		public GenericCmd(String myCmd) : base(myCmd)
		{
		}
	
		public override string toString()
		{
			return this.GetId(); 
		}
	} // end of class
} // end of namespace
