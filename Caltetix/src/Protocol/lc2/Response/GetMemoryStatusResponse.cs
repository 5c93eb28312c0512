/*
 * Checks a memory-status reply by its first line, which must contain one of two reading
 * capacities. A null or empty list, or a first line with neither capacity, marks the response
 * invalid, and every line is written to the debug log.
 */
using System;
using System.Collections.Generic;
using BelveLio;
using BelveLio.utils;

namespace Caltetix.Protocol.lc2.Response
{
	public class GetMemoryStatusResponse : LoggerCommand 
	{
		private bool _isLoggingEnabled = false;
		private bool _isValidResponse = true;
		
		#region Constructors
		public GetMemoryStatusResponse() : base ( MessageProtocol.GetId( MessageProtocol.Cmds.GET_MEMORY_STATUS ) )
		{}
		public GetMemoryStatusResponse( List<string> responses ) :this()
		{
			int i = 0;
			if ( responses == null || responses.Count == 0 ) 
			{   
				_isValidResponse = false;
				Program.Log.Debug ( "GetMemoryStatusResponse: No valid response!" );
			}
			else 
			{
				foreach( string currentResponse in responses ) 
				{
					switch ( i )
					{
						case 0:
						  // i advances only here, so every later line falls to the default case;
						  // on this pass responses[0] is the same string as currentResponse.
						  parseReadingsMaximum( responses[i++] );
							break;
						default:
							break;
					}				
					Program.Log.Debug ( "@@@@@@@@@   Response line: " + currentResponse );
				}
			}
		}
		#endregion

		public bool IsValidResponse { get { return _isValidResponse; } }

		public void parseReadingsMaximum( string responseLine )
		{
			if ( !responseLine.Contains( "8000" ) && !responseLine.Contains( "16000" ) ) 
			{
				_isValidResponse = false;
			} 
		}

		public bool IsLoggingEnabled { get { return _isLoggingEnabled; } }

		public override string toString()
		{
			return GetId();
		}
	}
}
