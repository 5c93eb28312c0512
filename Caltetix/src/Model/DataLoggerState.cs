/*
 * Holds a logger's monitoring, logging and log-interval flags, its model and its scan interval as
 * plain mutable values, and Clone gives an independent copy of them.
 */
using JallaNix.Workspace.Models;
using JallaNix.Workspace.Configuration;

namespace Caltetix.Model {
  public class DataLoggerState {
    bool _isMonitoringEnabled = false;
    bool _isLoggingEnabled = false;
    bool _isLogIntervalsEnabled = false;
    /// <summary>
    /// A new state starts as an LC2x4 with every flag off.
    /// </summary>
    DataLoggerModel.DataLoggerModels _dataLoggerModel = DataLoggerModel.DataLoggerModels.LC2x4;
    /// <summary>
    /// Stays zero until a caller sets it.
    /// </summary>
    int _scanInterval = 0;

    public DataLoggerModel.DataLoggerModels LoggerModel {
      get { return _dataLoggerModel; }
      set { _dataLoggerModel = value; }
    }

    public bool IsMonitoringEnabled {
      get { return _isMonitoringEnabled; }
      set { _isMonitoringEnabled = value; }
    }

    public bool IsLoggingEnabled {
      get { return _isLoggingEnabled; }
      set { _isLoggingEnabled = value; }
    }

    public bool IsLogIntervalsEnabled {
      get { return _isLogIntervalsEnabled; }
      set { _isLogIntervalsEnabled = value; }
    }

    /// <summary>
    /// Gets or sets the time between readings in seconds.
    /// </summary>
    public int ScanInterval {
      get { return _scanInterval; }
      set { _scanInterval = value; }
    }

    /// <summary>
    /// Copies all five fields one by one, and each is an enum, bool or int, so the copy shares
    /// nothing with the original. A field added later must also be copied here, or clones will hold
    /// its default.
    /// </summary>
    public DataLoggerState Clone() {
      DataLoggerState dls = new DataLoggerState();
      dls.IsLoggingEnabled = this._isLoggingEnabled;
      dls.IsMonitoringEnabled = this._isMonitoringEnabled;
      dls.ScanInterval = this._scanInterval;
      dls.IsLogIntervalsEnabled = this._isLogIntervalsEnabled;
      dls.LoggerModel = this._dataLoggerModel;
      return dls;
    }
  } 
}
