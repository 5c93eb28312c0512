/*
 * Extracts the software version text from a reply that starts with a fixed prefix, keeping
 * whatever follows it, trimmed; a null reply or any other reply yields "UNKNOWN".
 */
using System;
using NLog;

namespace Caltetix.Protocol.Response
{
	/// <summary>
	/// Summary description for GetSystemVersionResponse.
	/// </summary>
	public class GetSystemVersionResponse : LoggerCommand
	{
		private static String PREFIX = "Software version: ";
		/// <summary>
		/// 18 is the length of PREFIX, so the substring starts right after it.
		/// </summary>
		private static int INDEX_OF_VALUE = 18;

		private String value;

        public GetSystemVersionResponse()
            : base(MessageProtocol.GetId(MessageProtocol.Cmds.GET_SOFTWARE_VER))
        {
        }

		public GetSystemVersionResponse(String response) : this()
		{
			if(response != null && response.StartsWith(PREFIX))
			{
				try
				{
					this.value = response.Substring(INDEX_OF_VALUE).Trim();
				}
				catch (Exception e)
				{			 
					// On this path value is left null rather than set to "UNKNOWN".
					Program.Log.Error("Error reading Software Version response: " + e);			
				}
			}
			else
			{
				this.value = "UNKNOWN";
			}			
		}

		public override String toString()
		{
			return this.value;
		}

		public String getSystemVersion()
		{
			return this.value;
		}
	} // end class
} // end namespace
