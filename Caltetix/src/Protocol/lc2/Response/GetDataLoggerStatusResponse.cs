using System;
using Caltetix.Protocol.Response;
using System.Collections.Generic;

namespace Caltetix.Protocol.lc2.Response {
    /// <summary>
    /// Command to retrieve information about the current data logger status
    /// </summary>
    public class GetDataLoggerStatusResponse : LoggerCommand {
        //Computed response
        GetArrayPointersResponse _memoryLocationsResponse;
        private bool _areLogIntervalsEnabled = false;
        private bool _isLoggingEnabled = false;
        private bool _isMonitoringEnabled = false;
        private int _scanInterval = 0;

        #region Constructors

        public GetDataLoggerStatusResponse() : base(MessageProtocol.GetId(MessageProtocol.Cmds.GET_DATALOGGER_STATUS)) {
        }

        /// <summary>
        /// A null or empty list returns with every field at its default.
        /// </summary>
        public GetDataLoggerStatusResponse(List<string> responses) : this() {
            int responseCounter = 0;
            if (null == responses || responses.Count == 0) {
                return;
            }

            foreach (string response in responses) {
                // Position alone picks the parser, so a reply with an extra or missing line sends
                // every later line to the wrong parser.
                switch (responseCounter++) {
                    case 0:
                        ParseMemoryLocations(response);
                        break;
                    case 1:
                        break;
                    case 2:
                        ParseScanInterval(response);
                        break;
                    case 3:
                        ParseLoggingStatus(response);
                        break;
                    case 4:
                        ParseLogIntervals(response);
                        break;
                    case 5:
                        ParseMonitorStatus(response);
                        break;
                }
            }
        }
        #endregion Constructors
        /// <summary>
        /// Parses the text after the first ':' of one token, or the whole token when there is no
        /// ':'; e.g. "a:15" and "15" both give 15. A missing index or non-numeric text is logged
        /// and gives 0.
        /// </summary>
        private int GetIntegerValue(string[] nameValuePairs, int index) {
            int intValue = 0;
            try {
                intValue = Int32.Parse(nameValuePairs[index].Substring(nameValuePairs[index].IndexOf(":") + 1).Trim());
            } catch (Exception e) {
                Program.Log.Error("Error parsing array pointers: " + e);
            }
            return intValue;
        }

        private void ParseLoggingStatus(string loggingStatusDisplay) {
            // Any line not starting with this text, including unexpected text, counts as logging
            // enabled.
            if (loggingStatusDisplay.StartsWith("Logging Stopped.")) {
                _isLoggingEnabled = false;
            } else {
                _isLoggingEnabled = true;
            }
        }

        private void ParseLogIntervals(string logIntervalsDisplay) {
            // As with logging, any other text means log intervals are enabled.
            if (logIntervalsDisplay.StartsWith("Log intervals disabled.")) {
                _areLogIntervalsEnabled = false;
            } else {
                _areLogIntervalsEnabled = true;
            }
        }

        private void ParseMemoryLocations(string memoryLocationsDisplay) {
            _memoryLocationsResponse = new GetArrayPointersResponse(memoryLocationsDisplay);
        }

        private void ParseMonitorStatus(string monitorStatusDisplay) {
            // Here the default is reversed: only this prefix enables monitoring, and anything else
            // gives false.
            if (monitorStatusDisplay.StartsWith("Monitor mode enabled.")) {
                _isMonitoringEnabled = true;
            } else {
                _isMonitoringEnabled = false;
            }
        }

        private void ParseScanInterval(string scanIntervalDisplay) {
            // Splits on single spaces and takes the third token; e.g. "Scan interval: 60" gives
            // 60, while doubled spaces add empty tokens and shift the index.
            string[] displayArray = scanIntervalDisplay.Split(' ');
            _scanInterval = GetIntegerValue(displayArray, 2);
        }

        public override String toString() {
            return GetId();
        }

        public bool IsMonitoringEnabled {
            get { return _isMonitoringEnabled; }
        }

        public bool IsLoggingEnabled {
            get { return _isLoggingEnabled; }
        }

        public bool AreLogIntervalsEnabled {
            get { return _areLogIntervalsEnabled; }
        }

        public GetArrayPointersResponse MemoryLocationsResponse {
            get { return _memoryLocationsResponse; }
        }

        public int ScanInterval {
            get { return _scanInterval; }
        }
    }
}
