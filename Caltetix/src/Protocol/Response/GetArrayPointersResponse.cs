/*
 * Parses a reply holding three integers, each written after a colon, into memory status, output
 * position and user position, in that order. Each value is read by a call to ParseInteger, which
 * consumes the string up to the value it returns. The parameterless constructor only sets the
 * command id, while the string constructor also parses. If any value is not a number, all three
 * become 1.
 */
using System;

namespace Caltetix.Protocol.Response
{
	/// <summary>
	/// Summary description for GetArrayPointersCommand.
	/// </summary>
	public class GetArrayPointersResponse : LoggerCommand
	{
		private int _memoryStatus = 0;
		private int _outputPosition = 0;
		private int _userPosition = 0;

        public GetArrayPointersResponse()
            : base(MessageProtocol.GetId(MessageProtocol.Cmds.GET_ARRAY_POINTER))
        {
        }

		public GetArrayPointersResponse(String response) : this()
		{
			try
			{
				// Order matters: each call cuts off the text it has read, so the next call finds
				// the next colon.
				this._memoryStatus = this.ParseInteger(ref response);
				this._outputPosition = this.ParseInteger(ref response);
				this._userPosition = this.ParseInteger(ref response);
			}
			catch (FormatException)
			{
				this._userPosition = this._outputPosition = this._memoryStatus = 1;
			}

		}

		/// <summary>
		/// Takes the text after the first colon, or the whole text if there is none. The value ends
		/// at the first space, else at CR, else at LF, else at the end. For "a:5 b:12 c:30" it
		/// returns 5 and leaves "b:12 c:30". A space right after the colon gives an empty value and
		/// a FormatException.
		/// </summary>
		private  int ParseInteger(ref String response)
		{

			int start = 0;
			int end = 0;
			String responsePool = "";

			start = response.IndexOf(':');
			response=response.Substring(start + 1);
			end = response.IndexOf(' ');
			if(end < 0)
				end = response.IndexOf('\r');
			
			if(end < 0)
				end = response.IndexOf('\n');
			
			if(end < 0)
				end = response.Length;
			
			responsePool = response.Substring(0, end).Trim();
			response = response.Substring(end).Trim();
			
			return System.Int32.Parse(responsePool);

		}

		public override String toString()
		{
			return GetId();
		}

		public int MemoryStatus
		{
			get
			{
				return this._memoryStatus;
			}
		}

		public int OutputPosition
		{
			get
			{
				return this._outputPosition;
			}
		}

		public int UserPosition
		{
			get
			{
				return this._userPosition;
			}
		}
	} // end of class
} // end namespace
