/*
 * Turns the list of reply lines to a status request into typed fields, matching each entry by its
 * position: pointers, multiplexer, scan interval, logging, log intervals, then monitor mode. The
 * first entry goes to GetArrayPointersResponse. The others are matched by fixed text prefixes or
 * parsed as an integer. Entries past the sixth are ignored, and missing entries leave the field
 * defaults in place, so MemoryLocationsResponse is null when the list is empty.
 */
using System;
using JallaNix.Workspace.Models;
using Caltetix.Protocol.Response;

namespace Caltetix.Protocol.lc2x4.Response
{
	/// <summary>
	/// Summary description for GetDataLoggerStatusCmd.
	/// </summary>
	public class GetDataLoggerStatusResponse : LoggerCommand
	{
		private GetArrayPointersResponse _memoryLocationsResponse;
		private Boolean _isMonitoringEnabled = false;
		private Boolean _isLoggingEnabled = false;
		private Boolean _areLogIntervalsEnabled = false;
		/// <summary>
		/// This default is kept when the multiplexer entry is missing or matches neither known
		/// prefix.
		/// </summary>
		private DataLoggerModel.DataLoggerModels _dataLoggerModel = DataLoggerModel.DataLoggerModels.LC2x4;
		private int _scanInterval = 0;

        public GetDataLoggerStatusResponse()
            : base(MessageProtocol.GetId(MessageProtocol.Cmds.GET_DATALOGGER_STATUS))
        {
        }

		public GetDataLoggerStatusResponse(System.Collections.Generic.List<String> responses) : this()
		{
			int memoryIndex = 0;
			foreach(String s in responses)
			{
				// Post-increment makes the first entry match case 0.
				switch (memoryIndex++)
				{
					case 0: ParseMemoryLocations(s);
						break;
					case 1: ParseMultiplexerType(s);
						break;
					case 2:  ParseScanInterval(s);
						break;
					case 3: ParseLoggingStatus(s);
						break;
					case 4: ParseLogIntervals(s);
						break;
					case 5: ParseMonitorStatus(s);
						break;
					default:
						break;
				}
			}
		}

		/// <summary>
		/// Returns the integer after the first colon in the chosen token, or the whole token when
		/// it has no colon. Any failure, including an index past the end of the array, is logged
		/// and yields 0.
		/// </summary>
		private int GetIntegerValue(String[] nameValuePairs, int index)
		{
			int returnValue = 0;
			try
			{
				returnValue = Int32.Parse(nameValuePairs[index].Substring(nameValuePairs[index].IndexOf(":") + 1).Trim());
			}
			catch (Exception e)
			{
				Program.Log.Error("Error parsing array pointers: " + e);
			}
			return returnValue;
		}

		private void ParseLoggingStatus(String loggingStatusDisplay)
		{
			// Only this exact prefix means stopped; any other text, including empty text, counts
			// as logging enabled.
			if (loggingStatusDisplay.StartsWith("Logging Stopped."))
			{
				this._isLoggingEnabled = false;
			}
			else 
			{
				this._isLoggingEnabled = true;
			}
		}

		private void ParseLogIntervals(String logIntervalsDisplay)
		{
			// Same rule as logging: any text without this prefix counts as enabled.
			if (logIntervalsDisplay.StartsWith("Log intervals disabled."))
			{
				this._areLogIntervalsEnabled = false;
			}
			else 
			{
				this._areLogIntervalsEnabled = true;
			}
		}

		private void ParseMemoryLocations(String memoryLocationsDisplay)
		{
			this._memoryLocationsResponse = new GetArrayPointersResponse(memoryLocationsDisplay);
		}

		private void ParseMonitorStatus(String monitorStatusDisplay)
		{
			// Unlike logging, the default here is off: only this prefix turns monitoring on.
			if(monitorStatusDisplay.StartsWith("Monitor mode enabled."))
			{
				this._isMonitoringEnabled = true;
			}
			else 
			{
				this._isMonitoringEnabled = false;
			}
		}

		private void ParseMultiplexerType(String multiplexerTypeDisplay)
		{
			if(multiplexerTypeDisplay.StartsWith("4 Channel Multiplexer"))
			{
				this._dataLoggerModel =  DataLoggerModel.DataLoggerModels.LC2x4;
			} 
			else if (multiplexerTypeDisplay.StartsWith("16 Channel Multiplexer"))
			{
				this._dataLoggerModel = DataLoggerModel.DataLoggerModels.LC2x16;
			}
		}
		
		private void ParseScanInterval(String scanIntervalDisplay)
		{
			// Splits on single spaces and takes the third token, so "a b 10" gives 10. Repeated
			// spaces create empty tokens and shift the index.
			String[] scanInterval = scanIntervalDisplay.Split(' ');
			this._scanInterval = GetIntegerValue(scanInterval, 2);
		}

		public override String toString()
		{
			return GetId();
		}

		public Boolean AreLogIntervalsEnabled
		{
			get
			{
				return this._areLogIntervalsEnabled;
			}
		}

		public Boolean IsLoggingEnabled
		{
			get
			{
				return this._isLoggingEnabled;
			}
		}

		public Boolean IsMonitoringEnabled
		{
			get
			{
				return this._isMonitoringEnabled;
			}
		}

		public DataLoggerModel.DataLoggerModels LoggerModel
		{
			get
			{
				return this._dataLoggerModel;
			}
		}

		public GetArrayPointersResponse MemoryLocationsResponse
		{
			get
			{
				return this._memoryLocationsResponse;
			}
		}
		public int ScanInterval
		{
			get
			{
				return this._scanInterval;
			}
		}
	} // end of class
} // end namespace
