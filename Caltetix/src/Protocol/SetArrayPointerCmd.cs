/*
 * Builds the command that sets the logger's array pointer; the text sent is the command id
 * followed directly by the pointer in decimal, with no separator.
 */
using System;
using Caltetix.Protocol.Response;

namespace Caltetix.Protocol
{
	/// <summary>
	/// Summary description for SetArrayPointerCommand.
	/// </summary>
	public class SetArrayPointerCmd : LoggerCommand
	{
		private int _pointer = 0;

		public SetArrayPointerCmd() : base(MessageProtocol.GetId(MessageProtocol.Cmds.SET_ARRAY_POINTER))
		{
		}

		public SetArrayPointerCmd(int pointer) : this()
		{
			this._pointer = pointer;
		}

		public override String toString()
		{
			// Pointer defaults to 0, so the parameterless form sends the id followed by "0".
			return this.GetId() + this._pointer.ToString();
		}

		public int Pointer
		{
			set
			{
				this._pointer = value;
			}

			get
			{
				return this._pointer;
			}
		}
	} // end of class
} // end namespace
