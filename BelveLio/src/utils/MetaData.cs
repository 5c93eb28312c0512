namespace BelveLio.utils
{
  /// <summary>
  /// Class defining a Gage Report MetaData structure.
  /// </summary>
  public class MetaData
  {
    /// <summary>
    /// Defaults apply only to fields that neither constructor sets.
    /// </summary>
    bool _dataContainsName = false;
    int _rawReadStartCol = 0;
    int _rawReadEndColumn = 0;
    int _numberOfSensors = 0;
    string _delimiter;
    string _scanInterval = "";
    /// <summary>
    /// The file-level constructor overwrites these two formats; the summary constructor keeps them.
    /// </summary>
    string _dateFormat = "yyyy,ddd";
    string _timeFormat = "HH:mm:ss";
    /// <summary>
    /// Stays null unless the first constructor is used, so callers of ReportMetaDataRows must
    /// handle null.
    /// </summary>
    string[] _reportMetaDataRows = null;
    string _headerRow1 = "";
    string _headerRow2 = "";
    string _objectType = "";
    string _objectName = "";
    string _objectModel = "";
    string _projectName = "";
    string _loggerName = "";
    string _workspaceName = "";
    string _probeLibName = "";
    string _dataCollectionDate = "";

    /// <summary>
    /// <code>MetaData</code> class constructor.
    /// </summary>
    /// <param name="metaDataRows">Rows that define the report metadata.</param>
    /// <param name="header1">The first header line.</param>
    /// <param name="header2">The second header line.</param>
    /// <param name="df">The date format.</param>
    /// <param name="tf">The time format.</param>
    public MetaData(string[] metaDataRows, string header1,
      string header2, string df, string tf)
    {
      _reportMetaDataRows = metaDataRows;
      _headerRow1 = header1;
      _headerRow2 = header2;
      _dateFormat = df;
      _timeFormat = tf;
    }

    /// <summary>
    /// Summary constructor: leaves the header rows, metadata rows and delimiter unset, and sets the
    /// sensor count, which has no setter and is fixed from here on.
    /// </summary>
    public MetaData(string wrkSpcName, string projName, string loggerName, string scanRate, 
      string lastCollectDate, int sensors)
    {
      _projectName = projName;
      _loggerName = loggerName;
      _workspaceName = wrkSpcName;
      _dataCollectionDate = lastCollectDate;
      _scanInterval = scanRate;
      _numberOfSensors = sensors;
    }

    #region Properties
    /// <summary>
    /// The collection date of the data.
    /// </summary>
    public string DataCollectionDate
    {
      get { return _dataCollectionDate; }
      set { _dataCollectionDate = value; }
    }

    /// <summary>
    /// True if data contains names.
    /// </summary>
    public bool DataContainsName
    {
      get { return _dataContainsName; }
      set { _dataContainsName = value; }
    }

    /// <summary>
    /// Returns the format defined for this report data.
    /// </summary>
    public string DateFormat
    {
      // Read-only, fixed at construction.
      get { return _dateFormat; }
    }

    /// <summary>
    /// Returns the delimiter string for this metadata.
    /// </summary>
    public string Delimiter
    {
      // Null until set, since neither constructor assigns it.
      get { return _delimiter; }
      set { _delimiter = value; }
    }

    /// <summary>
    /// The first header line.
    /// </summary>
    public string HeaderRow1
    {
      get { return _headerRow1; }
    }

    /// <summary>
    /// The second header line.
    /// </summary>
    public string HeaderRow2
    {
      get { return _headerRow2; }
    }

    /// <summary>
    /// The name of the logger.
    /// </summary>
    public string LoggerName
    {
      get { return _loggerName; }
      set { _loggerName = value; }
    }

    /// <summary>
    /// Returns the number of sensors according to this report's metadata.
    /// </summary>
    public int NumberOfSensors
    {
      get { return _numberOfSensors; }
    }

    /// <summary>
    /// The name of the object.
    /// </summary>
    public string ObjectName
    {
      get { return _objectName; }
      set { _objectName = value; }
    }

    /// <summary>
    /// The type of the object.
    /// </summary>
    public string ObjectType
    {
      get { return _objectType; }
      set { _objectType = value; }
    }

    /// <summary>
    /// The model of the object.
    /// </summary>
    public string ObjectModel
    {
      get { return _objectModel; }
      set { _objectModel = value; }
    }

    /// <summary>
    /// Gets/sets the probe library name.
    /// </summary>
    public string ProbeLibName
    {
      get { return _probeLibName; }
      set { _probeLibName = value; }
    }

    /// <summary>
    /// The name of the project containing the data.
    /// </summary>
    public string ProjectName
    {
      get { return _projectName; }
      set { _projectName = value; }
    }

    /// <summary>
    /// Returns the last column containing raw readings.
    /// </summary>
    public int RawReadEndColumn
    {
      get { return _rawReadEndColumn; }
      set { _rawReadEndColumn = value; }
    }

    /// <summary>
    /// Gets the column number where raw readings begin.
    /// </summary>
    public int RawReadStartCol
    {
      get { return _rawReadStartCol; }
      set { _rawReadStartCol = value; }
    }

    /// <summary>
    /// Returns the array of rows that define the report metadata.
    /// </summary>
    public string[] ReportMetaDataRows
    {
      // Returns the caller's own array, not a copy.
      get { return _reportMetaDataRows; }
    }

    /// <summary>
    /// The scan/read interval of the data.
    /// </summary>
    public string ScanInterval
    {
      get { return _scanInterval; }
      set { _scanInterval = value; }
    }

    /// <summary>
    /// Returns the time format defined for this report data.
    /// </summary>
    public string TimeFormat
    {
      get { return _timeFormat; }
    }

    /// <summary>
    /// The name of the data collection workspace.
    /// </summary>
    public string WorkspaceName
    {
      get { return _workspaceName; }
      set { _workspaceName = value; }
    }
    #endregion
  }
}
