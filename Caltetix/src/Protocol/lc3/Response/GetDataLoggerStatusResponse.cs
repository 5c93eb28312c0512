/*
 * Parses the list of text lines returned by the data logger status query into memory pointers,
 * scan interval, logging state with start and stop times, log-interval state and monitor state.
 * The constructor picks a line layout from the line count, and for 7 lines from whether the third
 * line contains "GT:". It then hands each line by position to a Parse helper. Each helper sets
 * fields that the read-only properties expose, so a value whose line is not parsed keeps its
 * initializer. Memory pointers are handed off to a GetArrayPointersResponse.
 */
using System;
using System.Collections.Generic;

using JallaNix.Workspace.Models;

namespace Caltetix.Protocol.lc3.Response
{
    public class GetDataLoggerStatusResponse : LoggerCommand
    {
        /// <summary>
        /// These initial values are what the properties return when the matching line is missing or
        /// not recognised.
        /// </summary>
        private bool                            _isMonitoringEnabled = false;
        private bool                            _isLoggingEnabled = false;
        private bool                            _areLogIntervalsEnabled = false;
        private int                             _scanInterval = 0;
        private string                          _startTime = "";
        private string                          _stopTime = "";
        private DataLoggerModel.DataLoggerModels _dataLoggerModel = DataLoggerModel.DataLoggerModels.INVALID;
        /// <summary>
        /// Stays null until the first line is parsed, for example when the list is empty.
        /// </summary>
        private Caltetix.Protocol.Response.GetArrayPointersResponse _memoryLocationsResponse;

        public GetDataLoggerStatusResponse():
            base(MessageProtocol.GetId(MessageProtocol.Cmds.GET_DATALOGGER_STATUS))
        {
            
        }

        /// <summary>
        /// responses must not be null, because Count is read before anything else.
        /// </summary>
        public GetDataLoggerStatusResponse(List<string> responses):this()
        {
            int       responseCode = 0;


            // non-multiplexer for LC3: 6 responses
            // multiplexer for LC3: 7 responses
            if (responses.Count == 6)
            {
                // responseCode both selects the case and indexes responses, and it advances once
                // per parsed line, so line i goes to case i. In this 6-line layout the sixth line
                // matches no case and is not parsed.
                foreach (string response in responses)
                {
                    switch (responseCode)
                    {
                        case 0: ParseMemoryLocations(responses[responseCode++]);  break;
                        case 1: ParseScanInterval(responses[responseCode++]); break;
                        case 2: ParseLoggingStatus(responses[responseCode++]); break;
                        case 3: ParseLogIntervals(responses[responseCode++]); break;
                        case 4: ParseMonitorStatus(responses[responseCode++]); break;
                    }
                }
            }
            else if (responses.Count == 7)
            {
                // When the third line contains "GT:", the 7-line layout matches the 6-line one
                // plus a multiplexer line at index 5; the seventh line is not parsed.
                if (responses[2].Contains("GT:"))
                {
                    foreach (string response in responses)
                    {
                        switch (responseCode)
                        {
                            case 0: ParseMemoryLocations(responses[responseCode++]); break;
                            case 1: ParseScanInterval(responses[responseCode++]); break;
                            case 2: ParseLoggingStatus(responses[responseCode++]); break;
                            case 3: ParseLogIntervals(responses[responseCode++]); break;
                            case 4: ParseMonitorStatus(responses[responseCode++]); break;
                            case 5: ParseMultiplexerType(responses[responseCode++]); break;
                        }
                    }
                }
                else
                {
                    foreach (string response in responses)
                    {
                        switch (responseCode)
                        {
                            case 0: ParseMemoryLocations(responses[responseCode++]); break;
                            case 1: ParseScanInterval(responses[responseCode++]); break;
                            case 2: ParseLoggingStatus(responses[responseCode++]); break;
                            case 3: ParseLoggingStatus(responses[responseCode++]); break;
                            case 4: ParseLogIntervals(responses[responseCode++]); break;
                            case 5: ParseMultiplexerType(responses[responseCode++]); break;
                            case 6: ParseMonitorStatus(responses[responseCode++]); break;
                        }
                    }
                }
            }
            else
            {
                // Any count other than 6 or 7 is logged as an error before the loop below.
                Program.Log.Error("Unrecognized number of responses from getDataLoggerStatusCommand: " + responses.Count);

                foreach (string response in responses)
                {
                    switch (responseCode)
                    {
                        case 0: ParseMemoryLocations(responses[responseCode++]); break;
                        case 1: break;
                        case 2: break;
                        case 3: ParseScanInterval(responses[responseCode++]); break;
                        case 4: ParseLoggingStatus(responses[responseCode++]); break;
                        case 5: ParseLoggingStatus(responses[responseCode++]); break;
                        case 6: ParseLogIntervals(responses[responseCode++]); break;
                        case 7: ParseMonitorStatus(responses[responseCode++]); break;
                    }
                }
            }
        }

        /// <summary>
        /// Private method for parsing a token to return the integer value
        /// </summary>
        private int GetIntegerValue(string[] nameValuePairs, int index)
        {
            // Returned when the index is past the array end or the text after the colon is not an
            // integer; the exception is logged.
            int value = 0;

            try
            {
                // With no colon, IndexOf gives -1, so the start is 0 and the whole token is
                // converted.
                value = Convert.ToInt32(nameValuePairs[index].Substring(nameValuePairs[index].IndexOf(":")+1).Trim());
            }
            catch (Exception ex)
            {
                Program.Log.Error("Error parsing array pointers: " + ex);
            }


            return value;
        }

        private void ParseLoggingStatus(string loggingStatusDisplay)
        {
            int   indx = 0;

            // These prefix checks are exact and case-sensitive; a line matching neither falls
            // through to the start/stop search.
            if (loggingStatusDisplay.StartsWith("Logging Stopped."))
                _isLoggingEnabled = false;
            else if (loggingStatusDisplay.StartsWith("Logging started."))
                _isLoggingEnabled = true;
            else
            {
                // Uses the first colon, and it must not be at position 0. For "Will start at:
                // 08:00" the text after it is trimmed to "08:00", and later colons are kept.
                if (loggingStatusDisplay.Contains("start ") && ((indx = loggingStatusDisplay.IndexOf(":")) > 0))
                {
                    _startTime = loggingStatusDisplay.Substring(++indx).Trim();
                    // Only a start line turns logging on here; a line with just a stop time leaves
                    // the flag as it was.
                    _isLoggingEnabled = true;
                }
                // This check is separate from the start check, so a line containing both "start "
                // and "stop " sets both times to the same text.
                if (loggingStatusDisplay.Contains("stop ") && ((indx = loggingStatusDisplay.IndexOf(":")) > 0))
                {
                    _stopTime = loggingStatusDisplay.Substring(++indx).Trim();
                }
            }

        }

        private void ParseLogIntervals(string logIntervalsDisplay)
        {
            // Any line without the disabled prefix, including an empty one, counts as enabled.
            if (logIntervalsDisplay.StartsWith("Log intervals disabled."))
                _areLogIntervalsEnabled = false;
            else
                _areLogIntervalsEnabled = true;
        }

        private void  ParseMemoryLocations(string memoryLocationsDisplay)
        {
            _memoryLocationsResponse = new Caltetix.Protocol.Response.GetArrayPointersResponse(memoryLocationsDisplay);
        }

        private void ParseMonitorStatus(string monitorStatusDisplay)
        {
            // Only a line beginning with the exact enabled text turns monitoring on.
            if (monitorStatusDisplay.StartsWith("Monitor mode enabled."))
                _isMonitoringEnabled = true;
            else
                _isMonitoringEnabled = false;
        }

        private void ParseMultiplexerType(string multiplexerTypeDisplay)
        {

        }

        private void ParseScanInterval(string scanIntervalDisplay)
        {
            // Splitting at single spaces makes "x y: 60" into "x", "y:" and "60", and the third
            // token gives 60. Doubled spaces add empty tokens that shift positions.
            String[] nameValuePairs = scanIntervalDisplay.Split(' ');

            _scanInterval = GetIntegerValue(nameValuePairs,2);
        }

        public override string toString()
        {
            return GetId();
        }

        /******************* Getter Methods ***************/

        /// <summary>
        /// getter methods
        /// </summary>
        public bool IsMonitoringEnabled { get { return _isMonitoringEnabled; } }

        public bool AreLogIntervalsEnabled { get { return _areLogIntervalsEnabled; } }

        public DataLoggerModel.DataLoggerModels LoggerModel { get { return _dataLoggerModel; } }

        public string LoggerStartTime { get { return _startTime; } }

        public string LoggerStopTime { get { return _stopTime; } }

        public int ScanInterval { get { return _scanInterval; } }

        public bool IsLoggingEnabled { get { return _isLoggingEnabled; } }

        public Caltetix.Protocol.Response.GetArrayPointersResponse MemoryLocationsResponse { get { return _memoryLocationsResponse; } }

    }
}
