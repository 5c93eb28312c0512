/*
 * Parses a readings-maximum reply into the text before its suffix, or into an empty string when
 * the suffix is missing.
 */
using System;
using JallaNix.Workspace.Configuration;
using BelveLio;
using BelveLio.utils;

namespace Caltetix.Protocol.Response
{
	public class GetReadingsTotalResponse : LoggerCommand 
	{
		private static string SUFFIX = "readings maximum";
		private string _value;
		
		#region Constructors
		public GetReadingsTotalResponse() : base ( MessageProtocol.GetId( MessageProtocol.Cmds.GET_SET_TIME_FORMAT ) )
		{}

		public GetReadingsTotalResponse( string response ) :this()	
		{
			if ( response != null && response.EndsWith( SUFFIX ) )
			{
				try
				{
					// For "8000 readings maximum", IndexOf is 5 and the -1 drops the space,
					// leaving "8000"; a reply that is only the suffix gives length -1, which
					// throws and is caught below.
					_value = response.Substring( 0, response.IndexOf( SUFFIX ) - 1 );
				}
				catch ( Exception )
				{
					_value = "";
				}
			}
			else
			{
				_value = "";
			}
		}
		#endregion

		public override string toString()
		{
			return _value;
		}

		public string ReadingsTotal { get { return _value; } }
	}
}
