/*
 * Keeps the first line of a multi-line logger reply as a raw data string and ignores every later
 * line.
 */
using System.Collections.Generic;
using JallaNix.Workspace.Configuration;
using BelveLio;
using BelveLio.utils;

namespace Caltetix.Protocol.Response
{
	public class GetSingleArrayResponse : LoggerCommand 
	{
		private string _dataArray = null;
		
		#region Constructors
		public GetSingleArrayResponse() : base ( MessageProtocol.GetId( MessageProtocol.Cmds.GET_DATALOGGER_STATUS ) )
		{}
		public GetSingleArrayResponse( List<string> responses ) :this()	
		{
			int i = 0;
			foreach( string currentResponse in responses ) 
			{
				// Only index 0 is stored, so an empty list leaves DataArray null.
				switch ( i++ )
				{
					case 0:
						_dataArray = currentResponse;
						break;
					default:
						continue;
				}
			}
		}
		#endregion

		public string DataArray
		{
			get{ return _dataArray;}
		}
		public override string toString()
		{
			return GetId();
		}
	}
}
