using System;

namespace Caltetix.Protocol.lc1
{
	public class BackUpUserPointerCmd : LoggerCommand
	{
		/// <summary>
		/// Zero unless set through the constructor or Pointer.
		/// </summary>
		private int _bkpIdx = 0;

		/// <summary>
		/// Default constructor
		/// </summary>
		public BackUpUserPointerCmd()
			: base(MessageProtocol.GetId(MessageProtocol.Cmds.BACKUP_USER_POINTER))
		{
		}

		/// <summary>
		/// Comman is constructed with the pointer to back up to
		/// </summary>
		public BackUpUserPointerCmd(int bckpIdx)
			: this()
		{
			_bkpIdx = bckpIdx;
		}

		/// <summary>
		/// String representation of command
		/// </summary>
		public override string toString()
		{
			// The pointer is appended in decimal with no padding or delimiter, so index 25 gives
			// the id followed by "25".
			return GetId() + _bkpIdx;
		}

		/// <summary>
		/// Pointer
		/// </summary>
		public int Pointer
		{
			get { return _bkpIdx; }
			set { _bkpIdx = value; }
		}

		/// <summary>
		/// Parsed Command Response
		/// </summary>
		public lc1.Response.BackupUserPointerCmdResponse getParsedResponse()
		{
			return new lc1.Response.BackupUserPointerCmdResponse(GetResponse());
		}
	}
}
