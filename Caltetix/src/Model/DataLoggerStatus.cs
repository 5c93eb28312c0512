/*
 * Holds a snapshot of a data logger's state: its logging and monitoring flags, log intervals, scan
 * interval, start and stop times, model, and memory counters. The memory status and the output and
 * user positions are set only by the three-argument constructor or by clone, so callers cannot
 * change them after construction. Everything else is a plain read-write property. clone builds an
 * independent copy that holds the same values.
 */
using System;
using JallaNix.Workspace.Models;

namespace Caltetix.Model {
    public class DataLoggerStatus {

        private bool _isMonitoringEnabled = false;
        private bool _isLoggingEnabled = false;
        private bool _isLogIntervalsEnabled = false;
        /// <summary>
        /// Memory counters have no public setters; a status built with the parameterless
        /// constructor keeps all three at 0.
        /// </summary>
        private int _memStatus = 0;
        private int _outputPos = 0;
        private int _userPos = 0;
        private string _logIntervals = "";

        private string _loggingStartTime = "";
        private string _loggingStopTime = "";

        /// <summary>
        /// The model stays INVALID until a caller assigns LoggerModel, so readers should check for
        /// it.
        /// </summary>
        private DataLoggerModel.DataLoggerModels _dataLoggerModel =
            DataLoggerModel.DataLoggerModels.INVALID;

        private int _scanInterval = 0;

        /// <summary>
        /// Leaves every flag false, the counters 0 and the strings empty; clone starts from this
        /// and then fills in each field.
        /// </summary>
        public DataLoggerStatus() {}

        /// <summary>
        /// The arguments go in the order memory status, output position, user position, e.g. (5,
        /// 120, 80) gives MemoryStatus 5, OutputPosition 120 and UserPosition 80.
        /// </summary>
        public DataLoggerStatus(int memStat , int outPos, int userPos) {
            _memStatus = memStat;
            _outputPos = outPos;
            _userPos = userPos;
        }

        /// <summary>
        /// Are log intervals enabled?
        /// </summary>
        public bool AreLogIntervalsEnabled {
            get { return this._isLogIntervalsEnabled; }
            set { this._isLogIntervalsEnabled = value; }
        }

        /// <summary>
        /// Is logging enabled?
        /// </summary>
        public bool IsLoggingEnabled {
            get { return this._isLoggingEnabled; }
            set { this._isLoggingEnabled = value; }
        }

        /// <summary>
        /// Is monitoring enabled?
        /// </summary>
        public bool IsMonitoringEnabled {
            get { return this._isMonitoringEnabled; }
            set { this._isMonitoringEnabled = value; }
        }

        /// <summary>
        /// String holding the logging intervals.
        /// </summary>
        public string LogIntervals {
            get { return this._logIntervals; }
            set { this._logIntervals = value; }
        }

        /// <summary>
        /// Data logger model.
        /// </summary>
        public DataLoggerModel.DataLoggerModels LoggerModel {
            get { return this._dataLoggerModel; }
            set { this._dataLoggerModel = value; }
        }

        /// <summary>
        /// Logging start time.
        /// </summary>
        public string LoggingStartTime {
            get { return this._loggingStartTime; }
            set { this._loggingStartTime = value; }
        }

        /// <summary>
        /// Logging stop time.
        /// </summary>
        public string LoggingStopTime {
            get { return this._loggingStopTime; }
            set { this._loggingStopTime = value; }
        }

        /// <summary>
        /// Current memory status.
        /// </summary>
        public int MemoryStatus {
            // Read-only: the value comes only from the constructor or from clone.
            get { return this._memStatus; }
        }

        /// <summary>
        /// Current memory write memory position.
        /// </summary>
        public int OutputPosition {
            get { return this._outputPos; }
        }

        /// <summary>
        /// Scan interval time.
        /// </summary>
        public int ScanInterval {
            get { return this._scanInterval; }
            set { this._scanInterval = value; }
        }

        /// <summary>
        /// Current Read memory position.
        /// </summary>
        public int UserPosition {
            get { return this._userPos; }
        }

        /// <summary>
        /// Performs a copy constructor style clone.
        /// </summary>
        /// <returns>a copy of this object.</returns>
        public DataLoggerStatus clone() {
            // Copies all eleven fields one by one, so a field added to this class also needs its
            // own line here.
            DataLoggerStatus me = new DataLoggerStatus();
            me.IsLoggingEnabled = this._isLoggingEnabled;
            me.IsMonitoringEnabled = this._isMonitoringEnabled;
            me.ScanInterval = this._scanInterval;
            me.AreLogIntervalsEnabled = this._isLogIntervalsEnabled;
            me.LoggerModel = this._dataLoggerModel;
            me.LogIntervals = this._logIntervals;
            me.LoggingStartTime = this._loggingStartTime;
            me.LoggingStopTime = this._loggingStopTime;
            // The memory counters are written straight to the copy's private fields because their
            // properties have no setters.
            me._memStatus = this._memStatus;
            me._outputPos = this._outputPos;
            me._userPos = this._userPos;
            return me;
        }

    }
}
